/*
 * Request timeout used by WebService; the parameterless constructor sets 60 seconds, and
 * WebService truncates the value to whole seconds.
 */
using System;

namespace CYDAVIK.WebServices.V1.Core
{
	public class WebServiceConfiguration
	{
		public TimeSpan RequestTimeout { get; set; }

		public WebServiceConfiguration ()
		{
			RequestTimeout = TimeSpan.FromSeconds (60);
		}

		public WebServiceConfiguration (TimeSpan requestTimeout)
		{
			RequestTimeout = requestTimeout;
		}
	}
}

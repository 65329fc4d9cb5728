/*
 * Creates WebRequest instances, defaulting the HTTP method to GET.
 */
using System;
using CYDAVIK.WebServices.V1.Interfaces;

namespace CYDAVIK.WebServices.V1.Core
{
	public class WebRequestFactory : IWebRequestFactory
	{
		public IWebRequest Create (Uri uri, HttpMethod httpMethod = HttpMethod.GET)
		{
			return new V1.Core.WebRequest (uri, httpMethod);
		}
	}
}

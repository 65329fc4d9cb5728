/*
 * Plain description of one HTTP call, consumed by WebService. The constructor defaults the method
 * to GET and starts all four dictionaries empty, so callers can add entries directly and
 * WebService can iterate Fields, Headers and BinaryData without null checks.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.JsonServices.V1.Attributes;
using CYDAVIK.WebServices.V1.Interfaces;

namespace CYDAVIK.WebServices.V1.Core
{
	public class WebRequest : IWebRequest
	{
		public Uri Uri { get; set; }
		public Dictionary<string, string> Fields { get; set; }
		public HttpMethod Method { get; set; }
		public Dictionary<string, string> Headers { get; set; }
		public Dictionary<string, byte[]> BinaryData { get; set; }
		public Dictionary<string, string> BinaryNames { get; set; }

		/// <summary>
		/// Both callbacks carry the JsonIgnore attribute, unlike the data members.
		/// </summary>
		[JsonIgnore]
		public Action<IWebResponse> SuccessCallback { get; set; }

		[JsonIgnore]
		public Action<IWebResponse> FailureCallback { get; set; }

		public WebRequest (Uri uri, HttpMethod method = HttpMethod.GET)
		{
			Uri = uri;
			Method = method;
			Fields = new Dictionary<string, string> ();
			Headers = new Dictionary<string, string> ();
			BinaryData = new Dictionary<string, byte[]> ();
			BinaryNames = new Dictionary<string, string> ();
		}
	}
}

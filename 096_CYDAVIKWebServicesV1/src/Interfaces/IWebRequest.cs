using System;
using System.Collections.Generic;
using CYDAVIK.WebServices.V1.Core;

namespace CYDAVIK.WebServices.V1.Interfaces
{
	/// <summary>
	/// What IWebService sends: fields and binary data travel as a form on POST, headers with it.
	/// </summary>
	public interface IWebRequest
	{
		Uri Uri { get; set; }
		Dictionary<string, string> Fields { get; set; }
		HttpMethod Method { get; set; }
		Dictionary<string, string> Headers { get; set; }
		Dictionary<string, byte[]> BinaryData { get; set; }

		/// <summary>
		/// Called by the web service before its promise resolves (success) or fails (transport error).
		/// </summary>
		Action<IWebResponse> SuccessCallback { get; set; }
		Action<IWebResponse> FailureCallback { get; set; }
	}
}

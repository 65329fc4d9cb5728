using System;

namespace CYDAVIK.WebServices.V1.Interfaces
{
	/// <summary>
	/// A finished request: Success is false only for HTTP error statuses.
	/// </summary>
	public interface IWebResponse
	{
		bool Success { get; }
		int StatusCode { get; }
		Uri Uri { get; }

		/// <summary>
		/// The body read as JSON into T.
		/// </summary>
		T As<T>() where T : IWebPayload;
		byte[] GetBytes();
		string GetText();
		string GetFirstHeaderValue(string headerName);
	}
}

/*
 * Wraps a finished UnityWebRequest for callers. Status and success come from the HTTP result, the
 * body is exposed as bytes or text, and As parses that text into a payload through the JSON
 * service.
 */
using System.Collections.Generic;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.WebServices.V1.Interfaces;
using UnityEngine.Networking;

namespace CYDAVIK.WebServices.V1.Core
{
	public class WebResponse : IWebResponse
	{
		private readonly IJsonService _jsonService;
		private readonly IWebRequest _request;
		private readonly UnityWebRequest _unityWebRequest;

		/// <summary>
		/// True unless the server returned an HTTP error status; a network failure with no status
		/// still counts as success here.
		/// </summary>
		public bool Success => !_unityWebRequest.isHttpError;
		public int StatusCode => (int)_unityWebRequest.responseCode;
		public System.Uri Uri => _request.Uri;
	
		public WebResponse (IJsonService jsonService, IWebRequest request, UnityWebRequest unityWebRequest)
		{
			_jsonService = jsonService;
			_request = request;
			_unityWebRequest = unityWebRequest;
		}

		public virtual T As<T> ()
			where T : IWebPayload
		{
			return _jsonService.Deserialize<T> (GetText ());
		}

		public IWebPayload As (System.Type type)
		{
			return (IWebPayload)_jsonService.Deserialize (GetText (), type);
		}

		public byte[] GetBytes ()
		{
			return _unityWebRequest.downloadHandler.data;
		}

		public string GetText ()
		{
			// Returns the body text, or the request's error message when there is no download
			// handler; null becomes an empty string, so As never parses null.
			return _unityWebRequest.downloadHandler != null
				? _unityWebRequest.downloadHandler.text ?? string.Empty
				: _unityWebRequest.error ?? string.Empty;
		}

		public bool HasHeader (string headerName)
		{
			return !string.IsNullOrEmpty (_unityWebRequest.GetResponseHeader (headerName));
		}

		public List<string> GetHeaderValues (string headerName)
		{
			// Always returns a one-item list, because only the first value is read; that item is
			// null when the header is absent.
			var headers = new List<string> ();
			headers.Add (GetFirstHeaderValue (headerName));
			return headers;
		}

		public string GetFirstHeaderValue (string headerName)
		{
			return _unityWebRequest.GetResponseHeader (headerName);
		}
	}
}

/*
 * Sends HTTP requests through UnityWebRequest and reports each one through a promise. Request logs
 * the serialized request, starts DoRequest on the coroutine service and returns the pending
 * promise at once. DoRequest builds the request and passes progress to the promise each frame
 * until the request finishes. It then resolves the promise on success or fails it on a network
 * error, calling the request's own success or failure callback first. Cancelling the promise
 * aborts a request that is still in flight.
 */
using System.Collections.Generic;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Core.Exceptions;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.WebServices.Interfaces.V1.Exceptions;
using CYDAVIK.WebServices.V1.Core;
using CYDAVIK.WebServices.V1.Interfaces;
using UnityEngine;
using UnityEngine.Networking;

namespace CYDAVIK.WebServices.Unity.V1.Core
{
	public class WebService : IWebService
	{
		private readonly ICoroutineService _coroutineService;
		private readonly IJsonService _jsonService;
		private readonly ILogService _logService;
		private readonly WebServiceConfiguration _webServiceConfiguration;
		/// <summary>
		/// Compared by exact text with UnityWebRequest.error to tell a timeout apart from other
		/// network errors.
		/// </summary>
		private readonly string _timeoutError = "Request timeout";

		public WebService (ICoroutineService coroutineService, IJsonService jsonService, ILogService logService,
			WebServiceConfiguration webServiceConfiguration)
		{
			_coroutineService = coroutineService;
			_jsonService = jsonService;
			_logService = logService;
			// A null configuration falls back to the default 60-second timeout.
			_webServiceConfiguration = webServiceConfiguration ?? new WebServiceConfiguration();
		}

		public IPromise<IWebResponse> Request (IWebRequest webRequest)
		{
			var promise = new Promise<IWebResponse> ();

			_logService?.InfoFormat(
				"WebService: Request <color=olive>{0}</color> => {1}",
				webRequest.Uri,
				_jsonService.Serialize (webRequest));
			_coroutineService.RunCoroutine (DoRequest (webRequest, promise));
			return promise;
		}

		private IEnumerator<float> DoRequest (IWebRequest request, IPromise<IWebResponse> promise)
		{
			var form = new WWWForm ();
			foreach (KeyValuePair<string, byte[]> binaryData in request.BinaryData)
			{
				form.AddBinaryData (binaryData.Key, binaryData.Value);
			}

			foreach (KeyValuePair<string, string> keyValuePair in request.Fields)
			{
				form.AddField (keyValuePair.Key, keyValuePair.Value);
			}

			foreach (KeyValuePair<string, string> header in request.Headers)
			{
				form.headers.Add (header.Key, header.Value);
			}

			UnityWebRequest unityWebRequest = null;
			switch (request.Method)
			{
				case HttpMethod.POST:
				{
					unityWebRequest = UnityWebRequest.Post (request.Uri.ToString (), form);
					break;
				}
				default:
				{
					// Every other method gets a bare request whose verb is the enum name
					// upper-cased, e.g. HttpMethod.GET gives "GET", plus a buffer handler so the
					// body can be read as text.
					unityWebRequest = new UnityWebRequest(request.Uri.ToString(), request.Method.ToString().ToUpper());
					unityWebRequest.downloadHandler = new DownloadHandlerBuffer();
					break;
				}
			}

			// Truncated to whole seconds: 60 s gives 60 and 1.9 s gives 1. Anything under one
			// second gives 0, which UnityWebRequest treats as no timeout.
			unityWebRequest.timeout = (int)_webServiceConfiguration.RequestTimeout.TotalSeconds;
			UnityWebRequestAsyncOperation operation = unityWebRequest.SendWebRequest ();
			// Acts only while the request is running and the promise is pending. Once the promise
			// has failed as canceled, the loop below ends and the final block is skipped.
			promise.CancelRequested += delegate
			{
				if (!operation.isDone && promise.State == PromiseState.Pending)
				{
					_logService?.InfoFormat(
						"WebService: Canceled Request => <color=olive>{0}</color>",
						unityWebRequest.url);

					unityWebRequest.Abort ();
					promise.Fail (new PromiseCanceledException ());
				}
			};

			while (!operation.isDone)
			{
				// Progress is reported only while the promise is pending, so a canceled promise
				// receives no further updates.
				if(promise.State == PromiseState.Pending)
				{
					promise.SetProgress (operation.progress);
				}
				yield return 0f;
			}

			// Prevents settling a promise that cancellation has already failed.
			if (promise.State == PromiseState.Pending)
			{
				var webResponse = new WebResponse (_jsonService, request, unityWebRequest);
				_logService?.InfoFormat(
					"WebService: Response <color=olive>{0}</color> => {1}, Contents => {2}",
					unityWebRequest.url,
					_jsonService.Serialize(webResponse),
					webResponse.GetText());

				// Only transport failures count here. An HTTP error status such as 404 still
				// resolves the promise, and callers see it through WebResponse.Success.
				if (unityWebRequest.isNetworkError)
				{
					// A timeout fails with WebRequestTimeoutException, which, unlike the other
					// branch, carries neither the request nor the response.
					if (unityWebRequest.error == _timeoutError)
					{
						request.FailureCallback?.Invoke (webResponse);
						promise.Fail (
							new WebRequestTimeoutException ());
					}
					else
					{
						request.FailureCallback?.Invoke (webResponse);
						promise.Fail (
							new WebRequestFailedException (
								request,
								webResponse));
					}
				}
				else
				{
					request.SuccessCallback?.Invoke (webResponse);
					promise.Resolve (webResponse);
				}
			}
		}
	}
}

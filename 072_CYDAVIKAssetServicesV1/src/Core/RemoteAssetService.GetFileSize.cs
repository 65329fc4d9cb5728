using System;
using CYDAVIK.AssetServices.V1.Exceptions;
using CYDAVIK.AssetServices.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Core.Events;
using CYDAVIK.Promises.V1.Core.Exceptions;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.WebServices.V1.Core;
using CYDAVIK.WebServices.V1.Interfaces;

namespace CYDAVIK.AssetServices.V1.Core
{
    public partial class RemoteAssetService
    {
        /// <summary>
        /// Request the file size of a remote file.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public IPromise<int> RequestFileSize(IRemoteAssetRequest request)
        {
            var promise = new Promise<int>();

            // HEAD fetches only the headers, so the file body is never downloaded.
            var webRequest = _webRequestFactory.Create(request.Uri, HttpMethod.Head);
            var requestPromise = _webService.Request(webRequest);
            // No failure status is checked; a Catch forwards a request failure to this promise.
            requestPromise.Then(webResponse =>
            {
                var fileSize = webResponse.GetFirstHeaderValue("Content-Length");
                // Convert.ToInt32 gives 0 for a null header value and throws on sizes above
                // int.MaxValue, about 2 GB.
                promise.Resolve(Convert.ToInt32(fileSize));
            });
            requestPromise.Catch(exception => promise.Fail(exception));

            // Unlike the other methods, cancel is forwarded regardless of the inner request's
            // state.
            promise.CancelRequested += (sender, args) => { requestPromise.RequestCancel(); };

            return promise;
        }
    }
}

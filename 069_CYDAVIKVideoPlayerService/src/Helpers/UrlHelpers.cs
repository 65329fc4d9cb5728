using Cysharp.Threading.Tasks;
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace CYDAVIK.VideoPlayerService.Helpers
{
    /// <summary>
    /// UrlHelpers that can help with Url comprehension
    /// </summary>
    internal class UrlHelpers
    {
        /// <summary>
        /// The amount of seconds until we say the video player has timed out trying to reach the url
        /// </summary>
        private const int TimeoutTimeSeconds = 10;

        /// <summary>
        /// This returns true or false depending on whether the url exists and is ready to recieve data.
        /// <br />
        /// <see href="https://answers.unity.com/questions/1085473/webrequest-for-get-request-to-check-if-urlco.html"/>
        /// </summary>
        public static async Task<bool> UrlExists(string url)
        {
            // A HEAD request checks reachability without downloading the video body.
            UnityWebRequest request = UnityWebRequest.Head(url);
            // Requests that take more than 10 seconds end with a non-success result, and this
            // method then returns false.
            request.timeout = TimeoutTimeSeconds;
            try
            {
                await request.SendWebRequest();
            }
            catch (UnityWebRequestException)
            {
                // The result check below reports the error and returns false.
            }

            // Any connection, protocol or HTTP error status counts as not existing; only Success
            // returns true.
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"Error While Sending: {request.result}\n{request.error}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Helps convert urls to be in the proper formatting for uri usage
        /// </summary>
        public static string EnsureUriFormatting(string url)
        {
            // Unescaping first keeps already-escaped text from being escaped twice, for example
            // "%20" stays "%20" and does not become "%2520".
            return Uri.EscapeUriString(Uri.UnescapeDataString(url));
        }
    }
}

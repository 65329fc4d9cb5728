using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.WebServices.V1.Interfaces;
using System;

namespace CYDAVIK.ApiServices.V1.Interfaces
{
    /// <summary>
    /// Client for the backend API, with named profiles, default fields and middleware applied to
    /// every request.
    /// </summary>
    public interface IApiService
    {
        /// <summary>
        /// The host of the API Service.
        /// </summary>
        Uri Host { get; }
        /// <summary>
        /// The name of the platform. Typically either 'iOS', 'Android', or 'WebGL'
        /// </summary>
        string Platform { get; set; }

        /// <summary>
        /// Loads all by profile JSON objects
        /// </summary>
        /// <param name="profilesJson"></param>
        void LoadProfiles(string profilesJson);

        /// <summary>
        /// Sets the host of the API Service
        /// </summary>
        /// <param name="hostPath">Path to set (using "http://"</param>
        void SetHost(Uri hostPath);

        /// <summary>
        /// Sends a request to the API Service
        /// </summary>
        /// <param name="request">A populated <seealso cref="IApiRequest"/></param>
        /// <returns>A <seealso cref="IPromise{TResult}"/> that indicates the show is complete and includes a <seealso cref="IWebResponse"/></returns>
        [Obsolete("Use Request<T> instead. If you don't have a payload time, use Request<IApiResponse>(...);")]
        IPromise<IWebResponse> Request(IApiRequest request);
        /// <summary>
        /// Preferred request form; the response is returned as T.
        /// </summary>
        IPromise<T> Request<T>(IApiRequest request) where T : IApiResponse;

        /// <summary>
        /// Performs a READ action on the server to find resource information
        /// </summary>
        /// <param name="profileKey">Optionally target a specific profile key instead of using the default profile key.</param> 
        /// <param name="resourceEnumerateArgs">Optionally add additional parameters such as ShowControlContents, Environment and Platform.</param>
        /// <typeparam name="T">Optionally a type of resource enumerate payload which will be returned</typeparam>
        /// <returns>A <seealso cref="IPromise{T2}"/> that indicates the show is complete and includes a <seealso cref="IApiResponse"/> with a <seealso cref="IResourceEnumeratePayload"/> type</returns>
        IPromise<IApiResponse<T>> ResourceEnumerate<T>(string profileKey = null, IResourceEnumerateArgs resourceEnumerateArgs = null) where T : IResourceEnumeratePayload;
        /// <summary>
        /// Same as the generic form, returning the base payload type.
        /// </summary>
        IPromise<IApiResponse<IResourceEnumeratePayload>> ResourceEnumerate(string profileKey = null, IResourceEnumerateArgs resourceEnumerateArgs = null);

        /// <summary>
        /// Performs a READ action on the server to find resource information
        /// </summary>
        /// <param name="profileKey">Optionally target a specific profile key instead of using the default profile key.</param> 
        /// <param name="resourceCoalesceArgs">Optionally add additional parameters such as 'showControlContents' or filters</param>
        /// <typeparam name="T">Optionally a type of resource coalesce payload which will be returned</typeparam>
        /// <returns>A <seealso cref="IPromise{T2}"/> that indicates the show is complete and includes a <seealso cref="IApiResponse"/> with a <seealso cref="IResourceCoalescePayload"/> type</returns>
        IPromise<IApiResponse<T>> ResourceCoalesce<T>(string profileKey = null, IResourceCoalesceArgs resourceCoalesceArgs = null) where T : IResourceCoalescePayload;
        /// <summary>
        /// Same as the generic form, returning the base payload type.
        /// </summary>
        IPromise<IApiResponse<IResourceCoalescePayload>> ResourceCoalesce(string profileKey = null, IResourceCoalesceArgs resourceCoalesceArgs = null);

        /// <summary>
        /// Adds a 'default' field/value to every request
        /// </summary>
        /// <param name="fieldKey">A key/name of a field</param>
        /// <param name="value">a value of a field</param>
        void AddDefaultField(string fieldKey, string value);
        /// <summary>
        /// Removes a default field (if it exists)
        /// </summary>
        /// <param name="fieldKey"></param>
        void RemoveDefaultField(string fieldKey);

        /// <summary>
        /// Clears all remaining API Profiles to prepare for a launch
        /// </summary>
        void ClearProfiles();

        /// <summary>
        /// Gets a specific profile
        /// </summary>
        /// <param name="profileKey">The key of the profile (E.g. 'maestro_live')</param>
        /// <returns>The <see cref="IApiProfile"/> which is currently in a queue</returns>
        IApiProfile GetProfile(string profileKey);

        /// <summary>
        /// Gets a <see cref="System.Boolean"/> to indicate if a profile exists
        /// </summary>
        /// <param name="profileKey">The key of the profile (E.g. 'maestro_live')</param>
        bool HasProfile(string profileKey);

        /// <summary>
        /// Gets a path to the API Service (prefixed with the host name)
        /// </summary>
        /// <param name="endpointPath">The <see cref="IApiProfile.ApiPath"/> of an <see cref="IApiProfile"/></param>
        /// <returns>A full path to a fixed API domain</returns>
        Uri GetFullUri(string endpointPath);

        /// <summary>
        /// Get timestamp of last call based on UTC time.
        /// </summary>
        /// <returns>Time in Milliseconds</returns>
        [Obsolete("User GetServerAdjustedLocalUtcTimestamp")]
        long GetTimestamp();

        /// <summary>
        /// Get the last timestamp captured by a response from the server (if any response exists).
        /// </summary>
        /// <returns>Timestamp of most recent response or -1 if no response is found.</returns>
        long GetLastServerTimestamp();

        /// <summary>
        /// Get the current Local Utc Timestamp.
        /// </summary>
        /// <returns>Time in Milliseconds</returns>
        long GetLocalUtcTimestamp();

        /// <summary>
        /// Get the current Local Utc Timestamp adjusted to roughly match server time if a difference has occurred.
        /// </summary>
        /// <returns>Time in Milliseconds</returns>
        long GetServerAdjustedLocalUtcTimestamp();

        /// <summary>
        /// Registers a middleware class that is executed on all request
        /// </summary>
        /// <param name="apiRequestMiddleware">An instance of <see cref="IApiRequestMiddleware"/></param>
        void RegisterMiddleware(IApiRequestMiddleware apiRequestMiddleware);
        /// <summary>
        /// Registers a middleware class that is executed on all responses
        /// </summary>
        /// <param name="apiResponseMiddleware">An instance of <see cref="IApiResponseMiddleware"/></param>
        void RegisterMiddleware(IApiResponseMiddleware apiResponseMiddleware);
    }
}

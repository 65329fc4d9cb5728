using System;
using System.Collections.Generic;

namespace CYDAVIK.ApiServices.V1.Interfaces
{
    /// <summary>
    /// An <seealso cref="IApiProfile"/> is an object that contains context to an API environment. It has a consistent key, fixed endpoints - and an expandable list of domains.
    /// An <seealso cref="IApiProfile"/> object contains information that can be parsed by an API Service, and can be initialized by a resource enumerate payload.
    /// </summary>
    public interface IApiProfile
    {
        /// <summary>
        /// The name of the Profile which is queryable.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// A prefix path, that is appended to many Domains. This defaults to "api/v1"
        /// </summary>
        string ApiPath { get; }

        /// <summary>
        /// A custom Dictionary of path endpoints. (eg. 'sign_in_path')
        /// </summary>
        Dictionary<string, string> Endpoints { get; }

        /// <summary>
        /// A custom Dictionary of root endpoints. (eg. 'com.api_root_url')
        /// </summary>
        Dictionary<string, string> Domains { get; }

        /// <summary>
        /// Gets the resource enumerate payload
        /// </summary>
        /// <returns>The resource enumerate payload</returns>
        IResourceEnumeratePayload GetResourceEnumerate();

        /// <summary>
        /// Gets and casts the resource enumerate payload
        /// </summary>
        /// <returns>The resource enumerate payload</returns>
        T GetResourceEnumerate<T>() where T : IResourceEnumeratePayload;

        /// <summary>
        /// Gets a path of a defined endpoint
        /// </summary>
        /// <param name="endPointKey">The key which maps to the endpoint path</param>
        /// <returns>the endpoint path</returns>
        string GetEndpointPath(string endPointKey);

        /// <summary>
        /// Gets a URI of a defined api domain
        /// </summary>
        /// <param name="domainKey">The key which maps to the api domain path</param>
        /// <returns>the <see cref="Uri"/> of the defined api domain</returns>
        Uri GetDomain(string domainKey);

        /// <summary>
        /// Gets a string of a path from a defined api domain
        /// </summary>
        /// <param name="domainKey">The key which the maps to the api domain path</param>
        /// <returns>The api domain path as a string</returns>
        string GetDomainAsString(string domainKey);

        /// <summary>
        /// Initializes the API Profile using a resource enumerate payload
        /// </summary>
        /// <param name="payload">The resource enumerate payload which is parsed into an instance of <see cref="IApiProfile"/></param>
        void Initialize(IResourceEnumeratePayload payload);
    }
}

/*
 * Holds one API's base path plus endpoint and domain lookup tables, filled from a
 * resource-enumerate payload. The typed Initialize replaces both tables and uses empty ones when
 * the payload lacks them. The dynamic overload stores the raw object, converts it and then runs
 * the typed overload. Lookups return null for unknown keys.
 */
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Interfaces;
using System;
using System.Collections.Generic;
namespace CYDAVIK.ApiServices.V1.Core
{
    public class ApiProfile : IApiProfile
    {
        public string Key { get; private set; }
        public string ApiPath { get; private set; }
        public Dictionary<string, string> Endpoints { get; private set; }
        public Dictionary<string, string> Domains { get; private set; }

        private IResourceEnumeratePayload _resourceEnumeratePayload;
        private IDynamicObject _resourceEnumeratePayloadDynamic;

        public ApiProfile(string key, string apiPath)
        {
            Key = key;
            ApiPath = apiPath;
            Endpoints = new Dictionary<string, string>();
            Domains = new Dictionary<string, string>();
        }

        public string GetEndpointPath(string endpointKey)
        {
            if (Endpoints.ContainsKey(endpointKey))
            {
                string endpointPath = Endpoints[endpointKey];
                // Plain concatenation with no separator added: ApiPath "/v1" with stored "/users"
                // gives "/v1/users", but with "users" gives "/v1users".
                return ApiPath + endpointPath;
            }
            return null;
        }

        public void Initialize(IResourceEnumeratePayload payload)
        {
            _resourceEnumeratePayload = payload;
            // Missing tables become empty dictionaries, so later ContainsKey calls never run on
            // null.
            Endpoints = payload.ApiEndpoints ?? new Dictionary<string, string>();
            Domains = payload.ApiDomains ?? new Dictionary<string, string>();
        }

        public void Initialize(IDynamicObject payload)
        {
            _resourceEnumeratePayloadDynamic = payload;
            Initialize(payload.ToObject<IResourceEnumeratePayload>());
        }

        public Uri GetDomain(string domainKey)
        {
            if (Domains.ContainsKey(domainKey))
            {
                // The stored string must be an absolute URI, or the Uri constructor throws
                // UriFormatException.
                return new Uri(Domains[domainKey]);
            }

            return null;
        }


        public T GetResourceEnumerate<T>() where T : IResourceEnumeratePayload
        {
            if (_resourceEnumeratePayloadDynamic != null)
            {
                // The dynamic source is converted again on every call, so T can be a concrete type
                // with members beyond the interface.
                return _resourceEnumeratePayloadDynamic.ToObject<T>();
            }
            // With no dynamic payload the stored object is cast, which throws if it is not a T.
            return (T)_resourceEnumeratePayload;
        }

        public IResourceEnumeratePayload GetResourceEnumerate()
        {
            if (_resourceEnumeratePayloadDynamic != null)
            {
                return _resourceEnumeratePayloadDynamic.ToObject<IResourceEnumeratePayload>();
            }
            return _resourceEnumeratePayload;
        }

        public string GetDomainAsString(string domainKey)
        {
            if (Domains.ContainsKey(domainKey))
            {

                return Domains[domainKey];
            }

            return null;
        }
    }
}

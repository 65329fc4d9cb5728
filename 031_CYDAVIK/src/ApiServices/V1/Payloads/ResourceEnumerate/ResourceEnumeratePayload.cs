/*
 * Typed resource-enumerate result. Its ApiEndpoints and ApiDomains tables are what
 * ApiProfile.Initialize copies into a profile, with null tables replaced by empty ones.
 */
using CYDAVIK.ApiServices.V1.Interfaces;
using System;
using System.Collections.Generic;

namespace CYDAVIK.ApiServices.V1.Payloads.ResourceEnumerate
{
    [Serializable]
    public class ResourceEnumeratePayload : IResourceEnumeratePayload
    {
        public Dictionary<string, string> ApiEndpoints { get; set; }
        public Dictionary<string, string> ApiDomains { get; set; }
        public Dictionary<string, string> WebPages { get; set; }
        /// <summary>
        /// ContentHash and ReferenceTimestamp are carried as received; nothing here reads them.
        /// </summary>
        public string ContentHash { get; set; }
        public long ReferenceTimestamp { get; set; }
    }
}

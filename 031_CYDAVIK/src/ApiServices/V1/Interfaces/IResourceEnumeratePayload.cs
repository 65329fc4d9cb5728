/*
 * Carries three string-to-string maps for API endpoints, API domains and web pages, together with
 * a content hash and a long reference timestamp, all read-write.
 */
using System.Collections.Generic;
using CYDAVIK.CDNServices.V1.Payloads;

namespace CYDAVIK.ApiServices.V1.Interfaces {
    public interface IResourceEnumeratePayload {
        Dictionary<string, string> ApiEndpoints { get; set; }
        Dictionary<string, string> ApiDomains { get; set; }
        Dictionary<string, string> WebPages { get; set; }
        string ContentHash { get; set; }
        long ReferenceTimestamp { get; set; }
    }
}

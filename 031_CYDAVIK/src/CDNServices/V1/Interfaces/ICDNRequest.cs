/*
 * Identifies one CDN asset by manifest path and key, with a cache priority and per-request
 * variables; IEquatable lets implementations define when two requests count as the same.
 */
using System;
using System.Collections.Generic;

namespace CYDAVIK.CDNServices.V1.Interfaces {
    public interface ICDNRequest : IEquatable<ICDNRequest> {
        string Path { get; set; }
        string Key { get; set; }
        int CachePriority { get; set; }
        IDictionary<string, string> Variables { get; set; }
    }
}

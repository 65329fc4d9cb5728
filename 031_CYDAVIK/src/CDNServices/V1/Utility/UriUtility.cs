/*
 * Joins a base URI and a relative path into a Uri, adding a slash only when neither side already
 * has one at the join.
 */
using System;
using System.Collections.Generic;

namespace CYDAVIK.CDNServices.V1.Utility
{
    public static class UriUtility
    {
        private static Dictionary<string, string[]> _matchCacheList = new Dictionary<string, string[]>();


        private const string _uriPattern = @"([a-zA-Z\.0-9\-]+)[\/\\]*";
        private const string _separator = @"/";

        public static Uri Combine(string baseUri, string relativePath)
        {
            var separator = (!baseUri.EndsWith(_separator) && !relativePath.StartsWith(_separator))
                ? _separator
                : string.Empty;

            return new Uri(baseUri + separator + relativePath);
        }
    }
}

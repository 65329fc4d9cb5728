/*
 * Builds request URIs by replacing the path on a builder made from the host; Setup must run before
 * GetFullUri.
 */
using System;
using CYDAVIK.ApiServices.V1.Interfaces;

namespace CYDAVIK.ApiServices.V1.Core
{
	public class UriProvider : IUriProvider
	{
		private UriBuilder _uriBuilder;
		
		public void Setup(Uri hostPath)
		{
			_uriBuilder = new UriBuilder(hostPath);
		}

		public Uri GetFullUri(string endpointPath)
		{
			// Scheme, host and port come from the host Uri. The builder is shared, so each call
			// overwrites the path set by the previous one.
			_uriBuilder.Path = endpointPath;
			return _uriBuilder.Uri;
		}
	}
}

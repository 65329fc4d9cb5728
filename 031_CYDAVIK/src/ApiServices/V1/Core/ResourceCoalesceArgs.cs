/*
 * Arguments for a resource coalesce call. ApiService adds them to the request's Arguments, and
 * PrepareRequest serializes them into the "arguments" field. The parameterless constructor uses
 * the default platform and the "dev" environment.
 */
using System;
using CYDAVIK.ActivityServices.V1.Interfaces;
using CYDAVIK.ApiServices.V1.Interfaces;

namespace CYDAVIK.ApiServices.V1.Core
{
	public class ResourceCoalesceArgs : IResourceCoalesceArgs
	{
		public string Platform { get; set; }
		public string Environment { get; set; }
		
		public ResourceCoalesceArgs()
		{
			Platform = "default_platform";
			Environment = "dev";
		}
		
		public ResourceCoalesceArgs(string platform, string environment)
		{
			Platform = platform;
			Environment = environment;
		}
	}
}

/*
 * Default settings that ApiService reads: the profile key used when none is given, and the two
 * initialization paths appended to a profile's ApiPath.
 */
using CYDAVIK.ApiServices.V1.Interfaces;

namespace CYDAVIK.ApiServices.V1.Core
{
	public class ApiServiceConfigProvider : IApiServiceConfigProvider
	{
		public string DefaultProfileKey { get; set; } = "default";

		public string ResourceEnumerate { get; set; } = "/Resource/Enumerate/init";
		
		public string ResourceCoalesce { get; set; } = "/Resource/Coalesce/init";
	}
}

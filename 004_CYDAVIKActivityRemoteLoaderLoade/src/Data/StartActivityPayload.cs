/*
 * Deserialized payload for starting an activity, with its info sections kept as unparsed JSON
 * tokens.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// ReSharper disable once CheckNamespace
namespace CYDAVIK.ActivityRemoteLoader.Loader.Data
{
	[System.Serializable]
	public class StartActivityPayload
	{
		/// <summary>
		/// The attribute lets Json.NET use the private setter.
		/// </summary>
		[JsonProperty("legacy_game")]
		public bool IsLegacyGame { get; private set; }
		
		[JsonProperty("activity_info")]
		public JToken ActivityInfo { get; private set; }
		
		[JsonProperty("legacy_activity_info")]
		public JToken LegacyActivityInfo { get; private set; }
	}
}

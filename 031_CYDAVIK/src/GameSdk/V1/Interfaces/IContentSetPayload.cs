/*
 * A named set of content items, both marked [JsonProperty] for Newtonsoft.Json, with lookup of an
 * item by name.
 */
using Newtonsoft.Json;

namespace CYDAVIK.GameSdk.V1.Interfaces
{
	public interface IContentSetPayload
	{
		[JsonProperty]
		IContentItemPayload[] Items { get; set; }
		[JsonProperty]
		string Name { get; set; }

		IContentItemPayload FindByName(string name);
	}
}

/*
 * Describes one transition as a blank, an addressable prefab key or a full class name; IsPrefab is
 * true whenever AddressableKey is non-empty, and the service checks IsEmpty before it.
 */
using Newtonsoft.Json;

namespace CYDAVIK.TemplatesCommon.Data
{
    internal class TransitionDefinition
    {
        public bool IsPrefab => !string.IsNullOrEmpty(AddressableKey);

		[JsonProperty]
        public bool IsEmpty { get; private set; } = true;

		[JsonProperty]
        public string AddressableKey { get; private set; } = string.Empty;

		[JsonProperty]
        public string FullClassName { get; private set; } = string.Empty;
    }
}

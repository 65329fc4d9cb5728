/*
 * Round data shape holding the Addressables key of the prop to spawn.
 */
using Newtonsoft.Json;

namespace CYDAVIK.TemplatesCharacters.Data
{
    public class ReactiveGamePropsData
    {
        [JsonProperty]
        public string AddressableKey { get; set; }
    }
}

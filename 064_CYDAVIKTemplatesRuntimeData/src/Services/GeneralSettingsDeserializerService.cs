/*
 * Deserializes GeneralSettings with Json.NET's default settings and no further checks, so missing
 * sections stay null.
 */
namespace CYDAVIK.TemplatesRuntimeData.Services
{
    using CYDAVIK.TemplatesRuntimeData.API.Data;
    using CYDAVIK.TemplatesRuntimeData.API.Services;
    using Newtonsoft.Json;

    internal class GeneralSettingsDeserializerService : IGeneralSettingsDeserializerService
    {
        public GeneralSettings Deserialize(string json)
        {
            return JsonConvert.DeserializeObject<GeneralSettings>(json);
        }
    }
}

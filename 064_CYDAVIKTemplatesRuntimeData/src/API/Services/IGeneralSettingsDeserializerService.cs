/*
 * Contract for turning a JSON string into GeneralSettings.
 */
namespace CYDAVIK.TemplatesRuntimeData.API.Services
{
    using CYDAVIK.TemplatesRuntimeData.API.Data;

    public interface IGeneralSettingsDeserializerService
    {
        GeneralSettings Deserialize(string json);
    }
}

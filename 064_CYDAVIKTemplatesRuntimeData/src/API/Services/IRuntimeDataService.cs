/*
 * Contract for the current activity's settings and round state, pushed by Init and popped by
 * Deinit.
 */
namespace CYDAVIK.TemplatesRuntimeData.API.Services
{
    using CYDAVIK.TemplatesRuntimeData.API.Data;

    public interface IRuntimeDataService
    {
        TemplateRuntimeData RuntimeData { get; }
        GeneralSettings GeneralSettings { get; }

        void Init(GeneralSettings generalSettings);
        void Deinit();
    }
}

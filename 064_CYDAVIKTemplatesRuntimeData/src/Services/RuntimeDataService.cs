/*
 * Keeps paired stacks of GeneralSettings and TemplateRuntimeData so that nested activities can be
 * entered and left. Init pushes onto both stacks, and Deinit pops both, then shows the previous
 * settings if any remain.
 */
namespace CYDAVIK.TemplatesRuntimeData.Services
{
    using System.Collections.Generic;
    using CYDAVIK.TemplatesRuntimeData.API.Data;
    using CYDAVIK.TemplatesRuntimeData.API.Services;

    internal class RuntimeDataService : IRuntimeDataService
    {
        private List<TemplateRuntimeData> _runtimeDataList;
        private readonly List<GeneralSettings> _generalSettingsList = new List<GeneralSettings>();

        public TemplateRuntimeData RuntimeData
        {
            get
            {
                // Null before the first Init or after every entry has been popped.
                if (_runtimeDataList == null || _runtimeDataList.Count == 0)
                    return null;
                
                return _runtimeDataList[_runtimeDataList.Count - 1];
            }
            // Appends instead of replacing, which makes the new value the top entry.
            private set { _runtimeDataList.Add(value); }
        }

        public GeneralSettings GeneralSettings { get; private set; }

        public void Init(GeneralSettings generalSettings)
        {
            GeneralSettings = generalSettings;
            _generalSettingsList.Add(generalSettings);
            if (_runtimeDataList == null)
            {
                _runtimeDataList = new List<TemplateRuntimeData>();
            }

            // Each Init starts a fresh state at Round 0 over that settings' rounds, and earlier
            // states stay below it.
            RuntimeData = new TemplateRuntimeData
            {
                Rounds = generalSettings.RoundData.Rounds
            };
        }


        public void Deinit()
        {
            _runtimeDataList.RemoveAt(_runtimeDataList.Count - 1);
            _generalSettingsList.RemoveAt(_generalSettingsList.Count - 1);
            if (_generalSettingsList.Count > 0)
                GeneralSettings = _generalSettingsList[_generalSettingsList.Count - 1];
        }
    }
}

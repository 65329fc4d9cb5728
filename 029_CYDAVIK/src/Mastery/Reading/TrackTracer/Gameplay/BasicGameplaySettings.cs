/*
 * Holds the setup values a TrackTracer game exposes through IGameplaySettings: data names, sound
 * bank keys, helping-hand view settings, a colour blacklist and the level name. Every value is set
 * once by the constructor, and the private setters keep it from being reassigned afterward.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.TrackTracer.HelpingHand;

namespace CYDAVIK.Mastery.Reading.TrackTracer.Gameplay
{
    internal class BasicGameplaySettings : IGameplaySettings
    {
        public string GameWorldDataName { get; private set; }
        public string PhonemeBlendValuesDataName { get; private set; }
        public string LevelDataName { get; private set; }
        public string[] SoundBankKeys { get; private set; }
        public string LevelName { get; private set; }

        public string HelpingHandViewPath { get; private set; }
        public HelpingHandViewData HelpingHandViewData { get; private set; }

        public string[] ColorsBlacklist { get; private set; }
        public string BlurtAnimatedTextureDataName { get; private set; }

        /// <summary>
        /// Each property is copied straight from its argument with no checks, so null names or
        /// arrays pass through as null. The two arrays are kept as the same references, so a caller
        /// that edits its array later changes what these properties return. levelDataName comes
        /// second here, ahead of phonemeBlendValuesDataName, which is not the order the properties
        /// are declared in.
        /// </summary>
        public BasicGameplaySettings(
            string gameWorldDataName,
            string levelDataName,
            string phonemeBlendValuesDataName,
            string[] soundBankKeys,
            string helpingHandViewPath,
            HelpingHandViewData helpingHandViewData,
            string[] colorsBlacklist,
            string levelName,
            string blurtAnimatedTextureDataName)
        {
            this.GameWorldDataName = gameWorldDataName;
            this.LevelDataName = levelDataName;
            this.PhonemeBlendValuesDataName = phonemeBlendValuesDataName;
            this.SoundBankKeys = soundBankKeys;
            this.HelpingHandViewPath = helpingHandViewPath;
            this.HelpingHandViewData = helpingHandViewData;
            this.ColorsBlacklist = colorsBlacklist;
            this.LevelName = levelName;
            this.BlurtAnimatedTextureDataName = blurtAnimatedTextureDataName;
        }
    }

}

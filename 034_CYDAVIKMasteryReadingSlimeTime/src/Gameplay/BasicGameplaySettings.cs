/*
 * Holds one fixed set of gameplay configuration values, including data asset names, sound bank and
 * key sets, the helping-hand view, a coroutine tag, a color blacklist and a sun-ray count. The
 * constructor supplies every value once, and the private setters keep them unchanged afterwards.
 * One instance serves both settings interfaces.
 */
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Gameplay
{
    internal class BasicGameplaySettings : IGameplaySettings, IEntityComponentSettings
    {
        public string GameWorldDataName { get; private set; }
        public string LevelDataName { get; private set; }
        public string[] SoundBankKeys { get; private set; }
        public string LevelName { get; private set; }
        public string HelpingHandViewPath { get; private set; }
        public HelpingHand.HelpingHandViewData HelpingHandViewData { get; private set; }
        public NarratorVoKeys NarratorVoKeys { get; private set; }
        public SfxKeys SfxKeys { get; private set; }
        public PhonemeKeys PhonemeKeys { get; private set; }
        public string CoreGameCoroutineTag { get; private set; }
        public string PhonemeBlendValuesDataName { get; private set; }
        public string OnsetDelayDataName { get; private set; }
        public string[] ColorsBlacklist { get; private set; }
        public int MaxSunRays { get; private set; }

        /// <summary>
        /// The parameter order differs from the property order, because levelName comes after the
        /// helping-hand pair, so positional callers must follow this signature. No argument is
        /// checked, so nulls and any maxSunRays value, including zero or a negative number, are
        /// stored as given.
        /// </summary>
        public BasicGameplaySettings(
            string gameWorldDataName, string levelDataName, string[] soundBankKeys, 
            string helpingHandViewPath, HelpingHand.HelpingHandViewData helpingHandViewData, 
            string levelName, NarratorVoKeys narratorVoKeys, SfxKeys sfxKeys, PhonemeKeys phonemeKeys, string coreGameCoroutineTag,
            string phonemeBlendValuesDataName, string onsetDelayDataName, string [] colorsBlacklist, int maxSunRays)
        {
            GameWorldDataName = gameWorldDataName;
            LevelDataName = levelDataName;
            // Only the array reference is stored, so later changes the caller makes to the same
            // array show through here.
            SoundBankKeys = soundBankKeys;
            HelpingHandViewPath = helpingHandViewPath;
            HelpingHandViewData = helpingHandViewData;
            LevelName = levelName;
            NarratorVoKeys = narratorVoKeys;
            SfxKeys = sfxKeys;
            PhonemeKeys = phonemeKeys;
            CoreGameCoroutineTag = coreGameCoroutineTag;

            PhonemeBlendValuesDataName = phonemeBlendValuesDataName;
            OnsetDelayDataName = onsetDelayDataName;
            // Like SoundBankKeys, this shares the caller's array rather than holding a copy.
            ColorsBlacklist = colorsBlacklist;
            MaxSunRays = maxSunRays;
        }
    }
}

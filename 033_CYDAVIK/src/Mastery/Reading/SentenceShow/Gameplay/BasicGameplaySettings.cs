/*
 * Holds the settings for one gameplay session behind IGameplaySettings. The constructor copies
 * each argument into a property whose setter is private, so the values can only be assigned inside
 * this class. The two arrays are kept as references, not copied.
 */
using CYDAVIK.Mastery.Reading.SentenceShow.HelpingHand;
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.SentenceShow.Gameplay
{
	internal class BasicGameplaySettings : IGameplaySettings
	{
		public string GameWorldDataName { get; private set; }

		public string PhonemeBlendValuesDataName { get; private set; }

		public string[] SoundBankKeys { get; private set; }

		public string HelpingHandViewPath { get; private set; }

		public HelpingHandViewData HelpingHandViewData { get; private set; }

		public string Module { get; private set; }

		public string[] ColorsBlacklist { get; private set; }

		public bool BossLevel { get; private set; }

		/// <summary>
		/// Parameter order differs from property order: module comes last, after bossLevel, so
		/// positional callers must pass it in that slot.
		/// </summary>
		public BasicGameplaySettings(string gameWorldDataName,
			string phonemeBlendValuesDataName,
			string[] soundBankKeys,
			string helpingHandViewPath,
			HelpingHandViewData helpingHandViewData,
			string[] colorsBlacklist,
			bool bossLevel,
			string module)
		{
			GameWorldDataName = gameWorldDataName;
			PhonemeBlendValuesDataName = phonemeBlendValuesDataName;
			SoundBankKeys = soundBankKeys;
			HelpingHandViewPath = helpingHandViewPath;
			HelpingHandViewData = helpingHandViewData;
			ColorsBlacklist = colorsBlacklist;
			BossLevel = bossLevel;
			Module = module;
		}
	}
}

/*
 * Holds the configuration for a Twirly Words gameplay controller: sound bank keys, level data
 * name, tile color and mascot. The constructor stores each argument as given, without checks, and
 * the setters are private, so values change only inside this class.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Game;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
	/// <summary>GamePlay controller settings for the Twirly Words app.</summary>
	public class TwirlyWordsGameplayControllerSettings : IGameplaySettings, IEntityComponentSettings
	{
		public string[] SoundBankKeys { get; private set; }
		public string LevelDataName { get; private set; }
		public string TileColor { get; private set; }
		public string Mascot { get; private set; }

		public TwirlyWordsGameplayControllerSettings(string[] soundBankKeys, string levelDataName, string tileColor, string mascot)
		{
			SoundBankKeys = soundBankKeys;
			LevelDataName = levelDataName;
			TileColor = tileColor;
			Mascot = mascot;
		}
	}
}

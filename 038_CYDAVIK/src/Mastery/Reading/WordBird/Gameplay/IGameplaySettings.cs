/*
 * Defines the gameplay strategy choice and the settings a gameplay entity reads. These cover data
 * asset names, sound bank keys, the level name, and where and how the helping hand view is built.
 */
using CYDAVIK.Mastery.Reading.WordBird.HelpingHand;
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.WordBird.Gameplay
{
	internal enum GameplayStrategy
	{
		Demo,
		PracticeFirst
	}

	internal interface IGameplaySettings : IEntityComponentSettings
	{
		string GameWorldDataName { get; }
		string LevelDataName { get; }
		string[] SoundBankKeys { get; }
		string HelpingHandViewPath { get; }
		HelpingHandViewData HelpingHandViewData { get; }
		string LevelName { get; }
	}
}

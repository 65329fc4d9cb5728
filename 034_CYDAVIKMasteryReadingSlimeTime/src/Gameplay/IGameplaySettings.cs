/*
 * Entity component settings for gameplay: the level name and the names of its world, phoneme
 * blend, onset delay and level data, plus sound bank keys, narrator keys, a colour blacklist and
 * the helping hand's view path and data.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.SlimeTime.HelpingHand;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Gameplay
{
    internal interface IGameplaySettings : IEntityComponentSettings
    {
        string LevelName { get; }

        string GameWorldDataName { get; }

        string PhonemeBlendValuesDataName { get; }

        string OnsetDelayDataName { get; }

        string LevelDataName { get; }

        string[] SoundBankKeys { get; }

        NarratorVoKeys NarratorVoKeys { get; }

        string[] ColorsBlacklist { get; }

        string HelpingHandViewPath { get; }

        HelpingHandViewData HelpingHandViewData { get; }
    }
}

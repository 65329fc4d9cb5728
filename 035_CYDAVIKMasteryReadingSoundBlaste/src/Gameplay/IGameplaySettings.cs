/*
 * Declares the gameplay settings contract. It covers asset names for game world, phoneme blend,
 * level and card sprite data, sound bank keys, voice-over, emote and sfx key sets, a colour
 * blacklist and helping hand view settings. A two-value strategy enum sits alongside it.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.SoundBlaster.SoundSheet;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay
{
    internal enum GameplayStrategy
    {
        Demo,
        PracticeFirst
    }

    internal interface IGameplaySettings
        : IEntityComponentSettings
    {
        // SETTINGS
        string GameWorldDataName { get; }
        string PhonemeBlendValuesDataName { get; }
        string LevelDataName { get; }
        string[] SoundBankKeys { get; }
        NarratorVoKeys NarratorVoKeys { get; }
        string CardSpritesDictionaryName { get; }
        BlurtEmoteKeys BlurtEmoteKeys { get; }
        CardSfxKeys CardSfxKeys { get; }
        CardVoKeys CardVoKeys { get; }
        string[] ColorsBlacklist { get; }
        string HelpingHandViewPath { get; }
        Reading.SoundBlaster.HelpingHand.HelpingHandViewData HelpingHandViewData { get; }
    }
}

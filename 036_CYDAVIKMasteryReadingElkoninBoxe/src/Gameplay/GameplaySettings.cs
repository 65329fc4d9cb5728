/*
 * Declares the gameplay settings: a two-value strategy enum, and a settings interface extending
 * the entity component settings. It names the data assets to load (world, level, blend and phoneme
 * values, card sprites), the sound bank keys, voice-over and sound effect keys, the desk collider
 * path and a colour blacklist. ColorsBlacklist and SFXKeys have the same types as the matching
 * parameters of IGameWorldController.Setup.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.LogServices.V1.Interfaces;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SFX;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.VoKeys;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay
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
        string ElongatedWordBlendDataName { get; }
        string PhonemeBlendValuesDataName { get; }
        string FinalWordPhonemeValuesDataName { get; }
        string[] SoundBankKeys { get; }
        BlurtVoKeys BlurtVoKeys { get; }
        NarratorVoKeys NarratorVoKeys { get; }
        string CardSpritesDictionaryName { get; }
        string DeskColliderPath { get; }
        string[] ColorsBlacklist { get; }
        
        SFXKeys SFXKeys { get; }
    }
}

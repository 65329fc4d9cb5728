/*
 * Defines the gameplay strategy options and the settings a gameplay entity component reads. These
 * cover names of data assets to load, version and index selectors, font size, sound bank keys,
 * helping-hand view configuration, a color blacklist and dynamic bundles.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay;
using CYDAVIK.Mastery.Reading.ReadingWithNano.HelpingHand;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay
{
  internal enum GameplayStrategy
  {
    Demo,
    PracticeFirst
  }

  internal interface IGameplaySettings : IEntityComponentSettings
  {
    string GameWorldDataName { get; }

    bool IsGameVersion2 { get; }

    int VehicleSetIndex { get; }

    int IntroIndex { get; }
    
    float FontSize { get; }
    
    string PhonemeBlendValuesDataName { get; }
    
    string [] SoundBankKeys { get; }

    string HelpingHandViewPath { get; }
    HelpingHandViewData HelpingHandViewData { get; }
    
    string CardSpritesDictionaryName { get; }
    
    string LevelName { get; }
    
    string [] ColorsBlacklist { get; }

    
    DynamicBundles [] DynamicBundles { get; }
  }
}

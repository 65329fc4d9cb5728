/*
 * Lists the tutorial strategy types and declares the resolver that returns a strategy for one of
 * them; IPlayerDataService.CurrentWordTutorialType has this enum's type.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.TutorialStrategies
{
    internal enum TutorialStrategyType
    {
        tutorial_isolate_phoneme,
        isolate_phoneme,
        tutorial_build_word,
        build_word,
        bonus_card,
        
        tutorial_initial, 
        tutorial_medial, 
        tutorial_final, 
        isolate_initial, 
        isolate_medial,
        isolate_final,
    }
    
    internal interface ITutorialStrategyResolver
    {
        ISingleGuidedTutorialStrategy GetStrategy(TutorialStrategyType tutorialType);
    }
}

/*
 * Hands out one strategy object per TutorialStrategyType. It creates the object on first request
 * and returns the cached instance afterwards, so properties assigned to a strategy persist for
 * later callers asking for the same type.
 */
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.TutorialStrategies
{
    internal class TutorialStrategyResolver : ITutorialStrategyResolver
    {
        #region Members

        private readonly Dictionary<TutorialStrategyType, ISingleGuidedTutorialStrategy> _tutorialStrategiesMap;

        #endregion

        #region Constructors
        
        public TutorialStrategyResolver()
        {
            _tutorialStrategiesMap = new Dictionary<TutorialStrategyType, ISingleGuidedTutorialStrategy>();
        }

        #endregion

        /*** ITutorialStrategyResolver methods ***/

        public ISingleGuidedTutorialStrategy GetStrategy(TutorialStrategyType tutorialType)
        {
            if(!_tutorialStrategiesMap.TryGetValue(tutorialType, out ISingleGuidedTutorialStrategy tutorialStrategy))
            {
                tutorialStrategy = CreateStrategy(tutorialType);
                _tutorialStrategiesMap[tutorialType] = tutorialStrategy;
            }

            return tutorialStrategy;
        }

        /*** Private methods ***/

        static private ISingleGuidedTutorialStrategy CreateStrategy(TutorialStrategyType tutorialType)
        {
            // Chooses by the enum member's name. Any name containing lowercase "tutorial" (an
            // ordinal, case-sensitive match) gets a BasicSingleGuidedTutorialStrategy that keeps
            // that type. Every other type gets its own NormalGameplayStrategy, whose StrategyType
            // is build_word.
            if(tutorialType.ToString().Contains("tutorial"))
            {
                return new BasicSingleGuidedTutorialStrategy(tutorialType);
            }
            else
            {
                return new NormalGameplayStrategy();
            }
        }
    }
}

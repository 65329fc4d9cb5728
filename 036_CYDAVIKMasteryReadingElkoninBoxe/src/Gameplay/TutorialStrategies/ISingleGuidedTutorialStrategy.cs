/*
 * Declares a tutorial strategy for single-guided play. It holds settable references to settings,
 * the world controller, player data and audio, reports its type and two flags, and provides the
 * steps a round calls on it, most of which return promises.
 */
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SingleGuided;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameWorld;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.PlayerData;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.TutorialStrategies
{
    internal interface ISingleGuidedTutorialStrategy
    {
        /// <summary>
        /// These are settable, so they can be assigned after the strategy is obtained from
        /// ITutorialStrategyResolver.GetStrategy.
        /// </summary>
        SingleGuidedGameplaySettings Settings { get; set; }
        IGameWorldController WorldController { get; set; }
        IPlayerDataService PlayerDataService { get; set; }
        IGameAudioService GameAudioService { get; set; }
        
        // configs (marker properties)
        TutorialStrategyType StrategyType { get; }
        bool AreBlurtDragsAllowed { get; set; }
        bool IsHelpingOnWA { get; set; }
        
        // logic (actionables)
        void GenerateBlurts(string[] soundIds);
        IPromise WalkBlurtsToRestPositions();
        void SetBlurtStatesAfterClick();
        /// <summary>
        /// tooManyWrongsMode pairs with IScoreService.AreTooManyWrongAttempts by name only; the
        /// caller decides the flag.
        /// </summary>
        IPromise OnSubmitButtonNotClickedInactivity(bool tooManyWrongsMode);
        IPromise PlayPerfectCaSequence(bool shouldContinue);
        IPromise PlayRoundOutroSequence();
    }
}

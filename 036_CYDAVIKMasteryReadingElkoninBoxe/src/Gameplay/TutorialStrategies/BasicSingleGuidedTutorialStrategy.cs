/*
 * Tutorial variant of the single-guided strategy. It disables blurt dragging after a click, hovers
 * a helping hand over the submit button whenever inactivity is reported, and plays lines from
 * Settings.TutorialVoKeys. Settings, WorldController and GameAudioService must be assigned before
 * any method runs, because each method dereferences them without a check. PlayerDataService is
 * accepted but never read here.
 */
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameWorld;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.PlayerData;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SingleGuided;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.TutorialStrategies
{
    internal class BasicSingleGuidedTutorialStrategy : ISingleGuidedTutorialStrategy
    {
        #region Properties

        public SingleGuidedGameplaySettings Settings { get; set; }
        public IGameWorldController WorldController { get; set; }
        public IPlayerDataService PlayerDataService { get; set; }
        public IGameAudioService GameAudioService { get; set; }
        public bool AreBlurtDragsAllowed { get; set; }
        
        /// <summary>
        /// Always reports true; the empty setter discards writes so the interface is still
        /// satisfied.
        /// </summary>
        public bool IsHelpingOnWA 
        { 
            get => true; 
            set { } 
        }
        public TutorialStrategyType StrategyType { get; private set; }
        #endregion

        #region Constructors

        public BasicSingleGuidedTutorialStrategy(TutorialStrategyType strategyType)
        {
            StrategyType = strategyType;
        }

        #endregion

        public void GenerateBlurts(string[] soundIds)
        {
            // Passes true where NormalGameplayStrategy relies on the parameter's default, and
            // WalkBlurtsToRestPositions below does the same.
            WorldController.GenerateBlurts(soundIds, true);
        }

        public IPromise WalkBlurtsToRestPositions()
        {
            return WorldController.WalkBlurtsToRestPositions(true);
        }
        
        public void SetBlurtStatesAfterClick()
        {
            WorldController.SetAllBlurtsDraggableEnabled(false);
        }
        
        /// <summary>
        /// tooManyWrongsMode is ignored. The ThatsRight line plays first, then the hand hovers and
        /// the attract effect is left looping.
        /// </summary>
        public IPromise OnSubmitButtonNotClickedInactivity(bool tooManyWrongsMode)
        {
            return PromiseUtilities.Sequence(
                () => GameAudioService.Play(
                Settings.TutorialVoKeys.ThatsRight),
                () => 
                {
                    WorldController.HoverHelpingHandOnSubmitButton();
                    WorldController.PlaySubmitButtonAttractVfx(
                        toPlay: true,
                        stayLooping: true);
                    return Promise.Resolved();
                });
        }

        /// <summary>
        /// shouldContinue is ignored. The EarnedFirstCard line and the card-completion chain are
        /// joined through All, so the result resolves once both have finished.
        /// </summary>
        public IPromise PlayPerfectCaSequence(bool shouldContinue)
        {
            IPromise earnCardSequence = PromiseUtilities.Sequence(() => 
            {
                return GameAudioService.Play(Settings.TutorialVoKeys.EarnedFirstCard);
            });

            IPromise setCompletedSequence = PromiseUtilities.Sequence(
                () => 
                {
                    WorldController.SetCardState(Cards.CardState.Completed);
                    return WorldController.LeaveDogsBack(true);
                },
                () => 
                {
                    return WorldController.MoveCardToRoundEndPosition();
                });
            
            return PromiseUtilities.All(earnCardSequence, setCompletedSequence);
        }

        public IPromise PlayRoundOutroSequence()
        {
            return PromiseUtilities.Sequence(
                        () => 
                        {
                            WorldController.ShowLevelEndArea();
                            // The first slot animates only when the scoreboard is in tutorial
                            // mode; the FillAllSlots line plays either way, and its promise ends
                            // the sequence.
                            if(WorldController.ScoreBoard.IsTutorial)
                            {
                                WorldController.AnimateFirstSlot();
                            }

                            return GameAudioService.Play(Settings.TutorialVoKeys.FillAllSlots);
                        });
        }
    }
}

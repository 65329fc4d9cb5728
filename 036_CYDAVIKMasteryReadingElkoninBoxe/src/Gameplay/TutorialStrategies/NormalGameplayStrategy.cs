/*
 * Regular play strategy that the resolver hands out for every strategy type whose name lacks
 * "tutorial". Blurts stay draggable, inactivity prompts read the current word and position from
 * PlayerDataService, and feedback comes from Settings.FeedbackVoKeys. Settings, WorldController,
 * PlayerDataService and GameAudioService must be assigned before use, since each method reads them
 * without a null check.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameWorld;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.PlayerData;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SingleGuided;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.TutorialStrategies
{
    internal class NormalGameplayStrategy : ISingleGuidedTutorialStrategy
    {
        #region Properties

        public SingleGuidedGameplaySettings Settings { get; set; }
        public IGameWorldController WorldController { get; set; }
        public IPlayerDataService PlayerDataService { get; set; }
        public IGameAudioService GameAudioService { get; set; }
        public TutorialStrategyType StrategyType { get; private set; }
        public bool AreBlurtDragsAllowed { get; set; }
        public bool IsHelpingOnWA { get; set; }
        #endregion

        #region Constructors

        public NormalGameplayStrategy()
        {
            // StrategyType is fixed to build_word no matter which type the resolver was asked for.
            StrategyType = TutorialStrategyType.build_word;
            AreBlurtDragsAllowed = true;
        }

        #endregion

        public void GenerateBlurts(string[] soundIds)
        {
            WorldController.GenerateBlurts(soundIds);
        }

        public IPromise WalkBlurtsToRestPositions()
        {
            return WorldController.WalkBlurtsToRestPositions();
        }

        /// <summary>
        /// Left empty, so blurts keep whatever draggable state they already had after a click.
        /// </summary>
        public void SetBlurtStatesAfterClick() { }

        public IPromise OnSubmitButtonNotClickedInactivity(bool tooManyWrongsMode)
        {
            // Built once, when the method is called, so the spoken word is CurrentWord at that
            // moment. For example, a WordFormat of "word_{0}" with CurrentWord "cat" gives
            // "word_cat".
            string wordVoKey = string.Format(Settings.NarratorVoKeys.WordFormat, PlayerDataService.CurrentWord);

            List<Func<IPromise>> workflowList = new List<Func<IPromise>>();

            if(!tooManyWrongsMode)
            {
                // Unlike the word key, Position is read only when this step runs. It must be a
                // valid index into SubmitButtonInactivityStartIndex, or the indexer throws.
                workflowList.Add (
                () => GameAudioService.Play(
                Settings.InstructionVoKeys.SubmitButtonInactivityStartIndex[PlayerDataService.Position]));
                workflowList.Add (
                () => GameAudioService.Play(wordVoKey));
            }

            workflowList.Add(
                () => GameAudioService.Play(
                    Settings.InstructionVoKeys.SubmitButtonInactivityEnd));

            // With tooManyWrongsMode false the list has four steps and the attract effect plays
            // without looping. With it true, only the end line and this step remain, the hand
            // hovers, and the effect keeps looping.
            workflowList.Add(
                () => 
                {
                    if(tooManyWrongsMode)
                    {
                        WorldController.HoverHelpingHandOnSubmitButton();
                    }
                    WorldController.PlaySubmitButtonAttractVfx(
                        toPlay: true,
                        stayLooping: tooManyWrongsMode);
                    return Promise.Resolved();
                });
                
            return PromiseUtilities.Sequence(workflowList);
        }

        public IPromise PlayPerfectCaSequence(bool shouldContinue)
        {
            List<Func<IPromise>> promisesList = new List<Func<IPromise>>();

            promisesList.Add(() =>
            {
                // EarnedCard then GreatJob play in order. Alongside them, the card is marked
                // completed, the dogs leave and the card moves. This step resolves after both
                // chains finish.
                IPromise earnCardSequence = PromiseUtilities.Sequence(() => 
                {
                    return GameAudioService.Play(Settings.FeedbackVoKeys.EarnedCard);
                },
                () => 
                {
                    return GameAudioService.Play(Settings.FeedbackVoKeys.GreatJob);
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
            });

            // KeepGoing is appended only when shouldContinue is true, and it plays after the whole
            // earn-card step resolves.
            if(shouldContinue)
            {
                promisesList.Add(()=> 
                {
                    return GameAudioService.Play(Settings.FeedbackVoKeys.KeepGoing);
                });
            }

            return PromiseUtilities.Sequence(promisesList);
        }

        public IPromise PlayRoundOutroSequence()
        {
            // No outro in regular play; an already-resolved promise still lets callers chain on
            // the result.
            IPromise promise = Promise.Resolved();
            return promise;
        }
    }
}

/*
 * Practice variant of the tracing controller for basic settings. Every level, round and question
 * hook resolves at once, so the inherited setup chain goes straight from loading to the canvas
 * intro. Level reset still clears player data, and destroying the object runs the shared cleanup.
 */
using CYDAVIK.Mastery.Reading.TrackTracer.GameData;
using CYDAVIK.Mastery.Reading.TrackTracer.GameWorld;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TrackTracer.Gameplay
{
    class PracticeGameplayController : GameplayController<BasicGameplaySettings>
    
    {
        protected override IPromise ResetForLevel()
        {
            base.ResetForLevel();
            return Promise.Resolved();
        }

        protected override IPromise PlayLevelIntroSequence()
        {
            return Promise.Resolved();
        }

        protected override IPromise PlayLevelOutroSequence(bool isSuccess)
        {
            return Promise.Resolved();
        }

        /// <summary>
        /// This does not call the base, so PlayerDataService.ResetForRound is skipped in practice.
        /// </summary>
        protected override IPromise ResetForRound()
        {
            return Promise.Resolved();
        }

        protected override IPromise PlayRoundIntroSequence()
        {
            return Promise.Resolved();
        }

        protected override IPromise PlayQuestionSequence()
        {
            return Promise.Resolved();
        }

        private IPromise PlayCaSequence()
        {
            return Promise.Resolved();
        }

        private IPromise CompleteCaSequence()
        {
            return Promise.Resolved();
        }

        private IPromise PlayWaSequence()
        {
            return Promise.Resolved();
        }

        /// <summary>
        /// Unity calls this when the component is destroyed, so coroutines, the home-button handler
        /// and lighting are cleaned up even without an explicit game end.
        /// </summary>
        private void OnDestroy()
        {
            Dispose();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

    }
}

/*
 * Keeps a single round controller alive at a time and swaps it only while a transition animation
 * covers the screen. Initialize must complete before LaunchActivity, since it stores the end
 * callback and prepares the transition service the intro uses. Each round ends by invoking
 * NextRound, which drives GoToNextRound; that method either advances RuntimeData.Round or finishes
 * the activity. Round progress lives in the shared runtime data service, so other readers see
 * Round and RetryCount change as rounds advance.
 */
using System;
using CYDAVIK.TemplatesCommon.API.Services;
using CYDAVIK.TemplatesGameLogic.API.RoundTracker;
using CYDAVIK.TemplatesGameLogic.Factories;
using CYDAVIK.TemplatesGameLogic.Interfaces;
using CYDAVIK.TemplatesRuntimeData.API.Data;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesGameLogic.API.ActivityTemplates
{
    /// <summary>
    /// Runs the rounds of an activity: loads each round's controller (RoundData.RoundControllerType),
    /// starts it, and when the round invokes NextRound ends it and moves RuntimeData.Round on behind
    /// the round transition. After the last round the outro plays and the end callback given to
    /// Initialize is called. Subclasses add their own steps through the overrides.
    /// </summary>
    public abstract class ActivityController<TActivityDataType> : MonoBehaviour, IActivityController
    {
        private DiContainer _diContainer;
        private IRuntimeDataService _runtimeDataService;
        private IActivityTransitionService _activityTransitionService;
        private RoundTrackerService _roundTrackerService;

        /// <summary>
        /// Set by Initialize and invoked once, after the outro has completed and transitions are
        /// deinitialized.
        /// </summary>
        private Action _onActivityEnd;
        /// <summary>
        /// Null before the first load and between UnloadRound and the next LoadRound; the debug
        /// triggers check for that.
        /// </summary>
        private IRoundController _roundController;

        [Inject]
        private void InjectDependencies(
            DiContainer diContainer,
            IRuntimeDataService runtimeDataService,
            IActivityTransitionService activityTransitionService,
            RoundTrackerService roundTrackerService)
        {
            _diContainer = diContainer;
            _runtimeDataService = runtimeDataService;
            _activityTransitionService = activityTransitionService;
            _roundTrackerService = roundTrackerService;
        }

        /// <summary>
        /// The first entry of the settings' ActivityTemplateData, default when there is none.
        /// </summary>
        protected TActivityDataType Data { get; private set; }

        protected TemplateRuntimeData RuntimeData => _runtimeDataService.RuntimeData;

        protected abstract UniTask OnInit();
        protected abstract UniTask StartActivity();
        protected abstract UniTask StartFirstRound();
        protected abstract UniTask EndLastRound();
        protected abstract UniTask EndActivity();

        public async UniTask Initialize(Action onActivityEnd)
        {
            _onActivityEnd = onActivityEnd;

            var activityTemplateData = _runtimeDataService.GeneralSettings.ActivityTemplateData;
            // Only index 0 is read: an array of three entries still yields the first, and a null
            // or empty array leaves Data at default (null for a reference type).
            Data = activityTemplateData != null && activityTemplateData.Length > 0
                ? activityTemplateData[0].ToObject<TActivityDataType>()
                : default;

            // Must come before LaunchActivity, whose intro uses these definitions.
            await _activityTransitionService.Init(_runtimeDataService.GeneralSettings.ActivityTransitionDefinitions);
            await OnInit();
        }

        /// <summary>
        /// The first round is loaded while the intro covers the screen and starts once it is over.
        /// </summary>
        public async UniTask LaunchActivity()
        {
            await StartActivity();
            // LoadRound runs under the intro, so _roundController is set by the time StartRound is
            // called below.
            await PlayTransition((ready, complete) => _activityTransitionService.TriggerIntroAnimation(ready, complete), LoadRound);
            await StartFirstRound();
            await _roundController.StartRound();
        }

        public void TriggerDebugNextRound()
        {
            // After LoadRound this is OnNextRound, so the debug trigger behaves as if the round
            // had finished.
            _roundController?.NextRound?.Invoke();
        }

        public void TriggerDebugRetryRound()
        {
            _roundController?.RetryRound().Forget();
        }

        private void OnNextRound()
        {
            // NextRound is a plain Action, so the async chain is started here and the round does
            // not wait for it.
            GoToNextRound().Forget();
        }

        private async UniTask GoToNextRound()
        {
            await _roundController.EndRound();

            // Round is zero-based: with RoundCount 5, Round 4 gives 4 >= 4 and the activity
            // finishes instead of loading another round.
            if (RuntimeData.Round >= RuntimeData.RoundCount - 1)
            {
                await FinishActivity();
                return;
            }

            await PlayTransition((ready, complete) => _activityTransitionService.TriggerTransitionAnimation(ready, complete), async () =>
            {
                // Unloading comes before the increment so Deinit runs against the round that is
                // ending; LoadRound then reads RoundData for the new index.
                await UnloadRound();
                RuntimeData.Round++;
                RuntimeData.RetryCount = 0;
                _roundTrackerService.SetRound(RuntimeData.Round);
                await LoadRound();
            });
            // Runs after the transition is fully over, so the tracker animates in view before the
            // round starts.
            await _roundTrackerService.AnimateRound();
            await _roundController.StartRound();
        }

        private async UniTask FinishActivity()
        {
            await EndLastRound();
            await PlayTransition((ready, complete) => _activityTransitionService.TriggerOutroAnimation(ready, complete), async () =>
            {
                await UnloadRound();
                await EndActivity();
            });
            _activityTransitionService.Deinit();
            _onActivityEnd?.Invoke();
        }

        private async UniTask LoadRound()
        {
            // A fresh factory per load, disposed as soon as the controller is returned.
            var roundControllerFactory = _diContainer.Instantiate<RoundControllerFactory>();
            _roundController = await roundControllerFactory.Load(RuntimeData.RoundData.RoundControllerType);
            roundControllerFactory.Dispose();

            // Wired before Init so a round can call NextRound from its very first step.
            _roundController.NextRound = OnNextRound;
            await _roundController.Init();
        }

        private async UniTask UnloadRound()
        {
            await _roundController.Deinit();
            _roundController.Destroy();
            _roundController = null;
        }

        /// <summary>
        /// Starts a transition, runs <paramref name="whileCovered"/> when it reports the next screen
        /// can be loaded, and returns when both the work and the animation are done.
        /// </summary>
        private static async UniTask PlayTransition(Action<Action, Action> trigger, Func<UniTask> whileCovered)
        {
            var covered = new UniTaskCompletionSource();
            var completed = new UniTaskCompletionSource();
            // The first callback starts the covered work and the second marks the animation done;
            // the returned task finishes only after trigger has invoked both and the work has
            // ended.
            trigger(() => RunWhileCovered(whileCovered, covered).Forget(), () => completed.TrySetResult());
            await UniTask.WhenAll(covered.Task, completed.Task);
        }

        private static async UniTask RunWhileCovered(Func<UniTask> work, UniTaskCompletionSource source)
        {
            try
            {
                await work();
                source.TrySetResult();
            }
            catch (Exception e)
            {
                // The error is stored on the source, so WhenAll in PlayTransition rethrows it to
                // whoever awaits the transition.
                source.TrySetException(e);
            }
        }
    }
}

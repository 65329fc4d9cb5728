/*
 * Runs a timed round in which the workspace widget drives its own loop and raises events that this
 * controller turns into round transitions and global replay button state. OnInit creates the
 * workspace and subscribes to its input, WAFStart and WAFEnd events. OnStartRound hooks the prompt
 * voice-over events and starts the loop, and OnRetryRound resets the workspace and then restarts
 * the loop. The replay button appears around prompt playback and is hidden once input arrives or a
 * WAFStart value of _WAF3 comes in.
 */
using CYDAVIK.WordLayouts.Widgets.TimedWordID;
using CYDAVIK.WordLayouts.Widgets.TimedWordID.Workspace;
using Cysharp.Threading.Tasks;
using TMPro;
using CYDAVIK.TemplatesGameLogic.API.RoundTemplates;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.TemplatesGameLogic.API.Events;
using System.Threading;
using System.Diagnostics;
using UnityEngine;

namespace CYDAVIK.WordLayouts
{
    public class TimedWordIDRoundController : RoundController<NoneRoundControllerData>
    {
        public override string GetCameraLayerForInstantiation => "Activity3DPerspective";

        const int _WAF3 = 3;        // How many times to play the Feedback VO before moving to next round        

        private WordLayoutsRoundView _roundView;

        private TimedWordIDWorkspaceController _workspaceController;
        
        public override async UniTask OnInit()
        {
            _roundView = gameObject.GetComponent<WordLayoutsRoundView>();

            SubmitButtonView.Toggle(false);

            var widgetController = await WidgetService.CreateWidgetForLayoutType("Workspace", transform);
            // The widget is parented to this round's own transform. The as cast leaves the field
            // null if the widget is not a TimedWordIDWorkspaceController, and the subscriptions
            // below would then throw.
            _workspaceController = widgetController as TimedWordIDWorkspaceController;

            _workspaceController.InputChange += OnInputChanged;
            _workspaceController.WAFStart += OnWAFStart;
            _workspaceController.WAFEnd += OnWAFEnd;

            GlobalReplayButtonView.ToggleVisibility(false);
        }

        public override async UniTask OnDeinit()
        {
            GlobalReplayButtonView.ToggleVisibility(false);
            GlobalReplayButtonView.Toggle(false);

            _workspaceController.InputChange -= OnInputChanged;

            await _workspaceController.Deinit();
        }

        public override async UniTask OnStartRound()
        {
            // Removing each handler before adding it keeps a single subscription even when
            // OnStartRound runs again, because C# events accept the same handler more than once.
            _workspaceController.PlayPromptVOStart -= OnPlayPromptVOStart;
            _workspaceController.PlayPromptVOStart += OnPlayPromptVOStart;
            _workspaceController.PlayPromptVOEnd -= OnPlayPromptVOEnd;
            _workspaceController.PlayPromptVOEnd += OnPlayPromptVOEnd;

            // The button is shown but switched off while the prompt plays; OnPlayPromptVOEnd
            // switches it on.
            GlobalReplayButtonView.ToggleVisibility(true);
            GlobalReplayButtonView.Toggle(false);

            await _workspaceController.StartLoop();
        }

        public override UniTask OnEndRound()
        {
            GlobalReplayButtonView.ToggleVisibility(false);
            GlobalReplayButtonView.Toggle(false);

            return UniTask.CompletedTask;
        }

        public override async UniTask OnRetryRound()
        {
            await _workspaceController.OnReset();

            await _workspaceController.StartLoop();
        }

        private void OnInputChanged(object sender, InputChangeEventArgs e)
        {
            // Input stops the inactivity timer and detaches the prompt handlers, so a later prompt
            // cannot bring the replay button back.
            _roundInactivity.Stop();

            _workspaceController.PlayPromptVOStart -= OnPlayPromptVOStart;
            _workspaceController.PlayPromptVOEnd -= OnPlayPromptVOEnd;

            GlobalReplayButtonView.ToggleVisibility(false);
            GlobalReplayButtonView.Toggle(false);

            if (_workspaceController.IsCorrect())
            {
                InvokeNextRoundEvent();
            }
            else
            {
                for(int i = 0; i < _WAF3; i++)
                {
                    InvokeRetryCurrentRoundEvent();
                }

                InvokeNextRoundEvent();
            }
        }

        private void OnPlayPromptVOStart()
        {
            GlobalReplayButtonView.ToggleVisibility(false);
        }

        private void OnPlayPromptVOEnd()
        {
            GlobalReplayButtonView.ToggleVisibility(true);
            GlobalReplayButtonView.Toggle(true);
        }

        /// <summary>
        /// When the value equals _WAF3 the replay button is hidden and switched off; any other
        /// value only stops the inactivity timer.
        /// </summary>
        private void OnWAFStart(int waf)
        {
            _roundInactivity.Stop();

            if(waf == _WAF3)
            {
                GlobalReplayButtonView.ToggleVisibility(false);
                GlobalReplayButtonView.Toggle(false);
            }
        }

        /// <summary>
        /// After a WAFEnd event, prompt playback no longer changes the replay button until
        /// OnStartRound or PlayPromptVO subscribes the handlers again.
        /// </summary>
        private void OnWAFEnd(int waf)
        {
            _workspaceController.PlayPromptVOStart -= OnPlayPromptVOStart;
            _workspaceController.PlayPromptVOEnd -= OnPlayPromptVOEnd;
        }

        /// <summary>
        /// The prompt handlers are detached while this call plays the prompt, so the workspace
        /// events do not change the button during it. They are reattached afterwards.
        /// </summary>
        protected override async UniTask PlayPromptVO(CancellationToken cancellationToken = default, int preDelay = 0)
        {
            _workspaceController.PlayPromptVOStart -= OnPlayPromptVOStart;
            _workspaceController.PlayPromptVOEnd -= OnPlayPromptVOEnd;

            await _workspaceController.PlayPromptVO();

            _workspaceController.PlayPromptVOStart += OnPlayPromptVOStart;
            _workspaceController.PlayPromptVOEnd += OnPlayPromptVOEnd;
        }

        /// <summary>
        /// Returns at once; this override plays no wrong-answer feedback.
        /// </summary>
        protected override UniTask ActivateWrongAnswerFeedback()
        {
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Placeholder for what would happen if there are no more rounds in the Activity and we display the summary screen
        /// </summary>
        private void DisplayFinalScreen()
        {

        }

        private void OnOutroComplete()
        {

        }
    }
}

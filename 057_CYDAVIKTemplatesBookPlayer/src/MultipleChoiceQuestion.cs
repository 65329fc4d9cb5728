/*
 * A multiple-choice quiz question that shuffles its answer options, presents them one by one and
 * records the learner's pick. After submit, the base class runs one of three outcome sequences:
 * CorrectSequence, WAF1Sequence or WAF2Sequence. WAF1 removes only the wrong pick and lets the
 * learner try again. WAF2 removes every wrong option, leads the learner to the source page and
 * text, then plays the answer. _currentSelection is shared state: option clicks set it, IDK and
 * WAF1 clear it, and the outcome sequences read it. DismissIncorrectOptions is the shared helper
 * that fades options out and slides the remaining ones into the collapsed layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.AudioService;
using CYDAVIK.TemplatesBookPlayer.PageFeatures;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace CYDAVIK.TemplatesBookPlayer
{
    public class MultipleChoiceQuestion : QuizQuestion
    {
        /// <summary>
        /// Scene references used to lay out the question; _waf2Data holds the page, label, text
        /// range and audio for the WAF2 guided look-back.
        /// </summary>
        [Header("Used for building")]
        [SerializeField] private RectTransform _topImageContainer;
        [SerializeField] private Image _topImage;
        [SerializeField] private RectTransform _leftImageContainer;
        [SerializeField] private Image _leftImage;
        [SerializeField] private HorizontalLayoutGroup _horizontalOptionsContainer;
        [SerializeField] private VerticalLayoutGroup _verticalOptionsContainer;
        [SerializeField] private MultipleChoiceWAF2 _waf2Data;

        [Header("Populated at build time")]
        [SerializeField] private List<MultipleChoiceOption> _answerOptions = new();

        /// <summary>
        /// The clicked option, or null when none is chosen; submit can only be enabled while this
        /// is set.
        /// </summary>
        private MultipleChoiceOption _currentSelection;

        /// <summary>
        /// Modal only when the look-back target page is this question's own page and it is not an
        /// assessment; otherwise the question takes the full screen, because WAF2 must navigate to
        /// another page.
        /// </summary>
        public override QuizPresentationType PresentationType =>
            IsAssessment || _waf2Data.PageId != PageId ? QuizPresentationType.FullScreen : QuizPresentationType.Modal;

        /// <summary>
        /// Relies on HandleAnswerSelectionClicked having set _currentSelection; a null selection
        /// here would throw.
        /// </summary>
        protected override bool IsCurrentAnswerCorrect()
        {
            return _currentSelection.IsCorrect;
        }

        protected override void Setup()
        {
            // OrderBy evaluates Random.value once per option, so the sort keys give a random
            // permutation.
            _answerOptions = _answerOptions.OrderBy(x => Random.value).ToList();
            foreach (var answer in _answerOptions)
            {
                answer.Initialize(AudioService, HandleAnswerSelectionClicked);
                // Moving each option to the end in shuffled order makes the layout group display
                // them in that same order.
                answer.transform.SetAsLastSibling();
            }
        }

        /// <summary>
        /// Options are made interactive first, so an option can be tapped while the later ones are
        /// still being presented.
        /// </summary>
        protected override async UniTask StartQuestion()
        {
            StartQuizAnalytics();
            await base.StartQuestion();

            foreach (var answer in _answerOptions)
            {
                answer.ToggleInteractivityIfInPlay(true);
            }

            foreach (var answer in _answerOptions)
            {
                await answer.Present(StartSequenceCancellationToken.Token);
                await UniTask.Delay(250);
                // The cancellation check comes after the 250 ms gap, so a cancelled intro stops
                // before presenting the next option.
                if (StartSequenceCancellationToken.Token.IsCancellationRequested) break;
            }
            
        }

        protected override async UniTask EndQuestion()
        {
            EndQuizAnalytics();
            await base.EndQuestion();
        }

        /// <summary>
        /// Does nothing until the intro finishes, so the staggered presentation is not disturbed.
        /// It deselects the option visually but keeps _currentSelection.
        /// </summary>
        public override void ToggleAnswerOptions(bool toShow)
        {
            if (IsDoneIntroducingQuestion)
            {
                _currentSelection?.Deselect();
                foreach (var option in _answerOptions)
                {
                    option.ToggleInteractivityIfInPlay(toShow, toShow);
                }
            }
        }

        public override void InterruptVO()
        {
            foreach (var option in _answerOptions)
            {
                option.Interrupt();
            }
            base.InterruptVO();
        }

        /// <summary>
        /// Handles a clicked option synchronously and returns a completed task. It stops
        /// voice-over, enables Submit and IDK (and Minimize when modal), stores the pick and
        /// deselects every other option.
        /// </summary>
        private UniTask HandleAnswerSelectionClicked(MultipleChoiceOption answerSelection)
        {
            InterruptVO();
            ToggleButton(SharedReferences.SubmitButton, true, true);
            ToggleButton(SharedReferences.IDKButton, true, true);
            if (PresentationType == QuizPresentationType.Modal)
            {
                ToggleButton(SharedReferences.MinimizeModalButton, true, true);
            }
            SharedReferences.QuestionButton.interactable = true;
            _currentSelection = answerSelection;
            AudioService.PlayAudio(SharedReferences.SelectionSFX);
            foreach (var option in _answerOptions)
            {
                if (option != _currentSelection) option.Deselect();
            }

            return UniTask.CompletedTask;
        }

        /// <summary>
        /// After the modal reopens, Submit is enabled only if an answer was already picked; closing
        /// the modal leaves the buttons as the base set them.
        /// </summary>
        protected override async UniTask ToggleModal(bool toOpen, bool allowInteractionAfter = true)
        {
            await base.ToggleModal(toOpen, allowInteractionAfter);
            if (toOpen && allowInteractionAfter)
            {
                var canSubmit = _currentSelection != null;
                ToggleButton(SharedReferences.SubmitButton, canSubmit, canSubmit);
            }
        }

        /// <summary>
        /// With onlyDismissSelected true, only the current pick fades out (WAF1). Otherwise every
        /// incorrect option fades out (WAF2).
        /// </summary>
        private async UniTask DismissIncorrectOptions(bool onlyDismissSelected = false)
        {
            var actions = new List<UniTask>();
            // Filled in parallel with _answerOptions, one entry per option, so index i always
            // matches option i later.
            var prevPositions = new List<Vector2>();
            //start dismiss
            foreach (var answer in _answerOptions)
            {
                if (onlyDismissSelected && answer == _currentSelection ||
                    !onlyDismissSelected && !answer.IsCorrect)
                {
                    actions.Add(answer.TurnOff());
                }

                prevPositions.Add(answer.GetComponent<RectTransform>().position);
            }

            await UniTask.WhenAll(actions);

            //dismiss done. remove invisible options from container
            foreach (var answer in _answerOptions)
            {
                if (!answer.IsInPlay)
                {
                    // Deactivating options that are no longer in play removes them from the layout
                    // group, so the layout collapses around the survivors.
                    answer.gameObject.SetActive(false);
                }
            }

            // Forces the layout to recompute now, so the positions read next are the collapsed
            // targets.
            Canvas.ForceUpdateCanvases();

            //switch invisible options to proper prepopulated positions
            //so remaining options can animate to them
            var newPositions = new List<Vector3>();
            for (var i = 0; i < _answerOptions.Count; i++)
            {
                newPositions.Add(_answerOptions[i].transform.position);
                // Records the collapsed target, then snaps the option back to where it was, so the
                // move can be animated rather than jump.
                _answerOptions[i].transform.position = prevPositions[i];
            }

            await UniTask.WaitForEndOfFrame();

            actions = new List<UniTask>();
            for (var i = 0; i < _answerOptions.Count; i++)
            {
                if (_answerOptions[i].IsInPlay)
                {
                    var rt = _answerOptions[i].GetComponent<RectTransform>();
                    // Only options still in play tween to their new positions over 0.65 s with an
                    // overshoot ease.
                    actions.Add(rt.DOMove(newPositions[i], 0.65f)
                        .SetEase(Ease.OutBack).AsyncWaitForCompletion().AsUniTask());
                }
            }

            await UniTask.WhenAll(actions);
        }

        protected override async UniTask OnIDKClick()
        {
            foreach (var answer in _answerOptions)
            {
                answer.ToggleInteractivityIfInPlay(false);
                answer.Deselect();
            }

            // Cleared before the base handler runs, so nothing later treats the old pick as an
            // answer.
            _currentSelection = null;
            await base.OnIDKClick();
        }

        protected override UniTask OnSubmitClick()
        {
            foreach (var option in _answerOptions)
            {
                option.Interrupt();
                option.ToggleInteractivityIfInPlay(false);
            }
            return base.OnSubmitClick();
        }

        /// <summary>
        /// The chosen option shows its hidden colour, every option is locked, and then the correct
        /// sound and the praise audio play one after the other.
        /// </summary>
        protected override async UniTask CorrectSequence()
        {
            _currentSelection.ShowHiddenColor(0);
            foreach (var option in _answerOptions)
            {
                option.ToggleInteractivityIfInPlay(false);
            }

            await AudioService.PlayAudioUntilDone(SharedReferences.CorrectAnswerSFX);
            await AudioService.PlayAudioUntilDone(SharedReferences.GreatJobAudio);
        }

        /// <summary>
        /// First wrong try: the pick plays its own feedback and is dismissed. Then the selection is
        /// cleared and the remaining options are re-enabled for another attempt.
        /// </summary>
        protected override async UniTask WAF1Sequence()
        {
            _currentSelection.ShowHiddenColor(0.15f);
            foreach (var option in _answerOptions)
            {
                option.ToggleInteractivityIfInPlay(false);
            }

            await AudioService.PlayAudioUntilDone(SharedReferences.IncorrectAnswerSFX);
            await _currentSelection.PlayWAF();
            await DismissIncorrectOptions(true);
            _currentSelection = null;
            foreach (var option in _answerOptions)
            {
                option.ToggleInteractivityIfInPlay(true);
                option.Deselect();
            }
        }

        protected override async UniTask WAF2Sequence()
        {
            try
            {
                // Null-conditional because WAF2 may run without a pick, for example after IDK
                // cleared _currentSelection.
                _currentSelection?.ShowHiddenColor(0.15f);
                foreach (var option in _answerOptions)
                {
                    option.ToggleInteractivityIfInPlay(false);
                }

                await AudioService.PlayAudioUntilDone(SharedReferences.IncorrectAnswerSFX);
                var dismissTask = DismissIncorrectOptions(false);
                await dismissTask; //just want to dismiss incorrect options
                await AudioService.PlayAudioUntilDone(SharedReferences.LetsLookBackToFindTheAnswer);
                PageContent page;

                //close quiz modal if open
                if (PresentationType == QuizPresentationType.Modal)
                {
                    // Modal case: the answer lives on the current page, so the modal closes
                    // without restoring interaction, the Miracle button hides, and the parent page
                    // is searched.
                    await ToggleModal(false, false);
                    ToggleButton(SharedReferences.MiracleButton, false, false);
                    page = GetComponentInParent<PageContent>();
                    
                }
                else
                {
                    // Full-screen case: opens quick navigation, highlights the target thumbnail,
                    // and opens that page so its features can be searched.
                    await UniTask.Delay(250);
                    await SharedReferences.QuickNavButton.OpenQuickNavPanel(false);
                    await UniTask.Delay(DelayHalfSecond);
                    await SharedReferences.QuickNavButton.HighlightThumbnail(_waf2Data.PageId);
                    var targetPage = await SharedReferences.QuickNavButton.OpenPage(_waf2Data.PageId, false);
                    page = targetPage.Content;
                }

                //highlight label
                LabelButton targetLabel = null;
                // LabelId and TextBoxId use -1 or lower to mean none. When one is set, First
                // throws if no feature on the page has that id.
                if (_waf2Data.LabelId > -1)
                {
                    targetLabel =
                        page.GetFeatures<LabelButton>().First(x => x.LabelId == _waf2Data.LabelId);
                    targetLabel?.TogglePointer(true);
                }

                if (_waf2Data.AnswerLocationAudioClip.RuntimeKeyIsValid())
                {
                    await AudioService.PlayAudioUntilDone(_waf2Data.AnswerLocationAudioClip);
                    await UniTask.Delay(DelayHalfSecond);
                }

                //read the text
                var highlights = new List<ReadingHighlight>();
                if (_waf2Data.TextBoxId > -1)
                {
                    // A missing text box or failed highlight is logged and skipped, so the context
                    // audio and the return to the quiz still run.
                    try
                    {
                        var foundTextBox =
                            page.GetFeatures<PageFeatures.TextBox>().First(x =>
                                x.TextBoxId == _waf2Data.TextBoxId);
                        highlights = foundTextBox.CreateHighlight(_waf2Data.StartCharacterIndex,
                            _waf2Data.EndCharacterIndex);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"Failed to find textbox with id {_waf2Data.TextBoxId} or highlights: {e.Message}");
                    }
                }
                

                if (_waf2Data.AnswerContextAudioClip.RuntimeKeyIsValid())
                {
                    await AudioService.PlayAudioUntilDone(_waf2Data.AnswerContextAudioClip);
                    await UniTask.Delay(DelayHalfSecond);
                }

                //reading done, un-highlight label
                targetLabel?.TogglePointer(false);


                //un-highlight text
                var unHighlightActions = new List<UniTask>();
                // All highlights fade together; they are destroyed only after every fade has
                // finished.
                foreach (var highlight in highlights)
                {
                    unHighlightActions.Add(highlight.FadeOff());
                }

                await UniTask.WhenAll(unHighlightActions);
                foreach (var highlight in highlights)
                {
                    Destroy(highlight.gameObject);
                }

                highlights.Clear();
                

                //back to quiz
                if (PresentationType != QuizPresentationType.Modal)
                {
                    await SharedReferences.QuickNavButton.ClosePage(false);
                    await UniTask.Delay(250);
                    await SharedReferences.QuickNavButton.CloseQuickNavPanel(false);
                    await UniTask.Delay(250);
                
                }

                await AudioService.PlayAudioUntilDone(_waf2Data.AnswerAudioClip);
            }
            catch (Exception e)
            {
                // Logs the error, then rethrows so the caller still sees the failure.
                Debug.LogError("error: "+ e.Message);
                throw;
            }

        }

        /// <summary>
        /// Destroys every option and this object before the base dispose runs.
        /// </summary>
        public override void Dispose()
        {
            foreach (var option in _answerOptions)
            {
                Destroy(option.gameObject);
            }
            
            _answerOptions.Clear();
            Destroy(gameObject);
            base.Dispose();
        }
    }
}

/*
 * Runs one full-screen quiz made of a topic sub-question followed by each detail sub-question in
 * list order. StartQuestion hides the top UI, slides the side and dropzone panels in, then awaits
 * RunSubQuestion for each sub-question. RunSubQuestion shuffles and lays out the options, narrates
 * them, then waits frame by frame until _shouldGoToEndSubQuestion is set. Options call back into
 * HandleSubmitAnswer, which picks the assessment lock-in, CorrectSequence or a wrong-answer
 * sequence. _currentSubQuestion and _selectedOption are shared by all of these handlers, and
 * EndQuestion slides the panels back off and deactivates the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CYDAVIK.AudioService;
using CYDAVIK.TemplatesBookPlayer.PageFeatures;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// IsCurrentAnswerCorrect always returns true here. Each answer is instead judged by the
    /// dropped option's IsCorrect inside HandleSubmitAnswer.
    /// </summary>
    public class TopicAndRetellQuestion : QuizQuestion
    {
        [Header("Pre-populated References")]
        [SerializeField] private RectTransform _sidePanel;
        [SerializeField] private Button _miracleAndQuestionButton;
        [SerializeField] private RectTransform _questionBubble;
        [SerializeField] private TextMeshProUGUI _questionTextMesh;
        [SerializeField] private VerticalLayoutGroup _answerOptionsContainer;
        [SerializeField] private RectTransform _dropzonePanel;
        [SerializeField] private List<Image> _dropzones;
        [SerializeField] private Color _dropzoneHighlightColor;
        [SerializeField] private Image _celebratoryMiracle;
        
        [Header("Populated at build time")]
        [SerializeField] private TopicSubQuestion _topicSubQuestion;
        /// <summary>
        /// Run one after another, in list order, after the topic sub-question has finished.
        /// </summary>
        [SerializeField] private List<DetailSubQuestion> _detailSubQuestions;
        /// <summary>
        /// Cleared on first use in RunSubQuestion, so the quick-nav reminder plays at most once per
        /// instance, not once per sub-question.
        /// </summary>
        [SerializeField] private bool _shouldRemindUserAboutQuickNav;

        public override QuizQuestion.QuizPresentationType PresentationType => QuizQuestion.QuizPresentationType.FullScreen;

        /// <summary>
        /// The side panel enters from 900 units to the left. The dropzone panel drops in from 900
        /// units above. Both finish at their anchored origin.
        /// </summary>
        private readonly Vector2 _leftPanelOffScreenPos = new Vector2(-900f, 0);
        private readonly Vector2 _leftPanelOnScreenPos = Vector2.zero;
        private readonly Vector2 _rightPanelOffScreenPos = new Vector2(0f, 900f);
        private readonly Vector2 _rightPanelOnScreenPos = Vector2.zero;
        
        /// <summary>
        /// The text rect is set to this width before new text is measured, so the measured width
        /// never exceeds it.
        /// </summary>
        private const float _maxQuestionTextWidth = 600f;
        /// <summary>
        /// The pause between presentation steps, passed to UniTask.Delay.
        /// </summary>
        private const int PresentationDelay = DelayHalfSecond;
        
        /// <summary>
        /// Set at the start of each RunSubQuestion. It is read by InterruptVO, the replay button,
        /// HandleSubmitAnswer and both wrong-answer sequences.
        /// </summary>
        private SubQuestion _currentSubQuestion;
        
        /// <summary>
        /// The option currently in the drop zone. The wrong-answer sequences reassign it to the
        /// correct option, so the clean-up loop in RunSubQuestion turns off every option except the
        /// placed one.
        /// </summary>
        private TopicAndRetellOption _selectedOption;

        /// <summary>
        /// RunSubQuestion polls this flag every frame. It is set by the assessment branch,
        /// CorrectSequence, WAF2Sequence and the detail branch of WAF1Sequence, but not by the
        /// topic branch of WAF1Sequence, which lets the user retry.
        /// </summary>
        private bool _shouldGoToEndSubQuestion;
        /// <summary>
        /// True while HandleSubmitAnswer is running. RunSubQuestion reads it after presenting the
        /// options, to skip the reminder and the question button when an answer was already
        /// submitted mid-presentation.
        /// </summary>
        private bool _hasSubmittedAnswer;

        protected override bool IsCurrentAnswerCorrect()
        {
            return true;
        }

        /// <summary>
        /// Parks both panels off-screen and inactive so AnimateOnScreen can slide them in from a
        /// known start. It also hides and disables the shared top UI.
        /// </summary>
        protected override void Setup()
        {
            SharedReferences.TopUICanvasGroup.alpha = 0;
            SharedReferences.TopUICanvasGroup.interactable = false;
            
            _sidePanel.gameObject.SetActive(false);
            _sidePanel.anchoredPosition = _leftPanelOffScreenPos;
            
            _dropzonePanel.gameObject.SetActive(false);
            _dropzonePanel.anchoredPosition = _rightPanelOffScreenPos;
            
            _celebratoryMiracle.SetAlpha(0);

            _miracleAndQuestionButton.onClick.AddListener(OnQuestionTextClick);
        }

        protected override async UniTask StartQuestion()
        {
            try
            {
                IsDoneIntroducingQuestion = false;
                _shouldGoToEndSubQuestion = false;
                
                // Provides a live, uncancelled token before any awaited step. RunSubQuestion
                // replaces it again for each sub-question.
                StartSequenceCancellationToken = new CancellationTokenSource();

                var CanvasGroup = GetComponent<CanvasGroup>();

                CanvasGroup.alpha = 1;
                CanvasGroup.interactable = true;
                CanvasGroup.blocksRaycasts = true;

                ShiftFeaturesIfNecessary(false);

                await DismissModalIfOpen();
                await SetTopUI(false);
                ToggleButton(SharedReferences.MiracleButton, false);
                SharedReferences.QuickNavButton.ToggleMainButton(false, true);
                // Opening quick nav stops narration while the question runs. The handler is
                // removed only after every sub-question completes.
                SharedReferences.QuickNavButton.OnTapToOpen += InterruptVO;
                
                // Stays off until the first sub-question's narration has finished in
                // RunSubQuestion.
                _miracleAndQuestionButton.interactable = false;
                
                RectTransform.anchoredPosition = Vector2.zero;
                await AnimateOnScreen();

                // RunSubQuestion returns only after its end flag is set and its closing animation
                // is done, so sub-questions never overlap.
                await RunSubQuestion(_topicSubQuestion);

                foreach (var detailSubQuestion in _detailSubQuestions)
                {
                    await RunSubQuestion(detailSubQuestion);
                }
                
                SharedReferences.QuickNavButton.OnTapToOpen -= InterruptVO;
                SharedReferences.QuickNavButton.ToggleMainButton(false, true);
                // This is set only after the last detail sub-question ends and the quick-nav
                // handler has been removed.
                ShouldGoToEndQuestion = true;
            }
            catch (Exception e)
            {
                // Logged here and rethrown, so the awaiting caller still observes the failure.
                Debug.LogError(e);
                throw;
            }
        }

        /// <summary>
        /// Shuffles the list in place with a Fisher–Yates pass and returns the same list. With 3
        /// items, n=2 swaps index 2 with a random index in 0..2, then n=1 swaps index 1 with 0..1,
        /// and the loop stops. Lists of 0 or 1 items are returned unchanged.
        /// </summary>
        private static List<T> ShuffleList<T>(List<T> list)
        {
            System.Random rng = new System.Random();
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = rng.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
            return list;
        }
        
        /// <summary>
        /// Drives one sub-question from layout through narration and answer handling to its closing
        /// animation, then returns.
        /// </summary>
        private async UniTask RunSubQuestion(SubQuestion subQuestion)
        {
            try
            {
                // Paired with EndQuizAnalytics at the end, once per sub-question.
                StartQuizAnalytics();
                
                // A fresh source per sub-question, so a cancellation from the previous
                // sub-question does not cut off this narration or presentation.
                StartSequenceCancellationToken = new CancellationTokenSource();
                
                // Reset so the first wrong answer in each sub-question gets WAF1Sequence.
                WafCount = 0;
                _shouldGoToEndSubQuestion = false;
                _currentSubQuestion = subQuestion;

                // The shuffled order becomes the on-screen order, because each option is moved to
                // the last sibling in this order below.
                _currentSubQuestion.AnswerOptions = ShuffleList(_currentSubQuestion.AnswerOptions);
                
                foreach (var answerOption in _currentSubQuestion.AnswerOptions)
                {
                    answerOption.transform.SetParent(_answerOptionsContainer.transform);
                    answerOption.Initialize(AudioService, HandleAnswerSelectionClicked,
                        DidDropOnTargetDropzone, HandleSubmitAnswer);
                    
                    answerOption.transform.SetAsLastSibling();
                }
                
                // Enabled only for one forced canvas update so the options receive laid-out
                // positions. It is then disabled, so the group no longer repositions options while
                // they are dragged or tweened.
                _answerOptionsContainer.enabled = true;
                Canvas.ForceUpdateCanvases();
                _answerOptionsContainer.enabled = false;

                foreach (var aoc in _currentSubQuestion.AnswerOptions)
                {
                    // Called after the forced layout, so each saved position reflects the option's
                    // shuffled slot.
                    aoc.SaveListingPosition();
                }

                // Not awaited, so the text fade and bubble resize run alongside the delay and
                // narration that follow.
                UpdateQuestionText(_currentSubQuestion.QuestionText);

                await UniTask.Delay(PresentationDelay);
                
                await AudioService.PlayAudioUntilDone(_currentSubQuestion.QuestionAudioClip,
                    cancellationToken: StartSequenceCancellationToken.Token);
                
                // The replay button and quick nav become usable only after the question narration
                // finishes or is cancelled.
                _miracleAndQuestionButton.interactable = true;
                SharedReferences.QuickNavButton.ToggleMainButton(true, true);

                foreach (var aob in _currentSubQuestion.AnswerOptions)
                {
                    // Options become interactive before they are presented, so the user can answer
                    // while presentation is still running.
                    aob.ToggleInteractivityIfInPlay(true);
                }
                
                await UniTask.Delay(PresentationDelay);

                // The token is checked before each option, so cancelling stops further
                // presentations after the one in progress.
                foreach (var answerOption in _currentSubQuestion.AnswerOptions)
                {
                    if (StartSequenceCancellationToken.Token.IsCancellationRequested)
                    {
                        break;
                    }
                    
                    await answerOption.Present(StartSequenceCancellationToken.Token);
                    
                    await UniTask.Delay(PresentationDelay);
                }

                // Skipped when an answer was submitted during presentation, so the reminder and
                // the question button do not appear mid-feedback.
                if (!_hasSubmittedAnswer)
                {
                    if (_shouldRemindUserAboutQuickNav)
                    {
                        // Cleared before awaiting, so the reminder cannot repeat in later
                        // sub-questions.
                        _shouldRemindUserAboutQuickNav = false;
                        
                        if (!StartSequenceCancellationToken.IsCancellationRequested)
                        {
                            await SharedReferences.QuickNavButton.RemindUserOfButton();
                        }
                    }
                    
                    SharedReferences.QuestionButton.interactable = true;
                }

                // Waits one frame at a time until a submit path sets the flag.
                while (!_shouldGoToEndSubQuestion)
                {
                    await UniTask.Yield();
                }
                
                // Each option except the one in the drop zone is turned off before the next
                // sub-question reuses the container.
                foreach (var option in _currentSubQuestion.AnswerOptions)
                {
                    if (option != _selectedOption)
                    {
                        option.TurnOff();
                    }
                }

                // The text fades out and the bubble shrinks back to its minimum width, ready for
                // the next question text.
                var fadeQuestionTextDuration = 0.1f;
                
                await _questionTextMesh.DOFade(0f, fadeQuestionTextDuration).AsyncWaitForCompletion();
                
                await _questionBubble.DOSizeDelta(new Vector2(MinQuestionBubbleSize, _questionBubble.sizeDelta.y), 0.5f)
                    .SetEase(Ease.OutBack)
                    .AsyncWaitForCompletion();
                
                await UniTask.Delay(PresentationDelay);
                
                EndQuizAnalytics();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                throw;
            }
        }

        protected override async UniTask EndQuestion()
        {
            // The progress bar is updated before any celebration or exit animation.
            await UpdateProgressBar.Invoke();

            // The celebration runs only for the last question of the last page. It fades out the
            // button and options, grows the image from 0.8 to full scale while fading it in, plays
            // two clips, then reverses.
            if (IsLastPage && IsLastQuestion)
            {
                var miracleStartScale = Vector3.one * 0.8f;
                var miracleTargetScale = Vector3.one;
                
                // Not awaited. It runs alongside the awaited 0.5-second options fade, so both
                // finish together.
                _miracleAndQuestionButton.GetComponent<CanvasGroup>().DOFade(0, 0.5f);
            
                await _answerOptionsContainer.GetComponent<CanvasGroup>().DOFade(0, 0.5f).AsyncWaitForCompletion();

                _celebratoryMiracle.transform.localScale = miracleStartScale;
                _celebratoryMiracle.transform.DOScale(miracleTargetScale, 0.5f).SetEase(Ease.OutBack);
                _celebratoryMiracle.DOFade(1, 0.5f);
                
                await AudioService.PlayAudioUntilDone(SharedReferences.YouDidIt);

                await UniTask.Delay(PresentationDelay);
                
                await AudioService.PlayAudioUntilDone(SharedReferences.GreatJobAudio);
                
                await UniTask.Delay(PresentationDelay);
                
                _celebratoryMiracle.transform.DOScale(miracleStartScale, 0.5f);
                await _celebratoryMiracle.DOFade(0, 0.5f).AsyncWaitForCompletion();
            }
            
            AudioService.PlayAudio(SharedReferences.CloseSFX);
            
            // Not awaited. It has the same 0.5-second duration as the awaited dropzone tween, so
            // both panels are off-screen before they are deactivated.
            _sidePanel.DOAnchorPos(_leftPanelOffScreenPos, 0.5f)
                .SetEase(Ease.InBack);

            await _dropzonePanel.DOAnchorPos(_rightPanelOffScreenPos, 0.5f)
                .SetEase(Ease.InBack)
                .AsyncWaitForCompletion();
            
            _sidePanel.gameObject.SetActive(false);
            _dropzonePanel.gameObject.SetActive(false);

            await UniTask.Delay(PresentationDelay);

            // The background stays opaque between consecutive questions. AnimateOnScreen fades it
            // in only when its alpha is below 1.
            if (IsLastQuestion)
            {
                SharedReferences.BlankBackground.DOFade(0, 0.5f);
            }
            
            gameObject.SetActive(false);
        }

        private async UniTask AnimateOnScreen()
        {
            // While this question is shown, the background catches pointer events.
            SharedReferences.BlankBackground.raycastTarget = true;
            
            if (SharedReferences.BlankBackground.color.a < 1)
            {
                await SharedReferences.BlankBackground.DOFade(1, 0.5f).AsyncWaitForCompletion();   
            }

            AudioService.PlayAudio(SharedReferences.OpenSFX);
            
            _sidePanel.gameObject.SetActive(true);
            _sidePanel.anchoredPosition = _leftPanelOffScreenPos;

            // The panels enter one after the other: the side panel first, then the dropzone panel.
            await _sidePanel.DOAnchorPos(_leftPanelOnScreenPos, 0.5f)
                .SetEase(Ease.OutBack)
                .AsyncWaitForCompletion();
                        
            _dropzonePanel.gameObject.SetActive(true);
            _dropzonePanel.anchoredPosition = _rightPanelOffScreenPos;

            await _dropzonePanel.DOAnchorPos(_rightPanelOnScreenPos, 0.5f)
                .SetEase(Ease.OutBack)
                .AsyncWaitForCompletion();
        }

        /// <summary>
        /// Measures the new text and sizes the bubble to fit it. The rect is widened to the 600
        /// cap, the text is assigned, and ForceMeshUpdate fills textBounds. The rect is then shrunk
        /// to the real text width.
        /// </summary>
        private async UniTask UpdateQuestionText(string newText)
        {
            await _questionTextMesh.DOFade(0f, DurationQuarterSecond).AsyncWaitForCompletion();
            
            _questionBubble.sizeDelta = new Vector2(MinQuestionBubbleSize, _questionBubble.sizeDelta.y);
            
            var questionTextHorizontalLayoutGroup = _questionBubble.GetComponent<HorizontalLayoutGroup>();
            
            _questionTextMesh.GetComponent<RectTransform>().sizeDelta = new Vector2(_maxQuestionTextWidth,
                _questionTextMesh.GetComponent<RectTransform>().sizeDelta.y);

            _questionTextMesh.text = newText;
            
            _questionTextMesh.ForceMeshUpdate();

            _questionTextMesh.GetComponent<RectTransform>().sizeDelta = new Vector2(_questionTextMesh.textBounds.size.x,
                _questionTextMesh.GetComponent<RectTransform>().sizeDelta.y);
            
            // Padding is added on both sides of the measured text. With left and right padding of
            // 20 and a text width of 300, the bubble grows to 340.
            var questionTextWidthQueryDisplay = questionTextHorizontalLayoutGroup.padding.left +
                                                _questionTextMesh.textBounds.size.x +
                                                questionTextHorizontalLayoutGroup.padding.right;
            
            _questionTextMesh.alpha = 0;

            // Not awaited. The text fades in after a quarter-second delay while the bubble grows
            // from its minimum width.
            _questionTextMesh.DOFade(1f, 0.5f)
                .SetDelay(DurationQuarterSecond);
            
            await _questionBubble.DOSizeDelta(new Vector2(questionTextWidthQueryDisplay, _questionBubble.sizeDelta.y),
                    0.5f)
                .SetEase(Ease.OutBack)
                .AsyncWaitForCompletion();
        }
        
        /// <summary>
        /// Button listener, so it is async void. It stops current narration and replays the
        /// question on its own instructions token. The button stays disabled during playback so
        /// replays cannot overlap.
        /// </summary>
        private async void OnQuestionTextClick()
        {
            InterruptVO();
            
            InstructionsCancellationToken = new CancellationTokenSource();
            
            _miracleAndQuestionButton.interactable = false;
            
            AudioService.PlayAudio(SharedReferences.ClickSFX);
            
            await AudioService.PlayAudioUntilDone(_currentSubQuestion.QuestionAudioClip,
                cancellationToken: InstructionsCancellationToken.Token);
            
            _miracleAndQuestionButton.interactable = true;
        }

        /// <summary>
        /// A drop counts only when the object under the pointer is the dropzone panel itself.
        /// </summary>
        private bool DidDropOnTargetDropzone(PointerEventData eventData)
        {
            return eventData.pointerCurrentRaycast.gameObject == _dropzonePanel.gameObject;
        }

        /// <summary>
        /// Selecting an option only stops narration. The answer is judged later, in
        /// HandleSubmitAnswer.
        /// </summary>
        private UniTask HandleAnswerSelectionClicked(TopicAndRetellOption answerSelection)
        {
            InterruptVO();

            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Option callback, so it is async void. It locks every option and moves the chosen one
        /// into the drop zone. In assessment mode it locks the answer in without feedback.
        /// Otherwise it branches on IsCorrect and the running WafCount.
        /// </summary>
        private async void HandleSubmitAnswer(TopicAndRetellOption answerOption)
        {
            _hasSubmittedAnswer = true;
            
            InterruptVO();

            _selectedOption = answerOption;

            AudioService.PlayAudio(SharedReferences.SelectionSFX);
            
            SharedReferences.QuickNavButton.ToggleMainButton(false, true);

            _miracleAndQuestionButton.interactable = false;
            
            foreach (var option in _currentSubQuestion.AnswerOptions)
            {
                option.ToggleInteractivityIfInPlay(false);
            }

            await _selectedOption.MoveToDropzoneSlot(_currentSubQuestion.AnswerDropZone.transform, true);
            
            AudioService.PlayAudio(SharedReferences.SlotInSFX);

            if (IsAssessment)
            {
                foreach (var option in _currentSubQuestion.AnswerOptions)
                {
                    if (option != _selectedOption)
                    {
                        option.TurnOff();
                    }
                }
                
                await _selectedOption.LockIn(true);
                
                _shouldGoToEndSubQuestion = true;
            }
            else
            {
                _selectedOption.ShowHiddenColor(DurationQuarterSecond);

                if (answerOption.IsCorrect)
                {
                    await CorrectSequence();
                }
                else
                {
                    // For a topic sub-question, the first wrong answer makes the count 1 and runs
                    // WAF1Sequence, which re-enables the options. A second wrong answer makes it 2
                    // and runs WAF2Sequence. The detail branch of WAF1 ends the sub-question, so a
                    // detail sub-question never reaches WAF2.
                    WafCount++;
                    
                    if (WafCount == 1)
                    {
                        await WAF1Sequence();
                    }
                    else
                    {
                        await WAF2Sequence();
                    }
                }
            }
            
            // Cleared only after the chosen sequence has finished, including sequences that end
            // the sub-question.
            _hasSubmittedAnswer = false;
        }
        
        /// <summary>
        /// Stops each option's own audio before the base interrupt runs. It relies on
        /// _currentSubQuestion having been set.
        /// </summary>
        public override void InterruptVO()
        {
            foreach (var aow in _currentSubQuestion.AnswerOptions)
            {
                aow.Interrupt();
            }

            base.InterruptVO();
        }

        protected override async UniTask CorrectSequence()
        {
            _selectedOption.ShowHiddenColor(DurationQuarterSecond);

            await AudioService.PlayAudioUntilDone(SharedReferences.CorrectAnswerSFX);

            // The integer Range excludes its upper bound, so this returns 0 or 1 and picks either
            // praise clip with equal odds.
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                await AudioService.PlayAudioUntilDone(SharedReferences.GreatJobAudio);
            }
            else
            {
                await AudioService.PlayAudioUntilDone(SharedReferences.YouDidIt);
            }
            
            await _selectedOption.LockIn(false);
            
            // Set after lock-in finishes, so RunSubQuestion's clean-up starts only after the
            // lock-in animation ends.
            _shouldGoToEndSubQuestion = true;
        }

        protected override async UniTask WAF1Sequence()
        {
            // The topic branch turns off the wrong option, reflows the rest and re-enables them
            // for a retry. It leaves the end flag unset, so RunSubQuestion keeps waiting.
            if (_currentSubQuestion.IsTopic)
            {
                await AudioService.PlayAudioUntilDone(SharedReferences.IncorrectAnswerSFX);
                
                await _selectedOption.PlayWAF();
                
                await _selectedOption.TurnOff();

                await OrganizeRemainingOptions();
                
                foreach (var aow in _currentSubQuestion.AnswerOptions)
                {
                    aow.ToggleInteractivityIfInPlay(true);
                }
                
                _miracleAndQuestionButton.interactable = true;
                SharedReferences.QuickNavButton.ToggleMainButton(true, true);
            }
            else
            {
                // The detail branch opens the page named by the WAF data, points at a label and
                // highlights a character range. It plays the context audio, cleans up and closes
                // the page, then places the correct answer itself.
                var waf = (_currentSubQuestion as DetailSubQuestion).WAF;

                await AudioService.PlayAudioUntilDone(SharedReferences.IncorrectAnswerSFX);
                
                await AudioService.PlayAudioUntilDone(waf.WAFAudioClip);

                await UniTask.Delay(PresentationDelay);

                await SharedReferences.QuickNavButton.OpenQuickNavPanel(false);

                await UniTask.Delay(DelayHalfSecond);
                
                await SharedReferences.QuickNavButton.HighlightThumbnail(waf.PageId, 1f);

                var page = await SharedReferences.QuickNavButton.OpenPage(waf.PageId, false);

                var content = page.Content;

                LabelButton targetLabel = null;

                // A label ID or text box ID of -1 or lower means that page feature is skipped.
                if (waf.LabelId > -1)
                {
                    targetLabel = content.GetFeatures<LabelButton>().First(x => x.LabelId == waf.LabelId);

                    targetLabel?.TogglePointer(true);
                }
                
                var highlights = new List<ReadingHighlight>();

                if (waf.TextBoxId > -1)
                {
                    var textBox = content.GetFeatures<PageFeatures.TextBox>().First(x => x.TextBoxId == waf.TextBoxId);
                    highlights = textBox.CreateHighlight(waf.StartCharacterIndex, waf.EndCharacterIndex);
                }

                // The context clip is optional and plays only when its addressable key is valid.
                if (waf.AnswerContextAudioClip.RuntimeKeyIsValid())
                {
                    await AudioService.PlayAudioUntilDone(waf.AnswerContextAudioClip);
                    
                    await UniTask.Delay(DelayHalfSecond);
                }
                
                targetLabel?.TogglePointer(false);

                var hightlightTasks = new List<UniTask>();

                // All highlights fade out in parallel. Their objects are destroyed only after
                // every fade completes.
                foreach (var highlight in highlights)
                {
                    hightlightTasks.Add(highlight.FadeOff());
                }

                await UniTask.WhenAll(hightlightTasks);
                
                foreach (var highlight in highlights)
                {
                    Destroy(highlight.gameObject);
                }
                
                highlights.Clear();
                
                await SharedReferences.QuickNavButton.ClosePage(false);
                
                await UniTask.Delay(PresentationDelay);

                await SharedReferences.QuickNavButton.CloseQuickNavPanel(false);
                
                await UniTask.Delay(PresentationDelay);
                
                await _selectedOption.TurnOff();
                
                // The first option marked correct is moved into the drop zone and becomes
                // _selectedOption. Its LockIn is started here without being awaited.
                foreach (var option in _currentSubQuestion.AnswerOptions)
                {
                    if (option.IsCorrect)
                    {
                        _selectedOption = option;
                        await option.MoveToDropzoneSlot(_currentSubQuestion.AnswerDropZone.transform, false);
                        AudioService.PlayAudio(SharedReferences.SlotInSFX);
                        option.LockIn(false);
                        break;
                    }
                }
                
                await UniTask.Delay(PresentationDelay);
                
                await AudioService.PlayAudioUntilDone(waf.AnswerAudioClip);
                
                _shouldGoToEndSubQuestion = true;
            }
        }

        /// <summary>
        /// Reached only on a second wrong answer, which only a topic sub-question can produce. That
        /// is why _currentSubQuestion is read as a TopicSubQuestion.
        /// </summary>
        protected override async UniTask WAF2Sequence()
        {
            //move correct option into the answer dropzone
            //show narration
            await AudioService.PlayAudioUntilDone(SharedReferences.IncorrectAnswerSFX);

            await AudioService.PlayAudioUntilDone((_currentSubQuestion as TopicSubQuestion).WAF2MostlyAboutAudioClip);

            await UniTask.Delay(PresentationDelay);

            await _selectedOption.TurnOff();

            // The correct option replaces the wrong one in the drop zone and is fully locked in
            // before the answer narration plays.
            foreach (var option in _currentSubQuestion.AnswerOptions)
            {
                if (option.IsCorrect)
                {
                    _selectedOption = option;
                    await option.MoveToDropzoneSlot(_currentSubQuestion.AnswerDropZone.transform, false);
                    AudioService.PlayAudio(SharedReferences.SlotInSFX);
                    await option.LockIn(false);

                    await UniTask.Delay(PresentationDelay);
                    
                    break;
                }
            }

            await AudioService.PlayAudioUntilDone((_currentSubQuestion as TopicSubQuestion).WAF2AnswerAudioClip);
            
            await UniTask.Delay(PresentationDelay);
            
            _shouldGoToEndSubQuestion = true;
        }

        /// <summary>
        /// Animates the remaining options into their new layout. Current positions are recorded,
        /// the layout is forced to get target positions, and every option is snapped back. After
        /// one frame, the in-play options tween to their targets.
        /// </summary>
        private async UniTask OrganizeRemainingOptions()
        {
            var targetMovements = new List<UniTask>();
            var prevPositions = new List<Vector2>();

            foreach (var option in _currentSubQuestion.AnswerOptions)
            {
                prevPositions.Add(option.GetComponent<RectTransform>().position);
            }
            
            await UniTask.WhenAll(targetMovements);

            //get new positions
            foreach (var option in _currentSubQuestion.AnswerOptions)
            {
                // The current list order is reapplied as sibling order before the forced layout.
                option.transform.SetAsLastSibling();
            }
            
            //force update layout group
            _answerOptionsContainer.enabled = true;
            Canvas.ForceUpdateCanvases();
            _answerOptionsContainer.enabled = false;

            //get all positions and reset back to their original positions
            var newPositions = new List<Vector3>();

            for (var i = 0; i < _currentSubQuestion.AnswerOptions.Count; i++)
            {
                newPositions.Add(_currentSubQuestion.AnswerOptions[i].transform.position);
                // prevPositions was filled from the same list in the same order, so index i refers
                // to the same option in both lists.
                _currentSubQuestion.AnswerOptions[i].transform.position = prevPositions[i];
            }

            // The options render one frame at their old positions before any tween starts.
            await UniTask.WaitForEndOfFrame();

            targetMovements = new List<UniTask>();

            for (var i = 0; i < _currentSubQuestion.AnswerOptions.Count; i++)
            {
                // Only in-play options are tweened. The others stay at their restored old
                // positions.
                if (_currentSubQuestion.AnswerOptions[i].IsInPlay)
                {
                    var newMoveTask = _currentSubQuestion.AnswerOptions[i].GetComponent<RectTransform>()
                        .DOMove(newPositions[i], 0.65f).SetEase(Ease.OutExpo).AsyncWaitForCompletion().AsUniTask();
                    targetMovements.Add(newMoveTask);
                }
            }
            
            await UniTask.WhenAll(targetMovements);
            
            foreach (var option in _currentSubQuestion.AnswerOptions)
            {
                // The new positions are saved after the tweens finish, so later returns use the
                // reflowed slots.
                option.SaveListingPosition();
            }
        }
        
        public override void Dispose()
        {
            // Unity defers the actual destruction until the end of the frame, so base.Dispose
            // still runs on a live object.
            Destroy(gameObject);
            
            base.Dispose();
        }
    }
}

/*
 * Runs one quiz question on a book page using UI that all questions share. Initialize wires the
 * shared references and page callbacks, hides this question one width to the right and calls the
 * subclass Setup, so it must come before Run. Run calls StartQuestion, polls every frame until a
 * click handler sets ShouldGoToEndQuestion, then calls EndQuestion. Subclasses decide correctness
 * and supply the correct and wrong-answer (WAF1, WAF2) sequences, while the base handles the
 * submit and IDK flow, the wrong-answer count, analytics scoring and three presentation styles.
 * The static flags _isShiftedDown and _isModalPanelOpen are shared by every instance, so each
 * question inherits the shift and modal state the previous one left behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CYDAVIK.AddressableLoadingFramework;
using CYDAVIK.AudioService;
using CYDAVIK.TemplatesBookPlayer.Analytics;
using CYDAVIK.TemplatesCommon;
using CYDAVIK.TemplatesCommon.Services;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using Zenject;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// Initialize and the fade and modal code fetch this CanvasGroup with GetComponent, so the
    /// component must exist on the same object.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public abstract class QuizQuestion : MonoBehaviour
    {
        /// <summary>
        /// Picks the branch taken in StartQuestion and EndQuestion. Embedded fades the blank
        /// background out and shifts page features down, Modal opens the modal panel, and
        /// FullScreen fades the blank background in and lets it block raycasts.
        /// </summary>
        public enum QuizPresentationType
        {
            FullScreen,
            Modal,
            Embedded
        }

        [Header("Populated at build time")]
        [SerializeField] protected bool _isAssessment;
        [SerializeField] protected string _questionText;
        [SerializeField] protected AssetReferenceT<AudioClip> _questionAudio;

        protected RectTransform RectTransform;
        protected ITemplatesAudioService AudioService;
        protected QuizSharedReferences SharedReferences;
        /// <summary>
        /// Cancels the question voice-over during the intro. It is replaced in Run, StartQuestion
        /// and DismissModalIfOpen, and cancelled by InterruptVO and by closing the modal.
        /// </summary>
        protected CancellationTokenSource StartSequenceCancellationToken;
        /// <summary>
        /// A new source is made for each replay started by clicking the question text, and
        /// InterruptVO cancels it.
        /// </summary>
        protected CancellationTokenSource InstructionsCancellationToken;
        
        protected int PageId;
        protected bool IsLastPage;
        
        protected Quiz.EnablePageFeaturesDelegate EnablePageFeatures;
        protected Quiz.DisablePageFeaturesDelegate DisablePageFeatures;
        
        /// <summary>
        /// Gates ToggleAnswerOptions so calls made while the question is still being introduced
        /// cannot show the answer buttons early.
        /// </summary>
        protected bool IsDoneIntroducingQuestion;
        /// <summary>
        /// The modal background starts each open at this pixelsPerUnitMultiplier and is tweened to
        /// 1, then tweened back to it on close.
        /// </summary>
        protected const float _miniModalPixelMultiplier = 0.01f;
        protected const float DurationQuarterSecond = 0.25f;
        protected const float DurationHalfSecond = 0.50f;
        /// <summary>
        /// 0.75 seconds, used for both the slide in and the slide out.
        /// </summary>
        protected const float SlideInOutTransTime = DurationHalfSecond + DurationQuarterSecond;
        /// <summary>
        /// Bubble width the question button shrinks to before its text is swapped and it regrows to
        /// fit.
        /// </summary>
        protected const float MinQuestionBubbleSize = 200;

        /// <summary>
        /// Milliseconds for UniTask.Delay, whereas the float durations above are seconds for
        /// tweens.
        /// </summary>
        protected const int DelayQuarterSecond = 250;
        protected const int DelayHalfSecond = 500;
        
        protected bool IsLastQuestion;
        public abstract QuizPresentationType PresentationType { get; }

        public delegate UniTask UpdateProgressBarDelegate();
        protected UpdateProgressBarDelegate UpdateProgressBar;

        /// <summary>
        /// Static, so it records whether page features are currently shifted down across all
        /// questions on the page. It is only written after the shift animation's delay.
        /// </summary>
        private static bool _isShiftedDown = false;
        private static bool _isModalPanelOpen = false;
        /// <summary>
        /// Used when the question is the only one (_isOnlyQuestion true); the other value is used
        /// otherwise.
        /// </summary>
        private const float _featureShiftAmountWithOutProgressBar = 40f;
        private const float _featureShiftAmountWithProgressBar = 30f;

        private Quiz.GetShiftablePageFeaturesDelegate _getShiftablePageFeatures;

        [Inject] private BookAnalyticsService _bookAnalyticsService;

        protected abstract void Setup();
        protected abstract bool IsCurrentAnswerCorrect();
        protected abstract UniTask CorrectSequence();
        protected abstract UniTask WAF1Sequence();
        protected abstract UniTask WAF2Sequence();

        protected bool IsAssessment => _isAssessment;
        protected string QuestionText => _questionText;
        protected AssetReferenceT<AudioClip> QuestionAudio => _questionAudio;

        /// <summary>
        /// Polled each frame by Run. It is set by the Continue button, by the IDK path and by the
        /// submit outcomes that finish the question.
        /// </summary>
        protected bool ShouldGoToEndQuestion;
        /// <summary>
        /// Counts wrong submissions on a non-assessment question. It is reset in Initialize, and
        /// its value before the increment is sent to analytics.
        /// </summary>
        protected int WafCount;

        private bool _isOnlyQuestion;
        private CanvasGroup _canvasGroup;

        public void Initialize(
            ITemplatesAudioService audioService,
            QuizSharedReferences sharedReferences,
            UpdateProgressBarDelegate updateProgressBarDelegate,
            int pageId,
            bool isLastPage,
            Quiz.GetShiftablePageFeaturesDelegate getShiftablePageFeatures,
            Quiz.EnablePageFeaturesDelegate enablePageFeatures,
            Quiz.DisablePageFeaturesDelegate disablePageFeatures)
        {
            AudioService = audioService;
            SharedReferences = sharedReferences;
            UpdateProgressBar = updateProgressBarDelegate;

            _getShiftablePageFeatures = getShiftablePageFeatures;
            EnablePageFeatures = enablePageFeatures;
            DisablePageFeatures = disablePageFeatures;
            
            // Reversing the child list puts this object last, so children are laid out before the
            // parents that size around them.
            foreach (var rectTransform in GetComponentsInChildren<RectTransform>().Reverse())
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
            }
            
            _canvasGroup = GetComponent<CanvasGroup>();
            // Stays invisible and unclickable until StartQuestion shows it.
            _canvasGroup.alpha = 0f;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            
            RectTransform = GetComponent<RectTransform>();
            // Placed one full width to the right, so the slide to zero in StartQuestion enters
            // from the right; EndQuestion later slides it one width to the left.
            RectTransform.anchoredPosition = new Vector2(RectTransform.rect.width, 0);

            WafCount = 0;
            
            PageId = pageId;
            IsLastPage = isLastPage;
            
            SharedReferences.QuestionText.text = QuestionText;
            
            // Setup runs last so the subclass sees the shared references, position and page data
            // already set.
            Setup();
        }

        public async UniTask Run(bool isOnlyQuestion, bool isLastQuestion)
        {
            try
            {
                // The buttons are shared between questions, so each listener list is cleared
                // before adding this question's handler; otherwise earlier questions' handlers
                // would fire too.
                SetupButtonListeners();

                StartSequenceCancellationToken = new CancellationTokenSource();

                _isOnlyQuestion = isOnlyQuestion;
                IsLastQuestion = isLastQuestion;
                
                await StartQuestion();

                // The loop only ends when some handler sets the flag, and until then Run stays
                // pending.
                while (!ShouldGoToEndQuestion)
                {
                    await UniTask.Yield();
                }

                await EndQuestion();
            }
            catch (Exception e)
            {
                // The exception is logged here and rethrown, so the caller still sees the failure.
                Debug.LogException(e);
                throw;
            }
        }

        private void SetupButtonListeners()
        {
            // A fade time of 0 hides these buttons instantly instead of animating.
            SharedReferences.QuestionButton.interactable = false;
            SharedReferences.QuestionButton.onClick.RemoveAllListeners();
            SharedReferences.QuestionButton.onClick.AddListener(OnQuestionTextClick);

            ToggleButton(SharedReferences.SubmitButton, false, false, 0f);
            SharedReferences.SubmitButton.onClick.RemoveAllListeners();
            // A lambda wraps the UniTask-returning handler; its task is not awaited by the button.
            SharedReferences.SubmitButton.onClick.AddListener(() => OnSubmitClick());

            ToggleButton(SharedReferences.IDKButton, false, false, 0f);
            SharedReferences.IDKButton.onClick.RemoveAllListeners();
            SharedReferences.IDKButton.onClick.AddListener(() => OnIDKClick());

            ToggleButton(SharedReferences.ContinueButton, false, false, 0f);
            SharedReferences.ContinueButton.onClick.RemoveAllListeners();
            SharedReferences.ContinueButton.onClick.AddListener(OnContinueButtonClick);

            ToggleButton(SharedReferences.MinimizeModalButton, false, false, 0f);
            SharedReferences.MinimizeModalButton.onClick.RemoveAllListeners();
            SharedReferences.MinimizeModalButton.onClick.AddListener(OnMinimizeModalButtonClick);

            // The Miracle button's visibility is not changed here; StartQuestion sets it for each
            // presentation type.
            SharedReferences.MiracleButton.onClick.RemoveAllListeners();
            SharedReferences.MiracleButton.onClick.AddListener(OnMiracleButtonClick);
        }

        protected virtual async UniTask StartQuestion()
        {
            try
            {
                // Both flags are reset so a reused question starts with its intro pending and its
                // end condition cleared.
                IsDoneIntroducingQuestion = false;
                ShouldGoToEndQuestion = false;
                StartSequenceCancellationToken = new CancellationTokenSource();

                _canvasGroup.alpha = 1f;
                _canvasGroup.interactable = true;
                _canvasGroup.blocksRaycasts = true;

                // A modal left open by an earlier Modal question (the flag is static) is closed
                // before a non-modal question shows.
                if (PresentationType != QuizPresentationType.Modal && _isModalPanelOpen)
                {
                    await DismissModalIfOpen();
                }
                
                switch (PresentationType)
                {
                    case QuizPresentationType.Embedded:
                        ToggleButton(SharedReferences.MiracleButton, false, false);
                        SharedReferences.BlankBackground.raycastTarget = false;
                        // The fade is not awaited, so the page reappears while the features shift
                        // down.
                        SharedReferences.BlankBackground.DOFade(0, DurationHalfSecond);
                        // Embedded questions shift page features down; the other types shift them
                        // back up if a previous question left them down.
                        ShiftFeaturesIfNecessary(true);
                        await SetTopUI(true, true);
                        break;

                    case QuizPresentationType.Modal:
                        ToggleButton(SharedReferences.MiracleButton, false, true);
                        ShiftFeaturesIfNecessary(false);
                        // Opens without allowing interaction, because the IDK and minimize buttons
                        // are only enabled after the voice-over below.
                        await ToggleModal(true, false);
                        await RectTransform.DOAnchorPos(Vector2.zero, SlideInOutTransTime).SetEase(Ease.OutBack);
                        break;

                    case QuizPresentationType.FullScreen:
                        ToggleButton(SharedReferences.MiracleButton, false, false);
                        ShiftFeaturesIfNecessary(false);
                        // Not awaited here, so the bubble animation runs alongside the background
                        // fade and the slide-in.
                        SetTopUI(true, true);
                        SharedReferences.BlankBackground.raycastTarget = true;

                        // Skips the fade when the background is already opaque, such as after a
                        // previous FullScreen question.
                        if (SharedReferences.BlankBackground.color.a < 1f)
                        {
                            await SharedReferences.BlankBackground.DOFade(1, DurationHalfSecond);
                        }
                        
                        await RectTransform.DOAnchorPos(Vector2.zero, SlideInOutTransTime).SetEase(Ease.OutBack);
                        break;
                }

                await AudioService.PlayAudioUntilDone(QuestionAudio, MixerGroupNames.SFX, cancellationToken: StartSequenceCancellationToken.Token);
                
                // No token is passed, so this half-second wait still runs after an interruption.
                await UniTask.Delay(DelayHalfSecond);

                // Buttons are enabled only if the intro was not cancelled; a submit, IDK or modal
                // close that cancelled it manages the buttons itself.
                if (!StartSequenceCancellationToken.Token.IsCancellationRequested)
                {
                    ToggleButton(SharedReferences.IDKButton, true, true);
                    SharedReferences.QuestionButton.interactable = true;

                    if (PresentationType == QuizPresentationType.Modal)
                    {
                        ToggleButton(SharedReferences.MinimizeModalButton, true, true);
                    }
                }
            
                IsDoneIntroducingQuestion = true;
            }
            catch (Exception e)
            {
                // Exact type comparison, so only a plain OperationCanceledException marks the
                // intro done; either way the exception is logged and rethrown.
                if (e.GetType() == typeof(OperationCanceledException))
                {
                    IsDoneIntroducingQuestion = true;
                }

                Debug.LogException(e);
                throw;
            }
        }

        /// <summary>
        /// ToggleModal(false, false) cancels StartSequenceCancellationToken, so a fresh source
        /// replaces it. Without that, the question audio that StartQuestion plays next would start
        /// already cancelled.
        /// </summary>
        protected async UniTask DismissModalIfOpen()
        {
            if (_isModalPanelOpen)
            {
                await ToggleModal(false, false);
                SharedReferences.ProgressBarCanvas.DOFade(1, DurationHalfSecond);
                StartSequenceCancellationToken = new CancellationTokenSource();
            }
        }

        protected virtual async UniTask ToggleModal(bool toOpen, bool allowInteractionAfter = true)
        {
            // No state change is needed. Only a reopen request that disallows interaction still
            // re-introduces the top UI.
            if (toOpen == _isModalPanelOpen)
            {
                if (!allowInteractionAfter && toOpen)
                {
                    await SetTopUI(true);
                }

                return;
            }

            if (toOpen)
            {
                // Page features are disabled while the modal covers the page.
                DisablePageFeatures(true);
                
                // The question bubble fades out while the speech bubble pops and fades in; the
                // background only grows after the speech bubble is fully shown.
                SharedReferences.ModalQuestionBubble.DOFade(0, DurationQuarterSecond);
                SharedReferences.ModalSpeechBubble.transform.PopOpen(scaleFactor: 1.1f, duration: DurationHalfSecond);
                await SharedReferences.ModalSpeechBubble.DOFade(1, DurationHalfSecond);
                SharedReferences.ModalBackground.raycastTarget = true;

                // The background starts at scale zero with the small pixel multiplier, then over
                // 0.5 s grows to scale one while the multiplier eases to 1.
                SharedReferences.ModalBackground.pixelsPerUnitMultiplier = _miniModalPixelMultiplier;
                SharedReferences.ModalBackground.SetAlpha(1);
                SharedReferences.ModalBackground.transform.localScale = Vector3.zero;
                DOTween.To(() => SharedReferences.ModalBackground.pixelsPerUnitMultiplier,
                    x => SharedReferences.ModalBackground.pixelsPerUnitMultiplier = x, 1, DurationHalfSecond).SetEase(Ease.OutQuad);

                await SharedReferences.ModalBackground.transform.DOScale(Vector3.one, DurationHalfSecond);

                // The speech bubble is hidden once the background has grown over it.
                SharedReferences.ModalSpeechBubble.SetAlpha(0);

                // On the intro path (no interaction) this waits for the question bubble to be
                // introduced and the question to fade in. Otherwise, as when reopening with the
                // Miracle button, both run unawaited and the bubble text is not re-animated.
                if (!allowInteractionAfter)
                {
                    var tasks = new List<UniTask>();
                    tasks.Add(SetTopUI(true));
                    tasks.Add(_canvasGroup.DOFade(1, DurationHalfSecond).AsyncWaitForCompletion().AsUniTask());
                    await UniTask.WhenAll(tasks);
                }
                else
                {
                    SetTopUI(true, false);
                    _canvasGroup.DOFade(1, DurationHalfSecond);
                }

                _canvasGroup.interactable = true;
                _canvasGroup.blocksRaycasts = true;
                // When interaction is allowed, the minimize and IDK buttons are shown at once
                // because no intro voice-over follows.
                if (allowInteractionAfter)
                {
                    ToggleButton(SharedReferences.MinimizeModalButton, true, true, 0f);
                    ToggleButton(SharedReferences.IDKButton, true, true);
                }

                SharedReferences.ProgressBarCanvas.DOFade(1, DurationHalfSecond);
                // Marked open only after the opening animation has finished.
                _isModalPanelOpen = true;

                return;
            }

            // Closing the modal stops the intro voice-over.
            StartSequenceCancellationToken?.Cancel();

            ToggleButton(SharedReferences.SubmitButton, false, false);
            ToggleButton(SharedReferences.IDKButton, false, false);
            SharedReferences.ProgressBarCanvas.DOFade(0, DurationHalfSecond);

            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;

            var allTasks = new List<UniTask>();
            allTasks.Add(SetTopUI(false));
            allTasks.Add(_canvasGroup.DOFade(0, DurationHalfSecond).AsyncWaitForCompletion().AsUniTask());
            await UniTask.WhenAll(allTasks);

            // The Miracle button becomes visible but stays unclickable while the close animation
            // runs.
            ToggleButton(SharedReferences.MiracleButton, false, true);
            
            // After a minimize (interaction allowed) the speech bubble stays shown at full size;
            // otherwise it is hidden at scale zero.
            SharedReferences.ModalSpeechBubble.SetAlpha(allowInteractionAfter ? 1f : 0);
            SharedReferences.ModalSpeechBubble.transform.localScale = allowInteractionAfter ? Vector3.one : Vector3.zero;
            SharedReferences.ModalBackground.raycastTarget = false;
            DOTween.To(() => SharedReferences.ModalBackground.pixelsPerUnitMultiplier, 
                x => SharedReferences.ModalBackground.pixelsPerUnitMultiplier = x, _miniModalPixelMultiplier, DurationHalfSecond);
            SharedReferences.ModalBackground.DOFade(0, DurationHalfSecond).SetEase(Ease.InQuad);
                
            await SharedReferences.ModalBackground.transform.DOScale(Vector3.zero, DurationHalfSecond);

            // Only after a minimize does the Miracle button become clickable for reopening, the
            // page features get re-enabled and the question bubble return.
            if (allowInteractionAfter)
            {
                ToggleButton(SharedReferences.MiracleButton, true, true);
                
                EnablePageFeatures(QuizPresentationType.Modal);

                SharedReferences.ModalQuestionBubble.DOFade(1, DurationQuarterSecond);
            }

            // Cleared only after the close animation, so the static flag reads open until then.
            _isModalPanelOpen = false;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it; the static flag only changes after the
        /// half-second delay at the end.
        /// </summary>
        protected async void ShiftFeaturesIfNecessary(bool shiftDown)
        {
            if (_isShiftedDown == shiftDown)
            {
                return;
            }

            // Example: an only question shifting down moves features by -40 on Y, and a question
            // among several shifting back up moves them by +30.
            float shiftAmount = _isOnlyQuestion ? _featureShiftAmountWithOutProgressBar : _featureShiftAmountWithProgressBar;
            shiftAmount = shiftDown ? -shiftAmount : shiftAmount;
            
            // The open sound plays on a downward shift and the close sound on an upward one.
            AudioService.PlayAudio(shiftDown ? SharedReferences.OpenSFX : SharedReferences.CloseSFX, MixerGroupNames.SFX);

            var shiftableFeatures = _getShiftablePageFeatures();
            
            foreach (var shiftableFeature in shiftableFeatures)
            {
                // Null entries in the returned features are skipped.
                if (shiftableFeature != null)
                {
                    var pageFeatureRectTrans = shiftableFeature.GetComponent<RectTransform>();
                    // Each move is relative to the current Y, so every down shift must be matched
                    // by an up shift, which the static flag keeps paired.
                    pageFeatureRectTrans
                        .DOAnchorPosY(pageFeatureRectTrans.anchoredPosition.y + shiftAmount, DurationHalfSecond)
                        .SetEase(Ease.InOutQuad);
                }
            }
            
            await UniTask.Delay(DelayHalfSecond);

            _isShiftedDown = shiftDown;
        }

        protected async UniTask SetTopUI(bool turnOn, bool introduceQuestion = true)
        {
            if (turnOn)
            {
                var horizontalLayout = SharedReferences.QuestionButton.GetComponent<HorizontalLayoutGroup>();
                var questionBubbleRectTrans = SharedReferences.QuestionButton.GetComponent<RectTransform>();

                SharedReferences.TopUICanvasGroup.DOFade(1, DurationHalfSecond);

                if (introduceQuestion)
                {
                    //Shrink question bubble horizontally before setting text
                    if (SharedReferences.TopUICanvasGroup.alpha == 0)
                    {
                        // With the top UI hidden the bubble snaps to the minimum width; otherwise
                        // it fades and animates down to it.
                        questionBubbleRectTrans.sizeDelta = new Vector2(MinQuestionBubbleSize, questionBubbleRectTrans.sizeDelta.y);
                        SharedReferences.QuestionButton.GetComponent<CanvasGroup>().alpha = 0;
                    }
                    else
                    {
                        SharedReferences.QuestionButton.GetComponent<CanvasGroup>().DOFade(0, DurationHalfSecond);
                        await questionBubbleRectTrans.DOSizeDelta(new Vector2(MinQuestionBubbleSize, questionBubbleRectTrans.sizeDelta.y), DurationHalfSecond).SetEase(Ease.OutBack);
                    }
                    
                    SharedReferences.QuestionText.text = QuestionText;
                    // Forces the mesh to rebuild so textBounds reflect the new text in this same
                    // frame.
                    SharedReferences.QuestionText.ForceMeshUpdate();
                    SharedReferences.QuestionText.alpha = 0;
                    
                    // Example: left padding 20, text width 300 and right padding 20 give a bubble
                    // width of 340.
                    var newWidth = horizontalLayout.padding.left + SharedReferences.QuestionText.textBounds.size.x + horizontalLayout.padding.right;

                    SharedReferences.QuestionButton.GetComponent<CanvasGroup>().DOFade(1, DurationHalfSecond);
                    // The text starts fading in 0.2 s after the bubble.
                    SharedReferences.QuestionText.DOFade(1, DurationHalfSecond).SetDelay(0.2f);
                    await questionBubbleRectTrans.DOSizeDelta(new Vector2(newWidth, questionBubbleRectTrans.sizeDelta.y), DurationHalfSecond).SetEase(Ease.OutBack);
                }

                // Top UI becomes interactable only after the bubble has finished growing.
                SharedReferences.TopUICanvasGroup.interactable = true;
            }
            else
            {
                SharedReferences.TopUICanvasGroup.interactable = false;
                // Interaction is turned off before the fade so the top UI cannot be clicked while
                // it disappears.
                await SharedReferences.TopUICanvasGroup.DOFade(0, DurationHalfSecond).AsyncWaitForCompletion();
            }
        }

        private void OnContinueButtonClick()
        {
            ToggleButton(SharedReferences.ContinueButton, false, false);

            // Lets Run leave its polling loop and call EndQuestion.
            ShouldGoToEndQuestion = true;
        }

        private void OnMinimizeModalButtonClick()
        {
            // Not awaited, so the minimize button hides while the modal is still closing.
            ToggleModal(false);
            ToggleButton(SharedReferences.MinimizeModalButton, false, true);
        }

        private void OnMiracleButtonClick()
        {
            ToggleModal(true);
            // The Miracle button stops being clickable and stays visible only for Modal questions.
            ToggleButton(SharedReferences.MiracleButton, false, PresentationType == QuizPresentationType.Modal);
        }

        protected virtual async UniTask EndQuestion()
        {
            // The progress bar updates before the question slides out.
            await UpdateProgressBar();
            
            if (PresentationType != QuizPresentationType.Embedded)
            {
                // Non-embedded questions slide one full width to the left; embedded ones stay in
                // place.
                await RectTransform.DOAnchorPos(new Vector2(-RectTransform.rect.size.x, 0), SlideInOutTransTime)
                    .SetEase(Ease.InBack);
            }

            // Shared screen cleanup only happens after the quiz's last question. On the last page
            // the two closing clips play in order first, each followed by a quarter-second pause.
            if (IsLastQuestion)
            {
                if (IsLastPage)
                {
                    await AudioService.PlayAudioUntilDone(SharedReferences.YouDidIt, MixerGroupNames.SFX);
                    
                    await UniTask.Delay(DelayQuarterSecond);
                    
                    await AudioService.PlayAudioUntilDone(SharedReferences.GreatJobAudio, MixerGroupNames.SFX);
                    
                    await UniTask.Delay(DelayQuarterSecond);
                }

                if (PresentationType == QuizPresentationType.Embedded)
                {
                    // Shifts the page features back up; the call is not awaited.
                    ShiftFeaturesIfNecessary(false);
                }
                else if (PresentationType == QuizPresentationType.Modal)
                {
                    await ToggleModal(false, false);
                }

                // Neither this fade nor SetTopUI(false) is awaited, so the object may be
                // deactivated while they run.
                SharedReferences.BlankBackground.DOFade(0, DurationHalfSecond);
                SetTopUI(false);
            }

            // The question is deactivated; the shared UI it used stays available for the next
            // question.
            gameObject.SetActive(false);

            ToggleButton(SharedReferences.ContinueButton, false, false);
        }
        
        /// <summary>
        /// Shorthand in which visibility follows interactability.
        /// </summary>
        protected void ToggleButton(Button button, bool interactable) => ToggleButton(button, interactable, interactable);

        /// <summary>
        /// The default fade is 0.35 s. raycastTarget follows interactable so a non-interactable
        /// button cannot catch clicks even when visible.
        /// </summary>
        protected void ToggleButton(Button button, bool interactable, bool visible, float fadeTime = DurationQuarterSecond * 1.4f)
        {
            button.interactable = interactable;
            button.image.raycastTarget = interactable;
            button.image.DOFade(visible ? 1 : 0, fadeTime);
        }

        /// <summary>
        /// Ignored until the intro is done. Showing enables the question and IDK buttons, but the
        /// submit button is hidden either way.
        /// </summary>
        public virtual void ToggleAnswerOptions(bool toShow)
        {
            if (IsDoneIntroducingQuestion)
            {
                SharedReferences.QuestionButton.interactable = toShow;
                ToggleButton(SharedReferences.IDKButton, toShow, toShow);
                ToggleButton(SharedReferences.SubmitButton, false, false);
            }
        }

        /// <summary>
        /// async void click handler. It stops any playing voice-over, disables the question button
        /// during the replay so replays do not stack, then re-enables it when the replay ends.
        /// </summary>
        private async void OnQuestionTextClick()
        {
            InterruptVO();
            
            InstructionsCancellationToken = new CancellationTokenSource();
            
            SharedReferences.QuestionButton.interactable = false;

            AudioService.PlayAudio(SharedReferences.ClickSFX, MixerGroupNames.SFX);

            await AudioService.PlayAudioUntilDone(QuestionAudio, MixerGroupNames.SFX, cancellationToken: InstructionsCancellationToken.Token);
            
            SharedReferences.QuestionButton.interactable = true;
        }
        
        /// <summary>
        /// Cancels both sources but keeps them referenced; calling Cancel again on an already
        /// cancelled source has no further effect.
        /// </summary>
        public virtual void InterruptVO()
        {
            StartSequenceCancellationToken?.Cancel();
            InstructionsCancellationToken?.Cancel();
        }
        
        /// <summary>
        /// In an assessment no feedback sequence plays. The question ends either way, and this path
        /// does not call ScoreQuiz.
        /// </summary>
        protected virtual async UniTask OnIDKClick()
        {
            InterruptVO();

            DisablePageFeatures(true);

            AudioService.PlayAudio(SharedReferences.ClickSFX, MixerGroupNames.SFX);

            ToggleButton(SharedReferences.SubmitButton, false, false);
            ToggleButton(SharedReferences.IDKButton, false, false);
            SharedReferences.QuestionButton.interactable = false;
            ToggleButton(SharedReferences.MinimizeModalButton, false, false);

            if (!IsAssessment)
            {
                await WAF2Sequence();
            }

            ShouldGoToEndQuestion = true;
        }

        protected virtual async UniTask OnSubmitClick()
        {
            InterruptVO();

            DisablePageFeatures(true);

            ToggleButton(SharedReferences.SubmitButton, false, false);
            ToggleButton(SharedReferences.IDKButton, false, false);
            ToggleButton(SharedReferences.MinimizeModalButton, false, false);
            SharedReferences.QuestionButton.interactable = false;

            // Scored on every submit with the count before this submit's increment. For example, a
            // second wrong submit reports 0 with a count of 1.
            _bookAnalyticsService.ScoreQuiz(IsCurrentAnswerCorrect() ? 1 : 0, WafCount);

            // Assessment questions end after one submit, right or wrong, with only a selection
            // sound.
            if (IsAssessment)
            {
                AudioService.PlayAudio(SharedReferences.SelectionSFX, MixerGroupNames.SFX);

                ShouldGoToEndQuestion = true;
            }
            else if (IsCurrentAnswerCorrect())
            {
                await CorrectSequence();
                ShouldGoToEndQuestion = true;
            }
            else
            {
                WafCount++;

                ToggleButton(SharedReferences.IDKButton, false, false);
                SharedReferences.QuestionButton.interactable = false;

                // The first wrong answer plays WAF1 and then re-enables IDK, minimize (visible
                // only for Modal) and the question button so the learner can retry. The second
                // plays WAF2 and ends the question, so no higher count is reached.
                switch (WafCount)
                {
                    case 1:
                        await WAF1Sequence();

                        ToggleButton(SharedReferences.IDKButton, true, true);
                        ToggleButton(SharedReferences.MinimizeModalButton, true, PresentationType == QuizPresentationType.Modal);
                        SharedReferences.QuestionButton.interactable = true;
                        break;
                    case 2:
                        await WAF2Sequence();
                        ShouldGoToEndQuestion = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Drops the references without cancelling or disposing the sources.
        /// </summary>
        public virtual void Dispose()
        {
            InstructionsCancellationToken = null;
            StartSequenceCancellationToken = null;
        }
        
        protected void StartQuizAnalytics()
        {
            // Reports the runtime subclass name, not QuizQuestion.
            _bookAnalyticsService.StartQuiz(GetType().Name);
        }
        
        protected void EndQuizAnalytics()
        {
            _bookAnalyticsService.EndQuiz();
        }
    }
}

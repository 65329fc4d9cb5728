/*
 * Drives one word label on the projector: it keeps the word's box collider and layout width
 * matched to the rendered text. A tap plays the word's audio under a yellow highlight, which
 * afterwards turns green if the slider still overlaps the word and is hidden otherwise. In echo
 * mode, the slider entering or leaving the word toggles the green highlight and logs the read. The
 * last word also sets or clears LastWordReached on the projector's slider. SetService must run
 * before taps or triggers, since those paths use the injected services.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.ReadingWithNano.Analytics;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay
{
    /// <summary>
    /// A controller for manipulating the words that are created on the projector.
    /// This script can currently change the size of the font and re-adjust the
    /// collision box based on the changed size.
    /// </summary>
    internal class TextController : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField]
        private TextMeshProUGUI _tmpComponent;
        [SerializeField]
        private BoxCollider _boxCollider;
        [SerializeField]
        private ProjectorController _projectorController;
        [SerializeField]
        private SpriteRenderer _highlight;
        [SerializeField]
        private LayoutElement _layoutElement;

        private IGameAudioService _gameAudioService;
        private IInactivityService _inactivityService;
        private Activities.IReadingActivityService _readingService;
        private LearningAnalytics.Interfaces.ILearningAnalyticsService _analyticsService;
        private IGameCoroutineService _coroutineService;

        /// <summary>
        /// The word's place in the sentence. It becomes the projector's SliderIndex on trigger
        /// entry and names the tap target in analytics.
        /// </summary>
        public int _wordIndex;
        public bool LastWord = false;

        public string CurrentText = "";

        /// <summary>
        /// True while the slider overlaps this word in echo mode; it decides which highlight
        /// remains once tapped audio ends.
        /// </summary>
        private bool _pointerInBounds;

        private RectTransform _rt;
        private RectTransform _highlightRt;

        /// <summary>
        /// World X of the word rect's left and right edges, refreshed whenever the layout width is
        /// updated.
        /// </summary>
        public float LeftTextBounds;
        public float RightTextBounds;

        /// <summary>
        /// Caches the rect transforms of the word and its highlight.
        /// </summary>
        private void Awake()
        {
            _rt = GetComponent<RectTransform>();

            _highlightRt = _highlight.gameObject.GetComponent<RectTransform>();
        }

        private void Update()
        {
            // The collider is resized only when it no longer matches the rect, so changes to text
            // or font size are followed on the next frame.
            if (_boxCollider.size.x != _rt.rect.width || _boxCollider.center.x != _rt.rect.center.x)
            {
                SizeCollider();
            }

            // Sets the layout width to the measured text width. GetWorldCorners fills bottom-left,
            // top-left, top-right, bottom-right, so indices 0 and 3 give the left and right edges.
            if (_layoutElement.preferredWidth != _tmpComponent.textBounds.size.x)
            {
                _layoutElement.preferredWidth = _tmpComponent.textBounds.size.x;

                var corners = new Vector3[4];
                _rt.GetWorldCorners(corners);
                LeftTextBounds = corners[0].x;
                RightTextBounds = corners[3].x;
            }
        }


        public void SetService(
            IGameAudioService audioService,
            IInactivityService inactivityService,
            Activities.IReadingActivityService readingService,
            IGameCoroutineService coroutineService,
            LearningAnalytics.Interfaces.ILearningAnalyticsService analyticsService
            )
        {
            _gameAudioService = audioService;
            _inactivityService = inactivityService;
            _coroutineService = coroutineService;
            _analyticsService = analyticsService;
        }

        /// <summary>
        /// Controls what happens when the user taps on words.  While waiting
        /// to play the audio, the word will also be highlighted.
        /// </summary>
        /// <param name="eventData">Taps/Clicks on the words</param>
        public void OnPointerDown(PointerEventData eventData)
        {
            // The tap is logged even when it is rejected; inBounds records whether taps were
            // allowed and a sentence was active.
            var inBounds = _projectorController.AllowTaps && _projectorController.SentenceNumber > 0;

            _analyticsService.LogTap(new Vector2(Input.mousePosition.x, Input.mousePosition.y), inBounds, $"word_{_wordIndex}");

            if (!_projectorController.AllowTaps || _projectorController.SentenceNumber <= 0)
            {
                return;
            }

            _inactivityService.RestartTimer();

            // Stopping the General audio layer and clearing other highlights keeps taps from
            // overlapping audio or leaving several words lit.
            _gameAudioService.StopAllInLayer("General");

            _projectorController.TurnOffAllHighlights();

            _coroutineService.Run(PlayWordVO(CurrentText));
        }

        private IEnumerator<float> PlayWordVO(string word)
        {
            // Strips sentence punctuation and lowercases the word to build the sound id. Example:
            // "Cat!" becomes "cat", giving nano_word_echo_cat in echo mode and
            // nano_word_choral_cat otherwise.
            var cleanedWord = word.Replace(".", string.Empty).Replace("?", string.Empty).Replace("!", string.Empty).ToLower();
            var soundId = "";
            if (_projectorController.EchoMode)
            {
                soundId = "nano_word_echo_" + cleanedWord;
            }
            else
            {
                soundId = "nano_word_choral_" + cleanedWord;
            }

            TurnVOHighlightOn();

            var wordVO = _gameAudioService.Play(soundId);
            // Waits one frame at a time until the audio promise leaves the Pending state.
            while (wordVO.State == Promises.V1.Core.PromiseState.Pending)
            {
                yield return 0.0f;
            }

            if (!_pointerInBounds)
            {
                TurnHighlightOff();
            }
            else if (_pointerInBounds)
            {
                TurnHighlightOn();
            }
        }

        /// <summary>
        /// Highlights the word and logs the read when the slider collides with it.
        /// </summary>
        /// <param name="other">
        /// Used to identify what object has just collided with the word.
        /// </param>
        private void OnTriggerEnter(Collider other)
        {
            // Any collider entering updates SliderIndex, outside the echo-mode check.
            _projectorController.SliderIndex = _wordIndex;

            if (_projectorController.EchoMode && !_projectorController.Resetting && _projectorController.SliderScript.SliderDragging)
            {
                _pointerInBounds = true;
                TurnHighlightOn();

                // TimeElapsed is in milliseconds since the drag began. Example: a drag start at
                // 3.2 s and entry at 4.45 s gives 1250.
                var slider_read = new Slider_Read()
                {
                    Word = CurrentText,
                    WordIdx = _wordIndex,
                    TimeElapsed = (long)((Time.time - _projectorController.SliderScript.SliderStartTime) * 1000)
                };

                _analyticsService.AddAnalyticsEvent(slider_read);
            }
            
            if (LastWord)
            {
                _projectorController.SliderScript.LastWordReached = true;
            }
        }

        /// <summary>
        /// Turns the highlight off when the slider leaves the word.
        /// </summary>
        /// <param name="other">
        /// Used to identify what object collided with the word.
        /// </param>
        private void OnTriggerExit(Collider other)
        {
            if (_projectorController.EchoMode && !_projectorController.Resetting)
             {
                _pointerInBounds = false;
                TurnHighlightOff();
            }

            // Leaving the last word clears the flag, so a release after moving off it no longer
            // finishes the sentence that way.
            if (LastWord)
            {
                _projectorController.SliderScript.LastWordReached = false;
            }
        }

        /// <summary>
        /// Sizes the font.
        /// </summary>
        /// <param name="size"></param>
        public void SizeFont(float size = 0.014f)
        {
            _tmpComponent.fontSize = size;
        }

        /// <summary>
        /// Sizes the collider for the word.
        /// </summary>
        public void SizeCollider()
        {
            // Skips a zero-width rect, which would otherwise collapse the collider before layout
            // has sized the word.
            if (_rt.rect.width > 0)
            {
                _boxCollider.size = new Vector3(_rt.rect.width, _rt.rect.height);
                _boxCollider.center = _rt.rect.center;
            }
        }

        public void TurnHighlightOn()
        {
            // The sprite width is the text width times 100 plus 0.25. Example: a text width of
            // 0.05 gives a sprite 5.25 wide and 1.2 tall.
            _highlightRt.sizeDelta = new Vector2(_tmpComponent.textBounds.size.x, 0.01f);
            _highlight.size = new Vector2(_tmpComponent.textBounds.size.x * 100 + 0.25f, 1.2f);

            _highlight.color = Color.green;

            _highlight.enabled = true;
        }

        public void TurnVOHighlightOn()
        {
            _highlightRt.sizeDelta = new Vector2(_tmpComponent.textBounds.size.x, 0.01f);
            _highlight.size = new Vector2(_tmpComponent.textBounds.size.x * 100 + 0.25f, 1.2f);

            _highlight.color = Color.yellow;

            _highlight.enabled = true;
        }

        public void TurnHighlightOff()
        {
            // Also clears _pointerInBounds, so tapped audio that ends later leaves the highlight
            // hidden.
            _pointerInBounds = false;
            _highlight.enabled = false;
        }

        public void SetWord(string text)
        {
            // An empty string hides the word, but the text is still stored and set, so the label
            // stays in step with CurrentText.
            if (text == "")
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }

            CurrentText = text;

            _tmpComponent.SetText(text);
        }
    }
}

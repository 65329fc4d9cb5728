/*
 * Moves a slider handle along a sentence under the pointer and reports progress through
 * UnityAction callbacks that other gameplay code assigns. SetStartPositions fixes the left limit
 * and the handle's height. OnBeginDrag fixes the right limit, and OnDrag keeps the handle between
 * the two limits. The first forward move starts choral audio, and reaching the right limit raises
 * SliderAtEnd or TryAgainSequence. OnEndDrag closes the round, and ResetForNewRound slides the
 * handle home and clears the per-round flags.
 */
using System.Collections.Generic;
using CYDAVIK.CoroutineServices.V1;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay
{
    /// <summary>
    /// DragAndDrop shared across multiple Gameplay scripts.
    /// </summary>
    internal class DragAndDrop : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// These are injected through SetServices. OnBeginDrag and OnEndDrag log through the
        /// analytics service and OnEndDrag reads the controller, so SetServices must run before any
        /// drag.
        /// </summary>
        protected Activities.IReadingActivityService ReadingActivityService;
        protected LearningAnalytics.Interfaces.ILearningAnalyticsService LearningAnalyticsService;
        protected PracticeGameplayController PracticeGameplayController;

        [SerializeField] private ProjectorController ProjectorController;

        /// <summary>
        /// Being static, one value is shared by every instance; it holds the handle being dragged
        /// and is cleared when a drag ends.
        /// </summary>
        public static GameObject DraggedInstance;
        private Vector3 _startPosition;
        private Vector3 _offsetToMouse;
        /// <summary>
        /// The handle's depth from the camera, passed to ScreenToWorldPoint so pointer positions
        /// map onto the handle's own plane.
        /// </summary>
        private float _zDistanceToCamera;

        private bool _dragging;
        private bool _allowInputs;
        private bool _reachedEnd;
        /// <summary>
        /// Set once the end of the sentence is accepted, which stops SliderAtEnd from firing on
        /// every frame while the handle rests at the limit; EndHit exposes it.
        /// </summary>
        private bool _eventSent;
        /// <summary>
        /// When true the handle may only move left, and returning to the left limit re-arms the
        /// round.
        /// </summary>
        private bool _reverseSlider;
        private bool _sentencePlayed;

        /// <summary>
        /// Travel limits in world X. SetStartPositions mirrors them around zero, and OnBeginDrag
        /// later replaces the right limit with the sentence endpoint.
        /// </summary>
        public float _minX;
        public float _maxX;

        private Vector3 GoodStartingPosition;
        public Camera GameCamera { get; set; }

        [SerializeField] private Transform _sentenceEndpoint;

        public bool AllowInputs
        {
            get
            {
                return _allowInputs;
            }
            set
            {
                _allowInputs = value;
            }
        }
        public bool ReverseSlider
        {
            get
            {
                return _reverseSlider;
            }
            set
            {
                _reverseSlider = value;
            }
        }
        public bool EndHit
        {
            get
            {
                return _eventSent;
            }
        }
        public bool TryAgainEnabled
        {
            get
            {
                return _tryAgain;
            }
            set
            {
                _tryAgain = value;
            }
        }
        public bool SliderDragging
        {
            get
            {
                return _dragging;
            }
        }
        public float SliderStartTime
        {
            get
            {
                return _startDragTime;
            }
        }

        /// <summary>
        /// Set and cleared by the last word's trigger while the handle overlaps it, so a release
        /// there counts as finishing even short of the right limit.
        /// </summary>
        public bool LastWordReached = false;

        /// <summary>
        /// Whole seconds from the latest drag start until the end was evaluated; the cast to long
        /// drops the fraction, so 3.8 becomes 3.
        /// </summary>
        public float SliderDuration = 0.0f;
        private float _startSliderTime = 0.0f;

        private float _startingX;

        /// <summary>
        /// These callbacks are invoked without null checks, so each must be assigned before a drag
        /// reaches the point that raises it.
        /// </summary>
        public UnityAction SliderMoving;
        public UnityAction SliderAtEnd;
        public UnityAction SliderStart;
        public UnityAction SliderStop;

        public UnityAction TryAgainSequence;

        public UnityAction PlayChoralSentence;

        [SerializeField] private Animator _sliderAnimator;

        /// <summary>
        /// When choral audio started and when the end was reached; their difference decides whether
        /// the read was too fast.
        /// </summary>
        private float _startTime;
        private float _endTime;

        // Save starting position before dragging.
        private Vector3 _startDragPosition;
        // Time when drag started.
        private float _startDragTime;

        // Flag to indicate whether we're tracking time.
        private bool _trackTime;

        // Flag to indicate whether a too fast read triggers a retry.
        private bool _tryAgain;

        /// <summary>
        /// Guards that let SliderStart and SliderStop each fire at most once per round, until
        /// ResetForNewRound clears them.
        /// </summary>
        private bool _sliderStarted = false;
        private bool _sliderEnded = false;
        /// <summary>
        /// Call this while the handle rests at its start. Example: a start X of -0.3 gives _minX
        /// -0.3 and _maxX 0.3. The saved Y and Z pin the handle's height and depth in every later
        /// move.
        /// </summary>
        public void SetStartPositions()
        {
            GoodStartingPosition = transform.position;
            _startingX = transform.position.x;
            _minX = _startingX;
            _maxX = -_startingX;
        }

        /// <summary>
        /// Clears pending triggers so one queued earlier, and not yet consumed, cannot fire after
        /// the new state is set.
        /// </summary>
        private void ResetSliderAnimTriggers()
        {
            _sliderAnimator.ResetTrigger("PosAttract");
            _sliderAnimator.ResetTrigger("PosDefault");
            _sliderAnimator.ResetTrigger("LightOn");
            _sliderAnimator.ResetTrigger("LightOff");
            _sliderAnimator.ResetTrigger("LightPulse");
        }

        public void PlaySliderAttract()
        {        
            ResetSliderAnimTriggers();
            _sliderAnimator.SetTrigger("PosAttract");
            _sliderAnimator.SetTrigger("LightPulse");
        }

        public void StopSliderAttract()
        {
            ResetSliderAnimTriggers();
            _sliderAnimator.SetTrigger("PosDefault");
            _sliderAnimator.SetTrigger("LightOff");
        }

        public void PlaySliderLightOnly()
        {   
            ResetSliderAnimTriggers();
            _sliderAnimator.SetTrigger("LightOn");
        }

        public void StopSliderLightOnly()
        {
            ResetSliderAnimTriggers();
            _sliderAnimator.SetTrigger("LightOff");
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!_allowInputs)
            {
                return;
            }

            // keep track of drag start time
            _startDragPosition = Input.mousePosition;


            _startDragTime = Time.time;

            LearningAnalyticsService.LogDragBegin(new Vector2(Input.mousePosition.x, Input.mousePosition.y), "slider", AllowInputs);

            // SliderStart fires only when the round's first drag begins at the left limit, and the
            // attract animation stops at that point.
            if (transform.position.x <= _minX && !_sliderStarted)
            {
                _sliderStarted = true;
                SliderStart.Invoke();
                StopSliderAttract();
            }

            PlaySliderLightOnly();
    
            _dragging = true;

            // Recomputed at every drag start, so moving the sentence endpoint between drags
            // changes where the end is detected.
            _maxX = _sentenceEndpoint.transform.position.x - 0.0052f;

            DraggedInstance = gameObject;
            _startPosition = transform.position;
            _zDistanceToCamera = Mathf.Abs(_startPosition.z - GameCamera.transform.position.z);

            _startSliderTime = Time.time;

            _offsetToMouse = _startPosition - GameCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, _zDistanceToCamera));
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_dragging || !_allowInputs)
            {
                return;
            }

            SliderMoving.Invoke();

            var dragPosition = GameCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, _zDistanceToCamera));

            // X only left to right
            if (_reverseSlider)
            {
                // Keeps the smaller X, so in reverse mode the handle never moves right; the other
                // branch keeps the larger X, so it never moves left. Example: with the handle at
                // 0.1 and the pointer at 0.05, forward mode leaves it at 0.1.
                transform.position = new Vector3((dragPosition.x < transform.position.x ? dragPosition.x : transform.position.x), GoodStartingPosition.y, GoodStartingPosition.z);
            }
            else
            {
                transform.position = new Vector3((dragPosition.x > transform.position.x ? dragPosition.x : transform.position.x), GoodStartingPosition.y, GoodStartingPosition.z);
            }

            // The first forward move past the left limit starts choral audio, once per round, and
            // records when reading began.
            if (transform.position.x > _minX && !_sentencePlayed && !_reverseSlider)
            {
                PlayChoralSentence.Invoke();
                _startTime = Time.time;
                _sentencePlayed = true;
            }

            // Past the right limit the end is evaluated until it is accepted, and the handle snaps
            // back onto the limit.
            if (transform.position.x > _maxX)
            {
                if (!_eventSent)
                {
                    SliderDuration = (long)((Time.time - _startSliderTime));
                    _endTime = Time.time;
                    // A read counts as too fast when under 0.75 s passed since audio started and
                    // retries are on. Example: audio at 10.0 s and end at 10.5 s gives 0.5 s.
                    // TryAgainSequence runs and _eventSent stays false.
                    if (_endTime - _startTime < 0.75f && _tryAgain)
                    {
                        TryAgainSequence.Invoke();
                    }
                    else
                    {
                        SliderAtEnd.Invoke();
                        _eventSent = true;
                    }
                }

                _reachedEnd = true;
                transform.position = new Vector3(_maxX, GoodStartingPosition.y, GoodStartingPosition.z);
            }
            else if (transform.position.x < _minX)
            {

                // In reverse mode, getting back to the left limit raises SliderAtEnd and clears
                // the sentence and end flags, so a new forward pass can play and finish.
                if (_reverseSlider)
                {
                    _sentencePlayed = false;

                    SliderAtEnd.Invoke();

                    _eventSent = false;
                    _reachedEnd = false;

                    Debug.Log("ATTRACT WILL PLAY HERE.");
                }

                transform.position = new Vector3(_minX, GoodStartingPosition.y, GoodStartingPosition.z);
            }
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            if (!_dragging)
            {
                return;
            }

            LearningAnalyticsService.LogDragEnd(new Vector2(Input.mousePosition.x, Input.mousePosition.y), "slider");

            var shouldBeTrue = transform.position.x >= _maxX;

            Debug.Log("Should be true and true " + shouldBeTrue + " " + !_sliderEnded);

            Debug.Log("current pos : " + transform.position.x + " max pos : " + _maxX);
            // SliderStop fires once per round: either the handle was released at the right limit,
            // or it was released over the last word with inputs on.
            if ((transform.position.x >= _maxX && !_sliderEnded) || (LastWordReached && AllowInputs && !_sliderEnded))
            {
                _sliderEnded = true;
                Debug.Log("Sending event?");
                
                SliderStop.Invoke();
            }

            // A release over the last word repeats OnDrag's end evaluation, since the handle may
            // never have crossed _maxX. The flag is consumed so a later release does not repeat
            // it.
            if (LastWordReached && AllowInputs)
            {
                LastWordReached = false;


                if (!_eventSent)
                {
                    SliderDuration = (long)((Time.time - _startSliderTime));
                    _endTime = Time.time;
                    if (_endTime - _startTime < 0.75f && _tryAgain)
                    {
                        TryAgainSequence.Invoke();
                    }
                    else
                    {
                        SliderAtEnd.Invoke();
                        _eventSent = true;
                    }
                }

                // The read-aloud icon stays on while choral audio is still playing.
                if (!PracticeGameplayController._choralAudioPlaying)
                {
                    ProjectorController.ToggleReadOutLoudIcon(false);
                }

                _reachedEnd = true;

            }

            StopSliderLightOnly();

            // With _dragging cleared, OnDrag returns at once until the next accepted drag begins.
            DraggedInstance = null;
            _dragging = false;
            _offsetToMouse = Vector3.zero;

        }

        public void SetServices(Activities.IReadingActivityService readingActivityService, LearningAnalytics.Interfaces.ILearningAnalyticsService analyticsService, PracticeGameplayController practiceGamePlayController)
        {
            ReadingActivityService = readingActivityService;
            LearningAnalyticsService = analyticsService;
            PracticeGameplayController = practiceGamePlayController;
        }


        /// <summary>
        /// Resets the script between each sentence.
        /// </summary>
        public IEnumerator<float> ResetForNewRound(bool enableSliderOnReset = true)
        {
            // Inputs are switched off while the flags are cleared, so no drag can start while the
            // handle travels home.
            LastWordReached = false;
            _sentencePlayed = false;
            _startTime = 0;
            _endTime = 0;
            _allowInputs = false;
            _reachedEnd = false;
            _eventSent = false;
            _reverseSlider = false;
            _trackTime = true;
            _sliderStarted = false;
            _sliderEnded = false;

            float tempXPosition = transform.position.x;

            // Moves 0.12 world units per second, one step per frame, so a handle 0.6 units right
            // of _minX takes about 5 s. MoveTowards lands exactly on the target, which lets the
            // equality test end the loop.
            while (tempXPosition != _minX)
            {
                tempXPosition = Mathf.MoveTowards(tempXPosition, _minX, Time.deltaTime * 0.12f);
                transform.position = new Vector3(tempXPosition, GoodStartingPosition.y, GoodStartingPosition.z);
                yield return 0.0f;
            }

            // Inputs come back only once the handle is home, and stay off when the caller passes
            // false.
            _allowInputs = enableSliderOnReset;
        }

    }
}

/*
 * A horizontal drag slider: the player drags the handle between its start x and the x of
 * _sentenceEndpoint, the first movement of a round plays the choral sentence, and passing the end
 * sets ReachedEnd. SetupServices must run before any drag, because the handlers and animation
 * methods use the injected services and GameWorldController. Ending a drag locks input and runs
 * ResetForNewRound as a coroutine, which slides the handle back and then unlocks input unless a
 * correct answer is being forced.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Mastery.Reading.SentenceShow.GameWorld;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace CYDAVIK.Mastery.Reading.SentenceShow.Gameplay
{
	internal class SentenceShowSlider : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[SerializeField] Animator SliderAnimator;
		/// <summary>
		/// Static, so one value is shared by every slider; set at drag start and cleared at drag
		/// end.
		/// </summary>
		public static GameObject DraggedInstance;
		private IInactivityService _inactivityService;
		private IGameAudioService _gameAudioService;
		private GameWorldController _gameWorldController;
		private IGameCoroutineService _coroutineService;
		private ILearningAnalyticsService _analyticsService;
		public Action StartDraggingCallback;
		[SerializeField] Camera GameCamera;
		private Vector3 _startPosition;
		private Vector3 _offsetToMouse;
		private float _zDistanceToCamera;
		/// <summary>
		/// Y and z are captured once in Awake and reused by every position write, so the handle
		/// only ever moves along x.
		/// </summary>
		private Vector3 GoodStartingPosition;
		[SerializeField] private Transform _sentenceEndpoint;
		private bool _dragging;
		private bool _sentencePlayed;
		public float _minX;
		public float _maxX;
		public Vector3 StartingPosition;
		public Vector3 EndingPosition;
		public bool ReachedEnd;
		public bool DidInteractWithSlider;
		private float _startingX;
		/// <summary>
		/// OnDrag invokes this without a null check, so it must be assigned before the first drag
		/// movement.
		/// </summary>
		public UnityAction PlayChoralSentence;

		public bool _allowInputs = true;
		public bool AllowInputs
		{
			get => _allowInputs;
			set => _allowInputs = value;
		}


		private void Awake()
		{
			// Needs _sentenceEndpoint assigned in the inspector; its x becomes the right-hand
			// limit.
			GoodStartingPosition = transform.position;
			_startingX = transform.position.x;
			_minX = _startingX;
			_maxX = _sentenceEndpoint.position.x;

			StartingPosition = new Vector3(_minX, GoodStartingPosition.y, GoodStartingPosition.z);
			EndingPosition = new Vector3(_maxX, GoodStartingPosition.y, GoodStartingPosition.z) ;
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			// With more than one touch the drag is not started, so _dragging stays false and
			// OnDrag ignores it.
			if (UnityEngine.Input.touchCount > 1)
			{
				return;
			}
			if (!_allowInputs)
				return;
			StartDraggingCallback?.Invoke();
			DidInteractWithSlider = true;
			_analyticsService.LogDragBegin(new Vector2(UnityEngine.Input.mousePosition.x,UnityEngine.Input.mousePosition.y), "slider", AllowInputs);
			_dragging = true;
			DraggedInstance = gameObject;
			_startPosition = transform.position;
			// Depth used to project the pointer onto the slider's plane; for example, slider at z
			// 0 and camera at z -10 gives 10.
			_zDistanceToCamera = Mathf.Abs(_startPosition.z - GameCamera.transform.position.z);
			StopSliderAttract(true);
			// When the bench is full the light is turned on; resetting the trigger first clears
			// any pending one.
			if (_gameWorldController.PracticeGameplayController.IsBenchFull())
			{
				Debug.Log("Lights should be on");
				SliderAnimator.ResetTrigger("LightOn");
				SliderAnimator.SetTrigger("LightOn");
				_gameWorldController.PracticeGameplayController.ToggleReadOutLoudIcon(true);
				
			}
			_offsetToMouse = _startPosition - GameCamera.ScreenToWorldPoint(new Vector3(
				                 UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y,
				                 _zDistanceToCamera));
		}

		public void OnDrag(PointerEventData eventData)
		{

			if (_dragging && _allowInputs)
			{
				// While an answer is forced, the inactivity timer is not restarted and the General
				// audio layer keeps playing.
				if (!_gameWorldController.ForceCorrectAnswer)
				{
					_inactivityService.RestartTimer();
					_gameAudioService.StopAllInLayer("General");
				}

				_gameWorldController.HelpingHand.Hide();
				var detectedPosition = GameCamera.ScreenToWorldPoint(
					new Vector3(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y,
						_zDistanceToCamera));
				transform.position = new Vector3(detectedPosition.x, GoodStartingPosition.y, GoodStartingPosition.z);
				// Plays once per round; ResetForNewRound clears the flag.
				if (!_sentencePlayed)
				{
					PlayChoralSentence.Invoke();
					_sentencePlayed = true;
				}
				
				// Clamp to the range; for example with _minX 0 and _maxX 5, a pointer at x 6.2
				// puts the handle at 5 and sets ReachedEnd.
				if (transform.position.x > _maxX)
				{
					ReachedEnd = true;
					transform.position = new Vector3(_maxX, GoodStartingPosition.y, GoodStartingPosition.z);
					return;
				}
				if (transform.position.x < _minX)
				{
					transform.position = new Vector3(_minX, GoodStartingPosition.y, GoodStartingPosition.z);
				}
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (AllowInputs && _dragging)
			{
				_analyticsService.LogDragEnd(new Vector2(UnityEngine.Input.mousePosition.x,UnityEngine.Input.mousePosition.y) ,"slider");
				// Input stays locked until ResetForNewRound finishes the return slide.
				AllowInputs = false;
				Debug.Log("Ended?");
				_gameWorldController.SliderScript.SliderAnimator.SetTrigger("LightOff");
				_coroutineService.Run(ResetForNewRound());
				DraggedInstance = null;
				_offsetToMouse = Vector3.zero;
				if(ReachedEnd)
				{
					_gameWorldController.PracticeGameplayController.ToggleReadOutLoudIcon(false);
				}
			}
		}
		
		
		public void SetupServices(IInactivityService inactivityService, IGameAudioService audioService,
			GameWorldController worldController, IGameCoroutineService coroutineService,
			ILearningAnalyticsService analyticsService)
		{
			_inactivityService = inactivityService;
			_gameAudioService = audioService;
			_gameWorldController = worldController;
			_coroutineService = coroutineService;
			_analyticsService = analyticsService;
		}

		/// <summary>
		/// Moves x toward _minX by deltaTime times 0.12 each frame; from 0.5 units away this takes
		/// about 4.2 seconds. The loop ends because MoveTowards returns exactly the target once
		/// within one step.
		/// </summary>
		public IEnumerator<float> ResetForNewRound()
		{
			_sentencePlayed = false;
			_dragging = false;
			var tempXPosition = transform.position.x;

			while (tempXPosition != _minX)
			{
				tempXPosition = Mathf.MoveTowards(tempXPosition, _minX, Time.deltaTime * 0.12f);
				transform.position = new Vector3(tempXPosition, GoodStartingPosition.y, GoodStartingPosition.z);
				yield return 0;
			}
			if (_gameWorldController.ForceCorrectAnswer)
			{
				AllowInputs = false;
			}
			else
			{
				AllowInputs = true;
			}
			
			// The attract animation resumes only if the end was not reached, the bench is full and
			// no answer is forced.
			if(!ReachedEnd && _gameWorldController.PracticeGameplayController.IsBenchFull() && !_gameWorldController.ForceCorrectAnswer)
			{
				PlaySliderAttract();
			}
		}

		/// <summary>
		/// Snaps to the start without touching the round flags.
		/// </summary>
		public void SetSliderPosition()
		{
			transform.position = new Vector3(_minX, GoodStartingPosition.y, GoodStartingPosition.z);
		}
		/// <summary>
		/// Clears all five triggers first so only PosAttract and LightPulse are pending.
		/// </summary>
		public void PlaySliderAttract()
		{
			_gameWorldController.SliderScript.SliderAnimator.ResetTrigger("PosAttract");
			_gameWorldController.SliderScript.SliderAnimator.ResetTrigger("PosDefault");
			_gameWorldController.SliderScript.SliderAnimator.ResetTrigger("LightPulse");
			_gameWorldController.SliderScript.SliderAnimator.ResetTrigger("LightOff");
			_gameWorldController.SliderScript.SliderAnimator.ResetTrigger("LightOn");
			_gameWorldController.SliderScript.SliderAnimator.SetTrigger("PosAttract");
			_gameWorldController.SliderScript.SliderAnimator.SetTrigger("LightPulse");
		}

		/// <summary>
		/// With stopLight false, LightOn goes to this object's own animator, while the other
		/// triggers go to the animator of GameWorldController.SliderScript.
		/// </summary>
		public void StopSliderAttract(bool stopLight = true)
		{
			_gameWorldController.SliderScript.SliderAnimator.ResetTrigger("PosAttract");
			_gameWorldController.SliderScript.SliderAnimator.ResetTrigger("PosDefault");
			_gameWorldController.SliderScript.SliderAnimator.ResetTrigger("LightPulse");
			_gameWorldController.SliderScript.SliderAnimator.ResetTrigger("LightOff");
			_gameWorldController.SliderScript.SliderAnimator.ResetTrigger("LightOn");
			_gameWorldController.SliderScript.SliderAnimator.SetTrigger("PosDefault");
			if(stopLight)
				_gameWorldController.SliderScript.SliderAnimator.SetTrigger("LightOff");
			else
				SliderAnimator.SetTrigger("LightOn");
		}
	}
}

/*
 * Drives the birdhouse's interactive pieces: a pendulum, a submit button, the ground and a
 * horizontal slider, plus the chickadee and Elkonin box it creates during setup. SetupHouse must
 * run first; it stores the content payload, then one promise step after another spawns the
 * chickadee, creates the Elkonin box controller and wires the input handlers. Input objects are
 * enabled once and the handlers gate behaviour on local flags and the slider state, so presses
 * made while something is disabled still reach analytics. Other code plugs in behaviour through
 * the Setup...Callback methods and switches interactivity as a round progresses, while pointer
 * handlers pause and resume the inactivity timer.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Audio;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Chickadee;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameWorld;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Inactivity;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse
{
    internal class BirdHouseController : Controller<IBirdHouseView>, IBirdHouseController
	{
		[Inject] private IContentLoadingService _contentLoadingService;

		// Mastery MVC-related
		[Inject] private IUnityMvcRequestFactory _unityMvcRequestFactory;
		[Inject] private IMvcFactory _mvcFactory;

		[Inject] private IClickableFactory _clickableFactory;
		[Inject] private IDraggableFactory _draggableFactory;

		[Inject] private IWordBirdLearningAnalyticsReporter _learningAnalyticsReporter;
		
		[Inject] private IWordBirdWorldController _worldController;

		[Inject] private IWordBirdAudioManager _audioManager;

		[Inject] private IWordBirdInactivityService _inactivityService;

		[Inject] private IWordBirdRoundManager _roundManager;

		[Inject] private IElkoninBoxController _elkoninBoxController;

		/// <summary>
		/// Set by SetupHouse before the setup steps run; SetupChickadee reads it to load the
		/// prefab.
		/// </summary>
		private IContentSetPayload _contentSetPayload;

		private IDraggableController _pendulumDraggable;
		private IClickableController _submitClickable;
		private IClickableController _groundClickable;
		private IDraggableController _sliderDraggable;

		private Action _pendulumAction;
		private Action _submitAction;
		private Action<float> _sliderDragResponseAction;
		private Action _sliderDragEndAction;
		private Action _sliderClickAction;

		/// <summary>
		/// Gates pendulum animation, sound and callback; the draggable itself stays enabled so taps
		/// are still reported.
		/// </summary>
		private bool _pendulumEnabled;
		private bool _submitEnabled;
		/// <summary>
		/// Defaults to NoInteraction, the enum's first member, until SetSliderInteractivityState is
		/// called.
		/// </summary>
		private BirdhouseSliderInteractivityState _sliderInteractivityState;

		/// <summary>
		/// Start position and click flag let PointerUp tell a tap (little movement, no drag begun)
		/// from a drag.
		/// </summary>
		private Vector2 _pendulumTouchStartPos;
		private bool _pendulumIsClick;

		private Vector2 _sliderTouchStartPos;
		private bool _sliderIsClick;

		/// <summary>
		/// Return-to-left tween, kept so a new press or a reset can stop it before the slider is
		/// moved again.
		/// </summary>
		private Tweener _sliderTweener;
		/// <summary>
		/// Delayed call that hides the morph VFX, kept so a replay can cancel the earlier one.
		/// </summary>
		private Tween _morphVfxTween;
		
		//Public Methods --------------------------------------------------------------------------------------------
		public IPromise SetupHouse(IContentSetPayload contentSetPayload)
		{
			// Stored first because SetupChickadee, run later in the sequence, loads its prefab
			// from this payload.
			_contentSetPayload = contentSetPayload;

			// Run promise statements in order
			List<Func<IPromise>> promises = new List<Func<IPromise>>
			{
				SetupChickadee,
				SetupElkoninBox,
				SetupHouseInteractables,
			};

			return PromiseUtilities.Sequence(promises);
		}

		private IPromise SetupChickadee()
		{
			// Load and init chickadee prefab
			List<IPromise> promises = new List<IPromise>
			{
				_contentLoadingService.LoadContentItem<GameObject>(_contentSetPayload, "ChickadeePrefab")
					.Then(chickadee =>
					{
						// Spawn chickadee
						GameObject chickadeeObject = GameObject.Instantiate(chickadee, View.ChickadeeSpawnLocation);
						// Zeroing local position and rotation puts the chickadee exactly at the
						// spawn anchor whatever offsets the prefab carries.
						chickadeeObject.transform.localPosition = Vector3.zero;
						chickadeeObject.transform.localRotation = Quaternion.identity;

						// Initialize chickadee
						IMvcRequest request = _unityMvcRequestFactory.Create().WithRootGameObject(chickadeeObject);
						// The created chickadee controller is not kept here; calling
						// SetupChickadee on it makes the bird tappable.
						_mvcFactory.Create<IChickadeeController, IChickadeeView>(request).SetupChickadee();
					})
			};

			// Resolves once the single load-and-spawn step has finished.
			return PromiseUtilities.All(promises);
		}

		private IPromise SetupElkoninBox()
		{
			// Init the elkonin box controller/view
			IMvcRequest request = _unityMvcRequestFactory.Create().WithRootGameObject(View.ElkoninBoxParent);
			// The returned controller is discarded; tray position work later goes through the
			// injected _elkoninBoxController.
			_ = _mvcFactory.Create<IElkoninBoxController, IElkoninBoxView>(request);
			
			return Promise.Resolved();
		}

		public void ToggleAllInteractivity(bool active)
		{
			TogglePendulumInteractivity(active);
			ToggleSubmitButtonInteractivity(active);
			// Enabling leaves the slider state as it was; only disabling forces NoInteraction, so
			// the slider has to be re-enabled through SetSliderInteractivityState.
			if (!active)
			{
				SetSliderInteractivityState(BirdhouseSliderInteractivityState.NoInteraction);	
			}
		}

		public void TogglePendulumInteractivity(bool active)
		{
			_pendulumEnabled = active;
		}
		
		private IPromise SetupHouseInteractables()
		{
			// Clickable pendulum
			_pendulumDraggable = _draggableFactory.CreateDefault(View.PendulumObject);
			_pendulumDraggable.Dragged += OnPendulumDragged;
			_pendulumDraggable.IsEnabled = true;

			// Clickable submit button
			_submitClickable = _clickableFactory.CreateDefault(View.SubmitButtonColliderObject);
			_submitClickable.ButtonClicked += OnSubmitButtonClicked;
			_submitClickable.IsEnabled = true;

			// Clickable ground
			_groundClickable = _clickableFactory.CreateDefault(View.GroundObject);
			_groundClickable.ButtonClicked += OnGroundClicked;
			_groundClickable.IsEnabled = true;

			// Slider
			_sliderDraggable = _draggableFactory.CreateDefault(View.SliderAnimator.gameObject);
			_sliderDraggable.Dragged += OnSliderDragged;
			_sliderDraggable.IsEnabled = true;

			return Promise.Resolved();
		}

		public void SetupPendulumCallback(Action action)
		{
			_pendulumAction = action;
		}
		
		private void OnPendulumDragged(object sender, DraggableEventArgs args)
		{
			// Get the current round, as some of the pendulum's functionality is dependent on it
			IWordBirdRound currentRound = _roundManager.GetCurrentRound();
			
			switch (args.DragType)
			{
				case DraggableEventArgs.EventType.PointerDown:
					_pendulumIsClick = true;
					_pendulumTouchStartPos = args.DragPosition;
					
					// Before responding, interrupt inactivity if needed, and pause the timer
					if (currentRound != null && _pendulumEnabled)
					{
						// Interrupt inactivity sequence on this round if active
						currentRound.InterruptInactivity();
						
						// Pause the inactivity timer by tapping the pendulum
						_inactivityService.PauseTimer(true);
					}
					
					break;

				case DraggableEventArgs.EventType.PointerUp:
					// If needed, unpause the inactivity timer when the pendulum is let go
					if (currentRound != null && _pendulumEnabled)
					{
						// Same round-and-enabled check as on PointerDown, releasing the pause
						// taken there.
						_inactivityService.PauseTimer(false);
					}
					
					// A release counts as a tap only if the pointer moved under 10 units and no
					// drag began; e.g. down at (100,100) and up at (106,107) is about 9.2 away and
					// taps, while (106,108) is exactly 10 and does not.
					if (Mathf.Abs(Vector2.Distance(args.DragPosition, _pendulumTouchStartPos)) < 10.0f && _pendulumIsClick)
					{
						_learningAnalyticsReporter.Tap(_pendulumTouchStartPos, "pendulum", _pendulumEnabled);
						OnPendulumInteraction();
					}
					_pendulumIsClick = false;
					break;

				case DraggableEventArgs.EventType.DragBegin:
					// Clearing the click flag keeps the later PointerUp from also counting as a
					// tap, so a drag triggers the interaction once, here, rather than on release.
					_pendulumIsClick = false;
					_learningAnalyticsReporter.DragBegin(args.DragPosition, "pendulum", "",
						_pendulumEnabled);
					OnPendulumInteraction();
					break;
				
				case DraggableEventArgs.EventType.DragEnd:
					_learningAnalyticsReporter.DragEnd(args.DragPosition, "pendulum", "", "ground");
					break;
			}
		}

		private void OnPendulumInteraction()
		{
			// Both the tap and drag paths end here, so this flag is the one place pendulum
			// responses are gated.
			if (!_pendulumEnabled)
			{
				return;
			}
			
			View.BirdHouseAnimator.SetTrigger(WordBirdAnimationData.BirdHouseAnimationTriggers.Pen_Up.ToString());
			_audioManager.Play(SoundEffects.PendulumTickTocks);

			_pendulumAction?.Invoke();
		}

		public void ToggleSubmitButtonInteractivity(bool active)
		{
			// Visuals change only on a real transition; repeating the current value just stores
			// the flag again. Since the flag starts false, a first call with false changes nothing
			// on screen.
			if (_submitEnabled && !active)
			{
				View.BirdHouseAnimator.SetBool(WordBirdAnimationData.BirdHouseAnimationBools.ButtonEnabled.ToString(), false);
				View.SubmitButtonOnObject.SetActive(false);
				View.SubmitButtonOffObject.SetActive(true);
				View.SubmitButtonOffGeo.material.SetFloat("_BlendAmount", 1f);
				View.SubmitButtonOnGeo.material.SetFloat("_BlendAmount", 1f);
				View.SubmitButtonOnGlowEffect.transform.gameObject.SetActive(false);
			}

			else if (!_submitEnabled && active)
			{
                View.BirdHouseAnimator.SetBool(WordBirdAnimationData.BirdHouseAnimationBools.ButtonEnabled.ToString(), true);
                View.SubmitButtonOnObject.SetActive(true);
                View.SubmitButtonOffObject.SetActive(false);
                View.SubmitButtonOffGeo.material.SetFloat("_BlendAmount", 0f);
                View.SubmitButtonOnGeo.material.SetFloat("_BlendAmount", 0f);
                View.SubmitButtonOnGlowEffect.transform.gameObject.SetActive(true);
			}

			_submitEnabled = active;
		}

		public void SetupSubmitButtonCallback(Action action)
		{
			_submitAction = action;
		}

		public bool IsSubmitButtonActive()
		{
			return _submitEnabled;
		}
		
		private void OnSubmitButtonClicked(object sender, ClickableEventArgs args)
		{
			// Logged before the gate, so presses while disabled are still recorded with enabled
			// set to false.
			_learningAnalyticsReporter.Tap(args.PointerEventData.position, "done_button", _submitEnabled);
			
			// Without a registered callback nothing happens, not even the press sound.
			if (!_submitEnabled || _submitAction == null)
			{
				return;
			}

			_audioManager.Play(SoundEffects.SubmitButtonPress);

			_submitAction.Invoke();
		}

		private void OnGroundClicked(object sender, ClickableEventArgs args)
		{
			// The ground has no gameplay response, so its taps are always logged as not enabled.
			_learningAnalyticsReporter.Tap(args.PointerEventData.position, "ground", false);
		}

		public void SetSliderInteractivityState(BirdhouseSliderInteractivityState state)
		{
			_sliderInteractivityState = state;

			// Glow is on for the two states that respond to the player, DraggableWithResponse and
			// Clickable, and off otherwise.
			switch (state)
			{
				case BirdhouseSliderInteractivityState.NoInteraction:
					ToggleSliderGlow(false);
					break;

				case BirdhouseSliderInteractivityState.DraggableWithResponse:
					ToggleSliderGlow(true);
					break;

				case BirdhouseSliderInteractivityState.DraggableWithoutResponse:
					ToggleSliderGlow(false);
					break;

				case BirdhouseSliderInteractivityState.Clickable:
					ToggleSliderGlow(true);
					break;
			}
		}

		public void ToggleSliderGlow(bool active)
		{
			Animator anim = View.SliderAnimator;

			if (active)
			{
				anim.SetTrigger(WordBirdAnimationData.BirdHouseSliderAnimationTriggers.LightAttract.ToString());
				anim.SetTrigger(WordBirdAnimationData.BirdHouseSliderAnimationTriggers.PosAttract.ToString());
			}
			else
			{
				anim.SetTrigger(WordBirdAnimationData.BirdHouseSliderAnimationTriggers.LightOff.ToString());
				anim.SetTrigger(WordBirdAnimationData.BirdHouseSliderAnimationTriggers.PosDefault.ToString());
			}
		}

		public void SetupSliderDragCallbacks(Action<float> dragAction, Action dragEndAction)
		{
			_sliderDragResponseAction = dragAction;
			_sliderDragEndAction = dragEndAction;
		}

		public void SetupSliderClickCallback(Action clickAction)
		{
			_sliderClickAction = clickAction;
		}

		public void ResetSliderPosition()
		{
			// Kill slider move when initializing it
			_sliderTweener?.Kill(false);
			
			Transform sliderTransform = View.SliderAnimator.transform;
			Vector3 currPos = sliderTransform.position;
			// Only x changes, to the left extreme; y and z keep their current values.
			Vector3 endPos = new Vector3(View.SliderLeftExtremePos.position.x, currPos.y, currPos.z);
			// Stored so a PointerDown on the slider or another reset can kill it.
			_sliderTweener = sliderTransform.DOMove(endPos, WordBirdConstants.SliderReturnDuration);
		}

		public void PlayTileMorphVfx()
		{
			// Kill off doomed vfx
			if (_morphVfxTween != null)
			{
				// Without this, an earlier delayed call could hide the replayed effect before it
				// finishes.
				_morphVfxTween.Kill(false);
				_morphVfxTween = null;
			}

			// Play new vfx
			ParticleSystem morphVfx = View.TileMorphVfx;
			morphVfx.transform.gameObject.SetActive(true);
			morphVfx.Play();

			// Hides the object after one main duration of the particle system; e.g. a 1.5 s
			// duration hides it 1.5 s after Play.
			_morphVfxTween = DOVirtual.DelayedCall(morphVfx.main.duration,() => morphVfx.transform.gameObject.SetActive(false));
		}

		public void SetupIsolationTrayTileEntryPositions()
		{
			// Each list needs at least as many entries as the tray x positions returned, since
			// both are indexed by i.
			List<Transform> draggableStartTransforms = View.DraggableIsolationTrayTileEntryStartTransforms();
			List<Transform> draggableMiddleTransforms = View.DraggableIsolationTrayTileEntryMiddleTransforms();
			List<Transform> draggableEndTransforms = View.DraggableIsolationTrayTileEntryEndTransforms();
			// The tracker converts tray-local x values into world x: it is moved locally, then its
			// world position is read.
			Transform positionTracker = View.IsolationTrayTileEntryPositionTracker;

			// Set the x positions such that the isolation tray tiles entry positions align properly when tiles are at standard position
			List<float> xPositions = _elkoninBoxController.CalculateTileTrayXPositions(0f);
			// Start transforms align with tiles at zero spacing, while the second loop aligns
			// middle and end drop points with tiles at the tray's default spacing.
			for (int i = 0; i < xPositions.Count; i++)
			{
				// Set position of tracker
				positionTracker.localPosition = new Vector3(xPositions[i], 0f, 0f);
				
				// Use world position, since parent rotation offsets it
				Vector3 startPos = draggableStartTransforms[i].position;
				// Only world x is changed; y and z of each entry point stay where they were.
				draggableStartTransforms[i].position = new Vector3(positionTracker.position.x, startPos.y, startPos.z);
			}

			// Same as above, but provide the default tile spacing to find out where THOSE tiles would be, and set middle/end drop positions to align with those instead
			List<float> xPositionsWithSpacing = _elkoninBoxController.CalculateTileTrayXPositions(_elkoninBoxController.GetTraySpacing);
			for (int i = 0; i < xPositionsWithSpacing.Count; i++)
			{
				// Set position of tracker
				positionTracker.localPosition = new Vector3(xPositionsWithSpacing[i], 0f, 0f);
				
				// Use world position, since parent rotation offsets it
				Vector3 middlePos = draggableMiddleTransforms[i].position;
				draggableMiddleTransforms[i].position = new Vector3(positionTracker.position.x, middlePos.y, middlePos.z);
				
				Vector3 endPos = draggableEndTransforms[i].position;
				draggableEndTransforms[i].position = new Vector3(positionTracker.position.x, endPos.y, endPos.z);
			}
		}

		public void Dispose()
		{
			// Destroys the whole view hierarchy; Unity carries out the destruction after the
			// current update loop.
			UnityEngine.Object.Destroy(View.RootObject);
		}
		
		
		//Private Methods -------------------------------------------------------------------------------------------
		private void OnSliderDragged(object sender, DraggableEventArgs args)
		{
			// Get the current round, as some of the slider's functionality is dependent on it
			IWordBirdRound currentRound = _roundManager.GetCurrentRound();
			
			switch (args.DragType)
			{
				case DraggableEventArgs.EventType.PointerDown:
					_sliderIsClick = true;

					_sliderTouchStartPos = args.DragPosition;
					
					// Kill the tweener so the slider position stops being controlled, and let the user drag it
					if (_sliderTweener != null)
					{
						// Stopping the return tween hands the slider to the finger; otherwise the
						// tween would keep pulling it left during the drag.
						_sliderTweener.Kill(false);
						_sliderTweener = null;
					}
					
					// Before responding to the start of dragging, interrupt inactivity if needed, and pause the timer
					switch (_sliderInteractivityState)
					{
						// Only the responding draggable state pauses the timer; PointerUp resumes
						// it under the same state check.
						case BirdhouseSliderInteractivityState.DraggableWithResponse:
							if (currentRound != null)
							{
								// Interrupt inactivity sequence on this round if active
								currentRound.InterruptInactivity();
								
								// Pause timer, as slider is draggable and reacts to touch
								_inactivityService.PauseTimer(true);
							}
							break;
						
						case BirdhouseSliderInteractivityState.Clickable:
							if (currentRound != null)
							{
								// Interrupt inactivity sequence on this round if active
								currentRound.InterruptInactivity();
								
								// Clickable mode fires the click action on press, not on release,
								// and only while a round exists.
								_sliderClickAction?.Invoke();
							}
							break;
					}
					
					break;
				
				
				case DraggableEventArgs.EventType.PointerUp:
					// If needed, unpause the inactivity timer when the slider is let go
					if (currentRound != null && _sliderInteractivityState == BirdhouseSliderInteractivityState.DraggableWithResponse)
					{
						_inactivityService.PauseTimer(false);
					}
					
					// Same tap test as the pendulum: under 10 units of movement and no drag begun;
					// the tap is logged as enabled in the two responsive states.
					if (Mathf.Abs(Vector2.Distance(args.DragPosition, _sliderTouchStartPos)) < 10.0f && _sliderIsClick)
					{
						_learningAnalyticsReporter.Tap(_sliderTouchStartPos, "slider",
							_sliderInteractivityState == BirdhouseSliderInteractivityState.DraggableWithResponse || _sliderInteractivityState == BirdhouseSliderInteractivityState.Clickable);
					}
					
					_sliderIsClick = false;
					break;
				
				
				case DraggableEventArgs.EventType.DragBegin:
					_sliderIsClick = false;
					_learningAnalyticsReporter.DragBegin(args.PointerEventData.position, "slider", "",
						_sliderInteractivityState == BirdhouseSliderInteractivityState.DraggableWithResponse);
					break;
				
				
				case DraggableEventArgs.EventType.DragContinue:
					// Only draggable states move the slider; NoInteraction and Clickable ignore
					// drag motion.
					if (_sliderInteractivityState == BirdhouseSliderInteractivityState.DraggableWithResponse ||
					    _sliderInteractivityState == BirdhouseSliderInteractivityState.DraggableWithoutResponse)
					{
						CalculateSliderFreeDrag(args);
					}
					break;
				
				case DraggableEventArgs.EventType.DragEnd:
					_learningAnalyticsReporter.DragEnd(args.PointerEventData.position, "slider", "", "ground");

					// Runs in every state; OnSliderDragEnd checks the state itself before acting.
					OnSliderDragEnd();
					break;
			}
		}

		private void CalculateSliderFreeDrag(DraggableEventArgs args)
		{
			Transform sliderTransform = View.SliderAnimator.transform;
			Vector3 currPos = sliderTransform.position;
			
			// Get world position of the drag position.
			Plane eventPlane = new Plane(Vector3.forward, currPos);
			Vector3 nextPos = currPos;
			KeyValuePair<bool, Vector3> toScreenProjection =
				_worldController.View.WorldCamera.GetScreenPointProjectionOnPlane(args.DragPosition, eventPlane);
			// If the projection fails the slider keeps its current x.
			if (toScreenProjection.Key)
			{
				nextPos = toScreenProjection.Value;
			}
			
			// Set new x position based on its screen position.
			float minX = View.SliderLeftExtremePos.position.x;
			float maxX = View.SliderRightExtremePos.position.x;
			// Clamped to the two extreme markers; e.g. with extremes at -2 and 2, a projected x of
			// 3.1 becomes 2.
			float xPos = Mathf.Clamp(nextPos.x, minX, maxX);
			sliderTransform.position = new Vector3(xPos, currPos.y, currPos.z);

			// Invoke slider drag response.
			if (_sliderInteractivityState == BirdhouseSliderInteractivityState.DraggableWithResponse)
			{
				// Receives the clamped world x, not a fraction of the travel.
				_sliderDragResponseAction?.Invoke(xPos);
			}
		}

		private void OnSliderDragEnd()
		{
			Transform sliderTransform = View.SliderAnimator.transform;
			Vector3 currPos = sliderTransform.position;

			// Get slider's distance as percentage (0 = start, 1 = end)
			float minX = View.SliderLeftExtremePos.position.x;
			float maxX = View.SliderRightExtremePos.position.x;
			float maxDistance = maxX - minX;
			float currDistance = currPos.x - minX;

			// Threshold in % (> 0.9 meets submit condition)
			float submitThreshold = 0.9f;

			// Handle slider responses
			if (_sliderInteractivityState == BirdhouseSliderInteractivityState.DraggableWithResponse)
			{
				// Strictly greater than 90% of the travel; e.g. extremes -2 and 2 give travel 4
				// and threshold 3.6, so x = 1.7 (distance 3.7) submits but x = 1.6 (distance 3.6)
				// does not.
				if (currDistance > maxDistance * submitThreshold)
				{
					// Crossing the threshold enables submit, hides read-aloud and dims the slider;
					// a current round must exist, since the call below uses it without a null
					// check.
					ToggleSubmitButtonInteractivity(true);
					_worldController.ToggleReadAloudUi(false);
					ToggleSliderGlow(false);
					
					// Move into waiting state for inactivity (needs to happen after round is submittable)
					_roundManager.GetCurrentRound().CheckAndSetInactivityState();
				}

                // Called after any submit enabling, whether or not the threshold was met.
                _sliderDragEndAction?.Invoke();
			}

			// Reset slider position
			if (_sliderInteractivityState == BirdhouseSliderInteractivityState.DraggableWithoutResponse ||
			    _sliderInteractivityState == BirdhouseSliderInteractivityState.DraggableWithResponse)
			{
				// Both draggable states glide back to the left extreme, even after submit was
				// enabled; the tween is stored so the next press can stop it.
				Vector3 endPos = new Vector3(View.SliderLeftExtremePos.position.x, currPos.y, currPos.z);
				_sliderTweener = sliderTransform.DOMove(endPos, WordBirdConstants.SliderReturnDuration);
			}
		}
	}
}

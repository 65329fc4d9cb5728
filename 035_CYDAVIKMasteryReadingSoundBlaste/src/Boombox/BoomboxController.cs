/*
 * Controls the boombox: it keeps seven blurt slots (0 to 2 along the bottom, 3 to 5 on the shelf,
 * 6 in the cubby), moves blurts into and out of them with DOTween, and decides when the done
 * button may be enabled. Slot state lives in the parallel arrays BlurtInSlot and SlotOccupied plus
 * each blurt's own SlotOccupied and HomeSlot; SetSlotTaken, ReleaseSlot and their NoUpdate
 * variants update both sides together, while FreeUpSlotsAndBlurts clears only the controller's
 * arrays. SetTransform must run before SetupBlurtSlots, and both before any slot method, since
 * they read myTransform and the slot arrays. OnReady wraps view objects in clickables and a
 * draggable whose events are re-raised with this controller as sender, and dome and intro blurt
 * setup, sounds, lights and animator pausing go through the view, audio and coroutine services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.SoundBlaster.Blurts;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld;
using CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay.Actions;
using CYDAVIK.Mastery.Reading.SoundBlaster.PlayerData;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using DG.Tweening;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Boombox
{
	internal class BoomboxController : Controller<IBoomboxModel, IBoomboxView>, IBoomboxController
	{
		/// <summary>
		/// Dome blurts indexed by dome position after OrderBlurts; each BlurtGroups row holds three
		/// indices into this array.
		/// </summary>
		private IBlurtController[] DomeBlurts;
		/// <summary>
		/// Filled by SetupIntroBlurts and set back to null by DisableIntroBlurts.
		/// </summary>
		private IBlurtController[] IntroBlurts;

		[Inject] private IClickableFactory _clickableFactory;
		[Inject] private IDraggableFactory _draggableFactory;
		[Inject] private IShadowFactory _shadowFactory;
		[Inject] private IGameCoroutineService _gameCoroutineService;
		
		private IClickableController _buttonClickable;
		private IClickableController _leverClickable;
		private IClickableController _shelfClickable;
		private IClickableController _cubbyClickable;

		private IClickableController _slot1Clickable;
		private IClickableController _slot2Clickable;
		private IClickableController _slot3Clickable;
		private IDraggableController _leverDraggable;

		/// <summary>
		/// Sound key last chosen by Playspeakers; the next call stops it before picking a new one.
		/// </summary>
		private string _currentKey;

		[Inject]
		protected IPlayerDataService PlayerDataService { get; private set; }
		
		[Inject]
		protected IGameAudioService GameAudioService { get; private set; }
		
		[Inject]
		protected ILearningAnalyticsService LearningAnalyticsService { get; private set; }

		// ===============================================
		#region FIELDS
		public IBlurtController[] BlurtInSlot { get; private set; }
		/// <summary>
		/// Parallel to BlurtInSlot: true while a slot holds a blurt, and counted by
		/// UpdateDoneButton.
		/// </summary>
		public bool[] SlotOccupied { get; private set; }
		public Transform[] BlurtSlots { get; private set; }
		public IGameWorldController WorldController { get; set; }
		public Transform myTransform { get; private set; }
		public Transform LeverTransform { get; private set; }
		public GameObject SubmitButtonGameObject => View.SubmitButtonGo;
		#endregion

		// ===============================================
		#region  PUBLIC METHODS
		public Transform HelpingHandCheckMarkDummy => View.HelpingHandCheckMarkDummy;
		public Transform HelpingHandLeverDummy => View.HelpingHandLeverDummy;

		/// <summary>
		/// Called by UpdateDoneButton with the inverse of the new enabled state: false when the
		/// button turns on, true when it turns off.
		/// </summary>
		public DoneButtonUpdateFunctionToCall DoneButtonActiveFunction { get; set; }
		/// <summary>
		/// Logical state; it can differ from View.IsButtonEnabled when SetButtonEnabled is called
		/// with alsoUpdateButtonView false.
		/// </summary>
		public bool DoneButtonEnabled { get; private set; }

		/// <summary>
		/// Slot 6 is the cubby slot, filled by SetupDefaultBlurts from the fourth blurt it
		/// receives.
		/// </summary>
		public IBlurtController GetCubbyBlurt()
		{
			return BlurtInSlot[6];
		}
		
		public void EnableDomeLights()
		{
			View.EnableDomeLights();
		}
		
		public void DisableDomeLights()
		{
			View.DisableDomeLights();
		}

		/// <summary>
		/// Returns the three dome blurts of the group GetCurrentSet picks, in the order that
		/// BlurtGroups row lists them.
		/// </summary>
		public IBlurtController[] GrabNewDomeBlurts()
		{
			var domeBlurtIndex = BlurtGroups[GetCurrentSet()];
			return new[] {DomeBlurts[domeBlurtIndex[0]], DomeBlurts[domeBlurtIndex[1]], DomeBlurts[domeBlurtIndex[2]]};
		}

		public int CurrentCubbyIndex
		{
			get { return GetCurrentSet(); }
		}

		public void SetBlurtSleep(IBlurtController blurt, bool toSleep)
		{
			// Checks the view object as well, so blurts without a game object are skipped rather
			// than animated.
			if (blurt != null && blurt.View.GameObject != null)
			{
				blurt.SetAnimatorBool(View.SleepFlag, toSleep);
			}
		}

		/// <summary>
		/// Unlike SetDomeBlurtsToIdle, this also turns the dome lights off after the sleep flag is
		/// set.
		/// </summary>
		public void SetDomeBlurtsToSleep()
		{
			foreach (var blurt in DomeBlurts)
			{
				if (blurt != null && blurt.View.GameObject != null)
				{
					blurt.SetAnimatorBool(View.SleepFlag, true);
				}
			}

			DisableDomeLights();
		}

		public void SetDomeBlurtsToIdle()
		{
			foreach (var blurt in DomeBlurts)
			{
				if (blurt != null && blurt.View.GameObject != null)
				{
					blurt.SetAnimatorBool(View.SleepFlag, false);
				}
			}
		}

		/// <summary>
		/// Needs SetupIntroBlurts first; each intro blurt is placed 0.004 units above the rest
		/// location, activated, given its own index as a float and sent the intro trigger.
		/// </summary>
		public void StartIntroBlurts()
		{
			for (var i = 0; i < IntroBlurts.Length; i++)
			{
				IntroBlurts[i].Transform.position =
					WorldController.BoomboxRestLocation.position + Vector3.up * 0.004f;
				IntroBlurts[i].SetActive(true);
				IntroBlurts[i].SetTempFloat(i);
				IntroBlurts[i].SetAnimatorTrigger(View.IntroTrigger);
			}
		}

		public IEnumerator<float> DisableIntroBlurts()
		{
			// Waits five seconds after being run, then destroys the intro blurts in reverse order;
			// afterward IntroBlurts is null, so StartIntroBlurts needs SetupIntroBlurts again.
			yield return _gameCoroutineService.WaitForSeconds(5.00f);
			
			for (var i = IntroBlurts.Length - 1; i >= 0; i--)
			{
				IntroBlurts[i].Destroy();
			}

			IntroBlurts = null;
		}

		/// <summary>
		/// Scans slots 0 to 6 in order and returns the first blurt whose Phoneme matches, so with
		/// duplicates the lowest slot wins; returns null with a log line when none matches.
		/// </summary>
		public IBlurtController GetBlurtByPhoneme(string phoneme)
		{
			for (var i = 0; i < BlurtSlots.Length; i++)
			{
				if (BlurtInSlot[i] != null && BlurtInSlot[i].Phoneme == phoneme)
				{
					return BlurtInSlot[i];
				}
			}

			Debug.Log("No blurt found with that phoneme");
			return null;
		}

		public void DisableBoxLight(int light)
		{
			View.DisableBoxLight(light);
		}

		public void EnableBoxLight(int light)
		{
			View.EnableBoxLight(light);
		}

		public void DisableAllBoxLights()
		{
			View.DisableAllBoxLights();
		}

		public void EnableAllBoxLights()
		{
			View.EnableAllBoxLights();
		}

		public void Shuffle()
		{
			View.Shuffle();
		}

		public void SetTransform(Transform transform)
		{
			myTransform = transform;
		}

		public void OpenMainDoor(bool isOpen)
		{
			View.OpenMainDoor(isOpen);
		}

		public void OpenTray(bool isOpen)
		{
			View.OpenTray(isOpen);
		}

		public void OpenHatch(bool toOpen)
		{
			View.OpenHatch(toOpen);
			// Only opening plays the door sound and, half a second later through
			// MoveCubbyBlurtForward, brings the cubby blurt out; closing just animates the view.
			if (toOpen)
			{
				PlaySound(WorldController.Settings.SfxKeys.DoorOpen);
				_gameCoroutineService.Run(MoveCubbyBlurtForward());
			}
		}

		private IEnumerator<float> MoveCubbyBlurtForward()
		{
			yield return _gameCoroutineService.WaitForSeconds(0.5f);

			// Requires slot 6 to hold a blurt. Parenting with worldPositionStays false and zeroing
			// the local position puts the blurt exactly on the out-of-hatch dummy.
			var cubbyBlurt = GetCubbyBlurt();
			cubbyBlurt.Transform.SetParent(View.OutOfHatchDummyTransform, false);
			cubbyBlurt.Transform.localPosition = Vector3.zero;
			cubbyBlurt.OutOfHatch();
		}

		public int GetSlotNumberByTransform(Transform slot)
		{
			return 1;
		}

		/// <summary>
		/// Returns the first filled shelf slot among 3, 4 and 5, or null when the shelf is empty.
		/// </summary>
		public IBlurtController FindBlurtOnShelf()
		{
			for (var i = 3; i < 6; i++)
			{
				if (BlurtInSlot[i] != null)
				{
					return BlurtInSlot[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Physics is turned off on each slotted blurt, and DOKill stops any running slot tween
		/// first so it cannot keep moving the blurt or reparent it later. With parent true the
		/// blurt becomes a child of its slot container at local zero; otherwise it only snaps to
		/// the slot's world position and keeps its current parent.
		/// </summary>
		public void ResetBlurtPositions(bool alsoResetTrigger = false, bool parent = false)
		{
			for (var i = 0; i < BlurtSlots.Length; i++)
			{
				if (BlurtInSlot[i] != null)
				{
					BlurtInSlot[i].IsRigidBodyEnabled = false;
					if (alsoResetTrigger)
					{
						// Make sure we start in the Idle animation frame so we don't start at the last frame of the animation.
						BlurtInSlot[i].View.PlayReset();
					}

					if (parent)
					{
						BlurtInSlot[i].Transform.DOKill();
						BlurtInSlot[i].Transform.SetParent(myTransform.GetChild(View.SlotNumToBoxString[i]), true);
						BlurtInSlot[i].Transform.localPosition = Vector3.zero;
					}
					else
					{
						BlurtInSlot[i].Transform.DOKill();
						BlurtInSlot[i].Transform.position = BlurtSlots[i].position;
					}
				}
			}
		}

		public Transform GetEmptyShelfSlotTransform(IBlurtController blurt)
		{
			// Walks shelf slots 3 to 5 only; the first free one is claimed with DoNotMove true, so
			// the caller moves the blurt into the returned container itself. Returns null when all
			// three are taken.
			for (var i = 3; i < BlurtSlots.Length - 1; i++)
			{
				if (!SlotOccupied[i])
				{
					SetSlotTaken(blurt, i, false, true);
					return myTransform.GetChild(View.SlotNumToBoxString[i]);
				}
			}

			return null;
		}

		public int FindClosestSlot(IBlurtController blurt)
		{
			// Snap radius in screen pixels is 8.5% of the camera width, e.g. 1920 px gives 163.2
			// px; a slot only wins if it is strictly closer than this and than every earlier
			// candidate.
			var shortestDistance = (WorldController.GetMainCamera.pixelWidth * 0.085f);
			var indexOfTrueShortest = -1;
			var counter = 0;

			// We watch every single slot because we need to know the real index.
			for (var i = 0; i < BlurtSlots.Length-1; i++)
			{
				if (!SlotOccupied[counter])
				{
					var blurtScreenPosition = WorldController.GetMainCamera.WorldToScreenPoint(blurt.Transform.position);
					var slotScreenPos = WorldController.GetMainCamera.WorldToScreenPoint(BlurtSlots[i].position);

					var distance = Vector3.Distance(blurtScreenPosition, slotScreenPos);

					if (distance < shortestDistance)
					{
						indexOfTrueShortest = i;
						shortestDistance = distance;
					}
				}

				counter++;
			}

			// A hit claims the slot with the default tweened move and a done-button update; the
			// blurt's previous slot is not released here.
			if (indexOfTrueShortest >= 0)
			{
				SetSlotTaken(blurt, indexOfTrueShortest);
			}

			return indexOfTrueShortest;
		}

		/// <summary>
		/// Returns the index of the slot container matching trans by reference, or -1.
		/// </summary>
		private int GetSlotNumber(Transform trans)
		{
			for (var i = 0; i < BlurtSlots.Length; i++)
			{
				if (BlurtSlots[i] == trans)
				{
					return i;
				}
			}

			return -1;
		}

		public void SetupBlurtSlots()
		{
			// Setup variables for parent containers.
			BlurtSlots = new Transform[7];
			// Requires myTransform from SetTransform. Containers are found by formatting the index
			// 0 to 6 into View.BlurtSlotPathFormat; a path that Find cannot resolve leaves a null
			// entry.
			for (var i = 0; i < BlurtSlots.Length; i++)
			{
				BlurtSlots[i] = myTransform.Find(string.Format(View.BlurtSlotPathFormat, i));
			}

			// Setup shelf slots.
			SlotOccupied = new bool[BlurtSlots.Length];
			BlurtInSlot = new IBlurtController[BlurtSlots.Length];
			for (var i = 0; i < BlurtSlots.Length; i++)
			{
				SlotOccupied[i] = false;
				BlurtInSlot[i] = null;
			}
		}

		/// <summary>
		/// Records the blurt in the slot on both sides, switches off its physics and, unless
		/// DoNotMove, moves it there instantly, along a jump path, or by per-axis tweens; every
		/// move ends in TweenCompletionParentToSlot. Rotation is reset at once, not at the end of
		/// the move. The done button is re-evaluated unless noUpdate is set or the current word is
		/// a tutorial.
		/// </summary>
		public void SetSlotTaken(IBlurtController blurt, int slotNumber, bool instantMovement = false, bool DoNotMove = false, bool jump = false, float jumpPower = 0.04f, bool noUpdate = false)
		{
			BlurtInSlot[slotNumber] = blurt;
			SlotOccupied[slotNumber] = true;
			blurt.IsRigidBodyEnabled = false;
			if (!DoNotMove)
			{
				if (!instantMovement)
				{
					if (!jump)
					{
						// Axes move at different speeds (Y 0.35 s, X 0.75 s, Z 1.25 s), so height
						// settles first and depth last; the reparent hangs on the Z tween because
						// it finishes last.
						blurt.Transform.DOKill();
						blurt.Transform.DOMoveX(BlurtSlots[slotNumber].position.x, 0.75f);
						blurt.Transform.DOMoveY(BlurtSlots[slotNumber].position.y, 0.35f);
						blurt.Transform.DOMoveZ(BlurtSlots[slotNumber].position.z, 1.25f).OnComplete(
							() => TweenCompletionParentToSlot(slotNumber, blurt)
						);
					}
					else
					{
						// Three linear waypoints over 0.75 s: 0.045 units toward -Z from the
						// current position, then 0.01 toward -Z from the slot, then onto the slot.
						var jumpPath = new Vector3[]
						{
							blurt.Transform.position + (Vector3.forward * -0.045f),
							BlurtSlots[slotNumber].position + (Vector3.forward * -0.01f),
							BlurtSlots[slotNumber].position
						};
						blurt.Transform.DOKill();
						blurt.Transform.DOPath(jumpPath, 0.75f, PathType.Linear, PathMode.Full3D, 10, Color.clear)
							.OnComplete(() => TweenCompletionParentToSlot(slotNumber, blurt));
					}
				}
				else
				{
					blurt.Transform.DOKill();
					TweenCompletionParentToSlot(slotNumber, blurt);
				}
			}

			blurt.Transform.rotation = Quaternion.identity;
			blurt.SlotOccupied = slotNumber;
			if (!noUpdate && !IsTutorial())
			{
				UpdateDoneButton();
			}
		}

		/// <summary>
		/// Reparents keeping world position, then zeroes the local position so the blurt sits
		/// exactly on the container; View.SlotNumToBoxString maps the slot number to the child
		/// index passed to GetChild.
		/// </summary>
		private void TweenCompletionParentToSlot(int slotNumber, IBlurtController blurt)
		{
			blurt.Transform.SetParent(myTransform.GetChild(View.SlotNumToBoxString[slotNumber]), true);
			blurt.Transform.localPosition = Vector3.zero;
		}

		/// <summary>
		/// Same bookkeeping as SetSlotTaken but with one 0.75 s DOMove and no jump option, and it
		/// never touches the done button, even outside tutorials.
		/// </summary>
		public void SetSlotTakenNoUpdate(IBlurtController blurt, int slotNumber, bool instantMovement = false, bool DoNotMove = false)
		{
			BlurtInSlot[slotNumber] = blurt;
			SlotOccupied[slotNumber] = true;
			blurt.IsRigidBodyEnabled = false;

			if (!DoNotMove)
			{
				if (!instantMovement)
				{
					blurt.Transform.DOKill();
					blurt.Transform.DOMove(BlurtSlots[slotNumber].position, 0.75f)
						.OnComplete(() => TweenCompletionParentToSlot(slotNumber, blurt));
				}
				else
				{
					blurt.Transform.DOKill();
					TweenCompletionParentToSlot(slotNumber, blurt);
				}
			}

			blurt.Transform.rotation = Quaternion.identity;
			blurt.SlotOccupied = slotNumber;
		}

		/// <summary>
		/// Finds the blurt's slot, clears both sides and reparents the blurt to the scene keeping
		/// its world position. The done button is re-evaluated even when the blurt held no slot
		/// and, unlike SetSlotTaken, also during tutorials.
		/// </summary>
		public void ReleaseSlot(IBlurtController blurt)
		{
			var slotNum = FindSlotOccupiedByBlurt(blurt);
			if (slotNum > -1)
			{
				BlurtInSlot[slotNum] = null;
				SlotOccupied[slotNum] = false;
				blurt.SlotOccupied = -1;
				blurt.Transform.SetParent(WorldController.SceneTransform, true);
			}

			UpdateDoneButton();
		}

		public void ReleaseSlotNoUpdate(IBlurtController blurt)
		{
			var slotNum = FindSlotOccupiedByBlurt(blurt);
			if (slotNum > -1)
			{
				BlurtInSlot[slotNum] = null;
				SlotOccupied[slotNum] = false;
				blurt.SlotOccupied = -1;
				blurt.Transform.SetParent(WorldController.SceneTransform, true);
			}
		}

		/// <summary>
		/// Enables the button when bottom slots 0 to 2 and shelf slots 3 to 5 each hold exactly the
		/// counts the round data requires; with required counts 3 and 0, three filled bottom slots
		/// and an empty shelf enable it. Each match enables again and calls
		/// DoneButtonActiveFunction again, while disabling happens only when the view button is on,
		/// so repeated mismatches do nothing.
		/// </summary>
		private void UpdateDoneButton()
		{
			// This is about filling the 3 slots at the bottom.
			var iterativeSlotsOccupied = 0;
			for (var i = 0; i < 3; i++)
			{
				if (SlotOccupied[i])
				{
					iterativeSlotsOccupied++;
				}
			}

			// This is about filling the 3 slots on the shelf.
			var shelfSlotsOccupied = 0;
			for (var i = 3; i < 6; i++)
			{
				if (SlotOccupied[i])
				{
					shelfSlotsOccupied++;
				}
			}

			if (iterativeSlotsOccupied == WorldController.Data.BlurtsNeededInBoxForCorrectAnswer &&
			    shelfSlotsOccupied == WorldController.Data.BlurtsNeededOnShelfForCorrectAnswer)
			{
				SetButtonEnabled(true);
				if (DoneButtonActiveFunction != null)
				{
					// Dev note: Pass inverse.
					DoneButtonActiveFunction(false);
				}
			}
			else
			{
				if (View.IsButtonEnabled)
				{
					SetButtonEnabled(false);
					if (DoneButtonActiveFunction != null)
					{
						DoneButtonActiveFunction(true);
					}
				}
			}
		}

		/// <summary>
		/// Tutorial words are those whose action type is no_action or tutorial_substitute;
		/// SetSlotTaken skips the done-button update for them.
		/// </summary>
		private bool IsTutorial()
		{
			return (PlayerDataService.CurrentWordActionType == GameplayActionType.no_action ||
					PlayerDataService.CurrentWordActionType == GameplayActionType.tutorial_substitute);
		}

		public void PlayBlurtPhoneme(int index, bool elongated = false)
		{
			if (BlurtInSlot[index] != null)
			{
				// The elongated sound plays only when the caller asks for it and the round data
				// lists this phoneme as elongated; otherwise the normal SoundId plays.
				var isElongated = WorldController.Data.ElongatedPhonemes.Contains(BlurtInSlot[index].Phoneme) && elongated;
				PlaySound(!isElongated
					? BlurtInSlot[index].SoundId
					: BlurtInSlot[index].ElongatedSoundId);
				BlurtInSlot[index].PlayExpression(BlurtExpression.PhonemeJump);
			}
		}

		/// <summary>
		/// Unlike the index overload, this one always plays the normal sound and ignores slots; it
		/// skips null blurts or those without a view object.
		/// </summary>
		public void PlayBlurtPhoneme(IBlurtController blurt)
		{
			if (blurt != null && blurt.View.GameObject != null)
			{
				PlaySound(blurt.SoundId);
				blurt.PlayExpression(BlurtExpression.PhonemeJump);
			}
		}

		private IPromise PlaySound(string soundToPlay)
		{
			return GameAudioService.Play(soundToPlay);
		}
		#endregion

		// ===============================================
		#region  PRIVATE METHODS
		/// <summary>
		/// Finds the slot number that the blurt is occupying.
		/// </summary>
		private int FindSlotOccupiedByBlurt(IBlurtController blurt)
		{
			// Compares by reference and returns the first match, so a null argument matches the
			// first empty slot.
			for (var i = 0; i < BlurtInSlot.Length; i++)
			{
				if (BlurtInSlot[i] == blurt)
				{
					return i;
				}
			}

			return -1;
		}
		#endregion

		#region NEW CODE SECTION ==========================================================

		// ===============================================
		#region EVENTS
		public event ClickableEventHandler ButtonClicked;
		public event ClickableEventHandler LeverClicked;
		public event ClickableEventHandler ShelfClicked;
		public event ClickableEventHandler CubbyClicked;
		public event ClickableEventHandler Slot1Clicked;
		public event ClickableEventHandler Slot2Clicked;
		public event ClickableEventHandler Slot3Clicked;
		public event DraggableEventHandler LeverDragged;
		#endregion
		
		// ===============================================
		#region ATTRIBUTES
		public readonly int[][] BlurtGroups = new[]
		{
			new[] {4, 0, 3},
			new[] {17, 13, 1},
			new[] {15, 20, 18},
			new[] {12, 6, 5},
			new[] {16, 10, 2},
			new[] {7, 11, 14},
			new[] {21, 22, 19},
			new[] {23, 8, 9}
		};

		// Pauses and resumes all the animators that are associated with this boombox.
		protected List<Animator> AnimatorsToPause = new List<Animator>();

		private List<Animator> _animatorsToResume = new List<Animator>();
		#endregion
		
		// ===============================================
		#region CONSTRUCTORS
		public BoomboxController()
		{
			// Empty handlers make every event non-null, so the forwarding callbacks can raise them
			// without a null check.
			ButtonClicked += (x, y) => { };
			LeverClicked += (x, y) => { };
			ShelfClicked += (x, y) => { };
			CubbyClicked += (x, y) => { };
			Slot1Clicked += (x, y) => { };
			Slot2Clicked += (x, y) => { };
			Slot3Clicked += (x, y) => { };
			LeverDragged += (x, y) => { };
		}
		#endregion

		// ===============================================
		#region PUBLIC METHODS
		public override void OnReady()
		{
			base.OnReady();

			// Clickables.
			_buttonClickable = _clickableFactory.CreateDefault(View.SubmitButtonGo);
			_buttonClickable.ButtonClicked += OnButtonClicked;
			
			// The lever gets both a clickable and a draggable on the same object, so clicks and
			// drags arrive through LeverClicked and LeverDragged.
			_leverClickable = _clickableFactory.CreateDefault(View.LeverGameObject);
			_leverClickable.ButtonClicked += OnLeverClicked;
			
			_leverDraggable = _draggableFactory.CreateDefault(View.LeverGameObject);
			_leverDraggable.Dragged += OnLeverDragged;
			
			_shelfClickable = _clickableFactory.CreateDefault(View.ShelfCollider);
			_shelfClickable.ButtonClicked += OnShelfClicked;
			
			_cubbyClickable = _clickableFactory.CreateDefault(View.CubbyCollider);
			_cubbyClickable.ButtonClicked += OnCubbyClicked;
			
			// Elkonin slot colliders 0, 1 and 2 map to Slot1Clicked, Slot2Clicked and
			// Slot3Clicked.
			_slot1Clickable = _clickableFactory.CreateDefault(View.ElkoninSlotColliders[0]);
			_slot1Clickable.ButtonClicked += OnSlot1Clicked;
			
			_slot2Clickable = _clickableFactory.CreateDefault(View.ElkoninSlotColliders[1]);
			_slot2Clickable.ButtonClicked += OnSlot2Clicked;

			_slot3Clickable = _clickableFactory.CreateDefault(View.ElkoninSlotColliders[2]);
			_slot3Clickable.ButtonClicked += OnSlot3Clicked;

			// Hooks
			LeverTransform = View.LeverGameObject.transform;

			// Setup shadow
			SetShadow(new ShadowModel(Model.ViewData.ShadowViewData));
			
			// Starts with the button off and updates the view too, which also passes false to the
			// attract effect.
			SetButtonEnabled(false, true);
		}

		#endregion

		// ===============================================
		#region SETUP METHODS
		public void SetupDomeBlurts()
		{
			// BlurtMap flattens BlurtGroups row by row into {4, 0, 3, 17, 13, 1, ...}; OrderBlurts
			// puts the first incoming dome blurt at index 4, the second at 0, and so on, so each
			// group's blurts come from consecutive entries of the world's array.
			var BlurtMap = GetBlurtMap();
			DomeBlurts = OrderBlurts(WorldController.GetDomeBlurtsArray, BlurtMap);

			for (var i = 0; i < DomeBlurts.Length; i++)
			{
				// Attach containers take a plural suffix from slot 11 up: i = 9 gives slot 10 with
				// "", i = 10 gives slot 11 with "s".
				var containerNameSingularity = (i + 1 < 11) ? "" : "s";
				var boomboxSlot = i + 1;
				DomeBlurts[i].Transform.SetParent(myTransform
					.GetChildGameObject(string.Format(View.BlurtAttachPath, containerNameSingularity, boomboxSlot))
					.transform);
				DomeBlurts[i].Transform.localPosition = Vector3.zero;
				DomeBlurts[i].Transform.localRotation = Quaternion.identity;
				DomeBlurts[i].SetToAcceptInput(false);
				DomeBlurts[i].DomeCenter = DomeBlurts[i].CenterPosition;

				// Keeps the blurts of the first RoundsWithoutBonus groups and destroys the rest.
				// With RoundsWithoutBonus = 2, map positions 0 to 5 survive, i.e. dome indices 4,
				// 0, 3, 17, 13 and 1, while index 23 sits at map position 21 and is destroyed.
				if (Array.IndexOf(BlurtMap, i) >= PlayerDataService.RoundsWithoutBonus * 3)
				{
					DomeBlurts[i].Destroy();
				}
			}

			View.InitBlurtIdle(PlayerDataService.RoundsWithoutBonus);
		}

		/// <summary>
		/// This makes it so all the blurts that are disabled are at the end of the array.
		/// </summary>
		private int[] GetBlurtMap()
		{
			// Concatenating the eight rows gives 24 entries that cover each dome index 0 to 23
			// once.
			var map = new List<int>();
			for (var i = 0; i < BlurtGroups.Length; i++)
			{
				map.AddRange(BlurtGroups[i]);
			}

			return map.ToArray();
		}

		private IBlurtController[] OrderBlurts(IBlurtController[] blurtsArray, int[] blurtMap)
		{
			// Reads blurtsArray[i] for every map position, so the input needs at least 24 entries;
			// with exactly 24, every output index is filled once.
			var orderedArray = new IBlurtController[blurtsArray.Length];
			for (var i = 0; i < blurtMap.Length; i++)
			{
				orderedArray[blurtMap[i]] = blurtsArray[i];
			}

			return orderedArray;
		}

		public void SetupIntroBlurts()
		{
			// Only rotation is reset here; position and activation come later in StartIntroBlurts.
			IntroBlurts = WorldController.GetIntroBlurtsArray;
			for (var i = 0; i < IntroBlurts.Length; i++)
			{
				IntroBlurts[i].Transform.localRotation = Quaternion.identity;
				IntroBlurts[i].SetAsIntroBlurt();
			}
		}
		#endregion
		
		// ===============================================
		#region BUTTON METHODS
		public void SetButtonEnabled(bool toEnable, bool alsoUpdateButtonView = true)
		{
			// The logical flag always changes; the view flag and attract effect change only when
			// alsoUpdateButtonView is true, with the effect looping while enabled.
			DoneButtonEnabled = toEnable;
			if(alsoUpdateButtonView)
			{
				View.IsButtonEnabled = toEnable;
				PlayButtonAttractVfx(toEnable, toEnable);
			}
		}
		#endregion
		
		// ===============================================
		#region EVENT CALLBACK METHODS
		private void OnButtonClicked(object sender, ClickableEventArgs args)
		{
			// Re-raises with this controller as sender; the handlers below follow the same
			// pattern.
			ButtonClicked(this, args);
		}

		private void OnLeverClicked(object sender, ClickableEventArgs args)
		{
			LeverClicked(this, args);
		}

		private void OnShelfClicked(object sender, ClickableEventArgs args)
		{
			ShelfClicked(this, args);
		}

		private void OnCubbyClicked(object sender, ClickableEventArgs args)
		{
			CubbyClicked(this, args);
		}

		private void OnSlot1Clicked(object sender, ClickableEventArgs args)
		{
			Slot1Clicked(this, args);
		}

		private void OnSlot2Clicked(object sender, ClickableEventArgs args)
		{
			Slot2Clicked(this, args);
		}

		private void OnSlot3Clicked(object sender, ClickableEventArgs args)
		{
			Slot3Clicked(this, args);
		}

		private void OnLeverDragged(object sender, DraggableEventArgs args)
		{
			LeverDragged(this, args);
		}
		#endregion
		
		// ===============================================
		#region ROUND RESETTERS
		public void FreeUpSlotsAndBlurts()
		{
			// Clears only the controller's slot arrays; blurts keep their own SlotOccupied, parent
			// and position, and the done button is not updated.
			for (var i = 0; i < BlurtSlots.Length; i++)
			{
				SlotOccupied[i] = false;
				BlurtInSlot[i] = null;
			}
		}

		/// <summary>
		/// Seats blurts 0, 1 and 2 in the matching bottom slots and blurt 3 in cubby slot 6,
		/// recording each HomeSlot; null entries are skipped. Each blurt is released first so its
		/// old slot is freed, and that ReleaseSlot call re-evaluates the done button regardless of
		/// dontUpdateDoneButton, which only governs SetSlotTaken.
		/// </summary>
		public void SetupDefaultBlurts(IBlurtController[] blurts, bool instantMovement = true,
			bool dontUpdateDoneButton = false)
		{
			for (var i = 0; i < blurts.Length; i++)
			{
				if (blurts[i] != null)
				{
					// The cubby blurt also stops accepting input and is flagged as the cubby
					// blurt.
					if (i == 3) // cubby blurt.
					{
						ReleaseSlot(blurts[i]);
						// cubby blurt has a home data value of 6 which is the literal cubby, but is really the container that's associated with the cubby door too.
						SetSlotTaken(blurts[i], 6, instantMovement, false, false, 0.04f, dontUpdateDoneButton);
						blurts[i].HomeSlot = 6;
						blurts[i].SetToAcceptInput(false);
						blurts[i].SetAsCubbyBlurt(true);
					}
					else
					{
						// Release the slot if it has an existing home, so we can use it for the next word/round.
						ReleaseSlot(blurts[i]);
						SetSlotTaken(blurts[i], i, instantMovement, false, false, 0.04f, dontUpdateDoneButton);
						blurts[i].HomeSlot = i;
					}
				}
			}
		}
		
		/// <summary>
		/// Resets the blurts back to the slot they were before the shuffle. Checks if the blurt is home and if it isn't then it resets it based on default slot configuration.
		/// </summary>
		public IEnumerator<float> ResetBlurtsBackToHome(IBlurtController[] blurts, float jumpPower = 0.04f, bool noUpdate = false)
		{
			// Release all blurts.
			// Don't release the blurt if the cubby one is in the shelf.
			for (var i = 0; i < blurts.Length; i++)
			{
				// The first pass frees the slots of all misplaced blurts before any is moved, so a
				// blurt can return home even if another one sits there now. The cubby blurt (index
				// 3) is released only when its slot is 2 or lower.
				if (blurts[i].SlotOccupied != blurts[i].HomeSlot)
				{
					if (i != 3 || blurts[i].SlotOccupied <= 2)
					{
						ReleaseSlot(blurts[i]);
					}
				}
			}
			
			// Put every blurt back where they belong. Don't jump if the cubby blurt moved to the shelf.
			for (var i = 0; i < blurts.Length; i++)
			{
				// The cubby blurt moves only when its slot is 2 or lower (including -1 for none),
				// and then it jumps to shelf slot 3 rather than the cubby; the others jump to slot
				// i when not at HomeSlot.
				if (i == 3) // Cubby blurt
				{
					if (blurts[i].SlotOccupied <= 2)
					{
						SetSlotTaken(blurts[i], i, false, false, true, jumpPower, noUpdate);
					}
				}
				else if (blurts[i].SlotOccupied != blurts[i].HomeSlot)
				{
					SetSlotTaken(blurts[i], i, false, false, true, jumpPower, noUpdate);
				}
			}

			// Logs a ChangeBack answer event with the bottom-slot phonemes; SetSlotTaken updates
			// the arrays before its tweens finish, so the returning blurts are already counted.
			var analyticsEvent = new AnswerChangeEvent(AnswerChangeEvent.EventType.ChangeBack, "", GetAllBlurtStrings());
			LearningAnalyticsService.AddAnalyticsEvent(analyticsEvent);

			// Everything above runs on the first step; the single yield lets this be run as a
			// coroutine.
			yield return 0f;
		}

		public string GetBlurtCombinedString()
		{
			// Concatenates the phonemes in bottom slots 0 to 2, skipping empty ones: "s" in slot
			// 0, nothing in slot 1 and "n" in slot 2 give "sn".
			var blurtString = "";
			for (var i = 0; i < 3; i++)
			{
				if (BlurtInSlot[i] != null)
					blurtString += BlurtInSlot[i].Phoneme;
			}

			return blurtString;
		}

		public string[] GetAllBlurtStrings(bool includeCubbyBlurt = false)
		{
			// Entries 0 to 2 mirror bottom slots and stay null for empty ones; a fourth entry
			// carries the cubby phoneme only when requested and slot 6 is filled.
			var size = 3;
			if (includeCubbyBlurt && BlurtInSlot[6] != null)
				size = 4;
			var blurtString = new string[size];
			for (var i = 0; i < 3; i++)
			{
				if (BlurtInSlot[i] != null)
					blurtString[i] += BlurtInSlot[i].Phoneme;
			}
			
			if (size == 4)
				blurtString[3] += BlurtInSlot[6].Phoneme;

			return blurtString;
		}

		public IBlurtController GetBlurtInSlot(int index)
		{
			return BlurtInSlot[index];
		}
		#endregion
		
		// ===============================================
		#region VIEW PASS-THROUGHS
		public void Vibrate()
		{
			View.Vibrate();
		}

		public void StopVibrate()
		{
			View.StopVibrate();
		}
		
		/// <summary>
		/// Stops the previous key, then picks the music for a correct answer or the wrong-card
		/// sound. With On true it plays at once and returns the clip length in seconds; with On
		/// false it returns 0, but the speakers view is still updated.
		/// </summary>
		public float Playspeakers(bool On, bool isCorrect = true)
		{
			var wobbleTime = 0.0f;
			
			GameAudioService.Stop(_currentKey);
			_currentKey = isCorrect ? 
				WorldController.Settings.SfxKeys.BoomboxMusic :
				WorldController.Settings.CardSfxKeys.Wrong;

			if (On)
			{
				 wobbleTime = GameAudioService.PlayImmediately(_currentKey).AudioSource.clip.length;
			}
			
			View.PlaySpeakers(On);
			return wobbleTime;
		}

		public void RoundStart()
		{
			View.RoundStart();
		}

		public void PullLever()
		{
			// The lever sound starts before the view animation.
			PlaySound(WorldController.Settings.SfxKeys.Lever);
			View.PullLever();
		}

		public void PlayButtonAttractVfx(bool toPlay, bool stayLooping = false)
		{
			View.PlayButtonAttractVfx(toPlay, stayLooping);
		}

		/// <summary>
		/// Collects every filled slot 0 to 6, the cubby included, then shuffles the list with the
		/// Shuffle extension.
		/// </summary>
		public List<IBlurtController> GetAllBlurtsShuffle()
		{
			var blurts = new List<IBlurtController>();
			for (var i = 0; i < BlurtSlots.Length; i++)
			{
				if (GetBlurtInSlot(i) != null)
				{
					blurts.Add(GetBlurtInSlot(i));
				}
			}

			blurts.Shuffle();
			return blurts;
		}
		#endregion
		
		// ===============================================
		#region PRIVATE METHODS
		private int GetCurrentSet()
		{
			// Searches from the last group back and returns the highest group whose three dome
			// blurts all report active, or -1 when none does; GrabNewDomeBlurts and
			// CurrentCubbyIndex use this value.
			for (var i = (BlurtGroups.Length - 1); i >= 0; i--)
			{
				var group = BlurtGroups[i];
				if (DomeBlurts[group[0]].IsActive() && DomeBlurts[group[1]].IsActive() && DomeBlurts[group[2]].IsActive())
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Sets the shadow to be active.
		/// </summary>
		private void SetShadow(ShadowModel shadowModel)
		{
			// Creates the shadow on the view's shadow owner, enables it and hands the controller
			// to the view.
			var shadowOwner = View.ShadowOwnerTransform.gameObject;
			var controller = _shadowFactory.Create(shadowOwner, shadowModel, true);
			controller.IsEnabled = true;
			View.Shadow = controller;
		}

		// Pause/resume

		public void Pause()
		{
			// Re-reads all child animators at each pause, so ones added since setup are included.
			// Only animators that were enabled are disabled and remembered, so Resume leaves ones
			// that were already off untouched; Pause and Resume must alternate, since a second
			// Pause finds them off and leaves nothing to resume.
			AnimatorsToPause = myTransform.GetComponentsInChildren<Animator>().ToList();

			// Make sure that we clear it before every use.
			_animatorsToResume.Clear();

			foreach (var animator in AnimatorsToPause)
				if (animator.enabled)
				{
					animator.enabled = false;
					_animatorsToResume.Add(animator);
				}
		}

		/// <summary>
		/// Re-enables exactly the animators the last Pause disabled, then empties the list so a
		/// repeated Resume does nothing.
		/// </summary>
		public void Resume()
		{
			foreach (var animator in _animatorsToResume)
				animator.enabled = true;

			// Make sure that nothing added to this between the resume call and now are cleared.
			_animatorsToResume.Clear();
		}
		#endregion
		#endregion
	}
}

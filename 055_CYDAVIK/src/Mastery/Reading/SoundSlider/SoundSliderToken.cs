/*
 * Drives one letter token in a lane: a letter on the front and an optional animal on the back. The
 * token taps, flips and slides into or out of view. Setup can be called again on the same token;
 * the draggable is created and subscribed only once, and any earlier animal is destroyed. Every
 * completed drag is logged to analytics as a tap, but the tap's sound and pop feedback only happen
 * while taps are allowed. ShowAnimal and ShowLetter track which face is showing, so a flip that is
 * already in place resolves at once.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using DG.Tweening;
using TMPro;
using UnityEngine;
using CYDAVIK.Mastery.Reading.Utilities;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
	internal class SoundSliderToken : MonoBehaviour
	{
		[Inject] private IWaitPromiseService _waitPromiseService = default;
		[Inject] private IDraggableFactory _draggableFactory     = default;
		[Inject] private ISoundSliderInactivityService _inactivityService = default;
		[Inject] protected ISoundSliderAudioManager AudioManager = default;
		[Inject] protected ISoundSliderLearningAnalyticsReporter _analyticsService = default;
		[Inject] private SoundSliderAudio _audioKeys = default;

		public string Letter { get; private set; }
		public string Phoneme { get; private set; }
		public int LaneIndex { get; private set; }
		
		[SerializeField] protected TextMeshPro FrontText = default;
		[SerializeField] protected Transform AnimalPoint = default;
		[SerializeField] protected MeshFilter AnimalMesh = default;
		[SerializeField] private SoundSliderBooster _booster = default;
		protected bool IsShowingLetter = true;
		protected IDraggableController _draggable;
		protected Animator AnimalAnimator;
		protected bool AllowTaps;
		protected Material AnimalMat;

		public void Setup(LetterData letterData, Animator animal, Mesh animalMesh)
		{
			// Guarded so that reusing a token does not add a second Dragged subscription.
			if (_draggable == null)
			{
				_draggable = _draggableFactory.CreateDefault(gameObject);
				_draggable.Dragged += OnDragged;
				_draggable.IsEnabled = true;
			}

			Letter  = letterData.Letter;
			Phoneme = letterData.Phoneme;
			FrontText.text = Letter;

			if (AnimalAnimator != null)
			{
				Destroy(AnimalAnimator.gameObject);
				AnimalAnimator = null;
			}
			if (animal != null)
			{
				AnimalAnimator = animal;
				AnimalAnimator.transform.SetParent(AnimalPoint);
				AnimalAnimator.transform.localPosition = Vector3.zero;
				// Turned 180° so the animal faces out from the back of the token.
				AnimalAnimator.transform.localEulerAngles = new Vector3(0, 180, 0);
				AnimalAnimator.transform.localScale = new Vector3(100f, 100f, 25f);
			}

			// Starts 0.05 below its lane position, where Reveal raises it from and Hide returns it
			// to.
			transform.localPosition = new Vector3(0, -0.05f, 0);
			transform.localEulerAngles = Vector3.zero;
			transform.localScale = Vector3.one;
			// The renderer's material is read per instance, so later changes affect only this
			// token.
			AnimalMat = AnimalMesh.GetComponent<Renderer>().material;
			IsShowingLetter = true;
		}

		public void SetLaneIndex(int index) => LaneIndex = index;

		public void CanTap(bool canTap) => AllowTaps = canTap;

		protected virtual void OnDragged(object sender, DraggableEventArgs args)
		{
			// Only the end of a drag counts as a tap. The tap is logged even when taps are not
			// allowed, with AllowTaps recorded as whether it was interactable.
			if (args.DragType == DraggableEventArgs.EventType.DragEnd)
			{
				_analyticsService.Tap(args.DragPosition, $"letter_tile_{Letter}", Phoneme, AllowTaps);
				// Only single-character letters give tap feedback.
				if (AllowTaps && Letter.Length == 1)
				{
					// The inactivity timer restarts both on the tap and when the letter narration
					// finishes.
					_inactivityService.RestartTimer();
					transform.PopOpen();
					AudioManager.Play(_audioKeys.SFX_TokenTap);
					// The narration key is filled with the lower-case letter, so "B" plays the
					// clip for "b".
					AudioManager.Play(string.Format(_audioKeys.NarrLetterX, Letter.ToLower())).Then(_inactivityService.RestartTimer);
				}
			}
		}

		public void Reveal(float delay)
		{
			gameObject.SetActive(true);
			transform.DOLocalMoveY(0, 1.25f).SetEase(Ease.OutBack).SetDelay(delay);
		}

		public void Hide(float delay)
		{
			transform.DOLocalMoveY(-0.05f, 0.75f).SetEase(Ease.InBack).SetDelay(delay);
		}		
		
		public IPromise ShowAnimal()
		{
			// Flipping only when the letter is showing keeps repeated calls from turning the token
			// further.
			if (IsShowingLetter)
			{
				IsShowingLetter = false;
				const float DURATION = 0.5f;
				transform.DOLocalRotate(new Vector3(0, 180, 0), DURATION).SetEase(Ease.InOutBack);
				AudioManager.Play(_audioKeys.SFX_TokenAndTileFlip);
				return _waitPromiseService.Run(DURATION);
			}
			return Promise.Resolved();
		}

		/// <summary>
		/// Needs an animal from Setup, because AnimalAnimator is null when Setup got none.
		/// </summary>
		public void ToggleAnimalAnimation(bool isPlaying) => AnimalAnimator.SetBool("IsPlaying", isPlaying);

		public IPromise ShowLetter()
		{
			if (!IsShowingLetter)
			{
				IsShowingLetter = true;
				const float DURATION = 0.5f;
				transform.DOLocalRotate(new Vector3(0, 0, 0), DURATION).SetEase(Ease.InOutBack);
				AudioManager.Play(_audioKeys.SFX_TokenAndTileFlip);
				return _waitPromiseService.Run(DURATION);
			}
			return Promise.Resolved();
		}
		
		public void ToggleBooster(bool turnOn)
		{
			_booster.ToggleOn(turnOn);
		}

	}
}

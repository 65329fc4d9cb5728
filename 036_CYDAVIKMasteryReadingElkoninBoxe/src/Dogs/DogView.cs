/*
 * Runs a dog character's Animator from code. The bool properties become animator bools, and
 * expressions, reactions and card state changes become triggers. OnReady must run first. It reads
 * DogViewData from the model, builds a table of card state transitions, and finds the child
 * objects that other code uses by their paths. Methods that return promises resolve them after a
 * fixed wait or when a DOTween move ends, not when an animation finishes. The view also runs a
 * coroutine for random blinking and a colour tween that makes the submit button glow.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;

using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Utilities;
using DG.Tweening;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Dogs
{
    internal class DogView : View<IDogModel>, IDogView
	{
		[Inject]
		private IGameCoroutineService _coroutineService;
		[Inject]
		private IWaitPromiseService _waitPromiseService;
		[Inject]
		private IGameDataService _gameDataService;

		/// <summary>
		/// Set in OnReady from Model.ViewData. Every animator parameter name and child path below
		/// comes from it, so any member that reads it needs OnReady to have run.
		/// </summary>
		private DogViewData _data;

		[InjectReference]
		public Transform Transform { get; private set; }
		public GameObject[] BlurtGoalGameObjects { get; private set; }
		public Transform BoneGoalTransform { get; private set; }
		public Transform CardContainerTransform { get; private set; }
		public GameObject SubmitButtonGo { get; private set; }

		/// <summary>
		/// Each setter below sends the value to the animator and stores it. The getter returns the
		/// last value set, not the animator's actual state.
		/// </summary>
		public bool IsWalking { get => _isWalking; set => SetWalking(value); }
		private bool _isWalking;

		public bool IsBlinking { get => _isBlinking; set => SetBlinkingState(value); }
		private bool _isBlinking;

		public bool AreElkoninBoxDividersIn { get => _areElkoninBoxDividersIn; set => SetElkoninBoxDividersIn(value); }
		private bool _areElkoninBoxDividersIn;

		public bool IsSeekBarRevealed { get => _isSeekBarRevealed; set => SetSeekBarRevealed(value); }
		private bool _isSeekBarRevealed;

		public bool IsButtonEnabled { get => _isButtonEnabled; set => SetButtonEnabled(value); }
		private bool _isButtonEnabled;

		/// <summary>
		/// Holds the running blink loop. It is replaced each time blinking is started, and the loop
		/// sets it to null when it ends on its own.
		/// </summary>
		private ICoroutineHandle _animationDelayCoroutine;

		/// <summary>
		/// Holds the last state given to UpdateCardState. It is the "from" half of every transition
		/// lookup.
		/// </summary>
		private CardState _currentCardState;
		/// <summary>
		/// Maps (from, to) state pairs to trigger names. KeyValuePair is a struct, so a lookup
		/// matches when both states are equal.
		/// </summary>
		private Dictionary<KeyValuePair<CardState, CardState>, string> _definedCardStateTransitions;

		private Material _buttonGlowMaterial;
		private Material _buttonMaterial; // because multiple versions use the same material!

		[InjectReference]
		private Animator _animator;

		/// <summary>
		/// Holds the active glow tween. It is killed before each new one so that only one tween
		/// writes the glow colour.
		/// </summary>
		private Tween _buttonGlowTween;

		private Transform[] _boneEatWayPoints;

		public override void OnReady()
		{
			base.OnReady();

			_data = Model.ViewData;

			// Two transitions use CardPopInTrigger: SpriteVisible to Hidden and FullyVisible to
			// Hidden. Completed to Hidden uses SpawnCardTrigger. Any pair not listed here plays no
			// animation.
			_definedCardStateTransitions = new Dictionary<KeyValuePair<CardState, CardState>, string>()
			{
				{ new KeyValuePair<CardState, CardState>(CardState.Hidden, CardState.SpriteVisible), _data.CardPopOutTrigger },
				{ new KeyValuePair<CardState, CardState>(CardState.SpriteVisible, CardState.Hidden), _data.CardPopInTrigger },
				{ new KeyValuePair<CardState, CardState>(CardState.SpriteVisible, CardState.FullyVisible), _data.CardRevealWordTrigger },
				{ new KeyValuePair<CardState, CardState>(CardState.FullyVisible, CardState.SpriteVisible), _data.CardHideWordTrigger },
				{ new KeyValuePair<CardState, CardState>(CardState.FullyVisible, CardState.Hidden), _data.CardPopInTrigger },
				{ new KeyValuePair<CardState, CardState>(CardState.FullyVisible, CardState.Completed), _data.CardExitTrigger },
				{ new KeyValuePair<CardState, CardState>(CardState.Completed, CardState.Hidden), _data.SpawnCardTrigger },
			};

			// The array follows the order of the paths, so element i comes from
			// BlurtGoalPositionPaths[i].
			BlurtGoalGameObjects = new GameObject[_data.BlurtGoalPositionPaths.Length];
			for (int i = 0; i < _data.BlurtGoalPositionPaths.Length; i++)
			{
				BlurtGoalGameObjects[i] = Transform.GetChildGameObject(_data.BlurtGoalPositionPaths[i]);
			}

			BoneGoalTransform = Transform.GetChild(_data.BoneGoalHitboxPath);
			CardContainerTransform = Transform.GetChild(_data.CardContainerPath);
			SubmitButtonGo = Transform.GetChildGameObject(_data.SubmitButtonPath);
			// Both materials are sharedMaterial, so changing them affects every renderer that uses
			// the same material.
			_buttonMaterial = SubmitButtonGo.GetComponent<Renderer>().sharedMaterial;
			_buttonGlowMaterial = Transform.GetChild(_data.SubmitButtonGlowPath).GetComponent<Renderer>().sharedMaterial;
			// The state starts as Hidden, so the first UpdateCardState(SpriteVisible) fires
			// CardPopOutTrigger.
			_currentCardState = CardState.Hidden;

			_boneEatWayPoints = new Transform[_data.BoneEatWayPointPaths.Length];
			for (int i = 0; i < _data.BoneEatWayPointPaths.Length; i++)
			{
				_boneEatWayPoints[i] = Transform.GetChild(_data.BoneEatWayPointPaths[i]);
			}
		}

		private void SetWalking(bool isWalking)
		{
			_animator.SetBool(_data.IsWalkingFlag, isWalking);
			_isWalking = isWalking;
		}

		private void SetBlinkingState(bool toStart)
		{
			// Starting kills any earlier loop before a new one runs, so two loops never blink at
			// once. Passing false only clears the flag, and the running loop exits the next time
			// it checks.
			if (toStart)
			{
				_coroutineService.KillCoroutine(_animationDelayCoroutine);
				_animationDelayCoroutine = _coroutineService.Run(KeepBlinkingAsync());
			}

			_isBlinking = toStart;
		}

		/// <summary>
		/// The flag is checked only before each wait. After blinking is turned off during a wait,
		/// one more blink still fires before the loop ends.
		/// </summary>
		private IEnumerator<float> KeepBlinkingAsync()
		{
			while (_isBlinking)
			{
				float delay = MathUtilities.GetRandom(_data.BlinkDelayRange.Key, _data.BlinkDelayRange.Value);
				yield return _coroutineService.WaitForSeconds(delay);
				_animator.SetTrigger(_data.BlinkTrigger);
			}

			_animationDelayCoroutine = null;
		}

		private void SetElkoninBoxDividersIn(bool areDividersIn)
		{
			_animator.SetBool(_data.IsDividerInFlag, areDividersIn);
			_areElkoninBoxDividersIn = areDividersIn;
		}

		private void SetSeekBarRevealed(bool isRevealed)
		{
			_animator.SetBool(_data.IsSeekBarOpenFlag, isRevealed);
			_isSeekBarRevealed = isRevealed;
		}

		private void SetButtonEnabled(bool toEnable)
		{
			_isButtonEnabled = toEnable;
			_animator.SetBool(_data.IsButtonEnabledFlag, toEnable);
			// _Blend is 0 while the button is enabled and 1 while it is disabled.
			_buttonMaterial.SetFloat("_Blend", toEnable ? 0 : 1);
		}

		public void PlayAnswerReaction(bool isCorrect)
		{
			_animator.SetTrigger(isCorrect ? _data.CorrectAnswerTrigger : _data.WrongAnswerTrigger);
		}

		/// <summary>
		/// Each case sets animator parameters and returns a promise. The promise resolves after a
		/// fixed number of seconds under the "soundhound.coroutines" tag, not when the animation
		/// ends. An unlisted expression resolves at once.
		/// </summary>
		public IPromise PlayExpression(DogExpression expression)
		{
			switch (expression)
			{
				case DogExpression.Bark:
					_animator.SetTrigger(_data.BarkTrigger);
					return _waitPromiseService.Run(1, "soundhound.coroutines");
				case DogExpression.ReleaseJaw:
					_animator.SetBool(_data.ShouldKeepJawOpenFlag, true);
					_animator.SetTrigger(_data.ChompTrigger);
					return _waitPromiseService.Run(0.75f, "soundhound.coroutines");
				case DogExpression.Chomp:
					// If the jaw flag is false, ReleaseJaw runs first (flag set, ChompTrigger
					// fired, 0.75 s), then the flag is cleared and another 0.75 s passes, 1.5 s in
					// total. If the jaw is already open, only the second step runs, taking 0.75 s.
					var sequenceSteps = new List<Func<IPromise>>();
					if (!_animator.GetBool(_data.ShouldKeepJawOpenFlag))
					{
						sequenceSteps.Add(() => PlayExpression(DogExpression.ReleaseJaw));
					}

					sequenceSteps.Add(() =>
					{
						_animator.SetBool(_data.ShouldKeepJawOpenFlag, false);
						return _waitPromiseService.Run(0.75f, "soundhound.coroutines");
					});

					return PromiseUtilities.Sequence(sequenceSteps);
				case DogExpression.RaiseEars:
					_animator.SetTrigger(_data.RaiseEarsTrigger);
					return _waitPromiseService.Run(1, "soundhound.coroutines");
				case DogExpression.SpinEars:
					_animator.SetTrigger(_data.SpinEarsTrigger);
					return _waitPromiseService.Run(1, "soundhound.coroutines");
				case DogExpression.DropEars:
					_animator.SetTrigger(_data.DropEarsTrigger);
					return _waitPromiseService.Run(1, "soundhound.coroutines");
				case DogExpression.WhimperSad:
					_animator.SetTrigger(_data.WhimperSadTrigger);
					return _waitPromiseService.Run(1, "soundhound.coroutines");
				case DogExpression.Celebration:
					_animator.SetTrigger(_data.CelebrationTrigger);
					return _waitPromiseService.Run(0.5f, "soundhound.coroutines");
				case DogExpression.BlurtsExit:
					_animator.SetTrigger(_data.BlurtsExitTrigger);
					return _waitPromiseService.Run(1, "soundhound.coroutines");
				default:
					return Promise.Resolved();
			}
		}

		public void PlayButtonAttractVfx(bool toPlay, bool stayLooping = false)
		{
			if (_buttonGlowTween != null)
				_buttonGlowTween.Kill();

			var commonColor = _buttonGlowMaterial.GetColor("_Color");
			// Stopping sets alpha to 0 at once and keeps the RGB values.
			if (!toPlay)
			{
				var endingColor = commonColor.WithAlpha(0f);
				_buttonGlowMaterial.SetColor("_Color", endingColor);
				return;
			}

			// With Yoyo, each loop is one one-second leg. Six loops give three pulses over about
			// six seconds, ending at alpha 0. A value of -1 loops forever.
			var loopCount = stayLooping ? -1 : 6; // Roughly stops glowing by time player finds elkonin box and starts answering
			var currentColor = commonColor.WithAlpha(0f);
			var targetColor = commonColor.WithAlpha(1f);

			// The tween reads from the local currentColor, which starts at alpha 0, so each play
			// starts from transparent whatever the material's alpha was.
			_buttonGlowTween = DOTween.To(() => currentColor, x =>
			{
				currentColor = x;
				_buttonGlowMaterial.SetColor("_Color", x);
			}, targetColor, 1)
				.SetLoops(loopCount, DG.Tweening.LoopType.Yoyo)
				.SetEase(Ease.InOutSine);
		}

		public void PlayButtonPush()
		{
			_animator.SetTrigger(_data.ButtonPushTrigger);
		}

		public IPromise PlaySeekBar(string word, bool isDirectionForward)
		{
			// Dog's animation allow playing the version of the animation based on
			// how many letters (actual sounds) the word has which allows knowing when to reveal each box.
			var elongatedSequenceBlendValue = _gameDataService.GetElongatedSequenceBlendValue(word);
			_animator.SetFloat(_data.VersionParam, elongatedSequenceBlendValue);
			_animator.SetTrigger(isDirectionForward ? _data.SeekBarPlayTrigger : _data.SeekBarReturnTrigger);

			// The wait is always 2 seconds, whatever the word or direction.
			return _waitPromiseService.Run(2f, "soundhound.coroutines");
		}

		public void SpawnCard()
		{
			_animator.SetTrigger(_data.SpawnCardTrigger);
		}

		public void PlayCardAnimation()
		{
			_animator.SetTrigger(_data.CardTapTrigger);
		}

		public void UpdateCardState(CardState newCardState)
		{
			// Only pairs in the table fire a trigger. For example, SpriteVisible to FullyVisible
			// fires CardRevealWordTrigger, while Hidden to FullyVisible or a move to the same
			// state fires nothing. The tracked state still updates in every case.
			if (_definedCardStateTransitions.TryGetValue(new KeyValuePair<CardState, CardState>(_currentCardState, newCardState), out var trigger))
			{
				_animator.SetTrigger(trigger);
			}

			_currentCardState = newCardState;
		}

		public IPromise Move(Vector3 fromPosition, Vector3 toPosition, float duration)
		{
			IPromise moveCompleted = new Promise();
			// The dog snaps to fromPosition first, so the move always starts there. The promise
			// resolves from the tween's OnComplete.
			Transform.position = fromPosition;

			Transform.DOMove(toPosition, duration)
				.OnComplete(() => moveCompleted.Resolve());

			return moveCompleted;
		}

		public IPromise MakeBlurtsLeave(int randomExhaustiveExitVersion)
		{
			// This resolves at once without waiting, unlike PlayExpression(BlurtsExit), which
			// waits one second.
			_animator.SetFloat(_data.VersionParam, randomExhaustiveExitVersion);
			_animator.SetTrigger(_data.BlurtsExitTrigger);

			return Promise.Resolved();
		}

		public Vector3[] GetEatWayPoints()
		{
			// The positions are copied at call time in the order of BoneEatWayPointPaths, so later
			// movement of the dog does not change the returned array.
			Vector3[] wayPoints = new Vector3[_boneEatWayPoints.Length];
			for (int i = 0; i < _boneEatWayPoints.Length; i++)
			{
				wayPoints[i] = _boneEatWayPoints[i].position;
			}
			return wayPoints;
		}
    }
}

/*
 * Makes the chickadee tappable, plays a random encouragement line and loops a randomly timed
 * idle-break animation. SetupChickadee must be called first, since it creates the clickable and
 * seeds the idle-break promise that ToggleChickadeeIdleBreaks reads. Taps are always reported to
 * analytics but trigger the animation and tap callback only while interactivity is on.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Audio;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Chickadee
{
	internal class ChickadeeController : Controller<IChickadeeView> , IChickadeeController
	{
		[Inject]
		private IClickableFactory _clickableFactory;

		[Inject]
		private IWordBirdLearningAnalyticsReporter _learningAnalyticsReporter;

		[Inject]
		private IWordBirdAudioManager _audioManager;

		[Inject]
		private IWaitPromiseService _waitPromiseService;

		private IClickableController _clickable;
		private Action _tapAction;
		private bool _chickadeeEnabled;

		private IPromise _idleBreakPromises;
		private bool _idleBreakEnabled;

		//Public Methods --------------------------------------------------------------------------------------------
		public void SetupChickadee()
		{
			_clickable = _clickableFactory.CreateDefault(View.ChickadeeGameObject);
			_clickable.ButtonClicked += OnChickadeeTap;
			_clickable.IsEnabled = true;

			_idleBreakPromises = new Promise();
		}

		public void SetupChickadeeTapCallback(Action tap)
		{
			_tapAction = tap;
		}

		public void ToggleChickadeeInteractivity(bool active)
		{
			_chickadeeEnabled = active;
		}

		public IPromise PlayChickadeeEncouragementAudio()
		{
			ChickadeeSoundKeys soundKey;
			// Integer Random.Range excludes the max, so this yields 0 to 3 and each of the four
			// keys has equal odds.
			switch (UnityEngine.Random.Range(0, 4))
			{
				case 0:
					soundKey = ChickadeeSoundKeys.AlrightAlt;
					break;
				case 1:
					soundKey = ChickadeeSoundKeys.Ok;
					break;
				case 2:
					soundKey = ChickadeeSoundKeys.Yeah;
					break;
				default:
					soundKey = ChickadeeSoundKeys.Mmhmmm;
					break;
			}

			View.ChickadeeAnimator.SetTrigger(WordBirdAnimationData.ChickadeeAnimationTriggers.TapClosed.ToString());
			return _audioManager.Play(soundKey, "");
		}

		public void ToggleChickadeeIdleBreaks(bool active)
		{
			_idleBreakEnabled = active;

			// The flag is cleared first so the chain continuation, checked when a running sequence
			// finishes, does not start another cycle.
			if (active == false)
			{
				if (_idleBreakPromises.State == PromiseState.Pending)
				{
					_idleBreakPromises.RequestCancel();
				}
			}
			else
			{
				List<Func<IPromise>> promises = new List<Func<IPromise>>
				{
					() =>
					{
						// The integer range excludes 6, so the pause before a break is 2, 3, 4 or
						// 5 seconds.
						int randomSeconds = UnityEngine.Random.Range(2, 6);
						
						return _waitPromiseService.Run(randomSeconds);
					},
					() =>
					{
						// Holds the idle-break int at 1 for 2 seconds; the next step returns it to
						// 0.
						View.ChickadeeAnimator.SetInteger(WordBirdAnimationData.ChickadeeAnimationInts.ClosedIdleBreakInt.ToString(), 1);
						return _waitPromiseService.Run(2);
					},
					() =>
					{
						View.ChickadeeAnimator.SetInteger(WordBirdAnimationData.ChickadeeAnimationInts.ClosedIdleBreakInt.ToString(), 0);
						return Promise .Resolved();
					}
				};

				// When a cycle ends the chain re-enters this method while the flag is still set,
				// so breaks repeat until toggled off; the new sequence replaces the stored promise
				// that cancellation targets.
				IPromise idleBreakSequence = PromiseUtilities.Sequence(promises).Chain(() =>
				{
					if (_idleBreakEnabled)
					{
						ToggleChickadeeIdleBreaks(true);
					}
					return Promise.Resolved();
				});

				_idleBreakPromises = idleBreakSequence;
			}
		}

		//Private Methods -------------------------------------------------------------------------------------------
		private void OnChickadeeTap(object sender, ClickableEventArgs args)
		{
			_learningAnalyticsReporter.Tap(args.PointerEventData.position, "word_bird", _chickadeeEnabled);
			
			if (_chickadeeEnabled)
			{
				View.ChickadeeAnimator.SetTrigger(WordBirdAnimationData.ChickadeeAnimationTriggers.TapClosed.ToString());
				
				_tapAction?.Invoke();
			}
		}
	}
}

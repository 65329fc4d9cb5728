/*
 * Plays an occasional idle-break animation when a character stays in its idle state. Awake finds
 * the AnimatorStateProcessor on the assigned Animator, subscribes to its enter and exit events and
 * shuffles the break trigger names once. Entering the idle state starts a timer coroutine and
 * leaving it stops the timer, so a break fires only after an unbroken idle stretch of
 * _secondsUntilIdleBreak seconds.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace CYDAVIK.AnimatedCharacters.AnimatorSupport.Mono
{
	public class CharacterIdleBreakController : MonoBehaviour
	{
		[SerializeField]
		string _idleStateName = "Idle";

		[SerializeField]
		float _secondsUntilIdleBreak = 15.0f;

		[SerializeField]
		string[] _idleBreakAnimations =
		{
			"IdleBreak1",
			"IdleBreak2",
			"IdleBreak3"
		};

		[SerializeField]
		Animator _animator;

		AnimatorStateProcessor _animatorStateProcessor;

		/// <summary>
		/// Shuffled once in Awake, so breaks repeat in the same order each cycle.
		/// </summary>
		string[] _randomizedIdleAnimation;
		int _idleBreakIterator;

		Coroutine _coroutine;


		void Awake()
		{
			if (_animator is null)
			{
				Debug.LogException(new Exception("Animator is missing Please add animator reference to this script."));
				enabled = false;
				return;
			}

			_animatorStateProcessor = _animator.GetBehaviour<AnimatorStateProcessor>();

			if (_animatorStateProcessor is null)
			{
				Debug.LogException(
					new Exception("AnimatorStateProcessor is missing from the base layer on the Animator."));
				enabled = false;
				return;
			}

			_animatorStateProcessor.AnimatorStateEnterEvent += OnStateEnter;
			_animatorStateProcessor.AnimatorStateExitEvent += OnStateExit;

			_randomizedIdleAnimation = RandomizeAnimations(_idleBreakAnimations);
		}


		IEnumerator IdleBreakTimer(float secondsUntilIdleBreak, Animator animator)
		{
			yield return new WaitForSeconds(secondsUntilIdleBreak);

			// Cycles through the shuffled names. With three names, the fifth break (iterator 4)
			// uses index 4 % 3 = 1. The array needs at least one name.
			var animationIndex = _idleBreakIterator % _randomizedIdleAnimation.Length;
			_idleBreakIterator++;

			animator.SetTrigger(_randomizedIdleAnimation[animationIndex]);
		}


		static string[] RandomizeAnimations(string[] animations)
		{
			var random = new System.Random();
			// Each element gets a random sort key, which gives a shuffled copy and leaves the
			// serialized array unchanged.
			return animations.OrderBy(x => random.Next()).ToArray();
		}


		void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (stateInfo.IsName(_idleStateName) == false)
			{
				return;
			}

			// Re-entering idle restarts the countdown, so two timers never run at once.
			if (_coroutine != null)
			{
				StopCoroutine(_coroutine);
				_coroutine = null;
			}

			_coroutine = StartCoroutine(IdleBreakTimer(_secondsUntilIdleBreak, animator));
		}


		void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (stateInfo.IsName(_idleStateName) == false)
			{
				return;
			}

			StopCoroutine(_coroutine);
			_coroutine = null;
		}
	}
}

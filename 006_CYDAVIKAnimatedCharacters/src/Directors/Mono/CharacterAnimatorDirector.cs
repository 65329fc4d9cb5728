/*
 * Plays sequences by firing Animator triggers and tracks when they end through the
 * AnimatorStateProcessor's events. After a trigger, the first state entered is recorded by its
 * short name hash. When a state with that hash exits, the cached callbacks run and the awaited
 * task completes. Both ActivateSequence overloads share this enter-then-exit chain. Pausing sets
 * the animator speed to zero, so the exit waits until play resumes.
 */
using CYDAVIK.AnimatedCharacters.AnimatorSupport;
using System;
using System.Linq;
using UnityEngine;

namespace CYDAVIK.AnimatedCharacters.Directors.Mono
{
	public class CharacterAnimatorDirector : BaseCharacterDirector
	{
		[SerializeField]
		Animator _animatorComponent;
		AnimatorStateProcessor _animatorStateProcessor;

		/// <summary>
		/// Callbacks from ActivateSequence calls that are waiting for the tracked state to exit;
		/// the field is cleared after they run.
		/// </summary>
		Action _cachedCallback;

		bool _isPlayingAnimation;
		/// <summary>
		/// Short name hash of the state entered after the last trigger; exits of other states are
		/// ignored.
		/// </summary>
		int _currentStateHash;


		public override async Cysharp.Threading.Tasks.UniTask ActivateSequence(string sequenceIdentifier)
		{
			// The processor is looked up on first use rather than at startup.
			if (_animatorStateProcessor is null)
			{
				_animatorStateProcessor = ConfigureStateProcessor();
			}

			if (ContainsParameter(sequenceIdentifier) == false)
			{
				Debug.LogWarning("Character Does Not Contain Parameter: " + sequenceIdentifier);
				return;
			}

			_isPlayingAnimation = true;
			_animatorComponent.SetTrigger(sequenceIdentifier);
			// Removing before adding keeps a single subscription when sequences are triggered
			// repeatedly.
			_animatorStateProcessor.AnimatorStateEnterEvent -= OnAnimatorStateEnterEvent;
			_animatorStateProcessor.AnimatorStateEnterEvent += OnAnimatorStateEnterEvent;
			// Waits until _isPlayingAnimation is false; the flag is set above and cleared when the entered state exits.
			await Cysharp.Threading.Tasks.UniTask.WaitUntil(() => _isPlayingAnimation == false);
		}


		public override void ActivateSequence(string sequenceIdentifier, Action sequenceCompleteCallback)
		{
			if (_animatorStateProcessor is null)
			{
				_animatorStateProcessor = ConfigureStateProcessor();
			}

			if (ContainsParameter(sequenceIdentifier) == false)
			{
				Debug.LogWarning("Character Does Not Contain Parameter: " + sequenceIdentifier);
				return;
			}

			// A second call before completion adds its callback to the earlier one; all run when
			// the tracked state exits.
			_cachedCallback += sequenceCompleteCallback;
			_animatorComponent?.SetTrigger(sequenceIdentifier);
			_animatorStateProcessor.AnimatorStateEnterEvent -= OnAnimatorStateEnterEvent;
			_animatorStateProcessor.AnimatorStateEnterEvent += OnAnimatorStateEnterEvent;
		}


		public override bool SequenceAvailable(string sequenceIdentifier)
		{
			return ContainsParameter(sequenceIdentifier);
		}


		protected override void OnPaused(bool isPaused)
		{
			if (_animatorComponent != null)
			{
				// Speed 0 freezes the state machine, so no enter or exit events arrive while
				// paused. Resuming always restores speed 1.
				_animatorComponent.speed = isPaused ? 0 : 1;
			}
		}


		void OnAnimatorStateEnterEvent(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// The first state entry the processor reports after a trigger is tracked and taken to
			// be the sequence's state.
			_animatorStateProcessor.AnimatorStateEnterEvent -= OnAnimatorStateEnterEvent;
			_currentStateHash = stateInfo.shortNameHash;
			_isPlayingAnimation = true;
			_animatorStateProcessor.AnimatorStateExitEvent -= OnAnimatorStateExitEvent;
			_animatorStateProcessor.AnimatorStateExitEvent += OnAnimatorStateExitEvent;
		}


		void OnAnimatorStateExitEvent(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// Only the hash is compared; the layer index is ignored.
			if (_currentStateHash != stateInfo.shortNameHash)
			{
				return;
			}

			_animatorStateProcessor.AnimatorStateExitEvent -= OnAnimatorStateExitEvent;
			_cachedCallback?.Invoke();
			_cachedCallback = null;
			_isPlayingAnimation = false;
		}


		bool ContainsParameter(string parameterName)
		{
			// Names match case-insensitively, so "wave" finds a parameter named "Wave".
			return _animatorComponent.parameters.Any(parameter =>
				parameter.name.Equals(parameterName, StringComparison.OrdinalIgnoreCase));
		}


		AnimatorStateProcessor ConfigureStateProcessor()
		{
			var animatorStateProcessor = _animatorComponent.GetBehaviour<AnimatorStateProcessor>();

			if (animatorStateProcessor != null)
			{
				return animatorStateProcessor;
			}

			Debug.LogError("Failed to Load State Processor: " + name);
			return null;
		}


		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (_animatorStateProcessor == null)
			{
				return;
			}

			_animatorStateProcessor.AnimatorStateExitEvent -= OnAnimatorStateExitEvent;
			_animatorStateProcessor = null;
		}
	}
}

/*
 * Animator state-machine behaviour that republishes Unity's state enter and exit callbacks as C#
 * events, so other components can react to state changes without their own StateMachineBehaviour.
 */
using System;
using UnityEngine;

namespace CYDAVIK.AnimatedCharacters.AnimatorSupport
{
	public sealed class AnimatorStateProcessor : StateMachineBehaviour
	{
		/// <summary>
		/// Starting each event with an empty handler keeps it non-null even after every subscriber
		/// has left.
		/// </summary>
		public event Action<Animator, AnimatorStateInfo, int> AnimatorStateEnterEvent =
			(animator, info, layerIndex) => { };

		public event Action<Animator, AnimatorStateInfo, int> AnimatorStateExitEvent =
			(animator, info, layerIndex) => { };


		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);
			AnimatorStateEnterEvent?.Invoke(animator, stateInfo, layerIndex);
		}


		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);
			AnimatorStateExitEvent?.Invoke(animator, stateInfo, layerIndex);
		}
	}
}

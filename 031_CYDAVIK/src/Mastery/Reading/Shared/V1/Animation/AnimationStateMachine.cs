/*
 * Turns Unity's animator state callbacks into C# events so plain code can react to states without
 * subclassing. Each callback has two overloads, and the one without a controller passes
 * AnimatorControllerPlayable.Null, so a handler can tell them apart. Every event is created with
 * an empty delegate, so it can be raised without a null check even when nothing is subscribed. The
 * behaviour also counts loops by adding up frame time against the state's length.
 */
using System;
using UnityEngine;
using UnityEngine.Animations;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Animation {
  /// <summary>
  /// Carries the arguments of a sub-state-machine enter or exit callback.
  /// </summary>
  public class AnimatorStateMachineEventArgs : EventArgs {
    public Animator Animator {
      get;
      private set;
    }

    public int StateMachinePathHash {
      get;
      private set;
    }

    public AnimatorControllerPlayable Controller {
      get;
      private set;
    }

    public AnimatorStateMachineEventArgs(Animator animator, int stateMachinePathHash, AnimatorControllerPlayable controller)
      : base() {
      Animator = animator;
      StateMachinePathHash = stateMachinePathHash;
      Controller = controller;
    }
  }

  /// <summary>
  /// Carries the arguments of a state callback, plus the name configured in the Inspector, so one
  /// handler can serve many states.
  /// </summary>
  public class AnimatorStateEventArgs : EventArgs {
    public string State {
      get;
      private set;
    }

    public Animator Animator {
      get;
      private set;
    }

    public AnimatorStateInfo StateInfo {
      get;
      private set;
    }

    public int LayerIndex {
      get;
      private set;
    }

    public AnimatorControllerPlayable Controller {
      get;
      private set;
    }

    public AnimatorStateEventArgs(string state, Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller)
      : base() {
      State = state;
      Animator = animator;
      StateInfo = stateInfo;
      LayerIndex = layerIndex;
      Controller = controller;
    }
  }

  /// <summary>
  /// Attach to states in an Animator Controller. Unity may share one instance between several
  /// animators, and the elapsed-time field is then shared too.
  /// </summary>
  public class AnimatorStateMachine : StateMachineBehaviour {
    [SerializeField]
    string _stateName;

    float _elapsedTimeInState;

    public string StateName { get { return _stateName; } }

    public event AnimatorStateEventHandler StateEntered = delegate { };

    public event AnimatorStateEventHandler StateExited = delegate { };

    public event AnimatorStateEventHandler StateUpdated = delegate { };

    public event AnimatorStateEventHandler StateMoved = delegate { };

    public event AnimatorStateEventHandler StateIKd = delegate { };

    public event AnimatorStateEventHandler StateIterated = delegate { };

    public event AnimatorStateMachineEventHandler StateMachineEntered = delegate { };

    public event AnimatorStateMachineEventHandler StateMachineExited = delegate { };

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
      // Clearing the timer on entry makes loop counting start fresh each time the state is
      // entered.
      _elapsedTimeInState = 0f;
      StateEntered(this, new AnimatorStateEventArgs(_stateName, animator, stateInfo, layerIndex, AnimatorControllerPlayable.Null));
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex,
        AnimatorControllerPlayable controller) {
      _elapsedTimeInState = 0f;
      StateEntered(this, new AnimatorStateEventArgs(_stateName, animator, stateInfo, layerIndex, controller));
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
      StateUpdated(this, new AnimatorStateEventArgs(_stateName, animator, stateInfo, layerIndex, AnimatorControllerPlayable.Null));
      // Runs after StateUpdated, so handlers see the update before any iteration event on the same
      // frame.
      UpdateIteration(animator, stateInfo, layerIndex, AnimatorControllerPlayable.Null);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex,
        AnimatorControllerPlayable controller) {
      StateUpdated(this, new AnimatorStateEventArgs(_stateName, animator, stateInfo, layerIndex, controller));
      UpdateIteration(animator, stateInfo, layerIndex, controller);
    }

    /// <summary>
    /// Loop detection by time. It uses Time.deltaTime rather than normalizedTime, so animator speed
    /// changes are not reflected. Example: length 2 s and 0.5 s frames give 0.5, 1.0, 1.5, 2.0,
    /// 2.5. At 2.5 the iteration fires and the timer resets to 0, so the leftover 0.5 s is dropped.
    /// </summary>
    void UpdateIteration(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller) {
      _elapsedTimeInState += Time.deltaTime;
      var animLength = stateInfo.length;

      // If we've been in an animation longer than it's duration,
      // We consider this to be an iteration (loop) of the animation
      if (_elapsedTimeInState > animLength) {
        StateIterated(this, new AnimatorStateEventArgs(_stateName, animator, stateInfo, layerIndex, controller));
        _elapsedTimeInState = 0f;
      }
    }

    /// <summary>
    /// No exit overload touches the timer; only entry resets it.
    /// </summary>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
      StateExited(this, new AnimatorStateEventArgs(_stateName, animator, stateInfo, layerIndex, AnimatorControllerPlayable.Null));
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex,
        AnimatorControllerPlayable controller) {
      StateExited(this, new AnimatorStateEventArgs(_stateName, animator, stateInfo, layerIndex, controller));
    }

    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
      StateMoved(this, new AnimatorStateEventArgs(_stateName, animator, stateInfo, layerIndex, AnimatorControllerPlayable.Null));
    }

    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex,
        AnimatorControllerPlayable controller) {
      StateMoved(this, new AnimatorStateEventArgs(_stateName, animator, stateInfo, layerIndex, controller));
    }

    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
      StateIKd(this, new AnimatorStateEventArgs(_stateName, animator, stateInfo, layerIndex, AnimatorControllerPlayable.Null));
    }

    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex,
        AnimatorControllerPlayable controller) {
      StateIKd(this, new AnimatorStateEventArgs(_stateName, animator, stateInfo, layerIndex, controller));
    }

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
      StateMachineEntered(this, new AnimatorStateMachineEventArgs(animator, stateMachinePathHash, AnimatorControllerPlayable.Null));
    }

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash,
        AnimatorControllerPlayable controller) {
      StateMachineEntered(this, new AnimatorStateMachineEventArgs(animator, stateMachinePathHash, controller));
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
      StateMachineExited(this, new AnimatorStateMachineEventArgs(animator, stateMachinePathHash, AnimatorControllerPlayable.Null));
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash,
        AnimatorControllerPlayable controller) {
      StateMachineExited(this, new AnimatorStateMachineEventArgs(animator, stateMachinePathHash, controller));
    }
  }
}

/*
 * Base for animator behaviours that run a chosen action on any of several state events, picked in
 * the Inspector list _states. Subclasses override StateAction and StateMachineAction; the base
 * versions only call the empty initialization hook. On each update, whole loops are found from the
 * integer part of normalizedTime, which drives loop, first-end and random-iteration triggers. A
 * per-loop position check fires at set fractions or seconds within each loop. The Iterations and
 * TriggerPosition objects keep their counters across state entries, and only the position markers
 * are re-armed on entry.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Animations {
  public class BaseAnimBehaviour : StateMachineBehaviour {
    public enum State {
      OnStateMachineEnter,
      OnStateMachineExit,
      OnStateEnter,
      OnStateUpdate,
      OnStateExit,
      OnStateLoop,
      OnStateIterations,
      OnStatePosition,
      OnStateEnd,
      OnStateMove,
      OnStateIK
    }

    [SerializeField] [FormerlySerializedAs("m_states")]
    public List<State> _states = new List<State> {State.OnStateEnter};

    [SerializeField] [FormerlySerializedAs("m_iterations")]
    public Iterations _iterations = new Iterations();

    [SerializeField] [FormerlySerializedAs("m_triggerPosition")]
    public TriggerPosition _triggerPosition = new TriggerPosition();

    /// <summary>
    /// Set on every HasState call; it only caches the list count for that loop.
    /// </summary>
    public int _statesCount;

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
      if (HasState(State.OnStateMachineEnter)) {
        StateMachineAction(animator, stateMachinePathHash, State.OnStateMachineEnter);
      }
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
      if (HasState(State.OnStateMachineExit)) {
        StateMachineAction(animator, stateMachinePathHash, State.OnStateMachineExit);
      }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
      // Markers are re-armed on entry only when position triggers are enabled; this also refreshes
      // the cached marker count.
      if (HasState(State.OnStatePosition)) {
        _triggerPosition.Initialize();
      }

      if (HasState(State.OnStateEnter)) {
        StateAction(animator, stateInfo, layerIndex, State.OnStateEnter);
      }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
      // Loop tracking is skipped entirely unless a loop-related event is selected.
      if (HasState(State.OnStateLoop) ||
          HasState(State.OnStateIterations) ||
          HasState(State.OnStatePosition) ||
          HasState(State.OnStateEnd)) {
        // Example: normalizedTime 2.3 gives iteration 2. After the state is re-entered, the value
        // drops back to 0, and the stored number from the previous visit makes that count as a new
        // iteration.
        var iteration = Mathf.FloorToInt(stateInfo.normalizedTime);

        var newIteration = iteration != _iterations.Iteration;

        // Checked before the loop handling below, so markers see the new-iteration flag on the
        // frame the loop wraps.
        if (HasState(State.OnStatePosition)
            && _triggerPosition.Triggered(stateInfo, newIteration)) {
          StateAction(animator, stateInfo, layerIndex, State.OnStatePosition);
        }

        if (newIteration) {
          OnStateLoop(animator, stateInfo, layerIndex, iteration);
        }
      }

      if (HasState(State.OnStateUpdate)) {
        StateAction(animator, stateInfo, layerIndex, State.OnStateUpdate);
      }
    }

    /// <summary>
    /// Storing the iteration also counts down the random iteration counter, even when iteration is
    /// 0.
    /// </summary>
    protected virtual void OnStateLoop(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, int iteration) {
      _iterations.Iteration = iteration;

      if (iteration > 0) {
        if (HasState(State.OnStateLoop)) {
          StateAction(animator, stateInfo, layerIndex, State.OnStateLoop);
        }

        // Iteration 1 means the first full play-through has finished, so OnStateEnd fires once per
        // pass from 0 to 1.
        if (iteration == 1 && HasState(State.OnStateEnd)) {
          StateAction(animator, stateInfo, layerIndex, State.OnStateEnd);
        }
      }

      if (HasState(State.OnStateIterations) && _iterations.Triggered) {
        StateAction(animator, stateInfo, layerIndex, State.OnStateIterations);
      }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
      if (HasState(State.OnStateExit)) {
        StateAction(animator, stateInfo, layerIndex, State.OnStateExit);
      }
    }

    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
      if (HasState(State.OnStateMove)) {
        StateAction(animator, stateInfo, layerIndex, State.OnStateMove);
      }
    }

    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
      if (HasState(State.OnStateIK)) {
        StateAction(animator, stateInfo, layerIndex, State.OnStateIK);
      }
    }

    protected virtual void StateMachineInitializeBehavior() {
    }

    protected virtual void StateMachineAction(Animator animator, int stateMachinePathHash, State state) {
      StateMachineInitializeBehavior();
    }

    protected virtual void StateAction(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, State state) {
      StateMachineInitializeBehavior();
    }

    /// <summary>
    /// Linear scan; the list is small and set in the Inspector.
    /// </summary>
    public bool HasState(State state) {
      _statesCount = _states.Count;
      for (int i = 0; i < _statesCount; i++) {
        if (_states[i] == state) {
          return true;
        }
      }

      return false;
    }

    [System.Serializable]
    public class Iterations {
      [SerializeField] [FormerlySerializedAs("m_min")]
      public int _min = 1;

      [SerializeField] [FormerlySerializedAs("m_max")]
      public int _max = 2;

      int _iteration;
      int _iterationsRequired;
      bool _initialized;

      /// <summary>
      /// Reading this property can consume the countdown. It is set up lazily on the first read,
      /// which comes after the first decrement. So with a draw of 2, it fires on the third counted
      /// loop, then draws again.
      /// </summary>
      public bool Triggered {
        get {
          if (!_initialized) {
            Initialize();
          }

          if (_iterationsRequired <= 0) {
            _iterationsRequired = Random.Range(_min, _max + 1);
            return true;
          }

          return false;
        }
      }

      public int Iteration {
        get { return _iteration; }
        set {
          _iteration = value;
          _iterationsRequired--;
        }
      }

      /// <summary>
      /// Example: _min 1 and _max 2 draw either 1 or 2.
      /// </summary>
      void Initialize() {
        _initialized = true;
        _iterationsRequired = Random.Range(_min, _max + 1);
      }
    }

    [System.Serializable]
    public class TriggerPosition {
      public enum Mode {
        Percent,
        Time
      }

      [SerializeField] [FormerlySerializedAs("m_mode")]
      public Mode _mode = Mode.Percent;

      [SerializeField] [FormerlySerializedAs("m_values")]
      public List<Value> _values = new List<Value>();

      int _valuesCount;

      public void Initialize() {
        // The count is cached here and used by Triggered, so values added later are ignored until
        // the next Initialize.
        _valuesCount = _values.Count;

        if (_values != null) {
          for (int i = 0; i < _valuesCount; i++) {
            _values[i].Initialize();
          }
        }
      }

      /// <summary>
      /// Example: normalizedTime 2.3 and length 4 give 0.3 in Percent mode, and (9.2 % 4) = 1.2 s
      /// in Time mode.
      /// </summary>
      public bool Triggered(AnimatorStateInfo stateInfo, bool newIteration) {
        float time = 0f;
        switch (_mode) {
          case Mode.Percent:
            time = stateInfo.normalizedTime % 1f;
            break;

          case Mode.Time:
            time = (stateInfo.normalizedTime * stateInfo.length) % stateInfo.length;
            break;
        }

        if (_values != null) {
          // All markers re-arm at the start of a new loop, including those not reached below.
          if (newIteration) {
            for (int i = 0; i < _valuesCount; i++) {
              _values[i].Initialize();
            }
          }

          // Returns at the first marker that fires, so at most one position action runs per frame.
          // Other markers already passed fire on later frames.
          for (int i = 0; i < _valuesCount; i++) {
            if (_values[i].Triggered(stateInfo, newIteration, time)) {
              return true;
            }
          }
        }

        return false;
      }

      [System.Serializable]
      public class Value {
        [SerializeField] [FormerlySerializedAs("m_value")]
        public float _value = 0.5f;

        bool _triggered;

        public void Initialize() {
          _triggered = false;
        }

        /// <summary>
        /// A marker fires once when the loop time first reaches or passes its value, then stays
        /// silent until re-armed.
        /// </summary>
        public bool Triggered(AnimatorStateInfo stateInfo, bool newIteration, float time) {
          if (newIteration) {
            _triggered = false;
          }

          if (!_triggered && _value <= time) {
            _triggered = true;
            return true;
          }

          return false;
        }
      }
    }
  }
}

/*
 * Base class for state machine behaviours that route Unity's animator callbacks to two overridable
 * hooks, StateMachineAction and StateAction, but only for the callbacks listed in m_states. It
 * also derives extra events from OnStateUpdate: a new whole number of normalizedTime counts as a
 * loop, and the first such loop also counts as the state's end. A randomly chosen number of loops
 * raises OnStateIterations, and set points within each loop raise OnStatePosition. The
 * StateIterations and StateTriggerPosition objects keep this per-loop state between updates. Each
 * instance records the hash of the state or state machine it last entered, so FindBehaviourOnState
 * can pick the instance that belongs to a given state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.MasteryAnimationBehaviours
{
    public class BaseBehaviour : StateMachineBehaviour
    {
        /// <summary>
        /// Callbacks a behaviour can react to. OnStateLoop, OnStateIterations, OnStatePosition and
        /// OnStateEnd have no Unity callback of their own; they are derived in OnStateUpdate.
        /// </summary>
        public enum State
        {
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
        
        /// <summary>
        /// Counts loops and reports through Triggered when a randomly chosen number of them has
        /// passed, then draws a new number.
        /// </summary>
        [Serializable]
        public class StateIterations
        {
            [SerializeField] internal int m_min = 1;
            [SerializeField] internal int m_max = 2;
            [SerializeField] internal bool m_randomStart;

            private int m_iteration;
            private int m_iterationsRequired;
            private bool m_initialized;

            public int Min { get { return m_min; } set { m_min = value; } }
            public int Max { get { return m_max; } set { m_max = value; } }
            public bool RandomStart { get { return m_randomStart; } set { m_randomStart = value; } }

            public bool Triggered
            {
                get
                {
                    if (!m_initialized)
                    {
                        Initialize();
                    }
                    if (m_iterationsRequired <= 0)
                    {
                        // Integer Random.Range excludes its upper bound, so m_max + 1 makes Max
                        // reachable: the defaults 1 and 2 give 1 or 2. A read of Triggered that
                        // returns true also rolls the next count.
                        m_iterationsRequired = UnityEngine.Random.Range(m_min, m_max + 1);
                        return true;
                    }
                    return false;
                }
            }

            public int Iteration
            {
                get { return m_iteration; }
                // Each assignment counts down one loop, whatever value is assigned; OnStateLoop
                // assigns once per new iteration.
                set
                {
                    m_iteration = value;
                    m_iterationsRequired--;
                }
            }

            /// <summary>
            /// Runs lazily on the first read of Triggered, so any countdown from assignments made
            /// before that read is overwritten by the fresh draw.
            /// </summary>
            private void Initialize()
            {
                m_initialized = true;
                m_iterationsRequired = UnityEngine.Random.Range(m_min, m_max + 1);
                if (m_randomStart)
                {
                    // RandomStart shortens only the first count, by 0 to Min loops; for example,
                    // Min 1 and a draw of 2 leaves 1 or 2. Later counts use the plain range.
                    m_iterationsRequired -= UnityEngine.Random.Range(0, m_min + 1);
                }
            }
        }

        /// <summary>
        /// Fires OnStatePosition when the play position within the current loop reaches each listed
        /// value, once per value per loop.
        /// </summary>
        [Serializable]
        public class StateTriggerPosition
        {
            public enum StateMode { Percent, Time }
            
            [Serializable]
            public class StateValue
            {
                [SerializeField] internal float m_value = 0.5f; // percent (0 to 1) or time

                private bool m_triggered;

                public float Value { get { return m_value; } set { m_value = value; } }

                public void Initialize()
                {
                    m_triggered = false;
                }

                /// <summary>
                /// Fires once when time first reaches m_value and stays silent until newIteration
                /// clears the flag, so a point is hit on the first update at or past it rather than
                /// exactly on it.
                /// </summary>
                public bool Triggered(AnimatorStateInfo stateInfo, bool newIteration, float time)
                {
                    if (newIteration) { m_triggered = false; }

                    if (!m_triggered && m_value <= time)
                    {
                        m_triggered = true;
                        return true;
                    }
                    return false;
                }
            }

            [SerializeField] internal StateMode m_mode;
            [SerializeField] internal List<StateValue> m_values = new List<StateValue>();

            public List<StateValue> Values { get { return m_values; } }
            public StateMode Mode { get { return m_mode; } set { m_mode = value; } }

            /// <summary>
            /// Clears every point's fired flag; OnStateEnter calls it so points can fire again
            /// after the state is re-entered.
            /// </summary>
            public void Initialize()
            {
                if (m_values != null)
                {
                    for (int i = 0, imax = m_values.Count; i < imax; i++)
                    {
                        m_values[i].Initialize();
                    }
                }
            }

            public bool Triggered(AnimatorStateInfo stateInfo, bool newIteration)
            {
                float time = 0;
                switch (m_mode)
                {
                    case StateMode.Percent:
                        // Percent keeps only the fraction of normalizedTime, so 2.3 becomes 0.3; a
                        // value of 1 or more can never be reached.
                        time = stateInfo.normalizedTime % 1;
                        break;
                    case StateMode.Time:
                        // Time converts to seconds into the current loop: normalizedTime 1.5 on a
                        // 2 s clip gives 3 % 2 = 1 s.
                        time = (stateInfo.normalizedTime * stateInfo.length) % (stateInfo.length);
                        break;
                }
                // A new loop clears every point before the check, including points after the one
                // that fires first.
                if (newIteration) { Initialize(); }
                if (m_values != null)
                {
                    for (int i = 0, imax = m_values.Count; i < imax; i++)
                    {
                        // Stops at the first point that fires, so the later points are not checked
                        // on that update.
                        if (m_values[i].Triggered(stateInfo, newIteration, time))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

        }

        /// <summary>
        /// Defaults to reacting only on entering a state.
        /// </summary>
        [SerializeField] internal List<State> m_states = new List<State>
        {
            State.OnStateEnter
        };
        [SerializeField] internal StateIterations m_stateIterations = new StateIterations();
        [SerializeField] internal StateTriggerPosition m_stateTriggerPosition = new StateTriggerPosition();

        /// <summary>
        /// Hash of the state (fullPathHash) or state machine this instance last entered.
        /// FindBehaviourOnState matches on it, and it stays 0 until an enter callback runs.
        /// </summary>
        private int m_hash;

        public List<State> States { get { return m_states; } }
        public StateIterations Iterations { get { return m_stateIterations; } }
        public StateTriggerPosition TriggerPosition { get { return m_stateTriggerPosition; } }

        public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
        {
            m_hash = stateMachinePathHash;
            if (HasState(State.OnStateMachineEnter))
            {
                StateMachineAction(animator, stateMachinePathHash, State.OnStateMachineEnter);
            }
        }

        public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
        {
            if (HasState(State.OnStateMachineExit))
            {
                StateMachineAction(animator, stateMachinePathHash, State.OnStateMachineExit);
            }
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Recording the hash on every enter lets other behaviours' FindBehaviourOnState tell
            // which state this instance belongs to.
            m_hash = stateInfo.fullPathHash;
            // Points are reset on entry so that points fired during an earlier visit can fire
            // again, even when the new visit does not register as a new loop.
            if (HasState(State.OnStatePosition))
            {
                m_stateTriggerPosition.Initialize();
            }
            if (HasState(State.OnStateEnter))
            {
                StateAction(animator, stateInfo, layerIndex, State.OnStateEnter);
            }
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Iteration tracking runs only when one of the derived callbacks is listed; otherwise
            // Iteration is never updated.
            if (HasState(State.OnStateLoop) || HasState(State.OnStateIterations) || HasState(State.OnStatePosition) || HasState(State.OnStateEnd))
            {
                // The whole part of normalizedTime is the loop number, so 2.4 gives 2. Any change
                // from the stored Iteration counts as a new loop, including a drop to 0 when the
                // state is re-entered.
                int iteration = Mathf.FloorToInt(stateInfo.normalizedTime);
                bool newIteration = iteration != m_stateIterations.Iteration;

                // Position is checked before OnStateLoop updates Iteration, so on the frame a loop
                // starts, the position action runs before the loop, end and iteration actions.
                if (HasState(State.OnStatePosition) && m_stateTriggerPosition.Triggered(stateInfo, newIteration))
                {
                    StateAction(animator, stateInfo, layerIndex, State.OnStatePosition);
                }

                if (newIteration)
                {
                    OnStateLoop(animator, stateInfo, layerIndex, iteration);
                }
            }
            // The OnStateUpdate action runs last, after any derived actions from the same frame.
            if (HasState(State.OnStateUpdate))
            {
                StateAction(animator, stateInfo, layerIndex, State.OnStateUpdate);
            }
        }

        // The following feature is for non-looping clips. Though they would not reach the 2nd iteration,
        // this method will trigger the "OnStateEnd" state appropriately before triggering
        // the "OnStateIterations" state.
        protected virtual void OnStateLoop(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, int iteration)
        {
            // This assignment counts down StateIterations before Triggered is read below.
            m_stateIterations.Iteration = iteration;
            // Iteration 0, as when a re-entered state restarts, counts toward OnStateIterations
            // but fires no loop or end action.
            if (iteration > 0)
            {
                if (HasState(State.OnStateLoop))
                {
                    StateAction(animator, stateInfo, layerIndex, State.OnStateLoop);
                }
                if (iteration == 1 && HasState(State.OnStateEnd))
                {
                    StateAction(animator, stateInfo, layerIndex, State.OnStateEnd);
                }
            }
            // The && keeps Triggered, which changes the countdown when read, from running unless
            // OnStateIterations is listed.
            if (HasState(State.OnStateIterations) && m_stateIterations.Triggered)
            {
                StateAction(animator, stateInfo, layerIndex, State.OnStateIterations);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (HasState(State.OnStateExit))
            {
                StateAction(animator, stateInfo, layerIndex, State.OnStateExit);
            }
        }

        public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (HasState(State.OnStateMove))
            {
                StateAction(animator, stateInfo, layerIndex, State.OnStateMove);
            }
        }

        public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (HasState(State.OnStateIK))
            {
                StateAction(animator, stateInfo, layerIndex, State.OnStateIK);
            }
        }

        /// <summary>
        /// The default hooks do nothing; subclasses override the one or both they need.
        /// StateMachineAction receives only the two state machine callbacks, and StateAction
        /// receives all the others.
        /// </summary>
        protected virtual void StateMachineAction(Animator animator, int stateMachinePathHash, State state) { }
        protected virtual void StateAction(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, State state) { }

        /// <summary>
        /// A linear scan of m_states that runs several times per update; a duplicate entry changes
        /// nothing.
        /// </summary>
        public bool HasState(State state)
        {
            for (int i = 0, imax = m_states.Count; i < imax; i++)
            {
                if (m_states[i] == state)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Searches every behaviour of type T on the animator's controller and returns the first
        /// whose recorded hash equals hash. It returns null if none has entered that state or state
        /// machine yet, and the random weighted behaviours then look it up again on their next
        /// call.
        /// </summary>
        protected T FindBehaviourOnState<T>(Animator animator, int hash) where T : BaseBehaviour
        {
            var syncers = animator.GetBehaviours<T>();
            for (int i = 0, imax = syncers.Length; i < imax; i++)
            {
                if (syncers[i].m_hash == hash)
                {
                    return syncers[i];
                }
            }
            return null;
        }
    }
}

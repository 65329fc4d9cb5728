/*
 * Turns idle-time prompts from the shared inactivity service into attract sequences chosen by
 * state. Setup registers timed handlers. The State setter restarts the timer and picks which
 * registered sequence the handlers run. A handler whose state check passes starts a sequence that
 * pauses the timer, runs the state's promise factory and resumes the timer. Restart cancels that
 * sequence.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Mastery.Reading.SlimeTime.GameWorld;
using CYDAVIK.Mastery.Reading.SlimeTime.PlayerData;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Inactivity {

    internal class SlimeTimeInactivityService : ISlimeTimeInactivityService {

        [Inject]
        protected IInactivityService InactivityService { get; private set; }

        [Inject]
        protected IGameAudioService GameAudioService { get; private set; }

        [Inject]
        protected IPlayerDataService PlayerDataService { get; private set; }

        [Inject]
        protected IGameCoroutineService GameCoroutineService { get; private set; }

        public IGameWorldController WorldController { get; set; }

        public long IdleTime => InactivityService.InactivityTimer;

        /// <summary>
        /// Handlers are added at 0.1, 4.9, 2, 4, 20 and 30, and only the last passes true. Each
        /// handler filters on the state: WA immediate states react at 0.1, Knob at 4.9 and
        /// DoneButton at 2. Every other state except Maintain reacts at 4. At 20 and 30, every
        /// state except Maintain reacts. CancelTimer runs only after all prompts are added.
        /// </summary>
        public void Setup() {
            InactivityService.AddPrompt(.1f, false, HandleInactivityWAImmediate);
            InactivityService.AddPrompt(4.9f, false, HandleInactivityKnob);
            InactivityService.AddPrompt(2f, false, HandleInactivityDoneButton);
            InactivityService.AddPrompt(4, false, HandleInactivityFirst);
            InactivityService.AddPrompt(20f, false, HandleInactivity);
            InactivityService.AddPrompt(30f, true, HandleInactivity);
            InactivityService.CancelTimer();
        }

        /// <summary>
        /// Dictionary.Add throws if the state already has a sequence, so each state gets exactly
        /// one.
        /// </summary>
        public void SetStateSequence(InactivityState state, Func<IPromise> sequence) {
            _stateSequenceDict.Add(state, sequence);
        }

        public InactivityState State {
            get => _inactivityState;
            set {
                // Restart runs before validation, so even a rejected value cancels the running
                // sequence and restarts the timer. A WA immediate value passes true, which keeps a
                // current immediate state. Any other value first demotes a pending immediate state
                // to its idle form.
                bool intentional =
                value == InactivityState.WA0Immediate ||
                value == InactivityState.WA1Immediate ||
                value == InactivityState.WA2Immediate;
                Restart(intentional);

                // Maintain needs no sequence because every handler returns early for it. Other
                // states without a sequence are logged, and the old state is kept.
                if (value != InactivityState.Maintain && !_stateSequenceDict.ContainsKey(value)) {
                    Debug.LogError($"No inactivity sequence for state {value}");
                    return;
                }
                _inactivityState = value;
            } 
        }

        /// <summary>
        /// Example: with state WA2Immediate, Restart() cancels the sequence, kills
        /// ST_IP_AttractWiggle coroutines, restarts the timer and sets WA2Idle. Restart(true)
        /// leaves WA2Immediate in place.
        /// </summary>
        public void Restart(bool immediate = false) {
            _currentSequence.RequestCancel();
            GameCoroutineService.KillAll("ST_IP_AttractWiggle");
            InactivityService.RestartTimer();
            if (!immediate) {
                if (_inactivityState == InactivityState.WA0Immediate) {
                    _inactivityState = InactivityState.WA0Idle;
                }
                else if (_inactivityState == InactivityState.WA1Immediate) {
                    _inactivityState = InactivityState.WA1Idle;
                }
                else if (_inactivityState == InactivityState.WA2Immediate) {
                    _inactivityState = InactivityState.WA2Idle;
                }
            }
        }

        public void Dispose() {
            InactivityService.Dispose();
        }

        /// <summary>
        /// Returns a resolved promise at once rather than the sequence. The sequence is kept in
        /// _currentSequence, where Restart can cancel it.
        /// </summary>
        protected IPromise HandleInactivity() {
            if (_inactivityState == InactivityState.Maintain) return Promise.Resolved();
            List<Func<IPromise>> sequence = new () {
                PauseTimer,
                _stateSequenceDict[_inactivityState],
                ResumeTimer,
            };
            _currentSequence = PromiseUtilities.Sequence(sequence);
            return Promise.Resolved();
        }

        protected IPromise HandleInactivityFirst() {
            if (_inactivityState == InactivityState.Maintain || _inactivityState == InactivityState.DoneButton || _inactivityState == InactivityState.Knob) return Promise.Resolved();
            List<Func<IPromise>> sequence = new () {
                PauseTimer,
                _stateSequenceDict[_inactivityState],
                ResumeTimer,
            };
            _currentSequence = PromiseUtilities.Sequence(sequence);
            return Promise.Resolved();
        }

        protected IPromise HandleInactivityDoneButton() {
            if (_inactivityState != InactivityState.DoneButton ) return Promise.Resolved();
            List<Func<IPromise>> sequence = new () {
                PauseTimer,
                _stateSequenceDict[_inactivityState],
                ResumeTimer,
            };
            _currentSequence = PromiseUtilities.Sequence(sequence);
            return Promise.Resolved();
        }

        protected IPromise HandleInactivityKnob() {
            if (_inactivityState != InactivityState.Knob) return Promise.Resolved();
            List<Func<IPromise>> sequence = new () {
                PauseTimer,
                _stateSequenceDict[_inactivityState],
                ResumeTimer,
            };
            _currentSequence = PromiseUtilities.Sequence(sequence);
            return Promise.Resolved();
        }

        /// <summary>
        /// Runs the immediate sequence, then demotes the state so later prompts use the idle one.
        /// Example: WA1Immediate fires at 0.1 and becomes WA1Idle, and the prompts at 4 and 20 then
        /// run WA1Idle's sequence.
        /// </summary>
        protected IPromise HandleInactivityWAImmediate() {
            if (_inactivityState != InactivityState.WA0Immediate &&
                _inactivityState != InactivityState.WA1Immediate &&
                _inactivityState != InactivityState.WA2Immediate) return Promise.Resolved();
            List<Func<IPromise>> sequence = new () {
                PauseTimer,
                _stateSequenceDict[_inactivityState],
                ResumeTimer,
            };
            _currentSequence = PromiseUtilities.Sequence(sequence);
            if (_inactivityState == InactivityState.WA0Immediate) _inactivityState = InactivityState.WA0Idle; 
            else if (_inactivityState == InactivityState.WA1Immediate) _inactivityState = InactivityState.WA1Idle; 
            else if (_inactivityState == InactivityState.WA2Immediate) _inactivityState = InactivityState.WA2Idle; 
            return Promise.Resolved();
        }

        private IPromise PauseTimer() {
            InactivityService.PauseTimer(true);
            return Promise.Resolved();
        }

        private IPromise ResumeTimer() {
            InactivityService.PauseTimer(false);
            return Promise.Resolved();
        }

        private readonly Dictionary<InactivityState, Func<IPromise>> _stateSequenceDict = new();
        /// <summary>
        /// Starts as a pending promise so the first Restart has something to cancel.
        /// </summary>
        private IPromise _currentSequence = new Promise();
        private InactivityState _inactivityState;

    }

}

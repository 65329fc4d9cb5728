/*
 * Links WordBird game states to the shared inactivity timer. Setup registers timed prompts, game
 * code registers one promise-returning sequence per InactivityState through SetStateSequence, and
 * then sets State. When a prompt fires and its handler accepts the current state, the handler
 * chains pause timer, the state's sequence and resume timer into _currentSequence. Setting State
 * or calling Restart cancels that chain and restarts the timer, so input or a state change
 * interrupts a playing prompt. WorldController should be set before Restart is called without
 * fromSet, because that path can read the bird house and the level from it.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Promises.V1;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Mastery.Reading.Utilities;
using UnityEngine;
using CYDAVIK.Mastery.Reading.WordBird.GameWorld;
using CYDAVIK.Mastery.Reading.WordBird.PlayerData;
using Promise = CYDAVIK.Promises.V1.Core.Promise;
using IPromise = CYDAVIK.Promises.V1.Interfaces.IPromise;

namespace CYDAVIK.Mastery.Reading.WordBird.Inactivity
{
	/// <summary>
	/// Sets up inactivity prompts and handlers specific to WordBird
	/// </summary>
	internal class WordBirdInactivityService : IWordBirdInactivityService
    {
        [Inject]
        protected IInactivityService InactivityService { get; private set; }
        [Inject]
        protected IGameAudioService GameAudioService { get; private set; }
        [Inject]
        protected IPlayerDataService PlayerDataService { get; private set; }
        
        /// <summary>
        /// Time since the last input was triggered
        /// </summary>
        public long IdleTime { get { return InactivityService.InactivityTimer; } }

        /// <summary>
        /// Sets up inactivity prompts
        /// </summary>
        public void Setup()
        {
            // Each handler checks the current state and just resolves when it does not match, so
            // several prompts can be registered without clashing; the state-specific handlers get
            // the short prompts and the general handler the three later ones.
            InactivityService.AddPrompt(2, false, HandleInactivityTutorialDoneButtonAndBlend);
            // Done button pointer hover
            InactivityService.AddPrompt(1, false, HandleInactivityPendulumAndDoneButton);
            // elicit response
            InactivityService.AddPrompt(7, false, HandleInactivity);
            // elicit answer
            InactivityService.AddPrompt(20, false, HandleInactivity);
            // Telling the student the answer
            InactivityService.AddPrompt(30, true, HandleInactivity);
            // The timer is cancelled after registration, so no prompt fires until Restart or the
            // State setter restarts it.
            InactivityService.CancelTimer();
        }

        /// <summary>
        /// Maps each state to the sequence factory run when a matching prompt fires; a state with
        /// no entry is refused by the State setter, which keeps the handlers' dictionary lookups
        /// valid.
        /// </summary>
        readonly Dictionary<InactivityState, Func<IPromise>> _stateSequenceDict
				= new Dictionary<InactivityState, Func<IPromise>>();

		/// <summary>
		/// Sets a sequence to be triggered for a given inactivity state
		/// </summary>
		/// <param name="state"></param>
		/// <param name="sequence"></param>
		public void SetStateSequence(InactivityState state, Func<IPromise> sequence)
		{
			// Replaces any sequence already registered for the same state.
			_stateSequenceDict[state] = sequence;
		}
		
		// The current inactivity state
		private InactivityState _inactivityState = InactivityState.None;
		/// <summary>
		/// Starts as a new promise, so the first RequestCancel in Restart has something to act on.
		/// </summary>
		private IPromise _currentSequence = new Promise();

		// Current Inactivity State
		public InactivityState State
		{
			get { return _inactivityState; }
			set
			{
				// Restart runs before validation, so even a refused value cancels the running
				// sequence and restarts the timer while the previous state is kept.
				Restart(true);

				// None needs no sequence; any other value must already be registered through
				// SetStateSequence.
				if (value != InactivityState.None && !_stateSequenceDict.ContainsKey(value))
				{
					Debug.LogError(string.Format("No inactivity sequence for state {0}", value));
					return;
				}

				_inactivityState = value;
			}
		}

		/// <summary>
		/// Restarts the inactivity timer
		/// </summary>
		public void Restart(bool fromSet = false)
		{
			_currentSequence.RequestCancel();
			InactivityService.RestartTimer();
			// Only on a direct call (not from the State setter), in a non-tutorial, non-bonus
			// build round whose GetWALevel is not 2, are all bird house box lights turned back on.
			if (!fromSet && PlayerDataService.IsBuildGame && !PlayerDataService.IsTutorialRound && !PlayerDataService.IsBonusRound && WorldController.WordBirdGameplayControllerBase.GetWALevel != 2)
				WorldController.BirdHouse.EnableAllBoxLights();
		}
        
        public void Dispose()
        {
            InactivityService.Dispose();
        }
        
        
        /// <summary>
        /// Handles Inactivity with pause 
        /// </summary>
        /// <returns></returns>
        protected IPromise HandleInactivity()
        {
            // With no state there is nothing to play, so the prompt passes.
            if (_inactivityState == InactivityState.None) return Promise.Resolved();
            
            // Pause, sequence and resume run in that order so the timer holds still while the
            // prompt plays. The handler itself resolves at once, and the chain is kept only in
            // _currentSequence, where Restart can cancel it.
            var arrayOfEnums = new List<Func<IPromise>> { PauseTimer, _stateSequenceDict[_inactivityState], ResumeTimer };
            _currentSequence = PromiseUtilities.Sequence(arrayOfEnums);
            return Promise.Resolved();
        }

        protected IPromise HandleInactivityPendulumAndDoneButton()
        {
            // Acts only in the PendulumSubsequent or DoneButton states, with the same pause,
            // sequence and resume chain.
            if (_inactivityState != InactivityState.PendulumSubsequent && _inactivityState != InactivityState.DoneButton)
                return Promise.Resolved();
            
            var arrayOfEnums = new List<Func<IPromise>> { PauseTimer, _stateSequenceDict[_inactivityState], ResumeTimer };
            _currentSequence = PromiseUtilities.Sequence(arrayOfEnums);
            return Promise.Resolved();
        }

        protected IPromise HandleInactivityTutorialDoneButtonAndBlend()
        {
            // Acts only in the TutorialTapCheckMark or Blend states, with the same chain as the
            // other handlers.
            if (_inactivityState != InactivityState.TutorialTapCheckMark && _inactivityState != InactivityState.Blend)
                return Promise.Resolved();
            
            var arrayOfEnums = new List<Func<IPromise>> { PauseTimer, _stateSequenceDict[_inactivityState], ResumeTimer };
            _currentSequence = PromiseUtilities.Sequence(arrayOfEnums);
            return Promise.Resolved();
        }
        
        private IPromise PauseTimer()
        {
            InactivityService.PauseTimer(true);
            return Promise.Resolved();
        }
        private IPromise ResumeTimer()
        {
            InactivityService.PauseTimer(false);
            return Promise.Resolved();
        }

        public IGameWorldController WorldController { get; set; }
    }
}

/*
 * Tracks a game's lifecycle state and raises events as it moves. The Start and End methods each
 * call SetState, which raises StateChanged only when the state really changes. StartGame and
 * EndGame also raise GameStarted and GameEnded after the state change. WaitForGameStarted gives a
 * promise that resolves with the start arguments, either at once while a game is in progress or
 * when GameStarted next fires. That promise fails if the state moves to AwaitingAuthorization or
 * Destroyed first, or if cancellation is requested. The start arguments are kept only between
 * StartGame and the next state change.
 */
namespace CYDAVIK.GameSdk.V1.Games
{
    using CYDAVIK.GameSdk.V1.Enums;
    using CYDAVIK.GameSdk.V1.Events;
    using CYDAVIK.GameSdk.V1.Interfaces;
    using CYDAVIK.Promises.V1.Core;
    using CYDAVIK.Promises.V1.Core.Events;
    using CYDAVIK.Promises.V1.Interfaces;

    public class GameTransitionService : IGameTransitionService
    {       
        /// <summary>
        /// Holds the arguments of the current game start so a late WaitForGameStarted call can
        /// resolve with them; SetState clears it on every call.
        /// </summary>
        GameStartedEventArgs _gameStartedEventArgs;

        /// <summary>Occurs when current game state was changed.</summary>
        public event GameStateChangedHandler StateChanged;

        /// <summary>Occurs when game was started.</summary>
        public event GameStartedHandler GameStarted;

        /// <summary>Occurs when game was ended.</summary>
        public event GameEndedHandler GameEnded;

        /// <inheritdoc />
        public GameState CurrentState { get; private set; }

        /// <inheritdoc />
        public GameState PreviousState { get; private set; }

        /// <inheritdoc />
        public void StartLaunch()
        {
            SetState(GameState.Launching);
        }

        /// <inheritdoc />
        public void EndLaunch()
        {
            SetState(GameState.AwaitingAuthorization);
        }

        /// <inheritdoc />
        public void StartGame(GameStartedEventArgs eventArgs)
        {
            SetState(GameState.GameInProgress);
            // Must come after SetState, which would otherwise clear the value just stored.
            _gameStartedEventArgs = eventArgs;
            GameStarted?.Invoke(this, eventArgs);
        }

        /// <inheritdoc />
        public void EndGame(GameEndedEventArgs eventArgs)
        {
            // Returning to AwaitingAuthorization also fails any WaitForGameStarted promise still
            // pending.
            SetState(GameState.AwaitingAuthorization);
            GameEnded?.Invoke(this, eventArgs);
        }

        /// <inheritdoc />
        public void StartDestroy()
        {
            SetState(GameState.GettingDestroyed);
        }

        /// <inheritdoc />
        public void EndDestroy()
        {
            SetState(GameState.Destroyed);
        }

        /// <inheritdoc />
        public IPromise<GameStartedEventArgs> WaitForGameStarted()
        {
            var promise = new Promise<GameStartedEventArgs>();

            // A waiter subscribes to the events only when no game is in progress; otherwise it is
            // resolved at once below.
            if (CurrentState != GameState.GameInProgress)
            {
                // These local functions capture this promise, so each call to WaitForGameStarted
                // gets its own handlers that can be removed separately.
                void RemoveListeners()
                {
                    GameStarted -= OnGameStarted;
                    StateChanged -= OnStateChanged;
                    promise.CancelRequested -= OnPromisedCanceled;
                }

                void OnGameStarted(object sender, GameStartedEventArgs eventArgs)
                {
                    ResolvePromise(eventArgs);
                }

                void OnPromisedCanceled(object sender, PromiseCancelRequestedEventArgs e)
                {
                    FailPromise("Promise canceled");
                }

                void OnStateChanged(object sender, GameStateChangedEventArgs eventArgs)
                {
                    // Only these two states end the wait; Launching, GameInProgress and
                    // GettingDestroyed are ignored, and GameStarted settles the GameInProgress
                    // case.
                    switch (eventArgs.CurrentState)
                    {
                        case GameState.AwaitingAuthorization:
                        case GameState.Destroyed:
                            FailPromise($"Game state changed: {eventArgs.PreviousState} => {eventArgs.CurrentState}");
                            break;
                    }
                }

                void ResolvePromise(GameStartedEventArgs eventArgs)
                {
                    RemoveListeners();

                    // Removing the listeners first and checking for Pending keeps the promise from
                    // being settled twice when events arrive back to back.
                    if (promise.State == PromiseState.Pending)
                    {
                        promise.Resolve(eventArgs);
                    }
                }

                void FailPromise(string reason)
                {
                    RemoveListeners();
                    
                    if (promise.State == PromiseState.Pending)
                    {
                        promise.Fail(new System.Exception(reason));
                    }
                }

                // StartGame raises StateChanged before GameStarted, and the handler ignores
                // GameInProgress, so a waiter resolves with the GameStarted arguments.
                GameStarted += OnGameStarted;
                StateChanged += OnStateChanged;
                promise.CancelRequested += OnPromisedCanceled;
            }
            else
            {
                // Resolves with the arguments stored by StartGame, since GameStarted will not fire
                // again for a game that is already running.
                promise.Resolve(_gameStartedEventArgs);
            }

            return promise;
        }

        private void SetState(GameState state)
        {
            // Cleared even when the state does not change, so calling StartGame twice stores only
            // the newer arguments.
            _gameStartedEventArgs = null;

            // Setting the state it already has raises no event and leaves PreviousState as it was.
            if (CurrentState != state)
            {
                PreviousState = CurrentState;
                CurrentState = state;

                // The event arguments take the new state first and the previous state second.
                StateChanged?.Invoke(this, new GameStateChangedEventArgs(CurrentState, PreviousState));
            }
        }

        [System.Obsolete("Use CYDAVIK.GameSdk.V1.Interfaces.IGameTransitionService.GameEnded")]
        public event GameQuitHandler DidQuit;

        [System.Obsolete("Use CYDAVIK.GameSdk.V1.Interfaces.IGameTransitionService.EndGame")]
        public void Quit(GameQuitEventArgs gameQuitEventArgs)
        {
            // Only raises DidQuit and does not change the state.
            DidQuit?.Invoke(this, gameQuitEventArgs);
        }
    }
}

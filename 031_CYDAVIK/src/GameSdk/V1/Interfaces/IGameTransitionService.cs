/*
 * Game lifecycle contract. Launch, game and destroy phases each have a start and an end call. It
 * exposes the current and previous GameState, events for state changes, game start and game end,
 * and a promise that resolves with the start arguments. The DidQuit event and Quit method are
 * Obsolete forms of GameEnded and EndGame.
 */
using System;
using CYDAVIK.GameSdk.V1.Enums;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface IGameTransitionService {
        event GameStateChangedHandler StateChanged;
        event GameStartedHandler GameStarted;
        event GameEndedHandler GameEnded;
        GameState CurrentState { get; }
        GameState PreviousState { get; }

        void StartLaunch();
        void EndLaunch();
        void StartGame(GameStartedEventArgs eventArgs);
        void EndGame(GameEndedEventArgs eventArgs);
        void StartDestroy();
        void EndDestroy();

        IPromise<GameStartedEventArgs> WaitForGameStarted();

        [Obsolete("Use CYDAVIK.GameSdk.V1.Interfaces.IGameTransitionService.GameEnded")]
        event GameQuitHandler DidQuit;

        [Obsolete("Use CYDAVIK.GameSdk.V1.Interfaces.IGameTransitionService.EndGame")]
        void Quit(GameQuitEventArgs gameQuitEventArgs);
    }
}

/*
 * Immutable arguments carrying the new game state and the one before it.
 */
using System;
using CYDAVIK.GameSdk.V1.Enums;

namespace CYDAVIK.GameSdk.V1.Events
{
    public class GameStateChangedEventArgs : EventArgs
    {
        public GameState CurrentState { get; }

        public GameState PreviousState { get; }

        /// <summary>
        /// Parameter order is current first, then previous, so swapping them silently inverts the
        /// transition.
        /// </summary>
        public GameStateChangedEventArgs(GameState currentState, GameState previousState)
        {
            CurrentState = currentState;
            PreviousState = previousState;
        }
    }
}

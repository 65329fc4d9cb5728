/*
 * Holds the arguments for a game quitting, namely a quit type and an optional exception. It is
 * marked obsolete in favour of GameEndedEventArgs.
 */
using System;

namespace CYDAVIK.GameSdk.V1.Events
{
    [Obsolete("Use CYDAVIK.GameSdk.V1.Events.GameEndedEventArgs")]
    public class GameQuitEventArgs : EventArgs
    {
        public GameQuitType QuitType { get; set; }
        public Exception Exception { get; set; }

        /// <summary>
        /// With no arguments the quit type is Complete and Exception stays null.
        /// </summary>
        public GameQuitEventArgs(GameQuitType gameQuitType = GameQuitType.Complete)
        {
            QuitType = gameQuitType;
        }

        public GameQuitEventArgs(GameQuitType gameQuitType, Exception exception)
        {
            QuitType = gameQuitType;
            Exception = exception;
        }
    }
}

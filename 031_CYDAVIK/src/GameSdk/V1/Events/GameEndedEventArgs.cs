using System;

namespace CYDAVIK.GameSdk.V1.Events
{
    /// <summary>
    /// Arguments for a game ending; Exception is set only by the constructors that take one.
    /// </summary>
    public class GameEndedEventArgs : EventArgs
    {
        public GameEndType EndType { get; }

        public Exception Exception { get; }

        public GameEndedEventArgs(GameEndType endType)
        {
            EndType = endType;
        }

        public GameEndedEventArgs(GameEndType endType, Exception exception)
        {
            EndType = endType;
            Exception = exception;
        }

        public GameEndedEventArgs(Exception exception)
        {
            // The exception constructor always reports GameEndType.Exception.
            EndType = GameEndType.Exception;
            Exception = exception;
        }
    }
}

/*
 * Game-ended arguments that add a score. The exception overload goes through the base constructor,
 * which sets EndType to Exception.
 */
using System;

namespace CYDAVIK.GameSdk.V1.Events
{
    public class TicketGameEndedEventArgs : GameEndedEventArgs
    {
        public int Score { get; }

        public TicketGameEndedEventArgs(GameEndType endType, int score) : base(endType)
        {
            Score = score;
        }

        public TicketGameEndedEventArgs(Exception exception, int score) : base(exception)
        {
            Score = score;
        }
    }
}

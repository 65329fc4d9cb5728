/*
 * Game-started arguments that add a count of plays to the replay flag.
 */
namespace CYDAVIK.GameSdk.V1.Events
{
    public class TicketGameStartedEventArgs : GameStartedEventArgs
    {
        public int NumPlays { get; }

        public TicketGameStartedEventArgs(bool isReplay, int numPlays) : base(isReplay)
        {
            NumPlays = numPlays;
        }
    }
}

/*
 * Carries the new CardState to handlers of a card model's StateChanged event.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards
{
    internal class CardStateChangedArgs
    {
        public CardState State { get; private set; }

        public CardStateChangedArgs(CardState state)
        {
            State = state;
        }
    }
}

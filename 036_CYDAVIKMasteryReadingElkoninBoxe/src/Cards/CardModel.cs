/*
 * Holds a card's word, its view data and its state, and raises StateChanged whenever State is
 * assigned.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards
{
    internal class CardModel : ICardModel
    {
		public CardState State { get => _state; set => SetState(value); }
		public CardState _state;
		public string Word { get; set; }
		public CardViewData ViewData { get; private set; }
		public event CardStateChangedHandler StateChanged;

		public CardModel(CardViewData viewData)
        {
			ViewData = viewData;
        }

		/// <summary>
		/// The value is stored before the event fires, so handlers that read State see the new
		/// value. The event fires even if the value has not changed.
		/// </summary>
		private void SetState(CardState state)
        {
			_state = state;
			StateChanged.Invoke(this, new CardStateChangedArgs(_state));
        }
    }
}

/*
 * Declares the card states and the card model: state, word and view data, with a StateChanged
 * event whose handler takes the sender and CardStateChangedArgs.
 */
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards
{
    #region States
    internal enum CardState
    {
        Hidden,
        SpriteVisible,
        FullyVisible,
        Completed
    }
    #endregion
    
    #region Handlers
    internal delegate void CardStateChangedHandler(object sender, CardStateChangedArgs args);
    #endregion

    internal interface ICardModel
    {
        CardState State { get; set; }
        string Word { get; set; }
        CardViewData ViewData { get; }
        event CardStateChangedHandler StateChanged;
    }
}

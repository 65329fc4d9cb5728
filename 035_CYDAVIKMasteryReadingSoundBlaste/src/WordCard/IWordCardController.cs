using CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.WordCard
{
    /// <summary>
    /// The word card that shows the current word and responds to clicks.
    /// </summary>
    internal interface IWordCardController
        : IController<IWordCardModel, IWordCardView> // IController<...>
    {
        // PROPERTIES
        Transform MyTransform { get; set; }

        // EVENTS
        event ClickableEventHandler CardClicked;
        /// <summary>
        /// Works together with CardClickable and CardLocked, since a moving card cannot be clicked.
        /// </summary>
        void EnableClicking(bool enable);
        
        string CurrentWord { get; }
        string GetWordString();  
        void SetCardText(string word); 
        void SetTrigger(string trigger);
        
        /// <summary>
        /// isBonus switches the card to the bonus presentation.
        /// </summary>
        void CardUp(bool isBonus = false);
        void CardDown();
        /// <summary>
        /// variation selects which transition animation plays.
        /// </summary>
        void CardTransition(int variation);
        void BonusTransition();
        void CardShowText();
        void PushDown();
        Texture GetTexture(string word);

        void Reset(); // used when we get a new puzzle so card needs to dump a word
        void Wiggle(); // used to convey the current word changed 
        IGameWorldController WorldController { get; set; }
        bool CardClickable { get; }
        bool CardLocked { get; }    // moving, cant click
    }
}

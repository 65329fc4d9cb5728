using CYDAVIK.SpruceMVC.Interfaces;
using TMPro;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.WordCard
{
    /// <summary>
    /// Card visuals, including text, art and animation triggers.
    /// </summary>
    internal interface IWordCardView
        : IView<IWordCardModel> // IView
    {
        GameObject CardGo { get; }
        TextMeshPro TMPro { get; }
        GameObject CardArt { get; }
        /// <summary>
        /// Picks the art that matches the given word.
        /// </summary>
        void SetCardArt(string word);
        void SetTrigger(string trigger);
        
        void CardUp(bool isBonus);
        void CardDown();// go down below ground, hide
        void CardTransition(int variation);
        void BonusTransition();
        void CardShowText();
        void PushDown();
        /// <summary>
        /// Returns the texture for the word, which the sheet uses when a card is earned.
        /// </summary>
        Texture GetTexture(string word);
        void Reset(); // used when we get a new puzzle so card needs to dump a word
        void Wiggle(); // used to convey the current word changed 
    }
}

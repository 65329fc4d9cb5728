using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.SoundSheet
{
    /// <summary>
    /// Runs the sheet sequences as coroutines and keeps track of the word cards earned.
    /// </summary>
    internal interface ISoundSheetController
        : IController<ISoundSheetModel, ISoundSheetView>
    {
        /// <summary>
        /// These sequences yield float waits and have to be driven by a coroutine runner.
        /// </summary>
        IEnumerator<float> SoundRoundSequence();
        IEnumerator<float> PracticeTutorialSequence();
        IEnumerator<float> BonusTutorialSequence();

        IGameWorldController WorldController { get; set; }

        void ResetTransform(); // reset the Sheet transform back to its default return position.

        /** Add a new word card to the sheet UI widget.
        * Returns: the current count of earned words (should NEVER exceed maxWords).
        */
        int EarnWordCard(string word);
        /** Remove ALL word cards, returning the sheet to pristine state.
        */
        void ClearAllWordCards();
        void BlurtJump();
        void BlurtEnter(); // the blurt enter slideout motion
        /// <summary>
        /// Callers should check this before EarnWordCard, because the count must never pass the
        /// maximum.
        /// </summary>
        bool WordsEarnedAtMax();

        /// <summary>
        /// Has to run before anything that reads the card transforms.
        /// </summary>
        void LocateSoundCardTransforms();
    }
}

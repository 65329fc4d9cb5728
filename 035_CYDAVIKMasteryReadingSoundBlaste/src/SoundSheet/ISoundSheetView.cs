/*
 * Declares the sound sheet view: card transforms and words, earning and clearing word cards with a
 * running count, an entry animation count, a start trigger format, speakers and slot count, plus a
 * settable link to the game world. Its EarnWordCard takes a texture next to the word.
 */
using CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.SoundSheet
{
    internal interface ISoundSheetView
        : IView<ISoundSheetModel> // IView
    {
        // PROPERTIES
        Transform[] SoundSheetCardTransforms { get;  }
        string[] SoundSheetCardWords { get; }
        Transform MyTransform { get; }
        int EarnWordCard(string word, Texture textureToAssign);
        void ClearAllWordCards();
        int WordsEarned { get; }
        bool WordsEarnedAtMax();
        int TotalEntryAnims { get; }
        string SoundRoundStartTriggerFormat { get; }
        void SetSpeakers(bool on);
        void LocateSoundCardTransforms();
        // WorldController is here because SoundSheetView needs access to calculate positions during the overview sequence
        IGameWorldController WorldController { get; set; }
        int GetNumberOfSlots();
    }
}

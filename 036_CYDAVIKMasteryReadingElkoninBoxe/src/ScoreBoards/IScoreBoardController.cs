/*
 * Declares the score board as a model, a view and a controller. The model keeps the current slot
 * index, view data and contained cards, and the view owns the slot transforms. The controller's
 * TryPlaceCard returns a bool and gives the slot transform through an out parameter.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.ScoreBoards
{
    internal interface IScoreBoardModel
    {
        int CurrentAvailableSlotIndex { get; set; }
        ScoreBoardViewData ViewData { get; }
        List<ICardController> ContainedCards { get; }
    }
    
    internal interface IScoreBoardView : IView<IScoreBoardModel>
    {
        void SetMaterials(Material cardMaterial, Material scoreCardMaterial);
        void Pause();
        void Resume();
        Transform[] SlotTransforms { get; }
        void PlaySlot();
        void ResetSlot();
        /// <summary>
        /// The view calls this flag IsTutorialRound, while the controller calls it IsTutorial.
        /// </summary>
        bool IsTutorialRound { get; set; }
    }
    
    internal interface IScoreBoardController : IController<IScoreBoardModel, IScoreBoardView>
    {
        void SetMaterials(Material cardMaterial, Material scoreCardMaterial);
        void Pause();
        void Resume();
        bool TryPlaceCard(ICardController card, out Transform slotTransform);
        void AnimateFirstSlot();
        void ResetFirstSlot();
        bool IsTutorial { get; set; }
    }
}

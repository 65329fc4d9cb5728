/*
 * Places cards into the score board's slots in order and forwards material, animation, pause and
 * tutorial-flag calls to the view. The next free slot is the number of cards the model already
 * holds, so slots fill from first to last and are never freed here.
 */
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards;
using CYDAVIK.SpruceMVC.Core;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.ScoreBoards
{
    internal class ScoreBoardController : Controller<IScoreBoardModel, IScoreBoardView>, IScoreBoardController
    {
        public void SetMaterials(Material cardMaterial, Material scoreCardMaterial)
        {
            View.SetMaterials(cardMaterial, scoreCardMaterial);
        }

        public void Pause()
        {
            View.Pause();
        }

        public void Resume()
        {
            View.Resume();
        }

        public bool TryPlaceCard(ICardController card, out Transform slotTransform)
        {
            // E.g. with 3 slots and 3 cards held, no slot is left, slotTransform is null and the
            // card is not added.
            if(View.SlotTransforms.Length <= Model.ContainedCards.Count)
            {
                slotTransform = null;
                return false;
            }

            slotTransform = View.SlotTransforms[Model.ContainedCards.Count];
            Model.ContainedCards.Add(card);

            return true;
        }

        public void AnimateFirstSlot()
        {
            View.PlaySlot();
        }

        public void ResetFirstSlot()
        {
            View.ResetSlot();
        }

        public bool IsTutorial
        {
            get
            {
                return View.IsTutorialRound;
            }

            set
            {
                View.IsTutorialRound = value;
            }
        }
    }
}

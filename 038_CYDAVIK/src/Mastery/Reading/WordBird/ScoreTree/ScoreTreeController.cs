/*
 * Forwards score-tree requests to an IScoreTreeView. The requests cover card slots, nest
 * visibility, animator triggers, the tree texture and the animations of tiles sitting in nests.
 * Almost every member is a one-line pass-through, so the view holds all the state, such as the
 * card count and the located transforms. ShowScoreScene is the exception: it acts on the world
 * controller's score card scene instead of the view.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.Mastery.Reading.WordBird.GameWorld;
using UnityEngine;
using CYDAVIK.Mastery.Reading.WordBird.WordTile;

namespace CYDAVIK.Mastery.Reading.WordBird.ScoreTree
{
    internal class ScoreTreeController : Controller<IScoreTreeModel, IScoreTreeView>, IScoreTreeController
    {
        #region Injected Depenencies

        [Inject]
        protected IGameAudioService GameAudioService { get; private set; }

        #endregion

        /// <summary>
        /// Assigned from outside rather than injected; ShowScoreScene dereferences it, so it must
        /// be set before that call.
        /// </summary>
        public IGameWorldController WorldController { get; set; }

        /// <summary>
        /// True once the number of cards handed out has reached the number of nests in use, both
        /// counted by the view.
        /// </summary>
        public bool WordsEarnedAtMax()
        {
            return View.WordsEarnedAtMax();
        }


        #region IScoreTreeController Methods


        public Transform GetTransform
        {
            get
            {
                return View.GetTransform;
            }
        }

        public int GetNumberOfCards()
        {
            return View.GetNumberOfCards();
        }

        public void Reset()
        {
            View.Reset();
        }

        public override void OnReady()
        {
            base.OnReady();
        }

        public void UpdateScoreTreeTexture(int num)
        {

            View.UpdateScoreTreeTexture(num);
        }


        public void SetTrigger(string trigger)
        {
            View.SetTrigger(trigger);
        }


        /// <summary>
        /// Returns the transform for the next free card slot, or null when every slot is taken; the
        /// counter that advances lives in the view.
        /// </summary>
        public Transform AddNewCard(string word, string materialName)
        {
            return View.AddNewCard(word, materialName);
        }

        public void RemoveAllCards()
        {
            View.RemoveAllCards();
        }



        /// <summary>
        /// Toggles the world controller's score card scene object; nothing on the view changes.
        /// </summary>
        public void ShowScoreScene(bool toActive)
        {
            WorldController.ScoreCardScene.gameObject.SetActive(toActive);
        }

        public void DisableUnusedNests(int nestsToUse)
        {
            View.DisableUnusedNests(nestsToUse);
        }

        public Transform GetCurrentNestTransform()
        {
            return View.GetCurrentNestTransform();
        }

        public void AddTileReferenceToList(WordBirdTile tileToAdd)
        {
            View.AddTileReferenceToList(tileToAdd);
        }

        public void MakeAllNestTilesGiggle()
        {
            View.MakeAllNestTilesGiggle();
        }
        public void MakeAllNestTilesIdle()
        {
            View.MakeAllNestTilesIdle();
        }
        public void MakeAllNestTilesDisappointed()
        {
            View.MakeAllNestTilesDisappointed();
        }
        public void MakeAllNestTilesCelebrate()
        {
            View.MakeAllNestTilesCelebrate();
        }

        #endregion
    }
}

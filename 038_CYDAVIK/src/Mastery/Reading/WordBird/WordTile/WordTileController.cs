/*
 * Thin controller for a word tile that forwards Reset and animator triggers to its view.
 * MyTransform and WorldController are plain settable properties that callers fill in.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.SpruceMVC.Core;
using UnityEngine;
using CYDAVIK.Mastery.Reading.WordBird.GameWorld;

namespace CYDAVIK.Mastery.Reading.WordBird.WordTile
{
    internal class WordTileController : Controller<IWordTileModel, IWordTileView>, IWordTileController
    {
        #region Injected Depenencies

        [Inject]
        protected IGameAudioService GameAudioService { get; private set; }

        #endregion


        public Transform MyTransform { get; set; }
        
        public IGameWorldController WorldController { get; set; }

        /// <summary>
        /// Fires the view's configured reset trigger on the tile's animator.
        /// </summary>
        public void Reset()
        {
            View.Reset();
        }

        public override void OnReady()
        {
            base.OnReady();
        }

        public void SetTrigger(string trigger)
        {
            View.SetTrigger(trigger);
        }
    }
}

/*
 * Drives a word tile's Animator using the parameter names in its model's view data. OnReady caches
 * that view data and finds the text child object at the configured path. Reset uses the cached
 * reset trigger name, so it works only after OnReady has run. SetTrigger fires whatever trigger
 * name the caller passes in.
 */
using UnityEngine;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Promises.V1;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using CYDAVIK.Mastery.Reading.Utilities;
using DG.Tweening;
using CYDAVIK.CoroutineServices.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.SentenceShow.WordTile
{
    /*
	* Diagram that depicts possible tile flow
	*
	*					--> Idle ------------------------------------------ //
	*					| 																		 //
	* Init --> Intro -->| 																         //
	*					| 									     							 //
	*					--> Break Free -----> Walk <------> Pause <------------//
	*													   | ^
	*													   | |
	*													   V |
	*													   Run ---------------//
	*/
    internal class WordTileView : View<IWordTileModel>, IWordTileView
    {
        public GameObject TextGameObject { get; private set; }

        [Inject]
        private ICoroutineService _coroutineService;

        /// <summary>
        /// The Animator and Transform are supplied by reference injection rather than looked up in
        /// this class.
        /// </summary>
        [InjectReference]
        private Animator _animator;
        [InjectReference]
        private Transform _transform;

        private WordTileViewData _viewData;

        public override void OnReady()
        {
            base.OnReady();

            _viewData = Model.ViewData;
            TextGameObject = _transform.GetChildGameObject(_viewData.TextGameObjectPath, true);
        }
        
        public void Reset()
        {
            _animator.SetTrigger(_viewData.ResetTrigger);
        }

        public void SetTrigger(string trigger)
        {
            _animator.SetTrigger(trigger);
        }
    }
}

/*
 * Connects a word tile's model and view. Reset and SetTrigger forward straight to the view's
 * animator calls. MyTransform and WorldController are plain settable references, and
 * GameAudioService is filled by injection.
 */
using UnityEngine;


using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.CoroutineServices.V1;
using CYDAVIK.DescriptiveDataServices.V1;
using CYDAVIK.Promises.V1;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.SentenceShow.GameWorld;

namespace CYDAVIK.Mastery.Reading.SentenceShow.WordTile
{
	internal class WordTileController : Controller<IWordTileModel, IWordTileView>, IWordTileController
	{
		public Transform MyTransform { get; set; }

		[Inject] protected IGameAudioService GameAudioService { get; private set; }
		public IGameWorldController WorldController { get; set; }
		
		public void Reset()
		{
			View.Reset();
		}

		/// <summary>
		/// Adds nothing to the base controller's ready handling.
		/// </summary>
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

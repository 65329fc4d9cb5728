/*
 * Declares the word tile controller. It fires string animation triggers, resets, and holds
 * settable references to its transform and the game world.
 */
using CYDAVIK.Mastery.Reading.WordBird.GameWorld;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.WordTile
{
	internal interface IWordTileController : IController<IWordTileModel, IWordTileView>
	{
		Transform MyTransform { get; set; }
		void SetTrigger(string trigger);
		void Reset();
		IGameWorldController WorldController { get; set; }
	}
}

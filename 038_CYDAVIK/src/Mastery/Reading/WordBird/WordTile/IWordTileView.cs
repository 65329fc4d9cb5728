/*
 * Declares the word tile view: string triggers, reset, and the object holding its text.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.WordTile
{
	internal interface IWordTileView : IView<IWordTileModel>
	{
		void SetTrigger(string trigger);
		void Reset();
		GameObject TextGameObject { get; }
	}
}

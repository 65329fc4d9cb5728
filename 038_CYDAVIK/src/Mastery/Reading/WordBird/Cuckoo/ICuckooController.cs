/*
 * Declares the cuckoo controller contract. Callers drive its animations by enum name, listen for
 * CuckooClicked, and reach the shared game world through the settable WorldController.
 */
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.WordBird.GameWorld;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.Cuckoo
{
	internal interface ICuckooController : IController<ICuckooModel, ICuckooView>
	{
		Transform MyTransform { get; }

		void SetTrigger(CuckooAnimationNames name);
		void SetFloat(CuckooAnimationNames name, float value);
		void SetBool(CuckooAnimationNames name, bool isOn);
		void SetInt(CuckooAnimationNames name, int value);
		void SetDropTileTrigger(int num);
		void Reset();
		IGameWorldController WorldController { get; set; }

		event ClickableEventHandler CuckooClicked;

		GameObject TileParentGameObject { get; }

		bool IsCurrentTag(string tag);
		/// <summary>
		/// Converts an animation enum name to its string form, for string-based calls such as
		/// IsCurrentTag.
		/// </summary>
		string GetCuckooAnimString(CuckooAnimationNames animName);
	}
}

/*
 * Declares the chickadee controller contract: animator setters and tag checks keyed by
 * ChickadeeAnimationNames, the bird's Transform, a settable game world link and a click event.
 */
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.WordBird.GameWorld;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.Chickadee
{
	internal interface IChickadeeController : IController<IChickadeeModel, IChickadeeView>
	{
		Transform MyTransform { get; }
		void SetTrigger( ChickadeeAnimationNames name );
		void SetFloat( ChickadeeAnimationNames name, float value );
		void SetBool( ChickadeeAnimationNames name, bool isOn );
		void SetInt( ChickadeeAnimationNames name, int value );
		void Reset();
		IGameWorldController WorldController { get; set; }
		/// <summary>
		/// Uses ClickableEventHandler, the same delegate type the bird house uses for its clicks.
		/// </summary>
		event ClickableEventHandler ChickadeeClicked;

		bool IsCurrentTag( string tag );

		string GetChickeeAnimString( ChickadeeAnimationNames animName );
	}
}

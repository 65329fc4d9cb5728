using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.Chickadee
{
	/// <summary>
	/// Holds the chickadee's animator and transform; the controller passes calls through to it.
	/// </summary>
	internal interface IChickadeeView : IView<IChickadeeModel>
	{
		void SetTrigger( ChickadeeAnimationNames name );
		void SetBool( ChickadeeAnimationNames name, bool isOn );
		void SetFloat( ChickadeeAnimationNames name, float value );
		void SetInt( ChickadeeAnimationNames name, int value );
		void Reset();
		GameObject GameObject { get; }

		bool IsCurrentTag( string tag );

		string GetChickeeAnimString( ChickadeeAnimationNames animName );
		Transform MyTransform { get; }
	}

	/// <summary>
	/// Member name suffixes show the animator parameter kind: Trigger, Flag for bool, and Int. The
	/// AnimatorTag members are state tags, not parameters.
	/// </summary>
	public enum ChickadeeAnimationNames
	{
		ResetTrigger,
		AlertedTrigger, 
		TapSmallTrigger, 
		TapLargeTrigger, 
		TapClosedTrigger, 
		OpenFlag, 
		RattleTrigger, 
		SpeakingFlag,

		IntroFinishedAnimatorTag, 
		IntroTrigger,
		OpenIdleBreakInt,
		ClosedIdleBreakInt,
		AudioCueAnimatorTag,
		NuhUhTrigger
	}
}

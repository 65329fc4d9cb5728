/*
 * Drives the chickadee prefab's Animator from enum names and exposes its root. OnReady finds the
 * Animator under the injected Transform. After that, each Set call turns the enum member into its
 * own name with ToString and passes that string as the Animator parameter, so the Animator's
 * parameters must be spelled exactly like the enum members.
 */
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.Chickadee
{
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

	/// <summary>
	/// The chickadee prefab: its root and the Animator below it, addressed by the names in the view data.
	/// </summary>
	internal class ChickadeeView : CYDAVIK.SpruceMVC.Core.View<IChickadeeModel>, IChickadeeView
	{
		[InjectReference] private Transform _transform;
		/// <summary>
		/// Null until OnReady runs, so any setter or IsCurrentTag called earlier throws
		/// NullReferenceException.
		/// </summary>
		private Animator _animator;

		public GameObject GameObject => _transform.gameObject;
		public Transform MyTransform => _transform;

		public override void OnReady()
		{
			base.OnReady();
			// GetComponentInChildren searches the Transform's own GameObject and then its
			// descendants, returning the first Animator found.
			_animator = _transform.GetComponentInChildren<Animator>();
		}

		public void SetTrigger(ChickadeeAnimationNames name) => _animator.SetTrigger(GetChickeeAnimString(name));
		public void SetBool(ChickadeeAnimationNames name, bool isOn) => _animator.SetBool(GetChickeeAnimString(name), isOn);
		public void SetFloat(ChickadeeAnimationNames name, float value) => _animator.SetFloat(GetChickeeAnimString(name), value);
		public void SetInt(ChickadeeAnimationNames name, int value) => _animator.SetInteger(GetChickeeAnimString(name), value);
		public void Reset() => SetTrigger(ChickadeeAnimationNames.ResetTrigger);
		/// <summary>
		/// Checks only layer 0, so states on other Animator layers never match.
		/// </summary>
		public bool IsCurrentTag(string tag) => _animator.GetCurrentAnimatorStateInfo(0).IsTag(tag);

		/// <summary>
		/// Example: ChickadeeAnimationNames.OpenIdleBreakInt becomes the string OpenIdleBreakInt.
		/// </summary>
		public string GetChickeeAnimString(ChickadeeAnimationNames animName)
			=> animName.ToString();
	}
}

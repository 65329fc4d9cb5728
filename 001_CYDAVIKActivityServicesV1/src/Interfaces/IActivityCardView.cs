/*
 * Contract for the Unity UI parts of an activity card: its button, icon image, label, XP-earned
 * toggle container and loading spinner, exposed as settable references.
 */
using UnityEngine;
using UnityEngine.UI;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.FacadeService.Unity.V1.Interfaces.UI.Text;

namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IActivityCardView : IView
	{
		Button ActivityButton { get; set; }
		RectTransform ActivityIcon { get; set; } // Activity task icon and primary clickable object
		RawImage ActivityIconImage { get; set; }
		IText ActivityLabel { get; set; }
		RectTransform XpEarnedToggleContainer { get; set; }
		GameObject LoadingSpinner { get; set; }
		GameObject GameObject { get;set; }
	}
}

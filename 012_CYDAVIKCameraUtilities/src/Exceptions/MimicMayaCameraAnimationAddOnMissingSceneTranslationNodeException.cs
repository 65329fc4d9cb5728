/*
 * Thrown from MimicMayaCameraAnimationAddOn.Awake when the scene translation node is unassigned,
 * after the scale object check has passed.
 */
using System;

namespace CYDAVIK.CameraUtilities.Exceptions
{
	public class MimicMayaCameraAnimationAddOnMissingSceneTranslationNodeException : Exception
	{
		private const string _message = "MimicMayaCameraAnimationAddOn: Scene Translation Node is missing or not assigned! Check your camera setup!";
		
		public MimicMayaCameraAnimationAddOnMissingSceneTranslationNodeException() : base(
			string.Format(_message))
		{
		}
	}
}

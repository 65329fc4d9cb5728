/*
 * Thrown from MimicMayaCameraAnimationAddOn.Awake when the scale object is unassigned; the message
 * is fixed because it has no placeholders.
 */
using System;

namespace CYDAVIK.CameraUtilities.Exceptions
{
	public class MimicMayaCameraAnimationAddOnMissingScaledObjectException : Exception
	{
		private const string _message = "MimicMayaCameraAnimationAddOn: Scaled Object is missing or not assigned! Check your camera setup!";
		
		public MimicMayaCameraAnimationAddOnMissingScaledObjectException() : base(
			string.Format(_message))
		{
		}
	}
}

/*
 * Thrown by the provider's add and convert methods when the target GameObject or Transform
 * argument is null.
 */
using System;

namespace CYDAVIK.CameraUtilities.Exceptions
{
	public class TemplateCameraUtilityTargetGameObjectTransformNullException : Exception
	{
		private const string _message = "Template Camera Utility: detected Null or empty target child GameObject/Transform in method named {0}";
		
		public TemplateCameraUtilityTargetGameObjectTransformNullException(string methodName) : base(
			string.Format(_message, methodName))
		{
		}
	}
}

/*
 * Thrown by the provider before any lookup when the layer name is null or empty; the message names
 * the calling method.
 */
using System;

namespace CYDAVIK.CameraUtilities.Exceptions
{
	public class TemplateCameraUtilityCameraLayerNullorEmptyException : Exception
	{
		private const string _message = "Template Camera Utility: detected Null or empty camera layer name in function {0}";
		
		public TemplateCameraUtilityCameraLayerNullorEmptyException(string functionName) : base(
			string.Format(_message, functionName))
		{
		}
	}
}

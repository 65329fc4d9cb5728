/*
 * Thrown by the provider when a handler lookup fails; the message inserts the layer name first,
 * then the calling method name.
 */
using System;

namespace CYDAVIK.CameraUtilities.Exceptions
{
	public class TemplateCameraUtilityCameraLayerInvalidException : Exception
	{
		private const string _message = "Template Camera Utility: detected an invalid camera layer name ({0}) in function {1}";
		
		public TemplateCameraUtilityCameraLayerInvalidException(string layerName, string functionName) : base(
			string.Format(_message, layerName, functionName))
		{
		}
	}
}

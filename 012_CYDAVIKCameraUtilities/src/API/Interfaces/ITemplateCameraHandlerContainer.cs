/*
 * Resolves a camera handler from its layer name string for the provider.
 */
namespace CYDAVIK.CameraUtilities.API.Interfaces
{
	public interface ITemplateCameraHandlerContainer
	{
		ITemplateCameraHandler GetCameraHandlerByLayerName(string layerName);
	}
}

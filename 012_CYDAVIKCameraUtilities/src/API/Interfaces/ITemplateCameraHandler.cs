/*
 * Describes one camera layer: its name, its camera, and the root parent for its content.
 */
using UnityEngine;

namespace CYDAVIK.CameraUtilities.API.Interfaces
{
	public interface ITemplateCameraHandler
	{
        string LayerName { get; }
        
        Camera Camera { get; }
        
        Transform Parent { get; }
	}
}

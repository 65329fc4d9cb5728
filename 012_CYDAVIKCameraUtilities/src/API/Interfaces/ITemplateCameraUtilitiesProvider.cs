/*
 * Layer-based camera access: RegisterCameraUtilities must be called first with a handler
 * container, because every other method looks its handler up through it. Each method that takes a
 * layer name rejects null or empty names, and the paired overloads accept either a GameObject or
 * its Transform.
 */
using CYDAVIK.CameraUtilities.API.Enums;
using UnityEngine;

namespace CYDAVIK.CameraUtilities.API.Interfaces
{
	public interface ITemplateCameraUtilitiesProvider
	{
		void RegisterCameraUtilities(ITemplateCameraHandlerContainer templateCameraHandlerContainer);
		
		Transform GetRootParentTransformForCameraLayer(string layerName);
		Camera GetStackOverlayCameraForCameraLayer(string layerName);
		
		void AddGameObjectToRootParentTransformForCameraLayer(string layerName, GameObject targetChild);
		void AddGameObjectToRootParentTransformForCameraLayer(string layerName, Transform targetChild);
		
		void ConvertGameObjectToCameraLayer(string layerName, GameObject targetChild);
		void ConvertGameObjectToCameraLayer(string layerName, Transform targetChild);
		
		void AddPhysicsRaycasterToCameraByLayer(string layerName, PhysicsRaycasterType physicsRaycasterType);
		void RemoveAllPhysicsRaycastersFromCameraByLayer(string layerName);
	}
}

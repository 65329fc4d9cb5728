using System;
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.CameraUtilities.Exceptions;
using CYDAVIK.MasteryUtilities.TransformExtensions;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.CameraUtilities
{
	/// <summary>
	/// Until RegisterCameraUtilities runs, the container is null, so every lookup fails.
	/// </summary>
	public class TemplateCameraUtilitiesProvider : ITemplateCameraUtilitiesProvider
	{
		private ITemplateCameraHandlerContainer _templateCameraHandlerContainer;
		
		/// <summary>
		/// These names go into exception messages for the overloaded methods, where nameof cannot
		/// tell the overloads apart.
		/// </summary>
		private const string _addGameObjectTransformToRootParentMethodName = "AddGameObjectToRootParentTransformForCameraLayer";
		private const string _convertGameObjectToCameraLayerMethodName = "ConvertGameObjectToCameraLayer";
		
		/// <summary>
		/// Registering again replaces the earlier container, and only the latest one is used.
		/// </summary>
		public void RegisterCameraUtilities(ITemplateCameraHandlerContainer templateCameraHandlerContainer)
		{
			_templateCameraHandlerContainer = templateCameraHandlerContainer;
		}
		
		/// <summary>
		/// This function returns a root parent transform of a camera layer that camera stacking uses.
		/// </summary>
		/// <param name="layerName">The name of the camera layer</param>
		/// <returns>Returns a parent transform</returns>
		/// <exception cref="TemplateCameraUtilityCameraLayerNullorEmptyException">String is null or empty</exception>
		/// <exception cref="TemplateCameraUtilityCameraLayerInvalidException">String doesn't match with any camera layers</exception>
		public Transform GetRootParentTransformForCameraLayer(string layerName) 
		{
			if (string.IsNullOrEmpty(layerName))
			{
				throw new TemplateCameraUtilityCameraLayerNullorEmptyException(nameof(GetRootParentTransformForCameraLayer));
			}
			
			// Any failure in the lookup becomes the invalid-layer exception, including a missing
			// registration or a null handler.
			try
			{
				return _templateCameraHandlerContainer.GetCameraHandlerByLayerName(layerName).Parent;
			}
			catch (Exception e)
			{
				// We catch the exception that comes from LINQ's First() and log it
				Debug.LogException(e);
				
				// Throw the correct exception specific to this library.
				throw new TemplateCameraUtilityCameraLayerInvalidException(layerName, nameof(GetRootParentTransformForCameraLayer));
			}
		}
		
		/// <summary>
		/// This function returns a camera for easy access.
		/// </summary>
		/// <param name="layerName">The name of the camera layer</param>
		/// <returns>Returns a camera</returns>
		/// <exception cref="TemplateCameraUtilityCameraLayerNullorEmptyException">Layer name is Null or Empty</exception>
		/// <exception cref="TemplateCameraUtilityCameraLayerInvalidException">Layer name is invalid</exception>
		public Camera GetStackOverlayCameraForCameraLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				throw new  TemplateCameraUtilityCameraLayerNullorEmptyException(nameof(GetStackOverlayCameraForCameraLayer));
			}
			
			try
			{
				// Returns whatever camera the handler reports, which may be null. The raycaster
				// methods check for that.
				return _templateCameraHandlerContainer.GetCameraHandlerByLayerName(layerName).Camera;
			}
			catch (Exception e)
			{
				// We catch the exception that comes from LINQ's First() and log it
				Debug.LogException(e);
				
				// Throw the correct exception specific to this library.
				throw new TemplateCameraUtilityCameraLayerInvalidException(layerName, nameof(GetStackOverlayCameraForCameraLayer));
			}
		}
		
		/// <summary>
		/// This function adds a child transform to a specific root parent camera layer transform
		/// </summary>
		/// <param name="layerName">The name of the camera layer</param>
		/// <param name="targetChild">The child transform to be added</param>
		/// <exception cref="TemplateCameraUtilityCameraLayerNullorEmptyException">Layer name is Null or Empty</exception>
		/// <exception cref="TemplateCameraUtilityTargetGameObjectTransformNullException">Game object is null</exception>
		public void AddGameObjectToRootParentTransformForCameraLayer(string layerName, GameObject targetChild)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				throw new  TemplateCameraUtilityCameraLayerNullorEmptyException(_addGameObjectTransformToRootParentMethodName);
			}

			if (targetChild == null)
			{
				throw new TemplateCameraUtilityTargetGameObjectTransformNullException(_addGameObjectTransformToRootParentMethodName);
			}
			
			// This overload and the Transform overload both end up in the same internal method.
			InternalAddGameObjectToRootParentTransformForCameraLayer(layerName, targetChild.transform);
		}
		
		/// <summary>
		/// This function adds a child transform to a specific root parent camera layer transform
		/// </summary>
		/// <param name="layerName">The name of the camera layer</param>
		/// <param name="targetChild">The child transform to be added</param>
		/// <exception cref="TemplateCameraUtilityCameraLayerNullorEmptyException">Layer name is Null or Empty</exception>
		/// <exception cref="TemplateCameraUtilityTargetGameObjectTransformNullException">Transform is null</exception>
		public void AddGameObjectToRootParentTransformForCameraLayer(string layerName, Transform targetChild)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				throw new  TemplateCameraUtilityCameraLayerNullorEmptyException(_addGameObjectTransformToRootParentMethodName);
			}

			if (targetChild == null)
			{
				throw new TemplateCameraUtilityTargetGameObjectTransformNullException(_addGameObjectTransformToRootParentMethodName);
			}
			
			InternalAddGameObjectToRootParentTransformForCameraLayer(layerName, targetChild);
		}
		
		/// <summary>
		/// Unlike the public getters, an unknown layer here throws the container's own exception
		/// unchanged.
		/// </summary>
		private void InternalAddGameObjectToRootParentTransformForCameraLayer(string layerName, Transform targetChild)
		{
			var rootParentLayer = _templateCameraHandlerContainer.GetCameraHandlerByLayerName(layerName).Parent;
			
			// SetParent with its default argument keeps the world position, so local values change
			// under the new parent.
			targetChild.SetParent(rootParentLayer);
			
			// It's very important to convert their layers
			ConvertGameObjectToCameraLayer(layerName, targetChild);
		}
		
		/// <summary>
		/// This function converts a GameObject game object transform layers to camera compatible layers
		/// </summary>
		/// <param name="layerName">The name of the camera layer</param>
		/// <param name="targetChild">The child transform that will have it's layers converted</param>
		/// <exception cref="TemplateCameraUtilityCameraLayerNullorEmptyException">Layer name is Null or Empty</exception>
		/// <exception cref="TemplateCameraUtilityTargetGameObjectTransformNullException">Game object is null</exception>
		public void ConvertGameObjectToCameraLayer(string layerName, GameObject targetChild)
		{   
			// An unknown layer name makes NameToLayer return -1. That value is passed on
			// unchecked.
			if (string.IsNullOrEmpty(layerName))
			{
				throw new  TemplateCameraUtilityCameraLayerNullorEmptyException(_convertGameObjectToCameraLayerMethodName);
			}

			if (targetChild == null)
			{
				throw new TemplateCameraUtilityTargetGameObjectTransformNullException(_convertGameObjectToCameraLayerMethodName);
			}
			
			targetChild.SetLayersRecursively(LayerMask.NameToLayer(layerName));
		}
		
		/// <summary>
		/// This function converts a GameObject transform layers to camera compatible layers
		/// </summary>
		/// <param name="layerName">The name of the camera layer</param>
		/// <param name="targetChild">The child transform that will have it's layers converted</param>
		/// <exception cref="TemplateCameraUtilityCameraLayerNullorEmptyException">Layer name is Null or Empty</exception>
		/// <exception cref="TemplateCameraUtilityTargetGameObjectTransformNullException">Transform is null</exception>
		public void ConvertGameObjectToCameraLayer(string layerName, Transform targetChild)
		{   
			if (string.IsNullOrEmpty(layerName))
			{
				throw new  TemplateCameraUtilityCameraLayerNullorEmptyException(_convertGameObjectToCameraLayerMethodName);
			}

			if (targetChild == null)
			{
				throw new TemplateCameraUtilityTargetGameObjectTransformNullException(_convertGameObjectToCameraLayerMethodName);
			}
			
			targetChild.SetLayersRecursively(LayerMask.NameToLayer(layerName));
		}
		
		/// <summary>
		/// This function adds a physics raycaster to the camera
		/// </summary>
		/// <param name="layerName">The name of the camera layer</param>
		/// <param name="physicsRaycasterType">A specified Physics Raycaster Type</param>
		/// <exception cref="TemplateCameraUtilityCameraLayerNullorEmptyException">Layer name is Null or Empty</exception>
		/// <exception cref="TemplateCameraUtilityCameraLayerInvalidException">Layer name is invalid</exception>
		public void AddPhysicsRaycasterToCameraByLayer(string layerName, PhysicsRaycasterType physicsRaycasterType)
		{
			// Lookup failures are rethrown with this method's name, so the message points at the
			// caller's entry point.
			Camera stackOverlayCamera;
			
			try
			{
				stackOverlayCamera = GetStackOverlayCameraForCameraLayer(layerName);
			}
			catch (TemplateCameraUtilityCameraLayerNullorEmptyException)
			{
				throw new  TemplateCameraUtilityCameraLayerNullorEmptyException(nameof(AddPhysicsRaycasterToCameraByLayer));
			}
			catch (TemplateCameraUtilityCameraLayerInvalidException)
			{
				throw new  TemplateCameraUtilityCameraLayerInvalidException(layerName, nameof(AddPhysicsRaycasterToCameraByLayer));
			}
			catch (Exception e)
			{
				throw e;
			}

			// A handler whose camera is null makes the call do nothing.
			if (stackOverlayCamera != null)
			{
				// A value outside the two enum members adds nothing.
				switch (physicsRaycasterType)
				{
					case PhysicsRaycasterType.Raycaster2D:
						AddRaycasterToCamera<Physics2DRaycaster>(stackOverlayCamera);
						break;
					case PhysicsRaycasterType.Raycaster3D:
						AddRaycasterToCamera<PhysicsRaycaster>(stackOverlayCamera);
						break;
				}
			}
		}

		/// <summary>
		/// This function removes all physics raycasters from a camera
		/// </summary>
		/// <param name="layerName">The name of the camera layer</param>
		/// <exception cref="TemplateCameraUtilityCameraLayerNullorEmptyException">Layer name is Null or Empty</exception>
		/// <exception cref="TemplateCameraUtilityCameraLayerInvalidException">Layer name is invalid</exception>
		public void RemoveAllPhysicsRaycastersFromCameraByLayer(string layerName)
		{
			Camera stackOverlayCamera;
			
			try
			{
				stackOverlayCamera = GetStackOverlayCameraForCameraLayer(layerName);
			}
			catch (TemplateCameraUtilityCameraLayerNullorEmptyException)
			{
				throw new  TemplateCameraUtilityCameraLayerNullorEmptyException(nameof(RemoveAllPhysicsRaycastersFromCameraByLayer));
			}
			catch (TemplateCameraUtilityCameraLayerInvalidException)
			{
				throw new  TemplateCameraUtilityCameraLayerInvalidException(layerName, nameof(RemoveAllPhysicsRaycastersFromCameraByLayer));
			}
			catch (Exception e)
			{
				throw e;
			}
			
			if(stackOverlayCamera != null)
			{
				RemoveRaycastersFromCamera(stackOverlayCamera);
			}
		}
		
		/// <summary>
		/// Adds the raycaster only if one of this exact type is missing, so repeated calls never
		/// stack duplicates.
		/// </summary>
		private void AddRaycasterToCamera<TRaycaster>(Camera camera) where TRaycaster : BaseRaycaster
		{
			if (!camera.GetComponent<TRaycaster>())
			{
				camera.gameObject.AddComponent<TRaycaster>();
			}
		}
		
		/// <summary>
		/// Removes every BaseRaycaster, including ones this class did not add.
		/// </summary>
		private void RemoveRaycastersFromCamera(Camera camera)
		{
			var raycasters = camera.gameObject.GetComponents<BaseRaycaster>();

			// Iterates backwards over the fetched array while each element is destroyed.
			for (int i = raycasters.Length - 1; i >= 0; i--)
			{
				// DestroyImmediate removes the component at once, so later lookups in the same
				// frame no longer find it.
				UnityEngine.Object.DestroyImmediate(raycasters[i]);
			}
		}
	}
}

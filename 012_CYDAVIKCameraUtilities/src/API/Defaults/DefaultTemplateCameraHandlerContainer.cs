/*
 * Collects every camera handler under this object once in Awake and serves lookups by layer name;
 * GetCameraHandlerByLayerName needs Awake to have run first.
 */
using System.Linq;
using CYDAVIK.CameraUtilities.API.Interfaces;
using UnityEngine;

namespace CYDAVIK.CameraUtilities.API.Defaults
{
    public sealed class DefaultTemplateCameraHandlerContainer : MonoBehaviour, ITemplateCameraHandlerContainer
    {
        private ITemplateCameraHandler[] _children;
        
        private void Awake()
        {
            _children = GetComponentsInChildren<ITemplateCameraHandler>();
            
            // Check for duplicated layer names
            if (_children.GroupBy(c => c.LayerName).Any(c => c.Count() > 1))
            {
                // Duplicates are only logged, not removed; lookups then return the earliest match
                // in the collected array.
                Debug.LogError("We found duplicated ITemplateCameraHandler in TemplateCameraHandlerContainer");
            }
        }

        public ITemplateCameraHandler GetCameraHandlerByLayerName(string layerName)
        {
            // First compares with ordinal, case-sensitive Equals and throws
            // InvalidOperationException when no handler matches, which the provider catches.
            return _children.First(child => child.LayerName.Equals(layerName));
        }
    }

}

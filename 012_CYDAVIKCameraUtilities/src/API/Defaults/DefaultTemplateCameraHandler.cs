/*
 * Marks one camera layer: on Awake it moves every object under the assigned parent transform onto
 * the Unity layer named by the chosen layer string, so a camera culling that layer sees them.
 */
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.MasteryUtilities.StringDropdown;
using CYDAVIK.MasteryUtilities.TransformExtensions;
using UnityEngine;

namespace CYDAVIK.CameraUtilities.API.Defaults
{
    [RequireComponent(typeof(Camera))]
    public sealed class DefaultTemplateCameraHandler : MonoBehaviour, ITemplateCameraHandler 
    {
        [SerializeField]
        private Transform _parent;
        
        [Tooltip("The list of camera layer names from DefaultTemplateCameraHandlerLayerNames.cs class")]
        [StringDropdown(typeof(DefaultTemplateCameraHandlerLayerNames))]
        [SerializeField]
        private CYDAVIK.MasteryUtilities.StringDropdown.StringDropdown _layerNameString;
        
        /// <summary>
        /// The same string serves as the lookup key in the container and as the Unity layer name.
        /// </summary>
        public string LayerName => _layerNameString.Value;
        public Camera Camera => GetComponent<Camera>();
        public Transform Parent => _parent;

        private void Awake()
        {
            _parent.SetLayersRecursively(LayerMask.NameToLayer(LayerName));
        }
    }

}

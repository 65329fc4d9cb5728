using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace CYDAVIK.Mastery.MasteryURPCompatibleCustomShaders
{
    // This class is used to outline gameobjects which use SkinnedMeshRenderers to render themselves.
    // The outline copy of the target mesh is created the first time the target is outlined, and it is deactivated
    // when the target stops being outlined, then reactivated when it is outlined again.
    public class VisualOutliner : MonoBehaviour
    {
        [Header("Internal Dependencies")]
        [SerializeField, Tooltip("Mesh which will be outlined.")]
        private GameObject _targetMesh;

        [Header("External Dependencies")]
        [SerializeField, Tooltip("Material that will be used for outline effect.")]
        private Material _outlineMaterial;

        // Here is a set of Component that can be "cut" from the copied outline mesh. Other components will be destoyed.
        private static readonly System.Type[] requiredTypes = new[] {typeof(SkinnedMeshRenderer), typeof(Transform)};

        // Since we are using shaders to set the scale of the outlining mesh, we need to know the scale of its mesh parent
        // This scale calculation is done here, on the CPU, not on GPU, because GPU doesn't have the info about the transform of the GameObject.The set of the info is done via the custom material property (MeshScaleVector).
        private static readonly int _propertyMeshScaleVector = Shader.PropertyToID("MeshScaleVector");

        private bool _isShowing;

        private GameObject _outlineObject;
        private Renderer   _outlineRenderer;

        private Vector3 _meshScaleVector;

        public bool IsShowing => _isShowing;

        private void Update()
        {
            if (_outlineRenderer && _isShowing)
            {
                // lossyScale includes every parent's scale, so a target scaled by 2 under a parent
                // scaled by 0.5 sends (1,1,1).
                _meshScaleVector = _targetMesh.transform.lossyScale;

                // Accessing materials creates per-renderer instances, so the scale written here
                // affects only this outline copy and never the shared outline material asset.
                foreach (var outlineMaterial in _outlineRenderer.materials)
                {
                    outlineMaterial.SetVector(_propertyMeshScaleVector, _meshScaleVector);
                }
            }
        }

        public void Show()
        {
            if (_isShowing)
            {
                return;
            }

            _isShowing = true;

            // The copy is built once and then reused, so the component stripping and material
            // setup run only on the first Show.
            if (_outlineObject ==  null)
            {
                CreateOutlineMesh();
            }
            else
            {
                _outlineObject.SetActive(true);
            }
        }

        public void Hide()
        {
            if (!_isShowing)
            {
                return;
            }

            _isShowing = false;
            // Hide returns early unless Show has run, so _outlineObject is already set when this
            // line is reached.
            _outlineObject.SetActive(false);
        }

        private void CreateOutlineMesh()
        {
            // The copy is parented to the target, so it follows the target's movement and is
            // destroyed along with it.
            _outlineObject = Instantiate(_targetMesh, _targetMesh.transform.position,
                _targetMesh.transform.rotation, _targetMesh.transform); // Copy the target mesh here (make a copy of the MESH GameObject!)

            // This cycle analyze the components attached to the copied gameobject and destroys all the components that are not required
            // This way, other scripts, like animators, skinners, colliders don't interfere with the target and it can lead to unpredictable results.
            foreach (var component in _outlineObject.GetComponents(typeof(Component)))
            {
                // Only exact types are kept; a subclass of Transform such as RectTransform fails
                // this check, and Destroy is deferred to the end of the frame, so removed
                // components still exist while this method finishes.
                if (requiredTypes.Contains(component.GetType()) == false)
                {
                    Destroy(component);
                }
            }

            _outlineRenderer = _outlineObject.GetComponent<Renderer>();
            _outlineRenderer.material = _outlineMaterial;
            // Reading materials returns a copy of the array, so every slot is overwritten and the
            // array is assigned back; setting material alone replaces only the first sub-mesh's
            // material.
            var tempMaterials = _outlineRenderer.materials;
            for (int i = 0; i < tempMaterials.Length; i++)
                tempMaterials[i] = _outlineMaterial;
            _outlineRenderer.materials = tempMaterials;

            // We also maust disable all type of shadow cast, reception and probe uses here
            _outlineRenderer.shadowCastingMode = ShadowCastingMode.Off;
            _outlineRenderer.receiveShadows = false;
            _outlineRenderer.lightProbeUsage = LightProbeUsage.Off;
            _outlineRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
        }
    }
}

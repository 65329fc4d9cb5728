/*
 * Holds slot transforms for the prompt and the workspace, and places objects into those slots.
 * Each parent call remembers the object, reparents it and stretches it to fill its slot. Each
 * destroy call removes the remembered object and forgets it. Null objects are ignored throughout.
 */
using UnityEngine;

namespace CYDAVIK.WordLayouts.Widgets.WordFamily
{
    public class WordFamilyRoundView : MonoBehaviour
    {
        [SerializeField] private Transform _promptTransform;
        [SerializeField] private Transform _workspaceTransform;
        [SerializeField] private Transform _hostTransform;

        public Transform HostTransform => _hostTransform;

        private GameObject _parentedPromptController;
        private GameObject _parentedWorkspaceController;

        public void ParentPrompt(GameObject controller)
        {
            if (controller == null)
            {
                return;
            }

            // Only the latest object is remembered. Parenting a second one without destroying the
            // first leaves the first in place but untracked.
            _parentedPromptController = controller;

            var transform = controller.transform;
            ParentController(_promptTransform, transform);
        }

        public void ParentWorkspace(GameObject controller)
        {
            if (controller == null)
            {
                return;
            }

            _parentedWorkspaceController = controller;

            var transform = controller.transform;
            ParentController(_workspaceTransform, transform);
        }

        public void DestroyParentedPrompt()
        {
            DestroyController(_parentedPromptController);
            _parentedPromptController = null;
        }

        public void DestroyParentedWorkspacePrompt()
        {
            DestroyController(_parentedWorkspaceController);
            _parentedWorkspaceController = null;
        }

        /// <summary>
        /// Anchors from 0 to 1 with zero offsets make the rect fill its parent exactly. The cast
        /// throws InvalidCastException if the object has a plain Transform. Local position,
        /// rotation and scale are reset because SetParent keeps the old world pose by default.
        /// </summary>
        private void ParentController(Transform parentTransform, Transform controllerTransform)
        {
            controllerTransform.SetParent(parentTransform);

            var rectTransform = (RectTransform)controllerTransform;
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
            controllerTransform.localPosition = Vector3.zero;
            controllerTransform.localRotation = Quaternion.identity;
            controllerTransform.localScale = Vector3.one;
        }

        /// <summary>
        /// Unity's overloaded null check also skips objects that are already destroyed.
        /// </summary>
        private void DestroyController(Object rootGameObject)
        {
            if (rootGameObject != null)
            {
                Destroy(rootGameObject);
            }
        }
    }
}

/*
 * Holds the anchor transforms a word-layouts round uses for its prompt and workspace objects. It
 * reparents given objects so they fill those anchors and destroys them on request. Each parented
 * object is remembered, so the matching Destroy method can remove it later and clear the
 * reference. Passing null to a parent method changes nothing.
 */
using UnityEngine;

namespace CYDAVIK.WordLayouts
{
    public class WordLayoutsRoundView : MonoBehaviour
    {
        [SerializeField] Transform _promptTransform;
        [SerializeField] Transform _workspaceTransform;
        [SerializeField] Transform _hostTransform;

        GameObject _parentedPromptController;
        GameObject _parentedWorkspaceController;

        public Transform HostTransform => _hostTransform;

        public void ParentPrompt(GameObject controller)
        {
            if (controller == null) return;

            // Only the most recent object is remembered, so parenting a second one leaves the
            // first in place but out of reach of DestroyParentedPrompt.
            _parentedPromptController = controller;

            Transform controllerTransform = controller.transform;
            ParentController(_promptTransform, controllerTransform);
        }

        public void ParentWorkspace(GameObject controller)
        {
            if (controller == null) return;

            _parentedWorkspaceController = controller;

            Transform controllerTransform = controller.transform;
            ParentController(_workspaceTransform, controllerTransform);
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

        void ParentController(Transform parentTransform, Transform controllerTransform)
        {
            controllerTransform.SetParent(parentTransform);
            // The cast needs the object to carry a RectTransform. Anchors from 0 to 1 with zero
            // offsets stretch it to exactly the anchor's rectangle.
            var rectTransform = (RectTransform)controllerTransform;
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;

            // SetParent keeps the world pose by default, so position, rotation and scale are reset
            // here to sit the object at the anchor's origin at unit scale.
            controllerTransform.localPosition = Vector3.zero;
            controllerTransform.localRotation = Quaternion.identity;
            controllerTransform.localScale = Vector3.one;
        }

        void DestroyController(Object rootGameObject)
        {
            // Unity's overloaded null check treats already-destroyed objects as null, so a second
            // Destroy call does nothing. Destroy itself takes effect at the end of the frame.
            if (rootGameObject != null)
            {
                Destroy(rootGameObject);
            }
        }
    }
}

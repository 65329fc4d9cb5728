/*
 * Builds a second camera that draws only one layer on top of the main camera. It clones the given
 * camera as a child of it and strips every component except Camera and Transform, along with every
 * child object. It then sets the clone to clear only depth, cull every layer but the named one,
 * and render right after the main camera.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.HelpingHand
{
    public class HelpingHandRenderingSetup : MonoBehaviour
    {
        public void RenderingSetup(Camera mainCameraGo, string layerName)
        {
            // NameToLayer returns -1 for an unknown name. Returning here keeps the mask below from
            // being built by shifting 1 by -1.
            if (LayerMask.NameToLayer(layerName) == -1)
            {
                Debug.LogErrorFormat(gameObject, "Specified layer '{0}' does not exist.", layerName);
                return;
            }

            // Passing true for worldPositionStays keeps the clone at the main camera's world pose.
            // Because it is a child, it follows that camera afterwards.
            var go = Instantiate(mainCameraGo.gameObject, mainCameraGo.transform, true);
            go.name = "HelpingHandCamera";

            CleanComponents(go);
            DestroyChildren(go);

            var cam = go.GetComponent<Camera>();
            cam.clearFlags = CameraClearFlags.Depth; // don't clear color buffer to allow transparency
            cam.cullingMask = 1 << LayerMask.NameToLayer(layerName); // only render assets on this layer
            // A higher depth renders later, so the layer draws over the main camera's image.
            cam.depth = mainCameraGo.GetComponent<Camera>().depth + 1;
        }

        void CleanComponents(GameObject targetGo)
        {
            var allComponents = targetGo.GetComponents<Component>();

            foreach(var component in allComponents)
            {
                // Destroy is deferred until the end of the frame, so the components still exist
                // while this loop runs.
                if (!(component is Camera) && !(component is Transform)) Destroy(component);
            }
        }

        void DestroyChildren(GameObject targetGo)
        {
            foreach(Transform child in targetGo.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }
}

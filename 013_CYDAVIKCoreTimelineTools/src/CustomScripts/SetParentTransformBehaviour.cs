/*
 * Reparents the track's bound Transform under the chosen parent and moves it to the parent's
 * origin, on every frame the clip is processed, unless edit mode is excluded.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Core.TimelineTools.CustomScripts
{
    public class SetParentTransformBehaviour : PlayableBehaviour
    {
        public Transform ParentTransform;
        public bool ExecuteInEditMode;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            //Don't execute in edit mode.
            if (!ExecuteInEditMode && !Application.isPlaying)
            {
                return;
            }

            //Attach to new parent.
            var playerTransform = playerData as Transform;
            // A null ParentTransform moves the object to the scene root.
            playerTransform.SetParent(ParentTransform);
            playerTransform.localPosition = Vector3.zero;
        }
    }
}

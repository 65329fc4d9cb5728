/*
 * Read-only settings for one look-at setup, deserialized from JSON in CharacterSetupInfo.Init and
 * read by the look-at view and controller.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.LookAt
{
    using UnityEngine;

    public class LookAtViewData
    {
        public string AnimPath { get; private set; }

        public string FacePath { get; private set; }

        public string FaceAnchor { get; private set; }

        /// <summary>
        /// Upper bound on the face's offset from its resting spot; MaxGlobalFaceDistance is the
        /// target distance at which this bound is reached.
        /// </summary>
        public float MaxLocalFaceDistance { get; private set; }

        public float MaxGlobalFaceDistance { get; private set; }

        public float BlendTime { get; private set; }

        /// <summary>
        /// Used twice: the controller does not call UpdateFace before this time, and the view
        /// starts blending after it.
        /// </summary>
        public float DelayTime { get; private set; }

        public Vector3 FaceOffset { get; private set; }

        public LookAtViewData(
            string animPath,
            string facePath,
            string faceAnchor,
            float maxLocalFaceDistance,
            float maxGlobalFaceDistance,
            float blendTime,
            float delayTime,
            Vector3 faceOffset)
        {
            AnimPath = animPath;
            FacePath = facePath;
            FaceAnchor = faceAnchor;
            MaxLocalFaceDistance = maxLocalFaceDistance;
            MaxGlobalFaceDistance = maxGlobalFaceDistance;
            BlendTime = blendTime;
            DelayTime = delayTime;
            FaceOffset = faceOffset;
        }
    }
}

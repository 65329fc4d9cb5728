/*
 * Creates walker controllers for an owner object, either idle or aimed at a transform or at a
 * position and rotation; walkAtStart picks immediate walking. SetupNormalStyles supplies the walk
 * styles.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.PathFinding
{
    public interface IWalkerFactory
    {
        void SetupNormalStyles(WalkStyle[] normalStyles);
        IWalkerController Create(GameObject owner, IWalkerModel model);
        IWalkerController Create(GameObject owner, Transform target, bool walkAtStart, IWalkerModel model);
        IWalkerController Create(GameObject owner, Vector3 targetPosition, Quaternion targetRotation, bool walkAtStart, IWalkerModel model);
    }
}

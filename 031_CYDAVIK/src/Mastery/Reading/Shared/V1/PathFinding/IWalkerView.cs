/*
 * Walker view exposing position, rotation, a pause switch, a life cycle component and the current
 * jump animation phase.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.PathFinding
{
    /// <summary>
    /// The phases of a single jump, set on the view through AnimationState.
    /// </summary>
    public enum WalkAnimationState
    {
        PreTakeOff,
        InJump,
        PostLanding
    }

    public interface IWalkerView : IView<IWalkerModel>
    {
        Vector3 Position { get; set; }
        Quaternion Rotation { get; set; }
        WalkAnimationState AnimationState { get; set; }
        void SetPaused(bool value);
        IUnityLifeCycleComponent UnityLifeCycleComponent { get; }
    }
}

/*
 * Moves an object in steps toward a target position and rotation, with WalkState running from
 * ToStart through the jump phases to completion or cancellation. UpdatePosition advances the walk
 * by a delta time and ProcessNextStep begins the next step. The StateUpdated and WalkCompleted
 * events report progress.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.PathFinding
{
    public delegate void WalkStateUpdateHandler(object sender, WalkStateUpdatedArgs args);

    public interface IWalkerController : IController<IWalkerModel, IWalkerView>
    {
        Vector3 TargetPosition { get; set; }
        Quaternion TargetRotation { get; set; }
        bool ShouldUsePhysicsSafeTarget { get; set; }
        bool IsWalking { get; }
        bool IsStepInProgress { get; }
        bool IsFinalStep { get; }
        WalkState WalkState { get; set; }

        event WalkStateUpdateHandler StateUpdated;
        event WalkStateUpdateHandler WalkCompleted;

        void SetPaused(bool value);
        void ResetWalkCompletedListeners();
        void Start(bool shouldResetCompletedListeners = false);
        void Stop();

        void UpdatePosition(float deltaTime);
        void ProcessNextStep();
    }
}

/*
 * Declares the bone states and the controller contract that pairs an IBoneModel with an IBoneView.
 * The contract covers position, collider, drag, state and kinematic properties, a Dragged event,
 * and jump and path motions that return promises, along with CancelAllMoves.
 */
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones
{
    #region States
    internal enum BoneState
    {
        Idle,
        Held,
        FeedReady,
        Consumed
    }
    #endregion

    #region Callbacks
    /// <summary>
    /// Uses the same sender-plus-args shape as BlurtStateChangedHandler.
    /// </summary>
    internal delegate void BoneStateChangedHandler(object sender, BoneStateChangedArgs args);
    #endregion

    #region Controller
    internal interface IBoneController: IController<IBoneModel, IBoneView>
    {
        #region Properties
        Vector3 Position { set; get; }
        BoxCollider Collider { get; }
        bool IsDraggableEnabled { set; get; }
        BoneState State { set;get; }
        bool IsKinematic { set;get; }
        #endregion

        #region Events
        event DraggableEventHandler Dragged;
        #endregion

        #region Public
        void SetParent(Transform parent);
        IPromise JumpToTarget(Vector3 target, float jumpStrength, float jumpDuration);
        IPromise MoveAlongPath(Vector3[] wayPoints, float moveDuration);
        void CancelAllMoves();
        #endregion
    }
    #endregion
}

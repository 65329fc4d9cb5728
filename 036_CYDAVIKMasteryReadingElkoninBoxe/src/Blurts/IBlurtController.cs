/*
 * Declares the blurt states, the blurt expressions and the controller contract that
 * BlurtsGroupController drives. The controller pairs an IBlurtModel with an IBlurtView. It exposes
 * the placement and animation properties the group sets and the Dragged and StateChanged events
 * the group re-raises. Its motions and animations return promises, so callers can wait for them to
 * finish.
 */
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SFX;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts
{
    #region Expressions
    internal enum BlurtExpression
    {
        Attraction,
        Excited,
        Surprised,
        Disappointed,
        NormalJump,
        ElongatedJump,
        Aghast,
        PhonemeJump
    }
    #endregion

    #region States
    /// <summary>
    /// GetUnplacedBlurts treats every value other than Placed as unplaced, and the group sets
    /// Celebrating only after the celebration walk ends.
    /// </summary>
    internal enum BlurtState
    {
        Idle,
        Held,
        Placed,
        Finished,
        Celebrating,
        Moving
    }
    #endregion

    #region Callbacks
    internal delegate void BlurtStateChangedHandler(object sender, BlurtStateChangedArgs args);
    #endregion

    /// <summary>
    /// BlurtsGroupController reads or writes State, SoundId, RootPosition, IsDraggableEnabled,
    /// AreIdleBreaksEnabled, AnimatorLinkPosition and CelebrationGroupSize on each blurt.
    /// </summary>
    internal interface IBlurtController : IController<IBlurtModel, IBlurtView>
    {
        #region Properties
        bool IsDraggableEnabled { get; set; }
        /// <summary>
        /// This property is write-only; ShuffleOrder sets it to true before rotating each blurt.
        /// </summary>
        bool IsRigidBodyEnabled { set;}
        BoxCollider Collider { get; }
        Vector3 RootPosition { get; set; }
        Vector3 CenterPosition { get; }
        Transform Transform { get; }
        string SoundId  { get; set; }
        int AnimatorLinkPosition { get; set; }
        int CelebrationGroupSize { get; set; }
        BlurtState State  { get; set; }
        bool AreIdleBreaksEnabled { get; set; }
        SFXKeys SFXKeys { get; set; }
        #endregion

        #region Events
        event DraggableEventHandler Dragged;
        event BlurtStateChangedHandler StateChanged;
        #endregion

        #region Public
        void SetActive(bool isActive);
        IPromise PlayExpression(BlurtExpression expression);
        IPromise PlayLinkAnimation(bool toLink);
        IPromise WalkToTarget(Vector3 target, bool shouldUseSafePhysicsSurface = true);
        IPromise JumpToTarget(Vector3 target, float jumpStrength, float jumpDuration);
        IPromise RotateToValue(Quaternion finalRotation, float duration);
        IPromise PlayPhonemeAnimation();
        IPromise PlayElongatedSequence(string currentWord);
        IPromise MoveToDogsBack();
        IPromise PlayUnison(string word);
        IPromise LeaveDogsBack(bool isSuccess, int version);
        void SetParent(Transform parent);
        void SetAnimatorTrigger(string trigger);
        void SetAsIntroBlurt();
        void SetMaterial(Material material);
        void ForceDesyncAnimator();
        void LookAt(Transform transform);
        #endregion
    }
}

/*
 * Contract for the Unity-side view of a blurt, bound to an IBlurtModel. It exposes the GameObject,
 * Transform, Animator, Rigidbody, shadow and the root and center positions. It turns commands into
 * animator triggers and bools, jumps, rotations, expressions and phoneme animations, and calls
 * that take time return an IPromise so a controller can chain or combine them.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Blurts
{
    internal interface IBlurtView : IView<IBlurtModel>
    {
        int AnimatorLinkPosition { get; set; }
        int AnimatorVersionParam { set; get; }
        IShadowController Shadow { get; set; }

        List<IRandomAnimationController> RandomAnimationControllers { get; set; }

        GameObject GameObject { get; }

        Vector3 RootPosition { get; set; }

        Vector3 CenterPosition { get; }

        Transform ShadowOwnerTransform { get; }

        bool LastTrackedRigidBodyEnabledState { get; }

        bool AreIdleBreaksEnabled { set; get; }

        Transform Transform { get; }

        void SetActive(bool isActive);
        
        IPromise PlayExpression(BlurtExpression expression, string phonemeToPlay = "");
        IPromise PlayLinkAnimation(bool toLink);

        /// <summary>
        /// Takes the jump power and duration directly, unlike the controller's WalkToTarget, which
        /// receives only a destination.
        /// </summary>
        IPromise JumpToPosition(Vector3 position, float jumpPower, float jumpDuration);

        IPromise RotateToValue(Quaternion finalRotation, float duration);

        IPromise PlayPhonemeAnimation(string phoneme);
        IPromise PlayUnison();
        
        void SetAnimatorTrigger(string trigger);
        void SetAnimatorBool(string flag, bool isOn);
        
        void SetMaterial(Material material);

        void SetAsIntroBlurt();
        
        #region AnimatorSettings
        void ForceDesyncAnimator();
        
        void PlayReset();
        void PlayWAHopOff(bool fromBox, bool correctAnswer);
        Animator Animator { get; }
        Rigidbody RigidBody { get; }

        void RoundEntry();

        void Transition(int variation);

        void SetAsCubbyBlurt(bool isCubbyBlurt);

        void OutOfHatch();

        void NormalJump(bool isJumping);

        bool IsActive();

        void SetSoundRoundTrigger(SoundRoundTriggers soundRoundTrigger);
        #endregion

        void SetColliderEnabled(bool enabled);

        /// <summary>
        /// The toTrack flag defaults to true. LastTrackedRigidBodyEnabledState is exposed
        /// separately from the Rigidbody itself.
        /// </summary>
        void SetRigidBodyEnabled(bool toEnable, bool toTrack = true);
        
        void SetParent(Transform parent);
    }
}

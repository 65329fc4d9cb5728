/*
 * View contract behind IBlurtController, bound to IBlurtModel and exposing the blurt's GameObject,
 * Transform, Animator and Rigidbody. Most members mirror the controller's. Several of them take as
 * arguments what the controller keeps as properties: PlayPhonemeAnimation takes a phoneme,
 * Transition a variation and PlayOnset a sound id. Animation calls return promises, like the
 * controller's.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Blurts
{
    internal interface IBlurtView : IView<IBlurtModel>, IView
    {
        int AnimatorLinkPosition { get; set; }

        int AnimatorVersionParam { get; set; }

        /// <summary>
        /// Settable, so the shadow controller is supplied from outside the view.
        /// </summary>
        IShadowController Shadow { get; set; }

        /// <summary>
        /// A list rather than a single controller, so one blurt can carry several random-animation
        /// controllers.
        /// </summary>
        List<IRandomAnimationController> RandomAnimationControllers { get; set; }

        GameObject GameObject { get; }

        Vector3 RootPosition { get; set; }

        Vector3 CenterPosition { get; }

        Transform ShadowOwnerTransform { get; }

        bool LastTrackedRigidBodyEnabledState { get; }

        bool AreIdleBreaksEnabled { get; set; }

        Transform Transform { get; }

        void SetActive(bool isActive);

        /// <summary>
        /// phonemeToPlay is optional, so a call with the expression alone matches the controller's
        /// one-argument PlayExpression.
        /// </summary>
        IPromise PlayExpression(BlurtExpression expression, string phonemeToPlay = "");

        IPromise PlayLinkAnimation(bool toLink);

        IPromise JumpToPosition(Vector3 position, float jumpPower, float jumpDuration);

        IPromise RotateToValue(Quaternion finalRotation, float duration);

        IPromise PlayPhonemeAnimation(string phoneme);

        IPromise PlayUnison();

        void SetAnimatorTrigger(string trigger);

        void SetAnimatorBool(string flag, bool isOn);

        void SetMaterial(Material material);

        void SetAsIntroBlurt();

        void ForceDesyncAnimator();

        void SetRigidBodyEnabled(bool toEnable, bool toTrack = true);

        void SetParent(Transform parent);

        Animator Animator { get; }

        void PlayReset();

        Rigidbody RigidBody { get; }

        void RoundEntry();

        void Transition(int variation);

        void NormalJump(bool isJumping);

        bool IsActive();

        void SetColliderEnabled(bool enabled);

        string WordFormat { get; }

        string WordOnsetFormat { get; }

        void SetTrigger(BlurtAnimationNames name);

        void SetBool(BlurtAnimationNames name, bool isOn);

        void SetFloat(BlurtAnimationNames name, float value);

        void SetInt(BlurtAnimationNames name, int value);

        bool IsCurrentTag(BlurtAnimationNames tag, int layer);

        string GetBlurtAnimString(BlurtAnimationNames animName);

        void ResetFace();

        Transform FaceTransform { get; }

        bool IsLinked();

        void PlayOnset(string soundID);

        void KillOnset();

        void EnableSlimeBits(bool toEnable);

        void EnableShakeParticles(bool toEnable);

        void SetupSlimeTexture(Texture slimeBitsTexture, Texture slimeTexture);
    }
}

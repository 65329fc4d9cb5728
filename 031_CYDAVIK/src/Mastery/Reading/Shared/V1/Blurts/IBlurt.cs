/*
 * Contract for an animated, draggable character that carries text, a sound id and a material, and
 * whose rigid body can be switched on or off. Init takes setup data, phoneme-to-text data, phoneme
 * blend data and a game data string. The walk, jump, rotate, expression, unison and phoneme calls
 * return promises, so callers can chain or wait on them, and OnWalkCompleted takes a walk promise
 * back.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.GameData;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Blurts
{
    public interface IBlurt
    {
        //Public getters
        string Text { get; }
        string SoundId { get; set; }
        Material Material { get; }

        GameObject GameObject { get; }
        Transform Transform { get; }

        Vector3 RootPosition { get; set; }
        Vector3 CenterPosition { get; }
        bool AreIdleBreaksEnabled { get; set; }
        int AnimatorLinkPosition { get; set; }
        int AnimatorVersionParam { get; set; }
        int CelebrationGroupSize { get; set; }
        bool IsDraggableEnabled { get; set; }
        bool IsRigidBodyEnabled { get; set; }
        /// <summary>
        /// Read-only; SetRigidBodyEnabled has a toTrack flag, true by default, that decides whether
        /// a change is recorded in this value.
        /// </summary>
        bool LastTrackedRigidBodyEnabledState { get; }
        List<IRandomAnimationController> RandomAnimationControllers { get; set; }
        IShadowController Shadow { get; set; }
        Transform ShadowOwnerTransform { get; }
        
        event DraggableEventHandler Dragged;

        void Init(BlurtSetupData data, PhonemeToTextData phonemeToTextData, BlendData phonemeBlendData, string blurtGameData);
        void SetRigidBodyEnabled(bool toEnable, bool toTrack = true);
        void LookAt(Transform transform);

        void SetAnimatorTrigger(string trigger);
        Promises.V1.Interfaces.IPromise PlayExpression(string expressionTrigger, float waitTime = 0);
        Promises.V1.Interfaces.IPromise PlayLinkAnimation(bool toLink);
        /// <summary>
        /// Physics-safe surface targeting stays on unless shouldUseSafePhysicsSurface is passed as
        /// false.
        /// </summary>
        Promises.V1.Interfaces.IPromise WalkToTarget(Vector3 target, bool shouldUseSafePhysicsSurface = true);
        void OnWalkCompleted(Promises.V1.Interfaces.IPromise walkPromise);
        Promises.V1.Interfaces.IPromise JumpToPosition(Vector3 position, float jumpPower, float jumpDuration);
        Promises.V1.Interfaces.IPromise RotateToValue(Quaternion finalRotation, float duration);
        Promises.V1.Interfaces.IPromise PlayUnison();
        Promises.V1.Interfaces.IPromise PlayUnisonAnim();
        Promises.V1.Interfaces.IPromise PlayPhonemeAnimation(string phoneme);
        void SetMaterial(Material material);
        void ForceDesyncAnimator();
    }
}

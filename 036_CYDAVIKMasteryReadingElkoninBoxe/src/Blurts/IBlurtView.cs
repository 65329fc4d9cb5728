/*
 * Contract for the scene-side part of a blurt. It covers the GameObject, the transforms, the
 * shadow and random-animation controllers, and the animator parameters. It also offers animations
 * and motions that return promises, so a controller can wait on them.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts
{
    internal interface IBlurtView : IView<IBlurtModel>
    {

        #region Properties
        int AnimatorLinkPosition { get; set; }
        int AnimatorVersionParam { get; set; }
        IShadowController Shadow { get; set; }
        List<IRandomAnimationController> RandomAnimationControllers { get; set; }

        GameObject GameObject { get; }
        Vector3 RootPosition { get; set; }
        Vector3 CenterPosition { get; }
        Transform ShadowOwnerTransform { get; }
        bool LastTrackedRigidBodyEnabledState { get; }
        bool AreIdleBreaksEnabled { get; set; }
        Transform Transform { get; }
        #endregion

        #region Public
        void SetActive(bool isActive);
        IPromise PlayExpression(BlurtExpression expression);
        IPromise PlayLinkAnimation(bool toLink);
        /// <summary>
        /// Counterpart of IBlurtController.JumpToTarget, taking the same position, power and
        /// duration arguments.
        /// </summary>
        IPromise JumpToPosition(Vector3 position, float jumpPower, float jumpDuration);
        IPromise RotateToValue(Quaternion finalRotation, float duration);
        /// <summary>
        /// Takes the phoneme as a string, whereas IBlurtController.PlayPhonemeAnimation takes no
        /// argument; likewise, PlayUnison here takes no word.
        /// </summary>
        IPromise PlayPhonemeAnimation(string phoneme);
        IPromise MoveToDogsBack();
        IPromise PlayUnison();
        IPromise PlayElongatedSequence(string currentWord);
        IPromise LeaveDogsBack(bool isSuccess, int version);
        void SetAnimatorTrigger(string trigger);
        void SetMaterial(Material material);
        void SetAsIntroBlurt();
        void ForceDesyncAnimator();
        void SetRigidBodyEnabled(bool toEnable, bool toTrack = true);
        void SetParent(Transform parent);
        #endregion
    }
}

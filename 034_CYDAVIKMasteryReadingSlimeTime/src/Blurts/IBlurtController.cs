/*
 * Contract for one blurt's controller over its model and view. Animation and movement calls return
 * promises the caller can chain, while the IEnumerator<float> members have the coroutine form the
 * pinball controller hands to the game coroutine service. Drop targets are exposed through
 * CurrentTarget, PreviousTarget, Targets and HomeDropZone, and the blurt raises Dragged and
 * StateChanged. The pinball controller compares SoundId with the round's words and waits on the
 * float PlayWord returns before the next blurt speaks.
 */
using System.Collections.Generic;
using UnityEngine;
using UAnim = UnityEngine.Animator;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.SlimeTime.GameWorld;
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Blurts
{
    /// <summary>
    /// Shared handler signature for state changes; IBlurtModel, IBlurtController,
    /// IBlurtsGroupController and IGameWorldController all expose events of this type, so one
    /// handler can be subscribed at any of those levels.
    /// </summary>
    internal delegate void BlurtStateChangedHandler(object sender, BlurtStateChangedArgs args);

    internal interface IBlurtController : IController<IBlurtModel, IBlurtView>, IController
    {
        bool IsDraggableEnabled { get; set; }

        bool AcceptingInput { get; set; }

        /// <summary>
        /// Write-only here, so code that needs the current value has to keep it itself.
        /// </summary>
        bool IsRigidBodyEnabled { set; }

        Vector3 RootPosition { get; set; }

        Vector3 CenterPosition { get; }

        Transform Transform { get; }

        string SoundId { get; set; }

        string ElongatedSoundId { get; set; }

        string Phoneme { get; set;}

        int AnimatorLinkPosition { get; set; }

        int CelebrationGroupSize { get; set; }

        BlurtState State { get; set; }

        bool AreIdleBreaksEnabled { get; set; }

        event DraggableEventHandler Dragged;

        event BlurtStateChangedHandler StateChanged;

        void SetActive(bool isActive);

        void Destroy();

        IPromise PlayExpression(BlurtExpression expression);

        IPromise PlayLinkAnimation(bool toLink);

        /// <summary>
        /// shouldUseSafePhysicsSurface is true when a caller passes only the target.
        /// </summary>
        IPromise WalkToTarget(Vector3 target, bool shouldUseSafePhysicsSurface = true);

        IPromise JumpToTarget(Vector3 target, float jumpStrength, float jumpDuration);

        IPromise RotateToValue(Quaternion finalRotation, float duration);

        IPromise PlayPhonemeAnimation();

        IPromise PlayUnison();

        void SetParent(Transform parent);

        void SetAnimatorTrigger(string trigger);

        void SetAnimatorBool(string flag, bool isOn);

        void SetAsIntroBlurt();

        void SetMaterial(Material material);

        void ForceDesyncAnimator();

        void LookAt(Transform transform);

        int SlotOccupied {get;set;}

        void SetToAcceptInput(bool acceptingInput);

        void PlayReset();

        /// <summary>
        /// Returns an enumerator to be stepped by a coroutine runner, not a promise to chain like
        /// the movement calls above.
        /// </summary>
        IEnumerator<float> JumpToShelf();
        void RoundEntry();
        bool BlurtHasExited { get; set; }
        IGameWorldController WorldController { get; set; }
        void SetTempFloat(float value);
        int HomeSlot { get; set; }
        string ObjectName { get; set; }
        void Transition();
        void NormalJump(bool isJumping);
        bool IsActive();
        int TransitionVariation { get; set; }
        void SetColliderEnabled(bool enabled);
        BlurtDropTarget CurrentTarget { get; set; }
        IPromise ReturnToStart();
        void KillJumpTween();
        bool JumpTweenActive { get; }
        void SetTargets(params BlurtDropTarget[] targets);
        BlurtDropTarget[] Targets { get; set; }
        void HandleBlurtDrop(BlurtDropTarget foundTarget);
        IPromise FallToGround();
        /// <summary>
        /// PinballMachineController.ReciteWords passes the returned float straight to
        /// WaitForSeconds, and TapBlurtOnDropTarget hands it to the wait promise service, so it is
        /// treated as the time the word takes.
        /// </summary>
        float PlayWord(bool onset = false, bool withLink = false, bool wa = false);
        void SetBlurtWord(string word);
        bool OnlyAllowTapping { get; set; }
        void SetBlurtHidden(bool toHide);
        void SetTrigger(BlurtAnimationNames name);
        void SetFloat(BlurtAnimationNames name, float value);
        void SetBool(BlurtAnimationNames name, bool isOn);
        void SetInt(BlurtAnimationNames name, int value);
        /// <summary>
        /// layer defaults to 1 here; the view's IsCurrentTag has no default, so every call made
        /// directly on the view must name a layer.
        /// </summary>
        bool IsCurrentTag(BlurtAnimationNames tag, int layer = 1);
        string GetBlurtAnimString(BlurtAnimationNames animName);

        Transform HomeLocator { get; set; }

        UAnim GetAnimator { get; }

        bool TappedAtLeastOnce { get; set; }
        void UpdateFace(float elapsedTime);
        void ResetFace();
        BlurtDropTarget HomeDropZone { get; set; }
        void JumpToHomeLocator();
        void JumpToSlimeSpot();
        Transform FaceTransform { get; }
        IPromise JumpToPosition(Vector3 position, float jumpPower, float jumpDuration);
        bool IsLinked();
        void PlayOnset();
        void KillOnset();
        void EnableSlimeBits(bool toEnable);
        void EnableShakeParticles(bool toEnable);
        void StopSpeaking();
        BlurtDropTarget PreviousTarget { get; }
        void SetupSlimeTexture(Texture slimeBitsTexture, Texture slimeTexture);

    }
}

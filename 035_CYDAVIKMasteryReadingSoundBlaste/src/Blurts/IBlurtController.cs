/*
 * Declares the states and expressions a blurt can take and the controller contract for one blurt,
 * built on a SpruceMVC controller over IBlurtModel and IBlurtView. The contract covers dragging,
 * state, sound and phoneme ids, animator control, and movement and animation calls that return
 * promises so groups can wait on them.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using UnityEngine;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Blurts
{
    /// <summary>
    /// The group controller treats every state except Placed as unplaced. It sets Celebrating once
    /// a celebration arrangement is complete.
    /// </summary>
    internal enum BlurtState
    {
        Idle,
        Held,
        Placed,
        Finished,
        Celebrating,
        DomeIdle
    }

    /// <summary>
    /// Passed to PlayExpression. The group sends one value to many blurts at once.
    /// </summary>
    internal enum BlurtExpression
    {
        Attraction,
        Excited,
        Surprised,
        Disappointed,
        NormalJump,
        ElongatedJump,
        Aghast,
        PhonemeJump,
        Celebration,
        Idle
    }
    
    /// <summary>
    /// Signature shared by a blurt's StateChanged event and the group's BlurtStateChanged relay.
    /// </summary>
    internal delegate void BlurtStateChangedHandler(object sender, BlurtStateChangedArgs args);
    
    internal interface IBlurtController : CYDAVIK.SpruceMVC.Interfaces.IController<IBlurtModel, IBlurtView>
    {
        bool IsDraggableEnabled { set; get; }

        bool AcceptingInput { set; get; }
        bool IsRigidBodyEnabled { set; }
        /// <summary>
        /// Settable so starting spots can place a blurt instantly. It is also read as the x and y
        /// base for group targets.
        /// </summary>
        Vector3 RootPosition { set; get; }
        Vector3 CenterPosition { get; }
        
        Transform Transform { get; }
        
        /// <summary>
        /// The group matches this with == in GetBlurtBySound.
        /// </summary>
        string SoundId { set; get; }
        
        string ElongatedSoundId { set; get; }
        
        string Phoneme { set; get; }
        
        /// <summary>
        /// Set to the blurt's slot index during celebration arrangement. CelebrationGroupSize
        /// receives the number of transforms in that arrangement.
        /// </summary>
        int AnimatorLinkPosition { set; get; }
        int CelebrationGroupSize { set; get; }

        BlurtState State { set; get; }
        
        bool AreIdleBreaksEnabled { set; get; }

        event DraggableEventHandler Dragged;
        
        event BlurtStateChangedHandler StateChanged;
        
        void SetActive(bool isActive);

        void Destroy();
        
        IPromise PlayExpression(BlurtExpression expression);
        IPromise PlayLinkAnimation(bool toLink = true);
        
        /// <summary>
        /// The group waits on this promise for every move and records RootPosition once it
        /// resolves.
        /// </summary>
        IPromise WalkToTarget(Vector3 target, bool shouldUseSafePhysicsSurface = true);
        IPromise JumpToTarget(Vector3 target, float jumpStrength, float jumpDuration);

        /// <summary>
        /// The group calls this with a duration of 0.01 to snap a blurt to its celebration spot's
        /// rotation.
        /// </summary>
        IPromise RotateToValue(Quaternion finalRotation, float duration);
        
        
        IPromise PlayPhonemeAnimation();
        
        IPromise PlayUnison();
        
        void SetParent(Transform parent);

        void SetAnimatorTrigger(string trigger);

        void SetSoundRoundTrigger(SoundRoundTriggers soundRoundTrigger);

        void SetAnimatorBool(string flag, bool isOn);

        #region UNISON

        void SetAsIntroBlurt();

        #endregion
        
        #region Materials
        void SetMaterial(Material material);
        
        #endregion

        #region AnimatorSettings

        void ForceDesyncAnimator();

        void LookAt(Transform transform);
        int SlotOccupied { set; get; }
        void SetToAcceptInput(bool acceptingInput);
        void PlayReset();
        void PlayWAHopOff(bool fromBox, bool correctAnswer = false);

        IEnumerator<float> JumpToShelf();

        void RoundEntry();

        IGameWorldController WorldController { set; get; }
        void SetTempFloat(float value);
        int HomeSlot { get; set; }
        string ObjectName { get; set; }
        void Transition();

        void SetAsCubbyBlurt(bool isCubbyBlurt);

        void OutOfHatch();

        void NormalJump(bool isJumping);

        bool IsActive();

        Vector3 DomeCenter { get; set; }

        int TransitionVariation { get; set; }

        void SetColliderEnabled(bool enabled);
        #endregion
    }
}

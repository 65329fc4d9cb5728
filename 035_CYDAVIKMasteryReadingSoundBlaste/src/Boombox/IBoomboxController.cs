/*
 * Declares the MVC contracts for the boombox: a controller covering blurt slots, lights, door,
 * tray, lever, hatch, and dome and intro blurts; a model that carries only view data; and a view
 * that exposes scene objects, colliders, animation strings and path formats. Slot state is exposed
 * as the arrays SlotOccupied and BlurtInSlot next to the BlurtSlots transforms. Coroutine-style
 * members return IEnumerator<float>, and the done button refresh is held as a delegate in
 * DoneButtonActiveFunction.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.SoundBlaster.Blurts;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Boombox
{
    /// <summary>
    /// Callback signature for the done button refresh; kill defaults to false, so a call with no
    /// argument passes false.
    /// </summary>
    internal delegate void DoneButtonUpdateFunctionToCall(bool kill = false);

    internal interface IBoomboxController
        : IController<IBoomboxModel, IBoomboxView> // IController<...>
    {
        // PROPERTIES
        Transform[] BlurtSlots { get; }
        void SetupBlurtSlots();
        Transform myTransform { get; }
        void SetTransform(Transform transform);
        bool[] SlotOccupied { get; }
        IBlurtController[] BlurtInSlot { get; }
        /// <summary>
        /// Places a blurt in a slot; the flags choose instant or animated movement, skipping
        /// movement, a jump with its power (default .04), and whether to skip the update step.
        /// SetSlotTakenNoUpdate below offers a subset of these flags.
        /// </summary>
        void SetSlotTaken(IBlurtController blurt, int slotNumber, bool instantMovement = false, bool DoNotMove = false, bool jump = false, float jumpPower = .04f, bool noUpdate = false);
        void SetSlotTakenNoUpdate(IBlurtController blurt, int slotNumber, bool instantMovement = false, bool DoNotMove = false);
        void ResetBlurtPositions(bool alsoResetTrigger = false, bool parent = false);
        int FindClosestSlot(IBlurtController blurt);
        /// <summary>
        /// Each release call has a NoUpdate twin, matching the SetSlotTaken pair above.
        /// </summary>
        void ReleaseSlot(IBlurtController blurt);
        void ReleaseSlotNoUpdate(IBlurtController blurt);
        void OpenMainDoor(bool isOpen = true);
        void OpenTray(bool isOpen = true);
        void RoundStart();
        void PullLever();
        GameObject SubmitButtonGameObject { get; }

        // EVENTS
        event ClickableEventHandler ButtonClicked;
        event ClickableEventHandler LeverClicked;
        event ClickableEventHandler ShelfClicked;
        event ClickableEventHandler CubbyClicked;
        event ClickableEventHandler Slot1Clicked;
        event ClickableEventHandler Slot2Clicked;
        event ClickableEventHandler Slot3Clicked;
        event DraggableEventHandler LeverDragged;
        /// <summary>
        /// Both parameters default to true.
        /// </summary>
        void SetButtonEnabled(bool toEnable = true, bool alsoUpdateButtonView = true);
        void FreeUpSlotsAndBlurts();
        void SetupDefaultBlurts(IBlurtController[] blurts, bool instantMovement, bool dontUpdateDoneButton = false);
        /// <summary>
        /// Returns IEnumerator&lt;float&gt; rather than a promise, so it advances by enumeration;
        /// jumpPower defaults to .04, as in SetSlotTaken.
        /// </summary>
        IEnumerator<float> ResetBlurtsBackToHome(IBlurtController[] blurts, float jumpPower = .04f, bool noUpdate = false);
        string GetBlurtCombinedString();
        string[] GetAllBlurtStrings(bool includeCubbyBlurt = false);
        /// <summary>
        /// Two overloads: by slot index with an optional elongated form, or by blurt controller.
        /// </summary>
        void PlayBlurtPhoneme(int index, bool elongated = false);
        void PlayBlurtPhoneme(IBlurtController blurt);
        IBlurtController GetBlurtInSlot(int index);
        /// <summary>
        /// The view's PlaySpeakers takes only the on flag; isCorrect appears only at controller
        /// level.
        /// </summary>
        float Playspeakers(bool On, bool isCorrect = true);
        void Vibrate();
        void StopVibrate();
        /// <summary>
        /// Settable, so the boombox can hold a reference back to the game world, which in turn
        /// exposes the boombox as BoomBox.
        /// </summary>
        IGameWorldController WorldController { get; set; }
        Transform GetEmptyShelfSlotTransform(IBlurtController blurt);
        Transform LeverTransform { get; }
        Transform HelpingHandCheckMarkDummy { get; }
        Transform HelpingHandLeverDummy { get; }
        void DisableBoxLight(int light);
        void EnableBoxLight(int light);
        void DisableAllBoxLights();
        void EnableAllBoxLights();
        void Shuffle();
        IBlurtController FindBlurtOnShelf();
        void OpenHatch(bool toOpen);
        DoneButtonUpdateFunctionToCall DoneButtonActiveFunction { get; set; }
        void SetDomeBlurtsToSleep();
        void SetDomeBlurtsToIdle();
        void SetupDomeBlurts();
        void SetupIntroBlurts();
        IBlurtController GetBlurtByPhoneme(string phoneme);
        void EnableDomeLights();
        void DisableDomeLights();
        void StartIntroBlurts();
        IEnumerator<float> DisableIntroBlurts();
        bool DoneButtonEnabled { get; }
        /// <summary>
        /// stayLooping defaults to false, and the view declares the same signature.
        /// </summary>
        void PlayButtonAttractVfx(bool toPlay, bool stayLooping = false);
        List<IBlurtController> GetAllBlurtsShuffle();
        IBlurtController[] GrabNewDomeBlurts();
        int CurrentCubbyIndex { get; }
        IBlurtController GetCubbyBlurt();
        void SetBlurtSleep(IBlurtController blurt, bool toSleep);
        void Pause();
        void Resume();
    }

    internal interface IBoomboxModel
    {
        BoomboxViewData ViewData { get; }
    }

    internal interface IBoomboxView
        : IView<IBoomboxModel> // IView
    {
        // PROPERTIES
        bool IsButtonEnabled { get; set; }
        GameObject SubmitButtonGo { get; }
        GameObject LeverGameObject { get; }
        GameObject[] BoxLights { get; }
        GameObject[] ElkoninSlotColliders { get; }
        GameObject ShelfCollider { get; }
        GameObject CubbyCollider { get; }
        IShadowController Shadow { get; set; }
        void OpenMainDoor(bool isOpen);
        void OpenTray(bool isOpen);
        void Vibrate();
        void StopVibrate();
        void PlaySpeakers(bool On);
        void RoundStart();
        void PullLever();
        void Shuffle();
        Dictionary<int, string> SlotNumToBoxString { get; }
        string CardAttachPath { get; }
        Transform HelpingHandCheckMarkDummy { get; }
        Transform HelpingHandLeverDummy { get; }
        void DisableBoxLight(int light);
        void EnableBoxLight(int light);
        void DisableAllBoxLights();
        void EnableAllBoxLights();
        Transform ShadowOwnerTransform { get; }
        void OpenHatch(bool toOpen);
        string BlurtAttachPath { get; }
        string SleepFlag { get; }
        string IdleTrigger { get; }
        string IntroTrigger { get; }
        Transform OutOfHatchDummyTransform { get; }
        void EnableDomeLights();
        void DisableDomeLights();
        string BlurtSlotPathFormat { get; }
        void PlayButtonAttractVfx(bool toPlay, bool stayLooping = false);
        void InitBlurtIdle(int count);
    }
}

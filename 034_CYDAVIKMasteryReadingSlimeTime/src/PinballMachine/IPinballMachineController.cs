using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.SlimeTime.GameWorld;
using CYDAVIK.Mastery.Reading.SlimeTime.PlayerData;
using CYDAVIK.Mastery.Reading.SlimeTime.Blurts;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.Promises.V1.Interfaces;
using IEnumeratorFloat = System.Collections.Generic.IEnumerator<float>;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine
{
    /// <summary>
    /// Controller for the pinball machine board: animations, drop targets, lights, sun rays and blurt recitals.
    /// </summary>
    internal interface IPinballMachineController : IController<IPinballMachineModel, IPinballMachineView>
    {
        /// <summary>
        /// Root transform of the machine in the scene; the blurt, lever and light locators below
        /// hang off the same board.
        /// </summary>
        Transform MyTransform { get; }


        /// <summary>
        /// Forwards to the view's machine Animator; the enum name is resolved to its string with
        /// GetPinballMachineAnimString.
        /// </summary>
        void SetTrigger(PinballMachineAnimationNames name);

        void SetSlimeTrigger(SlimeAnimationNames name);

        /// <summary>
        /// puddleNumber picks which puddle Animator receives the trigger, so it must be a valid
        /// index into the scene's puddles.
        /// </summary>
        void SetPuddleTrigger(PuddleAnimationNames name, int puddleNumber = 1);

        void SetFloat(PinballMachineAnimationNames name, float value);

        void SetBool(PinballMachineAnimationNames name, bool isOn);

        void SetInt(PinballMachineAnimationNames name, int value);

        /// <summary>
        /// Returns the board's animators to their start state between rounds or levels.
        /// </summary>
        void Reset();


        /// <summary>
        /// Two world controller slots exist; this one and ViewWorldController may refer to
        /// different controllers, so use the one the call site expects.
        /// </summary>
        IGameWorldController WorldController { get; set; }

        IGameWorldController ViewWorldController { get; set; }


        // GameWorld events that we want to forward to
        // the interface.
        event ClickableEventHandler DoneButtonClicked;
        /// <summary>
        /// These events are raised again here so the interface can listen to the board without
        /// subscribing to each clickable in the world.
        /// </summary>
        event ClickableEventHandler LeverClicked;
        event DraggableEventHandler LeverDragged;
        event ClickableEventHandler SlimeAreaClicked;
        event ClickableEventHandler HomeAreaClicked;
        /// <summary>
        /// Chime area 0 has a separate event per level because the same area is wired differently
        /// in level one and level two.
        /// </summary>
        event ClickableEventHandler ChimeArea0Level1Clicked;
        event ClickableEventHandler ChimeArea0Level2Clicked;
        event ClickableEventHandler ChimeArea1Clicked;
        // clickable events and State information.

        bool IsCurrentTag(PinballMachineAnimationNames tag, string layerName);

        /// <summary>
        /// layerName is the Animator layer to check; a tag on one layer says nothing about the
        /// other layers.
        /// </summary>
        bool IsCurrentTag(SlimeAnimationNames tag, string layerName);


        // Unity Animators deal in hashes for actual work.  They cannot do an O(1) getName
        // So we store strings to look up these names
        string GetPinballMachineAnimString(PinballMachineAnimationNames animName);

        string GetSlimeAnimString(SlimeAnimationNames animName);

        string GetPuddleAnimString(PuddleAnimationNames animName);

        void Pause();

        void Resume();

        // accessor for the dull blurt locators.  The problem this exists to solve is that we want the slimed blurts to land in the proper locators
        // so that in the shelves we can see the slime dripping down the blurt.
        // fromNum is 1,2, or 3, and indicates the position of the locator, set up in the scene.
        Transform GetBlurtShelfLocator(int fromNum);

        // The dull blurts will want to fire from a specific trigger
        Transform GetBlurtTriggerLocator(int fromNum);

        /// <summary>
        /// The dunk shelf has a single locator, so unlike the numbered shelves it takes no index.
        /// </summary>
        Transform GetBlurtDunkShelfLocator();

        Transform GetBlurtTubeLocator(int fromNum);

        Transform GetBlurtDoorLocator(int fromNum);

        Transform GetSunLocator();
        /// <summary>
        /// Returns the first free shelf for the blurt. ignoreThisTarget lets a blurt that is
        /// already placed skip its own slot when it moves.
        /// </summary>
        BlurtDropTarget FindEmptyShelf(IBlurtController blurt, bool ignoreAnswerChange = false, BlurtDropTarget ignoreThisTarget = null);

        BlurtDropTarget[] AllDropTargets { get; }

        /// <summary>
        /// Frees every drop zone so that each target counts as empty for later FindEmptyShelf
        /// calls.
        /// </summary>
        void ReleaseDropZones();
        void SetBlurtDropTargetColliders();

        Transform LeverTransform { get; }
        Transform DoneButtonTransform { get; }

        Transform DoneButtonLocator { get; }


        /// <summary>
        /// Index of the anchor slot; DropTargetsMinusAnchor is AllDropTargets without this entry.
        /// </summary>
        int AnchorDropZoneNumber { get; }

        int DunkDropZoneNumber { get; }

        /// <summary>
        /// These filtered arrays are views of AllDropTargets and stay in step with it.
        /// </summary>
        BlurtDropTarget[] DropTargetsMinusAnchor { get; }


        BlurtDropTarget[] DropTargetsMinusDunkTank { get; }

        // these are the targets not including the dunk shelf found in prefab
        BlurtDropTarget[] AnchorDropTargets { get; }

        BlurtDropTarget GetDropTargetByName(DropTargetNames name);

        // so we need an external way to apply answer changed events.  This means from slot to slot, or slot to dunkTank.
        void AnswerChanged(AnswerChangeEvent.EventType eventType, string blurtText, bool fireEvent = true, int targetSlot = -1, bool toSlime = false);

        void SetButtonEnabled(bool on = true);

        bool DoneButtonEnabled { get; }

        /// <summary>
        /// Re-checks the board and enables or disables the done button through
        /// DoneButtonActiveFunction.
        /// </summary>
        void UpdateDoneButton();

        bool TargetBlurtInRhymeZone();

        bool TargetBlurtInSlimeZone();


        //if this is true, then we are only taking off the rotation on the recite.
        // passing in true also will turn on green on the target.
        IEnumeratorFloat BlurtsOnTriggerReciteWords(bool onset = false, bool wa = false);
        IEnumeratorFloat BlurtOnDunkReciteWord(bool onset = false, bool wa = false);
        IEnumeratorFloat BlurtsOnShelfReciteWords(bool onset = false, bool wa = false);


        BlurtDropTarget GetDropTargetByTriggerNumber(int number);
        /// <summary>
        /// Callers step the recitals as coroutines; each yielded float is a wait time before the
        /// next step.
        /// </summary>
        IEnumeratorFloat ChainedBlurtsReciteWords(bool onset = false, bool wa = false);

        BlurtDropTarget GetDropTargetByShelfNumber(int number);


        /// <summary>
        /// Steps through the sun ray animation; GetTotalSunrays keeps the real count even after the
        /// lights reach their maximum.
        /// </summary>
        IEnumeratorFloat AddSunRay();

        int GetTotalSunrays { get; }

        void PlayDunkSplashFX();
        void PlaySlimeGushFX();
        void PlaySlimeDetachFX();
        void PlaySlimeSplashFX();

        // determines if the answered blurts are a pair, used to see if the lights should flash for adding a sun ray
        bool LevelTwoAreRhymingBlurtsOnAnswerFlippers();
        bool BossAreRhymingBlurtsOnAnswerFlippers();
        bool LevelTwoAndBossIsNonRhymeBlurtOnDunkFlipper();
        /// <summary>
        /// True once every sun light is lit; further rays still count but light nothing new.
        /// </summary>
        bool SunRaysAtMax();

        void RunTutorialLightShow();

        void RunOutroLightShow();

        void LightExtraBright(int index, bool isOn);

        DoneButtonUpdateFunctionToCall DoneButtonActiveFunction { get; set; }

        IEnumeratorFloat MakeFlipperBlurtsAttract(float delay);
        /// <summary>
        /// The promise resolves after the tapped blurt has played its word, so a sequence can be
        /// chained after it.
        /// </summary>
        IPromise TapBlurtOnDropTarget(BlurtDropTarget dropTarget, bool onset = false);

        IBlurtController FindNonRhymeBlurt();

        // override set the attract to your wishes...
        IPromise TurnAttractOn(LightAttracts lightToTurnOn, float? startDelay = null, float? cycleDuration = null, bool useFail = false, LightAttractTypes lightAttractType = LightAttractTypes.Telephone);

        IPromise TurnAttractOff(LightAttracts lightToTurnOff);

        IPromise TurnAllAttractsOff();

        // so the way to see if we move to the next round
        void TryBlurtRecital(IBlurtController blurtThatWasPlaced, BlurtDropTarget cameFromThisTarget);

        void SetupSunAndLights(Texture slimeTexture, Color effectsColor, Texture slimeBitsTexture);

        // this only applies to level II, which has two triggers for introBlurt (spiral in the intro).
        BlurtDropTarget LevelTwoFindEmptyTrigger(IBlurtController blurt, BlurtDropTarget ignoreThisTarget);

        bool IsThereATriggerSlotAvailable(BlurtDropTarget ignoreThisTarget);

        bool IsDropTargetAMainFlipperTarget(BlurtDropTarget targetToCheck);

        bool IsDropTargetAShelfTarget(BlurtDropTarget targetToCheck);

        bool IsDropTargetASlimeTarget(BlurtDropTarget targetToCheck);

        Transform GetLeftFlipperTransform { get; }
        Transform GetRightFlipperTransform { get; }
        Transform GetSlimeFlipperTransform { get; }
        void JustAddSunRay();

        Animator RobotAnimator { get; }
        Transform RobotLocator { get; }
        Transform RobotLocatorIntro { get; }
        
        GameObject IntroOutro{ get; }

        IBlurtController[] OutroBlurts { get; }
        Animator OutroSlime { get; }

        void ResetPuddles();
        string GetDropTargetDestinationName(BlurtDropTarget targetToCheck);
        
        // internal mastered state or answers done thus far...
        string[] GetCurrentFlipperConfiguration();
        string[] GetCurrentFlipperConfigurationBoss1();
        string[] GetCurrentFlipperConfigurationBoss2();
        string[] GetShelfConfiguration();
        
        bool BossIsOnlySlimeSeatMissing();
        
        /// <summary>
        /// Unhooks the forwarded events and view references; call it before the controller is
        /// discarded.
        /// </summary>
        void Dispose();
        IEnumeratorFloat StartIntroLightShow();
        void StartOutroFailedLightShow();
        IEnumeratorFloat AddSunRayBoss();
        bool Level2IsOnlySlimeSeatMissing();
        void TurnOutroSlimeOn();
        void TurnOutroPuddlesOn();
        void SetOutroShadowEnabled(bool toEnabled);
        /// <summary>
        /// Only the controller sets these blurts, and it must do so before the outro that shows
        /// them plays.
        /// </summary>
        void SetOutroBlurts(IBlurtController[] blurts);
        GameObject RobotRoot { get; }
        GameObject[] OutroEffects{ get; }
        Animator[] OutroPuddleAnimators{ get; }
    }
}

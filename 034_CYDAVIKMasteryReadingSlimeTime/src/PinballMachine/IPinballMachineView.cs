using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.SlimeTime.Blurts;
using CYDAVIK.Mastery.Reading.SlimeTime.GameWorld;
using CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine;
using CYDAVIK.SpruceMVC.Interfaces;
using IEnumeratorFloat = System.Collections.Generic.IEnumerator<float>;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine
{
    /// <summary>
    /// Adding working methods to the SlimeTime version
    /// </summary>
   internal interface IPinballMachineView : IView<IPinballMachineModel>
   {
       void SetTrigger(PinballMachineAnimationNames name);

       void SetBool(PinballMachineAnimationNames name, bool isOn);

       void SetFloat(PinballMachineAnimationNames name, float value);

       void SetInt(PinballMachineAnimationNames name, int value);

       void SetSlimeTrigger(SlimeAnimationNames name);

       void SetPuddleTrigger(PuddleAnimationNames name, int puddleNumber);

       void Reset();

       GameObject GameObject { get;  }

       bool IsCurrentTag(PinballMachineAnimationNames tag, string layerName);

       bool IsCurrentTag(SlimeAnimationNames tag, string layerName);

       string GetPinballMachineAnimString(PinballMachineAnimationNames animName);

       string GetSlimeAnimString(SlimeAnimationNames animName);

       string GetPuddleAnimString(PuddleAnimationNames animName);

       Transform MyTransform { get; }
       Transform LeverTransform { get; }
       Transform DoneButtonTransform { get; }

       Transform DoneButtonLocator { get; }

       // accessor for the dull blurt locators.  The problem this exists to solve is that we want the slimed blurts to land in the proper locators
       // so that in the shelves we can see the slime dripping down the blurt.
       // fromNum is 1,2, or 3, and indicates the position of the locator, set up in the scene.
       Transform GetBlurtShelfLocator(int fromNum);

       // The dull blurts will want to fire from a specific trigger
       Transform GetBlurtTriggerLocator(int fromNum);

       Transform GetBlurtDunkShelfLocator();

       Transform GetBlurtTubeLocator(int fromNum);

       Transform GetBlurtDoorLocator(int fromNum);

       /// <summary>
       /// Stores the blurts shown in the outro under OutroBlurtRoot.
       /// </summary>
       void SetOutroBlurts(IBlurtController[] blurtControllers);

       void SetButtonEnabled(bool toEnable);

       bool IsButtonEnabled { get; }

       IEnumeratorFloat AddSunRay();
       
       // mirrorAnwers has the same number as the total answered...but the lights should not have that many
       // they only light up to 15, one for each level... so...we would need a way to record the real count.
       // this is it...
       int TotalSunrays { get; }

       void PlayDunkSplashFX();
       void PlaySlimeGushFX();
       void PlaySlimeDetachFX();
       void PlaySlimeSplashFX();
       bool SunRaysAtMax();

       IGameWorldController WorldController { get; set; }

       IEnumeratorFloat TutorialLightShow();

       IEnumeratorFloat OutroLightShow();

        void LightExtraBright(int index, bool on);

        /// <summary>
        /// attractType decides how the light animates: Telephone or TurnOn.
        /// </summary>
        void TurnAttractOn(LightAttracts lightToTurnOn, float? delay, float? turnOffAfter, bool leaveOn, LightAttractTypes attractType);

        void TurnAttractOff(LightAttracts lightToTurnOff);

        void TurnAllAttractsOff();

        void SetupSunAndLights(Texture slimeTexture, Color effectsColor, Texture slimeBitsTexture);

        /// <summary>
        /// Boss and initial blurts fire from their own sets of trigger locators, separate from
        /// GetBlurtTriggerLocator.
        /// </summary>
        Transform GetBossBlurtTriggerLocator(int fromNum);
        Transform GetInitialBlurtTriggerLocator(int fromNum);

        Transform GetLeftFlipperTransform { get; }
        Transform GetRightFlipperTransform { get; }
        Transform GetSlimeFlipperTransform { get; }
       void JustAddSunRay();
       Animator RobotAnimator { get;  }
       Transform RobotLocator { get;  }
       Transform RobotLocatorIntro { get;  }
       
       GameObject IntroOutro{ get; }

       IBlurtController[] OutroBlurts { get;  }
       Animator OutroSlime { get;  }

       void ResetPuddles();

       Transform GetSunLocator();
       IEnumeratorFloat StartIntroLightShow();
       IEnumeratorFloat StartOutroFailedLightShow();
       IEnumeratorFloat AddSunRayBoss();
       /// <summary>
       /// Places the flippers for the current level before any blurt lands on them.
       /// </summary>
       void SetupFlippers();
       GameObject RobotRoot { get;  }
       Transform OutroBlurtRoot { get;  }

       AnimatedTextureSetupData RobotFaceSetUpData { get;  }
   }
}

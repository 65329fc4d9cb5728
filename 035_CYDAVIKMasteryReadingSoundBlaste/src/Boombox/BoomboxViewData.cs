/*
 * Carries the names a boombox view needs: child object paths looked up under the boombox root,
 * animator parameter names and shader property names, plus shadow settings. Every value is passed
 * once to the constructor and exposed through get-only properties, so an instance cannot change
 * after it is built except through the arrays it holds. The view reads these in OnReady and in its
 * commands, and a name that does not match the scene or animator controller only shows up there.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Boombox
{
    internal class BoomboxViewData
    {
        /// <summary>
        /// Names of animator bool parameters; the view sets them with SetBool, so each stays in
        /// effect until set again.
        /// </summary>
        public string MainDoorToggle { get; }
        public string HatchToggle { get; }
        public string TrayToggle { get;  }
        public string ButtonEnableToggle { get; }
        /// <summary>
        /// Name of an animator trigger fired by PullLever.
        /// </summary>
        public string LeverTrigger { get; }
        public string VibrateToggle { get; }
        public string SpeakersOnToggle { get; }
        
        public string SubmitButtonPath { get; }
        
        public string LeverPath { get; }
        
        public string CardAttachPath { get; }
        
        /// <summary>
        /// These seven paths become slots 0 to 6 in the view's SlotNumToBoxString, in the order box
        /// left, middle, right, shelf left, middle, right, cubby.
        /// </summary>
        public string BoxLeftPath { get;  }
        
        public string BoxMidPath { get; }
        
        public string BoxRightPath { get; }
        
        public string ShelfLeftPath { get;  }
        
        public string ShelfMidPath { get;  }
        
        public string ShelfRightPath { get;  }
        
        public string CubbyPath { get; }

        /// <summary>
        /// The view exposes the transforms of these two children as HelpingHandCheckMarkDummy and
        /// HelpingHandLeverDummy.
        /// </summary>
        public string CheckmarkDummyPath { get; }
        
        public string LeverDummyPath { get; }

        /// <summary>
        /// Its length sets how many box lights the view holds; the view clamps light indices to
        /// this range.
        /// </summary>
        public string[] LightPaths { get; }

        public string RoundStartTrigger { get; }

        public string ShuffleTrigger { get; }
        public string BlurtAttachPath { get; }
        public string IdleTrigger { get;  }
        /// <summary>
        /// The view exposes this and the idle and intro names as properties without setting them
        /// itself.
        /// </summary>
        public string SleepFlag { get; }
        
        public string OutOfHatchPath { get; }

        public string IntroTrigger { get; }
        
        public string BodyPath { get;  }
        public string ButtonPath { get;  }
        public string DividersPath { get;  }
        public string GlassPath { get; }
        public string HandlePath { get;  }
        
        public string MainHatchPath { get; }
        
        public string RoundHatchPath { get;  }
        public string ShelfPath { get; }

        /// <summary>
        /// Texture property names tried in this order on each dome material; the standard name
        /// alone is used for the body's shared material.
        /// </summary>
        public string MainTextureShaderStringGlass { get; }
        
        public string MainTextureShaderStringStandard { get; }
        public string DoneButtonColorShaderString { get; }

        /// <summary>
        /// Returned unchanged by the view's BlurtSlotPathFormat property.
        /// </summary>
        public string BlurtSlotPathFormat { get; }
        
        public string AnimatorPath { get; }
        
        public string SubmitButtonGlowPath { get; }
        /// <summary>
        /// Integer animator parameter that InitBlurtIdle sets before firing DomeIdleResetTrigger.
        /// </summary>
        public string DomeCountAnimatorInt { get; }
        public string DomeIdleResetTrigger { get; }
        public string ShadowOwnerPath { get; }
        public ShadowViewData ShadowViewData { get; }
        public string ShelfColliderPath { get; }
        /// <summary>
        /// One collider object is looked up per entry, kept in the same order in
        /// ElkoninSlotColliders.
        /// </summary>
        public string[] ElkoninSlotPaths { get; }
        public string CubbyColliderPath { get; }
        
        public string SubmitButtonMaterialChildPath { get; }

        /// <summary>
        /// Parameters are positional and their order differs from the property order, for example
        /// lightPaths comes after roundStartTrigger, so swapped string arguments would still
        /// compile and only surface as wrong lookups.
        /// </summary>
        public BoomboxViewData(string mainDoorToggle, string hatchToggle, string trayToggle, string buttonEnableToggle, string leverTrigger, string vibrateToggle, string submitButtonPath, string leverPath, string cardAttachPath, string boxLeftPath, string boxMidPath, string boxRightPath, string shelfLeftPath, string shelfMidPath, string shelfRightPath, string cubbyPath, string checkmarkDummyPath, string leverDummyPath, string roundStartTrigger, string[] lightPaths, string speakersOnToggle, string shuffleTrigger, string blurtAttachPath, string idleTrigger, string sleepFlag, string outOfHatchPath, string bodyPath, string buttonPath, string dividersPath, string glassPath, string handlePath, string mainHatchPath, string roundHatchPath, string shelfPath, string introTrigger, string mainTextureShaderStringGlass, string mainTextureShaderStringStandard, string blurtSlotPathFormat, string doneButtonColorShaderString, string animatorPath, string submitButtonGlowPath, string domeCountAnimatorInt, string domeIdleResetTrigger, string shadowOwnerPath, ShadowViewData shadowViewData, string shelfColliderPath, string[] elkoninSlotPaths, string cubbyColliderPath, string submitButtonMaterialChildPath)
        {
            MainDoorToggle = mainDoorToggle;
            HatchToggle = hatchToggle;
            TrayToggle = trayToggle;
            ButtonEnableToggle = buttonEnableToggle;
            LeverTrigger = leverTrigger;
            VibrateToggle = vibrateToggle;
            SubmitButtonPath = submitButtonPath;
            CardAttachPath = cardAttachPath;
            SpeakersOnToggle = speakersOnToggle;
            RoundStartTrigger = roundStartTrigger;
            LeverPath = leverPath;
            BoxLeftPath = boxLeftPath;
            BoxMidPath = boxMidPath;
            BoxRightPath = boxRightPath;
            ShelfLeftPath = shelfLeftPath;
            ShelfMidPath = shelfMidPath;
            ShelfRightPath = shelfRightPath;
            CubbyPath = cubbyPath;
            CheckmarkDummyPath = checkmarkDummyPath;
            LeverDummyPath = leverDummyPath;
            // Arrays are stored as given, not copied, so later changes to the caller's array show
            // through here.
            LightPaths = lightPaths;
            ShuffleTrigger = shuffleTrigger;
            BlurtAttachPath = blurtAttachPath;
            IdleTrigger = idleTrigger;
            SleepFlag = sleepFlag;
            OutOfHatchPath = outOfHatchPath;
            BodyPath = bodyPath;
            ButtonPath = buttonPath;
            DividersPath = dividersPath;
            GlassPath = glassPath;
            HandlePath = handlePath;
            MainHatchPath = mainHatchPath;
            RoundHatchPath = roundHatchPath;
            ShelfPath = shelfPath;
            IntroTrigger = introTrigger;
            MainTextureShaderStringGlass = mainTextureShaderStringGlass;
            MainTextureShaderStringStandard = mainTextureShaderStringStandard;
            BlurtSlotPathFormat = blurtSlotPathFormat;
            DoneButtonColorShaderString = doneButtonColorShaderString;
            AnimatorPath = animatorPath;
            SubmitButtonGlowPath = submitButtonGlowPath;
            DomeCountAnimatorInt = domeCountAnimatorInt;
            DomeIdleResetTrigger = domeIdleResetTrigger;
            ShadowOwnerPath = shadowOwnerPath;
            ShadowViewData = shadowViewData;
            ShelfColliderPath = shelfColliderPath;
            ElkoninSlotPaths = elkoninSlotPaths;
            CubbyColliderPath = cubbyColliderPath;
            SubmitButtonMaterialChildPath = submitButtonMaterialChildPath;
        }
    }
}

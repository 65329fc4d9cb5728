/*
 * Holds the animator parameter names, child hierarchy paths and setup data a blurt view needs. All
 * values are passed once through the constructor and exposed through properties with private
 * setters, so outside code cannot change them afterwards. BlurtView reads this object from its
 * model in OnReady. It uses the path properties to find the Animator, skinned renderers and shadow
 * owner, and passes the string properties to Animator calls as trigger, bool and float parameter
 * names.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Blurts
{
    internal class BlurtViewData
    {
        /// <summary>
        /// The path BlurtView uses to find its Animator under the root transform.
        /// </summary>
        public string AnimatorPath { get; private set; }

        public Dictionary<BlurtState, string> Animations { get; private set; }

        /// <summary>
        /// Passed with the root game object to the animated texture factory in OnReady.
        /// </summary>
        public AnimatedTextureSetupData AnimatedTextureSetupData { get; private set; }

        /// <summary>
        /// Float parameter name; BlurtView writes its integer AnimatorVersionParam here as a float,
        /// as it does with LinkPositionKey.
        /// </summary>
        public string VersionParam { get; private set; }

        /// <summary>
        /// Float parameter that receives the game data service's blend value for a phoneme before
        /// the phoneme trigger fires.
        /// </summary>
        public string PhonemeParam { get; private set; }

        public string AttractTrigger { get; private set; }

        public string ExcitedTrigger { get; private set; }

        public string LinkPositionKey { get; private set; }

        public string LinkUpTrigger { get; private set; }

        /// <summary>
        /// Bool that stays set while linked, paired with LinkUpTrigger and UnlinkTrigger for the
        /// change itself.
        /// </summary>
        public string IsLinkedToggle { get; private set; }

        public string UnlinkTrigger { get; private set; }

        /// <summary>
        /// Bool that follows the carried state; CarryTrigger fires only when carrying starts.
        /// </summary>
        public string IsBeingCarriedFlag { get; private set; }

        public string CarryTrigger { get; private set; }

        public string SurprisedTrigger { get; private set; }

        public string DisappointedTrigger { get; private set; }

        /// <summary>
        /// Bool set by the Disappointed expression and cleared by every other expression.
        /// </summary>
        public string DisappointedFlag { get; private set; }

        public string AghastTrigger { get; private set; }

        public string PhonemeTrigger { get; private set; }

        public string CelebrateTrigger { get; private set; }

        public string ExitTrigger { get; private set; }

        public string UnisonTrigger { get; private set; }

        public string IsCardEarnedFlag { get; private set; }

        public string LeaveTrigger { get; private set; }

        public string ElongatedJumpTrigger { get; private set; }

        public string TappedTrigger { get; private set; }

        public string NormalJumpTrigger { get; private set; }

        /// <summary>
        /// Set by a normal jump and cleared by NormalJump(false).
        /// </summary>
        public string JumpingFlag { get; private set; }

        /// <summary>
        /// Each direct child of this path is expected to carry a Renderer, since SetMaterial
        /// assigns to every cached entry.
        /// </summary>
        public string SkinnedMeshParentPath { get; private set; }

        /// <summary>
        /// Child found in OnReady and exposed as ShadowOwnerTransform.
        /// </summary>
        public string ShadowOwnerPath { get; private set; }
        public ShadowViewData ShadowViewData { get; private set; }

        /// <summary>
        /// Added in world space to the root position to give CenterPosition.
        /// </summary>
        public Vector3 CenterOffsetFromRoot { get; private set; }
        public string HopOffShelfCorrectTrigger { get; private set; }
        public string HopOffBoxTrigger { get; private set; }

        public string ResetTrigger { get; private set; }

        /// <summary>
        /// The format needs a {0} placeholder for the variant index, which runs from 1 to
        /// RoundEntryTotalAnims; with 0 or 1 variants, Unity's Random.Range returns 0, so the index
        /// is always 1.
        /// </summary>
        public string RoundEntryTriggerFormat { get; private set; }
        public int RoundEntryTotalAnims { get; private set; }
        public string TransitionTrigger { get; private set; }
        public string HopOffShelfSadTrigger { get; private set; }
        /// <summary>
        /// Bool set by SetAsCubbyBlurt; OutOfHatchTrigger is the trigger BlurtView fires when
        /// leaving.
        /// </summary>
        public string InHatchFlag { get; private set; }
        public string OutOfHatch1Trigger { get; private set; }
        public string OutOfHatch2Trigger { get; private set; }
        public string OutOfHatch3Trigger { get; private set; }
        public string OutOfHatchTrigger { get; private set; }
        /// <summary>
        /// One trigger name per SoundRoundTriggers value, selected in
        /// BlurtView.GetSoundRoundTriggerString.
        /// </summary>
        public string SoundRoundCardOnTrigger { get; private set; }
        public string SoundRoundLeanBackTrigger { get; private set; }
        public string SoundRoundIdleTrigger { get; private set; }
        public string SoundRoundHappyJumpTrigger { get; private set; }
        public string SoundRoundSmileTrigger { get; private set; }
        public string SoundRoundLittleDanceTrigger { get; private set; }
        public string SoundRoundJumpLeftTrigger { get; private set; }
        public string SoundRoundJumpForwardTrigger { get; private set; }

        /// <summary>
        /// Parameter order differs from property order, and nearly every parameter is a string. For
        /// example, isLinkedToggle and transitionTrigger follow resetTrigger, and the round entry
        /// values sit between jumpingFlag and skinnedMeshParentPath. A positional call in the wrong
        /// order therefore compiles and silently swaps names.
        /// </summary>
        public BlurtViewData(string animatorPath, Dictionary<BlurtState, string> animations, AnimatedTextureSetupData animatedTextureSetupData,
            string versionParam, string phonemeParam, string attractTrigger, string excitedTrigger, string linkPositionKey,
            string linkUpTrigger, string unlinkTrigger, string isBeingCarriedFlag, string carryTrigger, string surprisedTrigger,
            string disappointedTrigger, string disappointedFlag, string aghastTrigger, string phonemeTrigger, string celebrateTrigger, string exitTrigger,
            string unisonTrigger, string isCardEarnedFlag, string leaveTrigger, string elongatedJumpTrigger, string tappedTrigger,
            string normalJumpTrigger, string jumpingFlag, string roundEntryTriggerFormat, int roundEntryTotalAnims, string skinnedMeshParentPath, string shadowOwnerPath,
            ShadowViewData shadowViewData, Vector3 centerOffsetFromRoot, string hopOffShelfCorrectTrigger, string hopOffBoxTrigger, string resetTrigger, string isLinkedToggle, string transitionTrigger, string hopOffShelfSadTrigger,
            string inHatchFlag, string outOfHatch1Trigger, string outOfHatch2Trigger, string outOfHatch3Trigger, string outOfHatchTrigger,
            string soundRoundCardOnTrigger, string soundRoundLeanBackTrigger, string soundRoundIdleTrigger, string soundRoundHappyJumpTrigger,
            string soundRoundSmileTrigger, string soundRoundLittleDanceTrigger, string soundRoundJumpLeftTrigger, string soundRoundJumpForwardTrigger)
        {
            // Each argument is copied straight into its property with no checks, so null arguments
            // are stored as given.
            AnimatorPath = animatorPath;
            Animations = animations;
            AnimatedTextureSetupData = animatedTextureSetupData;
            VersionParam = versionParam;
            PhonemeParam = phonemeParam;
            AttractTrigger = attractTrigger;
            ExcitedTrigger = excitedTrigger;
            LinkPositionKey = linkPositionKey;
            LinkUpTrigger = linkUpTrigger;
            UnlinkTrigger = unlinkTrigger;
            IsBeingCarriedFlag = isBeingCarriedFlag;
            CarryTrigger = carryTrigger;
            SurprisedTrigger = surprisedTrigger;
            DisappointedTrigger = disappointedTrigger;
            DisappointedFlag = disappointedFlag;
            AghastTrigger = aghastTrigger;
            PhonemeTrigger = phonemeTrigger;
            CelebrateTrigger = celebrateTrigger;
            ExitTrigger = exitTrigger;
            UnisonTrigger = unisonTrigger;
            IsCardEarnedFlag = isCardEarnedFlag;
            LeaveTrigger = leaveTrigger;
            ElongatedJumpTrigger = elongatedJumpTrigger;
            TappedTrigger = tappedTrigger;
            NormalJumpTrigger = normalJumpTrigger;
            JumpingFlag = jumpingFlag;
            SkinnedMeshParentPath = skinnedMeshParentPath;
            ShadowOwnerPath = shadowOwnerPath;
            ShadowViewData = shadowViewData;
            CenterOffsetFromRoot = centerOffsetFromRoot;
            HopOffShelfCorrectTrigger = hopOffShelfCorrectTrigger;
            HopOffBoxTrigger = hopOffBoxTrigger;
            ResetTrigger = resetTrigger;
            IsLinkedToggle = isLinkedToggle;
            RoundEntryTriggerFormat = roundEntryTriggerFormat;
            RoundEntryTotalAnims = roundEntryTotalAnims;
            TransitionTrigger = transitionTrigger;
            HopOffShelfSadTrigger = hopOffShelfSadTrigger;
            InHatchFlag = inHatchFlag;
            OutOfHatch1Trigger = outOfHatch1Trigger;
            OutOfHatch2Trigger = outOfHatch2Trigger;
            OutOfHatch3Trigger = outOfHatch3Trigger;
            OutOfHatchTrigger = outOfHatchTrigger;
            SoundRoundCardOnTrigger = soundRoundCardOnTrigger;
            SoundRoundLeanBackTrigger = soundRoundLeanBackTrigger;
            SoundRoundIdleTrigger = soundRoundIdleTrigger;
            SoundRoundHappyJumpTrigger = soundRoundHappyJumpTrigger;
            SoundRoundSmileTrigger = soundRoundSmileTrigger;
            SoundRoundLittleDanceTrigger = soundRoundLittleDanceTrigger;
            SoundRoundJumpLeftTrigger = soundRoundJumpLeftTrigger;
            SoundRoundJumpForwardTrigger = soundRoundJumpForwardTrigger;
        }
    }
}

/*
 * Bundles the view configuration for one blurt into a single object. It holds an animator path, a
 * map from BlurtState to animation name, texture, shadow and look-at sub-data, offsets, rig and
 * particle paths, and a long run of named string keys for triggers, flags, tags and parameters.
 * Everything is set once through the constructor and every setter is private, so nothing outside
 * this class can change a value after construction. Nothing is checked or derived: each argument
 * is stored exactly as passed, null included, and readers pull the values they need by property
 * name.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Blurts
{
    /// <summary>
    /// The class only stores values. Adding a new key means adding a property, a constructor
    /// parameter and an assignment, then updating every call site, because there are no defaults or
    /// optional parameters.
    /// </summary>
    internal class BlurtViewData
    {
        public string AnimatorPath { get; private set; }
        /// <summary>
        /// The dictionary is stored by reference, so later changes the caller makes to it show up
        /// here. Nothing guarantees that every BlurtState has an entry.
        /// </summary>
        public Dictionary<BlurtState, string> Animations { get; private set; }
        public AnimatedTextureSetupData AnimatedTextureSetupData { get; private set; }

        /// <summary>
        /// VersionParam and PhonemeParam are passed right after the texture setup data. What
        /// decides which argument fills a property is its position in the constructor, not its
        /// position in this list.
        /// </summary>
        public string VersionParam { get; private set; }
        public string PhonemeParam { get; private set; }

        public string AttractTrigger { get; private set; }
        public string ExcitedTrigger { get; private set; }

        public string LinkPositionKey { get; private set; }
        public string LinkUpTrigger { get; private set; }
        /// <summary>
        /// IsLinkedToggle is declared with the link keys but passed much later in the constructor,
        /// after resetTrigger. Callers must follow the constructor order, not this declaration
        /// order.
        /// </summary>
        public string IsLinkedToggle { get; private set; }
        public string UnlinkTrigger { get; private set; }

        /// <summary>
        /// The Flag, Trigger and Toggle endings in this block are only part of the names. The class
        /// stores each one as a plain string and treats them all the same.
        /// </summary>
        public string IsBeingCarriedFlag { get; private set; }
        public string CarryTrigger { get; private set; }
        public string SurprisedTrigger { get; private set; }
        public string DisappointedTrigger { get; private set; }
        public string DisappointedFlag { get; private set; }
        public string AghastTrigger { get; private set; }
        public string PhonemeTrigger { get; private set; }
        public string CelebrateTrigger { get; private set; }
        public string UnisonTrigger { get; private set; }
        public string IsCardEarnedFlag { get; private set; }
        public string LeaveTrigger { get; private set; }
        public string ElongatedJumpTrigger { get; private set; }
        public string TappedTrigger { get; private set; }
        public string NormalJumpTrigger { get; private set; }
        public string JumpingFlag { get; private set; }

        /// <summary>
        /// Paths are kept as plain strings. Any lookup of them happens wherever they are read, not
        /// here.
        /// </summary>
        public string SkinnedMeshParentPath { get; private set; }
        public string ShadowOwnerPath { get; private set; }

        /// <summary>
        /// ResetTrigger is passed between centerOffsetFromRoot and isLinkedToggle in the
        /// constructor, not next to the other triggers.
        /// </summary>
        public string ResetTrigger { get; private set; }

        /// <summary>
        /// Names in this block keep the lower-case spelling of their constructor parameters. They
        /// must be referenced with exactly that casing.
        /// </summary>
        public string Dunktrigger { get; private set; }
        public string Exitpooltrigger { get; private set; }
        public string Versionfloat { get; private set; }
        public string Blurtpositionint { get; private set; }
        public string Blurtcountint { get; private set; }
        public string Launchtrigger { get; private set; }
        public string Chimelaunchtrigger { get; private set; }
        public string Resettoemptytrigger { get; private set; }
        public string Resettoidletrigger { get; private set; }
        public string Tolaunchtubetrigger { get; private set; }
        public string Wordstrigger { get; private set; }
        public string Droprolltrigger { get; private set; }
        public string Dropreacttrigger { get; private set; }
        /// <summary>
        /// Tag properties from here on are stored the same way as the triggers. The constructor
        /// takes hitPoolTag before startFallingTag, matching the declaration order below.
        /// </summary>
        public string ChimeTag { get; private set; }
        public string IdleTag { get; private set; }
        public string TargetHitTag { get; private set; }
        public string SlimePoolTag { get; private set; }
        public string ReadyToLaunchTag { get; private set; }
        public string SlimeFinishedTag { get; private set; }
        public string EndEntranceTag { get; private set; }
        public string EndChimeTag { get; private set; }

        public string HitPoolTag { get; private set; }
        public string StartFallingTag { get; private set; }

        /// <summary>
        /// ShadowViewData is passed right after shadowOwnerPath and kept exactly as given.
        /// </summary>
        public ShadowViewData ShadowViewData { get; private set; }

        /// <summary>
        /// LookAtViewData arrives after isLinkedToggle in the constructor, not beside
        /// ShadowViewData.
        /// </summary>
        public LookAtViewData LookAtViewData { get; private set; }

        /// <summary>
        /// Vector3 is a value type, so this property and FaceOffset hold their own copies. Later
        /// changes to the caller's variable do not reach them.
        /// </summary>
        public Vector3 CenterOffsetFromRoot { get; private set; }

        /// <summary>
        /// Both format strings are stored as given, with no check of their content.
        /// </summary>
        public string WordFormat { get; private set; }
        public string WordOnsetFormat { get; private set; }

        public string FacePath { get; private set; }
        public string FaceAnchor { get; private set; }
        public Vector3 FaceOffset { get; private set; }

        public string ExitTrigger { get; private set; }
        public string ExitToFloorTrigger { get; private set; }
        public string ExitFromFloorTrigger { get; private set; }
        public string SlimeExitingTag { get; private set; }

        public string Waexittrigger { get; private set; }
        public string Botharmsflag { get; private set; }
        public string Chimelaunchint { get; private set; }
        public string Flipperint { get; private set; }
        public string Watrigger { get; private set; }
        public string Outrotrigger { get; private set; }
        public string Catrigger { get; private set; }
        /// <summary>
        /// The array is kept by reference. The property cannot be reassigned from outside, but its
        /// elements can still be changed through the caller's reference.
        /// </summary>
        public string[] Slimerigpath { get; private set; }
        public string Blurtslimebitsparticlepath { get; private set; }
        /// <summary>
        /// The three numbered puddle tags are separate properties, not an array, so a caller that
        /// needs all three must read each one.
        /// </summary>
        public string Blurtslimepuddletag1 { get; private set; }
        public string Blurtslimepuddletag2 { get; private set; }
        public string Blurtslimepuddletag3 { get; private set; }
        public string Blurtslimeparticlestag { get; private set; }
        public string Puddleplaytag { get; private set; }
        public string Idlebreaktag { get; private set; }


        /// <summary>
        /// Every argument is positional and most of them are strings, so swapping two arguments
        /// still compiles and silently stores a value under the wrong property. Check each call
        /// site against this parameter list, whose order differs from the property declarations in
        /// several places.
        /// </summary>
        public BlurtViewData(string animatorPath, Dictionary<BlurtState, string> animations,
            AnimatedTextureSetupData animatedTextureSetupData, string versionParam, string phonemeParam,
            string attractTrigger, string excitedTrigger, string linkPositionKey, string linkUpTrigger,
            string unlinkTrigger, string isBeingCarriedFlag, string carryTrigger, string surprisedTrigger,
            string disappointedTrigger, string disappointedFlag, string aghastTrigger, string phonemeTrigger,
            string celebrateTrigger, string unisonTrigger, string isCardEarnedFlag, string leaveTrigger,
            string elongatedJumpTrigger, string tappedTrigger, string normalJumpTrigger, string jumpingFlag,
            string skinnedMeshParentPath, string shadowOwnerPath, ShadowViewData shadowViewData,
            Vector3 centerOffsetFromRoot, string resetTrigger, string isLinkedToggle,
            LookAtViewData lookAtViewData, string wordFormat, string wordOnsetFormat,
            string dunktrigger, string exitpooltrigger, string versionfloat, string blurtpositionint,
            string blurtcountint, string launchtrigger, string chimelaunchtrigger, string resettoemptytrigger,
            string resettoidletrigger, string tolaunchtubetrigger,
            string wordstrigger, string droprolltrigger, string dropreacttrigger, string chimeTag, string idleTag,
            string targetHitTag, string slimePoolTag, string readyToLaunchTag, string slimeFinishedTag, string endEntranceTag,
            string endChimeTag, string hitPoolTag, string startFallingTag, string facePath, string faceAnchor,
            Vector3 faceOffset, string exitTrigger, string exitToFloorTrigger, string exitFromFloorTrigger,
            string slimeExitingTag, string waexittrigger,
            string botharmsflag, string chimelaunchint, string flipperint, string watrigger,
            string outrotrigger, string catrigger, string[] slimerigpath, string blurtslimebitsparticlepath,
            string blurtslimepuddletag1, string blurtslimepuddletag2, string blurtslimepuddletag3, string blurtslimeparticlestag,
            string puddleplaytag, string idlebreaktag)
        {
            // These are straight assignments with no null or empty checks. Their order has no
            // effect, since no line reads another property.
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
            LookAtViewData = lookAtViewData;
            CenterOffsetFromRoot = centerOffsetFromRoot;
            ResetTrigger = resetTrigger;
            IsLinkedToggle = isLinkedToggle;
            WordFormat = wordFormat;
            WordOnsetFormat = wordOnsetFormat;
            Dunktrigger = dunktrigger;
            Exitpooltrigger = exitpooltrigger;
            Versionfloat = versionfloat;
            Blurtpositionint = blurtpositionint;
            Blurtcountint = blurtcountint;
            Launchtrigger = launchtrigger;
            Chimelaunchtrigger = chimelaunchtrigger;
            Resettoemptytrigger = resettoemptytrigger;
            Resettoidletrigger = resettoidletrigger;
            Tolaunchtubetrigger = tolaunchtubetrigger;
            Wordstrigger = wordstrigger;
            Droprolltrigger = droprolltrigger;
            Dropreacttrigger = dropreacttrigger;
            ChimeTag = chimeTag;
            IdleTag = idleTag;
            TargetHitTag = targetHitTag;
            SlimePoolTag = slimePoolTag;
            ReadyToLaunchTag = readyToLaunchTag;
            SlimeFinishedTag = slimeFinishedTag;
            EndEntranceTag = endEntranceTag;
            EndChimeTag = endChimeTag;
            StartFallingTag = startFallingTag;
            HitPoolTag = hitPoolTag;
            FacePath = facePath;
            FaceAnchor = faceAnchor;
            FaceOffset = faceOffset;
            ExitTrigger = exitTrigger;
            ExitToFloorTrigger = exitToFloorTrigger;
            ExitFromFloorTrigger = exitFromFloorTrigger;
            SlimeExitingTag = slimeExitingTag;
            Waexittrigger = waexittrigger;
            Botharmsflag = botharmsflag;
            Chimelaunchint = chimelaunchint;
            Flipperint = flipperint;
            Watrigger = watrigger;
            Outrotrigger = outrotrigger;
            Catrigger = catrigger;
            Slimerigpath = slimerigpath;
            Blurtslimebitsparticlepath = blurtslimebitsparticlepath;
            Blurtslimepuddletag1 = blurtslimepuddletag1;
            Blurtslimepuddletag2 = blurtslimepuddletag2;
            Blurtslimepuddletag3 = blurtslimepuddletag3;
            Blurtslimeparticlestag = blurtslimeparticlestag;
            Puddleplaytag = puddleplaytag;
            Idlebreaktag = idlebreaktag;
        }
    }
}

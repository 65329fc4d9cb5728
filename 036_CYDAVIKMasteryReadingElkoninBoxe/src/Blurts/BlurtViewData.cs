/*
 * Holds the animator parameter names, child paths, setup data and center offset for one
 * character's view. Every value is set once by the constructor and has a private setter, so it
 * cannot change afterwards. BlurtView reads these values in OnReady to find its animator,
 * renderers and shadow owner, and reads them again for every animator call.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts
{
    internal class BlurtViewData
    {
        /// <summary>
        /// Child path from the root transform, used in OnReady to get or add the Animator.
        /// </summary>
        public string AnimatorPath { get; private set; }
        /// <summary>
        /// Keyed by state, so it holds at most one string per state.
        /// </summary>
        public Dictionary<BlurtState, string> Animations { get; private set; }
        public AnimatedTextureSetupData AnimatedTextureSetupData { get; private set; }
        /// <summary>
        /// Name of the animator float that AnimatorVersionParam, PlayElongatedSequence and
        /// LeaveDogsBack all write.
        /// </summary>
        public string VersionParam { get; private set; }
        public string PhonemeParam { get; private set; }
        public string AttractTrigger { get; private set; }
        public string ExcitedTrigger { get; private set; }
        /// <summary>
        /// Name of the animator float that the AnimatorLinkPosition setter writes.
        /// </summary>
        public string LinkPositionKey { get; private set; }
        public string LinkUpTrigger { get; private set; }
        public string UnlinkTrigger { get; private set; }
        /// <summary>
        /// Name of an animator bool that SetIsCarried sets; IsCardEarnedFlag is the bool that
        /// LeaveDogsBack sets.
        /// </summary>
        public string IsBeingCarriedFlag { get; private set; }
        public string CarryTrigger { get; private set; }
        public string SurprisedTrigger { get; private set; }
        public string DisappointedTrigger { get; private set; }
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
        /// Child path whose returned children each supply one renderer for SetMaterial.
        /// </summary>
        public string SkinnedMeshParentPath { get; private set; }
        /// <summary>
        /// Child path resolved in OnReady into ShadowOwnerTransform.
        /// </summary>
        public string ShadowOwnerPath { get; private set; }
        public ShadowViewData ShadowViewData { get; private set; }
        public LookAtViewData LookAtViewData { get; private set; }
        /// <summary>
        /// Added to the root position to give CenterPosition.
        /// </summary>
        public Vector3 CenterOffsetFromRoot { get; private set; }

        /// <summary>
        /// The parameters are positional, and most of them are strings, so swapping two arguments
        /// still compiles but sends the wrong names to the animator.
        /// </summary>
        public BlurtViewData(string animatorPath, Dictionary<BlurtState, string> animations, AnimatedTextureSetupData animatedTextureSetupData, string versionParam, string phonemeParam, string attractTrigger, string excitedTrigger, string linkPositionKey, string linkUpTrigger, string unlinkTrigger, string isBeingCarriedFlag, string carryTrigger, string surprisedTrigger, string disappointedTrigger, string aghastTrigger, string phonemeTrigger, string celebrateTrigger, string exitTrigger, string unisonTrigger, string isCardEarnedFlag, string leaveTrigger, string elongatedJumpTrigger, string tappedTrigger, string normalJumpTrigger, string skinnedMeshParentPath, string shadowOwnerPath, ShadowViewData shadowViewData, LookAtViewData lookAtViewData, Vector3 centerOffsetFromRoot)
        {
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
            SkinnedMeshParentPath = skinnedMeshParentPath;
            ShadowOwnerPath = shadowOwnerPath;
            ShadowViewData = shadowViewData;
            LookAtViewData = lookAtViewData;
            CenterOffsetFromRoot = centerOffsetFromRoot;
        }
    }
}

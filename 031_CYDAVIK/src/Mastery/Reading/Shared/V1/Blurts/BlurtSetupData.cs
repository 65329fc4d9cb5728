/*
 * Immutable bundle of blurt settings: animator, skinned mesh parent and shadow owner paths, shadow
 * view data, a center offset from the root, a link position key, and the names of animator
 * parameters and triggers. Every value is set only by the constructor. BlurtSetupInfo obtains one
 * by deserializing a JSON text asset. BlurtFactory passes it to Blurt.Init and hands its
 * AnimatedTextureSetupData to the animated texture factory.
 */
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Blurts
{
    public class BlurtSetupData
    {
        public string AnimatorPath { get; private set; }
        public AnimatedTextureSetupData AnimatedTextureSetupData { get; private set; }

        public string SkinnedMeshParentPath { get; private set; }
        public string ShadowOwnerPath { get; private set; }
        public ShadowViewData ShadowViewData { get; private set; }
        public Vector3 CenterOffsetFromRoot { get; private set; }

        public string LinkPositionKey { get; private set; }

        public string VersionParam { get; private set; }
        public string LinkUpTrigger { get; private set; }
        public string UnlinkTrigger { get; private set; }
        public string PhonemeParam { get; private set; }

        public string PhonemeTrigger { get; private set; }
        public string UnisonTrigger { get; private set; }

        /// <summary>
        /// Parameters map one to one onto the properties of the same names, in declaration order.
        /// </summary>
        public BlurtSetupData(string animatorPath,
            AnimatedTextureSetupData animatedTextureSetupData,
            string skinnedMeshParentPath,  string shadowOwnerPath, ShadowViewData shadowViewData,
            Vector3 centerOffsetFromRoot, string linkPositionKey,
            string versionParam, string linkUpTrigger, string unlinkTrigger, string phonemeParam,
            string phonemeTrigger, string unisonTrigger)
        {
            AnimatorPath           = animatorPath;
            AnimatedTextureSetupData = animatedTextureSetupData;
            SkinnedMeshParentPath  = skinnedMeshParentPath;
            ShadowOwnerPath        = shadowOwnerPath;
            ShadowViewData         = shadowViewData;
            CenterOffsetFromRoot   = centerOffsetFromRoot;
            LinkPositionKey        = linkPositionKey;
            VersionParam           = versionParam;
            LinkUpTrigger          = linkUpTrigger;
            UnlinkTrigger          = unlinkTrigger;
            PhonemeParam           = phonemeParam;
            PhonemeTrigger         = phonemeTrigger;
            UnisonTrigger          = unisonTrigger;
        }
    }
}

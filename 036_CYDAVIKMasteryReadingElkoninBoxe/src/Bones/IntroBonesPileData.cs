/*
 * Immutable set of child paths and an animator trigger name. IntroBonesPileController uses the
 * paths to find attach points and bone spawn positions in Setup and AttachBonesPile, and
 * PlayAnimation fires the trigger on both animators.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones
{
    internal class IntroBonesPileData
    {
        public string BlurtAttachPath { get; private set; }
        public string BonePileAttachPath { get; private set; }
        public string BonesSpawnPositionsParentPath { get; private set; }
        public string AnimationTrigger { get; private set; }

        public IntroBonesPileData(string blurtAttachPath, string bonePileAttachPath,
            string bonesSpawnPositionsParentPath, string animationTrigger)
        {
            BlurtAttachPath = blurtAttachPath;
            BonePileAttachPath = bonePileAttachPath;
            BonesSpawnPositionsParentPath = bonesSpawnPositionsParentPath;
            AnimationTrigger = animationTrigger;
        }
    }
}

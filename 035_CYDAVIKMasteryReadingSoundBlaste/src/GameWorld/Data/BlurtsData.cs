/*
 * Groups the fixed settings used to spawn and animate the blurts: prefab, walk style, animation
 * and curve keys; scene paths for spawn regions, the rest marker and starting positions; and view
 * data. Every value is set once by the constructor and is read-only afterwards. Arrays are stored
 * by reference, so later changes the caller makes to them show through here.
 */
using CYDAVIK.Mastery.Reading.SoundBlaster.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld.Data
{
    internal class BlurtsData
    {
        public string[] PrefabKeys { get; private set; }
        public LookAtViewData LookAtViewData { get; private set; }
        public string[] NormalSpawnRegionPaths { get; private set; }
        public string[] TutorialSpawnRegionPaths { get; private set; }
        public string RestRegionMarkerPath { get; private set; }
        public string MaterialsMapKey { get; private set; }
        public string[] NormalWalkStyleKeys { get; private set; }
        public string[] JumpWalkStyleKeys { get; private set; }
        public string[] RandomAnimationKeys { get; private set; }
        public string JumpCurveInfoKey { get; private set; }
        public BlurtViewData DefaultBlurtViewData { get; private set; }
        public string[] StartingPositionPaths { get; private set; }


        /// <summary>
        /// The argument order differs from the property order, with defaultBlurtViewData coming
        /// third. Many adjacent parameters share the type string or string[], so swapped arguments
        /// still compile. Match arguments by name when editing call sites.
        /// </summary>
        public BlurtsData(string[] prefabKeys, LookAtViewData lookAtViewData, BlurtViewData defaultBlurtViewData ,
            string[] normalSpawnRegionPaths, string[] tutorialSpawnRegionPaths, 
            string restRegionMarkerPath, string materialsMapKey, string[] normalWalkStyleKeys, string[] jumpWalkStyleKeys,
            string[] randomAnimationKeys, string jumpCurveInfoKey, string[] startingPositionPaths)
        {
            PrefabKeys = prefabKeys;
            LookAtViewData = lookAtViewData;
            DefaultBlurtViewData = defaultBlurtViewData;
            NormalSpawnRegionPaths = normalSpawnRegionPaths;
            TutorialSpawnRegionPaths = tutorialSpawnRegionPaths;
            RestRegionMarkerPath = restRegionMarkerPath;
            MaterialsMapKey = materialsMapKey;
            NormalWalkStyleKeys = normalWalkStyleKeys;
            JumpWalkStyleKeys = jumpWalkStyleKeys;
            RandomAnimationKeys = randomAnimationKeys;
            JumpCurveInfoKey = jumpCurveInfoKey;
            StartingPositionPaths = startingPositionPaths;
        }
    }
}

/*
 * Groups the scene settings for blurts: prefab and animation keys, spawn, rest and starting
 * position paths, walk style keys and default view data. Every setter is private, so the values
 * are fixed once the constructor runs. The arrays are stored by reference, so a caller that keeps
 * and edits one changes what this object exposes.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.SlimeTime.Blurts;

namespace CYDAVIK.Mastery.Reading.SlimeTime.GameWorld.Data
{
    internal class BlurtsData
    {
        public string[] PrefabKeys { get; private set; }
        public LookAtViewData LookAtViewData { get; private set; }
        public BlurtViewData DefaultBlurtViewData { get; private set; }
        /// <summary>
        /// Separate spawn path sets for normal and tutorial play.
        /// </summary>
        public string[] NormalSpawnRegionPaths { get; private set; }
        public string[] TutorialSpawnRegionPaths { get; private set; }
        public string RestRegionMarkerPath { get; private set; }
        public string MaterialsMapKey { get; private set; }
        public string[] NormalWalkStyleKeys { get; private set; }
        public string[] JumpWalkStyleKeys { get; private set; }
        public string[] RandomAnimationKeys { get; private set; }
        public string JumpCurveInfoKey { get; private set; }
        public string[] StartingPositionPaths { get; private set; }

        /// <summary>
        /// Arguments are assigned by position, and ten of the twelve are strings or string arrays,
        /// so swapping two of the same type still compiles; named arguments guard against that.
        /// </summary>
        public BlurtsData
        (
            string[] prefabKeys,
            LookAtViewData lookAtViewData,
            BlurtViewData defaultBlurtViewData,
            string[] normalSpawnRegionPaths,
            string[] tutorialSpawnRegionPaths,
            string restRegionMarkerPath,
            string materialsMapKey,
            string[] normalWalkStyleKeys,
            string[] jumpWalkStyleKeys,
            string[] randomAnimationKeys,
            string jumpCurveInfoKey,
            string[] startingPositionPaths
        )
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

using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.WordBird.ScoreTree;

namespace CYDAVIK.Mastery.Reading.WordBird.GameWorld.Data
{
    /// <summary>
    /// Paths (under the game world transform), prefab keys, camera animator parameter names and word
    /// lists of the game world, read from the content set's JSON.
    /// </summary>
    internal class GameWorldData
    {
        public string CameraPath { get; set; }
        public string ScoreCameraPath { get; set; }
        public string CameraShakeTrigger { get; set; }
        public string CameraInFlag { get; set; }
        public string CameraIntroTrigger { get; set; }
        public string CameraIntroToPullOutTrigger { get; set; }
        public string ScoreCameraPushedInFlag { get; set; }
        public string HomeButtonPath { get; set; }
        public string ScoreCardScenePath { get; set; }
        public string HubRoomLightsPath { get; set; }
        public string Readoutloudpath { get; set; }
        public string RoundShadowPrefabKey { get; set; }
        public string ShadowSquarePrefabKey { get; set; }
        public LookAtViewData LookAtViewData { get; set; }
        public BirdHouseData BirdHouseData { get; set; }
        public ChickadeeData ChickadeeData { get; set; }
        public ScoreTreeData ScoreTreeData { get; set; }
        public CuckooData CuckooData { get; set; }
        /// <summary>
        /// Words whose "th" is the soft sound.
        /// </summary>
        public List<string> SoftTHWords { get; set; } = new List<string>();
        public List<OversizedWordData> OversizedWords { get; set; } = new List<OversizedWordData>();
    }

    /// <summary>
    /// Settings for loading the score tree; SpawnLocation is a child path under the game world transform.
    /// </summary>
    internal class ScoreTreeData
    {
        public string PrefabKey { get; set; }
        public string SpawnLocation { get; set; }
        public ScoreTreeViewData ScoreTreeViewData { get; set; }
    }

    /// <summary>
    /// A word too wide for the normal tiles.
    /// </summary>
    internal class OversizedWordData
    {
        public string Word { get; set; }
    }
}

namespace CYDAVIK.Mastery.Reading.TrackTracer.GameWorld.Data
{
    /// <summary>
    /// Paths and prefab keys of the game world, read from the content set's JSON.
    /// </summary>
    internal class GameWorldData
    {
        public string CameraPath { get; set; }
        public string HomeButtonPath { get; set; }
        public string RoundShadowPrefabKey { get; set; }
        public string ShadowSquarePrefabKey { get; set; }
    }
}

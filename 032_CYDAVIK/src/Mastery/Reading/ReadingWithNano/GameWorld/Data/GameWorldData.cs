namespace CYDAVIK.Mastery.Reading.ReadingWithNano.GameWorld.Data
{
    /// <summary>
    /// Scene paths and prefab keys the game world reads from the content set's world data JSON.
    /// </summary>
    internal class GameWorldData
    {
        public string CameraPath { get; private set; }
        public string HomeButtonPath { get; private set; }
        public string RoundShadowPrefabKey { get; private set; }
        public string ShadowSquarePrefabKey { get; private set; }

        public GameWorldData(string cameraPath, string homeButtonPath, string roundShadowPrefabKey, string shadowSquarePrefabKey)
        {
            CameraPath = cameraPath;
            HomeButtonPath = homeButtonPath;
            RoundShadowPrefabKey = roundShadowPrefabKey;
            ShadowSquarePrefabKey = shadowSquarePrefabKey;
        }
    }
}

/*
 * Holds the boombox's prefab key, spawn and rest locations and view data, all fixed at
 * construction and read-only afterwards.
 */
using CYDAVIK.Mastery.Reading.SoundBlaster.Boombox;
using CYDAVIK.Mastery.Reading.SoundBlaster.SoundSheet;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld.Data
{
    internal class BoomboxData
    {
        public string PrefabKey { get; private set; }
        public string SpawnLocation { get; private set; }
        public string RestLocation { get; private set; }
        public BoomboxViewData BoomBoxViewData { get; private set; }
        
        /// <summary>
        /// The first three parameters are all strings, so passing them out of order still compiles.
        /// </summary>
        public BoomboxData (string prefabKey, string spawnLocation, string restLocation, BoomboxViewData boomboxViewData)
        {
            PrefabKey = prefabKey;
            SpawnLocation = spawnLocation;
            RestLocation = restLocation;
            BoomBoxViewData = boomboxViewData;
        }
    }
}

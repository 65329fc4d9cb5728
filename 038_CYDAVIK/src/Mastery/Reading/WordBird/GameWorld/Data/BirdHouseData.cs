/*
 * Holds the settings for spawning the bird house. GameWorldController loads the prefab by
 * PrefabKey, resolves SpawnLocation as a child path under its root transform, and builds
 * BirdHouseModel from BirdHouseViewData.
 */
using CYDAVIK.Mastery.Reading.WordBird.BirdHouse;

namespace CYDAVIK.Mastery.Reading.WordBird.GameWorld.Data
{
    internal class BirdHouseData
    {
        
        public string PrefabKey { get; private set; }
        public string SpawnLocation { get; private set; }
        public string RestLocation { get; private set; }
        
        public BirdHouseViewData BirdHouseViewData { get; private set; }

        /// <summary>
        /// Values are set only here, because every setter is private and no other member writes
        /// them.
        /// </summary>
        public BirdHouseData(string prefabKey,string spawnLocation,string restLocation,BirdHouseViewData birdHouseViewData)
        {
           PrefabKey = prefabKey;
           SpawnLocation = spawnLocation;
           RestLocation = restLocation;
           BirdHouseViewData = birdHouseViewData;
        }
    }
}

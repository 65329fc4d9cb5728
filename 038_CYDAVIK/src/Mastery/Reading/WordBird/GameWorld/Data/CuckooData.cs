/*
 * Holds the settings for spawning the cuckoo. GameWorldController loads it by PrefabKey and builds
 * CuckooModel from CuckooViewData, then parents it under the bird house's cuckoo transform.
 */
using CYDAVIK.Mastery.Reading.WordBird.Cuckoo;

namespace CYDAVIK.Mastery.Reading.WordBird.GameWorld.Data
{
    internal class CuckooData
    {
        public string PrefabKey { get; private set; }
        public string SpawnLocation { get; private set; }
        public string RestLocation { get; private set; }
        
        public CuckooViewData CuckooViewData { get; private set; }

        /// <summary>
        /// Values are set only here, because every setter is private and no other member writes
        /// them.
        /// </summary>
        public CuckooData(string prefabKey,string spawnLocation,string restLocation,CuckooViewData cuckooViewData)
        {
           PrefabKey = prefabKey;
           SpawnLocation = spawnLocation;
           RestLocation = restLocation;
           CuckooViewData = cuckooViewData;
        }
    }
}

/*
 * Holds the settings for spawning the chickadee. GameWorldController loads the prefab by PrefabKey
 * and builds ChickadeeModel from ChickadeeViewData, then parents the entity under the bird house
 * instead of placing it at a location.
 */
using CYDAVIK.Mastery.Reading.WordBird.Chickadee;

namespace CYDAVIK.Mastery.Reading.WordBird.GameWorld.Data
{
    internal class ChickadeeData
    {
        
        public string PrefabKey { get; private set; }
        public string SpawnLocation { get; private set; }
        public string RestLocation { get; private set; }
        
        public ChickadeeViewData ChickadeeViewData { get; private set; }

        /// <summary>
        /// Values are set only here, because every setter is private and no other member writes
        /// them.
        /// </summary>
        public ChickadeeData(string prefabKey,string spawnLocation,string restLocation,ChickadeeViewData chickadeeViewData)
        {
           PrefabKey = prefabKey;
           SpawnLocation = spawnLocation;
           RestLocation = restLocation;
           ChickadeeViewData = chickadeeViewData;
        }
    }
}

/*
 * Holds the word card's prefab key, spawn and rest locations, parent transform and view data, each
 * set once by the constructor.
 */
using CYDAVIK.Mastery.Reading.SoundBlaster.WordCard;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld.Data
{
    internal class WordCardData
    {
        public string PrefabKey { get; private set; }
        public string SpawnLocation { get; private set; }
        public string RestLocation { get; private set; }
        public string ParentTransform { get; private set; }
        public WordCardViewData WordCardViewData { get; private set; }

        /// <summary>
        /// This follows the same shape as SoundSheetData without a start rotation. The view data
        /// again comes before parentTransform, and the four string arguments can be swapped
        /// silently.
        /// </summary>
        public WordCardData(string prefabKey, string spawnLocation, string restLocation, WordCardViewData wordCardViewData, string parentTransform)
        {
            PrefabKey = prefabKey; 
            SpawnLocation = spawnLocation;
            RestLocation = restLocation;
            WordCardViewData = wordCardViewData;
            ParentTransform = parentTransform;
        }
    }
}

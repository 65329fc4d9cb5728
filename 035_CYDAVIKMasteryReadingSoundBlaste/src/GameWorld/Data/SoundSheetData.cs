/*
 * Holds the sound sheet's prefab key, spawn and rest locations, parent transform, starting Y
 * rotation and view data, all fixed at construction.
 */
using CYDAVIK.Mastery.Reading.SoundBlaster.SoundSheet;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld.Data
{
    internal class SoundSheetData
    {
        public string PrefabKey { get; private set; }
        public string SpawnLocation { get; private set; }
        public string RestLocation { get; private set; }
        public string ParentTransform { get; private set; }
        public float StartYRotation { get; private set; }
        public SoundSheetViewData SoundSheetViewData { get; private set; }

        /// <summary>
        /// The view data comes before parentTransform here, unlike the property order. The four
        /// string arguments can also be swapped without a compile error.
        /// </summary>
        public SoundSheetData(string prefabKey, string spawnLocation, string restLocation, SoundSheetViewData soundSheetViewData, string parentTransform, float startYRotation)
        {
            PrefabKey = prefabKey;
            SpawnLocation = spawnLocation;
            RestLocation = restLocation;
            SoundSheetViewData = soundSheetViewData;
            ParentTransform = parentTransform;
            StartYRotation = startYRotation;
        }
    }
}

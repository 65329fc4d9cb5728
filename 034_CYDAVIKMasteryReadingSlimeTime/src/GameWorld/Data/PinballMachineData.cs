/*
 * Holds the pinball machine's prefab key, spawn and rest locations and its view data, each fixed
 * at construction. The first three constructor parameters are all strings, so passing them by
 * position makes a swap easy to miss.
 */
using CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.GameWorld.Data
{
    internal class PinballMachineData
    {
        public string PrefabKey { get; private set; }
        public string SpawnLocation { get; private set; }
        public string RestLocation { get; private set; }
        public PinballMachineViewData PinballMachineViewData { get; private set; }

        public PinballMachineData
        (
            string prefabKey,
            string spawnLocation,
            string restLocation,
            PinballMachineViewData pinballMachineViewData
        )
        {
            PrefabKey = prefabKey;
            SpawnLocation = spawnLocation;
            RestLocation = restLocation;
            PinballMachineViewData = pinballMachineViewData;
        }
    }
}

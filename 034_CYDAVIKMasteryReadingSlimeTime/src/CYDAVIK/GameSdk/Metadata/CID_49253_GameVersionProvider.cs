/*
 * Supplies fixed metadata for one activity through IGameVersionProvider. Each getter returns a
 * constant string: the activity id "49253", "v10" for both game and shared assets, and "v9" for
 * the game code version.
 */
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.GameSdk.Metadata
{
    public class CID_49253_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "49253";
        }

        public string GetGameAssetsVersion()
        {
            return "v10";
        }

        public string GetSharedAssetsVersion()
        {
            return "v10";
        }

        public string GetGameCodeVersion()
        {
            return "v9";
        }
    }
}

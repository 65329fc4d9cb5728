/*
 * Supplies fixed metadata for one activity through IGameVersionProvider. Each getter returns a
 * constant string: the activity id "48941", "v10" for both game and shared assets, and "1.0" for
 * the game code version.
 */
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.GameSdk.Metadata
{
    public class CID_48941_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "48941";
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
            return "1.0";
        }
    }
}

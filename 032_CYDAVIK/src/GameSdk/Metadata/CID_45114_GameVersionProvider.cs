/*
 * Implements IGameVersionProvider with fixed strings: activity id "45114", "v10" for both game and
 * shared assets, and game code version "v9"; nothing is computed.
 */
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.GameSdk.Metadata
{
    public class CID_45114_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "45114";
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

/*
 * Implements IGameVersionProvider with fixed strings: activity id "50158", "v10" for both game and
 * shared assets, and game code version "v9"; nothing is computed.
 */
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.GameSdk.Metadata
{
    public class CID_50158_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "50158";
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

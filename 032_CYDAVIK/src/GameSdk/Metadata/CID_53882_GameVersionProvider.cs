/*
 * Implements IGameVersionProvider with fixed strings: activity id "53882", "v10" for both game and
 * shared assets, and game code version "1.0"; nothing is computed.
 */
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.GameSdk.Metadata
{
    public class CID_53882_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "53882";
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

/*
 * Implements IGameVersionProvider with fixed strings: activity id "46964", "v10" for both game and
 * shared assets, and game code version "1.0"; nothing is computed.
 */
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.GameSdk.Metadata
{
    public class CID_46964_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "46964";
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

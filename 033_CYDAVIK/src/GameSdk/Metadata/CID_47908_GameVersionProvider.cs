/*
 * Implements IGameVersionProvider with hard-coded strings: activity id "47908", game and shared
 * asset versions both "v10", and game code version "1.0"; nothing is computed.
 */
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.GameSdk.Metadata
{
    public class CID_47908_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "47908";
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

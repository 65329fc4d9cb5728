/*
 * Implements IGameVersionProvider with hard-coded strings: activity id "47903", game and shared
 * asset versions both "v10", and game code version "v9"; nothing is computed.
 */
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.GameSdk.Metadata
{
    public class CID_47903_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "47903";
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

/*
 * Implements IGameVersionProvider with hard-coded strings: activity id "52562", game and shared
 * asset versions both "v10", and game code version "v9"; nothing is computed.
 */
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.GameSdk.Metadata
{
    public class CID_52562_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "52562";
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

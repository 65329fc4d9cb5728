/*
 * Supplies constant version metadata for activity 46963: game and shared asset versions are both
 * "v10" and the game code version is "1.0", unchanged between calls.
 */
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.GameSdk.Metadata
{
    public class CID_46963_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "46963";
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

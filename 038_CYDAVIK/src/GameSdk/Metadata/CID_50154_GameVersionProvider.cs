/*
 * Supplies constant version metadata for activity 50154: game and shared asset versions are both
 * "v10" and the game code version is "v9", unchanged between calls.
 */
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.GameSdk.Metadata
{
    public class CID_50154_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "50154";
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

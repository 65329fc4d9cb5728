/*
 * Supplies fixed version strings for this activity: its ID, game assets and shared assets at v10,
 * and game code at v9.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
namespace CYDAVIK.GameSdk.Metadata
{
    public class CID_49718_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "49718";
        }

        public string GetGameAssetsVersion()
        {
            return "v10";
        }

        public string GetGameCodeVersion()
        {
            return "v9";
        }

        public string GetSharedAssetsVersion()
        {
            return "v10";
        }
    }
}

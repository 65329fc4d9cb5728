/*
 * Implements IGameVersionProvider with constant answers: activity id "48998", "v10" for both game
 * and shared assets, and "1.0" for game code, with no state.
 */
namespace CYDAVIK.GameSdk.Metadata
{
    public class CID_48998_GameVersionProvider : CYDAVIK.GameSdk.V1.Interfaces.IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "48998";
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

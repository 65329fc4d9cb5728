/*
 * Supplies constant version metadata for activity 49765; each method returns a literal, so
 * changing a version means editing this class.
 */
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.GameSdk.Metadata
{
    public class CID_49765_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId() { return "49765"; }
        public string GetGameAssetsVersion() { return "v10"; }
        public string GetSharedAssetsVersion() { return "v10"; }
        public string GetGameCodeVersion() { return "1.0"; }
    }
}

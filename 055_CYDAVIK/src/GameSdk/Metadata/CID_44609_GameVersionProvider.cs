/*
 * Supplies constant version metadata for activity 44609; each method returns a literal, so
 * changing a version means editing this class.
 */
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.GameSdk.Metadata
{
    public class CID_44609_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId() { return "44609"; }
        public string GetGameAssetsVersion() { return "v10"; }
        public string GetSharedAssetsVersion() { return "v10"; }
        public string GetGameCodeVersion() { return "1.0"; }
    }
}

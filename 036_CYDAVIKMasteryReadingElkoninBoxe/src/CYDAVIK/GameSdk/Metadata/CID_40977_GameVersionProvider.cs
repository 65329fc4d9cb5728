/*
 * Reports fixed metadata for activity 40977: its id, v10 game and shared asset versions, and code
 * version 1.0.
 */
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.GameSdk.Metadata
{
    public class CID_40977_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId() => "40977";
        public string GetGameAssetsVersion() => "v10";
        public string GetSharedAssetsVersion() => "v10";
        public string GetGameCodeVersion() => "1.0";
    }
}

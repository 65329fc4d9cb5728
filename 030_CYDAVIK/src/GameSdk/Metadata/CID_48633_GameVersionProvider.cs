/*
 * Reports fixed version metadata through IGameVersionProvider: activity id "48633", game and
 * shared assets versions "v10", and game code version "v9", all as constant strings.
 */
namespace CYDAVIK.GameSdk.Metadata
{

    public class CID_48633_GameVersionProvider : CYDAVIK.GameSdk.V1.Interfaces.IGameVersionProvider
    {
        public string GetActivityId()         
        {
            return "48633";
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

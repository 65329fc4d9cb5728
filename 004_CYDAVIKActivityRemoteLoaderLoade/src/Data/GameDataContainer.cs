/*
 * Maps the nested JSON path game_data, then forced_play, then NEXT, so the CID to load next can be
 * read as one nullable string.
 */
using Newtonsoft.Json;

namespace CYDAVIK.ActivityRemoteLoader.Loader.Data
{
    internal class GameDataContainer
    {
        [JsonProperty("game_data")]
        public ForcedPlayGameDataContainer ForcedPlayGameDataContainer;
    }

    internal class ForcedPlayGameDataContainer
    {
        [JsonProperty("forced_play")]
        private ForcedPlay _forcedPlay;

        /// <summary>
        /// Yields null when forced_play is absent, so a missing block and a missing NEXT value look
        /// the same to callers.
        /// </summary>
        public string NextCid
        {
            get
            {
                string returnValue = null;
                
                if (_forcedPlay != null)
                {
                    returnValue = _forcedPlay.NextCid;
                }

                return returnValue;
            }
        }
    }

    internal class ForcedPlay
    {
        [JsonProperty("NEXT")]
        public string NextCid;
    }
}

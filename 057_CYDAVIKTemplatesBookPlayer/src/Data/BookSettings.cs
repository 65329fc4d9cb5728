/*
 * Carries the settings for one activity launch, read from JSON (activity id, mode, module and node
 * ids, read iteration count), and turns video keys into playable URLs. GetVideoURL checks the key
 * and the map in turn, throwing a separate exception for each failure, then GetVideoUrlFromMap
 * returns the mapped value. When local data is in use, that value is joined onto Unity's streaming
 * assets path.
 */
using CYDAVIK.TemplatesBookPlayer.Exceptions;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace CYDAVIK.TemplatesBookPlayer.Data
{
    public class BookSettings
    {
        [JsonProperty("activity_id")]
        public string CID;

        [JsonProperty("mode")]
        public string Mode { get; private set; }

        [JsonProperty("module_id")]
        public long ModuleId { get; private set; }

        [JsonProperty("node_id")]
        public long NodeId { get; private set; }


        [JsonProperty("video_urls_map")]
        Dictionary<string, string> _videoUrlsMap;

        [JsonProperty("using_local_data")]
        bool _usingLocalData;

        [JsonProperty("ReadIterationCount")]
        public int ReadIterationCount;

        /// <summary>
        /// For example, a CID of "abc" gives "abc_BookData"; a null CID gives "_BookData", because
        /// string concatenation treats null as empty.
        /// </summary>
        public string BookDataAddressableKey => CID + "_BookData";

        public string GetVideoURL(string videoKey)
        {
            if (string.IsNullOrEmpty(videoKey))
                throw new BookPlayerNullOrEmptyVideoKeyException();

            if (_videoUrlsMap == null)
                throw new BookPlayerNullVideoMapException();

            // Checked before the lookup so that a missing key raises an error naming the key
            // instead of a KeyNotFoundException.
            if (!_videoUrlsMap.ContainsKey(videoKey))
                throw new BookPlayerInvalidVideoKeyException(videoKey);

            return GetVideoUrlFromMap(videoKey);
        }

        private string GetVideoUrlFromMap(string videoKey)
        {
            string url;
            // With local data the map holds paths relative to StreamingAssets; otherwise it holds
            // full URLs, which are returned as they are.
            if (_usingLocalData)
                url = Path.Combine(Application.streamingAssetsPath, _videoUrlsMap[videoKey]);
            else
                url = _videoUrlsMap[videoKey];

            return url;
        }
    }
}

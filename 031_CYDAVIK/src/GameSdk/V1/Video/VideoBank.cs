/*
 * An asset, creatable from the editor's create menu, that stores a serialized list of named video
 * clips and looks them up by exact name with a linear scan.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

namespace CYDAVIK.GameSdk.V1.Video
{
    [CreateAssetMenu(menuName = "Example Studio/GameSDK/Create Video Bank")]
    public class VideoBank : ScriptableObject
    {
        public List<VideoBankVideo> Videos
        {
            get { return _videos; }
            set { _videos = value; }
        }
        
        [SerializeField]
        private List<VideoBankVideo> _videos = new List<VideoBankVideo>();

        /// <summary>
        /// Returns the first entry whose name matches, or null when none does, so with duplicate
        /// names the later entries are never returned.
        /// </summary>
        public VideoBankVideo GetVideo(string videoName)
        {
            return _videos.Find(video => video.Name == videoName);
        }
        
        public bool HasVideo(string videoName)
        {
            return _videos.Exists(video => video.Name == videoName);
        }
    }

    /// <summary>
    /// Name and clip pair serialized through private fields so Unity saves it inside the bank
    /// asset.
    /// </summary>
    [System.Serializable]
    public class VideoBankVideo
    {
        [SerializeField]
        private string _name;
        [SerializeField]
        private VideoClip _clip;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public VideoClip Clip
        {
            get { return _clip; }
            set { _clip = value; }
        }
    }
}

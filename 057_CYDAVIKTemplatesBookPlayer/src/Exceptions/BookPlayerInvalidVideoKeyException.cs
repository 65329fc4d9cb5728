/*
 * Thrown by BookSettings.GetVideoURL when the key is not in the video URL map; the message wraps
 * the key in rich-text color tags for the Unity console.
 */
using System;

namespace CYDAVIK.TemplatesBookPlayer.Exceptions
{
    public class BookPlayerInvalidVideoKeyException : Exception
    {
        const string _message =
            "There was an invalid key passed in when trying to retrieve a video URL from BookSettings (<color=lime>{0}</color>)";

        public BookPlayerInvalidVideoKeyException(string key) : base(string.Format(_message, key))
        {

        }
    }
}

/*
 * Thrown by BookSettings.GetVideoURL when it is given a null or empty video key, before the URL
 * map is checked.
 */
using System;

namespace CYDAVIK.TemplatesBookPlayer.Exceptions
{
    public class BookPlayerNullOrEmptyVideoKeyException : Exception
    {
        const string _message =
            "There was a null or empty key passed in when trying to retrieve a video URL from BookSettings";

        public BookPlayerNullOrEmptyVideoKeyException() : base(_message)
        {
        }
    }
}

/*
 * Thrown by BookSettings.GetVideoURL when the key is valid but the URL map read from JSON is null.
 */
using System;

namespace CYDAVIK.TemplatesBookPlayer.Exceptions
{
    public class BookPlayerNullVideoMapException : Exception
    {
        const string _message =
            "The video url map in BookSettings is null. Did you call Start Activity?";

        public BookPlayerNullVideoMapException() : base(_message)
        {
        }
    }
}

/*
 * Base exception for the audio service that only carries a message.
 */
using System;

namespace CYDAVIK.AudioService.Exceptions
{
    public class AudioServiceException : Exception
    {
        public AudioServiceException(string message) : base(message)
        {
            
        }
    }
}

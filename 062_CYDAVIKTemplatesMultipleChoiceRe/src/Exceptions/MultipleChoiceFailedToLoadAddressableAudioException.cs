/*
 * Raised when an addressable audio clip fails to load; the key is inserted into the message inside
 * a lime color tag.
 */
using System;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Exceptions
{
    public class MultipleChoiceFailedToLoadAddressableAudioException : Exception
    {
        private const string _message = "Failed to load addressable audio clip - <color=lime>{0}</color>.";

        public MultipleChoiceFailedToLoadAddressableAudioException(string addressableKey) : base(
            string.Format(_message, addressableKey))
        {
        }
    }
}

/*
 * Raised when an addressable prefab fails to load; the failing key appears in the message inside a
 * lime color tag.
 */
using System;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Exceptions
{
    public class MultipleChoiceFailedToLoadAddressableException : Exception
    {
        private const string _message = "Failed to load addressable prefab - <color=lime>{0}</color>.";

        public MultipleChoiceFailedToLoadAddressableException(string addressableKey) : base(
            string.Format(_message, addressableKey))
        {
        }
    }
}

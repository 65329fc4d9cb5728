/*
 * Raised when a sprite cannot be loaded from addressables; the message wraps the given key in a
 * lime color tag.
 */
using System;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Exceptions
{
    public class MultipleChoiceFailedToLoadAddressableSpriteException : Exception
    {
        private const string _message = "Failed to load addressable sprite with key - <color=lime>{0}</color>.";

        public MultipleChoiceFailedToLoadAddressableSpriteException(string addressableKey) : base(
            string.Format(_message, addressableKey))
        {
        }
    }
}

/*
 * Raised when no Character Director can be found in the scene; the message is fixed.
 */
using System;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Exceptions
{
    public class MultipleChoiceMissingCharacterDirectorException : Exception
    {
        private const string _message = "Unable to find a Character Director in scene";

        public MultipleChoiceMissingCharacterDirectorException() : base(string.Format(_message))
        {
        }
    }
}

/*
 * Raised when a widget layout manager is missing; the message is a fixed string.
 */
using System;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Exceptions
{
    public class MultipleChoiceLayoutMissingManagerException : Exception
    {
        private const string _message = "Missing widget layout manager.";

        public MultipleChoiceLayoutMissingManagerException() : base(_message)
        {
        }
    }
}

/*
 * Raised when no layout exists for the given number of manipulatives; the count is formatted into
 * the message.
 */
using System;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Exceptions
{
    public class MultipleChoiceUnsupportedLayoutSetupException : Exception
    {
        private const string _message = "No layout support for dataset with {0} manipulatives";

        public MultipleChoiceUnsupportedLayoutSetupException(int numberOfItems)
            : base(string.Format(_message, numberOfItems))
        {
        }
    }
}

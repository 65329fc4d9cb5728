/*
 * Raised when none of the items on screen holds the correct answer; the message is fixed and takes
 * no arguments.
 */
using System;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Exceptions
{
    public class MultipleChoiceFailedToFindCorrectAnswerException : Exception
    {
        private const string _message = "Could not find the correct answer in the on screen items.";

        public MultipleChoiceFailedToFindCorrectAnswerException() : base(
            string.Format(_message))
        {
        }
    }
}

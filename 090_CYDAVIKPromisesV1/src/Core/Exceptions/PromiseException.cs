/*
 * Base type of the promise exceptions such as PromiseCanceledException, with or without a message.
 */
using System;

namespace CYDAVIK.Promises.V1.Core.Exceptions
{
    public class PromiseException : Exception
    {
        public PromiseException()
        {
        }

        public PromiseException(string message) : base(message)
        {
        }
    }
}

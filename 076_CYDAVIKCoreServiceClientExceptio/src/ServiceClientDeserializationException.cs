/*
 * Declares an exception type deriving directly from Exception, whose three constructors pass an
 * optional message and inner exception to the base class.
 */
using System;

namespace CYDAVIK.Core.ServiceClient.Exceptions
{
    public class ServiceClientDeserializationException : Exception
    {
        public ServiceClientDeserializationException() { }
        public ServiceClientDeserializationException(string message) : base(message) { }
        public ServiceClientDeserializationException(string message, Exception inner) : base(message, inner) { }
    }
}

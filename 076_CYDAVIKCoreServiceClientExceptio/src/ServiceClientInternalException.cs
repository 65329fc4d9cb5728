/*
 * Declares another direct Exception subclass with the same three constructors, each handing its
 * message and inner exception unchanged to Exception.
 */
using System;

namespace CYDAVIK.Core.ServiceClient.Exceptions
{
    public class ServiceClientInternalException : Exception
    {
        public ServiceClientInternalException() { }
        public ServiceClientInternalException(string message) : base(message) { }
        public ServiceClientInternalException(string message, Exception inner) : base(message, inner) { }
    }
}

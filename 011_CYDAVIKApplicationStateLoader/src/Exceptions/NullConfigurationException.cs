/*
 * Exception for a missing state configuration, with a default message or one supplied by the
 * caller; StateLoader.LoadState throws it when given null.
 */
using System;

namespace CYDAVIK.ApplicationStateLoader.Exceptions
{
    public class NullConfigurationException : Exception
    {
        public NullConfigurationException() : base("Configuration is null")
        {
        }

        public NullConfigurationException(string message) : base(message)
        {
        }
    }
}

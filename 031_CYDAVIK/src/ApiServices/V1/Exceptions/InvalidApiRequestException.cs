using System;

namespace CYDAVIK.ApiServices.V1.Exceptions
{
    /// <summary>
    /// A request whose profile or endpoint key is not loaded.
    /// </summary>
    public class InvalidApiRequestException : Exception
    {
        public InvalidApiRequestException(string message) : base(message)
        {
        }
    }
}

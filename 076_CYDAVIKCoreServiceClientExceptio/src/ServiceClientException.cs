using System;

namespace CYDAVIK.Core.ServiceClient.Exceptions
{
    /// <summary>
    /// The server refused a request or could not be reached. The message is what the server
    /// answered (or the transport error); StatusCode is 0 when no answer came.
    /// </summary>
    public class ServiceClientException : Exception
    {
        public int StatusCode { get; private set; }

        public ServiceClientException(int statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }
    }
}

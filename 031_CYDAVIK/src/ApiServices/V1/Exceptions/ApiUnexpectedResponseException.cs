/*
 * Exception for a response that could not be handled as expected. It carries the web response, a
 * description used as the message, and optionally the inner exception that caused it.
 */
using CYDAVIK.WebServices.V1.Interfaces;
using System;
namespace CYDAVIK.ApiServices.V1.Exceptions
{
    public class ApiUnexpectedResponseException : Exception
    {
        public IWebResponse WebResponse { get; private set; }

        public ApiUnexpectedResponseException(IWebResponse webResponse, string description)
            : base(description)
        {
            WebResponse = webResponse;
        }
        public ApiUnexpectedResponseException(IWebResponse webResponse, string description, Exception innerException)
            : base(description, innerException)
        {
            WebResponse = webResponse;
        }
    }
}

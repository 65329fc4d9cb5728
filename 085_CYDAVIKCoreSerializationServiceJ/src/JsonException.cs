using System;
using System.Security;

namespace CYDAVIK.Core.SerializationService.Json
{
    /// <summary>
    /// Exception wrapper for Json (de-)serialization errors
    /// </summary>
    public class JsonException : Exception
    {

        /// <summary>
        /// Common base, so callers can catch either direction's failure as one type.
        /// </summary>
        public JsonException(string message, Exception innerException)
            :base(message, innerException)
        {
            
        }
    }
}

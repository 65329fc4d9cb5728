/*
 * Signals a failed JSON read, keeping the library's original error as the inner exception.
 */
using System;

namespace CYDAVIK.Core.SerializationService.Json
{
    public class JsonDeserializationException : JsonException
    {
        public JsonDeserializationException(string message, Exception innerException)
          : base(message, innerException)
        {
        }
    }
}

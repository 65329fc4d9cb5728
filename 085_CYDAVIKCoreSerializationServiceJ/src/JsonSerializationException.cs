/*
 * Signals a failed JSON write, carrying the library's message and error as inner exception.
 */
using System;

namespace CYDAVIK.Core.SerializationService.Json
{
    public class JsonSerializationException : JsonException
    {
        public JsonSerializationException(string message, Exception innerException)
          : base(message, innerException)
        {
        }
    }
}

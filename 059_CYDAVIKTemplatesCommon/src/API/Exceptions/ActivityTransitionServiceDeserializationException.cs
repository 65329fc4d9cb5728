/*
 * Exception with a fixed message saying the activity transition keys did not deserialize and must
 * be defined in the general settings JSON.
 */
using System;

namespace CYDAVIK.TemplatesCommon.Api.Exceptions
{
    public class ActivityTransitionServiceDeserializationException : Exception
    {
        private const string ExceptionMessage =
            "activityTransitionAddressableKeys didn't deserialize properly. Make sure that it is defined in your " +
            "GeneralSettings json";

        public ActivityTransitionServiceDeserializationException() : base(ExceptionMessage)
        {
        }
    }
}

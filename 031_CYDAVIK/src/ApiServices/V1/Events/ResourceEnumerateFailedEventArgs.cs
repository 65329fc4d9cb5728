/*
 * Event data for a failed resource enumeration, naming only the profile key it was for.
 */
using System;
namespace CYDAVIK.ApiServices.V1.Events
{
    public class ResourceEnumerateFailedEventArgs : EventArgs
    {
        public string ApiProfileKey { get; set; }

        public ResourceEnumerateFailedEventArgs(string apiProfileKey)
        {
            ApiProfileKey = apiProfileKey;
        }
    }
}

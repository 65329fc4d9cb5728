/*
 * Event data for a successful resource enumeration: the profile it applies to and the typed API
 * response that carried the payload.
 */
using CYDAVIK.ApiServices.V1.Interfaces;
using System;
namespace CYDAVIK.ApiServices.V1.Events
{
    public class ResourceEnumeratedEventArgs : EventArgs
    {
        public IApiProfile ApiProfile { get; set; }
        public IApiResponse<IResourceEnumeratePayload> Payload { get; set; }

        public ResourceEnumeratedEventArgs(IApiProfile apiProfile, IApiResponse<IResourceEnumeratePayload> apiResponse)
        {
            ApiProfile = apiProfile;
            Payload = apiResponse;
        }
    }
}

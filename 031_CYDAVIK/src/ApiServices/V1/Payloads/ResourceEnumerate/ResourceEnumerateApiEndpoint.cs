/*
 * Serializable key-to-target pair, exposed as public fields rather than properties.
 */
using System;
namespace CYDAVIK.ApiServices.V1.Payloads.ResourceEnumerate
{
    [Serializable]
    public class ResourceEnumerateApiEndpoint
    {
        public string Key;
        public string Target;
    }
}

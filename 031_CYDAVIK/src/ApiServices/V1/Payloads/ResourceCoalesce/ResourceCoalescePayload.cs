/*
 * Resource coalesce result: a dictionary from string keys to dynamic objects, with no added
 * members.
 */
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Interfaces;
using System.Collections.Generic;

namespace CYDAVIK.ApiServices.V1.Payloads.ResourceCoalesce
{
    public class ResourceCoalescePayload : Dictionary<string, IDynamicObject>, IResourceCoalescePayload
    {
    }
}

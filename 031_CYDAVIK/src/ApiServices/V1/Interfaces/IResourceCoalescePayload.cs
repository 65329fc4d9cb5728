using System.Collections.Generic;
using CYDAVIK.JsonServices.V1.Interfaces;

namespace CYDAVIK.ApiServices.V1.Interfaces
{
    /// <summary>
    /// A coalesce answer: each API profile key with its resource enumerate payload.
    /// </summary>
    public interface IResourceCoalescePayload : IEnumerable<KeyValuePair<string, IDynamicObject>>
    {
    }
}

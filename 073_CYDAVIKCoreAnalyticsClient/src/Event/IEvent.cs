/*
 * Marks a struct as an analytics event; EventType supplies the type field and is marked to stay
 * out of the serialized data.
 */
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Client.Event
{
    public interface IEvent<T> where T : struct, IEvent<T>
    {
        [JsonIgnore]string EventType { get; }
    }
}

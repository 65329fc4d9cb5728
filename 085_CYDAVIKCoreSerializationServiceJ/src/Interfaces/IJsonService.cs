/*
 * Contract for turning objects into JSON text and back again.
 */
namespace CYDAVIK.Core.SerializationService.Json.Interfaces
{
    public interface IJsonService
    {
        T Deserialize<T>(string json);
        string Serialize(object obj, bool withIndentation = false);
    }
}

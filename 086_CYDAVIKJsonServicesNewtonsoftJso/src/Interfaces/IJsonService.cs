using System;

namespace CYDAVIK.JsonServices.V1.Interfaces
{
    /// <summary>
    /// The app's JSON service. It extends the older serialization interface, so the one service
    /// serves the callers of both; failures arrive as CYDAVIK.Core.SerializationService.Json exceptions.
    /// </summary>
    public interface IJsonService : CYDAVIK.Core.SerializationService.Json.Interfaces.IJsonService
    {
        object Deserialize(string json, Type objectType);
        IDynamicObject Deserialize(string json);
        string Serialize(object @object);

        /// <summary>
        /// Lets members and results declared as the interface deserialize into the concrete type.
        /// </summary>
        void MapInteropType<TInferface, TConcrete>() where TConcrete : TInferface;
        void MapInteropType(Type tInterface, Type tConcrete);
    }
}

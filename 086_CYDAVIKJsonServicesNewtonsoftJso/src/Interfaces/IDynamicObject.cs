using System;

namespace CYDAVIK.JsonServices.V1.Interfaces
{
    /// <summary>
    /// Untyped JSON read by property name, or converted to a type once it is known.
    /// </summary>
    public interface IDynamicObject
    {
        T GetValue<T>(string propertyName);
        T ToObject<T>();
        object ToObject(Type type);
    }
}

using System;

namespace CYDAVIK.KrakenIoc.Core.V1.Interfaces
{
    /// <summary>
    /// What a value is being resolved for: the type it will be injected into.
    /// </summary>
    public interface IInjectContext
    {
        Type DeclaringType { get; }
    }
}

using System;
using UnityEngine;

namespace CYDAVIK.FacadeService.V1.Interfaces
{
    /// <summary>
    /// Makes facades: interface types that stand for an object's Unity component, so views can
    /// declare members of those interfaces and get them filled.
    /// </summary>
    public interface IFacadeService
    {
        void Register<TProvider, TFacade>() where TProvider : IFacadeProvider, new();
        bool IsFacade(Type facadeType);
        /// <summary>
        /// The facadeType facade over target, or null when facadeType is not registered or target
        /// lacks what it wraps.
        /// </summary>
        object Create(Type facadeType, GameObject target);
    }
}

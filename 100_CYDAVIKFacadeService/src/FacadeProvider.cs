using System;
using CYDAVIK.FacadeService.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.FacadeService
{
    /// <summary>
    /// Base of the facades over one component type: Target is the wrapped component.
    /// </summary>
    public abstract class Facade<TComponent> where TComponent : Component
    {
        public TComponent Target { get; internal set; }
    }

    /// <summary>
    /// Gives a TFacade over the object's TComponent, or null when the object has none.
    /// </summary>
    public abstract class FacadeProvider<TFacade, TComponent> : IFacadeProvider
        where TFacade : Facade<TComponent>, new()
        where TComponent : Component
    {
        public object Create(GameObject target)
        {
            var component = target.GetComponent<TComponent>();
            return component == null ? null : new TFacade { Target = component };
        }
    }
}

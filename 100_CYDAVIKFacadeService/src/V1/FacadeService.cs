/*
 * Keeps one provider instance per facade type and creates facades through it. A type must be
 * registered before IsFacade or Create can see it, and registering it again replaces the earlier
 * provider.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.FacadeService.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.FacadeService.V1.Core
{
    public class FacadeService : IFacadeService
    {
        private readonly Dictionary<Type, IFacadeProvider> _providers = new Dictionary<Type, IFacadeProvider>();

        public void Register<TProvider, TFacade>() where TProvider : IFacadeProvider, new()
        {
            _providers[typeof(TFacade)] = new TProvider();
        }

        public bool IsFacade(Type facadeType)
        {
            return _providers.ContainsKey(facadeType);
        }

        public object Create(Type facadeType, GameObject target)
        {
            // A null target or an unregistered type gives null without calling any provider.
            return target != null && _providers.TryGetValue(facadeType, out IFacadeProvider provider) ? provider.Create(target) : null;
        }
    }
}

using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.KrakenIoc.Core.V1
{
    /// <summary>
    /// Scene root of a container: on Awake it makes the container and runs OnSetupBindings, on Start
    /// it runs OnStart. Live contexts are found by type with GetContext.
    /// </summary>
    public abstract class Context : MonoBehaviour
    {
        private static readonly List<Context> _contexts = new List<Context>();

        public IContainer Container { get; private set; }

        public static T GetContext<T>() where T : Context
        {
            return (T)_contexts.Find(context => context is T);
        }

        protected virtual void Awake()
        {
            _contexts.Add(this);
            Container = new Container();
            Container.Injector = new UnityInjector(Container);
            OnSetupBindings();
        }

        protected virtual void Start()
        {
            OnStart();
        }

        protected virtual void OnDestroy()
        {
            _contexts.Remove(this);
        }

        protected virtual void OnSetupBindings()
        {
        }

        protected virtual void OnStart()
        {
        }
    }
}

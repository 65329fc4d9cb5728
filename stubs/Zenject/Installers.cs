// Stand-in for Zenject's installers: Installer<T> / Installer<TParam1, T> (plain classes the container builds) and MonoInstaller (scene components the SceneContext runs).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    public abstract class InstallerBase
    {
        [Inject] private DiContainer _container;

        protected DiContainer Container
        {
            get { return _container; }
        }

        public abstract void InstallBindings();
    }

    public abstract class Installer<TDerived> : InstallerBase where TDerived : Installer<TDerived>
    {
        public static void Install(DiContainer container)
        {
            container.Instantiate<TDerived>().InstallBindings();
        }
    }

    public abstract class Installer<TParam1, TDerived> : InstallerBase where TDerived : Installer<TParam1, TDerived>
    {
        public static void Install(DiContainer container, TParam1 p1)
        {
            var args = new List<KeyValuePair<Type, object>> { new KeyValuePair<Type, object>(typeof(TParam1), p1) };
            ((TDerived)container.Instantiate(typeof(TDerived), args)).InstallBindings();
        }
    }

    public class MonoInstallerBase : MonoBehaviour
    {
        /// <summary>
        /// Container is filled only through SetContainer in this stub; Zenject injects this
        /// property instead.
        /// </summary>
        protected DiContainer Container { get; private set; }

        internal void SetContainer(DiContainer container)
        {
            Container = container;
        }

        public virtual void InstallBindings()
        {
            throw new NotImplementedException();
        }
    }

    public class MonoInstaller : MonoInstallerBase
    {
    }
}

/*
 * Registers one AddressableLoader, which wraps a fresh AddressableLoaderImp, as a single instance
 * under its concrete type. It also registers a singleton GameObjectFactory whose DiContainer
 * Zenject injects. NonLazy creates both eagerly instead of on first request.
 */
using CYDAVIK.AddressableLoadingFramework.Core;
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using UnityEngine;
using Zenject;

namespace CYDAVIK.AddressableLoadingFramework.Installers
{
    public class AddressableLoadingFrameworkInstaller : Installer<AddressableLoadingFrameworkInstaller>
    {
        public override void InstallBindings()
        {
            var addressableLoaderImp = new AddressableLoaderImp();
            var addressableLoader = new AddressableLoader(addressableLoaderImp);
            // Members that ask for AddressableLoader, such as the resolvers' injected fields and
            // methods, receive this object; IAddressableLoader is not bound here.
            Container.Bind<AddressableLoader>().FromInstance(addressableLoader).AsSingle().NonLazy();

            Container.Bind<GameObjectFactory>().AsSingle().NonLazy();
        }
    }
}

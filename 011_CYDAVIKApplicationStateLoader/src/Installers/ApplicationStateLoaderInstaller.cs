/*
 * Registers the state-loading services in the Zenject container: a StateContainer, a
 * LoadingScreenActions that wraps a controller, the StateLoader, and StateLoaderActions as the
 * public entry point. Each is a NonLazy singleton, so it is created when the container starts
 * rather than on first use. The default loading screen arrives as the installer's one parameter.
 */
using System;
using CYDAVIK.ApplicationStateLoader.Loading;
using UnityEngine;
using Zenject;

namespace CYDAVIK.ApplicationStateLoader.Installers
{
    public sealed class ApplicationStateLoaderInstaller : Installer<LoadingScreen, ApplicationStateLoaderInstaller>
    {
        [Inject] private LoadingScreen _defaultLoadingScreen;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<StateContainer>().AsSingle().NonLazy();

            // The controller is built here and handed to LoadingScreenActions through
            // WithArguments, so that binding gets this exact instance; its parent is a new empty
            // GameObject named LoadingScreenCanvas.
            var loadingScreenController = new LoadingScreenController(
                Container.CreateEmptyGameObject("LoadingScreenCanvas").transform, _defaultLoadingScreen);
            
            Container.BindInterfacesAndSelfTo<LoadingScreenActions>().AsSingle().WithArguments(loadingScreenController).NonLazy();
            
            Container.BindInterfacesAndSelfTo<StateLoader>().AsSingle().NonLazy();

            // Binding it under IDisposable lets Zenject dispose it with the container, which in
            // turn disposes the StateLoader.
            Container.Bind(typeof(StateLoaderActions), typeof(IDisposable)).To<StateLoaderActions>().AsSingle().NonLazy();
        }
    }
}

/*
 * Zenject installer that binds every shared service of the shell, then starts them in order and
 * hands control to an ApplicationRunner. InstallBindings runs the subclass bindings, the
 * architecture and Mastery installers, then more subclass bindings, and schedules InitializeAsync
 * for a later frame. InitializeAsync awaits the audio service, video player factory, popup service
 * and the subclass hook one after another, then the remote loader and shell initializer. The
 * runner is injected and started only when the remote loader reports that it is ready.
 */
using System;
using Cysharp.Threading.Tasks;
using CYDAVIK.ActivityFramework;
using CYDAVIK.AddressableLoadingFramework.Installers;
using CYDAVIK.ApplicationEvents.Installers;
using CYDAVIK.AudioService;
using CYDAVIK.Core.ServiceClient;
using CYDAVIK.Mastery.ChildSelection.PicturePassword.Installers;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Installers;
using CYDAVIK.MasteryAnalyticsService.Installers;
using CYDAVIK.MasteryClientInfoConfiguration.ClientConfiguration.Installers;
using CYDAVIK.MasteryHub.Installers;
using CYDAVIK.MasteryLogin.Installers;
using CYDAVIK.MasteryPopupService.Installers;
using CYDAVIK.MasteryPopupService.Interfaces;
using CYDAVIK.MasteryShellGlobalInstallers.ServiceClientConfigurator;
using CYDAVIK.MasteryShellGlobalInstallers.Service;
using CYDAVIK.MasteryUI.Installers;
using CYDAVIK.MasteryUserSession.Installer;
using CYDAVIK.ThemeService.Installers;
using UnityEngine;
using Zenject;
using CYDAVIK.ApplicationStateLoader.Installers;
using CYDAVIK.ActivityPreloader.Installers;
using CYDAVIK.ActivityRemoteLoader.Installers;
using CYDAVIK.ActivityRemoteLoader.Loader;
using CYDAVIK.ApplicationContentLoading.Installers;
using CYDAVIK.ApplicationStateLoader.Loading;
using CYDAVIK.MasteryPopupService.Service;
using CYDAVIK.VideoPlayerService.Installers;
using CYDAVIK.VideoPlayerService.Factories;

namespace CYDAVIK.MasteryShellGlobalInstallers.Installers
{
    public abstract class GlobalSystemsInstaller : MonoInstaller
    {
        /// <summary>
        /// Can be left empty in the inspector; Awake then looks for a runner on the same
        /// GameObject.
        /// </summary>
        [field: SerializeField] protected ApplicationRunner ApplicationRunner { get; private set; }
        /// <summary>
        /// Handed to ApplicationStateLoaderInstaller, which is its only use in this class.
        /// </summary>
        [field: SerializeField] protected LoadingScreen LoadingScreen { get; private set; }


        /// <summary>
        /// Throws when neither the serialized field nor the GameObject supplies a runner, because
        /// InitializeAsync ends by injecting and running it.
        /// </summary>
        private void Awake()
        {
            if (ApplicationRunner == null)
            {
                ApplicationRunner = gameObject.GetComponent<ApplicationRunner>();
            }

            if (ApplicationRunner == null)
            {
                throw new Exception(
                    "[APPLICATION-RUNNER] Missing an application runner, the application will not initialize properly");
            }
        }

        public override void InstallBindings()
        {
            // Subclass bindings go in ahead of every built-in installer, and InstallBindingsAfter
            // runs once all built-in bindings exist.
            InstallBindingsBefore();

            ApplicationArchitectureInstallers();
            MasteryInstallers();

            InstallBindingsAfter();

            // Not awaited. InstallBindings returns straight away, and the startup steps begin on a
            // later frame, once every installer has bound.
            UniTask.Create(async () =>
            {
                await UniTask.Yield();
                InitializeAsync();
            }).Forget();
        }

        /// <summary>
        /// Core framework services, with the state loader receiving the serialized LoadingScreen.
        /// ServiceClient and ActivityEvents are NonLazy, so Zenject creates them when the container
        /// is built rather than on first resolve.
        /// </summary>
        private void ApplicationArchitectureInstallers()
        {
            ApplicationStateLoaderInstaller.Install(Container, LoadingScreen);
            Container.Bind<ServiceClient>().AsSingle().NonLazy();
            Container.Bind<ActivityEvents>().AsSingle().NonLazy();
            AddressableLoadingFrameworkInstaller.Install(Container);
            ThemeFrameworkInstaller.Install(Container);
            ApplicationEventsInstaller.Install(Container);
            AudioServiceInstaller.Install(Container);
            VideoPlayerServiceInstaller.Install(Container);
        }

        /// <summary>
        /// Mastery feature installers, including the one that binds the
        /// MasteryServiceClientConfigurator later needed by ShellGlobalSystemsInitializer.
        /// </summary>
        private void MasteryInstallers()
        {
            ClientConfigurationInstaller.Install(Container);
            MasteryServiceClientConfiguratorInstaller.Install(Container);
            ActivityRemoteProcessorInstaller.Install(Container);
            ActivityPreloaderInstaller.Install(Container);
            ApplicationContentLoadingInstaller.Install(Container);
            MasteryUIInstaller.Install(Container);
            MasteryLoginInstaller.Install(Container);
            ManipulativeInputColliderEventSystemInstaller.Install(Container);
            MasteryHubInstaller.Install(Container);
            MasteryAnalyticsServiceInstaller.Install(Container);
            MasteryUserSessionInstaller.Install(Container);
            PicturePasswordInstaller.Install(Container);
            MasteryPopupServiceInstaller.Install(Container);
        }

        /// <summary>
        /// Awaits the remote loader first, then builds the shell initializer through the container
        /// so its [Inject] method is filled, binds that instance for later resolves and runs it.
        /// The initializer runs whatever the loader returned; only the returned flag decides
        /// whether the runner starts.
        /// </summary>
        private async UniTask<bool> SystemInitialize()
        {
            var isServiceReady = await Container.Resolve<IActivityRemoteLoaderService>().InitializeSystem();
            var shellGlobalSystemsInitializer = Container.Instantiate<ShellGlobalSystemsInitializer>();
            Container.Bind<ShellGlobalSystemsInitializer>().FromInstance(shellGlobalSystemsInitializer).AsSingle().NonLazy();
            
            shellGlobalSystemsInitializer.Initialize();
                
            return isServiceReady;
        }

        private async UniTask AudioServiceInitialize()
        {
            var audioService = Container.Resolve<AudioService.AudioService>();

            // Skipped when the service is already initialized, so this path never initializes it a
            // second time.
            if (!audioService.IsInitialized)
            {
                await audioService.Initialize(Snapshots.LobbyCampus);
            }
        }

        private async UniTask VideoPlayerFactoryInitialize()
        {
            var videoPlayerFactory = Container
                .Resolve<VideoPlayerFactory>();
            await videoPlayerFactory.Initialize("MasteryUI_CanvasLoadingSpinner");
        }

        private async UniTask PopupServiceInitialize()
        {
            var masteryPopupService = Container.Resolve<IMasteryPopupService>();
            await masteryPopupService.Initialize();
        }

        /// <summary>
        /// Declared async void, so nothing awaits it, and each step finishes before the next one
        /// begins.
        /// </summary>
        private async void InitializeAsync()
        {
            await AudioServiceInitialize();
            await VideoPlayerFactoryInitialize();
            await PopupServiceInitialize();
            await InitializeBeforeApplicationRunner();

            // When the remote loader reports not ready, startup stops here and RunApplication is
            // never called.
            if (await SystemInitialize())
            {
                // The runner is a scene component rather than a container-created object, so its
                // dependencies are injected explicitly just before it runs.
                Container.Inject(ApplicationRunner);
                ApplicationRunner.RunApplication();
            }
        }
        
        /// <summary>
        /// InstallBindingsBefore runs ahead of all built-in installers and InstallBindingsAfter
        /// once they are bound. InitializeBeforeApplicationRunner runs after the popup service and
        /// before the remote loader starts.
        /// </summary>
        protected abstract void InstallBindingsBefore();
        protected abstract void InstallBindingsAfter();
        protected abstract UniTask InitializeBeforeApplicationRunner();
    }
}

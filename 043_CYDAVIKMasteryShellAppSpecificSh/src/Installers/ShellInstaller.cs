/*
 * Extends the shared global-systems installer: its before-hook installs the reading wrap-up screen
 * bindings, and its after-hook binds the scene's serialized ShellStateLoader instance and the
 * Sentry middleware configuration as singletons. The initialization hook does no work.
 */
using CYDAVIK.Mastery.Reading.CrashReporting;
using CYDAVIK.MasteryReadingWrapUpScreen.Installers;
using CYDAVIK.MasteryShellGlobalInstallers;
using CYDAVIK.MasteryShellGlobalInstallers.Installers;
using CYDAVIK.MasteryShell.AppSpecific.Shell.Runtime.Service;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.MasteryShell.AppSpecific.Shell.Runtime.Installers
{
    public class ShellInstaller : GlobalSystemsInstaller
    {
        [SerializeField] private ShellStateLoader _shellStateLoader;

        protected override void InstallBindingsBefore()
        {
	        Container.Install<ReadingWrapUpScreenInstaller>();
        }

        protected override void InstallBindingsAfter()
        {
	        // NonLazy makes Zenject build both bindings when the container starts, so the loader
	        // gets its injections even though nothing requests it.
	        Container.Bind<ShellStateLoader>().FromInstance(_shellStateLoader).AsSingle().NonLazy();
	        Container.Bind<ConfigureSentryAsMiddleware>().AsSingle().NonLazy();
        }

        protected override async UniTask InitializeBeforeApplicationRunner()
        {
	        await UniTask.CompletedTask;
        }
    }
}

using AppSpecific.Runtime.Debug.Activity;
using AppSpecific.Runtime.Debug.Activity.Validation.Installers;
using Zenject;

namespace AppSpecific.Runtime.Debug.Setup
{
    /// <summary>
    /// Sits in the shell scene beside the shell's installer, so the debug options are injected from the global
    /// container; DebugMenuSetup is NonLazy and registers them with SRDebugger at install time.
    /// </summary>
    public class DebugMenuInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            ActivityValidationInstaller.Install(Container);
            Container.Bind<ActivityDebugOptions>().AsSingle();
            Container.Bind<DebugMenuSetup>().AsSingle().NonLazy();
        }
    }
}

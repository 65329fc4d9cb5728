/*
 * Binds ThemeService as one eagerly created instance, reachable as itself and through each
 * interface it implements.
 */
using Zenject;

namespace CYDAVIK.ThemeService.Installers
{
    public sealed class ThemeFrameworkInstaller : Installer<ThemeFrameworkInstaller>
    {
        public override void InstallBindings() =>
            Container.BindInterfacesAndSelfTo<ThemeService>().AsSingle().NonLazy();
    }
}

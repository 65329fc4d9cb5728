/*
 * Zenject installer binding MasteryServiceClientConfigurator as one eagerly created instance;
 * GlobalSystemsInstaller installs it within MasteryInstallers.
 */
using CYDAVIK.MasteryShellGlobalInstallers.ServiceClientConfigurator;
using UnityEngine;
using Zenject;

namespace CYDAVIK.MasteryShellGlobalInstallers.Installers
{
    public class MasteryServiceClientConfiguratorInstaller : Installer<MasteryServiceClientConfiguratorInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<MasteryServiceClientConfigurator>().AsSingle().NonLazy();
        }
    }
}

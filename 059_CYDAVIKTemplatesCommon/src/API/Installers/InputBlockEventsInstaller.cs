/*
 * Registers both block events and their InputBlockEvents holder in Zenject as single instances,
 * created eagerly through NonLazy.
 */
using CYDAVIK.TemplatesCommon.API.Events;
using Zenject;

namespace CYDAVIK.TemplatesCommon.API.Installers
{
    public class InputBlockEventsInstaller : Installer<InputBlockEventsInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<GameBlockEvent>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<UIBlockEvent>().AsSingle().NonLazy();
            // AsSingle makes the holder receive the same event instances that every other consumer
            // resolves.
            Container.BindInterfacesAndSelfTo<InputBlockEvents>().AsSingle().NonLazy();
        }
    }
}

/*
 * Installs the shared game logic bindings into this scene's Zenject container.
 */
using CYDAVIK.TemplatesGameLogic.Installers;
using Zenject;

namespace Activities.FrogFeeder.Scripts.MRA
{
    public class FrogFeederInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Install<GameLogicInstaller>();
        }
    }
}

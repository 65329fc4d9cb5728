/*
 * Zenject installer that binds every interface of DragAndDropService to one shared instance,
 * created eagerly at install time.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using Zenject;

namespace CYDAVIK.Mastery.DragAndDrop.Code.Installers
{
    public class DragAndDropInstaller : Installer<DragAndDropInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesTo<DragAndDropService.DragAndDropService>().AsSingle().NonLazy();
        }
    }
}

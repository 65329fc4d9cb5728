/*
 * Creates the update service object at setup time and binds it in the container as the single
 * IUpdateService instance.
 */
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.UpdateLoop
{
    public class UnityUpdateServiceBootstrap : IBootstrap
    {
        public void SetupBindings(IContainer container)
        {
            var updateService = UnityUpdateService.Create();

            container.Bind<IUpdateService>(updateService).AsSingleton();
        }
    }
}

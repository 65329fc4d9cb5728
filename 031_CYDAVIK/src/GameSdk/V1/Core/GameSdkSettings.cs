/*
 * Owns the SDK's dependency container. Reset, which the constructor also runs, disposes any
 * previous container and builds a fresh one wired to a new UnityInjector.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;

namespace CYDAVIK.GameSdk.V1.Core
{
    public class GameSdkSettings : IGameSdkSettings
    {
        private IInjector _injector;

        public IContainer Container
        {
            get;
            private set;
        }

        public GameSdkSettings()
        {
            Reset();
        }

        public void Reset()
        {
            if (Container != null)
            {
                Container.Dispose();
                Container = null;
            }

            Container = new Container();

            _injector = new UnityInjector(Container);
            // The injector gets the container when it is built, and the container is then pointed
            // back at it, so each one refers to the other.
            Container.Injector = _injector;
        }
    }
}

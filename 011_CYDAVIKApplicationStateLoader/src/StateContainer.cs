/*
 * Holds the configuration of the most recently loaded state so it can be injected elsewhere;
 * StateLoader sets it and Dispose clears it.
 */
using CYDAVIK.ApplicationFramework;

namespace CYDAVIK.ApplicationStateLoader
{
    public sealed class StateContainer : IStateContainer
    {
        public StateConfiguration Configuration { get; internal set; }
        public void Dispose()
        {
            Configuration = null;
        }
    }
}

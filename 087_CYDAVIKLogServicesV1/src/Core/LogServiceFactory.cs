/*
 * Creates tag-bound LogService instances that all share one delegation service, so a writer added
 * to it later is seen by services that already exist.
 */
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.LogServices.V1.Interfaces;

namespace CYDAVIK.LogServices.V1.Core
{
    public class LogServiceFactory : ILogServiceFactory
    {
        private ILogDelegationService _logDelegationService;

        public LogServiceFactory(ILogDelegationService logDelegationService)
        {
            _logDelegationService = logDelegationService;
        }

        public ILogService Create(string tag)
        {
            ILogService logService = new LogService(tag, _logDelegationService);

            return logService;
        }
    }
}

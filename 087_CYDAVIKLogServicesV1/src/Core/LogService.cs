/*
 * Gives callers a logger bound to one tag. Each Info, Warn and Fatal method fixes the severity and
 * passes the call, with the stored tag, to the shared delegation service, which forwards it to the
 * writers. Nothing is filtered here. Callers can use ShouldLogSeverity to check first, for example
 * before building a costly message.
 */
using System;
using CYDAVIK.LogServices.Interfaces.V1.Enum;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.LogServices.V1.Interfaces;

namespace CYDAVIK.LogServices.V1.Core
{
    public class LogService : ILogService
    {
        /// <summary>
        /// Not checked, so it may be null; it is passed unchanged with every call.
        /// </summary>
        private string _tag;
        private ILogDelegationService _logDelegationService;

        public LogService(string tag, ILogDelegationService logDelegationService)
        {
            _tag = tag;
            _logDelegationService = logDelegationService;
        }

        [Obsolete("Direct access to log severity is obsolete. Use log configuration instead.")]
        public LogSeverity LogSeverity
        {
            get
            {
                // Recomputed from the writers on every read. The setter discards any assigned
                // value.
                return _logDelegationService.GetSeverityForTag(_tag);
            }
            set
            {
                // do nothing
            }
        }

        public bool ShouldLogSeverity(LogSeverity severity)
        {
            var s = _logDelegationService.GetSeverityForTag(_tag);
            // True only when every bit of the requested severity is in the writers' union. With a
            // union of 6, asking for 4 gives true and asking for 1 gives false. Asking for 0
            // always gives true, and with no writers the union is 0.
            bool result = (severity & s) == severity;
            return result;
        }

        public void Info(object message)
        {
            _logDelegationService.Log(LogSeverity.Info, message, _tag);
        }

        public void Info(object message, Exception exception)
        {
            _logDelegationService.Log(LogSeverity.Info, message, exception, _tag);
        }

        public void InfoFormat(IFormatProvider provider, string format, params object[] args)
        {
            _logDelegationService.LogFormat(LogSeverity.Info, provider, format, _tag, args);
        }

        public void InfoFormat(string format, params object[] args)
        {
            _logDelegationService.LogFormat(LogSeverity.Info, format, _tag, args);
        }

        public void Warn(object message)
        {
            _logDelegationService.Log(LogSeverity.Warning, message, _tag);
        }

        public void Warn(object message, Exception exception)
        {
            _logDelegationService.Log(LogSeverity.Warning, message, exception, _tag);
        }

        public void WarnFormat(IFormatProvider provider, string format, params object[] args)
        {
            _logDelegationService.LogFormat(LogSeverity.Warning, provider, format, _tag, args);
        }

        public void WarnFormat(string format, params object[] args)
        {
            _logDelegationService.LogFormat(LogSeverity.Warning, format, _tag, args);
        }

        public void Fatal(object message)
        {
            _logDelegationService.Log(LogSeverity.Fatal, message, _tag);
        }

        public void Fatal(object message, Exception exception)
        {
            _logDelegationService.Log(LogSeverity.Fatal, message, exception, _tag);
        }

        public void FatalFormat(string format, params object[] args)
        {
            _logDelegationService.LogFormat(LogSeverity.Fatal, format, _tag, args);
        }

        public void FatalFormat(IFormatProvider provider, string format, params object[] args)
        {
            _logDelegationService.LogFormat(LogSeverity.Fatal, provider, format, _tag, args);
        }
    }
}

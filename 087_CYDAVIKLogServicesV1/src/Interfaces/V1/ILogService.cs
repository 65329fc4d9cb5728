using System;

namespace CYDAVIK.LogServices.Interfaces.V1.Interfaces
{
    /// <summary>
    /// A logger bound to one tag (LogService); what reaches the output is decided by the writers'
    /// rules for that tag.
    /// </summary>
    public interface ILogService
    {
        void Info(object message);
        void Info(object message, Exception exception);
        void InfoFormat(IFormatProvider provider, string format, params object[] args);
        void InfoFormat(string format, params object[] args);
        void Warn(object message);
        void Warn(object message, Exception exception);
        void WarnFormat(IFormatProvider provider, string format, params object[] args);
        void WarnFormat(string format, params object[] args);
        void Fatal(object message);
        void Fatal(object message, Exception exception);
        void FatalFormat(string format, params object[] args);
        void FatalFormat(IFormatProvider provider, string format, params object[] args);
    }
}

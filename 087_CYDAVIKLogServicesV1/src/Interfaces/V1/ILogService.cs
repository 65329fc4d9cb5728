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
        void InfoFormat(string format, params object[] args);
        void Warn(object message);
        void WarnFormat(string format, params object[] args);
        void Fatal(object message);
        void Fatal(object message, Exception exception);
        void FatalFormat(string format, params object[] args);
    }
}

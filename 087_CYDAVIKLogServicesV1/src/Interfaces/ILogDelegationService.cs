/*
 * Contract for the hub between tag-bound loggers and writers. It accepts writers, forwards log
 * entries along with their tag, and reports the combined severity accepted for a tag.
 */
using System;
using CYDAVIK.LogServices.Interfaces.V1.Enum;

namespace CYDAVIK.LogServices.V1.Interfaces
{
    public interface ILogDelegationService
    {
        void AddLogWriter(ILogWriter logWriter);

        void Log(LogSeverity logSeverity, object message, string tag);
        void Log(LogSeverity logSeverity, object message, Exception exception, string tag);
        void LogFormat(LogSeverity logSeverity, IFormatProvider provider, string format, string tag, params object[] args);
        void LogFormat(LogSeverity logSeverity, string format, string tag, params object[] args);

        LogSeverity GetSeverityForTag(string tag);
    }
}

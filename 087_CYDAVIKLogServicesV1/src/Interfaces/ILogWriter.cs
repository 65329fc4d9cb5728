/*
 * Contract for an output target. It takes options, receives each entry with its severity and tag,
 * and reports which severities it accepts for a tag. Its parameters put the tag before the
 * message, unlike the delegation service.
 */
using System;
using CYDAVIK.LogServices.Interfaces.V1.Enum;

namespace CYDAVIK.LogServices.V1.Interfaces
{
    public interface ILogWriter
    {
        void SetOptions(ILogWriterOptions options);

        void Log(LogSeverity logSeverity, string tag, object message);
        void Log(LogSeverity logSeverity, string tag, object message, Exception exception);
        void LogFormat(LogSeverity logSeverity, string tag, IFormatProvider provider, string format, params object[] args);
        void LogFormat(LogSeverity logSeverity, string tag, string format, params object[] args);
        LogSeverity GetSeverityForTag(string tag);
    }
}

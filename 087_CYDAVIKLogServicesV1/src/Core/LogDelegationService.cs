/*
 * Sends each log call to every registered writer, and answers severity queries by merging what all
 * writers report for a tag. A severity is checked to be a single flag before any writer sees it.
 * Writers receive calls in the order they were added.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.LogServices.Interfaces.V1.Enum;
using CYDAVIK.LogServices.V1.Interfaces;

namespace CYDAVIK.LogServices.V1.Core
{
    public class LogDelegationService : ILogDelegationService
    {
        /// <summary>
        /// Kept in registration order. An exception thrown by one writer ends the loop, so the
        /// writers after it miss that entry.
        /// </summary>
        private List<ILogWriter> _writers = new List<ILogWriter>();

        public void AddLogWriter(ILogWriter logWriter)
        {
            _writers.Add(logWriter);
        }

        public void Log(LogSeverity logSeverity, object message, string tag)
        {
            // Zero and combined severities are rejected before any writer is called, so a writer
            // only ever receives one flag per entry.
            if (!IsPowerOfTwo((int)logSeverity))
            {
                throw new ArgumentException("Log severity must be Info, Warning or Fatal", "logSeverity");
            }

            foreach (ILogWriter writer in _writers)
            {
                writer.Log(logSeverity, tag, message);
            }
        }

        public void Log(LogSeverity logSeverity, object message, Exception exception, string tag)
        {
            if (!IsPowerOfTwo((int)logSeverity))
            {
                throw new ArgumentException("Log severity must be Info, Warning or Fatal", "logSeverity");
            }

            foreach (ILogWriter writer in _writers)
            {
                writer.Log(logSeverity, tag, message, exception);
            }
        }

        public void LogFormat(LogSeverity logSeverity, IFormatProvider provider, string format, string tag, params object[] args)
        {
            if (!IsPowerOfTwo((int)logSeverity))
            {
                throw new ArgumentException("Log severity must be Info, Warning or Fatal", "logSeverity");
            }

            foreach (ILogWriter writer in _writers)
            {
                writer.LogFormat(logSeverity, tag, provider, format, args);
            }
        }

        public void LogFormat(LogSeverity logSeverity, string format, string tag, params object[] args)
        {
            if (!IsPowerOfTwo((int)logSeverity))
            {
                throw new ArgumentException("Log severity must be Info, Warning or Fatal", "logSeverity");
            }

            foreach (ILogWriter writer in _writers)
            {
                writer.LogFormat(logSeverity, tag, format, args);
            }
        }

        public LogSeverity GetSeverityForTag(string tag)
        {
            // Starts at 0, so with no writers the result is 0. Each writer's bits are OR-ed in,
            // giving the union of severities that any writer accepts for the tag.
            LogSeverity severity = 0;

            foreach (ILogWriter writer in _writers)
            {
                severity |= writer.GetSeverityForTag(tag);
            }

            return severity;
        }

        private bool IsPowerOfTwo(int value)
        {
            // value & (value - 1) clears the lowest set bit, so the result is zero only when a
            // single bit is set. For example, 4 & 3 = 0 passes, while 6 & 5 = 4 fails.
            return (value != 0) && ((value & (value - 1)) == 0);
        }
    }
}

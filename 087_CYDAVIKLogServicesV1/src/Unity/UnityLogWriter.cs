/*
 * Sends log calls to the Unity console, filtered by the rules in the options given through
 * SetOptions. Every Log and LogFormat overload builds its text and passes it to Write. Write picks
 * the tag's rule by longest prefix and drops the message unless that rule allows its severity. It
 * then formats the message with the rule's format and the current time, and picks the console call
 * by severity. Until SetOptions is called no rule is found, so nothing is written.
 */
using System;
using System.Globalization;
using CYDAVIK.LogServices.Interfaces.V1.Enum;
using CYDAVIK.LogServices.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.LogServices.Unity.V1.Core
{
    /// <summary>
    /// Writes to the Unity console: Info through Debug.Log, Warning through Debug.LogWarning and
    /// Fatal through Debug.LogError, each only when the rule for the message's tag allows it.
    /// </summary>
    public class UnityLogWriter : ILogWriter
    {
        private readonly ILogFormatter _logFormatter;
        private ILogWriterOptions _options;

        public UnityLogWriter(ILogFormatter logFormatter)
        {
            _logFormatter = logFormatter;
        }

        public void SetOptions(ILogWriterOptions options)
        {
            _options = options;
        }

        public void Log(LogSeverity logSeverity, string tag, object message)
        {
            Write(logSeverity, tag, message);
        }

        public void Log(LogSeverity logSeverity, string tag, object message, Exception exception)
        {
            Write(logSeverity, tag, message + Environment.NewLine + exception);
        }

        public void LogFormat(LogSeverity logSeverity, string tag, IFormatProvider provider, string format, params object[] args)
        {
            Write(logSeverity, tag, string.Format(provider, format, args));
        }

        public void LogFormat(LogSeverity logSeverity, string tag, string format, params object[] args)
        {
            Write(logSeverity, tag, string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public LogSeverity GetSeverityForTag(string tag)
        {
            ILogWriterRule rule = FindRule(tag);
            // When no rule matches, the result is 0, so no severity is allowed for the tag.
            return rule == null ? 0 : (LogSeverity)(int)rule.Severity;
        }

        private void Write(LogSeverity logSeverity, string tag, object message)
        {
            ILogWriterRule rule = FindRule(tag);
            // The rule's severity is read as LogSeverity bits, and a message whose bit is not
            // among them is dropped; for example, rule bits Warning|Fatal (6) against an Info
            // message (1) give 0.
            if (rule == null || ((LogSeverity)(int)rule.Severity & logSeverity) == 0)
                return;

            DateTime now = _options.UseUtc ? DateTime.UtcNow : DateTime.Now;
            string text = _logFormatter.Format(string.IsNullOrEmpty(rule.Format) ? "{message}" : rule.Format, message, tag, now);

            // Only an exact Fatal goes to LogError and only an exact Warning to LogWarning; Info
            // and any combined flags go to Debug.Log.
            if (logSeverity == LogSeverity.Fatal)
                Debug.LogError(text);
            else if (logSeverity == LogSeverity.Warning)
                Debug.LogWarning(text);
            else
                Debug.Log(text);
        }

        /// <summary>
        /// The rule whose tag is the longest start of the given tag; "" and "*" match every tag.
        /// </summary>
        private ILogWriterRule FindRule(string tag)
        {
            ILogWriterRule found = null;
            if (_options == null || _options.Rules == null)
                return null;

            foreach (ILogWriterRule rule in _options.Rules)
            {
                // A null tag is matched as empty, so only the catch-all rules apply to it. Equal
                // lengths keep the earlier rule; for tag "Network", rules "" and "Net" both match
                // and "Net" wins.
                if ((tag ?? string.Empty).StartsWith(RuleTag(rule), StringComparison.Ordinal) &&
                    (found == null || RuleTag(rule).Length > RuleTag(found).Length))
                    found = rule;
            }

            return found;
        }

        private static string RuleTag(ILogWriterRule rule)
        {
            return rule.Tag == null || rule.Tag == "*" ? string.Empty : rule.Tag;
        }
    }
}

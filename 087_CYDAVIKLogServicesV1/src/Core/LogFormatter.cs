/*
 * Builds a log line by replacing placeholder tokens in a template: first the tag and the date and
 * time parts, then caller-supplied key/value pairs, and last the message. The shorter Format
 * overloads pass a null tag, the local current time or no extra variables to the full overload.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CYDAVIK.LogServices.V1.Interfaces;

namespace CYDAVIK.LogServices.V1.Core
{
    public class LogFormatter : ILogFormatter
    {
        public LogFormatter()
        {
            
        }

        public string Format(string format, object message, string tag, DateTime dateTime, KeyValuePair<string, string>[] variables)
        {
            StringBuilder stringBuilder = new StringBuilder(format);

            // default variables
            RenderTag(stringBuilder, tag);
            RenderDateTimeVariables(stringBuilder, dateTime);

            // additional variables
            if (variables != null)
            {
                foreach (KeyValuePair<string, string> keyValuePair in variables)
                {
                    // Keys are matched as literal text, braces included. They also match text
                    // already inserted for the tag or the date parts.
                    stringBuilder.Replace(keyValuePair.Key, keyValuePair.Value);
                }
            }

            // The message is rendered last, so placeholder-like text inside it, such as "{year}",
            // stays as written instead of being replaced.
            RenderMessage(stringBuilder, message);

            return stringBuilder.ToString();
        }

        public string Format(string format, object message, string tag, DateTime dateTime)
        {
            return Format(format, message, tag, dateTime, null);
        }

        public string Format(string format, object message, string tag)
        {
            return Format(format, message, tag, DateTime.Now, null);
        }

        public string Format(string format, object message)
        {
            return Format(format, message, null, DateTime.Now, null);
        }

        private void RenderMessage(StringBuilder stringBuilder, object message)
        {
            stringBuilder.Replace("{message}", message == null ? string.Empty : message.ToString());
        }

        private void RenderTag(StringBuilder stringBuilder, string tag)
        {
            // When the tag is null, the token is removed rather than left in place.
            stringBuilder.Replace("{tag}", tag);
        }

        private void RenderDateTimeVariables(StringBuilder stringBuilder, DateTime dateTime)
        {
            // Numbers are not zero-padded, so for 9:05:03 the template "{hour}:{minute}:{second}"
            // renders as "9:5:3".
            stringBuilder.Replace("{year}", dateTime.Year.ToString());
            stringBuilder.Replace("{month}", dateTime.Month.ToString());
            stringBuilder.Replace("{day}", dateTime.Day.ToString());
            stringBuilder.Replace("{hour}", dateTime.Hour.ToString());
            stringBuilder.Replace("{minute}", dateTime.Minute.ToString());
            stringBuilder.Replace("{second}", dateTime.Second.ToString());
            stringBuilder.Replace("{millisecond}", dateTime.Millisecond.ToString());
        }
    }
}

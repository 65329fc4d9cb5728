/*
 * Turns a template, a message, and an optional tag, timestamp and extra key/value substitutions
 * into a finished log line.
 */
using System;
using System.Collections.Generic;

namespace CYDAVIK.LogServices.V1.Interfaces
{
    public interface ILogFormatter
    {
        string Format(string format, object message, string tag, DateTime dateTime, KeyValuePair<string, string>[] variables);
        string Format(string format, object message, string tag, DateTime dateTime);
        string Format(string format, object message, string tag);
        string Format(string format, object message);
    }
}

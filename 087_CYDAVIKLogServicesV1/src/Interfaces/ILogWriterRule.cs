/*
 * One writer rule: a tag, a rule severity and a format string.
 */
using System.Runtime.CompilerServices;
using CYDAVIK.LogServices.V1.Core;

namespace CYDAVIK.LogServices.V1.Interfaces
{
    public interface ILogWriterRule
    {
        string Tag { get; }

        LogWriterRuleSeverity Severity { get; }

        string Format { get; }
    }
}

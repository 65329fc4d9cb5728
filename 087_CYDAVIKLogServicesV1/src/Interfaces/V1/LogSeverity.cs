using System;

namespace CYDAVIK.LogServices.Interfaces.V1.Enum
{
    /// <summary>
    /// One bit per level; a writer's allowed severities for a tag are these bits OR-ed together
    /// (LogWriterRuleSeverity sets the bit of its level and of every higher one).
    /// </summary>
    [Flags]
    public enum LogSeverity
    {
        Info = 1,
        Warning = 2,
        Fatal = 4
    }
}

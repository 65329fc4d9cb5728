using System;

namespace CYDAVIK.LogServices.V1.Core
{
    /// <summary>
    /// Each level sets its own bit plus every higher one, so Info (7) includes Warning (6), which
    /// includes Fatal (4).
    /// </summary>
    [Flags]
    public enum LogWriterRuleSeverity : byte
    {
        /// <summary>
        /// Indicates a log writer is set to log information, warnings and fatal messages
        /// </summary>
        Info = 7,


        /// <summary>
        /// Indicates a log writer is set to log warnings and fatal messages
        /// </summary>
        Warning = 6,

        /// <summary>
        /// Indicates a log writer is set to log fatal messages
        /// </summary>
        Fatal = 4

    }
}

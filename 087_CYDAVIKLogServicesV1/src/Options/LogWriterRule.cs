using CYDAVIK.LogServices.V1.Core;
using CYDAVIK.LogServices.V1.Interfaces;

namespace CYDAVIK.LogServices.V1.Options
{
    /// <summary>
    /// Applies to every tag that starts with Tag ("" or "*" for all tags); the longest matching
    /// Tag wins.
    /// </summary>
    public class LogWriterRule : ILogWriterRule
    {
        public string Tag { get; set; }
        public LogWriterRuleSeverity Severity { get; set; }
        public string Format { get; set; }
    }
}

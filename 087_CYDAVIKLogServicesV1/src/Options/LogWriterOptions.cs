using CYDAVIK.LogServices.V1.Interfaces;

namespace CYDAVIK.LogServices.V1.Options
{
    /// <summary>
    /// A writer's options as the log configuration gives them: its tag rules and whether times
    /// are written in UTC.
    /// </summary>
    public class LogWriterOptions : ILogWriterOptions
    {
        public LogWriterRule[] Rules { get; set; }
        public bool UseUtc { get; set; }

        ILogWriterRule[] ILogWriterOptions.Rules
        {
            get { return Rules; }
        }
    }
}

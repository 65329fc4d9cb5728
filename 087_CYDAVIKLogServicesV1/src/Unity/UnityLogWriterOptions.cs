using CYDAVIK.LogServices.V1.Options;

namespace CYDAVIK.LogServices.Unity.V1.Core
{
    /// <summary>
    /// Options of the "UnityLogWriter" entries in the log configuration.
    /// </summary>
    public class UnityLogWriterOptions : LogWriterOptions
    {
    }
}

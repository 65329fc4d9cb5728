#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Defines a log message handler function.
    /// </summary>
    public delegate void LogHandler(string format, params object[] args);
}

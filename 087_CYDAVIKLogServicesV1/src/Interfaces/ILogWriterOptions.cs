/*
 * Holds a writer's list of rules plus a UseUtc switch.
 */
using CYDAVIK.LogServices.V1.Core;

namespace CYDAVIK.LogServices.V1.Interfaces
{
    public interface ILogWriterOptions
    {
        ILogWriterRule[] Rules { get; }
        bool UseUtc { get; }
    }
}

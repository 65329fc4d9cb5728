/*
 * Describes a logging setup: a version string and one entry per writer.
 */
using System;

namespace CYDAVIK.LogServices.V1.Interfaces
{
    public interface ILogConfig
    {
        string Version { get; }
        ILogWriterConfig[] Writers { get; }
    }
}

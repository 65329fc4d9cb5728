/*
 * Pairs a writer type with the options that configure it.
 */
using System;
using CYDAVIK.LogServices.V1.Core;

namespace CYDAVIK.LogServices.V1.Interfaces
{
    public interface ILogWriterConfig
    {
        Type WriterType { get; }
        ILogWriterOptions Options { get; }
    }
}

using System;
using CYDAVIK.LogServices.V1.Interfaces;

namespace CYDAVIK.LogServices.Configuration.Json.V1.Interfaces
{
    /// <summary>
    /// Reads a JSON log configuration; each writer entry names a writer type bound here before.
    /// </summary>
    public interface ILogConfigFactory
    {
        void BindLogWriter(Type writerType, Type optionsType);
        ILogConfig LoadConfig(string json);
    }
}

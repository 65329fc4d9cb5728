using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.LogServices.Configuration.Json.V1.Interfaces;
using CYDAVIK.LogServices.V1.Interfaces;
using Newtonsoft.Json.Linq;

namespace CYDAVIK.LogServices.Configuration.Json.V1.Core
{
    /// <summary>
    /// Configuration form:
    /// { "version": "1", "writers": [ { "type": "UnityLogWriter", "options": { "useUtc": false,
    ///   "rules": [ { "tag": "*", "severity": "Info", "format": "[{tag}] {message}" } ] } } ] }
    /// where "type" is the name (or full name) of a writer type given to BindLogWriter and
    /// "options" is read into the options type bound with it (keys match its properties, any case).
    /// </summary>
    public class LogConfigFactory : ILogConfigFactory
    {
        private readonly Dictionary<string, Type[]> _writerTypes = new Dictionary<string, Type[]>();

        public void BindLogWriter(Type writerType, Type optionsType)
        {
            _writerTypes[writerType.Name] = new[] { writerType, optionsType };
            _writerTypes[writerType.FullName] = _writerTypes[writerType.Name];
        }

        public ILogConfig LoadConfig(string json)
        {
            JObject config = JObject.Parse(json);
            var writers = config.Value<JArray>("writers") ?? new JArray();

            return new LogConfig
            {
                Version = config.Value<string>("version"),
                Writers = writers.Select(w => CreateWriterConfig((JObject)w)).ToArray()
            };
        }

        private ILogWriterConfig CreateWriterConfig(JObject writer)
        {
            string typeName = writer.Value<string>("type");
            if (!_writerTypes.TryGetValue(typeName, out Type[] types))
                throw new ArgumentException("Log writer type is not bound: " + typeName);

            JToken options = writer["options"] ?? new JObject();
            return new LogWriterConfig
            {
                WriterType = types[0],
                Options = (ILogWriterOptions)options.ToObject(types[1])
            };
        }

        private class LogConfig : ILogConfig
        {
            public string Version { get; set; }
            public ILogWriterConfig[] Writers { get; set; }
        }

        private class LogWriterConfig : ILogWriterConfig
        {
            public Type WriterType { get; set; }
            public ILogWriterOptions Options { get; set; }
        }
    }
}

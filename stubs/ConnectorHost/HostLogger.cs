// Stands in for the Connector Framework host's logger (IConnectorLogger): writes each message at or above its
// level, one line each, to a TextWriter (standard error by default).
using System;
using System.IO;
using Tridion.ConnectorFramework.Contracts.Logging;

namespace ConnectorHost
{
    public class HostLogger : IConnectorLogger
    {
        private readonly TextWriter writer;

        public HostLogger(ConnectorLogLevel level = ConnectorLogLevel.Warning, TextWriter writer = null)
        {
            Level = level;
            this.writer = writer ?? Console.Error;
        }

        public ConnectorLogLevel Level { get; }

        public void LogTrace(string message) => Write(ConnectorLogLevel.Trace, message);
        public void LogDebug(string message) => Write(ConnectorLogLevel.Debug, message);
        public void LogInfo(string message) => Write(ConnectorLogLevel.Info, message);
        public void LogWarning(string message) => Write(ConnectorLogLevel.Warning, message);
        public void LogError(string message) => Write(ConnectorLogLevel.Error, message);
        public void LogCritical(string message) => Write(ConnectorLogLevel.Critical, message);

        private void Write(ConnectorLogLevel level, string message)
        {
            if (level >= Level)
            {
                writer.WriteLine("[" + level + "] " + message);
            }
        }
    }
}

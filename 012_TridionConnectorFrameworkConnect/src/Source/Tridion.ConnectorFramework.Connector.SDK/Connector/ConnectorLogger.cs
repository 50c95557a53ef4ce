/*
 * Wraps another connector logger and forwards each message only when its level is enabled. The
 * level is copied once from the wrapped logger.
 */
using Tridion.ConnectorFramework.Contracts.Logging;

namespace Tridion.ConnectorFramework.Connector.SDK.Connector
{
    public class ConnectorLogger : IConnectorLogger
    {
        private readonly IConnectorLogger _connectorLogger;

        public ConnectorLogLevel Level { get; }
        
        public ConnectorLogger(IConnectorLogger connectorLogger)
        {
            _connectorLogger = connectorLogger;
            // Level is read once here, so later changes to the wrapped logger's level are not
            // seen. A null logger throws NullReferenceException at this line.
            Level = connectorLogger.Level;
        }

        public void LogTrace(string message)
        {
            if (IsEnabled(ConnectorLogLevel.Trace))
            {
                _connectorLogger.LogTrace(message);
            }
        }

        public void LogDebug(string message)
        {
            if (IsEnabled(ConnectorLogLevel.Debug))
            {
                _connectorLogger.LogDebug(message);
            }
        }

        public void LogInfo(string message)
        {
            if (IsEnabled(ConnectorLogLevel.Info))
            {
                _connectorLogger.LogInfo(message);
            }
        }

        public void LogWarning(string message)
        {
            if (IsEnabled(ConnectorLogLevel.Warning))
            {
                _connectorLogger.LogWarning(message);
            }
        }

        public void LogError(string message)
        {
            if (IsEnabled(ConnectorLogLevel.Error))
            {
                _connectorLogger.LogError(message);
            }
        }

        public void LogCritical(string message)
        {
            if (IsEnabled(ConnectorLogLevel.Critical))
            {
                _connectorLogger.LogCritical(message);
            }
        }

        /// <summary>
        /// A message passes when the configured Level compares at or below the message's level. The
        /// ranking follows the numeric order of ConnectorLogLevel, so a higher configured level
        /// filters out more calls.
        /// </summary>
        private bool IsEnabled(ConnectorLogLevel logLevel)
        {
            return Level <= logLevel;
        }
    }
}

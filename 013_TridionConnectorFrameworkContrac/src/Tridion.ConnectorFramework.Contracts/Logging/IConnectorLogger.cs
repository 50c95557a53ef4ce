namespace Tridion.ConnectorFramework.Contracts.Logging
{
    /// <summary>
    /// Defines an API to write log messages.
    /// </summary>
    public interface IConnectorLogger
    {
        /// <summary>
        /// The configured logged level.
        /// </summary>
        ConnectorLogLevel Level { get; }

        /// <summary>
        /// Writes a message to the log file with Trace level.
        /// </summary>
        /// <param name="message">The message to log.</param>
        /// <returns>Nothing</returns>
        void LogTrace(string message);
        /// <summary>
        /// Writes a message to the log file with Debug level.
        /// </summary>
        /// <param name="message">The message to log.</param>
        /// <returns>Nothing</returns>
        void LogDebug(string message);
        /// <summary>
        /// Writes a message to the log file with Information level.
        /// </summary>
        /// <param name="message">The message to log.</param>
        /// <returns>Nothing</returns>
        void LogInfo(string message);
        /// <summary>
        /// Writes a message to the log file with Warning level.
        /// </summary>
        /// <param name="message">The message to log.</param>
        /// <returns>Nothing</returns>
        void LogWarning(string message);
        /// <summary>
        /// Writes a message to the log file with Error level.
        /// </summary>
        /// <param name="message">The message to log.</param>
        /// <returns>Nothing</returns>
        void LogError(string message);
        /// <summary>
        /// Writes a message to the log file with Critical level.
        /// </summary>
        /// <param name="message">The message to log.</param>
        /// <returns>Nothing</returns>
        void LogCritical(string message);
    }
}

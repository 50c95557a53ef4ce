namespace Tridion.ConnectorFramework.Contracts.Logging
{
    /// <summary>
    /// Idenfies the severity of log messages.
    /// </summary>
    public enum ConnectorLogLevel
    {
        /// <summary>
        /// Detailed messages.
        /// </summary>
        Trace,
        /// <summary>
        /// Debugging statements.
        /// </summary>
        Debug,
        /// <summary>
        /// Informative messages. Such as a message when a component begins execution.
        /// </summary>
        Information,
        /// <summary>
        /// Warning messages. Abnormal events that do not prevent normal operation.
        /// </summary>
        Warning,
        /// <summary>
        /// A system error that affects functionality.
        /// </summary>
        Error,
        /// <summary>
        /// A SYstem error that impairs the whole system. Use this level when the connector prevents the system from working correctly.
        /// </summary>
        Critical,
        /// <summary>
        /// The same as <see cref="Information"/>.
        /// </summary>
        Info = Information
    }
}

using Tridion.ConnectorFramework.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK
{

    /// <summary>
    /// Represents the context in which a connector request is made.
    /// </summary>
    public class ConnectorContext : IConnectorContext
    {
        /// <summary>
        /// Get or set the correlation id used for diagnostic tracing.
        /// </summary>
        public string CorrelationId { get; set; }

        /// <summary>
        /// Get or set the user.
        /// </summary>
        public IUser User { get; set; }

        /// <inheritdoc />
        public bool InTrustedMode { get; set; }

        /// <inheritdoc />
        public string EnvironmentId { get; set; }

        /// <inheritdoc />
        public string EnvironmentType { get; set; }
    }
}

using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts
{
    /// <summary>
    /// Contains information about the connector and its environment.
    /// </summary>
    public interface IConnectorContext : IValueObject
    {
        /// <summary>
        /// This is client-supplied token that can be associated with a specific action for tracing requests to and from the Connector.
        /// </summary>
        string CorrelationId { get; }

        /// <summary>
        /// Security principal information used by connector services.
        /// </summary>
        IUser User { get; }

        /// <summary>
        /// Indicates whether the connector is running in trusted mode. In this mode authorization is not enforced.
        /// </summary>
        bool InTrustedMode { get; }

        /// <summary>
        /// The CMS tenant/environment. In multi-tenant systems, this together with namespaceId uniquely identifies a system.
        /// </summary>
        string EnvironmentId { get; }

        /// <summary>
        /// The type of the CMS tenant/environment.
        /// </summary>
        string EnvironmentType { get; }
    }
}

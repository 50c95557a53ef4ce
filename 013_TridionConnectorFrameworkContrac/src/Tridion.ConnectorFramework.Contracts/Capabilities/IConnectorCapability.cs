namespace Tridion.ConnectorFramework.Contracts.Capabilities
{
    /// <summary>
    /// Marks a capability that a connector offers to the framework.
    /// </summary>
    public interface IConnectorCapability
    {
    }

    /// <summary>
    /// Marks a capability that changes entities.
    /// </summary>
    public interface IEntityMutationCapability : IConnectorCapability
    {
    }

    /// <summary>
    /// Marks a capability that the framework offers to connectors.
    /// </summary>
    public interface IConnectorManagerCapability
    {
    }
}

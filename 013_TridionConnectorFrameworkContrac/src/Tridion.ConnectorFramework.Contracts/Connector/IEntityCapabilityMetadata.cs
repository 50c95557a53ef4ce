using Tridion.ConnectorFramework.Contracts.Schema;

namespace Tridion.ConnectorFramework.Contracts.Connector
{
    /// <summary>
    /// Describes the capabilities for a specific entity.
    /// </summary>
    public interface IEntityCapabilityMetadata: IConnectorCapabilityMetadata
    {
        /// <summary>
        /// Entity type, such as media, page, or structure group.
        /// </summary>
        string Type { get; }
        /// <summary>
        /// Definition of the fields in the entity.
        /// </summary>
        IEntitySchema EntitySchema { get; }
    }
}

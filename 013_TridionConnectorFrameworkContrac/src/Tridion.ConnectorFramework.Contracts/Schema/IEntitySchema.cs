using System.Collections.Generic;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Schema
{
    /// <summary>
    /// Defines a schema for an entity.
    /// </summary>
    public interface IEntitySchema : ISchema
    {
        /// <summary>
        /// Additional Schemas provided by the Connector for specific uses.
        /// </summary>
        IList<string> ContractQualifiers { get; }
        /// <summary>
        /// Can the entity have children. For example a structural group is true and a media item is false.
        /// </summary>
        bool IsContainer { get; }
    }
}

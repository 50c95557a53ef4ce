using Tridion.ConnectorFramework.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK
{
    /// <summary>
    /// Base class for entities to extend
    /// </summary>
    public class EntityBase : IEntity
    {
        /// <inheritdoc />
        public virtual IEntityIdentity Identity { get; set; }

        /// <inheritdoc />
        public virtual IEntityIdentity ParentIdentity { get; set; }
    }
}

using Tridion.ConnectorFramework.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK
{
    /// <summary>
    /// The entity filter is used to request entities of the specified entity type.
    /// </summary>
    /// <remarks>
    /// An example of a supported entity type is folder. 
    /// </remarks>
    public class EntityFilter : IEntityFilter
    {
        /// <inheritdoc />
        public string EntityType { get; set; }

        /// <inheritdoc />
        public IEntityIdentity Context { get; set; }

        /// <inheritdoc />
        public string SearchText { get; set; }
    }
}

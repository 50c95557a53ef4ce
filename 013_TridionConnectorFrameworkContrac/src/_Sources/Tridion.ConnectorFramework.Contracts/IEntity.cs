using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts
{
    /// <summary>
    /// Represents an item from a content management system.
    /// </summary>
    public interface IEntity : IValueObject
    {
        /// <inheritdoc cref="IEntityIdentity"/>
        IEntityIdentity Identity { get; }

        /// <inheritdoc cref="IEntityIdentity"/>
        IEntityIdentity ParentIdentity { get; }
    }
}

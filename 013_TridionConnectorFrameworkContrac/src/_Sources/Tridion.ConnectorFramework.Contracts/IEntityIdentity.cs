using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts
{
    /// <summary>
    /// Uniquely identifies an entity.
    /// </summary>
    public interface IEntityIdentity : IValueObject
    {
        /// <summary>
        /// Internal identifier of the entity.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Identifier of the content language of the entity.
        /// </summary>
        string LocaleId { get; }

        /// <summary>
        /// Unique identifier of the source system.
        /// </summary>
        string NamespaceId { get; }

        /// <summary>
        /// Entity type (e.g. Media, Folder, Page, Concept, Structural Group)
        /// </summary>
        string Type { get; }

        /// <inheritdoc cref="StructureType"/>
        StructureType StructureType { get; }
    }

    /// <summary>
    /// Used for structural hierarchy.
    /// </summary>
    public enum StructureType
    {
        /// <summary>
        /// Indicates the root of a source.
        /// </summary>
        Root,

        /// <summary>
        /// Indicates an entity that's able to contain other entities. Structural groups and taxonomy concepts are examples of containers.
        /// </summary>
        Container,

        /// <summary>
        /// Indicates an entity that can't contain other entities, like a media item.
        /// </summary>
        Leaf,

        /// <summary>
        /// A folder: the same as <see cref="Container"/>.
        /// </summary>
        Folder = Container,

        /// <summary>
        /// A file: the same as <see cref="Leaf"/>.
        /// </summary>
        File = Leaf,

        /// <summary>
        /// An item: the same as <see cref="Leaf"/>.
        /// </summary>
        Item = Leaf,

        /// <summary>
        /// A bundle of entities.
        /// </summary>
        Bundle
    }
}

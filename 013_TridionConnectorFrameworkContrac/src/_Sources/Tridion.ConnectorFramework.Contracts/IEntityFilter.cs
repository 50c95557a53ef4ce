/*
 * Query criteria for QueryEntities: a context entity identity, search text and an entity type.
 */
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts
{
    public interface IEntityFilter : IValueObject
    {
        IEntityIdentity Context { get; }
        string SearchText { get; }
        string EntityType { get; }
    }
}

/*
 * Contract for validators that check an entity, by default with no mutation.
 */
using Tridion.ConnectorFramework.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK
{
    public interface IEntityValidator
    {
        void ValidateEntity(IEntity entityToValidate, EntityMutationType mutationType = EntityMutationType.NoMutation);
    }
}

/*
 * Tells validators whether an entity is checked as it stands, being created or being updated.
 */
namespace Tridion.ConnectorFramework.Connector.SDK
{
    public enum EntityMutationType
    {
        NoMutation,
        CreateEntity,
        UpdateEntity
    }
}

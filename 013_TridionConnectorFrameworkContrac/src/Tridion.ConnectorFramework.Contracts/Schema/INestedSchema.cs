namespace Tridion.ConnectorFramework.Contracts.Schema
{
    /// <summary>
    /// Describes the structure of a nested value of an entity field.
    /// </summary>
    public interface INestedSchema : ISchema
    {
    }
}

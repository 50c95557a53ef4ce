namespace Tridion.ConnectorFramework.Contracts
{
    /// <summary>
    /// An entity that can contain other entities.
    /// </summary>
    public interface IContainerEntity : IEntity
    {
    }
}

namespace Tridion.ConnectorFramework.Contracts.Data.Entity
{
}

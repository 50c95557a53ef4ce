using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Connector
{
    /// <summary>
    /// The configuration of a connector's namespace.
    /// </summary>
    public interface IConnectorConfiguration : IValueObject
    {
    }
}

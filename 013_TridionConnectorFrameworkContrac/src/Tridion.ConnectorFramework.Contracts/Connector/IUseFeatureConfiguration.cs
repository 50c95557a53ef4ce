using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Connector
{
    /// <summary>
    /// Can be used to enable or disable the use of optional connector features that are exposed as capabilities.
    /// </summary>
    public interface IUseFeatureConfiguration : IValueObject
    {
        /// <summary>
        /// Connector specific.
        /// </summary>
        string UseFeature { get; set; }
    }
}

using System.Collections.Generic;
using System.Threading.Tasks;

namespace Tridion.ConnectorFramework.Contracts.Capabilities
{
    /// <summary>
    /// Defines an API to perform connector specific actions that don't fall under the usual capabilities.
    /// </summary>
    public interface IActionCapability :IConnectorCapability
    {
        /// <summary>
        /// Performs an action associated with the connector.
        /// </summary>
        /// <param name="actionName">Name of the action.</param>
        /// <param name="parameters">Arbitrary arguments to the action</param>
        /// <param name="context">The call context.</param>
        /// <returns>Results of the action.</returns>
        Task<IDictionary<string, string>> PerformAction(string actionName, IDictionary<string, string> parameters,
            IConnectorContext context = null);

        /// <summary>
        /// Performs an action associated with the entity.
        /// </summary>
        /// <param name="actionName">Name of the action.</param>
        /// <param name="entityIdentity">The entity on which to perform the action.</param>
        /// <param name="parameters">Arbitrary arguments to the action</param>
        /// <param name="context">The call context.</param>
        /// <returns>Results of the action.</returns>
        Task<IDictionary<string, string>> PerformAction(string actionName, IEntityIdentity entityIdentity,
            IDictionary<string, string> parameters,
            IConnectorContext context = null);
    }
}

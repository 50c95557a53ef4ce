/*
 * Implements the framework's update-entity capability with a constructor that stores the given
 * logger and an UpdateEntity method that reads none of its arguments, not even the logger, and
 * returns null.
 */
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.ConnectorFramework.Contracts.Logging;
using Tridion.Remoting.Contracts;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Services
{
    public class UpdateFileService : IUpdateEntityCapability
    {
       private readonly IConnectorLogger logger;

        public UpdateFileService(IConnectorLogger logger)
        {
            this.logger = logger;
        }
        public Task<global::Tridion.ConnectorFramework.Contracts.IEntity> UpdateEntity(IEntityIdentity identity, IDynamicValueObject updatedFields, IConnectorContext context = null)
        {
            return null;
        }
    }
}

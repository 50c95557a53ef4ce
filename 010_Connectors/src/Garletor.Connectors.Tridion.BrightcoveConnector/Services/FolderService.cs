/*
 * Returns folder details for the framework. A null identity is logged and rejected; otherwise the
 * shared context is authenticated and its GetFolderInfo result for the identity is returned as the
 * entity.
 */
using Garletor.Connectors.Tridion.BrightcoveConnector.Data;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.ConnectorFramework.Contracts.Logging;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Services
{
    public class FolderService : IGetEntityCapability
    {
        private readonly IContext context;
        private readonly IConnectorLogger connectorLogger;

        public FolderService(IContext context, IConnectorLogger connectorLogger)
        {
            // The logger is checked before the context, so with both null the
            // ArgumentNullException names connectorLogger.
            this.connectorLogger = connectorLogger ?? throw new System.ArgumentNullException(nameof(connectorLogger));
            this.context = context ?? throw new System.ArgumentNullException(nameof(context));
        }

        /// <inheritdoc/>
        public async Task<IEntity> GetEntity(IEntityIdentity identity, IConnectorContext context = null)
        {
            if (identity == null)
            {
                connectorLogger.LogError(GetType().Name + ".GetEntity. Identity id is null");
                throw new System.ArgumentNullException(nameof(identity));
            }

            connectorLogger.LogInfo(GetType().Name + ".GetEntity. parent identity id: " + identity.Id);
            await this.context.EnsureAuthentication(new System.Threading.CancellationToken()).ConfigureAwait(false);
            // The optional IConnectorContext argument is not used; the lookup goes through the
            // context given to the constructor.
            var folder = await this.context.GetFolderInfo(identity).ConfigureAwait(false);
            return folder;
        }
    }
}

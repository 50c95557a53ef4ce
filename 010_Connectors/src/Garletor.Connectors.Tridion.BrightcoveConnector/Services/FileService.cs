/*
 * Looks up a single Brightcove item for the framework. After rejecting a null identity, it
 * authenticates the shared context and returns whatever the context's GetFile yields for that
 * identity.
 */
using Garletor.Connectors.Tridion.BrightcoveConnector.Data;
using System;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.ConnectorFramework.Contracts.Logging;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Services
{
	public class FileService : IGetEntityCapability
	{
		private readonly IContext context;
		private readonly IConnectorLogger logger;

		public FileService(IContext context, IConnectorLogger logger)
		{
			this.context = context ?? throw new ArgumentNullException(nameof(context));
			this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		/// <inheritdoc/>
		public async Task<IEntity> GetEntity(IEntityIdentity identity, IConnectorContext context = null)
		{
			if (identity == null)
			{
				logger.LogError(GetType().Name + ".GetEntity. Identity id is null");
				throw new ArgumentNullException(nameof(identity));
			}

			logger.LogInfo(GetType().Name + ".GetEntity. parent identity id: " + identity.Id);
				// Runs before every lookup. this.context is written out because the
				// IConnectorContext parameter has the same name; that parameter is not used.
				await this.context.EnsureAuthentication(new System.Threading.CancellationToken()).ConfigureAwait(false);
			var file = await this.context.GetFile(identity).ConfigureAwait(false);
			return file;
		}
	}
}

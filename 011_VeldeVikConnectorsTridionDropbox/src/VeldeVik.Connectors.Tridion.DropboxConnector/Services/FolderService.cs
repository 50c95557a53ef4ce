/*
 * Looks up a single Dropbox folder entity by identity, authenticating the shared content provider
 * before asking it for the folder.
 */
namespace Garletor.Connectors.Tridion.DropboxConnector.Services
{
	using System.Threading.Tasks;
	using global::Tridion.ConnectorFramework.Contracts;
	using global::Tridion.ConnectorFramework.Contracts.Capabilities;
	using global::Tridion.ConnectorFramework.Contracts.Exception;
	using global::Tridion.ConnectorFramework.Contracts.Logging;
	using Data;
	using System;
	// 'ConfigureAwait(false)' is necessary to avoid deadlock by returning the task result back to the original sync context. (e.g. GUI)
	// https://blogs.msdn.microsoft.com/benwilli/2017/02/09/an-async-deadlock-example/
	public class FolderService : IGetEntityCapability
	{
		private readonly IContentProvider provider;
		private readonly IConnectorLogger logger;

		public FolderService(IContentProvider provider, IConnectorLogger logger)
		{
			// Both dependencies are required: a null logger or provider fails at construction
			// rather than on the first lookup.
			this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
			this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
		}

		public async Task<IEntity> GetEntity(IEntityIdentity identity, IConnectorContext context = null)
		{
			this.logger.LogDebug(this.GetType().Name + ".GetEntity. Identity: " + identity?.Id);
			// A null identity is rejected before any authentication or remote call is made.
			if (identity == null)
				throw new System.ArgumentNullException(nameof(identity));

			// Same order as the file lookup: authenticate first, then fetch through GetFolder.
			await this.provider.EnsureAuthentication().ConfigureAwait(false);
			return await this.provider.GetFolder(identity).ConfigureAwait(false);
		}
	}
}

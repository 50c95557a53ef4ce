/*
 * Looks up a single Dropbox file entity by identity for the framework's get-entity capability,
 * after making sure the shared content provider is authenticated.
 */
namespace Garletor.Connectors.Tridion.DropboxConnector.Services
{
	using System;
	using System.Threading.Tasks;
	using global::Tridion.ConnectorFramework.Contracts;
	using global::Tridion.ConnectorFramework.Contracts.Capabilities;
	using global::Tridion.ConnectorFramework.Contracts.Exception;
	using global::Tridion.ConnectorFramework.Contracts.Logging;
	using Data;

	// 'ConfigureAwait(false)' is necessary to avoid deadlock by returning the 
	// task result back to the original sync context. (e.g. GUI)
	// https://blogs.msdn.microsoft.com/benwilli/2017/02/09/an-async-deadlock-example/
	public class FileService : IGetEntityCapability
	{
		private readonly IContentProvider provider;
		private readonly IConnectorLogger logger;

		public FileService(IContentProvider provider, IConnectorLogger logger)
		{
			this.provider = provider;
			this.logger = logger;
		}

		public async Task<IEntity> GetEntity(IEntityIdentity identity, IConnectorContext context = null)
		{
			// Logging happens before the null check, so a null identity is still logged, with an
			// empty id, before ArgumentNullException is thrown.
			this.logger.LogDebug(this.GetType().Name + ".GetEntity. Identity: " + identity?.Id);
			if (identity == null)
				throw new ArgumentNullException(nameof(identity));

			// Authentication must finish before the file is fetched; the entity itself comes from
			// the provider.
			await this.provider.EnsureAuthentication().ConfigureAwait(false);
			return await this.provider.GetFile(identity).ConfigureAwait(false);
		}
	}
}

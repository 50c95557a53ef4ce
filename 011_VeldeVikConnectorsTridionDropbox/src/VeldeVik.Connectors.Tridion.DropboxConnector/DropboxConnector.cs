/*
 * Hosts the Dropbox content connector inside the Tridion connector framework. OnInitialize reads
 * and null-checks the configuration. Start builds one ContentProvider from it, hands that same
 * instance to every capability service, and registers those services as capability metadata. Stop
 * clears the metadata and drops all references, so Start depends on OnInitialize having set the
 * configuration first. GetRoot needs no provider: it only builds the root folder entity, whose
 * icon reference is later served by the download service.
 */
namespace Garletor.Connectors.Tridion.DropboxConnector
{
	using System;
	using System.Threading.Tasks;
	using global::Tridion.ConnectorFramework.Connector.SDK;
	using global::Tridion.ConnectorFramework.Contracts;
	using global::Tridion.ConnectorFramework.Contracts.Capabilities;
	using global::Tridion.ConnectorFramework.Contracts.Exception;
	using Configuration;
	using Data;
	using Services;

	public class DropboxConnector : ConnectorBase
	{
		/// <inheritdoc />
		public override string Name => @"DropboxConnector";

		/// <inheritdoc />
		protected override Type ConnectorConfigurationType => typeof( IDropboxConnectorConfiguration );

		/// <summary>
		/// Set by OnInitialize, read by Start to build the shared ContentProvider, and reset to
		/// null by Stop.
		/// </summary>
		private IDropboxConnectorConfiguration config;

		private DownloadBinaryService downloadBinaryService;
		private FileService fileService;
		private FolderService folderService;
		private ListContentService listContentService;
		private ListRootContentService listRootContentService;

		public override Task<IContainerEntity> GetRoot( string localeId = null )
		{
			this.Logger.LogDebug("Entered: GetRoot");
			// Builds a fresh root entity on every call without contacting Dropbox; a null localeId
			// is passed through unchanged.
			return Task.FromResult( (IContainerEntity)new Entities.DropboxRoot(this.NamespaceId, localeId) );
		}

		protected override Task OnInitialize()
		{
			this.Logger.LogDebug("Entered: OnInitialize");
			this.config = this.Configuration as IDropboxConnectorConfiguration;
			// Throws ConfigurationException on the first missing setting, so initialization stops
			// before any service is built.
			this.ValidateConfiguration(this.config);
			return Task.CompletedTask;
		}

		public override Task Start()
		{
			this.Logger.LogDebug("Entered: Start");

			// Create an instance of our data Content Provider and use it from all services
			var contentProvider = new ContentProvider(this.config, this.Logger);

			// Create Capability services needed by Root
			var createThumbnailCapability = this.GetConnectorManagerCapability<global::Tridion.ConnectorFramework.Contracts.Content.Capabilities.ICreateThumbnailCapability>();
			this.downloadBinaryService = new DownloadBinaryService(createThumbnailCapability, contentProvider);
			this.listRootContentService = new ListRootContentService(contentProvider, this.Logger);

			// Define capability metadata on the connector
			this.DefineConnectorWideCapabilityMetadata(new IConnectorCapability[] { this.listRootContentService, this.downloadBinaryService });

			// Create Capability services needed by other BOs
			this.fileService = new FileService(contentProvider, this.Logger);
			this.folderService = new FolderService(contentProvider, this.Logger);
			this.listContentService = new ListContentService(contentProvider, this.Logger);

			// Define capability metadata for the BO types
			this.DefineEntityCapabilityMetadata("DropboxFolder", typeof( Entities.DropboxFolder ), new IConnectorCapability[] { this.folderService, this.listContentService });
			this.DefineEntityCapabilityMetadata("DropboxFile", typeof( Entities.DropboxFile ), new IConnectorCapability[] { this.fileService });

			return Task.CompletedTask;
		}

		public override Task Stop()
		{
			this.Logger.LogDebug("Entered: Stop");
			// Removes the capability metadata registered by Start; the fields below are then
			// released, so a later Start builds fresh services.
			this.ClearCapabilityMetadata();

			this.config = null;

			this.downloadBinaryService = null;
			this.fileService = null;
			this.folderService = null;
			this.listContentService = null;
			this.listRootContentService = null;
			return Task.CompletedTask;
		}

		/// <summary>
		/// Checks the seven required settings in a fixed order and reports only the first missing
		/// one; only null is rejected, so an empty string passes.
		/// </summary>
		private void ValidateConfiguration(IDropboxConnectorConfiguration configuration)
		{
			this.Logger.LogDebug("Validating Configuration");
			if (configuration.AccessToken == null)
				throw new ConfigurationException("AccessToken is missing from the configuration.");
			if (configuration.RefreshToken == null)
				throw new ConfigurationException("RefreshToken is missing from the configuration.");
			if (configuration.ClientId == null)
				throw new ConfigurationException("ClientId is missing from the configuration.");
			if (configuration.ClientSecret == null)
				throw new ConfigurationException("ClientSecret is missing from the configuration.");
			if (configuration.HostUrl == null)
				throw new ConfigurationException("HostUrl is missing from the configuration.");
			if (configuration.BearerTokenUrl == null)
				throw new ConfigurationException("BearerTokenUrl is missing from the configuration.");
			if( configuration.DisconnectUrl == null )
				throw new ConfigurationException( "DisconnectUrl is missing from the configuration." );
		}
	}
}

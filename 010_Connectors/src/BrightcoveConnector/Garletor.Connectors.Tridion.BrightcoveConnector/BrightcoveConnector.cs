/*
 * Validates the Brightcove settings when the framework initializes the connector. On Start it
 * builds one Data.Context from that configuration and the logger and passes it to every service,
 * so all services share its authentication and data access. Start then registers which services
 * answer connector-wide requests and which answer requests for each entity type. Stop clears that
 * registration and drops the service references. Start reads the config field that OnInitialize
 * sets, so initialization has to come first.
 */
using System;
using System.Threading.Tasks;
using Garletor.Connectors.Tridion.BrightcoveConnector.Configuration;
using Garletor.Connectors.Tridion.BrightcoveConnector.Entities;
using Garletor.Connectors.Tridion.BrightcoveConnector.Services;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Content.Capabilities;
using Tridion.ConnectorFramework.Contracts.Exception;
using Tridion.ConnectorFramework.Contracts.Logging;

namespace Garletor.Connectors.Tridion.BrightcoveConnector
{
	/// <inheritdoc />
	public class BrightcoveConnector : ConnectorBase
	{
		/// <summary>
		/// Set by OnInitialize and kept across Stop, so a later Start reuses the same
		/// configuration.
		/// </summary>
		private IBrightcoveConfiguration config;
		private DownloadBinaryService downloadBinaryService;
		private FolderService folderService;
		private ListFolderService listFolderService;
		private ListRootService listRootService;
		private FileService fileService;
		private TemplateService templateService;
		private QueryService queryService;

		public override string Name => "Brightcove Connector";

		protected override Type ConnectorConfigurationType => typeof(IBrightcoveConfiguration);

		/// <inheritdoc />
		public override Task<IContainerEntity> GetRoot(string localeId = null)
		{
			// The root carries the connector's namespace and the requested locale, which may be
			// null.
			return Task.FromResult< IContainerEntity>(new BrightcoveRoot(NamespaceId, localeId));
		}

		/// <inheritdoc />
		protected override Task OnInitialize()
		{
			Logger.LogDebug($"Entered: OnInitilized");
			config = this.Configuration as IBrightcoveConfiguration;
			ValidateConfiguration(config);

			return Task.CompletedTask;
		}

		/// <inheritdoc />
		public override Task Start()
		{
			var context = new Data.Context(config, Logger);
			// May be null; DownloadBinaryService then serves thumbnails at their downloaded size.
			var createThumbnailCapability = GetConnectorManagerCapability<ICreateThumbnailCapability>();
			downloadBinaryService = new DownloadBinaryService(context, Logger, createThumbnailCapability);
			folderService = new FolderService(context, Logger);
			listFolderService = new ListFolderService(context, Logger);
			listRootService = new ListRootService(context, Logger);
			fileService = new FileService(context, Logger);
			templateService = new TemplateService(context, Logger, config);
			queryService = new QueryService(context, Logger);	

			DefineConnectorWideCapabilityMetadata(listRootService, downloadBinaryService, templateService, queryService);
			// Folders get both listing and lookup; players, videos and playlists below get lookup
			// only, all through the same FileService instance.
			DefineEntityCapabilityMetadata(nameof(BrightcoveFolder), typeof(BrightcoveFolder), listFolderService, folderService);
			DefineEntityCapabilityMetadata(nameof(BrightcovePlayer), typeof(BrightcovePlayer), fileService);
			DefineEntityCapabilityMetadata(nameof(BrightcoveVideo), typeof(BrightcoveVideo), fileService);
			DefineEntityCapabilityMetadata(nameof(BrightcovePlaylist), typeof(BrightcovePlaylist), fileService);

			return Task.CompletedTask;
		}

		/// <inheritdoc />
		public override Task Stop()
		{
			// Undoes the capability registrations made in Start.
			ClearCapabilityMetadata();

			downloadBinaryService = null;
			listRootService = null;
			folderService = null;
			listFolderService = null;
			fileService = null;
			templateService = null;
			queryService = null;

			return Task.CompletedTask;
		}

		/// <summary>
		/// Throws ConfigurationException for the first blank required setting, checked in the order
		/// AccountId, ClientId, ClientSecret, GlobalPlayerId; a whitespace-only value counts as
		/// blank.
		/// </summary>
		private void ValidateConfiguration(IBrightcoveConfiguration configuration)
		{
			if (string.IsNullOrWhiteSpace(configuration.AccountId))
			{
				throw new ConfigurationException("AccountId is missing from the configuration.");
			}

			if (string.IsNullOrWhiteSpace(configuration.ClientId))
			{
				throw new ConfigurationException("ClientId is missing from the configuration.");
			}

			if (string.IsNullOrWhiteSpace(configuration.ClientSecret))
			{
				throw new ConfigurationException("ClientSecret is missing from the configuration.");
			}

			if (string.IsNullOrWhiteSpace(configuration.GlobalPlayerId))
			{
				throw new ConfigurationException("GlobalPlayerId is missing from the configuration.");
			}

			// An unset page size of 0 is written back to the configuration as 100; negative values
			// are left as they are.
			if (configuration.PageSize == 0)
			{
				configuration.PageSize = 100;
			}

		}

		

	}
}

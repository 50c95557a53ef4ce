/*
 * Lists the entries under the connector root. It is registered connector-wide in Start, while
 * folder listings go to ListFolderService. The flow matches that service: reject a null parent,
 * authenticate the shared context, fetch everything at once and wrap it.
 */
using Garletor.Connectors.Tridion.BrightcoveConnector.Data;
using System;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.ConnectorFramework.Contracts.Logging;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Services
{
	public class ListRootService : IListEntitiesCapability
	{
		private readonly IContext context;
		private readonly IConnectorLogger logger;
	
		/// <summary>
		/// Initializes a new instance of the <see cref="ListRootService" /> class.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="logger">The Logger.</param>
		/// <exception cref="ArgumentNullException">
		/// context
		/// or
		/// logger
		/// </exception>
		public ListRootService(IContext context, IConnectorLogger logger)
		{
			this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
			this.context = context ?? throw new ArgumentNullException(nameof(context));
		}

		/// <inheritdoc/>
		public async Task<IEntityPaginatedList> ListEntities(IEntityIdentity parentIdentity, IPaginationData paginationData, StructureTypeSelector structureTypeSelector = StructureTypeSelector.Any,
				IConnectorContext context = null)
		{
			if (parentIdentity == null)
			{
				logger.LogError(GetType().Name + ".ListEntities. Parent identity id is null");
				throw new ArgumentNullException(nameof(parentIdentity));
			}

			logger.LogInfo(GetType().Name + ".ListEntities. parent identity id: " + parentIdentity.Id);

			await this.context.EnsureAuthentication(new System.Threading.CancellationToken()).ConfigureAwait(false);
			// GetRootContent receives the parent identity as given; structureTypeSelector and the
			// IConnectorContext argument are not passed on.
			var folderContent = await this.context.GetRootContent(parentIdentity).ConfigureAwait(false);

			// All root entries come back in one page. PageIndex and PageSize only mirror
			// paginationData, defaulting to 0 for null, and TotalCount equals the entry count, so
			// 3 entries report 3 even with PageSize 1.
			return new EntityPaginatedList
			{
				PageIndex = paginationData?.PageIndex ?? 0,
				PageSize = paginationData?.PageSize ?? 0,
				Entities = folderContent,
				TotalCount = folderContent.Count
			};
		}
	}
}

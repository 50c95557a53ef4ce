/*
 * Lists the children of a folder. After a null check it authenticates the shared context, fetches
 * the whole folder content in one call and wraps it in a paginated list.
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
	public class ListFolderService : IListEntitiesCapability
	{
		private readonly IContext context;
		private readonly IConnectorLogger connectorLogger;

		public ListFolderService(IContext context, IConnectorLogger logger)
		{
			this.context = context ?? throw new ArgumentNullException(nameof(context));
			connectorLogger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		/// <inheritdoc/>
		public async Task<IEntityPaginatedList> ListEntities(IEntityIdentity parentIdentity, IPaginationData paginationData, StructureTypeSelector structureTypeSelector = StructureTypeSelector.Any, IConnectorContext context = null)
		{
			if (parentIdentity == null)
			{
				connectorLogger.LogError(GetType().Name + ".ListEntities. Parent identity id is null");
				throw new ArgumentNullException(nameof(parentIdentity));
			}

			connectorLogger.LogInfo(GetType().Name + ".ListEntities. Parent identity id: " + parentIdentity.Id);
			await this.context.EnsureAuthentication(new System.Threading.CancellationToken()).ConfigureAwait(false);
			// structureTypeSelector is not passed on, so any filtering by structure type is left
			// to whatever GetFolderContent returns.
			var folderContent = await this.context.GetFolderContent(parentIdentity).ConfigureAwait(false);

			// No paging is applied here. The page index and size are echoed from paginationData,
			// or 0 when it is null, and TotalCount is the number of items returned; for example,
			// 25 children give TotalCount 25 whatever the page size.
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

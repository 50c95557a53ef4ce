/*
 * Lists the children of a Dropbox folder for the framework, fetching them through the shared
 * content provider after authentication. The whole child list is returned as one result;
 * pagination data is only echoed back, not applied.
 */
namespace Garletor.Connectors.Tridion.DropboxConnector.Services
{
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using global::Tridion.ConnectorFramework.Connector.SDK;
	using global::Tridion.ConnectorFramework.Contracts;
	using global::Tridion.ConnectorFramework.Contracts.Capabilities;
	using global::Tridion.ConnectorFramework.Contracts.Exception;
	using global::Tridion.ConnectorFramework.Contracts.Logging;
	using Data;

	// 'ConfigureAwait(false)' is necessary to avoid deadlock by returning the 
	// task result back to the original sync context. (e.g. GUI)
	// https://blogs.msdn.microsoft.com/benwilli/2017/02/09/an-async-deadlock-example/
	public class ListContentService : IListEntitiesCapability
	{
		private readonly IContentProvider provider;
		private readonly IConnectorLogger logger;

		public ListContentService(IContentProvider provider, IConnectorLogger logger)
		{
			this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
			this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		public async Task<IEntityPaginatedList> ListEntities(IEntityIdentity parentIdentity, IPaginationData paginationData, StructureTypeSelector structureTypeSelector = default(StructureTypeSelector), IConnectorContext context = null)
		{
			if (parentIdentity == null)
				throw new ArgumentNullException(nameof(parentIdentity));

			await this.provider.EnsureAuthentication().ConfigureAwait(false);
			// All children come back in one call; no paging information is passed to the provider.
			List<IEntity> entities = await this.provider.GetContents(parentIdentity).ConfigureAwait(false);

			// PageIndex and PageSize repeat the request, or are 0 when no pagination data is
			// given, and TotalCount is the number of entities returned, so 12 children give
			// TotalCount 12 whatever the page size.
			return new EntityPaginatedList()
			{
				PageIndex = paginationData?.PageIndex ?? 0,
				PageSize = paginationData?.PageSize ?? 0,
				Entities = entities,
				TotalCount = entities.Count
			};
		}
	}
}

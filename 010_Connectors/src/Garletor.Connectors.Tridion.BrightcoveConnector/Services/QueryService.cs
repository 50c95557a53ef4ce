/*
 * Answers framework searches by passing the filter to the shared context's SearchEntities after
 * authenticating, and wraps every match in one paginated list.
 */
using Garletor.Connectors.Tridion.BrightcoveConnector.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.ConnectorFramework.Contracts.Logging;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Services
{
	public class QueryService : IQueryEntitiesCapability
	{
		private readonly IContext context;
		private readonly IConnectorLogger logger;

		public QueryService(IContext context, IConnectorLogger logger)
		{
			this.context = context ?? throw new ArgumentNullException(nameof(context));
			this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		/// <inheritdoc/>
		public async Task<IEntityPaginatedList> QueryEntities(IEntityFilter filter, IPaginationData paginationData, IConnectorContext context = null)
		{
			logger.LogDebug($"Entered: {nameof(QueryService)}.{nameof(QueryEntities)}");
			// A null filter or a null, empty or whitespace search text returns an empty list at
			// once, without authenticating or touching the context; PageIndex and PageSize are
			// then left at their defaults.
			if (string.IsNullOrWhiteSpace(filter?.SearchText))
			{
				logger.LogInfo($"No search text provided. Returning empty list");
				return new EntityPaginatedList
				{
					Entities = new List<IEntity>(),
					TotalCount = 0
				};
			}

			logger.LogInfo(GetType().Name + ".QueryEntities. QueryEntities filter:" + filter.SearchText + " ");
			await this.context.EnsureAuthentication(new System.Threading.CancellationToken()).ConfigureAwait(false);
			var searchResult = await this.context.SearchEntities(filter).ConfigureAwait(false);

			// The results are not sliced: TotalCount is the size of what SearchEntities returned,
			// and the page fields mirror paginationData, or 0 when it is null.
			return new EntityPaginatedList
			{
				PageIndex = paginationData?.PageIndex ?? 0,
				PageSize = paginationData?.PageSize ?? 0,
				Entities = searchResult,
				TotalCount = searchResult.Count
			};
		}
	}
}

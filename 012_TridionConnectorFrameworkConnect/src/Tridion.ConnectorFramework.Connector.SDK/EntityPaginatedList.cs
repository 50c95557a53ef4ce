using System.Collections.Generic;
using Tridion.ConnectorFramework.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK
{
	/// <summary>
	/// A value object pagination result set for <see cref="IEntity"/> collections.
	/// </summary>
	public class EntityPaginatedList : IEntityPaginatedList
	{
		/// <summary>
		/// -1 means not set. StartIndex and PageIndex are each derived from the other until set
		/// explicitly.
		/// </summary>
		int _startIndex = -1;
		int _pageIndex = -1;
		bool? _hasMoreItems;

		///<inheritdoc/>
		public int TotalCount
		{
			get;
			set;
		}

		///<inheritdoc/>
		public int PageSize
		{
			get;
			set;
		}

		///<inheritdoc/>
		public int StartIndex
		{
			get
			{
				if (_startIndex != -1)
				{
					return _startIndex;
				}
				// For example, PageIndex 2 with PageSize 50 gives StartIndex 100.
				return _pageIndex == -1 ? 0 : _pageIndex * PageSize;
			}
			set
			{
				_startIndex = value;
			}
		}

		///<inheritdoc/>
		public int PageIndex
		{
			get
			{
				if (_pageIndex != -1)
				{
					return _pageIndex;
				}
				// Avoids dividing by zero while no page size is set.
				if (PageSize <= 0)
				{
					return 0;
				}
				return _startIndex / PageSize;
			}
			set
			{
				_pageIndex = value;
			}
		}

		///<inheritdoc/>
		public bool HasMoreItems
		{
			get
			{
				if (_hasMoreItems != null)
				{
					return _hasMoreItems.Value;
				}
				// Unless set, more items exist while the page end is below the total, e.g. 100 +
				// 50 < 200 gives true.
				return (StartIndex + PageSize) < TotalCount;
			}
			set
			{
				_hasMoreItems = value;
			}
		}

		/// <summary>
		/// The result set of entities to return in this page.
		/// </summary>
		public IEnumerable<IEntity> Entities { get; set; }
	}

}

using Tridion.ConnectorFramework.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK
{
	/// <summary>
	/// StartIndex and PageIndex default to 0. PageSize defaults to DEFAULT_PAGE_SIZE (100) unless
	/// set.
	/// </summary>
	public class PaginationData : IPaginationData
	{
		///<inheritdoc/>
		public int StartIndex
		{
			get;
			set;
		}

		///<inheritdoc/>
		public int PageIndex
		{
			get;
			set;
		}

		///<inheritdoc/>
		public int PageSize { get; set; } = DEFAULT_PAGE_SIZE;

		/// <summary>
		/// The default page size.
		/// </summary>
		public const int DEFAULT_PAGE_SIZE = 100;
	}
}

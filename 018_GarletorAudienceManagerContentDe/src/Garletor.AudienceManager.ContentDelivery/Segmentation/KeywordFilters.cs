using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace Garletor.AudienceManager.ContentDelivery.Segmentation
{
	/// <summary>
	/// Represents a list of keyword filters.
	/// </summary>
	public class KeywordFilters : List<KeywordFilter>
	{
		/// <summary>
		/// Gets or sets the keywords operator.
		/// </summary>
		public KeywordsOperator KeywordsOperator { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="KeywordFilters"/> class.
		/// </summary>
		public KeywordFilters() : base()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="KeywordFilters"/> class using the provided specific (IE: not derived from base) properties of a List.
		/// </summary>
		/// <param name="filters">A list of keyword filters.</param>
		public KeywordFilters(IEnumerable<KeywordFilter> filters) : base(filters)
		{ }

		/// <summary>
		/// Clones the keyword filter collection.
		/// </summary>
		/// <returns>The cloned collection of keyword filters.</returns>
		public KeywordFilters CloneFilters()
		{
			// Each filter is cloned and list order is kept. KeywordsOperator is set separately
			// because the base List constructor copies only the items.
			return new KeywordFilters(this.Select(filter => filter.CloneFilter()))
			{
				KeywordsOperator = KeywordsOperator
			};
		}
	}
}

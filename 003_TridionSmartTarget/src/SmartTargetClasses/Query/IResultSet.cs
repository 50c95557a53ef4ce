/*
 * Declares a query result: promotions, items, their total count and an emptiness flag.
 */
using System.Collections.Generic;

namespace Tridion.SmartTarget.Query
{
	public interface IResultSet
	{
		bool IsEmpty { get; }

		List<Promotion> Promotions { get; }

		List<Item> Items { get; }

		int ItemsTotalCount { get; }
	}
}

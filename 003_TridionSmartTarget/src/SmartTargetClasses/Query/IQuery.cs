/*
 * Declares a query that runs with parameter, search and trigger strings and returns a result set.
 */
namespace Tridion.SmartTarget.Query
{
	public interface IQuery
	{
		IResultSet Execute(string parameters, string searchQuery, string triggers);

		string timeout { get; set; }
	}
}

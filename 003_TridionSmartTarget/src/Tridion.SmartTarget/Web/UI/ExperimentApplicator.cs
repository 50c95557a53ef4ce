/*
 * Declares SearchType, three search kinds numbered 0 to 2.
 */
namespace Tridion.SmartTarget.Web.UI
{
	public enum SearchType
	{
		Keyword = 0,
		Parameter = 1,
		Referrer = 2
	}
}

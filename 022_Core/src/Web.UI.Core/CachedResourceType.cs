namespace Tridion.Web.UI.Core
{
	/// <summary>
	/// Where a cached resource comes from: the core, an editor or a model configuration. Any = no filtering.
	/// </summary>
	public enum CachedResourceType
	{
		Any,
		Core,
		Editor,
		Model
	}

	/// <summary>
	/// Kind of text resource a filter applies to.
	/// </summary>
	public enum ResourceType
	{
		Script,
		Style
	}
}

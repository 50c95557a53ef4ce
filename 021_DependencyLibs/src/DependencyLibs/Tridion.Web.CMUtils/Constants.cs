namespace Tridion.Web.CMUtils
{
	/// <summary>
	/// Namespaces passed to GetVirtualFolderTypeSchema to find the system schemas for bundles and
	/// search folders.
	/// </summary>
	public class Constants
	{
		/// <summary>
		/// Bundle design schema namespace
		/// </summary>
		public const string BundleSchemaNs = "http://www.sdltridion.com/ContentManager/Bundle";

		/// <summary>
		/// Search Folder design schema namespace
		/// </summary>
		public const string SearchFolderSchemaNs = "http://www.tridion.com/ContentManager/5.1/SearchFolder";
	}
}

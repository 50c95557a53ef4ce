namespace Tridion.Web.UI.Core
{
	/// <summary>
	/// XML namespaces of the Content Manager's item and list XML.
	/// </summary>
	public static class XmlNamespaces
	{
		public const string TCM = "http://www.tridion.com/ContentManager/5.0";
		public const string XLINK = "http://www.w3.org/1999/xlink";
	}
}

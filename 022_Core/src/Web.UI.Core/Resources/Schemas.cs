using System.IO;

namespace Tridion.Web.UI.Core.Resources
{
	/// <summary>
	/// The XML schemas of the Web UI configuration (Schemas/*.xsd, embedded as Tridion.Web.UI.Core.Resources.Schemas.*.xsd),
	/// one per namespace that ConfigurationManager registers.
	/// </summary>
	public static class Schemas
	{
		public static string Configuration { get { return Read("Configuration"); } }
		public static string ConfigurationMerge { get { return Read("ConfigurationMerge"); } }
		public static string ContextMenuExtension { get { return Read("ContextMenuExtension"); } }
		public static string Extensions { get { return Read("Extensions"); } }
		public static string ListExtension { get { return Read("ListExtension"); } }
		public static string TreeExtension { get { return Read("TreeExtension"); } }

		private static string Read(string name)
		{
			using (Stream stream = typeof(Schemas).Assembly.GetManifestResourceStream("Tridion.Web.UI.Core.Resources.Schemas." + name + ".xsd"))
			using (StreamReader reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}
	}
}

using System.Collections.Generic;

namespace Garletor.Connectors.DropboxContentService.Contracts.Models
{
	/// <summary>
	/// Extensions of native Dropbox documents (which are exported, not downloaded) and the extension of their export.
	/// </summary>
	public static class ExtensionMap
	{
		public static readonly Dictionary<string, string> Extensions = new Dictionary<string, string>
		{
			{ ".paper", ".md" },
			{ ".gdoc", ".docx" },
			{ ".gsheet", ".xlsx" },
			{ ".gslides", ".pptx" }
		};
	}
}

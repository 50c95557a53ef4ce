using System;
using Newtonsoft.Json;

namespace Garletor.Connectors.DropboxContentService.Contracts.Models
{
	/// <summary>
	/// A file or folder entry of the Dropbox API v2 (get_metadata, list_folder, upload).
	/// </summary>
	public class Entry
	{
		[JsonProperty(".tag")]
		public string Tag { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("path_display")]
		public string PathDisplay { get; set; }

		[JsonProperty("size")]
		public long? Size { get; set; }

		[JsonProperty("server_modified")]
		public DateTime? ServerModified { get; set; }

		[JsonProperty("export_info")]
		public ExportInfo ExportInfo { get; set; }
	}

	/// <summary>
	/// Export information of a native (non-downloadable) document.
	/// </summary>
	public class ExportInfo
	{
		[JsonProperty("export_as")]
		public string ExportAs { get; set; }
	}
}

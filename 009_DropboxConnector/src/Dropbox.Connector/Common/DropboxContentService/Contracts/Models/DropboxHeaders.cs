using Newtonsoft.Json;

namespace Garletor.Connectors.DropboxContentService.Contracts.Models
{
	/// <summary>
	/// Dropbox-API-Arg (or body) argument naming a path or id.
	/// </summary>
	public class DropboxPathHeader
	{
		[JsonProperty("path")]
		public string Path { get; set; }
	}

	/// <summary>
	/// Argument of list_folder/continue.
	/// </summary>
	public class DropboxCursorHeader
	{
		[JsonProperty("cursor")]
		public string Cursor { get; set; }
	}

	/// <summary>
	/// Dropbox-API-Arg of upload.
	/// </summary>
	public class DropboxUploadHeader
	{
		[JsonProperty("path")]
		public string Path { get; set; }

		[JsonProperty("mode")]
		public string Mode { get; set; }

		[JsonProperty("autorename")]
		public bool Autorename { get; set; }
	}

	/// <summary>
	/// Dropbox-API-Arg of get_thumbnail.
	/// </summary>
	public class DropboxThumbnailHeader
	{
		[JsonProperty("path")]
		public string Path { get; set; }

		[JsonProperty("format")]
		public string Format { get; set; }

		[JsonProperty("size")]
		public string Size { get; set; }

		[JsonProperty("mode")]
		public string Mode { get; set; }
	}
}

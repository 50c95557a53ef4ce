using System.Collections.Generic;
using Newtonsoft.Json;

namespace Garletor.Connectors.DropboxContentService.Contracts.Models
{
	/// <summary>
	/// A page of list_folder (or list_folder/continue) entries.
	/// </summary>
	public class EntityList
	{
		[JsonProperty("entries")]
		public List<Entry> Entries { get; set; } = new List<Entry>();

		[JsonProperty("cursor")]
		public string Cursor { get; set; }

		[JsonProperty("has_more")]
		public bool HasMore { get; set; }
	}
}

using Newtonsoft.Json;

namespace Garletor.Connectors.DropboxContentService.Contracts.Models
{
	/// <summary>
	/// The answer of create_folder_v2.
	/// </summary>
	public class FolderEntity
	{
		[JsonProperty("metadata")]
		public Entry Metadata { get; set; }
	}
}

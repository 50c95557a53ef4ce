/*
 * Plain serializable identity record; JsonProperty maps each property to a lowercase camel-case
 * JSON key such as id, name and parentId.
 */
using Newtonsoft.Json;
using System;

namespace Garletor.Connectors.Tridion.DropboxConnector.Entities
{
	[Serializable]
	public class SystemIdentity
	{
		[JsonProperty( "id" )]
		public string Id { get; set; }

		[JsonProperty( "name" )]
		public string Name { get; set; }

		[JsonProperty( "parentId" )]
		public string ParentId { get; set; }

		[JsonProperty( "context" )]
		public string Context { get; set; }

		[JsonProperty( "status" )]
		public string Status { get; set; }
	}
}

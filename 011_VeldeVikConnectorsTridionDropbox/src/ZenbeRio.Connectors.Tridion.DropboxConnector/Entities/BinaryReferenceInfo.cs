/*
 * Decoded parts of a binary reference, which DownloadBinary switches on and downloads with.
 */
using System;

namespace Garletor.Connectors.Tridion.DropboxConnector.Entities
{
	public class BinaryReferenceInfo
	{
		public String ContentType { get; set; }
		public String EntityType { get; set; }
		public String DisplayPath { get; set; }
	}
}

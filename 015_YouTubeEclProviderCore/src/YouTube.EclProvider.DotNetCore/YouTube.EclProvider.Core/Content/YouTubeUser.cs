/*
 * Models a YouTube channel as a content folder, taking its title and creation time from an
 * optional API XML element and filling in any identity the caller leaves out. The title doubles as
 * creator and last modifier. The folder becomes updatable when its channel id is listed in
 * YouTube.UpdatableChannels.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Connector.SDK.Attribute;
using Tridion.ConnectorFramework.Connector.SDK.Content;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Content;
using Tridion.ConnectorFramework.Contracts.Exception;

namespace YouTubeEclProvider
{
	[Schema("", "YouTube User")]
	public class YouTubeUser : ContentFolderBase
	{
		private readonly XElement _userElement;

		/// <summary>
		/// Needs either an identity or a non-blank id. When identity is null, a folder identity is
		/// built from id and the parent's namespace and locale.
		/// </summary>
		public YouTubeUser(IEntityIdentity parentIdentity, IEntityIdentity identity, string id = null, string title = null, XElement userElement = null)
		{
			if (identity == null && string.IsNullOrWhiteSpace(id))
			{
				throw new ArgumentNullException("Identity or Id should be specified.");
			}

			this.Identity = identity;
			this.ParentIdentity = parentIdentity;

			_userElement = userElement;

			// A supplied title wins over snippet/title; with neither, the title is empty.
			this.Title = title ?? _userElement?.Element("snippet")?.Element("title")?.Value ?? string.Empty;
			this.CreatedBy = this.Title;
			this.LastModifiedBy = this.Title;

			// publishedAt must match yyyy-MM-ddTHH:mm:ssZ exactly, or ParseExact throws; with no
			// element the creation time stays null.
			this.CreatedAt = _userElement == null ? null : (DateTime?)DateTime.ParseExact(_userElement.Element("snippet").Element("publishedAt").Value, "yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);

			this.LastModifiedAt = this.CreatedAt;

			// Built before the identity fallback below, so it uses the caller's identity id, or
			// else the raw id.
			this.ExternalUrl = "https://www.youtube.com/channel/" + (this.Identity?.Id ?? id);

			if (identity == null)
			{
				this.Identity = new EntityIdentity(id, StructureType.Folder)
				{
					NamespaceId = identity?.NamespaceId ?? parentIdentity?.NamespaceId,
					LocaleId = identity?.LocaleId ?? parentIdentity?.LocaleId,
					Type = YouTube.UserType
				};
			}

			if (parentIdentity == null)
			{
				this.ParentIdentity = RootEntity.CreateRootEntityIdentity(identity?.NamespaceId, identity?.LocaleId);
			}

			if (YouTube.UpdatableChannels.Contains(identity?.Id) || YouTube.UpdatableChannels.Contains(id))
			{
				this.CanUpdate = true;
			}
		}
	}
}

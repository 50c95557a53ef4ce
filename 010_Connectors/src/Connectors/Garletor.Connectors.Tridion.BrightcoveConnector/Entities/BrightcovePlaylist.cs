using System;
using System.Collections.Generic;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Connector.SDK.Attribute;
using Tridion.ConnectorFramework.Connector.SDK.Content;
using Tridion.ConnectorFramework.Contracts;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Entities
{
    /// <summary> 
    /// The BrightcovePlaylist class.
    /// </summary>
    [Schema(nameof(BrightcovePlaylist), "Brightcove Playlist")]
    public class BrightcovePlaylist : MultimediaBase
    {
        /// <summary>
        /// The BrightcovePlaylist.
        /// </summary>
        public BrightcovePlaylist()
        {
        }

        /// <summary>
        /// The BrightcovePlaylist constructor.
        /// </summary>
        /// <param name="identity">The provided identity.</param>
        /// <param name="parentIdentity">The provided parent identity.</param>
        public BrightcovePlaylist(IEntityIdentity identity, IEntityIdentity parentIdentity)
        {
            // Identities are stored exactly as passed, with no self-parent check. A null identity
            // or parent is accepted here without error. Fields left unset keep their defaults:
            // UpdatedAt is a non-nullable DateTimeOffset and so reads as DateTimeOffset.MinValue,
            // Favorite reads false, and VideoIds stays null rather than an empty list.
            this.Identity = identity;
            // The parent is taken as given, so the caller decides where the playlist sits in the
            // tree.
            this.ParentIdentity = parentIdentity;
        }

        #region Fields

        /// <summary>
        /// The PlaylistId.
        /// </summary>
        [SchemaField(false, true, "Playlist Id")]
        public virtual string PlaylistId { get; set; }

        /// <summary>
        /// The AccountId.
        /// </summary>
        [SchemaField(false, true, "Account Id")]
        public virtual string AccountId { get; set; }

        /// <summary>
        /// The CreatedAt.
        /// </summary>
        [SchemaField(false, true, "Created at")]
        public override DateTimeOffset? CreatedAt { get; set; }

        /// <summary>
        /// The UpdatedAt.
        /// </summary>
        [SchemaField(false, true, "Updated at")]
        public virtual DateTimeOffset UpdatedAt { get; set; }

        /// <summary>
        /// The Description.
        /// </summary>
        [SchemaField(false, true, "Description")]
        public virtual string Description { get; set; }

        /// <summary>
        /// The Favorite.
        /// </summary>
        [SchemaField(false, true, "Favorite")]
        public virtual bool Favorite { get; set; }

        /// <summary>
        /// The Name.
        /// </summary>
        [SchemaField(false, true, "Name")]
        public virtual string Name { get; set; }

        /// <summary>
        /// The ReferenceId.
        /// </summary>
        [SchemaField(false, true, "Reference id")]
        public virtual string ReferenceId { get; set; }

        /// <summary>
        /// The Type.
        /// </summary>
        [SchemaField(false, true, "Type")]
        public virtual string Type { get; set; }

        /// <summary>
        /// The Video Ids.
        /// </summary>
        [SchemaField(false, true, "Video Ids")]
        public virtual List<string> VideoIds { get; set; }

        /// <summary>
        /// The State.
        /// </summary>
        [SchemaField(false, true, "State")]
        public virtual string State { get; set; }

        #endregion
    }
}

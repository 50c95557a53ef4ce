using System;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Connector.SDK.Attribute;
using Tridion.ConnectorFramework.Connector.SDK.Content;
using Tridion.ConnectorFramework.Contracts;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Entities
{
    /// <summary> 
    /// The Brightcove Player class.
    /// </summary>
    [Schema(nameof(BrightcovePlayer), "Brightcove Player")]
    public class BrightcovePlayer : MultimediaBase
    {
        /// <summary>
        /// The BrightcovePlayer.
        /// </summary>
        public BrightcovePlayer()
        {
        }

        /// <summary>
        /// The BrightcovePlayer constructor.
        /// </summary>
        /// <param name="identity">The provided identity.</param>
        /// <param name="parentIdentity">The provided parent identity.</param>
        public BrightcovePlayer(IEntityIdentity identity, IEntityIdentity parentIdentity)
        {
            // Unlike BrightcoveFolder, no self-parent check is made. Both identities are stored
            // exactly as passed, including null.
            this.Identity = identity;
            // The parent is taken as given, so the caller decides where the player sits in the
            // tree.
            this.ParentIdentity = parentIdentity;
        }

        #region Fields

        /// <summary>
        /// The PlayerId.
        /// </summary>
        [SchemaField(false, true, "Player Id")]
        public virtual string PlayerId { get; set; }

        /// <summary>
        /// The AccountId.
        /// </summary>
        [SchemaField(false, true, "Account Id")]
        public virtual string AccountId { get; set; }

        /// <summary>
        /// The Name.
        /// </summary>
        [SchemaField(false, true, "Name")]
        public virtual string Name { get; set; }

        /// <summary>
        /// The Description.
        /// </summary>
        [SchemaField(false, true, "Description")]
        public virtual string Description { get; set; }

        /// <summary>
        /// The CreatedAt.
        /// </summary>
        [SchemaField(false, true, "Created At")]
        public override DateTimeOffset? CreatedAt { get; set; }

        /// <summary>
        /// The Url.
        /// </summary>
        [SchemaField(false, true, "Url")]
        public virtual string Url { get; set; }

        /// <summary>
        /// The Embed Count.
        /// </summary>
        [SchemaField(false, true, "Embed Count")]
        public virtual string EmbedCount { get; set; }

        #endregion
    }
}

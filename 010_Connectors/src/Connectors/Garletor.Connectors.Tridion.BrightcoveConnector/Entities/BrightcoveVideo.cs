using System;
using System.Collections.Generic;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Connector.SDK.Attribute;
using Tridion.ConnectorFramework.Connector.SDK.Content;
using Tridion.ConnectorFramework.Contracts;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Entities
{
    /// <summary> 
    /// The Brightcove Video class.
    /// </summary>
    [Schema(nameof(BrightcoveVideo), "Brightcove Video")]
    public class BrightcoveVideo : MultimediaBase
    {
        /// <summary>
        /// The BrightcoveVideo.
        /// </summary>
        public BrightcoveVideo()
        {
        }

        /// <summary>
        /// The BrightcoveVideo constructor.
        /// </summary>
        /// <param name="identity">The provided identity.</param>
        /// <param name="parentIdentity">The provided parent identity.</param>
        public BrightcoveVideo(IEntityIdentity identity, IEntityIdentity parentIdentity)
        {
            // Identities are stored exactly as passed, with no self-parent check. A null identity
            // or parent is accepted here without error. Fields left unset keep their defaults:
            // Duration reads 0, Complete and HasDigitalMaster read false, and the list fields
            // CuePoints, Images and Tags stay null rather than empty. CreatedAt is a nullable
            // DateTimeOffset, while UpdatedAt and PublishedAt are plain strings holding whatever
            // text was assigned, so code that reads them cannot rely on a parsed date.
            this.Identity = identity;
            // The parent is taken as given, so the caller decides where the video sits in the
            // tree.
            this.ParentIdentity = parentIdentity;
        }

        #region Fields

        /// <summary>
        /// The VideoId.
        /// </summary>
        [SchemaField(false, true, "Video Id")]
        public virtual string VideoId { get; set; }

        /// <summary>
        /// The AccountId.
        /// </summary>
        [SchemaField(false, true, "Account Id")]
        public virtual string AccountId { get; set; }

        /// <summary>
        /// The ClipSourceId.
        /// </summary>
        [SchemaField(false, true, "Clip Source Video Id")]
        public virtual string ClipSourceId { get; set; }

        /// <summary>
        /// The State.
        /// </summary>
        [SchemaField(false, true, "State")]
        public virtual string State { get; set; }

        /// <summary>
        /// The Complete.
        /// </summary>
        [SchemaField(false, true, "Complete")]
        public virtual bool Complete { get; set; }

        /// <summary>
        /// The CreatedAt.
        /// </summary>
        [SchemaField(false, true, "Created At")]
        public override DateTimeOffset? CreatedAt { get; set; }

        /// <summary>
        /// The CreatedByUser.
        /// </summary>
        [SchemaField(false, true, "Created By")]
        public virtual UserInfo CreatedByUser { get; set; }

        /// <summary>
        /// The CuePoints.
        /// </summary>
        [SchemaField(false, true, "Cue points")]
        public virtual List<string> CuePoints { get; set; }

        /// <summary>
        /// The DeliveryType.
        /// </summary>
        [SchemaField(false, true, "Delivery Type")]
        public virtual string DeliveryType { get; set; }

        /// <summary>
        /// The Description.
        /// </summary>
        [SchemaField(false, true, "Description")]
        public virtual string Description { get; set; }

        /// <summary>
        /// The DigitalMasterId.
        /// </summary>
        [SchemaField(false, true, "Digital Master Id")]
        public virtual string DigitalMasterId { get; set; }

        /// <summary>
        /// The Duration.
        /// </summary>
        [SchemaField(false, true, "Duration")]
        public virtual int Duration { get; set; }

        /// <summary>
        /// The Economics.
        /// </summary>
        [SchemaField(false, true, "Economics")]
        public virtual string Economics { get; set; }

        /// <summary>
        /// The FolderId.
        /// </summary>
        [SchemaField(false, true, "Folder Id")]
        public virtual string FolderId { get; set; }

        /// <summary>
        /// The Geo.
        /// </summary>
        [SchemaField(false, true, "Geo")]
        public virtual string Geo { get; set; }

        /// <summary>
        /// The HasDigitalMaster.
        /// </summary>
        [SchemaField(false, true, "Has Digital Master")]
        public virtual bool HasDigitalMaster { get; set; }

        /// <summary>
        /// The Images.
        /// </summary>
        [SchemaField(false, true, "Images")]
        public virtual List<ImageField> Images { get; set; }

        /// <summary>
        /// The Link.
        /// </summary>
        [SchemaField(false, true, "Link")]
        public virtual Link Link { get; set; }

        /// <summary>
        /// The LongDescription.
        /// </summary>
        [SchemaField(false, true, "Long Description")]
        public virtual string LongDescription { get; set; }

        /// <summary>
        /// The Name.
        /// </summary>
        [SchemaField(false, true, "Name")]
        public virtual string Name { get; set; }

        /// <summary>
        /// The Projection.
        /// </summary>
        [SchemaField(false, true, "Projection")]
        public virtual string Projection { get; set; }

        /// <summary>
        /// The PublishedAt.
        /// </summary>
        [SchemaField(false, true, "Published At")]
        public virtual string PublishedAt { get; set; }

        /// <summary>
        /// The ReferenceId.
        /// </summary>
        [SchemaField(false, true, "Reference Id")]
        public virtual string ReferenceId { get; set; }

        /// <summary>
        /// The Schedule.
        /// </summary>
        [SchemaField(false, true, "Schedule")]
        public virtual string Schedule { get; set; }

        /// <summary>
        /// The Tags.
        /// </summary>
        [SchemaField(false, true, "Tags")]
        public override IList<string> Tags { get; set; }

        /// <summary>
        /// The UpdatedAt.
        /// </summary>
        [SchemaField(false, true, "Updated At")]
        public virtual string UpdatedAt { get; set; }

        /// <summary>
        /// The UpdatedBy.
        /// </summary>
        [SchemaField(false, true, "Updated By")]
        public virtual UserInfo UpdatedBy { get; set; }

        /// <summary>
        /// The PlaybackRightsId.
        /// </summary>
        [SchemaField(false, true, "Playback Rights Id")]
        public virtual string PlaybackRightsId { get; set; }

        #endregion
    }
}

/*
 * Abstract base for connector content items whose properties describe the common schema fields.
 * The schema builder reads each SchemaField attribute for required, readonly and description.
 */
using System;
using System.Collections.Generic;
using Tridion.ConnectorFramework.Connector.SDK.Attribute;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Content;
using Tridion.ConnectorFramework.Contracts.ContentManager;

namespace Tridion.ConnectorFramework.Connector.SDK.Content
{
    /// <summary>
    /// The builder reads this qualifier from each property's declaring type. Fields declared here
    /// therefore get the qualifier "Content" and are marked non-custom.
    /// </summary>
    [SchemaContractQualifier("Content")]
    public abstract class ContentBase : EntityBase, IContent, IContentManagerItem
    {
        /// <summary>
        /// Title and Tags are the only fields flagged writable here; all others are readonly. The
        /// builder can still force Title or Tags readonly when a contract interface declares the
        /// property without a setter.
        /// </summary>
        [SchemaField(false, false, "Title")]
        public virtual string Title { get; set; }

        [SchemaField(false, true, "Created by")]
        public virtual string CreatedBy { get; set; }
        
        [SchemaField(false, true, "Created at")]
        public virtual DateTimeOffset? CreatedAt { get; set; }
        
        [SchemaField(false, true, "Last modified by")]
        public virtual string LastModifiedBy { get; set; }
        
        [SchemaField(false, true, "Last modified at")]
        public virtual DateTimeOffset? LastModifiedAt { get; set; }
        
        [SchemaField(false, true, "View URL")]
        public virtual string ExternalUrl { get; set; }
        
        [SchemaField(false, true, "Upload URL")]
        public virtual string UploadUrl { get; set; }
        
        /// <summary>
        /// Tags becomes a list field of strings, because the builder treats generic enumerable
        /// types as lists of their first type argument.
        /// </summary>
        [SchemaField(false, false, "Tags")]
        public virtual IList<string> Tags { get; set; }
        
        [SchemaField(false, true, "Icon")]
        public virtual IBinaryReference Icon { get; set; }
        
        [SchemaField(false, true, "Thumbnail")]
        public virtual IBinaryReference Thumbnail { get; set; }
        
        [SchemaField(false, true, " Thumbnail E-Tag")]
        public virtual string ThumbnailETag { get; set; }
        
        [SchemaField(false, true, "Can Update")]
        public virtual bool CanUpdate { get; set; }
    }
}

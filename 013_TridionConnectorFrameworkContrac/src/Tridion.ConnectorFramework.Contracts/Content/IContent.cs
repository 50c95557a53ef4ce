using System;
using System.Collections.Generic;

namespace Tridion.ConnectorFramework.Contracts.Content
{
    /// <summary>
    /// Model of a content.
    /// </summary>
    public interface IContent : IEntity
    {
        /// <summary>
        /// Title of the content.
        /// </summary>
        string Title { get; set; }
        /// <summary>
        /// User that created the content.
        /// </summary>
        string CreatedBy { get; }
        /// <summary>
        /// User that last modified the content.
        /// </summary>
        string LastModifiedBy { get; }
        /// <summary>
        /// Creation date for the source. 
        /// </summary>
        DateTimeOffset? CreatedAt { get; }
        /// <summary>
        /// Last modification date for the source.
        /// </summary>
        DateTimeOffset? LastModifiedAt { get; }
        /// <summary>
        /// Available for entities that are stored externally to the CMS. This field should contain the external url for the entity so the user may navigate and manage the entity externally.
        /// </summary>
        string ExternalUrl { get; }
        /// <summary>
        /// Available for entities that can be uploaded to the CMS. This field should contain the base of the url for the entities to be uploaded to. 
        /// </summary>
        string UploadUrl { get; }
        /// <summary>
        /// A list of tags that are associated with the content.
        /// </summary>
        IList<string> Tags { get; set;  }
        
        /// <summary>
        /// True if the content supports the Update capability. Note, Publishing is never supported for Image Variants and never allowed, regardless of this setting.
        /// </summary>
        bool CanUpdate { get; }
    }
}

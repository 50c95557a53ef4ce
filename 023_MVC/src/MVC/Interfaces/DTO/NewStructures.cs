/*
 * Data contracts exchanged with service callers: a comparison between an item and its parent, a
 * wide list filter, and a publication's two root container IDs. Every Filter criterion is nullable
 * or an array, so an unset criterion arrives as null and stays distinct from false or zero. Each
 * type is a struct, so assigning or passing one copies its fields, though arrays inside are still
 * shared by reference.
 */
using System;
using System.Runtime.Serialization;

namespace Tridion.Web.UI.Models.Interfaces.DTO
{
    /// <summary>
    /// The contract namespace is part of the serialized form; changing it stops existing payloads
    /// in that namespace from binding to this type.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Tridion.Web.UI.Models.TCM54.Interfaces")]
    public struct CompareInfo
    {
        [DataMember]
        public string ItemID;

        [DataMember]
        public string ParentItemID;

        [DataMember]
        public string ParentItemPublicationTitle;

        /// <summary>
        /// Version lists are carried as single strings, not arrays, so any splitting is left to the
        /// code reading them.
        /// </summary>
        [DataMember]
        public string ListItemVersions;

        [DataMember]
        public string ListParentVersions;
    }
    
    /// <summary>
    /// A default Filter has every field null, which leaves each criterion unset rather than
    /// switched off.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Tridion.Web.UI.Models.TCM54.Interfaces")]
    public struct Filter
    {
        [DataMember]
        public string[] ItemTypes;

        [DataMember]
        public Int32? SubType;

        [DataMember]
        public Int32[] ComponentTypes;

        [DataMember]
        public Int32? LockFilter;

        [DataMember]
        public Int32? LockResult;

        [DataMember]
        public string LockUser;

        /// <summary>
        /// A nullable Boolean gives three states: null for not given, true and false.
        /// </summary>
        [DataMember]
        public Boolean? Recursive;

        [DataMember]
        public Int32[] SchemaPurpose;

        [DataMember]
        public Boolean? ShowNewItems;

        [DataMember]
        public string[] BasedOnSchema;

        [DataMember]
        public Boolean? HideActiveDirectory;

        [DataMember]
        public Boolean? NoPredefined;

        [DataMember]
        public string[] RelatedTo;

        [DataMember]
        public Boolean? AllowedOnPage;

        [DataMember]
        public Boolean? OnlyLatestVersions;

        [DataMember]
        public string InPublication;

        [DataMember]
        public Boolean? InclLocalCopies;

        [DataMember]
        public Boolean? InclParentItem;

        [DataMember]
        public Boolean? InclExternalLinks;

        [DataMember]
        public String InfoType;

        /// <summary>
        /// StartDate and EndDate are independent nullables, so either can be sent without the
        /// other.
        /// </summary>
        [DataMember]
        public DateTime? StartDate;

        [DataMember]
        public DateTime? EndDate;

        [DataMember]
        public String User;

        [DataMember]
        public String Publication;

        [DataMember]
        public String PublicationTarget;

        [DataMember]
        public Int32? Priority;

        [DataMember]
        public Boolean? Abstract;

        [DataMember]
        public Boolean? Descendant;

        [DataMember]
        public Int32? ResultLimit;

        [DataMember]
        public string[] BasedOnItem;

        [DataMember]
        public Boolean? IncludeActiveProcesses;

        [DataMember]
        public Boolean? IncludeSpecialEntries;

        [DataMember]
        public string[] ItemIds;

        [DataMember]
        public Boolean? UseDynamicVersion;

        [DataMember]
        public string TargetType;

        [DataMember]
        public int? ActivityState;

        [DataMember]
        public Boolean? IncludeAdditionalDateColumns;

        [DataMember]
        public Boolean? IncludeWorkItems;

        [DataMember]
        public Boolean? ForAllUsers;

        [DataMember]
        public string BluePrintItemId;
    }

    /// <summary>
    /// Holds only the IDs of a publication's root folder and root structure group.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Tridion.Web.UI.Models.TCM54.Interfaces")]
    public struct PublicationRootItems
    {
        [DataMember]
        public string RootFolderId;

        [DataMember]
        public string RootStructureGroupId;
    }
}

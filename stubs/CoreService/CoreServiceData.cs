// Stand-in for the data contracts of the Content Manager's Core Service client, Tridion.ContentManager.CoreService.Client
// (part of the Content Manager, a host program): the item, link, user, filter and option types that the Web UI
// code reads and sets. Plain objects; the stand-in client (CoreServiceClient.cs) fills them from its store.
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.ServiceModel.Description;

namespace Tridion.ContentManager.CoreService.Client
{
    public class AllowedActionsData
    {
        public int Allow { get; set; }
        public int Deny { get; set; }
        public int Managed { get; set; }
    }

    public class IdentifiableObjectData
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public AllowedActionsData AllowedActions { get; set; }
    }

    public class Link
    {
        public string IdRef { get; set; }
        public string Title { get; set; }
    }

    public class LinkToPublicationData : Link { }
    public class LinkToFolderData : Link { }
    public class LinkToStructureGroupData : Link { }
    public class LinkToMultimediaTypeData : Link { }
    public class LinkToSchemaData : Link { }
    public class LinkToOrganizationalItemData : Link { }
    public class LinkToProcessDefinitionData : Link { }

    public class FullVersionInfo
    {
        public DateTime? RevisionDate { get; set; }
        public int? Version { get; set; }
    }

    public class LocationInfo
    {
        public LinkToPublicationData ContextRepository { get; set; }
        public LinkToOrganizationalItemData OrganizationalItem { get; set; }
    }

    public class RepositoryLocalObjectData : IdentifiableObjectData
    {
        public FullVersionInfo VersionInfo { get; set; }
        public LocationInfo LocationInfo { get; set; }
    }

    public class PublicationData : IdentifiableObjectData
    {
        public LinkToFolderData RootFolder { get; set; }
        public LinkToStructureGroupData RootStructureGroup { get; set; }
    }

    public class FolderData : RepositoryLocalObjectData { }

    public class CategoryData : RepositoryLocalObjectData { }

    public class BinaryContentData
    {
        public string Filename { get; set; }
        public string MimeType { get; set; }
        public int? FileSize { get; set; }
        public LinkToMultimediaTypeData MultimediaType { get; set; }
    }

    public class ComponentData : RepositoryLocalObjectData
    {
        public string Content { get; set; }
        public BinaryContentData BinaryContent { get; set; }
        public LinkToSchemaData Schema { get; set; }
    }

    public class TemplateBuildingBlockData : RepositoryLocalObjectData
    {
        public string Content { get; set; }
        public BinaryContentData BinaryContent { get; set; }
    }

    public class MultimediaTypeData : IdentifiableObjectData
    {
        public string MimeType { get; set; }
        public List<string> FileExtensions { get; set; }
    }

    public class SchemaData : RepositoryLocalObjectData
    {
        public string NamespaceUri { get; set; }
    }

    public class SchemaFieldsData
    {
        public string NamespaceUri { get; set; }
        public string RootElementName { get; set; }
    }

    public class UserData : IdentifiableObjectData
    {
        public string Description { get; set; }
        public int? Privileges { get; set; }
        public int? LanguageId { get; set; }
        public int? LocaleId { get; set; }
    }

    public class AccessTokenData : UserData
    {
        public DateTime ExpiresAt { get; set; }
    }

    public class PublishInfoData
    {
        public LinkToPublicationData Publication { get; set; }
        public string TargetTypeId { get; set; }
        public DateTime PublishedAt { get; set; }
        public string User { get; set; }
    }

    public class PublishContextData
    {
        public LinkToPublicationData Publication { get; set; }
        public string[] ProcessedItemIds { get; set; }
    }

    [Flags]
    public enum Rights
    {
        None = 0,
        Read = 1,
        Write = 2,
        Delete = 4,
        Localize = 8,
        Modify = 16,
        Publication = 32,
        All = Read | Write | Delete | Localize | Modify | Publication
    }

    public class SecurityDescriptorData
    {
        public Rights Rights { get; set; }
    }

    public class TridionLanguageInfo
    {
        public int LanguageId { get; set; }
        public string NativeName { get; set; }
    }

    public enum ListBaseColumns { Default, Id, IdAndTitle, Extended, None }

    public enum LoadFlags { None = 0, Expanded = 1, IncludeAllowedActions = 2, KeywordXlinks = 4 }

    public enum DynamicVersionResolvingConditions { None = 0, Always = 1 }

    public enum ProcessDefinitionType { Any, CanBundle, CannotBundle }

    public class ReadOptions
    {
        public LoadFlags LoadFlags { get; set; }
        public DynamicVersionResolvingConditions UseDynamicVersion { get; set; }
    }

    public class FilterData
    {
        public ListBaseColumns BaseColumns { get; set; }
        public bool IncludeAllowedActionsColumns { get; set; }
    }

    public class SystemWideListFilterData : FilterData { }

    public class SubjectRelatedListFilterData : FilterData { }

    public class PublicationsFilterData : SystemWideListFilterData { }

    public class PublishedItemsFilterData : SystemWideListFilterData
    {
        public LinkToPublicationData ForPublication { get; set; }
        public int? ResultLimit { get; set; }
    }

    /// <summary>The items of an organizational item (of the publication, of "tcm:0": the items outside any), of these types (null: all).</summary>
    public class OrganizationalItemItemsFilterData : SubjectRelatedListFilterData
    {
        public ItemType[] ItemTypes { get; set; }
    }

    public class VersionsFilterData : SubjectRelatedListFilterData { }

    /// <summary>The activities of a process.</summary>
    public class ActivitiesFilterData : SubjectRelatedListFilterData { }

    public class ContainingBundlesFilterData : SubjectRelatedListFilterData
    {
        public bool IncludeBundleTypeColumns { get; set; }
        public bool IncludeDescriptionColumn { get; set; }
        public bool OnlySpecifiedBluePrintVariant { get; set; }
    }
}

namespace Tridion.ContentManager.CoreService.Client.Security
{
    /// <summary>Client credentials carrying claims (SAML sign-in).</summary>
    public class ClaimsClientCredentials : ClientCredentials
    {
        public IEnumerable<Claim> Claims { get; set; }
        public Uri[] AudienceUris { get; set; }

        /// <summary>
        /// The clone is built with the parameterless constructor and receives only Claims and
        /// AudienceUris, as the same references rather than copies. Credentials set on the base
        /// class, such as UserName, Windows or ClientCertificate, are not carried over. WCF's own
        /// ClientCredentials.CloneCore differs here: it copies all of them through the
        /// ClientCredentials copy constructor.
        /// </summary>
        protected override ClientCredentials CloneCore()
        {
            return new ClaimsClientCredentials { Claims = Claims, AudienceUris = AudienceUris };
        }
    }
}

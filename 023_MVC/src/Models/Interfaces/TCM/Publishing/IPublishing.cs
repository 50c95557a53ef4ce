using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;
using Tridion.Web.UI.Core.Extensibility;

namespace Tridion.Web.UI.Models.Interfaces.TCM
{
    #region Service contract & Data contract

    // ExecutePublishTransaction returns void, so over this endpoint a failure can only surface as
    // a fault, never as a message. This MultipleDelete has no skipOnError and belongs to the
    // "Publishing" contract. It is a separate operation from the one in IWSMultipleOperations,
    // even though both contracts share a namespace. PublishItems and UnpublishItems return string
    // arrays rather than a single status message. GetListPublishItems takes columns as a plain int
    // that the contract does not constrain.
    [ServiceContractAttribute(Namespace = "http://Tridion/Web/UI/Models/TCM", Name = "Publishing")]
    #endregion
    public interface IWSPublishing
    {
        /// <summary>
        ///     Executes publish transaction
        /// </summary>
        /// <param name="id">Id of the publish transaction</param>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        void ExecutePublishTransaction(string id);

        /// <summary>
        ///     Gets list of PublishItems for the specified item
        /// </summary>
        /// <param name="items">ids of items for publish</param>
        /// <param name="publishInstruction">object for specifying publish instructions</param>
        /// <param name="columns">Columns</param>
        /// <returns>XML with the list of publish items</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string GetListPublishItems(string[] items, PublishInstruction publishInstruction, int columns);

        /// <summary>
        ///     Multiple delete publish queue items
        /// </summary>
        /// <param name="items">Items to be deleted. (in json array format)</param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleDelete(string[] items);

        /// <summary>
        ///     Publishes items
        /// </summary>
        /// <param name="ids">Ids of the items to be published</param>
        /// <param name="instruction">Publish settings</param>
        /// <returns>Array of PublishItem objects</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string[] PublishItems(string[] ids, PublishInstruction instruction);

        /// <summary>
        ///     Unpublishes items
        /// </summary>
        /// <param name="ids">Ids of the items to be unpublished</param>
        /// <param name="instruction">Publish instruction</param>
        /// <returns>Array of PublishTransaction objects</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string[] UnpublishItems(string[] ids, PublishInstruction instruction);

        /// <summary>
        ///     Gets list of publish targets in the context of an item
        /// </summary>
        /// <param name="id">Id of the item</param>
        /// <param name="currentRepositoryOnly">Only return publish targets from the current publication</param>
        /// <returns>XML with list of PublishTarget tags</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string GetListPublishTargets(string id, bool currentRepositoryOnly);

        /// <summary>
        ///     Gets the URl of the item on the web site.
        /// </summary>
        /// <param name="id">Id of the item</param>
        /// <param name="targetTypeIdOrPurpose">Target type or business purpose</param>
        /// <returns>URL of the item</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string GetPublishUrl(string id, string targetTypeIdOrPurpose);

        /// <summary>
        ///     Gets list of pages that need to be (un)published when the specified item is (un)published
        /// </summary>
        /// <param name="id">Id of the item being (un)published</param>
        /// <param name="instruction">Resolve instruction</param>
        /// <returns>XML with the list of pages needed to be (un)published</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string GetListContainingPages(string id, ResolveContainingPagesInstruction instruction);
    }

    /// <summary>
    /// Every scalar member is nullable, so a JSON body that omits a member deserializes it as null
    /// rather than false or 0. The defaults documented below describe what null stands for, which
    /// lets the server tell "not sent" apart from an explicit false. The DataMember names are the
    /// camel-case JSON keys clients send. Field names can change freely, but the Name values
    /// cannot. A field added without DataMember is never read from or written to the wire. Because
    /// this is a struct, default(PublishInstruction) has every member null, the same as an empty
    /// JSON object. Priority is a plain int, so the contract places no limit on the values clients
    /// send. A null Targets is documented to mean the targets are determined by BluePrinting.
    /// </summary>
    [DataContract]
    public struct PublishInstruction
    {
        /// <summary>
        ///     Specifies whether Blueprinting should be activated. Default: false
        /// </summary>
        [DataMember(Name = "activateBlueprinting")]
        public bool? ActivateBlueprinting;

        /// <summary>
        ///     Specifies whether a workflow process should be automatically created for publishing the
        ///     Components in this Package if required. Default: false
        /// </summary>
        [DataMember(Name = "activateWorkflow")]
        public bool? ActivateWorkflow;

        /// <summary>
        ///     Specifies the time at which the Components and Pages are to be deployed. Default: null (deploy as
        ///     soon as transaction completes processing)
        /// </summary>
        [DataMember(Name = "deployTime")]
        public DateTime? DeployTime;

        /// <summary>
        ///     Specifies whether the dynamic version of the item should be published if one exists. Default: true
        /// </summary>
        [DataMember(Name = "includeDynamicVersion")]
        public bool? IncludeDynamicVersion;

        /// <summary>
        ///     Specifies whether the specified item is an unpublish action.
        /// </summary>
        [DataMember(Name = "isUnPublish")]
        public bool? IsUnPublish;

        /// <summary>
        ///     Specify whether to ignore render failures. Default: false
        /// </summary>
        [DataMember(Name = "ignoreRenderFailures")]
        public bool? IgnoreRenderFailures;

        /// <summary>
        ///     Specify the maximum number of render failures allowed before PublishEngine will cancel the publishing.
        ///     Default: 0
        /// </summary>
        [DataMember(Name = "maximumRenderFailures")]
        public int? MaximumRenderFailures;

        /// <summary>
        ///     Specifies whether only items that are already published should be included.
        /// </summary>
        [DataMember(Name = "onlyPublishedItems")]
        public bool? OnlyPublishedItems;

        /// <summary>
        ///     Specifies priority of the publishing request. Default: Normal
        /// </summary>
        [DataMember(Name = "priority")]
        public int? Priority;

        /// <summary>
        ///     Specifies whether component links should be resolved.
        /// </summary>
        [DataMember(Name = "resolveComponentLinks")]
        public bool? ResolveComponentLinks;

        /// <summary>
        ///     Specifies whether the referenced Publications and ItemTypes should be resolved to the metadata
        ///     ContentTypes. Default: false
        /// </summary>
        [DataMember(Name = "resolveContentItems")]
        public bool? ResolveContentItems;

        /// <summary>
        ///     Specifies whether the StructureGroupData objects representing the Publication, Categories, Folders and
        ///     StructureGroups of the published Items should be included in the Transaction processing. Default: false
        /// </summary>
        [DataMember(Name = "resolveStructureGroupInfo")]
        public bool? ResolveStructureGroupInfo;

        /// <summary>
        ///     Specifies whether the publish operation should be rolled back should it fail. Default: true
        /// </summary>
        [DataMember(Name = "rollbackOnFailure")]
        public bool? RollbackOnFailure;

        /// <summary>
        ///     Specifies the time at which the Components and Pages should be unpublished Default: null (unpublish as
        ///     soon as transaction completes processing)
        /// </summary>
        [DataMember(Name = "unpublishTime")]
        public DateTime? UnpublishTime;

        /// <summary>
        ///     Specifies the time at which the Components and Pages should be published Default: null (publish as soon
        ///     as transaction completes processing)
        /// </summary>
        [DataMember(Name = "publishTime")]
        public DateTime? PublishTime;

        /// <summary>
        ///     Specifies the list of publish targets to publish the Components and Pages to Default: null (use
        ///     PublishTransactions from BluePrinting to determine the targets)
        /// </summary>
        [DataMember(Name = "targets")]
        public string[] Targets;
    }

    /// <summary>
    /// This struct follows the same pattern as PublishInstruction: nullable members so an omitted
    /// key stays null, and fixed camel-case DataMember names. For the two metadata flags, null is
    /// documented to mean the repository preference is used. For IncludeWorkflow and
    /// ResolvePublishedPagesOnly, null stands for the documented default of true.
    /// </summary>
    [DataContract]
    public struct ResolveContainingPagesInstruction
    {
        /// <summary>
        ///     Include metadata for the requested dependency. If not set, the preference value in the repository will be
        ///     used.
        /// </summary>
        [DataMember(Name = "includeComponentMetadataLinks")]
        public bool? IncludeComponentMetadataLinks;

        /// <summary>
        ///     Specifies whether the dynamic version of the item should be published if one exists. Default: true
        /// </summary>
        [DataMember(Name = "includeDynamicVersion")]
        public bool? IncludeDynamicVersion;

        /// <summary>
        ///     Include page metadata if requesting page dependencies. If not set, the preference value in the repository
        ///     will be used. If set to true, a publish transaction will be activated.
        /// </summary>
        [DataMember(Name = "includePageMetadataLinks")]
        public bool? IncludePageMetadataLinks;

        /// <summary>
        ///     Bypass workflow holds or process assignments so that an item can appear in the Navigation if the item does
        ///     not need approval. Default value = <c>true</c>
        /// </summary>
        [DataMember(Name = "includeWorkflow")]
        public bool? IncludeWorkflow;

        /// <summary>
        ///     Only include Pages that are already published, or have been approved through a workflow process. If set to
        ///     false, we can get pages that are awaiting approval by a workflow process. Default value = <c>true</c>
        /// </summary>
        [DataMember(Name = "resolvePublishedPagesOnly")]
        public bool? ResolvePublishedPagesOnly;
    }
}

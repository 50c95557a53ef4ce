using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.Models.Interfaces.DTO;

namespace Tridion.Web.UI.Models.Interfaces.TCM
{
    #region Service contract

    // The Namespace and Name "Workflow" make up this contract's identity on the wire, so changing
    // either breaks existing clients. Parameters are read from the JSON body by name, so renaming
    // one changes the request format.
    [ServiceContractAttribute(Namespace = "http://Tridion/Web/UI/Models/TCM", Name = "Workflow")]

    #endregion
    public interface IWSWorkflow
    {
        /// <summary>
        ///     Assigns an activity to a user.
        /// </summary>
        /// <param name="id">id of the item</param>
        /// <param name="assignee">Id of the user</param>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        WorkItemData AssignActivity(string id, string assignee);

        /// <summary>
        ///     Deletes a process
        /// </summary>
        /// <param name="id">Id of the process</param>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        WorkItemData DeleteProcess(string id);

        /// <summary>
        ///     Finishes an activity.
        /// </summary>
        /// <param name="id">Id of the activity</param>
        /// <param name="finishMessage">Message</param>
        /// <param name="nextActivityId">Id of the next activity</param>
        /// <param name="dynamicAssigneeId">Id of the assignee</param>
        /// <param name="nextActivityTitle">Title of the next activity</param>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        WorkItemData FinishActivity(string id, string finishMessage, string nextActivityId, string dynamicAssigneeId,
            string nextActivityTitle);

        /// <summary>
        ///     Gets the properties of the specified activity instance.
        /// </summary>
        /// <param name="id">Id of the activity instance</param>
        /// <returns>XDocument with the activity definition</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string GetActivityDefinition(string id);

        /// <summary>
        ///     Gets list of activity instances which relate to the specified item.
        /// </summary>
        /// <param name="processId">Id of the Process</param>
        /// <param name="filter">Filter</param>
        /// <param name="columns">Columns</param>
        /// <returns>XDocument with the list of activities</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string GetListActivities(string processId, Filter filter, int columns);

        /// <summary>
        ///     Gets list of activity instances available at the specified publication.
        /// </summary>
        /// <param name="workItemsIds">Data array containing ids of workitems</param>
        /// <returns>XDocument with the list of activity templates</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        Dictionary<string, string> GetListActivitiesRelations(string[] workItemsIds);

        /// <summary>
        ///     Gets list of activity instances available at the specified publication.
        /// </summary>
        /// <param name="filter">Filter</param>
        /// <param name="columns">Columns</param>
        /// <returns>XDocument with the list of activity templates</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string GetListActivityInstances(Filter filter, int columns);

        /// <summary>
        ///     Gets list of bundles containing the specified item.
        /// </summary>
        /// <param name="itemId">Id of the item.</param>
        /// <param name="onlyWorkflowBundles">If true, gets only workflow bundles; otherwise gets all bundles.</param>
        /// <returns>XDocument with the list of bundles</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string GetListContainingBundles(string itemId, bool onlyWorkflowBundles);

        /// <summary>
        ///     Gets list of activity instances available at the specified publication.
        /// </summary>
        /// <param name="publicationID">Id of the publication</param>
        /// <param name="columns">Columns</param>
        /// <returns>XML with the list of process history objects</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string GetListProcessHistories(string publicationID, int columns);

        /// <summary>
        ///     Gets list of activity instances at the specified process
        /// </summary>
        /// <param name="filterURI">filterURI</param>
        /// <param name="columns">Columns</param>
        /// <returns>XML with the list of process instances</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string GetListProcessInstances(string filterURI, int columns);

        /// <summary>
        ///     Gets list of work items for the current user.
        /// </summary>
        /// <param name="filter">Filter</param>
        /// <param name="columns">Columns</param>
        /// <param name="activityState">Activity State</param>
        /// <returns>XML with the list of work items</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string GetListWorkItems(Filter filter, int columns, int activityState);

        /// <summary>
        ///     Gets list of processes which relate to the specified item.
        /// </summary>
        /// <param name="filter">Filter</param>
        /// <param name="columns">Columns</param>
        /// <returns>XDocument with the list of process instances of the specified item.</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string GetListWorkProcesses(Filter filter, int columns);

        /// <summary>
        ///     Gets a list of work work items which relate to the specified item.
        /// </summary>
        /// <param name="TCMItemID">Id of the item.</param>
        /// <param name="filter">Filter</param>
        /// <param name="columns">Columns</param>
        /// <returns>XDocument with the list of processes which relate to the specified item.</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string GetUserListTCMItemProcesses(string TCMItemID, Filter filter, int columns);

        /// <summary>
        ///     Restarts an activity.
        /// </summary>
        /// <param name="id">Id of the activity</param>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        WorkItemData RestartActivity(string id);

        /// <summary>
        ///     Resumes a previously suspended activity.
        /// </summary>
        /// <param name="id">Id of the activity</param>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        WorkItemData ResumeActivity(string id);

        /// <summary>
        ///     Starts an activity.
        /// </summary>
        /// <param name="id">Id of the activity</param>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        WorkItemData StartActivity(string id);

        /// <summary>
        ///     Starts a workflow process.
        /// </summary>
        /// <param name="repositoryId">Id of the repository</param>
        /// <param name="instruction">Instruction for the workflow process.</param>
        /// <returns>The id of the created workflow process.</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string StartWorkflow(string repositoryId, StartWorkflowInstructionData instruction);

        /// <summary>
        ///     Suspends an activity, optionally specifying reason and resume date.
        /// </summary>
        /// <param name="id">Id of the activity</param>
        /// <param name="reason">Reason</param>
        /// <param name="resumeAt">When to resume</param>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        WorkItemData SuspendActivity(string id, string reason, DateTime? resumeAt);
    }
}

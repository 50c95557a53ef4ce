namespace Tridion.Web.UI.Models.TCM60
{
    /// <summary>
    /// This interface carries no ServiceContract or OperationContract attributes, so WCF does not
    /// expose it on its own. It also lives in Tridion.Web.UI.Models.TCM60, not the Interfaces
    /// namespace. None of its batch methods take skipOnError.
    /// </summary>
    public interface IWS2013MultipleOperations
    {
        /// <summary>
        ///     Forces a finish on multiple process Instance uris
        /// </summary>
        /// <param name="processInstanceIds">Array of process instance ids</param>
        /// <param name="approvalStatusId">Approval status ID to select a finished state (in the editor: Reject or Approve)</param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        string MultipleForceFinishProcess(string[] processInstanceIds, string approvalStatusId);

        /// <summary>
        ///     Reverts, recovers, the source item of multiple process instances
        /// </summary>
        /// <param name="items">Items for recover (in json array format)</param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        string MultipleRevertProcess(string[] items);

        /// <summary>
        ///     Restarts multiple processes
        /// </summary>
        /// <param name="activityInstanceIds">Items to restart (in json array format)</param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        string MultipleRestartActivity(string[] activityInstanceIds);

        /// <summary>
        ///     Assigns multiple activity instances to users.
        /// </summary>
        /// <param name="items">Items to restart (in json array format)</param>
        /// <param name="assigneeId">Id of the Assignee</param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        string MultipleAssignActivity(string[] items, string assigneeId);
    }
}

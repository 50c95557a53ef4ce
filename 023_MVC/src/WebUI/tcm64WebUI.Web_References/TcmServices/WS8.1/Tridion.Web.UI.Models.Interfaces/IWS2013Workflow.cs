using System.Collections.Generic;
using Tridion.Web.UI.Models.Interfaces.DTO;

namespace Tridion.Web.UI.Models.TCM60 {
    /// <summary>
    /// Provides functions for interacting with the Workflows, Processes, Process Instances, Bundles and ProTemplates that together
    /// make up Tridion’s Workflow engine.
    /// </summary>
    public interface IWS2013Workflow {
        /// <summary>
        /// Gets one or multiple bundles that, along with the provided filter, resolve into one bundle.
        /// For example: When you ask for all Components in Publication ’Office’, you will get “ALL” which is one bundle.
        /// The cause is that there is not a specific process configured for each of those Components. 
        /// So your only filter option is via the objecttype of a workflow because you cannot filter on getting “ALL” Components in Publication ‘Office’.
        /// </summary>
        /// <param name="filter">The filter to apply.</param>
        /// <param name="pruneTree">Whether to prune the tree or not. Prune tree should be used together with filter.NotProcessId.</param>
        string GetListResolvedBundleTypes(Filter filter, bool pruneTree);

        /// <summary>
        /// Gets the requested process information, including Process Instances.
        /// </summary>
        /// <param name="filter">The filter to apply.</param>
        /// <param name="columns">The columns to get.</param>
        string GetListProcesses(Filter filter, int columns);

        /// <summary>
        /// Changes the approval status for the selected Process Instance.
        /// </summary>
        /// <param name="processId">The id of the Process Instance to update.</param>
        /// <param name="approvalStatusId">The approval status to set.</param>
        string ForceFinishProcess(string processId, string approvalStatusId);

        /// <summary>
        /// Returns an indication of which of the Items specified in the call parameter have changed since their last publication
        /// </summary>
        /// <param name="itemIds">Array of items to check.</param>
        List<BundleRequirementResult> IsBundleRequired(string[] itemIds);
    }
}

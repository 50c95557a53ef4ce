using System.Collections.Generic;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts.Capabilities;

namespace Tridion.ConnectorFramework.Contracts.Structure
{
    /// <summary>
    /// A capability provided by a CMS to traverse entities along some of their relationships. 
    /// </summary>
    /// <remarks>
    /// <para>The base structure does not include the metadata of the item, improving performance.</para> 
    /// <para>Incoming or obtained relations can be retrieved by specifying the maximum number of
    /// nodes to include in each direction. The maximum number of nodes may be specified in total or separately for each one.
    /// For example maxResultsParents could allow for 10 nodes in a multihierarchy where maxResults might allow for 20 nodes
    /// in total so the split could be 1/19, 2/18, 3/17 ... . whereas if unified and a tree structure, the maximum would be 20/0,
    /// 10/10, 0/20.</para>
    /// </remarks>
    public interface IStructureCapability : IConnectorCapability
    {       
        /// <summary>
        /// Returns the node for one entity, with parents, children and related nodes expanded as
        /// the options ask and capped by MaxNodes.
        /// </summary>
        Task<IStructureNode> GetStructure(IEntityIdentity entityId, IGetStructureOptions options, IConnectorContext context = null);
        /// <summary>
        /// Batch form of GetStructure, where the same options apply to every entity id.
        /// </summary>
        Task<IEnumerable<IStructureNode>> GetStructures(IEnumerable<IEntityIdentity> entityIds, IGetStructureOptions options, IConnectorContext context = null);     
    }
}

using System.Collections.Generic;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Structure
{
    /// <summary>
    ///Represents a node in the structure hierarchy
    /// </summary>
    public interface IStructureNode : IValueObject
    {
        /// <summary>
        /// The entity identifier of the node
        /// </summary>
        IEntityIdentity EntityId { get; }
        /// <summary>
        /// The entity following the traversal of the CMS based on the GetStructureOptions
        /// </summary>
        IEntity Entity { get; }
        /// <summary>
        /// Entity's title
        /// </summary>
        string Title { get; }
        /// <summary>
        /// Parent nodes determined as specified by IncludeStructure inside GetStructureOptions.
        /// </summary>
        IEnumerable<IStructureNode> ParentNodes { get; }
        /// <summary>
        /// Children nodes determined as specified by IncludeStructure inside GetStructureOptions.
        /// </summary>
        IEnumerable<IStructureNode> ChildNodes { get; }
        /// <summary>
        /// Nodes related to the behavior of the CMS (e.g. translated versions)
        /// </summary>
        IEnumerable<IStructureNode> RelatedNodes { get;  }
    }
}

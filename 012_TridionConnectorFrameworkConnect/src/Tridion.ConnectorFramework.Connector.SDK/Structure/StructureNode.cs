using System.Collections.Generic;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Structure;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK.Structure
{
	/// <summary>
	/// A value object that represents a single node that can be used to navigate both parents and children in the hierarchy.
	/// </summary>
	public class StructureNode : IStructureNode
	{
		///<inheritdoc/>
		public IEntityIdentity EntityId { get; }
		///<inheritdoc/>
		public IEntity Entity { get; set; }
		///<inheritdoc/>
		public string Title { get; set; }
		///<inheritdoc/>
		public IEnumerable<IStructureNode> ParentNodes { get; set; }
		///<inheritdoc/>
		public IEnumerable<IStructureNode> ChildNodes { get; set; }
		///<inheritdoc/>
		public IEnumerable<IStructureNode> RelatedNodes { get; set; }

        /// <summary>
        /// The constructor for the value object, sets the mandatory entity properties.
        /// </summary>
        /// <param name="entityId">The entity identity of the structure node.</param>
        public StructureNode(IEntityIdentity entityId)
        {
            // EntityId is fixed here and not null-checked. Entity, Title and the three node
            // collections stay null until set.
            EntityId = entityId;
        }
    }
}

using System.Collections.Generic;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Taxonomy;

namespace Tridion.ConnectorFramework.Connector.SDK.Taxonomy
{
	/// <summary>
	/// A value object representing a concept, which is a single unit of knowledge created within a knowledge domain.
	/// </summary>
	public class Concept : EntityBase, IConcept
	{
		///<inheritdoc/>
		/// <remarks>
		/// The preferred label was set through the constructor.
		/// </remarks>
		public string PreferredLabel
		{ get; }

		///<inheritdoc/>
		public IEnumerable<string> AlternativeLabels
		{
			get;
			set;
		}

		///<inheritdoc/>
		public IEnumerable<string> HiddenLabels
		{
			get;
			set;
		}

		///<inheritdoc/>
		public string Description
		{
			get;
			set;
		}

		///<inheritdoc/>
		public bool IsAbstract
		{
			get;
			set;
		}

        /// <summary>
        /// The constructor for the value object, sets the mandatory entity properties.
        /// </summary>
        /// <param name="id">The identity of the concept.</param>
        /// <param name="preferredLabel">The preferred label (or term) for this concept.</param>
        public Concept(IEntityIdentity id, string preferredLabel)
        {
            // PreferredLabel is get-only, so only this constructor sets it. Neither argument is
            // null-checked. The label lists and Description stay null until set.
            Identity = id;
            PreferredLabel = preferredLabel;
        }
	}
}

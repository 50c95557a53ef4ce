using System.Collections.Generic;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Taxonomy
{
    /// <summary>
    /// Model of a taxonomy concept. 
    /// </summary>
    public interface IConcept : IEntity
    {
        /// <summary>
        /// Preferred label of the concept.
        /// </summary>
        string PreferredLabel { get; }
        
        /// <summary>
        /// Alternative labels of the concept.
        /// </summary>
        IEnumerable<string> AlternativeLabels { get; }

        /// <summary>
        /// Hidden labels of the concept.
        /// </summary>
        IEnumerable<string> HiddenLabels { get; }

        /// <summary>
        /// Description of the concept. Used for clarity, for example to disambiguate two similarly named concepts.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// True if the concept is a descriptor. A descriptor is an abstract concept and is not appropriate to tag content with.
        /// </summary>
        bool IsAbstract { get; }  
    }
}

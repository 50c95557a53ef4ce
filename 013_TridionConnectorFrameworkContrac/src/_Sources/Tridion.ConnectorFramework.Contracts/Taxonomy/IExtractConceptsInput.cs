using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Taxonomy.Capabilities
{
    /// <summary>
    /// Contains values (text or xhtml) to examine for concepts.
    /// </summary>
    public interface IExtractConceptsInput : IValueObject
    {
        /// <summary>
        /// Optional content field name.
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Content of the field to examine for concepts.
        /// </summary>
        string Value { get; set; }
        /// <summary>
        /// True if the content to be examined is xhtml.
        /// </summary>
        bool IsXhtml { get; set; }
    }
}

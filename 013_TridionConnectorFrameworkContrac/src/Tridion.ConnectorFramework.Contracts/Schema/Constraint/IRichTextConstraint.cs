using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Schema.Constraint
{
    /// <summary>
    /// A string field should include XHTML filtering that complies with the W3C XHTML specification, when it is rendered as HTML.
    /// </summary>
    public interface IRichTextConstraint : IFieldConstraint, IValueObject
    {
        /// <summary>
        /// The XSLT filter to use to transform the rich text into XHTML.
        /// </summary>
        string XsltFilter { get; }
    }
}

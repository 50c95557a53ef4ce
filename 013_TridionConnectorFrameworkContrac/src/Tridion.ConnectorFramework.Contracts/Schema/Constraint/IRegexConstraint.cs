using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Schema.Constraint
{
    /// <summary>
    /// A string field must match a regular expression. Is not supported in conjuction with the presentation constraints.
    /// </summary>
    public interface IRegexConstraint : IFieldConstraint, IValueObject
    {
        /// <summary>
        /// A pattern in Java syntax (Not PCRE syntax or Posix syntax).
        /// </summary>
        string Pattern { get; }
    }
}

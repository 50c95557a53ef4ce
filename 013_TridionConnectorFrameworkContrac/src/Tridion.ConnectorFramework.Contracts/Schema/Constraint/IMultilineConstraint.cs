using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Schema.Constraint
{
    /// <summary>
    /// Instructs the UI to use a text area control to allow the user to input long strings.
    /// </summary>
    public interface IMultilineConstraint : IPresentationConstraint, IValueObject
    {
        /// <summary>
        /// Instructs the UI to make the text area control the appropriate size.
        /// </summary>
        int Height { get; }
    }
}

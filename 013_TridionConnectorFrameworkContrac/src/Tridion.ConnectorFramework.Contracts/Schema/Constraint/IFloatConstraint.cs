using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Schema.Constraint
{
    /// <summary>
    /// Describes the format of a float field.
    /// </summary>
    public interface IFloatConstraint : IPresentationConstraint, IValueObject
    {
        /// <summary>
        /// The number of digits in a number, including digits before and after the decimal point, but not a decimal point.
        /// For example, given 3.1416, the totalDigits is 5.
        /// </summary>
        int TotalDigits { get; }

        /// <summary>
        /// The maximum number of digits in a numeric fraction. For example, given 3.1416, the fractionDigits is 4.
        /// </summary>
        int FractionDigits { get; }
    }
}

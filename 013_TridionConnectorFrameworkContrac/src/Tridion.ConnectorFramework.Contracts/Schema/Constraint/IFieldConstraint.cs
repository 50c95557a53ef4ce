namespace Tridion.ConnectorFramework.Contracts.Schema.Constraint
{
    /// <summary>
    /// Restricts what values can be put into a field.
    /// </summary>
    public interface IFieldConstraint
    {
    }

    /// <summary>
    /// Restricts how a field is presented.
    /// </summary>
    public interface IPresentationConstraint : IFieldConstraint
    {
    }

    /// <summary>
    /// Restricts a field to a list of values.
    /// </summary>
    public interface IAllowedValuesConstraint : IFieldConstraint
    {
    }

    /// <summary>
    /// Sets the lowest value of a field.
    /// </summary>
    public interface IMinValueConstraint : IFieldConstraint
    {
    }

    /// <summary>
    /// Sets the highest value of a field.
    /// </summary>
    public interface IMaxValueConstraint : IFieldConstraint
    {
    }
}

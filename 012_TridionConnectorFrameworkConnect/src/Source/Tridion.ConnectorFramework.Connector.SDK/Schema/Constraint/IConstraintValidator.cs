/*
 * Contract for checking a value against one field constraint, which also reports a
 * FieldConstraintType.
 */
using System;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema.Constraint
{
    internal interface IConstraintValidator
    {
        void Validate(object value, IFieldConstraint fieldConstraint);

        Type FieldConstraintType { get; }
    }
}

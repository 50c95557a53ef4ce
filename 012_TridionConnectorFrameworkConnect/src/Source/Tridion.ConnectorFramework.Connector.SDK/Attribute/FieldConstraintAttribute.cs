/*
 * Base for property attributes that the schema builder converts into field constraints through
 * ToFieldConstraint.
 */
using System;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Attribute
{
    public abstract class FieldConstraintAttribute : System.Attribute
    {
        internal abstract IFieldConstraint ToFieldConstraint();
    }
}

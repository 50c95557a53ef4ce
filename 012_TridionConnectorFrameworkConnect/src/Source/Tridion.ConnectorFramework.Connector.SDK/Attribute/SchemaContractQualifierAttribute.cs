/*
 * Tags a class with a qualifier string that the schema builder attaches to each field the class
 * declares.
 */
using System;

namespace Tridion.ConnectorFramework.Connector.SDK.Attribute
{
    public class SchemaContractQualifierAttribute : System.Attribute
    {
        public SchemaContractQualifierAttribute(string value)
        {
            Value = value;
        }
        
        public string Value { get; }
    }
}

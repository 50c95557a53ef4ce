/*
 * Marks a property as a schema field. The schema builder only turns properties carrying it, on
 * themselves or on a base declaration, into fields with these flags.
 */
using System;

namespace Tridion.ConnectorFramework.Connector.SDK.Attribute
{
    public class SchemaFieldAttribute : System.Attribute
    {
        public SchemaFieldAttribute(bool Required = false, bool Readonly = false, string Description = "")
        {
            IsRequired = Required;
            IsReadonly = Readonly;
            this.Description = Description;
        }

        public bool IsRequired { get; }
        public bool IsReadonly { get; }
        public string Description { get; }
    }
}

/*
 * Names and describes the schema built from a class. The schema builder falls back to the class
 * name when Name is blank.
 */
using System;

namespace Tridion.ConnectorFramework.Connector.SDK.Attribute
{
    public class SchemaAttribute : System.Attribute
    {
        public SchemaAttribute(string Name = "", string Description = "")
        {
            this.Name = Name;
            this.Description = Description;
        }

        public string Name { get; }
        public string Description { get; }
    }
}

// Stand-in for the Content Manager object model's Tridion.ContentManager.ContentManagement and .Fields (part of
// the Content Manager, a host program): components with their content and metadata XML, schemas with their
// field definitions and region definition, keywords, and the item fields read from XML through a schema.
// Plain objects holding what the host (the template host example, the tests) sets.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Tridion.ContentManager.CommunicationManagement.Regions;
using Tridion.ContentManager.ContentManagement.Fields;

namespace Tridion.ContentManager.ContentManagement
{
    /// <summary>A Schema: its (content or metadata) field definitions and, for a region schema, its region definition.</summary>
    public class Schema : RepositoryLocalObject
    {
        public Schema(TcmUri id) : base(id)
        {
            Fields = new List<ItemFieldDefinition>();
        }

        public IList<ItemFieldDefinition> Fields { get; private set; }
        public RegionDefinition RegionDefinition { get; set; }
    }

    /// <summary>A Component: content and metadata XML with the schemas that define them.</summary>
    public class Component : RepositoryLocalObject
    {
        public Component(TcmUri id) : base(id)
        {
        }

        public Schema Schema { get; set; }
        public Schema MetadataSchema { get; set; }
        public XmlElement Content { get; set; }
        public XmlElement Metadata { get; set; }
    }

    /// <summary>A Keyword.</summary>
    public class Keyword : RepositoryLocalObject
    {
        public Keyword(TcmUri id) : base(id)
        {
        }
    }
}

namespace Tridion.ContentManager.ContentManagement.Fields
{
    /// <summary>The definition of a field in a schema.</summary>
    public class ItemFieldDefinition
    {
        public ItemFieldDefinition(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>The definition of a field whose values follow an embedded schema.</summary>
    public class EmbeddedSchemaFieldDefinition : ItemFieldDefinition
    {
        public EmbeddedSchemaFieldDefinition(string name, Schema embeddedSchema) : base(name)
        {
            EmbeddedSchema = embeddedSchema;
        }

        public Schema EmbeddedSchema { get; private set; }
    }

    /// <summary>The fields of an item: the schema's field definitions over the item's XML.</summary>
    public class ItemFields
    {
        private readonly List<ItemField> _fields;

        public ItemFields(XmlElement fieldsElement, Schema schema)
        {
            _fields = schema.Fields.Select(definition => ItemField.Create(definition, fieldsElement)).ToList();
        }

        public bool Contains(string fieldName)
        {
            return _fields.Any(field => field.Name == fieldName);
        }

        public ItemField this[string fieldName]
        {
            get { return _fields.FirstOrDefault(field => field.Name == fieldName); }
        }
    }

    /// <summary>A field of an item.</summary>
    public class ItemField
    {
        protected ItemField(ItemFieldDefinition definition)
        {
            Name = definition.Name;
        }

        public string Name { get; private set; }

        internal static ItemField Create(ItemFieldDefinition definition, XmlElement fieldsElement)
        {
            EmbeddedSchemaFieldDefinition embedded = definition as EmbeddedSchemaFieldDefinition;
            if (embedded == null)
            {
                return new ItemField(definition);
            }
            XmlElement value = fieldsElement == null ? null : fieldsElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == definition.Name);
            return new EmbeddedSchemaField(embedded, value == null ? null : new ItemFields(value, embedded.EmbeddedSchema));
        }
    }

    /// <summary>A field holding embedded schema values; Value is the first one.</summary>
    public class EmbeddedSchemaField : ItemField
    {
        internal EmbeddedSchemaField(EmbeddedSchemaFieldDefinition definition, ItemFields value) : base(definition)
        {
            Value = value;
        }

        public ItemFields Value { get; private set; }
    }
}

/*
 * Builds a schema from a class by reflection. The class's SchemaAttribute supplies the schema name
 * and description. Each public property with a SchemaField attribute, on itself or on a base
 * declaration, becomes a field definition. The field carries constraints from
 * FieldConstraintAttribute and a contract qualifier from its declaring type. Nested property types
 * are built recursively into nested schemas. All add calls mutate the one schema instance held by
 * the builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Tridion.ConnectorFramework.Connector.SDK.Attribute;
using Tridion.ConnectorFramework.Connector.SDK.Content;
using Tridion.ConnectorFramework.Connector.SDK.Properties;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Content;
using Tridion.ConnectorFramework.Contracts.Logging;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema.Builder
{
    internal abstract class SchemaBuilder<T> : ISchemaBuilder<T> where T : ISchema
    {
        /// <summary>
        /// Mutated in place by every add call. Build hands out this same object, so adds made after
        /// Build still change it.
        /// </summary>
        protected T _schema;
        private readonly IConnectorLogger _logger;

        protected SchemaBuilder(T schema, IConnectorLogger logger)
        {
            _schema = schema;
            _logger = logger;
        }

        /// <summary>
        /// _schema must be a Schema at runtime; otherwise the as-cast gives null and the call
        /// throws NullReferenceException. Non-nested fields get no nested schema.
        /// </summary>
        public ISchemaBuilder<T> AddFieldDefinition(string name, FieldType type, string description = null,
            bool required = false,
            bool @readonly = false, bool list = false, bool custom = true, string contractQualifier = null,
            IList<IFieldConstraint> fieldConstraints = null)
        {
            var schemaFieldDefinition = new SchemaFieldDefinition(name, type, description, required, @readonly, list,
                null,
                custom, contractQualifier, fieldConstraints);

            (_schema as Schema).AddFieldDefinition(schemaFieldDefinition);
            return this;
        }

        /// <summary>
        /// The type is fixed to Nested, and no contract qualifier is stored for nested fields.
        /// </summary>
        public ISchemaBuilder<T> AddNestedFieldDefinition(string name, INestedSchema nestedSchema,
            string description = null, bool required = false, bool @readonly = false, bool list = false,
            bool custom = true,
            IList<IFieldConstraint> fieldConstraints = null)
        {
            var schemaFieldDefinition = new SchemaFieldDefinition(name, FieldType.Nested, description, required,
                @readonly, list, nestedSchema, custom, null, fieldConstraints);
            (_schema as Schema).AddFieldDefinition(schemaFieldDefinition);
            return this;
        }

        public T Build()
        {
            return _schema;
        }
        
        /// <summary>
        /// Fills in the name and description, then walks every public property in the order
        /// GetProperties returns them. It adds one field per property that has a SchemaField
        /// attribute.
        /// </summary>
        protected virtual void ExtractInfoFromClass(Type clazz)
        {
            // The assembly holding IContent is used to recognise properties declared by contract
            // interfaces.
            var assemblyContract = typeof(IContent).Assembly;

            // Inherit is false, so a SchemaAttribute on a base class does not name a derived
            // class's schema.
            var schemaAttributeList = clazz.GetCustomAttributes(typeof(SchemaAttribute), false);
            var schemaImpl = _schema as Schema;
            if (schemaAttributeList.Length == 1)
            {
                var schemaAttribute = schemaAttributeList[0] as SchemaAttribute;
                var classSchemaName = schemaAttribute.Name;
                
                // A blank name falls back to the class name. For example, [Schema(Description =
                // "x")] on class Photo gives Name "Photo" and Description "x".
                if (string.IsNullOrWhiteSpace(classSchemaName))
                {
                    classSchemaName = clazz.Name;
                }

                schemaImpl.Name = classSchemaName;
                schemaImpl.Description = schemaAttribute.Description;
            }
            else
            {
                // Without the attribute the description is left unchanged.
                schemaImpl.Name = clazz.Name;
            }

            foreach (var propertyName in clazz.GetProperties().Select(p => p.Name))
            {
                // Looking the property up by name again means a name declared twice in the
                // hierarchy, for instance hidden with new, makes GetProperty throw
                // AmbiguousMatchException.
                var currentPropertyInfo = clazz.GetProperty(propertyName);
                var fieldConstraints = new List<IFieldConstraint>();

                // Constraints are read from this property only, before any switch to a base
                // declaration. A base declaration's constraints are therefore not carried when an
                // override omits them. A null result from ToFieldConstraint is added to the list
                // as is.
                foreach (var o in currentPropertyInfo.GetCustomAttributes(typeof(FieldConstraintAttribute), false))
                {
                    fieldConstraints.Add((o as FieldConstraintAttribute).ToFieldConstraint());
                }
                
                var fieldSchemaAttributes =
                    currentPropertyInfo.GetCustomAttributes(typeof(SchemaFieldAttribute), false);
                var hasAttribute = fieldSchemaAttributes.Length == 1;

                // An override of a virtual property that repeats no SchemaField attribute is
                // matched to the nearest base declaration that has one. The base declaration then
                // supplies the description, flags and qualifier.
                if (!hasAttribute)
                {
                    //check if it is from superclass and try to get it from there
                    var superProperty = GetSchemaPropertyFromSuperClass(currentPropertyInfo);
                    if (superProperty != null)
                    {
                        currentPropertyInfo = superProperty;
                        fieldSchemaAttributes =
                            currentPropertyInfo.GetCustomAttributes(typeof(SchemaFieldAttribute), false);
                        hasAttribute = true;
                    }
                }

                if (hasAttribute)
                {
                    var schemaFieldAttribute = fieldSchemaAttributes[0] as SchemaFieldAttribute;
                    var readonlyAccessor = schemaFieldAttribute.IsReadonly;

                    // check if the field is readonly and if the corresponding interfaces define the fields as readonly as well
                    // When building a schema from a content or content folder the property defined the readonly value
                    // If the interface defines the field as readonly but the property implements a set then the property schema should be made writeable
                    var propertyCanBeReadonly =
                        ((TypeInfo)currentPropertyInfo.DeclaringType).ImplementedInterfaces.SelectMany(p => ((TypeInfo)p).DeclaredProperties)
                            .Any(p => p.Name == propertyName && p.Module.Assembly == assemblyContract);
                    // Both checks look only at interfaces implemented by the declaring type, and
                    // only at properties declared in the contract assembly.
                    var propertyCanBeSetter = ((TypeInfo)currentPropertyInfo.DeclaringType).ImplementedInterfaces
                        .SelectMany(p => ((TypeInfo)p).DeclaredProperties).Any(p =>
                            p.Name == propertyName && p.Module.Assembly == assemblyContract && p.CanWrite);
                    // The flag is only ever raised, never cleared. Example: a property marked
                    // writable whose contract interface declares it without a setter becomes
                    // readonly. A property marked readonly stays readonly either way.
                    if (propertyCanBeReadonly && !propertyCanBeSetter)
                    {
                        _logger?.LogInfo(string.Format(Resources.FieldWillBeMadeReadonly, propertyName));
                        readonlyAccessor = true;
                    }

                    // A generic type that is enumerable counts as a list, and its first type
                    // argument becomes the field type. IList<string> gives a string list. String
                    // and arrays are not generic, so they are treated as single values of their
                    // own type.
                    var propertyType = currentPropertyInfo.PropertyType;
                    //Check if is an List<> - IEnumerable<> or ICollection<>
                    var listOf = currentPropertyInfo.PropertyType.IsGenericType &&
                                 typeof(System.Collections.IEnumerable).IsAssignableFrom(propertyType);
                    FieldType fieldType;
                    if (listOf)
                    {
                        propertyType = propertyType.GetGenericArguments().FirstOrDefault();
                        fieldType = FieldUtils.GetFieldType(propertyType);
                    }
                    else
                    {
                        fieldType = FieldUtils.GetFieldType(propertyType);
                    }
                    
                    var contractQualifier = GetContractQualifier(currentPropertyInfo);
                    // Nested fields always pass custom as true. The nested schema is built from
                    // the element type when the property is a list.
                    if (fieldType == FieldType.Nested)
                    {
                        AddNestedFieldDefinition(currentPropertyInfo.Name,
                            Builder.NewNestedSchema(propertyType, _logger).Build(), schemaFieldAttribute.Description,
                            schemaFieldAttribute.IsRequired, readonlyAccessor, listOf, true, fieldConstraints);
                    }
                    else
                    {
                        // custom is true only when no qualifier was found. Title, declared in
                        // ContentBase, becomes a non-custom field qualified "Content". A property
                        // declared in a class without a qualifier stays custom.
                        AddFieldDefinition(currentPropertyInfo.Name, fieldType, schemaFieldAttribute.Description,
                            schemaFieldAttribute.IsRequired,
                            readonlyAccessor, listOf, contractQualifier == null, contractQualifier, fieldConstraints);
                    }
                }
            }
        }

        /// <summary>
        /// Walks base types from the declaring type's base up to, but excluding, object. It returns
        /// the first public property of the same name that carries exactly one SchemaField
        /// attribute, or null when none does.
        /// </summary>
        private PropertyInfo GetSchemaPropertyFromSuperClass(PropertyInfo property)
        {
            for (var type = property.DeclaringType.BaseType; type != null && type != typeof(object); type = type.BaseType)
            {
                var propertyInfo = type.GetProperty(property.Name);
                if (propertyInfo != null && propertyInfo != property)
                {
                    var schemaFieldAttributes =
                        propertyInfo.GetCustomAttributes(typeof(SchemaFieldAttribute), false);
                    if (schemaFieldAttributes.Length == 1)
                    {
                        return propertyInfo;
                    }
                }
            }
            
            return null;
        }

        /// <summary>
        /// The qualifier is read from the declaring type with inherit false. A qualifier on a base
        /// class therefore does not reach properties declared in a derived class, which yields null
        /// for them.
        /// </summary>
        private string GetContractQualifier(PropertyInfo property)
        {
            var contractAttributes =
                property.DeclaringType.GetCustomAttributes(typeof(SchemaContractQualifierAttribute), false);
            if (contractAttributes.Length > 0)
            {
                return (contractAttributes[0] as SchemaContractQualifierAttribute).Value;
            }

            return null;
        }
    }
}

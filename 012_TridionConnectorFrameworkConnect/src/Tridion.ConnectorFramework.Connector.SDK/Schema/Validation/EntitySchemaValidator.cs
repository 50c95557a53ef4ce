/*
 * Walks an entity's fields along one path. Validate lists the field names, and ValidateField looks
 * up each definition and checks list shape and type. For nested fields, ValidateField recurses
 * into Validate with the nested schema. Dynamic value objects are held to their schema for every
 * field name they report; other objects are checked only on names the schema defines.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tridion.ConnectorFramework.Connector.SDK.Properties;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Exception;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema.Validation
{
    /// <summary>
    /// 
    /// A schema validator implementation validating an entity against its schema
    /// This implementation is used by the validator pipeline
    /// 
    /// It will perform the following validations:
    /// 
    ///  - Check if all field values are defined in the schema
    ///  - Check wether the values match the type
    ///  - Check wether the type is a list or not
    /// 
    /// </summary>
    internal class EntitySchemaValidator : IEntityValidator
    {
        private IEntitySchema _schema;

        internal EntitySchemaValidator(IEntitySchema schema)
        {
            _schema = schema;
        }

        public void ValidateEntity(IEntity entityToValidate, EntityMutationType mutationType)
        {
            Validate(entityToValidate, _schema);
        }

        protected void Validate(IValueObject valueObjectToValidate, ISchema schema)
        {
            // Non-dynamic objects are wrapped so that names and values are read through the same
            // GetFieldNames and GetField calls as dynamic ones.
            var dynamicValueObject = (valueObjectToValidate is IDynamicValueObject) ? valueObjectToValidate as IDynamicValueObject : new DynamicValueObjectWrapper(valueObjectToValidate);

            foreach (var fieldName in dynamicValueObject.GetFieldNames())
            {
                // For a dynamic object, a name missing from the schema is not skipped here, so it
                // fails in ValidateField with FieldNotDefinedInSchema.
                if (!(valueObjectToValidate is IDynamicValueObject) && !schema.Fields.Any(f => f.Name.Equals(fieldName)))
                {
                    continue; // a property without [SchemaField] is not a schema field
                }
                var fieldValue = dynamicValueObject.GetField(fieldName);
                ValidateField(fieldName, fieldValue, schema);
            }
        }

        protected void ValidateField(string fieldName, object fieldValue, ISchema schema)
        {
            // Names are matched with case-sensitive ordinal Equals, and the first definition with
            // that name is used.
            ISchemaFieldDefinition fieldDefinition = schema.Fields.FirstOrDefault(f => f.Name.Equals(fieldName));
            if (fieldDefinition == null)
            {
                throw new ValidationException(string.Format(Resources.FieldNotDefinedInSchema, fieldName, schema.Name));
            }
            ValidateField(fieldDefinition, fieldValue);
        }

        protected void ValidateField(ISchemaFieldDefinition field, object value)
        {
            // Null values are accepted for every field, whether it is a list or not.
            if (value == null)
            {
                return;
            }

            var valueType = value.GetType();

            // Only generic enumerables such as List<int> take the per-element path. A string or an
            // array is IEnumerable but not generic, so it falls through to the single-value
            // checks.
            if (valueType.IsGenericType)
            {
                var listValue = value as IEnumerable;

                if (listValue != null)
                {
                    if (!field.List)
                    {
                        throw new ValidationException(string.Format(Resources.FieldIsNotAList, field.Name));
                    }

                    // Each element is type-checked and, for nested fields, validated recursively,
                    // so a list of value objects on a nested list field checks every object
                    // against the nested schema.
                    foreach (var elementValue in listValue)
                    {
                        ValidateValueType(field, elementValue.GetType());
                        ValidateConcreteValue(field, elementValue);
                    }
                    return;
                }
            }

            // A list field given a non-enumerable value such as an int is rejected here;
            // non-generic enumerables like strings or arrays get past this check and are judged by
            // the type check below.
            if (field.List && !typeof(IEnumerable).IsAssignableFrom(valueType) && !valueType.IsGenericType)
            {
                throw new ValidationException(string.Format(Resources.FieldIsExpectingAListNotType, field.Name, valueType.FullName));
            }

            ValidateValueType(field, valueType);
            ValidateConcreteValue(field, value);
        }

        /// <summary>
        /// Only nested fields have further checks; every other field type ends after the type
        /// comparison.
        /// </summary>
        protected void ValidateConcreteValue(ISchemaFieldDefinition field, object value)
        {
            // Handle nested types
            if (field.Type == FieldType.NESTED)
            {
                ValidateNestedType(field, value);
            }
        }

        protected void ValidateNestedType(ISchemaFieldDefinition field, object nestedType)
        {
            var valueObjectToValidate = nestedType as IValueObject;
            if (valueObjectToValidate != null)
            {
                // Recursion reuses Validate, so nested objects follow the same dynamic and
                // non-dynamic rules at any depth.
                this.Validate(valueObjectToValidate, field.NestedSchema);
            }
            else
            {
                throw new ValidationException(Resources.NestedTypesThatAreNotValueObjectNotSupported);
            }
        }

        protected void ValidateValueType(ISchemaFieldDefinition field, System.Type valueType)
        {
            // FieldUtils.GetFieldType maps the CLR type to a FieldType; the error message names
            // both the type found and the declared one.
            FieldType fieldType = FieldUtils.GetFieldType(valueType);
            if (!fieldType.Equals(field.Type))
            {
                throw new ValidationException(string.Format(Resources.FieldHasInvalidType, field.Name, fieldType, field.Type));
            }
        }
    }
}

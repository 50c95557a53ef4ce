using System;
using System.Collections.Generic;
using System.Linq;
using Tridion.ConnectorFramework.Connector.SDK.Schema.Constraint;
using Tridion.ConnectorFramework.Connector.SDK.Schema.Constraint.Validators;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema.Validation
{
	/// <summary>
	/// Class that will validate an <see cref="IEntity"/> with against schema constraints.
	/// The specific constraints are defined in relative classes, e.g. <see cref="RegexValidator"/>.
	/// The class is created the validator that applies to specific constraints are looked up, 
	/// and the entity is validated against the constraints. 
	/// </summary>
	internal class EntityConstraintValidator : IEntityValidator
	{
		/// <summary>
		/// Shared by all instances. For each constraint, every validator whose FieldConstraintType
		/// matches runs, in this list order, so one constraint can be checked by more than one
		/// validator.
		/// </summary>
		private static IList<IConstraintValidator> _validators = new List<IConstraintValidator>()
		{
			new AllowedValuesValidator(),
			new RegexValidator(),
			new RichTextValidator(),
			new MinValueValidator(),
			new MaxValueValidator()
		};

		private IEntitySchema _schema;

		internal EntityConstraintValidator(IEntitySchema schema)
		{
			_schema = schema;
		}

		/// <summary>
		/// <para>Validate an entity with schema constraints.</para>
		/// <para>It will traverse into <see cref="NestedSchema"/>. 
		/// For example, when a <see cref="RichTextConstraint"/> is detected for a field, 
		/// we get the <see cref="IConstraintValidator"/> that applies to the 
		/// <see cref="RichTextConstraint"/> and call its
		/// validation method with the field value.</para>
		/// </summary>
		/// <param name="entityToValidate">Entity that needs to be validated</param>
		/// <param name="mutationType">a mutation is a CUD operation</param>
		public void ValidateEntity(IEntity entityToValidate, EntityMutationType mutationType)
		{
			// mutationType is ignored: constraints are checked the same way for every mutation.
			ValidateValueObject(entityToValidate, _schema);
		}

		/// <summary>
		/// <para>Validate the fields of the value object against the constraints applied to the entity's <see cref="IEntitySchema"/>.</para>
		/// </summary>
		/// <param name="valueObjectToValidate">Entity that needs to be validated</param>
		/// <param name="schema">The <see cref="IEntitySchema"/> representing the constraints</param>
		protected void ValidateValueObject(IValueObject valueObjectToValidate, ISchema schema)
		{
			IDynamicValueObject dynamicValueObject;
			// A dynamic value object is used as is; any other object is wrapped.
			if (valueObjectToValidate is IDynamicValueObject)
			{
				dynamicValueObject = (IDynamicValueObject)valueObjectToValidate;
			}
			else
			{
				dynamicValueObject = new DynamicValueObjectWrapper(valueObjectToValidate);
			}

			foreach (var fieldName in dynamicValueObject.GetFieldNames(ValueObjectFieldSelector.ALL_FIELDS))
			{
				object fieldValue = dynamicValueObject.GetField(fieldName);
				// Names match case-sensitively. Fields without a definition in the schema are
				// skipped unchecked.
				ISchemaFieldDefinition field = schema.Fields.FirstOrDefault(f => f.Name.Equals(fieldName));
				if (field != null)
				{
					// A nested value is first validated against its nested schema. The field's own
					// constraints then run on the nested object itself.
					if (fieldValue is IValueObject && field.NestedSchema != null)
					{
						ValidateValueObject((IValueObject)fieldValue, field.NestedSchema);
					}
					if (field != null && field.FieldConstraints != null)
					{
						foreach (IFieldConstraint constraint in field.FieldConstraints)
						{
							foreach (IConstraintValidator validator in _validators)
							{
								if (validator.FieldConstraintType.IsInstanceOfType(constraint))
								{
									validator.Validate(fieldValue, constraint);
								}
							}
						}
					}
					
				}
			}
		}
	}
}

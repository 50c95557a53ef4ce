using System.Linq;
using Tridion.ConnectorFramework.Connector.SDK.Properties;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Exception;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema.Validation
{
	/// <summary>
	/// Class that will validate an <see cref="IEntity"/> accoding to mutation rule constraints.
	/// Currently validates required fields for creates and that readonly fields are not
	/// included in mutations.
	/// </summary>
	internal class EntityMutationValidator : IEntityValidator
	{
		private IEntitySchema _schema;

		/// <summary>
		/// Inject the schema used for the entity being validated
		/// </summary>
		/// <param name="schema"></param>
		internal EntityMutationValidator(IEntitySchema schema)
		{
			_schema = schema;
		}

		/// <summary>
		/// <para>Validate entity against mutation constraint rules.</para>
		/// </summary>
		/// <param name="entityToValidate">Entity that needs to be validated against constraint rules</param>
		/// <param name="mutationType">a mutation is a CUD operation</param>
		public void ValidateEntity(IEntity entityToValidate, EntityMutationType mutationType = EntityMutationType.NoMutation)
		{
			// Only create and update are validated; every other mutation type passes without
			// checks.
			if (mutationType == EntityMutationType.CreateEntity || mutationType == EntityMutationType.UpdateEntity)
			{
				ValidateValueObject(entityToValidate, mutationType, _schema);
			}
		}

		/// <summary>
		/// <para>Validate a Value object against defined mutation rules.</para>
		/// </summary>
		/// <param name="valueObjectToValidate">Entity that needs to be validated against constraint rules</param>
		/// <param name="mutationType"> a mutation is a CUD operation</param>
		/// <param name="schema">
		/// A schema that describes the definition of the value object being validated.
		/// </param>
		protected void ValidateValueObject(IValueObject valueObjectToValidate, EntityMutationType mutationType, ISchema schema)
		{
			IDynamicValueObject dynamicValueObject;
			if (valueObjectToValidate is IDynamicValueObject)
			{
				dynamicValueObject = valueObjectToValidate as IDynamicValueObject;
			}
			else
			{
				dynamicValueObject = new DynamicValueObjectWrapper(valueObjectToValidate);
			}

			// Required fields are enforced only on create, so an update may omit them. A required
			// field set explicitly to null fails as missing.
			if (mutationType == EntityMutationType.CreateEntity)
			{
				//Get all required fields and check existance
				foreach (ISchemaFieldDefinition requiredField in schema.Fields.Where(f => f.Required))
				{
					if (dynamicValueObject.GetField(requiredField.Name) == null)
					{
						// The first failure throws, so later problems are not reported in the same
						// call.
						throw new ValidationException(string.Format(Resources.MissingRequiredField, requiredField.Name));
					}
				}
			}

			//Get all fields marked as read only and check existance
			foreach (ISchemaFieldDefinition field in schema.Fields.Where(f => f.Readonly))
			{
				if (dynamicValueObject.GetField(field.Name) != null)
				{
					throw new ValidationException(string.Format(Resources.FieldIsReadonly, field.Name));
				}
			}

			//Check nested schemas
			foreach (ISchemaFieldDefinition field in schema.Fields.Where(f => f.NestedSchema != null))
			{
				IValueObject nestedValueObject = dynamicValueObject.GetField(field.Name) as IValueObject;

				if (nestedValueObject != null)
				{
					ValidateValueObject(nestedValueObject, mutationType, field.NestedSchema);
				}
			}
		}
	}
}

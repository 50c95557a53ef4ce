/*
 * Runs schema, constraint and mutation validation in that fixed order, each built on the same
 * entity schema. All three see the same entity and mutation type.
 */
using System.Collections.Generic;
using Tridion.ConnectorFramework.Connector.SDK.Schema.Validation;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Schema;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema.Builder
{
    internal class ValidatorPipeline : IEntityValidator
    {
        private readonly IList<IEntityValidator> _validators;

        internal ValidatorPipeline(IEntitySchema schema)
        {
            _validators = new List<IEntityValidator>
            {
                new EntitySchemaValidator(schema),
                new EntityConstraintValidator(schema),
                new EntityMutationValidator(schema)
            };
        }

        public void ValidateEntity(IEntity entityToValidate, EntityMutationType mutationType)
        {
            // Validators run in sequence with no result returned. An exception thrown by one
            // propagates at once, so the later validators do not run.
            foreach (var validator in _validators)
            {
                validator.ValidateEntity(entityToValidate, mutationType);
            }
        }
    }
}

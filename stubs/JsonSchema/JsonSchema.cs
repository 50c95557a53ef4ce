// Stand-in for Newtonsoft.Json.Schema (served only under the AGPL, so not used here): the few members that
// 006's ConnectedSystemIdentityHelper calls (JSchemaGenerator.Generate, JToken.IsValid). The schema work is
// handed on to the NJsonSchema package.
using System;
using Newtonsoft.Json.Linq;
using NJsonSchema;
using NJsonSchema.Validation;
using NJsonSchema.NewtonsoftJson.Generation;

namespace Newtonsoft.Json.Schema
{
    /// <summary>A JSON schema.</summary>
    public class JSchema
    {
        internal JSchema(NJsonSchema.JsonSchema schema)
        {
            Schema = schema;
        }

        internal NJsonSchema.JsonSchema Schema { get; }
    }

    /// <summary>Validation of JSON against a <see cref="JSchema"/>.</summary>
    public static class SchemaExtensions
    {
        public static bool IsValid(this JToken source, JSchema schema)
        {
            // A null schema throws NullReferenceException here, where Newtonsoft.Json.Schema
            // throws ArgumentNullException.
            return new JsonSchemaValidator().Validate(source, schema.Schema).Count == 0;
        }
    }
}

namespace Newtonsoft.Json.Schema.Generation
{
    /// <summary>Builds a <see cref="JSchema"/> from a .NET type.</summary>
    public class JSchemaGenerator
    {
        public JSchema Generate(Type type)
        {
            var settings = new NewtonsoftJsonSchemaGeneratorSettings { AlwaysAllowAdditionalObjectProperties = true };
            return new JSchema(NewtonsoftJsonSchemaGenerator.FromType(type, settings));
        }
    }
}

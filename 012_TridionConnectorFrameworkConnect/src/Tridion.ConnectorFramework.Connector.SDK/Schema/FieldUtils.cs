using System;
using Tridion.ConnectorFramework.Connector.SDK.Properties;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Exception;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema
{
	/// <summary>
	/// Used to infer the field types of objects.
	/// </summary>
	internal static class FieldUtils
	{
		/// <summary>
		/// Gets the <see cref="FieldType"/> of the specified <see cref="Type"/> of a property
		/// of an object for which a <see cref="Schema"/> is being generated.
		/// </summary>
		/// <param name="type">The <see cref="Type"/> representing the object that is being defined.</param>
		/// <returns>The <see cref="FieldType"/> of the <paramref name="type"/></returns>
		/// <exception cref="ValidationException">Thrown when the type is null or not supported.</exception>
		internal static FieldType GetFieldType(Type type)
		{
			// Checks run in order and the first match wins. Int32 and Int64 map to Number, decimal
			// to Money, and float and double to Decimal. Nullable forms map like their underlying
			// types.
			if (type == null)
			{
				throw new ValidationException(Resources.FieldTypeNull);
			}
			else if (type == typeof(Int32) || type == typeof(Int64) ||
					type == typeof(Int32?) || type == typeof(Int64?))
			{
				return FieldType.Number;
			}
			else if (type == typeof(bool) || type == typeof(bool?))
			{
				return FieldType.Boolean;
			}
			else if (type == typeof(decimal) || type == typeof(decimal?))
			{
				return FieldType.Money;
			}
			else if (type == typeof(string))
			{
				return FieldType.String;
			}
			else if (type == typeof(DateTime) || type == typeof(DateTime?))
			{
				return FieldType.Date;
			}
			else if (type == typeof(DateTimeOffset) || type == typeof(DateTimeOffset?))
			{
				return FieldType.DateTimeOffset;
			}
			else if (type == typeof(float) || type == typeof(double) ||
					type == typeof(float?) || type == typeof(double?))
			{
				return FieldType.Decimal;
			}
			else if (typeof(IBinaryReference).IsAssignableFrom(type))
			{
				return FieldType.BinaryReference;
			}
			else if (typeof(IEntity).IsAssignableFrom(type) || typeof(IEntityIdentity).IsAssignableFrom(type))
			{
				return FieldType.EntityReference;
			}
			else if (typeof(IValueObject).IsAssignableFrom(type))
			{
				return FieldType.Nested;
			}
			else
			{
				// Any other type, such as Int16, byte or a collection, fails validation instead of
				// falling back to a default.
				throw new ValidationException(string.Format(Resources.FieldTypeNotSupported, type.Name));
			}
		}
	}
}

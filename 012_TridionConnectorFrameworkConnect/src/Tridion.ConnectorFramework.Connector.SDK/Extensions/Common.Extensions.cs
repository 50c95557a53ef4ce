using System;
using Tridion.ConnectorFramework.Connector.SDK.Utils;
using Tridion.ConnectorFramework.Contracts;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK
{
	/// <summary>
	/// Additional extension methods for Connector Framework value objects and entities.
	/// </summary>
	public static class EntityExtensions
	{
		/// <summary>
		/// Casts (or copies) <see cref="IValueObject"/> into requested type.
		/// </summary>
		/// <typeparam name="T"><see cref="IValueObject"/> Type that should be returned</typeparam>
		/// <returns><see cref="IValueObject"/> of type <typeparamref name="T"/></returns>
		public static T Cast<T>(this IValueObject valueObject)
		{
			// Throws InvalidCastException if Narrow yields something that is not a T. A null value
			// object gives null for a reference type T.
			return (T) ValueObjectUtils.Narrow(valueObject, typeof (T));
		}

		/// <summary>
		/// Copies fields copy of another value object (source) into the specified value object (<paramref name="target"/>).
		/// </summary>
		/// <param name="source">The source value object</param>
		/// <param name="target">The target value object</param>
		public static void CopyTo(this IValueObject source, IValueObject target)
		{
			// If either side is null the copy does nothing rather than throwing.
			if (source == null || target == null)
			{
				return;
			}
			
			IDynamicValueObject sourceValueObject = new DynamicValueObjectWrapper(source);
			IDynamicValueObject destValueObject = new DynamicValueObjectWrapper(target);

			// Every listed source field is written to the target under the same name, nulls
			// included, so those target values are overwritten.
			foreach (string fieldName in sourceValueObject.GetFieldNames(ValueObjectFieldSelector.ALL_FIELDS))
			{
				Object fieldValue = sourceValueObject.GetField(fieldName);

				destValueObject.SetField(fieldName, fieldValue);
			}
		}

		/// <summary>
		/// Updates the <paramref name="target"/> value object using all available fields from the <paramref name="source"/> value object.
		/// </summary>
		/// <param name="target">The target object to be updated</param>
		/// <param name="source">The source object to be used to perform the update</param>
		public static void Update(this IValueObject target, IValueObject source)
		{
			// The same copy with the arguments reversed, so the call reads as
			// target.Update(source).
			CopyTo(source, target);
		}

		public static IDynamicValueObject ToDynamicValueObject(this IValueObject valueObject)
		{
			// Null in, null out. Otherwise this always creates a new wrapper, even when the object
			// is already an IDynamicValueObject.
			if (valueObject == null)
			{
				return null;
			}
			else
			{
				return new DynamicValueObjectWrapper(valueObject);
			}
		}

		/// <summary>
		/// Sets the field value on the target value object.
		/// </summary>
		/// <param name="valueObject">The source value object</param>
		/// <param name="propertyName">The name of the value object property to set</param>
		/// <param name="propertyValue">The value to set</param>
		public static void SetPropertyValue(this IValueObject valueObject, string propertyName, Object propertyValue)
		{
			// A null object or an empty property name does nothing, silently.
			if (valueObject == null || string.IsNullOrEmpty(propertyName))
			{
				return;
			}

			var dynamicValueObject = new DynamicValueObjectWrapper(valueObject);
			dynamicValueObject.SetField(propertyName, propertyValue);

		}

		/// <summary>
		/// Sets the field value on the target entity.
		/// </summary>
		/// <param name="entity">The object</param>
		/// <param name="propertyName">The name of the value object property to set</param>
		/// <param name="propertyValue">The value to set</param>
		public static void SetPropertyValue(this IEntity entity, string propertyName, Object propertyValue)
		{
			// The cast selects the IValueObject overload, so this call does not recurse into
			// itself.
			SetPropertyValue((IValueObject)entity, propertyName, propertyValue);
		}
	}
}

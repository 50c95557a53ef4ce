using System;
using System.Linq;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK.Utils
{
	/// <summary>
	/// Utilities helper methods for <see cref="IValueObject"/>. 
	/// </summary>
	public static class ValueObjectUtils
	{
		/// <summary>
		/// Casts (or copies) <see cref="IValueObject"/> into requested type.
		/// </summary>
		/// <typeparam name="T"><see cref="IValueObject"/> Type that should be returned</typeparam>
		/// <returns><see cref="IValueObject"/> of type <typeparamref name="T"/></returns>
		public static T Narrow<T>(IValueObject valueObject) where T : IValueObject
		{
			// Unlike the Cast extension, T must be an IValueObject here.
			return (T)Narrow(valueObject, typeof(T));
		}

		/// <summary>
		/// Casts (or copies) <see cref="IValueObject"/> into requested type.
		/// </summary>
		/// <param name="valueObject">The value object to be cast (or copied)</param>
		/// <param name="concreteValueObjectClass">The class type to have as the return type</param>
		/// <returns>The value object, cast as the requested class type</returns>
		public static object Narrow(IValueObject valueObject, Type concreteValueObjectClass)
		{
			if (valueObject == null)
			{
				return null;
			}

			// The order is null, then the same instance if it already fits, then the object's own
			// narrowing, and a copy last. A caller may therefore get either the original instance
			// or a new one.
			if (concreteValueObjectClass.IsInstanceOfType(valueObject))
			{
				return valueObject;
			}

			var narrowableValueObject = (valueObject as INarrowableValueObject);
			if (narrowableValueObject != null)
			{
				// Whatever the narrowable object returns is passed back without a type check.
				return narrowableValueObject.Narrow(concreteValueObjectClass);
			}

			return Copy(valueObject, concreteValueObjectClass);
		}

		/// <summary>
		/// Performs a shallow copy of a <see cref="IValueObject"/>.
		/// </summary>
		/// <remarks>
		/// Use (for example) to perform a naive copy that ignores the serialization specification.
		/// This capability can be used when mutating data originating from an OData context.
		/// The specific value object type needs to have been referenced or otherwise known
		/// as either an input of output type to the <see cref="IConnector"/> . 
		/// </remarks>
		/// <typeparam name="T">The type of the value object to copy</typeparam>
		/// <param name="valueObject">The value object to copy</param>
		/// <returns>The newly copied value object of type <typeparamref name="T"/></returns>
		public static T Copy<T>(IValueObject valueObject) where T : IValueObject
		{
			return (T)Copy(valueObject, typeof(T));
		}

		/// <summary>
		/// Performs a shallow copy of a <see cref="IValueObject"/>.
		/// </summary>
		/// <param name="valueObject">The value object to copy</param>
		/// <param name="concreteValueObjectClass">The class type to have as the return type</param>
		/// <returns>The newly copied value object, cast as the requested class type</returns>
		public static IValueObject Copy(IValueObject valueObject, Type concreteValueObjectClass)
		{
			IDynamicValueObject dynamicValueObject;

			if (valueObject is IDynamicValueObject)
			{
				dynamicValueObject = (IDynamicValueObject)valueObject;
			}
			else
			{
				dynamicValueObject = new DynamicValueObjectWrapper(valueObject);
			}
	
			// The target class needs a public parameterless constructor; otherwise
			// Activator.CreateInstance throws.
			IValueObject newValueObject = (IValueObject)Activator.CreateInstance(concreteValueObjectClass);

			DynamicValueObjectWrapper newDynamicValueObject = new DynamicValueObjectWrapper(newValueObject);
			
			foreach (var fieldName in dynamicValueObject.GetFieldNames(ValueObjectFieldSelector.ALL_FIELDS))
			{
				object fieldValue = dynamicValueObject.GetField(fieldName);

				// Only nested dynamic value objects are converted. Other values, including lists,
				// are copied by reference, which is what makes this copy shallow.
				if (fieldValue is IDynamicValueObject)
				{
					// The matching property is found by name, ignoring case. With no match, an
					// abstract type or no parameterless constructor, the nested value is kept as
					// is. Value types pass because they always have a default instance.
					Type nestedValueObjectClass = concreteValueObjectClass.GetProperties().FirstOrDefault(p => p.Name.Equals(fieldName, StringComparison.OrdinalIgnoreCase))?.PropertyType;

					if (nestedValueObjectClass != null && !nestedValueObjectClass.IsAbstract
						&& (nestedValueObjectClass.IsValueType || nestedValueObjectClass.GetConstructor(Type.EmptyTypes) != null))
					{
						fieldValue = ValueObjectUtils.Copy((IValueObject)fieldValue, nestedValueObjectClass);
					}
				}

				newDynamicValueObject.SetField(fieldName, fieldValue);
			}

			return newValueObject;
		}
	}
}

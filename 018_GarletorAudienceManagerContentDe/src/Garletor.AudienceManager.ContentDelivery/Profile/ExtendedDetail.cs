using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Garletor.AudienceManager.ContentDelivery.Converters;
using Garletor.AudienceManager.ContentDelivery.Exceptions;
using Garletor.AudienceManager.ContentDelivery.Properties;

namespace Garletor.AudienceManager.ContentDelivery.Profile
{
	/// <summary>
	/// Represents an extended detail field of a contact.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "No splitting of this class is desired.")]
	public class ExtendedDetail
	{
		/// <summary>
		/// Gets the unique id of the extended detail.
		/// </summary>
		public int Id { get; internal set; }

		/// <summary>
		/// Gets the name of the extended detail as known in Audience Manager.
		/// </summary>
		/// <remarks>
		/// Use the Label property to retrieve a nice string representation for showing to a user.
		/// </remarks>
		public string FieldName { get; internal set; }

		/// <summary>
		/// Gets a value indicating whether this extended detail contains email addresses (which can then be unsubscribed).
		/// </summary>
		public bool IsEmail { get; internal set; }

		/// <summary>
		/// Gets a value indicating whether this extended detail is an identification field for Audience Manager.
		/// The combination of all values from each identification field make it unique.
		/// </summary>
		public bool IsIdentificationField { get; internal set; }

		/// <summary>
		/// Gets or sets the value type of the extended detail field.
		/// </summary>
		public ExtendedDetailType ExtendedDetailType { get; internal set; }

		/// <summary>
		/// Gets the ordinal position of the extended detail in the contact's list of extended details.
		/// </summary>
		public int OrdinalPosition { get; internal set; }

		/// <summary>
		/// Gets the maximum string length of the extended detail value.
		/// </summary>
		/// <remarks>
		/// This property is only of interest for string value types.
		/// </remarks>
		public int MaxStringSize { get; internal set; }

		/// <summary>
		/// Gets the precision of the extended detail value.
		/// </summary>
		/// <remarks>
		/// This property is only of interest for decimal value types.
		/// </remarks>
		public int Precision { get; internal set; }

		/// <summary>
		/// Gets the scale of the extended detail value.
		/// </summary>
		/// <remarks>
		/// This property is only of interest for decimal value types.
		/// </remarks>
		public int Scale { get; internal set; }

		/// <summary>
		/// Gets a value indicating whether the extended detail value may be left unfilled.
		/// </summary>
		public bool Nullable { get; internal set; }

		/// <summary>
		/// Gets or sets the value as a string.
		/// </summary>
		public string StringValue { get; set; }

		/// <summary>
		/// Gets or sets the value as an integer.
		/// </summary>
		public int? IntegerValue { get; set; }

		/// <summary>
		/// Gets or sets the value as a decimal.
		/// </summary>
		public decimal? DecimalValue { get; set; }

		/// <summary>
		/// Gets or sets the value as a date/time.
		/// </summary>
		public DateTime? DateValue { get; set; }

		/// <summary>
		/// Gets the value formatted as a string.
		/// </summary>
		/// <returns>The value as a string, or an empty string when no value is set.</returns>
		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "This method doesn't need to be static to function.")]
		public string GetValueAsString()
		{
			// Only the field that matches ExtendedDetailType is read. Values left in the other
			// fields are ignored.
			switch (ExtendedDetailType)
			{
				case ExtendedDetailType.String:
					return StringValue ?? string.Empty;

				case ExtendedDetailType.Integer:
					return IntegerValue.HasValue ? IntegerValue.ToString() : string.Empty;

				case ExtendedDetailType.Decimal:
					// Invariant culture always gives '.' as the separator, e.g. 1234.5 becomes
					// "1234.5" on any server. This matches the invariant parse in
					// SetValueFromString, so the string round trips.
					return DecimalValue.HasValue ? DecimalValue.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;

				case ExtendedDetailType.Date:
					// DateValue is kept in UTC by the Value setter and converted back to local
					// time before formatting.
					return !DateValue.HasValue ? string.Empty : DateTimeConverters.DateTimeToIso8601String(DateValue.Value.ToLocalTime());

				default:
					throw new InvalidEnumArgumentException(string.Format(CultureInfo.InvariantCulture, Resources.ErrInvalidEnumEncountered));
			}
		}

		/// <summary>
		/// Sets the string value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <exception cref="InvalidContactDataException">
		/// If the value string exceeds the maximum string size allowed for the extended detail, or the extended detail is decimal but comma separator is used.
		/// </exception>
		public void SetValueFromString(string value)
		{
			// All four fields are cleared first, so at most one holds a value and HasValue
			// reflects only the new input. A null input leaves the detail empty.
			SetValueNUll();

			if (value == null)
			{
				return;
			}

			// Trimming means " 42 " parses as 42, and surrounding spaces do not count toward
			// MaxStringSize.
			string trimmedValue = value.Trim();

			switch (ExtendedDetailType)
			{
				case ExtendedDetailType.String:
					// Whitespace-only input trims to an empty string. It passes the size check and
					// is stored as empty, not null, so HasValue is true.
					ValidateStringSize(trimmedValue);
					StringValue = trimmedValue;
					break;

				case ExtendedDetailType.Integer:
					IntegerValue = int.Parse(trimmedValue);
					break;

				case ExtendedDetailType.Decimal:
					// Commas are rejected before parsing because NumberStyles.Currency allows
					// group separators. With invariant culture, "1,5" would otherwise parse as 15.
					if (trimmedValue.Contains(",") )
					{
						throw new InvalidContactDataException(string.Format(CultureInfo.InvariantCulture, Resources.ErrCommaSeparatorNotAllowed, trimmedValue));
					}
					try
					{
						// Currency style also accepts a sign, parentheses and surrounding
						// whitespace, e.g. "(12.50)" parses as -12.50.
						DecimalValue = decimal.Parse(trimmedValue, NumberStyles.Currency, CultureInfo.InvariantCulture);
					}
					catch (Exception ex)
					{
						// Format and overflow failures both surface as InvalidContactDataException
						// carrying the rejected text.
						throw new InvalidContactDataException(string.Format(CultureInfo.InvariantCulture, Resources.ErrInvalidDecimalValue, trimmedValue), ex);
					}
					break;

				case ExtendedDetailType.Date:
					DateValue = DateTimeConverters.Iso8601StringToDateTime(trimmedValue, false);
					break;

				default:
					// By this point the previous value has already been cleared, so an unknown
					// type leaves the detail empty.
					throw new InvalidEnumArgumentException(string.Format(CultureInfo.InvariantCulture, Resources.ErrInvalidEnumEncountered));
			}
		}

		/// <summary>
		/// Gets or sets the value of the extended detail using dynamic typing.
		/// When setting the value, the expected type can be found at the to the ExtendedDetailType property.
		/// Expected .Net types are: 
		/// - string (.Net) for String ExtendedDetailType, 
		/// - int for Integer, 
		/// - decimal for Decimal, 
		/// - DateTime for Date
		/// </summary>
		/// <exception cref="InvalidContactDataException">If the value string exceeds the maximum string size allowed for the extended detail.</exception>
		public object Value
		{
			get
			{
				switch (ExtendedDetailType)
				{
					case ExtendedDetailType.String:
						return StringValue;

					case ExtendedDetailType.Integer:
						return IntegerValue;

					case ExtendedDetailType.Decimal:
						return DecimalValue;

					case ExtendedDetailType.Date:
						// Returned in local time; the stored value stays UTC.
						return DateValue.HasValue ? DateValue.Value.ToLocalTime() : (DateTime?)null;

					default:
						throw new InvalidEnumArgumentException(string.Format(CultureInfo.InvariantCulture, Resources.ErrInvalidEnumEncountered));
				}
			}
			set
			{
				// Assigning null empties the detail, the same as SetValueFromString(null).
				SetValueNUll();

				if (value == null)
				{
					return;
				}

				switch (ExtendedDetailType)
				{
					case ExtendedDetailType.String:
						// An exact type is required. A boxed int? arrives as int and passes, but
						// 5L or 5.0 for an Integer detail throws ArgumentException.
						ValidateType(value, typeof(string));
						ValidateStringSize((string)value);

						StringValue = (string)value;
						break;

					case ExtendedDetailType.Integer:
						ValidateType(value, typeof(int));

						IntegerValue =(int)value;
						break;

					case ExtendedDetailType.Decimal:
						ValidateType(value, typeof(decimal));

						DecimalValue = (decimal)value;
						break;

					case ExtendedDetailType.Date:
						ValidateType(value, typeof(DateTime));

						// Stored in UTC. A DateTime of Unspecified kind is treated as local by
						// ToUniversalTime.
						DateValue = ((DateTime)value).ToUniversalTime();
						break;

					default:
						throw new InvalidEnumArgumentException(string.Format(CultureInfo.InvariantCulture, Resources.ErrInvalidEnumEncountered));
				}
			}
		}

		/// <summary>
		/// Validates the type of the expected type with the provided object.
		/// </summary>
		/// <param name="value">The object of which the type must be checked.</param>
		/// <param name="expectedType">The type the object is supposed to be.</param>
		/// <remarks>
		/// This method is intended for checking the DataType of an extended detail and the to be set value for valid equality.
		/// </remarks>
		/// <exception cref="ArgumentException">If the type of the object is unexpected compared to the provided expected type.</exception>
		private void ValidateType(object value, Type expectedType)
		{
			// Type equality only, with no conversion or widening.
			if (value.GetType() != expectedType)
			{
				throw new ArgumentException(string.Format(Resources.ErrUnexpectedType, expectedType, value, value.GetType()));
			}
		}

		/// <summary>
		/// Validates the maximum extended detail's string size.
		/// </summary>
		/// <param name="value">The string value to check for length.</param>
		/// <exception cref="InvalidContactDataException">If the string value is too long for the expected extended detail.</exception>
		private void ValidateStringSize(string value)
		{
			// Null, empty and whitespace-only values skip the length check.
			if (string.IsNullOrWhiteSpace(value))
			{
				return;
			}

			// Length counts UTF-16 chars. With MaxStringSize 10, an 11-character value throws;
			// with MaxStringSize 0, any non-blank value throws.
			if (value.Length > MaxStringSize)
			{
				throw new InvalidContactDataException(string.Format(CultureInfo.InvariantCulture, Resources.ErrMaxStringSizeExceeded, Label, MaxStringSize, value));
			}
		}

		/// <summary>
		/// Gets a value indicating whether the extended detail has a value.
		/// </summary>
		/// <remarks>
		/// The opposite of this property tells that the extended detail is not filled in and may not be nullable.
		/// </remarks>
		public bool HasValue => (StringValue != null || IntegerValue.HasValue || DecimalValue.HasValue || DateValue.HasValue);

		/// <summary>
		/// Gets a string representation of the extended detail field name.
		/// </summary>
		/// <remarks>
		/// This property should be used for showing purposes. To programmatically deal with extended detail fields, the
		/// actual FieldName property should be used.
		/// </remarks>
		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToLower", Justification = "The current culture is used as a base for this conversion.")]
		public string Label => FieldName.Substring(0, 1).ToUpper() + FieldName.Substring(1).ToLower();

		/// <summary>
		/// Resets all the value holding properties to null.
		/// </summary>
		private void SetValueNUll()
		{
			StringValue = null;
			IntegerValue = null;
			DecimalValue = null;
			DateValue = null;
		}

		/// <summary>
		/// Returns a new detail instance with the exact same properties values as the current detail instance.
		/// </summary>
		/// <returns>A new detail instance with the exact same properties values as the current detail instance.</returns>
		public ExtendedDetail Clone()
		{
			// Fields are copied one by one, so a property added to this class must be added here
			// as well or clones will lose it.
			return new ExtendedDetail
			{
				Id = Id,
				FieldName = FieldName,
				ExtendedDetailType = ExtendedDetailType,
				IsEmail = IsEmail,
				IsIdentificationField = IsIdentificationField,
				MaxStringSize = MaxStringSize,
				OrdinalPosition = OrdinalPosition,
				Nullable = Nullable,
				Precision = Precision,
				Scale = Scale,
				StringValue = StringValue,
				IntegerValue = IntegerValue,
				DecimalValue = DecimalValue,
				DateValue = DateValue
			};
		}
	}
}

using System;
using System.Globalization;

namespace Tridion.OutboundEmail.ContentDelivery.Profile
{
    /// <summary>
    /// This class contains methods that are used for working with extended details on contacts.
    /// </summary>
    internal class FieldTypes
    {
        /// <summary>
        /// Get the DetailType enum value that corresponds to the supplied integer.
        /// </summary>
        /// <param name="fieldType">An integer representing the field type.</param>
        /// <returns>The DetailType equivalent of the supplied integer</returns>
        internal static DetailType GetFieldTypeFromInteger(int fieldType)
        {
            // The codes are single bits: 1, 2, 4 and 8. Any other value throws, including 0 or a
            // combination such as 3.
            switch (fieldType)
            {
                case 1://string
                    return DetailType.String;
                case 2://integer
                    return DetailType.Integer;
                case 4://decimal
                    return DetailType.Decimal;
                case 8://date
                    return DetailType.Date;
                default:
                    // InvariantCulture keeps the number format in the message independent of the
                    // server culture.
                    throw new Exception(string.Format(CultureInfo.InvariantCulture, "Unexpected field type encountered: {0}", fieldType));
            }
        }

    }
}

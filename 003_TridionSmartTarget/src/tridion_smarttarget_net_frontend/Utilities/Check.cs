/*
 * Argument guards that throw ArgumentNullException or ArgumentException when a value fails its
 * check, and otherwise return the value unchanged so a call can sit inside an assignment. The
 * guards also check the parameter name through the string overload of NotEmpty, so a null or blank
 * name raises its own exception in place of the intended one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Tridion.SmartTarget.Utils
{
    [DebuggerStepThrough]
    internal static class Check
    {
        public static T NotNull<T>(T value, string parameterName)
        {
            NotEmpty(parameterName, "parameterName");

            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }

            return value;
        }

        /// <summary>
        /// The list must be non-null and have a Count above zero, otherwise ArgumentException is
        /// thrown.
        /// </summary>
        public static IReadOnlyList<T> NotEmpty<T>(IReadOnlyList<T> value, string parameterName)
        {
            NotEmpty(parameterName, "parameterName");
            NotNull(value, parameterName);

            if (value.Count == 0)
            {
                throw new ArgumentException("Collection is empty", parameterName);
            }

            return value;
        }

        public static TcmUri IsItemType(TcmUri value, string parameterName, int itemType)
        {
            NotEmpty(parameterName, "parameterName");
            NotNull(value, parameterName);

            if (value.ItemType != itemType)
            {
                throw new ArgumentException($"Unexpected item type: {value.ItemType}. Expected {itemType}", parameterName);
            }

            return value;
        }

        /// <summary>
        /// Whitespace-only text counts as empty because Trim leaves length 0; the name is checked
        /// only on failure, just before throwing.
        /// </summary>
        public static string NotEmpty(string value, string parameterName)
        {
            Exception ex = null;
            if (value == null)
            {
                ex = new ArgumentNullException(parameterName);
            }
            else if (value.Trim().Length == 0)
            {
                ex = new ArgumentException("String is empty", parameterName);
            }
            if (ex != null)
            {
                NotEmpty(parameterName, "parameterName");
                throw ex;
            }
            return value;
        }

        /// <summary>
        /// Elements are scanned only after the list itself passes NotNull; the exception carries
        /// the parameter name as its message.
        /// </summary>
        public static IReadOnlyList<T> HasNoNulls<T>(IReadOnlyList<T> value, string parameterName) where T : class
        {
            NotNull(value, parameterName);

            if (value.Any(e => e == null))
            {
                NotEmpty(parameterName, "parameterName");
                throw new ArgumentException(parameterName);
            }

            return value;
        }
    }
}

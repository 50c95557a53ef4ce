/*
 * Lowercases only the first character, using invariant rules, so "BaseType" becomes "baseType"; a
 * null, empty or whitespace string is returned unchanged.
 */
namespace Garletor.Web.Experience.Client.Utils
{
    internal static class StringExtensions
    {
        public static string ToCamelCase(this string original)
        {
            if (string.IsNullOrWhiteSpace(original))
            {
                return original;
            }

            return char.ToLowerInvariant(original[0])
                    + (original.Length > 1 ? original.Substring(1) : string.Empty);
        }
    }
}

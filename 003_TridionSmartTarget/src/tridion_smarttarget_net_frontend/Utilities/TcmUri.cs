/*
 * Parses, validates, formats and compares Tridion item URIs of the form
 * tcm:publication-item[-type]. A trailing version suffix is accepted but dropped. Parsing fills
 * the three integer parts and takes Component as the type when none is given. ToString writes the
 * parts back and leaves out the type for Components, so versionless URIs round-trip. Equality
 * compares the three parts, and the hash comes from the formatted text, so equal URIs hash alike.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Tridion.SmartTarget.Utils
{
    /// <summary>
    /// A Tridion item URI: tcm:publication-item[-type]. The type is left out for Components.
    /// </summary>
    public class TcmUri
    {
        /// <summary>
        /// Group 1 is the publication, group 2 the item and group 3 the optional type. For example,
        /// tcm:5-120-v2 matches with no type, and the version is discarded.
        /// </summary>
        private static readonly Regex UriPattern = new Regex(@"^tcm:(\d+)-(\d+)(?:-(\d+))?(?:-v\d+)?$");

        public enum UriTypeEnum
        {
            Keyword = Utils.ItemType.Keyword
        }

        public TcmUri(string uri)
        {
            if (!IsValid(uri))
            {
                throw new ArgumentException($"'{uri}' is not a valid TCM URI.", nameof(uri));
            }
            Match match = UriPattern.Match(uri.Trim());
            PublicationId = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            ItemId = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
            // tcm:5-120 gets type 16 (Component), while tcm:5-120-1024 is a Keyword.
            ItemType = match.Groups[3].Success ? int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture) : (int)Utils.ItemType.Component;
        }

        public TcmUri(int publicationId, int itemId, int itemType)
        {
            if (publicationId < 0 || itemId < 0 || itemType < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(itemId), "TCM URI parts cannot be negative.");
            }
            PublicationId = publicationId;
            ItemId = itemId;
            ItemType = itemType;
        }

        public int PublicationId { get; }

        public int ItemId { get; }

        public int ItemType { get; }

        public static bool IsValid(string uri)
        {
            if (uri == null)
            {
                return false;
            }
            Match match = UriPattern.Match(uri.Trim());
            // The pattern allows any number of digits, so TryParse rejects parts beyond int range,
            // such as an item ID of 3000000000. The int.Parse calls in the constructor therefore
            // cannot overflow.
            return match.Success && int.TryParse(match.Groups[1].Value, out _) && int.TryParse(match.Groups[2].Value, out _)
                   && (!match.Groups[3].Success || int.TryParse(match.Groups[3].Value, out _));
        }

        public static bool IsNullOrNullUri(TcmUri uri)
        {
            // tcm:0-0-0 counts as the null URI. Only the int constructor can produce it, because
            // parsing tcm:0-0 yields type 16.
            return uri == null || (uri.PublicationId == 0 && uri.ItemId == 0 && uri.ItemType == 0);
        }

        public override string ToString()
        {
            // tcm:5-120-16 therefore formats as tcm:5-120.
            return ItemType == (int)Utils.ItemType.Component
                ? string.Format(CultureInfo.InvariantCulture, "tcm:{0}-{1}", PublicationId, ItemId)
                : string.Format(CultureInfo.InvariantCulture, "tcm:{0}-{1}-{2}", PublicationId, ItemId, ItemType);
        }

        public static explicit operator string(TcmUri uri)
        {
            return uri?.ToString();
        }

        public override bool Equals(object obj)
        {
            TcmUri other = obj as TcmUri;
            return other != null && other.PublicationId == PublicationId && other.ItemId == ItemId && other.ItemType == ItemType;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public static bool operator ==(TcmUri left, TcmUri right)
        {
            // Two nulls are equal, and a null left side never equals a non-null right. A non-null
            // left side defers to Equals, which returns false for a null right side.
            return ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        }

        public static bool operator !=(TcmUri left, TcmUri right)
        {
            return !(left == right);
        }
    }

    /// <summary>
    /// The item types of the TCM URIs SmartTarget uses.
    /// </summary>
    public enum ItemType
    {
        Publication = 1,
        Component = 16,
        ComponentTemplate = 32,
        Page = 64,
        Keyword = 1024
    }
}

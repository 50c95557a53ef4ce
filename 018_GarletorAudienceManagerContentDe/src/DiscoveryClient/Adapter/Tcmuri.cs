/*
 * Models a URI of the form tcm:publication-item-type as three integer fields, parsed from strings
 * and written back out by ToString. Validation, parsing and the string constructor share one
 * private Parse routine, and the public static Parse turns any invalid input into the all-zero
 * NullUri instead of throwing. Equality, the == operator and the hash code all depend on the same
 * three fields, so two instances with the same values count as equal and hash alike.
 */
using System;
using System.Text;

namespace Garletor.AudienceManager.ContentDelivery
{
    /// <summary>
    /// Object representation of a Tridion URI.
    /// </summary>
    [Serializable]
    public class TcmUri
    {
        private const string PRE_TMS = "tcm";
        private const string TcmNullUri = "tcm:0-0-0";

        private int _itemId;
        private ItemType _itemType;
        private int _publicationId;

        /// <summary>
        /// Constructor.
        /// </summary>
        public TcmUri()
        {
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="publicationId"></param>
        /// <param name="itemId"></param>
        /// <param name="itemType"></param>
        public TcmUri(int publicationId, int itemId, int itemType) : this(publicationId, itemId, (ItemType)itemType)
        {
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="publicationId"></param>
        /// <param name="itemId"></param>
        /// <param name="itemType"></param>
        public TcmUri(int publicationId, int itemId, ItemType itemType)
        {
            // Negative publication or item ids throw; zeros and any item type pass, so this
            // constructor does not apply the itemId > 0 rule that Parse enforces.
            if ((!(publicationId == 0 && itemId == 0 && itemType == ItemType.None)))
            {
                if (publicationId < 0)
                {
                    throw new Exception(string.Format("Invalid publication id: {0}", publicationId));
                }

                if (itemId < 0)
                {
                    throw new Exception(string.Format("Invalid item id: {0}", itemId));
                }
            }

            _publicationId = publicationId;
            _itemId = itemId;
            _itemType = itemType;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="uri"></param>
        public TcmUri(string uri)
        {
            // Parse fills the fields directly through its out parameters; a null or empty string
            // raises ArgumentNullException from Parse rather than the exception below.
            if (!Parse(uri, out _publicationId, out _itemId, out _itemType))
            {
                throw new Exception(string.Format("Invalid TcmUri: {0}", uri));
            }
        }

        /// <summary>
        /// Null URI
        /// </summary>
        public static TcmUri NullUri { get { return new TcmUri(0, 0, 0); } }

        /// <summary>
        /// The item ID of the URI.
        /// </summary>
        public int ItemId { get { return _itemId; } set { _itemId = value; } }

        /// <summary>
        /// The Item Type.
        /// </summary>
        public ItemType ItemType { get { return _itemType; } set { _itemType = value; } }

        /// <summary>
        /// The publication ID.
        /// </summary>
        public int PublicationId { get { return _publicationId; } set { _publicationId = value; } }

        /// <summary>
        /// Whether this is a NULL uri. 
        /// </summary>
        public bool IsNull
        {
            // Compares against a freshly built NullUri, whose item type is (ItemType)0 from the
            // int constructor.
            get { return Equals(NullUri); }
        }

        /// <summary>
        /// Used to validate a Tridion Url.
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static bool IsValid(string uri)
        {
            int publicationId, itemId;
            ItemType itemType;
            // Null or empty input throws ArgumentNullException here instead of returning false,
            // because the private Parse checks for it before anything else.
            return Parse(uri, out publicationId, out itemId, out itemType);
        }

        private static bool Parse(string uri, out int publicationId, out int itemId, out ItemType itemType)
        {
            if (uri == null || uri.Length == 0)
            {
                throw new ArgumentNullException("uri");
            }

            publicationId = 0;
            itemId = 0;
            itemType = ItemType.None;

            // Only the exact string tcm:0-0-0 is accepted with zero ids; every other URI must have
            // an item id above zero.
            if (uri.Equals(TcmNullUri))
            {
                return true;
            }

            if (!uri.StartsWith("tcm:"))
            {
                return false;
            }

            // Drops the four-character prefix; for input that is exactly tcm: the remainder is
            // empty and the method returns false at the end.
            string uriConstant = uri.Substring(PRE_TMS.Length + 1);

            if (uriConstant != null && uriConstant.Length > 0)
            {
                string[] items = uriConstant.Split(new char[] { '-' });
                int itemsLength = items.Length;

                // Example: tcm:5-123 splits into two parts and becomes publication 5, item 123,
                // Component; tcm:1-2-3-4 has four parts and fails.
                if (itemsLength != 3 && itemsLength != 2)
                {
                    return false;
                }

                int itemTypeValue = 0;
                if (!Int32.TryParse(items[0], out publicationId) || !Int32.TryParse(items[1], out itemId)
                    || (itemsLength == 3 && !Int32.TryParse(items[2], out itemTypeValue)))
                {
                    return false;
                }

                itemType = (itemsLength == 2 ? ItemType.Component : (ItemType)itemTypeValue);

                // A third part that is numeric but not a defined ItemType value, an item id of 0,
                // or a negative publication id makes the URI invalid, even though the out values
                // are already assigned.
                return Enum.IsDefined(typeof(ItemType), itemType) && itemId > 0 && publicationId > -1;
            }

            return false;
        }

        /// <summary>
        /// parses
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static TcmUri Parse(string uri)
        {
            // The null and length checks come first because IsValid would otherwise throw; invalid
            // input yields NullUri, not an exception.
            if (uri == null || uri.Length == 0 || !IsValid(uri))
            {
                return NullUri;
            }

            return new TcmUri(uri);
        }

        /// <summary>
        /// Indicates whether the given uri is NULL or equal to NULL uri.
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static bool IsNullOrNullUri(TcmUri uri)
        {
            if (uri == null)
            {
                return true;
            }

            return uri.Equals(NullUri);
        }

        /// <summary>
        /// Serialization
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Always writes three parts with the type as its number, so tcm:5-123, once parsed and
            // printed, comes out in the three-part form carrying the numeric value of Component.
            StringBuilder sb = new StringBuilder();

            sb.Append(PRE_TMS);
            sb.Append(":");
            sb.Append(_publicationId);
            sb.Append("-");
            sb.Append(_itemId);
            sb.Append("-");
            sb.Append((int)_itemType);

            return sb.ToString();
        }

        /// <summary>
        /// Overriden.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            TcmUri u = obj as TcmUri;

            // Casting to object compares references, so the overloaded == is not entered for the
            // null check.
            if ((object)u == null)
            {
                return false;
            }

            return this == u;
        }

        /// <summary>
        /// Overriden.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Hashes the string form, which encodes exactly the fields compared by ==; changing
            // ItemId, ItemType or PublicationId on an instance used as a dictionary key, such as
            // in Segments, changes its hash.
            return ToString().GetHashCode();
        }

        /// <summary>
        /// ==
        /// </summary>
        /// <param name="obj1"></param>
        /// <param name="obj2"></param>
        /// <returns></returns>
        public static bool operator ==(TcmUri obj1, TcmUri obj2)
        {
            // Reference equality also covers two nulls; the object casts keep these checks from
            // calling this operator recursively.
            if ((object)obj1 == (object)obj2)
            {
                return true;
            }

            if (((object)obj1 == null) || ((object)obj2 == null))
            {
                return false;
            }

            if (obj1._itemId != obj2._itemId)
            {
                return false;
            }

            if (obj1._itemType != obj2._itemType)
            {
                return false;
            }

            if (obj1._publicationId != obj2._publicationId)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// !=
        /// </summary>
        /// <param name="obj1"></param>
        /// <param name="obj2"></param>
        /// <returns></returns>
        public static bool operator !=(TcmUri obj1, TcmUri obj2)
        {
            return !(obj1 == obj2);
        }
    }
}

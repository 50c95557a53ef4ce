#region Usings

using System;
using System.Text;

#endregion

namespace Tridion.OutboundEmail.ContentDelivery.Utilities
{
  /// <summary>
  /// Identifies an item by publication id, item id and item type, written as "tcm:pub-item[-type]".
  /// Equality and the hash code use all three fields, and the setters can change them, so changing
  /// an instance that is already a dictionary key (KeywordFilters, Segments) makes it unfindable.
  /// </summary>
  [Serializable]
  public class TcmUri
  {
    #region Private constants

    /// <summary>
    /// Constant for null uri
    /// </summary>
    private const string TcmNullUri = "tcm:0-0-0";

    /// <summary>
    /// The TCM_URI prefix
    /// </summary>
    private const string PRE_TMS = "tcm";

    #endregion Private constants

    #region Private variables

    /// <summary>
    /// The item Id
    /// </summary>
    private int _itemId;

    /// <summary>
    /// The item type
    /// </summary>
    private TcmItemType _itemType;

    /// <summary>
    /// The publication Id
    /// </summary>
    private int _publicationId;

    #endregion Private variables

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="TcmUri" /> class.
    /// </summary>
    public TcmUri()
    {
        // nothing to initialize
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TcmUri" /> class.
    /// </summary>
    /// <param name="publicationId">The publication id.</param>
    /// <param name="itemId">The item id.</param>
    /// <param name="itemType">Type of the item.</param>
    public TcmUri(int publicationId, int itemId, int itemType)
        : this(publicationId, itemId, (TcmItemType)itemType)
    {
        // nothing to initialize
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TcmUri" /> class.
    /// </summary>
    /// <param name="publicationId">The publication id.</param>
    /// <param name="itemId">The item id.</param>
    /// <param name="itemType">Type of the item.</param>
    public TcmUri(int publicationId, int itemId, TcmItemType itemType)
    {
      // validate the paramaters
      if ((!((publicationId == 0) && (itemId == 0) && (itemType == TcmItemType.None))))
      {
        // Zero is accepted here for either id, whereas the string parser requires an item id above
        // zero.
        if (publicationId < 0)
        {
          throw new Exception(string.Format("Invalid publication id: {0}", publicationId));
        }

        if (itemId < 0)
        {
          throw new Exception(String.Format("Invalid item id: {0}", itemId));
        }
      }

      _publicationId = publicationId;
      _itemId = itemId;
      _itemType = itemType;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TcmUri" /> class.
    /// </summary>
    /// <param name="uri">The URI.</param>
    public TcmUri(string uri)
    {
      // Parse throws ArgumentNullException for null or empty input; any other string it rejects
      // surfaces here as a plain Exception.
      if (!Parse(uri, out _publicationId, out _itemId, out _itemType))
      {
        throw new Exception(string.Format("Invalid TcmUri: {0}", uri));
      }
    }

    #endregion Constructors

    #region Static methods

    /// <summary>
    /// Null tcmuri.
    /// </summary>
    public static TcmUri NullUri
    {
      get
      {
        // A new instance is built on every access, so a caller that changes the returned value
        // affects no one else.
        return new TcmUri(0, 0, 0);
      }
    }

    #endregion Static methods

    #region Properties

    /// <summary> Gets or sets the ID of the item.</summary>
    public int ItemId
    {
      get
      {
        return _itemId;
      }

      set
      {
        _itemId = value;
      }
    }

    /// <summary>Gets or sets the type of the item.</summary>
    public TcmItemType ItemType
    {
      get
      {
        return _itemType;
      }

      set
      {
        _itemType = value;
      }
    }

    /// <summary>Gets or sets the id of the publication.</summary>
    public int PublicationId
    {
      get
      {
        return _publicationId;
      }

      set
      {
        _publicationId = value;
      }
    }

    /// <summary>
    /// Gets a value indicating whether this instance represents a NULL TcmUri.
    /// </summary>
    /// <value><c>true</c> if this instance is null; otherwise, <c>false</c>.</value>
    public bool IsNull
    {
      get
      {
        return Equals(NullUri);
      }
    }

    #endregion Properties

    #region Parse methods

    /// <summary>
    /// Determines whether the specified TcmUri string is valid.
    /// </summary>
    /// <param name="uri">The URI.</param>
    /// <returns>
    /// 	<c>true</c> if [is valid] [the specified URI]; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsValid(string uri)
    {
      int outPub;
      int outItem;
      TcmItemType outType;

      return Parse(uri, out outPub, out outItem, out outType);
    }

    /// <summary>
    /// Parses the specified TcmUri string.
    /// </summary>
    /// <param name="uri">The URI.</param>
    /// <param name="publicationId">The publication id.</param>
    /// <param name="itemId">The item id.</param>
    /// <param name="itemType">Type of the item.</param>
    /// <returns>
    /// A value indicating whether the operation succeeded.
    /// </returns>
    private static bool Parse(string uri, out int publicationId, out int itemId, out TcmItemType itemType)
    {
      // validate the parameters
      if (null == uri || 0 == uri.Length)
      {
        // Null or empty input throws rather than returning false, so IsValid(null) throws too; the
        // static Parse(string) screens these first so it can return NullUri instead.
        throw new ArgumentNullException("uri");
      }

      // set defaults for out-params
      publicationId = 0;
      itemId = 0;
      itemType = TcmItemType.None;

      // check for a null-uri first; since it might start with "tcm" too
      if (uri.Equals(TcmNullUri))
      {
        // This must come before the checks below, because "tcm:0-0-0" would otherwise fail the
        // final itemId > 0 test.
        return true;
      }

      // the uri MUST start with "tcm:"
      if (!uri.StartsWith(PRE_TMS + ":"))
      {
        return false;
      }

      // drop the 'tcm:' portion from the uri
      var ids = uri.Substring(PRE_TMS.Length + 1);

      // make sure there is actually ids left
      if (null != ids && ids.Length > 0)
      {
        // the ids are of the form <pub-id> - <item-id> [- <item-type>]
        var chunks = ids.Split('-');
        var chunkCount = chunks.Length;
        // "tcm:5-12" gives publication 5, item 12 and type Component. A third chunk must be an
        // integer defined in TcmItemType. Any other chunk count ends in false. A minus sign splits
        // into an extra chunk: "tcm:-1-5" yields "", "1", "5", and "" fails to parse.
        switch (chunkCount)
        {
          case 2:
            // if ONLY publication- and item-id are given, the item type is component by default
            itemType = TcmItemType.Component;
            break;
          case 3:
            // publication-id, item-id and item-type are supplied so we parse the type
            int parsedType;
            if (!int.TryParse(chunks[2], out parsedType))
            {
              return false;
            }
            itemType = (TcmItemType)parsedType;
            break;
        }
        if (2 == chunkCount || 3 == chunkCount)
        {
          // since we got 3 chunks or 2 it must be a valid uri, otherwise fail
          if (!int.TryParse(chunks[0], out publicationId) || !int.TryParse(chunks[1], out itemId))
          {
            return false;
          }
          // Publication id 0 is allowed here, but the item id must be at least 1.
          return
              // but also make sure the type is known
              Enum.IsDefined(typeof(TcmItemType), itemType)
              &&
              // and resulting trinity is valid
              (itemId > 0) && (publicationId > -1);
        }
      }

      return false;
    }

    /// <summary>
    /// Parses the specified URI.
    /// </summary>
    /// <param name="uri">The URI.</param>
    /// <returns></returns>
    public static TcmUri Parse(string uri)
    {
        // Malformed, null or empty strings give NullUri instead of an exception; valid strings are
        // parsed twice, once here and once in the constructor.
        if (uri == null || uri.Length == 0 || !IsValid(uri))
        {
            return TcmUri.NullUri;
        }

        return new TcmUri(uri);
    }

    /// <summary>
    /// Is the TcmUri null or NullUri.
    /// </summary>
    /// <param name="uri">The URI.</param>
    /// <returns>
    ///   <c>true</c> if the TcmUri is null or NullUri; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsNullOrNullUri(TcmUri uri)
    {
        if (uri == null)
        {
            return true;
        }

        return uri.Equals(TcmUri.NullUri);
    }
    #endregion Parse methods

    #region Object and comparison operations

    /// <summary>
    /// Returns the String representation of the object.
    /// </summary>
    /// <returns>The string representation.</returns>
    public override string ToString()
    {
      var builder = new StringBuilder();

      // e.g. tcm:123-456-8
      builder.Append(PRE_TMS);
      builder.Append(":");
      // Component is left out of the output, matching the two-chunk default in Parse, so the
      // string parses back to an equal value: publication 5, item 12, Component gives "tcm:5-12".
      builder.Append(_publicationId);
      builder.Append("-");
      builder.Append(_itemId);

      // Only append type if it's not a component, this is the 'default'
      if (_itemType != TcmItemType.Component)
      {
        builder.Append("-");
        builder.Append(((int)_itemType));
      }

      return builder.ToString();
    }

    /// <summary>
    /// Determines whether the specified object instance is considered equal to another object.
    /// </summary>
    /// <param name="obj">Another object to compare to.</param>
    /// <returns>True if obj and this instance are the same type and represent the same value; otherwise, false.</returns>
    public override bool Equals(object obj)
    {
      // check for null
      var checkFor = obj as TcmUri;
      if (null == checkFor)
      {
        return false;
      }

      // check for equality
      return this == checkFor;
    }

    /// <summary>
    /// Returns the hash code for this instance.
    /// </summary>
    /// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
    public override int GetHashCode()
    {
      // The string form contains all three fields, so instances that are equal under == always
      // produce the same hash.
      return ToString().GetHashCode();
    }

    /// <summary>
    /// Implements the operator == (equality).
    /// </summary>
    /// <param name="obj1">The first object.</param>
    /// <param name="obj2">The second object.</param>
    /// <returns>The result of the operator.</returns>
    public static bool operator ==(TcmUri obj1, TcmUri obj2)
    {
      // Check for same reference
      if (ReferenceEquals(obj1, obj2))
      {
        return true;
      }

      // Check for null
      if (((object)obj1 == null) || ((object)obj2 == null))
      {
        return false;
      }

      // explicit comparison
      if (!obj1._itemId.Equals(obj2._itemId))
      {
        return false;
      }

      if (!obj1._itemType.Equals(obj2._itemType))
      {
        return false;
      }

      if (!obj1._publicationId.Equals(obj2._publicationId))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Implements the operator != (not equal).
    /// </summary>
    /// <param name="obj1">The first object.</param>
    /// <param name="obj2">The second object.</param>
    /// <returns>The result of the operator.</returns>
    public static bool operator !=(TcmUri obj1, TcmUri obj2)
    {
      return (!(obj1 == obj2));
    }

    #endregion Object and comparison operations
  }
}

/*
 * Adapts a keyword collection from the wrapped library to the non-generic ICollection interface,
 * so callers can add, remove and test keywords given either as TcmUri objects or as URI strings.
 * Every item first becomes a string through GetItemAsString and is then wrapped in the library's
 * own URI type before it reaches the wrapped collection. Changes therefore go straight to the
 * instance passed to the constructor, and Value hands that same instance back.
 */
#region Usings

using System;
using System.Collections;
using System.Collections.Generic;

using GarletorKeywords = Garletor.AudienceManager.ContentDelivery.Profile.Keywords;
using GarletorTcmUri = Garletor.AudienceManager.ContentDelivery.TcmUri;

#endregion

namespace Tridion.OutboundEmail.ContentDelivery.Utilities
{
    public sealed class HashSet : ICollection, IEnumerable
    {
        #region Variables

        /// <summary>
        /// The wrapping keywords
        /// </summary>
        private readonly GarletorKeywords _wrappedKeywords;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HashSet" /> class.
        /// </summary>
        /// <param name="set">The set.</param>
        internal HashSet(GarletorKeywords set)
        {
            _wrappedKeywords = set;
        }

        #endregion

        #region Instance methods

        public void CopyTo(Array array, int index)
        {
            // The items are gathered through this class's own enumerator, so they reach the target
            // array in the wrapped collection's order, starting at index.
            var arrayList = new ArrayList();
            foreach (var item in this)
            {
                arrayList.Add(item);
            }
            arrayList.CopyTo(array, index);
        }

        public int Count
        {
            // Count is read from the wrapped collection on each call, so it reflects changes made
            // to that collection elsewhere.
            get { return _wrappedKeywords.Count; }
        }

        public Object SyncRoot
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public void Add(object item)
        {
            var keywordString = GetItemAsString(item);
            _wrappedKeywords.Add(new GarletorTcmUri(keywordString));
        }

        public bool Contains(object item)
        {
            var keywordString = GetItemAsString(item);
            return _wrappedKeywords.Contains(new GarletorTcmUri(keywordString));
        }

        public IEnumerator GetEnumerator()
        {
            return _wrappedKeywords.GetEnumerator();
        }

        public void Remove(object item)
        {
            var keywordString = GetItemAsString(item);
            _wrappedKeywords.Remove(new GarletorTcmUri(keywordString));
        }

        #endregion Instance methods

        #region Properties

        internal GarletorKeywords Value
        {
            get { return _wrappedKeywords; }
        }

        #endregion Properties

        #region Utility methods

        /// <summary>
        /// Gets the item as a string.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        internal string GetItemAsString(object item)
        {
            // Null is rejected before the type checks.
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (item is string)
            {
                return (string) item;
            }

            if (item is TcmUri)
            {
                // A TcmUri is turned into text by its ToString, which omits the Component type.
                // For example, publication 5, item 7, type Component becomes tcm:5-7.
                return item.ToString();
            }

            // Any other type, such as an int, fails with an Exception that names the value and its
            // type.
            throw new Exception(String.Format("Unexpected value encountered: {0} ({1}), pass in either a TcmUri or a string.", item, item.GetType()));
        }

        #endregion Utility methods
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

using Tridion.OutboundEmail.ContentDelivery.Properties;

namespace Tridion.OutboundEmail.ContentDelivery.Segmentation
{
    /// <summary>
    /// Read-only view over the list it was given. Name lookups scan it linearly and compare
    /// case-insensitively.
    /// </summary>
    public class ExtendedDetailFilters : ReadOnlyCollection<ExtendedDetailFilter>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedDetailFilters"/> class.
        /// </summary>
        /// <param name="filters">The filters.</param>
        internal ExtendedDetailFilters(List<ExtendedDetailFilter> filters)
            : base(filters)
        {
        }
        #endregion

        #region Instance methods

        /// <summary>
        /// Gets the extended detail field.
        /// </summary>
        /// <value>The extended detail field.</value>
        public ExtendedDetailFilter this[string fieldName]
        {
            get
            {
                // loop through ordered collection
                // ... use an upper-case comparison for case-insensitivity
                foreach (var fl in this)
                {
                    // Several filters may share a field name, so this returns the first one in
                    // collection order. A missing name throws, and a null fieldName throws
                    // NullReferenceException.
                    if (fl.FieldName.ToUpperInvariant() == fieldName.ToUpperInvariant())
                    {
                        return fl;
                    }
                }

                throw new ExtendedDetailFilterDoesNotExistException(String.Format(CultureInfo.InvariantCulture, Resources.ErrExtendedDetailFilterDoesNotExists, fieldName));
            }
        }

        /// <summary>
        /// Uses the same comparison as the indexer, so when this returns true, the indexer will not
        /// throw for that name.
        /// </summary>
        public bool Contains(string extendedDetailFieldName)
        {
            // loop through ordered collection
            // ... use an upper-case comparison for case-insensitivity
            foreach (var efl in this)
            {
                if (efl.FieldName.ToUpperInvariant() == extendedDetailFieldName.ToUpperInvariant())
                {
                    return true;
                }
            }

            return false;
        }
        #endregion Instance methods
    }
}

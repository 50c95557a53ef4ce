using System.Collections.Generic;

using Tridion.OutboundEmail.ContentDelivery.Utilities;

namespace Tridion.OutboundEmail.ContentDelivery.Segmentation
{
    public class KeywordFilters : Dictionary<TcmUri, KeywordFilter>
    {
        /// <summary>
        /// Gets the operator.
        /// </summary>
        /// <value>The operator.</value>
        public KeywordOperator Operator { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeywordFilters" /> class.
        /// </summary>
        /// <param name="filters">The keywords.</param>
        /// <param name="keywordOperator">The keyword operator.</param>
        internal KeywordFilters(Dictionary<TcmUri, KeywordFilter> filters, KeywordOperator keywordOperator)
            : base(filters)
        {
            // The base constructor has already copied the entries of filters, so later changes to
            // that dictionary do not reach this one. A null filters throws.
            Operator = keywordOperator;
        }

      /// <summary>
      /// Initializes a new instance of the <see cref="KeywordFilters"/> class.
      /// </summary>
      /// <param name="keywordsOperator">The keywords operator.</param>
      internal KeywordFilters(KeywordOperator keywordsOperator)
      {
        // Starts with no keywords, only the operator.
        Operator = keywordsOperator;
      }
    }
}

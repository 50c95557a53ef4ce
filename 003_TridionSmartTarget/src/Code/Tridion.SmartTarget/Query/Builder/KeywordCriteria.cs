/*
 * Filters on one or more taxonomy keywords, checking at construction that each URI is a keyword in
 * a publication with a positive id. The keywords are kept as URIs in _keywords. Values is derived
 * from them on each read rather than stored through the base class. GetLocation turns each keyword
 * into a universe-prefixed path segment and joins the segments with slashes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Garletor.Web.Experience.Client.Proxies.Query;
using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Query.Builder
{
    /// <summary>
    ///     Query criteria for Taxonomy Keywords.
    /// </summary>
    public class KeywordCriteria : BaseCriteria, ILocationCriteria
    {
        protected readonly List<TcmUri> _keywords = new List<TcmUri>();

        protected const string TAXONOMY_KEYWORD_TEMPLATE = "{0}_tcm_0_{1}-1-{2}";

        public override string Name
        {
            get { return "fh_location"; }
        }

        public override CriteriaType Type
        {
            get { return CriteriaType.TaxonomyKeyword; }
        }

        public override Operation Operation
        {
            get { return Operation.Equals; }
        }

        public override IReadOnlyList<object> Values
        {
            // A new list is built on every read, so changes to the returned list never reach
            // _keywords.
            get { return new List<object>(_keywords.Select(k => k?.ToString())); }
        }

        public KeywordCriteria(TcmUri keyword)
        {
            Check.NotNull(keyword, "keyword");

            ValidateKeyword(keyword);
            _keywords.Add(keyword);
        }

        public KeywordCriteria(IEnumerable<TcmUri> keywords)
        {
            Check.NotNull(keywords, "keywords");

            // Each keyword is validated before it is added, and duplicates are kept. The first
            // invalid keyword throws SmartTargetException, so the constructor does not complete.
            foreach (TcmUri k in keywords)
            {
                ValidateKeyword(k);
                _keywords.Add(k);
            }
        }

        public string GetLocation(string universe)
        {
            // Keywords whose chain lookup returns null are skipped. With universe U, publication
            // id 3 and chain C, a segment is U_tcm_0_3-1-C. Two keywords give two such segments
            // joined by a slash, and if every chain is null the result is an empty string.
            IEnumerable<string> locations = _keywords.Select(keyword => new {keyword, keywordChain = ParamHelper.GetLocationFromKeyword(keyword)})
                .Where(c => c.keywordChain != null)
                .Select(c => String.Format(CultureInfo.InvariantCulture, TAXONOMY_KEYWORD_TEMPLATE, universe, c.keyword.PublicationId, c.keywordChain));
            return string.Join("/", locations);
        }

        public string GetLocation()
        {
            return GetLocation(String.Empty);
        }

        protected void ValidateKeyword(TcmUri keyword)
        {
            // A publication id must be at least 1, so zero and negative ids are rejected along
            // with non-keyword item types.
            if (keyword.ItemType != (int) ItemType.Keyword || keyword.PublicationId < 1)
            {
                throw new SmartTargetException("{0} is not a valid Keyword URI.", keyword);
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return obj.GetType() == this.GetType() && Equals((KeywordCriteria)obj);
        }

        protected bool Equals(KeywordCriteria other)
        {
            return ListsAreEqual(_keywords, other._keywords);
        }

        public override int GetHashCode()
        {
            // The hashes of distinct keywords are summed, so neither order nor repeated keywords
            // change the hash.
            return (_keywords != null ? _keywords.Distinct().Aggregate(0, (h, k) => unchecked(h + (k != null ? k.GetHashCode() : 0))) : 0);
        }
    }
}

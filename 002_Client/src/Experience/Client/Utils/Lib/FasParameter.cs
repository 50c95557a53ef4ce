/*
 * Registry of the known fh_ parameter names, each paired with the criteria type QueryParser gives
 * it; the type is PARAMETER unless another is named. Every instance registers itself in
 * KnownParameters when it is created, and Parse looks names up there.
 */
using System.Collections.Generic;
using Garletor.Web.Experience.Client.Proxies.Query;

namespace Garletor.Web.Experience.Client.Utils
{
    public class FasParameter
    {
        /// <summary>
        /// Must stay above the static instances. Static fields initialize in textual order, so if
        /// this were moved below them, the constructors would call Add on null and type
        /// initialization would fail.
        /// </summary>
        private static readonly Dictionary<string, FasParameter> KnownParameters = new Dictionary<string, FasParameter>();

        public static FasParameter Eds = new FasParameter("fh_eds");
        public static FasParameter DisableRedirect = new FasParameter("fh_disable_redirect");
        public static FasParameter Facets = new FasParameter("fh_facets");
        public static FasParameter ListerPos = new FasParameter("fh_lister_pos");
        public static FasParameter ListerPosDiff = new FasParameter("fh_lister_pos_diff");
        public static FasParameter Location = new FasParameter("fh_location", CriteriaType.HIERARCHICAL_LOCATION);
        public static FasParameter Mode = new FasParameter("fh_mode");
        public static FasParameter Nothemes = new FasParameter("fh_nothemes");
        public static FasParameter Oneslice = new FasParameter("fh_oneslice");
        public static FasParameter RefFacet = new FasParameter("fh_reffacet");
        public static FasParameter RefPath = new FasParameter("fh_refpath");
        public static FasParameter RefSearch = new FasParameter("fh_refsearch");
        public static FasParameter RefSecondid = new FasParameter("fh_ref_secondid");
        public static FasParameter RefTheme = new FasParameter("fh_reftheme");
        public static FasParameter RefView = new FasParameter("fh_refview");
        public static FasParameter Secondid = new FasParameter("fh_secondid", CriteriaType.SECOND_ID);
        public static FasParameter Session = new FasParameter("fh_session");
        public static FasParameter SortBy = new FasParameter("fh_sort_by");
        public static FasParameter StartIndex = new FasParameter("fh_start_index");
        public static FasParameter UserDate = new FasParameter("fh_user_date", CriteriaType.USER_DATE);
        public static FasParameter Usertype = new FasParameter("fh_usertype");
        public static FasParameter View = new FasParameter("fh_view");
        /// <summary>
        /// CriteriaHelper looks for this key, removes it from the criteria list and turns its first
        /// value into QueryAttributes.MaxSize.
        /// </summary>
        public static FasParameter ViewSize = new FasParameter("fh_view_size");

        public string Key { get; protected set; }
        public CriteriaType CriteriaType { get; protected set; }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so two instances with the same name would
        /// break type initialization.
        /// </summary>
        private FasParameter(string key, CriteriaType criteriaType = Proxies.Query.CriteriaType.PARAMETER)
        {
            Key = key;
            CriteriaType = criteriaType;
            KnownParameters.Add(key, this);
        }

        /// <summary>
        /// The lookup is exact and case-sensitive. For example, "fh_location" returns Location with
        /// HIERARCHICAL_LOCATION, while "FH_LOCATION" or an unknown name returns null.
        /// </summary>
        public static FasParameter Parse(string parameterName)
        {
            if (!KnownParameters.ContainsKey(parameterName))
                return null;

            return KnownParameters[parameterName];
        }
    }
}

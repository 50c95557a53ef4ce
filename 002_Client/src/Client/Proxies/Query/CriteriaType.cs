/*
 * CriteriaType lists the kinds of query criteria. QueryCriteria sends the upper-case members
 * through ToWireName, and the friendlier aliases share their numbers.
 */
namespace Garletor.Web.Experience.Client.Proxies.Query
{
    public enum CriteriaType
    {
        SEARCH_TERM,
        ATTRIBUTE,
        CUSTOM_LOCATION,
        CUSTOM_PARAMETER,
        HIERARCHICAL_LOCATION,
        KEYWORD,
        PAGE,
        PAGE_VIEW,
        PARAMETER,
        PUBLICATION,
        REGION,
        SECOND_ID,
        EXPERIMENT_DATE,
        USER_DATE,

        // The names the query builder uses, each on its wire name above
        Attribute = ATTRIBUTE,
        /// <summary>
        /// Aliases are the same values, not new members. They name their targets, so reordering the
        /// upper-case members keeps each pairing, though inserting a member shifts every number
        /// after it.
        /// </summary>
        CategoryCondition = CUSTOM_LOCATION,
        ExperimentDate = EXPERIMENT_DATE,
        Location = HIERARCHICAL_LOCATION,
        Page = PAGE,
        Publication = PUBLICATION,
        /// <summary>
        /// Scope is REGION, value 10. PARAMETER is the one upper-case member with no alias.
        /// </summary>
        Scope = REGION,
        SecondId = SECOND_ID,
        SingleValueSearch = SEARCH_TERM,
        TaxonomyKeyword = KEYWORD,
        UrlParameter = CUSTOM_PARAMETER,
        UserDate = USER_DATE,
        WebTrackingPageView = PAGE_VIEW
    }
}

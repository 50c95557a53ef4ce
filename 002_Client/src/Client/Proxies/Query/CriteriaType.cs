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
        USER_DATE
    }
}

namespace Garletor.Web.Experience.Client.Proxies.Query
{
    public enum Operation
    {
        NONE,
        ALL_EXCLUSIVE,
        ALL,
        GREATER_THAN_OR_EQUALS,
        BETWEEN,
        ANY_EXCLUSIVE,
        ANY,
        LOWER_THAN,
        EQUALS,
        CONTAINS,
        IS_IN_SCHEDULE
    }
}

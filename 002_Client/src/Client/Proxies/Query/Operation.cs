/*
 * Operation lists the comparison operators of a query criterion, with wire names and alias names
 * sharing values.
 */
namespace Garletor.Web.Experience.Client.Proxies.Query
{
    public enum Operation
    {
        /// <summary>
        /// Value 0, the default of an unset Operation field; the alias Undefined below shares it.
        /// </summary>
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
        IS_IN_SCHEDULE,

        // The names the query builder uses, each on its wire name above
        Undefined = NONE,
        AllExclusive = ALL_EXCLUSIVE,
        All = ALL,
        GreaterThanOrEquals = GREATER_THAN_OR_EQUALS,
        Between = BETWEEN,
        AnyExclusive = ANY_EXCLUSIVE,
        Any = ANY,
        LessThan = LOWER_THAN,
        Equals = EQUALS,
        Contains = CONTAINS,
        /// <summary>
        /// DateEquals and IS_IN_SCHEDULE are the same value, 10.
        /// </summary>
        DateEquals = IS_IN_SCHEDULE
    }
}

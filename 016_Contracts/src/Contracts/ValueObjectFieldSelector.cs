/*
 * Chooses which fields to list; AllFields and ALL_FIELDS are aliases of ALL (0).
 */
namespace Tridion.Remoting.Contracts
{
    public enum ValueObjectFieldSelector
    {
        ALL = 0,
        CUSTOM_FIELDS = 1,
        NativeFields = 2,
        AllFields = ALL,
        ALL_FIELDS = ALL
    }
}

/*
 * Sorts StructureInclude values into two groups. IsIncludeEntity is true for the two entity levels
 * and IsTransitive for the two transitive ones; IncludeNone and IncludeIdAndTitle match neither.
 */
namespace Tridion.ConnectorFramework.Contracts.Structure
{
    public static class StructureIncludeExtensions
    {
        public static bool IsIncludeEntity(this StructureInclude include)
        {
            return StructureInclude.IncludeEntity == include || StructureInclude.IncludeEntityTransitive == include;
        }

        public static bool IsTransitive(this StructureInclude include)
        {
            return StructureInclude.IncludeEntityTransitive == include ||
                   StructureInclude.IncludeIdAndTitleTransitive == include;
        }
    }
}

/*
 * Options for a structure traversal: a StructureInclude level for parents, children and related
 * nodes, and a node cap.
 */
using System;

namespace Tridion.ConnectorFramework.Contracts.Structure
{
    public interface IGetStructureOptions
    {
        StructureInclude IncludeParents { get; }
        StructureInclude IncludeChildren { get; }
        StructureInclude IncludeRelated { get; }
        /// <summary>
        /// Unsigned, so a negative node limit cannot be expressed.
        /// </summary>
        UInt32 MaxNodes { get; }
    }

    public enum StructureInclude
    {
        IncludeNone,
        IncludeIdAndTitle,
        IncludeIdAndTitleTransitive,
        IncludeEntity,
        IncludeEntityTransitive
    }
}

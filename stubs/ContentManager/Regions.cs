// Stand-in for the Content Manager object model's Tridion.ContentManager.CommunicationManagement.Regions and
// .Extensions (part of the Content Manager, a host program): the regions of a page, a region schema's
// definition with its component presentation constraints, and finding a nested region by its path. Plain
// objects holding what the host (the template host example, the tests) sets.
using System;
using System.Collections.Generic;
using System.Linq;
using Tridion.ContentManager.CommunicationManagement.Regions;
using Tridion.ContentManager.ContentManagement;

namespace Tridion.ContentManager.CommunicationManagement.Regions
{
    /// <summary>A region of a page (regions nest).</summary>
    public interface IRegion
    {
        string RegionName { get; }
        Schema RegionSchema { get; }
        IList<IRegion> Regions { get; }
    }

    /// <summary>A region of a page.</summary>
    public class Region : IRegion
    {
        public Region(string regionName, Schema regionSchema)
        {
            RegionName = regionName;
            RegionSchema = regionSchema;
            Regions = new List<IRegion>();
        }

        public string RegionName { get; private set; }
        public Schema RegionSchema { get; private set; }
        public IList<IRegion> Regions { get; private set; }
    }

    /// <summary>The region definition of a region schema.</summary>
    public class RegionDefinition
    {
        public RegionDefinition()
        {
            ComponentPresentationConstraints = new List<ComponentPresentationConstraint>();
        }

        public IList<ComponentPresentationConstraint> ComponentPresentationConstraints { get; private set; }
    }

    /// <summary>A constraint on the component presentations of a region.</summary>
    public abstract class ComponentPresentationConstraint
    {
    }

    /// <summary>Allows presentations based on a schema and/or a component template (null: any).</summary>
    public class TypeConstraint : ComponentPresentationConstraint
    {
        public Schema BasedOnSchema { get; set; }
        public ComponentTemplate BasedOnComponentTemplate { get; set; }
    }

    /// <summary>The number of presentations a region takes; MaxOccurs -1 is unbounded.</summary>
    public class OccurrenceConstraint : ComponentPresentationConstraint
    {
        public int MinOccurs { get; set; }
        public int MaxOccurs { get; set; }
    }
}

namespace Tridion.ContentManager.CommunicationManagement.Extensions
{
    /// <summary>Extension methods on regions.</summary>
    public static class RegionExtensions
    {
        /// <summary>Finds a (nested) region by its path of region names separated by '\', or null.</summary>
        public static IRegion GetRegionByFullyQualifiedName(this IList<IRegion> regions, string fullyQualifiedName)
        {
            IRegion region = null;
            foreach (string name in fullyQualifiedName.Split('\\'))
            {
                region = regions.FirstOrDefault(r => string.Equals(r.RegionName, name, StringComparison.Ordinal));
                if (region == null)
                {
                    return null;
                }
                regions = region.Regions;
            }
            return region;
        }
    }
}

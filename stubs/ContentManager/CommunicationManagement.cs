// Stand-in for the Content Manager object model's Tridion.ContentManager.CommunicationManagement (TOM.NET, part
// of the Content Manager, a host program): pages, templates, component presentations, publications, publication
// targets and target types, and the publishing context the templating engine hands to a template. Plain objects
// holding what the host (the template host example, the tests) sets.
using System.Collections.Generic;
using Tridion.ContentManager.AudienceManagement;
using Tridion.ContentManager.CommunicationManagement.Regions;
using Tridion.ContentManager.ContentManagement;
using Tridion.ContentManager.Publishing;

namespace Tridion.ContentManager.CommunicationManagement
{
    /// <summary>A Publication.</summary>
    public class Publication : Repository
    {
        public Publication(TcmUri id) : base(id)
        {
        }
    }

    /// <summary>The base of page and component templates.</summary>
    public abstract class Template : RepositoryLocalObject
    {
        protected Template(TcmUri id) : base(id)
        {
        }
    }

    /// <summary>A Page Template.</summary>
    public class PageTemplate : Template
    {
        public PageTemplate(TcmUri id) : base(id)
        {
        }
    }

    /// <summary>A Component Template.</summary>
    public class ComponentTemplate : Template
    {
        public ComponentTemplate(TcmUri id) : base(id)
        {
        }

        /// <summary>Whether presentations of this template are published dynamically (to the broker).</summary>
        public bool IsRepositoryPublishable { get; set; }

        /// <summary>Whether presentations of this template may be placed on a page.</summary>
        public bool AllowOnPage { get; set; }
    }

    /// <summary>A Component with a Component Template on a page, shown under target group conditions.</summary>
    public class ComponentPresentation
    {
        public ComponentPresentation(Component component, ComponentTemplate componentTemplate)
        {
            Component = component;
            ComponentTemplate = componentTemplate;
            Conditions = new List<TargetGroupCondition>();
        }

        public Component Component { get; private set; }
        public ComponentTemplate ComponentTemplate { get; private set; }
        public IList<TargetGroupCondition> Conditions { get; private set; }
    }

    /// <summary>A Page: its template, component presentations and regions.</summary>
    public class Page : RepositoryLocalObject
    {
        public Page(TcmUri id) : base(id)
        {
            ComponentPresentations = new List<ComponentPresentation>();
            Regions = new List<IRegion>();
        }

        public PageTemplate PageTemplate { get; set; }
        public IList<ComponentPresentation> ComponentPresentations { get; private set; }

        /// <summary>The region schema of the page (the page acting as the top region), or null.</summary>
        public Schema RegionSchema { get; set; }

        public IList<IRegion> Regions { get; private set; }
    }

    /// <summary>A Business Process Type of the Topology Manager, set on a Target Type.</summary>
    public class BusinessProcessType
    {
    }

    /// <summary>A Target Type (purpose) of a publication target.</summary>
    public class TargetType : IdentifiableObject
    {
        public TargetType(TcmUri id) : base(id)
        {
        }

        public BusinessProcessType BusinessProcessType { get; set; }

        /// <summary>Whether publishing to this target type serves previews (Experience Manager); set by the host.</summary>
        public bool PreviewCapable { get; set; }

        public bool IsPreviewCapable(Publication publication)
        {
            return PreviewCapable && publication != null;
        }
    }

    /// <summary>A Publication Target and its target types.</summary>
    public class PublicationTarget : IdentifiableObject
    {
        public PublicationTarget(TcmUri id) : base(id)
        {
            TargetTypes = new List<TargetType>();
        }

        public IList<TargetType> TargetTypes { get; private set; }
    }

    /// <summary>What the templating engine is rendering and where to: the resolved item, the target, the render context.</summary>
    public class PublishingContext
    {
        public PublishingContext(ResolvedItem resolvedItem, PublicationTarget publicationTarget, RenderContext renderContext)
        {
            ResolvedItem = resolvedItem;
            PublicationTarget = publicationTarget;
            RenderContext = renderContext;
        }

        public ResolvedItem ResolvedItem { get; private set; }

        /// <summary>The target published to; null in a preview.</summary>
        public PublicationTarget PublicationTarget { get; private set; }

        public RenderContext RenderContext { get; private set; }
    }
}

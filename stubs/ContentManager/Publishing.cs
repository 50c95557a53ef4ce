// Stand-in for the Content Manager's Tridion.ContentManager.Publishing (part of the Content Manager, a host
// program): the resolved item (item and template) being rendered and the render context. Plain objects holding
// what the host (the template host example, the tests) sets.
using Tridion.ContentManager.CommunicationManagement;

namespace Tridion.ContentManager.Publishing
{
    /// <summary>An item resolved for publishing, with the template it is rendered with.</summary>
    public class ResolvedItem
    {
        public ResolvedItem(IdentifiableObject item, Template template)
        {
            Item = item;
            Template = template;
        }

        public IdentifiableObject Item { get; private set; }
        public Template Template { get; private set; }

        /// <summary>True when a component is rendered with a component template (a dynamic presentation).</summary>
        public bool IsComponentPresentation
        {
            get { return Item != null && Item.Id.ItemType == ItemType.Component && Template is ComponentTemplate; }
        }
    }

    /// <summary>The context of a render: the item (page) a presentation is rendered on, if any.</summary>
    public class RenderContext
    {
        public RenderContext(IdentifiableObject contextItem)
        {
            ContextItem = contextItem;
        }

        public IdentifiableObject ContextItem { get; private set; }
    }
}

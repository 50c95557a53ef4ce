/*
 * Marks folder content with its own qualifier and adds no fields. Its schema fields come from
 * ContentBase.
 */
using Tridion.ConnectorFramework.Connector.SDK.Attribute;
using Tridion.ConnectorFramework.Contracts.Content;

namespace Tridion.ConnectorFramework.Connector.SDK.Content
{
    [SchemaContractQualifier("ContentFolder")]
    public abstract class ContentFolderBase : ContentBase, IContentFolder
    {
    }
}

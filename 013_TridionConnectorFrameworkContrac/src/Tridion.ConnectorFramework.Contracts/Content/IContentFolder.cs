namespace Tridion.ConnectorFramework.Contracts.Content
{
    /// <summary>
    /// A folder of content.
    /// </summary>
    public interface IContentFolder : IContent, IContainerEntity
    {
    }
}

/*
 * Settings for the connector: Brightcove account id, client id and secret, global player id, HTML
 * fragment template and page size. Mapper copies AccountId onto player and video entities.
 */
using Tridion.ConnectorFramework.Contracts.Connector;
using Tridion.Remoting.Contracts;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Configuration
{
    public interface IBrightcoveConfiguration : IConnectorConfiguration, IValueObject
    {
        string AccountId { get; set; }
        string ClientId { get; set; }
        string ClientSecret { get; set; }
        string GlobalPlayerId { get; set; }
        string HtmlFragmentTemplate { get; set; }
        int PageSize { get; set; }
    }
}

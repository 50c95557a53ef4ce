/*
 * Exposes the OAuth client credentials, tokens and endpoint URLs that the content provider copies
 * into its authentication entity when it is built; only the two URLs can be set.
 */
using Tridion.ConnectorFramework.Contracts.Connector;

namespace Garletor.Connectors.Tridion.DropboxConnector.Configuration
{
    public interface IDropboxConnectorConfiguration : IConnectorConfiguration
    {
        string AccessToken { get; }
        string RefreshToken { get; }
        string ClientId { get; }
        string ClientSecret { get; }
        string HostUrl { get; }
        string BearerTokenUrl { get; set; }
        string DisconnectUrl { get; set; }
    }
}

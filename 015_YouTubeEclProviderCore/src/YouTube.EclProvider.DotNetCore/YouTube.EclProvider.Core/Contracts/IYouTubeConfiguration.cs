/*
 * Declares the YouTube connector's settings: API key, channel lists including those open to
 * updates, page size, an optional template flag and the API base URL.
 */
using Tridion.ConnectorFramework.Contracts.Connector;
using Tridion.Remoting.Contracts;

namespace YouTubeEclProvider
{
	public interface IYouTubeConfiguration : IConnectorConfiguration, IValueObject
	{
		string ApiKey { get; set; }

		string[] Channels { get; set; }

		string[] UpdatableChannels { get; set; }

		int PageSize { get; set; }

		bool? EnableTemplateCapability { get; set; }

		string BaseUrl { get; set; }
	}
}

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Garletor.Connectors.Common.Contract.Authorization;
using Garletor.Connectors.Common.Contract.ConnectedInfo;
using Garletor.Connectors.ContentService.Contract;

namespace Garletor.Connectors.ContentService.Contract.Service;

/// <summary>
/// Alteration of the content
/// </summary>
[CLSCompliant(true)]
public interface IAlterContentService
{
    /// <summary>
    /// Downloads the content under the file
    /// </summary>
    /// <param name="token"></param>
    /// <param name="identity"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<Stream> Download(OAuthToken token, ContentIdentity identity, CancellationToken cancellationToken = default);

    /// <summary>
    /// Updates the content under the file
    /// </summary>
    /// <param name="token"></param>
    /// <param name="identity"></param>
    /// <param name="languageCode"></param>
    /// <param name="content"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<ConnectedFile> UpdateContent(OAuthToken token, ContentIdentity identity, string languageCode, Stream content, CancellationToken cancellationToken = default);
}

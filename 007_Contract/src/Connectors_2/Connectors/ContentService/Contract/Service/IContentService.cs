using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Garletor.Connectors.Common.Contract.Authorization;
using Garletor.Connectors.Common.Contract.ConnectedInfo;
using Garletor.Connectors.ContentService.Contract;

namespace Garletor.Connectors.ContentService.Contract.Service;

/// <summary>
/// Content service
/// </summary>
[CLSCompliant(true)]
public interface IContentService
{
    /// <summary>
    /// Gets folder info
    /// </summary>
    /// <param name="token">oauth token</param>
    /// <param name="identity"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<ConnectedFolder> GetFolderInfo(OAuthToken token, ContentIdentity identity, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets file info
    /// </summary>
    /// <param name="token">oauth token</param>
    /// <param name="identity"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<ConnectedFile> GetFileInfo(OAuthToken token, ContentIdentity identity, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets list of files and folder infos
    /// </summary>
    /// <param name="token">oauth token</param>
    /// <param name="identity"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<List<ConnectedFileSystemEntry>> GetContentInfoList(OAuthToken token, ContentIdentity identity, CancellationToken cancellationToken = default);
}

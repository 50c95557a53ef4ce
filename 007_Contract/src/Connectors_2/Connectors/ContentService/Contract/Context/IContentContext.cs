using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Garletor.Connectors.Common.Contract.ConnectedInfo;
using Garletor.Connectors.ContentService.Contract;

namespace Garletor.Connectors.ContentService.Contract.Context;

/// <summary>
/// Content context
/// </summary>
[CLSCompliant(true)]
public interface IContentContext
{
    /// <summary>
    /// Gets folder info
    /// </summary>
    /// <param name="identity"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<ConnectedFolder> GetFolderInfo(ContentIdentity identity, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets file info
    /// </summary>
    /// <param name="identity"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<ConnectedFile> GetFileInfo(ContentIdentity identity, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Downloads content
    /// </summary>
    /// <param name="identity"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<Stream> Download(ContentIdentity identity, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets list of file and folder infos
    /// </summary>
    /// <param name="identity"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<List<ConnectedFileSystemEntry>> GetContentInfoList(ContentIdentity identity, CancellationToken cancellationToken = default);

    /// <summary>
    /// Updates content under the file
    /// </summary>
    /// <param name="identity"></param>
    /// <param name="languageCode"></param>
    /// <param name="content"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<ConnectedFile> UpdateContent(ContentIdentity identity, string languageCode, Stream content, CancellationToken cancellationToken = default);
}

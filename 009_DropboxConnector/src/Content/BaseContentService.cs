/*
 * Wraps Dropbox-style HTTP API calls for a connector. Each public method checks the OAuth token
 * and the configuration item, builds a JSON request from the content identity and sends it through
 * the shared client service. It then turns the response into a stream or into connected
 * file-system entries. Folder and file info, folder listing and folder creation go to the
 * configured host URL, while download, thumbnail and upload go to a content host that
 * GetDropboxContentBaseUrl derives from it. Every public method rethrows ConnectorException
 * unchanged and wraps any other exception in a ConnectorException that names the identity.
 */
using Newtonsoft.Json;
using Garletor.Connectors.Common.Contract.Authorization;
using Garletor.Connectors.Common.Contract.Configuration;
using Garletor.Connectors.Common.Contract.ConnectedInfo;
using Garletor.Connectors.Common.Contract.Exception;
using Garletor.Connectors.Common.Extension;
using Garletor.Connectors.ContentService.Contract;
using Garletor.Connectors.Core.Content;
using Garletor.Connectors.DropboxContentService.Client;
using Garletor.Connectors.DropboxContentService.Contracts.Client;
using Garletor.Connectors.DropboxContentService.Contracts.Content;
using Garletor.Connectors.DropboxContentService.Contracts.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Garletor.Connectors.DropboxContentService.Content
{
    /// <summary>
    /// Conversion and URL helpers are protected so derived services can reuse the same entry
    /// mapping and content-host rule.
    /// </summary>
    public class BaseContentService : IDropboxContentService
    {
        /// <summary>
        /// Created once in the constructor from the same configuration item. The access token is
        /// passed explicitly on every request rather than stored here.
        /// </summary>
        protected readonly IDropboxClientService clientService;
        /// <summary>
        /// Checked with IsValid at the start of every public method. Its HostUrl is read on each
        /// call to build endpoints rather than cached.
        /// </summary>
        protected ConfigurationItem configurationItem;

        /// <summary>
        /// Both fields come from the single configuration item passed in, so the client service and
        /// the endpoint URLs share one configuration.
        /// </summary>
        public BaseContentService(ConfigurationItem configurationItem)
        {
            this.configurationItem = configurationItem;
            clientService = new DropboxClientService(configurationItem);
        }

        /// <summary>
        /// Validates credentials before the identity, then picks the export or download endpoint on
        /// the content host from an extension, and returns the response bytes as a stream.
        /// </summary>
        public async Task<Stream> Download(OAuthToken token, ContentIdentity identity, CancellationToken cancellationToken = default)
        {
            if (!token.IsValid() || !configurationItem.IsValid())
            {
               throw new ConnectorAuthenticationException($"Download failed. {identity.Info()} {token.Info()} {configurationItem.Info()}");
            }
            if (identity == null || string.IsNullOrWhiteSpace(identity.Id))
            {
                throw new ConnectorException($"Download failed. fileId is null or empty {identity.Info()} {configurationItem.Info()}");
            }
            try
             {
                string downloadUrl = GetDropboxContentBaseUrl(configurationItem.HostUrl);
                // The extension is taken from ParentId, not from Id, and keeps its leading dot.
                // For example, ParentId "/docs/plan.paper" gives ".paper", and a ParentId with no
                // dot gives the empty string, which is then looked up like any other key.
                int extensionIndex = identity.ParentId.LastIndexOf(".");
                var extension = extensionIndex >= 0 ? identity.ParentId.Substring(extensionIndex) : string.Empty;
                string endPoint = string.Empty;
                // Extensions found in ExtensionMap are sent to the export endpoint. All others are
                // sent to the plain download endpoint under the same base URL.
                if (ExtensionMap.Extensions.ContainsKey(extension))
                {
                   endPoint = $"{downloadUrl}/export";
                }
                else
                {
                    endPoint = $"{downloadUrl}/download";
                }
                // The request carries only the path, filled from identity.Id. It is serialized to
                // JSON and handed to the client service together with the chosen endpoint.
                string json = JsonHelper.Serialize(new DropboxPathHeader() { Path = identity.Id }, false);

                return (ContentHelper.BytesToStream(await clientService.Download(token.AccessToken, json, endPoint, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)));
            }
            catch (ConnectorException) {
                throw;
            }
            catch (System.Exception e)
            {
                throw new ConnectorException($"Download failed. {identity.Info()} {configurationItem.Info()}", e);
            }
        }

        /// <summary>
        /// Follows the same checks and error wrapping as Download, but always calls get_thumbnail
        /// on the content host.
        /// </summary>
        public async Task<Stream> DownloadThumbnail(OAuthToken token, ContentIdentity identity, CancellationToken cancellationToken = default)
        {
            if (!token.IsValid() || !configurationItem.IsValid())
            {
                throw new ConnectorAuthenticationException($"Download thumbnail failed. {identity.Info()} {token.Info()} {configurationItem.Info()}");
            }
            if (identity == null || string.IsNullOrWhiteSpace(identity.Id))
            {
                throw new ConnectorException($"Download thumbnail failed. FileId is null or empty {identity.Info()} {configurationItem.Info()}");
            }
            try
            {
                string downloadUrl = GetDropboxContentBaseUrl(configurationItem.HostUrl);
                string endPoint = $"{downloadUrl}/get_thumbnail";
                // The thumbnail request is fixed to JPEG, the w256h256 size and strict mode, so
                // callers cannot ask for another size or format. It is serialized with JsonConvert
                // directly rather than JsonHelper.
                string json = JsonConvert.SerializeObject(new DropboxThumbnailHeader() { Path = identity.Id, Format = "jpeg", Size = "w256h256", Mode = "strict" });

                return (ContentHelper.BytesToStream(await clientService.Download(token.AccessToken, json, endPoint, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)));
            }
            catch (ConnectorException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new ConnectorException($"Download thumbnail failed. {identity.Info()} {configurationItem.Info()}", e);
            }
        }

        public async Task<ConnectedFolder> GetFolderInfo(OAuthToken token, ContentIdentity identity, CancellationToken cancellationToken = default)
        {
            if (!token.IsValid() || !configurationItem.IsValid())
            {
                throw new ConnectorAuthenticationException($"GetFolderInfo failed. {identity.Info()} {token.Info()} {configurationItem.Info()}");
            }
            if (identity == null || string.IsNullOrWhiteSpace(identity.Id))
            {
                throw new ConnectorException($"GetFolderInfo failed. folderId is null or empty. {identity.Info()} {configurationItem.Info()}");
            }
            try
            {
                // Metadata endpoints use HostUrl as it is, unlike the content endpoints that go
                // through GetDropboxContentBaseUrl.
                string endPoint = $"{configurationItem.HostUrl}/get_metadata";
                string status = JsonHelper.Serialize(new DropboxPathHeader() { Path = identity.Id }, false);
                Entry entry = JsonHelper.Deserialize<Entry>(await clientService.GetMetadata(token.AccessToken, status, endPoint, cancellationToken).ConfigureAwait(continueOnCapturedContext: false), false);
                // get_metadata can describe either a folder or a file. The as cast yields null
                // instead of throwing when the id names a file.
                return ConvertToSystemEntry(entry) as ConnectedFolder;
            }
            catch (ConnectorException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new ConnectorException($"GetFolderInfo failed. {identity.Info()} {configurationItem.Info()}", e);
            }
        }

        public async Task<ConnectedFile> GetFileInfo(OAuthToken token, ContentIdentity identity, CancellationToken cancellationToken = default)
        {
            if (!token.IsValid() || !configurationItem.IsValid())
            {
                throw new ConnectorAuthenticationException($"GetFileInfo failed. {identity.Info()} {token.Info()} {configurationItem.Info()}");
            }
            if (identity == null || string.IsNullOrWhiteSpace(identity.Id))
            {
                throw new ConnectorException($"GetFileInfo failed. fileId is null or empty. {identity.Info()} {configurationItem.Info()}");
            }
            try
            {
                string endPoint = $"{configurationItem.HostUrl}/get_metadata";
                string status = JsonHelper.Serialize(new DropboxPathHeader() { Path = identity.Id }, false);
                Entry entry = JsonHelper.Deserialize<Entry>(await clientService.GetMetadata(token.AccessToken, status, endPoint, cancellationToken).ConfigureAwait(continueOnCapturedContext: false), false);
                // Mirrors GetFolderInfo. If the id names a folder, the cast returns null rather
                // than raising an error.
                return ConvertToSystemEntry(entry) as ConnectedFile;
            }
            catch (ConnectorException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw new ConnectorException($"GetFileInfo failed. {identity.Info()} {configurationItem.Info()}", ex);
            }
        }

        public async Task<List<ConnectedFileSystemEntry>> GetContentInfoList(OAuthToken token, ContentIdentity identity = null, CancellationToken cancellationToken = default)
        {
            if (!token.IsValid() || !configurationItem.IsValid())
            {
                throw new ConnectorAuthenticationException($"GetContentInfoList failed. {identity.Info()} {token.Info()} {configurationItem.Info()}");
            }
            // A null identity or a null Id becomes an empty path, which list_folder treats as the
            // root folder. A whitespace-only Id is not replaced and is sent as it is.
            if (identity?.Id == null)
            {
                identity = new ContentIdentity()
                {
                    Id = string.Empty
                };
            }
            try
            {
                List<ConnectedFileSystemEntry> contentFileSystemEntries = new List<ConnectedFileSystemEntry>();
                string endPoint = $"{configurationItem.HostUrl}/list_folder";
                string status = JsonHelper.Serialize(new DropboxPathHeader() { Path = identity.Id }, false);
                EntityList entries = JsonHelper.Deserialize<EntityList>(await clientService.GetMetadata(token.AccessToken, status, endPoint, cancellationToken).ConfigureAwait(continueOnCapturedContext: false), false);
                contentFileSystemEntries.AddRange(ConvertListToSystemEntry(entries));
                // Paging: each response carries a cursor and a HasMore flag. While more is
                // reported, the latest cursor is posted to list_folder/continue and each page is
                // appended in order. For example, a folder returned in three pages costs one
                // list_folder call and two continue calls.
                while (entries.HasMore)
                {
                    endPoint = $"{configurationItem.HostUrl}/list_folder/continue";
                    status = JsonHelper.Serialize(new DropboxCursorHeader() { Cursor = entries.Cursor }, false);
                    entries = JsonHelper.Deserialize<EntityList>(await clientService.GetMetadata(token.AccessToken, status, endPoint, cancellationToken).ConfigureAwait(continueOnCapturedContext: false), false);
                    contentFileSystemEntries.AddRange(ConvertListToSystemEntry(entries));
                }
                return contentFileSystemEntries;
            }
            catch (ConnectorException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                // This message names the operation GetFolderOrFileList and omits the configuration
                // details that the other methods include.
                throw new ConnectorException($"GetFolderOrFileList failed. {identity.Info()}", e);
            }
        }

        public async Task<ConnectedFile> UpdateContent(OAuthToken token, ContentIdentity identity, string languageFileName, Stream content, CancellationToken cancellationToken = default)
        {
            if (!token.IsValid() || !configurationItem.IsValid())
            {
                throw new ConnectorAuthenticationException($"UpdateContent failed. {identity.Info()} {token.Info()} {configurationItem.Info()}");
            }
            try
            {
                // The check sits inside the try block, so its ConnectorException passes through
                // the first catch unchanged.
                if (string.IsNullOrEmpty(identity.Path))
                {
                    throw new ConnectorException($"UpdateContent failed. Path is null or empty. {configurationItem.Info()}");
                }
                string downloadUrl = GetDropboxContentBaseUrl(configurationItem.HostUrl);
                string upLoadend = $"{downloadUrl}/upload";
                // The upload goes to the content host. Overwrite mode replaces an existing file at
                // identity.Path, and Autorename is set as well. languageFileName is used only in
                // the error message below.
                string upload = JsonHelper.Serialize(new DropboxUploadHeader() { Path = identity.Path, Mode = "overwrite", Autorename = true }, false);
                Entry entry = JsonHelper.Deserialize<Entry>(await clientService.Upload(token.AccessToken, upload, upLoadend, content, cancellationToken).ConfigureAwait(continueOnCapturedContext: false), false);
                // The upload response is mapped like any metadata entry. The cast gives null if
                // the result is not a file.
                return ConvertToSystemEntry(entry) as ConnectedFile;
            }
            catch (ConnectorException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new ConnectorException($"UpdateContent failed. languageCode={languageFileName}{identity.Info()} {configurationItem.Info()}", e);
            }
        }

        public async Task<ConnectedFileSystemEntry> CreateNewFolder(OAuthToken token, ContentIdentity identity, CancellationToken cancellation = default)
        {
            if (!token.IsValid() || !configurationItem.IsValid())
            {
                throw new ConnectorAuthenticationException($"CreateNewFolder failed. {identity.Info()} {token.Info()} {configurationItem.Info()}");
            }
            if (string.IsNullOrWhiteSpace(identity.Path))
            {
                throw new ConnectorException($"CreateNewFolder failed. Path is null or empty. {identity.Info()} {configurationItem.Info()}");
            }
            try
            {
                // create_folder_v2 is sent through GetMetadata like the other JSON-only calls. Its
                // response wraps the created folder in a Metadata object.
                string endpoint = $"{configurationItem.HostUrl}/create_folder_v2";
                string request = JsonHelper.Serialize(new DropboxPathHeader() { Path = identity.Path }, false);
                FolderEntity result = JsonHelper.Deserialize<FolderEntity>(await clientService.GetMetadata(token.AccessToken, request, endpoint, default(CancellationToken)).ConfigureAwait(continueOnCapturedContext: false), false);
                // Here FullName is set to the display path, whereas the converters below set
                // FullName to the bare name.
                return new ConnectedFolder(result.Metadata.Name)
                {
                    Id = result.Metadata.Id,
                    FullName = result.Metadata.PathDisplay
                };
            }
            catch (ConnectorException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new ConnectorException($"CreateNewFolder failed. ContentIdentity {identity.Info()} {configurationItem.Info()}", e);
            }
        }

        /// <summary>
        /// Maps one metadata entry by its Tag: "folder" gives a ConnectedFolder and anything else
        /// gives a ConnectedFile. Files that carry export info get their name rewritten to the
        /// export extension.
        /// </summary>
        protected ConnectedFileSystemEntry ConvertToSystemEntry(Entry entry)
        {
            if (entry != null && entry.Tag == "folder")
            {
                string parentId = null;
                if (!string.IsNullOrWhiteSpace(entry?.PathDisplay))
                {
                    // The parent is the display path with its last segment cut off, trailing slash
                    // kept. For example, "/a/b/c" splits into "", "a", "b", "c", and removing the
                    // 1-character "c" from the 6-character path leaves "/a/b/". A top-level "/c"
                    // gives "/".
                    string[] splitParentIds = entry.PathDisplay.Split(new string[] { "/" }, StringSplitOptions.None);
                    parentId = entry.PathDisplay.Substring(0, entry.PathDisplay.Length - splitParentIds[splitParentIds.Length - 1].Length);
                }
                return new ConnectedFolder(entry?.Name)
                {
                    FullName = entry?.Name,
                    Id = entry.Id,
                    ParentId = parentId
                };
            }
            else if (entry.ExportInfo != null)
            {
                // The extension is taken from the last dot of the name and swapped for the export
                // format. For example, Name "Notes.paper" with ExportAs "docx" becomes
                // "Notes.docx". Replace swaps every occurrence of that extension text in the name,
                // not only the final one.
                string originalExtension = entry.Name.Substring(entry.Name.LastIndexOf("."));
                string updateName = entry.Name.Replace(originalExtension, "." + entry.ExportInfo.ExportAs);
                // For files, ParentId holds the file's own display path rather than its folder's.
                // A missing Size becomes 0 and a missing ServerModified becomes DateTime.MinValue.
                return new ConnectedFile(updateName)
                {
                    FullName = updateName,
                    Id = entry?.Id,
                    ParentId = entry?.PathDisplay,
                    MimeType = null,
                    Size = (long)(entry?.Size ?? 0),
                    LastWriteTime = (entry?.ServerModified ?? DateTime.MinValue)
                };
            }
            // Ordinary files keep their server name unchanged and use the same ParentId, size and
            // time defaults as exported files.
            return new ConnectedFile(entry?.Name)
            {
                FullName = entry?.Name,
                Id = entry?.Id,
                ParentId = entry?.PathDisplay,
                MimeType = null,
                Size = (long)(entry?.Size ?? 0),
                LastWriteTime = (entry?.ServerModified ?? DateTime.MinValue)
            };
        }

        /// <summary>
        /// Applies the same folder and file mapping to each listed entry in order, but without the
        /// export renaming. A null entry fails the folder test and becomes a ConnectedFile with
        /// null name, id and parent, size 0 and a MinValue time.
        /// </summary>
        protected List<ConnectedFileSystemEntry> ConvertListToSystemEntry(EntityList entities)
        {
            List<ConnectedFileSystemEntry> results = new List<ConnectedFileSystemEntry>();
            foreach (Entry entry in entities.Entries)
            {
                if (entry != null && entry.Tag == "folder")
                {
                    string parentId = null;
                    if (!string.IsNullOrWhiteSpace(entry?.PathDisplay))
                    {
                        string[] splitParentIds = entry.PathDisplay.Split(new string[] { "/" }, StringSplitOptions.None);
                        parentId = entry.PathDisplay.Substring(0, entry.PathDisplay.Length - splitParentIds[splitParentIds.Length - 1].Length);
                    }
                    results.Add(new ConnectedFolder(entry?.Name)
                    {
                        FullName = entry?.Name,
                        Id = entry.Id,
                        ParentId = parentId
                    });
                }
                else
                {
                    results.Add(new ConnectedFile(entry?.Name)
                    {
                        FullName = entry?.Name,
                        Id = entry?.Id,
                        ParentId = entry?.PathDisplay,
                        MimeType = null,
                        Size = (long)(entry?.Size ?? 0),
                        LastWriteTime = (entry?.ServerModified ?? DateTime.MinValue),
                    });
                }
            }
            return results;
        }

        protected string GetDropboxContentBaseUrl(string dropboxMetadataBaseUrl)
        {
            Uri uri = new Uri(dropboxMetadataBaseUrl);
            string[] segments = uri.Host.Split('.');
            // Only DNS host names are rewritten. IPv4 or IPv6 hosts are rejoined unchanged.
            if (uri.HostNameType == UriHostNameType.Dns) segments[0] = "content";
            string host = string.Join(".", segments);
            string dropboxContentBaseUrl = string.Format("{0}://{1}{2}", uri.Scheme, uri.IsDefaultPort ? host : host + ":" + uri.Port, uri.LocalPath);

            return dropboxContentBaseUrl;
        }
    }
}

/*
 * Implements IContentProvider on top of a Dropbox content service Context. The constructor turns
 * the configuration into an AuthenticationEntity and hands it to that context.
 * EnsureAuthentication can later replace the Token on that same entity. Every lookup wraps the
 * framework id in a JSON SystemIdentity inside a ContentIdentity. Single-item results first get
 * their ParentId resolved through SetParentId, then are converted by ContentExtensions. Failures
 * come back as ConnectorException carrying the id, or as SystemException for authentication.
 */
using Newtonsoft.Json;
using Garletor.Connectors.Common.Contract.Authorization;
using Garletor.Connectors.Common.Contract.ConnectedInfo;
using Garletor.Connectors.Common.Contract.Configuration;
using Garletor.Connectors.Common.Contract.Exception;
using Garletor.Connectors.ContentService.Contract;
using Garletor.Connectors.ContentService.Contract.Context;
using Garletor.Connectors.DropboxContentService.Context;
using Garletor.Connectors.DropboxContentService.Contracts.Context;
using Garletor.Connectors.DropboxContentService.Contracts.Models;
using Garletor.Connectors.Tridion.DropboxConnector.Configuration;
using Garletor.Connectors.Tridion.DropboxConnector.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Logging;

namespace Garletor.Connectors.Tridion.DropboxConnector.Data
{
    public class ContentProvider : IContentProvider
    {
        private readonly IContext context;
        private readonly IConnectorLogger logger;
        private readonly IDropboxConnectorConfiguration configuration;

        public ContentProvider(IDropboxConnectorConfiguration configuration, IConnectorLogger logger)
        {
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));

            // The entity must exist before the Context is created, because the context is
            // constructed from it.
            AuthenticationEntity = GetAuthenticationEntity(configuration);
            context = new Context(AuthenticationEntity);
        }

        private AuthenticationEntity AuthenticationEntity { get; }

        /// <summary>
        /// Asks the service whether the current access token is accepted. If it is rejected, or the
        /// token itself reports invalid, refreshes using the refresh token from configuration, not
        /// the current token's, and stores the result. Any failure, including cancellation,
        /// surfaces as SystemException.
        /// </summary>
        public async Task EnsureAuthentication(CancellationToken cancellationToken = default)
        {
            try
            {
                bool auth = await context.IsAuthenticated(AuthenticationEntity.Token.AccessToken, cancellationToken)
                               .ConfigureAwait(false);

                if (auth == false || !AuthenticationEntity.Token.IsValid())
                {
                    var token = await context.RefreshToken(configuration.RefreshToken, cancellationToken).ConfigureAwait(false);

                    AuthenticationEntity.Token = token;
                }
            }
            catch (Exception e)
            {
                throw new SystemException("Authentication failed.", e);
            }
        }

        /// <summary>
        /// Resolves the file's ParentId to the parent folder's id (or "/") before conversion, so
        /// ToDropboxFile builds the parent identity from that value.
        /// </summary>
        public async Task<IEntity> GetFile(IEntityIdentity fileIdentity, CancellationToken cancellationToken = default)
        {
            try
            {
                string systemId = JsonConvert.SerializeObject(new SystemIdentity() { Id = fileIdentity.Id });

                var contentIdentity = new ContentIdentity() { Id = systemId };

                var file = await context.GetFileInfo(contentIdentity, cancellationToken).ConfigureAwait(false);
                // SetParentId makes its own folder lookup without the cancellation token.
                file.ParentId = await SetParentId(file).ConfigureAwait(false);

                return file.ToDropboxFile(fileIdentity);
            }
            catch (Exception e)
            {
                throw new ConnectorException("GetFile fileId=" + fileIdentity.Id, e);
            }
        }

        public async Task<IEntity> GetFolder(IEntityIdentity folderIdentity, CancellationToken cancellationToken = default)
        {
            try
            {
                string systemId = JsonConvert.SerializeObject(new SystemIdentity() { Id = folderIdentity.Id });

                var contentIdentity = new ContentIdentity() { Id = systemId };

                var folder = await context.GetFolderInfo(contentIdentity, cancellationToken).ConfigureAwait(false);
                folder.ParentId = await SetParentId(folder).ConfigureAwait(false);

                return folder.ToDropboxFolder(folderIdentity);
            }
            catch (Exception e)
            {
                throw new ConnectorException("GetFolder folderId=" + folderIdentity.Id, e);
            }
        }

        /// <summary>
        /// The identity id is wrapped as a SystemIdentity; entries whose Id contains an apostrophe
        /// are dropped before conversion.
        /// </summary>
        public async Task<List<IEntity>> GetContents(IEntityIdentity parentIdentity, CancellationToken cancellationToken = default)
        {
            try
            {
                string systemId = JsonConvert.SerializeObject(new SystemIdentity() {Id = parentIdentity.Id});

                var contentIdentity = new ContentIdentity() { Id = systemId };

                var entries = await context.GetContentInfoList(contentIdentity, cancellationToken)
                    .ConfigureAwait(false);
                var filteredEntries = entries.ToList().ExceptWhere(x => x.Id.Contains("'"));

                return filteredEntries.ToFrameworkEntities(parentIdentity);
            }
            catch (Exception e)
            {
                throw new ConnectorException("GetContents ParentFolderId=" + parentIdentity.Id, e);
            }
        }

        /// <summary>
        /// A ContentIdentity with a null Id requests the root listing; parentIdentity only supplies
        /// namespace and locale to the results and the error message.
        /// </summary>
        public async Task<List<IEntity>> GetRootContents(IEntityIdentity parentIdentity, CancellationToken cancellationToken = default)
        {
            try
            {
                var contentIdentity = new ContentIdentity() {Id = null};

                var entries = await context.GetContentInfoList(contentIdentity, cancellationToken).ConfigureAwait(false);
                var filteredEntries = entries.ToList().ExceptWhere(x => x.Id.Contains("'"));

                return filteredEntries.ToFrameworkEntities(parentIdentity);
            }
            catch (Exception e)
            {
                throw new ConnectorException("GetRootContents ParentFolderId=" + parentIdentity.Id, e);
            }
        }

        /// <summary>
        /// The entity id and display path are serialized as a nested ContentIdentity, not a
        /// SystemIdentity. The outer ContentIdentity's Context is set to the enum member's name.
        /// </summary>
        public async Task<Stream> Download(string entityId, string displayPath, DownloadContextType contextType, CancellationToken cancellationToken = default)
        {
            try
            {
                string systemId = JsonConvert.SerializeObject(new ContentIdentity() { Id = entityId, ParentId = displayPath });

                var contentIdentity = new ContentIdentity() { Context = contextType.ToString(), Id = systemId};

                return await context.Download(contentIdentity, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                throw new ConnectorException("Download entityId=" + entityId, e);
            }
        }

        /// <summary>
        /// Maps configuration straight into the context's types: a bearer token with no scope,
        /// using the configured access and refresh tokens.
        /// </summary>
        private static AuthenticationEntity GetAuthenticationEntity(IDropboxConnectorConfiguration connectorConfiguration)
        {
            var configurationItem = new ConfigurationItem()
            {
                ClientId = connectorConfiguration.ClientId,
                ClientSecret = connectorConfiguration.ClientSecret,
                HostUrl = connectorConfiguration.HostUrl,
                BearerTokenUrl = connectorConfiguration.BearerTokenUrl,
                DisconnectUrl = connectorConfiguration.DisconnectUrl
            };

            var token = new OAuthToken()
            {
                AccessToken = connectorConfiguration.AccessToken,
                RefreshToken = connectorConfiguration.RefreshToken,
                Scope = null,
                TokenType = "bearer"
            };

            
            return new AuthenticationEntity() { Configuration = configurationItem, Token = token};
        }


        /// <summary>
        /// Turns a path-style ParentId into the parent folder's id. For a file at "/a/b/c.jpg", the
        /// ParentId is cut to "/a/b/" (this also mutates the entry), then to "/a/b" for the lookup.
        /// For a folder whose ParentId is "/a/b/", the trailing slash is removed to get "/a/b". The
        /// folder found is asked for its SystemIdentity Id. For a root item such as "/c.jpg", the
        /// cut gives "/", so "/" is returned with no lookup.
        /// </summary>
        private async Task<string> SetParentId(ConnectedFileSystemEntry entry)
        {
            if (entry is ConnectedFile)
            {
                entry.ParentId = entry.ParentId.Substring(0, entry.ParentId.LastIndexOf("/", StringComparison.Ordinal) + 1);
            }

            if (!entry.ParentId.Equals("/", StringComparison.Ordinal))
            {
                var contentIdentity = new ContentIdentity();

                if (entry is ConnectedFile)
                {
                    string id = entry.ParentId.Substring(0, entry.ParentId.LastIndexOf("/", StringComparison.Ordinal));
                    contentIdentity.Id = JsonConvert.SerializeObject(new SystemIdentity() { Id = id});
                }
                else
                {
                    contentIdentity.Id = JsonConvert.SerializeObject(new SystemIdentity() { Id = entry.ParentId.Remove(entry.ParentId.Length - 1) });
                }
                var folder = await context.GetFolderInfo(contentIdentity).ConfigureAwait(false);

                var parentSysId = 
                    JsonConvert.DeserializeObject<SystemIdentity>(folder.Id);

                return parentSysId.Id;
            }

            return entry.ParentId;
        }
    }
}

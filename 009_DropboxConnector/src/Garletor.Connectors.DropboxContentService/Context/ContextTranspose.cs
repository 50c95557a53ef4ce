/*
 * Adapts the Dropbox content service to the IContext contract. Each public operation checks the
 * configuration and token first, then delegates to the service; ConnectorException passes through
 * unchanged and any other exception is wrapped in one with diagnostic context. Listing and info
 * calls replace each item's Id with an encoded identity that carries the service id, parent id, a
 * display name and the original full name. Download, GetFileInfo, GetFolderInfo, UpdateContent and
 * non-root listing decode that identity again, so callers must pass back Ids produced here.
 * Authenticate stores the token on AuthenticationEntity and Disconnect sets the entity to null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Garletor.Connectors.Common.Contract.Authorization;
using Garletor.Connectors.Common.Contract.Configuration;
using Garletor.Connectors.Common.Contract.ConnectedInfo;
using Garletor.Connectors.Common.Contract.Exception;
using Garletor.Connectors.Common.Contract.Feature;
using Garletor.Connectors.Common.Extension.Identity;
using Garletor.Connectors.ContentService.Contract;
using Garletor.Connectors.DropboxContentService.Contracts.Context;
using Garletor.Connectors.DropboxContentService.Contracts.Models;
using Garletor.Connectors.DropboxContentService.Content;

namespace Garletor.Connectors.DropboxContentService.Context
{
    /// <summary>
    /// Holds one connection's credentials and a content service built from them, and translates
    /// between encoded identities and service calls.
    /// </summary>
    public class ContextTranspose : IContext
    {
        /// <summary>
        /// Shared state read by every operation; Authenticate replaces its Token, and Disconnect
        /// sets the whole entity to null, after which IsAuthenticated() returns false.
        /// </summary>
        public AuthenticationEntity AuthenticationEntity { get; protected set; }
        /// <summary>
        /// Built once from the configuration in the constructor and never replaced, so later
        /// changes to AuthenticationEntity.Configuration do not reach it.
        /// </summary>
        private readonly DropboxDefaultContentService contentService;
        /// <summary>
        /// Starts as an empty list and is replaced only when the second constructor receives a
        /// non-null list.
        /// </summary>
        private readonly List<ConfigurationFeatureItem> featureTypeList = new List<ConfigurationFeatureItem>();

        /// <summary>
        /// A call with only the entity binds to this overload rather than the one with an optional
        /// list; both read authenticationEntity.Configuration, so a null entity fails at
        /// construction.
        /// </summary>
        public ContextTranspose(AuthenticationEntity authenticationEntity)
        {
            AuthenticationEntity = authenticationEntity;
            contentService = new DropboxDefaultContentService(authenticationEntity.Configuration);
        }

        /// <summary>
        /// Same as the first constructor, but lets a caller supply a feature list; passing null
        /// keeps the default empty list.
        /// </summary>
        public ContextTranspose(AuthenticationEntity authenticationEntity, List<ConfigurationFeatureItem> featureTypeList = null)
        {
            AuthenticationEntity = authenticationEntity;
            contentService = new DropboxDefaultContentService(authenticationEntity.Configuration);
            if (featureTypeList != null) this.featureTypeList = featureTypeList;
        }

        public async Task<OAuthToken> Authenticate(string code, Uri returnUri, CancellationToken cancellationToken = default)
        {
            // Checks run in order (entity, configuration, code), so a missing entity is reported
            // before anything else is read from it.
            if (AuthenticationEntity == null) throw new ConnectorAuthenticationException($"Authenticate. Configuration is null or empty");

            if (!AuthenticationEntity.Configuration.IsValid()) throw new ConnectorAuthenticationException($"Authenticate. Configuration is not valid {AuthenticationEntity.Configuration.Info()}");

            if (string.IsNullOrWhiteSpace(code)) throw new ConnectorException($"Authenticate. Code is null or empty. {AuthenticationEntity.Configuration.Info()}");

            try
            {
                // Exchanges the authorization code for a token through the content service.
                var result = await contentService.Authenticate(code, returnUri, cancellationToken).ConfigureAwait(false);

                // Storing the token on the shared entity is what lets the other operations use it;
                // without this they would still see the old token.
                AuthenticationEntity.Token = result;
                return result;
            }
            catch (ConnectorException)
            {
                // Connector errors already carry context, so they propagate unchanged; only other
                // exception types are wrapped in the catch below.
                throw;
            }
            catch (Exception ex)
            {
                // The message includes the code, the return URI and the token summary to help
                // trace a failed exchange.
                throw new ConnectorException($"Authenticate code={code} returnUri={returnUri} {AuthenticationEntity.Token.Info()}", ex);
            }
        }

        public async Task<bool> IsAuthenticated(string accessToken, CancellationToken cancellationToken = default)
        {
            // Only the argument is checked here; the configuration is not validated before
            // delegating.
            if (string.IsNullOrWhiteSpace(accessToken)) throw new ConnectorAuthenticationException($"IsAuthenticated failed. Invalid configuration. {AuthenticationEntity.Configuration.Info()}");
            return await contentService.IsAuthenticated(accessToken, cancellationToken).ConfigureAwait(false);
        }

        public async Task<OAuthToken> RefreshToken(string refreshToken, CancellationToken cancellationToken = default)
        {
            // Refreshes with an explicit refresh token and returns the result without storing it
            // on AuthenticationEntity.
            if (string.IsNullOrWhiteSpace(refreshToken)) throw new ConnectorAuthenticationException($"RefreshToken failed. Invalid configuration. {AuthenticationEntity.Configuration.Info()}");
            return await contentService.RefreshToken(refreshToken, cancellationToken).ConfigureAwait(false);
        }

        public async Task Disconnect(CancellationToken cancellationToken = default)
        {
            // The configuration must be valid even to disconnect; an invalid one throws before the
            // token is looked at.
            if (!AuthenticationEntity.Configuration.IsValid()) throw new ConnectorAuthenticationException($"Disconnect. Configuration invalid. {AuthenticationEntity.Configuration.Info()}");

            try
            {
                // The service disconnect is called only when the stored token is valid; with an
                // invalid token the entity is still cleared below.
                if (AuthenticationEntity.Token.IsValid()) await contentService.Disconnect(AuthenticationEntity.Token, cancellationToken).ConfigureAwait(false);

                // Clearing the entity ends the session; IsAuthenticated() then reports false.
                AuthenticationEntity = null;
            }
            catch (ConnectorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ConnectorAuthenticationException($"Disconnect. Error. {AuthenticationEntity?.Configuration.Info()}", ex);
            }
        }

        public async Task<Stream> Download(ContentIdentity identity, CancellationToken cancellationToken = default)
        {
            if (!AuthenticationEntity.Configuration.IsValid()) throw new ConnectorAuthenticationException($"Download failed. Invalid configuration. {AuthenticationEntity.Configuration.Info()}");
            if (!AuthenticationEntity.Token.IsValid()) throw new ConnectorAuthenticationException($"Download failed. Invalid token. {AuthenticationEntity.Token.Info()}");
            try
            {
                // The incoming Id is an encoded identity from the listing methods; decoding
                // restores the service id and the names it carried.
                var decodedId = ConnectedSystemIdentityHelper.Decode(identity.Id);
                // The decoded Name becomes the Path handed to the service.
                var tmpIdentity = new ContentIdentity { Id = decodedId.Id, Context = decodedId.Context, ParentId = decodedId.ParentId, Path = decodedId.Name };

                DownloadContextType downloadContextType;
                // The download kind comes from the original identity's Context, not the decoded
                // one. If parsing fails, the out value is the enum's zero value, and the switch
                // picks whichever case matches it.
                Enum.TryParse(identity.Context, out downloadContextType);

                // Only Thumbnail fetches a preview; Asset and every other value download the full
                // content.
                switch (downloadContextType)
                {
                    case DownloadContextType.Asset:
                        return await contentService.Download(AuthenticationEntity.Token, tmpIdentity, cancellationToken).ConfigureAwait(false);
                    case DownloadContextType.Thumbnail:
                        return await contentService.DownloadThumbnail(AuthenticationEntity.Token, tmpIdentity, cancellationToken).ConfigureAwait(false);
                    default:
                        return await contentService.Download(AuthenticationEntity.Token, tmpIdentity, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (ConnectorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ConnectorException($"Download failed. {identity.Info()} {AuthenticationEntity.Configuration.Info()}", ex);
            }
        }

        /// <inheritdoc cref="IContentContext.GetContentInfoList"/>
        public async Task<List<ConnectedFileSystemEntry>> GetContentInfoList(ContentIdentity identity, CancellationToken cancellationToken = default)
        {
            if (!AuthenticationEntity.Configuration.IsValid()) throw new ConnectorAuthenticationException($"GetContentInfoList failed. Invalid Configuration. {AuthenticationEntity.Configuration.Info()}");
            try
            {
                // An empty Id means the root listing: the identity is passed through as is, with
                // nothing to decode.
                if (string.IsNullOrEmpty(identity.Id))
                {
                    var connectedFileSystemEntries = await contentService.GetContentInfoList(AuthenticationEntity.Token, identity).ConfigureAwait(false);

                    foreach (var connectedFileSystemEntry in connectedFileSystemEntries)
                    {
                        string fileName = connectedFileSystemEntry.FullName;
                        // Only files are considered for extension mapping; folders keep their
                        // FullName as the display name.
                        if (connectedFileSystemEntry is ConnectedFile)
                        {
                            var connectedFileTypeEntry = connectedFileSystemEntry as ConnectedFile;
                            if (CheckIfNativeFile(connectedFileTypeEntry.FullName))
                            {
                                // The extension text runs from the last dot to the end and
                                // includes the dot, e.g. "plan.abc" gives ".abc", which is the
                                // form the map keys are checked in.
                                var connectedFileType = connectedFileTypeEntry.FullName.Substring(connectedFileTypeEntry.FullName.LastIndexOf("."));
                                var connectedGarletorTempType = ExtensionMap.Extensions[connectedFileType];
                                // The mapped extension replaces the original text in the display
                                // name, while Context below still keeps the unaltered FullName.
                                fileName = connectedFileTypeEntry.FullName.Replace(connectedFileType, connectedGarletorTempType);
                            }
                        }
                        // Name holds the possibly remapped display name and Context the original
                        // full name; UpdateContent later compares the two to tell whether a remap
                        // happened.
                        var encodedId = ConnectedSystemIdentityHelper.Encode(new ConnectedSystemIdentity { Id = connectedFileSystemEntry.Id, ParentId = connectedFileSystemEntry.ParentId, Name = fileName, Context = connectedFileSystemEntry.FullName });
                        // The entry's Id is overwritten in place, so the returned list carries
                        // encoded ids that callers pass back to the other methods.
                        connectedFileSystemEntry.Id = encodedId;
                    }
                    return connectedFileSystemEntries;
                }

                // For a subfolder, only the decoded service id is used to list its children; the
                // other decoded fields are dropped.
                var decodedId = ConnectedSystemIdentityHelper.Decode(identity.Id);
                var tmpIdentity = new ContentIdentity { Id = decodedId.Id };

                var connectedFileSystemEntriesSubList = await contentService.GetContentInfoList(AuthenticationEntity.Token, tmpIdentity, cancellationToken).ConfigureAwait(false);
                // Children get the same display-name mapping and id encoding as the root entries,
                // so ids stay encoded at every depth.
                foreach (var connectedFileSystemEntry in connectedFileSystemEntriesSubList)
                {
                    string fileName = connectedFileSystemEntry.FullName;
                    if (connectedFileSystemEntry is ConnectedFile)
                    {
                        var connectedFileTypeEntry = connectedFileSystemEntry as ConnectedFile;
                        if (CheckIfNativeFile(connectedFileTypeEntry.FullName))
                        {
                            var connectedFileType = connectedFileTypeEntry.FullName.Substring(connectedFileTypeEntry.FullName.LastIndexOf("."));
                            var connectedGarletorTempType = ExtensionMap.Extensions[connectedFileType];
                            fileName = connectedFileTypeEntry.FullName.Replace(connectedFileType, connectedGarletorTempType);
                        }
                    }
                    var encodedId = ConnectedSystemIdentityHelper.Encode(new ConnectedSystemIdentity { Id = connectedFileSystemEntry.Id, ParentId = connectedFileSystemEntry.ParentId, Name = fileName, Context = connectedFileSystemEntry.FullName });
                    connectedFileSystemEntry.Id = encodedId;
                }

                return connectedFileSystemEntriesSubList;
            }
            catch (ConnectorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ConnectorException($"GetContentInfoList failed. {identity.Info()} {AuthenticationEntity.Configuration.Info()}", ex);
            }
        }

        /// <inheritdoc cref="IContentContext.GetFileInfo(ContentIdentity, CancellationToken)"/>
        public async Task<ConnectedFile> GetFileInfo(ContentIdentity identity, CancellationToken cancellationToken = default)
        {
            if (!AuthenticationEntity.Configuration.IsValid()) throw new ConnectorAuthenticationException($"GetFileInfo failed. Invalid configuration. {AuthenticationEntity.Configuration.Info()}");
            if (!AuthenticationEntity.Token.IsValid()) throw new ConnectorAuthenticationException($"GetFileInfo failed. Invalid token. {AuthenticationEntity.Token.Info()}");

            try
            {
                // Decoding must succeed before any service call; a malformed Id ends in the
                // wrapping catch as a ConnectorException.
                var decodedId = ConnectedSystemIdentityHelper.Decode(identity.Id);

                var tmpIdentity = new ContentIdentity { Id = decodedId.Id };

                var connectedFileInfo = await contentService.GetFileInfo(AuthenticationEntity.Token, tmpIdentity, cancellationToken).ConfigureAwait(false);

                // Name comes from the decoded incoming identity rather than from the service
                // result, so a display name remapped during listing survives this round trip.
                var encodedId = ConnectedSystemIdentityHelper.Encode(new ConnectedSystemIdentity { Id = connectedFileInfo.Id, ParentId = connectedFileInfo.ParentId, Name = decodedId.Name, Context = connectedFileInfo.FullName });
                connectedFileInfo.Id = encodedId;
                return connectedFileInfo;
            }
            catch (ConnectorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ConnectorException($"GetFileInfo failed.{identity.Info()} {AuthenticationEntity.Configuration.Info()}", ex);
            }
        }

        /// <inheritdoc cref="IContentContext.GetFolderInfo(ContentIdentity, CancellationToken)"/>
        public async Task<ConnectedFolder> GetFolderInfo(ContentIdentity identity, CancellationToken cancellationToken = default)
        {
            if (!AuthenticationEntity.Configuration.IsValid()) throw new ConnectorAuthenticationException($"GetFolderInfo failed. Invalid configuration. {AuthenticationEntity.Configuration.Info()}");
            if (!AuthenticationEntity.Token.IsValid()) throw new ConnectorAuthenticationException($"GetFolderInfo failed. Invalid token. {AuthenticationEntity.Token.Info()}");

            try
            {
                var decodedId = ConnectedSystemIdentityHelper.Decode(identity.Id);

                var tmpIdentity = new ContentIdentity { Id = decodedId.Id };

                var connectedFolderInfo = await contentService.GetFolderInfo(AuthenticationEntity.Token, tmpIdentity, cancellationToken).ConfigureAwait(false);
                // Folders are never remapped, so Name and Context both hold the full name.
                var encodedId = ConnectedSystemIdentityHelper.Encode(new ConnectedSystemIdentity { Id = connectedFolderInfo.Id, ParentId = connectedFolderInfo.ParentId, Name = connectedFolderInfo.FullName, Context = connectedFolderInfo.FullName });
                connectedFolderInfo.Id = encodedId;
                return connectedFolderInfo;
            }
            catch (ConnectorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ConnectorException($"GetFolderInfo failed. {identity.Info()} {AuthenticationEntity.Configuration.Info()}", ex);
            }
        }

        /// <inheritdoc cref="IContentContext.IsAuthenticated(CancellationToken)"/>
        public async Task<bool> IsAuthenticated(CancellationToken cancellationToken = default)
        {
            // Unlike the other operations this one reports false instead of throwing when there is
            // no entity or the configuration is invalid.
            if (AuthenticationEntity == null || !AuthenticationEntity.Configuration.IsValid()) return false;
            return await contentService.IsAuthenticated(AuthenticationEntity.Token, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true when the file name ends in an extension that is a key in
        /// ExtensionMap.Extensions.
        /// </summary>
        private bool CheckIfNativeFile(string fileName)
        {
            var dotIndex = fileName.LastIndexOf(".");
            // A name without a dot has no extension and is not treated as a mapped type.
            if (dotIndex < 0) return false;
            var fileType = fileName.Substring(dotIndex);
            if (ExtensionMap.Extensions.ContainsKey(fileType))
            {
                return true;
            }
            return false;
        }

        /// <inheritdoc cref="ITokenAuthenticationContext.RefreshToken(Uri, CancellationToken)"/>
        public async Task<OAuthToken> RefreshToken(Uri returnUri, CancellationToken cancellationToken = default)
        {
            if (!AuthenticationEntity.Configuration.IsValid()) throw new ConnectorAuthenticationException($"RefreshToken failed. Invalid configuration. {AuthenticationEntity.Configuration.Info()}");
            // Requires a stored refresh token; an empty one throws before any service call.
            if (string.IsNullOrEmpty(AuthenticationEntity.Token.RefreshToken)) throw new ConnectorAuthenticationException($"RefreshToken failed. Invalid refresh token. {AuthenticationEntity.Token.Info()}");

            try
            {
                // The refreshed token is returned to the caller but, unlike in Authenticate, not
                // written to AuthenticationEntity.
                return await contentService.RefreshToken(AuthenticationEntity.Token.RefreshToken, returnUri, cancellationToken).ConfigureAwait(false);
            }
            catch (ConnectorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ConnectorException($"RefreshToken failed. {AuthenticationEntity.Token.Info()} {AuthenticationEntity.Configuration.Info()}", ex);
            }
        }

        /// <inheritdoc cref="IContentContext.UpdateContent(ContentIdentity, string, Stream, CancellationToken)"/>
        public async Task<ConnectedFile> UpdateContent(ContentIdentity identity, string languageCode, Stream content, CancellationToken cancellationToken = default)
        {
            if (!AuthenticationEntity.Configuration.IsValid()) throw new ConnectorAuthenticationException($"UpdateContent failed. Invalid configuration. {AuthenticationEntity.Configuration.Info()}");
            if (!AuthenticationEntity.Token.IsValid()) throw new ConnectorAuthenticationException($"UpdateContent failed. Invalid token. {AuthenticationEntity.Token.Info()}");

            try
            {
                //https://www.dropbox.com/developers/documentation/http/documentation#files-upload

                var updatedIdentity = ConnectedSystemIdentityHelper.Decode(identity.Id);
                ContentIdentity tmpidentity;

                // Name and Context differ only when listing remapped the extension, so the branch
                // picks which of the two strings to swap in ParentId for the language code.
                if (string.Compare(updatedIdentity.Name, updatedIdentity.Context) != 0)
                {
                    // The target folder is the parent path with the original full name replaced by
                    // the language code, e.g. ParentId "/p/x" with Context "x" and languageCode
                    // "de" gives "/p/de".
                    tmpidentity = new ContentIdentity {Path = updatedIdentity.ParentId.Replace(updatedIdentity.Context, languageCode)};
                }
                else
                {
                    // Without a remap, Name equals Context, so replacing Name gives the same kind
                    // of result as the branch above.
                    tmpidentity = new ContentIdentity { Path = updatedIdentity.ParentId.Replace(updatedIdentity.Name, languageCode) };
                }

                var exists = true;
                try
                {
                    // The folder path is passed as Id to probe whether the language folder already
                    // exists.
                    var checkIdentity = new ContentIdentity { Id = tmpidentity.Path };
                    await contentService.GetFolderInfo(AuthenticationEntity.Token, checkIdentity).ConfigureAwait(false);
                }
                catch (Exception) { exists = false; }
                // The folder is created before the upload so the file has somewhere to go.
                if (!exists) await contentService.CreateNewFolder(AuthenticationEntity.Token, tmpidentity).ConfigureAwait(false);

                // The upload path joins the language folder and the display Name, so a remapped
                // extension is used in the uploaded file's name.
                var finalIdentity = new ContentIdentity {Path = tmpidentity.Path + "/" + updatedIdentity.Name};
                return await contentService.UpdateContent(AuthenticationEntity.Token, finalIdentity, languageCode, content, cancellationToken).ConfigureAwait(false);
            }
            catch (ConnectorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ConnectorException($"UpdateContent failed. {identity.Info()} languageCode={languageCode} {AuthenticationEntity.Configuration.Info()}", ex);
            }
        }
    }
}

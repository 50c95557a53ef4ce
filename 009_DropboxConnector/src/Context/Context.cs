/*
 * Validates the stored configuration and, for most operations, the token before each call, then
 * delegates to a DropboxDefaultContentService built from the same configuration. The listing and
 * info calls replace each item's Id with an encoded identity that holds the service id, the parent
 * id, a display name and the original full name. Later calls decode that Id to recover the service
 * id, a path or the names. During listing, files whose extension is a key in ExtensionMap get a
 * display name with the mapped extension. UpdateContent compares the two names to detect a rename
 * and sends the content under a language-suffixed path. Authenticate stores the new token on
 * AuthenticationEntity and Disconnect clears it; other failures are wrapped in ConnectorException
 * with configuration details.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Garletor.Connectors.Common.Contract.Authorization;
using Garletor.Connectors.Common.Contract.ConnectedInfo;
using Garletor.Connectors.Common.Contract.Configuration;
using Garletor.Connectors.Common.Contract.Exception;
using Garletor.Connectors.Common.Contract.Feature;
using Garletor.Connectors.Common.Extension.Identity;
using Garletor.Connectors.ContentService.Contract;
using Garletor.Connectors.ContentService.Contract.Context;
using Garletor.Connectors.DropboxContentService.Content;
using Garletor.Connectors.DropboxContentService.Contracts.Context;
using Garletor.Connectors.DropboxContentService.Contracts.Models;

namespace Garletor.Connectors.DropboxContentService.Context
{
	public class Context : IContext, ITokenAuthenticationContext
	{
		/// <summary>
		/// Built once from the entity's configuration in the constructor and never rebuilt, even
		/// after AuthenticationEntity is replaced or cleared.
		/// </summary>
		private readonly DropboxDefaultContentService contentService;
		private readonly List<ConfigurationFeatureItem> featureTypeList = new List<ConfigurationFeatureItem>();

		public AuthenticationEntity AuthenticationEntity { get; protected set; }

		public Context(AuthenticationEntity authenticationEntity)
		{
			AuthenticationEntity = authenticationEntity;
			contentService = new DropboxDefaultContentService(authenticationEntity.Configuration);
		}

		/// <summary>
		/// A call with only the entity binds to the one-parameter constructor. A null list here
		/// keeps the empty default list instead of storing null.
		/// </summary>
		public Context(AuthenticationEntity authenticationEntity, List<ConfigurationFeatureItem> featureTypeList = null) : this(authenticationEntity)
		{
			if (featureTypeList != null)
			{
				this.featureTypeList = featureTypeList;
			}
		}


		public async Task<OAuthToken> Authenticate(string code, Uri returnUri,
			CancellationToken cancellationToken = new CancellationToken())
		{
			// The checks run in order: missing entity, invalid configuration, then blank code.
			// Each one throws before the service is contacted.
			if (AuthenticationEntity == null)
			{
				throw new ConnectorAuthenticationException(
					"Authenticate. Configuration is null or empty");
			}

			if (!AuthenticationEntity.Configuration.IsValid())
			{
				throw new ConnectorAuthenticationException(
					string.Format("Authenticate. Configuration is not valid {0}",
						AuthenticationEntity.Configuration.Info()));
			}

			if (string.IsNullOrWhiteSpace(code))
			{
				throw new ConnectorException(
					string.Format("Authenticate. Code is null or empty. {0}",
						AuthenticationEntity.Configuration.Info()));
			}

			try
			{
				var token = await contentService.Authenticate(code, returnUri, cancellationToken).ConfigureAwait(false);

				// Stored on the entity so later calls on this context use the new token without
				// the caller passing it in.
				AuthenticationEntity.Token = token;

				return token;
			}
			catch (ConnectorException)
			{
				// Connector exceptions are rethrown unchanged so their type and message reach the
				// caller. Anything else is wrapped below with the code, the return URI and the
				// token info.
				throw;
			}
			catch (Exception exception)
			{
				throw new ConnectorException(
					string.Format("Authenticate code={0} returnUri={1} {2}", code, returnUri,
						AuthenticationEntity.Token.Info()), exception);
			}
		}

		public async Task Disconnect(CancellationToken cancellationToken = new CancellationToken())
		{
			if (!AuthenticationEntity.Configuration.IsValid())
			{
				throw new ConnectorAuthenticationException(
					string.Format("Disconnect. Configuration invalid. {0}",
						AuthenticationEntity.Configuration.Info()));
			}

			try
			{
				// An invalid token skips the service call but still clears the entity, so
				// disconnecting a context that was never connected succeeds.
				if (AuthenticationEntity.Token.IsValid())
				{
					await contentService.Disconnect(AuthenticationEntity.Token, cancellationToken).ConfigureAwait(false);
				}

				// Once the entity is null, the parameterless IsAuthenticated returns false without
				// calling the service.
				AuthenticationEntity = null;
			}
			catch (ConnectorException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new ConnectorAuthenticationException(
					string.Format("Disconnect. Error. {0}",
						AuthenticationEntity?.Configuration.Info()), exception);
			}
		}

		public async Task<Stream> Download(ContentIdentity identity,
			CancellationToken cancellationToken = new CancellationToken())
		{
			if (!AuthenticationEntity.Configuration.IsValid())
			{
				throw new ConnectorAuthenticationException(
					string.Format("Download failed. Invalid configuration. {0}", AuthenticationEntity.Configuration.Info()));
			}

			if (!AuthenticationEntity.Token.IsValid())
			{
				throw new ConnectorAuthenticationException(
					string.Format("Download failed. Invalid token. {0}", AuthenticationEntity.Token.Info()));
			}

			try
			{

				// identity.Id must be an encoded Id handed out by the listing or info calls. The
				// decoded Name, which may carry a mapped extension, becomes the request Path.
				var connectedIdentity = ConnectedSystemIdentityHelper.Decode(identity.Id);
				var requestIdentity = new ContentIdentity
				{
					Id = connectedIdentity.Id,
					Context = connectedIdentity.Context,
					ParentId = connectedIdentity.ParentId,
					Path = connectedIdentity.Name
				};
				// The download kind comes from the caller's Context, not from the decoded
				// identity. If parsing fails, the out value is the enum's zero value and the
				// switch handles it like any other value.
				Enum.TryParse(identity.Context, out DownloadContextType downloadContextType);
				Stream result;
				switch (downloadContextType)
				{
					case DownloadContextType.Thumbnail:
						result = await contentService.DownloadThumbnail(AuthenticationEntity.Token, requestIdentity, cancellationToken).ConfigureAwait(false);
						break;
					case DownloadContextType.Asset:
					// Asset and any value not listed both use the plain download.
					default:
						result = await contentService.Download(AuthenticationEntity.Token, requestIdentity, cancellationToken).ConfigureAwait(false);
						break;
				}

				return result;
			}
			catch (ConnectorException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new ConnectorException(
					string.Format("Download failed. {0} {1}", identity.Info(), AuthenticationEntity.Configuration.Info()),
					exception);
			}
		}

		public async Task<List<ConnectedFileSystemEntry>> GetContentInfoList(ContentIdentity identity,
			CancellationToken cancellationToken = new CancellationToken())
		{
			if (!AuthenticationEntity.Configuration.IsValid())
			{
				throw new ConnectorAuthenticationException(
					string.Format("GetContentInfoList failed. Invalid Configuration. {0}",
						AuthenticationEntity.Configuration.Info()));
			}

			try
			{
				// An empty Id sends the caller's identity to the service as given. Otherwise only
				// the decoded service id is forwarded.
				if (string.IsNullOrEmpty(identity.Id))
				{
					var connectedFileSystemEntries = await contentService.GetContentInfoList(AuthenticationEntity.Token, identity).ConfigureAwait(false);
					foreach (var item in connectedFileSystemEntries)
					{
						string itemName = item.FullName;
						if (item is ConnectedFile file)
						{
							// Example: for "notes.abc", where ".abc" is a key in ExtensionMap
							// mapped to ".xyz", the display name becomes "notes.xyz", while
							// Context keeps "notes.abc".
							if (CheckIfNativeFile(file.FullName))
							{
								string fileExtension =
									file.FullName.Substring(file.FullName.LastIndexOf("."));
								string newFileExtension = ExtensionMap.Extensions[fileExtension];
								itemName = file.FullName.Replace(fileExtension, newFileExtension);
							}
						}
						// Name holds the display name and Context the original full name.
						// UpdateContent compares the two to decide whether the file was renamed.
						var newDecodedItem = ConnectedSystemIdentityHelper.Encode(
							new ConnectedSystemIdentity
							{
								Id = item.Id,
								ParentId = item.ParentId,
								Name = itemName,
								Context = item.FullName
							}
						); ;
						// The entry's Id is overwritten in place, so callers only ever see encoded
						// ids and must pass them back unchanged.
						item.Id = newDecodedItem;
					}

					return connectedFileSystemEntries;
				}
				else
				{
					// Only the service id is forwarded; the decoded parent id and names are not
					// used for the listing.
					var connectedSystemIdentity = ConnectedSystemIdentityHelper.Decode(identity.Id);
					var connectedIdentity = new ContentIdentity
					{
						Id = connectedSystemIdentity.Id
					};
					var connectedFileSystemEntries = await contentService.GetContentInfoList(AuthenticationEntity.Token, connectedIdentity, cancellationToken).ConfigureAwait(false);
					foreach (var item in connectedFileSystemEntries)
					{
						string itemName = item.FullName;
						// Same renaming and encoding as in the empty-Id branch.
						if (item is ConnectedFile file && CheckIfNativeFile(file.FullName))
						{
							string fileExtension = file.FullName.Substring(file.FullName.LastIndexOf("."));
							itemName = file.FullName.Replace(fileExtension, ExtensionMap.Extensions[fileExtension]);
						}
						var newDecodedItem = ConnectedSystemIdentityHelper.Encode(
							new ConnectedSystemIdentity
							{
								Id = item.Id,
								ParentId = item.ParentId,
								Name = itemName,
								Context = item.FullName
							}
						); ;
						item.Id = newDecodedItem;
					}
					return connectedFileSystemEntries;
				}
			}
			catch (ConnectorException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new ConnectorException(
					string.Format("GetContentInfoList failed. {0} {1}", identity.Info(),
						AuthenticationEntity.Configuration.Info()), exception);
			}
		}

		public async Task<ConnectedFile> GetFileInfo(ContentIdentity identity,
			CancellationToken cancellationToken = new CancellationToken())
		{
			if (!AuthenticationEntity.Configuration.IsValid())
			{
				throw new ConnectorAuthenticationException(
					string.Format("GetFileInfo failed. Invalid configuration. {0}",
						AuthenticationEntity.Configuration.Info()));
			}

			if (!AuthenticationEntity.Token.IsValid())
			{
				throw new ConnectorAuthenticationException(
					string.Format("GetFileInfo failed. Invalid token. {0}", AuthenticationEntity.Token.Info()));
			}

			try
			{
				var connectedSystemIdentity = ConnectedSystemIdentityHelper.Decode(identity.Id);
				var connectedIdentity = new ContentIdentity
				{
					Id = connectedSystemIdentity.Id
				};
				var connectedFile = await contentService.GetFileInfo(AuthenticationEntity.Token, connectedIdentity, cancellationToken).ConfigureAwait(false);

				// Name comes from the incoming decoded identity rather than from the service
				// result, so a display name assigned during listing survives this call.
				var encodedItem = ConnectedSystemIdentityHelper.Encode(
					new ConnectedSystemIdentity
					{
						Id = connectedFile.Id,
						ParentId = connectedFile.ParentId,
						Name = connectedSystemIdentity.Name,
						Context = connectedFile.FullName
					});
				connectedFile.Id = encodedItem;
				return connectedFile;
			}
			catch (ConnectorException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new ConnectorException(
					string.Format("GetFileInfo failed.{0} {1}", identity.Info(),
						AuthenticationEntity.Configuration.Info()), exception);
			}
		}

		public async Task<ConnectedFolder> GetFolderInfo(ContentIdentity identity,
			CancellationToken cancellationToken = new CancellationToken())
		{
			if (!AuthenticationEntity.Configuration.IsValid())
			{
				throw new ConnectorAuthenticationException(
					string.Format("GetFolderInfo failed. Invalid configuration. {0}",
						AuthenticationEntity.Configuration.Info()));
			}

			if (!AuthenticationEntity.Token.IsValid())
			{
				throw new ConnectorAuthenticationException(
					string.Format("GetFolderInfo failed. Invalid token. {0}", AuthenticationEntity.Token.Info()));
			}

			try
			{
				var connectedSystemIdentity = ConnectedSystemIdentityHelper.Decode(identity.Id);
				var connectedIdentity = new ContentIdentity
				{
					Id = connectedSystemIdentity.Id
				};
				var connectedFolder = await contentService.GetFolderInfo(AuthenticationEntity.Token, connectedIdentity, cancellationToken).ConfigureAwait(false);

				// Folders never get a mapped display name, so Name and Context are both the full
				// name.
				var encodedItem = ConnectedSystemIdentityHelper.Encode(
					new ConnectedSystemIdentity
					{
						Id = connectedFolder.Id,
						ParentId = connectedFolder.ParentId,
						Name = connectedFolder.FullName,
						Context = connectedFolder.FullName
					});
				connectedFolder.Id = encodedItem;
				return connectedFolder;
			}
			catch (ConnectorException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new ConnectorException(
					string.Format("GetFolderInfo failed. {0} {1}", identity.Info(),
						AuthenticationEntity.Configuration.Info()), exception);
			}
		}


		public async Task<bool> IsAuthenticated(CancellationToken cancellationToken = new CancellationToken())
		{
			// Short-circuits to false without contacting the service when the context has been
			// disconnected or its configuration is invalid.
			if (AuthenticationEntity == null || !AuthenticationEntity.Configuration.IsValid())
			{
				return false;
			}

			return await contentService.IsAuthenticated(AuthenticationEntity.Token, cancellationToken).ConfigureAwait(false);
		}

		public async Task<bool> IsAuthenticated(string accessToken,
			CancellationToken cancellationToken = new CancellationToken())
		{
			// A blank token throws instead of returning false, unlike the parameterless overload.
			if (string.IsNullOrWhiteSpace(accessToken))
			{
				throw new ConnectorAuthenticationException(
					string.Format("IsAuthenticated failed. Invalid configuration. {0}",
						AuthenticationEntity.Configuration.Info()));
			}

			return await contentService.IsAuthenticated(accessToken, cancellationToken).ConfigureAwait(false);
		}


		public async Task<OAuthToken> RefreshToken(string refreshToken,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			if (string.IsNullOrWhiteSpace(refreshToken))
			{
				throw new ConnectorAuthenticationException(
					string.Format("RefreshToken failed. Invalid configuration. {0}",
						AuthenticationEntity.Configuration.Info()));
			}

			// Neither this overload nor the one below stores the returned token on
			// AuthenticationEntity; unlike Authenticate, the result is only returned.
			return await contentService.RefreshToken(refreshToken, cancellationToken).ConfigureAwait(false);
		}

		public async Task<OAuthToken> RefreshToken(Uri returnUri,
			CancellationToken cancellationToken = new CancellationToken())
		{
			if (!AuthenticationEntity.Configuration.IsValid())
			{
				throw new ConnectorAuthenticationException(
					string.Format("RefreshToken failed. Invalid configuration. {0}",
						AuthenticationEntity.Configuration.Info()));
			}

			// Uses the refresh token held by the stored token, not a value supplied by the caller.
			if (string.IsNullOrEmpty(AuthenticationEntity.Token.RefreshToken))
			{
				throw new ConnectorAuthenticationException(
					string.Format("RefreshToken failed. Invalid refresh token. {0}",
						AuthenticationEntity.Token.Info()));
			}

			try
			{
				return await contentService.RefreshToken(AuthenticationEntity.Token.RefreshToken, returnUri, cancellationToken)
					.ConfigureAwait(false);
			}
			catch (ConnectorException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new ConnectorException(
					string.Format("RefreshToken failed. {0} {1}", AuthenticationEntity.Token.Info(),
						AuthenticationEntity.Configuration.Info()), exception);
			}
		}

		public async Task<ConnectedFile> UpdateContent(ContentIdentity identity, string languageCode, Stream content,
			CancellationToken cancellationToken = new CancellationToken())
		{
			if (!AuthenticationEntity.Configuration.IsValid())
			{
				throw new ConnectorAuthenticationException(
					string.Format("UpdateContent failed. Invalid configuration. {0}",
						AuthenticationEntity.Configuration.Info()));
			}

			if (!AuthenticationEntity.Token.IsValid())
			{
				throw new ConnectorAuthenticationException(
					string.Format("UpdateContent failed. Invalid token. {0}", AuthenticationEntity.Token.Info()));
			}

			try
			{
				var connectedSystemIdentity = ConnectedSystemIdentityHelper.Decode(identity.Id);
				//file was renamed, replace context with new filename
				if (string.Compare(connectedSystemIdentity.Context, connectedSystemIdentity.Name) != 0)
				{
					// ParentId is treated as the file's path here. Example: ParentId
					// "/docs/notes.abc" with Context "notes.abc" and Name "notes.xyz" becomes
					// "/docs/notes.xyz".
					connectedSystemIdentity.ParentId = connectedSystemIdentity.ParentId.Replace(
						connectedSystemIdentity.Context, connectedSystemIdentity.Name);
				}

				// Example: "/docs/notes.xyz" with language code "fr" gives "/docs/notes_fr.xyz",
				// and only that path is sent to the service.
				string newFilePath = GenerateNewFilePath(connectedSystemIdentity.ParentId, languageCode);
				var connectedIdentity = new ContentIdentity
				{
					Path = newFilePath
				};
				return await contentService
					.UpdateContent(AuthenticationEntity.Token, connectedIdentity, languageCode, content, cancellationToken).ConfigureAwait(false);
			}
			catch (ConnectorException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new ConnectorException(
					string.Format("UpdateContent failed. {0} languageCode={1} {2}", identity.Info(), languageCode,
						AuthenticationEntity.Configuration.Info()), exception);
			}
		}


		/// <summary>
		/// Inserts "_" and the language code before the last extension by splitting the path on
		/// every dot and rejoining the parts.
		/// </summary>
		private string GenerateNewFilePath(string oldPath, string languageCode)
		{
			var oldNameFile = oldPath.Split('.');
			StringBuilder sb = new StringBuilder();
			// Exactly one dot: "/docs/a.txt" with "fr" gives "/docs/a_fr.txt".
			if (oldNameFile.Length == 2)
			{
				sb.Append(oldNameFile[0]).Append("_").Append(languageCode).Append(".").Append(oldNameFile[1]);
				return sb.ToString();
			}
			// No dot: the suffix is appended at the end, so "/docs/readme" gives
			// "/docs/readme_fr".
			if (oldNameFile.Length == 1)
			{
				return sb.Append(oldPath).Append("_").Append(languageCode).ToString();
			}
			// Several dots: every part except the last is rejoined with its dot, and the suffix
			// goes after the second-to-last part. For example, "/a/x.tar.gz" gives
			// "/a/x.tar_fr.gz".
			for (int i = 0; i < oldNameFile.Length - 1; i++)
			{
				if (i == oldNameFile.Length - 2)
				{
					sb.Append(oldNameFile[i]).Append("_").Append(languageCode).Append(".");
				}
				else
				{
					sb.Append(oldNameFile[i]).Append(".");
				}
			}

			// Adding a string to the StringBuilder calls its ToString, so the last part is
			// appended without a dot after the trailing one.
			return sb + oldNameFile[oldNameFile.Length - 1];

		}

		private bool CheckIfNativeFile(string fileName)
		{
			// The extension is taken from the last dot and keeps the leading dot, matching the
			// form used as ExtensionMap keys in the listing code. A name without a dot is never
			// treated as native.
			int extensionIndex = fileName.LastIndexOf(".");
			if (extensionIndex < 0)
			{
				return false;
			}
			string extension = fileName.Substring(extensionIndex);
			if (ExtensionMap.Extensions.ContainsKey(extension))
			{
				return true;
			}
			return false;
		}
	}
}

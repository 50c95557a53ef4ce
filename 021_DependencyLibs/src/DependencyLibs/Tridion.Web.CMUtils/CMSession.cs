using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Security.Claims;
using System.Threading;
using System.Web;
using System.Web.Caching;
using System.Diagnostics.CodeAnalysis;
using Tridion.ContentManager.CoreService.Client;
using Tridion.ContentManager.CoreService.Client.Security;
using Tridion.Security;
using Tridion.Web.UI.Core.Diagnostics;
using Tridion.Web.UI.Models.Interfaces.DTO;
using TcmUri = Tridion.ContentManager.TcmUri;

namespace Tridion.Web.CMUtils
{
	/// <summary>
	/// Instance of a CM Session which contains access to CM information
	/// </summary>
	public class CMSession : IDisposable, ICMSession
	{
		/// <summary>
		/// Language and locale entries are re-read from the server once they are older than this
		/// many seconds. All sessions of the same user share them.
		/// </summary>
		private const int CacheDuration = 15; // Seconds

		/// <summary>
		/// Single-bit flags tested against AllowedActions.Allow of each publication, for example
		/// 1048576 = 2^20 and 2048 = 2^11.
		/// </summary>
		private const int WorkflowManagePermission = 1048576;
		private const int PermissionsManagePermission = 524288;
		private const int ReadPublicationContentsPermission = 2048;
		private const int BluePrintPublishPermission = 128;
		private const int LocalizePublishPermission = 256;
		private const int DynamicPublishPermission = 512;

		/// <summary>
		/// Key to use when storing a reference to CMSession on HTTP Context
		/// </summary>
		public const string CacheKey = "Tridion.Web.UI-CMSession";

		/// <summary>
		/// Per-user language cache keyed by UserName. It is static, so it outlives the request. The
		/// lock below guards adding entries, and each entry's own lock guards refreshing it.
		/// </summary>
		private static readonly Dictionary<string, UserLanguageCacheEntry> UserLanguages = new Dictionary<string, UserLanguageCacheEntry>();
		private static readonly ReaderWriterLockSlim ReaderWriterLockSlim = new ReaderWriterLockSlim();

		private string _userName;
		private bool? _hasAccess;

		private bool? _isWorkflowManager;
		private bool? _isPermissionManager;
		private bool? _isPublicationManager;
		private bool? _hasPublishRights;

		/// <summary>
		/// Returns the user's shared entry, creating it if absent, and reloads Language and Locale
		/// from UserData when the entry is older than CacheDuration.
		/// </summary>
		private UserLanguageCacheEntry GetUserLanguageCacheEntry()
		{
			// Only one thread can hold the upgradeable lock at a time, so the check-then-add below
			// cannot create two entries for one user.
			ReaderWriterLockSlim.EnterUpgradeableReadLock();

			UserLanguageCacheEntry entry;
			try
			{
				if (!UserLanguages.TryGetValue(UserName, out entry))
				{
					ReaderWriterLockSlim.EnterWriteLock();
					try
					{
						if (!UserLanguages.TryGetValue(UserName, out entry))
						{
							UserLanguages[UserName] = entry = new UserLanguageCacheEntry();
						}
					}
					finally
					{
						ReaderWriterLockSlim.ExitWriteLock();
					}
				}
			}
			finally
			{
				ReaderWriterLockSlim.ExitUpgradeableReadLock();
			}

			// A new entry has LastCheckTime = MinValue, so the first call always loads it. The
			// check is repeated under the entry lock so that concurrent callers refresh the entry
			// only once.
			if (entry.LastCheckTime.AddSeconds(CacheDuration) < DateTime.Now)
			{
				lock (entry)
				{
					if (entry.LastCheckTime.AddSeconds(CacheDuration) < DateTime.Now)
					{
						// LanguageId and LocaleId are nullable, and .Value throws
						// InvalidOperationException when the server returns none.
						entry.Language = UserData.LanguageId.Value;
						entry.Locale = UserData.LocaleId.Value;
						entry.LastCheckTime = DateTime.Now;
					}
				}
			}

			return entry;
		}

		private string _TCMVersion;
		internal ICoreServiceWrapper _coreServiceClient = null;
		internal AccessTokenData _userData;

		internal ICoreServiceWrapperFactory CoreServiceFactory;

		/// <summary>
		/// Instances are obtained through GetInstance, one per HttpContext.
		/// </summary>
		internal CMSession()
		{
			_hasAccess = null;
			CoreServiceFactory = new CoreServiceWrapperFactory();
		}

		[ExcludeFromCodeCoverage]
		public void Dispose()
		{
			// A faulted channel cannot be closed gracefully, because Close would throw, so it is
			// aborted instead.
			if (_coreServiceClient != null)
			{
				if (_coreServiceClient.State == CommunicationState.Faulted)
				{
					_coreServiceClient.Abort();
				}
				else
				{
					_coreServiceClient.Close();
				}

				_coreServiceClient = null;
			}
		}

		/// <summary>
		/// Computes all four rights in one pass and keeps them for the life of this session. The
		/// query runs only while any of the four is unset.
		/// </summary>
		private void UpdateCachedManagementRights()
		{
			if (!_isPermissionManager.HasValue || !_isPublicationManager.HasValue || !_isWorkflowManager.HasValue || !_hasPublishRights.HasValue)
			{
				bool permission = false;
				bool publication = false;
				bool workflow = false;
				bool publish = false;

				try
				{
					// Administrators get every right without a server call.
					if (IsAdministrator)
					{
						permission = true;
						publication = true;
						workflow = true;
						publish = true;
					}
					else
					{
						// Only the allowed-action columns are requested. A right counts if any
						// single publication allows it.
						PublicationsFilterData startsp = new PublicationsFilterData { BaseColumns = ListBaseColumns.None, IncludeAllowedActionsColumns = true };
						IdentifiableObjectData[] lsps = CoreServiceClient.GetSystemWideList(startsp);

						foreach (IdentifiableObjectData lu in lsps)
						{
							int allowed = lu.AllowedActions.Allow;
							if (!workflow && ((allowed & WorkflowManagePermission) == WorkflowManagePermission))
							{
								workflow = true;
							}
							if (!permission && ((allowed & PermissionsManagePermission) == PermissionsManagePermission))
							{
								permission = true;
							}
							if (!publication && ((allowed & ReadPublicationContentsPermission) == ReadPublicationContentsPermission))
							{
								publication = true;
							}
							if (!publish)
							{
								// Any one of the three publish bits is enough.
								if (((allowed & BluePrintPublishPermission) == BluePrintPublishPermission) ||
									((allowed & LocalizePublishPermission) == LocalizePublishPermission) ||
									((allowed & DynamicPublishPermission) == DynamicPublishPermission))
								{
									publish = true;
								}
							}

							// Stops scanning once all four rights are found.
							if (permission && publication && workflow && publish)
							{
								break;
							}
						}
					}
				}
				catch
				{
				}

				// If the query threw, rights found before the failure stay true and the rest stay
				// false. Either way they are cached, so the query is not repeated in this session.
				_isPermissionManager = permission;
				_isPublicationManager = publication;
				_isWorkflowManager = workflow;
				_hasPublishRights = publish;
			}
		}

		/// <summary>
		/// The id is stored in the application-wide cache under cacheKey and is shared by all
		/// users. When the schema is null nothing is stored, null is returned, and the next call
		/// asks the server again.
		/// </summary>
		private string GetVirtualFolderTypeSchemaId(ISessionAwareCoreService client, string schemaNs, string cacheKey)
		{
			var cache = HttpContext.Current.Cache;
			if (cache[cacheKey] == null)
			{
				SchemaData systemSchema = client.GetVirtualFolderTypeSchema(schemaNs);
				if (systemSchema != null)
				{
					cache[cacheKey] = systemSchema.Id;
				}
			}
			return cache[cacheKey] as string;
		}

		#region Static methods
		/// <summary>
		/// Retrieves an instance of <see cref="CMSession" /> from the current <see cref="HttpContext" />
		/// </summary>
		/// <returns>A <see cref="CMSession"/></returns>
		public static CMSession GetInstance()
		{
			return GetInstance(HttpContext.Current);
		}

		/// <summary>
		/// Retrieves an instance of <see cref="CMSession" /> from a specific <see cref="HttpContext" />
		/// </summary>
		/// <param name="httpContext">The <see cref="HttpContext"/> to get the <see cref="CMSession"/> for</param>
		/// <returns>A <see cref="CMSession"/></returns>
		public static CMSession GetInstance(HttpContext httpContext)
		{
			if (httpContext == null)
			{
				throw new ArgumentNullException("httpContext");
			}

			// One CMSession per request. HttpContext.Items lives only as long as that request.
			var cmSession = httpContext.Items[CacheKey] as CMSession;
			if (cmSession == null)
			{
				cmSession = new CMSession();
				httpContext.Items[CacheKey] = cmSession;
			}
			return cmSession;
		}
		/// <summary>
		/// Gets <see cref="PublicationRootItems"/>
		/// </summary>
		/// <param name="publicationId">The Publication id</param>
		/// <returns>An instance of <see cref="PublicationRootItems"/> which contains /Root id's</returns>
		public static PublicationRootItems GetPublicationRootItems(string publicationId)
		{
			// If the id does not resolve to a PublicationData, the cast yields null and the next
			// statement throws NullReferenceException.
			PublicationData publication =
				GetInstance().CoreServiceClient.Read(publicationId,
					new ReadOptions { LoadFlags = LoadFlags.None }) as PublicationData;

			return new PublicationRootItems
			{
				RootFolderId = publication.RootFolder.IdRef,
				RootStructureGroupId = publication.RootStructureGroup.IdRef
			};
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the user name, based on current impersonation
		/// </summary>
		public string UserName
		{
			get
			{
				// Resolved once per session. The order tried is the HTTP user, then the WCF
				// Windows identity, then the thread principal when the name is still null or
				// empty.
				if (_userName == null)
				{
					string userNameFromHttpContext = string.Empty;
					if (HttpContext.Current != null && HttpContext.Current.User != null && HttpContext.Current.User.Identity != null)
					{
						userNameFromHttpContext = HttpContext.Current.User.Identity.Name;
					}
					else if (ServiceSecurityContext.Current != null && ServiceSecurityContext.Current.WindowsIdentity != null)
					{
						userNameFromHttpContext = ServiceSecurityContext.Current.WindowsIdentity.Name;
					}

					if (string.IsNullOrEmpty(userNameFromHttpContext))
					{
						userNameFromHttpContext = System.Threading.Thread.CurrentPrincipal.Identity.Name;
					}
					_userName = userNameFromHttpContext;
				}
				return _userName;
			}
		}

		/// <summary>
		/// Gets an instance of <see cref="AccessTokenData"/> based on the logged in <see cref="UserName"/>
		/// </summary>
		public AccessTokenData UserData
		{
			get
			{
				if (_userData == null)
				{
					// Evaluating CoreServiceClient may already fill _userData with token data. The
					// GetCurrentUser result then replaces it.
					_userData = CoreServiceClient.GetCurrentUser();
				}
				return _userData;
			}
		}

		/// <summary>
		/// Gets the <see cref="IdentifiableObjectData.Id"/> property of the currently logged in <see cref="UserName"/>
		/// </summary>
		public string UserId
		{
			get
			{
				return UserData.Id;
			}
		}

		/// <summary>
		/// Indicates if the current user has <see cref="Tridion.ContentManager.Administrator"/> privileges
		/// </summary>
		public bool IsAdministrator
		{
			get
			{
				int? p = this.UserData.Privileges;
				if (p.HasValue)
				{
					// Only privilege value 1 counts as administrator. A null value means not an
					// administrator.
					return UserData.Privileges.Value == 1;
				}
				return false;
			}
		}

		/// <summary>
		/// Indicates if the currently logged in <see cref="UserName"/> has <see cref="Tridion.ContentManager.WorkflowManager"/> rights
		/// </summary>
		public bool IsWorkflowManager
		{
			get
			{
				UpdateCachedManagementRights();
				return _isWorkflowManager.Value;
			}
		}

		/// <summary>
		/// Indicates if the currently logged in <see cref="UserName"/> has <see cref="Tridion.ContentManager.PermissionManager"/> rights
		/// </summary>
		public bool IsPermissionManager
		{
			get
			{
				UpdateCachedManagementRights();
				return _isPermissionManager.Value;
			}
		}

		/// <summary>
		/// Indicates if the currently logged in <see cref="UserName"/> has <see cref="Tridion.ContentManager.PublicationManager"/> rights
		/// </summary>
		public bool IsPublicationManager
		{
			get
			{
				UpdateCachedManagementRights();
				return _isPublicationManager.Value;
			}
		}

		/// <summary>
		/// Indicates if the currently logged in <see cref="UserName"/> has the rights to publish items
		/// </summary>
		public bool HasPublishRights
		{
			get
			{
				UpdateCachedManagementRights();
				return _hasPublishRights.Value;
			}
		}

		/// <summary>
		/// Indicates if the logged in <see cref="UserName"/> has access rights (e.g. is part of the <see cref="Tridion.ContentManager.Users"/> group)
		/// </summary>
		public bool HasAccess
		{
			get
			{
				// Authorize either sets _hasAccess to true or throws. Any exception is cached as
				// no access for this session.
				if (!_hasAccess.HasValue)
				{
					try
					{
						Authorize();
					}
					catch
					{
						_hasAccess = false;
					}
				}
				return _hasAccess.Value;
			}
		}

		public int LocaleId
		{
			get
			{
				return GetUserLanguageCacheEntry().Locale;
			}
		}

		public int LanguageId
		{
			get
			{
				return GetUserLanguageCacheEntry().Language;
			}
		}

		/// <summary>
		/// Updates both the shared cache and this session's UserData so they agree. Resetting
		/// LastCheckTime keeps the new values from being reloaded for CacheDuration seconds.
		/// </summary>
		public void UpdateUserLanguageCacheEntry(int language, int locale)
		{
			var entry = GetUserLanguageCacheEntry();
			entry.Language = language;
			entry.Locale = locale;
			entry.LastCheckTime = DateTime.Now;

			UserData.LanguageId = language;
			UserData.LocaleId = locale;
		}

		/// <summary>
		/// Gets an instance of <see cref="ISessionAwareCoreService"/>
		/// </summary>
		public ISessionAwareCoreService CoreServiceClient
		{
			get
			{
				// A faulted channel cannot be reused. It is dropped so that a fresh one is built
				// below.
				if (_coreServiceClient != null && CoreServiceClientIsFaulted())
				{
					DestroyCoreService();
				}

				if (_coreServiceClient != null)
				{
					return _coreServiceClient;
				}

				// The endpoint name must match a client endpoint in configuration.
				_coreServiceClient = CoreServiceFactory.Create("netSamlTcp_201501");

				var userName = UserName;
				// Tokens are cached per user name in the application cache, so later requests can
				// impersonate without authenticating again.
				var accessTokenData = GetNonExpiredAccessTokenFromCache(userName);

				if (accessTokenData != null)
				{
					TimingTrace.TraceInformation("Using cached access token for user '{0}' to do an impersonation with token.", new object[] { userName });
					try
					{
						_coreServiceClient.ImpersonateWithToken(accessTokenData);
					}
					catch (Exception e)
					{
						TimingTrace.TraceError("Impersonation with token for user '{0}' failed on the CoreServiceClient. Error message: {1}", new object[] { userName, e.Message });
						// After a failed token impersonation, a new channel is created and a fresh
						// token is acquired.
						accessTokenData = null;
						RecreateCoreService();
					}
				}

				if (accessTokenData == null)
				{
					accessTokenData = GetAccessTokenData();
				}

				// A token just read from the cache is stored again, with its expiry still set by
				// ExpiresAt.
				StoreAccessTokenInCache(userName, accessTokenData);
				StoreAccessTokenLocally(accessTokenData);
				return _coreServiceClient;
			}
		}

		private bool CoreServiceClientIsFaulted()
		{
			return _coreServiceClient.State == CommunicationState.Faulted;
		}

		private void DestroyCoreService()
		{
			_coreServiceClient.Abort();
			_coreServiceClient.Dispose();
			_coreServiceClient = null;
		}

		private void RecreateCoreService()
		{
			_coreServiceClient.Dispose();
			_coreServiceClient = CoreServiceFactory.Create("netSamlTcp_201501");
		}

		private AccessTokenData GetNonExpiredAccessTokenFromCache(string user)
		{
			TimingTrace.TraceInformation("Trying to retrieve access token for user '{0}'", new object[] { user });
			var accessToken = GetAccessTokenFromCache(user);

			if (accessToken == null || HasAccessTokenExpired(accessToken))
			{
				return null;
			}

			TimingTrace.TraceInformation("Access token for user '{0}' was succesfully retrieved from cache.",
				new object[] { UserName });

			return accessToken;
		}

		private static AccessTokenData GetAccessTokenFromCache(string user)
		{
			var cacheKey = GetAccessTokenCacheKey(user);
			var accessToken = HttpContext.Current.Cache.Get(cacheKey) as AccessTokenData;

			if (accessToken == null)
			{
				TimingTrace.TraceInformation("Access token for user '{0}' couldn't be found in cache.",
					new object[] { user });
			}

			return accessToken;
		}

		private static string GetAccessTokenCacheKey(string user)
		{
			// The key is this prefix plus the user name, so each user gets a separate entry.
			const string cacheKeyPrefix = "GarletorTridion\\WebUI\\AccessTokens\\";
			return cacheKeyPrefix + user;
		}

		private static bool HasAccessTokenExpired(AccessTokenData accessToken)
		{
			// ExpiresAt is compared with UTC time.
			return accessToken.ExpiresAt < DateTime.UtcNow;
		}

		private AccessTokenData GetAccessTokenData()
		{
			TimingTrace.TraceInformation("_coreServiceClient.ClientCredentials type is {0}",
				new object[] { _coreServiceClient.ClientCredentials == null ? "None" : _coreServiceClient.ClientCredentials.GetType().ToString() });

			// Without claims credentials the client impersonates by user name. Otherwise the
			// user's claims or name are placed in the credentials.
			var clientCredentials = _coreServiceClient.ClientCredentials as ClaimsClientCredentials;

			if (clientCredentials == null)
			{
				return _coreServiceClient.Impersonate(UserName);
			}

			return GetAccessTokenDataFromClientCrentials(clientCredentials);
		}

		private static void StoreAccessTokenInCache(string user, AccessTokenData accessToken)
		{
			TimingTrace.TraceInformation("Storing access token for user '{0}' in cache.", new object[] { user });
			var cacheKey = GetAccessTokenCacheKey(user);
			// Absolute expiry at the token's ExpiresAt. Insert replaces any existing entry under
			// the key.
			HttpContext.Current.Cache.Insert(cacheKey, accessToken, null, accessToken.ExpiresAt, Cache.NoSlidingExpiration);
		}

		/// <summary>
		/// This function is supposed to store access token data somewhere.
		/// Right now access token is stored in CMSession._userData property.
		/// Later (when we will decide to store CMSession object in session) 
		/// it would store data in something like HttpContext.Session.
		/// </summary>
		/// <param name="accessTokenData">The Access Token Data.</param>
		private void StoreAccessTokenLocally(AccessTokenData accessTokenData)
		{
			_userData = accessTokenData;
		}

		private AccessTokenData GetAccessTokenDataFromClientCrentials(ClaimsClientCredentials clientCredentials)
		{
			if (IsSamlSupported())
			{
				// IsSamlSupported has just confirmed that User is a ClaimsPrincipal, so this cast
				// cannot fail.
				var principal = (ClaimsPrincipal)HttpContext.Current.User;
				clientCredentials.Claims = principal.Claims;
			}
			else
			{
				clientCredentials.UserName.UserName = UserName;
			}

			// The audience is the endpoint's own address.
			clientCredentials.AudienceUris = new[] { _coreServiceClient.Endpoint.Address.Uri };

			return _coreServiceClient.GetCurrentUser();
		}

		private static bool IsSamlSupported()
		{
			var claimsPrincipal = HttpContext.Current.User as ClaimsPrincipal;
			return claimsPrincipal != null;
		}

		/// <summary>
		/// Indicates if the currently logged in <see cref="UserName" /> has access to TCM
		/// </summary>
		/// <exception cref="UnauthorizedAccessException">Currently logged in <see cref="UserName" /> does not have access</exception>
		[ExcludeFromCodeCoverage]
		public void Authorize()
		{
			// Reading CoreServiceClient builds and authenticates the client. If that throws,
			// _hasAccess is left as it was.
			var client = CoreServiceClient;
			_hasAccess = true;
		}

		/// <summary>
		/// Gets the System Bundle Schema Id.
		/// </summary>
		/// <returns>System Bundle Schema Id</returns>
		public string GetBundleSystemSchemaId()
		{
			return GetBundleSystemSchemaId(CoreServiceClient);
		}

		public string GetBundleSystemSchemaId(ISessionAwareCoreService client)
		{
			return GetVirtualFolderTypeSchemaId(client, Constants.BundleSchemaNs, "BundleSystemSchemaId");
		}

		/// <summary>
		/// Gets the System Bundle Schema Ids for Search Folder.
		/// </summary>
		/// <returns>System Bundle Schema Ids</returns>
		public string GetSearchFolderSystemSchemaId()
		{
			return GetSearchFolderSystemSchemaId(CoreServiceClient);
		}

		public string GetSearchFolderSystemSchemaId(ISessionAwareCoreService client)
		{
			return GetVirtualFolderTypeSchemaId(client, Constants.SearchFolderSchemaNs, "SearchFolderSystemSchemaId");
		}


		/// <summary>
		/// Check Language license
		/// </summary>
		/// <returns>List of languages supported</returns>
		public static Dictionary<int, string> CheckAnyLanguageLicense()
		{
			TridionLanguageInfo[] tridionLanguages;
			// Uses a separate client from the default endpoint configuration, not this session's
			// impersonated one.
			using (var client = new SessionAwareCoreServiceClient())
			{
				tridionLanguages = client.GetTridionLanguages();
			}

			var languages = new Dictionary<int, string>();
			if (tridionLanguages != null)
			{
				// Dictionary.Add throws ArgumentException if two entries share a LanguageId.
				Array.ForEach(tridionLanguages, languageEntry => languages.Add(languageEntry.LanguageId, languageEntry.NativeName));
			}
			return languages;
		}

		/// <summary>
		/// Gets the TCM version
		/// </summary>
		public string TCMVersion
		{
			get
			{
				if (_TCMVersion == null)
				{
					// Goes through the current request's session from GetInstance, which is not
					// necessarily this instance.
					_TCMVersion = GetInstance().CoreServiceClient.GetApiVersion();
				}

				return _TCMVersion;
			}
		}

		/// <summary>
		/// For each item, Required is true when a bundle process definition applies to it.
		/// AlreadyAdded is true when the item sits in at least one bundle whose BundleProcessId is
		/// not the null URI.
		/// </summary>
		public List<BundleRequirementResult> IsBundleRequired(string[] itemIds)
		{
			var result = new List<BundleRequirementResult>();
			var wfMap = CoreServiceClient.GetProcessDefinitionsForItems(itemIds, ProcessDefinitionType.CanBundle);
			foreach (var kvp in wfMap)
			{
				var itemId = kvp.Key;
				var processLink = kvp.Value;
				var itemResult = new BundleRequirementResult {Id = itemId};
				if (processLink != null && !TcmUri.IsNullOrUriNull(new TcmUri(processLink.IdRef))) //when processLink is null, that means no workflow
				{
					itemResult.Required = true;

					var bundlesFilter = new ContainingBundlesFilterData
					{
						BaseColumns = ListBaseColumns.IdAndTitle, // Allowed Action Columns aren't set, so why request them?
						IncludeAllowedActionsColumns = false,
						IncludeBundleTypeColumns = true,
						IncludeDescriptionColumn = false,
						OnlySpecifiedBluePrintVariant = false
					};

					//Get List of Bundles
					var bundlesList = CoreServiceClient.GetListXml(itemId, bundlesFilter);
					// querying XML using LINQ 
					var bundles = bundlesList.Descendants()
						.Select(e => new {element = e, bundleProcessId = e.Attribute("BundleProcessId")})
						.Where(e => e.bundleProcessId != null)
						.Where(e => e.bundleProcessId.Value != TcmUri.UriNull.ToString())
						.Select(e => e.element);
					itemResult.AlreadyAdded = bundles.Count() > 0;
				}
				result.Add(itemResult);
			}
			return result;
		}
		#endregion

		/// <summary>
		/// -1 marks values not yet loaded. MinValue forces a load on first use.
		/// </summary>
		private class UserLanguageCacheEntry
		{
			public DateTime LastCheckTime = DateTime.MinValue;
			public int Language = -1;
			public int Locale = -1;
		}
	}
}

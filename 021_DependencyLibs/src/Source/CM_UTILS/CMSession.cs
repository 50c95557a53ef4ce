/*
 * Declares the contract for a user's Content Manager session: who the user is, their role and
 * publish rights, locale and language, a session-aware core service client, an authorization step,
 * system schema ID lookups and a bundle-requirement check for a set of item IDs.
 */
using System.Collections.Generic;
using Tridion.ContentManager.CoreService.Client;
using Tridion.Web.UI.Models.Interfaces.DTO;

namespace Tridion.Web.CMUtils {
    public interface ICMSession {
        string UserName { get; }
        AccessTokenData UserData { get; }
        string UserId { get; }
        bool IsAdministrator { get; }
        bool IsWorkflowManager { get; }
        bool IsPermissionManager { get; }
        bool IsPublicationManager { get; }
        bool HasPublishRights { get; }
        bool HasAccess { get; }
        int LocaleId { get; }
        int LanguageId { get; }
        ISessionAwareCoreService CoreServiceClient { get; }
        string TCMVersion { get; }
        void UpdateUserLanguageCacheEntry(int language, int locale);
        void Authorize();
        string GetBundleSystemSchemaId();
        /// <summary>
        /// These overloads take the core service client as a parameter instead of relying on the
        /// CoreServiceClient property.
        /// </summary>
        string GetBundleSystemSchemaId(ISessionAwareCoreService client);
        string GetSearchFolderSystemSchemaId();
        string GetSearchFolderSystemSchemaId(ISessionAwareCoreService client);
        List<BundleRequirementResult> IsBundleRequired(string[] itemIds);
    }
}

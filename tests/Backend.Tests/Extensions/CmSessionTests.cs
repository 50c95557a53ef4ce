// CMSession (021): the per-request impersonated CM session, run inside the web application (WebApp.Invoke) in a request
// of a signed-in user, over a CM of two publications (ExtensionsHost.NewStore) in place of web/'s for the call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Hosting;
using Backend.Tests.Web;
using Newtonsoft.Json.Linq;
using Tridion.ContentManager.CoreService.Client;
using Tridion.Web.CMUtils;
using Xunit;

namespace Backend.Tests.Extensions
{
    /// <summary>
    /// Tests in one xUnit collection run one at a time. _store is static and Request swaps the
    /// global ContentManagerStore.Current, so runs must not overlap.
    /// </summary>
    [Collection("Extensions")]
    public class CmSessionTests
    {
        /// <summary>
        /// Each entry method sets this before its requests, and Request reads it.
        /// </summary>
        private static ContentManagerStore _store;

        // Each call is one request of the user on the test CM; web/'s CM is back once it is answered.
        private static string Request(string userName, Func<CMSession, object> call)
        {
            // The web app's store is saved so the finally block can put it back even when the call
            // throws.
            var own = ContentManagerStore.Current;
            ContentManagerStore.Current = _store;
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("default.aspx", "", TextWriter.Null));
            // The principal's name is the signed-in user that CMSession.GetInstance sees; the
            // principal has no roles.
            HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(userName), new string[0]);
            try
            {
                return Convert.ToString(call(CMSession.GetInstance()));
            }
            finally
            {
                HttpContext.Current = null;
                ContentManagerStore.Current = own;
            }
        }

        private static string Rights(string userName, int allowedActions)
        {
            _store = ExtensionsHost.NewStore();
            // Every user gets the same allowed-actions mask on publication tcm:0-1-1, so the user
            // name and the mask decide the rights read back.
            _store.Users.ForEach(u => u.PublicationActions = new Dictionary<string, int> { { "tcm:0-1-1", allowedActions } });
            // user id, administrator, publication, workflow, permission manager, publish rights
            return Request(userName, s => string.Join(",", s.UserId, s.IsAdministrator, s.IsPublicationManager, s.IsWorkflowManager, s.IsPermissionManager, s.HasPublishRights));
        }

        public static string EditorRights()
        {
            // 2048 | 1048576 makes 1050624. The expected result shows that this mask grants
            // publication manager and workflow manager and nothing else.
            return Rights("DOMAIN\\editor", 2048 | 1048576);
        }

        public static string AdministratorRights()
        {
            // A zero mask still yields every right for the administrator, as the test below
            // expects.
            return Rights("DOMAIN\\admin", 0);
        }

        [Fact]
        public void RightsComeFromThePublicationsAllowedActions()
        {
            Assert.Equal("tcm:0-11-65552,False,True,True,False,False", WebApp.Invoke(typeof(CmSessionTests), "EditorRights"));
        }

        [Fact]
        public void AnAdministratorHoldsEveryRight()
        {
            Assert.Equal("tcm:0-12-65552,True,True,True,True,True", WebApp.Invoke(typeof(CmSessionTests), "AdministratorRights"));
        }

        public static string BundleRequirements()
        {
            _store = ExtensionsHost.NewStore();
            _store.VirtualFolderTypeSchemas[Constants.BundleSchemaNs] = "tcm:1-30-8";
            _store.ProcessDefinitions["tcm:1-10"] = "tcm:1-40-131076";
            _store.ProcessDefinitions["tcm:1-11"] = "tcm:1-41-131076";
            _store.Bundles["tcm:1-10"] = new List<JObject> { JObject.Parse("{\"ID\":\"tcm:1-50-8192\",\"BundleProcessId\":\"tcm:1-40-131076\"}") };
            // The first value is the schema id stored for Constants.BundleSchemaNs. The expected
            // answer reads as follows: tcm:1-10 needs a bundle and already has one on its process,
            // tcm:1-11 needs one but has none, and tcm:1-12, with no process definition, needs
            // none.
            return Request("DOMAIN\\editor", s => s.GetBundleSystemSchemaId() + ";" + string.Join(";", s.IsBundleRequired(new[] { "tcm:1-10", "tcm:1-11", "tcm:1-12" }).Select(r => r.Id + "," + r.Required + "," + r.AlreadyAdded)));
        }

        [Fact]
        public void BundlesAreRequiredForItemsInABundleWorkflow()
        {
            Assert.Equal("tcm:1-30-8;tcm:1-10,True,True;tcm:1-11,True,False;tcm:1-12,False,False", WebApp.Invoke(typeof(CmSessionTests), "BundleRequirements"));
        }

        public static string UpdateLanguageInNewSession()
        {
            _store = ExtensionsHost.NewStore();
            // The first request only reads LanguageId, so the user has been seen once before the
            // second request builds a new session that updates the language.
            Request("DOMAIN\\editor", s => s.LanguageId);
            return Request("DOMAIN\\editor", s =>
            {
                // Language and locale both become 1036, which the session and its UserData must
                // then report.
                s.UpdateUserLanguageCacheEntry(1036, 1036);
                return s.LanguageId + "," + s.LocaleId + "," + s.UserData.LanguageId;
            });
        }

        [Fact]
        public void ANewSessionUpdatesTheUsersLanguage()
        {
            Assert.Equal("1036,1036,1036", WebApp.Invoke(typeof(CmSessionTests), "UpdateLanguageInNewSession"));
        }
    }
}

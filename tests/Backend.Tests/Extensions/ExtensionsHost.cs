// Test data of the extensibility tests: a CM of their own, for the tests that run the CM session and the R5 converter
// on a known CM rather than on web/'s.
using Tridion.ContentManager.CoreService.Client;

namespace Backend.Tests.Extensions
{
    public static class ExtensionsHost
    {
        /// <summary>A CM holding two publications, an editor and an administrator.</summary>
        public static ContentManagerStore NewStore()
        {
            var store = new ContentManagerStore();
            // The editor's language and locale match the 1043 the converter tests pass, and
            // Privileges 0 against the administrator's 1 is what tells the two users apart.
            store.Users.Add(new ContentManagerUser { Id = "tcm:0-11-65552", Title = "DOMAIN\\editor", Privileges = 0, LanguageId = 1043, LocaleId = 1043 });
            store.Users.Add(new ContentManagerUser { Id = "tcm:0-12-65552", Title = "DOMAIN\\admin", Privileges = 1, LanguageId = 1033, LocaleId = 1033 });
            // The tests ask for these two publication ids, and each root folder and structure
            // group lies inside its own publication.
            store.Items["tcm:0-1-1"] = new PublicationData { Id = "tcm:0-1-1", Title = "Site", RootFolder = new LinkToFolderData { IdRef = "tcm:1-2-2" }, RootStructureGroup = new LinkToStructureGroupData { IdRef = "tcm:1-3-4" } };
            store.Items["tcm:0-5-1"] = new PublicationData { Id = "tcm:0-5-1", Title = "Other", RootFolder = new LinkToFolderData { IdRef = "tcm:5-2-2" }, RootStructureGroup = new LinkToStructureGroupData { IdRef = "tcm:5-3-4" } };
            return store;
        }
    }
}

// CMSession (021): the per-request impersonated CM session, in an ASP.NET request of a signed-in user over the CM stand-in.
using Xunit;

namespace Backend.Tests.Extensions
{
    [Collection("Extensions")]
    public class CmSessionTests
    {
        [Fact]
        public void RightsComeFromThePublicationsAllowedActions()
        {
            var model = ExtensionsHost.Model();
            model.SetAllowedActions("tcm:0-1-1", 2048 | 1048576);

            // user id, administrator, publication, workflow, permission manager, publish rights
            Assert.Equal("tcm:0-11-65552,False,True,True,False,False", model.Rights("DOMAIN\\editor")[0]);
        }

        [Fact]
        public void AnAdministratorHoldsEveryRight()
        {
            Assert.Equal("tcm:0-12-65552,True,True,True,True,True", ExtensionsHost.Model().Rights("DOMAIN\\admin")[0]);
        }

        [Fact]
        public void BundlesAreRequiredForItemsInABundleWorkflow()
        {
            Assert.Equal("tcm:1-30-8;tcm:1-10,True,True;tcm:1-11,True,False;tcm:1-12,False,False", ExtensionsHost.Model().BundleRequirements()[0]);
        }

        [Fact]
        public void ANewSessionUpdatesTheUsersLanguage()
        {
            Assert.Equal("1036,1036,1036", ExtensionsHost.Model().UpdateLanguageInNewSession(1036, 1036)[0]);
        }
    }
}

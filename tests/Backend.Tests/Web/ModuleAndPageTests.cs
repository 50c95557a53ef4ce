/*
 * Exercises the HTTP modules and page behaviour through WebApp: the anti-CSRF checks on the
 * Communicator service, the host check on forwarded invocations, browser and query-string
 * filtering, rewriting of item, icon and versioned URLs, the default-page redirect and the error
 * page. Each test sends requests and checks status, headers or body. The basic-module test runs
 * against a copy of web/ whose web.config names AntiCsrfBasicModule instead.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Backend.Tests.Web
{
    // The HTTP modules and the pages of 022, through ASP.NET over web/.
    public class ModuleAndPageTests
    {
        /// <summary>
        /// The Invoke operation takes a JSON array of invocations; an empty array "[]" comes back
        /// as "[]".
        /// </summary>
        private const string Service = "/Core/Services/Communicator.svc/Invoke";

        [Fact]
        public void ServiceCallsNeedTheCsrfTokenCookieAndHeader()
        {
            // A first POST without a token is refused with 409 and hands out a new token in
            // Set-Cookie.
            var noToken = WebApp.Send("POST", Service, "[]", "Content-Type: application/json");
            Assert.Equal(409, noToken.Status);
            string cookie = noToken.Header("Set-Cookie");
            Assert.StartsWith("X-Tridion-Token=", cookie);
            // The token is the cookie value between the = and the first ;.
            string token = cookie.Substring("X-Tridion-Token=".Length).Split(';')[0];

            var cookieOnly = WebApp.Send("POST", Service, "[]", "Content-Type: application/json", "Cookie: X-Tridion-Token=" + token);
            // The cookie alone, or a header that differs from the cookie, is still refused.
            Assert.Equal(409, cookieOnly.Status);
            var wrongHeader = WebApp.Send("POST", Service, "[]", "Content-Type: application/json", "Cookie: X-Tridion-Token=" + token, "X-Tridion-Token: other");
            Assert.Equal(409, wrongHeader.Status);
            // The part after the hyphen is DateTime ticks in hex; ticks of a moment long past make
            // a token that is refused even when cookie and header agree.
            var expired = "0-" + DateTime.Now.AddHours(-2).AddYears(-2000).Ticks.ToString("x");
            Assert.Equal(409, WebApp.Send("POST", Service, "[]", "Content-Type: application/json", "Cookie: X-Tridion-Token=" + expired, "X-Tridion-Token: " + expired).Status);

            // Only matching cookie and header values pass.
            var ok = WebApp.Send("POST", Service, "[]", "Content-Type: application/json", "Cookie: X-Tridion-Token=" + token, "X-Tridion-Token: " + token);
            Assert.Equal(200, ok.Status);
            Assert.Equal("[]", ok.Text);
        }

        [Fact]
        public void BasicCsrfModuleOnlyWantsTheHeader()
        {
            var codes = WebApp.WithChangedCopy(dir =>
            {
                string config = Path.Combine(dir, "web.config");
                // Swaps the module type name in the copied web.config.
                File.WriteAllText(config, File.ReadAllText(config).Replace("Http.AntiCsrfModule,", "Http.AntiCsrfBasicModule,"));
            }, client =>
            {
                var without = client.PostAsync(Service, new System.Net.Http.StringContent("[]", System.Text.Encoding.UTF8, "application/json")).Result;
                var with = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, Service) { Content = new System.Net.Http.StringContent("[]", System.Text.Encoding.UTF8, "application/json") };
                with.Headers.Add("X-Tridion-Token", "any");
                // Builds "status,hasSetCookie,status"; the expected "409,False,200" means the
                // basic module refuses without the header, hands out no cookie, and accepts any
                // header value.
                return (int)without.StatusCode + "," + without.Headers.Contains("Set-Cookie") + "," + (int)client.SendAsync(with).Result.StatusCode;
            });
            Assert.Equal("409,False,200", codes);
        }

        [Fact]
        public void CommunicatorRefusesInvocationsOfOtherHosts()
        {
            // Takes the token from the first refused call's cookie, as WebApp.Call does.
            string token = WebApp.Send("POST", Service, "[]").Header("Set-Cookie").Split(';')[0].Split('=')[1];
            // Basic credentials: Mono's HttpRequest has no LogonUserIdentity, the other way in
            var r = WebApp.Send("POST", Service, "[{\"Url\":\"@example.com/x.svc/y\",\"HttpVerb\":\"POST\",\"Body\":\"\"}]",
                "Content-Type: application/json", "Cookie: X-Tridion-Token=" + token, "X-Tridion-Token: " + token,
                "Authorization: Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("alice:secret")));
            Assert.Equal(200, r.Status);
            // The call as a whole succeeds with 200; the refusal is the invocation's own entry,
            // with StatusCode 500, JsonError true and a JSON error body.
            Assert.Equal("[{\"Body\":\"{\\\"Message\\\":\\\"The invocation URL does not address the service host.\\\", \\\"StackTrace\\\":\\\"\\\"}\",\"JsonError\":true,\"StatusCode\":500}]", r.Text);
        }

        [Fact]
        public void UnsupportedBrowserIsRefusedOnPages()
        {
            var refused = WebApp.Get("/Editors/Sample/Views/Item.aspx?type=tcm:16", "User-Agent: Lynx/2.8");
            // An unsupported user agent gets a 500 error page on an .aspx view.
            Assert.Equal(500, refused.Status);
            Assert.Contains("This browser is not supported.", refused.Text);
            Assert.Equal(200, WebApp.Get("/Editors/Sample/Views/Item.aspx?type=tcm:16", "User-Agent: Mozilla/5.0 Firefox/120.0").Status);
            // The same agent still gets the page's js bundle.
            Assert.Equal(200, WebApp.Get("/Editors/Sample/Views/Default.aspx?mode=js", "User-Agent: Lynx/2.8").Status);
        }

        [Fact]
        public void ItemUrlIsRewrittenToTheEditorOfItsType()
        {
            // item.aspx is rewritten to the editor view for type tcm:16, whose content names the
            // item.
            var r = WebApp.Get("/Editors/Sample/item.aspx?type=tcm:16");
            Assert.Equal(200, r.Status);
            Assert.Contains("Item tcm:16", r.Text);
        }

        [Fact]
        public void ScriptInTheQueryIsRefused()
        {
            var r = WebApp.Get("/Core/Scripts/Core.js?x=%3Cscript%3E");
            Assert.Equal(500, r.Status);
            // The message shows the offending query lowercased and URL-encoded, with the quotes
            // HTML-encoded.
            Assert.Contains("Invalid query parameters &quot;x%3d%3cscript%3e&quot;.", r.Text);
            // The word script without angle brackets passes.
            Assert.Equal(200, WebApp.Get("/Core/Scripts/Core.js?x=script").Status);
        }

        [Fact]
        public void IconAndVersionedUrlsAreRewrittenToTheirFiles()
        {
            var icon = WebApp.Get("/Editors/Sample/icon.png?name=folder&size=16");
            // name=folder and size=16 map to Icons/folder_16.png in the default theme.
            Assert.Equal(File.ReadAllBytes(WebApp.File("Editors/Sample/Themes/Default/Icons/folder_16.png")), icon.Body);
            // A name with no matching icon file gives 404.
            Assert.Equal(404, WebApp.Get("/Editors/Sample/icon.png?name=Folder1&size=16").Status);
            // The version segment between underscores is dropped and Core.js is served.
            var versioned = WebApp.Get("/Core/Scripts/_v8.1.0_/Core.js");
            Assert.Equal(200, versioned.Status);
            Assert.Contains("var $commands", versioned.Text);
        }

        [Fact]
        public void DefaultPageRedirectsToTheDefaultEditorsPage()
        {
            var r = WebApp.Get("/default.aspx?tcm=1");
            // The redirect is permanent and keeps the query string.
            Assert.Equal(301, r.Status);
            Assert.Equal("/Editors/Sample/Views/Default.aspx?tcm=1", r.Header("Location"));
            // The site root redirects to the same view without a query.
            Assert.Equal("/Editors/Sample/Views/Default.aspx", WebApp.Get("/").Header("Location"));
        }

        [Fact]
        public void ErrorPageShowsTheErrorWithThemeVersionAndSupportLink()
        {
            var r = WebApp.Get("/Editors/Sample/item.aspx?type=tcm:77");
            // An item type with no editor lands on the error page, with the type quoted and
            // HTML-encoded.
            Assert.Contains("<h1 class=\"title\">No item editor is defined for item type &quot;tcm:77&quot;.</h1>", r.Text);
            Assert.Contains("href=\"/Editors/Sample/Themes/Default/Styles/Editor.css\"", r.Text);
            Assert.Contains("<a href=\"mailto:support@example.com\">Contact support</a> - version 8.1.0", r.Text);
            // The name ItemUrlRewriter also appears in the error page.
            Assert.Contains("ItemUrlRewriter", r.Text);
        }
    }
}

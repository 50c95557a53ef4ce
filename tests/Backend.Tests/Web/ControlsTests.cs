/*
 * Fetches the sample editor's Default.aspx through WebApp and matches its markup, checking that
 * the server controls write the ids, classes and c: attributes the client expects. It also checks
 * that configured extensions add or remove ribbon buttons, tabs and options, and that the page's
 * css and js bundles carry the controls' resources. Most tests read the page through the Page
 * helper. The last test builds a Page object in memory instead, with no HTTP request.
 */
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using Tridion.Web.UI.Controls;
using Xunit;

namespace Backend.Tests.Web
{
    /// <summary>The server controls (022 Tridion.Web.UI.Controls) on the Sample editor's page, through ASP.NET over web/.</summary>
    public class ControlsTests
    {
        /// <summary>
        /// The bundle tests append ?mode=css or ?mode=js to this same path to get the page's
        /// stylesheet and script bundles.
        /// </summary>
        private const string EditorPage = "/Editors/Sample/Views/Default.aspx";

        /// <summary>
        /// Returns the rendered body; when the status is not 200 the assertion message is the error
        /// page's description paragraph, so a failed render shows its cause rather than a bare
        /// false.
        /// </summary>
        private static string Page()
        {
            var r = WebApp.Get(EditorPage);
            // Without RegexOptions.Singleline the .* stops at a line break, so only a one-line
            // description paragraph is captured; with no match Value is empty, but the assert
            // still fails on the status.
            Assert.True(r.Status == 200, Regex.Match(r.Text, "<p class=\"description\">.*</p>").Value);
            return r.Text;
        }

        [Fact]
        public void EditorPageRendersTheControlsItPlaces()
        {
            string html = Page();
            // These are exact substring matches, so any change in how a control writes its wrapper
            // tag (attribute order, class order, spacing) breaks them.
            Assert.Contains("<div id=\"Toolbar\" class=\"tabcontrol ribbontoolbar", html);
            Assert.Contains("<div id=\"HomePage\" class=\"page ribbonpage selected\"", html);
            Assert.Contains("<div id=\"EditGroup\" class=\"ribbongroup\">", html);
            Assert.Contains("<div id=\"NewBtn\" class=\"button ribbonitem\" title=\"New item\" c:command=\"New\" c:controlType=\"Tridion.Controls.RibbonButton\">", html);
            // The ribbon button also renders a context-menu item, whose id is the button id plus
            // _CMI and whose class ties it to HomePage through pageid_HomePage.
            Assert.Contains("<li id=\"NewBtn_CMI\" class=\"item pageid_HomePage\" title=\"New item\" c:command=\"New\"><span>New</span></li>", html);
            Assert.Contains("<div id=\"Main\" class=\"deck\">", html);
            Assert.Contains("<div id=\"ItemsPage\" class=\"page selected\" c:label=\"Items\">", html);
            // The trailing space inside the class value is part of what the tab switch renders and
            // must match exactly.
            Assert.Contains("<div id=\"GeneralTab_switch\" class=\"tabswitch selected \">General</div>", html);
            Assert.Contains("<div id=\"ItemsPanel\" class=\"panel\">", html);
            Assert.Contains("<div id=\"ItemsPager_nextbutton\" class=\"button next\" title=\"Next page\">", html);
            Assert.Contains("<div id=\"When\" class=\"datepicker\">", html);
            Assert.Contains("<div id=\"Kind\" class=\"dropdown\" c:nullText=\"(none)\"", html);
            // c:head carries the path of the list XML that the tree loads.
            Assert.Contains("<div id=\"Navigation\" class=\"tree\" c:head=\"/Editors/Sample/Lists/Items.xml\">", html);
            Assert.Contains("<div id=\"MainSplitter\" class=\"stack-calc splitter vertical\" c:orientation=\"vertical\"", html);
            // ExternalUserControl (a DeckPage) and ExtendableArea load the .ascx; a RibbonPage loads its groups from one
            Assert.Matches("<div id=\"PartPage\" class=\"page\" c:label=\"Part\">\\s*<div class=\"part\">Sample part</div>", html);
            // The \s* in these patterns tolerates the whitespace and line breaks the .ascx puts
            // between the wrapper div and the part's content.
            Assert.Matches("<div id=\"Footer\">\\s*<div class=\"part\">Sample part</div>", html);
            // A group loaded from an .ascx gets an id that joins the ribbon page id and the group
            // id.
            Assert.Contains("<div id=\"ViewPage_ZoomGroup\" class=\"ribbongroup\">", html);
        }

        [Fact]
        public void PageBundlesCarryTheControlsDeclaredResources()
        {
            var css = WebApp.Get(EditorPage + "?mode=css");
            Assert.Equal(200, css.Status);
            Assert.Contains(".ribbontoolbar { border-bottom", css.Text);
            Assert.Contains(".deck > .body > .page.selected", css.Text);
            Assert.Contains(".splitter.vertical", css.Text);
            // Core styles must come before the editor theme in the bundle; with equal specificity
            // the later CSS rule wins.
            Assert.True(css.Text.IndexOf("/* Core styles */") < css.Text.IndexOf("/* Sample editor theme */"));
            var js = WebApp.Get(EditorPage + "?mode=js");
            Assert.Equal(200, js.Status);
            // Here the page path /Editors/Sample/Views/Default.aspx appears as
            // editors_sample_views_default_aspx.
            Assert.Contains("$config.CurrentView = \"editors_sample_views_default_aspx\"", js.Text);
            Assert.Contains("$commands.registerCommand(\"Refresh\", new Sample.Commands.Refresh);", js.Text);
            // the controls' scripts are core resources: the core bundle serves them, the page bundle leaves them out
            Assert.DoesNotContain("Tridion.Controls.RibbonButton = function", js.Text);
            // the added ribbon button's extension resources come with the page
            Assert.Contains("SampleExtensions.Publish = function", js.Text);
            Assert.Contains("#PublishBtn .image", css.Text);
            // Resources.axd with cnt=core is where the control scripts left out of the page bundle
            // are served.
            var core = WebApp.Get("/Core/Resources.axd?cnt=core");
            Assert.Contains("Tridion.Controls.RibbonButton = function", core.Text);
            Assert.Contains("Tridion.Controls.DatePicker = function", core.Text);
        }

        [Fact]
        public void ResourcesPageGivesTheControlsOwnResourcesAnd304()
        {
            // The control page under Core/Controls serves only its own control's styles, not the
            // ribbon styles of the editor page.
            var r = WebApp.Get("/Core/Controls/DrilldownListIFrame.aspx?mode=css");
            Assert.Equal(200, r.Status);
            Assert.Contains("table.list .drilldown", r.Text);
            Assert.DoesNotContain(".ribbontoolbar", r.Text);
            // The "R" format gives an RFC 1123 date; a resource not changed since the current UTC
            // time answers 304.
            Assert.Equal(304, WebApp.Get("/Core/Controls/DrilldownListIFrame.aspx", "If-Modified-Since: " + System.DateTime.UtcNow.ToString("R")).Status);
        }

        [Fact]
        public void ConfiguredExtensionsAddAndRemoveRibbonButtonsTabsAndOptions()
        {
            string html = Page();
            // added into its page and group, before the button it names
            Assert.Matches("<div id=\"PublishBtn\" class=\"button ribbonitem\" title=\"Publish the item\" c:command=\"Publish\"[^>]*>\\s*<div class=\"image\">&#160;</div><div class=\"text\">Publish</div>\\s*</div>\\s*<div id=\"RefreshBtn\"", html);
            Assert.DoesNotContain("id=\"DeleteBtn\"", html);
            // Removing a button also removes its context-menu item.
            Assert.DoesNotContain("DeleteBtn_CMI", html);
            // a tab removed by its id
            Assert.Contains("id=\"GeneralTab_switch\"", html);
            Assert.DoesNotContain("id=\"MoreTab", html);
            // an option removed by its id
            Assert.Contains("<div id=\"GeneralOption\" class=\"menuoption selected\">", html);
            Assert.DoesNotContain("id=\"AdvancedOption", html);
        }

        [Fact]
        public void WidgetsViewShowsEachInstanceOfAConfiguredWidget()
        {
            string html = Page();
            // PartWidget's bare c:implementation attribute has no value, while the two Notes
            // instances below both name the same implementation.
            Assert.Matches("<div class=\"widget box\" tabindex=\"-1\" id=\"PartWidget\" c:implementation>\\s*<div class=\"widgetbody\"><div class=\"part\">Sample part</div>", html);
            Assert.Contains("id=\"NotesA\" c:implementation=\"SampleExtensions.Notes\">", html);
            Assert.Contains("id=\"NotesB\" c:implementation=\"SampleExtensions.Notes\">", html);
            Assert.Contains("<div class=\"notes\">Notes</div>", html);
        }

        [Fact]
        public void RibbonPageFromAnAscxDropsEveryItemThatIsNoGroup()
        {
            string html = Page();
            Assert.Contains("<div id=\"ViewPage_LayoutGroup\" class=\"ribbongroup\">", html);
            // StrayBtn sits in the .ascx outside any group, so the page must render without it.
            Assert.DoesNotContain("StrayBtn", html);
        }

        [Fact]
        public void DeckIndentsItsPages()
        {
            // Needs a line break followed by at least one tab right before the deck's body div.
            Assert.Matches("\n\t+<div id=\"Main_pages\" class=\"body\">", Page());
        }

        [Fact]
        public void PagerWithoutListWritesNoListAttribute()
        {
            string html = Page();
            // The closing > right after the class attribute means no further attribute, a list
            // attribute included, may be written.
            Assert.Contains("<div id=\"ItemsPager\" class=\"pager\">", html);
        }

        [Fact]
        public void ExternalUserControlFindsPageControlsWithoutAnExternalControl()
        {
            // Built in memory: both controls are added straight to the page, with no naming
            // container between them and the target.
            var page = new Page();
            var target = new Label { ID = "Target" };
            var area = new ExtendableArea { ID = "Area" };
            page.Controls.Add(target);
            page.Controls.Add(area);
            // Assert.Same checks reference identity, so the lookup must return the very Label
            // instance.
            Assert.Same(target, area.FindControl("Target"));
            var toolbar = new RibbonToolbar { ID = "Bar" };
            page.Controls.Add(toolbar);
            Assert.Same(target, toolbar.FindControl("Target"));
        }
    }
}

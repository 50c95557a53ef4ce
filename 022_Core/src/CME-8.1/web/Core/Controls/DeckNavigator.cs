/*
 * Deck variant that writes a Back button and an empty "deckNav_Title" div before the usual pages
 * container. The button is created in CreateChildControls before Deck's own child creation and
 * extension step run. It is never added to Controls, so Deck's page loop, which treats every child
 * as a page, never sees it.
 */
using System.ComponentModel;
using System.Web.UI;

namespace Tridion.Web.UI.Controls
{
    /// <summary>
    /// DeckNavigator Control
    /// </summary>
    [Tridion.Web.UI.Core.Controls.ControlResources("GARLETOR.Web.UI.Core.Controls.DeckNavigator")]
    [Description("Tridion CME Deck Navigator")]
    [ToolboxData("<{0}:DeckNavigator runat='server' ActivePage=''></{0}:DeckNavigator>")]
    public class DeckNavigator : Deck
    {
        private Button backButton;

        protected override void RenderChildren(HtmlTextWriter writer)
        {
            // Rendered directly from the field, so the field must already be set by
            // CreateChildControls before rendering.
            backButton.RenderControl(writer);

            writer.AddAttribute("class", "deckNav_Title");
            // The title div is written with no content.
            writer.RenderBeginTag("div");
            writer.RenderEndTag();

            base.RenderChildren(writer);
        }

        protected override void CreateChildControls()
        {
            this.backButton = new Button();
            this.backButton.Class = "deckNav_BackButton";
            // The button label is the localized Back string.
            this.backButton.Label = Tridion.Web.UI.Core.Resources.Tridion_Web_Core_Strings.Back;

            base.CreateChildControls();
        }
    }
}

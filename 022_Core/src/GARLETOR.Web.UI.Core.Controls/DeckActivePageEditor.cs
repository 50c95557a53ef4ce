/*
 * Supplies a drop-down in the property browser for choosing a Deck's ActivePage. GetEditStyle asks
 * for a drop-down only when the edited instance is a Deck. EditValue then lists the ID of each of
 * the deck's child controls, preselects the current page, and shows the list through the forms
 * editor service. Picking an item closes the drop-down through the stored service, and the picked
 * item becomes the new value. Instances that are not a Deck fall back to the base editor.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Tridion.Web.UI.Core.Controls;
using Tridion.Collections;

namespace Tridion.Web.UI.Controls
{
    /// <summary>
    /// Editor class for the Deck control's ActivePage property in the property browser 
    /// when the control is mounted as a design time control
    /// </summary>
    public class DeckActivePageEditor : UITypeEditor
    {
        private string _activePage = "";
        /// <summary>
        /// Stored as a field so that the SelectedIndexChanged handler can close the drop-down that
        /// EditValue opened.
        /// </summary>
        private IWindowsFormsEditorService feService;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            UITypeEditorEditStyle style = base.GetEditStyle(context);
            if (context != null)
            {
                Deck deck = context.Instance as Deck;
                if (deck != null)
                {
                    style = UITypeEditorEditStyle.DropDown;
                    _activePage = deck.ActivePage;
                }
            }
            return style;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            Deck deck = context.Instance as Deck;
            object opVal = null;
            if (deck != null)
            {
                feService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                if (feService != null)
                {
                    ListBox lb = BuildPagesList(deck);
                    lb.SelectedIndexChanged += optionList_SelectedIndexChanged;
                    // DropDownControl returns only after the drop-down closes, so SelectedItem
                    // then holds the user's pick or the preselected page.
                    feService.DropDownControl(lb);
                    opVal = lb.SelectedItem;
                }
            }
            else
            {
                opVal = base.EditValue(context, provider, value);
            }

            return opVal;
        }

         
    
        void optionList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (feService != null) 
            {
                feService.CloseDropDown();
            }
        }

        private ListBox BuildPagesList(Deck deck)
        {
            ListBox lb = new ListBox();
            int defaultIndex = -1;
            string pageId = "";
            for (int i = 0; i < deck.Controls.Count; i++)
            {
                pageId = deck.Controls[i].ID;
                lb.Items.Add(pageId);
                if (deck.ActivePage.CompareTo(pageId) == 0)
                {
                    // A later match overwrites an earlier one, so with duplicate IDs the last
                    // matching page is preselected.
                    defaultIndex = i;
                }
            }

            // For pages A, B and C with ActivePage "B", SelectedIndex becomes 1. With no match the
            // index stays -1 and nothing is preselected.
            if (defaultIndex != -1)
            {
                lb.SelectedIndex = defaultIndex;
            }
            return lb;
        }
    }
}

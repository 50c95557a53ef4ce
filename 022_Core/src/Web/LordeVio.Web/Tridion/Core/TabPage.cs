namespace Tridion.Web.UI.Controls
{
   /// <summary>
   /// Represents a tab page within a RibbonToolbar control.
   /// Each TabPage is represented by a single entry in the Tab View
   /// which can be tabbed through via standard ribbon techniques.
   /// 
   /// The RibbonPages contained within each TabPage can be viewed
   /// by clicking on the tab.
   /// </summary>
   public class TabPage : DeckPage
   {

      /// <summary>
      /// Markup template for the tab switcher label.
      /// This can be used to insert specific markup around the label.
      /// 
      /// {0} is the position for the label itself
      /// </summary>
      /// <example>
      ///     Text before[{0}]
      /// </example>
      public string TabSwitchMarkup
      {
         get { return _tabSwitchMarkup; }
         set { _tabSwitchMarkup = value; }
      }

      /// <summary>
      /// "{0}" uses the label with no surrounding markup. With "Text before[{0}]" and label X, the
      /// result is "Text before[X]".
      /// </summary>
      private string _tabSwitchMarkup = "{0}";

    }
}

/*
 * Menu entry control that renders either as an option (an "optionimg" div followed by the label
 * text) or as a separator with no content. Its CSS class comes from the type and, for options,
 * from the selection state. It also carries an ExtensionInfo through a set/get pair.
 */
using System;


namespace Tridion.Web.UI.Controls
{
    public class Option : TridionControl, Tridion.Web.UI.Core.Extensibility.Interfaces.IExtendedTridionControl
    {
        public enum OptionType
		{
            Option,
            Separator
		}

        /// <summary>
        /// Defaults to Option, so an entry is a separator only when Type is set explicitly.
        /// </summary>
        private OptionType _type = OptionType.Option;
        public bool IsSelected { get; set; }
		public string PageUrl { get; set; }

		public string PageType { get; set; }

		public string SourceEditor { get; set; }

		public string Label { get; set; }

		public OptionType Type
		{
            get { return this._type; }
            set { this._type = value; }
        }

		protected override string BaseClass
		{
			get
			{
				string base_class = String.Empty;
				// Example: a selected Option gives "menuoption selected". A Separator gives
				// "separator" whatever IsSelected is.
				switch (this.Type)
				{
					case OptionType.Option:
						base_class = "menuoption";
						if (this.IsSelected)
						{
							base_class += " selected";
						}
						break;
					case OptionType.Separator:
						base_class = "separator";
						break;
				}
				return base_class;
			}
		}

		protected override void RenderChildren(System.Web.UI.HtmlTextWriter writer)
		{
			// Separators render no inner content.
			if (Type == OptionType.Option)
			{
				writer.WriteBeginTag("div");
				writer.WriteAttribute("class", "optionimg");
				writer.Write(System.Web.UI.HtmlTextWriter.TagRightChar);
				writer.WriteEndTag("div");
				writer.WriteLine();
				// The label is written directly as text after the image div.
				writer.Write(this.Label);
			}
		}

        private Tridion.Web.UI.Core.Extensibility.ExtensionInfo _extensionInfo;

        public void SetExtensionInfo(Tridion.Web.UI.Core.Extensibility.ExtensionInfo extensionInfo)
        {
            _extensionInfo = extensionInfo;
        }

        public Tridion.Web.UI.Core.Extensibility.ExtensionInfo GetExtensionInfo()
        {
            return _extensionInfo;
        }
    }
}

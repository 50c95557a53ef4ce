using System.Web.UI;
using System.Web.UI.WebControls;

namespace Tridion.Web.UI.Controls
{
	/// <summary>
	/// Base of the Tridion server controls: renders one element (TagName) with the id, the css class
	/// (BaseClass followed by Class) and the title, then its children (parsed from the markup as controls).
	/// </summary>
	[ParseChildren(false)]
	[PersistChildren(true)]
	public class TridionControl : WebControl
	{
		/// <summary>
		/// The css class every instance of the control type carries.
		/// </summary>
		protected virtual string BaseClass
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Extra css classes of this instance.
		/// </summary>
		public string Class { get; set; }

		/// <summary>
		/// Title (tooltip) of the control.
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// The rendered css class: BaseClass and Class.
		/// </summary>
		internal virtual string ClassName
		{
			get { return string.IsNullOrEmpty(Class) ? BaseClass : (string.IsNullOrEmpty(BaseClass) ? Class : BaseClass + " " + Class); }
		}

		protected override string TagName
		{
			get { return "div"; }
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.WriteBeginTag(TagName);
			RenderAttributes(writer);
			writer.Write(HtmlTextWriter.TagRightChar);
			writer.WriteLine();
			writer.Indent++;

			RenderChildren(writer);

			writer.Indent--;
			writer.WriteEndTag(TagName);
			writer.WriteLine();
		}

		/// <summary>
		/// Writes the id, class, title and the attributes set on the control.
		/// </summary>
		protected virtual void RenderAttributes(HtmlTextWriter writer)
		{
			if (!string.IsNullOrEmpty(ID))
			{
				writer.WriteAttribute("id", ClientID);
			}
			if (!string.IsNullOrEmpty(ClassName))
			{
				writer.WriteAttribute("class", ClassName);
			}
			if (!string.IsNullOrEmpty(Title))
			{
				writer.WriteAttribute("title", Title);
			}
			Attributes.Render(writer);
		}
	}
}

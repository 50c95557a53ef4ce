using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Tridion.Web.UI.Core.Controls
{
	/// <summary>
	/// The control a Tridion page places once to name its editor and the resource groups it depends on:
	/// &lt;c:TridionManager runat="server" Editor="..."&gt;&lt;dependencies&gt;&lt;dependency&gt;group&lt;/dependency&gt;&lt;/dependencies&gt;&lt;/c:TridionManager&gt;
	/// </summary>
	[ParseChildren(false)]
	public class TridionManager : Control
	{
		internal List<HtmlGenericControl> dependencies = new List<HtmlGenericControl>();

		public string Editor { get; set; }

		protected override void AddParsedSubObject(object obj)
		{
			HtmlGenericControl element = obj as HtmlGenericControl;
			if (element != null && element.TagName == "dependencies")
			{
				foreach (Control child in element.Controls)
				{
					HtmlGenericControl dependency = child as HtmlGenericControl;
					if (dependency != null && dependency.TagName == "dependency")
					{
						dependencies.Add(dependency);
					}
				}
			}
			base.AddParsedSubObject(obj);
		}

		protected override void Render(HtmlTextWriter writer)
		{
		}
	}
}

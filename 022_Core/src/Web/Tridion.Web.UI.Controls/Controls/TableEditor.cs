/*
 * TridionControl whose only change is a fixed CSS base class, taken from the constant
 * "tableEditor".
 */
using System.Web.UI;
using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
	[ControlResources("GARLETOR.Web.UI.Core.Controls.TableEditor")]
	public class TableEditor : TridionControl
	{
		private const string baseName = "tableEditor";

		protected override string BaseClass { get { return baseName; } }
	}
}

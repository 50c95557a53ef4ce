using System.Web.UI;
namespace Tridion.Web.UI.Controls
{
	/// <summary>
	/// Base class for Tridion Web UI UserControls. Adds support for a 
	/// Class property
	/// </summary>
	public class TridionUserControl : UserControl
	{
		/// <summary>
		/// The value is only stored here; derived controls decide how to use it.
		/// </summary>
		public string Class { get; set; }
	}
}

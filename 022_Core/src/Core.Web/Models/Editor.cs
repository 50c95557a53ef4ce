namespace Tridion.Web.UI.Core
{
	/// <summary>
	/// A configured editor (cfg:editors/cfg:editor[@name]).
	/// </summary>
	public class Editor
	{
		public Editor(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}

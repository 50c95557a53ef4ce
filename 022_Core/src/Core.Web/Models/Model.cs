namespace Tridion.Web.UI.Core
{
	/// <summary>
	/// A configured model (cfg:models/cfg:model[@name]).
	/// </summary>
	public class Model
	{
		public Model(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}

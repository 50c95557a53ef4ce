using System;
using System.Collections.Generic;
using System.Xml;

namespace Tridion.Web.UI.Core.Configuration.Resources.Filtering
{
	/// <summary>
	/// When a text filter runs.
	/// </summary>
	public enum TextFilterEnabled
	{
		Never,
		Always
	}

	/// <summary>
	/// A filter that rewrites the text of a script or style resource before it is served.
	/// </summary>
	public abstract class TextFilter
	{
		public TextFilterEnabled Enabled { get; set; }

		public abstract string Process(string contents, string path);
	}

	/// <summary>
	/// Gives the text filters configured for a resource type:
	/// /cfg:Configuration/cfg:resources/cfg:filters/cfg:filter[@for = 'script' | 'style'] naming the filter class in @type.
	/// </summary>
	public static class FilterManager
	{
		private static readonly object _inUse = new object();
		private static Dictionary<ResourceType, List<TextFilter>> _filters;
		private static DateTime _lastModified = DateTime.MinValue;

		public static List<TextFilter> GetFilters(ResourceType type)
		{
			lock (_inUse)
			{
				if (_filters == null || ConfigurationManager.LastModifiedTime > _lastModified)
				{
					var filters = new Dictionary<ResourceType, List<TextFilter>> { { ResourceType.Script, new List<TextFilter>() }, { ResourceType.Style, new List<TextFilter>() } };
					foreach (XmlElement node in ConfigurationManager.GetXmlNodeList("/cfg:Configuration/cfg:resources/cfg:filters/cfg:filter"))
					{
						Type filterType = Type.GetType(node.GetAttribute("type"), true);
						TextFilter filter = (TextFilter)Activator.CreateInstance(filterType);
						filter.Enabled = node.GetAttribute("enabled") == "always" ? TextFilterEnabled.Always : TextFilterEnabled.Never;
						filters[node.GetAttribute("for") == "style" ? ResourceType.Style : ResourceType.Script].Add(filter);
					}
					_filters = filters;
					_lastModified = ConfigurationManager.LastModifiedTime;
				}
				return _filters[type];
			}
		}
	}
}

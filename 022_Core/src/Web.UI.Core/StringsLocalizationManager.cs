/*
 * Replaces each resource reference in a configured text with the localized string, leaving a
 * reference as written when it cannot be resolved. The private GetResourceManager maps a client
 * name to a class and assembly through the configuration, and the public overload builds one
 * ResourceManager per pair, cached in a locked shared dictionary.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace Tridion.Web.UI.Core
{
	/// <summary>
	/// Localizes configured texts: each "{Resources: clientname, Key}" is replaced by the string Key of the resource
	/// registered as cfg:localization/cfg:clientresource[@clientname] (its @servertype names the resource class and assembly),
	/// in the current UI culture.
	/// </summary>
	public static class StringsLocalizationManager
	{
		/// <summary>
		/// The lazy groups trim spaces, so "{Resources: Strings , Back }" gives name "Strings" and
		/// key "Back".
		/// </summary>
		private static readonly Regex ResourceReference = new Regex(@"\{Resources:\s*(?<name>[^,}]+?)\s*,\s*(?<key>[^}]+?)\s*\}", RegexOptions.Compiled);
		private static readonly Dictionary<string, ResourceManager> _managers = new Dictionary<string, ResourceManager>();

		public static string Localize(string text)
		{
			// Texts without the marker come back unchanged without running the regular expression.
			if (string.IsNullOrEmpty(text) || text.IndexOf("{Resources:", StringComparison.Ordinal) < 0) return text;
			return ResourceReference.Replace(text, match =>
			{
				ResourceManager manager = GetResourceManager(match.Groups["name"].Value);
				string value = manager == null ? null : manager.GetString(match.Groups["key"].Value, Thread.CurrentThread.CurrentUICulture);
				// An unknown client name, a servertype with no comma or a missing key leaves the
				// reference text in place.
				return value ?? match.Value;
			});
		}

		public static ResourceManager GetResourceManager(string className, string assemblyName)
		{
			string key = className + ", " + assemblyName;
			lock (_managers)
			{
				ResourceManager manager;
				if (!_managers.TryGetValue(key, out manager))
				{
					// If Assembly.Load throws for an unknown assembly, nothing is cached for the
					// key.
					_managers[key] = manager = new ResourceManager(className, Assembly.Load(assemblyName));
				}
				return manager;
			}
		}

		private static ResourceManager GetResourceManager(string clientName)
		{
			XmlElement resource = ConfigurationManager.GetXmlNode(string.Format("/cfg:Configuration//*[self::cfg:localization or self::edt:localization]/cfg:clientresource[@clientname = {0}]", Utils.GetXPathValue(clientName))) as XmlElement;
			if (resource == null) return null;
			string[] serverType = resource.GetAttribute("servertype").Split(',');
			return serverType.Length < 2 ? null : GetResourceManager(serverType[0].Trim(), serverType[1].Trim());
		}
	}
}

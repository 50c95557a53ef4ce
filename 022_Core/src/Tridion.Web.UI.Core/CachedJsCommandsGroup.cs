/*
 * Builds the JavaScript for one named command set from configuration. ResolveResources finds the
 * command set, adds each dependency as a shared JavaScript group keyed "group-js::" plus its name,
 * and builds a script that registers every command. WriteContents writes the inherited group
 * content and then appends that registration script.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Xml;

using Tridion.Web.UI.Core.Resources;

#pragma warning disable 1591 // Ignore "Missing XML Comment"

namespace Tridion.Web.UI.Core
{
	internal class CachedJsCommandsGroup : CachedJsGroup
	{
		private string _commandsRegistration;

		internal CachedJsCommandsGroup(string name) : base(name) { }

		public override void WriteContents(HttpResponse response, CachedResourceType resourceType, List<ICachedResource> writtenResources)
		{
			// Dependency scripts are written before the registration lines, because each line runs
			// "new" on an implementation that those scripts are expected to define.
			base.WriteContents(response, resourceType, writtenResources);
			response.Write(_commandsRegistration);
		}

		/// <summary>
		/// The command set is looked up at the top level first, then inside editor configurations,
		/// then inside model configurations; the first match wins.
		/// </summary>
		private System.Xml.XmlElement GetCommandSetElement(string commandSetName)
		{
			string xpath1 = "/cfg:Configuration/cfg:commands/cfg:commandset[@id = \"" + commandSetName + "\"]";
			XmlNode result = ConfigurationManager.GetXmlNode(xpath1);
			if (result == null)
			{
				string xpath2 = "/cfg:Configuration/cfg:editors/cfg:editor[@name]/edt:Configuration/edt:commands/cfg:commandset[@id = \"" + commandSetName + "\"]";
				result = ConfigurationManager.GetXmlNode(xpath2);
			}
			if (result == null)
			{
				string xpath3 = "/cfg:Configuration/cfg:models/cfg:model[@name]/edt:Configuration/edt:commands/cfg:commandset[@id = \"" + commandSetName + "\"]";
				result = ConfigurationManager.GetXmlNode(xpath3);
			}

			return (XmlElement)result;
		}

		protected override Dictionary<string, ICachedResource> ResolveResources(Dictionary<string, ICachedResource> resources)
		{
			XmlElement commandSetElement = GetCommandSetElement(_name);
			if (commandSetElement == null)
			{
				string message = String.Format(Tridion_Web_Core_Strings.ConfigurationCommandSetNotFoundError, _name);
				// A command set that cannot be found stops resolution with an exception carrying
				// its name.
				throw new Exception(message);
			}

			XmlNodeList dependencies = commandSetElement.SelectNodes("cfg:dependencies/cfg:dependency", ConfigurationManager.NamespaceManager);
			string key;
			foreach (XmlElement dependency in dependencies)
			{
				// Surrounding whitespace is trimmed, so "  Foo.Bar " gives the key
				// "group-js::Foo.Bar".
				string dependencyName = dependency.InnerText.Trim();
				key = "group-js::" + dependencyName;
				if (!resources.ContainsKey(key))
				{
					resources.Add(key, CachedResourcesManager.GetResource(key, delegate { return new CachedJsGroup(dependencyName); }));
				}
			}

			StringBuilder sb = new StringBuilder();
			// Only commands with both attributes count; name="Save" and
			// implementation="Ns.SaveCommand" give the line $commands.registerCommand("Save", new
			// Ns.SaveCommand);.
			XmlNodeList commands = commandSetElement.SelectNodes("cfg:command[@name and @implementation]", ConfigurationManager.NamespaceManager);
			foreach (XmlElement command in commands)
			{
				sb.AppendFormat("\n$commands.registerCommand(\"{0}\", new {1});", command.GetAttribute("name"), command.GetAttribute("implementation"));
			}
			// The script is rebuilt from scratch on every resolve, so commands removed from
			// configuration drop out.
			_commandsRegistration = sb.ToString();

			return resources;
		}
	}
}
#pragma warning restore 1591

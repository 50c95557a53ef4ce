/*
 * Builds a JavaScript snippet that assigns `$config` properties from the configuration: paths,
 * version, CSRF names, supported browsers, models, and a registration object for each editor. The
 * Contents getter rebuilds the text when no copy is cached or the cached copy is not newer than
 * ConfigurationManager.LastModifiedTime. It passes the text through the script filters marked
 * Always and stores it with a timestamp under a static lock. The private builders append nested
 * object literals into the caller's StringBuilder, putting commas only between entries.
 * WriteContents sends Contents to the response, and every GetLastModifiedTime overload reports the
 * configuration's modification time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;
using Tridion.Web.UI.Core.Configuration.Resources.Filtering;

namespace Tridion.Web.UI.Core
{
	#region CachedJsConfiguration
	/// <summary>
	/// Generates and caches the client-side system configuration script.
	/// </summary>
	internal class CachedJsConfiguration : ICachedResource
	{
		/// <summary>
		/// Static, so one lock object is shared by every instance of this class.
		/// </summary>
		private static readonly object _inUse = new object();

		/// <summary>
		/// Null until the first build; IsContentValid treats null as stale, so the first read of
		/// Contents always generates the script.
		/// </summary>
		private string _contents;
		/// <summary>
		/// Compared against ConfigurationManager.LastModifiedTime in IsContentValid; stored through
		/// Utils.getDateTimeToSeconds, as is done in both the constructor and Contents.
		/// </summary>
		private DateTime _lastCheckTime = DateTime.MinValue;

		#region CachedJsConfiguration constructor
		internal CachedJsConfiguration()
		{
			DateTime now = DateTime.Now;
			// Setting a time here does not make the instance valid, because _contents is still
			// null.
			_lastCheckTime = Utils.getDateTimeToSeconds(now);
		}
		#endregion

		#region makeFileComment
		/// <summary>
		/// Wraps text as a JavaScript line comment ending in CRLF; Contents uses it only when
		/// ClientDebug is on.
		/// </summary>
		protected string makeFileComment(string text)
		{
			return string.Format("// {0} \r\n", text);
		}
		#endregion

		#region Contents
		/// <summary>
		/// Gets the contents.
		/// </summary>
		/// <value>The contents.</value>
		public string Contents
		{
			get
			{
				// Checked outside the lock, so several threads can build at once; the recheck
				// under the lock decides which result is kept.
				if (!IsContentValid)
				{
					// Captured before building starts. If the configuration changes during the
					// build, its LastModifiedTime is later than this stamp, and the next read
					// rebuilds.
					DateTime now = DateTime.Now;
					StringBuilder sb = new StringBuilder();

					sb.AppendFormat("$config.RootPath = \"{0}\";\n", ConfigurationManager.RootPath);
					sb.AppendFormat("$config.CorePath = \"{0}\";\n", ConfigurationManager.CorePath);
					sb.AppendFormat("$config.Version = \"{0}\";\n", ConfigurationManager.Version);
					sb.AppendFormat("$config.Modification = \"{0}\";\n", ConfigurationManager.Modification);
					sb.AppendFormat("$config.PreviewPath = \"{0}\";\n", ConfigurationManager.PreviewDirectory);
					sb.AppendFormat("$config.CsrfTokenCookieName = \"{0}\";\n", Utils.GetJavascriptString(ConfigurationManager.CsrfTokenCookieName));
					sb.AppendFormat("$config.CsrfTokenHeaderName = \"{0}\";\n", Utils.GetJavascriptString(ConfigurationManager.CsrfTokenHeaderName));

					// Entries are collected apart from sb so they can be wrapped in the array
					// literal; the XPath drops browsers marked notTested='true'.
					StringBuilder browsers = new StringBuilder();
					bool firstBrowser = true;
					System.Xml.XmlNodeList browserList = ConfigurationManager.GetXmlNodeList("/cfg:Configuration/cfg:servicemodel/cfg:client/cfg:supportedbrowsers/cfg:browser[not(@notTested='true')]");
					foreach (System.Xml.XmlNode broNode in browserList)
					{
						string browserName = broNode.Attributes["name"].Value;
						string regexp = broNode.Attributes["regExp"].Value;
						// The first entry gets no separator; each later entry is preceded by
						// ",\n", so two browsers give "\t{...},\n\t{...}".
						if (firstBrowser)
						{
							firstBrowser = false;
						}
						else
						{
							browsers.AppendLine(",");
						}
						browsers.Append("\t{");
						browsers.AppendFormat("name:\"{0}\", regExp:\"{1}\" ", Utils.GetJavascriptString(browserName), Utils.GetJavascriptString(regexp));
						browsers.Append("}");
					}
					// With no matching browsers this emits "[\n\n]", an empty array.
					sb.AppendFormat("$config.SupportedBrowsers = [\n{0}\n];\n", browsers.ToString());

					sb.AppendLine("$config.Models = {");
					// Counts emitted models so that a comma comes before every entry but the
					// first; it is reset and reused for editors below.
					int i = 0;
					System.Xml.XmlNodeList modelList = ConfigurationManager.GetXmlNodeList("/cfg:Configuration/cfg:models/cfg:model/@name");
					foreach (System.Xml.XmlAttribute attrName in modelList)
					{
						string modelName = attrName.Value;
						if (i++ > 0) sb.AppendLine(",");
						sb.AppendFormat("\"{0}\": {{\n", modelName);
						sb.AppendFormat("vdir: \"{0}\"", ConfigurationManager.GetModelUrl(modelName));
						// The clientconfiguration element is sent as an escaped XML string under
						// "configuration", and only when it exists.
						System.Xml.XmlNode config = ConfigurationManager.GetModelXmlNode(modelName, "edt:Configuration/edt:settings/edt:customconfiguration/edt:clientconfiguration");
						if (config != null)
						{
							sb.AppendFormat(",configuration: \"{0}\"", Utils.GetJavascriptString(config.OuterXml));
						}
						sb.Append("}");
					}
					sb.AppendLine("};");

					sb.AppendLine("$config.Editors = {");
					i = 0;
					System.Xml.XmlNodeList editorList = ConfigurationManager.GetXmlNodeList("/cfg:Configuration/cfg:editors/cfg:editor/@name");
					// Each editor object always carries vdir, theme, edittypes, listdefinitions,
					// extensions, dependencies and the two flags. navigatorurl, environment,
					// configuration and spellcheckerlanguages are added only when their settings
					// are present.
					foreach (System.Xml.XmlAttribute attrName in editorList)
					{
						string editorName = attrName.Value;
						if (i++ > 0) sb.AppendLine(",");
						sb.AppendFormat("\"{0}\": {{\n", editorName);
						sb.AppendFormat("vdir: \"{0}\",\n", ConfigurationManager.GetEditorUrl(editorName));
						sb.AppendFormat("theme: \"{0}\",\n", ConfigurationManager.GetEditorThemeUrl(editorName));

						sb.Append("edittypes:");
						buildItemtypeEditorRegistration(editorName, sb);

						sb.AppendLine(",");
						sb.Append("listdefinitions:");
						buildListDefinitionsEditorRegistration(editorName, sb);

						sb.AppendLine(",");
						sb.Append("extensions:");
						buildEditorExtensions(editorName, sb);

						sb.AppendLine(",");
						sb.Append("dependencies:");
						buildEditorDependencies(editorName, sb);

						string urlValue = ConfigurationManager.GetEditorTextValue(editorName, "edt:Configuration/edt:settings/edt:navigatorurl");
						if (!string.IsNullOrEmpty(urlValue))
						{
							sb.AppendLine(",");
							sb.AppendFormat("navigatorurl: \"{0}\"", urlValue);
						}

						// The environment entry depends only on themurl being non-empty; a missing
						// name becomes "".
						string themeValue = ConfigurationManager.GetEditorTextValue(editorName, "edt:Configuration/edt:settings/edt:environment/edt:themurl");
						if (!string.IsNullOrEmpty(themeValue))
						{
							string nameValue = ConfigurationManager.GetEditorTextValue(editorName, "edt:Configuration/edt:settings/edt:environment/edt:name");
							sb.AppendLine(",");
							sb.AppendFormat("environment: {{name: \"{0}\", themePath: \"{1}\"}}", Utils.GetJavascriptString(nameValue ?? ""), Utils.GetJavascriptString(themeValue));
						}

						System.Xml.XmlNode customConfig = ConfigurationManager.GetEditorXmlNode(editorName, "edt:Configuration/edt:settings/edt:customconfiguration/edt:clientconfiguration");
						if (customConfig != null)
						{
							sb.AppendLine(",");
							sb.AppendFormat("configuration: \"{0}\"", Utils.GetJavascriptString(customConfig.OuterXml));
						}

						System.Xml.XmlNode spellNode = ConfigurationManager.GetEditorXmlNode(editorName,
							"edt:Configuration/edt:settings/edt:customconfiguration/edt:spellcheckerlanguages");
						if (spellNode != null)
						{
							sb.AppendLine(",");
							sb.AppendFormat("spellcheckerlanguages: \"{0}\"", Utils.GetJavascriptString(spellNode.OuterXml));
						}

						// Defaults to true; only the exact text "false" disables it, so "False" or
						// "0" leave it true.
						bool enableWorkflowInfo = true;
						System.Xml.XmlNode enableWorkflowInfoNode = ConfigurationManager.GetEditorXmlNode(editorName, 
							"edt:Configuration/edt:settings/edt:customconfiguration/edt:enableworkflowinfo");
						if (enableWorkflowInfoNode != null)
						{
							enableWorkflowInfo = enableWorkflowInfoNode.InnerText != "false";
						}
						sb.AppendLine(",");
						// bool.ToString yields "True"/"False"; lowering gives the JavaScript
						// literals true/false.
						sb.AppendFormat("enableworkflowinfo: {0}", enableWorkflowInfo.ToString(CultureInfo.InvariantCulture).ToLower());

						bool enablePublishingManagement = true;
						System.Xml.XmlNode enablePublishingManagementNode = ConfigurationManager.GetEditorXmlNode(editorName, 
							"edt:Configuration/edt:settings/edt:customconfiguration/edt:enablepublishingmanagement");
						if (enablePublishingManagementNode != null)
						{
							enablePublishingManagement = enablePublishingManagementNode.InnerText != "false";
						}
						sb.AppendLine(",");
						sb.AppendFormat("enablepublishingmanagement: {0}", enablePublishingManagement.ToString(CultureInfo.InvariantCulture).ToLower());

						sb.Append("}");
					}
					sb.AppendLine("};");

					// The last statement, written without a trailing newline.
					sb.AppendFormat("$config.DefaultEditor = \"{0}\";", ConfigurationManager.DefaultEditor);

					// Double-checked: if another thread stored valid content while this one was
					// building, this build is discarded.
					lock (_inUse)
					{
						if (!IsContentValid)
						{
							_contents = PreprocessContents(sb.ToString());
							_lastCheckTime = Utils.getDateTimeToSeconds(now);
						}
					}
				}
				// The debug header is added on every read rather than cached, so ClientDebug takes
				// effect without a rebuild.
				return (ConfigurationManager.ClientDebug ? makeFileComment("GENERATED SYSTEM CONFIGURATION") : "") + _contents;
			}
		}
		#endregion

		#region GetLastModifiedTime
		/// <summary>
		/// Gets the last modified time.
		/// </summary>
		/// <returns></returns>
		public virtual DateTime GetLastModifiedTime()
		{
			return GetLastModifiedTime(CachedResourceType.Any);
		}
		/// <summary>
		/// Gets the last modified time.
		/// </summary>
		/// <param name="resourceType">Type of the resource.</param>
		/// <returns></returns>
		public virtual DateTime GetLastModifiedTime(CachedResourceType resourceType)
		{
			return GetLastModifiedTime(resourceType, null);
		}
		/// <summary>
		/// Gets the last modified time.
		/// </summary>
		/// <param name="checkedResources">The checked resources.</param>
		/// <returns></returns>
		public virtual DateTime GetLastModifiedTime(List<ICachedResource> checkedResources)
		{
			return GetLastModifiedTime(CachedResourceType.Any, checkedResources);
		}
		/// <summary>
		/// Gets the last modified time.
		/// </summary>
		/// <param name="resourceType">Type of the resource.</param>
		/// <param name="checkedResources">The checked resources.</param>
		/// <returns></returns>
		public virtual DateTime GetLastModifiedTime(CachedResourceType resourceType, List<ICachedResource> checkedResources)
		{
			// Every overload ends here; resourceType and checkedResources are ignored, and only
			// the configuration's time counts.
			return ConfigurationManager.LastModifiedTime;
		}
		#endregion

		#region ContentType
		public string ContentType
		{
			get
			{
				return "text/javascript";
			}
		}
		#endregion

		#region WriteContents
		public void WriteContents(HttpResponse response)
		{
			WriteContents(response, CachedResourceType.Any);
		}
		public void WriteContents(HttpResponse response, CachedResourceType resourceType)
		{
			WriteContents(response, resourceType, null);
		}
		public void WriteContents(HttpResponse response, CachedResourceType resourceType, List<ICachedResource> writtenResources)
		{
			// resourceType and writtenResources are ignored; reading Contents may rebuild the
			// cache first.
			response.Write(Contents);
		}
		#endregion

		#region PreprocessContents
		protected virtual string PreprocessContents(string contents)
		{
			// Filters run in list order, each on the previous output, and only those whose Enabled
			// is Always; a null or empty list returns the text unchanged.
			List<Configuration.Resources.Filtering.TextFilter> filters = FilterManager.GetFilters(ResourceType.Script);
			if (filters != null && filters.Count > 0)
			{
				foreach (Configuration.Resources.Filtering.TextFilter filter in filters)
				{
					if (filter.Enabled == Configuration.Resources.Filtering.TextFilterEnabled.Always)
					{
						contents = filter.Process(contents, null);
					}
				}
			}
			return contents;
		}
		#endregion

		#region Builders
		/// <summary>
		/// Renders the names of the editors the given editor depends on as a JavaScript array.
		/// </summary>
		private void buildEditorDependencies(string editorName, StringBuilder sb)
		{
			sb.Append("[");
			// Each dependency element's inner text becomes an escaped string in the array, e.g.
			// ["a",\n"b"].
			System.Xml.XmlNodeList editorDependencies = ConfigurationManager.GetEditorXmlNodeList(editorName, "edt:Configuration/edt:settings/edt:dependencies/edt:editor");
			bool first = true;
			foreach (System.Xml.XmlElement editorDependency in editorDependencies)
			{
				if (first)
				{
					first = false;
				}
				else
				{
					sb.AppendLine(",");
				}
				sb.AppendFormat("\"{0}\"", Utils.GetJavascriptString(editorDependency.InnerText));
			}
			sb.Append("]");
		}
		/// <summary>
		/// Renders the editor extensions of the given editor as a JavaScript array.
		/// </summary>
		/// <param name="editorName"></param>
		/// <param name="sb"></param>
		private void buildEditorExtensions(string editorName, StringBuilder sb)
		{
			sb.Append("[");
			// Only editorextension elements with a target attribute are included; each becomes
			// {targets:..., listdefinitions:..., edittypes:...}.
			System.Xml.XmlNodeList editorExtensions = ConfigurationManager.GetEditorXmlNodeList(editorName, "edt:Configuration/edt:extensions/ext:editorextensions/ext:editorextension[@target]");
			bool first = true;
			foreach (System.Xml.XmlElement editorExtension in editorExtensions)
			{
				if (first)
				{
					first = false;
				}
				else
				{
					sb.AppendLine(",");
				}

				sb.AppendFormat("{{targets: \"{0}\",\n", Utils.GetJavascriptString(editorExtension.GetAttribute("target")));
				sb.Append("listdefinitions: ");
				buildListDefinitionsEditorExtensionRegistration(editorExtension, sb);
				sb.AppendLine(",");
				sb.Append("edittypes: ");
				buildItemtypeEditorExtensionRegistration(editorExtension, sb);
				sb.AppendLine("}");
			}
			sb.Append("]");
		}
		#endregion

		#region IsContentValid
		private bool IsContentValid
		{
			get
			{
				// Stale unless built and stamped strictly after the last configuration change;
				// equal times count as stale.
				return _contents != null && (_lastCheckTime > ConfigurationManager.LastModifiedTime);
			}
		}
		#endregion
		#region buildItemtypeEditorExtensionRegistration
		private void buildItemtypeEditorExtensionRegistration(System.Xml.XmlElement extension, StringBuilder sb)
		{
			// The XPath is relative to the extension element, and its ext and edt prefixes are
			// resolved through ConfigurationManager.NamespaceManager.
			buildItemtypeRegistration(extension.SelectNodes("ext:editurls/edt:editurl[@url != '']", ConfigurationManager.NamespaceManager), sb);
		}
		#endregion
		#region buildItemtypeEditorRegistration
		private void buildItemtypeEditorRegistration(string editorName, StringBuilder sb)
		{
			// The [@url != ''] predicate leaves out edit urls with an empty url attribute.
			buildItemtypeRegistration(ConfigurationManager.GetEditorXmlNodeList(editorName, "edt:Configuration/edt:settings/edt:editurls/edt:editurl[@url != '']"), sb);
		}
		#endregion
		#region buildItemtypeRegistration
		/// <summary>
		/// Shared by editors and extensions, it emits one object keyed by itemtype; an empty list
		/// gives "{}".
		/// </summary>
		private void buildItemtypeRegistration(System.Xml.XmlNodeList editUrls, StringBuilder sb)
		{
			sb.Append("{");
			bool first = true;
			foreach (System.Xml.XmlElement editurl in editUrls)
			{
				if (first)
				{
					first = false;
				}
				else
				{
					sb.AppendLine(",");
				}
				// GetAttribute returns an empty string for a missing attribute, so an editurl
				// without features yields features:"".
				sb.AppendFormat("\"{0}\":{{url:\"{1}\", features:\"{2}\"}}", editurl.GetAttribute("itemtype"), editurl.GetAttribute("url"), editurl.GetAttribute("features"));
			}
			sb.Append("}");
		}
		#endregion
		#region buildListDefinitionsEditorExtensionRegistration
		private void buildListDefinitionsEditorExtensionRegistration(System.Xml.XmlElement extension, StringBuilder sb)
		{
			// Only views with at least one listdefinition carrying a url are selected.
			buildListDefinitionsRegistration(
				extension.SelectNodes("ext:listdefinitions/edt:view[edt:control/edt:listdefinition/@url]", ConfigurationManager.NamespaceManager),
				sb);
		}
		#endregion
		#region buildListDefinitionsEditorRegistration
		private void buildListDefinitionsEditorRegistration(string editorName, StringBuilder sb)
		{
			buildListDefinitionsRegistration(
				ConfigurationManager.GetEditorXmlNodeList(editorName, "edt:Configuration/edt:settings/edt:listdefinitions/edt:view[edt:control/edt:listdefinition/@url]"),
				sb);
		}
		#endregion
		#region buildListDefinitionsRegistration
		/// <summary>
		/// Builds the three-level map view name, then control id, then idmatch, down to list
		/// definition.
		/// </summary>
		private void buildListDefinitionsRegistration(System.Xml.XmlNodeList views, StringBuilder sb)
		{
			sb.Append("{");
			bool first = true;
			foreach (System.Xml.XmlElement view in views)
			{
				if (first)
				{
					first = false;
				}
				else
				{
					sb.AppendLine(",");
				}
				string viewName = view.GetAttribute("name");
				// A "*" wildcard becomes the empty key, so name="*" is emitted as "":.
				if (viewName == "*") { viewName = ""; }
				sb.AppendFormat("\"{0}\":", viewName);
				buildListDefinitionsForViewRegistration(view, sb);
			}
			sb.Append("}");
		}
		#endregion
		#region buildListDefinitionsForViewRegistration
		private void buildListDefinitionsForViewRegistration(System.Xml.XmlElement view, StringBuilder sb)
		{
			sb.Append("{");
			// All controls of a selected view are emitted, including any with no url-bearing
			// listdefinition; such a control becomes an empty object.
			System.Xml.XmlNodeList controls = view.SelectNodes("edt:control", ConfigurationManager.NamespaceManager);
			bool first = true;
			foreach (System.Xml.XmlElement control in controls)
			{
				if (first)
				{
					first = false;
				}
				else
				{
					sb.AppendLine(",");
				}
				string controlId = control.GetAttribute("id");
				if (controlId == "*") { controlId = ""; }
				sb.AppendFormat("\"{0}\":", controlId);
				buildListDefinitionsForControlRegistration(control, sb);
			}
			sb.Append("}");
		}
		#endregion
		#region buildListDefinitionsForControlRegistration
		private void buildListDefinitionsForControlRegistration(System.Xml.XmlElement control, StringBuilder sb)
		{
			sb.Append("{");
			System.Xml.XmlNodeList listDefinitions = control.SelectNodes("edt:listdefinition", ConfigurationManager.NamespaceManager);
			bool first = true;
			foreach (System.Xml.XmlElement listDefinition in listDefinitions)
			{
				if (first)
				{
					first = false;
				}
				else
				{
					sb.AppendLine(",");
				}

				string idMatch = listDefinition.GetAttribute("idmatch");
				// As with views and controls, "*" maps to the empty key.
				if (idMatch == "*") { idMatch = ""; }
				string handler = listDefinition.GetAttribute("handler");
				// With a handler the entry is {handler:"h", url:"u"}; without one it is {url:"u"}.
				if (!string.IsNullOrEmpty(handler))
				{
					sb.AppendFormat("\"{0}\":{{handler:\"{1}\", url:\"{2}\"}}", Utils.GetJavascriptString(idMatch), Utils.GetJavascriptString(handler), Utils.GetJavascriptString(listDefinition.GetAttribute("url")));
				}
				else
				{
					sb.AppendFormat("\"{0}\":{{url:\"{1}\"}}", Utils.GetJavascriptString(idMatch), Utils.GetJavascriptString(listDefinition.GetAttribute("url")));
				}
			}
			sb.Append("}");
		}
		#endregion
	}
	#endregion
}

using System;
using System.IO;
using System.Security;
using System.ServiceModel.Description;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Xml;
using Tridion.Web.UI.Controls;

namespace Tridion.Web.UI.Core
{
	/// <summary>
	/// Helpers shared by the Web UI core: URL and path handling, editor lookup, string escaping.
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// Joins two URL parts with exactly one slash between them.
		/// </summary>
		public static string CombineUrls(string url1, string url2)
		{
			if (string.IsNullOrEmpty(url1)) return url2 ?? "";
			if (string.IsNullOrEmpty(url2)) return url1;
			bool endSlash = url1.EndsWith("/"), startSlash = url2.StartsWith("/");
			if (endSlash && startSlash) return url1 + url2.Substring(1);
			if (endSlash || startSlash) return url1 + url2;
			return url1 + "/" + url2;
		}

		/// <summary>
		/// Maps an application URL ("/...", "~/...", or relative to the application, as the configured directories are) to its physical path.
		/// </summary>
		public static string MapPath(string url)
		{
			if (HostingEnvironment.IsHosted)
			{
				return HostingEnvironment.MapPath(url.StartsWith("/") || url.StartsWith("~") ? url : "~/" + url);
			}
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, url.TrimStart('~', '/').Replace('/', Path.DirectorySeparatorChar));
		}

		/// <summary>
		/// Cuts the milliseconds off a time (HTTP dates and file times are compared in whole seconds).
		/// </summary>
		public static DateTime getDateTimeToSeconds(this DateTime dateTime)
		{
			return new DateTime(dateTime.Ticks - dateTime.Ticks % TimeSpan.TicksPerSecond, dateTime.Kind);
		}

		/// <summary>
		/// Last write time of a file, in whole seconds; a missing file throws when <paramref name="throwIfMissing"/> is set, else gives DateTime.MinValue.
		/// </summary>
		public static DateTime GetFileModificationDate(string path, bool throwIfMissing)
		{
			if (!File.Exists(path))
			{
				if (throwIfMissing) throw new FileNotFoundException("File not found: " + path, path);
				return DateTime.MinValue;
			}
			return File.GetLastWriteTime(path).getDateTimeToSeconds();
		}

		/// <summary>
		/// Escapes a text for use inside a double-quoted JavaScript string.
		/// </summary>
		public static string GetJavascriptString(string text)
		{
			if (string.IsNullOrEmpty(text)) return "";
			StringBuilder sb = new StringBuilder(text.Length + 16);
			foreach (char c in text)
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '"': sb.Append("\\\""); break;
					case '\'': sb.Append("\\'"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '<': sb.Append("\\u003c"); break;
					case '>': sb.Append("\\u003e"); break;
					default:
						if (c < ' ' || c == '\u2028' || c == '\u2029') sb.AppendFormat("\\u{0:x4}", (int)c);
						else sb.Append(c);
						break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Resolves resource references in a configured name (see <see cref="StringsLocalizationManager.Localize"/>).
		/// </summary>
		public static string ResourceString(string text)
		{
			return StringsLocalizationManager.Localize(text);
		}

		/// <summary>
		/// Escapes a text for an XML attribute or element.
		/// </summary>
		public static string XmlEscape(string text)
		{
			return text == null ? null : SecurityElement.Escape(text);
		}

		/// <summary>
		/// Quotes a value as an XPath string literal.
		/// </summary>
		public static string GetXPathValue(string value)
		{
			value = value ?? "";
			if (!value.Contains("'")) return "'" + value + "'";
			if (!value.Contains("\"")) return "\"" + value + "\"";
			return "concat('" + value.Replace("'", "', \"'\", '") + "')";
		}

		/// <summary>
		/// Name of the editor whose virtual directory holds the given request path; null when none does.
		/// </summary>
		public static string getEditorNameFromRequestPath(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			foreach (XmlAttribute editorName in ConfigurationManager.GetXmlNodeList("/cfg:Configuration/cfg:editors/cfg:editor/@name"))
			{
				if (path.StartsWith(ConfigurationManager.GetEditorUrl(editorName.Value), StringComparison.OrdinalIgnoreCase))
				{
					return editorName.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// Name of the editor of the current request.
		/// </summary>
		public static string GetEditorNameFromHttpContext()
		{
			HttpContext context = HttpContext.Current;
			return context == null ? null : getEditorNameFromRequestPath(context.Request.Path);
		}

		/// <summary>
		/// Name of the editor of the page that holds the control.
		/// </summary>
		public static string GetEditorNameFromControl(Control control)
		{
			TridionPage page = control == null ? null : control.Page as TridionPage;
			if (page != null) return page.Editor;
			return control != null && control.Page != null ? getEditorNameFromRequestPath(control.Page.Request.Path) : GetEditorNameFromHttpContext();
		}

		/// <summary>
		/// Virtual directory of an extension owner ("e:Editor" or "m:Model").
		/// </summary>
		public static string getVDirPrefixFromOwner(string owner)
		{
			if (string.IsNullOrEmpty(owner) || owner.Length < 2) return "";
			string name = owner.Substring(2);
			return owner.StartsWith("m:")
				? CombineUrls("Models", ConfigurationManager.GetModelTextValue(name, "cfg:vdir"))
				: CombineUrls("Editors", ConfigurationManager.GetEditorTextValue(name, "cfg:vdir"));
		}

		/// <summary>
		/// Physical path of a file the current user uploaded: the configured upload directory, one folder per user.
		/// </summary>
		public static string GetUserUploadFileName(string fileName)
		{
			string directory = ConfigurationManager.UploadDirectory ?? "";
			directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, directory);
			HttpContext context = HttpContext.Current;
			string user = context != null && context.User != null && !string.IsNullOrEmpty(context.User.Identity.Name) ? context.User.Identity.Name : "anonymous";
			foreach (char c in Path.GetInvalidFileNameChars())
			{
				user = user.Replace(c, '_');
			}
			return Path.Combine(Path.Combine(directory, user), Path.GetFileName(fileName));
		}

		/// <summary>
		/// Client credentials from the Basic Authorization header of the current request.
		/// </summary>
		public static ClientCredentials GetClientCredentialsFromBasicAuthHeader()
		{
			ClientCredentials credentials = new ClientCredentials();
			string header = HttpContext.Current.Request.Headers["Authorization"] ?? "";
			int space = header.IndexOf(' ');
			string pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(space + 1).Trim()));
			int colon = pair.IndexOf(':');
			credentials.UserName.UserName = colon < 0 ? pair : pair.Substring(0, colon);
			credentials.UserName.Password = colon < 0 ? "" : pair.Substring(colon + 1);
			return credentials;
		}
	}
}

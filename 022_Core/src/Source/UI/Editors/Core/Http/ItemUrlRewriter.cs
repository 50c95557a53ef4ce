using System;
using System.IO;
using System.Web;
using System.Web.Configuration;
using System.Xml;
using System.Xml.XPath;

namespace Tridion.Web.UI.Core.Http
{
    /// <summary>
    /// Url rewriter for item.aspx. for example, a request coming in as http://localhost/WebUI/item.aspx?type=tcm:1-1-65538 will be translated into
    /// /WebUI/Editors/CMEditor/item.aspx?type=tcm:1-1-65538 since as registered by the editors the type 64 needs to be handled by the CMEditor.
    /// </summary>
    public class ItemUrlRewriter : BaseHttpModule
    {
        private readonly IConfigurationManagerWrapper _configurationManager;

        /// <summary>
        /// Lets a different configuration source be supplied; the public constructor uses
        /// ConfigurationManagerWrapper.
        /// </summary>
        internal ItemUrlRewriter(IConfigurationManagerWrapper configurationManager)
        {
            _configurationManager = configurationManager;
        }

        public ItemUrlRewriter()
        {
            _configurationManager = new ConfigurationManagerWrapper();
        }

        /// <summary>
        /// Forwards .aspx path to controls path based on defined mappings between URL and file path
        /// </summary>
        /// <param name="context">System.Web.HttpApplication: Current context</param>
        /// <remarks></remarks>
        public override void OnPostAuthenticateRequest(HttpContextBase context)
        {
            string path = context.Request.Path;
            // The path ending is matched case-sensitively.
            if (path.EndsWith("/item.aspx"))
            {
                string itemTypeName = context.Request.Params["type"];

                if (string.IsNullOrEmpty(itemTypeName))
                {
                    // Without a "type" parameter, the whole query string is used with '=' turned
                    // into ':', e.g. "tcm=1-2-3" gives "tcm:1-2-3".
                    itemTypeName = context.Request.QueryString.ToString().Replace('=', ':');
                }

                // The type is quoted with ToXPathLiteral, so quotes in it stay part of the
                // compared value.
                if (!string.IsNullOrEmpty(itemTypeName))
                {
                    // First, try to find edit url for itemType in default configuration (Web.config)...
                    XmlNode editUrl = _configurationManager.GetXmlNode(string.Format("cfg:Configuration/cfg:editors/cfg:editor[@name]/edt:Configuration/edt:settings/edt:editurls/edt:editurl[@itemtype={0}]/@url", ToXPathLiteral(itemTypeName)));
                    if (editUrl != null)
                    { // if found, determine what editor url to use
                        // Five steps up from the url attribute reach the editor element that holds
                        // the name.
                        string editorname = editUrl.SelectSingleNode("../../../../../@name").Value;
                        string url = editUrl.Value;

                        // But... before concluding ... let's see if an extension overrides the editurl in default configuration
                        editUrl = _configurationManager.GetEditorExtensionsXmlNode(editorname, string.Format("ext:editurls/edt:editurl[@itemtype={0}]/@url", ToXPathLiteral(itemTypeName)));
                        if (editUrl != null)
                        {
                            // Extension nodes sit two levels deeper, so seven steps reach the
                            // owning editor.
                            editorname = editUrl.SelectSingleNode("../../../../../../../@name").Value;
                            url = editUrl.Value;
                        }

                        // ... re-route to urlspecified by editor configuration
                        context.RewritePath(Utils.CombineUrls(_configurationManager.GetEditorUrl(editorname), url));
                        return;
                    }
                }

                // Any other type: show error : throw HTTP exception "No item editor defined..."
                throw new HttpException(string.Format("No item editor is defined for item type \"{0}\".", itemTypeName ?? ""));
            }
        }

        /// <summary>
        /// Builds an XPath string literal. Without a double quote, the value is wrapped in double
        /// quotes; otherwise, without a single quote, in single quotes. With both, it is split at
        /// each double quote into concat, e.g. a"b'c becomes concat("a", '"', "b'c").
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            return "concat(\"" + value.Replace("\"", "\", '\"', \"") + "\")";
        }
    }
}

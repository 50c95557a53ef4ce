/*
 * Resolves a named CSS control into the CSS groups it depends on by finding the control's entry in
 * the configuration, either among the global resources or inside any named editor's own
 * configuration. Each dependency becomes a "group-css::" keyed entry, obtained from
 * CachedResourcesManager.GetResource with a factory delegate that builds a CachedCssGroup for that
 * name. The resulting dictionary is then handed to the base class's resolution, and writing output
 * is left to the base class.
 */
using System.Collections.Generic;
using System.Web;
using System.Xml;

namespace Tridion.Web.UI.Core
{
    internal class CachedCssControl : CachedCssGroup
    {
        internal CachedCssControl(string name)
            : base(name)
        { }

        public override void WriteContents(HttpResponse response, CachedResourceType resourceType, List<ICachedResource> writtenResources)
        {
            base.WriteContents(response, resourceType, writtenResources);
        }

        /// <summary>
        /// Dependencies are added before calling the base, so the base resolution already sees them
        /// in the dictionary it receives.
        /// </summary>
        protected override Dictionary<string, ICachedResource> ResolveResources(Dictionary<string, ICachedResource> resources)
        {

            // The XPath union matches the control under the global resources or under any named
            // editor's resources; when neither matches, the result is null and no dependencies are
            // added.
            XmlNode controlSettings = ConfigurationManager.GetXmlNode(string.Format(
                                            "cfg:Configuration/cfg:resources/cfg:controls/cfg:control[@name=\"{0}\"]" +
                                            "|cfg:Configuration/cfg:editors/cfg:editor[@name]/edt:Configuration/edt:resources/cfg:controls/cfg:control[@name=\"{0}\"]", _name));

            if (controlSettings != null)
            {
                XmlNodeList dependencies = controlSettings.SelectNodes("cfg:dependencies/cfg:dependency", ConfigurationManager.NamespaceManager);
                foreach (XmlElement dependency in dependencies)
                {
                    // The name is trimmed so whitespace around it in the XML does not change the
                    // key; for example " Shared " gives the key "group-css::Shared".
                    string dependencyName = dependency.InnerText.Trim();
                    string key = "group-css::" + dependencyName;
                    // Existing keys are left alone, so a dependency listed twice, or already
                    // supplied by the caller, is added only once.
                    if (!resources.ContainsKey(key))
                    {
                        resources.Add(key,
                                      CachedResourcesManager.GetResource(key,
                                                                         delegate()
	                                                                     {
                                                                             CachedCssGroup resource = new CachedCssGroup(dependencyName);
                                                                             return resource;
                                                                         }
                                                                        ));
                    }
                }
            }
            return base.ResolveResources(resources);
        }
    }
}

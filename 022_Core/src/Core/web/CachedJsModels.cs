/*
 * Builds the model script resource. Its children are the top-level groups of every model
 * configuration, and after writing them it appends generated JavaScript that registers item types,
 * cache ages and item type extensions from the domain model settings. The registration text is
 * rebuilt inside ResolveResources, so it is refreshed together with the resource list whenever the
 * configuration changes.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Xml;
using Tridion.Configuration;
using System.Web;

using Tridion.Web.UI.Core;

namespace Tridion.Web.UI.Core
{
    class CachedJsModels: CachedJsGroup
    {
        public CachedJsModels(String groupName)
            : base(groupName) { 
        }

        public override void  WriteContents(HttpResponse response, CachedResourceType resourceType, List<ICachedResource> writtenResources)
        {
 	        base.WriteContents(response, resourceType, writtenResources);
            // itemRegistrations is filled by ResolveResources, which base.WriteContents triggers
            // by reading Resources before this line runs.
            response.Write(itemRegistrations.ToString());
        }

        StringBuilder itemRegistrations;
        /// <summary>
        /// Does not call the base resolution, so the name given to the constructor is never looked
        /// up as a configured group.
        /// </summary>
        protected override Dictionary<string, ICachedResource> ResolveResources(Dictionary<string, ICachedResource> resources)
        {
            //Core
            XmlNodeList alias = ConfigurationManager.GetXmlNodeList("/cfg:Configuration/cfg:models/cfg:model/edt:Configuration/edt:resources/cfg:groups/cfg:group[not(@name=../cfg:group/cfg:dependencies/cfg:dependency)]");
            foreach (XmlElement node in alias)
            {
                string name = node.GetAttribute("name");
                string key = "group-js::" + name;
                resources.Add(key, CachedResourcesManager.GetResource(key, () => new CachedJsGroup(name)));
            }

            //Editor
            itemRegistrations = new StringBuilder();
            itemRegistrations.Append("\n");

            XmlNodeList editorsAlias = ConfigurationManager.GetXmlNodeList("/cfg:Configuration/cfg:*/cfg:*/edt:Configuration/edt:resources/cfg:groups/cfg:group/cfg:domainmodel[cfg:itemtypes[@factory and @idmatch] or cfg:caching/cfg:cache]");
            if (editorsAlias.Count > 0)
            {
                foreach (XmlElement node in editorsAlias)
                {
                    XmlNodeList itemTypesNodes = node.SelectNodes("cfg:itemtypes[@factory and @idmatch]", ConfigurationManager.NamespaceManager);
                    foreach (XmlElement mappingNode in itemTypesNodes)
                    {
                        // Example: idmatch i, factory f and two itemtype children produce
                        // $config.registerItemTypes("i", "f", then [ with two object literals
                        // separated by a comma and line break, then ]);. Only idmatch goes through
                        // Utils.GetJavascriptString; the other attribute values are inserted as
                        // they stand.
                        itemRegistrations.AppendFormat("$config.registerItemTypes(\"{0}\", \"{1}\",\n[", Utils.GetJavascriptString(mappingNode.GetAttribute("idmatch")), mappingNode.GetAttribute("factory"));

                        XmlNodeList itemTypeNodes = mappingNode.SelectNodes("cfg:itemtype", ConfigurationManager.NamespaceManager);
                        bool first = true;
                        foreach (XmlElement itemNode in itemTypeNodes)
                        {
                            if (first)
                                first = false;
                            else
                                itemRegistrations.AppendLine(",");

                            itemRegistrations.AppendFormat("{{id:\"{0}\", alias:\"{1}\", implementation:\"{2}\", containedTypes:\"{3}\", containingTypes:\"{4}\"}}", itemNode.GetAttribute("id"), itemNode.GetAttribute("alias"), itemNode.GetAttribute("implementation"), itemNode.GetAttribute("containedTypes"), itemNode.GetAttribute("containingTypes"));
                        }
                        itemRegistrations.Append("]);\n");
                    }
                    XmlNodeList cachingNodes = node.SelectNodes("cfg:caching/cfg:cache", ConfigurationManager.NamespaceManager);
                    foreach (XmlElement cachingNode in cachingNodes)
                    {
                        // max-age is written without quotes, so it appears in the script as a bare
                        // literal.
                        itemRegistrations.AppendFormat("$config.setCacheMaxAge(\"{0}\", {1});\n", cachingNode.GetAttribute("implementation"), cachingNode.GetAttribute("max-age"));
                    }
                }

                // Model extension item types are emitted only when at least one domain model
                // matched above, because this code sits inside that check.
                XmlNodeList modelExtensionItemTypesNodes = ConfigurationManager.GetXmlNodeList("/cfg:Configuration/*/*/edt:Configuration/edt:extensions/ext:modelextensions/cfg:itemtypes/cfg:itemtype[@id and @implementation]");
                foreach (XmlElement itemTypeNode in modelExtensionItemTypesNodes)
                {
                    itemRegistrations.AppendFormat("$config.registerItemTypeExtension(\"{0}\", \"{1}\");\n", itemTypeNode.GetAttribute("id"), itemTypeNode.GetAttribute("implementation"));
                }
            }
            return resources;
            

        }
    }
}

/*
 * Resolves a control's script resources. It finds the control's configuration node, either in the
 * core resources or in any editor's resources, and adds one group-js entry for each listed
 * dependency. It then hands the same dictionary to CachedJsGroup's resolution of a group with the
 * control's name.
 */
using System;
using Tridion.Configuration;
using System.Collections.Generic;
using System.Xml;
using System.Web;

using Tridion.Web.UI.Core;

namespace Tridion.Web.UI.Core
{
    /// <summary>
    /// Subclass of CachedJsGroup which is used to store control configurations
    /// </summary>
    internal class CachedJsControl: CachedJsGroup
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name of the control</param>
        internal CachedJsControl(String name):
            base(name)
        {

        }
        #endregion

        #region PRIVATE and PROTECTED methods

        /// <summary>
        /// Only delegates to the group writer, so a control is written exactly like any other
        /// group.
        /// </summary>
        public override void WriteContents(HttpResponse response, CachedResourceType resourceType, List<ICachedResource> writtenResources)
        {
            base.WriteContents(response, resourceType, writtenResources);
        }

        protected override Dictionary<string, ICachedResource> ResolveResources(Dictionary<string, ICachedResource> resources)
        {
            // The XPath union covers both the core control list and every editor's control list; a
            // missing node means no dependencies are added, not an error.
            XmlNode configurationNode = ConfigurationManager.GetXmlNode(String.Format("cfg:Configuration/cfg:resources/cfg:controls/cfg:control[@name='{0}']|cfg:Configuration/cfg:editors/cfg:editor[@name]/edt:Configuration/edt:resources/cfg:controls/cfg:control[@name='{0}']",
                _name));
            if(configurationNode != null)
            {
                //Dependencies
                XmlNodeList dependentNodes = configurationNode.SelectNodes("cfg:dependencies/cfg:dependency", ConfigurationManager.NamespaceManager);
                foreach(XmlElement node in dependentNodes)
                {
                    // The group-js:: prefix matches the keys CachedJsGroup uses, so a dependency
                    // that the group also lists is not added twice.
                    string key = "group-js::" + node.InnerText.Trim();
                    if(!resources.ContainsKey(key))
                        resources.Add(key, CachedResourcesManager.GetResource(key, ()=>new CachedJsGroup(node.InnerText.Trim())));
                }
            }
            // The base call runs after the dependencies are in the dictionary, and it throws
            // unless a group with the control's name is also configured.
            return base.ResolveResources(resources);
        }
        #endregion
    }
}

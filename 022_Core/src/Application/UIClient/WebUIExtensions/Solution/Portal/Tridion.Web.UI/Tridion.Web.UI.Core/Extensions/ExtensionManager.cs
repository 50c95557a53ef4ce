/*
 * Builds, for one user-interface control, the lists of controls to remove and to inject, using
 * extension declarations read from the shared XML configuration. Each public getter runs the same
 * scan: it selects the editorextension elements whose target equals context.EditorName and that
 * declare one kind of section, then reads that section's remove and add lists. IsApplicable
 * filters every entry against the control's view and id, or against a custom evaluator, and
 * entries that pass become ids in ControlsToRemove or ExtensionEntryInfo objects in ControlsToAdd.
 * Before each filter call the entry's XML is stored in context.UserData under "extensionInfo" so
 * that an evaluator can see it. A separate, lock-guarded cache holds the configured DataExtender
 * instances and is rebuilt when the configuration's last-modified time moves past the time the
 * cache was built.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml;
using System.Threading;
using Tridion.Web.UI.Core.Extensibility.Interfaces;

namespace Tridion.Web.UI.Core.Extensibility
{
    /// <summary>
    /// Helper class to configure extensions that can be done using configuration only.<br/>
    /// This class reads the .Config files that match to a given TridionControl and finds configured   
    /// extensions, it can then perform the required function the configuration calls for.<br/>
    /// This class is expected to be called when the View's PreRender function in the codebehind of a TridionControl .tcml is called to perform any
    /// required changes to the TridionControl.
    /// </summary>
    public static class ExtensionManager
    {
        /// <summary>
        /// Lock object taken by both GetDataExtenderExtensions and ResetCache, so building the
        /// cache and clearing it never overlap.
        /// </summary>
        private static object _inUse = new object();
        /// <summary>
        /// Cached DataExtender instances; null means the cache has not been built yet or was
        /// cleared by ResetCache, and the next GetDataExtenderExtensions call rebuilds it.
        /// </summary>
        private static List<DataExtender> _dataExtenders = null;

        /// <summary>
        /// Set to ConfigurationManager.LastModifiedTime after each extension scan that finishes
        /// without an exception, and set back to DateTime.MinValue by ResetCache.
        /// </summary>
        private static DateTime lastModified = DateTime.MinValue;
        /// <summary>
        /// Configuration time at which _dataExtenders was last built; a later
        /// ConfigurationManager.LastModifiedTime marks the cache as stale.
        /// </summary>
        private static DateTime _dataExtendersModified = DateTime.MinValue;

        /// <summary>
        /// Returns a collection of extensions applicable to for tabpages in the give context
        /// </summary>
        /// <returns></returns>
        public static ExtensionInfo GetTabExtensions(ExtensionContext context)
        {
            // Same scan as the deck variant, differing only in the section name that
            // GetPagesExtensions puts into its XPath expressions.
            return GetPagesExtensions(context, "tabpages");
        }

        /// <summary>
        /// Returns a collection of extensions applicable to for deckpages in the give context
        /// </summary>
        /// <returns></returns>
        public static ExtensionInfo GetDeckExtensions(ExtensionContext context)
        {
            // "deckpages" becomes both the ext:deckpages condition in the editorextension filter
            // and the ext:deckpages/ext:remove and ext:deckpages/ext:add paths.
            return GetPagesExtensions(context, "deckpages");
        }

        /// <summary>
        /// Returns a collection of tabpage extensions applicable to for a control, used for Ribbon pages
        /// </summary>
        /// <returns></returns>
        public static ExtensionInfo GetRibbonPageExtensions(ExtensionContext context)
        {
            // Runs before the try block, so a context whose OwnerControl or Page is null throws to
            // the caller instead of returning an empty ExtensionInfo.
            string temp = context.OwnerControl.Page.GetType().Name.ToLower();
            string prefix = temp + "." + context.OwnerControl.ID;

            ExtensionInfo retVal = new ExtensionInfo();
            try
            {
                // Matches editorextension elements under any two-level configuration entry whose
                // target attribute equals the editor name exactly and which contain a
                // ribbontoolbars child; for EditorName "CME" the predicate becomes [@target="CME"
                // and ext:ribbontoolbars].
                string path = String.Format("cfg:Configuration/cfg:*/cfg:*/edt:Configuration/edt:extensions/ext:editorextensions/ext:editorextension[@target=\"{0}\" and ext:ribbontoolbars]", context.EditorName);
                XmlNodeList nl = ConfigurationManager.GetXmlNodeList(path);
                foreach (XmlNode node in nl)
                {
                    // Four steps up from editorextension (editorextensions, extensions,
                    // edt:Configuration) lands on the configuration entry that declares the
                    // extension, such as a model or editor element.
                    XmlElement rootNode = (XmlElement)(node.SelectSingleNode("../../../.."));
                    string owningExtensionName = rootNode.GetAttribute("name");
                    // owner is overwritten for each matching editorextension, so it always
                    // describes the declaration being processed; entries capture its value when
                    // they are built, while retVal.owner itself ends up holding the owner of the
                    // last matching declaration. Any local name other than model or editor leaves
                    // the previous value in place.
                    switch (rootNode.LocalName)
                    {
                        case "model":
                            retVal.owner = "m:" + owningExtensionName;
                            break;
                        case "editor":
                            retVal.owner = "e:" + owningExtensionName;
                            break;
                    }

                    // Remove entries are processed before add entries for each declaration, so
                    // ControlsToRemove lists ids in configuration order.
                    XmlNodeList extensionNL = node.SelectNodes("ext:ribbontoolbars/ext:remove/ext:extension", ConfigurationManager.NamespaceManager);

                    foreach (XmlNode extensioNode in extensionNL)
                    {
                        XmlElement extensionElement = (XmlElement)extensioNode;
                        string name = Utils.ResourceString(extensionElement.GetAttribute("name"));
                        string id = extensionElement.GetAttribute("id");
                        // Stored before IsApplicable so that a custom evaluator receives this
                        // entry's XML; the value is overwritten for every entry and, after the
                        // method returns, holds the last entry examined.
                        if (context.UserData.ContainsKey("extensionInfo"))
                        {
                            context.UserData["extensionInfo"] = extensionElement.OuterXml;
                        }
                        else
                        {
                            context.UserData.Add("extensionInfo", extensionElement.OuterXml);
                        }
                        // A disabled entry, an entry whose filters do not match this control, or
                        // an entry with no ext:apply child (which throws and ends the whole scan
                        // through the outer catch) is not added.
                        if (IsApplicable(extensioNode as XmlElement, context))
                        {
                            // The id attribute is taken as is; GetAttribute returns an empty
                            // string when it is missing, so an entry without an id adds "" to the
                            // list.
                            retVal.ControlsToRemove.Add(id);
                        }
                    }

                    // Only add entries that contain an ext:control child are treated as ribbon
                    // pages; entries with ext:group or ext:command are left to the group and
                    // button getters.
                    extensionNL = node.SelectNodes("ext:ribbontoolbars/ext:add/ext:extension[ext:control]", ConfigurationManager.NamespaceManager);

                    foreach (XmlNode extensionNode
                        in extensionNL)
                    {
                        if (context.UserData.ContainsKey("extensionInfo"))
                        {
                            context.UserData["extensionInfo"] = extensionNode.OuterXml;
                        }
                        else
                        {
                            context.UserData.Add("extensionInfo", extensionNode.OuterXml);
                        }
                        if (IsApplicable(extensionNode as XmlElement, context))
                        {
                            // An owner control that does not implement IExtendableTridionControl
                            // gets no added controls, although its remove list is still filled.
                            IExtendableTridionControl extendableControl = context.OwnerControl as IExtendableTridionControl;
                            if (extendableControl != null)
                            {
                                IExtendableTridionControl extContext = extendableControl;

                                // Deep copy, so whatever the owner control does with the injected
                                // node leaves the shared configuration document unchanged.
                                XmlNode nodeToInject = extensionNode.CloneNode(true);
                                XmlElement element = extensionNode as XmlElement;
                                // The displayed name passes through Utils.ResourceString, unlike
                                // the toolbar, context menu and options panel getters, which use
                                // the raw attribute.
                                string newID = Utils.ResourceString(element.GetAttribute("name"));
                                string assignID = element.GetAttribute("assignid");

                                List<string> groupDependencies = new List<string>();
                                // Starts from an empty list for each entry, so dependencies are
                                // never shared between entries.
                                GetExtensionResources(extensionNode as XmlElement, ref groupDependencies);

                                // An empty string, returned when the attribute is absent, is
                                // passed on unchanged.
                                string insertBefore = ((XmlElement)extensionNode).GetAttribute("insertbefore");

                                // Ribbon pages need no insert-before-group, group id or page id,
                                // so those three positional arguments are empty.
                                ExtensionEntryInfo entry = new ExtensionEntryInfo(newID, extContext, nodeToInject, insertBefore,
                                    string.Empty,
                                    string.Empty,
                                    string.Empty,
                                    groupDependencies,
                                    retVal.owner);
                                retVal.ControlsToAdd.Add(entry);
                            }
                        }
                    }
                }

                // Skipped when an exception occurs, so lastModified only advances after a complete
                // scan.
                lastModified = ConfigurationManager.LastModifiedTime;
            }
            catch (Exception)
            {
            }

            // When an exception occurs, everything collected up to that point is still returned,
            // together with whatever owner was last assigned.
            return retVal;
        }

        /// <summary>
        /// Returns a collection of tabpage extensions applicable to for a control, used for Ribbon groups
        /// </summary>
        /// <returns></returns>
        public static ExtensionInfo GetRibbonGroupExtensions(ExtensionContext context)
        {
            // Like the other getters, dereferences OwnerControl.Page outside the try block, so a
            // missing owner throws rather than returning an empty result.
            string temp = context.OwnerControl.Page.GetType().Name.ToLower();
            string prefix = temp + "." + context.OwnerControl.ID;

            ExtensionInfo retVal = new ExtensionInfo();
            try
            {
                // Same declaration filter as the ribbon page getter; the three ribbon getters
                // differ only in which add entries they pick.
                string path = String.Format("cfg:Configuration/cfg:*/cfg:*/edt:Configuration/edt:extensions/ext:editorextensions/ext:editorextension[@target=\"{0}\" and ext:ribbontoolbars]", context.EditorName);
                XmlNodeList nl = ConfigurationManager.GetXmlNodeList(path);
                foreach (XmlNode node in nl)
                {
                    XmlElement rootNode = (XmlElement)(node.SelectSingleNode("../../../.."));
                    string owningExtensionName = rootNode.GetAttribute("name");
                    switch (rootNode.LocalName)
                    {
                        case "model":
                            retVal.owner = "m:" + owningExtensionName;
                            break;
                        case "editor":
                            retVal.owner = "e:" + owningExtensionName;
                            break;
                    }

                    // The ribbontoolbars remove list is read by all three ribbon getters, so one
                    // remove entry lands in the result of each of them.
                    XmlNodeList extensionNL = node.SelectNodes("ext:ribbontoolbars/ext:remove/ext:extension", ConfigurationManager.NamespaceManager);

                    foreach (XmlNode extensioNode in extensionNL)
                    {
                        if (context.UserData.ContainsKey("extensionInfo"))
                        {
                            context.UserData["extensionInfo"] = extensioNode.OuterXml;
                        }
                        else
                        {
                            context.UserData.Add("extensionInfo", extensioNode.OuterXml);
                        }
                        // Unlike the page getter, name and id are read only after the entry passes
                        // the filter.
                        if (IsApplicable(extensioNode as XmlElement, context))
                        {
                            XmlElement extensionElement = (XmlElement)extensioNode;
                            string name = Utils.ResourceString(extensionElement.GetAttribute("name"));
                            string id = extensionElement.GetAttribute("id");
                            retVal.ControlsToRemove.Add(id);
                        }
                    }

                    // Selects add entries that carry an ext:group child, that is ribbon groups.
                    extensionNL = node.SelectNodes("ext:ribbontoolbars/ext:add/ext:extension[ext:group]", ConfigurationManager.NamespaceManager);

                    foreach (XmlNode extensionNode
                        in extensionNL)
                    {
                        if (context.UserData.ContainsKey("extensionInfo"))
                        {
                            context.UserData["extensionInfo"] = extensionNode.OuterXml;
                        }
                        else
                        {
                            context.UserData.Add("extensionInfo", extensionNode.OuterXml);
                        }
                        if (IsApplicable(extensionNode as XmlElement, context))
                        {
                            IExtendableTridionControl extendableControl = context.OwnerControl as IExtendableTridionControl;
                            if (extendableControl != null)
                            {
                                IExtendableTridionControl extContext = extendableControl;

                                XmlNode nodeToInject = extensionNode.CloneNode(true);
                                XmlElement element = extensionNode as XmlElement;
                                string newID = Utils.ResourceString(element.GetAttribute("name"));
                                string assignID = element.GetAttribute("assignid");

                                List<string> groupDependencies = new List<string>();
                                GetExtensionResources(extensionNode as XmlElement, ref groupDependencies);

                                string insertBefore = ((XmlElement)extensionNode).GetAttribute("insertbefore");
                                // pageid names the ribbon page that receives the group and goes
                                // into the seventh constructor argument, the position the button
                                // getter also uses for its page id.
                                string pageID = ((XmlElement)extensionNode).GetAttribute("pageid");

                                // Group entries fill only the page slot; the group-id slot stays
                                // empty because the entry itself is the group.
                                ExtensionEntryInfo entry = new ExtensionEntryInfo(newID, extContext, nodeToInject, insertBefore,
                                    string.Empty,
                                    string.Empty,
                                    pageID,
                                    groupDependencies,
                                    retVal.owner);
                                retVal.ControlsToAdd.Add(entry);
                            }
                        }
                    }
                }
                lastModified = ConfigurationManager.LastModifiedTime;
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Returns a collection of tabpage extensions applicable to for a control, used for Ribbon Buttons
        /// </summary>
        /// <returns></returns>
        public static ExtensionInfo GetRibbonButtonExtensions(ExtensionContext context)
        {
            string temp = context.OwnerControl.Page.GetType().Name.ToLower();
            string prefix = temp + "." + context.OwnerControl.ID;

            ExtensionInfo retVal = new ExtensionInfo();
            try
            {
                // Same ribbontoolbars declaration filter as the page and group getters.
                string path = String.Format("cfg:Configuration/cfg:*/cfg:*/edt:Configuration/edt:extensions/ext:editorextensions/ext:editorextension[@target=\"{0}\" and ext:ribbontoolbars]", context.EditorName);
                XmlNodeList nl = ConfigurationManager.GetXmlNodeList(path);
                foreach (XmlNode node in nl)
                {
                    XmlElement rootNode = (XmlElement)(node.SelectSingleNode("../../../.."));
                    string owningExtensionName = rootNode.GetAttribute("name");
                    switch (rootNode.LocalName)
                    {
                        case "model":
                            retVal.owner = "m:" + owningExtensionName;
                            break;
                        case "editor":
                            retVal.owner = "e:" + owningExtensionName;
                            break;
                    }

                    XmlNodeList extensionNL = node.SelectNodes("ext:ribbontoolbars/ext:remove/ext:extension", ConfigurationManager.NamespaceManager);

                    foreach (XmlNode extensioNode in extensionNL)
                    {
                        if (context.UserData.ContainsKey("extensionInfo"))
                        {
                            context.UserData["extensionInfo"] = extensioNode.OuterXml;
                        }
                        else
                        {
                            context.UserData.Add("extensionInfo", extensioNode.OuterXml);
                        }
                        if (IsApplicable(extensioNode as XmlElement, context))
                        {
                            XmlElement extensionElement = (XmlElement)extensioNode;
                            string name = Utils.ResourceString(extensionElement.GetAttribute("name"));
                            string id = extensionElement.GetAttribute("id");
                            retVal.ControlsToRemove.Add(id);
                        }
                    }

                    // Selects add entries with an ext:command child, which this getter treats as
                    // buttons.
                    extensionNL = node.SelectNodes("ext:ribbontoolbars/ext:add/ext:extension[ext:command]", ConfigurationManager.NamespaceManager);

                    foreach (XmlNode extensionNode
                        in extensionNL)
                    {
                        if (context.UserData.ContainsKey("extensionInfo"))
                        {
                            context.UserData["extensionInfo"] = extensionNode.OuterXml;
                        }
                        else
                        {
                            context.UserData.Add("extensionInfo", extensionNode.OuterXml);
                        }
                        if (IsApplicable(extensionNode as XmlElement, context))
                        {
                            IExtendableTridionControl extendableControl = context.OwnerControl as IExtendableTridionControl;
                            if (extendableControl != null)
                            {
                                IExtendableTridionControl extContext = extendableControl;

                                XmlNode nodeToInject = extensionNode.CloneNode(true);
                                XmlElement element = extensionNode as XmlElement;
                                string newID = Utils.ResourceString(element.GetAttribute("name"));
                                string assignID = element.GetAttribute("assignid");

                                List<string> groupDependencies = new List<string>();
                                GetExtensionResources(extensionNode as XmlElement, ref groupDependencies);

                                string insertBefore = ((XmlElement)extensionNode).GetAttribute("insertbefore");
                                string pageID = ((XmlElement)extensionNode).GetAttribute("pageid");
                                // groupid and pageid together locate the button: the group inside
                                // the page; both are empty strings when absent.
                                string groupID = ((XmlElement)extensionNode).GetAttribute("groupid");

                                // The sixth argument carries the group id and the seventh the page
                                // id, matching the order used by the group and toolbar getters.
                                ExtensionEntryInfo entry = new ExtensionEntryInfo(newID, extContext, nodeToInject, insertBefore, string.Empty, groupID, pageID, groupDependencies, retVal.owner);
                                retVal.ControlsToAdd.Add(entry);
                            }
                        }
                    }
                }
                lastModified = ConfigurationManager.LastModifiedTime;
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Returns a collection of toolbar extensions  applicable to the control described by the context.
        /// </summary>
        /// <param name="context">The <see cref="ExtensionContext"/> that describes the control.</param>
        /// <returns></returns>
        public static ExtensionInfo GetToolbarExtensions(ExtensionContext context)
        {
            string temp = context.OwnerControl.Page.GetType().Name.ToLower();
            string prefix = temp + "." + context.OwnerControl.ID;

            ExtensionInfo retVal = new ExtensionInfo();
            try
            {
                // Toolbar extensions are declared under ext:toolbars instead of
                // ext:ribbontoolbars.
                string path = String.Format("cfg:Configuration/cfg:*/cfg:*/edt:Configuration/edt:extensions/ext:editorextensions/ext:editorextension[@target=\"{0}\" and ext:toolbars]", context.EditorName);
                XmlNodeList nl = ConfigurationManager.GetXmlNodeList(path);
                foreach (XmlNode node in nl)
                {
                    XmlElement rootNode = (XmlElement)(node.SelectSingleNode("../../../.."));
                    string owningExtensionName = rootNode.GetAttribute("name");
                    switch (rootNode.LocalName)
                    {
                        case "model":
                            retVal.owner = "m:" + owningExtensionName;
                            break;
                        case "editor":
                            retVal.owner = "e:" + owningExtensionName;
                            break;
                    }
                    XmlNodeList extensionNL = node.SelectNodes("ext:toolbars/ext:remove/ext:extension", ConfigurationManager.NamespaceManager);

                    foreach (XmlNode extensioNode in extensionNL)
                    {
                        if (context.UserData.ContainsKey("extensionInfo"))
                        {
                            context.UserData["extensionInfo"] = extensioNode.OuterXml;
                        }
                        else
                        {
                            context.UserData.Add("extensionInfo", extensioNode.OuterXml);
                        }
                        if (IsApplicable(extensioNode as XmlElement, context))
                        {
                            XmlElement extensionElement = (XmlElement)extensioNode;
                            // The raw name attribute is read here, not passed through
                            // Utils.ResourceString.
                            string name = extensionElement.GetAttribute("name");
                            string id = extensionElement.GetAttribute("id");
                            retVal.ControlsToRemove.Add(id);
                        }
                    }

                    // No child-element condition is applied, so every toolbar add entry is
                    // considered.
                    extensionNL = node.SelectNodes("ext:toolbars/ext:add/ext:extension", ConfigurationManager.NamespaceManager);

                    foreach (XmlNode extensionNode in extensionNL)
                    {
                        if (context.UserData.ContainsKey("extensionInfo"))
                        {
                            context.UserData["extensionInfo"] = extensionNode.OuterXml;
                        }
                        else
                        {
                            context.UserData.Add("extensionInfo", extensionNode.OuterXml);
                        }
                        if (IsApplicable(extensionNode as XmlElement, context))
                        {
                            IExtendableTridionControl extendableControl = context.OwnerControl as IExtendableTridionControl;
                            if (extendableControl != null)
                            {
                                XmlNode nodeToInject = extensionNode.CloneNode(true);
                                string name = ((XmlElement)extensionNode).GetAttribute("name");
                                string assignID = ((XmlElement)extensionNode).GetAttribute("assignid");
                                string insertBefore = ((XmlElement)extensionNode).GetAttribute("insertbefore");
                                // insertbeforegroup goes into the fifth constructor argument,
                                // which only this getter fills.
                                string insertBeforeGroup = ((XmlElement)extensionNode).GetAttribute("insertbeforegroup");
                                string groupID = ((XmlElement)extensionNode).GetAttribute("groupid");

                                List<string> groupDependencies = new List<string>();
                                GetExtensionResources(extensionNode as XmlElement, ref groupDependencies);
                                // The entry's id is the unresolved name attribute, and the owner
                                // control is passed directly as the extendable target.
                                ExtensionEntryInfo entry = new ExtensionEntryInfo(name, extendableControl, nodeToInject, insertBefore, insertBeforeGroup, groupID, string.Empty, groupDependencies, retVal.owner);
                                retVal.ControlsToAdd.Add(entry);
                            }
                        }
                    }
                }
                lastModified = ConfigurationManager.LastModifiedTime;
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Returns a collection of context menu extensions applicable to the control described by the context.
        /// </summary>
        /// <param name="context">The <see cref="ExtensionContext"/> that describes the control.</param>
        /// <returns></returns>
        public static ExtensionInfo GetContextMenuExtensions(ExtensionContext context)
        {
            string temp = context.OwnerControl.Page.GetType().Name.ToLower();
            string prefix = temp + "." + context.OwnerControl.ID;

            ExtensionInfo retVal = new ExtensionInfo();
            try
            {
                // Context menu extensions are declared under ext:contextmenus.
                string path = String.Format("cfg:Configuration/cfg:*/cfg:*/edt:Configuration/edt:extensions/ext:editorextensions/ext:editorextension[@target=\"{0}\" and ext:contextmenus]", context.EditorName);
                XmlNodeList nl = ConfigurationManager.GetXmlNodeList(path);
                foreach (XmlNode node in nl)
                {
                    XmlElement rootNode = (XmlElement)(node.SelectSingleNode("../../../.."));
                    string owningExtensionName = rootNode.GetAttribute("name");
                    switch (rootNode.LocalName)
                    {
                        case "model":
                            retVal.owner = "m:" + owningExtensionName;
                            break;
                        case "editor":
                            retVal.owner = "e:" + owningExtensionName;
                            break;
                    }
                    XmlNodeList extensionNL = node.SelectNodes("ext:contextmenus/ext:remove/ext:extension", ConfigurationManager.NamespaceManager);

                    foreach (XmlNode extensioNode in extensionNL)
                    {
                        if (context.UserData.ContainsKey("extensionInfo"))
                        {
                            context.UserData["extensionInfo"] = extensioNode.OuterXml;
                        }
                        else
                        {
                            context.UserData.Add("extensionInfo", extensioNode.OuterXml);
                        }
                        if (IsApplicable(extensioNode as XmlElement, context))
                        {
                            XmlElement extensionElement = (XmlElement)extensioNode;
                            string name = extensionElement.GetAttribute("name");
                            string id = extensionElement.GetAttribute("id");
                            // Reads the id through the attribute collection, so a remove entry
                            // without an id attribute throws a NullReferenceException, which ends
                            // the whole scan through the outer catch; the other getters use
                            // GetAttribute and add an empty string instead.
                            retVal.ControlsToRemove.Add(extensioNode.Attributes["id"].Value);
                        }
                    }

                    extensionNL = node.SelectNodes("ext:contextmenus/ext:add/ext:extension", ConfigurationManager.NamespaceManager);

                    foreach (XmlNode extensionNode in extensionNL)
                    {
                        if (context.UserData.ContainsKey("extensionInfo"))
                        {
                            context.UserData["extensionInfo"] = extensionNode.OuterXml;
                        }
                        else
                        {
                            context.UserData.Add("extensionInfo", extensionNode.OuterXml);
                        }
                        if (IsApplicable(extensionNode as XmlElement, context))
                        {
                            // Each add entry must contain an ext:menudeclaration child; without
                            // one extensionElement is null and the next line throws, ending the
                            // scan.
                            XmlElement extensionElement = extensionNode.SelectSingleNode("ext:menudeclaration", ConfigurationManager.NamespaceManager) as XmlElement;

                            // A non-empty externaldefinition attribute makes the menu items come
                            // from a separate XML file instead of the inline declaration.
                            string ext_def_path = extensionElement.GetAttribute("externaldefinition");
                            XmlNodeList cmnl;
                            if (!string.IsNullOrEmpty(ext_def_path))
                            {
                                XmlDocument doc = new XmlDocument();
                                // Clearing the resolver stops the loader from fetching external
                                // DTDs or entities referenced by that file.
                                doc.XmlResolver = null;
                                // Load resolves the path itself; a file that is missing or not
                                // well-formed throws, and the outer catch returns what was
                                // collected so far.
                                doc.Load(ext_def_path);

                                // Items are taken only from the direct children of the external
                                // file's root element.
                                cmnl = doc.DocumentElement.SelectNodes("cmenu:ContextMenuItem", ConfigurationManager.NamespaceManager);
                            }
                            else
                            {
                                // Inline items are the direct cmenu:ContextMenuItem children of
                                // menudeclaration.
                                cmnl = extensionElement.SelectNodes("cmenu:ContextMenuItem", ConfigurationManager.NamespaceManager);
                            }

                            IExtendableTridionControl extendableControl = context.OwnerControl as IExtendableTridionControl;
                            if (extendableControl != null)
                            {
                                // One entry is produced per menu item, so an add entry declaring
                                // three items yields three entries that share the same name,
                                // insert-before value and dependency list contents.
                                foreach (XmlNode newContextMenuItem in cmnl)
                                {
                                    XmlNode nodeToInject = newContextMenuItem.CloneNode(true);
                                    string name = ((XmlElement)extensionNode).GetAttribute("name");
                                    string assignID = ((XmlElement)extensionNode).GetAttribute("assignid");
                                    List<string> groupDependencies = new List<string>();
                                    // The dependency list is rebuilt for every menu item, so the
                                    // entries do not share one list object.
                                    GetExtensionResources(extensionNode as XmlElement, ref groupDependencies);

                                    string insertBefore = ((XmlElement)extensionNode).GetAttribute("insertbefore");

                                    // Only the name, insert-before value, dependencies and owner
                                    // vary; group and page slots are empty.
                                    ExtensionEntryInfo entry = new ExtensionEntryInfo(name, extendableControl, nodeToInject, insertBefore, "", "", "", groupDependencies, retVal.owner);
                                    retVal.ControlsToAdd.Add(entry);
                                }
                            }
                        }
                    }
                }
                lastModified = ConfigurationManager.LastModifiedTime;
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Returns a collection of Widget extensions applicable to the control described by the context.
        /// </summary>
        /// <param name="context">The <see cref="ExtensionContext"/> that describes the control.</param>
        /// <returns></returns>
        public static ExtensionInfo GetWidgetExtensions(ExtensionContext context)
        {
            string temp = context.OwnerControl.Page.GetType().Name.ToLower();
            string prefix = temp + "." + context.OwnerControl.ID;

            ExtensionInfo retVal = new ExtensionInfo();
            try
            {
                // Unlike the other getters, the predicate cfg:editor[@name!="X"] requires the
                // declaring entry to be an editor element whose name differs from the target
                // editor, so an editor never supplies widgets to itself and model entries never
                // supply widgets; owner therefore always becomes "e:" plus the editor name.
                string path = String.Format("cfg:Configuration/cfg:*/cfg:editor[@name!=\"{0}\"]/edt:Configuration/edt:extensions/ext:editorextensions/ext:editorextension[@target=\"{0}\" and ext:widgets]", context.EditorName);
                XmlNodeList nl = ConfigurationManager.GetXmlNodeList(path);
                foreach (XmlNode node in nl)
                {
                    XmlElement rootNode = (XmlElement)(node.SelectSingleNode("../../../.."));
                    string owningExtensionName = rootNode.GetAttribute("name");
                    switch (rootNode.LocalName)
                    {
                        case "model":
                            retVal.owner = "m:" + owningExtensionName;
                            break;
                        case "editor":
                            retVal.owner = "e:" + owningExtensionName;
                            break;
                    }

                    // The widget remove list is processed like the page remove list: name and id
                    // are read before the filter, and the id is added only when IsApplicable
                    // succeeds.
                    XmlNodeList extensionNL = node.SelectNodes("ext:widgets/ext:remove/ext:extension", ConfigurationManager.NamespaceManager);

                    foreach (XmlNode extensioNode in extensionNL)
                    {
                        XmlElement extensionElement = extensioNode as XmlElement;
                        string name = Utils.ResourceString(extensionElement.GetAttribute("name"));
                        string id = extensionElement.GetAttribute("id");
                        if (context.UserData.ContainsKey("extensionInfo"))
                        {
                            context.UserData["extensionInfo"] = extensionElement.OuterXml;
                        }
                        else
                        {
                            context.UserData.Add("extensionInfo", extensionElement.OuterXml);
                        }
                        if (IsApplicable(extensioNode as XmlElement, context))
                        {
                            retVal.ControlsToRemove.Add(id);
                        }
                    }

                    // Only widget add entries that carry an ext:control child are used.
                    extensionNL = node.SelectNodes("ext:widgets/ext:add/ext:extension[ext:control]", ConfigurationManager.NamespaceManager);

                    foreach (XmlNode extensionNode in extensionNL)
                    {
                        XmlElement extensionElement = extensionNode as XmlElement;
                        if (context.UserData.ContainsKey("extensionInfo"))
                        {
                            context.UserData["extensionInfo"] = extensionElement.OuterXml;
                        }
                        else
                        {
                            context.UserData.Add("extensionInfo", extensionElement.OuterXml);
                        }
                        if (IsApplicable(extensionNode as XmlElement, context))
                        {
                            IExtendableTridionControl extendableControl = context.OwnerControl as IExtendableTridionControl;
                            if (extendableControl != null)
                            {
                                IExtendableTridionControl extContext = extendableControl;
                                // We need to inject a new node for each instance on each view that we need to inject into.
                                XmlNodeList instanceNodes = extensionNode.SelectNodes("ext:apply/ext:view[@name]/ext:control[@id]/ext:instance", ConfigurationManager.NamespaceManager);
                                // With no matching instance elements the loop body never runs, so
                                // an applicable widget that lists no instances adds nothing.
                                foreach (XmlNode instanceNode in instanceNodes)
                                {
                                    XmlElement instanceElement = instanceNode as XmlElement;
                                    // Read from the instance element itself, so despite its name
                                    // this holds the instance id.
                                    string instancesControlID = instanceElement.GetAttribute("id");
                                    // The parent of an instance is the ext:control element, so
                                    // this holds that control's id.
                                    XmlElement controlElement = (XmlElement)instanceElement.SelectSingleNode("..");
                                    string instancesViewID = controlElement.GetAttribute("id");

                                    // A fresh deep copy for each instance, so pruning one copy
                                    // does not affect the copies made for other instances.
                                    XmlNode nodeToInject = extensionNode.CloneNode(true);
                                    // remove all other instances from the non contextual view
                                    XmlNodeList otherInstances = nodeToInject.SelectNodes(String.Format("ext:apply/ext:view[@name]/ext:control[@id=\"{0}\"]/ext:instance[@id!=\"{1}\"]", instancesViewID, instancesControlID), ConfigurationManager.NamespaceManager);
                                    // Within the copy, drops the other instances under the control
                                    // whose id equals the current control's id, so each injected
                                    // node keeps only its own instance there; for instances a and
                                    // b under control "ctl", the copy for a loses b and the copy
                                    // for b loses a.
                                    foreach (XmlNode otherInstance in otherInstances)
                                    {
                                        // Removing through ParentNode is needed because
                                        // SelectNodes returns nodes anywhere under the copy.
                                        otherInstance.ParentNode.RemoveChild(otherInstance);
                                    }

                                    string newID = (extensionElement.GetAttribute("name") == null ? string.Empty : extensionElement.GetAttribute("name")); /* not needed for widget */
                                    string assignID = (extensionElement.GetAttribute("assignid") == null ? string.Empty : extensionElement.GetAttribute("assignid")); /* not needed for widget */

                                    List<string> groupDependencies = new List<string>();
                                    // Dependencies are read from the original entry, so every
                                    // instance copy receives the same list contents.
                                    GetExtensionResources(extensionNode as XmlElement, ref groupDependencies);

                                    string parentId =string.Empty;
                                    string insertBefore = string.Empty;
                                    // Two levels up from the instance is the ext:view element;
                                    // SelectNodes in the XPath above already requires it to have a
                                    // name.
                                    XmlNode parent = instanceNode.SelectSingleNode("../..", ConfigurationManager.NamespaceManager);
                                    if (parent != null)
                                    {
                                        // The view's name becomes the parent id;
                                        // Attributes["name"] is guaranteed here by the [@name]
                                        // condition of the instance query.
                                        parentId = parent.Attributes["name"].Value;
                                        string instanceid = instanceElement.GetAttribute("id");
                                        // The insert position is read per instance, unlike the
                                        // other getters, which read it from the extension element.
                                        insertBefore = instanceElement.GetAttribute("insertbefore");
                                    }
                                    // The control id goes into the group-id slot and the view name
                                    // into the page-id slot, the same positions the ribbon button
                                    // getter uses for group and page.
                                    ExtensionEntryInfo entry = new ExtensionEntryInfo(newID, extContext, nodeToInject, insertBefore, string.Empty, instancesViewID, parentId, groupDependencies, retVal.owner);
                                    retVal.ControlsToAdd.Add(entry);
                                }
                            }
                        }
                    }
                }
                lastModified = ConfigurationManager.LastModifiedTime;
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Returns a collection of ExtendableAreas extensions applicable to the control described by the context.
        /// </summary>
        /// <param name="context">The <see cref="ExtensionContext"/> that describes the control.</param>
        /// <returns></returns>
        public static ExtensionInfo GetExtendableAreaExtensions(ExtensionContext context)
        {
            string temp = context.OwnerControl.Page.GetType().Name.ToLower();
            string prefix = temp + "." + context.OwnerControl.ID;

            ExtensionInfo retVal = new ExtensionInfo();
            try
            {
                // Extendable areas are declared under ext:extendedareas.
                string path = String.Format("cfg:Configuration/cfg:*/cfg:*/edt:Configuration/edt:extensions/ext:editorextensions/ext:editorextension[@target=\"{0}\" and ext:extendedareas]", context.EditorName);
                XmlNodeList nl = ConfigurationManager.GetXmlNodeList(path);
                foreach (XmlNode node in nl)
                {
                    XmlElement rootNode = (XmlElement)(node.SelectSingleNode("../../../.."));
                    string owningExtensionName = rootNode.GetAttribute("name");
                    switch (rootNode.LocalName)
                    {
                        case "model":
                            retVal.owner = "m:" + owningExtensionName;
                            break;
                        case "editor":
                            retVal.owner = "e:" + owningExtensionName;
                            break;
                    }

                    XmlNodeList extensionNL = node.SelectNodes("ext:extendedareas/ext:remove/ext:extension", ConfigurationManager.NamespaceManager);

                    foreach (XmlNode extensioNode in extensionNL)
                    {
                        if (context.UserData.ContainsKey("extensionInfo"))
                        {
                            context.UserData["extensionInfo"] = extensioNode.OuterXml;
                        }
                        else
                        {
                            context.UserData.Add("extensionInfo", extensioNode.OuterXml);
                        }
                        if (IsApplicable(extensioNode as XmlElement, context))
                        {
                            XmlElement extensionElement = (XmlElement)extensioNode;
                            string name = Utils.ResourceString(extensionElement.GetAttribute("name"));
                            string id = extensionElement.GetAttribute("id");
                            retVal.ControlsToRemove.Add(id);
                        }
                    }

                    // Only add entries with an ext:control child are considered.
                    extensionNL = node.SelectNodes("ext:extendedareas/ext:add/ext:extension[ext:control]", ConfigurationManager.NamespaceManager);

                    foreach (XmlNode extensionNode
                        in extensionNL)
                    {
                        if (context.UserData.ContainsKey("extensionInfo"))
                        {
                            context.UserData["extensionInfo"] = extensionNode.OuterXml;
                        }
                        else
                        {
                            context.UserData.Add("extensionInfo", extensionNode.OuterXml);
                        }
                        if (IsApplicable(extensionNode as XmlElement, context))
                        {
                            IExtendableTridionControl extendableControl = context.OwnerControl as IExtendableTridionControl;
                            if (extendableControl != null)
                            {
                                IExtendableTridionControl extContext = extendableControl;

                                XmlNode nodeToInject = extensionNode.CloneNode(true);

                                XmlElement element = extensionNode as XmlElement;
                                string newID = Utils.ResourceString(element.GetAttribute("name"));
                                string assignID = element.GetAttribute("assignid");

                                List<string> groupDependencies = new List<string>();
                                GetExtensionResources(extensionNode as XmlElement, ref groupDependencies);

                                string insertBefore = ((XmlElement)extensionNode).GetAttribute("insertbefore");
                                string pageID = ((XmlElement)extensionNode).GetAttribute("pageid");
                                // orderpriority is an extra attribute that only this getter reads;
                                // it is passed as a string, empty when absent.
                                string orderpriority = ((XmlElement)extensionNode).GetAttribute("orderpriority");

                                // Uses the longer constructor overload that also takes the order
                                // priority and the literal "container".
                                ExtensionEntryInfo entry = new ExtensionEntryInfo(newID, extContext, nodeToInject, insertBefore, string.Empty, string.Empty, pageID, orderpriority, groupDependencies, retVal.owner, "container");
                                retVal.ControlsToAdd.Add(entry);
                            }
                        }
                    }
                }
                lastModified = ConfigurationManager.LastModifiedTime;
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Returns a collection of OptionsPanel extensions applicable to the control described by the context.
        /// </summary>
        /// <param name="context">The <see cref="ExtensionContext"/> that describes the control.</param>
        /// <returns></returns>
        public static ExtensionInfo GetOptionsPanelExtensions(ExtensionContext context)
        {
            string temp = context.OwnerControl.Page.GetType().Name.ToLower();
            string prefix = temp + "." + context.OwnerControl.ID;

            ExtensionInfo retVal = new ExtensionInfo();
            try
            {
                // Options panel extensions are declared under ext:optionspanels.
                string path = String.Format("cfg:Configuration/cfg:*/cfg:*/edt:Configuration/edt:extensions/ext:editorextensions/ext:editorextension[@target=\"{0}\" and ext:optionspanels]", context.EditorName);
                XmlNodeList nl = ConfigurationManager.GetXmlNodeList(path);
                foreach (XmlNode node in nl)
                {
                    XmlElement rootNode = (XmlElement)(node.SelectSingleNode("../../../.."));
                    string owningExtensionName = rootNode.GetAttribute("name");
                    switch (rootNode.LocalName)
                    {
                        case "model":
                            retVal.owner = "m:" + owningExtensionName;
                            break;
                        case "editor":
                            retVal.owner = "e:" + owningExtensionName;
                            break;
                    }

                    XmlNodeList extensionNL = node.SelectNodes("ext:optionspanels/ext:remove/ext:extension", ConfigurationManager.NamespaceManager);

                    foreach (XmlNode extensioNode in extensionNL)
                    {
                        if (context.UserData.ContainsKey("extensionInfo"))
                        {
                            context.UserData["extensionInfo"] = extensioNode.OuterXml;
                        }
                        else
                        {
                            context.UserData.Add("extensionInfo", extensioNode.OuterXml);
                        }
                        if (IsApplicable(extensioNode as XmlElement, context))
                        {
                            XmlElement extensionElement = (XmlElement)extensioNode;
                            // The raw name attribute is read, without resource lookup.
                            string name = extensionElement.GetAttribute("name");
                            string id = extensionElement.GetAttribute("id");
                            retVal.ControlsToRemove.Add(id);
                        }
                    }

                    // Every options panel add entry is considered, with no child-element
                    // condition.
                    extensionNL = node.SelectNodes("ext:optionspanels/ext:add/ext:extension", ConfigurationManager.NamespaceManager);

                    foreach (XmlNode extensionNode in extensionNL)
                    {
                        if (context.UserData.ContainsKey("extensionInfo"))
                        {
                            context.UserData["extensionInfo"] = extensionNode.OuterXml;
                        }
                        else
                        {
                            context.UserData.Add("extensionInfo", extensionNode.OuterXml);
                        }
                        if (IsApplicable(extensionNode as XmlElement, context))
                        {
                            IExtendableTridionControl extendableControl = context.OwnerControl as IExtendableTridionControl;
                            if (extendableControl != null)
                            {
                                XmlNode nodeToInject = extensionNode.CloneNode(true);
                                string name = ((XmlElement)extensionNode).GetAttribute("name");
                                string assignID = ((XmlElement)extensionNode).GetAttribute("assignid");

                                string insertBefore = ((XmlElement)extensionNode).GetAttribute("insertbefore");

                                List<string> groupDependencies = new List<string>();
                                GetExtensionResources(extensionNode as XmlElement, ref groupDependencies);

                                // Only name, insert position, dependencies and owner are set;
                                // group and page slots are empty.
                                ExtensionEntryInfo entry = new ExtensionEntryInfo(name, extendableControl, nodeToInject, insertBefore, string.Empty, string.Empty, string.Empty, groupDependencies, retVal.owner);
                                retVal.ControlsToAdd.Add(entry);
                            }
                        }
                    }
                }
                lastModified = ConfigurationManager.LastModifiedTime;
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Initializes and returns a list containing all the <see cref="DataExtender"/>'s configured.
        /// When a <see cref="DataExtender"/> is configured as critical then on error it will cause the initialization
        /// to fail with an exception, if non critical then initialization of that particular <see cref="DataExtender"/> wil be skipped.
        /// Once <see cref="DataExtender"/> configuration is read and <see cref="DataExtender"/>'s initialized the results will be cached
        /// until a change to the <see cref="DataExtender"/> configuration files is detected, at which point this list will be refreshed.
        /// </summary>
        /// <returns></returns>
        public static List<DataExtender> GetDataExtenderExtensions(ExtensionContext context)
        {
            // Holds the copy that is returned; it is assigned only inside the lock.
            List<DataExtender> dataExtenders = null;
            bool lockWasTaken = false;
            try
            {
                // The ref overload sets lockWasTaken only once the lock is really held, so the
                // finally block releases it only in that case.
                Monitor.Enter(_inUse, ref lockWasTaken);
                // Stale-cache check: if the configuration changed after the cache was built, the
                // cache is dropped and rebuilt in the same call.
                if (_dataExtenders != null && ConfigurationManager.LastModifiedTime > _dataExtendersModified)
                {
                    // ResetCache enters the same lock again; Monitor locks are re-entrant, so the
                    // nested call on the same thread does not block.
                    ResetCache();
                }
                if (_dataExtenders == null)
                {
                    // Every dataextender element under any configuration entry is read, with no
                    // filtering by editor or view.
                    XmlNodeList nl = ConfigurationManager.GetXmlNodeList("cfg:Configuration/cfg:*/cfg:*/edt:Configuration/edt:extensions/ext:dataextenders/ext:dataextender");
                    _dataExtenders = new List<DataExtender>();
                    foreach (XmlNode node in nl)
                    {
                        // The type attribute must be a type name that Type.GetType can resolve,
                        // normally assembly-qualified.
                        string value = ((XmlElement)node).GetAttribute("type");
                        // Missing or unparsable critical values leave isCritical false, because
                        // TryParse writes false on failure; only "true" in any letter case makes
                        // an extender critical.
                        string critical = ((XmlElement)node).GetAttribute("critical");
                        bool isCritical = false;
                        if (!String.IsNullOrEmpty(critical))
                            Boolean.TryParse(critical, out isCritical);
                        try
                        {
                            // Returns null instead of throwing when the type cannot be found,
                            // which is handled by the else branch below.
                            Type type = Type.GetType(value);
                            if (type != null)
                            {
                                // The false argument asks for a public parameterless constructor
                                // only; a missing one or a constructor that throws lands in the
                                // catch below.
                                object o = Activator.CreateInstance(type, false);
                                // For a critical extender the exception thrown here is caught by
                                // the surrounding catch and rethrown to the caller; for a
                                // non-critical one the object is discarded.
                                if (!(o is DataExtender))
                                {
                                    if (isCritical)
                                        throw new Exception(String.Format("Configured dataextender '{0}' is NOT derived from 'DataExtender' class, cannot configure as DataExtender", value));
                                    else
                                        continue;
                                }
                                else
                                    _dataExtenders.Add(o as DataExtender);
                            }
                            else
                            {
                                // A non-critical type that cannot be resolved is skipped with no
                                // trace.
                                if (isCritical)
                                    throw new Exception(String.Format("Configured dataextender '{0}' can not be created, check .Net's fusion log for more information", value));
                            }
                        }
                        catch (Exception)
                        {
                            // Non-critical failures are swallowed so one bad extender does not
                            // stop the others from loading. When a critical one rethrows,
                            // _dataExtenders keeps the partial list and the timestamp below is not
                            // updated, so a later call rebuilds only if the configuration time is
                            // later than the stored stamp.
                            if (isCritical)
                                throw;
                        }
                    }
                    // Recorded only after the whole list was built without a critical failure.
                    _dataExtendersModified = ConfigurationManager.LastModifiedTime;
                }
                // A new list over the same instances: callers can change the returned list without
                // touching the cache, but every caller shares the same DataExtender objects.
                dataExtenders = new List<DataExtender>(_dataExtenders);
            }
            finally
            {
                // Releases the lock only when it was actually acquired, even if an exception is
                // propagating.
                if (lockWasTaken)
                    Monitor.Exit(_inUse);
            }
            // Never null on normal return; an empty list means no extenders are configured or
            // every one was skipped.
            return dataExtenders;
        }

        /// <summary>
        /// Appends to the given list and never clears it, so callers pass a new list per entry.
        /// </summary>
        private static void GetExtensionResources(XmlElement extensionDefinition, ref List<string> groupDependencies)
        {
            // Dependencies are cfg:dependency elements inside the entry's ext:dependencies child;
            // an entry without them leaves the list unchanged.
            XmlNodeList dependencies = extensionDefinition.SelectNodes("ext:dependencies/cfg:dependency", ConfigurationManager.NamespaceManager);
            foreach (XmlNode dependency in dependencies)
            {
                // Surrounding whitespace is trimmed and blank dependencies are skipped, so an
                // element holding only spaces adds nothing.
                string dep = dependency.InnerText.Trim();
                if (!String.IsNullOrEmpty(dep))
                    groupDependencies.Add(dep);
            }
        }
       

        /// <summary>
        /// Returns a collection of tabpage/deckpage extensions applicable to extend the current editor or view in the view with the name
        /// set as the parameter
        /// </summary>
        /// <returns></returns>
        private static ExtensionInfo GetPagesExtensions(ExtensionContext context, string nodeName)
        {
            // Shared by the tab and deck getters; like them it dereferences OwnerControl.Page
            // before the try block.
            string temp = context.OwnerControl.Page.GetType().Name.ToLower();
            string prefix = temp + "." + context.OwnerControl.ID;

            ExtensionInfo retVal = new ExtensionInfo();
            try
            {
                // nodeName is placed into the predicate, so "tabpages" gives [@target="X" and
                // ext:tabpages].
                string path = String.Format("cfg:Configuration/cfg:*/cfg:*/edt:Configuration/edt:extensions/ext:editorextensions/ext:editorextension[@target=\"{0}\" and ext:{1}]", context.EditorName, nodeName);
                XmlNodeList nl = ConfigurationManager.GetXmlNodeList(path);
                foreach (XmlNode node in nl)
                {
                    XmlElement rootNode = (XmlElement)(node.SelectSingleNode("../../../.."));
                    string owningExtensionName = rootNode.GetAttribute("name");
                    switch (rootNode.LocalName)
                    {
                        case "model":
                            retVal.owner = "m:" + owningExtensionName;
                            break;
                        case "editor":
                            retVal.owner = "e:" + owningExtensionName;
                            break;
                    }
                    // The same section name selects the remove list; name and id are read before
                    // the filter runs.
                    XmlNodeList extensionNL = node.SelectNodes(String.Format("ext:{0}/ext:remove/ext:extension", nodeName), ConfigurationManager.NamespaceManager);
                    foreach (XmlNode extensioNode in extensionNL)
                    {
                        XmlElement extensionElement = extensioNode as XmlElement;
                        string name = Utils.ResourceString(extensionElement.GetAttribute("name"));
                        string id = extensionElement.GetAttribute("id");
                        if (context.UserData.ContainsKey("extensionInfo"))
                        {
                            context.UserData["extensionInfo"] = extensionElement.OuterXml;
                        }
                        else
                        {
                            context.UserData.Add("extensionInfo", extensionElement.OuterXml);
                        }
                        if (IsApplicable(extensioNode as XmlElement, context))
                        {
                            retVal.ControlsToRemove.Add(id);
                        }
                    }
                    // Add entries are selected without a child-element condition.
                    extensionNL = node.SelectNodes(String.Format("ext:{0}/ext:add/ext:extension", nodeName), ConfigurationManager.NamespaceManager);
                    foreach (XmlNode extensionNode
                        in extensionNL)
                    {
                        XmlElement extensionElement = extensionNode as XmlElement;
                        if (context.UserData.ContainsKey("extensionInfo"))
                        {
                            context.UserData["extensionInfo"] = extensionElement.OuterXml;
                        }
                        else
                        {
                            context.UserData.Add("extensionInfo", extensionElement.OuterXml);
                        }
                        if (IsApplicable(extensionNode as XmlElement, context))
                        {
                            IExtendableTridionControl extendableControl = context.OwnerControl as IExtendableTridionControl;
                            if (extendableControl != null)
                            {
                                IExtendableTridionControl extContext = extendableControl;

                                XmlNode nodeToInject = extensionNode.CloneNode(true);
                                string newID = Utils.ResourceString(extensionElement.GetAttribute("name"));
                                string assignID = extensionElement.GetAttribute("assignid");

                                List<string> groupDependencies = new List<string>();
                                GetExtensionResources(extensionNode as XmlElement, ref groupDependencies);

                                string insertBefore = ((XmlElement)extensionNode).GetAttribute("insertbefore");

                                // Pages use only the id, insert position, dependencies and owner;
                                // the other three slots are empty strings.
                                ExtensionEntryInfo entry = new ExtensionEntryInfo(newID, extContext, nodeToInject, insertBefore, "", "", "", groupDependencies, retVal.owner);
                                retVal.ControlsToAdd.Add(entry);
                            }
                        }
                    }
                }
                lastModified = ConfigurationManager.LastModifiedTime;
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        #region Apply Filtering
        /// <summary>
        /// Decides whether one remove or add entry applies to the current control, either through a
        /// configured evaluator type or through the view and control filters inside the entry's
        /// ext:apply element.
        /// </summary>
        private static bool IsApplicable(XmlElement extensionElement, ExtensionContext context)
        {
            bool isApplicable = false;
            string name = extensionElement.GetAttribute("name");
            // The disabled attribute is parsed with bool.Parse, so "true" or "false" in any letter
            // case is accepted, while any other non-empty value throws a FormatException that
            // reaches the caller's catch and ends that caller's scan.
            if (!string.IsNullOrEmpty(extensionElement.GetAttribute("disabled")) && bool.Parse(extensionElement.GetAttribute("disabled")))
            {
                return false;
            }

            string contextView = string.Empty;
            string contextControl = string.Empty;

            // Without an owner control the view and control names must be supplied in UserData
            // under "forView" and "forControl"; a missing forView makes the ToLower call throw.
            if (context.OwnerControl == null)
            {
                contextView = context.UserData["forView"] as string;
                contextControl = context.UserData["forControl"] as string;

                // all nodes in the configuration file are lowercase so here we do the same.
                contextView = contextView.ToLower();
            }
            else
            {
                // The view is the page's type name in lower case, for comparison with the
                // lower-cased view names from the configuration.
                contextView = context.OwnerControl.Page.GetType().Name.ToLower();
                contextControl = context.OwnerControl.ID;
                // When the page type name is exactly "page", the page's ID is used as the view
                // name instead; it is not lower-cased.
                if(contextView.CompareTo("page")==0)
                {
                    contextView = context.OwnerControl.Page.ID;
                }
            }

            // Every entry must have an ext:apply child; without one applyNode is null and the next
            // line throws.
            XmlNode applyNode = extensionElement.SelectSingleNode("ext:apply", ConfigurationManager.NamespaceManager);
            // An evaluator attribute overrides all view and control filters in the entry.
            XmlAttribute evaluator = applyNode.Attributes["evaluator"];
            if (evaluator != null)
            {
                // user defined evaluator
                string fqtn = evaluator.InnerText.Trim();
                // A type name that cannot be resolved leaves isApplicable false, so the entry is
                // simply not applied.
                Type type = Type.GetType(fqtn);
                if (type != null)
                {
                    // The evaluator receives a fresh dictionary with the resolved view and control
                    // names, plus the entry XML stored by the caller, rather than the context
                    // itself.
                    Dictionary<string, string> contextInfo = new Dictionary<string, string>();
                    contextInfo.Add("forView", contextView);
                    contextInfo.Add("forControl", contextControl);
                    if (context.UserData.ContainsKey("extensionInfo")) contextInfo.Add("extensionInfo", context.UserData["extensionInfo"] as string);

                    // Created anew on every call; a type that does not implement IEvaluate yields
                    // null and the entry does not apply.
                    IEvaluate evaluate = Activator.CreateInstance(type) as IEvaluate;

                    if (evaluate != null)
                    {
                        // The evaluator's answer is final; no view filter is checked afterwards.
                        isApplicable = evaluate.isApplicable(contextInfo);
                        // Set to true whenever an evaluator ran, whatever it returned, and never
                        // reset here, so the flag stays true in UserData for later entries too.
                        if (context.UserData.ContainsKey("includedByLogic"))
                            context.UserData["includedByLogic"] = true;
                        else
                            context.UserData.Add("includedByLogic", true);
                    }
                }
            }
            else
            {
                // automatically handled manifest type filter as per the config
                XmlNodeList filters = applyNode.SelectNodes("ext:*", ConfigurationManager.NamespaceManager);
                // Filters are tried in document order until one matches; an ext:apply without
                // child elements leaves the entry inapplicable.
                foreach (XmlNode filter in filters)
                {
                    // Only view filters are understood; any other child element is ignored.
                    string filterName = filter.LocalName.ToLower();
                    switch (filterName)
                    {
                        case "view":
                            // Configuration names are lower-cased and dots become underscores, so
                            // "Views.Edit" is compared as "views_edit"; "*" matches any view.
                            string viewName = ((XmlElement)filter).GetAttribute("name").ToLower().Replace('.', '_');
                            // The comparison is case-sensitive, which is why both sides were
                            // lower-cased first.
                            if (contextView.CompareTo(viewName) == 0 || viewName.CompareTo("*") == 0)
                            {
                                // Controls may be listed directly under the view or inside an
                                // ext:container element; when a container exists, only controls
                                // inside it are consulted.
                                XmlNode container = filter.SelectSingleNode("ext:container", ConfigurationManager.NamespaceManager);
                                XmlNodeList controls = null;
                                if (container != null)
                                {
                                    controls = filter.SelectNodes("ext:container/ext:control", ConfigurationManager.NamespaceManager);
                                    // A view filter with no controls applies to every control in
                                    // that view; the break leaves the switch, and the check after
                                    // it ends the filter loop.
                                    if (controls.Count == 0)
                                    {
                                        isApplicable = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    // Without a container, direct ext:control children are used.
                                    controls = filter.SelectNodes("ext:control", ConfigurationManager.NamespaceManager);
                                    if (controls.Count == 0)
                                    {
                                        isApplicable = true;
                                        break;
                                    }
                                }
                                // The entry applies when any listed control id equals the owner
                                // control's id.
                                foreach (XmlNode control in controls)
                                {
                                    string controlName = ((XmlElement)control).GetAttribute("id");
                                    // Case-sensitive comparison of the raw id; for example, a
                                    // control with ID "Toolbar" does not match id "toolbar".
                                    if (contextControl.CompareTo(controlName) == 0)
                                    {
                                        isApplicable = true;
                                        break;
                                    }
                                }
                            }
                            // A view that does not match falls through to the next filter, so
                            // several view filters act as an OR.
                            break;
                    }
                    // The first matching filter wins; later filters are not examined.
                    if (isApplicable)
                        break;
                }
            }
            // False unless a filter or the evaluator said otherwise.
            return isApplicable;
        }

        #endregion

        /// <summary>
        /// Clears the cache that maintained the list of <see cref="DataExtender"/>'s.
        /// </summary>
        internal static void ResetCache()
        {
            // Shares the lock with GetDataExtenderExtensions, so a clear cannot interleave with a
            // rebuild on another thread.
            bool lockWasTaken = false;
            try
            {
                Monitor.Enter(_inUse, ref lockWasTaken);
                // Nulling the list forces the next GetDataExtenderExtensions call to rebuild it
                // regardless of the stored timestamp, which is left unchanged.
                _dataExtenders = null;
                // Also resets the time recorded by the extension getters, so it reads as if no
                // scan had completed.
                lastModified = DateTime.MinValue;
            }
            finally
            {
                if (lockWasTaken)
                    Monitor.Exit(_inUse);
            }
        }
    }
}

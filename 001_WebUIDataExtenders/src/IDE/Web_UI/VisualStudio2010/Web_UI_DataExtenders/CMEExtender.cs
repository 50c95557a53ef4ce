/*
 * Hooks into the CME's HTTP data pipeline. ProcessRequest can rewrite the request XML and
 * context.Parameters before the core handler runs, and ProcessResponse rewrites the XML the
 * handler returns; both pick a handler from the "command" parameter. Request handlers leave
 * markers in context.Parameters, such as "CME.GetList.Categories",
 * "CME.GetList.PostProcessCatman", "CME.FindItem.FromId" and "multimediatypeicons", and the
 * matching response handler reads them, so both steps must share one context in that order. Most
 * handlers copy the XML node by node into a StringWriter, changing chosen elements or attributes,
 * then return a fresh reader on the root element; a few load an XmlDocument instead. Categories
 * appear under a synthetic item whose ID is a publication URI prefixed with "catman-", and saving
 * a multimedia type writes PNG icon sets into the theme's Images/MMIcons folder.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Tridion.ContentManager;
using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Diagnostics;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.DataExtenders.Resources;
using Tridion.Web.UI.Editors.CME.Http;
using Tridion.Web.CMUtils;
using Tridion.Web.UI.Models.Interfaces.DTO;

using www.dorlelia.com.ContentManager.R6; 
using ApplicationData = www.dorlelia.com.ContentManager.R6.ApplicationData;

using Drawing = System.Drawing;
using Drawing2D = System.Drawing.Drawing2D;
using System.Threading;
using System.Globalization;

#endregion


namespace Tridion.Web.UI.DataExtenders
{
    /// <summary>
    /// HTTP data-extender for the CME.
    /// </summary>
    public class CMEExtender : DataExtender
    {
        /// <summary>
        /// Prefix that turns a publication URI into the ID of the synthetic categories node, for
        /// example "tcm:0-5-1" becomes "catman-tcm:0-5-1". The request handlers remove it again
        /// before the core handler sees the ID, and the response handlers add it back.
        /// </summary>
        private static readonly string CategoryUriMarker = "catman-";
        /// <summary>
        /// ApplicationId under which the user's preference XML is saved and read.
        /// SaveUserPreferences and GetUserPreferences must use the same key, or saved settings
        /// would never be read back.
        /// </summary>
        private static readonly string APPDATA_USERPREFERENCE_ID = "cme:UserPreferences";

        #region Overridden methods

        /// <summary>
        /// Runs before the core handler. Only GetList, FindItem,
        /// SaveUserPreferences/SaveUserSettings and SaveItem/SaveNewItem are handled here. Any
        /// other command, or a missing one, returns the reader unchanged. Handlers may also change
        /// context.Parameters, which is how they pass markers to the response step.
        /// </summary>
        public override XmlTextReader ProcessRequest(XmlTextReader reader, PipelineContext context)
        {
            // The as-cast gives null when the parameter is absent or not a string, and a null
            // command matches no case.
            string command = context.Parameters["command"] as string;
            
            switch (command) 
            {
                case "GetList":
                    reader = this.ProcessListRequest(reader, context);
                    break;
                case "FindItem":
                    reader = this.ProcessFindItemRequest(reader, context);
                    break;
                // Both preference commands take the same path: the <Cme> block is saved and
                // removed from the request XML.
                case "SaveUserPreferences":
                case "SaveUserSettings":
                    reader = this.ProcessSaveUserPreferencesRequest(reader, context);
                    break;
                // Item saves are only rewritten for multimedia types; ProcessSaveItemRequest
                // checks the type.
                case "SaveItem":
                case "SaveNewItem":
                    reader = this.ProcessSaveItemRequest(reader, context);
                    break;
            }

            // When no case matched, the very reader that came in is passed on.
            return reader;
        }

        /// <summary>
        /// Runs after the core handler has produced its XML. Each command maps to a rewriter;
        /// unknown commands reach the default branch and the original reader is returned as is.
        /// SaveUserSettings appears in both switches: the request step stores the preferences and
        /// this step writes the stored values back into the answer.
        /// </summary>
        public override XmlTextReader ProcessResponse(XmlTextReader reader, PipelineContext context)
        {
            XmlTextReader modifiedReader = null;
            string command = context.Parameters["command"] as string;

            switch(command)
            {
                case "GetList":
                    modifiedReader = this.ProcessListResponse(reader, context);
                    break;
                case "FindItem":
                    modifiedReader = this.ProcessFindItemResponse(reader, context);
                    break;
                // Reading and saving settings both end with the stored preferences and runtime
                // info added to the response, so the client also sees current settings after a
                // save.
                case "GetUserSettings":
                case "SaveUserSettings":
                    modifiedReader = this.ProcessGetUserPreferencesResponse(reader, context);
                    break;
                // Every item read or write shares one post-processor, which then chooses by item
                // type.
                case "GetItem":
                case "SaveItem":
                case "SaveNewItem":
                case "LocalizeItem":
                case "UnlocalizeItem":
                    modifiedReader = this.ProcessGetItemResponse(reader, context);
                    break;
                // Version and activity lists are loaded into an XmlDocument and decorated rather
                // than streamed.
                case "GetVersionList":
                    modifiedReader = this.ProcessGetVersionList(reader, context);
                    break;
                case "GetListActivities":
                    modifiedReader = this.ProcessGetListActivities(reader, context);
                    break;
                default:
                    modifiedReader = reader;
                    break;
            }

            return modifiedReader;
        }

        /// <summary>
        /// Built from the runtime type, for example namespace "Tridion.Web.UI.DataExtenders" plus
        /// "." plus "CMEExtender", so a subclass would report its own full name.
        /// </summary>
        public override string Name
        {
            get
            {
                Type t = GetType();
                return t.Namespace + "." + t.Name;
            }
        }

        #endregion

        #region FindItem Methods

        /// <summary>
        /// When fromId names the synthetic categories node, the original value is kept under
        /// "CME.FindItem.FromId" and fromId is replaced by the bare publication URI so the core
        /// handler can resolve it; for example "catman-tcm:0-5-1" becomes "tcm:0-5-1".
        /// ProcessFindItemResponse uses the presence of the kept key to restore the node. A fromId
        /// that is not a catman ID is left untouched.
        /// </summary>
        private XmlTextReader ProcessFindItemRequest(XmlTextReader reader, PipelineContext context)
        {
            string startNodeTcmUri = context.Parameters["fromId"] as string;

            if (startNodeTcmUri.StartsWith(CategoryUriMarker))
            {
                context.Parameters["CME.FindItem.FromId"] = startNodeTcmUri;
                // Replace strips every occurrence of the marker, not just the leading one; a
                // normal URI holds no second copy.
                context.Parameters["fromId"] = startNodeTcmUri.Replace(CategoryUriMarker, String.Empty);
            }

            return reader;
        }

        /// <summary>
        /// Copies the FindItem result (a list of Item elements) and puts the synthetic categories
        /// node back into it. startNodeTcmUri holds the last publication Item seen. Without a
        /// catman fromId, the next Item carrying an ID ends that window; if it is a category, an
        /// empty Item with ID "catman-" plus the publication URI is written just before it. With a
        /// catman fromId, the publication Item itself is written as the catman Item instead.
        /// </summary>
        private XmlTextReader ProcessFindItemResponse(XmlTextReader reader, PipelineContext context)
        {
            string startNodeTcmUri = null;
            bool flagFromId = false;

            // Only the presence of the key matters here; its value is not read.
            if (context.Parameters.ContainsKey("CME.FindItem.FromId"))
            {
                flagFromId = true;
            }

            // The rebuilt XML is collected as text and parsed again at the end, since the incoming
            // reader cannot be changed in place.
            TextWriter tx = new StringWriter();
            XmlTextWriter xWriter = new XmlTextWriter(tx);

            // The copy loop re-emits each node type it knows. An XML declaration has no case and
            // is not copied. Each branch ends with the single Read at the bottom of the loop.
            while (!reader.EOF)
            {

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:

                        // Only Items in no namespace are examined; other elements are just copied.
                        if (reader.LocalName == "Item" && reader.NamespaceURI == "")
                        {
                            string uriString = reader.GetAttribute("ID");
                            // The literal "tcm:0" is swapped for TcmUri.UriNull before it is
                            // parsed.
                            if (uriString == "tcm:0")
                            {
                                uriString = (string)TcmUri.UriNull;
                            }

                            // An Item without an ID attribute (GetAttribute returns null) neither
                            // opens nor closes the publication window.
                            if (!String.IsNullOrEmpty(uriString))
                            {
                                TcmUri itemUri = new TcmUri(uriString);

                                // The first publication opens the window; any other item type seen
                                // while the window is closed is ignored.
                                if (String.IsNullOrEmpty(startNodeTcmUri))
                                {
                                    if (itemUri.ItemType == ItemType.Publication)
                                    {
                                        startNodeTcmUri = uriString;
                                    }
                                }
                                else
                                {
                                    // Example: the sequence publication, category gives
                                    // publication, catman Item, category; publication, folder
                                    // leaves the list as it was.
                                    if (itemUri.ItemType == ItemType.Category)
                                    {
                                        xWriter.WriteStartElement("Item");
                                        xWriter.WriteAttributeString("ID", String.Format("{0}{1}", CategoryUriMarker, startNodeTcmUri));
                                        xWriter.WriteEndElement();
                                    }

                                    // The window closes after one following item, whatever its
                                    // type, so only a category directly after the publication gets
                                    // the node.
                                    startNodeTcmUri = null;
                                }
                            }
                        }

                        //Write catman node
                        if (!String.IsNullOrEmpty(startNodeTcmUri) && flagFromId != false)
                        {
                            xWriter.WriteStartElement("Item");
                            xWriter.WriteAttributeString("ID", String.Format("{0}{1}", CategoryUriMarker, startNodeTcmUri));
                            startNodeTcmUri = null;
                        }
                        else
                        {
                            // Every other element is copied with all its attributes; the false
                            // argument copies only attributes present in the source.
                            xWriter.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                            xWriter.WriteAttributes(reader, false);
                        }

                        // An empty element has no EndElement node to follow, so it is closed here.
                        // When the replaced publication was not empty, its own end tag closes the
                        // catman Item.
                        if (reader.IsEmptyElement)
                        {
                            xWriter.WriteEndElement();
                        }

                        break;
                    case XmlNodeType.EndElement:
                        xWriter.WriteEndElement();
                        break;
                    case XmlNodeType.CDATA:
                        xWriter.WriteCData(reader.Value);
                        break;
                    case XmlNodeType.Comment:
                        xWriter.WriteComment(reader.Value);
                        break;
                    case XmlNodeType.DocumentType:
                        xWriter.WriteDocType(reader.Name, null, null, null);
                        break;
                    case XmlNodeType.EntityReference:
                        xWriter.WriteEntityRef(reader.Name);
                        break;
                    case XmlNodeType.ProcessingInstruction:
                        xWriter.WriteProcessingInstruction(reader.Name, reader.Value);
                        break;
                    case XmlNodeType.SignificantWhitespace:
                        xWriter.WriteWhitespace(reader.Value);
                        break;
                    case XmlNodeType.Text:
                        xWriter.WriteString(reader.Value);
                        break;
                    case XmlNodeType.Whitespace:
                        xWriter.WriteWhitespace(reader.Value);
                        break;
                }

                reader.Read();
            }

            xWriter.Flush();

            // MoveToContent skips the prolog so the returned reader sits on the root element, like
            // the readers returned by the other handlers.
            XmlTextReader xReader = new XmlTextReader(new StringReader(tx.ToString()));
            xReader.MoveToContent();
            return xReader;

        }

        #endregion

        #region GetItem Methods

        /// <summary>
        /// Post-processes item reads and writes. Publications, categories and multimedia types each
        /// have a rewriter; every other type, including None when the type cannot be worked out,
        /// passes through unchanged.
        /// </summary>
        private XmlTextReader ProcessGetItemResponse(XmlTextReader reader, PipelineContext context)
        {
            XmlTextReader modifiedReader = null;

            switch (GetItemType(context))
            {
                case ItemType.Publication:
                    modifiedReader = this.PostProcessGetPublication(reader, context);
                    break;
                case ItemType.Category:
                    modifiedReader = this.PostProcessGetCategory(reader, context);
                    break;
                case ItemType.MultimediaType:
                    modifiedReader = this.PostProcessGetMultimediaType(reader, context);
                    break;
                default:
                    modifiedReader = reader;
                    break;
            }

            return modifiedReader;
        }

        /// <summary>
        /// Works out the item type from the context. An "itemType" parameter wins and may be given
        /// as "tcm:N" or "N"; for example "tcm:4" is cut to "4" and cast to ItemType. If that
        /// parameter is present but not numeric, None is returned without looking at "id".
        /// Otherwise the "id" parameter is parsed as a TcmUri, and a parse failure also yields
        /// None.
        /// </summary>
        private ItemType GetItemType(PipelineContext context)
        {
            object value;
            if (context.Parameters.TryGetValue("itemType", out value))
            {
                string itemTypeString = (string)value;
                if (itemTypeString.StartsWith("tcm:"))
                {
                    // Substring(4) removes exactly the four characters of "tcm:".
                    itemTypeString = itemTypeString.Substring(4);
                }

                int itemTypeInt;
                if (Int32.TryParse(itemTypeString, out itemTypeInt))
                {
                    // Any integer is cast, including values no ItemType member has; such values
                    // then fall to the callers' default branches.
                    return (ItemType)itemTypeInt;
                }

                return ItemType.None;
            }
            
            if (context.Parameters.TryGetValue("id", out value))
            {
                try
                {
                    return new TcmUri((string)value).ItemType;
                }
                catch
                {
                    return ItemType.None;
                }
            }

            return ItemType.None;
        }

        /// <summary>
        /// Copies GetItem output for a publication with two changes. On the depth-3 tcm:Actions
        /// element under tcm:Publication/tcm:Info/tcm:AllowedActions, bit 512 of Managed is
        /// cleared. Right after the start tag of any depth-1 Data element, tcm:RootFolder and
        /// tcm:RootStructureGroup children are written with IDs from
        /// CMSession.GetPublicationRootItems. All other nodes are copied.
        /// </summary>
        private XmlTextReader PostProcessGetPublication(XmlTextReader reader, PipelineContext context)
        {
            // Taken from the root's ID and later passed to the root-items lookup.
            string publicationId = null;
            string rootFolderId = null;
            string rootStructureGroupId = null;

            // Elements arrive in document order, so a value reached at one depth is reset whenever
            // a sibling at that depth or higher is met. This makes only Actions under that exact
            // path match.
            int lookForAction = -1; // -1 - none, 0 - publication node, 1 - info node, 2 - allowedActions node

            TextWriter tx = new StringWriter();
            XmlTextWriter xWriter = new XmlTextWriter(tx);
            while (!reader.EOF)
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:

                        xWriter.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);

                        // Depth-3 elements write their attributes on this path because Managed may
                        // have to be replaced.
                        if (reader.Depth == 3)
                        {
                            string managed;

                            if (lookForAction == 2
                                && reader.LocalName == "Actions"
                                && reader.NamespaceURI == XmlNamespaces.TCM )
                            {
                                managed = reader.GetAttribute("Managed");
                                // Example: Managed="515" has bit 512 set, so Managed="3" is
                                // written (515 & ~512). Managed="3" or "0" or a missing attribute
                                // leaves managed null and every attribute is copied unchanged. The
                                // new Managed is written before the other attributes, so attribute
                                // order changes.
                                if (!string.IsNullOrEmpty(managed) && managed != "0" && (((int.Parse(managed)) & 512) != 0))
                                {
                                    xWriter.WriteAttributeString("Managed", ((int.Parse(managed)) & ~512).ToString());
                                }
                                else
                                {
                                    managed = null;
                                }
                            }
                            else
                            {
                                managed = null;
                            }

                            if (managed != null)
                            {
                                // Copies every other attribute except the one in no namespace
                                // named Managed, which was already written.
                                for (int i = 0; i < reader.AttributeCount; i++)
                                {
                                    reader.MoveToAttribute(i);                                    
                                    if (reader.Name != "Managed" || reader.NamespaceURI != string.Empty)
                                    {
                                        xWriter.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                                    }
                                }
                                // MoveToElement puts the reader back on the element so the
                                // IsEmptyElement check and the next Read act on the element, not
                                // on its last attribute.
                                reader.MoveToElement();
                            }
                            else
                            {
                                xWriter.WriteAttributes(reader, false);        
                            }

                        }
                        else
                        {
                            // Attributes of elements at other depths are copied first; the depth
                            // checks below only update state or add children.
                            xWriter.WriteAttributes(reader, false);

                            if (reader.Depth == 0)
                            {
                                // A root that is not tcm:Publication sets -1, and since levels
                                // only rise from 0, Actions is then never changed.
                                if (reader.LocalName == "Publication" && reader.NamespaceURI == XmlNamespaces.TCM)
                                {
                                    publicationId = reader.GetAttribute("ID");
                                    lookForAction = 0;
                                }
                                else
                                {
                                    lookForAction = -1;
                                }
                            }
                            else if (reader.Depth == 1)
                            {
                                // Any other depth-1 element leaves the Info path, so a state of 1
                                // or 2 drops back to 0.
                                if (lookForAction == 0 && reader.LocalName == "Info" && reader.NamespaceURI == XmlNamespaces.TCM)
                                {
                                    lookForAction = 1;
                                }
                                else if (lookForAction > 0)
                                {
                                    lookForAction = 0;
                                }

                                // Data is matched by local name alone, in any namespace and at any
                                // state. Because its start tag has just been written, the root IDs
                                // become its first children. A failing lookup is swallowed and an
                                // empty ID is skipped, so either element may be absent.
                                if (reader.LocalName == "Data")
                                { // Note: need root IDs only for --new--
                                    try
                                    {
                                        PublicationRootItems ws = CMSession.GetPublicationRootItems(publicationId);
                                        rootFolderId = ws.RootFolderId;
                                        rootStructureGroupId = ws.RootStructureGroupId;
                                    }
                                    catch
                                    { }

                                    if (!string.IsNullOrEmpty(rootFolderId))
                                    {
                                        xWriter.WriteElementString("tcm:RootFolder", rootFolderId);
                                    }

                                    if (!string.IsNullOrEmpty(rootStructureGroupId))
                                    {
                                        xWriter.WriteElementString("tcm:RootStructureGroup", rootStructureGroupId);
                                    }
                                }
                            }
                            else if (reader.Depth == 2)
                            {
                                // Only AllowedActions directly inside Info moves the state to 2;
                                // any other depth-2 element drops a state of 2 back to 1.
                                if (lookForAction == 1 && reader.LocalName == "AllowedActions" && reader.NamespaceURI == XmlNamespaces.TCM)
                                {
                                    lookForAction = 2;
                                }
                                else if (lookForAction > 1)
                                {
                                    lookForAction = 1;
                                }
                            }
                        }

                        // For an empty Data element the inserted root IDs still end up inside it,
                        // because they were written before this close.
                        if (reader.IsEmptyElement)
                        {
                            xWriter.WriteEndElement();
                        }

                        break;
                    case XmlNodeType.EndElement:
                        xWriter.WriteEndElement();
                        break;
                    case XmlNodeType.CDATA:
                        xWriter.WriteCData(reader.Value);
                        break;
                    case XmlNodeType.Comment:
                        xWriter.WriteComment(reader.Value);
                        break;
                    case XmlNodeType.DocumentType:
                        xWriter.WriteDocType(reader.Name, null, null, null);
                        break;
                    case XmlNodeType.EntityReference:
                        xWriter.WriteEntityRef(reader.Name);
                        break;
                    case XmlNodeType.ProcessingInstruction:
                        xWriter.WriteProcessingInstruction(reader.Name, reader.Value);
                        break;
                    case XmlNodeType.SignificantWhitespace:
                        xWriter.WriteWhitespace(reader.Value);
                        break;
                    case XmlNodeType.Text:
                        xWriter.WriteString(reader.Value);
                        break;
                    case XmlNodeType.Whitespace:
                        xWriter.WriteWhitespace(reader.Value);
                        break;
                }

                reader.Read();
            }

            xWriter.Flush();

            XmlTextReader xReader = new XmlTextReader(new StringReader(tx.ToString()));
            xReader.MoveToContent();
            return xReader;
        }

        /// <summary>
        /// Copies GetItem output for a category so that its parent appears as the synthetic
        /// categories node. Under a depth-1 tcm:Context element, a depth-2 tcm:OrganizationalItem
        /// gets its xlink:href prefixed with the marker and its xlink:title set to the localized
        /// categories-and-keywords text. For example href "tcm:0-5-1" becomes "catman-tcm:0-5-1".
        /// </summary>
        private XmlTextReader PostProcessGetCategory(XmlTextReader reader, PipelineContext context)
        {
            TextWriter tx = new StringWriter();
            XmlTextWriter xWriter = new XmlTextWriter(tx);

            // Worked out again at every depth-1 element, so only OrganizationalItem children of
            // Context qualify.
            bool rootFound = false;

            while (!reader.EOF)
            {
                
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:

                        xWriter.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);

                        bool categoryChanged = false;

                        if (reader.Depth == 1)
                        {
                            rootFound = reader.LocalName == "Context" && reader.NamespaceURI == XmlNamespaces.TCM;
                        }
                        else if (rootFound && reader.Depth == 2
                            && reader.LocalName == "OrganizationalItem" && reader.NamespaceURI == XmlNamespaces.TCM)
                        {
                            string idAttribute = reader.GetAttribute("href", XmlNamespaces.XLINK);
                            // An empty href or the literal "tcm:0-0-0" is left as it is and no
                            // attributes are replaced.
                            if (!String.IsNullOrEmpty(idAttribute) && idAttribute != "tcm:0-0-0")
                            {
                                xWriter.WriteAttributeString("xlink", "href", XmlNamespaces.XLINK, String.Format("{0}{1}", CategoryUriMarker, idAttribute));
                                xWriter.WriteAttributeString("xlink", "title", XmlNamespaces.XLINK, Tridion_Web_UI_DataExtenders_Strings.CategoriesAndKeywords);
                                categoryChanged = true;
                            }
                        }

                        // When the link was replaced, all other attributes are copied except xlink
                        // href and title, which were already written. A title in another
                        // namespace, or in none, is kept.
                        if (categoryChanged)
                        {
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                if ((reader.LocalName != "href" && reader.LocalName != "title") || reader.NamespaceURI != XmlNamespaces.XLINK)
                                {
                                    xWriter.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                                }
                            }

                            // Back on the element before the IsEmptyElement check, as in the other
                            // copy loops.
                            reader.MoveToElement();                            
                        }
                        else
                        {
                            xWriter.WriteAttributes(reader, false);
                        }

                        if (reader.IsEmptyElement)
                        {
                            xWriter.WriteEndElement();
                        }

                        break;
                    case XmlNodeType.EndElement:
                        xWriter.WriteEndElement();
                        break;
                    case XmlNodeType.CDATA:
                        xWriter.WriteCData(reader.Value);
                        break;
                    case XmlNodeType.Comment:
                        xWriter.WriteComment(reader.Value);
                        break;
                    case XmlNodeType.DocumentType:
                        xWriter.WriteDocType(reader.Name, null, null, null);
                        break;
                    case XmlNodeType.EntityReference:
                        xWriter.WriteEntityRef(reader.Name);
                        break;
                    case XmlNodeType.ProcessingInstruction:
                        xWriter.WriteProcessingInstruction(reader.Name, reader.Value);
                        break;
                    case XmlNodeType.SignificantWhitespace:
                        xWriter.WriteWhitespace(reader.Value);
                        break;
                    case XmlNodeType.Text:
                        xWriter.WriteString(reader.Value);
                        break;
                    case XmlNodeType.Whitespace:
                        xWriter.WriteWhitespace(reader.Value);
                        break;
                }

                reader.Read();
            }

            xWriter.Flush();

            XmlTextReader xReader = new XmlTextReader(new StringReader(tx.ToString()));
            xReader.MoveToContent();
            return xReader;
        }

        /// <summary>
        /// Only SaveItem and SaveNewItem do any work; after GetItem or localize commands the reader
        /// comes back untouched. Icon files are named by item id and size in the theme's MMIcons
        /// folder: "mt.&lt;id&gt;" for the type and "mm.&lt;ext&gt;" for each file extension. The
        /// XML content itself is never changed, but the reader is rebuilt because loading the
        /// document consumes the original.
        /// </summary>
        private XmlTextReader PostProcessGetMultimediaType(XmlTextReader reader, PipelineContext context)
        {
            // NOTE: this method modifies incoming document in-memory, i.e. it copies the reader contents to a memory stream, modifies it accordingly and then returns a reader based on the memory stream.

            string command = context.Parameters["command"] as string;
            XmlTextReader modifiedReader = reader;

            if (command == "SaveItem" || command == "SaveNewItem")
            {
                // Filled by SaveIconsInContext during the request step, keyed by size text such as
                // "16" and holding upload paths.
                Dictionary<string, string> uploadedIcons = null;
                // Pixel sizes to produce; they are also the keys of the preference table below.
                int[] iconSizes = { 16, 24, 32, 48 };

                // check if there are uploaded icons
                object tmp;
                if (context.Parameters.TryGetValue("multimediatypeicons", out tmp))
                {
                    uploadedIcons = tmp as Dictionary<string, string>;
                }

                // Entered for every SaveNewItem, and for a SaveItem that came with at least one
                // uploaded icon.
                if (command == "SaveNewItem" || (uploadedIcons != null && uploadedIcons.Count > 0)) // probably only SaveNewItem is possible here
                {
                    XmlNamespaceManager xmlNS = new XmlNamespaceManager(new NameTable());
                    xmlNS.AddNamespace("tcm", XmlNamespaces.TCM);
                    XmlDocument xd = new XmlDocument(xmlNS.NameTable);
                    xd.Load(reader);
                    // Without an ID on the root no files are written, but the reader is still
                    // rebuilt from the loaded document.
                    XmlNode mtId = xd.SelectSingleNode("/tcm:MultimediaType/@ID", xmlNS);
                    if (mtId != null)
                    {
                        string uploadDir = Utils.MapPath(ConfigurationManager.UploadDirectory);
                        string themePath = GetThemePath();
                        string mmiconsPath = GetMMIconsPath(themePath);
                        var mmTcmUri = new TcmUri(mtId.Value);
                        // Only the item-id part of the URI names the files, so an item id of 7
                        // gives names like "mt.7.16x16.png".
                        string mt_Id = mmTcmUri.ItemId.ToString();

                        // Each FileExtension text becomes a type name for its own set of "mm."
                        // icons; no extensions means only "mt." icons are made.
                        XmlNodeList exts = xd.SelectNodes("/tcm:MultimediaType/tcm:Data/tcm:FileExtensions/tcm:FileExtension", xmlNS);
                        String[] extensions = new String[exts.Count];
                        for (int i = 0; i < exts.Count; i++)
                        {
                            extensions[i] = exts[i].InnerText;
                        }
                        var iconsPath = GetIconsPath(themePath);

                        // For a size that was not uploaded, the order of other uploaded sizes to
                        // scale from. For example, a missing 24 is made from 32 if uploaded, else
                        // 16, else 48.
                        Dictionary<int, int[]> iconSizesPreference = new Dictionary<int, int[]>();
                        iconSizesPreference.Add(16, new int[] { 24, 32, 48 });
                        iconSizesPreference.Add(24, new int[] { 32, 16, 48 });
                        iconSizesPreference.Add(32, new int[] { 24, 48, 16 });
                        iconSizesPreference.Add(48, new int[] { 32, 24, 16 });

                        Dictionary<int, int[]> sizesPreference = iconSizesPreference;

                        foreach (int size in iconSizes)
                        {
                            string iconPath;
                            // An upload for this exact size always wins, and MultiplyUploadedIcon
                            // replaces any existing files.
                            if (uploadedIcons != null && uploadedIcons.TryGetValue(size.ToString(), out iconPath))
                            {
                                CreateIconsSet(GetUploadedIconPath(uploadDir, iconPath), mmiconsPath, extensions, mt_Id, size);
                            }
                            else if (!FilesExist(mmiconsPath, "mt.", mt_Id.ToString(), size))
                            {
                                bool copyRequired = true;
                                if (uploadedIcons != null)
                                {
                                    // The first uploaded size in preference order is scaled down
                                    // or up to this size; later ones are not tried.
                                    foreach (int refSize in sizesPreference[size])
                                    {
                                        if (uploadedIcons.TryGetValue(refSize.ToString(), out iconPath))
                                        {
                                            CreateIconsSet(GetUploadedIconPath(uploadDir, iconPath), mmiconsPath, extensions, mt_Id, size);
                                            copyRequired = false;
                                            break;
                                        }
                                    }
                                }
                                if (copyRequired)
                                {
                                    // With nothing uploaded to use, the stock multimedia-type
                                    // icons of this size are copied for the type and for every
                                    // extension.
                                    CopyDefaultIcons(iconsPath, mmiconsPath, extensions, mt_Id, size);
                                }
                            }
                        }

                    }

                    // OuterXml is the loaded document without changes; the new reader is placed on
                    // the root element like the streamed results.
                    modifiedReader = new XmlTextReader(new StringReader(xd.OuterXml));
                    modifiedReader.MoveToContent();
                }
                else if(command == "SaveItem")
                {
                    XmlNamespaceManager xmlNS = new XmlNamespaceManager(new NameTable());
                    xmlNS.AddNamespace("tcm", XmlNamespaces.TCM);
                    XmlDocument xd = new XmlDocument(xmlNS.NameTable);
                    xd.Load(reader);
                    XmlNode mtId = xd.SelectSingleNode("/tcm:MultimediaType/@ID", xmlNS);

                    if (mtId != null)
                    {
                        // Get the FileExtensions of the default mime type
                        XmlNodeList exts = xd.SelectNodes("/tcm:MultimediaType/tcm:Data/tcm:FileExtensions/tcm:FileExtension", xmlNS);
                        String[] extensions = new String[exts.Count];
                        for (int i = 0; i < exts.Count; i++)
                        {
                            extensions[i] = exts[i].InnerText;
                        }

                        string themePath = GetThemePath();
                        string mmiconsPath = GetMMIconsPath(themePath);
                        var mmTcmUri = new TcmUri(mtId.Value);
                        string mt_Id = mmTcmUri.ItemId.ToString();

                        foreach (String ext in extensions)
                        {
                            foreach (int size in iconSizes)
                            {
                                //if the file doesn't exist copy the default icon it doesnt check for multiple files just the first one
                                if (!FilesExist(mmiconsPath, "mm.", ext, size))
                                {
                                    // The source is the type's own "mt." set of this size in the
                                    // same folder; if it is missing, CopyExistingIcon throws the
                                    // wrapped icon error.
                                    string[] sourceIcons = GetFileNames("mt.", mt_Id, size);
                                    CopyExistingIcon(mmiconsPath, mmiconsPath, sourceIcons, "mm.", ext, size);
                                }
                            }
                        }
                    }

                    modifiedReader = new XmlTextReader(new StringReader(xd.OuterXml));
                    modifiedReader.MoveToContent();
                }
            }

            return modifiedReader;
        }

        /// <summary>
        /// Theme URL of the editor configured under "CME"; both icon folders are resolved relative
        /// to it.
        /// </summary>
        private static string GetThemePath()
        {
            var editor = ConfigurationManager.Editors["CME"];
          
            return editor.ThemeUrl;
        }

        /// <summary>
        /// Virtual path theme/Images/MMIcons mapped to a physical directory; generated icons are
        /// written here.
        /// </summary>
        private static string GetMMIconsPath(string themePath)
        {
            string path = Utils.CombineUrls(themePath, @"Images/MMIcons");
            path = Utils.MapPath(path);

            return path;
        }

        /// <summary>
        /// Virtual path theme/Images/Icons mapped to a physical directory; the stock
        /// multimedia-type icons are read from here.
        /// </summary>
        private static string GetIconsPath(string themePath)
        {
            string path = Utils.CombineUrls(themePath, @"Images/Icons");
            path = Utils.MapPath(path);

            return path;
        }

        /// <summary>
        /// Returns five names in a fixed order: base, gray, checked-out, published, checked-out
        /// plus published. For ("mt.", "7", 16) that is "mt.7.16x16.png", "mt.7.16x16.gray.png",
        /// "mt.7.checked-out.16x16.png", "mt.7.published.16x16.png" and
        /// "mt.7.checked-out.published.16x16.png". CopyExistingIcon pairs source and destination
        /// names by index, so both lists must come from this method.
        /// </summary>
        private static string[] GetFileNames(string prefix, string iconType, int size)
        {
            const string FILENAMES_PATTERN =
                "{0}{1}.{2}x{2}.png,{0}{1}.{2}x{2}.gray.png,{0}{1}.checked-out.{2}x{2}.png,{0}{1}.published.{2}x{2}.png,{0}{1}.checked-out.published.{2}x{2}.png";

            string pattern = string.Format(FILENAMES_PATTERN, prefix, iconType, size);
            return pattern.Split(',');
        }

        private static bool FilesExist(string destPath, string prefix, string iconType, int size)
        {
            string[] fileNames = GetFileNames(prefix, iconType, size);

            // Only index 0, the base icon, is tested.
            return File.Exists(Path.Combine(destPath, fileNames[0]));
        }

        private static void CopyDefaultIcons(string sourceDir, string destDir, string[] extensions, string itemId, int size)
        {
            // Stock names have an empty prefix and the type "multimedia-type", for example
            // "multimedia-type.16x16.png".
            string[] sourceIcons = GetFileNames(string.Empty, "multimedia-type", size);
            CopyExistingIcon(sourceDir, destDir, sourceIcons, "mt.", itemId, size);
            foreach (String ext in extensions)
            {
                CopyExistingIcon(sourceDir, destDir, sourceIcons, "mm.", ext, size);
            }
        }

        /// <summary>
        /// Copies sourceIcons[i] to the i-th destination name for the given prefix, type and size,
        /// overwriting existing files. Any failure, such as a missing source, is rethrown with the
        /// localized icon error; files copied before it stay in place.
        /// </summary>
        private static void CopyExistingIcon(string sourceDir, string destPath, string[] sourceIcons, string prefix, string iconType, int size)
        {
            string[] destFileNames = GetFileNames(prefix, iconType, size);
            try
            {
                for (int i = 0; i < sourceIcons.Length; i++)
                {
                    string destinationFile = Path.Combine(destPath, destFileNames[i]);
                    string sourceFile = Path.Combine(sourceDir, sourceIcons[i]);
                    File.Copy(sourceFile, destinationFile, true);
                }
            }
            catch (Exception e)
            {
                throw new Exception(Tridion_Web_UI_DataExtenders_Strings.UnableToCreateMMTypeIcon + Environment.NewLine + e.Message, e);
            }
        }

        private static string GetUploadedIconPath(string uploadDir, string iconPath)
        {
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(uploadDir) ? "." : uploadDir);
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, iconPath));
            string basePrefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception(Tridion_Web_UI_DataExtenders_Strings.UnableToCreateMMTypeIcon + Environment.NewLine + String.Format(Tridion_Web_UI_DataExtenders_Strings.IconsDoesNotExist, iconPath));
            }
            return fullPath;
        }

        /// <summary>
        /// Needs the uploaded file to exist; it then writes the five files of one size for the type
        /// and for each extension. A missing file throws the icon error naming the path.
        /// </summary>
        private static void CreateIconsSet(string iconPath, string destDir, string[] extensions, string itemId, int size)
        {
            if (File.Exists(iconPath))
            {
                MultiplyUploadedIcon(iconPath, destDir, "mt.", itemId, size);
                foreach (String ext in extensions)
                {
                    MultiplyUploadedIcon(iconPath, destDir, "mm.", ext, size);
                }
            }
            else
            {
                throw new Exception(Tridion_Web_UI_DataExtenders_Strings.UnableToCreateMMTypeIcon + Environment.NewLine + String.Format(Tridion_Web_UI_DataExtenders_Strings.IconsDoesNotExist, iconPath));
            }
        }

        /// <summary>
        /// Loads the uploaded image once and writes one PNG for each of the five names. Each target
        /// is deleted first, after its attributes are reset so a read-only file can be removed. An
        /// image that is not square at the target size is scaled to fit, keeping its aspect ratio,
        /// and centered on a transparent size-by-size bitmap; an exact fit is copied into a new
        /// bitmap. Status overlays are then applied based on the file name and the result is saved.
        /// </summary>
        private static void MultiplyUploadedIcon(string uploadIconPath, string destDir, string prefix, string iconType, int size)
        {
            string[] destFileNames = GetFileNames(prefix, iconType, size);
            Drawing.Image original = null;
            try
            {
                original = Drawing.Image.FromFile(uploadIconPath);
                for (int i = 0; i < destFileNames.Length; i++)
                {
                    string fileName = destFileNames[i];
                    string destinationFile = Path.Combine(destDir, fileName);
                    if (File.Exists(destinationFile))
                    {
                        File.SetAttributes(destinationFile, FileAttributes.Normal);
                        File.Delete(destinationFile);
                    }

                    // Reset to the original on each pass, so every file is scaled from the upload
                    // and not from the previous result.
                    Drawing.Image uploaded = original;

                    int width = uploaded.Width;
                    int height = uploaded.Height;

                    Drawing.Image tmp = null;
                    try
                    {
                        if (width != size || height != size)
                        {
                            //preserving aspect ratio...
                            decimal ratio = (width > height ? (decimal)width / size : (decimal)height / size);
                            width = (int)Math.Floor(((decimal)width / ratio));
                            height = (int)Math.Floor(((decimal)height / ratio));

                            // The abort callback always returns false, so the thumbnail is always
                            // made.
                            uploaded = uploaded.GetThumbnailImage(width, height, getThumbnailImageAbort, IntPtr.Zero);
                            
                            // then first it the constrains for the width and height
                            tmp = new Drawing.Bitmap(size, size);
                            var g = Drawing.Graphics.FromImage(tmp);
                            g.InterpolationMode = Drawing2D.InterpolationMode.HighQualityBicubic;
                            g.FillRectangle(Drawing.Brushes.Transparent, 0, 0, size, size);
                            // Integer halving centers the image; an odd remainder leaves the extra
                            // pixel on the right or bottom.
                            g.DrawImage(uploaded, (size - width) / 2, (size - height) / 2, width, height);
                            g.Dispose();
                        }
                        else
                        {
                            // original size copy of original image
                            tmp = new Drawing.Bitmap(uploaded);
                        }

                        // Check for version information and add status (overlay) icons if version information is found
                        MultiMediaProvider.AddStatusIcons(tmp, fileName.Contains(".checked-out."), fileName.Contains(".published."), fileName.EndsWith(".gray.png"));

                        tmp.Save(destinationFile);
                    }
                    finally
                    {
                        if (tmp != null)
                        {
                            tmp.Dispose();
                        }
                        // uploaded differs from original only when a thumbnail was made, so the
                        // thumbnail is freed on each pass while the original is freed once in the
                        // outer finally.
                        if (uploaded != original)
                        {
                            uploaded.Dispose();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while loading, deleting or saving is rethrown with the localized
                // icon error; files already written for earlier names stay.
                throw new Exception(Tridion_Web_UI_DataExtenders_Strings.UnableToCreateMMTypeIcon + Environment.NewLine + e.Message, e);
            }
            finally
            {
                if (original != null)
                {
                    original.Dispose();
                }
            }
        }

        /// <summary>
        /// Callback that GetThumbnailImage requires; returning false means never abort.
        /// </summary>
        private static bool getThumbnailImageAbort()
        {
            return false;
        }

        #endregion

        #region GetList Methods

        /// <summary>
        /// A list id starting with the marker is turned into a category listing of that
        /// publication. A publication id may instead get the catman node marker, depending on its
        /// filter. An id that does not parse is treated as a None URI, which changes nothing here.
        /// </summary>
        private XmlTextReader ProcessListRequest(XmlTextReader reader, PipelineContext context)
        {
            string startNodeTcmUri = context.Parameters["id"] as string;

            if (startNodeTcmUri.StartsWith(CategoryUriMarker))
            {
                this.PreProcessListCategories(context);
            }
            else
            {
                TcmUri uri;
                try
                {
                    uri = new TcmUri(startNodeTcmUri);
                }
                catch
                {
                    uri = new TcmUri(0, ItemType.None, 0);
                }

                if (uri.ItemType == ItemType.Publication)
                {
                    this.PreProcessListPublication(context);
                }
            }

            return reader;
        }

        /// <summary>
        /// Choosing the rewriter: first the category listing marker, then a multimedia type listing
        /// (id "tcm:0" with a filter that names the multimedia type), and after that the item type
        /// of the id. Publication contents, publication lists at the root or in virtual folders,
        /// and category children each get their own treatment; everything else passes through.
        /// </summary>
        private XmlTextReader ProcessListResponse(XmlTextReader reader, PipelineContext context)
        {
            XmlTextReader modifiedReader = null;

            if (context.Parameters.ContainsKey("CME.GetList.Categories"))
            {
                modifiedReader = this.PostProcessListCategories(reader, context);
            }
            else
            {
                string startNodeTcmUri = context.Parameters["id"] as string;

                TcmUri uri;
                try
                {
                    uri = new TcmUri(startNodeTcmUri);
                }
                catch
                {
                    uri = new TcmUri(0, ItemType.None, 0);
                }

                bool mmtypeListRequired = false;
                if (startNodeTcmUri == "tcm:0" && context.Parameters.ContainsKey("filter"))
                {
                    Filter filter = (Filter)context.Parameters["filter"];

                    // An enum's GetHashCode returns its integer value, so this builds "tcm:" plus
                    // the multimedia type number, the form the filter's ItemTypes entries use.
                    string mmFilter = string.Concat("tcm:", ItemType.MultimediaType.GetHashCode());
                    for (int i = 0; filter.ItemTypes != null && i < filter.ItemTypes.Length; i++)
                    {
                        if (filter.ItemTypes[i] == mmFilter)
                        {
                            mmtypeListRequired = true;
                            break;
                        }
                    }
                }

                // The multimedia type check comes before the switch, since "tcm:0" would otherwise
                // be treated as the root publication list.
                if (mmtypeListRequired)
                {
                    modifiedReader = this.PostProcessListMultimediaTypes(reader, context);
                }
                else
                {
                    switch (uri.ItemType)
                    {
                        case ItemType.Publication:
                            modifiedReader = this.PostProcessListPublication(reader, context);
                            break;
                        case ItemType.None:
                        case ItemType.VirtualFolder:
                            modifiedReader = this.PostProcessListPublications(reader, context);
                            break;
                        // A category's children are replaced by an empty tcm:ListKeywords root
                        // unless the filter asks for keywords, users or groups; then the core
                        // output passes through.
                        case ItemType.Category:
                            if (context.Parameters.ContainsKey("filter"))
                            {
                                Filter filter = (Filter)context.Parameters["filter"];
                                if (filter.ItemTypes != null)
                                {
                                    List<string> itemTypes = new List<string>(filter.ItemTypes);
                                    if (itemTypes.Contains(string.Concat("tcm:", ItemType.Keyword.GetHashCode())) ||
                                        itemTypes.Contains(string.Concat("tcm:", ItemType.User.GetHashCode())) ||
                                        itemTypes.Contains(string.Concat("tcm:", ItemType.Group.GetHashCode())))
                                    {
                                        modifiedReader = reader;
                                        // This break leaves the switch at once, so the empty list
                                        // below is not built.
                                        break;
                                    }
                                }
                            }
                            modifiedReader = new XmlTextReader(new StringReader(string.Format("<tcm:ListKeywords xmlns:tcm=\"{0}\" />", XmlNamespaces.TCM)));
                            break;
                        default:
                            modifiedReader = reader;
                            break;
                    }
                }
            }

            return modifiedReader;
        }

        /// <summary>
        /// Only non-recursive publication listings (Recursive false or null) with a filter can get
        /// the catman node. A filter containing "cme:catman" just sets the marker. A filter
        /// containing the category type loses that type, so the core handler is not asked for
        /// categories, and also sets the marker. A filter with no ItemTypes sets the marker too. A
        /// filter listing neither leaves things alone.
        /// </summary>
        private void PreProcessListPublication(PipelineContext context)
        {
            if (context.Parameters.ContainsKey("filter"))
            {
                Filter filter = (Filter)context.Parameters["filter"];
                if (filter.Recursive == false || filter.Recursive == null)
                {
                    if (filter.ItemTypes != null)
                    {
                        List<string> itemTypes = new List<string>(filter.ItemTypes);
                        if (itemTypes.IndexOf("cme:catman") >= 0)
                        {
                            context.Parameters.Add("CME.GetList.PostProcessCatman", true);
                            return;
                        }
                        else
                        {
                            int indexOfCat = itemTypes.IndexOf("tcm:" + ItemType.Category.GetHashCode());
                            if (indexOfCat >= 0)
                            {
                                // Only the first category entry is removed, and the changed filter
                                // is stored back in the context.
                                itemTypes.RemoveAt(indexOfCat);
                                filter.ItemTypes = itemTypes.ToArray();
                                context.Parameters["filter"] = filter;
                                context.Parameters.Add("CME.GetList.PostProcessCatman", true);
                                return;
                            }
                        }

                    }
                    else
                    {
                        context.Parameters.Add("CME.GetList.PostProcessCatman", true);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when PreProcessListPublication set its marker; otherwise the reader is passed
        /// on unchanged. The root's Managed has the category bits cleared, every depth-1 tcm:Item
        /// that is a category is removed, and one catman Item is added as the root's last child.
        /// The catman Item keeps only the category bits of the publication's Managed value.
        /// </summary>
        private XmlTextReader PostProcessListPublication(XmlTextReader reader, PipelineContext context)
        {
            // NOTE: this method modifies incoming document in-memory, i.e. it copies the reader contents to a memory stream, modifies it accordingly and then returns a reader based on the memory stream.

            if (context.Parameters.ContainsKey("CME.GetList.PostProcessCatman"))
            {
                #region Add Catman Node

                // Matches IDs of the form "tcm:<n>-<n>-<category type number>", used when an Item
                // has no Type attribute.
                Regex rex = new Regex(@"^tcm:\d+\-\d+\-" + ItemType.Category.GetHashCode() + @"$");

                TextWriter tx = new StringWriter();
                XmlTextWriter xWriter = new XmlTextWriter(tx);
                // Stays 0 when the root has no Managed value or "0", so the catman Item then gets
                // Managed="0".
                int pubManaged = 0;

                // Skips the prolog so the first node handled is the root element.
                reader.MoveToContent();

                while (!reader.EOF)
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:

                            if (reader.Depth == 0)
                            {
                                // Write root element
                                xWriter.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);

                                string managed = reader.GetAttribute("Managed");
                                // The Managed flag is rewritten only when present and not "0";
                                // otherwise all root attributes are copied unchanged.
                                if (!String.IsNullOrEmpty(managed) && managed != "0")
                                {
                                    pubManaged = Int32.Parse(managed);

                                    // Change mamanaged flag for the Publication
                                    for (int i = 0; i < reader.AttributeCount; i++)
                                    {
                                        reader.MoveToAttribute(i);
                                        if ( reader.Name == "Managed" && reader.NamespaceURI == string.Empty)
                                        {
                                            // The bits of the category type number are cleared
                                            // from the publication's value; the same bits are what
                                            // WriteCatmanNode keeps.
                                            xWriter.WriteAttributeString("Managed", (pubManaged & ~ItemType.Category.GetHashCode()).ToString());
                                        }
                                        else
                                        {
                                            xWriter.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                                        }
                                    }
                                    reader.MoveToElement();
                                }
                                else
                                {
                                    xWriter.WriteAttributes(reader, false);
                                }

                                if (reader.IsEmptyElement)
                                {
                                    if (reader.NamespaceURI == XmlNamespaces.TCM)
                                    {
                                        // An empty tcm root has no EndElement node, so the catman
                                        // Item is written inside it here before it is closed.
                                        this.WriteCatmanNode(xWriter, (string)context.Parameters["id"], pubManaged);
                                    }

                                    xWriter.WriteEndElement();
                                }
                            }
                            else if (reader.Depth == 1 && reader.LocalName == "Item" && reader.NamespaceURI == XmlNamespaces.TCM)
                            {
                                string type = reader.GetAttribute("Type");
                                bool matchId;
                                // For 2012 schema Item ID will not have type information.
                                if (string.IsNullOrEmpty(type))
                                {
                                    matchId = rex.IsMatch(reader.GetAttribute("ID"));
                                }
                                else
                                {
                                    matchId = type == ItemType.Category.GetHashCode().ToString();
                                }

                                if (matchId)
                                {
                                    // Skip moves past the whole category item to its next sibling;
                                    // continue avoids the Read at the loop end, which would skip
                                    // one more node.
                                    reader.Skip();
                                    continue;
                                }

                                // WriteNode copies the whole item with its children and leaves the
                                // reader on the next node, so the loop also continues without a
                                // Read.
                                xWriter.WriteNode(reader, false);
                                continue;
                            }

                            break;
                        case XmlNodeType.EndElement:
                            // The catman Item is written just before the tcm root closes, making
                            // it the last child.
                            if (reader.Depth == 0 && reader.NamespaceURI == XmlNamespaces.TCM)
                            {
                                this.WriteCatmanNode(xWriter, (string)context.Parameters["id"], pubManaged);
                            }

                            xWriter.WriteEndElement();
                            break;

                        case XmlNodeType.CDATA:
                            xWriter.WriteCData(reader.Value);
                            break;
                        case XmlNodeType.Comment:
                            xWriter.WriteComment(reader.Value);
                            break;
                        case XmlNodeType.DocumentType:
                            xWriter.WriteDocType(reader.Name, null, null, null);
                            break;
                        case XmlNodeType.EntityReference:
                            xWriter.WriteEntityRef(reader.Name);
                            break;
                        case XmlNodeType.ProcessingInstruction:
                            xWriter.WriteProcessingInstruction(reader.Name, reader.Value);
                            break;
                        case XmlNodeType.SignificantWhitespace:
                            xWriter.WriteWhitespace(reader.Value);
                            break;
                        case XmlNodeType.Text:
                            xWriter.WriteString(reader.Value);
                            break;
                        case XmlNodeType.Whitespace:
                            xWriter.WriteWhitespace(reader.Value);
                            break;
                    }

                    reader.Read();
                }

                xWriter.Flush();

                XmlTextReader xReader = new XmlTextReader(new StringReader(tx.ToString()));
                xReader.MoveToContent();
                return xReader;

                #endregion
            }

            return reader;
        }

        // Writes a catman-node
        private void WriteCatmanNode(XmlTextWriter xWriter, string pubId, int managedFlag)
        {
            // Writes an empty tcm:Item with ID marker plus publication id, icon "cme-catman",
            // Managed equal to the category bits of the publication's Managed value, Allow and
            // Deny "0", and the localized categories-and-keywords title. Example: pubId
            // "tcm:0-5-1" gives ID "catman-tcm:0-5-1".
            xWriter.WriteStartElement("tcm", "Item", XmlNamespaces.TCM);

            xWriter.WriteAttributeString("ID", string.Format("{0}{1}", CategoryUriMarker, pubId));
            xWriter.WriteAttributeString("Icon", "cme-catman");
            xWriter.WriteAttributeString("Managed", (managedFlag & ItemType.Category.GetHashCode()).ToString());
            xWriter.WriteAttributeString("Allow", "0");
            xWriter.WriteAttributeString("Deny", "0");
            xWriter.WriteAttributeString("Title", Tridion.Web.UI.DataExtenders.Resources.Tridion_Web_UI_DataExtenders_Strings.CategoriesAndKeywords);

            xWriter.WriteEndElement();
        }

        /// <summary>
        /// Copies a publication list and clears bit 512 of Managed on each tcm:Item that is a
        /// publication with that bit set. An Item is a publication when its Type equals the
        /// publication type number, or, without a Type, when its ID matches the pattern below. All
        /// other nodes and attributes are copied unchanged.
        /// </summary>
        private XmlTextReader PostProcessListPublications(XmlTextReader reader, PipelineContext context)
        {
            TextWriter tx = new StringWriter();
            XmlTextWriter xWriter = new XmlTextWriter(tx);
            // Example: "tcm:0-5-1" matches, while "tcm:0-5-2" and "tcm:3-5-1" do not.
            Regex matchingRex = new Regex(@"^tcm:0\-\d+\-1$");
            bool flagManaged;

            while (!reader.EOF)
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:

                        xWriter.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                        // Reset for each element so a rewrite on one Item never carries over to
                        // the next.
                        flagManaged = false;

                        if (reader.LocalName == "Item" && reader.NamespaceURI == XmlNamespaces.TCM)
                        {
                            string managed = reader.GetAttribute("Managed");
                            bool typeMatch;

                            if (!String.IsNullOrEmpty(managed) && managed != "0")
                            {
                                string type = reader.GetAttribute("Type");
                                if (string.IsNullOrEmpty(type))
                                {
                                    typeMatch = matchingRex.IsMatch(reader.GetAttribute("ID"));
                                }
                                else
                                {
                                    typeMatch = type == ItemType.Publication.GetHashCode().ToString();
                                }

                                // Example: Managed="513" has bit 512 set and is written as "1";
                                // Managed="3" is copied as is.
                                if (typeMatch && (int.Parse(managed) & 512) != 0)
                                {
                                    flagManaged = true;
                                }
                            }
                        }

                        if (flagManaged)
                        {
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                if (reader.Name == "Managed" && reader.NamespaceURI == string.Empty)
                                {
                                    // The new value is computed from this attribute's own text,
                                    // which equals the value tested above.
                                    xWriter.WriteAttributeString("Managed", (int.Parse(reader.Value) & ~512).ToString());
                                }
                                else
                                {
                                    xWriter.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                                }
                            }

                            reader.MoveToElement();
                        }
                        else
                        {
                            xWriter.WriteAttributes(reader, false);
                        }

                        if (reader.IsEmptyElement)
                        {
                            xWriter.WriteEndElement();
                        }

                        break;
                    case XmlNodeType.EndElement:
                        xWriter.WriteEndElement();
                        break;

                    case XmlNodeType.CDATA:
                        xWriter.WriteCData(reader.Value);
                        break;
                    case XmlNodeType.Comment:
                        xWriter.WriteComment(reader.Value);
                        break;
                    case XmlNodeType.DocumentType:
                        xWriter.WriteDocType(reader.Name, null, null, null);
                        break;
                    case XmlNodeType.EntityReference:
                        xWriter.WriteEntityRef(reader.Name);
                        break;
                    case XmlNodeType.ProcessingInstruction:
                        xWriter.WriteProcessingInstruction(reader.Name, reader.Value);
                        break;
                    case XmlNodeType.SignificantWhitespace:
                        xWriter.WriteWhitespace(reader.Value);
                        break;
                    case XmlNodeType.Text:
                        xWriter.WriteString(reader.Value);
                        break;
                    case XmlNodeType.Whitespace:
                        xWriter.WriteWhitespace(reader.Value);
                        break;
                }

                reader.Read();
            }

            xWriter.Flush();

            XmlTextReader xReader = new XmlTextReader(new StringReader(tx.ToString()));
            xReader.MoveToContent();
            return xReader;
        }

        /// <summary>
        /// Decorates a version list. The last child counts as the current version; if its Icon
        /// contains "L1", the item is treated as checked out. Then every earlier item's Icon has
        /// "L1" replaced by "L0", the last item gets isCheckedOut="true" and the one before it
        /// isCurrent="true". Otherwise the last item gets isCurrent="true". An empty list is
        /// returned as it was loaded.
        /// </summary>
        private XmlTextReader ProcessGetVersionList(XmlTextReader reader, PipelineContext context)
        {
            XmlTextReader result = null;

            XmlDocument resultDocument = new XmlDocument();
            resultDocument.Load(reader);

            var currentItem = resultDocument.DocumentElement.LastChild;

            if (currentItem != null)
            {
                string currentItemIcon = currentItem.SelectSingleNode("@Icon").Value;
                // Any occurrence of "L1" in the icon name counts, not only a whole token.
                bool checkedOut = new Regex("L1").Match(currentItemIcon).Success;

                //add versions icons and update current version icon in CheckedOut state
                foreach (XmlElement item in resultDocument.DocumentElement.ChildNodes)
                {
                    if (checkedOut)
                    {
                        // update L1 to L0
                        if (item.NextSibling != null)
                        {
                            item.SetAttribute("Icon", item.GetAttribute("Icon").Replace("L1", "L0"));
                        }
                    }

                    //add version info to item tooltip
                    item.SetAttribute(
                        "AltTitle",
                        String.Format("{0}, {1}.{2}", item.GetAttribute("Title"), item.GetAttribute("Version"), item.GetAttribute("Revision")));
                }
                
                if (checkedOut)
                {
                    ((XmlElement)currentItem).SetAttribute("isCheckedOut", "true");
                    // A checked-out item with no earlier version has no sibling to mark current.
                    if (currentItem.PreviousSibling != null)
                    {
                        ((XmlElement)currentItem.PreviousSibling).SetAttribute("isCurrent", "true");
                    }
                }
                else
                {
                    ((XmlElement)currentItem).SetAttribute("isCurrent", "true");
                }
            }

            // Serialized through a UTF-8 stream so the pipeline gets a reader again.
            result = GetReaderForDocument(resultDocument); //return the updated document as a reader for the pipeline
            return result;
        }

        /// <summary>
        /// Turns a catman list request into a normal category listing. The marker is removed from
        /// "id", the filter (new when none was set) is limited to the category type, and
        /// "CME.GetList.Categories" is set so ProcessListResponse will send the answer to
        /// PostProcessListCategories.
        /// </summary>
        private void PreProcessListCategories(PipelineContext context)
        {
            string startNodeTcmUri = context.Parameters["id"] as string;

            if (startNodeTcmUri.StartsWith(CategoryUriMarker))
            {
                // Substring removes only the leading marker, for example "catman-tcm:0-5-1"
                // becomes "tcm:0-5-1".
                string itemTcmUri = startNodeTcmUri.Substring(CategoryUriMarker.Length);
                context.Parameters["id"] = itemTcmUri;

                Filter filter;

                if (context.Parameters["filter"] != null)
                {
                    filter = (Filter)context.Parameters["filter"];
                }
                else
                {
                    filter = new Filter();
                }

                // Any item types the client asked for are replaced, so only categories are listed.
                filter.ItemTypes = new[] { "tcm:" + ItemType.Category.GetHashCode() };

                context.Parameters["filter"] = filter;
                context.Parameters["CME.GetList.Categories"] = true;
            }
        }

        /// <summary>
        /// Makes the category list look like the contents of the catman node. On the root, Managed
        /// keeps only bit 512 (515 becomes 512, 3 becomes 0), and ID gets the marker prefix, for
        /// example "tcm:0-5-1" becomes "catman-tcm:0-5-1". Other root attributes and all child
        /// nodes are copied unchanged.
        /// </summary>
        private XmlTextReader PostProcessListCategories(XmlTextReader reader, PipelineContext context)
        {
            TextWriter tx = new StringWriter();
            XmlTextWriter xWriter = new XmlTextWriter(tx);

            while (!reader.EOF)
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:

                        xWriter.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                        if (reader.Depth == 0)
                        {
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                if (reader.NamespaceURI == string.Empty)
                                {
                                    switch (reader.Name)
                                    {
                                        case "Managed":
                                            // int.Parse needs a numeric Managed value on the root.
                                            xWriter.WriteAttributeString("Managed", (int.Parse(reader.Value) & 512).ToString());
                                            break;
                                        case "ID":
                                            xWriter.WriteAttributeString("ID", String.Format("{0}{1}", CategoryUriMarker, reader.Value));
                                            break;
                                        default:
                                            xWriter.WriteAttributeString(reader.Name, reader.Value);
                                            break;
                                    }
                                }
                                else
                                {
                                    xWriter.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                                }
                            }

                            reader.MoveToElement();
                        }
                        else
                        {
                            xWriter.WriteAttributes(reader, false);
                        }

                        if (reader.IsEmptyElement)
                        {
                            xWriter.WriteEndElement();
                        }

                        break;
                    case XmlNodeType.EndElement:
                        xWriter.WriteEndElement();
                        break;
                    case XmlNodeType.CDATA:
                        xWriter.WriteCData(reader.Value);
                        break;
                    case XmlNodeType.Comment:
                        xWriter.WriteComment(reader.Value);
                        break;
                    case XmlNodeType.DocumentType:
                        xWriter.WriteDocType(reader.Name, null, null, null);
                        break;
                    case XmlNodeType.EntityReference:
                        xWriter.WriteEntityRef(reader.Name);
                        break;
                    case XmlNodeType.ProcessingInstruction:
                        xWriter.WriteProcessingInstruction(reader.Name, reader.Value);
                        break;
                    case XmlNodeType.SignificantWhitespace:
                        xWriter.WriteWhitespace(reader.Value);
                        break;
                    case XmlNodeType.Text:
                        xWriter.WriteString(reader.Value);
                        break;
                    case XmlNodeType.Whitespace:
                        xWriter.WriteWhitespace(reader.Value);
                        break;
                }

                reader.Read();
            }

            xWriter.Flush();

            XmlTextReader xReader = new XmlTextReader(new StringReader(tx.ToString()));
            xReader.MoveToContent();
            return xReader;
        }

        /// <summary>
        /// Rewrites a multimedia type list so each tcm:Item points at its own icon. The old Icon
        /// attribute is dropped and a new one is written last: "T" plus the multimedia type number
        /// plus "M" plus the item id, or just the "T" part when the ID is missing or does not
        /// parse. Example: item id 7 gives "T&lt;n&gt;M7", with n the type number.
        /// </summary>
        private XmlTextReader PostProcessListMultimediaTypes(XmlTextReader reader, PipelineContext context)
        {
            TextWriter tx = new StringWriter();
            XmlTextWriter xWriter = new XmlTextWriter(tx);
            // Casting the enum to int gives the same number that GetHashCode gives elsewhere in
            // this class.
            string mmIconPrefix = "T" + ((int)ItemType.MultimediaType).ToString();

            while (!reader.EOF)
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:

                        xWriter.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);

                        if (reader.LocalName == "Item" && reader.NamespaceURI == XmlNamespaces.TCM)
                        {
                            int? idItemId = null;
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                if (reader.Name == "ID" && reader.NamespaceURI == string.Empty)
                                {
                                    TcmUri idValue = null;
                                    // A bad ID only drops the "M" part of the icon; the exception
                                    // is swallowed.
                                    try
                                    {
                                        idValue = new TcmUri(reader.Value);
                                    }
                                    catch { }
                                    
                                    if (idValue != null)
                                    {
                                        idItemId = idValue.ItemId;
                                    }
                                }

                                // Each attribute but Icon in no namespace is copied, including ID,
                                // in its original order.
                                if (reader.LocalName != "Icon" || reader.NamespaceURI != string.Empty)
                                    xWriter.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                            }

                            reader.MoveToElement();

                            string icon = mmIconPrefix;
                            if (idItemId.HasValue)
                            {
                                icon += "M" + idItemId.ToString();
                            }
                            xWriter.WriteAttributeString("Icon", icon);

                        }
                        else
                        {
                            xWriter.WriteAttributes(reader, false);
                        }



                        if (reader.IsEmptyElement)
                        {
                            xWriter.WriteEndElement();
                        }

                        break;
                    case XmlNodeType.EndElement:
                        xWriter.WriteEndElement();
                        break;
                    case XmlNodeType.CDATA:
                        xWriter.WriteCData(reader.Value);
                        break;
                    case XmlNodeType.Comment:
                        xWriter.WriteComment(reader.Value);
                        break;
                    case XmlNodeType.DocumentType:
                        xWriter.WriteDocType(reader.Name, null, null, null);
                        break;
                    case XmlNodeType.EntityReference:
                        xWriter.WriteEntityRef(reader.Name);
                        break;
                    case XmlNodeType.ProcessingInstruction:
                        xWriter.WriteProcessingInstruction(reader.Name, reader.Value);
                        break;
                    case XmlNodeType.SignificantWhitespace:
                        xWriter.WriteWhitespace(reader.Value);
                        break;
                    case XmlNodeType.Text:
                        xWriter.WriteString(reader.Value);
                        break;
                    case XmlNodeType.Whitespace:
                        xWriter.WriteWhitespace(reader.Value);
                        break;
                }

                reader.Read();
            }

            xWriter.Flush();

            XmlTextReader xReader = new XmlTextReader(new StringReader(tx.ToString()));
            xReader.MoveToContent();
            return xReader;
        }

        /// <summary>
        /// Decorates an activity list. Each item gets TCMItemIcon "T" plus its TCMItemType, and an
        /// item without one borrows the value of its next sibling; the last item cannot borrow and
        /// gets just "T". Each item also gets AltTitle "Title [ActivityDefinitionTitle]", for
        /// example "News [Review]". An empty list is returned as loaded.
        /// </summary>
        private XmlTextReader ProcessGetListActivities(XmlTextReader reader, PipelineContext context)
        {
            XmlTextReader result;

            XmlDocument resultDocument = new XmlDocument();
            resultDocument.Load(reader);

            XmlNode currentItem = resultDocument.DocumentElement.LastChild;

            if (currentItem != null)
            {
                string currentItemTypeValue = currentItem.SelectSingleNode("@TCMItemType").Value;

                string itemType;
                foreach (XmlElement item in resultDocument.DocumentElement.ChildNodes)
                {
                    itemType = item.GetAttribute("TCMItemType");
                    if (String.IsNullOrEmpty(itemType) && item.NextSibling != null)
                    {
                        // Only one step ahead is looked at; an item that lacks the type and is
                        // followed by another item lacking it takes that empty value.
                        itemType = item.NextSibling.SelectSingleNode("@TCMItemType").Value;
                    }

                    item.SetAttribute(
                        "TCMItemIcon",
                        String.Format("T{0}", itemType));

                    //add status to item tooltip
                    item.SetAttribute(
                        "AltTitle",
                        String.Format("{0} [{1}]", item.GetAttribute("Title"), item.GetAttribute("ActivityDefinitionTitle")));
                }                
            }


            result = GetReaderForDocument(resultDocument); //return the updated document as a reader for the pipeline
            return result;
        }

        /// <summary>
        /// Saves the document as UTF-8 into a MemoryStream, rewinds it and returns a reader on its
        /// root element. The stream stays open for the reader to use.
        /// </summary>
        private static XmlTextReader GetReaderForDocument(XmlDocument xmlDocument)
        {
            XmlTextReader result;

            MemoryStream stream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
            xmlDocument.Save(writer);
            writer.Flush();

            // Saving leaves the position at the end, so without the rewind the reader would find
            // no content.
            stream.Seek(0, SeekOrigin.Begin);
            result = new XmlTextReader(stream);
            result.MoveToContent();

            return result;
        }
        
        #endregion
        #region User Preferences Methods

        /// <summary>
        /// Takes the depth-1 &lt;Cme&gt; element in no namespace out of the request and saves its
        /// inner XML as the user's preferences; everything else is copied into the new request. The
        /// Cme block is not passed on to the core handler.
        /// </summary>
        private XmlTextReader ProcessSaveUserPreferencesRequest(XmlTextReader reader, PipelineContext context)
        {
            TextWriter tx = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(tx);
            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Depth == 1 && reader.LocalName == "Cme" && reader.NamespaceURI == string.Empty)
                {
                    // Disposing the subtree reader leaves the outer reader on the Cme end tag, and
                    // the Read below then moves past it.
                    using (XmlReader r = reader.ReadSubtree())
                    {
                        // A session is opened only for the save and disposed straight after it.
                        using (CMSession tdse = CMSession.GetInstance())
                        {
                            SaveUserPreferences(tdse, r);
                        }
                    }
                }
                else
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                            writer.WriteAttributes(reader, false);
                            if (reader.IsEmptyElement)
                            {
                                writer.WriteEndElement();
                            }
                            break;
                        case XmlNodeType.EndElement:
                            writer.WriteEndElement();
                            break;
                        case XmlNodeType.CDATA:
                            writer.WriteCData(reader.Value);
                            break;
                        case XmlNodeType.Comment:
                            writer.WriteComment(reader.Value);
                            break;
                        case XmlNodeType.DocumentType:
                            writer.WriteDocType(reader.Name, null, null, null);
                            break;
                        case XmlNodeType.EntityReference:
                            writer.WriteEntityRef(reader.Name);
                            break;
                        case XmlNodeType.ProcessingInstruction:
                            writer.WriteProcessingInstruction(reader.Name, reader.Value);
                            break;
                        case XmlNodeType.SignificantWhitespace:
                            writer.WriteWhitespace(reader.Value);
                            break;
                        case XmlNodeType.Text:
                            writer.WriteString(reader.Value);
                            break;
                        case XmlNodeType.Whitespace:
                            writer.WriteWhitespace(reader.Value);
                            break;
                    }
                }
                reader.Read();
            }
            writer.Flush();
            XmlTextReader result = new XmlTextReader(new StringReader(tx.ToString()));
            result.MoveToContent();
            return result;

        }

        /// <summary>
        /// Copies the response and, right after the root's start tag, inserts a &lt;Cme&gt; element
        /// with the stored preferences and a &lt;Runtime&gt; element with role and locale data. One
        /// session serves both writes.
        /// </summary>
        private XmlTextReader ProcessGetUserPreferencesResponse(XmlTextReader reader, PipelineContext context)
        {
            TextWriter tx = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(tx);
            while (!reader.EOF)
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                        writer.WriteAttributes(reader, false);
                        // Only the root gets the extra elements. For an empty root they are
                        // written before the close below, so they still end up inside it.
                        if (reader.Depth == 0)
                        {
                            using (CMSession tdse = CMSession.GetInstance())
                            {
                                GetUserPreferences(tdse, writer);
                                GetRuntimeInfo(tdse, writer);
                            }
                        }

                        if (reader.IsEmptyElement)
                        {
                            writer.WriteEndElement();
                        }
                        break;
                    case XmlNodeType.EndElement:
                        writer.WriteEndElement();
                        break;
                    case XmlNodeType.CDATA:
                        writer.WriteCData(reader.Value);
                        break;
                    case XmlNodeType.Comment:
                        writer.WriteComment(reader.Value);
                        break;
                    case XmlNodeType.DocumentType:
                        writer.WriteDocType(reader.Name, null, null, null);
                        break;
                    case XmlNodeType.EntityReference:
                        writer.WriteEntityRef(reader.Name);
                        break;
                    case XmlNodeType.ProcessingInstruction:
                        writer.WriteProcessingInstruction(reader.Name, reader.Value);
                        break;
                    case XmlNodeType.SignificantWhitespace:
                        writer.WriteWhitespace(reader.Value);
                        break;
                    case XmlNodeType.Text:
                        writer.WriteString(reader.Value);
                        break;
                    case XmlNodeType.Whitespace:
                        writer.WriteWhitespace(reader.Value);
                        break;
                }
                reader.Read();
            }
            writer.Flush();
            XmlTextReader result = new XmlTextReader(new StringReader(tx.ToString()));
            result.MoveToContent();
            return result;
        }

        /// <summary>
        /// Stores the inner XML of &lt;Cme&gt;, without the wrapper, as UTF-16 bytes
        /// (Encoding.Unicode) in ApplicationData of type "c:XmlDocument-UserPreferences" for
        /// tdse.UserId, while impersonating tdse.UserName. GetUserPreferences decodes with the same
        /// encoding; the two must stay in step. Any failure is rethrown as "Failed to save user
        /// preferences" with the cause inside.
        /// </summary>
        private static void SaveUserPreferences(CMSession tdse, XmlReader reader)
        {
            reader.MoveToContent();

            ApplicationData newData = new ApplicationData();
            newData.ApplicationId = APPDATA_USERPREFERENCE_ID;
            newData.TypeId = "c:XmlDocument-UserPreferences";
            newData.Data = System.Text.Encoding.Unicode.GetBytes(reader.ReadInnerXml());

            using (SessionAwareCoreService2010Client client = new SessionAwareCoreService2010Client())
            {
                try
                {
                    client.Impersonate(tdse.UserName);
                    client.SaveApplicationData(tdse.UserId, new ApplicationData[] { newData });
                }
                catch (Exception e)
                {
                    throw new Exception("Failed to save user preferences", e);
                }
            }
        }

        /// <summary>
        /// Reads the same application data for the session user. A failure is only traced and
        /// defaults are used. When nothing comes back, an empty SearchMaxResults and ToolbarMode
        /// pair stands in. The result is wrapped in &lt;Cme&gt;.
        /// </summary>
        private static void GetUserPreferences(CMSession tdse, XmlWriter writer)
        {
            string customXml = String.Empty;
            using (SessionAwareCoreService2010Client client = new SessionAwareCoreService2010Client())
            {
                ApplicationData data = null;
                try
                {
                    client.Impersonate(tdse.UserName);
                    data = client.ReadApplicationData(tdse.UserId, APPDATA_USERPREFERENCE_ID);
                }

                catch (Exception e)
                {
                    TimingTrace.TraceError("Failed to load user preferences, using defaults : {0}", e);
                }

                //Put empty user preferences in there if nothing returned from the core service
                if (data != null)
                {
                    customXml = System.Text.Encoding.Unicode.GetString(data.Data);
                }
                else
                {
                    // If user have empty preferences, wrap it in Cme-node for clarity
                    customXml = "<SearchMaxResults/><ToolbarMode/>";
                }
            }

            writer.WriteStartElement("Cme");
            // WriteRaw inserts the text without escaping or checking, so the stored preferences
            // must be a well-formed XML fragment or the response breaks.
            writer.WriteRaw(customXml);
            writer.WriteEndElement();

        }

        /// <summary>
        /// Writes &lt;Runtime&gt;. Administrators get only IsAdministrator; other users get
        /// IsWorkflowManager, IsPermissionManager and HasPublishRights for each right they hold.
        /// LocaleInfo follows from the current thread's culture and UI culture: LCIDs, date and
        /// time patterns, AM/PM designators, first day of week and day and month name lists.
        /// MonthNames and AbbreviatedMonthNames have 13 entries in .NET, so 13 value elements are
        /// written for each.
        /// </summary>
        private static void GetRuntimeInfo(CMSession tdse, XmlWriter writer)
        {
            writer.WriteStartElement("Runtime");

            if (tdse.IsAdministrator)
            {
                writer.WriteElementString("IsAdministrator", "1");
            }
            else
            {
                if (tdse.IsWorkflowManager)
                {
                    writer.WriteElementString("IsWorkflowManager", "1");
                }

                if (tdse.IsPermissionManager)
                {
                    writer.WriteElementString("IsPermissionManager", "1");
                }

                if(tdse.HasPublishRights)
                {
                    writer.WriteElementString("HasPublishRights", "1");
                }
            }

            writer.WriteStartElement("LocaleInfo");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // localeId comes from the formatting culture and languageId from the UI culture; the
            // two can differ.
            writer.WriteElementString("localeId", culture.LCID.ToString());
            writer.WriteElementString("languageId", Thread.CurrentThread.CurrentUICulture.LCID.ToString());
            DateTimeFormatInfo info = culture.DateTimeFormat; 
            writer.WriteElementString("fullDateTimeFormat", info.FullDateTimePattern);
            // First pattern of the 'g' format (short date plus short time), for example "M/d/yyyy
            // h:mm tt" for en-US.
            writer.WriteElementString("shortDateTimeFormat", info.GetAllDateTimePatterns('g')[0]);
            writer.WriteElementString("longDateFormat", info.LongDatePattern);
            writer.WriteElementString("longTimeFormat", info.LongTimePattern);
            writer.WriteElementString("shortDateFormat", info.ShortDatePattern);
            writer.WriteElementString("shortTimeFormat", info.ShortTimePattern);
            writer.WriteElementString("am", info.AMDesignator);
            writer.WriteElementString("pm", info.PMDesignator);
            // DayOfWeek as a number, with Sunday as 0.
            writer.WriteElementString("firstDayOfWeek", ((int)info.FirstDayOfWeek).ToString());
            writer.WriteStartElement("dayNames");
            foreach (string day in info.DayNames)
            {
                writer.WriteElementString("value", day);
            }
            writer.WriteEndElement();
            writer.WriteStartElement("shortDayNames");
            foreach (string day in info.AbbreviatedDayNames)
            {
                writer.WriteElementString("value", day);
            }
            writer.WriteEndElement();
            writer.WriteStartElement("shortestDayNames");
            foreach (string day in info.ShortestDayNames)
            {
                writer.WriteElementString("value", day);
            }
            writer.WriteEndElement();
            writer.WriteStartElement("monthNames");
            foreach (string month in info.MonthNames)
            {
                writer.WriteElementString("value", month);
            }
            writer.WriteEndElement();
            writer.WriteStartElement("shortMonthNames");
            foreach (string month in info.AbbreviatedMonthNames)
            {
                writer.WriteElementString("value", month);
            }
            writer.WriteEndElement();
            // This closes LocaleInfo; the next end closes Runtime.
            writer.WriteEndElement();
            // Close runtime
            writer.WriteEndElement();
        }

        private static void WriteEmptyPreferences(XmlWriter writer)
        {
            writer.WriteStartElement("SearchMaxResults");
            writer.WriteEndElement();
        }

        #endregion

        #region SaveItem/SaveNewItem Methods

        /// <summary>
        /// Only multimedia type saves are rewritten; the type comes from the "itemType" or "id"
        /// parameter through GetItemType.
        /// </summary>
        private XmlTextReader ProcessSaveItemRequest(XmlTextReader reader, PipelineContext context)
        {
            XmlTextReader modifiedReader = reader;
            if (GetItemType(context) == ItemType.MultimediaType)
            {
                modifiedReader = this.PreProcessSaveMultimediaType(reader, context);
            }

            return modifiedReader;
        }

        /// <summary>
        /// Takes the depth-2 tcm:UploadedIcons element out of the save request and keeps its
        /// size/path pairs in the context for PostProcessGetMultimediaType. All other nodes are
        /// copied, so the core handler never sees the upload list.
        /// </summary>
        private XmlTextReader PreProcessSaveMultimediaType(XmlTextReader reader, PipelineContext context)
        {
            // NOTE: this method modifies incoming document in-memory, i.e. it copies the reader contents to a memory stream, modifies it accordingly and then returns a reader based on the memory stream.

            TextWriter tx = new StringWriter();
            XmlTextWriter xWriter = new XmlTextWriter(tx);

            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Depth == 2 && reader.LocalName == "UploadedIcons" && reader.NamespaceURI == XmlNamespaces.TCM)
                {
                    // After the subtree reader is disposed, the outer reader rests on the
                    // UploadedIcons end tag and the Read below moves past it.
                    using (XmlReader r = reader.ReadSubtree())
                    {
                        SaveIconsInContext(r, context);
                    }
                }
                else
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            xWriter.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                            xWriter.WriteAttributes(reader, false);
                            if (reader.IsEmptyElement)
                            {
                                xWriter.WriteEndElement();
                            }
                            break;
                        case XmlNodeType.EndElement:
                            xWriter.WriteEndElement();
                            break;
                        case XmlNodeType.CDATA:
                            xWriter.WriteCData(reader.Value);
                            break;
                        case XmlNodeType.Comment:
                            xWriter.WriteComment(reader.Value);
                            break;
                        case XmlNodeType.DocumentType:
                            xWriter.WriteDocType(reader.Name, null, null, null);
                            break;
                        case XmlNodeType.EntityReference:
                            xWriter.WriteEntityRef(reader.Name);
                            break;
                        case XmlNodeType.ProcessingInstruction:
                            xWriter.WriteProcessingInstruction(reader.Name, reader.Value);
                            break;
                        case XmlNodeType.SignificantWhitespace:
                            xWriter.WriteWhitespace(reader.Value);
                            break;
                        case XmlNodeType.Text:
                            xWriter.WriteString(reader.Value);
                            break;
                        case XmlNodeType.Whitespace:
                            xWriter.WriteWhitespace(reader.Value);
                            break;
                    }
                }
                reader.Read();
            }

            xWriter.Flush();

            XmlTextReader xReader = new XmlTextReader(new StringReader(tx.ToString()));
            xReader.MoveToContent();
            return xReader;
        }

        /// <summary>
        /// Collects size-to-path pairs from the Icon children (depth 1 inside the UploadedIcons
        /// subtree). For &lt;Icon size="16"&gt;a.png&lt;/Icon&gt; the pair "16" to "a.png" is
        /// added. The path must be the first child text; an Icon without a size or text is skipped.
        /// Sizes are later matched against "16", "24", "32" and "48", and a repeated size makes
        /// Dictionary.Add throw. The key is stored in the context only when at least one icon was
        /// found.
        /// </summary>
        private void SaveIconsInContext(XmlReader reader, PipelineContext context)
        {
            Dictionary<string, string> icons = new Dictionary<string, string>();
            reader.MoveToContent();
            while (!reader.EOF)
            {                
                if (reader.NodeType == XmlNodeType.Element && reader.Depth == 1 && reader.LocalName == "Icon")
                {
                    string size = reader.GetAttribute("size");
                    if (size != null)
                    {
                        // This Read moves onto the expected text node; the Read at the loop end
                        // then moves past it.
                        reader.Read();
                        if (reader.NodeType == XmlNodeType.Text && reader.Depth == 2)
                        {
                            string path = reader.Value;
                            if (path != null)
                            {
                                icons.Add(size, path);
                            }
                        }
                    }
                }
                reader.Read();
            }
            if (icons.Count > 0)
            {
                context.Parameters.Add("multimediatypeicons", icons);
            }
        }
        
        #endregion

        
    }
}

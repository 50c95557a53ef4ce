/*
 * Hosts Widget controls and decides which ones appear. Inline Widget children are collected during
 * parsing. CreateChildControls then appends widgets listed for this view's id in the editor
 * configuration, and after that applies extensions that can insert widgets before a named child or
 * remove children by ID. Each added widget's dependency group names are stored by widget name in
 * _groupDependencies. AddJsResources and AddCssResources later read that map to register cached
 * script and style groups. Render writes one div carrying the class and the plain ID, then renders
 * each child.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Xml;
using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Controls;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.Core.Extensibility.Interfaces;

namespace Tridion.Web.UI.Controls
{
   /// <summary>
   /// This class implements a Tridion CME WidgetsView.
   /// </summary>
   [ControlResourcesDependency(typeof(Widget))]
   [ControlResources("GARLETOR.Web.UI.Core.Controls.WidgetsView")]
   [Description("Tridion CME Widgets View")]
   [ToolboxData("<{0}:Widget runat='server' Size=''></{0}:Widget>")]
   [ParseChildren(typeof(Widget))]
   public class WidgetsView : TridionControl, IExtendableTridionControl
   {
      /// <summary>
      /// This value is the whole of BaseClass.
      /// </summary>
      private const string baseName = "widgetsview";
      /// <summary>
      /// Holds the editor name once it has been resolved; see Editor.
      /// </summary>
      private string _editor;
      /// <summary>
      /// Starts as true; in this class only the Enabled property reads or writes it.
      /// </summary>
      private bool _enabled = true;
      /// <summary>
      /// Maps a widget name to its dependency group names. A later widget with the same name
      /// replaces the earlier entry.
      /// </summary>
      private Dictionary<string, List<string>> _groupDependencies = new Dictionary<string, List<string>>();

      
      #region Properties

      protected override string BaseClass
      {
         get { return baseName; }
      }

      protected override string TagName
      {
         get { return "div"; }
      }

      public override bool EnableViewState
      {
         // Reads always return false, whatever value was assigned.
         get { return false; }
      }

      /// <summary>
      /// Gets or sets whether this WidgetsView is enabled.
      /// </summary>
      public bool Enabled
      {
         get { return _enabled; }
         set { _enabled = value; }
      }

      public override string ClientID
      {
         get
         { 
            // Returns ID unchanged, with no naming-container prefix. The configuration XPath, the
            // extension context and the rendered id all use this value.
            return ID;
         }
      }

      /// <summary>
      /// Editor name that this page should reference.
      /// </summary>
      public string Editor
      {
         // Resolves the name from the control tree when _editor is null or empty and stores it. If
         // the lookup itself returns empty, the next read looks it up again.
         get { return string.IsNullOrEmpty(_editor) ? _editor = Utils.GetEditorNameFromControl(this) : _editor; }
         set { _editor = value; }
      }
      #endregion

      #region WebControl methods

      protected override void CreateChildControls()
      {
         // Configuration widgets are added before extensions are applied. That order lets
         // extensions insert before, or remove, widgets that came from configuration as well as
         // those from markup.
         base.CreateChildControls();

         ApplyLocalConfiguredWidgets();
         ApplyExtensions();
      }

      /// <summary>
      /// Only Widget children are kept. Whitespace arrives as LiteralControl and is dropped, and
      /// any other element type throws an HttpException.
      /// </summary>
      protected override void AddParsedSubObject(object obj)
      {
         // Add parsed controls to controls collection (from inline markup)
         if (obj is Widget)
            Controls.Add((Widget)obj);
         // It is OK to add a Literal - newlines are parsed as LiteralControls.
         else if (!(obj is LiteralControl))
            throw new HttpException(string.Format("Unexpected child element '{0}', 'Widget' expected", obj.GetType().Name));
      }

      #endregion

      #region IExtendableTridionControl methods

      /// <summary>
      /// Applies widget extensions.
      /// </summary>
      protected virtual void ApplyExtensions()
      {
         // Extensions are skipped at design time.
         if (!DesignMode)
         {
            var context = new ExtensionContext(this, new Dictionary<string, object>());
            // The extension lookup is keyed by the view's ID and the page type name.
            context.UserData.Add("forControl", ClientID);
            context.UserData.Add("forView", Page.GetType().Name);
            
            var widgetInfo = GetExtensionInfo(context);
            
            // Now look at the resource started definitions
            widgetInfo.ControlsToAdd.ForEach(delegate(ExtensionEntryInfo extensionInfo)
            {
               bool addedControl = false;

               //Add the control before the InsertBeforeControlID
               for (int count = 0; count < this.Controls.Count; count++)
               {
                  // Every child must have a non-null ID at this point, because CompareTo is called
                  // on it.
                  if (this.Controls[count].ID.CompareTo(extensionInfo.InsertBeforeControlID) == 0)
                  {
                     // AddAt places the new control right before the match. For example, children
                     // [A, B, C] with a target of "B" become [A, X, B, C].
                     this.Controls.AddAt(count, extensionInfo.ExtensionControl);
                     addedControl = true;
                     break;
                  }
               }

               // Add it to the end if a target spot was not found!
               if (!addedControl)
               {
                  // This path is also taken when InsertBeforeControlID is null, because
                  // CompareTo(null) never returns 0 for a non-null string.
                  Controls.Add(extensionInfo.ExtensionControl);
               }

               // Add group dependencies
               _groupDependencies[extensionInfo.Name] = extensionInfo.GroupDependencies;
            });

            // Remove controls
            TridionControl[] controls = new TridionControl[this.Controls.Count];
            // The children are copied to an array so that removing them does not disturb the
            // iteration. Every child must be a TridionControl for the copy to succeed.
            Controls.CopyTo(controls, 0);
            Array.ForEach(controls, delegate(TridionControl control)
            {
               // Removal runs after all insertions, so a widget that is both added and listed for
               // removal ends up removed.
               if (widgetInfo.ControlsToRemove.Contains(control.ID))
               {
                  this.Controls.Remove(control);
               }
            });
         }
      }

      #endregion

      #region Overrides

      /// <summary>
      /// Writes its own start and end tags rather than using the base rendering. The indent is
      /// lowered after the start tag and raised again before the end tag.
      /// </summary>
      protected override void Render(HtmlTextWriter writer)
      {
         // Start.
         writer.WriteBeginTag(TagName);
         writer.WriteAttribute("class", ClassName);
         writer.WriteAttribute("id", ClientID);
         writer.Write(HtmlTextWriter.TagRightChar);
         writer.WriteLine();
         writer.Indent--;

         // Body.
         RenderChildren(writer);
         writer.WriteLine();


         // Finish.
         writer.Indent++;
         writer.WriteEndTag(TagName);
         writer.WriteLine();
      }

      protected override void RenderChildren(HtmlTextWriter writer)
      {
         // Delegates to a virtual hook so that subclasses can change how the widgets are rendered.
         RenderWidgetsCollection(writer);
      }

      protected virtual void RenderWidgetsCollection(HtmlTextWriter writer)
      {
         // Each child is cast to TridionControl. RenderControl skips controls whose Visible is
         // false, which includes widgets marked disabled.
         foreach (TridionControl child in Controls)
         {
            child.RenderControl(writer);
         }
      }

      private void ApplyLocalConfiguredWidgets()
      {
         // For a ClientID of "main", the query is
         // edt:Configuration/edt:widgetsviews/edt:widgetsview[@id="main"]/edt:widget.
         List<WidgetResource> widgetResources = new List<WidgetResource>();

         // Read the editor's configuration - preset WidgetView/Dashboard widgets.
         XmlNodeList nodes = ConfigurationManager.GetEditorXmlNodeList(Editor, String.Format("{0}/{1}[@id=\"{2}\"]/{3}", "edt:Configuration/edt:widgetsviews", "edt:widgetsview", ClientID, "edt:widget"));
         // A null or empty node list leaves the children as they are.
         if (nodes != null && nodes.Count > 0)
         {
            foreach (XmlNode widgetNode in nodes)
            {
               widgetResources.AddRange(GetEditorWidgetResources(widgetNode));
            }
         }

         // Loop through the resource nodes
         if (widgetResources.Count > 0)
         {
            widgetResources.ForEach(delegate(WidgetResource resource)
            {
               // Should this WidgetView be removed?
               if (!resource.Disabled)
               {
                  // Configured widgets are appended after any inline ones, in configuration order.
                  Controls.Add(resource.ToWidget());

                  // add group dependencies
                  _groupDependencies[resource.Name] = resource.GroupDependencies;
               }
               else
               {
                  for (int count = 0; count < this.Controls.Count; count++)
                  {
                     // Find the host control
                     if (this.Controls[count].ID.CompareTo(resource.ID) == 0)
                     {
                        // Only the first child with a matching ID is removed; the break stops the
                        // search.
                        this.Controls.RemoveAt(count);
                        break;
                     }
                  }
               }
            });
         }

      }
      /// <summary>
      /// Grab the active control definitions form the configuration file.
      /// </summary>
      /// <param name="widgetNode">The widget configuration node.</param>
      /// <returns>A list with the named nodes.</returns>
      private List<WidgetResource> GetEditorWidgetResources(XmlNode widgetNode)
      {
         // Each configuration node yields a list holding exactly one resource.
         var widgetResources = new List<WidgetResource>();
         
         XmlElement elemWidget = widgetNode as XmlElement;
         // GetAttribute returns an empty string for a missing attribute. An empty size later
         // leaves the widget's default "box" in place.
         var size = elemWidget.GetAttribute("size") ?? string.Empty;
         var name = elemWidget.GetAttribute("name");
         var label = Utils.ResourceString(name);
         var id = elemWidget.GetAttribute("id");
         
         
         var control = string.Empty;
         // The control element is optional, and the resource's ExternalControl stays empty without
         // it.
         XmlNode controlNode = widgetNode.SelectSingleNode("edt:control", ConfigurationManager.NamespaceManager);
         if (null != controlNode)
         {
            control = controlNode.InnerText.Trim();
         }

         // An edt:implementation child is required; without one, SelectSingleNode returns null and
         // reading InnerText throws.
         var widgetImplementation = widgetNode.SelectSingleNode("edt:implementation",
                                                                ConfigurationManager.NamespaceManager).InnerText.Trim();
         var groupDependencies = new List<string>();
         // Dependency names are trimmed and kept in document order.
         XmlNodeList dependencies = widgetNode.SelectNodes("edt:dependencies/cfg:dependency",
                                                           ConfigurationManager.NamespaceManager);

         if(dependencies != null && dependencies.Count > 0)
         {
            foreach(XmlNode dependency in dependencies)
            {
               groupDependencies.Add(dependency.InnerText.Trim());
            }
         }

         var resource = new WidgetResource
         {
            ID = id,
            Name = name,
            ExternalControl = control,
            Implementation = widgetImplementation, 
            Size = size,
            Disabled = false,
            GroupDependencies = groupDependencies
         };

         widgetResources.Add(resource);
         
         return widgetResources;
      }

      /// <summary>
      /// Retrieve all of the extensions being applied to this control.
      /// </summary>
      /// <returns>
      /// A collection of all of the extensions for this page or an empty
      /// collection if no extensions exist.
      /// </returns>
      protected virtual ExtensionInfo GetExtensionInfo(ExtensionContext context)
      {
         // A virtual hook, so subclasses can supply extensions from somewhere other than
         // ExtensionManager.
         return ExtensionManager.GetWidgetExtensions(context);
      }

      public IExtendedTridionControl CreateInstanceFromDefinition(XmlNode definition)
      {
         // Grab these values.
         string size = string.Empty;
         // Builds a Widget from an extension definition node. Values on the instance element that
         // matches this page type and this ClientID take precedence over the definition's own
         // values.
         string name = ((XmlElement)definition).GetAttribute("name");
         var title = Utils.ResourceString(name);
         // Starts from the assignid attribute, which is empty if it is missing. An id attribute on
         // the matching instance replaces it.
         string id = ((XmlElement)definition).GetAttribute("assignid") ?? string.Empty;
         bool disabled = false;
         
         // Need to get the control name - for the markup <{prefix}:{control name} ...
         string control = string.Empty;
         XmlNode controlNode = definition.SelectSingleNode("ext:control", ConfigurationManager.NamespaceManager);
         if( null != controlNode)
         {
            control = controlNode.InnerText.Trim();
         }

         // An ext:implementation child is required, for the same reason as in
         // GetEditorWidgetResources.
         var implementation = definition.SelectSingleNode("ext:implementation",  ConfigurationManager.NamespaceManager).InnerText.Trim();

         // The instance is found under ext:apply by the view name and the control id. When there
         // is no match, the size stays empty and the widget keeps "box".
         XmlNode instance = definition.SelectSingleNode(string.Format("ext:apply/ext:view[@name=\"{0}\"]/ext:control[@id=\"{1}\"]/ext:instance", Page.GetType().Name, ClientID), ConfigurationManager.NamespaceManager);
         if(instance!= null)
         {
            XmlAttribute attr = instance.Attributes["id"];
            if(attr!=null)
            {
               id = attr.Value;
            }
            
            // An instance-level ext:size wins. The definition-level ext:size is used only when an
            // instance exists but has no size of its own.
            XmlNode sizeNode = instance.SelectSingleNode("ext:size", ConfigurationManager.NamespaceManager);
            if (null != sizeNode)
            {
               size = sizeNode.InnerText.Trim();
            }
            else
            {
               sizeNode = definition.SelectSingleNode("ext:size", ConfigurationManager.NamespaceManager);
               if (null != sizeNode)
               {
                  size = sizeNode.InnerText.Trim();
               }
            }

            XmlAttribute attrDisabled = instance.Attributes["disabled"];
            if (attrDisabled != null)
            {
               // Convert.ToBoolean accepts "true" or "false" in any letter case and throws a
               // FormatException for other text.
               disabled = Convert.ToBoolean(attrDisabled.Value);
            }
         }

         var widget = new Widget { 
            ID = id, 
            Name = name,
            Title = title,
            ExternalControl = control,
            Implementation = implementation,
            Visible = !disabled
         };
         
         // An empty size leaves the Widget constructor's default "box" in place.
         if (!string.IsNullOrEmpty(size))
         {
            widget.Size = size;
         }

         return widget;
      }
      #endregion

      #region Caching JS and CSS resources
      public virtual void AddJsResources(string editor, string view, Dictionary<string, ICachedResource> resources)
      {
         // Adds one entry per distinct dependency group. For a group "common" the key is
         // "group-js::common", and a key already in resources is not added again. The value comes
         // from CachedResourcesManager, with a factory that builds a CachedJsControl for the
         // group.
         foreach(TridionControl widget in Controls)
         {
            var w = widget as Widget;
            if(w != null && _groupDependencies.ContainsKey(w.Name))
            {
               var groups = _groupDependencies[w.Name];
               if(groups != null && groups.Count > 0)
               {
                  foreach(var dependency in groups)
                  {
                     var cachedDependency = "group-js::" + dependency;

                     if (!resources.ContainsKey(cachedDependency))
                     {
                        resources.Add(cachedDependency, CachedResourcesManager.GetResource(cachedDependency, () => new CachedJsControl(dependency)));
                     }
                  }
               }
            }
         }

         // After the group scripts, the extension scripts registered under "widgets" for this view
         // are added.
         ExtensibilityUtils.AddJsResources(editor, view, ClientID, "widgets", resources);
      }

      /// <summary>
      /// Mirrors AddJsResources, using "group-css::" keys and CachedCssControl.
      /// </summary>
      public virtual void AddCssResources(string editor, string view, Dictionary<string, ICachedResource> resources)
      {
         foreach (TridionControl widget in Controls)
         {
            var w = widget as Widget;
            if (w != null && _groupDependencies.ContainsKey(w.Name))
            {
               var groups = _groupDependencies[w.Name];
               if (groups != null && groups.Count > 0)
               {
                  foreach (var dependency in groups)
                  {
                     var cachedDependency = "group-css::" + dependency;

                     if (!resources.ContainsKey(cachedDependency))
                     {
                        resources.Add(cachedDependency, CachedResourcesManager.GetResource(cachedDependency, () => new CachedCssControl(dependency)));
                     }
                  }
               }
            }
         }

         ExtensibilityUtils.AddCssResources(editor, view, ClientID, "widgets", resources);
      }

      #endregion
   }

   /// <summary>
   /// Carries the values read from one configured widget until ToWidget turns them into a control.
   /// </summary>
   public class WidgetResource
   {
      public string ID { get; set; }
      public string Name { get; set; }
      public string ExternalControl { get; set; }
      public string Implementation { get; set; }
      public string Size { get; set; }
      public bool Disabled { get; set; }
      public List<string> GroupDependencies { get; set; }

      public Widget ToWidget()
      {
         // The title is looked up as a resource string keyed by Name. A disabled resource yields a
         // widget that is not visible.
         var widget = new Widget
         {
            ID = ID,
            Name = Name,
            Title = Utils.ResourceString(Name),
            ExternalControl = ExternalControl,
            Implementation = Implementation,
            Visible = !Disabled
         };

         // Size is copied only when it is non-empty, so a blank configured size keeps "box".
         if (!string.IsNullOrEmpty(Size))
         {
            widget.Size = Size;
         }

         return widget;
      }
   }
}

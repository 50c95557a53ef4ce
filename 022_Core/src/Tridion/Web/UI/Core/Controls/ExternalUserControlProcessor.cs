using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Controls;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.Core.Extensibility.Interfaces;

namespace Tridion.Web.UI.Controls
{
    /// <summary>
    /// Helper a control delegates to for loading an external .ascx as its child. The owner passed
    /// in must not be null.
    /// </summary>
    public class ExternalUserControlProcessor : IExternalUserControl
    {
        //-------------------------------------------------------------
        // Private Data Members
        //-------------------------------------------------------------
        private string _externalControl = string.Empty;
        private string _sourceEditor = string.Empty;
        private Control _ownerControl;

        #region IExternalUserControl Members

        /// <summary>
        /// Definition of the user control (externally provided view)
        /// </summary>
        [Description("Placeholder for external controls defining the content of the page (.ascx file location)"), PersistenceMode(PersistenceMode.Attribute)]
        public string ExternalControl
        {
            get
            {
                return _externalControl;
            }
            set
            {
                _externalControl = value;
            }
        }

        /// <summary>
        /// Editor name that provides the control
        /// </summary>
        [Description("(optional) Editor name that provides the control"), PersistenceMode(PersistenceMode.Attribute)]
        public string SourceEditor
        {
            get
            {
                return _sourceEditor;
            }
            set
            {
                _sourceEditor = value;
            }
        }

        #endregion


        public ExternalUserControlProcessor(Control ownerControl)
        {
            _ownerControl = ownerControl;
        }

        /// <summary>
        /// Does nothing when ExternalControl is empty.
        /// </summary>
        public void CreateExternalChildControls()
        {
            // Create the control tree from a user control if it is specified
            if (!string.IsNullOrEmpty(ExternalControl))
            {
                string vDirPrefix = "";

                // For extensions take extension owner VDir, otherwise use current context VDir (Editors/... )
                if (_ownerControl is IExtendedTridionControl)
                {
                    ExtensionInfo info = ((IExtendedTridionControl)_ownerControl).GetExtensionInfo();
                    if (info != null)
                    {
                       vDirPrefix = Utils.CombineUrls("~", Utils.getVDirPrefixFromOwner(info.owner));
                    }
                }
                if (string.IsNullOrEmpty(vDirPrefix))
                {
                    string editor = getEditornameFromContainer(_ownerControl);
                    vDirPrefix = Utils.CombineUrls("~/Editors", ConfigurationManager.GetEditorTextValue(editor, "cfg:vdir"));
                }

                // Replaces every "~", not only a leading one. With prefix P, "~/Views/x.ascx"
                // becomes P + "/Views/x.ascx".
                string externalControlPath = ExternalControl.Replace("~", vDirPrefix);
                //------------------------------------------------------------------------------                
                // need to track changes to external pages
                Control ctl = _ownerControl.Page.LoadControl(externalControlPath);
                // Makes the response depend on the .ascx file on disk, so a cached response is
                // invalidated when that file changes.
                HttpContext.Current.Response.AddFileDependency(Utils.MapPath(externalControlPath));
                //------------------------------------------------------------------------------
                // control needs to know it's id attribute to allow 
                // .Net to give it a unique name
                if (_ownerControl is IExternalUserControl)
                {
                    ctl.ID = _ownerControl.ID;
                }

                // Transfer the controls and just use the user control itself as a container
                _ownerControl.Controls.Add(ctl);
            }
        }

        /// <summary>
        /// Returns null when the owner is not an IExternalUserControl or has no children. The
        /// search runs inside the first child only.
        /// </summary>
        public Control FindExternalControl(string id)
        {
            Control ctl = null;
            if (_ownerControl is IExternalUserControl)
            {
                if( _ownerControl.Controls.Count > 0 )
                    ctl = _ownerControl.Controls[0].FindControl(id);
            }
            return ctl;
        }

        /// <summary>
        /// With an external control loaded, callers get the user control's children; otherwise they
        /// get the owner's own children.
        /// </summary>
        public ControlCollection GetControlCollection()
        {
            ControlCollection ctls = null;
            if (!string.IsNullOrEmpty(ExternalControl) && _ownerControl.Controls.Count > 0)
            {
                ctls = _ownerControl.Controls[0].Controls;
            }
            else
            {
                ctls = _ownerControl.Controls;
            }
            return ctls;
        }


        /// <summary>
        /// Starts at the control itself and walks up; the first non-empty SourceEditor wins. It
        /// then falls back to the page's Editor, and returns "" when neither gives a name.
        /// </summary>
        public static string getEditornameFromContainer(Control control)
        {
            // Get editor name from the IExternalUserControl parent of a control
            Control ctl = control;
            string editorName = "";
            while (ctl != null)
            {
                if( ctl is IExternalUserControl)
                {
                    editorName = ((IExternalUserControl)ctl).SourceEditor;
                    if( !string.IsNullOrEmpty(editorName))
                        break;
                }
                ctl = ctl.Parent;
            }
            // SourceEditor must be specified as provider of InfoBar panels and optionsPanelViews (else they will be ignored) 
            // However for views defined in the main UI (eg Editors/ComponentEditor/Views/structure.aspx), there will be no explicitly named editor provider
            // so just get its provider directly from its vdir.
            if (string.IsNullOrEmpty(editorName))
            {
                TridionPage page = control.Page as TridionPage;
                if (page != null) editorName = page.Editor;   // Get name from the editor (VDir) definition on the page
            }
            return editorName;
        }
    }
}

using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Tridion.Web.UI.Core;

namespace Tridion.Web.UI.Controls
{
    /// <summary>
    /// ExternalUserControl control
    /// </summary>
    [Description("Tridion CME Wrapper Control")]
    public class ExternalUserControl : TridionControl, Tridion.Web.UI.Core.Extensibility.Interfaces.IExternalUserControl
    {
        private ExternalUserControlProcessor _processor;

        public ExternalUserControl()
        {
            // The processor is created in the constructor because ExternalControl and SourceEditor
            // forward to it and can be set during parsing.
            _processor = new ExternalUserControlProcessor(this);
        }

        protected override void CreateChildControls()
        {
            // When an external control is set, it replaces the base child creation. In design mode
            // nothing is created at all.
            if (!string.IsNullOrEmpty(ExternalControl))
            {
                if (DesignMode == false)
                {
                    CreateExternalChildControls();
                }
            }
            else
            {
                base.CreateChildControls();
            }
        }

        /// <summary>
        /// This hides Control.FindControl rather than overriding it, so only calls made through an
        /// ExternalUserControl reference get the external lookup.
        /// </summary>
        public Control FindControl(string id)
		{
			if(!string.IsNullOrEmpty(ExternalControl))
			{
				return FindExternalControl(id);
			}
			return base.FindControl(id);
		}

		/// <summary>
		/// Gets or sets the location of the external control.
		/// </summary>
		/// <value>
		/// The external control.
		/// </value>
		[Description("Placeholder for external controls defining the content of this page (.ascx file location)")]
		[DefaultValue("")]
		[PersistenceMode(PersistenceMode.Attribute)]
		public string ExternalControl
		{
			get
			{
				return _processor.ExternalControl; 
			}
			set
			{
				_processor.ExternalControl = value;
			}
		}

		/// <summary>
		/// Gets or sets the source editor. Needed for extending controls in the CME
		/// -> load external control from a different editor
		/// </summary>
		/// <value>
		/// The source editor.
		/// </value>
		[Description("(optional) Editor name that provides the control")]
		[DefaultValue("")]
		[PersistenceMode(PersistenceMode.Attribute)]
		public string SourceEditor
		{
			get
			{
				return _processor.SourceEditor; 
			}
			set
			{
				_processor.SourceEditor = value; 
			}
		}

        /// <summary>
        /// Dynamically loads its external content based on the ExternalControl property value. 
        /// </summary>
        /// <remarks>
		/// It is possible to override this method completely in the deriving control to provide different behavior.
        /// </remarks>
        public virtual void CreateExternalChildControls()
        {
			_processor.CreateExternalChildControls();
        }

		/// <summary>
		/// Finds the external control with the specified id.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		/// <remarks>
		/// It is possible to override this method and to alter its behavior.
		/// </remarks>
		public virtual Control FindExternalControl(string id)
		{
			return _processor.FindExternalControl(id);
        }

        public System.Web.UI.ControlCollection GetControlCollection()
        {
            return _processor.GetControlCollection();
        }
    }
}

using System.Web.UI;

namespace Tridion.Web.UI.Core.Extensibility.Interfaces
{
    /// <summary>
    /// The IExternalUserControl interface.
    /// </summary>
    public interface IExternalUserControl
    {
        /// <summary>
        /// Gets or sets the name of the control.
        /// </summary>
        /// <value>
        /// The name of the control.
        /// </value>
        string ExternalControl
        {
            // Both accessors are required, so implementers must let the control name be assigned
            // after construction, not only read.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the source editor.
        /// </summary>
        /// <value>The source editor.</value>
        string SourceEditor
        {
            // Also settable, so SourceEditor can be changed after construction; implementations
            // must not treat it as fixed once created.
            get;
            set;
        }

        /// <summary>
        /// Creates the child controls. This method should call the page to pass in the base user control type.
        /// </summary>
        void CreateExternalChildControls();

        /// <summary>
        /// Finds the user control.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>The parent.</returns>
        Control FindExternalControl(string id);

        /// <summary>
        /// Gets the control collection.
        /// </summary>
        /// <returns>The control collection of the corresponding control.</returns>
        ControlCollection GetControlCollection();
    }
}

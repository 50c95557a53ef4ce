using System.Collections.Generic;
using System.Web.UI;
using Tridion.Web.UI.Controls;
using Tridion.Web.UI.Util;
using Tridion.Web.UI.Core.Extensibility.Interfaces;

namespace Tridion.Web.UI.Core.Extensibility
{
    /// <summary>
    /// Provides the context in which extensions are created.
    /// </summary>
    public class ExtensionContext
    {
        Control _owner;
        /// <summary>
        /// The constructor replaces this initializer, so UserData is whatever the caller passed,
        /// including null.
        /// </summary>
        Dictionary<string, object> _userData = new Dictionary<string, object>();
        private string _editorName;

        /// <summary>
        /// Instantiates a new context with <paramref name="owner"/> and <paramref name="userData"/> 
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="userData"></param>
        public ExtensionContext(TridionControl owner, Dictionary<string, object> userData)
        {
            _owner = owner;
            // The caller's dictionary is kept by reference.
            _userData = userData;
            // Reads the editor name from the current HTTP context; the other constructor takes it
            // explicitly.
            _editorName = Utils.GetEditorNameFromHttpContext();
        }

        /// <summary>
        /// Instantiates a new context with <paramref name="owner"/> and <paramref name="userData"/> 
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="userData"></param>
        /// <param name="editorName">The name of the editor for current request</param>
        public ExtensionContext(TridionControl owner, Dictionary<string, object> userData, string editorName)
        {
            _owner = owner;
            _userData = userData;
            _editorName = editorName;
        }

        /// <summary>
        /// The owner control.
        /// </summary>
        public Control OwnerControl
        {
            get { return _owner; }
        }

        /// <summary>
        /// The static data.
        /// </summary>
        public Dictionary<string, object> UserData
        {
            get { return _userData; }
        }

        /// <summary>
        /// Gets the name of the current editor.
        /// </summary>
        public string EditorName
        {
            get{
                return _editorName;
            }
        }
    }
}

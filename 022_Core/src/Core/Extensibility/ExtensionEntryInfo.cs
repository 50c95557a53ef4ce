using System.Collections.Generic;
using System.Xml;
using Tridion.Web.UI.Controls;
using Tridion.Web.UI.Core.Extensibility.Interfaces;
using Tridion.Web.UI.Core.Logging;

namespace Tridion.Web.UI.Core.Extensibility
{
    /// <summary>
    /// A data structure which stores information about an extender control definition
    /// from the Web.Config which is ready to instantiate a new extender control from 
    /// the definition.
    /// </summary>
    public class ExtensionEntryInfo
    {
        /// <summary>
        /// Fields start as empty strings, but Setup overwrites every placement ID with the argument
        /// as given, so a null argument leaves the property null.
        /// </summary>
        private string _insertBeforeID = "";
        private string _insertBeforeGroupID = "";
        private string _groupID = "";
        private string _pageID = "";
        private string _name = "";
        private string _owner = "";

        private string _orderPriority = "";
        /// <summary>
        /// Only the control constructors set this. List extenders leave it and _controlDefinition
        /// null, which makes ExtensionControl return null.
        /// </summary>
        private IExtendableTridionControl _controlFactory;
        private XmlNode _controlDefinition;
        private XmlNodeList _listDefinition;
        private List<string> _groupDependencies;

        /// <summary>
        /// For internal use
        /// </summary>
        internal bool includedByLogic;

        /// <summary>
        /// Constructor for defining a list extender
        /// </summary>
        public ExtensionEntryInfo(string name, XmlNodeList columns, string insertBeforeControlID, string insertBeforeGroupID, string insertInGroupID, string insertInPageID, List<string> groupDependencies, string owner)
        {
            // The column list is stored by reference, not copied.
            _listDefinition = columns;
            Setup(name, insertBeforeControlID, insertBeforeGroupID, insertInGroupID, insertInPageID, groupDependencies, owner);
        }

        /// <summary>
        /// Constructor for defining a control extender
        /// </summary>
        public ExtensionEntryInfo(string name, IExtendableTridionControl extensionControlFactory, XmlNode controlDefinition, string insertBeforeControlID, string insertBeforeGroupID, string insertInGroupID, string insertInPageID, List<string> groupDependencies, string owner)
        {
            _controlFactory = extensionControlFactory;
            // A deep copy is kept so later changes to the configuration node do not reach this
            // entry. A null definition throws here.
            _controlDefinition = controlDefinition.CloneNode(true);
            Setup(name, insertBeforeControlID, insertBeforeGroupID, insertInGroupID, insertInPageID, groupDependencies, owner);
        }

        /// <summary>
        /// (DEPRECATED) Constructor for defining a control extender - was used by ContextMenuGroupControl
        /// </summary>
        public ExtensionEntryInfo(string name, IExtendableTridionControl extensionControlFactory, XmlNode controlDefinition, string insertBeforeControlID, string insertBeforeGroupID, string insertInGroupID, string insertInPageID, string orderPriority, List<string> groupDependencies, string owner, string container)
        {
            _controlFactory = extensionControlFactory;
            _controlDefinition = controlDefinition.CloneNode(true);

            // Only this constructor sets the order priority; the other constructors leave it
            // empty.
            this._orderPriority = orderPriority;

            Setup(name, insertBeforeControlID, insertBeforeGroupID, insertInGroupID, insertInPageID, groupDependencies, owner);
        }

        /// <summary>
        /// Shared by all constructors. Every placement value is stored unchanged.
        /// </summary>
        private void Setup(string name, string insertBeforeControlID, string insertBeforeGroupID, string insertInGroupID, string insertInPageID, List<string> groupDependencies, string owner)
        {
            this._name = name;

            this._insertBeforeID = insertBeforeControlID;
            this._insertBeforeGroupID = insertBeforeGroupID;

            this._groupID = insertInGroupID;
            this._pageID = insertInPageID;

            this._owner = owner;

            // A null dependency list becomes an empty one, so GroupDependencies is never null.
            if (groupDependencies == null)
            {
                this._groupDependencies = new List<string>();
            }
            else
            {
                // The caller's list is kept by reference, so later changes to it show through
                // GroupDependencies.
                this._groupDependencies = groupDependencies;
            }
        }

        /// <summary>
        /// Gets a new instance of the defined extender control.
        /// </summary>
        public TridionControl ExtensionControl
        {
            get
            {
                TridionControl extensionControl = null;
                // Returns null for list extenders, which have no factory or definition.
                if (_controlFactory != null && _controlDefinition != null)
                {
                    // The stored definition is cloned again on every call, so each created control
                    // gets its own node and cannot alter the template.
                    extensionControl = _controlFactory.CreateInstanceFromDefinition(_controlDefinition.CloneNode(true)) as TridionControl;

                    // Each call builds fresh extension info naming only this entry. The created
                    // control must implement IExtendedTridionControl or the cast below throws.
                    ExtensionInfo extensionInfo = new ExtensionInfo();
                    extensionInfo.owner = _owner;
                    extensionInfo.ControlsToAdd.Add(this);
                    ((IExtendedTridionControl)extensionControl).SetExtensionInfo(extensionInfo);
                }
                return extensionControl;
            }
        }

        /// <summary>
        /// Gets the XmlNodeList of columns if this is an extender for the list command.
        /// </summary>
        public XmlNodeList ExtensionColumns
        {
            get { return _listDefinition; }
        }

        /// <summary>
        /// Gets the id of a control this extender should be inserted before.
        /// </summary>
        public string InsertBeforeControlID
        {
            get { return _insertBeforeID; }
        }

        /// <summary>
        /// Gets the id of a group this extender should be inserted before. Only relevant for the editor extensions.
        /// </summary>
        public string InsertBeforeGroupID
        {
            get { return _insertBeforeGroupID; }
        }

        /// <summary>
        /// Gets the id of the control in which this extender should be added.
        /// </summary>
        public string InsertInGroupID
        {
            get { return _groupID; }
        }

        /// <summary>
        /// Gets the id of the page in which this extender should be added.
        /// </summary>
        public string InsertInPageID
        {
            get { return _pageID; }
        }

        /// <summary>
        /// (Deprecated) Gets the order priority - was used by ContextMenu.
        /// </summary>
        public string OrderPriority
        {
            get { return _orderPriority; }
        }

        /// <summary>
        /// Gets the list of group dependencies - these will be loaded before this extender.
        /// </summary>
        public List<string> GroupDependencies
        {
            get
            {
                return _groupDependencies;
            }
        }


        /// <summary>
        /// Gets the name of the extension (specified in the Web.Config)
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }
    }
}

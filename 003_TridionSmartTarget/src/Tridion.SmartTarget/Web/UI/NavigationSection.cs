using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using System.Web.UI.WebControls;
using Tridion.SmartTarget.Query;

namespace Tridion.SmartTarget.Web.UI
{
    /// <summary>
    /// Lists a navigation section and its children.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "NavigationSection is an alternative name for this control, Section would be redundant.")]
    [SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface")]
    public class NavigationSection : Repeater
    {
        /// <summary>
        /// The title of the navigation section.
        /// </summary>
        public string Title {get;set;}

        /// <summary>
        /// The custom fields of the section.
        /// </summary>
        public List<CustomField> CustomFields { get; private set; }

        /// <summary>
        /// Retrieves a custom field value with the specified name.
        /// </summary>
        /// <param name="name">Name of the field (context sensitive as Customfields can redefine previous inherited ones)</param>
        /// <returns>Data Value</returns>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "This could be used by the Page.Master without Resharper knowing this.")]
        public string GetCustomFieldValue(string name)
        {
            return GetCustomFieldValue(name, null);
        }

        /// <summary>
        /// Retrieves a custom field value with the specified name and requested default value.
        /// </summary>
        /// <param name="name">Name of the field (context sensitive as Customfields can redefine previous inherited ones)</param>
        /// <param name="defaultValue">Value to initialize output with is empty value found</param>
        /// <returns>Data Value</returns>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "This could be used by the Page.Master without Resharper knowing this.")]
        public string GetCustomFieldValue(string name, string defaultValue)
        {
            // Call only after OnDataBinding has set CustomFields. The first field with the name
            // wins even if its value is empty; later fields of that name are never consulted.
            foreach (var customField in CustomFields)
            {
                if (customField.Name != name)
                {
                    continue;
                }
                // A null or empty value on the first match yields defaultValue, not a later
                // field's value.
                return !string.IsNullOrEmpty(customField.Value) ? customField.Value : defaultValue;
            }
            return defaultValue;
        }

        protected override void OnInit(System.EventArgs e)
        {
            DataBinding += OnDataBinding;
            base.OnInit(e);
        }

        /// <summary>
        /// Sets the value into Databinder
        /// </summary>
        private void OnDataBinding(object sender, System.EventArgs e)
        {
            // Only a Repeater item bound to a Section updates the control; otherwise title, fields
            // and links stay as they were.
            var parent = Parent as RepeaterItem;
            if (parent == null)
            {
                return;
            }

            var data = parent.DataItem as Section;
            if (data == null)
            {
                return;
            }

            Title = data.Title;
            // Shares the section's list itself, not a copy.
            CustomFields = data.CustomFields;
            // The Repeater builds its items after raising DataBinding, so setting DataSource here
            // is enough to bind the links.
            DataSource = data.Links;
        }
    }
}

using System;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using Tridion.Web.UI.Core.Controls;
using Tridion.Web.UI.Core.Resources;

namespace Tridion.Web.UI.Controls
{
    /// <summary>
    /// <para>Display a date and time selection field.</para>
    /// <para>This control is a composite control that utilizes <see cref="Popup"/> and <see cref="Button"/> controls.</para>
    /// <para>On the client side it uses the DatePicker component.</para>
    /// <para>Server-side the control consists of a field that displays a date and a button that opens the date picker and clear the current value</para>
    /// </summary>
    /// <example>
    /// <para>Below are two versions of this control usage, the first one is as close as possible to the control that was used in older CME versions</para>
    /// <para>The second version is the new updated version of the control.</para>
    /// <code>
    /// &lt;tridion:date ID=&quot;LaunchOn&quot; runat=&quot;server&quot; addclearbutton=&quot;false&quot; /&gt;
    /// &lt;tridion:date ID=&quot;LaunchOn&quot; runat=&quot;server&quot; /&gt;
    /// </code>    
    /// </example> 
    [ControlResources("GARLETOR.Web.UI.Core.Controls.Date")]
    [ControlResourcesDependency(typeof(Popup))]
    [Description("Tridion CME Date")]
    public class Date : TridionControl
    {
        //------ Constants -------  

        private const string baseName = "date";
        /// <summary>
        /// Suffixes appended to the control ID for the inner elements, e.g. ID "LaunchOn" gives
        /// "LaunchOn_date" and "LaunchOn_clearbutton".
        /// </summary>
        private const string btnClearId = "_clearbutton";
        private const string btnSelectId = "_selectbutton";
        private const string inputDateTimeId = "_datetime";
        private const string inputDateId = "_date";
        private const string inputTimeId = "_time";
        private const string optionsId = "_options";
        
        //------ Private Data Members -------  

        /// <summary>
        /// Clear Button - if set to false then a clear button will NOT be visible
        /// </summary>
        private bool _addClearButton = true;
        private bool _isSeparateFields = false;

        //------ Public Properties -------  

        protected override string BaseClass
        {
            get { return baseName; }
        }

        /// <summary>
        /// Clear Button - if set to false then a clear button will NOT be visible
        /// </summary>
        public bool AddClearButton
        {
            get { return _addClearButton; }
            set { _addClearButton = value; }
        }

        /// <summary>
        /// If true, then date and time fields are rendered, otherwise one, joint field is visible
        /// </summary>
        public bool IsSeparateFields
        {
            get { return _isSeparateFields; }
            set { this._isSeparateFields = value; }
        }

        /// <summary>
        /// Set StartDate and EndDate to limit the range of dates to select
        /// It is up to the client to decide if the start and end dates should not be limited. In that case they should just not be set.
        /// </summary>
        public DateTime? StartDate
        {
            get;
            set;
        }

        /// <summary>
        /// Set StartDate and EndDate to limit the range of dates to select.
        /// It is up to the client to decide if the start and end dates should not be limited. In that case they should just not be set.
        /// </summary>
        public DateTime? EndDate
        {
            get;
            set;
        }

        /// <summary>
        /// Forces the class to "stack vertical" on every render, overwriting any Class set in
        /// markup.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            Class = "stack vertical";
            base.Render(writer);
        }

        /// <summary>
        /// Each flag is written only when true, as "true"; a missing attribute stands for false.
        /// </summary>
        protected override void RenderAttributes(HtmlTextWriter writer)
        {
            base.RenderAttributes(writer); 
           
            if(_isSeparateFields)
            {
                writer.WriteAttribute("c:isSeparateFields", _isSeparateFields.ToString().ToLower());
            }

            if (_addClearButton)
            {
                writer.WriteAttribute("c:addClearButton", _addClearButton.ToString().ToLower());
            }
        }

        /// <summary>
        /// Renders either two fields or one joint field. All of them are readonly, so the value can
        /// only change through the buttons rather than by typing.
        /// </summary>
        protected override void RenderChildren(HtmlTextWriter writer)
        {
            /*This is what will be display on the Date Field*/
            if (_isSeparateFields)
            {
                writer.WriteBeginTag("input");
                writer.WriteAttribute("id", ID + inputDateId);
                writer.WriteAttribute("class", "stack-calc");
                writer.WriteAttribute("type", "text");
                writer.WriteAttribute("readonly", "readonly");
                writer.Write(" />");
                writer.WriteLine();

                writer.WriteBeginTag("input");
                writer.WriteAttribute("id", ID + inputTimeId);
                writer.WriteAttribute("class", "stack-calc");
                writer.WriteAttribute("type", "text");
                writer.WriteAttribute("readonly", "readonly");
                writer.Write(" />");
                writer.WriteLine();
            }
            else
            {
                writer.WriteBeginTag("input");
                writer.WriteAttribute("id", ID + inputDateTimeId);
                writer.WriteAttribute("class", "stack-calc");
                writer.WriteAttribute("type", "text");
                writer.WriteAttribute("readonly", "readonly");
                writer.Write(" />");
                writer.WriteLine();
            }

            /*Render hidden fields for start and end date. Must be done before rendering the button*/
            if (ValidDateTimeLimiters())
            {
                writer.WriteBeginTag("input");
                writer.WriteAttribute("id", ID + optionsId);
                writer.WriteAttribute("type", "hidden");
                writer.WriteAttribute("c:startDate", ConvertDateToString(this.StartDate));
                writer.WriteAttribute("c:endDate", ConvertDateToString(this.EndDate));
                writer.Write(" />");
                writer.WriteLine();
            }

            // The clear button starts disabled; only the select button is usable on first render.
            new Button { Class= "stack-elem select", ID = ID+btnSelectId, Label = Tridion_Web_Core_Strings.SelectDate }.RenderControl(writer);
            writer.WriteLine();

            if (_addClearButton)
            {
                new Button { Class="stack-elem clear", ID = ID+btnClearId, Disabled = "disabled", Tooltip = Tridion_Web_Core_Strings.Clear }.RenderControl(writer);
                writer.WriteLine();
            }
        }

        /// <summary>
        /// Checks for valid combi of startDate and endDate
        /// At least one of them needs a value, and startDate cannot be after endDate
        /// Return true if the combination of startDate - endDate is valid
        /// </summary>
        private bool ValidDateTimeLimiters() 
        {
            // Both limits null gives false. Equal limits are valid, as a single-moment range. A
            // start of 10:00 with an end of 09:00 on the same day gives false, and then both
            // limits are dropped.
            if ((this.StartDate != null && this.EndDate == null) //Only a start date
                || (this.StartDate == null && this.EndDate != null) //Only an end date
                || (this.StartDate != null && this.EndDate != null && this.StartDate <= this.EndDate)) //startDate cannot be after endDate
            {
                return true;
            }
            return false;
        }
         
        /// <summary>
        /// Null yields an empty string. HH is the 24-hour clock, so 3:05:09 PM formats its time
        /// part as "15:05:09".
        /// </summary>
        private string ConvertDateToString (DateTime? date) 
        {
            if (!date.HasValue)
            {
                return String.Empty;
            }

            //Always use invariant for setting to a client.  We don't want users to get errors from various cultures.            
            return date.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}

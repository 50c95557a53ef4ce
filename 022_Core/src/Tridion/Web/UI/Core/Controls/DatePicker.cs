using System;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using Tridion.Web.UI.Core.Controls;
using Tridion.Web.UI.Core.Resources;

namespace Tridion.Web.UI.Controls
{
    //-------------------------------------------------------------
    // Server Control - DatePicker
    //-------------------------------------------------------------
    /// <summary>
    /// <para>CME Date Picker becomes visible when it has focus and is purely a client side control.</para>
    /// <para>DatePicker has three sets of controls used to set date, year and time.</para>
    /// <para>DatePicker depends on Button control, which is loaded automatically.</para>
    /// <para>The date input fields in the DatePicker can also be shared with the <see cref="Client.Property">Property control</see>.</para>
    /// <para>Render the DatePicker control inside the PopupOpenerField control that maintains the Popup with this control</para>
    /// <para>Use DatePicker control with <see cref="TridionPage"/> and <see cref="TridionUserControl"/></para>
    /// <para>DatePicker is visible only on client-side</para>
    /// </summary>
    /// <example>
    /// <para>Include the estimated week day name of a date: "Day of week, Month Day, Year" 
    /// Eg: Monday, December 01, 2003</para>
    /// <para>This is just one of many formats, you can also use other formats like "D, M/Y" 
    /// Eg: Monday, 01/12/2003</para>
    /// <para>Make sure you know what you want the week day be for before you include it in your 
    /// format, at best include it purely for viewing purposes. StreamDate uses 'System.DateTime' 
    /// (DotNet) while javascript uses 'Date' (JScript).</para>
    /// <code>
    /// &lt;tridion:PopupOpenerField runat=&quot;server&quot; id=&quot;testDateTime&quot;&gt;
    ///  &lt;div&gt;
    ///    &lt;tridion:datepicker runat=&quot;server&quot; id=&quot;testDateTimePicker&quot; /&gt;
    ///  &lt;/div&gt;
    /// &lt;/tridion:PopupOpenerField&gt;
    /// </code>
    /// </example>
    [ControlResources("GARLETOR.Web.UI.Core.Controls.DatePicker")]
    [ControlResourcesDependency(typeof(Button))]
    [Description("Tridion CME Date Picker")]
    public class DatePicker : TridionControl
    {
        private const string baseName = "datepicker";
        /// <summary>
        /// Set at the start of RenderChildren; the helper methods below read it and must run only
        /// after that.
        /// </summary>
        private CultureInfo culture;

        protected override string BaseClass
        {
            get { return baseName; }
        }

        //-------------------------------------------------------------
        // Protected Functions
        //-------------------------------------------------------------

        /// <summary>
        /// Renders the date fields, the calendar and the time fields
        /// </summary>
        protected override void RenderChildren(HtmlTextWriter writer)
        {
            // Month and day names follow the culture of the thread doing the rendering.
            culture = CultureInfo.CurrentCulture;

            //Add a div for the input fields Day, Month and Year
            writer.WriteBeginTag("div");
            writer.WriteAttribute("id", "InputFieldsDate");
            writer.Write('>');            
            // Day, month, year order is fixed and does not follow the culture's date pattern.
            RenderInputField(writer, "text", "InputDay", 2);
            RenderSelectField(writer);
            RenderInputField(writer, "text", "InputYear", 4);
            writer.WriteLine();
            writer.WriteEndTag("div");
            writer.WriteLine();

            writer.WriteBeginTag("div");
            writer.WriteAttribute("id", "Calendar");
            writer.Write('>');
            RenderCalendar(writer);
            writer.WriteLine();
            writer.WriteEndTag("div");
            writer.WriteLine();
            // These buttons are rendered directly and never added to the control tree.
            new Button { ID = "TodayButton", Label = Tridion_Web_Core_Strings.Today }.RenderControl(writer);

            //Add a div for the input fields Hour, Minute and Second
            writer.WriteBeginTag("div");
            writer.WriteAttribute("id", "InputFieldsTime");
            writer.Write('>');
            writer.Write(String.Format("{0}:", Tridion_Web_Core_Strings.Time));
            RenderInputField(writer, "text", "InputHours", 2);
            writer.Write(":");
            RenderInputField(writer, "text", "InputMinutes", 2);
            writer.Write(":");
            RenderInputField(writer, "text", "InputSeconds", 2);
            writer.WriteLine();
            writer.WriteEndTag("div");
            writer.WriteLine();

            new Button { ID = "NowButton", Label = Tridion_Web_Core_Strings.Now }.RenderControl(writer);
        }

        /// <summary>
        /// Render input  field without wrappers and value for given type
        /// Eg: <input type="text" id="InputMinutes" maxlength="2"/>"
        /// </summary>        
        private void RenderInputField(HtmlTextWriter writer, string type, string id, int maxLength)
        {
            // Writes no value attribute. maxLength caps typed characters at 2 for day and time
            // parts and 4 for the year.
            writer.WriteLine();
            writer.Indent++; 
            writer.WriteBeginTag("input");            
            writer.WriteAttribute("id", id);
            writer.WriteAttribute("type", type);
            writer.WriteAttribute("maxLength", maxLength.ToString());
            writer.Write(" />");
            writer.Indent--;           
        }

        /// <summary>
        /// Render the month select field with an option for each month
        /// </summary>
        private void RenderSelectField(HtmlTextWriter writer)
        {            
            writer.WriteLine();
            writer.Indent++;
            writer.WriteBeginTag ("select");
            writer.WriteAttribute("id", "InputMonth");
            writer.Write('>');
            // Option values are zero-based, so "0" is the first month. MonthNames has 13 entries;
            // the thirteenth is never rendered, so a thirteenth month in such calendars has no
            // option.
            RenderOption(writer, "0", culture.DateTimeFormat.MonthNames[0]);
            RenderOption(writer, "1", culture.DateTimeFormat.MonthNames[1]);
            RenderOption(writer, "2", culture.DateTimeFormat.MonthNames[2]);
            RenderOption(writer, "3", culture.DateTimeFormat.MonthNames[3]);
            RenderOption(writer, "4", culture.DateTimeFormat.MonthNames[4]);
            RenderOption(writer, "5", culture.DateTimeFormat.MonthNames[5]);
            RenderOption(writer, "6", culture.DateTimeFormat.MonthNames[6]);
            RenderOption(writer, "7", culture.DateTimeFormat.MonthNames[7]);
            RenderOption(writer, "8", culture.DateTimeFormat.MonthNames[8]);
            RenderOption(writer, "9", culture.DateTimeFormat.MonthNames[9]);
            RenderOption(writer, "10", culture.DateTimeFormat.MonthNames[10]);
            RenderOption(writer, "11", culture.DateTimeFormat.MonthNames[11]);
            writer.WriteLine();
            writer.WriteEndTag("select");
            writer.Indent--;
        }

        /// <summary>
        /// Render an option of a select field with the given value and label
        /// </summary>
        private void RenderOption(HtmlTextWriter writer, string value, string label)
        {
            writer.WriteLine();
            writer.Indent++;
            writer.WriteBeginTag ("option");
            writer.WriteAttribute("value", value);
            writer.Write('>');
            writer.Write(label);
            writer.WriteEndTag("option");
            writer.Indent--;
        }
       
        /// <summary>
        /// ShortestDayNames always starts at Sunday, so the header starts with Sunday regardless of
        /// the culture's FirstDayOfWeek.
        /// </summary>
        private void RenderCalendar(HtmlTextWriter writer)
        {                        
            //Render days
            RenderTitleDiv(writer, culture.DateTimeFormat.ShortestDayNames[0]);
            RenderTitleDiv(writer, culture.DateTimeFormat.ShortestDayNames[1]);
            RenderTitleDiv(writer, culture.DateTimeFormat.ShortestDayNames[2]);
            RenderTitleDiv(writer, culture.DateTimeFormat.ShortestDayNames[3]);
            RenderTitleDiv(writer, culture.DateTimeFormat.ShortestDayNames[4]);
            RenderTitleDiv(writer, culture.DateTimeFormat.ShortestDayNames[5]);
            RenderTitleDiv(writer, culture.DateTimeFormat.ShortestDayNames[6]);

            //Render calendar items
            for (int i = 0; i < 37; i++)
            {
                writer.WriteBeginTag("div");
                writer.WriteAttribute("class", "item");
                writer.Write('>');
                writer.WriteEndTag("div");
                writer.WriteLine();
            }
        }

        /// <summary>
        /// Text is written as given, without HTML encoding.
        /// </summary>
        private void RenderTitleDiv (HtmlTextWriter writer, string text) 
        {            
            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "title");
            writer.Write('>');
            writer.Write (text);                
            writer.WriteEndTag("div");
            writer.WriteLine();
        }
    }
}

/*
 * Stores seven user-scoped chart options. Each is read and written through
 * ApplicationSettingsBase's string indexer under its own name and unboxed to the property's type.
 * When no user value exists, the attribute's string default is converted to that type. Code that
 * goes through Default shares one synchronized instance, so a value set there is seen at once by
 * every such reader. A change outlives the process only after Save, and Reload drops unsaved
 * changes, which the chart test uses to undo its edits.
 */
namespace ImplantController.Properties
{
    /// <summary>
    /// The user's chart look, read by ChartEditor; each value has a default that gives a readable
    /// chart.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that reads and writes from several threads are
        /// serialized.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool hide_lines
        {
            // The key must match the property name exactly, because the indexer throws
            // SettingsPropertyNotFoundException for a name that has no setting.
            get { return ((bool)(this["hide_lines"])); }
            set { this["hide_lines"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("9")]
        public float chart_font_size2
        {
            // The cast unboxes, so the stored value must be exactly a float.
            get { return ((float)(this["chart_font_size2"])); }
            set { this["chart_font_size2"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Blue")]
        public global::System.Drawing.Color current_color
        {
            get { return ((global::System.Drawing.Color)(this["current_color"])); }
            set { this["current_color"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Red")]
        public global::System.Drawing.Color voltage_color
        {
            get { return ((global::System.Drawing.Color)(this["voltage_color"])); }
            set { this["voltage_color"] = value; }
        }

        /// <summary>
        /// A decimal, so a fractional thickness can be stored; the chart test sets 3 and gets
        /// series BorderWidth 3.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public decimal chart_line_thickness
        {
            get { return ((decimal)(this["chart_line_thickness"])); }
            set { this["chart_line_thickness"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int num_cols
        {
            get { return ((int)(this["num_cols"])); }
            set { this["num_cols"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool allow_scrollbar
        {
            get { return ((bool)(this["allow_scrollbar"])); }
            set { this["allow_scrollbar"] = value; }
        }
    }
}

// Stand-in for AjaxControlToolkit's extenders that work on a text box: CalendarExtender,
// TextBoxWatermarkExtender and FilteredTextBoxExtender, on a common base that finds the target
// control (TargetControlID) and keeps the properties in view state, as the pages set them once.
using System;
using System.Globalization;
using System.Web.UI;

namespace AjaxControlToolkit
{
    public abstract class ExtenderControlBase : Control, IAttributeAccessor
    {
        public string TargetControlID { get => (string)ViewState["TargetControlID"] ?? ""; set => ViewState["TargetControlID"] = value; }
        public bool Enabled { get => ViewState["Enabled"] as bool? ?? true; set => ViewState["Enabled"] = value; }

        // The toolkit's markup attributes for its animations and looks have no work to do here.
        string IAttributeAccessor.GetAttribute(string key) => null;
        void IAttributeAccessor.SetAttribute(string key, string value) { }

        // A control by ID, looked for from this extender's naming container outwards.
        protected Control Find(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            for (Control c = NamingContainer; c != null; c = c.NamingContainer)
            {
                Control found = c.FindControl(id);
                if (found != null) return found;
            }
            return null;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Enabled) Extend(Find(TargetControlID));
        }

        // Sets the target (null: not found) up for this render.
        protected abstract void Extend(Control target);

        protected override void Render(HtmlTextWriter writer) { }
    }

    // The text box takes a date typed in Format; SelectedDate is that date.
    public class CalendarExtender : ExtenderControlBase
    {
        public string Format { get => (string)ViewState["Format"] ?? "d"; set => ViewState["Format"] = value; }

        public DateTime? SelectedDate
        {
            get
            {
                string text = (Find(TargetControlID) as ITextControl)?.Text?.Trim();
                if (DateTime.TryParseExact(text, Format, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date)) return date;
                if (DateTime.TryParse(text, out date)) return date;
                return null;
            }
            set
            {
                if (Find(TargetControlID) is ITextControl box) box.Text = value?.ToString(Format) ?? "";
            }
        }

        protected override void Extend(Control target)
        {
            // The format the box takes is shown in it while it is empty.
            var box = target as IAttributeAccessor;
            if (box != null && string.IsNullOrEmpty(box.GetAttribute("placeholder")))
                box.SetAttribute("placeholder", Format.Length > 1 ? Format : CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
        }
    }

    // Shows its text in the empty box.
    public class TextBoxWatermarkExtender : ExtenderControlBase
    {
        public string WatermarkText { get => (string)ViewState["WatermarkText"] ?? ""; set => ViewState["WatermarkText"] = value; }

        protected override void Extend(Control target) => (target as IAttributeAccessor)?.SetAttribute("placeholder", WatermarkText);
    }

    [Flags]
    public enum FilterTypes { Custom = 1, Numbers = 2, UppercaseLetters = 4, LowercaseLetters = 8 }

    public enum FilterModes { ValidChars = 1, InvalidChars = 2 }

    // Keeps out of the box the characters that its filter excludes.
    public class FilteredTextBoxExtender : ExtenderControlBase
    {
        public FilterTypes FilterType { get => ViewState["FilterType"] as FilterTypes? ?? FilterTypes.Custom; set => ViewState["FilterType"] = value; }
        public FilterModes FilterMode { get => ViewState["FilterMode"] as FilterModes? ?? FilterModes.ValidChars; set => ViewState["FilterMode"] = value; }
        public string ValidChars { get => (string)ViewState["ValidChars"] ?? ""; set => ViewState["ValidChars"] = value; }
        public string InvalidChars { get => (string)ViewState["InvalidChars"] ?? ""; set => ViewState["InvalidChars"] = value; }

        protected override void Extend(Control target)
        {
            if (target == null) return;
            bool valid = FilterMode == FilterModes.ValidChars;
            string chars = InvalidChars;
            if (valid)
            {
                FilterTypes type = FilterType;
                chars = ((type & FilterTypes.Numbers) != 0 ? "0123456789" : "")
                    + ((type & FilterTypes.UppercaseLetters) != 0 ? "ABCDEFGHIJKLMNOPQRSTUVWXYZ" : "")
                    + ((type & FilterTypes.LowercaseLetters) != 0 ? "abcdefghijklmnopqrstuvwxyz" : "")
                    + ((type & FilterTypes.Custom) != 0 ? ValidChars : "");
            }
            Scripts.Register(this, "ajaxFilter(" + Scripts.Js(target.ClientID) + "," + Scripts.Js(chars) + "," + (valid ? "true" : "false") + ");");
        }
    }
}

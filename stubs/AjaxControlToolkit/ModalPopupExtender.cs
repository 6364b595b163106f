// Stand-in for AjaxControlToolkit's ModalPopupExtender: its popup panel (PopupControlID) is hidden, and
// shown centred over a background that covers the page when the target control is clicked or when the
// page calls Show(); OkControlID and CancelControlID (and Hide()) hide it again.
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class ModalPopupExtender : ExtenderControlBase
    {
        bool shown;

        public string PopupControlID { get => (string)ViewState["PopupControlID"] ?? ""; set => ViewState["PopupControlID"] = value; }
        public string OkControlID { get => (string)ViewState["OkControlID"] ?? ""; set => ViewState["OkControlID"] = value; }
        public string CancelControlID { get => (string)ViewState["CancelControlID"] ?? ""; set => ViewState["CancelControlID"] = value; }
        public string BackgroundCssClass { get => (string)ViewState["BackgroundCssClass"] ?? ""; set => ViewState["BackgroundCssClass"] = value; }

        // Shows (hides) the popup when this page comes to the browser.
        public void Show() => shown = true;
        public void Hide() => shown = false;

        protected override void Extend(Control target)
        {
            Control popup = Find(PopupControlID);
            if (popup == null) return;
            string ids = "[" + Scripts.Js(Find(OkControlID)?.ClientID ?? "") + "," + Scripts.Js(Find(CancelControlID)?.ClientID ?? "") + "]";
            Scripts.Register(this, "ajaxModal(" + Scripts.Js(popup.ClientID) + "," + Scripts.Js(target?.ClientID ?? "") + "," + ids + ","
                + Scripts.Js(BackgroundCssClass) + "," + (shown ? "true" : "false") + ");");
        }
    }
}

// Stand-in for AjaxControlToolkit's AutoCompleteExtender: as the user types into the text box, asks the
// web method that ServicePath / ServiceMethod name (ASP.NET's JSON convention for script services:
// POST {"prefixText", "count"[, "contextKey"]}, answer {"d": [...]}) and offers the answers in a list
// bound to the box. An answer may be a {"First": text, "Second": value} pair, as the services make them.
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class AutoCompleteExtender : ExtenderControlBase
    {
        public string ServicePath { get => (string)ViewState["ServicePath"] ?? ""; set => ViewState["ServicePath"] = value; }
        public string ServiceMethod { get => (string)ViewState["ServiceMethod"] ?? ""; set => ViewState["ServiceMethod"] = value; }
        public string ContextKey { get => (string)ViewState["ContextKey"]; set { ViewState["ContextKey"] = value; UseContextKey = true; } }
        public bool UseContextKey { get => ViewState["UseContextKey"] as bool? ?? false; set => ViewState["UseContextKey"] = value; }
        public int MinimumPrefixLength { get => ViewState["MinimumPrefixLength"] as int? ?? 3; set => ViewState["MinimumPrefixLength"] = value; }
        public int CompletionSetCount { get => ViewState["CompletionSetCount"] as int? ?? 10; set => ViewState["CompletionSetCount"] = value; }
        public int CompletionInterval { get => ViewState["CompletionInterval"] as int? ?? 1000; set => ViewState["CompletionInterval"] = value; }
        public bool EnableCaching { get => ViewState["EnableCaching"] as bool? ?? true; set => ViewState["EnableCaching"] = value; }
        // Names of page script functions called with (sender, eventArgs) when an answer is picked
        // (eventArgs.get_text(), get_value()), before the method is asked, and after the answers came.
        public string OnClientItemSelected { get => (string)ViewState["OnClientItemSelected"] ?? ""; set => ViewState["OnClientItemSelected"] = value; }
        public string OnClientPopulating { get => (string)ViewState["OnClientPopulating"] ?? ""; set => ViewState["OnClientPopulating"] = value; }
        public string OnClientPopulated { get => (string)ViewState["OnClientPopulated"] ?? ""; set => ViewState["OnClientPopulated"] = value; }

        protected override void Extend(Control target)
        {
            if (target == null) return;
            // No ServicePath: a page method of this page.
            string url = ResolveClientUrl(ServicePath == "" ? Page.AppRelativeVirtualPath : ServicePath) + "/" + ServiceMethod;
            Scripts.Register(this, "ajaxComplete(" + Scripts.Js(target.ClientID) + ",{url:" + Scripts.Js(url)
                + ",key:" + (UseContextKey ? Scripts.Js(ContextKey ?? "") : "null")
                + ",min:" + MinimumPrefixLength + ",count:" + CompletionSetCount + ",interval:" + CompletionInterval
                + ",cache:" + (EnableCaching ? "true" : "false") + ",selected:" + Scripts.Js(OnClientItemSelected)
                + ",populating:" + Scripts.Js(OnClientPopulating) + ",populated:" + Scripts.Js(OnClientPopulated) + "});");
        }
    }
}

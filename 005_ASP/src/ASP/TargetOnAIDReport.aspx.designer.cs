namespace ASP {
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using AjaxControlToolkit;
    using ASP;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    
    
    public partial class TargetOnAIDReport : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        /// <summary>
        /// Controls declared by the markup; their names must match the IDs on the page or the
        /// fields stay null.
        /// </summary>
        protected System.Web.UI.ScriptManager ScriptManager1;
        
        protected System.Web.UI.WebControls.DropDownList ddlScheme;
        
        protected System.Web.UI.WebControls.DropDownList ddlBeneficiary;
        
        protected System.Web.UI.WebControls.TextBox txtFromDate;
        
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtenderFromDate;
        
        protected System.Web.UI.WebControls.TextBox txtToDate;
        
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtenderToDate;
        
        protected System.Web.UI.WebControls.CheckBox chkIncludeChild;
        
        protected System.Web.UI.WebControls.Button btnGo;
        
        protected System.Web.UI.WebControls.Button btnClear;
        
        protected System.Web.UI.WebControls.ImageButton btnExport;
        
        protected System.Web.UI.HtmlControls.HtmlGenericControl lblMessage;
        
        protected System.Web.UI.WebControls.GridView dgTargetOnAID;
        
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        /// <summary>
        /// Typed access to the request's profile, cast from the context, so the page can use its
        /// properties without casting each time.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Typed access to the running application object; the cast fails if the application
        /// instance is not a global_asax.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
    }
}

#pragma warning disable 1591

/// <summary>
/// UnknownPartyListExcel
/// </summary>
public partial class UnknownPartyListExcel : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
    protected System.Web.UI.ScriptManager ScriptManager1;
    
    protected System.Web.UI.WebControls.DropDownList ddlClassification;
    
    protected System.Web.UI.WebControls.Label lblBranch;
    
    protected System.Web.UI.WebControls.DropDownList ddlBranch;
    
    protected System.Web.UI.WebControls.Label lblDistributor;
    
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    
    protected System.Web.UI.WebControls.Button btnExportExcel;
    
    protected System.Web.UI.HtmlControls.HtmlImage exportLoading;
    
    protected System.Web.UI.WebControls.Label Label3;
    
    protected System.Web.UI.WebControls.FileUpload FileUpload;
    
    protected System.Web.UI.WebControls.Button btnvalidateExcel;
    
    protected System.Web.UI.HtmlControls.HtmlImage importLoading;
    
    protected System.Web.UI.WebControls.Button btnexportToExcel;
    
    protected System.Web.UI.HtmlControls.HtmlImage exportLoadingIcon;
    
    protected System.Web.UI.WebControls.Button btnImport;
    
    protected System.Web.UI.HtmlControls.HtmlImage importLoadingIcon;
    
    protected System.Web.UI.WebControls.Button btnExportValidToExcel;
    
    protected System.Web.UI.HtmlControls.HtmlImage exportValidIcon;
    
    protected System.Web.UI.WebControls.Button btnImportedToExcel;
    
    protected System.Web.UI.HtmlControls.HtmlImage Img1;
    
    protected System.Web.UI.HtmlControls.HtmlTable tblClassification;
    
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    
    protected System.Web.UI.WebControls.Label lblErrorMessage;
    
    protected System.Web.UI.WebControls.Label lblSuccessMessage;
    
    protected System.Web.UI.WebControls.Label lblErrorSuccessMessage;
    
    protected System.Web.UI.WebControls.Label lblImportSuccessMsg;
    
    protected System.Web.UI.WebControls.Label lblExportSuccessMsg;
    
    protected System.Web.UI.WebControls.Label lblExportSucMsg;
    
    protected System.Web.UI.WebControls.GridView dgInvalidData;
    
    protected System.Web.UI.HtmlControls.HtmlForm UnknownPartyForm;
    
    /// <summary>
    /// Profile property.
    /// </summary>
    protected global::System.Web.Profile.DefaultProfile Profile {
        get {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    /// <summary>
    /// ApplicationInstance property.
    /// </summary>
    protected global::ASP.global_asax ApplicationInstance {
        get {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
}

#pragma warning restore 1591

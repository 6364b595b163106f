#pragma warning disable 1591

/// <summary>
///DashBoard_NewDesign
/// </summary>
public partial class DashBoard_NewDesign : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
    /// <summary>
    ///Label3 control.
    ///</summary>
    protected global::System.Web.UI.WebControls.Label Label3;
    
    /// <summary>
    ///panelButton control.
    ///</summary>
    protected global::System.Web.UI.WebControls.Panel panelButton;
    
    /// <summary>
    ///inner1 control.
    ///</summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl inner1;
    
    /// <summary>
    ///UserReg control.
    ///</summary>
    protected global::System.Web.UI.WebControls.Panel UserReg;
    
    /// <summary>
    ///AccordionPane1 control.
    ///</summary>
    protected global::AjaxControlToolkit.AccordionPane AccordionPane1;
    
    /// <summary>
    ///UserAccordion control.
    ///</summary>
    protected global::AjaxControlToolkit.Accordion UserAccordion;
    
    /// <summary>
    ///lblPanelHeader control.
    ///</summary>
    protected global::System.Web.UI.WebControls.Label lblPanelHeader;
    
    /// <summary>
    ///lblFromDate control.
    ///</summary>
    protected global::System.Web.UI.WebControls.Label lblFromDate;
    
    /// <summary>
    ///txtFromDate control.
    ///</summary>
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    
    /// <summary>
    ///CalendarExtender3 control.
    ///</summary>
    protected global::AjaxControlToolkit.CalendarExtender CalendarExtender3;
    
    /// <summary>
    ///lblToDate control.
    ///</summary>
    protected global::System.Web.UI.WebControls.Label lblToDate;
    
    /// <summary>
    ///txtToDate control.
    ///</summary>
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    
    /// <summary>
    ///CalendarExtender4 control.
    ///</summary>
    protected global::AjaxControlToolkit.CalendarExtender CalendarExtender4;
    
    /// <summary>
    ///btnGenerate control.
    ///</summary>
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    
    /// <summary>
    ///btnExportToExcel control.
    ///</summary>
    protected global::System.Web.UI.WebControls.Button btnExportToExcel;
    
    /// <summary>
    ///lblDashBoard2 control.
    ///</summary>
    protected global::System.Web.UI.WebControls.Label lblDashBoard2;
    
    /// <summary>
    ///panelDashboard2 control.
    ///</summary>
    protected global::System.Web.UI.WebControls.Panel panelDashboard2;
    
    /// <summary>
    ///ifurl2 control.
    ///</summary>
    protected global::System.Web.UI.HtmlControls.HtmlIframe ifurl2;
    
    /// <summary>
    ///divPanelDashboard2 control.
    ///</summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPanelDashboard2;
    
    /// <summary>
    ///AccordionPane3 control.
    ///</summary>
    protected global::AjaxControlToolkit.AccordionPane AccordionPane3;
    
    /// <summary>
    ///UserAccordion1 control.
    ///</summary>
    protected global::AjaxControlToolkit.Accordion UserAccordion1;
    
    /// <summary>
    ///hiddenTargetControlForModalPopup control.
    ///</summary>
    protected global::System.Web.UI.WebControls.Button hiddenTargetControlForModalPopup;
    
    /// <summary>
    ///programmaticModalPopup control.
    ///</summary>
    protected global::AjaxControlToolkit.ModalPopupExtender programmaticModalPopup;
    
    /// <summary>
    ///Label5 control.
    ///</summary>
    protected global::System.Web.UI.WebControls.Label Label5;
    
    /// <summary>
    ///programmaticPopup control.
    ///</summary>
    protected global::System.Web.UI.WebControls.Panel programmaticPopup;
    
    /// <summary>
    ///lnkBtnUnknownParty control.
    ///</summary>
    protected global::System.Web.UI.WebControls.LinkButton lnkBtnUnknownParty;
    
    /// <summary>
    ///lnkBtnUnknownItem control.
    ///</summary>
    protected global::System.Web.UI.WebControls.LinkButton lnkBtnUnknownItem;
    
    /// <summary>
    ///Profile property.
    ///</summary>
    protected global::System.Web.Profile.DefaultProfile Profile {
        get {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    /// <summary>
    ///ApplicationInstance property.
    ///</summary>
    protected global::ASP.global_asax ApplicationInstance {
        get {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
}

#pragma warning restore 1591

public partial class OutletSurveyDetails
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.Wizard Wizard1;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divErrorMsg;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divMsg;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExecutive;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.Label lblExecutive;
    protected System.Web.UI.WebControls.Label lblFinalMessage;
    protected System.Web.UI.WebControls.CheckBox chkNApplicable;
    protected System.Web.UI.WebControls.HiddenField HfLongLat;
    protected System.Web.UI.HtmlControls.HtmlTableRow trAvg;
    protected System.Web.UI.HtmlControls.HtmlTableRow trNewEvaluation;
    protected System.Web.UI.HtmlControls.HtmlTableRow trEditEvaluation;
    protected System.Web.UI.HtmlControls.HtmlTableRow trEdit;
    protected System.Web.UI.HtmlControls.HtmlTableRow trEditDate;
    protected System.Web.UI.HtmlControls.HtmlTableRow trEditButton;
    protected System.Web.UI.WebControls.DropDownList ddlOutlet;
    protected System.Web.UI.WebControls.DropDownList ddlOutletDate;
}

public partial class AddDistDivisionSalesman
{
    protected System.Web.UI.WebControls.Label lblDisplay;
    protected System.Web.UI.WebControls.RadioButton rbtnSalesman;
    protected System.Web.UI.WebControls.RadioButton rbtnDivision;
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.Label lblSalesman;
    protected System.Web.UI.WebControls.DropDownList ddlSalesman;
    protected System.Web.UI.WebControls.CheckBox chkAutoDumpMailer;
    protected System.Web.UI.WebControls.CheckBox chkAutoNewPartyMailer;
    protected System.Web.UI.WebControls.Label lblDivision;
    protected System.Web.UI.WebControls.CheckBox chkAll;
    protected System.Web.UI.WebControls.ListBox lbDivision;
    protected System.Web.UI.WebControls.Button btAdd;
    protected System.Web.UI.WebControls.Button btDelete;
    protected System.Web.UI.WebControls.Button btCancel;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.Label lblInsertMessage;
}

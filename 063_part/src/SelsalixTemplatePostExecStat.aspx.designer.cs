public partial class SelsalixTemplatePostExecStat
{
    protected System.Web.UI.WebControls.Label lblMode;
    protected System.Web.UI.WebControls.TextBox txtPostprocExec;
    protected System.Web.UI.WebControls.TextBox txtSequance;
    protected System.Web.UI.WebControls.Button btnAddGrid;
    protected System.Web.UI.WebControls.Button btnChangeSequence;
    protected System.Web.UI.WebControls.Button btnReset;
    protected System.Web.UI.WebControls.Button btnSave;
    protected System.Web.UI.WebControls.Button btnCancel;
    protected System.Web.UI.WebControls.Button btnAddToTemplateDetails;
    protected System.Web.UI.WebControls.GridView dgTemplateMasters;
}

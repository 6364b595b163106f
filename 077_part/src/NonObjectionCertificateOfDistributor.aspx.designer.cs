public partial class NonObjectionCertificateOfDistributor
{
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.Label lblNameofChannelPartner;
    protected System.Web.UI.WebControls.Label lblNamechannelPartner;
    protected System.Web.UI.WebControls.Label lblECCCode;
    protected System.Web.UI.WebControls.Label lblECC;
    protected System.Web.UI.WebControls.Label lblRegion;
    protected System.Web.UI.WebControls.Label lblReg;
    protected System.Web.UI.WebControls.Label lblNameofASM;
    protected System.Web.UI.WebControls.Label lblNameASM;
    protected System.Web.UI.WebControls.Label lblNameofBM;
    protected System.Web.UI.WebControls.Label lblNameBM;
    protected System.Web.UI.WebControls.Label lblNameOfRCM;
    protected System.Web.UI.WebControls.Label lblNameRCm;
    protected System.Web.UI.WebControls.Label lblNOCqtr;
    protected System.Web.UI.WebControls.Label lblNOC;
    protected System.Web.UI.WebControls.Label lblNocStat;
    protected System.Web.UI.WebControls.Label lblErrorNOCStatus;
    protected System.Web.UI.WebControls.Label lblerror;
    protected System.Web.UI.WebControls.Label lblReport;
    protected System.Web.UI.WebControls.GridView dgvNoc;
    protected System.Web.UI.WebControls.CheckBox chkInformation;
    protected System.Web.UI.WebControls.CheckBox chkWRTInformation;
    protected System.Web.UI.WebControls.HyperLink lnkTerms;
    protected System.Web.UI.WebControls.Button btnSubmit;
    protected System.Web.UI.WebControls.Button btnClear;
    protected System.Web.UI.WebControls.Button btnAddnewrow;
    protected System.Web.UI.WebControls.Button btnExport;
}

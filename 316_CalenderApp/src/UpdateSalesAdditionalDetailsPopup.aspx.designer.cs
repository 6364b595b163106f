public partial class UpdateSalesAdditionalDetailsPopup
{
    protected global::System.Web.UI.WebControls.Label lblVoucherName;
    protected global::System.Web.UI.WebControls.DropDownList ddlHospitalName;
    protected global::System.Web.UI.WebControls.DropDownList ddlSalesRepName;
    protected global::System.Web.UI.WebControls.DropDownList ddlSurgeonName;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.Button btnCancel;
    protected global::System.Web.UI.WebControls.Label errLabel;
}

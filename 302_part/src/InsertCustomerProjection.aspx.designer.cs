public partial class InsertCustomerProjection
{
    protected global::System.Web.UI.WebControls.Label lblMode;
    protected global::System.Web.UI.WebControls.TextBox txtLYTDSale;
    protected global::System.Web.UI.WebControls.TextBox txtLYTDAvg;
    protected global::System.Web.UI.WebControls.TextBox txtYTDSale;
    protected global::System.Web.UI.WebControls.TextBox txtYTDAvg;
    protected global::System.Web.UI.WebControls.TextBox txtGrowth;
    protected global::System.Web.UI.WebControls.TextBox txtLYTMSale;
    protected global::System.Web.UI.WebControls.TextBox txtTYLMSale;
    protected global::System.Web.UI.WebControls.TextBox txtProjection;
    protected global::System.Web.UI.WebControls.TextBox txtEstimatedGrouth;
    protected global::System.Web.UI.WebControls.Button btnSave;
    protected global::System.Web.UI.WebControls.Button btnCancel;
}

//------------------------------------------------------------------------------
// <自動產生的>
//     這段程式碼是由工具產生的。
//
//     對這個檔案所做的變更可能會造成錯誤的行為，而且如果重新產生程式碼，
//     的變更將會遺失。
// </自動產生的>
//------------------------------------------------------------------------------

public partial class UOMDetails {
    
    /// <summary>
    /// lblHeading control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblHeading;
    
    /// <summary>
    /// lblUOMDesc control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblUOMDesc;
    
    /// <summary>
    /// txtUOMDesc control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox txtUOMDesc;
    
    /// <summary>
    /// lblConvToBase control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblConvToBase;
    
    /// <summary>
    /// txtConvToBase control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label txtConvToBase;
    
    /// <summary>
    /// lblUOMKey control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblUOMKey;
    
    /// <summary>
    /// ddlUOMKey control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.WebControls.DropDownList ddlUOMKey;
    
    /// <summary>
    /// lblFormula control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblFormula;
    
    /// <summary>
    /// txtFormula control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label txtFormula;
    
    /// <summary>
    /// lblIsQuantity control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblIsQuantity;
    
    /// <summary>
    /// chkIsQuantity control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.WebControls.CheckBox chkIsQuantity;
    
    /// <summary>
    /// lblConvFormula control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblConvFormula;
    
    /// <summary>
    /// txtConvFormula control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox txtConvFormula;
    
    /// <summary>
    /// errLabel control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label errLabel;
    
    /// <summary>
    /// btnUpdate control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    
    /// <summary>
    /// btnDelete control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.WebControls.Button btnDelete;
    
    /// <summary>
    /// btnCancel control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.WebControls.Button btnCancel;
    
    /// <summary>
    /// lbNodes control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.WebControls.ListBox lbNodes;
    
    /// <summary>
    /// form1 control.
    /// </summary>
    /// <remarks>
    /// 自動產生的欄位。
    /// 修改為 protected 若要將欄位宣告從 Designer
    /// 檔案移到程式碼後置檔案。
    /// </remarks>
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}

/*
 * Edits one distributor's import settings. These live in DistributorFileTypeSettings, plus the
 * matching ClosingStockDistributors row, the item/customer/supplier auto-link formula choices and
 * a log of disable-importing changes; an empty ID query value means add mode, any other value edit
 * mode. Page_Load first checks CONTROLMASTER access rights on its own connection. On the first
 * request it then fills every list through fillCombo, loads the stored row into the controls, and
 * parks the loaded remark, disable flag and an audit snapshot in Session. btnUpdate_Click reads
 * those Session values back in the later save request to validate the remark and log changes. It
 * then writes the settings and column flags, syncs closing stock, and tells the opener window to
 * refresh before closing itself. The three CheckedChanged handlers rebind the formula lists
 * through GetButtonIds and BindRadioButtonList, and entries read from the user's role XML decide
 * whether the save button is enabled.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Drawing;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;


namespace pridaTia
{
    /// <summary>
    /// Page class whose fields live for one request only, so isAccessDenied, con and
    /// valuesBeforeOperation start fresh on each postback. Anything the save request needs from the
    /// first load is carried in Session under the keys ImportingRemark, DisableImporting and
    /// valuesBeforeOperation.
    /// </summary>
    public class DistributorSettingsDetails : System.Web.UI.Page
    {
        /// <summary>
        /// Control fields matched to the page markup by ID. rblOptions, RadioButtonList1 and
        /// RadioButtonList2 are DropDownLists holding the item, customer and supplier auto-link
        /// formula choices, despite their names.
        /// </summary>
        protected UserControl_RedirectToLogin ucId;
        protected Label lblMode;
        protected Label lblName;
        protected DropDownList ddlDistributor;
        protected RequiredFieldValidator rfvName;
        protected Label lblDatePeriodKey;
        protected DropDownList ddlDatePeriodKey;
        protected CheckBox chkIsDifferentialImport;
        protected CheckBox chkIsDateRange;
        protected Label lblDiffentialCutOffDate;
        protected Label lblDiffentialCutOffDateValue;
        protected CheckBox chkIsPostClosingStock;
        protected CheckBox chkIsCompanyPurchase;
        protected CheckBox chkIsTPWisePosting;
        protected Label lblFileFormatType;
        protected DropDownList ddlFileFormatType;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected CheckBox ChkDisableImporting;
        protected TextBox txtRemarksReasonforDisableImporting;
        protected Label Label5;
        protected Label Label7;
        protected Label lblBranch;
        protected DropDownList ddlFileType;
        protected RequiredFieldValidator rfvFileType;
        protected Label lblPin;
        protected DropDownList ddlModuleType;
        protected RequiredFieldValidator rfvModule;
        protected Label Label3;
        protected DropDownList ddlFileExtension;
        protected RequiredFieldValidator Requiredfieldvalidator1;
        protected Label lblAlias;
        protected DropDownList ddlPeriod;
        protected RequiredFieldValidator rfvPeriod;
        protected Label Label4;
        protected TextBox txtDateFormat;
        protected RequiredFieldValidator rfvDateFormat;
        protected Label Label1;
        protected DropDownList ddlQtyType;
        protected RequiredFieldValidator erw;
        protected Label Label6;
        protected RadioButtonList rbtlNamingConv;
        protected RequiredFieldValidator Requiredfieldvalidator3;
        protected Label lblAddress;
        /// <summary>
        /// Item texts double as DistributorFileTypeSettings column names: Page_Load reads dr[item
        /// text], and btnUpdate_Click builds SET clauses from the same text, so every text must
        /// match a column exactly.
        /// </summary>
        protected CheckBoxList chkLstColumns;
        protected CustomValidator CustomValidator1;
        protected Label Label2;
        /// <summary>
        /// Positions 0 to 8 of this list must line up with the nine entries of FileSequence and
        /// FileSequenceOld, because btnUpdate_Click indexes all three by the same position.
        /// </summary>
        protected CheckBoxList chklFiles;
        protected CustomValidator CustomValidator2;
        protected CheckBox chkShowOptions;
        protected CheckBox chkShowOptions2;
        protected CheckBox chkShowOptions3;
        protected DropDownList rblOptions;
        protected DropDownList RadioButtonList1;
        protected DropDownList RadioButtonList2;
        protected Label Label8;
        protected CheckBox ChkNotForIssueCreation;
        protected CheckBox ChkFileReceiveAlert;
        protected CheckBox ChkFileNotReceiveAlert;
        protected Label errLabel;
        protected Label lblErrorMsg;
        protected Button btnUpdate;
        protected Button btnCancel;
        protected ListBox lbNodes;
        protected TextBox txtAreaID;
        protected ValidationSummary ValidationSummary1;
        protected HtmlForm Form1;

        /// <summary>
        /// Runs during control initialization, before Page_Load, and only hands control to
        /// ucId.Redirect.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// dmGen supplies label names, scalar settings lookups and combo datasets; its ReturnScaler
        /// takes SQL text, while this page's own ReturnScaler takes a prepared command.
        /// </summary>
        GenClass dmGen = new GenClass();
        Export exp = new Export();
        AreaTree areaObj = new AreaTree();
        /// <summary>
        /// Built on the first load from the loaded selections and column flags, then parked in
        /// Session, because the save runs in a later request where this field starts empty again.
        /// </summary>
        string valuesBeforeOperation = "";
        string valuesAfterOperation = "";
        /// <summary>
        /// Holds the text of the isDiffImportEdit setting, compared with TRUE ignoring case to
        /// decide whether the differential import box is shown and editable.
        /// </summary>
        string strDiifImpChkedAllowed = "";
        string strShowIsReceiveClosingStock = "";
        /// <summary>
        /// The two comma lists are paired by position: under naming convention 2 the long word at
        /// index i is saved, under convention 1 the short code at the same index. Both have nine
        /// entries.
        /// </summary>
        string FileSequence = "PRODUCT,RETAILER,SALE,ADJUSTMENT,PURCHASE,BILL,OUTSTANDING,CLOSINGSTOCK,RETURNS";
        string FileSequenceOld = "PR,AD,IN,OT,DN,BL,OS,CL,RT";
        string strNaming = "";
        /// <summary>
        /// Collects the selected entries, each followed by a comma, and the save trims the last
        /// comma with Substring. Example: positions 0 and 2 under convention 2 give
        /// 'PRODUCT,SALE,', which is saved as 'PRODUCT,SALE'.
        /// </summary>
        string strFileSequence = "";
        private bool isDiifImpChked;
        private string strConn;
        private string strLoginId;
        private OdbcConnection con;
        /// <summary>
        /// cntFiles- Object for getting files count
        /// </summary>
        private int cntFiles;
        /// <summary>
        /// Set on the first load from the newest FileWiseHashCode row with file type 'IN' and
        /// copied to chkIsDateRange; stays false when there is no row or the value comes back
        /// empty.
        /// </summary>
        private bool boolIsDateRange;
        /// <summary>
        /// The disable-importing flag as it was when the page loaded, read back from Session at
        /// save time so that a change of the checkbox can be detected.
        /// </summary>
        private bool DisableImportingState;
        private OdbcConnection conUrl;
        private OdbcCommand cm;
        private OdbcCommand cmdUrl;
        /// <summary>
        /// Set by Page_Load when the user lacks the right to this registered page. Page_Load
        /// returns before con is created in that case, so the guard in btnUpdate_Click is what
        /// keeps the save from touching a null connection.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Raw ID query value; in edit mode it is the WHERE key of the main UPDATE.
        /// </summary>
        private string uid = "";

        /// <summary>
        /// Read from appSettings once per page instance; Convert.ToBoolean returns false for a
        /// missing key, which selects the DynamicLogin.html redirect.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        /// <summary>
        /// Runs in two stages. An access check uses its own connection conUrl; page setup then uses
        /// con. A failure in the second stage is passed to WriteToLog, and the finally block still
        /// closes con and sets no-cache headers.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // conUrl serves only the access check and is closed on both the refused path and
                // the allowed path.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);

                // The request FilePath with every slash removed is the key looked up in
                // CONTROLMASTER.Url; for example '/app/Page.aspx' becomes 'appPage.aspx', so the
                // stored Url must use the same slash-free form.
                String strUrl = System.Web.HttpContext.Current.Request.FilePath;

                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                String strCheckUserControlAccess = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strCheckUserControlAccess, conUrl);
                // Both parameters fill the ? markers in order: the session LoginId first, then the
                // slash-free page key.
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
                // Access is refused only when the page is registered in CONTROLMASTER and the user
                // has no matching CONTROLACCESSRIGHTS row; a page with no CONTROLMASTER entry is
                // open to every logged-in user.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    isAccessDenied = true;
                    // Redirect with false does not abort the thread, so the return below is what
                    // stops Page_Load. CompleteRequest only skips the later pipeline steps, and
                    // btnUpdate_Click relies on isAccessDenied instead.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                // The page name is passed to WriteToLog with empty detail each time the access
                // check passes.
                exp.WriteToLog("DistributorSettingsDetails.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception from the access check sends the user to one of two login pages,
                // chosen by IsOktaLogin.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");

                }
                exp.WriteToLog("DistributorSettingsDetails.aspx.cs :Page Load ", ex.ToString());
            }
            // From here on the page works on the field con; btnUpdate_Click later reopens the same
            // object in the save request.
            strConn = ConfigurationManager.AppSettings["connectionstring"];
            // strLoginId is used twice later: to name the role XML file and, converted to an
            // integer, as ActionBy in the disable log.
            strLoginId = (string)Session["LoginId"];
            con = new OdbcConnection(strConn);
            cm = new OdbcCommand();
            try
            {
                con.Open();
                uid = Request.QueryString["ID"];
                // Controls are filled and loaded only on the first request. On postbacks their
                // values come back from view state, so the user's edits are not overwritten.
                if (!this.Page.IsPostBack)
                {
                    // Clears the refresh flag, so that a later postback reloads selections only if
                    // something sets it again.
                    Session["Return"] = null;
                    ddlDistributor.Focus();
                    /// <summary>
                    /// ddlDistributor-For giving the Distributor name
                    /// rfvName- Required field validator for giving Distributor name
                    /// rbtlNamingConv- Radio button object for selecting the naming convention
                    /// </summary>
                    lblName.Text = dmGen.getLabelName("DISTRIBUTOR");
                    // Session error tags record where a failure happened; fillCombo, ReturnScaler
                    // and AssignToDropDown overwrite them as they run.
                    Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :Page_Load()";
                    Session["ErrorPosition"] = "Before fillCombo()";
                    try
                    {
                        // Seeds the remembered remark with the textbox's initial text. It is
                        // replaced by the latest disable-log remark only when a settings row
                        // exists below.
                        Session["ImportingRemark"] = txtRemarksReasonforDisableImporting.Text;
                        // Lists must be bound before any SelectedValue below is assigned, because
                        // a DropDownList can only select a value it already contains.
                        fillCombo();

                        strDiifImpChkedAllowed = dmGen.ReturnScaler(strConn, " select name from settings where id='isDiffImportEdit'");
                        // Text of the IsClosingStockDFTSettings setting; it controls the
                        // visibility of the company-purchase and TP-wise posting boxes further
                        // down.
                        strShowIsReceiveClosingStock = dmGen.ReturnScaler(strConn, " select name from settings where id='IsClosingStockDFTSettings'");
                        /// <summary>
                        /// boolIsDateRange- Object to store and retrieve DateRange value
                        /// </summary>
                        string strSeletIsDateRange = "select top 1 IsDateRange from " +
                            "FileWiseHashCode where distributorid = ? and filetype = 'IN' order by LastImportDate desc";
                        // The command has no connection yet; ReturnScaler attaches its own
                        // connection and closes it afterwards.
                        OdbcCommand cmdSeletIsDateRange = new OdbcCommand(strSeletIsDateRange);
                        cmdSeletIsDateRange.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = Request.QueryString["id"];
                        // ReturnScaler yields '' when no hash-code row exists, leaving
                        // boolIsDateRange false. bool.Parse accepts only text such as 'True' or
                        // 'False'; other text throws FormatException, which this try does not
                        // catch, so the outer catch passes it to WriteToLog.
                        string strBoolIsDiffHashcode = ReturnScaler(strConn, cmdSeletIsDateRange);
                        if (strBoolIsDiffHashcode != null && strBoolIsDiffHashcode != "")
                        {
                            boolIsDateRange = bool.Parse(strBoolIsDiffHashcode);
                        }

                        /// <summary>
                        /// con-For establishing connection with database
                        /// cm-Odbc command object
                        /// </summary>
                        cm.Connection = con;
                        // Only those of the six listed ControlIds that exist in
                        // REPORTCONTROLMASTER become checkboxes; FreeQuantity and Price are always
                        // appended after them.
                        cm.CommandText = "select ControlId from REPORTCONTROLMASTER where ControlId in ('VOUCHER','PARTY','ITEM','CHALAN','CHALANDATE','BRAND')";
                        OdbcDataReader dr = cm.ExecuteReader();
                        while (dr.Read())
                        {
                            chkLstColumns.Items.Add(dr["ControlId"].ToString());
                        }
                        chkLstColumns.Items.Add("FreeQuantity");
                        chkLstColumns.Items.Add("Price");
                        // The two challan entries start disabled;
                        // chkLstColumns_SelectedIndexChanged enables them once VOUCHER is
                        // selected.
                        foreach (ListItem li in chkLstColumns.Items)
                        {
                            if (li.Value.ToUpper() == "CHALAN")
                            {
                                li.Enabled = false;
                            }
                            if (li.Value.ToUpper() == "CHALANDATE")
                            {
                                li.Enabled = false;
                            }
                        }
                        // An empty ID selects add mode; any other value, including a missing ID
                        // parameter (null), takes this edit branch.
                        if (Request.QueryString["ID"] != "")
                        {
                            /// <summary>
                            /// ddlFileExtension- For giving file extension
                            /// ddlPeriod- Checks whether the distributor has daily,monthly files
                            /// ddlQtyType- Checks in which quantity it is given as
                            /// ddlModuleType-For assigning module type to manual entry
                            /// ddlFileType-For assigning file type for manual entry
                            /// </summary>
                            Session["ErrorPosition"] = "Before SELECT Query";

                            // The column-list reader must be closed before the next command runs
                            // on the same connection.
                            dr.Close();

                            string getLastDisableRemark = String.Empty;
                            OdbcCommand cmdGetLastDisableRemark = new OdbcCommand("select top 1 Remark from DistributorImportingDisable_Log where distributorid=? order by id desc", con);
                            // Convert.ToInt32 gives 0 for a null ID and throws FormatException for
                            // non-numeric text.
                            cmdGetLastDisableRemark.Parameters.Add(new OdbcParameter("distributorid", OdbcType.Int)).Value = Convert.ToInt32(Request.QueryString["Id"]);
                            Object oResult = cmdGetLastDisableRemark.ExecuteScalar();
                            // Only a non-empty remark replaces the empty default, so a distributor
                            // never disabled keeps an empty remark box.
                            if (oResult != null && !string.IsNullOrEmpty(oResult.ToString()))
                            {
                                getLastDisableRemark = oResult.ToString();
                            }

                            // Joins the settings row to PDistributor for one distributor; only the
                            // first returned row is read below.
                            cm.CommandText = "select PDistributor.DistributorId as id , PDistributor.Distributor, DistributorFileTypeSettings.ModuleType, DistributorFileTypeSettings.FileType,DistributorFileTypeSettings.FileExtension, DistributorFileTypeSettings.DateFormat, DistributorFileTypeSettings.Period, DistributorFileTypeSettings.QtyType, NamingConvension, NoOfFiles, FileSequence,DiffCutOffDate,DatePeriodKey,IsDifferentialImport,DistributorFileTypeSettings.FileReceive,DistributorFileTypeSettings.FileNotReceive, DistributorFileTypeSettings.IsNotForIssueCreation,DistributorFileTypeSettings.FileFormatId,DistributorFileTypeSettings.DisableImporting from DistributorFileTypeSettings, PDistributor  Where DistributorFileTypeSettings.DistributorId = PDistributor.DistributorId and DistributorFileTypeSettings.DistributorId = ?";
                            cm.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                            dr = cm.ExecuteReader();
                            // No settings row means the distributor has no configuration yet: the
                            // else branch shows add wording but keeps the posted ID selected, and
                            // the save later takes its insert path.
                            if (dr.Read())
                            {
                                try
                                {
                                    /// <summary>
                                    /// lblMode-For assigning mode for add and update
                                    /// </summary>
                                    if (dr["id"] != System.DBNull.Value)
                                        ddlDistributor.SelectedValue = dr["id"].ToString();

                                    // Both the box and the Session copy get the last disable
                                    // remark, so btnUpdate_Click can refuse the same text when the
                                    // flag is toggled.
                                    txtRemarksReasonforDisableImporting.Text = getLastDisableRemark;
                                    Session["ImportingRemark"] = txtRemarksReasonforDisableImporting.Text;

                                    // File format falls back to the IsDefault format picked in
                                    // fillCombo when the column is NULL.
                                    if (dr["FileFormatId"] != System.DBNull.Value)
                                        ddlFileFormatType.SelectedValue = dr["FileFormatId"].ToString();
                                    if (dr["DisableImporting"] != System.DBNull.Value)
                                    {
                                        bool strDisableImporting = false;
                                        strDisableImporting = (bool)dr["DisableImporting"];
                                        // A stored true ticks ChkDisableImporting; that state is
                                        // copied to Session at the end of the first load and
                                        // compared at save time.
                                        if (strDisableImporting)
                                        {
                                            ChkDisableImporting.Checked = true;
                                            
                                        }
                                        else
                                        {
                                            ChkFileReceiveAlert.Checked = false;
                                        }
                                    }
                                    if (dr["ModuleType"] != System.DBNull.Value)
                                        ddlModuleType.SelectedValue = dr["ModuleType"].ToString();
                                    if (dr["FileType"] != System.DBNull.Value)
                                        ddlFileType.SelectedValue = dr["FileType"].ToString();
                                    if (dr["FileExtension"] != System.DBNull.Value)
                                        ddlFileExtension.SelectedValue = dr["FileExtension"].ToString();
                                    if (dr["Period"] != System.DBNull.Value)
                                        ddlPeriod.SelectedValue = dr["Period"].ToString();
                                    if (dr["QtyType"] != System.DBNull.Value)
                                        ddlQtyType.SelectedValue = dr["QtyType"].ToString();

                                    if (dr["NamingConvension"] != System.DBNull.Value)
                                    {
                                        rbtlNamingConv.SelectedValue = dr["NamingConvension"].ToString();
                                    }
                                    if (dr["DateFormat"] != System.DBNull.Value)
                                        txtDateFormat.Text = dr["DateFormat"].ToString();
                                    // When IsDifferentialImport is stored, the box mirrors it and
                                    // stays editable only if isDiffImportEdit is TRUE; when it is
                                    // NULL the box is editable whatever that setting says.
                                    if (dr["IsDifferentialImport"] != System.DBNull.Value)
                                    {
                                        isDiifImpChked = (bool)dr["IsDifferentialImport"];
                                        if (isDiifImpChked)
                                        {
                                            chkIsDifferentialImport.Checked = true;
                                        }
                                        else
                                        {
                                            chkIsDifferentialImport.Checked = false;
                                        }

                                        if ((strDiifImpChkedAllowed).ToUpper() == "TRUE")
                                        {
                                            chkIsDifferentialImport.Enabled = true;
                                        }
                                        else
                                        {
                                            chkIsDifferentialImport.Enabled = false;
                                        }
                                    }
                                    else
                                    {
                                        chkIsDifferentialImport.Enabled = true;
                                    }
                                    // FileReceive and FileNotReceive drive the two alert
                                    // checkboxes; a NULL leaves the box as the markup sets it.
                                    if (dr["FileReceive"] != System.DBNull.Value)
                                    {
                                        bool strFileReceive = false;
                                        strFileReceive = (bool)dr["FileReceive"];
                                        if (strFileReceive)
                                        {
                                            ChkFileReceiveAlert.Checked = true;
                                            
                                        }
                                        else
                                        {
                                            ChkFileReceiveAlert.Checked = false;
                                        }
                                    }
                                    if (dr["FileNotReceive"] != System.DBNull.Value)
                                    {
                                        bool strFileNotReceive = false;
                                        strFileNotReceive = (bool)dr["FileNotReceive"];
                                        if (strFileNotReceive)
                                        {
                                            ChkFileNotReceiveAlert.Checked = true;
                                            
                                        }
                                        else
                                        {
                                            ChkFileNotReceiveAlert.Checked = false;
                                        }
                                    }
                                    if (dr["IsNotForIssueCreation"] != null)
                                    {
                                        if (dr["IsNotForIssueCreation"] != System.DBNull.Value)
                                        {
                                            bool strIsNotForIssueCreation = false;
                                            strIsNotForIssueCreation = (bool)dr["IsNotForIssueCreation"];
                                            if (strIsNotForIssueCreation)
                                            {
                                                ChkNotForIssueCreation.Checked = true;
                                               
                                            }
                                            else
                                            {
                                                ChkNotForIssueCreation.Checked = false;
                                            }
                                        }
                                    }

                                    // The company-purchase and TP-wise posting boxes are shown
                                    // only when IsClosingStockDFTSettings equals TRUE ignoring
                                    // case; a missing or empty setting hides them.
                                    if (!string.IsNullOrEmpty(strShowIsReceiveClosingStock))
                                    {
                                        if (strShowIsReceiveClosingStock.ToUpper() == "TRUE")
                                        {
                                            chkIsCompanyPurchase.Visible = true;
                                            chkIsTPWisePosting.Visible = true;
                                        }
                                        else
                                        {
                                            chkIsCompanyPurchase.Visible = false;
                                            chkIsTPWisePosting.Visible = false;
                                        }
                                    }
                                    else
                                    {
                                        chkIsCompanyPurchase.Visible = false;
                                        chkIsTPWisePosting.Visible = false;
                                    }

                                    // Visibility follows the same isDiffImportEdit setting that
                                    // decides editability above, so a hidden box can still hold
                                    // the stored value.
                                    if ((strDiifImpChkedAllowed).ToUpper() == "TRUE")
                                    {
                                        chkIsDifferentialImport.Visible = true;
                                    }
                                    else
                                    {
                                        chkIsDifferentialImport.Visible = false;
                                    }


                                    string fileSequence = "";
                                    if (dr["FileSequence"] != System.DBNull.Value)
                                        fileSequence = dr["FileSequence"].ToString();
                                    // A stored cut-off date is shown as day/abbreviated month/year
                                    // text; with no value the label reads 'Not Set'.
                                    if (dr["DiffCutOffDate"] != System.DBNull.Value)
                                    {
                                        string strDiffCutOffDate = dr["DiffCutOffDate"].ToString();
                                        lblDiffentialCutOffDateValue.Text = Convert.ToString(Convert.ToDateTime(strDiffCutOffDate).ToString("dd/MMM/yyyy"));
                                    }
                                    else
                                    {
                                        lblDiffentialCutOffDateValue.Text="Not Set";
                                    }
                                    if (dr["DatePeriodKey"] != System.DBNull.Value)
                                    {
                                        ddlDatePeriodKey.SelectedValue = dr["DatePeriodKey"].ToString();
                                    }
                                    // The stored FileSequence holds short codes under convention 1
                                    // and long words under convention 2, so matching uses the item
                                    // Value or the item Text accordingly. Contains is a substring
                                    // test over the whole comma list, not a match of whole
                                    // entries.
                                    if (rbtlNamingConv.SelectedValue == "1")
                                    {
                                        for (int i = 0; i < chklFiles.Items.Count; i++)
                                        {
                                            if (fileSequence.Contains(chklFiles.Items[i].Value))
                                            {
                                                chklFiles.Items[i].Selected = true;
                                            }
                                        }
                                    }
                                    else if (rbtlNamingConv.SelectedValue == "2")
                                    {
                                        for (int i = 0; i < chklFiles.Items.Count; i++)
                                        {
                                            if (fileSequence.Contains(chklFiles.Items[i].Text))
                                            {
                                                chklFiles.Items[i].Selected = true;
                                            }
                                        }
                                    }
                                    // Audit snapshot of the loaded choices, completed below with
                                    // each column flag and saved to Session for the edit path of
                                    // btnUpdate_Click.
                                    valuesBeforeOperation = "Before Update DistributorFileTypeSettings ModuleType=" + ddlModuleType.SelectedItem.ToString() + ", Filetype = " + ddlFileType.SelectedItem.ToString() + ", Period=" + ddlPeriod.SelectedItem.ToString() + " for ditributor = " + ddlDistributor.SelectedItem.ToString() + " Columns : ";
                                    lblMode.Text = "Update : " + ddlDistributor.SelectedItem;

                                }
                                catch (Exception ex)
                                {
                                    exp.WriteToLog("DistributorSettingsDetails.aspx.cs :Page_Load()", ex.ToString());
                                }
                            }
                            else
                            {
                                // Shows add wording while still selecting the distributor from the
                                // ID, so the save uses that id for the insert.
                                lblMode.Text = "Add : " + ddlDistributor.SelectedItem;
                                ddlDistributor.SelectedValue = Request.QueryString["ID"];

                            }

                            dr.Close();

                            // Reads the eight column flags whose names match the checkbox texts
                            // built above.
                            cm.CommandText = "select VOUCHER, PARTY, ITEM, CHALAN, CHALANDATE, BRAND, FreeQuantity, Price from DistributorFileTypeSettings where DistributorId = ?";
                            cm.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                            dr = cm.ExecuteReader();

                            if (dr.Read())
                            {
                                try
                                {
                                    // Each checkbox reads the column named by its own text. A NULL
                                    // column gives empty text that Boolean.Parse rejects, so the
                                    // catch stops the loop and the remaining items stay
                                    // unselected.
                                    for (int i = 0; i < chkLstColumns.Items.Count; i++)
                                    {
                                        chkLstColumns.Items[i].Selected = Boolean.Parse(dr[chkLstColumns.Items[i].Text].ToString());
                                        valuesBeforeOperation = valuesBeforeOperation + chkLstColumns.Items[i].Text + " = " + Boolean.Parse(dr[chkLstColumns.Items[i].Text].ToString()).ToString() + ", ";
                                    }

                                }
                                catch (Exception ex)
                                {
                                    exp.WriteToLog("DistributorSettingsDetails.aspx.cs :Page_Load()", ex.ToString() );
                                }
                            }

                            dr.Close();
                            // In edit mode the distributor cannot be changed from the list.
                            ddlDistributor.Enabled = false;

                            // A row in ClosingStockdistributors is what marks the distributor as
                            // posting closing stock; its two flags fill the related boxes.
                            cm.CommandText = "select Distributorid, IsCompanyPurchase, IsTPWisePosting from ClosingStockdistributors where Distributorid=?";
                            cm.Parameters.Add(new OdbcParameter("Distributorid", OdbcType.VarChar)).Value = Request.QueryString["id"];
                            dr = cm.ExecuteReader();
                            if (dr.Read())
                            {
                                if (dr["Distributorid"] != DBNull.Value)
                                {                                    
                                    string strDistId = dr["Distributorid"].ToString();
                                    if (!string.IsNullOrEmpty(strDistId))
                                        chkIsPostClosingStock.Checked = true;
                                    else
                                        chkIsPostClosingStock.Checked = false;
                                }

                                if (dr["IsCompanyPurchase"] != DBNull.Value)
                                {
                                    string strIsCompanyPurchase = dr["IsCompanyPurchase"].ToString();
                                    // Boolean.Parse needs 'True' or 'False' text; other text
                                    // throws, and the outer catch handles it.
                                    if (Boolean.Parse(strIsCompanyPurchase))
                                        chkIsCompanyPurchase.Checked = true;
                                    else
                                        chkIsCompanyPurchase.Checked = false;
                                }

                                if (dr["IsTPWisePosting"] != DBNull.Value)
                                {
                                    string strIsTPWisePosting = dr["IsTPWisePosting"].ToString();
                                    if (Boolean.Parse(strIsTPWisePosting))
                                        chkIsTPWisePosting.Checked = true;
                                    else
                                        chkIsTPWisePosting.Checked = false;
                                }

                            }
                            dr.Close();


                            // Applies the date-range value read earlier from FileWiseHashCode.
                            chkIsDateRange.Checked = boolIsDateRange;
                            //Apply values to UI
                            string qry = @"select ItemAutoLinkFormulaId, CustomerAutoLinkFormulaId, SupplierAutoLinkFormulaId from DistributorFileTypeSettings where distributorid = ?";

                            // Clears earlier parameters so that the single ? of this query
                            // receives only the current ID.
                            cm.Parameters.Clear();
                            DataSet myDataSet = new DataSet();

                            cm.CommandText = qry;
                            cm.Parameters.AddWithValue("?", Request.QueryString["id"]);
                            OdbcDataAdapter myDataAdpater = new OdbcDataAdapter(cm);
                            // Fill opens and closes con's use itself; the result is at most one
                            // row per distributor as read below.
                            myDataAdpater.Fill(myDataSet);

                            int itemLinkId = 0;
                            int customerLinkId = 0;
                            int supplierLinkId = 0;

                            // Each NULL formula id becomes 0, and 0 means none stored: the
                            // show-option box stays unchecked and BindRadioButtonList falls back
                            // to the IsDefault row.
                            if (myDataSet != null && myDataSet.Tables.Count > 0 && myDataSet.Tables[0] != null && myDataSet.Tables[0].Rows.Count > 0)
                            {
                                itemLinkId = int.Parse((myDataSet.Tables[0].Rows[0]["ItemAutoLinkFormulaId"] != DBNull.Value) ? myDataSet.Tables[0].Rows[0]["ItemAutoLinkFormulaId"].ToString() : "0");
                                customerLinkId = int.Parse((myDataSet.Tables[0].Rows[0]["CustomerAutoLinkFormulaId"] != DBNull.Value) ? myDataSet.Tables[0].Rows[0]["CustomerAutoLinkFormulaId"].ToString() : "0");
                                supplierLinkId = int.Parse((myDataSet.Tables[0].Rows[0]["SupplierAutoLinkFormulaId"] != DBNull.Value) ? myDataSet.Tables[0].Rows[0]["SupplierAutoLinkFormulaId"].ToString() : "0");
                            }

                            if (itemLinkId > 0)
                                chkShowOptions.Checked = true;
                            if (customerLinkId > 0)
                                chkShowOptions2.Checked = true;
                            if (supplierLinkId > 0)
                                chkShowOptions3.Checked = true;


                            // All three lists are bound whatever the checkboxes show, so each list
                            // is ready if the user ticks its box later.
                            BindRadioButtonList("Item", itemLinkId);
                            BindRadioButtonList("Customer", customerLinkId);
                            BindRadioButtonList("Supplier", supplierLinkId);
                        }
                        else
                        {
                            // With an empty ID the button reads Add, and fillCombo has listed only
                            // distributors without a settings row.
                            btnUpdate.Text = "Add";
                            lblMode.Text = "Add: New ";
                        }
                        // Both values are read back by btnUpdate_Click in a later request: the
                        // snapshot for the audit log, and the loaded disable flag to detect a
                        // change.
                        Session["valuesBeforeOperation"] = valuesBeforeOperation;

                        Session["DisableImporting"] = ChkDisableImporting.Checked;
                    }
                    catch (OdbcException eOdbc)
                    {
                        exp.WriteToLog("DistributorSettingsDetails.aspx.cs :Page_Load()", eOdbc.ToString());
                    }
                }
                else
                {
                    // On a postback, a true Session['Return'] rebinds the lists and reselects file
                    // type, file extension and area from the master tables; the flag is cleared
                    // afterwards, so this happens once.
                    if (Session["Return"] != null)
                    {
                        if ((bool)Session["Return"])
                        {
                            fillCombo();
                            if (Request.QueryString["ID"] != "")
                            {
                                /// <summary>
                                /// cmd-For executing the odbc commmand
                                /// On post back event also select the data from the database
                                /// </summary>

                                OdbcCommand cmd = new OdbcCommand();
                                cmd.CommandText = "Select * from FileTypeMaster where groupID='FileType' and DISTRIBUTORId=?";
                                cmd.Parameters.Add(new OdbcParameter("DISTRIBUTORId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                                // AssignToDropDown runs the command on its own connection and
                                // returns the SubGroupId as text, or '' when nothing matches.
                                ddlFileType.SelectedValue = AssignToDropDown(strConn, cmd);
                                cmd.CommandText = "Select * from FileTypeMaster where groupID='FileExtension' and DISTRIBUTORId= ?";
                                cmd.Parameters.Add(new OdbcParameter("DISTRIBUTORId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                                ddlFileExtension.SelectedValue = AssignToDropDown(strConn, cmd);
                                cmd.CommandText = "Select * from DISTRIBUTORDETAILS where groupID='AREA' and DISTRIBUTORId=?";
                                cmd.Parameters.Add(new OdbcParameter("DISTRIBUTORId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                                // The area id is stored in Session rather than selected in a
                                // control.
                                Session["AreaViewId"] = AssignToDropDown(strConn, cmd);
                            }
                        }
                        Session["Return"] = null;
                    }
                }
                if (Request.QueryString["ID"] == "")
                {
                    // In add mode the text of txtAreaID replaces any earlier AreaViewId.
                    Session["AreaViewId"] = txtAreaID.Text;
                }
                // The role file is named after the login id under treeimgs. A missing file throws,
                // and the outer catch leaves btnUpdate in the state it already had.
                XmlTextReader xmlreader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
                xmlreader.WhitespaceHandling = WhitespaceHandling.None;
                // A null XmlResolver stops the reader from fetching external DTDs or entities
                // named in the file.
                xmlreader.XmlResolver = null;
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(xmlreader);
                xmlreader.Close();
                XmlNode rootNode = xmldoc.DocumentElement;
                // Fills lbNodes with every text value in the role document; the loop below looks
                // for two exact entries.
                AddWithChildren(rootNode, 1);

                // This loop only turns btnUpdate on: 'Distributors - Edit' unlocks it in edit mode
                // and 'Distributors - Add' in add mode. Without a matching entry the button keeps
                // its current state.
                foreach (ListItem li in lbNodes.Items)
                {
                    switch (li.ToString())
                    {
                        case "Distributors - Edit":
                            if (Request.QueryString["ID"] != "")
                            {
                                btnUpdate.Enabled = true;
                            }
                            break;
                        case "Distributors - Add":
                            if (Request.QueryString["ID"] == "")
                            {
                                btnUpdate.Enabled = true;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DistributorDetails.aspx.cs :Page_Load()", ex.ToString());
            }
            finally
            {
                // Closes con whichever path was taken; btnUpdate_Click opens it again for the
                // save.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                // These headers mark the response as already expired and uncached, so returning to
                // the page reloads the current settings instead of a cached copy.
                Response.Buffer = true;
                Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
                Response.Expires = 0;
                Response.CacheControl = "no-cache";
            }
        }

        /// <summary>
        /// Binds the distributor, file format, module type, period, file type, file extension and
        /// quantity lists, and puts a placeholder at index 0 of each. Page_Load calls it before
        /// assigning stored values. Only OdbcException is caught here; other exceptions reach the
        /// caller's catch.
        /// </summary>
        private void fillCombo()
        {
            Session["ErrorLocation"] = "Error in DistributorMaster.aspx.cs :fillCombo()";
            Session["ErrorPosition"] = "Before delete FillDropDown";
            DataSet myDataSet = new DataSet();
            string strSqlSrtDis = string.Empty;
            string strFileFormatDefault = string.Empty;
            try
            {

                // Add mode offers only distributors with no DistributorFileTypeSettings row; edit
                // mode lists them all so the stored id can be selected. Item texts read as name
                // followed by ERP code in brackets.
                if (Request.QueryString["id"] == "")
                {
                    strSqlSrtDis = "select distinct pdistributor.distributorId, pdistributor.distributor + ' ('+ ERPCODE + ')' as distributor from pdistributor where distributorid not in (select distinct distributorid from DistributorFileTypeSettings) order by distributor";
                }
                else
                {
                    strSqlSrtDis = "select distinct pdistributor.distributorId, pdistributor.distributor + ' ('+ ERPCODE + ')' as distributor from pdistributor order by distributor";
                }
                // Each list uses dmGen.FillCombo with the same connection string key; the DataSet
                // is bound straight to the control.
                DataSet myDataSetDistributor = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strSqlSrtDis);

                ddlDistributor.DataSource = myDataSetDistributor;
                
                ddlDistributor.DataTextField = "distributor";
                ddlDistributor.DataValueField = "distributorId";
                ddlDistributor.DataBind();
                // Items.Insert with a string makes an item whose value equals its text, so the
                // placeholder's value is 'Select Distributor', not an id.
                ddlDistributor.Items.Insert(0, "Select Distributor");

                myDataSet = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "",
                                       "select Distinct fileformatId as Id,Name,IsDefault from IMP_FileFormatMaster");

                ddlFileFormatType.DataSource = myDataSet;
                ddlFileFormatType.DataTextField = "Name";
                ddlFileFormatType.DataValueField = "Id";
                ddlFileFormatType.DataBind();
                ddlFileFormatType.Items.Insert(0, "Select FileFormatType");

                #region "To assign Default FileFormat Type to ddlFileFormatType"

                // Tables[0] is the format table just bound; with no rows the list shows only the
                // placeholder.
                if (myDataSet.Tables[0].Rows.Count > 0)
                {
                    // When several formats are flagged default, the loop leaves the last one in
                    // row order selected; when none is, the placeholder at index 0 stays selected.
                    DataRow[] drsFF = myDataSet.Tables[0].Select("IsDefault='True'");
                    if (drsFF.Length > 0)
                    {
                        foreach (DataRow drff in drsFF)
                        {
                            strFileFormatDefault = drff["Id"].ToString();

                        }
                        ddlFileFormatType.SelectedValue = strFileFormatDefault;


                    }
                    else
                        ddlFileFormatType.SelectedIndex = 0;
                }

                #endregion

                // The four remaining lists read FileTypeMaster rows of different groupId values,
                // each sorted by name, and bind Name as text and Id as value.
                ddlModuleType.DataSource = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "",
                                       "select distinct Id, name from FileTypeMaster where groupId = 'ModuleType' order by name");
                ddlModuleType.DataTextField = "Name";
                ddlModuleType.DataValueField = "id";
                ddlModuleType.DataBind();
                ddlModuleType.Items.Insert(0, "Select ModuleType");

                ddlPeriod.DataSource = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "",
                                       "select distinct Id, name from FileTypeMaster where groupId = 'Period' order by name");
                ddlPeriod.DataTextField = "Name";
                ddlPeriod.DataValueField = "id";
                ddlPeriod.DataBind();
                ddlPeriod.Items.Insert(0, "Select Period");


                ddlFileType.DataSource = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "",
                                       "select distinct Id, name from FileTypeMaster where groupId = 'FileType' order by name");
                ddlFileType.DataTextField = "Name";
                ddlFileType.DataValueField = "id";
                ddlFileType.DataBind();
                ddlFileType.Items.Insert(0, "Select FileType");

                ddlFileExtension.DataSource = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "",
                                       "select distinct Id, name from FileTypeMaster where groupId = 'FileExtension' order by name");
                ddlFileExtension.DataTextField = "Name";
                ddlFileExtension.DataValueField = "id";
                ddlFileExtension.DataBind();
                ddlFileExtension.Items.Insert(0, "Select FileExtension");

                ddlQtyType.DataSource = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "",
                                       "select distinct Id, name from FileTypeMaster where groupId = 'QtyType' order by name");
                ddlQtyType.DataTextField = "Name";
                ddlQtyType.DataValueField = "id";
                ddlQtyType.DataBind();
                ddlQtyType.Items.Insert(0, "Select Quantity In");
            }
            catch (OdbcException eOdbc)
            {
                exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()", eOdbc.ToString());
            }

        }

        /// <summary>
        /// Recursive method, Create the TreeView with Check Boxes that
        ///   Retains the selection on Post Backs.
        /// Arguments:
        ///     xnod : XML node that will be added to the tree and its chlidren recursively examined and added.
        ///     intLevel :  integer that shows the level of the treenode that is getting added.
        /// </summary>
        /// <param name="xnod"></param>
        /// <param name="intLevel"></param>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            // Walks the node tree depth first in document order, adding the Value of each node
            // that has one. Elements have a null Value, so only nodes such as text, CDATA and
            // comments reach lbNodes; attributes are not visited. intLevel is passed down one
            // higher per level.
            XmlNode xnodWorking;
            String strNodeValue = xnod.Value;
            if (strNodeValue != null)
            {
                lbNodes.Items.Add(strNodeValue);
            }
            // Only elements are descended into; the document element passed by Page_Load is one.
            if (xnod.NodeType == XmlNodeType.Element)
            {
                if (xnod.HasChildNodes)
                {
                    // Children are visited through FirstChild and NextSibling, so their order in
                    // lbNodes follows the file.
                    xnodWorking = xnod.FirstChild;
                    while (xnodWorking != null)
                    {
                        AddWithChildren(xnodWorking, intLevel + 1);
                        xnodWorking = xnodWorking.NextSibling;
                    }
                }
            }
        }

        /// <summary>
        /// Runs before Page_Load; the button handlers must be attached here so that postback click
        /// events reach them.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // base.OnInit runs after the wiring, so the handlers are in place before the postback
            // events are raised.
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

        }

        /// <summary>
        /// Re-reads the stored item formula id and rebinds the list when the box is ticked;
        /// unticking leaves the list unchanged, and btnUpdate_Click then saves 0 for it.
        /// </summary>
        protected void chkShowOptions_CheckedChanged(object sender, EventArgs e)
        {
            // Reads from the database rather than view state, so the stored id, not an unsaved
            // choice, is reselected.
            DataSet myDataSetLinkIDs = GetButtonIds();
            int itemLinkId = 0;
            if (myDataSetLinkIDs != null && myDataSetLinkIDs.Tables.Count > 0 && myDataSetLinkIDs.Tables[0] != null && myDataSetLinkIDs.Tables[0].Rows.Count > 0)
            {
                itemLinkId = int.Parse((myDataSetLinkIDs.Tables[0].Rows[0]["ItemAutoLinkFormulaId"] != DBNull.Value) ? myDataSetLinkIDs.Tables[0].Rows[0]["ItemAutoLinkFormulaId"].ToString() : "0");
            }
            // Binding only on tick means the default or stored selection is restored each time the
            // box is turned back on.
            if (chkShowOptions.Checked == true)
            {
                BindRadioButtonList("Item", itemLinkId);
            }
        }

        /// <summary>
        /// Customer counterpart of chkShowOptions_CheckedChanged, binding RadioButtonList1 with the
        /// stored customer formula id.
        /// </summary>
        protected void chkShowOptions2_CheckedChanged(object sender, EventArgs e)
        {
            DataSet myDataSetLinkIDs = GetButtonIds();
            int customerLinkId = 0;

            if (myDataSetLinkIDs != null && myDataSetLinkIDs.Tables.Count > 0 && myDataSetLinkIDs.Tables[0] != null && myDataSetLinkIDs.Tables[0].Rows.Count > 0)
            {
                customerLinkId = int.Parse((myDataSetLinkIDs.Tables[0].Rows[0]["CustomerAutoLinkFormulaId"] != DBNull.Value) ? myDataSetLinkIDs.Tables[0].Rows[0]["CustomerAutoLinkFormulaId"].ToString() : "0");
            }
            if (chkShowOptions2.Checked == true)
            {
                BindRadioButtonList("Customer", customerLinkId);
            }
        }

        /// <summary>
        /// Supplier counterpart of chkShowOptions_CheckedChanged, binding RadioButtonList2 with the
        /// stored supplier formula id.
        /// </summary>
        protected void chkShowOptions3_CheckedChanged(object sender, EventArgs e)
        {
            DataSet myDataSetLinkIDs = GetButtonIds();
            int supplierLinkId = 0;
            if (myDataSetLinkIDs != null && myDataSetLinkIDs.Tables.Count > 0 && myDataSetLinkIDs.Tables[0] != null && myDataSetLinkIDs.Tables[0].Rows.Count > 0)
            {
                supplierLinkId = int.Parse((myDataSetLinkIDs.Tables[0].Rows[0]["SupplierAutoLinkFormulaId"] != DBNull.Value) ? myDataSetLinkIDs.Tables[0].Rows[0]["SupplierAutoLinkFormulaId"].ToString() : "0");
            }
            if (chkShowOptions3.Checked == true)
            {
                BindRadioButtonList("Supplier", supplierLinkId);
            }
        }

        /// <summary>
        /// Fetches the three stored formula ids for the ID distributor on its own connection, which
        /// Fill opens and closes itself. An empty table means no settings row, and callers treat
        /// that as id 0.
        /// </summary>
        public DataSet GetButtonIds()
        {
            string query = @"select ItemAutoLinkFormulaId,CustomerAutoLinkFormulaId,SupplierAutoLinkFormulaId from DistributorFileTypeSettings where distributorid = ?";
            string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
            DataSet myDataSetLinkIds = new DataSet();
            using (OdbcConnection connection = new OdbcConnection(connectionString))
            {
                using (OdbcCommand command = new OdbcCommand(query, connection))
                {
                    // The ? marker is bound by position, so the parameter name given here has no
                    // effect.
                    command.Parameters.AddWithValue("?", Request.QueryString["id"]);
                    using (OdbcDataAdapter dataAdapter = new OdbcDataAdapter(command))
                    {
                        dataAdapter.Fill(myDataSetLinkIds);
                    }
                }
            }
            return myDataSetLinkIds;
        }

        /// <summary>
        /// Binds one of three dropdowns, chosen by type. A positive id selects that stored formula
        /// and must exist among the rows bound for that type; 0 selects the first IsDefault row. An
        /// empty formula table disables the matching show-option box. Example: id 0 with rows (3,
        /// False) and (5, True) selects 5.
        /// </summary>
        private void BindRadioButtonList(string type, int id)
        {

            DataTable dataTable = GetRadioButtonData(type);

            // GetRadioButtonData always returns a table, so this test passes and only the row
            // count decides the fallback.
            if (dataTable != null)
            {
                if (type == "Item")
                {
                    rblOptions.DataSource = dataTable;
                    rblOptions.DataTextField = "ColumnCombinationForlinking";
                    rblOptions.DataValueField = "id";
                    rblOptions.DataBind();
                    // A stored id takes priority over the default flag.
                    if (id > 0)
                    {
                        rblOptions.SelectedValue = id.ToString();
                    }
                    else
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            foreach (DataRow row in dataTable.Rows)
                            {

                                // ToString of a bit column gives 'True' or 'False', so this text
                                // comparison is case-sensitive.
                                if (row["IsDefault"].ToString() == "True")
                                {
                                    rblOptions.SelectedValue = row["id"].ToString();
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // No formulas of this type exist, so the item option box is disabled;
                            // the customer and supplier branches below follow the same rule.
                            chkShowOptions.Enabled = false;
                        }
                    }
                }
                if (type == "Customer")
                {
                    RadioButtonList1.DataSource = dataTable;
                    RadioButtonList1.DataTextField = "ColumnCombinationForlinking";
                    RadioButtonList1.DataValueField = "id";
                    RadioButtonList1.DataBind();
                    if (id > 0)
                    {
                        RadioButtonList1.SelectedValue = id.ToString();
                    }
                    else
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            foreach (DataRow row in dataTable.Rows)
                            {

                                if (row["IsDefault"].ToString() == "True")
                                {
                                    RadioButtonList1.SelectedValue = row["id"].ToString();
                                    break;
                                }
                            }
                        }
                        else
                        {
                            chkShowOptions2.Enabled = false;
                        }

                    }
                }
                if (type == "Supplier")
                {
                    RadioButtonList2.DataSource = dataTable;
                    RadioButtonList2.DataTextField = "ColumnCombinationForlinking";
                    RadioButtonList2.DataValueField = "id";
                    RadioButtonList2.DataBind();
                    if (id > 0)
                    {
                        RadioButtonList2.SelectedValue = id.ToString();
                    }
                    else
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            foreach (DataRow row in dataTable.Rows)
                            {

                                if (row["IsDefault"].ToString() == "True")
                                {
                                    RadioButtonList2.SelectedValue = row["id"].ToString();
                                    break;
                                }
                            }
                        }
                        else
                        {
                            chkShowOptions3.Enabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only 'Item', 'Customer' and 'Supplier' produce a query, and every call in this class
        /// passes one of them.
        /// </summary>
        private DataTable GetRadioButtonData(string type)
        {
            string query = "";

            if (type == "Item")
            {
                query = @"select id,ColumnCombinationForlinking,IsDefault from IMP_AutoLinkFormula where MasterType='Item'";

            }
            if (type == "Customer")
            {
                query = @"select id,ColumnCombinationForlinking,IsDefault from IMP_AutoLinkFormula where MasterType='Customer'";
            }
            if (type == "Supplier")
            {
                // Supplier formulas are stored under MasterType 'CSupplier', not 'Supplier'.
                query = @"select id,ColumnCombinationForlinking,IsDefault from IMP_AutoLinkFormula where MasterType='CSupplier'";
            }


            string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
            using (OdbcConnection connection = new OdbcConnection(connectionString))
            {
                using (OdbcCommand command = new OdbcCommand(query, connection))
                {
                    // The connection is opened here and released by the using blocks, after the
                    // table has been filled.
                    connection.Open();
                    using (OdbcDataAdapter dataAdapter = new OdbcDataAdapter(command))
                    {
                        DataTable dataTable = new DataTable();
                        dataAdapter.Fill(dataTable);
                        return dataTable;
                    }
                }
            }
        }

        /// <summary>
        /// Saves the form in a fixed order: remark validation, main settings insert or update, one
        /// update per column checkbox, audit log, closing stock sync, then a disable-log row when
        /// the flag changed. Any exception stops the remaining steps, is passed to WriteToLog and
        /// shows 'Error while saving data'; statements already executed stay, since no transaction
        /// is used.
        /// </summary>
        private void btnUpdate_Click(object sender, System.EventArgs e)
        {
            string strTemp = "";
            char cTempIsDifferentialImport = '0';
            bool IsDisableImporting = false;
            int intDistributorID = 0;
            string strImportingRemark = string.Empty;
            // Returns before the try, so the finally block that closes the window is not reached
            // for a refused user.
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // Both labels are cleared first, because the finally block closes the window only
                // when both are still empty.
                lblErrorMsg.Text = "";
                errLabel.Text = "";
                // Session holds the flag as loaded on the first request; if it is missing, the
                // field keeps false.
                if (Session["DisableImporting"] != null)
                {
                    DisableImportingState = (bool)Session["DisableImporting"];
                }

                #region "Validation for Remark on Disable importing"

                    // Previous remark from the first load; a blank or missing value leaves
                    // strImportingRemark empty.
                    if (Session["ImportingRemark"] != null && !string.IsNullOrWhiteSpace(Session["ImportingRemark"].ToString()))
                {
                    strImportingRemark = Session["ImportingRemark"].ToString();
                }

                // IsDisableImporting is the value saved to both DistributorFileTypeSettings and
                // the disable log.
                if (ChkDisableImporting.Checked)
                {
                    IsDisableImporting = true;
                }


                // A remark is required only when the disable flag changed, in either direction.
                // Checks run in order: same as the last remark, empty, shorter than 10 characters
                // after trimming. With no earlier remark and an empty box, the first check fires
                // because '' equals '', so the 'same as previous' message appears.
                if (DisableImportingState != ChkDisableImporting.Checked)
                {
                    if (strImportingRemark.Equals(txtRemarksReasonforDisableImporting.Text.Trim()))
                    {
                        // Setting lblErrorMsg makes the finally block skip the closing scripts, so
                        // the window stays open for correction.
                        lblErrorMsg.Text = "Remark should not be same as previous one. Please enter valid remark.";
                        lblErrorMsg.Font.Size = 10;
                        lblErrorMsg.ForeColor = Color.Red;
                        txtRemarksReasonforDisableImporting.Focus();
                        return;
                    }
                    else if (string.IsNullOrEmpty(txtRemarksReasonforDisableImporting.Text.Trim()))
                    {
                        lblErrorMsg.Text = "Please enter a remark if you have checked 'Disable importing'";
                        lblErrorMsg.Font.Size = 10;
                        lblErrorMsg.ForeColor = Color.Red;
                        txtRemarksReasonforDisableImporting.Focus();
                        return;
                    }
                    else if (txtRemarksReasonforDisableImporting.Text.ToString().Trim().Length < 10)
                    {
                        lblErrorMsg.Text = "Remark minimum length is >= 10 characters";
                        lblErrorMsg.Font.Size = 10;
                        lblErrorMsg.ForeColor = Color.Red;
                        txtRemarksReasonforDisableImporting.Focus();
                        return;
                    }
                }
                #endregion

                // This local cm hides the field and uses the field con, which Page_Load of this
                // same request created and closed.
                OdbcCommand cm = new OdbcCommand();
                cm.Connection = con;
                // con was closed by Page_Load's finally, so it must be opened again here before
                // any command runs.
                con.Open();

                // Differential import is passed as the character '1' or '0'.
                if (chkIsDifferentialImport.Checked)
                    cTempIsDifferentialImport = '1';
                else
                    cTempIsDifferentialImport = '0';

                /// <summary>
                /// cm-Odbc command object
                /// cTempIsDifferentialImport-Checking the Differential Import status
                /// rbtlNamingconv-Assigning naming convention to the file
                /// </summary>
                if (rbtlNamingConv.SelectedValue == "2")
                {
                    // strNaming holds the convention of the current request; neither branch runs
                    // when no convention is selected.
                    strNaming = "2";
                }
                if (rbtlNamingConv.SelectedValue == "1")
                {
                    strNaming = "1";
                }
                #region "File Sequence Split"
                // Selected positions of chklFiles pick entries from both arrays by index:
                // convention 1 appends the short code, convention 2 the long word, and cntFiles
                // counts the picks. Example: positions 0 and 8 under convention 1 give 'PR,RT,'
                // and cntFiles 2. With no convention, cntFiles still counts but nothing is
                // appended.
                String[] strSplitsFileSequence = FileSequence.Split(',');
                String[] strSplitsFileSequenceOld = FileSequenceOld.Split(',');

                for (int splits = 0; splits < strSplitsFileSequence.Length; splits++)
                {
                    // chklFiles needs at least nine items, or this indexer throws.
                    if (chklFiles.Items[splits].Selected)
                    {
                        if (strNaming == "1")
                        {
                            strFileSequence = strFileSequence + strSplitsFileSequenceOld[splits].ToString() + ",";
                        }
                        if (strNaming == "2")
                        {
                            strFileSequence = strFileSequence + strSplitsFileSequence[splits].ToString() + ",";
                        }
                        cntFiles++;

                    }
                }
                #endregion

                #region "Get Ids"
                // An unticked show-option box stores 0, the same value Page_Load reads as no
                // formula.
                string itemLinkId = "0";
                string customerLinkId = "0";
                string supplierLinkId = "0";
                if (chkShowOptions.Checked == true)
                {
                    itemLinkId = rblOptions.SelectedValue;
                }
                if (chkShowOptions2.Checked == true)
                {
                    customerLinkId = RadioButtonList1.SelectedValue;
                }
                if (chkShowOptions3.Checked == true)
                {
                    supplierLinkId = RadioButtonList2.SelectedValue;
                }
                #endregion

                // Add mode takes the distributor from the dropdown; edit mode, below, checks
                // whether a settings row exists and then updates it or inserts one.
                if (Request.QueryString["ID"] == "")
                {
                    // Kept for the disable log; the placeholder text makes Convert.ToInt32 throw,
                    // and the catch then shows the error label.
                    intDistributorID = Convert.ToInt32(ddlDistributor.SelectedValue);
                    // ODBC binds ? markers by position, not by name, so the Add calls below must
                    // keep the same order as the column list.
                    cm.CommandText = "Insert Into DistributorFileTypeSettings (Distributorid, ModuleType, FileType, FileExtension, DateFormat, Period, Voucherdate, SaleQuantity, QtyType, namingConvension, NoOfFiles, FileSequence,DatePeriodKey,IsDifferentialImport,FileReceive,FileNotReceive,IsNotForIssueCreation,FileFormatId,DisableImporting,ItemAutoLinkFormulaId,CustomerAutoLinkFormulaId,SupplierAutoLinkFormulaId)  Values (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
                    cm.Parameters.Add(new OdbcParameter("Distributorid", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                    cm.Parameters.Add(new OdbcParameter("ModuleType", OdbcType.SmallInt)).Value = ddlModuleType.SelectedValue;
                    cm.Parameters.Add(new OdbcParameter("FileType", OdbcType.VarChar)).Value = ddlFileType.SelectedValue;
                    cm.Parameters.Add(new OdbcParameter("FileExtension", OdbcType.VarChar)).Value = ddlFileExtension.SelectedValue;
                    cm.Parameters.Add(new OdbcParameter("DateFormat", OdbcType.VarChar)).Value = txtDateFormat.Text;
                    cm.Parameters.Add(new OdbcParameter("Period", OdbcType.VarChar)).Value = ddlPeriod.SelectedValue;
                    cm.Parameters.Add(new OdbcParameter("Voucherdate", OdbcType.VarChar)).Value = "true";
                    cm.Parameters.Add(new OdbcParameter("SaleQuantity", OdbcType.VarChar)).Value = "true";
                    cm.Parameters.Add(new OdbcParameter("QtyType", OdbcType.VarChar)).Value = ddlQtyType.SelectedValue;
                    cm.Parameters.Add(new OdbcParameter("namingConvension", OdbcType.VarChar)).Value = rbtlNamingConv.SelectedValue;
                    cm.Parameters.Add(new OdbcParameter("NoOfFiles", OdbcType.VarChar)).Value = cntFiles.ToString();
                    // Substring drops the trailing comma. With no file selected, strFileSequence
                    // is empty, Substring(0, -1) throws, and the save stops with the error label.
                    cm.Parameters.Add(new OdbcParameter("FileSequence", OdbcType.VarChar)).Value = strFileSequence.Substring(0, strFileSequence.Length - 1);
                    cm.Parameters.Add(new OdbcParameter("DatePeriodKey", OdbcType.VarChar)).Value = ddlDatePeriodKey.SelectedValue;
                    // The flag goes in as '1' or '0', and the three alert flags below as booleans.
                    cm.Parameters.Add(new OdbcParameter("IsDifferentialImport", OdbcType.VarChar)).Value = cTempIsDifferentialImport;
                    cm.Parameters.Add(new OdbcParameter("FileReceive", OdbcType.VarChar)).Value = ChkFileReceiveAlert.Checked;
                    cm.Parameters.Add(new OdbcParameter("FileNotReceive", OdbcType.VarChar)).Value = ChkFileNotReceiveAlert.Checked;
                    cm.Parameters.Add(new OdbcParameter("IsNotForIssueCreation", OdbcType.VarChar)).Value = ChkNotForIssueCreation.Checked;
                    cm.Parameters.Add(new OdbcParameter("FileFormatId", OdbcType.SmallInt)).Value = ddlFileFormatType.SelectedValue;
                    cm.Parameters.Add(new OdbcParameter("DisableImporting", OdbcType.Bit)).Value = IsDisableImporting;
                    cm.Parameters.Add(new OdbcParameter("ItemAutoLinkFormulaId", OdbcType.SmallInt)).Value = itemLinkId;
                    cm.Parameters.Add(new OdbcParameter("CustomerAutoLinkFormulaId", OdbcType.SmallInt)).Value = customerLinkId;
                    cm.Parameters.Add(new OdbcParameter("SupplierAutoLinkFormulaId", OdbcType.SmallInt)).Value = supplierLinkId;

                    cm.ExecuteNonQuery();
                    // Audit text of the inserted values, followed by each column flag from the
                    // loop below.
                    valuesAfterOperation = "Inserted Into DistributorFileTypeSettings values (" + ddlDistributor.SelectedValue + "," + ddlModuleType.SelectedValue + "," + ddlFileType.SelectedValue
                    + "," + ddlFileExtension.SelectedValue + "," + txtDateFormat.Text + "," + ddlPeriod.SelectedValue + ",true,true,"
                    + ddlQtyType.SelectedValue + "," + rbtlNamingConv.SelectedValue + "," + cntFiles.ToString() + "," + FileSequence + "," + cTempIsDifferentialImport + "," + ChkFileReceiveAlert.Checked + "," + ChkFileNotReceiveAlert.Checked + "," + ChkNotForIssueCreation.Checked + "," + ddlFileFormatType.SelectedValue + "," + IsDisableImporting + ") columns : ";
                    for (int i = 0; i < chkLstColumns.Items.Count; i++)
                    {
                        if (chkLstColumns.Items[i].Selected == true)
                        {
                            // Each column flag is written by its own UPDATE whose column name is
                            // the checkbox text; the stored values are the strings 'true' and
                            // 'false'.
                            cm.CommandText = "UPDATE DistributorFileTypeSettings Set " + chkLstColumns.Items[i].Text + "='true' where DistributorId = ?";
                            cm.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                            cm.ExecuteNonQuery();
                            valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=true, ";
                        }
                        else
                        {
                            cm.CommandText = "UPDATE DistributorFileTypeSettings Set " + chkLstColumns.Items[i].Text + "='false' where DistributorId = ?";
                            cm.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                            cm.ExecuteNonQuery();
                            valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=false, ";
                        }
                    }
                    // The add path writes one audit entry holding the inserted values and column
                    // flags.
                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
                else
                {

                    // Checks for an existing settings row. When there is none, ExecuteScalar
                    // returns null, Convert.ToInt32 turns that into 0, and the else branch inserts
                    // instead.
                    OdbcCommand cmd = new OdbcCommand("select Distributorid from DistributorFileTypeSettings where distributorid=?", con);
                    cmd.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                    string strReturn = (string)cmd.ExecuteScalar();
                    intDistributorID = Convert.ToInt32(strReturn);

                    if (strReturn != "" && strReturn != null)
                    {
                        // Same positional rule as the insert: nineteen SET values followed by the
                        // Distributorid key, which comes from the ID query value.
                        cm.CommandText = "UPDATE DistributorFileTypeSettings Set ModuleType=?,FileType=?,Period=?,QtyType= ?,FileExtension= ?,NamingConvension=?,FileSequence= ?,DateFormat=?,NoOfFiles= ?,DatePeriodKey= ? , IsDifferentialImport=?,FileReceive=?,FileNotReceive=?,IsNotForIssueCreation=?,FileFormatId=?,DisableImporting=?,ItemAutoLinkFormulaId = ?, CustomerAutoLinkFormulaId = ?,SupplierAutoLinkFormulaId = ?  where Distributorid=?";
                        cm.Parameters.Add(new OdbcParameter("ModuleType", OdbcType.SmallInt)).Value = ddlModuleType.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("FileType", OdbcType.VarChar)).Value = ddlFileType.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("Period", OdbcType.VarChar)).Value = ddlPeriod.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("QtyType", OdbcType.VarChar)).Value = ddlQtyType.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("FileExtension", OdbcType.VarChar)).Value = ddlFileExtension.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("NamingConvension", OdbcType.VarChar)).Value = rbtlNamingConv.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("FileSequence", OdbcType.VarChar)).Value = strFileSequence.Substring(0, strFileSequence.Length - 1);
                        cm.Parameters.Add(new OdbcParameter("DateFormat", OdbcType.VarChar)).Value = txtDateFormat.Text;
                        cm.Parameters.Add(new OdbcParameter("NoOfFiles", OdbcType.VarChar)).Value = cntFiles.ToString();
                        cm.Parameters.Add(new OdbcParameter("DatePeriodKey", OdbcType.VarChar)).Value = ddlDatePeriodKey.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("IsDifferentialImport", OdbcType.VarChar)).Value = cTempIsDifferentialImport;
                        cm.Parameters.Add(new OdbcParameter("FileReceive", OdbcType.VarChar)).Value = ChkFileReceiveAlert.Checked;
                        cm.Parameters.Add(new OdbcParameter("FileNotReceive", OdbcType.VarChar)).Value = ChkFileNotReceiveAlert.Checked;
                        cm.Parameters.Add(new OdbcParameter("IsNotForIssueCreation", OdbcType.VarChar)).Value = ChkNotForIssueCreation.Checked;
                        cm.Parameters.Add(new OdbcParameter("FileFormatId", OdbcType.SmallInt)).Value = ddlFileFormatType.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("DisableImporting", OdbcType.Bit)).Value = IsDisableImporting;
                        cm.Parameters.Add(new OdbcParameter("ItemAutoLinkFormulaId", OdbcType.SmallInt)).Value = itemLinkId;
                        cm.Parameters.Add(new OdbcParameter("CustomerAutoLinkFormulaId", OdbcType.SmallInt)).Value = customerLinkId;
                        cm.Parameters.Add(new OdbcParameter("SupplierAutoLinkFormulaId", OdbcType.SmallInt)).Value = supplierLinkId;
                        cm.Parameters.Add(new OdbcParameter("Distributorid", OdbcType.VarChar)).Value = uid;


                        cm.ExecuteNonQuery();
                        /// <summary>
                        /// areaObj-Adding to AuditLog
                        /// </summary>
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        // After-values use the item texts of module type, file type, period and
                        // date key, but the raw values of the other lists.
                        valuesAfterOperation = "After Update DistributorFileTypeSettings ModuleType=" + ddlModuleType.SelectedItem.ToString() + ",FileType= " + ddlFileType.SelectedItem.ToString() + ",Period=" + ddlPeriod.SelectedItem.ToString() +
                            ",QtyType= " + ddlQtyType.SelectedValue + ",FileExtension= " + ddlFileExtension.SelectedValue + ",DatePeriodKey=" + ddlDatePeriodKey.SelectedItem.ToString() + ",IsDifferentialImport=" + cTempIsDifferentialImport +
                            ",FileReceive='" + ChkFileReceiveAlert.Checked + "',FileNotReceive='" + ChkFileNotReceiveAlert.Checked + "',IsNotForIssueCreation='" + ChkNotForIssueCreation.Checked + "',FileFormatId='" + ddlFileFormatType.SelectedValue + "',DisableImporting='" + IsDisableImporting +
                            "' where Distributorid=" + ddlDistributor.SelectedItem.ToString() + " columns : ";
                        // Parameters are cleared once; the loop then adds a single key parameter
                        // and only changes its value on later passes.
                        cm.Parameters.Clear();
                        for (int i = 0; i < chkLstColumns.Items.Count; i++)
                        {

                            if (chkLstColumns.Items[i].Selected)
                            {
                                valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=true, ";
                                cm.CommandText = "UPDATE DistributorFileTypeSettings SET " + chkLstColumns.Items[i].Text + " = 'true' WHERE DistributorId = ?";
                            }
                            else
                            {
                                valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=false, ";
                                cm.CommandText = "UPDATE DistributorFileTypeSettings SET " + chkLstColumns.Items[i].Text + " = 'false' WHERE DistributorId = ?";
                            }
                            if (cm.Parameters.Count == 0)
                            {
                                cm.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                            }
                            else
                            {
                                cm.Parameters[0].Value = ddlDistributor.SelectedValue;
                            }
                            cm.ExecuteNonQuery();
                            valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=" + (chkLstColumns.Items[i].Selected ? "true" : "false" ) + ", ";
                        }
                    }
                    else
                    {
                        // TryParse leaves 0 when the dropdown value is not numeric, and that 0
                        // goes to the disable log.
                        int.TryParse(ddlDistributor.SelectedValue, out intDistributorID);
                        cm.CommandText = "Insert Into DistributorFileTypeSettings (Distributorid, ModuleType, FileType, FileExtension, DateFormat, Period, Voucherdate, SaleQuantity, QtyType, namingConvension, NoOfFiles, FileSequence, DatePeriodKey,IsDifferentialImport,FileReceive,FileNotReceive,IsNotForIssueCreation,FileFormatId,DisableImporting,ItemAutoLinkFormulaId,CustomerAutoLinkFormulaId,SupplierAutoLinkFormulaId)  Values (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
                        cm.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("ModuleType", OdbcType.SmallInt)).Value = ddlModuleType.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("FileType", OdbcType.VarChar)).Value = ddlFileType.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("FileExtension", OdbcType.VarChar)).Value = ddlFileExtension.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("DateFormat", OdbcType.VarChar)).Value = txtDateFormat.Text;
                        cm.Parameters.Add(new OdbcParameter("Period", OdbcType.SmallInt)).Value = ddlPeriod.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("Voucherdate", OdbcType.VarChar)).Value = "true";
                        cm.Parameters.Add(new OdbcParameter("SaleQuantity", OdbcType.VarChar)).Value = "true";
                        cm.Parameters.Add(new OdbcParameter("QtyType", OdbcType.SmallInt)).Value = ddlQtyType.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("namingConvension", OdbcType.VarChar)).Value = rbtlNamingConv.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("NoOfFiles", OdbcType.SmallInt)).Value = cntFiles.ToString();
                        cm.Parameters.Add(new OdbcParameter("FileSequence", OdbcType.VarChar)).Value = strFileSequence.Substring(0, strFileSequence.Length - 1);
                        cm.Parameters.Add(new OdbcParameter("DatePeriodKey", OdbcType.VarChar)).Value = ddlDatePeriodKey.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("IsDifferentialImport", OdbcType.VarChar)).Value = cTempIsDifferentialImport;
                        cm.Parameters.Add(new OdbcParameter("FileReceive", OdbcType.VarChar)).Value = ChkFileReceiveAlert.Checked;
                        cm.Parameters.Add(new OdbcParameter("FileNotReceive", OdbcType.VarChar)).Value = ChkFileNotReceiveAlert.Checked;
                        cm.Parameters.Add(new OdbcParameter("IsNotForIssueCreation", OdbcType.VarChar)).Value = ChkNotForIssueCreation.Checked;
                        cm.Parameters.Add(new OdbcParameter("FileFormatId", OdbcType.SmallInt)).Value = ddlFileFormatType.SelectedValue;
                        cm.Parameters.Add(new OdbcParameter("DisableImporting", OdbcType.Bit)).Value = IsDisableImporting;
                        cm.Parameters.Add(new OdbcParameter("ItemAutoLinkFormulaId", OdbcType.SmallInt)).Value = itemLinkId;
                        cm.Parameters.Add(new OdbcParameter("CustomerAutoLinkFormulaId", OdbcType.SmallInt)).Value = customerLinkId;
                        cm.Parameters.Add(new OdbcParameter("SupplierAutoLinkFormulaId", OdbcType.SmallInt)).Value = supplierLinkId;
                        // This insert covers an edit-mode distributor that had no settings row
                        // yet, which matches the add wording Page_Load showed for it.
                        cm.ExecuteNonQuery();
                        valuesAfterOperation = "Inserted Into DistributorFileTypeSettings values (" + ddlDistributor.SelectedValue + "," + ddlModuleType.SelectedValue + "," + ddlFileType.SelectedValue
                        + "," + ddlFileExtension.SelectedValue + "," + txtDateFormat.Text + "," + ddlPeriod.SelectedValue + ",true,true,"
                        + ddlQtyType.SelectedValue + "," + rbtlNamingConv.SelectedValue + "," + cntFiles.ToString() + "," + FileSequence + "," + Convert.ToString(ddlDatePeriodKey.SelectedValue) + "," + cTempIsDifferentialImport + "," + ChkFileReceiveAlert.Checked + "," + ChkFileNotReceiveAlert.Checked + "," + ChkNotForIssueCreation.Checked + "," + ddlFileFormatType.SelectedValue + "," + IsDisableImporting + " ) columns : " ;
                        for (int i = 0; i < chkLstColumns.Items.Count; i++)
                        {
                            if (chkLstColumns.Items[i].Selected == true)
                            {
                                cm.CommandText = "UPDATE DistributorFileTypeSettings Set " + chkLstColumns.Items[i].Text + "='true' where DistributorId = ?";
                                cm.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                                cm.ExecuteNonQuery();
                                valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=true, ";
                            }
                            else
                            {
                                cm.CommandText = "UPDATE DistributorFileTypeSettings Set " + chkLstColumns.Items[i].Text + "='false' where DistributorId = ?";
                                cm.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                                cm.ExecuteNonQuery();
                                valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=false, ";
                                cm.ExecuteNonQuery();
                            }
                        }
                    }
                    // Runs for both edit sub-branches and records the after-values built above.
                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                }
                /// <summary>
                /// cm.CommandText-For checking the closing stock is posted or not
                /// strTemp-query string
                /// chkIsPostClosingStock-checkbox used for posting the closing stock
                /// </summary>
                if (chkIsPostClosingStock.Checked)
                {
                    // The closing-stock checkbox is mirrored into ClosingStockDistributors: when
                    // ticked, a row is inserted if none exists, or else its two flags are updated;
                    // when unticked, an existing row is deleted.
                    string strClosingStock = " select Distributorid from ClosingStockDistributors where Distributorid=?";
                    OdbcCommand cmdClosingStock = new OdbcCommand(strClosingStock);
                    cmdClosingStock.Parameters.Add(new OdbcParameter("Distributorid", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;                    
                    // ReturnScaler uses its own connection, so con stays free for the commands
                    // that follow.
                    string strDistId = ReturnScaler(strConn, cmdClosingStock);
                    

                    // An empty result means no row exists yet for this distributor.
                    if (string.IsNullOrEmpty(strDistId))
                    {
                        strTemp = "Insert Into ClosingStockDistributors (Distributorid, InsertedDate,IsCompanyPurchase,IsTPWisePosting)  Values (?,?,?,?)";

                        cm.CommandText = strTemp;
                        cm.Parameters.Clear();
                        cm.Parameters.AddWithValue("Distributorid", ddlDistributor.SelectedValue);
                        // InsertedDate is sent as day/abbreviated month/year text, and the two
                        // flags as 'True' or 'False' strings from bool.ToString.
                        cm.Parameters.AddWithValue("InsertedDate", DateTime.Now.Date.ToString("dd/MMM/yyyy"));
                        cm.Parameters.AddWithValue("IsCompanyPurchase", chkIsCompanyPurchase.Checked.ToString());
                        cm.Parameters.AddWithValue("IsTPWisePosting", chkIsTPWisePosting.Checked.ToString());
                        cm.ExecuteNonQuery();
                        valuesAfterOperation = valuesAfterOperation + " Inserted Into ClosingStockDistributors values (" + ddlDistributor.SelectedValue + "," + System.DateTime.Now.Date + ")  ";
                    }
                    else
                    {
                        // Parameters are cleared first because cm still carries those of the
                        // settings statements; the order matches the three ? markers.
                        cm.CommandText = "update ClosingStockDistributors set IsCompanyPurchase =  ?,  IsTPWisePosting = ? where distributorid= ?";
                        cm.Parameters.Clear();
                        cm.Parameters.AddWithValue("IsCompanyPurchase", chkIsCompanyPurchase.Checked.ToString());
                        cm.Parameters.AddWithValue("IsTPWisePosting", chkIsTPWisePosting.Checked.ToString());
                        cm.Parameters.AddWithValue("distributorid", ddlDistributor.SelectedValue);
                        cm.ExecuteNonQuery();
                        valuesAfterOperation = valuesAfterOperation + " Update Into ClosingStockDistributors IsCompanyPurchase = '" + chkIsCompanyPurchase.Checked.ToString() + "',  IsTPWisePosting = '" + chkIsTPWisePosting.Checked.ToString() + "'  ";
                    }
                }
                else
                {
                    string strDist = "select Distributorid from ClosingStockDistributors where Distributorid=?";
                    OdbcCommand cmdDist = new OdbcCommand(strDist);
                    cmdDist.Parameters.Add(new OdbcParameter("Distributorid", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;                    
                    string strDistId = ReturnScaler(strConn, cmdDist);
                    if (!string.IsNullOrEmpty(strDistId))
                    {
                        // Deletes the closing-stock row only after the lookup confirmed one
                        // exists.
                        cm.CommandText = "Delete ClosingStockDistributors where Distributorid= ?";
                        cm.Parameters.Add(new OdbcParameter("Distributorid", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                        cm.ExecuteNonQuery();
                        valuesAfterOperation = valuesAfterOperation + " Delete ClosingStockDistributors where Distributorid=" + ddlDistributor.SelectedValue + "  ";
                    }
                }

                // A log row is written only when the flag differs from the loaded state. ActionBy
                // needs a numeric LoginId; otherwise Convert.ToInt32 throws, and the error label
                // appears after the settings were already saved.
                if (ChkDisableImporting.Checked != DisableImportingState)
                {
                    strTemp = string.Empty;
                    strTemp = @"Insert into DistributorImportingDisable_Log(DistributorId,DisableStatus,Remark,ActionBy,InsertedDateTime) Values (?,?,?,?,?)";
                    OdbcCommand cmd2 = new OdbcCommand(strTemp, con);
                    // intDistributorID comes from the dropdown in add mode, from the existing-row
                    // lookup in edit mode, or from TryParse in the edit-insert case.
                    cmd2.Parameters.Add(new OdbcParameter("Distributorid", OdbcType.Int)).Value = intDistributorID;
                    cmd2.Parameters.Add(new OdbcParameter("DisableStatus", OdbcType.Bit)).Value = IsDisableImporting;
                    cmd2.Parameters.Add(new OdbcParameter("Remark", OdbcType.VarChar)).Value = txtRemarksReasonforDisableImporting.Text.Trim();
                    cmd2.Parameters.Add(new OdbcParameter("ActionBy", OdbcType.Int)).Value = Convert.ToInt32(strLoginId) ;
                    cmd2.Parameters.Add(new OdbcParameter("InsertedDateTime", OdbcType.DateTime)).Value = DateTime.Now;
                    cmd2.ExecuteNonQuery();
                }

                /// <summary>
                /// Close the connection
                /// </summary>
                con.Close();
                // The snapshot is dropped after a successful save so that a later save cannot
                // reuse it.
                Session.Remove("valuesBeforeOperation");
            }
            catch (Exception ex)
            {
                // Setting errLabel also keeps the window open, because the finally block checks
                // it.
                exp.WriteToLog("DistributorSettingsDetails:btnUpdate_Click() event", ex.ToString());
                errLabel.Text = "Error while saving data";
                errLabel.Font.Size = 10;
                errLabel.ForeColor = Color.Red;
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                
                // Only an error-free save closes the window. The scripts click btnCancel and
                // btnSelectedRecord on the opener page and then close this window; if the opener
                // lacks either element, that script fails in the browser.
                if (errLabel.Text == "" && lblErrorMsg.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnCancel').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
            }
        }
        /// <summary>
        /// Close button event closes the window
        /// </summary>

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Closes the window on the client without saving and drops the audit snapshot kept for
            // the edit path.
            string script = "<script language='javascript'> {self.close();} </script>";
            Response.Write(script);
            Session.Remove("valuesBeforeOperation");
        }

        private void GetScript(string contents)
        {
            // Opens a new window and navigates it to contents, which is placed inside a JavaScript
            // string literal as given.
            string str = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=400,height=200,left=280,top=220');mywin.location.href='" + contents + "';mywin.focus();</script>";
            Response.Write(str);
        }
        /// <summary>
        /// Opens the add page for the BRANCH group with an empty ID through GetScript.
        /// </summary>
        private void btnAddBranch_Click(object sender, EventArgs e)
        {
            string str = "AddNew.aspx?Group=BRANCH&ID=";
            GetScript(str);
        }

        /// <summary>
        /// Opens the add page for the AREA group with an empty ID through GetScript.
        /// </summary>
        private void btnAddArea_Click(object sender, EventArgs e)
        {
            string str = "AddNewArea.aspx?Group=AREA&ID=";
            GetScript(str);
        }
        /// <summary>
        /// Enforces two rules on the column checkboxes each time the selection changes: the challan
        /// entries are usable only while VOUCHER is selected, and Brand and Item cannot be chosen
        /// together.
        /// </summary>
        protected void chkLstColumns_SelectedIndexChanged(object sender, EventArgs e)
        {
            errLabel.Text = "";
            bool brand = false, item = false, voucher = false;
            foreach (ListItem li in chkLstColumns.Items)
            {
                // Values are compared in upper case, so the stored ControlId casing does not
                // matter.
                if (li.Selected == true)
                {
                    if (li.Value.ToUpper() == "BRAND")
                    {
                        brand = true;
                    }
                    if (li.Value.ToUpper() == "ITEM")
                    {
                        item = true;
                    }
                    if (li.Value.ToUpper() == "VOUCHER")
                    {
                        voucher = true;
                    }
                }
            }
            // With VOUCHER selected, both challan entries become selectable without being ticked.
            if (voucher)
            {
                foreach (ListItem li in chkLstColumns.Items)
                {
                    if (li.Value.ToUpper() == "CHALAN")
                    {
                        li.Enabled = true;
                    }
                    if (li.Value.ToUpper() == "CHALANDATE")
                    {
                        li.Enabled = true;
                    }
                }
            }
            else
            {
                // Without VOUCHER, the challan entries are both disabled and unticked, so the save
                // writes false for them.
                foreach (ListItem li in chkLstColumns.Items)
                {
                    if (li.Value.ToUpper() == "CHALAN")
                    {
                        li.Enabled = false;
                        li.Selected = false;
                    }
                    if (li.Value.ToUpper() == "CHALANDATE")
                    {
                        li.Enabled = false;
                        li.Selected = false;
                    }
                }
            }
            // Brand and Item together are refused by disabling btnUpdate. On the next postback
            // Page_Load enables the button again from the role entries before this handler runs
            // and rechecks the rule.
            if (brand)
            {
                if (item)
                {
                    errLabel.Text = "Select either Brand or Item";
                    btnUpdate.Enabled = false;
                }
            }
        }
        /// <summary>
        /// Opens a connection for this one command with no timeout (0), and returns the first
        /// column of the first row as text. A NULL value, no row, or an OdbcException all give ''.
        /// The caller's command has its Connection replaced.
        /// </summary>
        public string ReturnScaler(string connectionString, OdbcCommand cmd)
        {
            string sResult = "";
            OdbcConnection con = new OdbcConnection(connectionString);
            try
            {

                // Error tags in Session name this method while it runs; they are overwritten by
                // the next method that sets them.
                HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, ReturnScaler Function";
                HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
                con.Open();
                cmd.Connection = con;
                cmd.CommandTimeout = 0;
                object obj = cmd.ExecuteScalar();
                // DBNull is checked separately, because its ToString would otherwise return ''
                // indistinguishably from a missing row.
                if (obj != null && obj != DBNull.Value)
                {
                    sResult = obj.ToString();
                }

            }
            catch (OdbcException ex)
            {
                // After the exception is passed to WriteToLog, the method still returns '', so
                // callers cannot tell a failed query from an empty one.
                exp.WriteToLog("GenClass Class, ReturnScaler Function", ex.ToString() );
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
            return sResult;
        }
        /// <summary>
        /// The method gets the SubGroup value from database and returns the same
        /// </summary>
        public string AssignToDropDown(string connectionString, OdbcCommand cmd)
        {

            // Runs the caller's command on a new connection and reads the SubGroupId column
            // through the reader. '' is returned when the query has no rows, or when an
            // OdbcException is passed to WriteToLog.
            string ddlValue = "";
            OdbcConnection con = new OdbcConnection(connectionString);
            try
            {


                HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, AssignToDropDown Function";
                HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
                ddlValue = string.Empty;
                con.Open();
                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
                cmd.Connection = con;
                OdbcDataReader dr = cmd.ExecuteReader();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
                // HasRows is the only check made before the value is read; an empty result keeps
                // the '' set above.
                if (dr.HasRows)
                {
                    ddlValue = dr.GetValue(dr.GetOrdinal("SubGroupId")).ToString();

                }
                con.Close();
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("GenClass Class, AssignToDropDown Function", ex.ToString());

            }
            finally
            {
                // The finally block repeats the close for paths that leave the try early through
                // an exception.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
            return ddlValue;

        }
    }
}

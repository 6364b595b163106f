/*
 * Builds Excel workbooks of customer-linking exceptions for chosen distributors, then takes a
 * filled-in copy back and turns it into CSV upload templates. The download path fills the state,
 * user and distributor lists, runs two stored procedures in btnInsertDownload_Click, and hands
 * each result table to CreateExceptionExcel, which drives Excel through COM and saves into
 * ManualExcelSheet; SaveFile later zips those workbooks. The upload path is btnValidate_Click,
 * which re-saves and reads the workbook and sorts its rows with ValidateFile, then
 * btnImportInsertCSV_Click, which builds the linking and party-master CSVs and streams them as a
 * zip. Results cross postbacks only through Session and ViewState keys, so validation must run
 * before import. The strQuery field is shared scratch text that almost every method overwrites.
 */
using CLImport;
using System;
using System.Data;
using OleDbExcel; // the OLE DB Excel providers' stand-in (stubs/OleDbExcel): Mono's System.Data.OleDb is not implemented
using System.Web.UI;
using System.IO;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using Excel = Microsoft.Office.Interop.Excel;
using System.Drawing;
using Ionic.Zip;


/// <summary>
/// To Create Inserting and Updating Template for File Import.
/// </summary>
public partial class ImportCustomerLinkingExceptionTemplate : System.Web.UI.Page
{
    #region - Decelaration Part -

    /// <summary>
    /// Used here only for database calls: ReturnScaler for single values, where an empty string is
    /// read as "no row", and FillCombo or ExecuteSQL for data sets.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Logger used by every catch block and by the trace messages. Catch blocks name their
    /// exception variable exp as well, which hides this field, so they reach the logger through
    /// this.exp.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Scratch SQL text reused by most methods. IsIDExistsInDataBase clears it on a match, so a
    /// value held here must be used before the next lookup.
    /// </summary>
    string strQuery = string.Empty;
    /// <summary>
    /// Reset from Session["UserId"] on every request in Page_Load. It feeds the area-mapping and
    /// user-hierarchy filters in GetDistributor and getUser.
    /// </summary>
    string strLoginId = string.Empty;
    /// <summary>
    /// Page fields start fresh on every request, so this is set only on first load and copied to
    /// Session, which GetDistributor reads on postbacks.
    /// </summary>
    string strActiveDistFlag = string.Empty;
    /// <summary>
    /// Quoted, comma-separated user ids such as 'U1','U2', or empty for no user filter; built by
    /// ddlUser_SelectedIndexChanged and passed to GetDistributor.
    /// </summary>
    string strUserIds = string.Empty;
    /// <summary>
    /// Issue rows gathered by ValidateFile. That method adds the four columns itself, so it can run
    /// only once per request without a duplicate-column error.
    /// </summary>
    DataTable dtIssue = new DataTable();
    /// <summary>
    /// Alphabet that ConvertToColumnName indexes; its length, 26, is the base of the column-letter
    /// conversion.
    /// </summary>
    private const string _letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

    #region [DirectoryName]
    /// <summary>
    /// Folder under the application root, passed through Server.MapPath, that receives the
    /// generated CSV files and the incorrect-data export.
    /// </summary>
    private string DirectoryName = "SelsalixTemplate//";
    #endregion [DirectoryName]

    #endregion - Decelaration Part -

    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on postbacks too, because the click handlers and query builders use strLoginId
        // without reading the session themselves.
        strLoginId = (string)Session["UserId"];
        // The labels and lists below are filled only on first load; on postbacks the controls keep
        // their contents through view state.
        if (!this.Page.IsPostBack)
        {
            lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
            string strParty = genObj.getLabelName("PARTY");
            // When this setting reads TRUE, GetDistributor offers only active distributors.
            strQuery = "select Name from settings where id='CMPActiveDistributor'";
            strActiveDistFlag = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            Session["strActiveDistFlag"] = strActiveDistFlag;
            
            // Drops the last two characters of the party label, so a label such as "Party :" gives
            // "New Party" and "Linked Party". A label shorter than two characters makes Substring
            // throw.
            rbnType.Items[0].Text = "New " + strParty.Substring(0, strParty.Length - 2);
            rbnType.Items[1].Text = "Linked " + strParty.Substring(0, strParty.Length - 2);


            // Same trim for the distributor label. When this box is ticked,
            // btnInsertDownload_Click writes one workbook per distributor instead of one in total.
            chkDistributor.Text = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " Wise";
            // The level name becomes part of column names below; a level named "Region" gives the
            // columns RegionID and Region.
            strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
            string strLevelname = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            // With no level name configured, no list is bound and ddlState keeps only the items
            // declared in markup.
            if (strLevelname != "")
            {
                strQuery = "select Name from settings where id='LinkFilter'";
                string strVal = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                // An empty LinkFilter or STATE lists area-level values; any other value lists
                // branches. GetDistributor repeats this test, so both methods read ddlState's
                // value the same way.
                if (strVal == "" || strVal == "STATE")
                {
                    lblState.Text = strLevelname + " : ";
                    // Example with level "Region": select distinct RegionID as ID,Region as NAME
                    // from AreaLevelMaster where RegionID is not null order by Region.
                    strQuery = "select distinct " + strLevelname + "ID as ID," + strLevelname + " as NAME from AreaLevelMaster where " + strLevelname + "ID is not null order by " + strLevelname;
                    DataSet dsState = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "State", strQuery);
                    ddlState.DataSource = dsState;
                    ddlState.DataTextField = "NAME";
                    ddlState.DataValueField = "ID";
                    ddlState.DataBind();
                    // Placeholder at index 0. Elsewhere SelectedIndex > 0 means a real choice, and
                    // index 0 means no state or branch filter.
                    ddlState.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select " + strLevelname));
                }
                else
                {
                    lblState.Text = "Branch : ";
                    strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                    DataSet dsState = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Branch", strQuery);
                    ddlState.DataSource = dsState;
                    ddlState.DataTextField = "NAME";
                    ddlState.DataValueField = "ID";
                    ddlState.DataBind();
                    ddlState.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select Branch"));
                }
            }

            // Runs the download-mode setup directly. Through ddlState_SelectedIndexChanged this
            // also fills the user and distributor lists for the unfiltered case.
            btnDownloadTemplate_Click(null, null);
        }
    }
    /// <summary>
    /// Select state
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Clearing the user list here means GetDistributor gets no user filter right after a
            // state change; getUser then rebinds lstUser for the new state.
            strUserIds = string.Empty;
            getUser();
            GetDistributor(strUserIds);
        }
        catch (Exception exp)
        {
            // Logs the inner exception's message when there is one, otherwise the outer message;
            // the page shows no error text.
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate.aspx.cs:In ddlState_SelectedIndexChanged() Function", exp.InnerException != null ? exp.InnerException.Message : exp.Message);
        }
    }
    /// <summary>
    /// selected user
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ddlUser_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            strUserIds = string.Empty;
            // Trace: selecting U1 and O'B gives 'U1','O''B', with a trailing comma that the step
            // below removes.
            foreach (System.Web.UI.WebControls.ListItem li in lstUser.Items)
            {
                if (li.Selected)
                {
                    strUserIds = strUserIds + "'" + EscapeSql(li.Value) + "'" + ",";
                }
            }
            // With no user selected the string stays empty and GetDistributor skips its user
            // filter.
            if (!string.IsNullOrEmpty(strUserIds))
            {
                strUserIds = strUserIds.Substring(0, strUserIds.Length - 1);
            }
            GetDistributor(strUserIds);
        }
        catch (Exception exp)
        {
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate.aspx.cs:In ddlUser_SelectedIndexChanged() Function", exp.InnerException != null ? exp.InnerException.Message : exp.Message);
        }
    }
    /// <summary>
    /// Get Distributor based on Division and selected User.
    /// </summary>
    /// <param name="strUserIds"></param>
    private void GetDistributor(string strUserIds)
    {
        try
        {
            // Any change to the distributor list invalidates a template built earlier, so the
            // export button and both messages are reset first.
            btnExport.Visible = false;
            lblCreateInsertMessage.Text = "";
            errCreateInsertLbl.Text = "";

            string strDistQuery = string.Empty;
            // Active distributors show as "Name (ERPCODE)", inactive ones as "Name (ERPCODE)
            // (Closed)"; distributorid is the bound value.
            strDistQuery = "select distributorid,case when isactive=1 then CONCAT(distributor,' (',ERPCODE,')')  else distributor +' ('+ERPcode+ ') (Closed)' end as distributor from pdistributor ";
            // Every branch keeps only distributors whose area lies under one of the login user's
            // mapped areas, matched by AreaParentId containing UserAreaId. A selected state or
            // branch narrows the list further.
            if (ddlState.SelectedIndex > 0)
            {
                strQuery = "select Name from settings where id='LinkFilter'";
                string strVal = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (strVal == "" || strVal == "STATE")
                {
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    string strLevelname = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (strLevelname != "")
                    {
                        // Example with level "State" and selected value S01: where
                        // pdistributor.StateID = 'S01', combined with the area restriction.
                        strDistQuery = strDistQuery + " where pdistributor." + strLevelname + "ID = '" + EscapeSql(ddlState.SelectedValue) + "'  and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strLoginId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                    }
                }
                else
                {
                    strDistQuery = strDistQuery + " where pdistributor.BranchID = '" + EscapeSql(ddlState.SelectedValue) + "' and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strLoginId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                }
            }
            else
            {
                strDistQuery = strDistQuery + " where pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strLoginId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) ";
            }
            // The flag cached by Page_Load is compared in upper case, so "True" and "TRUE" both
            // add the active-only filter.
            if (Convert.ToString(Session["strActiveDistFlag"]).ToUpper() == "TRUE")
            {
                strDistQuery += " and IsActive=1";
            }
            // strUserIds is already quoted, so it drops straight into the IN list; only
            // distributors linked to those users in DistributorDivisionSalesman remain.
            if (!string.IsNullOrEmpty(strUserIds))
            {
                strDistQuery = strDistQuery + " and distributorid in (select Distinct distributorid from DistributorDivisionSalesman where UserId in (" + strUserIds + ")) ";
            }

            strDistQuery += " order by distributor";
           
            // Binds distributorId as value and the formatted name as text; btnInsertDownload_Click
            // reads the selected items.
            DataSet dsDistributor = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strDistQuery);
            lstDistributor.DataSource = dsDistributor;
            lstDistributor.DataTextField = "distributor";
            lstDistributor.DataValueField = "distributorId";
            lstDistributor.DataBind();

        }
        catch (Exception exp)
        {
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate.aspx.cs:In GetDistributor() Function", exp.InnerException != null ? exp.InnerException.Message : exp.Message);
        }
    }
    /// <summary>
    /// Create Insert Template.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnInsertDownload_Click(object sender, EventArgs e)
    {
        // Both messages are cleared up front, so a failure caught at the end of this method leaves
        // the page with no message.
        errCreateInsertLbl.Text = "";
        lblCreateInsertMessage.Text = "";
        string strDistributorId = string.Empty, strDistributorName = string.Empty, createTemp = string.Empty;

        DataSet dsInsert = new DataSet();
        DataSet dsExcel = new DataSet();

        int intGroupId = 0;

        // Re-read from the session because this value is the first argument of the stored
        // procedure.
        strLoginId = (string)Session["UserId"];

        string strState = string.Empty;
        // Names of the workbooks created on this click. When any exist they go to
        // ViewState["dtFileName"] for SaveFile.
        DataTable FileDT = new DataTable();
        FileDT.Columns.Add("FileName");
        try
        {
            foreach (System.Web.UI.WebControls.ListItem li in lstUser.Items)
            {
                if (li.Selected)
                {
                    // The user ids go through EscapeSql twice and are wrapped in two quotes,
                    // because the text ends up inside a string literal that itself holds a quoted
                    // list. Trace: U1 becomes ''U1'', and once wrapped in the outer quotes the
                    // procedure receives 'U1'.
                    createTemp = createTemp + "''" + EscapeSql(EscapeSql(li.Value)) + "''" + ",";
                }
            }
            if (createTemp.Length > 0)
            {
                createTemp = createTemp.Substring(0, createTemp.Length - 1);
            }
            // Clears any list from an earlier click, so a failed run cannot offer stale files for
            // download.
            ViewState["dtFileName"] = null;
            foreach (System.Web.UI.WebControls.ListItem li in lstDistributor.Items)
            {
                if (li.Selected)
                {
                    // Distributor ids are quoted with single quotes; any double quote is doubled
                    // because the whole list is later wrapped in double quotes.
                    strDistributorId = strDistributorId + "'" + EscapeSql(li.Value).Replace("\"", "\"\"") + "'" + ",";
                    strDistributorName = strDistributorName + li.Text + ",";
                }
            }
            if (strDistributorId.Length > 0)
            {
                strDistributorId = strDistributorId.Substring(0, strDistributorId.Length - 1);
                strDistributorName = strDistributorName.Substring(0, strDistributorName.Length - 1);
                // With quoted_identifier off, T-SQL reads double-quoted text as a string literal,
                // so "'D1','D2'" reaches the procedure as the text 'D1','D2'.
                strDistributorId = "\"" + strDistributorId + "\"";
            }
            else
            {
                //for distributor - Quote remove
                strDistributorId = "\"\"";
            }

            // A real selection passes its value; the placeholder passes an empty string.
            if (ddlState.SelectedIndex > 0)
            {
                strState = ddlState.SelectedValue;
            }
            else
            {
                strState = "";
            }

            // "Linked" gives 0 and "New" gives 1; with no radio selected, intGroupId keeps its
            // initial 0.
            if (Convert.ToString(rbnType.SelectedValue) == "Linked")
            {
                intGroupId = 0;
            }
            if (Convert.ToString(rbnType.SelectedValue) == "New")
            {
                intGroupId = 1;
            }
                                                                            
            // Example call: set quoted_identifier off Exec prCustomerLinkingExceptionTemplateData
            // 'L1','S01','''U1''',"'D1'",'1'. The group id is sent as quoted text.
            strQuery = @"set quoted_identifier off Exec prCustomerLinkingExceptionTemplateData '" + EscapeSql(strLoginId) + "','"
                                                                            + EscapeSql(strState) + "','"
                                                                            + createTemp + "',"
                                                                            + strDistributorId + ",'"
                                                                            + intGroupId + "'";

            // The full statement is logged before it runs, which shows the exact parameter text
            // when the procedure fails.
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate page, btnInsertDownload_Click", strQuery);

            dsInsert = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            // The second procedure supplies the dropdown lists for the hidden Data sheet;
            // CreateExceptionExcel uses its tables by position.
            strQuery = "exec prGetCustLinkingExceptionExcelRawData";
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate page, btnInsertDownload_Click", strQuery);
            dsExcel = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

            // Expects exactly three tables: the exception rows, a one-cell fixed column count, and
            // a one-cell list of columns to hide. Any other count is reported as a fetch error.
            if (dsInsert.Tables.Count == 3)
            {
                // Parsed from the first cell of table 1. In the workbook every column from this
                // zero-based index onward is unlocked for editing.
                int FixColumnCount = Convert.ToInt32(dsInsert.Tables[1].Rows[0][0].ToString());
                // Comma-separated zero-based column indexes that CreateExceptionExcel hides, for
                // example "0,29" hides A and AD.
                string HideColumnNames = dsInsert.Tables[2].Rows[0][0].ToString();
                bool isCreated = true;
                //checking Data exits
                if (dsInsert.Tables[0].Rows.Count > 0)
                {
                    if (chkDistributor.Checked)
                    {
                        DataView view = new DataView(dsInsert.Tables[0]);
                        // ToTable(true, ...) returns the distinct Distributor_Id and
                        // Distributor_Name pairs, one per output workbook.
                        DataTable distinctValues = view.ToTable(true, "Distributor_Id", "Distributor_Name");
                        for (int i = 0; i < distinctValues.Rows.Count; i++)
                        {
                            DataTable dt = new DataTable();
                            // Name is UserName, the fixed text, the distributor name and a
                            // timestamp to the second, with an .xls extension.
                            string fileName = (string)Session["UserName"] + "_CustomerExceptionExcelTemplate_" + distinctValues.Rows[i][1].ToString() + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                            // Picks this distributor's rows from the full result by id.
                            DataRow[] result = dsInsert.Tables[0].Select(" Distributor_Id='" + distinctValues.Rows[i][0].ToString() + "'");
                            if (result.Length > 0)
                            {
                                // CopyToDataTable throws on an empty array, so it runs only when
                                // rows matched.
                                dt = result.CopyToDataTable();//Convert DataRow[] to DataTable
                            }
                            if (dt.Rows.Count > 0)
                            {

                                // Each distributor gets its own workbook; one that fails is left
                                // off the list while the others still proceed.
                                isCreated = CreateExceptionExcel(dt, FixColumnCount, fileName, HideColumnNames, dsExcel);

                                if (isCreated)
                                {
                                    FileDT.Rows.Add(fileName);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without the per-distributor option, all rows go into one workbook whose
                        // name has no distributor part.
                        string fileName = (string)Session["UserName"] + "_CustomerExceptionExcelTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                        isCreated = CreateExceptionExcel(dsInsert.Tables[0], FixColumnCount, fileName, HideColumnNames, dsExcel);

                        if (isCreated)
                        {
                            FileDT.Rows.Add(fileName);
                        }
                    }
                    #region[File_zip_create]
                    // At least one workbook saved: shows the export button and keeps the names for
                    // SaveFile.
                    if (FileDT.Rows.Count > 0)
                    {
                        lblCreateInsertMessage.Text = "Template created Succesfully.";
                        btnExport.Visible = true;

                        ViewState["dtFileName"] = FileDT;

                    }
                    else
                    {
                        errCreateInsertLbl.Text = "Error while Creating Template.";
                        btnExport.Visible = false;
                        ViewState["dtFileName"] = null;
                    }
                    #endregion[File_zip_create]
                }
                else
                {
                    // The procedure returned its three tables but no exception rows, so there is
                    // nothing to build.
                    errCreateInsertLbl.Text = "No data found.";
                    btnExport.Visible = false;
                    ViewState["dtFileName"] = null;
                }
            }
            else
            {
                errCreateInsertLbl.Text = "Error while fetching data.";
                btnExport.Visible = false;
            }
        }
        catch (Exception exp)
        {
            // Only the message is logged; the labels were cleared at the start, so the page shows
            // neither success nor error.
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate page, btnInsertDownload_Click", exp.Message);
        }
    }
    //Creates the exception workbook with a hidden Data sheet and an Exception sheet.
    private bool CreateExceptionExcel(DataTable dtData, int FixColumnCount, string fName, string hideColumnNames, DataSet dsRawData)
    {
        // Copy taken before the rows are edited and re-sorted below; later only its column count
        // is used, as the width of the rows that get hidden.
        DataTable tempdataTable = dtData.Copy();
        bool isCreated = true;
        // Excel's empty-text literal "", used inside the formulas built below.
        string str = "\"\"";
        // Target file; the workbook is saved here by the finally block, not inside the try.
        string firstPath = Server.MapPath("ManualExcelSheet\\" + fName);
        // Starts a separate Excel instance through COM for each call; the finally block closes the
        // workbook and quits it.
        Excel.Application oXL = new Excel.Application();
        Excel.Workbook oWB = oXL.Workbooks.Add(Type.Missing);
        Excel.Worksheet oSheet = null;
        Excel.Worksheet oSheet2 = null;
        Excel.FormatConditions conditions = null;
        Excel.FormatCondition condition = null;
        Excel.Range rng = null;
        Excel.Range range = null;
        // iRow goes up before each row is written, so the first data row lands at array index 1
        // and index 0 stays empty for the header row.
        int iRow = 1;
        int cnt = 0;
        // Number of header rows; it sizes Hdr and adds one row to DataArray.
        int RowCount = 1; //To write Header Names
        string Data = string.Empty;
        string Header = string.Empty;
        // On the Exception sheet row 1 holds headers and data starts in row 2; these values place
        // the array and the per-row formulas.
        int ExceptionSheetStartRow = 2;
        int ExceptionSheetStartColumn = 1;
        // The Data sheet starts at row 1, and column index 1 turns into letter B through
        // ConvertToColumnName, so column A of Data stays empty.
        int DataSheetStartRow = 1;
        int DataSheetStartColumn = 1;
        int DataSheetEndRows = 0;
        Excel.Range r_start = null;
        Excel.Range r_end = null;
        Excel.Range br_start = null;
        Excel.Range br_end = null;
        try
        {
            // ManualExcelSheet is created on first use, since the save in the finally block needs
            // the folder to exist.
            bool folderExists = Directory.Exists(Server.MapPath("ManualExcelSheet\\"));
            if (!folderExists)
                Directory.CreateDirectory(Server.MapPath("ManualExcelSheet\\"));

            // The new workbook's active sheet becomes Data, and Exception is added after it.
            oSheet = (Excel.Worksheet)oWB.ActiveSheet;

            oSheet.Name = "Data";
            oSheet2 = (Excel.Worksheet)oWB.Worksheets.Add(System.Reflection.Missing.Value, oSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            oSheet2.Name = "Exception";
            bool isSelsalixIDPresent = false;
            bool isPANPresentAndGSTNOTPresent = false;
           
            // First pass over the rows: fills the Provided and Proposed GST and PAN columns in
            // dtData, so those columns must exist in the procedure's output.
            for (int J = 0; J < dtData.Rows.Count; J++)
            {
                #region[ GST and PAN Number Validation]
                // Only a value of exactly 15 characters is tested against the GST pattern; any
                // other length goes straight to the PAN check.
                if (!string.IsNullOrEmpty(dtData.Rows[J]["GST_No"].ToString()) && dtData.Rows[J]["GST_No"].ToString().Length == 15)
                {
                    string strgstno = dtData.Rows[J]["GST_No"].ToString();
                    // Pattern: a two-digit prefix from 01 to 37, five letters, four digits, one
                    // letter, a digit 1-9 or a letter, a Z, and one letter or digit. The length
                    // check above keeps the trailing repeat to a single group.
                    Regex strgstreg = new Regex(@"^([0]{1}[1-9]{1}|[1-2]{1}[0-9]{1}|[3]{1}[0-7]{1})([a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9a-zA-Z]{1}[zZ]{1}[0-9a-zA-Z]{1})+$");
                    Match strgstmatch = strgstreg.Match(strgstno);
                    if (strgstmatch.Success)
                    {
                        dtData.Rows[J]["Provided_GST_Number"] = "Yes";
                        dtData.Rows[J]["Proposed_GST_Number"] = strgstno;
                        dtData.Rows[J]["Provided_PAN_Number"] = "Yes";
                        // The PAN is taken from characters 3 to 12 of the GST value; trace:
                        // 27ABCDE1234F1Z5 gives ABCDE1234F.
                        dtData.Rows[J]["Proposed_PAN_Number"] = strgstno.ToString().Trim().Substring(2, 10);
                    }
                    else if (!string.IsNullOrEmpty(dtData.Rows[J]["PAN"].ToString()) && dtData.Rows[J]["PAN"].ToString().Length == 10)
                    {
                        string strpanno = dtData.Rows[J]["PAN"].ToString();
                        // PAN pattern: five letters, four digits, one letter; the length check
                        // above requires exactly 10 characters.
                        Regex strpanreg = new Regex(@"^[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}$");
                        Match strpanmatch = strpanreg.Match(strpanno);
                        if (strpanmatch.Success)
                        {
                            dtData.Rows[J]["Provided_PAN_Number"] = "Yes";
                            dtData.Rows[J]["Proposed_PAN_Number"] = strpanno;
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(dtData.Rows[J]["PAN"].ToString()) && dtData.Rows[J]["PAN"].ToString().Length == 10)
                {
                    string strpanno = dtData.Rows[J]["PAN"].ToString();
                    Regex strpanreg = new Regex(@"^[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}$");
                    Match strpanmatch = strpanreg.Match(strpanno);
                    if (strpanmatch.Success)
                    {
                        dtData.Rows[J]["Provided_PAN_Number"] = "Yes";
                        dtData.Rows[J]["Proposed_PAN_Number"] = strpanno;
                    }
                }
                #endregion[ GST and PAN Number Validation]
            }
            dtData.AcceptChanges();
            if (dtData.Rows.Count > 0)
            {
                DataView dv = dtData.DefaultView;
                // Sorting by proposed GST descending puts rows with a proposed GST first and empty
                // ones last. This sorted order is the order of rows in the sheet for every later
                // pass.
                dv.Sort = "Proposed_GST_Number DESC";
                // dtData now refers to the sorted copy, so row j in the later loops matches Excel
                // row j + 2.
                dtData = dv.ToTable();
            }
            dtData.AcceptChanges();
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate page, btnInsertDownload_Click", "Excel object created");
            isSelsalixIDPresent = false;
            isPANPresentAndGSTNOTPresent = false;
            // One more row than the data: index 0 lines up with sheet row 1, where the headers go.
            object[,] DataArray = new object[dtData.Rows.Count + RowCount, dtData.Columns.Count];
            string[,] Hdr = new string[RowCount - 1 + 1, dtData.Columns.Count];
            foreach (DataRow theRow1 in dtData.Rows)
            {


                // Row counter and per-row flags reset for each row; cnt walks the columns left to
                // right.
                iRow = iRow + 1;
                cnt = 0;
                isSelsalixIDPresent = false;
                isPANPresentAndGSTNOTPresent = false;

                foreach (DataColumn theCol1 in dtData.Columns)
                {
                    // Numeric-looking text without a dot becomes a double, so Excel stores a
                    // number; "1250" becomes 1250 and "000123" becomes 123. Text containing a dot
                    // stays text.
                    Data = theRow1[theCol1].ToString();
                    int dotcnt = Data.Split('.').Length - 1;
                    if (IsNumber(Data))
                    {
                        if (Data.Contains("."))
                        {
                            if (dotcnt < 1)
                            {
                                DataArray[iRow - 1, cnt] = Convert.ToDecimal(Data);
                            }
                            else
                            {
                                DataArray[iRow - 1, cnt] = Data;
                            }
                        }
                        else
                        {
                            DataArray[iRow - 1, cnt] = Convert.ToDouble(Data);
                        }
                    }
                    else
                    {
                        DataArray[iRow - 1, cnt] = Data;
                    }
                    // Headers are taken during the first row only, with underscores turned into
                    // spaces. "Proposed_GST_Number" becomes "Proposed GST Number", the name the
                    // upload path looks up, so callers must pass at least one row or the headers
                    // stay empty.
                    if (iRow == 1 + 1)
                    {
                        Header = theCol1.ColumnName;
                        Header = Header.Replace("_", " ");
                        Hdr[RowCount - 1, cnt] = Header;
                    }
                    cnt = cnt + 1;
                }
            }

            // r_start is A2 and r_end runs from A1 to the last data cell; their union starts at
            // A1. Trace: 3 rows and 30 columns give A1:AD4, with array row 0 on row 1 and data on
            // rows 2 to 4.
            r_start = oSheet2.Range[oSheet2.Cells[ExceptionSheetStartRow, ExceptionSheetStartColumn], oSheet2.Cells[ExceptionSheetStartRow, ExceptionSheetStartColumn]];
            r_end = oSheet2.Range[oSheet2.Cells[1, 1], oSheet2.Cells[dtData.Rows.Count + 1, dtData.Columns.Count]];

            rng = oSheet2.Range[r_start, r_end];
            rng.Value2 = DataArray;

            // Headers are written after the data because the data array's empty row 0 also covers
            // row 1; writing them first would blank them.
            br_start = oSheet2.Range[oSheet2.Cells[1, 1], oSheet2.Cells[1, 1]];
            br_end = oSheet2.Range[oSheet2.Cells[1, 1], oSheet2.Cells[RowCount, dtData.Columns.Count]];
            range = oSheet2.Range[br_start, br_end];
            range.Value2 = Hdr;
            range.EntireColumn.AutoFit();

            // One-based column numbers 18 and 20, which are the columns R and T. Dropdowns placed
            // there also get colour formatting on the column to their right.
            string[] HCol = { "18", "20" };
            string srtCol = string.Empty;
            string endCol = string.Empty;
            string strCol = string.Empty;
            // Tables of the second procedure go one per column onto Data, starting at B, and some
            // also become dropdown lists on the Exception sheet.
            oSheet.EnableCalculation = true;
            for (int i = 0; i < dsRawData.Tables.Count; i++)
            {
                strCol = string.Empty;
                // An empty table is skipped without using a Data column, so later tables shift
                // left. The lookups written to Y and Z assume tables 0 to 2 fill columns B to D.
                if (dsRawData.Tables[i].Rows.Count > 0)
                {
                    // Dropdown targets on the Exception sheet: table 0 to Q, table 3 to R, table 4
                    // to T, table 5 to W. Tables 1 and 2 and any after 5 get no dropdown.
                    if (i == 0)
                    {
                        strCol = ConvertToColumnName(16);

                    }
                    if (i == 3)
                    {
                        strCol = ConvertToColumnName(17);

                    }
                    if (i == 4)
                    {
                        strCol = ConvertToColumnName(19);
                    }
                    if (i == 5)
                    {
                        strCol = ConvertToColumnName(22);
                    }
                    // The table's first column name is written above its values on the Data sheet.
                    string ColHdr = dsRawData.Tables[i].Columns[0].ColumnName;
                    DataSheetEndRows = dsRawData.Tables[i].Rows.Count;
                    srtCol = ConvertToColumnName(DataSheetStartColumn);
                    string[,] DataArrays = new string[DataSheetEndRows + 2, 1];
                    string newVal = string.Empty;
                    int DataRows = 1;
                    int DataColumns = 0;
                    // End row is the row count plus two; trace: 4 values give 6.
                    DataSheetEndRows = DataSheetEndRows + DataSheetStartRow + 1;
                    oSheet.Activate();
                    // Values fill array indexes from 1 upward; index 0 stays empty.
                    for (int k = 1; k <= dsRawData.Tables[i].Rows.Count; k++)
                    {
                        newVal = dsRawData.Tables[i].Rows[(k - 1)][0].ToString();
                        DataArrays[DataRows, DataColumns] = newVal.ToString();
                        DataRows++;
                    }

                    // Writes the column from row 2 to the end row; the empty index 0 lands on row
                    // 2 and the values on rows 3 to 6 for the 4-value example.
                    br_start = oSheet.Range[srtCol + "2", srtCol + "2"];
                    br_end = oSheet.Range[oSheet.Cells[2, srtCol], oSheet.Cells[DataSheetEndRows, srtCol]];
                    range = oSheet.Range[br_start, br_end];
                    range.Value2 = DataArrays;
                    range.EntireColumn.AutoFit();

                    // WRITE COLUMN Header
                    string _Range = srtCol + 1;
                    // The range name built just above is the letter plus the digit 1, such as
                    // "B1", because adding an int to a string concatenates.
                    range = oSheet.Range[_Range, _Range];
                    range.Formula = ColHdr;

                    // The next non-empty table goes one column to the right.
                    DataSheetStartColumn = DataSheetStartColumn + 1;

                    // Tables 1 and 2 get no dropdown; they still take Data columns that the Y and
                    // Z lookups read.
                    if ((i != 1) && (i != 2))
                    {
                        if (!string.IsNullOrEmpty(strCol))
                        {
                            var res = new List<String>();
                            // List source skips the empty row 2, for example "=Data!$B$3:$B$6";
                            // the join over a single item returns that same text.
                            res.Add("=Data!$" + srtCol + "$3:$" + srtCol + "$" + DataSheetEndRows);
                            string newVals1 = string.Join(",", res.ToArray());

                            // Dropdown covers rows 2 to n+1 of the target column, one row for each
                            // data row.
                            range = oSheet2.Range[strCol + ExceptionSheetStartRow, strCol + (dtData.Rows.Count + 1).ToString()];
                            range.Validation.Delete();
                            // Stop-style list validation: only list values, or a blank, can be
                            // entered, and any other entry is refused with the message below.
                            range.Validation.Add(Excel.XlDVType.xlValidateList, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, newVals1, "");
                            range.Validation.IgnoreBlank = true;
                            range.Validation.InCellDropdown = true;
                            range.Validation.ShowError = true;
                            range.Validation.ErrorMessage = "Invalid data entered, User not allowed to enter data.";
                            range.EntireColumn.ColumnWidth = 25;

                            // Tables 3 and 4 set DataColumns so that the check against HCol below
                            // finds "18" or "20"; other tables keep 0 and skip the colouring.
                            if (i == 3)
                            {
                                DataColumns = 17;
                            }
                            if (i == 4)
                            {
                                DataColumns = 19;
                            }

                            int intIndex = Array.IndexOf(HCol, (DataColumns + 1).ToString());
                            if (intIndex > -1)
                            {
                                // srtCol is reused here to mean the neighbouring column: S for R
                                // and U for T.
                                if (strCol == "R") { srtCol = "S"; }
                                else if (strCol == "T") { srtCol = "U"; }

                                range = oSheet2.Range[srtCol + ExceptionSheetStartRow, srtCol + (dtData.Rows.Count + 1).ToString()];

                                // Relative formula that is TRUE when the dropdown cell reads
                                // "Yes"; for column R: =IF(R2="Yes",1,IF(R2="No",0,""))=1.
                                string strformat = "=IF(" + strCol + "2=\"Yes\",1,IF(" + strCol + "2=\"No\",0," + str + "))=1";

                                br_start = oSheet2.Range[srtCol + ExceptionSheetStartRow, srtCol + ExceptionSheetStartRow];
                                br_start.Formula = strformat;

                                br_start.Copy();
                                range.PasteSpecial(Excel.XlPasteType.xlPasteFormulas, Excel.XlPasteSpecialOperation.xlPasteSpecialOperationNone, false, false);
                                // The formula is pasted over the range and then the values are
                                // cleared to "", so the cells end up empty and only the
                                // conditional formats below remain.
                                range.Value2 = "";


                                conditions = range.FormatConditions;
                                // Green fill when the dropdown shows Yes; the relative R2 moves
                                // with each row of the range.
                                condition = conditions.Add(Excel.XlFormatConditionType.xlExpression, Type.Missing, strformat);
                                condition.Interior.Color = System.Drawing.ColorTranslator.ToOle(Color.FromArgb(0, 176, 80));


                                // The same check against 0 gives a light-blue fill when the
                                // dropdown shows No.
                                strformat = "=IF(" + strCol + "2=\"Yes\",1,IF(" + strCol + "2=\"No\",0," + str + "))=0";

                                br_start = oSheet2.Range[srtCol + ExceptionSheetStartRow, srtCol + ExceptionSheetStartRow];
                                br_start.Formula = strformat;

                                br_start.Copy();
                                range.PasteSpecial(Excel.XlPasteType.xlPasteFormulas, Excel.XlPasteSpecialOperation.xlPasteSpecialOperationNone, false, false);
                                range.Value2 = "";

                                conditions = range.FormatConditions;
                                condition = conditions.Add(Excel.XlFormatConditionType.xlExpression, Type.Missing, strformat);
                                condition.Interior.Color = System.Drawing.ColorTranslator.ToOle(Color.FromArgb(155, 194, 230));
                            }
                        }
                    }
                }
            }

            #region [Dropdown_Validation_Branch]
            // Column Y is blank when Q is blank, otherwise it finds Q's value in Data column B and
            // returns the cell next to it in C. Trace: Q2 "North" found in B5 gives C5.
            string strforbranch = "=IF(ISBLANK(Q2)," + str + ",VLOOKUP(Q2,Data!B:C,2,0))";
            range = oSheet2.Range["Y2", "Y2"];
            range.Formula = strforbranch; //formula
            range.Copy();
            // Pasting the formula from Y2 down to the last row shifts Q2 to Q3, Q4 and so on.
            rng = oSheet2.Range["Y2", "Y" + (dtData.Rows.Count + 1).ToString()];
            rng.PasteSpecial(Excel.XlPasteType.xlPasteFormulas, Excel.XlPasteSpecialOperation.xlPasteSpecialOperationNone, false, false);
            rng.EntireColumn.ColumnWidth = 30;
            #endregion[Dropdown_Validation_Branch]

            #region [Lookup_Function_Distributor]
            // Column Z looks up Y's result in Data column C and returns the neighbouring D value;
            // it stays blank while Q is blank.
            string strforDistributor = "=IF(ISBLANK(Q2)," + str + ",VLOOKUP(Y2,Data!C:D,2,0))";
            range = oSheet2.Range["Z2", "Z2"];
            range.Formula = strforDistributor; //formula
            range.Copy();
            rng = oSheet2.Range["Z2", "Z" + (dtData.Rows.Count + 1).ToString()];
            rng.PasteSpecial(Excel.XlPasteType.xlPasteFormulas, Excel.XlPasteSpecialOperation.xlPasteSpecialOperationNone, false, false);
            rng.EntireColumn.ColumnWidth = 30;
            #endregion[Lookup_Function_Distributor]

            #region[Legacy_GST]
            // Cells in AB with a value of 10000 or more get a green fill.
            range = oSheet2.Range["AB2", "AB" + (dtData.Rows.Count + 1).ToString()];
            conditions = range.FormatConditions;
            condition = conditions.Add(Excel.XlFormatConditionType.xlCellValue, Excel.XlFormatConditionOperator.xlGreaterEqual, "10000");
            System.Drawing.ColorConverter colorConverter = new System.Drawing.ColorConverter();
            condition.Interior.Color = System.Drawing.ColorTranslator.ToOle((System.Drawing.Color)colorConverter.ConvertFromString("green"));
            #endregion[Legacy_GST]

            int SplitColumnIndex = 0;
            isSelsalixIDPresent = false;
            string strgstno1 = string.Empty;
            string strpanno1 = string.Empty;
            // Second pass over the same sorted rows writes GST and PAN directly into columns S and
            // U of sheet row j + 2, and unlocks those columns so they stay editable after
            // protection.
            for (int j = 0; j < dtData.Rows.Count; j++)
            {
                SplitColumnIndex = 2 + j;
                isSelsalixIDPresent = false;
                isPANPresentAndGSTNOTPresent = false;
                #region[ GST and PAN Number Validation]
                strgstno1 = dtData.Rows[j]["GST_No"].ToString();
                if (!string.IsNullOrEmpty(strgstno1.ToString()) && strgstno1.ToString().Length == 15)
                {
                    string strgst1 = strgstno1.ToString();
                    Regex regGST = new Regex(@"^([0]{1}[1-9]{1}|[1-2]{1}[0-9]{1}|[3]{1}[0-7]{1})([a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9a-zA-Z]{1}[zZ]{1}[0-9a-zA-Z]{1})+$");
                    Match match = regGST.Match(strgst1);
                    if (match.Success)
                    {
                        // A valid GST goes into S and the PAN cut from it into U; the flag set
                        // below stops the PAN column from overwriting U.
                        range = oSheet2.Range["S" + SplitColumnIndex, "S" + SplitColumnIndex];
                        range.Value2 = strgstno1.ToString();
                        range.EntireColumn.Locked = false;
                        range.EntireColumn.AutoFit();

                        range = oSheet2.Range["U" + SplitColumnIndex, "U" + SplitColumnIndex];
                        range.Value2 = strgstno1.ToString().Trim().Substring(2, 10);
                        range.EntireColumn.Locked = false;
                        range.EntireColumn.AutoFit();

                        isPANPresentAndGSTNOTPresent = true;
                    }
                    else
                    {
                        // An invalid GST falls back to the row's PAN; a valid PAN sets
                        // isSelsalixIDPresent, which leads to the U write further down.
                        isPANPresentAndGSTNOTPresent = false;
                        strpanno1 = dtData.Rows[j]["PAN"].ToString();
                        if (!string.IsNullOrEmpty(strpanno1) && strpanno1.Length == 10)
                        {
                            Regex regPAN = new Regex(@"^[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}$");
                            Match matchpan = regPAN.Match(strpanno1);
                            if (matchpan.Success)
                            {
                                isSelsalixIDPresent = true;
                            }
                            else
                            {
                                isSelsalixIDPresent = false;
                            }
                        }
                    }
                }
                else
                {
                    isPANPresentAndGSTNOTPresent = false;
                    strpanno1 = dtData.Rows[j]["PAN"].ToString();
                    if (!string.IsNullOrEmpty(strpanno1) && strpanno1.Length == 10)
                    {
                        Regex regPAN = new Regex(@"^[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}$");
                        Match matchpan = regPAN.Match(strpanno1);
                        if (matchpan.Success)
                        {
                            isSelsalixIDPresent = true;
                        }
                        else
                        {
                            isSelsalixIDPresent = false;
                        }
                    }
                }
                #endregion[ GST and PAN Number Validation]
                // The PAN is written to U only when the PAN is valid and no valid GST already
                // filled U.
                if (isSelsalixIDPresent)
                {
                    if (isPANPresentAndGSTNOTPresent == false)
                    {
                        range = oSheet2.Range["U" + SplitColumnIndex, "U" + SplitColumnIndex];
                        range.Value2 = strpanno1;
                        range.EntireColumn.Locked = false;
                        range.EntireColumn.AutoFit();
                    }
                }
            }

            string[] hideColumn = hideColumnNames.Split(',');

            // Goes through zero-based column indexes, one past the last column. EntireColumn makes
            // the row numbers in the range irrelevant.
            for (int k = 0; k <= dtData.Columns.Count; k++)
            {
                // Columns from FixColumnCount onward are unlocked; with 16, columns Q onward stay
                // editable after protection.
                if (k >= (FixColumnCount))
                {
                    srtCol = ConvertToColumnName(k) + ExceptionSheetStartRow;
                    endCol = ConvertToColumnName(k) + System.Convert.ToString(dtData.Rows.Count);
                    range = oSheet2.Range[srtCol, endCol];
                    range.EntireColumn.Locked = false;
                }
                // Columns whose index appears in the hide list are hidden.
                int intIndex = Array.IndexOf(hideColumn, k.ToString());
                if (intIndex > -1)
                {
                    srtCol = ConvertToColumnName(k) + ExceptionSheetStartRow;
                    endCol = ConvertToColumnName(k) + System.Convert.ToString(dtData.Rows.Count);
                    range = oSheet2.Range[srtCol, endCol];
                    range.EntireColumn.Hidden = true;
                }
            }
            // D to G get fixed widths of 18, 12, 25 and 45 and wrapped text, and end up locked
            // even if the earlier loop unlocked them.
            String[] Cols = { "D", "E", "F", "G" };
            for (int k = 0; k < Cols.Length; k++)
            {
                srtCol = Cols[k] + ExceptionSheetStartRow; // "F2";
                endCol = Cols[k] + System.Convert.ToString(dtData.Rows.Count);
                range = oSheet2.Range[srtCol, endCol];
                range.EntireColumn.Locked = false;
                if (k == 0)
                {
                    range.ColumnWidth = 18;
                }
                if (k == 1)
                {
                    range.ColumnWidth = 12;
                }
                if (k == 2)
                {
                    range.ColumnWidth = 25;
                }
                if (k == 3)
                {
                    range.ColumnWidth = 45;
                }
                range.WrapText = true;
                range.EntireColumn.Locked = true;
            }

            //---ExceptionFilter
            srtCol = "AD" + ExceptionSheetStartRow;
            // Column AD is hidden whatever the hide list says.
            endCol = "AD" + System.Convert.ToString(dtData.Rows.Count);
            range = oSheet2.Range[srtCol, endCol];
            range.EntireColumn.Hidden = true;

            range = oSheet2.Range["D2", "D2"];
            range.Copy();
            rng = oSheet2.Range["D2", "D2"];
            rng.PasteSpecial(Excel.XlPasteType.xlPasteFormulas, Excel.XlPasteSpecialOperation.xlPasteSpecialOperationNone, false, false);

            // SplitColumn 4 with FreezePanes keeps columns A to D in view while scrolling right.
            oSheet2.Activate();
            oXL.ActiveWindow.SplitColumn = 4;
            oXL.ActiveWindow.FreezePanes = true;

            SplitColumnIndex = 0;
            // Rows whose MaxSalevalueIndex is "0" are hidden, not removed: j = 0 hides sheet row
            // 2. Hidden rows are still read back on upload.
            for (int j = 0; j < dtData.Rows.Count; j++)
            {
                SplitColumnIndex = 2 + j;
                if (!string.IsNullOrEmpty(dtData.Rows[j]["MaxSalevalueIndex"].ToString())
                    && dtData.Rows[j]["MaxSalevalueIndex"].ToString() == "0")
                {
                    srtCol = "A" + SplitColumnIndex;
                    // The end letter is one past the last column; EntireRow makes the width
                    // irrelevant.
                    endCol = ConvertToColumnName(tempdataTable.Columns.Count) + System.Convert.ToString(SplitColumnIndex);
                    range = oSheet2.Range[srtCol, endCol];
                    range.EntireRow.Hidden = true;
                }
            }

            #region[SaveFlie]
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate page, btnInsertDownload_Click", "Before protected on");
            // Password comes from the XlsPassword setting. DrawingObjects, Contents and Scenarios
            // are protected and every Allow option is false, so only unlocked cells can be
            // changed.
            oSheet.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true,
                                                        true, Type.Missing, false, false, false,
                                                        false, false, false, false, false,
                                                        false, false, false);
            // Data is hidden after protection; the dropdowns and lookups still read from it.
            oSheet.Visible = Excel.XlSheetVisibility.xlSheetHidden;

            oSheet2.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true,
                                                        true, Type.Missing, false, false, false,
                                                        false, false, false, false, false,
                                                        false, false, false);
            oSheet2.Activate();
            // Holds only the latest workbook name; with one workbook per distributor, earlier
            // names stay only in dtFileName.
            ViewState["DownLoadFileName"] = fName;
            btnExport.Enabled = true;
            #endregion[SaveFlie]
        }
        catch (Exception ex)
        {
            // Returns false after logging; the finally block below still saves the file and quits
            // Excel.
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate page, CreateExceptionExcel", ex.Message);
            isCreated = false;
            return isCreated;
        }
        finally
        {
            // Saves to firstPath on success and on failure alike, then closes the workbooks and
            // quits the Excel instance started above.
            oWB.Close(true, firstPath, System.Type.Missing);
            oXL.Workbooks.Close();
            oXL.Quit();
        }
        return isCreated;
    }

    protected void btnImportInsertCSV_Click(object sender, EventArgs e)
    {
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";
        bool isValidFile = false;
        DataTable dtData = null;
        DataTable dtNewCustomerData = null;
        try
        {
            // Both session values come from btnValidate_Click. Without them isValidFile stays
            // false and nothing is imported.
            if (Session["isValidFile"] != null)
            {
                isValidFile = (bool)Session["isValidFile"];
            }
            if (Session["dtCSVData"] != null)
            {
                dtData = (DataTable)Session["dtCSVData"];
            }
            // New-customer rows come from ViewState; the valid rows come from the session.
            if (ViewState["dtNewCustomerRecords"] != null)
            {
                dtNewCustomerData = (DataTable)ViewState["dtNewCustomerRecords"];
            }

            if (isValidFile)
            {
                // Passes both sets to CreateTemplates, which writes the zip to the response.
                bool iscreated = CreateTemplates(dtData, dtNewCustomerData);
                if (iscreated)
                {
                    lblInsertMessage.Text = "File Imported Succesfully.";
                    errInsertLbl.Text = "";
                }
                else
                {
                    errInsertLbl.Text = "Error while Importing File.";
                    lblInsertMessage.Text = "";
                }
            }

        }
        catch (Exception ex)
        {
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate page, btnImportInsertCSV_Click", ex.Message);
            errInsertLbl.Text = "Error while Importing CSV File";
            lblInsertMessage.Text = "";
        }
        finally
        {
            // Both session values are cleared and the button disabled whether or not the import
            // worked, so another import needs another validation.
            Session["isValidFile"] = null;
            Session["dtCSVData"] = null;
            btnImportInsertCSV.Enabled = false;
        }
    }

    //To Download Zip
    protected void btnDownload_click(object sender, EventArgs e)
    {
        SaveFile();
    }
    private void SaveFile()
    {
        List<string> lstFile = new List<string>();
        DataTable dt = new DataTable();
        string fullPath = string.Empty;
        try
        {
            // Without a stored list the table stays empty and the zip holds only the empty Files
            // folder.
            if (ViewState["dtFileName"] != null)
            {
                dt = (DataTable)ViewState["dtFileName"];
            }
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                fullPath = Server.MapPath("ManualExcelSheet\\" + dt.Rows[i][0].ToString());
                lstFile.Add(fullPath);
            }

            using (ZipFile zip = new ZipFile())
            {
                // In DotNetZip a threshold of -1 turns off parallel compression.
                zip.ParallelDeflateThreshold = -1;
                zip.AlternateEncodingUsage = ZipOption.AsNecessary;
                zip.AddDirectoryByName("Files");


                foreach (string file in lstFile)
                {
                    try
                    {
                        // A workbook that cannot be added is logged and skipped, so the zip still
                        // downloads with the rest.
                        zip.AddFile(file, "Files");
                    }
                    catch (Exception exp)
                    {
                        this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate.aspx.cs :SaveFile() ", exp.ToString());
                    }
                }

                Response.Clear();
                string zipName = String.Format("TemplateFiles_{0}.zip", DateTime.Now.ToString("ddMMMyyyyHHmmss"));

                Response.ContentType = "application/zip";
                Response.ClearContent();
                Response.ClearHeaders();
                // The attachment header makes the browser save the zip under zipName.
                Response.AddHeader("content-disposition", "attachment; filename=" + zipName);
                zip.Save(Response.OutputStream);
                Response.Flush();
            }
            // Response.End stops the request after the zip is sent.
            System.Web.HttpContext.Current.Response.End();
        }
        catch (Exception)
        {
        }
        finally
        {
            lblCreateInsertMessage.Text = "Template Downloaded Succesfully.";
            btnExport.Visible = false;
        }
    }

    #region COnvert Col Number to Excel Col names
    /// <summary>
    /// Zero-based index to column letters: 0 gives A, 25 gives Z, 26 gives AA. Trace for 27: 27 %
    /// 26 = 1 gives B and value becomes 1; on the next pass 1 is reduced to 0, giving A, so the
    /// result is AB.
    /// </summary>
    public string ConvertToColumnName(int value)
    {
        StringBuilder sb = new StringBuilder();

        do
        {
            // From the second letter on, value is reduced by one because there is no zero digit in
            // column letters; 52 gives A, then 2 - 1 = 1 gives B, so the result is BA.
            if ((sb.Length > 0))
            {
                value -= 1;
            }
            sb.Insert(0, _letters[(value % _letters.Length)]);
            value /= _letters.Length;
        } while ((value > 0));

        return sb.ToString();
    }
    #endregion Convert Col Number to Excel Col names

    #region [For_Validation]
    private DataSet ReadExcelToTable(string path)
    {
        string FileTYPE = string.Empty;
        DataSet dsSheetData = null;


        string firstSheetName;
        OleDbDataAdapter da;
        DataSet dsSheetDataDS = new DataSet();
        exp.WriteToLog("Before SaveAsExcel called", "Info");
        // The workbook is first re-saved in place through Excel, before OLE DB opens it.
        SaveAsExcel(path);
        exp.WriteToLog("After SaveAsExcel called", "Info");
        try
        {
            // .xlsx uses the ACE provider and .xls the JET provider. HDR=YES takes column names
            // from row 1, and IMEX=1 reads mixed columns as text. Any other extension leaves the
            // connection string empty, so Open fails and the error is rethrown.
            FileTYPE = Path.GetExtension(path);
            //Connection String to Excel Workbook  
            string connectionString = string.Empty;
            if (FileTYPE == ".xlsx")
            {
                exp.WriteToLog("Before .xlsx connstring called", "Info");
                connectionString = Export.ExcelConnectionString("Microsoft.ACE.OLEDB.12.0", path, "Excel 8.0;HDR=YES;IMEX=1");
                exp.WriteToLog("After .xlsx connstring called", "Info");
            }
            else if (FileTYPE == ".xls")
            {
                exp.WriteToLog("Before .xls connstring called", "Info");
                connectionString = Export.ExcelConnectionString("Microsoft.JET.OLEDB.4.0", path, "Excel 8.0;HDR=YES;IMEX=1");
                exp.WriteToLog("After .xls connstring called", "Info");
            }
            OleDbConnection objConn = new OleDbConnection(connectionString);
            using (objConn)
            {
                exp.WriteToLog("Before Connection state check in Using section", "Info");
                if (objConn.State == ConnectionState.Open)
                {
                    objConn.Close();
                }
                objConn.Open();
                exp.WriteToLog("After Connection state check in Using section", "Info");
                DataTable dt;
                int i;

                // The restriction "Table" lists the workbook's sheets; column 2 of each schema row
                // is the sheet name used in the SELECT.
                dt = objConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" });
                exp.WriteToLog("After All sheets name assigned to datatable sheetsName", "Info");
                for (i = 0; i < dt.Rows.Count; i++)
                {
                    firstSheetName = dt.Rows[i][2].ToString();
                    exp.WriteToLog("In for loop firstSheetName -> " + firstSheetName + " ", "Info");


                    // Call Select method and provide executing query and connectionstring to fill DataSet
                    string EXCEL_QUERY = string.Format("SELECT * FROM [{0}]", firstSheetName);

                    // Each Fill without a table name goes into a table called "Table". Renaming it
                    // right away makes the next Fill create a new table instead of adding rows to
                    // this one, and index i matches because each sheet adds one table.
                    da = new OleDbDataAdapter(EXCEL_QUERY, connectionString);
                    da.Fill(dsSheetDataDS);
                    dsSheetDataDS.Tables[(i)].TableName = "Exception" + i.ToString();
                }
                exp.WriteToLog("After fill data in dsSheetData var", "Info");
                dsSheetData = dsSheetDataDS;
            }
        }
        catch (Exception exp)
        {
            this.exp.WriteToLog("Error in Catch block ", exp.StackTrace);
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate page, ReadExcelToTable function", exp.Message);
            // Rethrown so btnValidate_Click's catch sees the failure.
            throw;
        }
        return dsSheetData;
    }

    protected void btnValidate_Click(object sender, EventArgs e)
    {
        exp.WriteToLog("Before Assigned file name to FName var", "Info");
        // GetFileName drops any client path the browser sent and keeps the bare file name.
        string FName = Path.GetFileName(fupImportCSV.PostedFile.FileName);
        exp.WriteToLog("After Assigned file path to FName var", "Info");
        string strExtension = Path.GetExtension(FName).ToLower();
        // Only .xls and .xlsx pass, compared in lower case; anything else stops here before the
        // file is saved.
        if (strExtension != ".xls" && strExtension != ".xlsx")
        {
            errInsertLbl.Text = "Error while reading file.";
            lblInsertMessage.Text = "";
            return;
        }
        // The upload is saved under its own name in SelsalixTemplate, replacing any earlier file
        // of that name.
        string filename = Server.MapPath("SelsalixTemplate") + "\\" + FName;
        exp.WriteToLog("After Assigned file path to filename var", "Info");
        fupImportCSV.PostedFile.SaveAs(filename);

        DataSet dsData = new DataSet();

        try
        {
            exp.WriteToLog("ImportCustomerLinkingExceptionTemplate page, Excel file path -> " + filename, "Info");
            exp.WriteToLog("Before ReadExcelToTable called", "Info");
            dsData = ReadExcelToTable(filename);
            exp.WriteToLog("After ReadExcelToTable called", "Info");
            if (dsData.Tables.Count > 0)
            {
                // The Exception sheet: the template's last (its hidden Data sheet comes first).
                DataTable dtClone = dsData.Tables[dsData.Tables.Count - 1].Clone();
                // A column's type can change only while the table has no rows, so the clone is
                // switched to string first and ImportRow then turns each value into text.
                for (int i = 0; i < dtClone.Columns.Count; i++)
                {

                    if (dtClone.Columns[i].DataType != typeof(string))
                    {
                        dtClone.Columns[i].DataType = typeof(string);
                    }
                }
                foreach (DataRow drNew in dsData.Tables[dsData.Tables.Count - 1].Rows)
                {
                    dtClone.ImportRow(drNew);
                }
                exp.WriteToLog("After foreach loop  dtClone table", "Info");
                // Blank Excel cells come back as DBNull, and a comparison with null is never true,
                // so only rows with a non-empty proposed ID, GST or PAN are kept.
                string FilterString = "[Proposed Selsalix ID] <> '' OR [Proposed GST Number] <>'' OR [Proposed PAN Number] <>''";
                string sortExpression = null;
                DataView dv = new DataView(dtClone, FilterString, sortExpression, DataViewRowState.CurrentRows);

                DataTable ndt = dv.ToTable("Final");

                if ((ndt != null) && (ndt.Rows.Count > 0))
                {
                    if (ndt.Rows.Count > 0)
                    {
                        exp.WriteToLog("befor ValidateFile(dtData) mathod called", "Info");
                        // The return value is ignored; the valid, invalid and new-customer tables
                        // come back through ViewState.
                        ValidateFile(ndt);
                        exp.WriteToLog("After ValidateFile(dtData) mathod called", "Info");

                        DataTable dtValid = (DataTable)ViewState["dtValidRecords"];
                        DataTable dtInvalid = (DataTable)ViewState["dtInvalidRecords"];
                        DataTable dtNewCustomerData = (DataTable)ViewState["dtNewCustomerRecords"];
                        // The file counts as importable if any row is valid or is a new customer;
                        // rows that are only invalid are then offered for download.
                        if (dtValid.Rows.Count > 0 || dtNewCustomerData.Rows.Count > 0)
                        {
                            // Only the valid rows go into the session; new-customer rows stay in
                            // ViewState for the import postback.
                            Session["dtCSVData"] = dtValid;
                            Session["isValidFile"] = true;
                            btnImportInsertCSV.Enabled = true;
                            if (dtInvalid.Rows.Count > 0)
                            {
                                lblInsertMessage.Text = "File having some incorrect data.You can import valid data,and export Invalid data.";
                                btnDownloadIncorrectData.Visible = true;
                            }
                            else
                            {
                                lblInsertMessage.Text = "File is valid.";
                                btnDownloadIncorrectData.Visible = false;
                            }
                            errInsertLbl.Text = "";
                        }
                        else
                        {
                            btnImportInsertCSV.Enabled = false;
                            btnDownloadIncorrectData.Visible = true;
                            errInsertLbl.Text = "File is Not valid,The Details error are listed below.";
                            lblInsertMessage.Text = "";
                            Session["isValidFile"] = false;
                        }
                    }
                }
                else
                {
                    errInsertLbl.Text = "Please fill data in excel file.";
                    lblInsertMessage.Text = "";
                }
            }
            else
            {
                errInsertLbl.Text = "Error while reading file.";
                lblInsertMessage.Text = "";
            }

        }
        catch (Exception exp)
        {
            this.exp.WriteToLog("In catch block btnValidate_Click ", exp.StackTrace);
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate page, btnValidate_Click", exp.Message);
        }
    }


    private DataTable ValidateFile(DataTable dtData)
    {
        #region[Validation]

        bool isValidColumn = true;
        DataTable dtStruct = new DataTable();

        // Four columns for the issue grid and the error log.
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();

        // Three empty tables with the uploaded schema, into which each row is sorted.
        DataTable dtValid = CloneTable(dtData);
        DataTable dtInValid = CloneTable(dtData);
        DataTable dtNewCustomerRecords = CloneTable(dtData);

        bool isValidRow = true;
        bool isNewDistributorCust = false;

        string strProposedSelsalixCustomerId = string.Empty;
        string strSelsalixCustomerClassId = string.Empty;
        string strSelsalixCustomerClass2Id = string.Empty;
        string strSelsalixSalesExecId = string.Empty;
        string SalesExecText = string.Empty;
        try
        {
            exp.WriteToLog("befor for loop for dtData datatable called", "Info");
            for (int i = 0; i < dtData.Rows.Count; i++)
            {

                #region PartyMaster Validation

                isNewDistributorCust = false;
                isValidRow = true;
                // Only one key is checked per row, in this order: proposed ID, then a 15-character
                // proposed GST, then proposed PAN.
                if (dtData.Rows[i]["Proposed Selsalix ID"].ToString().Trim() != "")
                {
                    exp.WriteToLog("In If condition for 'Proposed Selsalix ID' ", "Info");
                    // The ID is left-padded to 15 zeros before the lookup; "123" becomes
                    // 000000000000123.
                    strQuery = @"Select CustomerId from Pcustomer where Customerid ='" + EscapeSql(dtData.Rows[i]["Proposed Selsalix ID"].ToString().PadLeft(15, '0')) + "'";
                    isValidColumn = IsIDExistsInDataBase(strQuery);
                    if (!isValidColumn)
                    {
                        // An unknown ID marks the row as a new customer, so it goes to the
                        // new-customer table instead of the valid one.
                        isNewDistributorCust = true;
                        dtIssue.Rows.Add("Insert", (i + 1), "Proposed Selsalix ID with value " + dtData.Rows[i]["Proposed Selsalix ID"].ToString() + " is not present in Pcustomer.System create new Customer");
                        isValidRow = false;
                    }
                    else
                    {
                        // On a match, IsIDExistsInDataBase left the database value in ViewState,
                        // and it replaces the proposed ID, so an unpadded entry becomes the stored
                        // padded ID.
                        strProposedSelsalixCustomerId = (string)ViewState["strValueIdToAdd"];
                        dtData.Rows[i]["Proposed Selsalix ID"] = strProposedSelsalixCustomerId;
                        dtData.AcceptChanges();
                    }
                }
                else if (dtData.Rows[i]["Proposed GST Number"].ToString().Trim() != "" && dtData.Rows[i]["Proposed GST Number"].ToString().Trim().Length == 15)
                {
                    exp.WriteToLog("In elseIf condition for 'Proposed GST Number' ", "Info");
                    strQuery = @"Select CustomerId from Pcustomer where GSTNumber ='" + EscapeSql(dtData.Rows[i]["Proposed GST Number"].ToString()) + "'";
                    isValidColumn = IsIDExistsInDataBase(strQuery);
                    if (!isValidColumn)
                    {
                        isNewDistributorCust = true;
                        // A new customer found by GST with a blank PAN, or one shorter than 10
                        // characters, gets the PAN cut from characters 3 to 12 of the GST.
                        if (dtData.Rows[i]["Proposed PAN Number"].ToString().Trim() == "" || dtData.Rows[i]["Proposed PAN Number"].ToString().Length < 10)
                        {
                            dtData.Rows[i]["Proposed PAN Number"] = dtData.Rows[i]["Proposed GST Number"].ToString().Trim().Substring(2, 10);
                        }
                        dtIssue.Rows.Add("Insert", (i + 1), "Proposed GST Number with value " + dtData.Rows[i]["Proposed GST Number"].ToString() + " is not present in Pcustomer.System create new Customer");
                        isValidRow = false;
                    }
                    else
                    {
                        strProposedSelsalixCustomerId = (string)ViewState["strValueIdToAdd"];
                        dtData.Rows[i]["Proposed Selsalix ID"] = strProposedSelsalixCustomerId;
                        dtData.AcceptChanges();
                    }
                }
                else if (dtData.Rows[i]["Proposed PAN Number"].ToString().Trim() != "")
                {
                    exp.WriteToLog("In elseIf condition for 'Proposed PAN Number' ", "Info");
                    strQuery = @"Select CustomerId from Pcustomer where PAN ='" + EscapeSql(dtData.Rows[i]["Proposed PAN Number"].ToString()) + "'";
                    isValidColumn = IsIDExistsInDataBase(strQuery);
                    if (!isValidColumn)
                    {
                        isNewDistributorCust = true;
                        dtIssue.Rows.Add("Insert", (i + 1), "Proposed PAN Number with value " + dtData.Rows[i]["Proposed PAN Number"].ToString() + " is not present in Pcustomer.System create new Customer");
                        isValidRow = false;
                    }
                    else
                    {
                        strProposedSelsalixCustomerId = (string)ViewState["strValueIdToAdd"];
                        dtData.Rows[i]["Proposed Selsalix ID"] = strProposedSelsalixCustomerId;
                        dtData.AcceptChanges();
                    }
                }
                if (dtData.Rows[i]["Customer Class"].ToString().Trim() != "")
                {
                    exp.WriteToLog("In If condition for 'Customer Class' ", "Info");
                    // Class names are turned into SubgroupMaster ids under group CUSTOMERCLASS; an
                    // unknown name makes the row invalid.
                    strQuery = @"Select Id from SubgroupMaster where Name ='" + EscapeSql(dtData.Rows[i]["Customer Class"].ToString().Trim()) + "' and GroupId='CUSTOMERCLASS'";
                    isValidColumn = IsIDExistsInDataBase(strQuery);
                    if (!isValidColumn)
                    {
                        dtIssue.Rows.Add("Insert", (i + 1), "Customer Class with value " + dtData.Rows[i]["Customer Class"].ToString() + " is not present in Master.");
                        isValidRow = false;
                    }
                    else
                    {
                        strSelsalixCustomerClassId = (string)ViewState["strValueIdToAdd"];
                        dtData.Rows[i]["Customer Class"] = strSelsalixCustomerClassId;
                        dtData.AcceptChanges();
                    }
                }
                if (dtData.Rows[i]["Customer Class2"].ToString().Trim() != "")
                {
                    exp.WriteToLog("In If condition for 'Customer Class2' ", "Info");
                    strQuery = @"Select Id from SubgroupMaster where Name ='" + EscapeSql(dtData.Rows[i]["Customer Class2"].ToString().Trim()) + "' and GroupId='CUSTOMERCLASS2'";
                    isValidColumn = IsIDExistsInDataBase(strQuery);
                    exp.WriteToLog("In If condition for 'Customer Class2' isValidColumn value -> " + isValidColumn + " ", "Info");
                    
                    if (!isValidColumn)
                    {
                        dtIssue.Rows.Add("Insert", (i + 1), "Customer Class2 with value " + dtData.Rows[i]["Customer Class2"].ToString() + " is not present in Master.");
                        isValidRow = false;
                    }
                    else
                    {
                        strSelsalixCustomerClass2Id = (string)ViewState["strValueIdToAdd"]; 
                        dtData.Rows[i]["Customer Class2"] = strSelsalixCustomerClass2Id;
                        dtData.AcceptChanges();
                    }
                }
                if (dtData.Rows[i]["Sales Executive Name"].ToString().Trim() != "")
                {
                    exp.WriteToLog("In If condition for 'Sales Executive Name' ", "Info");
                    // Sales executives are matched by name among users of type 2, and also by
                    // email when an email is given; the matching id replaces the name.
                    strQuery = @"Select Id from UserMaster where Name ='" + EscapeSql(dtData.Rows[i]["Sales Executive Name"].ToString().Trim()) + "' and Type='2'";
                    if (dtData.Rows[i]["Sales Executive EmailId"].ToString().Trim() != "")
                    {
                        strQuery += " and EmailId='" + EscapeSql(dtData.Rows[i]["Sales Executive EmailId"].ToString().Trim()) + "'";
                    }
                    isValidColumn = IsIDExistsInDataBase(strQuery);
                    if (!isValidColumn)
                    {
                        SalesExecText = "Sales Executive with value " + dtData.Rows[i]["Sales Executive Name"].ToString();
                        if (dtData.Rows[i]["Sales Executive EmailId"].ToString().Trim() != "")
                        {
                            SalesExecText += " and EmailId='" + dtData.Rows[i]["Sales Executive EmailId"].ToString().Trim() + "'";
                        }
                        SalesExecText += " is not present in Master.";

                        dtIssue.Rows.Add("Insert", (i + 1), SalesExecText);
                        isValidRow = false;
                    }
                    else
                    {
                        strSelsalixSalesExecId = (string)ViewState["strValueIdToAdd"];
                        dtData.Rows[i]["Sales Executive Name"] = strSelsalixSalesExecId;
                        dtData.AcceptChanges();
                    }
                }
                // Sorting rule: a row with no issue is valid; a row with an unknown customer goes
                // to new customers even if it also has other issues; anything else is invalid.
                if (isValidRow)
                {
                    dtValid.ImportRow(dtData.Rows[i]);
                }
                else if (isNewDistributorCust)
                {
                    dtNewCustomerRecords.ImportRow(dtData.Rows[i]);
                }
                else
                {
                    dtInValid.ImportRow(dtData.Rows[i]);
                }
                // dtIssue keeps growing across rows. Every pass rebinds the grid and appends the
                // whole table so far to the log, and once any row, even the info row, is present,
                // later passes take this branch.
                if (dtIssue.Rows.Count > 0)
                {
                    isValidRow = false;
                    dgIssueGrid.DataSource = dtIssue;
                    dgIssueGrid.DataBind();
                    WriteToLog(dtIssue);
                }
                else
                {
                    dtIssue.Rows.Add("Insert", "", "", "Application Info : Valid File");
                    WriteToLog(dtIssue);
                }

                #endregion PartyMaster Validation
            }
            exp.WriteToLog("After for loop for dtData datatable called", "Info");
            // Stored for btnValidate_Click, the import postback and the incorrect-data download.
            ViewState["dtValidRecords"] = dtValid;
            ViewState["dtInvalidRecords"] = dtInValid;
            ViewState["dtNewCustomerRecords"] = dtNewCustomerRecords;
        }
        catch (Exception exp)
        {
            this.exp.WriteToLog("In Catch block called", exp.StackTrace);
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate page, ValidateFile", exp.Message.ToString());
            // The method returns an empty table normally and null on failure; callers rely on the
            // ViewState keys, not on this value.
            dtStruct = null;
        }
        #endregion[Validation]
        return dtStruct;
    }

    private bool IsIDExistsInDataBase(string strValidationQuery)
    {
        // Starts as true, so an empty query counts as found without any lookup and leaves
        // ViewState unchanged.
        bool isFound = true;
        try
        {
            if (strValidationQuery != "")
            {
                string returnValue = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strValidationQuery);
                // The value found is passed back through ViewState["strValueIdToAdd"], which
                // ValidateFile reads right after the call.
                ViewState["strValueIdToAdd"] = returnValue;
                if (returnValue == "")
                {
                    isFound = false;
                }
                else
                {
                    // On a match the shared strQuery field is cleared.
                    strQuery = "";
                }
            }
        }
        catch (Exception exp)
        {
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate.aspx.cs :IsIDExistsInDataBase()", exp.ToString());
            // A failed query counts as not found.
            isFound = false;
        }
        return isFound;
    }

    /// <summary>
    /// Doubles single quotes so that a value can be placed inside a SQL string literal.
    /// </summary>
    /// <param name="value"></param>
    private string EscapeSql(string value)
    {
        // Example: O'Neil becomes O''Neil; null is returned as is.
        return value == null ? value : value.Replace("'", "''");
    }

    private DataTable CloneTable(DataTable originalTable)
    {
        // Clone copies the columns and constraints but no rows.
        var clonedTable = originalTable.Clone();
        return clonedTable;
    }

    /// <summary>
    ///  Function for Workbook Hasn't Been Saved Error fixing.
    /// </summary>
    /// <param name="strFilePath"></param>
    public void SaveAsExcel(string strFilePath)
    {
        // A separate Excel instance; SheetsInNewWorkbook matters only for workbooks it creates,
        // not for the one opened here.
        var objExcel = new Excel.Application { SheetsInNewWorkbook = 1 };
        try
        {
            Excel.Workbook objBook = objExcel.Workbooks.Open(strFilePath);
            // Alerts are turned off so saving over the same path does not stop on an overwrite
            // prompt.
            objExcel.DisplayAlerts = false;
            objBook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false,
                           Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges);
            objExcel.DisplayAlerts = true;
            objBook.Close(true, strFilePath);
            objExcel.Workbooks.Close();
        }
        finally
        {
            // Quit runs even if opening or saving throws, so the Excel instance does not stay
            // open.
            objExcel.Quit();
        }
    }
    #endregion[For_Validation]

    protected void btnDownloadIncorrectData_Click(object sender, EventArgs e)
    {

        // The incorrect rows go to a CSV named with the user name and a timestamp, in the
        // DirectoryName folder.
        string FileName = (string)Session["UserName"] + "_CustomerExceptionExcelTemplate_Error_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
        string FilePath = Server.MapPath(DirectoryName + "\\" + FileName);

        string strData = string.Empty;
        string strCols = string.Empty;
        DataTable dt;
        StreamWriter fs;

        try
        {
            // Invalid rows stored by ValidateFile; if none are stored, the exception is logged and
            // nothing is downloaded.
            dt = (DataTable)ViewState["dtInvalidRecords"];

            fs = new StreamWriter(FilePath, false);

            for (int Rows = 0; Rows < dt.Rows.Count; Rows++)
            {
                strData = string.Empty;
                strCols = string.Empty;
                for (int Cols = 0; Cols < dt.Columns.Count; Cols++)
                {
                    // The header is built only while writing the first row, so an empty table
                    // gives an empty file.
                    if (Rows == 0)
                    {
                        strCols = strCols + dt.Columns[Cols].ColumnName + ",";
                    }

                    // Values are joined with commas as they are, without quotes.
                    strData = strData + dt.Rows[Rows][Cols].ToString() + ",";
                }
                if (strCols.Length > 0)
                {
                    strCols = strCols.Substring(0, strCols.Length - 1);
                    fs.Write(strCols);
                    fs.Write(fs.NewLine);
                }
                if (strData.Length > 0)
                {
                    strData = strData.Substring(0, strData.Length - 1);
                    fs.Write(strData);
                    fs.Write(fs.NewLine);
                }
            }
            fs.Close();

            using (ZipFile zip = new ZipFile())
            {
                zip.AlternateEncodingUsage = ZipOption.AsNecessary;
                zip.AddDirectoryByName("ErrorFiles");
                //add file from our Server
                zip.AddFile(FilePath, "ErrorFiles");
                Response.Clear();
                string zipName = String.Format("ErrorFiles_{0}.zip", DateTime.Now.ToString("dd-MMM-yyyy-HHmmss"));
                Response.ContentType = "application/zip";
                Response.AddHeader("content-disposition", "attachment; filename=" + zipName);
                zip.Save(Response.OutputStream);
                Response.Flush();
                // SuppressContent keeps the page's own markup out of the response after the zip.
                Response.SuppressContent = true;
                // The CSV is deleted after zip.Save, the point where its content was read into the
                // zip.
                File.Delete(FilePath);
            }
        }
        catch (Exception exp)
        {
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate.aspx.cs :btnDownloadIncorrectData_Click()", exp.ToString());
        }
    }
    public void WriteToLog(DataTable dt)
    {
        string strFileName = "CustomerExceptionErrorLog.txt";
        string strRowData = "";
        string strCols = "";
        // The log folder comes from the IMPORTPATH setting plus \Log\. This query runs outside the
        // try, so a failure here reaches the caller.
        string DistributorPathName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='IMPORTPATH'");
        DistributorPathName = DistributorPathName + "\\Log\\";
        string FileName = DistributorPathName + strFileName;
        try
        {
            // Create an instance of StreamWriter to write text to a file.
            if (!File.Exists(FileName))
            {
                // The header line is written only when the log file does not exist yet.
                strCols = "Action,Row No,Column Name,Error";
            }
            // Opens in append mode; each call adds a timestamp line, the rows and a blank line.
            StreamWriter sw = new StreamWriter(FileName, true);

            //Write Column
            if (strCols != "")
            {
                sw.Write(strCols);
                sw.Write(sw.NewLine);
            }
            sw.Write(System.DateTime.Now.ToString());
            sw.Write(sw.NewLine);
            for (int Rows = 0; Rows < dt.Rows.Count; Rows++)
            {
                strRowData = string.Empty;
                // Each row's first four columns are written, each in double quotes, so the table
                // must have at least four columns.
                strRowData = "\"" + dt.Rows[Rows][0].ToString().Trim() + "\"" + "," +
                        "\"" + dt.Rows[Rows][1].ToString().Trim() + "\"" + "," +
                        "\"" + dt.Rows[Rows][2].ToString().Trim() + "\"" + "," +
                        "\"" + dt.Rows[Rows][3].ToString().Trim() + "\"";
                sw.Write(strRowData);
                sw.Write(sw.NewLine);
            }
            sw.Write(sw.NewLine);
            // Close the stream.
            sw.Close();
        }
        catch (Exception exp)
        {
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate.aspx.cs :WriteToLog()", exp.ToString());
        }
    }

    public bool CreateTemplates(DataTable dtData, DataTable dtNewCustomerData)
    {
        bool isCreated = true;
        bool isDivided = true;
        bool isexception = true;
        try
        {
            #region[Insert_Template_Generator]
            #region[Linking_Template]
            // isExceptionData carries a "0", "1" or blank flag that CreateLinkingTemplateData
            // reads for each row.
            dtData.Columns.Add("isExceptionData");
            string ExistingCustomerId, ProposedCustomerId;
            for (int cnt = 0; cnt < dtData.Rows.Count; cnt++)
            {
                // The existing ID is padded to 15 zeros and looked up; an empty result means it is
                // not a customer.
                strQuery = "Select CustomerId from PCustomer where CustomerId='" + EscapeSql(dtData.Rows[cnt]["Existing Selsalix ID"].ToString().PadLeft(15, '0')) + "'";
                ExistingCustomerId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                isDivided = false;
                if (ExistingCustomerId != "")
                {
                    strQuery = "Select unkcustomerid from Pdistributor where unkcustomerid='" + ExistingCustomerId + "'";
                    // isDivided is true when the existing customer is some distributor's
                    // unkcustomerid.
                    isDivided = IsIDExistsInDataBase(strQuery);
                }

                strQuery = "Select CustomerId from PCustomer where CustomerId='" + EscapeSql(dtData.Rows[cnt]["Proposed Selsalix ID"].ToString().PadLeft(15, '0')) + "'";
                ProposedCustomerId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                isexception = false;
                if (ProposedCustomerId != "")
                {
                    strQuery = "Select unkcustomerid from Pdistributor where unkcustomerid='" + ProposedCustomerId + "'";
                    // isexception is true when the proposed customer is some distributor's
                    // unkcustomerid.
                    isexception = IsIDExistsInDataBase(strQuery);
                }
                // Flag table: existing used by a distributor and proposed not gives "0"; neither
                // used and the ids differ gives "1"; every other case stays blank. Trace: existing
                // 000000000000001 and proposed 000000000000002, neither used, gives "1".
                if (isDivided && isexception == false)
                {
                    dtData.Rows[cnt]["isExceptionData"] = "0";
                }
                if ((isDivided == false) && (isexception == false) && (ExistingCustomerId != ProposedCustomerId))
                {
                    dtData.Rows[cnt]["isExceptionData"] = "1";
                }
            }
            DataTable dtLinkingTemplate = CreateLinkingTemplateData(dtData);
            string fileNameLinkingTemplate = (string)Session["UserName"] + "_ImportCustomerLinkingTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            // WriteToCsv logs its own errors; a file it could not write makes the zip step below
            // throw, and this method then returns false.
            WriteToCsv(fileNameLinkingTemplate, dtLinkingTemplate);
            #endregion[Linking_Template]

            #region[Party_Master_Template]

            // Null new-customer data throws here, which the catch turns into a false result.
            dtNewCustomerData.Columns.Add("isExceptionData");
            string strPartyExistingSelsalixID;
            for (int cnt = 0; cnt < dtNewCustomerData.Rows.Count; cnt++)
            {
                // New-customer rows: an existing ID used by a distributor gives "0"; otherwise one
                // found in PCustomer gives "1"; otherwise the flag stays blank.
                strQuery = "Select unkcustomerid from Pdistributor where unkcustomerid='" + EscapeSql(dtNewCustomerData.Rows[cnt]["Existing Selsalix ID"].ToString().PadLeft(15, '0')) + "'";
                isDivided = IsIDExistsInDataBase(strQuery);
                if (isDivided)
                {
                    dtNewCustomerData.Rows[cnt]["isExceptionData"] = "0";
                }
                else
                {
                    strQuery = "Select CustomerId from PCustomer where CustomerId='" + EscapeSql(dtNewCustomerData.Rows[cnt]["Existing Selsalix ID"].ToString().PadLeft(15, '0')) + "'";
                    strPartyExistingSelsalixID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (strPartyExistingSelsalixID != "")
                    {
                        dtNewCustomerData.Rows[cnt]["isExceptionData"] = "1";
                    }
                }
            }
            DataTable dtpartyTemplate = CreatePartyTemplateData(dtNewCustomerData);
            string fileNamePartyTemplate = (string)Session["UserName"] + "_ImportCustomerMasterInsertTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            WriteToCsv(fileNamePartyTemplate, dtpartyTemplate);

            #endregion[Party_Master_Template]

            // Both CSVs go into one zip folder and are streamed to the browser.
            using (ZipFile zip = new ZipFile())
            {
                zip.AlternateEncodingUsage = ZipOption.AsNecessary;
                zip.AddDirectoryByName("CustomerExceptionTemplateFiles");
                string DistributorPathName = Server.MapPath(DirectoryName);
                //1.Linking
                zip.AddFile(DistributorPathName + "\\" + fileNameLinkingTemplate, "CustomerExceptionTemplateFiles");
                //2.party
                zip.AddFile(DistributorPathName + "\\" + fileNamePartyTemplate, "CustomerExceptionTemplateFiles");
                Response.Clear();
                string zipName = string.Format("CustomerExceptionTemplateFiles_{0}.zip", DateTime.Now.ToString("dd-MMM-yyyy-HHmmss"));
                Response.ContentType = "application/zip";
                Response.AddHeader("content-disposition", "attachment; filename=" + zipName);
                zip.Save(Response.OutputStream);
                Response.Flush();
                // Keeps the page markup out of the download, so label changes made after this call
                // are not sent.
                Response.SuppressContent = true;
            }
            #endregion[Insert_Template_Generator]

        }
        catch (Exception exp)
        {
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate page, CreateTemplates", exp.Message);
            errInsertLbl.Text = "Error while creating CSV Template File";
            lblInsertMessage.Text = "";
            isCreated = false;
        }
        return isCreated;
    }

    private DataTable CreatePartyTemplateData(DataTable dtData)
    {
        DataTable dtInsert = new DataTable();
        string strArea = string.Empty, strBranch = string.Empty, strColName = string.Empty;
        string strFieldName = string.Empty;

        bool isexception = false;
        string ExceptionDivisionId = string.Empty, ExceptiongGroupId = string.Empty, DefaultGroupId = string.Empty;
        string strTemplateMasterId = string.Empty, strFileMasterMasterId = string.Empty;
        try
        {
            // The exception division id goes into the DIVISIONID column of exception rows.
            strQuery = "select Name from settings where id ='CustomerExceptionDivisionId'";
            ExceptionDivisionId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            strQuery = "select Name from settings where id ='CustomerExceptionGroupIdDefaultValue'";
            ExceptiongGroupId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            // DefaultGroupId is the GroupId of the configured exception subgroup; without one,
            // group columns fall back to "DIVISION".
            if (ExceptiongGroupId != "")
            {
                strQuery = "select GroupId from Subgroupmaster where id='" + ExceptiongGroupId + "'";
                DefaultGroupId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }

            strQuery = @"select distinct TemplateMasterId from zylemtemplatedetails where basetable='CustomerMaster'";
            strTemplateMasterId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            if (strTemplateMasterId != "")
            {
                strFileMasterMasterId = strTemplateMasterId;
            }

            // Visible template columns in Sequence order; their columnname values become the CSV
            // header.
            strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId = "
                                                + strFileMasterMasterId + "  and Visible=1 order by Sequence";
            DataSet dsData = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

            for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
            {
                dtInsert.Columns.Add(dsData.Tables[0].Rows[i]["columnname"].ToString());
            }
            // Helper column that marks rows to drop; it is removed before the table is returned.
            dtInsert.Columns.Add("MaxSaleValueIndex", typeof(string));
            // Unchanged copy that the GST grouping below searches.
            DataTable dttemp = dtData.Copy();
            string strDistributorId = string.Empty, strDistributorCustomerCode = string.Empty, strKeyId = string.Empty;
            bool isSalesGSTInconsistency = false;
            for (int i = 0; i < dtData.Rows.Count; i++)
            {
                // Rows missing Customer Class or Territory Name are left out of the party template
                // entirely.
                if (!string.IsNullOrEmpty(dtData.Rows[i]["Customer Class"].ToString()) && !string.IsNullOrEmpty(dtData.Rows[i]["Territory Name"].ToString()))
                {
                    strDistributorId = string.Empty;
                    strDistributorCustomerCode = string.Empty;
                    strKeyId = string.Empty;
                    isSalesGSTInconsistency = false;
                    //Creating new  row based on the col count
                    DataRow dr = dtInsert.NewRow();

                    // isexception is declared outside the loop, so a blank flag keeps the previous
                    // row's setting, and the first row starts as false.
                    string strisException = dtData.Rows[i]["isExceptionData"].ToString();
                    if (strisException != "" && strisException == "0")
                    {
                        isexception = false;
                    }
                    else if (strisException != "" && strisException == "1")
                    {
                        isexception = true;
                    }

                    // For a row marked "1", every row with the same proposed GST is gathered.
                    // Trace: rows D1/C1/K1 and D2/C2/K2 give "D1|D2", "C1|C2" and "K1|K2".
                    if (dtData.Rows[i]["MaxSalevalueIndex"].ToString() == "1")
                    {
                        strFieldName = "Proposed GST Number";
                        string strGST = dtData.Rows[i][strFieldName].ToString();
                        DataRow[] result = dttemp.Select("[Proposed GST Number]='" + strGST + "'");
                        if (result.Length > 0)
                        {
                            strDistributorId = string.Empty;
                            strDistributorCustomerCode = string.Empty;
                            strKeyId = string.Empty;
                            isSalesGSTInconsistency = true;
                            foreach (DataRow drdt in result)
                            {
                                strDistributorId = strDistributorId + drdt["Distributor Id"].ToString() + "|";
                                strDistributorCustomerCode = strDistributorCustomerCode + drdt["Distributor Customer Code"].ToString() + "|";
                                strKeyId = strKeyId + drdt["KeyId"].ToString() + "|";
                            }
                            strDistributorId = strDistributorId.Remove(strDistributorId.Length - 1, 1);
                            strDistributorCustomerCode = strDistributorCustomerCode.Remove(strDistributorCustomerCode.Length - 1, 1);
                            strKeyId = strKeyId.Remove(strKeyId.Length - 1, 1);
                        }
                    }


                    // Each template column gets its value from the first branch whose test
                    // matches; order matters, so a CUSTOMERDIVISIONSALESMAN column never reaches
                    // the later tests.
                    for (int j = 0; j < dsData.Tables[0].Rows.Count; j++)
                    {
                        strFieldName = string.Empty;
                        strColName = dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper();


                        if (dsData.Tables[0].Rows[j]["BaseTable"].ToString().ToUpper() == "CUSTOMERDIVISIONSALESMAN")
                        {
                            if (dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "USERID")
                            {
                                strFieldName = "Sales Executive Name";
                                if (!string.IsNullOrEmpty(dtData.Rows[i][strFieldName].ToString()))
                                {
                                    string strSalesExec = dtData.Rows[i][strFieldName].ToString();
                                    strQuery = @"select Distinct id from USERMASTER where type = 2 and Name = '" + EscapeSql(strSalesExec) + "' ";
                                    strFieldName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                }
                                else
                                {
                                    strFieldName = "";
                                }
                            }
                            // Non-exception rows get "ALL"; exception rows get the configured
                            // division id.
                            if (dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "DIVISIONID")
                            {
                                if (isexception == false)
                                {
                                    strFieldName = "ALL";
                                }
                                else
                                {
                                    strFieldName = ExceptionDivisionId;
                                }
                            }
                        }
                        else if (dsData.Tables[0].Rows[j]["ReferenceTable"].ToString().ToUpper() == "SUBGROUPMASTER")
                        {
                            // Area code is the first code that fnGetTreeAreaChildren returns at
                            // area level 7 below the distributor's area.
                            if (dsData.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "AREA")
                            {
                                strQuery = @"select AreaId from pdistributor where DistributorId='" + EscapeSql(dtData.Rows[i]["Distributor Id"].ToString().PadLeft(15, '0')) + "'";
                                strArea = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                strFieldName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select top 1 areacode from fnGetTreeAreaChildren('" + strArea.Trim() + "') where convert(int,arealevel) = 7");
                            }
                            else if (dsData.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "BRANCH")
                            {
                                strQuery = @"select BranchId from pdistributor where DistributorId='" + EscapeSql(dtData.Rows[i]["Distributor Id"].ToString().PadLeft(15, '0')) + "'";
                                strBranch = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                strFieldName = strBranch;
                            }
                            else if (dsData.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "CUSTOMERCLASS")
                            {
                                // The class value left by ValidateFile is used; when it is empty,
                                // the default subgroup of that group is used.
                                strFieldName = "Customer Class";
                                strFieldName = dtData.Rows[i][strFieldName].ToString();
                                if (strFieldName == "")
                                {
                                    strQuery = @"select Id from subgroupmaster where groupid='" + dsData.Tables[0].Rows[j]["GroupId"].ToString() + "' and isdefault ='1'";
                                    strFieldName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                }
                            }
                            else if (dsData.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "CUSTOMERCLASS2")
                            {
                                strFieldName = "Customer Class2";
                                strFieldName = dtData.Rows[i][strFieldName].ToString();
                                if (strFieldName == "")
                                {
                                    strQuery = @"select Id from subgroupmaster where groupid='" + dsData.Tables[0].Rows[j]["GroupId"].ToString() + "' and isdefault ='1'";
                                    strFieldName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                }
                            }
                            else
                            {
                                strQuery = @"select Id from subgroupmaster where groupid='" + dsData.Tables[0].Rows[j]["GroupId"].ToString() + "' and isdefault ='1'";
                                strFieldName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            }
                            // For CUSTOMERLINKEXCEPTION columns these two checks override the
                            // subgroup value chosen above with the group and subgroup settings.
                            if (dsData.Tables[0].Rows[j]["BaseTable"].ToString().ToUpper() == "CUSTOMERLINKEXCEPTION")
                            {
                                if (dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "GROUPID")
                                {
                                    if (DefaultGroupId == "")
                                    {
                                        strFieldName = "DIVISION";
                                    }
                                    else
                                    {
                                        strFieldName = DefaultGroupId;
                                    }
                                }
                            }
                            if (dsData.Tables[0].Rows[j]["BaseTable"].ToString().ToUpper() == "CUSTOMERLINKEXCEPTION")
                            {
                                if (dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "SUBGROUPID")
                                {
                                    strFieldName = ExceptiongGroupId;
                                }
                            }
                        }
                        else if (dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "NAME")
                        {
                            // The proposed name is used when present, otherwise the distributor's
                            // customer name.
                            strFieldName = "Proposed Selsalix Customer Name";
                            if (!string.IsNullOrEmpty(dtData.Rows[i][strFieldName].ToString()))
                            {
                                strFieldName = dtData.Rows[i][strFieldName].ToString();
                            }
                            else
                            {
                                strFieldName = "Distributor Customer Name";
                                strFieldName = dtData.Rows[i][strFieldName].ToString();
                            }
                        }
                        else if (dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "GSTNUMBER")
                        {
                            strFieldName = "Proposed GST Number";

                            strFieldName = dtData.Rows[i][strFieldName].ToString();
                        }
                        else if (dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "ERPCODE")
                        {
                            strFieldName = "Presto /SFDC ID";

                            strFieldName = dtData.Rows[i][strFieldName].ToString();
                        }
                        else if (dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "ADDRESS")
                        {
                            strFieldName = "Customer Address";

                            strFieldName = dtData.Rows[i][strFieldName].ToString();
                        }
                        else if (strColName == "PIN" || strColName == "TELEPHONE" ||
                            strColName == "FAX" || strColName == "EMAILID" || strColName == "CONTACTPERSON")
                        {
                            // Contact columns are always left blank.
                            strFieldName = "";
                        }
                        else if (dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "ISACTIVE")
                        {
                            strFieldName = "1";
                        }
                        else if (dsData.Tables[0].Rows[j]["BaseTable"].ToString().ToUpper() == "OUTLETS" && dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "PAN")
                        {
                            strFieldName = "Proposed PAN Number";
                            strFieldName = dtData.Rows[i][strFieldName].ToString();
                        }
                        else if (dsData.Tables[0].Rows[j]["BaseTable"].ToString().ToUpper() == "CUSTOMERLINK")
                        {

                            // CUSTOMERLINK columns are filled only for non-exception rows;
                            // exception rows leave them empty.
                            if (isexception == false)
                            {
                                if (dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "DISTRIBUTORID")
                                {
                                    strFieldName = "Distributor Id";
                                    strFieldName = dtData.Rows[i][strFieldName].ToString();
                                }
                                if (dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "CODE")
                                {
                                    strFieldName = "Distributor Customer Code";
                                    strFieldName = dtData.Rows[i][strFieldName].ToString();
                                }
                                if (dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "ID")
                                {
                                    strFieldName = "KeyId";
                                    strFieldName = dtData.Rows[i][strFieldName].ToString();
                                }
                            }
                        }
                        else if (dsData.Tables[0].Rows[j]["BaseTable"].ToString().ToUpper() == "CUSTOMERLINKEXCEPTION")
                        {
                            // CUSTOMERLINKEXCEPTION columns are filled only for exception rows;
                            // GroupId falls back to "DIVISION" when no default group is
                            // configured.
                            if (isexception)
                            {
                                if (dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "DISTRIBUTORID")
                                {
                                    strFieldName = "Distributor Id";
                                    strFieldName = dtData.Rows[i][strFieldName].ToString();
                                }
                                if (dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "CODE")
                                {
                                    strFieldName = "Distributor Customer Code";
                                    strFieldName = dtData.Rows[i][strFieldName].ToString();
                                }
                                if (dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "ID")
                                {
                                    strFieldName = "KeyId";
                                    strFieldName = dtData.Rows[i][strFieldName].ToString();
                                }
                                if (dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "GROUPID")
                                {
                                    if (DefaultGroupId == "")
                                    {
                                        strFieldName = "DIVISION";
                                    }
                                    else
                                    {
                                        strFieldName = DefaultGroupId;
                                    }
                                }
                                if (dsData.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "SUBGROUPID")
                                {
                                    strFieldName = ExceptiongGroupId;
                                }
                            }
                        }
                        else if (dsData.Tables[0].Rows[j]["DefaultValue"].ToString() == null)
                        {
                            strFieldName = "";
                        }
                        else
                        {
                            // Any other column takes the template's DefaultValue.
                            strFieldName = dsData.Tables[0].Rows[j]["DefaultValue"].ToString();
                        }
                        dr[dsData.Tables[0].Rows[j]["columnname"].ToString()] = strFieldName;
                    }
                    // Joined values replace the single ones, so the template must define
                    // DistributorId, Code and CustomerLinkId columns.
                    if (isSalesGSTInconsistency)
                    {
                        dr["DistributorId"] = strDistributorId;
                        dr["Code"] = strDistributorCustomerCode;
                        dr["CustomerLinkId"] = strKeyId;
                    }
                    // DefaultDistributorId must also be a template column, or this assignment
                    // throws.
                    dr["DefaultDistributorId"] = dtData.Rows[i]["Distributor Id"].ToString();
                    dr["MaxSaleValueIndex"] = dtData.Rows[i]["MaxSalevalueIndex"].ToString();
                    dtInsert.Rows.Add(dr);
                }
            }
            dtInsert.AcceptChanges();
            // Rows marked "0" are removed in place; k-- re-checks the index that the next row
            // moved into.
            for (int k = 0; k < dtInsert.Rows.Count; k++)
            {
                if (dtInsert.Rows[k]["MaxSaleValueIndex"].ToString() == "0")
                {

                    dtInsert.Rows.RemoveAt(k);
                    k--;
                }
            }
            dtInsert.Columns.Remove("MaxSaleValueIndex");
            dtInsert.AcceptChanges();

        }
        catch (Exception exp)
        {
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate.aspx.cs :CreateDefaultData()", exp.ToString());
            // Rethrown wrapped, so CreateTemplates' catch reports the failure.
            throw new Exception("Error while creating Party Template.", exp);
        }
        return dtInsert;
    }

    private DataTable CreateLinkingTemplateData(DataTable dtData)
    {
        DataTable dtInsert = new DataTable();
        // This fixed column order becomes the linking CSV header.
        dtInsert.Columns.Add("Distributorid");
        dtInsert.Columns.Add("Code");
        dtInsert.Columns.Add("Targetid");
        dtInsert.Columns.Add("GroupId");
        dtInsert.Columns.Add("SubGroupId");
        DataColumn dc;
        dc = new DataColumn("UniqueId", typeof(string));
        dtInsert.Columns.Add(dc);

        dc = new DataColumn("TableName", typeof(string));
        dtInsert.Columns.Add(dc);

        bool isexception = false;
        string ExceptiongGroupId = string.Empty, DefaultGroupId = string.Empty;
        try
        {
            strQuery = "select Name from settings where id ='CustomerExceptionGroupIdDefaultValue'";
            ExceptiongGroupId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            if (ExceptiongGroupId != "")
            {
                strQuery = "select GroupId from Subgroupmaster where id='" + ExceptiongGroupId + "'";
                DefaultGroupId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }

            for (int i = 0; i < dtData.Rows.Count; i++)
            {
                DataRow dr = dtInsert.NewRow();
                // A blank flag keeps the previous row's isexception, as in the party template.
                string strisException = dtData.Rows[i]["isExceptionData"].ToString();
                if (strisException != "" && strisException == "0")
                {
                    isexception = false;
                }
                else if (strisException != "" && strisException == "1")
                {
                    isexception = true;
                }
                dr["Distributorid"] = dtData.Rows[i]["Distributor Id"].ToString();
                dr["Code"] = dtData.Rows[i]["Distributor Customer Code"].ToString();
                // Targetid is the proposed ID, which ValidateFile replaced with the customer ID
                // found in the database.
                dr["Targetid"] = dtData.Rows[i]["Proposed Selsalix ID"].ToString();
                // Only exception rows get GroupId and SubGroupId; other rows leave both empty.
                if (isexception)
                {
                    if (DefaultGroupId == "")
                    {
                        dr["GroupId"] = "DIVISION";
                    }
                    else
                    {
                        dr["GroupId"] = DefaultGroupId;
                    }
                    dr["SubGroupId"] = ExceptiongGroupId;
                }
                dtInsert.Rows.Add(dr);
                // Set after Rows.Add; the row object is the one in the table, so these values are
                // kept.
                dr["UniqueId"] = dtData.Rows[i]["KeyId"].ToString();
                dr["TableName"] = "CUSTOMERLINK";
            }

        }
        catch (Exception exp)
        {
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate.aspx.cs :CreateLinkingTemplateData()", exp.ToString());
            // Rethrown wrapped so CreateTemplates returns false.
            throw new Exception("Error while creating Party Template.", exp);
        }
        return dtInsert;
    }
    private void WriteToCsv(string FileName, DataTable dtData)
    {
        string FilePath = Server.MapPath(DirectoryName + "\\" + FileName);
        string strData = string.Empty;
        string strCols = string.Empty;
        try
        {
            StreamWriter fs = new StreamWriter(FilePath, false);
            for (int Rows = 0; Rows < dtData.Rows.Count; Rows++)
            {
                strData = string.Empty;
                strCols = string.Empty;
                for (int Cols = 0; Cols < dtData.Columns.Count; Cols++)
                {
                    // The header is built only while writing the first row, so an empty table
                    // leaves an empty file.
                    if (Rows == 0)
                    {
                        strCols = strCols + dtData.Columns[Cols].ColumnName + ",";
                    }
                    // Values are joined with commas as they are, without quotes.
                    strData = strData + dtData.Rows[Rows][Cols].ToString() + ",";
                }
                if (strCols.Length > 0)
                {
                    strCols = strCols.Substring(0, strCols.Length - 1);
                    fs.Write(strCols);
                    fs.Write(fs.NewLine);
                }
                if (strData.Length > 0)
                {
                    strData = strData.Substring(0, strData.Length - 1);
                    fs.Write(strData);
                    fs.Write(fs.NewLine);
                }
            }
            fs.Close();
        }
        catch (Exception exp)
        {
            // Errors are logged and not rethrown; CreateTemplates notices only when the file is
            // missing at zip time.
            this.exp.WriteToLog("ImportCustomerLinkingExceptionTemplate.aspx.cs :WriteToCsv() - For File:" + FileName, exp.ToString());
        }
    }
    #region[Event]
    protected void btnDownloadTemplate_Click(object sender, EventArgs e)
    {
        // hdnTemplateId records the panel shown: "1" for download, "2" for insert.
        hdnTemplateId.Value = "1";
        divControlFilter.Style.Add("display", "block");
        divDownloadTemplate.Style.Add("display", "block");
        divInsertTemplate.Style.Add("display", "none");
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();
        errCreateInsertLbl.Text = string.Empty;
        lblCreateInsertMessage.Text = string.Empty;
        errInsertLbl.Text = string.Empty;
        lblInsertMessage.Text = string.Empty;
        btnExport.Visible = false;
        // Refills the user and distributor lists for the current state selection.
        ddlState_SelectedIndexChanged(null, null);
    }
    protected void btnInsertTemplate_Click(object sender, EventArgs e)
    {
        // Switches to the upload panel; the filter lists keep their current contents.
        hdnTemplateId.Value = "2";
        divControlFilter.Style.Add("display", "block");
        divInsertTemplate.Style.Add("display", "block");
        divDownloadTemplate.Style.Add("display", "none");
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();
        errCreateInsertLbl.Text = string.Empty;
        lblCreateInsertMessage.Text = string.Empty;
        errInsertLbl.Text = string.Empty;
        lblInsertMessage.Text = string.Empty;
        btnExport.Visible = false;
    }
    #endregion[Event]
    #region
    public bool IsNumber(string strValue)
    {
        // Any number of leading minus signs followed by digits, commas or dots; "1,234.5" and
        // "-12" match, "12a" and "" do not.
        if (Regex.Match(strValue, @"^-*[0-9,\.]+$").Success)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    #endregion

    /// <summary>
    /// Get User
    /// </summary>
    protected void getUser()
    {
        string branchId = string.Empty;
        try
        {
            // A selected item supplies the id used below; the placeholder leaves it empty.
            if (ddlState.SelectedIndex > 0)
            {
                //branch
                branchId = ddlState.SelectedValue.ToString();
            }
            // Without a selection, all active users of type 2 under the login user in
            // fnGetUserChildren; with one, only those whose BRANCHID equals the selected value and
            // whose mapped area lies within Arealevelmaster.
            if (string.IsNullOrEmpty(branchId))
            {
                //Query 1 Branch null
                strQuery = "select PUSER.UserId as Id,Name from PUSER" +
                           " inner join (select USERCODE from fnGetUserChildren('" + strLoginId + "')) as au on PUSER.UserId = au.USERCODE" +
                           " where IsActive = 1 and PUSER.type = 2 order by Name";
            }
            else
            {
                //Query 2 Branch selected
               strQuery = "select distinct PUSER.UserId as Id,Name from Arealevelmaster,PUSER,UserAreaMapping," +
                              "(select USERCODE from fnGetUserChildren('" + strLoginId + "')) as au where" +
                              " Arealevelmaster.AreaParentId like '%' + UserAreaMapping.UserAreaId + '%' and UserAreaMapping.userid = PUSER.userid" +
                              " and PUSER.UserId = au.USERCODE and PUSER.IsActive = 1 and PUSER.type = 2 and PUSER.BRANCHID in ('" + EscapeSql(branchId) + "')" +
                              " order by Name  ";
            }

            // Binds the user id as value and the name as text; ddlUser_SelectedIndexChanged reads
            // the selected values.
            DataSet dsUser = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            lstUser.DataSource = dsUser;
            lstUser.DataValueField = "Id";
            lstUser.DataTextField = "Name";
            lstUser.DataBind();
        }
        catch (Exception exp)
        {
            this.exp.WriteToLog("ImportCustomerlinkingExceptionTemplate.aspx.cs page, getUser function", exp.Message);
        }
    }
}

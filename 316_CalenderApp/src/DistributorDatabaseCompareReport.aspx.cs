/*
 * Builds a report that compares distributor transaction files in a backup folder with the record
 * counts a stored procedure returns for the same distributor, file type and date range. Page_Load
 * sets up the result and error table columns on every request and fills the branch and distributor
 * lists only on the first load. btnGenerate_Click reads folder settings, collects matching files,
 * parses each one for its row count and min/max voucher dates, queries the database, and adds one
 * row per file to dtResult, then filters it into Session["CompareReport"]. btnExcel_Click exports
 * that session dataset. DisplayDifferentialData reads the hidden field value laid out like the id
 * of a difference link and stores a drill-down dataset in session for a popup page.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Globalization;
using System.Data.Odbc;
using AltaTec;


/// <summary>
/// All instance fields are rebuilt for each request because ASP.NET creates a new page object per
/// request; only Session, ViewState and control state carry values between a Generate click and a
/// later Export or drill-down.
/// </summary>
public class DistributorDatabaseCompareReport : System.Web.UI.Page
{
    /// <summary>
    /// Helper used for every scalar lookup and list fill on this page; ReturnScaler results are
    /// assigned straight to strings.
    /// </summary>
    GenClass genObj = new GenClass();
    Export exp = new Export();
    TextToDataTable txtToDt = new TextToDataTable();

    /// <summary>
    /// Folder searched for distributor files; read from SETTINGS by btnGenerate_Click and joined to
    /// each file name with a backslash.
    /// </summary>
    string strWholeFIleBackupPath = string.Empty;
    /// <summary>
    /// Folder scanned for files named with the database file type code and the distributor id; the
    /// match count fills the Pending Files column.
    /// </summary>
    string strReceiveFinalPath = string.Empty;
    string strQuery = string.Empty;
    string strConn = string.Empty;

    /// <summary>
    /// Prefix of every file name pattern searched, so a file whose name does not start with this
    /// alias and an underscore is never read.
    /// </summary>
    string COMPANYALIAS = string.Empty;
    /// <summary>
    /// Upper-cased type segment of the current file name (text after its last underscore and before
    /// its first dot); only SALE, PURCHASE and ADJUSTMENT are compared.
    /// </summary>
    string Selection = string.Empty;


    /// <summary>
    /// Distributor ERP code cut from the file name segment just before the type segment; it drives
    /// every lookup for that file.
    /// </summary>
    string DIST_ERPCODE = string.Empty;
    string strDistributorId = string.Empty;
    string strDistributor = string.Empty;

    /// <summary>
    /// Format string used with ParseExact on each line's second field; it is looked up per
    /// distributor from DistributorFileTypeSettings.
    /// </summary>
    string strDateFormat = string.Empty;
    string delimiter = string.Empty;

    /// <summary>
    /// ReadCSVToTable takes its column names from this table by position.
    /// </summary>
    DataTable dtColumns = new DataTable();
    DataTable dtData = new DataTable();

    /// <summary>
    /// One row per compared file; its 22 columns are added in Page_Load in the same order as the
    /// values passed to Rows.Add in btnGenerate_Click, so both lists must change together.
    /// </summary>
    DataTable dtResult = new DataTable();

    string FileName = string.Empty;

    /// <summary>
    /// Current raw line while a file is read in btnGenerate_Click.
    /// </summary>
    string input = string.Empty;

    /// <summary>
    /// Stays empty until the first qualifying line of a file is parsed; it marks that the min and
    /// max dates now hold real file values.
    /// </summary>
    string min = string.Empty;

    /// <summary>
    /// Collects one row per file whose parsing failed, plus one for a failure of the whole run;
    /// btnGenerate_Click writes it to the log and binds it to dgError in its finally block.
    /// </summary>
    DataTable dtErrorFiles = new DataTable();

    /// <summary>
    /// DisplayDifferentialData splits this value on underscores and expects the layout used for the
    /// difference link id built in btnGenerate_Click.
    /// </summary>
    protected HiddenField differenceDataId;
    protected DropDownList ddlBranch;
    protected DropDownList ddlIsActive;
    protected ListBox lstDistributor;
    protected DropDownList ddlType;
    protected CheckBox ChkException;
    protected Button btnGenerate;
    protected Button btReset;
    protected Button downloadExcel;
    protected DropDownList cmbFormat;
    protected Button btnExcel;
    protected Label lblErrorMsg;
    protected DataGrid dgReport;
    protected DataGrid dgError;
    protected HtmlForm form1;

    /// <summary>
    /// Database counts start as "0" so the result row has a value even before the procedure fills
    /// them.
    /// </summary>
    string strSalesDBRowCount = "0";
    string strUnlinkedDBRowCount = "0";

    string strTableName = "";

    string strColumnName = "";

    /// <summary>
    /// Receives the final filtered table; it is set to null and stored that way in session when the
    /// exception filter leaves no rows.
    /// </summary>
    DataSet dsReport = new DataSet();
    string AreaId = string.Empty;
    /// <summary>
    /// Scopes every distributor and branch query through UserAreaMapping; a missing session value
    /// becomes an empty user id after EscapeSql.
    /// </summary>
    string strLoginId = string.Empty;

    /// <summary>
    /// Runs on every request, postbacks included, so the table schemas below exist before any
    /// button handler fills them; list data is bound only on the first load and kept by view state
    /// afterwards.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["connectionstring"];

        // Five columns in the order used by the Rows.Add calls for file errors and for the
        // whole-run error; WriteToLog reads only the first two by position.
        dtErrorFiles.Columns.Add("DistributorId");
        dtErrorFiles.Columns.Add("Distributor");
        dtErrorFiles.Columns.Add("ERPCode");
        dtErrorFiles.Columns.Add("FileName");
        dtErrorFiles.Columns.Add("Error");


        diffData.Columns.Add("FileData");

        // Difference holds either a plain number or an HTML link, so the exception filter compares
        // it as text.
        dtResult.Columns.Add("DistributorId");
        dtResult.Columns.Add("Distributor");
        dtResult.Columns.Add("ERPCode");
        dtResult.Columns.Add("Type");
        dtResult.Columns.Add("Last Upload Date");
        dtResult.Columns.Add("Last Import Date");
        dtResult.Columns.Add("FileSize");
        dtResult.Columns.Add("FileMinDate");
        dtResult.Columns.Add("FileMaxDate");
        dtResult.Columns.Add("FileRecordsCount");
        dtResult.Columns.Add("DBMinDate");
        dtResult.Columns.Add("DBMaxDate");
        dtResult.Columns.Add("SalesDBRecordsCount");
        dtResult.Columns.Add("UnlinkedDBRecordsCount");


        dtResult.Columns.Add("CompetitionDBRecordsCount");

        dtResult.Columns.Add("SalesExceptionDBRecordsCount");
        dtResult.Columns.Add("CompetitionExceptionDBRecordsCount");

        dtResult.Columns.Add("DBRecordsCount");
        dtResult.Columns.Add("Difference");
        dtResult.Columns.Add("Difference %");
        dtResult.Columns.Add("File Creation Date");
        dtResult.Columns.Add("Pending Files");

        // A missing session key yields null here rather than an exception, because the casts are
        // on object values.
        AreaId = (string)Session["UserAreaID"];
        strLoginId = (string)Session["LoginId"];

        if (!this.Page.IsPostBack)
        {
            // The exception-only filter is on by default, so the first report shows only files
            // whose counts differ.
            ChkException.Checked = true;

            strLabelName = genObj.getLabelName("DISTRIBUTOR");
            // Stores the distributor label minus its last two characters; the label must be at
            // least two characters long or Substring throws.
            this.ViewState["lblDistributor"] = strLabelName.Substring(0, strLabelName.Length - 2);

            // Branches come from distributors whose area's AreaParentId contains any of the user's
            // area ids as a substring, via LIKE '%' + id + '%'.
            ddlBranch.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct branchid as Id,branch as Name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Branch");
            ddlBranch.DataTextField = "Name";
            ddlBranch.DataValueField = "id";
            ddlBranch.DataBind();
            // The placeholder sits at index 0 with an empty value; GetDistributor treats index 0
            // as no branch filter.
            ListItem item = new ListItem("Select Branch", "");
            ddlBranch.Items.Insert(0, item);


            // The first list shows only active distributors in the user's areas; item values are
            // ERP codes, which become the middle segment of the file name patterns in
            // btnGenerate_Click.
            strQuery = "select ERPCODE as Id,distributor as Distributor from pdistributor,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')  and pdistributor.AREAID = AreaParentList.Areaid and pdistributor.IsActive=1";

            strQuery += " order by distributor";

            DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "DistributorMaster", strQuery);
            lstDistributor.DataSource = ds;
            lstDistributor.DataTextField = "Distributor";
            lstDistributor.DataValueField = "Id";
            lstDistributor.DataBind();

            // Index 1 matches the active-only first list; GetDistributor keys its filter on the
            // values "1" and "2" of this drop-down.
            ddlIsActive.SelectedIndex = 1;
        }


    }

    /// <summary>
    /// A branch change rebuilds the distributor list, which drops any current selection.
    /// </summary>
    protected void ddlBranch_SelectedValueChange(Object sender, EventArgs e)
    {
        GetDistributor();
    }

    /// <summary>
    /// A status change rebuilds the distributor list with the same branch and area rules.
    /// </summary>
    protected void ddlIsActive_SelectedValueChange(object sender, EventArgs e)
    {
        GetDistributor();
    }

    /// <summary>
    /// Rebuilds the distributor list from the same area-scoped query as the branch list, adding a
    /// branch filter when a real branch is chosen and a status filter for the values "1" (active)
    /// or "2" (inactive); any other status value adds no filter, so both active and inactive
    /// distributors are listed.
    /// </summary>
    protected void GetDistributor()
    {
        string Condition = string.Empty;
        string IsActive = string.Empty;

        string Query = string.Empty;

        if (ddlBranch.SelectedIndex != 0)
        {
            // Index 0 is the "Select Branch" placeholder, so only a real branch narrows the list.
            Condition = "  and PDistributor.BranchId ='" + EscapeSql(ddlBranch.SelectedValue) + "'";
        }

        IsActive = ddlIsActive.SelectedValue;

        Query = "select distinct ERPCODE as Id,distributor as Name from PDistributor  where AREAID IN (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ";

        if (!string.IsNullOrEmpty(Condition))
        {
            Query += Condition;
        }

        if (IsActive == "1")
        {
            Query += " and PDistributor.IsActive=1";
        }
        else if (IsActive == "2")
        {
            Query += " and PDistributor.IsActive=0";
        }

        Query += " order by distributor";

        // Binding replaces the list items, so earlier selections are lost whenever this runs.
        lstDistributor.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            
        lstDistributor.DataTextField = "Name";
        lstDistributor.DataValueField = "Id";
        lstDistributor.DataBind();
    }

    /// <summary>
    /// Reads the backup, receive and alias settings, lists files that match the selected
    /// distributors and type, and for each SALE, PURCHASE or ADJUSTMENT file counts its qualifying
    /// lines and finds its voucher date range. It then calls prDBDayWiseFile for the same
    /// distributor, type and range, and adds a comparison row. The finished table is filtered,
    /// sorted, stored in Session["CompareReport"] and bound to dgReport. Any exception outside a
    /// single file's reading loop ends the whole run and shows a generic error.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {              
        strQuery = "SELECT NAME FROM SETTINGS WHERE ID = 'WholeFileBackupPath'";
        strWholeFIleBackupPath = genObj.ReturnScaler(strConn, strQuery);

        strQuery = "SELECT NAME FROM SETTINGS WHERE ID = 'RECEIVEPATH'";
        strReceiveFinalPath = genObj.ReturnScaler(strConn, strQuery);

        strQuery = "SELECT NAME FROM SETTINGS WHERE ID = 'COMPANYALIAS'";
        COMPANYALIAS = genObj.ReturnScaler(strConn, strQuery);

        // File name, size and last write time for every matched file, filled before any file is
        // opened.
        DataTable dtTempData = new DataTable();
        dtTempData.Columns.Add("FileName");
        dtTempData.Columns.Add("FileSize");
        dtTempData.Columns.Add("FileLastEditDate");

        string strFile = string.Empty;
        string[] distributorIds = null;
        string strCheckedValue = string.Empty;
        try
        {
            // Clears the previous report, grids and export controls first, so a failed run leaves
            // nothing stale to export.
            Session["CompareReport"] = null;

            dgReport.DataSource = null;
            dgReport.DataBind();
            cmbFormat.Visible = false;
            btnExcel.Visible = false;

            lblErrorMsg.Text = "";

            dgError.DataSource = null;
            dgError.DataBind();
         
            int cnt = 0;

            // With no backup path configured, nothing is searched and no message is shown.
            if (!string.IsNullOrEmpty(strWholeFIleBackupPath))
            {
                System.IO.DirectoryInfo objInfo = new System.IO.DirectoryInfo(strWholeFIleBackupPath);

                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(strWholeFIleBackupPath);
                dtTempData.Rows.Clear();

                // Sized to all list items; slots of unselected items stay null, which is why the
                // loops below skip null entries.
                distributorIds = new string[lstDistributor.Items.Count];
                int cnt1 = 0;
                foreach (ListItem item in lstDistributor.Items)
                {
                    if (item.Selected)
                    {
                        distributorIds[cnt1++] = item.Value;
                        // Only tested for emptiness, to tell whether any distributor was selected.
                        strCheckedValue = strCheckedValue + item.Value + ",";
                    }
                }

                if (strCheckedValue != "")
                {
                    // Index 0 of ddlType means all types; a chosen type narrows the pattern, e.g.
                    // alias ABC, code D01 and type Sale give ABC_D01_Sale.* in the top folder
                    // only.
                    if (ddlType.SelectedIndex > 0)
                    {
                            for (int i = 0; i < distributorIds.Length; i++)
                            {
                            
                                if (distributorIds[i] != null)
                                {
                                    foreach (System.IO.FileInfo file in di.GetFiles(COMPANYALIAS + "_" + distributorIds[i] + "_" + ddlType.SelectedItem.Text + ".*", System.IO.SearchOption.TopDirectoryOnly))
                                    {
                                        dtTempData.Rows.Add(file.Name.ToString(), file.Length, file.LastWriteTime);
                                    }
                                }
                            }

                            if (dtTempData.Rows.Count == 0)
                            {
                            lblErrorMsg.Text = "Files for selected " + strLabelName + " and Type " + ddlType.SelectedItem.Text + " Not Found.";
                            }
                    }
                    else
                    {
                        // No type chosen: every file for each selected distributor, e.g.
                        // ABC_D01_*.*.
                        for (int i = 0; i < distributorIds.Length; i++)
                        {
                            if (distributorIds[i] != null)
                            {
                                foreach (System.IO.FileInfo file in di.GetFiles(COMPANYALIAS + "_" + distributorIds[i] + "_*.*", System.IO.SearchOption.TopDirectoryOnly))
                                {
                                    dtTempData.Rows.Add(file.Name.ToString(), file.Length, file.LastWriteTime);
                                }
                            }
                        }

                        if (dtTempData.Rows.Count == 0)
                        {
                            lblErrorMsg.Text = "Files for selected " + strLabelName + " Not Found.";
                        }
                    }
                }
                else
                {
                    // No distributor selected: every distributor for the chosen type, e.g.
                    // ABC_*_Sale.*.
                    if (ddlType.SelectedIndex > 0)
                    {
                            foreach (System.IO.FileInfo file in di.GetFiles(COMPANYALIAS + "_*_" + ddlType.SelectedItem.Text + ".*", System.IO.SearchOption.TopDirectoryOnly))
                            {
                                dtTempData.Rows.Add(file.Name.ToString(), file.Length, file.LastWriteTime);
                            }

                            if (dtTempData.Rows.Count == 0)
                            {
                                lblErrorMsg.Text = "Files for Type " + ddlType.SelectedItem.Text + " Not Found.";
                            }
                    }
                    else
                    {
                        // Neither filter set: every file carrying the alias prefix.
                        foreach (System.IO.FileInfo file in di.GetFiles(COMPANYALIAS + "_*.*", System.IO.SearchOption.TopDirectoryOnly))
                        {
                            dtTempData.Rows.Add(file.Name.ToString(), file.Length, file.LastWriteTime);
                        }

                        if (dtTempData.Rows.Count == 0)
                        {
                            lblErrorMsg.Text = "Files Not Found.";
                        }
                    }
                    
                }

                if (dtTempData.Rows.Count > 0)
                {
                    for (int i = 0; i < dtTempData.Rows.Count; i++)
                    {
                        // Per-file error flag and size are reset so one file's failure or size
                        // does not carry to the next.
                        cnt = 0;
                        longFileSize = 0;

                        strFile = dtTempData.Rows[i][0].ToString();

                        if (dtTempData.Rows[i][1].ToString() != "")
                        {
                            longFileSize = Convert.ToInt64(dtTempData.Rows[i][1].ToString());
                        }

                        // The last write time stored in the temp table is parsed back into a
                        // DateTime for the File Creation Date column.
                        dtCreationDate = Convert.ToDateTime(dtTempData.Rows[i][2].ToString());

                        // schema.ini and names without an underscore cannot carry a distributor
                        // code and type, so they are skipped.
                        if (strFile != "schema.ini" && strFile.Contains("_"))
                        {
                          
                          
                                intFileRowCount = 0;
                           

                                strSalesDBRowCount = "0";

                                // For ABC_D01_Sale.csv the text before the first dot is
                                // ABC_D01_Sale; cutting after position 7 (the file name's last
                                // underscore) gives Sale, then SALE. This requires the last
                                // underscore to come before the first dot, or Substring throws and
                                // the outer catch ends the run.
                                Selection = strFile.Substring(0, strFile.IndexOf('.'));
                                Selection = Selection.Substring(strFile.LastIndexOf('_') + 1);
                                Selection = Selection.ToUpper();

                                // Files of any other type are skipped without a result row or an
                                // error row.
                                if (Selection == "SALE" || Selection == "PURCHASE" || Selection == "ADJUSTMENT")
                                {
                                    // ABC_D01_Sale.csv is cut to ABC_D01 and then to D01, so an
                                    // ERP code containing an underscore would be read only partly.
                                    DIST_ERPCODE = strFile.Substring(0, strFile.LastIndexOf('_'));
                                    DIST_ERPCODE = DIST_ERPCODE.Substring(DIST_ERPCODE.LastIndexOf('_') + 1);

                                    strQuery = "SELECT distributorid FROM pdistributor WHERE ERPCode = '" + EscapeSql(DIST_ERPCODE) + "'";
                                    strDistributorId = genObj.ReturnScaler(strConn, strQuery);

                                    strQuery = "SELECT distributor FROM pdistributor WHERE ERPCode = '" + EscapeSql(DIST_ERPCODE) + "'";
                                    strDistributor = genObj.ReturnScaler(strConn, strQuery);

                                    strQuery = "SELECT DateFormat FROM DistributorFileTypeSettings WHERE DISTRIBUTORID = '" + EscapeSql(strDistributorId) + "'";
                                    strDateFormat = genObj.ReturnScaler(strConn, strQuery);

                                    // The backup path is expected not to end with a separator,
                                    // since one is always added here.
                                    FileName = strWholeFIleBackupPath + @"\" + strFile;

                                    System.IO.StreamReader sr1 = File.OpenText(FileName);
                                 
                                    // Both dates default to the current time; if no line qualifies
                                    // they stay there, and that one-day range is what the
                                    // procedure is asked about.
                                    DateTime maxfileDate = DateTime.Now;
                                    DateTime minfileDate = DateTime.Now;

                                    min = "";                                  

                                    DataTable dtFileData = new DataTable();
                                    DataTable dTable = new DataTable();

                                    // Fields are matched to these ten names by position, so a line
                                    // with more than ten fields throws on the column lookup and is
                                    // recorded as a file error.
                                    string strColumns = "VoucherNumber,VoucherDate,VendorCode,ProductCode,SaleQuantity,FreeQuantity,ChalanNumber,ChalanDate,Packing,Prst";

                                    string[] columnNames = strColumns.Split(',');

                                    for (int j = 0; j < columnNames.Count(); j++)
                                    {
                                        dtFileData.Columns.Add(columnNames[j]);
                                        dTable.Columns.Add(columnNames[j]);
                                    }

                                    // An empty file is never read, and the size check at the
                                    // comparison step also gives it no result row.
                                    if (longFileSize > 0)
                                    {
                                        while ((input = sr1.ReadLine()) != null)
                                        {
                                            try
                                            {
                                                // A line counts only when it is non-blank, longer
                                                // than 25 characters after trimming and free of
                                                // DATERANGE; it is counted before parsing, so a line
                                                // that then fails is still in the count.
                                                if (input.Trim() != "" && input.Trim().Length > 25 && !input.Trim().Contains("DATERANGE"))
                                                {
                                                    intFileRowCount++;

                                                    // Splits on the quote-comma-quote sequence, so
                                                    // "A","B" becomes "A and B" with one stray quote
                                                    // each; the quotes are removed below.
                                                    string[] strFileData = input.Split(new string[] { "\",\"" }, StringSplitOptions.None);

                                                    DataRow dr = dtFileData.NewRow();
                                                    for (var j = 0; j < strFileData.Count(); j++)
                                                    {
                                                        // Quantity and Prst fields must be numeric; an empty
                                                        // or non-numeric value makes Convert.ToDecimal throw
                                                        // and the file is logged as an error.
                                                        if (dtFileData.Columns[j].ColumnName.ToString().ToLower() == "salequantity")
                                                        {
                                                            decimal d = Convert.ToDecimal(strFileData[j].Replace("\"", ""));
                                                            strFileData[j] = string.Format("{0:N4}", d);
                                                        }
                                                        if (dtFileData.Columns[j].ColumnName.ToString().ToLower() == "freequantity")
                                                        {
                                                            decimal d = Convert.ToDecimal(strFileData[j].Replace("\"", ""));
                                                            strFileData[j] = string.Format("{0:N4}", d);
                                                        }
                                                        if (dtFileData.Columns[j].ColumnName.ToString().ToLower() == "prst")
                                                        {
                                                            decimal d = Convert.ToDecimal(strFileData[j].Replace("\"", ""));
                                                            strFileData[j] = string.Format("{0:N2}", d);
                                                        }

                                                        dr[dtFileData.Columns[j]] = strFileData[j].Replace("\"", "");
                                                    }
                                                    dtFileData.Rows.Add(dr);

                                                    // The second field is VoucherDate; it must match the
                                                    // distributor's date format exactly or ParseExact
                                                    // throws and reading of this file stops.
                                                    string strMinMax = Convert.ToString(strFileData[1]);
                                                    strMinMax = strMinMax.Replace("\"", string.Empty);

                                                    DateTime minmaxDate = DateTime.ParseExact(strMinMax, strDateFormat, System.Globalization.CultureInfo.InvariantCulture);

                                                    // The first parsed date sets both bounds; later
                                                    // dates only widen them.
                                                    if (min == "")
                                                    {
                                                        min = minmaxDate.ToString();
                                                        minfileDate = minmaxDate;
                                                        maxfileDate = minmaxDate;
                                                    }
                                                    else
                                                    {
                                                        if (minfileDate > minmaxDate)
                                                        {
                                                            minfileDate = minmaxDate;
                                                        }
                                                        if (maxfileDate < minmaxDate)
                                                        {
                                                            maxfileDate = minmaxDate;
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception exc)
                                            {
                                                // One bad line ends reading of this file; cnt = 1
                                                // keeps it out of the comparison while the remaining
                                                // files are still processed.
                                                dtErrorFiles.Rows.Add(strDistributorId, strDistributor, DIST_ERPCODE, strFile, "Error While calculating date -- " + exc.Message);
                                                cnt = 1;
                                                break;
                                            }
                                        }
                                    }

                                    sr1.Close();

                                    // Maps the file type to the code stored in FileWiseHashCode
                                    // and passed to the procedure; Selection can only be one of
                                    // these three values here.
                                    switch (Selection)
                                    {
                                        case "SALE":
                                            strTableName = "Sales";    
                                            strColumnName = "SaleQuantity";
                                            strFWHCFileType = "IN";

                                            break;
                                        case "PURCHASE":
                                            strTableName = "Purchases";
                                            strColumnName = "PurchaseQuantity";
                                            strFWHCFileType = "DN";

                                            break;
                                        case "ADJUSTMENT":
                                            strTableName = "OtherTransaction";
                                            strColumnName = "SaleQuantity";
                                            strFWHCFileType = "OT";

                                            break;
                                    }

                                    if (cnt == 0 && longFileSize > 0)
                                    {
                                        // Grouping by distributor and file type gives at most one
                                        // row: the latest import and app import times for this
                                        // distributor and type.
                                        strQuery = "select FORMAT(MAX(lastimportdate),'dd/MMM/yyyy hh:mm:ss') as lastimportdate, FORMAT(MAX(WinAppImportTime),'dd/MMM/yyyy hh:mm:ss') as WinAppImportTime, distributorid,FileTYpe  from FileWiseHashCode where DistributorId='" + EscapeSql(strDistributorId) + "' and FileTYpe='" + EscapeSql(strFWHCFileType) + "' group by distributorid,FileTYpe ";

                                        DataSet ds5 = new DataSet();
                                        ds5 = genObj.FillCombo(strConn, "", strQuery);

                                        if (ds5.Tables.Count > 0)
                                        {
                                            if (ds5.Tables[0].Rows.Count > 0)
                                            {
                                                // Last Upload Date takes the lastimportdate column
                                                // and Last Import Date takes WinAppImportTime.
                                                strLastUploadDate = ds5.Tables[0].Rows[0][0].ToString();
                                                strLastImportDate = ds5.Tables[0].Rows[0][1].ToString();
                                            }
                                        }

                                        DataSet ds = new DataSet();
                                        // The file's date range is sent as day/month-name/year;
                                        // Replace turns any culture date separator rendered as a
                                        // dash into a slash. The trailing 1 is a fifth argument
                                        // that the drill-down call does not pass.
                                        string strQ = "exec prDBDayWiseFile '" + EscapeSql(strDistributorId) + "','" + (Convert.ToDateTime(minfileDate).ToString("dd/MMM/yyyy")).Replace("-", "/") + "','" + (Convert.ToDateTime(maxfileDate).ToString("dd/MMM/yyyy")).Replace("-", "/") + "','" + EscapeSql(strFWHCFileType) + "',1";
                                        exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :DisplayDifferentialData()", " " + strQ);

                                        // The connection is not opened here; Fill opens a closed
                                        // connection and closes it again afterwards. A timeout of
                                        // 0 lets the procedure run without limit.
                                        OdbcDataAdapter odbcdAdvanced = new OdbcDataAdapter(strQ, odbcconn);
                                        odbcdAdvanced.SelectCommand.CommandTimeout = 0;
                                        odbcdAdvanced.Fill(ds);

                                        // The first result set must have at least five rows with
                                        // the count in column 1, in this order: sales,
                                        // competition, sales exception, competition exception,
                                        // unlinked. Fewer rows throw and the outer catch ends the
                                        // whole run.
                                        DataTable dt8 = ds.Tables[0];

                                        strSalesDBRowCount = dt8.Rows[0][1].ToString();
                                        strCompetitionSalesDBRowCount = dt8.Rows[1][1].ToString();
                                        intSalesExceptionDBRecordsCount = Convert.ToInt32(dt8.Rows[2][1]);

                                        intCompetitionExceptionDBRecordsCount = Convert.ToInt32(dt8.Rows[3][1]);
                                        strUnlinkedDBRowCount = dt8.Rows[4][1].ToString();


                                        // The second result set's first row carries the database
                                        // min and max dates, shown as returned.
                                        DataTable dt1 = ds.Tables[1];
                                        string strDBMinDate = dt1.Rows[0][0].ToString();
                                        string strDBMaxDate = dt1.Rows[0][1].ToString();

                                        // The number of rows in the third result set is the
                                        // database record count compared with the file.
                                        int intDBRowCount = ds.Tables[2].Rows.Count;
                                        intTotalDBRecordCount = intDBRowCount;
                                        dTable = ds.Tables[2];

                                        // Example: 95 database rows against 100 file lines give -5
                                        // and -5.000%; with 0 file lines the difference times 100
                                        // is shown, so 3 database rows give 300.000%.
                                        intDifference = intDBRowCount - intFileRowCount;

                                        if (intFileRowCount == 0)
                                        {
                                            decDiffPercentage = Convert.ToDecimal(intDifference) * 100;
                                        }
                                        else
                                        {
                                            decDiffPercentage = (Convert.ToDecimal(intDifference) / Convert.ToDecimal(intFileRowCount)) * 100;
                                        }

                                        System.IO.DirectoryInfo di2 = new System.IO.DirectoryInfo(strReceiveFinalPath);

                                        // Pending files are named code_id_*, e.g. IN_7_*.* for id
                                        // "007", because int.Parse drops leading zeros; a
                                        // non-numeric id throws.
                                        System.IO.FileInfo[] objFileInfo2 = di2.GetFiles(strFWHCFileType + "_" + int.Parse(strDistributorId).ToString() + "_*.*", System.IO.SearchOption.TopDirectoryOnly);

                                        string strDifferentialDID = "";
                                        if (intDifference != 0)
                                        {
                                            // Link id layout is ERP code, distributor id, type,
                                            // min date, max date joined by underscores, with dates
                                            // in the default DateTime.ToString form;
                                            // DisplayDifferentialData splits it back on
                                            // underscores, so none of these parts may contain one.
                                            strDifferentialDID = "<a href='#' id='" + DIST_ERPCODE + "_" + strDistributorId + "_" + Selection + "_" + minfileDate + "_" + maxfileDate + "' runat='server' onclick='displayDifferential(this);' >" + intDifference + "</a>";
                                        }
                                        else
                                        {
                                            strDifferentialDID = intDifference.ToString();
                                        }

                                        // Values follow the dtResult column order set up in
                                        // Page_Load, one per column.
                                        dtResult.Rows.Add(strDistributorId, strDistributor, DIST_ERPCODE, Selection, strLastUploadDate, strLastImportDate, longFileSize, minfileDate.ToString("dd/MMM/yyyy"), maxfileDate.ToString("dd/MMM/yyyy"), intFileRowCount, strDBMinDate, strDBMaxDate, strSalesDBRowCount, strUnlinkedDBRowCount, strCompetitionSalesDBRowCount,
                                            intSalesExceptionDBRecordsCount, intCompetitionExceptionDBRecordsCount, intTotalDBRecordCount, strDifferentialDID, string.Format("{0:#,0.000}", decDiffPercentage), dtCreationDate.ToString("dd/MMM/yyyy"), objFileInfo2.Length);
                                    }
                                }
                        }
                    }

                    if (dtResult.Rows.Count > 0)
                    {
                        DataTable dt = new DataTable();

                        if (ChkException.Checked)
                        {
                            DataRow[] drRows;

                            // Difference is compared as text, so link strings count as non-zero
                            // and only rows holding exactly "0" drop out; rows are sorted by
                            // Distributor then Type.
                            drRows = dtResult.Select("Difference <> '0'", "Distributor,Type");

                            if (drRows.Length > 0)
                            {
                                dt = dtResult.Select("Difference <> '0'", "Distributor,Type").CopyToDataTable();
                            }
                            else
                            {
                                // Null marks that the exception filter left nothing, which leads
                                // to the "No data Found." branch below.
                                dt = null;
                            }
                        }
                        else
                        {

                            // Without the filter every row is kept, only sorted.
                            dt = dtResult.Select("", "Distributor,Type").CopyToDataTable();
                        }

                        if (dt != null)
                        {
                            // CopyToDataTable produces a table that belongs to no dataset, so it
                            // can be added here.
                            dsReport.Tables.Add(dt);
                            
                            btnExcel.Enabled = true;
                        }
                        else
                        {
                            // A null dataset is stored in session, so the export button is
                            // disabled for this result.
                            dsReport = null;
                            lblErrorMsg.Text = "No data Found.";

                            btnExcel.Enabled = false;
                        }

                        Session["CompareReport"] = dsReport;

                        dgReport.DataSource = dsReport;
                        dgReport.DataBind();

                        // The export controls are shown even when the filter left no rows; only
                        // the button's enabled state reflects that.
                        cmbFormat.Visible = true;
                        btnExcel.Visible = true;
                    }
                    else
                    {
                        lblErrorMsg.Text = "No data Found.";

                        btnExcel.Enabled = false;
                    }
                }

              
            }

        }
        catch (Exception ex)
        {
            // Whole-run failures use the method name in the first column, which WriteToLog writes
            // as the first logged value.
            dtErrorFiles.Rows.Add("btnGenerate_Click", "", "", "", "Error While generating report -- " + ex.Message);
            lblErrorMsg.Text = "Error While generating report";
        }
        finally
        {
            
            // Runs on success too, so file errors from a run that otherwise worked are still
            // logged and shown.
            if (dtErrorFiles.Rows.Count > 0)
            {
                WriteToLog(dtErrorFiles);
                dgError.DataSource = dtErrorFiles;
                dgError.DataBind();
            }
        }

    }

    /// <summary>
    /// Re-runs prDBDayWiseFile for one result row and stores its first table in session as DBData
    /// for the popup page. It takes the distributor id, type and date range from the hidden field,
    /// not from fields, since none of the generate run's state survives to this request. Errors are
    /// logged and shown as a generic message, and the connection is closed in finally.
    /// </summary>
    public void DisplayDifferentialData(object sender, System.EventArgs e)
    {
        
        exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :DisplayDifferentialData()", " Inside DisplayDifferentialData");
       
        try
        {
            string selectedValue = differenceDataId.Value;
            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :DisplayDifferentialData()", " " + selectedValue);

            
            // For D01_12_SALE_<min>_<max> this gives the ERP code D01, the id 12, the type SALE
            // and two date strings; the dates are parsed with the current culture, which must
            // match the one that formatted them.
            string[] aa = selectedValue.Split('_');
            string strERPCode = aa[0].ToString();
            string strDistributorId = aa[1].ToString();
            string Selection = aa[2].ToString();
            DateTime strFarPointStartTime = Convert.ToDateTime(aa[3]);
            string strFromDate = (strFarPointStartTime.ToString("dd/MMM/yyyy")).Replace("-", "/");
            DateTime strFarPointEndTime = Convert.ToDateTime(aa[4]);
            string strToDate = (strFarPointEndTime.ToString("dd/MMM/yyyy")).Replace("-", "/");

            DataSet dsDiffData = new DataSet();
            string FWHCFileType = string.Empty;

            // Closing first makes the following Open valid whatever state the connection was left
            // in; Fill then uses the open connection and leaves it open for the finally block to
            // close.
            odbcconn.Close();

            odbcconn.Open();
                    // An unexpected type leaves the code empty, and the procedure is still called
                    // with it.
                    switch (Selection)
                    {
                        case "SALE":
                            FWHCFileType = "IN";

                            break;
                        case "PURCHASE":
                            FWHCFileType = "DN";

                            break;
                        case "ADJUSTMENT":
                            FWHCFileType = "OT";

                            break;
                    }

            // Called with four arguments, unlike the five-argument call in btnGenerate_Click.
            strQuery = "exec prDBDayWiseFile '" + EscapeSql(strDistributorId) + "','" + strFromDate + "','" + strToDate + "','" + FWHCFileType + "'";
            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :DisplayDifferentialData()", " " + strQuery);

            OdbcDataAdapter odbcdAdvanced = new OdbcDataAdapter(strQuery, odbcconn);
            odbcdAdvanced.SelectCommand.CommandTimeout = 0;
            odbcdAdvanced.Fill(dsDiffData);

            // Throws if the procedure returns no result set; the catch below then logs it.
            dsDiffData.Tables[0].TableName = "DBData";

            Session["dsDifferencialDBReport"] = dsDiffData;

            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :DisplayDifferentialData()", "Executed");

            // The popup gets the type text such as SALE in its FWHCFileType parameter, not the
            // IN/DN/OT code; both values are URL-encoded.
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "popup", "<script language='javascript'>$(document).ready(function() {popup('DistributorDayWiseDBDifference.aspx?FWHCFileType=" + HttpUtility.UrlEncode(Selection) + "&ERPCode=" + HttpUtility.UrlEncode(strERPCode) + "');});</script>");
        }
        catch (Exception ex)
        {
            // The inner exception's message is logged when there is one, otherwise the outer
            // message.
            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :DisplayDifferentialData()", (ex.InnerException != null ? ex.InnerException.Message : ex.Message).ToString());
            lblErrorMsg.Text = "Error While generating report";
        }
        finally
        {
            if (odbcconn.State == ConnectionState.Open)
                odbcconn.Close();
        }
    }
   
    /// <summary>
    /// Function used to converts a CSV file to DataTable based on dateformat and then it ll be used to convert to dataset
    /// </summary>
    /// <param name="path">Path of the File</param>
    /// <param name="fileName">File name of the CSV File</param>
    /// <param name="Selection">Transaction type of the file</param>
    /// <param name="DISTDATEFORMAT">Date format of the distributor</param>
    /// <returns>DataTable</returns>
    public DataTable ReadCSVToTable(string path, string fileName,string Selection, string DISTDATEFORMAT)
    {
        StreamReader objSR; DataTable dtblSource = null; string strDate = string.Empty;

        try
        {
            DateTime dateDate = new DateTime(1900, 1, 1);
            // Renders the code's fixed 1900 date in the distributor's format; this string becomes
            // every row's expiry date below.
            string ImportDateFormat = dateDate.ToString(DISTDATEFORMAT, System.Globalization.CultureInfo.InvariantCulture);
                // The delimiter is always a double quote, so rows split on the quote-comma-quote
                // sequence.
                delimiter = "\"";
            if (delimiter == "\"")
            {
                delimiter = "\"";
            }
            DataTable dataTable = new DataTable();
                string inputLine = null; int cnt = 0;
             
                    try
                    {

                        using (objSR = File.OpenText(path + "\\" + fileName))
                        {
                            while ((inputLine = objSR.ReadLine()) != null)
                            {
                                // Removes the outer quotes; a line shorter than two characters
                                // throws here, which ends reading but keeps the rows already
                                // added.
                                inputLine = inputLine.Substring(1, inputLine.Length - 2);
                                inputLine = inputLine.Replace("'", "`");
                                string[] splitdata = inputLine.Split(new[] { delimiter + "," + delimiter }, StringSplitOptions.None);
                                if (splitdata.Length > 0)
                                {
                                    // Only the first line defines columns; cnt ends at its field
                                    // count, and a later line with more fields than that throws
                                    // when ItemArray is set.
                                    if (cnt == 0)
                                    {

                                        foreach (string item in splitdata)
                                        {
                                            // dtColumns must have at least as many columns as the
                                            // first line has fields, otherwise this lookup throws.
                                            dataTable.Columns.Add(dtColumns.Columns[cnt].ColumnName.ToString());

                                            cnt += 1;

                                        }
                                    }
                                    DataRow datarw = dataTable.NewRow();
                                    datarw.ItemArray = splitdata;
                                    dataTable.Rows.Add(datarw);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :ReadCSVToTable(),Reading file to DataTable", ex.ToString());
                    }
                    try
                    {
                        {
                            // Transaction files are recognized by a code prefix or a type word
                            // anywhere in Selection.
                            if (Selection.StartsWith("IN") || Selection.Contains("SALE") || Selection.StartsWith("DN") || Selection.Contains("PURCHASE") || Selection.StartsWith("OT") || Selection.Contains("ADJUSTMENT"))
                            {
                                for (cnt = 0; cnt < dataTable.Rows.Count; cnt++)
                                {
                                // The columns salequantity, freequantity, prst and expirydate must
                                // exist, or the lookup throws and the method returns null; values
                                // are formatted without group separators, unlike the N4 format
                                // used in btnGenerate_Click.
                                if (dataTable.Rows[cnt]["salequantity"].ToString() != "")
                                {
                                    dataTable.Rows[cnt]["salequantity"] = string.Format("{0:0.0000}",Convert.ToDouble(dataTable.Rows[cnt]["salequantity"].ToString()));
                                }
                                if (dataTable.Rows[cnt]["freequantity"].ToString() != "")
                                {
                                    dataTable.Rows[cnt]["freequantity"] = string.Format("{0:0.0000}", Convert.ToDouble(dataTable.Rows[cnt]["freequantity"].ToString()));
                                }
                                if (dataTable.Rows[cnt]["prst"].ToString() != "")
                                {
                                    dataTable.Rows[cnt]["prst"] = string.Format("{0:0.00}", Convert.ToDouble(dataTable.Rows[cnt]["prst"].ToString()));
                                }
                                    // Every case, default included, assigns the same placeholder,
                                    // so each row's expiry date ends up as the rendered fixed date
                                    // whatever the file held.
                                    switch (dataTable.Rows[cnt]["expirydate"].ToString())
                                    {
                                        case "":
                                            dataTable.Rows[cnt]["expirydate"] = ImportDateFormat;
                                            break;
                                        case "12:00:00 A":
                                            dataTable.Rows[cnt]["expirydate"] = ImportDateFormat;
                                            break;
                                        case "0         ":
                                            dataTable.Rows[cnt]["expirydate"] = ImportDateFormat;
                                            break;
                                        case "  /  /    ":
                                            dataTable.Rows[cnt]["expirydate"] = ImportDateFormat;
                                            break;
                                        case "12:00:00 AM":
                                            dataTable.Rows[cnt]["expirydate"] = ImportDateFormat;
                                            break;
                                        case "0":
                                            dataTable.Rows[cnt]["expirydate"] = ImportDateFormat;
                                            break;
                                        case "/  /":
                                            dataTable.Rows[cnt]["expirydate"] = ImportDateFormat;
                                            break;
                                        case "-  -":
                                            dataTable.Rows[cnt]["expirydate"] = ImportDateFormat;
                                            break;
                                        case "00:00:00":
                                            dataTable.Rows[cnt]["expirydate"] = ImportDateFormat;
                                            break;
                                        default:
                                            dataTable.Rows[cnt]["expirydate"] = ImportDateFormat;
                                            break;
                                    }


                                }

                            }
                           
                            else if (Selection.StartsWith("PR") || Selection.Contains("PRODUCT"))
                            {
                                for (cnt = 0; cnt < dataTable.Rows.Count; cnt++)
                                {
                                    // Product files get status "1" on every row.
                                    dataTable.Rows[cnt]["status"] = "1";
                                }
                            }
                            // Marks all rows unchanged before the table is returned.
                            dataTable.AcceptChanges();
                            dtblSource = dataTable;
                        }
                    }
                    catch (Exception exc)
                    {
                        exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :ReadCSVToTable()", exc.ToString());
                    }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :ReadCSVToTable()", ex.ToString());
        }
        return dtblSource;

    }

    /// <summary>
    /// Writes the report held in Session["CompareReport"] to a file under the page's folder in the
    /// chosen format and opens it in a new browser window by script. Index 0 gives html, 1 xls, 2
    /// csv and 3 txt. With no report in session, the csv and txt paths throw on the null dataset
    /// and the error label is shown.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            string strFilter = string.Empty;
            strFilter = (string)this.ViewState["ReportCriteria"];

            string strPath = string.Empty;
            string strFileName = string.Empty;
            string strExtn = string.Empty;
            string strPath1 = string.Empty;
            string strBg = string.Empty;
            string strFileNameCRpt = string.Empty;

            DataSet ds1 = new DataSet();
            if (cmbFormat.SelectedIndex == 0)
            {
                strExtn = "html";
            }
            else if (cmbFormat.SelectedIndex == 1)
            {
                strExtn = "xls";
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                strExtn = "csv";
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                strExtn = "txt";
            }
            // The name combines the session user name, a fixed title and the current time, so
            // repeated exports by one user within the same second reuse a file.
            strPath = Session["UserName"] + "_DistributorDatabaseFileCompareReport_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExtn;

            strFileName = "Distributor Database File Compare Report";

            strFilter = " Generated On " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");

            string filePath = string.Empty;
            filePath = Server.MapPath(strPath);
            // An existing file is removed first so the append below starts from an empty file.
            if (File.Exists(filePath))
            {

                File.Delete(filePath);
            }
            if (cmbFormat.SelectedIndex == 0 || cmbFormat.SelectedIndex == 1)
            {
                StringWriter str = new StringWriter();
                HtmlTextWriter htw = new HtmlTextWriter(str);

                // HTML and Excel both start from the HTML text built from the session dataset.
                string strText = exp.Export_Master_Excel((string)Session["CompName"], strFileName, "", "", strFilter, (DataSet)Session["CompareReport"], true, true);

                StreamWriter sw = File.AppendText(filePath);
                sw.WriteLine(strText);
                sw.Close();

                if (cmbFormat.SelectedIndex == 1)
                {
                    // The xls choice only converts the written file when the session's IsExcel
                    // flag is true; otherwise the HTML content stays under the .xls name.
                    Boolean blnIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                    if (blnIsExcel == true)
                    {
                        genObj.SaveAsExcel(filePath);
                    }
                }
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                ds1 = (DataSet)Session["CompareReport"];

                // The CSV layout is title line, filter line, then for each table a blank line, a
                // header of column names and one line per row with every value in double quotes,
                // e.g. "D01","12".
                StreamWriter sw = new StreamWriter(filePath, false);
                string sHead = "";
                sHead = strFileName;
                sw.Write(sHead);
                sw.Write(sw.NewLine);

                sHead = strFilter;
                sw.Write(sHead);
                sw.Write(sw.NewLine);

                for (int k = 0; k < ds1.Tables.Count; k++)
                {
                    sw.Write(sw.NewLine);
                    sHead = "";
                    for (int a = 0; a < ds1.Tables[k].Columns.Count; a++)
                    {
                        sHead = sHead + ds1.Tables[k].Columns[a].ColumnName + ",";
                    }
                    if (sHead.Length > 0)
                    {
                        sHead = sHead.Substring(0, sHead.Length - 1);
                        sw.Write(sHead);
                        sw.Write(sw.NewLine);
                    }


                    foreach (DataRow dr in ds1.Tables[k].Rows)
                    {
                        sHead = "";
                        for (int a = 0; a < ds1.Tables[k].Columns.Count; a++)
                        {
                            sHead = sHead + "\"" + dr[a].ToString() + "\"" + ",";
                        }
                        if (sHead.Length > 0)
                        {
                            sHead = sHead.Substring(0, sHead.Length - 1);
                            sw.Write(sHead);
                            sw.Write(sw.NewLine);
                        }
                    }
                }
                sw.Close();
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                ds1 = (DataSet)Session["CompareReport"];

                StreamWriter sw = new StreamWriter(filePath, false);
                string sHead = "";
                sHead = strFileName;
                sw.Write(sHead);
                sw.Write(sw.NewLine);

                sHead = strFilter;
                sw.Write(sHead);
                sw.Write(sw.NewLine);

                for (int k = 0; k < ds1.Tables.Count; k++)
                {


                    // The text layout pads each column to its widest value or header plus two
                    // spaces; for Type with values SALE and PURCHASE the width is 8, so each cell
                    // takes 10 characters.
                    DataTable BsX = ds1.Tables[k];

                    int[] ColsLen = new int[BsX.Columns.Count];
                    for (int Cx = 0; Cx < BsX.Columns.Count; Cx++)
                    {
                        ColsLen[Cx] = BsX.Columns[Cx].ColumnName.Length;

                        foreach (DataRow Rw in BsX.Rows)
                        {
                            if (!(Rw.IsNull(Cx)))
                            {
                                int XLen = Rw[Cx].ToString().Length;
                                if (XLen > ColsLen[Cx])
                                    ColsLen[Cx] = XLen;
                            }
                        }
                    }

                    for (int Ix = 0; Ix < BsX.Columns.Count; Ix++)
                        sw.Write(BsX.Columns[Ix].ColumnName.PadRight(ColsLen[Ix] + 2));
                    sw.WriteLine();
                    foreach (DataRow Rw in BsX.Rows)
                    {
                        for (int Ix = 0; Ix < BsX.Columns.Count; Ix++)
                        {
                            if (!(Rw.IsNull(Ix)))
                                sw.Write(Rw[Ix].ToString().PadRight(ColsLen[Ix] + 2));
                            else
                                sw.Write("".PadRight(ColsLen[Ix] + 2));
                        }
                        sw.WriteLine();
                    }

                }
                sw.Close();
            }
            // The browser opens the same relative path the file was mapped from; the key guard
            // registers the script only once per response.
            string strScript = "<script language=JavaScript>window.open('" + strPath + "','CompareReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs:In btnExcel_Click ", ex.ToString());
            lblErrorMsg.Text = "Error while Exporting data.";
        }

    }


    /// <summary>
    /// Validation error while uploading
    /// </summary>
    /// <param name="dt">DataTable</param>
    public void WriteToLog(DataTable dt)
    {
        string FileName = "DistributorDatabaseCompareReportErrorLog.txt";
        string input = "";
        string header = "";

        string path = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='IMPORTPATH'");
        // IMPORTPATH is expected to end with a separator, since Log\ is appended directly.
        path = path + "Log\\";
        
        string logPath = path + FileName;

        if (!File.Exists(logPath))
        {
            header = "DateTime" + "," + "FileName" + "," + "Error";
        }

        StreamWriter sw = new StreamWriter(logPath, true);

        if (!String.IsNullOrEmpty(header))
        {
            sw.Write(header);
            sw.Write(sw.NewLine);
        }

        sw.Write(DateTime.Now.ToString());
        sw.Write(sw.NewLine);

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            input = string.Empty;
            // Only columns 0 and 1 are written; for file errors these are the distributor id and
            // name.
            input = "\"" + DateTime.Today + "\"" + "," + "\"" + dt.Rows[i][0].ToString().Trim() + "\"" + "," + "\"" + dt.Rows[i][1].ToString().Trim() + "\"";
            sw.Write(input);
            sw.Write(sw.NewLine);
        }
        sw.Write(sw.NewLine);
        sw.Close();
    }

    /// <summary>
    /// Clears the stored report and grids and restores the first-load defaults; ddlIsActive is set
    /// to index 1 before GetDistributor runs so the rebuilt list uses that status filter.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        Session["CompareReport"] = null;
        ChkException.Checked = true;
        ddlIsActive.SelectedIndex = 1;
        lstDistributor.ClearSelection();
        GetDistributor();
        ddlType.SelectedIndex = 0;
        ddlBranch.SelectedIndex = 0;
        dgReport.DataSource = null;
        dgReport.DataBind();
        cmbFormat.Visible = false;
        btnExcel.Visible = false;

        lblErrorMsg.Text = "";

        dgError.DataSource = null;
        dgError.DataBind();
    }

    /// <summary>
    /// Doubles every single quote so a value can sit inside a quoted SQL literal, e.g. O'Neil
    /// becomes O''Neil; null becomes an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    /// <summary>
    /// Qualifying lines of the current file; it is reset before each file is read.
    /// </summary>
    private int intFileRowCount;

    private int intSalesDBRowCount;
    private int intUnlinkedDBRowCount;
    private int intDifference;

    /// <summary>
    /// Signed percentage of the difference against the file line count, shown with three decimals.
    /// </summary>
    private decimal decDiffPercentage;

    private System.DateTime dtCreationDate;
    private long longFileSize;

    

    private int intCompetitionSalesDBRowCount;
    private int intTotalDBRecordCount;

    private int intSalesExceptionNegativeDBRecordsCount;
    private int intSalesExceptionPositiveDBRecordsCount;
    private int intSalesExceptionDBRecordsCount;

    private int intCompetitionExceptionNegativeDBRecordsCount;
    private int intCompetitionExceptionPositiveDBRecordsCount;
    private int intCompetitionExceptionDBRecordsCount;
    
    string strLastUploadDate = string.Empty;
    string strLastImportDate = string.Empty;
    string strFWHCFileType = string.Empty;

    string strDBMinDate = string.Empty;
    string strDBMaxDate = string.Empty;

    string strUnlinkedDBmaxDate = string.Empty;

    string strCompetitionSalesDBRowCount = "0";
    string strCompetitionDBmaxDate = string.Empty;

    string strSalesExceptionNegativeDBRecordsCount = "0";
    string strSalesExceptionPositiveDBRecordsCount = "0";
    string strSalesExceptionDBmaxDate = string.Empty;

    string strCompetitionExceptionNegativeDBRecordsCount = "0";
    string strCompetitionExceptionPositiveDBRecordsCount = "0";
    string strCompetitionExceptionDBmaxDate = string.Empty;

    string strLabelName = string.Empty;
    DataTable diffData = new DataTable();

    /// <summary>
    /// One connection per page instance: btnGenerate_Click lets Fill open and close it, while
    /// DisplayDifferentialData opens it explicitly and closes it in finally.
    /// </summary>
    OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

}

/*
 * Compares distributor transaction files in a backup folder with the records the database holds
 * for the same distributor, file type and date range, and shows the differences as a report. On
 * first load the branch and distributor lists are bound, limited to areas mapped to the logged-in
 * user. The generate handler reads folder paths and the company alias from SETTINGS and collects
 * the matching files. It parses each sale, purchase or adjustment file for its line count and
 * voucher-date range, runs prDBDayWiseFile over that range and adds one result row per file. The
 * result goes to Session["CompareReport"], which the grid and the export handler read;
 * DisplayDifferentialData reruns the procedure for one difference link and hands its rows to a
 * popup page through Session. Problems are gathered in dtErrorFiles, shown in dgError and appended
 * to a log file.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Data.Odbc;
using System.Web.UI;
using System.Web.UI.WebControls;
using AltaTec;

public partial class DistributorDatabaseCompareReport : System.Web.UI.Page
{
    #region Declaration
    /// <summary>
    /// Page-level helpers and working state. A new page object serves each request, so every field
    /// here starts from these initial values on each postback; nothing carries over except through
    /// Session or ViewState.
    /// </summary>
    GenClass genObj = new GenClass();
    Export exp = new Export();
    TextToDataTable txtToDt = new TextToDataTable();
    string strWholeFIleBackupPath = string.Empty;
    string strReceiveFinalPath = string.Empty;
    string strQuery = string.Empty;
    string strConn = string.Empty;
    string COMPANYALIAS = string.Empty;
    string Selection = string.Empty; //Sales or Purchase or Product or Scheme or Brand etc.
    string DIST_ERPCODE = string.Empty;
    string strDistributorId = string.Empty;
    string strDistributor = string.Empty;
    string strDateFormat = string.Empty;

    string delimiter = string.Empty;
    /// <summary>
    /// Page-level column and data tables. btnGenerate_Click declares locals with the same names, so
    /// it never touches these; ReadCSVToTable takes its column names from this dtColumns by
    /// position.
    /// </summary>
    DataTable dtColumns = new DataTable();
    DataTable dtData = new DataTable();

    /// <summary>
    /// One row per compared file, in the column order set up in Page_Load; btnGenerate_Click
    /// filters and sorts it into the report.
    /// </summary>
    private DataTable dtResult = new DataTable();
    private string FileName = string.Empty;
    private string input = string.Empty;

    /// <summary>
    /// Text form of the first parsed voucher date; an empty value means no date has been seen yet
    /// for the current file.
    /// </summary>
    string min = string.Empty;
    
    private int intFileRowCount = 0; //Count Of Records in Each File.
    string strSalesDBRowCount = "0";//Count Of Records in Database.
    string strUnlinkedDBRowCount = "0";//Count Of Unlinked Records in Unlinked Database.
    private int intSalesDBRowCount = 0; //Count Of Records in Database.
    private int intUnlinkedDBRowCount = 0;//Count Of Unlinked Records in Unlinked Database.
    private int intDifference = 0; //Difference Count Of Records
    private decimal decDiffPercentage = 0;
    private DateTime dtCreationDate = DateTime.Now;
    private long longFileSize = 0;
    /// <summary>
    /// Collects per-file and whole-run failures with the columns DistributorId, Distributor,
    /// ERPCode, FileName and Error; the finally block of btnGenerate_Click shows and logs it when
    /// it has rows.
    /// </summary>
    DataTable dtErrorFiles = new DataTable();
    string strTableName = "";
    string strColumnName = "";
    /// <summary>
    /// Receives the filtered copy of dtResult; it is set to null when the exception filter leaves
    /// no rows.
    /// </summary>
    DataSet dsReport = new DataSet();

    private string AreaId = string.Empty;
    string strLoginId = string.Empty;

    string strLastUploadDate = string.Empty;
    string strLastImportDate = string.Empty;
    string strFWHCFileType = string.Empty;

    string strDBMinDate = string.Empty;
    string strDBMaxDate = string.Empty;
    string strUnlinkedDBmaxDate = string.Empty;

    string strCompetitionSalesDBRowCount = "0";
    int intCompetitionSalesDBRowCount = 0;
    string strCompetitionDBmaxDate = string.Empty;
    int intTotalDBRecordCount = 0;
    string strSalesExceptionNegativeDBRecordsCount = "0";
    string strSalesExceptionPositiveDBRecordsCount = "0";
    int intSalesExceptionNegativeDBRecordsCount = 0;
    int intSalesExceptionPositiveDBRecordsCount = 0;
    int intSalesExceptionDBRecordsCount = 0;
    string strSalesExceptionDBmaxDate = string.Empty;
    string strCompetitionExceptionNegativeDBRecordsCount = "0";
    string strCompetitionExceptionPositiveDBRecordsCount = "0";
    int intCompetitionExceptionNegativeDBRecordsCount = 0;
    int intCompetitionExceptionPositiveDBRecordsCount = 0;
    int intCompetitionExceptionDBRecordsCount = 0;
    string strCompetitionExceptionDBmaxDate = string.Empty;

    string strLabelName = string.Empty;
    DataTable diffData = new DataTable();
    /// <summary>
    /// Voucher date of the line being parsed; shared across files but reassigned before each use.
    /// </summary>
    DateTime t = new DateTime();

    /// <summary>
    /// Used by both prDBDayWiseFile calls. The data adapter in btnGenerate_Click opens and closes
    /// it itself, while DisplayDifferentialData opens it explicitly and closes it in its finally
    /// block.
    /// </summary>
    OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    #endregion

    /// <summary>
    /// Doubles every single quote so that the value can sit inside a single-quoted SQL literal, for
    /// example O'Neil becomes O''Neil. Null is returned as null, and concatenating null into a
    /// query string adds nothing, so a missing login id becomes UserId = ''.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Connection string used for every SETTINGS and distributor lookup made through genObj.
        strConn = ConfigurationSettings.AppSettings["connectionstring"];

        // Columns are added on every request, postbacks included, because each request builds
        // fresh tables; skipping this on postback would leave the tables without columns.
        dtErrorFiles.Columns.Add("DistributorId");
        dtErrorFiles.Columns.Add("Distributor");
        dtErrorFiles.Columns.Add("ERPCode");
        dtErrorFiles.Columns.Add("FileName");
        dtErrorFiles.Columns.Add("Error");

        diffData.Columns.Add("FileData");

        //******* starts date range Wise Header ********//
        dtResult.Columns.Add("DistributorId");
        // Column order matters: the Rows.Add call in btnGenerate_Click passes its values
        // positionally in exactly this order, and the sort and filter use the Distributor, Type
        // and Difference names.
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

        // A missing session value casts to null rather than throwing; strLoginId then filters the
        // lookup queries by user id.
        AreaId = ((string)Session["UserAreaID"]);
        strLoginId = ((string)Session["LoginId"]);


        // Defaults and list bindings are set only on the first request so that postbacks keep the
        // user's selections.
        if (!this.Page.IsPostBack)
        {
            ChkException.Checked = true;
            // The label keeps all but its last two characters, so a 12-character label is stored
            // as its first 10. Labels of two characters or fewer, and an empty label, fall back to
            // DISTRIBUTOR.
            strLabelName = genObj.getLabelName("DISTRIBUTOR");
            if (!string.IsNullOrEmpty(strLabelName) && strLabelName.Length > 2)
            {
                this.ViewState["lblDistributor"] = strLabelName.Substring(0, strLabelName.Length - 2);
            }
            else
            {
                this.ViewState["lblDistributor"] = "DISTRIBUTOR";
            }

            //Bind Branch
            ddlBranch.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], ""
                  , "select distinct branchid as Id,branch as Name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Branch");
            // The branch query picks distinct branches of distributors whose area appears in
            // AreaParentList with an AreaParentId containing one of the user's mapped area ids as
            // a substring.
            ddlBranch.DataTextField = "Name";
            ddlBranch.DataValueField = "id";
            ddlBranch.DataBind();
            // An empty-valued first item stands for all branches; GetDistributor checks index 0 to
            // skip the branch filter.
            ListItem li = new ListItem("Select Branch", "");
            ddlBranch.Items.Insert(0, li);

            //Bind Distributor       

            strQuery = "select ERPCODE as Id,distributor as Distributor from pdistributor,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')  and pdistributor.AREAID = AreaParentList.Areaid and pdistributor.IsActive=1";

            strQuery += " order by distributor";
            // On first load only active distributors in the user's areas are listed, with the ERP
            // code as the item value. Later bindings go through GetDistributor, which applies the
            // branch and active filters instead.
            DataSet dsParent = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "DistributorMaster", strQuery);

            lstDistributor.DataSource = dsParent;
            lstDistributor.DataTextField = "Distributor";
            lstDistributor.DataValueField = "Id";
            lstDistributor.DataBind();

            // Sets the default active filter before any postback calls GetDistributor.
            ddlIsActive.SelectedIndex = 1;

        }
    }//Page_Load ends here
    /// <summary>
    /// Both filter drop-downs rebuild the distributor list with the same query builder.
    /// </summary>
    protected void ddlBranch_SelectedValueChange(object sender, EventArgs e)
    {
        GetDistributor();
    }
    protected void ddlIsActive_SelectedValueChange(object sender, EventArgs e)
    {
        GetDistributor();
    }
    /// <summary>
    /// Rebuilds lstDistributor from the user's areas. A branch is added only when something other
    /// than the first item is chosen. Active value "1" keeps IsActive=1, "2" keeps IsActive=0, and
    /// any other value adds no active filter. Rebinding replaces the items, so any earlier
    /// distributor selection is lost.
    /// </summary>
    protected void GetDistributor()
    {
        string Criteria_Branch = string.Empty, valueIsActive = string.Empty;

        string strDistributorQuery = string.Empty;
        if (ddlBranch.SelectedIndex != 0)
        {
            // The branch id is quoted and escaped and appended as an extra AND condition on the
            // base query.
            Criteria_Branch = "  and PDistributor.BranchId ='" + EscapeSql(ddlBranch.SelectedValue) + "'";
        }
        valueIsActive = ddlIsActive.SelectedValue;
        //bind distributor
        strDistributorQuery = "select distinct ERPCODE as Id,distributor as Name from PDistributor  where AREAID IN (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ";
        if (!string.IsNullOrEmpty(Criteria_Branch))
        {
            strDistributorQuery += Criteria_Branch;
        }

        if (valueIsActive == "1")
        {
            strDistributorQuery += " and PDistributor.IsActive=1";
        }
        else if (valueIsActive == "2")
        {
            strDistributorQuery += " and PDistributor.IsActive=0";
        }

        // The ORDER BY must come last, after all optional conditions have been appended.
        strDistributorQuery += " order by distributor";
        lstDistributor.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], ""
            , strDistributorQuery);
        lstDistributor.DataTextField = "Name";
        lstDistributor.DataValueField = "Id";
        lstDistributor.DataBind();
    }
    /// <summary>
    /// Builds the comparison report. It reads the paths and alias, collects matching files, parses
    /// each transaction file, queries the database for the same range and type, then filters, sorts
    /// and binds the results. Any exception not caught per file ends the whole run with one error
    /// row, and the finally block always shows and logs whatever errors were collected.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        // Files are read from the WholeFileBackupPath folder, pending files are counted in
        // RECEIVEPATH, and COMPANYALIAS is the leading part of every file name pattern searched
        // below.
        strQuery = "SELECT NAME FROM SETTINGS WHERE ID = 'WholeFileBackupPath'";
        strWholeFIleBackupPath = genObj.ReturnScaler(strConn, strQuery);

        strQuery = "SELECT NAME FROM SETTINGS WHERE ID = 'RECEIVEPATH'";
        strReceiveFinalPath = genObj.ReturnScaler(strConn, strQuery);

        strQuery = "SELECT NAME FROM SETTINGS WHERE ID = 'COMPANYALIAS'";
        COMPANYALIAS = genObj.ReturnScaler(strConn, strQuery);

        // Holds name, size and last write time for each file found before any parsing starts.
        DataTable dtFiles = new System.Data.DataTable();
        dtFiles.Columns.Add("FileName");
        dtFiles.Columns.Add("FileSize");
        dtFiles.Columns.Add("FileLastEditDate");

        string fName = string.Empty;
        string[] DistribuorName = null;
        string strDist = string.Empty;
        try
        {
            // Clears the previous report, export controls and errors so that a failed run does not
            // leave stale output on the page.
            Session["CompareReport"] = null;
            dgReport.DataSource = null;
            dgReport.DataBind();
            cmbFormat.Visible = false;
            btnExcel.Visible = false;
            lblErrorMsg.Text = "";
            dgError.DataSource = null;
            dgError.DataBind();

            int intFlag = 0;
            // With no backup path configured nothing is searched and no message is shown.
            if (strWholeFIleBackupPath != null && strWholeFIleBackupPath != "")
            {
                DirectoryInfo direcotry = new DirectoryInfo(strWholeFIleBackupPath);

                direcotry = new DirectoryInfo(strWholeFIleBackupPath);

                dtFiles.Rows.Clear();
                // Sized to the total item count but filled only with selected values from index 0
                // upward, so the unused slots stay null and the loops below skip them.
                DistribuorName = new string[lstDistributor.Items.Count];
                int idx = 0;
                foreach (ListItem li in lstDistributor.Items)
                {
                    if (li.Selected == true)
                    {
                        DistribuorName[idx++] = li.Value;
                        strDist = strDist + li.Value + ",";
                    }
                }
                // strDist is non-empty only when at least one distributor is selected; otherwise
                // files for every distributor matching the alias are searched.
                if (strDist != "")
                {
                    // Index 0 of ddlType means any type; any other index adds the item's text as
                    // the last part of the file name.
                    if (ddlType.SelectedIndex > 0)
                    {
                        for (int s = 0; s < DistribuorName.Length; s++)
                        {
                            if (DistribuorName[s] != null)
                            {
                                // Matches names of the form alias_ERPCODE_Type.anything in the top
                                // folder only; for example alias ABC, code D001 and type Sale give
                                // the pattern ABC_D001_Sale.*.
                                foreach (var file in direcotry.GetFiles(COMPANYALIAS + "_" + DistribuorName[s] + "_" + ddlType.SelectedItem.Text + ".*", SearchOption.TopDirectoryOnly))
                                    dtFiles.Rows.Add(new object[] { file.Name.ToString(), file.Length, file.LastWriteTime });
                            }
                        }
                        // An empty search only sets a message; processing still goes on to the
                        // checks below, which find no rows.
                        if (dtFiles.Rows.Count == 0)
                        {
                            lblErrorMsg.Text = "Files for selected " + strLabelName + " and Type " + ddlType.SelectedItem.Text + " Not Found.";
                        }

                    }
                    else
                    {
                        for (int s = 0; s < DistribuorName.Length; s++)
                        {
                            if (DistribuorName[s] != null)
                            {
                                // Without a type, every file of the selected distributor that
                                // starts with alias_ERPCODE_ is taken, whatever its type.
                                foreach (var file in direcotry.GetFiles(COMPANYALIAS + "_" + DistribuorName[s] + "_*.*", SearchOption.TopDirectoryOnly))
                                    dtFiles.Rows.Add(new object[] { file.Name.ToString(), file.Length, file.LastWriteTime });
                            }
                        }
                        if (dtFiles.Rows.Count == 0)
                        {
                            lblErrorMsg.Text = "Files for selected " + strLabelName + " Not Found.";
                        }

                    }

                }
                else
                {
                    if (ddlType.SelectedIndex > 0)
                    {
                        // No distributor selected: the underscore-bounded wildcard stands for any
                        // ERP code followed by the chosen type.
                        foreach (var file in direcotry.GetFiles(COMPANYALIAS + "_*_" + ddlType.SelectedItem.Text + ".*", SearchOption.TopDirectoryOnly))
                            dtFiles.Rows.Add(new object[] { file.Name.ToString(), file.Length, file.LastWriteTime });

                        if (dtFiles.Rows.Count == 0)
                        {
                            lblErrorMsg.Text = "Files for Type " + ddlType.SelectedItem.Text + " Not Found.";
                        }
                    }
                    else
                    {
                        // Neither filter set: every file whose name starts with the alias and an
                        // underscore is taken.
                        foreach (var file in direcotry.GetFiles(COMPANYALIAS + "_*.*", SearchOption.TopDirectoryOnly))
                            dtFiles.Rows.Add(new object[] { file.Name.ToString(), file.Length, file.LastWriteTime });
                        if (dtFiles.Rows.Count == 0)
                        {
                            lblErrorMsg.Text = "Files Not Found.";
                        }
                    }
                }

                // Each file is processed separately; the per-file counters are reset at the top of
                // the loop so that values from the previous file do not leak into this one.
                if (dtFiles.Rows.Count > 0)
                {
                    for (int i = 0; i < dtFiles.Rows.Count; i++)
                    {
                        intFlag = 0;
                        longFileSize = 0;
                        fName = dtFiles.Rows[i][0].ToString();
                        // Size comes from FileInfo.Length; only files with a size above zero are
                        // read and compared later.
                        if (dtFiles.Rows[i][1].ToString() != "")
                        {

                            longFileSize = long.Parse(dtFiles.Rows[i][1].ToString());
                        }

                        // The file's last write time is reported as the File Creation Date column.
                        dtCreationDate = Convert.ToDateTime(dtFiles.Rows[i][2].ToString());

                        // Files without an underscore, and schema.ini, produce no row and no
                        // error.
                        if (fName != "schema.ini")
                        {
                            if (fName.Contains("_"))
                            {

                                intFileRowCount = 0;
                                strSalesDBRowCount = "0";
                                // Selection is the text between the last underscore and the first
                                // dot. For ABC_D001_Sale.txt the prefix is ABC_D001_Sale and the
                                // cut starts after index 8, giving Sale, then SALE. fName's
                                // LastIndexOf is used on the shorter prefix, which works while the
                                // last underscore comes before the first dot.
                                Selection = fName.Substring(0, fName.IndexOf('.'));
                                Selection = Selection.Substring(fName.LastIndexOf('_') + 1);
                                Selection = Selection.ToUpper();
                                exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :btnGenerate_Click() Info Line no-", "335 strFileName-" + fName + " Selection-" + Selection);
                                // Only these three types are compared; files of any other type are
                                // skipped silently.
                                if (Selection == "SALE" || Selection == "PURCHASE" || Selection == "ADJUSTMENT")
                                {
                                    // The ERP code is the segment before the last underscore:
                                    // ABC_D001_Sale.txt gives ABC_D001 and then D001.
                                    DIST_ERPCODE = fName.Substring(0, fName.LastIndexOf('_'));
                                    exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :btnGenerate_Click() Info Line no-", "340 strFileName-" + fName + " DIST_ERPCODE-" + DIST_ERPCODE);
                                    DIST_ERPCODE = DIST_ERPCODE.Substring(DIST_ERPCODE.LastIndexOf('_') + 1);
                                    exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :btnGenerate_Click() Info Line no-", "342 strFileName-" + fName + " DIST_ERPCODE-" + DIST_ERPCODE);

                                    // Distributor id and name come from pdistributor by ERP code,
                                    // and the date format comes from that distributor's
                                    // DistributorFileTypeSettings row; each lookup is a separate
                                    // query.
                                    strQuery = "SELECT distributorid FROM pdistributor WHERE ERPCode = '" + EscapeSql(DIST_ERPCODE) + "'";
                                    strDistributorId = genObj.ReturnScaler(strConn, strQuery);

                                    strQuery = "SELECT distributor FROM pdistributor WHERE ERPCode = '" + EscapeSql(DIST_ERPCODE) + "'";
                                    strDistributor = genObj.ReturnScaler(strConn, strQuery);

                                    strQuery = "SELECT DateFormat FROM DistributorFileTypeSettings WHERE DISTRIBUTORID = '" + EscapeSql(strDistributorId) + "'";
                                    strDateFormat = genObj.ReturnScaler(strConn, strQuery);

                                    // The backup path is joined with a backslash, so it must not
                                    // already end with one.
                                    FileName = strWholeFIleBackupPath + "\\" + fName;

                                    // This reader is closed after the line loop, which also
                                    // happens when a parse error breaks out of it. An exception
                                    // outside the inner try skips the close.
                                    StreamReader re = System.IO.File.OpenText(FileName);
                                    // Both bounds start at the current time, so a file with no
                                    // countable line is compared over a range of today only.
                                    DateTime intFileMinDt = DateTime.Now;
                                    DateTime intFileMaxDt = DateTime.Now;
                                    min = "";


                                    // These locals shadow the page fields of the same names;
                                    // dtColumns collects the parsed rows and defines the expected
                                    // ten fields.
                                    DataTable dtColumns = new DataTable();
                                    DataTable dtData = new DataTable();

                                    // Fields map to these names by position, so VoucherDate must
                                    // be the second field of each line.
                                    string names = "VoucherNumber,VoucherDate,VendorCode,ProductCode,SaleQuantity,FreeQuantity,ChalanNumber,ChalanDate,Packing,Prst";
                                    string[] columns = names.Split(',');
                                    for (int i1 = 0; i1 < columns.Count(); i1++)
                                    {

                                        dtColumns.Columns.Add(columns[i1]);
                                        dtData.Columns.Add(columns[i1]);
                                    }

                                    // Empty files are neither read nor compared, so they add no
                                    // result row.
                                    if (longFileSize > 0)
                                    {
                                        // Blank lines, lines of 25 characters or fewer after
                                        // trimming, and lines containing DATERANGE are neither
                                        // counted nor parsed. Every other line counts toward
                                        // intFileRowCount before it is parsed.
                                        while ((input = re.ReadLine()) != null)
                                        {
                                            try
                                            {
                                                if (input.Trim() != "" && input.Trim().Length > 25 && input.Trim().Contains("DATERANGE") == false)
                                                {
                                                    intFileRowCount++;
                                                    string pattern = input;
                                                    // Splitting on quote-comma-quote keeps commas inside
                                                    // a field. The first field keeps a leading quote and
                                                    // the last a trailing quote, which the Replace calls
                                                    // below remove.
                                                    string[] arrSplitedString = pattern.Split(new string[] { "\",\"" }, StringSplitOptions.None);
                                                    DataRow dr = dtColumns.NewRow();
                                                    for (int intParaCount = 0; intParaCount < arrSplitedString.Count(); intParaCount++)
                                                    {
                                                        // Quantities are normalised to four decimals and
                                                        // Prst to two with the N format, which also adds the
                                                        // current culture's group separators, for example
                                                        // 1234.5 becomes 1,234.5000. A non-numeric value
                                                        // throws and ends parsing of this file.
                                                        if (dtColumns.Columns[intParaCount].ColumnName.ToString().ToLower() == "salequantity")
                                                        {
                                                            var saleParam = Convert.ToDecimal(arrSplitedString[intParaCount].Replace("\"", ""));
                                                            arrSplitedString[intParaCount] = string.Format("{0:N4}", saleParam);
                                                        }

                                                        if (dtColumns.Columns[intParaCount].ColumnName.ToString().ToLower() == "freequantity")
                                                        {
                                                            var freeParam = Convert.ToDecimal(arrSplitedString[intParaCount].Replace("\"", ""));
                                                            arrSplitedString[intParaCount] = string.Format("{0:N4}", freeParam);
                                                        }

                                                        if (dtColumns.Columns[intParaCount].ColumnName.ToString().ToLower() == "prst")
                                                        {
                                                            var prstParam = Convert.ToDecimal(arrSplitedString[intParaCount].Replace("\"", ""));
                                                            arrSplitedString[intParaCount] = string.Format("{0:N2}", prstParam);
                                                        }
                                                        // Quotes are stripped from every field before
                                                        // storing. A line with more than ten fields has no
                                                        // column for the eleventh, so it throws and is
                                                        // reported as a parse error.
                                                        dr[dtColumns.Columns[intParaCount]] = arrSplitedString[intParaCount].Replace("\"", "");
                                                    }

                                                    dtColumns.Rows.Add(dr);

                                                    // The voucher date is the second field. It is parsed
                                                    // with the distributor's configured format using the
                                                    // invariant culture, or with current-culture rules
                                                    // when no format is configured.
                                                    String FileDt = Convert.ToString(arrSplitedString[1]);
                                                    FileDt = FileDt.Replace("\"", String.Empty);
                                                    if (strDateFormat != "")
                                                        t = DateTime.ParseExact(FileDt, strDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                                                    else
                                                        t = Convert.ToDateTime(FileDt);

                                                    // The first parsed date sets both bounds; each later
                                                    // date widens the minimum or maximum as needed.
                                                    if (min == "")
                                                    {
                                                        min = t.ToString();

                                                        intFileMinDt = t;
                                                        intFileMaxDt = t;
                                                    }
                                                    else
                                                    {
                                                        if (intFileMinDt > t)
                                                        {
                                                            intFileMinDt = t;
                                                        }
                                                        if (intFileMaxDt < t)
                                                        {
                                                            intFileMaxDt = t;
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // Any failure on a line records one error for the
                                                // file, marks it with intFlag and stops reading, so
                                                // that file adds no result row.
                                                dtErrorFiles.Rows.Add(strDistributorId, strDistributor, DIST_ERPCODE, fName, "Error While calculating date -- " + ex.Message);
                                                intFlag = 1;
                                                break;
                                            }
                                        }
                                    }
                                    re.Close();

                                    // Maps the file type to the code used by FileWiseHashCode, by
                                    // prDBDayWiseFile and by the pending file names: SALE to IN,
                                    // PURCHASE to DN, ADJUSTMENT to OT.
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
                                    // Only files that were fully parsed and not empty reach the
                                    // database comparison.
                                    if (intFlag == 0 && longFileSize > 0)
                                    {
                                        // Takes the latest lastimportdate and WinAppImportTime for
                                        // this distributor and type. If no row comes back, the two
                                        // date fields keep the values from the previous file in
                                        // this run, or stay empty for the first one.
                                        strQuery = "select FORMAT(MAX(lastimportdate),'dd/MMM/yyyy hh:mm:ss') as lastimportdate, FORMAT(MAX(WinAppImportTime),'dd/MMM/yyyy hh:mm:ss') as WinAppImportTime, distributorid,FileTYpe  from FileWiseHashCode where DistributorId='" + EscapeSql(strDistributorId) + "' and FileTYpe='" + strFWHCFileType + "' group by distributorid,FileTYpe ";
                                        DataSet ds = new System.Data.DataSet();
                                        ds = genObj.FillCombo(strConn, "", strQuery);

                                        if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                                        {
                                            strLastUploadDate = ds.Tables[0].Rows[0][0].ToString();
                                            strLastImportDate = ds.Tables[0].Rows[0][1].ToString();
                                        }

                                        DataSet dsFileCompareCount = new System.Data.DataSet();
                                        // The custom format's slash becomes the culture's date
                                        // separator, so a dash is turned back into a slash to
                                        // always send dd/MMM/yyyy text.
                                        string strFileMinDate = Convert.ToDateTime(intFileMinDt).ToString("dd/MMM/yyyy").Replace("-", "/");
                                        string strFileMaxDate = Convert.ToDateTime(intFileMaxDt).ToString("dd/MMM/yyyy").Replace("-", "/");
                                        // ODBC binds the question marks by position, so the four
                                        // parameters must be added in this order; their names are
                                        // ignored. The trailing 1 is fixed in the call text and is
                                        // not sent by DisplayDifferentialData.
                                        strQuery = "exec prDBDayWiseFile ?,?,?,?,1";

                                        exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :DisplayDifferentialData()", " " + strQuery + " " + strDistributorId + "," + strFileMinDate + "," + strFileMaxDate + "," + strFWHCFileType);
                                        OdbcDataAdapter da = new OdbcDataAdapter(strQuery, odbcconn);
                                        // A timeout of zero lets the procedure run with no time
                                        // limit.
                                        da.SelectCommand.CommandTimeout = 0;
                                        // Fill opens and closes odbcconn itself because the
                                        // connection is closed at this point.
                                        da.SelectCommand.Parameters.AddWithValue("@DistributorId", (object)strDistributorId ?? DBNull.Value);
                                        da.SelectCommand.Parameters.AddWithValue("@FromDate", strFileMinDate);
                                        da.SelectCommand.Parameters.AddWithValue("@ToDate", strFileMaxDate);
                                        da.SelectCommand.Parameters.AddWithValue("@FileType", (object)strFWHCFileType ?? DBNull.Value);
                                        da.Fill(dsFileCompareCount);

                                        min = "";

                                        // The procedure must return at least three tables. Table 0
                                        // needs five rows whose second column holds, in order, the
                                        // sales, competition, sales exception, competition
                                        // exception and unlinked counts; table 1 holds the
                                        // database min and max dates. A shorter result throws and
                                        // ends the whole run.
                                        DataTable dtTableCount = dsFileCompareCount.Tables[0];
                                        strSalesDBRowCount = dtTableCount.Rows[0][1].ToString();
                                        strCompetitionSalesDBRowCount = (dtTableCount.Rows[1][1].ToString());
                                        intSalesExceptionDBRecordsCount = Convert.ToInt32(dtTableCount.Rows[2][1]);
                                        intCompetitionExceptionDBRecordsCount = Convert.ToInt32(dtTableCount.Rows[3][1]);
                                        strUnlinkedDBRowCount = dtTableCount.Rows[4][1].ToString();

                                        DataTable dtDate = dsFileCompareCount.Tables[1];
                                        strDBMinDate = dtDate.Rows[0][0].ToString();
                                        strDBMaxDate = dtDate.Rows[0][1].ToString();

                                        // The database side of the comparison is the number of
                                        // rows in table 2, not the counts from table 0.
                                        int intRecordCount = dsFileCompareCount.Tables[2].Rows.Count;
                                        intTotalDBRecordCount = intRecordCount;
                                        dtData = dsFileCompareCount.Tables[2];


                                        // Positive means the database holds more records than the
                                        // file; for 95 database rows and 100 file lines the
                                        // difference is -5.
                                        intDifference = intRecordCount - intFileRowCount;

                                        // With no file lines the percentage is the difference
                                        // times 100 to avoid dividing by zero, so 3 database rows
                                        // give 300.
                                        if (intFileRowCount == 0)
                                        {
                                            decDiffPercentage = (Convert.ToDecimal(intDifference) * Convert.ToDecimal(100));

                                        }
                                        else
                                        {
                                            // Otherwise it is relative to the file count: -5 over
                                            // 100 lines gives -5, shown as -5.000.
                                            decDiffPercentage = (Convert.ToDecimal(intDifference) / Convert.ToDecimal(intFileRowCount) * Convert.ToDecimal(100));
                                        }
                                        DirectoryInfo direcotryPending = new DirectoryInfo(strReceiveFinalPath);
                                        // Counts files still waiting in the receive folder whose
                                        // names start with the type code and distributor id, for
                                        // example IN_id_ followed by anything.
                                        FileInfo[] fileList = direcotryPending.GetFiles(strFWHCFileType + "_" + strDistributorId.ToString() + "_*.*", SearchOption.TopDirectoryOnly);
                                        string strDifference = "";
                                        // A zero difference is stored as plain 0, which is the
                                        // value the exception filter below excludes.
                                        if (intDifference != 0)
                                        {
                                            // The link id packs ERP code, distributor id, type and
                                            // both date bounds joined by underscores, in the order
                                            // DisplayDifferentialData splits
                                            // differenceDataId.Value. The dates use the default
                                            // DateTime text, which must be parseable back by
                                            // Convert.ToDateTime.
                                            strDifference = "<a href='#' id='" + HttpUtility.HtmlAttributeEncode(DIST_ERPCODE + "_" + strDistributorId + "_" + Selection + "_" + intFileMinDt + "_" + intFileMaxDt) + "' runat='server' onclick='displayDifferential(this);' >" + intDifference + "</a>";
                                        }
                                        else
                                        {
                                            strDifference = intDifference.ToString();
                                        }

                                        // Values are positional and must match the column order
                                        // set up in Page_Load.
                                        dtResult.Rows.Add(strDistributorId, strDistributor, DIST_ERPCODE, Selection, strLastUploadDate, strLastImportDate, longFileSize, intFileMinDt.ToString("dd/MMM/yyyy"), intFileMaxDt.ToString("dd/MMM/yyyy"), intFileRowCount
                                              , strDBMinDate, strDBMaxDate, strSalesDBRowCount, strUnlinkedDBRowCount, strCompetitionSalesDBRowCount, intSalesExceptionDBRecordsCount,
                                              intCompetitionExceptionDBRecordsCount, intTotalDBRecordCount
                                              , strDifference, string.Format("{0:#,0.000}", decDiffPercentage)
                                              , dtCreationDate.ToString("dd/MMM/yyyy"), fileList.Length);
                                    }
                                }
                            }
                        }
                    }
                    if (dtResult.Rows.Count > 0)
                    {
                        DataTable dtResult1 = new DataTable();
                        // With exceptions only checked, rows with a zero difference are dropped;
                        // both branches sort by Distributor and then Type.
                        if (ChkException.Checked == true)
                        {
                            DataRow[] dr1 = dtResult.Select("Difference <> '0'", "Distributor,Type");
                            if (dr1.Length > 0)
                            {
                                dtResult1 = dtResult.Select("Difference <> '0'", "Distributor,Type").CopyToDataTable();
                            }
                            else
                            {
                                // No differing rows clears dsReport, so the session value and the
                                // grid both end up empty and the message is shown.
                                dtResult1 = null;

                            }
                        }
                        else
                        {
                            // An empty filter selects every row, so only the sort applies.
                            dtResult1 = dtResult.Select("", "Distributor,Type").CopyToDataTable();
                        }
                        if (dtResult1 != null)
                        {
                            dsReport.Tables.Add(dtResult1);
                            btnExcel.Enabled = true;
                        }
                        else
                        {
                            dsReport = null;
                            lblErrorMsg.Text = "No data Found.";
                            btnExcel.Enabled = false;
                        }
                        // Export reads the report from this session entry, so it always reflects
                        // the last generated run.
                        Session["CompareReport"] = dsReport;
                        dgReport.DataSource = dsReport;
                        dgReport.DataBind();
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
            // A failure outside the per-line parsing ends the run; the method name goes into the
            // DistributorId column to mark where it came from.
            dtErrorFiles.Rows.Add("btnGenerate_Click", "", "", "", "Error While generating report -- " + ex.Message);
            lblErrorMsg.Text = "Error While generating report";
        }
        finally
        {
            // Runs after success or failure, so per-file parse errors are logged and shown even
            // when a report was built.
            if (dtErrorFiles.Rows.Count > 0)
            {
                WriteToLog(dtErrorFiles);
                dgError.DataSource = dtErrorFiles;
                dgError.DataBind();
            }
        }
    }
    /// <summary>
    /// Handles a difference link. It splits the posted id into ERP code, distributor id, type and
    /// date bounds, reruns prDBDayWiseFile for that range, stores the DataSet in Session for the
    /// popup and registers a script that opens DistributorDayWiseDBDifference.aspx. Any failure is
    /// logged and shown as a generic message.
    /// </summary>
    public void DisplayDifferentialData(object sender, EventArgs e)
    {
        exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :DisplayDifferentialData()", " Inside DisplayDifferentialData");
        try
        {
            string differenceData = differenceDataId.Value;
            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :DisplayDifferentialData()", " " + differenceData);
            // Expects at least five underscore-separated parts; an id with fewer parts, or a value
            // with an underscore of its own, throws or misaligns the parts.
            string[] arraydifferenceData = differenceData.Split('_');
            string strErpCode = arraydifferenceData[0].ToString();
            string strDistributorId = arraydifferenceData[1].ToString();
            string strSelection = arraydifferenceData[2].ToString();
            string strMinDate, strMaxDate;
            // The dates are normalised to the same dd/MMM/yyyy text that btnGenerate_Click sends
            // for the same file.
            strMinDate = Convert.ToDateTime(arraydifferenceData[3]).ToString("dd/MMM/yyyy").Replace("-", "/");
            strMaxDate = Convert.ToDateTime(arraydifferenceData[4]).ToString("dd/MMM/yyyy").Replace("-", "/");
            DataSet ds = new System.Data.DataSet();
            string FWHCFileType = string.Empty;

            // Closing first ensures that Open does not throw on a connection left open.
            if (odbcconn.State == ConnectionState.Open)
            {
                odbcconn.Close();
            }
            odbcconn.Open();

            // Same type-to-code mapping as in btnGenerate_Click; an unknown type leaves the code
            // empty.
            switch (strSelection)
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

            // Called without the trailing argument used by btnGenerate_Click; the four question
            // marks are bound by position in the order added below.
            strQuery = "exec prDBDayWiseFile ?,?,?,?";
            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :DisplayDifferentialData()", " " + strQuery + " " + strDistributorId + "," + strMinDate + "," + strMaxDate + "," + FWHCFileType);
            OdbcDataAdapter da = new OdbcDataAdapter(strQuery, odbcconn);
            da.SelectCommand.CommandTimeout = 0;
            da.SelectCommand.Parameters.AddWithValue("@DistributorId", strDistributorId);
            da.SelectCommand.Parameters.AddWithValue("@FromDate", strMinDate);
            da.SelectCommand.Parameters.AddWithValue("@ToDate", strMaxDate);
            da.SelectCommand.Parameters.AddWithValue("@FileType", FWHCFileType);
            da.Fill(ds);

            // The first table is renamed DBData before it is stored for the popup page under
            // dsDifferencialDBReport.
            ds.Tables[0].TableName = "DBData";
            Session["dsDifferencialDBReport"] = ds;

            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :DisplayDifferentialData()", "Executed");

            // The type and ERP code are URL-encoded and then encoded for a JavaScript string,
            // because they are placed inside a quoted script literal.
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "popup", "<script language='javascript'>$(document).ready(function() {popup('DistributorDayWiseDBDifference.aspx?FWHCFileType=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(strSelection)) + "&ERPCode=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(strErpCode)) + "');});</script>");


        }
        catch (Exception ex)
        {
            // Logs the inner exception's message when there is one, otherwise the exception's own
            // message.
            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :DisplayDifferentialData()", (ex.InnerException ?? ex).Message.ToString());
            lblErrorMsg.Text = "Error While generating report";
        }
        finally
        {
            // Runs on success and failure, so the explicitly opened connection is always closed
            // here.
            if (odbcconn.State == ConnectionState.Open)
            {
                odbcconn.Close();
            }
        }
    }
    //reading csv file content
    public DataTable ReadCSVToTable(string path, string fileName, string Selection, string DISTDATEFORMAT)
    {
        // Reads a quoted, delimited text file into a table, then normalises values by type. The
        // first line fixes the column count and takes names from the page-level dtColumns by
        // position. Sale, purchase and adjustment data get fixed decimal formats and a placeholder
        // expiry date; product data gets status 1. It returns null when the post-processing
        // throws, and a read error keeps the rows read so far.
        DataTable dtConvert = null;
        try
        {
            string strLastUploadDt = string.Empty;
            DateTime minDate = new DateTime(1900, 1, 1);
            // Placeholder for empty expiry dates: midnight of 1 January 1900 written in the
            // distributor's format with the invariant culture.
            string zeroDt = minDate.ToString(DISTDATEFORMAT, System.Globalization.CultureInfo.InvariantCulture);

            if (delimiter == "\"")
                delimiter = "\"";

            DataTable dt = new DataTable();

            string input = null;
            int columnsCnt = 0;

            try
            {
                // The using block closes the reader even when a line throws.
                using (StreamReader re = System.IO.File.OpenText(path + "\\" + fileName))
                {
                    while ((input = re.ReadLine()) != null)
                    {
                        // Drops the first and last character of each line, the outer quotes; a
                        // line shorter than two characters throws and ends reading.
                        input = input.Substring(1, input.Length - 2);
                        // Single quotes are replaced with backticks before splitting.
                        input = input.Replace("'", "`");
                        // Fields are split on delimiter, comma, delimiter, so the delimiter field
                        // decides whether quotes around fields are part of the separator.
                        string[] arrSplitedString = input.Split(new string[] { delimiter + "," + delimiter }, StringSplitOptions.None);
                        if (arrSplitedString.Length > 0)
                        {
                            // Columns are created once from the first line; later lines with more
                            // fields than that throw when assigned to the row.
                            if (columnsCnt == 0)
                            {
                                foreach (string name in arrSplitedString)
                                {
                                    // Needs dtColumns to have at least as many columns as the
                                    // first line has fields, since names are taken by the same
                                    // index.
                                    dt.Columns.Add(dtColumns.Columns[columnsCnt].ColumnName.ToString());
                                    columnsCnt++;
                                }

                            }
                            DataRow dr = dt.NewRow();
                            dr.ItemArray = arrSplitedString;

                            dt.Rows.Add(dr);
                        }
                        continue;
                    }
                }

            }
            catch (Exception ex)
            {
                // A read failure is logged here and processing continues with the rows already
                // loaded.
                exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :ReadCSVToTable(),Reading file to DataTable", ex.ToString());
            }

            // Matches codes such as IN, DN or OT at the start of Selection or the type words
            // anywhere in it. These rows need salequantity, freequantity, prst and expirydate
            // columns, otherwise the lookup throws and the outer catch returns null.
            if (Selection.StartsWith("IN") || Selection.Contains("SALE") || Selection.StartsWith("DN") || Selection.Contains("PURCHASE") || Selection.StartsWith("OT") || Selection.Contains("ADJUSTMENT"))
            {
                for (int k = 0; k < dt.Rows.Count; k++)
                {
                    if (dt.Rows[k]["salequantity"].ToString() != "")
                        dt.Rows[k]["salequantity"] = String.Format("{0:0.0000}", Convert.ToDouble(dt.Rows[k]["salequantity"].ToString()));

                    if (dt.Rows[k]["freequantity"].ToString() != "")
                        dt.Rows[k]["freequantity"] = String.Format("{0:0.0000}", Convert.ToDouble(dt.Rows[k]["freequantity"].ToString()));

                    if (dt.Rows[k]["prst"].ToString() != "")
                        dt.Rows[k]["prst"] = String.Format("{0:0.00}", Convert.ToDouble(dt.Rows[k]["prst"].ToString()));

                    // Each text listed here, including padded forms, stands for a blank expiry
                    // date and is replaced by the 1900 placeholder.
                    switch (dt.Rows[k]["expirydate"].ToString())
                    {
                        case "":
                        case "12:00:00 A":
                        case "0":
                        case "  /  /    ":
                        case "12:00:00 AM":
                        case "0         ":
                        case "/  /":
                        case "-  -":
                        case "00:00:00":
                            dt.Rows[k]["expirydate"] = zeroDt;
                            break;
                    }

                }


            }
            else if (Selection.StartsWith("PR") || Selection.Contains("PRODUCT"))
            {
                for (int k = 0; k < dt.Rows.Count; k++)
                {
                    dt.Rows[k]["status"] = "1";
                }
            }
            // Marks the edits as accepted so the returned table has no pending row changes.
            dt.AcceptChanges();
            dtConvert = dt;

        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :ReadCSVToTable()", ex.ToString());
        }


        // Null when the post-processing failed; callers must check for it.
        return dtConvert;
    }

    /// <summary>
    /// Exports the report stored in Session["CompareReport"] in the format chosen in cmbFormat:
    /// index 0 html, 1 xls, 2 csv, 3 txt. The file is written under the site by Server.MapPath and
    /// then opened in a new browser window. A missing session report, as after a run with no rows,
    /// throws in the csv and txt branches and shows the export error message.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            string Criteria_Value = string.Empty;

            Criteria_Value = (string)ViewState["ReportCriteria"];
            string file = string.Empty;
            string strTitle = string.Empty;
            string Format = string.Empty;
            string DataPath = string.Empty;
            string leftText = string.Empty;
            DataSet dsPivotReport = new DataSet();

            if (cmbFormat.SelectedIndex == 0)
            {
                Format = "html";
            }
            else if (cmbFormat.SelectedIndex == 1)
            {
                Format = "xls";
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                Format = "csv";
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                Format = "txt";
            }

            // The name combines the user name, a fixed report name and a 12-hour timestamp down to
            // seconds, so two exports by one user in the same second share a name.
            file = (string)Session["UserName"] + "_DistributorDatabaseFileCompareReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + Format;


            strTitle = "Distributor Database File Compare Report";
            Criteria_Value = " Generated On " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");

            //write dataset's data into the export file
            string finalPath = string.Empty;
            // Any existing file of that name is deleted first, because the html branch appends to
            // the file.
            finalPath = Server.MapPath(file);
            if (System.IO.File.Exists(finalPath))
            {
                System.IO.File.Delete(finalPath);
            }
            if (cmbFormat.SelectedIndex == 0 || cmbFormat.SelectedIndex == 1)
            {
                StringWriter stringWrite = new StringWriter();
                new HtmlTextWriter(stringWrite);

                // The html and xls formats both write the markup returned by Export_Master_Excel;
                // xls is converted afterwards only when Session IsExcel is true.
                string x = exp.Export_Master_Excel((string)Session["CompName"], strTitle, "", "", Criteria_Value, (DataSet)Session["CompareReport"], true, true);
                StreamWriter SW = System.IO.File.AppendText(finalPath);
                SW.WriteLine(x);
                SW.Close();

                if (cmbFormat.SelectedIndex == 1)
                {
                    bool result;
                    // A missing IsExcel session value throws here and ends the export with the
                    // error message.
                    result = Convert.ToBoolean(Session["IsExcel"].ToString());
                    if (result == true)
                    {
                        genObj.SaveAsExcel(finalPath);
                    }
                }
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                // CSV layout: title line, generated-on line, then for each table a blank line, a
                // comma-joined header and one line per row with every value wrapped in double
                // quotes.
                dsPivotReport = (DataSet)Session["CompareReport"];
                StreamWriter SW = new StreamWriter(finalPath, false);

                leftText = "";
                leftText = strTitle.ToString();
                SW.Write(leftText);
                SW.Write(SW.NewLine);

                leftText = Criteria_Value.ToString();
                SW.Write(leftText);
                SW.Write(SW.NewLine);

                for (int i = 0; i < dsPivotReport.Tables.Count; i++)
                {
                    SW.Write(SW.NewLine);

                    leftText = "";
                    for (int j = 0; j < dsPivotReport.Tables[i].Columns.Count; j++)
                    {
                        leftText = leftText + dsPivotReport.Tables[i].Columns[j].ColumnName + ",";
                    }
                    // Removes the trailing comma left by the loop; a table without columns writes
                    // no header.
                    if (leftText.Length > 0)
                    {
                        leftText = leftText.Substring(0, leftText.Length - 1);
                        SW.Write(leftText);
                        SW.Write(SW.NewLine);
                    }

                    foreach (DataRow row in dsPivotReport.Tables[i].Rows)
                    {
                        leftText = "";
                        for (int m = 0; m < dsPivotReport.Tables[i].Columns.Count; m++)
                        {
                            // Values are quoted as they stand, with no escaping of quotes inside
                            // them.
                            leftText = leftText + "\"" + row[m].ToString() + "\",";
                        }

                        if (leftText.Length > 0)
                        {
                            leftText = leftText.Substring(0, leftText.Length - 1);
                            SW.Write(leftText);
                            SW.Write(SW.NewLine);
                        }
                    }
                }
                SW.Close();
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                // Text layout: title and generated-on lines, then fixed-width columns sized per
                // table.
                dsPivotReport = (DataSet)Session["CompareReport"];
                StreamWriter SW = new StreamWriter(finalPath, false);

                DataPath = "";
                DataPath = strTitle.ToString();
                SW.Write(DataPath);
                SW.Write(SW.NewLine);

                DataPath = Criteria_Value.ToString();
                SW.Write(DataPath);
                SW.Write(SW.NewLine);

                for (int i = 0; i < dsPivotReport.Tables.Count; i++)
                {
                    DataTable dt = dsPivotReport.Tables[i];

                    // Width of each column.
                    int[] colWidth = new int[dt.Columns.Count];

                    // Widest of the column title and its values.
                    for (int col = 0; col < dt.Columns.Count; col++)
                    {
                        // A column's width is the longest of its name and its non-null values; for
                        // Type with values SALE and PURCHASE that is 8.
                        colWidth[col] = dt.Columns[col].ColumnName.Length;
                        foreach (DataRow row in dt.Rows)
                        {
                            if (!row.IsNull(col))
                            {
                                int length = row[col].ToString().Length;
                                if (length > colWidth[col])
                                {
                                    colWidth[col] = length;
                                }
                            }
                        }
                    }

                    // Write header row.
                    for (int col = 0; col < dt.Columns.Count; col++)
                    {
                        // Each cell is padded to its column width plus two spaces, so the Type
                        // cells above take 10 characters each.
                        SW.Write(dt.Columns[col].ColumnName.PadRight(colWidth[col] + 2));
                    }
                    SW.WriteLine();

                    // Write detail rows.
                    foreach (DataRow row in dt.Rows)
                    {
                        for (int col = 0; col < dt.Columns.Count; col++)
                        {
                            // A null cell writes only spaces so that later columns stay aligned.
                            if (!row.IsNull(col))
                            {
                                //Pad columns and write fields.
                                SW.Write(row[col].ToString().PadRight(colWidth[col] + 2));
                            }
                            else
                            {
                                // Write whitespace as placeholder for field.
                                SW.Write(new string(' ', colWidth[col] + 2));
                            }
                        }
                        SW.WriteLine();
                    }
                }
                SW.Close();
            }
            // Opens the written file by its relative name; the key check registers the script only
            // once per response.
            string clientScript = "<script language=JavaScript>window.open('" + file + "','CompareReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", clientScript);
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs:In btnExcel_Click ", ex.ToString());
            lblErrorMsg.Text = "Error while Exporting data.";
        }

    }

    /// <summary>
    /// Restores the defaults of the first load and clears the report, session entry and errors.
    /// GetDistributor runs before ddlBranch is reset, so the rebound list still uses the branch
    /// selected at that moment together with the reset active filter.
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
    /// Appends the given error table to DistributorDatabaseCompareReportErrorLog.txt in the Log
    /// folder under the IMPORTPATH setting. Each call writes a timestamp line, one quoted line per
    /// row and a blank line.
    /// </summary>
    public void WriteToLog(DataTable dt)
    {
        string strFileName = "DistributorDatabaseCompareReportErrorLog.txt";

        string leftText = "";
        string dataPath = "";


        // IMPORTPATH must end with a path separator, because Log\ is appended to it directly.
        string DataPath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='IMPORTPATH'");
        DataPath = DataPath + @"Log\";

        string finalPath = DataPath + strFileName;
        // The header line is written only when the file is new; later calls append below the
        // existing content.
        if (!File.Exists(finalPath))
        {
            dataPath = @"DateTime,FileName,Error";
        }

        // Opened in append mode, so earlier runs are kept.
        StreamWriter sw = new StreamWriter(finalPath, true);

        if (dataPath != "")
        {
            sw.Write(dataPath);
            sw.Write(sw.NewLine);
        }

        sw.Write(System.DateTime.Now.ToString());
        sw.Write(sw.NewLine);

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            leftText = String.Empty;
            // Each line holds today's date and the first two columns of the row, trimmed and
            // wrapped in quotes.
            leftText = "\"" + DateTime.Today + "\",\"" + (dt.Rows[i][0].ToString()).Trim() + "\",\"" + (dt.Rows[i][1].ToString()).Trim() + "\"";
            sw.Write(leftText);
            sw.Write(sw.NewLine);
        }
        sw.Write(sw.NewLine);

        sw.Close();
    }

}

/*
 * Builds a report that compares distributor transaction files in a backup folder with what the
 * database holds for the same distributor, type and date range. Page_Load first checks the user's
 * right to this page and sets isAccessDenied, which every handler checks before doing anything; on
 * the first request it also fills the branch and distributor lists. btnGenerate_Click finds the
 * matching files and parses each one for a record count and a voucher date range. It then calls
 * prDBDayWiseFile for the database side and adds one row per file to dtResult, which ends up in
 * Session["CompareReport"]. btnExcel_Click exports that Session data, and DisplayDifferentialData
 * answers a click on a non-zero difference link by loading day-wise data into Session for a popup
 * page.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data.SqlClient;
using AltaTec;
using System.IO;
using System.Globalization;
using System.Linq;
using static System.Web.UI.Page;
using System.Linq.Expressions;

public partial class DistributorDatabaseCompareReport : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    Export exp = new Export();
    TextToDataTable txtToDt = new TextToDataTable();

    /// <summary>
    /// Settings read at the start of btnGenerate_Click: the backup folder that is scanned for
    /// files, the receive folder that is counted for pending files, and the alias that every
    /// matched file name must start with.
    /// </summary>
    string strWholeFIleBackupPath = string.Empty, strReceiveFinalPath = string.Empty, strQuery = string.Empty, strConn = string.Empty, COMPANYALIAS = string.Empty;

    /// <summary>
    /// Selection holds the upper-cased type segment of the current file name and DIST_ERPCODE the
    /// segment before it; both are overwritten for each file in the loop.
    /// </summary>
    string Selection = string.Empty, DIST_ERPCODE = string.Empty;
    string strDistributorId = string.Empty, strDistributor = string.Empty;

    /// <summary>
    /// strDateFormat is the distributor's voucher date pattern passed to DateTime.ParseExact, so an
    /// empty or non-matching pattern makes the first qualifying line of a file fail and marks that
    /// file as errored.
    /// </summary>
    string strDateFormat = string.Empty, delimiter = string.Empty;
    /// <summary>
    /// dtColumns supplies column names by position to ReadCSVToTable; dtData is rebuilt for each
    /// file with ten fixed columns; dtResult's columns are added in Page_Load.
    /// </summary>
    DataTable dtColumns = new DataTable();
    DataTable dtData = new DataTable();
    DataTable dtResult = new DataTable();

    string FileName = string.Empty;
    string input = string.Empty;
    string min = string.Empty;
    /// <summary>
    /// Collects one row per failing file (or one for a failed report run); btnGenerate_Click's
    /// finally block logs it and binds it to dgError.
    /// </summary>
    DataTable dtErrorFiles = new System.Data.DataTable();

    /// <summary>
    /// Database-side counts kept as strings because they are copied straight from the stored
    /// procedure's result cells into dtResult.
    /// </summary>
    string strSalesDBRowCount = "0", strUnlinkedDBRowCount = "0";
    string strTableName = "";
    string strColumnName = "";

    DataSet dsReport = new DataSet();

    string AreaId = string.Empty;
    string strLoginId = string.Empty;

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
    /// Page-level connection shared by the day-wise adapter in btnGenerate_Click and by
    /// DisplayDifferentialData; a new page instance, and so a new connection object, is made for
    /// each request.
    /// </summary>
    OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

    /// <summary>
    /// intFileRowCount counts the qualifying lines of the current file and is reset per file;
    /// intDifference and decDiffPercentage are recomputed for each file that reaches the database
    /// comparison.
    /// </summary>
    int intFileRowCount = 0, intSalesDBRowCount = 0, intUnlinkedDBRowCount = 0, intDifference = 0;
    decimal decDiffPercentage = 0;
    /// <summary>
    /// Holds the placeholder value until each file overwrites it with its last-write time, which is
    /// what the "File Creation Date" column shows.
    /// </summary>
    DateTime dtCreationDate = Convert.ToDateTime("1900/Jan/01");
    long longFileSize = 0;

    int intCompetitionSalesDBRowCount = 0;

    int intTotalDBRecordCount = 0;
    int intSalesExceptionNegativeDBRecordsCount = 0;
    int intSalesExceptionPositiveDBRecordsCount = 0;
    int intSalesExceptionDBRecordsCount = 0;

    int intCompetitionExceptionNegativeDBRecordsCount = 0;
    int intCompetitionExceptionPositiveDBRecordsCount = 0;
    int intCompetitionExceptionDBRecordsCount = 0;

    OdbcConnection conUrl;
    OdbcCommand cm;
    OdbcCommand cmdUrl;
    /// <summary>
    /// Set only when the access check redirects to Menu.aspx; postback handlers still run in that
    /// request, so each one returns early on this flag.
    /// </summary>
    bool isAccessDenied;
    /// <summary>
    /// Convert.ToBoolean on a missing setting (null) gives false, so the login fallback in
    /// Page_Load goes to DynamicLogin.html unless the key is present and true.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);

    /// <summary>
    /// Runs at the user control's Init, before Page_Load and its access check.
    /// </summary>
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }

    /// <summary>
    /// Runs on every request: it checks access, rebuilds the in-memory tables (they do not survive
    /// between requests), reads the session user and area, and fills the lists only on the first
    /// request.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // A separate connection, used only for the access check here and for the
            // USEEXCELOBJECT lookup in btnExcel_Click.
            conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            String strUrlName = HttpContext.Current.Request.FilePath;

            if (conUrl.State == System.Data.ConnectionState.Closed)
            {
                conUrl.Open();
            }

            // Returns a row only when the logged-in user holds a right on the control whose Url
            // equals this page's path; the subquery picks the first such control when several
            // share a Url.
            String chkUrl = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS " +
                "where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? " +
                "and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

            cm = new OdbcCommand(chkUrl, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            // The leading slash is removed from the request path, so
            // "/DistributorDatabaseCompareReport.aspx" becomes
            // "DistributorDatabaseCompareReport.aspx"; a nested path such as "/app/X.aspx" would
            // become "appX.aspx".
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrlName.Replace("/", "");

            String selUrl = "select Id from CONTROLMASTER where Url = ?";
            cmdUrl = new OdbcCommand(selUrl, conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrlName.Replace("/", "");

            // Access is denied only when the user has no right and the page is registered in
            // CONTROLMASTER; a page with no CONTROLMASTER row is open to every logged-in user.
            if (cm.ExecuteScalar() == null)
            {
                if (cmdUrl.ExecuteScalar() != null)
                {
                    // Redirect with false does not end the response, so CompleteRequest skips the
                    // rest of the pipeline and isAccessDenied stops the event handlers that still
                    // run.
                    Response.Redirect("Menu.aspx", false);
                    isAccessDenied = true;

                    this.Context.ApplicationInstance.CompleteRequest();
                    conUrl.Close();
                    return;
                }
            }

            conUrl.Close();
            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :Page Load ", "");
        }
        catch (Exception ex)
        {
            // Any exception in the access check, such as a failed connection or a missing session,
            // sends the user to the login page matching IsOktaLogin.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :Page Load ", ex.ToString());
        }

        // Reads the same key as above in lower case; AppSettings lookups ignore case, so strConn
        // gets the same connection string.
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        dtErrorFiles.Columns.Add("DistributorId");
        dtErrorFiles.Columns.Add("Distributor");
        dtErrorFiles.Columns.Add("ERPCode");
        dtErrorFiles.Columns.Add("FileName");
        dtErrorFiles.Columns.Add("Error");

        diffData.Columns.Add("FileData");

        // Column order here must match the positional values in the dtResult.Rows.Add call in
        // btnGenerate_Click, which fills every column by index.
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

        AreaId = (string)Session["UserAreaID"];
        strLoginId = (string)Session["LoginId"];

        // List contents are only loaded on the first request; postbacks rely on the lists' view
        // state and on GetDistributor for reloads.
        if (!Page.IsPostBack)
        {
            ChkException.Checked = true;

            strLabelName = genObj.getLabelName("DISTRIBUTOR");
            // Drops the last two characters of the configured label, so "ABCDEF" becomes "ABCD";
            // labels of two characters or fewer fall back to "DISTRIBUTOR".
            if (!string.IsNullOrEmpty(strLabelName) && strLabelName.Length > 2)
            {
                ViewState["lblDistributor"] = strLabelName.Substring(0, strLabelName.Length - 2);
            }
            else
            {
                ViewState["lblDistributor"] = "DISTRIBUTOR";
            }

            // Branches of distributors whose area appears in the area-parent list of any area
            // mapped to the user, by substring match on AreaParentId.
            strQuery = "select distinct branchid as Id,branch as Name from PDistributor where AREAID IN " +
                "(SELECT " +
                "AreaId FROM " +
                "AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea " +
                "where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') " +
                "order by Branch";

            OdbcCommand cmd = new OdbcCommand();
            cmd.CommandText = strQuery;
            // ODBC binds "?" markers by position, so the empty parameter name does not matter;
            // only the order does.
            cmd.Parameters.Add(new OdbcParameter("", OdbcType.VarChar)).Value = strLoginId;
            DataSet ds = ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], cmd);
            ddlBranch.DataSource = ds;
            ddlBranch.DataTextField = "Name";
            ddlBranch.DataValueField = "id";
            ddlBranch.DataBind();
            ListItem item = new ListItem("Select Branch", "");
            ddlBranch.Items.Insert(0, item);

            // Same area restriction as the branch query, but it returns only active distributors,
            // keyed by ERP code, which is what the file names carry.
            strQuery = "select ERPCODE as Id,distributor as Distributor from pdistributor,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as a" +
                " where AreaParentId like ('%' + a.UserAreaId + '%')  and pdistributor.AREAID = AreaParentList.Areaid ";

            strQuery += " and pdistributor.IsActive=1";

            strQuery += " order by distributor";

            cmd.CommandText = strQuery;
            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
            DataSet ds1 = ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], cmd);
            lstDistributor.DataSource = ds1;
            lstDistributor.DataTextField = "Distributor";
            lstDistributor.DataValueField = "Id";
            lstDistributor.DataBind();
            // Index 1 is preselected so the first list and the filter shown agree; GetDistributor
            // maps the selected value "1" to active, "2" to inactive and anything else to no
            // filter.
            ddlIsActive.SelectedIndex = 1;
        }
    }

    /// <summary>
    /// Opens a new connection for each call, binds it to the caller's command, fills a DataSet and
    /// always closes the connection; on an OdbcException it logs and returns whatever was filled,
    /// which may be a DataSet with no tables.
    /// </summary>
    public DataSet ExecuteSQL(String ConnectionString, OdbcCommand cmd)
    {
        DataSet ds = new DataSet();
        OdbcConnection odbcconn = new OdbcConnection(ConnectionString);
        try
        {
            // Session markers record how far the call got, for use by error handling outside this
            // method.
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillDropDown Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

            odbcconn.Open();

            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            cmd.Connection = odbcconn;
            // A CommandTimeout of 0 means the command waits with no time limit, which lets long
            // reports finish.
            cmd.CommandTimeout = 0;

            OdbcDataAdapter da = new OdbcDataAdapter();
            da.SelectCommand = cmd;
            da.Fill(ds);

            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException ex)
        {
            // Only OdbcException is caught here; any other exception reaches the caller.
            exp.WriteToLog("GenClass Class, ExecuteSQL Function", ex.ToString());
        }
        finally
        {
            if (odbcconn.State == ConnectionState.Open)
            {
                odbcconn.Close();
            }
        }
        return ds;
    }

    /// <summary>
    /// Reloads the distributor list when the branch filter changes, unless access was denied
    /// earlier in this request.
    /// </summary>
    protected void ddlBranch_SelectedValueChange(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        GetDistributor();
    }

    /// <summary>
    /// Reloads the distributor list when the active filter changes.
    /// </summary>
    protected void ddlIsActive_SelectedValueChange(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        GetDistributor();
    }

    /// <summary>
    /// Rebuilds lstDistributor from the current branch and active filters, keeping the same
    /// user-area restriction as the first load.
    /// </summary>
    protected void GetDistributor()
    {
        String strBranch = String.Empty;
        String strIsActive = String.Empty;
        String strFinalQuery = String.Empty;

        OdbcCommand cmd = new OdbcCommand();

        // Index 0 is the "Select Branch" item inserted in Page_Load, so it means every branch and
        // adds no branch clause.
        if (ddlBranch.SelectedIndex != 0)
        {
            strBranch = "  and PDistributor.BranchId = ?";
        }

        strIsActive = ddlIsActive.SelectedValue;

        strFinalQuery = "select distinct ERPCODE as Id,distributor as Name from PDistributor " +
            " where AREAID IN " +
                "(SELECT " +
                "AreaId FROM " +
                "AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea " +
                "where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ";

        if (!string.IsNullOrEmpty(strBranch))
        {
            strFinalQuery = strFinalQuery + strBranch;
        }

        if (strIsActive == "1")
        {
            strFinalQuery = strFinalQuery + " and PDistributor.IsActive=1";
        }
        else if (strIsActive == "2")
        {
            strFinalQuery = strFinalQuery + " and PDistributor.IsActive=0";
        }

        strFinalQuery += " order by distributor";

        // Parameters must be added in the order of the "?" markers: UserId inside the area
        // subquery first, then BranchId only when the branch clause was appended.
        cmd.CommandText = strFinalQuery;
        cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
        if (!string.IsNullOrEmpty(strBranch))
        {
            cmd.Parameters.Add(new OdbcParameter("BranchId", OdbcType.VarChar)).Value = ddlBranch.SelectedValue;
        }

        DataSet ds = ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], cmd);
        lstDistributor.DataSource = ds;
        lstDistributor.DataTextField = "Name";
        lstDistributor.DataValueField = "Id";
        lstDistributor.DataBind();
    }

    /// <summary>
    /// Finds the selected files, compares each with the database and binds the result; every run
    /// starts by clearing the previous report, export controls and errors.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }

        // Each setting comes back as a string; the code treats an empty backup path as "nothing to
        // scan" and ends without a message.
        strQuery = "SELECT NAME FROM SETTINGS WHERE ID = 'WholeFileBackupPath'";
        strWholeFIleBackupPath = genObj.ReturnScaler(strConn, strQuery);

        strQuery = "SELECT NAME FROM SETTINGS WHERE ID = 'RECEIVEPATH'";
        strReceiveFinalPath = genObj.ReturnScaler(strConn, strQuery);

        strQuery = "SELECT NAME FROM SETTINGS WHERE ID = 'COMPANYALIAS'";
        COMPANYALIAS = genObj.ReturnScaler(strConn, strQuery);

        DataTable dt = new DataTable();
        dt.Columns.Add("FileName");
        dt.Columns.Add("FileSize");
        dt.Columns.Add("FileLastEditDate");
        string strfile = string.Empty;

        string[] upload_files = null;
        string lstFileStr = string.Empty;
        try
        {
            // Clearing the Session report first means a failed run leaves nothing for
            // btnExcel_Click to export.
            Session["CompareReport"] = null;
            dgReport.DataSource = null;
            dgReport.DataBind();
            cmbFormat.Visible = false;
            btnExcel.Visible = false;
            lblErrorMsg.Text = "";
            dgError.DataSource = null;
            dgError.DataBind();

            int i = 0;
            if (!string.IsNullOrEmpty(strWholeFIleBackupPath))
            {
                DirectoryInfo DirInfo = new DirectoryInfo(strWholeFIleBackupPath);

                dt.Rows.Clear();
                // Sized for every list item, but only the first cnt slots are filled; the null
                // checks in the loops below skip the rest.
                upload_files = new string[lstDistributor.Items.Count];
                int cnt = 0;
                foreach (ListItem item in lstDistributor.Items)
                {
                    if (item.Selected)
                    {
                        upload_files[cnt++] = item.Value;
                        lstFileStr = lstFileStr + item.Value + ",";
                    }
                }

                // An empty lstFileStr means no distributor was selected, so the search covers
                // every distributor's files.
                if (lstFileStr != "")
                {
                    // Index 0 of ddlType means any type; otherwise the type text becomes the last
                    // name segment of the search pattern.
                    if (ddlType.SelectedIndex > 0)
                    {
                        for (int z = 0; z < upload_files.Length; z++)
                        {
                            if (upload_files[z] != null)
                            {
                                // With alias "CO", ERP code "D100" and type "SALE", the pattern is
                                // "CO_D100_SALE.*" in the top folder only.
                                foreach (var fi in DirInfo.GetFiles(COMPANYALIAS + "_" + upload_files[z] + "_" + ddlType.SelectedItem.Text + ".*", SearchOption.TopDirectoryOnly))
                                {
                                    dt.Rows.Add(fi.Name.ToString(), fi.Length, fi.LastWriteTime);
                                }
                            }
                        }
                        if (dt.Rows.Count == 0)
                        {
                            lblErrorMsg.Text = "Files for selected " + strLabelName + " and Type " + ddlType.SelectedItem.Text + " Not Found.";
                        }
                    }
                    else
                    {
                        for (int z = 0; z < upload_files.Length; z++)
                        {
                            if (upload_files[z] != null)
                            {
                                foreach (var fi in DirInfo.GetFiles(COMPANYALIAS + "_" + upload_files[z] + "_*.*", SearchOption.TopDirectoryOnly))
                                {
                                    dt.Rows.Add(fi.Name.ToString(), fi.Length, fi.LastWriteTime);
                                }
                            }
                        }
                        if (dt.Rows.Count == 0)
                        {
                            lblErrorMsg.Text = "Files for selected " + strLabelName + " Not Found.";
                        }
                    }
                }
                else
                {
                    if (ddlType.SelectedIndex > 0)
                    {
                        // No distributor selected but a type chosen: "CO_*_SALE.*" matches that
                        // type for every distributor.
                        foreach (var fi in DirInfo.GetFiles(COMPANYALIAS + "_*_" + ddlType.SelectedItem.Text + ".*", SearchOption.TopDirectoryOnly))
                        {
                            dt.Rows.Add(fi.Name.ToString(), fi.Length, fi.LastWriteTime);
                        }

                        if (dt.Rows.Count == 0)
                        {
                            lblErrorMsg.Text = "Files for Type " + ddlType.SelectedItem.Text + " Not Found.";
                        }
                    }
                    else
                    {
                        // No distributor and no type: every file that starts with the alias and an
                        // underscore.
                        foreach (var fi in DirInfo.GetFiles(COMPANYALIAS + "_*.*", SearchOption.TopDirectoryOnly))
                        {
                            dt.Rows.Add(fi.Name.ToString(), fi.Length, fi.LastWriteTime);
                        }

                        if (dt.Rows.Count == 0)
                        {
                            lblErrorMsg.Text = "Files Not Found.";
                        }
                    }
                }

                if (dt.Rows.Count > 0)
                {
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        i = 0;
                        longFileSize = 0;
                        strfile = dt.Rows[j][0].ToString();

                        // The size is the file's byte length; a zero-length file still gets its
                        // name parsed but skips reading and the database comparison.
                        if (dt.Rows[j][1].ToString() != "")
                        {
                            longFileSize = long.Parse(dt.Rows[j][1].ToString());
                        }

                        // The last-write time goes through a string and back in the current
                        // culture before it is stored.
                        dtCreationDate = Convert.ToDateTime(dt.Rows[j][2].ToString());

                        // schema.ini and names without an underscore are skipped without an error
                        // row.
                        if (strfile != "schema.ini" && strfile.Contains("_"))
                        {
                            intFileRowCount = 0;
                            strSalesDBRowCount = "0";

                            // Traced for "CO_D100_SALE.txt": the text before the first dot is
                            // "CO_D100_SALE", and the text after the file name's last underscore
                            // (index 7) is "SALE".
                            Selection = strfile.Substring(0, strfile.IndexOf(".")); //SALE_08_002.txt yields SALE_08_002
                            Selection = Selection.Substring(strfile.LastIndexOf('_') + 1); //SALE_08_002 yields 002
                            Selection = Selection.ToUpper();

                            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :btnGenerate_Click() Info Line no-", "335 strFileName-" + strfile + " Selection-" + Selection);

                            OdbcCommand cmd = new OdbcCommand();
                            // Only these three types reach the comparison; a file of any other
                            // type produces no result row and no error row.
                            if (Selection == "SALE" || Selection == "PURCHASE" || Selection == "ADJUSTMENT")
                            {
                                // For "CO_D100_SALE.txt" this keeps "CO_D100", and the next step
                                // keeps the part after its last underscore, "D100"; an ERP code
                                // that itself holds an underscore would be cut short.
                                DIST_ERPCODE = strfile.Substring(0, strfile.LastIndexOf('_')); //SALE_08_002 yields SALE_08

                                exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :btnGenerate_Click() Info Line no-", "340 strFileName-" + strfile + " DIST_ERPCODE-" + DIST_ERPCODE);

                                DIST_ERPCODE = DIST_ERPCODE.Substring(DIST_ERPCODE.LastIndexOf('_') + 1); //SALE_08 yields 08

                                exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :btnGenerate_Click() Info Line no-", "342 strFileName-" + strfile + " DIST_ERPCODE-" + DIST_ERPCODE);

                                // ReturnScaler gives "" when no distributor has this ERP code, so
                                // later lookups and the result row carry empty id and name.
                                strQuery = "SELECT distributorid FROM pdistributor WHERE ERPCode = ?";
                                cmd.CommandText = strQuery;
                                cmd.Parameters.Add(new OdbcParameter("ERPCode", OdbcType.VarChar)).Value = DIST_ERPCODE;
                                strDistributorId = ReturnScaler(strConn, cmd);

                                strQuery = "SELECT distributor FROM pdistributor WHERE ERPCode = ?";
                                cmd.CommandText = strQuery;
                                cmd.Parameters.Add(new OdbcParameter("ERPCode", OdbcType.VarChar)).Value = DIST_ERPCODE;
                                strDistributor = ReturnScaler(strConn, cmd);

                                OdbcCommand cmd1 = new OdbcCommand();
                                // The date format comes from the distributor's file-type settings;
                                // if several rows exist, ExecuteScalar takes the first one
                                // returned.
                                strQuery = "SELECT DateFormat FROM DistributorFileTypeSettings WHERE DISTRIBUTORID = ?";
                                cmd1.CommandText = strQuery;
                                cmd1.Parameters.Add(new OdbcParameter("DISTRIBUTORID", OdbcType.VarChar)).Value = strDistributorId;
                                strDateFormat = ReturnScaler(strConn, cmd1);

                                FileName = strWholeFIleBackupPath + "\\" + strfile;
                                StreamReader objReader = System.IO.File.OpenText(FileName);
                                // Both dates start at the current time, so a file with no
                                // qualifying line reports today as its min and max file date.
                                DateTime minDate = System.DateTime.Now, maxDate = System.DateTime.Now;
                                min = "";

                                dtData = new DataTable();

                                // Columns are filled by position, so the file's field order must
                                // match this list; VoucherDate is the second field.
                                string[] fieldsarr_1_0 = "VoucherNumber,VoucherDate,VendorCode,ProductCode,SaleQuantity,FreeQuantity,ChalanNumber,ChalanDate,Packing,Prst".Split(',');

                                for (int fr = 0; fr < fieldsarr_1_0.Count(); fr++)
                                {
                                    dtData.Columns.Add(fieldsarr_1_0[fr]);
                                }

                                if (longFileSize > 0)
                                {
                                    // The reader is only closed after the loop, including when the
                                    // loop is left by break from the catch below.
                                    while ((input = objReader.ReadLine()) != null)
                                    {
                                        try
                                        {
                                            // A line counts only when it is non-blank, longer than
                                            // 25 characters after trimming and has no "DATERANGE"
                                            // marker; other lines are ignored and not counted.
                                            if ((input.Trim() != "") && (input.Trim().Length > 25) && (!input.Trim().Contains("DATERANGE")))
                                            {
                                                // The row is counted before parsing, so a line that
                                                // fails to parse still adds to intFileRowCount,
                                                // though the whole file is then marked as errored.
                                                intFileRowCount++;

                                                // Splitting on "," with its quotes leaves a leading
                                                // quote on the first field and a trailing one on the
                                                // last, which the Replace calls below remove.
                                                string[] fields = input.Split(new[] { "\",\"" }, StringSplitOptions.None);

                                                DataRow dr = dtData.NewRow();
                                                // dtData.Columns[k] throws for a line with more than
                                                // ten fields, which the catch turns into an error
                                                // row for the file.
                                                for (int k = 0; k < fields.Count(); k++)
                                                {
                                                    if (dtData.Columns[k].ColumnName.ToString().ToLower() == "salequantity")
                                                    {
                                                        // N4 formatting in the current culture adds group
                                                        // separators, so "1234.5" becomes "1,234.5000" under
                                                        // an English culture; a non-numeric value throws and
                                                        // marks the file as errored.
                                                        decimal x = Convert.ToDecimal(fields[k].Replace("\"", ""));
                                                        fields[k] = string.Format("{0:N4}", x);
                                                    }

                                                    if (dtData.Columns[k].ColumnName.ToString().ToLower() == "freequantity")
                                                    {
                                                        decimal x = Convert.ToDecimal(fields[k].Replace("\"", ""));
                                                        fields[k] = string.Format("{0:N4}", x);
                                                    }

                                                    if (dtData.Columns[k].ColumnName.ToString().ToLower() == "prst")
                                                    {
                                                        decimal x = Convert.ToDecimal(fields[k].Replace("\"", ""));
                                                        fields[k] = string.Format("{0:N2}", x);
                                                    }

                                                    dr[dtData.Columns[k]] = fields[k].Replace("\"", "");
                                                }

                                                dtData.Rows.Add(dr);

                                                // fields[1] is VoucherDate, the only field used for
                                                // the file's date range.
                                                string value = Convert.ToString(fields[1]);
                                                value = value.Replace("\"", string.Empty);
                                                DateTime voucherDate = DateTime.ParseExact(value, strDateFormat, CultureInfo.InvariantCulture);
                                                // min is empty only before the first parsed date, so
                                                // the first line seeds both minDate and maxDate and
                                                // later lines widen the range.
                                                if (min == "")
                                                {
                                                    min = voucherDate.ToString();
                                                    minDate = voucherDate;
                                                    maxDate = voucherDate;
                                                }
                                                else
                                                {
                                                    if (minDate > voucherDate)
                                                    {
                                                        minDate = voucherDate;
                                                    }
                                                    if (maxDate < voucherDate)
                                                    {
                                                        maxDate = voucherDate;
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception exp1)
                                        {
                                            // One bad line ends reading for the whole file: it is
                                            // logged here, flagged with i = 1 and left out of the
                                            // comparison.
                                            dtErrorFiles.Rows.Add(strDistributorId, strDistributor, DIST_ERPCODE, strfile, "Error While calculating date -- " + exp1.Message);
                                            i = 1;
                                            break;
                                        }
                                    }
                                }
                                objReader.Close();

                                // Maps the file type to the FileWiseHashCode and stored-procedure
                                // type code: SALE to IN, PURCHASE to DN, ADJUSTMENT to OT.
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

                                // Only files that parsed fully (i == 0) and are not empty get a
                                // result row.
                                if (i == 0)
                                {
                                    if (longFileSize > 0)
                                    {
                                        OdbcCommand cmdFileHash = new OdbcCommand();

                                        // Latest import and WinApp import times for this
                                        // distributor and type code, formatted as text; with no
                                        // matching row both dates stay empty.
                                        strQuery = "select FORMAT(MAX(lastimportdate),'dd/MMM/yyyy hh:mm:ss') as lastimportdate, " +
                                            "FORMAT(MAX(WinAppImportTime),'dd/MMM/yyyy hh:mm:ss') as WinAppImportTime, distributorid,FileTYpe " +
                                            " from FileWiseHashCode where DistributorId=? and FileTYpe=? group by distributorid,FileTYpe ";

                                        cmdFileHash.CommandText = strQuery;
                                        cmdFileHash.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = strDistributorId;
                                        cmdFileHash.Parameters.Add(new OdbcParameter("FileTYpe", OdbcType.VarChar)).Value = strFWHCFileType;

                                        DataSet dsFileWiseHashCode = new DataSet();
                                        dsFileWiseHashCode = ExecuteSQL(strConn, cmdFileHash);
                                        strLastUploadDate = string.Empty;
                                        strLastImportDate = string.Empty;
                                        // ExecuteSQL can return a DataSet with no table after a
                                        // logged ODBC error, so both the table and the row are
                                        // checked before reading.
                                        if (dsFileWiseHashCode.Tables.Count > 0)
                                        {
                                            if (dsFileWiseHashCode.Tables[0].Rows.Count > 0)
                                            {
                                                strLastUploadDate = dsFileWiseHashCode.Tables[0].Rows[0][0].ToString();
                                                strLastImportDate = dsFileWiseHashCode.Tables[0].Rows[0][1].ToString();
                                            }
                                        }

                                        DataSet dsDayFile = new DataSet();
                                        OdbcCommand cmd2 = new OdbcCommand();

                                        // With IsMinMaxDate = 1 the code reads three result
                                        // tables: a counts table, a DB min/max date row, and a
                                        // detail table whose row count is the DB record count.
                                        string strQuerys = "exec prDBDayWiseFile @distributorid=?,@FromDate=?,@ToDate=?,@FileType=?,@IsMinMaxDate=?";

                                        cmd2.CommandText = strQuerys;
                                        cmd2.Parameters.Add(new OdbcParameter("@distributorid", OdbcType.VarChar)).Value = strDistributorId;
                                        // Formats with "/" use the culture's date separator, so
                                        // the Replace makes sure cultures that use "-" still send
                                        // slashes.
                                        cmd2.Parameters.Add(new OdbcParameter("@FromDate", OdbcType.VarChar)).Value = Convert.ToDateTime(minDate).ToString("dd/MMM/yyyy").Replace("-", "/");
                                        cmd2.Parameters.Add(new OdbcParameter("@ToDate", OdbcType.VarChar)).Value = Convert.ToDateTime(maxDate).ToString("dd/MMM/yyyy").Replace("-", "/");
                                        cmd2.Parameters.Add(new OdbcParameter("@FileType", OdbcType.VarChar)).Value = strFWHCFileType;
                                        cmd2.Parameters.Add(new OdbcParameter("@IsMinMaxDate", OdbcType.Bit)).Value = 1;

                                        exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :DisplayDifferentialData()", " " + strQuerys);

                                        OdbcDataAdapter da = new OdbcDataAdapter(cmd2);
                                        // Uses the shared page connection; Fill opens a closed
                                        // connection itself and closes it again afterwards.
                                        da.SelectCommand.Connection = odbcconn;
                                        da.SelectCommand.CommandTimeout = 0;

                                        da.Fill(dsDayFile);

                                        DataTable dtDBData = dsDayFile.Tables[0];

                                        // The counts table must have at least five rows, read by
                                        // position as sales, competition, sales exception,
                                        // competition exception and unlinked counts in its second
                                        // column; fewer rows throw and stop the whole run.
                                        strSalesDBRowCount = dtDBData.Rows[0][1].ToString();
                                        strCompetitionSalesDBRowCount = dtDBData.Rows[1][1].ToString();
                                        intSalesExceptionDBRecordsCount = Convert.ToInt32(dtDBData.Rows[2][1]);
                                        intCompetitionExceptionDBRecordsCount = Convert.ToInt32(dtDBData.Rows[3][1]);
                                        strUnlinkedDBRowCount = dtDBData.Rows[4][1].ToString();

                                        DataTable dtDateDB = dsDayFile.Tables[1];
                                        string strAlertMinDate = dtDateDB.Rows[0][0].ToString();
                                        string strAlertMaxDate = dtDateDB.Rows[0][1].ToString();

                                        // The DB record count is the number of detail rows
                                        // returned, not a value from the counts table.
                                        int intDBRecordCount = dsDayFile.Tables[2].Rows.Count;
                                        // DB count minus file count: 90 DB rows against 100 file
                                        // lines gives -10 and -10.000 %; a positive value means
                                        // the database holds more.
                                        intDifference = intDBRecordCount - intFileRowCount;
                                        if (intFileRowCount == 0)
                                        {
                                            // With no file lines the percentage is the difference
                                            // times 100, so 5 DB rows against an empty file give
                                            // 500.
                                            decDiffPercentage = (Convert.ToDecimal(intDifference) * 100);
                                        }
                                        else
                                        {
                                            decDiffPercentage = (Convert.ToDecimal(intDifference) / Convert.ToDecimal(intFileRowCount)) * 100;
                                        }

                                        DirectoryInfo DirInfo1 = new DirectoryInfo(strReceiveFinalPath);

                                        // Pending files are counted in the receive folder as
                                        // "<type code>_<id>_*.*"; int.Parse drops leading zeros,
                                        // so id "007" matches "IN_7_*", and a non-numeric id
                                        // throws into the outer catch and ends the run.
                                        var files = DirInfo1.GetFiles(strFWHCFileType + "_" + int.Parse(strDistributorId) + "_*.*", SearchOption.TopDirectoryOnly);

                                        string Differencelink = "";

                                        if (intDifference != 0)
                                        {
                                            // The anchor id packs ERP code, distributor id, type
                                            // and both dates with underscores, in default DateTime
                                            // text; DisplayDifferentialData splits it on '_' and
                                            // parses the dates back, so none of these parts may
                                            // contain an underscore.
                                            Differencelink = "<a href='#' id='" + DIST_ERPCODE + "_" + strDistributorId + "_" + Selection + "_" + minDate + "_" + maxDate + "' runat='server' onclick='displayDifferential(this);' >" + intDifference + "</a>";
                                        }
                                        else
                                        {
                                            Differencelink = intDifference.ToString();
                                        }

                                        // Values follow the column order set in Page_Load: the DB
                                        // min/max dates come from the procedure and the file dates
                                        // are printed as dd/MMM/yyyy.
                                        dtResult.Rows.Add(strDistributorId, strDistributor, DIST_ERPCODE, Selection, strLastUploadDate, strLastImportDate, longFileSize, minDate.ToString("dd/MMM/yyyy"), maxDate.ToString("dd/MMM/yyyy"), intFileRowCount, strAlertMinDate, strAlertMaxDate, strSalesDBRowCount, strUnlinkedDBRowCount, strCompetitionSalesDBRowCount, intSalesExceptionDBRecordsCount, intCompetitionExceptionDBRecordsCount, intDBRecordCount, Differencelink, string.Format("{0:#,0.000}", decDiffPercentage), dtCreationDate.ToString("dd/MMM/yyyy"), files.Length);
                                    }
                                }

                            }
                        }
                    }

                    if (dtResult.Rows.Count > 0)
                    {
                        DataTable dt1 = new DataTable();
                        // When checked, only rows whose Difference is not the text "0" are kept;
                        // link rows hold markup, so every non-zero difference passes.
                        if (ChkException.Checked)
                        {
                            DataRow[] dr1 = dtResult.Select("Difference <> '0'", "Distributor,Type");
                            if (dr1.Length > 0)
                            {
                                // CopyToDataTable throws on an empty row array, which is why the
                                // count is checked first and null stands for "nothing to show".
                                dt1 = dtResult.Select("Difference <> '0'", "Distributor,Type").CopyToDataTable();
                            }
                            else
                            {
                                dt1 = null;
                            }
                        }
                        else
                        {
                            dt1 = dtResult.Select("", "Distributor,Type").CopyToDataTable();
                        }

                        if (dt1 != null)
                        {
                            dsReport.Tables.Add(dt1);
                            btnExcel.Enabled = true;
                        }
                        else
                        {
                            // A null dsReport clears the Session report, so an export afterwards
                            // has nothing to read.
                            dsReport = null;
                            lblErrorMsg.Text = "No data Found.";
                            btnExcel.Enabled = false;
                        }
                        Session["CompareReport"] = dsReport;
                        // Rows are sorted by Distributor then Type in both branches above.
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
        catch (Exception exp1)
        {
            // Errors outside the per-line catch, such as a missing folder, a failed procedure call
            // or short result tables, end the run with this single error row.
            dtErrorFiles.Rows.Add("btnGenerate_Click", "", "", "", "Error While generating report -- " + exp1.Message);
            lblErrorMsg.Text = "Error While generating report";
        }
        finally
        {
            // Runs even after a failure, so per-file errors collected before an exception are
            // still logged and shown.
            if (dtErrorFiles.Rows.Count > 0)
            {
                WriteToLog(dtErrorFiles);
                dgError.DataSource = dtErrorFiles;
                dgError.DataBind();
            }
        }
    }

    /// <summary>
    /// Runs the command on a new connection and returns the first cell as text, or "" when there is
    /// no row, a DBNull, or an ODBC error, so callers cannot tell these cases apart.
    /// </summary>
    public string ReturnScaler(String connectionString, OdbcCommand cmd)
    {
        String strScaler = "";
        OdbcConnection odbcconn = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, ReturnScaler Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

            odbcconn.Open();

            cmd.Connection = odbcconn;
            cmd.CommandTimeout = 0;

            object o = cmd.ExecuteScalar();
            if (o != null && o != System.DBNull.Value)
            {
                strScaler = o.ToString();
            }
        }
        catch (OdbcException objex)
        {
            exp.WriteToLog("GenClass Class, ReturnScaler Function", objex.ToString());
        }
        finally
        {
            if (odbcconn.State == ConnectionState.Open)
            {
                odbcconn.Close();
            }
        }
        return strScaler;
    }

    /// <summary>
    /// Fired by the hidden-field postback from a difference link; it reloads day-wise data for that
    /// row and opens DistributorDayWiseDBDifference.aspx in a popup.
    /// </summary>
    public void DisplayDifferentialData(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :DisplayDifferentialData()", " Inside DisplayDifferentialData");
        try
        {
            string id = differenceDataId.Value;
            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :DisplayDifferentialData()", " " + id);
            // Expects exactly the five parts built for the link id in btnGenerate_Click; fewer
            // parts throw and are logged below.
            string[] Sel = id.Split('_');         //testerpcode_testid_testsel_date_date
            string erpCode = Sel[0].ToString();
            string strDistributorID = Sel[1].ToString();
            string strTYPE = Sel[2].ToString();
            // The dates were written with DateTime's default text and are parsed back in the
            // current culture, then sent in the same dd/MMM/yyyy form as the report query.
            string strStartDate = Convert.ToDateTime(Sel[3]).ToString("dd/MMM/yyyy").Replace("-", "/");
            string strEndDate = Convert.ToDateTime(Sel[4]).ToString("dd/MMM/yyyy").Replace("-", "/");

            DataSet dsDayFile = new DataSet();
            string strFWHCFileType = string.Empty;
            OdbcCommand cmd = new OdbcCommand();
            // The shared connection is closed first if left open, so Open is not called on an
            // already open connection.
            if (odbcconn.State == System.Data.ConnectionState.Open)
            {
                odbcconn.Close();
            }
            odbcconn.Open();
            // An unknown type leaves the type code empty, and that empty code is passed to the
            // procedure.
            switch (strTYPE)
            {
                case "SALE":
                    strFWHCFileType = "IN";
                    break;
                case "PURCHASE":
                    strFWHCFileType = "DN";
                    break;
                case "ADJUSTMENT":
                    strFWHCFileType = "OT";
                    break;
            }

            // The same procedure without IsMinMaxDate; only the first result table is renamed and
            // passed on.
            string strQuery = "exec prDBDayWiseFile @distributorid=?,@FromDate=?,@ToDate=?,@FileType=?";
            cmd.CommandText = strQuery;
            cmd.Parameters.Add(new OdbcParameter("@distributorid", OdbcType.VarChar)).Value = strDistributorID;
            cmd.Parameters.Add(new OdbcParameter("@FromDate", OdbcType.VarChar)).Value = strStartDate;
            cmd.Parameters.Add(new OdbcParameter("@ToDate", OdbcType.VarChar)).Value = strEndDate;
            cmd.Parameters.Add(new OdbcParameter("@FileType", OdbcType.VarChar)).Value = strFWHCFileType;

            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :DisplayDifferentialData()", " " + strQuery);

            OdbcDataAdapter da = new OdbcDataAdapter(cmd);
            da.SelectCommand.Connection = odbcconn;
            da.SelectCommand.CommandTimeout = 0;

            da.Fill(dsDayFile);

            dsDayFile.Tables[0].TableName = "DBData";
            // The popup page reads this DataSet from Session, so it must be stored before the
            // script below opens the popup.
            Session["dsDifferencialDBReport"] = dsDayFile;
            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :DisplayDifferentialData()", "Executed");
            ClientScriptManager cs = Page.ClientScript;
            Type cstype = GetType();
            string csname = "popup";
            // Type and ERP code are URL-encoded for the query string, then
            // JavaScript-string-encoded when placed in the script.
            string popupUrl = "DistributorDayWiseDBDifference.aspx?FWHCFileType=" + HttpUtility.UrlEncode(strTYPE) + "&ERPCode=" + HttpUtility.UrlEncode(erpCode);
            // The script calls jQuery's ready handler and a page function named popup; the key
            // "popup" keeps it registered only once per response.
            cs.RegisterClientScriptBlock(cstype, csname, "<script language='javascript'>$(document).ready(function() {popup('" + HttpUtility.JavaScriptStringEncode(popupUrl) + "');});</script>", false);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :DisplayDifferentialData()", ex.ToString());
            lblErrorMsg.Text = "Error While generating report";
        }
        finally
        {
            if (odbcconn.State == ConnectionState.Open)
            {
                odbcconn.Close();
            }
        }
    }

    #region Function for converting CSV File to Table

    /// <summary>
    /// Reads a quoted comma-separated file into a table named from dtColumns, normalises quantity,
    /// price and expiry fields for transaction types, and marks product rows active; it returns
    /// null only when the outer block fails.
    /// </summary>
    public DataTable ReadCSVToTable(string path, string fileName, string Selection, string DISTDATEFORMAT)
    {
        DataTable dt = null;
        DateTime expirydate = new DateTime(1900, 1, 1);
        // The fixed expiry value is formatted with the distributor's date pattern, so it can
        // replace blank or placeholder expiry dates in that same format.
        string sdate = expirydate.ToString(DISTDATEFORMAT, CultureInfo.InvariantCulture);

        try
        {
            if (delimiter == "\"")
            {
                delimiter = "\"";
            }

            DataTable dt1 = new DataTable();

            string line = null;
            int x = 0;

            try
            {
                using (var reader = File.OpenText(path + "\\" + fileName))
                {
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Removes the first and last character of every line, which are the
                        // enclosing quotes; a line shorter than two characters throws and ends
                        // reading.
                        line = line.Substring(1, line.Length - 2);//delete first and last "

                        // Apostrophes become backticks before splitting, so no field value holds
                        // an apostrophe.
                        line = line.Replace("'", "`");
                        string[] fields = line.Split(new[] { "\"" + "," + "\"" }, StringSplitOptions.None);

                        if (fields.Length > 0)
                        {
                            // Columns are created from the first line only, taking dtColumns'
                            // names by position; later lines with more fields than that throw when
                            // ItemArray is set.
                            if (x == 0)
                            {
                                foreach (string s in fields)
                                {
                                    dt1.Columns.Add(dtColumns.Columns[x].ColumnName.ToString());
                                    x++;
                                }
                            }

                            DataRow dr = dt1.NewRow();
                            dr.ItemArray = fields;

                            dt1.Rows.Add(dr);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A read failure keeps the rows read so far and goes on to the normalising step
                // below.
                exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :ReadCSVToTable(),Reading file to DataTable", e.ToString());
            }

            {
                // IN, DN and OT are matched as prefixes and the long type names anywhere in the
                // text; the transaction tables must have salequantity, freequantity, prst and
                // expirydate columns.
                if (Selection.StartsWith("IN") || (Selection.Contains("SALE")) || Selection.StartsWith("DN") || (Selection.Contains("PURCHASE")) || Selection.StartsWith("OT") || (Selection.Contains("ADJUSTMENT")))
                {
                    for (int i = 0; i < dt1.Rows.Count; i++)
                    {
                        if (dt1.Rows[i]["salequantity"].ToString() != "")
                        {
                            // Fixed decimals without group separators: "12.5" becomes "12.5000"
                            // for quantities and "12.50" for prst.
                            dt1.Rows[i]["salequantity"] = string.Format("{0:0.0000}", Convert.ToDouble(dt1.Rows[i]["salequantity"].ToString()));
                        }

                        if (dt1.Rows[i]["freequantity"].ToString() != "")
                        {
                            dt1.Rows[i]["freequantity"] = string.Format("{0:0.0000}", Convert.ToDouble(dt1.Rows[i]["freequantity"].ToString()));
                        }

                        if (dt1.Rows[i]["prst"].ToString() != "")
                        {
                            dt1.Rows[i]["prst"] = string.Format("{0:0.00}", Convert.ToDouble(dt1.Rows[i]["prst"].ToString()));
                        }

                        // Each listed blank-date or zero-date form is replaced by the fixed expiry
                        // value; any other text is left as it is.
                        switch (dt1.Rows[i]["expirydate"].ToString())
                        {
                            case "":
                                dt1.Rows[i]["expirydate"] = sdate;
                                break;

                            case "12:00:00 A":
                                dt1.Rows[i]["expirydate"] = sdate;
                                break;

                            case "0         ":
                                dt1.Rows[i]["expirydate"] = sdate;
                                break;

                            case "  /  /    ":
                                dt1.Rows[i]["expirydate"] = sdate;
                                break;

                            case "12:00:00 AM":
                                dt1.Rows[i]["expirydate"] = sdate;
                                break;

                            case "0":
                                dt1.Rows[i]["expirydate"] = sdate;
                                break;

                            case "/  /":
                                dt1.Rows[i]["expirydate"] = sdate;
                                break;

                            case "-  -":
                                dt1.Rows[i]["expirydate"] = sdate;
                                break;

                            case "00:00:00":
                                dt1.Rows[i]["expirydate"] = sdate;
                                break;
                        }
                    }
                }
                else if (Selection.StartsWith("PR") || (Selection.Contains("PRODUCT")))
                {
                    for (int i = 0; i < dt1.Rows.Count; i++)
                    {
                        // Every product row gets status "1", overwriting any value read from the
                        // file.
                        dt1.Rows[i]["status"] = "1";
                    }
                }

                // AcceptChanges marks the edited rows as unchanged, so the returned table has no
                // pending changes.
                dt1.AcceptChanges();
                dt = dt1;
            }
        }
        catch (Exception e)
        {
            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs :ReadCSVToTable()", e.ToString());
        }
        return dt;
    }

    #endregion Function for converting CSV File to Table

    #region Generate Compare Report

    /// <summary>
    /// Writes the report in Session["CompareReport"] to a file under the site root in the chosen
    /// format and opens it in a new window.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            string strCriteria = string.Empty;

            // The ViewState value is replaced below by a generated-on line, so only that line
            // appears in the export.
            strCriteria = (string)ViewState["ReportCriteria"];
            string strPath = string.Empty;
            string strFileName = string.Empty;
            string strExtention = string.Empty;
            string strText = string.Empty;

            DataSet ds = new DataSet();

            // Format index 0 is HTML, 1 is Excel, 2 is CSV and 3 is fixed-width text.
            if (cmbFormat.SelectedIndex == 0)
            {
                strExtention = "html";
            }
            else if (cmbFormat.SelectedIndex == 1)
            {
                strExtention = "xls";

            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                strExtention = "csv";
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                strExtention = "txt";
            }

            // Example name: user "jdoe" exporting CSV gets
            // "jdoe_DistributorDatabaseFileCompareReport_<yyyyMMMddhhmmss>.csv"; "hh" is a 12-hour
            // clock.
            strPath = (string)Session["UserName"] + "_DistributorDatabaseFileCompareReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExtention;

            strFileName = "Distributor Database File Compare Report";
            strCriteria = " Generated On " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");

            string strBackupPath = string.Empty;
            // The file is written inside the web site, so the window.open call below can open it
            // by its relative name.
            strBackupPath = Server.MapPath(strPath);

            if (File.Exists(strBackupPath))
            {
                // AppendText below would add to an existing file, so an earlier file of the same
                // name is removed first.
                File.Delete(strBackupPath);
            }

            //export in Html or Excel
            if (cmbFormat.SelectedIndex == 0 || cmbFormat.SelectedIndex == 1)
            {
                StringWriter stringWrite = new StringWriter();
                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

                // The whole export body for HTML and Excel comes back as one string from exp and
                // is written as is.
                string strHeader = exp.Export_Master_Excel((string)Session["CompName"], strFileName, "", "", strCriteria, (DataSet)Session["CompareReport"], true, true);

                StreamWriter objFilewrite = File.AppendText(strBackupPath);

                objFilewrite.WriteLine(strHeader);
                objFilewrite.Close();

                if (cmbFormat.SelectedIndex == 1)
                {
                    // The Excel conversion runs only when the USEEXCELOBJECT setting reads "true"
                    // in any case; a missing setting makes ToString throw, and the outer catch
                    // shows the export error.
                    conUrl.Open();
                    OdbcCommand excelchk = new OdbcCommand("select name from settings where id='USEEXCELOBJECT'", conUrl);
                    string res = excelchk.ExecuteScalar().ToString();
                    conUrl.Close();

                    if (string.Equals(res, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(res, "TRUE", StringComparison.Ordinal))
                    {
                        genObj.SaveAsExcel(strBackupPath);
                    }
                }
            }
            //export in txt or csv
            else if (cmbFormat.SelectedIndex == 2 || cmbFormat.SelectedIndex == 3)
            {
                if (cmbFormat.SelectedIndex == 2)
                {
                    // A null Session report, for example after "No data Found.", throws when
                    // Tables is read, and the outer catch shows the export error.
                    ds = (DataSet)Session["CompareReport"];

                    StreamWriter objFilewrite = new StreamWriter(strBackupPath, false);

                    strText = "";

                    strText = strFileName;
                    objFilewrite.Write(strText);
                    objFilewrite.Write(objFilewrite.NewLine);

                    strText = strCriteria;
                    objFilewrite.Write(strText);
                    objFilewrite.Write(objFilewrite.NewLine);

                    // Layout: title line, criteria line, then for each table a blank line,
                    // unquoted header names and one line of quoted, comma-joined values per row.
                    for (int i = 0; i < ds.Tables.Count; i++)
                    {
                        objFilewrite.Write(objFilewrite.NewLine);

                        strText = "";
                        for (int j = 0; j < ds.Tables[i].Columns.Count; j++)
                        {
                            strText = strText + ds.Tables[i].Columns[j].ColumnName + ",";
                        }
                        if (strText.Length > 0)
                        {
                            strText = strText.Substring(0, strText.Length - 1);
                            objFilewrite.Write(strText);
                            objFilewrite.Write(objFilewrite.NewLine);
                        }

                        foreach (DataRow dr in ds.Tables[i].Rows)
                        {
                            strText = "";
                            for (int j = 0; j < ds.Tables[i].Columns.Count; j++)
                            {
                                strText = strText + "\"" + dr[j].ToString() + "\",";
                            }
                            if (strText.Length > 0)
                            {
                                // Drops the trailing comma left by the loop, so "\"a\",\"b\","
                                // becomes "\"a\",\"b\"".
                                strText = strText.Substring(0, strText.Length - 1);
                                objFilewrite.Write(strText);
                                objFilewrite.Write(objFilewrite.NewLine);
                            }
                        }
                    }
                    objFilewrite.Close();
                }

                if (cmbFormat.SelectedIndex == 3)
                {
                    ds = (DataSet)Session["CompareReport"];

                    StreamWriter objFilewrite = new StreamWriter(strBackupPath, false);

                    strText = "";

                    strText = strFileName;
                    objFilewrite.Write(strText);
                    objFilewrite.Write(objFilewrite.NewLine);

                    strText = strCriteria;
                    objFilewrite.Write(strText);
                    objFilewrite.Write(objFilewrite.NewLine);

                    for (int i = 0; i < ds.Tables.Count; i++)
                    {
                        DataTable dt = ds.Tables[i];
                        int[] columnLenghts = new int[dt.Columns.Count];

                        // Each column's width is the longest of its header and non-null values:
                        // header "Type" with values "SALE" and "PURCHASE" gives 8, so each cell is
                        // padded to 10.
                        for (int col = 0; col < dt.Columns.Count; col++)
                        {
                            columnLenghts[col] = dt.Columns[col].ColumnName.Length;

                            foreach (DataRow row in dt.Rows)
                            {
                                if (!row.IsNull(col))
                                {
                                    int length = row[col].ToString().Length;
                                    if (length > columnLenghts[col])
                                        columnLenghts[col] = length;
                                }
                            }
                        }

                        // Write Columns
                        for (int curCol = 0; curCol < dt.Columns.Count; curCol++)
                        {
                            objFilewrite.Write((dt.Columns[curCol].ColumnName).PadRight(columnLenghts[curCol] + 2));
                        }
                        objFilewrite.WriteLine();

                        // Write Rows
                        foreach (DataRow row in dt.Rows)
                        {
                            for (int i1 = 0; i1 < dt.Columns.Count; i1++)
                            {
                                if (!row.IsNull(i1))
                                {
                                    objFilewrite.Write(row[i1].ToString().PadRight(columnLenghts[i1] + 2));
                                }
                                else
                                {
                                    // Null cells are written as spaces of the full column width,
                                    // so the columns stay aligned.
                                    objFilewrite.Write(new string(' ', columnLenghts[i1] + 2));
                                }
                            }
                            objFilewrite.WriteLine();
                        }
                    }
                    objFilewrite.Close();
                }
            }

            // The relative file name opens in a sized window; the script key "clientScript" makes
            // sure it is registered only once per response.
            string strScript = "<script language=JavaScript>window.open('" + strPath + "','CompareReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes," +
                "location=center,resizable=yes,status=yes');</script>";

            if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (Exception exp1)
        {
            exp.WriteToLog("DistributorDatabaseCompareReport.aspx.cs:In btnExcel_Click " + "", exp1.ToString());
            lblErrorMsg.Text = "Error while Exporting data.";
        }
    }

    #endregion Generate Compare Report

    #region Reset

    /// <summary>
    /// Method to reset to the initial blank page.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Clears the stored report first, so an export after reset has nothing to read.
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

    #endregion Reset

    /// <summary>
    /// Appends one batch of error rows to a text log in the Log folder under the IMPORTPATH
    /// setting; the folder must already exist, or the StreamWriter throws to the caller, here
    /// btnGenerate_Click's finally block.
    /// </summary>
    public void WriteToLog(DataTable dt)
    {
        string fileName = "DistributorDatabaseCompareReportErrorLog.txt";

        string data = "";
        string headers = "";

        string path = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='IMPORTPATH'");
        // The setting value is joined straight to "Log\\", so it must end with a path separator.
        path = path + "Log\\";

        string strPath = path + fileName;
        // The header line is written only when the log file does not exist yet; later batches
        // append without it.
        if (File.Exists(strPath) == false)
        {
            headers = "DateTime,FileName,Error";
        }

        StreamWriter sw = new StreamWriter(strPath, true);

        if (headers != "")
        {
            sw.Write(headers);
            sw.Write(sw.NewLine);
        }

        // Each batch starts with a full timestamp line, and each row line carries only the current
        // date.
        sw.Write(System.DateTime.Now.ToString());
        sw.Write(sw.NewLine);

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            data = string.Empty;
            // Only the first two columns are written; for dtErrorFiles these are DistributorId and
            // Distributor, trimmed and quoted.
            data = "\"" + System.DateTime.Today + "\",\"" + dt.Rows[i][0].ToString().Trim() + "\",\"" + dt.Rows[i][1].ToString().Trim() + "\"";
            sw.Write(data);
            sw.Write(sw.NewLine);
        }

        // A blank line separates this batch from the next one in the same file.
        sw.Write(sw.NewLine);
        sw.Close();
    }
}

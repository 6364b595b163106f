/*
 * Lets a user upload a CSV of customer link changes, checks every row against the database, and
 * then applies the rows that passed. Rows are applied either one at a time through ODBC updates or
 * all at once by a stored procedure that takes them as a table-valued parameter. Page_Load checks
 * the user's control rights and sets isAccessDenied, which each of the four button handlers tests
 * before doing anything. Validation and import run on separate postbacks and pass data through
 * session state: ValidateCSV stores passing rows in Session["dtValidData"] and failing rows in
 * Session["dsLog"], and the import and export handlers read them back. The import path coordinates
 * with other imports through the BlockImportingProcess and LinkingInProcess rows of the Settings
 * table, and records changes in a month-named audit table.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Web.Configuration;
public partial class CustomerLinkCSV : System.Web.UI.Page
{
    /// <summary>
    /// Helper objects, used here as follows: genObj for settings lookups, raw SQL statements and
    /// SaveAsExcel; exp for log lines and for building the Excel export; areaObj for appending
    /// audit entries.
    /// </summary>
    GenClass genObj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Per-row scratch values shared by ValidateCSV and the import loop, and overwritten by each
    /// row. ASP.NET builds a new page object for every request, so they start empty on each
    /// postback.
    /// </summary>
    string targetId = string.Empty;
    string distributorId = string.Empty;
    string code = string.Empty;
    string Query = string.Empty;
    string oldTargetId = string.Empty;
    string strOldValue = string.Empty;
    string strNewValue = string.Empty;
    string strMasterId = string.Empty;
    /// <summary>
    /// Collects one row per TargetId change during import: column name, a DistributorId:Code key,
    /// old value, new value and link table. After the loop, each row whose values differ becomes an
    /// audit entry. Its columns are added in both ValidateCSV and btnImportExcel_click, which run
    /// in separate requests, so each request adds them once.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    string GroupId = string.Empty;
    string subGroupId = string.Empty;
    bool successFlag;

    /// <summary>
    /// Read when the page object is built; it picks which login page a failed access check
    /// redirects to.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    bool isCustomerlinkBulkUpdate;

    /// <summary>
    /// Used only by Page_Load for the access-rights check.
    /// </summary>
    private OdbcConnection conUrl;
    private OdbcCommand cmdUrl, cm;

    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }
    #region Events

    /// <summary>
    /// Set by Page_Load when the user lacks rights to this page. The redirect is queued with
    /// CompleteRequest, so postback events still run; every button handler therefore returns at
    /// once when this is true.
    /// </summary>
    private bool isAccessDenied;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Opens an ODBC connection for the rights check; a State of 0 is
            // ConnectionState.Closed.
            conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]); ;
            String strURL = Request.FilePath;
            if (conUrl.State == 0)
            {
                conUrl.Open();
            }

            // Returns a row only when the user holds a right for the control whose Url matches
            // this page. The inner select takes the first control id with that Url.
            String strQuery = "select CONTROLMASTER.* from CONTROLMASTER, " +
                "CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId " +
                "and UserId = ? and CONTROLACCESSRIGHTS.ControlId = " +
                "(select top 1 Id from CONTROLMASTER where Url = ?)";

            cm = new OdbcCommand(strQuery, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            // The request path with every slash removed is the key compared with
            // CONTROLMASTER.Url. For example, '/CustomerLinkCSV.aspx' becomes
            // 'CustomerLinkCSV.aspx' and '/app/CustomerLinkCSV.aspx' becomes
            // 'appCustomerLinkCSV.aspx'.
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strURL.Replace("/", "");

            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strURL.Replace("/", "");

            // Access is refused only when the page is registered in CONTROLMASTER and the user has
            // no matching right; a page with no CONTROLMASTER row is not blocked by this check.
            // Redirect with false plus CompleteRequest lets the request finish normally, which is
            // why the flag below is what stops the button handlers.
            if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
            {
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                conUrl.Close();
                return;
            }
            conUrl.Close();
            exp.WriteToLog("CustomerLinkCSV.aspx.cs :Page Load ", "");
        }
        catch (Exception ex)
        {
            // Any exception during the rights check sends the user to the login page selected by
            // IsOktaLogin.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("CustomerLinkCSV.aspx.cs :Page Load ", ex.ToString());
        }
        // Clears the message label only on the first request. On postbacks the label keeps its
        // view-state text until a handler changes it.
        if (!Page.IsPostBack)
        {
            lblMessage.Text = "";
        }
    }

    /// <summary>
    /// Reads a delimited file into a DataTable whose column names come from the header line,
    /// keeping quoted fields together through ParseCsvLine. An empty file yields a table with no
    /// columns and blank lines are skipped. A short row is padded up to the column count, while a
    /// row with more fields than headers makes Rows.Add throw. ValidateCSV passes a string
    /// separator, so it binds to the overload at the end of the class.
    /// </summary>
    private DataTable DataSetGet(string filename, char separatorChar)
    {
        DataTable dt = new DataTable();
        using (var sr = new StreamReader(filename))
        {
            string headerLine = sr.ReadLine();
            if (headerLine == null) return dt;
            string[] headers = ParseCsvLine(headerLine, separatorChar);
            foreach (var header in headers)
                dt.Columns.Add(header);

            while (!sr.EndOfStream)
            {
                string dataLine = sr.ReadLine();
                if (string.IsNullOrWhiteSpace(dataLine)) continue;

                string[] row = ParseCsvLine(dataLine, separatorChar);
                // Example: with seven headers and the line '1,A', the array grows from two to
                // seven entries; the last five are null and are stored as DBNull.
                while (row.Length < dt.Columns.Count)
                    Array.Resize(ref row, row.Length + 1);

                dt.Rows.Add(row);
            }
        }
        return dt;
    }


    /// <summary>
    /// Runs a single-value query on its own ODBC connection, which is disposed when the method
    /// returns, and gives back the value as text. A null or DBNull result comes back as an empty
    /// string. Any exception is logged and also returns an empty string, so an empty result covers
    /// both "no value" and "query failed".
    /// </summary>
    private string ReturnScalarWithParams(string query, params string[] values)
    {
        try
        {
            using (OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
            using (OdbcCommand cmd = new OdbcCommand(query, con))
            {
                AddQueryParams(cmd, values);
                con.Open();
                return Convert.ToString(cmd.ExecuteScalar());
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerLinkCSV.aspx.cs :ReturnScalarWithParams", ex.ToString());
            return "";
        }
    }

    /// <summary>
    /// Runs a statement on its own ODBC connection and returns true when it completes without an
    /// exception. The number of affected rows is not looked at, so an UPDATE that matches nothing
    /// still returns true. Exceptions are logged and give false.
    /// </summary>
    private bool ExecuteQueryWithParams(string query, params string[] values)
    {
        try
        {
            using (OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
            using (OdbcCommand cmd = new OdbcCommand(query, con))
            {
                AddQueryParams(cmd, values);
                con.Open();
                cmd.ExecuteNonQuery();
                return true;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerLinkCSV.aspx.cs :ExecuteQueryWithParams", ex.ToString());
            return false;
        }
    }

    /// <summary>
    /// ODBC binds '?' markers by position, not by name, so values must be passed in the order the
    /// markers appear in the query; the names p0, p1 and so on are only labels. A null value is
    /// sent as an empty string, not as SQL NULL.
    /// </summary>
    private void AddQueryParams(OdbcCommand cmd, string[] values)
    {
        for (int i = 0; i < values.Length; i++)
        {
            cmd.Parameters.Add(new OdbcParameter("p" + i, OdbcType.VarChar)).Value = values[i] ?? "";
        }
    }

    /// <summary>
    /// Splits one line on the separator, except inside double quotes, and turns a doubled quote
    /// inside a quoted field into one literal quote. Example with ',': the line a,"b,c","say
    /// ""hi""" gives three fields: a, then b,c, then say "hi". The enclosing quotes are dropped, a
    /// trailing separator yields a final empty field, and an empty line yields one empty field.
    /// </summary>
    private string[] ParseCsvLine(string line, char separator)
    {
        var result = new List<string>();
        bool inQuotes = false;
        string value = "";

        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];

            if (c == '"')
            {
                if (inQuotes && i + 1 < line.Length && line[i + 1] == '\"')
                {
                    value += '"';
                    i++;
                }
                else
                {
                    inQuotes = !inQuotes;
                }
            }
            else if (c == separator && !inQuotes)
            {
                result.Add(value);
                value = "";
            }
            else
            {
                value += c;
            }
        }

        // Adds the field after the last separator; without this step the last column of every line
        // would be lost.
        result.Add(value);
        return result.ToArray();
    }



    /// <summary>
    /// Saves the uploaded file into the ManualExcelSheet folder under its own name, then validates
    /// it from there. Path.GetFileName drops any client-side folder path that comes with the posted
    /// name.
    /// </summary>
    protected void btnValidateCSV_click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            if (FileUpload1.PostedFile.FileName == "")
            {
                errCreateInsertLbl.Text = "Please select File for Upload";
            }
            else
            {
                string strFileName = Path.GetFileName(FileUpload1.PostedFile.FileName);
                string filename = Server.MapPath("ManualExcelSheet") + "\\" + strFileName;
                FileUpload1.PostedFile.SaveAs(filename);
                // ValidateCSV rebuilds the same server path from the bare file name, so both steps
                // must use the same folder.
                ValidateCSV(Path.GetFileName(FileUpload1.PostedFile.FileName));
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("Error in btnValidateCSV_click() ", ex.Message);
        }
    }
    /// <summary>
    /// Writes the DataSet held in Session["dsLog"] to a timestamped .xls file in the site root and
    /// opens it in a popup. After validation that set holds the failing rows; after an import it
    /// holds the rows given to the bulk procedure, or an empty table in row-by-row mode.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        string strMasterContent = "";
        string fileName = string.Empty;
        string pathString = string.Empty;
        string strScript = string.Empty;
        SqlConnection SQLcon = new SqlConnection();
        SQLcon.ConnectionString = ConfigurationManager.AppSettings["SqlConnectionString"];
        System.Data.DataSet dsOfflineEntrySample = Session["dsLog"] as System.Data.DataSet;

        string settingDBCustomerlinkBlkUpdate = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where Id='CustomerLink_BulkUpdate'");
        bool isCustomerlinkBulkUpdate = false;
        bool.TryParse(settingDBCustomerlinkBlkUpdate, out isCustomerlinkBulkUpdate);

        try
        {
            // Nothing is exported when neither validation nor import has stored a set in session.
            if (Session["dsLog"] != null)
            {
                // The stamp is year, abbreviated month name, day, 12-hour hour, minutes and
                // seconds, so each user gets a new file name per second.
                fileName = (string)Session["UserName"] + "_CustomerLinkCSVInvalidEntries_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                pathString = Server.MapPath(fileName);

                // An earlier file with the same name is deleted first, because AppendText would
                // otherwise add to it.
                if (File.Exists(pathString))
                {
                    File.Delete(pathString);
                }

                StringWriter sw = new StringWriter();
                HtmlTextWriter hw = new HtmlTextWriter(sw);

                if (isCustomerlinkBulkUpdate)
                {
                    strMasterContent = exp.Export_Master_Excel(ConfigurationManager.AppSettings["CompName"], "Log", "", "", "", dsOfflineEntrySample, true, true);
                }
                else
                {
                    strMasterContent = exp.Export_Master_Excel(ConfigurationManager.AppSettings["CompName"], "Log", "", "", "", (DataSet)Session["dsLog"], true, true);
                }

                StreamWriter wrMaster = File.AppendText(pathString);
                wrMaster.WriteLine(strMasterContent);
                wrMaster.Close();
                // Session["IsExcel"] has to be present here. When it is true, the written file is
                // also passed to genObj.SaveAsExcel.
                bool IsExcel = Convert.ToBoolean((Session["IsExcel"]).ToString());
                if (IsExcel == true)
                {
                    genObj.SaveAsExcel(pathString);
                }
                strScript = "<script language=JavaScript>window.open('" + fileName + "','CustomerLinkCSVInvalidEntries','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The key 'clientScript' is registered at most once per request, so only the first
                // popup script of a request is emitted.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("LogFileViewer  :Export to Excel Click", ex.Message);
        }
    }

    /// <summary>
    /// Applies the rows kept in Session["dtValidData"], choosing the mode from the Settings value
    /// CustomerLink_BulkUpdate. 'true' sends all rows to PrIMP_BulkUpdate_CustomerLink in one call.
    /// 'false', '0' or any other non-boolean text updates each row here through ODBC. '1' runs
    /// neither, and an empty or missing value skips the import entirely. The LinkingInProcess flag
    /// is raised around the work; in bulk mode the BlockImportingProcess lock is also taken and
    /// released.
    /// </summary>
    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        lblMessage.Text = "";
        errLbl.Text = "";
        string ID = string.Empty;
        string GroupId = string.Empty;
        string SubGroupId = string.Empty;
        string UniqueId = string.Empty;
        string TableName = string.Empty;

        SqlConnection SQLcon = new SqlConnection();
        SQLcon.ConnectionString = ConfigurationManager.AppSettings["SqlConnectionString"];
        SqlCommand SQLCmd = new SqlCommand();
        DataSet SQLResult = new DataSet();
        string settingDBItemUpdateThroughExcel = string.Empty;
        bool isCustomerlinkBulkUpdate = false, isLegacy = false;
        DataTable dtCustomerlinkIssueList = new DataTable();
        bool IsErrorColumnExists = false;

        settingDBItemUpdateThroughExcel = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT Name FROM Settings WHERE Id = 'CustomerLink_BulkUpdate'");

        string strValue = string.Empty;
        try
        {
            grdIssueList.DataSource = null;
            grdIssueList.DataBind();
            errLbl.Text = "";

            DataTable dtIssueList = new DataTable();
            // LinkTable records which table each change went to, so the audit loop after the
            // import can name it.
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("MasterId");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");
            dtMasterInfo.Columns.Add("LinkTable");
            // Both values come from the previous validation request; either can be null when
            // validation stored nothing.
            DataTable dtValidData = Session["dtValidData"] as DataTable;
            DataRow dr;

            DataSet Outputdata;

            DataTable dtLogSheet = new DataTable();
            Outputdata = Session["dsLog"] as System.Data.DataSet;
            string LoginId = (String)Session["LoginId"];

            #region Assignment based on setting values for the
            // An empty or missing CustomerLink_BulkUpdate setting skips everything below: no rows
            // are imported and no message is set.
            if (!string.IsNullOrEmpty(settingDBItemUpdateThroughExcel))
            {
                // Read before this request may take the lock, so the test below sees the state
                // left by other imports, not the '1' this request may write.
                string settingBlockImportingProcess = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where Id='BlockImportingProcess'");

                exp.WriteToLog("ItemLinkCSV.aspx.cs:btnImportCSV_Click event ", "Info - Setting value of BlockImportingProcess = " + settingBlockImportingProcess);
                if (!string.IsNullOrEmpty(settingDBItemUpdateThroughExcel) && bool.TryParse(settingDBItemUpdateThroughExcel, out isCustomerlinkBulkUpdate))
                {
                    // In bulk mode the request takes the lock only when it is free ('0'), writing
                    // its login id into Remark. In other modes the lock is only checked.
                    if (isCustomerlinkBulkUpdate && settingBlockImportingProcess == "0")
                    {
                        string remarks = (string)Session["LoginId"] + "|Linking in progress From ItemlinkCSV.aspx page";
                        genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='1', Remark ='" + remarks + "' where id='BlockImportingProcess'");
                    }
                }

                // A '1' read above means another import holds the lock. The handler stops before
                // touching LinkingInProcess or any data.
                if (settingBlockImportingProcess == "1")
                {
                    errLbl.Text = "Importing Running, please try after some time ";
                    errLbl.Font.Size = 10;
                    return;
                }
                // Marks linking as running. It is set back to '0' after the import; the early
                // return above never reaches this line.
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='1' where id='LinkingInProcess'");
            #endregion
                // With no valid rows saved by ValidateCSV, the row work is skipped, but the audit,
                // grid and settings steps after it still run.
                if (Session["dtValidData"] == null)
                {
                    lblMessage.Text = "No valid data to import.";
                }
                else
                {
                    #region DATASET CHANGE
                    if (!string.IsNullOrEmpty(settingDBItemUpdateThroughExcel) && bool.TryParse(settingDBItemUpdateThroughExcel, out isCustomerlinkBulkUpdate))
                    {
                        if (isCustomerlinkBulkUpdate)
                        {
                            // Bulk mode sends a copy of the valid rows extended with FromDate,
                            // ToDate, Remark and IsDelete, as the table passed in @Data. Adding a
                            // column with a DefaultValue fills the existing rows too, so every
                            // copied row gets IsDelete '0'.
                            dtLogSheet = dtValidData;
                            DataTable newDatatable = dtLogSheet.Copy();
                            newDatatable.Columns.Add("FromDate", typeof(string));
                            newDatatable.Columns.Add("ToDate", typeof(string));
                            newDatatable.Columns.Add("Remark", typeof(string));
                            DataColumn dtcolumns = new DataColumn("IsDelete", typeof(string));
                            dtcolumns.DefaultValue = "0";

                            newDatatable.Columns.Add(dtcolumns);

                            DataRow NewRow = newDatatable.NewRow();
                            NewRow["FromDate"] = null;
                            NewRow["ToDate"] = null;
                            NewRow["Remark"] = null;
                            dtLogSheet = newDatatable;
                        }
                    }
                    #endregion
                    // Only bulk mode fills in the procedure name and parameters. In other modes
                    // SQLCmd keeps no command text, and Fill below is reached only in bulk mode.
                    SQLCmd.CommandType = CommandType.StoredProcedure;
                    string ipAddress;
                    if (!string.IsNullOrEmpty(settingDBItemUpdateThroughExcel) && bool.TryParse(settingDBItemUpdateThroughExcel, out isCustomerlinkBulkUpdate))
                    {
                        if (isCustomerlinkBulkUpdate)
                        {
                            ipAddress = HttpContext.Current.Request.UserHostAddress;
                            SQLCmd.CommandText = "[dbo].[PrIMP_BulkUpdate_CustomerLink]";
                            SQLCmd.Connection = SQLcon;
                            SqlParameter tvpParam = new SqlParameter();
                            tvpParam.ParameterName = "@Data";
                            tvpParam.SqlDbType = SqlDbType.Structured;
                            tvpParam.Value = dtLogSheet;
                            SQLCmd.Parameters.Add(tvpParam);
                            // The user id parameter is declared varchar(15), and the client
                            // address is taken from the current request.
                            SQLCmd.Parameters.Add(new SqlParameter("@UserId", SqlDbType.VarChar, 15)).Value = LoginId;
                            SQLCmd.Parameters.Add(new SqlParameter("@UpdatedThrough", SqlDbType.VarChar, 30)).Value = "CSV";
                            SQLCmd.Parameters.Add(new SqlParameter("@SystemIP", SqlDbType.VarChar, 50)).Value = ipAddress;
                        }

                    }
                    // isLegacy decides whether the per-row loop runs: '1' gives true and skips the
                    // loop, and '0' gives false. Other text goes through bool.TryParse, which
                    // leaves false for anything that is not a boolean. Example: 'true' gives true,
                    // so the loop is skipped and the bulk procedure does the work.
                    isLegacy = false;
                    if (!string.IsNullOrEmpty(settingDBItemUpdateThroughExcel))
                    {
                        settingDBItemUpdateThroughExcel = settingDBItemUpdateThroughExcel.Trim();

                        if (settingDBItemUpdateThroughExcel == "1")
                            isLegacy = true;
                        else if (settingDBItemUpdateThroughExcel == "0")
                            isLegacy = false;
                        else
                            bool.TryParse(settingDBItemUpdateThroughExcel, out isLegacy);
                    }

                    // Opens the audit trail for this import. A matching 'Logging out' entry is
                    // written after the work, or from the catch on failure.
                    WriteToSelsalixAuditLog("Logging in for Customer Link Update Through CSV ");
                    if (!isLegacy)
                    {
                        // Row-by-row mode. Columns are read by position, in template order: 0
                        // DistributorId, 1 Code, 2 TargetId, 3 GroupId, 4 SubGroupId, 5 UniqueId,
                        // 6 TableName. DistributorId and TargetId are left-padded with zeros to 15
                        // characters, e.g. '1234' becomes '000000000001234'.
                        for (int i = 0; i <= dtValidData.Rows.Count - 1; i++)
                        {
                            distributorId = dtValidData.Rows[i][0].ToString().PadLeft(15, '0');
                            code = dtValidData.Rows[i][1].ToString();
                            targetId = dtValidData.Rows[i][2].ToString().PadLeft(15, '0');
                            GroupId = dtValidData.Rows[i][3].ToString();
                            UniqueId = dtValidData.Rows[i][5].ToString();
                            TableName = dtValidData.Rows[i][6].ToString();
                            Query = "";
                            Query = "select count(customerId) from Pcustomer where customerId=?";
                            // The target customer must exist in Pcustomer. A count of '0' sends
                            // the row to the 'TargetId not exists' issue at the end of this if.
                            strValue = ReturnScalarWithParams(Query, targetId);

                            if (strValue != "0")
                            {
                                // Without a GroupId, the row changes the link record whose id is
                                // UniqueId, in the table named by TableName (CUSTOMERLINK or
                                // CUSTOMERLOG).
                                if (GroupId.Trim() == "")
                                {
                                    Query = "";
                                    if (TableName.ToUpper() == "CUSTOMERLINK")
                                    {
                                        Query = "SELECT TargetId FROM dbo.CUSTOMERLINK where id = ?";
                                    }
                                    if (TableName.ToUpper() == "CUSTOMERLOG")
                                    {
                                        Query = "SELECT TargetId FROM dbo.CUSTOMERLOG where id = ?";
                                    }

                                    // An empty result means no link record has that id, and the
                                    // row is listed as 'Entry not exists in Link Table'.
                                    oldTargetId = ReturnScalarWithParams(Query, UniqueId);
                                    if (oldTargetId.ToString() != "")
                                    {
                                        strMasterId = distributorId.ToString() + ":" + code.ToString();
                                        // Stores the old and new TargetId under the key
                                        // DistributorId:Code, e.g. '000000000001234:C01', for the
                                        // audit entries written after the loop.
                                        dtMasterInfo.Rows.Add("TargetId", strMasterId, oldTargetId, targetId, TableName.ToUpper());

                                        Query = "";

                                        if (TableName.ToUpper() == "CUSTOMERLINK")
                                        {
                                            this.Query = "update dbo.CUSTOMERLINK set TargetId = ?,IsLinkUpdated='true',UserId=?,LastEditDate = getdate() where id = ?";
                                        }

                                        if (TableName.ToUpper() == "CUSTOMERLOG")
                                        {
                                            this.Query = "update dbo.CUSTOMERLOG set TargetId = ?,IsLinkUpdated='true',UserId=?,LastEditDate = getdate() where id = ?";
                                        }
                                        // Sets the new TargetId, marks the link as updated and
                                        // stamps the user from Session["UserId"]. The parameters
                                        // follow marker order: new TargetId, user, record id.
                                        successFlag = ExecuteQueryWithParams(Query, targetId.ToString(), (string)Session["UserId"], UniqueId);
                                        if (successFlag)
                                        {
                                            // Each successful update also gets an entry through
                                            // areaObj.AddToAuditLog carrying both the old and the
                                            // new TargetId.
                                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "CustomerLinkCSV : DistributorId : " + distributorId.ToString() + ",Code : " + code.ToString() + ",OldTargetId : " + oldTargetId + ",NewTargetId : " + targetId + " ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                                        }
                                        else
                                        {
                                            // A failed statement puts the row on the issue list
                                            // and logs the query text.
                                            dr = dtIssueList.NewRow();
                                            dr["DistributorId"] = dtValidData.Rows[i][0].ToString().PadLeft(15, '0');
                                            dr["Code"] = dtValidData.Rows[i][1].ToString(); ;
                                            dr["TargetId"] = dtValidData.Rows[i][2].ToString().PadLeft(15, '0');
                                            dr["GroupId"] = dtValidData.Rows[i][3].ToString();
                                            dr["SubGroupId"] = dtValidData.Rows[i][4].ToString().PadLeft(15, '0');
                                            dr["UniqueId"] = dtValidData.Rows[i][5].ToString(); ;
                                            dr["TableName"] = dtValidData.Rows[i][6].ToString(); ;
                                            dr["ErrorInfo"] = "Error while adding/updating in CustomerLink."; ;
                                            dtIssueList.Rows.Add(dr);
                                            exp.WriteToLog("CustomerLinkCSV ExcelSheet page, SaveData function", "Error while Inserting dbo.CustomerLink");
                                            exp.WriteToLog("CustomerLinkCSV ExcelSheet page, SaveData function", Query);
                                        }
                                    }
                                    else
                                    {
                                        dr = dtIssueList.NewRow();
                                        dr["DistributorId"] = dtValidData.Rows[i][0].ToString().PadLeft(15, '0');
                                        dr["Code"] = dtValidData.Rows[i][1].ToString(); ;
                                        dr["TargetId"] = dtValidData.Rows[i][2].ToString().PadLeft(15, '0');
                                        dr["GroupId"] = dtValidData.Rows[i][3].ToString();
                                        dr["SubGroupId"] = dtValidData.Rows[i][4].ToString();
                                        dr["UniqueId"] = dtValidData.Rows[i][5].ToString(); ;
                                        dr["TableName"] = dtValidData.Rows[i][6].ToString(); ;
                                        dr["ErrorInfo"] = "Entry not exists in Link Table"; ;
                                        dtIssueList.Rows.Add(dr);
                                    }
                                }
                                else
                                {
                                    // With a GroupId, the row sets a group-specific override in
                                    // CUSTOMERLINKEXCEPTION. That requires a SubGroupId, which is
                                    // padded to 15 characters like the ids.
                                    SubGroupId = dtValidData.Rows[i][4].ToString().Trim();
                                    if (SubGroupId != "")
                                    {
                                        SubGroupId = SubGroupId.PadLeft(15, '0');
                                        Query = "";
                                        // An override is applied only when a base CUSTOMERLINK
                                        // record exists for the same DistributorId and Code.
                                        Query = "SELECT TargetId FROM dbo.CUSTOMERLINK WHERE DistributorId = ? AND Code = ?";
                                        oldTargetId = ReturnScalarWithParams(Query, distributorId.ToString(), code.ToString());
                                        if (oldTargetId.ToString() != "")
                                        {
                                            string[] queryParams;
                                            Query = "";
                                            Query = "SELECT TargetId FROM dbo.CUSTOMERLINKEXCEPTION WHERE DistributorId = ? AND Code = ? and Groupid=? and SubGroupId=?";
                                            // oldTargetId is reused here: it now holds the
                                            // existing override's TargetId, or an empty string
                                            // when this group and subgroup have no override yet.
                                            oldTargetId = ReturnScalarWithParams(Query, distributorId.ToString(), code.ToString(), GroupId, SubGroupId);
                                            if (oldTargetId.Trim() != "")
                                            {
                                                strMasterId = distributorId.ToString() + ":" + code.ToString();
                                                dtMasterInfo.Rows.Add("TargetId", strMasterId, oldTargetId, targetId, "CUSTOMERLINKEXCEPTION");
                                                Query = "";
                                                // An existing override is updated in place, matched
                                                // on all four key columns.
                                                Query = "update dbo.CUSTOMERLINKEXCEPTION set TargetId = ?,IsLinkUpdated='true' where DistributorId = ? and Code = ? and Groupid=? and SubGroupId=?";
                                                queryParams = new string[] { targetId.ToString(), distributorId.ToString(), code.ToString(), GroupId, SubGroupId };
                                            }
                                            else
                                            {
                                                Query = "";
                                                // A new override copies the base link's details,
                                                // using its InsertDate as FromDate and the current
                                                // time as ToDate, and sets IsLinkUpdated to 1. In
                                                // this branch oldTargetId is empty, so the audit
                                                // text shows an empty OldTargetId.
                                                Query = "Insert into CUSTOMERLINKEXCEPTION(DistributorId,Code,Name,LicenceType,LicenceNumber,PinCode,Address,TargetId,HasSales,FromDate,ToDate,IsLinkUpdated,GroupId,SubgroupId) select [DistributorId],[Code],[Name],[LicenceType],[LicenceNo],[PinCode],[Address],?,[HasSales],[InsertDate],getdate(),1,?,? from CustomerLink where DistributorId = ? and Code = ?";
                                                queryParams = new string[] { targetId.ToString(), GroupId, SubGroupId.PadLeft(15, '0'), distributorId.ToString(), code.ToString() };
                                            }
                                            // queryParams is assigned in both branches above, so
                                            // it is set whichever branch ran.
                                            successFlag = ExecuteQueryWithParams(Query, queryParams);
                                            if (successFlag)
                                            {
                                                areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "CustomerLinkCSV :CUSTOMERLINKEXCEPTION DistributorId : " + distributorId.ToString() + ",Code : " + code.ToString() + ",OldTargetId : " + oldTargetId + ",NewTargetId : " + targetId + ",Groupid : " + GroupId + " and SubGroupId : " + SubGroupId + " ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                                            }
                                            else
                                            {
                                                dr = dtIssueList.NewRow();
                                                dr["DistributorId"] = dtValidData.Rows[i][0].ToString().PadLeft(15, '0');
                                                dr["Code"] = dtValidData.Rows[i][1].ToString(); ;
                                                dr["TargetId"] = dtValidData.Rows[i][2].ToString().PadLeft(15, '0');
                                                dr["GroupId"] = dtValidData.Rows[i][3].ToString();
                                                dr["SubGroupId"] = dtValidData.Rows[i][4].ToString().PadLeft(15, '0');
                                                dr["UniqueId"] = dtValidData.Rows[i][5].ToString(); ;
                                                dr["TableName"] = dtValidData.Rows[i][6].ToString(); ;
                                                dr["ErrorInfo"] = "Error while adding/updating in CUSTOMERLINKEXCEPTION."; ;
                                                dtIssueList.Rows.Add(dr);
                                                exp.WriteToLog("CustomerLinkCSV ExcelSheet page, SaveData function", "Error while Inserting dbo.CUSTOMERLINKEXCEPTION");
                                                exp.WriteToLog("CustomerLinkCSV ExcelSheet page, SaveData function", Query);
                                            }
                                        }
                                        else
                                        {
                                            // No base CUSTOMERLINK record for this DistributorId
                                            // and Code.
                                            dr = dtIssueList.NewRow();
                                            dr["DistributorId"] = dtValidData.Rows[i][0].ToString().PadLeft(15, '0');
                                            dr["Code"] = dtValidData.Rows[i][1].ToString(); ;
                                            dr["TargetId"] = dtValidData.Rows[i][2].ToString().PadLeft(15, '0');
                                            dr["GroupId"] = dtValidData.Rows[i][3].ToString();
                                            dr["SubGroupId"] = dtValidData.Rows[i][4].ToString().PadLeft(15, '0');
                                            dr["UniqueId"] = dtValidData.Rows[i][5].ToString(); ;
                                            dr["TableName"] = dtValidData.Rows[i][6].ToString(); ;
                                            dr["ErrorInfo"] = "Entry not exists in Link Table"; ;
                                            dtIssueList.Rows.Add(dr);
                                        }
                                    }
                                    else
                                    {
                                        // A GroupId without a SubGroupId cannot be applied, so the
                                        // row is listed as 'Blank SubgroupId value.'
                                        dr = dtIssueList.NewRow();
                                        dr["DistributorId"] = dtValidData.Rows[i][0].ToString().PadLeft(15, '0');
                                        dr["Code"] = dtValidData.Rows[i][1].ToString(); ;
                                        dr["TargetId"] = dtValidData.Rows[i][2].ToString().PadLeft(15, '0');
                                        dr["GroupId"] = dtValidData.Rows[i][3].ToString();
                                        dr["SubGroupId"] = dtValidData.Rows[i][4].ToString();
                                        dr["UniqueId"] = dtValidData.Rows[i][5].ToString(); ;
                                        dr["TableName"] = dtValidData.Rows[i][6].ToString(); ;
                                        dr["ErrorInfo"] = "Blank SubgroupId value."; ;
                                        dtIssueList.Rows.Add(dr);
                                    }
                                }
                            }
                            else
                            {
                                // The padded TargetId was not found in Pcustomer.
                                dr = dtIssueList.NewRow();
                                dr["DistributorId"] = dtValidData.Rows[i][0].ToString().PadLeft(15, '0');
                                dr["Code"] = dtValidData.Rows[i][1].ToString(); ;
                                dr["TargetId"] = dtValidData.Rows[i][2].ToString().PadLeft(15, '0');
                                dr["GroupId"] = dtValidData.Rows[i][3].ToString();
                                dr["SubGroupId"] = dtValidData.Rows[i][4].ToString();
                                dr["UniqueId"] = dtValidData.Rows[i][5].ToString(); ;
                                dr["TableName"] = dtValidData.Rows[i][6].ToString(); ;
                                dr["ErrorInfo"] = "TargetId not exists in Selsalix Master"; ;
                                dtIssueList.Rows.Add(dr);
                            }
                        }
                    }
                    // Turns each recorded change whose values really differ into an audit row.
                    // Example: LinkTable CUSTOMERLINK, ColumnName TargetId and OldValue
                    // 000000000000042 give the before value
                    // 'CUSTOMERLINK_U_[TargetId:000000000000042]'.
                    for (int j = 0; j < dtMasterInfo.Rows.Count; j++)
                    {
                        if (dtMasterInfo.Rows[j]["OldValue"].ToString() != dtMasterInfo.Rows[j]["NewValue"].ToString())
                        {
                            strOldValue = dtMasterInfo.Rows[j]["LinkTable"].ToString() + "_U_[" + dtMasterInfo.Rows[j]["ColumnName"].ToString().Trim() + ":" + dtMasterInfo.Rows[j]["OldValue"].ToString() + "]";
                            strNewValue = dtMasterInfo.Rows[j]["LinkTable"].ToString() + "_U_[" + dtMasterInfo.Rows[j]["ColumnName"].ToString().Trim() + ":" + dtMasterInfo.Rows[j]["NewValue"].ToString() + "]";
                            WriteToSelsalixAuditLog("", dtMasterInfo.Rows[j]["MasterId"].ToString(), strOldValue, strNewValue, "Update");
                        }
                    }
                }
                WriteToSelsalixAuditLog("Logging out for Customer Link Update Through CSV");
                // Shows the issues found in row-by-row mode; in bulk mode the procedure's result
                // may replace them below.
                dtIssueList.AcceptChanges();
                grdIssueList.DataSource = dtIssueList;
                grdIssueList.DataBind();

                #region Adding total Data to dsLog
                // When validation left no DataSet in session, a new one is created to hold the
                // import issues.
                if (Outputdata == null)
                {
                    Outputdata = new DataSet(); // Initialize the dataset
                    Console.WriteLine("dsLog was null. Initialized a new DataSet.");
                }
                Outputdata.Tables.Add(dtIssueList);
                #endregion
                // A State of 0 is ConnectionState.Closed. A CommandTimeout of 0 means the
                // procedure runs with no time limit.
                if (SQLcon.State == 0)
                {
                    SQLcon.Open();
                }
                SQLCmd.Connection = SQLcon;
                SQLCmd.CommandTimeout = 0;
                SqlDataAdapter SQLDA = new SqlDataAdapter();
                SQLDA.SelectCommand = SQLCmd;
                // Fill executes the procedure and keeps every result set it returns. A first table
                // that has an ErrorMessage or STATUS column and at least one row is taken as the
                // failed rows and replaces the grid content. An exception here only sets errLbl,
                // so the settings below are still reset.
                if (isCustomerlinkBulkUpdate)
                {
                    try
                    {
                        SQLDA.Fill(SQLResult);
                        if (SQLResult.Tables.Count > 0)
                        {
                            dtCustomerlinkIssueList = SQLResult.Tables[0];
                            IsErrorColumnExists = dtCustomerlinkIssueList.Columns.Contains("ErrorMessage") || dtCustomerlinkIssueList.Columns.Contains("STATUS");

                            if (IsErrorColumnExists && dtCustomerlinkIssueList.Rows.Count > 0)
                            {
                                grdIssueList.DataSource = dtCustomerlinkIssueList;
                                grdIssueList.DataBind();
                                lblMessage.Text = "Validation failed. Below entries have incorrect data.";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        errLbl.Text = ex.Message;
                    }
                }

                // From here on Session["dsLog"] holds only dtLogSheet: the extended rows sent to
                // the procedure in bulk mode, or an empty table otherwise. A later export writes
                // that set.
                DataSet dsRetVal = new DataSet();
                dsRetVal.Tables.Add(dtLogSheet);
                Session["dsLog"] = dsRetVal;
                // isLegacy comes out true here only for a setting of 'true', the one value for
                // which the bulk lock may have been taken above. In that case the lock is written
                // back to '0'.
                if (bool.TryParse(settingDBItemUpdateThroughExcel, out isLegacy))
                {
                    if (isLegacy)
                    {
                        string remarks = (string)Session["LoginId"] + "|Linking in progress From CustomerinkCSV.aspx page";
                        genObj.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0', Remark ='" + remarks + "' where id='BlockImportingProcess'");
                    }
                }
                // Clears the running flag raised before the import.
                genObj.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");

                // Message priority: failed rows from the procedure come first. Otherwise the
                // upload is reported as successful; when the procedure returned more than one
                // table, the last one is kept in dtCustomerlinkIssueList.
                if (IsErrorColumnExists && dtCustomerlinkIssueList.Rows.Count > 0)
                {
                    grdIssueList.DataSource = dtCustomerlinkIssueList;
                    grdIssueList.DataBind();
                    lblMessage.Text = "Validation failed. Below entries have incorrect data.";
                }

                else if (SQLResult.Tables.Count > 1)
                {
                    dtCustomerlinkIssueList = SQLResult.Tables[SQLResult.Tables.Count - 1];
                    lblMessage.Text = "File Upload Successfully.";
                }
                else
                {
                    if (SQLResult.Tables.Count > 0) dtCustomerlinkIssueList = SQLResult.Tables[0]; // the row-by-row import (CustomerLink_BulkUpdate false) runs no procedure, so there is no table
                    lblMessage.Text = "File Upload Successfully.";
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OfflineEntry page, btnImportExcel_click method", ex.Message);
            // In bulk mode the lock is written back to '0' after an exception, so later imports
            // are not turned away as already running.
            if (isCustomerlinkBulkUpdate)
            {
                genObj.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='BlockImportingProcess'");
            }
            errLbl.Text = "Error While Imporing Excel Sheet.";
            WriteToSelsalixAuditLog("Logging out for Customer Link Update Through CSV with exception");
        }
    }
    /// <summary>
    /// Builds before and after strings from a table of changed fields and writes them through
    /// WriteToSelsalixAuditLog. MasterData needs ColumnName, GroupId, OldValue and NewValue
    /// columns. Only rows whose trimmed old and new values differ are included, each written as
    /// 'name:value;', with GroupId used as the name when it is not blank.
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strOldValue = string.Empty;
        string strNewValue = string.Empty;
        try
        {
            strOldValue = "";
            strNewValue = "";
            // A missing Id key yields null, which differs from the empty string. So only an Id
            // that is present but empty leads to the insert branch.
            if (Request.QueryString["Id"] != "")
            {
                // An empty operation type becomes an update that records both old and new values.
                // Any other type records only the old values under a _D_ prefix and is passed
                // through unchanged.
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";

                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValue += MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValue += MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strOldValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(strOldValue))
                    {
                        // Example: rows (ColumnName TargetId, 5 to 7) and (GroupId G1, A to B)
                        // build 'TargetId:5;G1:A;' and 'TargetId:7;G1:B;'. These get the prefix
                        // here and are closed below, e.g. into
                        // 'CustomerDetails_U_[TargetId:5;G1:A]'.
                        strOldValue = "CustomerDetails_U_[" + strOldValue;
                    }
                    if (!string.IsNullOrEmpty(strNewValue))
                    {
                        strNewValue = "CustomerDetails_U_[" + strNewValue;
                    }
                }
                else
                {
                    strNewValue = "";
                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValue += MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strOldValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(strOldValue))
                    {
                        strOldValue = "CustomerDetails_D_[" + strOldValue;
                    }
                }
            }
            else
            {
                // Insert entries record only new values, under the _I_ prefix.
                strOperationType = "Insert";
                strOldValue = "";
                for (int i = 0; i < MasterData.Rows.Count; i++)
                {
                    if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                    {
                        if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                        {
                            strNewValue += MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                        else
                        {
                            strNewValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                    }
                }
                if (!string.IsNullOrEmpty(strNewValue))
                {
                    strNewValue = "CustomerDetails_I_[" + strNewValue;
                }
            }
            // Drops the trailing ';' and closes the bracket. An empty string stays empty, so no
            // bare ']' is ever written.
            if (strOldValue.Length > 0)
            {
                strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                strOldValue += "]";
            }

            if (strNewValue.Length > 0)
            {
                strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                strNewValue += "]";
            }
            WriteToSelsalixAuditLog("", MasterId, strOldValue, strNewValue, strOperationType);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }

    /// <summary>
    /// Write to the Audit Log Table
    /// </summary>
    /// <param name="ChangeDescription"></param>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strQuery = string.Empty;
        try
        {
            // Builds the year-month suffix yyyyMM in SQL, padding a one-digit month with a zero:
            // month 3 gives '03' and month 11 stays '11'. Audit rows go to the table
            // SelsalixAuditLog_ followed by that suffix.
            string YearMonth = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string TableCount = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + YearMonth + "'");
            // When this month's table does not exist yet, prCreateMonthWiseTables is run for
            // SelsalixAuditLog before the insert.
            if (TableCount == "0")
            {
                strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
            }
            // This overload writes a free-text entry: MasterId, OperationType and the before and
            // after values are stored as empty strings, and the control name is the page file
            // name.
            strQuery = "insert into SelsalixAuditLog_" + YearMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,'',getdate(),?,?,'','','',?,?)";
            ExecuteQueryWithParams(strQuery, (string)Session["UserId"], Path.GetFileName(Request.Path), ChangeDescription, (string)Session["IPAddress"], Session.SessionID);
        }
        catch (Exception ex)
        {
            exp.WriteToLog(Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }
    /// <summary>
    /// Write to the Audit Log Table
    /// </summary>
    /// <param name="ChangeDescription"></param>
    /// <param name="MasterId"></param>
    /// <param name="OldValue"></param>
    /// <param name="NewValue"></param>
    /// <param name="OperationType"></param>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string strQuery = string.Empty;
        try
        {
            // Same month-table lookup and creation as in the single-argument overload.
            string YearMonth = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string TableCount = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + YearMonth + "'");
            if (TableCount == "0")
            {
                strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
            }
            // All nine markers are bound in order: user, MasterId, page file name, description,
            // operation type, before value, after value, IP address, session id.
            strQuery = "insert into SelsalixAuditLog_" + YearMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,getdate(),?,?,?,?,?,?,?)";
            ExecuteQueryWithParams(strQuery, (string)Session["UserId"], MasterId, Path.GetFileName(Request.Path), ChangeDescription, OperationType, OldValue, NewValue, (string)Session["IPAddress"], Session.SessionID);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }
    #endregion
    /// <summary>
    /// Writes a header-only CSV template with the seven columns that ValidateCSV reads, in the
    /// positional order it reads them. The file goes to a per-user, timestamped path in the site
    /// root and is opened in a popup window.
    /// </summary>
    protected void btnInsertDownload_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        string fileName = string.Empty;
        string pathString = string.Empty;
        string Rowdetail = string.Empty;
        string strScript = string.Empty;
        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";
        try
        {
            fileName = (string)Session["UserName"] + "_ImportCustomerLinkCSVTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            pathString = Server.MapPath(fileName);

            StreamWriter wrCSV = new StreamWriter(pathString, false);
            // The order of these names matters most: validation and import read columns by
            // position. Name lookups on the resulting DataTable ignore case, so 'Distributorid'
            // matches 'DistributorId'.
            Rowdetail = "Distributorid,Code,Targetid,GroupId,SubGroupId,UniqueId,TableName";
            if (Rowdetail.Length > 0)
            {
                wrCSV.Write(Rowdetail);
                wrCSV.Write(wrCSV.NewLine);
            }
            wrCSV.Close();
            // The popup opens the file by its bare name, relative to the page, which works because
            // it was written under Server.MapPath of that same name.
            strScript = "<script language=JavaScript>window.open('" + fileName + "','ImportCustomerLinkCSVTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
            lblCreateInsertMessage.Text = "Customer Link template downloded succesfully.";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerLinkCSV.aspx.cs :btnInsertDownload_Click()", ex.ToString());
            errCreateInsertLbl.Text = "Error while creating Item Link template";
        }
    }
    /// <summary>
    /// Checks each row of the saved CSV and splits the rows into two tables. Valid rows are kept in
    /// Session["dtValidData"] for the import. Failing rows get an ErrorInfo text, are shown in the
    /// grid, and are kept in Session["dsLog"] for export. A row is valid when its padded TargetId
    /// exists in PCUSTOMER and its UniqueId exists as an Id in the table named by its TableName
    /// column.
    /// </summary>
    public void ValidateCSV(string strFileName)
    {
        lblMessage.Text = "";
        errLbl.Text = "";
        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";

        string strValue = string.Empty;

        DataTable dtValidData = new DataTable();
        string strErrorInfo = string.Empty;
        string Block_ID = string.Empty;
        string GroupRef_ID = string.Empty;
        try
        {
            grdIssueList.DataSource = null;
            grdIssueList.DataBind();
            DataTable dtIssueList = new DataTable();

            // The issue table mirrors the seven template columns and adds ErrorInfo for the
            // reason.
            DataColumn dc1 = new DataColumn("DistributorId", typeof(string));
            dtIssueList.Columns.Add(dc1);
            dc1 = new DataColumn("Code", typeof(string));
            dtIssueList.Columns.Add(dc1);
            dc1 = new DataColumn("TargetId", typeof(string));
            dtIssueList.Columns.Add(dc1);
            dc1 = new DataColumn("GroupId", typeof(string));
            dtIssueList.Columns.Add(dc1);
            dc1 = new DataColumn("SubGroupId", typeof(string));
            dtIssueList.Columns.Add(dc1);
            dc1 = new DataColumn("UniqueId", typeof(string));
            dtIssueList.Columns.Add(dc1);
            dc1 = new DataColumn("TableName", typeof(string));
            dtIssueList.Columns.Add(dc1);
            dc1 = new DataColumn("ErrorInfo", typeof(string));
            dtIssueList.Columns.Add(dc1);
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("MasterId");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");
            if (strFileName == "")
            {
                lblCreateInsertMessage.Text = "Please select File for Upload";
            }
            else
            {
                exp.WriteToLog("CustomerLinkCSV ", "Start CustomerLinkCSV  Validation");
                string path = Server.MapPath("ManualExcelSheet") + "\\" + strFileName;
                DataTable dt = new DataTable();
                // The string separator selects the overload at the end of the class. That overload
                // splits without quote handling and drops any line whose field count differs from
                // the header's, such as a line containing a quoted comma.
                dt = DataSetGet(path, ",");
                // Clone copies the file's column layout without rows, so valid rows keep the
                // header names taken from the file.
                dtValidData = dt.Clone();
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {
                    distributorId = dt.Rows[i][0].ToString().PadLeft(15, '0');
                    code = dt.Rows[i][1].ToString();
                    targetId = dt.Rows[i][2].ToString().PadLeft(15, '0');
                    if (!string.IsNullOrEmpty(dt.Rows[i][3].ToString()))
                    {
                        GroupId = dt.Rows[i][3].ToString();
                    }
                    else
                    {
                        GroupId = string.Empty;
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[i][4].ToString()))
                    {
                        subGroupId = dt.Rows[i][4].ToString();
                    }
                    else
                    {
                        subGroupId = string.Empty;
                    }
                    // Unlike the other fields, UniqueId and TableName are assigned only when their
                    // cell is non-empty, so an empty cell keeps the value from the previous row.
                    if (!string.IsNullOrEmpty(dt.Rows[i][5].ToString()))
                    {
                        Block_ID = dt.Rows[i][5].ToString();
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[i][6].ToString()))
                    {
                        GroupRef_ID = dt.Rows[i][6].ToString();
                    }

                    strErrorInfo = "";
                    Query = "";
                    Query = "select count(CustomerId) from PCUSTOMER where customerId=?";
                    strValue = ReturnScalarWithParams(Query, targetId);

                    // Only a count of exactly '0' adds this error; an empty string from
                    // ReturnScalarWithParams does not.
                    if (strValue == "0")
                    {
                        strErrorInfo += "TargetId not exists in Selsalix Master";
                    }
                    Query = "";
                    // The table name comes from the row, so it is placed in brackets with any ']'
                    // doubled, keeping it a single identifier: 'A]B' becomes [A]]B]. The Id value
                    // itself is a bound parameter.
                    this.Query = "SELECT count(TargetId) FROM dbo.[" + GroupRef_ID.Replace("]", "]]") + "] WHERE Id = ?";
                    string SuccessflagCount = ReturnScalarWithParams(Query, Block_ID);
                    if (SuccessflagCount.ToString() == "0")
                    {
                        strErrorInfo = strErrorInfo + ",UniqueId: " + Block_ID + " Entry not exists in " + GroupRef_ID;
                    }

                    if (strErrorInfo.Trim() == "")
                    {
                        DataRow NewDtValidData;
                        NewDtValidData = dtValidData.NewRow();
                        NewDtValidData["DistributorId"] = dt.Rows[i][0].ToString().PadLeft(15, '0');
                        NewDtValidData["Code"] = dt.Rows[i][1].ToString();
                        NewDtValidData["TargetId"] = dt.Rows[i][2].ToString().PadLeft(15, '0');
                        NewDtValidData["GroupId"] = dt.Rows[i][3].ToString();
                        NewDtValidData["subGroupId"] = dt.Rows[i][4].ToString();
                        NewDtValidData["UniqueId"] = dt.Rows[i][5].ToString();
                        NewDtValidData["TableName"] = dt.Rows[i][6].ToString();
                        dtValidData.Rows.Add(NewDtValidData);
                        dtValidData.AcceptChanges();
                    }
                    else
                    {
                        // When only the second check failed, the message begins with a comma,
                        // which is removed: ',UniqueId: 7 Entry not exists in CUSTOMERLINK'
                        // becomes 'UniqueId: 7 Entry not exists in CUSTOMERLINK'. When both checks
                        // fail, the two texts stay joined by the comma.
                        if (strErrorInfo.StartsWith(","))
                        {
                            strErrorInfo = strErrorInfo.Substring(1, strErrorInfo.Length - 1);
                        }
                        DataRow NewdtIssueList;
                        NewdtIssueList = dtIssueList.NewRow();
                        NewdtIssueList["DistributorId"] = dt.Rows[i][0].ToString().PadLeft(15, '0');
                        NewdtIssueList["Code"] = dt.Rows[i][1].ToString();
                        NewdtIssueList["TargetId"] = dt.Rows[i][2].ToString().PadLeft(15, '0');
                        NewdtIssueList["GroupId"] = dt.Rows[i][3].ToString();
                        NewdtIssueList["subGroupId"] = dt.Rows[i][4].ToString();
                        NewdtIssueList["UniqueId"] = dt.Rows[i][5].ToString();
                        NewdtIssueList["TableName"] = dt.Rows[i][6].ToString();
                        // The final period is added here for every issue row, after any leading
                        // comma has been removed.
                        NewdtIssueList["ErrorInfo"] = strErrorInfo + ".";
                        dtIssueList.Rows.Add(NewdtIssueList);
                    }
                }
                dtIssueList.AcceptChanges();
                grdIssueList.DataSource = dtIssueList;
                grdIssueList.DataBind();

                // Storing the issue table as dsLog makes the Export button write exactly these
                // failing rows.
                DataSet dsRetVal = new DataSet();
                dsRetVal.Tables.Add(dtIssueList);
                Session["dsLog"] = dsRetVal;

                // A null value tells the import handler there is nothing to apply.
                if (dtValidData.Rows.Count > 0)
                {
                    Session["dtValidData"] = dtValidData;
                }
                else
                {
                    Session["dtValidData"] = null;
                }

                // Some failing rows plus some passing rows still allow importing the passing ones.
                // Only failing rows disable the import button. Only passing rows report the file
                // as valid. An empty file changes neither the labels nor the button.
                if (dtIssueList.Rows.Count > 0)
                {
                    if (dtValidData.Rows.Count > 0)
                    {
                        lblMessage.Text = "File having some incorrect data. You can import valid data, and export Invalid data.";
                        lblCreateInsertMessage.Text = "File having some incorrect data. You can import valid data, and export Invalid data.";
                        btnImportExcel.Enabled = true;
                        btnImportExcel.Enabled = true;
                    }
                    else
                    {
                        lblCreateInsertMessage.Text = "";
                        lblMessage.Text = "";
                        errLbl.Text = "File is Not valid,The Details error are listed below.";
                        errCreateInsertLbl.Text = "File is Not valid,The Details error are listed below.";
                        btnImportExcel.Enabled = false;
                        btnImportExcel.Enabled = false;
                    }
                }
                else
                {
                    if (dtValidData.Rows.Count > 0)
                    {
                        lblMessage.Text = "File is valid.";
                        lblCreateInsertMessage.Text = "File is valid.";
                        btnImportExcel.Enabled = true;
                        btnImportExcel.Enabled = true;
                    }
                }
                exp.WriteToLog("ItemLinkCSV ", "End ItemLink CSV Validation");
            }
        }
        catch (Exception ex)
        {
        }
    }
    /// <summary>
    /// Reads the file by plainly splitting on the separator string, with no quote handling. A row
    /// is kept only when its field count equals the header's, so short, long and blank lines are
    /// skipped; e.g. with seven headers, '1,A,5' is dropped.
    /// </summary>
    private DataTable DataSetGet(String filename, String separatorChar)
    {
        StreamReader sr = new StreamReader(filename);
        String[] headers = sr.ReadLine().Split(new string[] { separatorChar }, StringSplitOptions.None);
        DataTable dt = new DataTable();
        foreach (String header in headers)
        {
            dt.Columns.Add(new DataColumn(header));
        }
        while (!sr.EndOfStream)
        {
            String[] rows = sr.ReadLine().Split(new string[] { separatorChar }, StringSplitOptions.None);
            if (rows.Length == dt.Columns.Count)
            {
                DataRow dr = dt.NewRow();
                // ItemArray assigns the fields to the columns in order, which the equal-count test
                // above guarantees to line up.
                dr.ItemArray = rows;
                dt.Rows.Add(dr);
            }
        }
        sr.Close();
        sr.Dispose();
        return dt;
    }
}

/*
 * Bulk-links items from an uploaded CSV. A user downloads a header-only template, then uploads a
 * filled file, which ValidateCSV checks row by row against the database and splits into valid and
 * invalid tables kept in session. Invalid rows are shown in a grid and can be exported as a
 * spreadsheet file. The import reads only the valid table from session, so validation must come
 * first; it sends that table to one of two stored procedures and writes the result to a CSV opened
 * in a popup. Flags in the Settings table keep two imports from running at once.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Net.Mail;
using System.Text.RegularExpressions;

public partial class ItemLinkCSV : System.Web.UI.Page
{
    #region Global Declaration

    /// <summary>
    /// Shared helper for scalar queries, plain SQL execution and spreadsheet conversion; every
    /// database call on this page goes through it or through a SqlCommand built in
    /// btnImportCSV_Click.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Builds the exported spreadsheet text and writes every log entry on this page, including the
    /// errors swallowed by the catch blocks.
    /// </summary>
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// The next three fields are overwritten for each CSV row inside ValidateCSV: the two ids are
    /// padded to 15 characters with leading zeros, and code is copied as read.
    /// </summary>
    string targetId = string.Empty;
    string distributorId = string.Empty;
    string code = string.Empty;
    /// <summary>
    /// Reused for each validation query; it holds the last SQL text built for the current row.
    /// </summary>
    string Query = string.Empty;
    string strLoginId = string.Empty;
    string oldTargetId = string.Empty;
    string strDealerEndConversion = string.Empty;
    /// <summary>
    /// ValidateCSV declares locals with these two names, so the fields are not the ones it reads or
    /// writes.
    /// </summary>
    string strUniqueId = string.Empty;
    string strTableName = string.Empty;

    Addlink link = new Addlink();
    /// <summary>
    /// Gets its four columns added in ValidateCSV; adding them twice to the same table instance
    /// would throw because the column names repeat.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    string DirectoryName = @"SelsalixTemplate//";
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    /// <summary>
    /// Holds the Settings value read at the start of btnImportCSV_Click; only "0" lets the import
    /// go ahead.
    /// </summary>
    string strLinkingInProcess = "";
    string query = string.Empty;
    /// <summary>
    /// Read once when the page object is built: a missing setting gives false, and text other than
    /// true or false (any case) throws during construction.
    /// </summary>
    bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    #endregion

    #region Events

    /// <summary>
    /// Exports the invalid rows that ValidateCSV left in Session["dsLog"] and opens the file in a
    /// popup; it does nothing when no validation has run this session.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        // When isAccessDenied is true, the handler returns before touching any file or session
        // value; the other click handlers open with the same check.
        if (isAccessDenied)
        {
            return;
        }
        string strMessage = "";
        string strFilename = String.Empty;
        string strFileAddress = String.Empty;
        string popupScript = string.Empty;

        try
        {
            if (Session["dsLog"] != null)
            {
                // The timestamp pattern uses an abbreviated month name and a 12-hour clock, and
                // the file is written into the page's own folder so the popup can open it by a
                // relative name.
                strFilename = (string)Session["UserName"] + "_ItemLinkCSVInvalidEntries_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                strFileAddress = Server.MapPath(strFilename);
                // The file is appended to below, so an earlier file with the same name is deleted
                // first; otherwise the new text would be added to the old content.
                if (File.Exists(strFileAddress))
                {
                    File.Delete(strFileAddress);
                }
                StringWriter sw = new StringWriter();
                HtmlTextWriter hw = new HtmlTextWriter(sw);

                // Turns the session DataSet into the export text; the result is written out
                // unchanged and is converted only when IsExcel is set.
                strMessage = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], "Log", "", "", "", (DataSet)Session["dsLog"], true, true);

                StreamWriter strWrt = File.AppendText(strFileAddress);
                strWrt.WriteLine(strMessage);
                strWrt.Close();
                // A missing IsExcel session value makes ToString throw, and control moves to the
                // catch below.
                bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (isExcel)
                {
                    genObj.SaveAsExcel(strFileAddress);
                }

                popupScript = "<script language=JavaScript>window.open('" + strFilename + "','ItemLinkCSVInvalidEntries','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The popup script is registered under the key "clientScript", so only the first
                // script registered with that key in a request is sent.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemLinkCSV  :Export to Excel Click", ex.Message);
            errImportCSV.Text = "Error while downloading invalid data.";

        }
    }

    /// <summary>
    /// Adds a row to the current month's audit table with only the page name and description;
    /// MasterId, OperationType and the before and after values are left empty.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strQuery = string.Empty;
        try
        {
            // Builds the month table suffix as a four-digit year followed by a two-digit month, so
            // month 3 becomes "03" and month 11 stays "11".
            string monthYear = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string checkStatus = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + monthYear + "'");
            // A count of "0" means this month's table does not exist yet, so the procedure is
            // asked to create it before the insert runs.
            if (checkStatus == "0")
            {
                strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }

            // Text values pass through SqlText so embedded single quotes are doubled. The user id,
            // IP address and session id are put into the query as they are.
            strQuery = "insert into SelsalixAuditLog_" + monthYear + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription" +
                    ",OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + (string)Session["UserId"] + "','',getdate(),'" +
                    SqlText(Path.GetFileName(Request.Path)) + "','" + SqlText(ChangeDescription) + "','','','','" + (string)Session["IPAddress"] + "','" + Session.SessionID + "')";

            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        }
        catch (Exception ex)
        {
            // Audit failures are only logged, so a failed audit write never stops the caller.
            exp.WriteToLog(Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Same flow as the overload above, but it also records the master id, the operation type and
    /// the before and after values, each passed through SqlText.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string strQuery = string.Empty;
        try
        {
            string monthYear = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string checkStatus = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + monthYear + "'");
            if (checkStatus == "0")
            {
                strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }

            strQuery = "insert into SelsalixAuditLog_" + monthYear + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription" +
                    ",OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + (string)Session["UserId"] + "','" + SqlText(MasterId) + "',getdate(),'" +
                    SqlText(Path.GetFileName(Request.Path)) + "','" + SqlText(ChangeDescription) + "','" + SqlText(OperationType) + "','" + SqlText(OldValue) + "','" + SqlText(NewValue) + "','" + (string)Session["IPAddress"] + "','" + Session.SessionID + "')";

            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemLinkCSV ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }

    #endregion

    #region User Defined Function

    /// <summary>
    /// Makes text safe to place between single quotes in SQL: null becomes an empty string, and
    /// "O'Neil" becomes "O''Neil".
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    /// <summary>
    /// Compares only the extension, ignoring case: "items.CSV" passes, while "items.csv.txt" and a
    /// name with no extension fail.
    /// </summary>
    private static bool IsCsvFileName(string fileName)
    {
        return string.Equals(Path.GetExtension(Path.GetFileName(fileName)), ".csv", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Writes a CSV that holds only the header row and opens it in a popup. The column order
    /// matches the positions ValidateCSV reads, 0 to 7.
    /// </summary>
    protected void btnInsertDownload_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        string strFileName = string.Empty;
        string strFileAddress = string.Empty;
        string TempData = string.Empty;

        string popupScript = string.Empty;

        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";

        try
        {
            strFileName = (string)Session["UserName"] + "_ImportItemLinkCSVTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            strFileAddress = Server.MapPath(strFileName);

            // Passing false to StreamWriter overwrites any existing file with the same name
            // instead of appending to it.
            StreamWriter sw = new StreamWriter(strFileAddress, false);
            TempData = "DistributorId,Code,TargetId,QuantityInCase,UnitFromVolume,DealerEndConversion,UniqueId,TableName";

            if (TempData.Length > 0)
            {
                sw.Write(TempData);
                sw.Write(sw.NewLine);
            }
            sw.Close();

            popupScript = "<script language=JavaScript>window.open('" + strFileName + "','ImportItemLinkCSVTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
            }

            lblCreateInsertMessage.Text = "Item Link template downloded succesfully.";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemLinkCSV.aspx.cs :btnInsertDownload_Click()", ex.ToString());
            errCreateInsertLbl.Text = "Error while creating Item Link template";
        }
    }

    /// <summary>
    /// Imports the rows that passed validation. First it checks that no linking is running, then
    /// marks linking as running, calls the stored procedure, writes the procedure's result to a CSV
    /// and clears the flag again.
    /// </summary>
    protected void btnImportCSV_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        string strFileName = String.Empty;
        string IsBlockImportingProcess = String.Empty;
        // Only the SqlDataAdapter below uses this connection; Fill opens and closes it by itself,
        // and the finally block closes it if it is still open.
        SqlConnection conn = new SqlConnection();
        conn.ConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        SqlCommand cmd = new SqlCommand();

        DataSet dsTemp = new DataSet();
        DataTable dtTemp = new DataTable();


        // Any value other than "0" (including an empty result) means another linking run is
        // active, and the user is told to try later.
        strLinkingInProcess = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where Id='LinkingInProcess'");
        if (strLinkingInProcess == "0")
        {
            lblImportCSVMessage.Text = "";
            errImportCSV.Text = "";

            string strMessage = string.Empty;
            try
            {
                // Despite its variable name, strFileName holds the ItemLink_BulkUpdate setting.
                // When it parses as true, the bulk-update procedure is used and the
                // BlockImportingProcess flag is taken.
                strFileName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where Id='ItemLink_BulkUpdate'");
                exp.WriteToLog("ItemLinkCSV.aspx.cs:btnImportCSV_Click event ", "Info - Setting value of ItemLink_BulkUpdate = " + strFileName);

                IsBlockImportingProcess = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where Id='BlockImportingProcess'");
                exp.WriteToLog("ItemLinkCSV.aspx.cs:btnImportCSV_Click event ", "Info - Setting value of BlockImportingProcess = " + IsBlockImportingProcess);

                // The block flag is taken only when it was "0". The finally block clears it under
                // the same condition, so a request that did not take the flag never releases it.
                if (!string.IsNullOrEmpty(strFileName) && bool.TryParse(strFileName, out isItemlinkBulkUpdate) && isItemlinkBulkUpdate &&
                    IsBlockImportingProcess == "0")
                {
                    string loginID = (string)Session["LoginId"] + "|Linking in progress From ItemlinkCSV.aspx page";
                    genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='1', Remark ='" + SqlText(loginID) + "' where id='BlockImportingProcess'");
                }

                // A block value of "1" stops here. LinkingInProcess has not been set yet at this
                // point, so nothing needs to be reset.
                if (IsBlockImportingProcess == "1")
                {
                    errImportCSV.Text = "Importing Running, please try after some time ";
                    errImportCSV.Font.Size = 10;
                    return;
                }

                // From here on, the flag is set back to '0' at the end of the try and again in the
                // catch, so a failed import does not leave linking marked as running.
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='1' where id='LinkingInProcess'");

                if (Session["dtValidData"] == null)
                {
                    lblImportCSVMessage.Text = "No valid data to import.";
                }
                else
                {
                    exp.WriteToLog("ItemLinkCSV ", "Start ItemLink CSV Importing");
                    DataTable dtNew = new DataTable();

                    if (Session["dtValidData"] != null)
                    {
                        dtNew = (DataTable)Session["dtValidData"];

                        // Works on a copy so the validated table stored in session keeps its
                        // original eight columns. The five added columns follow them in order.
                        DataTable dtWithNull = dtNew.Copy();
                        dtWithNull.Columns.Add("FromDate", typeof(string));
                        dtWithNull.Columns.Add("ToDate", typeof(string));
                        dtWithNull.Columns.Add("OpeningQty", typeof(decimal)).DefaultValue = 0;
                        dtWithNull.Columns.Add("Remark", typeof(string));
                        dtWithNull.Columns.Add("IsDelete", typeof(bool)).DefaultValue = false;

                        DataRow NewRow = dtWithNull.NewRow();
                        NewRow["FromDate"] = null;
                        NewRow["ToDate"] = null;
                        NewRow["OpeningQty"] = 0;
                        NewRow["Remark"] = null;
                        NewRow["IsDelete"] = false;

                        dtNew = dtWithNull;
                    }
                    // Structured parameters are matched to the table type by column position, so
                    // the column order of dtNew must match what the procedure expects.
                    cmd.CommandType = CommandType.StoredProcedure;
                    if (!string.IsNullOrEmpty(strFileName) && bool.TryParse(strFileName, out isItemlinkBulkUpdate) && isItemlinkBulkUpdate)
                    {
                        // The bulk path identifies the user by LoginId and the address of the
                        // current request. The other path uses UserId, the IP address stored in
                        // session, and the session id.
                        string IPAddress = HttpContext.Current.Request.UserHostAddress;

                        cmd.CommandText = "[dbo].[PrIMP_BulkUpdate_ItemLink]";
                        cmd.Connection = conn;

                        SqlParameter parameter = new SqlParameter();
                        parameter.ParameterName = "@Data";
                        parameter.SqlDbType = SqlDbType.Structured;
                        parameter.Value = dtNew;

                        cmd.Parameters.Add(parameter);
                        cmd.Parameters.Add(new SqlParameter("@UserId", SqlDbType.VarChar, 15)).Value = (string)Session["LoginId"];
                        cmd.Parameters.Add(new SqlParameter("@UpdatedThrough", SqlDbType.VarChar, 30)).Value = "CSV";
                        cmd.Parameters.Add(new SqlParameter("@SystemIP", SqlDbType.VarChar, 50)).Value = IPAddress;
                    }
                    else
                    {
                        cmd.CommandText = "[dbo].[prImportItemLinkCSV]";
                        cmd.Connection = conn;

                        SqlParameter parameter = new SqlParameter();
                        parameter.ParameterName = "@Data";
                        parameter.SqlDbType = SqlDbType.Structured;
                        parameter.Value = dtNew;
                        cmd.Parameters.Add(parameter);

                        cmd.Parameters.AddWithValue("@UserId", (string)Session["UserId"]);
                        cmd.Parameters.AddWithValue("@IpAddress", (string)Session["IPAddress"]);
                        cmd.Parameters.AddWithValue("@SessionId", Session.SessionID);
                    }

                    // A timeout of 0 lets the procedure run with no time limit.
                    cmd.CommandTimeout = 0;
                    SqlDataAdapter da = new SqlDataAdapter();
                    da.SelectCommand = cmd;

                    da.Fill(dsTemp);
                    // When the procedure returns several result sets, only the last one is written
                    // out. With no result set, dtTemp stays an empty table and the CSV is written
                    // empty.
                    if (dsTemp.Tables.Count > 0)
                    {
                        if (dsTemp.Tables.Count > 1)
                        {
                            dtTemp = dsTemp.Tables[dsTemp.Tables.Count - 1];
                        }
                        else
                        {
                            dtTemp = dsTemp.Tables[0];
                        }
                    }

                    // status is the relative file name that the popup opens; WriteToCsv maps it to
                    // a server path itself.
                    string status = (string)Session["UserName"] + "_ImportItemLinkCSVResult_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                    string strFileNameMap = Server.MapPath(status);

                    WriteToCsv(status, dtTemp);
                    string popupScript = "<script language=JavaScript>window.open('" + status + "','ItemLinkCSVTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
                    }

                    lblImportCSVMessage.Text = "Check downloaded file for status.";
                    exp.WriteToLog("ItemLinkCSV ", "End ItemLink CSV Importing");
                }
                // Clears the running flag after both outcomes: valid data was imported, or there
                // was nothing to import.
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");
            }
            catch (Exception ex)
            {
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");
                exp.WriteToLog("ItemLinkCSV page, btnImportCSV_Click method", ex.Message);
                // The error goes to errLbl, while the messages from the try block go to
                // lblImportCSVMessage and errImportCSV.
                errLbl.Text = "Error While Imporing CSV.";
            }
            finally
            {
                if (!string.IsNullOrEmpty(strFileName) && bool.TryParse(strFileName, out isItemlinkBulkUpdate) && isItemlinkBulkUpdate &&
                    IsBlockImportingProcess == "0")
                {
                    genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='BlockImportingProcess'");
                }

                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

            }
        }
        else
        {
            errImportCSV.Text = "Linking in progress, please try after some time.";
            errImportCSV.Font.Size = 10;
        }
    }

    /// <summary>
    /// Reads the uploaded CSV from ManualExcelSheet and checks each row. Rows that pass go to
    /// Session["dtValidData"]; rows that fail go to the grid and to Session["dsLog"] with their
    /// reasons. The buttons are enabled or disabled based on how many rows of each kind there are.
    /// </summary>
    public void ValidateCSV(string strFileName)
    {
        lblMessage.Text = "";
        errLbl.Text = "";
        lblImportCSVMessage.Text = "";
        errImportCSV.Text = "";

        string resut = string.Empty;
        DataTable Valid = new DataTable();
        string tempMessage = string.Empty;
        string strUniqueId = string.Empty;
        string strTableName = string.Empty;

        try
        {
            // Clears any grid from an earlier validation before the new result is bound.
            grdIssueList.DataSource = null;
            grdIssueList.DataBind();
            // Has the same eight columns as the template plus ErrorInfo, which holds all the
            // reasons a row failed.
            DataTable tempInvalidData = new DataTable();

            DataColumn DataCol = new DataColumn("DistributorId", typeof(System.String));
            tempInvalidData.Columns.Add(DataCol);
            DataCol = new DataColumn("Code", typeof(System.String));
            tempInvalidData.Columns.Add(DataCol);
            DataCol = new DataColumn("TargetId", typeof(System.String));
            tempInvalidData.Columns.Add(DataCol);
            DataCol = new DataColumn("QuantityInCase", typeof(System.String));
            tempInvalidData.Columns.Add(DataCol);
            DataCol = new DataColumn("UnitFromVolume", typeof(System.String));
            tempInvalidData.Columns.Add(DataCol);
            DataCol = new DataColumn("DealerEndConversion", typeof(System.String));
            tempInvalidData.Columns.Add(DataCol);
            DataCol = new DataColumn("UniqueId", typeof(System.String));
            tempInvalidData.Columns.Add(DataCol);
            DataCol = new DataColumn("TableName", typeof(System.String));
            tempInvalidData.Columns.Add(DataCol);
            DataCol = new DataColumn("ErrorInfo", typeof(System.String));
            tempInvalidData.Columns.Add(DataCol);

            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("MasterId");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");
            if (strFileName == "")
            {
                lblImportCSVMessage.Text = "Please select File for Upload";
            }
            else
            {
                exp.WriteToLog("ItemLinkCSV ", "Start ItemLink CSV Validation");
                string filePath = Server.MapPath("ManualExcelSheet") + "\\" + strFileName;

                // Columns of the returned table are read by position: 0 DistributorId, 1 Code, 2
                // TargetId, 3 QuantityInCase, 4 UnitFromVolume, 5 DealerEndConversion, 6 UniqueId,
                // 7 TableName.
                DataTable dt = DataSetGet(filePath, ",");

                //check Valid data
                Valid = dt.Clone();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // PadLeft turns "123" into "000000000000123". A value that already has 15 or
                    // more characters is left as it is.
                    distributorId = dt.Rows[i][0].ToString().PadLeft(15, '0');
                    code = dt.Rows[i][1].ToString();
                    targetId = dt.Rows[i][2].ToString().PadLeft(15, '0');
                    // Empty cells count as false. Any text other than true or false (any case)
                    // makes Boolean.Parse throw, which ends the whole validation in the catch with
                    // no valid data kept.
                    if (!string.IsNullOrEmpty(dt.Rows[i][3].ToString()))
                    {
                        QuantityInCase = Boolean.Parse(dt.Rows[i][3].ToString());
                    }
                    else
                    {
                        QuantityInCase = false;
                    }

                    if (!string.IsNullOrEmpty(dt.Rows[i][4].ToString()))
                    {
                        UnitFromVolume = Boolean.Parse(dt.Rows[i][4].ToString());
                    }
                    else
                    {
                        UnitFromVolume = false;
                    }

                    // An empty cell becomes 0, which fails the check below that the value must be
                    // greater than 0. Text that is not a number throws and aborts validation, as
                    // with the flags.
                    if (!string.IsNullOrEmpty(dt.Rows[i][5].ToString()))
                    {
                        dblDealerEndConversion = Double.Parse(dt.Rows[i][5].ToString());
                    }
                    else
                    {
                        dblDealerEndConversion = 0;
                    }
                    strUniqueId = string.Empty;
                    strTableName = string.Empty;
                    if (!string.IsNullOrEmpty(dt.Rows[i][6].ToString()))
                    {
                        strUniqueId = dt.Rows[i][6].ToString();
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[i][7].ToString()))
                    {
                        strTableName = dt.Rows[i][7].ToString();
                    }
                    // Each failed check adds its reason. Every reason after the first starts with
                    // a comma, and a leading comma is removed later.
                    tempMessage = "";
                    Query = "";
                    Query = "select count(ItemId) from VW_PItem where ItemId='" + SqlText(targetId) + "'";

                    resut = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                    // A count of "0" means the padded TargetId is not in VW_PItem.
                    if (resut == "0")
                    {
                        tempMessage = tempMessage + "TargetId not exists in Selsalix Master";
                    }
                    if (QuantityInCase == true && UnitFromVolume == true)
                    {
                        tempMessage = tempMessage + ",Both QuantityInCase and UnitFromVolume should not be TRUE";
                    }
                    if (dblDealerEndConversion <= 0)
                    {
                        tempMessage = tempMessage + ",DealerEndConversion must be greater then 0";
                    }
                    else
                    {
                        // Allows 1 to 6 digits before the point and at most 4 after it: 12.5
                        // passes, 1234567 and 1.23456 fail. The check is made on the double's text
                        // form, not on the raw cell.
                        Regex reGex = new Regex(@"^(([0-9]\d{0,5}))(\.\d{0,4})?$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
                        if (!reGex.IsMatch(dblDealerEndConversion.ToString()))
                        {
                            tempMessage = tempMessage + ",Please enter valid DealerEndConversion number";
                        }
                    }

                    Query = "";
                    // The table name comes from the file. Closing brackets are doubled so it stays
                    // inside its [ ] quoting, and the id is passed through SqlText.
                    Query = "SELECT count(TargetId) FROM dbo.[" + strTableName.Replace("]", "]]") + "] WHERE Id = '" + SqlText(strUniqueId) + "'";

                    string strCount = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                    // A row also fails when its TableName cell is empty.
                    if (strCount.ToString() == "0" || strTableName == "")
                    {
                        tempMessage = tempMessage + ",UniqueId: " + strUniqueId + " Entry not exists in " + strTableName + "";
                    }

                    // Only rows with no reason at all are valid. Their ids are stored padded, and
                    // the other cells are kept as the original text.
                    if (tempMessage.Trim() == "")
                    {
                        DataRow valid = Valid.NewRow();
                        valid["DistributorId"] = dt.Rows[i][0].ToString().PadLeft(15, '0');
                        valid["Code"] = dt.Rows[i][1].ToString();
                        valid["TargetId"] = dt.Rows[i][2].ToString().PadLeft(15, '0');
                        valid["QuantityInCase"] = dt.Rows[i][3].ToString();
                        valid["UnitFromVolume"] = dt.Rows[i][4].ToString();
                        valid["DealerEndConversion"] = dt.Rows[i][5].ToString();
                        valid["UniqueId"] = dt.Rows[i][6].ToString();
                        valid["TableName"] = dt.Rows[i][7].ToString();
                        Valid.Rows.Add(valid);
                        Valid.AcceptChanges();
                    }
                    else
                    {
                        // Example: a row whose TargetId exists but whose flags are both true and
                        // whose conversion is 0 collects ",Both...,DealerEndConversion must...";
                        // the first comma is removed here and a period is added below.
                        if (tempMessage.StartsWith(","))
                        {
                            tempMessage = tempMessage.Substring(1, tempMessage.Length - 1);
                        }
                        DataRow invalid = tempInvalidData.NewRow();
                        invalid["DistributorId"] = dt.Rows[i][0].ToString().PadLeft(15, '0');
                        invalid["Code"] = dt.Rows[i][1].ToString();
                        invalid["TargetId"] = dt.Rows[i][2].ToString().PadLeft(15, '0');
                        invalid["QuantityInCase"] = dt.Rows[i][3].ToString();
                        invalid["UnitFromVolume"] = dt.Rows[i][4].ToString();
                        invalid["DealerEndConversion"] = dt.Rows[i][5].ToString();
                        invalid["UniqueId"] = dt.Rows[i][6].ToString();
                        invalid["TableName"] = dt.Rows[i][7].ToString();
                        invalid["ErrorInfo"] = tempMessage + ".";
                        tempInvalidData.Rows.Add(invalid);

                    }
                }
                tempInvalidData.AcceptChanges();
                grdIssueList.DataSource = tempInvalidData;
                grdIssueList.DataBind();

                DataSet dsNew = new DataSet();
                dsNew.Tables.Add(tempInvalidData);
                // btnExportExcel_Click reads this DataSet. It is stored even when it has no rows.
                Session["dsLog"] = dsNew;

                if (Valid.Rows.Count > 0)
                {
                    Session["dtValidData"] = Valid;
                }
                else
                {
                    // Setting it to null when no row passed makes btnImportCSV_Click report that
                    // there is no valid data, instead of importing rows from an earlier file.
                    Session["dtValidData"] = null;
                }

                // With some invalid rows, importing stays possible only if at least one row is
                // valid, and the export button is shown. A file with no data rows at all sets no
                // message and leaves the buttons as they were.
                if (tempInvalidData.Rows.Count > 0)
                {
                    if (Valid.Rows.Count > 0)
                    {
                        lblMessage.Text = "File having some incorrect data. You can import valid data, and export Invalid data.";
                        lblImportCSVMessage.Text = "File having some incorrect data. You can import valid data, and export Invalid data.";
                        btnImportCSV.Enabled = true;
                        btnImportExcel.Enabled = true;
                    }
                    else
                    {
                        lblImportCSVMessage.Text = "";
                        lblMessage.Text = "";
                        errLbl.Text = "File is Not valid,The Details error are listed below.";
                        errImportCSV.Text = "File is Not valid,The Details error are listed below.";
                        btnImportCSV.Enabled = false;
                        btnImportExcel.Enabled = false;
                    }
                    btnInvalidExport.Visible = true;
                }
                else
                {
                    if (Valid.Rows.Count > 0)
                    {
                        lblMessage.Text = "File is valid.";
                        lblImportCSVMessage.Text = "File is valid.";
                        btnInvalidExport.Visible = false;
                        btnImportCSV.Enabled = true;
                        btnImportExcel.Enabled = true;
                    }
                }
                exp.WriteToLog("ItemLinkCSV ", "End ItemLink CSV Validation");

            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemLinkCSV page, btnValidate_Click method", ex.Message);
            // Clearing the valid data here means that after a failed validation no rows can be
            // imported until the file is validated again.
            Session["dtValidData"] = null;
            errImportCSV.Text = "Error While Validate CSV file.";
            exp.WriteToLog("ItemLinkCSV ", "Exception in ItemLink CSV Validation");
        }
        finally
        {
            // Closes conn if it was left open.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }


    /// <summary>
    /// Saves the file from fuBrowseFile into ManualExcelSheet under its bare name and validates it.
    /// A name without a .csv extension and an empty selection each get their own message in
    /// lblImportCSVMessage.
    /// </summary>
    protected void btnValidate_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        string strFileName = fuBrowseFile.PostedFile.FileName;
        if (!string.IsNullOrEmpty(strFileName) && !IsCsvFileName(strFileName))
        {
            lblImportCSVMessage.Text = "Please select a CSV file for Upload";
        }
        else if (!string.IsNullOrEmpty(strFileName))
        {

            // Path.GetFileName drops any folder part the browser sent, so the file always lands
            // directly in ManualExcelSheet, and ValidateCSV is given the same bare name.
            string strFileAddress = Server.MapPath("ManualExcelSheet") + "\\" + Path.GetFileName(strFileName);

            fuBrowseFile.PostedFile.SaveAs(strFileAddress); //saved file in application server directory

            ValidateCSV(Path.GetFileName(fuBrowseFile.PostedFile.FileName));
        }
        else
        {
            lblImportCSVMessage.Text = "Please select File for Upload";
        }
    }

    /// <summary>
    /// Writes a table as comma-separated text to a file in the page's folder, overwriting any
    /// earlier file with that name. Errors are logged and not raised again.
    /// </summary>
    private void WriteToCsv(string FileName, DataTable dtData)
    {
        string strFileName = Server.MapPath(FileName);
        string TempData = string.Empty;
        string GetColumnNames = string.Empty;
        try
        {
            StreamWriter sw = new StreamWriter(strFileName, false);
            // The header row is built only while the first data row is written. An empty table
            // therefore produces an empty file with no header.
            for (int i = 0; i < dtData.Rows.Count; i++)
            {
                GetColumnNames = string.Empty;
                TempData = string.Empty;
                for (int j = 0; j < dtData.Columns.Count; j++)
                {
                    if (i == 0)
                    {
                        // Each name and each value gets a trailing comma, and the last comma is
                        // cut off below: columns A and B with values 1 and 2 give "A,B" and then
                        // "1,2".
                        GetColumnNames = GetColumnNames + dtData.Columns[j].ColumnName + ",";
                    }
                    // access a paricular value by row and column number
                    TempData = TempData + dtData.Rows[i][j].ToString() + ",";
                }

                if (GetColumnNames.Length > 0)
                {
                    GetColumnNames = GetColumnNames.Substring(0, GetColumnNames.Length - 1);
                    sw.Write(GetColumnNames);
                    sw.Write(sw.NewLine);
                }
                if (TempData.Length > 0)
                {
                    TempData = TempData.Substring(0, TempData.Length - 1);
                    sw.Write(TempData);
                    sw.Write(sw.NewLine);
                }
            }
            sw.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemLinkCSV.aspx.cs :WriteToCsv() - For File:" + FileName, ex.ToString());
        }
    }


    /// <summary>
    /// Does the same as btnValidate_Click but for the FileUpload1 control, and puts its messages in
    /// lblMessage; both handlers share ValidateCSV and the ManualExcelSheet folder.
    /// </summary>
    protected void btnValidateExcel_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        string strFileName = FileUpload1.PostedFile.FileName;
        if (!string.IsNullOrEmpty(strFileName) && !IsCsvFileName(strFileName))
        {
            lblMessage.Text = "Please select a CSV file for Upload";
        }
        else if (!string.IsNullOrEmpty(strFileName))
        {

            string strFileAddress = Server.MapPath("ManualExcelSheet") + "\\" + Path.GetFileName(strFileName);

            // The saved copy keeps the uploaded name, so a later upload with the same name is
            // saved over it.
            FileUpload1.PostedFile.SaveAs(strFileAddress); //saved file in application server directory

            ValidateCSV(Path.GetFileName(FileUpload1.PostedFile.FileName));
        }
        else
        {
            lblMessage.Text = "Please select File for Upload";
        }
    }
    #endregion

}

/*
 * Backs a page that lets users download a CSV template for item links, upload a filled file, check
 * each row against the database, and then import only the rows that passed. ValidateCSV is reached
 * from either upload button and splits rows into two tables. The valid table goes to
 * Session["dtValidData"]. The invalid table, with an error text per row, goes to the grid and to
 * Session["dsLog"]. The import button sends the valid table to a stored procedure as a
 * table-valued parameter and writes the procedure's result set to a CSV, guarded by a
 * LinkingInProcess row in Settings. The export button turns the invalid rows into an Excel file,
 * and two audit helpers write into a month-named audit table.
 */
using System;
using System.Data;
using System.Web.UI;
using System.IO;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Configuration;
using System.Data.Odbc;

public partial class ItemLinkCSV : System.Web.UI.Page
{
    /// <summary>
    /// Helper for scalar queries, plain SQL commands and Excel conversion, shared by the handlers
    /// below.
    /// </summary>
    private GenClass genObj = new GenClass();
    /// <summary>
    /// Builds the Excel text for invalid rows and writes the page's log entries.
    /// </summary>
    private Export exp = new Export();
    private AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Per-row values filled by ValidateCSV. The IDs are held already padded to 15 characters and
    /// are overwritten on each row rather than reset.
    /// </summary>
    private string targetId = string.Empty;
    private string distributorId = string.Empty;
    private string code = string.Empty;
    private string Query = string.Empty;
    private string strLoginId = string.Empty;
    private string oldTargetId = string.Empty;
    private string strDealerEndConversion = string.Empty;
    /// <summary>
    /// This and strTableName are reset to empty at the start of every row in ValidateCSV, so a
    /// blank cell does not inherit the previous row's value.
    /// </summary>
    private string strUniqueId = string.Empty;
    private string strTableName = string.Empty;
    private Addlink link = new Addlink();
    private DataTable dtMasterInfo = new DataTable();
    string DirectoryName = "SelsalixTemplate//";
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    /// <summary>
    /// Holds the Settings value read at the start of an import; "0" means no import is running.
    /// </summary>
    string strLinkingInProcess = "";
    
   
    /// <summary>
    /// Writes the invalid rows from the last validation to an .xls file named after the user and a
    /// timestamp, then opens it in a new browser window. Nothing happens when no validation has
    /// stored Session["dsLog"].
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string resultMessage = "";
        string strFileName = string.Empty;
        string strFilePath = string.Empty;
        string strWinClose = string.Empty;

        try
        {
            if (Session["dsLog"] != null)
            {
                // The MMM and hh patterns give an abbreviated month name and a 12-hour clock, so
                // two exports by the same user in the same second produce the same name.
                strFileName = Convert.ToString(Session["UserName"]) + "_ItemLinkCSVInvalidEntries_" + (System.DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                strFilePath = Server.MapPath(strFileName);
                // AppendText below would add to an existing file, so this delete is what keeps the
                // file holding only this export.
                if (File.Exists(strFilePath))
                {
                    File.Delete(strFilePath);
                }

                StringWriter stringWrite = new StringWriter();
                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                resultMessage = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], "Log", "", "", "", (DataSet)Session["dsLog"], true, true);

                StreamWriter stWriter = File.AppendText(strFilePath);
                stWriter.WriteLine(resultMessage);
                stWriter.Close();
                // Throws when Session["IsExcel"] is missing, which lands in the catch below after
                // the text file has already been written.
                bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (IsExcel)
                    genObj.SaveAsExcel(strFilePath);

                // The file name is used as a relative URL, and it resolves because Server.MapPath
                // above placed the file in the page's own folder.
                strWinClose = "<script language=JavaScript>window.open('" + strFileName + "','ItemLinkCSVInvalidEntries','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // Only one startup script with this key can be registered per response, so a
                // second registration would be ignored.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strWinClose);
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
    /// Records a change description in the current month's audit table, creating that table through
    /// prCreateMonthWiseTables when it does not exist yet. Any failure is logged and swallowed, so
    /// auditing never stops the caller.
    /// </summary>
    void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string CmdString = string.Empty;
        string sqlFormattedDate = string.Empty;
        string result = string.Empty;
        try
        {
            // Builds a YYYYMM suffix from the database clock. Month 3 gives LEFT('0'+'3',2) =
            // '03', while month 11 already has length 2 and is cast as is, so the suffix has six
            // characters.
            sqlFormattedDate = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            result = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + sqlFormattedDate + "'");
            // ReturnScaler's text is compared with "0", so the table is created only when the
            // count is exactly zero.
            if (result == "0")
            {
                CmdString = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], CmdString);
            }
            // Text values pass through SqlText to double single quotes. MasterId, operation type
            // and before/after values are stored empty in this overload.
            CmdString = "insert into SelsalixAuditLog_" + sqlFormattedDate + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + Session["UserId"] + "','',getdate(),'" + SqlText(Path.GetFileName(Request.Path)) + "','" + SqlText(ChangeDescription) + "','','','','" + Session["IPAddress"] + "','" + Session.SessionID + "')";
            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], CmdString);
        }
        catch (Exception ex)
        {
            exp.WriteToLog(Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Same flow as the overload above, but it also stores the master ID, the operation type and
    /// the before and after values of the change.
    /// </summary>
    void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string CmdString = string.Empty;
        string sqlFormattedDate = string.Empty;
        string result = string.Empty;
        try
        {
            sqlFormattedDate = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            result = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + sqlFormattedDate + "'");
            if (result == "0")
            {
                CmdString = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], CmdString);
            }
            // Every caller-supplied string passes through SqlText, so a null argument is stored as
            // an empty string.
            CmdString = "insert into SelsalixAuditLog_" + sqlFormattedDate + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + Session["UserId"] + "','" + SqlText(MasterId) + "',getdate(),'" + SqlText(Path.GetFileName(Request.Path)) + "','" + SqlText(ChangeDescription) + "','" + SqlText(OperationType) + "','" + SqlText(OldValue) + "','" + SqlText(NewValue) + "','" + Session["IPAddress"] + "','" + Session.SessionID + "')";
            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], CmdString);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemLinkCSV ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }

    /// <summary>
    /// Writes a header-only CSV whose column order matches the positions ValidateCSV reads (0
    /// DistributorId through 7 TableName), then opens it in a new window.
    /// </summary>
    protected void btnInsertDownload_Click(object sender, EventArgs e)
    {
        string strFileName = "";
        string strFilePath = "";
        string strWinClose = "";
        string strRowData = "";
        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";
        try
        {
            strFileName = Convert.ToString(Session["UserName"]) + "_ImportItemLinkCSVTemplate_" + (System.DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            strFilePath = Server.MapPath(strFileName);
            // false overwrites a file of the same name instead of appending to it.
            StreamWriter stWriter = new StreamWriter(strFilePath, false);

            // Changing this order means changing the column positions in ValidateCSV and the
            // layout of dtNewTTs, which is sent to the import procedure as the @Data table.
            strRowData = "DistributorId,Code,TargetId,QuantityInCase,UnitFromVolume,DealerEndConversion,UniqueId,TableName";

            if (strRowData.Length > 0)
            {
                stWriter.Write(strRowData);
                stWriter.Write(stWriter.NewLine);
            }
            stWriter.Close();

            strWinClose = "<script language=JavaScript>window.open('" + strFileName + "','ImportItemLinkCSVTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strWinClose);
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
    /// Imports the rows kept by the last validation. The Settings row LinkingInProcess acts as a
    /// flag: the import runs only when it reads "0", sets it to "1" while working, and puts it back
    /// to "0" both on success and in the catch, so a failed import does not leave the page locked.
    /// </summary>
    protected void btnImportCSV_Click(object sender, EventArgs e)
    {
        SqlConnection con = new SqlConnection();
        con.ConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        SqlCommand cmd = new SqlCommand();
        DataSet ds = new DataSet();
        DataTable dtResult = new DataTable();
        // Any value other than "0", including an empty result, sends the user to the "Linking in
        // progress" branch.
        strLinkingInProcess = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where Id='LinkingInProcess'");

        if (strLinkingInProcess == "0")
        {
            lblImportCSVMessage.Text = "";
            errImportCSV.Text = "";

            string ImportData = string.Empty;
            try
            {
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='1' where id='LinkingInProcess'");
                // Null when the last validation found no valid rows or threw. The flag is still
                // reset below in that case.
                if (Session["dtValidData"] == null)
                {
                    lblImportCSVMessage.Text = "No valid data to import.";
                }
                else
                {
                    exp.WriteToLog("ItemLinkCSV ", "Start ItemLink CSV Importing");

                    DataTable dtValidData = new DataTable();
                    if (Session["dtValidData"] != null)
                    {
                        dtValidData = (DataTable)Session["dtValidData"];
                    }
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "[dbo].[prImportItemLinkCSV]";
                    cmd.Connection = con;

                    // The DataTable built by ValidateCSV is passed whole as a table-valued
                    // parameter, so its columns must fit the procedure's table type in order and
                    // kind.
                    SqlParameter tvparam = new SqlParameter();
                    tvparam.ParameterName = "@Data";
                    tvparam.SqlDbType = SqlDbType.Structured;
                    tvparam.Value = dtValidData;
                    cmd.Parameters.Add(tvparam);
                    cmd.Parameters.AddWithValue("@UserId", (string)Session["UserId"]);
                    cmd.Parameters.AddWithValue("@IpAddress", (string)Session["IPAddress"]);
                    cmd.Parameters.AddWithValue("@SessionId", Session.SessionID);
                    // Zero removes the command timeout, so a large file can run for as long as the
                    // procedure needs.
                    cmd.CommandTimeout = 0;

                    SqlDataAdapter da = new SqlDataAdapter();
                    da.SelectCommand = cmd;
                    // Fill opens and closes the connection itself; the finally block only closes
                    // it if it is still open.
                    da.Fill(ds);

                    // When the procedure returns several result sets, the last one is taken as the
                    // status table. With none, dtResult stays an empty table and the status CSV is
                    // written empty.
                    if (ds.Tables.Count > 0)
                    {
                        if (ds.Tables.Count > 1)
                        {
                            dtResult = ds.Tables[ds.Tables.Count - 1];
                        }
                        else
                        {
                            dtResult = ds.Tables[0];
                        }
                    }

                    {
                        string strFileName = Convert.ToString(Session["UserName"]) + "_ImportItemLinkCSVResult_" + (System.DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                        string strFilePath = Server.MapPath(strFileName);
                        // The status file lands beside the page, so the relative URL in the script
                        // below opens it.
                        WriteToCsv(strFileName, dtResult);
                        {
                            string strWinClose = "<script language=JavaScript>window.open('" + strFileName + "','ItemLinkCSVTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                            {
                                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strWinClose);
                            }
                            lblImportCSVMessage.Text = "Check downloaded file for status.";
                            exp.WriteToLog("ItemLinkCSV ", "End ItemLink CSV Importing");
                        }
                    }
                }
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");
            }
            catch (Exception ex)
            {
                // Resetting here as well means an exception after the flag was set to "1" does not
                // block later imports.
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");
                exp.WriteToLog("ItemLinkCSV page, btnImportCSV_Click method", ex.Message);
                errLbl.Text = "Error While Imporing CSV.";
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
        else
        {
            // The flag is left untouched here, since another import currently holds it.
            errImportCSV.Text = "Linking in progress, please try after some time.";
            errImportCSV.Font.Size = 10;
            return;
        }
    }

    /// <summary>
    /// Reads the saved CSV from the ManualExcelSheet folder through DataSetGet with a comma
    /// separator and checks every row. Rows are read by position 0 to 7, in the template's order.
    /// Valid rows go to dtNewTTs and then Session["dtValidData"]. Invalid rows get an ErrorInfo
    /// text and go to grdIssueList and Session["dsLog"] for export.
    /// </summary>
    public void ValidateCSV(string strFileName)
    {
        lblMessage.Text = "";
        errLbl.Text = "";

        lblImportCSVMessage.Text = "";
        errImportCSV.Text = "";

        DataTable dtNewTTs = new DataTable();

        string cnnString = string.Empty;
        string result = string.Empty;

        try
        {
            // Clears the grid first, so a failed validation does not leave the previous file's
            // errors on screen.
            grdIssueList.DataSource = null;
            grdIssueList.DataBind();

            DataTable dtInvalidTTs = new DataTable();
            DataColumn dcColumn = new DataColumn("DistributorId", typeof(System.String));
            dtInvalidTTs.Columns.Add(dcColumn);

            dcColumn = new DataColumn("Code", typeof(System.String));
            dtInvalidTTs.Columns.Add(dcColumn);

            dcColumn = new DataColumn("TargetId", typeof(System.String));
            dtInvalidTTs.Columns.Add(dcColumn);

            dcColumn = new DataColumn("QuantityInCase", typeof(System.String));
            dtInvalidTTs.Columns.Add(dcColumn);

            dcColumn = new DataColumn("UnitFromVolume", typeof(System.String));
            dtInvalidTTs.Columns.Add(dcColumn);

            dcColumn = new DataColumn("DealerEndConversion", typeof(System.String));
            dtInvalidTTs.Columns.Add(dcColumn);

            dcColumn = new DataColumn("UniqueId", typeof(System.String));
            dtInvalidTTs.Columns.Add(dcColumn);

            dcColumn = new DataColumn("TableName", typeof(System.String));
            dtInvalidTTs.Columns.Add(dcColumn);

            // Only the invalid table has ErrorInfo; dtNewTTs is cloned from the read file and so
            // has the file's own columns.
            dcColumn = new DataColumn("ErrorInfo", typeof(System.String));
            dtInvalidTTs.Columns.Add(dcColumn);

            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("MasterId");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");

            // Both button handlers in this class check for an empty name before calling, so they
            // never reach this branch.
            if (strFileName == "")
            {
                lblImportCSVMessage.Text = "Please select File for Upload";
                return;
            }
            else
            {
                exp.WriteToLog("ItemLinkCSV ", "Start ItemLink CSV Validation");
                
                string strFileNameCSV = strFileName;
                string strFileExcelPath = Server.MapPath("ManualExcelSheet") + "\\" + strFileNameCSV;
                DataTable dtExcelReadTTs = DataSetGet(strFileExcelPath, ",");
                // Clone copies the columns but no rows, giving the valid table the same schema as
                // the read file.
                dtNewTTs = dtExcelReadTTs.Clone();

                for (int i = 0; i < dtExcelReadTTs.Rows.Count; i++)
                {
                    // IDs are left-padded with zeros to 15 characters: "123" becomes
                    // "000000000000123", and longer values are kept as they are. The same padding
                    // is applied when the row is copied out below.
                    distributorId = dtExcelReadTTs.Rows[i][0].ToString().PadLeft(15,'0');
                    code = dtExcelReadTTs.Rows[i][1].ToString();
                    targetId = dtExcelReadTTs.Rows[i][2].ToString().PadLeft(15, '0');
                    if (!string.IsNullOrEmpty(dtExcelReadTTs.Rows[i][3].ToString()))
                    {
                        // bool.Parse accepts only true or false in any letter case. Other text
                        // throws, which lands in the catch and discards the whole validation.
                        QuantityInCase = bool.Parse(dtExcelReadTTs.Rows[i][3].ToString());
                    }
                    else
                    {
                        QuantityInCase = false;
                    }

                    if (!string.IsNullOrEmpty(dtExcelReadTTs.Rows[i][4].ToString()))
                    {
                        UnitFromVolume = bool.Parse(dtExcelReadTTs.Rows[i][4].ToString());
                    }
                    else
                    {
                        UnitFromVolume = false;
                    }
                    if (!string.IsNullOrEmpty(dtExcelReadTTs.Rows[i][5].ToString()))
                    {
                        // A non-numeric value throws in the same way. An empty cell becomes 0 and
                        // is then reported as not greater than 0.
                        dblDealerEndConversion = double.Parse(dtExcelReadTTs.Rows[i][5].ToString());
                    }
                    else
                    {
                        dblDealerEndConversion = 0;
                    }
                    strUniqueId = string.Empty;
                    strTableName = string.Empty;
                    if(!string.IsNullOrEmpty(dtExcelReadTTs.Rows[i][6].ToString()))
                    {
                        strUniqueId = dtExcelReadTTs.Rows[i][6].ToString();
                    }
                    if(!string.IsNullOrEmpty(dtExcelReadTTs.Rows[i][7].ToString()))
                    {
                        strTableName = dtExcelReadTTs.Rows[i][7].ToString();
                    }
                    // Error texts are appended with a leading comma; the first comma is stripped
                    // before the text is stored.
                    result = "";
                    {
                        // Conditions
                        Query = "";
                        // The padded TargetId must exist as an ItemId in VW_PItem, otherwise this
                        // is the first error text.
                        Query = "select count(ItemId) from VW_PItem where ItemId='" + SqlText(targetId) + "'";
                        cnnString = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                        if (cnnString == "0")
                        {
                            result = result + "TargetId not exists in Selsalix Master";
                        }

                        // At most one of the two flags may be true; empty cells count as false.
                        if (QuantityInCase == true && UnitFromVolume == true)
                        {
                            result = result + ",Both QuantityInCase and UnitFromVolume should not be TRUE";
                        }
                        if (dblDealerEndConversion <= 0)
                        {
                            result = result + ",DealerEndConversion must be greater then 0";
                        }
                        else
                        {
                            // Allows up to six digits before the point and up to four after it:
                            // 12.5 passes, 1234567 fails on seven integer digits, and 1.23456
                            // fails on five decimals. The check runs on the parsed double's
                            // ToString, so a cell such as 2.50000 is tested as 2.5 and passes.
                            Regex regex = new Regex(@"^(([0-9]\d{0,5}))(\.\d{0,4})?$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
                            if (!regex.IsMatch(dblDealerEndConversion.ToString()))
                            {
                                result = result + ",Please enter valid DealerEndConversion number";
                            }
                        }

                        // UniqueId in the TableName
                        Query = "";

                        // The table name from the file is wrapped in brackets with any ] doubled.
                        // The query then counts rows of that table whose Id equals the UniqueId.
                        Query = "SELECT count(TargetId) FROM dbo.[" + (strTableName ?? string.Empty).Replace("]", "]]") + "] WHERE Id = '" + SqlText(strUniqueId) + "'";
                        string ExistTargetId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                        // An empty TableName is reported as an error whatever count the query
                        // returned.
                        if (ExistTargetId.ToString() == "0" || strTableName == "")
                        {
                            result += ",UniqueId: " + strUniqueId + " Entry not exists in "+ strTableName;
                        }
                    }

                    {
                        // Conditions
                        if (result.Trim() == "")
                        {
                            // The valid row stores the raw text of the flag and conversion cells
                            // rather than the parsed values, with IDs padded as above.
                            DataRow dr = dtNewTTs.NewRow();
                            dr["DistributorId"]=dtExcelReadTTs.Rows[i][0].ToString().PadLeft(15, '0');
                            dr["Code"]=dtExcelReadTTs.Rows[i][1].ToString();
                            dr["TargetId"]=dtExcelReadTTs.Rows[i][2].ToString().PadLeft(15, '0');
                            dr["QuantityInCase"]=dtExcelReadTTs.Rows[i][3].ToString();
                            dr["UnitFromVolume"]=dtExcelReadTTs.Rows[i][4].ToString();
                            dr["DealerEndConversion"]=dtExcelReadTTs.Rows[i][5].ToString();
                            dr["UniqueId"] = dtExcelReadTTs.Rows[i][6].ToString();
                            dr["TableName"] = dtExcelReadTTs.Rows[i][7].ToString();
                            dtNewTTs.Rows.Add(dr);
                            dtNewTTs.AcceptChanges();
                        }
                        else
                        {
                            // Example: a row with an existing TargetId and table entry, both flags
                            // true and a conversion of 0 collects ",Both ...,DealerEndConversion
                            // must be greater then 0". It is stored as "Both
                            // ...,DealerEndConversion must be greater then 0." after the leading
                            // comma is stripped and the period is added.
                            if (result.StartsWith(","))
                            { result = result.Substring(1, result.Length - 1); }
                            DataRow dr = dtInvalidTTs.NewRow();
                            dr["DistributorId"]=dtExcelReadTTs.Rows[i][0].ToString().PadLeft(15, '0');
                            dr["Code"]=dtExcelReadTTs.Rows[i][1].ToString();
                            dr["TargetId"]=dtExcelReadTTs.Rows[i][2].ToString().PadLeft(15, '0');
                            dr["QuantityInCase"]=dtExcelReadTTs.Rows[i][3].ToString();
                            dr["UnitFromVolume"]=dtExcelReadTTs.Rows[i][4].ToString();
                            dr["DealerEndConversion"]=dtExcelReadTTs.Rows[i][5].ToString();
                            dr["UniqueId"] = dtExcelReadTTs.Rows[i][6].ToString();
                            dr["TableName"] = dtExcelReadTTs.Rows[i][7].ToString();
                            dr["ErrorInfo"] = result + ".";
                            dtInvalidTTs.Rows.Add(dr);
                        }
                    }

                }
                dtInvalidTTs.AcceptChanges();
                grdIssueList.DataSource = dtInvalidTTs;
                grdIssueList.DataBind();
                DataSet dsLog = new DataSet();
                dsLog.Tables.Add(dtInvalidTTs);
                // Stored even when the invalid table is empty, so the export button finds a data
                // set after any finished validation.
                Session["dsLog"] = dsLog;
                if (dtNewTTs.Rows.Count > 0)
                {
                    // Null marks "nothing to import", which btnImportCSV_Click checks before
                    // calling the procedure.
                    Session["dtValidData"] = dtNewTTs;
                }
                else
                {
                    Session["dtValidData"] = null;
                }

                // Three outcomes. Mixed rows enable import and show the export button. Only
                // invalid rows disable import. Only valid rows hide the export button. A file with
                // no data rows matches none of these and leaves the buttons as they were.
                if (dtInvalidTTs.Rows.Count > 0)
                {
                    if (dtNewTTs.Rows.Count > 0)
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
                else if (dtNewTTs.Rows.Count > 0)
                {
                    lblMessage.Text = "File is valid.";
                    lblImportCSVMessage.Text = "File is valid.";
                    btnInvalidExport.Visible = false;
                    btnImportCSV.Enabled = true;
                    btnImportExcel.Enabled = true;
                }
                exp.WriteToLog("ItemLinkCSV ", "End ItemLink CSV Validation");
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemLinkCSV page, btnValidate_Click method", ex.Message);
            // Clears valid data kept from an earlier validation, so after a failed check the
            // import button has nothing to send.
            Session["dtValidData"] = null;
            errImportCSV.Text = "Error While Validate CSV file.";
            exp.WriteToLog("ItemLinkCSV ", "Exception in ItemLink CSV Validation");
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Saves the upload under its own base name with a .csv extension in ManualExcelSheet, for
    /// example items.txt becomes items.csv. It replaces any earlier file of that name and then
    /// validates it.
    /// </summary>
    protected void btnValidate_Click(object sender, EventArgs e)
    {
        string strFileName = fuBrowseFile.PostedFile.FileName;
        if (!string.IsNullOrEmpty(strFileName))
        {
            // GetFileName keeps only the name part of the posted name, dropping any client path
            // before the folder path is built.
            string strStoredName = Path.ChangeExtension(Path.GetFileName(strFileName), ".csv");
            string strPathAppend = Server.MapPath("ManualExcelSheet") + "\\" + strStoredName;
            fuBrowseFile.PostedFile.SaveAs(strPathAppend);
            ValidateCSV(strStoredName);
        }
        else
        {
            lblImportCSVMessage.Text = "Please select File for Upload";
        }
    }

    /// <summary>
    /// Writes a DataTable as comma-separated text beside the page. The header line is written just
    /// before the first data row, so a table with no rows gives an empty file. Cell values are
    /// joined with commas as their ToString text, without quoting. Errors are logged and swallowed,
    /// so the caller still opens the file URL.
    /// </summary>
    private void WriteToCsv(string FileName, DataTable dtData)
    {
        string filePath = Server.MapPath(FileName);
        string strRowData = string.Empty;
        string strRowHeading = string.Empty;
        try
        {
            StreamWriter stWriter = new StreamWriter(filePath, false);
            for (int j = 0; j < dtData.Rows.Count; j++)
            {
                strRowData = string.Empty;
                strRowHeading = string.Empty;
                for (int k = 0; k < dtData.Columns.Count; k++)
                {
                    // The header is only built on the first row, so later rows leave strRowHeading
                    // empty and skip the header write below.
                    if (j == 0)
                    { strRowHeading = strRowHeading + dtData.Columns[k].ColumnName + ","; }
                    strRowData = strRowData + dtData.Rows[j][k].ToString() + ",";
                }
                if (strRowHeading.Length > 0)
                {

                    // Drops the trailing comma added after the last column; the same is done for
                    // the data row below.
                    strRowHeading = strRowHeading.Substring(0, strRowHeading.Length - 1);
                    stWriter.Write(strRowHeading);
                    stWriter.Write(stWriter.NewLine);
                }
                if (strRowData.Length > 0)
                {
                    strRowData = strRowData.Substring(0, strRowData.Length - 1);
                    stWriter.Write(strRowData);
                    stWriter.Write(stWriter.NewLine);
                }

            }
            stWriter.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemLinkCSV.aspx.cs :WriteToCsv() - For File:" + FileName, ex.ToString());
        }
    }

    /// <summary>
    /// Same flow as btnValidate_Click for the second upload control; only the label used for an
    /// empty selection differs.
    /// </summary>
    protected void btnValidateExcel_Click(object sender, EventArgs e)
    {
        string strFileName = FileUpload1.PostedFile.FileName;
        if (!string.IsNullOrEmpty(strFileName))
        {
            string strStoredName = Path.ChangeExtension(Path.GetFileName(strFileName), ".csv");
            string strPathAppend = Server.MapPath("ManualExcelSheet") + "\\" + strStoredName;
            FileUpload1.PostedFile.SaveAs(strPathAppend);
            ValidateCSV(strStoredName);
        }
        else
        {
            lblMessage.Text = "Please select File for Upload";
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal: it's becomes
    /// it''s. Null becomes an empty string.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }
}

/*
 * Loads item link settings from an uploaded CSV in two steps. Validate saves the upload under a
 * GUID name, checks each row against VW_PItem, ITEMLINK and the two flag columns, keeps valid rows
 * in Session["dtValidData"] and keeps invalid ones, with reasons, in Session["dsLog"] and a grid.
 * Import then needs those valid rows and a LinkingInProcess setting of "0", holds that setting at
 * "1" while prImportItemLinkCSV receives the rows as a table-valued parameter, and writes the
 * procedure's last result table to a CSV opened in a new window. Other handlers give a header-only
 * template and export invalid rows; two helpers append to a monthly audit table.
 */
using System;
using System.IO;
using System.Drawing;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Web.Services;
using System.Web.Configuration;
using System.Data.SqlClient;


//Declaring Global variables

public partial class ItemLinkCSV : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Per-row values set inside the validation loop. A page instance lives for one request, so
    /// these carry nothing between postbacks.
    /// </summary>
    string targetId = string.Empty;
    string distributorId = string.Empty;
    string code = string.Empty;
    string Query = string.Empty;
    string strLoginId = string.Empty;
    /// <summary>
    /// Holds the ITEMLINK match count as text, not an id.
    /// </summary>
    string oldTargetId = string.Empty;
    string strDealerEndConversion = string.Empty;
    string strUniqueId = string.Empty;
    string strTableName = string.Empty;

    Addlink link = new Addlink();
    DataTable dtMasterInfo = new DataTable();
    string DirectoryName = "SelsalixTemplate//";
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    /// <summary>
    /// Holds the LinkingInProcess setting read at the start of an import; only "0" lets the import
    /// start.
    /// </summary>
    string strLinkingInProcess = "";


    /// <summary>
    /// Doubles each single quote for use inside a '...' SQL literal, e.g. A'1 becomes A''1; null
    /// passes through unchanged.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    /// <summary>
    /// Exports the invalid rows that btnValidate_Click stored in Session["dsLog"]; before any
    /// validation the session entry is null and nothing happens.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {

        string All_Data = ""; string script = string.Empty; string FileName = string.Empty; string FilePath = string.Empty;

        try
        {
            if (((DataSet)Session["dsLog"]) != null)
            {
                // Name is user name, fixed text and a timestamp with 12-hour hh. The file is saved
                // in the page's own folder, so the bare name in window.open below reaches it. An
                // existing file of that name is deleted first, so AppendText starts from an empty
                // file.
                FileName = (string)Session["UserName"] + "_ItemLinkCSVInvalidEntries_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls"; FilePath = Server.MapPath(FileName);
                if (File.Exists(FilePath) == true)
                {
                    File.Delete(FilePath);
                }
                StringWriter stringWrite = new StringWriter();

                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                All_Data = (exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], "Log", "", "", "", ((DataSet)Session["dsLog"]), true, true));
                StreamWriter streamWriter = File.AppendText(FilePath);
                streamWriter.WriteLine(All_Data);
                streamWriter.Close();
                // IsExcel must be in session: if it is absent, ToString on null throws and the
                // user sees the download error. When it is true, the written file is passed to
                // SaveAsExcel.
                bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (isExcel)
                {
                    //After creation of file as required ,we are saving into XLS
                    genObj.SaveAsExcel(FilePath);
                }


                script = "<script language=JavaScript>window.open('" + FileName + "','ItemLinkCSVInvalidEntries','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                // The fixed key clientScript allows only one popup script per response.
                if ((!ClientScript.IsStartupScriptRegistered("clientScript")))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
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
    /// Writes an audit row with user, page file name, description, IP address and session id;
    /// MasterId, OperationType, BeforeValue and AfterValue go in as empty strings.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strQry = string.Empty;
        try
        {
            string YYYYMM = "";
            // Server-side year plus two-digit month. Month 3 has length 1, so LEFT('03',2) gives
            // 03; month 11 is used as it is.
            YYYYMM = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            string resultValue = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + YYYYMM + "'");

            // A count of "0" means this month's SelsalixAuditLog_ table does not exist yet, so
            // prCreateMonthWiseTables creates it before the insert.
            if (resultValue == "0")
            {
                strQry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
            }

            // Page name and description are quote-escaped; user id, IP address and session id are
            // taken from the session.
            strQry = "insert into SelsalixAuditLog_" + YYYYMM + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + ((string)Session["UserId"]) + "','" + "" + "',getdate(),'" + EscapeSqlLiteral(System.IO.Path.GetFileName(Request.Path)) + "','" + EscapeSqlLiteral(ChangeDescription) + "','" + "" + "','" + "" + "','" + "" + "','" + ((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";

            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
        }

        catch (Exception ex)
        {
            // Errors are logged and swallowed, so a failed audit write never stops the calling
            // action.
            exp.WriteToLog(System.IO.Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }//End WriteToSelsalixAuditLog

    /// <summary>
    /// Same monthly-table flow as the overload above, but also fills MasterId, OperationType and
    /// the before and after values, each quote-escaped.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, String NewValue, String OperationType)
    {
        string strQry = string.Empty;
        try
        {
            string YYYYMM = "";
            YYYYMM = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            string resultValue = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + YYYYMM + "'");

            if (resultValue == "0")
            {
                strQry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
            }

            strQry = "insert into SelsalixAuditLog_" + YYYYMM + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + ((string)Session["UserId"]) + "','" + EscapeSqlLiteral(MasterId) + "',getdate(),'" + EscapeSqlLiteral(System.IO.Path.GetFileName(Request.Path)) + "','" + EscapeSqlLiteral(ChangeDescription) + "','" + EscapeSqlLiteral(OperationType) + "','" + EscapeSqlLiteral(OldValue) + "','" + EscapeSqlLiteral(NewValue) + "','" + ((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";

            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
        }

        catch (Exception ex)
        {
            exp.WriteToLog("ItemLinkCSV ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }//WriteToSelsalixAuditLog

    /// <summary>
    /// Gives the user a CSV containing only the header line. btnValidate_Click reads the first six
    /// of these columns by position 0 to 5.
    /// </summary>
    protected void btnInsertDownload_Click(object sender, EventArgs e)
    {
        string strFileName = string.Empty;
        string strPath = string.Empty;
        string strData = string.Empty;
        string script = string.Empty;
        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";
        try
        {
            strFileName = (string)Session["UserName"] + "_ImportItemLinkCSVTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv"; strPath = Server.MapPath(strFileName);
            // Passing false overwrites any existing file with the same name.
            StreamWriter objStreamWriter = new StreamWriter(strPath, false);
            //Following lines to add headers in csv file.
            strData = "DistributorId,Code,TargetId,QuantityInCase,UnitFromVolume,DealerEndConversion,UniqueId,TableName";
            if (strData.Length > 0)
            {
                objStreamWriter.Write(strData);
                objStreamWriter.Write(objStreamWriter.NewLine);
            }
            objStreamWriter.Close();
            script = "<script language=JavaScript>window.open('" + strFileName + "','ImportItemLinkCSVTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if ((!ClientScript.IsStartupScriptRegistered("clientScript")))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
            }
            lblCreateInsertMessage.Text = "Item Link template downloded succesfully.";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemLinkCSV.aspx.cs :btnInsertDownload_Click()", ex.ToString());
            errCreateInsertLbl.Text = "Error while creating Item Link template";
        }
    }//End btnInsertDownload_Click


    protected void btnImportCSV_Click(object sender, EventArgs e)
    {
        SqlConnection cnn = new SqlConnection();
        // The import goes through SqlClient with SqlConnectionString, while the flag and the other
        // queries use ConnectionString through GenClass.
        cnn.ConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        SqlCommand cmd = new SqlCommand();
        DataSet Ds = new DataSet();
        DataTable dtTemp = new DataTable();
        strLinkingInProcess = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where Id='LinkingInProcess'");
        // LinkingInProcess acts as a global lock: any value other than "0" blocks the import and
        // shows the busy message below.
        if (strLinkingInProcess == "0")
        {
            lblImportCSVMessage.Text = "";
            errImportCSV.Text = "";

            try
            {
                // The flag is marked busy before any work; both the normal end and the catch set
                // it back to "0".
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='1' where id='LinkingInProcess'");

                // Import needs rows left by a successful validation. Without them only a message
                // is shown, and the flag is still reset after this block.
                if (Session["dtValidData"] == null)
                {
                    lblImportCSVMessage.Text = "No valid data to import.";
                }
                else
                {
                    exp.WriteToLog("ItemLinkCSV ", "Start ItemLink CSV Importing");

                    DataTable dtTemps = new DataTable();

                    if ((DataTable)Session["dtValidData"] != null)
                    {
                        dtTemps = ((DataTable)Session["dtValidData"]);
                    }

                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.CommandText = "[dbo].[prImportItemLinkCSV]";
                    cmd.Connection = cnn;

                    // Sends all valid rows as one structured parameter. The DataTable's column
                    // order comes from the clone made in btnValidate_Click and must match the
                    // procedure's table type.
                    SqlParameter parameter = new SqlParameter();
                    parameter.ParameterName = "@Data";
                    parameter.SqlDbType = SqlDbType.Structured;
                    parameter.Value = dtTemps;
                    cmd.Parameters.Add(parameter);

                    cmd.Parameters.AddWithValue("@UserId", ((string)Session["UserId"]));
                    cmd.Parameters.AddWithValue("@IpAddress", ((string)Session["IPAddress"]));
                    cmd.Parameters.AddWithValue("@SessionId", Session.SessionID);



                    // A timeout of 0 means no command timeout, so a large file may run as long as
                    // the procedure takes.
                    cmd.CommandTimeout = 0;


                    SqlDataAdapter dap = new SqlDataAdapter();
                    dap.SelectCommand = cmd;
                    // Fill opens and closes the connection itself when it starts closed, so the
                    // close in the finally block is only a guard.
                    dap.Fill(Ds);

                    // When several result sets come back only the last is kept, e.g. with three
                    // tables Tables[2] is written. With none, dtTemp stays an empty table and
                    // WriteToCsv writes an empty file.
                    if (Ds.Tables.Count > 0)
                    {
                        if (Ds.Tables.Count > 1)
                        {
                            dtTemp = Ds.Tables[Ds.Tables.Count - 1];
                        }
                        else
                        {
                            dtTemp = Ds.Tables[0];
                        }

                    }

                    #region GenerateData


                    string FileName = (string)Session["UserName"] + "_ImportCustomerMasterInsertTemplate_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                    string FilePath = Server.MapPath(FileName);

                    WriteToCsv(FileName, dtTemp);

                    #region Open CSV file

                    string script = "<script language=JavaScript>window.open('" + FileName + "','ItemLinkCSVTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    if ((!ClientScript.IsStartupScriptRegistered("clientScript")))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
                    }

                    #endregion Open CSV file
                    #endregion GenerateData

                    // The per-row outcome is in the downloaded file, not on the page.
                    lblImportCSVMessage.Text = "Check downloaded file for status.";
                    exp.WriteToLog("ItemLinkCSV ", "End ItemLink CSV Importing");
                }
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");
            }
            catch (Exception ex)
            {
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");
                exp.WriteToLog("ItemLinkCSV page, btnImportCSV_Click method", ex.Message);
                errLbl.Text = "Error While Imporing CSV.";
            }
            finally
            {

                if (cnn.State == System.Data.ConnectionState.Open)
                {
                    cnn.Close();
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
    /// Splits the uploaded CSV into valid rows for import and invalid rows with reasons; each row
    /// costs two scalar queries against the database.
    /// </summary>
    protected void btnValidate_Click(object sender, EventArgs e)
    {
        lblImportCSVMessage.Text = "";
        errImportCSV.Text = "";
        string OldVal = string.Empty;
        DataTable dtCopy = new DataTable();
        string strErrInfo = string.Empty;
        try
        {
            #region Generate
            #region Columns
            #region Grid
            // dt collects the invalid rows: the six input columns plus ErrorInfo, all stored as
            // text.
            grdIssueList.DataSource = null; grdIssueList.DataBind();
            DataTable dt = new DataTable();
            DataColumn dc = new DataColumn("DistributorId", typeof(string));
            dt.Columns.Add(dc); dc = new DataColumn("Code", typeof(string)); dt.Columns.Add(dc);
            dc = new DataColumn("TargetId", typeof(string)); dt.Columns.Add(dc);
            dc = new DataColumn("QuantityInCase", typeof(string)); dt.Columns.Add(dc);
            dc = new DataColumn("UnitFromVolume", typeof(string)); dt.Columns.Add(dc);
            dc = new DataColumn("DealerEndConversion", typeof(string)); dt.Columns.Add(dc);
            dc = new DataColumn("ErrorInfo", typeof(string)); dt.Columns.Add(dc);
            //End Grid

            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("MasterId");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");

            #endregion
            #endregion
            // An empty posted file name means no file was chosen. The method returns before
            // anything is stored, so session data from an earlier validation stays.
            if (fuBrowseFile.PostedFile.FileName == "")
            {
                lblImportCSVMessage.Text = "Please select File for Upload";
                return;
            }
            else
            {
                exp.WriteToLog("ItemLinkCSV ", "Start ItemLink CSV Validation");

                // A GUID name in format N, 32 hex digits, keeps uploads in ManualExcelSheet from
                // overwriting each other.
                string getFileName = Guid.NewGuid().ToString("N") + ".csv";
                string path = Server.MapPath("ManualExcelSheet") + "\\" + getFileName;
                fuBrowseFile.PostedFile.SaveAs(path);




                DataTable dtAreaTree = DataSetGet(path, ",");


                // create a duplicate of dtAreaTree tables structure (will contain all columns and propeties of original including primary keys)

                dtCopy = dtAreaTree.Clone();


                // Columns are read by position, 0 to 5, in template order, so a reordered file is
                // checked against the wrong fields.
                for (int i = 0; i <= dtAreaTree.Rows.Count - 1; i++)
                {
                    // Ids are left-padded with zeros to 15 characters, e.g. 123 becomes
                    // 000000000000123; longer values are left as they are. Code is not padded.
                    distributorId = dtAreaTree.Rows[i][0].ToString().PadLeft(15, '0');
                    code = dtAreaTree.Rows[i][1].ToString();
                    targetId = dtAreaTree.Rows[i][2].ToString().PadLeft(15, '0');
                    if (!string.IsNullOrEmpty(dtAreaTree.Rows[i][3].ToString()))
                    {
                        // Convert.ToBoolean accepts only true or false, in any case. Text such as
                        // 1 or yes throws and ends the whole validation in the catch; a blank cell
                        // counts as false.
                        QuantityInCase = Convert.ToBoolean(dtAreaTree.Rows[i][3].ToString());
                    }
                    else
                    {
                        QuantityInCase = false;
                    }
                    if (!string.IsNullOrEmpty(dtAreaTree.Rows[i][4].ToString()))
                    {
                        UnitFromVolume = Convert.ToBoolean(dtAreaTree.Rows[i][4].ToString());
                    }
                    else
                    {
                        UnitFromVolume = false;
                    }
                    if (!string.IsNullOrEmpty(dtAreaTree.Rows[i][5].ToString()))
                    {
                        // Non-numeric text here throws the same way. The valid row still stores
                        // the original text, not the parsed number.
                        dblDealerEndConversion = Convert.ToDouble(dtAreaTree.Rows[i][5].ToString());
                    }
                    strErrInfo = "";

                    #region Validation
                    Query = "";
                    // Each check appends to strErrInfo, every check after the first with a leading
                    // comma.
                    Query = "select count(ItemId) from VW_PItem where ItemId='" + EscapeSqlLiteral(targetId) + "'";
                    OldVal = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                    if (OldVal == "0")
                    {
                        strErrInfo += "TargetId not exists in Selsalix Master";
                    }
                    Query = "";
                    // A row needs an existing ITEMLINK entry for its padded distributor id and
                    // code, or it is rejected.
                    Query = "SELECT count(TargetId) FROM dbo.ITEMLINK WHERE DistributorId = '" + EscapeSqlLiteral(distributorId.ToString()) + "' AND Code = '" + EscapeSqlLiteral(code.ToString()) + "'";
                    oldTargetId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                    if (oldTargetId.ToString() == "0")
                    {
                        strErrInfo += ",Distributorid and code Entry not exists in Link Table";
                    }
                    if (QuantityInCase == true && UnitFromVolume == true)
                    {
                        strErrInfo += ",Both QuantityInCase and UnitFromVolume should not be TRUE";
                    }


                    #endregion Validation

                    // Valid rows keep the padded ids and the raw flag and conversion text as
                    // typed.
                    if (strErrInfo.Trim() == "")
                    {
                        DataRow dr = dtCopy.NewRow();
                        dr["DistributorId"] = dtAreaTree.Rows[i][0].ToString().PadLeft(15, '0');
                        dr["Code"] = dtAreaTree.Rows[i][1].ToString();
                        dr["TargetId"] = dtAreaTree.Rows[i][2].ToString().PadLeft(15, '0');
                        dr["QuantityInCase"] = dtAreaTree.Rows[i][3].ToString();
                        dr["UnitFromVolume"] = dtAreaTree.Rows[i][4].ToString();
                        dr["DealerEndConversion"] = dtAreaTree.Rows[i][5].ToString();

                        dtCopy.Rows.Add(dr); dtCopy.AcceptChanges();
                    }

                    else
                    {
                        // If only the link check fails, the text starts with a comma, which is cut
                        // here. If the first two checks fail, it reads "TargetId not exists in
                        // Selsalix Master,Distributorid and code Entry not exists in Link Table",
                        // and a period is added below.
                        if (strErrInfo.StartsWith(","))
                        {
                            strErrInfo = strErrInfo.Substring(1, strErrInfo.Length - 1);
                        }

                        DataRow newRow = dt.NewRow();
                        newRow["DistributorId"] = dtAreaTree.Rows[i][0].ToString().PadLeft(15, '0');
                        newRow["Code"] = dtAreaTree.Rows[i][1].ToString();
                        newRow["TargetId"] = dtAreaTree.Rows[i][2].ToString().PadLeft(15, '0');
                        newRow["QuantityInCase"] = dtAreaTree.Rows[i][3].ToString();
                        newRow["UnitFromVolume"] = dtAreaTree.Rows[i][4].ToString();
                        newRow["DealerEndConversion"] = dtAreaTree.Rows[i][5].ToString();
                        newRow["ErrorInfo"] = strErrInfo + ".";
                        dt.Rows.Add(newRow);
                    }
                }

                dt.AcceptChanges();
                grdIssueList.DataSource = dt;
                grdIssueList.DataBind();

                #region Log
                // Invalid rows are stored in session for btnExportExcel_Click, even when there are
                // none.
                DataSet ds = new DataSet();
                ds.Tables.Add(dt);
                Session["dsLog"] = ds;
                #endregion


                // Set to null when nothing is valid, so a later import reports no valid data
                // instead of reusing older rows.
                if (dtCopy.Rows.Count > 0)
                {
                    Session["dtValidData"] = dtCopy;
                }
                else
                {
                    Session["dtValidData"] = null;
                }
                // A mixed file allows import of the valid part. A file with only invalid rows
                // disables import, and one with only valid rows hides the invalid export. A file
                // with no rows matches no branch and leaves the buttons as they were.
                if (dt.Rows.Count > 0)
                {
                    if (dtCopy.Rows.Count > 0)
                    {
                        lblImportCSVMessage.Text = "File having some incorrect data." + "You can import valid data," + "and export Invalid data.";
                        btnImportCSV.Enabled = true;
                    }
                    else
                    {
                        lblImportCSVMessage.Text = "";
                        errImportCSV.Text = "File is Not valid,The" + " Details error are listed below.";
                        btnImportCSV.Enabled = false;
                    }
                    btnInvalidExport.Visible = true;
                }
                else if (dtCopy.Rows.Count > 0)
                {
                    lblImportCSVMessage.Text = "File is valid.";
                    btnInvalidExport.Visible = false;
                    btnImportCSV.Enabled = true;
                }
                exp.WriteToLog("ItemLinkCSV ", "End ItemLink CSV Validation");

            }
            #endregion
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemLinkCSV page, btnValidate_Click method", ex.Message);
            // Clears the valid data so a failed validation cannot be followed by an import of
            // stale rows.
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
    /// Writes dtData as comma-separated text into the page folder, header line first. The header is
    /// built only while the first row is processed, so a table with no rows gives an empty file.
    /// Errors are only logged, and the caller still opens the file.
    /// </summary>
    private void WriteToCsv(string FileName, DataTable dtData)
    {
        String filePath = Server.MapPath(FileName);
        String strData = string.Empty;
        String strHeader = string.Empty;
        try
        {
            StreamWriter streamWriter = new StreamWriter(filePath, false);
            for (int outer = 0; outer < dtData.Rows.Count; outer++)
            {
                strData = string.Empty;
                strHeader = string.Empty;
                for (int inner = 0; inner < dtData.Columns.Count; inner++)
                {

                    // Column names are gathered only on the first pass, so the header is written
                    // exactly once, just before the first data line.
                    if (outer == 0)
                    {
                        strHeader = strHeader + dtData.Columns[inner].ColumnName + ",";
                    }
                    strData = strData + dtData.Rows[outer][inner].ToString() + ",";
                }
                if (strHeader.Length > 0)
                {
                    strHeader = strHeader.Substring(0, strHeader.Length - 1);
                    streamWriter.Write(strHeader);
                    streamWriter.Write(streamWriter.NewLine);
                }
                if (strData.Length > 0)
                {
                    // Cuts the trailing comma left by the inner loop, e.g. "A,B," becomes "A,B".
                    strData = strData.Substring(0, strData.Length - 1);
                    streamWriter.Write(strData);
                    streamWriter.Write(streamWriter.NewLine);
                }
            }
            streamWriter.Close();

        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemLinkCSV.aspx.cs :WriteToCsv() - For File:" + FileName , ex.ToString());
        }
    }
}

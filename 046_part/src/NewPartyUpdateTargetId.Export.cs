/*
 * Builds downloadable files for the customer link page and writes audit rows to month-based audit
 * tables. The Excel export takes the DataSet in Session["dsLog"], turns it into markup through
 * Export, writes it to a timestamped file beside the page and registers a popup script that opens
 * the file. The template download does the same with a single CSV header row. Both audit overloads
 * read the current year-month from the database clock and run the table procedure when
 * INFORMATION_SCHEMA has no table for that month. They then hand the insert to
 * InsertSelsalixAuditLog. The handlers and audit methods log failures through Export instead of
 * throwing them.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;

public partial class NewPartyUpdateTargetId : System.Web.UI.Page
{
    #region DataMembers
    Linking customerLink = new Linking();
    String valuesBeforeOperation = "";
    String valuesAfterOperation = "";
    String targetId = string.Empty;
    String distributorId = string.Empty;
    String code = string.Empty;
    string Query = string.Empty;
    String oldTargetId = string.Empty;
    String strDealerEndConversion = string.Empty;
    Addlink link = new Addlink();
    string AreaId = "";
    string strQuery = string.Empty;
    string connectionString = string.Empty;
    DataSet dsCustomerLink = new DataSet();
    string strProcedureQuery = string.Empty;
    System.Data.DataTable dtMasterInfo = new System.Data.DataTable();
    /// <summary>
    /// Runs the scalar and plain SQL queries used here and converts the exported file through
    /// SaveAsExcel.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Builds the Excel markup and holds the error log that every catch block in this class writes
    /// to.
    /// </summary>
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    String strLinkingInProcess = "";
    #endregion
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        String Message = "";
        string filename = string.Empty;
        string Path = string.Empty;
        string Script = string.Empty;
        try
        {
            // Without a log DataSet in session the click does nothing and no popup is registered.
            if (Session["dsLog"] != null)
            {
              
                // The name joins the session user name, a fixed label and a timestamp in the
                // pattern yyyyMMMddhhmmss, where MMM is the abbreviated month name and hh a
                // 12-hour hour, so two exports by one user in the same second share a file name.
                filename = Session["UserName"] + "_ItemLinkCSVInvalidEntries_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

                // MapPath resolves the bare file name against the page's folder, which is also the
                // relative URL the popup opens.
                Path = Server.MapPath(filename);

                // AppendText adds to an existing file, so an older file of the same name is
                // removed first to keep earlier content out of this export.
                if (System.IO.File.Exists(Path))
                {
                    System.IO.File.Delete(Path);
                }

                System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter htmlWrite = new System.Web.UI.HtmlTextWriter(stringWrite);

                // Export_Master_Excel returns the whole sheet as one string, built from the
                // CompName app setting, the fixed title "Log" and the session DataSet.
                Message = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], "Log", "", "", "", (DataSet)Session["dsLog"], true, true);

                System.IO.StreamWriter sw1 = System.IO.File.AppendText(Path);
                sw1.WriteLine(Message);
                sw1.Close();


                // A missing IsExcel session entry makes ToString throw here; the catch then logs
                // it and no popup is registered.
                bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (IsExcel)
                {
                    // The written file goes to SaveAsExcel only when the flag is true; otherwise
                    // the popup opens the markup file as written.
                    genObj.SaveAsExcel(Path);
                }

                Script = "<script language=JavaScript>window.open('" + filename + "','ItemLinkCSVInvalidEntries','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";



                // The script is registered under the key clientScript, so only the first script
                // with that key in a response reaches the page.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", Script);
                }
            }
        }
        catch (Exception ex)
        {
            // Only the exception message is logged, and the user sees no error text.
            exp.WriteToLog("ItemLinkCSV  :Export to Excel Click", ex.Message);
        }
    }

    /// <summary>
    /// Inserts one audit row into the month table SelsalixAuditLog_&lt;strYearMonth&gt;. strYearMonth
    /// is joined into the table name, so callers pass the six-digit value read from the database
    /// clock. The change time comes from the server's getdate().
    /// </summary>
    private void InsertSelsalixAuditLog(string strYearMonth, string MasterId, string ChangeDescription, string OperationType, string OldValue, string NewValue)
    {
        using (OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
        using (OdbcCommand cmd = new OdbcCommand("insert into SelsalixAuditLog_" + strYearMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,getdate(),?,?,?,?,?,?,?)", conn))
        {
            // ODBC binds the question-mark markers by position, so these names are ignored and the
            // order of the calls must match the column list; a missing UserId session entry
            // becomes an empty string.
            cmd.Parameters.AddWithValue("@UserId", Convert.ToString(Session["UserId"]));
            cmd.Parameters.AddWithValue("@MasterId", MasterId ?? "");
            // ControlName records the file name of the requested page.
            cmd.Parameters.AddWithValue("@ControlName", System.IO.Path.GetFileName(Request.Path) ?? "");
            cmd.Parameters.AddWithValue("@ChangeDescription", ChangeDescription ?? "");
            cmd.Parameters.AddWithValue("@OperationType", OperationType ?? "");
            cmd.Parameters.AddWithValue("@BeforeValue", OldValue ?? "");
            cmd.Parameters.AddWithValue("@AfterValue", NewValue ?? "");
            cmd.Parameters.AddWithValue("@IpAddress", Convert.ToString(Session["IPAddress"]));
            cmd.Parameters.AddWithValue("@SessionId", Session.SessionID ?? "");
            // The connection opens only after all parameters are set, and the using blocks close
            // it even when the insert throws.
            conn.Open();
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Audits a description only: MasterId, operation type and both values are stored as empty
    /// strings.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string Query = string.Empty;

        try
        {
            // The query returns the four-digit year followed by a two-digit month: month 3 becomes
            // LEFT('03', 2) = '03', while month 11 already has length 2 and is used as is.
            String strYearMonth = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            // ReturnScaler returns the count as text, so the test below compares it with the
            // string "0".
            String strTableName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strYearMonth + "'");

            if (strTableName == "0")
            {
                // The procedure receives only the base name; the insert that follows expects the
                // table for strYearMonth to exist once it has run.
                Query = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
            }

            InsertSelsalixAuditLog(strYearMonth, "", ChangeDescription, "", "", "");
        }
        catch (Exception ex)
        {
            // An audit failure is only logged, so the calling operation carries on whether or not
            // the row was written.
            exp.WriteToLog(System.IO.Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// This overload takes its parameters in a different order from InsertSelsalixAuditLog, and the
    /// call at the end reorders them to MasterId, ChangeDescription, OperationType, OldValue,
    /// NewValue.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, String MasterId, String OldValue, String NewValue, String OperationType)
    {
        string Query = string.Empty;

        try
        {
            String strYearMonth = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            String strTableName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strYearMonth + "'");

            if (strTableName == "0")
            {
                Query = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
            }

            InsertSelsalixAuditLog(strYearMonth, MasterId, ChangeDescription, OperationType, OldValue, NewValue);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemLinkCSV ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }

    /// <summary>
    /// Writes a header-only CSV template for the item link import and opens it in a popup. Both labels
    /// are cleared first so a message from an earlier postback does not remain.
    /// </summary>
    protected void btnDownload_Click(object sender, EventArgs e)
    {
        string filename = string.Empty;
        string Path = string.Empty;
        string content = string.Empty;
        string Script = string.Empty;


        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";

        try
        {

            filename = Session["UserName"] + "_ImportCustomerLinkCSVTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            Path = Server.MapPath(filename);

            // Passing false overwrites a file of the same name rather than appending to it.
            System.IO.StreamWriter sw = new System.IO.StreamWriter(Path, false);

            // This single header row sets the column order the template offers: the import's, read by position.
            content = "DistributorId,Code,TargetId,QuantityInCase,UnitFromVolume,DealerEndConversion";
            if (content.Length > 0)
            {
                sw.Write(content);
                sw.Write(sw.NewLine);
            }

            sw.Close();

            Script = "<script language=JavaScript>window.open('" + filename + "','ImportItemLinkCSVTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";



            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", Script);
            }

            // The success text is set only after the script is registered; an earlier exception
            // skips it and fills the error label instead.
            lblCreateInsertMessage.Text = "Customer Link template downloded succesfully.";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NewPartyUpdateTargetId.aspx.cs :btnDownload_Click()", ex.ToString());
            errCreateInsertLbl.Text = "Error while creating Customer Link template";
        }
    }
}

/*
 * Serves a report page that lists schemes by area and runs the prSchemeDistributor procedure for a
 * chosen scheme, showing the result as HTML, with an export to a file that can be turned into an
 * Excel workbook. On first load, Page_Load fills the area list and fillCombo fills the scheme
 * list. Changing the area or the parent-scheme checkbox rebinds the scheme list.
 * btnSchemeDist_Click runs the procedure in one of two ways: from the dropdowns, in which case it
 * records the call as a recent report, or from stored arguments when the page is opened with
 * DisplayRecent, which SplitProcedureArguments parses back into values. The result DataSet is kept
 * in Session["ds"] for ExportToExcel_Click. SaveAsExcel drives Excel through COM and writes
 * diagnostics through WriteToExcelErrorLog when a setting enables them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;
using System.IO;
using CETIRulesEngine;
using Excel = Microsoft.Office.Interop.Excel;

public partial class SchemeDistributor : System.Web.UI.Page
{
    /// <summary>
    /// Shared connection for Page_Load, fillCombo and chkPScheme_CheckedChanged; a data adapter
    /// opens and closes a closed connection itself during Fill, so fillCombo works whether or not
    /// its caller opened it.
    /// </summary>
    private OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Export helper used both to render the report HTML and to write log entries.
    /// </summary>
    private Export exp = new Export();
    private OdbcCommand cm;
    private DataSet ds = new DataSet();
    /// <summary>
    /// HTML from Export, shown in Label1 or written to the exported file.
    /// </summary>
    private String excelHtml = "";
    private GenClass objGen = new GenClass();
    /// <summary>
    /// Arguments in SQL literal form, saved with the recent report so SplitProcedureArguments can
    /// rebuild the values later.
    /// </summary>
    String execStmt = "";
    String execStmtCriteria = "";
    /// <summary>
    /// Stored arguments of a recent-report record; non-empty only after Page_Load finds a
    /// DisplayRecent record, which makes btnSchemeDist_Click replay them. Each request gets a new
    /// page instance, so it starts empty again.
    /// </summary>
    String RecentReportParameter = "";
    String strConn;
    int Oldds, PageCount;
    String strQuery = String.Empty;
    string strLoginId = string.Empty;
    string strSelDivision = string.Empty;
    string strUserAreaId = string.Empty;
    String strSchemeAreaList = String.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The button is disabled in the browser to stop a second click; because a disabled button
        // does not post itself, the generated postback call raises the server click event
        // explicitly.
        btnSchemeDist.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btnSchemeDist, "").ToString());
        ExportToExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.ExportToExcel, "").ToString());

        // Missing session values come back as null; later queries bind them with ?? "" so no
        // parameter is null.
        strLoginId = (string)Session["LoginId"];
        strSelDivision = (string)Session["SelDevision"];
        strUserAreaId = (string)Session["UserAreaID"];

        if (!this.Page.IsPostBack)
        {
            try
            {
                // FOR XML PATH('') joins every distinct SchemeArea into one string and turns
                // commas inside a value into quote-comma-quote, so each id becomes a quoted item
                // followed by a comma: values "A,B" and "C" give 'A','B','C', (in no fixed order).
                // SUBSTRING caps the length.
                strQuery = "SELECT SUBSTRING((SELECT distinct '''' + replace(SchemeArea,',',''',''') + ''',' FROM SCHEMEMASTER " + " as ptem FOR XML PATH('')),0,15000)";
                strSchemeAreaList = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);


                // Drops the trailing comma so the text can sit inside IN (...).
                if (strSchemeAreaList.Length> 0)
                {
                    strSchemeAreaList = strSchemeAreaList.Substring(0,strSchemeAreaList.Length-1);
                }

                con.Open();
                ds = new DataSet();
                // Only subgroups referenced by some scheme's area appear in the area list.
                OdbcDataAdapter da = new OdbcDataAdapter("SELECT DISTINCT SUBGROUPMASTER.Name,SUBGROUPMASTER.Id FROM SUBGROUPMASTER where id in("+strSchemeAreaList+") order by SUBGROUPMASTER.Name", con);
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds);
                ddlSchemeArea.DataSource = ds;
                ddlSchemeArea.DataTextField = "Name";
                ddlSchemeArea.DataValueField = "Id";
                ddlSchemeArea.DataBind();
                // Index 0 is the placeholder, which fillCombo reads as no area selected.
                ddlSchemeArea.Items.Insert(0, "Select Scheme Area");
                // Runs while con is open and before any area is chosen, so it lists the schemes
                // for the user's mapped areas.
                fillCombo();

                //=========== To Get Parameter value of Report invokes from Recent Report Page ===========
                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // The record id is the text after the last underscore, so DisplayRecent=X_42
                    // looks up 42; with no underscore, the whole value is used.
                    OdbcDataReader drow = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    // If several rows return, the last row's criteria and parameter win.
                    while (drow.Read())
                    {
                        lblRecentCriteria.Text = drow["criteria"].ToString();
                        RecentReportParameter = drow["parameter"].ToString();
                    }
                    drow.Close();
                    // Runs the report at once; RecentReportParameter is now set, so the stored
                    // arguments are used instead of the dropdowns.
                    btnSchemeDist_Click(sender, e);
                }
            }
            catch (OdbcException err)
            {
                // Only ODBC errors are caught and logged here; other exceptions reach the page.
                exp.WriteToLog("SchemeDistributor.aspx.cs :Page_Load ", err.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
    }

    private void fillCombo()
    {
        string strquery = "";
        string strParam = "";
        if (ddlSchemeArea.SelectedIndex > 0)
        {
            strquery = "SELECT SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER where schemearea like '%' + ? + '%' order by Schememaster.Name";
            strParam = ddlSchemeArea.SelectedValue;
        }
        else 
        {
            strquery = "SELECT SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER, " +
            " (SELECT AREAID FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId " +
            " like  '%' + usermultiarea.UserAreaId + '%') " +
            " ValidArea where schemearea = ValidArea.AREAID  order by Schememaster.Name";
            strParam = strLoginId;
        }
        ds = new DataSet();
        OdbcDataAdapter da1 = new OdbcDataAdapter(strquery, con);
        // A null value is bound as an empty string.
        da1.SelectCommand.Parameters.AddWithValue("@param", strParam ?? "");
        da1.SelectCommand.CommandTimeout = 0;
        da1.Fill(ds);
        ddlSchemeDist.DataSource = ds;
        ddlSchemeDist.DataTextField = "Name";
        ddlSchemeDist.DataValueField = "Id";
        ddlSchemeDist.DataBind();
        ddlSchemeDist.Items.Insert(0, "Select Scheme Name");
    }

    /// <summary>
    /// Runs prSchemeDistributor and renders its rows. Stored recent-report arguments take priority
    /// over the dropdowns. A run from the dropdowns first records itself as a recent report. If
    /// neither source is usable, it only shows an error message.
    /// </summary>
    protected void btnSchemeDist_Click(object sender, EventArgs e)
    {
        lblErrorMessage.Text = "";
        String strquery = "";
        ds = new DataSet();
        OdbcDataAdapter da = new OdbcDataAdapter();
            //=========== To Manage Parameter Criteria for Recent Report ===========
        if (RecentReportParameter != "")
        {
            // Creates one placeholder per stored value, so six values give exec
            // prSchemeDistributor ?,?,?,?,?,?, and each value is bound as a string.
            List<string> recentValues = SplitProcedureArguments(RecentReportParameter);
            StringBuilder placeholders = new StringBuilder();
            for (int i = 0; i < recentValues.Count; i++)
            {
                placeholders.Append(i == 0 ? "?" : ",?");
            }
            strquery = "exec prSchemeDistributor " + placeholders.ToString();
            da = new OdbcDataAdapter(strquery, con);
            for (int i = 0; i < recentValues.Count; i++)
            {
                da.SelectCommand.Parameters.AddWithValue("@p" + i, recentValues[i]);
            }
        }
        else if (ddlSchemeArea.SelectedItem.ToString().Trim() != "Select Scheme Area" && ddlSchemeDist.SelectedItem.ToString().Trim() != "Select Scheme Name")
        {
            lblRecentCriteria.Text = "";
            // Quotes are doubled so the saved text parses back through SplitProcedureArguments;
            // checkboxes appear as True or False, giving for example
            // '12','u1','D1',True,False,True.
            execStmt = "'" + ddlSchemeDist.SelectedValue.ToString().Replace("'", "''") + "','" + (strLoginId ?? "").Replace("'", "''") + "','" + (strSelDivision ?? "").Replace("'", "''") + "'," + chkSubScheme.Checked + "," + chkConsole.Checked + "," + chkMonthWise.Checked;
            execStmtCriteria = "SCHEME:" + ddlSchemeDist.SelectedValue.ToString() + ", DIVISION:" + (String)(Session["Division"]) + ", SUBSCHEME:" + chkSubScheme.Checked + ", CONSOLIDATED:" + chkConsole.Checked + ", MONTHWISE:" + chkMonthWise.Checked;
            Session["ProcedureName"] = "prSchemeDistributor";

            // ToString throws when SubMenu is absent from the session.
            string SubMenu = Session["SubMenu"].ToString();

            // The run is recorded before execution, under the procedure name plus submenu, with
            // execStmt as its replayable arguments and execStmtCriteria as readable text.
            objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + SubMenu, execStmt, execStmtCriteria, "");

            // The live run binds typed values directly rather than reusing execStmt.
            strquery = "EXEC prSchemeDistributor ?,?,?,?,?,?";
            da = new OdbcDataAdapter(strquery, con);
            da.SelectCommand.Parameters.AddWithValue("@SchemeId", ddlSchemeDist.SelectedValue.ToString());
            da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Division", strSelDivision ?? "");
            da.SelectCommand.Parameters.AddWithValue("@SubScheme", chkSubScheme.Checked);
            da.SelectCommand.Parameters.AddWithValue("@Consolidated", chkConsole.Checked);
            da.SelectCommand.Parameters.AddWithValue("@MonthWise", chkMonthWise.Checked);
        }
        else
        {
            lblErrorMessage.Text = "Please Select valid Scheme.";
        }

        // strquery stays empty only on the validation-error path, so nothing executes then.
        if (strquery != "")
        { 
                da.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC prSchemeDistributor";
                da.Fill(ds);
                // Kept in the session so ExportToExcel_Click can rebuild the output on a later
                // postback.
                Session["ds"] = ds;

                
                    // Header fields are left empty here; the export fills in a title and the
                    // scheme name.
                    excelHtml = exp.EXPORT_MASTER_SCHEME_DISTRIBUTOR((string)Session["CompName"], "", "", "", "", ds, true,true);
                    Label1.Text = excelHtml;
                ExportToExcel.Enabled = true;
        }
    }

    /// <summary>
    /// Writes the report HTML to a .xls file beside the page, optionally converts it to a real
    /// workbook, then opens it in a new browser window through a startup script.
    /// </summary>
    protected void ExportToExcel_Click(object sender, System.EventArgs e)
    {
        string strFileName = string.Empty;
        Session["ErrorLocation"] = "Error in SchemeDistributor.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before btnExcel_Click()";
        try
        {
            // The name ends in a timestamp with an abbreviated month name and a 12-hour clock,
            // after the user name and _SchemeDistributor_.
            strFileName = Session["UserName"] + "_SchemeDistributor_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            string strPath = strFileName + ".xls";
            string file = Server.MapPath(strPath);

            // Deleting first matters because AppendText would otherwise add to an existing file of
            // the same name.
            if (File.Exists(file))
                File.Delete(file);

            StringWriter writer = new StringWriter();

            HtmlTextWriter htmlWrite = new HtmlTextWriter(writer);

            // Uses the DataSet from the last run, with the selected scheme's text in the header.
            excelHtml = exp.EXPORT_MASTER_SCHEME_DISTRIBUTOR((string)Session["CompName"],
            "SCHEME DISTRIBUTOR",
            "",
            "",
            ddlSchemeDist.SelectedItem.Text,
            (DataSet)Session["ds"], true, true);
            StreamWriter sw = File.AppendText(file);
            sw.WriteLine(excelHtml);
            sw.Close();

            // Throws when IsExcel is missing or not a boolean string, and only OdbcException is
            // caught below.
            bool saveAsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

            if (saveAsExcel == true)
            {
                // Replaces the HTML file in place with workbook content, so the same strPath is
                // opened afterwards.
                this.SaveAsExcel(file);
            }

            string myStringVariable = "<script language=JavaScript>window.open('" + strPath + "','SchemeDistributor','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The fixed key keeps the script from being registered twice on one response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", myStringVariable);
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("  SchemeDistributor.aspx.cs :btnExcel_Click()", err.ToString());
        }
    }
    /// <summary>
    /// Rebinds the scheme list for the newly chosen area.
    /// </summary>
    protected void ddlSchemeArea_SelectedIndexChanged(object sender, EventArgs e)
    {
        fillCombo();
    }

    /// <summary>
    /// Parses a comma-separated argument list written in the execStmt form. Quoted items keep their
    /// inner spaces, turn '' into ' and skip anything after the closing quote up to the next comma;
    /// unquoted items are trimmed. Example: 'O''Neil', True ,x gives O'Neil, True and x. A trailing
    /// comma adds no empty item, while a leading comma yields an empty first item.
    /// </summary>
    private static List<string> SplitProcedureArguments(string text)
    {
        List<string> values = new List<string>();
        int i = 0;
        while (i < text.Length)
        {
            while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
            StringBuilder sb = new StringBuilder();
            if (i < text.Length && text[i] == '\'')
            {
                i++;
                while (i < text.Length)
                {
                    if (text[i] == '\'')
                    {
                        if (i + 1 < text.Length && text[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                        i++;
                        break;
                    }
                    sb.Append(text[i++]);
                }
                while (i < text.Length && text[i] != ',') i++;
                values.Add(sb.ToString());
            }
            else
            {
                while (i < text.Length && text[i] != ',') sb.Append(text[i++]);
                values.Add(sb.ToString().Trim());
            }
            // Steps past the comma that ended the item.
            i++;
        }
        return values;
    }
    /// <summary>
    /// When checked, lists only top-level schemes, those with an empty or null Parentscheme. They
    /// are filtered either by the selected area or by the area codes that fnGetAreaChildren returns
    /// for the user's area id. Unchecking restores the normal list through fillCombo.
    /// </summary>
    protected void chkPScheme_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            if (chkPScheme.Checked)
            {
                con.Open();
                ds = new DataSet();


                string strquery = "";
                string strParam = "";
                if (ddlSchemeArea.SelectedIndex > 0)
                {
                    strquery = "select Id, Name from dbo.SCHEMEMASTER where (Parentscheme = '' or Parentscheme is null) and SchemeArea like '%' + ? + '%'";
                    strParam = ddlSchemeArea.SelectedValue;
                }
                else
                {
                    strquery = "select Id, Name from dbo.SCHEMEMASTER where (Parentscheme = '' or Parentscheme is null) and SchemeArea in (SELECT AREACODE FROM fnGetAreaChildren(?))";
                    strParam = strUserAreaId;
                }
                OdbcDataAdapter da1 = new OdbcDataAdapter(strquery, con);
                da1.SelectCommand.Parameters.AddWithValue("@param", strParam ?? "");
                da1.SelectCommand.CommandTimeout = 0;
                da1.Fill(ds);
                ddlSchemeDist.DataSource = ds;
                ddlSchemeDist.DataTextField = "Name";
                ddlSchemeDist.DataValueField = "Id";
                ddlSchemeDist.DataBind();
                ddlSchemeDist.Items.Insert(0, "Select Scheme Name ");
            }
            else
            {
                fillCombo();
            }
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("SchemeDistributor.aspx.cs :chkPScheme_Checked ", err.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    /// <summary>
    /// Opens the HTML file in a new Excel instance and saves it back to the same path in
    /// xlWorkbookNormal format. The IsExcelErrorDebug setting, compared to TRUE ignoring case,
    /// turns on diagnostic entries such as file sizes and the number of running Excel processes
    /// before and after. Errors are logged, not rethrown.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        string strExcelTest = "";
        Excel.Application excelapp = null;
        Excel.Workbook xlWorkBook = null;
        try
        {
            string ConStr = ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection conn = new OdbcConnection(ConStr);
            conn.Open();
            OdbcCommand cmd1 = new OdbcCommand("select name from settings where id='IsExcelErrorDebug'", conn);
            try
            {
                strExcelTest = cmd1.ExecuteScalar().ToString();
            }
            finally
            {
                conn.Close();
            }

            // Counting Excel processes here and again after saving shows whether instances are
            // left running.
            if (strExcelTest.ToUpper().Equals("TRUE"))
            {
                this.WriteToExcelErrorLog(" SchemeDistributor.aspx.cs :SaveAsExcel()", "Method Start ");

                if (System.IO.File.Exists(strFilePath))
                {
                    System.IO.FileInfo fInfo = new System.IO.FileInfo(strFilePath);
                    this.WriteToExcelErrorLog(strFilePath, "HTML File Size : ---- " + fInfo.Length);
                }

                System.Diagnostics.Process.GetCurrentProcess();
                System.Diagnostics.Process[] excelProc = System.Diagnostics.Process.GetProcessesByName("Excel");

                int _ExcelCount = excelProc.Length;
                this.WriteToExcelErrorLog(" No. of Excel Processes already exist : ---- ", _ExcelCount.ToString());
            }

            excelapp = new Excel.Application();

            if (strExcelTest.ToUpper().Equals("TRUE") && excelapp != null)
            {
                this.WriteToExcelErrorLog("SaveAsExcel()", "Excel Object created ");
            }

            excelapp.SheetsInNewWorkbook = 1;

            xlWorkBook = excelapp.Workbooks.Open(
            strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing
            , Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            // Suppresses Excel's overwrite prompt, since SaveAs targets the file that is currently
            // open.
            excelapp.DisplayAlerts = false;

            exp.WriteToLog(" SchemeDistributor.aspx.cs :SaveAsExcel()", " Before Excel Saving");

            xlWorkBook.SaveAs(
            strFilePath, Excel.XlFileFormat.xlWorkbookNormal,
            Type.Missing, Type.Missing, false, false,
            Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges,
            Type.Missing, Type.Missing, Type.Missing, Type.Missing
            );

            if (strExcelTest.ToUpper().Equals("TRUE") && excelapp != null)
            {
                this.WriteToExcelErrorLog(strFilePath, "File saved with Excel Object ");

                System.IO.FileInfo fInfo1 = new System.IO.FileInfo(strFilePath);
                this.WriteToExcelErrorLog("Excel File Size : ---- ", fInfo1.Length.ToString());
            }

            exp.WriteToLog(" SchemeDistributor.aspx.cs :SaveAsExcel()", " After Excel Saving");

            excelapp.DisplayAlerts = true;

            // Normal cleanup; setting the references to null afterwards stops the finally block
            // from quitting and releasing them a second time.
            xlWorkBook.Close(true, strFilePath, Type.Missing);
            excelapp.Workbooks.Close();
            excelapp.Quit();
            System.Runtime.InteropServices.Marshal.ReleaseComObject(xlWorkBook);
            xlWorkBook = null;
            System.Runtime.InteropServices.Marshal.ReleaseComObject(excelapp);
            excelapp = null;

            if (strExcelTest.ToUpper().Equals("TRUE"))
            {
                System.Diagnostics.Process.GetCurrentProcess();
                System.Diagnostics.Process[] excelProc1 = System.Diagnostics.Process.GetProcessesByName("Excel");

                int _ExcelCount1 = excelProc1.Length;
                this.WriteToExcelErrorLog(" No. of Excel Processes after saving excel: ---- ", _ExcelCount1.ToString());

                this.WriteToExcelErrorLog(" SchemeDistributor.aspx.cs :SaveAsExcel()", "Method End ");
            }

        }
        catch (System.Runtime.InteropServices.COMException err)
        {
            if (strExcelTest.ToUpper().Equals("TRUE"))
            {
                this.WriteToExcelErrorLog("Excel File Exception : ---- ", err.Message.ToString());
            }
            exp.WriteToLog(" SchemeDistributor.aspx.cs :SaveAsExcel() COMException ", strFilePath + " ---- " + err.StackTrace.ToString());
            exp.WriteToLog(" SchemeDistributor.aspx.cs :SaveAsExcel() COMException ", strFilePath + " ---- " + err.Message.ToString());

        }
        catch (Exception err)
        {
            if (strExcelTest.ToUpper().Equals("TRUE"))
            {
                this.WriteToExcelErrorLog("Excel File Exception : ---- ", err.Message.ToString());
            }
            exp.WriteToLog(" SchemeDistributor.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + err.StackTrace.ToString());
            exp.WriteToLog(" SchemeDistributor.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + err.Message.ToString());

        }
        finally
        {
            // Reached after an exception too, so an Excel instance started here is quit and its
            // COM references released.
            if (excelapp != null)
            {
                excelapp.DisplayAlerts = false;
                excelapp.Quit();
            }
            if (xlWorkBook != null && System.Runtime.InteropServices.Marshal.IsComObject(xlWorkBook))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(xlWorkBook);
            }
            if (excelapp != null && System.Runtime.InteropServices.Marshal.IsComObject(excelapp))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(excelapp);
            }
        }
    }
    /// <summary>
    /// Appends a separator, the current time and one entry to a daily ExcelErrorLog_yyyyMMdd.txt
    /// file. Error and Position are empty strings, so each entry reads " ###  ### " followed by the
    /// function name, " ### " and the message. Any exception is caught and dropped, so logging
    /// never breaks the caller.
    /// </summary>
    public void WriteToExcelErrorLog(string FunctionName, string message)
    {
        string Error = "";
        string Position = "";
        try
        {
            string ConStr = ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection conn = new OdbcConnection(ConStr);
            conn.Open();
            OdbcCommand cmd = new OdbcCommand("select name from settings where id='REPORTPATH'", conn);
            cmd.ExecuteScalar().ToString();
            cmd = new OdbcCommand("select name from settings where id='IMPORTPATH'", conn);
            string ExcelPath = cmd.ExecuteScalar().ToString();
            // The file goes in a Log folder under IMPORTPATH; only the file is created, so the
            // folder must already exist.
            ExcelPath = ExcelPath + "\\Log\\";
            string FileName = "ExcelErrorLog_" + DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";
            if (!File.Exists(ExcelPath + FileName))
            {
                FileStream fs = File.Create(ExcelPath + FileName);
                fs.Close();
            }
            TextWriter tw = new StreamWriter(ExcelPath + FileName, true);
            tw.WriteLine(" ");
            tw.WriteLine(" ------------------------------------------- ");
            tw.WriteLine(" ");
            tw.WriteLine(DateTime.Now);

            if (Error != null && Position != null)
            {
                tw.WriteLine(Error + " ### " + Position + " ### " + FunctionName + " ### " + message);
            }
            else
            {
                tw.WriteLine(FunctionName + " ### " + message);
            }

            tw.Close();
        }
        catch (Exception err)
        {
            string str = err.Message;
        }
    }
}

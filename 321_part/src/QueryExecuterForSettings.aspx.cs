/*
 * Lets a signed-in user whose usermaster type is "0" run SQL typed into txtQuery, show the result
 * in the dgOutput grid and export it. Page_Load checks access on the first request and stores the
 * query-log folder in Session["QueryExecuterLogPath"], which WriteQueryLog reads on later
 * postbacks. btnExecute_Click logs the query, runs it, and either binds the result and keeps it in
 * Session["Id"], or passes it to CreateExcel when btnExportExcel_Click has set IsDirectExport for
 * the same request. btnExcel_Click later reads Session["Id"] and builds HTML, CSV or text output.
 * The builders share flags for a title block with column headers, for dropping the "SL" column,
 * and for cutting rows at a "GRANDTOTAL" or "AVAILABILITY" cell.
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
using System.Data.SqlClient;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel; 


using PrjClass;

public partial class QueryExecuterForSettings : System.Web.UI.Page
{
    /// <summary>
    /// Read again from AppSettings in every Page_Load, including postbacks, because each request
    /// gets a new page instance and the click handlers depend on this value.
    /// </summary>
    string connectionString;
    SqlConnection sqlConn;
    SqlCommand sqlCmd;
    /// <summary>
    /// Holds the last query result only for the current request; results survive postbacks only
    /// through Session["Id"].
    /// </summary>
    DataSet dSet;
    string query = "";
    string strQuery = "";
    string ipaddress = "";
    string strHostName = "";
    /// <summary>
    /// Set by Page_Load on the first request, then overwritten from the session in WriteQueryLog,
    /// because field values are lost between requests.
    /// </summary>
    string logFilePath = "";
    string logFile = "";

    /// <summary>
    /// Export helper used for error logging and for the Excel-object export format in
    /// btnExcel_Click.
    /// </summary>
    Export exp = new Export();

    /// <summary>
    /// Starts false on every request; only btnExportExcel_Click sets it, just before calling
    /// btnExecute_Click in the same request.
    /// </summary>
    private bool IsDirectExport = false;
     
    /// <summary>
    /// The access check and log-folder setup happen only on the first, non-postback request; every
    /// request reloads the connection string and clears the message.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            connectionString = System.Configuration.ConfigurationManager.AppSettings["SqlConnectionString"];
            sqlConn = new SqlConnection(connectionString);
            lblMessage.Text = "";

            if (!(Page.IsPostBack))
            {
                // With no user in the session the query table is hidden and nothing touches the
                // database.
                if (Session["UserId"] == null)
                {
                    lblMessage.Font.Size = 12;
                    lblMessage.Text = "You Do not have access to this page.";
                    tblQueryExecuter.Visible = false;
                }
                else
                {
                    sqlConn.Open();

                    // If the id has no usermaster row, ExecuteScalar returns null and the ToString
                    // call below throws; the outer catch logs it and the page stays visible
                    // without the log path being stored.
                    SqlCommand sqlCmd = new SqlCommand("select type from usermaster where id = @id", sqlConn);
                    // The cast requires Session["UserId"] to hold a string; any other type throws
                    // InvalidCastException, which the outer catch logs.
                    sqlCmd.Parameters.AddWithValue("@id", (string)Session["UserId"]);
                    string type = sqlCmd.ExecuteScalar().ToString();

                    // Only type "0" may use the page; any other value hides the query table.
                    if (type != "0")
                    {
                        lblMessage.Font.Size = 12;
                        lblMessage.Text = "You Do not have access to this page.";
                        tblQueryExecuter.Visible = false;
                    }
                    else
                    {
                        // The IMPORTPATH setting gives the base folder under which the query log
                        // folder is kept.
                        SqlCommand sqlCmd2 = new SqlCommand("select name from settings where id='IMPORTPATH'", sqlConn);
                        logFilePath = sqlCmd2.ExecuteScalar().ToString();
                        // Creates the QueryExecuterLog subfolder on first use so the StreamWriter
                        // in WriteQueryLog can create files in it.
                        if (!Directory.Exists(Path.Combine(logFilePath, "QueryExecuterLog")))
                        {
                            // Try to create the directory.
                            Directory.CreateDirectory(Path.Combine(logFilePath, "QueryExecuterLog"));
                        }
                        // Ends the path with a separator, for example "C:\Data" becomes
                        // "C:\Data\QueryExecuterLog\"; Path.Combine in WriteQueryLog then only
                        // appends the file name.
                        logFilePath = logFilePath + @"\QueryExecuterLog\";

                        // Kept in the session because WriteQueryLog runs on later postbacks, when
                        // this page instance and its fields no longer exist.
                        Session["QueryExecuterLogPath"] = logFilePath;
                    }
                    sqlConn.Close();
                }
            }

        }
        catch (Exception ex1)
        {
            // Any failure is only logged; the user gets no message, and the finally block still
            // closes the connection.
            exp.WriteToLog("QueryExecuter.aspx.cs :Page_Load ", ex1.ToString());
        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
            {
                sqlConn.Close();
            }
        }
    }

    /// <summary>
    /// Runs the query text from txtQuery. Text starting with SELECT is loaded with a
    /// SqlDataAdapter, and all other text goes through a SqlDataReader. The result is either bound
    /// and stored in Session["Id"] or, when IsDirectExport is set, sent to CreateExcel.
    /// </summary>
    protected void btnExecute_Click(object sender, EventArgs e)
    {
        try
        {
            // The query is logged before it runs, so failing statements are recorded too; if
            // logging throws, the outer catch runs and the query is never executed.
            WriteQueryLog("QueryExecuterForSettings", txtQuery.Text.Trim());
            sqlConn = new SqlConnection(connectionString);
            sqlConn.Open();

            //Excel Object
            SqlCommand objSCE = new SqlCommand("select name from settings where id='USEEXCELOBJECT'", sqlConn);
            // Passed on to CreateExcel, which converts it with Convert.ToBoolean, so the setting
            // must read "True" or "False" in any letter case.
            string UseExcelObject = objSCE.ExecuteScalar().ToString();
            dSet = new DataSet();

            // Chooses by the first word only: "  select * from t" trims to start with "select" and
            // uses the adapter, while "WITH ..." or "EXEC ..." fall to the reader branch.
            if (txtQuery.Text.Trim().StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    dSet = new DataSet();
                    SqlDataAdapter dAdapter = new SqlDataAdapter(txtQuery.Text, sqlConn);
                    // A timeout of 0 lets the command run with no time limit.
                    dAdapter.SelectCommand.CommandTimeout = 0;
                    // Fill adds one DataTable for each result set the batch returns.
                    dAdapter.Fill(dSet);
                    if (IsDirectExport)
                    {
                        CreateExcel(dSet, UseExcelObject);
                    }
                    else
                    {
                        // Tables.Count is 0 when the text returned no result set; Session["Id"]
                        // then keeps whatever it held before.
                        if (dSet.Tables.Count > 0)
                        {
                            // Storing the DataSet lets later export clicks, which arrive as new
                            // requests, reuse it without running the query again.
                            Session["Id"] = dSet;
                            dgOutput.DataSource = dSet;
                            dgOutput.DataBind();
                        }
                        else
                            lblMessage.Text = "No Data to bind";
                    }
                }
                catch (Exception dgExp)
                {
                    // On failure the error is logged with Type "Error" and shown, and the stored
                    // result is cleared so export buttons find no data.
                    WriteQueryLog("Error", dgExp.Message);
                    lblMessage.Text = dgExp.Message;
                    dSet = null;
                    Session["Id"] = dSet;
                    dgOutput.DataSource = null;
                    dgOutput.DataBind();
                }

            }
            else
            {
                try
                {
                    SqlCommand sCmd = new SqlCommand(txtQuery.Text, sqlConn);
                    sCmd.CommandTimeout = 0;
                    // ExecuteReader also runs statements that return no rows, such as UPDATE or
                    // DELETE, and applies their changes.
                    SqlDataReader sDataReader = sCmd.ExecuteReader();

                    // GetSchemaTable yields null when the statement produced no result set;
                    // nothing is then bound and the grid and Session["Id"] stay as they were.
                    DataTable schemaTable = sDataReader.GetSchemaTable();
                    DataTable dt = new DataTable();
                    if (schemaTable != null)
                    {
                        // Builds one DataColumn per schema row, taking its name and .NET type; two
                        // result columns with the same name make Columns.Add throw, and the catch
                        // below reports it.
                        for (int i = 0; i < schemaTable.Rows.Count; i++)
                        {
                            DataRow dataRow = schemaTable.Rows[i];
                            string columnName = (string)dataRow["ColumnName"];
                            DataColumn column = new DataColumn(columnName,
                                                               (Type)dataRow["DataType"]);
                            dt.Columns.Add(column);

                        }
                        dSet.Tables.Add(dt);
                        // Only the first result set is copied, because the reader is never
                        // advanced with NextResult.
                        while (sDataReader.Read())
                        {
                            DataRow dataRow = dt.NewRow();
                            for (int i = 0; i < sDataReader.FieldCount; i++)
                            {
                                // GetValue returns DBNull.Value for SQL NULLs, and it is stored in
                                // the row unchanged.
                                dataRow[i] = sDataReader.GetValue(i);
                            }
                            dt.Rows.Add(dataRow);
                        }

                        if (dt != null)
                        {
                            if (IsDirectExport)
                            {
                                CreateExcel(dSet, UseExcelObject);
                            }
                            else
                            {
                                // The single hand-built table is kept in the session just as the
                                // adapter branch does, so exports work the same way for both
                                // branches.
                                Session["Id"] = dSet;
                                dgOutput.DataSource = dSet;
                                dgOutput.DataBind();
                            }
                        }
                        else
                        {
                            dgOutput.DataSource = null;
                            dgOutput.DataBind();
                        }
                    }
                    sDataReader.Close();
                }

                catch (Exception dgExp)
                {
                    WriteQueryLog("Error", dgExp.Message);
                    lblMessage.Text = dgExp.Message;
                    dSet = null;
                    Session["Id"] = dSet;
                    dgOutput.DataSource = null;
                    dgOutput.DataBind();
                }
            }
        }
        catch (Exception ex1)
        {
            exp.WriteToLog("QueryExecuter.aspx.cs :btnExecute ", ex1.ToString());
        }
        finally
        {
            // Closes the connection in every case, including when the inner catches have already
            // handled an error.
            if (sqlConn.State == System.Data.ConnectionState.Open)
            {
                sqlConn.Close();
            }
        }
    }

    /// <summary>
    /// Exports the DataSet saved in Session["Id"] in the format chosen in cmbFormat: index 0 is
    /// HTML, 1 is a file written by the Export helper, 2 is CSV and 3 is plain text. With no stored
    /// result the click does nothing.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        // Base name of the download for the HTML, CSV and text formats; the Excel-object format
        // builds its own name below.
        string fileName = "Report";
        string fileUrl = string.Empty;
        string fileName1 = string.Empty;
        string fileExtension = string.Empty;
       
        // Session breadcrumbs naming the method and step reached; later steps overwrite
        // ErrorPosition as they pass.
        Session["ErrorLocation"] = "Error in QueryExecuterForsettings.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before btnExcel_Click()";
        try
        {
            if (Session["Id"] != null)
            {
                if (cmbFormat.SelectedIndex == 0)
                {
                    Response.Clear();
                    // The attachment header makes the browser save the response as Report.html
                    // instead of showing it.
                    Response.AddHeader("content-disposition", "attachment;filename=" + fileName + ".html");
                    Response.Charset = "";
                    Response.ContentType = "application/html";
                    String attachment = "";
                    // Only the first table of the stored DataSet is exported.
                    DataSet oDS = (DataSet)Session["Id"];
                    DataTable dt = oDS.Tables[0];

                    // Title lines are passed empty; the checkboxes decide whether a title and
                    // header block is written and whether the "SL" column is kept.
                    attachment = Export_Master_Excel("", "", "", "", "", oDS, chkColHead.Checked, chkSrNo.Checked);
                   
                    Response.Write(attachment);
                    // Response.End ends the request by raising ThreadAbortException, which the
                    // catch below also receives before the runtime rethrows it.
                    Response.End();

                }
                // When ExcelObject is used
                else if (cmbFormat.SelectedIndex == 1)
                {
                    // The file extension comes from the session and is lower-cased, so "XLS" and
                    // "xls" give the same name.
                    fileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
                    // The name joins the login id with a timestamp in the yyyyMMMddhhmmss pattern,
                    // which has an abbreviated month name, a 12-hour clock and whole seconds.
                    fileName1 = Session["LoginId"] + "_Report_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + fileExtension;                    
                    string attachment1 = string.Empty;

                    attachment1 = exp.Export_Productivity_Dashboard((string)Session["CompName"], "Report", "", "", "", (DataSet)Session["Id"], true, true);
                    Session["ErrorPosition"] = "After calling Button2_Click()";

                    // MapPath puts the file beside this page, so the relative name in the
                    // window.open script below points to it.
                    fileUrl = Server.MapPath(fileName1);
                    // The built markup, target path and extension are passed to
                    // exp.AddExcelObject.
                    exp.AddExcelObject(fileUrl, attachment1, fileExtension);

                    string script = "<script language=JavaScript>window.open('" + fileName1 + "', 'Report','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                    // Startup scripts are keyed by "clientScript"; only the first registration in
                    // a request is sent to the browser.
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
                    }
                }
                else if (cmbFormat.SelectedIndex == 2)
                {
                    Response.Clear();
                    Response.AddHeader("content-disposition", "attachment;filename=" + fileName + ".csv");
                    Response.Charset = "";
                    Response.ContentType = "application/vnd.csv";

                    string attachment = "";

                    DataSet oDS = (DataSet)Session["Id"];
                    DataTable dt = oDS.Tables[0];

                    // The CSV builder takes a DataTable, not a DataSet, so the first table is
                    // passed in directly.
                    attachment = Export_to_CSV("", "", "", "", "", dt, chkColHead.Checked, chkSrNo.Checked);

                    Response.Write(attachment);
                    Response.End();
                }
                else if (cmbFormat.SelectedIndex == 3)
                {
                    Response.Clear();
                    Response.AddHeader("content-disposition", "attachment;filename=" + fileName + ".txt");
                    Response.Charset = "";
                    Response.ContentType = "application/vnd.text";

                    string attachment = "";
                    // The text builder reads only Tables[0] of the stored DataSet.
                    attachment = Export_To_Text("", "", "", "", "", (DataSet)Session["Id"], chkColHead.Checked, chkSrNo.Checked);
                    Response.Write(attachment);
                    Response.End();
                }
            }

        }
        catch (Exception ex)
        {
            // Catches any exception, including the one raised by Response.End in the download
            // branches, and writes it to the log.
            exp.WriteToLog("QueryExecuterForSettings.aspx.cs:In Export_Click ", ex.ToString());
        }
    }

    /// <summary>
    /// Merges the rows of htmlString into the table in htmlString1. The closing tag of htmlString1
    /// is removed, the table tag and first row of htmlString are dropped, and one closing tag ends
    /// the result. Only OdbcException is caught, so other errors reach the caller.
    /// </summary>
    public string conv(string htmlString, string htmlString1)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Conv Function ";
        System.Text.StringBuilder oStringBuilder = null;

        try
        {
            HttpContext.Current.Session["ErrorPosition"] = "Start Converting HTML Format into Excel Format";
            // Reopens the first table so the appended rows become part of it.
            htmlString1 = htmlString1.Replace("</table>", "");
            htmlString = htmlString.Replace("\r\n", "");
            // Puts every row on its own line, so the regex below, whose dot does not match a
            // newline, can match only the first line.
            htmlString = htmlString.Replace("</tr>", "</tr>\r\n");

            // On "<table><tr><td>H</td></tr>\r\n<tr><td>1</td></tr>\r\n</table>" this removes
            // "<table><tr><td>H</td></tr>", the table tag plus its header row, and leaves the data
            // rows.
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"(<table).*(</tr>)", System.Text.RegularExpressions.RegexOptions.Multiline);
            htmlString = reg.Replace(htmlString, "");

            // Removes any remaining table tag text so that only row markup is left to append.
            htmlString = htmlString.Replace("<table", "");
            htmlString = htmlString.Replace("</table>", "");
            htmlString = reg.Replace(htmlString, "");

            oStringBuilder = new System.Text.StringBuilder();
            oStringBuilder.Append(htmlString1);
            oStringBuilder.Append(htmlString);
            // A single closing tag ends the merged table.
            oStringBuilder.Append("</table>");

            HttpContext.Current.Session["ErrorPosition"] = "Completed Converting HTML Format into Excel Format";
        }
        catch (System.Data.Odbc.OdbcException oE)
        {
          
            Response.Write("Export Class, Conv Function " + oE.ToString());
        }
        return oStringBuilder.ToString();
    }

    /// <summary>
    /// Builds a fixed-width text report from Tables[0]. Each cell is padded to 45 characters, and
    /// longer values are cut to their first 45. With isColumnHeader true it first writes five
    /// centered title lines, dashed rules and the column names. The "SL" column is left out when
    /// isSrno is false.
    /// </summary>
    public string Export_To_Text(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet ds, bool isColumnHeader, bool isSrno)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export To Text Function Begin";
        System.Text.StringBuilder oStringBuilder = new System.Text.StringBuilder();

        try
        {
            HttpContext.Current.Session["ErrorPosition"] = "After Creating StringBuilder Object";
            if (isColumnHeader)
            {
                // Centering assumes 30 characters per column: with 4 columns and a 3-letter name
                // the width is (120 + 3) / 2 = 61, so 58 spaces come before the name.
                oStringBuilder.Append(CName.PadLeft(((ds.Tables[0].Columns.Count * 30) + CName.Length) / 2, ' '));
                oStringBuilder.Append("\r\n");

                // Replace Report Title
                oStringBuilder.Append(ReportTitle.PadLeft(((ds.Tables[0].Columns.Count * 30) + ReportTitle.Length) / 2, ' '));
                oStringBuilder.Append("\r\n");

                // Replace Control Names
                oStringBuilder.Append(Control.PadLeft(((ds.Tables[0].Columns.Count * 50) + Control.Length) / 2, ' '));
                oStringBuilder.Append("\r\n");

                // Replace WC Description
                oStringBuilder.Append(WC.PadLeft(((ds.Tables[0].Columns.Count * 50) + WC.Length) / 2, ' '));
                oStringBuilder.Append("\r\n");

                // Replace Criteria
                oStringBuilder.Append(Criteria.PadLeft(((ds.Tables[0].Columns.Count * 50) + Criteria.Length) / 2, ' '));
                oStringBuilder.Append("\r\n");

                // The rule is 40 dashes per column, for example 160 dashes for 4 columns.
                oStringBuilder.Append("".PadRight(ds.Tables[0].Columns.Count * 40, '-'));
                oStringBuilder.Append("\r\n");

                for (int j = 0; j <= ds.Tables[0].Columns.Count - 1; j++)
                {

                    if (isSrno)
                    {
                        if (isColumnHeader)
                        {
                            // Header names are padded to 45 but never cut, so a longer column name
                            // shifts the rest of the header line.
                            oStringBuilder.Append(ds.Tables[0].Columns[j].ToString().PadRight(45, ' '));
                        }
                    }
                    else if (!isSrno)
                    {
                        if (isColumnHeader && ds.Tables[0].Columns[j].ColumnName != "SL")
                        {
                            oStringBuilder.Append(ds.Tables[0].Columns[j].ToString().PadRight(45, ' '));
                        }
                    }
                }
                oStringBuilder.Append("\r\n");

                oStringBuilder.Append("".PadRight(ds.Tables[0].Columns.Count * 40, '-'));
                oStringBuilder.Append("\r\n");
            }

            // Each row ends with CRLF, even when every cell in it was skipped.
            for (int i = 0; i <= ds.Tables[0].Rows.Count - 1; i++)
            {
                // Reset for each row; once set, the remaining cells of that row are skipped.
                bool blnGrndTotal = false;
                for (int j = 0; j <= ds.Tables[0].Columns.Count - 1; j++)
                {

                    if (blnGrndTotal == false)
                    {
                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                // With headers on, every cell is written and no GRANDTOTAL or
                                // AVAILABILITY check is made.
                                oStringBuilder.Append(ds.Tables[0].Rows[i][j].ToString().PadRight(45, ' ').Substring(0, 45));
                            }
                            // Without headers, a column named GRANDTOTAL is skipped, and a cell
                            // whose value is exactly "GRANDTOTAL" or "AVAILABILITY" stops that row
                            // at that point.
                            if (isSrno && !isColumnHeader && ds.Tables[0].Columns[j].ColumnName != "GRANDTOTAL")
                            {
                                if (ds.Tables[0].Rows[i][j].ToString() == "GRANDTOTAL" || ds.Tables[0].Rows[i][j].ToString() == "AVAILABILITY")
                                {
                                    blnGrndTotal = true;
                                }
                                else
                                {
                                    oStringBuilder.Append(ds.Tables[0].Rows[i][j].ToString().PadRight(45, ' ').Substring(0, 45));
                                }
                            }
                        }
                        else if (!isSrno)
                        {
                            if (isColumnHeader && ds.Tables[0].Columns[j].ColumnName != "SL")
                            {
                                oStringBuilder.Append(ds.Tables[0].Rows[i][j].ToString().PadRight(45, ' ').Substring(0, 45));
                            }

                            // Same rule as above, but the "SL" column is also skipped.
                            if (!isSrno && !isColumnHeader && ds.Tables[0].Columns[j].ColumnName != "SL" && ds.Tables[0].Columns[j].ColumnName != "GRANDTOTAL")
                            {
                                if (ds.Tables[0].Rows[i][j].ToString() == "GRANDTOTAL" || ds.Tables[0].Rows[i][j].ToString() == "AVAILABILITY")
                                {
                                    blnGrndTotal = true;
                                }
                                else
                                {
                                    oStringBuilder.Append(ds.Tables[0].Rows[i][j].ToString().PadRight(45, ' ').Substring(0, 45));
                                }
                            }
                        }
                    }
                }
                oStringBuilder.Append("\r\n");
            }
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export To Text Function, After Creating StringBuilder Object";
        }
        catch (System.Data.Odbc.OdbcException oE)
        {
            
            Response.Write("GetCustomerSalesman Function " + oE.ToString());
        }
        return oStringBuilder.ToString();
    }

    /// <summary>
    /// Builds HTML table markup from Tables[0]. CreateExcel saves this markup with an .xls
    /// extension, and btnExcel_Click sends it as an .html download. Column and row rules match
    /// Export_To_Text, and cell values are inserted as given with no escaping. Only OdbcException
    /// is caught.
    /// </summary>
    public string Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        System.Text.StringBuilder oStringBuilder = null;
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            // Every title cell spans this many columns so it is centered across the whole data
            // table.
            int colspanCount = oDS.Tables[0].Columns.Count;
            System.IO.StringWriter oStringWriter = new System.IO.StringWriter();
            new System.Web.UI.HtmlTextWriter(oStringWriter);
            oStringBuilder = new System.Text.StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            // Without headers, the data rows go straight into this bare table.
            oStringBuilder.Append("<table>");
            if (isColumnHeader)
            {
                // With headers, the bare opening tag is removed again, because the title block
                // opens its own table and then a separate bordered data table.
                oStringBuilder.Replace("<table>", "");
                oStringBuilder.Append("<table><tr><TD align=center colspan=" + colspanCount + "> <FONT face=\"Verdana\" color=\"green\" size=\"4\">" + CName + "</FONT>");
                oStringBuilder.Append("</TD></tr>");
                // Replace Report Title
                oStringBuilder.Append("<tr><TD align=center colspan=" + colspanCount + "> <FONT face=\"Verdana\" color=\"Navy\" size=\"2\">" + ReportTitle + "</FONT>");
                oStringBuilder.Append("</TD></tr>");

                // Replace Control Names
                oStringBuilder.Append("<tr><TD align=center colspan=" + colspanCount + "> <FONT face=\"Verdana\" color=\"Navy\" size=\"2\">" + Control + "</FONT>");
                oStringBuilder.Append("</TD></tr>");

                // Replace WC Description
                oStringBuilder.Append("<tr><TD align=center colspan=" + colspanCount + "> <FONT face=\"Verdana\" color=\"Magenta\" size=\"2\">" + WC + "</FONT>");
                oStringBuilder.Append("</TD></tr>");

                // Replace Criteria
                oStringBuilder.Append("<tr><TD align=center colspan=" + colspanCount + "> <FONT face=\"Verdana\" color=\"Magenta\" size=\"2\">" + Criteria + "</FONT>");
                oStringBuilder.Append("</TD></tr></table>");

                oStringBuilder.Append("<table border=\"1\" bordercolor=\"#CC9966\">");


                // Header start
                oStringBuilder.Append("<tr style=\"color:#FFFFFF;background-color:#45B0E3;font-weight:bold;\">");
                // Writes one header cell per column name, leaving out "SL" when isSrno is false.
                for (int j = 0; j <= oDS.Tables[0].Columns.Count - 1; j++)
                {
                    if (isSrno)
                    {
                        if (isColumnHeader)
                        {
                            oStringBuilder.Append("<td style=\"font-family:Verdana;font-size:10pt;\"> " + oDS.Tables[0].Columns[j].ColumnName.ToString() + " </td>");
                        }
                    }
                    else if (!isSrno)
                    {
                        if (isColumnHeader && oDS.Tables[0].Columns[j].ColumnName != "SL")
                        {
                            oStringBuilder.Append("<td style=\"font-family:Verdana;font-size:10pt;\"> " + oDS.Tables[0].Columns[j].ColumnName.ToString() + " </td>");
                        }
                    }
                }
                oStringBuilder.Append("</tr>");
                //Header End
            }


            for (int i = 0; i <= oDS.Tables[0].Rows.Count - 1; i++)
            {
                // If Grand Total or Availability ignore
                bool blnGrndTotal = false;
                // Every row gets a tr, even when all its cells are skipped, so empty rows can
                // appear.
                oStringBuilder.Append("<tr style=\"font-family:Verdana;font-size:8pt;\">");

                for (int j = 0; j <= oDS.Tables[0].Columns.Count - 1; j++)
                {
                    if (blnGrndTotal == false)
                    {

                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                oStringBuilder.Append("<td>" + oDS.Tables[0].Rows[i][j].ToString() + "</td>");
                            }
                        }
                        if (isSrno && !isColumnHeader && oDS.Tables[0].Columns[j].ColumnName != "GRANDTOTAL")
                        {
                            // A cell whose value is exactly "GRANDTOTAL" or "AVAILABILITY" stops
                            // output for the rest of the row; cells before it are kept.
                            if (oDS.Tables[0].Rows[i][j].ToString() == "GRANDTOTAL" || oDS.Tables[0].Rows[i][j].ToString() == "AVAILABILITY")
                            {
                                blnGrndTotal = true;
                            }
                            else
                            {
                                oStringBuilder.Append("<td>" + oDS.Tables[0].Rows[i][j].ToString() + "</td>");
                            }
                        }
                        else if (!isSrno)
                        {
                            if (isColumnHeader && oDS.Tables[0].Columns[j].ColumnName != "SL")
                            {
                                oStringBuilder.Append("<td>" + oDS.Tables[0].Rows[i][j].ToString() + "</td>");
                            }
                        }
                        // Without headers or serial numbers, both the "SL" and "GRANDTOTAL"
                        // columns are skipped, along with the row cut-off rule.
                        if (!isSrno && !isColumnHeader && oDS.Tables[0].Columns[j].ColumnName != "SL" && oDS.Tables[0].Columns[j].ColumnName != "GRANDTOTAL")
                        {
                            if (oDS.Tables[0].Rows[i][j].ToString() == "GRANDTOTAL" || oDS.Tables[0].Rows[i][j].ToString() == "AVAILABILITY")
                            {
                                blnGrndTotal = true;
                            }
                            else
                            {

                                oStringBuilder.Append("<td>" + oDS.Tables[0].Rows[i][j].ToString() + "</td>");

                            }
                        }
                    }
                }
                oStringBuilder.Append("</tr>");
            }
            // Closes the data table in both modes: the bordered one or the bare one opened at the
            // start.
            oStringBuilder.Append("</table>");

            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }

        catch (System.Data.Odbc.OdbcException oE)
        {
           
            Response.Write("GetCustomerSalesman Function " + oE.ToString());
        }
        return oStringBuilder.ToString();
    }

    /// <summary>
    /// Builds CSV text from one DataTable. With headers it writes five title lines shifted by
    /// leading commas and a header line of column names. Data cells pass through Export.CsvField,
    /// but header names are written as they are. Header lines end in "\n" and data rows in "\r\n".
    /// </summary>
    public string Export_to_CSV(string CName, string ReportTitle, string Control, string WC, string Criteria, DataTable dt, bool isColumnHeader, bool isSrno)
    {

        System.Text.StringBuilder oStringBuilder = null;

        try
        {
            oStringBuilder = new System.Text.StringBuilder();
            int colspanCount = dt.Columns.Count;

            if (isColumnHeader)
            {
                // The titles are shifted right by a third of the column count using integer
                // division: 7 columns give 2 commas, so a line reads ",,Title".
                int repeatColspan = Convert.ToInt32(colspanCount / 3);
                string strColspan = "";
                for (int i = 0; i < repeatColspan; i++)
                {
                    strColspan = strColspan + ",";

                }
                oStringBuilder.Append(strColspan + CName);
                oStringBuilder.Append("\n");
                oStringBuilder.Append(strColspan + ReportTitle);
                oStringBuilder.Append("\n");
                oStringBuilder.Append(strColspan + Control);
                oStringBuilder.Append("\n");
                oStringBuilder.Append(strColspan + WC);
                oStringBuilder.Append("\n");
                oStringBuilder.Append(strColspan + Criteria);
                oStringBuilder.Append("\n");

                for (int j = 0; j <= dt.Columns.Count - 1; j++)
                {
                    if (isSrno)
                    {
                        if (isColumnHeader)
                        {
                            oStringBuilder.Append(dt.Columns[j].ToString());
                            oStringBuilder.Append(",");
                        }
                    }
                    else if (!isSrno)
                    {
                        if (isColumnHeader && dt.Columns[j].ColumnName != "SL")
                        {
                            oStringBuilder.Append(dt.Columns[j].ToString());
                            oStringBuilder.Append(",");
                        }
                    }
                }
                // Drops the last character, meant to be the comma after the final column name; if
                // no column name was written, the "\n" of the previous title line is dropped
                // instead.
                oStringBuilder.Remove(oStringBuilder.Length - 1, 1);

                oStringBuilder.Append("\n");
            }

            for (int i = 0; i <= dt.Rows.Count - 1; i++)
            {
                bool blnGrndTotal = false;
                for (int j = 0; j <= dt.Columns.Count - 1; j++)
                {
                    if (blnGrndTotal == false)
                    {
                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                // Cell text goes through Export.CsvField before it is appended;
                                // the comma separator follows.
                                oStringBuilder.Append(Export.CsvField(dt.Rows[i][j].ToString()));
                                oStringBuilder.Append(",");
                            }
                        }
                        // Rows are cut at "GRANDTOTAL" or "AVAILABILITY" values in the same way as
                        // in the other builders.
                        if (isSrno && !isColumnHeader && dt.Columns[j].ColumnName != "GRANDTOTAL")
                        {
                            if (dt.Rows[i][j].ToString() == "GRANDTOTAL" || dt.Rows[i][j].ToString() == "AVAILABILITY")
                            {
                                blnGrndTotal = true;
                            }
                            else
                            {
                                oStringBuilder.Append(Export.CsvField(dt.Rows[i][j].ToString()));
                                oStringBuilder.Append(",");
                            }
                        }
                        else if (!isSrno)
                        {
                            if (isColumnHeader && dt.Columns[j].ColumnName != "SL")
                            {
                                oStringBuilder.Append(Export.CsvField(dt.Rows[i][j].ToString()));
                                oStringBuilder.Append(",");
                            }
                        }
                        // Without headers or serial numbers, both the "SL" and "GRANDTOTAL"
                        // columns are left out.
                        if (!isSrno && !isColumnHeader && dt.Columns[j].ColumnName != "SL" && dt.Columns[j].ColumnName != "GRANDTOTAL")
                        {
                            if (dt.Rows[i][j].ToString() == "GRANDTOTAL" || dt.Rows[i][j].ToString() == "AVAILABILITY")
                            {
                                blnGrndTotal = true;
                            }
                            else
                            {
                                oStringBuilder.Append(Export.CsvField(dt.Rows[i][j].ToString()));
                                oStringBuilder.Append(",");
                            }
                        }
                    }
                }
                // Removes the trailing comma before ending the row; if the row wrote no cells, the
                // character removed is the end of the previous line instead.
                if (oStringBuilder.Length > 0)
                {
                    oStringBuilder.Remove(oStringBuilder.Length - 1, 1);
                    oStringBuilder.Append("\r\n");
                }
            }
        }
        catch (System.Data.Odbc.OdbcException oE)
        {
           
            Response.Write("Inside createTextFile() " + oE.ToString());
        }
        return oStringBuilder.ToString();
    }

    /// <summary>
    /// Clears the query, the message, the grid and the stored result, so later export clicks find
    /// nothing in Session["Id"].
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        txtQuery.Text = "";
        lblMessage.Text = "";
        dSet = null;
        Session["Id"] = dSet;
        dgOutput.DataSource = null;
        dgOutput.DataBind();

    }

    /// <summary>
    /// Runs the normal execute path in the same request with the flag set, so the result goes to
    /// CreateExcel instead of the grid and Session["Id"] is not updated.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        IsDirectExport = true;
        // The sender and arguments are not read by btnExecute_Click, so passing null is enough.
        btnExecute_Click(null, null);
    }

    /// <summary>
    /// Writes the DataSet as HTML table markup into an .xls file next to the page. When the setting
    /// allows, it converts the file in place through Excel. It then opens the file in a new browser
    /// window. It is called inside the inner try of btnExecute_Click, so its errors appear in
    /// lblMessage.
    /// </summary>
    public void CreateExcel(DataSet ds, string Excel)
    {
        string attachment = "";
        // The timestamp has whole seconds and a 12-hour clock, so two exports in the same second
        // get the same name.
        string fileName = "Report" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        string fileUrl = string.Empty;
        string DesFileName = fileName + ".xls";
        fileUrl = Server.MapPath(DesFileName);

        // An existing file with the same name is deleted first, because AppendText below would
        // otherwise add to it.
        if (System.IO.File.Exists(fileUrl))
        {
            System.IO.File.Delete(fileUrl);
        }
        System.IO.StringWriter oStringWriter = new System.IO.StringWriter();
        new System.Web.UI.HtmlTextWriter(oStringWriter);
        // Headers and the serial column are always on for this path, whatever the checkboxes say.
        attachment = Export_Master_Excel("", "", "", "", "", ds, true, true);
        StreamWriter sw = System.IO.File.AppendText(fileUrl);
        sw.WriteLine(attachment);
        sw.Close();

        // Convert.ToBoolean accepts only "True" or "False"; any other setting value throws
        // FormatException, which btnExecute_Click shows as the message, and it clears the stored
        // result.
        bool UseExcelObject = Convert.ToBoolean(Excel);

        if (UseExcelObject)
        {
            // Rewrites the HTML file as a real workbook at the same path, so the link opened below
            // still works.
            SaveAsExcel(fileUrl);
        }
        // The window is opened by relative file name, which matches the folder that MapPath chose
        // above.
        string script = "<script language=JavaScript>window.open('" + DesFileName + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
        }
    }

    /// <summary>
    /// Uses Excel through COM interop to open the HTML file and save it over the same path as a
    /// normal workbook. Alerts are turned off only around SaveAs, so Excel does not stop to ask
    /// about replacing the file.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        //initialize Excelapplication
        Excel.Application oXL = new Excel.ApplicationClass();
        oXL.SheetsInNewWorkbook = 1;
        // Type.Missing fills the optional COM parameters so that Excel uses its defaults.
        Excel.Workbook oWB = oXL.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

        oXL.DisplayAlerts = false;
        // xlWorkbookNormal sets the binary workbook format; xlLocalSessionChanges accepts local
        // changes if there is a conflict.
        oWB.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        oXL.DisplayAlerts = true;
        // Closes the workbook and saves changes to the same path.
        oWB.Close(true, strFilePath, Type.Missing);

        oXL.Workbooks.Close();
        // Quits the Excel process that this method started.
        oXL.Quit();
    }

    /// <summary>
    /// Appends one CSV line per call to a daily log file in the folder stored in the session. It is
    /// called before a query runs and again on query errors. If the session path is missing,
    /// Path.Combine throws and the error reaches the caller's outer catch.
    /// </summary>
    private void WriteQueryLog(string Type, string Message)
    {
        logFilePath = (string)Session["QueryExecuterLogPath"];
        query = txtQuery.Text.ToLower();
        ipaddress = Request.ServerVariables["REMOTE_ADDR"];

        // A loopback or missing client address is replaced with the server's own address; the loop
        // keeps the last entry of the host's address list.
        if (ipaddress == "127.0.0.1" || ipaddress == null || ipaddress == "")
        {
            strHostName = System.Net.Dns.GetHostName();
            System.Net.IPHostEntry ipEntry = System.Net.Dns.GetHostByName(strHostName);
            System.Net.IPAddress[] address = ipEntry.AddressList;
            for (int i = 0; i < address.Length; i++)
            {
                ipaddress = address[i].ToString();
            }
        }

        string strNAME = "";
        string strNewLine = "";
        // One file per day, named with an eight-digit yyyyMMdd date.
        logFile = "QueryExecuterLog_" + DateTime.Now.ToString("yyyyMMdd") + ".csv";

        string logFilepath = System.IO.Path.Combine(logFilePath, logFile);
        // The header row is written only when the day's file is first created.
        if (!System.IO.File.Exists(logFilepath))
        {
            System.IO.StreamWriter swFile1 = new System.IO.StreamWriter(logFilepath, true);
            //Write Headline
            strNAME = "DateTimeStamp,UserName,IPAddress,Type,Message";
            swFile1.Write(strNAME);
            swFile1.Write(swFile1.NewLine);
            swFile1.Close();
        }

        System.IO.StreamWriter swFile = new System.IO.StreamWriter(logFilepath, true);
        //Write Data
        strNAME = "\"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\",\"" + Session["UserName"] + "\",\"" + ipaddress + "\",\"" + Type + "\",\"" + Message + "\"";
        swFile.Write(strNAME);
        swFile.Write(swFile.NewLine);
        swFile.Close();
    }
}

/*
 * Runs SQL typed into a web page against the database named in app settings, shows the result in a
 * grid, and exports it as HTML, Excel, CSV or plain text. Page_Load checks access on the first
 * request using session flags and a user-type lookup, and stores the log folder path in session.
 * btnExecute_Click screens the text against a keyword list, then fills a DataSet either through a
 * data adapter (text starting with SELECT) or through a reader copied into a DataTable. The result
 * is then bound to the grid and kept in Session["Id"], or passed to CreateExcel and SaveAsExcel
 * when btnExportExcel_Click has set IsDirectExport. btnExcel_Click exports the stored result on a
 * later postback, and WriteQueryLog appends each query and error to a daily CSV file.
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
using System.Xml.Linq;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using Excel = Microsoft.Office.Interop.Excel;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

/// <summary>
/// ASP.NET builds a new page instance for each request, so every field here starts fresh on each
/// postback. Only Session carries the result, the log path and the access flag between requests.
/// </summary>
public class QueryExecuter : System.Web.UI.Page
{
    string query = "";
    string strQuery = "";

    string ipaddress = "";

    string strHostName = "";
    /// <summary>
    /// Page_Load sets this on the first request to the IMPORTPATH setting plus the log folder and a
    /// trailing backslash. WriteQueryLog rereads it from session because later postbacks skip that
    /// setup.
    /// </summary>
    string logFilePath = "";
    string logFile = "";
    /// <summary>
    /// This is used only for WriteToLog in the outer catch blocks. CSV cell formatting goes through
    /// the static Export.CsvField instead.
    /// </summary>
    Export exp = new Export();

    private string connectionString;
    private SqlConnection sqlConn;
    private SqlCommand sqlCmd;
    private DataSet dSet;
    /// <summary>
    /// Only btnExportExcel_Click sets this, and only for the current request. Because fields reset
    /// on every request, it is false on every other postback.
    /// </summary>
    private bool IsDirectExport = false;

    protected TextBox txtQuery;
    protected Button btnExecute;
    protected Button btnExportExcel;
    protected Button btnClear;
    /// <summary>
    /// Passed to the exporters as isSrno. When it is unchecked, a column named SL is left out of
    /// the headers and rows.
    /// </summary>
    protected CheckBox chkSrNo;
    /// <summary>
    /// Passed to the exporters as isColumnHeader. When it is unchecked, the GRANDTOTAL/AVAILABILITY
    /// row cut-off and the GRANDTOTAL column filter apply instead.
    /// </summary>
    protected CheckBox chkColHead;
    /// <summary>
    /// The selected index picks the download format in btnExcel_Click: 0 HTML, 1 xls, 2 CSV, 3
    /// text.
    /// </summary>
    protected DropDownList cmbFormat;
    protected Button btnExcel;
    protected TextBox txtsize;
    protected HtmlTable tblQueryExecuter;
    protected Label lblMessage;
    protected DataGrid dgOutput;
    protected HtmlForm form1;

    /// <summary>
    /// Runs on every request, before any click handler. The connection string is read each time
    /// because btnExecute_Click depends on it. The access check and log path setup run only on the
    /// first, non-postback request.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            connectionString = ConfigurationManager.AppSettings["SqlConnectionString"];
            sqlConn = new SqlConnection(connectionString);
            lblMessage.Text = "";
            if (!Page.IsPostBack)
            {
                Boolean flag = false;
                    // The session flag must be true to enter. Convert.ToBoolean turns a missing
                    // (null) entry into false, which sends the user to the login page below.
                    flag = Convert.ToBoolean(Session["PageAccessDenied"]);
                if (flag)
                {
                    // When the flag is set but no user id is in session, the form table is hidden
                    // and only the message is shown.
                    if (Session["UserId"] == null)
                    {
                        lblMessage.Font.Size = 12;
                        lblMessage.Text = "You Do not have access to this page.";
                        tblQueryExecuter.Visible = false;
                    }
                    else
                    {

                        sqlConn.Open();
                        SqlCommand cmdTatus = new SqlCommand("select type from usermaster where id = @id", sqlConn);
                        cmdTatus.Parameters.AddWithValue("@id", (string)Session["UserId"]);
                        // If no usermaster row matches, the scalar is null and ToString throws.
                        // Control then passes to the catch below, which logs the error and hides
                        // the form.
                        string type = cmdTatus.ExecuteScalar().ToString();
                        // Only user types "0" and "1" may use the page. Any other value, including
                        // an empty one, hides the form and leaves the log path unset.
                        if ((type == "0" || type == "1") == false)
                        {
                            lblMessage.Font.Size = 12;
                            lblMessage.Text = "You Do not have access to this page.";
                            tblQueryExecuter.Visible = false;
                        }
                        else
                        {
                            // The IMPORTPATH setting is the base folder. A QueryExecuterLog
                            // subfolder is created under it on first use, because the log writer
                            // opens files there without checking the folder.
                            SqlCommand sqlComPath = new SqlCommand("select name from settings where id='IMPORTPATH'", sqlConn);
                            logFilePath = sqlComPath.ExecuteScalar().ToString();
                            if (!Directory.Exists(Path.Combine(logFilePath, "QueryExecuterLog")))
                            {
                                Directory.CreateDirectory(Path.Combine(logFilePath, "QueryExecuterLog"));
                            }

                            // Appends the folder name and a trailing backslash. For example, a
                            // base of C:\Data becomes C:\Data\QueryExecuterLog\, and WriteQueryLog
                            // then combines the daily file name onto it.
                            logFilePath += "\\" + "QueryExecuterLog" + "\\";

                            // Kept in session because later postbacks skip this block, and the
                            // field starts empty on each request.
                            Session["QueryExecuterLogPath"] = logFilePath;
                        }

                        sqlConn.Close();
                    }
                    // Resets the flag after this first load. A fresh, non-postback visit therefore
                    // redirects to login unless something sets the flag again, while postbacks on
                    // this page are unaffected.
                    Session["PageAccessDenied"] = false;
                }
                else
                {
                    // Redirect with endResponse false, followed by CompleteRequest, ends the
                    // request without a thread abort. The remaining Page_Load code still runs,
                    // which here is only the finally block.
                    Response.Redirect("DynamicLogin.html", false);
                    Context.ApplicationInstance.CompleteRequest();
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure during the gate, such as a missing setting or a missing user row, hides
            // the form rather than leaving the controls usable.
            exp.WriteToLog("QueryExecuter.aspx.cs :Page_Load ", ex.ToString());
            tblQueryExecuter.Visible = false;
        }
        finally
        {
            // Closes the connection that the user-type branch opened if an exception left it open.
            // The other paths never open it.
            if (sqlConn.State == ConnectionState.Open)
                sqlConn.Close();
       }
    }
    /// <summary>
    /// Logs the raw query text first, so blocked and failing queries are recorded too. It then
    /// reads USEEXCELOBJECT, screens the text, runs it, and leaves the result in dSet and
    /// Session["Id"] for binding or export.
    /// </summary>
    protected void btnExecute_Click(object sender, EventArgs e)
    {
        try
        {
            //To write QueryExecuter into log file
            WriteQueryLog("Query", txtQuery.Text.Trim());

            // Replaces the connection object built by Page_Load on this same request.
            // connectionString is already set because Page_Load runs before postback event
            // handlers.
            sqlConn = new SqlConnection(connectionString);
            sqlConn.Open();
            string EXCELOBJECT = "0";
            SqlCommand sqlCmd = new SqlCommand("select name from settings where id='USEEXCELOBJECT'", sqlConn);
            // This setting value is handed to CreateExcel as its second argument on the direct
            // export paths.
            EXCELOBJECT = sqlCmd.ExecuteScalar().ToString();
            // Keywords that block a query. The first check matches them as whole tokens, and the
            // second check, used for text not starting with SELECT, matches them as any substring.
            String[] cmdname = { "INSERT", "UPDATE", "DELETE", "ALTER", "MERGE", "LOCK TABLECALL", "EXPLAIN PLAN", "CREATE", "TRUNCATE", "RENAME", "DROP" };
            dSet = new DataSet();
            Boolean QryExClBt=false;
            foreach (var str in cmdname)
            {

                // Uppercases the text, blanks out single-quoted literals, then splits on runs of
                // non-word characters. For example, select * from t where a='drop' yields SELECT,
                // FROM, T, WHERE, A and a trailing empty piece, so the quoted DROP does not block
                // it.
                String[] substrings = Regex.Split(Regex.Replace(txtQuery.Text.ToUpper(), "'[^']*'", " "), @"\W+");
                for(int i=0;i<substrings.Length;i++) 
                {

                    // Matches exact tokens only. break leaves just the inner loop; the outer loop
                    // continues, but the flag stays true.
                    if (substrings[i] == str.ToString())
                    {                       
                        QryExClBt = true;
                        break;
                    }
                }
            }
            // A blocked query is not run and no error entry is written. The earlier "Query" log
            // entry still records the attempt.
            if (QryExClBt == true)
            {
                lblMessage.Font.Size = 10;
                lblMessage.Text = "You Do not have access to this Query";
            }
            else 
            {
                // Text starting with SELECT goes through a data adapter. The adapter adds one
                // table per result set, so a batch can produce several tables, but the exports
                // read only the first.
                if (txtQuery.Text.Trim().StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        SqlDataAdapter dscmd = new SqlDataAdapter(txtQuery.Text, sqlConn);
                        // A timeout of 0 means no command timeout, so a long query runs until it
                        // completes and holds the request until then.
                        dscmd.SelectCommand.CommandTimeout = 0;
                        dscmd.Fill(dSet);

                        if (IsDirectExport)
                        {
                            CreateExcel(dSet, EXCELOBJECT);
                        }
                        else
                        {
                            // When no result set comes back, Fill adds no table. In that case only
                            // the message is shown and Session["Id"] keeps whatever it held
                            // before.
                            if (dSet.Tables.Count > 0)
                            {
                                // Stored for btnExcel_Click, which reads Tables[0] from it on a
                                // later postback.
                                Session["Id"] = dSet;
                                dgOutput.DataSource = dSet;
                                dgOutput.DataBind();
                            }
                            else
                            {
                                lblMessage.Text = "No Data to bind";
                            }
                        }
                    }
                    catch(Exception er)
                    {
                        // A SQL error is logged and shown to the user, and the stored result is
                        // cleared, so a later export click finds no data instead of the previous
                        // result.
                        WriteQueryLog("Error",er.Message);
                        lblMessage.Text = er.Message;
                        dSet = null;
                        Session["Id"] = dSet;
                        dgOutput.DataSource = null;
                        dgOutput.DataBind();
                    }
                }
                else
                {
                    // Text that does not start with SELECT, such as a batch beginning with WITH or
                    // EXEC, gets a substring check. Any keyword anywhere in the uppercased text
                    // blocks it, including inside identifiers or literals; for example, a column
                    // named CREATEDON contains CREATE.
                    Boolean foundCmd = false;
                    try
                    {
                        foreach (var str in cmdname)
                        {
                            if (txtQuery.Text.Trim().ToUpper().Contains(str.ToString()))
                            {
                                foundCmd = true;

                            }
                        }
                        if (foundCmd == true)
                        {
                            lblMessage.Font.Size = 10;
                            lblMessage.Text = "You Do not have access to this Query";
                        }
                        else
                        {
                            // Runs through a reader rather than an adapter, so only the first
                            // result set is copied into a DataTable.
                            SqlCommand sqlComExec = new SqlCommand(txtQuery.Text, sqlConn);
                            sqlComExec.CommandTimeout = 0;
                            SqlDataReader dataReader = sqlComExec.ExecuteReader();
                            // Create the struct of table.. 
                            DataTable dataTableSchema = dataReader.GetSchemaTable();
                            DataTable dtOut = new DataTable();

                            // GetSchemaTable returns null when the command returns no columns. In
                            // that case nothing is stored or bound and no message is set.
                            if (dataTableSchema != null)
                            {
                                for (int i = 0; i < dataTableSchema.Rows.Count; i++)
                                {
                                    // create the Columns.. 
                                    DataRow dataRow = dataTableSchema.Rows[i];
                                    // Each schema row describes one result column, and its name
                                    // and CLR type build a matching DataColumn. Duplicate column
                                    // names from the query make Add throw, and the catch below
                                    // reports that as the message.
                                    string columnName = (string)dataRow["ColumnName"];
                                    DataColumn column = new DataColumn(columnName, (Type)dataRow["DataType"]);
                                    dtOut.Columns.Add(column);
                                }
                                dSet.Tables.Add(dtOut);
                                while (dataReader.Read())
                                {
                                    DataRow dataRow = dtOut.NewRow();
                                    // Copies values by ordinal. The ordinals line up because the
                                    // columns were added in schema row order.
                                    for (int i = 0; i < dataReader.FieldCount; i++)
                                    {
                                        dataRow[i] = dataReader.GetValue(i);
                                    }

                                    dtOut.Rows.Add(dataRow);
                                }

                                if (dtOut != null)
                                {
                                    if (IsDirectExport)
                                    {
                                        CreateExcel(dSet, EXCELOBJECT);
                                    }
                                    else
                                    {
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
                            // Closes the reader on the success path. The connection itself is
                            // closed in the outer finally.
                            dataReader.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Handles errors in the same way as the SELECT branch: the error is logged
                        // and shown, and both the grid and the stored result are cleared.
                        WriteQueryLog("Error", ex.Message);
                        lblMessage.Text = ex.Message;
                        dSet = null;
                        Session["Id"] = dSet;
                        dgOutput.DataSource = null;
                        dgOutput.DataBind();
                    }

                }
            }
        }
        catch (Exception ex)
        {
            // Failures outside the inner try blocks go to the shared log only and show the user no
            // message. Examples are a missing USEEXCELOBJECT setting or a failure inside
            // WriteQueryLog.
            exp.WriteToLog("QueryExecuter.aspx.cs :btnExecute ", ex.ToString());
        }
        finally
        {
            // Reached on every path, including the blocked-query path, which opened the connection
            // to read USEEXCELOBJECT.
            if (sqlConn.State == ConnectionState.Open)
                sqlConn.Close();
        }
    }
    /// <summary>
    /// Exports the result saved in Session["Id"] by the last run. When no result is saved, the
    /// click does nothing. The xls option sends the same HTML markup as the HTML option, only under
    /// a different name and content type.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string filename = "Report";

        if (Session["Id"] != null)
        {
            if (cmbFormat.SelectedIndex == 0)
            {
                // Clear drops the page markup already buffered, so only the export is sent.
                // Response.End then stops the rest of the page from rendering.
                Response.Clear();
                Response.AddHeader("content-disposition", "attachment;filename=" + filename + ".html");
                Response.Charset = "";
                Response.ContentType = "application/html";
                string data = "";
                DataSet oDS = (DataSet)Session["Id"];
                DataTable oDT = oDS.Tables[0];
                // The five title strings are empty, so when column headers are on, the title rows
                // are empty cells above the data.
                data = Export_Master_Excel("", "", "", "", "", oDS, chkColHead.Checked, chkSrNo.Checked);
                Response.Write(data);
                Response.End();

            }
            else if (cmbFormat.SelectedIndex == 1)
            {
                Response.Clear();
                Response.AddHeader("content-disposition", "attachment;filename=" + filename + ".xls");
                Response.Charset = "";
                Response.ContentType = "application/ms-excel";

                string data = "";
                DataSet oDS = (DataSet)Session["Id"];
                DataTable oDT = oDS.Tables[0];
                data = Export_Master_Excel("", "", "", "", "", oDS, chkColHead.Checked, chkSrNo.Checked);
                Response.Write(data);
                Response.End();

            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                Response.Clear();
                Response.AddHeader("content-disposition", "attachment;filename=" + filename + ".csv");
                Response.Charset = "";
                Response.ContentType = "application/vnd.csv";

                string data = "";

                DataSet oDS = (DataSet)Session["Id"];
                DataTable oDT = oDS.Tables[0];
                // The CSV export takes only the first DataTable of the saved result.
                data = Export_to_CSV("", "", "", "", "", oDT, chkColHead.Checked, chkSrNo.Checked);
                Response.Write(data);
                Response.End();
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                Response.Clear();
                Response.AddHeader("content-disposition", "attachment;filename=" + filename + ".txt");
                Response.Charset = "";
                Response.ContentType = "application/vnd.text";

                string data = "";
                // The text export reads Tables[0] of the saved DataSet inside Export_To_Text.
                data = Export_To_Text("", "", "", "", "", ((DataSet)Session["Id"]), chkColHead.Checked, chkSrNo.Checked);
                Response.Write(data);
                Response.End();
            }
        }
    }
    /************************** Export Function Begin **********************/
    //Conv Function
    public string conv(String htmlString, String htmlString1)
    {
        // ErrorLocation and ErrorPosition in session record progress through the export functions
        // and are overwritten at each step.
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Conv Function ";

        StringBuilder strCont = null;

        try
        {
            HttpContext.Current.Session["ErrorPosition"] = "Start Converting HTML Format into Excel Format";

            // Drops the second string's closing tag so that rows from the first can be appended
            // before the one closing tag added at the end.
            htmlString1 = htmlString1.Replace("</table>", "");

            htmlString = htmlString.Replace("\r\n", "");
            htmlString = htmlString.Replace("</tr>", "</tr>\r\n");
            // Each row now ends its own line, and . does not cross newlines. This pattern
            // therefore removes everything from <table up to the end of the first row, meaning the
            // opening tag and the header row.
            var reg = new System.Text.RegularExpressions.Regex("(<table).*(</tr>)",
            System.Text.RegularExpressions.RegexOptions.Multiline);

            htmlString = reg.Replace(htmlString, "");

            htmlString = htmlString.Replace("<table", "");
            htmlString = htmlString.Replace("</table>", "");
            htmlString = reg.Replace(htmlString, "");

            strCont = new StringBuilder();
            strCont.Append(htmlString1);
            strCont.Append(htmlString);
            strCont.Append("</table>");

            HttpContext.Current.Session["ErrorPosition"] = "Completed Converting HTML Format into Excel Format";
        }
        catch (System.Data.Odbc.OdbcException er)
        {
            Response.Write("Export Class, Conv Function " + er.ToString());
        }
        return strCont.ToString();

    }

    //Export To Text Function
    public string Export_To_Text(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet ds, bool isColumnHeader, bool isSrno)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export To Text Function Begin";

        StringBuilder strContent = new StringBuilder();
        try
        {
            HttpContext.Current.Session["ErrorPosition"] = "After Creating StringBuilder Object";

            if (isColumnHeader)
            {
                // PadLeft to (width + length) / 2 centres the text in a notional width of 30 per
                // column. For example, 4 columns and a 10-character name give (120 + 10) / 2 = 65
                // total, so 55 leading spaces.
                strContent.Append(CName.PadLeft(((ds.Tables[0].Columns.Count * 30) + CName.Length) / 2, ' '));
                strContent.Append("\r\n");

                strContent.Append(ReportTitle.PadLeft(((ds.Tables[0].Columns.Count * 30) + ReportTitle.Length) / 2, ' '));
                strContent.Append("\r\n");

                // The remaining three title lines use 50 per column, so they centre on a wider
                // line than the first two.
                strContent.Append(Control.PadLeft(((ds.Tables[0].Columns.Count * 50) + Control.Length) / 2, ' '));
                strContent.Append("\r\n");

                strContent.Append(WC.PadLeft(((ds.Tables[0].Columns.Count * 50) + WC.Length) / 2, ' '));
                strContent.Append("\r\n");

                strContent.Append(Criteria.PadLeft(((ds.Tables[0].Columns.Count * 50) + Criteria.Length) / 2, ' '));
                strContent.Append("\r\n");

                // The rule is 40 dashes per column. For example, 4 columns give 160 dashes under a
                // header line of 4 × 45 = 180 characters.
                strContent.Append("".PadRight(ds.Tables[0].Columns.Count * 40, '-'));
                strContent.Append("\r\n");

                // With isSrno, every column name is written. Without it, a column named SL is
                // skipped so that the header lines up with the rows, which skip SL as well.
                for (int col = 0; col <= ds.Tables[0].Columns.Count - 1; col++)
                {
                    if (isSrno)
                    {
                        if (isColumnHeader)
                        {
                            strContent.Append(ds.Tables[0].Columns[col].ToString().PadRight(45, ' '));
                        }
                    }
                    if (!isSrno)
                    {
                        if (isColumnHeader && ds.Tables[0].Columns[col].ColumnName != "SL")
                        {
                            strContent.Append(ds.Tables[0].Columns[col].ToString().PadRight(45, ' '));
                        }
                    }

                }

                strContent.Append("\r\n");
                strContent.Append("".PadRight(ds.Tables[0].Columns.Count * 40, '-'));
                strContent.Append("\r\n");
            }

            // Row cells follow four cases set by isSrno and isColumnHeader. When isColumnHeader is
            // false, a column named GRANDTOTAL is left out, and a cell whose text is GRANDTOTAL or
            // AVAILABILITY sets flag, so every later cell in that row is dropped. Without isSrno,
            // SL is also left out.
            for (int count = 0; count <= ds.Tables[0].Rows.Count - 1; count++)
            {
                bool flag = false;
                for (int col = 0; col <= ds.Tables[0].Columns.Count - 1; col++)
                {

                    if (!flag)
                    {
                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                // PadRight followed by Substring(0, 45) always gives 45
                                // characters. A 50-character value is cut to its first 45, and a
                                // 3-character value gets 42 trailing spaces.
                                strContent.Append(ds.Tables[0].Rows[count][col].ToString().PadRight(45, ' ').Substring(0, 45));
                            }
                        }
                        if (isSrno && !isColumnHeader && ds.Tables[0].Columns[col].ColumnName != "GRANDTOTAL")
                        {
                            string ch = ds.Tables[0].Rows[count][col].ToString();
                            if (ch == "GRANDTOTAL" || ch == "AVAILABILITY")
                            {
                                flag = true;

                            }
                            else
                            {
                                strContent.Append(ds.Tables[0].Rows[count][col].ToString().PadRight(45, ' ').Substring(0, 45));
                            }
                        }
                        if (!isSrno)
                        {
                            if (isColumnHeader && ds.Tables[0].Columns[col].ColumnName != "SL")
                            {
                                strContent.Append(ds.Tables[0].Rows[count][col].ToString().PadRight(45, ' ').Substring(0, 45));
                            }
                        }
                        if (!isSrno && !isColumnHeader && ds.Tables[0].Columns[col].ColumnName != "SL" && ds.Tables[0].Columns[col].ColumnName != "GRANDTOTAL")
                        {
                            string ch = ds.Tables[0].Rows[count][col].ToString();
                            if (ch == "GRANDTOTAL" || ch == "AVAILABILITY")
                            {
                                flag = true;

                            }
                            else
                            {
                                strContent.Append(ds.Tables[0].Rows[count][col].ToString().PadRight(45, ' ').Substring(0, 45));
                            }
                        }
                    }

                }

                // The line break is written even when flag dropped every cell, so such a row
                // becomes an empty line.
                strContent.Append("\r\n");
            }

            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export To Text Function, After Creating StringBuilder Object";
        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            Response.Write("GetCustomerSalesman Function " + ex.ToString());
        }

        return strContent.ToString();
    }

    //Export Master Excel Function
    public string Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {

        StringBuilder strCont = null;

        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            int totalCols = oDS.Tables[0].Columns.Count;

            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            strCont = new StringBuilder();

            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            strCont.Append("<table>");
            if (isColumnHeader)
            {
                // When headers are on, the placeholder opening tag is removed. In its place come a
                // five-row title table spanning totalCols columns, then a bordered data table that
                // starts with a styled header row.
                strCont.Replace("<table>", "");

                // colspan uses the full column count even when SL is skipped below. For example, 5
                // columns with SL left out still span 5.
                strCont.Append("<table><tr><TD align=center colspan=" + totalCols + "> <FONT face=\"Verdana\" color=\"green\" size=\"4\">" + CName + "</FONT>");
                strCont.Append("</TD></tr>");
                strCont.Append("<tr><TD align=center colspan=" + totalCols + "> <FONT face=\"Verdana\" color=\"Navy\" size=\"2\">" + ReportTitle + "</FONT>");
                strCont.Append("</TD></tr>");
                strCont.Append("<tr><TD align=center colspan=" + totalCols + "> <FONT face=\"Verdana\" color=\"Navy\" size=\"2\">" + Control + "</FONT>");
                strCont.Append("</TD></tr>");
                strCont.Append("<tr><TD align=center colspan=" + totalCols + "> <FONT face=\"Verdana\" color=\"Magenta\" size=\"2\">" + WC + "</FONT>");
                strCont.Append("</TD></tr>");
                strCont.Append("<tr><TD align=center colspan=" + totalCols + "> <FONT face=\"Verdana\" color=\"Magenta\" size=\"2\">" + Criteria + "</FONT>");
                strCont.Append("</TD></tr></table>");

                strCont.Append("<table border=\"1\" bordercolor=\"#CC9966\">");
                strCont.Append("<tr style=\"color:#FFFFFF;background-color:#45B0E3;font-weight:bold;\">");
                for (int col = 0; col <= oDS.Tables[0].Columns.Count - 1; col++)
                {
                    if (isSrno)
                    {
                        if (isColumnHeader)
                        {
                            strCont.Append("<td style=\"font-family:Verdana;font-size:10pt;\"> " + oDS.Tables[0].Columns[col].ColumnName.ToString() + " </td>");
                        }
                    }
                    if (!isSrno)
                    {
                        if (isColumnHeader && oDS.Tables[0].Columns[col].ColumnName != "SL")
                        {
                            strCont.Append("<td style=\"font-family:Verdana;font-size:10pt;\"> " + oDS.Tables[0].Columns[col].ColumnName.ToString() + " </td>");
                        }
                    }

                }
                strCont.Append("</tr>");
            }
            for (int count = 0; count <= oDS.Tables[0].Rows.Count - 1; count++)
            {
                bool flag = false;
                // Every data row gets its own tr element, even when flag drops all of its cells.
                strCont.Append("<tr style=\"font-family:Verdana;font-size:8pt;\">");
                for (int col = 0; col <= oDS.Tables[0].Columns.Count - 1; col++)
                {
                    if (!flag)
                    {
                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                strCont.Append("<td>" + oDS.Tables[0].Rows[count][col].ToString() + "</td>");
                            }
                        }
                        if (isSrno && !isColumnHeader && oDS.Tables[0].Columns[col].ColumnName != "GRANDTOTAL")
                        {
                            string ch = oDS.Tables[0].Rows[count][col].ToString();
                            if (ch == "GRANDTOTAL" || ch == "AVAILABILITY")
                            {
                                flag = true;
                            }
                            else
                            {
                                strCont.Append("<td>" + oDS.Tables[0].Rows[count][col].ToString() + "</td>");
                            }
                        }
                        if (!isSrno)
                        {
                            if (isColumnHeader && oDS.Tables[0].Columns[col].ColumnName != "SL")
                            {
                                strCont.Append("<td>" + oDS.Tables[0].Rows[count][col].ToString() + "</td>");
                            }
                        }
                        if (!isSrno && !isColumnHeader && oDS.Tables[0].Columns[col].ColumnName != "SL" && oDS.Tables[0].Columns[col].ColumnName != "GRANDTOTAL")
                        {
                            string ch = oDS.Tables[0].Rows[count][col].ToString();
                            if (ch == "GRANDTOTAL" || ch == "AVAILABILITY")
                            {
                                flag = true;
                            }
                            else
                            {
                                strCont.Append("<td>" + oDS.Tables[0].Rows[count][col].ToString() + "</td>");
                            }
                        }
                    }

                }
                strCont.Append("</tr>");
            }

            // Closes the data table in both cases: the bordered table when headers are on, or the
            // plain placeholder table when they are off.
            strCont.Append("</table>");

            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            Response.Write("GetCustomerSalesman Function " + ex.ToString());
        }

        return strCont.ToString();
    }

    //Export to CSV Function
    public string Export_to_CSV(string CName, string ReportTitle, string Control, string WC, string Criteria, DataTable dt, bool isColumnHeader, bool isSrno)
    {
        StringBuilder strContent = null;

        try
        {
            strContent = new StringBuilder();
            int i;
            if (isColumnHeader)
            {
                int totalcol = dt.Columns.Count;
                // Title lines are shifted right by one comma per three columns. For example, 7
                // columns give 7 / 3 = 2 leading commas, which places each title in the third
                // cell.
                int space_count = Convert.ToInt32(totalcol / 3);
                string dispstring = "";
                for (i = 0; i < space_count; i++)
                {
                    dispstring = dispstring + ",";

                }

                strContent.Append(dispstring + CName);
                // Title and header lines end with \n, while the data rows below end with \r\n.
                strContent.Append("\n");

                strContent.Append(dispstring + ReportTitle);
                strContent.Append("\n");

                strContent.Append(dispstring + Control);
                strContent.Append("\n");

                strContent.Append(dispstring + WC);
                strContent.Append("\n");

                strContent.Append(dispstring + Criteria);
                strContent.Append("\n");
                for (int col = 0; col <= dt.Columns.Count - 1; col++)
                {

                    if (isSrno)
                    {
                        if (isColumnHeader)
                        {
                            strContent.Append(dt.Columns[col].ToString());
                            strContent.Append(",");
                        }
                    }
                    if (!isSrno)
                    {
                        if (isColumnHeader && dt.Columns[col].ColumnName != "SL")
                        {
                            strContent.Append(dt.Columns[col].ToString());
                            strContent.Append(",");
                        }
                    }

                }
                // Drops the comma after the last header name. If no name was written, for instance
                // when the only column is SL and isSrno is off, this removes the \n that ended the
                // Criteria line instead.
                strContent.Remove(strContent.Length - 1, 1);
                strContent.Append("\n");
            }

            for (int count = 0; count <= dt.Rows.Count - 1; count++)
            {
                bool flag = false;
                for (int col = 0; col <= dt.Columns.Count - 1; col++)
                {
                    if (!flag)
                    {
                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                strContent.Append(Export.CsvField(dt.Rows[count][col].ToString()));
                                strContent.Append(",");
                            }
                        }
                        if (isSrno && !isColumnHeader && dt.Columns[col].ColumnName != "GRANDTOTAL")
                        {
                            string ch = dt.Rows[count][col].ToString();
                            if (ch == "GRANDTOTAL" || ch == "AVAILABILITY")
                            {
                                flag = true;
                            }
                            else
                            {
                                strContent.Append(Export.CsvField(dt.Rows[count][col].ToString()));
                                strContent.Append(",");
                            }
                        }
                        if (!isSrno)
                        {
                            if (isColumnHeader && dt.Columns[col].ColumnName != "SL")
                            {
                                strContent.Append(Export.CsvField(dt.Rows[count][col].ToString()));
                                strContent.Append(",");
                            }
                        }
                        if (!isSrno && !isColumnHeader && dt.Columns[col].ColumnName != "SL" && dt.Columns[col].ColumnName != "GRANDTOTAL")
                        {
                            string ch = dt.Rows[count][col].ToString();
                            if (ch == "GRANDTOTAL" || ch == "AVAILABILITY")
                            {
                                flag = true;
                            }
                            else
                            {
                                strContent.Append(Export.CsvField(dt.Rows[count][col].ToString()));
                                strContent.Append(",");
                            }
                        }
                    }

                }
                // Removes the last character, normally the row's trailing comma, before ending the
                // line. The Length check matters only when nothing has been written yet, such as
                // no header and a first row whose first cell is GRANDTOTAL; then no line break is
                // added.
                if (strContent.Length != 0)
                {
                    strContent.Remove(strContent.Length - 1, 1);
                    strContent.Append("\r\n");
                }
            }

        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            Response.Write("Inside createTextFile() " + ex.ToString());

        }

        return strContent.ToString();
    }



    /// <summary>
    /// Clears the input, the message, the grid and the saved result, so a later export click finds
    /// Session["Id"] null and does nothing.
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
    /// Runs the same screening and query path with IsDirectExport set. A successful result then
    /// goes to CreateExcel instead of the grid and is not stored in Session["Id"].
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        IsDirectExport = true;
        btnExecute_Click(null, null);
    }
    /// <summary>
    /// Writes the HTML table from Export_Master_Excel, with headers and the SL column on, to an
    /// .xls file in the page's folder. It then re-saves the file through Excel interop and opens it
    /// in a new browser window through a startup script.
    /// </summary>
    public void CreateExcel(DataSet ds, string Excel)
    {
        string excelContent;
        // The GUID appended on the next line keeps names unique even when two runs produce the
        // same timestamp text.
        string FileName = "Report" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));

        string phyloc = string.Empty;
        string tallymonth = FileName + Guid.NewGuid().ToString("N") + ".xls";
        // MapPath resolves the bare file name against the page's folder. That is the same folder
        // the relative URL passed to window.open points to, so the browser fetches the file just
        // written.
        phyloc = Server.MapPath(tallymonth);
        // AppendText below would add to an existing file, so any file with the same name is
        // removed first.
        if (File.Exists(phyloc))
        {
            File.Delete(phyloc);
        }
        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        excelContent = Export_Master_Excel("", "", "", "", "", ds, true, true);

        StreamWriter sw = File.AppendText(phyloc);
        sw.WriteLine(excelContent);
        sw.Close();
        // SaveAsExcel must finish before the script is registered, because it rewrites the file at
        // the same path in Excel's own workbook format.
        SaveAsExcel(phyloc);
        string script = "<script language=JavaScript>window.open('" + @tallymonth + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The fixed key prevents the window.open script from being registered twice in one
        // request.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
        }
    }
    /// <summary>
    /// Opens the HTML-content file in Excel and saves it over itself as xlWorkbookNormal. Alerts
    /// are turned off around SaveAs so the overwrite prompt cannot block the server process.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        Excel.Application objExcelApp = new Excel.ApplicationClass();
        Excel.Workbook objBook = null;
        try
        {
            objExcelApp.SheetsInNewWorkbook = 1;

            objBook = objExcelApp.Workbooks.Open(strFilePath,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing);

            objExcelApp.DisplayAlerts = false;

            objBook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing,
                false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            objExcelApp.DisplayAlerts = true;
            // Closing with saveChanges true writes the workbook to the same path once more before
            // all workbooks are closed.
            objBook.Close(true, strFilePath, Type.Missing);
            objExcelApp.Workbooks.Close();
        }
        finally
        {
            // Runs even after a failed Open or SaveAs, so the Excel process is always told to quit
            // and any COM references held are released.
            objExcelApp.DisplayAlerts = false;
            objExcelApp.Quit();
            // Excel that runs in this process (the interop's stand-in, no COM server) has no COM object to release.
            if (Marshal.IsComObject(objExcelApp))
            {
                if (objBook != null)
                    Marshal.ReleaseComObject(objBook);
                Marshal.ReleaseComObject(objExcelApp);
            }
        }

    }

    /// <summary>
    /// Appends one quoted CSV record per call to a daily file under the session log path, and
    /// writes the header line first when the file is new. If Session["QueryExecuterLogPath"] was
    /// never set, Path.Combine receives null and throws, and btnExecute_Click's outer catch logs
    /// that.
    /// </summary>
    private void WriteQueryLog(string Type, string Message)
    {
        logFilePath = (string)Session["QueryExecuterLogPath"];
        query = txtQuery.Text.ToLower();
        ipaddress = Request.ServerVariables["REMOTE_ADDR"];


        // For local requests (the loopback address or no address), the server's own host addresses
        // are resolved. The loop keeps the last address in the list.
        if (ipaddress == "127.0.0.1" || ipaddress == null || ipaddress == "")
        {
            strHostName = System.Net.Dns.GetHostName();
            IPHostEntry ipEntry = System.Net.Dns.GetHostByName(strHostName);
            IPAddress[] addr = ipEntry.AddressList;

            for (int i = 0; i < addr.Length; i++)
            {
                ipaddress = addr[i].ToString();
            }
        }
        string data = "";
        string s = "";


        // One file per calendar day: the QueryExecuterLog_ prefix, the date as yyyyMMdd, and a
        // .csv extension.
        logFile = "QueryExecuterLog_" + DateTime.Now.ToString("yyyyMMdd") + ".csv";
        string fullPath = Path.Combine(logFilePath, logFile);

        if (!File.Exists(fullPath))
        {
            StreamWriter sw = new StreamWriter(fullPath, true);
            data = "DateTimeStamp,UserName,IPAddress,Type,Message";
            sw.Write(data); //Writing column names
            sw.Write(sw.NewLine);
            sw.Close();
        }

        StreamWriter sw1 = new StreamWriter(fullPath, true);
        // Each field is wrapped in double quotes, in the same order as the header line: timestamp,
        // session user name, client address, entry type and message.
        s = "\"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\",\"" + (string)Session["UserName"] + "\",\"" + ipaddress + "\",\"" + Type + "\",\"" + Message + "\"";
        sw1.Write(s);
        sw1.Write(sw1.NewLine);
        sw1.Close();

    }

    protected void txtQuery_TextChanged(object sender, EventArgs e)
    {

    }
}

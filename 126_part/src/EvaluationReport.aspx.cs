/*
 * Runs a performance evaluation report for a date range and lets the user page through it and
 * export it. The search handler calls the stored procedure prPerformanceEvaluationReport over ODBC
 * and keeps the resulting DataSet in Session["PerformanceEvaluationReport"]. The grid navigation
 * handlers and the export handler read the DataSet back from there, so a search has to run first,
 * which is why export is enabled only after one. Export writes the cached data next to this page
 * as HTML, Excel, CSV or padded text and opens the file in a new browser window.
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
using Smile.net;
using System.IO;
using System.Data.Odbc;

public partial class EvaluationReport : System.Web.UI.Page
{
    /// <summary>
    /// Used both for error logging and for building the HTML/Excel export markup.
    /// </summary>
    private Export exp = new Export();
    private GenClass genObj = new GenClass();
    private string strQuery = string.Empty;
    string execStmt = string.Empty, execStmtCriteria = string.Empty;
    DataSet dsResult = new DataSet();
    DataSet ds = new DataSet();
    /// <summary>
    /// Created on every request in Page_Load; only the search opens it, and the search's finally
    /// block closes it.
    /// </summary>
    OdbcConnection odbcConn;
    int Colno;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            odbcConn = new OdbcConnection(connectionString);
            if (!Page.IsPostBack)
            {
                // Export stays disabled and the navigators stay hidden until a search fills the
                // session data.
                btnExcel.Enabled = false;
                dgCenterNav.Visible = false;
                lblSalesman.Text = genObj.getLabelName("SALESMAN");

                // Both dates default to today as day, abbreviated month and four-digit year, so an
                // untouched search covers the current day.
                txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            }
        }
        catch (Exception err)
        {

            exp.WriteToLog("EvaluationReport.aspx.cs:In Page_Load() Function", err.ToString());
        }
    }

    protected void btSearch_Click(object sender, EventArgs e)
    {

        lblErrorMsg.Text = "";
        OdbcDataAdapter adp = new OdbcDataAdapter();


        try
        {

            if (txtFromDate.Text.Trim() != "" && txtToDate.Text.Trim() != "")
            {
                // Convert.ToDateTime parses with the current culture; unparsable text throws and
                // is only logged by the catch, leaving lblErrorMsg empty. Equal dates pass, so a
                // single day is a valid range.
                if (Convert.ToDateTime(txtFromDate.Text) <= Convert.ToDateTime(txtToDate.Text.Trim()))
                {


                    execStmt = "'" + (string)Session["UserId"] + "','" + txtFromDate.Text + "','" + txtToDate.Text + "',''";
                    execStmtCriteria = "From Date:" + txtFromDate.Text + " To Date:" + txtToDate.Text;

                    odbcConn.Open();
                    dsResult = new DataSet();
                    // The ODBC call syntax binds the four ? placeholders by position, so
                    // parameters must be added in the order user id, from date, to date, filter;
                    // their names play no part in binding. The filter is an empty string here.
                    adp = new OdbcDataAdapter("{CALL prPerformanceEvaluationReport(?,?,?,?)}", odbcConn);
                    adp.SelectCommand.Parameters.AddWithValue("@UserId", Convert.ToString(Session["UserId"]));
                    adp.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
                    adp.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
                    adp.SelectCommand.Parameters.AddWithValue("@Filter", "");
                    // Zero removes the command time limit, so a long-running report query is not
                    // cut off.
                    adp.SelectCommand.CommandTimeout = 0;
                    adp.Fill(dsResult);
                    // Cached here because paging and export run on later postbacks and do not call
                    // the procedure again.
                    Session["PerformanceEvaluationReport"] = dsResult;
                    btnExcel.Enabled = true;
                    // Reset to the first page because a previous search may have left the grid on
                    // a page index the new result does not have.
                    dgReport.CurrentPageIndex = 0;
                    dgReport.DataSource = dsResult;

                    dgReport.DataBind();
                    // Items counts the rows on the bound page, so the navigators appear only when
                    // the result has at least one row.
                    if (dgReport.Items.Count > 0)
                    {
                        navigatorSetting(true);
                    }

                }
                else
                {
                    lblErrorMsg.Text = "From Date Must be less than To Date.";

                }
            }
            else
            {
                lblErrorMsg.Text = "Please select From and To Date.";
            }

        }

        catch (Exception err)
        {

            exp.WriteToLog("EvaluationReport.aspx.cs:In btSearch_Click() Function", err.ToString());

        }
        finally
        {
            // Guarded because the validation branches never open the connection.
            if (odbcConn.State == ConnectionState.Open)
            {
                odbcConn.Close();
            }
        }
    }
    /// <summary>
    /// Paging and export read the session entry cleared here, so they have no data until another
    /// search runs.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {

        Session["PerformanceEvaluationReport"] = null;
        txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
        txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
        dgReport.DataSource = null;
        dgReport.DataBind();
        navigatorSetting(false);
    }
    protected void btnExcel_Click(object sender, EventArgs e)
    {

        try
        {
            String strFilter = String.Empty;


            // The criteria text handed to the HTML/Excel export comes from ViewState and is null
            // when nothing has stored it.
            strFilter = (string)ViewState["ReportCriteria"];

            string appPath = string.Empty;

            string name = string.Empty;
            string FileType = string.Empty;
            string Loc = string.Empty;



            // The format list index picks the extension: 0 html, 1 xls, 2 csv, 3 txt. Any other
            // index leaves FileType empty, so the name ends in a bare dot and none of the writing
            // branches below runs.
            if (cmbFormat.SelectedIndex == 0)
            { FileType = "html"; }
            else if (cmbFormat.SelectedIndex == 1)
            { FileType = "xls"; }
            else if (cmbFormat.SelectedIndex == 2)
            { FileType = "csv"; }
            else if (cmbFormat.SelectedIndex == 3)
            { FileType = "txt"; }

            string strPath;

            // The name joins the user name, the report label and a yyyyMMMddhhmmss timestamp; hh
            // is a 12-hour clock, so 02:15:30 and 14:15:30 on the same day give the same name.
            strPath = (string)Session["UserName"] + "_PerformanceEvaluationReport_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + FileType;

            appPath = "Performance Evaluation Report";

            String strWritePath = String.Empty;

            // MapPath resolves the relative name against this page's folder, which is the same
            // place the browser is sent to by window.open below.
            strWritePath = Server.MapPath(strPath);

            // Removes any file with this name so the append below starts from an empty file.
            if (System.IO.File.Exists(strWritePath))
            {
                System.IO.File.Delete(strWritePath);

            }

            if ((cmbFormat.SelectedIndex == 0) || (cmbFormat.SelectedIndex == 1))
            {

                System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);


                // HTML and Excel share one layout: Export_Master_Excel renders company name,
                // report title, criteria and the cached DataSet to a string, which becomes the
                // file body.
                string newLine = exp.Export_Master_Excel((string)Session["CompName"], appPath, "", "", strFilter, (DataSet)Session["PerformanceEvaluationReport"], true, true);

                StreamWriter sw11 = System.IO.File.AppendText(strWritePath);
                sw11.WriteLine(newLine);
                sw11.Close();



                if (cmbFormat.SelectedIndex == 1)
                {
                    // For xls, the file is converted only when the session flag is true; a missing
                    // IsExcel entry throws here and ends in the export error message.
                    bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                    if (isExcel == true)
                    {
                        genObj.SaveAsExcel(strWritePath);
                    }
                }
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                ds = (DataSet)Session["PerformanceEvaluationReport"];



                StreamWriter csw = new StreamWriter(strWritePath, false);




                String csvRow = "";



                // The title comes first, then a header line and data lines for each table in the
                // DataSet.
                csvRow = appPath;



                csw.Write(csvRow);
                csw.Write(csw.NewLine);

                for (int i = 0; i < ds.Tables.Count; i++)
                {

                    csvRow = "";
                    // The header

                    for (int j = 0; j < ds.Tables[i].Columns.Count; j++)
                    {
                        // Each name is followed by a comma, and the last comma is trimmed below,
                        // so columns A and B give "A,B"; a table with no columns writes nothing.
                        csvRow = csvRow + ds.Tables[i].Columns[j].ColumnName + ",";
                    }
                    if (csvRow.Length > 0)
                    {
                        csvRow = csvRow.Substring(0, csvRow.Length - 1);
                        csw.Write(csvRow); //Write the Header Row to File
                        csw.Write(csw.NewLine);

                    }
                    //The row data

                    foreach (DataRow dr in ds.Tables[i].Rows)
                    {
                        csvRow = "";
                        for (int j = 0; j < ds.Tables[i].Columns.Count; j++)
                        {
                            // Every value is wrapped in double quotes so commas inside values stay
                            // in one field; values 1 and x give "1","x".
                            csvRow += "\"" + dr[j].ToString() + "\",";
                        }

                        if (csvRow.Length > 0)
                        {
                            csvRow = csvRow.Substring(0, csvRow.Length - 1);
                            csw.Write(csvRow); //Write the Data Row to File
                            csw.Write(csw.NewLine);
                        }
                    }
                }
                csw.Close();
            }

            else if (cmbFormat.SelectedIndex == 3)
            {

                ds = (DataSet)Session["PerformanceEvaluationReport"];

                StreamWriter sw = new StreamWriter(strWritePath, false);

                // The title and a blank line come before each table's padded block.
                string closedDays = "";

                closedDays = appPath;

                sw.Write(closedDays);
                sw.Write(sw.NewLine);
                sw.Write(sw.NewLine);


                for (int n = 0; n < ds.Tables.Count; n++)
                {

                    DataTable table = ds.Tables[n];

                    // Each column's width is the longer of its header and its longest non-null
                    // value. For example, header "Name" with values "Al" and "Roberta" gives 7,
                    // and every cell is then padded to 9 characters.
                    int[] maxLengths = new int[table.Columns.Count];

                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        maxLengths[i] = table.Columns[i].ColumnName.Length;
                        foreach (DataRow row in table.Rows)
                        {
                            if (!row.IsNull(i))
                            {
                                int length = row[i].ToString().Length;
                                if (length > maxLengths[i])
                                {
                                    maxLengths[i] = length;
                                }
                            }
                        }
                    }

                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        sw.Write(table.Columns[i].ColumnName.PadRight(maxLengths[i] + 2));
                    }
                    sw.WriteLine();

                    foreach (DataRow row in table.Rows)
                    {

                        for (int i = 0; i < table.Columns.Count; i++)
                        {
                            if (!row.IsNull(i))
                            {
                                sw.Write(row[i].ToString().PadRight(maxLengths[i] + 2));
                            }
                            else
                            {
                                // Null cells are written as blanks of the full width so later
                                // columns stay aligned.
                                sw.Write(new string(' ', maxLengths[i] + 2));
                            }
                        }
                        sw.WriteLine();
                    }
                }
                sw.Close();

            }

            #region FileDownloadGeneration
            // The startup script opens the exported file by its relative name in a window named
            // PerformanceEvaluationReport; the key check stops it from being registered twice in
            // one response.
            string Script;
            Script = "<script language=JavaScript>";
            Script += "window.open('" + @strPath + "',";
            Script += "'PerformanceEvaluationReport',";

            Script += "'width=1010,height=710,";
            Script += "top=0,left=0,";
            Script += "toolbar=yes,";
            Script += "scrollbars=yes,";
            Script += "menubar=yes,";
            Script += "location=center,";
            Script += "resizable=yes,";
            Script += "status=yes'";
            Script += ");";

            Script += "</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", Script);
            }
            #endregion
        }

        catch (Exception err)
        {

            exp.WriteToLog("EvaluationReport.aspx.cs:In btnExcel_Click ", err.ToString());
            lblErrorMsg.Text = "Error while Exporting data.";
        }



    }
    /// <summary>
    /// Shows or hides the three grid navigation controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    /// <summary>
    /// Each navigation handler moves the grid to the page index in CommandArgument, which must hold
    /// a boxed int, then rebinds from the cached DataSet; it also stores the first table's column
    /// count in Session["ColNo"].
    /// </summary>
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PerformanceEvaluationReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PerformanceEvaluationReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PerformanceEvaluationReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();

    }
}

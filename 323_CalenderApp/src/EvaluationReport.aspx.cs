/*
 * Runs a performance evaluation stored procedure over a chosen date range, pages the results in a
 * grid and exports them to a file in one of four formats. btSearch_Click validates the dates,
 * fills a DataSet and keeps it in Session["PerformanceEvaluationReport"]. The export and the three
 * navigator handlers read that session copy rather than querying again, so a search must come
 * first. Page_Load only builds the connection object and, on first load, disables export, hides
 * the navigator and sets both dates to today. Failures in loading, searching and exporting are
 * logged through exp.WriteToLog rather than rethrown.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.IO;
using RalvevoGenClass;

public partial class EvaluationReport : System.Web.UI.Page
{
    #region Declaration
    Export exp = new Export();
    GenClass genObj = new GenClass();
    OdbcConnection odbcConn;
    string strQuery = string.Empty;
    string execStmt = string.Empty;
    string execStmtCriteria = string.Empty;
    /// <summary>
    /// Holds the latest search result for this request only, since page fields are rebuilt on each
    /// postback; the session entry is what carries it across requests.
    /// </summary>
    DataSet dsResult = new DataSet();
    DataSet ds = new DataSet();

    private int Colno;
    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            string strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            // Built on every request but opened only inside btSearch_Click.
            odbcConn = new OdbcConnection(strConn);

            if (!this.Page.IsPostBack)
            {
                btnExcel.Enabled = false;
                dgCenterNav.Visible = false;
                lblSalesman.Text = genObj.getLabelName("SALESMAN");
                txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");

            }
        }
        catch (Exception exc)
        {
            exp.WriteToLog("EvaluationReport.aspx.cs:In Page_Load() Function", exc.ToString());
        }
    }
    protected void btSearch_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = "";
        OdbcDataAdapter odbcDa = new OdbcDataAdapter();
        try
        {
            // Both dates must be non-empty and From must not be later than To. Equal dates pass,
            // so a single-day range works. Text that Convert.ToDateTime cannot parse throws, and
            // the catch below logs it without setting lblErrorMsg.
            if (txtFromDate.Text.Trim() != "" && txtToDate.Text.Trim() != "")
            {
                if ((Convert.ToDateTime(txtFromDate.Text)) <= (Convert.ToDateTime(txtToDate.Text.Trim())))
                {
                    // Four positional markers match the four parameters added below in the same
                    // order: user, from date, to date and salesman, the last always sent empty.
                    execStmt = "?,?,?,?";
                    execStmtCriteria = "From Date:" + txtFromDate.Text + " To Date:" + txtToDate.Text + "";
                    odbcConn.Open();
                    dsResult = new DataSet();
                    odbcDa = new OdbcDataAdapter("EXEC prPerformanceEvaluationReport " + execStmt, odbcConn);
                    odbcDa.SelectCommand.Parameters.AddWithValue("@UserId", (string)Session["UserId"] ?? "");
                    odbcDa.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
                    odbcDa.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
                    odbcDa.SelectCommand.Parameters.AddWithValue("@SalesMan", "");
                    // A timeout of zero lets the command wait without limit for the procedure to
                    // finish.
                    odbcDa.SelectCommand.CommandTimeout = 0;
                    odbcDa.Fill(dsResult);
                    // Kept in session so paging and export can rebind or write the result without
                    // rerunning the procedure.
                    Session["PerformanceEvaluationReport"] = dsResult;
                    btnExcel.Enabled = true;
                    // Paging restarts at the first page so a new, possibly shorter result is not
                    // shown at an out-of-range page index.
                    dgReport.CurrentPageIndex = 0;
                    dgReport.DataSource = dsResult;
                    dgReport.DataBind();
                    // The navigator is shown only when the bound page has rows; btReset_Click is
                    // what hides it again.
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

        catch (Exception exc)
        {
            exp.WriteToLog("EvaluationReport.aspx.cs:In btSearch_Click() Function", exc.ToString());
        }
        finally
        {
            // Closed only if open, because validation failures and parse errors leave it unopened.
            if (odbcConn.State == System.Data.ConnectionState.Open)
            {
                odbcConn.Close();
            }
        }
    }
    protected void btReset_Click(object sender, EventArgs e)
    {
        // Clearing the session result means export and paging have no data until the next search.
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
            string strRpt;
            strRpt = (string)ViewState["ReportCriteria"];
            string sFileName = string.Empty;
            string sTitle = string.Empty;
            string strExpFormat = string.Empty;
            string strExpformat = string.Empty;
            string strContent = string.Empty;
            string strContent1 = string.Empty;
            // The dropdown index picks the extension: 0 html, 1 xls, 2 csv, 3 txt. Any other index
            // leaves the extension empty.
            if (cmbFormat.SelectedIndex == 0) { strExpFormat = "html"; }
            else if (cmbFormat.SelectedIndex == 1) { strExpFormat = "xls"; }
            else if (cmbFormat.SelectedIndex == 2) { strExpFormat = "csv"; }
            else if (cmbFormat.SelectedIndex == 3) { strExpFormat = "txt"; }
            // The name joins the session user name, the report name and the current time in
            // yyyyMMMddhhmmss form, and the file is placed under the application path.
            sFileName = (string)Session["UserName"] + "_" + "PerformanceEvaluationReport" + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExpFormat; sTitle = "Performance Evaluation Report";
            string reportPath = string.Empty;
            reportPath = Server.MapPath(sFileName);
            // Any existing file of that name is removed first because the html and xls branch
            // appends to the file rather than overwriting it.
            if (File.Exists(reportPath))
            {
                File.Delete(reportPath);
            }
            // Both html and xls write the HTML markup returned by Export_Master_Excel. For xls,
            // genObj.SaveAsExcel then runs on that file only when Session["IsExcel"] converts to
            // true. A missing IsExcel entry throws and is reported as an export error.
            if (cmbFormat.SelectedIndex == 0 || cmbFormat.SelectedIndex == 1)
            {
                //generate data and report
                StringWriter stringWrite = new StringWriter();
                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                strContent = exp.Export_Master_Excel((string)Session["CompName"], sTitle, "", "", strRpt, (DataSet)Session["PerformanceEvaluationReport"], true, true);
                StreamWriter sw = System.IO.File.AppendText(reportPath);
                sw.WriteLine(strContent);
                sw.Close();
                if (cmbFormat.SelectedIndex == 1)
                {
                    bool functionReturnValue = false;
                    functionReturnValue = Convert.ToBoolean(Session["IsExcel"].ToString());
                    if (functionReturnValue == true)
                    {
                        genObj.SaveAsExcel(reportPath);
                    }
                }

            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                // CSV output is a title line, then for each table a header line of column names
                // and one line per row with every value wrapped in double quotes. For columns Id
                // and Name and a row 7, Ann, the lines are Id,Name and "7","Ann".
                ds = (DataSet)Session["PerformanceEvaluationReport"];

                StreamWriter sw = new StreamWriter(reportPath, false);
                strContent = "";
                strContent = sTitle;
                sw.Write(strContent);
                sw.Write(sw.NewLine);
                for (int tableIndex = 0; tableIndex < ds.Tables.Count; tableIndex++)
                {

                    strContent = "";
                    for (int column = 0; column < ds.Tables[tableIndex].Columns.Count; column++)
                    {
                        strContent = strContent + ds.Tables[tableIndex].Columns[column].ColumnName + ",";
                    }
                    // The loop leaves a trailing comma, which is cut off. A table with no columns
                    // gives an empty string and writes no line.
                    if (strContent.Length > 0)
                    {
                        strContent = strContent.Substring(0, strContent.Length - 1);
                        sw.Write(strContent);
                        sw.Write(sw.NewLine);
                    }
                    foreach (DataRow myRow in ds.Tables[tableIndex].Rows)
                    {
                        strContent = "";
                        for (int column = 0; column < ds.Tables[tableIndex].Columns.Count; column++)
                        {
                            strContent = strContent + "\"" + myRow[column].ToString() + "\",";
                        }
                        if (strContent.Length > 0)
                        {
                            strContent = strContent.Substring(0, strContent.Length - 1);
                            sw.Write(strContent);
                            sw.Write(sw.NewLine);
                        }
                    }
                }
                sw.Close();
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                // Text output is a title and a blank line, then each table as fixed-width columns.
                ds = (DataSet)Session["PerformanceEvaluationReport"];
                StreamWriter sw = new StreamWriter(reportPath, false);
                strContent1 = "";
                strContent1 = sTitle;
                sw.Write(strContent1);
                sw.Write(sw.NewLine);
                sw.Write(sw.NewLine);
                for (int tableIndex = 0; tableIndex < ds.Tables.Count; tableIndex++)
                {
                    DataTable table = ds.Tables[tableIndex];

                    int[] columnWidths = new int[table.Columns.Count];

                    // Each width is the longest of the header and its non-null cell texts. For
                    // header Name with cells Al and Roberta the width is 7, so every entry in that
                    // column is padded to 9 characters, leaving two spaces between columns.
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        columnWidths[i] = table.Columns[i].ColumnName.Length;
                        foreach (DataRow row in table.Rows)
                        {
                            if (!row.IsNull(i))
                            {
                                int cellLength = row[i].ToString().Length;
                                if (cellLength > columnWidths[i])
                                {
                                    columnWidths[i] = cellLength;
                                }
                            }
                        }
                    }

                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        sw.Write(table.Columns[i].ColumnName.PadRight(columnWidths[i] + 2));
                    }
                    sw.WriteLine();

                    foreach (DataRow row in table.Rows)
                    {
                        for (int i = 0; i < table.Columns.Count; i++)
                        {
                            if (!row.IsNull(i))
                            {
                                sw.Write(row[i].ToString().PadRight(columnWidths[i] + 2));
                            }
                            else
                            {
                                // Null cells are written as blanks of the full padded width so the
                                // columns after them stay aligned.
                                sw.Write(new string(' ', columnWidths[i] + 2));
                            }
                        }
                        sw.WriteLine();
                    }

                  
                }
                sw.Close();
            }
            {
                // After any format, a startup script opens the generated file in a new browser
                // window. The clientScript key keeps it from being registered twice in one
                // response.
                string strScript = "<script language=JavaScript>" + "window.open('" + sFileName + "','PerformanceEvaluationReport','width=1010" + ",height=710" + ",top=0" + ",left=0" + ",toolbar=yes" + ",scrollbars=yes" + ",menubar=yes" + ",location=center,resizable=yes" + ",status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }
            }

        }
        catch (Exception exc)
        {
            exp.WriteToLog("EvaluationReport.aspx.cs:In btnExcel_Click ", exc.ToString());
            lblErrorMsg.Text = "Error while Exporting data.";
        }

    }
    /// <summary>
    /// Shows or hides the three pager controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // The command argument must be a boxed int page index. The grid is rebound from the
        // session result, which a prior search must have filled, and the first table's column
        // count is saved in Session["ColNo"].
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PerformanceEvaluationReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();

    }
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        // Same steps as dgLeftNav_Command: page index from the command argument, then a rebind
        // from the session result.
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PerformanceEvaluationReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();

    }
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        // Same steps as dgLeftNav_Command, for the right-hand pager control.
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PerformanceEvaluationReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();

    }
}

/*
 * Runs the performance evaluation stored procedure for a date range, shows the result in a paged
 * grid, and exports that same result as HTML, Excel, CSV or fixed-width text. Page_Load only sets
 * defaults. btSearch_Click fills a DataSet and stores it in Session under
 * "PerformanceEvaluationReport", and the paging handlers and btnExcel_Click read that entry on
 * later postbacks. btReset_Click clears it. Export needs a search to have run first, which is why
 * the export button starts disabled and is enabled only after a successful fill.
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
using System.Data.Odbc;

public partial class EvaluationReport : System.Web.UI.Page
{
    /// <summary>
    /// Created on every request in Page_Load but opened only by btSearch_Click, whose finally block
    /// closes it again.
    /// </summary>
    OdbcConnection odbcConn;
    Export exp = new Export();
    GenClass genObj = new GenClass();
    string strQuery = String.Empty;
    string execStmt = String.Empty;
    string execStmtCriteria = String.Empty;

    /// <summary>
    /// Page fields live for one request only, so the search result is also copied into Session for
    /// the paging and export postbacks.
    /// </summary>
    private DataSet dsResult = new DataSet();
    private int Colno = new int();
    /// <summary>
    /// Used as a scratch reference to the Session DataSet by the export and paging handlers.
    /// </summary>
    DataSet ds = new DataSet();

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            string connStr = ConfigurationSettings.AppSettings["ConnectionString"];
            odbcConn = new OdbcConnection(connStr);

            // Defaults are set only on first load, so postbacks keep the dates the user typed;
            // both use day, abbreviated month and four-digit year.
            if (!this.Page.IsPostBack)
            {
                btnExcel.Enabled = false;
                dgCenterNav.Visible = false;
                lblSalesman.Text = genObj.getLabelName("SALESMAN");
                txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("EvaluationReport.aspx.cs:In Page_Load() Function", ex.ToString());
        }
    }

    protected void btSearch_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = "";
        OdbcDataAdapter da = new OdbcDataAdapter();
        try
        {
            if (txtFromDate.Text.Trim() != "" && txtToDate.Text.Trim() != "")
            {
                // Convert.ToDateTime throws a FormatException on text it cannot parse; the catch
                // below logs it, and lblErrorMsg stays empty because the catch never sets it.
                if (Convert.ToDateTime(txtFromDate.Text) <= Convert.ToDateTime(txtToDate.Text.Trim()))
                {
                    // ODBC binds the ? markers by position, not by name, so the three AddWithValue
                    // calls must stay in the order user, from date, to date; the fourth procedure
                    // argument is a literal empty string.
                    execStmt = "?,?,?,''";
                    execStmtCriteria = "From Date:" + txtFromDate.Text + " To Date:" + txtToDate.Text;
                    odbcConn.Open();
                    dsResult = new DataSet();
                    da = new OdbcDataAdapter("EXEC prPerformanceEvaluationReport " + execStmt, odbcConn);
                    // A missing UserId in Session is sent as an empty string rather than null.
                    da.SelectCommand.Parameters.AddWithValue("@UserId", (string)Session["UserId"] ?? "");
                    // The dates are passed as the typed text, not as the DateTime values compared
                    // above.
                    da.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
                    da.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
                    // Zero removes the command timeout, so the page waits for a long-running
                    // report for as long as it takes.
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(dsResult);
                    // Both the paging handlers and the export read the result back from this
                    // Session key.
                    Session["PerformanceEvaluationReport"] = dsResult;
                    btnExcel.Enabled = true;

                    // Resetting to page 0 keeps the DataGrid from rejecting a page index left over
                    // from a larger earlier result.
                    dgReport.CurrentPageIndex = 0;
                    dgReport.DataSource = dsResult;
                    dgReport.DataBind();
                    // Navigation is turned on only when the new result has rows.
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
        catch (Exception ex)
        {
            exp.WriteToLog("EvaluationReport.aspx.cs:In btSearch_Click() Function", ex.ToString());
        }
        finally
        {
            // Runs even when Fill throws, so the connection is not left open after an error.
            if (odbcConn.State == ConnectionState.Open)
            {
                odbcConn.Close();
            }
        }
    }

    /// <summary>
    /// Clears the stored result, restores today's dates, empties the grid and hides its navigation.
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

    /// <summary>
    /// Writes the stored search result to a file named from the user, the report and a timestamp,
    /// then opens that file in a browser popup.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            string rptCriteria = String.Empty;
            rptCriteria = (string)ViewState["ReportCriteria"];
            string strfilePath = String.Empty;
            string title = String.Empty;
            string strFileSaveFormat = String.Empty;
            string strLine = String.Empty;
            string strExportData = String.Empty;

            // Dropdown positions 0 to 3 map to html, xls, csv and txt, and the same indexes pick
            // the writer below.
            if (cmbFormat.SelectedIndex == 0)
                strFileSaveFormat = "html";
            else if (cmbFormat.SelectedIndex == 1)
                strFileSaveFormat = "xls";
            else if (cmbFormat.SelectedIndex == 2)
                strFileSaveFormat = "csv";
            else if (cmbFormat.SelectedIndex == 3)
                strFileSaveFormat = "txt";

            strfilePath = (string)Session["UserName"] + "_PerformanceEvaluationReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileSaveFormat;
            title = "Performance Evaluation Report";

            string strNewPath = string.Empty;
            strNewPath = Server.MapPath(strfilePath);

            // The HTML branch writes with File.AppendText, so an earlier file of the same name is
            // deleted first to keep the two outputs from mixing.
            if (System.IO.File.Exists(strNewPath))
            {
                System.IO.File.Delete(strNewPath);
            }

            if (cmbFormat.SelectedIndex == 0 || cmbFormat.SelectedIndex == 1)
            {
                System.IO.StringWriter stlWriter = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter htmlWriter = new System.Web.UI.HtmlTextWriter(stlWriter);
                // Export_Master_Excel returns the whole report as one markup string, which both
                // the html and the xls choices write out.
                string strLineWrite = exp.Export_Master_Excel((string)Session["CompName"], title, "", "", rptCriteria, (DataSet)Session["PerformanceEvaluationReport"], true, true);
                System.IO.StreamWriter stream = System.IO.File.AppendText(strNewPath);
                stream.WriteLine(strLineWrite);
                stream.Close();
                if (cmbFormat.SelectedIndex == 1)
                {
                    // The file is converted to a real workbook only when Session["IsExcel"] reads
                    // "true"; if that entry is missing, this line throws and the user sees the
                    // error message below.
                    Boolean bStatus = Convert.ToBoolean(Session["IsExcel"].ToString());
                    if (bStatus == true)
                    {
                        genObj.SaveAsExcel(strNewPath);
                    }
                }
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                ds = ((DataSet)Session["PerformanceEvaluationReport"]);
                System.IO.StreamWriter outputFile = new System.IO.StreamWriter(strNewPath, false);
                strLine = "";
                strLine = title;
                outputFile.Write(strLine);
                outputFile.Write(outputFile.NewLine);

                // Each table is written in turn as a header line of unquoted column names followed
                // by one line per row, with every value in double quotes. For example, columns Id
                // and Name with values 7 and Ann give Id,Name and then "7","Ann".
                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    strLine = "";

                    for (int k = 0; k < ds.Tables[i].Columns.Count; k++)
                    {
                        strLine = strLine + ds.Tables[i].Columns[k].ColumnName + ",";
                    }

                    // Strips the trailing comma; a table with no columns leaves strLine empty, and
                    // then no line is written.
                    if (strLine.Length > 0)
                    {
                        strLine = strLine.Substring(0, strLine.Length - 1);
                        outputFile.Write(strLine);
                        outputFile.Write(outputFile.NewLine);
                    }

                    foreach (DataRow dr in ds.Tables[i].Rows)
                    {
                        strLine = "";

                        for (int j = 0; j < ds.Tables[i].Columns.Count; j++)
                        {
                            strLine = strLine + "\"" + dr[j].ToString() + "\",";
                        }

                        if (strLine.Length > 0)
                        {
                            strLine = strLine.Substring(0, strLine.Length - 1);
                            outputFile.Write(strLine);
                            outputFile.Write(outputFile.NewLine);
                        }
                    }
                }

                outputFile.Close();
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                ds = (DataSet)Session["PerformanceEvaluationReport"];
                System.IO.StreamWriter outputFile = new System.IO.StreamWriter(strNewPath, false);
                strExportData = "";
                strExportData = title;
                outputFile.Write(strExportData);
                outputFile.Write(outputFile.NewLine);
                outputFile.Write(outputFile.NewLine);

                // Fixed-width layout: each column is as wide as its longest header or non-null
                // value plus two spaces. For example, header Name (4) with values Al and Robert
                // (6) gives a width of 8.
                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    DataTable dt = ds.Tables[i];
                    int[] maxLengths = new int[dt.Columns.Count];

                    for (int k = 0; k < dt.Columns.Count; k++)
                    {
                        maxLengths[k] = dt.Columns[k].ColumnName.Length;
                        foreach (DataRow row in dt.Rows)
                        {
                            if (!row.IsNull(k))
                            {
                                int length = row[k].ToString().Length;
                                if (length > maxLengths[k])
                                    maxLengths[k] = length;
                            }
                        }
                    }

                    for (int c = 0; c < dt.Columns.Count; c++)
                    {
                        outputFile.Write(dt.Columns[c].ColumnName.PadRight(maxLengths[c] + 2));
                    }
                    outputFile.WriteLine();

                    foreach (DataRow row in dt.Rows)
                    {
                        for (int c = 0; c < dt.Columns.Count; c++)
                        {
                            if (!row.IsNull(c))
                            {
                                outputFile.Write(row[c].ToString().PadRight(maxLengths[c] + 2));
                            }
                            else
                            {
                                // A null is written as blanks of the full column width so the
                                // later columns stay aligned.
                                outputFile.Write(new string(' ', maxLengths[c] + 2));
                            }
                        }
                        outputFile.WriteLine();
                    }
                }

                outputFile.Close();
            }

            // The popup loads the file by its bare relative name, which resolves because
            // Server.MapPath placed the file beside this page.
            string strScript = "<script language=JavaScript>window.open('" + strfilePath + "','PerformanceEvaluationReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The fixed key means the script is registered at most once per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("EvaluationReport.aspx.cs:In btnExcel_Click ", ex.ToString());
            lblErrorMsg.Text = "Error while Exporting data.";
        }
    }

    /// <summary>
    /// Shows or hides the three grid navigation controls together.
    /// </summary>
    private void navigatorSetting(Boolean bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// The three paging handlers are identical. Each takes the page index from CommandArgument,
    /// which must hold a boxed int for the cast to succeed, rebinds the grid from the Session
    /// result, and saves the first table's column count in Session["ColNo"]. A change made to one
    /// handler should be made to all three.
    /// </summary>
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PerformanceEvaluationReport"];
        // Relies on btSearch_Click having stored a DataSet with at least one table; after
        // btReset_Click the Session entry is null.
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

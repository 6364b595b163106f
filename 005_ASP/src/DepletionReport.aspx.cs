/*
 * Runs a depletion report stored procedure over ODBC for a date range and a set of filters, shows
 * the result in a paged grid, and offers CSV export and saving as a favourite. Page_Load builds a
 * connection on each request and reads the login and area from session. When the page is opened
 * with DisplayRecent, it loads a saved criteria and parameter pair and calls btnGo_Click at once,
 * so the stored arguments are replayed. btnGo_Click either replays those values or records the
 * current inputs as a recent report, then runs the procedure with seven positional parameters. The
 * result is kept in Session["dsReport"], which the three navigator handlers and the CSV export
 * read back. Timestamp-keyed session entries written there are read by lnkBtnFavoutrite_Click to
 * open the favourite popup.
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
using System.IO;
using System.Data.Odbc;
using System.Text.RegularExpressions;
using Smile.net;


public partial class DepletionReport : System.Web.UI.Page
{
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Filled by btnGo_Click; the paging handlers use oDS with the copy kept in session.
    /// </summary>
    DataSet dataSet = new DataSet();
    Export exp = new Export();
    DataSet oDS = new DataSet();

    string strLoginId;
    string strConn;
    string strUserAreaId;
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Set only during a first-load replay. A new page instance starts it empty on every postback,
    /// so clicking Go always takes the live-input path.
    /// </summary>
    string RecentReportParameter = "";
    String dtTimeStamp = String.Empty;
    string strFavouriteReportCriteria = string.Empty;
    OdbcConnection odbcConn;
    
    protected void Page_Load(object sender, EventArgs e)
    {

        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        odbcConn = new OdbcConnection(strConn);
        strLoginId = (string)Session["LoginId"];
        strUserAreaId = (string)Session["UserAreaID"];
        try
        {
            if (!Page.IsPostBack)
            {
                navigatorSetting(false);
                txtFromDate.Text = (DateTime.Now).ToString("dd-MMM-yyyy");
                txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // The recent record id is the text after the last underscore:
                    // "prDepletionReport_Sales_42" gives "42", and a value without an underscore
                    // is passed whole.
                    using (OdbcDataReader oDR = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1)))
                    {
                        // If several rows come back, the last row's criteria and parameters win.
                        while (oDR.Read())
                        {
                            lblRecentCriteria.Text = oDR["criteria"].ToString();
                            RecentReportParameter = oDR["parameter"].ToString();
                        }
                    }
                    btnGo_Click(sender, e);
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixDepletionReport.aspx.cs :Page_Load()", ex.ToString());
        }

    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            OdbcDataAdapter oDA = new OdbcDataAdapter();
            // Opened before the date checks; the finally block closes it on every outcome.
            odbcConn.Open();
            if (txtFromDate.Text.Trim() != "" && txtToDate.Text.Trim() != "")
            {
                // Unparseable dates throw and land in the catch below as a generic error. Equal
                // dates are accepted.
                if (Convert.ToDateTime(txtFromDate.Text) <= Convert.ToDateTime(txtToDate.Text.Trim()))
                {
                    if (RecentReportParameter != "")
                    {
                        // One ? marker per stored value, so three values give "EXEC
                        // [prDepletionReport] ?, ?, ?". The values are bound in the same order
                        // they were stored.
                        string[] recentValues = ParseStoredParameters(RecentReportParameter);
                        string placeholders = string.Join(", ", Array.ConvertAll(recentValues, v => "?"));
                        oDA = new OdbcDataAdapter("EXEC [prDepletionReport] " + placeholders, odbcConn);
                        for (int p = 0; p < recentValues.Length; p++)
                        {
                            oDA.SelectCommand.Parameters.AddWithValue("@p" + p, recentValues[p]);
                        }
                    }
                    else
                    {
                        // Feeds only the favourite session entry. On the replay path it stays
                        // empty, so that entry is empty too.
                        strFavouriteReportCriteria = "UserId:" + strLoginId + " AreaId:" + strUserAreaId + " FromDate:" + txtFromDate.Text + " ToDate:" + txtToDate.Text + " IncludePromotion:" + chkIncludePromotion.Checked + " SalesDataFor:" + ddlSalesfor.SelectedValue + " IncludeInvoiceDetails:" + chkIncludeInvoiceDetails.Checked;
                        lblRecentCriteria.Text = "";
                        // The stored list holds seven quoted values, matching the live call.
                        // A replay therefore sends seven arguments.
                        execStmt = "'" + QuoteValue(strLoginId) + "', '" + QuoteValue(txtAreaID.Text) + "','" + QuoteValue(txtFromDate.Text) + "','" + QuoteValue(txtToDate.Text) + "','" + chkIncludePromotion.Checked + "','" + QuoteValue(ddlSalesfor.SelectedValue) + "','" + chkIncludeInvoiceDetails.Checked + "'";
                        execStmtCriteria = "";
                        Session["ProcedureName"] = "prDepletionReport";
                        // Requires Session["SubMenu"]; without it the exception is caught and the
                        // generic error is shown.
                        string pageHead = Session["SubMenu"].ToString();
                        cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], ((string)Session["UserId"]), DateTime.Now.ToString(), cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", ((string)Session["ProcedureName"]) + "_" + pageHead, execStmt, execStmtCriteria, "");
                        // The parameters below must be added in the order of the markers, because
                        // ODBC ignores their names.
                        oDA = new OdbcDataAdapter("EXEC prDepletionReport ?, ?, ?, ?, ?, ?, ?", odbcConn);
                        oDA.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                        // The live query and the stored list both take AreaId from txtAreaID.
                        oDA.SelectCommand.Parameters.AddWithValue("@AreaId", txtAreaID.Text ?? "");
                        oDA.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text ?? "");
                        oDA.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text ?? "");
                        // Booleans go as "True" or "False", the same text that string
                        // concatenation wrote into execStmt.
                        oDA.SelectCommand.Parameters.AddWithValue("@IncludePromotion", chkIncludePromotion.Checked.ToString());
                        oDA.SelectCommand.Parameters.AddWithValue("@SalesFor", ddlSalesfor.SelectedValue ?? "");
                        oDA.SelectCommand.Parameters.AddWithValue("@IncludeInvoiceDetails", chkIncludeInvoiceDetails.Checked.ToString());
                    }

                    // A timeout of zero lets the procedure run without a time limit.
                    oDA.SelectCommand.CommandTimeout = 0;
                    oDA.Fill(dataSet);
                    dgReportGrid.DataSource = dataSet;
                    dgReportGrid.DataBind();

                    // Favourite Report
                    string strNow = System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                    // Every favourite entry below shares this UserId-plus-timestamp suffix, and
                    // lnkBtnFavoutrite_Click finds them through Session["dtTimeStamp"].
                    dtTimeStamp = ((string)Session["UserId"]) + strNow;
                    Session["dtTimeStamp"] = dtTimeStamp;
                    Session["ControlId" + dtTimeStamp] = "587";
                    Session["fvrowGrp" + dtTimeStamp] = "";
                    Session["selection" + dtTimeStamp] = strFavouriteReportCriteria;
                    // Favourite Report

                    if (dgReportGrid.Items.Count > 0)
                    {
                        // The navigator appears only when the grid has at least one row.
                        navigatorSetting(true);
                    }
                    // Kept for the paging handlers and the CSV export, which read it back without
                    // rerunning the procedure.
                    Session["dsReport"] = dataSet;
                    Session["strCSVName"] = "SelsalixDepletion";
                    btnCSV.Enabled = true;
                    lnkBtnFavoutrite.Visible = true;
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
            exp.WriteToLog("SelsalixDepletionReport.aspx.cs :btnGo_Click()", ex.ToString());
            lblErrorMsg.Text = "Error while generating report";
        }
        finally
        {
            if (odbcConn.State == ConnectionState.Open)
                odbcConn.Close();
        }

    }
    /// <summary>
    /// Doubles single quotes and turns null into an empty string, so O'Neil becomes O''Neil;
    /// ParseStoredParameters reverses this.
    /// </summary>
    private static string QuoteValue(string value)
    {
        return (value ?? "").Replace("'", "''");
    }
    /// <summary>
    /// The pattern accepts only comma-separated single-quoted values, with doubled quotes inside
    /// and optional spaces around commas. .NET keeps every capture of the repeated group v in
    /// order, so "'a', 'O''Neil','True'" yields a, O'Neil and True. Any other text throws
    /// FormatException, which btnGo_Click catches.
    /// </summary>
    private static string[] ParseStoredParameters(string parameterList)
    {
        Match match = Regex.Match(parameterList, @"^\s*'(?<v>(?:[^']|'')*)'(?:\s*,\s*'(?<v>(?:[^']|'')*)')*\s*$");
        if (!match.Success)
        {
            throw new FormatException("Unrecognised report parameter list.");
        }
        CaptureCollection captures = match.Groups["v"].Captures;
        string[] values = new string[captures.Count];
        for (int i = 0; i < captures.Count; i++)
        {
            values[i] = captures[i].Value.Replace("''", "'");
        }
        return values;
    }
    /// <summary>
    /// Shows or hides the three navigator controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // CommandArgument must be a boxed int. The grid rebinds from Session["dsReport"], which
        // must already hold a report.
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["dsReport"];
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
    }
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        // Same rebinding as the left navigator, from the stored report.
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["dsReport"];
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
    }
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        // Same rebinding as the left navigator, from the stored report.
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["dsReport"];
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
    }
    protected void btnCSV_Click(object sender, EventArgs e)
    {
        string strHeader = "";
        string strFilename = string.Empty;
        string strFilepath = string.Empty;
        string script = string.Empty;

        try
        {


            // The file name is the user name, the CSV name from session and the current timestamp;
            // MapPath places it beside the requesting page.
            strFilename = (string)Session["UserName"] + "_" + (string)Session["strCSVName"] + "_" + Convert.ToString((System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + ".csv";
            strFilepath = Server.MapPath(strFilename);
            // Passing false overwrites any existing file of that name.
            StreamWriter objStreamWriter = new StreamWriter(@strFilepath, false);

            DataSet dataSet = (DataSet)Session["dsReport"];
            strHeader = "";

            for (int i = 0; i < dataSet.Tables[0].Columns.Count; i++)
            {
                // Header names are written unquoted; the trailing comma is cut below.
                strHeader = strHeader + dataSet.Tables[0].Columns[i].ColumnName + ",";
            }
            if (strHeader.Length > 0)
            {
                strHeader = strHeader.Substring(0, strHeader.Length - 1) ;
                objStreamWriter.Write(strHeader);
                objStreamWriter.Write(objStreamWriter.NewLine);
            }

            foreach (DataRow objDataRow in dataSet.Tables[0].Rows)
            {
                strHeader = "";
                for (int j = 0; j < dataSet.Tables[0].Columns.Count; j++)
                {
                    // Each cell is wrapped in double quotes and followed by a comma, and the last
                    // comma is removed after the loop.
                    strHeader = strHeader + "\"" + objDataRow[j].ToString() + "\"" + ",";
                }

                if (strHeader.Length > 0)
                {
                    strHeader = strHeader.Substring(0, strHeader.Length - 1) ;
                    objStreamWriter.Write(strHeader);
                    objStreamWriter.Write(objStreamWriter.NewLine);
                }

            }

            objStreamWriter.Close();
            script = "<script language=JavaScript>" +
              "window.open('" + strFilename + "','DepletionReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" +
              "</" + "script>";
            // Registers the popup script only once per page render under this key.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixDepletionReport.aspx.cs :btnCSV_Click()", ex.ToString());
            lblErrorMsg.Text = "Error while exporting report";
        }
    }
    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
        // Reads the suffix saved by the last Go. Before any report has run it is null, so the
        // looked-up entries are null as well.
        dtTimeStamp = (string)Session["dtTimeStamp"];

        String script;
        String controlid, strReportTitle;

        string popPageName;

        controlid = (string)Session["ControlId" + dtTimeStamp];
        strReportTitle = string.Empty;
        strReportTitle = "Depletion Report" + "_";
        DateTime d = System.DateTime.Now;
        DateTime dApWiseFav = System.DateTime.Parse(d.ToString());

        strReportTitle = strReportTitle + System.Convert.ToString((dApWiseFav.ToString("yyyyMMMddhhmmss")));

        // The popup receives the control id, a title made of "Depletion Report_" and a timestamp,
        // and the session suffix as ID.
        popPageName = "AddFavouriteReport.aspx?ControlId=" + controlid + "&RptTitle=" + strReportTitle + " &selection=''&ReportHead=''&ID=" + dtTimeStamp;
        script = "<Script language=javascript>" +
                 "mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=565,left=200,top=50\");" +
                 "mywin.location.href=\"" + popPageName + "\";" +
                 "mywin.focus();" +
                 "</script>";
        // The script is written into the response directly, so it opens the popup as soon as the
        // browser receives it.
        Response.Write(script);
    }
}

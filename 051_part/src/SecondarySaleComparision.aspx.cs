/*
 * Compares primary and secondary sales in two grids filled by two stored procedures.
 * btnDisplay_Click fills the DataSet tables TABLEONE and TABLETWO and keeps the DataSet in
 * Session["DataSet"] for the Excel and text exports. Parameters come either from the form (a
 * to-date label set to today, plus a stock norm in days) or, when the page opens with a
 * DisplayRecent query value, from a saved recent-report record. SplitParameterList and
 * CreateExecAdapter turn that saved record back into procedure calls. The RowDataBound handlers
 * turn the rows into groups that expand and collapse on the client, and btnAddFavourite_Click
 * opens a pop-up that saves the current selection.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Data.Odbc;
using System.Configuration;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

/// <summary>
/// <Description>To Compare Secondary Sale</Description>
/// </summary>
public partial class SecondarySaleComparision : System.Web.UI.Page
{
    /// <summary>
    /// Writes the exported files and logs the caught ODBC exceptions.
    /// </summary>
    private Export exp=new Export();
    /// <summary>
    /// Replaced with a fresh DataSet on each Display and with the session copy on export.
    /// </summary>
    private DataSet ds=new DataSet();
    private Report rpt=new Report();
    string excelHtml = "";
    private string strLoginId;
    GenClass objGen = new GenClass();
    private string ControlId = "";
    string fvClause = "";
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Being a field, this resets to empty on every request; Page_Load fills it only on first load
    /// with a DisplayRecent value, so only that automatic Display uses the saved parameters.
    /// </summary>
    private string RecentReportParameter="";
    DateTime  t;
    DateTime  t1;
    
    #region Page load event

    /// <summary>
    /// This event method fires when pages loads.
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">EventArgs</param>

    protected void Page_Load(object sender, EventArgs e)
    {
        // The browser does not submit a disabled button, so the script disables it and then raises
        // the postback itself through the generated reference. This blocks repeat clicks while the
        // request runs.
        btnDisplay.Attributes.Add("onclick", "this.disabled=true;" +
                    ClientScript.GetPostBackEventReference(btnDisplay, ""));

        btnExcel.Attributes.Add("onclick", "this.disabled=true;" +
                   ClientScript.GetPostBackEventReference(btnExcel, ""));

        // Re-read on every request because page fields do not survive between postbacks.
        strLoginId = (string)Session["LoginId"];
        t = System.DateTime.Today.Date;
        // The first of January of the current year.
        t1 = new System.DateTime(t.Year, 1, 1);   
        OdbcDataReader odrRecent;

        if (!this.Page.IsPostBack)
        {
            // The parts are not zero-padded, so single-digit months and days stay one digit (month
            // 3 gives "-3-").
            lblToDt.Text = t.Year.ToString() + "-" + t.Month.ToString() + "-" + t.Day.ToString();

            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            { 
                // Only the text after the last underscore is used as the record key; "abc_17"
                // yields "17". A value without an underscore gives LastIndexOf -1, so the whole
                // string is used.
                odrRecent = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));

                // If several rows come back, the last one wins; if none do, RecentReportParameter
                // stays empty and the form path runs instead.
                while (odrRecent.Read())
                {
                    lblRecentCriteria.Text = Server.HtmlEncode(odrRecent["criteria"].ToString());
                    RecentReportParameter = odrRecent["parameter"].ToString();
                }
                odrRecent.Close();
                //Display
                btnDisplay_Click(sender, e);
            }
        }
    }
    #endregion
    #region Method:btnDisplay_Click()

    /// <summary>
    /// This method is used to Display Data.
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">EventArgs</param>
    
    protected void btnDisplay_Click(object sender, EventArgs e)
    {
        OdbcConnection PVSconnection = null;
        ds = new DataSet();
        string SqlText="";

        try
        {
            PVSconnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            OdbcDataAdapter PVSDAdapter = new OdbcDataAdapter();
            PVSconnection.Open();

            // Saved parameters follow the execStmt layout (login, to-date, days). The analysis
            // procedure gets all but the last value, and the compare procedure gets all of them.
            // For example, "'u1','d','30'" sends u1 and d to the first and u1, d and 30 to the
            // second.
            if (RecentReportParameter != "")
            {
                List<string> recentValues = SplitParameterList(RecentReportParameter);
                PVSDAdapter = CreateExecAdapter("prPrimaryVsSecondaryAnalysis", recentValues, recentValues.Count - 1, PVSconnection);
                SqlText = PVSDAdapter.SelectCommand.CommandText;
                PVSDAdapter.SelectCommand.CommandTimeout = 0;
                PVSDAdapter.Fill(ds, "TABLEONE");
                PVSDAdapter = CreateExecAdapter("prPrimaryVsSecondaryCompare", recentValues, recentValues.Count, PVSconnection);

            }
            else if (rpt.ValidateDate(lblToDt.Text, "yyyy-MM-dd"))
            {
                // Without a stock norm value, SqlText stays empty, so nothing is filled or bound
                // and only the message below appears.
                if (txtNoOfDays.Text != "")
                {
                    DateTime t = DateTime.Parse(lblToDt.Text);
                    lblRecentCriteria.Text = "";
                    
                    // Values are single-quoted with embedded quotes doubled, so login ab'c is
                    // stored as 'ab''c'. SplitParameterList reverses exactly this format.
                    execStmt = "'" + (strLoginId ?? "").Replace("'", "''") + "','" + t.ToString("yyyy-MM-dd") + "','" + txtNoOfDays.Text.Replace("'", "''") + "'";
                    execStmtCriteria = "TODATE:" + t.ToString("yyyy-MM-dd") + ", STOCKNORM(N)DAYS:" + txtNoOfDays.Text;
                    Session["ProcedureName"] = "prPrimaryVsSecondaryAnalysis";
                    // Session["SubMenu"] must be set, because ToString on a null value throws, and
                    // that exception is not caught here.
                    string rptName = Session["SubMenu"].ToString();
                    // Records the run as a recent report named after the procedure and submenu,
                    // storing execStmt as its parameters and execStmtCriteria as its readable
                    // description.
                    objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + rptName, execStmt, execStmtCriteria, "");

                    // A non-empty SqlText is what makes the shared block below fill and bind
                    // TABLETWO.
                    SqlText = "EXEC prPrimaryVsSecondaryAnalysis ?, ?";
                    PVSDAdapter = new OdbcDataAdapter(SqlText, PVSconnection);
                    PVSDAdapter.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId);
                    PVSDAdapter.SelectCommand.Parameters.AddWithValue("@ToDate", t.ToString("yyyy-MM-dd"));
                    PVSDAdapter.SelectCommand.CommandTimeout = 0;
                    PVSDAdapter.Fill(ds, "TABLEONE");
                    Session["ErrorPosition"] = "After EXEC prPrimaryVsSecondaryAnalysis";


                    // This only prepares the compare adapter; its Fill runs in the shared block
                    // below.
                    PVSDAdapter = new OdbcDataAdapter("EXEC prPrimaryVsSecondaryCompare ?, ?, ?", PVSconnection);
                    PVSDAdapter.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId);
                    PVSDAdapter.SelectCommand.Parameters.AddWithValue("@ToDate", t.ToString("yyyy-MM-dd"));
                    PVSDAdapter.SelectCommand.Parameters.AddWithValue("@NoOfDays", txtNoOfDays.Text);
                    Session["ErrorPosition"] = "After EXEC prPrimaryVsSecondaryCompare";
                }
                else
                    lblErrorMessage.Text = "Stock Norms Cannot be Blank";
            }
            // Both paths leave PVSDAdapter set to the compare procedure, and this block fills its
            // result and binds both grids.
            if (SqlText != "")
            {
                PVSDAdapter.SelectCommand.CommandTimeout = 0;
                PVSDAdapter.Fill(ds,"TABLETWO");
                Session["DataSet"] = ds;
                // Holds the column count of the first table, TABLEONE.
                Session["ColNo"] = ds.Tables[0].Columns.Count;
                GridView1.DataSource = ds.Tables["TABLEONE"];
                GridView1.DataBind();
                GridView2.DataSource = ds.Tables["TABLETWO"];
                GridView2.DataBind();
                btnExcel.Enabled = true;
                btnText.Enabled = true;
                btnAddFavourite.Enabled = true;
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SecondaySaleComparison.aspx.cs :btnDisplay_Click()", ex.ToString());
        }
        finally
        {
            // The connection is opened explicitly above, so it is closed here whether or not a
            // query failed.
            if (PVSconnection.State == ConnectionState.Open)
                PVSconnection.Close();
        }
    }
    #endregion
    /// <summary>
    /// Splits a comma-separated list whose values may be single-quoted. Inside quotes, commas are
    /// kept and a doubled quote becomes one quote; outside quotes, whitespace is dropped. For
    /// example, "'a,b', 'c''d' ,e" gives a,b then c'd then e. An empty input yields one empty
    /// value, and a trailing comma adds an empty last value.
    /// </summary>
    private static List<string> SplitParameterList(string parameters)
    {
        List<string> values = new List<string>();
        StringBuilder current = new StringBuilder();
        bool inQuotes = false;
        for (int i = 0; i < parameters.Length; i++)
        {
            char c = parameters[i];
            if (inQuotes)
            {
                if (c == '\'')
                {
                    if (i + 1 < parameters.Length && parameters[i + 1] == '\'')
                    {
                        current.Append('\'');
                        i++;
                    }
                    else
                        inQuotes = false;
                }
                else
                    current.Append(c);
            }
            else if (c == '\'')
                inQuotes = true;
            else if (c == ',')
            {
                values.Add(current.ToString());
                current.Length = 0;
            }
            else if (!char.IsWhiteSpace(c))
                current.Append(c);
        }
        values.Add(current.ToString());
        return values;
    }

    /// <summary>
    /// Builds "EXEC procedure ?, ?, …" with count markers and binds the first count values in
    /// order; count 2 gives two markers. A count larger than the list throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private static OdbcDataAdapter CreateExecAdapter(string procedure, List<string> values, int count, OdbcConnection connection)
    {
        string[] markers = new string[count];
        for (int i = 0; i < count; i++)
            markers[i] = "?";
        OdbcDataAdapter adapter = new OdbcDataAdapter("EXEC " + procedure + " " + string.Join(", ", markers), connection);
        for (int i = 0; i < count; i++)
            adapter.SelectCommand.Parameters.AddWithValue("@P" + i, values[i]);
        return adapter;
    }

    #region Method:btnExcel_Click()

    /// <summary>
    /// This method is Used to Export Data to Excel
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Eventargs</param>

    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            // If no DataSet is in session, nothing is written and the page renders normally.
            ds=(DataSet)Session["DataSet"];

            if (ds!=null)
            {
                // The file name joins the user name and a timestamp; "hh" is a 12-hour hour with
                // no AM/PM marker.
                string excelfilename = (string)Session["UserName"] + "_SecondaySaleComparison_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls"; Response.Clear();
                Response.AddHeader("content-disposition", "attachment;filename=" + excelfilename);
                Response.Charset = "";
                Response.ContentType = "application/ms-excel";
                // Both result tables are passed in one DataSet, together with the company name as
                // the heading.
                excelHtml = exp.Export_Master_Excel((string)Session["CompName"], "Seconday Sale Comparison", "", "", "", ds, true, true);
                Response.Write(excelHtml);
                // Response.End stops page processing, so nothing after the export is rendered.
                Response.End();
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SecondaySaleComparison.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }
    #endregion
    #region Method:btnText_Click()

	/// <summary>
	/// This method is Used to Export Data to Text
	/// </summary>
	/// <param name="sender">Sender</param>
	/// <param name="e">Eventargs</param>

    protected void btnText_Click(object sender, EventArgs e)
    {
        try
        {
            // The text file name follows the same user-and-timestamp pattern as the Excel export.
            string textfilename = (string)Session["UserName"] + "_SecondaySaleComparison_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".txt"; Export objExport = new Export();
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + textfilename);
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            Session["ErrorPosition"] = "Before Export_To_Text()";
            string txt = "";
            // Reads the DataSet saved by the last Display; the exported text is produced by the
            // Export class.
            txt = objExport.Export_To_Text((string)Session["CompName"], "Seconday Sale Comparison", "", "", "", (DataSet)Session["DataSet"], true, true);
            Response.Write(txt);
            Response.End();
            ds=(DataSet)Session["DataSet"];

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SecondaySaleComparison.aspx.cs :btnText_Click()", ex.ToString());
        }
    }
    #endregion

    #region GridView1_RowDataBound

    /// <summary>
    /// GridView1_RowDataBound
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // The SRNO header cell is cleared unless the second header cell is a single space.
        if (e.Row.RowType == DataControlRowType.Header && e.Row.Cells[0].Text.Contains("SRNO") && e.Row.Cells[1].Text!=" ")
        {
            e.Row.Cells[0].Text = "";
        }

        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // Rows whose second cell contains "-" but not "STATE" are rendered hidden.
            if (e.Row.Cells[1].Text.Contains("-") && !e.Row.Cells[1].Text.Contains("STATE"))
            {
                e.Row.Style["display"] = "none";
            }
            else if (e.Row.Cells[1].Text != " ")
            {
                // Other non-blank rows get an expand image that calls Toggle with the 1-based row
                // index and grid number 1; RowIndex 0 gives Toggle(this, 1, 1).
                e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + (e.Row.RowIndex +1)+ ",1);'  src='plus.gif' /></td></tr></table>";
            }
            else
            {
                e.Row.Cells[0].Text = "";
            }
            // Checked last so it overrides the cases above: a STATE row always gets the image and
            // stays visible, even if it contains "-".
            if (e.Row.Cells[1].Text.Contains("STATE"))
            {
                e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + (e.Row.RowIndex + 1) + ",1);'  src='plus.gif' /></td></tr></table>";
                e.Row.Style["display"] = "";
            }
           
        }
    }
    #endregion


    #region GridView2_RowDataBound

    /// <summary>
    /// GridView2_RowDataBound
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void GridView2_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Same rules as GridView1_RowDataBound, except that Toggle receives grid number 2.
        if (e.Row.RowType == DataControlRowType.Header && e.Row.Cells[0].Text.Contains("SRNO") && e.Row.Cells[1].Text != " ")
        {
            e.Row.Cells[0].Text = "";
        }

        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            if (e.Row.Cells[1].Text.Contains("-") && !e.Row.Cells[1].Text.Contains("STATE"))
            {
                e.Row.Style["display"] = "none";
            }
            else if (e.Row.Cells[1].Text != " ")
            {
                e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + (e.Row.RowIndex+1) +",2);'  src='plus.gif' /></td></tr></table>";
            }
            else
            {
                e.Row.Cells[0].Text = "";
            }
            if(e.Row.Cells[1].Text.Contains("STATE"))
            {
                e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + (e.Row.RowIndex + 1) + ",2);'  src='plus.gif' /></td></tr></table>";
                e.Row.Style["display"] = "";
            }
        }
    }
    #endregion

     #region btnAddFavourite_Click
    
    /// <summary>
    /// method to add favourite report name
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">EventArgs</param>

    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        // The fixed id passed to AddFavouriteReport.aspx to identify this report.
        ControlId = "525";
        // The selection is login, to-date and days joined by underscores, e.g. "u1_<date>_30", and
        // it is URL-encoded below.
        fvClause =  strLoginId + "_" + lblToDt.Text + "_" + txtNoOfDays.Text;
        string p = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=&selection=" + Server.UrlEncode(fvClause) + "&ReportHead=&ID=";
        // The script is written straight into the response ahead of the page markup and opens a
        // 650 by 500 pop-up on the favourite page.
        string q = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + p + "\";mywin.focus();</script>";
        Response.Write(q);
    }
    #endregion
}

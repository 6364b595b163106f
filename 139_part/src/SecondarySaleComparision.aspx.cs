/*
 * Runs a two-part sales report page that compares secondary sales against primary figures, shows
 * the results in two expandable grids and exports them to Excel or text. A display either builds
 * its arguments from the to-date label and the days box, or replays a saved recent report named in
 * the DisplayRecent query string, which Page_Load loads into RecentReportParameter before it calls
 * btnDisplay_Click itself. btnDisplay_Click runs the analysis procedure into TABLEONE and the
 * compare procedure into TABLETWO, then keeps the DataSet in Session["DataSet"]. The export
 * handlers read that session copy, so they only have data after a successful display in the same
 * session.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Web.Security;
using System.IO;
using System.Configuration;
using System.Data;

public partial class SecondarySaleComparision : System.Web.UI.Page
{
    Export exp = new Export();
    DataSet ds = new DataSet();
    Report rpt = new Report();
    string abc = "";
    GenClass objGen = new GenClass();
    string ControlId = "";
    string fvClause = "";
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Filled only by Page_Load from a saved recent report; page fields start fresh on every
    /// request, so it is empty on normal postbacks and btnDisplay_Click then takes the form-input
    /// branch.
    /// </summary>
    string RecentReportParameter = "";
    string strLoginId;
    DateTime t;
    DateTime t1;

    protected void Page_Load(object sender, EventArgs e)
	{
        // Disables the button in the browser before posting back, so a second click cannot send
        // the request again while the long-running report is working.
        btnDisplay.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnDisplay, "").ToString());
        btnExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExcel, "").ToString());
        strLoginId = (string)Session["LoginId"];
        t = DateTime.Today.Date;
        t1 = new DateTime(t.Year, 1, 1);
        OdbcDataReader odbcDR;
        if (!Page.IsPostBack)
        {
            // Month and day are written without leading zeros, so single-digit parts come out as
            // one digit rather than two.
            lblToDt.Text = t.Year + "-" + t.Month + "-" + t.Day;
            if ((Request.QueryString["DisplayRecent"] != null) && (Request.QueryString["DisplayRecent"].ToString() != ""))
            {
                // Only the text after the last underscore in DisplayRecent is passed to
                // SearchRecentRecord, which returns the stored criteria and parameter text.
                odbcDR = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                // If several rows come back, the last one read wins for both the label and the
                // parameter.
                while (odbcDR.Read())
                {
                    lblRecentCriteria.Text = odbcDR["criteria"].ToString();
                    RecentReportParameter = odbcDR["parameter"].ToString();
                }
                btnDisplay_Click(sender, e);
            }
        }
    }

    /// <summary>
    /// Runs the analysis procedure first and then the compare procedure on the same open
    /// connection, and binds each result to its own grid. strSql stays empty when the date check
    /// fails or the days box is blank, and then nothing is run or bound.
    /// </summary>
    protected void btnDisplay_Click(object sender, EventArgs e)
    {
        OdbcConnection MyConnection = null;
            ds = new DataSet();
            string strSql = "";
        try
        {
            MyConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            OdbcDataAdapter MyCommand = new OdbcDataAdapter();

            MyConnection.Open();
            if (RecentReportParameter != "")
            {
                // The saved parameter has the form 'login','date','days'; cutting it at the last
                // comma leaves 'login','date', which are the two arguments the analysis procedure
                // takes here. The compare call below gets all three.
                strSql = "EXEC prPrimaryVsSecondaryAnalysis " + RecentReportParameter.Substring(0, RecentReportParameter.LastIndexOf(','));
                MyCommand = new OdbcDataAdapter(strSql, MyConnection);
                // A timeout of 0 lets the command run with no time limit.
                MyCommand.SelectCommand.CommandTimeout = 0;
                MyCommand.Fill(ds, "TABLEONE");
                MyCommand = new OdbcDataAdapter("EXEC prPrimaryVsSecondaryCompare " + RecentReportParameter, MyConnection);
            }
            else
            {
                if (rpt.ValidateDate(lblToDt.Text, "yyyy-MM-dd") == true)
                {
                    if (txtNoOfDays.Text != "")
                    {
                        DateTime myDate = DateTime.Parse(lblToDt.Text);

                        lblRecentCriteria.Text = "";
                        // Quotes in the days text are doubled so that the text stays inside its
                        // SQL string literal. This exact string is what a later DisplayRecent
                        // replay splits at its last comma.
                        execStmt = "'" + strLoginId + "','" + myDate.ToString("yyyy-MM-dd") + "','" + txtNoOfDays.Text.Replace("'", "''") + "'";
                        execStmtCriteria = "TODATE:" + myDate.ToString("yyyy-MM-dd") + ", STOCKNORM(N)DAYS:" + txtNoOfDays.Text;

                        Session["ProcedureName"] = "prPrimaryVsSecondaryAnalysis";
                        string strReportType = Session["SubMenu"].ToString();

                        // Records this run as a recent report under the procedure name plus the
                        // SubMenu session value, so it can be reopened through DisplayRecent.
                        objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"],DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + strReportType, execStmt, execStmtCriteria, "");
                        strSql = "EXEC prPrimaryVsSecondaryAnalysis '" + strLoginId + "','" + myDate.ToString("yyyy-MM-dd") + "'";

                        MyCommand = new OdbcDataAdapter(strSql, MyConnection);
                        MyCommand.SelectCommand.CommandTimeout = 0;
                        MyCommand.Fill(ds, "TABLEONE");
                        Session["ErrorPosition"] = "After EXEC prPrimaryVsSecondaryAnalysis";
                        // ODBC binds the ? markers by position, so the three parameters below must
                        // be added in the order login, date, days. The names given to them play no
                        // part in the binding.
                        MyCommand = new OdbcDataAdapter("EXEC prPrimaryVsSecondaryCompare ?,?,?", MyConnection);
                        MyCommand.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                        MyCommand.SelectCommand.Parameters.AddWithValue("@ToDate", myDate.ToString("yyyy-MM-dd"));
                        MyCommand.SelectCommand.Parameters.AddWithValue("@NoOfDays", txtNoOfDays.Text);
                      
                        Session["ErrorPosition"] = "After EXEC prPrimaryVsSecondaryCompare";
                    }
                    else
                    {
                        lblErrorMessage.Text = "Stock Norms Cannot be Blank";
                    }
                }
            }
            // The compare adapter prepared in either branch is run only here, after the analysis
            // table has been filled.
            if (strSql != "")
            {
            MyCommand.SelectCommand.CommandTimeout = 0;
            MyCommand.Fill(ds,"TABLETWO");
            Session["DataSet"] = ds;
            // Tables[0] is TABLEONE, the first table filled, so this stores its column count.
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
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("SecondaySaleComparison.aspx.cs :btnDisplay_Click()", odbcex.ToString());
        }
        finally
        {
            if (MyConnection.State == ConnectionState.Open)
            {
                MyConnection.Close();
            }
        }
    }

    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
	{
	DataSet ds = (DataSet)Session["DataSet"];
	if (ds != null)
	{
		// The timestamp uses MMM for the short month name and hh for the 12-hour clock. Formatting
		// the value and parsing it again drops the fractions of a second.
		string FileName = (string)Session["UserName"] + "_SecondaySaleComparison_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                Response.Clear();
                Response.AddHeader("content-disposition", "attachment;filename=" + FileName);
		Response.Charset = "";
		Response.ContentType = "application/ms-excel";
		// Builds the whole workbook as one string from every table in the session DataSet, and
		// writes it as the response body.
		abc = exp.Export_Master_Excel((string)Session["CompName"], "Seconday Sale Comparison", "", "", "", ds, true, true);
		Response.Write(abc);
		// Response.End stops the page here, so no page markup follows the file.
		Response.End();
	}
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("SecondaySaleComparison.aspx.cs :btnExcel_Click()", odbcex.ToString());
        }
    }

    protected void btnText_Click(object sender, EventArgs e)
    {
        try
        {
            string FileName = (string)Session["UserName"] + "_SecondaySaleComparison_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".txt";
            Export exp = new Export();
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + FileName);
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            Session["ErrorPosition"] = "Before Export_To_Text()";
            string abc = "";
            // Unlike the Excel export, this passes the session DataSet on without first checking
            // it for null.
            abc = exp.Export_To_Text((string)Session["CompName"], "Seconday Sale Comparison", "", "", "", (DataSet)Session["DataSet"], true, true);
            Response.Write(abc);
            Response.End();
            ds = (DataSet)Session["DataSet"];
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("SecondaySaleComparison.aspx.cs :btnText_Click()", odbcex.ToString());
        }
    }

    /// <summary>
    /// Shapes the grid into a collapsible tree. Rows whose second cell contains a hyphen start
    /// hidden, and other non-blank rows get a plus image that calls the client Toggle function with
    /// the image, RowIndex + 1 and grid number 1.
    /// </summary>
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.Header)
        {
            // The SRNO header text is cleared because that column holds the toggle images, not
            // serial numbers.
            if (e.Row.Cells[0].Text.Contains("SRNO") && e.Row.Cells[1].Text != " ")
            {
                e.Row.Cells[0].Text = "";
            }
        }
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            if (e.Row.Cells[1].Text.Contains("-") && !e.Row.Cells[1].Text.Contains("STATE"))
            {
                e.Row.Style["display"] = "none";
            }
            else
            {
                if (e.Row.Cells[1].Text != " ")
                {
                    e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + (e.Row.RowIndex + 1) + ",1);'  src='plus.gif' /></td></tr></table>";
                }
                else
                {
                    e.Row.Cells[0].Text = "";
                }
            }
            // A row whose label contains STATE always gets a toggle and stays visible, even when
            // the label also contains a hyphen.
            if (e.Row.Cells[1].Text.Contains("STATE"))
            {
                e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + (e.Row.RowIndex + 1) + ",1);'  src='plus.gif' /></td></tr></table>";
                e.Row.Style["display"] = "";
            }
        }
    }


    /// <summary>
    /// Same tree shaping as GridView1_RowDataBound, but it passes grid number 2 to Toggle, so the
    /// client script knows which table to expand.
    /// </summary>
    protected void GridView2_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.Header)
        {
            if (e.Row.Cells[0].Text.Contains("SRNO") && e.Row.Cells[1].Text != " ")
            {
                e.Row.Cells[0].Text = "";
            }
        }

        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            if (e.Row.Cells[1].Text.Contains("-") && !e.Row.Cells[1].Text.Contains("STATE"))
            {
                e.Row.Style["display"] = "none";
            }
            else
            {
                if (e.Row.Cells[1].Text != " ")
                {
                    e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + (e.Row.RowIndex + 1) + ",2);'  src='plus.gif' /></td></tr></table>";
                }
                else
                {
                    e.Row.Cells[0].Text = "";
                }
            }
            if (e.Row.Cells[1].Text.Contains("STATE"))
            {
                e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + (e.Row.RowIndex + 1) + ",2);'  src='plus.gif' /></td></tr></table>";
                e.Row.Style["display"] = "";
            }
        }
    }

    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        ControlId = "525";
        // The selection joins login, to-date and days with underscores; it is URL-encoded below
        // because it goes into the query string.
        fvClause = strLoginId + "_" + lblToDt.Text + "_" + txtNoOfDays.Text;
     
        string url = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + "" + "&selection=" + HttpUtility.UrlEncode(fvClause) + "&ReportHead=" + "" + "&ID=";
        // The script opens an empty window first and then points it at the favourites page.
        // JavaScriptStringEncode keeps the URL valid inside the double-quoted script string.
        string s = "<Script language=javascript>mywin=window.open(\"" + "" + "\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + HttpUtility.JavaScriptStringEncode(url) + "\";mywin.focus();</script>";
        Response.Write(s);
    }
}

/*
 * Shows a primary-versus-secondary sales report for a to-date and a stock-norm day count, in two
 * grids filled from two stored procedures, and exports it to Excel or text. btnDisplay_Click takes
 * its input either from the form or from a saved recent-report parameter string, which Page_Load
 * loads through the DisplayRecent query value. The combined DataSet is kept in Session so the
 * export buttons can reuse it on later postbacks without running the procedures again. The
 * RowDataBound handlers hide some rows and add expand toggles to others, and btnAddFavourite_Click
 * opens a popup to save the current criteria.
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
using System.Text;
using System.Collections.Generic;

public class SecondarySaleComparision : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected ScriptManager Scriptmanager2;
    protected Label Label2;
    protected TextBox lblToDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected Label lblCondition;
    protected TextBox txtNoOfDays;
    protected Label lblErrorMessage;
    protected Label lblRecentCriteria;
    protected Button btnDisplay;
    protected Button btnExcel;
    protected Button btnText;
    protected Button btnAddFavourite;
    protected GridView GridView1;
    protected GridView GridView2;
    protected HtmlForm Form1;

    private Export exp = new Export();
    private string strLoginId;
    private DataSet ds = new DataSet();
    private DateTime t;
    private DateTime t1;
    private Report rpt = new Report();
    private string abc = "";
    private GenClass objGen = new GenClass();
    private string ControlId = "";
    private string fvClause = "";
    private string execStmt = "";
    private string execStmtCriteria = "";
    /// <summary>
    /// Set only from a recent-report row during Page_Load; when it is non-empty, btnDisplay_Click
    /// replays these stored arguments instead of reading the form.
    /// </summary>
    private string RecentReportParameter = "";

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Disabling the button on click blocks a second submit. The appended postback reference
        // still posts the click, because a disabled button would not submit itself.
        btnDisplay.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btnDisplay, "").ToString());
        btnExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btnExcel, "").ToString());
        strLoginId = (string)Session["LoginId"];        
        t = System.DateTime.Today.Date;
        t1 = new System.DateTime(t.Year, 1, 1); 
        if (!this.Page.IsPostBack)
        {
            // Month and day are not zero-padded, so a single-digit month or day is written as one
            // digit.
            lblToDt.Text = t.Year.ToString() + "-" + t.Month.ToString() + "-" + t.Day.ToString();

            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                // Only the text after the last '_' of DisplayRecent is passed as the record key;
                // for a value such as name_42 that is 42.
                OdbcDataReader objODBCDatareader = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                // If several rows come back, the last row's values are the ones kept.
                while (objODBCDatareader.Read())
                {

                    lblRecentCriteria.Text = HttpUtility.HtmlEncode(objODBCDatareader["criteria"].ToString());
                    RecentReportParameter = objODBCDatareader["parameter"].ToString();
                }
                objODBCDatareader.Close();
                // Called directly so the stored report appears on the first load without a click.
                btnDisplay_Click(sender, e);
            }
        }
    }

    /// <summary>
    /// Fills TABLEONE from prPrimaryVsSecondaryAnalysis and TABLETWO from
    /// prPrimaryVsSecondaryCompare on one connection, then binds both grids. strSql stays empty
    /// when neither branch runs a query, and then binding and the enabling of the export buttons
    /// are skipped.
    /// </summary>
    protected void btnDisplay_Click(object sender, System.EventArgs e)
    {
        OdbcConnection objODBCConnection = null;
        ds = new DataSet();
        string strSql = "";
        try
        {
            objODBCConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            OdbcDataAdapter objODBCDataAdapter = new OdbcDataAdapter();
            objODBCConnection.Open();
            if (RecentReportParameter != "")
            {
                // The stored string has the form 'login','date','days'. Cutting at the last comma
                // keeps only the first two values, matching the two-argument call in the form
                // branch; for example 'u','D','7' runs EXEC with 'u','D'.
                strSql = "EXEC prPrimaryVsSecondaryAnalysis " + RecentReportParameter.Substring(0, RecentReportParameter.LastIndexOf(','));
                objODBCDataAdapter = new OdbcDataAdapter(strSql, objODBCConnection);
                objODBCDataAdapter.SelectCommand.CommandTimeout = 0;
                objODBCDataAdapter.Fill(ds, "TABLEONE");

                // The compare procedure receives all three stored values as bound parameters,
                // after SplitProcedureArguments strips their quotes.
                objODBCDataAdapter = CreateCompareAdapter(SplitProcedureArguments(RecentReportParameter), objODBCConnection);
            }
            else if (rpt.ValidateDate(lblToDt.Text, "yyyy-MM-dd"))
            {
                if (txtNoOfDays.Text != "")
                {
                    DateTime dtTo = DateTime.Parse(lblToDt.Text);
                    // Quotes are doubled only for the stored execStmt text, which a later replay
                    // places inside EXEC.
                    string noOfDays = txtNoOfDays.Text.Replace("'", "''");
                    lblRecentCriteria.Text = "";
                    execStmt = "'" + strLoginId + "','" + dtTo.ToString("yyyy-MM-dd") + "','" + noOfDays + "'";
                    execStmtCriteria = "TODATE:" + dtTo.ToString("yyyy-MM-dd") + ", STOCKNORM(N)DAYS:" + txtNoOfDays.Text; ;
                    Session["ProcedureName"] = "prPrimaryVsSecondaryAnalysis";
                    string strSubMenu = Session["SubMenu"].ToString();
                    // Saves this run as a recent report; execStmt is the parameter string that a
                    // later replay splits. The procedure name and SubMenu, joined by '_', form the
                    // key. Session["SubMenu"] must be set, otherwise ToString throws an exception
                    // that is not an OdbcException and so escapes the catch below.
                    objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"].ToString() + '_' + strSubMenu, execStmt, execStmtCriteria, "");

                    strSql = "EXEC prPrimaryVsSecondaryAnalysis '" + strLoginId + "','" + dtTo.ToString("yyyy-MM-dd") + "'";
                    objODBCDataAdapter = new OdbcDataAdapter(strSql, objODBCConnection);
                    objODBCDataAdapter.SelectCommand.CommandTimeout = 0;
                    objODBCDataAdapter.Fill(ds, "TABLEONE");
                    Session["ErrorPosition"] = "After EXEC prPrimaryVsSecondaryAnalysis";
                    objODBCDataAdapter = CreateCompareAdapter(new string[] { strLoginId ?? "", dtTo.ToString("yyyy-MM-dd"), txtNoOfDays.Text }, objODBCConnection);
                    Session["ErrorPosition"] = "After EXEC prPrimaryVsSecondaryCompare";
                   
                }
                else
                {
                    // strSql stays empty here, so the binding block below does not run.
                    lblErrorMessage.Text = "Stock Norms Cannot be Blank";
                }
            }
            if (strSql != "")
            {
                // Both branches leave objODBCDataAdapter pointing at the compare call; a timeout
                // of 0 lets it run with no time limit.
                objODBCDataAdapter.SelectCommand.CommandTimeout = 0;
                objODBCDataAdapter.Fill(ds, "TABLETWO");

                // Cached for btnExcel_Click and btnText_Click, which run on later requests.
                Session["DataSet"] = ds;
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
        catch (OdbcException oe)
        {
            // Only OdbcException is caught here; other exceptions still pass through the finally
            // block and propagate.
            exp.WriteToLog("SecondaySaleComparison.aspx.cs :btnDisplay_Click()",oe.ToString());
        }
        finally
        {
            if (objODBCConnection.State == ConnectionState.Open)
            {
                objODBCConnection.Close();
            }
        }
    }

    private static OdbcDataAdapter CreateCompareAdapter(string[] values, OdbcConnection connection)
    {
        string[] markers = Array.ConvertAll(values, v => "?");
        OdbcCommand cmd = new OdbcCommand("{CALL prPrimaryVsSecondaryCompare(" + string.Join(",", markers) + ")}", connection);
        for (int i = 0; i < values.Length; i++)
        {
            cmd.Parameters.AddWithValue("@p" + i, values[i]);
        }
        return new OdbcDataAdapter(cmd);
    }

    /// <summary>
    /// Splits a comma-separated argument list. Text inside single quotes is taken literally, with
    /// '' read as one quote; commas outside quotes end a value, and whitespace outside quotes is
    /// dropped. Example: 'a','it''s', 7 gives a, it's and 7. Empty input gives one empty value, and
    /// a trailing comma adds an empty last value.
    /// </summary>
    private static string[] SplitProcedureArguments(string parameters)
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
                    // A doubled quote inside a quoted value stands for one quote; i is advanced
                    // past the second quote of the pair.
                    if (i + 1 < parameters.Length && parameters[i + 1] == '\'')
                    {
                        current.Append('\'');
                        i++;
                    }
                    else
                    {
                        inQuotes = false;
                    }
                }
                else
                {
                    current.Append(c);
                }
            }
            else if (c == '\'')
            {
                inQuotes = true;
            }
            else if (c == ',')
            {
                values.Add(current.ToString());
                current.Length = 0;
            }
            else if (!char.IsWhiteSpace(c))
            {
                current.Append(c);
            }
        }
        values.Add(current.ToString());
        return values.ToArray();
    }

    protected void btnExcel_Click(object sender, EventArgs e)
        {
            try
            {
                DataSet objDS = (DataSet)Session["DataSet"];
                // With no cached DataSet, for example before any display, the click does nothing.
                if (objDS != null)
                {
                    // In the file timestamp, hh is the 12-hour clock and MMM is the month
                    // abbreviation.
                    string sFileName = Session["UserName"] + "_SecondaySaleComparison_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                    Response.Clear();
                    Response.AddHeader("content-disposition", "attachment;filename=" + sFileName);
                    Response.Charset = "";
                    Response.ContentType = "application/ms-excel";
                    abc = exp.Export_Master_Excel((string)Session["CompName"], "Seconday Sale Comparison", "", "", "", objDS, true, true);
                    Response.Write(abc);
                    // Response.End stops the request, so only the exported workbook is sent.
                    Response.End();
                 }
            }
            catch (OdbcException oe)
            {
                exp.WriteToLog("SecondaySaleComparison.aspx.cs :btnExcel_Click()",oe.ToString());
            }
        }

        protected void btnText_Click(object sender, EventArgs e)
        {
            try
            {
                string strTextFilename;
                string strText;
                Export objExport;
                strTextFilename = Session["UserName"] + "_SecondaySaleComparison_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".txt";
                objExport = new Export();
                Response.Clear();
                Response.AddHeader("content-disposition", "attachment;filename=" + strTextFilename);
                Response.Charset = "";
                Response.ContentType = "application/vnd.text";
                Session["ErrorPosition"] = "Before Export_To_Text()";
                strText = "";
                strText = objExport.Export_To_Text((string)Session["CompName"], "Seconday Sale Comparison", "", "", "", (DataSet)Session["DataSet"], true, true);
                Response.Write(strText);
                Response.End();
                ds = (DataSet)Session["DataSet"];
            }
            catch (OdbcException oe)
            {
                exp.WriteToLog("SecondaySaleComparison.aspx.cs :btnText_Click()",oe.ToString());
            }
        }

    protected void GridView1_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.Header)
        {
            // A header cell holding a single space counts as blank, so the SRNO header is cleared
            // only when the second header cell has content.
            if (e.Row.Cells[0].Text.Contains("SRNO") && e.Row.Cells[1].Text != " ")
            {
                e.Row.Cells[0].Text = "";             
            }
        }



        if (e.Row.RowType == DataControlRowType.DataRow)
            {                
                // Rows whose second cell contains '-' but not STATE start hidden. Other non-blank
                // rows get a plus image that calls the client Toggle with the one-based row number
                // and grid 1. A STATE row always gets the toggle and is shown, even if it contains
                // '-'; for example STATE-X is shown with a toggle, while A-1 is hidden.
                if (e.Row.Cells[1].Text.Contains("-") && !e.Row.Cells[1].Text.Contains("STATE") )
                {
                    e.Row.Style["display"] = "none";            
                }
                else if (e.Row.Cells[1].Text != " ")
                {
                    e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + Convert.ToString(e.Row.RowIndex + 1) + ",1);'  src='plus.gif' /></td></tr></table>";                    
                }
                else
                {
                    e.Row.Cells[0].Text = "";
                }
                if (e.Row.Cells[1].Text.Contains("STATE"))
                {

                    e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + Convert.ToString(e.Row.RowIndex + 1) + ",1);'  src='plus.gif' /></td></tr></table>";
                    e.Row.Style["display"] = "";
                }                
            }
        }
    /// <summary>
    /// Follows the same rules as GridView1_RowDataBound, but Toggle receives 2 to tell the second
    /// grid apart.
    /// </summary>
    protected void GridView2_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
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
                else if (e.Row.Cells[1].Text != " ")
                {
                    e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + Convert.ToString(e.Row.RowIndex + 1) + ",2);'  src='plus.gif' /></td></tr></table>";

                }
                else
                {
                    e.Row.Cells[0].Text = "";
                }
                if (e.Row.Cells[1].Text.Contains("STATE"))
                {

                    e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + Convert.ToString(e.Row.RowIndex + 1) + ",2);'  src='plus.gif' /></td></tr></table>";
                    e.Row.Style["display"] = "";
                }
            }
        }

    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        ControlId = "525" ;
        // The login, date and day count are joined with '_' and URL-encoded into the selection
        // query value of AddFavouriteReport.aspx, which opens in a popup.
        fvClause = HttpUtility.UrlEncode(strLoginId + "_" + lblToDt.Text + "_" + txtNoOfDays.Text);
         
        string strScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=&selection=" + fvClause + "&ReportHead=&ID=" + "\";mywin.focus();</script>";
        Response.Write(strScript);
    }
    }

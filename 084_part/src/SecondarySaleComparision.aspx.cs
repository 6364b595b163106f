/*
 * Runs two stored procedures, prPrimaryVsSecondaryAnalysis and prPrimaryVsSecondaryCompare, shows
 * their results in two expandable grids, and exports the combined DataSet. A display comes either
 * from form input (a to-date and a stock-norm day count) or, on first load, from a saved
 * recent-report parameter string, which ParseQuotedValues splits. A form-based display also
 * records itself as a recent report, in the same quoted format that the recent path parses back.
 * The filled DataSet is kept in session, where the Excel and text export handlers read it. The
 * favourites button opens a popup with the current selection.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
    using System.Data.Odbc;

public partial class SecondarySaleComparision : System.Web.UI.Page
{

    private Export exp = new Export();
    private DataSet ds = new DataSet();
    private Report rpt = new Report();
    private string abc = "";
    private string strLoginId;
    private GenClass objGen = new GenClass();
    private string ControlId = "";
    private string fvClause = "";
    private string execStmt = "";
    private string execStmtCriteria = "";
    private string RecentReportParameter = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        // Disabling the button on click blocks a second submit. The explicit postback reference
        // still sends the click event, because a disabled button does not submit itself.
        btnDisplay.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnDisplay, ""));
        btnExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExcel, ""));
        strLoginId = (string)Session["LoginId"];
        t = DateTime.Today.Date;
        t1 = new DateTime(t.Year, 1, 1);
        OdbcDataReader odrr;
        if (!Page.IsPostBack)
        {
            // Built from unpadded parts, so single-digit months and days keep one digit.
            lblToDt.Text = t.Year + "-" + t.Month + "-" + t.Day;
            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                // Only the text after the last '_' is passed as the record key. For example,
                // "x_y_42" gives "42".
                odrr = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                while (odrr.Read())
                {
                    lblRecentCriteria.Text = odrr["criteria"].ToString();
                    // If several rows come back, the last one wins. This field is not kept across
                    // postbacks, so it affects only this request's display.
                    RecentReportParameter = odrr["parameter"].ToString();
                }
                btnDisplay_Click(sender, e);
            }
        }
    }
    private DateTime t;
    private DateTime t1;

    /// <summary>
    /// The recent-parameter path takes priority. Otherwise a valid date label and a non-empty day
    /// count are needed. If neither path sets strQry, nothing is bound. Only OdbcException is
    /// caught, so other errors leave after the finally block.
    /// </summary>
    protected void btnDisplay_Click(object sender, EventArgs e)
    {
        OdbcConnection objOdbcCon = null;
        ds = new DataSet();
        string strQry = "";
        try
        {
            objOdbcCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            OdbcDataAdapter objOdbcAdp = new OdbcDataAdapter();
            objOdbcCon.Open();
            if (RecentReportParameter != "")
            {
                string[] recentValues = ParseQuotedValues(RecentReportParameter);
                // Example: "'A','B','C'" gives A and B to the analysis procedure, since the last
                // value is left off, and all three to the compare procedure. This matches the
                // login, date and day-count string saved below. A string that will not parse, or
                // that has only one value, leaves strQry empty.
                if (recentValues != null && recentValues.Length > 1)
                {
                    strQry = "EXEC prPrimaryVsSecondaryAnalysis " + string.Join(",", Enumerable.Repeat("?", recentValues.Length - 1));
                    objOdbcAdp = new OdbcDataAdapter(strQry, objOdbcCon);
                    for (int i = 0; i < recentValues.Length - 1; i++)
                    {
                        objOdbcAdp.SelectCommand.Parameters.AddWithValue("@p" + i, recentValues[i]);
                    }
                    objOdbcAdp.SelectCommand.CommandTimeout = 0;
                    objOdbcAdp.Fill(ds, "TABLEONE");
                    objOdbcAdp = new OdbcDataAdapter("EXEC prPrimaryVsSecondaryCompare " + string.Join(",", Enumerable.Repeat("?", recentValues.Length)), objOdbcCon);
                    for (int i = 0; i < recentValues.Length; i++)
                    {
                        objOdbcAdp.SelectCommand.Parameters.AddWithValue("@p" + i, recentValues[i]);
                    }
                }
            }
            else
                if (rpt.ValidateDate(lblToDt.Text, "yyyy-MM-dd"))
                {
                    if (txtNoOfDays.Text != "")
                    {
                        DateTime date = System.DateTime.Parse(lblToDt.Text);

                        lblRecentCriteria.Text = "";
                        // Single quotes are doubled so that ParseQuotedValues can later undo them
                        // exactly.
                        execStmt = "'" + (strLoginId ?? "").Replace("'", "''") + "','" + date.ToString("yyyy-MM-dd") + "','" + txtNoOfDays.Text.Replace("'", "''") + "'";
                        execStmtCriteria = "TODATE:" + date.ToString("yyyy-MM-dd") + ", STOCKNORM(N)DAYS:" + txtNoOfDays.Text;
                        Session["ProcedureName"] = "prPrimaryVsSecondaryAnalysis";
                        // Throws if the SubMenu session value is missing; that exception is not
                        // caught here.
                        string SubMenuOptions = Session["SubMenu"].ToString();
                        // Saves the quoted values and the readable criteria so that this display
                        // can be replayed later from the recent-report path.
                        objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + SubMenuOptions, execStmt, execStmtCriteria, "");
                        // The analysis procedure gets only the login and the date; the day count
                        // goes only to the compare procedure.
                        strQry = "EXEC prPrimaryVsSecondaryAnalysis '" + strLoginId + "','" + date.ToString("yyyy-MM-dd") + "'";
                        objOdbcAdp = new OdbcDataAdapter(strQry, objOdbcCon);
                        objOdbcAdp.SelectCommand.CommandTimeout = 0;
                        objOdbcAdp.Fill(ds, "TABLEONE");
                        Session["ErrorPosition"] = "After EXEC prPrimaryVsSecondaryAnalysis";
                        objOdbcAdp = new OdbcDataAdapter("EXEC prPrimaryVsSecondaryCompare ?,?,?", objOdbcCon);
                        objOdbcAdp.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                        objOdbcAdp.SelectCommand.Parameters.AddWithValue("@ToDate", date.ToString("yyyy-MM-dd"));
                        objOdbcAdp.SelectCommand.Parameters.AddWithValue("@NoOfDays", txtNoOfDays.Text);
                        Session["ErrorPosition"] = "After EXEC prPrimaryVsSecondaryCompare";
                    }
                    else
                    {
                        lblErrorMessage.Text = "Stock Norms Cannot be Blank";
                    }
                }
            // Both paths leave objOdbcAdp holding the compare command, so TABLETWO is filled here
            // whichever path ran.
            if (strQry != "")
            {
                objOdbcAdp.SelectCommand.CommandTimeout = 0;
                objOdbcAdp.Fill(ds, "TABLETWO");
                // Stored for the export handlers, which read it on later postbacks.
                Session["DataSet"] = ds;
                // Counts the columns of TABLEONE, the first table filled.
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
        catch (OdbcException Ex)
        {
            exp.WriteToLog("SecondaySaleComparison.aspx.cs :btnDisplay_Click()", Ex.ToString());
        }
        finally
        {
            if (objOdbcCon.State == ConnectionState.Open)
            {
                objOdbcCon.Close();
            }
        }
    }
    /// <summary>
    /// Splits a comma-separated list of single-quoted values. Whitespace is allowed around each
    /// value, and '' inside a value stands for one quote. Example: " 'a''b' , 'c' " gives ["a'b",
    /// "c"]. An unquoted value, an unclosed quote, a trailing comma or other characters between
    /// values return null. Empty text returns an empty array.
    /// </summary>
    private static string[] ParseQuotedValues(string text)
    {
        var values = new System.Collections.Generic.List<string>();
        int i = 0;
        while (i < text.Length)
        {
            while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
            if (i >= text.Length || text[i] != '\'') return null;
            i++;
            var sb = new System.Text.StringBuilder();
            while (true)
            {
                if (i >= text.Length) return null;
                if (text[i] == '\'')
                {
                    // A doubled quote is kept as one literal quote and parsing continues; a single
                    // quote ends the value.
                    if (i + 1 < text.Length && text[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                    i++;
                    break;
                }
                sb.Append(text[i++]);
            }
            values.Add(sb.ToString());
            while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
            if (i < text.Length)
            {
                if (text[i] != ',') return null;
                i++;
                // A comma must be followed by another value, so "'a'," is rejected.
                if (i >= text.Length) return null;
            }
        }
        return values.ToArray();
    }
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            DataSet ds = (DataSet)Session["DataSet"];
            // Does nothing if no display has stored a DataSet in this session.
            if (ds != null)
            {
                // The name is the user name plus a timestamp. "hh" is the 12-hour clock, so
                // morning and evening exports of the same minute can share a name.
                string outputFileName = "" + (string)Session["UserName"] + "_SecondaySaleComparison_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                Response.Clear();
                Response.AddHeader("content-disposition", "attachment;filename=" + outputFileName + "");
                Response.Charset = "";
                Response.ContentType = "application/ms-excel";
                abc = exp.Export_Master_Excel((string)Session["CompName"], "Seconday Sale Comparison", "", "", "", ds, true, true);
                Response.Write(abc);
                // Ends the response so that nothing else from the page is added to the file.
                Response.End();
            }
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("SecondaySaleComparison.aspx.cs :btnExcel_Click()", Ex.ToString());
        }
    }
    protected void btnText_Click(object sender, System.EventArgs e)
    {
        try
        {
            string outputFileName = "" + (string)Session["UserName"] + "_SecondaySaleComparison_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".txt";
            Export exp = new Export();
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + outputFileName + "");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            Session["ErrorPosition"] = "Before Export_To_Text()";
            string abc = "";
            // Reads the DataSet from session directly, with no null check unlike the Excel
            // handler.
            abc = exp.Export_To_Text((string)Session["CompName"], "Seconday Sale Comparison", "", "", "", (DataSet)Session["DataSet"], true, true);
            Response.Write(abc);
            Response.End();
            ds = (DataSet)Session["DataSet"];
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("SecondaySaleComparison.aspx.cs :btnText_Click()", Ex.ToString());
        }
    }
    /// <summary>
    /// Rows whose second cell contains "-" but not "STATE" start hidden. Every other non-blank row
    /// gets a plus image that calls Toggle with RowIndex + 1 and 1 for this grid. GridView renders
    /// an empty cell as "&amp;nbsp;", which is why that text counts as blank.
    /// </summary>
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.Header)
        {
            if (e.Row.Cells[0].Text.Contains("SRNO") && e.Row.Cells[1].Text != "&nbsp;")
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
                if (e.Row.Cells[1].Text != "&nbsp;")
                {
                    e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + (e.Row.RowIndex + 1) + ",1);'  src='plus.gif' /></td></tr></table>";
                }
                else
                {
                    e.Row.Cells[0].Text = "";
                }
            // A "STATE" row, even one containing "-", always gets the toggle image and is forced
            // visible.
            if (e.Row.Cells[1].Text.Contains("STATE"))
            {
                e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + (e.Row.RowIndex + 1) + ",1);'  src='plus.gif' /></td></tr></table>";
                e.Row.Style["display"] = "";
            }


        }
    }

    /// <summary>
    /// Same rules as GridView1, but Toggle gets 2 as its last argument so the script can tell the
    /// two grids apart.
    /// </summary>
    protected void GridView2_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.Header)
        {
            if (e.Row.Cells[0].Text.Contains("SRNO") && e.Row.Cells[1].Text != "&nbsp;")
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
            if (e.Row.Cells[1].Text != "&nbsp;")
            {
                e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + (e.Row.RowIndex + 1) + ",2);'  src='plus.gif' /></td></tr></table>";
            }
            else
            {
                e.Row.Cells[0].Text = "";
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
        // The login, the date label and the day count are joined with '_' and URL-encoded as the
        // selection passed to the favourites page.
        fvClause = strLoginId + "_" + lblToDt.Text + "_" + txtNoOfDays.Text;
        string strQry = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + "" + "&selection=" + HttpUtility.UrlEncode(fvClause) + "&ReportHead=" + "" + "&ID=";
        // Opens a blank popup and then points it at the favourites page, with the window size and
        // position fixed here.
        string strScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + strQry + "\";mywin.focus();</script>";
        Response.Write(strScript);
    }
}

/*
 * Renders a stock-and-sales report for one state as an HTML table that can also be downloaded as
 * an .xls file. On first load the state list is filled from distinct pdistributor rows. If a
 * DisplayRecent query value is present, the saved criteria and argument string for that entry are
 * loaded and the report is built at once. btnGenerate_Click runs the [prSTK&SALES] procedure with
 * ODBC '?' parameters and passes the DataSet to Export_Master_Excel. The resulting HTML is kept in
 * lblDistrictReport, so btnExcel_Click can send it later without querying again, and
 * btnAddFavourite_Click reads the criteria that generation stored in Session.
 */
using System;
using System.Data;
using System.Configuration;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Odbc;
public partial class _Default : System.Web.UI.Page
{
    OdbcConnection conn;
    /// <summary>
    /// Holds the last generated HTML. Like the other instance fields, it is rebuilt for each
    /// request, so only the label keeps the report across postbacks.
    /// </summary>
    string abc = "";
    Export exp = new Export();
    GenClass objGen = new GenClass();
    CLImport.TestMailImport tmImport = new CLImport.TestMailImport();
    string execStmt = "",execStmtCriteria="";
    /// <summary>
    /// Non-empty only while a DisplayRecent request is being handled in Page_Load. It switches
    /// btnGenerate_Click and Export_Master_Excel to the replay path.
    /// </summary>
    string RecentReportParameter = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        // Disabling a button stops the browser from posting it, so the explicit postback reference
        // still fires the server click while blocking a second submit.
        btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGenerate, ""));
        btnExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExcel, ""));
        btnAddFavourite.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnAddFavourite, ""));
        // Clears any message left in view state from an earlier request.
        lblMessage.Text = "";
        if (!Page.IsPostBack)
        {
            // The state list is bound only on the first request. On postbacks, view state keeps
            // the items and the user's selected state.
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            DataSet oDS = new DataSet();
            OdbcDataAdapter oDA = new OdbcDataAdapter("select distinct stateid,state from pdistributor where stateid is not null and stateid <> ''", conn);
            oDA.Fill(oDS, "State");
            ddlState.DataSource = oDS.Tables["State"];
            ddlState.DataTextField = "state";
            ddlState.DataValueField = "stateid";
            ddlState.DataBind();
            if ((Request.QueryString["DisplayRecent"] != null) && (Request.QueryString["DisplayRecent"].ToString() != ""))
            {
                // Only the text after the last '_' in DisplayRecent is used as the lookup key. For
                // example "x_y_17" gives "17", and a value with no '_' is used whole.
                OdbcDataReader dr1 = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                // If several rows come back, the last row's criteria and parameter win.
                while (dr1.Read())
                {
                    lblRecentCriteria.Text = dr1["criteria"].ToString();
                    RecentReportParameter = dr1["parameter"].ToString();
                }
                dr1.Close();
                // Runs generation in the same request, while RecentReportParameter is still set
                // from the reader above.
                btnGenerate_Click(sender, e);
            }
        }
    }
    /// <summary>
    /// Builds the query from one of two sources: a saved argument string, which takes precedence,
    /// or the date, session and state inputs. Any other case leaves str empty, so no query runs and
    /// no report is shown.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {        
        string str = "";
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            DataSet oDS;
            OdbcDataAdapter oDA = new OdbcDataAdapter();
            conn.Open();
            // Replay path. A malformed saved string makes ParseProcedureArguments return null,
            // which leaves str empty and skips the query.
            if (RecentReportParameter != "")
            {
                string[] args = ParseProcedureArguments(RecentReportParameter);
                if (args != null)
                {
                    StringBuilder placeholders = new StringBuilder();
                    // Emits one '?' per parsed argument. For example, three arguments give
                    // "?,?,?".
                    for (int k = 0; k < args.Length; k++)
                    {
                        placeholders.Append(k == 0 ? "?" : ",?");
                    }
                    str = "exec [prSTK&SALES] " + placeholders.ToString();
                    oDA = new OdbcDataAdapter(str, conn);
                    for (int k = 0; k < args.Length; k++)
                    {
                        // ODBC binds parameters by position, so the "@p" names only need to be
                        // distinct.
                        oDA.SelectCommand.Parameters.AddWithValue("@p" + k, args[k]);
                    }
                }
            }
            else
            if (txtDt.Text != "")
            {
                // strCmd and rptCriteria are read later by btnAddFavourite_Click, so a favourite
                // reflects the last generated report.
                Session["strCmd"] = "STATE:" + ddlState.SelectedValue.ToString() + " ITEMTYPE:" + (string)Session["SelDevision"];
                Session["rptCriteria"] = ddlState.SelectedItem.Text;
                lblRecentCriteria.Text = "";
                // Builds the argument list as comma-separated, quoted literals. This is the same
                // format ParseProcedureArguments accepts. For example, date 01/02/2020 and user
                // O'Neil give '01/02/2020','O''Neil',...
                execStmt = QuoteLiteral(txtDt.Text) + "," + QuoteLiteral((string)Session["UserId"]) + "," + QuoteLiteral((string)Session["SelDevision"]) + "," + QuoteLiteral(ddlState.SelectedValue.ToString());
                execStmtCriteria = "DATE:" + txtDt.Text + ", DIVISION:" + (string)Session["Devision"] + ", STATE:" + ddlState.SelectedItem.ToString();
                Session["ProcedureName"] = "prSTKAndSALES";
                string vs = Session["SubMenu"].ToString();
                // The recent-report entry is written before the procedure runs, so it is recorded
                // even if the query then fails.
                objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + vs, execStmt, execStmtCriteria, "");
                str = "Exec [prSTK&SALES] ?,?,?,?";
                oDA = new OdbcDataAdapter(str, conn);
                oDA.SelectCommand.Parameters.AddWithValue("@Date", txtDt.Text);
                // A missing session value is sent as an empty string rather than null.
                oDA.SelectCommand.Parameters.AddWithValue("@UserId", (string)Session["UserId"] ?? "");
                oDA.SelectCommand.Parameters.AddWithValue("@Division", (string)Session["SelDevision"] ?? "");
                oDA.SelectCommand.Parameters.AddWithValue("@State", ddlState.SelectedValue.ToString());
            }
            else
            {
                lblMessage.Text = "Date should not be blank";
            }
            if (str != "")
            {
                oDS = new DataSet();
                // A timeout of 0 lets the procedure run without a time limit.
                oDA.SelectCommand.CommandTimeout = 0;
                oDA.Fill(oDS);
                if (RecentReportParameter != "")
                {
                    // Replay passes no criteria line, because the dropdown may not match the saved
                    // run.
                    abc = Export_Master_Excel(oDS, "");
                }
                else
                    abc = Export_Master_Excel(oDS, "State : " + ddlState.SelectedItem);
                lblDistrictReport.Text = abc;
                // Export and favourite actions become available only after a report has been
                // built.
                btnExcel.Enabled = true;
                btnAddFavourite.Enabled = true;
            }
        }
        catch (OdbcException eq)
        {
            // Database errors are logged and not shown to the user. The page stays as it was, with
            // no report.
            exp.WriteToLog("STKAndSale.aspx.cs :btnGenerate_Click()", eq.ToString());
        }
        finally
        {
            // The connection is opened inside the try, so it is closed only if the open succeeded.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    /// <summary>
    /// Turns every table of the DataSet into HTML, from the last table to the first. It uses
    /// session-held CSS strings for styles and the fixed column-group headings. Only OdbcException
    /// is caught, and then whatever was built so far is returned.
    /// </summary>
    public string Export_Master_Excel(DataSet oDS, string Criteria)
    {

        // Each session style string is wrapped in double quotes so it can be used as a style
        // attribute value.
        string maintitle = "\"" + Session["excelMainHeader"] + "\"";
        string subtitle = "\"" + Session["excelHeader"] + "\"";
        string title = "\"" + Session["excelTitle"] + "\"";
        string firsttd = "\"" + Session["excelTD"] + "\"";
        string ttlstyle = "\"" + Session["excelTotal"] + "\"";
        
        StringBuilder sb = null;
        string cst = "";
        // These session keys record how far the export got, for error reporting outside this
        // method.
        HttpContext.Current.Session["ErrorLocation"] = "STKAndSale, Export_Master_Excel Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";


        try
        {
            System.IO.StringWriter sw = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter hw = new System.Web.UI.HtmlTextWriter(sw);
            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            sb.Append("<table>");
            if (RecentReportParameter != "")
            {
                // The title cell opened here, or in the else branch, is closed by the first
                // "</TD></tr>" inside the loop.
                sb.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + maintitle.ToString() + "> ");
            }
            else
                sb.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + maintitle.ToString() + "> " + ddlState.SelectedItem.Text.ToString() + " DISTRIBUTOR'S STOCK POSITION AS ON " + HttpUtility.HtmlEncode(txtDt.Text));

            // Tables are rendered in reverse order. Every pass after the first starts with a
            // closing tag for a title cell that is already closed.
            for (int helper = oDS.Tables.Count - 1; helper > -1; helper--)
            {
                int columnCount = oDS.Tables[helper].Columns.Count;
                sb.Append("</TD></tr>");
                sb.Append("<tr><TD colspan=" + columnCount + " style=" + title.ToString() + ">" + Criteria);
                sb.Append("</TD></tr>");
                sb.Append("<tr><TD style=" + title.ToString() + " colspan=" + columnCount + ">");
                sb.Append("</TD></tr></table>");
                sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-family: Verdana, Arial, Helvetica, sans-serif;\" >");
                sb.Append("<tr style=" + subtitle.ToString() + ">");
                sb.Append("<td width ='30px'> </td>");
                // The group headings span fixed counts: 1+7+1+1+2+2 = 14 columns, whatever the
                // procedure returns.
                sb.Append("<td  align=\"center\" colspan=\"7\"> PLAN VS ACH</td>");
                sb.Append("<td  width ='30px'>STOCK NORMS </td>");
                sb.Append("<td  width ='30px'>NO.OFDAY'SSTOCK ONNORMS </td>");
                sb.Append("<td  align=\"center\" colspan=\"2\"> %ACHIEVEMENT</td>");
                sb.Append("<td  align=\"center\" colspan=\"2\"> </td>");
                sb.Append("</tr>");
                sb.Append("<tr style=" + subtitle.ToString() + ">");
                for (int j = 0; j <= oDS.Tables[helper].Columns.Count - 1; j++)
                {
                    string scol = oDS.Tables[helper].Columns[j].ColumnName.ToString();
                    tmImport = new CLImport.TestMailImport();
                    string str = oDS.Tables[helper].Columns[j].ColumnName.ToString();
                    // The "ACH_" prefix is removed from header text. For example "ACH_MAR" shows
                    // as "MAR".
                    if (str.Contains("ACH_") == true)
                    {
                        sb.Append("<td width ='30px' > " + str.Replace("ACH_", "") + " </td>");
                    }
                    else
                        sb.Append("<td width ='30px' > " + str.ToString() + " </td>");
                }

                sb.Append("</tr>");
                for (int i = 0; i <= oDS.Tables[helper].Rows.Count - 1; i++)
                {
                    bool blnSpan = false;
                    // The row style is chosen from column 1. Total and SubTotal rows use the total
                    // style, and other rows are white and right-aligned.
                    if (oDS.Tables[helper].Rows[i][1].ToString() == "Total")
                    {
                        sb.Append("<tr style=" + ttlstyle.ToString() + ">");
                    }
                    else if (oDS.Tables[helper].Rows[i][1].ToString().Contains("SubTotal") == true)
                    {
                        sb.Append("<tr style=" + ttlstyle.ToString() + ">");
                    }
                    else
                        sb.Append("<tr align=right style=" + "\"background-color:#FFF;font-size:8pt;\"" + ">");

                    for (int j = 0; j <= oDS.Tables[helper].Columns.Count - 1; j++)
                    {

                        if (blnSpan == false)
                        {
                            bool bln = IsNumeric(oDS.Tables[helper].Rows[i][j].ToString());
                            string strsub = oDS.Tables[helper].Rows[i][1].ToString();
                            // REGION cells are merged by rowspan. The final row never takes this
                            // branch and is formatted like any other cell.
                            if (oDS.Tables[helper].Columns[j].ColumnName == "REGION" && i < oDS.Tables[helper].Rows.Count - 1)
                            {
                                // A cell is written only when the region changes to a new
                                // non-empty value. Later rows of the same region emit nothing
                                // here, because the rowspan already covers them.
                                if (cst != oDS.Tables[helper].Rows[i][j].ToString() && oDS.Tables[helper].Rows[i][j].ToString() != "")
                                {
                                    cst = oDS.Tables[helper].Rows[i][j].ToString();
                                    int n = 1;
                                    // Counts rows from i until the next cell to the right of
                                    // REGION equals "Total". For example, region starting at row 3
                                    // with Total at row 6 gives n = 4, spanning rows 3 to 6.
                                    for (int helper2 = i; oDS.Tables[helper].Rows[helper2][j + 1].ToString() != "Total"; helper2++)
                                    {
                                        n = n + 1;
                                    }
                                    // When the name is shorter than the span, it is stacked one
                                    // letter per line. For example "NE" with n = 4 becomes
                                    // N<br>E<br>.
                                    if (cst.Length < n)
                                    {
                                        string nss = "";
                                        foreach (char c in cst)
                                        {
                                            nss = nss + c + "<br>";
                                        }
                                        sb.Append("<td align=center valign=middle rowspan=" + n + "><b>" + nss + "</b></td>");
                                    }
                                    else
                                        sb.Append("<td align=center valign=middle rowspan=" + n + "><b>" + cst + "</b></td>");
                                }
                            }
                            else if (strsub == "SUBTOTAL" || strsub == "GRANDTOTAL")
                            {
                                if (bln == true)
                                    sb.Append("<td style=" + ttlstyle.ToString() + "><font color='white'><b>" + oDS.Tables[helper].Rows[i][j].ToString() + "</b></font></td>");

                                else
                                    sb.Append("<td style=" + ttlstyle.ToString() + "><font color='white'><b>" + oDS.Tables[helper].Rows[i][j].ToString() + "</b></font></td>");
                            }
                            else if (bln == true)
                                sb.Append("<td align=right>" + oDS.Tables[helper].Rows[i][j].ToString() + "</td>");
                            else if (oDS.Tables[helper].Rows[i][j].ToString().Contains("SubTotal") == true)
                                sb.Append("<td align=left>" + oDS.Tables[helper].Rows[i][j].ToString().Replace("SubTotal", "") + "</td>");
                            else if (oDS.Tables[helper].Rows[i][j].ToString() == "Total")
                                sb.Append("<td align=left>" + cst + " " + oDS.Tables[helper].Rows[i][j].ToString() + "</td>");
                            else if (oDS.Tables[helper].Rows[i][j].ToString() == "Grand Total")
                                sb.Append("<td align=left>Total  " +ddlState.SelectedItem.Text.ToString() + "</td>");
                            else if (oDS.Tables[helper].Rows[i][j].ToString().IndexOf(":") >= 0)
                            {
                                // A colon at index 14 or 15 keeps the whole value. Any other colon
                                // position drops everything up to and including the first colon,
                                // so "A:Bolt" shows "Bolt".
                                if (oDS.Tables[helper].Rows[i][j].ToString().IndexOf(":") != 14 && oDS.Tables[helper].Rows[i][j].ToString().IndexOf(":") != 15)
                                    sb.Append("<td align=left>" + oDS.Tables[helper].Rows[i][j].ToString().Substring(oDS.Tables[helper].Rows[i][j].ToString().IndexOf(":") + 1) + "</td>");
                                else
                                    sb.Append("<td align=left>" + oDS.Tables[helper].Rows[i][j].ToString().ToString() + "</td>");

                            }
                            else if (oDS.Tables[helper].Rows[i][j].ToString().IndexOf("}") >= 0)
                            {
                                // Shows only the text after the first '}'.
                                sb.Append("<td align=left>" + oDS.Tables[helper].Rows[i][j].ToString().Substring(oDS.Tables[helper].Rows[i][j].ToString().IndexOf("}") + 1) + "</td>");
                            }
                            else
                                sb.Append("<td align=left>" + oDS.Tables[helper].Rows[i][j].ToString().ToString() + "</td>");
                        }
                    }
                    sb.Append("</tr>");
                }

            }
            sb.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";

        }
        catch (OdbcException eq)
        {
        }
        finally
        {
        }
        return sb.ToString();
    }
    /// <summary>
    /// Wraps a value in single quotes and doubles any embedded quote. Null becomes ''.
    /// </summary>
    private static string QuoteLiteral(string value)
    {
        return "'" + (value ?? "").Replace("'", "''") + "'";
    }
    /// <summary>
    /// Parses a list like 'a''b', 'c' into ["a'b", "c"]. Whitespace around items is allowed. It
    /// returns null for an empty string, an unquoted item, an unterminated quote or a missing
    /// comma.
    /// </summary>
    private static string[] ParseProcedureArguments(string parameter)
    {
        System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
        int i = 0;
        while (true)
        {
            while (i < parameter.Length && char.IsWhiteSpace(parameter[i])) i++;
            if (i >= parameter.Length || parameter[i] != '\'') return null;
            i++;
            StringBuilder value = new StringBuilder();
            while (true)
            {
                if (i >= parameter.Length) return null;
                if (parameter[i] == '\'')
                {
                    // A doubled quote inside a literal stands for one quote character. A single
                    // quote ends the literal.
                    if (i + 1 < parameter.Length && parameter[i + 1] == '\'')
                    {
                        value.Append('\'');
                        i += 2;
                        continue;
                    }
                    i++;
                    break;
                }
                value.Append(parameter[i]);
                i++;
            }
            values.Add(value.ToString());
            while (i < parameter.Length && char.IsWhiteSpace(parameter[i])) i++;
            // Success is returned only when input ends right after a complete literal. A trailing
            // comma leads back to the loop and fails at the quote check.
            if (i == parameter.Length) return values.ToArray();
            if (parameter[i] != ',') return null;
            i++;
        }
    }
    /// <summary>
    /// A value counts as numeric if it parses as Int32 or, failing that, as Double, under the
    /// current culture.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool isNum;
        int retNum;
        isNum = Int32.TryParse(NDays, out retNum);
        if (!isNum)
        {
            double retdNum;
            isNum = Double.TryParse(NDays, out retdNum);
        }
        return isNum;
    }
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        // The file name joins the user name with a timestamp such as 2020Mar05023015. hh is the
        // 12-hour clock, so morning and afternoon times can give the same name.
        string fileName = Session["UserName"] + "_STK&SALE_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
        Response.Charset = "";
        Response.ContentType = "application/ms-excel";
        // Sends the HTML kept in the label from the last generation. Excel opens it because of the
        // .xls name and content type.
        abc = lblDistrictReport.Text;
        Response.Write(abc);
        // Ends the response so the page markup is not appended to the file.
        Response.End();
    }
    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        string ControlId = "521";
        string selValue = "";
        string selText = "";
        string rptTtl = ((string)Session["rptCriteria"] ?? "").Replace(',',' ') + " DISTRIBUTORS STOCK POSITION ";

        string strNow;
        DateTime myDate = DateTime.Now;
        DateTime rdStart = DateTime.Parse(myDate.ToString());
        strNow = Convert.ToString(rdStart.ToString("yyyyMMMddhhmmss"));
        // ID joins the user id and the timestamp. It keys the per-favourite session entries that
        // the popup page can look up.
        string ID = (string)Session["UserId"] + strNow;
        Session["fvrowGrp" + ID] = "";
        selValue = "";
        selText = "WISE: CRITERIA:STATE:" + (string)Session["rptCriteria"];
        Session["strSql"] = "";
        // Copies the criteria stored by the last generation. If nothing was generated yet, this is
        // null.
        Session["selection" + ID] = (string)Session["strCmd"];
        string s = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + rptTtl + "&selection='" + selValue + "'" +
                    "&ReportHead=" + selText + "&ID=" + ID;
        // Opens AddFavouriteReport.aspx in a new sized window through script written into the
        // response.
        string ss = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");mywin.location.href=\"" + s + "\";mywin.focus();" + "</script>";
        Response.Write(ss);
    }
}

/*
 * Runs the prYTDAvailability stored procedure for a chosen executive, brand, customer class and
 * previous-year flag. It shows the result as an HTML table in Label1 and can save the same table
 * to a spreadsheet file. Each request Page_Load opens the shared connection, reads the FIRSTMONTH
 * setting and closes it again; btnGenerate_Click then fills through the same connection object,
 * and the data adapter opens it for the fill. The result DataSet is kept in Session["ds"] so
 * btnExportExcel_Click can rebuild the table on a later postback. A DisplayRecent query string
 * replays a saved parameter list through ParseSqlLiterals, and ddlUser_SelectedIndexChanged
 * reloads the brand and customer-class lists for the chosen executive.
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
using System.Collections.Generic;
using System.Text;
using System.IO;
using CLImport;

public partial class YTDAvailability : System.Web.UI.Page
{
    /// <summary>
    /// Shared by Page_Load and btnGenerate_Click, and closed in the finally block of each.
    /// </summary>
    private OdbcConnection conn;
    private string connectionString;
    private string UserId;
    private string strSelDivision;
    private DateTime t;
    private int FirstMonth;
    DataSet oDS = new DataSet();
    DataSet ds = new DataSet();
    string abc = String.Empty;
    Report Move = new Report();
    Report rpt = new Report();
    GenClass genObj = new GenClass();
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    TestMailImport clImport = new TestMailImport();
    Target smTarget = new Target();
    Linking supplierLink = new Linking();
    /// <summary>
    /// Stays empty on this page, so the tilde-stripping branch in Export_To_Excel never matches.
    /// </summary>
    public string colGroup = "";
    string tempString = "";
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Filled only when Page_Load replays a recent report; while it is non-empty, btnGenerate_Click
    /// takes the replay branch and ignores the dropdowns.
    /// </summary>
    string RecentReportParameter = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // The script disables the button in the browser and then posts back through the
            // generated reference, because a disabled button would not submit the form on its own;
            // this blocks a second click while the report runs.
            btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGenerate, "").ToString());
            btnExportExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportExcel, "").ToString());
            t = DateTime.Today;
            strSelDivision = (string)Session["SelDevision"];
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            UserId = (string)Session["UserId"];
            conn.Open();
            OdbcCommand firstMonthObj = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
            // int.Parse throws if the setting is missing or not a whole number; the catch below
            // logs it and the rest of the first-load setup is skipped.
            FirstMonth = int.Parse(firstMonthObj.ExecuteScalar().ToString());

            if (!this.Page.IsPostBack)
            {
                lblExec.Text = genObj.getLabelName("SALESMAN");
                lblBrand.Text = genObj.getLabelName("BRAND");
                lblCustClass.Text = genObj.getLabelName("CUSTOMERCLASS");
                // Only users returned by fngetuserchildren for the logged-in user, with type 1 or
                // 2, are offered as executives.
                OdbcDataAdapter da = new OdbcDataAdapter("select upper(NAME) as Name,Id  from UserMaster where id in(select usercode from fngetuserchildren('" + EscapeSql(UserId) + "')) and type in(1,2) order by Name", conn);
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds);
                ddlUser.DataSource = ds;
                ddlUser.DataTextField = "Name";
                ddlUser.DataValueField = "Id";
                ddlUser.DataBind();
                // The placeholder at index 0 is what btnGenerate_Click compares against by text to
                // reject a report with no executive chosen.
                ddlUser.Items.Insert(0, "Select Executive");

                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // The record key is the text after the last underscore, e.g.
                    // "prYTDAvailability_12" gives "12"; if several rows come back, the last one's
                    // criteria and parameters are kept.
                    OdbcDataReader rs = genObj.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    while (rs.Read())
                    {
                        lblRecentCriteria.Text = rs["criteria"].ToString();
                        RecentReportParameter = rs["parameter"].ToString();
                    }
                    rs.Close();
                    // Called directly so the replay runs on first load with no button click; the
                    // non-empty RecentReportParameter sends it down the replay branch.
                    btnGenerate_Click(sender, e);
                }
            }
        }
        catch (Exception excep)
        {
            exp.WriteToLog("YTDAvailability.aspx.cs :Page_Load ", excep.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        lblErrorMessage.Text = "";
        try
        {
            string procCall = "";
            ds = new DataSet();
            OdbcDataAdapter adapOption = new OdbcDataAdapter();
            if (RecentReportParameter != "")
            {
                // The replay text is a comma-separated list of quoted literals; each parsed value
                // becomes one positional ? parameter, so five literals produce "EXEC
                // prYTDAvailability ?,?,?,?,?". If parsing fails, procCall stays empty and nothing
                // runs.
                string[] recentArgs = ParseSqlLiterals(RecentReportParameter);
                if (recentArgs != null)
                {
                    string placeholders = "";
                    for (int p = 0; p < recentArgs.Length; p++)
                    {
                        placeholders += (p == 0) ? "?" : ",?";
                    }
                    procCall = "EXEC prYTDAvailability " + placeholders;
                    adapOption = new OdbcDataAdapter(procCall, conn);
                    foreach (string arg in recentArgs)
                    {
                        // ODBC binds parameters by position, so reusing the name "@p" for each one
                        // does not matter; only the order of the literals does.
                        adapOption.SelectCommand.Parameters.AddWithValue("@p", arg);
                    }
                }
            }
            else
            {
                if (ddlUser.SelectedItem.ToString() != "Select Executive")
                {
                    string brandId = "";
                    string customerClassId = "";
                    if (ddlUser.SelectedIndex > 0)
                    {
                        // The chosen executive replaces the session user ID for this request, and
                        // that ID is what is passed to the procedure.
                        UserId = ddlUser.SelectedValue.ToString();
                        execStmtCriteria += " EXECUTIVE:" + ddlUser.SelectedItem.ToString();
                    }
                    if (ddlBrand.SelectedIndex > 0)
                    {
                        brandId = ddlBrand.SelectedValue.ToString();
                        execStmtCriteria += ", BRAND:" + ddlBrand.SelectedItem.ToString();
                    }
                    if (ddlCustClass.SelectedIndex > 0)
                    {
                        customerClassId = ddlCustClass.SelectedValue.ToString();
                        execStmtCriteria += ", CUSTOMERCLASS:" + ddlCustClass.SelectedItem.ToString();
                    }
                    lblRecentCriteria.Text = "";

                    // This quoted, quote-doubled list is saved as the recent-report parameter;
                    // ParseSqlLiterals reads it back, so a user ID O'Neil is stored as 'O''Neil'
                    // and replayed as O'Neil. The flag is written as True or False.
                    execStmt = "'" + EscapeSql(UserId) + "','" + EscapeSql(strSelDivision) + "','" + EscapeSql(brandId) + "','" + EscapeSql(customerClassId) + "','" + chkPrvYear.Checked + "'";
                    execStmtCriteria += ", PREVIOUSYEAR:" + chkPrvYear.Checked;
                    Session["ProcedureName"] = "prYTDAvailability";
                    string subMenu = Session["SubMenu"].ToString();
                    genObj.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + subMenu, execStmt, execStmtCriteria, "");

                    // The five placeholders are filled in the order the parameters are added
                    // below, which must match the procedure's parameter order; null user or
                    // division values are sent as empty strings.
                    procCall = "EXEC prYTDAvailability ?,?,?,?,?";
                    adapOption = new OdbcDataAdapter(procCall, conn);
                    adapOption.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
                    adapOption.SelectCommand.Parameters.AddWithValue("@Division", strSelDivision ?? "");
                    adapOption.SelectCommand.Parameters.AddWithValue("@BrandId", brandId);
                    adapOption.SelectCommand.Parameters.AddWithValue("@CustomerClassId", customerClassId);
                    adapOption.SelectCommand.Parameters.AddWithValue("@PrvYear", chkPrvYear.Checked.ToString());
                }
                else
                    lblErrorMessage.Text = "Please select valid Executive.";
            }
            if (procCall != "")
            {
                // A timeout of 0 lets the procedure run with no time limit.
                adapOption.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC prYTDAvailability";
                adapOption.Fill(ds);
                // Kept in session because btnExportExcel_Click runs on a later postback and
                // rebuilds the table from this DataSet rather than calling the procedure again.
                Session["ds"] = ds;
                abc = Export_To_Excel((string)Session["CompName"], "", "", "", "", ds, true, true);
                Label1.Text = abc;
                btnExportExcel.Enabled = true;
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("YTDAvailability.aspx.cs :btnDisplay_Click()", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    /// <summary>
    /// Builds one HTML string: a title block of four centred rows spanning the first table's column
    /// count, then a bordered table for each DataTable with a header row and one row per data row.
    /// Both callers pass isColumnHeader and isSrno as true, which selects the styled branch for
    /// headers and cells.
    /// </summary>
    public string Export_To_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, Boolean isColumnHeader, Boolean isSrno)
    {
        StringBuilder sb = null;
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            StringWriter sw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(sw);
            sb = new StringBuilder();

            Int32 iColCount = oDS.Tables[0].Columns.Count;
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            sb.Append("<table>");
            sb.Append("<table><tr align=center><TD align=center colspan=" + iColCount + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" color=\"Navy\" size=\"2\">" + ReportTitle + "</FONT>");
            sb.Append("</TD></tr>");
            sb.Append("<tr><TD align=center colspan=" + iColCount + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" color=\"#191E55\" size=\"2\">" + Control + "</FONT>");
            sb.Append("</TD></tr>");
            sb.Append("<tr><TD align=center colspan=" + iColCount + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" color=\"#191E55\" size=\"2\">" + WC + "</FONT>");
            sb.Append("</TD></tr>");
            sb.Append("<tr><TD align=center colspan=" + iColCount + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" color=\"#191E55\" size=\"2\">" + Criteria + "</FONT>");
            sb.Append("</TD></tr></table>");


            // Tables are written from the last one to the first.
            for (Int32 Cnt = oDS.Tables.Count - 1; Cnt > -1; Cnt--)
            {

                if (isColumnHeader == true)
                {
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-family: Verdana, Arial, Helvetica, sans-serif;\" >");
                    //					Build Column Header for Base Table First
                    sb.Append("<tr style=\"color:#FFF;background-color:#03668D;font-weight:bold;text-align:left;font-size: 10px;\">");
                    for (Int32 GD = 0; GD <= oDS.Tables[Cnt].Columns.Count - 1; GD++)
                    {
                        string strTemp;
                        strTemp = oDS.Tables[Cnt].Columns[GD].ColumnName.ToString();
                        int iIndex = 0;
                        new TestMailImport();
                        // Strips the text up to the first tilde from a header only when colGroup
                        // names a brand or item grouping; the stripped name is not what the header
                        // cell prints.
                        if (!strTemp.Contains("-"))
                        {
                            if (!strTemp.Contains("-"))
                            {
                                if (colGroup != null)
                                {
                                    if (colGroup.Contains("BRAND") || colGroup.Contains("BRANDALIAS") || colGroup.Contains("ITEMALIAS") || colGroup.Contains("ITEM"))
                                    {
                                        if (strTemp.Contains("~"))
                                        {
                                            iIndex = strTemp.IndexOf("~");
                                            String strTemp1 = strTemp.Substring(iIndex + 1);
                                            strTemp = strTemp1;
                                        }
                                    }
                                }
                            }
                        }

                        if (isSrno == true)
                        {
                            if (isColumnHeader)
                            {
                                String strHeaderValue = oDS.Tables[Cnt].Columns[GD].ColumnName.ToString();
                                // Header names carrying a prefix are cut back: "1:Jan" prints
                                // "Jan", and when a closing brace is also present the text after
                                // it is used, so "a:b}Total" prints "Total".
                                if (strHeaderValue.IndexOf(":") >= 0)
                                {

                                    if (strHeaderValue.IndexOf("}") >= 0)
                                    {
                                        sb.Append("<td width ='30px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> " + strHeaderValue.Substring(strHeaderValue.IndexOf("}") + 1) + " </td>");
                                    }
                                    else
                                    {
                                        sb.Append("<td width ='30px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> " + strHeaderValue.Substring(strHeaderValue.IndexOf(":") + 1) + " </td>");
                                    }
                                }
                                else
                                {
                                    sb.Append("<td width ='30px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> " + strHeaderValue.ToString() + " </td>");

                                }
                            }
                        }
                        if (isSrno == false)
                        {
                            // With isSrno false, the "SL" column is left out of the header, and
                            // the row loop leaves it out as well.
                            if (isColumnHeader == true && oDS.Tables[Cnt].Columns[GD].ColumnName != "SL")
                                sb.Append("<td width ='30px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> " + oDS.Tables[Cnt].Columns[GD].ColumnName.ToString() + " </td>");
                        }
                    }
                    sb.Append("</tr>");
                }
                for (Int32 i = 0; i <= oDS.Tables[Cnt].Rows.Count - 1; i++)
                {
                    Boolean TotalFound = false;
                    sb.Append("<tr align=right style=\"background-color:#FFF;font-size:8pt;\">");
                    for (Int32 j = 0; j <= oDS.Tables[Cnt].Columns.Count - 1; j++)
                    {
                        // Once a GRANDTOTAL or AVAILABILITY cell is met in the
                        // isColumnHeader-false branches, the rest of that row's cells are skipped.
                        if (!TotalFound)
                        {
                            Boolean IsNumeric = false;
                            IsNumeric = this.IsNumeric(oDS.Tables[Cnt].Rows[i][j].ToString());
                            // Column 1 is read as the row label, so each table needs at least two
                            // columns; a label of SUBTOTAL or GRANDTOTAL styles every cell of the
                            // row as a total.
                            String strData = oDS.Tables[Cnt].Rows[i][1].ToString();
                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {
                                    if (strData == "SUBTOTAL" || strData == "GRANDTOTAL")
                                    {
                                        if (IsNumeric)
                                        {
                                            sb.Append("<td align=right bgcolor='#78A1AB'><font color='white'><b>" + HttpUtility.HtmlEncode(oDS.Tables[Cnt].Rows[i][j].ToString()) + "</b></font></td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td align=left  bgcolor='#78A1AB'><font color='white'><b>" + HttpUtility.HtmlEncode(oDS.Tables[Cnt].Rows[i][j].ToString()) + "</b></font></td>");
                                        }
                                    }
                                    else if (IsNumeric)
                                        sb.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[Cnt].Rows[i][j].ToString()) + "</td>");
                                    else if (oDS.Tables[Cnt].Rows[i][j].ToString().IndexOf(":") >= 0)
                                    {
                                        // A value with a colon is cut to the text after it, e.g.
                                        // "12:North" shows "North"; a colon at position 14 or 15
                                        // leaves the value whole.
                                        if (oDS.Tables[Cnt].Rows[i][j].ToString().IndexOf(":") != 14 && oDS.Tables[Cnt].Rows[i][j].ToString().IndexOf(":") != 15)
                                        {
                                            sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[Cnt].Rows[i][j].ToString().Substring(oDS.Tables[Cnt].Rows[i][j].ToString().IndexOf(":") + 1)) + "</td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[Cnt].Rows[i][j].ToString().ToString()) + "</td>");
                                        }
                                    }
                                    else if (oDS.Tables[Cnt].Rows[i][j].ToString().IndexOf("}") >= 0)
                                    {
                                        sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[Cnt].Rows[i][j].ToString().Substring(oDS.Tables[Cnt].Rows[i][j].ToString().IndexOf("}") + 1)) + "</td>");
                                    }
                                    else
                                        sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[Cnt].Rows[i][j].ToString().ToString()) + "</td>");
                                }
                            }
                            if (isSrno == true && isColumnHeader == false && oDS.Tables[Cnt].Columns[j].ColumnName != "GRANDTOTAL")
                            {
                                string temptest = oDS.Tables[Cnt].Rows[i][j].ToString();
                                if (temptest == "GRANDTOTAL" || temptest == "AVAILABILITY")
                                {
                                    TotalFound = true;
                                }
                                else
                                {
                                    sb.Append("<td align=right>" + oDS.Tables[Cnt].Rows[i][j].ToString() + "</td>");
                                }

                            }
                            if (isSrno == false)
                            {
                                if (isColumnHeader == true && oDS.Tables[Cnt].Columns[j].ColumnName != "SL")
                                {
                                    sb.Append("<td align=right>" + oDS.Tables[Cnt].Rows[i][j].ToString() + "</td>");
                                }
                            }
                            if (isSrno == false && isColumnHeader == false && oDS.Tables[Cnt].Columns[j].ColumnName != "SL" && oDS.Tables[Cnt].Columns[j].ColumnName != "GRANDTOTAL")
                            {
                                string temptest = oDS.Tables[Cnt].Rows[i][j].ToString();
                                if (temptest == "GRANDTOTAL" || temptest == "AVAILABILITY")
                                {
                                    TotalFound = true;
                                }
                                else
                                {
                                    sb.Append("<td align=right>" + oDS.Tables[Cnt].Rows[i][j].ToString() + "</td>");
                                }
                            }
                        }
                    }
                    sb.Append("</tr>");
                }
            }
            sb.Append("</table>");

            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";

        }
        catch (OdbcException odbcEx)
        {
            exp.WriteToLog("Export_Master_Excel Function", odbcEx.ToString());
        }
        // If an OdbcException is caught, the partial text built so far is still returned.
        return (sb.ToString());
    }

    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string strFilepath = string.Empty;
        string strExcelPath = string.Empty;
        string fileExtension = string.Empty;

        Session["ErrorLocation"] = "Error in YTDAvailability.aspx.cs :btnExportExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExportExcel_Click";
        try
        {
            fileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The file name joins the login ID, the report name, a timestamp to the second and the
            // extension from session, e.g. user1_YTDAvailability_<timestamp>.xls.
            strFilepath = (string)Session["LoginId"] + "_YTDAvailability_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + fileExtension + "";
            String temp1 = "";

            tempString = "";
            // The criteria line names the chosen executive, or the session user name when the
            // placeholder is selected, and adds brand and customer class only when one is chosen.
            if (ddlUser.SelectedIndex > 0)
                tempString = tempString + ", " + lblExec.Text + " " + ddlUser.SelectedItem.ToString();
            else
                tempString = tempString + ", " + lblExec.Text + " " + Session["UserName"];
            if (ddlBrand.SelectedIndex > 0)
                tempString = tempString + ", " + lblBrand.Text + " " + ddlBrand.SelectedItem.ToString();
            if (ddlCustClass.SelectedIndex > 0)
                tempString = tempString + ", " + lblCustClass.Text + " " + ddlCustClass.SelectedItem.ToString();

            temp1 = String.Empty;
            // The table is rebuilt from the DataSet stored by btnGenerate_Click, with the title
            // and criteria rows filled in this time.
            temp1 = Export_To_Excel((string)Session["CompName"], "YTD Availability ", tempString, "", "", (DataSet)Session["ds"], true, true);
            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            // MapPath resolves the relative file name against the page's folder, so the file is
            // written where the window.open URL below can reach it by the same relative name.
            strExcelPath = Server.MapPath(strFilepath);
            exp.AddExcelObject(strExcelPath, temp1, fileExtension);
            string windowloc = "<script language=JavaScript>window.open('" + strFilepath + "', 'YTD Availability','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The fixed key keeps the window-opening script from being registered twice in one
            // response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", windowloc);
            }
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("btnExportExcel_Click()", Ex.ToString());
        }
    }
    /// <summary>
    /// Tries int first, then double; empty text or text with letters returns false. double.TryParse
    /// also accepts decimals and thousands separators, so "1,234.5" counts as numeric.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool result;

        int i;
        result = int.TryParse(NDays, out i);
        if (!result)
        {
            double j;
            result = double.TryParse(NDays, out j);
        }

        return result;
    }

    /// <summary>
    /// Doubles single quotes so the value stays inside one quoted SQL literal; null stays null and
    /// concatenates as an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Reads a list such as "'a', 'it''s'" into ["a", "it's"]. Spaces may surround each literal,
    /// and a doubled quote inside one stands for a single quote. Any other shape returns null,
    /// including an empty string, a missing comma ("'a' 'b'"), an unterminated literal or a
    /// trailing comma.
    /// </summary>
    private static string[] ParseSqlLiterals(string text)
    {
        List<string> values = new List<string>();
        int pos = 0;
        while (true)
        {
            while (pos < text.Length && text[pos] == ' ') pos++;
            // Each element must start with a quote after optional spaces; this check also rejects
            // the end of the text right after a comma.
            if (pos >= text.Length || text[pos] != '\'') return null;
            pos++;
            StringBuilder value = new StringBuilder();
            while (true)
            {
                if (pos >= text.Length) return null;
                if (text[pos] == '\'')
                {
                    // A quote followed by another quote is an escaped quote; a lone quote closes
                    // the literal.
                    if (pos + 1 < text.Length && text[pos + 1] == '\'')
                    {
                        value.Append('\'');
                        pos += 2;
                    }
                    else
                    {
                        pos++;
                        break;
                    }
                }
                else
                {
                    value.Append(text[pos++]);
                }
            }
            values.Add(value.ToString());
            while (pos < text.Length && text[pos] == ' ') pos++;
            // Running out of text after a complete literal is the only successful exit.
            if (pos >= text.Length) return values.ToArray();
            if (text[pos] != ',') return null;
            pos++;
        }
    }

    protected void ddlUser_SelectedIndexChanged(object sender, EventArgs e)
    {
        string query = "";
        string SalId = "";
        // With the placeholder selected, the lists are built for the logged-in user instead.
        if (ddlUser.SelectedIndex > 0)
        {
            SalId = ddlUser.SelectedValue.ToString();
        }
        else
        {
            SalId = (string)Session["UserId"];
        }
        // charindex keeps customers whose PARENTIDLIST contains the executive's ID anywhere in the
        // text.
        query = "select distinct customerclassid, customerclass from pcustomer where customerid in (select distinct customerid from customerdivisionsalesman where charindex('" + EscapeSql(SalId) + "',CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0) order by customerclass";
        ddlCustClass.DataSource = genObj.SearchRecord(ConfigurationSettings.AppSettings["ConnectionString"], query);
        ddlCustClass.DataTextField = "customerclass";
        ddlCustClass.DataValueField = "customerclassid";
        ddlCustClass.DataBind();
        // The "All" item at index 0 means no filter, because btnGenerate_Click only reads a value
        // when the index is above 0.
        ddlCustClass.Items.Insert(0, "All CustomerClass");

        //Brand
        if (strSelDivision == "")
        {
            // strSelDivision is set in Page_Load, which runs before this handler. Only an empty
            // string skips the item-type filter; a null division takes the filtered branch with an
            // empty item type.
            query = "select distinct brandid, brand from pitem where divisionid in (select distinct divisionid from customerdivisionsalesman where charindex('" + EscapeSql(SalId) + "',CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0) order by brand";
        }
        else
        {
            query = "select distinct brandid, brand from pitem where divisionid in (select distinct divisionid from customerdivisionsalesman where charindex('" + EscapeSql(SalId) + "',CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0) and itemtypeid = '" + EscapeSql(strSelDivision) + "' order by brand";
        }
        ddlBrand.DataSource = genObj.SearchRecord(ConfigurationSettings.AppSettings["ConnectionString"], query);
        ddlBrand.DataTextField = "brand";
        ddlBrand.DataValueField = "brandid";
        ddlBrand.DataBind();
        ddlBrand.Items.Insert(0, "All Brand");
    }
}

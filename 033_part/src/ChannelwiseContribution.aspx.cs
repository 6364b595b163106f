/*
 * Builds a channelwise contribution report as an HTML table and can save that table as a
 * spreadsheet file. On first load, the rows dropdown is filled from reportcontrolmaster and the
 * date box is set to today. If a DisplayRecent key is given, that stored report's criteria and
 * parameter text are loaded and generation runs at once. btnGenerate_Click runs
 * prChannelwiseContribution over ODBC into oDS, using either the stored parameters parsed by
 * SplitQuotedValues or the user, date and row choice. gridbind turns oDS into markup held in
 * lblSecSalesReport, and btnExcel_Click later writes that label's text to a file and opens it in a
 * new window.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;

public partial class ChannelwiseContribution : System.Web.UI.Page 
{
    /// <summary>
    /// Filled by btnGenerate_Click and read only by gridbind; each request gets a new page
    /// instance, so it starts empty on every postback.
    /// </summary>
    DataSet oDS = new DataSet();
    Export exp = new Export();
    GenClass genObj = new GenClass();
    string strCmd = "";
    Report rpt = new Report();
    double currentvalue;
    /// <summary>
    /// Column index of the ROW column, set while the header row is built; it stays 0 until a ROW
    /// header is seen.
    /// </summary>
    int colno;
    /// <summary>
    /// Last ROW value written; a ROW cell is emitted only when the value changes, and the value
    /// carries across all tables in oDS.
    /// </summary>
    string prevName = "";
    /// <summary>
    /// Column index of the CHANNEL column, set from the header row in the same way as colno.
    /// </summary>
    int colCriteria;
    string prevCriteria = "";
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Set only from a recent-report record on first load; when non-empty, generation uses the
    /// stored parameters and the title is left blank.
    /// </summary>
    string RecentReportParameter = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        // Script disables the button on click and then posts back through the postback reference,
        // because a disabled button no longer submits on its own; this keeps a double click from
        // sending two requests.
        btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGenerate, "").ToString());
        btnExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExcel, "").ToString());

        if (!this.Page.IsPostBack)
        {
            // Only applicable controls among these four IDs are listed, ordered by name; the
            // selected ControlId is passed as the Row parameter and also replaces the ROW header
            // text.
            ddlRows.DataSource = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select ControlName,ControlId from reportcontrolmaster where IsApplicable='1' and ControlId in ('OCTROIZONE','LICENCETYPE','CUSTOMERCLASS','BRANCH') order by controlname");
            ddlRows.DataTextField = "ControlName";
            ddlRows.DataValueField = "ControlId";
            ddlRows.DataBind();

            DateTime dtToday = DateTime.Today;
            // Two-digit day, the month text from rpt.getMonthInWords, and the four-digit year,
            // joined by hyphens; btnGenerate_Click checks an 11-character value against
            // dd-MMM-yyyy.
            txtDt.Text = dtToday.Day.ToString().PadLeft(2, '0') + "-" + rpt.getMonthInWords(dtToday.Month) + "-" + dtToday.Year.ToString();

            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                // The record key is the text after the last underscore, so "abc_42" gives "42";
                // with no underscore, LastIndexOf returns -1 and the whole value is used.
                OdbcDataReader dataReader = genObj.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));

                // If more than one row comes back, the last row's criteria and parameter are kept.
                while (dataReader.Read())
                {
                    lblRecentCriteria.Text = dataReader["criteria"].ToString();
                    RecentReportParameter = dataReader["parameter"].ToString();
                }
                dataReader.Close();
                // Runs generation directly on first load; RecentReportParameter must already be
                // set here so the stored parameters are used instead of the form values.
                btnGenerate_Click(sender, e);
            }
        }
    }
    /// <summary>
    /// Session style strings are wrapped in double quotes so they can be dropped in as attribute
    /// values; a missing key becomes an empty quoted string. recordset1flag and totalflag are never
    /// changed below, so every multi-row table gets its own header row and the SL header is kept.
    /// </summary>
    public string gridbind(DataSet oDS)
    {
       string excelMainheader= "\""+(string)(HttpContext.Current.Session["excelMainHeader"])+"\"";
       string excelHeader="\""+(string)(HttpContext.Current.Session["excelHeader"])+"\"";
       string excelTitle = "\"" + (string)(HttpContext.Current.Session["excelTitle"]) + "\"";
       string excelTD = "\"" + (string)(HttpContext.Current.Session["excelTD"]) + "\"";
       string excelTotal = "\"" + (string)(HttpContext.Current.Session["excelTotal"]) + "\"";
        string title = "Channelwise Contribution as on ";
        DateTime dt = DateTime.Parse(txtDt.Text);
        // The time part is dropped and the title date is written without padding, so day 5 of
        // month 3 appears as 5-3 followed by the year.
        DateTime dt1 = new DateTime(dt.Year, dt.Month, dt.Day);
        if (RecentReportParameter != "")
        {
            title = "";
        }
        else
        {
            title = title + dt1.Day + "-" + dt1.Month + "-" + dt1.Year;
        }

        StringBuilder sb = null;
        sb = new StringBuilder();
        bool recordset1flag = true;
        bool totalflag = true;
        Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
        sb.Append("<table>");
        // The opening title cell spans as many columns as the second result set has, so the
        // procedure must return at least two tables.
        sb.Append("<table><tr><TD colspan=" + oDS.Tables[1].Columns.Count + " style="+excelMainheader+">"+title);
        for (int k = 0; k < oDS.Tables.Count; k++)
        {
            // A one-row table is used as a brand heading: the title table is closed and a bordered
            // table is opened whose five-column cell shows "Brand :" and the row's first value.
            if (oDS.Tables[k].Rows.Count == 1)
            {
                sb.Append("</TD></tr></table>");
                sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-family: Verdana, Arial, Helvetica, sans-serif;\" >");
                sb.Append("<tr style=\"color:#FFF;font-weight:bold;text-align:left;font-size: 10px;\">");
                sb.Append("<td align= center colspan = \"5\" ><font color='Black'> Brand :" + oDS.Tables[k].Rows[0][0].ToString() + "</font></td>");
            }
            else
            {
                if (recordset1flag == true)
                {
                    sb.Append("</TD></tr></table>");
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-family: Verdana, Arial, Helvetica, sans-serif;\" >");
                    sb.Append("<tr style="+excelHeader+">");
                    for (int hd = 0; hd <= oDS.Tables[k].Columns.Count - 1; hd++)
                    {
                        string ColumnName1 = oDS.Tables[k].Columns[hd].ColumnName.ToString();
                        CLImport.TestMailImport testMailImport = new CLImport.TestMailImport();
                        // A TOTAL column also gets a spacer cell spanning the header and every
                        // data row, for example rowspan 11 for a 10-row table.
                        if (ColumnName1 == "TOTAL")
                        {
                            sb.Append("<td style="+excelTD+"> " + ColumnName1 + " </td>");
                            sb.Append("<td   rowspan = \" " + Convert.ToInt32(oDS.Tables[k].Rows.Count + 1) + "  \"style=\"font-family:Verdana;background-color:#FFF;color :#fff;font-size:10pt;align=right;\">--------</td>");
                        }
                        else
                        {
                            // Percent signs are removed from header text, so "SHARE%" is shown as
                            // "SHARE".
                            if (ColumnName1.Contains("%"))
                            {
                                ColumnName1 = ColumnName1.Replace("%", "");
                            }
                            if (ColumnName1 == "CHANNEL")
                            {
                                colCriteria = hd;
                            }
                            // The ROW header shows the selected dropdown value, and its index is
                            // kept so data cells in that column can be merged.
                            if (ColumnName1 == "ROW")
                            {
                                ColumnName1 = ddlRows.SelectedValue.ToString();
                                colno = hd;
                            }
                            if (totalflag == true)
                            {
                                if (recordset1flag == true)
                                {
                                    sb.Append("<td style=" + excelTD + "> " + ColumnName1 + " </td>");
                                }
                            }
                            if (totalflag == false)
                            {
                                if (recordset1flag == true && oDS.Tables[k].Columns[hd].ColumnName != "SL")
                                {
                                    sb.Append("<td style=" + excelTD + "> " + ColumnName1 + " </td>");
                                }
                            }

                        }
                    }
                    sb.Append("</tr>");
                }

                // firsttime is never set to true, so every cell of every row is written.
                for (int i = 0; i <= oDS.Tables[k].Rows.Count - 1; i++)
                {
                    bool firsttime = false;
                    sb.Append("<tr style=\"text-align:right;font-size:10px;font-family:Verdana, Arial, Helvetica, sans-serif;\">");
                    for (int j = 0; j <= oDS.Tables[k].Columns.Count - 1; j++)
                    {
                        if (firsttime == false)
                        {
                            // Numeric cells are coloured by sign: "-12.5" is red, "40" is black,
                            // and any value that parses to 0 is written as an empty cell.
                            bool isnumeric = IsNumeric(oDS.Tables[k].Rows[i][j].ToString());
                            if (isnumeric == true)
                            {
                                currentvalue = double.Parse(oDS.Tables[k].Rows[i][j].ToString());
                                if (currentvalue < 0)
                                {
                                    sb.Append("<td style=" + excelTD + " align=right ><font color='Red'>" + oDS.Tables[k].Rows[i][j].ToString() + "</font></td>");
                                }
                                else if (currentvalue > 0)
                                {
                                    sb.Append("<td style=" + excelTD + " align=right ><font color='Black'>" + oDS.Tables[k].Rows[i][j].ToString() + "</font></td>");
                                }
                                else
                                {
                                    sb.Append("<td style=" + excelTD + " ></td>");
                                }
                            }
                            else
                            {
                                // In the ROW and CHANNEL columns, a value is written only when it
                                // differs from the previous one, with rowspan 2. Each name is
                                // therefore drawn over two consecutive rows, such as its TY and LY
                                // lines.
                                if (colno == j)
                                {
                                    if (oDS.Tables[k].Rows[i][j].ToString() != prevName)
                                    {
                                        // The sort sentinel "ZZZZGrandTotal" is shown as
                                        // "GrandTotal".
                                        if (oDS.Tables[k].Rows[i][j].ToString() == "ZZZZGrandTotal")
                                        {
                                            sb.Append("<td style=" + excelTD + " align=left valign = middle rowspan = \"2\" ><font color='Black'>" + "GrandTotal" + "</font></td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td style=" + excelTD + " align=left valign = middle rowspan = \"2\"  ><font color='Black'>" + oDS.Tables[k].Rows[i][j].ToString() + "</font></td>");
                                        }
                                        prevName = oDS.Tables[k].Rows[i][j].ToString();
                                    }
                                }
                                else if (colCriteria == j)
                                {
                                    if (oDS.Tables[k].Rows[i][j].ToString() != prevCriteria)
                                    {
                                        if (oDS.Tables[k].Rows[i][j].ToString() == "ZZZZGrandTotal")
                                        {
                                            sb.Append("<td style=" + excelTD + " align=left valign = middle rowspan = \"2\" ><font color='Black'>" + "GrandTotal" + "</font></td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td style=" + excelTD + " align=left valign = middle rowspan = \"2\"  ><font color='Black'>" + oDS.Tables[k].Rows[i][j].ToString() + "</font></td>");
                                        }
                                        prevCriteria = oDS.Tables[k].Rows[i][j].ToString();
                                    }
                                }
                                else if (oDS.Tables[k].Rows[i][j].ToString() == "1TY")
                                {
                                    sb.Append("<td style=" + excelTD + " align=left ><font color='Black'>" + "TY" + "</font></td>");
                                }
                                else if (oDS.Tables[k].Rows[i][j].ToString() == "2LY")
                                {
                                    sb.Append("<td style=" + excelTD + " align=left ><font color='Black'>" + "LY" + "</font></td>");
                                }
                                else
                                {
                                    sb.Append("<td style=" + excelTD + " align=left ><font color='Black'>" + oDS.Tables[k].Rows[i][j].ToString() + "</font></td>");
                                }
                            }
                        }
                    }
                    sb.Append("</tr>");
                }
                // An empty spacer row follows each data table.
                sb.Append("<tr style=\"Height:20px;\"><td></td></tr>");
            }
        }
        sb.Append("</table>");
        Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        return sb.ToString();
    }
    /// <summary>
    /// Parses a list of single-quoted literals separated by commas, as btnGenerate_Click writes
    /// into execStmt, back into values. For example, "'u1','05-Mar','BRANCH'" gives three values,
    /// and "'a''b'" gives a'b. Empty or blank text, an unquoted item, a missing closing quote, a
    /// trailing comma or any other separator returns null.
    /// </summary>
    private static List<string> SplitQuotedValues(string text)
    {
        List<string> values = new List<string>();
        int pos = 0;
        while (true)
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
            if (pos >= text.Length || text[pos] != '\'') return null;
            pos++;
            StringBuilder value = new StringBuilder();
            while (true)
            {
                if (pos >= text.Length) return null;
                if (text[pos] == '\'')
                {
                    // A doubled quote inside a literal stands for one quote character and does not
                    // end the value.
                    if (pos + 1 < text.Length && text[pos + 1] == '\'') { value.Append('\''); pos += 2; continue; }
                    pos++;
                    break;
                }
                value.Append(text[pos]);
                pos++;
            }
            values.Add(value.ToString());
            while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
            // Whitespace after the last literal is allowed; reaching the end here is the only
            // successful exit.
            if (pos >= text.Length) return values;
            if (text[pos] != ',') return null;
            pos++;
        }
    }
    /// <summary>
    /// Tries int first and then double, so "12" and "12.5" are numeric while "TY" is not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool isnum;
        int Question;
        isnum = int.TryParse(NDays, out Question);
        if (!isnum)
        {
            double RetNum;
            isnum = Double.TryParse(NDays, out RetNum);
        }
        return isnum;
    }

    /// <summary>
    /// Exports the HTML currently held in lblSecSalesReport, so a report must have been generated
    /// first. The file is named from the user name, "_Secondary_Sales_", a timestamp and the
    /// extension kept in Session.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string sPath = string.Empty;
        string filePath = string.Empty;
        string FileExtn = string.Empty;

        Session["ErrorLocation"] = "Error in ChannelwiseContribution.aspx.cs :btnExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExcel_Click";

        try
        {
            FileExtn = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            sPath = (string)Session["UserName"] + "_Secondary_Sales_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + FileExtn;
            string strOutPut = string.Empty;
            strOutPut = lblSecSalesReport.Text;
            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            // The file is mapped beside the current page, and window.open uses the same relative
            // path so the browser loads the written file.
            filePath = Server.MapPath(sPath);
            exp.AddExcelObject(filePath, strOutPut, FileExtn);

            string strScript = "<script language=JavaScript>window.open('" + sPath + "', 'SecondarySales','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The popup script is registered under the key "clientScript" at most once per
            // request.
            if (!this.Page.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("btnExcel_Click()", ex.ToString());
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string connection = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection objOdbcConnection = new OdbcConnection(connection);
        OdbcCommand odbcCmd = new OdbcCommand();

        try
        {
            bool Flag = true;

            // An 11-character text has a two-digit day; shorter text is checked against the
            // one-digit-day pattern.
            if (txtDt.Text.Length == 11)
            { Flag = rpt.ValidateDate(txtDt.Text, "dd-MMM-yyyy"); }
            else { Flag = rpt.ValidateDate(txtDt.Text, "d-MMM-yyyy"); }

            if (Flag == true)
            {
                if (RecentReportParameter != "")
                {
                    // The stored parameter text is split back into values; if it cannot be parsed,
                    // the handler returns without building a report.
                    List<string> recentValues = SplitQuotedValues(RecentReportParameter);
                    if (recentValues == null)
                    {
                        return;
                    }
                    // One placeholder is added per value, so three values give "?,?,?". ODBC binds
                    // placeholders by position, so the order of AddWithValue calls matters and the
                    // names do not.
                    strCmd = "Exec prChannelwiseContribution " + string.Join(",", Enumerable.Repeat("?", recentValues.Count));
                    for (int p = 0; p < recentValues.Count; p++)
                    {
                        odbcCmd.Parameters.AddWithValue("Param" + p, recentValues[p]);
                    }
                }
                else
                {
                    lblRecentCriteria.Text = "";
                    // Quotes are doubled so that this literal list can be read back by
                    // SplitQuotedValues when the report is reopened from the recent list;
                    // execStmtCriteria is the readable form shown as criteria.
                    execStmt = "'" + this.Session["UserId"].ToString().Replace("'", "''") + "','" + txtDt.Text.Replace("'", "''") + "','" + ddlRows.SelectedValue.ToString().Replace("'", "''") + "'";
                    execStmtCriteria = " ONDATE:" + txtDt.Text + ", ROW:" + ddlRows.SelectedItem.ToString();
                    Session["ProcedureName"] = "prChannelwiseContribution";
                    string Display;
                    Display = Session["SubMenu"].ToString();
                    // The run is recorded as a recent report before the procedure executes.
                    genObj.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + Display, execStmt, execStmtCriteria, "");
                    strCmd = "Exec prChannelwiseContribution ?,?,?";
                    odbcCmd.Parameters.AddWithValue("UserId", this.Session["UserId"].ToString());
                    odbcCmd.Parameters.AddWithValue("OnDate", txtDt.Text);
                    odbcCmd.Parameters.AddWithValue("Row", ddlRows.SelectedValue.ToString());
                }
                odbcCmd.Connection = objOdbcConnection;
                odbcCmd.CommandText = strCmd;
                // A timeout of 0 lets the procedure run without a time limit.
                odbcCmd.CommandTimeout = 0;
                OdbcDataAdapter da = new OdbcDataAdapter();
                da.SelectCommand = odbcCmd;
                // Fill opens a closed connection and closes it again itself; the finally block
                // only closes the connection if it is still open.
                da.Fill(oDS);

                string strTable;
                strTable = gridbind(oDS);

                // The markup stays in the label, and btnExcel_Click reads it back from there on a
                // later postback.
                lblSecSalesReport.Text = strTable;
                btnExcel.Enabled = true;
            }

        }
        catch (OdbcException ex)
        {

            exp.WriteToLog("SecondarySales.aspx.cs :btnGenerate_Click()", ex.ToString());
        }
        finally
        {
            if (objOdbcConnection.State == ConnectionState.Open)
            {
                objOdbcConnection.Close();
            }
        }
    }
}

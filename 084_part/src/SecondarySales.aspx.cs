/*
 * Builds a channelwise contribution report by running prChannelwiseContribution for a date and a
 * chosen row dimension, turns its result sets into an HTML table shown in a label, and exports
 * that HTML to a spreadsheet file. Page_Load fills the row choices and today's date; when a
 * DisplayRecent query value is present it loads a stored criteria and parameter list and generates
 * at once. btnGenerate_Click either replays that stored parameter list or builds one from the
 * inputs, records it as a recent report, fills oDS and calls gridbind. gridbind tracks column
 * positions and the last printed labels in fields so repeated labels merge into two-row cells.
 * btnExcel_Click writes the label's HTML out as the file.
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
using System.Text;
using CLImport;

public partial class _Default : System.Web.UI.Page
{
    /// <summary>
    /// Receives every result set the procedure returns, as Table, Table1 and so on.
    /// </summary>
    DataSet oDS = new DataSet();
    Export exp = new Export();
    GenClass genObj = new GenClass();
    string strCmd = "";
    Report rpt = new Report();
    /// <summary>
    /// Scratch holder for the numeric value of the cell being rendered.
    /// </summary>
    double currentvalue;
    /// <summary>
    /// colno and colCriteria hold the column indexes of the ROW and CHANNEL headers found by
    /// gridbind; both start at 0 until a header sets them.
    /// </summary>
    int colno;
    /// <summary>
    /// prevName and prevCriteria remember the last label written for those columns, so a repeated
    /// label is not printed again.
    /// </summary>
    string prevName = "";
    int colCriteria;
    string prevCriteria = "";
    /// <summary>
    /// execStmt is the quoted parameter list saved with the recent report; execStmtCriteria is its
    /// readable description.
    /// </summary>
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Set only during a first load with DisplayRecent; fields are rebuilt on each request, so
    /// later postbacks see an empty value and use the form inputs.
    /// </summary>
    string RecentReportParameter = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGenerate, "").ToString());
        btnExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExcel, "").ToString());
        if (!Page.IsPostBack)
        {
            ddlRows.DataSource = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select ControlName,ControlId from reportcontrolmaster where IsApplicable='1' and ControlId in ('OCTROIZONE','LICENCETYPE','CUSTOMERCLASS','BRANCH') order by controlname");
            ddlRows.DataTextField = "ControlName";
            ddlRows.DataValueField = "ControlId";
            ddlRows.DataBind();
            DateTime date_time = System.DateTime.Today;
            // Builds the date as a zero-padded day, the month from getMonthInWords and the year,
            // e.g. day 5 becomes "05".
            txtDt.Text = date_time.Day.ToString().PadLeft(2, '0') + "-" + rpt.getMonthInWords(date_time.Month) + "-" + date_time.Year.ToString();
            if ((Request.QueryString["DisplayRecent"] != null) && (Request.QueryString["DisplayRecent"].ToString() != ""))
            {
                // The recent report id is the text after the last underscore, e.g. "abc_42" gives
                // "42"; with no underscore LastIndexOf returns -1, so the whole value is used.
                using (OdbcDataReader odrReport = genObj.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1)))
                {
                    // Each row overwrites the previous values, so the last row read wins.
                    while (odrReport.Read())
                    {
                        lblRecentCriteria.Text = odrReport["criteria"].ToString();
                        RecentReportParameter = odrReport["parameter"].ToString();
                    }
                }
                // Generating directly here means the stored parameter list is used instead of the
                // form inputs.
                btnGenerate_Click(sender, e);
            }
        }
    }
    public string gridbind(DataSet oDS)
    {
        // Each style string from the session is wrapped in double quotes so it can be dropped
        // straight into a style attribute.
        string xlMainHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
        string xlHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
        string xlTitle = "\"" + (string)System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
        string xlTD = "\"" + (string)System.Web.HttpContext.Current.Session["excelTD"] + "\"";
        string xlTotal = "\"" + (string)System.Web.HttpContext.Current.Session["excelTotal"] + "\"";


        string SubHeading = "Channelwise Contribution as on ";
        DateTime dtRpt = DateTime.Parse(txtDt.Text);
        DateTime dtFinal = new DateTime(dtRpt.Year, dtRpt.Month, dtRpt.Day);
        // A replayed recent report gets an empty subheading because the date box does not hold its
        // date.
        if (RecentReportParameter != "") { SubHeading = ""; } else { SubHeading = SubHeading + dtFinal.Day + "-" + dtFinal.Month + "-" + dtFinal.Year; }
        StringBuilder sbHTML = null;
        sbHTML = new StringBuilder();
        bool flag = true;
        bool isValue = true;
        System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
        sbHTML.Append("<table>");
        // The heading's colspan is the column count of the second result set, so oDS must hold at
        // least two tables.
        sbHTML.Append("<table><tr><TD colspan=" + oDS.Tables[1].Columns.Count + " style=" + xlMainHeader.ToString() + ">" + SubHeading);

        for (int t = 0; t < oDS.Tables.Count; t++)
        {
            // A one-row result set is treated as a brand heading: the open table is closed and a
            // new bordered table starts with the brand name from its first cell.
            if (oDS.Tables[t].Rows.Count == 1)
            {
                sbHTML.Append("</TD></tr></table>");
                sbHTML.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-family: Verdana, Arial, Helvetica, sans-serif;\" >");
                sbHTML.Append("<tr style=\"color:#FFF;font-weight:bold;text-align:left;font-size: 10px;\">");
                sbHTML.Append("<td align= center colspan = \"5\" ><font color='Black'> Brand :" + oDS.Tables[t].Rows[0][0].ToString() + "</font></td>");
            }
            else
            {
                int iCount = oDS.Tables[t].Columns.Count;
                // flag is never changed, so every multi-row result set gets its own header row.
                if (flag == true)
                {
                    sbHTML.Append("</TD></tr></table>");
                    sbHTML.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-family: Verdana, Arial, Helvetica, sans-serif;\" >");
                    sbHTML.Append("<tr style=" + xlHeader.ToString() + ">");
                    for (int j = 0; j <= oDS.Tables[t].Columns.Count - 1; j++)
                    {
                        string value = oDS.Tables[t].Columns[j].ColumnName.ToString();

                        TestMailImport tm = new TestMailImport();
                        // A TOTAL column gets an extra spacer cell whose rowspan covers the header
                        // plus every data row, e.g. 6 data rows give rowspan 7.
                        if (value == "TOTAL")
                        {
                            sbHTML.Append("<td style=" + xlTD.ToString() + "> " + value + " </td>");
                            sbHTML.Append("<td   rowspan = \" " + (Convert.ToInt32(oDS.Tables[t].Rows.Count) + 1) + "  \"" + "style=\"font-family:Verdana;background-color:#FFF;color :#fff;font-size:10pt;align=right;\">--------</td>");
                        }
                        else
                        {
                            // Percent signs are stripped from header text, so "SHARE%" shows as
                            // "SHARE".
                            if (value.Contains("%")) 
                            {
                                value = value.Replace("%", "");
                            }

                            if (value == "CHANNEL")
                            {
                                colCriteria = j;
                            }
                            // The ROW header shows the selected row dimension instead, and its
                            // index is kept so data cells in that column can be merged.
                            if (value == "ROW")
                            {
                                value = ddlRows.SelectedValue.ToString();
                                colno = j;
                            }
                            if (isValue == true)
                            {
                                if (flag == true)
                                {
                                    sbHTML.Append("<td style=" + xlTD.ToString() + "> " + value + " </td>");
                                }
                            }
                            if (isValue == false)
                            {
                                if (flag == true)
                                {
                                    if (oDS.Tables[t].Columns[j].ColumnName != "SL")
                                    {
                                        sbHTML.Append("<td style=" + xlTD.ToString() + "> " + value + " </td>");
                                    }
                                }
                            }
                        }
                    }
                    sbHTML.Append("</tr>");
                }
                // Each data row renders every column, checking cells in order: numbers first, then
                // the ROW and CHANNEL columns, then the TY and LY markers, then plain text.
                for (int i = 0; i <= oDS.Tables[t].Rows.Count - 1; i++)
                {
                    bool editFlag = false;
                    sbHTML.Append("<tr style=" + "\"text-align:right;font-size:10px;font-family:Verdana, Arial, Helvetica, sans-serif;\"" + ">");
                    for (int j = 0; j <= oDS.Tables[t].Columns.Count - 1; j++)
                    {
                        if (editFlag == false)
                        {
                            bool valNumeric = IsNumeric(oDS.Tables[t].Rows[i][j].ToString());
                            // Negative numbers print in red, positive ones in black, and zero as
                            // an empty cell.
                            if (valNumeric == true)
                            {
                                currentvalue = double.Parse(oDS.Tables[t].Rows[i][j].ToString());
                                if (currentvalue < 0.00)
                                {
                                    sbHTML.Append("<td style=" + xlTD.ToString() + " align=right ><font color='Red'>" + oDS.Tables[t].Rows[i][j].ToString() + "</font></td>");
                                }
                                else if (currentvalue > 0.00)
                                {
                                    sbHTML.Append("<td style=" + xlTD.ToString() + " align=right ><font color='Black'>" + oDS.Tables[t].Rows[i][j].ToString() + "</font></td>");
                                }
                                else
                                {
                                    sbHTML.Append("<td style=" + xlTD.ToString() + " ></td>");
                                }
                            }
                            else if (colno == j)
                            {
                                // A label is written only when it differs from the one before it,
                                // with rowspan 2, so paired rows share one cell; values A, A, B, B
                                // give a cell for A on row 1 and for B on row 3.
                                if (oDS.Tables[t].Rows[i][j].ToString() != prevName)
                                {
                                    // The ZZZZGrandTotal value is shown as GrandTotal.
                                    if (oDS.Tables[t].Rows[i][j].ToString() == "ZZZZGrandTotal")
                                    {
                                        sbHTML.Append("<td style=" + xlTD.ToString() + " align=left valign = middle rowspan = \"2\" ><font color='Black'>GrandTotal</font></td>");
                                    }
                                    else
                                    {
                                        sbHTML.Append("<td style=" + xlTD.ToString() + " align=left valign = middle rowspan = \"2\"  ><font color='Black'>" + oDS.Tables[t].Rows[i][j].ToString() + "</font></td>");
                                    }
                                    prevName = oDS.Tables[t].Rows[i][j].ToString();
                                }
                            }
                            else if (colCriteria == j)
                            {
                                if (oDS.Tables[t].Rows[i][j].ToString() != prevCriteria)
                                {
                                    if (oDS.Tables[t].Rows[i][j].ToString() == "ZZZZGrandTotal")
                                    {
                                        sbHTML.Append("<td style=" + xlTD.ToString() + " align=left valign = middle rowspan = \"2\" ><font color='Black'>GrandTotal</font></td>");
                                    }
                                    else
                                    {
                                        sbHTML.Append("<td style=" + xlTD.ToString() + " align=left valign = middle rowspan = \"2\"  ><font color='Black'>" + oDS.Tables[t].Rows[i][j].ToString() + "</font></td>");
                                    }
                                    prevCriteria = oDS.Tables[t].Rows[i][j].ToString();
                                }
                            }
                            else if (oDS.Tables[t].Rows[i][j].ToString() == "1TY")
                            {
                                sbHTML.Append("<td style=" + xlTD.ToString() + " align=left ><font color='Black'>TY</font></td>");
                            }
                            else if (oDS.Tables[t].Rows[i][j].ToString() == "2LY")
                            {
                                sbHTML.Append("<td style=" + xlTD.ToString() + " align=left ><font color='Black'>LY</font></td>");
                            }
                            else
                                sbHTML.Append("<td style=" + xlTD.ToString() + " align=left ><font color='Black'>" + oDS.Tables[t].Rows[i][j].ToString() + "</font></td>");
                        }
                    }
                    sbHTML.Append("</tr>");
                }
                // An empty spacer row separates one result set from the next.
                sbHTML.Append("<tr style=\"Height:20px;\"><td></td></tr>");

            }
        }
        sbHTML.Append("</table>");
        System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        return sbHTML.ToString();
    }
    /// <summary>
    /// Accepts text that parses as an int or, failing that, as a double in the current culture;
    /// "12" and "12.5" pass, while "1TY" and an empty string do not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool IsValidDigits;
        int digitValues;
        IsValidDigits = int.TryParse(NDays, out digitValues);
        if (!IsValidDigits)
        {
            double digitValues1;
            IsValidDigits = double.TryParse(NDays, out digitValues1);
        }
        return IsValidDigits;
    }
    /// <summary>
    /// Exports the HTML already rendered in the label, which keeps its text across postbacks, so a
    /// report must have been generated first.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string xlFile = string.Empty;
        string fileName = string.Empty;
        string strFileExt = string.Empty;

        Session["ErrorLocation"] = "Error in ChannelwiseContribution.aspx.cs :btnExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExcel_Click";
        try
        {
            strFileExt = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The file name combines user name, report name, a yyyyMMMddhhmmss timestamp and the
            // session's extension.
            xlFile = (string)Session["UserName"] + "_" + "Secondary_Sales" + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileExt;
            string htmlExport = string.Empty;
            htmlExport = lblSecSalesReport.Text;
            Session["ErrorPosition"] = "After calling btnExcel_Click()";

           

            // Mapped relative to the page, so the same relative name works as the URL for
            // window.open below.
            fileName = Server.MapPath(xlFile);

            // AddExcelObject receives the path, the HTML and the extension and produces the file.
            exp.AddExcelObject(fileName, htmlExport, strFileExt);

            string script;
            script = "<script language=JavaScript>window.open('" + xlFile + "', 'SecondarySales','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!Page.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
            }
        }
        catch (OdbcException odbcExp)
        {
            exp.WriteToLog("btnExcel_Click()", odbcExp.ToString());
        }
    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string connectionString;
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection con = new OdbcConnection(connectionString);
        OdbcCommand cmd = new OdbcCommand();
        try
        {
            string d1;

            bool validateDate = true;
            // An 11-character date such as "05-Jan-yyyy" has a two-digit day; a shorter one such
            // as "5-Jan-yyyy" is checked with a one-digit day pattern.
            if (txtDt.Text.Length == 11)
            {
                validateDate = rpt.ValidateDate(txtDt.Text, "dd-MMM-yyyy");
            }
            else
            {
                validateDate = rpt.ValidateDate(txtDt.Text, "d-MMM-yyyy");
            }
            // An invalid date skips generation, so the label and export button stay as they were.
            if (validateDate == true)
            {
                if (RecentReportParameter != "")// a stored recent report re-runs the procedure with its saved parameters
                {
                    // The stored list has the same quoted form as execStmt, so appending it
                    // rebuilds a full call.
                    strCmd = "Exec prChannelwiseContribution " + RecentReportParameter;
                }
                else
                {
                    lblRecentCriteria.Text = "";
                    execStmt = "'" + Session["UserId"].ToString().Replace("'", "''") + "','" + txtDt.Text.Replace("'", "''") + "','" + ddlRows.SelectedValue.ToString().Replace("'", "''") + "'";
                    execStmtCriteria = " ONDATE:" + txtDt.Text + ", ROW:" + ddlRows.SelectedItem.ToString();
                    Session["ProcedureName"] = "prChannelwiseContribution";
                    string MenuName = Session["SubMenu"].ToString();
                    // Records this run as a recent report, keyed by procedure name and submenu, so
                    // it can be replayed later through DisplayRecent; Session["SubMenu"] must be
                    // set.
                    genObj.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), genObj.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + MenuName, execStmt, execStmtCriteria, "");
                    strCmd = "Exec prChannelwiseContribution '" + Session["UserId"].ToString().Replace("'", "''") + "','" + txtDt.Text.Replace("'", "''") + "','" + ddlRows.SelectedValue.ToString().Replace("'", "''") + "'";
                }
                cmd.Connection = con;
                cmd.CommandText = strCmd;
                // A CommandTimeout of 0 lets the procedure run with no time limit.
                cmd.CommandTimeout = 0;
                OdbcDataAdapter oda = new OdbcDataAdapter();
                oda.SelectCommand = cmd;
                // Fill opens the closed connection itself and closes it afterwards.
                oda.Fill(oDS);

                // The report is rendered only when the procedure returned at least one result set.
                if (oDS.Tables.Count > 0)
                {
                    d1 = gridbind(oDS);
                    lblSecSalesReport.Text = d1;
                    btnExcel.Enabled = true;
                }
            }
        }
        catch (OdbcException odbcExp)
        {
            exp.WriteToLog("SecondarySales.aspx.cs :btnGenerate_Click()", odbcExp.ToString());
        }
        finally
        {
            // Closes the connection if it is still open when an error interrupts the work.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
}

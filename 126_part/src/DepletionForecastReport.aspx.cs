/*
 * Builds a monthly depletion-versus-forecast report page. The user picks a month and year, or
 * arrives with a saved recent-report key, and btnGo_Click runs a stored procedure over ODBC. It
 * renders the result as an expandable HTML table in lblReport. btnGo_Click stores the period, the
 * dataset and the forecast district list in session, and btnExcel_Click reads them back to write
 * and open an export file, so Go must run before Excel. A fresh run also saves its arguments as a
 * quoted list, which SplitProcedureArguments parses when the report is replayed.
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
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Text;
using System.IO;
using System.Net.Mail;
using System.Net.Security;
using System.Net.NetworkInformation; 
using System.Collections.Generic;


public class DepletionForecastReport : System.Web.UI.Page
{
    #region "  Controls  "
    protected HtmlHead Head1;
    protected Label lblSelectPeriod;
    protected DropDownList ddlMonth;
    protected DropDownList ddlYear;
    protected Button btnGo;
    protected Button btnExcel;
    protected Label lblRecentCriteria;
    protected Label lblErrorMsg;
    protected Label lblReport;
    protected HtmlForm Form1;
    #endregion

    #region "  Data Members  "
    private GenClass cmGen = new GenClass();
    private DataSet ds = new DataSet();
    private Export exp = new Export();
    /// <summary>
    /// Comma-joined forecast districts found by btnGo_Click; DepletionForecast_DrillDown flags any
    /// column whose name occurs anywhere inside this string.
    /// </summary>
    private string strForecastDistrict = "";
    private string strSql = "";
    private string strLoginId;
    private string strConn;
    SqlConnection sqlCon;

    /// <summary>
    /// Quoted argument list and readable criteria saved with each fresh run;
    /// SplitProcedureArguments later parses the list when the report is replayed.
    /// </summary>
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Set only when Page_Load replays a saved report. Each request gets a new page object, so it
    /// is empty on ordinary postbacks and btnGo_Click takes the fresh-run path.
    /// </summary>
    private string RecentReportParameter = "";
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        sqlCon = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        strLoginId = (string)Session["LoginId"]; //Get the Login Id
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];

        if (!Page.IsPostBack)
        {
            ToDateFillMonth();
            // Month item 0 is January, so Month - 1 selects the current month.
            ddlMonth.SelectedIndex = DateTime.Today.Month - 1;
            string strSql;
            // Year choices are the distinct years in sales voucher dates; the current year must be
            // among them, since assigning a SelectedValue not in the list throws.
            strSql = "select distinct YEAR(voucherdate) as year from sales order by year";
            DataSet DS = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Year", strSql);
            DataTable Dy = DS.Tables["Year"];
            ddlYear.DataSource = Dy;
            ddlYear.DataTextField = "year";
            ddlYear.DataValueField = "year";
            ddlYear.DataBind();
            ddlYear.SelectedValue = DateTime.Today.Year.ToString();

            #region "Display record from RecentReport"

            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                // The recent-report key is the text after the last underscore, e.g. "x_42" looks
                // up "42".
                OdbcDataReader DRecent = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                // If several rows match, the last one's criteria and parameter win. With no rows
                // the parameter stays empty and the run uses the dropdown selection.
                while (DRecent.Read())
                {
                    lblRecentCriteria.Text = DRecent["criteria"].ToString();
                    RecentReportParameter = DRecent["parameter"].ToString();
                }
                DRecent.Close();
                // Replays the report at once with the restored parameter instead of waiting for a
                // click.
                btnGo_Click(sender, e);
            }
            #endregion
        }

    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        OdbcConnection cnn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        string str;
        try
        {
            // DepletionForecast_DrillDown reads this for its Generated On line and then clears it.
            Session["GeneratedOnDateTime"] = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            if (RecentReportParameter != "")
            {
                // Index 1 of the saved list is the from date, matching the area, from, to order
                // that a fresh run writes into execStmt.
                DateTime recentFrom = DateTime.Parse(SplitProcedureArguments(RecentReportParameter)[1]);
                ddlMonth.SelectedIndex = recentFrom.Month - 1;
                ddlYear.SelectedValue = recentFrom.Year.ToString();
            }
            int monthno = ddlMonth.SelectedIndex;
            monthno = monthno + 1;

            // The period spans the whole month: Feb 2024 gives 01-Feb-2024, then 01-Mar-2024 minus
            // one day gives 29-Feb-2024.
            DateTime fdate = new DateTime(int.Parse(ddlYear.SelectedValue), monthno, 1);
            string fromdate = fdate.ToString("dd-MMM-yyyy");
            DateTime dtTodate = fdate.AddMonths(1);
            TimeSpan spTodays = new TimeSpan(24, 0, 0);
            DateTime dtToday = dtTodate.Subtract(spTodays);
            string Todate = dtToday.ToString("dd-MMM-yyyy");
            cnn.Open();
            // The single ? is bound to the login id. FOR XML PATH('') concatenates matching
            // districts into one string with a trailing comma, and SUBSTRING from position 0 keeps
            // at most 3999 characters.
            strSql = "SELECT SUBSTRING((select DISTRICT + ',' from forecast, PDistributor where Forecast.plantype='2' and Forecast.Month=" + monthno + " and Forecast.Year=" + int.Parse(ddlYear.SelectedValue) + " and Forecast.targetid=PDistributor.DistributorId and DistributorId in (select distributorid from pdistributor where areaid in ( select areaid from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%')) FOR XML PATH('')),0,4000)";
            OdbcCommand cmdDistrict = new OdbcCommand(strSql, cnn);
            cmdDistrict.Parameters.AddWithValue("@LoginId", Convert.ToString(Session["LoginId"]));
            // When no district matches, the concatenation is NULL, which comes back as DBNull and
            // becomes an empty string.
            strForecastDistrict = cmdDistrict.ExecuteScalar().ToString();
            Session["strForecastDistrict"] = strForecastDistrict;
            // SelectedValue equals the item text because months were added as plain strings,
            // giving e.g. "For: Feb-2024".
            Session["Period"] = "For: " + ddlMonth.SelectedValue + "-" + ddlYear.SelectedValue;
            OdbcDataAdapter da = new OdbcDataAdapter();

            if (RecentReportParameter != "")
            {
                List<string> recentArgs = SplitProcedureArguments(RecentReportParameter);
                // Adds one ? marker per saved argument, each bound as a string in the same order.
                // ODBC matches parameters by position, so the @p names only label them.
                string[] markers = new string[recentArgs.Count];
                for (int p = 0; p < recentArgs.Count; p++)
                {
                    markers[p] = "?";
                }
                da = new OdbcDataAdapter("EXEC [prMonthwiseDepletionWithForecast] " + string.Join(", ", markers), cnn);
                for (int p = 0; p < recentArgs.Count; p++)
                {
                    da.SelectCommand.Parameters.AddWithValue("@p" + p, recentArgs[p]);
                }

            }
            else
            {

                lblRecentCriteria.Text = "";
                // Saved form is e.g. 'A1','01-Feb-2024','29-Feb-2024', the layout
                // SplitProcedureArguments reads back.
                execStmt = "'" + (string)Session["UserAreaID"] + "','" + fromdate + "','" + Todate + "'";
                execStmtCriteria = "FROMDATE:" + fromdate + ", TODATE:" + Todate;
                Session["ProcedureName"] = "prMonthwiseDepletionWithForecast";
                // Session SubMenu must be set, or ToString throws and the catch below shows the
                // failure message.
                string subMenu = Session["SubMenu"].ToString();
                cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), cmGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + subMenu, execStmt, execStmtCriteria, "");

                da = new OdbcDataAdapter("EXEC prMonthwiseDepletionWithForecast ?, ?, ?", cnn);
                da.SelectCommand.Parameters.AddWithValue("@UserAreaID", Convert.ToString(Session["UserAreaID"]));
                da.SelectCommand.Parameters.AddWithValue("@FromDate", fromdate);
                da.SelectCommand.Parameters.AddWithValue("@ToDate", Todate);
            }
            Session["ErrorPosition"] = "After EXEC prMonthwiseDepletionWithForecast";
            // A timeout of 0 lets the procedure run without a time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            // The first result table must have an SRNO column, because Remove throws otherwise.
            ds.Tables[0].Columns.Remove("SRNO");
            // Kept in session so btnExcel_Click exports exactly what was rendered.
            Session["IndentReport"] = ds;
            str = DepletionForecast_DrillDown("", ds);
            lblReport.Text = str;
            btnExcel.Enabled = true;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DepletionForecastReport.aspx.cs :btnGo_Click()", ex.ToString());
            lblReport.Text = "The report could not be generated.";
        }
        finally
        {
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
        }

    }

    protected void btnExcel_Click(object sender, EventArgs e)
    {

        string strFileName = string.Empty;
        string strFileNamePath = string.Empty;
        string strFileType = string.Empty;
        Session["ErrorLocation"] = "Error in DepletionForecastReport.aspx.cs :btnExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExcel_Click";
        try
        {

            // Relies on session Period, IndentReport and strForecastDistrict left by the last
            // btnGo_Click.
            strFileType = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            // Yields {UserName}_AllIndiaDepletionReport_2024Mar07030509.{ext} for 3:05:09 PM on 7
            // Mar 2024. hh is the 12-hour clock, so a morning and an afternoon run can share a
            // name.
            strFileName = Session["UserName"] + "" + "_AllIndiaDepletionReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileType;
            string restitle = "All India Depletion Report";

            string strData = string.Empty;
            strData = exp.DepletionForecast_Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], restitle, (string)Session["UserName"], Session["Period"].ToString(), "", (DataSet)Session["IndentReport"], true, true, Session["strForecastDistrict"].ToString());
            Session["ErrorPosition"] = "After calling btnExportToExcel_Click()";

            // MapPath resolves the bare file name against the page's folder, so the relative URL
            // opened by the script below points at the written file.
            strFileNamePath = Server.MapPath(strFileName);
            exp.AddExcelObject(strFileNamePath, strData, strFileType);

            string strScript = "<script language=JavaScript>window.open('" + strFileName + "', 'AllIndiaDepletionReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script is registered at most once per request under this key.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (OdbcException dbcException)
        {
            exp.WriteToLog("DepletionForecastReport.aspx.cs :btnExcel_Click()", dbcException.ToString());
        }

    }

    /// <summary>
    /// Parses a comma-separated list in which values may be single-quoted, with '' standing for one
    /// quote. Quoted values are kept as written and unquoted ones are trimmed. "'O''Brien', 5"
    /// gives ["O'Brien", "5"], "a,,b" gives ["a", "", "b"], and an empty string gives an empty
    /// list.
    /// </summary>
    private static List<string> SplitProcedureArguments(string parameterList)
    {
        List<string> values = new List<string>();
        int i = 0;
        int n = parameterList.Length;
        while (i < n)
        {
            while (i < n && char.IsWhiteSpace(parameterList[i])) i++;
            StringBuilder value = new StringBuilder();
            // A quote opens a quoted value; commas inside it stay part of the value.
            if (i < n && parameterList[i] == '\'')
            {
                i++;
                while (i < n)
                {
                    if (parameterList[i] == '\'')
                    {
                        // A doubled quote is an escaped quote; a single one ends the value.
                        if (i + 1 < n && parameterList[i + 1] == '\'') { value.Append('\''); i += 2; }
                        else { i++; break; }
                    }
                    else { value.Append(parameterList[i]); i++; }
                }
                while (i < n && parameterList[i] != ',') i++;
                values.Add(value.ToString());
            }
            else
            {
                while (i < n && parameterList[i] != ',') { value.Append(parameterList[i]); i++; }
                values.Add(value.ToString().Trim());
            }
            // Steps past the comma. A trailing comma ends the loop, so "a," gives just ["a"].
            i++;
        }
        return values;
    }

    /// <summary>
    /// Exactly twelve items, so SelectedIndex + 1 is always the month number.
    /// </summary>
    private void ToDateFillMonth()
    {
        ddlMonth.Items.Clear();
        ddlMonth.Items.Add("Jan");
        ddlMonth.Items.Add("Feb");
        ddlMonth.Items.Add("Mar");
        ddlMonth.Items.Add("Apr");
        ddlMonth.Items.Add("May");
        ddlMonth.Items.Add("Jun");
        ddlMonth.Items.Add("Jul");
        ddlMonth.Items.Add("Aug");
        ddlMonth.Items.Add("Sep");
        ddlMonth.Items.Add("Oct");
        ddlMonth.Items.Add("Nov");
        ddlMonth.Items.Add("Dec");
    }

    String excelHeader, excelTitle, excelTD, excelTotal, excelMainHeader, excelTable;

    /// <summary>
    /// Returns the whole report as an HTML string. The header row gets two blank leading cells
    /// because each data row begins with two cells for toggle images or spacing. Rows with a value
    /// in column 0 are visible group rows, and all other rows start hidden as Row-{j}.
    /// </summary>
    public string DepletionForecast_DrillDown(string ReportTitle, DataSet oDS)
    {

        // Must run first, because the style fields below are null until it sets them.
        fetchExcelCss();
        string dtime = "";
        string fieldNm = "";
        StringBuilder strInnerHTML = null;
        try
        {
            if (HttpContext.Current.Session["GeneratedOnDateTime"] != null)
            {
                dtime = (string)HttpContext.Current.Session["GeneratedOnDateTime"];
            }
            else
            {
                dtime = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            }
            int colcount = oDS.Tables[0].Columns.Count;
            StringWriter writer = new StringWriter();
            HtmlTextWriter htmlWriter = new HtmlTextWriter(writer);
            strInnerHTML = new StringBuilder();
            StringBuilder strbuilder = new StringBuilder();
            strInnerHTML.Append("<HTML><HEAD><title></title><SCRIPT language='javascript' src='js/ExpandDepletion.js'></script></HEAD><body><form id='Form1' method='post' runat='server'>");
           
            strInnerHTML.Append("<Table style=" + excelTable.ToString() + ">");
            strInnerHTML.Append("<tr><TD align=center colspan=" + colcount + " style=" + excelMainHeader.ToString() + "> " + ReportTitle + "</TD></tr>");
            strInnerHTML.Append("<tr><TD colspan=" + colcount + " style=" + excelTitle.ToString() + "> Generated On " + dtime);
            strInnerHTML.Append("</TD></tr>");
            strInnerHTML.Append("</table>");
            strInnerHTML.Append("<table style=" + excelTable.ToString() + " border=\"1\" cellspacing=\"0\">");
            strInnerHTML.Append("<tr style=" + excelMainHeader.ToString() + "><td></td><td></td>")
            ;
            for (int i = 0; i <= oDS.Tables[0].Columns.Count - 1; i++)
            {
                fieldNm = oDS.Tables[0].Columns[i].ColumnName.ToString();
                if (fieldNm.Contains(":"))
                {
                    // Keeps the text after the last colon, e.g. "North:DELHI" becomes "DELHI".
                    fieldNm = fieldNm.Substring(fieldNm.LastIndexOf(':') + 1, fieldNm.Length - 1 - fieldNm.LastIndexOf(':'));
                }
                // This is a substring test, so a name such as "PUR" would be flagged inside
                // "JAIPUR".
                if (strForecastDistrict.Contains(fieldNm))
                {
                    strInnerHTML.Append("<td > " + fieldNm + "<FONT color=\"Red\" >*</FONT></td>");
                }
                else
                    if (fieldNm.Contains("TOTAL"))
                    {
                        strInnerHTML.Append("<td style=\"color:#FFF;background-color:Gray;\"> " + fieldNm + " </td>");
                    }
                    else
                    {
                        strInnerHTML.Append("<td style=\"color:#FFF;background-color:#94becf;\"> " + fieldNm + " </td>"); ;
                    }
            }
            strInnerHTML.Append("</tr>");
            int cnt = oDS.Tables[0].Columns.Count;
            int startindex = 0;
            int endindex = 0;
            int startbindex = 0;
            int endbindex = 0;
            for (int j = 0; j <= oDS.Tables[0].Rows.Count - 1; j++)
            {
                // A non-empty first column marks a group row; empty ones become hidden rows the
                // toggles reveal.
                if (oDS.Tables[0].Rows[j][0].ToString() != "")
                    strInnerHTML.Append("<tr align=left style=\"background-color:#bed8e2;\">");
                else
                    strInnerHTML.Append("<tr id='Row-" + j + "' style='display:none' align=right>");
                for (int k = 0; k <= oDS.Tables[0].Columns.Count - 1; k++)
                {
                    if (oDS.Tables[0].Rows[j][0].ToString() != "")
                    {
                        if (k == 0)
                        {
                            // Each group row toggles the rows between the previous group row and
                            // itself. With group rows at 3 and 7, row 3 gets "0-2" and row 7 gets
                            // "4-6", since start is the previous end plus 2.
                            if (endindex == 0)
                            { startindex = endindex; }
                            else
                            { startindex = endindex + 2; }
                            endindex = j - 1;
                            // Resets the sub-group range so that sub-group rows after this group
                            // row start counting from here.
                            endbindex = endindex;
                            string strCIndex = "\"" + startindex.ToString() + "-" + endindex.ToString() + "\"";
                            // Column 0 of a group row writes three cells: the toggle image, a
                            // blank cell and the value.
                            strInnerHTML.Append("<td " + excelHeader.Replace("left", "right").ToString() + "><img ID='imgTab' onclick='javascript:Toggle(this, " + strCIndex + ",1);'  src='plus.gif' /></td><td></td><td align=right>" + (oDS.Tables[0].Rows[j][k].ToString() == "" ? "&nbsp;" : oDS.Tables[0].Rows[j][k].ToString()) + "</td>");
                        }
                        else if (k == 1)
                        {
                            strInnerHTML.Append("<td id='Td-" + j.ToString() + "' align=right  \">" + (oDS.Tables[0].Rows[j][k].ToString() == "" ? "&nbsp;" : oDS.Tables[0].Rows[j][k].ToString()) + "</td>");
                        }
                        else
                        {
                            // Empty numeric cells show 0, while the first two columns show a
                            // non-breaking space.
                            strInnerHTML.Append("<td  align=right >" + (oDS.Tables[0].Rows[j][k].ToString() == "" ? "0" : oDS.Tables[0].Rows[j][k].ToString()) + "</td>");
                        }

                    }

                    else
                        if (k == 0)
                        {
                            // A hidden row with a value in column 1 is a sub-group row. Its
                            // ToggleBrand range works like the group range but uses the b indexes.
                            if (oDS.Tables[0].Rows[j][1].ToString() != "")
                            {
                                if (endbindex == 0)
                                { startbindex = endbindex; }
                                else
                                { startbindex = endbindex + 2; }
                                endbindex = j - 1;
                                string strCBIndex = "\"" + startbindex.ToString() + "-" + endbindex.ToString() + "\"";
                                strInnerHTML.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">&nbsp;&nbsp;</td><td><img ID='imgTab' onclick='javascript:ToggleBrand(this, " + strCBIndex + ",1);'  src='plus.gif' /></td><td align=right \">" + (oDS.Tables[0].Rows[j][k].ToString() == "" ? "&nbsp;" : oDS.Tables[0].Rows[j][k].ToString()) + "</td>");
                            }
                            else
                            {
                                // Plain detail rows get two spacer cells where toggles would be.
                                strInnerHTML.Append("<td >&nbsp;&nbsp;</td><td>&nbsp;&nbsp;</td><td align=right  \">" + (oDS.Tables[0].Rows[j][k].ToString() == "" ? "&nbsp;" : oDS.Tables[0].Rows[j][k].ToString()) + "</td>");
                            }
                        }
                        else if (k == 1)
                        {
                            if (oDS.Tables[0].Rows[j][k].ToString() == "")
                            {
                                strInnerHTML.Append("<td id='Td-" + j.ToString() + "' align=right  \">" + (oDS.Tables[0].Rows[j][k].ToString() == "" ? "&nbsp;" : oDS.Tables[0].Rows[j][k].ToString()) + "</td>");
                            }
                            else
                            {
                                // Sub-group labels in column 1 use the total style with left
                                // alignment.
                                strInnerHTML.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + " id='Td-" + j.ToString() + "' align=right \">" + (oDS.Tables[0].Rows[j][k].ToString() == "" ? "&nbsp;" : oDS.Tables[0].Rows[j][k].ToString()) + "</td>");
                            }
                        }
                        else
                        {
                            strInnerHTML.Append("<td align=right \">" + (oDS.Tables[0].Rows[j][k].ToString() == "" ? "0" : oDS.Tables[0].Rows[j][k].ToString()) + "</td>");
                        }
                }
                strInnerHTML.Append("</tr>");
            }

            strInnerHTML.Append("</table></form></body>");
        }


        catch (OdbcException)
        {
        }
        finally
        {
            // Clears the timestamp so a later render without a new Go stamps the current time.
            HttpContext.Current.Session["GeneratedOnDateTime"] = null;
        }
        return strInnerHTML.ToString();

    }

    /// <summary>
    /// Wraps each session style string in double quotes so it can be pasted as a style attribute
    /// value. A missing entry becomes an empty quoted string.
    /// </summary>
    public void fetchExcelCss()
    {
        excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
    }

    protected void ddlMonth_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Changing the period hides the old report and disables export until Go runs for the new
        // selection.
        lblReport.Text = "";
        btnExcel.Enabled = false;
    }
    protected void ddlYear_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Same reset as the month change, so the report and the export always follow the last Go.
        lblReport.Text = "";
        btnExcel.Enabled = false;
    }
}

/*
 * Builds a state-wise distributor stock and sales report as an HTML table, shows it on the page,
 * and offers an .xls download or a saved favourite. Page_Load fills the state list. When a
 * DisplayRecent query value is present, it loads saved parameters into RecentReportParameter and
 * runs btnGenerate_Click at once. btnGenerate_Click runs the stored procedure with the saved
 * values or with form and session values, then hands the DataSet to Export_Master_Excel. The HTML
 * stays in lblDistrictReport for btnExcel_Click, and session keys set during generation feed
 * btnAddFavourite_Click.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Text;
using System.IO;
using System.Web.UI.DataVisualization.Charting;
using System.DirectoryServices;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Web.Security;
using ucCurrentCriteria;
using CLImport;

public partial class STKAndSale : System.Web.UI.Page 
{

    /// <summary>
    /// Opened and closed inside btnGenerate_Click. In Page_Load it is only handed to the data
    /// adapter, which opens and closes it itself for Fill.
    /// </summary>
    private OdbcConnection conn;
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected Label Label1;
    protected TextBox txtDt;
    protected ScriptManager Scriptmanager2;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected Label Label2;
    protected DropDownList ddlState;
    protected Label lblRecentCriteria;
    protected Button btnGenerate;
    protected Button btnExcel;
    protected Button btnAddFavourite;
    protected Label lblMessage;
    protected Label lblDistrictReport;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    /// <summary>
    /// Holds the report HTML within one request only; between requests the HTML lives in
    /// lblDistrictReport.
    /// </summary>
    string excelHtml = "";
    Export exp = new Export();
    GenClass objGen = new GenClass();
    TestMailImport tmImport = new TestMailImport();
    string execStmt = "";
    string execStmtCriteria = "";
        
    /// <summary>
    /// Set only on the first request, when a recent report is replayed. On later postbacks it is
    /// empty again, so Generate uses the form fields and Export_Master_Excel writes the state
    /// title.
    /// </summary>
    string RecentReportParameter = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        // Each button disables itself on click, then posts back through the generated postback
        // reference. A disabled button is not submitted, so the explicit reference is what still
        // raises its click event, and a second click cannot start another request.
        btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + Page.ClientScript.GetPostBackEventReference(btnGenerate, ""));
        btnExcel.Attributes.Add("onclick", "this.disabled=true;" + Page.ClientScript.GetPostBackEventReference(btnExcel, ""));
        btnAddFavourite.Attributes.Add("onclick", "this.disabled=true;" + Page.ClientScript.GetPostBackEventReference(btnAddFavourite, ""));
        lblMessage.Text = "";


        if (!Page.IsPostBack)
        {
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            DataSet dsState = new DataSet();
            // Distinct state id and name pairs from distributors with a non-blank stateid. The id
            // becomes the list value passed to the procedure.
            OdbcDataAdapter daState = new OdbcDataAdapter("select distinct stateid,state from pdistributor where stateid is not null and stateid <> ''", conn);
            daState.Fill(dsState, "State");
            ddlState.DataSource = dsState.Tables["State"];
            ddlState.DataTextField = "state";
            ddlState.DataValueField = "stateid";
            ddlState.DataBind();

            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                // The record id is the text after the last underscore, so abc_42 looks up 42. With
                // no underscore, LastIndexOf gives -1 and the whole value is used. If several rows
                // come back, the last one's criteria and parameter win.
                OdbcDataReader recdr = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_')+1));
                while (recdr.Read())
                {
                    lblRecentCriteria.Text = HttpUtility.HtmlEncode(recdr["criteria"].ToString());
                    RecentReportParameter = recdr["parameter"].ToString();

                }
                recdr.Close();
                // Runs the report straight away with the saved parameters, without any button
                // click.
                btnGenerate_Click(sender, e);
            }
            

        }




    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string strSql = "";

        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);




        try
        {
            DataSet ds;
            OdbcDataAdapter da = new OdbcDataAdapter();
            conn.Open();
            // Three cases: replaying a saved parameter string, a fresh run from the form, or a
            // blank date. The blank-date case leaves strSql empty, so no query runs.
            if (RecentReportParameter != "")
            {
                // A malformed saved string gives null, and only a message is shown. strSql stays
                // empty, so the fill below is skipped.
                string[] recentValues = SplitQuotedParameters(RecentReportParameter);
                if (recentValues != null)
                {
                    // One ? marker per saved value. Four values give exec [prSTK&SALES] ?,?,?,?
                    // and are bound in the same order.
                    strSql = "exec [prSTK&SALES] " + string.Join(",", Enumerable.Repeat("?", recentValues.Length));
                    da = new OdbcDataAdapter(strSql, conn);
                    for (int k = 0; k < recentValues.Length; k++)
                    {
                        da.SelectCommand.Parameters.AddWithValue("@p" + k, recentValues[k]);
                    }
                }
                else
                {
                    lblMessage.Text = "Report parameters could not be read";
                }
            }
            else if (txtDt.Text != "")
            {

                // strCmd and rptCriteria are read later by btnAddFavourite_Click.
                Session["strCmd"] = "STATE:" + ddlState.SelectedValue.ToString() + " ITEMTYPE:" + Session["SelDevision"];
                Session["rptCriteria"] = ddlState.SelectedItem.Text;
                lblRecentCriteria.Text = "";
                // The stored parameter string wraps each value in single quotes, doubles any
                // embedded quote and joins values with commas. This is the exact form
                // SplitQuotedParameters reads back on replay; the value O'Neil is stored as
                // 'O''Neil'.
                execStmt = "'"+txtDt.Text.Replace("'", "''") + "','"+Convert.ToString(Session["UserId"]).Replace("'", "''") + "','"+Convert.ToString(Session["SelDevision"]).Replace("'", "''") + "','" + ddlState.SelectedValue.ToString().Replace("'", "''") + "'";

                // Readable criteria saved with the recent report and shown in lblRecentCriteria
                // when it is replayed.
                execStmtCriteria = "DATE:" + txtDt.Text +", DIVISION:"+ Session["Devision"] + ", STATE:"+ddlState.SelectedItem.ToString();


                Session["ProcedureName"] = "prSTKAndSALES";
                String selectedMenu = Session["SubMenu"].ToString();
                // The recent report is recorded before the procedure runs, so it is saved even if
                // the query then fails.
                objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + selectedMenu, execStmt, execStmtCriteria, "");


                // Bound by position in the order date, user id, division, state. This matches the
                // order in execStmt, so a replay passes the same values in the same slots.
                strSql = "Exec [prSTK&SALES] ?,?,?,?";
                da = new OdbcDataAdapter(strSql, conn);
                da.SelectCommand.Parameters.AddWithValue("@Date", txtDt.Text);
                da.SelectCommand.Parameters.AddWithValue("@UserId", Convert.ToString(Session["UserId"]));
                da.SelectCommand.Parameters.AddWithValue("@Division", Convert.ToString(Session["SelDevision"]));
                da.SelectCommand.Parameters.AddWithValue("@State", ddlState.SelectedValue.ToString());
                


            }
            else
            {
                lblMessage.Text = "Date should not be blank";
            }
            if (strSql != "")
            {
                 ds = new DataSet();
                // A CommandTimeout of 0 lets the procedure run with no time limit.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds);
                // A replay has no form selection behind it, so the criteria line is left blank.
                if (RecentReportParameter != "")
                {
                    excelHtml = Export_Master_Excel(ds, "");
                }
                else
                {
                    excelHtml = Export_Master_Excel(ds, "State : " + ddlState.SelectedItem);
                }
                // Kept in the label so the later Excel postback can send the same HTML without
                // rerunning the query.
                lblDistrictReport.Text = excelHtml;
                btnExcel.Enabled = true;
                btnAddFavourite.Enabled = true;

            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are caught and logged here; the page shows no message for them.
            exp.WriteToLog("STKAndSale.aspx.cs :btnGenerate_Click()", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            { conn.Close(); }

        }
    }

    /// <summary>
    /// Renders every table in the DataSet, last table first. Each gets title rows, a fixed grouped
    /// header, a row of column names and one row per data row. Cell styles come from session
    /// strings wrapped in double quotes so they can be dropped into style= attributes.
    /// </summary>
    public string Export_Master_Excel(DataSet oDS, string Criteria)
    {
        string excelMainHeader = "\"" + HttpContext.Current.Session["excelMainHeader"] + "\"";
        string excelHeader = "\"" + HttpContext.Current.Session["excelHeader"] + "\"";
        string excelTitle = "\"" + HttpContext.Current.Session["excelTitle"] + "\"";
        string excelTD = "\"" + HttpContext.Current.Session["excelTD"] + "\"";
        string excelTotal = "\"" + HttpContext.Current.Session["excelTotal"] + "\"";
        StringBuilder excelString = null;
        // Region of the last REGION cell written. It keeps a region's name from repeating under
        // its own rowspan and labels that region's Total row.
        string prvRgn = "";

        // Progress markers in session, updated at each stage of the build.
        HttpContext.Current.Session["ErrorLocation"] = "STKAndSale, Export_Master_Excel Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            excelString = new StringBuilder();

            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            excelString.Append("<table>");
            if (RecentReportParameter != "")
            {
                // On replay the main heading cell is left empty, since no state or date is
                // selected on the form.
                excelString.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "> ");
            }
            else
            {
                excelString.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "> " + HttpUtility.HtmlEncode(ddlState.SelectedItem.Text.ToString()) + " DISTRIBUTOR'S STOCK POSITION AS ON " + HttpUtility.HtmlEncode(txtDt.Text) + "");

            }
            
            for (int j = oDS.Tables.Count - 1; j > -1; j--)
            {

                int colspanval = oDS.Tables[j].Columns.Count;
                // Closes the heading cell left open above, then adds the criteria row and an empty
                // spacer row, and ends the title table.
                excelString.Append("</TD></tr>");
                excelString.Append("<tr><TD colspan=" + colspanval + " style=" + excelTitle.ToString() + ">" + Criteria + "");
                excelString.Append("</TD></tr>");
                excelString.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + colspanval + ">");
                excelString.Append("</TD></tr></table>");

                excelString.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-family: Verdana, Arial, Helvetica, sans-serif;\" >");


                // Group header: one blank cell, then groups spanning 7, 1, 1, 2 and 2 columns, 14
                // columns in all.
                excelString.Append("<tr style=" + excelHeader.ToString() + ">");
                excelString.Append("<td width ='30px'> </td>");
                excelString.Append("<td  align=\"center\" colspan=\"7\"> PLAN VS ACH</td>");
                excelString.Append("<td  width ='30px'>STOCK NORMS </td>");
                excelString.Append("<td  width ='30px'>NO.OFDAY'SSTOCK ONNORMS </td>");
                excelString.Append("<td  align=\"center\" colspan=\"2\"> %ACHIEVEMENT</td>");
                excelString.Append("<td  align=\"center\" colspan=\"2\"> </td>");
                excelString.Append("</tr>");

                excelString.Append("<tr style=" + excelHeader.ToString() + ">");
                for (int i = 0; i <= oDS.Tables[j].Columns.Count - 1; i++)
                {
                    oDS.Tables[j].Columns[i].ColumnName.ToString();
                    TestMailImport tmImport = new TestMailImport();

                    string ColumnHeader = oDS.Tables[j].Columns[i].ColumnName.ToString();

                    // A column named ACH_X is shown as X.
                    if(ColumnHeader.Contains("ACH_"))
                    {
                        excelString.Append("<td width ='30px' > " + ColumnHeader.Replace("ACH_","") + " </td>");

                    }
                    else
                    {
                        excelString.Append("<td width ='30px' > " + ColumnHeader.ToString() + " </td>");
                    }
                   
                }
                excelString.Append("</tr>");

                for (int x = 0; x <= oDS.Tables[j].Rows.Count - 1; x++)
                {
                    bool falSeFlag = false;
                    // Row style is chosen from column 1. Exactly Total, or any text containing
                    // SubTotal, gets the total style; any other row gets a white background.
                    if (oDS.Tables[j].Rows[x][1].ToString() == "Total")
                    {
                        excelString.Append("<tr style=" + excelTotal.ToString() + ">");
                    }
                    else if (oDS.Tables[j].Rows[x][1].ToString().Contains("SubTotal"))
                    {
                        excelString.Append("<tr style=" + excelTotal.ToString() + ">");
                    }
                    else
                    {
                        excelString.Append("<tr align=right style=\"background-color:#FFF;font-size:8pt;\">");
                    }

                    for (int i = 0; i <= oDS.Tables[j].Columns.Count - 1; i++)
                    {
                        if (falSeFlag == false)                         
                        {

                            bool l = IsNumeric(oDS.Tables[j].Rows[x][i].ToString());
                            string strCheckVal = oDS.Tables[j].Rows[x][1].ToString();
                            // A REGION cell is written only when its value is non-empty and
                            // differs from prvRgn, and not on the last row. On the last row the
                            // cell falls through to the ordinary branches below. Repeated or empty
                            // region values emit no cell, because the first cell already spans
                            // those rows.
                            if (oDS.Tables[j].Columns[i].ColumnName == "REGION" && x < oDS.Tables[j].Rows.Count - 1)
                            {
                                if (prvRgn != oDS.Tables[j].Rows[x][i].ToString() && oDS.Tables[j].Rows[x][i].ToString() != "")
                                {
                                    prvRgn = oDS.Tables[j].Rows[x][i].ToString();
                                    int rgncnt = 1;
                                    // Counts rows from this one through the first row whose next
                                    // column is Total. If that Total row is two rows below, the
                                    // loop runs twice and rgncnt is 3, so the region cell spans
                                    // its rows plus the Total row.
                                    for(int r=x;oDS.Tables[j].Rows[r][i + 1].ToString() != "Total";r++)
                                    {
                                        rgncnt = rgncnt + 1;
                                    }
                                    // When the name has fewer letters than the rows it spans, its
                                    // letters are stacked one per line. EAST over 6 rows becomes
                                    // E, A, S, T separated by <br>.
                                    if (prvRgn.Length < rgncnt)
                                    {
                                        string rgnval = "";
                                        foreach(char chrval in prvRgn)
                                        {
                                            rgnval = rgnval + chrval + "<br>";
                                        }
                                        excelString.Append("<td align=center valign=middle rowspan=" + rgncnt + "><b>" + rgnval + "</b></td>");
                                    }
                                    else
                                    {
                                        excelString.Append("<td align=center valign=middle rowspan=" + rgncnt + "><b>" + prvRgn + "</b></td>");
                                    }

                                    
                                }
                            }
                            else if (strCheckVal == "SUBTOTAL" || strCheckVal == "GRANDTOTAL")
                            {
                                if (l)
                                    excelString.Append("<td style=" + excelTotal.ToString() + "><font color='white'><b>" + oDS.Tables[j].Rows[x][i].ToString() + "</b></font></td>");
                                else
                                    excelString.Append("<td style=" + excelTotal.ToString() + "><font color='white'><b>" + oDS.Tables[j].Rows[x][i].ToString() + "</b></font></td>");
                            }
                            else if (l)
                            {
                                excelString.Append("<td align=right>" + oDS.Tables[j].Rows[x][i].ToString() + "</td>");
                            }
                            else if (oDS.Tables[j].Rows[x][i].ToString().Contains("SubTotal"))
                            {
                                // The SubTotal marker is removed and the remaining text is kept.
                                excelString.Append("<td align=left>" + oDS.Tables[j].Rows[x][i].ToString().Replace("SubTotal", "") + "</td>");
                            }
                            else if (oDS.Tables[j].Rows[x][i].ToString() == "Total")
                            {
                                
                                // A Total cell is labelled with the current region, so EAST rows
                                // end in EAST Total.
                                excelString.Append("<td align=left>" + prvRgn +" "+ oDS.Tables[j].Rows[x][i].ToString() + "</td>");
                            }
                            else if (oDS.Tables[j].Rows[x][i].ToString() == "Grand Total")
                            {
                                // Grand Total is shown as Total followed by the selected state's
                                // name.
                                excelString.Append("<td align=left>Total  "+ ddlState.SelectedItem.Text.ToString() + "</td>");
                            }
                            else if (oDS.Tables[j].Rows[x][i].ToString().IndexOf(":") >= 0)
                            {
                                // Text with a colon is shown from after the first colon, so
                                // AB:Name shows Name. The full text is kept when that colon sits
                                // at index 14 or 15.
                                if (oDS.Tables[j].Rows[x][i].ToString().IndexOf(":") != 14 && oDS.Tables[j].Rows[x][i].ToString().IndexOf(":") != 15)
                                {
                                    excelString.Append("<td align=left>" + oDS.Tables[j].Rows[x][i].ToString().Substring(oDS.Tables[j].Rows[x][i].ToString().IndexOf(":") + 1) + "</td>");
                                }
                                else
                                {
                                    excelString.Append("<td align=left>" + oDS.Tables[j].Rows[x][i].ToString() + "</td>");
                                }
                            }
                            else if (oDS.Tables[j].Rows[x][i].ToString().IndexOf("}") >= 0)
                            {
                                // Text with a } is likewise shown from after the first }.
                                excelString.Append("<td align=left>" + oDS.Tables[j].Rows[x][i].ToString().Substring(oDS.Tables[j].Rows[x][i].ToString().IndexOf("}") + 1) + "</td>");
                            }
                            else
                            {

                                excelString.Append("<td align=left>" + oDS.Tables[j].Rows[x][i].ToString() + "</td>");
                            }
                        }

                    }
                    excelString.Append("</tr>");
                }
            }
            excelString.Append("</table>");

            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException)
        {
        }
        // Returns whatever HTML was built; if an OdbcException was caught partway, that is the
        // partial table.
        return excelString.ToString();
    }

    /// <summary>
    /// True when the text parses as an Int32 or, failing that, as a Double. 12 and 12.5 are
    /// numeric; an empty string or abc is not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool isValid;
        Int32 iOut;
        isValid = Int32.TryParse(NDays, out iOut);
        if (isValid == false)
        {
            double dOut;
            isValid = Double.TryParse(NDays, out dOut);
        }
        return isValid;
    }

    /// <summary>
    /// Parses text like 'a', 'b''c' into the values a and b'c. Each value opens and closes with a
    /// single quote, two quotes inside stand for one, and values are separated by a comma with
    /// optional spaces. Returns null for anything else; empty or all-space text gives an empty
    /// array.
    /// </summary>
    private static string[] SplitQuotedParameters(string text)
    {
        System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
        text = text.Trim();
        int i = 0;
        while (i < text.Length)
        {
            if (text[i] != '\'')
                return null;
            StringBuilder sb = new StringBuilder();
            i++;
            while (true)
            {
                if (i >= text.Length)
                    return null;
                if (text[i] == '\'')
                {
                    // Two quotes in a row are an escaped quote, not the closing one.
                    if (i + 1 < text.Length && text[i + 1] == '\'')
                    {
                        sb.Append('\'');
                        i += 2;
                        continue;
                    }
                    i++;
                    break;
                }
                sb.Append(text[i]);
                i++;
            }
            values.Add(sb.ToString());
            while (i < text.Length && text[i] == ' ')
                i++;
            // After a value only a comma may follow, and a comma must be followed by another
            // value, so 'a', returns null.
            if (i < text.Length)
            {
                if (text[i] != ',')
                    return null;
                i++;
                while (i < text.Length && text[i] == ' ')
                    i++;
                if (i >= text.Length)
                    return null;
            }
        }
        return values.ToArray();
    }
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        // The file name is the user name, _STK&SALE_ and the current time as yyyyMMMddhhmmss,
        // where MMM is the abbreviated month name and hh the 12-hour hour.
        string szFile = Session["UserName"] + "_STK&SALE_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + szFile);
        Response.Charset = "";
        // Sends the HTML table as an Excel attachment, which Excel opens as a sheet. Response.End
        // stops the page, so no page markup follows the table.
        Response.ContentType = "application/ms-excel";
        // Uses the HTML kept in the label from the last Generate, so the query is not run again.
        excelHtml = lblDistrictReport.Text;
        Response.Write(excelHtml);
        Response.End();
    }
    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {

        string controlId = "521";
        string strSelection = "";
        String QG_Value = "";
        String strReportHead = Convert.ToString(Session["rptCriteria"]).Replace(',',' ') + " DISTRIBUTORS STOCK POSITION ";
        DateTime currDateTime = DateTime.Now;
        DateTime sysDateTime = DateTime.Parse(currDateTime.ToString());
        String fDay, fField, fName, fRedirect, reportName;
        fDay = System.Convert.ToString(sysDateTime.ToString("yyyyMMMddhhmmss"));
        // fField, the user id followed by the timestamp, keys the per-favourite session entries
        // and is passed as ID in the query string.
        fField = (String)Session["UserId"] + fDay;
        Session["fvrowGrp" + fField] = "";
        strSelection = "";
        QG_Value = "WISE: CRITERIA:STATE:" + (string)Session["rptCriteria"];
        Session["strSql"] = "";
        // Copies the strCmd set by the last Generate.
        Session["selection" + fField] = (string)Session["strCmd"];
        fRedirect = "AddFavouriteReport.aspx?ControlId=" + controlId + "&RptTitle=" +  strReportHead + "&selection='" + strSelection + "'&ReportHead=" + QG_Value + "&ID=" + fField;
        // Writes a script that opens a 650 by 500 popup pointed at AddFavouriteReport.aspx, with
        // the title, criteria and ID in the query string.
        reportName = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");mywin.location.href=\"" + fRedirect + "\";mywin.focus();</script>";
        Response.Write(reportName);

    }
}

/*
 * Builds a target-versus-achievement report for one chosen salesman and month, either as HTML in a
 * label or as an Excel download. Page_Load opens the ODBC connection, fills the salesman, year and
 * month lists on first load, and can replay a saved report when the DisplayRecent query string is
 * present. Changing the salesman reloads the brand, customer-class, octroi-zone and division lists
 * for that user. Generate runs the stored procedure, keeps the resulting DataSet in Session["ds"]
 * and renders it through Export_TargetVsAchivementSalesmanWise. Export reuses that session
 * DataSet, so Generate must run in the same session before Export.
 */
using System;
using System.Data;
using System.IO;
using System.Data.Odbc;
using System.Text;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using System.Web.SessionState;
using System.Web.Configuration;
using System.Data.OleDb;
using Excel = Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;

public class TargetVsAchivementSalesmanWise :   System.Web.UI.Page
    {
    protected HtmlHead Head1;
    protected ScriptManager Scriptmanager2;
    protected LinkButton btnAddFavourite;
    protected Label lblUser;
    protected DropDownList cmbUser;
    protected Label lblBrand;
    protected DropDownList cmbBrand;
    protected Label lblCustClass;
    protected DropDownList cmbCustomerClass;
    protected LinkButton MyLnkButton;
    protected TextBox txtAreaName;
    protected Label lblOctroiZone;
    protected DropDownList cmbOctroiZone;
    protected Label lblDivision;
    protected DropDownList cmbDivision;
    protected Label lblMonth;
    protected DropDownList ddlMonth;
    protected Label lblYear;
    protected DropDownList ddlYear;
    protected Label lblRecentCriteria;
    protected Label lblErrorMessage;
    protected UpdatePanel UpdatePanel1;
    protected Button btnGenerate;
    protected Button btnExportExcel;
    protected Button btnReset;
    protected TextBox txtAreaID;
    protected Label Label1;
    protected HtmlForm Form1;

    /// <summary>
    /// Page-level state is rebuilt on every request, because ASP.NET creates a new page instance
    /// per postback; only Session values and control view state carry over between requests.
    /// </summary>
    DataSet oDS = new DataSet();
    DataSet ds = new DataSet();
    string abc = "";
    Report Move = new Report();
    DataSet ds1 = new DataSet();
    Report rpt = new Report();
    GenClass genObj = new GenClass();
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    Target smTarget = new Target();
    Linking supplierLink = new Linking();
    public string colGroup = "";
    private OdbcConnection conn;
    /// <summary>
    /// The connection string is read from the ConnectionString app setting in Page_Load and is used
    /// both for the shared conn and for the helper calls that take a connection string.
    /// </summary>
    private string query = ""; private string connectionString;
    /// <summary>
    /// RecentReportParameter is only non-empty during a request that replays a saved report from
    /// the DisplayRecent query string, and it makes btnGenerate_Click skip the form values
    /// entirely.
    /// </summary>
    private string execStmt = ""; private string execStmtCriteria = ""; private string RecentReportParameter = ""; String UserId, strSelDivision;
    DateTime t;
    /// <summary>
    /// Set on every Page_Load from the settings row whose id is FIRSTMONTH; int.Parse throws if
    /// that value is missing or not an integer.
    /// </summary>
    int FirstMonth;
    string strDivision, strSalesman, strCustomerClass, strOctriZone, strDivisionLable, strBrand;

    /// <summary>
    /// Inline style strings for the exported cells; fetchExcelCss fills them from Session, already
    /// wrapped in double quotes, before any HTML is built.
    /// </summary>
    string excelHeader, excelTitle, excelTD, excelTotal, excelMainHeader;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Each button disables itself on click and then posts back through the standard
            // postback reference, so a second click cannot submit while the first request runs.
            btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGenerate, "").ToString());
            btnExportExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportExcel, "").ToString());
            btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());
            // The area name is display-only; the area id travels in txtAreaID and is what the
            // procedure receives.
            txtAreaName.Attributes.Add("readonly", "readonly");

            t = System.DateTime.Today;
            // The session division is read on every request because it is passed as the fifth
            // procedure argument in btnGenerate_Click.
            strSelDivision = (string)Session["SelDevision"];

            MyConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new System.Data.Odbc.OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            UserId = (string)Session["UserId"];
            // conn is opened here and closed in the finally block, so it is closed again by the
            // time a button handler runs; the data adapter in btnGenerate_Click opens and closes a
            // closed connection by itself during Fill.
            conn.Open();
            OdbcCommand cmd = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
            // ExecuteScalar returns null when no FIRSTMONTH row exists, and the ToString call then
            // throws a NullReferenceException, which the OdbcException catch below does not
            // handle.
            FirstMonth = int.Parse(cmd.ExecuteScalar().ToString());
            // The salesman label is fetched on every request, not only the first, because the
            // placeholder text and the error message in btnGenerate_Click are derived from it.
            strSalesman = cmGen.getLabelName("SALESMAN");

            if (!this.IsPostBack)
            {
                lblUser.Text = cmGen.getLabelName("SALESMAN");
                lblBrand.Text = cmGen.getLabelName("BRAND");
                lblCustClass.Text = cmGen.getLabelName("CUSTOMERCLASS");
                lblOctroiZone.Text = cmGen.getLabelName("OCTROIZONE");
                lblDivision.Text = cmGen.getLabelName("DIVISION");

                // Only users returned by fnGetUserChildren for the logged-in user are offered; the
                // user id is quote-escaped before being embedded in the SQL text.
                query = "SELECT upper(USERNAME) as USERNAME,USERCODE FROM fnGetUserChildren('" + EscapeSqlLiteral(UserId) + "') order by USERNAME";
                cmbUser.DataSource = genObj.SearchRecord(connectionString, query);
                cmbUser.DataTextField = "USERNAME";
                cmbUser.DataValueField = "USERCODE";
                cmbUser.DataBind();
                // The placeholder is the label minus its last two characters, so a label shorter
                // than two characters makes Substring throw; btnGenerate_Click detects "nothing
                // chosen" by comparing the selected text with this same string.
                cmbUser.Items.Insert(0, "SELECT " + strSalesman.Substring(0, strSalesman.Length - 2));

                query = "select distinct [fyear] from pdate order by [fyear]";
                ddlYear.DataSource = genObj.SearchRecord(connectionString, query);
                ddlYear.DataTextField = "fyear";
                ddlYear.DataValueField = "fyear";
                ddlYear.DataBind();

                // Selecting Current Year by default
                ddlYear.SelectedValue = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select fyear from pdate where date = '" + System.DateTime.Now.Date.ToString("yyyy-MM-dd") + "'");

                query = "select distinct MONTH,MonthName,MonthNameOrder from PDate order by MonthNameOrder";
                ddlMonth.DataSource = genObj.SearchRecord(connectionString, query);
                ddlMonth.DataTextField = "MonthName";
                ddlMonth.DataValueField = "MONTH";
                ddlMonth.DataBind();
                // Preselects today's month the same way, so on first load the form opens on the
                // current fiscal month.
                ddlMonth.SelectedValue = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select month from pdate where date = '" + System.DateTime.Now.Date.ToString("yyyy-MM-dd") + "'");

                // Get Recent Report Parameter
                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // The saved-report key is the text after the last underscore of DisplayRecent,
                    // for example "X_12" gives "12"; without an underscore LastIndexOf returns -1
                    // and the whole value is used.
                    using (OdbcDataReader msd = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1)))
                    {
                        // If several rows come back, the last row's criteria and parameter win,
                        // because each Read overwrites both values.
                        while (msd.Read())
                        {
                            lblRecentCriteria.Text = msd["criteria"].ToString();
                            RecentReportParameter = msd["parameter"].ToString();
                        }
                    }
                    // Generation runs straight away with the saved parameter, so the user sees the
                    // replayed report without pressing Generate.
                    btnGenerate_Click(sender, e);
                }
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("TargetVsAchievementSalesmanwise.aspx.cs :Page_Load()", ex.ToString());
        }
        finally
        {
            // Checking the state first makes the close harmless when Open failed or the connection
            // is already closed.
            if (conn.State == ConnectionState.Open) { conn.Close(); }
        }
    }

    /// <summary>
    /// Gets its arguments from one of two places: a saved parameter string from a replay, or the
    /// form controls. It then fills ds from prTargetVsAchivementSalesmanWise, caches ds in the
    /// session for export, and renders it into Label1.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        lblErrorMessage.Text = "";
        string cmdText = "";
        try
        {
            // Stored before the query so the export's "Generated On" line shows when this run
            // began, not when the file is later downloaded.
            Session["GeneratedOnDateTime"] = System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            OdbcDataAdapter adapter1 = new OdbcDataAdapter();
            if (RecentReportParameter != "")
            {
                // The saved parameter string is appended to the EXEC exactly as it was stored by
                // InsertRecentReport, with no further escaping.
                cmdText = "EXEC prTargetVsAchivementSalesmanWise " + RecentReportParameter + "";
                adapter1 = new OdbcDataAdapter(cmdText, conn);
            }
            else if (cmbUser.SelectedItem.ToString() != "SELECT " + strSalesman.Substring(0, strSalesman.Length - 2))
            {
                string fYear = EscapeSqlLiteral(ddlYear.SelectedValue);
                // int.Parse here relies on the month list being bound to numeric MONTH values from
                // PDate.
                int month = int.Parse(ddlMonth.SelectedValue);

                string FirstDate;
                // The first and last PDate rows of the chosen fiscal year and month give the date
                // range; ordering by Date ascending, then descending, with top 1 picks the two
                // ends.
                FirstDate = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select top 1 date from PDate where FYear ='" + fYear + "' and MONTH = " + month + " order by Date");
                // Convert.ToDateTime throws if no PDate row matches, because ReturnScaler's result
                // would then not be a date.
                DateTime d1 = Convert.ToDateTime(FirstDate);

                string LastDate;
                LastDate = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select top 1 date from PDate where FYear ='" + fYear + "' and MONTH = " + month + " order by Date desc");
                DateTime d2 = Convert.ToDateTime(LastDate);

                string areaId = EscapeSqlLiteral(txtAreaID.Text);

                ds = new DataSet();
                lblRecentCriteria.Text = "";
                // Builds nine quoted, comma-separated arguments in the order user, brand, area id,
                // customer class, session division, chosen division, octroi zone, start date and
                // end date; the "All" choices send an empty string, and the dates go in
                // dd-MMM-yyyy form.
                execStmt = "'" + EscapeSqlLiteral(cmbUser.SelectedValue.ToString()) + "','" + EscapeSqlLiteral(cmbBrand.SelectedValue.ToString()) + "','" + areaId + "','" + EscapeSqlLiteral(cmbCustomerClass.SelectedValue.ToString()) + "','" + EscapeSqlLiteral(strSelDivision) + "','" + EscapeSqlLiteral(cmbDivision.SelectedValue.ToString()) + "','" + EscapeSqlLiteral(cmbOctroiZone.SelectedValue.ToString()) + "','" + d1.ToString("dd-MMM-yyyy") + "','" + d2.ToString("dd-MMM-yyyy") + "'";
                execStmtCriteria = "USER:" + cmbUser.SelectedItem.ToString();

                // A human-readable summary of the selections, stored next to execStmt so the
                // recent-report list can show what each saved run used.
                execStmtCriteria = execStmtCriteria + ", BRAND:" + cmbBrand.SelectedItem.ToString() + ", AREA:" + txtAreaName.Text + ", CUSTOMERCLASS:" + cmbCustomerClass.SelectedItem.ToString() + ", DIVISION:" + cmbDivision.SelectedItem.ToString() + ", OCTROIZONE:" + cmbOctroiZone.SelectedValue.ToString() + ", MONTH" + ddlMonth.SelectedItem.ToString() + ", YEAR:" + ddlYear.SelectedItem.ToString() + "";
                Session["ProcedureName"] = "prTargetVsAchivementSalesmanWise";
                // Session["SubMenu"] must be set, otherwise ToString throws here before the report
                // is saved or run.
                string menuIndex = Session["SubMenu"].ToString();
                // Saves this run under the key procedure name, underscore, menu index, together
                // with the argument string, so it can later be replayed through DisplayRecent.
                cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), cmGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + menuIndex + "", execStmt, execStmtCriteria, "");
                adapter1 = new OdbcDataAdapter("EXEC prTargetVsAchivementSalesmanWise " + execStmt, conn);
            }
            else
            {
                lblErrorMessage.Text = "Please select valid " + strSalesman.Substring(0, strSalesman.Length - 2) + ".";
                return;
            }
            // A CommandTimeout of 0 lets the procedure run with no time limit, so a long report is
            // not cut off.
            adapter1.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC prTargetVsAchivementSalesmanWise";
            // ds is still the empty DataSet created with the page instance when a replay skips the
            // form branch, so in both cases Fill adds the procedure's result tables to an empty
            // set.
            adapter1.Fill(ds);
            // Cached so btnExportExcel_Click can build the file without running the procedure
            // again.
            Session["ds"] = ds;
            // On screen the title, control, WC and criteria arguments are empty, so only the
            // "Generated On" line carries text in the header block.
            abc = Export_TargetVsAchivementSalesmanWise((string)Session["CompName"], "", "", "", "", ds, true, true);
            Label1.Text = abc;
            // Export is enabled only after a successful render, which keeps the cached session
            // DataSet and the export in step.
            btnExportExcel.Enabled = true;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("TargetVsAchivementSalesmanWise.aspx.cs :btnDisplay_Click()", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open) { conn.Close(); }
        }

    }

    /// <summary>
    /// Streams the cached report as an HTML table under an .xls name with an Excel content type, so
    /// the browser hands the file to a spreadsheet program.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string strUserId = (string)Session["LoginId"];
        string strReportName = "_TargetVsAchivementSalesmanWise_";
        string name;
        DateTime NOW = System.DateTime.Now;
        DateTime dateStamp = DateTime.Parse(NOW.ToString());
        // The file name is the login id, the report name and a timestamp; the hh pattern gives a
        // 12-hour clock, so morning and evening runs in the same hour share one name.
        name = strUserId + strReportName + Convert.ToString(dateStamp.ToString("yyyyMMMddhhmmss")) + ".xls";
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + name);
        Response.Charset = "";
        Response.ContentType = "application/ms-excel";
        // Reads Session["ds"] instead of querying again; if Generate has not run in this session,
        // the cast gives null and the export throws.
        abc = Export_TargetVsAchivementSalesmanWise((string)Session["CompName"], "TargetVsAchivement SalesmanWise for ", "For " + cmbUser.SelectedItem.ToString() + " for period " + ddlMonth.SelectedItem + "-" + ddlYear.SelectedValue + "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(abc);
        // Response.End stops page processing, so the normal page markup is not appended after the
        // spreadsheet content.
        Response.End();
    }

    /// <summary>
    /// Clears the area and the rendered report and moves customer class, month and year to their
    /// first list items, which are not necessarily the current month and year chosen on first load.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        cmbCustomerClass.SelectedIndex = 0;
        txtAreaID.Text = "";
        txtAreaName.Text = "";
        Label1.Text = "";
        ddlMonth.SelectedIndex = 0;
        ddlYear.SelectedIndex = 0;
    }

    /// <summary>
    /// Renders every table of oDS into one HTML string, going from the last table to the first.
    /// Each table gets a title block, a two-row grouped header and data rows styled by value type.
    /// Both callers in this file pass true for isColumnHeader and isSrno, so only those branches
    /// run here.
    /// </summary>
    public string Export_TargetVsAchivementSalesmanWise(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        // This must come first, because the style fields are concatenated directly into the markup
        // below.
        fetchExcelCss();
        string generatedOnDateTime = "";
        StringBuilder stbldr = null;
        // The CName argument is cleared and never rendered, so the company name passed in does not
        // appear in the output.
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

        try
        {

            if (HttpContext.Current.Session["GeneratedOnDateTime"] != null)
            {
                generatedOnDateTime = (string)HttpContext.Current.Session["GeneratedOnDateTime"];
            }
            else
            {
                generatedOnDateTime = System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            }

            StringWriter stwrt = new StringWriter();
            HtmlTextWriter htmltextwrt = new HtmlTextWriter(stwrt);
            stbldr = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            stbldr.Append("<table>");
            // The main title cell spans as many columns as the first table has; the loop below
            // closes this cell before adding its own rows.
            stbldr.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + "  style=" + excelMainHeader.ToString() + ">" + ReportTitle);
            // The loop runs backwards, so with two tables the second one (index 1) is written
            // before the first (index 0).
            for (int i = oDS.Tables.Count - 1; i > -1; i--)
            {
                int colSpan = oDS.Tables[i].Columns.Count;
                if (isColumnHeader)
                {

                    stbldr.Append("</TD></tr>");
                    stbldr.Append("<tr><TD colspan=" + colSpan + " style=" + excelTitle.ToString() + "> Generated On " + generatedOnDateTime);
                    stbldr.Append("</TD></tr>");
                    stbldr.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + colSpan + ">" + Control);
                    stbldr.Append("</TD></tr>");
                    stbldr.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + colSpan + ">" + WC);
                    stbldr.Append("</TD></tr>");
                    stbldr.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + colSpan + ">" + Criteria);
                    stbldr.Append("</TD></tr></table>");

                    stbldr.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-family: Verdana, Arial, Helvetica, sans-serif;\" >");
                    // Only the first table (index 0), which is written last, gets the spacer row
                    // and the TARGET VS ACHIEVEMENT banner.
                    if (i == 0)
                    {
                        stbldr.Append("<tr><td height=\"10px\" colspan=" + oDS.Tables[0].Columns.Count + "></td></tr>");
                        stbldr.Append("<tr align=center><TD align=center colspan=" + oDS.Tables[0].Columns.Count + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" color=\"Navy\" size=\"2\">TARGET VS ACHIEVEMENT" + "</FONT></tr>");
                    }
                    stbldr.Append("<tr style=" + excelHeader.ToString() + ">");
                    for (int j = 0; j <= (oDS.Tables[i].Columns.Count - 1); j++)
                    {
                        string name = oDS.Tables[i].Columns[j].ColumnName.ToString().Trim();

                        // SRNO and BRAND span both header rows, which is why the second header row
                        // starts at column index 2.
                        if (name == "SRNO" || name == "BRAND")
                        {
                            stbldr.Append("<td width ='30px' rowspan = \"2\" style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> " + name + "</td>  ");
                        }
                        else if (name == "FTM_TGT")
                        {
                            stbldr.Append("<td  colspan = \"5\" style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> FOR THE MONTH </td>  ");
                        }
                        else if (!name.Contains("FTM_"))
                        {
                            if (name == "CUMM_TGT")
                            {
                                stbldr.Append("<td  colspan = \"5\" style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> CUMMULATIVE </td>  ");
                            }
                            else if (!name.Contains("CUMM_"))
                            {
                                 // YTDPROJ_TGT opens a six-column group; any column that matches
                                 // none of these names adds no first-row cell, which would shift
                                 // the header if the procedure returned such a column.
                                 if (name == "YTDPROJ_TGT")
                                    {
                                    stbldr.Append("<td  colspan = \"6\" style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> YTD PROJECTION </td>  ");
                                }
                            }
                        }
                    }

                    stbldr.Append("</tr>");
                    stbldr.Append("<tr style=" + excelHeader.ToString() + ">");

                    // The second header row starts at column 2 and shows each grouped column with
                    // its prefix replaced by a space, for example FTM_ACH becomes " ACH"; columns
                    // without a known prefix add nothing.
                    for (int j = 2; j <= (oDS.Tables[i].Columns.Count - 1); j++)
                    {
                        string name = oDS.Tables[i].Columns[j].ColumnName.ToString();
                        if (name.Contains("FTM_"))
                        {
                            name = name.Replace("FTM_", " ");
                            stbldr.Append("<td width ='30px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> " + name + " </td>");
                        }
                        else if (name.Contains("CUMM_"))
                        {
                            name = name.Replace("CUMM_", " ");
                            stbldr.Append("<td width ='30px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> " + name + " </td>");
                        }
                        else if (name.Contains("YTDPROJ_"))
                        {
                            name = name.Replace("YTDPROJ_", " ");
                            stbldr.Append("<td width ='30px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> " + name + " </td>");
                        }
                    }

                    stbldr.Append("</tr>");
                }
                #region Data Rows

                for (int j = 0; j <= (oDS.Tables[i].Rows.Count - 1); j++)
                {
                    // Once a cell equal to GRANDTOTAL or AVAILABILITY sets this flag, the rest of
                    // that row is skipped; only the isSrno-false or isColumnHeader-false branches
                    // set it.
                    bool dontDisplay = false;
                    stbldr.Append("<tr style=\"text-align:right;font-size:10px;font-family:Verdana, Arial, Helvetica, sans-serif;\">");

                    for (int k = 0; k <= (oDS.Tables[i].Columns.Count - 1); k++)
                    {
                        if (!dontDisplay)
                        {
                            bool isNumeric = IsNumeric(oDS.Tables[i].Rows[j][k].ToString());
                            // Column 1 is the row label; any label containing TOTAL, such as
                            // SUBTOTAL or GRANDTOTAL, switches the row to the total styles.
                            string sr = oDS.Tables[i].Rows[j][1].ToString();

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    if (sr == "SUBTOTAL" || sr == "GRANDTOTAL" || sr.Contains("TOTAL"))
                                    {
                                        if (isNumeric)
                                        {
                                            // Numbers containing a decimal point take the total
                                            // style, while whole numbers such as a serial number
                                            // are written left-aligned instead.
                                            if (oDS.Tables[i].Rows[j][k].ToString().Contains("."))
                                            {
                                                stbldr.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                stbldr.Append("<td style=\"text-align:left;font-size: 10px;\">" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            stbldr.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                        }

                                    }
                                    else
                                    {
                                        // Ordinary rows follow the same split: decimal numbers
                                        // take excelTD, integers are left-aligned and text falls
                                        // through to the colon and brace handling.
                                        if (isNumeric)
                                        {
                                            if (oDS.Tables[i].Rows[j][k].ToString().Contains("."))
                                            {
                                                stbldr.Append("<td style=" + excelTD.ToString() + ">" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                stbldr.Append("<td style=\"text-align:left;font-size: 10px;\">" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");

                                            }
                                        }
                                        else
                                        {
                                            if (oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") >= 0)
                                            {

                                                // For text with a colon, only the part after the
                                                // first colon is shown, so "A:North" shows "North";
                                                // when the colon sits at index 14 or 15 the text is
                                                // kept whole.
                                                if (oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") != 14 && oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") != 15)
                                                    stbldr.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString().Substring(oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") + 1) + "</td>");
                                                else
                                                    stbldr.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString().ToString() + "</td>");
                                            }
                                            else if (oDS.Tables[i].Rows[j][k].ToString().IndexOf("}") >= 0)
                                            {
                                                // Text containing a closing brace is cut the same
                                                // way, showing only what follows the first brace.
                                                stbldr.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString().Substring(oDS.Tables[i].Rows[j][k].ToString().IndexOf("}") + 1) + "</td>");
                                            }
                                            else
                                            {
                                                stbldr.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString().ToString() + "</td>");
                                            }


                                        }
                                    }
                                }
                            }
                            // This and the next two blocks handle other flag combinations; with
                            // the true, true arguments used in this file none of them runs.
                            if (isSrno && !isColumnHeader && oDS.Tables[i].Columns[k].ColumnName != "GRANDTOTAL")
                            {
                                string sr1 = oDS.Tables[i].Rows[j][k].ToString();
                                if (sr1 == "GRANDTOTAL" || sr1 == "AVAILABILITY")
                                {
                                    dontDisplay = true;
                                }
                                else
                                {
                                    stbldr.Append("<td align=right>" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                }
                            }
                            if (!isSrno)
                            {
                                if (isColumnHeader && oDS.Tables[i].Columns[k].ColumnName != "SL")
                                {
                                    stbldr.Append("<td align=right>" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                }
                            }
                            if (!isSrno && !isColumnHeader && oDS.Tables[i].Columns[k].ColumnName != "SL" && oDS.Tables[i].Columns[k].ColumnName != "GRANDTOTAL")
                            {
                                string sr1 = oDS.Tables[i].Rows[j][k].ToString();

                                if (sr1 == "GRANDTOTAL" || sr1 == "AVAILABILITY")
                                {
                                    dontDisplay = true;
                                }
                                else
                                {
                                    stbldr.Append("<td align=right>" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                }
                            }
                        }
                    }
                    stbldr.Append("</tr>");
                }


                #endregion


            }


            stbldr.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Export_Master_Excel Function", ex.ToString());
        }
        // Only OdbcException is caught, so other errors propagate to the caller; after a caught
        // ODBC error the partly built markup is still returned.
        return stbldr.ToString();
    }

    /// <summary>
    /// Reads the five style strings from Session and wraps each in double quotes so it can be
    /// placed directly after style=; a missing session value gives an empty quoted string, because
    /// concatenating null adds nothing.
    /// </summary>
    private void fetchExcelCss()
    {

        excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";

    }

    /// <summary>
    /// Doubles every single quote, so O'Brien becomes O''Brien inside a quoted SQL literal; null
    /// becomes an empty string so callers can concatenate without a check.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Tries an int first and then a double, both in the current culture, so "12" and "12.5" are
    /// numeric and "abc" or an empty string are not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool returnval;
        int num1;
        returnval = Int32.TryParse(NDays, out num1);
        if (returnval == false)
        {
            double num;
            returnval = Double.TryParse(NDays, out num);
        }
        return returnval;
    }


    /// <summary>
    /// Writes a script into the response that opens AddFavouriteReport.aspx in a 650 by 500 pop-up
    /// window, passing the fixed ControlId and empty title, selection, heading and id values.
    /// </summary>
    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {

        String ControlId = "522";
        String MenuSelect = "";

        String sPath = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + "" + "&selection=" + MenuSelect + "&ReportHead=" + "" + "&ID=" + "";
        String strLinkScript;
        {
            strLinkScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");mywin.location.href=\"" + sPath + "\";mywin.focus();</script>";
            Response.Write(strLinkScript);
        }

    }
    /// <summary>
    /// Rebuilds the four filter lists from data reachable by the chosen user, each headed by an
    /// "All" item whose value is an empty string, which the procedure receives as no filter.
    /// </summary>
    protected void cmbUser_SelectedIndexChanged(object sender, EventArgs e)
    {


        strBrand = cmGen.getLabelName("BRAND");
        strCustomerClass = cmGen.getLabelName("CUSTOMERCLASS");
        strOctriZone = cmGen.getLabelName("OCTROIZONE");
        strDivisionLable = cmGen.getLabelName("DIVISION");
        string userCode = EscapeSqlLiteral(cmbUser.SelectedValue.ToString());

        // Brands are limited to divisions that fnGetCustomersOfUser returns for the selected user
        // code.
        query = "select distinct brandid, brand from pitem inner join (select distinct divisionid as DivId from fnGetCustomersOfUser('" + userCode + "')) as Divisions on PItem.DIVISIONID = Divisions.DivId order by BRAND";
        cmbBrand.DataSource = genObj.SearchRecord(connectionString, query);
        cmbBrand.DataTextField = "brand";
        cmbBrand.DataValueField = "brandid";
        cmbBrand.DataBind();
        cmbBrand.Items.Insert(0, new ListItem("All " + strBrand.Substring(0, strBrand.Length - 2), ""));

        // Customer classes and, below, octroi zones come from the customers that
        // fnGetCustomersOnly returns for that user.
        query = "select distinct customerclassid, customerclass from pcustomer inner join (select distinct customerid as CustId from fnGetCustomersOnly('" + userCode + "')) as Customers on PCustomer.CustomerId = Customers.CustId order by customerclass";
        cmbCustomerClass.DataSource = genObj.SearchRecord(connectionString, query);
        cmbCustomerClass.DataTextField = "customerclass";
        cmbCustomerClass.DataValueField = "customerclassid";
        cmbCustomerClass.DataBind();
        cmbCustomerClass.Items.Insert(0, new ListItem("All " + strCustomerClass.Substring(0, strCustomerClass.Length - 2), ""));

        query = "select distinct OCTROIZONEID, OCTROIZONE from pcustomer inner join (select distinct customerid as CustId from fnGetCustomersOnly('" + userCode + "')) as Customers on PCustomer.CustomerId = Customers.CustId order by OCTROIZONE";
        cmbOctroiZone.DataSource = genObj.SearchRecord(connectionString, query);
        cmbOctroiZone.DataTextField = "OCTROIZONE";
        cmbOctroiZone.DataValueField = "OCTROIZONEID";
        cmbOctroiZone.DataBind();
        cmbOctroiZone.Items.Insert(0, new ListItem("All " + strOctriZone.Substring(0, strOctriZone.Length - 2), ""));


        Session["ErrorPosition"] = "Before Select Query for DIVISION ";
        // Session["ItemClassificationCriteria"] must be present, or ToString throws; a non-empty
        // value is appended as an extra AND condition, with its double quotes turned into single
        // quotes so it reads as SQL literals.
        if (Session["ItemClassificationCriteria"].ToString() != "")
        {
            strDivision = " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
        }

        // When the criteria are empty, strDivision stays null and concatenates as nothing, so the
        // division query is then limited only by the user's divisions.
        query = "select distinct divisionid, division from pitem inner join (select distinct divisionid as DivId from fnGetCustomersOfUser('" + userCode + "')) as Divisions on PItem.DIVISIONID = Divisions.DivId " + strDivision + " order by division";
        cmbDivision.DataSource = genObj.SearchRecord(connectionString, query);
        cmbDivision.DataTextField = "division";
        cmbDivision.DataValueField = "divisionid";
        cmbDivision.DataBind();
        cmbDivision.Items.Insert(0, new ListItem("All " + strDivisionLable.Substring(0, strDivisionLable.Length - 2), ""));
    }
    /// <summary>
    /// Assigned a new connection in every Page_Load from the same connection string as conn; in the
    /// code shown it is never opened.
    /// </summary>
    private OdbcConnection MyConnection;
}

/*
 * Builds a target-versus-achievement report for one salesman and month as an HTML table that is
 * shown on the page and can also be downloaded as an Excel-readable file. Page_Load fills the
 * salesman, year and month lists on first load. cmbUser_SelectedIndexChanged then narrows the
 * brand, customer class, octroi zone and division lists to the chosen user's customers.
 * btnGenerate_Click turns the selections into an EXEC of prTargetVsAchivementSalesmanWise, records
 * the call as a recent report, fills a DataSet, keeps it in Session["ds"] and renders it through
 * Export_TargetVsAchivementSalesmanWise. btnExportExcel_Click renders that stored DataSet again,
 * with titles, as an .xls attachment, so Generate must have run earlier in the same session.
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
using System.IO;
using System.Text;

public partial class TargetVsAchivementSalesmanWise : System.Web.UI.Page
{
    DataSet oDS = new DataSet();
    /// <summary>
    /// Receives the procedure result in btnGenerate_Click; that method then copies it into
    /// Session["ds"] so the export click can reuse it without running the query again.
    /// </summary>
    DataSet ds = new DataSet();
    string excelHtml = "";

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
    private string query = "";
    private string execStmt = "";
    private string execStmtCriteria = "";
    /// <summary>
    /// Opened in Page_Load and closed in the finally blocks of Page_Load and btnGenerate_Click.
    /// OdbcDataAdapter.Fill opens a closed connection itself and closes it again, so the adapter
    /// also works on a postback, where Page_Load has already closed it.
    /// </summary>
    private OdbcConnection conn;
    private OdbcConnection MyConnection;

    /// <summary>
    /// Set only in Page_Load when a recent report is replayed. The page object is created again for
    /// each request, so this is empty on every ordinary postback and btnGenerate_Click then builds
    /// its arguments from the controls.
    /// </summary>
    private string RecentReportParameter = "";

    private string connectionString;
    private string UserId;
    private string strSelDivision;
    DateTime t;
    private int FirstMonth;
    private string strDivision;
    private string strSalesman;
    private string strCustomerClass;
    private string strOctriZone;
    private string strDivisionLable;
    private string strBrand;
    /// <summary>
    /// These five hold quoted style strings that fetchExcelCss reads from Session. They must be
    /// filled before Export_TargetVsAchivementSalesmanWise writes any cell.
    /// </summary>
    private string excelHeader;
    private string excelTitle;
    private string excelTD;
    private string excelTotal;
    private string excelMainHeader;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Each button disables itself in the browser and then posts back through the generated
            // postback script. A disabled button does not submit on its own, and a second click
            // cannot fire while the first request is running.
            btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGenerate, "").ToString());
            btnExportExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportExcel, "").ToString());
            btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());

            // Sets the HTML readonly attribute rather than the TextBox.ReadOnly property. The
            // browser blocks typing, but ASP.NET still accepts the value posted for this box.
            txtAreaName.Attributes.Add("readonly", "readonly");
            t = DateTime.Today;
            strSelDivision = (string)Session["SelDevision"];
            MyConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            UserId = (string)Session["UserId"];
            // The connection stays open until the finally block below, so a DisplayRecent replay
            // that calls btnGenerate_Click inside this try block runs on an already open
            // connection.
            conn.Open();

            OdbcCommand cmd;
            cmd = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
            // This runs on every request. If the settings row is missing, ExecuteScalar returns
            // null and ToString throws a NullReferenceException, which the OdbcException handler
            // below does not catch.
            FirstMonth = int.Parse(cmd.ExecuteScalar().ToString());

            // The salesman label is needed on postbacks too, because btnGenerate_Click compares
            // the selected item against the placeholder text built from it.
            strSalesman = cmGen.getLabelName("SALESMAN");

            if (!Page.IsPostBack)
            {
                lblUser.Text = cmGen.getLabelName("SALESMAN");
                lblBrand.Text = cmGen.getLabelName("BRAND");
                lblCustClass.Text = cmGen.getLabelName("CUSTOMERCLASS");
                lblOctroiZone.Text = cmGen.getLabelName("OCTROIZONE");
                lblDivision.Text = cmGen.getLabelName("DIVISION");

                query = "SELECT upper(USERNAME) as USERNAME,USERCODE FROM fnGetUserChildren('" + EscapeSqlLiteral(UserId) + "') order by USERNAME";
                cmbUser.DataSource = genObj.SearchRecord(ConfigurationSettings.AppSettings["ConnectionString"], query);
                cmbUser.DataTextField = "USERNAME";
                cmbUser.DataValueField = "USERCODE";
                cmbUser.DataBind();
                // Adds a placeholder at index 0 whose text and value are both "SELECT " plus the
                // label minus its last two characters; a label of 10 characters keeps the first 8.
                // A label shorter than two characters makes Substring throw. btnGenerate_Click
                // rebuilds this string to detect that no salesman was chosen.
                cmbUser.Items.Insert(0, "SELECT " + strSalesman.Substring(0, strSalesman.Length - 2) + "");

                //Execute Query
                query = "select distinct [fyear] from pdate order by [fyear]";
                ddlYear.DataSource = genObj.SearchRecord(ConfigurationSettings.AppSettings["ConnectionString"], query);
                ddlYear.DataTextField = "fyear";
                ddlYear.DataValueField = "fyear";
                ddlYear.DataBind();

                //Set Selected Value of Top Years as Year of Current Date
                ddlYear.SelectedValue = (cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select fyear from pdate where date = '" + System.DateTime.Now.Date.ToString("yyyy-MM-dd") + "'"));


                //Execute Query
                query = "select distinct MONTH,MonthName,MonthNameOrder from PDate order by MonthNameOrder";
                ddlMonth.DataSource = genObj.SearchRecord(ConfigurationSettings.AppSettings["ConnectionString"], query);
                ddlMonth.DataTextField = "MonthName";
                ddlMonth.DataValueField = "MONTH";
                ddlMonth.DataBind();

                // Preselects the month value that pdate gives for today's date, in the same way as
                // the year above.
                ddlMonth.SelectedValue = (cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select month from pdate where date = '" + System.DateTime.Now.Date.ToString("yyyy-MM-dd") + "'"));


                if (Request.QueryString["DisplayRecent"] != null)
                {
                    if (Request.QueryString["DisplayRecent"].ToString() != "")
                    {
                        // Uses the text after the last underscore as the recent-report key;
                        // "prX_12" gives "12". A value with no underscore gives LastIndexOf -1, so
                        // Substring(0) passes the whole string.
                        OdbcDataReader oReader = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));

                        // If several rows come back, the last row's criteria and parameter win.
                        while (oReader.Read())
                        {
                            lblRecentCriteria.Text = oReader["criteria"].ToString();
                            RecentReportParameter = oReader["parameter"].ToString();
                        }
                        oReader.Close();
                        // Replays the stored report at once. RecentReportParameter is now
                        // non-empty, so the control selections are not read.
                        btnGenerate_Click(sender, e);
                    }
                }
            }
        }

        catch (OdbcException err)
        {
            exp.WriteToLog("TargetVsAchievementSalesmanwise.aspx.cs :Page_Load()", err.ToString());
        }

        finally
        {
            //Close the DB Connection
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal; "O'Neil" becomes
    /// "O''Neil". Null becomes an empty string, so the literal becomes ''.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// There are two ways to build the EXEC statement. A replay sends the stored parameter string
    /// as it is. Otherwise a salesman must be chosen, the selected fiscal year and month are turned
    /// into a date range, and the nine quoted arguments are assembled. Either way the result fills
    /// ds, is stored in Session, and is rendered into Label1.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        lblErrorMessage.Text = "";
        string strExecStmt = "";
        try
        {
            // Stored so the rendered report shows when it was generated;
            // Export_TargetVsAchivementSalesmanWise reads this value back.
            Session["GeneratedOnDateTime"] = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            OdbcDataAdapter da = new OdbcDataAdapter();
            if (RecentReportParameter != "")
            {
                // The stored parameter string is appended after the procedure name exactly as it
                // was saved, with no escaping here.
                strExecStmt = "EXEC prTargetVsAchivementSalesmanWise " + RecentReportParameter + "";
                da = new OdbcDataAdapter(strExecStmt, conn);
            }

            else
            {
                // Comparing the selected text with the rebuilt placeholder string tells whether
                // the user picked a real salesman; the placeholder leads to the error message
                // further down.
                if (cmbUser.SelectedItem.ToString() != "SELECT " + strSalesman.Substring(0, (strSalesman.Length) - 2) + "")
                {
                    string beginDateString, endDateString;
                    // The begin date is the earliest PDate row for the chosen fiscal year and
                    // month; the end date below is the latest, found by the same filter sorted
                    // descending. If no row matches, Convert.ToDateTime fails, and that exception
                    // is not an OdbcException, so the catch below does not handle it.
                    beginDateString = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select top 1 date from PDate where FYear ='" + EscapeSqlLiteral(ddlYear.SelectedValue) + "' and MONTH = '" + EscapeSqlLiteral(ddlMonth.SelectedValue) + "' order by Date");
                    DateTime beginDate = Convert.ToDateTime(beginDateString);
                    endDateString = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select top 1 date from PDate where FYear ='" + EscapeSqlLiteral(ddlYear.SelectedValue) + "' and MONTH = '" + EscapeSqlLiteral(ddlMonth.SelectedValue) + "' order by Date desc");
                    DateTime endDate = Convert.ToDateTime(endDateString);
                    ds = new DataSet();
                    lblRecentCriteria.Text = "";

                    if (cmbUser.SelectedItem.ToString() == "SELECT " + strSalesman.Substring(0, (strSalesman.Length) - 2) + "")
                    {
                        // execStmt holds just the argument list that follows the procedure name.
                        // This is the same form that the replay path appends after "EXEC
                        // prTargetVsAchivementSalesmanWise ". The argument order is: user, brand,
                        // area id, customer class, session division, division, octroi zone, begin
                        // date, end date.
                        execStmt = "'" + EscapeSqlLiteral(UserId) + "',"
                               + "'" + EscapeSqlLiteral(cmbBrand.SelectedValue.ToString()) + "',"
                               + "'" + EscapeSqlLiteral(txtAreaID.Text) + "',"
                               + "'" + EscapeSqlLiteral(cmbCustomerClass.SelectedValue.ToString()) + "',"
                               + "'" + EscapeSqlLiteral(strSelDivision) + "',"
                               + "'" + EscapeSqlLiteral(cmbDivision.SelectedValue.ToString()) + "',"
                               + "'" + EscapeSqlLiteral(cmbOctroiZone.SelectedValue.ToString()) + "',"
                               + "'" + beginDate.ToString("dd-MMM-yyyy") + "',"
                               + "'" + endDate.ToString("dd-MMM-yyyy") + "'";
                        execStmtCriteria = "USER:" + (string)Session["LoginName"] + "";
                    }
                    else
                    {
                        execStmt = "'" + EscapeSqlLiteral(cmbUser.SelectedValue.ToString()) + "',"
                               + "'" + EscapeSqlLiteral(cmbBrand.SelectedValue.ToString()) + "',"
                               + "'" + EscapeSqlLiteral(txtAreaID.Text) + "',"
                               + "'" + EscapeSqlLiteral(cmbCustomerClass.SelectedValue.ToString()) + "',"
                               + "'" + EscapeSqlLiteral(strSelDivision) + "',"
                               + "'" + EscapeSqlLiteral(cmbDivision.SelectedValue.ToString()) + "',"
                               + "'" + EscapeSqlLiteral(cmbOctroiZone.SelectedValue.ToString()) + "',"
                               + "'" + beginDate.ToString("dd-MMM-yyyy") + "',"
                               + "'" + endDate.ToString("dd-MMM-yyyy") + "'";
                        execStmtCriteria = "USER:" + cmbUser.SelectedItem.ToString() + "";
                    }

                    // This is a readable summary of the selections, kept with the recent-report
                    // record next to the raw argument list.
                    execStmtCriteria += ", BRAND:" + cmbBrand.SelectedItem.ToString() + ""
                                     + ", AREA:" + txtAreaName.Text + ""
                                     + ", CUSTOMERCLASS:" + cmbCustomerClass.SelectedItem.ToString() + ""
                                     + ", DIVISION:" + cmbDivision.SelectedItem.ToString() + ""
                                     + ", OCTROIZONE:" + cmbOctroiZone.SelectedValue.ToString() + ""
                                     + ", MONTH" + ddlMonth.SelectedItem + ""
                                     + ", YEAR:" + ddlYear.SelectedItem + "";

                    Session["ProcedureName"] = "prTargetVsAchivementSalesmanWise";
                    // The recent-report entry is recorded before the procedure runs, so it exists
                    // even if the fill fails. Session["SubMenu"] must be set, or ToString throws.
                    cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"],
                                          (string)Session["UserId"],
                                          System.DateTime.Now.ToString(),
                                          cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0),
                                          "0",
                                          (String)Session["ProcedureName"] + "_" + Session["SubMenu"].ToString(),
                                          execStmt,
                                          execStmtCriteria,
                                          "");

                    if (cmbUser.SelectedItem.ToString() == "SELECT " + strSalesman.Substring(0, (strSalesman.Length) - 2) + "")
                    {
                        strExecStmt = "EXEC prTargetVsAchivementSalesmanWise '" + EscapeSqlLiteral(UserId) + "',"
                                    + "'" + EscapeSqlLiteral(cmbBrand.SelectedValue.ToString()) + "',"
                                    + "'" + EscapeSqlLiteral(txtAreaID.Text) + "',"
                                    + "'" + EscapeSqlLiteral(cmbCustomerClass.SelectedValue.ToString()) + "',"
                                    + "'" + EscapeSqlLiteral(strSelDivision) + "',"
                                    + "'" + EscapeSqlLiteral(cmbDivision.SelectedValue.ToString()) + "',"
                                    + "'" + EscapeSqlLiteral(cmbOctroiZone.SelectedValue.ToString()) + "',"
                                    + "'" + beginDate.ToString("dd-MMM-yyyy") + "',"
                                    + "'" + endDate.ToString("dd-MMM-yyyy") + "'";
                        da = new OdbcDataAdapter(strExecStmt, conn);
                    }

                    else
                    {
                        // This is the statement that actually runs, with the same nine arguments
                        // in the same order as execStmt.
                        strExecStmt = "EXEC prTargetVsAchivementSalesmanWise '" + EscapeSqlLiteral(cmbUser.SelectedValue.ToString()) + "',"
                                + "'" + EscapeSqlLiteral(cmbBrand.SelectedValue.ToString()) + "',"
                                + "'" + EscapeSqlLiteral(txtAreaID.Text) + "',"
                                + "'" + EscapeSqlLiteral(cmbCustomerClass.SelectedValue.ToString()) + "',"
                                + "'" + EscapeSqlLiteral(strSelDivision) + "',"
                                + "'" + EscapeSqlLiteral(cmbDivision.SelectedValue.ToString()) + "',"
                                + "'" + EscapeSqlLiteral(cmbOctroiZone.SelectedValue.ToString()) + "',"
                                + "'" + beginDate.ToString("dd-MMM-yyyy") + "',"
                                + "'" + endDate.ToString("dd-MMM-yyyy") + "'";
                        da = new OdbcDataAdapter(strExecStmt, conn);
                    }
                }
                else
                {
                    // The placeholder is still selected, so the method shows an error and returns
                    // before any query runs.
                    lblErrorMessage.Text = "Please select valid " + strSalesman.Substring(0, (strSalesman.Length) - 2) + ".";
                    return;
                }
            }

            // In ADO.NET a timeout of 0 means the command waits with no limit.
            da.SelectCommand.CommandTimeout = 0;

            // Records the step reached, so a later failure can be traced to the procedure call.
            Session["ErrorPosition"] = "After EXEC prTargetVsAchivementSalesmanWise";
            da.Fill(ds);
            // Export reads this DataSet back, so exporting needs an earlier successful Generate in
            // the same session.
            Session["ds"] = ds;
            // The on-page render passes empty title, control, filter and criteria texts. The Excel
            // export passes real titles.
            excelHtml = Export_TargetVsAchivementSalesmanWise((string)Session["CompName"], "", "", "", "", ds, true, true);
            Label1.Text = excelHtml;
            // Export is enabled only after a DataSet has been stored for it.
            btnExportExcel.Enabled = true;
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("TargetVsAchivementSalesmanWise.aspx.cs :btnDisplay_Click()", err.ToString());
        }

        finally
        {
            //Close the DB Connection
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        // The file name is the login id, the report tag and a yyyyMMMddhhmmss stamp with a 12-hour
        // hour field, ending in .xls.
        string yourFileName = (string)Session["LoginId"];
        string Report = "_TargetVsAchivementSalesmanWise_";
        string FileLocation = yourFileName + Report + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        Response.Clear();
        // The attachment header together with the Excel content type makes the browser offer the
        // HTML table as a download that Excel opens.
        Response.AddHeader("content-disposition", "attachment;filename=" + FileLocation );
        Response.Charset = "";
        Response.ContentType = "application/ms-excel";

        // Renders Session["ds"] again with a title and a line naming the salesman, month and year.
        // If Generate has not run in this session, the DataSet is null and rendering fails.
        excelHtml = Export_TargetVsAchivementSalesmanWise((string)Session["CompName"], "TargetVsAchivement SalesmanWise for ", "For " + cmbUser.SelectedItem.ToString() + " for period " + ddlMonth.SelectedItem + "-" + ddlYear.SelectedValue.ToString() + "", "", "", (DataSet)Session["ds"], true, true);

        Response.Write(excelHtml);
        // Ends the response so no page markup follows the table in the downloaded file.
        Response.End();
    }

    /// <summary>
    /// Clears only the customer class, area, month, year and rendered output. The salesman, brand,
    /// octroi zone and division selections stay as they are.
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
    /// Writes every table in oDS, last to first, as HTML rows Excel can open. With isColumnHeader
    /// set, each table gets title rows and a two-row grouped header. Body cells are styled by the
    /// value in column 1 (TOTAL rows) and by whether a value is numeric and contains a decimal
    /// point. CName is cleared and not used further.
    /// </summary>
    public string Export_TargetVsAchivementSalesmanWise(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, Boolean isColumnHeader, Boolean isSrno)
    {
        // Style fields must be loaded before any cell is written, because each style string is
        // placed directly into a style attribute.
        fetchExcelCss();

        string GeneratedOnDateTime = "";
        StringBuilder sb = null;
        CName = "";

        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";

        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            if (HttpContext.Current.Session["GeneratedOnDateTime"] != null)
            {
                GeneratedOnDateTime = (string)HttpContext.Current.Session["GeneratedOnDateTime"];
            }
            else
            {
                GeneratedOnDateTime = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            }

            StringWriter sw = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw);
            sb = new StringBuilder();

            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            sb.Append("<table>");
            // The first cell is left open on purpose. The first "</TD></tr>" written inside the
            // loop closes it.
            sb.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + "  style=" + excelMainHeader.ToString() + ">" + ReportTitle + "");

            // Tables are written from the last one to the first. The TARGET VS ACHIEVEMENT banner
            // is added only when k reaches table 0.
            for (int k = oDS.Tables.Count - 1; k > -1; k--)
            {
                int TotalColumns = oDS.Tables[k].Columns.Count;
                if (isColumnHeader == true)
                {

                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + TotalColumns + " style=" + excelTitle.ToString() + "> Generated On " + GeneratedOnDateTime + "");
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + TotalColumns + ">" + Control + "");
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + TotalColumns + ">" + WC + "");
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + TotalColumns + ">" + Criteria + "");
                    sb.Append("</TD></tr></table>");

                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-family: Verdana, Arial, Helvetica, sans-serif;\" >");
                    if (k == 0)
                    {
                        sb.Append("<tr><td height=\"10px\" colspan=" + oDS.Tables[0].Columns.Count + "></td></tr>");

                        sb.Append("<tr align=center><TD align=center colspan=" + oDS.Tables[0].Columns.Count + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" color=\"Navy\" size=\"2\">TARGET VS ACHIEVEMENT</FONT></tr>");
                    }

                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    for (int j = 0; j <= oDS.Tables[k].Columns.Count - 1; j++)
                    {
                        string headerString = oDS.Tables[k].Columns[j].ColumnName.ToString().Trim();
                        
                        // SRNO and BRAND span both header rows. The first column of each group
                        // opens a cell spanning the whole group: FTM_TGT spans 5 columns, CUMM_TGT
                        // 5 and YTDPROJ_TGT 6. Later columns with the same prefix write nothing,
                        // so the spans only line up if the procedure returns exactly that many
                        // columns per prefix. Each exact name is tested before its prefix match.
                        if (headerString == "SRNO" || headerString == "BRAND")
                        {
                            sb.Append("<td width ='30px' rowspan = \"2\" style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> " + headerString + "</td>  ");
                        }
                        else if (headerString == "FTM_TGT")
                        {
                            sb.Append("<td  colspan = \"5\" style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> FOR THE MONTH </td>  ");
                        }
                        else if (headerString.Contains("FTM_"))
                        {
                            
                        }
                        else if (headerString == "CUMM_TGT")
                        {
                            sb.Append("<td  colspan = \"5\" style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> CUMMULATIVE </td>  ");
                        }
                        else if (headerString.Contains("CUMM_"))
                        {                            }
                        else if (headerString == "YTDPROJ_TGT")
                        {
                            sb.Append("<td  colspan = \"6\" style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> YTD PROJECTION </td>  ");
                        }
                        else if (headerString.Contains("YTDPROJ_"))
                        {                            }

                    }
                    sb.Append("</tr>");

                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    // The second header row starts at column 2 because the first two columns are
                    // already covered by the rowspan cells. Each prefix is replaced by a space, so
                    // FTM_TGT becomes " TGT". Columns without a known prefix get no sub-header.
                    for (int j = 2; j <= oDS.Tables[k].Columns.Count - 1; j++)
                    {
                        string headerString = oDS.Tables[k].Columns[j].ColumnName.ToString();
                        if (headerString.Contains("FTM_"))
                        {
                            headerString = headerString.Replace("FTM_", " ");
                            sb.Append("<td width ='30px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> " + headerString + " </td>");
                        }
                        else if(headerString.Contains("CUMM_"))
                        {
                            headerString = headerString.Replace("CUMM_", " ");
                            sb.Append("<td width ='30px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> " + headerString + " </td>");
                        }
                        else if (headerString.Contains("YTDPROJ_"))
                        {
                            headerString = headerString.Replace("YTDPROJ_", " ");
                            sb.Append("<td width ='30px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> " + headerString + " </td>");
                        }
                    }
                    sb.Append("</tr>");
                }

                for (int i = 0; i <= oDS.Tables[k].Rows.Count - 1; i++)
                {
                    // Once set, this skips every remaining cell in the row. Only the flag
                    // combinations below that check GRANDTOTAL or AVAILABILITY values ever set it.
                    Boolean total = false;
                    sb.Append("<tr style=\"text-align:right;font-size:10px;font-family:Verdana, Arial, Helvetica, sans-serif;\">");
                    for (int j = 0; j <= oDS.Tables[k].Columns.Count - 1; j++)
                    {
                        if (total != true)
                        {
                            Boolean strValue = IsNumeric(oDS.Tables[k].Rows[i][j].ToString());
                            // Column 1 of the row decides total styling; any value containing
                            // "TOTAL", such as SUBTOTAL or GRANDTOTAL, counts as a total row.
                            string srno = oDS.Tables[k].Rows[i][1].ToString();
                            // Both callers in this file pass true for isSrno and isColumnHeader,
                            // so this block writes their cells. The blocks further down handle the
                            // other flag combinations.
                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {
                                    if (srno == "SUBTOTAL" || srno == "GRANDTOTAL" || srno.Contains("TOTAL"))
                                    {
                                        // In a total row, numbers containing a decimal point and
                                        // non-numeric text use the total style. Whole numbers get
                                        // a plain left-aligned cell.
                                        if (strValue == true)
                                        {
                                            if (oDS.Tables[k].Rows[i][j].ToString().Contains("."))
                                            {
                                                sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td style=\"text-align:left;font-size: 10px;\">" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                        }
                                    }
                                    else if (strValue == true)
                                    {
                                        // In an ordinary row, decimal numbers use the cell style
                                        // and whole numbers are left-aligned. "12.5" takes the
                                        // first branch and "12" the second.
                                        if (oDS.Tables[k].Rows[i][j].ToString().Contains("."))
                                        {
                                            sb.Append("<td style=" + excelTD.ToString() + ">" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td style=\"text-align:left;font-size: 10px;\">" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                        }
                                    }
                                    else if (oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") >= 0)
                                    {
                                        // For text containing a colon, everything up to and
                                        // including the first colon is dropped, so "A:B" shows
                                        // "B". A value whose first colon is at index 14 or 15 is
                                        // shown unchanged.
                                        if (oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") != 14 && oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") != 15)
                                        {
                                            sb.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString().Substring(oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") + 1) + "</td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                        }
                                    }
                                    else if (oDS.Tables[k].Rows[i][j].ToString().IndexOf("}") >= 0)
                                    {
                                        // For text containing "}", everything up to and including
                                        // the first "}" is dropped.
                                        sb.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString().Substring(oDS.Tables[k].Rows[i][j].ToString().IndexOf("}") + 1) + "</td>");
                                    }
                                    else
                                    {
                                        sb.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                    }
                                }
                            }
                            // With serial numbers but no column headers, GRANDTOTAL columns are
                            // skipped. A cell whose value is GRANDTOTAL or AVAILABILITY ends the
                            // row there.
                            if (isSrno == true && isColumnHeader == false && oDS.Tables[k].Columns[j].ColumnName != "GRANDTOTAL")
                            {
                                string chk = oDS.Tables[k].Rows[i][j].ToString();
                                if (chk == "GRANDTOTAL" || chk == "AVAILABILITY")
                                {
                                    total = true;
                                }
                                else
                                {
                                    sb.Append("<td align=right>" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                }
                            }
                            if (isSrno == false)
                            {
                                // Without serial numbers, every column except SL is written
                                // right-aligned.
                                if ((isColumnHeader == true) && oDS.Tables[k].Columns[j].ColumnName != "SL")
                                {
                                    sb.Append("<td align=right>" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                }
                            }
                            // With neither flag, SL and GRANDTOTAL columns are skipped. A
                            // GRANDTOTAL or AVAILABILITY value ends the row.
                            if (isSrno == false && isColumnHeader == false && oDS.Tables[k].Columns[j].ColumnName != "SL" && oDS.Tables[k].Columns[j].ColumnName != "GRANDTOTAL")
                            {
                                string chk = oDS.Tables[k].Rows[i][j].ToString();
                                if (chk == "GRANDTOTAL" || chk == "AVAILABILITY")
                                {
                                    total = true;
                                }
                                else
                                {
                                    sb.Append("<td align=right>" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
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
        catch (OdbcException err)
        {
            exp.WriteToLog("Export_Master_Excel Function", err.ToString());
        }
        // Only ODBC errors are caught here. Any other exception goes to the caller.
        return sb.ToString();
    }

    /// <summary>
    /// Wraps each style taken from Session in double quotes so it can follow "style=" directly. A
    /// missing Session entry concatenates as empty and gives an empty style.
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
    /// Tries Int32 first and then Double, using the current culture. "12" and "12.5" both return
    /// true, while an empty string or plain text returns false. The caller then tells decimals
    /// apart by looking for a decimal point.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        int testInt = 0;
        bool result = Int32.TryParse(NDays, out testInt);
        if (!result)
        {
            double testDbl = 0;
            result = Double.TryParse(NDays, out testDbl);
        }
        return result;
    }

    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        string strControlID = "522";
        string strPageHeading = "";
        // The page heading is empty, so the selection parameter is sent blank.
        string strUrl = "AddFavouriteReport.aspx?ControlId=" + strControlID + "&RptTitle=&selection=" + strPageHeading + "&ReportHead=&ID=";
        // The script is written straight into the response and opens AddFavouriteReport.aspx in a
        // new 650 by 500 window.
        string s = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");mywin.location.href=\"" + strUrl + "\";mywin.focus();</script>";
        Response.Write(s);
    }

    /// <summary>
    /// Reloads the brand, customer class, octroi zone and division lists for the chosen user.
    /// Brands and divisions come through fnGetCustomersOfUser, and customer classes and octroi
    /// zones through fnGetCustomersOnly. Each list gets an "All ..." item at index 0 with an empty
    /// value. btnGenerate_Click sends that empty value to the procedure as ''.
    /// </summary>
    protected void cmbUser_SelectedIndexChanged(object sender, EventArgs e)
    {
        strBrand = cmGen.getLabelName("BRAND");
        strCustomerClass = cmGen.getLabelName("CUSTOMERCLASS");
        strOctriZone = cmGen.getLabelName("OCTROIZONE");
        strDivisionLable = cmGen.getLabelName("DIVISION");

        query = "select distinct brandid, brand from pitem inner join (select distinct divisionid as DivId from fnGetCustomersOfUser('" + EscapeSqlLiteral(cmbUser.SelectedValue.ToString()) + "')) as Divisions on PItem.DIVISIONID = Divisions.DivId order by BRAND";
        cmbBrand.DataSource = genObj.SearchRecord(ConfigurationSettings.AppSettings["ConnectionString"], query);
        cmbBrand.DataTextField = "brand";
        cmbBrand.DataValueField = "brandid";
        cmbBrand.DataBind();
        cmbBrand.Items.Insert(0, new ListItem("All " + strBrand.Substring(0, (strBrand.Length) - 2) + "", ""));

        query = "select distinct customerclassid, customerclass from pcustomer inner join (select distinct customerid as CustId from fnGetCustomersOnly('" + EscapeSqlLiteral(cmbUser.SelectedValue.ToString()) + "')) as Customers on PCustomer.CustomerId = Customers.CustId order by customerclass";
        cmbCustomerClass.DataSource = genObj.SearchRecord(ConfigurationSettings.AppSettings["ConnectionString"], query);
        cmbCustomerClass.DataTextField = "customerclass";
        cmbCustomerClass.DataValueField = "customerclassid";
        cmbCustomerClass.DataBind();
        cmbCustomerClass.Items.Insert(0, new ListItem("All " + strCustomerClass.Substring(0, (strCustomerClass.Length) - 2) + "", ""));

        query = "select distinct OCTROIZONEID, OCTROIZONE from pcustomer inner join (select distinct customerid as CustId from fnGetCustomersOnly('" + EscapeSqlLiteral(cmbUser.SelectedValue.ToString()) + "')) as Customers on PCustomer.CustomerId = Customers.CustId order by OCTROIZONE";
        cmbOctroiZone.DataSource = genObj.SearchRecord(ConfigurationSettings.AppSettings["ConnectionString"], query);
        cmbOctroiZone.DataTextField = "OCTROIZONE";
        cmbOctroiZone.DataValueField = "OCTROIZONEID";
        cmbOctroiZone.DataBind();
        cmbOctroiZone.Items.Insert(0, new ListItem("All " + strOctriZone.Substring(0, (strOctriZone.Length) - 2) + "", ""));

        Session["ErrorPosition"] = "Before Select Query for DIVISION ";
        // Session["ItemClassificationCriteria"] must exist, or ToString throws. When it is
        // non-empty it is added to the division query after " and ", with double quotes turned
        // into single quotes. When it is empty, strDivision stays null and adds nothing to the
        // query.
        if (Session["ItemClassificationCriteria"].ToString() != "")
        {
            strDivision = " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");

        }

        query = "select distinct divisionid, division from pitem inner join (select distinct divisionid as DivId from fnGetCustomersOfUser('" + EscapeSqlLiteral(cmbUser.SelectedValue.ToString()) + "')) as Divisions on PItem.DIVISIONID = Divisions.DivId " + strDivision + " order by division";
        cmbDivision.DataSource = genObj.SearchRecord(ConfigurationSettings.AppSettings["ConnectionString"], query);
        cmbDivision.DataTextField = "division";
        cmbDivision.DataValueField = "divisionid";
        cmbDivision.DataBind();
        cmbDivision.Items.Insert(0, new ListItem("All " + strDivisionLable.Substring(0, (strDivisionLable.Length) - 2) + "", ""));
    }
}

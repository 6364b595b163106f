/*
 * Shows a live sales report for a date range by running the prLiveSalesReport procedure, and
 * offers it for export. On first load the date boxes default to the current month. If a
 * DisplayRecent key is given, the saved parameters of a recent report for the user's area are
 * loaded and the report is run at once. Each generated result is cached in Session["Sales"], which
 * the paging handlers and Export_Click read.
 */
using System.Web.UI;
using System.Web.SessionState;
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Text.RegularExpressions;

public partial class LiveSalesReport : System.Web.UI.Page
{
    /// <summary>
    /// Page fields are rebuilt on each request, so RecentReportParameter keeps a value only for the
    /// first-load request that sets it and calls btnGenrate_Click.
    /// </summary>
    string strQuery = "";
    GenClass objGen = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    DataSet dsSales = new DataSet();
    string execStmt = "";
    string execStmtCriteria = "";
    string RecentReportParameter = "";
    int Colno;
    protected void Page_Load(object sender, EventArgs e)
    {

        System.DateTime FDate = System.DateTime.Today;

        if (!Page.IsPostBack)
        {
            System.DateTime StartDate = new System.DateTime(FDate.Year, FDate.Month, 1);
            // The first day of the month is shown as day-abbreviated month-year, with no leading
            // zero on the day.
            txtFromDate.Text = StartDate.Day + "-" + StartDate.ToString("MMM") + "-" + StartDate.Year;
            // Moving forward one month and back one day lands on the month's last day. DaysInMonth
            // then gives that same day number for the to-date text.
            StartDate = StartDate.AddMonths(1);
            StartDate = StartDate.AddDays(-1);

            txtToDate.Text = System.DateTime.DaysInMonth(StartDate.Year, StartDate.Month) + "-" + StartDate.ToString("MMM") + "-" + StartDate.Year.ToString();

            navigatorSetting(false);


            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                OdbcDataReader dr;

                // The lookup key is the text after the last underscore of the DisplayRecent value.
                // Without an underscore, LastIndexOf gives -1 and the whole value is used.
                dr = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                // When several rows match the area, the last one read wins.
                while (dr.Read())
                {
                    // Only reports stored for the current user's area are reused.
                    if (dr["parameter"].ToString().StartsWith("'" + (string)Session["UserAreaID"] + "',"))
                    {
                        lblRecentCriteria.Text = dr["criteria"].ToString();
                        RecentReportParameter = dr["parameter"].ToString();
                    }

                }
                dr.Close();
                btnGenrate_Click(sender, e);
            }
        }

    }

    protected void btnGenrate_Click(object sender, EventArgs e)
    {
        // The saved parameter list is reused only if it is made up entirely of quoted literals;
        // otherwise the report is built from the date boxes.
        if (RecentReportParameter != "" && IsQuotedLiteralList(RecentReportParameter))
        {
            strQuery = "exec prLiveSalesReport " + RecentReportParameter;
        }
        else
        {
            lblRecentCriteria.Text = "";
            // Single quotes are doubled so that each date text stays inside its SQL string
            // literal.
            string fromDate = txtFromDate.Text.Replace("'", "''");
            string toDate = txtToDate.Text.Replace("'", "''");
            // This saved parameter list starts with the quoted area id, the form that Page_Load
            // checks for when it reuses a recent report.
            execStmt = "'" + (string)Session["UserAreaID"] + "','" + fromDate + "','" + toDate + "'";
            execStmtCriteria = "FROMDATE:" + txtFromDate.Text + ", TODATE:" + txtToDate.Text;

            Session["ProcedureName"] = "prLiveSalesReport";
            string SubModule = Session["SubMenu"].ToString();
            objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + SubModule, execStmt, execStmtCriteria, "");
            strQuery = "exec prLiveSalesReport '" + (string)Session["UserAreaID"] + "','" + fromDate + "','" + toDate + "'";
        }

        dsSales = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        grdSales.DataSource = dsSales;
        grdSales.DataBind();
        // Items counts the rows on the grid's current page, so the navigators are hidden when the
        // result is empty.
        if (grdSales.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        // Cached for paging and export, which rebind from this set instead of running the
        // procedure again.
        Session["Sales"] = dsSales;

        if (dsSales != null)
        {
            // Export is enabled whenever a data set came back, even one with no rows.
            Export.Enabled = true;
        }
        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Viewed Live Sales Report report with Fromdate = " + txtFromDate.Text + " and Todate = " + txtToDate.Text, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
    }

    protected void Export_Click(object sender, EventArgs e)
    {
        string strFilter = "From " + txtFromDate.Text + " to " + txtToDate.Text;

        DataSet dsExp = new DataSet();
        dsExp = (DataSet)Session["Sales"];

        // The file name combines the user name, the report name and a yyyyMMMddhhmmss stamp, where
        // hh is the 12-hour clock.
        string path = (string)Session["UserName"] + "_LiveSalesReport_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));

        string filepath = string.Empty;
        string strFile = path + ".xls";
        filepath = Server.MapPath(strFile);

        // File.AppendText below would add to an existing file, so any file with the same name is
        // removed first.
        if (File.Exists(filepath))
        {
            File.Delete(filepath);
        }


        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        string strData1 = string.Empty;
        string CompName = ConfigurationSettings.AppSettings["CompName"];
        string header2 = "Live Sales Report";
        string header3 = "For " + (string)Session["UserName"];
        string header5 = "";
        strData1 = exp.Export_Master_Excel(CompName, header2, header3, strFilter, header5, dsExp, true, true);

        StreamWriter sw = File.AppendText(filepath);
        sw.WriteLine(strData1);
        sw.Close();


        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Generated Excel of Live Sales Report report with Fromdate = " + txtFromDate.Text + " and Todate = " + txtToDate.Text, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

        // The session value must be text that Convert.ToBoolean can parse, or the export throws
        // here.
        bool IsExcel = System.Convert.ToBoolean(Session["IsExcel"].ToString());
        if (IsExcel)
        {
            objGen.SaveAsExcel(filepath);
        }

            // Opens the written file, by its relative path, in a pop-up window. The script is
            // registered only once per request.
            string strOpen = "<script language=JavaScript>window.open('" + strFile + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strOpen);
    }


    // Stored report parameters are a comma separated list of quoted string literals
    private static bool IsQuotedLiteralList(string parameter)
    {
        // Each item is single-quoted, with an embedded quote written as two quotes, and items are
        // separated by commas with optional spaces. For example, 'A1','x''y' matches, but 'A1',3
        // does not.
        return Regex.IsMatch(parameter, @"^\s*'(?:[^']|'')*'\s*(?:,\s*'(?:[^']|'')*'\s*)*$");
    }

    // Mehtod are  used to set the navgaton value
    private void navigatorSetting(bool bVal)
    {
        // All three navigators are always shown or hidden together.
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    // Below methods are used to change the page based on the selenction
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        // The command argument is the page to show. The grid is rebound from the cached set, so
        // paging only works after a report has been generated in the same session.
        grdSales.CurrentPageIndex = (int)e.CommandArgument;
        dsSales = (DataSet)Session["Sales"];
        Colno = dsSales.Tables[0].Columns.Count;
        // The column count of the cached result is stored in the session.
        Session["ColNo"] = Colno;
        grdSales.DataSource = dsSales;
        grdSales.DataBind();
    }

    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        grdSales.CurrentPageIndex = (int)e.CommandArgument;
        dsSales = (DataSet)Session["Sales"];
        Colno = dsSales.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        grdSales.DataSource = dsSales;
        grdSales.DataBind();

    }
    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        grdSales.CurrentPageIndex = (int)e.CommandArgument;
        dsSales = (DataSet)Session["Sales"];
        Colno = dsSales.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        grdSales.DataSource = dsSales;
        grdSales.DataBind();

    }
}

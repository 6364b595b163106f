/*
 * Shows a live sales report for the user's own area between two dates in a paged DataGrid, writes
 * views and exports to an audit log, and exports the data to an .xls file. Page_Load sets the
 * current month as the default range and can replay a saved run from DisplayRecent. It accepts the
 * saved run only when its parameter string starts with the user's quoted area id. btnGenrate_Click
 * runs prLiveSalesReport and keeps the result in Session["Sales"], which the three pager handlers
 * and Export_Click reuse without querying again.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net.Mail;
using System.Net.Security;
using System.IO;
using System.Data.SqlClient;
using Excel = Microsoft.Office.Interop.Excel; 

public partial class LiveSalesReport : System.Web.UI.Page
{

    string strQuery = "";
    GenClass objGen = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    DataSet dsSales = new DataSet();
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Non-empty only during a first-load replay; when set, btnGenrate_Click uses it instead of the
    /// date boxes.
    /// </summary>
    string RecentReportParameter = "";


    protected void Page_Load(object sender, EventArgs e)
    {
        DateTime today = DateTime.Today;
        if (!this.Page.IsPostBack)
        {
            DateTime Dt = new DateTime(today.Year, today.Month, 1);
            // The day is not zero-padded, so the first of the month shows as "1-Mar-" followed by
            // the year.
            txtFromDate.Text = Dt.Day + "-" + Dt.ToString("MMM") + "-" + Dt.Year;
            Dt = Dt.AddMonths(1);
            Dt = Dt.AddDays(-1);
            // Dt is now the month's last day, so DaysInMonth equals Dt.Day, for example 30 for
            // April.
            txtToDate.Text = DateTime.DaysInMonth(Dt.Year, Dt.Month) + "-" + Dt.ToString("MMM") + "-" + Dt.Year;
            // The pager links stay hidden until a report returns rows.
            navigatorSetting(false);
            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                OdbcDataReader dr;
                dr = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));

                while (dr.Read())
                {
                    string parameter = dr["parameter"].ToString();
                    // For area 7 the value must start with "'7',"; the trailing comma stops "'7'"
                    // from matching a parameter for "'70'".
                    if (parameter.StartsWith("'" + SqlText(Session["UserAreaID"]) + "',", StringComparison.Ordinal))
                    {
                        lblRecentCriteria.Text = dr["criteria"].ToString();
                        RecentReportParameter = parameter;
                    }
                }
                dr.Close();
                // Runs the report straight away; if no row passed the check, it uses the default
                // dates.
                btnGenrate_Click(sender, e);
            }
        }
    }

    private static string SqlText(object value)
    {
        return value == null ? "" : value.ToString().Replace("'", "''");
    }

    protected void btnGenrate_Click(object sender, EventArgs e)
    {

        if (RecentReportParameter != "")
        {
            strQuery = "exec prLiveSalesReport " + RecentReportParameter;
        }
        else
        {
            lblRecentCriteria.Text = "";

            // Three quoted arguments are used: area id, from date, to date.
            execStmt = "'" + SqlText(Session["UserAreaID"]) + "'," +
                "'" + SqlText(txtFromDate.Text) + "'," +
                "'" + SqlText(txtToDate.Text) + "'";

            execStmtCriteria = "FROMDATE:" + txtFromDate.Text +
                ", TODATE:" + txtToDate.Text;

            Session["ProcedureName"] = "prLiveSalesReport";
            string subMenu = Session["SubMenu"].ToString();

            objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"],
                ((string)Session["UserId"]),
                DateTime.Now.ToString(),
                objGen.getPageHeading(Path.GetFileName(Request.Path), 0),
                "0",
                (string)Session["ProcedureName"] + "_" + subMenu,
                execStmt,
                execStmtCriteria,
                "");

            strQuery = "exec prLiveSalesReport '" + SqlText(Session["UserAreaID"]) + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "'";
        }
        // FillCombo runs strQuery and returns its result as a DataSet.
        dsSales = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        grdSales.DataSource = dsSales;
        grdSales.DataBind();
        // Items.Count counts only rows on the current grid page, and it is zero when the procedure
        // returns no rows.
        if (grdSales.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        Session["Sales"] = dsSales;
        // Export is enabled whenever a DataSet came back, even an empty one.
        if (dsSales != null)
        {
            this.Export.Enabled = true;
        }
        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Viewed Live Sales Report report with Fromdate = " + txtFromDate.Text + " and Todate = " + txtToDate.Text, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

    }


    protected void Export_Click(Object sender, EventArgs e)
    {
        string appPath = "";
        string CriteriaString = "From " + txtFromDate.Text + " to " + txtToDate.Text;

        DataSet dsExport = new DataSet();
        dsExport = (DataSet)Session["Sales"];
        string FileNamepart = (string)Session["UserName"] + "_LiveSalesReport_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        string filePath = string.Empty;
        string tempFileName = FileNamepart + ".xls";
        filePath = Server.MapPath(tempFileName);
        if (System.IO.File.Exists(filePath))
        {
            System.IO.File.Delete(filePath);
        }

        System.IO.StringWriter sw = new System.IO.StringWriter();
        HtmlTextWriter htw = new HtmlTextWriter(sw);
        appPath = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], "Live Sales Report", "For " + (string)Session["UserName"], CriteriaString, "", dsExport, true, true);

        StreamWriter Sw = System.IO.File.AppendText(filePath);
        Sw.WriteLine(appPath);
        Sw.Close();
        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Generated Excel of Live Sales Report report with Fromdate = " + txtFromDate.Text + " and Todate = " + txtToDate.Text, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
        // Session["IsExcel"] must hold "true" or "false"; otherwise Convert.ToBoolean throws.
        bool isexcel = Convert.ToBoolean(Session["IsExcel"].ToString());

        if (isexcel)
        {
            // Runs only after the exported text has been written and closed at filePath.
            objGen.SaveAsExcel(filePath);
        }
        string strScript = "<script language=JavaScript>window.open('" + tempFileName + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(GetType(), "clientScript", strScript);
        }
    }

    /// <summary>
    /// Shows or hides all three pager links together.
    /// </summary>
    private void navigatorSetting(Boolean bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Recomputed from the session DataSet on each page change and copied into Session["ColNo"].
    /// </summary>
    private int Colno;
    /// <summary>
    /// CommandArgument carries the target page index; the grid is rebound from Session["Sales"]
    /// without running the procedure again.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        grdSales.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        dsSales = (DataSet)Session["Sales"];
        Colno = dsSales.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        grdSales.DataSource = dsSales;
        grdSales.DataBind();
    }

    /// <summary>
    /// Works the same way as dgLeftNav_Command.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        grdSales.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        dsSales = (DataSet)Session["Sales"];

        Colno = dsSales.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;

        grdSales.DataSource = dsSales;
        grdSales.DataBind();

    }

    /// <summary>
    /// Works the same way as dgLeftNav_Command.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        grdSales.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        dsSales = (DataSet)Session["Sales"];

        Colno = dsSales.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;

        grdSales.DataSource = dsSales;
        grdSales.DataBind();
    }
}

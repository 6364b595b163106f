/*
 * Runs a stored-procedure sales report for the signed-in user's area over a date range, shows it
 * in a paged grid, and exports it to a spreadsheet file. On first load the range defaults to the
 * current month; a DisplayRecent query string instead replays a saved run by loading its stored
 * parameter and calling the generate handler directly. Each fresh run is recorded as a recent
 * report and in the audit log. The result set is kept in Session["Sales"], which the export and
 * the three page navigators read back without querying again.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using AjaxControlToolkit;
using System.Configuration;

public partial class LiveSalesReport : System.Web.UI.Page
{
    string strQuery = "";
    GenClass objGen = new GenClass();
    Export exp = new Export();
    int Colno;
    AreaTree areaObj = new AreaTree();

    DataSet dsSales = new DataSet();
    string execStmt = "";
    string execStmtCriteria = "";
    string RecentReportParameter = "";
    protected void Page_Load(object sender, System.EventArgs e)
    {


        DateTime today1 = DateTime.Today;

        if (!this.Page.IsPostBack)
        {


            DateTime thismonth = new DateTime(today1.Year, today1.Month, 1);
            // The day is written unpadded, so the text has the form d-MMM-yyyy.
            this.txtFromDate.Text = thismonth.Day.ToString() + "-" + thismonth.ToString("MMM") + "-" + thismonth.Year.ToString();

            // The first of next month minus one day is the last day of this month, so DaysInMonth
            // below gives that day's number.
            DateTime nextmonth = thismonth.AddMonths(1);
            nextmonth = nextmonth.AddDays(-1);
            this.txtToDate.Text = System.DateTime.DaysInMonth(nextmonth.Year, nextmonth.Month) + "-" + nextmonth.ToString("MMM") + "-" + nextmonth.Year.ToString();

            navigatorSetting(false);
            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                OdbcDataReader objodbc;
                // Only the text after the last '_' of DisplayRecent is passed as the record key;
                // with no '_' the whole value is used.
                objodbc = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                // If several rows come back, the last one's criteria and parameter win.
                while (objodbc.Read())
                {
                    this.lblRecentCriteria.Text = objodbc["criteria"].ToString();
                    RecentReportParameter = objodbc["parameter"].ToString();
                }
                objodbc.Close();
                // Called directly, so the handler sees RecentReportParameter set and takes the
                // replay branch.
                this.btnGenrate_Click(sender, e);
            }
        }
    }

    protected void btnGenrate_Click(object sender, System.EventArgs e)
    {

        // RecentReportParameter is only filled by the DisplayRecent path in Page_Load during the
        // same request, so a button postback always builds new parameters.
        if (RecentReportParameter != "")
        {
            strQuery = "exec prLiveSalesReport " + RecentReportParameter;
        }
        else
        {
            this.lblRecentCriteria.Text = "";
            // Single quotes are doubled so the values stay inside their SQL string literals; a
            // missing area id becomes an empty string.
            string strAreaId = ((string)Session["UserAreaID"] ?? "").Replace("'", "''");
            string strFromDate = txtFromDate.Text.Replace("'", "''");
            string strToDate = txtToDate.Text.Replace("'", "''");
            // execStmt is the same quoted argument list that strQuery is built from below, so it
            // can be saved and later appended after the procedure name to repeat this call.
            execStmt = "'" + strAreaId + "','" + strFromDate + "','" + strToDate + "'";
            execStmtCriteria = "FROMDATE:" + txtFromDate.Text + ", TODATE:" + txtToDate.Text;


            Session["ProcedureName"] = "prLiveSalesReport";
            // Session["SubMenu"] must be set, or ToString throws before the query runs.
            string strUsername = Session["SubMenu"].ToString();
            objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + strUsername, execStmt, execStmtCriteria, "");
            strQuery = "exec prLiveSalesReport '" + strAreaId + "','" + strFromDate + "','" + strToDate + "'";
        }
        dsSales = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

        grdSales.DataSource = dsSales;
        grdSales.DataBind();
        if (grdSales.Items.Count == 0)
            navigatorSetting(false);
        else
            navigatorSetting(true);

        // Stored so that Export_Click and the page navigators can reuse the rows without another
        // database call.
        Session["Sales"] = dsSales;
        if (dsSales != null)
        {
            Export.Enabled = true;
        }
        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Viewed Live Sales Report report with Fromdate = " + txtFromDate.Text + " and Todate = " + txtToDate.Text + "", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
    }
    protected void Export_Click(System.Object sender, System.EventArgs e)
    {
        string strMessage = "";
        String strCap = String.Empty, strSpacer = String.Empty;
        string strFromDt = "From " + txtFromDate.Text;
        string strToDt = " to " + txtToDate.Text;
        DataSet ds = new DataSet();
        ds = (DataSet)Session["Sales"];
        // The name joins the user name and a timestamp, so each export normally gets its own file.
        strCap = (string)Session["UserName"] + "_LiveSalesReport_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")));
        string strFile = String.Empty;
        string fn = strCap + ".xls";
        strFile = Server.MapPath(fn);
        // AppendText adds to an existing file, so any file already at this path is removed first.
        if (System.IO.File.Exists(strFile))
            System.IO.File.Delete(strFile);
        System.IO.StringWriter writer = new System.IO.StringWriter();
        HtmlTextWriter wrt = new HtmlTextWriter(writer);
        strMessage = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], "Live Sales Report", "For " + (string)Session["UserName"], strFromDt + strToDt, "", ds, true, true);
        System.IO.StreamWriter oWrite = System.IO.File.AppendText(strFile);
        oWrite.WriteLine(strMessage);
        oWrite.Close();
        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Generated Excel of Live Sales Report report with Fromdate = " + txtFromDate.Text + " and Todate = " + txtToDate.Text + "", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
        // Session["IsExcel"] must be present, or ToString throws before the popup script is
        // registered.
        Boolean isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isExcel)
            objGen.SaveAsExcel(strFile);

        // The browser opens the written file by its relative name in a new window.
        string strNewPage = "<script language=JavaScript>window.open('" + fn + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strNewPage);

    }
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }


    protected void  dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // The command argument carries the target page index; the grid is then rebound from the
        // cached session data set.
        this.grdSales.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        dsSales = (DataSet)Session["Sales"];
        Colno = dsSales.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        this.grdSales.DataSource = dsSales;
        this.grdSales.DataBind();
    }


    protected void  dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        this.grdSales.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        dsSales = (DataSet)Session["Sales"];
        Colno = dsSales.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        this.grdSales.DataSource = dsSales;
        this.grdSales.DataBind();

    }

    protected void  dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        this.grdSales.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        dsSales = (DataSet)Session["Sales"];
        Colno = dsSales.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        this.grdSales.DataSource = dsSales;
        this.grdSales.DataBind();
    }
}

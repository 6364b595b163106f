/*
 * Builds a per-user live outlet-wise sales report for a date range. It runs the stored procedure
 * prLiveOutletwiseSalesReport over ODBC and binds the result to a paged DataGrid. A first visit
 * fills the range with the current month. When the query string carries DisplayRecent, the saved
 * parameters of an earlier run are loaded and the report is rerun from them instead of from the
 * date boxes. The filled DataSet is kept in Session["SalesOutlet"], which the Excel export and the
 * three page navigators read back, so those need a generate earlier in the same session.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using Smile.net;
using System.IO;
/// <summary>
/// Summary description for Outlet Wise Sales.
/// </summary>

public class LiveOutletwiseSalesReport : System.Web.UI.Page
{
    string strQuery = string.Empty;
    GenClass objGen = new GenClass();
    Export exp = new Export();
    string UserId = string.Empty;
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Filled by btnGenrate_Click; the navigator handlers replace it with the session copy, since
    /// page fields start fresh on every request.
    /// </summary>
    DataSet dsSalesOutlet = new DataSet();
    string execStmt = string.Empty;
    string execStmtCriteria = string.Empty;
    /// <summary>
    /// Set only in Page_Load on a first request that has a DisplayRecent row; on a postback it is
    /// empty again, so a button click always runs the report from the date boxes.
    /// </summary>
    string RecentReportParameter = string.Empty;
    /// <summary>
    /// Column count of the first result table, copied to Session["ColNo"] by each navigator
    /// handler.
    /// </summary>
    int Colno;


    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Label lblFrom;
    protected System.Web.UI.WebControls.TextBox txtFromDate;
    protected System.Web.UI.ScriptManager Scriptmanager2;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected System.Web.UI.WebControls.Label lblTo;
    protected System.Web.UI.WebControls.TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected System.Web.UI.WebControls.Button btnGenrate;
    protected System.Web.UI.WebControls.Button Export;
    protected System.Web.UI.WebControls.Label lblRecentCriteria;
    protected System.Web.UI.WebControls.DataGrid grdSales;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    protected DataGridNavigator dgLeftNav;
    protected DataGridNavigator dgCenterNav;
    protected DataGridNavigator dgRightNav;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    /// <summary>
    /// Typed view of the request profile; the cast fails if the profile is not a DefaultProfile.
    /// </summary>
    protected new DefaultProfile Profile
    {
        get { return (DefaultProfile)this.Context.Profile; }
    }
    protected new ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }



    protected void Page_Load(object sender, System.EventArgs e)
    {

        DateTime dtToday = DateTime.Today;
        UserId = (string)Session["UserId"];
        if (!Page.IsPostBack)
        {
            // The default range is the whole current month: day 1 here, and the month's last day
            // below.
            DateTime dtStartOfMonth = new DateTime(dtToday.Year, dtToday.Month, 1);
            txtFromDate.Text = dtStartOfMonth.Day.ToString() + "-" + dtStartOfMonth.ToString("MMM") + "-" + dtStartOfMonth.Year.ToString();
            // Adding a month and stepping back a day lands on the last day of the current month;
            // DaysInMonth then gives that same day number, e.g. 30 in April or 29 in a leap-year
            // February.
            dtStartOfMonth = dtStartOfMonth.AddMonths(1);
            dtStartOfMonth = dtStartOfMonth.AddDays(-1);
            txtToDate.Text = DateTime.DaysInMonth(dtStartOfMonth.Year, dtStartOfMonth.Month) + "-" + dtStartOfMonth.ToString("MMM") + "-" + dtStartOfMonth.Year.ToString();
            // Navigators stay hidden until a run returns rows.
            navigatorSetting(false);

            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                // The recent-report key is the text after the last underscore, e.g. "prName_17"
                // gives "17"; with no underscore LastIndexOf is -1 and the whole value is used.
                OdbcDataReader objOdbcDataReader = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                // If several rows come back, the last row's criteria and parameter win.
                while (objOdbcDataReader.Read())
                {
                    lblRecentCriteria.Text = objOdbcDataReader["criteria"].ToString();
                    RecentReportParameter = objOdbcDataReader["parameter"].ToString();
                }
                objOdbcDataReader.Close();
                // Runs the report at once with RecentReportParameter set, so the stored parameters
                // are used rather than the date boxes.
                btnGenrate_Click(sender, e);
            }
        }
    }

    protected void btnGenrate_Click(object sender, System.EventArgs e)
    {
        OdbcConnection odbcCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            //Make Connection.
            odbcCon.Open();

            //Make Adapter
            OdbcDataAdapter odbcDa = new OdbcDataAdapter();

            //Make Comman
            if (RecentReportParameter != "")
            {
                // The stored list must be single-quoted values separated by commas; null means it
                // did not parse, and the throw lands in the catch below, so the grid is not
                // filled.
                string[] recentValues = SplitQuotedList(RecentReportParameter);
                if (recentValues == null)
                {
                    throw new FormatException("Unrecognized recent report parameter list.");
                }
                // ODBC binds parameters by position, so one ? is emitted per parsed value, e.g.
                // three values give "?,?,?"; the @p names are only labels.
                string placeholders = string.Join(",", System.Linq.Enumerable.Repeat("?", recentValues.Length));
                odbcDa = new OdbcDataAdapter("EXEC [prLiveOutletwiseSalesReport] " + placeholders, odbcCon);
                for (int idx = 0; idx < recentValues.Length; idx++)
                {
                    odbcDa.SelectCommand.Parameters.AddWithValue("@p" + idx.ToString(), recentValues[idx]);
                }
            }
            else
            {
                lblRecentCriteria.Text = "";
                // execStmt is kept in the quoted form with doubled apostrophes that
                // SplitQuotedList reads back when a recent report is replayed.
                execStmt = "'" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "','" + txtFromDate.Text.Replace("'", "''") + "','" + txtToDate.Text.Replace("'", "''") + "'";
                execStmtCriteria = "FROMDATE:" + txtFromDate.Text + ", TODATE:" + txtToDate.Text;
                Session["ProcedureName"] = "prLiveOutletwiseSalesReport";
                // Session["SubMenu"] must be set; its value is joined to the procedure name with
                // an underscore to form the recent-report key.
                string menuID = Session["SubMenu"].ToString();
                objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + menuID, execStmt, execStmtCriteria, "");
                // The three values go in as positional parameters in user, from-date, to-date
                // order, matching the three placeholders.
                odbcDa = new OdbcDataAdapter("EXEC [prLiveOutletwiseSalesReport] ?,?,?", odbcCon);
                odbcDa.SelectCommand.Parameters.AddWithValue("@UserId", Convert.ToString(Session["UserId"]));
                odbcDa.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
                odbcDa.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
            }
            Session["ErrorPosition"] = "After EXEC prLiveOutletwiseSalesReport";

            // NowInsert into DataSet
            odbcDa.SelectCommand.CommandTimeout = 0;
            // The zero timeout set just above lets the command wait without limit; Fill adds the
            // procedure's result sets as tables of dsSalesOutlet.
            odbcDa.Fill(dsSalesOutlet);

            //Load DataGrid.
            grdSales.DataSource = dsSalesOutlet;
            grdSales.DataBind();

            // Navigators show only when the bound page holds at least one row.
            if (grdSales.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }

            //Now Insert into Session Object
            Session["SalesOutlet"] = dsSalesOutlet;

            if (dsSalesOutlet != null)
            {
                this.Export.Enabled = true;
            }
            // The audit entry is written only after a successful bind; an earlier exception skips
            // it and is logged instead.
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Viewed Live Outletwise Sales Report with Fromdate = " + txtFromDate.Text + " and Todate = " + txtToDate.Text, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
        }
        catch (Exception Ex)
        {
            // Errors are logged but no message is shown to the user.
            exp.WriteToLog("LiveOutletwiseSalesReport.aspx.cs :btnGenerate ", Ex.ToString());
        }
        finally
        {
            // Closes the connection whether or not the run succeeded.
            if (odbcCon.State == ConnectionState.Open)
            {
                odbcCon.Close();
            }
        }
    }

    protected void Export_Click(object sender, System.EventArgs e)
    {
        string sRpttext = "";
        string sRptheading = "";
        string sHead = "";

        sHead = "From " + txtFromDate.Text + " to " + txtToDate.Text;

        DataSet ds;
        ds = (DataSet)Session["SalesOutlet"];
        // The file name joins the user name with a timestamp in yyyyMMMddhhmmss form, where hh is
        // the 12-hour clock, so two exports by one user in the same second share a name.
        string sRptFile = (string)Session["UserName"] + "_LiveOutletwiseSalesReport_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));

        string sRptDisFile = string.Empty;
        string rptheading = string.Empty;
        string pdfFile = sRptFile + ".xls";
        sRptDisFile = Server.MapPath(pdfFile);
        // Any existing file of that name is removed first, since AppendText would otherwise add to
        // it.
        if (File.Exists(sRptDisFile))
        {
            File.Delete(sRptDisFile);
        }
        StringWriter sw = new StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(sw);

        // Rows come from the session copy of the last run, while the heading uses the current date
        // boxes, so the two differ if the dates were changed without regenerating.
        sRpttext = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"]
            , "Outletwise Sales Report"
            , "For " + (string)Session["UserName"]
            , sHead
            , ""
            , ds
            , true
            , true);

        //Create A File.
        StreamWriter sw1 = File.AppendText(sRptDisFile);
        sw1.WriteLine(sRpttext);
        sw1.Close();


        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Generated Excel of Live Outletwise Sales Report report with Fromdate = " + txtFromDate.Text + " and Todate = " + txtToDate.Text, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
        // Session["IsExcel"] must hold a bool string; when it is true the written file is passed
        // to SaveAsExcel.
        bool blIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (blIsExcel == true)
        {
            objGen.SaveAsExcel(sRptDisFile);
        }
        // The browser opens the file by its name relative to the page, which is where
        // Server.MapPath placed it.
        string str = "<script language=JavaScript>window.open('" + pdfFile + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The fixed key keeps a second registration in the same request from adding another popup.
        if (!Page.ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str);
        }



    }

    /// <summary>
    /// Parses a list such as 'a', 'O''Neil','' into a, O'Neil and an empty string: whitespace
    /// around items is skipped, each item must open and close with an apostrophe, and a doubled
    /// apostrophe inside stands for one. Returns null for an empty or blank string, an unquoted
    /// item, a missing closing apostrophe, or anything other than a comma between items.
    /// </summary>
    private static string[] SplitQuotedList(string list)
    {
        System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
        int i = 0;
        while (true)
        {
            while (i < list.Length && char.IsWhiteSpace(list[i])) i++;
            if (i >= list.Length || list[i] != '\'') return null;
            i++;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            while (true)
            {
                if (i >= list.Length) return null;
                if (list[i] == '\'')
                {
                    // A doubled apostrophe is an escaped quote, not the end of the value.
                    if (i + 1 < list.Length && list[i + 1] == '\'')
                    {
                        sb.Append('\'');
                        i += 2;
                        continue;
                    }
                    i++;
                    break;
                }
                sb.Append(list[i]);
                i++;
            }
            values.Add(sb.ToString());
            while (i < list.Length && char.IsWhiteSpace(list[i])) i++;
            // Reaching the end right after a value completes the list; a trailing comma instead
            // fails when the next item is sought.
            if (i >= list.Length) return values.ToArray();
            if (list[i] != ',') return null;
            i++;
        }
    }

    /// <summary>
    /// Shows or hides all three page navigators together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        //change the visible property of the Datagrid Navigator.
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Moves the grid to the page in CommandArgument, which must box an int, and rebinds from the
    /// session copy instead of rerunning the procedure; Session["SalesOutlet"] must have been
    /// filled by a generate.
    /// </summary>
    protected void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        grdSales.CurrentPageIndex = (int)e.CommandArgument;
        dsSalesOutlet = (DataSet)Session["SalesOutlet"]; // get dataset from session
        Colno = dsSalesOutlet.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        grdSales.DataSource = dsSalesOutlet;
        grdSales.DataBind();

    }
    /// <summary>
    /// Same paging steps as the left navigator.
    /// </summary>
    protected void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        grdSales.CurrentPageIndex = (int)e.CommandArgument;
        dsSalesOutlet = (DataSet)Session["SalesOutlet"]; // get dataset from session
        Colno = dsSalesOutlet.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        grdSales.DataSource = dsSalesOutlet;
        grdSales.DataBind();

    }
    /// <summary>
    /// Same paging steps as the left navigator.
    /// </summary>
    protected void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        grdSales.CurrentPageIndex = (int)e.CommandArgument;
        dsSalesOutlet = (DataSet)Session["SalesOutlet"]; // get dataset from session
        Colno = dsSalesOutlet.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        grdSales.DataSource = dsSalesOutlet;
        grdSales.DataBind();

    }
}

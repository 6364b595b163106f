/*
 * Shows a sales report for the session's area between two dates in a paged grid and exports it to
 * a file. On first load the dates default to the current month. When the query string names a
 * recent report, its stored parameters are loaded and the Generate handler is called directly.
 * Generate runs prLiveSalesReport, records the run as a recent report unless it is replaying one,
 * keeps the DataSet in Session and writes an audit entry. The paging handlers and Export reuse
 * that Session DataSet instead of querying again.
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

public partial class LiveSalesReport : System.Web.UI.Page
{
    string strQuery = "";
    GenClass objGen = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    DataSet dsSales = new DataSet();
    private int Colno;
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// This is set only by the recent-report path in Page_Load; on other requests it is empty, so
    /// btnGenrate_Click builds its query from the date boxes.
    /// </summary>
    string RecentReportParameter = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        DateTime cDate = System.DateTime.Today;
        if (!Page.IsPostBack)
        {

            // The start of next month minus one day is the last day of this month, and DaysInMonth
            // gives the same day number. For February of a non-leap year both give 28, so the to
            // box reads 28-Feb-yyyy.
            DateTime tempToDate = new DateTime(cDate.Year, cDate.Month, 1);
            txtFromDate.Text = tempToDate.Day.ToString() + '-' + tempToDate.ToString("MMM") + '-' + tempToDate.Year.ToString();
            tempToDate = tempToDate.AddMonths(1);
            tempToDate = tempToDate.AddDays(-1);

            txtToDate.Text = System.DateTime.DaysInMonth(tempToDate.Year, tempToDate.Month) + "-" + tempToDate.ToString("MMM") + "-" + tempToDate.Year.ToString();


            navigatorSetting(false);
            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {

                // The record key is the text after the last underscore of DisplayRecent, e.g.
                // abc_45 gives 45; with no underscore, LastIndexOf returns -1 and the whole value
                // is used.
                OdbcDataReader objReader = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                // If several rows come back, the last one's criteria and parameter win.
                while (objReader.Read())
                {
                    lblRecentCriteria.Text = objReader["criteria"].ToString();


                    RecentReportParameter = objReader["parameter"].ToString();
                }
                objReader.Close();
                // A stored parameter is kept only when it starts with the current UserAreaID
                // quoted as the first argument, the same shape execStmt writes; otherwise it is
                // dropped and the report falls back to the date boxes.
                if (!RecentReportParameter.StartsWith("'" + (string)Session["UserAreaID"] + "','", StringComparison.Ordinal))
                {
                    RecentReportParameter = "";
                }


                // Called directly so the replayed report renders on first load without a click.
                btnGenrate_Click(sender, e);


            }


        }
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
            // execStmt stores the argument list without the procedure name so a later replay can
            // append it to exec prLiveSalesReport; quotes in the dates are doubled.
            execStmt = "'" + (string)Session["UserAreaID"] + "','" + txtFromDate.Text.Replace("'", "''") + "','" + txtToDate.Text.Replace("'", "''") + "'";
            execStmtCriteria = "FROMDATE:" + txtFromDate.Text + ", TODATE:" + txtToDate.Text;
            Session["ProcedureName"] = "prLiveSalesReport";
            // Session SubMenu must be set, since ToString on a missing value throws.
            string subMenuid = Session["SubMenu"].ToString();
            objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + subMenuid, execStmt, execStmtCriteria, "");
            strQuery = "exec prLiveSalesReport '" + (string)Session["UserAreaID"] + "','" + txtFromDate.Text.Replace("'", "''") + "','" + txtToDate.Text.Replace("'", "''") + "'";
        }
        dsSales = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        grdSales.DataSource = dsSales;
        grdSales.DataBind();
        // A DataGrid's Items holds the rows on its current page, so the navigator is hidden when
        // the result is empty.
        if (grdSales.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        Session["Sales"] = dsSales;
        // Export is enabled whenever FillCombo returns a DataSet, even one with no rows.
        if (dsSales != null)
        {
            this.Export.Enabled = true;
        }
        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Viewed Live Sales Report report with Fromdate = " + txtFromDate.Text + " and Todate = " + txtToDate.Text, (DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss")));
    }


    /// <summary>
    /// Exports the DataSet last stored by Generate; the criteria line uses the current text of the
    /// date boxes, which can differ from the dates that produced the data.
    /// </summary>
    protected void Export_Click(object sender, EventArgs e)
    {
        string strExcel = "";

        string strSupplierCriteria = "From " + txtFromDate.Text + " to " + txtToDate.Text;

        DataSet dsSales = (DataSet)Session["Sales"];
        // The file name is UserName_LiveSalesReport_ plus the time as yyyyMMMddhhmmss with a
        // 12-hour hour; any existing file of that name is deleted so AppendText starts fresh.
        string strFileName = (string)Session["UserName"] + "_" + "LiveSalesReport" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        string strFilePath = string.Empty;
        string strExcelFile = strFileName + ".xls";
        strFilePath = Server.MapPath(strExcelFile);
        if (File.Exists(strFilePath))
        {
            File.Delete(strFilePath);
        }

        System.IO.StringWriter sw = new System.IO.StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(sw);
        strExcel += exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], "Live Sales Report", "For " + (string)Session["UserName"], strSupplierCriteria, "", dsSales, true, true);

        StreamWriter StreamWriter = File.AppendText(strFilePath);
        StreamWriter.WriteLine(strExcel);
        StreamWriter.Close();
        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Generated Excel of Live Sales Report report with Fromdate = " + txtFromDate.Text + " and Todate = " + txtToDate.Text, (DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss")));
        // Session IsExcel must hold True or False text; SaveAsExcel runs only when it is True.
        bool isexcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isexcel)
        {
            objGen.SaveAsExcel(strFilePath);
        }
        string strForScript = "<script language=JavaScript>window.open('" + strExcelFile + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(GetType(), "clientScript", strForScript);
        }
    }

    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /*****************************************************
       * This fuction will execute when u click on the 
       * previous button of left  
       ******************************************************/
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {

        // All three navigator handlers work the same way: they take the page index from
        // CommandArgument, which must be a boxed int, and rebind the Session DataSet rather than
        // rerunning the procedure.
        this.grdSales.CurrentPageIndex = (int)e.CommandArgument;
        dsSales = (DataSet)Session["Sales"];
        Colno = dsSales.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        grdSales.DataSource = dsSales;
        grdSales.DataBind();
    }

    /**********************************************************
      * This will execute when u click on the center button 
      * pagenation section
      **********************************************************/
    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {

        this.grdSales.CurrentPageIndex = (int)e.CommandArgument;
        dsSales = (DataSet)Session["Sales"];
        Colno = dsSales.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        grdSales.DataSource = dsSales;
        grdSales.DataBind();
    }

    /****************************************************
      *  This function  will execute when u clicked on the 
      * right side navigation
      ***********************************************/
    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        this.grdSales.CurrentPageIndex = (int)e.CommandArgument;
        dsSales = (DataSet)Session["Sales"];
        Colno = dsSales.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        grdSales.DataSource = dsSales;
        grdSales.DataBind();
    }
}

/*
 * Builds a distributor re-order level report page. On the first request it reads several settings
 * rows and fills the distributor list, the unit-of-measure list and the invoice date options. The
 * generate handler runs the stored procedure prDistReOrderLevelReport with the chosen criteria and
 * binds the result to a paged grid. It keeps the result DataSet in Session["dsDistReorderReport"],
 * which the three navigator handlers rebind on every page change and the Excel export writes out,
 * so a report must be generated before paging or exporting in the same session. The criteria also
 * go to Session and ViewState, where the favourites and export handlers read them back.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.IO;
using System.Data;
using System.Data.Odbc;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using Smile.net;
using PasswordPolicyCL;

public class DistributorReOrderReport : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected LinkButton MyLnkButton;
    protected TextBox txtAreaName;
    protected TextBox TextBox1;
    protected Label lblDistributor;
    protected ScriptManager ScriptManager1;
    protected ListBox lstDistributor;
    protected Label lblFrom;
    protected TextBox lblFromDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected DropDownList ddlInvTP;
    protected Label Label1;
    protected DropDownList ddlUOM;
    protected Label lblStockNorm;
    protected TextBox txtStockNorm;
    protected CheckBox chkShowAllProducts;
    protected Button btnGenerate;
    protected Button btnExportExcel;
    protected Button btnReset;
    protected Button btnAddFavourite;
    protected TextBox txtAreaID;
    protected Label lblRecentCriteria;
    protected Label lblReport;
    protected Button btnGetDistributor;
    protected DataGrid dgDistReorderReport;
    protected DataGridNavigator dgLeftNav;
    protected DataGridNavigator dgCenterNav;
    protected DataGridNavigator dgRightNav;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    DataSet oDS = new DataSet();
    DataSet ds = new DataSet();
    string abc = "";
    Report Move = new Report();
    DataSet ds1 = new DataSet();
    Report rpt = new Report();
    GenClass genObj = new GenClass();
    AreaTree areaObj = new AreaTree();
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    string execStmt = "";
    string execStmtCriteria = "";
    string strQuery = String.Empty;
    /// <summary>
    /// Filled in Page_Load from a saved recent report; when it is non-empty, btnGenerate_Click
    /// replays this stored argument text instead of reading the controls.
    /// </summary>
    string RecentReportParameter = "";
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    /// <summary>
    /// Created anew in every Page_Load, so any handler running later in the same request reuses it
    /// and must reopen it, because Page_Load closes it in its finally block.
    /// </summary>
    OdbcConnection conn;

    string connectionString;
    string UserId;
    string mySession;
    DateTime t;
    DateTime t1;
    Int32 FirstMonth;
    Int32 Olds;
    Int32 PageCount;

    /// <summary>
    /// Reads the settings on every request, but binds the lists only on the first one; on postbacks
    /// the controls keep their items through view state.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        t = DateTime.Today;
        mySession = Session.SessionID;
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            UserId = (string)Session["UserId"];
            conn.Open();
            // Each settings lookup calls ToString on the ExecuteScalar result, so a missing row
            // throws; the catch below logs it and leaves the rest of the load undone.
            OdbcCommand cmd = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
            // FIRSTMONTH must hold integer text, because Int32.Parse throws on anything else.
            FirstMonth = Int32.Parse(cmd.ExecuteScalar().ToString());

            cmd = new OdbcCommand("select name from settings where id='StockNormFrom'", conn);
            string NormFrom = cmd.ExecuteScalar().ToString();

            cmd = new OdbcCommand("select name from settings where id='StockNormDefaultDays'", conn);
            string DefaultNorm = cmd.ExecuteScalar().ToString();

            cmd = new OdbcCommand("select name from settings where id='UOMColumns'", conn);
            string UOMColumns = cmd.ExecuteScalar().ToString();

            cmd = new OdbcCommand("select name from settings where id='DefaultUOM'", conn);
            string DefaultUOM = cmd.ExecuteScalar().ToString();
            if (!Page.IsPostBack)
            {
                lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
                // Lists the distributors whose area lies under any area mapped to the logged-in
                // user, with " (CLOSED)" added to inactive ones; single quotes in the login id are
                // doubled so the literal stays valid.
                lstDistributor.DataSource = cmGen.FillCombo(connectionString, "UserMaster", @"SELECT DISTRIBUTORID AS ID,CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as Name FROM " +
                    @"PDISTRIBUTOR WHERE AREAID IN (SELECT AreaId FROM AreaParentList," +
                     "(select UserAreaId from UserAreaMapping where UserId = '" + Convert.ToString(Session["LoginId"]).Replace("'", "''") + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) " +
                    @"ORDER BY DISTRIBUTOR");
                lstDistributor.DataTextField = "Name";
                lstDistributor.DataValueField = "id";
                lstDistributor.DataBind();

                ddlUOM.DataSource = cmGen.FillCombo(connectionString, "Settings", @"select distinct Id,UOMDescription  as Name from UOMMaster where IsQuantity=1 order by UOMDescription");
                ddlUOM.DataTextField = "Name";
                ddlUOM.DataValueField = "Id";
                ddlUOM.DataBind();
                // DefaultUOM must match one of the Id values just bound for the preselection to
                // take.
                ddlUOM.SelectedValue = DefaultUOM;

                lblFromDt.Text = System.DateTime.Today.ToString("dd-MMM-yyyy");

                String[] ConsiderReportDate = null;
                cmd = new OdbcCommand("select Name from SETTINGS where Id= 'ConsiderReportDate'", conn);
                string strConsiderReportDate = cmd.ExecuteScalar().ToString();
                // The setting is a comma-separated list, and each item's value is its position:
                // "Invoice,TP" gives "Invoice"=0 and "TP"=1. Generate sends SelectedIndex, so the
                // order of the setting defines the codes the procedure receives.
                ConsiderReportDate = strConsiderReportDate.ToString().Split(',');
                for (int i = 0; i < ConsiderReportDate.Length; i++)
                {
                    ddlInvTP.Items.Add(new ListItem(ConsiderReportDate[i].ToString(), i.ToString()));
                }

                // The stock norm box is shown and prefilled with StockNormDefaultDays only when
                // StockNormFrom is "R".
                if (NormFrom == "R")
                {
                    txtStockNorm.Text = DefaultNorm;
                    txtStockNorm.Visible = true;
                    lblStockNorm.Visible = true;
                }
                OdbcDataReader DReader;
                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // The id is the text after the last underscore of DisplayRecent, so "x_15"
                    // yields "15"; with no underscore, LastIndexOf gives -1 and the whole string
                    // is used.
                    DReader = (OdbcDataReader)genObj.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    // When several rows come back, the last row's criteria and parameter win.
                    while (DReader.Read())
                    {
                        lblRecentCriteria.Text = DReader["criteria"].ToString();
                        RecentReportParameter = DReader["parameter"].ToString();
                    }
                    // Runs the report at once with RecentReportParameter set, so the saved
                    // arguments are used rather than the freshly reset controls.
                    btnGenerate_Click(sender, e);
                }
                navigatorSetting(false);
            }
            // Sets the HTML readonly attribute rather than the ReadOnly property, which blocks
            // typing in the browser but still lets the server accept a date posted back from a
            // client-side picker.
            lblFromDt.Attributes.Add("readonly", "readonly");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorReOrderReport.aspx.cs :Page_Load ", ex.ToString());
        }
        finally
        {
            // Closed here so that later handlers always start from a closed connection and open it
            // themselves.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Collects the criteria, records them as a recent report unless replaying one, runs the
    /// procedure, caches the result and toggles the navigators and buttons.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        String Distributor = string.Empty;
        String strDistributorNames = string.Empty;
        string StrUOM = string.Empty;
        String strStockDate = string.Empty;
        string StockNorm = string.Empty;
        try
        {
            // A new result set may have fewer pages than the old one, so paging starts again at
            // the first page.
            dgDistReorderReport.CurrentPageIndex = 0;
            String sDistributor;

            // State 0 is ConnectionState.Closed, which is what Page_Load leaves behind.
            if (conn.State == 0)
            {
                conn.Open();
            }
            String strStockToDt = lblFromDt.Text;
            // Kept for btnExportExcel_Click, which puts it in the sheet caption.
            ViewState["FromDate"] = lblFromDt.Text;
            // Index 0 leaves StrUOM empty, so the procedure receives an empty UOM argument.
            if (ddlUOM.SelectedIndex > 0)
            {
                StrUOM = ddlUOM.SelectedValue.ToString();
                string StrUOMDescription = ddlUOM.SelectedItem.ToString();
            }
            StockNorm = txtStockNorm.Text;
            // A blank norm is sent as "0".
            if (string.IsNullOrEmpty(StockNorm))
            {
                StockNorm = "0";
            }
            // With no date nothing is run and the grid keeps whatever it showed.
            if (strStockToDt != "")
            {
                ds = new DataSet();
                // Builds parallel comma lists; selecting ids 12 and 7 gives "12,7,", which the
                // trim below turns into "12,7", and the names are handled the same way.
                foreach (ListItem LI in lstDistributor.Items)
                {
                    if (LI.Selected == true)
                    {
                        Distributor = Distributor + LI.Value + ",";
                        strDistributorNames = strDistributorNames + LI.Text + ",";
                    }
                }
                if (Distributor.Length > 0)
                {
                    Distributor = Distributor.Substring(0, Distributor.Length - 1);
                    strDistributorNames = strDistributorNames.Substring(0, strDistributorNames.Length - 1);
                }
                sDistributor = Distributor;
                OdbcDataAdapter da;
                // Replay path: the stored argument text is appended straight after the procedure
                // name.
                if (RecentReportParameter != "")
                {
                    da = new OdbcDataAdapter("EXEC [prDistReOrderLevelReport] " + RecentReportParameter + "", conn);
                }
                else
                {
                    Session["ProcedureName"] = "prDistReOrderLevelReport";
                    // Session["SubMenu"] must be set, or ToString throws and the report is not
                    // run.
                    string MainMenu = Session["SubMenu"].ToString();
                    // This text is what InsertRecentReport stores and what later comes back as
                    // RecentReportParameter, so its argument order must match the positional list
                    // below; a bool renders as "True" or "False".
                    execStmt = "'" + Convert.ToString(Session["UserID"]).Replace("'", "''") + "','" + sDistributor.Replace("'", "''").Replace(@"""", "''") + "','" + strStockToDt.Replace("'", "''") + "','" + StockNorm.Replace("'", "''") + "','" + StrUOM.Replace("'", "''") + "','" + chkShowAllProducts.Checked + "','" + ddlInvTP.SelectedIndex + "'";
                    execStmtCriteria = "DISTRIBUTOR:" + sDistributor.Replace("'", "").Replace(@"""", "") + ", ASONDATE:" + strStockToDt + ", STOCKNORM:" + StockNorm + ", UOM:" + StrUOM + ", ShowAllProducts:" + chkShowAllProducts.Checked + ", InvTpDate:" + ddlInvTP.SelectedItem;

                    // Files the run under the procedure name plus "_" plus the sub-menu, with the
                    // readable criteria text for display.
                    genObj.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"],
                        (string)Session["UserId"], DateTime.Now.ToString(),
                        genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0),
                        "0", ((string)(Session["ProcedureName"]) + "_" + MainMenu), "" + execStmt + "", execStmtCriteria, "");

                    // The ODBC driver binds ? markers by position and ignores the parameter names,
                    // so the AddWithValue calls must stay in the procedure's argument order.
                    // QUOTED_IDENTIFIER OFF makes double-quoted text count as string literals in
                    // this batch.
                    da = new OdbcDataAdapter(@"set quoted_identifier off EXEC prDistReOrderLevelReport ?,?,?,?,?,?,?", conn);
                    da.SelectCommand.Parameters.AddWithValue("@UserID", Convert.ToString(Session["UserID"]));
                    da.SelectCommand.Parameters.AddWithValue("@Distributor", sDistributor);
                    da.SelectCommand.Parameters.AddWithValue("@AsOnDate", strStockToDt);
                    da.SelectCommand.Parameters.AddWithValue("@StockNorm", StockNorm);
                    da.SelectCommand.Parameters.AddWithValue("@UOM", StrUOM);
                    da.SelectCommand.Parameters.AddWithValue("@ShowAllProducts", chkShowAllProducts.Checked.ToString());
                    da.SelectCommand.Parameters.AddWithValue("@InvoiceTpDate", ddlInvTP.SelectedIndex.ToString());
                }
                // These Session values feed btnAddFavourite_Click, and the ViewState names feed
                // the export caption.
                Session["Distributor"] = sDistributor;
                ViewState["DistributorNames"] = strDistributorNames;
                Session["ASONDATE"] = strStockToDt;
                // Stores the raw box text, not the "0" default applied above.
                Session["STOCKNORM"] = txtStockNorm.Text;
                Session["UOM"] = StrUOM;
                Session["ShowAllProducts"] = chkShowAllProducts.Checked.ToString();
                Session["InvoiceTpDate"] = ddlInvTP.SelectedIndex.ToString();

                // A timeout of 0 lets the procedure run with no time limit.
                da.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC prDistReOrderLevelReport";

                da.Fill(ds);
                // Cached so that paging and export reuse the result without running the procedure
                // again.
                Session["dsDistReorderReport"] = ds;
                dgDistReorderReport.DataSource = ds;
                dgDistReorderReport.DataBind();
                // Navigators appear only when the current page has rows.
                if (dgDistReorderReport.Items.Count != 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }

                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
                mySession, (string)Session["UserId"],
                "Generated DistReOrderLevelReport Report.",
                DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                // Export and favourites become usable only after a run that reaches this point;
                // any exception skips it.
                btnAddFavourite.Enabled = true;
                btnExportExcel.Enabled = true;
            }
        }
        catch (Exception ex)
        {
            // Any failure is logged and the page renders without a new result.
            exp.WriteToLog("DistributorReOrderReport.aspx.cs :btnGenerate ", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        // Null when no report has been generated on this page.
        string stkDt = (string)ViewState["FromDate"];

        string sFile = "DistributorReOrderLevel.xls";
        string str = "";
        String sPath = string.Empty;
        String sFileName = string.Empty;
        String sName = (string)Session["UserName"];
        String sCaption = "_DistReOrderLevelReport_";

        // Name is user name, caption and a yyyyMMMddhhmmss stamp; hh is a 12-hour field with no
        // AM/PM mark, and any existing file of the same name is deleted first.
        sFileName = sName + sCaption + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        // Saved beside the page, so the relative name opened by the script below resolves to it.
        sPath = Server.MapPath(sFileName);

        if (File.Exists(sPath))
        {
            File.Delete(sPath);
        }

        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        // Renders the cached DataSet with a title built from the company name, the as-on date, the
        // UOM and the distributor names.
        str = exp.Export_Master_Excel((string)Session["CompName"], "Stock Re-Order Status as on  " + stkDt + "",
            " UOM: " + ddlUOM.SelectedItem + " Distributor: " + (string)ViewState["DistributorNames"] + "", "", "", (DataSet)(Session["dsDistReorderReport"]), true, true);
        // AppendText creates the file, since any previous copy was deleted above.
        StreamWriter sw = File.AppendText(sPath);
        sw.WriteLine(str);
        sw.Close();
        // Session["IsExcel"] must be set, or ToString throws; when it is true the written text is
        // converted by SaveAsExcel.
        bool blnExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (blnExcel)
        {
            genObj.SaveAsExcel(sPath);
        }
        string sScript = "<script language=JavaScript>window.open('" + sFileName + "','DistributorReOrderLevel','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // Registered once per request under the key "clientScript", so the popup opens only once.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sScript);
        }
    }

    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        string sControl_Id = "529";
        String sRptTitle;
        String sSelection;
        String sURL;
        String sWindowScript;
        String sRptCaption = "Stock Re-Order Status";
        sRptTitle = sRptCaption + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        // Reads the Session values stored by btnGenerate_Click, so the button depends on a run
        // having happened in this session.
        sSelection = " DISTRIBITORID:" + Session["Distributor"].ToString() + " ASONDATE:" + (string)Session["ASONDATE"] + " STOCKNORM:" + Session["STOCKNORM"].ToString() + " UOM:" + (string)Session["UOM"] + " ShowAllProducts:" + (string)Session["ShowAllProducts"] + " InvoiceTpDate:" + (string)Session["InvoiceTpDate"];
        // Quotes are stripped from the selection text before it goes into the query string.
        sURL = "AddFavouriteReport.aspx?ControlId=" + sControl_Id + "&RptTitle=" + sRptTitle + "&selection=" + sSelection.Replace("'", "").Replace(@"""", "") + "&ReportHead=" + "&ID=";
        sWindowScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + sURL + "\";mywin.focus();</script>";
        // Response.Write puts the script ahead of the page markup; it opens a blank window and
        // then points it at the favourites page.
        Response.Write(sWindowScript);
    }

    protected void btnReset_Click(object sender, EventArgs e)
    {
        lstDistributor.ClearSelection();
        txtAreaID.Text = "";
        t1 = System.DateTime.Today;
        // DayOfWeek counts Sunday as 0, so startOfWeek is the latest Sunday; on a Wednesday (3) it
        // goes back 3 days, and previousWeekStart is 7 days before that, which the date box
        // receives.
        Int32 dow = (Int32)t1.DayOfWeek;
        System.DayOfWeek day = t1.DayOfWeek;
        DateTime startOfWeek = t1.Subtract(new TimeSpan(dow, 0, 0, 0));
        DateTime previousWeekStart = startOfWeek.Subtract(new TimeSpan(7, 0, 0, 0));
        DateTime previousWeekEnd = previousWeekStart.Add(new TimeSpan(6, 0, 0, 0));
        lblFromDt.Text = previousWeekStart.ToString("dd-MMM-yyyy");
        chkShowAllProducts.Checked = false;
        ddlInvTP.SelectedIndex = 0;
        ddlUOM.SelectedIndex = 0;
        lblReport.Text = string.Empty;
        txtAreaName.Text = string.Empty;
        // Only the grid is cleared; Session["dsDistReorderReport"] still holds the last result.
        dgDistReorderReport.DataSource = null;
        dgDistReorderReport.DataBind();
    }

    /// <summary>
    /// Clears the shown result when the selection changes, so old rows are not read against new
    /// criteria.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblReport.Text = "";
        dgDistReorderReport.DataSource = null;
        dgDistReorderReport.DataBind();
    }

    /// <summary>
    /// Same clearing as for a distributor change, here for a new unit of measure.
    /// </summary>
    protected void ddlUOM_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblReport.Text = "";
        dgDistReorderReport.DataSource = null;
        dgDistReorderReport.DataBind();
    }

    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        // Asks the browser to run getAreaTree() when the page reloads after this postback.
        ClientScript.RegisterStartupScript(this.GetType(),
          "alert", "getAreaTree();",
          true);

    }

    /// <summary>
    /// Rebuilds the distributor list from the comma-separated area ids, still limited to the user's
    /// own areas.
    /// </summary>
    protected void btnGetDistributor_Click(object sender, System.EventArgs e)
    {
        string areaIdList;
        string whereStmt;
        string strFields;
        DataSet dsDist;
        areaIdList = txtAreaID.Text;
        string[] areaIdSplit = areaIdList.Split(',');
        whereStmt = string.Empty;
        foreach (string s in areaIdSplit)
        {
            // Ids "5,9" give " AreaParentId like ('%5%') or AreaParentId like ('%9%') or", and the
            // trailing "or" is cut below. An empty box splits into one empty id, which becomes
            // like ('%%') and matches every area.
            whereStmt = whereStmt + " AreaParentId like ('%" + s.Replace("'", "''") + "%') or";
        }
        if (whereStmt.Length > 0)
        {
            whereStmt = whereStmt.Substring(0, whereStmt.Length - 2);
        }

        // The login id fills the single ? marker, passed to FillComboQuery as its parameter.
        strFields = "select DistributorId as Id,Distributor as Name from pdistributor where areaid in (SELECT AreaId FROM AreaParentList where " + whereStmt + ") and areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) order by Distributor";
        dsDist = genObj.FillComboQuery(ConfigurationSettings.AppSettings["ConnectionString"], strFields, Convert.ToString(Session["LoginId"]));
        lstDistributor.DataSource = dsDist;
        lstDistributor.DataTextField = "Name";
        lstDistributor.DataValueField = "Id";
        lstDistributor.DataBind();

    }

    /// <summary>
    /// Shows or hides the three navigators together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// CommandArgument must hold a boxed int page index. After rebinding, Session["Pages"] becomes
    /// the page count times the rows on the current page: 5 pages with 20 rows gives 100, and the
    /// figure is smaller on a short last page.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgDistReorderReport.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["DistReorderPgIndex"] = dgDistReorderReport.CurrentPageIndex;
        Session["DistReorderPgCount"] = dgDistReorderReport.PageCount;
        Session["OldDataSet"] = dgDistReorderReport.Items.Count;
        PageCount = Convert.ToInt32(Session["DistReorderPgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Olds;
    }

    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        // Same paging steps as the left navigator.
        dgDistReorderReport.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["DistReorderPgIndex"] = dgDistReorderReport.CurrentPageIndex;
        Session["DistReorderPgCount"] = dgDistReorderReport.PageCount;
        Session["OldDataSet"] = dgDistReorderReport.Items.Count;
        PageCount = Convert.ToInt32(Session["DistReorderPgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Olds;
    }
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        // Same paging steps as the left navigator.
        dgDistReorderReport.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["DistReorderPgIndex"] = dgDistReorderReport.CurrentPageIndex;
        Session["DistReorderPgCount"] = dgDistReorderReport.PageCount;
        Session["OldDataSet"] = dgDistReorderReport.Items.Count;
        PageCount = Convert.ToInt32(Session["DistReorderPgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Olds;
    }

    /// <summary>
    /// Rebinds from the cached result; when no report has been generated the source is null and the
    /// grid shows no rows.
    /// </summary>
    private void BindGrid()
    {
        dgDistReorderReport.DataSource = (DataSet)Session["dsDistReorderReport"];
        dgDistReorderReport.DataBind();
    }
}

/*
 * Builds a distributor stock re-order report. On first load it reads settings, fills the
 * distributor, UOM and invoice-date choices, and may replay a saved recent report.
 * btnGenerate_Click runs prDistReOrderLevelReport into a DataSet, caches it in Session and binds
 * it to the paged grid. The navigator handlers rebind from that cached DataSet instead of querying
 * again. The Excel export and add-favourite buttons read the DataSet, criteria and names that a
 * generate run left in Session and ViewState, so they depend on a report having been generated
 * first. The ODBC connection is created in each Page_Load and closed in each handler's finally
 * block.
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
using Smile.net;
using cfExportToExcel;
using System.Data.Odbc;
using System.IO;


public partial class DistributorReOrderReport : System.Web.UI.Page
{
    /// <summary>
    /// Created anew in each Page_Load from the ConnectionString setting; btnGenerate_Click reuses
    /// it, which works because Load fires before postback events in the same request.
    /// </summary>
    OdbcConnection conn;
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
    /// <summary>
    /// Settings are read on every request, postbacks included, before the IsPostBack branch. Any
    /// exception in the try block is only logged. A missing settings row makes ExecuteScalar return
    /// null and ToString throw, so the rest of the setup is skipped without an error shown.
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

            OdbcCommand myCommand = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
            // FIRSTMONTH must hold an integer string; int.Parse throws otherwise and the catch
            // below logs it.
            FirstMonth = int.Parse(myCommand.ExecuteScalar().ToString());

            myCommand = new OdbcCommand("select name from settings where id='StockNormFrom'", conn);
            string StockNormFrom = myCommand.ExecuteScalar().ToString();
            myCommand = new OdbcCommand("select name from settings where id='StockNormDefaultDays'", conn);
            string StockNormDefaultDays = myCommand.ExecuteScalar().ToString();

            myCommand = new OdbcCommand("select name from settings where id='UOMColumns'", conn);
            string UOMColumns = myCommand.ExecuteScalar().ToString();
            myCommand = new OdbcCommand("select name from settings where id='DefaultUOM'", conn);
            string DefaultUOM = myCommand.ExecuteScalar().ToString();
            if (!Page.IsPostBack)
            {
                lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
                // Only distributors whose area lies under one of the logged-in user's mapped areas
                // are listed (AreaParentId containing a UserAreaId). Inactive ones stay selectable
                // but get ' (CLOSED)' appended to the name.
                lstDistributor.DataSource = cmGen.FillCombo(connectionString, "UserMaster", "SELECT DISTRIBUTORID AS ID,CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as Name FROM PDISTRIBUTOR WHERE AREAID IN (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + Convert.ToString(Session["LoginId"]).Replace("'", "''") + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) ORDER BY DISTRIBUTOR");
                lstDistributor.DataTextField = "Name";
                lstDistributor.DataValueField = "id";
                lstDistributor.DataBind();


                ddlUOM.DataSource = cmGen.FillCombo(connectionString, "Settings", "select distinct Id,UOMDescription  as Name from UOMMaster where IsQuantity=1 order by UOMDescription");
                ddlUOM.DataTextField = "Name";
                ddlUOM.DataValueField = "Id";
                ddlUOM.DataBind();

                ddlUOM.SelectedValue = DefaultUOM;
                this.lblFromDt.Text = DateTime.Today.ToString("dd-MMM-yyyy");

                string[] l_items = null;
                OdbcCommand dcmd = new OdbcCommand("select Name from SETTINGS where Id= 'ConsiderReportDate'", conn);
                string ConsiderReportDate = dcmd.ExecuteScalar().ToString();
                // Each comma-separated entry becomes an option whose value is its position, e.g.
                // "A,B" gives A=0 and B=1; btnGenerate_Click sends that index, not the text, to
                // the procedure.
                l_items = ConsiderReportDate.ToString().Split(',');

                for(int c=0; c < l_items.Length; c++)
                {
                    ddlInvTP.Items.Add(new ListItem(l_items[c], c.ToString()));
                }


                // The stock-norm days box is filled and shown only when StockNormFrom is "R";
                // otherwise these lines leave it untouched.
                if (StockNormFrom == "R")
                {
                    txtStockNorm.Text = StockNormDefaultDays;
                    txtStockNorm.Visible = true;
                    lblStockNorm.Visible = true;
                }

                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // Only the text after the last underscore is passed on, e.g. "x_42" gives
                    // "42"; with no underscore LastIndexOf returns -1, so the whole value is used.
                    OdbcDataReader dr = genObj.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(
                    Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));

                    // If several rows come back the last one wins, since each read overwrites the
                    // criteria label and RecentReportParameter.
                    while (dr.Read())
                    {
                        lblRecentCriteria.Text = dr["criteria"].ToString();
                        RecentReportParameter = dr["parameter"].ToString();
                    }

                    // A non-empty RecentReportParameter makes btnGenerate_Click execute the stored
                    // parameter string instead of the form values. The connection is still open
                    // here; btnGenerate_Click closes it in its own finally, so this method's
                    // finally then finds it already closed.
                    btnGenerate_Click(sender, e);
                }
                navigatorSetting(false);
            }
            lblFromDt.Attributes.Add("readonly", "readonly");
        }
        catch (Exception exc)
        {
            exp.WriteToLog("DistributorReOrderReport.aspx.cs :Page_Load ", exc.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }

    /// <summary>
    /// Reads the form, runs prDistReOrderLevelReport and caches the result for paging and export.
    /// It also stores the criteria for the favourite and export buttons. Nothing runs when the
    /// as-on date text is empty, and exceptions are only logged.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string distributor = string.Empty;
        string distributorNames = string.Empty;
        string UOMId = string.Empty;
        string UOMName = string.Empty;
        string stockNorm = string.Empty;
        try
        {
            // The page index is reset first so a new result set does not open at a page number it
            // may not have.
            dgDistReorderReport.CurrentPageIndex = 0;
            if (conn.State == System.Data.ConnectionState.Closed)
            {
                conn.Open();
            }
            string fDt = lblFromDt.Text;
            ViewState["FromDate"] = lblFromDt.Text;
            // Index 0 counts as no UOM chosen and leaves UOMId and UOMName empty.
            if (ddlUOM.SelectedIndex > 0)
            {
                UOMId = ddlUOM.SelectedValue.ToString();
                UOMName = ddlUOM.SelectedItem.ToString();
            }
            stockNorm = txtStockNorm.Text;
            if (string.IsNullOrEmpty(stockNorm))
                stockNorm = "0";
            if (fDt != "")
            {
                OdbcDataAdapter da;
                ds = new DataSet();
                // Selected values become a quoted, comma-separated list. Picking A and B gives
                // "'A','B',", which the trim turns into "'A','B'", then the wrapping adds double
                // quotes around it. With nothing selected the result is just two double quotes.
                foreach (ListItem li in lstDistributor.Items)
                {
                    if (li.Selected == true)
                    {
                        distributor = distributor + "'" + li.Value + "',";
                        distributorNames = distributorNames + li.Text + ",";
                    }
                }
                if (distributor.Length > 0)
                {
                    distributor = distributor.Substring(0, distributor.Length - 1);
                    distributorNames = distributorNames.Substring(0, distributorNames.Length - 1);
                }
                distributor = "\"" + distributor + "\"";

                // The field starts empty on every new page instance and is set only when Page_Load
                // replayed a recent report, so ordinary clicks take the else branch.
                if (RecentReportParameter != "")
                {
                    da = new OdbcDataAdapter("EXEC [prDistReOrderLevelReport] " + RecentReportParameter, conn);
                }
                else
                {
                    Session["ProcedureName"] = "prDistReOrderLevelReport";
                    string strval = Session["SubMenu"].ToString();
                    string sqlDt = fDt.Replace("'", "''");
                    string sqlStockNorm = stockNorm.Replace("'", "''");
                    string sqlUOMId = UOMId.Replace("'", "''");
                    // execStmt and execStmtCriteria are only handed to InsertRecentReport to
                    // record this run; the query that actually executes is the parameterised one
                    // built below.
                    execStmt = "'" + (string)Session["UserID"] + "'" + ",'" + distributor.Replace("\"", "''") + "'" + ",'" + sqlDt + "'" + ",'" + sqlStockNorm + "'" + ",'" + sqlUOMId + "'" + ",'" + chkShowAllProducts.Checked + "'" + ",'" + ddlInvTP.SelectedIndex + "'";
                    execStmtCriteria = "DISTRIBUTOR:" + distributor.Replace("'", "").Replace("\"", "") + ", ASONDATE:" + fDt.ToString() + ", STOCKNORM:" + stockNorm + ", UOM:" + UOMId + ", ShowAllProducts:" + chkShowAllProducts.Checked.ToString() + ", InvTpDate:" + ddlInvTP.SelectedItem + "";
                    genObj.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString() //Convert the datetime to string.
                       , genObj.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + strval, execStmt, execStmtCriteria, "");

                    // ODBC binds ? placeholders by position, so the AddWithValue calls must stay
                    // in the same order as the seven placeholders; their names play no part in
                    // matching.
                    da = new OdbcDataAdapter("set quoted_identifier off EXEC prDistReOrderLevelReport ?,?,?,?,?,?,?", conn);
                    da.SelectCommand.Parameters.AddWithValue("@UserID", Convert.ToString(Session["UserID"]));
                    // Substring strips the wrapping double quotes, so the procedure gets
                    // "'A','B'", or an empty string when no distributor is selected.
                    da.SelectCommand.Parameters.AddWithValue("@Distributor", distributor.Substring(1, distributor.Length - 2));
                    da.SelectCommand.Parameters.AddWithValue("@AsOnDate", fDt);
                    da.SelectCommand.Parameters.AddWithValue("@StockNorm", stockNorm);
                    da.SelectCommand.Parameters.AddWithValue("@UOMId", UOMId);
                    // The checkbox is sent as the text "True" or "False" and the invoice-date
                    // choice as its list index.
                    da.SelectCommand.Parameters.AddWithValue("@ShowAllProducts", chkShowAllProducts.Checked.ToString());
                    da.SelectCommand.Parameters.AddWithValue("@InvTpDate", ddlInvTP.SelectedIndex.ToString());
                }

                // These values feed btnAddFavourite_Click and btnExportExcel_Click on later
                // postbacks. STOCKNORM keeps the raw textbox text, so it can be empty even though
                // "0" was sent.
                Session["Distributor"] = distributor;
                ViewState["DistributorNames"] = distributorNames;
                Session["ASONDATE"] = fDt;
                Session["STOCKNORM"] = txtStockNorm.Text;
                Session["UOM"] = UOMId;
                Session["ShowAllProducts"] = chkShowAllProducts.Checked.ToString();
                Session["InvoiceTpDate"] = ddlInvTP.SelectedIndex.ToString();
                // A timeout of 0 lets the procedure run with no command time limit.
                da.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC prDistReOrderLevelReport";
                da.Fill(ds);
                // Cached so the navigator handlers and the export can rebind without running the
                // procedure again.
                Session["dsDistReorderReport"] = ds;
                dgDistReorderReport.DataSource = ds;
                dgDistReorderReport.DataBind();
                // Items.Count covers only the current page, so any non-empty result shows the
                // navigators.
                if (dgDistReorderReport.Items.Count != 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], mySession, (string)Session["UserId"], "Generated DistReOrderLevelReport Report.", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                btnAddFavourite.Enabled = true;
                btnExportExcel.Enabled = true;
            }
        }
        
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorReOrderReport.aspx.cs :btnGenerate ", ex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
                conn.Close();
        }
    }

    /// <summary>
    /// Writes the cached DataSet as an HTML table into a per-user file under the application root.
    /// It optionally converts the file with SaveAsExcel, then opens it in a new browser window. It
    /// relies on FromDate, DistributorNames and dsDistReorderReport left by btnGenerate_Click.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string fDt = (string)ViewState["FromDate"];
        string strExcelFile = "DistributorReOrderLevel.xls";
        string pHead = "";
        string htmltable = string.Empty;
        string FILE_PATH = string.Empty;
        string username = (string)Session["UserName"];
        string Title = "_DistReOrderLevelReport_";
        // Example: user u1 at 03:05:09 gives u1_DistReOrderLevelReport_ followed by year, month
        // abbreviation, day and 030509, then .xls. hh is the 12-hour clock, so the same time in
        // the morning and afternoon yields the same name.
        strExcelFile = username + Title + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        FILE_PATH = Server.MapPath(strExcelFile);

        //Delete the file if it exists.
        if (File.Exists(FILE_PATH))
        {
            File.Delete(FILE_PATH);
        }
        StringWriter tw = new StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(tw);

        htmltable = exp.Export_Master_Excel((string)Session["CompName"], "Stock Re-Order Status as on  " + fDt, " UOM: " + ddlUOM.SelectedItem + " Distributor: " + (string)ViewState["DistributorNames"], "", "", (DataSet)Session["dsDistReorderReport"], true, true);

        //Write the stringbuilder instance data to the file.
        StreamWriter pw;
        // AppendText adds to an existing file, which is why a same-named file was deleted first.
        pw = File.AppendText(FILE_PATH);
        pw.WriteLine(htmltable);
        pw.Close();
        // Session["IsExcel"] must be set; this handler has no catch, so a missing value ends the
        // request with an exception.
        bool IsExcelEnabled = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (IsExcelEnabled)
        {
            genObj.SaveAsExcel(FILE_PATH);
        }
        //Display the file for the user to download.
        string str = "<script language=JavaScript>window.open('" + strExcelFile + "','DistributorReOrderLevel','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes," + "menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The key check stops the window-open script from being registered twice in one response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str);
        }
    }

    /// <summary>
    /// Opens AddFavouriteReport.aspx in a popup with a timestamped title and a text summary of the
    /// last generated criteria read from Session. Quotes are removed from the summary because the
    /// URL is embedded in a double-quoted script string.
    /// </summary>
    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        string ControlId = "529"; // This Control id refers to the ID of this report i.e MenuControl table ID
        string RptTitle = "Stock Re-Order Status";
        string RptTitle1;
        string selection;
        string url;
        string str;
        RptTitle1 = RptTitle + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        selection = " DISTRIBITORID:" + Session["Distributor"].ToString() + " ASONDATE:" + Session["ASONDATE"] + " STOCKNORM:" + Session["STOCKNORM"].ToString() + " UOM:" + Session["UOM"] + " ShowAllProducts:" + Session["ShowAllProducts"] + " InvoiceTpDate:" + Session["InvoiceTpDate"];
        url = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + RptTitle1 + "&selection=" + selection.Replace("'", "").Replace("\"", "") + "&ReportHead=" + "" + "&ID=";
        str = "<Script language=javascript>" + "mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");" + "mywin.location.href=\"" + url + "\";mywin.focus();" + "</script>";
        // Response.Write emits the script ahead of the rendered page markup rather than
        // registering it as a startup script.
        Response.Write(str);
    }

    /// <summary>
    /// Clears the selections, the area boxes and the grid, and sets the date to the Sunday of the
    /// previous week.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        lstDistributor.ClearSelection();


        txtAreaID.Text = "";
        t1 = DateTime.Today;
        int i = (int)t1.DayOfWeek;
        DayOfWeek week = t1.DayOfWeek;
        // Worked example: on a Wednesday DayOfWeek is 3, so E is the Sunday three days back and S
        // the Sunday seven days before that. On a Sunday i is 0, so S is exactly one week ago.
        DateTime E = t1.Subtract(new TimeSpan(i, 0, 0, 0));
        DateTime S = E.Subtract(new TimeSpan(7, 0, 0, 0));
        S.Add(new TimeSpan(6, 0, 0, 0));
        lblFromDt.Text = S.ToString("dd-MMM-yyyy");
        chkShowAllProducts.Checked = false;
        ddlInvTP.SelectedIndex = 0;
        ddlUOM.SelectedIndex = 0;
        lblReport.Text = string.Empty;
        txtAreaName.Text = string.Empty;
        // Only the grid binding is cleared; the cached DataSet in Session stays as it was.
        dgDistReorderReport.DataSource = null;
        dgDistReorderReport.DataBind();
    }

    /// <summary>
    /// Clears the report label and grid whenever the selection changes, so a result for old
    /// criteria is not left on screen.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblReport.Text = "";
        dgDistReorderReport.DataSource = null;
        dgDistReorderReport.DataBind();
    }

    /// <summary>
    /// Same clearing as for a distributor change, triggered by a UOM change.
    /// </summary>
    protected void ddlUOM_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblReport.Text = "";
        dgDistReorderReport.DataSource = null;
        dgDistReorderReport.DataBind();
    }

    /// <summary>
    /// Asks the browser to call getAreaTree() once the returned page loads.
    /// </summary>
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        ClientScript.RegisterStartupScript(this.GetType(), "alert", "getAreaTree();", true);
    }

    /// <summary>
    /// Narrows the distributor list to the areas listed in txtAreaID and, as on first load, to the
    /// areas mapped to the logged-in user.
    /// </summary>
    protected void btnGetDistributor_Click(object sender, EventArgs e)
    {
        string strAreaids = txtAreaID.Text;
        string[] AreaIDs;
        AreaIDs = strAreaids.Split(',');
        string strParentID = string.Empty;

        foreach (string strAreaId in AreaIDs)
        {
            // For "5,7" this builds " AreaParentId like ('%5%') or AreaParentId like ('%7%') or".
            // An empty textbox splits into one empty entry, giving like ('%%'), which matches any
            // non-null AreaParentId.
            strParentID = strParentID + " AreaParentId like ('%" + strAreaId.Replace("'", "''") + "%') or";
        }
        if (strParentID.Length > 0)
        {
            // Drops the trailing "or"; the space left before it does not affect the SQL.
            strParentID = strParentID.Substring(0, strParentID.Length - 2);
        }

        string strQuery = "select DistributorId as Id,Distributor as Name from pdistributor where areaid in (SELECT AreaId FROM AreaParentList where " + strParentID + ") and areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) order by Distributor";
        // LoginId fills the single ? placeholder, while the area ids go into the query text with
        // their quotes doubled.
        DataSet ds = genObj.FillComboQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery, Convert.ToString(Session["LoginId"]));
        lstDistributor.DataSource = ds;
        lstDistributor.DataTextField = "Name";
        lstDistributor.DataValueField = "Id";
        lstDistributor.DataBind();
    }

    #region Navigator

    /// <summary>
    /// Shows or hides all three grid navigators together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    /// <summary>
    /// CommandArgument must be a boxed int holding the target page index for the cast to succeed;
    /// the grid is then rebound from the Session cache.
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
        // Pages is the page count times the rows on the current page, e.g. 5 pages with 20 rows
        // shown gives 100; on a shorter last page the product is smaller.
        Session["Pages"] = PageCount * Olds;
    }
    /// <summary>
    /// Has the same effect as dgLeftNav_Command; the three handlers differ only in which navigator
    /// raises them.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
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
    /// <summary>
    /// Has the same effect as dgLeftNav_Command, raised by the right navigator.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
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

    /// <summary>
    /// Rebinds from the Session cache; if no report was generated in this session the source is
    /// null and the grid shows no rows.
    /// </summary>
    private void BindGrid()
    {
        dgDistReorderReport.DataSource = (DataSet)Session["dsDistReorderReport"];
        dgDistReorderReport.DataBind();
    }
    #endregion
    #region Properties

    /// <summary>
    /// Typed access to the request's profile, hiding the base Page.Profile.
    /// </summary>
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
    }
    /// <summary>
    /// Typed access to the application instance, hiding the base Page.ApplicationInstance.
    /// </summary>
    protected new ASP.global_asax ApplicationInstance
    {
        get { return ((ASP.global_asax)(this.Context.ApplicationInstance)); }
    }
    #endregion

    /// <summary>
    /// Set from the settings table on every Page_Load.
    /// </summary>
    private int FirstMonth;
    private DateTime t, t1;
    private int Olds;
    private int PageCount;
    private string connectionString;
    private string UserId;
    private string mySession;
    /// <summary>
    /// Built in btnGenerate_Click and passed to InsertRecentReport along with execStmtCriteria.
    /// </summary>
    private string execStmt = "";
    private string execStmtCriteria = "";
    string strQuery = string.Empty;
    /// <summary>
    /// Empty on every request unless Page_Load loads a recent report; btnGenerate_Click picks which
    /// query to run from it.
    /// </summary>
    private string RecentReportParameter = "";
    private CLImport.TestMailImport clImport = new CLImport.TestMailImport();
}

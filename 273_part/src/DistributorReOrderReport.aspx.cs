/*
 * Runs a distributor stock re-order report and shows it in a paged grid. Page_Load reads several
 * settings rows over an ODBC connection. On first load it fills the distributor list, the
 * unit-of-measure list, the report-date options and the stock-norm field. When a DisplayRecent
 * query value is present, it loads a saved parameter string and runs the report at once.
 * btnGenerate_Click executes prDistReOrderLevelReport, caches the resulting DataSet in session
 * under dsDistReorderReport and saves the criteria in session and view state. The export,
 * favourite and paging handlers read only that cached data, so they depend on an earlier generate.
 */
#region NameSpaces
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Web.Security;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Configuration;

#endregion

public partial class DistributorReOrderReport : System.Web.UI.Page
{
    /// <summary>
    /// Created anew in every Page_Load and closed in its finally block, so each handler that
    /// queries through it must reopen it first.
    /// </summary>
    private OdbcConnection conn;
    String connectionString;
    String UserId;
    protected String mySession;
    System.Data.DataSet oDS = new System.Data.DataSet();
    System.Data.DataSet ds = new System.Data.DataSet();
    String abc = "";
    Report Move = new Report();
    DataSet ds1 = new DataSet();
    Report rpt = new Report();
    GenClass genObj = new GenClass();
    AreaTree areaObj = new AreaTree();
    private Export exp = new Export();
    GenClass cmGen = new GenClass();
    DateTime t, t1;
    int FirstMonth, Olds, PageCount;
    String execStmt = "";
    String execStmtCriteria = "";
    string strQuery = string.Empty;
    /// <summary>
    /// Set only on first load from a saved report record, since fields reset on each request. While
    /// it is non-empty, btnGenerate_Click passes it verbatim to EXEC instead of binding parameters.
    /// </summary>
    String RecentReportParameter = "";
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    protected void Page_Load(object sender, EventArgs e)
    {
        t = System.DateTime.Today;
        mySession = Session.SessionID;
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            UserId = (string)Session["UserId"];
            conn.Open();
            OdbcCommand cmdMonth = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
            // A missing settings row makes ExecuteScalar return null, and a non-numeric value
            // makes Parse throw; either lands in the catch below and stops the rest of the load.
            FirstMonth = Int32.Parse(cmdMonth.ExecuteScalar().ToString());
            cmdMonth = new OdbcCommand("select name from settings where id='StockNormFrom'", conn);
            string sTock = cmdMonth.ExecuteScalar().ToString();
            cmdMonth = new OdbcCommand("select name from settings where id='StockNormDefaultDays'", conn);
            string sNormDays = cmdMonth.ExecuteScalar().ToString();
            cmdMonth = new OdbcCommand("select name from settings where id='UOMColumns'", conn);
            cmdMonth.ExecuteScalar().ToString();
            cmdMonth = new OdbcCommand("select name from settings where id='DefaultUOM'", conn);
            string duom = cmdMonth.ExecuteScalar().ToString();
            // The lists keep their contents and selections across postbacks through view state, so
            // refilling them here would discard what the user picked.
            if (!Page.IsPostBack)
            {
                lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");

                // Lists only distributors whose area has an AreaParentId containing, as a
                // substring, any area mapped to the login id. Inactive distributors stay in the
                // list with " (CLOSED)" appended.
                lstDistributor.DataSource = cmGen.FillCombo(connectionString, "UserMaster", @"SELECT DISTRIBUTORID AS ID,CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as Name FROM PDISTRIBUTOR WHERE AREAID IN (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + Session["LoginId"] + @"' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) ORDER BY DISTRIBUTOR");
                lstDistributor.DataTextField = "Name";
                lstDistributor.DataValueField = "id";
                lstDistributor.DataBind();




                ddlUOM.DataSource = cmGen.FillCombo(connectionString, "Settings", "select distinct Id,UOMDescription  as Name from UOMMaster where IsQuantity=1 order by UOMDescription");
                ddlUOM.DataTextField = "Name";
                ddlUOM.DataValueField = "Id";
                ddlUOM.DataBind();
                // Preselects the configured default. A value that is not in the bound list makes
                // the setter throw, which skips everything below.
                ddlUOM.SelectedValue = duom;

                lblFromDt.Text = DateTime.Today.ToString("dd-MMM-yyyy");

                //----------Inv Tp Date----------
                String[] arr = null;
                OdbcCommand cmdInv = new OdbcCommand("select Name from SETTINGS where Id= 'ConsiderReportDate'", conn);
                string InValue = cmdInv.ExecuteScalar().ToString();

                // The setting is a comma list, and each entry becomes an option whose value is its
                // position: "A,B" gives A→"0" and B→"1". The selected index, not the text, is what
                // the report receives.
                string[] MyArray = InValue.ToString().Split(',');
                arr = MyArray;

                for (int i = 0; i < arr.Length; i++)
                {
                    ddlInvTP.Items.Add(new ListItem(arr[i], i.ToString()));
                }
                // The stock-norm input appears only when StockNormFrom is "R", prefilled with the
                // default days. Otherwise it stays hidden, and an empty value is sent as "0".
                if (sTock == "R")
                {
                    txtStockNorm.Text = sNormDays;
                    txtStockNorm.Visible = true;
                    lblStockNorm.Visible = true;
                }

                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // The record key is the text after the last underscore, so "abc_42" gives
                    // "42". With no underscore, LastIndexOf returns -1 and the whole value is
                    // used.
                    OdbcDataReader dr = genObj.SearchRecentRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    // If several rows come back, the last row's criteria and parameter are the
                    // ones kept.
                    while (dr.Read())
                    {
                        lblRecentCriteria.Text = dr["criteria"].ToString();

                        RecentReportParameter = dr["parameter"].ToString();

                    }
                    // Runs the report straight away with the loaded parameter string, while conn
                    // is still open from this load.
                    btnGenerate_Click(sender, e);
                }
                // Keeps the pager hidden until a result with rows is bound.
                navigatorSetting(false);
            }

            lblFromDt.Attributes.Add("readonly", "readonly");


        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so the page still renders with whatever was filled
            // before the throw.
            exp.WriteToLog("DistributorReOrderReport.aspx.cs :Page_Load ", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string lstDist = string.Empty;
        string lstDistName = string.Empty;
        string uom = string.Empty;
        string uomName = string.Empty;
        string stocknorm = string.Empty;

        try
        {
            // Starts at page one, because a new result may have fewer pages than the index kept
            // from the previous one.
            dgDistReorderReport.CurrentPageIndex = 0;
            // On a postback, Page_Load has already closed conn in its finally block. On the
            // first-load recall path it is still open.
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }

            string ASONDATE = lblFromDt.Text;
            ViewState["FromDate"] = lblFromDt.Text;

            // Index 0 leaves uom and uomName empty, so the first entry in the list is sent as an
            // empty UOM.
            if (ddlUOM.SelectedIndex > 0)
            {
                uom = ddlUOM.SelectedValue.ToString();
                uomName = ddlUOM.SelectedItem.ToString();
            }

            stocknorm = txtStockNorm.Text;

            if (string.IsNullOrEmpty(stocknorm))
            {
                stocknorm = "0";
            }
            // An empty date skips the whole run, with no message and no grid change.
            if (ASONDATE != "")
            {

                ds = new System.Data.DataSet();
                foreach (ListItem litem in lstDistributor.Items)
                {
                    if (litem.Selected)
                    {
                        // Selecting D1 and D2 gives "'D1','D2'," and the names "N1,N2,". The
                        // trailing commas are cut below. With nothing selected, both stay empty.
                        lstDist = lstDist + "'" + litem.Value + "',";
                        lstDistName = lstDistName + litem.Text + ",";
                    }
                }
                if (lstDist.Length > 0)
                {
                    lstDist = lstDist.Substring(0, lstDist.Length - 1);
                    lstDistName = lstDistName.Substring(0, lstDistName.Length - 1);
                }

                // Wraps the list in double quotes, e.g. "'D1','D2'". The stored recall text turns
                // each double quote into two single quotes, and the bound parameter strips them
                // off again.
                lstDist = "\"" + lstDist + "\"";
                OdbcDataAdapter oda;
                if (RecentReportParameter != "")
                {
                    // Reached only on the first-load recall path, because RecentReportParameter is
                    // empty on every postback.
                    oda = new OdbcDataAdapter("EXEC [prDistReOrderLevelReport] " + RecentReportParameter, conn);
                }
                else
                {
                    Session["ProcedureName"] = "prDistReOrderLevelReport";
                    // A missing SubMenu entry throws here, so the report is neither recorded nor
                    // run.
                    string sSubMenu = Session["SubMenu"].ToString();
                    // The argument text stored for later recall. Checked becomes "True" or "False"
                    // and the report date is its list index, matching the values bound further
                    // down.
                    execStmt = "'" + Session["UserID"] + "','" + lstDist.Replace("\"", "''") + "','" + ASONDATE.Replace("'", "''") + "','" + @stocknorm.Replace("'", "''") + "','" + @uom + "','" + chkShowAllProducts.Checked + "','" + ddlInvTP.SelectedIndex + "'";
                    execStmtCriteria = "DISTRIBUTOR:" + lstDist.Replace("'", "").Replace("\"", "") + ", ASONDATE:" + ASONDATE + ", STOCKNORM:" + @stocknorm + ", UOM:" + @uom + ", ShowAllProducts:" + chkShowAllProducts.Checked + ", InvTpDate:" + ddlInvTP.SelectedItem + "";
                    // The run is recorded before the procedure executes, so it is listed even if
                    // the fill then fails.
                    genObj.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + sSubMenu, execStmt, execStmtCriteria, "");

                    // ODBC binds the ? markers by position, so the AddWithValue calls must follow
                    // the procedure's argument order; their names are not used. quoted_identifier
                    // off lets double-quoted text act as string literals in this batch.
                    oda = new OdbcDataAdapter("set quoted_identifier off EXEC prDistReOrderLevelReport ?,?,?,?,?,?,?", conn);
                    oda.SelectCommand.Parameters.AddWithValue("@UserId", Convert.ToString(Session["UserID"]));
                    // Strips the wrapping double quotes, so the procedure receives 'D1','D2' with
                    // its single quotes intact.
                    oda.SelectCommand.Parameters.AddWithValue("@Distributor", lstDist.Substring(1, lstDist.Length - 2));
                    oda.SelectCommand.Parameters.AddWithValue("@AsOnDate", ASONDATE);
                    oda.SelectCommand.Parameters.AddWithValue("@StockNorm", stocknorm);
                    oda.SelectCommand.Parameters.AddWithValue("@UOM", uom);
                    oda.SelectCommand.Parameters.AddWithValue("@ShowAllProducts", chkShowAllProducts.Checked.ToString());
                    oda.SelectCommand.Parameters.AddWithValue("@InvTpDate", ddlInvTP.SelectedIndex.ToString());
                }

                // These values feed btnAddFavourite_Click. Distributor keeps the double-quoted
                // form, and STOCKNORM stores the raw text box, so an empty box stays empty here
                // even though "0" was sent.
                Session["Distributor"] = lstDist;
                ViewState["DistributorNames"] = lstDistName;
                Session["ASONDATE"] = ASONDATE;
                Session["STOCKNORM"] = txtStockNorm.Text;
                Session["UOM"] = uom;
                Session["ShowAllProducts"] = chkShowAllProducts.Checked.ToString();
                Session["InvoiceTpDate"] = ddlInvTP.SelectedIndex.ToString();
                // A timeout of 0 waits for the procedure with no limit.
                oda.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC prDistReOrderLevelReport";
                oda.Fill(ds);
                // Paging and Excel export rebind this cached DataSet instead of running the
                // procedure again.
                Session["dsDistReorderReport"] = ds;
                dgDistReorderReport.DataSource = ds;
                dgDistReorderReport.DataBind();
                // Items holds only the current page's rows, which right after a bind at page 0 is
                // zero exactly when the result has no rows.
                if (dgDistReorderReport.Items.Count != 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }
                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], mySession, (string)Session["UserId"], "Generated DistReOrderLevelReport Report.", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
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
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    protected void btnExportExcel_Click(object sender, EventArgs e)
    {

        // Set by the last generate. Without one, the date and the cached DataSet passed to the
        // export are null.
        string asondate = (string)ViewState["FromDate"];
        string strFNamePath = "DistributorReOrderLevel.xls";
        string strContents = "";
        string strFilePath = string.Empty;
        string path = string.Empty;
        string sUserName = (string)Session["UserName"];
        string sFileName = "_DistReOrderLevelReport_";



        // The name is user name + fixed text + timestamp. The hh pattern is a 12-hour clock with
        // no AM/PM marker.
        strFNamePath = sUserName + sFileName + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        strFilePath = Server.MapPath(strFNamePath);
        if (File.Exists(strFilePath))
        {
            // Deleting first matters because AppendText below would otherwise add this export to
            // an existing file of the same name.
            File.Delete(strFilePath);
        }

        StringWriter stringWrite = new StringWriter();
        new HtmlTextWriter(stringWrite);

        strContents = exp.Export_Master_Excel((string)Session["CompName"], "Stock Re-Order Status as on  " + asondate + "", " UOM: " + ddlUOM.SelectedItem + " Distributor: " + (string)ViewState["DistributorNames"] + "", "", "", (DataSet)Session["dsDistReorderReport"], true, true);

        StreamWriter sw = System.IO.File.AppendText(strFilePath);
        sw.WriteLine(strContents);


        sw.Close();

        Boolean bexcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (bexcel == true)
        {
            genObj.SaveAsExcel(strFilePath);
        }

        // Opens the written file by its relative name in a new window. The file was mapped with
        // the same name relative to this page, so the two paths match.
        string strScript = "<script language=JavaScript>window.open('" + strFNamePath + "','DistributorReOrderLevel','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // Registering under a fixed key means only one popup script is emitted per request.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }
    }

    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        string controlIDs;
        string strRptName;
        string strSelectionFormula;
        string strReportHeading;
        string str;

        controlIDs = "529";
        strRptName = "Stock Re-Order Status";
        DateTime CurrDate = DateTime.Now;
        DateTime date3 = DateTime.Parse(CurrDate.ToString());
        strRptName = (strRptName + Convert.ToString(date3.ToString("yyyyMMMddhhmmss")));
        // Built from the session values saved by the last generate. If none ran,
        // Session["Distributor"] is null and ToString throws.
        strSelectionFormula = " DISTRIBITORID:" + Session["Distributor"].ToString() + " ASONDATE:" + (string)Session["ASONDATE"] + " STOCKNORM:" +Session["STOCKNORM"].ToString() + " UOM:" + (string)Session["UOM"] + " ShowAllProducts:" + (string)Session["ShowAllProducts"] +" InvoiceTpDate:" + (string)Session["InvoiceTpDate"] +"" ;
        strReportHeading = "";
        // Quotes are removed from the selection so they cannot end the JavaScript string literal
        // the URL is placed in.
        str = ("AddFavouriteReport.aspx?ControlId=" + controlIDs + "&RptTitle=" + strRptName + "&selection=" + strSelectionFormula.Replace("'", "").Replace("\"", "")) + "&ReportHead=" + strReportHeading + "&ID=";    
        string script = ("<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + str + "\";mywin.focus();</script>");
        // The script is written into the response ahead of the page markup. It opens a blank
        // window, then points it at the favourite page.
        Response.Write(script);

    }

    protected void btnReset_Click(object sender, EventArgs e)
    {

        lstDistributor.ClearSelection();
        txtAreaID.Text = "";
        t1 = System.DateTime.Today;
        int dayofWeek = (int)t1.DayOfWeek;
        // Steps back to this week's Sunday, then seven more days. On a Wednesday (DayOfWeek 3), it
        // subtracts 3 days to reach Sunday, then 7 more to reach the Sunday before.
        DateTime pastWeek7 = t1.Subtract(new TimeSpan(dayofWeek, 0, 0, 0));
        DateTime pastWeek1 = pastWeek7.Subtract(new TimeSpan(7, 0, 0, 0));
        DateTime pastWeek6 = pastWeek1.Add(new TimeSpan(6, 0, 0, 0));

        lblFromDt.Text = pastWeek1.ToString("dd-MMM-yyyy");

        chkShowAllProducts.Checked = false;
        ddlInvTP.SelectedIndex = 0;
        ddlUOM.SelectedIndex = 0;
        lblReport.Text = string.Empty;
        txtAreaName.Text = string.Empty;
        // Clears only the grid. The cached DataSet and saved criteria stay in session, so export
        // and favourite still use the last result.
        dgDistReorderReport.DataSource = null;
        dgDistReorderReport.DataBind();
    }

    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblReport.Text = "";
        dgDistReorderReport.DataSource = null;
        dgDistReorderReport.DataBind();
    }
    protected void ddlUOM_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblReport.Text = "";
        dgDistReorderReport.DataSource = null;
        dgDistReorderReport.DataBind();
    }
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        // Emits a startup call to the client-side getAreaTree function on the next render.
        this.ClientScript.RegisterStartupScript(this.GetType(), "alert", "getAreaTree();", true);
    }
    protected void btnGetDistributor_Click(object sender, EventArgs e)
    {
        String str = txtAreaID.Text;
        // "A1,A2" becomes " AreaParentId like ('%A1%') or AreaParentId like ('%A2%') or". An empty
        // text box yields one empty entry, giving like ('%%'), which matches every area.
        String[] lst = str.Split(',');
        String strArea = String.Empty;
        foreach (String s in lst)
        {
            strArea = strArea + " AreaParentId like ('%" + s.Replace("'", "''") + "%') or";
        }
        if (strArea.Length > 0)
        {
            // Cuts the final "or", leaving a trailing space, which the SQL tolerates.
            strArea = strArea.Substring(0, strArea.Length - 2);
        }
        // The second subquery keeps the list within the login's mapped areas, with the login id
        // bound to the ? marker. Unlike Page_Load, this query adds no (CLOSED) suffix.
        String strSQL = "select DistributorId as Id,Distributor as Name from pdistributor where areaid in (SELECT AreaId FROM AreaParentList where " + strArea + ") and areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) order by Distributor";
        DataSet dsBomItems = genObj.FillComboQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSQL, Convert.ToString(Session["LoginId"]));
        lstDistributor.DataSource = dsBomItems;
        lstDistributor.DataTextField = "Name";
        lstDistributor.DataValueField = "Id";
        lstDistributor.DataBind();

    }

    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }


    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // The pager buttons must carry a boxed int argument; a string argument would make this
        // cast throw.
        dgDistReorderReport.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["DistReorderPgIndex"] = dgDistReorderReport.CurrentPageIndex;
        Session["DistReorderPgCount"] = dgDistReorderReport.PageCount;
        Session["OldDataSet"] = dgDistReorderReport.Items.Count;
        PageCount = Convert.ToInt32(Session["DistReorderPgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);
        // Page count times the rows on the current page. With 5 pages of 20 rows this is 100, but
        // on a short last page of 7 rows it is 35.
        Session["Pages"] = PageCount * Olds;
    }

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

    private void BindGrid()
    {
        // Rebinds the cached result at the new CurrentPageIndex. If the session has expired, the
        // grid binds to null and shows nothing.
        dgDistReorderReport.DataSource = (System.Data.DataSet)Session["dsDistReorderReport"];
        dgDistReorderReport.DataBind();

    }
}

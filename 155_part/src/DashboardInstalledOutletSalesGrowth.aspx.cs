/*
 * Lets the user pick one of three dashboard tabs, filter by month, year, optional month order and
 * wall bay description, and view the matching report in a paged grid or export it as a
 * spreadsheet. Each tab button stores its number in hidtab, reloads the filter lists and clears
 * the grid and the cached result. btnGo reads hidtab to choose the stored procedure call, binds
 * the result and caches it in Session["dsDashboardSalesGrowthReport"]. Paging and export both read
 * that cached DataSet, so a tab button must run before Go, and Go before either of them.
 */
using System;
using System.Data.Odbc;
using System.Data;


public partial class DashboardInstalledOutletSalesGrowth : System.Web.UI.Page
{
    GenClass genClass = new GenClass();
    Export export = new Export();
    string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
    int Olds;
    int PageCount;
    protected void Page_Load(object sender, EventArgs e)
    {
    }

    private void BindGrid()
    {
        // Binds from the "dsDashboardReport" session key, which the other handlers here do not
        // write.
        dgDashboardReport.DataSource = (DataSet)Session["dsDashboardReport"];
        dgDashboardReport.DataBind();
    }
    protected void btnEffectiveCoverage_Click(object sender, EventArgs e)
    {
        hidtab.Value = "1";
        this.divMonthOrder.Style.Add("display", "none");
        this.divControlFilter.Style.Add("display", "block");
        fillCombo();
        this.hdnRegionId.Value = "1";
        this.ddlMonth.Visible = true;
        this.ddlYear.Visible = true;
        this.btnGo.Visible = true;
        this.ddlMonthOrder.Visible = false;
        // Clearing the grid and the cached DataSet keeps paging and export from showing data
        // fetched for the tab that was active before.
        dgDashboardReport.DataSource = null;
        dgDashboardReport.DataBind();
        Session["dsDashboardSalesGrowthReport"] = null;
        lblMessage.InnerText = "";
        lblMessage.Visible = true;
    }
    protected void btnPremiumContribution_Click(object sender, EventArgs e)
    {
        hidtab.Value = "2";
        this.divMonthOrder.Style.Add("display", "none");
        this.divControlFilter.Style.Add("display", "block");
        fillCombo();        
        this.ddlMonth.Visible = true;
        this.ddlYear.Visible = true;
        this.btnGo.Visible = true;
        this.ddlMonthOrder.Visible = false;

        dgDashboardReport.DataSource = null;
        dgDashboardReport.DataBind();
        Session["dsDashboardSalesGrowthReport"] = null;
        lblMessage.InnerText = "";
        lblMessage.Visible = true;
    }
    protected void btnVolumeGrowth_Click(object sender, EventArgs e)
    {
        hidtab.Value = "3";
        // Only the volume growth tab shows the month-order filter, because only its stored
        // procedure call takes a month-order argument.
        this.divMonthOrder.Style.Add("display", "block");
        this.divControlFilter.Style.Add("display", "block");
        fillCombo();        
        this.hdnRegionId.Value = "3";
        this.ddlMonth.Visible = true;
        this.ddlYear.Visible = true;
        this.ddlMonthOrder.Visible=true;
        this.btnGo.Visible = true;

        dgDashboardReport.DataSource = null;
        dgDashboardReport.DataBind();
        Session["dsDashboardSalesGrowthReport"] = null;
        lblMessage.InnerText = "";
        lblMessage.Visible = true;
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        lblMessage.InnerText = "";
        lblMessage.Visible = false;

        // hidtab is set by the tab buttons. Any value other than "1", "2" or "3" leaves strsql
        // empty, so Fill throws and the catch block logs the error.
        string strTab = hidtab.Value.ToString();

        OdbcConnection conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        DataSet ds = new DataSet();

        string strMonth = string.Empty;
        string strYear = string.Empty;
        string strLoginId = string.Empty;
        string strsql = string.Empty;
        string strMonthOrder = string.Empty;
        string strWallbayDesc = string.Empty;
        strLoginId = (string)Session["LoginId"];
        strMonth = ddlMonth.SelectedValue.ToString();
        strYear = ddlYear.SelectedValue.ToString();
        strMonthOrder = ddlMonthOrder.SelectedValue.ToString();
        if (ddlWallbayDesc.SelectedIndex > 0)
        {
            strWallbayDesc = ddlWallbayDesc.SelectedValue;
        }
        if (strTab == "1")
        {
            // The ODBC placeholders are bound by position, not by parameter name. Tabs 1 and 2
            // take four values (login, month, year, wall bay) and pass an empty string literal
            // where tab 3 passes its month order as a fifth value.
            strsql = "exec prDashboardInstalledOutletSalesGrowth ?,'1',?,?,'',?";
        }
        else if (strTab == "2")
        {
            strsql = "exec prDashboardInstalledOutletSalesGrowth ?,'2',?,?,'',?";
        }
        else if (strTab == "3")
        {
            strsql = "exec prDashboardInstalledOutletSalesGrowth ?,'3',?,?,?,?";
        }

        try
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
            conn.Open();

            // Starts each new result on its first page.
            dgDashboardReport.PageIndex = 0;
            OdbcDataAdapter da = new OdbcDataAdapter(strsql, conn);
            // A timeout of zero makes the command wait for the procedure without limit.
            da.SelectCommand.CommandTimeout = 0;
            // A missing session login is sent as an empty string.
            da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
            da.SelectCommand.Parameters.AddWithValue("@Month", strMonth);
            da.SelectCommand.Parameters.AddWithValue("@Year", strYear);
            // The month-order value is added only for tab 3, so it fills the fourth placeholder
            // there. For tabs 1 and 2 the wall bay value becomes the fourth and last parameter.
            if (strTab == "3")
            {
                da.SelectCommand.Parameters.AddWithValue("@MonthOrder", strMonthOrder);
            }
            da.SelectCommand.Parameters.AddWithValue("@WallbayDesc", strWallbayDesc);
            da.Fill(ds);
            dgDashboardReport.DataSource = ds;
            dgDashboardReport.DataBind();
            // An empty first result table shows "Data not found". The empty DataSet is still
            // cached and export stays enabled.
            if (ds == null || ds.Tables[0].Rows.Count == 0)
            {
                lblMessage.InnerText = "Data not found";
                lblMessage.Visible = true;
            }
            else
            {
                lblMessage.InnerText = "";
                lblMessage.Visible = false;
            }

            btnExport.Visible = true;
            Session["dsDashboardSalesGrowthReport"] = ds;
                       
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
        catch (Exception err)
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
            // When an inner exception exists, its message is logged instead of the outer one.
            export.WriteToLog("DashboardReport: btnGo_Click()", err.InnerException != null ? err.InnerException.Message : err.Message);
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }

    protected void fillCombo()
    {
        string strsql = string.Empty;

        DataSet yrs = new DataSet();

        // Both the text and the value of each month item are the month name, in the pdate month
        // order.
        strsql = "select distinct monthorder,monthname from pdate order by monthorder ";

        yrs = genClass.FillCombo(connectionString, "", strsql);
        ddlMonth.DataSource = yrs;
        ddlMonth.DataTextField = "MonthName";
        ddlMonth.DataValueField = "MonthName";
        ddlMonth.DataBind();
        DateTime dtNow = System.DateTime.Now;
        // Preselects the current month by its three-letter abbreviation in the server culture. If
        // no item has that text, FindByText returns null and setting Selected throws.
        ddlMonth.Items.FindByText(dtNow.ToString("MMM")).Selected = true;


        yrs = new DataSet();
        strsql = "select distinct year from pdate order by year";

        yrs = genClass.FillCombo(connectionString, "", strsql);
        ddlYear.DataSource = yrs;
        ddlYear.DataTextField = "Year";       
        ddlMonth.DataValueField = "Year";
        ddlYear.DataBind();
        string year=System.DateTime.Now.Year.ToString();
        // Preselects the current four-digit year the same way, with the same failure when the year
        // is absent from pdate.
        ddlYear.Items.FindByText(year).Selected = true;
        // Lists the distinct asset classification values that belong to the subgroup named
        // 'WallBayDescription', using each value as both id and name.
        strsql = "select distinct ClassificationValue as id,ClassificationValue  as name from AssetDetails where ClassificationID in(select id from subgroupmaster where name ='WallBayDescription') order by ClassificationValue ";

        DataSet  dsWallbay = genClass.FillCombo(connectionString, "WallBayDescription", strsql);
        ddlWallbayDesc.DataSource = dsWallbay;
        ddlWallbayDesc.DataTextField = "Name";
        ddlWallbayDesc.DataValueField = "ID";
        ddlWallbayDesc.DataBind();
        // "All" sits at index 0, which btnGo treats as no filter and sends as an empty string.
        ddlWallbayDesc.Items.Insert(0, "All");
    }

    protected void dgDashboardReport_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
    {
        // Rebinds the cached result at the new page without querying again. If nothing is cached,
        // the grid is left unbound.
        dgDashboardReport.PageIndex = e.NewPageIndex;
        DataSet ds = new DataSet();
        if (Session["dsDashboardSalesGrowthReport"] != null)
        {
            ds = (DataSet)Session["dsDashboardSalesGrowthReport"];
            dgDashboardReport.DataSource = ds;
            dgDashboardReport.DataBind();
        }
    }

    protected void btnExport_Click(object sender, EventArgs e)
    {
        GenClass clsGen = new GenClass();
        DataSet ds = (DataSet)Session["dsDashboardSalesGrowthReport"];
        string tabname = string.Empty;
        if (ds != null)
        {
            // Only the first table of the cached result is exported.
            string strHTML = ConvertDataTableToHTML(ds.Tables[0]);
            string strTab = hidtab.Value.ToString();
            if (strTab == "1")
            {
                tabname="EffectiveCoverage";
            }
            else if (strTab == "2")
            {
                tabname = "PremiumContribution";
            }
            else if (strTab == "3")
            {
                tabname = "VolumeGrowth";
            }

            string strFileName = string.Empty;
            string strPath = string.Empty;
            string strPrint = string.Empty;
            // Builds the name as user_tab_timestamp.xls. The timestamp uses the yyyyMMMddhhmmss
            // pattern, with a three-letter month and a 12-hour clock.
            strFileName = Session["UserName"] + "_" + tabname + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

            // MapPath resolves the bare file name against the page's folder, so the relative name
            // later passed to window.open points at the same file.
            strPath = Server.MapPath(strFileName);

            // AppendText would add to an existing file of the same name, so any earlier file is
            // deleted first.
            if (System.IO.File.Exists(strPath))
            {
                System.IO.File.Delete(strPath);
            }

            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new System.Web.UI.HtmlTextWriter(stringWrite);

            System.IO.StreamWriter sw = System.IO.File.AppendText(strPath);
            sw.WriteLine(strHTML);
            sw.Close();

            // Session["IsExcel"] must hold text that Convert.ToBoolean accepts, such as "True" or
            // "False".
            bool blExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (blExcel)
            {
                clsGen.SaveAsExcel(strPath);
            }

            // The script opens the exported file in the window named 'SecondaryAdvanced', so
            // repeated exports reuse that window.
            strPrint = "<script language=JavaScript>window.open(" +
                        "'" + strFileName + "'" +
                        ",'SecondaryAdvanced'," +
                        "'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes'" +
                        ");</script>";

            // Registers the script at most once per request under the key "clientScript".
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strPrint);
            }
        }
    }

    /// <summary>
    /// Produces a bordered HTML table with one styled header cell per column name, then one row per
    /// data row. Each cell value comes from ToString, so DBNull values appear as empty cells.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        System.Text.StringBuilder htmlTable = new System.Text.StringBuilder();
        htmlTable.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        htmlTable.Append("<tr>");
        for (int j = 0; j < dt.Columns.Count; j++)
        {
            htmlTable.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + dt.Columns[j].ColumnName + "</td>");
        }
        htmlTable.Append("</tr>");
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            htmlTable.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                htmlTable.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");
            }

            htmlTable.Append("</tr>");
        }

        htmlTable.Append("</table>");
        return htmlTable.ToString();
    }
}

/*
 * Drives an asset report page. On first load it fills the region, state, city, group-by, wall bay
 * description and asset type lists from the database. It reads which area-level columns stand for
 * region, state and city from settings and keeps those names in ViewState. Changing region, state
 * or city narrows the lower lists and the sales representative list by rebuilding SQL text. Each
 * report button stores a report number in the AssetReportId hidden field and resets the filters,
 * and btnGo passes every filter plus that number to one stored procedure. The result is cached in
 * Session, where paging and export read it back.
 */
using System;
using System.Linq;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

public partial class AssetReports : System.Web.UI.Page
{
    /// <summary>
    /// Shared helper; FillCombo, ReturnScaler, ExecuteSQL and getLabelName on it do this page's
    /// database reads and label lookups.
    /// </summary>
    private GenClass genClass = new GenClass();
    /// <summary>
    /// Used here only for WriteToLog in the catch blocks.
    /// </summary>
    private Export export = new Export();
    private string strLoginId = string.Empty;
    private string strUserAreaId = string.Empty;
    string strCriteria = string.Empty;
    /// <summary>
    /// Hold the configured column-name prefixes for the three area levels. Page fields start empty
    /// on every request, so handlers reload them from ViewState before building SQL.
    /// </summary>
    string strRegion = string.Empty;
    string strState = string.Empty;
    string strCity = string.Empty;
    string strSqlQuery = string.Empty;
    /// <summary>
    /// Read from appSettings each time a page object is created, that is, once per request.
    /// </summary>
    String connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    /// <summary>
    /// Holds only the current request's btnGo result; the Session copy is what paging and export
    /// see later.
    /// </summary>
    DataSet dsAssets = new DataSet();
    string query = string.Empty;
    DataTable dtCriteraList = new DataTable();
    string strRegionname = string.Empty;
    string strCityName = string.Empty;
    string strStateName = string.Empty;
   

    /// <summary>
    /// Fills the lists only on the first request; exceptions are logged by message and the page
    /// still renders.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        strUserAreaId = (string)Session["UserAreaID"];
        // On postback the lists come back from view state. Rebinding them here would reset the
        // user's selections before the change handlers read them.
        if (!Page.IsPostBack)
        {

            try
            {
                // The report area stays hidden until one of the report buttons is pressed.
                idAllocation.Visible = false;
                fillDropdown();


            }
            catch (Exception ex)
            {
                export.WriteToLog("AssetReport.aspx page, Page_Load function", ex.Message);
            }
        }
    }

    /// <summary>
    /// Doubles each single quote so the value stays one quoted literal in the built SQL, for
    /// example O'Neil becomes O''Neil. A null input returns null, and concatenating null adds
    /// nothing, so it ends up as ''.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Rebuilds the state and city lists for the chosen region, then the sales representative list;
    /// the region list itself is untouched.
    /// </summary>
    protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {

            ddlState.Items.Clear();

            // Column prefixes come from ViewState because fillDropdown only ran on the first
            // request.
            strRegion = (string)ViewState["Region"];
            strState = (string)ViewState["State"];
            string state = genClass.getLabelName(strState);
            // Index 0 is the "Select ..." placeholder, so only a real region filters by REGIONID;
            // the placeholder lists every state.
            if (ddlRegion.SelectedIndex != 0)
            {
                ddlState.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strState + "id," + strState + " from postedtransactionwallbay where " + strState + " is not null and " + strState + "id !=" + "'" + "000000000000000" + "' and REGIONID='" + EscapeSql(ddlRegion.SelectedValue.ToString()) + "'" + " order by " + strState);
            }
            else
            {
                ddlState.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strState + "id," + strState + " from postedtransactionwallbay where " + strState + " is not null and " + strState + "id !=" + "'" + "000000000000000" + "'" + " order by " + strState);
            }
            // Binding expects the query to return columns named StateId and State.
            ddlState.DataValueField = "StateId";
            ddlState.DataTextField = "State";
            ddlState.DataBind();

            ListItem item;

            // Placeholder text is "Select " plus the label with its last character dropped. An
            // empty label would make Remove throw, and the catch below logs it.
            item = new ListItem("Select " + state.Remove(state.Length - 1));
            ddlState.Items.Insert(0, item);
            // Cities are reloaded by region only, because any earlier state choice is lost when
            // the state list is rebuilt above.
            ddlCity.Items.Clear();

            strCity = (string)ViewState["City"];
            string city = genClass.getLabelName(strCity);
            if (ddlRegion.SelectedIndex != 0)
            {
                ddlCity.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strCity + "id," + strCity + " from postedtransactionwallbay where " + strCity + " is not null and " + strCity + "id !=" + "'" + "000000000000000" + "' and REGIONID='" + EscapeSql(ddlRegion.SelectedValue.ToString()) + "'" + "  order by " + strCity);
            }
            else
            {
                ddlCity.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strCity + "id," + strCity + " from postedtransactionwallbay where " + strCity + " is not null and " + strCity + "id !=" + "'" + "000000000000000" + "'" + " order by " + strCity);
            }
            ddlCity.DataValueField = "CityId";
            ddlCity.DataTextField = "City";
            ddlCity.DataBind();

            item = new ListItem("Select " + city.Remove(city.Length - 1));
            ddlCity.Items.Insert(0, item);

            // Joins representative assignments to customers and then to the area master on AREAID,
            // listing each UserId and name pair once.
            strSqlQuery = "select distinct cds.UserId as id, cds.Salesman as Name from customerdivisionsalesman cds,pcustomer pc,AreaLevelMaster alm where cds.CustomerId=pc.customerId and pc.AREAID=alm.AREAID";
            if (ddlRegion.SelectedIndex > 0)
            {
                // The filter column is the region prefix plus Id. For example, a prefix of Region
                // gives alm.RegionId='value'.
                strSqlQuery += " and alm." + strRegion + "Id='" + EscapeSql(ddlRegion.SelectedValue.ToString()) + "'";
            }

            strSqlQuery += " order by cds.Salesman";

            ddlSalesman.DataSource = genClass.FillCombo(connectionString, "", strSqlQuery);
            ddlSalesman.DataTextField = "Name";
            ddlSalesman.DataValueField = "id";
            ddlSalesman.DataBind();
            // A placeholder is added only when two or more names come back. A lone name stays at
            // index 0, which btnGo reads as no selection.
            if (ddlSalesman.Items.Count > 1)
            {
                ddlSalesman.Items.Insert(0, "Select Sales Representative");
            }


        }

        catch (Exception ex)
        {
            export.WriteToLog("AssetReport.aspx page, ddlRegion_SelectedIndexChanged function", ex.Message);
        }

    }

    /// <summary>
    /// Narrows cities to the chosen state and representatives to the chosen region and state; the
    /// region and state lists keep their selections.
    /// </summary>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {

        try
        {
            ddlCity.Items.Clear();

            strRegion = (string)ViewState["Region"];
            strState = (string)ViewState["State"];
            strCity = (string)ViewState["City"];
            string city = genClass.getLabelName(strCity);
            // The placeholder at index 0 lists every city instead of filtering by StateId.
            if (ddlState.SelectedIndex != 0)
            {
                ddlCity.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strCity + "id," + strCity + " from postedtransactionwallbay where " + strCity + " is not null and " + strCity + "id !=" + "'" + "000000000000000" + "' and StateId='" + EscapeSql(ddlState.SelectedValue.ToString()) + "'" + " order by " + strCity);
            }
            else
            {
                ddlCity.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strCity + "id," + strCity + " from postedtransactionwallbay where " + strCity + " is not null and " + strCity + "id !=" + "'" + "000000000000000" + "'" + " order by " + strCity);
            }
            ddlCity.DataValueField = "CityId";
            ddlCity.DataTextField = "City";
            ddlCity.DataBind();
            ListItem item;
            item = new ListItem("Select " + city.Remove(city.Length - 1));
            ddlCity.Items.Insert(0, item);
            strSqlQuery = "select distinct cds.UserId as id, cds.Salesman as Name from customerdivisionsalesman cds,pcustomer pc,AreaLevelMaster alm where cds.CustomerId=pc.customerId and pc.AREAID=alm.AREAID";
            if (ddlRegion.SelectedIndex > 0)
            {
                strSqlQuery += " and alm." + strRegion + "Id='" + EscapeSql(ddlRegion.SelectedValue.ToString()) + "'";
            }
            // The region and state conditions are both added when chosen, so a representative must
            // match both levels.
            if (ddlState.SelectedIndex > 0)
            {
                strSqlQuery += " and alm." + strState + "Id='" + EscapeSql(ddlState.SelectedValue.ToString()) + "'";
            }

            strSqlQuery += " order by cds.Salesman";

            ddlSalesman.DataSource = genClass.FillCombo(connectionString, "", strSqlQuery);
            ddlSalesman.DataTextField = "Name";
            ddlSalesman.DataValueField = "id";
            ddlSalesman.DataBind();
            if (ddlSalesman.Items.Count > 1)
            {
                ddlSalesman.Items.Insert(0, "Select Sales Representative");
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("AssetReport.aspx page, ddlState_SelectedIndexChanged function", ex.Message);
        }

    }

    /// <summary>
    /// Only the representative list changes here; the region, state and city lists keep their items
    /// and selections.
    /// </summary>
    protected void ddlCity_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            strRegion = (string)ViewState["Region"];
            strState = (string)ViewState["State"];
            strCity = (string)ViewState["City"];
            // Each chosen level adds one more condition, so the list narrows as region, state and
            // city are set.
            strSqlQuery = "select distinct cds.UserId as id, cds.Salesman as Name from customerdivisionsalesman cds,pcustomer pc,AreaLevelMaster alm where cds.CustomerId=pc.customerId and pc.AREAID=alm.AREAID";
            if (ddlRegion.SelectedIndex > 0)
            {
                strSqlQuery += " and alm." + strRegion + "Id='" + EscapeSql(ddlRegion.SelectedValue.ToString()) + "'";
            }
            if (ddlState.SelectedIndex > 0)
            {
                strSqlQuery += " and alm." + strState + "Id='" + EscapeSql(ddlState.SelectedValue.ToString()) + "'";
            }
            if (ddlCity.SelectedIndex > 0)
            {
                strSqlQuery += " and alm." + strCity + "Id='" + EscapeSql(ddlCity.SelectedValue.ToString()) + "'";
            }
            strSqlQuery += " order by cds.Salesman";
            ddlSalesman.DataSource = genClass.FillCombo(connectionString, "", strSqlQuery);
            ddlSalesman.DataTextField = "Name";
            ddlSalesman.DataValueField = "id";
            ddlSalesman.DataBind();
            if (ddlSalesman.Items.Count > 1)
            {
                ddlSalesman.Items.Insert(0, "Select Sales Representative");
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("AssetReport.aspx page, ddlCity_SelectedIndexChanged function", ex.Message);
        }
    }

    /// <summary>
    /// Hides the "Select Group By" prompt that btnGo shows when no grouping was chosen.
    /// </summary>
    protected void ddlGroupBy_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblMsg.Visible = false;
    }

    protected void btnInstallationListing_Click(object sender, EventArgs e)
    {

        // The report number persists in the hidden field across postbacks and is read by btnGo and
        // btnExport.
        AssetReportId.Value = "1";
        ddlGroupBy.Visible = false;
        ddlAssetType.Visible = false;
        ResetAll();
        idAllocation.Visible = true;
        dgAssetReport.Visible = false;
        // The page index is reset so the next bind starts at the first page.
        dgAssetReport.PageIndex = 0;


    }

    protected void btnAssetValuation_Click(object sender, EventArgs e)
    {
        AssetReportId.Value = "2";
        ddlGroupBy.Visible = true;
        ddlAssetType.Visible = false;
        ResetAll();
        // The Executive option is removed after ResetAll because fillDropdown adds it back;
        // swapping the two calls would leave it in the list.
        ddlGroupBy.Items.Remove(ddlGroupBy.Items.FindByValue("SALESMAN"));
        idAllocation.Visible = true;
        dgAssetReport.Visible = false;
        dgAssetReport.PageIndex = 0;
    }

    protected void btnPayout_Click(object sender, EventArgs e)
    {

        AssetReportId.Value = "3";
        ResetAll();
        ddlGroupBy.Items.Remove(ddlGroupBy.Items.FindByValue("SALESMAN"));
        ddlGroupBy.Visible = true;
        ddlAssetType.Visible = false;
        idAllocation.Visible = true;
        dgAssetReport.Visible = false;
        dgAssetReport.PageIndex = 0;

    }

    protected void btnContractAnalysis_Click(object sender, EventArgs e)
    {

        // btnGo does not require a group-by for report 4, so the hidden picker's empty choice is
        // sent as is.
        AssetReportId.Value = "4";
        ResetAll();
        ddlGroupBy.Items.Remove(ddlGroupBy.Items.FindByValue("SALESMAN"));
        ddlGroupBy.Visible = false;
        ddlAssetType.Visible = false;
        idAllocation.Visible = true;
        dgAssetReport.Visible = false;
        dgAssetReport.PageIndex = 0;


    }

    /// <summary>
    /// Report 5 is the only group-by report that keeps the Executive option.
    /// </summary>
    protected void btnAssetVerification_Click(object sender, EventArgs e)
    {
        AssetReportId.Value = "5";
        ResetAll();
        ddlGroupBy.Visible = true;
        ddlAssetType.Visible = false;
        idAllocation.Visible = true;
        dgAssetReport.Visible = false;
        dgAssetReport.PageIndex = 0;


    }

    /// <summary>
    /// Report 6 shows the asset type picker, which fillDropdown preselects to WallBay.
    /// </summary>
    protected void btnAssetMJP_Click(object sender, EventArgs e)
    {
        AssetReportId.Value = "6";
        ResetAll();
        ddlGroupBy.Visible = false;
        ddlAssetType.Visible = true;
        idAllocation.Visible = true;
        dgAssetReport.Visible = false;
        dgAssetReport.PageIndex = 0;


    }

    /// <summary>
    /// Validates the group-by, runs the report procedure, binds the grid and caches the result for
    /// paging and export.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {

        try
        {

            lblMsg.Visible = false;
            lblErrorMsg.Visible = false;
            lblErrorMsg.Text = string.Empty;
            string strReportId = AssetReportId.Value;
            string strRegionId = string.Empty;

            // Each list's index 0 is its placeholder and maps to an empty string, which the
            // procedure receives as ''.
            if (ddlRegion.SelectedIndex > 0)
            {
                strRegionId = ddlRegion.SelectedValue.ToString();
            }

            string strStateId = string.Empty;
            if (ddlState.SelectedIndex > 0)
            {
                strStateId = ddlState.SelectedValue.ToString();
            }


            string strCityId = string.Empty;
            if (ddlCity.SelectedIndex > 0)
            {
                strCityId = ddlCity.SelectedValue.ToString();
            }

            string strGroupBy = string.Empty;
            if (ddlGroupBy.SelectedIndex > 0)
            {
                strGroupBy = ddlGroupBy.SelectedValue.ToString();
            }

            string strWallBayId = string.Empty;
            if (ddlWallbayDesc.SelectedIndex > 0)
            {
                strWallBayId = ddlWallbayDesc.SelectedValue.ToString();
            }

            string strExecutiveId = string.Empty;
            if (ddlSalesman.SelectedIndex > 0)
            {
                strExecutiveId = ddlSalesman.SelectedValue.ToString();
            }

            string strAsset = string.Empty;
            // The asset type's display text is sent, not its value; the placeholder sends "All
            // AssetType".
            strAsset = ddlAssetType.SelectedItem.ToString();

            string strFromDate = txtFromDate.Text;
            string strToDate = txtToDate.Text;

            // A group-by is required for every report except 1, 4 and 6. For example, report 2
            // with the placeholder selected stops here and shows the prompt.
            if (AssetReportId.Value != "1" && string.IsNullOrEmpty(strGroupBy) && AssetReportId.Value != "6" && AssetReportId.Value != "4")
            {
                lblMsg.Text = "Select Group By";
                lblMsg.Visible = true;
                dgAssetReport.Visible = false;


            }
            else
            {

                string query;

                // The argument order must match the procedure's parameters: user id, region,
                // state, city, from date, to date, wall bay, group by, report number, executive,
                // asset type. The dates are passed as typed text.
                query =
              "exec prWallBayAssetReports '" +
              EscapeSql((string)Session["UserId"]) + "','" +
              EscapeSql(strRegionId) + "','" +
              EscapeSql(strStateId) + "','" +
              EscapeSql(strCityId) + "','" +
              EscapeSql(strFromDate) + "','" +
              EscapeSql(strToDate) + "','" +
              EscapeSql(strWallBayId) + "','" +
              EscapeSql(strGroupBy) + "','" +
              EscapeSql(strReportId) + "','" +
              EscapeSql(strExecutiveId) + "','" + EscapeSql(strAsset) + "'";
                dsAssets = genClass.ExecuteSQL(connectionString, query);
                // Reset before binding so a new result never opens on a page number left from an
                // earlier run.
                dgAssetReport.PageIndex = 0;
                if (dsAssets.Tables.Count > 0)
                {
                    dgAssetReport.DataSource = dsAssets;
                    // Each successful run replaces the cached dataset used by paging and export.
                    Session["dgAssetReport"] = dsAssets;
                    dgAssetReport.DataBind();
                    dgAssetReport.Visible = true;

                    // A first table with no rows still binds and shows the grid, then the message
                    // is added.
                    if (dsAssets.Tables[0].Rows.Count == 0)
                    {
                        lblErrorMsg.Visible = true;
                        lblErrorMsg.Text = "Data not found.";
                    }
                }
                else
                {
                    lblErrorMsg.Text = "Data not found.";
                }


            }



        }
        catch (Exception ex)
        {
            export.WriteToLog("AssetReport.aspx page, btnGo_Click function", ex.Message);
        }

    }

    /// <summary>
    /// Writes the last cached report as an HTML table into an .xls file and opens it in a new
    /// browser window.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {

        GenClass clsGen = new GenClass();
        // The value is null when no report has run in this session, and then nothing happens.
        DataSet ds = (DataSet)Session["dgAssetReport"];
        string fileName = string.Empty;
        try
        {
            if (ds != null)
            {
                // Only the first table of the dataset is exported.
                string empHtml = ConvertDataTableToHTML(ds.Tables[0]);
                string strReportId = AssetReportId.Value.ToString();

                // The report number picks the file name part; any other value leaves it empty,
                // giving a name like User__timestamp.xls.
                if (strReportId == "1")
                {
                    fileName = "InstallationListing";
                }
                else if (strReportId == "2")
                {
                    fileName = "AssetValuation";
                }
                else if (strReportId == "3")
                {
                    fileName = "Payout";
                }
                else if (strReportId == "4")
                {
                    fileName = "ContractAnalysis";
                }
                else if (strReportId == "5")
                {
                    fileName = "AssetVerification";
                }
                else if (strReportId == "6")
                {
                    fileName = "AssetMJP";
                }

                string outputpath = string.Empty;
                string str = string.Empty;
                // The name joins the user name, the report name and the current time as year,
                // abbreviated month, day, 12-hour hour, minutes and seconds. MapPath resolves it
                // relative to this page.
                string filepath = (string)Session["UserName"] + "_" + fileName + "_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                outputpath = Server.MapPath(filepath);
                // Deleted first because AppendText would otherwise add to an existing file with
                // the same name.
                if (System.IO.File.Exists(outputpath))
                {
                    System.IO.File.Delete(outputpath);
                }
                StringWriter stringWriter = new StringWriter();
                HtmlTextWriter htmltextwrtter = new HtmlTextWriter(stringWriter);
                StreamWriter sw = System.IO.File.AppendText(outputpath);
                sw.WriteLine(empHtml);
                sw.Close();

                // Session IsExcel must hold True or False text. A missing value throws, and the
                // catch logs it after the file was already written.
                bool IsExcel = System.Convert.ToBoolean(Session["IsExcel"].ToString());
                if (IsExcel)
                    clsGen.SaveAsExcel(outputpath);

                // The script opens the file in a named window; the key check keeps it from being
                // registered twice in one response.
                str = "<script language=JavaScript>window.open('" + filepath + "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str);
                }
            }
        }
        catch (Exception ex)
        {
            // Logs the inner exception's message when there is one, otherwise the outer message.
            export.WriteToLog("AssetReport.aspx page, btnExport_Click function", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
    }

    /// <summary>
    /// Emits a header row of column names, then one row per data row. Each cell uses ToString, so
    /// DBNull gives an empty cell, and text is written without encoding. Two columns and three rows
    /// give four tr elements of two cells each.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        sb.Append("<tr>");
        for (int j = 0; j < dt.Columns.Count; j++)
        {
            sb.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + dt.Columns[j].ColumnName + "</td>");
        }
        sb.Append("</tr>");

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            sb.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                sb.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");

            }

            sb.Append("</tr>");
        }
        sb.Append("</table>");
        return sb.ToString();
    }

    /// <summary>
    /// Rebinds from the Session copy so paging does not rerun the procedure. If the session value
    /// is gone, the index changes but the grid is not rebound.
    /// </summary>
    protected void dgAssetReport_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        dgAssetReport.PageIndex = e.NewPageIndex;
        DataSet ds = new DataSet();
        if (Session["dgAssetReport"] != null)
        {
            ds = (DataSet)Session["dgAssetReport"];

            dgAssetReport.DataSource = ds;
            dgAssetReport.DataBind();

        }
    }

    /// <summary>
    /// Clears the dates and error text and refills every list, which drops all filter choices.
    /// </summary>
    private void ResetAll()
    {

        txtFromDate.Text = string.Empty;
        txtToDate.Text = string.Empty;
        lblErrorMsg.Text = string.Empty;

        fillDropdown();
        // fillDropdown inserts its placeholder without clearing, so clearing first leaves exactly
        // one placeholder after repeated resets.
        ddlSalesman.Items.Clear();
        ddlSalesman.Items.Insert(0, "Select Sales Representative");
    }

    /// <summary>
    /// Reads the three level names from settings, stores each in ViewState and uses it as both
    /// column prefix and label source, then binds every filter list.
    /// </summary>
    private void fillDropdown()
    {
        // The first value the query returns becomes the region column prefix that the queries
        // below concatenate.
        query = "select dbo.fn_titlecase(AreaLevelsequence.levelname) from settings,AreaLevelsequence where id = 'AssetRegionSequence' and settings.name=AreaLevelsequence.seqno";
        strRegion = genClass.ReturnScaler(connectionString, query);
        ViewState["Region"] = strRegion;
        strRegionname = genClass.getLabelName(strRegion);
        query = "select distinct " + strRegion + "id," + strRegion + " from postedtransactionwallbay where " + strRegion + " is not null and " + strRegion + "id !=" + "'" + "000000000000000" + "' order by " + strRegion;
        ddlRegion.DataSource = genClass.FillCombo(connectionString, "", query);
        // Binding expects the query to return columns named Regionid and Region.
        ddlRegion.DataValueField = "Regionid";
        ddlRegion.DataTextField = "Region";
        ddlRegion.DataBind();

        ListItem li;

        li = new ListItem("Select " + strRegionname.Remove(strRegionname.Length - 1));
        ddlRegion.Items.Insert(0, li);

        query = "select dbo.fn_titlecase(AreaLevelsequence.levelname) from settings,AreaLevelsequence where id = 'AssetCitySequence' and settings.name=AreaLevelsequence.seqno";
        strCity = genClass.ReturnScaler(connectionString, query);
        ViewState["City"] = strCity;
        strCityName = genClass.getLabelName(strCity);

        query = "select distinct " + strCity + "id," + strCity + " from postedtransactionwallbay where " + strCity + " is not null and " + strCity + "id !=" + "'" + "000000000000000" + "' order by " + strCity;
        ddlCity.DataSource = genClass.FillCombo(connectionString, "", query);
        ddlCity.DataValueField = "CityId";
        ddlCity.DataTextField = "City";
        ddlCity.DataBind();

        ListItem li1;

        li1 = new ListItem("Select " + strCityName.Remove(strCityName.Length - 1));
        ddlCity.Items.Insert(0, li1);

        query = "select dbo.fn_titlecase(AreaLevelsequence.levelname) from settings,AreaLevelsequence where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno";
        strState = genClass.ReturnScaler(connectionString, query);
        ViewState["State"] = strState;
        strStateName = genClass.getLabelName(strState);
        query = "select distinct " + strState + "id," + strState + " from postedtransactionwallbay where " + strState + " is not null and " + strState + "id !=" + "'" + "000000000000000" + "' order by " + strState;
        ddlState.DataSource = genClass.FillCombo(connectionString, "", query);
        ddlState.DataValueField = "StateId";
        ddlState.DataTextField = "State";
        ddlState.DataBind();

        ListItem li2;

        li2 = new ListItem("Select " + strStateName.Remove(strStateName.Length - 1));
        ddlState.Items.Insert(0, li2);


        // Builds one row per level, with the trimmed label as Name and the column prefix as Id,
        // plus EXECUTIVE with Id SALESMAN. UNION drops duplicate rows and does not fix an order.
        query = "select  '" + strRegionname.Remove(strRegionname.Length - 1) + "' as Name," + "'" + strRegion + "'" + " as Id" +
                " union " +
                " select '" + strStateName.Remove(strStateName.Length - 1) + "' as Name," + "'" + strState + "'" + " as Id" +
                " union " +
                " select '" + strCityName.Remove(strCityName.Length - 1) + "' as Name," + "'" + strCity + "'" + " as Id" +
                " union" + " select 'EXECUTIVE' as name, 'SALESMAN' as Id  ";
        ddlGroupBy.DataSource = genClass.FillCombo(connectionString, "", query);
        ddlGroupBy.DataValueField = "Id";
        ddlGroupBy.DataTextField = "Name";
        ddlGroupBy.DataBind();

        ListItem li3;

        li3 = new ListItem("Select Group By");
        ddlGroupBy.Items.Insert(0, li3);
        // Each classification value serves as both id and text; the "All" placeholder at index 0
        // makes btnGo send an empty wall bay.
        query = "select distinct ClassificationValue as id,ClassificationValue  as name from AssetDetails where ClassificationID in(select id from subgroupmaster where name ='WallBayDescription') order by ClassificationValue ";
        DataSet ds = genClass.FillCombo(connectionString, "WallBayDescription", query);
        ddlWallbayDesc.DataSource = ds;
        ddlWallbayDesc.DataTextField = "Name";
        ddlWallbayDesc.DataValueField = "ID";
        ddlWallbayDesc.DataBind();

        ListItem li4;

        li4 = new ListItem("All");
        ddlWallbayDesc.Items.Insert(0, li4);

        query = "select distinct id, name from Subgroupmaster where groupid = 'AssetType' order by name ";
        DataSet ds1 = genClass.FillCombo(connectionString, "WallBayDescription", query);
        ddlAssetType.DataSource = ds1;
        ddlAssetType.DataTextField = "Name";
        ddlAssetType.DataValueField = "ID";
        ddlAssetType.DataBind();

        ListItem li5;
        li5 = new ListItem("All AssetType");
        ddlAssetType.Items.Insert(0, li5);
        // An item whose text is exactly WallBay is required; FindByText returns null otherwise,
        // and setting Selected then throws.
        ddlAssetType.Items.FindByText("WallBay").Selected = true;
        // Added without clearing, so ResetAll clears the list first to avoid a second placeholder.
        ddlSalesman.Items.Insert(0, "Select Sales Representative");
    }
}

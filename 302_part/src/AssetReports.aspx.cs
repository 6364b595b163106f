/*
 * Builds six asset reports from one stored procedure and shows them in a paged grid that can be
 * exported. fillDropdown reads which area levels act as region, state and city, fills the filter
 * lists and saves those level names in ViewState, where the cascading list handlers read them on
 * later postbacks. A report button stores its number in the AssetReportId hidden field and resets
 * the filters. btnGo then sends that number with the filters to prWallBayAssetReports and keeps
 * the result in Session, where paging and export read it back. Export writes the first result
 * table as an HTML table to a .xls file and opens that file in a new browser window.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.IO;
using System.Data.OleDb;
using System.Web.UI.WebControls.Expressions;
using Excel;
using System.Text;
using System.Runtime.InteropServices;
/// <summary>
/// Module         : AssetReport
/// Purpose        : For creating Asset Reports
/// </summary>
public partial class AssetReports : System.Web.UI.Page
{
    #region Variable Declaration.
    GenClass genClass = new GenClass();
    Export export = new Export();
    string strLoginId = string.Empty;
    string strUserAreaId = string.Empty;
    string strCriteria = string.Empty;
    /// <summary>
    /// Area level names that are used as column names in the queries; fields start empty on every
    /// request, so the handlers reload them from ViewState.
    /// </summary>
    string strRegion = string.Empty;
    string strState = string.Empty;
    string strCity = string.Empty;
    string strSqlQuery = string.Empty;
    /// <summary>
    /// Read from app settings once per page instance and passed to every GenClass call.
    /// </summary>
    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

    DataSet dsAssets = new DataSet();
    string query = string.Empty;
    DataTable dtCriteraList = new DataTable();
    string strRegionname = string.Empty;
    string strCityName = string.Empty;
    string strStateName = string.Empty;
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request; a missing session entry casts to null.
        strLoginId = (string)(Session["LoginId"]);
        strUserAreaId = (string)(Session["UserAreaID"]);

        // Filter lists are built only on the first request; on postbacks the lists keep their
        // items through view state.
        if (!this.Page.IsPostBack)
        {
            try
            {
                //To hide the filter area
                idAllocation.Visible = false;
                //Filling Requirement Filter region.
                fillDropdown();
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the page renders with whatever lists were filled
                // before the failure.
                export.WriteToLog("AssetReport.aspx page, Page_Load function", ex.Message);
            }
        }
    }

    #region Events


    /// <summary>
    /// Rebuilds the state and city lists for the chosen region and narrows the salesman list to
    /// customers in that region; choosing the placeholder at index 0 reloads the unfiltered state
    /// and city lists.
    /// </summary>
    protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            ddlState.Items.Clear();
            // Level names come from ViewState because fillDropdown set them on an earlier request
            // and fields are reset on each postback.
            strRegion = (string)ViewState["Region"];
            strState = (string)ViewState["State"];
            string State = genClass.getLabelName(strState);
            if (ddlRegion.SelectedIndex != 0)
            {
                // The level name is pasted in as a column name, so a level "State" gives the
                // columns Stateid and State; only the selected value is escaped, as a quoted
                // literal.
                ddlState.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strState + "id," + strState + " from postedtransactionwallbay where " + strState + " is not null and " + strState + "id !='000000000000000' and REGIONID='" + SqlEscape(ddlRegion.SelectedValue.ToString()) + "' order by " + strState);
            }
            else
            {
                ddlState.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strState + "id," + strState + " from postedtransactionwallbay where " + strState + " is not null and " + strState + "id !='000000000000000' order by " + strState);
            }
            // DataBind looks up the fixed names StateId and State, so the configured level name
            // must produce columns with these names.
            ddlState.DataValueField = "StateId";
            ddlState.DataTextField = "State";
            ddlState.DataBind();
            // Drops the last character of the label, so a label "States" gives "Select State"; an
            // empty label would make Remove throw, and the catch would log it.
            ListItem item = new ListItem("Select " + State.Remove(State.Length - 1));
            ddlState.Items.Insert(0, item);

            ddlCity.Items.Clear();
            strCity = (string)ViewState["City"];
            string City = genClass.getLabelName(strCity);
            if (ddlRegion.SelectedIndex != 0)
            {
                ddlCity.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strCity + "id," + strCity + " from postedtransactionwallbay where " + strCity + " is not null and " + strCity + "id !='000000000000000' and REGIONID='" + SqlEscape(ddlRegion.SelectedValue.ToString()) + "'  order by " + strCity);

            }
            else
            {
                ddlCity.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strCity + "id," + strCity + " from postedtransactionwallbay where " + strCity + " is not null and " + strCity + "id !='000000000000000' order by " + strCity);

            }
            ddlCity.DataValueField = "CityId";
            ddlCity.DataTextField = "City";
            ddlCity.DataBind();
            item = new ListItem("Select " + City.Remove(City.Length - 1));
            ddlCity.Items.Insert(0, item);


            // Salesmen are linked to areas through their customers: customerdivisionsalesman joins
            // pcustomer by customer, which joins AreaLevelMaster by area; distinct keeps a
            // salesman with many customers to one entry.
            strSqlQuery = "select distinct cds.UserId as id, cds.Salesman as Name from customerdivisionsalesman cds,pcustomer pc,AreaLevelMaster alm where cds.CustomerId=pc.customerId and pc.AREAID=alm.AREAID";

            if (ddlRegion.SelectedIndex > 0)
            {
                // The alm column is the level name plus Id, so a level named Region filters on
                // alm.RegionId.
                strSqlQuery = strSqlQuery + " and alm." + strRegion + "Id='" + SqlEscape(ddlRegion.SelectedValue.ToString()) + "'";
            }
            strSqlQuery = strSqlQuery + " order by cds.Salesman";
            ddlSalesman.DataSource = genClass.FillCombo(connectionString, "", strSqlQuery);
            ddlSalesman.DataTextField = "Name";
            ddlSalesman.DataValueField = "id";
            ddlSalesman.DataBind();

            // The placeholder is added only when more than one salesman comes back, so with
            // exactly one, that salesman sits at index 0.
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
    /// The same cascade one level down: the city list is narrowed to the chosen state, and salesmen
    /// are filtered by both region and state; the state placeholder reloads all cities.
    /// </summary>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            ddlCity.Items.Clear();
            strRegion = (string)ViewState["Region"];
            strState = (string)ViewState["State"];
            strCity = (string)ViewState["City"];
            string City = genClass.getLabelName(strCity);
            if (ddlState.SelectedIndex != 0)
            {
                // Filters on a column literally named StateId, not on the configured level name.
                ddlCity.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strCity + "id," + strCity + " from postedtransactionwallbay where " + strCity + " is not null and " + strCity + "id !='000000000000000' and StateId='" + SqlEscape(ddlState.SelectedValue.ToString()) + "' order by " + strCity);

            }
            else
            {
                ddlCity.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strCity + "id," + strCity + " from postedtransactionwallbay where " + strCity + " is not null and " + strCity + "id !='000000000000000' order by " + strCity);
            }
            ddlCity.DataValueField = "CityId";
            ddlCity.DataTextField = "City";
            ddlCity.DataBind();
            ListItem item = new ListItem("Select " + City.Remove(City.Length - 1));
            ddlCity.Items.Insert(0, item);

            //Filtering Salesman after state changed

            strSqlQuery = "select distinct cds.UserId as id, cds.Salesman as Name from customerdivisionsalesman cds,pcustomer pc,AreaLevelMaster alm where cds.CustomerId=pc.customerId and pc.AREAID=alm.AREAID";
            // Each condition is added only when its list is past the placeholder, so the
            // conditions combine with AND for whichever levels are chosen.
            if (ddlRegion.SelectedIndex > 0)
            {
                strSqlQuery = strSqlQuery + " and alm." + strRegion + "Id='" + SqlEscape(ddlRegion.SelectedValue.ToString()) + "'";
            }
            if (ddlState.SelectedIndex > 0)
            {
                strSqlQuery = strSqlQuery + " and alm." + strState + "Id='" + SqlEscape(ddlState.SelectedValue.ToString()) + "'";
            }
            strSqlQuery = strSqlQuery + " order by cds.Salesman";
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
    /// Only the salesman list depends on city, so only that list is rebuilt, filtered by every
    /// level currently chosen.
    /// </summary>
    protected void ddlCity_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            strRegion = (string)ViewState["Region"];
            strState = (string)ViewState["State"];
            strCity = (string)ViewState["City"];

            strSqlQuery = "select distinct cds.UserId as id, cds.Salesman as Name from customerdivisionsalesman cds,pcustomer pc,AreaLevelMaster alm where cds.CustomerId=pc.customerId and pc.AREAID=alm.AREAID";
            if (ddlRegion.SelectedIndex > 0)
            {
                strSqlQuery = strSqlQuery + " and alm." + strRegion + "Id='" + SqlEscape(ddlRegion.SelectedValue.ToString()) + "'";
            }
            if (ddlState.SelectedIndex > 0)
            {
                strSqlQuery = strSqlQuery + " and alm." + strState + "Id='" + SqlEscape(ddlState.SelectedValue.ToString()) + "'";
            }
            if (ddlCity.SelectedIndex > 0)
            {
                strSqlQuery = strSqlQuery + " and alm." + strCity + "Id='" + SqlEscape(ddlCity.SelectedValue.ToString()) + "'";
            }
            strSqlQuery = strSqlQuery + " order by cds.Salesman";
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
   

    protected void ddlGroupBy_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Hides the earlier "Select Group By" prompt once a choice is made.
        lblMsg.Visible = false;
    }

    /// <summary>
    /// Each report button stores its number, 1 to 6, in AssetReportId; btnGo passes it to the
    /// procedure and btnExport turns it into a file name. Report 1 hides Group By and asset type.
    /// </summary>
    protected void btnInstallationListing_Click(object sender, EventArgs e)
    {
        AssetReportId.Value = "1";
        ddlGroupBy.Visible = false;
        ddlAssetType.Visible = false;
        // ResetAll rebuilds all filter lists, so earlier choices are dropped before the filter
        // area is shown.
        ResetAll();
        idAllocation.Visible = true;
        dgAssetReport.Visible = false;
        // The grid stays hidden on page 0 until btnGo binds new data.
        dgAssetReport.PageIndex = 0;

    }

    protected void btnAssetValuation_Click(object sender, EventArgs e)
    {
        AssetReportId.Value = "2";
        ddlGroupBy.Visible = true;
        ddlAssetType.Visible = false;
        ResetAll();
        // Removal comes after ResetAll, since fillDropdown rebinds ddlGroupBy and would bring the
        // entry back.
        ddlGroupBy.Items.Remove("Executive");
        idAllocation.Visible = true;
        dgAssetReport.Visible = false;
        dgAssetReport.PageIndex = 0;
    }

    protected void btnPayout_Click(object sender, EventArgs e)
    {
        AssetReportId.Value = "3";
        ResetAll();
        ddlGroupBy.Items.Remove("Executive");
        ddlGroupBy.Visible = true;
        ddlAssetType.Visible = false;
        idAllocation.Visible = true;
        dgAssetReport.Visible = false;
        dgAssetReport.PageIndex = 0;
    }

    protected void btnContractAnalysis_Click(object sender, EventArgs e)
    {
        AssetReportId.Value = "4";
        ResetAll();
        ddlGroupBy.Items.Remove("Executive");
        ddlGroupBy.Visible = false;
        ddlAssetType.Visible = false;
        idAllocation.Visible = true;
        dgAssetReport.Visible = false;
        dgAssetReport.PageIndex = 0;
    }

    protected void btnAssetVerification_Click(object sender, EventArgs e)
    {
        // Report 5 does not remove the Executive entry from Group By, unlike reports 2, 3 and 4.
        AssetReportId.Value = "5";
        ResetAll();
        ddlGroupBy.Visible = true;
        ddlAssetType.Visible = false;
        idAllocation.Visible = true;
        dgAssetReport.Visible = false;
        dgAssetReport.PageIndex = 0;
    }

    protected void btnAssetMJP_Click(object sender, EventArgs e)
    {
        AssetReportId.Value = "6";
        ResetAll();
        ddlGroupBy.Visible = false;
        // Report 6 is the only report that shows the asset type list.
        ddlAssetType.Visible = true;
        idAllocation.Visible = true;
        dgAssetReport.Visible = false;
        dgAssetReport.PageIndex = 0;
    }

    /// <summary>
    /// Collects the filters, checks Group By, runs the report procedure and binds its result to the
    /// grid, saving the DataSet in Session for paging and export.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            lblMsg.Visible = false;
            lblErrorMsg.Visible = false;
            lblErrorMsg.Text = string.Empty;

            string AssetReportIdValue = AssetReportId.Value;
            string DivisionIdValue = string.Empty;
            // Index 0 is each list's placeholder, so the value stays empty when it is chosen. The
            // region goes into DivisionIdValue, the state into CustomerIdValue and the city into
            // BrandIdValue, while Region holds the Group By value.
            if (ddlRegion.SelectedIndex > 0)
            {
                DivisionIdValue = ddlRegion.SelectedValue.ToString();
            }
            string CustomerIdValue = string.Empty;
            if (ddlState.SelectedIndex > 0)
            {
                CustomerIdValue = ddlState.SelectedValue.ToString();
            }

            string BrandIdValue = string.Empty;
            if (ddlCity.SelectedIndex > 0)
            {
                BrandIdValue = ddlCity.SelectedValue.ToString();
            }
            string Region = string.Empty;
            if (ddlGroupBy.SelectedIndex > 0)
            {
                Region = ddlGroupBy.SelectedValue.ToString();
            }
            string WallbayDesc = string.Empty;
            if (ddlWallbayDesc.SelectedIndex > 0)
            {
                WallbayDesc = ddlWallbayDesc.SelectedValue.ToString();
            }
            string SalesmanId = string.Empty;
            if (ddlSalesman.SelectedIndex > 0)
            {
                SalesmanId = ddlSalesman.SelectedValue.ToString();
            }
            string assetType = string.Empty;
            // Asset type is passed by its text, not its value, so the placeholder sends "All
            // AssetType".
            assetType = ddlAssetType.SelectedItem.ToString();
            string fromDate = txtFromDate.Text;
            string toDate = txtToDate.Text;



            // Group By is required except for reports 1, 4 and 6, where the list is hidden; an
            // unset AssetReportId also falls into the branch that asks for it.
            if (AssetReportId.Value != "1" && string.IsNullOrEmpty(Region) && AssetReportId.Value != "6" && AssetReportId.Value != "4")
            {
                lblMsg.Text = "Select Group By";
                lblMsg.Visible = true;
                dgAssetReport.Visible = false;
            }
            else
            {
                // Eleven arguments go in fixed order as quoted, escaped literals, so the
                // procedure's parameter order must match; the dates are passed as the raw text of
                // the boxes.
                string SqlCommand = "exec prWallBayAssetReports '" + SqlEscape((string)Session["UserId"]) + "','" + SqlEscape(DivisionIdValue) + "','" + SqlEscape(CustomerIdValue) + "','" + SqlEscape(BrandIdValue) + "','" + SqlEscape(fromDate) + "','" + SqlEscape(toDate) + "','" + SqlEscape(WallbayDesc) + "','" + SqlEscape(Region) + "','" + SqlEscape(AssetReportIdValue) + "','" + SqlEscape(SalesmanId) + "','" + SqlEscape(assetType) + "'";
                DataSet dsRSR = genClass.ExecuteSQL(connectionString, SqlCommand);
                dgAssetReport.PageIndex = 0;
                // A result with no tables shows the message and leaves the grid hidden; a table
                // with no rows is still bound and shown alongside the message.
                if (dsRSR.Tables.Count > 0)
                {
                    dgAssetReport.DataSource = dsRSR;
                    Session["dgAssetReport"] = dsRSR;
                    dgAssetReport.DataBind();
                    dgAssetReport.Visible = true;
                    if (dsRSR.Tables[0].Rows.Count == 0)
                    {
                        lblErrorMsg.Visible = true;
                        lblErrorMsg.Text = "Data not found.";
                    }
                }
                else
                {
                    lblErrorMsg.Visible = true;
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
    /// Rebuilds the export from Session rather than from the grid, so it covers every row of the
    /// latest btnGo result across all pages.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {

        GenClass g = new GenClass();
        DataSet dsResult = (DataSet)Session["dgAssetReport"];
        string excelName = string.Empty;

        try
        {
            // With no stored result (no report run yet, or the session lost), nothing happens.
            if (dsResult != null)
            {
                string HTMLContent = ConvertDataTableToHTML(dsResult.Tables[0]);

                string reportId = AssetReportId.Value.ToString();

                // AssetReportId picks the report part of the name; any other value leaves it
                // empty.
                if (reportId == "1")
                { excelName = "InstallationListing"; }
                else if (reportId == "2")
                { excelName = "AssetValuation"; }
                else if (reportId == "3")
                { excelName = "Payout"; }
                else if (reportId == "4")
                { excelName = "ContractAnalysis"; }
                else if (reportId == "5")
                { excelName = "AssetVerification"; }
                else if (reportId == "6")
                { excelName = "AssetMJP"; }


                string excelFilename = string.Empty, FilePath = string.Empty, sjssc = string.Empty;
                // The name is user name, report name and a timestamp in yyyyMMMddhhmmss format,
                // where hh is the 12-hour hour.
                excelFilename = (string)(Session["UserName"]) + "_" + excelName + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                // MapPath puts the file beside this page, so the browser can later fetch it by the
                // same relative name.
                FilePath = Server.MapPath(excelFilename);

                // AppendText would add to an existing file, so a file with the same name is
                // removed first.
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }

                StreamWriter filewriter = File.AppendText(FilePath);
                filewriter.WriteLine(HTMLContent);
                filewriter.Close();
                // Session["IsExcel"] must be set; if it is missing, ToString throws and the catch
                // logs it after the HTML file has already been written.
                bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (isExcel)
                {
                    //General class function to create excel from filepath box
                    g.SaveAsExcel(FilePath);
                }
                //for opening window after creating Excel
                sjssc = "<script language=JavaScript>window.open('" + excelFilename + "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The key "clientScript" lets only one such script be registered per response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sjssc);
                }
            }
        }
        catch (Exception ex)
        {
            // Logs the inner exception's message when there is one, else the exception's own
            // message.
            export.WriteToLog("AssetReport.aspx page, btnExport_Click function", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Turns a table into HTML: one bold header row of column names, then one row per data row with
    /// each cell's ToString text, so a DBNull gives an empty cell. An empty table yields only the
    /// header row.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {

        StringBuilder sb = new StringBuilder();
        sb.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");

        sb.Append("<tr>");
        for (int i = 0; i < dt.Columns.Count; i++)
        {
            sb.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + dt.Columns[i].ColumnName + "</td>");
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
    /// Paging rebinds from the DataSet in Session instead of rerunning the procedure; if the
    /// DataSet is gone, only the page index changes and the grid is not rebound.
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

    #endregion

    #region Methods

    /// <summary>
    /// Doubles each single quote so the value can sit inside a single-quoted SQL literal, so it's
    /// becomes it''s; null stays null and concatenates as empty text.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Clears the dates and the message, rebuilds the lists, then clears salesmen. fillDropdown has
    /// already inserted a placeholder, so clearing and inserting again leaves exactly one
    /// placeholder and drops any salesmen loaded for earlier filters.
    /// </summary>
    private void ResetAll()
    {
        txtFromDate.Text = string.Empty;
        txtToDate.Text = string.Empty;
        lblErrorMsg.Text = string.Empty;
        fillDropdown();
        ddlSalesman.Items.Clear();
        ddlSalesman.Items.Insert(0, "Select Sales Representative");
    }

    /// <summary>
    /// Reads from settings which area level acts as region, city and state, loads each list from
    /// postedtransactionwallbay, and builds the Group By, wall bay and asset type lists. The three
    /// level names go to ViewState for the change handlers. The Group By query needs all three
    /// names and labels, so it must run after them.
    /// </summary>
    private void fillDropdown()
    {
        query = "select dbo.fn_titlecase(AreaLevelsequence.levelname) from settings,AreaLevelsequence where id = 'AssetRegionSequence' and settings.name=AreaLevelsequence.seqno";
        // ReturnScaler gives the title-cased level name, which becomes a column name in every
        // later query.
        strRegion = genClass.ReturnScaler(connectionString, query);
        ViewState["Region"] = strRegion;
        strRegionname = genClass.getLabelName(strRegion);

        query = "select distinct " + strRegion + "id," + strRegion + " from postedtransactionwallbay where " + strRegion + " is not null and " + strRegion + "id !='000000000000000' order by " + strRegion;
        ddlRegion.DataSource = genClass.FillCombo(connectionString, "", query);
        ddlRegion.DataValueField = "Regionid";
        ddlRegion.DataTextField = "Region";
        ddlRegion.DataBind();
        // The label minus its last character forms the prompt, as in the change handlers.
        ListItem item = new ListItem("Select " + strRegionname.Remove(strRegionname.Length - 1));
        ddlRegion.Items.Insert(0, item);

        query = "select dbo.fn_titlecase(AreaLevelsequence.levelname) from settings,AreaLevelsequence where id = 'AssetCitySequence' and settings.name=AreaLevelsequence.seqno";
        strCity = genClass.ReturnScaler(connectionString, query);
        ViewState["City"] = strCity;
        strCityName = genClass.getLabelName(strCity);
        query = "select distinct " + strCity + "id," + strCity + " from postedtransactionwallbay where " + strCity + " is not null and " + strCity + "id !='000000000000000' order by " + strCity;
        ddlCity.DataSource = genClass.FillCombo(connectionString, "", query);
        ddlCity.DataValueField = "CityId";
        ddlCity.DataTextField = "City";
        ddlCity.DataBind();
        item = new ListItem("Select " + strCityName.Remove(strCityName.Length - 1));
        ddlCity.Items.Insert(0, item);

        query = "select dbo.fn_titlecase(AreaLevelsequence.levelname) from settings,AreaLevelsequence where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno";
        strState = genClass.ReturnScaler(connectionString, query);
        ViewState["State"] = strState;
        strStateName = genClass.getLabelName(strState);

        query = "select distinct " + strState + "id," + strState + " from postedtransactionwallbay where " + strState + " is not null and " + strState + "id !='000000000000000' order by " + strState;
        ddlState.DataSource = genClass.FillCombo(connectionString, "", query);
        ddlState.DataValueField = "StateId";
        ddlState.DataTextField = "State";
        ddlState.DataBind();
        item = new ListItem("Select " + strStateName.Remove(strStateName.Length - 1));
        ddlState.Items.Insert(0, item);

        // Group By gets one row per level, with the display label as Name and the column name as
        // Id, plus EXECUTIVE mapped to SALESMAN; UNION also drops duplicate rows and sets no row
        // order.
        query = "select  '" + strRegionname.Remove(strRegionname.Length - 1) + "' as Name,'" + strRegion + "' as Id union " +
     " select '" + strStateName.Remove(strStateName.Length - 1) + "' as Name,'" + strState + "' as Id union " +
      " select '" + strCityName.Remove(strCityName.Length - 1) + "' as Name,'" + strCity + "' as Id union" +
     " select 'EXECUTIVE' as name, 'SALESMAN' as Id  ";

        ddlGroupBy.DataSource = genClass.FillCombo(connectionString, "", query);
        ddlGroupBy.DataValueField = "Id";
        ddlGroupBy.DataTextField = "Name";
        ddlGroupBy.DataBind();
        ListItem item1 = new ListItem("Select Group By");
        ddlGroupBy.Items.Insert(0, item1);



        // Wall bay descriptions are the distinct classification values of the WallBayDescription
        // subgroup; "All" at index 0 is read by btnGo as no filter.
        query = "select distinct ClassificationValue as id,ClassificationValue  as name from AssetDetails where ClassificationID in(select id from subgroupmaster where name ='WallBayDescription') order by ClassificationValue ";
        DataSet Ws = new DataSet();
        Ws = genClass.FillCombo(connectionString, "WallBayDescription", query);
        ddlWallbayDesc.DataSource = Ws;
        ddlWallbayDesc.DataTextField = "Name";
        ddlWallbayDesc.DataValueField = "ID";
        ddlWallbayDesc.DataBind();
        ListItem ite = new ListItem("All");
        ddlWallbayDesc.Items.Insert(0, ite);

        query = "select distinct id, name from Subgroupmaster where groupid = 'AssetType' order by name ";
        DataSet Ws1 = new DataSet();
        Ws1 = genClass.FillCombo(connectionString, "WallBayDescription", query);
        ddlAssetType.DataSource = Ws1;
        ddlAssetType.DataTextField = "Name";
        ddlAssetType.DataValueField = "ID";
        ddlAssetType.DataBind();
        ListItem item2 = new ListItem("All AssetType");
        ddlAssetType.Items.Insert(0, item2);
        // Preselects WallBay; if no item has that text, FindByText returns null and the assignment
        // throws, which Page_Load logs.
        ddlAssetType.Items.FindByText("WallBay").Selected = true;
        // On the first load the salesman list holds only this placeholder; the area handlers fill
        // it later.
        ddlSalesman.Items.Insert(0, "Select Sales Representative");
    }

    #endregion
}

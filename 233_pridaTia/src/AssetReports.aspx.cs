/*
 * Serves a reporting page for six asset reports, with filters for region, state, city, sales
 * representative, dates, wall bay description and group by. Page_Load first checks the user's
 * rights on this page's URL. On the first request it calls fillDropdown, which reads the
 * configured area-level names and stores them in ViewState. The cascading SelectedIndexChanged
 * handlers read those names back to build column names and re-query the lower lists. A report
 * button writes a code into AssetReportId, which btnGo_Click passes to prWallBayAssetReports; the
 * resulting DataSet is kept in Session so paging and export can reuse it without running the
 * procedure again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using System.Configuration;

namespace pridaTia
{
public partial class AssetReports : System.Web.UI.Page
{
    /// <summary>
    /// Shared helper used for the level-name lookups, the label names and the combo fills in
    /// fillDropdown and the handlers.
    /// </summary>
    GenClass genClass = new GenClass();
    /// <summary>
    /// Logger used by most handlers; Page_Load logs through exp instead.
    /// </summary>
    Export export=new Export();
    /// <summary>
    /// A new page instance is created for each request, so these level names start empty on every
    /// postback and each handler reloads them from ViewState before building queries.
    /// </summary>
    string strRegion = string.Empty;
    string strState = string.Empty;
    string strCity = string.Empty;
    /// <summary>
    /// Filled in by the salesman queries as optional area filters are appended.
    /// </summary>
    string strSqlQuery = string.Empty;
    /// <summary>
    /// Passed to the GenClass calls; the handlers that open their own ODBC connections read the
    /// same appSettings key again.
    /// </summary>
    string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
    string query = string.Empty;
    /// <summary>
    /// Display labels from getLabelName, used only within fillDropdown for placeholder and Group By
    /// text.
    /// </summary>
    string strRegionname = string.Empty;
    string strCityName = string.Empty;
    string strStateName = string.Empty;


    #region Page Events
    /// <summary>
    /// Activates On Page Load event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    Export exp = new Export();

    /// <summary>
    /// Selects which login page the access-check failure path redirects to; Convert.ToBoolean
    /// returns false when the setting is absent.
    /// </summary>
    private bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

    /// <summary>
    /// The access check runs on every request, postbacks included, while the dropdowns are only
    /// filled on the first request.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {

            // conUrl, cm and cmdUrl are fields declared in the Best Practice region and are used
            // only by this check.
            conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
            string url = HttpContext.Current.Request.Url.AbsolutePath;
            if (conUrl.State == ConnectionState.Closed)
            {
                conUrl.Open();
            }
            // Returns a row only when the user holds an access right for the first CONTROLMASTER
            // entry whose Url matches this page.
            string ch = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

            cm = new OdbcCommand(ch, conUrl);
            // Parameters are bound positionally to the ? markers, so UserId must be added before
            // Url to match the query text.
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            // Slashes are stripped from the path, e.g. "/AssetReports.aspx" becomes
            // "AssetReports.aspx" and "/app/AssetReports.aspx" becomes "appAssetReports.aspx", so
            // the Url column must hold that form.
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");

            // Checks only whether this page is registered in CONTROLMASTER at all, regardless of
            // user.
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
            
            // The user is turned away only when the page is registered but they have no right to
            // it; a page with no CONTROLMASTER entry stays open to everyone.
            if(cm.ExecuteScalar()==null && cmdUrl.ExecuteScalar()!=null)
            {
                // Passing true ends the request here, so neither the rest of Page_Load nor any
                // postback event handler runs for this request.
                conUrl.Close();
                Response.Redirect("Menu.aspx", true);
            }
            conUrl.Close();
            exp.WriteToLog("AssetReports.aspx.cs :Page Load ", "");
        }

        catch (System.Threading.ThreadAbortException)
        {
            // Response.Redirect with true ends the request by throwing ThreadAbortException;
            // rethrowing it keeps the general handler below from treating the redirect as a
            // failure and sending the user to the login page instead.
            throw;
        }
        catch (Exception ex)
        {
           
            // Any other failure in the check, such as a connection error, sends the user to the
            // configured login page.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }

            exp.WriteToLog("AssetReports.aspx.cs :Page Load ", ex.ToString());
        }

        // On postbacks the dropdown items come back from view state, so rebuilding them here would
        // discard the user's selections.
        if (!Page.IsPostBack)
        {
            try
            {
                // The filter panel stays hidden until one of the report buttons is clicked.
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
    /// OnSelectedIndex change in region
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Rebuilds the state and city lists for the chosen region, then the salesman list, each
        // from a fresh query on this one connection.
        OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
        OdbcCommand cmd;
        DataSet ds = new DataSet();
        try
        {
            ddlState.Items.Clear();
            // These names were stored by fillDropdown; if they are missing, the concatenated
            // queries below become malformed, fail, and are caught and logged.
            strRegion = (string)ViewState["Region"];
            strState = (string)ViewState["State"];
            string strStateName = genClass.getLabelName(strState);

            // Index 0 is the "Select ..." placeholder inserted after binding, so any other index
            // is a real region.
            if (ddlRegion.SelectedIndex != 0)
            {
                // Column names come from the configured level name; e.g. if strState is "State",
                // the query reads Stateid and State and filters on REGIONID.
                string query = "select distinct " + strState + "id," + strState + " from postedtransactionwallbay where " + strState + " is not null and " + strState + "id !='000000000000000' and REGIONID = ? order by " + strState;
                try
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();

                    }
                    cmd = new OdbcCommand(query, con);
                    // ODBC ignores parameter names and binds values in the order added, matching
                    // the single ? in the query.
                    cmd.Parameters.AddWithValue("?", ddlRegion.SelectedValue.ToString());
                    OdbcDataAdapter odda = new OdbcDataAdapter(cmd);
                    ds = new DataSet();
                    odda.Fill(ds);
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
                catch (Exception ex)
                {
                    export.WriteToLog("AssetReport.aspx page, ddlRegion_SelectedIndexChanged function", ex.Message);
                }
                ddlState.DataSource = ds;
            }
            else
            {
                ddlState.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strState + "id," + strState + " from postedtransactionwallbay where " + strState + " is not null and " + strState + "id !='000000000000000' order by " + strState);
            }
            // The bound field names are fixed, so binding only succeeds when the query's columns
            // are StateId and State, i.e. when the configured level name is State.
            ddlState.DataValueField = "StateId";
            ddlState.DataTextField = "State";
            ddlState.DataBind();
            // The last character of the label is dropped, e.g. a label "States" gives "Select
            // State"; an empty label makes Remove(-1) throw, which jumps to the outer catch and
            // leaves the city and salesman lists unfilled.
            ListItem item = new ListItem("Select " + strStateName.Remove(strStateName.Length - 1));
            ddlState.Items.Insert(0, item);


            // The city list is rebuilt from the region alone, so any earlier state choice no
            // longer narrows it.
            ddlCity.Items.Clear();
            strCity = (string)ViewState["City"];
            string strCityName = genClass.getLabelName(strCity);

            if (ddlRegion.SelectedIndex != 0)
            {
                string query = "select distinct " + strCity + "id," + strCity + " from postedtransactionwallbay where " + strCity + " is not null and " + strCity + "id !='000000000000000' and REGIONID = ?  order by " + strCity;
                try
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();

                    }
                    cmd = new OdbcCommand(query, con);
                    cmd.Parameters.AddWithValue("?", ddlRegion.SelectedValue.ToString());
                    OdbcDataAdapter odda = new OdbcDataAdapter(cmd);
                    ds = new DataSet();
                    odda.Fill(ds);
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
                catch (Exception ex)
                {
                    export.WriteToLog("AssetReport.aspx page, ddlRegion_SelectedIndexChanged function", ex.Message);
                }
                ddlCity.DataSource = ds;
            }
            else
            {
                ddlCity.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strCity + "id," + strCity + " from postedtransactionwallbay where " + strCity + " is not null and " + strCity + "id !='000000000000000' order by " + strCity);
            }
            ddlCity.DataValueField = "CityId";
            ddlCity.DataTextField = "City";
            ddlCity.DataBind();
            ListItem item1 = new ListItem("Select " + strCityName.Remove(strCityName.Length - 1));
            ddlCity.Items.Insert(0, item1);

            // *********** FILLING SALESMEN ***********
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            cmd = new OdbcCommand();
            // A timeout of 0 lets the salesman query run with no time limit.
            cmd.CommandTimeout = 0;
            cmd.Connection = con;
            // Base query linking salesman assignments to customers and then to the area hierarchy;
            // optional area filters are appended after it.
            strSqlQuery = "select distinct cds.UserId as id, cds.Salesman as Name from customerdivisionsalesman cds,pcustomer pc,AreaLevelMaster alm where cds.CustomerId=pc.customerId and pc.AREAID=alm.AREAID";

            if (ddlRegion.SelectedIndex > 0)
            {
                // With strRegion "Region" this appends " and alm.RegionId = ?", and the matching
                // value is added right after so the marker and the value stay paired.
                strSqlQuery += " and alm." + strRegion + "Id = ?";
                cmd.Parameters.AddWithValue("?", ddlRegion.SelectedValue.ToString());

            }
            // The order clause must be appended last, after all optional filters.
            strSqlQuery += " order by cds.Salesman";
            ds = new DataSet();
            try
            {
                cmd.CommandText = strSqlQuery;
                OdbcDataAdapter odda = new OdbcDataAdapter(cmd);
                odda.Fill(ds);
            }
            catch (Exception ex)
            {
                export.WriteToLog("AssetReport.aspx page, ddlRegion_SelectedIndexChanged function", ex.Message);
            }

            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            ddlSalesman.DataSource = ds;
            ddlSalesman.DataTextField = "Name";
            ddlSalesman.DataValueField = "id";
            ddlSalesman.DataBind();
            // The placeholder is added only when there are at least two salesmen; with exactly
            // one, that salesman sits at index 0 and btnGo_Click, which reads only SelectedIndex >
            // 0, sends no salesman filter.
            if (ddlSalesman.Items.Count > 1)
            {
                ddlSalesman.Items.Insert(0, "Select Sales Representative");
            }

            // ****** END SALESMEN ********
        }
        catch (Exception ex)
        {
            export.WriteToLog("AssetReport.aspx page, ddlRegion_SelectedIndexChanged function", ex.Message);
        }
    }

    /// <summary>
    /// OnSelectedIndex change in In state
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
       
        // Rebuilds the city list for the chosen state, then the salesman list filtered by region
        // and state.
        OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
        OdbcCommand cmd;
        DataSet ds = new DataSet();

        try
        {

            ddlCity.Items.Clear();
            strRegion = (string)ViewState["Region"];
            strState = (string)ViewState["State"];
            strCity = (string)ViewState["City"];
            string strCityName = genClass.getLabelName(strCity);

            if (ddlState.SelectedIndex != 0)
            {
                // The state filter is on the literal StateId column rather than on a name built
                // from strState.
                string query = "select distinct " + strCity + "id," + strCity + " from postedtransactionwallbay where " + strCity + " is not null and " + strCity + "id !='000000000000000' and StateId = ? order by " + strCity;
                try
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();

                    }
                    cmd = new OdbcCommand(query, con);
                    cmd.CommandTimeout = 0;
                    cmd.Parameters.AddWithValue("?", ddlState.SelectedValue.ToString());
                    OdbcDataAdapter odda = new OdbcDataAdapter(cmd);
                    odda.Fill(ds);
                    // The data source is set only when the fill succeeds; otherwise the cleared
                    // list receives no rows and holds only the placeholder added below.
                    ddlCity.DataSource = ds;
                }
                catch (Exception ex)
                {
                    export.WriteToLog("AssetReport.aspx page, ddlState_SelectedIndexChanged function", ex.Message);
                }

                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
            else
            {
                ddlCity.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strCity + "id," + strCity + " from postedtransactionwallbay where " + strCity + " is not null and " + strCity + "id !='000000000000000' order by " + strCity);
            }
            ddlCity.DataValueField = "CityId";
            ddlCity.DataTextField = "City";
            ddlCity.DataBind();
            ListItem item1 = new ListItem("Select " + strCityName.Remove(strCityName.Length - 1));
            ddlCity.Items.Insert(0, item1);

            // *********** FILLING SALESMEN ***********

            strSqlQuery = "select distinct cds.UserId as id, cds.Salesman as Name from customerdivisionsalesman cds,pcustomer pc,AreaLevelMaster alm where cds.CustomerId=pc.customerId and pc.AREAID=alm.AREAID";
            cmd = new OdbcCommand();
            cmd.CommandTimeout = 0;
            // Region is added before state so that the parameter order matches the order of the ?
            // markers in the text.
            if (ddlRegion.SelectedIndex > 0)
            {
                strSqlQuery += " and alm." + strRegion + "Id = ?";
                cmd.Parameters.AddWithValue("?", ddlRegion.SelectedValue.ToString());

            }
            if (ddlState.SelectedIndex > 0)
            {
                strSqlQuery += " and alm." + strState + "Id = ?";
                cmd.Parameters.AddWithValue("?", ddlState.SelectedValue.ToString());

            }
            strSqlQuery += " order by cds.Salesman";
            if (con.State == ConnectionState.Closed)
            {
                con.Open();

            }
            cmd.CommandText = strSqlQuery;
            cmd.Connection = con;
            OdbcDataAdapter odda1 = new OdbcDataAdapter(cmd);
            ds = new DataSet();
            // This fill has no try of its own, so a failure goes to the outer catch and the
            // salesman list keeps its previous items.
            odda1.Fill(ds);
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            ddlSalesman.DataSource = ds;
            ddlSalesman.DataTextField = "Name";
            ddlSalesman.DataValueField = "id";
            ddlSalesman.DataBind();
            if (ddlSalesman.Items.Count > 1)
            {
                ddlSalesman.Items.Insert(0, "Select Sales Representative");
            }

            // ****** END SALESMEN ********


        }
        catch (Exception ex)
        {
            export.WriteToLog("AssetReport.aspx page, ddlState_SelectedIndexChanged function", ex.Message);
        }
    }

    /// <summary>
    /// OnSelectedIndex change in city
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ddlCity_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Only the salesman list depends on the city, so this handler rebuilds that list alone.
        OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
        try
        {
            strRegion = (string)ViewState["Region"];
            strState = (string)ViewState["State"];
            strCity = (string)ViewState["City"];

            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }

            // *********** FILLING SALESMEN ***********
            OdbcCommand cmd = new OdbcCommand();
            cmd.Connection = con;
            cmd.CommandTimeout = 0;
            strSqlQuery = "select distinct cds.UserId as id, cds.Salesman as Name from customerdivisionsalesman cds,pcustomer pc,AreaLevelMaster alm where cds.CustomerId=pc.customerId and pc.AREAID=alm.AREAID";
            if (ddlRegion.SelectedIndex > 0)
            {
                strSqlQuery += " and alm." + strRegion + "Id = ?";
                cmd.Parameters.AddWithValue("?", ddlRegion.SelectedValue.ToString());

            }
            if (ddlState.SelectedIndex > 0)
            {
                strSqlQuery += " and alm." + strState + "Id = ?";
                cmd.Parameters.AddWithValue("?", ddlState.SelectedValue.ToString());

            }
            // Up to three filters are combined; e.g. a region and a city with no state give two
            // markers, bound to the region value and then the city value.
            if (ddlCity.SelectedIndex > 0)
            {
                strSqlQuery += " and alm." + strCity + "Id = ?";
                cmd.Parameters.AddWithValue("?", ddlCity.SelectedValue.ToString());

            }
            strSqlQuery += " order by cds.Salesman";
            cmd.CommandText = strSqlQuery;
            OdbcDataAdapter odda = new OdbcDataAdapter(cmd);
            DataSet ds= new DataSet();
            odda.Fill(ds);
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            ddlSalesman.DataSource = ds;
            ddlSalesman.DataTextField = "Name";
            ddlSalesman.DataValueField = "id";
            ddlSalesman.DataBind();
            if (ddlSalesman.Items.Count > 1)
            {
                ddlSalesman.Items.Insert(0, "Select Sales Representative");
            }

            // ****** END SALESMEN ********
        }
        catch (Exception ex)
        {
            export.WriteToLog("AssetReport.aspx page, ddlCity_SelectedIndexChanged function", ex.Message);
        }
    }

    /// <summary>
    /// OnSelectedIndex change in group by
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ddlGroupBy_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Hides the "Select Group By" message that btnGo_Click shows.
        lblMsg.Visible = false;
    }

 
    #endregion

    #region User Defined Functions

    /// <summary>
    /// Resets all the values.
    /// </summary>
    private void ResetAll()
    {
        // Clears the dates and error text, then rebuilds every dropdown through fillDropdown so
        // that no filter from the previous report carries over.
        txtFromDate.Text = String.Empty;
        txtToDate.Text = String.Empty;
        lblErrorMsg.Text = string.Empty;
        fillDropdown();
        // fillDropdown has already inserted a placeholder and view state may still hold earlier
        // salesmen, so the list is cleared before exactly one placeholder is added back.
        ddlSalesman.Items.Clear();
        ddlSalesman.Items.Insert(0, "Select Sales Representative");
    }

    /// <summary>
    /// function to fill all the dropdowns
    /// </summary>
    private void fillDropdown()
    {
        // The region level name is read from settings, from the row with id AssetRegionSequence,
        // and is title-cased by the database function; it is then used as a column prefix.
        query = "select dbo.fn_titlecase(AreaLevelsequence.levelname) from settings,AreaLevelsequence where id = 'AssetRegionSequence' and settings.name=AreaLevelsequence.seqno";
        strRegion = genClass.ReturnScaler(connectionString, query);
        // Stored so that postback handlers, which run on a new page instance, can rebuild the same
        // queries.
        ViewState["Region"] = strRegion;
        strRegionname = genClass.getLabelName(strRegion);

        query = "select distinct " + strRegion + "id," + strRegion + " from postedtransactionwallbay where " + strRegion + " is not null and " + strRegion + "id !='000000000000000' order by " + strRegion;
        ddlRegion.DataSource = genClass.FillCombo(connectionString, "", query);
        // Binding expects columns named Regionid and Region, which the query produces only when
        // the level name is Region.
        ddlRegion.DataValueField = "Regionid";
        ddlRegion.DataTextField = "Region";
        ddlRegion.DataBind();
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
        ListItem item1 = new ListItem("Select " + strCityName.Remove(strCityName.Length - 1));
        ddlCity.Items.Insert(0, item1);

        query = "select dbo.fn_titlecase(AreaLevelsequence.levelname) from settings,AreaLevelsequence where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno";
        strState = genClass.ReturnScaler(connectionString, query);
        ViewState["State"] = strState;
        strStateName = genClass.getLabelName(strState);

        query = "select distinct " + strState + "id," + strState + " from postedtransactionwallbay where " + strState + " is not null and " + strState + "id !='000000000000000' order by " + strState;
        ddlState.DataSource = genClass.FillCombo(connectionString, "", query);
        ddlState.DataValueField = "StateId";
        ddlState.DataTextField = "State";
        ddlState.DataBind();
        ListItem item2 = new ListItem("Select " + strStateName.Remove(strStateName.Length - 1));
        ddlState.Items.Insert(0, item2);

        // fill GroupBy dropdown

        query = "select  '" + strRegionname.Remove(strRegionname.Length - 1) + "' as Name,'" + strRegion + "' as Id union  select '" + strStateName.Remove(strStateName.Length - 1) + "' as Name,'" + strState + "' as Id " +
                "union  select '" + strCityName.Remove(strCityName.Length - 1) + "' as Name,'" + strCity + "' as Id union select 'EXECUTIVE' as name, 'SALESMAN' as Id  ";
            
        ddlGroupBy.DataSource = genClass.FillCombo(connectionString, "", query);
        ddlGroupBy.DataValueField = "Id";
        ddlGroupBy.DataTextField = "Name";
        ddlGroupBy.DataBind();
        ListItem item3 = new ListItem("Select Group By");
        ddlGroupBy.Items.Insert(0, item3);

        // Fill WallbayDescription dropdown

        query = "select distinct ClassificationValue as id,ClassificationValue  as name from AssetDetails where ClassificationID in(select id from subgroupmaster where name ='WallBayDescription') order by ClassificationValue ";
        DataSet ds = genClass.FillCombo(connectionString, "WallBayDescription", query);
        ddlWallbayDesc.DataSource = ds;
        ddlWallbayDesc.DataTextField = "Name";
        ddlWallbayDesc.DataValueField = "ID";
        ddlWallbayDesc.DataBind();
        // "All" sits at index 0, so btnGo_Click sends an empty wall bay filter when it is
        // selected.
        ListItem itemDFC = new ListItem("All");
        ddlWallbayDesc.Items.Insert(0, itemDFC);

        // Fill Asset Type
        query = "select distinct id, name from Subgroupmaster where groupid = 'AssetType' order by name ";
        DataSet ds1 = genClass.FillCombo(connectionString, "WallBayDescription", query);
        ddlAssetType.DataSource = ds1;
        ddlAssetType.DataTextField = "Name";
        ddlAssetType.DataValueField = "ID";
        ddlAssetType.DataBind();
        ListItem itemAt = new ListItem("All AssetType");
        ddlAssetType.Items.Insert(0, itemAt);
        // Requires an item with text exactly "WallBay"; if there is none, FindByText returns null
        // and this line throws NullReferenceException.
        ddlAssetType.Items.FindByText("WallBay").Selected = true;

        // The salesman list stays empty here and is filled by the cascading handlers once an area
        // is chosen.
        ddlSalesman.Items.Insert(0, "Select Sales Representative");
    }
    #endregion

    #region Events
    protected void btnInstallationListing_Click(object sender, EventArgs e)
    {
        // The code written to AssetReportId is read by btnGo_Click to pick the report and by
        // btnExport_Click to name the file; 1 is the installation listing.
        AssetReportId.Value = "1";
        ddlGroupBy.Visible = false;
        ddlAssetType.Visible = false;
        // Runs before the visibility changes below because ResetAll rebinds every list.
        ResetAll();
        idAllocation.Visible = true;
        // The grid stays hidden and back on page one until Go produces new results.
        dgAssetReport.Visible = false;
        dgAssetReport.PageIndex = 0;
    }

    protected void btnAssetValuation_Click(object sender, EventArgs e)
    {
        // Code 2 needs a group-by choice, so that list is shown.
        AssetReportId.Value = "2";
        ddlGroupBy.Visible = true;
        ddlAssetType.Visible = false;
        ResetAll();
        // Placed after ResetAll, because ResetAll rebinds ddlGroupBy and would restore any item
        // removed earlier.
        ddlGroupBy.Items.Remove("Executive");
        idAllocation.Visible = true;
        dgAssetReport.Visible = false;
        dgAssetReport.PageIndex = 0;
    }

    protected void btnPayout_Click(object sender, EventArgs e)
    {
        // Code 3 also requires a group-by choice in btnGo_Click.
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
        // Code 4 is one of the reports that btnGo_Click allows to run without a group-by choice.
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
        // Code 5 keeps the full group-by list, including the executive option.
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
        // Code 6 shows the asset type list instead of group by.
        AssetReportId.Value = "6";
        ResetAll();
        ddlGroupBy.Visible = false;
        ddlAssetType.Visible = true;
        idAllocation.Visible = true;
        dgAssetReport.Visible = false;
        dgAssetReport.PageIndex = 0;
    }

    /// <summary>
    /// Generates report by GO button
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        // Collects each filter, turning a placeholder selection at index 0 into an empty string,
        // runs the procedure, and binds the first result table.
        try
        {
            lblMsg.Visible = false;
            lblErrorMsg.Visible = false;
            lblErrorMsg.Text = string.Empty;

            string reportId = AssetReportId.Value;

            string region = string.Empty;
            if (ddlRegion.SelectedIndex > 0)
            {
                region = ddlRegion.SelectedValue.ToString();
            }

            string state = string.Empty;
            if (ddlState.SelectedIndex > 0)
            {
                state = ddlState.SelectedValue.ToString();
            }

            string city = string.Empty;
            if (ddlCity.SelectedIndex > 0)
            {
                city = ddlCity.SelectedValue.ToString();
            }

            string groupBy = string.Empty;
            if (ddlGroupBy.SelectedIndex > 0)
            {
                groupBy = ddlGroupBy.SelectedValue.ToString();
            }

            string wallbayDesc = string.Empty;
            if (ddlWallbayDesc.SelectedIndex > 0)
            {
                wallbayDesc = ddlWallbayDesc.SelectedValue.ToString();
            }

            string salesman = string.Empty;
            if (ddlSalesman.SelectedIndex > 0)
            {
                salesman = ddlSalesman.SelectedValue.ToString();
            }

            string fromDate = txtFromDate.Text;
            string toDate = txtToDate.Text;
            

            // Reports 1, 4 and 6 may run without a group-by choice; every other code, including an
            // empty one, stops here with a message.
            if (AssetReportId.Value != "1" && string.IsNullOrEmpty(groupBy) && AssetReportId.Value != "6" && AssetReportId.Value != "4")
            {
                lblMsg.Text = "Select Group By";
                lblMsg.Visible = true;
                dgAssetReport.Visible = false;
                return;
            }

            // Ten positional markers; the Add calls below must follow the procedure's parameter
            // order exactly.
            string q = "exec prWallBayAssetReports ?,?,?,?,?,?,?,?,?,?";
            var con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            con.Open();
            var cmd = new OdbcCommand(q, con);
            // The user is identified here by Session["UserId"], while the access check in
            // Page_Load uses Session["LoginId"].
            cmd.Parameters.AddWithValue("?", (string)Session["UserId"]);
            cmd.Parameters.AddWithValue("?", region);
            cmd.Parameters.AddWithValue("?", state);
            cmd.Parameters.AddWithValue("?", city);
            // Dates are passed as typed, with no parsing, so their format must be handled by the
            // procedure.
            cmd.Parameters.AddWithValue("?", fromDate);
            cmd.Parameters.AddWithValue("?", toDate);
            cmd.Parameters.AddWithValue("?", wallbayDesc);
            cmd.Parameters.AddWithValue("?", groupBy);
            cmd.Parameters.AddWithValue("?", reportId);
            cmd.Parameters.AddWithValue("?", salesman);

            DataSet ds = new DataSet();
            var da = new OdbcDataAdapter(cmd);
            da.Fill(ds);
            con.Close();

            // Resets to page one so new results do not open on a page index left over from the
            // previous result set.
            dgAssetReport.PageIndex = 0;
            if(ds.Tables.Count>0)
            {
                dgAssetReport.DataSource = ds;
                // Kept in Session so paging and export reuse these rows without calling the
                // procedure again.
                Session["dgAssetReport"] = ds;
                dgAssetReport.DataBind();
                dgAssetReport.Visible = true;

                // An empty first table still shows the grid, with the message next to it.
                if (ds.Tables[0].Rows.Count == 0)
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
        catch (Exception ex)
        {
            export.WriteToLog("AssetReport.aspx page, btnGo_Click function", ex.Message);
        }
    }

    /// <summary>
    /// Exports DataGrid to Excel and HTML
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnExport_Click(object sender, EventArgs e)
    {
        GenClass genClass = new GenClass();
        // The export uses the last result stored by btnGo_Click, not the current filter values; if
        // Go has not run, nothing is written.
        DataSet ds = (DataSet)Session["dgAssetReport"];
        string reportType = string.Empty;

        try
        {
            if (ds != null)
            {
                // Only the first result table is exported.
                string html = ConvertDataTableToHTML(ds.Tables[0]);
                string reportId = AssetReportId.Value.ToString();

                if (reportId == "1")
                    reportType = "InstallationListing";
                else if (reportId == "2")
                    reportType = "AssetValuation";
                else if (reportId == "3")
                    reportType = "Payout";
                else if (reportId == "4")
                    reportType = "ContractAnalysis";
                else if (reportId == "5")
                    reportType = "AssetVerification";
                else if (reportId == "6")
                    reportType = "AssetMJP";
                                
                string fileName = string.Empty;
                string filePath = string.Empty;
                string strScript = string.Empty;

                // The format uses a 12-hour hour with no AM/PM marker, so two exports twelve hours
                // apart at the same clock time get the same name; the delete below then replaces
                // the older file.
                fileName = Session["UserName"] + "_" + reportType + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";


                // The path resolves next to this page, so the relative file name in the script
                // below opens the same file.
                filePath = Server.MapPath(fileName);

                // Deleting first makes the file hold only this export, since AppendText would
                // otherwise add to an existing file.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                StreamWriter sr = File.AppendText(filePath);
                sr.WriteLine(html);
                sr.Close();

                // Session["IsExcel"] must be set; if it is null, this throws after the HTML file
                // is already written, and the catch only logs it.
                bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (isExcel)
                {
                    genClass.SaveAsExcel(filePath);
                }

                // Opens the exported file in a new browser window by its relative name.
                strScript = "<script language=JavaScript>window.open('" + fileName + "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                // The key allows only one startup script of this name per response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }
            }
        }
        catch (Exception ex)
        {
            // Logs the inner exception's message when there is one, looking only one level deep.
            export.WriteToLog("AssetReport.aspx page, btnExport_Click function", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// function to convert datatable to html
    /// </summary>
    /// <param name="dt"></param>
    /// <returns></returns>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        // Writes a header row of column names, then one row per DataRow with each value's ToString
        // text; a DBNull value becomes an empty cell.
        StringBuilder strHTMLBuilder = new StringBuilder();
        strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        strHTMLBuilder.Append("<tr>");
        for (int j = 0; j < dt.Columns.Count; j++)
        {
            strHTMLBuilder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + dt.Columns[j].ColumnName + "</td>");
        }
        strHTMLBuilder.Append("</tr>");
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            strHTMLBuilder.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strHTMLBuilder.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");
            }
            strHTMLBuilder.Append("</tr>");
        }
        strHTMLBuilder.Append("</table>");
        return strHTMLBuilder.ToString();
    }

    /// <summary>
    /// function to update the page index of gridview on page indexchanging event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void dgAssetReport_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // The grid keeps no rows between requests, so it is rebound from the Session copy; if that
        // copy is gone, only the page index changes.
        dgAssetReport.PageIndex = e.NewPageIndex;
        if (Session["dgAssetReport"] != null)
        {
            DataSet ds = (DataSet)Session["dgAssetReport"];
            dgAssetReport.DataSource = ds;
            dgAssetReport.DataBind();
        }
    }
    #endregion

    #region Best Practice
    /// <summary>
    /// These three fields exist only for the access check in Page_Load and are recreated on each
    /// request.
    /// </summary>
    OdbcConnection conUrl;

    OdbcCommand cmdUrl;

    OdbcCommand cm;

    /// <summary>
    /// Runs when the ucId control initializes, which happens before Page_Load, and calls that
    /// control's Redirect method.
    /// </summary>
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }
    #endregion



}
}

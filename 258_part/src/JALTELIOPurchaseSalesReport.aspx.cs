/*
 * Drives a purchase and sales report page. On first load it fills the filter dropdowns from the
 * database, and the cascade handlers narrow the dealer, minor and SKU lists as filters change.
 * Generating runs prPurchaseAndSalesReport over ODBC with eleven positional parameters taken from
 * the filters, binds the result to dgItem and keeps the DataSet in Session for paging and export.
 * One settings string supplies the status values and their colours; it is parsed into ddlStatus
 * and into colour maps used by the grid item hook and the Excel export. Paired rows share their
 * last cells through rowspans, and underscore-named columns are grouped under header bands on
 * screen and in the exported HTML .xls file.
 */
using System;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Configuration;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;
using System.Data.Odbc;
using System.Drawing;
using CLImport;
using Smile.net;
public partial class JALTELIOPurchaseSalesReport : System.Web.UI.Page, IRequiresSessionState
{
    #region Variables used


    #region Class Object Creation
    /// <summary>
    /// Supplies FillCombo, whose DataSet result is bound to the dropdowns, and ReturnScaler, which
    /// returns one value as a string. Every dropdown except ddlStatus is filled through FillCombo.
    /// </summary>
    GenClass dmGen = new GenClass();
    Report rpt = new Report();
    Export ex = new Export();
    #endregion

    #region Collection Class Instance Creation

    /// <summary>
    /// Target of the WriteToLog calls in the catch blocks. Errors in report generation and export
    /// are logged here rather than shown on the page.
    /// </summary>
    Export exp = new Export();
    #endregion

    #region String Variable
    /// <summary>
    /// Read from AppSettings["ConnectionString"] on every request in Page_Load. It is passed as an
    /// ODBC connection string to the report adapter and to ReturnScaler.
    /// </summary>
    string connectionString = "";
    string strUserId = string.Empty;
    string strAreaId = string.Empty;
    /// <summary>
    /// Shared scratch SQL text. Every method that uses it assigns it before running it.
    /// </summary>
    string query = string.Empty;
    /// <summary>
    /// divisionId through Status hold the filter values that DisplayDatagridvalue reads from the
    /// dropdowns. An empty string means "All", and AddReportParameters sends them in a fixed order.
    /// </summary>
    string divisionId = string.Empty;
    string distributorId = string.Empty;
    string outputinId = string.Empty;
    string itemClassificationCriteria = string.Empty;

    string majorId = string.Empty;
    string minorId = string.Empty;
    string itemId = string.Empty;
    string month = string.Empty;
    string year = string.Empty;
    string regionId = string.Empty;
    /// <summary>
    /// Built by DisplayDatagridvalue as "Label:Text," pairs for each filter that is not "All",
    /// followed by month and year. It is stored in Session and printed under the export title.
    /// </summary>
    string criteria = string.Empty;
    string Status = string.Empty;
    #endregion

    #region Data Class Instance Creation
    System.Data.DataSet dsPurSalReport = new System.Data.DataSet();
    OdbcConnection conn = new OdbcConnection();
    DataSet oDS = new DataSet();
    #endregion

    #region Single Variable Declaration
    string distributorName = string.Empty;
    string abc = string.Empty;
    string itemClassificationId = string.Empty;
    string appendQuery = string.Empty;
    /// <summary>
    /// Read by the export header loop. While it holds none of BRAND, BRANDALIAS, ITEMALIAS or ITEM,
    /// the "~" trimming in that loop is skipped.
    /// </summary>
    string colGroup = "";
    string strColorCode = "";
    string strColorRange = "";
    /// <summary>
    /// Area level name looked up through the PortalRegionSequence setting. It is spliced into
    /// column names, so a level named "State" makes the queries select StateID and State.
    /// </summary>
    string stateRegionName = string.Empty;
    #endregion

    private DateTime datetime;
    private string excelHeader;
    private string excelTitle;
    private string excelTD;
    private string excelTotal;
    private string excelMainHeader;
    private string excelTable;
    string header = "";
    string item = "";
    string itemName = "";
    /// <summary>
    /// Group name for which NewRenderMethod last wrote a header band. It lives on the page instance
    /// so that consecutive columns sharing a suffix get one band. Export_Master_PurchaseAndSales
    /// declares a local with the same name, which hides this field there.
    /// </summary>
    string firstRowColumnAdded = "";
    private int FirstMonth;
    private int countForBlankHeader;

    #endregion

    /// <summary>
    /// Doubles each single quote so the value stays inside a quoted SQL literal: O'Neil becomes
    /// O''Neil. A null input returns null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// The connection strings and session values are read on every request because the handlers
    /// below depend on these fields. The dropdown fills run only on the first load, so on postbacks
    /// the user's selections survive through view state.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        string strConnectionString;
        strConnectionString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        //Intializes the parameters.
        strUserId = (string)Session["UserId"];
        strAreaId = (string)Session["UserAreaID"];
        itemClassificationId = (string)Session["SelDevision"];
        itemClassificationCriteria = (string)Session["ItemClassificationCriteria"];
        // Export stays disabled until a generate run returns rows.
        if (!this.Page.IsPostBack)
        {
            btnExportExcel.Enabled = false;
            ddlFranchise.Text = "Select " + dmGen.getLabelName("DIVISION");
            ddlDealer.Text = "Select " + dmGen.getLabelName("DISTRIBUTOR");
            if (string.IsNullOrEmpty(itemClassificationCriteria))
            {
                appendQuery = "";
            }
            else
            {
                // Double quotes in the session criteria become single quotes, and the criteria is
                // ANDed onto the division query only. For example, DivisionId in ("A") becomes "
                // and DivisionId in ('A')".
                appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
            }
            //grid view binding fill for the pager (nevigation)
            navigatorSetting(false);
            //Get the DistributorId for the User
            query = string.Empty;
            // Looks up the user's distributor with a parameter. When no row matches, ExecuteScalar
            // returns null and Convert.ToString turns it into an empty string, and that empty
            // string is what gets stored in Session.
            query = "select DistributorId from dbo.PDistributor where UserId = @UserId";
            using (SqlConnection con = new SqlConnection(strConnectionString))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand(query, con))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@UserId", strUserId.ToString());
                    distributorId = Convert.ToString(cmd.ExecuteScalar());
                    Session["DistributorId"] = distributorId.ToString();
                }
                con.Close();
            }
            //fill combo value for dealer
            query = string.Empty;
            // Limits dealers to validated distributor-division pairs in areas whose AreaParentId
            // contains any of the user's mapped area IDs. The match is a LIKE '%id%' against each
            // UserAreaMapping row.
            query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' and AREAID in (SELECT AreaId FROM AreaParentList ,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql(strUserId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
            // Clearing the items and the selection before rebinding stops an old SelectedValue
            // that is missing from the new list from making DataBind throw. The same four-line
            // pattern comes before every rebind in this page.
            ddlDealer.Items.Clear();
            ddlDealer.SelectedIndex = -1;
            ddlDealer.SelectedValue = null;
            ddlDealer.ClearSelection();
            ddlDealer.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlDealer.DataValueField = "DistributorId";
            ddlDealer.DataTextField = "Distributor";
            ddlDealer.DataBind();
            // "All" is inserted after binding so it sits at index 0. The handlers treat index 0,
            // or the value "All", as no filter.
            ddlDealer.Items.Insert(0, new System.Web.UI.WebControls.ListItem("All"));
            //fill the combo values
            query = string.Empty;
            // Unlike the major, minor and SKU lists, this join does not test IsValidated. Instead
            // it is narrowed by appendQuery from the session criteria.
            query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification where PItem.DivisionId = DistributorDivisionVerification.DivisionId " + appendQuery + " order by Name";
            ddlFranchise.Items.Clear();
            ddlFranchise.SelectedIndex = -1;
            ddlFranchise.SelectedValue = null;
            ddlFranchise.ClearSelection();
            ddlFranchise.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlFranchise.DataValueField = "Id";
            ddlFranchise.DataTextField = "Name";
            ddlFranchise.DataBind();
            ddlFranchise.Items.Insert(0, new System.Web.UI.WebControls.ListItem("All"));

            //fill the combo values
            query = string.Empty;
            // Only UomMaster rows with ID 1 or 2 are offered. The placeholder "Reporting UOM" at
            // index 0 becomes an empty outputinId when the report runs.
            query = "select ID,UOMDescription from UomMaster where id in(1,2)";
            ddlOutputIn.Items.Clear();
            ddlOutputIn.SelectedIndex = -1;
            ddlOutputIn.SelectedValue = null;
            ddlOutputIn.ClearSelection();
            ddlOutputIn.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlOutputIn.DataValueField = "ID";
            ddlOutputIn.DataTextField = "UOMDescription";
            ddlOutputIn.DataBind();
            ddlOutputIn.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Reporting UOM"));
            ddlOutputIn.SelectedIndex = 0;

            //fill the Major Values
            query = string.Empty;
            query = "select distinct MAJORID, MAJOR from dbo.PItem, dbo.DistributorDivisionVerification where PItem.DIVISIONID = DistributorDivisionVerification.DivisionId and DistributorDivisionVerification.IsValidated = 'true' order by MAJOR";
            ddlMajor.Items.Clear();
            ddlMajor.SelectedIndex = -1;
            ddlMajor.SelectedValue = null;
            ddlMajor.ClearSelection();
            ddlMajor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlMajor.DataValueField = "MAJORID";
            ddlMajor.DataTextField = "MAJOR";
            ddlMajor.DataBind();
            ddlMajor.Items.Insert(0, new System.Web.UI.WebControls.ListItem("All"));

            //fill the Minor Value
            query = string.Empty;
            query = "select distinct MINORID, MINOR from dbo.PItem, dbo.DistributorDivisionVerification where PItem.DIVISIONID = DistributorDivisionVerification.DivisionId and DistributorDivisionVerification.IsValidated = 'true' order by MINOR";
            ddlMinor.Items.Clear();
            ddlMinor.SelectedIndex = -1;
            ddlMinor.SelectedValue = null;
            ddlMinor.ClearSelection();
            ddlMinor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlMinor.DataValueField = "MINORID";
            ddlMinor.DataTextField = "MINOR";
            ddlMinor.DataBind();
            ddlMinor.Items.Insert(0, new System.Web.UI.WebControls.ListItem("All"));

            //fill the Item Value
            query = string.Empty;
            // The display text combines the alias with the item in parentheses, e.g. "ABC (Widget
            // 10mm)". The major and minor handlers later rebind this list with the plain Item
            // text.
            query = "select distinct ItemId,itemalias + ' (' + Item + ')'  as item from dbo.PItem, dbo.DistributorDivisionVerification where PItem.DIVISIONID = DistributorDivisionVerification.DivisionId and DistributorDivisionVerification.IsValidated = 'true' order by item";
            ddlSKU.Items.Clear();
            ddlSKU.SelectedIndex = -1;
            ddlSKU.SelectedValue = null;
            ddlSKU.ClearSelection();
            ddlSKU.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlSKU.DataValueField = "ItemId";
            ddlSKU.DataTextField = "Item";
            ddlSKU.DataBind();
            ddlSKU.Items.Insert(0, new System.Web.UI.WebControls.ListItem("All"));

            //fill month values
            query = string.Empty;
            // The month names are ordered as text, so the list is alphabetical rather than in
            // calendar order.
            query = "select distinct FullMonthName from PDate order by FullMonthName";
            ddlMonth.Items.Clear();
            ddlMonth.SelectedIndex = -1;
            ddlMonth.SelectedValue = null;
            ddlMonth.ClearSelection();
            ddlMonth.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlMonth.DataValueField = "FullMonthName";
            ddlMonth.DataTextField = "FullMonthName";
            ddlMonth.DataBind();
            Session["ErrorPosition"] = "After Binding the ddlMonth";
            // DisplayDatagridvalue compares against this placeholder text to detect that no month
            // was chosen.
            ddlMonth.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select Month"));

            //fill year values
            query = string.Empty;
            query = "select distinct year from PDate order by year";
            ddlYear.Items.Clear();
            ddlYear.SelectedIndex = -1;
            ddlYear.SelectedValue = null;
            ddlYear.ClearSelection();
            ddlYear.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlYear.DataValueField = "year";
            ddlYear.DataTextField = "year";
            ddlYear.DataBind();
            Session["ErrorPosition"] = "After Binding the ddlMonth";
            ddlYear.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select Year"));

            // isnull(name,'2') makes the lookup use sequence 2 when the setting's Name is null.
            // The resulting level name drives the region list and the region filters.
            query = "select LevelName from arealevelsequence where seqNo=( select isnull(name,'2') from SETTINGS where id='PortalRegionSequence')";
            stateRegionName = dmGen.ReturnScaler(connectionString, query);
            //get Hq/Region name
            query = "select distinct " + stateRegionName + "ID as ID," + stateRegionName + " as NAME from AreaLevelMaster where " + stateRegionName + "ID is not null order by " + stateRegionName;
            // This local oDS hides the field of the same name, so the region data is not kept on
            // the page.
            DataSet oDS = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "State", query);
            ddlRegion.DataSource = oDS.Tables[0];
            ddlRegion.DataTextField = "Name";
            ddlRegion.DataValueField = "Id";
            ddlRegion.DataBind();
            ddlRegion.Items.Insert(0, new ListItem("All"));

            query = string.Empty;
            // Reads the status and colour definition string. Parsed below, it fills ddlStatus, and
            // it is kept in Session for the colour maps in dgItem_ItemCreated and the export.
            query = "select name from dbo.Settings where id = 'TransactionBankDashboardRange'";
            using (SqlConnection con = new SqlConnection(strConnectionString))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand(query, con))
                {
                    cmd.CommandType = CommandType.Text;
                    strColorRange = Convert.ToString(cmd.ExecuteScalar());
                }
                con.Close();
            }

            // Each "|"-separated entry is value:text:colour. For example, "1:Good:#00FF00" adds an
            // item with text "Good" and value "1". Every entry must contain at least two colons
            // for the Substring calls to succeed.
            string[] colorRanges = strColorRange.Split('|');
            Session["strColorRange"] = strColorRange;
            for(int i = 0; i < colorRanges.Length; i++)
            {
                string strValue = colorRanges[i].Substring(0, colorRanges[i].IndexOf(':'));
                string strtext = colorRanges[i].Substring(colorRanges[i].IndexOf(':') + 1);
                string finaltext = strtext.Substring(0, strtext.IndexOf(':'));
                ListItem li = new ListItem(finaltext, strValue);
                ddlStatus.Items.Add(li);
            }

            // "All" at index 0 means no status filter.
            ddlStatus.Items.Insert(0, new ListItem("All"));
        }
    }

    /// <summary>
    /// Returns the Name of the Settings row with the given Id, using a positional "?" parameter
    /// because ODBC binds by position. An OdbcException is swallowed, and the method then returns
    /// an empty string. The connection is stored in the shared conn field and closed in finally.
    /// </summary>
    public string getSettings(string Id)
    {
        string strRetValue = string.Empty;
        string connStrState = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcCommand cmdState = null;
        OdbcDataReader drState = null;
        try
        {
            conn = new OdbcConnection(connStrState);
            conn.Open();
            string queryState = "Select Name From Settings Where Id = ?";
            cmdState = new OdbcCommand(queryState, conn);
            cmdState.Parameters.AddWithValue("@Id", Id.Trim());
            drState = cmdState.ExecuteReader();
            drState.Read();
            strRetValue = drState["Name"].ToString();
        }
        catch (OdbcException)
        { }
        finally
        {
            conn.Close();
            if (cmdState != null)
            {
                cmdState.Dispose();
            }
        }
        return strRetValue;
    }

    /// <summary>
    /// Rebuilds the dealer list from the current division and region choices, then clears the grid.
    /// The same SQL is built in ddlRegion_SelectedIndexChanged, except for its final area clause.
    /// </summary>
    protected void ddlFranchise_SelectedIndexChanged(object sender, EventArgs e)
    {
        //fill value for dealer 
            query = string.Empty;
            query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' ";
            // Index 0 is "All", so the division filter is added only when a real division is
            // chosen.
            if (Convert.ToInt32(ddlFranchise.SelectedIndex) != 0)
            {
                query = query + " and DistributorDivisionVerification.DivisionId = '" + EscapeSql(ddlFranchise.SelectedValue) + "'";
            }
            if (Convert.ToInt32(ddlRegion.SelectedIndex) != 0)
            {
                // The region level name is read again here because the field set in Page_Load does
                // not survive a postback.
                string levelQuery = "select LevelName from arealevelsequence where seqNo=( select isnull(name,'2') from SETTINGS where id='PortalRegionSequence')";
                stateRegionName = dmGen.ReturnScaler(connectionString, levelQuery);
                // Keeps only distributors whose area row has the chosen region in the <level>ID
                // column, e.g. StateID in ('12').
                query = query + " and PDistributor.AREAID in (select areaid from dbo.arealevelmaster where " + stateRegionName + "ID in ('" + EscapeSql(ddlRegion.SelectedValue) + "'))";
            }
            // Applies the same user-area restriction as the first load, through the
            // UserAreaMapping subquery.
            query = query + " and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql(strUserId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";

            ddlDealer.Items.Clear();
            ddlDealer.SelectedIndex = -1;
            ddlDealer.SelectedValue = null;
            ddlDealer.ClearSelection();
            ddlDealer.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlDealer.DataValueField = "DistributorId";
            ddlDealer.DataTextField = "Distributor";
            ddlDealer.DataBind();
            ddlDealer.Items.Insert(0, new System.Web.UI.WebControls.ListItem("All"));

            //clear the grid if the value is changed
            dgItem.DataSource = null;
            dgItem.DataBind();
            Session["dsPurSalReport"] = null;
            navigatorSetting(false);
    }

    /// <summary>
    /// Narrows the minor and SKU lists to the chosen major, or restores the full validated lists
    /// when "All" is chosen. In both cases it clears the grid.
    /// </summary>
    protected void ddlMajor_SelectedIndexChanged(object sender, EventArgs e)
    {
        //fill value for minor 
        if (Convert.ToInt32(ddlMajor.SelectedIndex) != 0)
        {
            query = string.Empty;
            // Note the concatenation: the closing quote runs straight into "order by" with no
            // space, and the statement still parses.
            query = "select distinct MINORID, MINOR from dbo.PItem, dbo.DistributorDivisionVerification where PItem.DIVISIONID = DistributorDivisionVerification.DivisionId and DistributorDivisionVerification.IsValidated = 'true' and PItem.MAJORID = '" + EscapeSql(ddlMajor.SelectedValue.ToString()) + "'order by MINOR";
            ddlMinor.Items.Clear();
            ddlMinor.SelectedIndex = -1;
            ddlMinor.SelectedValue = null;
            ddlMinor.ClearSelection();
            ddlMinor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlMinor.DataValueField = "MINORID";
            ddlMinor.DataTextField = "MINOR";
            ddlMinor.DataBind();
            ddlMinor.Items.Insert(0, new System.Web.UI.WebControls.ListItem("All"));

            //fill value for Item
            query = string.Empty;
            // These SKU items show the plain Item text, not the alias-and-item text used on first
            // load.
            query = "select distinct ItemId, Item from dbo.PItem, dbo.DistributorDivisionVerification where PItem.DIVISIONID = DistributorDivisionVerification.DivisionId and DistributorDivisionVerification.IsValidated = 'true' and PItem.MAJORID = '" + EscapeSql(ddlMajor.SelectedValue.ToString()) + "' order by Item";
            ddlSKU.Items.Clear();
            ddlSKU.SelectedIndex = -1;
            ddlSKU.SelectedValue = null;
            ddlSKU.ClearSelection();
            ddlSKU.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlSKU.DataValueField = "ItemId";
            ddlSKU.DataTextField = "Item";
            ddlSKU.DataBind();
            ddlSKU.Items.Insert(0, new System.Web.UI.WebControls.ListItem("All"));
        }
        else
        {
            query = string.Empty;
            query = "select distinct MINORID, MINOR from dbo.PItem, dbo.DistributorDivisionVerification where PItem.DIVISIONID = DistributorDivisionVerification.DivisionId and DistributorDivisionVerification.IsValidated = 'true' order by MINOR";
            ddlMinor.Items.Clear();
            ddlMinor.SelectedIndex = -1;
            ddlMinor.SelectedValue = null;
            ddlMinor.ClearSelection();
            ddlMinor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlMinor.DataValueField = "MINORID";
            ddlMinor.DataTextField = "MINOR";
            ddlMinor.DataBind();
            ddlMinor.Items.Insert(0, new System.Web.UI.WebControls.ListItem("All"));

            query = string.Empty;
            query = "select distinct ItemId, Item from dbo.PItem, dbo.DistributorDivisionVerification where PItem.DIVISIONID = DistributorDivisionVerification.DivisionId and DistributorDivisionVerification.IsValidated = 'true' order by Item";
            ddlSKU.Items.Clear();
            ddlSKU.SelectedIndex = -1;
            ddlSKU.SelectedValue = null;
            ddlSKU.ClearSelection();
            ddlSKU.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlSKU.DataValueField = "ItemId";
            ddlSKU.DataTextField = "Item";
            ddlSKU.DataBind();
            ddlSKU.Items.Insert(0, new System.Web.UI.WebControls.ListItem("All"));
        }

        //clear the grid if the value is changed
        dgItem.DataSource = null;
        dgItem.DataBind();
        Session["dsPurSalReport"] = null;
        navigatorSetting(false);
    }

    /// <summary>
    /// The branch is chosen by the major dropdown's index. When a major is chosen, SKUs are
    /// filtered by the selected minor's ID; when it is not, the full validated SKU list is loaded
    /// whatever the minor is.
    /// </summary>
    protected void ddlMinor_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (Convert.ToInt32(ddlMajor.SelectedIndex) != 0)
        {
            query = string.Empty;
            query = "select distinct ItemId, Item from dbo.PItem, dbo.DistributorDivisionVerification where PItem.DIVISIONID = DistributorDivisionVerification.DivisionId and DistributorDivisionVerification.IsValidated = 'true' and PItem.MINORID = '" + EscapeSql(ddlMinor.SelectedValue.ToString()) + "'order by Item";
            ddlSKU.Items.Clear();
            ddlSKU.SelectedIndex = -1;
            ddlSKU.SelectedValue = null;
            ddlSKU.ClearSelection();
            ddlSKU.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlSKU.DataValueField = "ItemId";
            ddlSKU.DataTextField = "Item";
            ddlSKU.DataBind();
            ddlSKU.Items.Insert(0, new System.Web.UI.WebControls.ListItem("All"));
        }
        else
        {
            query = string.Empty;
            query = "select distinct ItemId, Item from dbo.PItem, dbo.DistributorDivisionVerification where PItem.DIVISIONID = DistributorDivisionVerification.DivisionId and DistributorDivisionVerification.IsValidated = 'true' order by Item";
            ddlSKU.Items.Clear();
            ddlSKU.SelectedIndex = -1;
            ddlSKU.SelectedValue = null;
            ddlSKU.ClearSelection();
            ddlSKU.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlSKU.DataValueField = "ItemId";
            ddlSKU.DataTextField = "Item";
            ddlSKU.DataBind();
            ddlSKU.Items.Insert(0, new System.Web.UI.WebControls.ListItem("All"));
        }
        //clear the grid if the value is changed
        dgItem.DataSource = null;
        dgItem.DataBind();
        Session["dsPurSalReport"] = null;
        navigatorSetting(false);
    }


    #region Event Handling

    /// <summary>
    /// Returns every filter to index 0 and empties the grid. The dealer, minor and SKU lists keep
    /// whatever items the last cascade loaded; they are not refilled here.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        ddlFranchise.SelectedIndex = 0;
        ddlDealer.SelectedIndex = 0;
        ddlOutputIn.SelectedIndex = 0;
        ddlMajor.SelectedIndex = 0;
        ddlMinor.SelectedIndex = 0;
        ddlSKU.SelectedIndex = 0;
        ddlMonth.SelectedIndex = 0;
        ddlYear.SelectedIndex = 0;
        ddlRegion.SelectedIndex = 0;
        ddlStatus.SelectedIndex = 0;
        lblErrormsg.Text = "";
        btnExportExcel.Enabled = false;

        //GridView's Date Source is Emptied
        dgItem.DataSource = null;
        dgItem.DataBind();
        Session["dsPurSalReport"] = null;
        navigatorSetting(false);
    }


    /// <summary>
    /// The page index is reset first so a new result set does not open on a page number left over
    /// from the previous one.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        dgItem.CurrentPageIndex = 0;
        Session["dsPurSalReport"] = null;
        DisplayDatagridvalue();
        ddlStatus.Visible = true;
        lblStatus.Visible = true;
    }

    /// <summary>
    /// ODBC ignores the names and binds parameters by position. The array order must therefore
    /// match the eleven "?" markers and the procedure's parameter order: user, dealer, division,
    /// major, minor, item, UOM, month, year, region, status. A null becomes an empty string.
    /// </summary>
    private void AddReportParameters(OdbcCommand command, string userId, string dealerId)
    {
        string[] values = new string[] { userId, dealerId, divisionId, majorId, minorId, itemId, outputinId, month, year, regionId, Status };
        for (int i = 0; i < values.Length; i++)
        {
            command.Parameters.AddWithValue("@p" + i, values[i] ?? "");
        }
    }

    /// <summary>
    /// Checks that a month and a year are chosen, turns each dropdown into a filter field and a
    /// criteria fragment, and runs the report procedure. On success it binds the grid and stores
    /// the DataSet. Any validation or empty-result message leads to the grid being cleared at the
    /// end, and exceptions are logged, not rethrown.
    /// </summary>
    public void DisplayDatagridvalue()
    {
        criteria = string.Empty;
        try
        {
            // The checks compare with the placeholder texts inserted at index 0 of the month and
            // year lists.
            if (ddlMonth.SelectedValue.ToString() == "Select Month")
            {
                lblErrormsg.Text = "Please select Month";
            }
            else if (ddlYear.SelectedValue.ToString() == "Select Year")
            {
                lblErrormsg.Text = "Please select Year";
            }
            else
            {
                lblErrormsg.Text = "";
                //done if for all selection
                if (ddlFranchise.SelectedValue.ToString() == "All")
                {
                    divisionId = "";
                }
                else
                {
                    divisionId = ddlFranchise.SelectedValue.ToString();
                    criteria = "Franchise :" + ddlFranchise.SelectedItem.Text + ",";
                }
                if (ddlDealer.SelectedValue.ToString() == "All")
                {
                    distributorId = "";
                }
                else
                {
                    distributorId = ddlDealer.SelectedValue.ToString();

                    criteria = criteria + "Dealer:" + ddlDealer.SelectedItem.Text + ", ";
                }
                if (ddlOutputIn.SelectedValue.ToString() == "Reporting UOM")
                {
                    outputinId = "";
                }
                else
                {
                    outputinId = ddlOutputIn.SelectedValue.ToString();
                    criteria = criteria + "OutputIn:" + ddlOutputIn.SelectedItem.Text + ",";
                }
                if (ddlMajor.SelectedValue.ToString() == "All")
                {
                    majorId = "";
                }
                else
                {
                    majorId = ddlMajor.SelectedValue.ToString();
                    criteria = criteria + "Major:" + ddlMajor.SelectedItem.Text + ",";
                }
                if (ddlMinor.SelectedValue.ToString() == "All")
                {
                    minorId = "";
                }
                else
                {
                    minorId = ddlMinor.SelectedValue.ToString();
                    criteria = criteria + "Minor" + ddlMinor.SelectedItem.Text + ",";
                }
                if (ddlSKU.SelectedValue.ToString() == "All")
                {
                    itemId = "";
                }
                else
                {
                    itemId = ddlSKU.SelectedValue.ToString();
                    criteria = criteria + "SKU:" + ddlSKU.SelectedItem.Text + ",";
                }

                if (ddlRegion.SelectedValue.ToString() == "All")
                {
                    regionId = "";
                }
                else
                {
                    regionId = ddlRegion.SelectedValue.ToString();
                    criteria = criteria + "Region:" + ddlRegion.SelectedItem.Text + ",";
                }

                if (ddlStatus.SelectedValue.ToString() == "All")
                {
                    Status = "";
                }
                else
                {
                    // The status sent is the item's text, not its value. ListItem.ToString returns
                    // Text, e.g. "Good" rather than "1".
                    Status = ddlStatus.SelectedItem.ToString();
                    criteria = criteria + "Status:" + ddlStatus.SelectedItem.Text + ",";
                }

                // Month and year are always added to the criteria, after the optional filters.
                month = ddlMonth.SelectedValue.ToString();
                criteria = criteria + "Month:" + ddlMonth.SelectedItem.Text + ",";
                year = ddlYear.SelectedValue.ToString();
                criteria = criteria + "Year:" + ddlYear.SelectedItem.Text + " ";
                Session["criteria"] = criteria;

                // A fresh DataSet is created so a failed or empty run leaves no earlier tables
                // behind.
                dsPurSalReport = new DataSet();
                if (!string.IsNullOrEmpty(month) && !string.IsNullOrEmpty(year))
                {
                    // The procedure receives the month's first three letters, e.g. "January"
                    // becomes "Jan".
                    month = month.Substring(0, 3);
                    // With no dealer chosen, the user ID is sent and the dealer is left empty.
                    // With a dealer chosen, the dealer ID is sent and the user is left empty. The
                    // procedure call is otherwise the same in both branches.
                    if (distributorId == string.Empty)
                    {
                        string strSql = "EXEC prPurchaseAndSalesReport ?,?,?,?,?,?,?,?,?,?,?";

                        OdbcDataAdapter da = new OdbcDataAdapter(strSql, connectionString);
                        AddReportParameters(da.SelectCommand, strUserId, "");
                        // A CommandTimeout of 0 lets the procedure run without a time limit.
                        da.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prPurchaseAndSalesReport";
                        da.Fill(dsPurSalReport);
                        // dgItem_ItemCreated reads this count to find the last three cells of each
                        // row, so it must be stored before DataBind raises ItemCreated.
                        Session["ColumnsCount"] = dsPurSalReport.Tables[0].Columns.Count;
                        if (dsPurSalReport.Tables[0].Rows.Count > 0)
                        {
                            btnExportExcel.Enabled = true;
                            // Binding comes before the Session store, so dgItem_ItemCreated reads
                            // the new ColumnsCount and colour map during this bind.
                            dgItem.DataSource = dsPurSalReport;
                            dgItem.DataBind();
                            navigatorSetting(true);
                            // dsPurSalReport is read by paging and by export. dsPurSalReportAll
                            // keeps the same object under a second key.
                            Session["dsPurSalReport"] = dsPurSalReport;
                            Session["dsPurSalReportAll"] = dsPurSalReport;
                        }
                        else
                        {
                            lblErrormsg.Text = "Data Not Found.";
                        }
                    }
                    else
                    {
                        string strSql = "EXEC prPurchaseAndSalesReport ?,?,?,?,?,?,?,?,?,?,?";
                        OdbcDataAdapter da = new OdbcDataAdapter(strSql, connectionString);
                        AddReportParameters(da.SelectCommand, "", distributorId);
                        da.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prPurchaseAndSalesReport";
                        da.Fill(dsPurSalReport);
                        Session["ColumnsCount"] = dsPurSalReport.Tables[0].Columns.Count;
                        if (dsPurSalReport.Tables[0].Rows.Count > 0)
                        {
                            btnExportExcel.Enabled = true;
                            dgItem.DataSource = dsPurSalReport;
                            dgItem.DataBind();
                            navigatorSetting(true);
                            Session["dsPurSalReport"] = dsPurSalReport;
                            Session["dsPurSalReportAll"] = dsPurSalReport;
                        }
                        else
                        {
                            lblErrormsg.Text = "Data Not Found.";
                        }
                    }
                }
            }

            // Any message set above, whether for validation or for no data, empties the grid and
            // hides the pager.
            if (!string.IsNullOrEmpty(lblErrormsg.Text))
            {
                dgItem.DataSource = null;
                dgItem.DataBind();
                navigatorSetting(false);
            }
        }
        catch (Exception ex1)
        {
            exp.WriteToLog("JALTELIOPurchaseSalesReport.aspx.cs :btnGenerate_Click() ", ex1.ToString());
        }
    }

    protected void dgItem_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        int count = 10;
        for (int bound = count; bound < dgItem.Columns.Count; bound++)
        {

        }
    }

    /// <summary>
    /// Wraps each style string from Session in double quotes so it can follow style= directly in
    /// the generated HTML. A missing entry gives "" because concatenating a null string yields
    /// empty text.
    /// </summary>
    public void fetchExcelCss()
    {
        this.excelHeader = "\"" + ((string)HttpContext.Current.Session["excelHeader"]) + "\"";
        this.excelTitle = "\"" + ((string)HttpContext.Current.Session["excelTitle"]) + "\"";
        this.excelTD = "\"" + ((string)HttpContext.Current.Session["excelTD"]) + "\"";
        this.excelTotal = "\"" + ((string)HttpContext.Current.Session["excelTotal"]) + "\"";
        this.excelMainHeader = "\"" + ((string)HttpContext.Current.Session["excelMainHeader"]) + "\"";
        this.excelTable = "\"" + ((string)HttpContext.Current.Session["excelTable"]) + "\"";
    }

    /// <summary>
    /// Writes the stored report as HTML into a timestamped .xls file under the page's folder, opens
    /// it in a new window through a startup script, and then reruns the report so the grid is bound
    /// again on this postback.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        try
        {
            string filename = string.Empty;
            // The name uses a minute-level timestamp, e.g.
            // PurchaseAndSalesIndexReport2024Mar151030.xls style, so a second export in the same
            // minute reuses the name and the old file is deleted first.
            string sFileName1 = "PurchaseAndSalesIndexReport" + System.DateTime.Now.ToString("yyyyMMMddhhmm") + ".xls";
            filename = Server.MapPath(sFileName1);

            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            System.IO.StringWriter tw = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter hw = new System.Web.UI.HtmlTextWriter(tw);
            DataSet ds = (DataSet)Session["dsPurSalReport"];
            string criteria;
            criteria = (Session["criteria"]).ToString();
            if (ds != null)
            {
                // The empty arguments leave the control and column-group text blank, and both
                // flags true select the header and total formatting paths in the builder.
                string strContent = Export_Master_PurchaseAndSales("", "PurchaseAndSalesIndexReport", "", "", criteria, ds, true, true);
                StreamWriter sw = File.AppendText(filename);
                sw.WriteLine(strContent);
                sw.Close();

                // The script is registered once per response, using the key "clientScript".
                string scriptString = "<script language=JavaScript>window.open('" + sFileName1 + "','PurchaseAndSalesIndexReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", scriptString);
                }
            }
            // The grid is rebuilt from the database because its data source is not restored
            // automatically on this postback.
            DisplayDatagridvalue();
        }
        catch (Exception ex1)
        {
            exp.WriteToLog("JALTELIOPurchaseSalesReport.aspx.cs :btnExportExcel_Click() ", ex1.ToString());
        }
    }
    
    //**** START TO First and Last word for over based columns for excel
    public string FirstString(string s)
    {
        // Returns the text before the first underscore, e.g. "Jan_Sales" gives "Jan". It returns
        // "" when there is no underscore or when the underscore is the first character.
        int length = s.Length;
        int positionOfSpace = s.IndexOf("_");
        if (positionOfSpace > 0)
        {
            return s.Substring(0, positionOfSpace);
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// Returns the text after the first underscore, e.g. "Jan_Sales" gives "Sales" and "A_B_C"
    /// gives "B_C". It returns "" under the same conditions as FirstString.
    /// </summary>
    public string LastString(string s)
    {
        int length = s.Length;
        int positionOfSpace = s.IndexOf("_");
        int start = positionOfSpace + 1;
        if (positionOfSpace > 0)
        {
            return s.Substring(start);
        }
        else
        {
            return "";
        }
    }
    //**** End to First and Last word for over based columns for excel
    public string Export_Master_PurchaseAndSales(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        // Builds an HTML table that Excel can open. The first pass sorts columns into grouped ones
        // (names with "_") and plain ones. Then come the title, criteria and generated-on rows, a
        // first header row with a "Month" band over the groups, a second header row with one band
        // per group suffix, and one row per data row with its cells formatted by content.
        fetchExcelCss();
        bool BlankHeader = false;
        ArrayList headerArrayList = new ArrayList();
        ArrayList itemArrayList = new ArrayList();
        ArrayList itemNameArrayList = new ArrayList();
        string firstRowColumnAdded = "";
        Dictionary<string, string> colorMap = new Dictionary<string, string>();
        // Builds a status-to-colour map from the same setting string as ddlStatus. For
        // "1:Good:#00FF00", color is "Good" and color2 is "#00FF00". A repeated status text makes
        // Dictionary.Add throw.
        string strColorCodes = Convert.ToString(Session["strColorRange"]);
        string[] colorArray = strColorCodes.Split('|');
        for(int i=0;i<colorArray.Length;i++)
        {
            string color1 = colorArray[i].Substring(colorArray[i].IndexOf(':') + 1);
            string color2 = color1.Substring(color1.IndexOf(':')+1);
            string color = color1.Substring(0, color1.IndexOf(':'));
            colorMap.Add(color, color2);
        }

        int headerCount = 0;
        System.Text.StringBuilder sb = null;
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "JALTELIOPurchaseSalesReport Class, Export_Master_PurchaseAndSales Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export_Master_PurchaseAndSales Function, Begin";
        try
        {
            // For each grouped column, headerArrayList keeps the distinct suffixes and
            // itemNameArrayList the distinct full names. Plain columns go to itemArrayList in
            // order. For example, Jan_Purchase, Feb_Purchase, Jan_Sales and Item give suffixes
            // Purchase and Sales and one plain column, Item.
            for (int col = 0; col <= oDS.Tables[0].Columns.Count - 1; col++)
            {
                string header = oDS.Tables[0].Columns[col].ColumnName.ToString();

                if (header.Contains("_"))
                {
                    bool IsItemAdded = true;
                    bool IsItemNameAdded = true;
                    string FinalHeader = this.LastString(header);
                    string finalItemHeader = header;
                    if (headerArrayList.Count > 0)
                    {
                        for (int loopVariable = 0; loopVariable < headerArrayList.Count; loopVariable++)
                        {
                            string ExistingHeaderValue = (string)headerArrayList[loopVariable];
                            if (ExistingHeaderValue == FinalHeader)
                            {
                                IsItemAdded = false;
                            }
                        }
                        if (IsItemAdded)
                        {
                            headerArrayList.Add(this.LastString(header));
                        }
                    }
                    else if (headerArrayList.Count == 0)
                    {
                        headerArrayList.Add(this.LastString(header));
                    }

                    if (itemNameArrayList.Count > 0)
                    {
                        for (int loopVari = 0; loopVari < itemNameArrayList.Count; loopVari++)
                        {
                            string ItemNameHeaderValue = (string)itemNameArrayList[loopVari];
                            if (ItemNameHeaderValue == finalItemHeader)
                            {
                                IsItemNameAdded = false;
                            }
                        }
                        if (IsItemNameAdded)
                        {
                            itemNameArrayList.Add(finalItemHeader);
                        }
                    }
                    else if (itemNameArrayList.Count == 0)
                    {
                        itemNameArrayList.Add(finalItemHeader);
                    }
                }
                else
                {
                    itemArrayList.Add(oDS.Tables[0].Columns[col].ColumnName.ToString());
                }
            }

            System.IO.StringWriter tw = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter hw = new System.Web.UI.HtmlTextWriter(tw);
            sb = new System.Text.StringBuilder();
            if (oDS.Tables.Count > 0)
            {
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                // The title cell spans every column of the first table. Its closing tags are
                // appended inside the table loop that follows.
                sb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
                BlankHeader = true;// for item name row added exactly one time
                string genText = " Generated On " + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss") + " ";
                for (int intLoopVar = 0; intLoopVar < oDS.Tables.Count; intLoopVar++)
                {
                    int tblColumns = oDS.Tables[intLoopVar].Columns.Count;
                    if (isColumnHeader)
                    {
                        sb.Append("</TD></tr>");
                        sb.Append("<tr><TD colspan=" + tblColumns + " style=" + excelMainHeader.ToString() + ">" + Control);
                        sb.Append("</TD></tr>");
                        sb.Append("<tr><TD colspan=" + tblColumns + " style=" + excelTitle.ToString() + ">" + Criteria);
                        sb.Append("</TD></tr>");
                        sb.Append("<tr><TD colspan=" + tblColumns + " style=" + excelTitle.ToString() + ">" + genText);
                        sb.Append("</TD></tr>");
                        sb.Append("</table>");
                        // The data table uses a one-pixel border, so the file shows grid lines
                        // when opened in Excel.
                        sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        sb.Append("<tr style=" + excelHeader.ToString() + ">");
                        // The "Month" band spans as many columns as there are distinct group
                        // suffixes, e.g. 2 for Purchase and Sales. The plain column names follow
                        // as single cells.
                        string bandingTD = " <TD colspan=\"" + headerArrayList.Count + "\"class=\"ReportHeader DataGridFixedHeader\" align=\"center\" valign=middle>Month</TD>";
                        string itemValue = "";
                        for (int itemIndex = 0; itemIndex < itemArrayList.Count; itemIndex++)
                        {
                            itemValue = itemValue + "<TD \"class=\"ReportHeader DataGridFixedHeader\" style=\"text-align :center;\" valign=middle >" + itemArrayList[itemIndex].ToString() + "</TD>";
                        }
                        sb.Append(bandingTD);
                        sb.Append(itemValue);
                        sb.Append("</tr>");
                        // From here on BlankHeader is false in this loop, so plain columns get an
                        // empty cell in the second header row.
                        BlankHeader = false;
                        sb.Append("<tr style=" + excelHeader.ToString() + ">");
                        for (int eachColumn = 0; eachColumn <= oDS.Tables[intLoopVar].Columns.Count - 1; eachColumn++)
                        {
                            string headerValue = oDS.Tables[intLoopVar].Columns[eachColumn].ColumnName.ToString();
                            int m = 0;
                            // headerValue is trimmed after the first "~" only when colGroup names
                            // a brand or item grouping. The cells written below use the column
                            // name read again into header.
                            var spiltvalue = new CLImport.TestMailImport();
                            var val = colGroup;

                            if (!(headerValue.Contains("-") || headerValue.Contains("-")))
                            {
                                if (val != null)
                                {
                                    if (val.Contains("BRAND") || val.Contains("BRANDALIAS") || val.Contains("ITEMALIAS") || val.Contains("ITEM"))
                                    {

                                        if (headerValue.Contains("~"))
                                        {
                                            m = headerValue.IndexOf("~");
                                            string outcome = headerValue.Substring(m + 1);
                                            headerValue = outcome;
                                        }
                                    }
                                }
                            }

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    string header = oDS.Tables[intLoopVar].Columns[eachColumn].ColumnName.ToString();
                                    int subSeqStartFrom = 0;
                                    // Each ":{...}" segment is replaced by "-", and a leading "-"
                                    // is dropped. For example, "Sales:{12}Qty" becomes
                                    // "Sales-Qty", and ":{12}Qty" becomes "-Qty" and then "Qty".
                                    if (header.IndexOf(":{") >= 0)
                                    {
                                        string tmpstring = "";
                                        while (header.IndexOf(":{") >= 0)
                                        {
                                            m = header.IndexOf("}");
                                            subSeqStartFrom = header.IndexOf(":{");
                                            tmpstring = header.Substring(subSeqStartFrom, m - subSeqStartFrom + 1);
                                            header = header.Replace(tmpstring, "-");
                                            if (header.IndexOf("-") == 0)
                                            {
                                                m = header.IndexOf("-");
                                                tmpstring = header.Substring(m + 1);
                                                header = tmpstring;
                                            }
                                        }
                                        // Each pass takes the ":" at the first colon and replaces
                                        // every colon at once, so the loop ends after one pass.
                                        while (header.IndexOf(":") >= 0)
                                        {
                                            tmpstring = header.Substring(header.IndexOf(":"), 1);
                                            tmpstring = header.Replace(tmpstring, "");
                                            header = tmpstring;
                                        }

                                        sb.Append("<td> " + header + " </td>");
                                    }
                                    else if (header.ToString().Contains("}"))
                                    {
                                        string headerValuetxt = header.Substring(header.IndexOf('}'), (header.Length - header.IndexOf('}')));
                                        sb.Append("<td> " + headerValuetxt.ToString().Replace("}", "").Replace("{", "") + " </td>");
                                    }
                                    else if (header.Contains("_"))
                                    {
                                        BlankHeader = false;
                                        string headerSplit = "";
                                        string DistributorColumn = oDS.Tables[intLoopVar].Columns[eachColumn].ColumnName.ToString();
                                        headerSplit = this.LastString(DistributorColumn);
                                        for (int loopVari = 0; loopVari < headerArrayList.Count; loopVari++)
                                        {
                                            string ExistingHeader = headerArrayList[loopVari].ToString();
                                            if (firstRowColumnAdded != ExistingHeader)
                                            {
                                                if (ExistingHeader == headerSplit)
                                                {
                                                    for (int count1 = 0; count1 < itemNameArrayList.Count; count1++)
                                                    {
                                                        string itemHeader = itemNameArrayList[count1].ToString();
                                                        if (itemHeader.Contains(ExistingHeader))
                                                        {
                                                            headerCount++;
                                                        }
                                                    }
                                                    firstRowColumnAdded = ExistingHeader;
                                                    string tdGenerating = "<TD colspan=\"" + headerCount + "\"class=\"ReportHeader DataGridFixedHeader\" align=\"center\" valign=middle>" + ExistingHeader + "</TD>";
                                                    sb.Append(tdGenerating);
                                                    headerCount = 0;
                                                }
                                            }
                                        }

                                    }
                                    else if (BlankHeader)
                                    {
                                        sb.Append("<td align=center valign=middle> " + header.ToString() + " </td>");
                                    }
                                    else
                                    {
                                        sb.Append("<td align=center valign=middle>    </td>");
                                    }
                                }
                            }


                            if (!isSrno)
                            {
                                if (isColumnHeader && oDS.Tables[intLoopVar].Columns[eachColumn].ColumnName != "SL")
                                {
                                    sb.Append("<td align=center valign=middle> " + oDS.Tables[intLoopVar].Columns[eachColumn].ColumnName.ToString() + " </td>");
                                }
                            }
                        }
                        sb.Append("</tr>");
                        // A third header row of group prefixes (FirstString) is written only when
                        // BlankHeader is still true at this point.
                        if (BlankHeader)
                        {
                            sb.Append("<tr style=" + excelHeader.ToString() + ">");
                            for (int eachColumn = 0; eachColumn <= oDS.Tables[0].Columns.Count - 1; eachColumn++)
                            {
                                string colHeader = oDS.Tables[0].Columns[eachColumn].ColumnName.ToString();
                                string firstval = FirstString(colHeader);
                                if (!colHeader.Contains("_"))
                                {
                                    sb.Append("<td></td>");
                                }
                                else
                                {
                                    string outPut = "<TD  class=\"ReportHeader DataGridFixedHeader\" align=\"Center\" valign=middle>" + firstval + "</TD>\n";
                                    sb.Append(outPut);
                                }
                            }
                            sb.Append("</tr>");
                        }
                    }

                    // One HTML row per data row. excelCondition is reset for each row so a marker
                    // cell stops only the rest of its own row.
                    for (int rCount = 0; rCount <= oDS.Tables[intLoopVar].Rows.Count - 1; rCount++)
                    {
                        bool excelCondition = false;
                        sb.Append("<tr valign=middle style = " + excelTD.ToString() + ">");
                        for (int count = 0; count <= oDS.Tables[intLoopVar].Columns.Count - 1; count++)
                        {
                            if (!excelCondition)
                            {
                                bool isNum = false;
                                if (count <= Convert.ToInt32(oDS.Tables[intLoopVar].Columns.Count - 1))
                                {
                                    // Numeric tests use the part after the first "_", so
                                    // "Good_12.5" is tested as "12.5". A value without "_" is
                                    // tested whole, because IndexOf gives -1 and +1 makes it 0.
                                    // The text "NA" is treated as numeric.
                                    if (oDS.Tables[intLoopVar].Rows[rCount][count].ToString().Substring((oDS.Tables[intLoopVar].Rows[rCount][count].ToString()).IndexOf('_') + 1) == "NA")
                                    {
                                        isNum = true;
                                    }
                                    else
                                    {
                                        isNum = this.IsNumeric(oDS.Tables[intLoopVar].Rows[rCount][count].ToString().Substring((oDS.Tables[intLoopVar].Rows[rCount][count].ToString()).IndexOf('_') + 1));
                                    }
                                }
                                else
                                {
                                    isNum = this.IsNumeric(oDS.Tables[intLoopVar].Rows[rCount][count].ToString());
                                }

                                string colValue = "";
                                // Only for titles containing "SALES SUMMARY": the session names a
                                // subtotal column whose value marks the row as a subtotal. This
                                // page's title does not contain that text, so colValue stays empty
                                // here.
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {
                                    string subTotal = (string)HttpContext.Current.Session["SalesSubTotal"];
                                    if (subTotal == null || subTotal == "")
                                    {
                                        colValue = "";
                                    }
                                    else
                                    {
                                        colValue = (oDS.Tables[intLoopVar].Rows[rCount][subTotal]).ToString();
                                    }
                                }
                                string outcomeValue;
                                outcomeValue = (oDS.Tables[intLoopVar].Rows[rCount][count]).ToString();
                                // The formatting below runs when both flags are true, which is how
                                // btnExportExcel_Click calls this method.
                                if (isSrno && isColumnHeader)
                                {
                                    // The totals test looks at the current cell's own text, so
                                    // only a cell reading SUBTOTAL or GRANDTOTAL, or a
                                    // subtotal-marked row, gets the total style.
                                    if ((colValue == "SUBTOTAL") || (outcomeValue == "SUBTOTAL") || (outcomeValue == "GRANDTOTAL"))
                                    {
                                        if (isNum)
                                        {
                                            if (oDS.Tables[intLoopVar].Rows[rCount][count].ToString().Contains("."))
                                            {
                                                sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[intLoopVar].Rows[rCount][count].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                // Whole numbers drop the two-decimal Excel number
                                                // format from the total style, so 120 is not shown
                                                // as 120.00.
                                                sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[intLoopVar].Rows[rCount][count].ToString() + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            // Text in a total row is left-aligned by swapping
                                            // "right" for "left" in the style string.
                                            sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[intLoopVar].Rows[rCount][count].ToString() + "</td>");
                                        }
                                    }
                                    else if (isNum)
                                    {
                                        // Decimal and "NA" values take the merged-pair path.
                                        // Columns from index 24 onward are written only on even
                                        // rows with rowspan 2, so each odd row reuses the cell
                                        // above, as the grid does in dgItem_ItemCreated.
                                        if ((oDS.Tables[intLoopVar].Rows[rCount][count].ToString().Contains(".")) || (oDS.Tables[intLoopVar].Rows[rCount][count].ToString().Contains("NA")))
                                        {
                                            if (count < 24)
                                                sb.Append("<td align=center>" + oDS.Tables[intLoopVar].Rows[rCount][count].ToString() + "</td>");
                                            else if (count == Convert.ToInt32(oDS.Tables[intLoopVar].Columns.Count - 1))
                                            {
                                                // The last column holds "status_value". The part
                                                // before "_" picks the background from colorMap and
                                                // the part after is shown. For example, "Good_12.5"
                                                // gives a cell with the colour mapped to "Good" and
                                                // text 12.5. An unknown status key throws
                                                // KeyNotFoundException.
                                                if (rCount % 2 == 0)
                                                {
                                                    sb.Append("<TD bgcolor=" + colorMap[oDS.Tables[intLoopVar].Rows[rCount][count].ToString().Substring( 0,(oDS.Tables[intLoopVar].Rows[rCount][count].ToString()).IndexOf('_'))] + " align=center valign=middle rowspan=\"" + 2 + "\">" + oDS.Tables[intLoopVar].Rows[rCount][count].ToString().Substring((oDS.Tables[intLoopVar].Rows[rCount][count].ToString()).IndexOf('_') + 1) + "</TD>");
                                                }
                                            }
                                            else
                                            {
                                                if (rCount % 2 == 0)
                                                {
                                                    sb.Append("<TD align=center valign=middle rowspan=\"" + 2 + "\">" + oDS.Tables[intLoopVar].Rows[rCount][count].ToString() + "</TD>");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            sb.Append("<td align=center valign=middle>" + oDS.Tables[intLoopVar].Rows[rCount][count].ToString() + "</td>");
                                        }
                                    }
                                    else if (oDS.Tables[intLoopVar].Rows[rCount][count].ToString().IndexOf(":") >= 0)
                                    {
                                        // Text whose first colon is at index 14 or 15 is written
                                        // unchanged. Otherwise a value containing ":{" is cut to
                                        // the text after its first colon.
                                        if(oDS.Tables[intLoopVar].Rows[rCount][count].ToString().IndexOf(":") != 14 && (oDS.Tables[intLoopVar].Rows[rCount][count].ToString().IndexOf(":") != 15))
                                        {
                                            if(!oDS.Tables[intLoopVar].Rows[rCount][count].ToString().Contains(":{"))
                                            {
                                                sb.Append("<td align=center valign=middle>" + oDS.Tables[intLoopVar].Rows[rCount][count].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td align=center valign=middle>" + oDS.Tables[intLoopVar].Rows[rCount][count].ToString().Substring((oDS.Tables[intLoopVar].Rows[rCount][count].ToString()).IndexOf(":") + 1) + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            sb.Append("<td align=center valign=middle>" + oDS.Tables[intLoopVar].Rows[rCount][count].ToString() + "</td>");
                                        }
                                    }
                                    else if (oDS.Tables[intLoopVar].Rows[rCount][count].ToString().IndexOf("}") >= 0)
                                    {
                                        // Values with "}" keep only the text after the first
                                        // brace, e.g. "{3}North" gives "North".
                                        sb.Append("<td align=center valign=middle>" + oDS.Tables[intLoopVar].Rows[rCount][count].ToString().Substring((oDS.Tables[intLoopVar].Rows[rCount][count].ToString()).IndexOf("}") + 1) + "</td>");
                                    }
                                    else
                                    {
                                        sb.Append("<td align=center valign=middle>" + oDS.Tables[intLoopVar].Rows[rCount][count].ToString() + "</td>");

                                    }
                                }

                                // This path and the two below run only when isSrno or
                                // isColumnHeader is false. A GRANDTOTAL or AVAILABILITY cell then
                                // stops the rest of that row's cells from being written.
                                if (isSrno && !isColumnHeader && oDS.Tables[intLoopVar].Columns[count].ColumnName != "GRANDTOTAL")
                                {
                                    string value1 = oDS.Tables[intLoopVar].Rows[rCount][count].ToString();
                                    if (value1 == "GRANDTOTAL" || value1 == "AVAILABILITY")
                                    {
                                        excelCondition = true;
                                    }
                                    else
                                    {
                                        sb.Append("<td align=center valign=middle>" + oDS.Tables[intLoopVar].Rows[rCount][count].ToString() + "</td>");
                                    }

                                }

                                // Without serial handling, an SL column is left out of the output.
                                if (!isSrno)
                                {
                                    if (isColumnHeader && oDS.Tables[intLoopVar].Columns[count].ColumnName != "SL")
                                    {
                                        sb.Append("<td align=center valign=middle>" + oDS.Tables[intLoopVar].Rows[rCount][count].ToString() + "</td>");
                                    }
                                }

                                if (!isSrno && !isColumnHeader && oDS.Tables[intLoopVar].Columns[count].ColumnName != "SL" && oDS.Tables[intLoopVar].Columns[count].ColumnName != "GRANDTOTAL")
                                {
                                    string value2 = oDS.Tables[intLoopVar].Rows[rCount][count].ToString();
                                    if (value2 == "GRANDTOTAL" || value2 == "AVAILABILITY")
                                    {
                                        excelCondition = true;
                                    }
                                    else
                                    {
                                        sb.Append("<td align=center valign=middle>" + oDS.Tables[intLoopVar].Rows[rCount][count].ToString() + "</td>");
                                    }
                                }
                            }
                        }
                        sb.Append("</tr>");
                    }
                }
                sb.Append("</table>");
                HttpContext.Current.Session["ErrorPosition"] = "JALTELIOPurchaseSalesReport Class, Export_Master_PurchaseAndSales Function, End";
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are caught here. Whatever has been built so far is still returned.
            exp.WriteToLog("Export_Master_PurchaseAndSales Function", ex.ToString());
        }
        // The caller writes this string as the whole file content.
        return sb.ToString();
    }

    /// <summary>
    /// Tries int first and then double. For example, "12" and "12.5" pass and "NA" fails. The
    /// double parse uses the current culture, so which separators count depends on the server's
    /// culture.
    /// </summary>
    public bool IsNumeric(string NDays)
    {
        bool result;
        int number;
        result = int.TryParse(NDays, out number);
        if (!result)
        {
            double number1;
            result = double.TryParse(NDays, out number1);
        }
        return result;
    }

    protected void dgItem_PreRender(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Shows or hides the three pager controls together. It is called with false whenever the grid
    /// is cleared and with true after a successful bind.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    #endregion
    #region second datagrid things

    /// <summary>
    /// Each navigator passes the target page index as its command argument. The grid rebinds from
    /// the Session DataSet, which is null after a filter change, in which case an empty grid is
    /// bound.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgItem.CurrentPageIndex = int.Parse(e.CommandArgument.ToString());
        oDS = (DataSet)Session["dsPurSalReport"];
        dgItem.DataSource = oDS;
        dgItem.DataBind();
    }

    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgItem.CurrentPageIndex = int.Parse(e.CommandArgument.ToString());
        oDS = (DataSet)Session["dsPurSalReport"];
        dgItem.DataSource = oDS;
        dgItem.DataBind();
    }

    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgItem.CurrentPageIndex = int.Parse(e.CommandArgument.ToString());
        oDS = (DataSet)Session["dsPurSalReport"];
        dgItem.DataSource = oDS;
        dgItem.DataBind();
    }

   
    #endregion second datagrid things

    protected void dgItem_ItemCreated(Object sender, DataGridItemEventArgs e)
    {
        //for changed data grid based upon two columns
        int count = Convert.ToInt16(Session["ColumnsCount"]);
        // ColumnsCount is a column count, so count becomes the index of the last cell. With 12
        // columns, the last three cells are 9, 10 and 11.
        count--;
        Dictionary<string, string> colorMap = new Dictionary<string, string>();
        string strColorCodes = Convert.ToString(Session["strColorRange"]);
        string[] colorArray = strColorCodes.Split('|');
        // The colour map is rebuilt from the session setting string for every grid item. Entries
        // follow the value:text:colour layout parsed in Page_Load.
        for (int i = 0; i < colorArray.Length; i++)
        {
            string color1 = colorArray[i].Substring(colorArray[i].IndexOf(':') + 1);
            string color2 = color1.Substring(color1.IndexOf(':') + 1);
            string color = color1.Substring(0, color1.IndexOf(':'));
            colorMap.Add(color, color2);
        }
        // The header row's drawing is handed to NewRenderMethod, which writes the grouped header
        // rows.
        switch (e.Item.ItemType)
        {
            case ListItemType.Header:
                e.Item.SetRenderMethodDelegate(NewRenderMethod);
                break;
        }

        // Rows are handled in pairs. The even row's last three cells span two rows, and the odd
        // row below loses those cells. Header and footer items have ItemIndex -1, and -1 % 2 is -1
        // in C#, so neither branch touches them.
        if (e.Item.ItemIndex % 2 == 0)
        {
            e.Item.Cells[count - 2].RowSpan = 2;
            e.Item.Cells[count - 1].RowSpan = 2;
            e.Item.Cells[count].RowSpan = 2;
            if (!string.IsNullOrEmpty(e.Item.Cells[count].Text) && e.Item.Cells[count].Text != "" && e.Item.Cells[count].Text != "&nbsp;")
            {
                // The last cell's text is "status_value". For example, "Good_12.5" gets the
                // background mapped to "Good" by ColorTranslator.FromHtml, and then its text is
                // cut to "12.5".
                string colorKey = e.Item.Cells[count].Text.Substring(0, e.Item.Cells[count].Text.IndexOf('_'));
                Color c = ColorTranslator.FromHtml(colorMap[colorKey]);
                e.Item.Cells[count].BackColor = c;
            }
            e.Item.Cells[count].Text = e.Item.Cells[count].Text.Substring((e.Item.Cells[count].Text).IndexOf('_') + 1);
        }
        // Cells are removed from the end backwards so the earlier indexes stay valid during
        // removal.
        if (e.Item.ItemIndex % 2 == 1)
        {
            e.Item.Cells.RemoveAt(count);
            e.Item.Cells.RemoveAt(count - 1);
            e.Item.Cells.RemoveAt(count - 2);
        }

    }

    /// <summary>
    /// Writes the grid header as grouped rows. It first gathers the distinct "_" suffixes of the
    /// header cell texts, then writes a row with the plain headers and any leading group prefix
    /// band, and then a row of suffix bands and blank cells. Errors are logged, not rethrown.
    /// </summary>
    public void NewRenderMethod(HtmlTextWriter writer, Control ctl)
    {
        try
        {
            ArrayList headers = new ArrayList();
            ArrayList items = new ArrayList();
            countForBlankHeader = ctl.Controls.Count;
            Boolean blankheader = false; // for writing header based column name was written exacly 1 time
            for (int Rowcount = 0; Rowcount <= ctl.Controls.Count - 1; Rowcount++)
            {
                TableCell cell1 = (TableCell)ctl.Controls[Rowcount];

                // Only header texts containing "_" take part in grouping. headers keeps the
                // distinct suffixes, and items keeps the distinct values of the itemName field.
                if (cell1.Text.Contains("_"))
                {
                    bool IsHeaderExist = true;
                    bool IsItemExist = true;
                    this.header = this.LastString(cell1.Text);
                    if (headers.Count > 0)
                    {
                        for (int headerLoop = 0; headerLoop < headers.Count; headerLoop++)
                        {
                            string ExistingHeader = (string)headers[headerLoop];
                            if (ExistingHeader == this.header)
                            {
                                IsHeaderExist = false;
                            }
                        }
                        if (IsHeaderExist)
                        {
                            headers.Add(this.LastString(cell1.Text));
                        }
                    }
                    else if (headers.Count == 0)
                    {
                        headers.Add(this.LastString(cell1.Text));
                    }

                    // items is compared and filled with itemName, not the cell text, so its
                    // content depends on that field alone.
                    if (items.Count > 0)
                    {
                        for (int loopvar = 0; loopvar < items.Count; loopvar++)
                        {
                            this.item = (string)items[loopvar];
                            if (this.item == itemName)
                            {
                                IsItemExist = false;
                            }
                        }
                        if (IsItemExist)
                        {
                            items.Add(itemName);
                        }
                    }
                    else if (items.Count == 0)
                    {
                        items.Add(itemName);
                    }
                }
            }

            string headerVariable = "";
            string itemVariable = "";
            int headerCount = 0;
            string headerHTML = "";
            // First header row: each plain header cell is rendered as itself with colspan 1 and
            // the header classes.
            writer.Write("<TR>\n");
            string headerColumns = "";
            for (int rowcount = 0; rowcount <= ctl.Controls.Count - 1; rowcount++)
            {
                TableCell cell = (TableCell)ctl.Controls[rowcount];
                headerColumns = FirstString(cell.Text);
                if (!cell.Text.Contains("_"))
                {
                    // An eight-character text containing "-20", such as a three-letter month, a
                    // dash and a four-digit year, becomes the month, an apostrophe and the year's
                    // last two digits.
                    if (cell.Text.Contains("-20") && cell.Text.Length == 8)
                    {
                        string[] splitdate = (cell.Text).Split(new char[] { '-' });
                        cell.Text = splitdate[0] + "'" + (splitdate[1]).Substring(2, 2);
                    }
                    cell.Attributes.Add("colspan", "1");
                    cell.Attributes.Add("class", "ReportHeader DataGridFixedHeader");
                    cell.RenderControl(writer);
                }
                else if (rowcount == 0)
                {
                    // A grouped cell writes a band only when it is the first cell. The band spans
                    // the number of distinct suffixes and shows that cell's prefix. Grouped cells
                    // in other positions add nothing to this row.
                    writer.Write("<TD align=Center colspan=\"" + headers.Count + "\"class=\"ReportHeader DataGridFixedHeader\" Height=\"5px\" >" + headerColumns + "</TD>");
                }
            }
            writer.Write("</TR>\n");

            // Second header row: for each cell, the suffixes are scanned in order. The first
            // suffix found in the cell text that differs from firstRowColumnAdded writes a band
            // and ends the scan.
            for (int column = 0; column <= ctl.Controls.Count - 1; column++)
            {
                TableCell cell = (TableCell)ctl.Controls[column];
                for (int value = 0; value < headers.Count; value++)
                {
                    headerVariable = headers[value].ToString();
                    if (!cell.Text.Contains(headerVariable))
                    {
                        if (firstRowColumnAdded.Length > 0)
                        {
                            if (cell.Text.Contains(firstRowColumnAdded))
                            {
                                blankheader = false;
                            }
                            else if (cell.Text.Contains(headerVariable))
                            {
                                blankheader = false;
                            }
                            else
                            {
                                blankheader = true;
                            }
                        }
                        else
                        {
                            blankheader = true;
                        }
                    }
                    else
                    {
                        blankheader = false;
                        // The band spans the number of items containing the suffix. Recording the
                        // suffix in firstRowColumnAdded stops the next cells in the same group
                        // from writing a second band.
                        if (firstRowColumnAdded != headerVariable)
                        {
                            for (int itemIndex = 0; itemIndex < items.Count; itemIndex++)
                            {
                                itemVariable = items[itemIndex].ToString();
                                if (itemVariable.Contains(headerVariable))
                                {
                                    headerCount++;
                                }
                            }
                            firstRowColumnAdded = headerVariable;
                            string outPut = "<TD align=center colspan=\"" + headerCount + "\"class=\"ReportHeader DataGridFixedHeader\"    Height=\"5px\" >" + headers[value].ToString() + "</TD>";
                            headerCount = 0;
                            writer.Write(outPut);
                            break;
                        }
                    }
                }
                // The blankheader value left by the last suffix checked decides whether this cell
                // adds an empty placeholder.
                if (blankheader)
                {
                    writer.Write("<TD align=center class=\"ReportHeader DataGridFixedHeader\"  Height=\"5px\" >" + "" + "</TD>");
                }
            }
            // Opens a TR tag that this method does not close.
            writer.RenderBeginTag("TR");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeClosureReport.aspx.cs :NewRenderMethod() ", ex.ToString());
        }
    }


    #region distributorchange

    /// <summary>
    /// Rebuilds the dealer list for the chosen division and region, then clears the grid. This is
    /// the same query as ddlFranchise_SelectedIndexChanged up to its last clause.
    /// </summary>
    protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
    {
        //fill value for dealer 
        query = string.Empty;
        query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' ";
        if (Convert.ToInt32(ddlFranchise.SelectedIndex) != 0)
        {
            query = query + " and DistributorDivisionVerification.DivisionId = '" + EscapeSql(ddlFranchise.SelectedValue) + "'";
        }
        if (Convert.ToInt32(ddlRegion.SelectedIndex) != 0)
        {
            string levelQuery = "select LevelName from arealevelsequence where seqNo=( select isnull(name,'2') from SETTINGS where id='PortalRegionSequence')";
            stateRegionName = dmGen.ReturnScaler(connectionString, levelQuery);
            query = query + " and PDistributor.AREAID in (select areaid from dbo.arealevelmaster where " + stateRegionName + "ID in ('" + EscapeSql(ddlRegion.SelectedValue) + "'))";
        }
        // Here the area limit matches AreaParentId against the single session UserAreaID, not
        // against every area mapped to the user in UserAreaMapping.
        query = query + " and AREAID in (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + EscapeSql((string)Session["UserAreaID"]) + "%')) order by Distributor";

        ddlDealer.Items.Clear();
        ddlDealer.SelectedIndex = -1;
        ddlDealer.SelectedValue = null;
        ddlDealer.ClearSelection();
        ddlDealer.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
        ddlDealer.DataValueField = "DistributorId";
        ddlDealer.DataTextField = "Distributor";
        ddlDealer.DataBind();
        ddlDealer.Items.Insert(0, new System.Web.UI.WebControls.ListItem("All"));

        //clear the grid if the value is changed
        dgItem.DataSource = null;
        dgItem.DataBind();
        Session["dsPurSalReport"] = null;
        navigatorSetting(false);
    }

    #endregion distributorchange
    protected void ddlStatus_SelectedIndexChanged(object sender, EventArgs e)
    {
        
    }
}

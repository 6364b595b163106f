/*
 * Fetches asset records from a remote HTTP API using search filters and shows them in a grid that
 * can be paged and clicked. On first load the page stores a WallBay asset type id and name in
 * session and fills the filter dropdowns and autocomplete context keys. The search buttons build a
 * query string, download JSON, turn it into a DataTable with a hand-written parser and bind it to
 * the grid. That table is cached in session so paging can rebind it without another request.
 * Selecting a row stores its first cell in session and switches to the second view.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Data;
using System.Net;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public partial class Asset360Information : System.Web.UI.Page
{
    private int Oldds;
    private int PageCount;
    /// <summary>
    /// Helper that runs the scalar and dropdown queries in fillCombo.
    /// </summary>
    GenClass genClass = new GenClass();
    /// <summary>
    /// Used only to write parse errors from JsonStringToDataTable to the log.
    /// </summary>
    Export export = new Export();
    /// <summary>
    /// Filled from Session["UserId"] on every request, postbacks included, so every API call can
    /// send it as LoginId.
    /// </summary>
    string strLoginId = string.Empty;
    string strUserAreaId = string.Empty;
    string strQuery = string.Empty;
    string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
    /// <summary>
    /// Base address that the relative getAllAssetInformation path is appended to as plain text, so
    /// any separator it needs must already be part of this setting.
    /// </summary>
    string strApiUrl = System.Configuration.ConfigurationSettings.AppSettings["SelsalixApiUrl"];
    string strControl = string.Empty;
    /// <summary>
    /// Holds the table from the most recent API call; paging reads Session["dtAsset360"], not this
    /// field, because fields are rebuilt on each request.
    /// </summary>
    DataTable dt = new DataTable();
    string JsonString = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["UserId"];
        if (!Page.IsPostBack)
        {
            // Only the first matching row is used, and the session values are set only when a row
            // is found, so a database with no WallBay subgroup leaves them unset.
            DataTable dt = GetData("select distinct Id, Name from subgroupmaster where GroupId like '%AssetType%' and name like '%WallBay%'");
            if (dt.Rows.Count > 0)
            {
                Session["AssetTypeId"] = dt.Rows[0]["Id"].ToString();
                Session["AssetType"] = dt.Rows[0]["Name"].ToString();
            }
            // Runs only on the first request, since the dropdowns keep their items in view state
            // across postbacks.
            fillCombo();
        }
    }

    /// <summary>
    /// The adapter opens and closes the connection itself during Fill. The query text is run
    /// exactly as given.
    /// </summary>
    private DataTable GetData(string query)
    {
        DataTable dt = new DataTable();
        using (OdbcConnection con = new OdbcConnection(connectionString))
        {
            using (OdbcCommand cmd = new OdbcCommand(query))
            {
                using (OdbcDataAdapter sda = new OdbcDataAdapter())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = con;
                    sda.SelectCommand = cmd;
                    sda.Fill(dt);
                }
            }
            return dt;
        }
    }

    protected void btnGetAssetInformation_Click(object sender, EventArgs e)
    {
        string strAssetType = string.Empty;
        string strAssetTypeId = string.Empty;
        // Both session values are overwritten with empty strings, so a later
        // btnGetAssetDetails_Click also sends an empty asset type.
        Session["AssetTypeId"] = strAssetTypeId;
        Session["AssetType"] = strAssetType;
        // The nulls become empty query values through EncodeQueryValue, so this request sends
        // every filter empty except LoginId.
        CallApigetAllAssetInformation(strAssetTypeId, null, null, strAssetType, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, String.Empty,string.Empty, string.Empty);
    }
    /// <summary>
    /// Parses JSON by splitting strings, not with a JSON library. Column names come from the first
    /// object only, and each later object fills one row. Input of exactly "[]" returns a table with
    /// no columns and no rows.
    /// </summary>
    public DataTable JsonStringToDataTable(string jsonString)
    {
        // Changes the currency marker in any column name or value to the rupee sign before
        // parsing.
        jsonString = jsonString.Replace("(rps)", "(₹)");
        string DOUBLE_QUOTE = "\"";
        DataTable dataTable = new DataTable();
        if (jsonString != "[]")
        {
            // Drops only the leading character. For
            // {"Table":[{"Id":"1","Name":"A"},{"Id":"2","Name":"B"}]} the text becomes
            // "Table":{"Id":"1","Name":"A"},{"Id":"2","Name":"B"}} after brackets are removed, and
            // then splits into two objects.
            jsonString = jsonString.Substring(1, jsonString.Length - 1);
            string[] jsonParts = Regex.Split(jsonString.Replace("[", "").Replace("]", ""), "},{");
            List<string> ColumnsName = new List<string>();
            foreach (string jp in jsonParts)
            {
                string jsonParts1 = jp;
                jsonParts1 = jp.Replace("{", "").Replace("}", "");
                // Splitting on a comma followed by a quote divides an object into property
                // fragments. In the example the first object gives "Table":"Id":"1" and Name":"A".
                string[] propData = jsonParts1.Split(new string[] { "," + DOUBLE_QUOTE }, StringSplitOptions.None);
                foreach (string rowData in propData)
                {
                    try
                    {
                        int idx = rowData.IndexOf(":");
                        string n = string.Empty;
                        if (rowData.Contains("Table"))
                        {
                            n = rowData.Trim();
                            n = n.Replace("\"", "");
                            n = n.Replace(System.Environment.NewLine, "");
                            n = n.Replace(" ", "");
                            // Removes the six characters "Table:" that are left once quotes and
                            // spaces are stripped, so Table:Id:1 becomes Id:1 and the name is Id.
                            n = n.Substring(6);
                            int id = n.IndexOf(":");
                            n = n.Substring(0, id);
                            n = n.Replace("\"", "");
                        }
                        else
                        {
                            // idx - 1 cuts off the closing quote before the colon, so Name":"A"
                            // gives Name. The opening quote was already used up by the split.
                            n = rowData.Substring(0, idx - 1);
                            n = n.Replace("\"", "");
                            n = n.Replace(System.Environment.NewLine, "").Trim();
                        }

                        if (!ColumnsName.Contains(n))
                            ColumnsName.Add(n);
                    }
                    catch (Exception ex)
                    {
                        // A fragment with no colon ends up here, and parsing stops with the
                        // fragment text in the message.
                        throw new Exception(string.Format("Error Parsing Column Name : {0}", rowData));
                    }
                };
                // Only the first object sets the columns, so keys that appear only in later
                // objects are never added.
                break;
            }
            foreach (string AddC in ColumnsName)
                dataTable.Columns.Add(AddC);
            foreach (string jp in jsonParts)
            {
                string jsonParts2 = jp;
                jsonParts2 = jp.Replace("{", "").Replace("}", "");
                string[] propData = jsonParts2.Split(new string[] { "," + DOUBLE_QUOTE }, StringSplitOptions.None);
                // Despite its name, this is the number of columns. A row is added once that many
                // properties have been assigned.
                int rowsCount = dataTable.Columns.Count;
                int count = 0;
                DataRow nr = dataTable.NewRow();
                foreach (string rowData in propData)
                {
                    try
                    {
                        string rowData3 = rowData;
                        string value = string.Empty;
                        string colName = string.Empty;
                        if (rowData.Contains("Table"))
                        {
                            rowData3 = rowData3.Trim();
                            rowData3 = rowData3.Replace("\"", "");
                            rowData3 = rowData3.Replace(System.Environment.NewLine, "");
                            rowData3 = rowData3.Replace(" ", "");
                            rowData3 = rowData3.Substring(6);
                            int id = rowData3.IndexOf(":");
                            colName = rowData3.Substring(0, id);
                            colName = colName.Replace("\"", "");
                            // Everything after the first colon is the value, so Table:Id:1 gives
                            // column Id and value 1.
                            value = rowData3.Substring(id + 1);
                            value = value.Replace("\"", "");
                        }
                        else
                        {
                            int idx = rowData.IndexOf(":");
                            colName = rowData.Substring(0, idx - 1);
                            colName = colName.Replace("\"", "");
                            colName = colName.Replace(System.Environment.NewLine, "").Trim();
                            value = rowData.Substring(idx + 1);
                            value = value.Replace("\"", "");
                            value = value.Replace(System.Environment.NewLine, "").Trim();
                        }

                        nr[colName] = value;
                        count = count + 1;
                        if (rowsCount == count)
                        {
                            dataTable.Rows.Add(nr);
                            dataTable.AcceptChanges();
                            count = 0;
                            nr = dataTable.NewRow();
                        }

                    }
                    catch (Exception ex)
                    {
                        // Errors while filling a row, such as a column name not taken from the
                        // first object, are logged and that property is skipped while the loop
                        // continues.
                        export.WriteToLog("Asset360Information.aspx.cs :JsonStringToDataTable ", ex.ToString());
                    }
                }
            }
        }
        return dataTable;
    }
    protected void gvAssetInfo_RowDataBound(object sender, GridViewRowEventArgs e)
    {
       
    }
    protected void gvAssetInfo_RowCreated(object sender, GridViewRowEventArgs e)
    {
        // strLinkString is built here but this method never reads it.
        string strLinkString = "Asset360.aspx?AssetTypeId=''&AssetId=" + e.Row.RowIndex;
       
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            e.Row.Attributes["onmouseover"] = "this.style.cursor='pointer';this.style.textDecoration='underline';";
            e.Row.Attributes["onmouseout"] = "this.style.textDecoration='none';";
            e.Row.ToolTip = "Click to select row";
            // Clicking anywhere on the row posts back the GridView's Select$index command, which
            // raises gvAssetInfo_SelectedIndexChanged.
            e.Row.Attributes["onclick"] = ClientScript.GetPostBackClientHyperlink(this.gvAssetInfo, "Select$" + e.Row.RowIndex);

        }
    }
    protected void gvAssetInfo_SelectedIndexChanged(object sender, EventArgs e)
    {

        mvSales.ActiveViewIndex = 1;
        // Reads the text of the first column of the selected row, which is the first key in the
        // API JSON. That text is what seturl receives through Session["frurl"].
        string Key = gvAssetInfo.SelectedRow.Cells[0].Text.ToString();
        Session["frurl"] = Key.ToString();
        if (mvSales.ActiveViewIndex == 1)
        {
            // Asks the browser to call the client function seturl once the page has loaded.
            ScriptManager.RegisterStartupScript(Page, GetType(), "Scripturl", "seturl()", true);

        }


    }
    protected void gvAssetInfo_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {

        gvAssetInfo.PageIndex = e.NewPageIndex;
        DataTable dt = new DataTable();
        // Paging uses only the cached table. When the session is empty the page index changes but
        // the grid is not rebound.
        if (Session["dtAsset360"] != null)
        {
            dt = (DataTable)Session["dtAsset360"];
            gvAssetInfo.DataSource = dt;
            gvAssetInfo.DataBind();
        }
    }

    protected void btnGetAssetDetails_Click(object sender, EventArgs e)
    {
        string strAssetTypeId = string.Empty;
        string strAssetType = string.Empty;
        string strStateId = string.Empty;
        string strCityId = string.Empty;
        string strCustomerId = string.Empty;
        string strAssetNo = string.Empty;
        string strAllocatedFmtDate = string.Empty;
        string strAllocatedToDate = string.Empty;
        string strPurchaseFmDate = string.Empty;
        string strPurchaseToDate = string.Empty;
        string WbCategory = string.Empty;
        string WbDesc = string.Empty;
        string Status = string.Empty;
        string ContractExpiry = string.Empty;
        string strVendorId = string.Empty;
        
           // These values come from the WallBay lookup in Page_Load, or are empty after
           // btnGetAssetInformation_Click.
           if (Session["AssetTypeId"] != null)
            strAssetTypeId = Session["AssetTypeId"].ToString();
           if (Session["AssetType"] != null)
            strAssetType = Session["AssetType"].ToString();

            strStateId = hdfState.Value.ToString();
            strCityId = hdfCity.Value.ToString();
            strCustomerId = hdfAllocatedTo.Value.ToString();
            strVendorId = hdfVendorId.Value.ToString();
            strAssetNo = txtAssetNo.Text;
            strAllocatedFmtDate = txtAllocatedFromDate.Text;
            strAllocatedToDate = txtAllocatedToDate.Text;
            strPurchaseFmDate = txtPurchaseFrDt.Text;
            strPurchaseToDate = txtPurchaseToDt.Text;
            ContractExpiry = txtContractExpiry.Text;
        // Index 0 is the placeholder that fillCombo inserts, so a filter is sent only when a real
        // item is chosen.
        if (ddlStatus.SelectedIndex > 0)
        {
            Status = ddlStatus.SelectedValue;
        }
        if (ddlWallbayDesc.SelectedIndex > 0)
        {
            // Sends the item text rather than its value. For this list both come from
            // ClassificationValue.
            WbDesc = ddlWallbayDesc.SelectedItem.ToString();
        }
        if (ddlCategoryOfOutlet.SelectedIndex > 0)
        {
            WbCategory = ddlCategoryOfOutlet.SelectedValue;
        }
        // The customer id goes into the userId parameter and is sent as UserId. The caller's login
        // id is sent separately as LoginId.
        CallApigetAllAssetInformation(strAssetTypeId, strAssetNo, strStateId, strAssetType, strCityId, strCustomerId, strAllocatedFmtDate, strAllocatedToDate, strPurchaseFmDate, strPurchaseToDate, WbCategory, WbDesc, Status, ContractExpiry, strVendorId);
    }
    private void CallApigetAllAssetInformation(string strAssetTypeId, string strAssetNo, string stateId, string strAssetType, string cityId
        , string userId, string allocatedFmDt, string allocatedToDt, string purchaseFmDt, string purchaseToDt, string wBCategory, string wBDesc, string status,string contractExpiry,string vendorId)
    {

        string strConnectionString = string.Empty;
        string strUrl = string.Empty;
        // Each value is escaped on its own, so a value such as A&B is sent as A%26B and cannot
        // break the query string.
        strUrl = "getAllAssetInformation?AssetTypeId=" + EncodeQueryValue(strAssetTypeId) + "&AssetNo=" + EncodeQueryValue(strAssetNo) + "&StateId=" + EncodeQueryValue(stateId) + "&AssetType=" + EncodeQueryValue(strAssetType) + "&CityId=" + EncodeQueryValue(cityId) + "&UserId=" + EncodeQueryValue(userId);
        strUrl = strUrl + "&AllocatedFmDt=" + EncodeQueryValue(allocatedFmDt) + "&AllocatedToDt=" + EncodeQueryValue(allocatedToDt) + "&PurchaseFmDt=" + EncodeQueryValue(purchaseFmDt) + "&purchaseToDt=" + EncodeQueryValue(purchaseToDt) + "&wBCategory=" + EncodeQueryValue(wBCategory);
        strUrl = strUrl + "&wBDesc=" + EncodeQueryValue(wBDesc) +"&status=" + EncodeQueryValue(status)+ "&contractExpiry=" + EncodeQueryValue(contractExpiry)+ "&VendorId=" + EncodeQueryValue(vendorId) + "&LoginId=" + EncodeQueryValue(strLoginId);
        strConnectionString = strApiUrl + strUrl;
        using (var Client = new WebClient())
        {
            Client.Headers[HttpRequestHeader.ContentType] = "application/json";
            Client.BaseAddress = strConnectionString;
            // Sends a GET request to the full URL. Network or HTTP errors raise an exception that
            // this method does not catch.
            string strResponse = Client.DownloadString(strConnectionString);
            dt = JsonStringToDataTable(strResponse);
            gvAssetInfo.DataSource = dt;
            gvAssetInfo.DataBind();
            gvAssetInfo.Font.Size = 12;
            // Caching the table lets gvAssetInfo_PageIndexChanging rebind the grid without calling
            // the API again.
            Session["dtAsset360"] = dt;

        }
    }

    private static string EncodeQueryValue(string value)
    {
        // Null becomes an empty string, so every parameter appears in the URL even when it has no
        // value.
        return Uri.EscapeDataString(value ?? string.Empty);
    }

    protected void btnBack_Click(object sender, EventArgs e)
    {
        // Returns to the grid view. The grid keeps its rows through view state.
        mvSales.ActiveViewIndex = 0;
    }
    protected void fillCombo()
    {
        string strfilter = string.Empty;
        // The level name looked up here becomes the autocomplete context key, which tells the
        // state lookup which area level to search.
        strControl = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno");
        aceState.ContextKey = strControl;
        strControl = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetCitySequence' and settings.name=AreaLevelsequence.seqno");
        aceCity.ContextKey = strControl;
        strfilter = "  and usermaster.id in(select allocatedtoid from AssetAllocation)";
        // The context key is the prefix customer_ plus an SQL fragment. It limits the suggestions
        // to users that appear as allocatedtoid in AssetAllocation.
        aceAllocatedTo.ContextKey = "customer_" + strfilter;
        strQuery = "select id,Name from subgroupmaster where groupid ='CategoryWallBay'";
        DataSet ds = genClass.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "CategoryWallBay", strQuery);
        ddlCategoryOfOutlet.DataSource = ds;
        ddlCategoryOfOutlet.DataTextField = "Name";
        ddlCategoryOfOutlet.DataValueField = "ID";
        ddlCategoryOfOutlet.DataBind();
        // The placeholder is inserted after DataBind, because binding replaces the list items. The
        // handlers rely on it being at index 0.
        ddlCategoryOfOutlet.Items.Insert(0, "Category WallBay");
        strQuery = "select distinct ClassificationValue as id,ClassificationValue  as name from AssetDetails where ClassificationID in(select id from subgroupmaster where name ='WallBayDescription') order by ClassificationValue ";
        DataSet ds1 = genClass.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "WallBayDescription", strQuery);
        ddlWallbayDesc.DataSource = ds1;
        ddlWallbayDesc.DataTextField = "Name";
        ddlWallbayDesc.DataValueField = "ID";
        ddlWallbayDesc.DataBind();
        ddlWallbayDesc.Items.Insert(0, "WallBay Description");

        // Status values are fixed: 1 for Active and 2 for InActive, sent as the status filter.
        strQuery = "select 1 as id, 'Active' as Name union all select 2, 'InActive'"; 
        DataSet ds2 = genClass.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Status", strQuery);
        ddlStatus.DataSource = ds2;
        ddlStatus.DataTextField = "Name";
        ddlStatus.DataValueField = "ID";
        ddlStatus.DataBind();
        ddlStatus.Items.Insert(0, "All");




    }


    /// <summary>
    /// Clears every filter and the grid but leaves Session["dtAsset360"] as it is, so a later page
    /// change rebinds the last results.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        hdfState.Value = string.Empty;
        hdfCity.Value = string.Empty;
        hdfAllocatedTo.Value = string.Empty;
        txtAssetNo.Text = string.Empty;
        txtAllocatedFromDate.Text = string.Empty;
        txtAllocatedToDate.Text = string.Empty;
        txtPurchaseFrDt.Text = string.Empty;
        txtPurchaseToDt.Text = string.Empty;
        txtContractExpiry.Text = string.Empty;
        hdfVendorId.Value = string.Empty;
        // Index 0 is each list's placeholder, so no status, category or description filter is sent
        // on the next search.
        ddlCategoryOfOutlet.SelectedIndex = 0;
        ddlStatus.SelectedIndex = 0;
        ddlWallbayDesc.SelectedIndex = 0;
        gvAssetInfo.DataSource = null;
        gvAssetInfo.DataBind();
    }
}

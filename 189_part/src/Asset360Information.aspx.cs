/*
 * Runs an asset search page. On first load it picks a default asset type from the database over
 * ODBC and fills the filter drop-downs and autocomplete context keys. A search button then gathers
 * the filters into a query string for a remote HTTP API. The API's JSON reply is split into rows
 * and columns by plain string handling, bound to the grid, and kept in session under "dtAsset360"
 * so paging can rebind without calling the API again. Asset type and login id travel between
 * requests through session, and selecting a grid row switches the multi-view to its second view,
 * leaving the row's first cell in session.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Net;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class Asset360Information : System.Web.UI.Page
{
    private int Oldds;
    private int PageCount;
    private GenClass genClass = new GenClass();
    private Export export = new Export();
    private string strLoginId = string.Empty;
    private string strUserAreaId = string.Empty;
    private string strQuery = string.Empty;
    private string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
    /// <summary>
    /// Prefixed as-is to the relative API path "getAllAssetInformation?...", so it must already end
    /// with the separator the path needs.
    /// </summary>
    private string strApiUrl = ConfigurationManager.AppSettings["SelsalixApiUrl"];
    private string strControl = string.Empty;
    /// <summary>
    /// Holds the last API result for this request only, since each request builds a new page
    /// instance; the copy in Session["dtAsset360"] is what paging uses.
    /// </summary>
    private DataTable dt = new DataTable();
    private string JsonString = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, postbacks included, because fields start empty each time; a
        // missing session value leaves it null, which EncodeQueryValue turns into an empty LoginId
        // parameter.
        strLoginId = (string)Session["UserId"];
        if (!this.Page.IsPostBack)
        {
            // Only the first matching row is used; with no match the two session keys keep
            // whatever they already held.
            DataTable assetTypes = GetData("select distinct Id, Name from subgroupmaster where GroupId like '%AssetType%' and name like '%WallBay%'");
            if (assetTypes.Rows.Count > 0)
            {
                Session["AssetTypeId"] = assetTypes.Rows[0]["Id"].ToString();
                Session["AssetType"] = assetTypes.Rows[0]["Name"].ToString();
            }
            fillCombo();
        }
    }

    /// <summary>
    /// Runs a text query and returns its rows; the adapter's Fill opens and closes the connection
    /// itself, so it is never opened here.
    /// </summary>
    private DataTable GetData(string query)
    {
        DataTable result = new DataTable();
        using (OdbcConnection connection = new OdbcConnection(connectionString))
        {
            using (OdbcCommand command = new OdbcCommand(query))
            {
                using (OdbcDataAdapter adapter = new OdbcDataAdapter())
                {
                    command.CommandType = CommandType.Text;
                    command.Connection = connection;
                    adapter.SelectCommand = command;
                    adapter.Fill(result);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Blanks the session asset type and searches with every filter empty; the null asset number
    /// and state id are encoded as empty values, the same as the empty strings.
    /// </summary>
    protected void btnGetAssetInformation_Click(object sender, EventArgs e)
    {
        string assetType = "";
        string assetTypeId = "";
        Session["AssetTypeId"] = assetTypeId;
        Session["AssetType"] = assetType;
        CallApigetAllAssetInformation(assetTypeId, null, null, assetType, "", "", "", "", "", "", "", "", "", "", "");
    }

    /// <summary>
    /// Example: [{"Id":"1","Name":"A"},{"Id":"2","Name":"B"}] yields columns Id and Name with rows
    /// (1, A) and (2, B).
    /// </summary>
    public DataTable JsonStringToDataTable(string jsonString)
    {
        // Done before splitting, so the marker is replaced in column names and values alike.
        jsonString = jsonString.Replace("(rps)", "(₹)");
        string fieldSeparator = "," + "\"";
        DataTable table = new DataTable();
        // An empty array returns a table with no columns and no rows.
        if (jsonString != "[]")
        {
            // Drops only the leading character; the trailing bracket is removed by the next line
            // along with every other square bracket.
            jsonString = jsonString.Substring(1, jsonString.Length - 1);
            // Records are cut at the text "},{", so a value containing that text or any square
            // bracket is split or altered.
            string[] records = Regex.Split(jsonString.Replace("[", "").Replace("]", ""), "},{");
            List<string> columnNames = new List<string>();

            // Column names are taken from the first record only.
            if (records.Length > 0)
            {
                // Fields are cut at a comma followed by a quote; a comma inside a value only
                // splits it when a quote follows.
                string[] fields = records[0].Replace("{", "").Replace("}", "").Split(new string[] { fieldSeparator }, StringSplitOptions.None);
                foreach (string field in fields)
                {
                    try
                    {
                        string name;
                        string value;
                        ParseJsonField(field, out name, out value);
                        // A repeated key in the first record yields a single column.
                        if (!columnNames.Contains(name))
                        {
                            columnNames.Add(name);
                        }
                    }
                    catch (Exception)
                    {
                        // An unparsable field in the first record aborts the whole conversion,
                        // whereas bad fields in later records are only logged.
                        throw new Exception(string.Format("Error Parsing Column Name : {0}", field));
                    }
                }
            }

            foreach (string columnName in columnNames)
            {
                table.Columns.Add(columnName);
            }

            foreach (string record in records)
            {
                // Each record starts a fresh row and counter, and a row is added only when the
                // parsed field count reaches the column count. A record with fewer fields, a
                // failed field, or a key that is not a column therefore adds no row.
                string[] fields = record.Replace("{", "").Replace("}", "").Split(new string[] { fieldSeparator }, StringSplitOptions.None);
                int columnCount = table.Columns.Count;
                int filledCount = 0;
                DataRow row = table.NewRow();
                foreach (string field in fields)
                {
                    try
                    {
                        string name;
                        string value;
                        ParseJsonField(field, out name, out value);
                        // Throws for a key missing from the first record, which the catch below
                        // logs without counting the field.
                        row[name] = value;
                        filledCount++;
                        if (columnCount == filledCount)
                        {
                            // AcceptChanges marks the added row unchanged.
                            table.Rows.Add(row);
                            table.AcceptChanges();
                            filledCount = 0;
                            row = table.NewRow();
                        }
                    }
                    catch (Exception ex)
                    {
                        export.WriteToLog("Asset360Information.aspx.cs :JsonStringToDataTable ", ex.ToString());
                    }
                }
            }
        }
        return table;
    }

    /// <summary>
    /// Example: "Id":"1" becomes name Id and value 1. Example of the other branch: "Table":"Id":"1"
    /// is compacted to Table:Id:1, cut to Id:1, then split into Id and 1.
    /// </summary>
    private static void ParseJsonField(string field, out string name, out string value)
    {
        // Only fields that begin with the "Table" key are treated as wrapper-prefixed: quotes,
        // newlines and every space are removed, then the first 6 characters are dropped. Spaces
        // inside such a value are lost, unlike in the other branch.
        if (field.Trim().Replace("\"", "").Replace(Environment.NewLine, "").Replace(" ", "").StartsWith("Table:", StringComparison.Ordinal))
        {
            string compact = field.Trim()
                .Replace("\"", "")
                .Replace(Environment.NewLine, "")
                .Replace(" ", "")
                .Substring(6);
            // With no colon this is -1 and the Substring call throws, which both callers catch.
            int colonIndex = compact.IndexOf(":");
            name = compact.Substring(0, colonIndex).Replace("\"", "");
            value = compact.Substring(colonIndex + 1).Replace("\"", "");
        }
        else
        {
            int colonIndex = field.IndexOf(":");
            // colonIndex - 1 drops the character just before the colon, expected to be the key's
            // closing quote: in Name":"A" the colon is at 5, so the first 4 characters give Name.
            name = field.Substring(0, colonIndex - 1).Replace("\"", "");
            name = name.Replace(Environment.NewLine, "").Trim();
            // Taken from after the first colon, so colons inside a value are kept.
            value = field.Substring(colonIndex + 1).Replace("\"", "");
            value = value.Replace(Environment.NewLine, "").Trim();
        }
    }

    protected void gvAssetInfo_RowDataBound(object sender, GridViewRowEventArgs e)
    {
    }

    protected void gvAssetInfo_RowCreated(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // Makes the whole row look and act like a link.
            e.Row.Attributes["onmouseover"] = "this.style.cursor='pointer';this.style.textDecoration='underline';";
            e.Row.Attributes["onmouseout"] = "this.style.textDecoration='none';";
            e.Row.ToolTip = "Click to select row";
            // Posts back "Select$n" for the row, so a click anywhere on it selects that row and
            // raises gvAssetInfo_SelectedIndexChanged.
            e.Row.Attributes["onclick"] = ClientScript.GetPostBackClientHyperlink(gvAssetInfo, "Select$" + e.Row.RowIndex);
        }
    }

    protected void gvAssetInfo_SelectedIndexChanged(object sender, EventArgs e)
    {
        mvSales.ActiveViewIndex = 1;
        // Column 0 is the first key of the API's first record, because columns are created in that
        // order.
        string url = gvAssetInfo.SelectedRow.Cells[0].Text.ToString();
        Session["frurl"] = url.ToString();
        if (mvSales.ActiveViewIndex == 1)
        {
            // Registers the page's client-side seturl call to run when this postback's response
            // loads.
            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "Scripturl", "seturl()", true);
        }
    }

    /// <summary>
    /// Rebinds from the session copy rather than calling the API again; if no search has run yet,
    /// only the page index changes.
    /// </summary>
    protected void gvAssetInfo_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        gvAssetInfo.PageIndex = e.NewPageIndex;
        DataTable assets = new DataTable();
        if (Session["dtAsset360"] != null)
        {
            assets = (DataTable)Session["dtAsset360"];
            gvAssetInfo.DataSource = assets;
            gvAssetInfo.DataBind();
        }
    }

    protected void btnGetAssetDetails_Click(object sender, EventArgs e)
    {
        string assetTypeId = string.Empty;
        string assetType = string.Empty;
        string stateId = string.Empty;
        string cityId = string.Empty;
        string userId = string.Empty;
        string vendorId = string.Empty;
        string assetNo = string.Empty;
        string wallBayDesc = string.Empty;
        string wallBayCategory = string.Empty;
        string allocatedFromDate = string.Empty;
        string allocatedToDate = string.Empty;
        string purchaseFromDate = string.Empty;
        string purchaseToDate = string.Empty;
        string status = string.Empty;
        string contractExpiry = string.Empty;

        // Set by Page_Load's default lookup or blanked by btnGetAssetInformation_Click.
        if (Session["AssetTypeId"] != null)
        {
            assetTypeId = (string)Session["AssetTypeId"];
        }
        if (Session["AssetType"] != null)
        {
            assetType = (string)Session["AssetType"];
        }
        // The hidden fields hold ids, while the matching text boxes only show names.
        stateId = hdfState.Value.ToString();
        cityId = hdfCity.Value.ToString();
        userId = hdfAllocatedTo.Value.ToString();
        vendorId = hdfVendorId.Value.ToString();
        assetNo = txtAssetNo.Text;
        allocatedFromDate = txtAllocatedFromDate.Text;
        allocatedToDate = txtAllocatedToDate.Text;
        purchaseFromDate = txtPurchaseFrDt.Text;
        purchaseToDate = txtPurchaseToDt.Text;
        contractExpiry = txtContractExpiry.Text;
        // Index 0 is the placeholder fillCombo inserts, so it means no filter.
        if (ddlStatus.SelectedIndex > 0)
        {
            status = ddlStatus.SelectedValue;
        }
        if (ddlWallbayDesc.SelectedIndex > 0)
        {
            // Uses the item text, which equals its value here since both columns come from
            // ClassificationValue.
            wallBayDesc = ddlWallbayDesc.SelectedItem.ToString();
        }
        if (ddlCategoryOfOutlet.SelectedIndex > 0)
        {
            wallBayCategory = ddlCategoryOfOutlet.SelectedValue;
        }
        CallApigetAllAssetInformation(assetTypeId, assetNo, stateId, assetType, cityId, userId, allocatedFromDate, allocatedToDate, purchaseFromDate, purchaseToDate, wallBayCategory, wallBayDesc, status, contractExpiry, vendorId);
    }

    private void CallApigetAllAssetInformation(string strAssetTypeId, string strAssetNo, string stateId, string strAssetType, string cityId, string userId, string allocatedFmDt, string allocatedToDt, string purchaseFmDt, string purchaseToDt, string wBCategory, string wBDesc, string status, string contractExpiry, string vendorId)
    {
        string url = string.Empty;
        string query = string.Empty;
        // Each value is percent-encoded, and null or empty values become empty parameters rather
        // than being left out. Example: asset number "A 1/2" is sent as AssetNo=A%201%2F2.
        query = "getAllAssetInformation?AssetTypeId=" + EncodeQueryValue(strAssetTypeId) + "&AssetNo=" + EncodeQueryValue(strAssetNo) + "&StateId=" + EncodeQueryValue(stateId) + "&AssetType=" + EncodeQueryValue(strAssetType) + "&CityId=" + EncodeQueryValue(cityId) + "&UserId=" + EncodeQueryValue(userId);
        query = query + "&AllocatedFmDt=" + EncodeQueryValue(allocatedFmDt) + "&AllocatedToDt=" + EncodeQueryValue(allocatedToDt) + "&PurchaseFmDt=" + EncodeQueryValue(purchaseFmDt) + "&purchaseToDt=" + EncodeQueryValue(purchaseToDt) + "&wBCategory=" + EncodeQueryValue(wBCategory);
        query = query + "&wBDesc=" + EncodeQueryValue(wBDesc) + "&status=" + EncodeQueryValue(status) + "&contractExpiry=" + EncodeQueryValue(contractExpiry) + "&VendorId=" + EncodeQueryValue(vendorId) + "&LoginId=" + EncodeQueryValue(strLoginId);
        url = strApiUrl + query;
        using (WebClient client = new WebClient())
        {
            client.Headers[HttpRequestHeader.ContentType] = "application/json";
            client.BaseAddress = url;
            // A synchronous GET; a network or HTTP error throws out of the click handler before
            // the grid or the session copy changes.
            string response = client.DownloadString(url);
            dt = JsonStringToDataTable(response);
            gvAssetInfo.DataSource = dt;
            gvAssetInfo.DataBind();
            gvAssetInfo.Font.Size = 12;
            // Kept for gvAssetInfo_PageIndexChanging, which has no other way to get the rows.
            Session["dtAsset360"] = dt;
        }
    }

    private static string EncodeQueryValue(string value)
    {
        return string.IsNullOrEmpty(value) ? string.Empty : Uri.EscapeDataString(value);
    }

    protected void btnBack_Click(object sender, EventArgs e)
    {
        mvSales.ActiveViewIndex = 0;
    }

    protected void fillCombo()
    {
        string allocatedToFilter = string.Empty;
        // The state extender's context key is the level name joined from settings through
        // AreaLevelsequence for the id 'AssetStateSequence'; the city one below uses
        // 'AssetCitySequence'.
        strControl = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno");
        aceState.ContextKey = strControl;
        strControl = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetCitySequence' and settings.name=AreaLevelsequence.seqno");
        aceCity.ContextKey = strControl;
        allocatedToFilter = "  and usermaster.id in(select allocatedtoid from AssetAllocation)";
        // The context key is the literal "customer_" followed by an SQL fragment limiting the
        // users to ids found in AssetAllocation.allocatedtoid.
        aceAllocatedTo.ContextKey = "customer_" + allocatedToFilter;

        strQuery = "select id,Name from subgroupmaster where groupid ='CategoryWallBay'";
        DataSet categories = genClass.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "CategoryWallBay", strQuery);
        ddlCategoryOfOutlet.DataSource = categories;
        ddlCategoryOfOutlet.DataTextField = "Name";
        ddlCategoryOfOutlet.DataValueField = "ID";
        ddlCategoryOfOutlet.DataBind();
        // This index-0 placeholder is what btnGetAssetDetails_Click treats as no filter and what
        // btnReset_Click selects again.
        ddlCategoryOfOutlet.Items.Insert(0, "Category WallBay");

        strQuery = "select distinct ClassificationValue as id,ClassificationValue  as name from AssetDetails where ClassificationID in(select id from subgroupmaster where name ='WallBayDescription') order by ClassificationValue ";
        DataSet descriptions = genClass.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "WallBayDescription", strQuery);
        ddlWallbayDesc.DataSource = descriptions;
        ddlWallbayDesc.DataTextField = "Name";
        ddlWallbayDesc.DataValueField = "ID";
        ddlWallbayDesc.DataBind();
        ddlWallbayDesc.Items.Insert(0, "WallBay Description");

        // The query itself builds the list: value 1 is Active and 2 is InActive, sent as the API's
        // status parameter.
        strQuery = "select 1 as id, 'Active' as Name union all select 2, 'InActive'";
        DataSet statuses = genClass.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "Status", strQuery);
        ddlStatus.DataSource = statuses;
        ddlStatus.DataTextField = "Name";
        ddlStatus.DataValueField = "ID";
        ddlStatus.DataBind();
        ddlStatus.Items.Insert(0, "All");
    }

    protected void btnReset_Click(object sender, EventArgs e)
    {
        // Clears the hidden ids, boxes and drop-downs read by btnGetAssetDetails_Click, then
        // empties the grid.
        hdfState.Value = string.Empty;
        hdfCity.Value = string.Empty;
        hdfAllocatedTo.Value = string.Empty;
        hdfVendorId.Value = string.Empty;
        txtAssetNo.Text = string.Empty;
        txtAllocatedFromDate.Text = string.Empty;
        txtAllocatedToDate.Text = string.Empty;
        txtPurchaseFrDt.Text = string.Empty;
        txtPurchaseToDt.Text = string.Empty;
        txtContractExpiry.Text = string.Empty;
        ddlCategoryOfOutlet.SelectedIndex = 0;
        ddlStatus.SelectedIndex = 0;
        ddlWallbayDesc.SelectedIndex = 0;
        gvAssetInfo.DataSource = null;
        gvAssetInfo.DataBind();
    }
}

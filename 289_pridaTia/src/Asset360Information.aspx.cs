/*
 * Runs an asset search page. Page_Load first checks the user's rights to this page's URL in
 * CONTROLMASTER and CONTROLACCESSRIGHTS; on a first load it also stores the WallBay asset type in
 * Session and fills the filter lists. The search buttons gather the filters into a query string
 * for an external API. The JSON reply is split by hand into a DataTable, bound to gvAssetInfo and
 * cached in Session["dtAsset360"] for paging. Clicking a row stores its first cell in
 * Session["frurl"] and switches the MultiView to its second view.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

namespace pridaTia
{
  public partial class Asset360Information : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
  {
    GenClass genClass = new GenClass();
    Export export = new Export();
    string strLoginId = string.Empty;
    protected String contents = String.Empty;
    string strQuery = string.Empty;
    /// <summary>
    /// The same appSettings entry is read again directly in Page_Load and fillCombo.
    /// </summary>
    string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
    /// <summary>
    /// Prefix for every API call: the relative "getAllAssetInformation?..." string is appended to
    /// it with no separator.
    /// </summary>
    string strApiUrl = ConfigurationManager.AppSettings["SelsalixApiUrl"];
    /// <summary>
    /// Scratch value in fillCombo, holding each area level name before it becomes an autocomplete
    /// context key.
    /// </summary>
    string strControl = string.Empty;
    protected Boolean IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    /// <summary>
    /// Shared scratch table, replaced by GetData, JsonStringToDataTable and paging. The table last
    /// built by the parser is what CallApigetAllAssetInformation binds and caches.
    /// </summary>
    DataTable dt = new DataTable();
    protected string JsonString = String.Empty;

    protected UserControl_RedirectToLogin ucId;
    protected System.Web.UI.WebControls.HiddenField hidtab;
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.Button btnWallBay;
    protected System.Web.UI.WebControls.TextBox txtAssetNo;
    protected System.Web.UI.WebControls.TextBox txtAllocatedFromDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderAllocatedFrom;
    protected System.Web.UI.WebControls.TextBox txtAllocatedToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderAllocatedTo;
    protected System.Web.UI.WebControls.TextBox txtPurchaseFrDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderPurchaseFrom;
    protected System.Web.UI.WebControls.TextBox txtPurchaseToDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderPurchaseTo;
    protected System.Web.UI.WebControls.TextBox txtVendor;
    protected AjaxControlToolkit.AutoCompleteExtender aceVendorName;
    protected System.Web.UI.WebControls.HiddenField hdfVendorId;
    protected System.Web.UI.WebControls.TextBox txtAllocatedTo;
    protected AjaxControlToolkit.AutoCompleteExtender aceAllocatedTo;
    protected System.Web.UI.WebControls.HiddenField hdfAllocatedTo;
    protected System.Web.UI.WebControls.TextBox txtState;
    protected AjaxControlToolkit.AutoCompleteExtender aceState;
    protected System.Web.UI.WebControls.HiddenField hdfState;
    protected System.Web.UI.WebControls.TextBox txtCity;
    protected AjaxControlToolkit.AutoCompleteExtender aceCity;
    protected System.Web.UI.WebControls.HiddenField hdfCity;
    protected System.Web.UI.WebControls.TextBox txtContractExpiry;
    protected System.Web.UI.WebControls.DropDownList ddlWallbayDesc;
    protected System.Web.UI.WebControls.DropDownList ddlCategoryOfOutlet;
    protected System.Web.UI.WebControls.DropDownList ddlStatus;
    protected System.Web.UI.WebControls.Button btnGetAsset;
    protected System.Web.UI.WebControls.Button btnReset;
    protected System.Web.UI.WebControls.GridView gvAssetInfo;
    protected System.Web.UI.WebControls.View View1;
    protected System.Web.UI.WebControls.Button btnBack;
    protected System.Web.UI.WebControls.View View2;
    protected System.Web.UI.WebControls.MultiView mvSales;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected string strUserAreaId;
    /// <summary>
    /// Holds the JSON piece currently being parsed, with its braces removed.
    /// </summary>
    protected string strJsa;
    protected int Oldds;
    protected int PageCount;
    OdbcCommand cm;
    OdbcConnection conUrl;
    OdbcCommand cmdUrl;


    /// <summary>
    /// Runs during the user control's Init, which comes before Page_Load's rights check.
    /// </summary>
    protected void ucId_Init(object sender, System.EventArgs e)
    {
       ucId.Redirect();
    }
    /// <summary>
    /// A new page instance is made for each request, so this flag only covers the current request.
    /// Page_Load sets it before the postback event handlers run.
    /// </summary>
    private bool isAccessDenied;
    protected void Page_Load(object sender, EventArgs e)
    {
      try
      {
        conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
        // CONTROLMASTER.Url is matched with every slash removed, e.g.
        // "/pridaTia/Asset360Information.aspx" is looked up as
        // "pridaTiaAsset360Information.aspx".
        String strpath = System.Web.HttpContext.Current.Request.FilePath;
        // A connection created on the line above starts closed, so this opens it every time.
        if (conUrl.State == System.Data.ConnectionState.Closed)
        {
          conUrl.Open();
        }
        string strqueryrights = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS " +
          "where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = " +
          "(select top 1 Id from CONTROLMASTER where Url = ?)";
        // ODBC binds "?" placeholders by position, not by name, so UserId must be added before
        // Url. Only the first CONTROLMASTER Id matching the URL is checked.
        cm = new OdbcCommand(strqueryrights, conUrl);
        // The rights check keys on Session["LoginId"], while strLoginId, sent to the API, comes
        // from Session["UserId"].
        cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
        cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strpath.Replace("/", "");

        cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
        cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strpath.Replace("/", "");

        // Access is granted if the user has a rights row for this page, or if the page has no
        // CONTROLMASTER entry at all. For example, a URL absent from CONTROLMASTER makes cmdUrl
        // return null, so any user gets in.
        if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
        {
          export.WriteToLog("Asset360Information.aspx.cs :Page Load ", "User have acces rights of DashBoardGraph.aspx.");
        }
        else
        {
          export.WriteToLog("Asset360Information.aspx.cs :Page Load ", "User do not have acces rights of DashBoardGraph.aspx.");
          // Passing false stops the thread from being aborted, and CompleteRequest skips the
          // remaining pipeline stages. The rest of this Page_Load body would still run, so
          // isAccessDenied is set and Page_Load returns here; every handler then returns at once.
          Response.Redirect("Menu.aspx", false);
          this.Context.ApplicationInstance.CompleteRequest();
          isAccessDenied = true;
          conUrl.Close();
          return;
        }
        conUrl.Close();
      }
      catch (Exception ex)
      {
        // Any exception during the check, such as a failed connection, sends the user to the login
        // page chosen by the IsOktaLogin setting.
        if (IsOktaLogin)
          Response.Redirect("DefaultOkta.aspx");
        else
          Response.Redirect("DynamicLogin.html");
        export.WriteToLog("Asset360Information.aspx.cs :Page Load ", ex.ToString());
      }

      strLoginId = (string)Session["UserId"];
      if (!this.Page.IsPostBack)
      {
           // Looks up the WallBay asset type, and btnGetAssetDetails_Click later reads it from
           // Session. If no row matches, the Session values are left as they were.
           DataTable dt1 = GetData("select distinct Id, Name from subgroupmaster where GroupId like '%AssetType%' and name like '%WallBay%'");
          if (dt1.Rows.Count > 0)
          {
            Session["AssetTypeId"] = dt1.Rows[0]["Id"].ToString();
            Session["AssetType"] = dt1.Rows[0]["Name"].ToString();
          }
          fillCombo();
        }
      }

    private DataTable GetData(string query)
    {
      // Fill opens and closes the connection itself, so conn is never opened explicitly. The query
      // text runs as given, with no parameters.
      dt = new DataTable();
      using (OdbcConnection conn = new OdbcConnection(connectionString))
      {
        using (OdbcCommand cmd = new OdbcCommand(query))
        {
          using (OdbcDataAdapter sda = new OdbcDataAdapter())
          {
            cmd.CommandType = CommandType.Text;
            cmd.Connection = conn;
            sda.SelectCommand = cmd;
            sda.Fill(dt);
          }
        }
        return dt;
      }
        }
    protected void btnGetAssetInformation_Click(object sender, EventArgs e)
    {
      if (isAccessDenied)
      {
        return;
      }
      string strAssetType = string.Empty;
      string strAssetTypeId = string.Empty;
      // Overwrites the Session asset type with empty strings. Later detail searches in the same
      // session then send an empty AssetTypeId and AssetType until a non-postback load sets them
      // again.
      Session["AssetTypeId"] = strAssetTypeId;
      Session["AssetType"] = strAssetType;

      // The null AssetNo and StateId become empty query values through EncodeQueryValue, so this
      // asks the API with every filter blank.
      CallApigetAllAssetInformation(strAssetTypeId, null, null, strAssetType, "", "", "", "", "", "", "", "", "", "", "");
    }
    
    public DataTable JsonStringToDataTable(string jsonString)
    {
      // The currency label is replaced before parsing, so it reaches column names and values
      // alike.
      jsonString = jsonString.Replace("(rps)", "(₹)");
      string quote = "\"";
      dt = new DataTable();

      // An exact "[]" reply returns a table with no columns and no rows.
      if (jsonString != "[]")
      {
        // Drops only the first character. The trailing bracket goes with every other bracket on
        // the next line.
        jsonString = jsonString.Substring(1, jsonString.Length - 1);

        // Brackets are removed, then the text is cut at each "},{" into one piece per object. For
        // example, [{"A":"1","B":"2"},{"A":"3","B":"4"}] gives {"A":"1","B":"2" and
        // "A":"3","B":"4"}.
        string[] jsonParts = Regex.Split(jsonString.Replace("[", "").Replace("]", ""), "},{");
        System.Collections.Generic.List<string> ColumnsName = new System.Collections.Generic.List<string>();
        foreach (string jp in jsonParts)
        {
          strJsa = jp;
          strJsa = jp.Replace("{", "").Replace("}", "");
          // Splitting on ," removes the opening quote of every key after the first.
          // "A":"1","B":"2" becomes "A":"1" and B":"2".
          var rowData = strJsa.Split(new[] { "," + quote }, StringSplitOptions.None);
          foreach (var item in rowData)
          {
            try
            {
              string propName = string.Empty;
              if (item.Trim().Replace("\"", "").Replace(Environment.NewLine, "").Replace(" ", "").StartsWith("Table:", StringComparison.Ordinal))
              {
                propName = item.Trim();
                propName = propName.Replace("\"", "");
                propName = propName.Replace(Environment.NewLine, "");
                propName = propName.Replace(" ", "");
                // For pieces beginning with the "Table" key, quotes, newlines and spaces are stripped first,
                // then the first six characters are dropped before reading the name up to the
                // colon.
                propName = propName.Substring(6);
                // For instance, a piece "Table":"A":"1" compacts to Table:A:1, which leaves A:1
                // after the six characters are dropped, giving the name A.
                int idxx = propName.IndexOf(":");
                propName = propName.Substring(0, idxx).Replace("\"", "");
              }
              else
              {

                int idx = item.IndexOf(":");
                // idx - 1 stops before the quote that closes the key. For "A":"1", idx is 3, and
                // Substring(0, 2) gives "A, which becomes A once the quote is removed. For B":"2",
                // idx is 2 and the result is B.
                propName = item.Substring(0, idx - 1).Replace("\"", "");
                propName = propName.Replace(Environment.NewLine, "").Trim();

              }
              // Repeated keys in the first object make only one column.
              if (!ColumnsName.Contains(propName))
              {
                ColumnsName.Add(propName);
              }
            }
            catch (Exception ex)
            {
              export.WriteToLog("JsonStringToDataTable.aspx.cs :Function  ", ex.ToString());
              // A bad key in the first object aborts the whole parse.
              // CallApigetAllAssetInformation catches this and logs it.
              throw new Exception(string.Format("Error Parsing Column Name : {0}", item));
            }
          }
          // Column names come only from the first object; the keys of later objects are not added
          // as columns.
          break;
        }
        foreach (string col in ColumnsName)
        {
          dt.Columns.Add(col);
        }
        foreach (string jp in jsonParts)
        {
          strJsa = jp;
          strJsa = jp.Replace("{", "").Replace("}", "");
          var rowData = strJsa.Split(new[] { "," + quote }, StringSplitOptions.None);
          int ColumnsCount = dt.Columns.Count;
          int j = 0;
          DataRow nr = dt.NewRow();
          foreach (String rowData1 in rowData)
          {
            try
            {
              string propName = string.Empty;
              string propVal = string.Empty;

              if (rowData1.Trim().Replace("\"", "").Replace(Environment.NewLine, "").Replace(" ", "").StartsWith("Table:", StringComparison.Ordinal))
              {
                propName = rowData1.Trim();
                propName = propName.Replace("\"", "");
                propName = propName.Replace(Environment.NewLine, "");
                propName = propName.Replace(" ", "");
                propName = propName.Substring(6);
                int idxx = propName.IndexOf(":");

                // Everything after the first colon is the value, with quotes removed. For
                // Table:A:1 this gives 1.
                propVal = propName.Substring(idxx + 1).Replace("\"", "");
                propName = propName.Substring(0, idxx).Replace("\"", "");
              }
              else
              {
                int idx = rowData1.IndexOf(":");
                propName = rowData1.Substring(0, idx - 1).Replace("\"", "");
                propName = propName.Replace(Environment.NewLine, "").Trim();
                // The value is the text after the first colon, with quotes and newlines removed.
                // So "A":"1" gives 1, and a value that contains its own colons keeps them.
                propVal = rowData1.Substring(idx + 1).Replace("\"", "");
                propVal = propVal.Replace(Environment.NewLine, "").Trim();

              }

              // A key that is not among the first object's columns throws here. The catch below
              // logs it and moves on without counting it.
              nr[propName] = propVal;

              j = j + 1;
              // Rows are committed by a count of successful assignments, not at the end of each
              // object. With three columns, a row is added after the third successful field. Any
              // fields left when the loops end are never added.
              if (ColumnsCount == j)
              {
                dt.Rows.Add(nr);
                // Marks the added rows as unchanged, so the bound table carries no pending row
                // state.
                dt.AcceptChanges();
                j = 0;
                nr = dt.NewRow();
              }
            }
            catch (Exception ex)
            {
              export.WriteToLog("JsonStringToDataTable.aspx.cs :Function  ", ex.ToString());
            }
          }
        }
      }
      return dt;

    }

    protected void gvAssetInfo_RowDataBound(object sender, GridViewRowEventArgs e)
    {
      // Called once per bound row and writes an empty log entry each time.
      export.WriteToLog("gvAssetInfo_RowDataBound.aspx.cs :Function  ", "");
    }
    protected void gvAssetInfo_RowCreated(object sender, GridViewRowEventArgs e)
    {
      // Runs for every row created, header and footer included, so contents ends up holding the
      // last row's index.
      contents = "Asset360.aspx?AssetTypeId=''&AssetId=" +e.Row.RowIndex;
     

      if (e.Row.RowType == DataControlRowType.DataRow)
      {
        e.Row.Attributes["onmouseover"] = "this.style.cursor='pointer';this.style.textDecoration='underline';";
        e.Row.Attributes["onmouseout"] = "this.style.textDecoration='none';";
        e.Row.ToolTip = "Click to select row";
        // A click on the row posts back "Select$index" to the grid. This raises
        // SelectedIndexChanged without a visible select button.
        e.Row.Attributes["onclick"] = Page.ClientScript.GetPostBackClientHyperlink(gvAssetInfo, "Select$" + e.Row.RowIndex);
      }
    }

    protected void gvAssetInfo_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (isAccessDenied)
      {
        return;
      }
      mvSales.ActiveViewIndex = 1;

      // The displayed text of the selected row's first column is what the client script seturl()
      // is given through Session.
      var url = gvAssetInfo.SelectedRow.Cells[0].Text.ToString();
      Session["frurl"] = url.ToString();
      if (mvSales.ActiveViewIndex == 1)
      {
        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "Scripturl", "seturl()", true);
      }
    }

    protected void gvAssetInfo_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
      if (isAccessDenied)
      {
        return;
      }
      // Rebinds from the Session cache instead of calling the API again. If nothing is cached yet,
      // the page index changes but the grid is not rebound.
      gvAssetInfo.PageIndex = e.NewPageIndex;

      dt = new System.Data.DataTable();
      if (Session["dtAsset360"] != null)
      { 
        dt = (System.Data.DataTable)Session["dtAsset360"];
        gvAssetInfo.DataSource = dt;
        gvAssetInfo.DataBind();
      }
   }

    protected void btnGetAssetDetails_Click(object sender, System.EventArgs e)
    {
      if (isAccessDenied)
      {
        return;
      }
      string strAssetTypeId = string.Empty;
      string strAssetType = string.Empty;
      string strState = string.Empty;
      string strCity = string.Empty;
      string strAllocatedUser = string.Empty;
      string strVendor = string.Empty;

      string strAssetNo = string.Empty;
      string strAllocatedFrom = string.Empty;
      string strAllocatedTo = string.Empty;
      string strPurchaseFrom = string.Empty;
      string strPurchaseTo = string.Empty;
      string strWallbayD = string.Empty;
      string strCategoryofWB = string.Empty;
      string strStatus = string.Empty;
      string strContractExpiry = string.Empty;

      // These Session values come from the first-load lookup in Page_Load, or they are empty
      // strings after btnGetAssetInformation_Click.
      if (Session["AssetTypeId"] != null)
      {
        strAssetTypeId = (string)Session["AssetTypeId"];
      }
      if (Session["AssetType"] != null)
      {
        strAssetType = (string)Session["AssetType"];
      }
      // State, city, user and vendor are taken from the hidden fields, not from the text boxes, so
      // typed text without a matching hidden value sends an empty filter.
      strState = hdfState.Value.ToString();
      strCity = hdfCity.Value.ToString();
      strAllocatedUser = (hdfAllocatedTo.Value.ToString());
      strVendor = hdfVendorId.Value.ToString();

      strAssetNo = txtAssetNo.Text;
      strAllocatedFrom = txtAllocatedFromDate.Text;
      strAllocatedTo = txtAllocatedToDate.Text;
      strPurchaseFrom = txtPurchaseFrDt.Text;
      strPurchaseTo = txtPurchaseToDt.Text;
      strContractExpiry = txtContractExpiry.Text;
      // Index 0 is the placeholder item inserted by fillCombo, so only a real choice is sent.
      // Status sends 1 or 2.
      if (ddlStatus.SelectedIndex > 0)
      {
        strStatus = ddlStatus.SelectedValue;
      }
      if (ddlWallbayDesc.SelectedIndex > 0)
      {
        // Sends the item text. For this list the text and value are both ClassificationValue.
        strWallbayD = ddlWallbayDesc.SelectedItem.ToString();
      }
      if (ddlCategoryOfOutlet.SelectedIndex > 0)
      {
        strCategoryofWB = ddlCategoryOfOutlet.SelectedValue;
      }
      CallApigetAllAssetInformation(strAssetTypeId, strAssetNo, strState, strAssetType, strCity, strAllocatedUser, strAllocatedFrom, strAllocatedTo, strPurchaseFrom
        , strPurchaseTo, strCategoryofWB, strWallbayD, strStatus, strContractExpiry, strVendor);
    }
    private void CallApigetAllAssetInformation(string strAssetTypeId, string strAssetNo, string stateId, string strAssetType, string cityId, 
      string userId, string allocatedFmDt, string allocatedToDt, string purchaseFmDt, string purchaseToDt, string wBCategory, 
      string wBDesc, string status, string contractExpiry, string vendorId)
    {
      string strInput = string.Empty;
      string inputs = string.Empty;
      string responseString = string.Empty;

      // Parameter names are sent with the casing shown, for example purchaseToDt and wBCategory,
      // and the API receives them exactly so. LoginId is appended last from strLoginId.
      inputs = "getAllAssetInformation?AssetTypeId=" + EncodeQueryValue(strAssetTypeId) + "&AssetNo=" + EncodeQueryValue(strAssetNo) +
        "&StateId=" + EncodeQueryValue(stateId) + "&AssetType=" + EncodeQueryValue(strAssetType) + "&CityId=" + EncodeQueryValue(cityId) + "&UserId=" + EncodeQueryValue(userId);
      inputs = inputs + "&AllocatedFmDt=" + EncodeQueryValue(allocatedFmDt) + "&AllocatedToDt=" + EncodeQueryValue(allocatedToDt) + "&PurchaseFmDt=" + EncodeQueryValue(purchaseFmDt) +
        "&purchaseToDt=" + EncodeQueryValue(purchaseToDt) + "&wBCategory=" + EncodeQueryValue(wBCategory);
      inputs = inputs + "&wBDesc=" + EncodeQueryValue(wBDesc) + "&status=" + EncodeQueryValue(status) + "&contractExpiry=" + EncodeQueryValue(contractExpiry) + "&VendorId=" + EncodeQueryValue(vendorId) + "&LoginId=" + EncodeQueryValue(strLoginId);

      strInput = strApiUrl + inputs;

      try
      {
        using (WebClient client = new WebClient())
        {
          // The header is set on what DownloadString sends as a GET request.
          client.Headers[HttpRequestHeader.ContentType] = "application/json";

          client.BaseAddress = strInput;
          // strInput is already absolute, so BaseAddress does not change the URL that is
          // requested.
          responseString = client.DownloadString(strInput);

          dt = JsonStringToDataTable(responseString);
          gvAssetInfo.DataSource = dt;
          gvAssetInfo.DataBind();
          gvAssetInfo.Font.Size = 12;
          // Stored only after a successful parse and bind. If the call or the parse throws, it is
          // logged here, and the grid and cache keep their previous contents.
          Session["dtAsset360"] = dt;
                }

      }
      catch (Exception ex)
      {
        export.WriteToLog("CallApigetAllAssetInformation.aspx.cs :Function  ", ex.ToString());
      }
    }
    private static string EncodeQueryValue(string value)
    {
      // Both null and empty map to an empty value. Anything else is percent-encoded, so "A&B" is
      // sent as A%26B.
      return string.IsNullOrEmpty(value) ? string.Empty : Uri.EscapeDataString(value);
    }
    protected void btnBack_Click(object sender, EventArgs e)
    {
      if (isAccessDenied)
      {
        return;
      }
      mvSales.ActiveViewIndex = 0;
    }
    protected void fillCombo()
    {
      string strWhere = string.Empty;
      // Context keys for the State and City autocompletes are the area level names configured
      // under the AssetStateSequence and AssetCitySequence settings.
      strControl = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"],
             "select AreaLevelsequence.levelname from settings,AreaLevelsequence " +
             "where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno");
      aceState.ContextKey = strControl;

      strControl = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"],
             "select AreaLevelsequence.levelname from settings,AreaLevelsequence " +
             "where id = 'AssetCitySequence' and settings.name=AreaLevelsequence.seqno");
      aceCity.ContextKey = strControl;

      strWhere = "  and usermaster.id in(select allocatedtoid from AssetAllocation)";
      // The context key is the prefix customer_ followed by an SQL condition that limits matches
      // to users in AssetAllocation.
      aceAllocatedTo.ContextKey = "customer_" + strWhere;

      strQuery = "select id,Name from subgroupmaster where groupid ='CategoryWallBay'";

      DataSet ds = genClass.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "CategoryWallBay", strQuery);
      ddlCategoryOfOutlet.DataSource = ds;
      ddlCategoryOfOutlet.DataTextField = "Name";
      ddlCategoryOfOutlet.DataValueField = "ID";
      ddlCategoryOfOutlet.DataBind();
      // Placeholders are inserted after DataBind at index 0, which is why the search handler
      // treats SelectedIndex 0 as "no filter". Because fillCombo runs only on a first load, the
      // items are restored from ViewState on postbacks.
      ddlCategoryOfOutlet.Items.Insert(0, "Category WallBay");

      strQuery = "select distinct ClassificationValue as id,ClassificationValue  as name from AssetDetails where ClassificationID in(select id from subgroupmaster where name ='WallBayDescription') order by ClassificationValue ";

      DataSet ds1 = genClass.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "WallBayDescription", strQuery);
      ddlWallbayDesc.DataSource = ds1;
      ddlWallbayDesc.DataTextField = "Name";
      ddlWallbayDesc.DataValueField = "ID";
      ddlWallbayDesc.DataBind();
      ddlWallbayDesc.Items.Insert(0, "WallBay Description");

      // A fixed two-row list: 1 is Active and 2 is InActive.
      strQuery = "select 1 as id, 'Active' as Name union all select 2, 'InActive'";

      DataSet ds2 = genClass.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "Status", strQuery);
      ddlStatus.DataSource = ds2;
      ddlStatus.DataTextField = "Name";
      ddlStatus.DataValueField = "ID";
      ddlStatus.DataBind();
      ddlStatus.Items.Insert(0, "All");
    }
    protected void btnReset_Click(object sender, EventArgs e)
    {
      if (isAccessDenied)
      {
        return;
      }
      // Hidden ids are cleared along with the text boxes, so the next search sends empty state,
      // city, user and vendor filters.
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

      // Empties the grid only. Session["dtAsset360"] keeps the last results.
      gvAssetInfo.DataSource = null;
      gvAssetInfo.DataBind();
    }
  }
}

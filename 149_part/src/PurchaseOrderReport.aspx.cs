/*
 * Shows a purchase order report page. On first load it fills the distributor and item multi-select
 * lists from the database, and the distributor query is narrowed by the login type held in
 * Session. The Go button checks the optional date range and calls FillGrid, which sends the
 * selections as query parameters to a web API, turns the JSON reply into a DataTable and binds it
 * to the grid. That table is kept in Session under two keys: "ds" feeds BindGrid when the
 * navigator buttons change page, and "dtPurchaseOrderReport" feeds the Excel download, so a search
 * must return rows before paging or downloading works. Paging state (page index, page count and
 * rows per page) also lives in Session, and FillGrid reads it back to choose which page to show.
 */
using System;
using System.IO;
using System.Web;
using System.Net;
using System.Data;
using System.Drawing;
using System.Data.Odbc;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

public partial class PurchaseOrderReport : System.Web.UI.Page
{
    /// <summary>
    /// Supplies the caption text through getLabelName and the data sources for both lists in
    /// FillCombo.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Used both for error logging and for building the Excel download.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Created again on every request in Page_Load, because page instances do not survive between
    /// postbacks; FillCombo and FillGrid open it.
    /// </summary>
    OdbcConnection conn;
    string UserId = string.Empty;
    #region "Page Load"

    /// <summary>
    /// Scratch values the three navigator handlers use to compute Session["Pages"].
    /// </summary>
    int Oldds, PageCount;
    /// <summary>
    /// Base address of the report API. FillGrid appends the route directly, so any trailing
    /// separator must come from the setting itself.
    /// </summary>
    string SelsalixUrl = System.Configuration.ConfigurationSettings.AppSettings["POPortalApiUrl"];
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {

            // A button disabled in the browser no longer submits itself, so the postback reference
            // is appended. This still raises btnGo_Click while blocking a second click.
            btnGo.Attributes.Add("onclick", "this.disabled=true;" +
                        ClientScript.GetPostBackEventReference(btnGo, "").ToString());
            string Distributorlbl, Itemlbl;
            Distributorlbl = genObj.getLabelName("DISTRIBUTOR");
            Itemlbl = genObj.getLabelName("ITEM");
            lblDistributor.Text = Distributorlbl;            
            lblProduct.Text = Itemlbl;
            UserId = (string)Session["UserId"];
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            if (!IsPostBack)
            {
                navigatorSetting(false);
                // Session["RowCount"] acts as the grid page size. Convert.ToInt32 of a missing
                // value gives 0, and zero or less turns paging off so all rows show on one page.
                int rowcount = Convert.ToInt32(Session["RowCount"]);
                if (rowcount > 0)
                {
                    grdPurchaseOrderReport.AllowPaging = true;
                    grdPurchaseOrderReport.PageSize = rowcount;
                }
                else
                {
                    grdPurchaseOrderReport.AllowPaging = false;
                }
                // The lists are filled only on first load, so postbacks do not rebind them and
                // reset the user's selections.
                FillCombo();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderReport.aspx.cs :PageLoad()", ex.ToString());
        }
    }
    #endregion
    #region "Button Download Click"
    protected void btnDownload_Click(object sender, EventArgs e)
    {
        try
        {
            
            string FilePath = string.Empty;
            string physicalPath = string.Empty;
            string ExcelExe = string.Empty;
            // These Session keys record where a failure happened; ErrorPosition is updated after
            // the export call.
            Session["ErrorLocation"] = "Error in PurchaseOrderReport.aspx.cs :btnDownload_Click()";
            Session["ErrorPosition"] = "Before btnDownload_Click()";
            try
            {
                ExcelExe = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
                // The name joins the user name, the report name, a timestamp in the
                // yyyyMMMddhhmmss pattern (hh is the 12-hour clock) and the lowercased extension
                // from Session. The same relative path is later mapped to disk and opened in the
                // browser.
                FilePath = (string)Session["UserName"] + "_PurchaseOrderReport" + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + ExcelExe;
                string HeaderFilter = string.Empty;
                // The Set methods return the display texts of the selected items rather than their
                // ids, so the export header shows readable names.
                string distributor = SetDistributorDropDownValues();
                string product = SetProductDropDownValues();
                
                // Each filter is added to the header only when set; the status is left out while
                // its value is "0".
                if (distributor != "")
                {
                    HeaderFilter = HeaderFilter + " Distributors :" + distributor;
                }
                if (product != "")
                {
                    HeaderFilter = HeaderFilter + "  Items :" + product;
                }                
                if (cboFromDate.Text != "")
                {
                    HeaderFilter = HeaderFilter + "   From Date:" + cboFromDate.Text;

                }
                if (cboToDate.Text != "")
                {
                    HeaderFilter = HeaderFilter + "  To Date:" + cboToDate.Text;
                }
                if (cboOrderStatus.SelectedValue != "0")
                {
                    HeaderFilter = HeaderFilter + "  Status :" + cboOrderStatus.SelectedItem;
                }
                //Rename columns in dt for export
                DataTable dt = (DataTable)Session["dtPurchaseOrderReport"];
                // The table in Session comes from the API JSON in FillGrid, and its first twelve
                // columns are renamed by position for the export. It must have at least twelve
                // columns in this order, or the indexing throws and the catch below logs it.
                dt.Columns[0].ColumnName = "SrNo";
                dt.Columns[1].ColumnName = "Order No";
                dt.Columns[2].ColumnName = "Order Date";
                dt.Columns[3].ColumnName = "Distributor Code";
                dt.Columns[4].ColumnName = "Distributor Name";
                dt.Columns[5].ColumnName = "Model No";
                dt.Columns[6].ColumnName = "MOQ";
                dt.Columns[7].ColumnName = "Qty";
                dt.Columns[8].ColumnName = "Rate";
                dt.Columns[9].ColumnName = "Amount";
                dt.Columns[10].ColumnName = "Order Status";
                dt.Columns[11].ColumnName = "Statsu Details";
                DataSet dsExport = new DataSet();
                // A DataTable can belong to only one DataSet at a time, so it is removed again
                // after the export, letting a later download add the same Session table once more.
                dsExport.Tables.Add(dt);
                string filename = string.Empty;
                filename = exp.Export_Master_Excel((string)Session["CompName"], "Purchase Order Report", "", "", HeaderFilter, dsExport, true, true);
                Session["ErrorPosition"] = "After calling Button2_Click()";
                dsExport.Tables.Remove(dt);
                physicalPath = Server.MapPath(FilePath);
                exp.AddExcelObject(physicalPath, filename, ExcelExe);
                String cstext1 = "<script language=JavaScript>window.open('" + FilePath + "', 'Purchase Order Report','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The key check registers the popup script only once per response, so one request
                // cannot open two windows.
                if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", cstext1);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("PurchaseOrderReport.aspx.cs:In btnDownload_Click ", ex.ToString());
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderReport.aspx.cs :btnDownload_Click()", ex.ToString());
        }
    }
    #endregion
    #region " Button Go Click "
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            // Clearing these keys restarts paging for a new search. With them empty, FillGrid
            // reads the index, page size and page count as zero and lands on page 0.
            Session["dtPurchaseOrderReportDT"] = null;
            Session["dtPurchaseOrderReport"] = null;
            Session["SessiondsSELECT"] = null;
            Session["DistMasterPgIndex"] = null;
            Session["RowCount"] = null;
            Session["DistMasterPgCount"] = null;
            Session["Pages"] = null;
            // Date order is checked only when both dates are given; with either one empty, the
            // search runs with whatever single date was entered.
            if (cboFromDate.Text != "" && cboToDate.Text != "")
            {
                // Convert.ToDateTime throws on text it cannot parse; the catch logs it and no
                // search runs.
                DateTime dtFromDate = Convert.ToDateTime(cboFromDate.Text);
                DateTime dtToDate = Convert.ToDateTime(cboToDate.Text);

                // The comparison is strict, so the same day in both boxes is rejected with the
                // message instead of being searched.
                if (dtFromDate < dtToDate)
                {
                    FillGrid();
                }
                else
                {
                    lblErrorMessage.Text = "From Date must be less than toDate.";

                }
            }
            else     
            {
                FillGrid();
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderReport.aspx.cs :btnGo_Click()", ex.ToString());
        }
    }
    #endregion
    #region "Navigator Settings"
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    #endregion
    #region "Fill ComboBox Method"
    private void FillCombo()
    {
        Session["ErrorLocation"] = "Error in PurchaseOrderReport.aspx.cs :FillCombo()";
        Session["ErrorPosition"] = "Before fillCombo()";
        string fillStr = "";

        try
        {
            conn.Open();

            // The base query lists the distributors of active users; the clause added below
            // narrows it by the login type stored in Session.
            fillStr = "SELECT DISTINCT DISTRIBUTORMASTER.Id DistributorId, Distributor FROM USERMASTER,DISTRIBUTORDETAILS,DISTRIBUTORMASTER, PDistributor Where USERMASTER.Id = DISTRIBUTORMASTER.UserId and PDistributor.DistributorId = DISTRIBUTORMASTER.Id and usermaster.isactive = 1";
            // The (int) unboxing throws if LoginType is missing from Session; both lists are then
            // left unfilled and the error is logged.
            int intLoginType = (int)Session["LoginType"];
            string id = (string)Session["LoginId"];
            // Single quotes are doubled because the id is placed inside SQL string literals; a
            // null id becomes empty.
            id = (id ?? string.Empty).Replace("'", "''");
            // Type 3 sees only distributors whose user id matches the login. Type 7 sees
            // distributors mapped to the login in DISTRIBUTORDIVISIONSALESMAN. Every other type
            // sees distributors whose AREA subgroup is an area whose AreaParentId contains one of
            // the login's mapped area ids.
            if (intLoginType == 3)
            {
                fillStr = fillStr + " and userid= '" + id + "'";
            }
            else if (intLoginType == 7)
            {
                fillStr = fillStr + " and DISTRIBUTORMASTER.Id in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + id + "')";
            }
            else
            {
                fillStr = fillStr + " and DISTRIBUTORMASTER.Id = DISTRIBUTORDETAILS.DistributorId and DISTRIBUTORDETAILS.groupid='AREA' and DISTRIBUTORDETAILS.subgroupid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + id + "') as a where AreaParentId like ('%' + a.UserAreaId + '%'))";
            }
            fillStr = fillStr + " Order by PDistributor.Distributor";
            // Each list shows names as its text field and carries ids as its value field, and
            // those ids are what FillGrid sends as filters.
            this.cboDistributor.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", fillStr);
            this.cboProduct.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select ItemId,Item from dbo.PItem where IsActive='1' order by Item");
            this.cboDistributor.DataTextField = "Distributor";
            this.cboDistributor.DataValueField = "DistributorId";
            this.cboDistributor.DataBind();
            this.cboProduct.DataTextField = "Item";
            this.cboProduct.DataValueField = "ItemId";
            this.cboProduct.DataBind();
            conn.Close();

        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderReport.aspx.cs:FillCombo()", ex.ToString());
        }
    }
    #endregion
    #region " Fill Grid"
    private void FillGrid()
    {
        DataTable dtSELECT = new DataTable();

        try
        {
            string tokenID = (string)Session["LoginId"];
            // tokenID is sent as UserId. Every parameter is URL-encoded, and the two list
            // parameters are comma-joined ids, empty when nothing is selected.
            string apiUrl = SelsalixUrl+"Distributor/PurchaseOrderReport?UserId="+HttpUtility.UrlEncode(tokenID)+ "&";

            conn.Open();

            string itemsProduct = GetProductDropDownValues();
            string itemsDistributor = GetDistributorDropDownValues();

            apiUrl = apiUrl +"DistributorId=" + HttpUtility.UrlEncode(itemsDistributor) + "&" +
                        "ItemId=" + HttpUtility.UrlEncode(itemsProduct) + "&"+
                        "OrderStatus=" +HttpUtility.UrlEncode(cboOrderStatus.SelectedValue)+ "&"+
                        "FromDate=" + HttpUtility.UrlEncode(cboFromDate.Text) + "&"+
                        "ToDate=" + HttpUtility.UrlEncode(cboToDate.Text);
            // GetJSON returns an empty string on a web error, so the null and empty checks below
            // decide whether the grid is shown.
            String jsonResponse = GetJSON(apiUrl);
            // The full response body is written to the log on every search.
            exp.WriteToLog("PurchaseOrderReport: FillGrid(): JSON Response: ", jsonResponse);
            // The JSON must be an array of flat objects for Newtonsoft to map it to rows and
            // columns.
            dtSELECT = JsonConvert.DeserializeObject<DataTable>(jsonResponse);
            
            grdPurchaseOrderReport.DataSource = dtSELECT;
            // Kept for the Excel download; Session["ds"] below keeps the same table for paging.
            Session["dtPurchaseOrderReport"] = dtSELECT;
            DataTable table = dtSELECT;

            if (table == null || table.Rows.Count == 0)
            {
                lblErrorMessage.Text = "Data not found";
                lblErrorMessage.Visible = true;
                lblErrorMessage.ForeColor = Color.Red;
            }
            else
            {
                // The chain below picks the page from stored state: total rows, rows per page,
                // last page index, and Pages (page count times the rows on the last page shown).
                // Example: 10 rows per page, 3 pages stored, index 2 and Pages 30. A new result of
                // 25 rows gives rem 5 and keeps page 2. A result of 20 rows gives rem 0, li 1 and
                // 20 not equal to 30, so page 1 is shown and saved, keeping the index within the
                // two pages that 20 rows fill.
                Session["SessiondsSELECT"] = table.Rows.Count;
                int intResult = Convert.ToInt32(Session["SessiondsSELECT"]);
                int index = Convert.ToInt32(Session["DistMasterPgIndex"]);
                int rows = Convert.ToInt32(Session["RowCount"]);
                int pgcount = Convert.ToInt32(Session["DistMasterPgCount"]);

                int pgLenth = pgcount - 1;
                int rem;
                // Guards the modulo against a zero page size, which would throw
                // DivideByZeroException.
                if (rows == 0)
                    rem = 0;
                else
                    rem = intResult % rows;

                int ls = Convert.ToInt32(Session["Pages"]);

                // A result smaller than one page always shows page 0.
                if (intResult < rows)
                {
                    grdPurchaseOrderReport.CurrentPageIndex = 0;
                    grdPurchaseOrderReport.DataBind();
                }
                else if (index < pgLenth)
                {
                    grdPurchaseOrderReport.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
                    grdPurchaseOrderReport.DataBind();
                }
                else if (rem == 0)
                {
                    int li = index - 1;
                    // li below zero means the stored index was 0, so page 0 is kept. After
                    // btnGo_Click clears Session, this is the branch taken, since pgLenth is -1
                    // and rem is 0.
                    if (li < 0)
                    {
                        grdPurchaseOrderReport.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
                        grdPurchaseOrderReport.DataBind();
                    }
                    else if (intResult == ls)
                    {
                        grdPurchaseOrderReport.CurrentPageIndex = index;
                        grdPurchaseOrderReport.DataBind();
                        Session["DistMasterPgIndex"] = grdPurchaseOrderReport.CurrentPageIndex;
                    }
                    else
                    {
                        grdPurchaseOrderReport.CurrentPageIndex = index - 1;
                        grdPurchaseOrderReport.DataBind();
                        Session["DistMasterPgIndex"] = grdPurchaseOrderReport.CurrentPageIndex;
                    }
                }
                else
                {
                    grdPurchaseOrderReport.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
                    grdPurchaseOrderReport.DataBind();
                }

            }

            // The download button, navigators and message follow whether rows came back. On
            // success, Session["ds"] gives BindGrid the table for later page changes.
            if (dtSELECT != null && dtSELECT.Rows.Count != 0)
            {
                btnDownloadReport.Visible = true;
                navigatorSetting(true);
                lblErrorMessage.Text = "";
                lblErrorMessage.Visible = false;
                Session["ds"] = dtSELECT;
            }
            else
            {
                btnDownloadReport.Visible = false;
                grdPurchaseOrderReport.DataSource = null;
                grdPurchaseOrderReport.DataBind();
                navigatorSetting(false);
                btnGo.Enabled = true;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderReport.aspx.cs:FillGrid()", ex.ToString());
        }
    }
    #endregion
    #region " Get CheckBox Values"
    /// <summary>
    /// Joins the Value of every selected item with commas and drops the trailing comma; for
    /// example, ids 4 and 9 give "4,9". With nothing selected it returns an empty string. FillGrid
    /// sends the result as ItemId.
    /// </summary>
    protected string GetProductDropDownValues()
    {
        string sType = string.Empty;
        
        string strType = string.Empty;
        string cond1 = string.Empty;
        foreach (ListItem item in cboProduct.Items)
        {
            if (item.Selected)
            {
                cond1 = item.Value.ToString();
                sType = sType + cond1 + ",";
            }
        }
        if (sType != "")
        {
            strType = sType.Substring(0, (sType.Length - 1));
        }
        return strType;
    }
    /// <summary>
    /// Same join as GetProductDropDownValues but over each item's Text, giving the names shown in
    /// the export header.
    /// </summary>
    protected string SetProductDropDownValues()
    {
        
        string sType = string.Empty;
        
        string strType = string.Empty;
        string cond1 = string.Empty;
        foreach (ListItem item in cboProduct.Items)
        {
            if (item.Selected)
            {
                cond1 = item.Text.ToString();
                sType = sType + cond1 + ",";
            }
        }
        if (sType != "")
        {
            strType = sType.Substring(0, (sType.Length - 1));
        }
        return strType;
    }
    /// <summary>
    /// Comma-joined ids of the selected distributors for the DistributorId parameter; empty when
    /// none are selected.
    /// </summary>
    protected string GetDistributorDropDownValues()
    {
        
        string sType = string.Empty;
        
        string strType = string.Empty;
        string cond1 = string.Empty;
        foreach (ListItem item in cboDistributor.Items)
        {
            if (item.Selected)
            {
                cond1 = item.Value.ToString();
                sType = sType + cond1 + ",";
            }
        }
        if (sType != "")
        {
            strType = sType.Substring(0, (sType.Length - 1));
        }
        return strType;
    }
    /// <summary>
    /// Comma-joined display names of the selected distributors, used in the export header.
    /// </summary>
    protected string SetDistributorDropDownValues()
    {

        string sType = string.Empty;

        string strType = string.Empty;
        string cond1 = string.Empty;
        foreach (ListItem item in cboDistributor.Items)
        {
            if (item.Selected)
            {
                cond1 = item.Text.ToString();
                sType = sType + cond1 + ",";
            }
        }
        if (sType != "")
        {
            strType = sType.Substring(0, (sType.Length - 1));
        }
        return strType;
    }
    #endregion
    #region "Paging"
    #region "Left Button Click"
    /// <summary>
    /// Sets the page from the command argument, which must be a boxed int, rebinds from
    /// Session["ds"], then records the state FillGrid reads back. Items.Count is taken after
    /// binding, so it is the row count of the new page. Pages is the page count times that number:
    /// 3 pages of 10 rows give 30, but landing on a last page of 4 rows gives 12.
    /// </summary>
    protected void dgLeftNav_Command1(Object sender, CommandEventArgs e)
    {
        grdPurchaseOrderReport.CurrentPageIndex = (int)e.CommandArgument;
        this.BindGrid();
        Session["DistMasterPgIndex"] = grdPurchaseOrderReport.CurrentPageIndex;
        Session["DistMasterPgCount"] = grdPurchaseOrderReport.PageCount;
        Session["OldDataSet"] = grdPurchaseOrderReport.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    #endregion
    #region "Center Button Click"
    /// <summary>
    /// Records the same paging state as dgLeftNav_Command1, for the center navigator.
    /// </summary>
    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        grdPurchaseOrderReport.CurrentPageIndex = (int)e.CommandArgument;
        this.BindGrid();
        Session["DistMasterPgIndex"] = grdPurchaseOrderReport.CurrentPageIndex;
        Session["DistMasterPgCount"] = grdPurchaseOrderReport.PageCount;
        Session["OldDataSet"] = grdPurchaseOrderReport.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    #endregion
    #region "Right Button Click"
    /// <summary>
    /// Records the same paging state as dgLeftNav_Command1, for the right navigator.
    /// </summary>
    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        grdPurchaseOrderReport.CurrentPageIndex = (int)e.CommandArgument;
        this.BindGrid();
        Session["DistMasterPgIndex"] = grdPurchaseOrderReport.CurrentPageIndex;
        Session["DistMasterPgCount"] = grdPurchaseOrderReport.PageCount;
        Session["OldDataSet"] = grdPurchaseOrderReport.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    #endregion
    #endregion
    #region "BindGrid"
    /// <summary>
    /// Rebinds from Session["ds"], which FillGrid sets only when rows were found; an exception is
    /// logged and leaves the grid as it was.
    /// </summary>
    private void BindGrid()
    {
        try
        {
            System.Data.DataTable ds = (DataTable)Session["ds"];
            grdPurchaseOrderReport.DataSource = ds;
            grdPurchaseOrderReport.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderReport: BindGrid(): ", ex.ToString());
        }
    }
    /// <summary>
    /// Sends a GET to the complete URL and returns the body as text. A WebException, raised for
    /// failed connections and non-success status codes, is swallowed and leaves the empty string;
    /// other failures are logged. The fallback to Stream.Null turns a missing response stream into
    /// an empty read.
    /// </summary>
    public string GetJSON(string completeAPIUrl)
    {

        string dump = string.Empty;

        try
        {
            HttpWebRequest request = WebRequest.Create(completeAPIUrl) as HttpWebRequest;
            request.Referer = completeAPIUrl;
            request.ContentType = "application/json";
            request.Method = "GET";
            request.KeepAlive = true;

            try
            {
                WebResponse webResponse = request.GetResponse();

                using (Stream stream = webResponse.GetResponseStream() ?? Stream.Null)
                using (StreamReader streamReader = new StreamReader(stream))

                    dump = streamReader.ReadToEnd();

            }
            catch (WebException)
            {
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderSchemeListing.aspx.cs:GetJSON()", ex.ToString());
        }
        return dump;
    }
    #endregion
}

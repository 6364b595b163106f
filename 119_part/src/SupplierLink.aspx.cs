/*
 * Lists supplier codes from distributors, either still unlinked (drawn from unlinked purchases) or
 * already linked (drawn from supplierlink), in a pageable grid, with a row action that opens
 * NewSuppLink.aspx in a pop-up window. Page_Load fills the distributor and supplier drop-downs
 * once, and index 0 of each acts as "no filter" in every later query. Search and the three
 * navigators rebind the grid through BindGrid. The navigators store page index, page count and
 * rows-per-page in session, which btnSelectedRecord_Click reads to rebuild the list and choose a
 * page near the one the user left. Queries are built by string concatenation with values passed
 * through SqlValue, and the pop-up URL's values pass through UrlValue.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Configuration;
using System.Data.OleDb;

public partial class SupplierLink : System.Web.UI.Page
{
    /// <summary>
    /// Data-access helper that supplies the area id, the drop-down data and every grid DataSet on
    /// this page.
    /// </summary>
    private Linking supplierLink = new Linking();
    /// <summary>
    /// Holds the last DataSet loaded; each load replaces it, so it never carries data from one
    /// request to the next.
    /// </summary>
    private DataSet ds;
    GenClass objGen = new GenClass();
    /// <summary>
    /// Working copies of the page count and the current page's item count, set only by the
    /// navigator handlers to compute Session["Pages"].
    /// </summary>
    int Oldds, PageCount;
    /// <summary>
    /// Configurable captions read on first load and used only to build column headers.
    /// </summary>
    string strArea, strLicenceNo;
    private void Page_Load(object sender, System.EventArgs e)
    {

        //Attributes for Disabling Buttons
        btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
        // The client script disables the button and then calls the postback reference itself: a
        // disabled button is not submitted by the browser, so without the explicit postback the
        // server would raise no Click event.
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
        string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        // Runs only on the first request. On postbacks the drop-downs and grid settings come back
        // from view state, and rebinding here would wipe the user's selections.
        if (!Page.IsPostBack == true)
        {

            lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
            strArea = objGen.getLabelName("AREA");
            strLicenceNo = objGen.getLabelName("LICENCENO");
            // Each caption loses its last two characters before becoming a header, so a
            // 14-character label gives a 12-character header. A caption shorter than two
            // characters makes Substring throw.
            dgSupplierLink.Columns[1].HeaderText = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
            dgSupplierLink.Columns[4].HeaderText = strArea.Substring(0, strArea.Length - 2);
            dgSupplierLink.Columns[5].HeaderText = strLicenceNo.Substring(0, strLicenceNo.Length - 2);

            string strUserId = (string)Session["UserId"];
            string strAreaId;
            // The area id comes from the session's UserId and is passed with that user id to both
            // FillDistributor calls below.
            strAreaId = supplierLink.GetAreaId(strConnectionString, strUserId);
            ds = supplierLink.FillDistributor(strConnectionString, "DistributorMaster", strAreaId, "distributordetails", "distributorid", strUserId);
            cmbDistributor.DataSource = ds.Tables["DistributorMaster"];
            cmbDistributor.DataTextField = "ContactPerson";
            cmbDistributor.DataValueField = "Id";
            cmbDistributor.DataBind();
            // The placeholder is inserted at index 0 after binding. Every handler on the page
            // reads SelectedIndex 0 as "no distributor chosen".
            cmbDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
            ds.Dispose();
            // The same method loads suppliers when given the supplier table and detail names; the
            // earlier DataSet is disposed first and the field is reused.
            ds = supplierLink.FillDistributor(strConnectionString, "SupplierMaster", strAreaId, "supplierdetails", "supplierid", strUserId);
            cmbSupplier.DataSource = ds.Tables["SupplierMaster"];
            cmbSupplier.DataTextField = "ContactPerson";
            cmbSupplier.DataValueField = "Id";
            cmbSupplier.DataBind();
            cmbSupplier.Items.Insert(0, "Select Supplier");
            navigatorsetting(false);
            // A missing session value converts to 0, which turns paging off. Any positive value
            // becomes the page size, e.g. 10 gives pages of ten rows.
            int rowperpage = Convert.ToInt32(Session["RowCount"]);
            if (rowperpage > 0)
            {
                dgSupplierLink.AllowPaging = true;
                dgSupplierLink.PageSize = rowperpage;
            }
            else
            {
                dgSupplierLink.AllowPaging = false;
            }
        }

    }

    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent runs before base.OnInit, so the Load handler and the control event
    /// handlers are attached before those events are raised.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.cmbSupplier.SelectedIndexChanged += new System.EventHandler(this.cmbSupplier_SelectedIndexChanged);
        this.cmbOption.SelectedIndexChanged += new System.EventHandler(this.cmbOption_SelectedIndexChanged);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    /// <summary>
    /// Doubles each single quote so the value stays inside the quoted SQL literal it is pasted
    /// into, e.g. O'Neil becomes O''Neil. Null gives an empty string.
    /// </summary>
    private static string SqlValue(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    private static string UrlValue(string value)
    {
        // The DataGrid renders an empty cell as "&nbsp;", so that text is treated as no value
        // rather than passed on.
        if (value == null || value == "&nbsp;")
            return "";
        // UrlEncode leaves apostrophes as they are, but the URL is placed inside a single-quoted
        // JavaScript string, so they are encoded as %27. For example, A & B's becomes A+%26+B%27s.
        return HttpUtility.UrlEncode(value).Replace("'", "%27");
    }

    /// <summary>
    /// Only the linked view (option index 1) filters by supplier. Picking a supplier therefore
    /// forces that view and locks the option list, and clearing it restores the unlinked view and
    /// unlocks the list.
    /// </summary>
    private void cmbSupplier_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        if (cmbSupplier.SelectedIndex > 0)
        {
            cmbOption.SelectedIndex = 1;
            cmbOption.Enabled = false;
        }
        else
        {
            cmbOption.SelectedIndex = 0;
            cmbOption.Enabled = true;
        }

    }
    /// <summary>
    /// Shows or hides all three grid navigators together so they never disagree.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }
    private void btSearch_Click(object sender, System.EventArgs e)
    {
        // The stored and the live page index both go back to 0 before binding, because the new
        // result may have fewer pages than the index left from an earlier search.
        Session["SupplierLinkPgIndex"] = 0;
        dgSupplierLink.CurrentPageIndex = 0;
        BindGrid();
        // Navigators appear only when the first page has rows, so an empty result shows no paging
        // controls.
        if (dgSupplierLink.Items.Count > 0)
            navigatorsetting(true);
        else
            navigatorsetting(false);
        btnSelectedRecord.Visible = true;

    }
    /// <summary>
    /// Rebinds dgSupplierLink for the view picked in cmbOption: index 0 shows unlinked codes and
    /// index 1 shows linked codes. Any other index leaves the grid as it is. Both views return the
    /// same nine columns (DistributorId, contactperson, code, name, licence type, licence number,
    /// branch, SupplierId, Licence), so the grid's fixed columns bind either way.
    /// </summary>
    private void BindGrid()
    {
        if (cmbOption.SelectedIndex == 0)
        {

            string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string strQuery;
            // With a distributor chosen, every part of the unlinked query is limited to that
            // distributor id.
            if (cmbDistributor.SelectedIndex != 0)
            {
                // The union's first half lists purchase supplier codes that have a customer-master
                // entry, with name and licence, where Licence is licence type followed by licence
                // number. The second half lists purchase codes with no customer-master entry for
                // this distributor, with blank detail columns. Both halves drop codes already
                // present in supplierlink.
                strQuery = "select distributorscustomermaster.DistributorId,usermaster.name as contactperson,distributorscustomermaster.code,distributorscustomermaster.Name,distributorscustomermaster.licenceType,distributorscustomermaster.LicenceNumber,'' as branch,'' as SupplierId,distributorscustomermaster.licenceType + distributorscustomermaster.LicenceNumber as Licence from unlinkedpurchases ,distributorscustomermaster,distributormaster,usermaster  where distributorscustomermaster.distributorid=unlinkedpurchases.distributorid and distributorscustomermaster.code=unlinkedpurchases.suppliercode and distributorscustomermaster.distributorId='" + SqlValue(cmbDistributor.SelectedValue) + "'and code not in (select code from supplierlink) and distributormaster.id=distributorscustomermaster.distributorid and usermaster.id=distributormaster.userid  group by distributorscustomermaster.DistributorId,usermaster.name,distributorscustomermaster.code,distributorscustomermaster.Name,distributorscustomermaster.Licencetype,distributorscustomermaster.LicenceNumber union select distributorid,usermaster.name as contactperson, suppliercode,'' as Name,'' as LicenceType,'' as LicenceNumber,'' as branch,'' as SupplierId,'' as Licence from unlinkedpurchases,distributormaster,usermaster  where distributorId='" + SqlValue(cmbDistributor.SelectedValue) + "' and distributormaster.id=distributorid and suppliercode not in (select distinct code from distributorscustomermaster  where distributorId='" + SqlValue(cmbDistributor.SelectedValue) + "' ) and suppliercode not in (select code from supplierlink) and usermaster.id=distributormaster.userid  group by suppliercode,DistributorId,usermaster.name";
            }
            else
            {

                // Same union without a distributor filter. Here the second half keeps a purchase
                // code only if no distributor has that code in the customer master.
                strQuery = "select distributorscustomermaster.DistributorId,usermaster.name as contactperson,distributorscustomermaster.code,distributorscustomermaster.Name,distributorscustomermaster.licenceType,distributorscustomermaster.LicenceNumber,'' as branch,'' as SupplierId,distributorscustomermaster.licenceType + distributorscustomermaster.LicenceNumber as Licence from unlinkedpurchases ,distributorscustomermaster,distributormaster,usermaster  where distributorscustomermaster.distributorid=unlinkedpurchases.distributorid and distributorscustomermaster.code=unlinkedpurchases.suppliercode and code not in (select code from supplierlink) and distributormaster.id=distributorscustomermaster.distributorid and usermaster.id=distributormaster.userid  group by distributorscustomermaster.DistributorId,usermaster.name,distributorscustomermaster.code,distributorscustomermaster.Name,distributorscustomermaster.Licencetype,distributorscustomermaster.LicenceNumber union select distributorid,usermaster.name as contactperson, suppliercode,'' as Name,'' as LicenceType,'' as LicenceNumber,'' as branch,'' as SupplierId,'' as Licence from unlinkedpurchases,distributormaster,usermaster  where distributormaster.id=distributorid and suppliercode not in (select distinct code from distributorscustomermaster ) and suppliercode not in (select code from supplierlink) and usermaster.id=distributormaster.userid  group by suppliercode,DistributorId,usermaster.name";
            }


            // The table name passed to FillGrid is the name the result is read back under, so both
            // strings must match.
            ds = supplierLink.FillGrid(strConnectionString, strQuery, "distributorscustomermaster");
            dgSupplierLink.DataSource = ds.Tables["distributorscustomermaster"];
            dgSupplierLink.DataBind();

        }
        // Linked view: each supplierlink row joined to its target supplier's details and the
        // subgroup whose groupid is 'AREA', which fills the branch column. TargetId becomes
        // SupplierId.
        if (cmbOption.SelectedIndex == 1)
        {
            string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string strQuery;
            // The four queries cover the cases of distributor chosen or not and supplier chosen or
            // not. Each chosen value adds one equality filter, and results are ordered by contact
            // person and then code.
            if (cmbSupplier.SelectedIndex == 0)
            {
                if (cmbDistributor.SelectedIndex == 0)
                {
                    strQuery = "select supplierlink.distributorId,usermaster.name as contactperson,supplierlink.code,supplierlink.name,'' as licencetype,'' as licencenumber,subgroupmaster.name as branch,supplierlink.targetId as SupplierId,'' as Licence from distributormaster,supplierlink,subgroupmaster,supplierdetails,usermaster  where distributormaster.id=supplierlink.DistributorId and distributormaster.userid=usermaster.id and subgroupmaster.id=supplierdetails.subgroupid and supplierdetails.supplierid=supplierlink.targetid and subgroupmaster.groupid='AREA' order by usermaster.name,supplierlink.code";
                }
                else
                {
                    strQuery = "select supplierlink.distributorId,usermaster.name as contactperson,supplierlink.code,supplierlink.name,'' as licencetype,'' as licencenumber,subgroupmaster.name as branch,supplierlink.targetId as SupplierId,'' as Licence from distributormaster,supplierlink,subgroupmaster,supplierdetails,usermaster  where distributormaster.id=supplierlink.DistributorId and distributormaster.id='" + SqlValue(cmbDistributor.SelectedValue) + "' and distributormaster.userid=usermaster.id and subgroupmaster.id=supplierdetails.subgroupid and supplierdetails.supplierid=supplierlink.targetid and subgroupmaster.groupid='AREA' order by usermaster.name,supplierlink.code";
                }

            }
            else
            {
                if (cmbDistributor.SelectedIndex == 0)
                    strQuery = "select supplierlink.distributorId,usermaster.name as contactperson,supplierlink.code,supplierlink.name, '' as licencetype,'' as licencenumber,subgroupmaster.name as branch,supplierlink.targetId as SupplierId,'' as Licence from distributormaster,supplierlink,subgroupmaster,supplierdetails,usermaster  where distributormaster.id=supplierlink.DistributorId and distributormaster.userid=usermaster.id and subgroupmaster.id=supplierdetails.subgroupid and supplierdetails.supplierid=supplierlink.targetid and supplierlink.TargetId='" + SqlValue(cmbSupplier.SelectedValue) + "' and subgroupmaster.groupid='AREA' order by usermaster.name,supplierlink.code";
                else
                    strQuery = "select supplierlink.distributorId,usermaster.name as contactperson,supplierlink.code,supplierlink.name, '' as licencetype,'' as licencenumber,subgroupmaster.name as branch,supplierlink.targetId as SupplierId,'' as Licence from distributormaster,supplierlink,subgroupmaster,supplierdetails,usermaster  where distributormaster.id=supplierlink.DistributorId and distributormaster.id='" + SqlValue(cmbDistributor.SelectedValue) + "' and distributormaster.userid=usermaster.id  and subgroupmaster.id=supplierdetails.subgroupid and supplierdetails.supplierid=supplierlink.targetid and supplierlink.TargetId='" + SqlValue(cmbSupplier.SelectedValue) + "' and subgroupmaster.groupid='AREA' order by usermaster.name,supplierlink.code";
            }

            // Bound under "customerlink", unlike the unlinked view's table name.
            ds = supplierLink.FillGrid(strConnectionString, strQuery, "customerlink");
            dgSupplierLink.DataSource = ds.Tables["customerlink"];
            dgSupplierLink.DataBind();
        }
    }

    /// <summary>
    /// On the "Edit" command, reads the clicked row and opens NewSuppLink.aspx in a pop-up with
    /// those values in the query string.
    /// </summary>
    private void dgSupplierLink_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Edit")
        {
            string DistId = "";
            // SelectedIndex is -1 only when the list has no items. With the placeholder selected,
            // the value sent is the placeholder item's value.
            if (cmbDistributor.SelectedIndex != -1)
                DistId = cmbDistributor.SelectedValue;
            LinkButton Link;
            // The code is the LinkButton's text and the supplier id is its CommandArgument. Name,
            // area, licence type and licence number come from cells 2 to 5, so those column
            // positions must match the grid markup.
            Link = (LinkButton)e.Item.FindControl("Linkbutton1");
            string SupCode = Link.Text;
            string SupName = e.Item.Cells[2].Text;
            string SupId = Link.CommandArgument;
            string Area = e.Item.Cells[3].Text;
            string LicenceType = e.Item.Cells[4].Text;
            string LicenceNo = e.Item.Cells[5].Text;
            string strNew;
            // Every value passes through UrlValue, so blank grid cells become empty parameters and
            // apostrophes cannot close the script string built below.
            strNew = "NewSuppLink.aspx?" + "DistributorId=" + UrlValue(DistId) + "&" + "SupplierCode=" + UrlValue(SupCode) + "&" + "SupplierName=" +
               UrlValue(SupName) + "&" + "LicenceType=" + UrlValue(LicenceType) + "&" + "LicenceNo=" + UrlValue(LicenceNo) + "&" + "SupplierId=" + UrlValue(SupId) + "&" + "Area=" + UrlValue(Area) + "";
            string strScript;
            // The window is opened blank under the name 'insert' and then pointed at the URL, so
            // repeated clicks reuse the same named window.
            strScript = "<Script language=javascript>" + "mywin=window.open('','insert','status=no,scrollbars=1,width=650,height=400,location=center,top=125');" +
                "mywin.location.href='" + strNew + "';mywin.focus();" + "</script>";
            // The script is written straight into the response, so the browser runs it while
            // loading the page returned by this postback.
            Response.Write(strScript);
        }
    }

    /// <summary>
    /// Returns the filters to their placeholders, unlocks the option list and binds null so the
    /// grid renders no rows.
    /// </summary>
    private void btReset_Click(object sender, System.EventArgs e)
    {
        cmbDistributor.SelectedIndex = 0;
        cmbSupplier.SelectedIndex = 0;
        cmbOption.SelectedIndex = 0;
        cmbOption.Enabled = true;
        dgSupplierLink.DataSource = null;
        dgSupplierLink.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // CommandArgument must hold a boxed int page index, or the cast throws.
        dgSupplierLink.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        // The session values saved here are what btnSelectedRecord_Click later reads to choose a
        // page after the data has changed.
        Session["SupplierLinkPgIndex"] = dgSupplierLink.CurrentPageIndex;
        Session["SupplierLinkPgCount"] = dgSupplierLink.PageCount;
        // Items.Count is the number of rows on the page just shown, which can be smaller than the
        // page size on the last page.
        Session["OldDataSet"] = dgSupplierLink.Items.Count;
        PageCount = Convert.ToInt32(Session["SupplierLinkPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // For example, 4 pages with 10 rows on the current page stores 40. With only 3 rows on the
        // current page it stores 12.
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as DataGridNavigator1_Command, so any navigator leaves the same session state.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgSupplierLink.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["SupplierLinkPgIndex"] = dgSupplierLink.CurrentPageIndex;
        Session["SupplierLinkPgCount"] = dgSupplierLink.PageCount;
        Session["OldDataSet"] = dgSupplierLink.Items.Count;
        PageCount = Convert.ToInt32(Session["SupplierLinkPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same steps as DataGridNavigator1_Command, so any navigator leaves the same session state.
    /// </summary>
    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgSupplierLink.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["SupplierLinkPgIndex"] = dgSupplierLink.CurrentPageIndex;
        Session["SupplierLinkPgCount"] = dgSupplierLink.PageCount;
        Session["OldDataSet"] = dgSupplierLink.Items.Count;
        PageCount = Convert.ToInt32(Session["SupplierLinkPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Empty; the supplier drop-down's handler attached in InitializeComponent is
    /// cmbSupplier_SelectedIndexChanged.
    /// </summary>
    private void cmbSupplier_SelectedIndexChanged_1(object sender, System.EventArgs e)
    {

    }

    private void cmbOption_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // Switching views sends btnSelectedRecord_Click back to the first page, not to an index
        // from the other view.
        Session["SupplierLinkPgIndex"] = 0;
    }

    /// <summary>
    /// Reloads the current view and picks a page from the paging state that the navigators and
    /// Search left in session, so a refreshed list stays near the page the user was on when the row
    /// count has changed.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        if (cmbOption.SelectedIndex == 0)
        {

            string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string strQuery;
            if (cmbDistributor.SelectedIndex != 0)
            {
                strQuery = "select distributorscustomermaster.DistributorId,usermaster.name as contactperson,distributorscustomermaster.code,distributorscustomermaster.Name,distributorscustomermaster.licenceType,distributorscustomermaster.LicenceNumber,'' as branch,'' as SupplierId,distributorscustomermaster.licenceType + distributorscustomermaster.LicenceNumber as Licence from unlinkedpurchases ,distributorscustomermaster,distributormaster,usermaster  where distributorscustomermaster.distributorid=unlinkedpurchases.distributorid and distributorscustomermaster.code=unlinkedpurchases.suppliercode and distributorscustomermaster.distributorId='" + SqlValue(cmbDistributor.SelectedValue) + "'and code not in (select code from supplierlink) and distributormaster.id=distributorscustomermaster.distributorid and usermaster.id=distributormaster.userid  group by distributorscustomermaster.DistributorId,usermaster.name,distributorscustomermaster.code,distributorscustomermaster.Name,distributorscustomermaster.Licencetype,distributorscustomermaster.LicenceNumber union select distributorid,usermaster.name as contactperson, suppliercode,'' as Name,'' as LicenceType,'' as LicenceNumber,'' as branch,'' as SupplierId,'' as Licence from unlinkedpurchases,distributormaster,usermaster  where distributorId='" + SqlValue(cmbDistributor.SelectedValue) + "' and distributormaster.id=distributorid and suppliercode not in (select distinct code from distributorscustomermaster  where distributorId='" + SqlValue(cmbDistributor.SelectedValue) + "' ) and suppliercode not in (select code from supplierlink) and usermaster.id=distributormaster.userid  group by suppliercode,DistributorId,usermaster.name";
            }
            else
            {
                // Unlike BindGrid's unfiltered query, the second half here excludes a purchase
                // code only when the combined distributor id and code appears in the customer
                // master.
                strQuery = "select distributorscustomermaster.DistributorId,usermaster.name as contactperson,distributorscustomermaster.code,distributorscustomermaster.Name,distributorscustomermaster.licenceType,distributorscustomermaster.LicenceNumber,'' as branch,'' as SupplierId,distributorscustomermaster.licenceType+distributorscustomermaster.LicenceNumber as Licence from unlinkedpurchases ,distributorscustomermaster,distributormaster,usermaster  where distributorscustomermaster.distributorid=unlinkedpurchases.distributorid and distributorscustomermaster.code=unlinkedpurchases.suppliercode and distributorscustomermaster.code not in (select code from supplierlink) and distributormaster.id=distributorscustomermaster.distributorid and usermaster.id=distributormaster.userid group by distributorscustomermaster.DistributorId,usermaster.name,distributorscustomermaster.code,distributorscustomermaster.Name,distributorscustomermaster.Licencetype,distributorscustomermaster.LicenceNumber union select distributorid,usermaster.name as contactperson, suppliercode,'' as Name,'' as LicenceType,'' as LicenceNumber,'' as branch,'' as SupplierId,'' as Licence from unlinkedpurchases,distributormaster,usermaster where distributormaster.id=distributorid and distributorid+suppliercode not in (select distributorid+code from distributorscustomermaster) and usermaster.id=distributormaster.userid  and suppliercode not in (select code from supplierlink) group by suppliercode,DistributorId,usermaster.name";
            }

            ds = supplierLink.FillGrid(strConnectionString, strQuery, "distributorscustomermaster");
            dgSupplierLink.DataSource = ds.Tables["distributorscustomermaster"];
            // The row count goes through session and is read straight back as Sessionds, the total
            // number of rows now.
            Session["SessiondsSELECT"] = ds.Tables["distributorscustomermaster"].Rows.Count;
            int Sessionds = Convert.ToInt32(Session["SessiondsSELECT"]);
            int Pgindex = Convert.ToInt32(Session["SupplierLinkPgIndex"]);
            int RowCount = Convert.ToInt32(Session["RowCount"]);
            int PageCount = Convert.ToInt32(Session["SupplierLinkPgCount"]);
            // NewPageCount is the index of the last page in the stored page count, e.g. 3 stored
            // pages give 2.
            int NewPageCount = PageCount - 1;
            int mod;
            // With paging off the size is 0, so the modulo is skipped to avoid a divide-by-zero.
            // mod is the row count on a partly filled last page, e.g. 23 rows with size 10 gives
            // 3.
            if (RowCount == 0)
            {
                mod = 0;
            }
            else
            {
                mod = Sessionds % RowCount;
            }
            int Pages = Convert.ToInt32(Session["Pages"]);
            // Fewer rows than one page means everything fits on page 0.
            if (Sessionds < RowCount)
            {
                dgSupplierLink.CurrentPageIndex = 0;
                dgSupplierLink.DataBind();
            }
            else if (Pgindex < NewPageCount)
            {
                // A stored index before the last stored page is kept as it is.
                dgSupplierLink.CurrentPageIndex = Convert.ToInt32(Session["SupplierLinkPgIndex"]);
                dgSupplierLink.DataBind();
            }
            else if (mod == 0)
            {
                // Reached on the last stored page when the rows fill whole pages. A stored index
                // of 0 stays, as it also does with paging off, where the page size and the stored
                // page count are 0.
                int Prepage = Pgindex - 1;
                if (Prepage < 0)
                {
                    dgSupplierLink.CurrentPageIndex = Convert.ToInt32(Session["SupplierLinkPgIndex"]);
                    dgSupplierLink.DataBind();
                }
                else if (Sessionds == Pages)
                {
                    // Sessionds equals Pages when the total is unchanged from a full last page,
                    // e.g. 2 pages of 10 with 20 rows still present, so index 1 is kept.
                    dgSupplierLink.CurrentPageIndex = Pgindex;
                    dgSupplierLink.DataBind();
                    Session["SupplierLinkPgIndex"] = dgSupplierLink.CurrentPageIndex;
                }
                else
                {
                    // Otherwise it moves back a page. For example, 21 rows at size 10 across 3
                    // pages, viewed at index 2 where Pages is 3×1=3; one row removed leaves 20, so
                    // the grid shows index 1 and stores it.
                    dgSupplierLink.CurrentPageIndex = Pgindex - 1;
                    dgSupplierLink.DataBind();
                    Session["SupplierLinkPgIndex"] = dgSupplierLink.CurrentPageIndex;
                }
            }
            else
            {
                // A partly filled last page keeps the stored index.
                dgSupplierLink.CurrentPageIndex = Convert.ToInt32(Session["SupplierLinkPgIndex"]);
                dgSupplierLink.DataBind();
            }

        }
        if (cmbOption.SelectedIndex == 1)
        {
            string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string strQuery;
            // Same four linked-view queries as BindGrid, chosen by the distributor and supplier
            // filters.
            if (cmbSupplier.SelectedIndex == 0)
            {
                if (cmbDistributor.SelectedIndex == 0)
                {
                    strQuery = "select supplierlink.distributorId,usermaster.name as contactperson,supplierlink.code,supplierlink.name,'' as licencetype,'' as licencenumber,subgroupmaster.name as branch,supplierlink.targetId as SupplierId,'' as Licence from distributormaster,supplierlink,subgroupmaster,supplierdetails,usermaster  where distributormaster.id=supplierlink.DistributorId and distributormaster.userid=usermaster.id and subgroupmaster.id=supplierdetails.subgroupid and supplierdetails.supplierid=supplierlink.targetid and subgroupmaster.groupid='AREA' order by usermaster.name,supplierlink.code";
                }
                else
                {
                    strQuery = "select supplierlink.distributorId,usermaster.name as contactperson,supplierlink.code,supplierlink.name,'' as licencetype,'' as licencenumber,subgroupmaster.name as branch,supplierlink.targetId as SupplierId,'' as Licence from distributormaster,supplierlink,subgroupmaster,supplierdetails,usermaster  where distributormaster.id=supplierlink.DistributorId and distributormaster.id='" + SqlValue(cmbDistributor.SelectedValue) + "' and distributormaster.userid=usermaster.id and subgroupmaster.id=supplierdetails.subgroupid and supplierdetails.supplierid=supplierlink.targetid and subgroupmaster.groupid='AREA' order by usermaster.name,supplierlink.code";
                }

            }
            else
            {
                if (cmbDistributor.SelectedIndex == 0)
                    strQuery = "select supplierlink.distributorId,usermaster.name as contactperson,supplierlink.code,supplierlink.name, '' as licencetype,'' as licencenumber,subgroupmaster.name as branch,supplierlink.targetId as SupplierId,'' as Licence from distributormaster,supplierlink,subgroupmaster,supplierdetails,usermaster  where distributormaster.id=supplierlink.DistributorId and distributormaster.userid=usermaster.id and subgroupmaster.id=supplierdetails.subgroupid and supplierdetails.supplierid=supplierlink.targetid and supplierlink.TargetId='" + SqlValue(cmbSupplier.SelectedValue) + "' and subgroupmaster.groupid='AREA' order by usermaster.name,supplierlink.code";
                else
                    strQuery = "select supplierlink.distributorId,usermaster.name as contactperson,supplierlink.code,supplierlink.name, '' as licencetype,'' as licencenumber,subgroupmaster.name as branch,supplierlink.targetId as SupplierId,'' as Licence from distributormaster,supplierlink,subgroupmaster,supplierdetails,usermaster  where distributormaster.id=supplierlink.DistributorId and distributormaster.id='" + SqlValue(cmbDistributor.SelectedValue) + "' and distributormaster.userid=usermaster.id  and subgroupmaster.id=supplierdetails.subgroupid and supplierdetails.supplierid=supplierlink.targetid and supplierlink.TargetId='" + SqlValue(cmbSupplier.SelectedValue) + "' and subgroupmaster.groupid='AREA' order by usermaster.name,supplierlink.code";
            }

            ds = supplierLink.FillGrid(strConnectionString, strQuery, "customerlink");
            dgSupplierLink.DataSource = ds.Tables["customerlink"];
            Session["SessiondsSELECT"] = ds.Tables["customerlink"].Rows.Count;
            int Sessionds = Convert.ToInt32(Session["SessiondsSELECT"]);
            int Pgindex = Convert.ToInt32(Session["SupplierLinkPgIndex"]);
            int RowCount = Convert.ToInt32(Session["RowCount"]);
            int PageCount = Convert.ToInt32(Session["SupplierLinkPgCount"]);
            int NewPageCount = PageCount - 1;
            int mod;
            if (RowCount == 0)
            {
                mod = 0;
            }
            else
            {
                mod = Sessionds % RowCount;
            }
            // Same page choice as the unlinked branch, except there is no Pages check.
            if (Sessionds < RowCount)
            {
                dgSupplierLink.CurrentPageIndex = 0;
                dgSupplierLink.DataBind();
            }
            else if (Pgindex < NewPageCount)
            {
                dgSupplierLink.CurrentPageIndex = Convert.ToInt32(Session["SupplierLinkPgIndex"]);
                dgSupplierLink.DataBind();
            }
            else if (mod == 0)
            {
                int Prepage = Pgindex - 1;
                if (Prepage < 0)
                {
                    dgSupplierLink.CurrentPageIndex = Convert.ToInt32(Session["SupplierLinkPgIndex"]);
                    dgSupplierLink.DataBind();
                }
                else
                {
                    // When the stored index is past 0 on the last stored page and the rows fill
                    // whole pages, it always steps back. For example, 20 rows at size 10 with
                    // stored index 1 shows index 0.
                    dgSupplierLink.CurrentPageIndex = Pgindex - 1;
                    dgSupplierLink.DataBind();
                    Session["SupplierLinkPgIndex"] = dgSupplierLink.CurrentPageIndex;
                }
            }
            else
            {
                // A partly filled last page keeps the stored index.
                dgSupplierLink.CurrentPageIndex = Convert.ToInt32(Session["SupplierLinkPgIndex"]);
                dgSupplierLink.DataBind();
            }
        }


    }
}

/*
 * Lists items for linking to distributors, either unlinked ("New") or already linked, filtered by
 * distributor, state or branch, code, item and a has-sales flag. Page_Load runs on every request:
 * it reads the connection string, user and area, and goes on only while the LinkingInProcess
 * setting is "0". On the first request it also labels the controls and fills the distributor and
 * state/branch lists. Search and the selected-record button build an exec call to prItemUnlinked
 * or prItemLinked, keep the result in Session["dsItemLink"] and bind the grid. The three
 * navigators page through that stored set and save page figures that the selected-record button
 * uses to pick a page, and the Excel button exports the stored set to a file.
 */
using System;
using System.Data;
using System.Drawing;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;
using System.IO;

public partial class ItemLink : System.Web.UI.Page
{
    /// <summary>
    /// Helper that supplies the user's area, the distributor list and the grid result sets from a
    /// connection string and query.
    /// </summary>
    Linking link = new Linking();
    /// <summary>
    /// Used both for error logging and for turning the stored result set into the exported table.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Shared scratch field for query text; each handler overwrites it before use, so no value
    /// carries from one handler to the next.
    /// </summary>
    private string strQuery = "";

    /// <summary>
    /// Filled from the settings table in Page_Load; it stays empty when the setting is missing,
    /// which blocks the page.
    /// </summary>
    string strLinkingInProcess = "";
    private GenClass genObj = new GenClass();
    /// <summary>
    /// Set at the start of every Page_Load, which runs before the postback event handlers, so
    /// FillGrid and btnSelectedRecord_Click can read it in the same request.
    /// </summary>
    string connectionString = "";
    private DataSet ds;
    /// <summary>
    /// Oldds and PageCount are only intermediates for the Session["Pages"] product computed in the
    /// navigator handlers.
    /// </summary>
    private int Oldds;
    private int PageCount;
    /// <summary>
    /// AreaId and UserId are resolved again on every request from the session user; they are not
    /// kept in view state.
    /// </summary>
    private string AreaId;
    private string UserId;
    /// <summary>
    /// Opened only to read the LinkingInProcess setting; the other queries open their own
    /// connections through the helpers.
    /// </summary>
    private OdbcConnection conn;
    private void Page_Load(object sender, EventArgs e)
    {
        // A button disabled in the browser no longer submits itself, so the script posts back
        // explicitly through GetPostBackEventReference. The server Click event still fires, and
        // the user cannot click a second time while the request runs.
        btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
        // Progress markers kept in session; the last value written shows how far the code got
        // before a failure.
        Session["ErrorLocation"] = "Error in ItemLink.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before defining the connectionstring";
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection();
            conn.ConnectionString = connectionString;
            UserId = (string)Session["UserId"];
            // Needs Session["UserId"]; the area found here is passed into every procedure call the
            // page makes.
            AreaId = link.GetAreaId(connectionString, UserId);
            conn.Open();

            OdbcCommand cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'LinkingInProcess'", conn);

            object value = cmd.ExecuteScalar();
            // A null or DBNull result leaves the flag empty, and an empty flag is treated the same
            // as a linking run in progress.
            if ((value != null) && (value != DBNull.Value))
            {
                strLinkingInProcess = value.ToString();
            }

            // Only the exact value "0" lets the page work; any other value shows the in-progress
            // message and skips all setup.
            if (strLinkingInProcess == "0")
            {
                // Labels, lists and grid settings are set only on the first request; on postbacks
                // they come back from view state.
                if (!this.Page.IsPostBack)
                {
                    HiddenField1.Value = "New";
                    btnExcel.Enabled = false;
                    lblItems.Text = genObj.getLabelName("ITEM");
                    // The last two characters of the label are cut off to get the bare noun, e.g.
                    // "Item :" (6 chars) gives Substring(0, 4) = "Item". A label shorter than two
                    // characters would throw.
                    lblICode.Text = lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Code:";
                    lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
                    dgItemLink.Columns[1].HeaderText = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " Name";
                    dgItemLink.Columns[2].HeaderText = lblItems.Text.Substring(0,lblItems.Text.Length - 2) + " Code";
                    dgItemLink.Columns[3].HeaderText = lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Name";
                    DataGridNavigator1.Visible = false;
                    rbnType.Items[0].Text = "New " + lblItems.Text.Substring(0, lblItems.Text.Length - 2);
                    rbnType.Items[1].Text = "Linked " + lblItems.Text.Substring(0, lblItems.Text.Length - 2);
                    TextBoxWatermarkExtender1.WatermarkText = "Enter " + lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Name";
                    ds = link.FillDistributor(connectionString, "DistributorMaster", AreaId, "distributordetails", "distributorid", UserId);
                    cmbDistributor.DataSource = ds.Tables["DistributorMaster"];
                    cmbDistributor.DataTextField = "ContactPerson";
                    cmbDistributor.DataValueField = "Id";
                    cmbDistributor.DataBind();
                    Session["ErrorPosition"] = "After binding cmbDistributor";
                    // Items.Insert(int, string) uses the same text as both text and value. That
                    // lets FillGrid detect this "All" entry by comparing SelectedValue with the
                    // same text, while the procedure calls check SelectedIndex == 0.
                    cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                    ds.Dispose();

                    // Finds the area level used for the state filter. If it is empty, ddlState
                    // gets no items, so its SelectedIndex never exceeds 0 and no state or branch
                    // filter is applied.
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    string state = genObj.ReturnScaler(connectionString, strQuery);

                    if (state != "")
                    {
                        strQuery = "select Name from settings where id='LinkFilter'";
                        string LinkFilter = genObj.ReturnScaler(connectionString, strQuery);

                        // An empty LinkFilter setting or "STATE" lists states; any other value
                        // switches the list and its label to branches.
                        if (LinkFilter == "" || LinkFilter == "STATE")
                        {
                            lblState.Text = state + " : ";
                            // Column names are built from the level name: a level "Zone" gives
                            // "select distinct ZoneID as ID,Zone as NAME from AreaLevelMaster
                            // where ZoneID is not null order by Zone".
                            strQuery = "select distinct " + state + "ID as ID," + state + " as NAME from AreaLevelMaster where " + state + "ID is not null order by " + state;
                            DataSet dsState = genObj.FillCombo(connectionString, "State", strQuery);
                            ddlState.DataSource = dsState;
                            ddlState.DataTextField = "NAME";
                            ddlState.DataValueField = "ID";
                            ddlState.DataBind();
                            // The placeholder sits at index 0, which is why the filtering code
                            // treats only SelectedIndex > 0 as a real choice.
                            ddlState.Items.Insert(0, new ListItem("Select " + state));
                        }
                        else
                        {
                            lblState.Text = "Branch : ";
                            strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                            DataSet dsBranch = genObj.FillCombo(connectionString, "Branch", strQuery);
                            ddlState.DataSource = dsBranch;
                            ddlState.DataTextField = "NAME";
                            ddlState.DataValueField = "ID";
                            ddlState.DataBind();
                            ddlState.Items.Insert(0, new ListItem("Select Branch"));
                        }
                    }
                    // Navigators stay hidden until a search returns at least one row.
                    navigatorsetting(false);
                    // Session["RowCount"] is the grid page size; 0 or a missing value turns paging
                    // off, and btnSelectedRecord_Click uses the same value for its page
                    // arithmetic.
                    int rowCount = Convert.ToInt32(Session["RowCount"]);
                    if (rowCount > 0)
                    {
                        dgItemLink.AllowPaging = true;
                        dgItemLink.PageSize = rowCount;
                    }
                    else
                        dgItemLink.AllowPaging = false;
                }
                // Rebuilt on every request so the autocomplete sees the current choices. The
                // format is distributor,type,hasSales,"criteria": for example D1,New,False,"…",
                // where double quotes in the criteria become single quotes so the quoted last
                // field stays intact. A missing ItemClassificationCriteria in session throws here.
                aceCname.ContextKey = Convert.ToString(cmbDistributor.SelectedValue) + "," + Convert.ToString(rbnType.SelectedValue) + "," + Convert.ToString(chkHasSales.Checked) + ",\"" + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "\"";
            }
            else
            {
                // Setup is skipped entirely in this case, so lists stay empty on a first request.
                errLbl.Text = "Linking in progress, please try after some time ";
                errLbl.Font.Size = 10;
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are caught and logged; any other exception, such as a missing
            // session value, propagates to the caller.
            exp.WriteToLog("ItemLink.aspx.cs:In Page_Load() Function", ex.ToString());
        }
        finally
        {
            // The settings connection is closed whether or not the setup succeeded.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    private void cmbItem_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Shows or hides all three navigators together.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        this.DataGridNavigator1.Visible = Value;
        this.DataGridNavigator2.Visible = Value;
        this.DataGridNavigator3.Visible = Value;
    }

    private void btSearch_Click(object sender, System.EventArgs e)
    {
        // Resets both the grid and the saved index to page 0, so FillGrid's page-step-back rule
        // cannot apply on a fresh search.
        dgItemLink.CurrentPageIndex = 0;
        Session["ItemLinkPgIndex"] = 0;
        FillGrid();
        if (dgItemLink.Items.Count > 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
        // Shown after every search, even one that returns no rows.
        btnSelectedRecord.Visible = true;
    }

    /// <summary>
    /// Runs the search for the current filters, stores the result set in session and binds the grid
    /// on the saved page index. Only "New" and "Linked" radio values produce a query; any other
    /// value binds nothing.
    /// </summary>
    private void FillGrid()
    {
        Session["ErrorLocation"] = "Error in ItemLink.aspx.cs:In FillGrid()";
        Session["ErrorPosition"] = "Before binding the grid";
        try
        {
            string code = "";
            string itemcode = "";
            string state = "";
            string filter = "";
            if (txtCode.Text == "")
            {
                // Each optional argument is built with its own leading comma so it can be appended
                // straight to the exec argument list; an empty box sends ''.
                code = ",''";
            }
            else
            {
                code = ",'" + txtCode.Text.Replace("'", "''") + "'";
            }
            // The test uses the typed item name, but the value sent is the item id held in
            // hdfItemid.
            if (@txtItemCode.Text == "")
            {
                itemcode = ",''";
            }
            else
            {
                itemcode = ",'" +  hdfItemid.Value.ToString().Replace("'", "''") + "'" ;
            }
            // The level name is looked up only when a state or branch is chosen and LinkFilter
            // selects states; otherwise state stays empty and the branch column is used below.
            if (ddlState.SelectedIndex > 0)
            {
                strQuery = "select Name from settings where id='LinkFilter'";
                string LinkFilter = genObj.ReturnScaler(connectionString, strQuery);

                if (LinkFilter == "" || LinkFilter == "STATE")
                {
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    state = genObj.ReturnScaler(connectionString, strQuery);
                }
            }
            if (ddlState.SelectedIndex > 0)
            {
                if (state != "")
                {
                    // The filter is itself passed as a quoted string argument, so its quotes are
                    // doubled once more: a value O'B becomes ''O''''B'' in the filter text, and
                    // that becomes 'O''B' once the outer literal is read.
                    filter = filter + " and pdistributor." + state + "ID = ''" + ddlState.SelectedValue.Replace("'", "''''") + "''";
                }
                else
                {
                    filter = filter + " and pdistributor.BranchID = ''" + ddlState.SelectedValue.Replace("'", "''''") + "''";
                }
            }
            // Skips the distributor filter when the "All" entry inserted in Page_Load is selected,
            // because its value equals its own text.
            if (cmbDistributor.SelectedValue != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
            {
                filter = filter + " and Pdistributor.DistributorId = ''" + cmbDistributor.SelectedValue.Replace("'", "''''") + "''";
            }
               
            if (Convert.ToString(rbnType.SelectedValue) == "New")
            {
                string strConnection = ConfigurationSettings.AppSettings["ConnectionString"];
                // Index 0 is the "All" entry, so an empty distributor argument is sent.
                if (cmbDistributor.SelectedIndex == 0)
                {
                    strQuery = "exec prItemUnlinked '" + UserId + "','','" + AreaId + "','" + chkHasSales.Checked + "'" + code + itemcode + ",'" + filter + "'";
                    ds = link.FillGrid(strConnection, strQuery, "distributorsitemmaster");
                    Session["ErrorPosition"] = "After call to the FillGrid function";
                }
                else
                {
                    strQuery = "exec prItemUnlinked '" + UserId + "','" + cmbDistributor.SelectedValue.ToString().Replace("'", "''") + "','" + AreaId + "','" + chkHasSales.Checked + "'" + code + itemcode + ",'" + filter + "'";
                    ds = link.FillGrid(strConnection, strQuery, "distributorsitemmaster");
                    Session["ErrorPosition"] = "After call to the FillGrid function in else part";
                }

                DataView ads = new DataView();
                ads.Table = ds.Tables["distributorsitemmaster"];
                // Stored so that paging, the selected-record refresh and the Excel export reuse
                // this result without querying again.
                Session["dsItemLink"] = ds;
                int rocnt = ds.Tables[0].Rows.Count;

                int PgIndx = 0;

                if (Session["ItemLinkPgIndex"] != null)
                {
                    PgIndx = int.Parse(Session["ItemLinkPgIndex"].ToString());
                }

                // If the row count is a non-zero multiple of 10 and the saved index is past page
                // 0, the grid moves back one page: with 20 rows and a saved index of 2, it is set
                // to index 1. Otherwise the saved index is used as is.
                if ((rocnt % 10) == 0 && (rocnt > 0) && PgIndx > 0)
                {
                    dgItemLink.CurrentPageIndex = PgIndx - 1;
                }
                else
                {
                    dgItemLink.CurrentPageIndex = PgIndx;
                }

                dgItemLink.DataSource = ads;
                dgItemLink.DataBind();
                btnExcel.Enabled = true;
                Session["ErrorPosition"] = "After dgItemLink.DataBind()";
            }
            // Linked calls take no separate item fragment: the item id, when given, is the third
            // argument, and the classification criteria are passed before the filter.
            if (Convert.ToString(rbnType.SelectedValue) == "Linked")
            {
                string strConnection = ConfigurationSettings.AppSettings["ConnectionString"];

                if (@txtItemCode.Text == "")
                {
                    if (cmbDistributor.SelectedIndex == 0)
                    {
                        strQuery = "exec prItemLinked '" + UserId + "','','','" + AreaId + "','" + chkHasSales.Checked + "'" + code +  ",'" + Session["ItemClassificationCriteria"].ToString() + "','" + filter + "'";
                    }
                    else
                    {
                        strQuery = "exec prItemLinked '" + UserId + "','" + cmbDistributor.SelectedValue.ToString().Replace("'", "''") + "','','" + AreaId + "','" + chkHasSales.Checked + "'" + code + ",'" + Session["ItemClassificationCriteria"].ToString() + "','" + filter + "'";
                    }
                }
                else
                {
                    if (cmbDistributor.SelectedIndex == 0)
                    {
                        strQuery = "exec prItemLinked '" + UserId + "','','" + hdfItemid.Value.ToString().Replace("'", "''") + "','" + AreaId + "','" + chkHasSales.Checked + "'" + code + ",'" + Session["ItemClassificationCriteria"].ToString() + "','" + filter + "'";
                    }
                    else
                    {
                        strQuery = "exec prItemLinked '" + UserId + "','" + cmbDistributor.SelectedValue.ToString().Replace("'", "''") + "','" + hdfItemid.Value.ToString().Replace("'", "''") + "','" + AreaId + "','" + chkHasSales.Checked + "'" + code + ",'" + Session["ItemClassificationCriteria"].ToString() + "','" + filter + "'";
                    }
                }

                ds = link.FillGrid(strConnection, strQuery, "itemlink");

                System.Data.DataView ds1 = new DataView();
                ds1.Table = ds.Tables["itemlink"];
                Session["dsItemLink"] = ds;
                int rocnt = ds.Tables[0].Rows.Count;

                int PgIndx = 0;

                if (Session["ItemLinkPgIndex"] != null)
                {
                    PgIndx = int.Parse(Session["ItemLinkPgIndex"].ToString());
                }

                if ((rocnt % 10) == 0 && (rocnt > 0) && PgIndx > 0)
                {
                    dgItemLink.CurrentPageIndex = PgIndx - 1;
                }
                else
                {
                    dgItemLink.CurrentPageIndex = PgIndx;
                }

                dgItemLink.DataSource = ds1;
                dgItemLink.DataBind();
                btnExcel.Enabled = true;
                Session["ErrorPosition"] = "After dgItemLink.DataBind()";
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ItemLink.aspx.cs:In FillGrid() Function", ex.ToString());
        }
    }
    /// <summary>
    /// Rebinds from the session result set without querying again. After a reset that entry is
    /// null, so the grid binds empty.
    /// </summary>
    private void BindGrid()
    {
        DataSet tmpDs = new DataSet();
        tmpDs = (DataSet)Session["dsItemLink"];
        dgItemLink.DataSource = tmpDs;
        dgItemLink.DataBind();

    }
    /// <summary>
    /// The three navigator handlers are identical: each moves the grid to the requested page and
    /// saves the page index, page count and the item count of the shown page.
    /// </summary>
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgItemLink.CurrentPageIndex = (int)e.CommandArgument;
        Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
        BindGrid();
        Session["ItemLinkPgCount"] = dgItemLink.PageCount;
        Session["OldDataSet"] = dgItemLink.Items.Count;
        PageCount = Convert.ToInt32(Session["ItemLinkPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Page count times rows shown on the current page: for example, 3 pages with 10 rows on
        // the shown page gives 30. btnSelectedRecord_Click compares the new row count against this
        // number.
        Session["Pages"] = PageCount * Oldds;

    }

    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgItemLink.CurrentPageIndex = (int)e.CommandArgument;
        Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
        BindGrid();
        Session["ItemLinkPgCount"] = dgItemLink.PageCount;
        Session["OldDataSet"] = dgItemLink.Items.Count;
        PageCount = Convert.ToInt32(Session["ItemLinkPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgItemLink.CurrentPageIndex = (int)e.CommandArgument;
        Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
        BindGrid();
        Session["ItemLinkPgCount"] = dgItemLink.PageCount;
        Session["OldDataSet"] = dgItemLink.Items.Count;
        PageCount = Convert.ToInt32(Session["ItemLinkPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void btReset_Click(object sender, System.EventArgs e)
    {
        // Text boxes and the has-sales check box keep their values; only the lists, the type, the
        // grid and the stored result are reset.
        cmbDistributor.SelectedIndex = -1;
        ddlState.SelectedIndex = 0;
        rbnType.SelectedValue = "New";
        dgItemLink.DataSource = null;
        Session["dsItemLink"] = null;
        btnExcel.Enabled = false;
        dgItemLink.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }

    /// <summary>
    /// Runs the same query as FillGrid, but then picks a page from the saved session figures, so
    /// the user stays near the page they were on when the result size changes.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemLink.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before defining the connectionstring";
        try
        {
            string code = "";
            string itemcode = "";
            string state = "";
            string filter = "";
            if (txtCode.Text == "")
            {
                code = ",''";
            }
            else
            {
                code = ",'" + txtCode.Text.Replace("'", "''") + "'";
            }
            if (@txtItemCode.Text == "")
            {
                itemcode = ",''";
            }
            else
            {
                itemcode = ",'" +  hdfItemid.Value.ToString().Replace("'", "''") + "'";
            }
            if (ddlState.SelectedIndex > 0)
            {
                strQuery = "select Name from settings where id='LinkFilter'";
                string LinkFilter = genObj.ReturnScaler(connectionString, strQuery);
                
                if (LinkFilter == "" || LinkFilter == "STATE")
                {
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    state = genObj.ReturnScaler(connectionString, strQuery);
                }
            }
            if (ddlState.SelectedIndex > 0)
            {
                if (state != "")
                {
                    filter = filter + " and pdistributor." + state + "ID = ''" + ddlState.SelectedValue.Replace("'", "''''") + "''";
                }
                else
                {
                    filter = filter + " and pdistributor.BranchID = ''" + ddlState.SelectedValue.Replace("'", "''''") + "''";
                }
            }
            if (cmbDistributor.SelectedValue != "All " + lblDistributor.Text.Substring(0,lblDistributor.Text.Length - 2))
            {
                filter = filter + " and Pdistributor.DistributorId = ''" + cmbDistributor.SelectedValue.Replace("'", "''''") + "''";
            }
            if (Convert.ToString(rbnType.SelectedValue) == "New")
            {
                string strConnection = ConfigurationSettings.AppSettings["ConnectionString"];
                if (cmbDistributor.SelectedIndex == 0)
                {
                    strQuery = "exec prItemUnlinked '" + UserId + "','','" + AreaId + "','" + chkHasSales.Checked + "'" + code + itemcode + ",'" + filter + "'";
                    ds = link.FillGrid(strConnection, strQuery, "distributorsitemmaster");
                    Session["ErrorPosition"] = "After call to the FillGrid function";
                }
                else
                {
                    strQuery = "exec prItemUnlinked '" + UserId + "','" + cmbDistributor.SelectedValue.ToString().Replace("'", "''") + "','" + AreaId + "','" + chkHasSales.Checked + "'" + code + itemcode + ",'" + filter + "'";
                    ds = link.FillGrid(strConnection, strQuery, "distributorsitemmaster");
                    Session["ErrorPosition"] = "After call to the FillGrid function in else part";
                }

                DataView ads = new DataView();
                ads.Table = ds.Tables["distributorsitemmaster"];
                dgItemLink.DataSource = ads;
                Session["dsItemLink"] = ds;
                btnExcel.Enabled = true;
                // Rows in the fresh result; compared below with the page size and the saved
                // figures.
                Session["SessiondsSELECT"] = ds.Tables["distributorsitemmaster"].Rows.Count;

                int count = Convert.ToInt32(Session["SessiondsSELECT"]);
                int pageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                int rowCount = Convert.ToInt32(Session["RowCount"]);
                int pageCount = Convert.ToInt32(Session["ItemLinkPgCount"]);
                int LastPgIndex = pageCount - 1;

                int RemainRecords = 0;
                // A page size of 0 means paging is off; this check also avoids a modulo by zero.
                if (rowCount == 0)
                {
                    RemainRecords = 0;
                }
                else
                {
                    RemainRecords = (count % (rowCount));
                }


                int pages = Convert.ToInt32(Session["Pages"]);
                // Fewer rows than one page means there is only page 0.
                if (count < rowCount)
                {
                    dgItemLink.CurrentPageIndex = 0;
                    dgItemLink.DataBind();
                    Session["ErrorPosition"] = "After dgItemLink.DataBind()";

                }
                else if (pageIndex < LastPgIndex)
                {
                    // Any page before the last saved page is kept unchanged.
                    dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                    dgItemLink.DataBind();
                }
                else if (RemainRecords == 0)
                {

                    // The result now fills whole pages exactly and the user was on or past the
                    // last saved page. Page 0 stays put; otherwise the page is kept only if the
                    // row count equals the saved Pages figure.
                    int PIndex = pageIndex - 1;
                    if (PIndex < 0)
                    {
                        dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                        dgItemLink.DataBind();
                    }
                    else if (count == pages)
                    {
                        // For example, 3 full pages of 10 were shown, so Pages is 30; with 30 rows
                        // and index 2, the grid stays on page 2.
                        dgItemLink.CurrentPageIndex = pageIndex;
                        dgItemLink.DataBind();
                        Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                        Session["ItemLinkPgCount"] = dgItemLink.PageCount;
                    }
                    else
                    {
                        // For example, 31 rows with the last page at index 3 showing 1 row gives
                        // Pages = 4. With 30 rows now, 30 ≠ 4, so the grid moves to index 2.
                        dgItemLink.CurrentPageIndex = pageIndex - 1;
                        dgItemLink.DataBind();
                        Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;

                    }

                }
                else
                {
                    // A partly filled last page keeps the saved index.
                    dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                    dgItemLink.DataBind();
                }
            }
            if (Convert.ToString(rbnType.SelectedValue) == "Linked")
            {
                string strConnection = ConfigurationSettings.AppSettings["ConnectionString"];

                if (@txtItemCode.Text == "")
                {
                    if (cmbDistributor.SelectedIndex == 0)
                    {
                        strQuery = "exec prItemLinked '" + UserId + "','','','" + AreaId + "','" + chkHasSales.Checked + "'" + code + ",'" + Session["ItemClassificationCriteria"].ToString() + "','" + filter + "'";
                    }
                    else
                    {
                        strQuery = "exec prItemLinked '" + UserId + "','" + cmbDistributor.SelectedValue.ToString().Replace("'", "''") + "','','" + AreaId + "','" + chkHasSales.Checked + "'" + code + ",'" + Session["ItemClassificationCriteria"].ToString() + "','" + filter + "'";
                    }
                }
                else
                {
                    if (cmbDistributor.SelectedIndex == 0)
                    {
                        strQuery = "exec prItemLinked '" + UserId + "','','" + hdfItemid.Value.ToString().Replace("'", "''") + "','" + AreaId + "','" + chkHasSales.Checked + "'" + code + ",'" + Session["ItemClassificationCriteria"].ToString() + "','" + filter + "'";
                    }
                    else
                    {
                        strQuery = "exec prItemLinked '" + UserId + "','" + cmbDistributor.SelectedValue.ToString().Replace("'", "''") + "','" + hdfItemid.Value.ToString().Replace("'", "''") + "','" + AreaId + "','" + chkHasSales.Checked + "'" + code + ",'" + Session["ItemClassificationCriteria"].ToString() + "','" + filter + "'";
                    }
                }
                ds = link.FillGrid(strConnection, strQuery, "itemlink");

                System.Data.DataView ds1 = new DataView();
                ds1.Table = ds.Tables["itemlink"];
                dgItemLink.DataSource = ds1;
                Session["dsItemLink"] = ds;
                btnExcel.Enabled = true;
                // Same page choice as the "New" branch, applied to the linked result.
                Session["SessiondsSELECT"] = ds.Tables["itemlink"].Rows.Count;
                int count = Convert.ToInt32(Session["SessiondsSELECT"]);
                int pageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                int rowCount = Convert.ToInt32(Session["RowCount"]);
                int pageCount = Convert.ToInt32(Session["ItemLinkPgCount"]);
                int LastPgIndex = pageCount - 1;
                int RemainRecords = 0;
                if (rowCount == 0)
                {
                    RemainRecords = 0;
                }
                else
                {
                    RemainRecords = (count % (rowCount));
                }

                int pages = Convert.ToInt32(Session["Pages"]);
                if (count < rowCount)
                {
                    dgItemLink.CurrentPageIndex = 0;
                    dgItemLink.DataBind();
                }
                else if (pageIndex < LastPgIndex)
                {
                    dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                    dgItemLink.DataBind();
                }
                else if (RemainRecords == 0)
                {
                    int PIndex = pageIndex - 1;
                    if (PIndex < 0)
                    {
                        dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                        dgItemLink.DataBind();
                    }
                    else if (count == pages)
                    {
                        dgItemLink.CurrentPageIndex = pageIndex;
                        dgItemLink.DataBind();
                        Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                    }
                    else
                    {
                        dgItemLink.CurrentPageIndex = pageIndex - 1;
                        dgItemLink.DataBind();
                        Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;

                    }

                }
                else
                {
                    dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                    dgItemLink.DataBind();
                }
            }


        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ItemLink.aspx.cs:In btnSelectedRecord_Click() Function", ex.ToString());
        }
    }
    /// <summary>
    /// Choosing "Linked" (index 1) disables and clears the has-sales box, so linked queries send
    /// False for that flag.
    /// </summary>
    protected void rbnType_SelectedIndexChanged(object sender, EventArgs e)
    {
        // to block chkHasSales when Linked is selected in rbnType
        if (rbnType.SelectedIndex == 1)
        {
            chkHasSales.Enabled = false;
            chkHasSales.Checked = false;
        }
        else
        {
            chkHasSales.Enabled = true;
        }
        // to set HiddenFeild for New or Linked Selected
        if (rbnType.SelectedValue == "New")
        {
            HiddenField1.Value = "New";
        }
        else if (rbnType.SelectedValue == "Linked")
        {
            HiddenField1.Value = "Linked";
        }
        // Refreshed so the autocomplete reflects the new type and has-sales state.
        aceCname.ContextKey = Convert.ToString(cmbDistributor.SelectedValue) + "," + Convert.ToString(rbnType.SelectedValue) + "," + Convert.ToString(chkHasSales.Checked) + ",\"" + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "\"";

    }
    protected void cmbDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Keeps the autocomplete context in step with the newly chosen distributor.
        aceCname.ContextKey = Convert.ToString(cmbDistributor.SelectedValue) + "," + Convert.ToString(rbnType.SelectedValue) + "," + Convert.ToString(chkHasSales.Checked) + ",\"" + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "\"";
    }
    protected void cmbDistributor_SelectedIndexChanged1(object sender, EventArgs e)
    {
        // Same context refresh as the handler above.
        aceCname.ContextKey = Convert.ToString(cmbDistributor.SelectedValue) + "," + Convert.ToString(rbnType.SelectedValue) + "," + Convert.ToString(chkHasSales.Checked) + ",\"" + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "\"";

    }
    /// <summary>
    /// Writes the stored result set to an .xls file named after the user, item label and time,
    /// optionally converts it through Excel, and opens it in a new browser window.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string ttle = "";
        ttle = (String)Session["UserName"] + "_" + lblItems.Text.Substring(0, lblItems.Text.Length - 2) + "Link_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        string companyName = (string)Session["CompName"];
        string data = string.Empty;
        // Builds a one-line summary of the active criteria for the export header; the distributor
        // part is left out when "All" is selected.
        if (cmbDistributor.SelectedItem.Text != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
        {
            data = lblDistributor.Text + " " + cmbDistributor.SelectedItem.ToString() + ", ";
        }
        data = data + " Search For :" + rbnType.SelectedItem.Text + ", ";
        if (txtItemCode.Text.Trim() != String.Empty)
        {
            data = data + lblItems.Text + " " + @txtItemCode.Text.Trim() + ", ";
        }
        if (txtCode.Text.Trim() != String.Empty)
        {
            data = data + lblICode.Text + " " + txtCode.Text.Trim() + ", ";
        }
        if (chkHasSales.Checked)
        {
            data = data + " Has Sales : True";
        }
        else
        {
            data = data + " Has Sales : False";
        }

        string fileName = string.Empty;
        string fullPath = string.Empty;
        string tabText = string.Empty;

        // The timestamp uses "yyyyMMMddhhmmss", so two exports by the same user within the same
        // second get the same name.
        fileName = (String)Session["UserName"] + "_" + lblItems.Text.Substring(0, lblItems.Text.Length - 2) + "Link_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        // Resolved relative to the page, so the file is placed among the site's files and can be
        // opened by its plain name below.
        fullPath = Server.MapPath(fileName);
        StringWriter tw = new StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(tw);

        // Needs a result set in session from an earlier search; the export builds the table from
        // Session["dsItemLink"], not from the grid.
        string htmlTable = exp.Export_Master_Excel(companyName, lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Link", "", "", data, (DataSet)Session["dsItemLink"], true, true);

        // AppendText adds to an existing file of the same name rather than replacing it.
        StreamWriter swStreamWriter = System.IO.File.AppendText(fullPath);
        swStreamWriter.WriteLine(htmlTable);
        swStreamWriter.Close();      
        // Session["IsExcel"] must be set; when it is true, the HTML file is converted in place to
        // a workbook.
        bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (IsExcel == true)
        {
            SaveAsExcel(fullPath);
        }
        
        // A startup script opens the written file in a new window when the page reloads.
        tabText = "<script language=JavaScript>" + "window.open('" + fileName + "','ItemLink','width=1010,height=710,top=0," + "left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" + "</script>";

        // The script is registered only once per key, even if this runs more than once in a
        // request.
        if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", tabText);
        }
    }

    /// <summary>
    /// Opens the HTML file in Excel and saves it over the same path in the binary workbook format,
    /// then quits Excel and releases the COM objects so the process can exit.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        try
        {
            Excel.Application objExcelApp = new Excel.ApplicationClass();
            objExcelApp.SheetsInNewWorkbook = 1;
            Excel.Workbook objActiveBook = objExcelApp.Workbooks.Open(strFilePath, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            // Turned off so that saving over the existing file does not prompt.
            objExcelApp.DisplayAlerts = false;
            exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", " Before Excel Saving");
            objActiveBook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing,
                 Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange,
                 Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", " After Excel Saving");
            objExcelApp.DisplayAlerts = true;
            objActiveBook.Close(true, strFilePath, Type.Missing);
            objExcelApp.Workbooks.Close();
            objExcelApp.Quit();

            // Releases the workbook before the application; the references would otherwise keep
            // the process alive.
            Marshal.ReleaseComObject(objActiveBook);
            Marshal.ReleaseComObject(objExcelApp);

            objExcelApp = null;
        }
        catch (Exception ex)
        {
            // Any failure is only logged; the file is left as the HTML written earlier.
            exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
            exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
        }
    }
    protected void HiddenField1_ValueChanged(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Reloads the distributor list for the chosen state or branch, limited to the user's areas.
    /// </summary>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        string query = string.Empty;
        // Inactive distributors are listed with a " (Closed)" suffix.
        query = "select distributorid,case when isactive=1 then distributor else distributor + ' (Closed)' end as distributor from pdistributor ";

        if (ddlState.SelectedIndex > 0)
        {
            strQuery = "select Name from settings where id='LinkFilter'";
            string LinkFilter = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            if (LinkFilter == "" || LinkFilter == "STATE")
            {
                strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                string branchLevel = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                // With the state filter selected but no level name, no where clause is added, so
                // the list is not limited by state or area.
                if (branchLevel != "")
                {
                    // Limits the list to areas whose AreaParentId contains any of the user's
                    // mapped area ids, matched with LIKE '%id%'.
                    query = query + " where pdistributor." + branchLevel + "ID = '" + ddlState.SelectedValue.Replace("'", "''") + "' and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + UserId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                }
            }
            else
            {
                query = query + " where pdistributor.BranchID = '" + ddlState.SelectedValue.Replace("'", "''") + "' and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + UserId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
            }
        }
        else
        {
            query = query + " where pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + UserId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) ";
        }
        query += " order by distributor";
        DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", query);
        cmbDistributor.DataSource = ds;
        cmbDistributor.DataTextField = "distributor";
        cmbDistributor.DataValueField = "distributorId";
        cmbDistributor.DataBind();
        // The "All" entry is inserted again at index 0 so the SelectedIndex and text checks
        // elsewhere keep working.
        cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
    }
}

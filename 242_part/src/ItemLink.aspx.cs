/*
 * Serves a page for finding items that are either not yet linked ("New") or already linked
 * ("Linked"), narrowed by distributor, state or branch, item, code and whether the item has sales.
 * Page_Load reads the LinkingInProcess setting and prepares the controls only when it is "0". On
 * the first request it also relabels the controls from genObj.getLabelName and fills the
 * distributor and state or branch lists. The search and selected-record clicks build an exec call
 * to prItemUnlinked or prItemLinked, bind the returned table to dgItemLink and keep the DataSet in
 * Session["dsItemLink"], which the three navigators rebind from and the Excel and CSV exports
 * read. The page index, page count and row totals pass between requests in session keys, and the
 * click handlers rely on Page_Load having set UserId, AreaId and connectionString earlier in the
 * same request.
 */
using System;
using System.IO;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using Excel = Microsoft.Office.Interop.Excel;
using Smile.net;


public partial class ItemLink : System.Web.UI.Page
{
    /// <summary>
    /// Helper whose calls supply the area id, the distributor list and the grid DataSets for this
    /// page.
    /// </summary>
    Linking link = new Linking();
    /// <summary>
    /// Helper used for the log entries in the catch blocks and for building the Excel export text.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Scratch SQL text shared by several methods; each use assigns it before reading it, so
    /// nothing carries over from one method to the next.
    /// </summary>
    private string strQuery = string.Empty;
    /// <summary>
    /// Last DataSet fetched. FillGrid and btnSelectedRecord_Click store it in Session["dsItemLink"]
    /// because this field starts empty on each request.
    /// </summary>
    private DataSet ds;

    /// <summary>
    /// Value of the LinkingInProcess setting. It stays empty when the setting row is missing or
    /// null, and Page_Load treats that the same as any value other than "0".
    /// </summary>
    string strLinkingInProcess = string.Empty;
    /// <summary>
    /// Helper used for label names, single-value queries and combo-box DataSets.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Filled from the ConnectionString app setting in Page_Load; handlers that run later in the
    /// request pass it to genObj.ReturnScaler.
    /// </summary>
    string connectionString = string.Empty;
    /// <summary>
    /// Runs on every request, before the postback handlers, which read the connectionString, UserId
    /// and AreaId it sets. On a first request it sets up labels, lists and paging. On every request
    /// where linking is not in progress it rebuilds the autocomplete context key.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        // A disabled button does not submit itself, so the click script disables the button and
        // then calls the postback reference directly; this stops a second click from sending a
        // duplicate search or reset.
        this.btSearch.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.btSearch, "").ToString());
        this.btReset.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.btReset, "").ToString());

        // ErrorLocation and ErrorPosition record the current step in session, and later lines
        // update ErrorPosition as the load proceeds.
        Session["ErrorLocation"] = "Error in ItemLink.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before defining the connectionstring";
        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection();
            conn.ConnectionString = connectionString;
            // The cast yields null when the session has no UserId, and that null then flows into
            // GetAreaId and into every query string built later.
            UserId = (string)(Session["UserId"]);

            AreaId = link.GetAreaId(connectionString, UserId);

            // The connection is opened only for the settings lookup below and is closed in the
            // finally block.
            conn.Open();

            OdbcCommand cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'LinkingInProcess'", conn);

            object obj = cmd.ExecuteScalar();
            // ExecuteScalar returns null when no row matches and DBNull when the column is null;
            // both cases leave strLinkingInProcess empty.
            if (obj != null && obj != System.DBNull.Value)
            {
                strLinkingInProcess = obj.ToString();
            }
            // Only "0" unlocks the page. Any other value, including an empty one, shows the
            // in-progress message and leaves the controls unset.
            if (strLinkingInProcess == "0")
            {
                // Labels, lists and paging are set up only on the first request, not on postbacks.
                if (!this.Page.IsPostBack)
                {
                    // HiddenField1 mirrors the search type, and rbnType_SelectedIndexChanged keeps
                    // it in step afterwards.
                    HiddenField1.Value = "New";
                    btnExcel.Enabled = false;

                    lblItems.Text = genObj.getLabelName("ITEM");
                    // Substring(0, Length - 2) drops the last two characters of a label. If
                    // getLabelName returned "Item :", this line yields "Item Code:". A label
                    // shorter than two characters makes Substring throw.
                    lblICode.Text = lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Code:";
                    lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");

                    // The grid column headers reuse the trimmed labels, so column indexes 1 to 3
                    // must match the column order of dgItemLink.
                    dgItemLink.Columns[1].HeaderText = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " Name";
                    dgItemLink.Columns[2].HeaderText = lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Code";
                    dgItemLink.Columns[3].HeaderText = lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Name";

                    DataGridNavigator1.Visible = false;

                    // Radio item 0 is the unlinked search and item 1 the linked one;
                    // rbnType_SelectedIndexChanged relies on index 1 being the Linked option.
                    rbnType.Items[0].Text = "New " + lblItems.Text.Substring(0, lblItems.Text.Length - 2);
                    rbnType.Items[1].Text = "Linked " + lblItems.Text.Substring(0, lblItems.Text.Length - 2);

                    TextBoxWatermarkExtender1.WatermarkText = "Enter " + lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Name";

                    // Distributor list for this user and area; the table named DistributorMaster
                    // supplies the Id values and the ContactPerson texts.
                    ds = link.FillDistributor(connectionString, "DistributorMaster", AreaId, "distributordetails", "distributorid", UserId);

                    cmbDistributor.DataSource = ds.Tables["DistributorMaster"];
                    cmbDistributor.DataTextField = "ContactPerson";
                    cmbDistributor.DataValueField = "Id";
                    cmbDistributor.DataBind();

                    Session["ErrorPosition"] = "After binding cmbDistributor";

                    // Inserted as a plain string, this entry has the same text and value: "All "
                    // plus the trimmed label. FillGrid and the exports compare against that
                    // string, and index 0 stands for no distributor filter.
                    cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));

                    ds.Dispose();


                    // Looks up the area level name whose SeqNo equals the pdistributorstate
                    // setting. An empty result leaves the state or branch list unfilled.
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    string pStateLevelName = genObj.ReturnScaler(connectionString, strQuery);
                    if (pStateLevelName != "")
                    {
                        strQuery = "select Name from settings where id='LinkFilter'";
                        string stateLevelType = genObj.ReturnScaler(connectionString, strQuery);
                        // An empty or STATE LinkFilter lists distinct level values from
                        // AreaLevelMaster; any other value lists branches from pdistributor.
                        // FillGrid and ddlState_SelectedIndexChanged repeat this test so that the
                        // chosen value is matched against the same column.
                        if (stateLevelType == "" || stateLevelType == "STATE")
                        {
                            lblState.Text = pStateLevelName + " : ";

                            // The level name serves both as a column prefix and as a column name:
                            // a level named Region would select RegionID as ID and Region as NAME.
                            strQuery = "select distinct " + pStateLevelName + "ID as ID," + pStateLevelName + " as NAME from AreaLevelMaster where " + pStateLevelName + "ID is not null order by " + pStateLevelName + "";
                            DataSet dsState = genObj.FillCombo(connectionString, "State", strQuery);
                            ddlState.DataSource = dsState;
                            ddlState.DataTextField = "NAME";
                            ddlState.DataValueField = "ID";
                            ddlState.DataBind();
                            // This prompt sits at index 0, which is why the other handlers treat
                            // SelectedIndex > 0 as a real choice.
                            ddlState.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select " + pStateLevelName));
                        }
                        else
                        {
                            lblState.Text = "Branch : ";
                            strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                            DataSet ds1 = genObj.FillCombo(connectionString, "Branch", strQuery);
                            ddlState.DataSource = ds1;
                            ddlState.DataTextField = "NAME";
                            ddlState.DataValueField = "ID";
                            ddlState.DataBind();
                            ddlState.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select Branch"));
                        }
                    }
                    // The navigators stay hidden until a search returns rows.
                    navigatorsetting(false);
                    // Session["RowCount"] gives the page size. A missing value converts to 0,
                    // which turns paging off.
                    int pageCount = Convert.ToInt32(Session["RowCount"]);
                    if (pageCount > 0)
                    {
                        dgItemLink.AllowPaging = true;
                        dgItemLink.PageSize = pageCount;
                    }
                    else
                    {
                        dgItemLink.AllowPaging = false;
                    }
                }
                // The autocomplete context key joins, with commas, the distributor value, the
                // search type, the Has Sales flag and the classification criteria. The criteria is
                // wrapped in double quotes, and any double quotes inside it become single quotes,
                // so the wrapping pair are its only double quotes.
                // Session["ItemClassificationCriteria"] must be set, or ToString throws.
                aceCname.ContextKey = Convert.ToString(cmbDistributor.SelectedValue) + "," +
                  Convert.ToString(rbnType.SelectedValue) + "," + Convert.ToString(chkHasSales.Checked) + ",\"" + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "\"";
            }
            else
            {
                // Shown instead of the page setup while the LinkingInProcess setting holds
                // anything other than "0".
                errLbl.Text = "Linking in progress, please try after some time ";
                errLbl.Font.Size = 10;
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are logged here. Other exceptions propagate after the finally block
            // has closed the connection.
            exp.WriteToLog("ItemLink.aspx.cs:In Page_Load() Function", ex.ToString());
        }
        finally
        {
            // Closes the connection whether or not the lookup or the setup failed.
            if (conn.State == System.Data.ConnectionState.Open)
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
        this.DataGridNavigator2.Command += new CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion
    private void cmbItem_SelectedIndexChanged(object sender, System.EventArgs e)
    {

    }
    /// <summary>
    /// Shows or hides all three grid navigators together.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }
    /// <summary>
    /// Starts a new search from the first page.
    /// </summary>
    private void btSearch_Click(object sender, System.EventArgs e)
    {
        // The index is reset both on the grid and in session, because FillGrid takes its page
        // index from Session["ItemLinkPgIndex"].
        this.dgItemLink.CurrentPageIndex = 0;
        Session["ItemLinkPgIndex"] = this.dgItemLink.CurrentPageIndex;
        FillGrid();
        // Items.Count is the number of rows on the bound page, so an empty result keeps the
        // navigators hidden.
        if (dgItemLink.Items.Count > 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
        // The selected-record button appears only after a search has run; btReset_Click hides it
        // again.
        btnSelectedRecord.Visible = true;
    }
    #region UDF_FILLGRID
    /// <summary>
    /// Builds the procedure arguments from the filters, runs the procedure for the chosen type,
    /// keeps the DataSet in session and binds the grid at the stored page index. ODBC errors are
    /// logged and leave the grid as it was.
    /// </summary>
    private void FillGrid()
    {
        Session["ErrorLocation"] = "Error in ItemLink.aspx.cs:In FillGrid()";
        Session["ErrorPosition"] = "Before binding the grid";
        try
        {
            // code and filter1 each carry their own leading comma, so they can be appended
            // straight after the Has Sales argument. An empty box still passes an empty string
            // literal.
            string code = ""; string filter1 = ""; string linkColumn = ""; string filter = "";
            if (txtCode.Text == "")
            {
                code = ",''";
            }
            else
            {
                // Quotes are doubled so the typed code stays inside its SQL string literal: O'Neil
                // is sent as 'O''Neil'.
                code = ",'" + txtCode.Text.Replace("'", "''") + "'";
            }


            if (txtItemCode.Text == "")
            {
                filter1 = ",''";
            }
            else
            {
                // The item argument is the id held in hdfItemid, not the text typed in
                // txtItemCode; the text box only decides whether the argument is filled.
                filter1 = ",'" + hdfItemid.Value.ToString().Replace("'", "''") + "'";
            }

            // The level column is looked up only when a state or branch is chosen. When LinkFilter
            // is anything other than empty or STATE, linkColumn stays empty and the branch column
            // is used instead.
            if (ddlState.SelectedIndex > 0)
            {
                strQuery = "select Name from settings where id='LinkFilter'";
                string stateLevelType = genObj.ReturnScaler(connectionString, strQuery);

                if (stateLevelType == "" || stateLevelType == "STATE")
                {
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    linkColumn = genObj.ReturnScaler(connectionString, strQuery);
                }
            }
            if (ddlState.SelectedIndex > 0)
            {
                if (linkColumn != "")
                {
                    // The filter is itself passed inside a quoted procedure argument, so its value
                    // is quoted twice. For level Region and value B'1 the argument holds
                    // ''B''''1'', which the outer literal reads as pdistributor.RegionID = 'B''1',
                    // a valid literal for B'1.
                    filter = filter + " and pdistributor." + linkColumn + "ID = ''" + ddlState.SelectedValue.Replace("'", "''''") + "''";
                }
                else
                {
                    filter = filter + " and pdistributor.BranchID = ''" + ddlState.SelectedValue.Replace("'", "''''") + "''";
                }
            }

            // Compares the selection with the "All" entry inserted into cmbDistributor. Any other
            // selection adds a distributor condition, quoted the same double way.
            if (cmbDistributor.SelectedValue != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
            {
                filter = filter + " and Pdistributor.DistributorId = ''" + cmbDistributor.SelectedValue.Replace("'", "''''") + "''";
            }

            // The values "New" and "Linked" pick the procedure; any other radio value leaves the
            // grid unchanged.
            if (Convert.ToString(rbnType.SelectedValue) == "New")
            {

                string strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                string quwery;
                // Index 0 is the "All" entry, so the distributor argument is sent empty instead of
                // the entry's value.
                if (cmbDistributor.SelectedIndex == 0)
                {
                    // prItemUnlinked takes user, distributor, area, Has Sales, code, item id and
                    // filter, in that order. chkHasSales.Checked concatenates as True or False.
                    quwery = "exec prItemUnlinked '" + UserId + "','','" + AreaId + "',"
                   + "'" + chkHasSales.Checked + "'" + code + "" + filter1 + ",'" + filter + "'";
                    ds = link.FillGrid(strConn, quwery, "distributorsitemmaster");
                    Session["ErrorPosition"] = "After call to the FillGrid function";
                }
                else
                {
                    quwery = "exec prItemUnlinked '" + UserId + "','" + cmbDistributor.SelectedValue.ToString().Replace("'", "''")
                    + "','" + AreaId + "','" + chkHasSales.Checked + "'" + code + "" + filter1 + ",'" + filter + "'";
                    ds = link.FillGrid(strConn, quwery, "distributorsitemmaster");
                    Session["ErrorPosition"] = "After call to the FillGrid function in else part";
                }

                // The view looks up the returned table by the name passed to link.FillGrid, so the
                // two names must match.
                DataView Gdv = new DataView();
                Gdv.Table = ds.Tables["distributorsitemmaster"];
                // Kept in session for paging, for the exports and for btnSelectedRecord_Click,
                // which all read the last result from there.
                Session["dsItemLink"] = ds;
                int grdrowscount = ds.Tables[0].Rows.Count;
                int pgindex;
                // A null session index means no page has been chosen yet, so the first page is
                // used.
                if (Session["ItemLinkPgIndex"] != null)
                {
                    pgindex = int.Parse(Session["ItemLinkPgIndex"].ToString());
                }
                else
                {
                    pgindex = 0;
                }
                // When the row count is an exact multiple of 10 and the stored index is past the
                // first page, the grid steps back one page. With 20 rows and stored index 2, page
                // index 1 is shown.
                if ((grdrowscount % 10 == 0) && (grdrowscount > 0) && (pgindex > 0))
                {
                    dgItemLink.CurrentPageIndex = pgindex - 1;
                }
                else
                {
                    dgItemLink.CurrentPageIndex = pgindex;
                }
                dgItemLink.DataSource = Gdv;
                dgItemLink.DataBind();
                btnExcel.Enabled = true;
                Session["ErrorPosition"] = "After dgItemLink.DataBind()";

            }
            // The linked search adds the classification criteria argument and sends the item id
            // before the area id.
            if (Convert.ToString(rbnType.SelectedValue) == "Linked")
            {

                string strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                string query;
                // The four branches differ only in whether the distributor and item id arguments
                // are filled or sent empty.
                if (txtItemCode.Text == "")
                {
                    if (cmbDistributor.SelectedIndex == 0)
                    {
                        // prItemLinked takes user, distributor, item id, area, Has Sales, code,
                        // classification criteria and filter; the criteria is taken from session
                        // as it stands.
                        query = "exec prItemLinked '" + UserId + "','','','" + AreaId + "','" + chkHasSales.Checked + "'" + code + "" + ",'" + Session["ItemClassificationCriteria"].ToString() + "','" + filter + "'";

                    }
                    else
                    {
                        query = "exec prItemLinked '" + UserId + "','" + cmbDistributor.SelectedValue.ToString().Replace("'", "''") + "','','" + AreaId + "','" + chkHasSales.Checked + "'" + code + "" + ",'" + Session["ItemClassificationCriteria"].ToString() + "','" + filter + "'";
                    }
                }
                else
                {
                    if (cmbDistributor.SelectedIndex == 0)
                    {
                        query = "exec prItemLinked '" + UserId + "','','" + hdfItemid.Value.ToString().Replace("'", "''") + "','" + AreaId + "','" + chkHasSales.Checked + "'" + code + "" + ",'" + Session["ItemClassificationCriteria"].ToString() + "','" + filter + "'";
                    }
                    else
                    {
                        query = "exec prItemLinked '" + UserId + "','" + cmbDistributor.SelectedValue.ToString().Replace("'", "''") + "','" + hdfItemid.Value.ToString().Replace("'", "''") + "','" + AreaId + "','" + chkHasSales.Checked + "'" + code + "" + ",'" + Session["ItemClassificationCriteria"].ToString() + "','" + filter + "'";
                    }
                }

                // The result table is named itemlink here, and the view below looks it up by that
                // name.
                ds = link.FillGrid(strConn, query, "itemlink");

                DataView Gdv = new DataView();
                Gdv.Table = ds.Tables["itemlink"];
                Session["dsItemLink"] = ds;
                int grdrowscount = ds.Tables[0].Rows.Count;
                int pgindex;
                if (Session["ItemLinkPgIndex"] != null)
                {
                    pgindex = int.Parse(Session["ItemLinkPgIndex"].ToString());
                }
                else
                {
                    pgindex = 0;
                }
                // Same step-back rule as in the unlinked branch: 30 rows with stored index 3 show
                // page index 2.
                if ((grdrowscount % 10 == 0) && (grdrowscount > 0) && (pgindex > 0))
                {
                    dgItemLink.CurrentPageIndex = pgindex - 1;
                }
                else
                {
                    dgItemLink.CurrentPageIndex = pgindex;
                }
                dgItemLink.DataSource = Gdv;
                dgItemLink.DataBind();
                btnExcel.Enabled = true;
                Session["ErrorPosition"] = "After dgItemLink.DataBind()";
            }
        }
        catch (OdbcException ex)
        {
            // The error is logged only; the grid and the session keep their previous contents.
            exp.WriteToLog("ItemLink.aspx.cs:In FillGrid() Function", ex.ToString());
        }
    }
    #endregion
    /// <summary>
    /// Opened and closed within Page_Load for the settings lookup.
    /// </summary>
    private OdbcConnection conn;
    #region UDF_Datagrid
    /// <summary>
    /// Rebinds the grid from the session DataSet without running a query, so paging shows rows of
    /// the last search. With no DataMember set, the grid shows the DataSet's first table.
    /// </summary>
    private void BindGrid()
    {
        DataSet ds = new DataSet();
        ds = (DataSet)Session["dsItemLink"];

        dgItemLink.DataSource = ds;
        dgItemLink.DataBind();
    }
    #endregion
    #region Data Grid Navigation
    /// <summary>
    /// Per-request scratch values for the navigator handlers; the values that matter are copied to
    /// session.
    /// </summary>
    private int Oldds;
    private int PageCount;

    /// <summary>
    /// Set on every Page_Load and used when the handlers build queries later in the same request.
    /// </summary>
    string AreaId;
    string UserId;
    /// <summary>
    /// DataGridNavigator1_Command
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // CommandArgument must be a boxed int page index, or the cast throws.
        this.dgItemLink.CurrentPageIndex = (int)e.CommandArgument;
        Session["ItemLinkPgIndex"] = this.dgItemLink.CurrentPageIndex;
        // Binding after CurrentPageIndex is set makes the grid show that page of the stored
        // result.
        BindGrid();
        // After binding, Items.Count is the number of rows on the page shown, so Session["Pages"]
        // is page count times that number: 3 pages while a full 10-row page is shown gives 30.
        // btnSelectedRecord_Click compares its new row total with this product.
        Session["ItemLinkPgCount"] = dgItemLink.PageCount;
        Session["OldDataSet"] = dgItemLink.Items.Count;
        PageCount = Convert.ToInt32(Session["ItemLinkPgCount"]);

        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// DataGridNavigator2_Command
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same paging steps as DataGridNavigator1_Command; all three navigators write the same
        // session keys.
        this.dgItemLink.CurrentPageIndex = (int)e.CommandArgument;
        Session["ItemLinkPgIndex"] = this.dgItemLink.CurrentPageIndex;
        BindGrid();
        Session["ItemLinkPgCount"] = dgItemLink.PageCount;
        Session["OldDataSet"] = dgItemLink.Items.Count;
        PageCount = Convert.ToInt32(Session["ItemLinkPgCount"]);

        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// DataGridNavigator3_Command
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Identical to the other two navigator handlers, so a change here must be made in all
        // three.
        this.dgItemLink.CurrentPageIndex = (int)e.CommandArgument;
        Session["ItemLinkPgIndex"] = this.dgItemLink.CurrentPageIndex;
        BindGrid();
        Session["ItemLinkPgCount"] = dgItemLink.PageCount;
        Session["OldDataSet"] = dgItemLink.Items.Count;
        PageCount = Convert.ToInt32(Session["ItemLinkPgCount"]);

        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    #endregion
    #region UDF_btReset_Click
    /// <summary>
    /// Returns the filters to their defaults and clears both the grid and the stored result, so the
    /// exports have nothing to write until the next search.
    /// </summary>
    private void btReset_Click(object sender, System.EventArgs e)
    {
        this.cmbDistributor.SelectedIndex = -1;
        // Index 0 is the Select prompt, which means no state or branch filter.
        ddlState.SelectedIndex = 0;
        this.rbnType.SelectedValue = "New";
        dgItemLink.DataSource = null;
        // Clearing the session copy also stops BindGrid and the navigators from showing the old
        // result.
        Session["dsItemLink"] = null;
        btnExcel.Enabled = false;
        this.dgItemLink.DataBind();
        // Hide NavigationBar
        navigatorsetting(false);

        btnSelectedRecord.Visible = false;

    }
    #endregion
    /// <summary>
    /// Re-runs the current search with the same filters, then picks a page from the new row count
    /// and the page index, page count and Pages total kept in session.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemLink.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before defining the connectionstring";
        try
        {

            // The argument building below matches FillGrid, and the two must stay in step.
            string code = ""; string filter1 = ""; string linkColumn = ""; string filter = "";
            if (txtCode.Text == "")
            {
                code = ",''";
            }
            else
            {
                code = ",'" + txtCode.Text.Replace("'", "''") + "'";
            }


            if (txtItemCode.Text == "")
            {
                filter1 = ",''";
            }
            else
            {
                filter1 = ",'" + hdfItemid.Value.ToString().Replace("'", "''") + "'";
            }



            if (ddlState.SelectedIndex > 0)
            {
                strQuery = "select Name from settings where id='LinkFilter'";
                string stateLevelType = genObj.ReturnScaler(connectionString, strQuery);

                if (stateLevelType == "" || stateLevelType == "STATE")
                {
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    linkColumn = genObj.ReturnScaler(connectionString, strQuery);
                }
            }

            if (ddlState.SelectedIndex > 0)
            {
                if (linkColumn != "")
                {
                    filter = filter + " and pdistributor." + linkColumn + "ID = ''" + ddlState.SelectedValue.Replace("'", "''''") + "''";
                }
                else
                {
                    filter = filter + " and pdistributor.BranchID = ''" + ddlState.SelectedValue.Replace("'", "''''") + "''";
                }
            }

            if (cmbDistributor.SelectedValue != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
            {
                filter = filter + " and Pdistributor.DistributorId = ''" + cmbDistributor.SelectedValue.Replace("'", "''''") + "''";
            }
            if (Convert.ToString(rbnType.SelectedValue) == "New")
            {

                string strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

                string query;
                if (cmbDistributor.SelectedIndex == 0)
                {
                    query = "exec prItemUnlinked '" + UserId + "','','" + AreaId + "',"
                   + "'" + chkHasSales.Checked + "'" + code + "" + filter1 + ",'" + filter + "'";
                    ds = link.FillGrid(strConn, query, "distributorsitemmaster");
                    Session["ErrorPosition"] = "After call to the FillGrid function";
                }
                else
                {
                    query = "exec prItemUnlinked '" + UserId + "','" + cmbDistributor.SelectedValue.ToString().Replace("'", "''")
                    + "','" + AreaId + "','" + chkHasSales.Checked + "'" + code + "" + filter1 + ",'" + filter + "'";
                    ds = link.FillGrid(strConn, query, "distributorsitemmaster");
                    Session["ErrorPosition"] = "After call to the FillGrid function in else part";
                }

                DataView Gdv = new DataView();
                Gdv.Table = ds.Tables["distributorsitemmaster"];
                dgItemLink.DataSource = Gdv;
                Session["dsItemLink"] = ds;
                btnExcel.Enabled = true;

                // The row total is written to Session["SessiondsSELECT"] and read back as
                // grdrowscount.
                this.Session["SessiondsSELECT"] = ds.Tables["distributorsitemmaster"].Rows.Count;

                int grdrowscount = Convert.ToInt32(Session["SessiondsSELECT"]);
                int pgindex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                // Page size comes from Session["RowCount"] and page count from the value last
                // stored by a navigator; each is 0 when missing.
                int pgsize = Convert.ToInt32(Session["RowCount"]);
                int pgcount = Convert.ToInt32(Session["ItemLinkPgCount"]);
                int pgcount1 = pgcount - 1;
                int leftrecords;

                // A zero page size would make % throw DivideByZeroException, so leftrecords is set
                // to 0 in that case.
                if (pgsize == 0)
                {
                    leftrecords = 0;
                }
                else
                {
                    leftrecords = grdrowscount % pgsize;
                }
                // Noofrows is the Pages product written by a navigator handler: page count times
                // the rows on the page then shown.
                int Noofrows = Convert.ToInt32(Session["Pages"]);

                // With fewer rows than a page size, the first page is the only page.
                if (grdrowscount < pgsize)
                {
                    dgItemLink.CurrentPageIndex = 0;
                    dgItemLink.DataBind();
                    Session["ErrorPosition"] = "After dgItemLink.DataBind()";
                }
                else
                {
                    // Any index before the last known page is kept as it is.
                    if (pgindex < pgcount1)
                    {
                        dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                        dgItemLink.DataBind();
                    }
                    else
                    {
                        // On the last known page, when the row count fills whole pages, the choice
                        // depends on whether the total still equals the Pages product.
                        if (leftrecords == 0)
                        {
                            int chk = pgindex - 1;
                            // Index 0 has no earlier page to fall back to, so it is kept.
                            if (chk < 0)
                            {
                                dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                                dgItemLink.DataBind();
                            }
                            else
                            {
                                // Example with 10-row pages: moving to index 2 of 3 full pages
                                // stores 3×10 = 30 in Pages. A new total of 30 keeps index 2,
                                // while a total of 20 falls back to index 1. This branch also
                                // refreshes the stored page count.
                                if (grdrowscount == Noofrows)
                                {
                                    dgItemLink.CurrentPageIndex = pgindex;
                                    dgItemLink.DataBind();
                                    Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                                    Session["ItemLinkPgCount"] = dgItemLink.PageCount;
                                }
                                else
                                {
                                    // The fallen-back index is written to session so the next bind
                                    // starts from it.
                                    dgItemLink.CurrentPageIndex = pgindex - 1;
                                    dgItemLink.DataBind();
                                    Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                                }
                            }
                        }
                        else
                        {
                            dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                            dgItemLink.DataBind();
                        }
                    }
                }

            }
            // The linked branch repeats the page-selection rules of the New branch, using the
            // itemlink table.
            if (Convert.ToString(rbnType.SelectedValue) == "Linked")
            {

                string strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

                string query;
                if (txtItemCode.Text == "")
                {
                    if (cmbDistributor.SelectedIndex == 0)
                    {
                        query = "exec prItemLinked '" + UserId + "','','','" + AreaId + "','" + chkHasSales.Checked + "'" + code + "" + ",'" + Session["ItemClassificationCriteria"].ToString() + "','" + filter + "'";

                    }
                    else
                    {
                        query = "exec prItemLinked '" + UserId + "','" + cmbDistributor.SelectedValue.ToString().Replace("'", "''") + "','','" + AreaId + "','" + chkHasSales.Checked + "'" + code + "" + ",'" + Session["ItemClassificationCriteria"].ToString() + "','" + filter + "'";
                    }
                }
                else
                {
                    if (cmbDistributor.SelectedIndex == 0)
                    {
                        query = "exec prItemLinked '" + UserId + "','','" + hdfItemid.Value.ToString().Replace("'", "''") + "','" + AreaId + "','" + chkHasSales.Checked + "'" + code + "" + ",'" + Session["ItemClassificationCriteria"].ToString() + "','" + filter + "'";
                    }
                    else
                    {
                        query = "exec prItemLinked '" + UserId + "','" + cmbDistributor.SelectedValue.ToString().Replace("'", "''") + "','" + hdfItemid.Value.ToString().Replace("'", "''") + "','" + AreaId + "','" + chkHasSales.Checked + "'" + code + "" + ",'" + Session["ItemClassificationCriteria"].ToString() + "','" + filter + "'";
                    }
                }

                ds = link.FillGrid(strConn, query, "itemlink");

                DataView Gdv = new DataView();
                Gdv.Table = ds.Tables["itemlink"];
                dgItemLink.DataSource = Gdv;
                Session["dsItemLink"] = ds;
                btnExcel.Enabled = true;

                // The row total is stored in session, as in the New branch.
                this.Session["SessiondsSELECT"] = ds.Tables["itemlink"].Rows.Count;

                int grdrowscount = Convert.ToInt32(Session["SessiondsSELECT"]);
                int pgindex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                int pgsize = Convert.ToInt32(Session["RowCount"]);
                int pgcount = Convert.ToInt32(Session["ItemLinkPgCount"]);
                int pgcount1 = pgcount - 1;
                int leftrecords;

                if (pgsize == 0)
                {
                    leftrecords = 0;
                }
                else
                {
                    leftrecords = grdrowscount % pgsize;
                }
                int Noofrows = Convert.ToInt32(Session["Pages"]);

                if (grdrowscount < pgsize)
                {
                    dgItemLink.CurrentPageIndex = 0;
                    dgItemLink.DataBind();
                }
                else
                {
                    if (pgindex < pgcount1)
                    {
                        dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                        dgItemLink.DataBind();
                    }
                    else
                    {
                        if (leftrecords == 0)
                        {
                            int chk = pgindex - 1;
                            if (chk < 0)
                            {
                                dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                                dgItemLink.DataBind();
                            }
                            else
                            {
                                // A total equal to the Pages product keeps the index; otherwise
                                // the grid goes back one page, as in the New branch.
                                if (grdrowscount == Noofrows)
                                {
                                    dgItemLink.CurrentPageIndex = pgindex;
                                    dgItemLink.DataBind();
                                    Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                                }
                                else
                                {
                                    dgItemLink.CurrentPageIndex = pgindex - 1;
                                    dgItemLink.DataBind();
                                    Session["ItemLinkPgIndex"] = dgItemLink.CurrentPageIndex;
                                }
                            }
                        }
                        else
                        {
                            dgItemLink.CurrentPageIndex = Convert.ToInt32(Session["ItemLinkPgIndex"]);
                            dgItemLink.DataBind();
                        }
                    }
                }
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ItemLink.aspx.cs:In btnSelectedRecord_Click() Function", ex.ToString());
        }
    }
    /// <summary>
    /// Keeps the Has Sales box, HiddenField1 and the autocomplete key in step with the chosen
    /// search type.
    /// </summary>
    protected void rbnType_SelectedIndexChanged(object sender, EventArgs e)
    {

        // Index 1 is the Linked option, which clears and locks Has Sales. Choosing index 0 enables
        // the box again but leaves it unchecked.
        if (this.rbnType.SelectedIndex == 1)
        {
            chkHasSales.Enabled = false;
            chkHasSales.Checked = false;


        }

        else
        {
            chkHasSales.Enabled = true;

        }

        if (this.rbnType.SelectedValue == "New")
        {

            HiddenField1.Value = "New";

        }
        else if (this.rbnType.SelectedValue == "Linked")
        {
            HiddenField1.Value = "Linked";
        }

        // Rebuilt after the Has Sales change above, so the key carries the updated flag.
        aceCname.ContextKey = Convert.ToString(cmbDistributor.SelectedValue) + "," +
            Convert.ToString(rbnType.SelectedValue) + "," + Convert.ToString(chkHasSales.Checked) + ",\"" + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "\"";


    }
    /// <summary>
    /// Builds the same autocomplete key as Page_Load, so suggestions follow the newly chosen
    /// distributor.
    /// </summary>
    protected void cmbDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        aceCname.ContextKey = Convert.ToString(cmbDistributor.SelectedValue) + "," +
          Convert.ToString(rbnType.SelectedValue) + "," + Convert.ToString(chkHasSales.Checked) + ",\"" + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "\"";

    }
    /// <summary>
    /// Builds the same key as cmbDistributor_SelectedIndexChanged.
    /// </summary>
    protected void cmbDistributor_SelectedIndexChanged1(object sender, EventArgs e)
    {
        aceCname.ContextKey = Convert.ToString(cmbDistributor.SelectedValue) + "," +
             Convert.ToString(rbnType.SelectedValue) + "," + Convert.ToString(chkHasSales.Checked) + ",\"" + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "\"";
    }
    /// <summary>
    /// Writes the last result to an .xls file under the site, resaves it through Excel when IsExcel
    /// is true, then opens it in a new browser window through a startup script.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string f_Name = (string)(Session["UserName"]) + "_" + lblItems.Text.Substring(0, lblItems.Text.Length - 2) + "Link_" +
           Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        string strFilter;
        strFilter = string.Empty;
        // The filter line lists only the filters that are set; the distributor is named unless the
        // All entry is chosen.
        if (cmbDistributor.SelectedItem.Text != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
        {
            strFilter = lblDistributor.Text + " " + cmbDistributor.SelectedItem.ToString() + ", ";
        }
        strFilter = strFilter + " Search For :" + rbnType.SelectedItem.Text + ", ";
        if (txtItemCode.Text.Trim() != string.Empty)
        {
            strFilter = strFilter + lblItems.Text + " " + txtItemCode.Text.Trim() + ", ";
        }
        if (txtCode.Text.Trim() != string.Empty)
        {
            strFilter = strFilter + lblICode.Text + " " + txtCode.Text.Trim() + ", ";
        }
        // Has Sales is always reported, whether checked or not.
        if (chkHasSales.Checked)
        {
            strFilter += " Has Sales : True";
        }
        else
        {
            strFilter += " Has Sales : False";
        }

        // Add some information to the file if the file is already there.
        string fname = string.Empty;
        string fpath = string.Empty;
        string excelInnerHtml = string.Empty;
        // The file name is the user name, the trimmed item label, "Link_" and the current time to
        // the second. The format yyyyMMMddhhmmss uses a three-letter month and a 12-hour hour.
        fname = (string)(Session["UserName"]) + "_" + lblItems.Text.Substring(0, lblItems.Text.Length - 2) + "Link_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        // Server.MapPath resolves the name against the current request path, which is also the
        // relative URL that the script opens.
        fpath = Server.MapPath(fname);

        StringWriter strwritter = new StringWriter();
        HtmlTextWriter htmltextwrtter = new HtmlTextWriter(strwritter);

        // Reads the DataSet from Session["dsItemLink"] and passes the filter line as the
        // description of the export.
        excelInnerHtml = exp.Export_Master_Excel((string)(Session["CompName"]), lblItems.Text.Substring(0, lblItems.Text.Length - 2) + " Link", "", "", strFilter, (DataSet)(Session["dsItemLink"]), true, true);

        StreamWriter sw;
        // AppendText creates the file, or adds to an existing file with the same name.
        sw = System.IO.File.AppendText(fpath);
        sw.WriteLine(excelInnerHtml);
        sw.Close();
        bool isReportFormat;
        // Session["IsExcel"] must be set: a missing value throws on ToString, and non-boolean text
        // makes Convert.ToBoolean throw.
        isReportFormat = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isReportFormat)
        {
            SaveAsExcel(fpath);
        }

        // The window opens the file by its name relative to the page.
        String script = "<script language=JavaScript>" + "window.open('" + fname + "','ItemLink','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The script is registered only once per request, under the clientScript key.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
        }
    }
    /// <summary>
    /// Opens the written file in Excel and saves it back to the same path in xlWorkbookNormal
    /// format. Failures are logged, and the file then keeps what was written to it.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        Excel.Application xlExcel = null;
        Excel.Workbook xlWorkBook = null;
        try
        {
            xlExcel = new Excel.Application();
            xlExcel.SheetsInNewWorkbook = 1;
            xlWorkBook = xlExcel.Workbooks.Open(strFilePath, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
            // Alerts are off during SaveAs so that the prompt to overwrite the existing file does
            // not block the call.
            xlExcel.DisplayAlerts = false;
            exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", " Before Excel Saving");
            xlWorkBook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, System.Type.Missing, System.Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
            exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", " After Excel Saving");
            xlExcel.DisplayAlerts = true;
            // Closing with true saves again to the same path before the workbooks are closed.
            xlWorkBook.Close(true, strFilePath, System.Type.Missing);
            xlExcel.Workbooks.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
            exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
        }
        finally
        {
            // Quit runs while the application object is still usable; after that, both COM
            // references are released to drop the runtime's hold on them.
            if (xlExcel != null)
            {
                xlExcel.Quit();
            }
            if (xlWorkBook != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(xlWorkBook);
            }
            if (xlExcel != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(xlExcel);
            }
            xlExcel = null;
        }
    }
    protected void HiddenField1_ValueChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Rebuilds the distributor list for the chosen state or branch, limited to the areas mapped to
    /// this user.
    /// </summary>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strDistQuery = string.Empty;
        // Inactive distributors stay in the list with " (Closed)" appended to the name.
        strDistQuery = "select distributorid,case when isactive=1 then distributor else distributor + ' (Closed)' end as distributor from pdistributor ";
        if (ddlState.SelectedIndex > 0)
        {
            strQuery = "select Name from settings where id='LinkFilter'";
            string stateLevelType = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            if (stateLevelType == "" || stateLevelType == "STATE")
            {
                strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                string pDistributorState = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                // With no level name configured, no where clause is added, so every distributor is
                // listed.
                if (pDistributorState != "")
                {
                    // The area filter keeps distributors whose area has an AreaParentId that
                    // contains any of the user's area ids, through LIKE '%' + id + '%'.
                    strDistQuery = strDistQuery + " where pdistributor." + pDistributorState + "ID = '" + ddlState.SelectedValue.Replace("'", "''") + "' and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + UserId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                }
            }
            else
            {
                strDistQuery = strDistQuery + " where pdistributor.BranchID = '" + ddlState.SelectedValue.Replace("'", "''") + "' and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + UserId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
            }
        }
        else
        {
            // With no state or branch chosen, only the user's area restriction applies.
            strDistQuery = strDistQuery + " where pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + UserId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) ";
        }
        strDistQuery = strDistQuery + " order by distributor";
        DataSet DSContact = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strDistQuery);
        cmbDistributor.DataSource = DSContact;
        cmbDistributor.DataTextField = "distributor";
        cmbDistributor.DataValueField = "distributorId";
        cmbDistributor.DataBind();
        // Re-adds at index 0 the All entry that FillGrid and the exports compare against.
        cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
    }

    /// <summary>
    /// Sends the last result to the browser as a CSV download.
    /// </summary>
    protected void BtnExportToCsv_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in CustomerLink.aspx.cs :Error in Exporting to Excel on BtnExportToCsv_Click";
        Session["ErrorPosition"] = "Before calling Export()";
        try
        {
            //Clears The Existing Response
            Response.Clear();

            Session["ErrorPosition"] = "After calling Export()";

            //Sets And Adds HTTP Header

            String f_Name = (string)(Session["UserName"]) + "_" + lblItems.Text.Substring(0, lblItems.Text.Length - 2) + "Link_" +
         Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";

            // The attachment header makes the browser save the text under a .csv name built the
            // same way as the Excel name.
            Response.AddHeader("content-disposition", "attachment;filename=" + f_Name);

            //Sets New Mime Type For Response
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";


            //Creates Textfile Using The createTextFile 
            Session["ErrorPosition"] = "Before calling createTextFile()";

            string writetoTextFile = "";
            // createTextFile returns an empty string when no search result is in session, which
            // gives an empty download.
            writetoTextFile = createTextFile((String)Session["CompName"], "Item Link");

            Session["ErrorPosition"] = "After calling createTextFile()";

            //Writes To Response Which Is Converted In To A Comma Seperated File
            Response.Write(writetoTextFile);
            // Response.End stops the page by aborting the thread. The resulting
            // ThreadAbortException is not an OdbcException, so this catch does not handle it.
            Response.End();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("btnDisplay_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Turns the first table of Session["dsItemLink"] into CSV text: a quoted header row of column
    /// names, then one quoted line per data row, each line ending in \n.
    /// </summary>
    private string createTextFile(string CName, string ReportTitle)
    {
        Session["ErrorLocation"] = "Error in CustomerLink.aspx.cs :Error in creating Text File";
        Session["ErrorPosition"] = "Before callingStored Proceedure";

        System.Text.StringBuilder str = null;
        int flag;
        try
        {
            str = new System.Text.StringBuilder();

            DataSet dsLoc = (DataSet)Session["dsItemLink"];
            if (dsLoc == null)
            {
                return str.ToString();
            }


            Session["ErrorPosition"] = "After callingStored Proceedure";
            int ColCount = dsLoc.Tables[0].Columns.Count;
            flag = 1;

            // The header cells take the DataColumn text, which is the column name.
            for (int j = 0; j < dsLoc.Tables[0].Columns.Count; j++)
            {
                str.Append("\"" + dsLoc.Tables[0].Columns[j] + "\"");

                if (j < (dsLoc.Tables[0].Columns.Count - 1))
                {
                    str.Append(",");
                }
            }
            str.Append("\n");
            foreach (DataRow dr in dsLoc.Tables[0].Rows)
            {
                if (flag == 0)
                {
                    Session["ErrorPosition"] = "if condition when flag is 0";
                    flag = 1;
                }
                else
                {
                    for (int j = 0; j < ColCount; j++)
                    {
                        if (!Convert.IsDBNull(dr[j]))
                        {
                            Session["ErrorPosition"] = "Else part : Before Append";
                            // Inner double quotes are doubled, so a value 5"x is written as
                            // "5""x".
                            str.Append("\"" + dr[j].ToString().Replace("\"", "\"\"") + "\"");
                            String nfNum = dr[j].ToString();
                            Session["ErrorPosition"] = "Else part : Before Append";
                        }
                        else
                        {
                            // DBNull becomes an empty quoted field, keeping the same column count
                            // on every line.
                            str.Append("\"" + "\"");
                        }


                        if (j < (ColCount - 1))
                        {
                            str.Append(",");
                        }
                    }
                    str.Append("\n");
                }
            }


        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("btnDisplay_Click()", ex.ToString());
        }

        // On an ODBC error, the text built so far is returned.
        return str.ToString();
    }
}

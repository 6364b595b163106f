/*
 * A page for picking a distributor, a division, a salesman and a Linked/Unlinked option, which
 * runs the stored procedure prDistributiorDivision and shows the rows in a paged DataGrid with
 * three navigator controls and an export button. On the first load, Page_Load reads the user's
 * type from usermaster into Session["type"], and fillCombo fills the drop-down lists for the
 * logged-in user. Search calls FillGrid or FillGridUnlinked, which put the whole DataSet in
 * Session["ds"]; Search then stores the returned DataView in Session["Data"]. The navigator
 * handlers rebind from Session["Data"] and save the page index, page count and page totals in
 * session, which btnSelectedRecord_Click reads to choose a valid page. Export_Click needs a search
 * to have filled Session["ds"] first, writes it to an .xls file under the site and opens that file
 * in a new browser window.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

public partial class DistributorDivision : System.Web.UI.Page, IRequiresSessionState
{
    /// <summary>
    /// Used to log ODBC errors through WriteToLog and to build the export content in Export_Click.
    /// </summary>
    Export exp = new Export();
    #region variabledeclaration
    private string query;
    private OdbcDataAdapter da;
    /// <summary>
    /// ASP.NET creates a new page instance for each request, so these ids keep no value between
    /// postbacks and are read from the drop-downs again before each query.
    /// </summary>
    private string DistributorId;
    private string DivisionId;
    private string SalesmanId;
    private string connectionString;
    /// <summary>
    /// An extra condition for the division query, built from Session["ItemClassificationCriteria"];
    /// while it is empty, the query lists every division.
    /// </summary>
    private string strDivision = "";
    /// <summary>
    /// Oldds and PageCount are set by the navigator handlers, and their product is stored in
    /// Session["Pages"].
    /// </summary>
    private int Oldds;
    private OdbcCommand cm = new OdbcCommand();
    private int PageCount;
    private string strLoginId;
    private string strAreaId;
    GenClass objGen = new GenClass();
    /// <summary>
    /// Holds the usermaster type of the logged-in user; it stays empty if no row matches, and
    /// fillCombo then takes the non-"0" salesman query.
    /// </summary>
    string type = string.Empty;
    #endregion

    #region properties

    protected DefaultProfile Profile
    {
        get
        {
            return ((DefaultProfile)(this.Context.Profile));
        }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    #endregion

    #region all method goes here
    /// <summary>
    /// Runs on every request: it wires the buttons and reloads login and area ids from session. The
    /// labels and lists are filled only on the first load, and view state keeps them on postbacks.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        try
        {
            // The script disables the button and then posts back, so a second click can't submit
            // again while the request runs.
            btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
            btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
            strLoginId = (string)Session["LoginId"];
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection con = new OdbcConnection(connectionString);
            strAreaId = (string)Session["UserAreaID"];
            if (!IsPostBack)
            {
                lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
                lblDivision.Text = objGen.getLabelName("DIVISION");
                lblSalesman.Text = objGen.getLabelName("SALESMAN");
                // The last two characters of the label are dropped, so a label of "Distributor :"
                // (13 characters) becomes "Distributor" plus " Name". The label must be at least
                // two characters long, or Substring throws.
                dgDistributorDivSalesman.Columns[1].HeaderText = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " Name";



                // These session entries record the current step and are overwritten as the page
                // moves on.
                Session["ErrorLocation"] = "Error in DistrubutorDivision.aspx.cs :Page_Load()";
                Session["ErrorPosition"] = "Before Fill Distributor DropDownList";

                con.Open();
                // The login id is sent as a parameter; a null login is sent as an empty string.
                // The scalar is run once to test for null and again to read the value.
                cm = new OdbcCommand("select type from usermaster where id = ?", con);
                cm.Parameters.AddWithValue("@id", strLoginId ?? "");
                if (cm.ExecuteScalar() != null)
                {
                    type = cm.ExecuteScalar().ToString();
                }
                Session["type"] = type;
                con.Close();



                // The type is passed to fillCombo as a string, so only the exact text "0" selects
                // the broader salesman query.
                fillCombo(type);

                navigatorsetting(false);



            }

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorDivision.aspx.cs :Page_Load()", ex.ToString());


        }

    }

    /// <summary>
    /// Shows or hides all three navigators and enables or disables export together. The search
    /// paths turn them on only when the grid has rows.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
        Export.Enabled = Value;
    }

    /// <summary>
    /// Doubles each single quote so the value can go inside a quoted SQL literal; for example
    /// O'Neil becomes O''Neil. A null input stays null, and string concatenation then inserts it as
    /// empty text.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /*
   * This function fills the DistributorDropDownList,and fills the ItemDivisionDropDownList
   *And fills the Salesman.
   * 
  */
    private void fillCombo(string usertype)
    {
        Session["ErrorLocation"] = "Error in DistributorDivision.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before delete FillDropDown";
        try
        {
            // Lists only distributors whose area appears in AreaParentList under a parent path
            // containing one of the user's mapped areas (a LIKE '%id%' match). Each item is shown
            // as "DISTRIBUTOR, AREA".
            ddlDistributor.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct distributorid,RTRIM(DISTRIBUTOR) + ', ' + AREA as distributor from pdistributor where areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')) order by distributor");
            ddlDistributor.DataTextField = "distributor";
            ddlDistributor.DataValueField = "distributorId";
            ddlDistributor.DataBind();
            // The placeholder at index 0 is the "no selection" entry; Search and
            // btnSelectedRecord_Click send an empty id when it is selected.
            ddlDistributor.Items.Insert(0, "Select Distributor");
            // Session["ItemClassificationCriteria"] must not be null. ToString would throw a
            // NullReferenceException, and the OdbcException handler does not catch it.
            if (Session["ItemClassificationCriteria"].ToString() != "")
            {
                // Double quotes in the stored criteria become SQL single quotes. For example,
                // DIVISIONID = "D1" is appended as and DIVISIONID = 'D1'.
                strDivision = " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
            }
            // Rows whose division id or name is null or blank are left out, so no empty entry
            // appears in the list.
            query = "SELECT distinct DIVISIONID as Id, DIVISION as Name FROM Pitem where isnull(DIVISIONID,'')!='' and isnull(DIVISION,'')!='' " + strDivision + " order by name";



            ddlDivision.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlDivision.DataTextField = "Name";
            ddlDivision.DataValueField = "id";
            ddlDivision.DataBind();
            ddlDivision.Items.Insert(0, "Select " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2));

            Session["ErrorPosition"] = "Before Fill  Salesman DropDownList";


            // Both queries list only active users returned by fnGetUserChildren for the login. A
            // user of type "0" also sees users of type id 0, while other users get the query with
            // id != 0.
            if (usertype == "0")
            {
                query = "select name,id from usermaster where type in(select id from UserType where UserGroup = 'Selsalix Users') and IsActive = 1 And id in (select usercode from fnGetUserChildren ('" + EscapeSql(strLoginId) + "')) ORDER BY Name";
            }
            else
            {
                query = "select name,id from usermaster where type in(select id from UserType where UserGroup = 'Selsalix Users' and id != 0) and IsActive = 1 And id in (select usercode from fnGetUserChildren ('" + EscapeSql(strLoginId) + "')) ORDER BY Name";
            }


            ddlSalesman.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlSalesman.DataTextField = "Name";
            ddlSalesman.DataValueField = "id";
            ddlSalesman.DataBind();
            ddlSalesman.Items.Insert(0, "Select " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2));
            // Linked is added first, so it is at index 0; Search depends on this when it picks
            // FillGrid for SelectedIndex 0. The items are added only on the first load and are
            // kept in view state.
            ddlOption.Items.Add("Linked");
            ddlOption.Items.Add("Unlinked");
            
            // Nothing has been selected yet, so SelectedValue returns the first item and
            // Session["Option"] starts as "Linked".
            Session["Option"] = ddlOption.SelectedValue;



        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorDivision.aspx.cs :fillCombo()", ex.ToString());
        }


    }


    /*
         * This function get records from DropDownLists and displays
         *    all the matched results in  Grid   
         * 
        */
    protected void btSearch_Click(object sender, System.EventArgs e)
    {


        // Goes back to page 0 so a new, possibly smaller result set is not bound at an old page
        // index past its end.
        dgDistributorDivSalesman.CurrentPageIndex = 0;
      
        Session["Option"] = ddlOption.SelectedValue;
        // The page index and page count saved here are the starting values that
        // btnSelectedRecord_Click reads to choose a page.
        Session["SalesmanDivPgIndex"] = 0;
        Search();
        Session["SalesmanDivPgCount"] = dgDistributorDivSalesman.PageCount;

        if (dgDistributorDivSalesman.Items.Count > 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }



    }

    public void Search()
    {
        //If select option from distributor,division and sales man
        DataView dvDistributorDivSalesman = null;
        // Index 0 is "Linked", as added in fillCombo; any other index runs the unlinked query.
        if (ddlOption.SelectedIndex == 0)
        {
            // A placeholder selection at index 0 sends an empty id to the procedure.
            if (ddlDistributor.SelectedIndex == 0)
            {

                DistributorId = "";
            }
            else
            {
                DistributorId = ddlDistributor.SelectedValue;
            }
            if (ddlDivision.SelectedIndex == 0)
            {
                DivisionId = "";
            }
            else
            {
                DivisionId = ddlDivision.SelectedValue;
            }
            if (ddlSalesman.SelectedIndex == 0)
            {
                SalesmanId = "";
            }
            else
            {
                SalesmanId = ddlSalesman.SelectedValue;
            }
            // The linked query uses the login id and Session["SelDevision"]. The unlinked branch
            // below instead passes Session["UserId"] and Session["UserAreaID"].
            dvDistributorDivSalesman = FillGrid(connectionString, DistributorId, DivisionId, SalesmanId, strLoginId, strAreaId, (string)Session["SelDevision"]);

            dgDistributorDivSalesman.DataSource = dvDistributorDivSalesman;
            dgDistributorDivSalesman.DataBind();
            // Keeping the view in session lets the navigator handlers change pages without running
            // the query again. If FillGrid returned null after an ODBC error, the grid binds empty
            // and the navigators are hidden.
            Session["Data"] = dvDistributorDivSalesman;
        }
        else
        {
            if (ddlDistributor.SelectedIndex == 0)
            {

                DistributorId = "";
            }
            else
            {
                DistributorId = ddlDistributor.SelectedValue;
            }
            if (ddlDivision.SelectedIndex == 0)
            {
                DivisionId = "";
            }
            else
            {
                DivisionId = ddlDivision.SelectedValue;
            }
            if (ddlSalesman.SelectedIndex == 0)
            {
                SalesmanId = "";
            }
            else
            {
                SalesmanId = ddlSalesman.SelectedValue;
            }
            dvDistributorDivSalesman = FillGridUnlinked(connectionString, DistributorId, DivisionId, SalesmanId, (string)Session["UserId"], (string)Session["UserAreaID"]);

            dgDistributorDivSalesman.DataSource = dvDistributorDivSalesman;
            dgDistributorDivSalesman.DataBind();
            Session["Data"] = dvDistributorDivSalesman;
        }
        
        if (dgDistributorDivSalesman.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }



    }

    /*
        * This function doesnt uses
        * 
    */

    private void btReset_Click(object sender, System.EventArgs e)
    {
        // Same reset steps as btReset_Click1.
        ddlDistributor.SelectedIndex = 0;
        ddlDivision.SelectedIndex = 0;
        ddlSalesman.SelectedIndex = 0;
        ddlOption.SelectedIndex = 0;
        dgDistributorDivSalesman.DataSource = null;
        dgDistributorDivSalesman.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }

    protected void DataGridNavigator3_Command1(object sender, CommandEventArgs e)
    {

    }

    /*
       * This function uses for ,when ever we click on the DataGridNavigator2,
       *  the page index change,by using this function,and
       *  see the data in same grid,because simply usinng pageindex_change function event,
       *   its taking faster time.some what delay time.
       */
    protected void DataGridNavigator2_Command1(object sender, CommandEventArgs e)
    {
        // CommandArgument is unboxed directly to int, so the navigator must pass a boxed int page
        // index. The grid is rebound from the view cached by Search.
        dgDistributorDivSalesman.CurrentPageIndex = ((int)e.CommandArgument);
        dgDistributorDivSalesman.DataSource = (DataView)Session["Data"];
        dgDistributorDivSalesman.DataBind();
        Session["SalesmanDivPgIndex"] = dgDistributorDivSalesman.CurrentPageIndex;
        Session["SalesmanDivPgCount"] = dgDistributorDivSalesman.PageCount;
        // OldDataSet is the number of rows on the page now shown, so Session["Pages"] is page
        // count times that number. For example, 5 pages with 10 rows on the current page gives 50.
        Session["OldDataSet"] = dgDistributorDivSalesman.Items.Count;
        PageCount = Convert.ToInt32(Session["SalesmanDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /*
    * This function uses for ,when ever we click on the DataGridNavigator3,
    *  the page index change,by using this function,and
    *  see the data in same grid,because simply usinng pageindex_change function event,
    *   its taking faster time.some what delay time.
    */
    protected void DataGridNavigator3_Command2(object sender, CommandEventArgs e)
    {
        // Same paging steps as DataGridNavigator2_Command1, for the third navigator.
        dgDistributorDivSalesman.CurrentPageIndex = ((int)e.CommandArgument);
        dgDistributorDivSalesman.DataSource = (DataView)Session["Data"];
        dgDistributorDivSalesman.DataBind();
        Session["SalesmanDivPgIndex"] = dgDistributorDivSalesman.CurrentPageIndex;
        Session["SalesmanDivPgCount"] = dgDistributorDivSalesman.PageCount;
        Session["OldDataSet"] = dgDistributorDivSalesman.Items.Count;
        PageCount = Convert.ToInt32(Session["SalesmanDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /*
        * This function uses for ,when ever we click on the DataGridNavigator1,
        *  the page index change,by using this function,and
        *  see the data in same grid,because simply usinng pageindex_change function event,
        *   its taking faster time.some what delay time.
        */
    protected void DataGridNavigator1_Command1(object sender, CommandEventArgs e)
    {
        // Same paging steps as DataGridNavigator2_Command1, for the first navigator.
        dgDistributorDivSalesman.CurrentPageIndex = ((int)e.CommandArgument);
        dgDistributorDivSalesman.DataSource = (DataView)Session["Data"];
        dgDistributorDivSalesman.DataBind();
        Session["SalesmanDivPgIndex"] = dgDistributorDivSalesman.CurrentPageIndex;
        Session["SalesmanDivPgCount"] = dgDistributorDivSalesman.PageCount;
        Session["OldDataSet"] = dgDistributorDivSalesman.Items.Count;
        PageCount = Convert.ToInt32(Session["SalesmanDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /*
        * This function uses for ,when we click on the  SelectedRecord Button,
        *  the grid is filled again and shown on a page index that is still valid.
        */
    protected void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        //If select option from distributor,division and sales man
        if (ddlOption.SelectedValue == "Linked")
        {
            DataView dv;
            if (ddlDistributor.SelectedIndex == 0)
            {

                DistributorId = "";
            }
            else
            {
                DistributorId = ddlDistributor.SelectedValue;
            }
            if (ddlDivision.SelectedIndex == 0)
            {
                DivisionId = "";
            }
            else
            {
                DivisionId = ddlDivision.SelectedValue;
            }
            if (ddlSalesman.SelectedIndex == 0)
            {
                SalesmanId = "";
            }
            else
            {
                SalesmanId = ddlSalesman.SelectedValue;
            }

            dv = FillGrid(connectionString, DistributorId, DivisionId, SalesmanId, strLoginId, strAreaId, (string)Session["SelDevision"]);

            dgDistributorDivSalesman.DataSource = dv;
            // The total row count drives the page choice below.
            Session["SessiondsSELECT"] = dv.Table.Rows.Count;
        }
        else
        {
            DataView dv;
            if (ddlDistributor.SelectedIndex == 0)
            {

                DistributorId = "";
            }
            else
            {
                DistributorId = ddlDistributor.SelectedValue;
            }
            if (ddlDivision.SelectedIndex == 0)
            {
                DivisionId = "";
            }
            else
            {
                DivisionId = ddlDivision.SelectedValue;
            }
            if (ddlSalesman.SelectedIndex == 0)
            {
                SalesmanId = "";
            }
            else
            {
                SalesmanId = ddlSalesman.SelectedValue;
            }
            dv = FillGridUnlinked(connectionString, DistributorId, DivisionId, SalesmanId, (string)Session["UserId"], (string)Session["UserAreaID"]);

            dgDistributorDivSalesman.DataSource = dv;
            Session["SessiondsSELECT"] = dv.Table.Rows.Count;
        }
        // Convert.ToInt32 turns a missing session value into 0, so these work even before any
        // paging has happened.
        int RsSelect = Convert.ToInt32(Session["SessiondsSELECT"]);
        int PageIndex = Convert.ToInt32(Session["SalesmanDivPgIndex"]);
        // Session["RowCount"] is used as the number of rows per page; the 0 check below avoids a
        // division by zero.
        int GetRow = Convert.ToInt32(Session["RowCount"]);
        int PgCnt = Convert.ToInt32(Session["SalesmanDivPgCount"]);
        // SetPgCnt is the index of the last page; for example, a count of 5 gives index 4.
        int SetPgCnt = PgCnt - 1;
        int Getempty;
        if (GetRow == 0)
        {
            Getempty = 0;
        }
        else
        {
            // Getempty is 0 when the rows fill whole pages; for example, 40 rows at 10 per page
            // gives 0, and 43 rows gives 3.
            Getempty = RsSelect % GetRow;
        }
        int pgs = Convert.ToInt32(Session["Pages"]);

        // Fewer rows than one page means only page 0 exists.
        if (RsSelect < GetRow)
        {
            dgDistributorDivSalesman.CurrentPageIndex = 0;
            dgDistributorDivSalesman.DataBind();
        }
        else
        {

            // Any page before the last one still exists, so the stored index is kept.
            if (PageIndex < SetPgCnt)
            {
                dgDistributorDivSalesman.CurrentPageIndex = Convert.ToInt32(Session["SalesmanDivPgIndex"]);
                dgDistributorDivSalesman.DataBind();
            }
            else
            {
                // The last page is exactly full. If the index is 0, it is kept; otherwise the row
                // total is compared with Session["Pages"] to decide whether to stay or step back
                // one page.
                if (Getempty == 0)
                {



                    int dc = PageIndex - 1;
                    if (dc < 0)
                    {
                        dgDistributorDivSalesman.CurrentPageIndex = Convert.ToInt32(Session["SalesmanDivPgIndex"]);
                        dgDistributorDivSalesman.DataBind();
                    }
                    else
                    {
                        // Example: 5 pages, index 4, 10 rows per page, and 40 rows now.
                        // Session["Pages"] was 5 × 10 = 50, which is not 40, so the grid moves to
                        // index 3, because 40 rows fill only pages 0 to 3.
                        if (RsSelect == pgs)
                        {
                            dgDistributorDivSalesman.CurrentPageIndex = PageIndex;
                            dgDistributorDivSalesman.DataBind();
                            Session["SalesmanDivPgIndex"] = dgDistributorDivSalesman.CurrentPageIndex;
                        }
                        else
                        {
                            dgDistributorDivSalesman.CurrentPageIndex = PageIndex - 1;
                            dgDistributorDivSalesman.DataBind();
                            Session["SalesmanDivPgIndex"] = dgDistributorDivSalesman.CurrentPageIndex;
                        }


                    }
                }
                else
                {
                    // A partly filled last page still exists, so the stored index is used.
                    dgDistributorDivSalesman.CurrentPageIndex = Convert.ToInt32(Session["SalesmanDivPgIndex"]);
                    dgDistributorDivSalesman.DataBind();

                }



            }

        }
    }

    /*
        * This function resets the DropDownLists 
        *   and clears the grid. 
       */
    protected void btReset_Click1(object sender, System.EventArgs e)
    {
        ddlDistributor.SelectedIndex = 0;
        ddlDivision.SelectedIndex = 0;
        ddlSalesman.SelectedIndex = 0;
        ddlOption.SelectedIndex = 0;
        // Only the grid is cleared; Session["Data"] and Session["ds"] still hold the last search.
        dgDistributorDivSalesman.DataSource = null;
        dgDistributorDivSalesman.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }

    /*
       * This function fills the Grid with the linked records against search criteria,
       *  using the procedure prDistributiorDivision.
       */
    public DataView FillGrid(string connectionString, string Distributor, string Division, string Salesman, string UserId, string AreaId, string SelDevision)
    {

        // Returns null if an ODBC error occurs, and the caller binds that as an empty grid.
        DataView dv = null;
        OdbcConnection con = new OdbcConnection(connectionString);
        try
        {
            Session["ErrorLocation"] = "DistributorDivSalesman.cs, FillGrid Function";
            Session["ErrorPosition"] = "Before Creting Object of DataTable";
            DataTable dt = new DataTable();
            DataSet ds = new DataSet();
            Session["ErrorPosition"] = "Before Adding Column To DataTable";

            dt.Columns.Add(new DataColumn("DistributorName", typeof(string)));
            dt.Columns.Add(new DataColumn("ERPCode", typeof(string)));
            dt.Columns.Add(new DataColumn("Area", typeof(string)));
            dt.Columns.Add(new DataColumn("Branch", typeof(string)));
            dt.Columns.Add(new DataColumn("DivisionName", typeof(string)));
            dt.Columns.Add(new DataColumn("UserName", typeof(string)));
            dt.Columns.Add(new DataColumn("DistributorId", typeof(string)));
            dt.Columns.Add(new DataColumn("DivisionId", typeof(string)));
            dt.Columns.Add(new DataColumn("SalesmanId", typeof(string)));

            Session["ErrorPosition"] = "After Adding Column To DataTable";

            con.Open();
            Session["ErrorPosition"] = "Before executing stored procedure prDistributiorDivision";
            // ODBC binds the ? markers by position, not by name, so the order of the Add calls
            // below (UserId, Distributor, Salesman, Division, SelDevision) must match the
            // procedure's parameter order. The fixed final '1' selects linked rows;
            // FillGridUnlinked passes '0'.
            String mySql = "exec prDistributiorDivision ?,?,?,?,?,'1'";
            da = new OdbcDataAdapter(mySql, con);
            da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Distributor", Distributor ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Salesman", Salesman ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Division", Division ?? "");
            da.SelectCommand.Parameters.AddWithValue("@SelDevision", SelDevision ?? "");
            // A timeout of 0 makes the command wait with no time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            // The view is built from the first table the procedure returns.
            dv = new DataView(ds.Tables[0]);
            Session["ErrorPosition"] = "After DataView Sorting ";
            // Export_Click reads this DataSet, so each search replaces what the next export
            // writes.
            Session["ds"] = ds;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorDivSalesman.cs Class, FillGrid Function", ex.ToString());
        }
        finally
        {
            // The connection is closed in finally so it is released after both success and a
            // logged error.
            if (con.State == ConnectionState.Open)
                con.Close();
        }
        return dv;
    }

    /*
       * This function fills the Grid with the unlinked records against search criteria,
       *  using the procedure prDistributiorDivision.
       */
    public DataView FillGridUnlinked(string connectionString, string Distributor, string Division, string Salesman, string UserId, string AreaId)
    {

        DataView Mydv = null;
        DataTable myds = new DataTable();
        DataSet rs = new DataSet();
        OdbcConnection con = new OdbcConnection(connectionString);
        try
        {
            Session["ErrorLocation"] = "DistributorDivSalesman.cs, FillGridUnlinked Function";
            con.Open();
            string mySql = "";
            Session["ErrorPosition"] = "Before executing stored procedure prDistributiorDivision";
            // Four markers are bound in the order UserId, Distributor, Salesman, Division,
            // followed by an empty SelDevision and the unlinked flag '0'.
            mySql = "exec prDistributiorDivision ?,?,?,?,'','0'";
            da = new OdbcDataAdapter(mySql, con);
            da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Distributor", Distributor ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Salesman", Salesman ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Division", Division ?? "");
            da.SelectCommand.CommandTimeout = 0;
            // The rows go into a table named DistributorDivisionItem, which is read back by that
            // name.
            da.Fill(rs, "DistributorDivisionItem");
            Session["ErrorPosition"] = "After Filling DataSet For DistributorDivisionItem";
            myds = rs.Tables["DistributorDivisionItem"];
            // These columns are added as empty strings for every row. Columns.Add throws a
            // DuplicateNameException if the procedure already returned a column with one of these
            // names.
            myds.Columns.Add("Franchise");
            myds.Columns.Add("UserType");
            myds.Columns.Add("EmailId");
            myds.Columns.Add("UserName");
            myds.Columns.Add("SalesmanId");
            myds.Columns.Add("DivisionId");
            myds.Columns.Add("DivisionName");
            myds.Columns.Add("AutoDumpMailer");
            myds.Columns.Add("AutoNewPartyMailer");
            Session["ErrorPosition"] = "After Adding Column To DataTable";           
            
            // The view covers the procedure's columns plus the blank ones added above.
            Mydv = new DataView(myds);
            Session["ErrorPosition"] = "After DataView Sorting ";
            Session["ds"] = rs;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorDivSalesman.cs, FillGridUnlinked Function", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
                con.Close();
        }
        return Mydv;
    }

    protected void Export_Click(object sender, EventArgs e)
    {
        String strexcel = ""; string Path; string Open;
        // The file name is the session user name, a fixed text and a timestamp in yyyyMMMddhhmmss
        // format, with hh giving a 12-hour clock.
        Path = (string)Session["UserName"]+"_DistributorDivision_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        string fileName;
        
        // MapPath resolves the relative name against the page's folder, so the file is written
        // where the browser can fetch it by the same relative path.
        fileName = Server.MapPath(Path);

        // Any earlier file with the same name is deleted, because AppendText would otherwise add
        // to it.
        if (System.IO.File.Exists(fileName))
        {
            System.IO.File.Delete(fileName);
        }

        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);


        System.IO.StreamWriter excelDoc;

        // Working on a copy keeps the id columns in the session DataSet for later exports. For
        // unlinked results, the columns added in FillGridUnlinked make the DivisionId and
        // SalesmanId removals succeed, because Remove throws if a name is missing.
        DataSet ds1 = ((DataSet)Session["ds"]).Copy();
        ds1.Tables[0].Columns.Remove("distributorid");
        ds1.Tables[0].Columns.Remove("divisionid");
        ds1.Tables[0].Columns.Remove("SalesmanId");
        ds1.AcceptChanges();
        // Builds the export content from the company name in config, the heading for this page's
        // file name, and the trimmed DataSet.
        strexcel = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), "", "", "", ds1, true, true);

        //write data into file
        excelDoc = System.IO.File.AppendText(fileName);
        excelDoc.WriteLine(strexcel);
        excelDoc.Close();
        //code for convert an excelsheet to Excel format.
        Boolean flag = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (flag == true)
        {
            objGen.SaveAsExcel(fileName);
        }

        // Opens the file in a named window. The startup script is registered under the key
        // "clientScript" only if no script with that key is registered yet.
        Open = "<script language=JavaScript>window.open('" + Path + "','DistributorDivision','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(GetType(), "clientScript", Open);
        }
    }
    #endregion
}

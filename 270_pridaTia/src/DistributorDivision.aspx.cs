/*
 * Serves a page that lists how distributors, divisions and salesmen are linked, filtered by three
 * drop-downs and a Linked/Unlinked option, and exports the current result as a file. Page_Load
 * first checks the user's right to this URL against CONTROLMASTER and CONTROLACCESSRIGHTS and sets
 * isAccessDenied, which most event handlers check before doing any work. On a first load it then
 * fills the drop-downs through fillCombo. Search and btnSelectedRecord_Click choose FillGrid or
 * FillGridUnlinked, and both of these run the same stored procedure with a different Option value.
 * Results are kept in session: Session["Data"] holds the view that the navigator handlers rebind
 * for paging, Session["ds"] holds the dataset that Export_Click writes out, and several page index
 * and count keys feed the page-restoring logic.
 */
namespace pridaTia
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Data.Odbc;
    using System.Configuration;
    using Smile.net;


    public class DistributorDivision : System.Web.UI.Page
    {
        #region Controls
        protected UserControl_RedirectToLogin ucId;
        protected Label lblDistributor;
        protected DropDownList ddlDistributor;
        protected Label lblDivision;
        protected DropDownList ddlDivision;
        protected Label lblSalesman;
        protected DropDownList ddlSalesman;
        protected Label lblOption;
        protected DropDownList ddlOption;
        protected Button Export;
        protected Button btSearch;
        protected Button btReset;
        protected Button btnSelectedRecord;
        protected DataGrid dgDistributorDivSalesman;
        protected HtmlGenericControl DIV1;
        protected DataGridNavigator DataGridNavigator2;
        protected DataGridNavigator DataGridNavigator1;
        protected DataGridNavigator DataGridNavigator3;
        protected HtmlForm form1;
        #endregion

        /// <summary>
        /// Extra division filter built in fillCombo from Session["ItemClassificationCriteria"],
        /// prefixed with " and " and with double quotes turned into single quotes; an empty value
        /// means the division list is not narrowed.
        /// </summary>
        private string strDivision = "";
        OdbcCommand cm = new OdbcCommand();
        Export exp = new Export();
        GenClass objGen = new GenClass();
        /// <summary>
        /// User type read from usermaster on the first load; fillCombo compares it with "0" to
        /// choose the salesman query.
        /// </summary>
        private string type = string.Empty;


        /// <summary>
        /// Chooses the login page used when the rights check throws; a missing IsOktaLogin setting
        /// converts to false and selects DynamicLogin.html.
        /// </summary>
        private bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        #region Declarations
        /// <summary>
        /// These fields live for one request only, because ASP.NET creates a new page instance for
        /// each request; connectionString is reassigned in every Page_Load so that postback
        /// handlers can use it.
        /// </summary>
        string connectionString;
        string query;
        string DistributorId;
        string DivisionId;
        string SalesmanId;
        String strLoginId;
        String strAreaId;
        OdbcDataAdapter da;
        /// <summary>
        /// Scratch values for the navigator handlers; their product is stored as Session["Pages"].
        /// </summary>
        int Oldds;
        int PageCount;
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        #endregion

        /// <summary>
        /// Runs when the login-redirect user control initialises, which happens before Page_Load.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Set only when the rights check redirects to Menu.aspx. Response.Redirect with false does
        /// not end the request, so the rest of the page lifecycle and any postback event handler
        /// still run; they check this flag to stop early.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            #region URL Rights

            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string CurrentPath = Context.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                    conUrl.Open();

                // Returns a row only when the logged-in user has an access-rights entry for the
                // control registered under this page's URL.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // CONTROLMASTER.Url is matched with every slash removed. For example,
                // "/pridaTia/DistributorDivision.aspx" becomes
                // "pridaTiaDistributorDivision.aspx", so the stored value must include the
                // folder name without slashes.
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = CurrentPath.Replace("/", "");
                // Tells whether the URL is registered at all, whatever the user's rights are.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = CurrentPath.Replace("/", "");

                // Access is denied only when the URL is registered and the user has no right to
                // it, so a page missing from CONTROLMASTER is open to every logged-in user. For
                // example, a URL found in CONTROLMASTER with no CONTROLACCESSRIGHTS row for this
                // user leads to Menu.aspx.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    Response.Redirect("Menu.aspx", false);
                    // CompleteRequest skips the remaining pipeline events, so the redirect is sent
                    // without the abort exception that Response.Redirect with true raises.
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("DistributorDivision.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                if (_IsOktaLogin == true)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("DistributorDivision.aspx.cs :Page Load ", ex.ToString());
            }
            #endregion
            try
            {

                // Each button is disabled in the browser as soon as it is clicked and then posts
                // back through the generated postback reference, so a second click cannot submit
                // the same request again while the first is still running.
                btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
                btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());

                strLoginId = (string)Session["LoginId"];

                connectionString = ConfigurationManager.AppSettings["ConnectionString"];
                OdbcConnection myConnection1 = new OdbcConnection(connectionString);

                #region Get strAreaId
                // UserAreaID is read from session on every request and is passed to FillGrid on
                // the Linked path.
                strAreaId = (string)Session["UserAreaID"];
                #endregion


                #region FillCombo
                // The drop-downs are filled only on the first load; on postbacks their items and
                // selections come back through view state.
                if (!IsPostBack)
                {
                    lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
                    lblDivision.Text = objGen.getLabelName("DIVISION");
                    lblSalesman.Text = objGen.getLabelName("SALESMAN");

                    // ErrorLocation and ErrorPosition are session breadcrumbs that are updated as
                    // the work moves forward.
                    Session["ErrorLocation"] = "Error in DistrubutorDivision.aspx.cs :Page_Load()";
                    Session["ErrorPosition"] = "Before Fill Distributor DropDownList";

                    myConnection1.Open();
                    // The user's type decides which salesman list fillCombo builds.
                    cm = new OdbcCommand("select type from usermaster where id = ? ", myConnection1);
                    cm.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                    if (cm.ExecuteScalar() != null)
                        type = cm.ExecuteScalar().ToString();
                    myConnection1.Close();
                    Session["type"] = type;

                    fillCombo(type);

                    #region To Set Record Status
                    // The navigators and Export stay hidden until a search returns rows.
                    navigatorsetting(false);
                    #endregion
                }



                #endregion
            }

            catch (OdbcException err)
            {
                // Only ODBC errors are caught here. They are logged, and the page renders with
                // whatever had been filled before the error.
                exp.WriteToLog("DistributorDivision.aspx.cs :Page_Load()", err.ToString());
            }

        }

        #region To Set Record Status
        /// <summary>
        /// Shows or hides all three grid navigators and enables or disables Export together, so
        /// Export is offered only while a result is on screen.
        /// </summary>
        public void navigatorsetting(bool Value)
        {
            DataGridNavigator1.Visible = Value;
            DataGridNavigator2.Visible = Value;
            DataGridNavigator3.Visible = Value;
            this.Export.Enabled = Value;
        }
        #endregion

        #region Combo
        /// <summary>
        /// Fills the distributor, division and salesman lists and the fixed Linked/Unlinked options
        /// over one open connection. Each list gets a prompt item at index 0, which Search and
        /// btnSelectedRecord_Click read as "no filter".
        /// </summary>
        private void fillCombo(string usertype)
        {
            Session["ErrorLocation"] = "Error in DistributorDivision.aspx.cs :fillCombo()";
            Session["ErrorPosition"] = "Before delete FillDropDown";

            try
            {
                connectionString = ConfigurationManager.AppSettings["ConnectionString"];
                OdbcConnection myConnection1 = new OdbcConnection(connectionString);
                myConnection1.Open();

                // Distributors are limited to areas whose AreaParentId text contains one of the
                // user's mapped area ids, matched with LIKE and wildcards on both sides; DISTINCT
                // keeps one row for each id and label pair.
                query = "select distinct distributorid,RTRIM(DISTRIBUTOR) + ', ' + AREA as distributor from pdistributor where areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as a where AreaParentId like ('%' + a.UserAreaId + '%')) order by distributor";
                OdbcCommand myCommand1 = new OdbcCommand(query, myConnection1);
                myCommand1.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                DataSet myDataSet1 = new DataSet();
                da = new OdbcDataAdapter(myCommand1);
                // A timeout of 0 lets the query run with no time limit.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(myDataSet1);
                ddlDistributor.DataSource = myDataSet1;
                ddlDistributor.DataTextField = "distributor";
                ddlDistributor.DataValueField = "distributorId";
                ddlDistributor.DataBind();
                // The prompt item is inserted after DataBind, because binding replaces the whole
                // item list.
                ddlDistributor.Items.Insert(0, "Select Distributor");

                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    strDivision = " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                }
                // The query gains one AND placeholder only when criteria text is present, and the
                // parameter bound below matches that placeholder.
                query = "SELECT DISTINCT DIVISIONID as Id, DIVISION as Name FROM Pitem WHERE ISNULL(DIVISIONID, '') != '' AND ISNULL(DIVISION, '') != '' " +
                        (strDivision != "" ? "AND ? " : "") +
                        "ORDER BY Name";

                myCommand1 = new OdbcCommand(query, myConnection1);
                myCommand1.Parameters.Clear();
                if (strDivision != "")
                {
                    myCommand1.Parameters.Add(new OdbcParameter("strDivision", OdbcType.VarChar)).Value = strDivision;
                }
                myDataSet1 = new DataSet();
                da = new OdbcDataAdapter(myCommand1);
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(myDataSet1);
                ddlDivision.DataSource = myDataSet1;
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataValueField = "id";
                ddlDivision.DataBind();

                // The prompt reuses the label text without its last two characters, so a label of
                // "Division :" gives "Select Division". The label must have at least two
                // characters, or Substring throws.
                ddlDivision.Items.Insert(0, "Select " + lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)));

                Session["ErrorPosition"] = "Before Fill  Salesman DropDownList";

                // Type "0" sees every active user in the Selsalix Users group that
                // fnGetUserChildren returns for the login; any other type gets the same list
                // without users whose type id is 0.
                if (usertype == "0")
                {
                    query = "select name,id from usermaster where type in(select id from UserType where UserGroup = 'Selsalix Users') and IsActive = 1 And id in (select usercode from fnGetUserChildren (?)) ORDER BY Name";
                }
                else
                {
                    query = "select name,id from usermaster where type in(select id from UserType where UserGroup = 'Selsalix Users' and id != 0) and IsActive = 1 And id in (select usercode from fnGetUserChildren (?)) ORDER BY Name";
                }
                myCommand1 = new OdbcCommand(query, myConnection1);
                myCommand1.Parameters.Clear();

                myCommand1.Parameters.Add(new OdbcParameter("strLoginId", OdbcType.VarChar)).Value = strLoginId;
                myDataSet1 = new DataSet();
                da = new OdbcDataAdapter(myCommand1);
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(myDataSet1);
                ddlSalesman.DataSource = myDataSet1;
                ddlSalesman.DataTextField = "Name";
                ddlSalesman.DataValueField = "id";
                ddlSalesman.DataBind();
                ddlSalesman.Items.Insert(0, "Select " + lblSalesman.Text.Substring(0, (lblSalesman.Text.Length - 2)));

                // The options are added in this order, so Linked is index 0 and Unlinked is index
                // 1. Search relies on index 0 meaning Linked, while btnSelectedRecord_Click
                // compares the text.
                ddlOption.Items.Add("Linked");
                ddlOption.Items.Add("Unlinked");

                // Stores the default option, Linked, because it is the first item.
                Session["Option"] = ddlOption.SelectedValue;
            }
            catch (OdbcException err)
            {
                // A failing query leaves the later lists unfilled; the error is only logged.
                exp.WriteToLog("DistributorDivision.aspx.cs :fillCombo()", err.ToString());
            }
        }
        #endregion

        #region SearchClick
        /// <summary>
        /// Starts a new search on the first page and records the page index and page count in
        /// session for the paging and record handlers.
        /// </summary>
        protected void btSearch_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // The page index is reset before binding, so a page number from an earlier, larger
            // result is not applied to the new one.
            dgDistributorDivSalesman.CurrentPageIndex = 0;
            Session["Option"] = ddlOption.SelectedValue;
            Session["SalesmanDivPgIndex"] = 0;
            Search();
            // Read after Search has bound the grid, so it reflects the new result.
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

        /// <summary>
        /// Turns the three drop-downs into id filters, mapping the prompt at index 0 to an empty
        /// string, and binds the Linked or Unlinked result to the grid. The view is kept in
        /// Session["Data"] so that paging can rebind it without running another query.
        /// </summary>
        public void Search()
        {
            DataView dv = null;

            if (ddlOption.SelectedIndex == 0)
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

                // Linked path: FillGrid asks the procedure for Option "1" and also passes the item
                // type stored in Session["SelDevision"].
                dv = FillGrid(connectionString, DistributorId, DivisionId, SalesmanId, strLoginId, strAreaId, (string)Session["SelDevision"]);
                dgDistributorDivSalesman.DataSource = dv;
                dgDistributorDivSalesman.DataBind();
                Session["Data"] = dv;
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

                // Unlinked path: FillGridUnlinked asks for Option "0" and takes the user and area
                // from the session keys UserId and UserAreaID rather than from the page fields.
                dv = FillGridUnlinked(connectionString, DistributorId, DivisionId, SalesmanId, (string)Session["UserId"], (string)Session["UserAreaID"]);
                dgDistributorDivSalesman.DataSource = dv;
                dgDistributorDivSalesman.DataBind();
                Session["Data"] = dv;
            }

            // Items.Count counts the rows on the current grid page, so any non-empty page turns
            // the navigators and Export on.
            if (dgDistributorDivSalesman.Items.Count != 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }
        }
        #endregion

        #region Reset
        /// <summary>
        /// Clears every filter back to its prompt item, empties the grid, and hides the navigators,
        /// Export and the selected-record button.
        /// </summary>
        private void btReset_Click(object sender, System.EventArgs e)
        {
            ddlDistributor.SelectedIndex = 0;
            ddlDivision.SelectedIndex = 0;
            ddlSalesman.SelectedIndex = 0;
            ddlOption.SelectedIndex = 0;
            dgDistributorDivSalesman.DataSource = null;
            dgDistributorDivSalesman.DataBind();
            navigatorsetting(false);
            btnSelectedRecord.Visible = false;
        }
        #endregion

        #region Datagrid Navigatorsetting
        protected void DataGridNavigator3_Command1(object sender, CommandEventArgs e)
        {

        }

        /// <summary>
        /// Moves the grid to the page index carried in CommandArgument and rebinds the view from
        /// Session["Data"], so no new query runs. It then stores the page index, the page count,
        /// the rows shown on this page and the product of the last two in session. For example, 4
        /// pages with 25 rows on the shown page store Session["Pages"] = 100, which
        /// btnSelectedRecord_Click compares with the total row count.
        /// </summary>
        protected void DataGridNavigator2_Command1(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // CommandArgument must hold a boxed int; the cast throws for any other type.
            dgDistributorDivSalesman.CurrentPageIndex = (int)e.CommandArgument;
            dgDistributorDivSalesman.DataSource = (DataView)Session["Data"];
            dgDistributorDivSalesman.DataBind();

            Session["SalesmanDivPgIndex"] = dgDistributorDivSalesman.CurrentPageIndex;
            Session["SalesmanDivPgCount"] = dgDistributorDivSalesman.PageCount;
            Session["OldDataSet"] = dgDistributorDivSalesman.Items.Count;
            PageCount = Convert.ToInt32(Session["SalesmanDivPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }

        /// <summary>
        /// Same paging steps as DataGridNavigator2_Command1, followed by a log entry that names
        /// this handler.
        /// </summary>
        protected void DataGridNavigator3_Command2(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgDistributorDivSalesman.CurrentPageIndex = (int)e.CommandArgument;
            dgDistributorDivSalesman.DataSource = (DataView)Session["Data"];
            dgDistributorDivSalesman.DataBind();

            Session["SalesmanDivPgIndex"] = dgDistributorDivSalesman.CurrentPageIndex;
            Session["SalesmanDivPgCount"] = dgDistributorDivSalesman.PageCount;
            Session["OldDataSet"] = dgDistributorDivSalesman.Items.Count;
            PageCount = Convert.ToInt32(Session["SalesmanDivPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("DataGridNavigator3_Command2", "DataGridNavigator3_Command2");
        }

        /// <summary>
        /// Same paging steps as DataGridNavigator2_Command1, followed by a log entry that names
        /// this handler.
        /// </summary>
        protected void DataGridNavigator1_Command1(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgDistributorDivSalesman.CurrentPageIndex = (int)e.CommandArgument;
            dgDistributorDivSalesman.DataSource = (DataView)Session["Data"];
            dgDistributorDivSalesman.DataBind();

            Session["SalesmanDivPgIndex"] = dgDistributorDivSalesman.CurrentPageIndex;
            Session["SalesmanDivPgCount"] = dgDistributorDivSalesman.PageCount;
            Session["OldDataSet"] = dgDistributorDivSalesman.Items.Count;
            PageCount = Convert.ToInt32(Session["SalesmanDivPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("DataGridNavigator1_Command1", "DataGridNavigator1_Command1");

        }
        #endregion

        #region Datagrid Button
        /// <summary>
        /// Reruns the current search with the selected option and filters, then rebinds the grid
        /// while trying to stay on the page the user was viewing, based on the page values saved by
        /// the last search or page move.
        /// </summary>
        protected void btnSelectedRecord_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            DataView view;
            if (ddlOption.SelectedValue == "Linked")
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

                view = FillGrid(connectionString, DistributorId, DivisionId, SalesmanId, strLoginId, strAreaId, (string)Session["SelDevision"]);
                dgDistributorDivSalesman.DataSource = view;
                // Total row count of the fresh result, used below to decide whether the saved page
                // can still be shown.
                Session["SessiondsSELECT"] = view.Table.Rows.Count;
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

                view = FillGridUnlinked(connectionString, DistributorId, DivisionId, SalesmanId, (string)Session["UserId"], (string)Session["UserAreaID"]);
                dgDistributorDivSalesman.DataSource = view;
                Session["SessiondsSELECT"] = view.Table.Rows.Count;
            }

            // sum is the new total. PageIndex and pagecnt come from the last search or page move,
            // and Rowcnt comes from Session["RowCount"]. a is the remainder of sum divided by
            // Rowcnt, and 0 is used when Rowcnt is 0 so there is no division by zero.
            int sum = Convert.ToInt32(Session["SessiondsSELECT"]);
            int PageIndex = Convert.ToInt32(Session["SalesmanDivPgIndex"]);
            int Rowcnt = Convert.ToInt32(Session["RowCount"]);
            int pagecnt = Convert.ToInt32(Session["SalesmanDivPgCount"]);
            int LastPage = pagecnt - 1;
            int a;
            if (Rowcnt == 0)
            {
                a = 0;
            }
            else
            {
                a = sum % Rowcnt;
            }
            int Pages = Convert.ToInt32(Session["Pages"]);

            if (sum < Rowcnt)
            {
                // A total below Rowcnt always goes back to page 0.
                dgDistributorDivSalesman.CurrentPageIndex = 0;
                dgDistributorDivSalesman.DataBind();
            }
            else if (PageIndex < LastPage)
            {
                // Any page before the saved last page is kept as it was.
                dgDistributorDivSalesman.CurrentPageIndex = Convert.ToInt32(Session["SalesmanDivPgIndex"]);
                dgDistributorDivSalesman.DataBind();
            }
            else if (a == 0)
            {
                // Reached on the last saved page when the total is a whole multiple of Rowcnt.
                // Page 0 is kept. Otherwise the page is kept when the total still equals
                // Session["Pages"] and moved back by one when it does not. For example, with
                // Rowcnt 10, saved index 2 of 3 pages and Pages 30, a new total of 20 gives a = 0
                // and 20 != 30, so the grid shows index 1.
                int Pg = PageIndex - 1;
                if (Pg < 0)
                {
                    dgDistributorDivSalesman.CurrentPageIndex = Convert.ToInt32(Session["SalesmanDivPgIndex"]);
                    dgDistributorDivSalesman.DataBind();
                }
                else
                {
                    if (sum == Pages)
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
                // Last saved page with a total that is not a multiple of Rowcnt: the saved index
                // is kept.
                dgDistributorDivSalesman.CurrentPageIndex = Convert.ToInt32(Session["SalesmanDivPgIndex"]);
                dgDistributorDivSalesman.DataBind();
            }


        }
        #endregion

        #region ResetClick
        /// <summary>
        /// Same reset as btReset_Click, but it first stops when isAccessDenied is set.
        /// </summary>
        protected void btReset_Click1(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            ddlDistributor.SelectedIndex = 0;
            ddlDivision.SelectedIndex = 0;
            ddlSalesman.SelectedIndex = 0;
            ddlOption.SelectedIndex = 0;
            dgDistributorDivSalesman.DataSource = null;
            dgDistributorDivSalesman.DataBind();
            navigatorsetting(false);
            btnSelectedRecord.Visible = false;
        }
        #endregion

        #region FillGridMethod
        /// <summary>
        /// Runs prDistributiorDivision with Option "1" for linked records and returns a view over
        /// its first result table, or null after an ODBC error. The whole dataset is also stored in
        /// Session["ds"] for Export_Click.
        /// </summary>
        public DataView FillGrid(String connectionString, string Distributor, string Division, string Salesman, String UserId, String AreaId, string SelDevision)
        {
            DataView dv = null;
            OdbcConnection myConnection = new OdbcConnection(connectionString);
            try
            {
                #region Datatable
                Session["ErrorLocation"] = "DistributorDivSalesman.cs, FillGrid Function";
                Session["ErrorPosition"] = "Before Creting Object of DataTable";
                DataTable myDataTable = new DataTable();
                DataSet ds = new DataSet();

                Session["ErrorPosition"] = "Before Adding Column To DataTable";
                myDataTable.Columns.Add(new DataColumn("DistributorName", typeof(string)));
                myDataTable.Columns.Add(new DataColumn("ERPCode", typeof(string)));
                myDataTable.Columns.Add(new DataColumn("Area", typeof(string)));
                myDataTable.Columns.Add(new DataColumn("Branch", typeof(string)));
                myDataTable.Columns.Add(new DataColumn("DivisionName", typeof(string)));
                myDataTable.Columns.Add(new DataColumn("UserName", typeof(string)));
                myDataTable.Columns.Add(new DataColumn("DistributorId", typeof(string)));
                myDataTable.Columns.Add(new DataColumn("DivisionId", typeof(string)));
                myDataTable.Columns.Add(new DataColumn("SalesmanId", typeof(string)));
                Session["ErrorPosition"] = "After Adding Column To DataTable";
                #endregion

                myConnection.Open();
                Session["ErrorPosition"] = "Before executing stored procedure prDistributiorDivision";
                // ODBC binds ? placeholders by position, not by name, so the parameters below must
                // be added in the order the placeholders appear: UserId, DistributorId,
                // ExecutiveId, DivisionId, ItemTypeId, Option.
                query = "exec prDistributiorDivision @UserId=?,@DistributorId=?, @ExecutiveId=? , @DivisionId=?, @ItemTypeId=? ,@Option=?";
                OdbcCommand cmd = new OdbcCommand();
                cmd.Connection = myConnection;
                cmd.CommandText = query;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId;
                // Search passes empty strings for filters left at their prompt item, and those
                // strings are sent to the procedure unchanged.
                cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = Distributor;
                cmd.Parameters.Add(new OdbcParameter("ExecutiveId", OdbcType.VarChar)).Value = Salesman;
                cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = Division;
                cmd.Parameters.Add(new OdbcParameter("ItemTypeId", OdbcType.VarChar)).Value = SelDevision;
                cmd.Parameters.Add(new OdbcParameter("Option", OdbcType.VarChar)).Value = "1";
                da = new OdbcDataAdapter(cmd);
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds);
                // Only the first table of the procedure's result is shown in the grid.
                dv = new DataView(ds.Tables[0]);
                Session["ErrorPosition"] = "After DataView Sorting ";
                Session["ds"] = ds;

            }
            catch (OdbcException err)
            {
                exp.WriteToLog("DistributorDivSalesman.cs Class, FillGrid Function", err.ToString());
            }
            finally
            {
                // The connection is closed whether the fill succeeded or threw.
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }

            return dv;
        }
        #endregion

        #region NewFillGridMethod

        /// <summary>
        /// Runs the same procedure with Option "0" and an empty item type for unlinked records,
        /// names the result table DistributorDivisionItem, and returns a view over it, or null
        /// after an ODBC error.
        /// </summary>
        public DataView FillGridUnlinked(String connectionString, string Distributor, string Division, string Salesman, String UserId, String AreaId)
        {
            DataTable myDataTable;
            DataSet myDataSet = new DataSet();
            DataView myDataView = null;
            OdbcConnection myConnection = new OdbcConnection(connectionString);
            try
            {
                Session["ErrorLocation"] = "DistributorDivSalesman.cs, FillGridUnlinked Function";

                myConnection.Open();

                #region Query

                query = "";


                #endregion
                Session["ErrorPosition"] = "Before executing stored procedure prDistributiorDivision";
                query = "exec prDistributiorDivision @UserId=?,@DistributorId=?, @ExecutiveId=? , @DivisionId=?, @ItemTypeId=? ,@Option=?";
                OdbcCommand cmd = new OdbcCommand();
                cmd.Connection = myConnection;
                cmd.CommandText = query;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId;
                cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = Distributor;
                cmd.Parameters.Add(new OdbcParameter("ExecutiveId", OdbcType.VarChar)).Value = Salesman;
                cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = Division;
                cmd.Parameters.Add(new OdbcParameter("ItemTypeId", OdbcType.VarChar)).Value = string.Empty;
                cmd.Parameters.Add(new OdbcParameter("Option", OdbcType.VarChar)).Value = "0";
                da = new OdbcDataAdapter(cmd);
                da.SelectCommand.CommandTimeout = 0;
                // Naming the table lets the lookup below find it by name instead of by position.
                da.Fill(myDataSet, "DistributorDivisionItem");

                Session["ErrorPosition"] = "After Filling DataSet For DistributorDivisionItem";
                myDataTable = myDataSet.Tables["DistributorDivisionItem"];
                // These nine columns are added with no values, so every row holds DBNull in them.
                // If the procedure already returns a column with one of these names, Add throws a
                // DuplicateNameException.
                myDataTable.Columns.Add("Franchise");
                myDataTable.Columns.Add("UserType");
                myDataTable.Columns.Add("EmailId");
                myDataTable.Columns.Add("UserName");
                myDataTable.Columns.Add("SalesmanId");
                myDataTable.Columns.Add("DivisionId");
                myDataTable.Columns.Add("DivisionName");
                myDataTable.Columns.Add("AutoDumpMailer");
                myDataTable.Columns.Add("AutoNewPartyMailer");
                Session["ErrorPosition"] = "After Adding Column To DataTable";

                myDataView = new DataView(myDataTable);
                Session["ErrorPosition"] = "After DataView Sorting ";
                // Session["ds"] is overwritten by whichever of the two fill methods ran last, so
                // Export_Click writes the latest result.
                Session["ds"] = myDataSet;
            }
            catch (OdbcException err)
            {
                exp.WriteToLog("DistributorDivSalesman.cs, FillGridUnlinked Function", err.ToString());
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }

            return myDataView;
        }

        #endregion

        /// <summary>
        /// Writes the last search result to a file in the page's folder and opens that file in a
        /// new browser window.
        /// </summary>
        protected void Export_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            string strHeader = "";
            string strFileName = string.Empty;
            string strFile = string.Empty;
            string strJavaScript = string.Empty;

            #region Export

            // The name joins the session user name, the page name and a yyyyMMMddhhmmss timestamp
            // with invariant month abbreviations. Two exports by the same user in the same second
            // therefore share a name, which is why any existing file is deleted first.
            strFileName = (string)Session["UserName"] + "_DistributorDivision_" + System.DateTime.Now.ToString("yyyyMMMddhhmmss", System.Globalization.CultureInfo.InvariantCulture) + ".xls";
            strFile = Server.MapPath(strFileName);
            if (System.IO.File.Exists(strFile))
            {
                System.IO.File.Delete(strFile);
            }

            // Session["ds"] holds the dataset from the last FillGrid or FillGridUnlinked call;
            // Export is enabled only after a search has shown rows.
            DataSet dsExcel = (DataSet)Session["ds"];
            DataTable dt = dsExcel.Tables[0];
            // The id columns are removed from the session dataset itself, so each check covers a
            // repeat export of the same result, where the columns are already gone.
            if (dt.Columns.Contains("distributorid"))
            {
                dt.Columns.Remove("distributorid");
            }
            if (dt.Columns.Contains("divisionid"))
            {
                dt.Columns.Remove("divisionid");
            }
            if (dt.Columns.Contains("SalesmanId"))
            {
                dt.Columns.Remove("SalesmanId");
            }
            dsExcel.AcceptChanges();
            // Export_Master_Excel returns the whole file content, with the company name and page
            // heading, as one string, which is then appended to the newly created file.
            strHeader = exp.Export_Master_Excel(ConfigurationManager.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), "", "", "", dsExcel, true, true);
            System.IO.StreamWriter writer = System.IO.File.AppendText(strFile);
            writer.WriteLine(strHeader);
            writer.Close();

            // Session["IsExcel"] must be set, because ToString is called on it; when it is true,
            // the written file is passed to SaveAsExcel.
            Boolean blnIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (blnIsExcel)
            {
                objGen.SaveAsExcel(strFile);
            }

            #endregion

            // The relative file name resolves in the page's folder, which matches where
            // Server.MapPath placed the file.
            strJavaScript = "<script language=JavaScript>window.open('" + strFileName + "','DistributorDivision','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The script is registered only once for the key clientScript, so the window opens
            // once per export.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", strJavaScript);
            }
        }
    }
}

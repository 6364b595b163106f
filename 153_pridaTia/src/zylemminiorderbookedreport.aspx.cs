/*
 * Serves a filterable sales report page. Page_Load checks the user's right to this page's URL,
 * then on first load fills the executive and branch lists and sets the current month as the date
 * range. Report and filter changes reload the dependent lists. Go passes every filter to
 * pr_SelrarenOrderBookedReport, where the report number chooses the output, and BindGridData shows
 * the first table and caches the DataSet in Session. Paging, Excel export and favourites reuse
 * that Session and ViewState data, so Go must run first. Handlers share the cmd and ds fields,
 * replacing them before use, and return early once isAccessDenied is set.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Drawing;
using System.IO;
using Smile.net;
using System.Data.Odbc;
using System.Web.Services;
namespace pridaTia
{
    /// <summary>
    /// Code-behind for the report page. An instance lives for one request only, so plain fields
    /// such as strLoginId, strUseAreaID and ds start fresh on every postback. Anything that must
    /// survive between requests is kept in Session (login id, report data, timestamps) or in
    /// ViewState (report name, criteria, column count).
    /// </summary>
    public class SelsalixMiniOrderBookedReport : System.Web.UI.Page
    {
        /// <summary>
        /// ASP.NET matches these protected control fields to the page's server controls with the
        /// same ID when the page is built. Renaming a field breaks that link unless the control's
        /// ID changes with it, and the handlers below then read null.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected UserControl_RedirectToLogin ucId;
        protected ScriptManager ScriptManager1;
        protected Label lblLoginUserName;
        protected Label lblManagerName;
        protected Label lblReport;
        protected DropDownList ddlReport;
        protected Label lblBranch;
        protected DropDownList ddlBranch;
        protected Label lblExecutive;
        protected DropDownList ddlExecutive;
        protected Label lblRoute;
        protected DropDownList ddlRoute;
        protected Label lblDistributor;
        protected DropDownList ddlDistributor;
        protected Label lblDate;
        protected TextBox txtFromDate;
        protected AjaxControlToolkit.CalendarExtender CalendarExtenderFrom;
        protected Label lblToDate;
        protected TextBox txtToDate;
        protected AjaxControlToolkit.CalendarExtender CalendarExtenderTo;
        protected Label lblDivision;
        protected DropDownList ddlDivision;
        protected Label lblBrand;
        protected DropDownList ddlBrand;
        protected System.Web.UI.HtmlControls.HtmlGenericControl SalesDiv1;
        protected Label lblItemGrp;
        protected DropDownList ddlItemGroup;
        protected System.Web.UI.HtmlControls.HtmlGenericControl SalesDiv2;
        protected Label lblQc;
        protected DropDownList ddlQuantityC;
        protected Button btnGo;
        protected Button btReset;
        protected Button btnExcel;
        protected LinkButton lnkBtnFavoutrite;
        protected Label lblError;
        protected DataGrid dgReport;
        protected DataGridNavigator dgLeftNav;
        protected DataGridNavigator dgCenterNav;
        protected DataGridNavigator dgRightNav;
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        GenClass objGen = new GenClass();
        /// <summary>
        /// Used throughout for WriteToLog calls with the page and method name as the first
        /// argument. btnExcel_Click replaces it with a fresh instance before asking it to build the
        /// sheet text.
        /// </summary>
        Export exp = new Export();
        /// <summary>
        /// Read once when the page object is constructed, before any event handler runs. If the
        /// ConnectionString setting is absent, ToString throws here and the page cannot be created.
        /// Page_Load's access check reads the same setting directly rather than through this field.
        /// </summary>
        string strConnection = ConfigurationManager.AppSettings["ConnectionString"].ToString();
        string strQuery = "";
        /// <summary>
        /// Human-readable summary of the chosen filters, built in btnGo_Click and saved to
        /// ViewState["Criteria"]. btnExcel_Click turns it into the 'Generated for' line of the
        /// export header.
        /// </summary>
        string strCriteria = string.Empty;
        /// <summary>
        /// Report number taken from ddlReport's selected value. btnGo_Click and
        /// ddlReport_SelectedIndexChanged branch on it as a string, so the values compared must
        /// match the list values exactly, e.g. "1" and not "01".
        /// </summary>
        string strReportNo = string.Empty;
        string strReportName = string.Empty;
        /// <summary>
        /// Suffix made of the session's UserId and a time stamp. btnGo_Click stores it in
        /// Session["dtTimeStamp"] and uses it in two Session keys, and lnkBtnFavoutrite_Click reads
        /// it back to pass as the ID of the saved selection.
        /// </summary>
        string dtTimeStamp = string.Empty;
        /// <summary>
        /// Area of the user whose data is listed, read from UserMaster.AreaId. The distributor
        /// queries wrap it in '%' for a LIKE match, so it must be looked up earlier in the same
        /// request, because the field is not kept between postbacks.
        /// </summary>
        string strUseAreaID = string.Empty;
        /// <summary>
        /// Holds the DataSet read back from Session["ReportData"] by the paging handlers before
        /// they rebind the grid.
        /// </summary>
        DataSet dsReport = new DataSet();
        string userid = string.Empty;
        string username = string.Empty;
        /// <summary>
        /// User id that scopes every list and report query. It comes from Session["LoginId"], or,
        /// when the userid/password query-string keys are present, from the usermaster row matching
        /// them. In that case Session["LoginId"] is overwritten with the result.
        /// </summary>
        string strLoginId;
        /// <summary>
        /// Shared command and result set, reassigned by the handlers and helpers below before each
        /// use. Page_Load depends on the order in which tables are added to ds, because it binds
        /// ddlBranch to a table by index.
        /// </summary>
        OdbcCommand cmd = new OdbcCommand();
        DataSet ds = new DataSet();
        /// <summary>
        /// Convert.ToBoolean returns false for a null string, so when the IsOktaLogin setting is
        /// absent, failures fall back to DynamicLogin.html. A value that is present but not a
        /// boolean text throws while the page is constructed.
        /// </summary>
        bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        /// <summary>
        /// conUrl and cmdUrl serve only the access check at the start of Page_Load. They are
        /// created there on every request and closed before it continues.
        /// </summary>
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        OdbcCommand cm;

        /// <summary>
        /// Handles the Init event of the ucId control. ASP.NET raises child control Init before the
        /// page's Load, so ucId.Redirect runs before the URL access check in Page_Load.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();

        }

        /// <summary>
        /// Separate from strQuery despite the similar name. Both fields are used as scratch SQL
        /// text, and a method may assign either one before building a command.
        /// </summary>
        string StrQuery = string.Empty;
        /// <summary>
        /// Column count of the cached report's first table. The paging handlers set it and copy it
        /// to Session["ColNo"].
        /// </summary>
        int Colno;

        #region Page Load

        /// <summary>
        /// Set by Page_Load when the URL is registered but the user has no access right.
        /// Response.Redirect with false plus CompleteRequest does not stop the page's own event
        /// processing, so postback handlers would still run after Page_Load. Each of them returns
        /// at once when this flag is true.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Runs on every request in a fixed order: the URL access check, then enabling of the Excel
        /// and favourite buttons, then, only on the first GET, the caption lookup and the filling
        /// of the executive and branch lists with the default date range.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath is the virtual path of the requested page. Every slash is removed
                // before the value is matched against CONTROLMASTER.Url, so '/app/page.aspx' is
                // looked up as 'apppage.aspx' and a page at the site root, '/page.aspx', as
                // 'page.aspx'.
                string Url = System.Web.HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only when CONTROLACCESSRIGHTS links the session's LoginId to the
                // first CONTROLMASTER entry whose Url matches. The two ? markers are bound by
                // position in the order the parameters are added below: UserId first, then Url.
                string cmString = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(cmString, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = Url.Replace("/", "");
                // Second lookup, used only when the first one finds nothing. It tells apart a page
                // registered in CONTROLMASTER, which requires a right, from a page that is not
                // registered at all.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = Url.Replace("/", "");
                // Access is refused only when the user has no right AND the URL exists in
                // CONTROLMASTER. For a page URL absent from CONTROLMASTER both lookups return
                // null, and the page loads normally for any logged-in user.
                if (cm.ExecuteScalar() == null)
                {
                    if (cmdUrl.ExecuteScalar() != null)
                    {
                        // Passing false avoids the ThreadAbortException that Response.End raises.
                        // CompleteRequest then skips the remaining pipeline events, and
                        // isAccessDenied stops the postback handlers from working in the meantime.
                        // The connection is closed here because the method returns early.
                        Response.Redirect("Menu.aspx", false);
                        this.Context.ApplicationInstance.CompleteRequest();
                        isAccessDenied = true;
                        conUrl.Close();
                        return;
                    }
                }
                conUrl.Close();
                exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :Page Load ", "");
            }
            catch (Exception Ex)
            {
                // Any exception in the check, such as a failed connection or query, sends the user
                // to DefaultOkta.aspx or DynamicLogin.html, depending on the IsOktaLogin setting
                // read when the page was constructed.
                if (_IsOktaLogin == true)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :Page Load ", Ex.ToString());
            }
            // Read again for every request because instance fields start empty on each postback.
            // The event handlers that run after Page_Load use this value.
            strLoginId = (string)Session["LoginId"];
            // A DataGrid does not keep its DataSource between requests, so here it is normally
            // unset and Excel export and favourites start disabled. BindGridData and the paging
            // handlers enable both buttons again after they bind data.
            if (dgReport.DataSource != null)
            {
                btnExcel.Enabled = true;
                lnkBtnFavoutrite.Enabled = true;
            }
            else
            {
                btnExcel.Enabled = false;
                lnkBtnFavoutrite.Enabled = false;
            }
            // First GET only. On postbacks the dropdowns keep their items and selections through
            // view state, so refilling them here would reset the user's choices.
            if (!IsPostBack)
            {
                string managerLabel = string.Empty;
                strLoginId = (string)Session["LoginId"];
                OdbcConnection con = new OdbcConnection(strConnection);
                string id = "SALESMAN";
                con.Open();
                // The executive list's caption is read from reportcontrolmaster under the control
                // id SALESMAN. When no row or a NULL comes back, managerLabel stays empty and the
                // label keeps its declared text.
                StrQuery = "select controlname from reportcontrolmaster  where controlid=?";
                cmd = new OdbcCommand(StrQuery, con);
                cmd.Parameters.Add(new OdbcParameter("controlid", OdbcType.VarChar)).Value = id;
                cmd.CommandTimeout = 0;
                object objmanagerLabel = cmd.ExecuteScalar();
                if (objmanagerLabel != null && !(objmanagerLabel is DBNull))
                {
                    managerLabel = objmanagerLabel.ToString();
                }
                userid = (string)Session["LoginId"];
                username = (string)Session["UserName"];
                exp.WriteToLog("userid", userid);
                exp.WriteToLog("username", username);



                if (managerLabel.Length > 0)
                {
                    // Capitalises only the first character, lowercases the rest and appends ' :'.
                    // A stored caption 'AREA MANAGER' becomes 'Area manager :'. Later code strips
                    // these last two characters to build the 'Select ...' prompt, so the suffix
                    // must stay two characters long.
                    lblExecutive.Text = char.ToUpper(managerLabel[0]) + managerLabel.Substring(1).ToLower() + " :";
                }
                // The 'Select' prompt for branches drops the last two characters of this text, the
                // same trim used for the executive caption, so the returned label is expected to
                // end in a two-character suffix such as ' :'.
                lblBranch.Text = objGen.getLabelName("BRANCH");

                #region User Id & Password

                // Either key being present switches to query-string login.
                // ddlReport_SelectedIndexChanged needs both keys instead. The userid and the value
                // PasswordPolicyHelper.MD5Hash returns for the password are compared with
                // usermaster.login and usermaster.password. If no row matches, strLoginId keeps
                // the session value, and Session["LoginId"] is rewritten with whichever id
                // results.
                if ((Request.QueryString.AllKeys.Contains("userid")) || (Request.QueryString.AllKeys.Contains("password")))
                {
                    StrQuery = "select id from usermaster where login= ? and password= ? ";
                    cmd = new OdbcCommand(StrQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("login", OdbcType.VarChar)).Value = Request.QueryString["userid"];
                    cmd.Parameters.Add(new OdbcParameter("password", OdbcType.VarChar)).Value = PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"]);
                    cmd.CommandTimeout = 0;

                    object strresult = cmd.ExecuteScalar();
                    if (strresult != null && !(strresult is DBNull))
                    {
                        strLoginId = strresult.ToString();
                    }

                    Session["LoginId"] = strLoginId;               

                    // Fills strUseAreaID for this request with the AreaId of the login just
                    // resolved. A NULL or missing row leaves it empty.
                    StrQuery = "select AreaId from UserMaster where id= ?";
                    cmd = new OdbcCommand(StrQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                    cmd.CommandTimeout = 0;
                    object objAreaID = cmd.ExecuteScalar();
                    if (objAreaID != null && !(objAreaID is DBNull))
                    {
                        strUseAreaID = objAreaID.ToString();
                    }
                    // Executives are users of type '2' among those returned by fnGetUserChildren
                    // for the login id, with blank names and ids excluded, ordered by name. The
                    // command is only prepared here; the adapter after the if/else executes it, so
                    // both branches must leave cmd holding this query.
                    strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren (?)) and name<>'' and  id<>'' order by name";
                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
                }
                else
                {
                    // Session path: the login id already read from Session is used as is. Only its
                    // area is looked up before the same executive query is prepared.
                    strQuery = "select AreaId from UserMaster where id = ? ";
                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                    cmd.CommandTimeout = 0;

                    object objresult3 = cmd.ExecuteScalar();
                    if (objresult3 != null && !(objresult3 is DBNull))
                    {
                        strUseAreaID = objresult3.ToString();
                    }
                    Session["LoginId"] = strLoginId;
                    strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren (?)) and name<>'' and  id<>'' order by name";
                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
                }
                // The first Fill into the still empty page-level DataSet creates table 0, named
                // SalesmanTbl. Binding the whole DataSet to ddlExecutive with no DataMember uses
                // that first table.
                OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                da.Fill(ds, "SalesmanTbl");

                ddlExecutive.DataSource = ds;
                ddlExecutive.DataTextField = "name";
                ddlExecutive.DataValueField = "id";
                ddlExecutive.DataBind();
                // Inserted after DataBind so the prompt stays at index 0. Items.Insert with a
                // string gives the item equal text and value, so the handlers test SelectedIndex >
                // 0 rather than reading the value. With the caption 'Area manager :' the prompt
                // reads 'Select Area manager'.
                ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, (lblExecutive.Text.Length - 2)));
                ddlExecutive.SelectedIndex = 0;

                #endregion

                #region Distributor State + ID With Query String



                // Reads the level name whose SeqNo equals the Name stored under the settings id
                // 'pdistributorstate'. The result with 'ID' appended is only written to the log.
                string str = "select Levelname from arealevelsequence where SeqNo=(select Name from settings where id='pdistributorstate')";

                string strState = objGen.ReturnScaler(strConnection, str);

                string strid = strState + "ID";
                exp.WriteToLog("strid", strid);
                #endregion

                // Distinct branches of the users returned by fnGetUserChildren for the login id.
                // The aliases id and Name match the DataValueField and DataTextField set on
                // ddlBranch below.
                str = "select distinct BranchId as id,Branch as Name from puser where UserId in (select usercode from fnGetUserChildren (?)) order by Branch";
                cmd = new OdbcCommand(str, con);
                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
                cmd.CommandTimeout = 0;
                da = new OdbcDataAdapter();
                da.SelectCommand = cmd;
                // This Fill gives no table name, and the DataSet already holds SalesmanTbl, so the
                // result becomes table 1, named 'Table'. ddlBranch binds Tables[1] explicitly for
                // that reason; swapping the two fills would swap the indexes and bind the wrong
                // list.
                da.Fill(ds);

                ddlBranch.DataSource = ds.Tables[1];
                ddlBranch.DataTextField = "Name";
                ddlBranch.DataValueField = "id";
                ddlBranch.DataBind();
                ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, (lblBranch.Text.Length - 2)));
                ddlExecutive.SelectedIndex = 0;

                // Sets the default date range to the current month. The navigators stay hidden
                // until a report with rows is bound.
                setDate();

                navigatorSetting(false);

            }

            #endregion
        }

        #region Go Event

        /// <summary>
        /// Builds the report. It reads the selected report value, collects filter values, a
        /// criteria caption and a 'Key:value' selection string, then executes the stored procedure
        /// for the matching report number and passes the result to BindGridData. Report values
        /// outside 1–5 and 7–13 only set an error message. Exceptions are logged rather than shown,
        /// and finally closes the connection.
        /// </summary>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            OdbcConnection con = null;
            try
            {
                string viewerStateUI = string.Empty;
                ds = new DataSet();
                // ddlReport items carry the report number as their value and the display name as
                // their text. The value drives the branches below; the text is kept for the
                // export.
                strReportNo = ddlReport.SelectedValue.ToString();
                strReportName = ddlReport.SelectedItem.Text.ToString();

                //for excel Header and Footer - start
                Session["strReportNo"] = strReportNo;
                Session["strReportName"] = strReportName;
                // Stored before the spaces are removed below, so ViewState keeps the display name
                // with its spaces. btnExcel_Click uses it in both the file name and the sheet
                // header.
                this.ViewState["ReportName"] = strReportName;

                // Every filter starts as an empty string and keeps that value when its control is
                // unset or unused by the chosen report. The stored procedure therefore receives ''
                // rather than NULL for such filters.
                string strbranch = string.Empty;
                string UserId = string.Empty;
                string SalesmanId = string.Empty;
                string ItemId = string.Empty;
                string customerId = string.Empty;
                string RouteId = string.Empty;
                string DistributorId = string.Empty;
                string DivisionId = string.Empty;
                string BrandId = string.Empty;
                string ItemClassId = string.Empty;
                string ItemGroupId = string.Empty;

                con = new OdbcConnection(strConnection);
                con.Open();

                strReportName = strReportName.Replace(" ", "");
                UserId = (string)Session["LoginId"];

                // Index 0 is the inserted 'Select' prompt, so only a real branch contributes its
                // value. The caption concatenates the label text with the ListItem, whose ToString
                // returns its text: label 'Branch :' with item 'North' gives ' For Branch :North'.
                if (ddlBranch.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblBranch.Text + ddlBranch.SelectedItem;
                    strbranch += ddlBranch.SelectedValue;
                }
                else
                {
                    strCriteria = " For All " + lblBranch.Text;
                }
                if (strReportNo == "1")
                {
                    // Each key is appended as ' Name:value'. For user U1 with no executive chosen,
                    // the result starts 'LoginUserID:U1 SalesmanId: ItemId: CustomerID:' and ends
                    // ' ReportId:1'. After the branches it is saved under Session["selection" +
                    // timestamp].
                    viewerStateUI = "LoginUserID:" + UserId;
                    if (ddlExecutive.SelectedIndex > 0)
                    {
                        strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                        viewerStateUI = viewerStateUI + " SalesmanId:" + ddlExecutive.SelectedValue;
                        SalesmanId += ddlExecutive.SelectedValue;
                    }
                    else
                    {
                        strCriteria = " For All " + lblExecutive.Text;
                        viewerStateUI = viewerStateUI + " SalesmanId:";
                    }
                    viewerStateUI = viewerStateUI + " ItemId:" + ItemId;
                    viewerStateUI = viewerStateUI + " CustomerID:" + customerId;
                    viewerStateUI = viewerStateUI + " RouteId:" + RouteId;
                    viewerStateUI = viewerStateUI + " DivisionId:" + DivisionId;
                    viewerStateUI = viewerStateUI + " BrandId:" + BrandId;
                    viewerStateUI = viewerStateUI + " ItemClassId:" + ItemClassId;
                    viewerStateUI = viewerStateUI + " ItemGroupId:" + ItemGroupId;
                    viewerStateUI = viewerStateUI + " FromDate:" + txtFromDate.Text;
                    viewerStateUI = viewerStateUI + " ToDate:" + txtToDate.Text;
                    viewerStateUI = viewerStateUI + " DistributorId:";
                    viewerStateUI = viewerStateUI + " BranchId:";
                    viewerStateUI = viewerStateUI + " ReportId:" + strReportNo;


                    // Every report branch executes this same EXEC text. ODBC binds the fifteen ?
                    // markers strictly by position, so the Parameters.Add calls must follow the
                    // order LoginUserID, SalesmanId, ItemId … BranchId, ReportId, UOM exactly. The
                    // OdbcParameter names serve only as labels.
                    strQuery = "EXEC [pr_SelrarenOrderBookedReport] @LoginUserID = ?, @SalesmanId = ?,@ItemId = ?,@CustomerID = ?,@RouteId = ?,@DivisionId = ?,@BrandId = ?,@ItemClassId = ?,@ItemGroupId = ?,@FromDate = ?,@ToDate = ?,@DistributorId = ?, @BranchId = ? , @ReportId = ?,@UOM = ?  ";

                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("LoginUserID", OdbcType.VarChar)).Value = UserId;
                    cmd.Parameters.Add(new OdbcParameter("SalesmanId", OdbcType.VarChar)).Value = SalesmanId;
                    cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = ItemId;
                    cmd.Parameters.Add(new OdbcParameter("CustomerID", OdbcType.VarChar)).Value = customerId;
                    cmd.Parameters.Add(new OdbcParameter("RouteId", OdbcType.VarChar)).Value = RouteId;
                    cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = DivisionId;
                    cmd.Parameters.Add(new OdbcParameter("BrandId", OdbcType.VarChar)).Value = BrandId;
                    cmd.Parameters.Add(new OdbcParameter("ItemClassId", OdbcType.VarChar)).Value = ItemClassId;
                    cmd.Parameters.Add(new OdbcParameter("ItemGroupId", OdbcType.VarChar)).Value = ItemGroupId;
                    // The dates are sent as the raw text of the two boxes, in the dd-MMM-yyyy form
                    // setDate writes or as the user typed it, and are bound as VarChar rather than
                    // DateTime.
                    cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = txtFromDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = txtToDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                    cmd.Parameters.Add(new OdbcParameter("BranchId", OdbcType.VarChar)).Value = strbranch;
                    cmd.Parameters.Add(new OdbcParameter("ReportId", OdbcType.VarChar)).Value = strReportNo;
                    cmd.Parameters.Add(new OdbcParameter("UOM", OdbcType.VarChar)).Value = string.Empty;
                    exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click() Exicuting SP : ", strQuery);
                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    // A CommandTimeout of 0 lets the procedure run without any client-side time
                    // limit, so a slow report holds the request until the database answers.
                    da.SelectCommand.CommandTimeout = 0;
                    // Fill adds the procedure's result sets to the DataSet created at the top of
                    // this handler. BindGridData shows only the first of them, but caches all of
                    // them.
                    da.Fill(ds);
                    BindGridData(ds);
                }
                else if (strReportNo == "2")
                {
                    //sku wise Sales
                    viewerStateUI = "LoginUserID:" + UserId;

                    if (ddlExecutive.SelectedIndex > 0)
                    {
                        strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                        viewerStateUI = viewerStateUI + " SalesmanId:" + ddlExecutive.SelectedValue;
                        SalesmanId += ddlExecutive.SelectedValue;
                    }
                    else
                    {
                        strCriteria = " For All " + lblExecutive.Text;
                        viewerStateUI = viewerStateUI + " SalesmanId:";
                    }
                    viewerStateUI = viewerStateUI + " ItemId:" + ItemId;
                    viewerStateUI = viewerStateUI + " CustomerID:" + customerId;
                    viewerStateUI = viewerStateUI + " RouteId:" + RouteId;

                    // Report 2 is the only branch that reads ddlDivision, ddlBrand and
                    // ddlItemGroup. ddlReport_SelectedIndexChanged fills and shows these filters
                    // only for report value 2 with the text 'Sku wise Sales'.
                    if (ddlDivision.SelectedIndex > 0)
                    {
                        strCriteria = strCriteria + "and " + lblDivision.Text + ddlDivision.SelectedItem;
                        viewerStateUI = viewerStateUI + " DivisionId:" + ddlDivision.SelectedValue;
                        DivisionId = ddlDivision.SelectedValue;
                    }
                    else
                    {
                        strCriteria = "and " + lblDivision.Text;
                        viewerStateUI = viewerStateUI + " DivisionId:";
                    }
                    if (ddlBrand.SelectedIndex > 0)
                    {
                        strCriteria = strCriteria + " and " + lblBrand.Text + ddlBrand.SelectedItem;
                        viewerStateUI = viewerStateUI + " BrandId:" + ddlBrand.SelectedValue;
                        BrandId = ddlBrand.SelectedValue;
                    }
                    else
                    {
                        strCriteria = " and" + lblBrand.Text;
                        viewerStateUI = viewerStateUI + " BrandId:";
                    }
                    viewerStateUI = viewerStateUI + " ItemClassId:" + ItemClassId;
                    if (ddlItemGroup.SelectedIndex > 0)
                    {
                        strCriteria = strCriteria + " and " + lblItemGrp.Text + ddlItemGroup.SelectedItem;
                        viewerStateUI = viewerStateUI + " ItemGroupId:" + ddlItemGroup.SelectedValue;
                        ItemGroupId = ddlItemGroup.SelectedValue;
                    }
                    else
                    {
                        strCriteria = " and " + lblItemGrp.Text;
                        viewerStateUI = viewerStateUI + " ItemGroupId:";
                    }
                    viewerStateUI = viewerStateUI + " FromDate:" + txtFromDate.Text;
                    viewerStateUI = viewerStateUI + " ToDate:" + txtToDate.Text;
                    viewerStateUI = viewerStateUI + " DistributorId:";
                    viewerStateUI = viewerStateUI + " BranchId:";
                    viewerStateUI = viewerStateUI + " ReportId:" + strReportNo;

                    string uom = string.Empty;
                    // ddlQuantityC's value is passed as the @UOM parameter for report 2. Every
                    // other report sends an empty UOM.
                    if (ddlQuantityC.SelectedIndex > 0)
                    {
                        strCriteria = " and " + ddlQuantityC.SelectedValue;
                        uom = ddlQuantityC.SelectedValue;
                    }
                    else
                    {
                        strCriteria = " and ";
                    }

                    strQuery = "EXEC [pr_SelrarenOrderBookedReport] @LoginUserID = ?, @SalesmanId = ?,@ItemId = ?,@CustomerID = ?,@RouteId = ?,@DivisionId = ?,@BrandId = ?,@ItemClassId = ?,@ItemGroupId = ?,@FromDate = ?,@ToDate = ?,@DistributorId = ?, @BranchId = ? , @ReportId = ?,@UOM = ?  ";

                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("LoginUserID", OdbcType.VarChar)).Value = UserId;
                    cmd.Parameters.Add(new OdbcParameter("SalesmanId", OdbcType.VarChar)).Value = SalesmanId;
                    cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = ItemId;
                    cmd.Parameters.Add(new OdbcParameter("CustomerID", OdbcType.VarChar)).Value = customerId;
                    cmd.Parameters.Add(new OdbcParameter("RouteId", OdbcType.VarChar)).Value = RouteId;
                    cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = DivisionId;
                    cmd.Parameters.Add(new OdbcParameter("BrandId", OdbcType.VarChar)).Value = BrandId;
                    cmd.Parameters.Add(new OdbcParameter("ItemClassId", OdbcType.VarChar)).Value = ItemClassId;
                    cmd.Parameters.Add(new OdbcParameter("ItemGroupId", OdbcType.VarChar)).Value = ItemGroupId;
                    cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = txtFromDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = txtToDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                    cmd.Parameters.Add(new OdbcParameter("BranchId", OdbcType.VarChar)).Value = strbranch;
                    cmd.Parameters.Add(new OdbcParameter("ReportId", OdbcType.VarChar)).Value = strReportNo;
                    cmd.Parameters.Add(new OdbcParameter("UOM", OdbcType.VarChar)).Value = uom;

                    exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click() Exicuting SP : ", strQuery);

                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    BindGridData(ds);
                }
                else if (strReportNo == "3")
                {
                    //Partywise Sales
                    viewerStateUI = "LoginUserID:" + UserId;

                    if (ddlExecutive.SelectedIndex > 0)
                    {
                        strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                        SalesmanId += ddlExecutive.SelectedValue;
                        viewerStateUI = viewerStateUI + " SalesmanId:" + ddlExecutive.SelectedValue;
                    }
                    else
                    {
                        strCriteria = " For All " + lblExecutive.Text;
                        viewerStateUI = viewerStateUI + " SalesmanId:";
                    }
                    viewerStateUI = viewerStateUI + " ItemId:" + ItemId;
                    viewerStateUI = viewerStateUI + " CustomerID:" + customerId;
                    // Route and distributor values for report 3 come from the lists that
                    // ddlReport_SelectedIndexChanged fills and ddlExecutive_SelectedIndexChanged
                    // refreshes. At index 0 the ids stay empty.
                    if (ddlRoute.SelectedIndex > 0)
                    {
                        strCriteria = strCriteria + " and " + lblRoute.Text + ddlRoute.SelectedItem;
                        RouteId = ddlRoute.SelectedValue;
                        viewerStateUI = viewerStateUI + " RouteId:" + ddlRoute.SelectedValue;
                    }
                    else
                    {
                        strCriteria = strCriteria + " and all " + lblRoute.Text;
                        viewerStateUI = viewerStateUI + " RouteId:";
                    }
                    viewerStateUI = viewerStateUI + " DivisionId:" + DivisionId;
                    viewerStateUI = viewerStateUI + " BrandId:" + BrandId;
                    viewerStateUI = viewerStateUI + " ItemClassId:" + ItemClassId;
                    viewerStateUI = viewerStateUI + " ItemGroupId:" + ItemGroupId;
                    viewerStateUI = viewerStateUI + " FromDate:" + txtFromDate.Text;
                    viewerStateUI = viewerStateUI + " ToDate:" + txtToDate.Text;
                    viewerStateUI = viewerStateUI + " DistributorId:";
                    viewerStateUI = viewerStateUI + " BranchId:";
                    viewerStateUI = viewerStateUI + " ReportId:" + strReportNo;

                    if (ddlDistributor.SelectedIndex > 0)
                    {
                        strCriteria = strCriteria + " and " + lblDistributor.Text + ddlDistributor.SelectedItem;
                        DistributorId = ddlDistributor.SelectedValue;
                    }
                    else
                    {
                        strCriteria = " and all " + lblDistributor.Text;
                    }


                    strQuery = "EXEC [pr_SelrarenOrderBookedReport] @LoginUserID = ?, @SalesmanId = ?,@ItemId = ?,@CustomerID = ?,@RouteId = ?,@DivisionId = ?,@BrandId = ?,@ItemClassId = ?,@ItemGroupId = ?,@FromDate = ?,@ToDate = ?,@DistributorId = ?, @BranchId = ? , @ReportId = ?,@UOM = ?  ";

                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("LoginUserID", OdbcType.VarChar)).Value = UserId;
                    cmd.Parameters.Add(new OdbcParameter("SalesmanId", OdbcType.VarChar)).Value = SalesmanId;
                    cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = ItemId;
                    cmd.Parameters.Add(new OdbcParameter("CustomerID", OdbcType.VarChar)).Value = customerId;
                    cmd.Parameters.Add(new OdbcParameter("RouteId", OdbcType.VarChar)).Value = RouteId;
                    cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = DivisionId;
                    cmd.Parameters.Add(new OdbcParameter("BrandId", OdbcType.VarChar)).Value = BrandId;
                    cmd.Parameters.Add(new OdbcParameter("ItemClassId", OdbcType.VarChar)).Value = ItemClassId;
                    cmd.Parameters.Add(new OdbcParameter("ItemGroupId", OdbcType.VarChar)).Value = ItemGroupId;
                    cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = txtFromDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = txtToDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                    cmd.Parameters.Add(new OdbcParameter("BranchId", OdbcType.VarChar)).Value = strbranch;
                    cmd.Parameters.Add(new OdbcParameter("ReportId", OdbcType.VarChar)).Value = strReportNo;
                    cmd.Parameters.Add(new OdbcParameter("UOM", OdbcType.VarChar)).Value = string.Empty;

                    exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click() Exicuting SP : ", strQuery);
                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    BindGridData(ds);
                }
                else if (strReportNo == "4")
                {
                    //Login Details
                    viewerStateUI = "LoginUserID:" + UserId;

                    if (ddlExecutive.SelectedIndex > 0)
                    {
                        strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                        SalesmanId += ddlExecutive.SelectedValue;
                        viewerStateUI = viewerStateUI + " SalesmanId:" + ddlExecutive.SelectedValue;
                    }
                    else
                    {
                        strCriteria = " For All " + lblExecutive.Text;
                        viewerStateUI = viewerStateUI + " SalesmanId:";
                    }
                    viewerStateUI = viewerStateUI + " ItemId:" + ItemId;
                    viewerStateUI = viewerStateUI + " CustomerID:" + customerId;
                    viewerStateUI = viewerStateUI + " RouteId:" + RouteId;
                    viewerStateUI = viewerStateUI + " DivisionId:" + DivisionId;
                    viewerStateUI = viewerStateUI + " BrandId:" + BrandId;
                    viewerStateUI = viewerStateUI + " ItemClassId:" + ItemClassId;
                    viewerStateUI = viewerStateUI + " ItemGroupId:" + ItemGroupId;
                    viewerStateUI = viewerStateUI + " FromDate:" + txtFromDate.Text;
                    viewerStateUI = viewerStateUI + " ToDate:" + txtToDate.Text;
                    viewerStateUI = viewerStateUI + " DistributorId:";
                    viewerStateUI = viewerStateUI + " BranchId:";
                    viewerStateUI = viewerStateUI + " ReportId:" + strReportNo;
                    strQuery = "EXEC [pr_SelrarenOrderBookedReport] @LoginUserID = ?, @SalesmanId = ?,@ItemId = ?,@CustomerID = ?,@RouteId = ?,@DivisionId = ?,@BrandId = ?,@ItemClassId = ?,@ItemGroupId = ?,@FromDate = ?,@ToDate = ?,@DistributorId = ?, @BranchId = ? , @ReportId = ?,@UOM = ?  ";


                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("LoginUserID", OdbcType.VarChar)).Value = UserId;
                    cmd.Parameters.Add(new OdbcParameter("SalesmanId", OdbcType.VarChar)).Value = SalesmanId;
                    cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = ItemId;
                    cmd.Parameters.Add(new OdbcParameter("CustomerID", OdbcType.VarChar)).Value = customerId;
                    cmd.Parameters.Add(new OdbcParameter("RouteId", OdbcType.VarChar)).Value = RouteId;
                    cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = DivisionId;
                    cmd.Parameters.Add(new OdbcParameter("BrandId", OdbcType.VarChar)).Value = BrandId;
                    cmd.Parameters.Add(new OdbcParameter("ItemClassId", OdbcType.VarChar)).Value = ItemClassId;
                    cmd.Parameters.Add(new OdbcParameter("ItemGroupId", OdbcType.VarChar)).Value = ItemGroupId;
                    cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = txtFromDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = txtToDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                    cmd.Parameters.Add(new OdbcParameter("BranchId", OdbcType.VarChar)).Value = strbranch;
                    cmd.Parameters.Add(new OdbcParameter("ReportId", OdbcType.VarChar)).Value = strReportNo;
                    cmd.Parameters.Add(new OdbcParameter("UOM", OdbcType.VarChar)).Value = string.Empty;


                    exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click() Exicuting SP : ", strQuery);
                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    BindGridData(ds);
                }
                else if (strReportNo == "5")
                {
                    //Areawise Sales
                    viewerStateUI = "LoginUserID:" + UserId;

                    if (ddlExecutive.SelectedIndex > 0)
                    {
                        strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                        SalesmanId += ddlExecutive.SelectedValue;
                        viewerStateUI = viewerStateUI + " SalesmanId:" + ddlExecutive.SelectedValue;
                    }
                    else
                    {
                        strCriteria = " For All " + lblExecutive.Text;
                        viewerStateUI = viewerStateUI + " SalesmanId:";
                    }
                    viewerStateUI = viewerStateUI + " ItemId:" + ItemId;
                    viewerStateUI = viewerStateUI + " CustomerID:" + customerId;
                    viewerStateUI = viewerStateUI + " RouteId:" + RouteId;
                    viewerStateUI = viewerStateUI + " DivisionId:" + DivisionId;
                    viewerStateUI = viewerStateUI + " BrandId:" + BrandId;
                    viewerStateUI = viewerStateUI + " ItemClassId:" + ItemClassId;
                    viewerStateUI = viewerStateUI + " ItemGroupId:" + ItemGroupId;
                    viewerStateUI = viewerStateUI + " FromDate:" + txtFromDate.Text;
                    viewerStateUI = viewerStateUI + " ToDate:" + txtToDate.Text;
                    viewerStateUI = viewerStateUI + " DistributorId:";
                    viewerStateUI = viewerStateUI + " BranchId:";
                    viewerStateUI = viewerStateUI + " ReportId:" + strReportNo;
                    strQuery = "EXEC [pr_SelrarenOrderBookedReport] @LoginUserID = ?, @SalesmanId = ?,@ItemId = ?,@CustomerID = ?,@RouteId = ?,@DivisionId = ?,@BrandId = ?,@ItemClassId = ?,@ItemGroupId = ?,@FromDate = ?,@ToDate = ?,@DistributorId = ?, @BranchId = ? , @ReportId = ?,@UOM = ?  ";


                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("LoginUserID", OdbcType.VarChar)).Value = UserId;
                    cmd.Parameters.Add(new OdbcParameter("SalesmanId", OdbcType.VarChar)).Value = SalesmanId;
                    cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = ItemId;
                    cmd.Parameters.Add(new OdbcParameter("CustomerID", OdbcType.VarChar)).Value = customerId;
                    cmd.Parameters.Add(new OdbcParameter("RouteId", OdbcType.VarChar)).Value = RouteId;
                    cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = DivisionId;
                    cmd.Parameters.Add(new OdbcParameter("BrandId", OdbcType.VarChar)).Value = BrandId;
                    cmd.Parameters.Add(new OdbcParameter("ItemClassId", OdbcType.VarChar)).Value = ItemClassId;
                    cmd.Parameters.Add(new OdbcParameter("ItemGroupId", OdbcType.VarChar)).Value = ItemGroupId;
                    cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = txtFromDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = txtToDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                    cmd.Parameters.Add(new OdbcParameter("BranchId", OdbcType.VarChar)).Value = strbranch;
                    cmd.Parameters.Add(new OdbcParameter("ReportId", OdbcType.VarChar)).Value = strReportNo;
                    cmd.Parameters.Add(new OdbcParameter("UOM", OdbcType.VarChar)).Value = string.Empty;

                    exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click() Exicuting SP statement : ", strQuery);
                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    BindGridData(ds);
                }
                else if (strReportNo == "7")
                {
                    //DistributorWise Sales
                    if (ddlExecutive.SelectedIndex > 0)
                    {
                        strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                        SalesmanId += ddlExecutive.SelectedValue;
                    }
                    else
                    {
                        strCriteria = " For All " + lblExecutive.Text;
                    }
                    if (ddlRoute.SelectedIndex > 0)
                    {
                        strCriteria = strCriteria + " and " + lblRoute.Text + ddlRoute.SelectedItem;
                        RouteId = ddlRoute.SelectedValue;
                    }
                    else
                    {
                        strCriteria = " and all " + lblRoute.Text;
                    }
                    if (ddlDistributor.SelectedIndex > 0)
                    {
                        strCriteria = strCriteria + " and " + lblDistributor.Text + ddlDistributor.SelectedItem;
                        DistributorId = ddlDistributor.SelectedValue;
                    }
                    else
                    {
                        strCriteria = " and all " + lblDistributor.Text;
                    }

                    strQuery = "EXEC [pr_SelrarenOrderBookedReport] @LoginUserID = ?, @SalesmanId = ?,@ItemId = ?,@CustomerID = ?,@RouteId = ?,@DivisionId = ?,@BrandId = ?,@ItemClassId = ?,@ItemGroupId = ?,@FromDate = ?,@ToDate = ?,@DistributorId = ?, @BranchId = ? , @ReportId = ?,@UOM = ?  ";

                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("LoginUserID", OdbcType.VarChar)).Value = UserId;
                    cmd.Parameters.Add(new OdbcParameter("SalesmanId", OdbcType.VarChar)).Value = SalesmanId;
                    cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = ItemId;
                    cmd.Parameters.Add(new OdbcParameter("CustomerID", OdbcType.VarChar)).Value = customerId;
                    cmd.Parameters.Add(new OdbcParameter("RouteId", OdbcType.VarChar)).Value = RouteId;
                    cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = DivisionId;
                    cmd.Parameters.Add(new OdbcParameter("BrandId", OdbcType.VarChar)).Value = BrandId;
                    cmd.Parameters.Add(new OdbcParameter("ItemClassId", OdbcType.VarChar)).Value = ItemClassId;
                    cmd.Parameters.Add(new OdbcParameter("ItemGroupId", OdbcType.VarChar)).Value = ItemGroupId;
                    cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = txtFromDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = txtToDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                    cmd.Parameters.Add(new OdbcParameter("BranchId", OdbcType.VarChar)).Value = strbranch;
                    cmd.Parameters.Add(new OdbcParameter("ReportId", OdbcType.VarChar)).Value = strReportNo;
                    cmd.Parameters.Add(new OdbcParameter("UOM", OdbcType.VarChar)).Value = string.Empty;
                    exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click() Exicuting SP : ", strQuery);
                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    BindGridData(ds);
                }
                else if (strReportNo == "8")
                {
                    //DSR Summury
                    if (ddlExecutive.SelectedIndex > 0)
                    {
                        strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                        SalesmanId += ddlExecutive.SelectedValue;
                    }
                    else
                    {
                        strCriteria = " For All " + lblExecutive.Text;
                    }

                    strQuery = "EXEC [pr_SelrarenOrderBookedReport] @LoginUserID = ?, @SalesmanId = ?,@ItemId = ?,@CustomerID = ?,@RouteId = ?,@DivisionId = ?,@BrandId = ?,@ItemClassId = ?,@ItemGroupId = ?,@FromDate = ?,@ToDate = ?,@DistributorId = ?, @BranchId = ? , @ReportId = ?,@UOM = ?  ";


                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("LoginUserID", OdbcType.VarChar)).Value = UserId;
                    cmd.Parameters.Add(new OdbcParameter("SalesmanId", OdbcType.VarChar)).Value = SalesmanId;
                    cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = ItemId;
                    cmd.Parameters.Add(new OdbcParameter("CustomerID", OdbcType.VarChar)).Value = customerId;
                    cmd.Parameters.Add(new OdbcParameter("RouteId", OdbcType.VarChar)).Value = RouteId;
                    cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = DivisionId;
                    cmd.Parameters.Add(new OdbcParameter("BrandId", OdbcType.VarChar)).Value = BrandId;
                    cmd.Parameters.Add(new OdbcParameter("ItemClassId", OdbcType.VarChar)).Value = ItemClassId;
                    cmd.Parameters.Add(new OdbcParameter("ItemGroupId", OdbcType.VarChar)).Value = ItemGroupId;
                    cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = txtFromDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = txtToDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                    cmd.Parameters.Add(new OdbcParameter("BranchId", OdbcType.VarChar)).Value = strbranch;
                    cmd.Parameters.Add(new OdbcParameter("ReportId", OdbcType.VarChar)).Value = strReportNo;
                    cmd.Parameters.Add(new OdbcParameter("UOM", OdbcType.VarChar)).Value = string.Empty;
                    exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click() Exicuting SP : ", strQuery);
                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    BindGridData(ds);
                }
                else if (strReportNo == "9")
                {
                    //Attendance
                    if (ddlExecutive.SelectedIndex > 0)
                    {
                        strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                        SalesmanId += ddlExecutive.SelectedValue;
                    }
                    else
                    {
                        strCriteria = " For All " + lblExecutive.Text;
                    }

                    strQuery = "EXEC [pr_SelrarenOrderBookedReport] @LoginUserID = ?, @SalesmanId = ?,@ItemId = ?,@CustomerID = ?,@RouteId = ?,@DivisionId = ?,@BrandId = ?,@ItemClassId = ?,@ItemGroupId = ?,@FromDate = ?,@ToDate = ?,@DistributorId = ?, @BranchId = ? , @ReportId = ?,@UOM = ?  ";

                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("LoginUserID", OdbcType.VarChar)).Value = UserId;
                    cmd.Parameters.Add(new OdbcParameter("SalesmanId", OdbcType.VarChar)).Value = SalesmanId;
                    cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = ItemId;
                    cmd.Parameters.Add(new OdbcParameter("CustomerID", OdbcType.VarChar)).Value = customerId;
                    cmd.Parameters.Add(new OdbcParameter("RouteId", OdbcType.VarChar)).Value = RouteId;
                    cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = DivisionId;
                    cmd.Parameters.Add(new OdbcParameter("BrandId", OdbcType.VarChar)).Value = BrandId;
                    cmd.Parameters.Add(new OdbcParameter("ItemClassId", OdbcType.VarChar)).Value = ItemClassId;
                    cmd.Parameters.Add(new OdbcParameter("ItemGroupId", OdbcType.VarChar)).Value = ItemGroupId;
                    cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = txtFromDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = txtToDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                    cmd.Parameters.Add(new OdbcParameter("BranchId", OdbcType.VarChar)).Value = strbranch;
                    cmd.Parameters.Add(new OdbcParameter("ReportId", OdbcType.VarChar)).Value = strReportNo;
                    cmd.Parameters.Add(new OdbcParameter("UOM", OdbcType.VarChar)).Value = string.Empty;
                    exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click() Exicuting SP stmt: ", strQuery);
                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    BindGridData(ds);
                }
                else if (strReportNo == "10")
                {
                    //DSR Report
                    if (ddlExecutive.SelectedIndex > 0)
                    {
                        strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                        SalesmanId += ddlExecutive.SelectedValue;
                    }
                    else
                    {
                        strCriteria = " For All " + lblExecutive.Text;
                    }

                    strQuery = "EXEC [pr_SelrarenOrderBookedReport] @LoginUserID = ?, @SalesmanId = ?,@ItemId = ?,@CustomerID = ?,@RouteId = ?,@DivisionId = ?,@BrandId = ?,@ItemClassId = ?,@ItemGroupId = ?,@FromDate = ?,@ToDate = ?,@DistributorId = ?, @BranchId = ? , @ReportId = ?,@UOM = ?  ";

                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("LoginUserID", OdbcType.VarChar)).Value = UserId;
                    cmd.Parameters.Add(new OdbcParameter("SalesmanId", OdbcType.VarChar)).Value = SalesmanId;
                    cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = ItemId;
                    cmd.Parameters.Add(new OdbcParameter("CustomerID", OdbcType.VarChar)).Value = customerId;
                    cmd.Parameters.Add(new OdbcParameter("RouteId", OdbcType.VarChar)).Value = RouteId;
                    cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = DivisionId;
                    cmd.Parameters.Add(new OdbcParameter("BrandId", OdbcType.VarChar)).Value = BrandId;
                    cmd.Parameters.Add(new OdbcParameter("ItemClassId", OdbcType.VarChar)).Value = ItemClassId;
                    cmd.Parameters.Add(new OdbcParameter("ItemGroupId", OdbcType.VarChar)).Value = ItemGroupId;
                    cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = txtFromDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = txtToDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                    cmd.Parameters.Add(new OdbcParameter("BranchId", OdbcType.VarChar)).Value = strbranch;
                    cmd.Parameters.Add(new OdbcParameter("ReportId", OdbcType.VarChar)).Value = strReportNo;
                    cmd.Parameters.Add(new OdbcParameter("UOM", OdbcType.VarChar)).Value = string.Empty;
                    exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click() ExicutingExec  SP : ", strQuery);
                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    BindGridData(ds);
                }
                else if (strReportNo == "11")
                {
                    if (ddlExecutive.SelectedIndex > 0)
                    {
                        strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                        SalesmanId += ddlExecutive.SelectedValue;
                    }
                    else
                    {
                        strCriteria = " For All " + lblExecutive.Text;
                    }

                    strQuery = "EXEC [pr_SelrarenOrderBookedReport] @LoginUserID = ?, @SalesmanId = ?,@ItemId = ?,@CustomerID = ?,@RouteId = ?,@DivisionId = ?,@BrandId = ?,@ItemClassId = ?,@ItemGroupId = ?,@FromDate = ?,@ToDate = ?,@DistributorId = ?, @BranchId = ? , @ReportId = ?,@UOM = ?  ";

                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("LoginUserID", OdbcType.VarChar)).Value = UserId;
                    cmd.Parameters.Add(new OdbcParameter("SalesmanId", OdbcType.VarChar)).Value = SalesmanId;
                    cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = ItemId;
                    cmd.Parameters.Add(new OdbcParameter("CustomerID", OdbcType.VarChar)).Value = customerId;
                    cmd.Parameters.Add(new OdbcParameter("RouteId", OdbcType.VarChar)).Value = RouteId;
                    cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = DivisionId;
                    cmd.Parameters.Add(new OdbcParameter("BrandId", OdbcType.VarChar)).Value = BrandId;
                    cmd.Parameters.Add(new OdbcParameter("ItemClassId", OdbcType.VarChar)).Value = ItemClassId;
                    cmd.Parameters.Add(new OdbcParameter("ItemGroupId", OdbcType.VarChar)).Value = ItemGroupId;
                    cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = txtFromDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = txtToDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                    cmd.Parameters.Add(new OdbcParameter("BranchId", OdbcType.VarChar)).Value = strbranch;
                    cmd.Parameters.Add(new OdbcParameter("ReportId", OdbcType.VarChar)).Value = strReportNo;
                    cmd.Parameters.Add(new OdbcParameter("UOM", OdbcType.VarChar)).Value = string.Empty;
                    exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click() Exec SP : ", strQuery);
                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    BindGridData(ds);
                }
                else if (strReportNo == "12")
                {
                    if (ddlExecutive.SelectedIndex > 0)
                    {
                        strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                        SalesmanId += ddlExecutive.SelectedValue;
                    }
                    else
                    {
                        strCriteria = " For All " + lblExecutive.Text;
                    }

                    strQuery = "EXEC [pr_SelrarenOrderBookedReport] @LoginUserID = ?, @SalesmanId = ?,@ItemId = ?,@CustomerID = ?,@RouteId = ?,@DivisionId = ?,@BrandId = ?,@ItemClassId = ?,@ItemGroupId = ?,@FromDate = ?,@ToDate = ?,@DistributorId = ?, @BranchId = ? , @ReportId = ?,@UOM = ?  ";

                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("LoginUserID", OdbcType.VarChar)).Value = UserId;
                    cmd.Parameters.Add(new OdbcParameter("SalesmanId", OdbcType.VarChar)).Value = SalesmanId;
                    cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = ItemId;
                    cmd.Parameters.Add(new OdbcParameter("CustomerID", OdbcType.VarChar)).Value = customerId;
                    cmd.Parameters.Add(new OdbcParameter("RouteId", OdbcType.VarChar)).Value = RouteId;
                    cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = DivisionId;
                    cmd.Parameters.Add(new OdbcParameter("BrandId", OdbcType.VarChar)).Value = BrandId;
                    cmd.Parameters.Add(new OdbcParameter("ItemClassId", OdbcType.VarChar)).Value = ItemClassId;
                    cmd.Parameters.Add(new OdbcParameter("ItemGroupId", OdbcType.VarChar)).Value = ItemGroupId;
                    cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = txtFromDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = txtToDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                    cmd.Parameters.Add(new OdbcParameter("BranchId", OdbcType.VarChar)).Value = strbranch;
                    cmd.Parameters.Add(new OdbcParameter("ReportId", OdbcType.VarChar)).Value = strReportNo;
                    cmd.Parameters.Add(new OdbcParameter("UOM", OdbcType.VarChar)).Value = string.Empty;

                    exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click() Executing SP : ", strQuery);
                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    BindGridData(ds);
                }
                else if (strReportNo == "13")
                {
                    if (ddlExecutive.SelectedIndex > 0)
                    {
                        strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                        SalesmanId += ddlExecutive.SelectedValue;
                    }
                    else
                    {
                        strCriteria = " For All " + lblExecutive.Text;
                    }

                    strQuery = "EXEC [pr_SelrarenOrderBookedReport] @LoginUserID = ?, @SalesmanId = ?,@ItemId = ?,@CustomerID = ?,@RouteId = ?,@DivisionId = ?,@BrandId = ?,@ItemClassId = ?,@ItemGroupId = ?,@FromDate = ?,@ToDate = ?,@DistributorId = ?, @BranchId = ? , @ReportId = ?,@UOM = ?  ";

                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("LoginUserID", OdbcType.VarChar)).Value = UserId;
                    cmd.Parameters.Add(new OdbcParameter("SalesmanId", OdbcType.VarChar)).Value = SalesmanId;
                    cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = ItemId;
                    cmd.Parameters.Add(new OdbcParameter("CustomerID", OdbcType.VarChar)).Value = customerId;
                    cmd.Parameters.Add(new OdbcParameter("RouteId", OdbcType.VarChar)).Value = RouteId;
                    cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = DivisionId;
                    cmd.Parameters.Add(new OdbcParameter("BrandId", OdbcType.VarChar)).Value = BrandId;
                    cmd.Parameters.Add(new OdbcParameter("ItemClassId", OdbcType.VarChar)).Value = ItemClassId;
                    cmd.Parameters.Add(new OdbcParameter("ItemGroupId", OdbcType.VarChar)).Value = ItemGroupId;
                    cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = txtFromDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = txtToDate.Text;
                    cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                    cmd.Parameters.Add(new OdbcParameter("BranchId", OdbcType.VarChar)).Value = strbranch;
                    cmd.Parameters.Add(new OdbcParameter("ReportId", OdbcType.VarChar)).Value = strReportNo;
                    cmd.Parameters.Add(new OdbcParameter("UOM", OdbcType.VarChar)).Value = string.Empty;
                    exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click() Exicuting SP for 13 : ", strQuery);
                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    BindGridData(ds);
                }
                else
                {
                    // Reached for report values 6 and above 13, and for the list's own prompt
                    // value. No query runs, but the criteria, timestamp and selection are still
                    // written to ViewState and Session below.
                    lblError.Text = "Please Select Report to view.. ";
                }
                // btnExcel_Click can only read the criteria from here, because strCriteria itself
                // is reset on the next request.
                this.ViewState["Criteria"] = strCriteria;

                // Formatting DateTime.Now to text and parsing it back drops fractions of a second.
                // The format uses 'hh', the 12-hour clock, so a time of 15:07:09 contributes
                // '030709' after the year, the month abbreviation and the day.
                string dtime = Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                // Prefixed with Session["UserId"], a different key from the "LoginId" used for
                // queries on this page. If that key is unset, the prefix is empty.
                dtTimeStamp = (string)Session["UserId"] + dtime;
                Session["dtTimeStamp"] = dtTimeStamp;
                // Both Session keys share the timestamp suffix, so code holding dtTimeStamp, which
                // lnkBtnFavoutrite_Click passes as its ID argument, can find this run's selection
                // string and an empty fvrowGrp entry.
                Session["fvrowGrp" + dtTimeStamp] = "";
                Session["selection" + dtTimeStamp] = viewerStateUI;
                con.Close();

            }
            catch (Exception Ex)
            {
                exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click()", Ex.ToString());
            }
            finally
            {
                // The connection may already have been closed at the end of the try block. Closing
                // an OdbcConnection that is already closed has no effect, so this is reached
                // harmlessly on success and on failure.
                if (con != null)
                {
                    con.Close();
                }
            }
        }

        #endregion

        #region Clear Data

        /// <summary>
        /// Clears the filters, the selected report and the grid through ResetDefault.
        /// </summary>
        protected void btReset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            ResetDefault();
        }

        #endregion

        #region Exec Excel

        /// <summary>
        /// Writes the cached report to an .xls file in the page's folder and registers a startup
        /// script that opens it in a new window. It needs an earlier Go in the same session,
        /// because the report name, criteria and Session["ReportData"] all come from btnGo_Click
        /// and BindGridData.
        /// </summary>
        protected void btnExcel_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            string reportname = string.Empty;
            string strFilename = string.Empty;
            string AppPath = string.Empty;
            try
            {
                exp = new Export();

                reportname = (string)this.ViewState["ReportName"];
                string rptHead = string.Empty;
                string RptCriteria = string.Empty;

                // The name joins the session user name, the report display name with its spaces,
                // and the 12-hour timestamp, e.g. 'user1_Sku wise Sales_<stamp>.xls'.
                // Server.MapPath resolves this relative name against the current page's folder.
                strFilename = (string)Session["UserName"] + '_' + reportname + '_' + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

                AppPath = Server.MapPath(strFilename);

                // Adds 'Generated for <criteria>,' only when btnGo_Click stored criteria. The
                // generation time follows in dd-MMM-yyyy HH:mm:ss, on the 24-hour clock, unlike
                // the stamp in the file name.
                if ((string)this.ViewState["Criteria"] != "")
                {
                    RptCriteria = "Generated for " + (string)this.ViewState["Criteria"] + ",";
                }
                RptCriteria = RptCriteria + " Generated On " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
                string ReportTitle = "Period: " + txtFromDate.Text + " to " + txtToDate.Text;


                // Export_Master_Excel receives the CompName setting, the report name, the criteria
                // line, the period title, an empty report head and the cached DataSet.
                // File.AppendText creates the file if it is absent and appends to it otherwise,
                // and the returned string is written as one line.
                string Str = exp.Export_Master_Excel(ConfigurationManager.AppSettings["CompName"], reportname, RptCriteria, ReportTitle, rptHead, (DataSet)Session["ReportData"], true, true);
                StreamWriter wr = File.AppendText(AppPath);
                wr.WriteLine(Str);
                wr.Close();

                // Here Convert Excell object to xlsx
                bool SaveAsExcel;

                // Session["IsExcel"] must hold a boolean text such as 'True'. If it is absent,
                // ToString throws and the exception is logged, but the .xls text has already been
                // written by then.
                SaveAsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (SaveAsExcel)
                {
                    objGen.SaveAsExcel(AppPath);
                }

            }
            catch (Exception ex)
            {
                exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnExcel_Click()", ex.ToString());
            }

            // Built after the try/catch, so the popup is requested whether or not the export
            // succeeded. The window opens strFilename as a URL relative to the current page, the
            // same folder Server.MapPath wrote to.
            string msScript1 = "<script language=JavaScript>window.open('" + strFilename + "','UserMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";


            // The fixed key 'clientScript' allows only one such startup script to be registered
            // per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", msScript1);
            }
        }
        #endregion

        #region Image Popup

        /// <summary>
        /// Static page method. Because it is marked WebMethod, client script can call it without a
        /// postback. It reads no page or session state and only returns the ImageGallary.aspx
        /// address with orderId appended as the OrderId query value.
        /// </summary>
        [WebMethod]
        public static string ShowImage(string orderId)
        {
            string url = "ImageGallary.aspx?OrderId=" + orderId;

            return url;
        }

        #endregion

        #region RowColor Alternate

        /// <summary>
        /// Aligns each visited cell by its content. Text that Decimal.TryParse accepts under the
        /// current culture is right-aligned and anything else left-aligned, e.g. '1250.75' goes
        /// right and 'Cash' goes left. The event also fires for the header item, where the cells
        /// hold column names.
        /// </summary>
        protected void dgReport_ItemDataBound(Object sender, DataGridItemEventArgs e)
        {
            string TestLong;
            decimal TestLong1;
            // ColumnCount is read before the try block, so BindGridData must have stored it before
            // the grid is bound. The loop visits cells from index 1 up to and including that
            // count, skipping cell 0. An index beyond the row's cells throws, and the catch logs
            // it.
            int noOfCols = (int)this.ViewState["ColumnCount"];
            try
            {
                for (int i = 1; i <= noOfCols; i++)
                {
                    if (e.Item != null)
                    {
                        TableCell tb = e.Item.Cells[i];
                        TestLong = tb.Text;

                        bool isNumeric = Decimal.TryParse(TestLong, out TestLong1);

                        if (isNumeric)
                        {
                            tb.HorizontalAlign = HorizontalAlign.Right;
                        }
                        else
                        {
                            tb.HorizontalAlign = HorizontalAlign.Left;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :dgReport_ItemDataBound()", Ex.ToString());
            }
        }

        #endregion

        #region Report Selected Index Changed

        /// <summary>
        /// Resets the page for the newly chosen report. It clears any shown result, resets the
        /// branch and executive lists and the dates, hides the optional filters, then shows and
        /// fills those the report needs. Each optional section opens only when both the value and
        /// the display text match, e.g. value '3' with the text 'Partywise Sales'.
        /// </summary>
        protected void ddlReport_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            OdbcConnection con = new OdbcConnection(strConnection);
            con.Open();
            string distLable = "";
            try
            {
                lblError.Text = "";
                navigatorSetting(false);
                // Setting DataSource to null and binding again empties the grid that would
                // otherwise be rebuilt from view state. The error label and the navigators are
                // cleared with it.
                dgReport.DataSource = null;
                dgReport.DataBind();
                strReportNo = ddlReport.SelectedValue.ToString();
                strReportName = ddlReport.SelectedItem.Text.ToString();
                string strvalues = "Report For:'" + strReportName + "'";
                strLoginId = (string)Session["LoginId"];
                exp.WriteToLog("ddlReport_SelectedIndexChanged function()", strvalues);
                // The branch is set back to its prompt before fillExecutiveCombo runs, so that
                // call takes its unfiltered path and lists all executives for the login.
                ddlBranch.SelectedIndex = 0;
                fillExecutiveCombo();

                // For every report other than 3, the route and distributor filters are hidden. The
                // distributor caption is refreshed from reportcontrolMaster (ControlId
                // 'DISTRIBUTOR') plus ' :', and report 7 shows the list again with that caption.
                // An empty lookup leaves the previous caption.
                if (strReportNo != "3")
                {
                    ddlDistributor.Visible = false;
                    ddlRoute.Visible = false;
                    distLable = objGen.ReturnScaler((ConfigurationManager.AppSettings["ConnectionString"]), "select ControlName from reportcontrolMaster where ControlId='DISTRIBUTOR'");

                    if (!string.IsNullOrEmpty(distLable))
                    {
                        lblDistributor.Text = distLable + ' ' + ":";
                    }
                    lblRoute.Visible = false;
                    lblDistributor.Visible = false;
                }
                // The dates are reset to the current month and the optional controls are hidden
                // for every report. The branches below show only what the chosen report uses.
                setDate();
                ddlExecutive.SelectedIndex = 0;
                SalesDiv1.Visible = false;
                SalesDiv2.Visible = false;
                lblRoute.Visible = false;
                ddlRoute.Visible = false;
                ddlQuantityC.Visible = false;
                lblQc.Visible = false;
                ddlBranch.Visible = true;
                lblBranch.Visible = true;
                if (strReportNo == "2")
                {
                    if (strReportName == "Sku wise Sales")
                    {
                        try
                        {
                            ddlQuantityC.Visible = true;
                            lblQc.Visible = true;
                            SalesDiv1.Visible = true;
                            SalesDiv2.Visible = true;

                            lblDivision.Text = objGen.getLabelName("Division");
                            lblBrand.Text = objGen.getLabelName("BRAND");
                            lblItemGrp.Text = objGen.getLabelName("ITEMGROUP");
                            // The second argument is a table name with a where clause selecting
                            // the SubGroupMaster rows of one groupID. The bound result must expose
                            // Name and id columns for the text and value fields set here.
                            ddlDivision.DataSource = objGen.FillDropDown(ConfigurationManager.AppSettings["ConnectionString"], "SubGroupMaster where groupID='DIVISION'");
                            ddlDivision.DataTextField = "Name";
                            ddlDivision.DataValueField = "id";
                            ddlDivision.DataBind();
                            // Same two-character trim as the other prompts. A caption shorter than
                            // two characters makes Substring throw, and the inner catch logs it
                            // without affecting the rest of the report setup.
                            ddlDivision.Items.Insert(0, "Select " + lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)));

                            ddlBrand.DataSource = objGen.FillDropDown(ConfigurationManager.AppSettings["ConnectionString"], "SubGroupMaster where groupID='BRAND'");
                            ddlBrand.DataTextField = "Name";
                            ddlBrand.DataValueField = "id";
                            ddlBrand.DataBind();
                            ddlBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, (lblBrand.Text.Length - 2)));

                            ddlItemGroup.DataSource = objGen.FillDropDown(ConfigurationManager.AppSettings["ConnectionString"], "SubGroupMaster where groupID='ITEMGROUP'");
                            ddlItemGroup.DataTextField = "Name";
                            ddlItemGroup.DataValueField = "id";
                            ddlItemGroup.DataBind();
                            ddlItemGroup.Items.Insert(0, "Select " + lblItemGrp.Text.Substring(0, (lblItemGrp.Text.Length - 2)));
                        }
                        catch (Exception Ex)
                        {

                            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :ddlReport_SelectedIndexChanged()", Ex.ToString());
                        }
                    }
                }

                else if (strReportNo == "3")
                {
                    if (strReportName == "Partywise Sales")
                    {
                        lblRoute.Visible = true;
                        ddlRoute.Visible = true;
                        lblDistributor.Visible = true;
                        ddlDistributor.Visible = true;

                        #region User Id & Password

                        // Here both keys must be present, unlike Page_Load and fillExecutiveCombo,
                        // which switch on either key. The lookup and the Session update are
                        // otherwise the same as in Page_Load.
                        if ((Request.QueryString.AllKeys.Contains("userid")) && (Request.QueryString.AllKeys.Contains("password")))
                        {
                            StrQuery = "select id from usermaster where login= ? and password= ? ";
                            cmd = new OdbcCommand(StrQuery, con);
                            cmd.Parameters.Add(new OdbcParameter("login", OdbcType.VarChar)).Value = Request.QueryString["userid"];
                            cmd.Parameters.Add(new OdbcParameter("password", OdbcType.VarChar)).Value = PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"]);
                            cmd.CommandTimeout = 0;

                            object strresult = cmd.ExecuteScalar();
                            if (strresult != null && !(strresult is DBNull))
                            {
                                strLoginId = strresult.ToString();
                            }

                            Session["LoginId"] = strLoginId;

                            StrQuery = "select AreaId from UserMaster where id= ?";
                            cmd = new OdbcCommand(StrQuery, con);
                            cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                            cmd.CommandTimeout = 0;
                            object objresult3 = cmd.ExecuteScalar();
                            if (objresult3 != null && !(objresult3 is DBNull))
                            {
                                strUseAreaID = objresult3.ToString();
                            }
                            // Routes are the distinct, non-blank RouteName and RouteID pairs of
                            // the customers that fnGetCustomersOnly returns for the login id.
                            strQuery = "select distinct RouteName,RouteID from PCustomer where customerid in (select distinct " +
                                            "customerid from fnGetCustomersOnly(?)) and RouteName<>''and  RouteID<>''  order by RouteName";
                            cmd = new OdbcCommand(strQuery, con);
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
                            cmd.CommandTimeout = 0;
                            OdbcDataAdapter da = new OdbcDataAdapter();
                            ds = new DataSet();
                            da.SelectCommand = cmd;
                            da.Fill(ds);

                            ddlRoute.DataSource = ds;
                            ddlRoute.DataTextField = "RouteName";
                            ddlRoute.DataValueField = "RouteID";
                            ddlRoute.DataBind();
                            ddlRoute.Items.Insert(0, "Select " + lblRoute.Text.Substring(0, (lblRoute.Text.Length - 2)));

                            // Distributors are those whose AREAID appears in AreaParentList under
                            // a parent id containing the user's area id. The pattern wraps
                            // strUseAreaID in '%', so an area 'A12' also matches parent ids such
                            // as 'A123'.
                            strQuery = "select distributorid as id,distributor as name from PDistributor where AREAID IN " +
                                "(SELECT AreaId FROM AreaParentList where AreaParentId like (?)) order by distributor ASC ";
                            cmd = new OdbcCommand(strQuery, con);
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = "%" + strUseAreaID + "%";
                            cmd.CommandTimeout = 0;
                            da = new OdbcDataAdapter();
                            ds = new DataSet();
                            da.SelectCommand = cmd;
                            da.Fill(ds);
                            ddlDistributor.DataSource = ds;
                            ddlDistributor.DataTextField = "Name";
                            ddlDistributor.DataValueField = "ID";
                            ddlDistributor.DataBind();
                            ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)));
                        }
                        else
                        {
                            StrQuery = "select AreaId from UserMaster where id= ?";
                            cmd = new OdbcCommand(StrQuery, con);
                            cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                            cmd.CommandTimeout = 0;
                            object objresult3 = cmd.ExecuteScalar();
                            if (objresult3 != null && !(objresult3 is DBNull))
                            {
                                strUseAreaID = objresult3.ToString();
                            }
                            strQuery = " select distinct RouteName,RouteID from PCustomer where customerid in " +
                                    "(select distinct customerid from fnGetCustomersOnly(?)) and RouteName<>''and  " +
                                    "RouteID<>''  order by RouteName";
                            cmd = new OdbcCommand(strQuery, con);
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
                            cmd.CommandTimeout = 0;
                            OdbcDataAdapter da = new OdbcDataAdapter();
                            da.SelectCommand = cmd;
                            da.Fill(ds);

                            ddlRoute.DataSource = ds;
                            ddlRoute.DataTextField = "RouteName";
                            ddlRoute.DataValueField = "RouteID";
                            ddlRoute.DataBind();
                            ddlRoute.Items.Insert(0, "Select " + lblRoute.Text.Substring(0, (lblRoute.Text.Length - 2)));

                            strQuery = "select distributorid as id,distributor as name from PDistributor where AREAID IN " +
                                       "(SELECT AreaId FROM AreaParentList where AreaParentId like (?)) order by distributor ASC ";
                            cmd = new OdbcCommand(strQuery, con);
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = "%" + strUseAreaID + "%";
                            cmd.CommandTimeout = 0;
                            da = new OdbcDataAdapter();
                            ds = new DataSet();
                            da.SelectCommand = cmd;
                            da.Fill(ds);
                            ddlDistributor.DataSource = ds;
                            ddlDistributor.DataTextField = "Name";
                            ddlDistributor.DataValueField = "ID";
                            ddlDistributor.DataBind();
                            ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)));
                        }
                        #endregion
                    }
                }
                else if (strReportNo == "7")
                {
                    // Report 7 also shows the executive list, and its routes come from
                    // fnGetCustomersOfUser instead of the fnGetCustomersOnly used for report 3.
                    // The distributor query is the same area-based one.
                    if (strReportName == "DistributorWise Sales")
                    {
                        lblRoute.Visible = true;
                        ddlRoute.Visible = true;
                        lblDistributor.Visible = true;
                        ddlDistributor.Visible = true;
                        lblExecutive.Visible = true;
                        ddlExecutive.Visible = true;

                        #region User Id & Password

                        if ((Request.QueryString.AllKeys.Contains("userid")) && (Request.QueryString.AllKeys.Contains("password")))
                        {
                            StrQuery = "select id from usermaster where login= ? and password= ?";
                            cmd = new OdbcCommand(StrQuery, con);
                            // The empty parameter name makes no difference: ODBC binds by
                            // position, so this value still fills the first marker, the login.
                            cmd.Parameters.Add(new OdbcParameter("", OdbcType.VarChar)).Value = Request.QueryString["userid"];
                            cmd.Parameters.Add(new OdbcParameter("password", OdbcType.VarChar)).Value = PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"]);
                            cmd.CommandTimeout = 0;

                            object strresult = cmd.ExecuteScalar();
                            if (strresult != null && !(strresult is DBNull))
                            {
                                strLoginId = strresult.ToString();
                            }

                            Session["LoginId"] = strLoginId;

                            StrQuery = "select AreaId from UserMaster where id= ?";
                            cmd = new OdbcCommand(StrQuery, con);
                            cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                            cmd.CommandTimeout = 0;
                            object objresult3 = cmd.ExecuteScalar();
                            if (objresult3 != null && !(objresult3 is DBNull))
                            {
                                strUseAreaID = objresult3.ToString();
                            }
                            StrQuery = " select distinct RouteName,RouteID from PCustomer where customerid in " +
                                "(select distinct customerid from fnGetCustomersOfUser(?)) and RouteName<>''and  RouteID<>''" +
                                "  order by RouteName";
                            cmd = new OdbcCommand(StrQuery, con);
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
                            cmd.CommandTimeout = 0;
                            OdbcDataAdapter da = new OdbcDataAdapter();
                            da.SelectCommand = cmd;
                            da.Fill(ds);

                            ddlRoute.DataSource = ds;
                            ddlRoute.DataTextField = "RouteName";
                            ddlRoute.DataValueField = "RouteID";
                            ddlRoute.DataBind();
                            ddlRoute.Items.Insert(0, "Select " + lblRoute.Text.Substring(0, (lblRoute.Text.Length - 2)));

                            StrQuery = "select distributorid as id,distributor as name from PDistributor where AREAID IN " +
                                       "(SELECT AreaId FROM AreaParentList where AreaParentId like (?)) order by distributor ASC ";
                            cmd = new OdbcCommand(StrQuery, con);
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = "%" + strUseAreaID + "%";
                            cmd.CommandTimeout = 0;
                            da = new OdbcDataAdapter();
                            ds = new DataSet();
                            da.SelectCommand = cmd;
                            da.Fill(ds);
                            ddlDistributor.DataSource = ds;
                            ddlDistributor.DataTextField = "Name";
                            ddlDistributor.DataValueField = "ID";
                            ddlDistributor.DataBind();
                            ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)));
                        }
                        else
                        {
                            StrQuery = "select AreaId from UserMaster where id= ?";
                            cmd = new OdbcCommand(StrQuery, con);
                            cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                            cmd.CommandTimeout = 0;
                            object objresult3 = cmd.ExecuteScalar();
                            if (objresult3 != null && !(objresult3 is DBNull))
                            {
                                strUseAreaID = objresult3.ToString();
                            }
                            StrQuery = " select distinct RouteName,RouteID from PCustomer where customerid in " +
                                "(select distinct customerid from fnGetCustomersOfUser(?)) and RouteName<>''and  RouteID<>''" +
                                "  order by RouteName";
                            cmd = new OdbcCommand(StrQuery, con);
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
                            cmd.CommandTimeout = 0;
                            OdbcDataAdapter da = new OdbcDataAdapter();
                            ds = new DataSet();
                            da.SelectCommand = cmd;
                            da.Fill(ds);

                            ddlRoute.DataSource = ds;
                            ddlRoute.DataTextField = "RouteName";
                            ddlRoute.DataValueField = "RouteID";
                            ddlRoute.DataBind();
                            ddlRoute.Items.Insert(0, "Select " + lblRoute.Text.Substring(0, (lblRoute.Text.Length - 2)));

                            StrQuery = "select distributorid as id,distributor as name from PDistributor where AREAID IN " +
                                       "(SELECT AreaId FROM AreaParentList where AreaParentId like (?)) order by distributor ASC ";
                            cmd = new OdbcCommand(StrQuery, con);
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = "%" + strUseAreaID + "%";
                            cmd.CommandTimeout = 0;
                            da = new OdbcDataAdapter();
                            ds = new DataSet();
                            da.SelectCommand = cmd;
                            da.Fill(ds);
                            ddlDistributor.DataSource = ds;
                            ddlDistributor.DataTextField = "Name";
                            ddlDistributor.DataValueField = "ID";
                            ddlDistributor.DataBind();
                            ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)));
                        }
                        #endregion
                    }
                }
                else if (strReportNo == "8")
                {
                    // Reports 8, 9 and 10 hide the branch filter. btnGo_Click still reads the
                    // branch, but it was reset to the prompt above, so an empty BranchId is sent.
                    if (strReportName == "DSR Summury")
                    {
                        ddlBranch.Visible = false;
                        lblBranch.Visible = false;
                    }
                }
                else if (strReportNo == "9")
                {
                    if (strReportName == "Attendance")
                    {
                        ddlBranch.Visible = false;
                        lblBranch.Visible = false;
                        exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :ddlReport_SelectedIndexChanged()", "Attendance");
                    }
                }
                else if (strReportNo == "10")
                {
                    if (strReportName == "DSR Report")
                    {
                        ddlBranch.Visible = false;
                        lblBranch.Visible = false;
                        exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :ddlReport_SelectedIndexChanged()", "DSR Report");
                    }
                }
            }
            catch (Exception Ex)
            {
                exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :ddlReport_SelectedIndexChanged()", Ex.ToString());
            }
        }

        #endregion

        #region Bind Report Data

        /// <summary>
        /// Shows the first table of a result and records state for later requests. ColumnCount goes
        /// to ViewState whenever a table exists, and the whole DataSet goes to
        /// Session["ReportData"] only when the first table has rows. An empty result shows 'Record
        /// not found..', clears the grid and disables export, favourites and paging, but leaves any
        /// earlier Session data in place.
        /// </summary>
        public void BindGridData(DataSet DsReport)
        {
            try
            {
                if ((DsReport.Tables.Count) > 0)
                {
                    this.ViewState["ColumnCount"] = (DsReport.Tables[0].Columns.Count);
                    if (DsReport.Tables[0].Rows.Count > 0)
                    {
                        // Reset to the first page because the new result may have fewer pages than
                        // the index left over from earlier paging.
                        dgReport.CurrentPageIndex = 0;
                        dgReport.DataSource = DsReport.Tables[0];
                        dgReport.DataBind();
                        Session["ReportData"] = DsReport;
                        lblError.Text = "";
                        navigatorSetting(true);
                        btnExcel.Enabled = true;
                        lnkBtnFavoutrite.Enabled = true;
                    }
                    else
                    {
                        lblError.Text = "Record not found..";
                        dgReport.DataSource = null;
                        dgReport.DataBind();
                        navigatorSetting(false);
                        btnExcel.Enabled = false;
                        lnkBtnFavoutrite.Enabled = false;
                    }
                }
                else
                {
                    lblError.Text = "Record not found..";
                    dgReport.DataSource = null;
                    dgReport.DataBind();
                    navigatorSetting(false);
                    btnExcel.Enabled = false;
                    lnkBtnFavoutrite.Enabled = false;
                }
            }
            catch (Exception Ex)
            {
                exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :BindGridData()", Ex.ToString());
            }
        }

        #endregion

        #region Set Dates

        /// <summary>
        /// Both dates come from the current month, since the local variable holds today. From is
        /// the 1st and To is the last day, found through DaysInMonth, so any day in a leap-year
        /// February gives the 1st and the 29th, each written as dd-MMM-yyyy. Exceptions are logged.
        /// </summary>
        public void setDate()
        {
            try
            {
                DateTime dtLastdayofPreviousMonth = DateTime.Today;

                int DaysInMonth = DateTime.DaysInMonth(dtLastdayofPreviousMonth.Year, dtLastdayofPreviousMonth.Month);

                DateTime fromDate = new DateTime(dtLastdayofPreviousMonth.Year, dtLastdayofPreviousMonth.Month, 1);

                DateTime toDate = new DateTime(dtLastdayofPreviousMonth.Year, dtLastdayofPreviousMonth.Month, DaysInMonth);

                txtFromDate.Text = fromDate.ToString("dd-MMM-yyyy");
                txtToDate.Text = toDate.ToString("dd-MMM-yyyy");
            }
            catch (Exception Ex)
            {
                exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :setDate()", Ex.ToString());
            }
        }

        #endregion

        #region Default Load

        /// <summary>
        /// Returns the page to its initial state. It resets the dates and the branch, reloads the
        /// executive list through the same query-string or session login rules as Page_Load, clears
        /// and hides the report-specific filters, selects the list's first report and empties the
        /// grid.
        /// </summary>
        public void ResetDefault()
        {
            OdbcConnection con = new OdbcConnection(strConnection);
            con.Open();
            try
            {
                lblError.Text = "";

                setDate();
                ddlExecutive.SelectedIndex = 0;
                ddlBranch.SelectedIndex = 0;
                fillExecutiveCombo();
                // Session path only when neither key is present, which is the same either-key rule
                // that Page_Load and fillExecutiveCombo use for switching to query-string login.
                if ((Request.QueryString.AllKeys.Contains("userid")) == false && (Request.QueryString.AllKeys.Contains("password")) == false)
                {
                    strLoginId = (string)Session["LoginId"];
                    StrQuery = "select AreaId from UserMaster where id= ?";
                    cmd = new OdbcCommand(StrQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                    cmd.CommandTimeout = 0;
                    object objresult3 = cmd.ExecuteScalar();
                    if (objresult3 != null && !(objresult3 is DBNull))
                    {
                        strUseAreaID = objresult3.ToString();
                    }

                    strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren (?)) and name<>'' and  id<>'' order by name";
                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
                }
                else
                {
                    StrQuery = "select id from usermaster where login= ? and password= ?";
                    cmd = new OdbcCommand(StrQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("login", OdbcType.VarChar)).Value = Request.QueryString["userid"];
                    cmd.Parameters.Add(new OdbcParameter("password", OdbcType.VarChar)).Value = PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"]);
                    cmd.CommandTimeout = 0;

                    object strresult = cmd.ExecuteScalar();
                    if (strresult != null && !(strresult is DBNull))
                    {
                        strLoginId = strresult.ToString();
                    }

                    Session["LoginId"] = strLoginId;
                    StrQuery = "select AreaId from UserMaster where id= ?";
                    cmd = new OdbcCommand(StrQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                    cmd.CommandTimeout = 0;
                    object objresult3 = cmd.ExecuteScalar();
                    if (objresult3 != null && !(objresult3 is DBNull))
                    {
                        strUseAreaID = objresult3.ToString();
                    }
                    strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren (?)) and name<>'' and  id<>'' order by name";
                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
                }


                OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                da.SelectCommand.CommandTimeout = 0;
                // Fills table SalesmanTbl in the shared ds and binds the executive list to it,
                // then puts the prompt back at index 0 and selects it.
                da.Fill(ds, "SalesmanTbl");

                ddlExecutive.DataSource = ds;
                ddlExecutive.DataTextField = "name";
                ddlExecutive.DataValueField = "id";
                ddlExecutive.DataBind();
                ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, (lblExecutive.Text.Length - 2)));
                ddlExecutive.SelectedIndex = 0;
                // These checks compare list positions, not report values. Positions 2, 3 and 6 get
                // their extra filters cleared and hidden before the report list itself returns to
                // position 0.
                if (ddlReport.SelectedIndex == 2)
                {
                    ddlDivision.SelectedIndex = 0;
                    ddlBrand.SelectedIndex = 0;
                    SalesDiv1.Visible = false;
                    SalesDiv2.Visible = false;
                }
                if (ddlReport.SelectedIndex == 3 || ddlReport.SelectedIndex == 6)
                {
                    ddlRoute.SelectedIndex = 0;
                    lblRoute.Visible = false;
                    ddlRoute.Visible = false;
                    ddlDistributor.SelectedIndex = 0;
                    lblDistributor.Visible = false;
                    ddlDistributor.Visible = false;
                }
                ddlReport.SelectedIndex = 0;
                navigatorSetting(false);
                dgReport.DataSource = null;
                dgReport.DataBind();
            }
            catch (Exception Ex)
            {
                exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :ResetDefault()", Ex.ToString());
            }
        }

        #endregion

        #region Executive Changed

        /// <summary>
        /// Refreshes the route and distributor lists for the chosen executive, but only those
        /// currently visible, i.e. for reports 3 and 7. When the prompt is chosen, SelectedValue
        /// returns the prompt text, because inserted string items have equal text and value, and
        /// the lookups run with that text as the user id.
        /// </summary>
        protected void ddlExecutive_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            OdbcConnection con = new OdbcConnection(strConnection);
            con.Open();
            navigatorSetting(false);
            // This local hides the field of the same name, so the area found here serves only this
            // distributor query and does not change strUseAreaID for the rest of the request.
            string strUseAreaID = string.Empty;

            if (ddlRoute.Visible == true)
            {
                // Routes are those of customers linked to the selected user through
                // CUSTOMERDIVISIONSALESMAN, with blank route names and ids excluded. The single
                // marker is bound to the executive id.
                strQuery = " select distinct Pcustomer.RouteID,Pcustomer.RouteName  from Usermaster um, Pcustomer,CUSTOMERDIVISIONSALESMAN CDSM " +
                        " where CDSM.CustomerId=Pcustomer.CustomerId and um.id=CDSM.userid and Pcustomer.RouteName<>''and  Pcustomer.RouteID<>''  ";
                strQuery = strQuery + " and UM.id= ? order by RouteName";
                cmd = new OdbcCommand(strQuery, con);
                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = ddlExecutive.SelectedValue.ToString();
                OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                da.SelectCommand.CommandTimeout = 0;
                ds = new DataSet();
                da.Fill(ds);
                ddlRoute.DataSource = ds;
                ddlRoute.DataTextField = "RouteName";
                ddlRoute.DataValueField = "RouteID";
                ddlRoute.DataBind();
                ddlRoute.Items.Insert(0, "Select " + lblRoute.Text.Substring(0, (lblRoute.Text.Length - 2)));
            }
            if (ddlDistributor.Visible == true)
            {
                strQuery = "select AreaId from UserMaster where id= ?";
                cmd = new OdbcCommand(strQuery, con);
                // Uses the area of the selected executive, not of the logged-in user, so the
                // distributor list narrows to that executive's area hierarchy. The grid is cleared
                // afterwards.
                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = ddlExecutive.SelectedValue.ToString();
                cmd.CommandTimeout = 0;
                object objresult3 = cmd.ExecuteScalar();
                if (objresult3 != null && !(objresult3 is DBNull))
                {
                    strUseAreaID = objresult3.ToString();
                }
                strQuery = "select distributorid as id,distributor as name from PDistributor where AREAID IN " +
                           "(SELECT AreaId FROM AreaParentList where AreaParentId like (?)) order by distributor ASC ";
                cmd = new OdbcCommand(strQuery, con);
                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = "%" + strUseAreaID + "%";
                OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                da.SelectCommand.CommandTimeout = 0;
                ds = new DataSet();
                da.Fill(ds);
                ddlDistributor.DataSource = ds;
                ddlDistributor.DataTextField = "Name";
                ddlDistributor.DataValueField = "ID";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)));
                dgReport.DataSource = null;
                dgReport.DataBind();
            }
            lblError.Text = "";
        }

        #endregion

        #region Pagination

        /// <summary>
        /// Shows the requested page of the cached report. CommandArgument must hold a boxed int
        /// page index. The whole DataSet from Session["ReportData"] is rebound, so the grid takes
        /// its first table. If the session no longer holds the report, reading Tables throws, and
        /// nothing here catches it.
        /// </summary>
        protected void dgCenterNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgReport.CurrentPageIndex = (int)e.CommandArgument;
            dsReport = (DataSet)Session["ReportData"];
            Colno = dsReport.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;
            dgReport.DataSource = dsReport;
            dgReport.DataBind();
            btnExcel.Enabled = true;
            lnkBtnFavoutrite.Enabled = true;
        }

        /// <summary>
        /// Same steps as dgCenterNav_Command, followed by a log entry.
        /// </summary>
        protected void dgLeftNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgReport.CurrentPageIndex = (int)e.CommandArgument;
            dsReport = (DataSet)Session["ReportData"];
            Colno = dsReport.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;
            dgReport.DataSource = dsReport;
            dgReport.DataBind();
            btnExcel.Enabled = true;
            lnkBtnFavoutrite.Enabled = true;
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :dgLeftNav_Command()", "dgLeftNav_Command");
        }

        /// <summary>
        /// Same steps as dgCenterNav_Command, followed by a log entry.
        /// </summary>
        protected void dgRightNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgReport.CurrentPageIndex = (int)e.CommandArgument;
            dsReport = (DataSet)Session["ReportData"];
            Colno = dsReport.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;
            dgReport.DataSource = dsReport;
            dgReport.DataBind();
            btnExcel.Enabled = true;
            lnkBtnFavoutrite.Enabled = true;
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :dgRightNav_Command()", "dgRightNav_Command");
        }
        /// <summary>
        /// Shows or hides the three page navigators together. BindGridData and the reset paths call
        /// it so the navigators appear only with a bound result.
        /// </summary>
        private void navigatorSetting(bool bVal)
        {
            dgCenterNav.Visible = bVal;
            dgLeftNav.Visible = bVal;
            dgRightNav.Visible = bVal;
        }

        #endregion

        #region Division Index Change

        /// <summary>
        /// Reloads the brand and item-group lists from PItem for the chosen division, each with a
        /// fresh 'Select' prompt. Choosing the prompt sends its text as Divisionid, and both lists
        /// are refilled from that value.
        /// </summary>
        protected void ddlDivision_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            OdbcConnection con = new OdbcConnection(strConnection);
            con.Open();
            strQuery = "select Distinct BrandId as Id,Brand  as Name from PItem where Divisionid= ? order by Brand";
            cmd = new OdbcCommand(strQuery, con);
            cmd.Parameters.Add(new OdbcParameter("Divisionid", OdbcType.VarChar)).Value = ddlDivision.SelectedValue;
            OdbcDataAdapter da = new OdbcDataAdapter(cmd);
            da.SelectCommand.CommandTimeout = 0;
            ds = new DataSet();
            da.Fill(ds);
            ddlBrand.DataSource = ds;
            ddlBrand.DataTextField = "Name";
            ddlBrand.DataValueField = "id";
            ddlBrand.DataBind();
            ddlBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, (lblBrand.Text.Length - 2)));


            strQuery = "select distinct  ITEMGROUPID as ID , ITEMGROUP as Name from PItem where Divisionid= ? order by ITEMGROUP";
            cmd = new OdbcCommand(strQuery, con);
            cmd.Parameters.Add(new OdbcParameter("Divisionid", OdbcType.VarChar)).Value = ddlDivision.SelectedValue;
            da = new OdbcDataAdapter(cmd);
            da.SelectCommand.CommandTimeout = 0;
            ds = new DataSet();
            da.Fill(ds);
            ddlItemGroup.DataSource = ds;
            ddlItemGroup.DataTextField = "Name";
            ddlItemGroup.DataValueField = "id";
            ddlItemGroup.DataBind();
            ddlItemGroup.Items.Insert(0, "Select " + lblItemGrp.Text.Substring(0, (lblItemGrp.Text.Length - 2)));

        }

        #endregion

        #region Brand Name Change

        /// <summary>
        /// Item groups are filtered by brand alone, not by the chosen division, and replace
        /// whatever the division change loaded.
        /// </summary>
        protected void ddlBrand_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            OdbcConnection con = new OdbcConnection(strConnection);
            con.Open();
            strQuery = "select distinct  ITEMGROUPID as ID , ITEMGROUP as Name from PItem where BrandId= ? order by ITEMGROUP";
            cmd = new OdbcCommand(strQuery, con);
            cmd.Parameters.Add(new OdbcParameter("BrandId", OdbcType.VarChar)).Value = ddlBrand.SelectedValue;
            OdbcDataAdapter da = new OdbcDataAdapter(cmd);
            da.SelectCommand.CommandTimeout = 0;
            ds = new DataSet();
            da.Fill(ds);
            ddlItemGroup.DataSource = ds;
            ddlItemGroup.DataTextField = "Name";
            ddlItemGroup.DataValueField = "id";
            ddlItemGroup.DataBind();
            ddlItemGroup.Items.Insert(0, "Select " + lblItemGrp.Text.Substring(0, (lblItemGrp.Text.Length - 2)));
        }

        #endregion

        #region Fill Branch Name

        /// <summary>
        /// A branch change only re-filters the executive list. Exceptions are logged.
        /// </summary>
        protected void ddlBranch_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                fillExecutiveCombo();
            }
            catch (Exception Ex)
            {
                exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :ddlBranch_SelectedIndexChanged()", Ex.ToString());
            }
        }

        #endregion

        #region Fill Executive Names

        /// <summary>
        /// Refills the executive list. With a branch chosen, it lists only type 2 users of that
        /// BranchID among the fnGetUserChildren results for the login. Otherwise it lists all such
        /// users, after the same query-string login handling as Page_Load. It assigns a new DataSet
        /// to ds, so callers that fill ds afterwards add tables to this one.
        /// </summary>
        public void fillExecutiveCombo()
        {
            OdbcConnection con = new OdbcConnection(strConnection);
            con.Open();
            strLoginId = (string)Session["LoginId"];
            if (ddlBranch.SelectedIndex > 0)
            {
                string branchID = ddlBranch.SelectedItem.Value;

                // BranchID in (?) takes one bound value, so the list is filtered by a single
                // branch id. The two markers bind in order: branch id first, then login id.
                strQuery = "select id,name from usermaster where BranchID" +
                        " in (?) and id in (select usercode from fnGetUserChildren (?)) and type=2 " +
                        " and name<>'' and  id<>''  order by name";
                cmd = new OdbcCommand(strQuery, con);
                cmd.Parameters.Add(new OdbcParameter("BranchID", OdbcType.VarChar)).Value = branchID;
                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
                OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                da.SelectCommand.CommandTimeout = 0;
                ds = new DataSet();
                da.Fill(ds);
                ddlExecutive.DataSource = ds;
                ddlExecutive.DataTextField = "name";
                ddlExecutive.DataValueField = "id";
                ddlExecutive.DataBind();
                ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, (lblExecutive.Text.Length - 2)));

            }
            else
            {
                #region User Id & Password

                if ((Request.QueryString.AllKeys.Contains("userid")) || (Request.QueryString.AllKeys.Contains("password")))
                {
                    StrQuery = "select id from usermaster where login= ? and password= ?";
                    cmd = new OdbcCommand(StrQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("login", OdbcType.VarChar)).Value = Request.QueryString["userid"];
                    cmd.Parameters.Add(new OdbcParameter("password", OdbcType.VarChar)).Value = PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"]);
                    cmd.CommandTimeout = 0;

                    object strresult = cmd.ExecuteScalar();
                    if (strresult != null && !(strresult is DBNull))
                    {
                        strLoginId = strresult.ToString();
                    }

                    Session["LoginId"] = strLoginId;

                    StrQuery = "select AreaId from UserMaster where id= ?";
                    cmd = new OdbcCommand(StrQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                    cmd.CommandTimeout = 0;
                    object objresult3 = cmd.ExecuteScalar();
                    if (objresult3 != null && !(objresult3 is DBNull))
                    {
                        strUseAreaID = objresult3.ToString();
                    }
                    strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren (?)) and name<>'' and  id<>'' order by name";
                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
                }
                else
                {
                    strQuery = "select AreaId from UserMaster where id= ?";
                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                    cmd.CommandTimeout = 0;
                    object objresult3 = cmd.ExecuteScalar();
                    if (objresult3 != null && !(objresult3 is DBNull))
                    {
                        strUseAreaID = objresult3.ToString();
                    }
                    strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren (?)) and name<>'' and  id<>'' order by name";
                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
                }
                #endregion

                OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                da.SelectCommand.CommandTimeout = 0;
                ds = new DataSet();
                // The unfiltered path names its table SalesmanTbl and resets the selection to the
                // prompt. The branch path leaves the selection as DataBind sets it.
                da.Fill(ds, "SalesmanTbl");

                ddlExecutive.DataSource = ds;
                ddlExecutive.DataTextField = "name";
                ddlExecutive.DataValueField = "id";
                ddlExecutive.DataBind();
                ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, (lblExecutive.Text.Length - 2)));
                ddlExecutive.SelectedIndex = 0;
            }
        }

        #endregion

        #region Retailer Attendance - Image

        /// <summary>
        /// Handles the 'goto' command from an image button in a grid row. The row's CommandArgument
        /// is the order id placed into the viewer address. Response.Write sends the script ahead of
        /// the page's own output, and the script opens or reuses the window named 'insert' before
        /// navigating it.
        /// </summary>
        protected void dgReport_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (e.CommandName == "goto")
            {
                ImageButton imageButton = (ImageButton)e.CommandSource;
                exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :dgReport_ItemCommand()", imageButton.ToString());
                string URL = "selrarenImageViewer.aspx?OrderID=" + e.CommandArgument.ToString();
                string strScript = "<Script language=javascript>mywin=window.open('','insert','status=no,width=900,height=300,left=50,top=220');mywin.location.href='" + URL + "';mywin.focus();</script>";
                Response.Write(strScript);
            }
        }

        #endregion

        #region Favourite

        /// <summary>
        /// Opens AddFavouriteReport.aspx in a new window for the current run. The control id 588 is
        /// fixed. The title is the report name plus '_' and a 12-hour timestamp for reports 1 to 5,
        /// and empty for the others. ID carries Session["dtTimeStamp"] from btnGo_Click, which ties
        /// the favourite to the selection stored under that suffix.
        /// </summary>
        protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dtTimeStamp = (string)Session["dtTimeStamp"];
            string favReportName = string.Empty;
            string strControlId = "588";
            string reportId = ddlReport.SelectedValue;

            if (reportId == "1")
            {
                favReportName = "Productive Call Details" + '_' + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            }
            else if (reportId == "2")
            {
                favReportName = "Sku wise Sales" + '_' + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            }
            else if (reportId == "3")
            {
                favReportName = "Partywise Sales" + '_' + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            }
            else if (reportId == "4")
            {
                favReportName = "Login Details" + '_' + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            }
            else if (reportId == "5")
            {
                favReportName = "Areawise Sales" + '_' + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            }

            // The selection and ReportHead arguments are sent as two single quotes each. The title
            // and the timestamp are concatenated into the query string as they are.
            string test = "AddFavouriteReport.aspx?ControlId=" + strControlId + "&RptTitle=" + favReportName + "&selection=''&ReportHead=''&ID=" + dtTimeStamp;

            // Written with Response.Write, so the script is sent before the rest of the page
            // output. The new window opens blank and is then pointed at the favourite page.
            string strScript7 = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");mywin.location.href=\"" + test + "\";mywin.focus();</script>";
            Response.Write(strScript7);
        }

        #endregion
    }
}

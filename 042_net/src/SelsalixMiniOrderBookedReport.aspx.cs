/*
 * Runs a sales report page: the first request fills the executive and branch lists with users
 * below the logged-in user and sets the date range to the current month. Choosing a report shows
 * and loads only the filter lists that report uses. The Go button builds one EXEC call to
 * pr_SelrarenOrderBookedReport with fifteen quoted arguments, runs it and binds the first result
 * table to dgReport through BindGridData. BindGridData keeps the data set in
 * Session["ReportData"], which the paging handlers and the Excel export read back. Instance fields
 * are rebuilt on every request, so state that must outlive a postback goes to Session (LoginId,
 * ReportData, dtTimeStamp, selection keys) or ViewState (ReportName, Criteria, ColumnCount).
 * Export and favourite only work after Go has bound rows, because they read what Go stored.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SolsaVan;
using System.Data.Odbc;
using System.Web.Services;




public partial class SelsalixMiniOrderBookedReport : System.Web.UI.Page
{
    /// <summary>
    /// Helper through which the page runs its lookups (ReturnScaler for one value, ExecuteSQL and
    /// FillCombo for row sets) and reads configurable label captions.
    /// </summary>
    GenClass objGen = new GenClass();
    /// <summary>
    /// Used here for logging: every catch block and the report 1 and 3 paths write to it through
    /// WriteToLog.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Read once per page instance from appSettings; if the ConnectionString key is absent,
    /// ToString on the null value throws while the page object is being constructed.
    /// </summary>
    string strConnection = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
    /// <summary>
    /// Scratch buffer shared by several handlers for the executive, route, brand and item-group
    /// queries; its value never carries over between requests.
    /// </summary>
    string strQuery = "";
    string strHeaderCriteria = string.Empty;
    /// <summary>
    /// Human-readable description of the chosen filters, saved to ViewState["Criteria"] at the end
    /// of btnGo_Click and later used as the "Generated for" text of the Excel header.
    /// </summary>
    string strCriteria = string.Empty;
    string strReportNo = string.Empty;
    string strReportName = string.Empty;
    /// <summary>
    /// Key suffix built from the session user id and a timestamp; btnGo_Click saves it in
    /// Session["dtTimeStamp"] and uses it to name the per-run session entries that the favourite
    /// page receives as ID.
    /// </summary>
    string dtTimeStamp = string.Empty;
    string strLoginId;
    string strUseAreaID = string.Empty;
    /// <summary>
    /// Filled by the paging handlers from Session["ReportData"] so the grid can be rebound without
    /// rerunning the procedure.
    /// </summary>
    DataSet dsReport = new DataSet();
    OdbcConnection conOdbc = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// userid, usertype, userarea and username are filled from the usermaster row located by
    /// IsAuthorizedUser.
    /// </summary>
    string userid = string.Empty;
    string usertype = string.Empty;
    string userarea = string.Empty;
    string username = string.Empty;
    string strManagerName = string.Empty;
    /// <summary>
    /// Column count of the cached report, copied into Session["ColNo"] by the paging handlers.
    /// </summary>
    private int Colno;


    /// <summary>
    /// Runs on every request, before any control event handler, so the control states it sets here
    /// can still be changed by the handler that follows.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        // DataGrid does not keep DataSource across postbacks, so at this point it is normally null
        // and both buttons start disabled; BindGridData and the paging handlers enable them again
        // later in the same request when there is data to show.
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
        // Lists are filled only on the first request; on postbacks their items come back from view
        // state, so refilling them here would lose the user's selections.
        if(!IsPostBack)
        {
            strLoginId = (string)Session["LoginId"];
            // Fetches the display caption configured for the SALESMAN control so the label follows
            // the installation's own wording.
            string strReportNames = "SALESMAN";
            string strReportNam = objGen.ReturnScaler(strConnection, "select controlname from reportcontrolmaster  where controlid='" + strReportNames + "' ");
            userid = (string)Session["LoginId"];
            username = (string)Session["UserName"];
            if (strReportNam.Length > 0)
            {
                // Turns the caption into sentence case with a trailing " :", e.g. "EXECUTIVE"
                // becomes "Executive :"; an empty result keeps the markup's label text.
                lblExecutive.Text = char.ToUpper(strReportNam[0]) + strReportNam.Substring(1).ToLower() + " :";
            }

            // Branch caption also comes from configuration; the later Substring(Length - 2) calls
            // expect it, like every list label, to end with two characters such as " :".
            lblBranch.Text = objGen.getLabelName("BRANCH");

            // Two ways in: with neither userid nor password in the query string the user comes
            // from the session; if either key is present, the credentials in the URL are used to
            // find the user id.
            if (!Request.QueryString.AllKeys.Contains("userid") && !Request.QueryString.AllKeys.Contains("password"))
            {
                // The area id read here is not used elsewhere on the first-request path.
                strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");

                Session["LoginId"] = strLoginId;
                // Type '2' users who appear among fnGetUserChildren of the login user, skipping
                // blank names and ids, sorted by name.
                strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('"+strLoginId+"')) and name<>'' and  id<>'' order by name";
            }
            else
            {
                // Looks up the user id whose login matches the query-string userid and whose
                // stored password equals PasswordPolicyHelper.MD5Hash of the query-string
                // password; no match leaves the id as whatever ReturnScaler returns for an empty
                // result.
                strLoginId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select id from usermaster where login='" + SqlText(Request.QueryString["userid"]) + "' and password='" + PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"]) + "' ");
                // Saving the id in the session lets later postbacks and other handlers read it
                // from Session["LoginId"] instead of the URL.
                Session["LoginId"] = strLoginId;
                strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
                strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>'' and  id<>'' order by name";
            }


          
            // The resulting list holds names as text and user ids as values.
            ddlExecutive.DataSource = objGen.FillCombo(strConnection, "SalesmanTbl", strQuery);
            ddlExecutive.DataTextField = "name";
            ddlExecutive.DataValueField = "id";
            ddlExecutive.DataBind();
            // Prompt item at index 0, e.g. "Select Executive" from "Executive :"; Items.Insert
            // with a string gives the item the same text and value, so handlers test SelectedIndex
            // > 0 instead of the value to know whether a real entry was chosen.
            ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length - 2));
            ddlExecutive.SelectedIndex = 0;

            string strDS = "select Levelname from arealevelsequence where SeqNo=(select Name from settings where id='pdistributorstate')";
            string strDistributorStateName = objGen.ReturnScaler(strConnection, strDS);
            // Branches are the distinct BranchId/Branch pairs found in puser for the login user's
            // descendants, sorted by branch name.
            strDS = "select distinct BranchId as id,Branch as Name from puser where UserId in (select usercode from fnGetUserChildren ('" + strLoginId + "')) order by Branch";
            ddlBranch.DataSource = objGen.ExecuteSQL(strConnection, strDS);
            ddlBranch.DataTextField = "Name";
            ddlBranch.DataValueField = "id";
            ddlBranch.DataBind();
            // Same prompt rule as the executive list: index 0 means "all branches".
            ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));
            ddlExecutive.SelectedIndex = 0;
            // Default period is the whole current month.
            setDate();
            // No data yet, so the pager links stay hidden until BindGridData finds rows.
            navigatorSetting(false);
        }
    }
    /// <summary>
    /// Reads the chosen report number, collects the filters that report uses, builds a readable
    /// criteria text and a key:value "formula" text, runs the procedure and binds the result. Every
    /// branch passes the same fifteen positional arguments; filters a report does not use stay
    /// empty strings. Any exception is logged and the page renders with the grid unchanged.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        // Declared outside the try block so the finally block can dispose it even if opening
        // fails.
        OdbcConnection con = null;
        try
        {
            string strFprmula = string.Empty;
            DataSet dtSet = new DataSet();
            // ViewState["ReportName"] keeps the name with its spaces for the export file name,
            // because the stripping below only changes the local copy.
            strReportNo = ddlReport.SelectedValue.ToString();
            strReportName = ddlReport.SelectedItem.Text.ToString();
            Session["strReportNo"] = strReportNo;
            Session["strReportName"] = strReportName;
            ViewState["ReportName"] = strReportName;
            // Each id starts empty and becomes the value passed as '' when the report branch does
            // not set it.
            string strSalesmanID = string.Empty;
            string strBranchId = string.Empty;
            string strItemID = string.Empty;
            string strCustomerId = string.Empty;
            string strRouteId = string.Empty;
            string strDistributoiId = string.Empty;
            string strDivisionId = string.Empty;
            string strBrandId = string.Empty;
            string strItemClassId = string.Empty;
            string strItemGroupId = string.Empty;
            string strProcedure = string.Empty;

            OdbcDataAdapter da = new OdbcDataAdapter();
            // The ODBC connection opened here is used only by report 1; every other report runs
            // through objGen.ExecuteSQL with the connection string.
            con = new OdbcConnection(strConnection);
            con.Open();
            strReportName = strReportName.Replace(" ", "");

            // Read again from the session because the query-string path of Page_Load or
            // fillExecutiveCombo may have replaced it on an earlier request.
            strLoginId = (string)Session["LoginId"];

            // The branch filter applies to every report number and goes in as the thirteenth
            // argument of the procedure call.
            if (ddlBranch.SelectedIndex > 0)
            {
                strCriteria = " For " + lblBranch.Text + ddlBranch.SelectedItem;
                strBranchId = strBranchId + ddlBranch.SelectedValue;
            }
            else
            {
                strCriteria = " For All " + lblBranch.Text;
            }

            // Report 1 records the selection as space-separated key:value pairs, e.g.
            // "LoginUserID:U1 SalesmanId:S7 ItemId: ... ReportId:1", with empty values for unused
            // filters; the finished text is stored under Session["selection" + dtTimeStamp].
            if (strReportNo == "1")
            {
                strFprmula = "LoginUserID:" + strLoginId;

                // Index 0 is the prompt item, so only a real executive adds a SalesmanId value;
                // otherwise "SalesmanId:" is written with nothing after it.
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strFprmula = strFprmula + " SalesmanId:" + ddlExecutive.SelectedValue;
                    strSalesmanID = strSalesmanID + ddlExecutive.SelectedValue;
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                    strFprmula = strFprmula + " SalesmanId:";
                }

                strFprmula = strFprmula + " ItemId:" + strItemID;
                strFprmula = strFprmula + " CustomerID:" + strCustomerId;
                strFprmula = strFprmula + " RouteId:" + strRouteId;
                strFprmula = strFprmula + " DivisionId:" + strDivisionId;
                strFprmula = strFprmula + " BrandId:" + strBrandId;
                strFprmula = strFprmula + " ItemClassId:" + strItemClassId;
                strFprmula = strFprmula + " ItemGroupId:" + strItemGroupId;
                strFprmula = strFprmula + " FromDate:" + txtFromDate.Text;
                strFprmula = strFprmula + " ToDate:" + txtToDate.Text;
                strFprmula = strFprmula + " DistributorId:";
                strFprmula = strFprmula + " BranchId:";
                strFprmula = strFprmula + " ReportId:" + strReportNo;




               
                // Argument order is fixed by position: login, salesman, item, customer, route,
                // division, brand, item class, item group, from date, to date, distributor,
                // branch, report number and a quantity value that report 1 leaves empty. SqlText
                // doubles single quotes in the values it wraps so they stay inside their literals.
                strProcedure = "EXEC [pr_SelrarenOrderBookedReport] '" + strLoginId + "','" + SqlText(strSalesmanID) + "','" + strItemID + "','" + strCustomerId + "','" + SqlText(strRouteId) + "','" + SqlText(strDivisionId) + "','" + SqlText(strBrandId) + "','" + strItemClassId + "','" + SqlText(strItemGroupId) + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "','" + SqlText(strDistributoiId) + "','" + SqlText(strBranchId) + "','" + strReportNo+ "','' ";
                exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click() Exicuting SP : ", strProcedure);
                da = new OdbcDataAdapter(strProcedure, con);
                // A CommandTimeout of 0 makes the adapter wait for the procedure with no time
                // limit.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(dtSet);

                BindGridData(dtSet);
            }
            else if (strReportNo == "2")
            {
                strFprmula = "LoginUserID:" + strLoginId;

                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strFprmula = strFprmula + " SalesmanId:" + ddlExecutive.SelectedValue;
                    strSalesmanID = strSalesmanID + ddlExecutive.SelectedValue;
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                    strFprmula = strFprmula + " SalesmanId:";
                }

                strFprmula = strFprmula + " ItemId:" + strItemID;
                strFprmula = strFprmula + " CustomerID:" + strCustomerId;
                strFprmula = strFprmula + " RouteId:" + strRouteId;

                // Division id goes in only when a real division is chosen; otherwise the procedure
                // receives an empty division.
                if (ddlDivision.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + "and " + lblDivision.Text + ddlDivision.SelectedItem;
                    strFprmula = strFprmula + " DivisionId:" + ddlDivision.SelectedValue;
                    strDivisionId = ddlDivision.SelectedValue;
                }
                else
                {
                    strCriteria = "and " + lblDivision.Text;
                    strFprmula = strFprmula + " DivisionId:";
                }

                if (ddlBrand.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + " and " + lblBrand.Text + ddlBrand.SelectedItem;
                    strFprmula = strFprmula + " BrandId:" + ddlBrand.SelectedValue;
                    strBrandId = ddlBrand.SelectedValue;
                }
                else
                {
                    strCriteria = " and" + lblBrand.Text;
                    strFprmula = strFprmula + " BrandId:";
                }

                strFprmula = strFprmula + " ItemClassId:" + strItemClassId;

                if (ddlItemGroup.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + " and " + lblItemGrp.Text + ddlItemGroup.SelectedItem;
                    strFprmula = strFprmula + " ItemGroupId:" + ddlItemGroup.SelectedValue;
                    strItemGroupId = ddlItemGroup.SelectedValue;
                }
                else
                {
                    strCriteria = " and " + lblItemGrp.Text;
                    strFprmula = strFprmula + " ItemGroupId:";
                }


                strFprmula = strFprmula + " FromDate:" + txtFromDate.Text;
                strFprmula = strFprmula + " ToDate:" + txtToDate.Text;
                strFprmula = strFprmula + " DistributorId:";
                strFprmula = strFprmula + " BranchId:";
                strFprmula = strFprmula + " ReportId:" + strReportNo;

                
                string strQuantity = string.Empty;
                // The quantity drop-down's selected value becomes the fifteenth procedure
                // argument, which only this report fills.
                if (ddlQuantityC.SelectedIndex > 0)
                {
                    strCriteria = " and " + ddlQuantityC.SelectedValue;
                    strQuantity = ddlQuantityC.SelectedValue;
                }
                else
                {
                    strCriteria = " and ";
                }
                strProcedure = " EXEC [pr_SelrarenOrderBookedReport] '" + strLoginId + "','" + SqlText(strSalesmanID) + "','" + strItemID + "','" + strCustomerId + "','" + SqlText(strRouteId) + "','" + SqlText(strDivisionId) + "','" + SqlText(strBrandId) + "','" + strItemClassId + "','" + SqlText(strItemGroupId) + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "','" + SqlText(strDistributoiId) + "','" + SqlText(strBranchId) + "','" + strReportNo + "','" + SqlText(strQuantity) + "' ";
                dtSet = objGen.ExecuteSQL(strConnection, strProcedure);

                BindGridData(dtSet);
            }
            else if (strReportNo == "3")
            {
                strFprmula = "LoginUserID:" + strLoginId;

                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strSalesmanID = strSalesmanID + ddlExecutive.SelectedValue;
                    strFprmula = strFprmula + " SalesmanId:" + ddlExecutive.SelectedValue;
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                    strFprmula = strFprmula + " SalesmanId:";
                }

                strFprmula = strFprmula + " ItemId:" + strItemID;
                strFprmula = strFprmula + " CustomerID:" + strCustomerId;

                if (ddlRoute.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + " and " + lblRoute.Text + ddlRoute.SelectedItem;
                    strRouteId = ddlRoute.SelectedValue;
                    strFprmula = strFprmula + " RouteId:" + ddlRoute.SelectedValue;
                }
                else
                {
                    strCriteria = strCriteria + " and all " + lblRoute.Text;
                    strFprmula = strFprmula + " RouteId:";
                }

                strFprmula = strFprmula + " DivisionId:" + strDivisionId;
                strFprmula = strFprmula + " BrandId:" + strBrandId;
                strFprmula = strFprmula + " ItemClassId:" + strItemClassId;
                strFprmula = strFprmula + " ItemGroupId:" + strItemGroupId;
                strFprmula = strFprmula + " FromDate:" + txtFromDate.Text;
                strFprmula = strFprmula + " ToDate:" + txtToDate.Text;
                strFprmula = strFprmula + " DistributorId:";
                strFprmula = strFprmula + " BranchId:";
                     strFprmula = strFprmula + " ReportId:" + strReportNo;

                // Distributor id becomes the twelfth argument; the distributor is not written into
                // the formula text.
                if (ddlDistributor.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + " and " + lblDistributor.Text + ddlDistributor.SelectedItem;
                    strDistributoiId = ddlDistributor.SelectedValue;
                }
                else
                {
                    strCriteria = " and all " + lblDistributor.Text;
                }

                strProcedure = "EXEC [pr_SelrarenOrderBookedReport] '" + strLoginId + "','" + SqlText(strSalesmanID) + "','" + strItemID + "','" + strCustomerId + "','" + SqlText(strRouteId) + "','" + SqlText(strDivisionId) + "','" + SqlText(strBrandId) + "','" + strItemClassId + "','" + SqlText(strItemGroupId) + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "','" + SqlText(strDistributoiId) + "','" + SqlText(strBranchId) + "','" + strReportNo +"','' ";
                exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click() Exicuting SP : ", strProcedure);
                dtSet = objGen.ExecuteSQL(strConnection, strProcedure);

                BindGridData(dtSet);
            }
            else if (strReportNo == "4")
            {
                strFprmula = "LoginUserID:" + strLoginId;
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strSalesmanID = strSalesmanID + ddlExecutive.SelectedValue;
                    strFprmula = strFprmula + " SalesmanId:" + ddlExecutive.SelectedValue;
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                    strFprmula = strFprmula + " SalesmanId:";
                }

                strFprmula = strFprmula + " ItemId:" + strItemID;
                strFprmula = strFprmula + " CustomerID:" + strCustomerId;
                strFprmula = strFprmula + " RouteId:" + strRouteId;
                strFprmula = strFprmula + " DivisionId:" + strDivisionId;
                strFprmula = strFprmula + " BrandId:" + strBrandId;
                strFprmula = strFprmula + " ItemClassId:" + strItemClassId;
                strFprmula = strFprmula + " ItemGroupId:" + strItemGroupId;
                strFprmula = strFprmula + " FromDate:" + txtFromDate.Text;
                strFprmula = strFprmula + " ToDate:" + txtToDate.Text;
                strFprmula = strFprmula + " DistributorId:";
                strFprmula = strFprmula + " BranchId:";
                 strFprmula = strFprmula + " ReportId:" + strReportNo;

                strProcedure = "EXEC [pr_SelrarenOrderBookedReport] '" + strLoginId + "','" + SqlText(strSalesmanID) + "','" + strItemID + "','" + strCustomerId + "','" + SqlText(strRouteId) + "','" + SqlText(strDivisionId) + "','" + SqlText(strBrandId) + "','" + strItemClassId + "','" + SqlText(strItemGroupId) + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "','" + SqlText(strDistributoiId) + "','" + SqlText(strBranchId) + "','" + strReportNo + "','' ";
                dtSet = objGen.ExecuteSQL(strConnection, strProcedure);
                BindGridData(dtSet);
            }
            else if (strReportNo == "5")
            {
                strFprmula = "LoginUserID:" + strLoginId;
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strSalesmanID = strSalesmanID + ddlExecutive.SelectedValue;
                    strFprmula = strFprmula + " SalesmanId:" + ddlExecutive.SelectedValue;
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                    strFprmula = strFprmula + " SalesmanId:";
                }

                strFprmula = strFprmula + " ItemId:" + strItemID;
                strFprmula = strFprmula + " CustomerID:" + strCustomerId;
                strFprmula = strFprmula + " RouteId:" + strRouteId;
                strFprmula = strFprmula + " DivisionId:" + strDivisionId;
                strFprmula = strFprmula + " BrandId:" + strBrandId;
                strFprmula = strFprmula + " ItemClassId:" + strItemClassId;
                strFprmula = strFprmula + " ItemGroupId:" + strItemGroupId;
                strFprmula = strFprmula + " FromDate:" + txtFromDate.Text;
                strFprmula = strFprmula + " ToDate:" + txtToDate.Text;
                strFprmula = strFprmula + " DistributorId:";
                strFprmula = strFprmula + " BranchId:";
                 strFprmula = strFprmula + " ReportId:" + strReportNo;


                strProcedure = "EXEC [pr_SelrarenOrderBookedReport] '" + strLoginId + "','" + SqlText(strSalesmanID) + "','" + strItemID + "','" + strCustomerId + "','" + SqlText(strRouteId) + "','" + SqlText(strDivisionId) + "','" + SqlText(strBrandId) + "','" + strItemClassId + "','" + SqlText(strItemGroupId) + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "','" + SqlText(strDistributoiId) + "','" + SqlText(strBranchId) + "','" + strReportNo + "','' ";
                dtSet = objGen.ExecuteSQL(strConnection, strProcedure);
                BindGridData(dtSet);
            }
            else if (strReportNo == "7")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strSalesmanID = strSalesmanID + ddlExecutive.SelectedValue;
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }

                if (ddlRoute.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + " and " + lblRoute.Text + ddlRoute.SelectedItem;
                    strRouteId = ddlRoute.SelectedValue;
                }
                else
                {
                    strCriteria = " and all " + lblRoute.Text;
                }

                if (ddlDistributor.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + " and " + lblDistributor.Text + ddlDistributor.SelectedItem;
                    strDistributoiId = ddlDistributor.SelectedValue;
                }
                else
                {
                    strCriteria = " and all " + lblDistributor.Text;
                }

                strProcedure = " EXEC [pr_SelrarenOrderBookedReport] '" + strLoginId + "','" + SqlText(strSalesmanID) + "','" + strItemID + "','" + strCustomerId + "','" + SqlText(strRouteId) + "','" + SqlText(strDivisionId) + "','" + SqlText(strBrandId) + "','" + strItemClassId + "','" + SqlText(strItemGroupId) + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "','" + SqlText(strDistributoiId) + "','" + SqlText(strBranchId) + "','" + strReportNo + "','' ";

                dtSet = objGen.ExecuteSQL(strConnection, strProcedure);

                BindGridData(dtSet);
            }
            else if (strReportNo == "8")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strSalesmanID = strSalesmanID + ddlExecutive.SelectedValue;
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }
                strProcedure = " EXEC [pr_SelrarenOrderBookedReport] '" + strLoginId + "','" + SqlText(strSalesmanID) + "','" + strItemID + "','" + strCustomerId + "','" + SqlText(strRouteId) + "','" + SqlText(strDivisionId) + "','" + SqlText(strBrandId) + "','" + strItemClassId + "','" + SqlText(strItemGroupId) + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "','" + SqlText(strDistributoiId) + "','" + SqlText(strBranchId) + "','" + strReportNo + "','' ";

                dtSet = objGen.ExecuteSQL(strConnection, strProcedure);
                BindGridData(dtSet);
            }
            else if (strReportNo == "9")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strSalesmanID = strSalesmanID + ddlExecutive.SelectedValue;
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }

                strProcedure = " EXEC [pr_SelrarenOrderBookedReport] '" + strLoginId + "','" + SqlText(strSalesmanID) + "','" + strItemID + "','" + strCustomerId + "','" + SqlText(strRouteId) + "','" + SqlText(strDivisionId) + "','" + SqlText(strBrandId) + "','" + strItemClassId + "','" + SqlText(strItemGroupId) + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "','" + SqlText(strDistributoiId) + "','" + SqlText(strBranchId) + "','" + strReportNo + "','' ";
                dtSet = objGen.ExecuteSQL(strConnection, strProcedure);

                BindGridData(dtSet);
            }
            else if (strReportNo == "10")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strSalesmanID = strSalesmanID + ddlExecutive.SelectedValue;
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }
                strProcedure = " EXEC [pr_SelrarenOrderBookedReport] '" + strLoginId + "','" + SqlText(strSalesmanID) + "','" + strItemID + "','" + strCustomerId + "','" + SqlText(strRouteId) + "','" + SqlText(strDivisionId) + "','" + SqlText(strBrandId) + "','" + strItemClassId + "','" + SqlText(strItemGroupId) + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "','" + SqlText(strDistributoiId) + "','" + SqlText(strBranchId) + "','" + strReportNo + "','' ";
                dtSet = objGen.ExecuteSQL(strConnection, strProcedure);
                BindGridData(dtSet);
            }
            else if (strReportNo == "11")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strSalesmanID = strSalesmanID + ddlExecutive.SelectedValue;
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }

                strProcedure = " EXEC [pr_SelrarenOrderBookedReport] '" + strLoginId + "','" + SqlText(strSalesmanID) + "','" + strItemID + "','" + strCustomerId + "','" + SqlText(strRouteId) + "','" + SqlText(strDivisionId) + "','" + SqlText(strBrandId) + "','" + strItemClassId + "','" + SqlText(strItemGroupId) + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "','" + SqlText(strDistributoiId) + "','" + SqlText(strBranchId) + "','" + strReportNo + "','' ";
                dtSet = objGen.ExecuteSQL(strConnection, strProcedure);

                BindGridData(dtSet);
            }

            else if (strReportNo == "12")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strSalesmanID = strSalesmanID + ddlExecutive.SelectedValue;
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }
                strProcedure = " EXEC [pr_SelrarenOrderBookedReport] '" + strLoginId + "','" + SqlText(strSalesmanID) + "','" + strItemID + "','" + strCustomerId + "','" + SqlText(strRouteId) + "','" + SqlText(strDivisionId) + "','" + SqlText(strBrandId) + "','" + strItemClassId + "','" + SqlText(strItemGroupId) + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "','" + SqlText(strDistributoiId) + "','" + SqlText(strBranchId) + "','" + strReportNo + "','' ";
                dtSet = objGen.ExecuteSQL(strConnection, strProcedure);
                BindGridData(dtSet);
            }

            else if (strReportNo == "13")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strSalesmanID = strSalesmanID + ddlExecutive.SelectedValue;
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }
                strProcedure = " EXEC [pr_SelrarenOrderBookedReport] '" + strLoginId + "','" + SqlText(strSalesmanID) + "','" + strItemID + "','" + strCustomerId + "','" + SqlText(strRouteId) + "','" + SqlText(strDivisionId) + "','" + SqlText(strBrandId) + "','" + strItemClassId + "','" + SqlText(strItemGroupId) + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "','" + SqlText(strDistributoiId) + "','" + SqlText(strBranchId) + "','" + strReportNo + "','' ";
                dtSet = objGen.ExecuteSQL(strConnection, strProcedure);
                BindGridData(dtSet);
            }
            else
            {
                lblError.Text = "Please Select Report to view.. ";
            }

            // Stored on every completed run so btnExcel_Click on a later postback can put it in
            // the export header.
            ViewState["Criteria"] = strCriteria;

            // Timestamp of the form four-digit year, three-letter month, day, 12-hour hour,
            // minutes and seconds, all run together.
            string strDateSep = Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            // Prefixing the session user id keeps the keys of two runs in the same session
            // distinct as long as they are at least a second apart.
            dtTimeStamp = (string)Session["UserId"] + strDateSep;
            Session["dtTimeStamp"] = dtTimeStamp;

            // Both entries are keyed by the same stamp that lnkBtnFavoutrite_Click later passes as
            // ID, tying the saved selection to this run.
            Session["fvrowGrp" + dtTimeStamp] = "";

            Session["selection" + dtTimeStamp] = strFprmula;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click()", ex.ToString());
        }
        finally
        {
            if (con != null)
            {
                // Runs on success and failure, so the ODBC connection opened for report 1 is
                // released either way.
                con.Dispose();
            }
        }
    }
    private DataSet ExecuteSQL(string strConnection, string strSqlQuery)
    {
        var strconnection = ConfigurationSettings.AppSettings["SqlConnectionString"];

        var cnn = new System.Data.SqlClient.SqlConnection(strconnection);

        System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(strSqlQuery.Trim(), cnn);

        DataSet ds = new DataSet();
        
        da.Fill(ds);

        return ds;
    }
    /// <summary>
    /// Doubles every single quote so a value can sit inside a '...' SQL literal, e.g. O'Neil
    /// becomes O''Neil; null is returned as null.
    /// </summary>
    private static string SqlText(string strValue)
    {
        return strValue == null ? strValue : strValue.Replace("'", "''");
    }
    protected void btReset_Click(object sender, EventArgs e)
    {
        ResetDefault();
    }
    /// <summary>
    /// Writes the cached report as an Excel-style file next to the page and opens it in a new
    /// browser window. The data comes from Session["ReportData"], so it reflects the last run that
    /// found rows, not the current filter state.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string Fromdate = string.Empty;
        string error = string.Empty;
        string strPath = string.Empty;
        try
        {
            Export objExport = new Export();
            string strReportName = (string)ViewState["ReportName"];
            string strUser = (string)ViewState["ReportName"];
            string strHead = string.Empty;
            string strCriteria = string.Empty;
            string strReportHead = string.Empty;
            // Despite its name, this variable holds the relative file name
            // "<UserName>_<ReportName>_<stamp>.xls"; it is used both for the disk path and for the
            // URL the browser opens.
            error = (string)Session["UserName"] + "_" + strReportName + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            strPath = Server.MapPath(error);
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            // When no Go run has stored criteria this postback chain, ViewState returns null,
            // which differs from "", so the header still begins "Generated for".
            if ((string)ViewState["Criteria"] != "")
            {
                strCriteria = "Generated for " + (string)ViewState["Criteria"] + ",";
            }
            strCriteria = strCriteria + " Generated On " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");

            strReportHead = "Period: " + txtFromDate.Text + " to " + txtToDate.Text;
            // The export helper turns the cached data set plus company name, report name, criteria
            // and period into the text written to the file.
            string strPara = objExport.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], strReportName, strCriteria, strReportHead, strHead, (DataSet)Session["ReportData"], true, true);

            // AppendText adds to an existing file of the same name, so two exports within the same
            // second go into one file.
            System.IO.StreamWriter file = System.IO.File.AppendText(strPath);
            file.WriteLine(strPara);
            file.Close();
            // Session["IsExcel"] must hold a value whose text converts to a boolean; a missing
            // value throws here and lands in the catch, skipping SaveAsExcel.
            bool isExcelApplication = Convert.ToBoolean(Session["IsExcel"].ToString());

            if (isExcelApplication)
            {
                objGen.SaveAsExcel(strPath);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnExcel_Click()", ex.ToString());
        }
        // Built outside the try block, so the popup is registered even if writing the file failed.
        string strScript = "<script language=JavaScript>window.open('" + error + "','UserMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The fixed key "clientScript" stops the script from being registered twice in one
        // request.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }
    }
    /// <summary>
    /// Page method callable from client script; it only builds the ImageGallary.aspx URL for the
    /// given order id and touches no data.
    /// </summary>
    [WebMethod]
    public static string ShowImage(string orderId)
    {
        string s = "ImageGallary.aspx?OrderId=" + orderId;
       return s;
    }
    /// <summary>
    /// Aligns each data cell right when its text parses as a decimal and left otherwise, e.g.
    /// "1250.50" goes right and "N/A" goes left. Cells 1 to ColumnCount are checked, cell 0 never
    /// is, so the grid must render at least ColumnCount + 1 cells per row; a shorter row raises an
    /// index error that the catch logs, leaving the remaining cells of that row unaligned.
    /// </summary>
    protected void dgReport_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        string cTextValue = string.Empty;
        decimal result;
        // ColumnCount is written by BindGridData before it binds, so it matches the table being
        // bound.
        int colCount = (int)ViewState["ColumnCount"];
        try
        {
            for (int i = 1; i <= colCount; i++)
            {
                if (e.Item != null)
                {
                    TableCell tablecell = (TableCell)e.Item.Cells[i];

                    cTextValue = tablecell.Text;

                    // TryParse uses the current culture, so the decimal and thousands separators
                    // of that culture decide which cells count as numbers; header and footer rows
                    // pass through the same test.
                    bool isValid = decimal.TryParse(cTextValue, out result);

                    if (isValid)
                    {
                        tablecell.HorizontalAlign = HorizontalAlign.Right;
                    }
                    else
                    {
                        tablecell.HorizontalAlign = HorizontalAlign.Left;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :dgReport_ItemDataBound()", ex.ToString());
        }
    }
    
    /// <summary>
    /// Clears the previous result and prepares the filters for the newly chosen report. Every
    /// optional filter is hidden first and then turned on only for the report that uses it, so
    /// switching reports never leaves stale filters visible. Each setup block needs both the value
    /// and the visible text of the report item to match.
    /// </summary>
    protected void ddlReport_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strObjective = "";
        try
        {
            lblError.Text = "";
            // Pager links and grid are cleared first so the old report's rows are not shown under
            // the new report's filters.
            navigatorSetting(false);
            dgReport.DataSource = null;
            dgReport.DataBind();
            strReportNo = ddlReport.SelectedValue.ToString();
            strReportName = ddlReport.SelectedItem.Text.ToString();
            strHeaderCriteria = "Report For:'" + strReportName + "'";
            strLoginId = (string)Session["LoginId"];
            // Resetting the branch before fillExecutiveCombo makes the executive list go back to
            // every subordinate rather than one branch.
            ddlBranch.SelectedIndex = 0;
            fillExecutiveCombo();

            if (strReportNo != "3")
            {
                ddlDistributor.Visible = false;
                ddlRoute.Visible = false;

              
                // Distributor caption is refreshed from configuration; a blank result keeps the
                // existing label text, which the prompt Substring still needs to end in " :".
                strObjective = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select ControlName from reportcontrolMaster where ControlId='DISTRIBUTOR'");
                if (!string.IsNullOrEmpty(strObjective))
                {
                    lblDistributor.Text = strObjective + " :";
                }
                

                lblRoute.Visible = false;
                lblDistributor.Visible = false;
            }

            setDate();

            // Route and quantity controls are hidden here for every report, including 3 and 7,
            // which turn them back on below.
            ddlExecutive.SelectedIndex = 0;
            SalesDiv1.Visible = false;
            SalesDiv2.Visible = false;
            lblRoute.Visible = false;
            ddlRoute.Visible = false;
            ddlQuantityC.Visible = false;
            lblQc.Visible = false;

            ddlBranch.Visible = true;
            lblBranch.Visible = true;

          

            // Renaming the list item text for report 2 would skip this setup, leaving its filters
            // hidden and unloaded even though btnGo_Click still reads them.
            if ((strReportNo == "2") && (strReportName == "Sku wise Sales"))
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

                    // Division, brand and item group lists come from SubGroupMaster rows of the
                    // matching groupID; each gets a "Select ..." prompt at index 0.
                    ddlDivision.DataSource = objGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='DIVISION'");
                    ddlDivision.DataTextField = "Name";
                    ddlDivision.DataValueField = "id";
                    ddlDivision.DataBind();
                    ddlDivision.Items.Insert(0, "Select " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2));

                    ddlBrand.DataSource = objGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='BRAND'");
                    ddlBrand.DataTextField = "Name";
                    ddlBrand.DataValueField = "id";
                    ddlBrand.DataBind();
                    ddlBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));


                    ddlItemGroup.DataSource = objGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='ITEMGROUP'");

                    ddlItemGroup.DataTextField = "Name";
                    ddlItemGroup.DataValueField = "id";
                    ddlItemGroup.DataBind();
                    ddlItemGroup.Items.Insert(0, "Select " + lblItemGrp.Text.Substring(0, lblItemGrp.Text.Length - 2));

                }
                catch (Exception ex)
                {
                    exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :ddlReport_SelectedIndexChanged()", ex.ToString());
                }

            }
            
            

            if ((strReportNo == "3") && (strReportName == "Partywise Sales"))
            {
                lblRoute.Visible = true;
                ddlRoute.Visible = true;
                lblDistributor.Visible = true;
                ddlDistributor.Visible = true;
                // On the query-string path the user id is looked up again from the login name
                // alone and saved to the session before the lists are built.
                if (Request.QueryString.AllKeys.Contains("userid") && Request.QueryString.AllKeys.Contains("password"))
                {
                    strLoginId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select id from usermaster where login='" + SqlText(Request.QueryString["userid"]) + "' ");
                    Session["LoginId"] = strLoginId;
                    strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
                    // Routes are those of customers returned by fnGetCustomersOnly for the user,
                    // with blank route names or ids left out.
                    ddlRoute.DataSource = objGen.ExecuteSQL(strConnection, " select distinct RouteName,RouteID from PCustomer where customerid in (select distinct customerid from fnGetCustomersOnly('" + strLoginId + "')) and RouteName<>''and  RouteID<>''  order by RouteName");
                    ddlRoute.DataTextField = "RouteName";
                    ddlRoute.DataValueField = "RouteID";
                    ddlRoute.DataBind();
                    ddlRoute.Items.Insert(0, "Select " + lblRoute.Text.Substring(0, lblRoute.Text.Length - 2));
                    // Distributors are those in areas whose AreaParentId contains the user's area
                    // id anywhere, since the LIKE pattern wraps it in % on both sides; an area id
                    // of "A1" therefore also matches parent ids containing "A10".
                    ddlDistributor.DataSource = objGen.ExecuteSQL(strConnection, "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + strUseAreaID + "%')) order by distributor ASC ");
                    ddlDistributor.DataTextField = "Name";
                    ddlDistributor.DataValueField = "ID";
                    ddlDistributor.DataBind();
                    ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));

                }
                else
                {
                    strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
                    ddlRoute.DataSource = objGen.ExecuteSQL(strConnection, " select distinct RouteName,RouteID from PCustomer where customerid in (select distinct customerid from fnGetCustomersOnly('" + strLoginId + "')) and RouteName<>''and  RouteID<>''  order by RouteName");
                    ddlRoute.DataTextField = "RouteName";
                    ddlRoute.DataValueField = "RouteID";
                    ddlRoute.DataBind();
                    ddlRoute.Items.Insert(0, "Select " + lblRoute.Text.Substring(0, lblRoute.Text.Length - 2));
                    ddlDistributor.DataSource = objGen.ExecuteSQL(strConnection, "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + strUseAreaID + "%')) order by distributor ASC ");
                    ddlDistributor.DataTextField = "Name";
                    ddlDistributor.DataValueField = "ID";
                    ddlDistributor.DataBind();
                    ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                }

            }
            else if ((strReportNo == "7") && (strReportName == "DistributorWise Sales"))
            {

                lblRoute.Visible = true;
                ddlRoute.Visible = true;
                lblDistributor.Visible = true;
                ddlDistributor.Visible = true;
                lblExecutive.Visible = true;
                ddlExecutive.Visible = true;
                if (Request.QueryString.AllKeys.Contains("userid") && Request.QueryString.AllKeys.Contains("password"))
                {
                    strLoginId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select id from usermaster where login='" + SqlText(Request.QueryString["userid"]) + "' ");
                    Session["LoginId"] = strLoginId;
                    strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
                    ddlRoute.DataSource = objGen.ExecuteSQL(strConnection, " select distinct RouteName,RouteID from PCustomer where customerid in (select distinct customerid from fnGetCustomersOfUser('" + strLoginId + "')) and RouteName<>''and  RouteID<>''  order by RouteName");
                    ddlRoute.DataTextField = "RouteName";
                    ddlRoute.DataValueField = "RouteID";
                    ddlRoute.DataBind();
                    ddlRoute.Items.Insert(0, "Select " + lblRoute.Text.Substring(0, lblRoute.Text.Length - 2));
                    ddlDistributor.DataSource = objGen.ExecuteSQL(strConnection, "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + strUseAreaID + "%')) order by distributor ASC ");
                    ddlDistributor.DataTextField = "Name";
                    ddlDistributor.DataValueField = "ID";
                    ddlDistributor.DataBind();
                    ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));

                }
                else
                {
                    strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
                    ddlRoute.DataSource = objGen.ExecuteSQL(strConnection, " select distinct RouteName,RouteID from PCustomer where customerid in (select distinct customerid from fnGetCustomersOfUser('" + strLoginId + "')) and RouteName<>''and  RouteID<>''  order by RouteName");
                    ddlRoute.DataTextField = "RouteName";
                    ddlRoute.DataValueField = "RouteID";
                    ddlRoute.DataBind();
                    ddlRoute.Items.Insert(0, "Select " + lblRoute.Text.Substring(0, lblRoute.Text.Length - 2));
                    ddlDistributor.DataSource = objGen.ExecuteSQL(strConnection, "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + strUseAreaID + "%')) order by distributor ASC ");
                    ddlDistributor.DataTextField = "Name";
                    ddlDistributor.DataValueField = "ID";
                    ddlDistributor.DataBind();
                    ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                }

            }
            else if ((strReportNo == "8") && (strReportName == "DSR Summury"))
            {      
                ddlBranch.Visible = false;
                lblBranch.Visible = false;
            }
            else if ((strReportNo == "9") && (strReportName == "Attendance"))
            {
                ddlBranch.Visible = false;
                lblBranch.Visible = false;
            }
            else if ((strReportNo == "10") && (strReportName == "DSR Report"))
            {
                ddlBranch.Visible = false;
                lblBranch.Visible = false;
            }


        }
        catch(Exception ex)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :ddlReport_SelectedIndexChanged()", ex.ToString());
        }
    }
    /// <summary>
    /// Shows the first table of a result or a "Record not found.." message. With rows it resets
    /// paging to the first page, caches the whole data set in Session["ReportData"] for paging and
    /// export, and enables the pager, export and favourite controls; with no table or no rows it
    /// clears the grid and disables them. An empty result leaves the earlier cached data set in the
    /// session.
    /// </summary>
    public void BindGridData(DataSet DsReport)
    {
        try
        {
            if (DsReport.Tables.Count > 0)
            {
                // Set before binding because the ItemDataBound handler fired by DataBind reads it
                // for every row.
                ViewState["ColumnCount"] = DsReport.Tables[0].Columns.Count;
                if (DsReport.Tables[0].Rows.Count > 0)
                {
                    // Without this reset a new, shorter result could open on a page index left
                    // from the previous report.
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
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :BindGridData()", ex.ToString());
        }

    }
    /// <summary>
    /// Loads the current user's id, name, type and area into the page fields. With no credentials
    /// in the URL it uses Session["UserId"] and hides the name labels; with credentials it finds
    /// the user by login and hashed password and shows the user's name and the name of the parent
    /// from organizationtree. A missing Session["UserId"] throws at ToString and only reaches the
    /// log.
    /// </summary>
    private void IsAuthorizedUser()
    {
        try
        {
            exp.WriteToLog("IsAuthorizedUser", "Start IsAuthorizedUser code");
            string strcon = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
            string strLoginId = string.Empty;
            DataSet dtUsers = new DataSet();

            if (!Request.QueryString.AllKeys.Contains("userid") && !Request.QueryString.AllKeys.Contains("password"))
            {

                if (!string.IsNullOrEmpty(Session["UserId"].ToString()))
                {
                    strLoginId = (string)Session["UserId"];
                    string strQry = string.Format("select id,Name,type,Areaid from usermaster where id='{0}'", strLoginId.ToString());
                    dtUsers = objGen.ExecuteSQL(strcon, strQry);
                    if (dtUsers != null)
                    {
                        // When several rows come back the fields end up holding the last row's
                        // values.
                        for (int i = 0; i < dtUsers.Tables[0].Rows.Count; i++)
                        {
                            userid = dtUsers.Tables[0].Rows[i]["id"].ToString();
                            username = dtUsers.Tables[0].Rows[i]["Name"].ToString();
                            usertype = dtUsers.Tables[0].Rows[i]["type"].ToString();
                            userarea = dtUsers.Tables[0].Rows[i]["Areaid"].ToString();
                            lblLoginUserName.Text = "";
                            lblLoginUserName.Visible = false;
                            lblManagerName.Text = "";
                            lblManagerName.Visible = false;
                        }
                    }
                }
            }
            else
            {
                string strLoginQuery = string.Format("select id from usermaster where Login='{0}' and password='{1}'", SqlText(Request.QueryString["userid"].ToString()), SqlText(PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"].ToString())));
                strLoginId = objGen.ReturnScaler(strcon, strLoginQuery);
                string strQry = string.Format("select id,Name,type,Areaid from usermaster where id='{0}'", strLoginId.ToString());
                dtUsers = objGen.ExecuteSQL(strcon, strQry);
                if (dtUsers != null)
                {
                    for (int i = 0; i < dtUsers.Tables[0].Rows.Count; i++)
                    {
                        userid = dtUsers.Tables[0].Rows[i]["id"].ToString();
                        username = dtUsers.Tables[0].Rows[i]["Name"].ToString();
                        usertype = dtUsers.Tables[0].Rows[i]["type"].ToString();
                        userarea = dtUsers.Tables[0].Rows[i]["Areaid"].ToString();
                        lblLoginUserName.Visible = true;
                        lblLoginUserName.Text = "User Name:" + dtUsers.Tables[0].Rows[i]["Name"].ToString();
                        lblManagerName.Visible = true;
                        strQuery = "select Name from USERMASTER where id in(select ParentId from organizationtree where userid='" + userid + "')";
                        strManagerName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"].ToString(), strQuery);
                        lblManagerName.Text = "Manager Name:" + strManagerName;
                    }


                }
            }

            exp.WriteToLog("IsAuthorizedUser", "End IsAuthorizedUser code");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ReportUserAchivementPoints.aspx.cs :IsAuthorizedUser()", ex.ToString());
        }

    }
    /// <summary>
    /// Fills the date boxes with the first and last day of the current month in dd-MMM-yyyy form;
    /// for a 30-day month the range runs from day 01 to day 30, and DaysInMonth gives 29 for a
    /// leap-year February.
    /// </summary>
    public void setDate()
    {
        try
        {
            DateTime today = DateTime.Today;
            int days = System.DateTime.DaysInMonth(today.Year, today.Month);
            DateTime firstDay = new DateTime(today.Year, today.Month, 1);
            DateTime lastDay = new DateTime(today.Year, today.Month, days);
            txtFromDate.Text = firstDay.ToString("dd-MMM-yyyy");
            txtToDate.Text = lastDay.ToString("dd-MMM-yyyy");

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :setDate()", ex.ToString());
        }
    }
    /// <summary>
    /// Puts the page back to its starting state: current-month dates, no branch or executive, the
    /// executive list rebuilt for the login user, report-specific filters hidden, no report
    /// selected and an empty grid.
    /// </summary>
    public void ResetDefault()
    {
        try
        {
            lblError.Text = "";
            setDate();
            ddlExecutive.SelectedIndex = 0;
            ddlBranch.SelectedIndex = 0;
            fillExecutiveCombo();

            if (!Request.QueryString.AllKeys.Contains("userid") && !Request.QueryString.AllKeys.Contains("password"))
            {
                strLoginId = (string)Session["LoginId"];
                strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
                strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>'' and  id<>'' order by name";
            }
            else
            {
                strLoginId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select id from usermaster where login='" + SqlText(Request.QueryString["userid"]) + "' ");
                Session["LoginId"] = strLoginId;
                strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
                strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>'' and  id<>'' order by name";
            }


          
            ddlExecutive.DataSource = objGen.FillCombo(strConnection, "SalesmanTbl", strQuery);
            ddlExecutive.DataTextField = "name";
            ddlExecutive.DataValueField = "id";
            ddlExecutive.DataBind();
            ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length - 2));
            ddlExecutive.SelectedIndex = 0;

            // These tests use list positions, not report values, so they depend on the order of
            // items in ddlReport; they must run before the report selection is reset to 0 below.
            if (ddlReport.SelectedIndex == 2)
            {
                ddlDivision.SelectedIndex = 0;
                ddlBrand.SelectedIndex = 0;
                SalesDiv1.Visible = false;
                SalesDiv2.Visible = false;
            }

            if ((ddlReport.SelectedIndex == 3) || (ddlReport.SelectedIndex == 6))
            {
                ddlRoute.SelectedIndex = 0;
                lblRoute.Visible = false;
                ddlRoute.Visible = false;
                ddlDistributor.SelectedIndex = 0;
                lblDistributor.Visible = false;
                ddlDistributor.Visible = false;
            }
            // After this the report list shows its prompt, so btnGo_Click would only show the
            // "Please Select Report" message until a report is chosen again.
            ddlReport.SelectedIndex = 0;
            navigatorSetting(false);
            dgReport.DataSource = null;
            dgReport.DataBind();

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :ResetDefault()", ex.ToString());
        }
    }
  
    /// <summary>
    /// Narrows the route and distributor lists to the chosen executive, but only for the lists that
    /// are currently visible. Choosing the prompt item sends its own text as the value, e.g.
    /// "Select Executive", which matches no user, so each list is left with only its prompt.
    /// </summary>
    protected void ddlExecutive_SelectedIndexChanged(object sender, EventArgs e)
    {
        navigatorSetting(false);

        string AreaName = string.Empty;

        if (ddlRoute.Visible == true)
        {

            // Routes are those of customers linked to the executive through
            // CUSTOMERDIVISIONSALESMAN, with blank route names or ids skipped.
            strQuery = " select distinct Pcustomer.RouteID,Pcustomer.RouteName  from Usermaster um, Pcustomer,CUSTOMERDIVISIONSALESMAN CDSM  where CDSM.CustomerId=Pcustomer.CustomerId and um.id=CDSM.userid and Pcustomer.RouteName<>''and  Pcustomer.RouteID<>''  ";
            strQuery = strQuery + " and UM.id='" + SqlText(ddlExecutive.SelectedValue.ToString()) + "' order by RouteName";

            ddlRoute.DataSource = objGen.ExecuteSQL(strConnection, strQuery);
            ddlRoute.DataTextField = "RouteName";
            ddlRoute.DataValueField = "RouteID";
            ddlRoute.DataBind();
            ddlRoute.Items.Insert(0, "Select " + lblRoute.Text.Substring(0, lblRoute.Text.Length - 2));
        }

        if (ddlDistributor.Visible == true)
        {

            // The executive's own area id replaces the login user's area in the same
            // contains-match distributor query used elsewhere.
            AreaName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + SqlText(ddlExecutive.SelectedValue.ToString()) + "'");
            ddlDistributor.DataSource = objGen.ExecuteSQL(strConnection, "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + AreaName + "%')) order by distributor ASC ");          
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "ID";
            ddlDistributor.DataBind();
            ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
            // The grid is cleared because the distributor choice that produced it no longer exists
            // in the rebuilt list.
            dgReport.DataSource = null;
            dgReport.DataBind();
        }

        lblError.Text = "";
    }
    /// <summary>
    /// The three pager handlers are identical: the command argument is the page index to show, and
    /// the grid is rebound to the cached data set instead of rerunning the procedure. They need
    /// Session["ReportData"] set by BindGridData, and the export and favourite buttons are enabled
    /// again because Page_Load disabled them at the start of this request.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = Int32.Parse(e.CommandArgument.ToString());
        dsReport = (DataSet)Session["ReportData"];
        Colno = dsReport.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        // Binding the DataSet with no DataMember makes the grid use its first table, the same
        // table BindGridData bound.
        dgReport.DataSource = dsReport;
        dgReport.DataBind();
        btnExcel.Enabled = true;
        lnkBtnFavoutrite.Enabled = true;
    }
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = System.Int32.Parse(e.CommandArgument.ToString());
        dsReport = (DataSet)Session["ReportData"];
        Colno = dsReport.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = dsReport;
        dgReport.DataBind();
        btnExcel.Enabled = true;
        lnkBtnFavoutrite.Enabled = true;
    }
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = System.Int32.Parse(e.CommandArgument.ToString());
        dsReport = (DataSet)Session["ReportData"];
        Colno = dsReport.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = dsReport;
        dgReport.DataBind();
        btnExcel.Enabled = true;
        lnkBtnFavoutrite.Enabled = true;
    }
    /// <summary>
    /// The three pager links always change visibility together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Limits the brand and item group lists to items of the chosen division, each rebuilt with a
    /// fresh prompt at index 0. If the prompt is chosen, its text is used as the division id, so
    /// both lists end up with only their prompts.
    /// </summary>
    protected void ddlDivision_SelectedIndexChanged(object sender, EventArgs e)
    {
        strQuery = "select Distinct BrandId as Id,Brand  as Name from PItem where Divisionid='" + SqlText(ddlDivision.SelectedValue) + "' order by Brand";
        
        ddlBrand.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        ddlBrand.DataTextField = "Name";
        ddlBrand.DataValueField = "id";
        ddlBrand.DataBind();
        ddlBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));
        strQuery = "";

      

        

        strQuery = "";
        strQuery = "select distinct  ITEMGROUPID as ID , ITEMGROUP as Name from PItem where Divisionid='" + SqlText(ddlDivision.SelectedValue) + "' order by ITEMGROUP";

      
        ddlItemGroup.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        ddlItemGroup.DataTextField = "Name";
        ddlItemGroup.DataValueField = "id";
        ddlItemGroup.DataBind();
        ddlItemGroup.Items.Insert(0, "Select " + lblItemGrp.Text.Substring(0, lblItemGrp.Text.Length - 2));

    }
    /// <summary>
    /// Limits the item group list to items of the chosen brand; only the second query built here is
    /// run.
    /// </summary>
    protected void ddlBrand_SelectedIndexChanged(object sender, EventArgs e)
    {
        strQuery = "select distinct ITEMCLASSId as ID ,ITEMCLASS as Name from PItem where BrandId='" + SqlText(ddlBrand.SelectedValue) + "' order by ITEMCLASS";
      
        strQuery = "select distinct  ITEMGROUPID as ID , ITEMGROUP as Name from PItem where BrandId='" + SqlText(ddlBrand.SelectedValue) + "' order by ITEMGROUP";

        ddlItemGroup.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        ddlItemGroup.DataTextField = "Name";
        ddlItemGroup.DataValueField = "id";
        ddlItemGroup.DataBind();
        ddlItemGroup.Items.Insert(0, "Select " + lblItemGrp.Text.Substring(0, lblItemGrp.Text.Length - 2));
    }
    /// <summary>
    /// Rebuilds the executive list for the chosen branch; errors are logged and the previous list
    /// stays.
    /// </summary>
    protected void ddlBranch_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            fillExecutiveCombo();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :ddlBranch_SelectedIndexChanged()", ex.ToString());
        }
    }
    /// <summary>
    /// Fills the executive list for the login user's subordinates, limited to the chosen branch
    /// when one is selected. With no branch it builds the same list as Page_Load, including the
    /// query-string login lookup, and selects the prompt.
    /// </summary>
    public void fillExecutiveCombo()
    {
        strLoginId = (string)Session["LoginId"];

        if ((ddlBranch.SelectedIndex) > 0)
        {
            // The branch value is quoted for the IN list, which therefore always holds exactly one
            // branch id.
            string strBranch = SqlText(ddlBranch.SelectedItem.Value);
            string strExecutive = "select id,name from usermaster where BranchID in ('" + strBranch + "') and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and type=2  and name<>'' and  id<>''  order by name";

            ddlExecutive.DataSource = objGen.FillCombo(strConnection, "SalesmanTbl", strExecutive);
            ddlExecutive.DataTextField = "name";
            ddlExecutive.DataValueField = "id";
            ddlExecutive.DataBind();
            ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length - 2));
        }
        else
        {


            if (!Request.QueryString.AllKeys.Contains("userid") && !Request.QueryString.AllKeys.Contains("password"))
            {
                strLoginId = (string)Session["LoginId"];
                strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
                strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>'' and  id<>'' order by name";
            }
            else
            {
                strLoginId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select id from usermaster where login='" + SqlText(Request.QueryString["userid"]) + "' ");
                Session["LoginId"] = strLoginId;
                strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
                strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>'' and  id<>'' order by name";
            }

            ddlExecutive.DataSource = objGen.FillCombo(strConnection, "SalesmanTbl", strQuery);
            ddlExecutive.DataTextField = "name";
            ddlExecutive.DataValueField = "id";
            ddlExecutive.DataBind();
            ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length - 2));
            ddlExecutive.SelectedIndex = 0;
        }
    }
    /// <summary>
    /// Handles the grid's "goto" command by opening the order image viewer for the order id carried
    /// in the command argument; other command names are ignored.
    /// </summary>
    protected void dgReport_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        if (e.CommandName == "goto")
        {
            ImageButton btn = (ImageButton)e.CommandSource;

            string strUrl = "selrarenImageViewer.aspx?OrderID=" + e.CommandArgument.ToString();
            string strScript = "<Script language=javascript>mywin=window.open('','insert','status=no,width=900,height=300,left=50,top=220');mywin.location.href='" + strUrl + "';mywin.focus();" + "</script>";

            // Response.Write emits the script ahead of the page markup in this response, which is
            // enough for the browser to run the popup code as the page loads.
            Response.Write(strScript);
        }
    }
    /// <summary>
    /// Opens AddFavouriteReport.aspx in a new window with a title built from the report name and a
    /// timestamp, and passes the stamp of the last Go run as ID. Only report numbers 1 to 5 get a
    /// title; any other report sends an empty one. If Go has not run in this session, ID is empty.
    /// </summary>
    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
        dtTimeStamp = (string)Session["dtTimeStamp"];
        string strRptTitle = string.Empty;
        // Fixed control id that the favourite page receives for every report on this page.
        string strControlId = "588";
        string strreportNo = ddlReport.SelectedValue;
        if (strreportNo == "1")
        {
            strRptTitle = "Productive Call Details_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (strreportNo == "2")
        {
            strRptTitle = "Sku wise Sales_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (strreportNo == "3")
        {
            strRptTitle = "Partywise Sales_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (strreportNo == "4")
        {
            strRptTitle = "Login Details_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (strreportNo == "5")
        {
            strRptTitle = "Areawise Sales_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }

        string strWinParm = "AddFavouriteReport.aspx?ControlId=" + strControlId + "&RptTitle=" + strRptTitle + "&selection=''&ReportHead=''&ID=" + dtTimeStamp;

        string strScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");mywin.location.href=\"" + strWinParm + "\";" + "mywin.focus();</script>";
        Response.Write(strScript);
    }
}

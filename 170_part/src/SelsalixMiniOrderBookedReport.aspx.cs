/*
 * Runs a report page where a user picks one of several numbered order and sales reports, sets
 * filters, and views the result in a paged grid. On the first request, IsAuthorizedUser identifies
 * the user either from the session or from userid/password query-string values. Page_Load then
 * fills the executive and branch lists and sets the dates to the current month. Changing the
 * report shows only the filters that report uses and loads their lists. btnGo_Click turns the
 * filters into one EXEC call with fifteen positional arguments, binds the first result table, and
 * keeps the DataSet in session for paging and the Excel export. It also stores a timestamp key and
 * a selection string in session, which the favourite link later passes on.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using System.Web.Services;
public partial class SelsalixMiniOrderBookedReport : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Read from the ConnectionString app setting when the page object is built. If the setting is
    /// absent, ToString throws before any handler runs.
    /// </summary>
    string strConnection = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
    string strQuery = "";
    string strHeaderCriteria = string.Empty;
    /// <summary>
    /// Describes the chosen filters in words. btnGo_Click builds it, saves it in
    /// ViewState["Criteria"], and btnExcel_Click reads it for the title line of the export.
    /// </summary>
    string strCriteria = string.Empty;
    string strReportNo = string.Empty;
    string strReportName = string.Empty;
    /// <summary>
    /// Key suffix made from Session["UserId"] plus the current time in btnGo_Click. The favourite
    /// link sends it as its ID parameter so the session entries stored under it can be found.
    /// </summary>
    string dtTimeStamp = string.Empty;
    string strLoginId = string.Empty;
    string strUseAreaID = string.Empty;
    string strManagerName = string.Empty;
    /// <summary>
    /// Filled from Session["ReportData"] by the three paging handlers. Page fields are rebuilt on
    /// every request, so nothing here carries over between postbacks.
    /// </summary>
    DataSet dsReport = new DataSet();
    int Colno;
    OdbcConnection conOdbc = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    static string strOrderId = string.Empty;
    /// <summary>
    /// These four are filled by IsAuthorizedUser from the usermaster row. Page_Load lets the page
    /// load only when all four are nonempty.
    /// </summary>
    string userid = string.Empty;
    string usertype = string.Empty;
    string userarea = string.Empty;
    string username = string.Empty;

    /// <summary>
    /// Runs on every request, but the lookups, authorization and list filling happen only on the
    /// first one; postbacks keep list contents through view state.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        // A DataSource is not kept across requests, so here it is normally null and both buttons
        // start disabled. BindGridData and the paging handlers enable them again when they bind
        // rows in the same request.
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
        if (!IsPostBack)
        {
            strLoginId = (string)Session["LoginId"];
            string strLevelId = "SALESMAN";
            // Looks up the display name of the SALESMAN control row, which becomes the executive
            // label below. An empty result leaves the label as set in markup.
            string strLevel = objGen.ReturnScaler(strConnection, "select controlname from reportcontrolmaster  where controlid='" + strLevelId + "' ");

            // Must run before the check below, because it is what fills userid, usertype, userarea
            // and username.
            IsAuthorizedUser();
            if ((!string.IsNullOrEmpty(userid)) && (!string.IsNullOrEmpty(usertype)) && (!string.IsNullOrEmpty(userarea)) && (!string.IsNullOrEmpty(username)))
            {
                if (strLevel.Length != 0)
                {
                    string name = strLevel;
                    // Capitalises the first letter and lowercases the rest, e.g. "ABC" becomes
                    // "Abc :". The " :" suffix is what the later Substring(0, Length - 2) calls
                    // strip to build "Select Abc".
                    lblExecutive.Text = char.ToUpper(name[0]) + name.Substring(1).ToLower() + " :";
                }
                lblBranch.Text = objGen.getLabelName("BRANCH");

                // When the request carries a userid or password key, the login id is looked up
                // from the userid value and written to session. Later postbacks then read
                // Session["LoginId"] instead of the query string.
                if ((Request.QueryString.AllKeys.Contains("userid")) || (Request.QueryString.AllKeys.Contains("password")))
                {
                    strLoginId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select id from usermaster where login='" + EscapeSql(Request.QueryString["userid"]) + "' ");
                    Session["LoginId"] = strLoginId;
                    strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], " select AreaId from UserMaster where id='" + strLoginId + "'");
                    // The executives offered are usermaster rows of type '2' among the ids
                    // returned by fnGetUserChildren for the login id, excluding rows with an empty
                    // name or id.
                    strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>'' and  id<>'' order by name";
                }
                else
                {
                    strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], " select AreaId from UserMaster where id='" + strLoginId + "'");
                    Session["LoginId"] = strLoginId;
                    strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>'' and  id<>'' order by name";
                }

                ddlExecutive.DataSource = objGen.FillCombo(strConnection, "SalesmanTbl", strQuery);
                ddlExecutive.DataTextField = "name";
                ddlExecutive.DataValueField = "id";
                ddlExecutive.DataBind();
                // Inserts a placeholder at position 0. A ListItem built from one string uses it as
                // both text and value. So index 0 means "all" in btnGo_Click, while handlers that
                // read SelectedValue at index 0 get the placeholder text. A label shorter than two
                // characters would make Substring throw.
                ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0,lblExecutive.Text.Length-2));
                ddlExecutive.SelectedIndex = 0;

                string strQrylvl = "select Levelname from arealevelsequence where SeqNo=(select Name from settings where id='" + "pdistributorstate" + "')";
                string strArealvl = objGen.ReturnScaler(strConnection, strQrylvl);
                // The branch list holds the distinct branches of the users below the login id in
                // fnGetUserChildren.
                strQuery = "select distinct BranchId as id,Branch as Name from PUser where UserId in (select usercode from fnGetUserChildren ('" + strLoginId + "')) order by Branch";
                ddlBranch.DataSource = objGen.ExecuteSQL(strConnection, strQuery);
                ddlBranch.DataTextField = "Name";
                ddlBranch.DataValueField = "id";
                ddlBranch.DataBind();
                ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));
                ddlExecutive.SelectedIndex = 0;

                // The date range starts as the whole current month, and the pager buttons stay
                // hidden until a report returns rows.
                setDate();
                navigatorSetting(false);
            }
            else
            {
                Response.Redirect("");
            }

        }
    }

    /// <summary>
    /// Builds and runs one report call for the report number in ddlReport. Every branch runs the
    /// same procedure with the same argument order and differs only in which filters it fills. Each
    /// filter argument left as an empty string means that filter was not chosen.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        OdbcConnection cnn = null;
        try
        {
            string strLogin = string.Empty;
            DataSet DsReport = new DataSet();
            // The report number comes from the item value and the name from its display text. Both
            // are kept in session, and the name also goes into ViewState for btnExcel_Click.
            strReportNo = ddlReport.SelectedValue.ToString();
            strReportName = ddlReport.SelectedItem.Text.ToString();
            Session["strReportNo"] = strReportNo;
            Session["strReportName"] = strReportName;
            ViewState["ReportName"] = this.strReportName = strReportName;

            string strLoginUserId = string.Empty;
            string strExecutive = string.Empty;
            string strItem = string.Empty;
            string strBranch = string.Empty;
            string strCCode = string.Empty;
            string strRCode = string.Empty;
            string strDivision = string.Empty;
            string strBrand = string.Empty;
            string strIC = string.Empty;
            string strIG = string.Empty;
            string distributorid = string.Empty;
            string strSP = string.Empty;
            OdbcDataAdapter da = new OdbcDataAdapter();
            // This ODBC connection is used only by report 1's adapter; the other reports run
            // through objGen.ExecuteSQL. The finally block disposes it whichever path is taken,
            // including after an exception.
            cnn = new OdbcConnection(strConnection);
            cnn.Open();
            // ViewState received the name in the line above, before the spaces were removed, so
            // the Excel file name and title keep the spaces.
            strReportName = strReportName.Replace(" ", "");//remove blank in report name 
            strLoginUserId = (string)Session["LoginId"];

            // The branch filter is read for every report. Its escaped id goes into the thirteenth
            // procedure argument, and it stays empty when the placeholder is selected.
            if (ddlBranch.SelectedIndex > 0)
            {
                strCriteria = " For " + lblBranch.Text + ddlBranch.SelectedItem;
                strBranch += EscapeSql(ddlBranch.SelectedValue);
            }
            else
            {
                strCriteria = " For All " + lblBranch.Text;
            }

            // Report numbers are compared as strings against the list values. A value with no
            // branch here only sets the error message, but the criteria and session entries at the
            // end are still written.
            if (strReportNo == "1")
            {
                // strLogin collects space-separated "Key:value" pairs, which are saved under
                // Session["selection" + timestamp] at the end. Filters that were not used still
                // appear with an empty value, e.g. " ItemId:".
                strLogin = "LoginUserID:" + strLoginUserId;
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strLogin = strLogin + " SalesmanId:" + ddlExecutive.SelectedValue;
                    strExecutive += EscapeSql(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                    strLogin += " SalesmanId:";
                }
                strLogin = strLogin + " ItemId:" + strItem;
                strLogin = strLogin + " CustomerID:" + strCCode;
                strLogin = strLogin + " RouteId:" + strRCode;
                strLogin = strLogin + " DivisionId:" + strDivision;
                strLogin = strLogin + " BrandId:" + strBrand;
                strLogin = strLogin + " ItemClassId:" + strIC;
                strLogin = strLogin + " ItemGroupId:" + strIG;
                strLogin = strLogin + " FromDate:" + txtFromDate.Text;
                strLogin = strLogin + " ToDate:" + txtToDate.Text;

                strLogin += " DistributorId:";
                strLogin += " BranchId:";
                strLogin = strLogin + " ReportId:" + strReportNo;

                // The fifteen arguments, in order, are: login user, executive, item, customer,
                // route, division, brand, item class, item group, from date, to date, distributor,
                // branch, report number and quantity. Each is wrapped in single quotes, which is
                // why the values chosen on the page go through EscapeSql first.
                strSP = "EXEC [pr_SelrarenOrderBookedReport] '" + strLoginUserId + "','" + strExecutive + "','" + strItem + "','" + strCCode + "','" + strRCode + "','" + strDivision + "','" + strBrand + "','" + strIC + "','" + strIG + "','" + EscapeSql(txtFromDate.Text)  + "','" + EscapeSql(txtToDate.Text) 
                + "','" + distributorid + "','" + strBranch + "','" + strReportNo + "','" + "" + "' ";
                // The exact EXEC text is logged before it runs, so the log shows the call even
                // when it fails.
                exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click() Exicuting SP : ", strSP);
                da = new OdbcDataAdapter(strSP, cnn);
                // A CommandTimeout of zero removes the time limit for this command, so a long
                // report 1 waits instead of failing. The other reports rely on whatever
                // objGen.ExecuteSQL sets.
                da.SelectCommand.CommandTimeout = 0;
                // Fill adds one table per result set the procedure returns; BindGridData shows
                // only the first table.
                da.Fill(DsReport);
                BindGridData(DsReport);
            }


            else if (strReportNo == "2")
            {
                strLogin = "LoginUserID:" + strLoginUserId;
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strLogin = strLogin + " SalesmanId:" + ddlExecutive.SelectedValue;
                    strExecutive += EscapeSql(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                    strLogin += " SalesmanId:";
                }
                strLogin = strLogin + " ItemId:" + strItem;
                strLogin = strLogin + " CustomerID:" + strCCode;
                strLogin = strLogin + " RouteId:" + strRCode;

                // Report 2 adds the division, brand and item group filters, which are shown for it
                // by ddlReport_SelectedIndexChanged. At index 0 each one leaves its argument empty
                // and its strLogin key empty.
                if (ddlDivision.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + "and " + lblDivision.Text + ddlDivision.SelectedItem;
                    strLogin = strLogin + " DivisionId:" + ddlDivision.SelectedValue;
                    strDivision = EscapeSql(ddlDivision.SelectedValue);
                }
                else
                {
                    strCriteria = "and " + lblDivision.Text;
                    strLogin += " DivisionId:";
                }
                if (ddlBrand.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + " and " + lblBrand.Text + ddlBrand.SelectedItem;
                    strLogin = strLogin + " BrandId:" + ddlBrand.SelectedValue;
                    strBrand = EscapeSql(ddlBrand.SelectedValue);
                }
                else
                {
                    strCriteria = " and" + lblBrand.Text;
                    strLogin += " BrandId:";
                }
                strLogin = strLogin + " ItemClassId:" + strIC;
                if (ddlItemGroup.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + " and " + lblItemGrp.Text + ddlItemGroup.SelectedItem;
                    strLogin = strLogin + " ItemGroupId:" + ddlItemGroup.SelectedValue;
                    strIG = EscapeSql(ddlItemGroup.SelectedValue);
                }
                else
                {
                    strCriteria = " and " + lblItemGrp.Text;
                    strLogin += " ItemGroupId:";
                }
                strLogin = strLogin + " FromDate:" + txtFromDate.Text;
                strLogin = strLogin + " ToDate:" + txtToDate.Text;
                strLogin += " DistributorId:";
                strLogin += " BranchId:";
                strLogin = strLogin + " ReportId:" + strReportNo;

                string Qty = string.Empty;
                // The quantity choice is sent only by report 2, as the fifteenth argument. Every
                // other report passes an empty string there.
                if (ddlQuantityC.SelectedIndex > 0)
                {
                    strCriteria = " and " + ddlQuantityC.SelectedValue;
                    Qty = EscapeSql(ddlQuantityC.SelectedValue);
                }
                else
                {
                    strCriteria = " and ";
                }


                strSP = " EXEC [pr_SelrarenOrderBookedReport] '" + strLoginUserId + "','" + strExecutive + "','" + strItem + "','" + strCCode + "','" + strRCode + "','" + strDivision + "','" + strBrand + "','" + strIC + "','" + strIG + "','" + EscapeSql(txtFromDate.Text) + "','" + EscapeSql(txtToDate.Text) 
                + "','" + distributorid + "','" + strBranch + "','" + strReportNo + "','" + Qty + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, strSP);
                BindGridData(DsReport);
            }

            else if (strReportNo == "3")
            {
                strLogin = "LoginUserID:" + strLoginUserId;
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strExecutive += EscapeSql(ddlExecutive.SelectedValue);
                    strLogin = strLogin + " SalesmanId:" + ddlExecutive.SelectedValue;
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                    strLogin += " SalesmanId:";
                }
                strLogin = strLogin + " ItemId:" + strItem;
                strLogin = strLogin + " CustomerID:" + strCCode;

                // Report 3 adds a route filter (fifth argument) and a distributor filter (twelfth
                // argument). Both lists are loaded by ddlReport_SelectedIndexChanged and reloaded
                // when the executive changes.
                if (ddlRoute.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + " and " + lblRoute.Text + ddlRoute.SelectedItem;
                    strRCode = EscapeSql(ddlRoute.SelectedValue);
                    strLogin = strLogin + " RouteId:" + ddlRoute.SelectedValue;
                }
                else
                {
                    strCriteria = strCriteria + " and all " + lblRoute.Text;
                    strLogin += " RouteId:";
                }
                strLogin = strLogin + " DivisionId:" + strDivision;
                strLogin = strLogin + " BrandId:" + strBrand;
                strLogin = strLogin + " ItemClassId:" + strIC;
                strLogin = strLogin + " ItemGroupId:" + strIG;
                strLogin = strLogin + " FromDate:" + txtFromDate.Text;
                strLogin = strLogin + " ToDate:" + txtToDate.Text;
                strLogin += " DistributorId:";
                strLogin += " BranchId:";
                strLogin = strLogin + " ReportId:" + strReportNo;

                if (ddlDistributor.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + " and " + lblDistributor.Text + ddlDistributor.SelectedItem;
                    distributorid = EscapeSql(ddlDistributor.SelectedValue);
                }
                else
                {
                    strCriteria = " and all " + lblDistributor.Text;
                }

                strSP = "EXEC [pr_SelrarenOrderBookedReport] '" + strLoginUserId + "','" + strExecutive + "','" + strItem + "','" + strCCode + "','" + strRCode + "','" + strDivision 
                + "','" + strBrand + "','" + strIC + "','" + strIG + "','" + EscapeSql(txtFromDate.Text) + "','" + EscapeSql(txtToDate.Text) + "','" + distributorid + "','" + strBranch + "','" + strReportNo 
                + "','" + "" + "' ";
                exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click() Exicuting SP : ", strSP);
                DsReport = objGen.ExecuteSQL(strConnection, strSP);
                BindGridData(DsReport);
            }


            else if (strReportNo == "4")
            {
                strLogin = "LoginUserID:" + strLoginUserId;
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strExecutive += EscapeSql(ddlExecutive.SelectedValue);
                    strLogin = strLogin + " SalesmanId:" + ddlExecutive.SelectedValue;
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                    strLogin += " SalesmanId:";
                }
                strLogin = strLogin + " ItemId:" + strItem;
                strLogin = strLogin + " CustomerID:" + strCCode;
                strLogin = strLogin + " RouteId:" + strRCode;
                strLogin = strLogin + " DivisionId:" + strDivision;
                strLogin = strLogin + " BrandId:" + strBrand;
                strLogin = strLogin + " ItemClassId:" + strIC;
                strLogin = strLogin + " ItemGroupId:" + strIG;
                strLogin = strLogin + " FromDate:" + txtFromDate.Text;
                strLogin = strLogin + " ToDate:" + txtToDate.Text;
                strLogin += " DistributorId:";
                strLogin += " BranchId:";
                strLogin = strLogin + " ReportId:" + strReportNo;

                strSP = " EXEC [pr_SelrarenOrderBookedReport] '" + strLoginUserId + "','" + strExecutive + "','" + strItem + "','" + strCCode + "','" + strRCode + "','" + strDivision 
                + "','" + strBrand + "','" + strIC + "','" + strIG + "','" + EscapeSql(txtFromDate.Text) + "','" + EscapeSql(txtToDate.Text) + "','" + distributorid + "','" + strBranch + "','" + strReportNo + "','" + "" + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, strSP);
                BindGridData(DsReport);

            }

            else if (strReportNo == "5")
            {
                strLogin = "LoginUserID:" + strLoginUserId;
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strExecutive += EscapeSql(ddlExecutive.SelectedValue);
                    strLogin = strLogin + " SalesmanId:" + ddlExecutive.SelectedValue;
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                    strLogin += " SalesmanId:";
                }
                strLogin = strLogin + " ItemId:" + strItem;
                strLogin = strLogin + " CustomerID:" + strCCode;
                strLogin = strLogin + " RouteId:" + strRCode;
                strLogin = strLogin + " DivisionId:" + strDivision;
                strLogin = strLogin + " BrandId:" + strBrand;
                strLogin = strLogin + " ItemClassId:" + strIC;
                strLogin = strLogin + " ItemGroupId:" + strIG;
                strLogin = strLogin + " FromDate:" + txtFromDate.Text;
                strLogin = strLogin + " ToDate:" + txtToDate.Text;
                strLogin += " DistributorId:";
                strLogin += " BranchId:";
                strLogin = strLogin + " ReportId:" + strReportNo;

                strSP = " EXEC [pr_SelrarenOrderBookedReport] '" + strLoginUserId + "','" + strExecutive + "','" + strItem + "','" + strCCode + "','" + strRCode + "','" + strDivision 
                + "','" + strBrand + "','" + strIC + "','" + strIG + "','" + EscapeSql(txtFromDate.Text) + "','" + EscapeSql(txtToDate.Text) 
                + "','" + distributorid + "','" + strBranch + "','" + strReportNo + "','" + "" + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, strSP);
                BindGridData(DsReport);
            }


            else if (strReportNo == "7")//DistributorWise Sales
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strExecutive += EscapeSql(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }
                // Report 7 uses the route and distributor filters like report 3. The difference is
                // that its route list is loaded from fnGetCustomersOfUser in
                // ddlReport_SelectedIndexChanged.
                if (ddlRoute.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + " and " + lblRoute.Text + ddlRoute.SelectedItem;
                    strRCode = EscapeSql(ddlRoute.SelectedValue);
                }
                else
                {
                    strCriteria = " and all " + lblRoute.Text;
                }
                if (ddlDistributor.SelectedIndex > 0)
                {
                    strCriteria = strCriteria + " and " + lblDistributor.Text + ddlDistributor.SelectedItem;
                    distributorid = EscapeSql(ddlDistributor.SelectedValue);
                }
                else
                {
                    strCriteria = " and all " + lblDistributor.Text;
                }

                strSP = " EXEC [pr_SelrarenOrderBookedReport] '" + strLoginUserId + "','" + strExecutive + "','" + strItem + "','" + strCCode + "','" + strRCode + "','" + strDivision 
                + "','" + strBrand + "','" + strIC + "','" + strIG + "','" + EscapeSql(txtFromDate.Text) + "','" + EscapeSql(txtToDate.Text) + "','" + distributorid + "','" + strBranch + "','" + strReportNo + "','" + "" + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, strSP);
                BindGridData(DsReport);
            }
            else if (strReportNo == "8")//DSR Summury
            {
                // Reports 8 to 13 take only the executive filter besides branch and dates. The
                // branch list is hidden and reset for 8, 9 and 10, so they normally send an empty
                // branch.
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strExecutive += EscapeSql(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }

                strSP = " EXEC [pr_SelrarenOrderBookedReport] '" + strLoginUserId + "','" + strExecutive + "','" + strItem + "','" + strCCode + "','" + strRCode + "','" + strDivision 
                + "','" + strBrand + "','" + strIC + "','" + strIG + "','" + EscapeSql(txtFromDate.Text) + "','" + EscapeSql(txtToDate.Text) + "','" + distributorid + "','" + strBranch + "','" + strReportNo + "','" + "" + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, strSP);
                BindGridData(DsReport);
            }

            else if (strReportNo == "9")//Attendance
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strExecutive += EscapeSql(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }

                strSP = " EXEC [pr_SelrarenOrderBookedReport] '" + strLoginUserId + "','" + strExecutive + "','" + strItem + "','" + strCCode + "','" + strRCode + "','" + strDivision 
                + "','" + strBrand + "','" + strIC + "','" + strIG + "','" + EscapeSql(txtFromDate.Text) + "','" + EscapeSql(txtToDate.Text) + "','" + distributorid + "','" + strBranch + "','" + strReportNo + "','" + "" + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, strSP);
                BindGridData(DsReport);
            }

            else if (strReportNo == "10") //DSR Report
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strExecutive += EscapeSql(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }
                strSP = " EXEC [pr_SelrarenOrderBookedReport] '" + strLoginUserId + "','" + strExecutive + "','" + strItem + "','" + strCCode + "','" + strRCode + "','" + strDivision 
                + "','" + strBrand + "','" + strIC + "','" + strIG + "','" + EscapeSql(txtFromDate.Text) + "','" + EscapeSql(txtToDate.Text) + "','" + distributorid + "','" + strBranch + "','" + strReportNo + "','" + "" + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, strSP);
                BindGridData(DsReport);
            }
            else if (strReportNo == "11")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strExecutive += EscapeSql(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }

                strSP = " EXEC [pr_SelrarenOrderBookedReport] '" + strLoginUserId + "','" + strExecutive + "','" + strItem + "','" + strCCode + "','" + strRCode + "','" + strDivision 
                + "','" + strBrand + "','" + strIC + "','" + strIG + "','" + EscapeSql(txtFromDate.Text) + "','" + EscapeSql(txtToDate.Text) + "','" + distributorid + "','" + strBranch + "','" + strReportNo + "','" + "" + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, strSP);
                BindGridData(DsReport);
            }
            else if (strReportNo == "12")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strExecutive += EscapeSql(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }

                strSP = " EXEC [pr_SelrarenOrderBookedReport] '" + strLoginUserId + "','" + strExecutive + "','" + strItem + "','" + strCCode + "','" + strRCode + "','" + strDivision 
                + "','" + strBrand + "','" + strIC + "','" + strIG + "','" + EscapeSql(txtFromDate.Text) + "','" + EscapeSql(txtToDate.Text) + "','" + distributorid + "','" + strBranch + "','" + strReportNo + "','" + "" + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, strSP);
                BindGridData(DsReport);
            }
            else if (strReportNo == "13")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    strExecutive += EscapeSql(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }
                strSP = " EXEC [pr_SelrarenOrderBookedReport] '" + strLoginUserId + "','" + strExecutive + "','" + strItem + "','" + strCCode + "','" + strRCode + "','" + strDivision 
                + "','" + strBrand + "','" + strIC + "','" + strIG + "','" + EscapeSql(txtFromDate.Text) + "','" + EscapeSql(txtToDate.Text) + "','" + distributorid + "','" + strBranch + "','" + strReportNo + "','" + "" + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, strSP);
                BindGridData(DsReport);
            }
            else
            {
                lblError.Text = "Please Select Report to view.. ";
            }
            // Saved in ViewState because btnExcel_Click runs on a later postback, when this field
            // has been rebuilt empty.
            ViewState["Criteria"] = strCriteria;
            // Parsing the current time and formatting it again gives year, abbreviated month name,
            // day, 12-hour hour, minutes and seconds. Two runs within the same second therefore
            // produce the same key.
            string increaseTime = Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            dtTimeStamp = (string)Session["UserId"] + increaseTime;
            Session["dtTimeStamp"] = dtTimeStamp;
            // Both entries are keyed by the timestamp. The favourite link passes that timestamp as
            // ID, so another page can read the selection string for this run.
            Session["fvrowGrp" + dtTimeStamp] = "";
            Session["selection" + dtTimeStamp] = strLogin;
        }
        catch (Exception exc)
        {
            // Exceptions are logged and swallowed, so the user sees the grid and labels as they
            // stood when the failure happened.
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click()", exc.ToString());
        }
        finally
        {
            if (cnn != null)
            {
                cnn.Dispose();
            }
        }
    }

    private DataSet ExecuteSQL(String strConnection, String strSqlQuery)
    {
        SqlConnection cnn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        SqlDataAdapter MyDataAdapter = new SqlDataAdapter(strSqlQuery.Trim(), cnn);
        DataSet dsForFill = new DataSet();
        MyDataAdapter.Fill(dsForFill);
        return dsForFill;
    }

    /// <summary>
    /// Doubles each single quote so a value can sit inside a '...' SQL literal; "a'b" becomes
    /// "a''b". Null is returned as null, which the surrounding string concatenations turn into an
    /// empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Delegates everything to ResetDefault, which restores the dates, lists and grid to their
    /// first-load state.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        ResetDefault();
    }

    /// <summary>
    /// Writes the current report to a file under the page's folder and opens it in a new browser
    /// window. The data comes from Session["ReportData"], so it exports what the last successful
    /// bind produced, not what the filters show now.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string strFileName = string.Empty;
        string strFilePath = string.Empty;
        string FileName = string.Empty; 

        Export ep = new Export();
        string strRptName = (string)ViewState["ReportName"];
        string strRptCriteria = (string)ViewState["ReportName"];
        string strHeader = string.Empty;
        string strTitle = string.Empty;
        string strTitle1 = string.Empty;
        try
        {
            // File name pattern: session user name, report name with its spaces, then the same
            // timestamp format used in btnGo_Click, ending in .xls.
            strFileName = (string)Session["UserName"] + "_" + strRptName + "_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            // MapPath resolves the bare name relative to the page's folder. The window opened
            // below uses the same bare name as a relative URL, so both refer to the same file.
            strFilePath = Server.MapPath(strFileName);
            HtmlTextWriter ht1 = new HtmlTextWriter(new StringWriter());

            if (!((string)ViewState["Criteria"] == ""))
            {
                strTitle1 = "Generated for " + (string)ViewState["Criteria"] + ",";
            }
            // The generated-on stamp uses a 24-hour clock, unlike the 12-hour clock in the file
            // name.
            strTitle1 = strTitle1 + " Generated On " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            strTitle = "Period: " + txtFromDate.Text + " to " + txtToDate.Text;

            // The company name comes from the CompName app setting. Export_Master_Excel receives
            // the stored DataSet and returns the text that is written to the file.
            string strhtmltext = ep.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], strRptName, strTitle1, strTitle, strHeader, (DataSet)Session["ReportData"],true,true);
            StreamWriter sw1;
            // AppendText creates the file when it is missing and appends to it when a file with
            // the same name already exists.
            sw1 = File.AppendText(strFilePath);
            sw1.WriteLine(strhtmltext);
            sw1.Close();


            // If Session["IsExcel"] is absent, ToString throws. The catch logs it, and by then the
            // file text has already been written.
            bool bVal = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (bVal == true)
            {
                objGen.SaveAsExcel(strFilePath);
            }

        }
        catch (Exception exc)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnExcel_Click()", exc.ToString());
        }

        // The script is registered outside the try block, so the window opens even when building
        // or writing the file failed.
        string strScript = "<script language=JavaScript>window.open('" + strFileName + "','UserMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // Checking the key first keeps a second registration in the same request from being added.
        if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
            this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
    }

    /// <summary>
    /// Page method callable from client script. It returns the relative viewer URL with orderId
    /// appended as given, without touching the database.
    /// </summary>
    [WebMethod]
    public static string ShowImage(string orderId)
    {
        string strOrderDetails ="ImageGallary.aspx?OrderId="+orderId;
          
        return strOrderDetails;
    }

    /// <summary>
    /// Aligns each data cell: right if its text parses as a decimal, left otherwise. Header and
    /// footer items also pass through here.
    /// </summary>
    protected void dgReport_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        string value = string.Empty;
        decimal decimalValue;
        // ColumnCount is written by BindGridData before it binds, so it matches the table being
        // shown.
        int intCellCount = (int)ViewState["ColumnCount"];
        try
        {
            // Starts at cell 1 and includes index intCellCount. For example, a three-column table
            // touches cells 1, 2 and 3 and leaves cell 0 as it is. A row with fewer cells throws,
            // and the catch below logs it.
            for (int i = 1; i <= intCellCount; i++)
            {
                if (e.Item != null)
                {
                    TableCell tabcell = e.Item.Cells[i];
                    value = tabcell.Text;
                    // TryParse uses the current culture. A value such as "12.50" aligns right,
                    // while text or an empty cell aligns left.
                    bool result = decimal.TryParse(value, out decimalValue);
                    if (result)
                    {
                        tabcell.HorizontalAlign = HorizontalAlign.Right;
                    }
                    else
                    {
                        tabcell.HorizontalAlign = HorizontalAlign.Left;
                    }
                   
                }
            }

        }
        catch (Exception exc)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :dgReport_ItemDataBound()", exc.ToString());
        }

    }


    /// <summary>
    /// Clears the old result, resets branch and executive, hides every optional filter, then shows
    /// and fills only the filters that the chosen report uses.
    /// </summary>
    protected void ddlReport_SelectedIndexChanged(object sender, EventArgs e)
    {
        string ControlPlaceName = "";
        try
        {
            lblError.Text = "";
            navigatorSetting(false);
            // Binding a null source empties the grid, so results from the previous report don't
            // stay on screen under the new report name.
            dgReport.DataSource = null;
            dgReport.DataBind();
            strReportNo = ddlReport.SelectedValue.ToString();
            strReportName = ddlReport.SelectedItem.Text.ToString();
            strHeaderCriteria = "Report For:'" + strReportName + "'";
            strLoginId = (string)Session["LoginId"];
            ddlBranch.SelectedIndex = 0;
            // Rebuilds the executive list for the branch placeholder set just above, so it lists
            // all executives below the login user.
            fillExecutiveCombo();

            if (strReportNo != "3")
            {
                ddlDistributor.Visible = false;
                ddlRoute.Visible = false;
                // Refreshes the distributor label text from reportcontrolMaster. Later code strips
                // the last two characters of this label to build the "Select ..." item.
                ControlPlaceName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select ControlName from reportcontrolMaster where ControlId='DISTRIBUTOR'");
                if (!string.IsNullOrEmpty(ControlPlaceName))
                {
                    lblDistributor.Text = ControlPlaceName + " :";
                }
                lblRoute.Visible = false;
                lblDistributor.Visible = false;
            }

            setDate();
            ddlExecutive.SelectedIndex = 0;
            // The optional filter panels and controls are hidden first; the report-specific
            // branches below turn on only what their report sends.
            SalesDiv1.Visible = false;
            SalesDiv2.Visible = false;

            lblRoute.Visible = false;
            ddlRoute.Visible = false;
            ddlQuantityC.Visible = false;
            lblQc.Visible = false;

            ddlBranch.Visible = true;
            lblBranch.Visible = true;


            // A branch runs only when both the number and the display text match. Changing a
            // report's text in the list stops its filters from being shown and filled.
            if (strReportNo == "2" && strReportName == "Sku wise Sales")
            {
                try
                {
                    ddlQuantityC.Visible = true;
                    lblQc.Visible = true;
                    SalesDiv1.Visible = true;
                    SalesDiv2.Visible = true;
                    // Labels come from getLabelName, and the three lists come from SubGroupMaster
                    // rows of the matching group. Each list gets its own placeholder at index 0.
                    lblDivision.Text = objGen.getLabelName("Division");
                    lblBrand.Text = objGen.getLabelName("BRAND");
                    lblItemGrp.Text = objGen.getLabelName("ITEMGROUP");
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
                catch (Exception exc)
                {
                    exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :ddlReport_SelectedIndexChanged()", exc.ToString());
                }
            }

            else if (strReportNo == "3" && strReportName == "Partywise Sales")
            {
                // Report 3 shows the route and distributor filters. Their lists depend on the
                // login user, which is re-resolved from the query string when both keys are
                // present.
                lblRoute.Visible = true;
                ddlRoute.Visible = true;
                lblDistributor.Visible = true;
                ddlDistributor.Visible = true;
                if ((Request.QueryString.AllKeys.Contains("userid")) && (Request.QueryString.AllKeys.Contains("password")))
                {
                    strLoginId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select id from usermaster where login='" + EscapeSql(Request.QueryString["userid"]) + "' ");
                    Session["LoginId"] = strLoginId;
                    strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], " select AreaId from UserMaster where id='" + strLoginId + "'");
                    // The routes offered are the distinct non-empty routes of the customers that
                    // fnGetCustomersOnly returns for the login id.
                    ddlRoute.DataSource = objGen.ExecuteSQL(strConnection, " select distinct RouteName,RouteID from PCustomer where customerid in (select distinct customerid from fnGetCustomersOnly('" + strLoginId + "')) and RouteName<>''and  RouteID<>''  order by RouteName");
                    ddlRoute.DataTextField = "RouteName";
                    ddlRoute.DataValueField = "RouteID";
                    ddlRoute.DataBind();
                    ddlRoute.Items.Insert(0, "Select " + lblRoute.Text.Substring(0, lblRoute.Text.Length - 2));

                    // Distributors are those whose area appears in AreaParentList with the user's
                    // area id occurring anywhere in AreaParentId, because of the LIKE '%...%'
                    // pattern.
                    ddlDistributor.DataSource = objGen.ExecuteSQL(strConnection, "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + strUseAreaID + "%')) order by distributor ASC ");
                    ddlDistributor.DataTextField = "Name";
                    ddlDistributor.DataValueField = "ID";
                    ddlDistributor.DataBind();
                    ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                }
                else
                {
                    strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], " select AreaId from UserMaster where id='" + strLoginId + "'");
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
            else if (strReportNo == "4" && strReportName == "Login Details")
            {
            }
            else if (strReportNo == "5" && strReportName == "Areawise Sales")
            {
            }

            else if (strReportNo == "7" && strReportName == "DistributorWise Sales")
            {
                lblRoute.Visible = true;
                ddlRoute.Visible = true;
                lblDistributor.Visible = true;
                ddlDistributor.Visible = true;
                lblExecutive.Visible = true;
                ddlExecutive.Visible = true;
                if ((Request.QueryString.AllKeys.Contains("userid")) && (Request.QueryString.AllKeys.Contains("password")))
                {
                    strLoginId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select id from usermaster where login='" + EscapeSql(Request.QueryString["userid"]) + "' ");
                    Session["LoginId"] = strLoginId;
                    strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], " select AreaId from UserMaster where id='" + strLoginId + "'");
                    // Report 7 draws its routes from fnGetCustomersOfUser, where report 3 uses
                    // fnGetCustomersOnly. The distributor list is built the same way for both.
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
                    strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], " select AreaId from UserMaster where id='" + strLoginId + "'");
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
            else if (strReportNo == "8" && strReportName == "DSR Summury")
            {
                // Reports 8, 9 and 10 hide the branch filter. It was reset to its placeholder
                // above, so btnGo_Click sends an empty branch for them.
                ddlBranch.Visible = false;
                lblBranch.Visible = false;
            }
            else if (strReportNo == "9" && strReportName == "Attendance")
            {
                ddlBranch.Visible = false;
                lblBranch.Visible = false;
            }
            else if (strReportNo == "10" && strReportName == "DSR Report")
            {
                ddlBranch.Visible = false;
                lblBranch.Visible = false;
            }

        }
        catch (Exception exc)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :ddlReport_SelectedIndexChanged()", exc.ToString());
        }
    }

    /// <summary>
    /// Shows the first table of the result and enables paging, export and favourite only when it
    /// has rows. An empty or missing table clears the grid and shows "Record not found..".
    /// </summary>
    public void BindGridData(DataSet DsReport)
    {
        try
        {
            if (DsReport.Tables.Count > 0)
            {
                // Stored before the row check so ItemDataBound knows how many cells to align
                // whenever this table is bound.
                ViewState["ColumnCount"] = DsReport.Tables[0].Columns.Count; 
                if (DsReport.Tables[0].Rows.Count > 0)
                {
                    // Resets to the first page, so a shorter new result is never bound at a page
                    // index beyond its last page.
                    dgReport.CurrentPageIndex = 0;
                    dgReport.DataSource = DsReport.Tables[0];
                    dgReport.DataBind();
                    
                    // The whole DataSet is kept in session. The paging handlers and the Excel
                    // export read it on later postbacks without calling the procedure again.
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
        catch (Exception exc)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :BindGridData()", exc.ToString());
        }
    }

    /// <summary>
    /// Fills userid, username, usertype and userarea either from the session user or from
    /// userid/password query-string values. On any failure the fields stay empty, and Page_Load
    /// then refuses the page.
    /// </summary>
    private void IsAuthorizedUser()
    {
        try
        {
            exp.WriteToLog("IsAuthorizedUser", "Start IsAuthorizedUser code");
            string strConnString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
            string userid = string.Empty;
            string QueryString = string.Empty;
            DataSet dsloginuser = new DataSet();

            // The session path runs only when both keys are absent. A request with just one of
            // them takes the second path, where reading the missing key throws and the catch
            // leaves the fields empty.
            if ((!Request.QueryString.AllKeys.Contains("userid")) && (!Request.QueryString.AllKeys.Contains("password")))
            {
                // If Session["UserId"] is absent, ToString throws, with the same outcome as a
                // missing key.
                if (!string.IsNullOrEmpty(Session["UserId"].ToString()))
                {
                    userid = (string)Session["UserId"];
                    QueryString = string.Format("select id,Name,type,Areaid from usermaster where id='{0}'", userid.ToString());
                    dsloginuser = objGen.ExecuteSQL(strConnString, QueryString);
                    if (dsloginuser != null)
                    {
                        // Every returned row overwrites the fields, so the last row wins. A lookup
                        // by id is expected to return at most one row.
                        for (int i = 0; i < dsloginuser.Tables[0].Rows.Count; i++)
                        {
                            this.userid = dsloginuser.Tables[0].Rows[i]["id"].ToString();
                            this.username = dsloginuser.Tables[0].Rows[i]["Name"].ToString();
                            this.usertype = dsloginuser.Tables[0].Rows[i]["type"].ToString();
                            this.userarea = dsloginuser.Tables[0].Rows[i]["Areaid"].ToString();
                            // When identified from the session, the page hides the user and
                            // manager labels; they are shown only on the query-string path.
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
                // The password is hashed through the MD5 helper before the comparison, so the row
                // matches only when both the login and the hash match. ReturnScaler's result
                // becomes the id for the next query.
                QueryString = string.Format("select id from usermaster where Login='{0}' and password='{1}'", EscapeSql(Request.QueryString["userid"].ToString()), EscapeSql(PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"].ToString())));
                userid = objGen.ReturnScaler(strConnString, QueryString);
                QueryString = string.Format("select id,Name,type,Areaid from usermaster where id='{0}'", userid.ToString());
                dsloginuser = objGen.ExecuteSQL(strConnString, QueryString);
                if (dsloginuser != null)
                {
                    for (int i = 0; i < dsloginuser.Tables[0].Rows.Count; i++)
                    {
                        this.userid = dsloginuser.Tables[0].Rows[i]["id"].ToString();
                        this.username = dsloginuser.Tables[0].Rows[i]["Name"].ToString();
                        this.usertype = dsloginuser.Tables[0].Rows[i]["type"].ToString();
                        this.userarea = dsloginuser.Tables[0].Rows[i]["Areaid"].ToString();

                        lblLoginUserName.Visible = true;
                        lblLoginUserName.Text = "User Name:" + dsloginuser.Tables[0].Rows[i]["Name"].ToString();

                        lblManagerName.Visible = true;
                        // The manager name is the usermaster name of the ParentId that
                        // organizationtree records for this user.
                        strQuery = "select Name from USERMASTER where id in(select ParentId from organizationtree where userid='" + this.userid + "')";
                        strManagerName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"].ToString(), strQuery);
                        lblManagerName.Text = "Manager Name:" + strManagerName;
                    }
                }
            }
            exp.WriteToLog("IsAuthorizedUser", "End IsAuthorizedUser code");
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("ReportUserAchivementPoints.aspx.cs :IsAuthorizedUser()", Ex.ToString());
        }
    }
    /// <summary>
    /// Sets the range from the first to the last day of today's month. For a 30-day month this
    /// gives day 01 to day 30, formatted as dd-MMM-yyyy.
    /// </summary>
    public void setDate()
    {
        try
        {
            DateTime now = System.DateTime.Today;
            // DaysInMonth accounts for leap years, so February ends on day 29 in a leap year.
            int numDays = System.DateTime.DaysInMonth(now.Year, now.Month);
            DateTime start = new DateTime(now.Year, now.Month, 1);
            DateTime end = new DateTime(now.Year, now.Month, numDays);
            txtFromDate.Text = start.ToString("dd-MMM-yyyy");
            txtToDate.Text = end.ToString("dd-MMM-yyyy");
        }
        catch (Exception exc)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :setDate()", exc.ToString());
        }
    }

    /// <summary>
    /// Puts filters, dates, report choice and grid back to their initial state without calling the
    /// procedure.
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
            // The login id is resolved the same way as in Page_Load before the executive list is
            // rebuilt, so the list matches the current user.
            if ((Request.QueryString.AllKeys.Contains("userid")) || (Request.QueryString.AllKeys.Contains("password")))
            {
                strLoginId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select id from usermaster where login='" + EscapeSql(Request.QueryString["userid"]) + "' ");
                Session["LoginId"] = strLoginId;
                strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], " select AreaId from UserMaster where id='" + strLoginId + "'");
                strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>'' and  id<>'' order by name";
            }
            else
            {
                strLoginId = (string)Session["LoginId"];
                strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], " select AreaId from UserMaster where id='" + strLoginId + "'");
                strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>'' and  id<>'' order by name";
            }

            ddlExecutive.DataSource = objGen.FillCombo(strConnection, "SalesmanTbl", strQuery);
            ddlExecutive.DataTextField = "name";
            ddlExecutive.DataValueField = "id";
            ddlExecutive.DataBind();
            ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0,lblExecutive.Text.Length-2));
            ddlExecutive.SelectedIndex = 0;
            // These checks use the position in ddlReport, not the report number. Position 2 hides
            // the sales filter panels, and positions 3 or 6 hide and reset route and distributor.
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
            // The report is reset only after the position checks above, because they read its
            // current position.
            ddlReport.SelectedIndex = 0;
            navigatorSetting(false);
            dgReport.DataSource = null;
            dgReport.DataBind();
        }
        catch (Exception exc)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :ResetDefault()", exc.ToString());
        }
    }

    /// <summary>
    /// Narrows the route and distributor lists to the chosen executive when those filters are
    /// visible. The lists of hidden filters are left alone.
    /// </summary>
    protected void ddlExecutive_SelectedIndexChanged(object sender, EventArgs e)
    {
        navigatorSetting(false);
        string strArea=string.Empty;
        if (ddlRoute.Visible)
        {
            // Routes are taken from the customers linked to the executive through
            // CUSTOMERDIVISIONSALESMAN, keeping only non-empty route names and ids.
            strQuery = " select distinct Pcustomer.RouteID,Pcustomer.RouteName  from Usermaster um, Pcustomer,CUSTOMERDIVISIONSALESMAN CDSM  where CDSM.CustomerId=Pcustomer.CustomerId and um.id=CDSM.userid and Pcustomer.RouteName<>''and  Pcustomer.RouteID<>''  ";
            // At index 0, SelectedValue is the placeholder text, so the query looks up that text
            // as a user id.
            strQuery = strQuery + " and UM.id='" + EscapeSql(ddlExecutive.SelectedValue.ToString()) + "' order by RouteName"; 
            ddlRoute.DataSource = objGen.ExecuteSQL(strConnection, strQuery);
            ddlRoute.DataTextField = "RouteName";
            ddlRoute.DataValueField = "RouteID";
            ddlRoute.DataBind();
            ddlRoute.Items.Insert(0, "Select " + lblRoute.Text.Substring(0,lblRoute.Text.Length-2));
        }

        if (ddlDistributor.Visible)
        {
            // The distributors offered follow the executive's own area id, using the same LIKE
            // pattern as in ddlReport_SelectedIndexChanged.
            strArea = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + EscapeSql(ddlExecutive.SelectedValue.ToString()) + "'");
            ddlDistributor.DataSource = objGen.ExecuteSQL(strConnection, "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + strArea + "%')) order by distributor ASC ");
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "ID";
            ddlDistributor.DataBind();
            ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));

            dgReport.DataSource = null;
            dgReport.DataBind();
        }
        lblError.Text = "";
    }


    /// <summary>
    /// Moves to the page in CommandArgument, which must be a boxed int for the cast to succeed. The
    /// stored DataSet is rebound because the grid does not keep its data between requests.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        dsReport = (DataSet)Session["ReportData"];
        Colno = dsReport.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        // Binding the DataSet without a DataMember shows its first table, the same table
        // BindGridData bound.
        dgReport.DataSource = dsReport;
        dgReport.DataBind();

        btnExcel.Enabled = true;
        lnkBtnFavoutrite.Enabled = true;
    }

    /// <summary>
    /// Same work as dgCenterNav_Command; the page to show comes from this button's CommandArgument.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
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
    /// Same work as dgCenterNav_Command; it also needs Session["ReportData"] set by an earlier
    /// successful bind, or the Tables access throws.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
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
    /// Shows or hides the three pager buttons together, so they never show partly.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Cascades the division choice: brand and item group are rebuilt from PItem rows with the
    /// selected division id, each with a fresh placeholder.
    /// </summary>
    protected void ddlDivision_SelectedIndexChanged(object sender, EventArgs e)
    {
        strQuery = "select Distinct BrandId as Id,Brand  as Name from PItem where Divisionid='" + EscapeSql(ddlDivision.SelectedValue) + "' order by Brand";
        ddlBrand.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        ddlBrand.DataTextField = "Name";
        ddlBrand.DataValueField = "id";
        ddlBrand.DataBind();
        ddlBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));

        strQuery = "select distinct  ITEMGROUPID as ID , ITEMGROUP as Name from PItem where Divisionid='" + EscapeSql(ddlDivision.SelectedValue) + "'     order by ITEMGROUP";
        ddlItemGroup.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        ddlItemGroup.DataTextField = "Name";
        ddlItemGroup.DataValueField = "id";
        ddlItemGroup.DataBind();
        ddlItemGroup.Items.Insert(0, "Select " + lblItemGrp.Text.Substring(0, lblItemGrp.Text.Length - 2));
    }

    protected void ddlBrand_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Item groups are rebuilt from the brand alone, without the division filter.
        strQuery = "select distinct  ITEMGROUPID as ID , ITEMGROUP as Name from PItem where BrandId='" + EscapeSql(ddlBrand.SelectedValue) + "'     order by ITEMGROUP";
        ddlItemGroup.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        ddlItemGroup.DataTextField = "Name";
        ddlItemGroup.DataValueField = "id";
        ddlItemGroup.DataBind();
        ddlItemGroup.Items.Insert(0, "Select " + lblItemGrp.Text.Substring(0, lblItemGrp.Text.Length - 2));

    }

    protected void ddlBranch_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // A branch change rebuilds the executive list. Exceptions are logged, and the list may
            // then stay as it was.
            fillExecutiveCombo();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :ddlBranch_SelectedIndexChanged()", ex.ToString());
        }

    }

    /// <summary>
    /// Rebuilds the executive list. With a branch chosen, it holds type 2 users in that branch who
    /// are below the login user. Otherwise it holds all type 2 users below the login user.
    /// </summary>
    public void fillExecutiveCombo()
    {
        strLoginId = (string)Session["LoginId"];
        if (ddlBranch.SelectedIndex > 0)
        {
            string branchid = EscapeSql(ddlBranch.SelectedItem.Value);
            string strQueryber;
            // The branch id is escaped because it sits inside quotes in the IN list; only one id
            // is ever put there.
            strQueryber = "select id,name from usermaster where BranchID in ('" + branchid + "') and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and type=2  and name<>'' and  id<>''  order by name";
            ddlExecutive.DataSource = objGen.FillCombo(strConnection, "SalesmanTbl", strQueryber);
            ddlExecutive.DataTextField = "name";
            ddlExecutive.DataValueField = "id";
            ddlExecutive.DataBind();
            ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length - 2));
        }
        else
        {
            if ((Request.QueryString.AllKeys.Contains("userid")) || (Request.QueryString.AllKeys.Contains("password")))
            {
                strLoginId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select id from usermaster where login='" + EscapeSql(Request.QueryString["userid"]) + "' ");
                Session["LoginId"] = strLoginId;
                strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], " select AreaId from UserMaster where id='" + strLoginId + "'");
                strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>'' and  id<>'' order by name";
            }
            else
            {
                strLoginId = (string)Session["LoginId"];
                strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], " select AreaId from UserMaster where id='" + strLoginId + "'");
                strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>'' and  id<>'' order by name";
            }

            // The else path also resets the selection to the placeholder.
            ddlExecutive.DataSource = objGen.FillCombo(strConnection, "SalesmanTbl", strQuery);
            ddlExecutive.DataTextField = "name";
            ddlExecutive.DataValueField = "id";
            ddlExecutive.DataBind();
            ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length - 2));
            ddlExecutive.SelectedIndex = 0;
        }
    }
    /// <summary>
    /// On the "goto" command, opens the image viewer for the order id held in the row's
    /// CommandArgument in a small popup window.
    /// </summary>
    protected void dgReport_ItemCommand(object source, DataGridCommandEventArgs e)
	{
		if (e.CommandName == "goto")
		{
           ImageButton imgBtn = (ImageButton)e.CommandSource;
           string strRptUrl = "selrarenImageViewer.aspx?OrderID=" + e.CommandArgument.ToString();
			string myScript = "<Script language=javascript>mywin=window.open('','insert','status=no,width=900,height=300,left=50,top=220');mywin.location.href='"
			 + strRptUrl + "';mywin.focus();</script>";

			// Response.Write sends the script ahead of the page markup, so the browser runs it as
			// the response loads.
			Response.Write(myScript);
	
		}
		
    }
    /// <summary>
    /// Opens the add-favourite page in a new window, passing a title, a fixed control id and the
    /// timestamp from the last Go.
    /// </summary>
    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
        // This is the timestamp btnGo_Click stored. If Go has not run in this session, it is null
        // and the ID parameter ends up empty.
        dtTimeStamp = (string)Session["dtTimeStamp"];

        string RptTitle = string.Empty;
        string RptType = "588";
        string RptID = ddlReport.SelectedValue;
        // Only report numbers 1 to 5 get a title; any other report sends an empty RptTitle. Each
        // title ends with the same timestamp format used elsewhere.
        if (RptID == "1")
        {
            RptTitle = "Productive Call Details_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (RptID == "2")
        {
            RptTitle = "Sku wise Sales_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (RptID == "3")
        {
            RptTitle = "Partywise Sales_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (RptID == "4")
        {
            RptTitle = "Login Details_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (RptID == "5")
        {
            RptTitle = "Areawise Sales_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }

        // Title and timestamp are concatenated into the query string as they are. The selection
        // and ReportHead parameters are fixed as two quote characters.
        string sLocation = "AddFavouriteReport.aspx?ControlId=" + RptType + "&RptTitle=" + RptTitle + "&selection=''&ReportHead=''&ID=" + dtTimeStamp;

        string strFavFileAddress = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");mywin.location.href=\"" + sLocation + "\";mywin.focus();</script>";
        Response.Write(strFavFileAddress);
    }
}

/*
 * Runs an ASP.NET report page where a user picks one of the reports numbered 1 to 13, narrows it
 * by branch, executive and report-specific filters, and runs it through the
 * pr_SelrarenOrderBookedReport stored procedure. The result is shown in a paged DataGrid and can
 * be exported to an .xls file. Page_Load identifies the caller either from Session["UserId"] or
 * from userid/password query-string values, then fills the executive and branch lists with users
 * beneath that login. Changing ddlReport shows, hides and loads the filter controls, and
 * btnGo_Click builds the procedure call from them and passes the DataSet to BindGridData.
 * BindGridData keeps the DataSet in Session["ReportData"] and its column count in ViewState. The
 * pager handlers and the Excel export read that session DataSet back, so they only work after a
 * report has been bound, and the export also reuses the report name and criteria text that
 * btnGo_Click saved in ViewState.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using Smile.net;


public partial class SelsalixMiniOrderBookedReport : System.Web.UI.Page
{
    /// <summary>
    /// Shared helper that every lookup and list-filling query goes through (ReturnScaler,
    /// ExecuteSQL, FillCombo, FillDropDown, getLabelName, SaveAsExcel).
    /// </summary>
    GenClass objGen = new GenClass();
    /// <summary>
    /// Used here mainly for WriteToLog, so every caught exception in the page is logged rather than
    /// shown to the user; btnExcel_Click creates its own Export instance for the actual export.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Read when the page object is built; ToString throws during construction if the
    /// "ConnectionString" app setting is missing. A new page object is built for each request, so
    /// this and every other field start fresh on each postback.
    /// </summary>
    string strConnection = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
    /// <summary>
    /// strQuery is reused as scratch space by several handlers; strLoginId is refilled from
    /// Session["LoginId"] or from a query-string lookup in each handler that needs it, because
    /// field values do not survive between requests.
    /// </summary>
    string strQuery = "", strLoginId;
    string strHeaderCriteria = string.Empty;
    /// <summary>
    /// Human-readable description of the chosen filters; btnGo_Click copies it into
    /// ViewState["Criteria"] so that the later Excel export request can print it.
    /// </summary>
    string strCriteria = string.Empty;
    string strReportNo = string.Empty; string strReportName = string.Empty;
    /// <summary>
    /// Area id of the login user; the route and distributor queries match AreaParentList rows
    /// against it.
    /// </summary>
    string strUseAreaID = string.Empty;
    /// <summary>
    /// Holds the DataSet taken back from Session["ReportData"] when the grid is paged.
    /// </summary>
    DataSet dsReport = new DataSet();

    OdbcConnection conOdbc = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Column count of the paged DataSet, mirrored into Session["ColNo"] by the pager handlers.
    /// </summary>
    int Colno;
    /// <summary>
    /// Filled by IsAuthorizedUser from the usermaster row of the caller; Page_Load only builds the
    /// page when all four of userid, usertype, userarea and username are non-empty.
    /// </summary>
    string userid = string.Empty, usertype = string.Empty, userarea = string.Empty, username = string.Empty, strManagerName = string.Empty;

    /// <summary>
    /// Doubles each single quote so that a value can sit inside a quoted SQL literal; for example
    /// O'Neil becomes O''Neil, and null is returned unchanged.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    /// <summary>
    /// Runs on every request: it sets the export button state, and on the first request only it
    /// also authenticates the caller and fills the executive, branch and date controls.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        // DataSource is not kept across postbacks, so at this point it is null on an ordinary
        // request and the button starts disabled; BindGridData and the pager handlers enable it
        // again once data is bound.
        if (dgReport.DataSource!=null)
        {
            btnExcel.Enabled = true;
        }
        else
        {
            btnExcel.Enabled = false;
        }
        // All list filling below happens only on the first GET; postbacks rely on view state to
        // keep the dropdown items.
        if (!IsPostBack)
        {
            // The executive label text comes from reportcontrolmaster using the control id
            // "SALESMAN", so the wording shown for "executive" can be changed in data.
            string sretAttNotif = "SALESMAN";
            string str = objGen.ReturnScaler(strConnection,"select controlname from reportcontrolmaster  where controlid='" + sretAttNotif + "' ");
         
            // Must run before the check below, because it is what fills userid, usertype, userarea
            // and username.
            IsAuthorizedUser();
            // If any of the four user fields stays empty, for example because the login lookup
            // found no row or threw inside IsAuthorizedUser, the page skips all setup and
            // redirects.
            if (!string.IsNullOrEmpty(userid) && !string.IsNullOrEmpty(usertype) && !string.IsNullOrEmpty(userarea) && !string.IsNullOrEmpty(username))
            {
                if (str.Length > 0)
                {
                    // Title-cases the control name and appends " :"; for example "BRANCH OFFICE"
                    // becomes "Branch office :". The "Select ..." placeholders later strip exactly
                    // these two trailing characters.
                    lblExecutive.Text = char.ToUpper(str[0]) + str.Substring(1).ToLower() +" :";
                }
                lblBranch.Text = objGen.getLabelName("BRANCH");
                // Session mode applies only when both the userid and the password keys are absent;
                // if either key is present, the query-string branch is taken.
                if (!Request.QueryString.AllKeys.Contains("userid") && !Request.QueryString.AllKeys.Contains("password"))
                {
                    strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                        "select AreaId from UserMaster where id='" + strLoginId + "'");
                    Session["LoginId"] = strLoginId;
                    strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>'' and  id<>'' order by name";
                }
                else
                {
                    // In query-string mode the login id is resolved from the login name and
                    // written into Session["LoginId"], so that later postbacks and handlers find
                    // it there.
                    strLoginId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select id from usermaster where login='" + SqlText(Request.QueryString["userid"]) + "' ");
                    Session["LoginId"] = strLoginId;
                    strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");

                    strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>'' and  id<>'' order by name";

                }
                // Lists the type '2' users returned by fnGetUserChildren for this login that have
                // a non-empty name and id, sorted by name.
                ddlExecutive.DataSource = objGen.FillCombo(strConnection,
                   "SalesmanTbl", strQuery);
                ddlExecutive.DataTextField = "name";
                ddlExecutive.DataValueField = "id";
                ddlExecutive.DataBind();
                // Inserts a placeholder at index 0 whose value equals its text; handlers therefore
                // test SelectedIndex > 0, not the value, to tell whether a real item is chosen.
                // With a label "Salesman :" the placeholder reads "Select Salesman".
                ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length - 2));
                ddlExecutive.SelectedIndex = 0;
                string strQ = "select Levelname from arealevelsequence where SeqNo=(select Name from settings where id='pdistributorstate')";
                string strFiledName = objGen.ReturnScaler(strConnection, strQ);

                // Branches are taken from puser rows of the users under this login, so the branch
                // list contains only branches where such users exist.
                strQ = "select distinct BranchId as id,Branch as Name from puser where UserId in (select usercode from fnGetUserChildren ('" + strLoginId + "')) order by Branch";
                ddlBranch.DataSource = objGen.ExecuteSQL(strConnection,
                    strQ);
                ddlBranch.DataTextField = "Name";
                ddlBranch.DataValueField = "id";
                ddlBranch.DataBind();
                ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));
                ddlExecutive.SelectedIndex = 0;
                // Defaults the period to the whole current month and hides the pager until a
                // report is bound.
                setDate();
                navigatorSetting(false);
            }
            else
            {
                // Reached when authentication did not fill the user fields.
                Response.Redirect("");
            }
        }
    }
    /// <summary>
    /// Builds one EXEC call to pr_SelrarenOrderBookedReport from the selected report number and
    /// filter controls, binds the result, and saves the criteria text for the export. Errors are
    /// only logged.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        OdbcConnection conn = null;
        try
        {
            DataSet DsReport = new DataSet();
            // The report is chosen by the dropdown value "1" to "13"; any other value, including
            // the placeholder, falls through to the final else.
            strReportNo = ddlReport.SelectedValue.ToString();
            strReportName = ddlReport.SelectedItem.Text.ToString();
            // Saved before the spaces are removed below, so the export heading and file name use
            // the name as it is shown in the list.
            this.ViewState["ReportName"] = strReportName;
            #region For Criteria
            string StrUname = string.Empty;
            string StruserID = string.Empty;
            string StrDesignation = string.Empty;
            string StrDivision = string.Empty;
            string StrBrand = string.Empty;
            string StrRouteId = string.Empty;
            string StrDistruibutor = string.Empty;
            string StrItemGroup = string.Empty;
            string StrItemClass = string.Empty;
            string StrBranchID = string.Empty;
            string Loginid = string.Empty;
            string StrSpQuery = string.Empty;

            #endregion
            // This adapter and the opened connection are used only by report 1; the other reports
            // go through objGen.ExecuteSQL with the connection string. The finally block disposes
            // the connection.
            OdbcDataAdapter da = new OdbcDataAdapter();
            conn = new OdbcConnection(strConnection);
            conn.Open();

            // Only the local copy is stripped of spaces; ViewState already holds the original
            // text.
            strReportName = strReportName.Replace(" ", "");
            Loginid = (string)Session["LoginId"];
            // The branch filter applies to every report; filters that are not chosen are passed to
            // the procedure as empty strings.
            if (ddlBranch.SelectedIndex > 0)
            {
                strCriteria = " For " + lblBranch.Text + ddlBranch.SelectedItem;
                StrBranchID = StrBranchID + SqlText(ddlBranch.SelectedValue);
            }
            else
            {
                strCriteria = " For All " + lblBranch.Text;
            }
            // Reports 1 to 13 each rebuild the executive criteria text, so in every branch the
            // branch text set above is replaced by the executive text.
            if (strReportNo == "1")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    StruserID = StruserID + SqlText(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }

                // Positional arguments, all as quoted strings: login id, executive id,
                // designation, user name, route, division, brand, item class, item group, from
                // date, to date, distributor, branch, report number (14 in all). Designation, user
                // name and item class are never set in this method and are always sent as ''.
                StrSpQuery = " EXEC [pr_SelrarenOrderBookedReport] '" + Loginid + "','" + StruserID + "',";
                StrSpQuery = StrSpQuery + "'" + StrDesignation + "','" + StrUname + "','" + StrRouteId + "','" + StrDivision + "',";
                StrSpQuery = StrSpQuery + "'" + StrBrand + "','" + StrItemClass + "','" + StrItemGroup + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "',";
                StrSpQuery = StrSpQuery + "'" + StrDistruibutor + "','" + StrBranchID + "','" + strReportNo + "' ";
                da = new OdbcDataAdapter(StrSpQuery, conn);
                // A CommandTimeout of 0 makes ADO.NET wait for the command without a time limit.
                da.SelectCommand.CommandTimeout = 0;

                da.Fill(DsReport);
              BindGridData(DsReport);

            }

            else if (strReportNo == "2")
            {
                // Report 2 also takes division, brand and item group; these dropdowns are loaded
                // by ddlReport_SelectedIndexChanged only when the chosen item is "Sku wise Sales".
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    StruserID = StruserID + SqlText(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }
                if (ddlDivision.SelectedIndex > 0)
                {
                    this.strCriteria = this.strCriteria + "and " + this.lblDivision.Text + this.ddlDivision.SelectedItem;
                    StrDivision = SqlText(this.ddlDivision.SelectedValue);

                }
                else
                {
                    this.strCriteria = "and " + this.lblDivision.Text;
                }
                if (ddlBrand.SelectedIndex > 0)
                {
                    this.strCriteria = this.strCriteria + " and " + this.lblBrand.Text + this.ddlBrand.SelectedItem;
                    StrBrand = SqlText(this.ddlBrand.SelectedValue);

                }

                else
                {
                    this.strCriteria = " and" + this.lblBrand.Text;
                }
                if (ddlItemGroup.SelectedIndex > 0)
                {
                    this.strCriteria = this.strCriteria + " and " + this.lblItemGrp.Text + ddlItemGroup.SelectedItem;
                    StrItemGroup = SqlText(this.ddlItemGroup.SelectedValue);

                }
                else
                {
                    this.strCriteria = " and " + this.lblItemGrp.Text;
                }
                string Qty = string.Empty;
                // The quantity choice only changes the criteria text; Qty is not part of the
                // procedure call built below.
                if (ddlQuantityC.SelectedIndex > 0)
                {
                    this.strCriteria = " and " +  ddlQuantityC.SelectedValue;
                    Qty = ddlQuantityC.SelectedValue;
                }
                
                else
                {
                    this.strCriteria = " and ";
                }


                // The same 14-argument call as report 1, but run through objGen.ExecuteSQL instead
                // of the local adapter.
                StrSpQuery = " EXEC [pr_SelrarenOrderBookedReport] '" + Loginid + "','" + StruserID + "',";
                StrSpQuery = StrSpQuery + "'" + StrDesignation + "','" + StrUname + "','" + StrRouteId + "','" + StrDivision + "',";
                StrSpQuery = StrSpQuery + "'" + StrBrand + "','" + StrItemClass + "','" + StrItemGroup + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "',";
                StrSpQuery = StrSpQuery + "'" + StrDistruibutor + "','" + StrBranchID + "','" + strReportNo + "' ";
               DsReport = objGen.ExecuteSQL(strConnection, StrSpQuery);
                BindGridData(DsReport);
            }

            else if (strReportNo == "3")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    StruserID = StruserID + SqlText(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }

                // Report 3 adds route and distributor ids; both lists are filled when report 3
                // "Partywise Sales" is selected and refreshed when the executive changes.
                if (ddlRoute.SelectedIndex > 0)
                {
                    this.strCriteria = this.strCriteria + " and " + lblRoute.Text + ddlRoute.SelectedItem;
                    StrRouteId = SqlText(ddlRoute.SelectedValue);

                }
                else
                {
                    this.strCriteria = " and all " + this.lblRoute.Text;
                }
                if (ddlDistributor.SelectedIndex > 0)
                {
                    this.strCriteria = this.strCriteria + " and " + this.lblDistributor.Text + this.ddlDistributor.SelectedItem;
                    StrDistruibutor = SqlText(this.ddlDistributor.SelectedValue);

                }
                else
                {
                    this.strCriteria = " and all " + this.lblDistributor.Text;
                }

                // The route and distributor ids set above fill the fifth and twelfth arguments;
                // the other filters stay ''.
                StrSpQuery = " EXEC [pr_SelrarenOrderBookedReport] '" + Loginid + "','" + StruserID + "',";
                StrSpQuery = StrSpQuery + "'" + StrDesignation + "','" + StrUname + "','" + StrRouteId + "','" + StrDivision + "',";
                StrSpQuery = StrSpQuery + "'" + StrBrand + "','" + StrItemClass + "','" + StrItemGroup + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "',";
                StrSpQuery = StrSpQuery + "'" + StrDistruibutor + "','" + StrBranchID + "','" + strReportNo + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, StrSpQuery);
                BindGridData(DsReport);
            }

            else if (strReportNo == "4")
            {
                // Reports 4, 5, 6 and 8 to 13 pass only login, executive, dates, branch and report
                // number; their blocks differ only in the number that is sent.
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    StruserID = StruserID + SqlText(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }
                StrSpQuery = " EXEC [pr_SelrarenOrderBookedReport] '" + Loginid + "','" + StruserID + "',";
                StrSpQuery = StrSpQuery + "'" + StrDesignation + "','" + StrUname + "','" + StrRouteId + "','" + StrDivision + "',";
                StrSpQuery = StrSpQuery + "'" + StrBrand + "','" + StrItemClass + "','" + StrItemGroup + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "',";
                StrSpQuery = StrSpQuery + "'" + StrDistruibutor + "','" + StrBranchID + "','" + strReportNo + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, StrSpQuery);
                BindGridData(DsReport);
            }

            else if (strReportNo == "5")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    StruserID = StruserID + SqlText(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }
                StrSpQuery = " EXEC [pr_SelrarenOrderBookedReport] '" + Loginid + "','" + StruserID + "',";
                StrSpQuery = StrSpQuery + "'" + StrDesignation + "','" + StrUname + "','" + StrRouteId + "','" + StrDivision + "',";
                StrSpQuery = StrSpQuery + "'" + StrBrand + "','" + StrItemClass + "','" + StrItemGroup + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "',";
                StrSpQuery = StrSpQuery + "'" + StrDistruibutor + "','" + StrBranchID + "','" + strReportNo + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, StrSpQuery);
                BindGridData(DsReport);
            }

            else if (strReportNo == "6")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    StruserID = StruserID + SqlText(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }
                StrSpQuery = " EXEC [pr_SelrarenOrderBookedReport] '" + Loginid + "','" + StruserID + "',";
                StrSpQuery = StrSpQuery + "'" + StrDesignation + "','" + StrUname + "','" + StrRouteId + "','" + StrDivision + "',";
                StrSpQuery = StrSpQuery + "'" + StrBrand + "','" + StrItemClass + "','" + StrItemGroup + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "',";
                StrSpQuery = StrSpQuery + "'" + StrDistruibutor + "','" + StrBranchID + "','" + strReportNo + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, StrSpQuery);
                BindGridData(DsReport);
            }

            else if (strReportNo == "7")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    StruserID = StruserID + SqlText(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }
                if (ddlRoute.SelectedIndex > 0)
                {
                    this.strCriteria = this.strCriteria + " and " + lblRoute.Text + ddlRoute.SelectedItem;
                    StrRouteId = SqlText(ddlRoute.SelectedValue);

                }
                else
                {
                    this.strCriteria = " and all " + this.lblRoute.Text;
                }
                if (ddlDistributor.SelectedIndex > 0)
                {
                    this.strCriteria = this.strCriteria + " and " + this.lblDistributor.Text + this.ddlDistributor.SelectedItem;
                    StrDistruibutor = SqlText(this.ddlDistributor.SelectedValue);

                }
                else
                {
                    this.strCriteria = " and all " + this.lblDistributor.Text;
                }
                StrSpQuery = " EXEC [pr_SelrarenOrderBookedReport] '" + Loginid + "','" + StruserID + "',";
                StrSpQuery = StrSpQuery + "'" + StrDesignation + "','" + StrUname + "','" + StrRouteId + "','" + StrDivision + "',";
                StrSpQuery = StrSpQuery + "'" + StrBrand + "','" + StrItemClass + "','" + StrItemGroup + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "',";
                // Unlike the other reports, report 7 appends a fifteenth argument, an empty
                // string, after the report number.
                StrSpQuery = StrSpQuery + "'" + StrDistruibutor + "','" + StrBranchID + "','" + strReportNo + "','' ";
                DsReport = objGen.ExecuteSQL(strConnection, StrSpQuery);
                BindGridData(DsReport);
            }

            else if (strReportNo == "8")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    StruserID = StruserID + SqlText(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }
                StrSpQuery = " EXEC [pr_SelrarenOrderBookedReport] '" + Loginid + "','" + StruserID + "',";
                StrSpQuery = StrSpQuery + "'" + StrDesignation + "','" + StrUname + "','" + StrRouteId + "','" + StrDivision + "',";
                StrSpQuery = StrSpQuery + "'" + StrBrand + "','" + StrItemClass + "','" + StrItemGroup + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "',";
                StrSpQuery = StrSpQuery + "'" + StrDistruibutor + "','" + StrBranchID + "','" + strReportNo + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, StrSpQuery);
                BindGridData(DsReport);
            }

            else if (strReportNo == "9")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    StruserID = StruserID + SqlText(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }
                StrSpQuery = " EXEC [pr_SelrarenOrderBookedReport] '" + Loginid + "','" + StruserID + "',";
                StrSpQuery = StrSpQuery + "'" + StrDesignation + "','" + StrUname + "','" + StrRouteId + "','" + StrDivision + "',";
                StrSpQuery = StrSpQuery + "'" + StrBrand + "','" + StrItemClass + "','" + StrItemGroup + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "',";
                StrSpQuery = StrSpQuery + "'" + StrDistruibutor + "','" + StrBranchID + "','" + strReportNo + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, StrSpQuery);
                BindGridData(DsReport);
            }

            else if (strReportNo == "10")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    StruserID = StruserID + SqlText(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }
                StrSpQuery = " EXEC [pr_SelrarenOrderBookedReport] '" + Loginid + "','" + StruserID + "',";
                StrSpQuery = StrSpQuery + "'" + StrDesignation + "','" + StrUname + "','" + StrRouteId + "','" + StrDivision + "',";
                StrSpQuery = StrSpQuery + "'" + StrBrand + "','" + StrItemClass + "','" + StrItemGroup + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "',";
                StrSpQuery = StrSpQuery + "'" + StrDistruibutor + "','" + StrBranchID + "','" + strReportNo + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, StrSpQuery);
                BindGridData(DsReport);

            }

            else if (strReportNo == "11")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    StruserID = StruserID + SqlText(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }
                StrSpQuery = " EXEC [pr_SelrarenOrderBookedReport] '" + Loginid + "','" + StruserID + "',";
                StrSpQuery = StrSpQuery + "'" + StrDesignation + "','" + StrUname + "','" + StrRouteId + "','" + StrDivision + "',";
                StrSpQuery = StrSpQuery + "'" + StrBrand + "','" + StrItemClass + "','" + StrItemGroup + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "',";
                StrSpQuery = StrSpQuery + "'" + StrDistruibutor + "','" + StrBranchID + "','" + strReportNo + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, StrSpQuery);
               BindGridData(DsReport);
            }

            else if (strReportNo == "12")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    StruserID = StruserID + SqlText(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }
                StrSpQuery = " EXEC [pr_SelrarenOrderBookedReport] '" + Loginid + "','" + StruserID + "',";
                StrSpQuery = StrSpQuery + "'" + StrDesignation + "','" + StrUname + "','" + StrRouteId + "','" + StrDivision + "',";
                StrSpQuery = StrSpQuery + "'" + StrBrand + "','" + StrItemClass + "','" + StrItemGroup + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "',";
                StrSpQuery = StrSpQuery + "'" + StrDistruibutor + "','" + StrBranchID + "','" + strReportNo + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, StrSpQuery);
                BindGridData(DsReport);
            }
            else if (strReportNo == "13")
            {
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    StruserID = StruserID + SqlText(ddlExecutive.SelectedValue);
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                }
                StrSpQuery = " EXEC [pr_SelrarenOrderBookedReport] '" + Loginid + "','" + StruserID + "',";
                StrSpQuery = StrSpQuery + "'" + StrDesignation + "','" + StrUname + "','" + StrRouteId + "','" + StrDivision + "',";
                StrSpQuery = StrSpQuery + "'" + StrBrand + "','" + StrItemClass + "','" + StrItemGroup + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "',";
                StrSpQuery = StrSpQuery + "'" + StrDistruibutor + "','" + StrBranchID + "','" + strReportNo + "' ";
                DsReport = objGen.ExecuteSQL(strConnection, StrSpQuery);
                BindGridData(DsReport);
            }
            else
            {
                // Shown when no report number matched; the grid is left as it was and the criteria
                // text is still saved below.
                lblError.Text = "Please Select Report to view.. ";
            }
     

            // Stored in ViewState because the export runs in a later request, where strCriteria
            // starts empty again.
            this.ViewState["Criteria"] = strCriteria;

        }
        catch (Exception ex)
        {
            // Any failure, whether in building the call, running the query or binding, ends up
            // here and is only logged, so the user sees no message.
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnGo_Click()", ex.ToString());
        }
        finally
        {
            // conn is still null if creating or opening the connection threw; the check stops the
            // cleanup from throwing a second exception.
            if (conn != null)
            {
                conn.Dispose();
            }
        }

    }
    /// <summary>
    /// Runs the trimmed query through SqlClient with the "SqlConnectionString" app setting; the
    /// strConnection argument is not read. SqlDataAdapter.Fill opens and closes the connection
    /// itself.
    /// </summary>
    private DataSet ExecuteSQL(string strConnection, string strSqlQuery)
    {

        System.Data.SqlClient.SqlConnection conn1 = new System.Data.SqlClient.SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(strSqlQuery.Trim(), conn1);
        DataSet DsSQLReq = new DataSet();
        da.Fill(DsSQLReq);

        return DsSQLReq;
    }


    /// <summary>
    /// Puts every filter back to its default and clears the grid.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        ResetDefault();
    }
    /// <summary>
    /// Writes the DataSet kept in Session["ReportData"] as an .xls file next to the page, then
    /// opens it in a pop-up window, using the heading and criteria saved by btnGo_Click.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string strFileName = string.Empty;
        string strPath = string.Empty;
        string reportHeading = string.Empty;
        try
        {
            Export selsalixExp = new Export();
            reportHeading = (string)this.ViewState["ReportName"];

            string spheading = string.Empty;

            string criteria = string.Empty;
            // The file name combines the session user name, the saved report heading and a
            // timestamp made of year, abbreviated month name, day and time, which keeps repeated
            // exports by the same user apart.
            strFileName = (string)Session["UserName"] + "_" + reportHeading + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            // MapPath resolves the bare file name relative to this page, which is why the same
            // relative name also works as the URL in the pop-up script below.
            strPath = Server.MapPath(strFileName);
            StringWriter stringWrite = new StringWriter();

            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            // With a saved criteria such as " For Branch :North", the header reads "Generated for
            // For Branch :North, Generated On ..." followed by the current date and time.
            if (((string)this.ViewState["Criteria"]) != "")
            {
                criteria = "Generated for " + (string)this.ViewState["Criteria"] + ",";
            }
            criteria = criteria + " Generated On " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");

            string reportperiod = "Period: " + txtFromDate.Text + " to " + txtToDate.Text;

            // Passes the company name from the "CompName" setting, the heading, the criteria, the
            // period and an empty sub-heading; the text it returns is written to the file.
            string strVal = selsalixExp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], reportHeading,
                criteria, reportperiod, spheading, (DataSet)Session["ReportData"], true, true);
            // AppendText creates the file, or appends to it if a file of that name already exists.
            StreamWriter strWriter = System.IO.File.AppendText(strPath);
            strWriter.WriteLine(strVal);
            strWriter.Close();
            // Session["IsExcel"] must hold a value that Convert.ToBoolean accepts; when it is
            // true, the written file is handed to objGen.SaveAsExcel.
            bool bval = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (bval)
            {
                objGen.SaveAsExcel(strPath);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :btnExcel_Click()", ex.ToString());
        }
        // This runs after the try/catch, so the pop-up script is emitted whether or not the file
        // was written.
        string str = "<script language=JavaScript>window.open('" + strFileName + "','UserMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The key "clientScript" allows this script to be registered only once per response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str);
        }
    }
    /// <summary>
    /// Aligns each data cell of a bound row: numbers to the right, anything else to the left.
    /// </summary>
    protected void dgReport_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        string sText;
        decimal num2;
        // Set by BindGridData from the bound table; the loop reads cells 1 through this count, so
        // for 3 columns it checks cells 1, 2 and 3 and never cell 0.
        int count = (int)ViewState["ColumnCount"];
        for (int i = 1; i <= count; i++)
        {
            if (e.Item != null)
            {
                TableCell cell = e.Item.Cells[i];

                sText = cell.Text;
                bool IsNumber;
                // For example "1250.50" parses and is right-aligned, while a name or an empty cell
                // fails to parse and is left-aligned; parsing uses the current culture.
                IsNumber = decimal.TryParse(sText, out num2);

               if (IsNumber==true)
                {
                    cell.HorizontalAlign = HorizontalAlign.Right;
                }
                else
                {
                    cell.HorizontalAlign = HorizontalAlign.Left;
                }
            }
        }
    }
    /// <summary>
    /// Resets the grid and filters for the newly chosen report, then shows and loads only the
    /// controls that report uses. Each special layout requires both the report number and the exact
    /// item text to match.
    /// </summary>
    protected void ddlReport_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strDistributor = "";
        try
        {
            lblError.Text = "";
            navigatorSetting(false);
            // Clears any earlier result so a grid from another report is not shown with the new
            // filters.
            dgReport.DataSource = null;
            dgReport.DataBind();
            strReportNo = ddlReport.SelectedValue.ToString();
            strReportName = ddlReport.SelectedItem.Text.ToString();
            strHeaderCriteria = "Report For:'" + strReportName + "'";
           
            strLoginId = (string)Session["LoginId"];
            // Branch goes back to "all", and fillExecutiveCombo then reloads the full executive
            // list for the login.
            ddlBranch.SelectedIndex = 0;
            fillExecutiveCombo();
            // For every report except 3, route and distributor are hidden here, and the
            // distributor label is renamed from reportcontrolMaster when a name is configured.
            if (strReportNo != "3")
            {

                ddlDistributor.Visible = false;
                ddlRoute.Visible = false;
                strDistributor = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                        "select ControlName from reportcontrolMaster where ControlId='DISTRIBUTOR'");
                if (!string.IsNullOrEmpty(strDistributor))
                {
                    lblDistributor.Text =  strDistributor + " :";
                }

                lblRoute.Visible = false;
                lblDistributor.Visible = false;
            }
            // The period goes back to the current month each time the report changes.
            setDate();
            ddlExecutive.SelectedIndex = 0;
            // These lines hide the sales and route controls for every report; the blocks below
            // turn back on what reports 2, 3 and 7 need, and 8 to 10 hide the branch filter.
            SalesDiv1.Visible = false;
            SalesDiv2.Visible = false;

            lblRoute.Visible = false;
            ddlRoute.Visible = false;
            ddlQuantityC.Visible = false;
            lblQc.Visible = false;
            ddlBranch.Visible = true;
            lblBranch.Visible = true;
            // Only report 2 named "Sku wise Sales" gets the division, brand, item group and
            // quantity controls; the inner try keeps a list-loading failure from skipping the
            // later blocks.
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
                        // Each list is filled from SubGroupMaster for one groupID and given a
                        // "Select ..." placeholder built by dropping the label's last two
                        // characters.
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
            }
            // Report 3 "Partywise Sales" shows route and distributor; in query-string mode the
            // login id is resolved again from the userid value and stored in the session before
            // the lists are loaded.
            if (strReportNo == "3")
            {
                if (strReportName == "Partywise Sales")
                {
                    lblRoute.Visible = true;
                    ddlRoute.Visible = true;

                    lblDistributor.Visible = true;
                    ddlDistributor.Visible = true;
                    // Both branches load the same route and distributor lists; they differ only in
                    // where strLoginId comes from.
                    if (Request.QueryString.AllKeys.Contains("userid") && Request.QueryString.AllKeys.Contains("password"))
                    {
                         strLoginId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                            "select id from usermaster where login='" + SqlText(Request.QueryString["userid"]) + "' ");
                        Session["LoginId"] = strLoginId;
                        strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
                        ddlRoute.DataSource = objGen.ExecuteSQL(strConnection,
                          " select distinct RouteName,RouteID from PCustomer where customerid in " +
                          "(select distinct customerid from fnGetCustomersOfUser('" + strLoginId + "')) and RouteName<>''and  RouteID<>''  order by RouteName");
                        ddlRoute.DataTextField = "RouteName";
                        ddlRoute.DataValueField = "RouteID";
                        ddlRoute.DataBind();
                        ddlRoute.Items.Insert(0, "Select " + lblRoute.Text.Substring(0, lblRoute.Text.Length - 2));
                        // Distributors are matched through AreaParentList rows whose AreaParentId
                        // contains the user's area id anywhere in the text, because of the LIKE
                        // pattern with % on both sides.
                        ddlDistributor.DataSource = objGen.ExecuteSQL(strConnection,
                            "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%"
                            + strUseAreaID + "%')) order by distributor ASC ");
                        ddlDistributor.DataTextField = "Name";
                        ddlDistributor.DataValueField = "ID";
                        ddlDistributor.DataBind();
                        ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                    }
                    else
                    {
                        strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
                        ddlRoute.DataSource = objGen.ExecuteSQL(strConnection,
                          " select distinct RouteName,RouteID from PCustomer where customerid in " +
                          "(select distinct customerid from fnGetCustomersOfUser('" + strLoginId + "')) and RouteName<>''and  RouteID<>''  order by RouteName");
                        ddlRoute.DataTextField = "RouteName";
                        ddlRoute.DataValueField = "RouteID";
                        ddlRoute.DataBind();
                        ddlRoute.Items.Insert(0, "Select " + lblRoute.Text.Substring(0, lblRoute.Text.Length - 2));
                        ddlDistributor.DataSource = objGen.ExecuteSQL(strConnection,
                            "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%"
                            + strUseAreaID + "%')) order by distributor ASC ");

                        ddlDistributor.DataTextField = "Name";
                        ddlDistributor.DataValueField = "ID";
                        ddlDistributor.DataBind();
                        ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                    }
                }
            }
            // Report 7 "DistributorWise Sales" loads the same route and distributor lists as
            // report 3, and also makes sure the executive filter is visible.
            if (strReportNo == "7")
            {
                if (strReportName == "DistributorWise Sales")
                {
                    lblRoute.Visible = true;
                    ddlRoute.Visible = true;

                    lblDistributor.Visible = true;
                    ddlDistributor.Visible = true;
                    lblExecutive.Visible = true;
                    ddlExecutive.Visible = true;
                    if (Request.QueryString.AllKeys.Contains("userid") && Request.QueryString.AllKeys.Contains("password"))
                    {

                        strLoginId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                           "select id from usermaster where login='" + SqlText(Request.QueryString["userid"]) + "' ");
                        Session["LoginId"] = strLoginId;
                        strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
                        ddlRoute.DataSource = objGen.ExecuteSQL(strConnection,
                          " select distinct RouteName,RouteID from PCustomer where customerid in " +
                          "(select distinct customerid from fnGetCustomersOfUser('" + strLoginId + "')) and RouteName<>''and  RouteID<>''  order by RouteName");
                        ddlRoute.DataTextField = "RouteName";
                        ddlRoute.DataValueField = "RouteID";
                        ddlRoute.DataBind();
                        ddlRoute.Items.Insert(0, "Select " + lblRoute.Text.Substring(0, lblRoute.Text.Length - 2));
                        ddlDistributor.DataSource = objGen.ExecuteSQL(strConnection,
                            "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%"
                            + strUseAreaID + "%')) order by distributor ASC ");
                        ddlDistributor.DataTextField = "Name";
                        ddlDistributor.DataValueField = "ID";
                        ddlDistributor.DataBind();
                        ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                    }
                    else
                    {
                        strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
                        ddlRoute.DataSource = objGen.ExecuteSQL(strConnection,
                          " select distinct RouteName,RouteID from PCustomer where customerid in " +
                          "(select distinct customerid from fnGetCustomersOfUser('" + strLoginId + "')) and RouteName<>''and  RouteID<>''  order by RouteName");
                        ddlRoute.DataTextField = "RouteName";
                        ddlRoute.DataValueField = "RouteID";
                        ddlRoute.DataBind();
                        ddlRoute.Items.Insert(0, "Select " + lblRoute.Text.Substring(0, lblRoute.Text.Length - 2));
                        ddlDistributor.DataSource = objGen.ExecuteSQL(strConnection,
                            "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%"
                            + strUseAreaID + "%')) order by distributor ASC ");

                        ddlDistributor.DataTextField = "Name";
                        ddlDistributor.DataValueField = "ID";
                        ddlDistributor.DataBind();
                        ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                    }
                }
            }
            // The reports named "DSR Summury", "Attendance" and "DSR Report" (numbers 8, 9 and 10)
            // hide the branch filter; ddlBranch was set back to index 0 above, so these reports
            // run with no branch id.
            if (strReportNo == "8")
            {
                if (strReportName == "DSR Summury")
                {
                    ddlBranch.Visible = false;
                    lblBranch.Visible = false;
                }
            }
            if (strReportNo == "9")
            {
                if (strReportName == "Attendance")
                {
                    ddlBranch.Visible = false;
                    lblBranch.Visible = false;
                }
            }
            if (strReportNo == "10")
            {
                if (strReportName == "DSR Report")
                {
                    ddlBranch.Visible = false;
                    lblBranch.Visible = false;
                }
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :ddlReport_SelectedIndexChanged()", ex.ToString());
        }
    }
    /// <summary>
    /// Binds the first table of the result, or shows "Record not found.." when there is no table or
    /// no rows. Session["ReportData"] is updated only when rows exist.
    /// </summary>
    public void BindGridData(DataSet DsReport)
    {
        try
        {
           if (DsReport.Tables.Count > 0)
            {
                // Recorded before the row check, so dgReport_ItemDataBound always has a count to
                // read whenever the grid binds.
                ViewState["ColumnCount"] = DsReport.Tables[0].Columns.Count;

                if (DsReport.Tables[0].Rows.Count > 0)
                {

                    // Resets to the first page, because a page index left over from an earlier
                    // result could be out of range for the new one.
                    dgReport.CurrentPageIndex = 0;
                    dgReport.DataSource = DsReport;
                    dgReport.DataBind();
                    // Kept for the pager handlers and the Excel export, which run in later
                    // requests.
                    Session["ReportData"] = DsReport;
                    lblError.Text = "";
                    navigatorSetting(true);
                    btnExcel.Enabled = true;
                }
                else
                {
                    // An empty result clears the grid and turns off paging and export.
                    lblError.Text = "Record not found..";
                    dgReport.DataSource = null;
                    dgReport.DataBind();
                    navigatorSetting(false);
                    btnExcel.Enabled = false;
                }
            }
            else
            {
                lblError.Text = "Record not found..";
                dgReport.DataSource = null;
                dgReport.DataBind();
                navigatorSetting(false);
                btnExcel.Enabled = false;
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :BindGridData()", ex.ToString());
        }
    }

    /// <summary>
    /// Fills userid, username, usertype and userarea from usermaster, either for Session["UserId"]
    /// or for the login and password given in the query string. Any exception is logged and leaves
    /// the fields empty, which makes Page_Load redirect.
    /// </summary>
    private void IsAuthorizedUser()
    {
        try
        {
            exp.WriteToLog("IsAuthorizedUser", "Start IsAuthorizedUser code");
            string sConn = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
            string strUserId = string.Empty;
            
            DataSet dsUser = new DataSet();

            // Session mode applies when neither key is in the query string;
            // Session["UserId"].ToString() throws if the session has no UserId, and the catch
            // handles it.
            if (!Request.QueryString.AllKeys.Contains("userid") && !Request.QueryString.AllKeys.Contains("password"))
            {
                if (!string.IsNullOrEmpty(Session["UserId"].ToString()))
                {
                    strUserId = (string)Session["UserId"];


                    string strQuery = string.Format("select id,Name,type,Areaid from usermaster where id='{0}'", strUserId.ToString());
                    dsUser = objGen.ExecuteSQL(sConn, strQuery);

                    if (dsUser != null)
                    {
                        // If several rows come back, the last row's values remain; the user and
                        // manager name labels stay hidden in session mode.
                        for (int i = 0; i < dsUser.Tables[0].Rows.Count; i++)
                        {
                            userid = dsUser.Tables[0].Rows[i]["id"].ToString();
                            username = dsUser.Tables[0].Rows[i]["Name"].ToString();
                            usertype = dsUser.Tables[0].Rows[i]["type"].ToString();
                            userarea = dsUser.Tables[0].Rows[i]["Areaid"].ToString();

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
                //Login based login Id
                string strQuery = string.Format("select id from usermaster where Login='{0}' and password='{1}'", SqlText(Request.QueryString["userid"].ToString()), SqlText(PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"].ToString())));
                // Query-string mode finds the user id whose Login matches userid and whose stored
                // password equals PasswordPolicyHelper.MD5Hash of the password value. If only one
                // of the two keys is present, the missing value makes ToString throw and the catch
                // logs it.
                strUserId = objGen.ReturnScaler(sConn, strQuery);

                // The id found is then used to read the same four columns as in session mode.
                strQuery = string.Format("select id,Name,type,Areaid from usermaster where id='{0}'", SqlText(strUserId.ToString()));
                dsUser = objGen.ExecuteSQL(sConn, strQuery);

                if (dsUser != null)
                {
                    for (int i = 0; i < dsUser.Tables[0].Rows.Count; i++)
                    {
                        userid = dsUser.Tables[0].Rows[i]["id"].ToString();
                        username = dsUser.Tables[0].Rows[i]["Name"].ToString();
                        usertype = dsUser.Tables[0].Rows[i]["type"].ToString();
                        userarea = dsUser.Tables[0].Rows[i]["Areaid"].ToString();
                        lblLoginUserName.Visible = true;
                        lblLoginUserName.Text = "User Name:" + dsUser.Tables[0].Rows[i]["Name"].ToString();
                        lblManagerName.Visible = true;
                        // The local strQuery hides the field of the same name, so this.strQuery is
                        // needed to reach the field. The manager is the usermaster name of the
                        // ParentId in organizationtree for this user.
                        this.strQuery = "select Name from USERMASTER where id in(select ParentId from organizationtree where userid='" + userid + "')";
                        strManagerName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"].ToString(), this.strQuery);
                        lblManagerName.Text = "Manager Name:" + strManagerName;
                    }
                }
            }
            exp.WriteToLog("IsAuthorizedUser", "End IsAuthorizedUser code");
        }
        catch (Exception ex)
        {
            // The log tag names a different page file; it is only the text written to the log.
            exp.WriteToLog("ReportUserAchivementPoints.aspx.cs :IsAuthorizedUser()", ex.ToString());
        }
    }
    /// <summary>
    /// Sets the period from the first to the last day of the current month; DaysInMonth gives the
    /// last day, for example 29 for a leap-year February and 31 for a 31-day month.
    /// </summary>
    public void setDate()
    {
        try
        {
            DateTime DC = DateTime.Today;
            // Both dates are written as day, abbreviated month name and year, and btnGo_Click
            // sends exactly this text to the procedure.
            int iDays = System.DateTime.DaysInMonth(DC.Year, DC.Month);
            DateTime FD = new DateTime(DC.Year, DC.Month, 1);
            DateTime TD = new DateTime(DC.Year, DC.Month, iDays);
            txtFromDate.Text = FD.ToString("dd-MMM-yyyy");
            txtToDate.Text = TD.ToString("dd-MMM-yyyy");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniOrderBookedReport.aspx.cs :setDate()", ex.ToString());
        }
    }
    /// <summary>
    /// Returns every control to its starting state: current-month dates, no branch or executive, no
    /// report, hidden filters and an empty grid.
    /// </summary>
    public void ResetDefault()
    {
        try
        {
            lblError.Text = "";
            setDate();
            ddlExecutive.SelectedIndex = 0;
            ddlBranch.SelectedIndex = 0;
            // Reloads the executive list for the login; the block below then rebuilds the same
            // list again and selects its placeholder.
            fillExecutiveCombo();
            if (!Request.QueryString.AllKeys.Contains("userid") && !Request.QueryString.AllKeys.Contains("password"))
            {
                strLoginId = (string)Session["LoginId"];
                strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                    "select AreaId from UserMaster where id='" + strLoginId + "'");
                strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>'' and  id<>'' order by name";
            }
            else
            {
                strLoginId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select id from usermaster where login='" + SqlText(Request.QueryString["userid"]) + "' ");
                Session["LoginId"] = strLoginId;
                strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
                strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>'' and  id<>'' order by name";
            }
            ddlExecutive.DataSource = objGen.FillCombo(strConnection,
               "SalesmanTbl", strQuery);
            ddlExecutive.DataTextField = "name";
            ddlExecutive.DataValueField = "id";
            ddlExecutive.DataBind();
            ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length - 2));
            ddlExecutive.SelectedIndex = 0;
            
                // These checks use the dropdown position, not the report value: position 2 hides
                // the sales filters, and positions 3 or 6 hide route and distributor.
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

                // The report is cleared only after the position checks above, because they depend
                // on the current selection.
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
    /// When route or distributor is visible, reloads those lists for the chosen executive; the
    /// pager is hidden and any error text is cleared.
    /// </summary>
    protected void ddlExecutive_SelectedIndexChanged(object sender, EventArgs e)
    {
        navigatorSetting(false);
        string utype = string.Empty;
        if (ddlRoute.Visible == true)
        {
            // Routes are those of customers linked to the executive through
            // CUSTOMERDIVISIONSALESMAN, with blank names and ids left out.
            strQuery = " select distinct Pcustomer.RouteID,Pcustomer.RouteName  from Usermaster um, Pcustomer,"
 + "CUSTOMERDIVISIONSALESMAN CDSM  where CDSM.CustomerId=Pcustomer.CustomerId and um.id=CDSM.userid and Pcustomer.RouteName<>''and  Pcustomer.RouteID<>''  ";
            strQuery = strQuery + " and UM.id='" + SqlText(ddlExecutive.SelectedValue.ToString()) + "' order by RouteName";
            ddlRoute.DataSource = objGen.ExecuteSQL(strConnection, strQuery);
            ddlRoute.DataTextField = "RouteName";
            ddlRoute.DataValueField = "RouteID";
            ddlRoute.DataBind();
            ddlRoute.Items.Insert(0, "Select " + lblRoute.Text.Substring(0, lblRoute.Text.Length - 2));
        }
        if (ddlDistributor.Visible == true)
        {
            // Despite its name, utype holds the chosen executive's AreaId; with the placeholder
            // selected, the value is the placeholder text.
            utype = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                "select AreaId from UserMaster where id='" + SqlText(ddlExecutive.SelectedValue.ToString()) + "'");
            // Uses the same substring LIKE match on AreaParentList as the report-change handler,
            // but with the executive's area instead of the login's.
            ddlDistributor.DataSource = objGen.ExecuteSQL(strConnection,
                "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%"
                + utype + "%')) order by distributor ASC ");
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
    /// Shows the page given in the command argument by rebinding the DataSet in
    /// Session["ReportData"]; it must have been set by an earlier BindGridData.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        // CommandArgument must hold a boxed int; any other type makes this cast throw.
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        // Rebinding from the session avoids rerunning the stored procedure; the left and right
        // pager handlers below do exactly the same.
        dsReport = (DataSet)Session["ReportData"];
        Colno = dsReport.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = dsReport;
        dgReport.DataBind();
        this.btnExcel.Enabled = true;
    }
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        dsReport = (DataSet)Session["ReportData"];
        Colno = dsReport.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = dsReport;
        dgReport.DataBind();
        this.btnExcel.Enabled = true;
    }
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        dsReport = (DataSet)Session["ReportData"];
        Colno = dsReport.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = dsReport;
        dgReport.DataBind();
        this.btnExcel.Enabled = true;
    }
    /// <summary>
    /// Shows or hides all three pager controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        this.dgCenterNav.Visible = bVal;
        this.dgLeftNav.Visible = bVal;
        this.dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Reloads brand and item group from PItem rows of the chosen division; since the placeholder's
    /// value is its own text, choosing it filters on that text.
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
    /// Reloads item group from PItem rows of the chosen brand; only the second query is used.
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
    /// Changing the branch only reloads the executive list; failures are logged.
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
    /// Fills ddlExecutive with type 2 users under the login, limited to the chosen branch when one
    /// is selected. Otherwise it rebuilds the list for the login found from the session or from the
    /// query string.
    /// </summary>
    public void fillExecutiveCombo()
    {
        strLoginId = (string)Session["LoginId"];

        // With a branch chosen, the existing executive selection is not reset here.
        if (ddlBranch.SelectedIndex > 0)
        {
            string branchId = SqlText(ddlBranch.SelectedItem.Value);
            // Combines the branch filter with the fnGetUserChildren hierarchy of the login, so a
            // branch only shows executives this login may see.
            string str
            = "select id,name from usermaster where BranchID in ('" + branchId + "') and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and type=2  and name<>'' and  id<>''  order by name";
            ddlExecutive.DataSource = objGen.FillCombo(strConnection,
                "SalesmanTbl", str);
            ddlExecutive.DataTextField = "name";
            ddlExecutive.DataValueField = "id";
            ddlExecutive.DataBind();
            ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length - 2));

        }
        else
        {
            // No branch: the same session or query-string split as Page_Load, and the query-string
            // path again stores the resolved id in Session["LoginId"].
            if (!Request.QueryString.AllKeys.Contains("userid") && !Request.QueryString.AllKeys.Contains("password"))
            {
                strLoginId = (string)Session["LoginId"];
                strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                    "select AreaId from UserMaster where id='" + strLoginId + "'");
                strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>'' and  id<>'' order by name";
            }
            else
            {
                strLoginId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select id from usermaster where login='" + SqlText(Request.QueryString["userid"]) + "' ");
                Session["LoginId"] = strLoginId;
                strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
                strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>'' and  id<>'' order by name";
            }
            ddlExecutive.DataSource = objGen.FillCombo(strConnection,
               "SalesmanTbl", strQuery);
            ddlExecutive.DataTextField = "name";
            ddlExecutive.DataValueField = "id";
            ddlExecutive.DataBind();
            ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length - 2));
            ddlExecutive.SelectedIndex = 0;

        }
    }

    /// <summary>
    /// Handles the grid's "goto" command by opening the image viewer for the order id carried in
    /// the command argument.
    /// </summary>
    protected void dgReport_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        if (e.CommandName == "goto")
        {
            ImageButton imgbtndelete = (ImageButton)e.CommandSource;
                // The order id is placed in the URL as it is; nothing in this handler encodes it.
                string ss = "selrarenImageViewer.aspx?OrderID=" + e.CommandArgument.ToString();
                string s = "<Script language=javascript>mywin=window.open('','insert','status=no,width=900,height=300,left=50,top=220');mywin.location.href='" + ss + "';mywin.focus();</script>";
                // Response.Write puts the script ahead of the page markup in this response, so the
                // pop-up opens when the page reloads.
                Response.Write(s);

        }
    }
}

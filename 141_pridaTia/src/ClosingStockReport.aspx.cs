/*
 * Serves a closing stock report page. On first load it checks the user's access rights for the
 * page URL, fills the branch and distributor lists from the areas mapped to the logged-in user,
 * and sets a default date range. The Go button validates the dates against a period read from the
 * Settings table and runs a stored procedure with the chosen filters. It then caches the result
 * set, the column alignments and a criteria summary in session state and binds the grid. Grid
 * paging and the Excel export both reuse that cached data set, so Go has to run first for them to
 * have data; the export builds an NPOI workbook, types and aligns each cell from report column
 * metadata, saves it beside the page and opens it in a new window.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Reflection;
using System.Text;
using Excel = Microsoft.Office.Interop.Excel;
using NPOI.XSSF.UserModel;
using System.Drawing;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System.Linq;
using System.Collections.Generic;

namespace pridaTia
{
    /// <summary>
    /// Code-behind page class; implementing IRequiresSessionState gives it read and write access to
    /// the Session values that carry the report data set, criteria and alignments between
    /// postbacks.
    /// </summary>
    public class ClosingStockReport : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// These protected fields are filled by ASP.NET with the markup controls whose IDs match
        /// the field names, so renaming one requires the same change in the .aspx markup.
        /// </summary>
        protected HtmlHead Head1;
        protected UserControl_RedirectToLogin ucId;
        protected ScriptManager ScriptManager1;
        protected Label lblBranch;
        protected DropDownList ddlBranch;
        protected Label lblDistributor;
        protected ListBox ddlDistributor;
        protected Label Label1;
        protected DropDownList ddlTableName;
        protected CheckBox chkIncludeItemCode;
        protected Label lblFromdate;
        protected TextBox txtFromDate;
        protected AjaxControlToolkit.CalendarExtender CalendarExtenderFrom;
        protected Label lblToDate;
        protected TextBox txtToDate;
        protected AjaxControlToolkit.CalendarExtender CalendarExtenderTo;
        protected Button btnGo;
        protected HtmlImage processing;
        protected Button btReset;
        protected Button btnExcel;
        protected Label lblError;
        protected HtmlTable tblClosingStock;
        protected DataGrid dgClosingStockReport;
        protected Smile.net.DataGridNavigator dgLeftNav;
        protected Smile.net.DataGridNavigator dgCenterNav;
        protected Smile.net.DataGridNavigator dgRightNav;
        protected HtmlForm frmClosingStock;

        /// <summary>
        /// Scratch values written only by the three navigator handlers while computing
        /// Session["Pages"]; they hold nothing between requests because a new page object serves
        /// each request.
        /// </summary>
        int Olds;
        int PageCount;
        /// <summary>
        /// Style strings filled by fetchExcelCss with quoted text from session state, ready to
        /// follow style= in the HTML that Export_Master_Excel builds.
        /// </summary>
        string excelHeader;
        string excelTitle;
        string excelTD;
        string excelTotal;
        string excelMainHeader;
        string excelTable;
        /// <summary>
        /// Created in Page_Load on every request, then reused by the first-load list queries and by
        /// btnExcel_Click to read the file extension setting.
        /// </summary>
        OdbcConnection con;
        OdbcCommand cm;
        OdbcCommand cmdUrl;
        /// <summary>
        /// Header texts of the grid, with square brackets removed, captured when the header item is
        /// created so the following data items can find their column name by cell position.
        /// </summary>
        List<string> _headerTexts;
        GenClass genClass = new GenClass();
        /// <summary>
        /// Both export and exp are Export instances, and in this class each is used only for
        /// WriteToLog calls.
        /// </summary>
        Export export = new Export();
        string strLoginId = string.Empty;
        /// <summary>
        /// Built by btnGo_Click as a comma-separated list of the chosen filters, saved to
        /// Session["Criteria"] and read back by the Excel export for its criteria row.
        /// </summary>
        string strCriteria = string.Empty;
        /// <summary>
        /// Read from the ConnectionString app setting when the page object is constructed;
        /// getDistributor and GetColumnDataTypes open their own connections from it.
        /// </summary>
        string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string IsExcelErrorDebug = string.Empty;
        /// <summary>
        /// Adapter reassigned in Page_Load to fill the branch list; its initial empty instance is
        /// not otherwise used.
        /// </summary>
        OdbcDataAdapter GloballyDa = new OdbcDataAdapter();
        Export exp = new Export();
        /// <summary>
        /// Convert.ToBoolean returns false when the IsOktaLogin setting is missing, and a value
        /// that is not a boolean text throws while the page object is being constructed.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);

        /// <summary>
        /// Typed access to the profile and to the application instance of the site, each a cast of
        /// the matching HttpContext property.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
        }
        protected ASP.global_asax ApplicationInstance
        {
            get { return (ASP.global_asax)this.Context.ApplicationInstance; }
        }

        /// <summary>
        /// Calls Redirect on the login user control during that control's Init, which runs before
        /// Page_Load.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Set only by Page_Load when the access check fails; each button, navigator and
        /// branch-change handler returns at once when it is true, since the redirect issued there
        /// does not end the request.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Performs the access check on every request, then on first load fills the branch and
        /// distributor lists and default dates. Any failure in the access check redirects to a
        /// login-related page chosen by IsOktaLogin.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                // The request file path with every slash removed is the key looked up in
                // CONTROLMASTER.Url; for example "/ClosingStockReport.aspx" becomes
                // "ClosingStockReport.aspx", and "/app/ClosingStockReport.aspx" becomes
                // "appClosingStockReport.aspx".
                string iPos = System.Web.HttpContext.Current.Request.FilePath;

                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }

                string sqlQry;
                // Returns a CONTROLMASTER row only when the session's LoginId has a
                // CONTROLACCESSRIGHTS entry for the control whose Url matches this page; the two ?
                // markers are filled positionally in the order the parameters are added below.
                sqlQry = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(sqlQry, con);

                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = iPos.Replace("/", "");

                // Separate lookup that tells whether this page is registered in CONTROLMASTER at
                // all.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", con);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = iPos.Replace("/", "");

                // Access is denied only when the page is registered and the user has no right to
                // it; a page with no CONTROLMASTER row is let through for everyone.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false means Redirect does not throw, so Page_Load goes on: the log
                    // line below is written, then the return skips the rest of Page_Load, and the
                    // page's handlers return at once. CompleteRequest only skips the later
                    // pipeline events.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "User do not have access rights");
                    isAccessDenied = true;
                    con.Close();
                    return;
                }
                else
                {
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "User have access rights");
                }

                // The connection is closed here, but the field stays assigned so the first-load
                // queries below and the Excel export can reuse it.
                con.Close();

                exp.WriteToLog("ClosingStockReport.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception in the access check, including a failed connection, sends the user
                // to DefaultOkta.aspx when Okta login is on and to ClosingStockReport.html
                // otherwise.
                if (IsOktaLogin)
                    Response.Redirect("DefaultOkta.aspx");
                else
                    Response.Redirect("ClosingStockReport.html");

                exp.WriteToLog("Branch.aspx.cs :Page Load ", ex.ToString());
            }
            // Read outside the try so the list queries below always get the session LoginId, which
            // is null when the session has none.
            strLoginId = (string)Session["LoginId"];

            // Lists and dates are filled only on the first request; on postbacks view state keeps
            // them, so handlers see the user's selections instead of fresh data.
            if (!Page.IsPostBack)
            {
                // Getting Area
                string strAreaQuery;
                // Distinct branches of the distributors whose AREAID appears in AreaParentList
                // under any area mapped to the user, matched by the parent list containing the
                // user's area id as a substring.
                strAreaQuery = "select distinct branchid as Id,branch as Name from PDistributor where PDistributor.AREAID IN (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') order by PDistributor.Branch";

                export.WriteToLog("Info - ClosingStockReport: Page_Load()", "strAreaQuery - " + strAreaQuery);

                // The shared connection is closed at this point; DataAdapter.Fill opens a closed
                // connection for the query and closes it again afterwards.
                cm = new OdbcCommand(strAreaQuery, con);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                GloballyDa = new OdbcDataAdapter(cm);
                DataSet dtArea = new DataSet();
                GloballyDa.Fill(dtArea);
                ddlBranch.DataSource = dtArea;
                ddlBranch.DataTextField = "Name";
                ddlBranch.DataValueField = "id";
                ddlBranch.DataBind();

                // The placeholder has an empty value, which getDistributor detects as index 0 and
                // btnGo_Click treats as no branch filter.
                ListItem liArea = new ListItem("Select Branch", "");
                ddlBranch.Items.Insert(0, liArea);

                // Getting Distributor
                OdbcCommand cmdDistributor = new OdbcCommand("select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') order by distributor ASC", con);
                // Null login ids are sent as an empty string, so a session without LoginId yields
                // an empty distributor list instead of an error.
                cmdDistributor.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId ?? string.Empty;
                DataSet dsDistributor = new DataSet();
                new OdbcDataAdapter(cmdDistributor).Fill(dsDistributor);
                ddlDistributor.DataSource = dsDistributor;

                ddlDistributor.DataTextField = "Name";
                ddlDistributor.DataValueField = "id";
                ddlDistributor.DataBind();

                // Navigators stay hidden until a Go click produces at least one grid row.
                navigatorSetting(false);

                // Set a from and to date by default
                DateTime dtFrom;
                DateTime dtTo = DateTime.Today;
                // From-date is the first day of the current month and to-date is today; if today
                // is the 17th, the range covers the 1st through the 17th, which is 17 days for the
                // period check in btnGo_Click.
                dtFrom = new DateTime(dtTo.Year, DateTime.Today.Month, 1);
                dtTo = DateTime.Today;
                txtFromDate.Text = dtFrom.ToString("dd-MMM-yyyy");
                txtToDate.Text = dtTo.ToString("dd-MMM-yyyy");
            }
        }

        /// <summary>
        /// Reloads the distributor list whenever the branch selection changes, unless access was
        /// denied.
        /// </summary>
        protected void ddlBranch_SelectedValueChange(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            getDistributor();
        }

        /// <summary>
        /// Rebuilds the distributor list for the selected branch, or for all of the user's areas
        /// when the placeholder is selected. Any failure is logged and leaves the list empty,
        /// because it was cleared first.
        /// </summary>
        protected void getDistributor()
        {
            string strWhere = string.Empty;
            string strAreaQuery = string.Empty;
            // Clearing first also drops any distributor selections, so the user must pick
            // distributors again after changing branch.
            ddlDistributor.Items.Clear();

            try
            {
                // Index 0 is the "Select Branch" placeholder inserted on first load; any other
                // index adds a BranchId filter.
                if (ddlBranch.SelectedIndex != 0)
                {
                    strWhere = strWhere + " where PDistributor.BranchId = ?";
                }

                if (strWhere != "")
                {
                    // The branch filter supplies the WHERE, so the area condition follows with
                    // AND; the else branch starts the area condition with its own WHERE.
                    strAreaQuery = "select distinct distributorid as Id,distributor as Name from PDistributor" + strWhere + " and AREAID IN (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') order by distributor";
                }

                else
                {
                    strAreaQuery = "select distinct distributorid as Id,distributor as Name from PDistributor  where AREAID IN (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by distributor";
                }

                export.WriteToLog("Info - ClosingStockReport: Page_Load()", "strAreaQuery - " + strAreaQuery);

                // Built from the connection string, so the adapter opens and closes its own
                // connection during Fill.
                OdbcDataAdapter daDistributor = new OdbcDataAdapter(strAreaQuery, connectionString);
                // ODBC binds ? markers by position, so BranchId must be added before UserId to
                // match the query text, where the branch marker comes first.
                if (strWhere != "")
                {
                    daDistributor.SelectCommand.Parameters.Add(new OdbcParameter("BranchId", OdbcType.VarChar)).Value = ddlBranch.SelectedValue ?? string.Empty;
                }
                daDistributor.SelectCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId ?? string.Empty;
                DataSet dsDistributor = new DataSet();
                daDistributor.Fill(dsDistributor);
                ddlDistributor.DataSource = dsDistributor;
                ddlDistributor.DataTextField = "Name";
                ddlDistributor.DataValueField = "id";
                ddlDistributor.DataBind();

            }
            catch (Exception ex)
            {
                export.WriteToLog("ClosingStockReport: getDistributor()", (ex.InnerException != null ? ex.InnerException.Message : ex.Message));
            }
        }

        /// <summary>
        /// Reads the maximum report period in days from the Settings row with Id
        /// ClosingStockReportPeriodInDays, using its own connection.
        /// </summary>
        private int GetClosingStockPeriod()
        {
            int days = 0;
            using (OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
            {
                con.Open();
                string query = "SELECT Name FROM Settings WHERE Id = 'ClosingStockReportPeriodInDays'";
                using (OdbcCommand cmd = new OdbcCommand(query, con))
                {
                    object result = cmd.ExecuteScalar();
                    // A missing row or a non-integer Name logs a reminder and yields 0, which in
                    // btnGo_Click allows only a range whose from-date and to-date are the same
                    // day.
                    if (result != null && int.TryParse(result.ToString(), out days))
                    {
                        return days;
                    }
                    else
                    {
                        exp.WriteToLog("ClosingStockRepot.aspx.cs :GetClosingStockPeriod ", "Add ClosingStockReportPeriodInDays Setting");
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Validates the filters, runs PrDistributorClosingStockReport, and caches its result and
        /// metadata in session for paging and export. Errors are only logged, so the user sees no
        /// message and the grid keeps its previous state.
        /// </summary>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // A new query always starts on the first grid page.
            dgClosingStockReport.CurrentPageIndex = 0;
            OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            DataSet GridDS = new DataSet();
            string strSQL = string.Empty;
            string strFromDates = string.Empty;
            string strToDates = string.Empty;
            string strBranch = string.Empty;
            string strAlldistributor = string.Empty;
            // Mapped from ddlTableName below: its first item selects own closing stock, every
            // other item clears the flag.
            bool OwnClosingStock = true;
            bool IsIncludeItemCodeColumn = false;

            try
            {
                object objDistributorId, objBranchId;

                // For a ListBox, SelectedValue is the value of the first selected item only; the
                // full multi-selection is collected further down.
                if (string.IsNullOrEmpty(ddlDistributor.SelectedValue))
                    objDistributorId = string.Empty;
                else
                    objDistributorId = ddlDistributor.SelectedValue;

                if (string.IsNullOrEmpty(ddlBranch.SelectedValue))
                    objBranchId = string.Empty;
                else
                    objBranchId = ddlBranch.SelectedValue;


                // ListItem.ToString returns the item text, so with the placeholder selected this
                // is "Select Branch", though it only reaches the criteria when a real branch is
                // chosen.
                strBranch = ddlBranch.SelectedItem.ToString();

                strFromDates = txtFromDate.Text.ToString();
                strToDates = txtToDate.Text.ToString();

                // Validate dates and calculate days difference
                DateTime fromDate, toDate;
                // Both texts are parsed with the current culture; the default dd-MMM-yyyy texts
                // parse to midnight, so the difference is a whole number of days.
                if (DateTime.TryParse(txtFromDate.Text, out fromDate) && DateTime.TryParse(txtToDate.Text, out toDate))
                {
                    int maxDays = GetClosingStockPeriod();

                    // Negative means the to-date is before the from-date, which is rejected with
                    // an alert.
                    double daysDiff = (toDate - fromDate).TotalDays;

                    if (daysDiff < 0)
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "alert('To Date cannot be earlier than From Date');", true);
                        return;
                    }

                    double totalDays = daysDiff + 1;

                    // With a period of 30, the 1st to the 31st gives daysDiff 30 and totalDays 31,
                    // which passes; one more day gives 32 and is rejected, so the check allows
                    // daysDiff up to the period.
                    if (totalDays > maxDays + 1)
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "alert('Maximum allowed period is " + maxDays + " days.');", true);
                        return;
                    }
                }
                else
                {
                    // Reached only when at least one text failed to parse, so the alert is always
                    // shown and the method returns.
                    bool isFromDateValid = DateTime.TryParse(txtFromDate.Text, out fromDate);
                    bool isToDateValid = DateTime.TryParse(txtToDate.Text, out toDate);
                    if (!isFromDateValid || !isToDateValid)
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "alert('Please enter valid From Date and To Date.');", true);
                        return;
                    }
                }

                // Comma-joined values of every selected distributor, without quotes, used only for
                // the criteria text.
                strAlldistributor = string.Join(",", ddlDistributor.Items
                            .Cast<ListItem>()
                            .Where(li => li.Selected)
                            .Select(li => li.Value));

                if (ddlTableName.SelectedIndex == 0)
                    OwnClosingStock = true;
                else
                    OwnClosingStock = false;

                if (chkIncludeItemCode.Checked)
                {
                    IsIncludeItemCodeColumn = true;
                    strCriteria = "Include Item Code: Yes,";
                }
                else
                {
                    IsIncludeItemCodeColumn = false;
                    strCriteria = "Include Item Code: No,";
                }

                string strConcatinateDistri = String.Empty;

                List<string> selectedValues = new List<string>();

                foreach (ListItem li in ddlDistributor.Items)
                {
                    if (li.Selected)
                    {
                        selectedValues.Add(li.Value);
                    }
                }
                // All items selected and none selected both send an empty distributor id; with
                // three of five selected, say A, B and C, the id becomes "A,B,C".
                if (selectedValues.Count == ddlDistributor.Items.Count)
                {
                    objDistributorId = string.Empty;
                }
                else if (selectedValues.Count > 0)
                {
                    objDistributorId = string.Join(",", selectedValues);
                    strConcatinateDistri = "'" + objDistributorId.ToString().Replace(",", "','") + "'";
                }
                else
                {
                    objDistributorId = string.Empty;
                }


                using (OdbcCommand oCommand = new OdbcCommand())
                {
                    // The ? markers are bound by position, so the seven parameters below must be
                    // added in exactly this order.
                    strSQL = "Exec PrDistributorClosingStockReport @LoginUserId = ? ,@DistributorId = ? , @BranchId = ? , @IsOwnClosingStock = ? , @IsIncludeItemCodeColumn = ?, @FromDate = ? , @ToDate = ?";

                    oCommand.Connection = myConnection;
                    oCommand.CommandText = strSQL;
                    oCommand.CommandType = CommandType.StoredProcedure;
                    // Recomputed for every case; for "A,B,C" it yields "'A','B','C'", and for an
                    // empty id it yields two single quotes.
                    strConcatinateDistri = "'" + objDistributorId.ToString().Replace(",", "','") + "'";

                    // The procedure receives Session["UserId"], a different session key from the
                    // LoginId used by the list queries.
                    oCommand.Parameters.Add(new OdbcParameter("LoginUserId", OdbcType.VarChar)).Value = Session["UserId"];
                    // Only a partial selection sends the quoted list; an all or none selection
                    // sends the empty id, which the procedure receives as no distributor filter.
                    if (selectedValues.Count > 0 && selectedValues.Count != ddlDistributor.Items.Count)
                    {
                        oCommand.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = strConcatinateDistri;
                    }
                    else
                    {
                        oCommand.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = objDistributorId;
                    }
                    oCommand.Parameters.Add(new OdbcParameter("BranchId", OdbcType.VarChar)).Value = objBranchId;
                    oCommand.Parameters.Add(new OdbcParameter("IsOwnClosingStock", OdbcType.Bit)).Value = OwnClosingStock;
                    oCommand.Parameters.Add(new OdbcParameter("IsIncludeItemCodeColumn", OdbcType.Bit)).Value = IsIncludeItemCodeColumn;
                    // Dates are passed as the entered text, not as parsed values, so the procedure
                    // parses them itself.
                    if (!string.IsNullOrEmpty(strFromDates))
                        oCommand.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = strFromDates;
                    else
                    {
                        oCommand.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = string.Empty;
                    }

                    if (!string.IsNullOrEmpty(strToDates))
                        oCommand.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = strToDates;
                    else
                    {
                        oCommand.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = string.Empty;
                    }


                    // Branch appears in the criteria only when a real branch was chosen; the
                    // placeholder's empty value skips it.
                    if (objBranchId != System.DBNull.Value && !string.IsNullOrEmpty(objBranchId as string))
                    {
                        strCriteria = strCriteria + "Branch: " + strBranch + ",";
                    }

                    // Distributors appear in the criteria only for a partial selection, since all
                    // or none leaves the id empty.
                    if (objDistributorId != System.DBNull.Value && !string.IsNullOrEmpty(objDistributorId as string))
                    {
                        strCriteria = strCriteria + "Distributor: " + strAlldistributor + ",";
                    }

                    if (!string.IsNullOrEmpty(strFromDates))
                    {
                        strCriteria = strCriteria + "From Date: " + strFromDates + ",";
                    }
                    if (!string.IsNullOrEmpty(strToDates))
                    {
                        strCriteria = strCriteria + "To Date: " + strToDates + ",";
                    }


                    // Closing an already-open connection first keeps the Open call below from
                    // throwing.
                    if (myConnection.State == System.Data.ConnectionState.Open)
                    {
                        myConnection.Close();
                    }
                    export.WriteToLog("ClosingStockReport: Query", strSQL);

                    myConnection.Open();


                    using (OdbcDataAdapter da = new OdbcDataAdapter(oCommand))
                    {
                        // A CommandTimeout of 0 lets the procedure run without a time limit.
                        da.SelectCommand.CommandTimeout = 0;
                        da.Fill(GridDS);
                    }

                    // Alignments must be in session before DataBind, because ItemCreated reads
                    // them from session while the grid items are created.
                    DataTable dtColumnAlignments = GetColumnAlignments(myConnection);

                    Session["ColumnAlignments"] = dtColumnAlignments;

                    dgClosingStockReport.DataSource = GridDS;
                    dgClosingStockReport.DataBind();
                }

                // The criteria text is stored for the Excel export's criteria row.
                Session["Criteria"] = strCriteria;

                // Navigators are shown only when the bound grid has at least one item on its first
                // page.
                if (dgClosingStockReport.Items.Count != 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }

                // Paging handlers and the Excel export read this cached data set instead of
                // calling the procedure again.
                Session["dsClosingStock"] = GridDS;

                if (myConnection.State == System.Data.ConnectionState.Open)
                {
                    myConnection.Close();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the inner exception's message when one exists; the
                // finally block closes the connection again if still open.
                if (myConnection.State == System.Data.ConnectionState.Open)
                {
                    myConnection.Close();
                }
                export.WriteToLog("ClosingStockReport: btnGo_Click()", (ex.InnerException != null ? ex.InnerException.Message : ex.Message));
            }
            finally
            {
                if (myConnection.State == System.Data.ConnectionState.Open)
                {
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Applies the per-column alignment from ReportColumnDetails to grid cells as each item is
        /// created. Any error is logged and leaves the item with default alignment.
        /// </summary>
        protected void dgClosingStockReport_ItemCreated(object sender, DataGridItemEventArgs e)
        {
            try
            {
                DataTable dtColumnAlignments = Session["ColumnAlignments"] as DataTable;
                // With no alignment rows in session, for example before the first Go click, cells
                // keep their default alignment.
                if (dtColumnAlignments == null || dtColumnAlignments.Rows.Count == 0)
                    return;

                // Makes the Select filter below match column names regardless of letter case.
                dtColumnAlignments.CaseSensitive = false;

                // The header item comes before the data items in a binding, so its texts are
                // recorded first for position-based lookup.
                if (e.Item.ItemType == ListItemType.Header)
                {
                    _headerTexts = new List<string>();
                    foreach (TableCell cell in e.Item.Cells)
                    {
                        string headerText = cell.Text.Trim();
                        // Bracketed headers are cleaned so that "[Closing Stock]" matches the
                        // ReportColumnDetails name "Closing Stock".
                        if (headerText.Contains("[") || headerText.Contains("]"))
                        {
                            headerText = headerText.Replace("[", "").Replace("]", "").Trim();
                        }
                        _headerTexts.Add(headerText);
                    }
                }
                else if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
                {
                    for (int i = 0; i < e.Item.Cells.Count; i++)
                    {

                        // Cells beyond the recorded headers, or all cells when no header was seen,
                        // are left unaligned.
                        if (_headerTexts != null && i < _headerTexts.Count)
                        {
                            string columnName = _headerTexts[i];

                            // Single quotes in a column name are doubled so the filter expression
                            // stays valid; "Item's Name" becomes 'Item''s Name'.
                            DataRow[] alignmentRows = dtColumnAlignments.Select("ColumnName = '" + columnName.Replace("'", "''") + "'");
                            if (alignmentRows.Length > 0)
                            {
                                string alignment = alignmentRows[0]["ColumnAlignment"].ToString().ToLower();

                                // Only left, center and right, compared in lower case, change the
                                // cell; any other stored value leaves it as it was.
                                switch (alignment)
                                {
                                    case "left":
                                        e.Item.Cells[i].HorizontalAlign = HorizontalAlign.Left;
                                        break;
                                    case "center":
                                        e.Item.Cells[i].HorizontalAlign = HorizontalAlign.Center;
                                        break;
                                    case "right":
                                        e.Item.Cells[i].HorizontalAlign = HorizontalAlign.Right;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("ClosingStockReport: dgClosingStockReport_ItemCreated()", ex.Message);
            }
        }



        /// <summary>
        /// Loads ColumnName and ColumnAlignment for the ClosingStockReport entry of ReportMaster
        /// using the caller's connection.
        /// </summary>
        private DataTable GetColumnAlignments(OdbcConnection conn)
        {
            DataTable dtColumnAlignments = new DataTable();

            try
            {
                string sSql = @"
            SELECT rcd.ColumnName, rcd.ColumnAlignment
            FROM ReportMaster rm
            JOIN ReportColumnDetails rcd ON rm.Id = rcd.ReportMasterId
            WHERE rm.ReportId = 'ClosingStockReport'";

                using (OdbcCommand cmd = new OdbcCommand(sSql, conn))
                {
                    // Opens the connection only if needed and leaves it open; btnGo_Click closes
                    // it afterwards.
                    if (conn.State != System.Data.ConnectionState.Open)
                        conn.Open();

                    using (OdbcDataAdapter da = new OdbcDataAdapter(cmd))
                    {
                        da.Fill(dtColumnAlignments);
                    }
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("ClosingStockReport: GetColumnAlignments()", ex.Message);
            }

            // On failure the table returned is empty and has no columns, which ItemCreated and the
            // export treat as no alignment data.
            return dtColumnAlignments;
        }

        /// <summary>
        /// Shows or hides all three grid navigators together.
        /// </summary>
        private void navigatorSetting(bool bVal)
        {
            dgCenterNav.Visible = bVal;
            dgLeftNav.Visible = bVal;
            dgRightNav.Visible = bVal;
        }

        /// <summary>
        /// The three navigator handlers share the same logic: move to the page in CommandArgument,
        /// rebind from the cached data set and record paging figures in session.
        /// </summary>
        protected void dgLeftNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // The command argument is cast directly, so the navigator must supply a boxed int.
            dgClosingStockReport.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["ClosingStockPgIndex"] = dgClosingStockReport.CurrentPageIndex;
            Session["ClosingStockPgCount"] = dgClosingStockReport.PageCount;
            Session["OldDataSet"] = dgClosingStockReport.Items.Count;
            PageCount = Convert.ToInt32(Session["ClosingStockPgCount"]);
            Olds = Convert.ToInt32(Session["OldDataSet"]);
            // Page count times the item count of the page just shown; 5 pages with 20 items on a
            // middle page gives 100, while a last page holding 7 items gives 35.
            Session["Pages"] = PageCount * Olds;
        }

        protected void dgCenterNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgClosingStockReport.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["ClosingStockPgIndex"] = dgClosingStockReport.CurrentPageIndex;
            Session["ClosingStockPgCount"] = dgClosingStockReport.PageCount;
            Session["OldDataSet"] = dgClosingStockReport.Items.Count;
            PageCount = Convert.ToInt32(Session["ClosingStockPgCount"]);
            Olds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Olds;
        }

        protected void dgRightNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgClosingStockReport.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["ClosingStockPgIndex"] = dgClosingStockReport.CurrentPageIndex;
            Session["ClosingStockPgCount"] = dgClosingStockReport.PageCount;
            Session["OldDataSet"] = dgClosingStockReport.Items.Count;
            PageCount = Convert.ToInt32(Session["ClosingStockPgCount"]);
            Olds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Olds;
        }

        /// <summary>
        /// Rebinds the grid from the data set cached by the last Go click; after Reset the cached
        /// value is null.
        /// </summary>
        private void BindGrid()
        {
            dgClosingStockReport.DataSource = (DataSet)Session["dsClosingStock"];
            dgClosingStockReport.DataBind();
        }

        /// <summary>
        /// Clears the cached data set, the selections, the dates and the grid, returning the page
        /// to its first-load state except for the distributor items.
        /// </summary>
        protected void btReset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Session["dsClosingStock"] = null;
            // -1 removes every selection from the multi-select distributor list; its items are
            // kept as they are.
            ddlDistributor.SelectedIndex = -1;
            ddlBranch.SelectedIndex = 0;
            ddlTableName.SelectedIndex = 0;
            // Reset to default dates
            DateTime dtFrom;
            DateTime dtTo = DateTime.Today;
            dtFrom = new DateTime(dtTo.Year, DateTime.Today.Month, 1);
            dtTo = DateTime.Today;
            txtFromDate.Text = dtFrom.ToString("dd-MMM-yyyy");
            txtToDate.Text = dtTo.ToString("dd-MMM-yyyy");
            dgClosingStockReport.DataSource = null;
            dgClosingStockReport.DataBind();
            dgCenterNav.Visible = false;
            dgLeftNav.Visible = false;
            dgRightNav.Visible = false;
            chkIncludeItemCode.Checked = false;
        }

        /// <summary>
        /// Builds a map from column name to SQL data type text for the Excel export. Any failure is
        /// logged and returns whatever was read so far, possibly nothing.
        /// </summary>
        private Dictionary<string, string> GetColumnDataTypes()
        {
            Dictionary<string, string> columnDataTypes = new Dictionary<string, string>();
            try
            {
                using (OdbcConnection conn = new OdbcConnection(connectionString))
                {
                    conn.Open();

                    // Get only essential data type info
                    string sql = @"SELECT ColumnName, DataType FROM reportcolumndetails";

                    // The query reads every row of reportcolumndetails, not only those for this
                    // report.
                    using (OdbcCommand cmd = new OdbcCommand(sql, conn))
                    using (OdbcDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string columnName = reader["ColumnName"].ToString();
                            string dataType = reader["DataType"].ToString();
                            // Indexer assignment means a name that appears more than once keeps
                            // the last type read, and lookups are case-sensitive with the default
                            // comparer.
                            columnDataTypes[columnName] = dataType;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("GetColumnDataTypes Error: ", ex.Message);
            }
            return columnDataTypes;
        }

        /// <summary>
        /// Decides by name whether a column with no recognised data type is written as a number.
        /// </summary>
        private bool IsNumericColumn(string columnName)
        {
            // Only these specific numeric columns should be treated as numbers
            string cleanColumnName = columnName.Replace("[", "").Replace("]", "").ToLower();

            // The check runs on the lowercased name with brackets removed; "[Closing Stock]"
            // becomes "closing stock".
            if (cleanColumnName.Contains("ItemAlise"))
            {
                return false;
            }

            // The name matches when it contains any entry as a substring; "closing stock qty"
            // contains "closing stock" and so counts as numeric.
            string[] numericColumns = new[] {
                "closing stock", "stock in transit", "truck waiting", "inter depot tranfer",
                "demand", "pending indent", "unloaded truck info", "net eligibility",
                "net eligibility %", "textclosingstockquantity", "textstockintransitquantity",
                "productmrp", "ERP","ERPCODE","erpcode","BatchNumber","batchnumber","Batchnumber"
            };

            // Check if column name contains any of the numeric keywords
            return numericColumns.Any(nc => cleanColumnName.Contains(nc));
        }

        /// <summary>
        /// Writes one value into an NPOI cell, converting it according to the column's SQL data
        /// type and falling back to text whenever parsing fails.
        /// </summary>
        private void SetCellValueWithDataType(ICell cell, object value, string dataType, string columnName)
        {
            // Null, DBNull and empty text all become an empty string cell, so such cells carry no
            // number or date format.
            if (value == null || value == DBNull.Value)
            {
                cell.SetCellValue("");
                return;
            }

            string stringValue = value.ToString();
            if (string.IsNullOrEmpty(stringValue))
            {
                cell.SetCellValue("");
                return;
            }

            try
            {
                // Types are matched in lower case, so "INT" and "int" take the same branch, while
                // types not listed here fall to the name-based check.
                string dataTypeLower = dataType.ToLower();
                var creationHelper = cell.Sheet.Workbook.GetCreationHelper();

                switch (dataTypeLower)
                {
                    case "int":
                        if (int.TryParse(stringValue, out int intVal))
                            cell.SetCellValue(intVal);
                        else
                            cell.SetCellValue(stringValue);
                        break;

                    // Both numeric precisions are written as doubles; the workbook keeps no
                    // precision of its own.
                    case "numeric(18,2)":
                    case "numeric(18,4)":
                        if (double.TryParse(stringValue, out double doubleVal))
                            cell.SetCellValue(doubleVal);
                        else
                            cell.SetCellValue(stringValue);
                        break;

                    // A new cell style is created for each date cell, so large exports create one
                    // style per date value.
                    case "date":
                        if (DateTime.TryParse(stringValue, out DateTime dateVal))
                        {
                            cell.SetCellValue(dateVal);
                            var dateStyle = cell.Sheet.Workbook.CreateCellStyle();
                            dateStyle.DataFormat = creationHelper.CreateDataFormat().GetFormat("dd/MM/yyyy");
                            cell.CellStyle = dateStyle;
                        }
                        else
                            cell.SetCellValue(stringValue);
                        break;

                    case "datetime":
                        if (DateTime.TryParse(stringValue, out DateTime dateTimeVal))
                        {
                            cell.SetCellValue(dateTimeVal);
                            var dateTimeStyle = cell.Sheet.Workbook.CreateCellStyle();
                            dateTimeStyle.DataFormat = creationHelper.CreateDataFormat().GetFormat("dd/MM/yyyy HH:mm:ss");
                            cell.CellStyle = dateTimeStyle;
                        }
                        else
                            cell.SetCellValue(stringValue);
                        break;

                    case "binary(16)":
                    case "nvarchar(100)":
                    case "nvarchar(255)":
                    case "nvarchar(50)":
                        cell.SetCellValue(stringValue);
                        break;

                    // Types not listed above are written as numbers only when IsNumericColumn
                    // accepts the name and the text parses as a double.
                    default:
                        // Check for numeric columns by name pattern
                        if (IsNumericColumn(columnName))
                        {
                            if (double.TryParse(stringValue, out double numVal))
                            {
                                cell.SetCellValue(numVal);

                                // Apply percentage format for % columns
                                if (columnName.ToLower().Contains("%"))
                                {
                                    // The 0.00% format displays the stored value times 100, so
                                    // 0.25 shows as 25.00%.
                                    var percentStyle = cell.Sheet.Workbook.CreateCellStyle();
                                    percentStyle.DataFormat = creationHelper.CreateDataFormat().GetFormat("0.00%");
                                    cell.CellStyle = percentStyle;
                                }
                            }
                            else
                                cell.SetCellValue(stringValue);
                        }
                        else
                        {
                            cell.SetCellValue(stringValue);
                        }
                        break;
                }
            }
            catch (Exception)
            {
                // If any error occurs, set as string value
                cell.SetCellValue(stringValue);
            }
        }


        /// <summary>
        /// Exports the cached report data set to a workbook file beside the page and opens it in a
        /// new browser window. Any failure, including a missing cached data set or a missing
        /// FileExtension setting, is only logged.
        /// </summary>
        protected void btnExcel_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            DataSet GridDS = new DataSet();
            string strFileName = string.Empty;
            string strTableName = string.Empty;
            string strFileSaveLocation = string.Empty;
            string strComp = string.Empty;
            string FileExtension = string.Empty;

            try
            {
                // Get File Extension from Settings table
                con.Open();
                // The extension comes from the Settings row FileExtension; a missing row makes
                // ToString throw on null, which the outer catch logs.
                OdbcCommand cmdExt = new OdbcCommand("select name from settings where id='FileExtension'", con);
                FileExtension = cmdExt.ExecuteScalar().ToString();
                con.Close();

                // Get column data types from database
                Dictionary<string, string> columnDataTypes = GetColumnDataTypes();

                // Basic setup
                strFileName = (string)Session["UserName"] + "_ClosingStockReport_" + Convert.ToString((DateTime.Now.ToString("yyyyMMMddhhmmss"))) + "." + FileExtension.ToString();
                strTableName = "Closing Stock Report";
                // The name has no folder, so MapPath resolves it relative to the current page's
                // folder, which is also where window.open finds it.
                strFileSaveLocation = Server.MapPath(strFileName);
                GridDS = (DataSet)Session["dsClosingStock"];
                strComp = (string)Session["CompName"];
                strCriteria = (string)Session["Criteria"];

                // An earlier file with the same name is removed before the new one is written.
                if (File.Exists(strFileSaveLocation))
                {
                    File.Delete(strFileSaveLocation);
                }

                export.WriteToLog("ClosingStockReport:export excel download Start time", DateTime.Now.ToString());

                // Create NPOI workbook
                NPOI.SS.UserModel.IWorkbook workbook = new XSSFWorkbook();

                // Define sheet name logic
                int sheetNumber = 1;
                // XSSFWorkbook writes the Office Open XML format whatever extension the setting
                // gives; later sheets are named with an increasing number.
                ISheet sheet = workbook.CreateSheet($"Closing_Stock_Report_{sheetNumber}");

                // Create bold style for headers
                XSSFCellStyle headerStyle = (XSSFCellStyle)workbook.CreateCellStyle();

                // Sky Blue background - #E0FFFF
                XSSFColor skyBlueColor = new XSSFColor(ColorTranslator.FromHtml("#E0FFFF"));
                // One style is shared by every column header cell, on the first sheet and on any
                // later ones.
                headerStyle.SetFillForegroundColor(skyBlueColor);
                headerStyle.FillPattern = FillPattern.SolidForeground;

                // Create bold font
                var headerFont = workbook.CreateFont();
                headerFont.Boldweight = (short)FontBoldWeight.Bold;
                headerStyle.SetFont(headerFont);

                // Add report headers
                // Create a brown color for text
                XSSFColor brownColor = new XSSFColor(ColorTranslator.FromHtml("#D2691E"));

                // Add report headers with font color specified
                var rowIndex = 1;

                // Company Name header
                var companyRow = sheet.CreateRow(1);
                // Layout: row 0 stays empty, rows 1 to 4 hold company, title, generation time and
                // criteria, rows 5 and 6 stay empty, row 7 holds column headers and data starts at
                // row 8.
                var companyCell = companyRow.CreateCell(0);
                companyCell.SetCellValue("Company Name: " + strComp);
                var companyStyle = workbook.CreateCellStyle();
                var companyFont = workbook.CreateFont();
                companyFont.FontHeightInPoints = 11;
                ((XSSFFont)companyFont).SetColor(brownColor);
                companyStyle.SetFont(companyFont);
                companyCell.CellStyle = companyStyle;

                var reportTitleRow = sheet.CreateRow(2);
                var reportTitleCell = reportTitleRow.CreateCell(0);
                reportTitleCell.SetCellValue(strTableName);
                var reportTitleStyle = workbook.CreateCellStyle();
                var reportTitleFont = workbook.CreateFont();
                reportTitleFont.FontHeightInPoints = 11;
                ((XSSFFont)reportTitleFont).SetColor(brownColor);
                reportTitleStyle.SetFont(reportTitleFont);
                reportTitleCell.CellStyle = reportTitleStyle;

                var dateRow = sheet.CreateRow(3);
                var dateCell = dateRow.CreateCell(0);
                dateCell.SetCellValue("Generated on " + DateTime.Now.ToString());
                var dateStyle = workbook.CreateCellStyle();
                var dateFont = workbook.CreateFont();
                dateFont.FontHeightInPoints = 11;
                ((XSSFFont)dateFont).SetColor(brownColor);
                dateStyle.SetFont(dateFont);
                dateCell.CellStyle = dateStyle;

                var criteriaRow = sheet.CreateRow(4);
                var criteriaCell = criteriaRow.CreateCell(0);
                criteriaCell.SetCellValue(strCriteria);
                var criteriaStyle = workbook.CreateCellStyle();
                var criteriaFont = workbook.CreateFont();
                criteriaFont.FontHeightInPoints = 11;
                ((XSSFFont)criteriaFont).SetColor(brownColor);
                criteriaStyle.SetFont(criteriaFont);
                criteriaCell.CellStyle = dateStyle;

                // Merge cells for headers
                sheet.AddMergedRegion(new CellRangeAddress(1, 1, 0, GridDS.Tables[0].Columns.Count - 1));
                // Each of the four report header rows is merged across the full width of the data
                // columns.
                sheet.AddMergedRegion(new CellRangeAddress(2, 2, 0, GridDS.Tables[0].Columns.Count - 1));
                sheet.AddMergedRegion(new CellRangeAddress(3, 3, 0, GridDS.Tables[0].Columns.Count - 1));
                sheet.AddMergedRegion(new CellRangeAddress(4, 4, 0, GridDS.Tables[0].Columns.Count - 1));

                // Create header row
                var row = sheet.CreateRow(7);

                // Write column headers
                for (int i = 0; i < GridDS.Tables[0].Columns.Count; i++)
                {
                    var cell = row.CreateCell(i);
                    cell.SetCellValue(GridDS.Tables[0].Columns[i].ColumnName);
                    cell.CellStyle = headerStyle;
                }

                // Get column alignments from ReportColumnDetails
                DataTable dtColumnAlignments = Session["ColumnAlignments"] as DataTable;

                // Create cell styles for each column based on alignment from database
                Dictionary<string, ICellStyle> columnStyles = new Dictionary<string, ICellStyle>();

                // Alignments come from the last Go click; without them no column styles are built
                // and data cells keep their type styles only.
                if (dtColumnAlignments != null && dtColumnAlignments.Rows.Count > 0)
                {
                    dtColumnAlignments.CaseSensitive = false;

                    // Create styles for each column based on database alignment values
                    foreach (DataColumn col in GridDS.Tables[0].Columns)
                    {
                        // Brackets are removed for the lookup, but the style is stored under the
                        // original column name that the data loop uses.
                        string colName = col.ColumnName.Replace("[", "").Replace("]", "").Trim();

                        // Find matching alignment in database setting from ReportColumnDetails
                        DataRow[] alignmentRows = dtColumnAlignments.Select("ColumnName = '" + colName.Replace("'", "''") + "'");

                        // A column with no alignment row defaults to left.
                        string qfAlignment = alignmentRows.Length > 0 ?
                                             alignmentRows[0]["ColumnAlignment"].ToString().ToLower() : "left";

                        var style = workbook.CreateCellStyle();

                        // Apply alignment based on database setting
                        switch (qfAlignment)
                        {
                            case "right":
                                style.Alignment = HorizontalAlignment.Right;
                                break;
                            case "center":
                                style.Alignment = HorizontalAlignment.Center;
                                break;
                            default:
                                style.Alignment = HorizontalAlignment.Left;
                                break;
                        }

                        columnStyles[col.ColumnName] = style;
                    }
                }

                // Write data rows
                rowIndex = 8;
                for (int i = 0; i < GridDS.Tables[0].Rows.Count; i++)
                {
                    // Handle Excel row limit with sheet splitting
                    if (rowIndex >= 948576)
                    {
                        // Once the row index reaches 948576 a new sheet is started, repeating only
                        // the column headers, not the report header rows.
                        sheetNumber++;
                        sheet = workbook.CreateSheet($"Closing_Stock_Report_{sheetNumber}");

                        // Re-create headers on new sheet
                        row = sheet.CreateRow(0);
                        for (int j = 0; j < GridDS.Tables[0].Columns.Count; j++)
                        {
                            var cell = row.CreateCell(j);
                            cell.SetCellValue(GridDS.Tables[0].Columns[j].ColumnName);
                            cell.CellStyle = headerStyle;
                        }

                        // On every continuation sheet, headers sit in row 0 and data resumes at
                        // row 1.
                        rowIndex = 1;
                    }

                    // Create row for data
                    var dataRow = sheet.CreateRow(rowIndex);

                    // Add cell data with proper data type formatting
                    for (int j = 0; j < GridDS.Tables[0].Columns.Count; j++)
                    {
                        var cell = dataRow.CreateCell(j);
                        object cellValue = GridDS.Tables[0].Rows[i][j];
                        string columnName = GridDS.Tables[0].Columns[j].ColumnName;

                        // Get data type for this column
                        string dataType = "nvarchar(50)"; // Default
                        // Columns absent from reportcolumndetails are treated as nvarchar(50) and
                        // so go through the text branch.
                        if (columnDataTypes.ContainsKey(columnName))
                        {
                            dataType = columnDataTypes[columnName];
                        }

                        // Set cell value with proper data type conversion
                        SetCellValueWithDataType(cell, cellValue, dataType, columnName);

                        // Apply column alignment if we have styling for this column
                        if (columnStyles.ContainsKey(columnName))
                        {
                            // Preserve number format if present
                            if (cell.CellStyle != null && cell.CellStyle.DataFormat != 0)
                            {
                                // Clone the data style and add alignment
                                var mixedStyle = workbook.CreateCellStyle();
                                // A non-zero DataFormat means a date or percent style was set;
                                // cloning keeps that format while adding the alignment, whereas
                                // DataFormat 0 is the General format and the shared alignment
                                // style is used directly.
                                mixedStyle.CloneStyleFrom(cell.CellStyle);
                                mixedStyle.Alignment = columnStyles[columnName].Alignment;
                                cell.CellStyle = mixedStyle;
                            }
                            else
                            {
                                // Apply just the alignment style
                                cell.CellStyle = columnStyles[columnName];
                            }
                        }
                    }

                    rowIndex++;
                }

                // Write to file
                using (var fileStream = new FileStream(strFileSaveLocation, FileMode.Create, FileAccess.Write))
                {
                    // FileMode.Create overwrites any file that appeared after the earlier delete.
                    workbook.Write(fileStream);
                }

                export.WriteToLog("ClosingStockReport: btnExcel_Click()", "After SaveAsExcel");

                // Register download script
                string strScript = "<script language=JavaScript>window.open('" + strFileName + "','ClosingStockReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The open-window script is registered only once per request under the key
                // clientScript.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }

                export.WriteToLog("ClosingStockReport: btnExcel_Click()", "Download");
                // Hides the processing indicator image once the file is written.
                processing.Style.Add("visibility", "hidden");
                export.WriteToLog("ClosingStockReport:export excel download End time", DateTime.Now.ToString());
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the stack trace.
                export.WriteToLog("ClosingStockReport: btnExcel_Click()", ex.Message);
            }
        }

        #region unwanted
        /// <summary>
        /// Opens a workbook file in Excel through COM interop and saves it back over itself in the
        /// xlWorkbookNormal format, releasing the COM objects afterwards.
        /// </summary>
        public void SaveAsExcel(String strFilePath)
        {
            Excel.Application oXL = null;
            Excel.Workbook oWB = null;

            try
            {
                string sConnection = ConfigurationSettings.AppSettings["ConnectionString"];
                OdbcConnection myConnection = new OdbcConnection(sConnection);

                myConnection.Open();

                OdbcCommand cmd = new OdbcCommand("select name from settings where id='IsExcelErrorDebug'", myConnection);
                // Stores the IsExcelErrorDebug setting in the field of the same name; a missing
                // row throws and is caught below.
                IsExcelErrorDebug = cmd.ExecuteScalar().ToString();

                oXL = new Excel.ApplicationClass();
                oXL.SheetsInNewWorkbook = 1;
                oWB = oXL.Workbooks.Open(strFilePath, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                oXL.DisplayAlerts = false;

                export.WriteToLog(" ClosingStockReport.aspx.cs :SaveAsExcel()", " Before Excel Saving");
                // DisplayAlerts is off during the save so that Excel does not show a prompt about
                // overwriting the file.
                oWB.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Missing.Value, Missing.Value, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                export.WriteToLog(" ClosingStockReport.aspx.cs :SaveAsExcel()", " After Excel Saving");

                oXL.DisplayAlerts = true;
                oWB.Close(true, strFilePath);
                oXL.Workbooks.Close();
                oXL.Quit();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oWB);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oXL);
                // Setting oXL to null after a successful close makes the finally block skip its
                // cleanup.
                oXL = null;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                export.WriteToLog(" ClosingStockReport.aspx.cs :SaveAsExcel() COMException ", strFilePath + " ---- " + ex.StackTrace.ToString());
                export.WriteToLog(" ClosingStockReport.aspx.cs :SaveAsExcel() COMException ", strFilePath + " ---- " + ex.Message.ToString());
            }
            catch (Exception ex)
            {
                export.WriteToLog(" ClosingStockReport.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
                export.WriteToLog(" ClosingStockReport.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
            }
            finally
            {
                // Runs cleanup only when an exception left Excel open, closing the workbook if it
                // was opened and then quitting Excel.
                if (oXL != null)
                {
                    if (oWB != null)
                    {
                        oWB.Close(true, strFilePath);
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(oWB);
                    }
                    oXL.Workbooks.Close();
                    oXL.Quit();
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oXL);
                    oXL = null;
                }
            }

        }

        /// <summary>
        /// Builds an HTML table string for a spreadsheet from every table in the data set, with
        /// report title rows and header cells whose text and styling depend on isColumnHeader and
        /// isSrno.
        /// </summary>
        public string Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
        {
            string displayText = "";

            // Style fields must be loaded first, since every styled cell below reads them.
            fetchExcelCss();

            StringBuilder loStringBuilder = null;
            // Session keys ErrorLocation and ErrorPosition are updated at each stage to record how
            // far the build got.
            System.Web.HttpContext.Current.Session["ErrorLocation"] = "ClosingStockReport, Export To Text Function";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
            try
            {
                loStringBuilder = new StringBuilder();


                // A data set with no tables returns an empty string.
                if (oDS.Tables.Count > 0)
                {
                    System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                    loStringBuilder.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "> Company Name:-" + CName);

                    for (int j = 0; j < oDS.Tables.Count; j++)
                    {
                        int ColumnCount = oDS.Tables[j].Columns.Count;

                        // Title, generation time, control, WC and criteria rows are written, and
                        // column header cells are built, only when isColumnHeader is true.
                        if (isColumnHeader == true)
                        {
                            loStringBuilder.Append("<tr><TD colspan=" + ColumnCount + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
                            loStringBuilder.Append("</TD></tr>");
                            loStringBuilder.Append("<tr><TD colspan=" + ColumnCount + " style=" + excelMainHeader.ToString() + ">" + " Generated on " + DateTime.Now.ToString());
                            loStringBuilder.Append("</TD></tr>");
                            loStringBuilder.Append("<tr><TD colspan=" + ColumnCount + " style=" + excelMainHeader.ToString() + ">" + Control);
                            loStringBuilder.Append("</TD></tr>");
                            loStringBuilder.Append("<tr><TD colspan=" + ColumnCount + " style=" + excelTitle.ToString() + ">" + WC);
                            loStringBuilder.Append("</TD></tr>");
                            loStringBuilder.Append("<tr><TD colspan=" + ColumnCount + " style=" + excelTitle.ToString() + ">" + Criteria);
                            loStringBuilder.Append("</TD></tr></table>");

                            loStringBuilder.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                            loStringBuilder.Append("<tr style=" + excelHeader.ToString() + ">");
                            for (int i = 0; i <= oDS.Tables[j].Columns.Count - 1; i++)
                            {
                                string tp = oDS.Tables[j].Columns[i].ColumnName.ToString();
                                int cont = 0;
                                if (!tp.Contains("-"))
                                {
                                    if (displayText != null)
                                    {
                                        if (displayText.Contains("BRAND") || displayText.Contains("BRANDALIAS") || displayText.Contains("ITEMALIAS") || displayText.Contains("ITEM"))
                                        {
                                            if (tp.Contains("~"))
                                            {
                                                cont = tp.IndexOf("~");
                                                string AfterColum = tp.Substring(cont + 1);
                                                tp = AfterColum;
                                            }
                                        }
                                    }
                                }
                                if (isSrno == true)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        String headerText = oDS.Tables[j].Columns[i].ColumnName.ToString();

                                        int stPos = 0;
                                        // Each ":{...}" segment becomes "-" and a leading "-" is
                                        // dropped; "A:{1}B" becomes "A-B", ":{1}Name" becomes
                                        // "Name", and any remaining colons are then removed.
                                        if (headerText.IndexOf(":{") >= 0)
                                        {
                                            string ChgFrmColName = "";
                                            while (headerText.IndexOf(":{") >= 0)
                                            {
                                                cont = headerText.IndexOf("}");
                                                stPos = headerText.IndexOf(":{");
                                                ChgFrmColName = headerText.Substring(stPos, (cont + 1 - stPos));
                                                headerText = headerText.Replace(ChgFrmColName, "-");

                                                if (headerText.IndexOf("-") == 0)
                                                {
                                                    cont = headerText.IndexOf("-");
                                                    string Desc = headerText.Substring(cont + 1);
                                                    headerText = Desc;
                                                }
                                            }

                                            while (headerText.IndexOf(":") >= 0)
                                            {
                                                ChgFrmColName = headerText.Substring(headerText.IndexOf(":"), 1);
                                                headerText = headerText.Replace(ChgFrmColName, "");
                                            }
                                            loStringBuilder.Append("<td> " + headerText + " </td>");
                                        }
                                        else if (headerText.ToString().Contains("}"))
                                        {
                                            // For a header with only a closing brace, the text
                                            // from the brace onward is kept without braces;
                                            // "x}Name" becomes "Name".
                                            string altHead = headerText.Substring(headerText.IndexOf('}'), (headerText.Length - headerText.IndexOf('}')));
                                            loStringBuilder.Append("<td> " + altHead.ToString().Replace("}", "").Replace("{", "") + " </td>");
                                        }
                                        else
                                        {
                                            loStringBuilder.Append("<td> " + headerText.ToString() + " </td>");
                                        }
                                    }
                                }
                                // Without serial numbers, the column named SL gets no header cell,
                                // and with isColumnHeader the data loop also skips it.
                                if (isSrno == false)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        if (oDS.Tables[j].Columns[i].ColumnName != "SL")
                                        {
                                            loStringBuilder.Append("<td> " + oDS.Tables[j].Columns[i].ColumnName.ToString() + " </td>");
                                        }
                                    }
                                }
                            }
                            loStringBuilder.Append("</tr>");
                        }
                        for (int i = 0; i <= oDS.Tables[j].Rows.Count - 1; i++)
                        {
                            // Once a cell reads GRANDTOTAL or AVAILABILITY in the no-header modes,
                            // the rest of that row is skipped, though its tr tags are still
                            // written.
                            bool skipTotalRow = false;

                            loStringBuilder.Append("<tr>");
                            for (int k = 0; k <= oDS.Tables[j].Columns.Count - 1; k++)
                            {
                                if (skipTotalRow == false)
                                {
                                    bool isNumeric = IsNumeric(oDS.Tables[j].Rows[i][k].ToString());
                                    string Subtotal = "";

                                    // For sales summary titles, the name of the subtotal column is
                                    // read from Session["SalesSubTotal"] and that column's value
                                    // marks subtotal rows.
                                    if (ReportTitle.Contains("SALES SUMMARY"))
                                    {
                                        string subTotalColumn = (string)System.Web.HttpContext.Current.Session["SalesSubTotal"];
                                        if (subTotalColumn == null || subTotalColumn == "")
                                        {
                                            Subtotal = "";
                                        }
                                        else
                                        {
                                            Subtotal = oDS.Tables[j].Rows[i][subTotalColumn].ToString();
                                        }
                                    }

                                    string TextCell = oDS.Tables[j].Rows[i][k].ToString();

                                    if (isSrno == true)
                                    {
                                        if (isColumnHeader == true)
                                        {
                                            // Subtotal and grand total rows use the excelTotal
                                            // style.
                                            if (Subtotal == "SUBTOTAL" || TextCell == "SUBTOTAL" || TextCell == "GRANDTOTAL")
                                            {
                                                if (isNumeric == true)
                                                {
                                                    if (oDS.Tables[j].Rows[i][k].ToString().Contains("."))
                                                    {
                                                        loStringBuilder.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                                    }
                                                    else
                                                    {
                                                        // Integer totals drop the two-decimal
                                                        // mso-number-format entry from the total style.
                                                        loStringBuilder.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                                    }
                                                }
                                                else
                                                {
                                                    // Non-numeric total cells swap right for left in the
                                                    // total style text.
                                                    loStringBuilder.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                                }
                                            }
                                            else if (isNumeric == true)
                                            {
                                                loStringBuilder.Append("<td >" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                            }
                                            else if (oDS.Tables[j].Rows[i][k].ToString().IndexOf(":") >= 0)
                                            {
                                                // A first colon at index 14 or 15 writes the value
                                                // as is; elsewhere, a value containing ":{" is
                                                // written from just after its first colon.
                                                if (oDS.Tables[j].Rows[i][k].ToString().IndexOf(":") != 14 && oDS.Tables[j].Rows[i][k].ToString().IndexOf(":") != 15)
                                                {
                                                    if (!oDS.Tables[j].Rows[i][k].ToString().Contains(":{"))
                                                    {
                                                        loStringBuilder.Append("<td align=left>" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                                    }
                                                    else
                                                    {
                                                        loStringBuilder.Append("<td align=left>" + oDS.Tables[j].Rows[i][k].ToString().Substring(oDS.Tables[j].Rows[i][k].ToString().IndexOf(":") + 1) + "</td>");
                                                    }
                                                }
                                                else
                                                {
                                                    loStringBuilder.Append("<td align=left>" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                                }
                                            }
                                            else if (oDS.Tables[j].Rows[i][k].ToString().IndexOf("}") >= 0)
                                            {
                                                // A value containing a closing brace but no colon is
                                                // written from just after its first brace.
                                                loStringBuilder.Append("<td align=left>" + oDS.Tables[j].Rows[i][k].ToString().Substring(oDS.Tables[j].Rows[i][k].ToString().IndexOf("}") + 1) + "</td>");
                                            }
                                            else
                                            {
                                                loStringBuilder.Append("<td align=left>" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                            }
                                        }
                                    }
                                    // With serial numbers but no header, every column except one
                                    // named GRANDTOTAL writes its plain value.
                                    if (isSrno == true && isColumnHeader == false && oDS.Tables[j].Columns[k].ColumnName != "GRANDTOTAL")
                                    {
                                        string text = oDS.Tables[j].Rows[i][k].ToString();
                                        if (text == "GRANDTOTAL" || text == "AVAILABILITY")
                                        {
                                            skipTotalRow = true;
                                        }
                                        else
                                        {
                                            loStringBuilder.Append("<td >" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                        }
                                    }
                                    if (isSrno == false)
                                    {
                                        if (isColumnHeader == true)
                                        {
                                            if (oDS.Tables[j].Columns[k].ColumnName != "SL")
                                            {
                                                loStringBuilder.Append("<td >" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                            }
                                        }
                                    }
                                    // Without serial numbers or header, columns SL and GRANDTOTAL
                                    // are left out and the other values are written plainly.
                                    if (isSrno == false && isColumnHeader == false && oDS.Tables[j].Columns[k].ColumnName != "SL" && oDS.Tables[j].Columns[k].ColumnName != "GRANDTOTAL")
                                    {
                                        string text = oDS.Tables[j].Rows[i][k].ToString();
                                        if (text == "GRANDTOTAL" || text == "AVAILABILITY")
                                        {
                                            skipTotalRow = true;
                                        }
                                        else
                                        {
                                            loStringBuilder.Append("<td >" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                        }
                                    }
                                }
                            }
                            loStringBuilder.Append("</tr>");
                        }
                    }

                    loStringBuilder.Append("</table>");
                    System.Web.HttpContext.Current.Session["ErrorPosition"] = "ClosingStockReport, Export Master Excel Function, End";
                }
            }
            catch (OdbcException e)
            {
                // Only ODBC exceptions are caught here; any other exception propagates to the
                // caller.
                export.WriteToLog("ClosingStockReport Export_Master_Excel Function", e.ToString());
            }

            return loStringBuilder.ToString();

        }

        // Fetch Css of Excel to Build Report
        private void fetchExcelCss()
        {
            // Each style from session is wrapped in double quotes for use after style=; a missing
            // session value concatenates as empty text, giving an empty quoted style.
            excelHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
            excelTitle = "\"" + (string)System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
            excelTD = "\"" + (string)System.Web.HttpContext.Current.Session["excelTD"] + "\"";
            excelTotal = "\"" + (string)System.Web.HttpContext.Current.Session["excelTotal"] + "\"";
            excelMainHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
            excelTable = "\"" + (string)System.Web.HttpContext.Current.Session["excelTable"] + "\"";
        }
        // Validate Whether String is Numeric or Not
        private bool IsNumeric(string NDays)
        {
            // True when the text parses as an int or, failing that, as a double under the current
            // culture; "12" and "12.5" pass, "abc" does not.
            bool validate = false;
            int digit;

            validate = int.TryParse(NDays, out digit);

            if (!validate)
            {
                double digitd;

                validate = double.TryParse(NDays, out digitd);
            }

            return validate;
        }
        #endregion

    }
}

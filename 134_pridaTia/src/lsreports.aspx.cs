/*
 * Serves a report page where a user picks one of four reports, narrows it by dates and by region,
 * major, minor and dealer lists, runs it through SQL Server stored procedures and can export the
 * result to an Excel file. Page_Load first checks the user's right to this page's URL. On the
 * first request it also caches the user's distributor and division table in session and fills the
 * filter lists. A report button stores its number in a hidden field. btnGo reads that number, runs
 * the matching procedure, keeps the DataSet and a criteria text in session, and shows a grid or an
 * HTML table. Paging, export and clearing all work from those session values.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using Excel = Microsoft.Office.Interop.Excel;

namespace pridaTia
{
    /// <summary>
    /// Each request runs ucId_Init, then Page_Load, then the control event handlers. Every handler
    /// first returns when Page_Load has set isAccessDenied, so a denied user gets no data even
    /// though the request goes on after the redirect.
    /// </summary>
    public class LSReports : System.Web.UI.Page
    {
        protected UserControl_RedirectToLogin ucId;
        protected ScriptManager ScriptManager1;
        /// <summary>
        /// Holds the chosen report as "1" to "4" across postbacks: retailing, stock and sales, heat
        /// map, and DSR vs dealer purchase, going by the criteria texts btnGo writes. In this class
        /// only the four report buttons set it, and btnGo and btnExport branch on it.
        /// </summary>
        protected HiddenField LSReportId;
        protected Button btnDumpReport;
        protected Button btnStockAndSalesReport;
        protected Button btnHeatMapReport;
        protected Button btnDSRvsDealerPurchaseReport;
        protected ListBox lstRegion;
        protected ListBox lstMajor;
        protected ListBox lstMinor;
        protected ListBox lstDealer;
        protected TextBox txtFromDate;
        protected AjaxControlToolkit.CalendarExtender txtFromDate_CalendarExtender;
        protected TextBox txtToDate;
        protected AjaxControlToolkit.CalendarExtender txttoDate_CalendarExtender;
        protected RadioButtonList rbnType;
        protected Button btnGo;
        protected Button btnClear;
        protected ImageButton btnExport;
        protected Label lblCount;
        protected Label lblErrorMsg;
        protected Label lblCriteria;
        protected Label lblReport;
        /// <summary>
        /// Bound to the session DataSet for reports 1, 2 and 4. For report 3 it is emptied and
        /// hidden, and lblReport carries an HTML table instead.
        /// </summary>
        protected GridView dgLSReport;
        /// <summary>
        /// Panel that each report button makes visible by adding display:block to its style.
        /// </summary>
        protected HtmlGenericControl idLSReports;
        protected HtmlForm frmLSReports;

        /// <summary>
        /// This connection and the two commands below serve only the access check in Page_Load and
        /// are built anew on every request.
        /// </summary>
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        OdbcCommand cm;
        /// <summary>
        /// Logging helper. exp below is a second instance of the same type, and in this class both
        /// are used only for WriteToLog.
        /// </summary>
        Export export = new Export();
        GenClass genClass = new GenClass();
        /// <summary>
        /// ODBC connection string for the access check, the filter loaders and the
        /// distributor-division lookup. The report procedures and the audit insert use the separate
        /// SqlConnectionString setting through SqlClient.
        /// </summary>
        string strConnetionString = ConfigurationManager.AppSettings["ConnectionString"];
        /// <summary>
        /// Scratch SQL text shared by Page_Load and the get* loaders. Each of them sets it fully
        /// before use, so its value between calls carries no meaning.
        /// </summary>
        string strQuery = string.Empty;
        /// <summary>
        /// Set from Session["LoginId"] on each Page_Load and passed as the user id to the filter
        /// queries, the report procedures and the audit row.
        /// </summary>
        string strLoginId = string.Empty;
        /// <summary>
        /// strRegion and strDealer receive label names from genClass in Page_Load; in this class
        /// they are only written to the log.
        /// </summary>
        string strRegion = string.Empty;
        string strDealer = string.Empty;
        Export exp = new Export();
        /// <summary>
        /// Second scratch SQL field, used by the access check and reused by setAuditLog for each of
        /// its statements.
        /// </summary>
        string query = string.Empty;
        /// <summary>
        /// Chooses which login page Page_Load redirects to when the access check throws. A missing
        /// setting gives Convert.ToBoolean a null string, which yields false.
        /// </summary>
        bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        /// <summary>
        /// Runs during the user control's Init, which comes before Page_Load, so ucId.Redirect acts
        /// before the access check.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Set true only by Page_Load on a denied access check. The page object is created anew for
        /// each request, so the flag lasts one request.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            string urlAddress;
            try
            {
                // Access rule: cm returns a row only when the user holds a right on the control
                // whose Url equals this page's path. cmdUrl tells whether that URL is registered
                // at all. The user is turned away only when the URL is registered and no right
                // exists, so a URL missing from CONTROLMASTER lets every user in.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                urlAddress = HttpContext.Current.Request.FilePath;

                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                this.query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (String)Session["LoginId"];
                // Replace drops every slash, not just the leading one. A FilePath of
                // "/lsreports.aspx" becomes "lsreports.aspx", while "/app/lsreports.aspx" becomes
                // "applsreports.aspx", and that text must match the Url stored in CONTROLMASTER.
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = urlAddress.Replace("/", "");

                this.cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", this.conUrl);
                this.cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = urlAddress.Replace("/", "");
                // ExecuteScalar returns null when no row comes back, so the two tests read as "no
                // right for this user" and "this URL is registered".
                if (cm.ExecuteScalar() == null && this.cmdUrl.ExecuteScalar() != null)
                {
                    Response.Redirect("Menu.aspx", false);
                    // Redirect with false does not end the request, so Page_Load would keep
                    // running after CompleteRequest and fill the filters below; the return below
                    // stops it, and the page's handlers return at once.
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();

                exp.WriteToLog("LSReports.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception in the access check, such as a failed connection, sends the user
                // to a login page chosen by _IsOktaLogin.
                if (_IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("LSReports.aspx.cs :Page Load ", ex.ToString());
            }
            // The code from here runs on every request. On a postback the filter lists are not
            // rebound, so btnGo and the other handlers read the selections the browser posted.
            strLoginId = (string)Session["LoginId"];
            strRegion = genClass.getLabelName("Region");
            strDealer = genClass.getLabelName("Distributor");
            exp.WriteToLog("strRegion : ", strRegion.ToString());
            exp.WriteToLog("strDealer", strDealer.ToString());
            DataTable dt;
            OdbcConnection con = new OdbcConnection(strConnetionString);
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            // First request only. The user's distributor and division rows are cached in session,
            // then the lists are filled in this order because getMinor reads lstMajor and
            // getDealer reads lstRegion. With nothing selected yet, getMinor loads every active
            // minor and getDealer passes an empty region list.
            if (!this.Page.IsPostBack)
            {
                DataSet ds = new DataSet();
                strQuery = "exec prGetUserWiseDistributorDivision @UserId = ?";
                OdbcCommand cmd = new OdbcCommand();
                cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                cmd.Connection = con;
                cmd.CommandText = strQuery;
                // A CommandTimeout of 0 lets the procedure run with no time limit, as the other
                // procedure calls on this page do.
                cmd.CommandTimeout = 0;
                OdbcDataAdapter adpt = new OdbcDataAdapter();
                adpt.SelectCommand = cmd;
                adpt.Fill(ds);

                dt = ds.Tables[0];
                // This table goes unchanged as the structured @SaleDistDiv parameter of all four
                // report procedures in btnGo.
                Session["dtCustDivSalesman"] = dt;
                getRegion();
                getMajor();
                getMinor();
                getDealer();
            }
            con.Close();
        }
        /// <summary>
        /// Each report button follows the same pattern. It records its number in LSReportId, shows
        /// or hides the filters that report uses and shows the report panel. It also wipes the
        /// grid, the HTML report text, the criteria label and Session["dsLSReport"], so Export
        /// cannot send an earlier report's data under the new report's file name.
        /// </summary>
        protected void btnDumpReport_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblReport.Text = String.Empty;
            lstMajor.Visible = true;
            lstMinor.Visible = true;
            rbnType.Visible = false;
            LSReportId.Value = "1";
            idLSReports.Style.Add("display", "block");
            dgLSReport.DataSource = null;
            dgLSReport.DataBind();
            Session["dsLSReport"] = null;
            lblCriteria.Text = string.Empty;
        }
        /// <summary>
        /// Report 2 uses the same filter set as report 1.
        /// </summary>
        protected void btnStockAndSalesReport_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblReport.Text = String.Empty;
            lstMajor.Visible = true;
            lstMinor.Visible = true;
            rbnType.Visible = false;
            LSReportId.Value = "2";
            idLSReports.Style.Add("display", "block");
            dgLSReport.DataSource = null;
            dgLSReport.DataBind();
            Session["dsLSReport"] = null;
            lblCriteria.Text = string.Empty;
        }
        /// <summary>
        /// Report 3 has no product filters, so the major and minor lists are hidden and the day or
        /// month choice in rbnType is shown. btnGo also skips the product lists for this report.
        /// </summary>
        protected void btnHeatMapReport_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblReport.Text = string.Empty;
            lstMajor.Visible = false;
            lstMinor.Visible = false;
            rbnType.Visible = true;
            LSReportId.Value = "3";
            idLSReports.Style.Add("display", "block");
            dgLSReport.DataSource = null;
            dgLSReport.DataBind();
            Session["dsLSReport"] = null;
            lblCriteria.Text = string.Empty;
        }
        /// <summary>
        /// Report 4 uses the same filters as reports 1 and 2.
        /// </summary>
        protected void btnDSRvsDealerPurchaseReport_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblReport.Text = String.Empty;
            lstMajor.Visible = true;
            lstMinor.Visible = true;
            rbnType.Visible = false;
            LSReportId.Value = "4";
            idLSReports.Style.Add("display", "block");
            dgLSReport.DataSource = null;
            dgLSReport.DataBind();
            Session["dsLSReport"] = null;
            lblCriteria.Text = string.Empty;
        }
        /// <summary>
        /// Refills lstDealer with the dealers the filter procedure returns for the regions now
        /// selected.
        /// </summary>
        protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            getDealer();
        }
        /// <summary>
        /// Refills lstMinor with the minors of the majors now selected, or with every active minor
        /// when none is selected.
        /// </summary>
        protected void ddlMajor_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            getMinor();
        }
        /// <summary>
        /// Checks the dates, then turns each list's selections into a comma-separated id string and
        /// a readable criteria text. It runs the procedure for the report in LSReportId, stores the
        /// DataSet in session and shows it. Any exception is only written to the log; no message is
        /// shown to the user.
        /// </summary>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            String strRegionId = string.Empty;
            String strProductId = string.Empty;
            String strSubDescId = string.Empty;
            String strDealerId = string.Empty;
            String strFromDate = string.Empty;
            String strToDate = string.Empty;
            DataTable dt = new DataTable();
            DataSet ds = new DataSet();
            string strReportId = string.Empty;
            string strCriteria = string.Empty;
            string strSelectedProducts = string.Empty;
            try
            {
                strFromDate = txtFromDate.Text;
                strToDate = txtToDate.Text;

                Boolean validation = true;
                // Only emptiness is checked. No date parsing happens here, and the texts go to the
                // procedures as they are.
                if ((string.IsNullOrEmpty(strFromDate)) || (string.IsNullOrEmpty(strToDate)))
                {
                    lblErrorMsg.Text = "Please select date";
                    lblErrorMsg.Visible = true;
                    validation = false;
                }
                if (validation)
                {
                    strCriteria = strCriteria + "From Date: " + strFromDate;
                    strCriteria = strCriteria + ", To Date: " + strToDate;
                    lblErrorMsg.Text = string.Empty;
                    // An empty value, as when no report button has been pressed, matches none of
                    // the four branches. ds then stays an empty DataSet, ds.Tables[0] throws, and
                    // the catch below logs it.
                    strReportId = LSReportId.Value.ToString();

                    // If the session entry is gone, dt stays the new empty DataTable and is still
                    // passed as @SaleDistDiv.
                    if (Session["dtCustDivSalesman"] != null)
                    {
                        dt = (DataTable)Session["dtCustDivSalesman"];

                    }
                    strSelectedProducts = string.Empty;
                    strCriteria = strCriteria + ",  Region: ";
                    // Example: with regions "10" (North) and "12" (South) selected, strRegionId
                    // becomes "10,12," and then "10,12" once the last comma is cut, and the
                    // criteria gains "[North,South],". With none selected the id string stays
                    // empty and the criteria says "All,". strSelectedProducts is reused as the
                    // name buffer for every list.
                    foreach (ListItem item in lstRegion.Items)
                    {
                        if (item.Selected)
                        {
                            strRegionId = strRegionId + item.Value + ",";
                            strSelectedProducts = strSelectedProducts + item.Text + ",";
                        }
                    }
                    if (strRegionId.Length > 0)
                    {
                        strRegionId = strRegionId.Substring(0, strRegionId.Length - 1);
                        strSelectedProducts = strSelectedProducts.Substring(0, strSelectedProducts.Length - 1);
                        strCriteria = strCriteria + "[" + strSelectedProducts + "],";
                    }
                    else
                    {
                        strCriteria += "All,";
                    }
                    // For the heat map the product lists are skipped, so strProductId and
                    // strSubDescId stay empty and the criteria names no product filters.
                    if (strReportId != "3")
                    {
                        strSelectedProducts = string.Empty;
                        strCriteria += " Product Description:";
                        foreach (ListItem item in lstMajor.Items)
                        {
                            if (item.Selected)
                            {
                                strProductId = strProductId + item.Value + ",";
                                strSelectedProducts = strSelectedProducts + item.Text + ",";
                            }
                        }
                        if (strProductId.Length > 0)
                        {
                            strProductId = strProductId.Substring(0, strProductId.Length - 1);
                            strSelectedProducts = strSelectedProducts.Substring(0, strSelectedProducts.Length - 1);
                            strCriteria = strCriteria + "[" + strSelectedProducts + "],";
                        }
                        else
                        {
                            strCriteria += "All,";
                        }

                        strSelectedProducts = string.Empty;
                        strCriteria += "  Product Sub Description: ";
                        foreach (ListItem item in lstMinor.Items)
                        {
                            if (item.Selected)
                            {
                                strSubDescId = strSubDescId + item.Value + ",";
                                strSelectedProducts = strSelectedProducts + item.Text + ",";
                            }
                        }
                        if (strSubDescId.Length > 0)
                        {
                            strSubDescId = strSubDescId.Substring(0, strSubDescId.Length - 1);
                            strSelectedProducts = strSelectedProducts.Substring(0, strSelectedProducts.Length - 1);
                            strCriteria = strCriteria + "[" + strSelectedProducts + "],";
                        }
                        else
                        {
                            strCriteria += "All,";
                        }
                    } 
                    // Dealer ids feed @DistributorId, but dealer names are not added to the
                    // criteria text.
                    foreach (ListItem item in lstDealer.Items)
                    {
                        if (item.Selected)
                        {
                            strDealerId = strDealerId + item.Value + ",";
                        }
                    }
                    if (strDealerId.Length > 0)
                    {
                        strDealerId = strDealerId.Substring(0, strDealerId.Length - 1);
                    }
                    // The connection is never opened explicitly; SqlDataAdapter.Fill opens a
                    // closed connection and closes it again after filling.
                    SqlConnection conGetLSReport = new SqlConnection(ConfigurationManager.AppSettings["SqlConnectionString"]);
                    // For report 1 with no list selections, the finished criteria reads "Retailing
                    // Report,From Date: <from>, To Date: <to>,  Region: All, Product
                    // Description:All,  Product Sub Description: All,".
                    if (strReportId == "1")
                    {
                        strCriteria = "Retailing Report," + strCriteria;
                        using (SqlCommand cmd = new SqlCommand("prJALTELIOTransactionBankRetailingOfLS", conGetLSReport))
                        {
                            
                            // AddWithValue infers each type from the .NET value, so ids and dates
                            // go as strings and the bool flags as bit. The empty strings fill
                            // procedure parameters this page does not offer.
                            cmd.Parameters.AddWithValue("@UserId", strLoginId);
                            cmd.Parameters.AddWithValue("@FromDate", strFromDate);
                            cmd.Parameters.AddWithValue("@ToDate", strToDate);
                            cmd.Parameters.AddWithValue("@DivisionId", "");
                            cmd.Parameters.AddWithValue("@RegionId", strRegionId);
                            cmd.Parameters.AddWithValue("@DistributorId", strDealerId);
                            cmd.Parameters.AddWithValue("@MajorId", strProductId);
                            cmd.Parameters.AddWithValue("@MinorId", strSubDescId);
                            cmd.Parameters.AddWithValue("@CustomerCode", "");
                            cmd.Parameters.AddWithValue("@IncludeTransfer", false);
                            cmd.Parameters.AddWithValue("@customersegmentid", "");
                            // SqlDbType.Structured sends the DataTable's rows as a table-valued
                            // parameter, and its columns must match the table type the procedure
                            // declares.
                            SqlParameter tvparamCustDivSalesman = new SqlParameter();
                            tvparamCustDivSalesman.ParameterName = "@SaleDistDiv";
                            tvparamCustDivSalesman.SqlDbType = System.Data.SqlDbType.Structured;
                            tvparamCustDivSalesman.Value = dt;
                            cmd.Parameters.Add(tvparamCustDivSalesman);
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.CommandTimeout = 0;
                            using (SqlDataAdapter adpt = new SqlDataAdapter(cmd))
                            {
                                ds = new DataSet();
                                adpt.Fill(ds, "Data");
                                // The session keeps this DataSet for paging and export. It is the
                                // same object cleaned further below, so those later uses see the
                                // cleaned values.
                                Session["dsLSReport"] = ds;
                                // Only report 1 updates lblCount; for the other reports the label
                                // keeps its earlier text.
                                lblCount.Text = "No. Of Records:" + ds.Tables[0].Rows.Count;
                            }
                            setAuditLog("Retailing Report", "Yes", "", "LSReport", "", "");
                        }
                    }
                    else if (strReportId == "2")
                    {
                        strCriteria = "Stock and Sales Report," + strCriteria;
                        using (SqlCommand cmd = new SqlCommand("prJALTELIOTransactionBankSnS", conGetLSReport))
                        {
                            cmd.Parameters.AddWithValue("@UserId", strLoginId);
                            cmd.Parameters.AddWithValue("@FromDate", strFromDate);
                            cmd.Parameters.AddWithValue("@ToDate", strToDate);
                            cmd.Parameters.AddWithValue("@DivisionId", "");
                            cmd.Parameters.AddWithValue("@RegionId", strRegionId);
                            cmd.Parameters.AddWithValue("@DistributorId", strDealerId);
                            cmd.Parameters.AddWithValue("@MajorId", strProductId);
                            cmd.Parameters.AddWithValue("@MinorId", strSubDescId);
                            cmd.Parameters.AddWithValue("@UOMId", "");
                            SqlParameter tvparamCustDivSalesman = new SqlParameter();
                            tvparamCustDivSalesman.ParameterName = "@SaleDistDiv";
                            tvparamCustDivSalesman.SqlDbType = System.Data.SqlDbType.Structured;
                            tvparamCustDivSalesman.Value = dt;
                            cmd.Parameters.Add(tvparamCustDivSalesman);
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.CommandTimeout = 0;
                            using (SqlDataAdapter adpt = new SqlDataAdapter(cmd))
                            {
                                ds = new DataSet();
                                adpt.Fill(ds, "Data");
                                Session["dsLSReport"] = ds;
                            }
                            setAuditLog("Stock and Sales Report", "Yes", "", "LSReport", "", "");
                        }
                    }
                    else if (strReportId == "3")
                    {
                        string strDayMonthFlag = string.Empty;
                        // rbnType values "1" and "2" pass through as @DayMonth; with no item
                        // selected the flag is an empty string.
                        if (rbnType.SelectedValue == "1")
                        {
                            strDayMonthFlag = "1";
                        }
                        else if (rbnType.SelectedValue == "2")
                        {
                            strDayMonthFlag = "2";
                        }
                        strCriteria = " Heat Map Report, " + strCriteria;
                        using (SqlCommand cmd = new SqlCommand("prDistributorwiseDaywiseSalesExists", conGetLSReport))
                        {
                            cmd.Parameters.AddWithValue("@UserId", strLoginId);
                            cmd.Parameters.AddWithValue("@FromDate", strFromDate);
                            cmd.Parameters.AddWithValue("@ToDate", strToDate);
                            cmd.Parameters.AddWithValue("@DayMonth", strDayMonthFlag);
                            cmd.Parameters.AddWithValue("@DivisionId", "");
                            cmd.Parameters.AddWithValue("@FlagValidDealers", false);
                            cmd.Parameters.AddWithValue("@RegionId", strRegionId);
                            cmd.Parameters.AddWithValue("@DistributorId", strDealerId);
                            cmd.Parameters.AddWithValue("@IsSelsalixCall", false);
                            cmd.Parameters.AddWithValue("@NoBusiness", false);
                            SqlParameter tvparamCustDivSalesman = new SqlParameter();
                            tvparamCustDivSalesman.ParameterName = "@SaleDistDiv";
                            tvparamCustDivSalesman.SqlDbType = System.Data.SqlDbType.Structured;
                            tvparamCustDivSalesman.Value = dt;
                            cmd.Parameters.Add(tvparamCustDivSalesman);
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.CommandTimeout = 0;
                            using (SqlDataAdapter adpt = new SqlDataAdapter(cmd))
                            {
                                ds = new DataSet();
                                adpt.Fill(ds, "Data");
                                Session["dsLSReport"] = ds;
                            }
                            setAuditLog("Heat Map Report", "Yes", "", "LSReport", "", "");
                        }
                    }
                    else if (strReportId == "4")
                    {
                        strCriteria = " DSR vs Dealer Purchase Report, " + strCriteria;
                        using (SqlCommand cmd = new SqlCommand("pr_DealerPurchase_Vs_DSR", conGetLSReport))
                        {
                            cmd.Parameters.AddWithValue("@LoginUserId", strLoginId);
                            cmd.Parameters.AddWithValue("@fromDate", strFromDate);
                            cmd.Parameters.AddWithValue("@toDate", strToDate);
                            cmd.Parameters.AddWithValue("@DivisionId", "");
                            cmd.Parameters.AddWithValue("@RegionId", strRegionId);
                            cmd.Parameters.AddWithValue("@DistributorId", strDealerId);
                            cmd.Parameters.AddWithValue("@MajorId", strProductId);
                            cmd.Parameters.AddWithValue("@MinorId",strSubDescId );
                            SqlParameter tvparamCustDivSalesman = new SqlParameter();
                            tvparamCustDivSalesman.ParameterName = "@SaleDistDiv";
                            tvparamCustDivSalesman.SqlDbType = System.Data.SqlDbType.Structured;
                            tvparamCustDivSalesman.Value = dt;
                            cmd.Parameters.Add(tvparamCustDivSalesman);
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.CommandTimeout = 0;
                            using (SqlDataAdapter adpt = new SqlDataAdapter(cmd))
                            {
                                ds = new DataSet();
                                adpt.Fill(ds, "Data");
                                Session["dsLSReport"] = ds;
                            }
                            setAuditLog("DSR Vs Dealer Purchase Report", "Yes", "", "LSReport", "", "");
                        }
                    }
                    #region Rebuilt Datatable

                    string htmlString;
                    // Report 3 is shown as HTML in lblReport, built by
                    // ConvertDataTableToHTMLReport, which drops the first column. The markup goes
                    // in as it is, because each cell value was HTML-encoded while it was built.
                    if (strReportId == "3")
                    {
                        htmlString = ConvertDataTableToHTMLReport(ds.Tables[0]);
                        lblReport.Text = htmlString;
                        dgLSReport.DataSource = null;
                        dgLSReport.DataBind();
                        dgLSReport.Visible = false;
                        lblReport.Style.Add("display", "block");
                    }
                    else
                    {

                        lblReport.Style.Add("display", "none");
                        lblReport.Text = string.Empty;
                        // For the grid reports, the last row may carry the "ZZZZZ:" marker in
                        // columns 1 and 2, and it is removed there before binding. This needs at
                        // least three columns whenever a row exists. AcceptChanges marks the edits
                        // as the current values.
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            if (ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1][1].ToString().Contains("ZZZZZ:"))
                            {
                                ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1][1] = ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1][1].ToString().Replace("ZZZZZ:", "");
                                ds.AcceptChanges();
                            }
                            if (ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1][2].ToString().Contains("ZZZZZ:"))
                            {
                                ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1][2] = ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1][2].ToString().Replace("ZZZZZ:", "");
                                ds.AcceptChanges();
                            }
                        }
                        dgLSReport.DataSource = ds;
                        dgLSReport.DataBind();
                        dgLSReport.Visible = true;
                    }
                    // The raw criteria is kept in session for the Excel header, while the label
                    // gets an HTML-encoded copy.
                    Session["LSReportCriteria"] = strCriteria;
                    lblCriteria.Text = HttpUtility.HtmlEncode(strCriteria);

                    #endregion
                }                
            }
            catch (Exception ex)
            {
                export.WriteToLog("LSReport.aspx page, btnGo_Click function", ex.Message);
            }
        }
        /// <summary>
        /// Clears selections, dates, grid and report text. Session["dsLSReport"] becomes null
        /// because the grid's DataSource was just set to null, so a later export does nothing.
        /// LSReportId and rbnType keep their values, so the same report type stays chosen.
        /// </summary>
        protected void btnClear_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lstRegion.ClearSelection();
            lstDealer.ClearSelection();
            lstMajor.ClearSelection();
            lstMinor.ClearSelection();
            txtFromDate.Text = string.Empty;
            txtToDate.Text = string.Empty;
            dgLSReport.DataSource = null;
            dgLSReport.DataBind();
            Session["dsLSReport"] = dgLSReport.DataSource;
            lblErrorMsg.Text = string.Empty;
            lblReport.Text = string.Empty;
            lblCriteria.Text = string.Empty;
            Session["LSReportCriteria"] = null;
        }
        /// <summary>
        /// Export needs the DataSet that btnGo left in Session["dsLSReport"]; when it is null the
        /// handler does nothing. Errors are logged with the inner exception's message when there is
        /// one.
        /// </summary>
        protected void btnExport_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strFileExtension = string.Empty;
            DataSet dsExport = (DataSet)Session["dsLSReport"];
            string strExportFileName = string.Empty;
            try
            {
                if (dsExport != null)
                {
                    export.WriteToLog("dsExportData not null", "");
                    string strReportId = LSReportId.Value.ToString();
                    if (strReportId == "1")
                    {
                        strExportFileName = "RetailingReport";
                    }
                    else if (strReportId == "2")
                    {
                        strExportFileName = "StockAndSalesReport";
                    }
                    else if (strReportId == "3")
                    {
                        strExportFileName = "HeatMapReport";
                    }
                    else if (strReportId == "4")
                    {
                        strExportFileName = "DSRvsPurchasesReport";
                    }
                    string strFilename = string.Empty;
                    // The "xls" set here is only logged. The extension actually used comes from
                    // the Settings row with id FileExtension and is trimmed.
                    strFileExtension = "xls";
                    exp.WriteToLog("strFileExtension", strFileExtension.ToString());
                    strFileExtension = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
                    // The name joins the session user name, the report name and a time stamp in
                    // the invariant culture. For example "<UserName>_RetailingReport_" is followed
                    // by a four-digit year, a three-letter English month, then day, hour, minute
                    // and second, a dot and the extension. With no report chosen the report part
                    // is empty, which gives two underscores in a row.
                    strFilename = Session["UserName"] + "_" + strExportFileName + "_" + DateTime.Now.ToString("yyyyMMMddHHmmss", CultureInfo.InvariantCulture) + "." + strFileExtension.Trim();
                    GenerateExcelUsingExcelObject(dsExport, strFilename, (string)Session["LSReportCriteria"]);
                    export.WriteToLog("End Call ToGenerateExcelUsingExcelObject", "");
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("LSReports.aspx page, btnExport_Click function", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
        }
        /// <summary>
        /// Builds an HTML table with the session criteria as its first row. Each cell is
        /// HTML-encoded. Outside the lag-day columns, "0" and "1" become red and green cells, and
        /// the "ZZZZZ:" marker is removed from text. Returns the finished markup as one string.
        /// </summary>
        public string ConvertDataTableToHTML(DataTable dt, string reportId)
        {
            StringBuilder strBuilder = new StringBuilder();
            string textValue = string.Empty;
            string strColumn = string.Empty;
            string reportHeader = string.Empty;
            int iStart = 0;
            if (Session["LSReportCriteria"] != null)
            {
                reportHeader = (string)Session["LSReportCriteria"];
            }
            strBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
            strBuilder.Append("<tr>" + HttpUtility.HtmlEncode(reportHeader) + "</tr>");
            // For report "3", column 0 is skipped in both the header and the body, and two legend
            // rows explain the colours.
            if (reportId == "3")
            {
                iStart = 1;
                strBuilder.Append("<tr><td style=\"background-color: green;\"></td><td>Data has been uploaded</td></tr>");
                strBuilder.Append("<tr><td style=\"background-color: red;\"></td><td>No data has been uploaded</td></tr>");
                strBuilder.Append("<tr></tr>");
            }
            strBuilder.Append("<tr>");
            for (int l = iStart; l < dt.Columns.Count; l++)
            {
                strColumn = dt.Columns[l].ColumnName;
                // Column names may carry a prefix in braces, which is cut off. For "{01}Mon",
                // IndexOf('{') is 0 and IndexOf('}') is 3, so Remove(0, 4) leaves "Mon". The count
                // passed is the closing brace's index plus one, which matches the prefix length
                // when '{' is the first character.
                if (strColumn.Contains("{") && strColumn.Contains("}"))
                {
                    strColumn = strColumn.Remove(strColumn.IndexOf('{'), strColumn.IndexOf('}') + 1);
                }
                strBuilder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + HttpUtility.HtmlEncode(strColumn) + "</td>");
            }
            strBuilder.Append("</tr>");
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                strBuilder.Append("<tr>");
                for (int k = iStart; k < dt.Columns.Count; k++)
                {
                    // Encoding happens before the tests. "0", "1" and "ZZZZZ:" contain no
                    // characters HtmlEncode changes, so the comparisons still match.
                    textValue = HttpUtility.HtmlEncode(dt.Rows[j][k].ToString());
                    // In columns whose name contains "Lag Invoice Days" or "Lag Upload Days", 0
                    // and 1 are counts and are shown as numbers. Everywhere else they are status
                    // flags drawn as empty red (0) or green (1) cells.
                    if (!(dt.Columns[k].ColumnName.ToString().Contains("Lag Invoice Days") || dt.Columns[k].ColumnName.ToString().Contains("Lag Upload Days")))
                    {
                        if (textValue == "0" || textValue == "1")
                        {
                            if (textValue == "0")
                            {
                                strBuilder.Append("<td style=\"background-color: red;\"></td>");
                            }
                            else if (textValue == "1")
                            {
                                strBuilder.Append("<td style=\"background-color: green;\"></td>");
                            }
                        }
                        else if (textValue.Contains("ZZZZZ:"))
                        {
                            strBuilder.Append("<td>" + textValue.Replace("ZZZZZ:", "") + "</td>");
                        }
                        else
                        {
                            strBuilder.Append("<td>" + textValue + "</td>");
                        }
                    }
                    else
                    {
                        if (textValue.Contains("ZZZZZ:"))
                        {
                            strBuilder.Append("<td>" + textValue.Replace("ZZZZZ:", "") + "</td>");
                        }
                        else
                        {
                            strBuilder.Append("<td>" + textValue + "</td>");
                        }
                    }
                }
                strBuilder.Append("</tr>");
            }
            strBuilder.Append("</table>");
            return strBuilder.ToString();
        }
        /// <summary>
        /// Applies the same cell rules as ConvertDataTableToHTML but always skips column 0 and has
        /// no criteria or legend rows. It uses the TableHeader and TableCell CSS classes and draws
        /// flags as 15-pixel red or green images. btnGo uses it for the heat map.
        /// </summary>
        public string ConvertDataTableToHTMLReport(DataTable dt)
        {
            StringBuilder strBuilder = new StringBuilder();
            string textValue = string.Empty;
            string strColumn = string.Empty;
            strBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");

            strBuilder.Append("<tr class=\"TableHeader\">");
            for (int l = 1; l < dt.Columns.Count; l++)
            {
                strColumn = dt.Columns[l].ColumnName;
                if (strColumn.Contains("{") && strColumn.Contains("}"))
                {
                    strColumn = strColumn.Remove(strColumn.IndexOf('{'), strColumn.IndexOf('}') + 1);
                }
                strBuilder.Append("<td>" + HttpUtility.HtmlEncode(strColumn) + "</td>");
            }
            strBuilder.Append("</tr>");
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                strBuilder.Append("<tr  class=\"TableCell\">");
                for (int k = 1; k < dt.Columns.Count; k++)
                {                    
                    textValue = HttpUtility.HtmlEncode(dt.Rows[j][k].ToString());
                    if (!(dt.Columns[k].ColumnName.ToString().Contains("Lag Invoice Days") || dt.Columns[k].ColumnName.ToString().Contains("Lag Upload Days")))
                    {
                        if (textValue == "0" || textValue == "1")
                        {
                            if (textValue == "0")
                            {
                                // The image paths are relative, so the browser resolves them
                                // against this page's folder.
                                strBuilder.Append("<td> <img src=\"images/RedBoxImg.png\" height=\"15\" width=\"15\" /></td>");
                            }
                            else if (textValue == "1")
                            {
                                strBuilder.Append("<td> <img src=\"images/GreenBoxImg.png\" height=\"15\" width=\"15\" /></td>");
                            }
                        }
                        else if (textValue.Contains("ZZZZZ:"))
                        {
                            strBuilder.Append("<td>" + textValue.Replace("ZZZZZ:", "") + "</td>");
                        }
                        else
                        {
                            strBuilder.Append("<td>" + textValue + "</td>");
                        }
                    }
                    else
                    {
                        if (textValue.Contains("ZZZZZ:"))
                        {
                            strBuilder.Append("<td>" + textValue.Replace("ZZZZZ:", "") + "</td>");
                        }
                        else
                        {
                            strBuilder.Append("<td>" + textValue + "</td>");
                        }
                    }                    
                }
                strBuilder.Append("</tr>");
            }
            strBuilder.Append("</table>");
            return strBuilder.ToString();
        }
        /// <summary>
        /// Applies the new page index and rebinds to the DataSet kept in session, so no procedure
        /// runs again. After Clear or a report switch the session value is null and the grid is not
        /// rebound.
        /// </summary>
        protected void dgLSReport_PageIndexChanging(Object sender, GridViewPageEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgLSReport.PageIndex = e.NewPageIndex;
            if (Session["dsLSReport"] != null)
            {
                DataSet ds = (DataSet)Session["dsLSReport"];
                dgLSReport.DataSource = ds;
                dgLSReport.DataBind();
            }
        }
        /// <summary>
        /// Calls the shared filter procedure in region mode for the current user: IsRegion is true,
        /// the other modes false and no id lists are given. It binds the Id and Name columns to
        /// lstRegion. Errors inside the try are logged and leave the list unbound, and the finally
        /// block closes the connection.
        /// </summary>
        protected void getRegion()
        {
            DataSet ds = new DataSet();
            OdbcConnection con = new OdbcConnection(strConnetionString);
            OdbcCommand cmd = new OdbcCommand();
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            try
            {
                strQuery = "exec pr_JALTELIOPortal_GetFilters  @UserId = ?,@IsFranchise = ?,@IsRegion = ?, @IsDealer = ?, @FIds = ?, @RIds = ?,@Validated=?";
                cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                cmd.Parameters.Add(new OdbcParameter("IsFranchise", OdbcType.Bit)).Value = false;
                cmd.Parameters.Add(new OdbcParameter("IsRegion", OdbcType.Bit)).Value = true;
                cmd.Parameters.Add(new OdbcParameter("IsDealer", OdbcType.Bit)).Value = false;
                cmd.Parameters.Add(new OdbcParameter("FIds", OdbcType.VarChar)).Value = string.Empty;
                cmd.Parameters.Add(new OdbcParameter("RIds", OdbcType.VarChar)).Value = string.Empty;
                cmd.Parameters.Add(new OdbcParameter("Validated", OdbcType.Bit)).Value = 1;
                cmd.Connection = con;
                cmd.CommandText = strQuery;
                cmd.CommandTimeout = 0;
                OdbcDataAdapter adpt = new OdbcDataAdapter();
                adpt.SelectCommand = cmd;
                adpt.Fill(ds);

                lstRegion.DataSource = ds;
                lstRegion.DataValueField = "Id";
                lstRegion.DataTextField = "Name";
                lstRegion.DataBind();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("getRegion Function : ", ex.ToString());
            }
            finally
            {
                con.Close();
            }
        }
        /// <summary>
        /// Loads every distinct active major with a non-empty id and name outside the 'Unknown'
        /// division, upper-cased and sorted by name, through genClass.ExecuteSQL. The query has no
        /// user filter.
        /// </summary>
        protected void getMajor()
        {
            strQuery = "select distinct MajorId as Id,upper(Major) as Name from dbo.Pitem where isactive='true' and isnull(MajorId,'')!='' and isnull(Major,'')!='' and division  !='Unknown' order by Name";
            DataSet ds = genClass.ExecuteSQL(strConnetionString, strQuery);
            lstMajor.DataSource = ds;
            lstMajor.DataValueField = "Id";
            lstMajor.DataTextField = "Name";
            lstMajor.DataBind();
        }
        /// <summary>
        /// Builds the minor list the same way as getMajor, narrowed to the majors selected in
        /// lstMajor with one ODBC placeholder per selected id.
        /// </summary>
        protected void getMinor()
        {
            string strMajorValue = string.Empty;
            OdbcConnection con = new OdbcConnection(strConnetionString);
            DataSet ds = new DataSet();
            OdbcCommand cmd = new OdbcCommand();
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            foreach (ListItem item in lstMajor.Items)
            {
                if (item.Selected)
                {
                    strMajorValue = strMajorValue + item.Value + ",";
                }
            }
            // result is used only when something is selected. With no selection, splitting ""
            // would give one empty element, but the IsNullOrEmpty test below skips that case.
            string value = strMajorValue.TrimEnd(','); 
            String[] result = value.Split(',');
            strQuery = "select distinct MinorId as Id,upper(Minor) as Name from dbo.Pitem where isactive='true' and isnull(MinorId,'')!='' and isnull(Minor,'')!='' and division != 'Unknown'";
            if (!string.IsNullOrEmpty(strMajorValue))
            {
                strMajorValue = strMajorValue.Substring(0, strMajorValue.Length - 1);
                strQuery += " and MajorId in(";
                // Example: with majors "A" and "B" selected, the loop gives "? ,? ,", then "? ,? "
                // after TrimEnd, and finally " and MajorId in(? ,? )". ODBC binds "?" markers by
                // position, so the parameters must be added in the order of result, and their
                // names do not matter.
                for (int i = 0; i < result.Length; i++)
                {
                    strQuery += "? ,";
                }
                strQuery = strQuery.TrimEnd(',');
                strQuery += ")";
                for (int i = 0; i < result.Length; i++)
                {
                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = result[i];
                }
            }
            strQuery += " order by Name";
            cmd.Connection = con;
            cmd.CommandText = strQuery;
            cmd.CommandTimeout = 0;
            OdbcDataAdapter adpt = new OdbcDataAdapter();
            adpt.SelectCommand = cmd;
            adpt.Fill(ds);
            con.Close();
            lstMinor.DataSource = ds;
            lstMinor.DataValueField = "Id";
            lstMinor.DataTextField = "Name";
            lstMinor.DataBind();
        }
        /// <summary>
        /// Calls the filter procedure in dealer mode and binds Id and Name to lstDealer. The
        /// selected region ids go as one comma-separated RIds string, for example "10,12", or as an
        /// empty string when no region is selected.
        /// </summary>
        protected void getDealer()
        {
            string strRegionValue = string.Empty;
            OdbcConnection con = new OdbcConnection(strConnetionString);
            DataSet ds = new DataSet();
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            foreach (ListItem item in lstRegion.Items)
            {
                if (item.Selected)
                {
                    strRegionValue = strRegionValue + item.Value + ",";
                }
            }
            if (!string.IsNullOrEmpty(strRegionValue))
            {
                strRegionValue = strRegionValue.Substring(0, strRegionValue.Length - 1);
            }

            strQuery = "exec pr_JALTELIOPortal_GetFilters  @UserId = ?,@IsFranchise = ?,@IsRegion = ?, @IsDealer = ?, @FIds = ?, @RIds = ?, @Validated = ?";
            OdbcCommand cmd = new OdbcCommand();
            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
            cmd.Parameters.Add(new OdbcParameter("IsFranchise", OdbcType.Bit)).Value = false;
            cmd.Parameters.Add(new OdbcParameter("IsRegion", OdbcType.Bit)).Value = false;
            cmd.Parameters.Add(new OdbcParameter("IsDealer", OdbcType.Bit)).Value = true;
            cmd.Parameters.Add(new OdbcParameter("FIds", OdbcType.VarChar)).Value = string.Empty;
            cmd.Parameters.Add(new OdbcParameter("RIds", OdbcType.VarChar)).Value = strRegionValue;
            cmd.Parameters.Add(new OdbcParameter("Validated", OdbcType.Bit)).Value = 1;
            cmd.Connection = con;
            cmd.CommandText = strQuery;
            cmd.CommandTimeout = 0;
            OdbcDataAdapter adpt = new OdbcDataAdapter();
            adpt.SelectCommand = cmd;
            adpt.Fill(ds);
            con.Close();
            lstDealer.DataSource = ds;
            lstDealer.DataValueField = "Id";
            lstDealer.DataTextField = "Name";
            lstDealer.DataBind();
        }
        /// <summary>
        /// Writes one row to the current month's audit table, for example SelsalixAuditLog_202403.
        /// Any failure, such as a missing "inId" in session, is only logged, so the report run
        /// itself is never blocked.
        /// </summary>
        public void setAuditLog(string controlName, string changeDescription, string operationType, string masterId, string beforeValue, string afterValue)
        {
            try
            {
                string strAuditLogConnectionString = ConfigurationManager.AppSettings["SqlConnectionString"];
                query = string.Empty;
                // The table suffix is the year followed by the month padded to two digits, so
                // month 7 gives a suffix ending in "07" and six digits in all.
                string auditMonth = string.Format("{0}{1}", DateTime.Now.Year, DateTime.Now.Month.ToString("d2"));
                string tblZylAuditLog = "SelsalixAuditLog_";
                tblZylAuditLog += auditMonth;
                int inId = 0;
                // The (int) unboxing throws when the session value is missing, and the catch turns
                // that into a log entry.
                inId = (int)Session["inId"];
                // The table name and id are joined into the SQL text; the id is an int, so only
                // digits and a possible minus sign go in.
                this.query = "select ChangeDateTime from " + tblZylAuditLog + " where id = " + inId + " ";
                string inDateTime = string.Empty;
                using (SqlConnection conAuditLog = new SqlConnection(strAuditLogConnectionString))
                {
                    SqlCommand cmdAuditLog = new SqlCommand(query, conAuditLog);
                    conAuditLog.Open();
                    // The ChangeDateTime of the row with id inId, formatted to milliseconds,
                    // becomes the ChangeDateTime of the new row. If no such row exists,
                    // ExecuteScalar returns null and the cast throws.
                    DateTime dtInDate = (DateTime)cmdAuditLog.ExecuteScalar();
                    conAuditLog.Close();
                    inDateTime = dtInDate.ToString("yyyy-MM-dd HH:mm:ss.fff");
                }

                query = string.Empty;
                int outId = 0;
                string newdata = string.Empty;
                // When Session["outId"] is set, the ChangeDateTime of that row, read through the
                // ODBC helper, is stored as AfterValue; otherwise AfterValue is an empty string.
                if (Session["outId"] != null)
                {
                    outId = (int)Session["outId"];
                    this.query = "select ChangeDateTime from " + tblZylAuditLog + " where id = " + outId + " ";
                    newdata = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], query);
                }
                // Counts the tables that carry this month's name; a result of "0" has
                // prCreateMonthWiseTables create them.
                query = string.Format("SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='{0}'", tblZylAuditLog);
                string strIPSpiritMonthLogId = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], query);
                if (strIPSpiritMonthLogId == "0")
                {
                    query = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    genClass.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], query);
                }
                // string.Format with no arguments returns the text unchanged, and every value goes
                // in as a SqlClient parameter.
                query = string.Format("Insert into " + tblZylAuditLog + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,AfterValue,IpAddress,SessionId) values(@UserId,@MasterId,@ChangeDateTime,@ControlName,@ChangeDescription,@AfterValue,@IpAddress,@SessionId)");
                using (SqlConnection conAudit = new SqlConnection(strAuditLogConnectionString))
                {
                    SqlCommand cmdAudit = new SqlCommand(query, conAudit);
                    cmdAudit.Parameters.AddWithValue("@UserId", strLoginId);
                    cmdAudit.Parameters.AddWithValue("@MasterId", masterId);
                    cmdAudit.Parameters.AddWithValue("@ChangeDateTime", inDateTime);
                    cmdAudit.Parameters.AddWithValue("@ControlName", controlName);
                    cmdAudit.Parameters.AddWithValue("@ChangeDescription", changeDescription);
                    cmdAudit.Parameters.AddWithValue("@AfterValue", newdata);
                    cmdAudit.Parameters.AddWithValue("@IpAddress", (string)Session["IPAddress"]);
                    cmdAudit.Parameters.AddWithValue("@SessionId", Session.SessionID);
                    conAudit.Open();
                    cmdAudit.ExecuteNonQuery();
                    conAudit.Close();
                }
            }

            catch (Exception ex)
            {
                export.WriteToLog("DynamicNewLogin.ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
            }
        }
        /// <summary>
        /// Starts Excel through COM, copies the first table into arrays and writes them to one
        /// worksheet in bulk. It then saves the workbook under the page's folder as fileName and
        /// registers a script that opens that file in a new browser window. Layout: A1 holds the
        /// generation time, A2 the criteria, row 3 is empty, row 4 has the column names and data
        /// starts on row 5.
        /// </summary>
        public void GenerateExcelUsingExcelObject(DataSet ds, string fileName, string Criteria)
        {

            double inumber;
            DataTable dtPurchases = ds.Tables[0];
            export.WriteToLog("", "Dataset to Datatable");

            Excel.Application excel = null;
            Excel.Workbook workbook = null;
            Excel.Worksheet worksheet = null;
            object missing = System.Reflection.Missing.Value;

            excel = new Excel.Application();
            // One sheet per new workbook, so Worksheets.Item[1] below is the only sheet.
            excel.SheetsInNewWorkbook = 1;
            workbook = excel.Workbooks.Add(missing);
            worksheet = (Excel.Worksheet)workbook.Worksheets.Item[1];
            // Server.MapPath resolves the bare file name against the current request's folder, and
            // an existing file of that name is deleted first. The save itself happens in the
            // finally block, when the workbook is closed with saveChanges true.
            string strpath = Server.MapPath(fileName);

            if (File.Exists(strpath))
            {
                File.Delete(strpath);
            }
            string completePath = fileName;
            try
            {
                int rowInc = 0, colInc = 0, columnIncr = 0, cellInc = 0;
                string col1String = "";
                string[] HeaderString = new string[] { "Generated on " + DateTime.Now.ToString(), Criteria };
                string[,] strHeaderValues = new string[HeaderString.Length + 1, 1];
                // Filling arrays first lets each block be written with one Value2 assignment
                // instead of one COM call per cell. purchaseArray has one more row than the table,
                // matching the target range below.
                object[,] purchaseArray = new object[dtPurchases.Rows.Count + 1, dtPurchases.Columns.Count];
                string[,] columnArray = new string[1, dtPurchases.Columns.Count];
                int z = 0;
                int y = 0;
                int a;
                for (a = 0; a < HeaderString.Length; a++)
                {
                    string strValue = HeaderString[a].ToString();
                    strHeaderValues[z, y] = strValue;
                    z++;
                }

                foreach (DataRow dr in dtPurchases.Rows)
                {
                    columnIncr = 0;
                    colInc = 0;
                    cellInc++;
                    foreach (DataColumn dc in dtPurchases.Columns)
                    {
                        // Column names are copied while the first data row is read, so with no
                        // rows columnArray stays empty and the header row is written blank.
                        if (cellInc == 1)
                        {
                            columnArray[0, columnIncr] = dtPurchases.Columns[columnIncr].ColumnName;
                            columnIncr++;
                        }
                        col1String = dr[dc].ToString();
                        // Text that parses as a double is stored as a number so Excel can
                        // calculate with it. With a '.', it is rounded to three places, so
                        // "12.34567" becomes 12.346, while "42" becomes 42. Empty and other text
                        // is stored trimmed.
                        if (!string.IsNullOrEmpty(col1String) && double.TryParse(col1String, out inumber))
                        {
                            if (col1String.Contains("."))
                            {
                                purchaseArray[rowInc, colInc] = Math.Round(Convert.ToDouble(col1String, CultureInfo.CurrentCulture), 3);
                            }
                            else
                            {
                                purchaseArray[rowInc, colInc] = Convert.ToDouble(col1String);
                            }
                        }
                        else
                        {
                            purchaseArray[rowInc, colInc] = col1String.Trim();
                        }
                        colInc++;
                    }
                    rowInc++;
                }

                // strHeaderValues is a 3 by 1 array holding the two header lines and an empty
                // third entry, and it is written into A1:A6. Only A1 and A2 are set bold.
                worksheet.get_Range("A1", worksheet.get_Range(worksheet.Cells[1, 1], worksheet.Cells[6, 1])).Value2 = strHeaderValues;
                worksheet.get_Range("A1", worksheet.get_Range(worksheet.Cells[1, 1], worksheet.Cells[6, 1])).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                worksheet.get_Range("A1", worksheet.get_Range(worksheet.Cells[1, 1], worksheet.Cells[2, 1])).Font.Bold = true;
                
                //for the column name
                worksheet.get_Range(worksheet.Cells[4, 1], worksheet.Cells[4, dtPurchases.Columns.Count]).Value2 = columnArray;
                worksheet.get_Range(worksheet.Cells[4, 1], worksheet.Cells[4, dtPurchases.Columns.Count]).Font.Bold = true;
                worksheet.get_Range(worksheet.Cells[4, 1], worksheet.Cells[4, dtPurchases.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightCyan);
                
                //for the data
                worksheet.get_Range(worksheet.Cells[5, 1], worksheet.Cells[dtPurchases.Rows.Count + 5, dtPurchases.Columns.Count]).Value2 = purchaseArray;

                StringBuilder strBuilderExport = new StringBuilder();

                strBuilderExport.Append("<script language=JavaScript>");
                // The script opens the file by its bare name, so the browser requests it from the
                // page's own folder, where MapPath placed it. The "clientScript" key keeps it to
                // one registration per response.
                strBuilderExport.Append("window.open('" + completePath + "','ManualExcelsheet','width=1010,height=710,top=0" + "" + ",left=0" + "" + ",toolbar=yes" + "" + ",scrollbars=yes" + ",menubar=yes" + "" + ",location=center" + ",resizable=yes" + "" + ",status=yes');");
                strBuilderExport.Append("</script>");
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strBuilderExport.ToString());
                export.WriteToLog("", "Excel downloaded successfully");

            }
            catch (Exception ex)
            {

                export.WriteToLog("Excel downloaded failed", ex.ToString());
            }
            finally
            {
                // Runs even when writing failed. The workbook is saved to strpath and closed,
                // Excel is quit, and the COM references are released so the Excel process can end.
                workbook.Close(true, strpath, Type.Missing);
                excel.Workbooks.Close();
                excel.Quit();
                releaseObject(excel);
                releaseObject(workbook);
                releaseObject(worksheet);
            }
        }
        /// <summary>
        /// Matches strings made of any number of leading hyphens followed by one or more digits,
        /// commas or dots. "-1,234.5", "--7" and "..." match, while "1e5" and an empty string do
        /// not.
        /// </summary>
        public bool IsNumber(string strValue)
        {
            return Regex.Match(strValue, "^-*[0-9,\\.]+$").Success;
        }

        /// <summary>
        /// Drops the runtime wrapper's reference to the COM object. A failure here is logged rather
        /// than thrown, so the remaining releases in the finally block still run.
        /// </summary>
        private void releaseObject(object exbook)
        {
            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(exbook);
            }
            catch (Exception ex)
            {
                exp.WriteToLog("releaseObject() Function : ", ex.ToString());
            }
        }

    }
}

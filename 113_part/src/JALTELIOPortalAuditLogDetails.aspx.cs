/*
 * Shows a date-ranged audit log report with user, action and franchise filters, and exports it to
 * Excel. Page_Load sets default dates and fills the franchise list on the first request only. The
 * Generate button runs bindGrid, which calls a stored procedure and binds the grid. On a hit,
 * bindGrid saves the result table in Session["Data"] for the three pager handlers and the whole
 * DataSet in Session["ds"] for the export. navigatorsetting shows or hides the pagers and the
 * export button together, so export is offered only after rows have been found.
 */
using System;
using System.Data;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.WebControls.Expressions;
using Excel = Microsoft.Office.Interop.Excel;

public partial class JALTELIOPortalAuditLogDetails : System.Web.UI.Page
{
    #region Page Declaration
    /// <summary>
    /// Used for error logging and for building the export text in btnExportToExcel_Click.
    /// </summary>
    Export exp = new Export();
    string strReportTitle = "";
    string FromDate = "";
    string ToDate = "";
    string reportName = "";
    string strSPCall = "";
    string uid = "";
    string ConString = ConfigurationSettings.AppSettings["ConnectionString"];
    string strAreaId = "";
    public string colGroup = "";
    string loginUserId = "";
    /// <summary>
    /// Gets its connection string in Page_Load. bindGrid does not open it, and only calls Close on
    /// it.
    /// </summary>
    OdbcConnection ConnectionDealerSales1 = new OdbcConnection();
    /// <summary>
    /// Built with its connection string when the page object is created. bindGrid's using block
    /// disposes it. ASP.NET creates a new page object for each request, so every postback gets a
    /// new connection.
    /// </summary>
    OdbcConnection ConnectionDealerSales2 = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    OdbcCommand cmdAutoComp = new OdbcCommand();
    Export Exp = new Export();
    GenClass objGenClass = new GenClass();
    string excelHeader;
    string excelTitle;
    string excelTD;
    string excelTotal;
    string excelMainHeader;
    string excelTable;
    #endregion Page Declaration
    #region Page Load
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // These two session values are read on every request, postbacks included. loginUserId
            // becomes the first procedure parameter in bindGrid.
            strAreaId = (string)Session["UserAreaID"];
            loginUserId = (string)Session["UserID"];
            ConnectionDealerSales1.ConnectionString = ConString;
            // Resets the auto-complete context key on every request, so suggestions for the user
            // box never carry a key between requests.
            CustAutoCompleteExtender1.ContextKey = "";

            if (!IsPostBack)
            {
                Session["Data"] = null;
                hdfUserid = null;
                navigatorsetting(false);
                DateTime date = System.DateTime.Now;
                // The default range is the whole current month: the first of the month, then one
                // month later minus a day. In a 30-day month that ends on the 30th.
                DateTime fromDate = new DateTime(date.Year, date.Month, 1);
                DateTime toToday = fromDate.AddMonths(1).AddDays(-1);
                txtFromMonth.Text = fromDate.ToString("dd-MMM-yyyy");
                txtToMonth.Text = toToday.ToString("dd-MMM-yyyy");
                dgAudigLogdetails.CurrentPageIndex = 0;

                // Lists each division that has at least one DistributorDivisionVerification row,
                // with duplicates removed and sorted by name.
                string query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification where PItem.DivisionId = DistributorDivisionVerification.DivisionId  order by Name";
                ddlFranchise.Items.Clear();
                ddlFranchise.SelectedIndex = -1;
                ddlFranchise.SelectedValue = null;
                ddlFranchise.ClearSelection();
                ddlFranchise.DataSource = objGenClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlFranchise.DataValueField = "Id";
                ddlFranchise.DataTextField = "Name";
                ddlFranchise.DataBind();
                // ListItem(text) uses "All" as both text and value. bindGrid treats index 0 as "no
                // franchise filter" and sends an empty FranchiseId.
                ddlFranchise.Items.Insert(0, new ListItem("All"));
                if (dgAudigLogdetails.Items.Count > 0)
                {
                    navigatorsetting(true);
                }
                else
                {
                    navigatorsetting(false);
                }

            }
            // Session keys are case-insensitive, so "UserId" reads the same entry as "UserID"
            // above.
            uid = (string)Session["UserId"];
        }
        catch (Exception ex)
        {
            // Any failure during load is only logged, so the page still renders with whatever
            // controls were already filled.
            exp.WriteToLog("JALTELIOPortalAuditLogDetails.aspx.cs :Page_Load()", ex.ToString());
        }
    }
    #endregion Page Load
    #region Button Generate DetailsChanges Click
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        bindGrid();
        if (dgAudigLogdetails.Items.Count > 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
    }
    #endregion Button Generate DetailsChanges Click
    #region user defined function
    #region function showGrid
    /// <summary>
    /// Reads the filters from the form and runs pr_JALTELIOPortalAuditLogDetails. It binds the
    /// first page of results and caches them in session for paging and export. Errors are logged,
    /// not shown to the user.
    /// </summary>
    public void bindGrid()
    {

        try
        {
            string userName = "";
            string FranchiseId = "";
            FromDate = txtFromMonth.Text;
            ToDate = txtToMonth.Text;            
            // The user filter applies only when both the hidden id and the visible text are
            // non-empty. Clearing the text box drops the filter even if the hidden field still
            // holds an id.
            if (!string.IsNullOrEmpty(hdfUserid.Value) && !string.IsNullOrEmpty(txt_User.Text))
            {
                userName = hdfUserid.Value.ToString();
            }
            // Index 0 sends no action filter. reportName then stays at its empty default.
            if (ddlOption.SelectedIndex > 0)
            {
                reportName = ddlOption.SelectedValue;
            }
            if (ddlFranchise.SelectedIndex > 0)
            {
                FranchiseId = ddlFranchise.SelectedValue;
            }
            // The grid is cleared before the query, so a failed or empty search never leaves the
            // previous results on screen.
            dgAudigLogdetails.DataSource = null;
            dgAudigLogdetails.DataBind();
            // ODBC binds '?' markers by position, so the six parameters below must be added in
            // exactly this order. Their names are ignored.
            strSPCall = "Exec [pr_JALTELIOPortalAuditLogDetails] ?,?,?,?,?,?";
            using (ConnectionDealerSales2)
            {
                using (cmdAutoComp = new OdbcCommand(strSPCall, ConnectionDealerSales2))
                {
                    cmdAutoComp.CommandType = CommandType.Text;
                    cmdAutoComp.Parameters.AddWithValue("@LoginUserId", loginUserId ?? string.Empty);
                    cmdAutoComp.Parameters.AddWithValue("@UserName", userName);
                    cmdAutoComp.Parameters.AddWithValue("@FromDate", FromDate ?? string.Empty);
                    cmdAutoComp.Parameters.AddWithValue("@ToDate", ToDate ?? string.Empty);
                    cmdAutoComp.Parameters.AddWithValue("@ReportName", reportName ?? string.Empty);
                    cmdAutoComp.Parameters.AddWithValue("@FranchiseId", FranchiseId ?? string.Empty);
                    using (OdbcDataAdapter adaptCust = new OdbcDataAdapter(cmdAutoComp))
                    {
                        ConnectionDealerSales2.Open();
                        DataSet dsGrid = new DataSet();
                        adaptCust.Fill(dsGrid, "result_name");
                        // A search with no rows leaves the earlier Session["Data"] and
                        // Session["ds"] in place but hides the pagers and export button.
                        if (dsGrid != null && dsGrid.Tables.Count > 0 && dsGrid.Tables[0].Rows.Count > 0)
                        {
                            // Resets to page 0 because the new result may have fewer pages than
                            // the page the user was on.
                            dgAudigLogdetails.CurrentPageIndex = 0;
                            dgAudigLogdetails.DataSource = dsGrid.Tables[0];
                            dgAudigLogdetails.DataBind();                            
                            Session["Data"] = dsGrid.Tables[0];
                            Session["ds"] = dsGrid;
                            navigatorsetting(true);
                        }
                        else
                        {
                            lblDisplay.Text = "No records found";
                            navigatorsetting(false);
                        }

                    }
                }
            }
            ConnectionDealerSales1.Close();

        }
        catch (Exception ex)
        {
            exp.WriteToLog("JALTELIOPortalAuditLogDetails.aspx.cs :bindGrid()", ex.ToString());
        }
    }
    #endregion function showGrid    
    #region NavigatorFunction
    /// <summary>
    /// Pass true after rows are bound and false otherwise. The export button shares this
    /// visibility.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
        btnExportToExcel.Visible = Value;
    }
    #endregion NavigatorFunction
    #region DataGridNavigator2_Command1
    /// <summary>
    /// Each pager's command argument is the target page index. The grid is rebound from the cached
    /// session table instead of running the query again.
    /// </summary>
    protected void DataGridNavigator2_Command1(object sender, CommandEventArgs e)
    {
        this.dgAudigLogdetails.CurrentPageIndex = (int)e.CommandArgument;
        this.dgAudigLogdetails.DataSource = (DataTable)Session["Data"];
        this.dgAudigLogdetails.DataBind();
        Session["CustomersDivPgIndex"] = dgAudigLogdetails.CurrentPageIndex;
        Session["CustomersDivPgCount"] = dgAudigLogdetails.PageCount;
        Session["OldDataSet"] = dgAudigLogdetails.Items.Count;
        // The page count times the row count of the current page is stored in Session["Pages"].
        // For example, 5 pages with 20 rows shown gives 100, but on a last page of 7 rows it gives
        // 35.
        PageCount = Convert.ToInt32(Session["CustomersDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    #endregion DataGridNavigator2_Command1     
    #region DataGridNavigator3_Command2
    /// <summary>
    /// Same paging logic as the other two navigators, so all three pagers move the same grid.
    /// </summary>
    protected void DataGridNavigator3_Command2(object sender, CommandEventArgs e)
    {
        this.dgAudigLogdetails.CurrentPageIndex = (int)e.CommandArgument;
        this.dgAudigLogdetails.DataSource = (DataTable)Session["Data"];        
        this.dgAudigLogdetails.DataBind();
        Session["CustomersDivPgIndex"] = dgAudigLogdetails.CurrentPageIndex;
        Session["CustomersDivPgCount"] = dgAudigLogdetails.PageCount;
        Session["OldDataSet"] = dgAudigLogdetails.Items.Count;
        PageCount = Convert.ToInt32(Session["CustomersDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    #endregion DataGridNavigator3_Command2
    #region DataGridNavigator1_Command1
    /// <summary>
    /// Same paging logic as the other two navigators. A change here should be made in all three.
    /// </summary>
    protected void DataGridNavigator1_Command1(object sender, CommandEventArgs e)
    {
        this.dgAudigLogdetails.CurrentPageIndex = (int)e.CommandArgument;
        this.dgAudigLogdetails.DataSource = (DataTable)Session["Data"];        
        this.dgAudigLogdetails.DataBind();
        Session["CustomersDivPgIndex"] = dgAudigLogdetails.CurrentPageIndex;
        Session["CustomersDivPgCount"] = dgAudigLogdetails.PageCount;
        Session["OldDataSet"] = dgAudigLogdetails.Items.Count;
        PageCount = Convert.ToInt32(Session["CustomersDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    #endregion DataGridNavigator1_Command1
    #region btnExportToExcel_Click

    /// <summary>
    /// Writes the cached DataSet to an .xls file inside the page's folder, then registers a script
    /// that opens that file in a popup window. Without Session["ds"], meaning no search has
    /// succeeded yet, it does nothing.
    /// </summary>
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        try
        {
            if (Session["ds"] != null)
            {                
                #region variable declaration

                string UserName = (string)Session["UserName"];
                // The name joins the session user name, a fixed report name and the current time.
                // It uses a 12-hour hour field, so the same clock reading in the morning and the
                // evening gives the same name.
                string divNameSalesAdditionalDetails = UserName + "_" + "JALTELIOPortalAuditLogDetails_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                // MapPath resolves the bare file name against the page's folder. That lets the
                // popup script open the file by the same relative name.
                string exportFilePathSalesAdditionalDetails = Server.MapPath(divNameSalesAdditionalDetails);
                // An existing file is deleted first because AppendText would otherwise add to its
                // end.
                if (File.Exists(exportFilePathSalesAdditionalDetails))
                {
                    File.Delete(exportFilePathSalesAdditionalDetails);
                }
                StringWriter stringWriterSalesAdditionalDetails = new StringWriter();
                HtmlTextWriter htmlTextWriterSalesAdditionalDetails = new HtmlTextWriter(stringWriterSalesAdditionalDetails);

                StreamWriter sw;
                string str = string.Empty;
                // The criteria line lists the period, the user and the action only when each is
                // filled in. Its parts are appended in that order.
                if (!string.IsNullOrEmpty(txtFromMonth.Text) && !string.IsNullOrEmpty(txtToMonth.Text))
                {
                    str = "Period : " + txtFromMonth.Text + " to " + txtToMonth.Text;
                }
                if (!string.IsNullOrEmpty(txt_User.Text) && !string.IsNullOrEmpty(hdfUserid.ToString()))
                {
                    str = str + " User: " + txt_User.Text; ;
                }
                if (ddlOption.SelectedIndex > 0)
                {
                    str = str + " Action: " + ddlOption.SelectedValue; ;
                }
                // The report title, criteria line and cached DataSet go to the shared exporter,
                // whose returned text becomes the whole file content.
                string TxtColumnSalesAdditionalDetails = exp.Export_Master_Excel("", "JALTELIO Portal Audit Log Details", "", "", str,
                                    (DataSet)Session["ds"], true, true);
                sw = File.AppendText(exportFilePathSalesAdditionalDetails);
                sw.WriteLine(TxtColumnSalesAdditionalDetails);
                sw.Close();
                string popupScriptSalesAdditionalDetails = "<script language=JavaScript>" +
                      "window.open('" + divNameSalesAdditionalDetails + "','JALTELIOPortalAuditLogDetails' ," +
                "'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                #endregion
                // The fixed key "clientScript" makes sure the popup script is registered at most
                // once per response.
                if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScriptSalesAdditionalDetails);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("JALTELIOPortalAuditLogDetails.aspx.cs :btnExportToExcel_Click()", ex.ToString());
        }
    }

    #endregion btnExportToExcel_Click

    #region "fetchExcelCss()"
    /// <summary>
    /// Wraps each session style value in double quotes, ready to be placed inside an HTML
    /// attribute. A missing session value gives two quote marks with nothing between them.
    /// </summary>
    private void fetchExcelCss()
    {
        /*-----------definition for Excel variables -----------*/
        excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
    }
    #endregion

    /// <summary>
    /// Tries int first and then double, so "12" and "1.5" both return true. An empty string or
    /// letters return false.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        Boolean IsNum;
        int myIntNum;
        IsNum = int.TryParse(NDays, out myIntNum);
        if (!IsNum)
        {
            double myDoubleNum;
            IsNum = double.TryParse(NDays, out myDoubleNum);
        }
        return IsNum;
    }
    #endregion user defined function
    /// <summary>
    /// Scratch values for the pager handlers. They are reloaded from session on each page change.
    /// </summary>
    int Oldds;
    int PageCount;
}

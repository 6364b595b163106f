/*
 * Serves a report page that checks the signed-in user's rights, fills the distributor, brand and
 * SKU lists, and runs a stored procedure for stock and sales by batch over a date range. Page_Load
 * builds the shared ODBC connection conUrl on every request. Later handlers reuse it, and data
 * adapters open and close it on their own. A generated report is bound to a paged DataGrid and
 * kept in session under "ds" and "dsStock", so the three navigators page through the stored table
 * without querying again. The Excel button exports the stored DataSet through Excel COM interop,
 * saves it under ManualExcelsheet and opens it in a new browser window.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using Smile.net;

using Microsoft.Office.Interop.Excel;
using System.Linq;
using DataTable = System.Data.DataTable;

namespace pridaTia
{
    public partial class BatchwiseStockAndSalesReport : System.Web.UI.Page
    {
        #region Variable Declaration

        /// <summary>
        /// Shared query text reused by Page_Load, btExcel_Click and GetStockAndSalesReport;
        /// GetBrandDetails and ddlBrand_SelectedIndexChanged declare a local of the same name
        /// instead.
        /// </summary>
        string query = string.Empty;
        Export exp = new Export();
        /// <summary>
        /// Replaced with a new adapter for each query run, so it holds no state between calls.
        /// </summary>
        OdbcDataAdapter GloballyDa = new OdbcDataAdapter();
        protected string strLoginId;
        protected string strAreaId = string.Empty;
        /// <summary>
        /// A missing setting makes Convert.ToBoolean(null) return false, so failed access checks
        /// then redirect to DynamicLogin.html.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        /// <summary>
        /// Oldds and PageCount only hold copies of session values inside the navigator handlers.
        /// </summary>
        private int Oldds;
        private int PageCount;
        DataTable dtStock = new DataTable();
        protected DataSet dsCriteria;
        private OdbcConnection connection;

        /// <summary>
        /// Recreated on every request in Page_Load; each handler that runs later in the same
        /// request depends on it already existing.
        /// </summary>
        private OdbcConnection conUrl;
        private OdbcCommand cm;
        private OdbcCommand cmdUrl;
        protected string abc = string.Empty;
        /// <summary>
        /// Set in Page_Load as FirstMonth + 2; with FirstMonth at its default of 0 this gives 2.
        /// </summary>
        protected int NextMonth;
        protected int FirstMonth;
        #endregion

        #region "Page Load"
        //This Call on Page load And call The Other Private Methods For populate the data in controls

        /// <summary>
        /// ucID_Init Evnet Used For Redirect to login Page If User Not Come to Page 
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        #endregion

        #region "Page Methods"
        /// <summary>
        /// Its Check the Access Rights.If the User has right To access the Page that shows in the Page itself
        /// If the User Does Not have Permission to Access that Page Tha will automatically Re-direct
        /// to Menu Page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Stays true if the check below throws; that case is handled by the redirect in the
            // catch block instead.
            bool hasAccess = true;
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string PageName = System.Web.HttpContext.Current.Request.FilePath;

                if (conUrl.State == ConnectionState.Closed)
                    conUrl.Open();

                query = string.Empty;
                // Returns a row only when the user has a rights entry for the first CONTROLMASTER
                // record whose Url equals this page's path.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // The page's path has every slash removed, for example "/app/page.aspx" becomes
                // "apppage.aspx". The stored Url must match that form exactly.
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = PageName.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = PageName.Replace("/", "");
                // Access is granted when the user has a rights row, or when the page has no
                // CONTROLMASTER record at all. For example, an unregistered page makes cmdUrl
                // return null, so access is granted. A registered page with no rights row for this
                // user fails both tests and sets hasAccess to false.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "User have access rights");
                else
                {
                    hasAccess = false;
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "User do not have access rights");

                }
                conUrl.Close();

                exp.WriteToLog("BatchwiseStockAndSalesReport.aspx.cs :Page Load ", "");

            }
            catch (Exception ExecLoad)
            {

                // Any failure during the check, such as a database error, sends the user to the
                // login page chosen by IsOktaLogin.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("BatchwiseStockAndSalesReport.aspx.cs :Page Load ", ExecLoad.ToString());
            }

            // Redirect with true ends the response, so a denied user never reaches the list
            // filling below.
            if (!hasAccess)
            {
                Response.Redirect("Menu.aspx", true);
                return;
            }

            strLoginId = (string)Session["LoginId"];
            strAreaId = (string)Session["UserAreaID"];

            try
            {

                connection = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                connection.ConnectionTimeout = 0;
                connection.Open();
                connection.Close();
                NextMonth = FirstMonth + 2;

                // The lists are filled only on the first request, not on postbacks.
                if (!Page.IsPostBack)
                {
                    // Calling Methods
                    query = "";
                    // A distributor is shown when its area's AreaParentId contains, as a substring
                    // through LIKE, any area id mapped to the user in UserAreaMapping.
                    query = "select distinct DistributorId,Distributor from pDistributor where areaid in (SELECT AreaId FROM AreaParentList ,(select userareaid from UserAreaMapping where UserId =?)" +
                            " as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
                    // conUrl was closed after the access check; Fill opens it for the query and
                    // closes it again.
                    cm = new OdbcCommand(query, conUrl);
                    cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                    
                    GloballyDa = new OdbcDataAdapter(cm);
                    dsCriteria = new DataSet();
                    GloballyDa.Fill(dsCriteria);
                    ddlDistributor.Items.Insert(0, new ListItem("Select Distributor", ""));
                    ddlDistributor.DataTextField = "Distributor";
                    ddlDistributor.DataValueField = "DistributorId";
                    ddlDistributor.DataSource = dsCriteria;
                    ddlDistributor.DataBind();
                    ddlDistributor.Items.Insert(0, new ListItem("Select Distributor", ""));
                    GetBrandDetails();

                    // Session "RowCount" sets the grid page size. A missing or non-positive value
                    // (Convert.ToInt32(null) gives 0) turns paging off.
                    int iRowCnt = Convert.ToInt32(Session["RowCount"]);
                    if (iRowCnt > 0)
                    {
                        dgDistItemOpeningStock.AllowPaging = true;
                        dgDistItemOpeningStock.PageSize = iRowCnt;
                    }
                    else
                    {
                        dgDistItemOpeningStock.AllowPaging = false;
                    }
                    // The navigators stay hidden until a report has been generated.
                    navigatorsetting(false);
                }
            }
            catch (Exception Exec)
            {
                exp.WriteToLog("BatchwiseStockAndSalesReport.aspx.cs :Page_Load ", Exec.ToString());
            }
        }

        /// <summary>
        /// Hooks up the navigator and Load handlers before the base initialisation runs, so
        /// Page_Load fires through the Load event.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }
        private void InitializeComponent()
        {
            this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
            this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
            this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        #region "Method"
        /// <summary>
        /// This Method For Bind the brand based on the Criteria
        /// </summary>
        private void GetBrandDetails()
        {
            string query = string.Empty;
            try
            {
                // Lists every distinct brand in PITEM; the choice of distributor does not filter
                // it.
                query = "select distinct BrandId,Brand from PITEM order by Brand";

                cm = new OdbcCommand(query, conUrl);
                GloballyDa = new OdbcDataAdapter(cm);
                DataSet dsNew = new DataSet();
                GloballyDa.Fill(dsNew);
                ddlBrand.DataSource = dsNew;
                ddlBrand.Items.Insert(0, new ListItem("Select Brand", ""));
                ddlBrand.DataTextField = "Brand";
                ddlBrand.DataValueField = "BrandId";
                ddlBrand.DataBind();
                ddlBrand.Items.Insert(0, new ListItem("Select Brand", ""));

            }

            catch (Exception Ex)
            {
                exp.WriteToLog("BatchwiseStockAndSalesReport.aspx.cs:In GetBrandDetails() Function", (Ex.InnerException ?? Ex).Message.ToString());
            }
        }


        /// <summary>
        /// Rebuilds the SKU list for the chosen brand using the conUrl connection opened in this
        /// request's Page_Load. With no brand chosen, the list holds only the "Select SKU"
        /// placeholder. When the brand has no items, the list is not rebound and keeps its earlier
        /// entries.
        /// </summary>
        protected void ddlBrand_SelectedIndexChanged(object sender, EventArgs e)
        {
            string query = string.Empty;
            string SkuTextValue = string.Empty;
            try
            {

                SkuTextValue = ddlBrand.SelectedValue;

                if (SkuTextValue == "")
                {
                    // Binding an empty string yields no items, which clears the list before the
                    // placeholder is added.
                    ddlSku.DataSource = "";
                    ddlSku.DataTextField = "Item";
                    ddlSku.DataValueField = "ItemId";
                    ddlSku.DataBind();
                    ddlSku.Items.Insert(0, new ListItem("Select SKU", ""));
                }
                else
                {
                    query = "Select ItemId, Item from PItem where BrandId=?";

                    cm = new OdbcCommand(query, conUrl);
                    cm.Parameters.Add(new OdbcParameter("BrandId", OdbcType.VarChar)).Value = ddlBrand.SelectedValue;

                    GloballyDa = new OdbcDataAdapter(cm);
                    DataSet dsNew = new DataSet();
                    GloballyDa.Fill(dsNew);
                    ddlSku.DataSource = dsNew;
                    if ((dsNew.Tables.Count > 0) && (dsNew.Tables[0].Rows.Count > 0))
                    {
                        ddlSku.DataTextField = "Item";
                        ddlSku.DataValueField = "ItemId";
                        ddlSku.DataBind();
                        ddlSku.Items.Insert(0, new ListItem("Select SKU", ""));
                    }
                }

            }
            catch (Exception Ex)
            {
                exp.WriteToLog("BatchwiseStockAndSalesReport.aspx.cs:In GetBrandDetails() Function", (Ex.InnerException ?? Ex).Message.ToString());
            }
        }

        /// <summary>
        /// To bind the stock DataGrid with the report data
        /// </summary>
        private void BindData()
        {
            // Validates the dates, runs the report and either binds the grid or shows the no-data
            // state; any exception is logged and the page stays as it was.
            try
            {
                lblErrorMsg.Text = "";

                // Validate From Date
                if (string.IsNullOrEmpty(txtFromdt.Text))
                {
                    lblErrorMsg.Text = "From date is required.";
                    return;
                }

                navigatorsetting(true);

                string distributor = GetSelectedValueOrNull(ddlDistributor);
                string brand = GetSelectedValueOrNull(ddlBrand);
                string sku = GetSelectedValueOrNull(ddlSku);

                // Unselected lists arrive as the text "null", which GetStockAndSalesReport turns
                // into DBNull.
                DataSet dSet = GetStockAndSalesReport(distributor, brand, sku, txtFromdt.Text, txtTodt.Text);

                if (dSet == null || dSet.Tables.Count == 0 || dSet.Tables[0].Rows.Count == 0)
                {
                    HandleNoDataFound();
                }
                else
                {

                    // Cleared here and set again in BindGridWithData together with "ds".
                    Session["dsStock"] = null;

                    BindGridWithData(dSet);
                }
            }
            catch (Exception bindData_Ex)
            {
                exp.WriteToLog("BatchwiseStockAndSalesReport.aspx.cs :BindData", bindData_Ex.ToString());
            }
        }



        /// <summary>
        /// To bind the stock DataGrid from the session data
        /// </summary>
        private void BindGrid()
        {

            // Pages from the table stored by BindGridWithData, so changing pages never queries the
            // database again.
            dtStock = (DataTable)Session["dsStock"];
            dgDistItemOpeningStock.DataSource = dtStock;
            dgDistItemOpeningStock.DataBind();

        }

        /// <summary>
        /// Hide and View Data Grid Navigator Contols
        /// </summary>
        /// <param name="Value"></param>

        public void navigatorsetting(bool Value)
        {
            DataGridNavigator1.Visible = Value;
            DataGridNavigator2.Visible = Value;
            DataGridNavigator3.Visible = Value;
        }

        /// <summary>
        /// DataGridNavigator1_Command function for pageIndexchange 
        /// </summary>

        private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            // The navigator passes the target page index as its command argument, and the grid
            // shows that page after rebinding.
            dgDistItemOpeningStock.CurrentPageIndex = (int)e.CommandArgument;
            Session["PgIndex"] = dgDistItemOpeningStock.CurrentPageIndex;
            this.BindGrid();
            Session["PgCount"] = dgDistItemOpeningStock.PageCount;
            Session["OldDataSet"] = dgDistItemOpeningStock.Items.Count; // Here Count the After PageChange the Grid Count
            PageCount = Convert.ToInt32(Session["PgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Session "Pages" is the page count times the rows shown on the current page. For
            // example, 4 pages with 25 rows on the page give 100, while a short last page of 7
            // rows gives 28.
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("DataGridNavigator1_Command", "");
        }

        /// <summary>
        /// DataGridNavigator3_Command function for pageIndexchange 
        /// </summary>

        private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            // Same paging steps as DataGridNavigator1_Command, for the third navigator.
            dgDistItemOpeningStock.CurrentPageIndex = (int)e.CommandArgument;
            Session["PgIndex"] = dgDistItemOpeningStock.CurrentPageIndex;
            this.BindGrid();
            Session["PgCount"] = dgDistItemOpeningStock.PageCount;
            Session["OldDataSet"] = dgDistItemOpeningStock.Items.Count; // So Count the After PageChange the Grid Count
            PageCount = Convert.ToInt32(Session["PgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("DataGridNavigator3_Command", "");
        }
        /// <summary>
        /// DataGridNavigator2_Command function for pageIndexchange 
        /// </summary>

        private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            // Same paging steps as DataGridNavigator1_Command, for the second navigator.
            dgDistItemOpeningStock.CurrentPageIndex = (int)e.CommandArgument;
            Session["PgIndex"] = dgDistItemOpeningStock.CurrentPageIndex;
            this.BindGrid();
            Session["PgCount"] = dgDistItemOpeningStock.PageCount;
            Session["OldDataSet"] = dgDistItemOpeningStock.Items.Count; // So Count the After PageChange the Grid Count
            PageCount = Convert.ToInt32(Session["PgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("DataGridNavigator2_Command", "");
        }

        #endregion


        /// <summary>
        /// Almost Same As The Date Wise Value you Can Check in BindData Function
        /// Here After View You Can Download to Excel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        protected void btnGenerate_Click(object sender, EventArgs e)
        {
            // Both dates are required; the error label names the first one that is missing.
            if (txtFromdt.Text == "")
            {
                lblErrorMsg.Text = "Select FromDate";
                return;
            }
            if (txtTodt.Text == "")
            {
                lblErrorMsg.Text = "Select ToDate";
                return;
            }
            else
            {
                lblErrorMsg.Text = "";
            }
            // Each new report starts on the first page; BindGridWithData reads this value.
            Session["PgIndex"] = 0;
            this.BindData();
        }
        /// <summary>
        /// Download to excel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btExcel_Click(object sender, EventArgs e)
        {
            // Progress markers are written to the log so a failed export can be traced step by
            // step.
            exp.WriteToLog("Line No", "373");
            string FileName = string.Empty;
            string FilePath = string.Empty;
            string ExtType = string.Empty;
            query = string.Empty;

            bool IsExcel = false;
            string title = "Batch Wise Stock and Sales Report";
            exp.WriteToLog("Line No", "380");
            try
            {
                // A missing IsExcel session value counts as false, and no export is made.
                IsExcel = Convert.ToBoolean(Session["IsExcel"]);
                string urlall2 = string.Empty;
                string strFile2 = string.Empty;
                if (IsExcel == true)
                {
                    exp.WriteToLog("Line No", "391");
                    // The file extension comes from the Settings row whose id is "FileExtension".
                    query = "select Name from Settings where id=?";
                    cm = new OdbcCommand(query, conUrl);
                    cm.Parameters.Add(new OdbcParameter("id", OdbcType.NVarChar)).Value = "FileExtension";
                    if (conUrl.State == ConnectionState.Closed)
                        conUrl.Open();
                    ExtType = Convert.ToString(cm.ExecuteScalar());
                    conUrl.Close();

                    exp.WriteToLog("Line No", "401");
                    // The file name joins the session user name, a fixed tag and a timestamp with
                    // an abbreviated month and a 12-hour hour, then the configured extension.
                    FileName = Session["UserName"] + "_BatchwiseStockNSales_" + DateTime.Now.ToString("yyyyMMMddhhmmss") + "." + ExtType;
                    string subPath = Server.MapPath("~/ManualExcelsheet");

                    FilePath = System.IO.Path.Combine(subPath, FileName);

                    // A file with the same name is deleted first, so the new workbook replaces it.
                    if (System.IO.File.Exists(FilePath))
                    {
                        System.IO.File.Delete(FilePath);
                    }
                    // Relative URL that the browser opens once the file exists.
                    urlall2 = "ManualExcelsheet/" + FileName;
                    exp.WriteToLog("Line No", "412");

                    // DateFormatType: use "dd-MMM-yyyy HH:mm:ss" (default) if not specified


                    /* step 1*/
                    DataSet ExceldataSet = (DataSet)Session["ds"]; // Dataset which you want to export

                    /*step 2*/
                    ExcelReportParameters parameters = new ExcelReportParameters
                    {
                        DataSet = ExceldataSet,
                        FilePath = FilePath,
                        CompanyName = (string)Session["CompName"],
                        ReportTitle = title,
                        Control = "",
                        WorkCenter = "",
                        Criteria = strFile2,
                        IncludeColumnHeader = true,
                        IncludeSrNo = true,
                        DateFormatType = string.Empty
                    };

                    // Exports Session "ds" as stored by BindGridWithData. If no report was
                    // generated, that DataSet is null and the method logs it and returns without
                    // writing a file.
                    GenerateExcelUsingExcelObject(parameters);

                    exp.WriteToLog("Line No", "414");

                    // Opens the saved file in a new window once the page loads. The key
                    // "clientScript" allows only one such script per response.
                    string urlall = "<script language=JavaScript>window.open('" + urlall2 + "','AuditLog','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", urlall);
                    }
                }
            }
            catch (OdbcException OdbcInsExec)
            {
                exp.WriteToLog("btnExportExcel_Click()", OdbcInsExec.ToString());
            }
        }
        /// <summary>
        /// Carries every input of GenerateExcelUsingExcelObject. CompanyName, ReportTitle, Control,
        /// WorkCenter and Criteria become the six header rows together with a generated timestamp.
        /// </summary>
        public class ExcelReportParameters
        {
            public DataSet DataSet { get; set; }
            public string FilePath { get; set; }
            public string CompanyName { get; set; }
            public string ReportTitle { get; set; }
            public string Control { get; set; }
            public string WorkCenter { get; set; }
            public string Criteria { get; set; }
            public bool IncludeColumnHeader { get; set; }
            public bool IncludeSrNo { get; set; }
            public string DateFormatType { get; set; }  // e.g. "dd-MMM-yyyy HH:mm:ss" or "yyyy-MM-dd"
        }

        /// <summary>
        /// Only the first table of the DataSet is exported. The sheet gets header lines in rows 1
        /// to 6, column names in row 7 and data from row 8 on. The finally block always closes and
        /// saves the workbook to FilePath, even after a failure.
        /// </summary>
        public void GenerateExcelUsingExcelObject(ExcelReportParameters parameters)
        {
            exp.WriteToLog("Info:", "Excel Download function Start");

            if (parameters.DataSet == null || parameters.DataSet.Tables.Count == 0)
            {
                exp.WriteToLog("Error:", "Empty dataset provided.");
                return;
            }

            Application excelApp = null;
            Workbook workbook = null;
            Worksheet worksheet = null;

            try
            {
                // 1. Initialize Excel Application
                excelApp = new Microsoft.Office.Interop.Excel.ApplicationClass { SheetsInNewWorkbook = 1 };
                // A single blank workbook whose first sheet receives everything written below.
                workbook = excelApp.Workbooks.Add(Type.Missing);
                worksheet = (Worksheet)workbook.Worksheets[1];

                DataTable dataTable = parameters.DataSet.Tables[0];

                // 2. Write Report Headers (Company Name, Title, Date, etc.)
                string[] reportDetails = new string[6]
                {
                parameters.CompanyName,
                parameters.ReportTitle,
                "Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"),
                parameters.Control,
                parameters.WorkCenter,
                parameters.Criteria
                };

                // Writes one line per array entry, so empty Control, WorkCenter and Criteria
                // values leave rows 4 to 6 blank.
                WriteReportHeader(worksheet, reportDetails, dataTable);

                // 3. Fill Data Rows with formatting
                FillDataRows(dataTable, worksheet, parameters.DateFormatType);

                // 4. Write Column Headers
                if (parameters.IncludeColumnHeader)
                {
                    WriteColumnHeaders(worksheet, dataTable);
                }

                // 5. Final Formatting (Text format, AutoFit columns)
                FormatFinalWorksheet(worksheet, rowCount: dataTable.Rows.Count);

                exp.WriteToLog("Info:", "Excel downloaded successfully.");
            }
            catch (Exception ex)
            {
                exp.WriteToLog("Error:", "Excel download failed:" + ex);
            }
            finally
            {
                // 6. Cleanup Excel Objects
                CleanUpExcelResources(workbook, excelApp, worksheet, parameters.FilePath);
            }

        }

        #region Helper Methods for GenerateExcelUsingExcelObject

        /// <summary>
        /// Each header row is merged across as many columns as the data has, keeping the text above
        /// the full width of the table.
        /// </summary>
        private static void WriteReportHeader(Worksheet worksheet, string[] reportDetails, DataTable dataTable)
        {
            int totalColumns = dataTable.Columns.Count;

            for (int i = 0; i < reportDetails.Length; i++)
            {
                Range headerRange = worksheet.get_Range(
                    (Range)worksheet.Cells[i + 1, 1],
                    (Range)worksheet.Cells[i + 1, totalColumns]);

                headerRange.Merge(true);
                headerRange.Value2 = reportDetails[i];
                headerRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Chocolate);
            }
        }


        /// <summary>
        /// Builds all values in a 2-D array and assigns it to the range in one call rather than
        /// cell by cell. For example, 10 rows by 3 columns fill A8 to C17, since the last row is
        /// rowCount + 7.
        /// </summary>
        private static void FillDataRows(DataTable dataTable, Worksheet worksheet, string dateFormatType)
        {
            int rowCount = dataTable.Rows.Count;
            int colCount = dataTable.Columns.Count;

            object[,] values = new object[rowCount, colCount];

            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < colCount; j++)
                {
                    // A DBNull cell gives an empty string through ToString, so it is written as
                    // blank text.
                    string cellValue = dataTable.Rows[i][j]?.ToString() ?? string.Empty;

                    values[i, j] = FormatCellValue(cellValue, dateFormatType);
                }
            }

            Range dataRange = worksheet.get_Range(
                (Range)worksheet.Cells[8, 1],
                (Range)worksheet.Cells[rowCount + 7, colCount]);

            dataRange.Value2 = values;
        }

        /// <summary>
        /// Numbers are tried first and rounded to three decimals, so "12.34567" becomes 12.346;
        /// anything that parses as a number is never treated as a date. Dates are reformatted with
        /// dateFormatType or the default pattern, and all else stays as text. Parsing uses the
        /// server's current culture.
        /// </summary>
        private static object FormatCellValue(string cellValue, string dateFormatType)
        {
            double numericValue;
            DateTime dateValue;

            if (double.TryParse(cellValue, out numericValue))
            {
                return Math.Round(numericValue, 3);
            }
            else if (DateTime.TryParse(cellValue, out dateValue))
            {
                return !string.IsNullOrEmpty(dateFormatType)
                    ? dateValue.ToString(dateFormatType)
                    : dateValue.ToString("dd-MMM-yyyy HH:mm:ss");
            }
            else
            {
                return cellValue; // Default as string
            }
        }

        /// <summary>
        /// Row 7 sits between the six header rows and the data that starts at row 8; the cells get
        /// bold text and a light cyan fill.
        /// </summary>
        private static void WriteColumnHeaders(Worksheet worksheet, DataTable dataTable)
        {
            int colCount = dataTable.Columns.Count;

            Range columnHeaderRange = worksheet.get_Range(
                (Range)worksheet.Cells[7, 1],
                (Range)worksheet.Cells[7, colCount]);

            columnHeaderRange.Value2 = dataTable.Columns.Cast<DataColumn>()
                                                        .Select(col => col.ColumnName)
                                                        .ToArray();

            columnHeaderRange.Font.Bold = true;
            columnHeaderRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightCyan);
        }

        /// <summary>
        /// Applies the text format "@" after the values are written. It spans rows 1 to rowCount +
        /// 8, one row past the last data row, and the columns of the used range. For example, 10
        /// data rows cover rows 1 to 18.
        /// </summary>
        private static void FormatFinalWorksheet(Worksheet worksheet, int rowCount)
        {
            // Apply text format to all data
            worksheet.get_Range(
                (Range)worksheet.Cells[1, 1],
                (Range)worksheet.Cells[rowCount + 8, worksheet.UsedRange.Columns.Count])
                .NumberFormat = "@";

            // Auto-fit columns
            worksheet.Columns.AutoFit();
        }

        /// <summary>
        /// Closing with true saves the workbook to filePath, so this is where the export file is
        /// actually written. The COM objects are released only after the workbook is closed and
        /// Excel has quit.
        /// </summary>
        private void CleanUpExcelResources(Workbook workbook, Application excelApp, Worksheet worksheet, string filePath)
        {
            if (workbook != null)
            {
                // Save changes and close
                workbook.Close(true, filePath, Type.Missing);
            }

            if (excelApp != null)
            {
                // Closes any remaining workbooks before Quit.
                excelApp.Workbooks.Close();
                excelApp.Quit();
            }

            // Release COM objects properly
            releaseObject(workbook);
            releaseObject(worksheet);
            releaseObject(excelApp);

            exp.WriteToLog("Info:", "Excel resources released.");
        }

        /// <summary>
        /// A release failure is logged rather than thrown, so the other objects are still released
        /// and the cleanup log line is written.
        /// </summary>
        private void releaseObject(object obj)
        {
            try
            {
                if (obj != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("Error:", "Excel object not released: " + ex);
            }
        }

        #endregion


        #region Helper Methods

        /// <summary>
        /// Returns the text "null" as a marker for "no selection" because the placeholder items
        /// carry an empty value.
        /// </summary>
        private static string GetSelectedValueOrNull(DropDownList ddl)
        {
            return string.IsNullOrEmpty(ddl.SelectedValue) ? "null" : ddl.SelectedValue;
        }

        /// <summary>
        /// Runs PrBatchwiseStockandSalesReport with the user, the optional filters and the date
        /// texts, and returns every result set it produces.
        /// </summary>
        private DataSet GetStockAndSalesReport(string distributor, string brand, string sku, string fromDate, string toDate)
        {
            query = "EXEC PrBatchwiseStockandSalesReport ?,?,?,?,?,?";

            // The command is also stored in the shared field cm.
            using (OdbcCommand cmd = cm = new OdbcCommand(query, conUrl))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                // ODBC binds "?" markers by position, so these six parameters must stay in this
                // order to match the call text; their names play no part in binding.
                cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                // Both a missing selection and a selected value that is literally "null" are sent
                // as DBNull.
                cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = (distributor != "null") ? distributor : (object)DBNull.Value;
                cmd.Parameters.Add(new OdbcParameter("BrandId", OdbcType.VarChar)).Value = (brand != "null") ? brand : (object)DBNull.Value;
                cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = (sku != "null") ? sku : (object)DBNull.Value;
                // Dates are passed as the raw textbox text.
                cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.NVarChar)).Value = fromDate;
                cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.NVarChar)).Value = toDate;

                using (OdbcDataAdapter adapter = new OdbcDataAdapter(cmd))
                {
                    DataSet dSet = new DataSet();
                    adapter.Fill(dSet);
                    return dSet;
                }
            }
        }

        /// <summary>
        /// Hides the grid and navigators and disables export, so the Excel button cannot run on an
        /// empty result.
        /// </summary>
        private void HandleNoDataFound()
        {
            dgDistItemOpeningStock.Visible = false;
            lblErrorMsg.Text = "No data Found!";
            navigatorsetting(false);
            btExcel.Enabled = false;
        }

        /// <summary>
        /// Stores the result for paging and export, then shows the grid, the navigators and the
        /// Excel button.
        /// </summary>
        private void BindGridWithData(DataSet dSet)
        {
            int rowCount = dSet.Tables[0].Rows.Count;
            int pageIndex = (Session["PgIndex"] != null) ? Convert.ToInt32(Session["PgIndex"]) : 0;

            // When the row count is a multiple of 10 and the saved page index is above 0, the page
            // index steps back by one. For example, 30 rows with a saved index of 3 show index 2,
            // while 25 rows with index 3 keep 3.
            dgDistItemOpeningStock.CurrentPageIndex = (rowCount % 10 == 0 && rowCount > 0 && pageIndex > 0) ? pageIndex - 1 : pageIndex;

            // "ds" keeps the whole DataSet for btExcel_Click, and "dsStock" keeps the first table
            // for BindGrid.
            Session["ds"] = dSet;
            Session["dsStock"] = dSet.Tables[0];

            dgDistItemOpeningStock.DataSource = dSet.Tables[0];
            dgDistItemOpeningStock.DataBind();
            
            dgDistItemOpeningStock.Visible = true;
            btExcel.Enabled = true;
            navigatorsetting(true);
        }

        #endregion
    }
}

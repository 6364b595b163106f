/*
 * Builds a batch-wise stock and sales report for a chosen distributor, brand, SKU and date range.
 * On the first request Page_Load fills the distributor and brand lists, and choosing a brand fills
 * the SKU list. The Generate button checks the dates, then BindData runs a stored procedure and
 * keeps the result in session, the DataSet as "ds" and its first table as "dsStock". The three
 * grid navigators and the Excel button read those session values back instead of querying again,
 * so a report must be generated before paging or export work. The export writes the DataSet into a
 * workbook file through Excel automation and opens it in a popup window.
 */
using System;
using System.Data;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class BatchwiseStockAndSalesReport : System.Web.UI.Page
{
    OdbcConnection con;
    string query = "";
    /// <summary>
    /// Holds the distributor list returned for the first page load.
    /// </summary>
    DataSet dsCriteria = new DataSet();
    GenClass genObj = new GenClass();
    String strLoginId = "", strAreaId = "";
    Export exp = new Export();
    int NextMonth, FirstMonth;
    string connection;
    /// <summary>
    /// Oldds and PageCount are set from session values in each navigator handler, and their product
    /// is stored as Session["Pages"].
    /// </summary>
    int Oldds;
    int PageCount;
    protected void Page_Load(object sender, EventArgs e)
    {
        // The login id scopes the distributor query below to the areas mapped to this user.
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        OdbcConnection connect = null;
        try
        {
            connect = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            connect = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // A timeout of 0 makes the ODBC open wait without limit.
            connect.ConnectionTimeout = 0;
            connect.Open();
            NextMonth = FirstMonth + 2;
            // The lists are filled only on the first request, because on postback the controls
            // keep their items through view state.
            if (!Page.IsPostBack)
            {
                query = "";
                //This is for Distributor list
                query = "select distinct DistributorId,Distributor from pDistributor where areaid in (SELECT AreaId FROM AreaParentList ,(select userareaid from UserAreaMapping where UserId ='" + (strLoginId ?? string.Empty).Replace("'", "''") + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.Items.Insert(0, new ListItem("Select Distributor", ""));
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataSource = dsCriteria;
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, new ListItem("Select Distributor", ""));


                // Only brands are loaded here, and the SKU list stays empty until a brand is
                // picked.
                GetBrandDetails();



                int fetchdatabind;
                // Convert.ToInt32 turns a missing session value into 0, which turns grid paging
                // off. A value of 25, for example, shows 25 rows per page.
                fetchdatabind = Convert.ToInt32(Session["RowCount"]);
                if (fetchdatabind > 0)
                {
                    dgDistItemOpeningStock.AllowPaging = true;
                    dgDistItemOpeningStock.PageSize = fetchdatabind;
                }
                else
                {
                    dgDistItemOpeningStock.AllowPaging = false;
                }
                // The navigators stay hidden until a report with rows has been bound.
                navigatorsetting(false);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and not rethrown, so the page still renders with whatever was
            // bound before the failure.
            exp.WriteToLog("BatchwiseStockAndSalesReport.aspx.cs :Page_Load ", ex.ToString());

        }
        finally
        {
            if (connect != null) connect.Close();
        }

    }

    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        DataGridNavigator2.Command += new CommandEventHandler(DataGridNavigator2_Command);
        DataGridNavigator1.Command += new CommandEventHandler(DataGridNavigator1_Command);
        DataGridNavigator3.Command += new CommandEventHandler(DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    private void GetBrandDetails()
    {
        string strsql = string.Empty;
        DataSet ds;
        try
        {
            // Brands come from all items, with no area or distributor filter.
            strsql = "select distinct BrandId,Brand from PITEM order by Brand";
            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strsql);
            ddlBrand.DataSource = ds;
            ddlBrand.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select Brand", ""));
            ddlBrand.DataTextField = "Brand";
            ddlBrand.DataValueField = "BrandId";
            ddlBrand.DataBind();
            ddlBrand.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select Brand", ""));
        }
        catch (Exception ex)
        {
            exp.WriteToLog("BatchwiseStockAndSalesReport.aspx.cs:In GetBrandDetails() Function", (ex.InnerException ?? ex).Message.ToString());
        }
    }

    protected void ddlBrand_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strsql = string.Empty;
        string Productvalue = string.Empty;
        try
        {
            Productvalue = ddlBrand.SelectedValue;
            // An empty value means the "Select Brand" placeholder was chosen, so the SKU list is
            // reset to its own placeholder.
            if (Productvalue == "")
            {
                ddlSku.DataSource = "";
                ddlSku.DataTextField = "Item";
                ddlSku.DataValueField = "ItemId";
                ddlSku.DataBind();
                ddlSku.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select SKU", ""));

            }
            else
            {
                // Apostrophes in the brand id are doubled so the value stays inside the SQL
                // literal.
                strsql = "Select ItemId, Item from PItem where BrandId='" + ddlBrand.SelectedValue.Replace("'", "''") + "'";
                DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strsql);
                ddlSku.DataSource = ds;
                // The SKU list is bound only when the brand has at least one item row.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    ddlSku.DataTextField = "Item";
                    ddlSku.DataValueField = "ItemId";
                    ddlSku.DataBind();
                    ddlSku.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select SKU", ""));
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("BatchwiseStockAndSalesReport.aspx.cs:In GetBrandDetails() Function", (ex.InnerException ?? ex).Message.ToString());
        }
    }

    /// <summary>
    /// Runs the report procedure with the current filters, then shows the first or a saved page of
    /// results and caches them for paging and export.
    /// </summary>
    private void BindData()
    {
        try
        {
            string id = ddlDistributor.SelectedValue.ToString();

            string brand = ddlBrand.SelectedValue.ToString();
            string sku = ddlSku.SelectedValue.ToString();
            // Returns without doing anything when no from-date is given. btnGenerate_Click already
            // checks both dates before calling here.
            if (txtFromdt.Text != "")
            {

                lblErrorMsg.Text = "";
                navigatorsetting(true);
                DataSet ds = new DataSet();

                // ODBC binds "?" markers by position, so the five parameters must be added in this
                // order, and their names are not used for matching.
                OdbcDataAdapter da = new OdbcDataAdapter("EXEC Pr_BatchwiseStockandSalesReport ?, ?, ?, ?, ?", ConfigurationSettings.AppSettings["ConnectionString"]);
                // An empty selection, such as a placeholder item, is sent as SQL NULL and not as
                // an empty string.
                da.SelectCommand.Parameters.AddWithValue("@DistributorId", string.IsNullOrEmpty(id) ? (object)DBNull.Value : id);
                da.SelectCommand.Parameters.AddWithValue("@BrandId", string.IsNullOrEmpty(brand) ? (object)DBNull.Value : brand);
                da.SelectCommand.Parameters.AddWithValue("@ItemId", string.IsNullOrEmpty(sku) ? (object)DBNull.Value : sku);
                // Both dates are passed as the raw text from the text boxes.
                da.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromdt.Text);
                da.SelectCommand.Parameters.AddWithValue("@ToDate", txtTodt.Text);
                Session["PgIndex"] = null;
                // A CommandTimeout of 0 lets the procedure run without a time limit.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds);
                dgDistItemOpeningStock.DataSource = ds.Tables[0];
                // The whole DataSet is kept for btExcel_Click, while Session["dsStock"] below
                // keeps only the table used for paging.
                Session["ds"] = ds;
                // Export is enabled after any successful query, even one that returns no rows.
                btExcel.Enabled = true;
                int RecCount = ds.Tables[0].Rows.Count;
                int pgindex = 0;
                if (RecCount == 0)
                {
                    dgDistItemOpeningStock.Visible = false;
                    lblErrorMsg.Text = "No data Found !..";
                    navigatorsetting(false);
                }
                else
                {
                    navigatorsetting(true);
                    dgDistItemOpeningStock.Visible = true;

                    if (Session["PgIndex"] != null)
                    {
                        pgindex = int.Parse(Session["PgIndex"].ToString());
                    }

                    // Steps back one page when the row count is a multiple of 10. For example, 30
                    // rows with a saved index of 3 give page index 2, while 25 rows with index 2
                    // keep page index 2.
                    if ((RecCount % 10) == 0 && RecCount > 0 && pgindex > 0)
                    {
                        dgDistItemOpeningStock.CurrentPageIndex = pgindex - 1;
                    }
                    else
                    {
                        dgDistItemOpeningStock.CurrentPageIndex = pgindex;
                    }
                    Session["dsStock"] = ds.Tables[0];
                    dgDistItemOpeningStock.DataSource = (DataTable)ds.Tables[0];
                    dgDistItemOpeningStock.DataBind();
                }

            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("BatchwiseStockAndSalesReport.aspx.cs :Page_Load ", ex.ToString());

        }
    }

    /// <summary>
    /// Rebinds the grid from the cached table without querying again, so it depends on an earlier
    /// BindData in the same session.
    /// </summary>
    private void BindGrid()
    {
        DataTable dt = new DataTable();
        dt = (DataTable)Session["dsStock"];
        dgDistItemOpeningStock.DataSource = dt;
        dgDistItemOpeningStock.DataBind();
    }
    /// <summary>
    /// This Function is use to show or hide the Datagridnavigator buttons
    /// </summary>
    /// <param name="Value">boolen Type </param>
    /// <returns>No Returns </returns>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }

    /// <summary>
    /// CommandArgument must be a boxed int, or the cast throws. The page index is set before
    /// BindGrid so the grid renders that page. Session["Pages"] then holds the page count times the
    /// rows on the current page, so 4 pages with 10 rows shown give 40, and a last page of 3 rows
    /// gives 12.
    /// </summary>
    private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
        dgDistItemOpeningStock.CurrentPageIndex = (int)e.CommandArgument;
        Session["PgIndex"] = dgDistItemOpeningStock.CurrentPageIndex;
        BindGrid();

        Session["PgCount"] = dgDistItemOpeningStock.PageCount;
        Session["OldDataSet"] = dgDistItemOpeningStock.Items.Count;
        PageCount = Convert.ToInt32(Session["PgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as DataGridNavigator1_Command, for the third navigator.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        dgDistItemOpeningStock.CurrentPageIndex = (int)e.CommandArgument;
        Session["PgIndex"] = dgDistItemOpeningStock.CurrentPageIndex;
        BindGrid();
        Session["PgCount"] = dgDistItemOpeningStock.PageCount;
        Session["OldDataSet"] = dgDistItemOpeningStock.Items.Count;
        PageCount = Convert.ToInt32(Session["PgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }

    /// <summary>
    /// Same steps as DataGridNavigator1_Command, for the second navigator.
    /// </summary>
    private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        dgDistItemOpeningStock.CurrentPageIndex = (int)e.CommandArgument;
        Session["PgIndex"] = dgDistItemOpeningStock.CurrentPageIndex;
        BindGrid();
        Session["PgCount"] = dgDistItemOpeningStock.PageCount;
        Session["OldDataSet"] = dgDistItemOpeningStock.Items.Count;
        PageCount = Convert.ToInt32(Session["PgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// The from-date is checked first, so only the first missing date is reported.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {

        if (txtFromdt.Text == "")
        {
            lblErrorMsg.Text = "Select FromDate";
            return;
        }
        else if (txtTodt.Text == "")
        {
            lblErrorMsg.Text = "Select ToDate";
            return;
        }
        else
        {
            lblErrorMsg.Text = "";
            BindData();

        }
    }
    protected void btExcel_Click(object sender, EventArgs e)
    {
        string strExcelGenPath = string.Empty;
        string strFilePath = string.Empty;
        string extension = string.Empty;
        bool IsExcel = false;
        string Title = "Batch Wise Stock and Sales Report";
        try
        {
            // Export runs only when Session["IsExcel"] is "true". If that session value is
            // missing, it counts as false and no export is made.
            IsExcel = Convert.ToBoolean(Session["IsExcel"]);
            string nwfilenm = string.Empty;
            string filenamepath = string.Empty;
            strExcelGenPath = string.Empty;
            string strType = string.Empty;
            if (IsExcel)
            {
                // The file extension is read from the Settings row whose id is FileExtension.
                extension = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
                // The file name joins the user name, a fixed report tag and a yyyyMMMddhhmmss
                // timestamp. A missing UserName adds nothing, so the name then starts with "_".
                strExcelGenPath = (string)Session["UserName"] + "_BatchwiseStockNSales_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + extension;
                string xlpath = Server.MapPath("~/ManualExcelsheet");
                string excelfilename = strExcelGenPath;
                strFilePath = Path.Combine(xlpath, excelfilename);
                // An existing file with the same name is deleted first so the workbook can be
                // saved to this path.
                if (File.Exists(strFilePath)) File.Delete(strFilePath);
                // This relative URL opens the file in the browser, while strFilePath is the
                // physical path on the server where it is saved.
                filenamepath = "ManualExcelsheet/" + excelfilename;
                // Exports the DataSet cached by BindData, with the company name from session and
                // blank control, WC and criteria lines.
                GenerateExcelUsingExcelObject((DataSet)Session["ds"], strFilePath, (string)Session["CompName"], Title, "", "", strType, true, true, string.Empty);
                string popupscript = "<script language=JavaScript>window.open('" + filenamepath + "','AuditLog','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The popup script is registered at most once per request, under the key
                // "clientScript".
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupscript);
                }
            }         

        }
        catch(OdbcException ex)
        {
            exp.WriteToLog("btnExportExcel_Click()",ex.ToString());
        }
    }

    /// <summary>
    /// Writes the table to a one-sheet workbook and saves it to strFilePath. Rows 1 to 6 hold the
    /// company name, title, generation time, control, WC and criteria lines, row 7 holds the column
    /// headers, and data starts at row 8. Values are collected in 2-D arrays so each block is
    /// written to the sheet in a single Value2 assignment.
    /// </summary>
    public void GenerateExcelUsingExcelObject(DataSet ds, string strFilePath, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
    {
        double myNum = 0;
        int i = 0; int j = 0; int k = 0; int ln = 0;
        bool bValue = false;
        string str = string.Empty;
        DataTable dt = ds.Tables[0];
        Excel.Application xlApp = null;
        Excel.Workbook xlWorkBook = null;
        Excel.Worksheet xlWorkSheet = null;
        object misValue = System.Reflection.Missing.Value;
        // Excel and the workbook are created before the try, so a failure while starting Excel
        // skips this method's catch and finally blocks.
        xlApp = new Excel.Application();
        xlApp.SheetsInNewWorkbook = 1;
        xlWorkBook = xlApp.Workbooks.Add(misValue);
        xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets[1];
        try
        {
            string[] values = { CName, ReportTitle, "Generated on " + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria };
            string[,] saNames = new string[values.Length + 1, 1];
            object[,] saDatas = new object[dt.Rows.Count + 1, dt.Columns.Count];
            string[,] Header = new string[1, dt.Columns.Count];
            int irowIndex = 0;
            int icolumnIndex = 0;
            for (int irow = 0; irow < values.Length; irow++)
            {
                string s = values[irow];
                saNames[irowIndex, icolumnIndex] = s;
                irowIndex += 1;
                // Each heading line is merged across the report width and filled with its text.
                // With 5 columns, the second line merges A2:E2.
                xlWorkSheet.get_Range("A" + irowIndex, xlWorkSheet.get_Range(xlWorkSheet.Cells[irowIndex, 1], xlWorkSheet.Cells[irowIndex, dt.Columns.Count])).Merge(true);
                xlWorkSheet.get_Range("A" + irowIndex, xlWorkSheet.get_Range(xlWorkSheet.Cells[irowIndex, 1], xlWorkSheet.Cells[irowIndex, dt.Columns.Count])).Value2 = s;
            }
            // All six heading rows get the same font colour.
            xlWorkSheet.get_Range("A1", xlWorkSheet.get_Range(xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[6, dt.Columns.Count])).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Chocolate);

            DateTime txtDateFrom;
            string strdate = String.Empty;

            if (dt.Rows.Count > 0)
            {
                // k counts rows, so column names go into Header only while the first row is being
                // read. With no rows, Header holds no names and the data block is one empty row.
                foreach (DataRow dr in dt.Rows)
                {
                    i = 0;
                    j = 0;
                    k++;
                    foreach (DataColumn dc in dt.Columns)
                    {
                        strdate = string.Empty;
                        if (k == 1)
                        {
                            Header[0, i] = dt.Columns[i].ColumnName;
                            i++;
                        }
                        if (!string.IsNullOrEmpty(dr[dc].ToString()))
                        {
                            str = dr[dc].ToString();
                        }
                        else
                        {
                            str = string.Empty;
                        }

                        // Any value that parses as a number is written as a number. "12.34567" is
                        // made only of digits and a dot, so it becomes the decimal 12.346. "-5.5"
                        // contains '-', so it is written as the double -5.5 without rounding, and
                        // "42" becomes 42.0.
                        if (!string.IsNullOrEmpty(str) && double.TryParse(str, out myNum))
                        {
                            bValue = str.ToCharArray().All(ch => char.IsDigit(ch) || ch == '.');

                            if (bValue && str.Contains(".")) //decimal
                            {
                                saDatas[ln, j] = Math.Round(Convert.ToDecimal(str), 3);
                            }
                            else //non decimal
                            {
                                saDatas[ln, j] = Convert.ToDouble(str);
                            }
                        }
                        else if (!string.IsNullOrEmpty(str) && DateTime.TryParse(str, out txtDateFrom))//date
                        {
                            strdate = txtDateFrom.ToString("dd-MMM-yyyy HH:mm:ss");
                            saDatas[ln, j] = strdate.ToString().Trim();
                        }
                        else if (!string.IsNullOrEmpty(str) && DateTime.TryParse(str, out txtDateFrom) && string.IsNullOrEmpty(strDateFormatType))
                        {
                            strdate = txtDateFrom.ToString("dd-MMM-yyyy HH:mm:ss");
                            saDatas[ln, j] = strdate.ToString().Trim();
                        }
                        else if (!string.IsNullOrEmpty(str) && DateTime.TryParse(str, out txtDateFrom) && !string.IsNullOrEmpty(strDateFormatType))
                        {
                            strdate = txtDateFrom.ToString(strDateFormatType);
                            saDatas[ln, j] = strdate.ToString().Trim();
                        }
                        else if (!string.IsNullOrEmpty(str))
                        {
                            saDatas[ln, j] = str.ToString().Trim();
                        }
                        else
                        {
                            saDatas[ln, j] = "";
                        }
                        j++;
                    }
                    ln++;
                }
            }
            if (isColumnHeader == true)
            {

                // Column headers go in row 7, in bold on a light cyan background, only when
                // isColumnHeader is true.
                xlWorkSheet.get_Range(xlWorkSheet.Cells[7, 1], xlWorkSheet.Cells[7, dt.Columns.Count]).Value2 = Header;
                xlWorkSheet.get_Range(xlWorkSheet.Cells[7, 1], xlWorkSheet.Cells[7, dt.Columns.Count]).Font.Bold = true;
                xlWorkSheet.get_Range(xlWorkSheet.Cells[7, 1], xlWorkSheet.Cells[7, dt.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightCyan);
            }
            // The whole used area gets the text format "@" before the data is written. With 3 data
            // rows the range runs from row 1 to row 11.
            xlWorkSheet.get_Range(xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[(dt.Rows.Count + 8), dt.Columns.Count]).NumberFormat = "@";
            // The target rows 8 to Rows.Count+8 give Rows.Count+1 rows, matching the height of
            // saDatas, whose last row stays empty.
            xlWorkSheet.get_Range(xlWorkSheet.Cells[8, 1], xlWorkSheet.Cells[(dt.Rows.Count + 8), dt.Columns.Count]).Value2 = saDatas;



            xlWorkSheet.get_Range(xlWorkSheet.Cells[8, 1], xlWorkSheet.Cells[(dt.Rows.Count + 8), dt.Columns.Count]).EntireColumn.AutoFit();

            exp.WriteToLog("", "Excel downloaded successfully");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("Excel downloaded failed", ex.ToString());
            // The row and column indexes and the value being read at the time of failure are
            // logged to help find the cell that failed.
            exp.WriteToLog("GenerateExcelUsingExcelObject()", "Error at row number=" + ln + " and column Number=" + j + " and value =" + str);
        }
        finally
        {

            // The finally block saves the workbook to strFilePath even after an error, then closes
            // all workbooks and quits Excel.
            xlWorkBook.Close(true, strFilePath, Type.Missing);

            xlApp.Workbooks.Close();
            xlApp.Quit();

            // Each COM wrapper is released separately, and releaseObject also forces a garbage
            // collection after each release.
            releaseObject(xlApp);
            releaseObject(xlWorkBook);
            releaseObject(xlWorkSheet);
        }

    }

    private void releaseObject(object exbook)
    {
        try
        {
            // ReleaseComObject lowers the COM reference count of the wrapper so the Excel process
            // can exit. A failure here is only logged.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(exbook);
            exbook = null;

        }
        catch (Exception ex)
        {
            exp.WriteToLog("Excel object not released", ex.ToString());
        }
        finally
        {
            GC.Collect();
        }
    }

}

/*
 * Imports an uploaded comma-separated file of product, state and ERP product codes into the
 * erpproductmapping table, and lists the rows it could not store. The click handler saves the
 * posted file under ManualExcelSheet with a new GUID name and reads it through DataSetGet. For
 * each row it updates an existing mapping, or it inserts a new one once the state code and product
 * are found, or it adds the row to a grid with the missing item. Page_Load only sets grid paging
 * on the first request, using a session row count.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.IO;
public class ERPProductMappingCSV : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.ScriptManager Scriptmanager1;
    protected System.Web.UI.WebControls.FileUpload FileUpload1;
    protected System.Web.UI.WebControls.Button btnImportExcel;
    protected System.Web.UI.WebControls.Label errLbl;
    protected System.Web.UI.WebControls.Label lblMessage;
    protected System.Web.UI.HtmlControls.HtmlGenericControl dvGrid;
    protected System.Web.UI.WebControls.DataGrid gvERPProdMapCSV;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    GenClass genObj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// These fields hold the current CSV row and its lookup results, and each pass of the import
    /// loop overwrites them, so their values only hold within one pass.
    /// </summary>
    String erpProductCode = string.Empty;
    String productId = string.Empty;
    String erpStateCode = string.Empty;
    String Query = string.Empty;
    String oldErpProductCode = string.Empty;
    String oldErpStateCode = string.Empty;
    String strItem = string.Empty;
    bool successFlag = false;
    protected void Page_Load(object sender, System.EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            lblMessage.Text = "";
            // Convert.ToInt32 turns a missing session entry into 0, which turns paging off. A
            // positive count becomes the page size, so 25 shows 25 rows per page.
            int rowCount = Convert.ToInt32(Session["RowCount"]);
            if (rowCount > 0)
            {
                gvERPProdMapCSV.AllowPaging = true;
                gvERPProdMapCSV.PageSize = rowCount;
            }
            else
                gvERPProdMapCSV.AllowPaging = false;
        }
    }
    /// <summary>
    /// DataSetGet Function to read the data of a separated text file into a DataTable 
    /// </summary>
    /// <param name="filename">File Name along with path to read data from.</param>
    /// <param name="separatorChar">Separator character to uniquely seperate each cell data.</param>
    /// <returns>Returns DataTable with the file data.</returns>
    private DataTable DataSetGet(string filename, char separatorChar)
    {
        using (StreamReader sr = new StreamReader(filename))
        {
            // The first line supplies the column names, and each later line is split on the same
            // separator.
            string[] headers = sr.ReadLine().Split(separatorChar);
            DataTable dt = new DataTable();
            foreach (string header in headers)
            {
                dt.Columns.Add(new DataColumn(header));
            }
            while (!sr.EndOfStream)
            {
                string[] rows = sr.ReadLine().Split(separatorChar);

                // A line whose field count differs from the header is skipped silently. With a
                // three-field header, the line "P1,AP" has 2 fields and is dropped, and a comma
                // inside a value adds a field, so that row is dropped too.
                if (rows.Length == dt.Columns.Count)
                {
                    DataRow dr = dt.NewRow();
                    // ItemArray assigns values by position, so the column order in the file
                    // decides what each value means.
                    dr.ItemArray = rows;
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }
    }
    private static string SqlText(string value)
    {
        // Each single quote is doubled so the value can sit inside a quoted SQL literal, so O'Neil
        // becomes O''Neil.
        return value.Replace("'", "''");
    }
    /// <summary>
    /// On btnImportExcel click event function will call to get the uploaded file details 
    /// and insert in grid. 
    /// </summary>
    /// <param name="sender">object type variable</param>
    /// <param name="e">EventArgs type variable</param>
    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        lblMessage.Text = "";
        try
        {
            // This table collects only the rows that could not be written, with a column naming
            // what was missing.
            DataTable dtable = new DataTable();
            DataColumn dcol = new DataColumn("ProductId", typeof(System.String));
            dtable.Columns.Add(dcol);
            dcol = new DataColumn("ERPStateCode", typeof(System.String));
            dtable.Columns.Add(dcol);
            dcol = new DataColumn("ERPProductCode", typeof(System.String));
            dtable.Columns.Add(dcol);
            dcol = new DataColumn("MissingData", typeof(System.String));
            dtable.Columns.Add(dcol);
            // The "N" format gives 32 hex digits with no dashes, so each upload is saved under its
            // own file name.
            String filename = Guid.NewGuid().ToString("N") + ".csv";
            String serverFilePath = Server.MapPath("ManualExcelSheet") + "\\" + filename;
            FileUpload1.PostedFile.SaveAs(serverFilePath);
            DataTable windDirectionDataSet = DataSetGet(serverFilePath, ',');
            for (int i = 0; i <= windDirectionDataSet.Rows.Count - 1; i++)
            {
                // Columns are read by position (0 is the product id, 1 the ERP state code, 2 the
                // ERP product code), and the header names are ignored.
                productId = windDirectionDataSet.Rows[i][0].ToString();
                erpStateCode = windDirectionDataSet.Rows[i][1].ToString();
                erpProductCode = windDirectionDataSet.Rows[i][2].ToString();
                Query = "";
                Query = "SELECT ERPProductCode FROM dbo.erpproductmapping WHERE ProductId = '" + SqlText(productId.ToString()) + "' AND ERPStateCode = '" + SqlText(erpStateCode.ToString()) + "'";
                oldErpProductCode = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                // The code treats a non-empty result as an existing mapping for this product and
                // state. Only its ERP product code is overwritten, and the old code is written to
                // the audit log.
                if (oldErpProductCode.ToString() != "")
                {
                    Query = "";
                    Query = "update dbo.erpproductmapping set ERPProductCode = '" + SqlText(erpProductCode.ToString()) + "' where ProductId = '" + SqlText(productId.ToString()) + "' and ERPStateCode = '" + SqlText(erpStateCode.ToString()) + "'";
                    successFlag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                    if (successFlag)
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], "ERPProdMapCSV : productId : " + productId.ToString() + ",erpStateCode : " + erpStateCode.ToString() + ",oldErpProductCode : " + oldErpProductCode + ",erpProductCode : " + erpProductCode + " ", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    else
                        exp.WriteToLog("ERPProdMapCSV ExcelSheet page, SaveData function", "Error while Inserting dbo.erpproductmapping");
                }
                else
                {
                    Query = "";
                    // An insert needs the state code to exist as an ERPCode in the AREA group of
                    // subgroupmaster and the product to exist in PItem, so both are looked up
                    // first.
                    Query = "SELECT ERPCode FROM dbo.subgroupmaster WHERE Groupid = 'AREA' AND ERPCode = '" + SqlText(erpStateCode.ToString()) + "'";
                    oldErpStateCode = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                    Query = "";
                    Query = "SELECT Item FROM dbo.PItem WHERE ItemId = '" + SqlText(productId.ToString()) + "'";
                    strItem = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                    if (oldErpStateCode.ToString() != "" && strItem.ToString() != "")
                    {
                        Query = "";
                        // The insert names no columns, so the values fill the table's columns in
                        // table order: product id, state code, product code.
                        Query = "Insert into dbo.erpproductmapping values ('" + SqlText(productId.ToString()) + "','" + SqlText(erpStateCode.ToString()) + "','" + SqlText(erpProductCode.ToString()) + "')";
                        successFlag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                        // On this path oldErpProductCode still holds the empty lookup result, so
                        // the audit entry records an empty old code.
                        if (successFlag)
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], "ERPProdMapCSV : productId : " + productId.ToString() + ",erpStateCode : " + erpStateCode.ToString() + ",oldErpProductCode : " + oldErpProductCode + ",erpProductCode : " + erpProductCode + " ", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        else
                            exp.WriteToLog("ERPProdMapCSV ExcelSheet page, SaveData function", "Error while Inserting dbo.erpproductmapping");
                    }
                    else
                    {
                        DataRow dr = dtable.NewRow();
                        dr["ProductId"] = windDirectionDataSet.Rows[i][0].ToString();
                        dr["ERPStateCode"] = windDirectionDataSet.Rows[i][1].ToString();
                        dr["ERPProductCode"] = windDirectionDataSet.Rows[i][2].ToString();
                        // When both are missing, the second assignment wins and the reason reads
                        // "Product Id".
                        if (oldErpStateCode.ToString() == "")
                            dr["MissingData"] = "State ERP Code";
                        if (strItem.ToString() == "")
                            dr["MissingData"] = "Product Id";
                        dtable.Rows.Add(dr);
                    }
                }
            }
            dtable.AcceptChanges();
            // The grid shows only the rows that were not stored, and it is empty when every row
            // was written or skipped.
            gvERPProdMapCSV.DataSource = dtable;
            gvERPProdMapCSV.DataBind();
            lblMessage.Text = "File Upload Successfully. Below entries done not exists.";
        }
        catch (Exception ex)
        {
            // Any exception, including a failed save or a read error, stops the remaining rows.
            // Rows already written stay written, and the grid is not rebound.
            exp.WriteToLog("ErpProductMapping page, btnImportExcel_click method", ex.Message);
            errLbl.Text = "Error While Imporing Excel Sheet.";
        }
    }
}

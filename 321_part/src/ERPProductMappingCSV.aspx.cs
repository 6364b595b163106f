/*
 * Imports an uploaded comma-separated sheet of product, ERP state code and ERP product code
 * mappings into dbo.erpproductmapping. The upload is saved under ManualExcelSheet with a .csv
 * extension and parsed by DataSetGet. Each row then either updates the existing mapping for its
 * product and state, or inserts a new one when both the state code and the product are found, and
 * successful writes get an audit entry. Rows that can be neither updated nor inserted are
 * collected with the reason and bound to the grid, whose paging Page_Load sets from
 * Session["RowCount"].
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
using System.Data.OleDb;
using System.IO;


public partial class ERPProductMappingCSV : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// These fields hold the values of the CSV row being processed and the results of its lookups,
    /// and are overwritten on each loop pass of btnImportExcel_click.
    /// </summary>
    private string erpProductCode = string.Empty;
    private string productId = string.Empty;
    private string erpStateCode = string.Empty;
    private string Query = string.Empty;
    private string oldErpProductCode = string.Empty;
    private string oldErpStateCode = string.Empty;
    private string strItem = string.Empty;
    private bool successFlag;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            lblMessage.Text = "";
            // Convert.ToInt32 turns a missing session value into 0, so without a stored RowCount
            // the grid shows every missing row on one page.
            int iRowCnt = Convert.ToInt32(Session["RowCount"]);
            if (iRowCnt > 0)
            {
                gvERPProdMapCSV.AllowPaging = true;
                gvERPProdMapCSV.PageSize = iRowCnt;
            }
            else
            {
                gvERPProdMapCSV.AllowPaging = false;
            }
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL string literal, for
    /// example O'Neil becomes O''Neil; null becomes an empty string.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// The first line supplies the column names, and every later line is split on separatorChar
    /// with no handling of quoted fields.
    /// </summary>
    private DataTable DataSetGet(string filename, char separatorChar)
    {
        System.IO.StreamReader ERPProductMappingCSV = new System.IO.StreamReader(filename);

        string strLine = ERPProductMappingCSV.ReadLine();
        string[] columns = strLine.Split(separatorChar);
        DataTable table = new DataTable();
        DataRow dr;

        //create your columns
        foreach (string headerWord in columns)
        {
            table.Columns.Add(new DataColumn(headerWord));
        }

        while (!ERPProductMappingCSV.EndOfStream)
        {
            columns = ERPProductMappingCSV.ReadLine().Split(separatorChar);

            // Lines whose field count differs from the header's are dropped without notice, for
            // example "a,b" under a three-column header.
            if (columns.Length == table.Columns.Count)
            {
                dr = table.NewRow();
                dr.ItemArray = columns;
                table.Rows.Add(dr);
            }
        }

        ERPProductMappingCSV.Close();
        return table;
    }
    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        lblMessage.Text = "";
        try
        {
            
            DataTable MissingDataTable = new DataTable();
            DataColumn NewCol1 = new DataColumn("ProductId", typeof(System.String));
            MissingDataTable.Columns.Add(NewCol1);
            NewCol1 = new DataColumn("ERPStateCode", typeof(System.String));
            MissingDataTable.Columns.Add(NewCol1);
            NewCol1 = new DataColumn("ERPProductCode", typeof(System.String));
            MissingDataTable.Columns.Add(NewCol1);
            NewCol1 = new DataColumn("MissingData", typeof(System.String));
            MissingDataTable.Columns.Add(NewCol1); 

            // The saved name keeps the uploaded file's name with its extension changed to .csv, so
            // a later upload with the same name replaces it.
            string strFileName = System.IO.Path.ChangeExtension(System.IO.Path.GetFileName(FileUpload1.PostedFile.FileName), ".csv");
            string strPath = Server.MapPath("ManualExcelSheet") + "\\" + strFileName;
            FileUpload1.PostedFile.SaveAs(strPath);
            DataTable resultTable = DataSetGet(strPath, ',');

            // Fields are read by position (0 product id, 1 state code, 2 product code), so the
            // header text itself does not matter.
            for (int i = 0; i <= resultTable.Rows.Count - 1; i++)
            {
                productId = resultTable.Rows[i][0].ToString();
                erpStateCode = resultTable.Rows[i][1].ToString();
                erpProductCode = resultTable.Rows[i][2].ToString();

                Query = "";
                Query = "SELECT ERPProductCode FROM dbo.erpproductmapping WHERE ProductId = '" + SqlText(productId.ToString()) + "' AND ERPStateCode = '" + SqlText(erpStateCode.ToString()) + "'";
                // The code treats an empty lookup result as meaning no mapping exists yet for this
                // product and state.
                oldErpProductCode = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                if (oldErpProductCode.ToString() != "")
                {
                    Query = "";
                    Query = "update dbo.erpproductmapping set ERPProductCode = '" + SqlText(erpProductCode.ToString()) + "' where ProductId = '" + SqlText(productId.ToString()) + "' and ERPStateCode = '" + SqlText(erpStateCode.ToString()) + "'";
                    successFlag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                    // The audit text records both the previous and the new ERP product code.
                    if (successFlag == true)
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "ERPProdMapCSV : productId : " + productId.ToString() + ",erpStateCode : " + erpStateCode.ToString() + ",oldErpProductCode : " + oldErpProductCode + ",erpProductCode : " + erpProductCode + " ", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    else
                        exp.WriteToLog("ERPProdMapCSV ExcelSheet page, SaveData function", "Error while Inserting dbo.erpproductmapping");
                }
                else
                {
                    //insert 
                    Query = "";
                    // A new mapping is only inserted when the state code exists as an ERPCode in
                    // the AREA group and the product id exists in PItem.
                    Query = "SELECT ERPCode FROM dbo.subgroupmaster WHERE Groupid = 'AREA' AND ERPCode = '" + SqlText(erpStateCode.ToString()) + "'";
                    oldErpStateCode = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                    Query = "";
                    Query = "SELECT Item FROM dbo.PItem WHERE ItemId = '" + SqlText(productId.ToString()) + "'";
                    strItem = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                    if (oldErpStateCode.ToString() != "" && strItem.ToString() != "")
                    {
                        Query = "";
                        // The values are given by position, in the order product id, state code,
                        // product code, with no column list.
                        Query = "Insert into dbo.erpproductmapping values ('" + SqlText(productId.ToString()) + "','" + SqlText(erpStateCode.ToString()) + "','" + SqlText(erpProductCode.ToString()) + "')";
                        successFlag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                        // On this path oldErpProductCode is the empty result of the earlier
                        // lookup.
                        if (successFlag == true)
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "ERPProdMapCSV : productId : " + productId.ToString() + ",erpStateCode : " + erpStateCode.ToString() + ",oldErpProductCode : " + oldErpProductCode + ",erpProductCode : " + erpProductCode + " ", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        else
                            exp.WriteToLog("ERPProdMapCSV ExcelSheet page, SaveData function", "Error while Inserting dbo.erpproductmapping");
                    }
                    else
                    {
                        DataRow rows = MissingDataTable.NewRow();
                        rows["ProductId"] = resultTable.Rows[i][0].ToString();
                        rows["ERPStateCode"] = resultTable.Rows[i][1].ToString();
                        rows["ERPProductCode"] = resultTable.Rows[i][2].ToString();


                        // When both lookups are empty, the second assignment runs last, so the row
                        // is reported as "Product Id".
                        if (oldErpStateCode.ToString() == "")
                            rows["MissingData"] = "State ERP Code";

                        if (strItem.ToString() == "")
                            rows["MissingData"] = "Product Id";

                        MissingDataTable.Rows.Add(rows);
                    }
                }
            }   //end for
            // AcceptChanges marks the collected rows as unchanged before they are bound to the
            // grid.
            MissingDataTable.AcceptChanges();
            gvERPProdMapCSV.DataSource = MissingDataTable;
            gvERPProdMapCSV.DataBind();

            // This message is shown even when the grid is empty because every row was written.
            lblMessage.Text = "File Upload Successfully. Below entries done not exists.";
        }
        catch (Exception Ex)
        {
            // Rows processed before the exception stay written; only the rest of the file is
            // skipped.
            exp.WriteToLog("ErpProductMapping page, btnImportExcel_click method", Ex.Message);
            errLbl.Text = "Error While Imporing Excel Sheet.";
        }
    }
}

/*
 * Imports an uploaded Excel workbook of depletion sales into the database. The button handler
 * checks the file extension, saves the upload under the ManualExcelSheet folder, has
 * ReadExcelToTable read the first worksheet into a DataSet, and passes its first table to
 * SaveData. SaveData maps each row to a distributor, customer and item, turns the cell quantity
 * into pieces, and inserts or replaces matching MANUALSALESENTRY and SALES rows. All rows share
 * one ODBC transaction, which is committed only if every row could be linked and no statement
 * failed. The handler then shows either the success label or the error label.
 */
using System;
using System.Configuration;
using System.Data;
using OleDbExcel; // the OLE DB Excel providers' stand-in (stubs/OleDbExcel): Mono's System.Data.OleDb is not implemented
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
public partial class DepletionImport : System.Web.UI.Page
{
    /// <summary>
    /// Holds the SQL text of the step SaveData is running; every lookup, insert, update and delete
    /// there assigns it before executing.
    /// </summary>
    string Query;
    /// <summary>
    /// Used by ReadExcelToTable for SaveAsExcel and by SaveData for the scalar and starting-ID
    /// queries.
    /// </summary>
    GenClass genObj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// No setup runs on either the first load or a postback; all work starts from the import
    /// button.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {

        }
    }
    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        try
        {
        // With no file chosen the handler does nothing and sets neither label.
        if (fupImportExcel.PostedFile.FileName != "")
        {
            // GetFileName keeps only the name part of the client's file name, so the server path
            // below is built from the bare name.
            var filename = System.IO.Path.GetFileName(fupImportExcel.PostedFile.FileName);
            string extension = System.IO.Path.GetExtension(filename);
            // The comparison ignores case, so "Sales.XLSX" passes, while "sales.csv" shows the
            // error and returns before anything is saved.
            if (!string.Equals(extension, ".xls", StringComparison.OrdinalIgnoreCase) && !string.Equals(extension, ".xlsx", StringComparison.OrdinalIgnoreCase))
            {
                errLbl.Text = "Error while Importing Excel Sheet";
                return;
            }
            // The workbook is stored in the application's ManualExcelSheet folder under its
            // uploaded name, and ReadExcelToTable opens it from this path.
            string FilePath = Server.MapPath("ManualExcelSheet") + "\\" + filename;
            //Above we are assigning the path of the excel file in the variable FilePath
            fupImportExcel.PostedFile.SaveAs(FilePath);
            //Now we are save the excel file on specifed location from user 
            DataSet ds = new DataSet();
            // Replaces the empty DataSet created on the line above; ReadExcelToTable rethrows its
            // errors, so they land in the catch below.
            ds = ReadExcelToTable(FilePath);
            // Only the first table is imported. SaveData returns false when any row is unlinked or
            // any statement throws, and in both cases nothing has been committed.
            bool fileisvalid = SaveData(ds.Tables[0]);
            if (fileisvalid)
            {
                lblMessage.Text = "Excel Sheet Imported Succesfully."; //Showing message if Excel file is succesfully saved
            }
            else
            {
                errLbl.Text = "Error while Importing Excel Sheet";//Showing message if any error occured while saving Excel file
            }
        }
    }
     catch (Exception Ex)
    {
        // Any exception from saving, reading or indexing the tables is logged with its message
        // only, and the user sees the generic error text.
        exp.WriteToLog("DepletionImport page, btnImportExcel_click",Ex.Message);
        errLbl.Text = "Error while Importing Excel Sheet";
    }
    }

    /// <summary>
    /// Reads the first worksheet of the workbook at path through OLE DB and returns it as a DataSet
    /// whose first table is named "Depletion". On any failure it records session error keys, logs
    /// the error and rethrows to the click handler.
    /// </summary>
    private DataSet ReadExcelToTable(string path)
    {
        string connection = string.Empty;
     
        // Stays null until the fill succeeds; because failures rethrow, a normal return always
        // carries the filled set.
        DataSet ds = null;

        string strTableName;
        string sheetName;
        OleDbDataAdapter adapter;

        DataSet dataset = new DataSet();
        // Runs on the saved file before any connection is opened and outside the try block, so an
        // exception here skips the session error keys below and goes straight to the caller's
        // catch.
        genObj.SaveAsExcel(path);
           
            try
            {
                // Despite its name, this variable holds the lowercase extension, which picks the
                // provider below.
                connection = System.IO.Path.GetExtension(path).ToLowerInvariant();

                string connectionString = string.Empty;
                if (connection == ".xlsx")
                {
                    // .xlsx files use the ACE provider. HDR=YES makes the first sheet row the
                    // column names rather than data, and IMEX=1 reads mixed-type columns as text.
                    connectionString = @"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + path + ";Extended Properties='Excel 8.0;HDR=YES;IMEX=1';";
                }
                else if (connection == ".xls")
                {
                    // .xls files use the Jet 4.0 provider. Any other extension leaves the
                    // connection string empty, but the click handler admits only these two.
                    connectionString = @"Provider=Microsoft.JET.OLEDB.4.0;Data Source=" + path + ";Extended Properties='Excel 8.0;HDR=YES;IMEX=1';";
                }
                OleDbConnection conn = new OleDbConnection(connectionString);
                    try
                    {
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }

                        conn.Open();

                        // Get the data table containg the schema
                        DataTable dtSchema = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, 
                            new object[] { null, null, null, "Table" });

                        // The schema query is restricted to objects of type "Table"; column index
                        // 2 is the table name, and the first row is the sheet that gets imported.
                        // A workbook with no such rows throws here and is rethrown below.
                        strTableName = dtSchema.Rows[0][2].ToString();//Get First Sheet Name
                        // Sheet names such as Sheet1$ contain characters that need the square
                        // brackets.
                        sheetName = string.Format("SELECT * FROM [{0}]", strTableName);


                        // The adapter is built from the connection string, so it opens its own
                        // connection rather than using conn.
                        adapter = new OleDbDataAdapter(sheetName, connectionString);

                        adapter.Fill(dataset);
                        // Fill without a table name creates "Table"; it is renamed so the result
                        // is identified as depletion data.
                        dataset.Tables[0].TableName = "Depletion";
                        ds = dataset;

                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }
                    }
                    finally
                    {
                        // The finally block releases the provider connection even when the schema
                        // read or fill throws.
                        if (conn != null)
                        {
                            ((IDisposable)conn).Dispose();
                        }
                    }
            }
            catch (Exception Ex)
            {
                // These session keys record where the failure happened before the exception is
                // rethrown to the click handler, which logs it again and shows the error label.
                Session["ErrorLocation"] = "Error in DepletionImport.aspx.cs:In btnImportExcel_click";
                Session["ErrorPosition"] = "In ReadExcelToTable()";
                exp.WriteToLog("Depletion Import page, ReadExcelToTable function", Ex.Message);
                throw;
            }
        return ds;
    }
    /// <summary>
    /// Writes each sheet row as sales entries. Columns are read by position: 2 area ERP code, 3
    /// item alias, 4 quantity, 8 month number, 9 year. Returns true only if every row was linked
    /// and the transaction was committed.
    /// </summary>
    public bool SaveData(DataTable dtData)
    {
        // Starts true and is set false only by an unlinked row or an exception.
        bool fileisvalid = true;
        // Reused for the existing-entry lookup of every row and cleared before each fill.
        DataSet ds = new DataSet();
        string ItemId = "";
        string CustomerId = "";
        int QueryCount, i;
        // bpc is 12 for each row and is only overwritten when PItem returns a value.
        double FinalQtyPC, Qty, bpc = 12.0;
        string DistributorId = "";
        DateTime VoucherDate;
        
        OdbcCommand myCommand = new OdbcCommand();
        OdbcTransaction myTransaction = null;
        OdbcConnection Connection = new OdbcConnection();
        string QueryErr = "";
        string RowErr = "";
        // Every SQL statement below runs on this one connection inside the transaction opened
        // after it.
        Connection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        try
        {
            genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from settings where id='BWDefaultSize'");
            Query = "select MAX(ID) from MANUALSALESENTRY";
            // Insert IDs count up from here: one is taken away now and added back before each
            // insert, so if GetIntID returns 101 the first new entry gets 101 and the next 102.
            QueryCount = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], Query, false);
            QueryCount = QueryCount - 1;

            Connection.Open();
            // ODBC commands on a connection with an open transaction must be bound to it, which is
            // why myCommand gets both the connection and the transaction.
            myTransaction = Connection.BeginTransaction(IsolationLevel.ReadUncommitted);

            myCommand.Connection = Connection;
            myCommand.Transaction = myTransaction;

            for (i = 0; i < dtData.Rows.Count; i++)
            {
                RowErr = "";
                ItemId = "";
                CustomerId = "";
                DistributorId = "";
                // Resetting per row keeps a previous row's IDs and bpc from leaking into a row
                // whose lookups find nothing.
                bpc = 12.0;
                for (int J = 0; J < dtData.Columns.Count; J++)
                {
                    // RowErr is the comma-joined cell text of the current row, used only in the
                    // error logs.
                    RowErr += dtData.Rows[i][J].ToString() + ",";
                }
                // Builds the last day of a month counted from March: year 2023 and month 1 give
                // March 1 + 2 months = May 1, minus one day = April 30 2023; month 10 gives
                // January 31 2024. A blank or non-numeric cell throws here, and the whole batch is
                // rolled back.
                VoucherDate = new DateTime(System.Convert.ToInt32(dtData.Rows[i][9].ToString()), 3, 1).AddMonths(System.Convert.ToInt32(dtData.Rows[i][8].ToString()) + 1).AddDays(-1);
                    // ODBC parameters are positional, so the ? is filled by the single parameter
                    // added below whatever its name. TOP 1 takes the first distributor in the
                    // matching area.
                    Query = "select top 1 distributorid,UnkCustomerId from PDistributor where AREAID in(select id from subgroupmaster where GroupId ='AREA' and ERPCode = ?)";
                    myCommand.CommandText = Query;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("@ERPCode", dtData.Rows[i][2].ToString());
                    DataSet ds2 = new DataSet();
                    OdbcDataAdapter adapter = new OdbcDataAdapter(myCommand);
                    adapter.Fill(ds2);
                    if (ds2.Tables[0].Rows.Count > 0)
                    {
                        // Both IDs are left-padded to 15 characters, so "42" becomes
                        // "000000000000042"; these padded forms are used in every later query and
                        // log line.
                        DistributorId = ds2.Tables[0].Rows[0][0].ToString().PadLeft(15, '0');
                        CustomerId = ds2.Tables[0].Rows[0][1].ToString().PadLeft(15, '0');
                    }
                    Query = "select ItemId from PItem where ItemAlias = ?";
                    myCommand.CommandText = Query;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("@ItemAlias", dtData.Rows[i][3].ToString());
                    // ExecuteScalar returns the first column of the first row, or null when the
                    // alias matches nothing.
                    object ItemIdobj = myCommand.ExecuteScalar();
                    myCommand.Parameters.Clear();
                    if (ItemIdobj != null && ItemIdobj != DBNull.Value)
                    {
                        ItemId = ItemIdobj.ToString();
                    }
                    if (ItemId != "")
                    {
                        ItemId = ItemId.PadLeft(15, '0');
                    }
                    // If the item was not found, ItemId is empty and this lookup returns nothing.
                    // bpc then stays 12, but the row is rejected anyway.
                    Query = "select cast(bpc as int) from PItem where ItemId ='" + ItemId + "'";
                    myCommand.CommandText = Query;
                    object bpcobj = myCommand.ExecuteScalar();
                    if (bpcobj != null && bpcobj != DBNull.Value)
                    {
                        // The bpc value from PItem replaces the default of 12 and multiplies the
                        // sheet quantity below.
                        bpc = System.Convert.ToDouble(bpcobj.ToString());
                    }
                    OdbcDataAdapter adptr;

                    // A row missing any of the three links goes to the else branch; the loop still
                    // continues so each bad row is logged.
                    if (DistributorId != "" && ItemId != "" && CustomerId != "")
                    {

                        // Looks for an active entry (IsDelete = 0) with the same distributor,
                        // date, customer and item.
                        Query = "select * from MANUALSALESENTRY where DistributorId = '" + DistributorId + "' and VoucherDate ='" + VoucherDate.ToString("yyyy-MM-dd") + "' and CustomerId = '" + CustomerId + "' and ItemId = '" + ItemId + "' and IsDelete = 0";
                        myCommand.CommandText = Query;
                        adptr = new OdbcDataAdapter(myCommand);
                        // Clear removes the rows but keeps the table, so Tables[0] refers to the
                        // fresh result after the fill.
                        ds.Clear();
                        adptr.Fill(ds);
                        string currSaleQty = "";
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // Column index 6 is the quantity, matching the seventh value the
                            // inserts below write.
                            currSaleQty = ds.Tables[0].Rows[0][6].ToString();
                        }
                        else
                        {
                            currSaleQty = "";
                        }
                        if (dtData.Rows[i][4].ToString() != "")
                        {
                            // A blank quantity cell counts as 0, which later skips the row; a
                            // non-numeric one throws and rolls back the batch.
                            Qty = System.Convert.ToDouble(dtData.Rows[i][4].ToString());
                        }
                        else
                        {
                            Qty = 0.0;
                        }


                        // With a quantity of 5 and bpc 12, 60 is stored as the sale quantity.
                        FinalQtyPC = Qty * bpc;
                        // With no active entry, a new one is inserted only for a positive
                        // quantity.
                        if (currSaleQty == "")
                        {
                            if (FinalQtyPC > 0)
                            {
                                // The new ID serves as both the entry's ID and its voucher number
                                // in MANUALSALESENTRY and as the voucher number in SALES.
                                QueryCount = QueryCount + 1;
                                // QueryErr names the step now running, so the catch log says which
                                // statement failed.
                                QueryErr = "Error while Inserting MANUALSALESENTRY";

                                // The insert lists no columns, so the values must follow the
                                // table's column order.
                                Query = "Insert into MANUALSALESENTRY values(" + QueryCount + ",'" + DistributorId + "','" + QueryCount + "','" + VoucherDate.ToString("yyyy-MM-dd HH:mm:ss") + "','" + CustomerId + "','" + ItemId + "'," + FinalQtyPC + ",0,'','','','',0.0,'','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',0,'',0)";
                                myCommand.CommandText = Query;
                                myCommand.ExecuteNonQuery();
                                // Each write is followed by an audit entry carrying the session
                                // ID, the user and the values written.
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Depletion Sales Entry : Inserted new record in MANUALSALESENTRY with DistributorId:" + DistributorId + ",Customerid : " + CustomerId + ",ItemId: " + ItemId + ",Voucherdate : " + VoucherDate.ToString("yyyy-MM-dd") + " and SaleQty: " + FinalQtyPC, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));



                                QueryErr = "Error while Inserting SALES";

                                Query = "Insert into SALES values('" + DistributorId + "','" + QueryCount + "','" + VoucherDate.ToString("yyyy-MM-dd HH:mm:ss") + "','" + CustomerId + "','" + ItemId + "'," + FinalQtyPC + ",0,'','','','',0.0,'','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','1')";

                                myCommand.CommandText = Query;
                                myCommand.ExecuteNonQuery();

                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Depletion Sales Entry : Inserted new record in SALES with DistributorId:" + DistributorId + ",Customerid : " + CustomerId + ",ItemId: " + ItemId + ",Voucherdate : " + VoucherDate.ToString("yyyy-MM-dd") + " and SaleQty: " + FinalQtyPC, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            }
                        }
                        else if (System.Convert.ToInt32(currSaleQty) != System.Convert.ToInt32(FinalQtyPC))
                        {
                            // A changed quantity of zero or less leaves the existing entry
                            // unchanged.
                            if (FinalQtyPC > 0)
                            {
                                // Column 0 of the existing entry is its ID, reused so the
                                // replacement keeps the same ID and voucher number.
                                string VoucherNumber = ds.Tables[0].Rows[0][0].ToString();
                                QueryErr = "Error while Inserting MANUALSALESENTRY";

                                // The old entry is marked deleted with a timestamp rather than
                                // removed, and the match includes its ID and old quantity.
                                Query = "Update MANUALSALESENTRY set IsDelete = 1,DeleteDate = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',  TransUpdateFlag = 0  where DistributorId = '" + DistributorId + "' and VoucherDate ='" + VoucherDate.ToString("yyyy-MM-dd") + "' and CustomerId = '" + CustomerId + "' and ItemId = '" + ItemId + "' and id = " + VoucherNumber + " and SaleQuantity = " + currSaleQty + " ";

                                myCommand.CommandText = Query;
                                myCommand.ExecuteNonQuery();
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Depletion Sales Entry : Update MANUALSALESENTRY Isdelete = 1 for DistributorId:" + DistributorId + ",Customerid : " + CustomerId + ",ItemId: " + ItemId + ",Voucherdate : " + VoucherDate.ToString("yyyy-MM-dd") + " and SaleQty: " + currSaleQty, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


                                QueryErr = "Error while Deleting SALES";
                                // The matching SALES row is removed outright before its
                                // replacement is inserted.
                                Query = "Delete from SALES where DistributorId = '" + DistributorId + "' and VoucherDate ='" + VoucherDate.ToString("yyyy-MM-dd") + "' and CustomerId = '" + CustomerId + "' and ItemId = '" + ItemId + "' and VoucherNumber = '" + VoucherNumber + "'";
                                myCommand.CommandText = Query;
                                myCommand.ExecuteNonQuery();
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Depletion Sales Entry : Delete from Sales for DistributorId:" + DistributorId + ",Customerid : " + CustomerId + ",ItemId: " + ItemId + ",Voucherdate : " + VoucherDate.ToString("yyyy-MM-dd") + " and SaleQty: " + currSaleQty, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                                currSaleQty = dtData.Rows[i][4].ToString();                              
                                QueryErr = "Error while Inserting MANUALSALESENTRY";
                                // Re-inserts under the same ID, so MANUALSALESENTRY then holds two
                                // rows with that ID, the old one with IsDelete = 1.
                                Query = "Insert into MANUALSALESENTRY values(" + VoucherNumber + ",'" + DistributorId + "','" + VoucherNumber + "','" + VoucherDate.ToString("yyyy-MM-dd HH:mm:ss") + "','" + CustomerId + "','" + ItemId + "'," + FinalQtyPC + ",0,'','','','',0.0,'','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',0,'',0)";
                                myCommand.CommandText = Query;
                                myCommand.ExecuteNonQuery();
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Depletion Sales Entry : Inserted new record in MANUALSALESENTRY with DistributorId:" + DistributorId + ",Customerid : " + CustomerId + ",ItemId: " + ItemId + ",Voucherdate : " + VoucherDate.ToString("yyyy-MM-dd") + " and SaleQty: " + FinalQtyPC + " ", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                                QueryErr = "Error while Inserting SALES";
                                Query = "Insert into SALES values('" + DistributorId + "','" + VoucherNumber + "','" + VoucherDate.ToString("yyyy-MM-dd HH:mm:ss") + "','" + CustomerId + "','" + ItemId + "'," + FinalQtyPC + ",0,'','','','',0.0,'','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','1')";
                                myCommand.CommandText = Query;
                                myCommand.ExecuteNonQuery();
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Depletion Sales Entry : Inserted new record in SALES with DistributorId:" + DistributorId + ",Customerid : " + CustomerId + ",ItemId: " + ItemId + ",Voucherdate : " + VoucherDate.ToString("yyyy-MM-dd") + " and SaleQty: " + FinalQtyPC, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            }
                        }
                    }
                    else
                    {
                        // Nothing is written for this row, and the flag makes the whole
                        // transaction roll back at the end.
                        fileisvalid = false;
                        QueryErr = "";
                        if (DistributorId == "")
                        {
                            QueryErr += "Distributor,";
                        }
                        if (ItemId == "")
                        {
                            QueryErr += "Item,";
                        }
                        if (CustomerId == "")
                        {
                            QueryErr += "Customer,";
                        }
                        if (RowErr.Length > 0)
                        {
                            // Drops the trailing comma that the cell-joining loop left.
                            RowErr = RowErr.Substring(0, RowErr.Length - 1);
                        }
                        if (QueryErr != "")
                        {
                            // With distributor and item missing this reads "Linking of
                            // Distributor,Item is absent in row" followed by the row's cells.
                            QueryErr = "Linking of " + QueryErr.Substring(0, QueryErr.Length - 1) + " is absent in row " + RowErr;
                        }
                        // These keys are overwritten by each bad row, so the last one is what
                        // remains in the session.
                        Session["ErrorLocation"] = "Invalid Data in DepletionImport.aspx.cs:In btnImportExcel_click,SaveData()";
                        Session["ErrorPosition"] = "In SaveData()";
                        exp.WriteToLog("DepletionImport page, SaveData function", QueryErr);
                    }

            }
            // One unlinked row discards the writes of every row, including the valid ones.
            if (fileisvalid)
            {
                myTransaction.Commit();
            }
            else
            {
                if (myTransaction != null)
                {
                    myTransaction.Rollback();
                }
            }
        }
        catch (Exception Ex)
        {
            // Any exception in any row also rolls back the whole batch and makes the method return
            // false.
            fileisvalid = false;
            if (myTransaction != null)
            {
                myTransaction.Rollback();
            }
            Session["ErrorLocation"] = "Error in DepletionImport.aspx.cs:In btnImportExcel_click,SaveData()";
            Session["ErrorPosition"] = "In SaveData()";
            // The log includes the failing step's label when one was set, plus the cells of the
            // row being processed.
            if (QueryErr == "")
            {
                exp.WriteToLog("DepletionImport page, SaveData function", Ex.Message + ",In Row " + RowErr);
            }
            else
            {
                exp.WriteToLog("DepletionImport page, SaveData function", QueryErr + "-" + Ex.Message + ",In Row " + RowErr);
            }

        }
        finally
        {
            // The connection is closed whether the batch committed, rolled back or threw.
            if (Connection.State == System.Data.ConnectionState.Open)
            {
                Connection.Close();
            }
        }
        return fileisvalid;

    }

}

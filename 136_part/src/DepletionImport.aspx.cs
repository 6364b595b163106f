using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using Excel = Microsoft.Office.Interop.Excel;
using System.Web.SessionState;

public partial class DepletionImport : System.Web.UI.Page,IRequiresSessionState
{
    GenClass genObj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
          
        }
    }

    /// <summary>
    /// Handles the upload button. An empty file name does nothing and shows no message. Any
    /// extension other than .xls or .xlsx, compared without regard to case, is rejected before the
    /// file is saved.
    /// </summary>
    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        try
        {
            if (fupImportExcel.PostedFile.FileName != "")
            {
                // Path.GetFileName keeps only the name part, so a client that sends a full path
                // still yields a plain file name for the server folder.
                string strFileName = System.IO.Path.GetFileName(fupImportExcel.PostedFile.FileName);
                string strFileExt = System.IO.Path.GetExtension(strFileName);
                if (!string.Equals(strFileExt, ".xlsx", StringComparison.OrdinalIgnoreCase) && !string.Equals(strFileExt, ".xls", StringComparison.OrdinalIgnoreCase))
                {
                    errLbl.Text = "Error while Importing Excel Sheet";
                    return;
                }

                // The upload is stored in the ManualExcelSheet folder under its own name, and that
                // stored copy is what gets read back.
                string strFilePath = Server.MapPath("ManualExcelSheet") + "\\" + strFileName;
                fupImportExcel.PostedFile.SaveAs(strFilePath);
                DataSet ds1 = new DataSet();

                // The workbook is read first, and then its first table goes to SaveData. An
                // exception rethrown by ReadExcelToTable lands in the catch below.
                ds1 = ReadExcelToTable(strFilePath);
                // SaveData returns false either when a row lacks a distributor, item or customer
                // link or when a statement fails. In both cases its transaction is rolled back, so
                // no row of the sheet is saved.
                bool f = SaveData(ds1.Tables[0]);
                if (f)
                {
                    lblMessage.Text = "Excel Sheet Imported Succesfully.";
                }
                else
                {
                    errLbl.Text = "Error while Importing Excel Sheet";
                }
            }
        }
        catch (Exception ex)
        {
            // Only the exception message is logged; the user sees the same generic error text as
            // for a rejected file.
            exp.WriteToLog("DepletionImport page, btnImportExcel_click", ex.Message);
            errLbl.Text = "Error while Importing Excel Sheet";
        }
    }
    /// <summary>
    /// Loads the first worksheet reported by the OLE DB schema into a DataSet whose only table is
    /// renamed "Depletion". Failures are logged, session error keys are set, and the exception is
    /// rethrown.
    /// </summary>
    DataSet ReadExcelToTable(string path)
    {
        DataSet ds = null;

        string strSheetName;

        OleDbDataAdapter odda;
        DataSet resultSet = new DataSet();
        // This call sits outside the try block, so anything it throws skips the logging below and
        // goes straight to the caller's catch.
        genObj.SaveAsExcel(path);
        try
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            string connStr = "";
            // The provider follows the extension. HDR=YES treats the sheet's first row as column
            // names, so data starts on the second row. IMEX=1 reads mixed-type columns as text.
            // The caller only passes .xls or .xlsx, so connStr is always set.
            if (ext == ".xlsx")// for above excel 2007  
            {
                connStr = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + path + ";Extended Properties='Excel 8.0;HDR=YES;IMEX=1';"; //for above excel 2007  
            }
            else if (ext == ".xls") //for below excel 2007
            {
                connStr = "Provider=Microsoft.JET.OLEDB.4.0;Data Source=" + path + ";Extended Properties='Excel 8.0;HDR=YES;IMEX=1';";
            }
            using (OleDbConnection conn = new OleDbConnection(connStr))
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();
                // The schema rows are filtered to TABLE_TYPE "Table", and column 2 is TABLE_NAME.
                // Row 0, the first name the provider returns, picks the sheet. A workbook with no
                // such entry throws here.
                DataTable dt = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" });
                strSheetName = dt.Rows[0][2].ToString();

                string sQuery = string.Format("SELECT * FROM [{0}]", strSheetName);
                // The adapter is built from the connection string rather than from conn, so it
                // manages a connection of its own for the fill.
                odda = new OleDbDataAdapter(sQuery, connStr);
                odda.Fill(resultSet);
                resultSet.Tables[0].TableName = "Depletion";
               
                ds = resultSet;
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
        catch (Exception ex)
        {
            // These session keys are filled before the rethrow so the caller's handling can report
            // where the read failed.
            Session["ErrorLocation"] = "Error in DepletionImport.aspx.cs:In btnImportExcel_click";
            Session["ErrorPosition"] = "In ReadExcelToTable()";
            exp.WriteToLog("Depletion Import page, ReadExcelToTable function", ex.Message);
            throw;
        }
        return ds;
    }
    /// <summary>
    /// Holds the SQL text of the statement currently being built; SaveData overwrites it before
    /// each command.
    /// </summary>
    string Query;

    /// <summary>
    /// Imports every sheet row inside one ODBC transaction and returns true only if all rows were
    /// linked and no statement threw. For each row it derives the voucher date, finds the
    /// distributor and customer by area code, the item by alias and its conversion factor, and then
    /// inserts the quantity or replaces a different stored one.
    /// </summary>
    public bool SaveData(DataTable dtData)
    {
        bool ret = true;
        DataSet ds = new DataSet();

        string itemid = "";
        string custid = "";
      

        string voucherno, saleqty;
        double actsaleqty = 0;


        double res;
        // Pieces per case used when PItem returns no bpc value. It is reset to 12 for each row so
        // one item's factor never carries over to the next.
        double conversionfactor = 12;
        string origdistid = "";
        DateTime voucherdate;
        string Err = "";
        string Data = "";
        OdbcCommand myCommand = new OdbcCommand();
        OdbcTransaction myTrans = null;
        OdbcConnection conn = new OdbcConnection();
        conn.ConnectionString =System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        try
        {
            genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select Name from settings where id='BWDefaultSize'");
            Query = "select MAX(ID) from MANUALSALESENTRY";
            // maxid is lowered by one here and raised by one before each new insert. If GetIntID
            // returns 500, the first new row gets ID 500 and the second 501; rows that replace an
            // existing entry reuse the old ID and do not advance it.
            int maxid = genObj.GetIntID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Query, false);
            maxid = maxid - 1;
            conn.Open();

            // All commands below share this one transaction. A single bad row or failed statement
            // rolls back every row of the import.
            myTrans = conn.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            myCommand.Connection = conn;
            myCommand.Transaction = myTrans;
            for (int rows = 0; rows < dtData.Rows.Count; rows++)
            {
                Data = "";
                itemid = "";
                custid = "";
                origdistid = "";
                conversionfactor = 12;
                for (int i = 0; i < dtData.Columns.Count; i++)
                {
                    // Builds a comma-joined copy of the row (for example "a,b,c,") used only in
                    // log messages. The trailing comma is trimmed only in the missing-link branch.
                    Data += dtData.Rows[rows][i] + ",";
                }
              // Column 9 holds the year (Y) and column 8 a month number counted from April. The
              // date starts at 1 March Y, moves ahead month+1 months and steps back one day to the
              // month's last day. Month 1 gives the last day of April Y, month 10 gives 31 January
              // of Y+1, and month 12 gives 31 March of Y+1. A non-numeric cell throws and rolls
              // everything back.
              voucherdate = new DateTime(Convert.ToInt32(dtData.Rows[rows][9].ToString()), 3, 1).AddMonths(Convert.ToInt32(dtData.Rows[rows][8].ToString())+1).AddDays(-1);

                // ODBC binds parameters by position to the ? marker, so the parameter name is not
                // used. Column 2 carries the area's ERP code, and only the first matching
                // distributor is taken.
                Query = "select top 1 distributorid,UnkCustomerId from PDistributor where AREAID in(select id from subgroupmaster where GroupId ='AREA' and ERPCode = ?)";

                myCommand.CommandText = Query;
                myCommand.Parameters.Clear();
                myCommand.Parameters.AddWithValue("@ERPCode", dtData.Rows[rows][2].ToString());
                DataSet ds1 = new DataSet();
                OdbcDataAdapter adp = new OdbcDataAdapter(myCommand);
                adp.Fill(ds1);
                if (ds1.Tables[0].Rows.Count > 0)
                {
                    // Both IDs are left-padded with zeros to 15 characters, so an ID of 42 becomes
                    // "000000000000042", matching the padded form used in the later comparisons
                    // and inserts.
                    origdistid = ds1.Tables[0].Rows[0][0].ToString().PadLeft(15, '0');
                    custid = ds1.Tables[0].Rows[0][1].ToString().PadLeft(15, '0');
                }
                Query = "select ItemId from PItem where ItemAlias = ?";

                myCommand.CommandText = Query;
                myCommand.Parameters.Clear();
                myCommand.Parameters.AddWithValue("@ItemAlias", dtData.Rows[rows][3].ToString());
                // Column 3 holds the item alias. Parameters are cleared right after, because the
                // following commands embed their values in the SQL text instead.
                object objItemId = myCommand.ExecuteScalar();
                myCommand.Parameters.Clear();
                if (objItemId != null && objItemId != DBNull.Value)
                {
                    itemid = objItemId.ToString();
                   
                }
                if (itemid != "")
                {
                    itemid = itemid.PadLeft(15, '0');
                }
                // Reads the item's pieces-per-case count as an integer. When no value comes back,
                // the row keeps the default factor of 12.
                Query = "select cast(bpc as int) from PItem where ItemId ='" + itemid + "'";

                myCommand.CommandText = Query;
                object objconv = myCommand.ExecuteScalar();
                if (objconv != null && objconv != DBNull.Value)
                {
                    conversionfactor = Convert.ToDouble(objconv.ToString());
                }
                // Rows missing any one of the three links fall through to the else branch, which
                // marks the import as failed but keeps scanning so every bad row gets logged.
                if (origdistid != "" && itemid != "" && custid != "")//Execute only rows having distributor, item and customer
                {
                    // Looks for a live (IsDelete = 0) entry for the same distributor, month-end
                    // date, customer and item. Column 6 of the result is the sale quantity, and
                    // column 0 is its ID.
                    Query = "select * from MANUALSALESENTRY where DistributorId = '" + origdistid + "' and VoucherDate ='" + voucherdate.ToString("yyyy-MM-dd") + "' and CustomerId = '" + custid + "' and ItemId = '" + itemid + "' and IsDelete = 0";

                    myCommand.CommandText = Query;
                    OdbcDataAdapter odbDa = new OdbcDataAdapter(myCommand);
                    // ds is shared across rows, so it is cleared before each fill to keep
                    // Tables[0] holding only this row's match.
                    ds.Clear();
                    odbDa.Fill(ds);
                    //converting cases to pieces
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        saleqty = ds.Tables[0].Rows[0][6].ToString();
                    }
                    else
                    {
                        saleqty = "";
                    }
                    // Column 4 is the quantity in cases. An empty cell counts as 0, which means no
                    // insert and no change to an existing entry.
                    if (dtData.Rows[rows][4].ToString() != "")
                    {
                        res = Convert.ToDouble(dtData.Rows[rows][4].ToString());
                    }
                    else
                    {
                        res = 0;
                    }
                    // Converts cases to pieces, for example 5 cases at a bpc of 24 give 120.
                    actsaleqty = res * conversionfactor;
                   

                    // With no live entry, the quantity is written to MANUALSALESENTRY and to SALES
                    // under the same new ID, which also serves as the voucher number. Err names
                    // each step so the catch can report which statement failed.
                    if (saleqty == "")//duplicating does not exist in db
                    {
                        if (actsaleqty > 0)
                        {
                            maxid = maxid + 1;
                            Err = "Error while Inserting MANUALSALESENTRY";
                            Query = "Insert into MANUALSALESENTRY values(" + maxid + ",'" + origdistid + "','" +maxid + "','" + voucherdate.ToString("yyyy-MM-dd HH:mm:ss") + "','" + custid + "','" + itemid + "'," + actsaleqty + ",0,'','','','',0.0,'','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")+"',0,'',0)";


                            myCommand.CommandText = Query;
                            myCommand.ExecuteNonQuery();
                            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Depletion Sales Entry : Inserted new record in MANUALSALESENTRY with DistributorId:" + origdistid + ",Customerid : " + custid + ",ItemId: " + itemid + ",Voucherdate : " + voucherdate.ToString("yyyy-MM-dd") + " and SaleQty: " + actsaleqty + "", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            Err = "Error while Inserting SALES";
                            Query = "Insert into SALES values('" + origdistid + "','" + maxid + "','" + voucherdate.ToString("yyyy-MM-dd HH:mm:ss") + "','" + custid + "','" + itemid + "'," + actsaleqty + ",0,'','','','',0.0,'','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','1')";

             
                            myCommand.CommandText = Query;
                            myCommand.ExecuteNonQuery();

                            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Depletion Sales Entry : Inserted new record in SALES with DistributorId:" + origdistid + ",Customerid : " + custid + ",ItemId: " + itemid + ",Voucherdate : " + voucherdate.ToString("yyyy-MM-dd") + " and SaleQty: " + actsaleqty + "", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                           
                        }
                    }
                    else//duplicating exists in db
                    {
                        // Both quantities are rounded to integers before comparing, so 120 stored
                        // against 5 cases of 24 leaves the row untouched. A zero or negative new
                        // quantity also leaves it untouched.
                        if ((Convert.ToInt32(saleqty) != Convert.ToInt32(actsaleqty)) && actsaleqty>0)//to check whether the quantity is different
                        {
                            // The existing entry's ID is kept and reused below, so the replacement
                            // entry carries the same voucher number as the one it supersedes.
                            voucherno = ds.Tables[0].Rows[0][0].ToString();

                            Err = "Error while Inserting MANUALSALESENTRY";
                            // The old manual entry is not removed but flagged with IsDelete = 1
                            // and a delete time, which hides it from the duplicate check at 205 on
                            // later imports.
                            Query = "Update MANUALSALESENTRY set IsDelete = 1,DeleteDate = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',  TransUpdateFlag = 0  where DistributorId = '" + origdistid + "' and VoucherDate ='" + voucherdate.ToString("yyyy-MM-dd") + "' and CustomerId = '" + custid + "' and ItemId = '" + itemid + "' and id = " + voucherno + " and SaleQuantity = " + saleqty + " ";


                            myCommand.CommandText = Query;
                            myCommand.ExecuteNonQuery();
                            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Depletion Sales Entry : Update MANUALSALESENTRY Isdelete = 1 for DistributorId:" + origdistid + ",Customerid : " + custid + ",ItemId: " + itemid + ",Voucherdate : " + voucherdate.ToString("yyyy-MM-dd") + " and SaleQty: " + saleqty + "", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


                            Err = "Error while Deleting SALES";
                            // The matching SALES row is removed outright, by voucher number,
                            // before the new quantity is written back.
                            Query = "Delete from SALES where DistributorId = '" + origdistid + "' and VoucherDate ='" + voucherdate.ToString("yyyy-MM-dd") + "' and CustomerId = '" + custid + "' and ItemId = '" + itemid + "' and VoucherNumber = '" + voucherno + "'";

                            myCommand.CommandText = Query;
                            myCommand.ExecuteNonQuery();
                            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Depletion Sales Entry : Delete from Sales for DistributorId:" + origdistid + ",Customerid : " + custid + ",ItemId: " + itemid + ",Voucherdate : " + voucherdate.ToString("yyyy-MM-dd") + " and SaleQty: " + saleqty + "", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            saleqty = dtData.Rows[rows][4].ToString();

                            Err = "Error while Inserting MANUALSALESENTRY";
                            // Re-inserts the manual entry with the old ID and the new piece count,
                            // followed by the matching SALES row.
                            Query = "Insert into MANUALSALESENTRY values(" + voucherno + ",'" + origdistid + "','" + voucherno + "','" + voucherdate.ToString("yyyy-MM-dd HH:mm:ss") + "','" + custid + "','" + itemid + "'," + actsaleqty + ",0,'','','','',0.0,'','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',0,'',0)";


                            myCommand.CommandText = Query;
                            myCommand.ExecuteNonQuery();
                            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Depletion Sales Entry : Inserted new record in MANUALSALESENTRY with DistributorId:" + origdistid + ",Customerid : " + custid + ",ItemId: " + itemid + ",Voucherdate : " + voucherdate.ToString("yyyy-MM-dd") + " and SaleQty: " + actsaleqty + " ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


                            Err = "Error while Inserting SALES";
                            Query = "Insert into SALES values('" + origdistid + "','" + voucherno + "','" + voucherdate.ToString("yyyy-MM-dd HH:mm:ss") + "','" + custid + "','" + itemid + "'," + actsaleqty + ",0,'','','','',0.0,'','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','1')";

 
                            myCommand.CommandText = Query;
                            myCommand.ExecuteNonQuery();

                            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Depletion Sales Entry : Inserted new record in SALES with DistributorId:" + origdistid + ",Customerid : " + custid + ",ItemId: " + itemid + ",Voucherdate : " + voucherdate.ToString("yyyy-MM-dd") + " and SaleQty: " + actsaleqty + "", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            
                        }

                    }
                   
                }
                else
                {
                    // Setting ret to false guarantees a rollback after the loop, even for rows
                    // that were linked correctly.
                    ret = false;
                    Err = "";
                    if (origdistid == "")
                        Err += "Distributor,";
                    if (itemid == "")
                        Err += "Item,";
                    if (custid == "")
                        Err += "Customer,";
                    if (Data.Length > 0)
                        Data = Data.Substring(0, Data.Length - 1);
                    // For example, a row missing both distributor and item logs "Linking of
                    // Distributor,Item is absent in row a,b,c".
                    if (Err != "") Err = "Linking of " + Err.Substring(0, Err.Length - 1) + " is absent in row " + Data;
                    Session["ErrorLocation"] =  "Invalid Data in DepletionImport.aspx.cs:In btnImportExcel_click,SaveData()";
                    Session["ErrorPosition"] = "In SaveData()";
                    exp.WriteToLog("DepletionImport page, SaveData function", Err);
                }
            }
            // Commit happens only when no row was rejected; otherwise the transaction started at
            // 150 is rolled back.
            if (ret)
            {
                myTrans.Commit();

            }
            else
            {
                if (myTrans != null)
                {
                    myTrans.Rollback();
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception rolls back the whole import. The log message combines the last step
            // name in Err, when set, with the exception text and the row data.
            ret = false;
            if (myTrans != null)
            {
                myTrans.Rollback();
            }
            Session["ErrorLocation"] = "Error in DepletionImport.aspx.cs:In btnImportExcel_click,SaveData()";
            Session["ErrorPosition"] = "In SaveData()";
            if (Err == "")
            {
                exp.WriteToLog("DepletionImport page, SaveData function", ex.Message + ",In Row " + Data);

            }
            else
            {
                exp.WriteToLog("DepletionImport page, SaveData function", Err + "-" + ex.Message + ",In Row " + Data);

            }

        }
        finally
        {
            // The connection is closed on every path, including after a commit, a rollback or an
            // exception.
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return ret;

    }
}

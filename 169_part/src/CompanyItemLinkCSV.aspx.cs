/*
 * Imports a CSV of company item codes and target item ids, links each code to an item, and reports
 * the rows that could not be linked. The import button saves the upload, reads it into a table
 * with DataSetGet, checks each row against the item and link tables, and passes valid rows to
 * Update_CompanyItemLink inside an ODBC transaction. Failed rows collect in an "UnDoneRecords"
 * table that is bound to the grid and stored in Session["dsLog"]. The two export buttons read that
 * session entry later to write a CSV or Excel file and open it in a new browser window. Each
 * import writes start and end rows to a monthly audit table.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;


public partial class CompanyItemLinkCSV : System.Web.UI.Page
{

    #region Variable Declaration
    private GenClass genObj = new GenClass();
    private Export exp = new Export();
    private AreaTree areaObj = new AreaTree();
    /// <summary>
    /// targetId, code and oldTargetId hold the values of the CSV row being processed and are
    /// overwritten on each pass of the import loop before being passed to Update_CompanyItemLink.
    /// </summary>
    private string targetId = string.Empty;
    private string distributorId = string.Empty;
    private string code = string.Empty;
    private string Query = string.Empty;
    private string oldTargetId = string.Empty;
    private Addlink link = new Addlink();
    /// <summary>
    /// Gets its four columns added in btnImportExcel_Click, so a second import in the same request
    /// would throw on the duplicate column names.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    private string valuesBeforeOperation = "";
    private string valuesAfterOperation = "";
    #endregion

    #region User Defined Methods
    /// <summary>
    /// Doubles single quotes so a value can sit inside a SQL string literal, for example O'Neil
    /// becomes O''Neil; null becomes an empty string.
    /// </summary>
    private static string EscapeSql(object value)
    {
        return value == null ? string.Empty : value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Reads a delimited text file into a table of string columns whose names come from the first
    /// line. An empty file makes ReadLine return null and the Split call throw, which the caller's
    /// outer handler catches.
    /// </summary>
    private DataTable DataSetGet(string filename, char separatorChar)
    {
        StreamReader sreader = new StreamReader(filename);
        string inputLine = sreader.ReadLine();
        string[] headers = inputLine.Split(separatorChar);
        DataTable dt = new DataTable();
        foreach (string header in headers)
        {
            dt.Columns.Add(new DataColumn(header));
        }
        while (!sreader.EndOfStream)
        {
            // Splits plainly on the separator with no quote handling, so a quoted field containing
            // a comma yields an extra field.
            string[] rows = sreader.ReadLine().Split(separatorChar);
            // Rows whose field count differs from the header count are dropped without notice;
            // with headers "Code,TargetId", a line "A,B,C" is skipped, and so is a blank line,
            // which splits into one field.
            if (rows.Length == dt.Columns.Count)
            {
                DataRow dr = dt.NewRow();
                dr.ItemArray = rows;
                dt.Rows.Add(dr);
            }
        }
        sreader.Close();
        sreader.Dispose();
        return dt;
    }
  
    /// <summary>
    /// Writes a summary audit row with empty MasterId, OperationType, BeforeValue and AfterValue.
    /// Any failure, including a failed table creation, is only logged, so auditing never stops the
    /// import.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strQry = string.Empty;
        try
        {
            // Audit rows go to a monthly table named SelsalixAuditLog_yyyyMM, for example
            // SelsalixAuditLog_202403. The table is created on first use in that month.
            string yearMonth = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            // The month part pads single digits: MONTH 3 has length 1, so LEFT('0' + '3', 2) gives
            // '03'. The count comes back as text, so the check below compares against the string
            // "0".
            string reVal = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + yearMonth + "'");
            if (reVal == "0")
            {
                strQry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
            }

            // The insert is built by concatenation, so every session and caller value goes through
            // EscapeSql; the request path is reduced to the page file name for ControlName.
            strQry = "insert into " + "SelsalixAuditLog_" + yearMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +

            "values('" + EscapeSql(this.Session["UserId"]) + "'," + "''" + " ,getdate(),'" + EscapeSql(Path.GetFileName(this.Request.Path)) + "','" + EscapeSql(ChangeDescription) + "'," +

                  "''," + "''," + "''," + "'" + EscapeSql(this.Session["IPAddress"]) + "','" + EscapeSql(this.Session.SessionID) + "'" + ")";

            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
        }
        catch (Exception ex)
        {
            exp.WriteToLog(Path.GetFileName(this.Request.Path) + ".cs, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Same monthly table and creation step as the summary overload, but fills MasterId,
    /// OperationType and the before and after values from the arguments.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue,string OperationType)
    {
        string strQry = string.Empty;
        try
        {
            string yearMonth = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string reVal = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + yearMonth + "'");
            if (reVal == "0")
            {
                strQry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
            }

            strQry = "insert into " + "SelsalixAuditLog_" + yearMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +

            "values('" + EscapeSql(this.Session["UserId"]) + "'," + "'"+ EscapeSql(MasterId) + "'" + " ,getdate(),'" + EscapeSql(Path.GetFileName(this.Request.Path)) + "','" + EscapeSql(ChangeDescription) + "'," +

                  "'" + EscapeSql(OperationType) + "'," + "'" + EscapeSql(OldValue) + "'," + "'" + EscapeSql(NewValue) + "'," + "'" + EscapeSql(this.Session["IPAddress"]) + "','" + EscapeSql(this.Session.SessionID) + "'" + ")";

            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQry);            
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }

    /// <summary>
    /// Writes a table as comma-separated lines and then opens the file in a new window. Both the
    /// header loop and the value loop stop one column short, so the last column is left out: for
    /// UnDoneRecords (Code, TargetId, Reason) only Code and TargetId are written.
    /// </summary>
    public void CreateCSVFile(DataTable dt, string strFilePath,string strFileName)
    {
        try
        {
            // Create the CSV file to which grid data will be exported.
            StreamWriter sw = new StreamWriter(strFilePath, false);
            //Write Header row for the 
            string columnbind = "";
            int k = 0;
            foreach (DataColumn dc in dt.Columns) //to loop all columns
            {
                // k counts columns so that the last one is skipped; the trailing comma is trimmed
                // afterwards.
                if (k != dt.Columns.Count - 1)
                {
                    columnbind += dc.ColumnName + ",";
                }
                k = k + 1;

            }
            columnbind = columnbind.TrimStart();
            columnbind = columnbind.Trim(',');
            sw.Write(columnbind);
            sw.Write(sw.NewLine);

            object IValue = "";
            string rowDate = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                for (int j = 0; j < dt.Columns.Count - 1; j++)                                   
                {
                    IValue = dt.Rows[i][j];
                    // Trailing spaces are removed from each value, and the row-level TrimEnd(',')
                    // then also strips any trailing empty values, so a row of "A" and "" is
                    // written as "A".
                    IValue = IValue.ToString().TrimEnd(); // To remove Space/s at End of a String
                    rowDate = rowDate  +  IValue + ",";

                }
                rowDate = rowDate.ToString().TrimEnd(',');
                sw.Write(rowDate);
                sw.Write(sw.NewLine);
                rowDate = "";
                IValue = "";
            }
            sw.Close();

            // strFileName is a path relative to the page, so the browser fetches the file from the
            // same folder that Server.MapPath resolved for it.
            string clientScript = "<script language=JavaScript>window.open('" + strFileName + "','ItemLinkCSVInvalidEntries','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The key "clientScript" is shared with btnExportExcel_Click, so only one pop-up
            // script is registered per request.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", clientScript);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemLinkCSV ASPX.CS, CreateCSVFile with Value function", ex.ToString());
        }
    }

    #endregion

    #region Screen Control

    /// <summary>
    /// Flow per row: look up the current link target, the item and the code; if both exist, call
    /// Update_CompanyItemLink in a transaction and commit; otherwise record the reason. The loop
    /// continues after failed rows, but an exception other than OdbcException ends the whole import
    /// in the outer handler.
    /// </summary>
    protected void btnImportExcel_Click(object sender, EventArgs e)
    {
        lblMessage.Text = "";
        errLbl.Text = "";
        bool isNew = false;
        try
        {
            // Only the file name part is kept; an empty name means nothing was chosen in the
            // upload control.
            string strFileName = Path.GetFileName(FileUpload1.PostedFile.FileName);
            if (strFileName != "" && strFileName != null)
            {
                // The connection and transaction opened here serve the first valid row; the
                // finally block closes the connection after each row, and later rows reopen it
                // with a new transaction.
                OdbcConnection conn = new OdbcConnection(connectionString);
                OdbcCommand cmd = new OdbcCommand();
                OdbcTransaction trans = null;
                string strQry = string.Empty;
                DataRow dr;
                conn.Open();
                trans = conn.BeginTransaction();
              
                // The table name "UnDoneRecords" is what both export handlers look up in the
                // session DataSet.
                DataTable dtFailedMasters = new DataTable("UnDoneRecords");
                DataColumn dtCol = new DataColumn("Code", typeof(System.String));

                dtFailedMasters.Columns.Add(dtCol);

                dtCol = new DataColumn("TargetId", typeof(System.String));
               
                dtFailedMasters.Columns.Add(dtCol);

                dtCol = new DataColumn("Reason", typeof(System.String));
              
                dtFailedMasters.Columns.Add(dtCol);

                dtMasterInfo.Columns.Add("ColumnName");
                dtMasterInfo.Columns.Add("MasterId");
                dtMasterInfo.Columns.Add("OldValue");
                dtMasterInfo.Columns.Add("NewValue");

                // Whatever the uploaded extension, the copy is saved as .csv in the
                // ManualExcelSheet folder, replacing any earlier upload of the same name.
                string DestSrc = Server.MapPath("ManualExcelSheet") + "\\" + Path.ChangeExtension(strFileName, ".csv");
                FileUpload1.PostedFile.SaveAs(DestSrc);
                DataTable dtCsv = DataSetGet(DestSrc, ',');

                WriteToSelsalixAuditLog("Logging in for Company Item Link Update Through CSV");


                int m_str = 0;
                for (int i = 0; i <= (dtCsv.Rows.Count - 1); i++)
                {
                    m_str = i;
                    // Column 0 is the company item code and column 1 the target item id, whatever
                    // the header names are.
                    code = dtCsv.Rows[i][0].ToString();
                    // Target ids are left-padded with zeros to 15 characters, so "123" becomes
                    // "000000000000123" before any lookup or update.
                    targetId = dtCsv.Rows[i][1].ToString().PadLeft(15, '0');
                    //Selsalix-3688: CompanyItem needs to be compulsorily linked to Item,added item validation.
                

                    Query = "";
                    // These lookups run through genObj on the ConnectionString setting, not on the
                    // import transaction, so they see only committed data.
                    Query = "SELECT TargetId FROM dbo.COMPANYITEMLINK WHERE (targetID is null or targetid <> '')  AND Code = '" + EscapeSql(code.ToString()) + "'";
                    oldTargetId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                    string strItemId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "Select ItemID from Pitem where ItemID='" + EscapeSql(targetId) + "'");
                    string strItemCode = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "Select code from COMPANYITEMLINK where code='" + EscapeSql(code) + "'");

                  
                    // A row is processed only if the padded target exists as an item and the code
                    // already exists in the link table.
                    if (!string.IsNullOrEmpty(strItemId) && !string.IsNullOrEmpty(strItemCode)) 
                    {
                        isNew = false;
                        // A code whose current target lookup returns nothing is treated as a new
                        // link, which takes the insert path in Update_CompanyItemLink.
                        if (string.IsNullOrEmpty(oldTargetId))
                        {
                            isNew = true;
                        }

                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                            trans = conn.BeginTransaction();
                        }
                        string reason = string.Empty;

                        try
                        {
                            // An empty return means success; a non-empty return is the error text
                            // set when no unlinked purchases were copied.
                            reason = Update_CompanyItemLink(conn, trans, isNew, targetId, oldTargetId, code);

                            if (string.IsNullOrEmpty(reason))
                            {//Insert Successfully
                                exp.WriteToLog("CompanyItemLinkCSV ", "TargetItemID: " + targetId + ", CompanyItemCode: " + code);
                            }
                            else
                            {//Failed to Insert
                                dr = dtFailedMasters.NewRow();

                                dr["Code"] = dtCsv.Rows[m_str][0].ToString();
                                dr["TargetId"] = dtCsv.Rows[m_str][1].ToString().PadLeft(15, '0');
                                dr["Reason"] = reason;

                                dtFailedMasters.Rows.Add(dr);
                            }
                            // The transaction is committed even when a reason was returned,
                            // because on that path nothing was changed.
                            trans.Commit();
                        }
                        catch (OdbcException ex)
                        {
                            // Only OdbcException is caught per row; any other exception leaves the
                            // loop and is caught by the outer handler.
                            if (trans != null)
                            {
                                trans.Rollback();
                                dr = dtFailedMasters.NewRow();

                                dr["Code"] = dtCsv.Rows[m_str][0].ToString();
                                dr["TargetId"] = dtCsv.Rows[m_str][1].ToString().PadLeft(15, '0');
                                dr["Reason"] = "Query filed in Transaction";

                                dtFailedMasters.Rows.Add(dr);
                            }
                             exp.WriteToLog("AddLink Class, Update_CompanyItemLink Function", "Error for Query :" + strQry);
                             exp.WriteToLog("AddLink Class, Update_CompanyItemLink Function", ex.ToString());
                        }
                        finally
                        {
                            // Closing here forces the next valid row to open a fresh connection
                            // and transaction at the State check above.
                            if (conn.State == ConnectionState.Open)
                            {
                                conn.Close();
                            }
                        }
                    }
                    else
                    {
                        // When both checks fail, both reasons are concatenated into one message.
                        string Reason = "";
                        dr = dtFailedMasters.NewRow();
                        dr["Code"] = dtCsv.Rows[m_str][0].ToString();
                        dr["TargetId"] = dtCsv.Rows[m_str][1].ToString().PadLeft(15, '0');
                        if (string.IsNullOrEmpty(strItemId))
                        {                           
                            Reason = "Target ID not Exists as ItemID ";
                        }
                        if (string.IsNullOrEmpty(strItemCode))
                        {
                             Reason += " Code not  Exists as CompanyCode in CompanyLink ";
                        }
                        dr["Reason"] = Reason;
                        dtFailedMasters.Rows.Add(dr);
                    }
                }
                // AcceptChanges marks the failed rows unchanged; they remain in the table that is
                // bound and stored.
                dtFailedMasters.AcceptChanges();
                WriteToSelsalixAuditLog("Logging out for company Item Link Update Through CSV");

                gvItemLinkCSV.DataSource = dtFailedMasters;
                gvItemLinkCSV.DataBind();

                DataSet dsLog = new DataSet();
                dsLog.Tables.Add(dtFailedMasters);

                // The DataSet stays in session so the export buttons can build files from it on a
                // later postback.
                Session["dsLog"] = dsLog;

                lblMessage.Text = "File Upload Successfully. Below entries dose not exists.";
                conn.Close();
            }
            else
            {
                lblMessage.Text = "Please browse file to import";
            }
        }
        catch (Exception ex)
        {
            // Only the exception message is logged here, without the stack trace.
            exp.WriteToLog("CompanyItemLinkCSV page, btnImportExcel_click method", ex.Message);
            errLbl.Text = "Error While Imporing Excel Sheet.";
            WriteToSelsalixAuditLog("Logging out for Item Link Update Through CSV with Exception");
        }
    }

    /// <summary>
    /// Writes the failed rows from the last import to a CSV file and opens it; nothing happens if
    /// no import has stored Session["dsLog"].
    /// </summary>
    protected void btnExportToCSV_Click(object sender, EventArgs e)
    {
        string strFileName = string.Empty;
        string filePath = string.Empty;
       
        try
        {
            if (Session["dsLog"] != null)
            {
                // The name combines the session user name and a timestamp; "MMM" gives the
                // abbreviated month name and "hh" a 12-hour clock, so two exports exactly twelve
                // hours apart produce the same name.
                strFileName = (string)Session["UserName"] + "_CompanyItemLinkCSVInvalidEntries_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".CSV";

                filePath = Server.MapPath(strFileName);

                DataSet dsExcel = new DataSet();
                dsExcel = (DataSet)Session["dsLog"];
                DataTable dt = new DataTable();
                // If the session DataSet has no "UnDoneRecords" table, dt is null and the Rows
                // access below throws into the catch.
                dt = dsExcel.Tables["UnDoneRecords"];

                if (dt.Rows.Count > 0)
                {
                    CreateCSVFile(dt, filePath, strFileName);
                }
                else
                {
                    lblMessage.Text = "Data not present";
                }            
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemLinkCSV ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }
     
    /// <summary>
    /// Builds an Excel export of the stored failed rows using the Export helper and opens it in a
    /// new window.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string strQry = "";
        string strFileName = string.Empty;
        string SaveLocation = string.Empty;
        string clientScript = string.Empty;

        try
        {
            if (Session["dsLog"] != null)
            {
                strFileName = (string)Session["UserName"] + "_CompanyItemLinkCSVInvalidEntries_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

                SaveLocation = Server.MapPath(strFileName);

                // Deleting first means File.AppendText below starts from an empty file rather than
                // adding to an older export.
                if (File.Exists(SaveLocation))
                {
                    File.Delete(SaveLocation);
                }

                //StringWriter object to fetch result from DataGrid in HTML	
                StringWriter stringWrite = new StringWriter();

                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

                // Despite the name strQry, this holds the full export content returned by
                // Export_Master_Excel for the session DataSet, which is then written to the file.
                strQry = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"],
                    "Log", "", "", "", (DataSet)Session["dsLog"], true, true);

                StreamWriter sw = File.AppendText(SaveLocation);

                sw.WriteLine(strQry);
                sw.Close();
                // Session["IsExcel"] must be set; if it is missing, ToString throws and the catch
                // skips the pop-up.
                bool isexcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (isexcel == true)
                    genObj.SaveAsExcel(SaveLocation);
                clientScript = "<script language=JavaScript>window.open('" + strFileName + "','ItemLinkCSVInvalidEntries','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", clientScript);
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("LogFileViewer  :Export to Excel Click", ex.Message);
        }
    }

    /// <summary>
    /// Applies one link change inside the caller's transaction and returns errLbl.Text, which is
    /// cleared at the start, so an empty string means success. Because errLbl is cleared on each
    /// call, after an import the label shows only the last row's message. Exceptions are not caught
    /// here except to dispose the command, so the caller's OdbcException handler rolls back.
    /// </summary>
    public string Update_CompanyItemLink(OdbcConnection conn, OdbcTransaction trans, bool isNewItem, string newItemId, string strOldTargetIdReturn, string UniqueItemCode)
    {
        string strQry = string.Empty;
        string strShortName = string.Empty;
        decimal movefactor = 0;

        errLbl.Text = "";
        if (isNewItem == true)
        {
            int noOfRecordAffected = 0;
           
            // For a new link the item's BPC value is read as a decimal; a stored 0 is replaced by
            // 1 below.
            strShortName = genObj.ReturnScaler(connectionString, "select BPC from pitem where itemid='" + EscapeSql(newItemId) + "'");
            if (!string.IsNullOrEmpty(strShortName))
            {
                movefactor = Convert.ToDecimal(strShortName);
                if (movefactor == 0)//for reject 0 
                {
                    movefactor = 1;
                }
            }   
       
            // Copies the code's unlinked purchases into COMPANYPURCHASES, converting quantity by
            // the item's case size. Example: PurchaseQuantity 24, BottlePerCase 12, movefactor 6
            // gives (24 / 12) * 6 = 12; a BottlePerCase of 0 is treated as 1. Columns are inserted
            // by position, so the select list must stay in the table's column order.
            strQry = " INSERT INTO COMPANYPURCHASES " +
            " SELECT c.DistributorId, a.VoucherNumber, a.VoucherDate, D.TargetId ";
            // ODBC binds ? markers by position, not by name: the first marker is this select-list
            // value and gets newItemId, the second is the itemcode filter and gets UniqueItemCode,
            // so the AddWithValue order must match.
            strQry += ",?";
            // InvariantCulture keeps the decimal point as '.' in the SQL text whatever the
            // server's culture.
            strQry = strQry + ",((PurchaseQuantity/Case "+
                     " when A.BottlePerCase= 0 then 1 ELSE A.BottlePerCase"+
                     "  end) * " + movefactor.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ), A.FreeQuantity, A.BillNumber, A.BillDate, A.SupplierCode, A.ItemCode, A.PriceToStockiest, A.ExpiryDate, A.LastEditDate, 0 " +
            "    FROM UNLINKEDCOMPANYPURCHASES A, COMPANYITEMLINK B, PDistributor C , SupplierLink D" +
            "  WHERE A.ItemCode = B.CODE AND A.ERPCode = C.ERPCode AND D.Code=A.SupplierCode AND D.DistributorId=C.DistributorId AND A.itemcode=? ";
            exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in  if (isNewParty)  Insert Query= ", strQry);
            OdbcCommand cmd = new OdbcCommand(strQry, conn);
            cmd.Transaction = trans;
            cmd.CommandTimeout = 0;
            // CommandTimeout was set to 0, which lets the command run without a time limit.
            cmd.Parameters.AddWithValue("@NewItemId", newItemId);
            cmd.Parameters.AddWithValue("@ItemCode", UniqueItemCode);
            noOfRecordAffected = cmd.ExecuteNonQuery();
            exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in  if (isNewParty) noOfRecordAffected by Insert Query= ", noOfRecordAffected.ToString());
            // The link is set and the unlinked rows removed only when the insert copied at least
            // one row, all in the same transaction, so a rollback undoes both.
            if (noOfRecordAffected > 0)
            {//2. Update some LINKs
                strQry = "Update COMPANYITEMLINK set TargetId=? where code=?";
                exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in  if (isNewParty)  Update Query= ", strQry);
                cmd = new OdbcCommand(strQry, conn);
                cmd.Transaction = trans;
                cmd.CommandTimeout = 0;
                cmd.Parameters.AddWithValue("@NewItemId", newItemId);
                cmd.Parameters.AddWithValue("@ItemCode", UniqueItemCode);
                noOfRecordAffected = cmd.ExecuteNonQuery();

                //3. Delete the PRIMARY and UNLINKED records	
                strQry = "DELETE UNLINKEDCOMPANYPURCHASES FROM UNLINKEDCOMPANYPURCHASES A " +
                              "WHERE   A.itemcode=?  and  A.ErpCode in( select distinct Erpcode from Pdistributor)  and  A.itemcode in (select distinct code from COMPANYITEMLINK )";
                exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function  in  if (isNewParty)  DeleteQuery= ", strQry);
                cmd = new OdbcCommand(strQry, conn);
                cmd.Transaction = trans;
                cmd.CommandTimeout = 0;
                cmd.Parameters.AddWithValue("@ItemCode", UniqueItemCode);
                // Removes the now-copied unlinked rows for this code, limited to ERP codes known
                // in Pdistributor and codes present in the link table.
                noOfRecordAffected = cmd.ExecuteNonQuery();
            }
            else
            {//In case INSERT fails, send ERROR
                // This message is what the method returns, and the caller records it as the reason
                // for the failed row.
                errLbl.Text = "Error while Inserting,Please contact Administrator.";
            }
        }
        else
        {
            string strShortNamePrev=string.Empty;
            decimal dcMovefactor = 1;
            // For an existing link nothing is done when the target is unchanged; the method then
            // returns an empty string and the caller counts the row as done.
            if (strOldTargetIdReturn != newItemId)         //ItemID is Changed
            {                
                strShortName = genObj.ReturnScaler(connectionString, "select BPC from pitem where itemid='" + EscapeSql(newItemId) + "'");
                strShortNamePrev = genObj.ReturnScaler(connectionString, "select BPC from pitem where itemid='" + EscapeSql(strOldTargetIdReturn) + "'");
                
                // When a BPC lookup is empty, the defaults stay: 1 for the old item and 0 for the
                // new item.
                if (!string.IsNullOrEmpty(strShortNamePrev))
                {
                    dcMovefactor = Convert.ToDecimal(strShortNamePrev);
                }
                if (!string.IsNullOrEmpty(strShortName))
                {
                    movefactor = Convert.ToDecimal(strShortName);
                }
               // Rescales existing quantities from the old case size to the new one: with old BPC
               // 12, new BPC 6 and quantity 24, (24 / 12) * 6 = 12. The factors are inlined as
               // quoted literals, while the item ids and code are bound to the ? markers in order.
               strQry = "Update  COMPANYPURCHASES  set COMPANYPURCHASES.PurchaseQuantity=( (PurchaseQuantity/'" + dcMovefactor + "') *'" + movefactor + "' ) " +
                        ",  ItemId=?  " +
                        "  where   ItemId=?  and ItemCode=? ";

                exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in ELSE if (isNewParty)  Insert Query= ", strQry);
                var cmd = new OdbcCommand();

                try
                {
                    cmd.CommandText = strQry;
                    cmd.Connection = conn;
                    cmd.Transaction = trans;
                    cmd.CommandTimeout = 0;
                    cmd.Parameters.AddWithValue("@NewItemId", newItemId);
                    cmd.Parameters.AddWithValue("@OldItemId", strOldTargetIdReturn);
                    cmd.Parameters.AddWithValue("@ItemCode", UniqueItemCode);
                    cmd.ExecuteNonQuery();

                    // Moves the link only if it still points at the old target, matching the
                    // purchase update above.
                    strQry = "Update COMPANYITEMLINK set TargetId=? where TargetId=? and  code=? ";
                    exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in ELSE if (isNewParty)  Update Query= ", strQry);
                    cmd.CommandText = strQry;
                    cmd.Connection = conn;
                    cmd.Transaction = trans;
                    cmd.CommandTimeout = 0;
                    // The command is reused, so the previous three parameters must be cleared
                    // before adding the new set.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@NewItemId", newItemId);
                    cmd.Parameters.AddWithValue("@OldItemId", strOldTargetIdReturn);
                    cmd.Parameters.AddWithValue("@ItemCode", UniqueItemCode);
                    cmd.ExecuteNonQuery();
                }
                finally
                {
                    // The command is disposed even if either update throws; the exception still
                    // propagates to the caller.
                    if (cmd != null)
                    {
                        cmd.Dispose();
                    }
                }

            }
        }
      
        // The caller treats any non-empty text as a failed row.
        return errLbl.Text;
    }

    #endregion
}

/*
 * Imports an uploaded comma-separated file of company item codes and target item IDs and relinks
 * each code's purchase records to its target item. btnImportExcel_Click saves the upload and
 * parses it with DataSetGet. Each row whose item and code both exist goes to
 * Update_CompanyItemLink in its own transaction. Rows that are rejected, fail, or return a message
 * go into an "UnDoneRecords" table kept in Session["dsLog"]. The two export buttons read that
 * table back to write a CSV or Excel file and open it in a popup. The import is bracketed by
 * entries in a month-suffixed SelsalixAuditLog table.
 */
using System;
using System.Configuration;
using System.IO;
using System.Data.Odbc;
using System.IO.Compression;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using System.Data;
using System.Net.Mail;
using System.Net;

public partial class CompanyItemLinkCSV : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();

    /// <summary>
    /// Per-row state for the import loop: targetId, code and oldTargetId are overwritten for every
    /// CSV row before Update_CompanyItemLink is called.
    /// </summary>
    private string targetId = string.Empty;
    private string distributorId = string.Empty;
    private string code = string.Empty;
    private string Query = string.Empty;
    private string oldTargetId = string.Empty;

    Addlink link = new Addlink();
    DataTable dtMasterInfo = new DataTable();
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    
    /// <summary>
    /// The first line supplies the column names, and every later line is split on the separator
    /// with no quote handling. A line whose field count differs from the header count is dropped
    /// without notice: with header "Code,TargetId", the line "A1,123,x" gives three fields and is
    /// skipped. An empty file makes ReadLine return null, so the header Split throws.
    /// </summary>
    private System.Data.DataTable DataSetGet(string filename, char separatorChar)
    {
        System.IO.StreamReader sr = new System.IO.StreamReader(filename);
        string fline = sr.ReadLine();
        string[] headers = fline.Split(separatorChar);
        System.Data.DataTable dt = new System.Data.DataTable();
        foreach (string header in headers)
        {
            dt.Columns.Add(new System.Data.DataColumn(header));
        }
        while (!sr.EndOfStream)
        {
            string[] rows = sr.ReadLine().Split(separatorChar);
            if (rows.Length == dt.Columns.Count)
            {
                System.Data.DataRow dr = dt.NewRow();
                dr.ItemArray = rows;
                dt.Rows.Add(dr);
            }
        }
        sr.Close();
        sr.Dispose();
        return dt;
    }

    /// <summary>
    /// Each call opens its own connection, independent of any import transaction. The values bind
    /// in order to the '?' placeholders, and a null value is sent as an empty string.
    /// </summary>
    private void ExecuteAuditInsert(string sql, params object[] values)
    {
        using (OdbcConnection auditConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
        using (OdbcCommand auditCmd = new OdbcCommand(sql, auditConn))
        {
            foreach (object value in values)
            {
                auditCmd.Parameters.AddWithValue("?", value ?? string.Empty);
            }
            auditConn.Open();
            auditCmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// The table suffix is year plus two-digit month: month 3 becomes "03" and month 11 stays "11".
    /// If that month's table does not exist yet, prCreateMonthWiseTables is run first. Any
    /// exception is only logged, so a failed audit write never stops the caller.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strAuditSql = string.Empty;

        try
        {
            string getMonthWithCentury = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string ExistTableName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + getMonthWithCentury + "'");
            if (ExistTableName == "0")
            {
                strAuditSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strAuditSql);
            }

            // This overload writes MasterId, OperationType and the before/after values as empty
            // literals. It binds only five values, in the order UserId, ControlName,
            // ChangeDescription, IpAddress, SessionId.
            strAuditSql = "insert into SelsalixAuditLog_" + getMonthWithCentury + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                "values(?,'',getdate(),?,?,'','','',?,?)";

            ExecuteAuditInsert(strAuditSql, (string)(Session["UserId"]), Path.GetFileName(Request.Path), ChangeDescription, (string)(Session["IPAddress"]), Session.SessionID);
        }
        catch (Exception me)
        {
            exp.WriteToLog(Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", me.ToString());
        }
    }

    /// <summary>
    /// Same monthly-table logic as the single-argument overload. Here all nine placeholders are
    /// bound, in the column order of the insert list.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string strAuditSql = string.Empty;

        try
        {
            string getMonthWithCentury = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string ExistTableName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + getMonthWithCentury + "'");
            if (ExistTableName == "0")
            {
                strAuditSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strAuditSql);
            }

            strAuditSql = "insert into SelsalixAuditLog_" + getMonthWithCentury + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                "values(?,?,getdate(),?,?,?,?,?,?,?)";

            ExecuteAuditInsert(strAuditSql, (string)(Session["UserId"]), MasterId, Path.GetFileName(Request.Path), ChangeDescription, OperationType, OldValue, NewValue, (string)(Session["IPAddress"]), Session.SessionID);
        }
        catch (Exception me)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", me.ToString());
        }
    }
    /// <summary>
    /// Both the header loop and the row loop stop one column short, so the last column of the table
    /// is never written. For the three-column UnDoneRecords table, only Code and TargetId reach the
    /// file. Values are end-trimmed and joined with commas without quoting. After writing, a popup
    /// script for strFileName is registered, at most once per request, under the key
    /// "clientScript".
    /// </summary>
    public void CreateCSVFile(DataTable dt, string strFilePath, string strFileName)
    {
        try
        {
            StreamWriter sw = new StreamWriter(strFilePath, false);
            //headers    
            string strHeader = "";
            int icount = 0;
            foreach (DataColumn dc in dt.Columns)
            {
                if (icount != dt.Columns.Count - 1)
                {
                    strHeader = strHeader + dc.ColumnName + ",";
                }
                icount++;
            }
            // Removes the trailing comma left by the loop above; a table with zero or one column
            // yields an empty header line.
            strHeader = strHeader.TrimStart();
            strHeader = strHeader.Trim(',');
            sw.Write(strHeader);
            sw.Write(sw.NewLine);
            //body    

            Object j = "";
            Object i = "";

            for (int k = 0; k < dt.Rows.Count; k++)
            {
                for (int m = 0; m < dt.Columns.Count - 1; m++)
                {

                    i = dt.Rows[k][m];
                    i = i.ToString().TrimEnd();
                    j = j.ToString() + i + ",";
                }
                // Drops the trailing comma, and j is reset below so the next row starts empty.
                j = j.ToString().TrimEnd(',');
                sw.Write(j);
                sw.Write(sw.NewLine);
                j = "";
                i = "";
            }
            sw.Close();
            string strWindowOpen = "<script language=JavaScript>window.open('" + strFileName + "','ItemLinkCSVInvalidEntries','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", strWindowOpen);
            }

        }
        catch (Exception af)
        {
            exp.WriteToLog("ItemLinkCSV ASPX.CS, CreateCSVFile with Value function", af.ToString());
        }
    }

    /// <summary>
    /// Rows are processed one at a time, each committed or rolled back on its own. A failure
    /// therefore affects only its own row, and earlier rows stay committed.
    /// </summary>
    protected void btnImportExcel_Click(object sender, EventArgs e)
    {
        lblMessage.Text = "";
        errLbl.Text = "";
        bool isNewItem = false;

        try
        {
            // GetFileName strips any client-side directory, so only the bare name is used under
            // ManualExcelSheet.
            String filename = System.IO.Path.GetFileName(FileUpload1.PostedFile.FileName);

            if (!string.IsNullOrEmpty(filename))
            {
                // The first row uses this connection and transaction. Because the finally block
                // below closes the connection after each row, later rows reopen it and begin a
                // fresh transaction.
                OdbcConnection connection = new OdbcConnection(connectionString);
                OdbcCommand command = new OdbcCommand();
                OdbcTransaction trans;
                string strQuery = string.Empty;
                connection.Open();
                trans = connection.BeginTransaction();

                DataRow dr;
                // The export handlers look this table up by the name "UnDoneRecords", so the name
                // must stay the same.
                DataTable dtempty = new DataTable("UnDoneRecords");
                DataColumn workCol = new DataColumn("Code", typeof(System.String));
                dtempty.Columns.Add(workCol);
                workCol = new DataColumn("TargetId", typeof(System.String));
                dtempty.Columns.Add(workCol);
                workCol = new DataColumn("Reason", typeof(System.String));
                dtempty.Columns.Add(workCol);

                dtMasterInfo.Columns.Add("ColumnName");
                dtMasterInfo.Columns.Add("MasterId");
                dtMasterInfo.Columns.Add("OldValue");
                dtMasterInfo.Columns.Add("NewValue");

                string filepath = Server.MapPath("ManualExcelSheet") + "\\" + filename;
                FileUpload1.PostedFile.SaveAs(filepath);
                System.Data.DataTable dt = DataSetGet(filepath, ',');

                WriteToSelsalixAuditLog("Logging in for Company Item Link Update Through CSV");

                int sno = 0;
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {
                    sno = i;
                    isNewItem = false;
                    code = dt.Rows[i][0].ToString();
                    // TargetIds are left-padded with zeros to 15 characters: "123" becomes
                    // "000000000000123", and longer values pass unchanged.
                    targetId = dt.Rows[i][1].ToString().PadLeft(15, '0');
                    Query = "";
                    // The stored TargetId decides the branch: an empty result marks the code as
                    // not yet linked (isNewItem), otherwise it is relinked from oldTargetId.
                    Query = "SELECT TargetId FROM dbo.COMPANYITEMLINK WHERE (targetID is null or targetid <> '')  AND Code = '" + code.Replace("'", "''") + "'";
                    oldTargetId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                    // A row proceeds only if the padded target exists as a Pitem ItemID and the
                    // code exists in COMPANYITEMLINK. Otherwise it is recorded with a reason in
                    // the else branch.
                    string strqry = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "Select ItemID from Pitem where ItemID='" + targetId.Replace("'", "''") + "'");
                    string distributorid = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "Select code from COMPANYITEMLINK where code='" + code.Replace("'", "''") + "'");

                    if (!string.IsNullOrEmpty(strqry) && !string.IsNullOrEmpty(distributorid))
                    {
                        if (string.IsNullOrEmpty(oldTargetId))
                        {
                            isNewItem = true;
                        }

                        if (connection.State == System.Data.ConnectionState.Closed)
                        {
                            connection.Open();
                            trans = connection.BeginTransaction();
                        }

                        string status = string.Empty;
                        try
                        {
                            // An empty status means success and is only logged. A non-empty
                            // status, such as the insert-failure message, marks the row undone.
                            // The transaction is still committed either way.
                            status = Update_CompanyItemLink(connection, trans, isNewItem, targetId, oldTargetId, code);

                            if (string.IsNullOrEmpty(status))
                            {
                                exp.WriteToLog("CompanyItemLinkCSV ", "TargetItemID: " + targetId + ", CompanyItemCode: " + code);
                            }
                            else
                            {
                                dr = dtempty.NewRow();
                                dr["Code"] = dt.Rows[sno][0].ToString();
                                dr["TargetId"] = dt.Rows[sno][1].ToString().PadLeft(15, '0');
                                dr["Reason"] = status;
                                dtempty.Rows.Add(dr);
                            }

                            trans.Commit();
                        }
                        catch (OdbcException ae)
                        {
                            // An ODBC failure inside the update rolls back this row's changes and
                            // records it as undone with a fixed reason.
                            if (trans != null)
                            {
                                trans.Rollback();

                                dr = dtempty.NewRow();
                                dr["Code"] = dt.Rows[sno][0].ToString();
                                dr["TargetId"] = dt.Rows[sno][1].ToString().PadLeft(15, '0');
                                dr["Reason"] = "Query filed in Transaction";
                                dtempty.Rows.Add(dr);
                            }
                            exp.WriteToLog("AddLink Class, Update_CompanyItemLink Function", "Error for Query :" + strQuery);
                            exp.WriteToLog("AddLink Class, Update_CompanyItemLink Function", ae.ToString());
                        }
                        finally
                        {
                            // The connection is closed after every row, which is why the check
                            // above reopens it and begins a new transaction.
                            if (connection.State == System.Data.ConnectionState.Open)
                            {
                                connection.Close();
                            }
                        }
                    }
                    else
                    {
                        string message = "";
                        dr = dtempty.NewRow();

                        dr["Code"] = dt.Rows[sno][0].ToString();
                        dr["TargetId"] = dt.Rows[sno][1].ToString().PadLeft(15, '0');

                        // Both checks can fail at once, and then both messages are concatenated
                        // into a single reason.
                        if (string.IsNullOrEmpty(strqry))
                        {
                            message = "Target ID not Exists as ItemID ";
                        }

                        if (string.IsNullOrEmpty(distributorid))
                        {
                            message += " Code not  Exists as CompanyCode in CompanyLink ";
                        }

                        dr["Reason"] = message;
                        dtempty.Rows.Add(dr);
                    }
                }
                dtempty.AcceptChanges();

                WriteToSelsalixAuditLog("Logging out for company Item Link Update Through CSV");

                // The undone rows are shown in the grid and kept in Session["dsLog"], which both
                // export buttons need.
                gvItemLinkCSV.DataSource = dtempty;
                gvItemLinkCSV.DataBind();
                DataSet dsLog = new DataSet();
                dsLog.Tables.Add(dtempty);
                Session["dsLog"] = dsLog;
                lblMessage.Text = "File Upload Successfully. Below entries dose not exists.";
                con.Close();
            }
            else
            {
                lblMessage.Text = "Please browse file to import";
            }
        }
        catch (OdbcException ors)
        {
            exp.WriteToLog("CompanyItemLinkCSV page, btnImportExcel_click method", ors.Message);
            errLbl.Text = "Error While Imporing Excel Sheet.";

            WriteToSelsalixAuditLog("Logging out for Item Link Update Through CSV with Exception");
        }
    }

    /// <summary>
    /// Does nothing unless an import has filled Session["dsLog"] in this session. The file goes to
    /// the application root, named from the user name plus a timestamp in "yyyyMMMddhhmmss" format
    /// (abbreviated month name, 12-hour clock).
    /// </summary>
    protected void btnExportToCSV_Click(object sender, EventArgs e)
    {
        string dataToWrite = string.Empty;
        string reportPath = string.Empty;

        try
        {
            if (Session["dsLog"] != null)
            {
                dataToWrite = Session["UserName"] + "_CompanyItemLinkCSVInvalidEntries_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".CSV";
                reportPath = Server.MapPath(dataToWrite);
                DataSet dsLog = new DataSet();
                dsLog = (DataSet)Session["dsLog"];
                DataTable dtt = new DataTable();
                dtt = dsLog.Tables["UnDoneRecords"];

                // An empty UnDoneRecords table produces no file, only a message.
                if (dtt.Rows.Count > 0)
                {
                    CreateCSVFile(dtt, reportPath, dataToWrite);
                }
                else
                {
                    lblMessage.Text = "Data not present";
                }
            }
        }
        catch (Exception ac)
        {
            exp.WriteToLog("ItemLinkCSV ASPX.CS, WriteToSelsalixAuditLog with Value function", ac.ToString());
        }
    }

    /// <summary>
    /// Writes the same session log as Excel-formatted text from Export_Master_Excel. The text is
    /// post-processed with SaveAsExcel only when Session["IsExcel"] is true. If Session["IsExcel"]
    /// is missing, ToString throws, and the catch below only logs it.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string total = "";
        string fileName = string.Empty;
        string p_Dirpath = string.Empty;
        string strWindowOpen = string.Empty;

        try
        {
            if (Session["dsLog"] != null)
            {
                fileName = Session["UserName"] + "_CompanyItemLinkCSVInvalidEntries_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                p_Dirpath = Server.MapPath(fileName);

                // The timestamped name is removed first because File.AppendText would otherwise
                // append to an existing file.
                if (File.Exists(p_Dirpath))
                {
                    File.Delete(p_Dirpath);
                }

                System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

                total = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], "Log", "", "", "", (DataSet)Session["dsLog"], true, true);
                System.IO.StreamWriter streamWriter2 = File.AppendText(p_Dirpath);
                streamWriter2.WriteLine(total);
                streamWriter2.Close();

                bool chkIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (chkIsExcel)
                {
                    genObj.SaveAsExcel(p_Dirpath);
                }

                strWindowOpen = "<script language=JavaScript>window.open('" + fileName + "','ItemLinkCSVInvalidEntries','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(GetType(), "clientScript", strWindowOpen);
                }
            }
        }
        catch (Exception a)
        {
            exp.WriteToLog("LogFileViewer  :Export to Excel Click", a.Message);
        }
    }

    /// <summary>
    /// Runs on the caller's connection and transaction and never commits; the caller commits or
    /// rolls back. The result is errLbl.Text, cleared on entry so a message from an earlier row
    /// does not carry over. An empty result means success. A new link copies unlinked purchases
    /// into COMPANYPURCHASES, while an existing link rescales and re-points them.
    /// </summary>
    public string Update_CompanyItemLink(OdbcConnection conn, OdbcTransaction trans, bool isNewItem, string newItemId, string strOldTargetIdReturn, string UniqueItemCode)
    {
        string sql = string.Empty;
        decimal BPCtext = 0;
        errLbl.Text = "";

        if (isNewItem == true)
        {
            int result = 0;
            // The target's BPC string is concatenated into the quantity expression below; BPCtext
            // holds its decimal value, with 0 raised to 1.
            string bottlesPerCase = genObj.ReturnScaler(connectionString, "select BPC from pitem where itemid='" + newItemId.Replace("'", "''") + "'");

            if (!string.IsNullOrEmpty(bottlesPerCase))
            {
                BPCtext = Convert.ToDecimal(bottlesPerCase);

                if (BPCtext == 0)
                {
                    BPCtext = 1;
                }
            }

            // INSERT without a column list maps values by position to COMPANYPURCHASES columns.
            // The first '?' is the new item id in the select list, and the second filters
            // A.itemcode.
            sql = " INSERT INTO COMPANYPURCHASES  SELECT c.DistributorId, a.VoucherNumber, a.VoucherDate, D.TargetId ,?";
            // Quantity is converted from the row's bottles-per-case to the target's. Example:
            // PurchaseQuantity 24, BottlePerCase 12, target BPC 6 gives (24/12)*6 = 12. A
            // BottlePerCase of 0 is treated as 1.
            sql = sql + ",((PurchaseQuantity/Case   when A.BottlePerCase= 0 then 1 ELSE A.BottlePerCase end) * " + bottlesPerCase + " ), A.FreeQuantity, A.BillNumber, A.BillDate, A.SupplierCode, A.ItemCode, "
                                                    + "A.PriceToStockiest, A.ExpiryDate, A.LastEditDate, 0 ";
            sql += "    FROM UNLINKEDCOMPANYPURCHASES A, COMPANYITEMLINK B, PDistributor C , SupplierLink D";
            sql = sql + "  WHERE A.ItemCode = B.CODE AND A.ERPCode = C.ERPCode AND D.Code=A.SupplierCode AND D.DistributorId=C.DistributorId AND A.itemcode=? ";

            exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in  if (isNewParty)  Insert Query= ", sql);
            OdbcCommand SqlCmd = new OdbcCommand(sql, conn);
            SqlCmd.Transaction = trans; SqlCmd.CommandTimeout = 0;
            SqlCmd.Parameters.AddWithValue("?", newItemId);
            SqlCmd.Parameters.AddWithValue("?", UniqueItemCode);

            result = SqlCmd.ExecuteNonQuery();

            exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in  if (isNewParty) noOfRecordAffected by Insert Query= ", result.ToString());

            // The link is set and the unlinked rows removed only after at least one purchase row
            // was copied. Zero copied rows produces an error message, which the caller records as
            // the row's reason.
            if (result > 0)
            {
                sql = "Update COMPANYITEMLINK set TargetId=? where code=?";
                exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in  if (isNewParty)  Update Query= ", sql);

                SqlCmd = new OdbcCommand(sql, conn);
                SqlCmd.Transaction = trans;
                SqlCmd.CommandTimeout = 0;
                SqlCmd.Parameters.AddWithValue("?", newItemId);
                SqlCmd.Parameters.AddWithValue("?", UniqueItemCode);
                result = SqlCmd.ExecuteNonQuery();

                // Removes only this code's unlinked purchases whose ERP code exists in
                // Pdistributor and whose code is in COMPANYITEMLINK, matching the rows the insert
                // could have copied.
                sql = "DELETE UNLINKEDCOMPANYPURCHASES FROM UNLINKEDCOMPANYPURCHASES A \r\n                              WHERE   A.itemcode=?  and  A.ErpCode in( select distinct Erpcode from Pdistributor)  and  A.itemcode in (select distinct code from COMPANYITEMLINK )";
                exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function  in  if (isNewParty)  DeleteQuery= ", sql);
                SqlCmd = new OdbcCommand(sql, conn);
                SqlCmd.Transaction = trans;
                SqlCmd.CommandTimeout = 0;
                SqlCmd.Parameters.AddWithValue("?", UniqueItemCode);
                result = SqlCmd.ExecuteNonQuery();
            }
            else
            {
                errLbl.Text = "Error while Inserting,Please contact Administrator.";
            }
        }
        else
        {
            decimal BPCtext1 = 1;

            // An existing link to the same target needs no change, and the method returns an empty
            // status.
            if (strOldTargetIdReturn != newItemId)
            {
                string bottlesPerCase = genObj.ReturnScaler(connectionString, "select BPC from pitem where itemid='" + newItemId.Replace("'", "''") + "'");
                string sqlqryBPC = genObj.ReturnScaler(connectionString, "select BPC from pitem where itemid='" + strOldTargetIdReturn.Replace("'", "''") + "'");

                // The old BPC defaults to 1 and the new one to 0 when the lookup is empty.
                // Example: quantity 24, old BPC 12, new BPC 6 gives (24/12)*6 = 12.
                if (!string.IsNullOrEmpty(sqlqryBPC))
                {
                    BPCtext1 = Convert.ToDecimal(sqlqryBPC);
                }

                if (!string.IsNullOrEmpty(bottlesPerCase))
                {
                    BPCtext = Convert.ToDecimal(bottlesPerCase);
                }

                sql = "Update  COMPANYPURCHASES  set COMPANYPURCHASES.PurchaseQuantity=( (PurchaseQuantity/'" + BPCtext1 + "') *'" + BPCtext + "' ) ,  ItemId=?   where   ItemId=?  and ItemCode=? ";

                exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in ELSE if (isNewParty)  Insert Query= ", sql);

                OdbcCommand da = new OdbcCommand();

                try
                {
                    da.CommandText = sql;
                    da.Connection = conn;
                    da.Transaction = trans;
                    da.CommandTimeout = 0;
                    da.Parameters.AddWithValue("?", newItemId);
                    da.Parameters.AddWithValue("?", strOldTargetIdReturn);
                    da.Parameters.AddWithValue("?", UniqueItemCode);
                    da.ExecuteNonQuery();

                    // The link row changes only if it still points at the old target, matching the
                    // purchase update just run in the same transaction.
                    sql = "Update COMPANYITEMLINK set TargetId=? where TargetId=? and  code=? ";

                    exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in ELSE if (isNewParty)  Update Query= ", sql);

                    da.CommandText = sql;
                    da.Connection = conn;
                    da.Transaction = trans;
                    da.CommandTimeout = 0;
                    // The command object is reused, so the previous three parameters must be
                    // cleared before rebinding.
                    da.Parameters.Clear();
                    da.Parameters.AddWithValue("?", newItemId);
                    da.Parameters.AddWithValue("?", strOldTargetIdReturn);
                    da.Parameters.AddWithValue("?", UniqueItemCode);
                    da.ExecuteNonQuery();
                }
                finally
                {
                    if (da != null)
                    {
                        ((IDisposable)da).Dispose();
                    }
                }
            }
        }

        return errLbl.Text;
    }
}

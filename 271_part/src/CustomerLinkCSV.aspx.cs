/*
 * Imports a CSV of customer link corrections, repoints TargetId values in the link tables, and
 * records each change in audit tables. It can also export the rows it rejected and hand out a
 * blank CSV template. btnImportExcel_click saves the upload, parses it with DataSetGet and checks
 * each row's target against Pcustomer. A row with a blank GroupId updates CUSTOMERLINK or
 * CUSTOMERLOG by id; a row with a GroupId updates or inserts a CUSTOMERLINKEXCEPTION row for its
 * distributor, code, group and subgroup. Rejected rows fill a grid and Session["dsLog"], which
 * btnExportExcel_Click reads, so an export only produces a file after an import in the same
 * session.
 */
using System;
using System.Data;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class CustomerLinkCSV : System.Web.UI.Page
{
    #region Variables
    /// <summary>
    /// Helper objects used throughout the page: genObj runs scalar reads and statements against the
    /// ConnectionString setting, exp builds export text and writes the error log, and areaObj
    /// writes the per-row audit entries.
    /// </summary>
    GenClass genObj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Holds the result of the most recent ExecuteSQLQuery call; it is read right after each update
    /// or insert to choose between an audit entry and an error row.
    /// </summary>
    bool successFlag;
    /// <summary>
    /// Per-row working values for the import loop. They are page fields, so each row overwrites
    /// them and they keep the last row's values until the next request creates a new page.
    /// </summary>
    string targetId = string.Empty;
    string distributorId = string.Empty;
    string code = string.Empty;
    string Query = string.Empty;
    string oldTargetId = string.Empty;
    /// <summary>
    /// Collects one row per TargetId change (column, "distributor:code", old value, new value,
    /// table) during an import. Its columns are added inside btnImportExcel_click, so adding them a
    /// second time on the same page instance would throw a duplicate column error.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    string strOldValue = string.Empty;
    string strNewValue = string.Empty;
    string strMasterId = string.Empty;
    #endregion
    /// <summary>
    /// On first load only, the message label is cleared; on postbacks the button handlers reset the
    /// labels themselves.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            // Clearing label
            lblMessage.Text = "";            
        }
    }
    /// <summary>
    /// A null value becomes an empty string, so a missing session value is stored as ''. For
    /// example, O'Brien becomes O''Brien.
    /// </summary>
    private static string SqlSafe(string value)
    {
        // Doubles single quotes so that a value cannot end its SQL string literal
        return value == null ? "" : value.Replace("'", "''");
    }
    /// <summary>
    /// Parses a delimited text file into an all-string DataTable. The first line supplies the
    /// column names, and every later line becomes a row only if it splits into exactly as many
    /// fields as the header. A plain Split is used with no quote handling, so a field that contains
    /// the separator lengthens its line and that row is dropped. For example, a line with 6 fields
    /// under a 7-column header is skipped.
    /// </summary>
    private DataTable DataSetGet(string filename, char separatorChar)
    {
        StreamReader reader = new StreamReader(filename);
        // For an empty file ReadLine returns null and the Split below throws; the caller's catch
        // then reports an import error.
        string header = reader.ReadLine();
        string[] headers = header.Split(separatorChar);

        var data = new DataTable();
        // Header names become column names as they are; two identical header names make
        // Columns.Add throw.
        foreach (string columnName in headers)
        {
            data.Columns.Add(new DataColumn(columnName));
        }
        while (!reader.EndOfStream)
        {
            string[] row = reader.ReadLine().Split(separatorChar);
            // Rows whose field count differs from the header are left out silently, so they show
            // up neither as imported nor as rejected.
            if (row.Length == data.Columns.Count)
            {
                DataRow dr = data.NewRow();
                // ItemArray fills the columns by position, which is why the count check above must
                // pass first.
                dr.ItemArray = row;
                data.Rows.Add(dr);
            }
        }
        reader.Close();

        return data;
    }
    /// <summary>
    /// Writes the rejected rows from the last import to a file under the page's folder and opens it
    /// in a new browser window. It does nothing when no import has stored Session["dsLog"] yet.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        // Exporting Log
        string Results = "";
        string strFilePath = string.Empty;
        string strFullPath = string.Empty;
        string strScript = string.Empty;

        try
        {
            if (Session["dsLog"] != null)
            {
                // The name combines the session user name, a fixed label and a timestamp in the
                // yyyyMMMddhhmmss format (abbreviated month name, 12-hour clock). The Parse of
                // Now.ToString only drops the sub-second part before formatting.
                strFilePath = (string)Session["UserName"] + "_CustomerLinkCSVInvalidEntries_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                // MapPath resolves the relative name against the page's folder, so the same
                // relative name works as the URL opened below.
                strFullPath = Server.MapPath(strFilePath);

                // File.AppendText adds to an existing file, so an older file with the same name is
                // removed first to keep only this export's content.
                if (System.IO.File.Exists(strFullPath))
                {
                    System.IO.File.Delete(strFullPath);
                }

                System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter htmlWrite = new System.Web.UI.HtmlTextWriter(stringWrite);

                // The export helper receives the CompName setting, the title "Log" and the stored
                // DataSet, and returns the text that is written to the file.
                Results = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], "Log", "", "", "", (DataSet)Session["dsLog"], true, true);

                System.IO.StreamWriter writetext = System.IO.File.AppendText(strFullPath);
                writetext.WriteLine(Results);
                writetext.Close();

                // Session["IsExcel"] must hold a value that Convert.ToBoolean accepts, such as
                // "True" or "False". Any other text throws after the file is already written, and
                // the catch only logs it.
                Boolean exportExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (exportExcel == true)
                {
                    // When the flag is set, the helper is asked to save the written file as Excel
                    // at the same path.
                    this.genObj.SaveAsExcel(strFullPath);
                }

                strScript = "<script language=JavaScript>window.open('" + strFilePath + "','CustomerLinkCSVInvalidEntries','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The script is registered only once per request under the key "clientScript"; the
                // template download uses the same key.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }
            }
        }
        catch (Exception exc)
        {
            // Only the exception message is logged and no label is set, so a failed export shows
            // the user nothing.
            exp.WriteToLog("LogFileViewer  :Export to Excel Click", exc.Message);
        }

    }
    /// <summary>
    /// Runs the CSV import. It validates and applies each row in file order, collects rejected rows
    /// with a reason, writes the collected TargetId changes to the month-wise audit table, and then
    /// shows the rejected rows. Each row is applied by its own statement as soon as it is reached,
    /// so rows before a failure stay changed.
    /// </summary>
    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        // Clearing labels
        lblMessage.Text = "";
        errLbl.Text = "";

        string customerCount = string.Empty;
        string subGroupId = string.Empty;
        string groupId = string.Empty;
        string tableName = string.Empty;
        string primaryKeyValue = string.Empty;
      
        try
        {
            // The grid is cleared first, so an import that fails in the catch below does not leave
            // the previous results on screen.
            this.grdIssueList.DataSource = null;
            this.grdIssueList.DataBind();

            // The error table has the seven template columns plus ErrorInfo; every rejected row is
            // copied into it with a reason.
            DataTable dt = new DataTable();
            DataColumn dcolumn = new DataColumn("DistributorId", typeof(System.String));
            dt.Columns.Add(dcolumn);
            dcolumn = new DataColumn("Code", typeof(System.String));
            dt.Columns.Add(dcolumn);
            dcolumn = new DataColumn("TargetId", typeof(System.String));
            dt.Columns.Add(dcolumn);
            dcolumn = new DataColumn("GroupId", typeof(System.String));
            dt.Columns.Add(dcolumn);
            dcolumn = new DataColumn("SubGroupId", typeof(System.String));
            dt.Columns.Add(dcolumn);
            dcolumn = new DataColumn("UniqueId", typeof(System.String));
            dt.Columns.Add(dcolumn);
            dcolumn = new DataColumn("TableName", typeof(System.String));
            dt.Columns.Add(dcolumn);
            dcolumn = new DataColumn("ErrorInfo", typeof(System.String));
            dt.Columns.Add(dcolumn);


            // Columns for the change list; see the dtMasterInfo field.
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("MasterId");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");
            dtMasterInfo.Columns.Add("LinkTable");

           

            // An empty client file name means no file was chosen, and nothing else runs.
            if (FileUpload1.PostedFile.FileName == "")
            {
                lblMessage.Text = "Please select File for Upload";
            }
            else
            {
                // The client's file name keeps its base name but gets a .csv extension; for
                // example, links.txt is saved as links.csv in the ManualExcelSheet folder. Only
                // the name changes: the content is always parsed as comma-separated text.
                String Filename = Path.GetFileNameWithoutExtension(Path.GetFileName(FileUpload1.PostedFile.FileName)) + ".csv";
                string ExcelPath = Server.MapPath("ManualExcelSheet") + "\\" + Filename;
                FileUpload1.PostedFile.SaveAs(ExcelPath);
                // Columns are read by position 0 to 6 below, so header names are ignored but their
                // order must match the template. A file with fewer than seven columns throws on
                // the first row and ends in the catch.
                DataTable dtExceldata = DataSetGet(ExcelPath, ',');
                
                // This opening audit entry is paired with a closing entry after the loop or in the
                // catch.
                WriteToSelsalixAuditLog("Logging in for Customer Link Update Through CSV ");
                
                for (int i = 0; i < dtExceldata.Rows.Count; i++)
                {
                    // Ids are left-padded with zeros to 15 characters, so "123" becomes
                    // "000000000000123"; values that are already 15 or more characters stay
                    // unchanged. Code is not padded.
                    distributorId = dtExceldata.Rows[i][0].ToString().PadLeft(15, '0');
                    code = dtExceldata.Rows[i][1].ToString(); //2
                    targetId = dtExceldata.Rows[i][2].ToString().PadLeft(15, '0');

                    groupId = dtExceldata.Rows[i][3].ToString();//4
                    
                    // Column 5 (UniqueId) is the row id in the link table, and column 6 names that
                    // table.
                    primaryKeyValue = dtExceldata.Rows[i][5].ToString();//6
                    tableName = dtExceldata.Rows[i][6].ToString();//7
                    
                    Query = "";
                    Query = @"select count(customerId) from Pcustomer where customerId='"+ SqlSafe(targetId) + "'";
                    customerCount = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                    // Any scalar text other than "0" counts as the target customer existing in
                    // Pcustomer; a "0" rejects the row as an unknown TargetId.
                    if (customerCount != "0")
                    {
                        // A blank GroupId means the row edits a main link table row identified by
                        // UniqueId; otherwise it edits a group-specific exception row.
                        if (groupId.Trim() == "") { //4
                            Query = "";
                            // TableName is compared case-insensitively through ToUpper; a value
                            // that is neither CUSTOMERLINK nor CUSTOMERLOG leaves Query empty.
                            if(tableName.ToUpper() == "CUSTOMERLINK")
                            {
                                Query = @"SELECT TargetId FROM dbo.CUSTOMERLINK where id = '" + SqlSafe(primaryKeyValue) + "'";
                            }

                            if (tableName.ToUpper() == "CUSTOMERLOG")
                            {
                                Query = @"SELECT TargetId FROM dbo.CUSTOMERLOG where id = '" + SqlSafe(primaryKeyValue) + "'";
                            }
                            oldTargetId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                            // An empty result means no row has that id, so the row is rejected as
                            // missing from the link table.
                            if (oldTargetId.ToString() != "")
                            {
                                // MasterId takes the form "distributor:code", for example
                                // "000000000000123:A7".
                                strMasterId = distributorId.ToString() + ":" + code.ToString();
                                // The change is recorded before the update runs, so the audit loop
                                // after the row loop writes it whether or not the update succeeds.
                                dtMasterInfo.Rows.Add("TargetId", strMasterId, oldTargetId, targetId, tableName.ToUpper());
                                Query = "";
                                if (tableName.ToUpper() == "CUSTOMERLINK")
                                {
                                    // Besides the new TargetId, the update marks the row as
                                    // relinked and stamps the session user and the database time.
                                    Query = @"update dbo.CUSTOMERLINK set TargetId = '" + SqlSafe(targetId.ToString()) + "',IsLinkUpdated='true',UserId='" + SqlSafe((string)Session["UserId"]) + "',LastEditDate = getdate() where id = '" + SqlSafe(primaryKeyValue) + "'";
                                }
                                if (tableName.ToUpper() == "CUSTOMERLOG")
                                {
                                    Query = @"update dbo.CUSTOMERLOG set TargetId = '" + SqlSafe(targetId.ToString()) + "',IsLinkUpdated='true',UserId='" + SqlSafe((string)Session["UserId"]) + "',LastEditDate = getdate() where id = '" + SqlSafe(primaryKeyValue) + "'";
                                }
                                successFlag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                                // On success, a per-row audit entry through areaObj records the
                                // distributor, code and old and new TargetId, with a MM/dd/yyyy
                                // HH:mm:ss timestamp.
                                if (successFlag)
                                {
                                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                        "CustomerLinkCSV : DistributorId : " + distributorId.ToString() + ",Code : " + code.ToString() + ",OldTargetId : " + oldTargetId + ",NewTargetId : " + targetId + " ",
                                        DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                                }
                                else
                                {
                                    // On failure, the row is copied into the error table with
                                    // padded ids, and the failing query text is written to the
                                    // error log.
                                    DataRow dr = dt.NewRow();
                                    dr["DistributorId"] = dtExceldata.Rows[i][0].ToString().PadLeft(15, '0');
                                    dr["Code"] = dtExceldata.Rows[i][1].ToString();
                                    dr["TargetId"] = dtExceldata.Rows[i][2].ToString().PadLeft(15, '0');
                                    dr["GroupId"] = dtExceldata.Rows[i][3].ToString();
                                    dr["SubGroupId"] = dtExceldata.Rows[i][4].ToString().PadLeft(15, '0');
                                    dr["UniqueId"] = dtExceldata.Rows[i][5].ToString();
                                    dr["TableName"] = dtExceldata.Rows[i][6].ToString();
                                    dr["ErrorInfo"] = "Error while adding/updating in CustomerLink.";
                                    dt.Rows.Add(dr);

                                    exp.WriteToLog("CustomerLinkCSV ExcelSheet page, SaveData function", "Error while Inserting dbo.CustomerLink");
                                    exp.WriteToLog("CustomerLinkCSV ExcelSheet page, SaveData function", Query);
                                }
                            }
                            else
                            {
                                DataRow dr = dt.NewRow();
                                dr["DistributorId"] = dtExceldata.Rows[i][0].ToString().PadLeft(15, '0');
                                dr["Code"] = dtExceldata.Rows[i][1].ToString();
                                dr["TargetId"] = dtExceldata.Rows[i][2].ToString().PadLeft(15, '0');
                                dr["GroupId"] = dtExceldata.Rows[i][3].ToString();
                                dr["SubGroupId"] = dtExceldata.Rows[i][4].ToString();
                                dr["UniqueId"] = dtExceldata.Rows[i][5].ToString();
                                dr["TableName"] = dtExceldata.Rows[i][6].ToString();
                                dr["ErrorInfo"] = "Entry not exists in Link Table";
                                dt.Rows.Add(dr);
                            }
                        }
                        else //4
                        {
                            // Group-specific rows need a SubGroupId; a blank one rejects the row
                            // with "Blank SubgroupId value."
                            subGroupId = dtExceldata.Rows[i][4].ToString().Trim(); //5

                            if(subGroupId != "") { 
                                subGroupId = subGroupId.PadLeft(15, '0'); //5

                                Query = "";
                                // A base CUSTOMERLINK row for the distributor and code must exist,
                                // because a new exception row is copied from it; without one the
                                // row is rejected.
                                Query = @"SELECT TargetId FROM dbo.CUSTOMERLINK WHERE DistributorId = '" + SqlSafe(distributorId.ToString()) + "' AND Code = '" + SqlSafe(code.ToString()) + "'";
                                oldTargetId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                                if (oldTargetId.ToString() != "")
                                {
                                    Query = "";
                                    // The exception row lookup replaces oldTargetId, so the old
                                    // value reported is the exception row's TargetId, not the base
                                    // row's.
                                    Query = @"SELECT TargetId FROM dbo.CUSTOMERLINKEXCEPTION WHERE DistributorId = '" + SqlSafe(distributorId.ToString()) + "' AND Code = '" + SqlSafe(code.ToString()) + "' and Groupid='" + SqlSafe(groupId) + "' and SubGroupId='" + SqlSafe(subGroupId) + "'";
                                    oldTargetId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                                    // An existing exception row for this group and subgroup is
                                    // updated; otherwise a new one is inserted.
                                    if (oldTargetId.Trim() != "")
                                    {
                                        strMasterId = distributorId.ToString() + ":" + code.ToString();
                                        dtMasterInfo.Rows.Add("TargetId", strMasterId, oldTargetId, targetId, "CUSTOMERLINKEXCEPTION");
                                        Query = "";
                                        Query = @"update dbo.CUSTOMERLINKEXCEPTION set TargetId = '" + SqlSafe(targetId.ToString()) + "',IsLinkUpdated='true' where DistributorId = '" + SqlSafe(distributorId.ToString()) + "' and Code = '" + SqlSafe(code.ToString()) + "' and Groupid='" + SqlSafe(groupId) + "' and SubGroupId='" + SqlSafe(subGroupId) + "'";
                                    }
                                    else
                                    {
                                        Query = "";
                                        // The insert copies name, licence, address and sales
                                        // fields from the CustomerLink row. It sets FromDate to
                                        // that row's InsertDate, ToDate to the current database
                                        // time, IsLinkUpdated to 1, and takes TargetId, GroupId
                                        // and SubGroupId from the CSV. oldTargetId is empty on
                                        // this path and no dtMasterInfo row is added, so only the
                                        // areaObj entry records the insert.
                                        Query = @"Insert into CUSTOMERLINKEXCEPTION(DistributorId,Code,Name,LicenceType,LicenceNumber,PinCode,Address,TargetId,HasSales,FromDate,ToDate,IsLinkUpdated,GroupId,SubgroupId) select [DistributorId],[Code],[Name],[LicenceType],[LicenceNo],[PinCode],[Address],'" + SqlSafe(targetId.ToString()) + @"',[HasSales],[InsertDate],getdate(),1,'"+ SqlSafe(groupId) + "','"+ SqlSafe(subGroupId.PadLeft(15, '0')) + @"' from CustomerLink where DistributorId = '" + SqlSafe(distributorId.ToString()) + "' and Code = '" + SqlSafe(code.ToString()) + "'";
                                    }
                                    successFlag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                                    if (successFlag)
                                    {
                                        // The audit text also carries the group and subgroup so
                                        // that entries for the same distributor and code can be
                                        // told apart.
                                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                            "CustomerLinkCSV :CUSTOMERLINKEXCEPTION DistributorId : " + distributorId.ToString() + ",Code : " + code.ToString() + ",OldTargetId : " + oldTargetId + ",NewTargetId : " + targetId + ",Groupid : " + groupId + " and SubGroupId : " + subGroupId + " ",
                                            DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                                    }
                                    else
                                    {
                                        DataRow dr = dt.NewRow();
                                        dr["DistributorId"] = dtExceldata.Rows[i][0].ToString().PadLeft(15, '0');
                                        dr["Code"] = dtExceldata.Rows[i][1].ToString();
                                        dr["TargetId"] = dtExceldata.Rows[i][2].ToString().PadLeft(15, '0');
                                        dr["GroupId"] = dtExceldata.Rows[i][3].ToString();
                                        dr["SubGroupId"] = dtExceldata.Rows[i][4].ToString().PadLeft(15, '0');
                                        dr["UniqueId"] = dtExceldata.Rows[i][5].ToString();
                                        dr["TableName"] = dtExceldata.Rows[i][6].ToString();
                                        dr["ErrorInfo"] = "Error while adding/updating in CUSTOMERLINKEXCEPTION.";
                                        dt.Rows.Add(dr);

                                        exp.WriteToLog("CustomerLinkCSV ExcelSheet page, SaveData function", "Error while Inserting dbo.CUSTOMERLINKEXCEPTION");
                                        exp.WriteToLog("CustomerLinkCSV ExcelSheet page, SaveData function", Query);
                                    }
                                }
                                else
                                {
                                    DataRow dr = dt.NewRow();
                                    dr["DistributorId"] = dtExceldata.Rows[i][0].ToString().PadLeft(15, '0');
                                    dr["Code"] = dtExceldata.Rows[i][1].ToString();
                                    dr["TargetId"] = dtExceldata.Rows[i][2].ToString().PadLeft(15, '0');
                                    dr["GroupId"] = dtExceldata.Rows[i][3].ToString();
                                    dr["SubGroupId"] = dtExceldata.Rows[i][4].ToString().PadLeft(15, '0');
                                    dr["UniqueId"] = dtExceldata.Rows[i][5].ToString();
                                    dr["TableName"] = dtExceldata.Rows[i][6].ToString();
                                    dr["ErrorInfo"] = "Entry not exists in Link Table";
                                    dt.Rows.Add(dr);
                                }
                            }
                            else
                            {
                                DataRow dr = dt.NewRow();
                                dr["DistributorId"] = dtExceldata.Rows[i][0].ToString().PadLeft(15, '0');
                                dr["Code"] = dtExceldata.Rows[i][1].ToString();
                                dr["TargetId"] = dtExceldata.Rows[i][2].ToString().PadLeft(15, '0');
                                dr["GroupId"] = dtExceldata.Rows[i][3].ToString();
                                dr["SubGroupId"] = dtExceldata.Rows[i][4].ToString();
                                dr["UniqueId"] = dtExceldata.Rows[i][5].ToString();
                                dr["TableName"] = dtExceldata.Rows[i][6].ToString();
                                dr["ErrorInfo"] = "Blank SubgroupId value.";
                                dt.Rows.Add(dr);
                            }
                        }
                    }
                    else
                    {
                        // The target customer was not found in Pcustomer, so the row is rejected
                        // before any link table is read.
                        DataRow dr = dt.NewRow();
                        dr["DistributorId"] = dtExceldata.Rows[i][0].ToString().PadLeft(15, '0');
                        dr["Code"] = dtExceldata.Rows[i][1].ToString();
                        dr["TargetId"] = dtExceldata.Rows[i][2].ToString().PadLeft(15, '0');
                        dr["GroupId"] = dtExceldata.Rows[i][3].ToString();
                        dr["SubGroupId"] = dtExceldata.Rows[i][4].ToString();
                        dr["UniqueId"] = dtExceldata.Rows[i][5].ToString();
                        dr["TableName"] = dtExceldata.Rows[i][6].ToString();
                        dr["ErrorInfo"] = "TargetId not exists in Selsalix Master";
                        dt.Rows.Add(dr);
                    }
                }
                // Only entries whose old and new text differ exactly are audited. For example, old
                // 000000000000050 and new 000000000000077 on CUSTOMERLINK produce
                // "CUSTOMERLINK_U_[TargetId:000000000000050]" and
                // "CUSTOMERLINK_U_[TargetId:000000000000077]" under MasterId "distributor:code".
                for (int i = 0; i < dtMasterInfo.Rows.Count; i++)
                {
                    if (dtMasterInfo.Rows[i]["OldValue"].ToString() != dtMasterInfo.Rows[i]["NewValue"].ToString())
                    {
                        strOldValue = dtMasterInfo.Rows[i]["LinkTable"].ToString() + "_U_[" + dtMasterInfo.Rows[i]["ColumnName"].ToString().Trim() + ":" + dtMasterInfo.Rows[i]["OldValue"].ToString() + "]";
                        strNewValue = dtMasterInfo.Rows[i]["LinkTable"].ToString() + "_U_[" + dtMasterInfo.Rows[i]["ColumnName"].ToString().Trim() + ":" + dtMasterInfo.Rows[i]["NewValue"].ToString() + "]";
                        WriteToSelsalixAuditLog("", dtMasterInfo.Rows[i]["MasterId"].ToString(), strOldValue, strNewValue, "Update");

                    }
                }
                // This closing audit entry ends the import session started at the opening entry.
                WriteToSelsalixAuditLog("Logging out for Customer Link Update Through CSV");
                // AcceptChanges marks the error rows as unchanged before they are bound and
                // stored.
                dt.AcceptChanges();
                this.grdIssueList.DataSource = dt;
                this.grdIssueList.DataBind();
                // The error table is wrapped in a DataSet and kept in session, because the export
                // button reads it from there on a later postback.
                DataSet dsLog = new DataSet();
                dsLog.Tables.Add(dt);
                Session["dsLog"] = dsLog;

                // The upload counts as successful even when rows were rejected; only the wording
                // changes.
                if (dt.Rows.Count > 0)
                {
                    lblMessage.Text = "File Upload Successfully. Below entries Has incorrect Data.";
                }
                else
                {
                    lblMessage.Text = "File Upload Successfully.";
                }

            }
        }
        
        catch (Exception exc)
        {
            exp.WriteToLog("OfflineEntry page, btnImportExcel_click method", exc.Message);
            errLbl.Text = "Error While Imporing Excel Sheet.";
            WriteToSelsalixAuditLog("Logging out for Customer Link Update Through CSV with exception");
        }
    }
    /// <summary>
    /// Builds a before and an after description from a table with OldValue, NewValue, GroupId and
    /// ColumnName columns, and writes them through the five-argument audit overload. Each changed
    /// row adds "label:value;", where the label is GroupId if that is set and ColumnName otherwise;
    /// the final ';' becomes ']'. For example, Name A→B and City X→Y in update mode give
    /// "CustomerDetails_U_[Name:A;City:X]" and "CustomerDetails_U_[Name:B;City:Y]".
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strInsertDescription = string.Empty;
        string strDeleteDescription = string.Empty;
        try
        {
            strInsertDescription = "";
            strDeleteDescription = "";
            // A missing Id query value is null, which is not equal to "", so it takes this branch
            // too; only an explicitly empty Id is treated as an insert.
            if (Request.QueryString["Id"] != "")
            {


                // A blank operation type means an update, which records both the old and the new
                // values.
                if (strOperationType.Trim() == "")
                {

                    strOperationType = "Update";
                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        // Values are compared after trimming, so rows that differ only in
                        // surrounding spaces are not listed.
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strInsertDescription = strInsertDescription + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strDeleteDescription = strDeleteDescription + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strInsertDescription = strInsertDescription + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strDeleteDescription = strDeleteDescription + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(strInsertDescription)) { strInsertDescription = "CustomerDetails_U_[" + strInsertDescription; }

                    
                    if (!string.IsNullOrEmpty(strDeleteDescription)) { strDeleteDescription = "CustomerDetails_U_[" + strDeleteDescription; }
                   

                }
                else
                {
                    // A non-blank operation type keeps that type and records only the old values,
                    // under a _D_ prefix.
                    strDeleteDescription = "";
                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strInsertDescription = strInsertDescription + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strInsertDescription = strInsertDescription + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(strInsertDescription)) { strInsertDescription = "CustomerDetails_D_[" + strInsertDescription; }

                    
               
                }
            }
            else
            {
                // Insert mode records only the new values, under an _I_ prefix, in the after-value
                // argument.
                strOperationType = "Insert";
                strInsertDescription = "";
                for (int i = 0; i < MasterData.Rows.Count; i++)
                {
                    if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                    {
                        if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                        {
                            strDeleteDescription = strDeleteDescription + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                        else
                        {
                            strDeleteDescription = strDeleteDescription + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                    }
                }
              if (!string.IsNullOrEmpty(strDeleteDescription)) { strDeleteDescription = "CustomerDetails_I_[" + strDeleteDescription; }
               

            }

            // The trailing ';' is swapped for the closing ']'. When no row changed, both strings
            // stay empty and are still written.
            if (strInsertDescription.Length > 0)
            {
                strInsertDescription = strInsertDescription.Substring(0, strInsertDescription.Length - 1);
                strInsertDescription = strInsertDescription + "]";
            }

         
            if (strDeleteDescription.Length > 0)
            {
                strDeleteDescription = strDeleteDescription.Substring(0, strDeleteDescription.Length - 1);
                strDeleteDescription = strDeleteDescription + "]";

            }

            this.WriteToSelsalixAuditLog("", MasterId, strInsertDescription, strDeleteDescription, strOperationType);
         
        }
        catch (Exception exc)
        {
            // The full exception is logged and nothing is rethrown, so a failed log entry does not
            // interrupt the caller.
            exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", exc.ToString());
        }
    }
    /// <summary>
    /// Writes a plain audit entry that has only a description, such as the opening and closing
    /// entries of an import. The target table name comes from the database clock: the year plus a
    /// two-digit month, so month 3 becomes "03" and month 11 stays "11". If INFORMATION_SCHEMA has
    /// no table of that name, prCreateMonthWiseTables runs before the insert. MasterId,
    /// OperationType and the before and after values are left empty.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string Query = string.Empty;
        try
        {
            // The period is computed in SQL from GetDate, so the table name follows the database
            // server's month, the same clock that getdate() uses for ChangeDateTime.
            string AuditPeriod = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            string Count = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + AuditPeriod + "'");

            if (Count == "0")
            {
                Query = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
            }
            // ControlName is the requested page's file name, for example CustomerLinkCSV.aspx.
            Query = "insert into SelsalixAuditLog_"
                   + AuditPeriod
                   + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) "
                 + "values('" + SqlSafe((string)Session["UserId"]) + "','',getdate(),'" + SqlSafe(System.IO.Path.GetFileName(Request.Path)) + "','" + SqlSafe(ChangeDescription) + "',"
                   + "'','','','" + SqlSafe((string)Session["IPAddress"]) + "','" +
                  Session.SessionID + "')";

            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);

        }
        catch (Exception exc)
        {
            // Errors are only logged, so an audit failure never stops the import.
            exp.WriteToLog(System.IO.Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", exc.ToString());
        }

    }
    /// <summary>
    /// Same table resolution as the overload above, but this version also fills MasterId,
    /// OperationType and the before and after values. The import calls it with an empty
    /// description.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string Query = string.Empty;
        try
        {
            string AuditPeriod = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            string Count = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + AuditPeriod + "'");

            if (Count == "0")
            {
                Query = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
            }
            Query = "insert into SelsalixAuditLog_"
                   + AuditPeriod
                   + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) "
                 + "values('" + SqlSafe((string)Session["UserId"]) + "','" + SqlSafe(MasterId) + "',getdate(),'" + SqlSafe(System.IO.Path.GetFileName(Request.Path)) + "','" + SqlSafe(ChangeDescription) + "',"
                 + "'" + SqlSafe(OperationType) + "','" + SqlSafe(OldValue) + "','" + SqlSafe(NewValue) + "','" + SqlSafe((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";

            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);

        }
        catch (Exception exc)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", exc.ToString());
        }

    }
    /// <summary>
    /// Writes a header-only CSV under the page's folder and opens it in a new window. Its seven
    /// column names are in the order in which the import reads them by position.
    /// </summary>
    protected void btnInsertDownload_Click(object sender, EventArgs e)
    {
        string strInsertQuery = string.Empty;
        string strFilePath = string.Empty;
        string strFullPath = string.Empty;
        string strScript = string.Empty;


        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";

        try
        {


            // The name uses the session user name and the same timestamp format as the error
            // export.
            strFilePath = (string)Session["UserName"] + "_ImportCustomerLinkCSVTemplate_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            strFullPath = Server.MapPath(strFilePath);

            // The false argument overwrites any existing file with the same name instead of
            // appending to it.
            StreamWriter strinsert = new StreamWriter(strFullPath, false);

            strInsertQuery = "Distributorid,Code,Targetid,GroupId,SubGroupId,UniqueId,TableName";
            if (strInsertQuery.Length > 0)
            {
                strinsert.Write(strInsertQuery);
                strinsert.Write(strinsert.NewLine);
            }
            strinsert.Close();
          

            // The same "clientScript" key as the export is used, so only the first script
            // registered in a request is sent.
            strScript = "<script language=JavaScript>window.open('" + strFilePath + "','ImportCustomerLinkCSVTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
            lblCreateInsertMessage.Text = "Customer Link template downloded succesfully.";


        }
        catch (Exception exc)
        {
            // The full exception is logged, and the user sees a generic error label.
            exp.WriteToLog("CustomerLinkCSV.aspx.cs :btnInsertDownload_Click()", exc.ToString());
            errCreateInsertLbl.Text = "Error while creating Item Link template";
        }



    }
}

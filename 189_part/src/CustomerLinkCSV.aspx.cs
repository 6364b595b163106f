/*
 * Imports customer-link retargeting rows from an uploaded CSV file, applies each row to the link
 * tables in SQL Server, and records rejected rows and audit entries. btnInsertDownload_Click
 * writes a header-only template whose seven columns are the ones btnImportExcel_click reads by
 * position. The import saves the upload, parses it with DataSetGet, and checks each row's TargetId
 * against Pcustomer. It then either updates CUSTOMERLINK or CUSTOMERLOG by UniqueId, or updates or
 * inserts a CUSTOMERLINKEXCEPTION row when a GroupId is given. Rejected rows are shown in
 * grdIssueList and stored in Session["dsLog"], which btnExportExcel_Click needs before it writes
 * anything. Queries are built as text with SqlText doubling apostrophes in most values, and audit
 * entries go to a month-named SelsalixAuditLog table that prCreateMonthWiseTables creates when it
 * is missing.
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
using System.IO;
using System.Data.SqlClient;

public partial class CustomerLinkCSV : System.Web.UI.Page
{
    /// <summary>
    /// genObj serves the ReturnScaler, ExecuteSQLQuery and SaveAsExcel calls, exp serves
    /// Export_Master_Excel and WriteToLog, and areaObj serves AddToAuditLog; all database calls
    /// pass the ConnectionString app setting.
    /// </summary>
    GenClass genObj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Per-row working values for the import loop. They are fields rather than locals, so each
    /// iteration overwrites them. ASP.NET builds a new page instance for each request, so they
    /// start empty on every postback.
    /// </summary>
    private string targetId = string.Empty;
    private string distributorId = string.Empty;
    private string code = string.Empty;
    /// <summary>
    /// Holds the SQL text of the current step; failure branches log it, so it must still hold the
    /// failing statement when the log call runs.
    /// </summary>
    private string Query = string.Empty;
    private string oldTargetId = string.Empty;
    private string strOldValue = string.Empty;
    private string strNewValue = string.Empty;
    private string strMasterId = string.Empty;
    /// <summary>
    /// Collects one row per TargetId change found during an import (ColumnName, MasterId, OldValue,
    /// NewValue). Its columns are added inside btnImportExcel_click, which works because each
    /// request starts with a new table that has no columns.
    /// </summary>
    private DataTable dtMasterInfo = new DataTable();
    /// <summary>
    /// Result of the most recent ExecuteSQLQuery call in the import loop; it is read right after
    /// each call, so its value never carries over between rows.
    /// </summary>
    private bool successFlag = false;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Clears the status label only on first load; on postbacks the click handlers set it
        // themselves.
        if (!Page.IsPostBack)
        {
            lblMessage.Text = "";
        }
    }

    /// <summary>
    /// Doubles every apostrophe so the value can sit inside a single-quoted T-SQL literal, e.g.
    /// ab'c becomes ab''c. Null passes through as null, and string concatenation then puts nothing
    /// between the quotes.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Parses a delimited text file into a DataTable of strings: the first line supplies the column
    /// names and each later line becomes a row. Splitting is a plain character split with no quote
    /// handling, so a quoted field holding the separator is cut in two. A line whose field count
    /// differs from the header is dropped without notice; with a seven-name header, 1,2,3 is
    /// skipped while a seven-field line is kept. Two identical header names make Columns.Add throw,
    /// and a file with no lines leaves line null so Split throws; both end in the caller's catch.
    /// </summary>
    private System.Data.DataTable DataSetGet(string filename, char separatorChar)
    {
        var sr = new StreamReader(filename);

        var line = sr.ReadLine();
        var values = line.Split(separatorChar);
        var dt = new DataTable();
        DataRow dr;

        foreach (var s in values)
        {
            dt.Columns.Add(new DataColumn(s));
        }
        while (!sr.EndOfStream)
        {
            values = sr.ReadLine().Split(separatorChar);
            if (values.Length == dt.Columns.Count)
            {
                dr = dt.NewRow();
                // ItemArray is assigned by position, so field k of the line becomes column k of
                // the row.
                dr.ItemArray = values;
                dt.Rows.Add(dr);
            }
        }
        sr.Close();
        return dt;
    }

    /// <summary>
    /// Writes the rejected rows of the last import in this session to a file in the page's folder
    /// and opens that file in a new browser window; without a prior import nothing happens.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string xls = "";
        string excelFileName = string.Empty;
        string FullFilename = string.Empty;
        string sScript = string.Empty;
        try
        {
            if (Session["dsLog"] != null)
            {
                // The name is UserName, a suffix and a yyyyMMMddhhmmss timestamp: four-digit year,
                // abbreviated month name, day, 12-hour hour, minutes and seconds. Because hh is a
                // 12-hour value, the same clock time in the morning and afternoon of one day gives
                // the same name.
                excelFileName = (string)Session["UserName"] + "_CustomerLinkCSVInvalidEntries_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

                FullFilename = Server.MapPath(excelFileName);

                // AppendText below adds to an existing file, so an older file with the same name
                // is removed first to leave only this export in it.
                if (System.IO.File.Exists(FullFilename))
                {
                    System.IO.File.Delete(FullFilename);
                }

                System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

                // The session DataSet holds the single rejection table built by the import;
                // Export_Master_Excel returns the export as one string, which is then written to
                // the file.
                xls = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], "Log", "", "", "", (DataSet)Session["dsLog"], true, true);

                StreamWriter sw = System.IO.File.AppendText(FullFilename);
                sw.WriteLine(xls);
                sw.Close();

                // Session["IsExcel"] must be set and hold true/false text. A missing value throws
                // on ToString and a non-boolean one throws in ToBoolean; either is caught and
                // logged below.
                bool sExcel = System.Convert.ToBoolean(Session["IsExcel"].ToString());

                if (sExcel)
                {
                    genObj.SaveAsExcel(FullFilename);
                }
                // The relative URL in window.open resolves against the page's own address, just as
                // MapPath resolved the same relative name, so the browser opens the file just
                // written.
                sScript = "<script language=JavaScript>window.open('" + excelFileName + "','CustomerLinkCSVInvalidEntries','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                // The key is shared with btnInsertDownload_Click, and only one script per request
                // is registered under it.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sScript);
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("LogFileViewer  :Export to Excel Click", ex.Message);
        }
    }

    /// <summary>
    /// Imports the uploaded CSV and applies each row. Columns are read by position: 0
    /// DistributorId, 1 Code, 2 TargetId, 3 GroupId, 4 SubGroupId, 5 UniqueId, 6 TableName. A
    /// header with fewer than seven names therefore makes the index reads throw and aborts the
    /// import. A failing query only rejects its own row, but an exception stops the whole loop.
    /// </summary>
    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        lblMessage.Text = "";
        errLbl.Text = "";
        string isValid = string.Empty;
        string groupId = string.Empty;
        string subGroupId = string.Empty;
        string uniqueId = string.Empty;
        string tableName = string.Empty;
        string strField = string.Empty;
        string strValue = string.Empty;
        try
        {
            // Clears the previous result grid before any work, so a failed import leaves no stale
            // rows visible.
            grdIssueList.DataSource = null;
            grdIssueList.DataBind();

            DataTable dtAlert;
            dtAlert = new DataTable();
            DataColumn dtColAlert;

            // dtAlert holds one row per rejected CSV row, with the seven input fields plus an
            // ErrorInfo text; it becomes both the grid source and the exported DataSet.
            dtColAlert = new DataColumn("DistributorId", typeof(string));
            dtAlert.Columns.Add(dtColAlert);

            dtColAlert = new DataColumn("Code", typeof(string));
            dtAlert.Columns.Add(dtColAlert);

            dtColAlert = new DataColumn("TargetId", typeof(string));
            dtAlert.Columns.Add(dtColAlert);

            dtColAlert = new DataColumn("GroupId", typeof(string));
            dtAlert.Columns.Add(dtColAlert);

            dtColAlert = new DataColumn("SubGroupId", typeof(string));
            dtAlert.Columns.Add(dtColAlert);

            dtColAlert = new DataColumn("UniqueId", typeof(string));
            dtAlert.Columns.Add(dtColAlert);

            dtColAlert = new DataColumn("TableName", typeof(string));
            dtAlert.Columns.Add(dtColAlert);

            dtColAlert = new DataColumn("ErrorInfo", typeof(string));
            dtAlert.Columns.Add(dtColAlert);

            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("MasterId");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");

            // FileName is empty when no file was chosen in the upload control.
            if (FileUpload1.PostedFile.FileName == "")
            {
                lblMessage.Text = "Please select File for Upload";
            }
            else
            {
                // GetFileName strips any client-side folder path. A non-.csv extension is
                // replaced, so links.txt and links both become links.csv. A later upload with the
                // same name replaces the saved copy.
                string fname = System.IO.Path.GetFileName(FileUpload1.PostedFile.FileName);
                if (!string.Equals(System.IO.Path.GetExtension(fname), ".csv", StringComparison.OrdinalIgnoreCase))
                {
                    fname = System.IO.Path.ChangeExtension(fname, ".csv");
                }
                string strDestination = Server.MapPath("ManualExcelSheet") + "\\" + fname;

                FileUpload1.PostedFile.SaveAs(strDestination);

                DataTable dtExcelData = DataSetGet(strDestination, ',');

                // Opening audit entry; the matching closing entry is written after the loop, or in
                // the catch when an exception occurs.
                WriteToSelsalixAuditLog("Logging in for Customer Link Update Through CSV ");

                for (int i = 0; i < dtExcelData.Rows.Count; i++)
                {
                    // PadLeft normalises the ids to 15 characters, e.g. 42 becomes
                    // 000000000000042, while longer values stay unchanged. The padded form is what
                    // every query below compares against.
                    distributorId = dtExcelData.Rows[i][0].ToString().PadLeft(15, '0');  //distributorId
                    code = dtExcelData.Rows[i][1].ToString();       //code
                    targetId = dtExcelData.Rows[i][2].ToString().PadLeft(15, '0');      //targetId
                    groupId = dtExcelData.Rows[i][3].ToString();    //groupId
                    uniqueId = dtExcelData.Rows[i][5].ToString();   //uniqueId
                    tableName = dtExcelData.Rows[i][6].ToString();  //tableName

                    Query = "";
                    // Gate for every row: the count of Pcustomer rows with this padded id comes
                    // back as text, and "0" sends the row to the rejection table.
                    Query = "select count(customerId) from Pcustomer where customerId='" + SqlText(targetId) + "'";

                    isValid = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Query);

                    if (isValid != "0")
                    {
                        // Blank GroupId: the row retargets an existing link row, identified by
                        // UniqueId, in the table named by TableName (compared case-insensitively
                        // through ToUpper). Non-blank GroupId: the row works on
                        // CUSTOMERLINKEXCEPTION, matched by DistributorId, Code, GroupId and
                        // SubGroupId.
                        if (groupId.Trim() == "")
                        {
                            Query = "";

                            if (tableName.ToUpper() == "CUSTOMERLINK")
                            {
                                Query = "SELECT TargetId FROM dbo.CUSTOMERLINK where id = '" + SqlText(uniqueId) + "'";
                            }
                            else
                                if (tableName.ToUpper() == "CUSTOMERLOG")
                                {
                                    Query = "SELECT TargetId FROM dbo.CUSTOMERLOG where id = '" + SqlText(uniqueId) + "'";
                                }

                            oldTargetId = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Query);

                            // An empty result means no row has that UniqueId, and the row is
                            // rejected as missing from the link table.
                            if (oldTargetId.ToString() != "")
                            {
                                // MasterId is DistributorId:Code, e.g. 000000000000042:C7. The
                                // change row keeps the previous and new TargetId for the audit
                                // loop that runs after the import.
                                strMasterId = distributorId.ToString() + ":" + code.ToString();
                                dtMasterInfo.Rows.Add(new object[] { "TargetId", strMasterId, oldTargetId, targetId });

                                Query = "";

                                if (tableName.ToUpper() == "CUSTOMERLINK")
                                {
                                    // Besides TargetId, the update sets IsLinkUpdated, the session
                                    // UserId and the server time on the row.
                                    Query = "update dbo.CUSTOMERLINK set TargetId = '" + SqlText(targetId.ToString()) + "',IsLinkUpdated='true',UserId='" + SqlText((string)Session["UserId"]) + "',LastEditDate = getdate() where id = '" + SqlText(uniqueId) + "'";
                                }
                                else
                                    if (tableName.ToUpper() == "CUSTOMERLOG")
                                    {
                                        Query = "update dbo.CUSTOMERLOG set TargetId = '" + SqlText(targetId.ToString()) + "',IsLinkUpdated='true',UserId='" + SqlText((string)Session["UserId"]) + "',LastEditDate = getdate() where id = '" + SqlText(uniqueId) + "'";
                                    }

                                // strField is a page field, not per-row state. The audit loop
                                // after the import prefixes every change with whichever value the
                                // last processed row set. It is CUSTOMERLINK here for both target
                                // tables.
                                strField = "CUSTOMERLINK";

                                successFlag = genObj.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Query);

                                // Success writes a per-row audit entry through AddToAuditLog;
                                // failure records the row with an ErrorInfo text and logs the
                                // query.
                                if (successFlag)
                                {
                                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), "CustomerLinkCSV : DistributorId : " + distributorId.ToString() + ",Code : " + code.ToString() + ",OldTargetId : " + oldTargetId + ",NewTargetId : " + targetId + " ", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                }
                                else
                                {
                                    DataRow dr = dtAlert.NewRow();
                                    dr["DistributorId"] = dtExcelData.Rows[i][0].ToString().PadLeft(15, '0');    //distributorId 
                                    dr["Code"] = dtExcelData.Rows[i][1].ToString();         //code
                                    dr["TargetId"] = dtExcelData.Rows[i][2].ToString().PadLeft(15, '0');    //targetId
                                    dr["GroupId"] = dtExcelData.Rows[i][3].ToString();      //groupId
                                    dr["SubGroupId"] = dtExcelData.Rows[i][4].ToString().PadLeft(15, '0');     //subGroupId
                                    dr["UniqueId"] = dtExcelData.Rows[i][5].ToString();     //uniqueId
                                    dr["TableName"] = dtExcelData.Rows[i][6].ToString();    //tableName
                                    dr["ErrorInfo"] = "Error while adding/updating in CustomerLink.";

                                    dtAlert.Rows.Add(dr);

                                    exp.WriteToLog("CustomerLinkCSV ExcelSheet page, SaveData function", "Error while Inserting dbo.CustomerLink");
                                    exp.WriteToLog("CustomerLinkCSV ExcelSheet page, SaveData function", Query);
                                }
                            }
                            else
                            {
                                DataRow dr = dtAlert.NewRow();
                                dr["DistributorId"] = dtExcelData.Rows[i][0].ToString().PadLeft(15, '0');    //distributorId 
                                dr["Code"] = dtExcelData.Rows[i][1].ToString();         //code
                                dr["TargetId"] = dtExcelData.Rows[i][2].ToString().PadLeft(15, '0');    //targetId
                                dr["GroupId"] = dtExcelData.Rows[i][3].ToString();      //groupId
                                dr["SubGroupId"] = dtExcelData.Rows[i][4].ToString();      //subGroupId
                                dr["UniqueId"] = dtExcelData.Rows[i][5].ToString();     //uniqueId
                                dr["TableName"] = dtExcelData.Rows[i][6].ToString();    //tableName
                                dr["ErrorInfo"] = "Entry not exists in Link Table";

                                dtAlert.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            // A GroupId row needs a SubGroupId; a blank one sends the row to the
                            // rejection table.
                            subGroupId = dtExcelData.Rows[i][4].ToString().Trim();
                            if (subGroupId != "")
                            {
                                subGroupId = subGroupId.PadLeft(15, '0');

                                Query = "";

                                // The base link must exist in CUSTOMERLINK for this DistributorId
                                // and Code, whatever TableName says; otherwise the row is
                                // rejected. The returned TargetId only serves as an existence
                                // check, because oldTargetId is overwritten by the next lookup.
                                Query = "SELECT TargetId FROM dbo.CUSTOMERLINK WHERE DistributorId = '" + SqlText(distributorId.ToString()) + "' AND Code = '" + SqlText(code.ToString()) + "'";

                                oldTargetId = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Query);

                                if (oldTargetId.ToString() != "")
                                {
                                    Query = "";
                                    Query = "SELECT TargetId FROM dbo.CUSTOMERLINKEXCEPTION WHERE DistributorId = '" + SqlText(distributorId.ToString()) + "' AND Code = '" + SqlText(code.ToString()) + "' and Groupid='" + SqlText(groupId) + "' and SubGroupId='" + SqlText(subGroupId) + "'";

                                    // A non-blank result means an exception row already exists and
                                    // is updated; a blank one means none exists and one is
                                    // inserted.
                                    oldTargetId = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Query);

                                    if (oldTargetId.Trim() != "")
                                    {
                                        strMasterId = distributorId.ToString() + ":" + code.ToString();
                                        // Only the update path adds a change row, so inserted
                                        // exception rows produce no entry in the audit loop after
                                        // the import.
                                        dtMasterInfo.Rows.Add(new object[] { "TargetId", strMasterId, oldTargetId, targetId });

                                        Query = "";
                                        Query = "update dbo.CUSTOMERLINKEXCEPTION set TargetId = '" + SqlText(targetId.ToString()) + "',IsLinkUpdated='true' where DistributorId = '" + SqlText(distributorId.ToString()) + "' and Code = '" + SqlText(code.ToString()) + "' and Groupid='" + SqlText(groupId) + "' and SubGroupId='" + SqlText(subGroupId) + "'";
                                    }
                                    else
                                    {
                                        Query = "";
                                        // The insert copies the link's descriptive columns from
                                        // CustomerLink and sets the new TargetId. FromDate comes
                                        // from the link's InsertDate, ToDate is the server time,
                                        // IsLinkUpdated is 1, and the group values are added.
                                        // subGroupId is already 15 characters, so PadLeft here
                                        // leaves it as is. If CustomerLink holds several rows for
                                        // the pair, each one is copied.
                                        Query = "Insert into CUSTOMERLINKEXCEPTION(DistributorId,Code,Name,LicenceType,LicenceNumber,PinCode,Address,TargetId,HasSales,FromDate,ToDate,IsLinkUpdated,GroupId,SubgroupId) select [DistributorId],[Code],[Name],[LicenceType],[LicenceNo],[PinCode],[Address],'" + SqlText(targetId.ToString()) + "',[HasSales],[InsertDate],getdate(),1,'" + SqlText(groupId) + "','" + SqlText(subGroupId.PadLeft(15, '0')) + "' from CustomerLink where DistributorId = '" + SqlText(distributorId.ToString()) + "' and Code = '" + SqlText(code.ToString()) + "'";
                                    }

                                    successFlag = genObj.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Query);

                                    strField = "CUSTOMERLINKEXCEPTION";

                                    if (successFlag)
                                    {
                                        // On the insert path oldTargetId is blank, so the audit
                                        // text shows an empty OldTargetId.
                                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), "CustomerLinkCSV :CUSTOMERLINKEXCEPTION DistributorId : " + distributorId.ToString() + ",Code : " + code.ToString() + ",OldTargetId : " + oldTargetId + ",NewTargetId : " + targetId + ",Groupid : " + groupId + " and SubGroupId : " + subGroupId + " ", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                    }
                                    else
                                    {
                                        DataRow dr = dtAlert.NewRow();
                                        dr["DistributorId"] = dtExcelData.Rows[i][0].ToString().PadLeft(15, '0');    //distributorId 
                                        dr["Code"] = dtExcelData.Rows[i][1].ToString();         //code
                                        dr["TargetId"] = dtExcelData.Rows[i][2].ToString().PadLeft(15, '0');    //targetId
                                        dr["GroupId"] = dtExcelData.Rows[i][3].ToString();      //groupId
                                        dr["SubGroupId"] = dtExcelData.Rows[i][4].ToString().PadLeft(15, '0');     //subGroupId
                                        dr["UniqueId"] = dtExcelData.Rows[i][5].ToString();     //uniqueId
                                        dr["TableName"] = dtExcelData.Rows[i][6].ToString();    //tableName
                                        dr["ErrorInfo"] = "Error while adding/updating in CUSTOMERLINKEXCEPTION.";

                                        dtAlert.Rows.Add(dr);

                                        exp.WriteToLog("CustomerLinkCSV ExcelSheet page, SaveData function", "Error while Inserting dbo.CUSTOMERLINKEXCEPTION");
                                        exp.WriteToLog("CustomerLinkCSV ExcelSheet page, SaveData function", Query);
                                    }

                                }
                                else
                                {
                                    DataRow dr = dtAlert.NewRow();
                                    dr["DistributorId"] = dtExcelData.Rows[i][0].ToString().PadLeft(15, '0');    //distributorId 
                                    dr["Code"] = dtExcelData.Rows[i][1].ToString();         //code
                                    dr["TargetId"] = dtExcelData.Rows[i][2].ToString().PadLeft(15, '0');    //targetId
                                    dr["GroupId"] = dtExcelData.Rows[i][3].ToString();      //groupId
                                    dr["SubGroupId"] = dtExcelData.Rows[i][4].ToString().PadLeft(15, '0');     //subGroupId
                                    dr["UniqueId"] = dtExcelData.Rows[i][5].ToString();     //uniqueId
                                    dr["TableName"] = dtExcelData.Rows[i][6].ToString();    //tableName
                                    dr["ErrorInfo"] = "Entry not exists in Link Table";

                                    dtAlert.Rows.Add(dr);
                                }
                            }
                            else
                            {
                                DataRow dr = dtAlert.NewRow();
                                dr["DistributorId"] = dtExcelData.Rows[i][0].ToString().PadLeft(15, '0');    //distributorId 
                                dr["Code"] = dtExcelData.Rows[i][1].ToString();         //code
                                dr["TargetId"] = dtExcelData.Rows[i][2].ToString().PadLeft(15, '0');    //targetId
                                dr["GroupId"] = dtExcelData.Rows[i][3].ToString();      //groupId
                                dr["SubGroupId"] = dtExcelData.Rows[i][4].ToString();      //subGroupId
                                dr["UniqueId"] = dtExcelData.Rows[i][5].ToString();     //uniqueId
                                dr["TableName"] = dtExcelData.Rows[i][6].ToString();    //tableName
                                dr["ErrorInfo"] = "Blank SubgroupId value.";

                                dtAlert.Rows.Add(dr);
                            }

                        }
                    }
                    else
                    {
                        DataRow dr = dtAlert.NewRow();
                        dr["DistributorId"] = dtExcelData.Rows[i][0].ToString().PadLeft(15, '0');    //distributorId 
                        dr["Code"] = dtExcelData.Rows[i][1].ToString();         //code
                        dr["TargetId"] = dtExcelData.Rows[i][2].ToString().PadLeft(15, '0');    //targetId
                        dr["GroupId"] = dtExcelData.Rows[i][3].ToString();      //groupId
                        dr["SubGroupId"] = dtExcelData.Rows[i][4].ToString();      //subGroupId
                        dr["UniqueId"] = dtExcelData.Rows[i][5].ToString();     //uniqueId
                        dr["TableName"] = dtExcelData.Rows[i][6].ToString();    //tableName
                        dr["ErrorInfo"] = "TargetId not exists in Selsalix Master";
                        dtAlert.Rows.Add(dr);
                    }
                }

                // Writes one audit entry per recorded change whose old and new TargetId differ;
                // equal values, such as re-sending the current target, are skipped. For example,
                // strField CUSTOMERLINK with old value 000000000000111 gives
                // CUSTOMERLINK_U_[TargetId:000000000000111] as the before value.
                for (int p = 0; p < dtMasterInfo.Rows.Count; p++)
                {
                    if (dtMasterInfo.Rows[p]["OldValue"].ToString() != dtMasterInfo.Rows[p]["NewValue"].ToString())
                    {
                        strOldValue = strField + "_U_[" + dtMasterInfo.Rows[p]["ColumnName"].ToString().Trim() + ":" + dtMasterInfo.Rows[p]["OldValue"].ToString() + "]";
                        strNewValue = strField + "_U_[" + dtMasterInfo.Rows[p]["ColumnName"].ToString().Trim() + ":" + dtMasterInfo.Rows[p]["NewValue"].ToString() + "]";

                        WriteToSelsalixAuditLog("", dtMasterInfo.Rows[p]["MasterId"].ToString(), strOldValue, strNewValue, "Update");
                    }
                }

                WriteToSelsalixAuditLog("Logging out for Customer Link Update Through CSV");

                // Marks the added rows as unchanged before the table is bound and stored.
                dtAlert.AcceptChanges();

                grdIssueList.DataSource = dtAlert;
                grdIssueList.DataBind();

                // The table goes into a new DataSet kept in session, which is what
                // btnExportExcel_Click checks for and exports.
                DataSet dsLog = new DataSet();
                dsLog.Tables.Add(dtAlert);
                Session["dsLog"] = dsLog;

                if (dtAlert.Rows.Count > 0)
                {
                    lblMessage.Text = "File Upload Successfully. Below entries Has incorrect Data.";
                }
                else
                {
                    lblMessage.Text = "File Upload Successfully.";
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OfflineEntry page, btnImportExcel_click method", ex.Message);
            errLbl.Text = "Error While Imporing Excel Sheet.";
            WriteToSelsalixAuditLog("Logging out for Customer Link Update Through CSV with exception");
        }
    }

    /// <summary>
    /// Builds before/after audit texts from a change table that must have ColumnName, GroupId,
    /// OldValue and NewValue columns, then writes one SelsalixAuditLog entry for MasterId. Rows
    /// whose trimmed old and new values are equal are left out. A row with a GroupId is keyed by
    /// GroupId, otherwise by ColumnName. Each part ends in ';' and the final one is swapped for
    /// ']', so Name changing from A to B gives CustomerDetails_U_[Name:A] and
    /// CustomerDetails_U_[Name:B].
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strOldValue = string.Empty;
        string strNewValue = string.Empty;

        try
        {
            strOldValue = "";
            strNewValue = "";

            // An absent Id query value gives null, which is not equal to "", so only an Id that is
            // present with an empty value takes the Insert branch.
            if (Request.QueryString["Id"] != "")
            {
                // A blank operation type means an update that records both texts. Any other value
                // keeps the caller's operation type and records only the old values, under a _D_
                // prefix.
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";

                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValue += MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValue += MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strOldValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                    }

                    // The prefix is added only when something changed, so a table with no changes
                    // leaves both texts empty.
                    if (!string.IsNullOrEmpty(strOldValue))
                    {
                        strOldValue = "CustomerDetails_U_[" + strOldValue;
                    }

                    if (!string.IsNullOrEmpty(strNewValue))
                    {
                        strNewValue = "CustomerDetails_U_[" + strNewValue;
                    }
                }
                else
                {
                    strNewValue = "";

                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValue += MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strOldValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(strOldValue))
                    {
                        strOldValue = "CustomerDetails_D_[" + strOldValue;
                    }
                }
            }
            else
            {
                // Insert records only the new values, under an _I_ prefix; the old text stays
                // empty.
                strOperationType = "Insert";
                strOldValue = "";

                for (int i = 0; i < MasterData.Rows.Count; i++)
                {
                    if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                    {
                        if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                        {
                            strNewValue += MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                        else
                        {
                            strNewValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                    }
                }

                if (!string.IsNullOrEmpty(strNewValue))
                {
                    strNewValue = "CustomerDetails_I_[" + strNewValue;
                }
            }

            // Replaces the trailing ';' with ']'. Empty texts are skipped, and the entry is still
            // written with them empty.
            if (strOldValue.Length > 0)
            {
                strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                strOldValue = strOldValue + "]";
            }

            if (strNewValue.Length > 0)
            {
                strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                strNewValue = strNewValue + "]";
            }

            WriteToSelsalixAuditLog("", MasterId, strOldValue, strNewValue, strOperationType);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }

    /// <summary>
    /// Writes a free-text audit entry with empty MasterId, OperationType and before/after values;
    /// the import uses it to mark where it starts and ends.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string screenLog = string.Empty;

        try
        {
            // The suffix is the server's current year followed by a two-digit month, six
            // characters in all. Each calendar month therefore writes to its own SelsalixAuditLog
            // table.
            string tableExtension = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            // Looks up whether this month's table exists; when the count is "0",
            // prCreateMonthWiseTables creates it before the insert.
            string isTableExists = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + tableExtension + "'");

            if (isTableExists == "0")
            {
                screenLog = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], screenLog);
            }

            // ControlName is the page's file name taken from the request path, e.g.
            // CustomerLinkCSV.aspx; UserId and IPAddress come from session.
            screenLog = "insert into SelsalixAuditLog_" + tableExtension + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + SqlText((string)Session["UserId"]) + "','',getdate(),'" + SqlText(System.IO.Path.GetFileName(Request.Path)) + "','" + SqlText(ChangeDescription) + "','','','','" + SqlText((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";
            genObj.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], screenLog);
        }
        catch (Exception ex)
        {
            exp.WriteToLog(System.IO.Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Uses the same month-table lookup and creation as the one-argument overload, but the entry
    /// also carries MasterId, OperationType and the before/after texts. The import calls it once
    /// per changed TargetId.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string screenLog = string.Empty;

        try
        {
            string tableExtension = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string isTableExists = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + tableExtension + "'");

            if (isTableExists == "0")
            {
                screenLog = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], screenLog);
            }

            screenLog = "insert into SelsalixAuditLog_" + tableExtension + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + SqlText((string)Session["UserId"]) + "','" + SqlText(MasterId) + "',getdate(),'" + SqlText(System.IO.Path.GetFileName(Request.Path)) + "','" + SqlText(ChangeDescription) + "','" + SqlText(OperationType) + "','" + SqlText(OldValue) + "','" + SqlText(NewValue) + "','" + SqlText((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";
            genObj.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], screenLog);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }

    /// <summary>
    /// Writes a header-only CSV template to the page's folder and opens it in a new window. Its
    /// seven headers are in the order the import reads by position. DataSetGet takes the first line
    /// as column names, so the header line must stay first.
    /// </summary>
    protected void btnInsertDownload_Click(object sender, EventArgs e)
    {
        string excelFileName = string.Empty;
        string FullFilename = string.Empty;
        string xls = string.Empty;
        string sScript = string.Empty;

        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";

        try
        {

            // Uses the same yyyyMMMddhhmmss timestamp as the export file, so the same 12-hour
            // clock time repeats the name.
            excelFileName = (string)Session["UserName"] + "_ImportCustomerLinkCSVTemplate_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            FullFilename = Server.MapPath(excelFileName);

            // With append set to false, a file of the same name is replaced rather than extended.
            StreamWriter sw1 = new StreamWriter(FullFilename, false);

            xls = "Distributorid,Code,Targetid,GroupId,SubGroupId,UniqueId,TableName";
            if (xls.Length > 0)
            {
                sw1.Write(xls);
                // The line break ends the header, so the first data line a user adds starts on a
                // new line and is not merged into the column names.
                sw1.Write(sw1.NewLine);
            }

            sw1.Close();

            sScript = "<script language=JavaScript>window.open('" + excelFileName + "','ImportCustomerLinkCSVTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sScript);
            }

            lblCreateInsertMessage.Text = "Customer Link template downloded succesfully.";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerLinkCSV.aspx.cs :btnInsertDownload_Click()", ex.ToString());
            errCreateInsertLbl.Text = "Error while creating Item Link template";
        }
    }
}

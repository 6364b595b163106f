/*
 * Reads an uploaded Excel workbook of customer records, checks each row against database settings
 * and lookups, and turns the result into either an error workbook or a CSV. btnReadExcel_Click
 * saves the upload and passes it to ReadExcelToTable. It then calls ValidateExcelSheet, which
 * writes error markers into each row, shows either the import or the export button, and stores the
 * table in Session["dtCustomerData"]. btnExportToExcel_Click and btnCreateCSV_Click only read that
 * session table, so validation has to run first in the same session. btnCreateCSV_Click adds
 * lookup IDs through AddIdsInCSV and builds the text with ExportToCSV. Exceptions are logged
 * through the export helper and then swallowed, so a failing step ends quietly and shows no error
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Data;
using System.Configuration;
using OleDbExcel;
using System.IO;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Text;
using Excel = Microsoft.Office.Interop.Excel;

public partial class CustomerMasterCSV : System.Web.UI.Page
{
    /// <summary>
    /// Helper instance used by every catch block to write to the log; ReadExcelToTable also calls
    /// its static ExcelConnectionString.
    /// </summary>
    Export export = new Export();
    /// <summary>
    /// One ODBC connection per page instance, shared by every OdbcDataAdapter in
    /// ValidateExcelSheet. It is never opened here: when a closed connection is handed to
    /// DataAdapter.Fill, the adapter opens it for that call and closes it again.
    /// </summary>
    OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

    /// <summary>
    /// Nothing runs on load. The only state kept between postbacks is the validated table in
    /// Session["dtCustomerData"].
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
       
    }

    /// <summary>
    /// Entry point of the flow: save the posted file, read its sheet, then validate. An empty file
    /// name does nothing. When the sheet has no data rows, validation is skipped and the session
    /// keeps whatever it held before.
    /// </summary>
    protected void btnReadExcel_Click(object sender, EventArgs e)
    {
        if (!string.IsNullOrEmpty(FileUpload.PostedFile.FileName))
        {
            // GetFileName drops any directory part the browser sent, so the file always lands
            // directly inside SelectedFiles. If the posted name ends in a separator, the result is
            // empty and the read at 44 is skipped.
            string filename = Path.GetFileName(FileUpload.PostedFile.FileName);
            string serverFilePath = Server.MapPath(@"SelectedFiles\");
            string filePath = Server.MapPath(@"SelectedFiles\" + filename);
            // The folder is created on the first upload so that SaveAs has somewhere to write.
            if (!Directory.Exists(serverFilePath))
            {
                Directory.CreateDirectory(serverFilePath);
            }
            FileUpload.PostedFile.SaveAs(filePath);
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            if (!string.IsNullOrEmpty(filename))
            {
                ds = ReadExcelToTable(filePath);
            }
            // Only the first table that ReadExcelToTable filled is validated. That table comes
            // from the single sheet chosen there.
            if (ds.Tables[0].Rows.Count > 0)
            {
                ValidateExcelSheet(ds.Tables[0]);
                // This text is set whatever the outcome of validation. Whether rows failed shows
                // only through which button ValidateExcelSheet left visible.
                successLabel.Text = "Data validated..";
            }
        }
    }
    /// <summary>
    /// Opens the workbook through the ACE OLE DB provider and lists its tables from the schema. It
    /// picks the last listed table whose name lacks "FilterDatabase" and fills a DataSet from
    /// SELECT * on it. On any exception the message is logged and the caller gets whatever the
    /// DataSet held, often no tables at all.
    /// </summary>
    private DataSet ReadExcelToTable(string path)
    {
       
        string connString = string.Empty;
        string strSheetName = string.Empty;
        string strFileType = string.Empty;
        DataTable dtexcelSheetName = new DataTable();
        DataSet ds = new DataSet();
        try
        {
            // GetExtension keeps the dot and the comparisons below are case-sensitive. Any
            // extension other than exactly ".xlsx" or ".xls", such as ".XLSX", leaves connString
            // empty, so opening fails and the error is logged.
            strFileType = Path.GetExtension(path);

            if (strFileType == ".xlsx")
            {
                // HDR=Yes makes the first sheet row the column names, which ValidateExcelSheet
                // later reads by header text such as "City". IMEX=1 asks the provider to read
                // columns of mixed type as text.
                connString = Export.ExcelConnectionString("Microsoft.ACE.OLEDB.12.0", path, "Excel 8.0;HDR=Yes;IMEX=1");
            }
            else if (strFileType == ".xls")
            {
                connString = Export.ExcelConnectionString("Microsoft.ACE.OLEDB.12.0", path, "Excel 12.0;HDR=Yes;IMEX=1");
            }
            OleDbConnection con = new OleDbConnection(connString);
            try
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                con.Open();
                // The fourth restriction filters on TABLE_TYPE, so only worksheets and named
                // ranges of type "Table" come back, each in a TABLE_NAME column.
                dtexcelSheetName = con.GetOleDbSchemaTable(OleDbExcel.OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" });
                //GET THE NAME OF TABLE
                foreach (DataRow dr in dtexcelSheetName.Rows)
                {
                    // Excel adds hidden "_FilterDatabase" names for sheets that use an autofilter,
                    // and these are skipped. Each remaining name overwrites the previous one, so
                    // with several sheets only the last listed is read.
                    if (!dr["TABLE_NAME"].ToString().Contains("FilterDatabase"))
                    {
                        strSheetName = dr["TABLE_NAME"].ToString();
                    }
                }
                // Sheet names come back from the provider with a trailing "$" and may contain
                // spaces, which is why the name is bracketed. If no table qualified, the name is
                // empty and the query fails inside the try.
                string selectQuery = string.Format("SELECT * FROM [{0}]", strSheetName);
                // The adapter is built from the connection string, not from con, so it manages a
                // separate connection of its own. con served only the schema lookup.
                OleDbDataAdapter ExcelAdapter = new OleDbDataAdapter(selectQuery, connString);
                // Fill creates a table named "Table" in ds with one row per sheet row below the
                // header. The caller reads it as Tables[0].
                ExcelAdapter.Fill(ds);
                {
                    DataTable dtexcel = new DataTable();
                    // fill excel data into datatable
                    ExcelAdapter.Fill(dtexcel);
                    con.Close();
                }

            }
            finally
            {
                // Dispose releases the schema connection even when the schema read or Fill throws.
                // The outer catch then logs the error.
                if (con != null)
                    ((IDisposable)con).Dispose();
            }

        }
        catch (Exception ex)
        {
            // Only the message is logged. The method still returns ds, so callers cannot tell a
            // failed read from a workbook with no rows.
            export.WriteToLog("ReadExcelToTable ----  ", ex.Message);
        }
        return ds;
    }

    /// <summary>
    /// Cleans the sheet table, loads the validation settings once, then checks each row column by
    /// column and records problems in added columns. Every check follows the same pattern: the
    /// first problem sets ErrorStatus and ErrorRemarks, and later ones are appended after a comma.
    /// Mandatory and category problems also set StatusFlag, which decides between the import and
    /// export buttons. Duplicate and soundex findings only add text and do not block import. Rows
    /// are copied into sortedTableset, which is stored in the session at the end.
    /// </summary>
    private void ValidateExcelSheet(DataTable dt)
    {
        try
        {
            SqlConnection con = null;
            // A single SqlConnection is opened and closed around each group of queries in turn.
            // Calling Open on it while it is already open would throw, so each Open below is
            // paired with a Close before the next one.
            con = new SqlConnection(ConfigurationManager.AppSettings["SqlConnectionString"]);
            SqlCommand cmd = new SqlCommand();
            DataTable dtAreaCustomers = new DataTable();
            DataTable dtLicenceDuplicates = new DataTable();
            string groupName = string.Empty;
            string columnNames = string.Empty;
            string columnName = string.Empty;
            string columnValue = string.Empty;
            string mappedUsername = string.Empty;
            string duplicateColumns = string.Empty;
            string columnID = string.Empty;
            string isDuplicate = string.Empty;
            string excelOutletDuplicates = string.Empty;
            string licenceOutletDuplicates = string.Empty;
            string duplicateQuery = string.Empty;
            string cityColumns = string.Empty;
            string PanValidation = string.Empty;
            string cityQuery = string.Empty;
            string cityID = string.Empty;

            string errorStatus = string.Empty;
            string errorRemarks = string.Empty;
            // For deleting extra columns in dt table 
            for (int col = dt.Columns.Count - 1; col >= 0; col--)
            {
                // For a column with a blank header, the provider invents the name F plus its
                // 1-based position. The 8th column, at index 7, arrives as "F8" and is dropped.
                // Walking from the last index down keeps the indexes of columns not yet visited
                // valid as columns are removed.
                if (dt.Columns[col].ColumnName.Contains("F" + (col + 1)))
                {
                    dt.Columns.Remove(dt.Columns[col]);
                    dt.AcceptChanges();
                }
            }
            // For deleting empty rows in dt table 
            for (int row = dt.Rows.Count - 1; row >= 0; row--)
            {
                // A row counts as empty when its first cell is empty. DBNull also prints as an
                // empty string. The loop runs backwards for the same index reason as the column
                // loop.
                if (string.IsNullOrEmpty(dt.Rows[row][0].ToString()))
                {
                    dt.Rows.Remove(dt.Rows[row]);
                    dt.AcceptChanges();
                }
            }
            // These columns are added after trimming so the blank-header check never sees them.
            // StatusFlag and Duplicate are used only inside this method and are removed before the
            // table is stored in the session.
            dt.Columns.Add("ErrorStatus", typeof(string));
            dt.Columns.Add("ErrorRemarks", typeof(string));
            dt.Columns.Add("Soundex", typeof(string));
            dt.Columns.Add("StatusFlag", typeof(string));
            dt.Columns.Add("Duplicate", typeof(string));
            // Clone copies the full schema, including the five new columns, but no rows. Validated
            // rows are copied into it later.
            DataTable sortedTableset = dt.Clone();
            Int32 sortedRowCount = 0;
            con.Open();
            // FOR XML PATH('') joins every mandatory alias into one comma-terminated string, such
            // as "City,Pan Number,". Later checks test column names against it with Contains, so
            // any header that is a substring of the list matches.
            columnNames = "SELECT SUBSTRING((SELECT columnnamealias + ',' FROM TemplateDetails where ismandatory='true' FOR XML PATH('')),0,200000)";
            cmd = new SqlCommand(columnNames, con);
            cmd.CommandType = CommandType.Text;
            string mandatoryColumns = cmd.ExecuteScalar().ToString();
            // cityQuery becomes the name of the area level treated as "city". It is pasted into
            // later SQL as a column name, with "id" appended for the id column. If the level were
            // Town, queries would use the columns Town and Townid.
            cityColumns = "select distinct levelname from AreaLevelSequence,settings where settings.name=AreaLevelSequence.SeqNo and settings.id='pdistributorcity'";
            cmd = new SqlCommand(cityColumns, con);
            cmd.CommandType = CommandType.Text;
            cityQuery = cmd.ExecuteScalar().ToString();
            groupName = "select name from settings where id='Title'";
            cmd = new SqlCommand(groupName, con);
            cmd.CommandType = CommandType.Text;
            columnName = cmd.ExecuteScalar().ToString();
            // The Title setting is a comma-separated list of words. They are removed from outlet
            // names at the end of the name check.
            string[] setting = columnName.Split(',');
            duplicateColumns = "select name from settings where id='duplicateCustomer'";
            cmd = new SqlCommand(duplicateColumns, con);
            cmd.CommandType = CommandType.Text;
            // The duplicateCustomer setting is pasted in as the select list of the area customer
            // query. The first column it yields is compared with each row's combined name key.
            isDuplicate = cmd.ExecuteScalar().ToString();
            // For Pan no validation
            PanValidation = "select name from settings where id='PanNoValidationKey'";
            cmd = new SqlCommand(PanValidation, con);
            cmd.CommandType = CommandType.Text;
            // A PAN cell equal to this setting, ignoring case, skips every PAN check. The variable
            // now holds the value rather than its query.
            PanValidation = cmd.ExecuteScalar().ToString();
            DataTable dt1 = new DataTable();
            // Each row maps a sheet header, in columnNameAlias, to a "table.column" text in
            // ColumnName. These rows drive the per-column category checks. Column 0 is ColumnName
            // and column 1 is the alias.
            string getDetails = "select ColumnName,columnNameAlias from templatedetails where isexist='true'";
            OdbcDataAdapter adaptergetDetails = new OdbcDataAdapter(getDetails, odbcconn);
            adaptergetDetails.Fill(dt1);
            con.Close();
            // Allowed payee codes. The check at 370 tests the upper-cased cell with Contains
            // against this whole string.
            string DefaultPayeeType= "DG,KR";
            foreach (DataRow dr in dt.Rows)
            {
                String status = string.Empty;
                String remarks = string.Empty;
                string excelCity = string.Empty;
                string outletName = string.Empty;
                string areaIDForType = string.Empty;
                string statusID = string.Empty;
                string soundex = string.Empty;
                string excelLicence;
                string soundexText = string.Empty;
                string excelCusCategory;
                string defaultPayeeType;
                SqlCommand cmdCheckID;
                DataSet ds1upl;
                OdbcDataAdapter adapterChkDetails;
                string check;
                // The row indexer by name throws when a header is missing, for example "City" or
                // "Licence Number". The outer catch then logs the error and ends validation for
                // every row, and nothing new is stored in the session.
                excelCity = dr["City"].ToString();
                excelLicence = dr["Licence Number"].ToString();
                excelCusCategory = dr["Customer Category"].ToString();
                outletName = dr["outlet/customer name"].ToString();
                outletName = outletName.Replace(" ", "");
                outletName = Regex.Replace(outletName, @"[^0-9a-zA-Z]+", "");
                con.Open();
                // Looks up the id of the row's city at the configured level. When no city matches,
                // wIDs is null, areaIDForType stays empty and the area queries below are skipped.
                cityID = "select  " + cityQuery + "id from arealevelmaster where " + cityQuery + "=@city";
                cmd = new SqlCommand(cityID, con);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@city", excelCity);
                object wIDs = cmd.ExecuteScalar();
                areaIDForType = "";
                if (wIDs != null)
                {
                    areaIDForType = cmd.ExecuteScalar().ToString();
                }
                if (!string.IsNullOrEmpty(areaIDForType))
                {
                    ds1upl = new DataSet();
                    // Loads the configured columns of every customer whose area sits under an
                    // AreaParentList entry whose AreaParentId text contains the city id. The
                    // results feed the outlet-name duplicate check.
                    string customerQuery = "select " + isDuplicate + " from pcustomer where AREAID in (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + areaIDForType + "%')) ";
                    adapterChkDetails = new OdbcDataAdapter(customerQuery, odbcconn);
                    // A CommandTimeout of 0 makes the command wait with no time limit.
                    adapterChkDetails.SelectCommand.CommandTimeout = 0;
                    adapterChkDetails.Fill(ds1upl);
                    dtAreaCustomers = ds1upl.Tables[0];
                    DataSet ds2upll = new DataSet();
                    duplicateQuery = "select  distinct party from pcustomer where AREAID in (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + areaIDForType + "%')) and LicenceNo=? ";
                    adapterChkDetails = new OdbcDataAdapter(duplicateQuery, odbcconn);
                    adapterChkDetails.SelectCommand.CommandTimeout = 0;
                    // ODBC binds parameters by position to the "?" marker, so the name given here
                    // is ignored. The result is the distinct party names in the area that already
                    // use this licence.
                    adapterChkDetails.SelectCommand.Parameters.AddWithValue("@LicenceNo", excelLicence);
                    adapterChkDetails.Fill(ds2upll);
                    dtLicenceDuplicates = ds2upll.Tables[0];
                }
                con.Close();
                // Every column is visited, including the five added ones. Each check below is
                // keyed on the column name, so the column order sets the order in which messages
                // are appended.
                foreach (DataColumn dc in dt.Columns)
                {
                    columnName = dc.ColumnName;
                    columnValue = dr[columnName].ToString();
                    defaultPayeeType = dr["Default Payee Type"].ToString();
                    // Contains is a substring test on the joined alias list, not an exact match on
                    // one alias.
                    if (mandatoryColumns.Contains(columnName))
                    {
                        if (string.IsNullOrEmpty(columnValue))
                        {
                            status = dr["ErrorStatus"].ToString();
                            remarks = dr["ErrorRemarks"].ToString();
                            // First problem on the row: its text replaces the empty fields. For a
                            // row missing City and then Pan Number, ErrorStatus ends as
                            // "[Mandatory(City)],[Mandatory(Pan Number)]" and StatusFlag as
                            // "Mandatory,Mandatory".
                            if (string.IsNullOrEmpty(status) && string.IsNullOrEmpty(remarks))
                            {
                                dr["ErrorStatus"] = "[Mandatory(" + columnName + ")]";
                                dr["ErrorRemarks"] = "[" + columnName + " is mandarory]";
                                dr["StatusFlag"] = "Mandatory";
                            }
                            else
                            {
                                dr["ErrorStatus"] = dr["ErrorStatus"] + ",[Mandatory(" + columnName + ")]";
                                dr["ErrorRemarks"] = dr["ErrorRemarks"] + ",[" + columnName + " is mandarory]";
                                dr["StatusFlag"] = dr["StatusFlag"] + ",Mandatory";

                            }
                        }
                        // In a mandatory column the word "unknown", in any letter case, counts as
                        // missing. Non-mandatory columns accept it.
                        if (!string.IsNullOrEmpty(columnValue) && columnValue.ToLower() == "unknown")
                        {
                            status = dr["ErrorStatus"].ToString();
                            remarks = dr["ErrorRemarks"].ToString();
                            if (string.IsNullOrEmpty(status) && string.IsNullOrEmpty(remarks))
                            {
                                dr["ErrorStatus"] = "[Mandatory(" + columnName + ")]";
                                dr["ErrorRemarks"] = "[" + columnName + " is mandarory and can't be unknown]";
                                dr["StatusFlag"] = "Mandatory";
                            }
                            else
                            {
                                dr["ErrorStatus"] = dr["ErrorStatus"] + ",[Mandatory(" + columnName + ")]";
                                dr["ErrorRemarks"] = dr["ErrorRemarks"] + ",[" + columnName + " is mandarory and can't be unknown]";
                                dr["StatusFlag"] = dr["StatusFlag"] + ",Mandatory";

                            }
                        }
                    }
                    //For Validating Category
                    for (int isChk = 0; isChk < dt1.Rows.Count; isChk++)
                    {
                        string columAlias = dt1.Rows[isChk][1].ToString();
                        string tableColumn = dt1.Rows[isChk][0].ToString();
                        string[] arrlist = tableColumn.Split('.');
                        // The header match ignores case. Template rows with an empty ColumnName
                        // never trigger a lookup.
                        if (columnName.ToLower() == columAlias.ToLower() && !string.IsNullOrEmpty(tableColumn))
                        {
                            foreach(string arr in arrlist)
                            {
                                string tableName = arrlist[0];
                                string tableColumnName = arrlist[1];
                                con.Open();
                                check = "";
                                // For subgroupmaster, the column part of "table.column" is used as
                                // the groupid value. With "subgroupmaster.5", the query counts
                                // names equal to the cell within group 5. Empty cells are not
                                // looked up.
                                if (tableName.ToLower() == "subgroupmaster" && !string.IsNullOrEmpty(columnValue))
                                {
                                    check = " select count(*) from " + tableName + " where groupid='" + tableColumnName + "' and name = @value";

                                }
                                // For arealevelmaster, the query counts areas whose city-level
                                // column equals the cell. It runs even when the cell is empty.
                                if (tableName.ToLower() == "arealevelmaster" && !string.IsNullOrEmpty(cityQuery))
                                {
                                    check = " select count(*) from " + tableName + " where " + cityQuery + " = @value";
                                }
                                // For usermaster, the query returns the name of a type 2 user
                                // whose configured column equals the cell. The sales
                                // representative name is kept only for the error text.
                                if (tableName.ToLower() == "usermaster")
                                {
                                    mappedUsername = dr["Mapped Sales representative Name"].ToString();
                                    check = " select name from " + tableName + " where " + tableColumnName + " = @value and type=2";
                                }
                                if (!string.IsNullOrEmpty(check))
                                {
                                    cmdCheckID = new SqlCommand(check, con);
                                    cmdCheckID.CommandTimeout = 0;
                                    cmdCheckID.Parameters.AddWithValue("@value", columnValue);
                                    object wID = cmdCheckID.ExecuteScalar();
                                    // When a row comes back, check takes its value. Otherwise
                                    // check still holds the query text.
                                    if (wID != null && wID != DBNull.Value)
                                    {
                                        check = wID.ToString();
                                    }
                                }
                                
                                // Only a result of exactly "0" flags the row. A count of one or
                                // more, a name, or leftover query text all pass.
                                if (check == "0")
                                {
                                    status = dr["ErrorStatus"].ToString();
                                    remarks = dr["ErrorRemarks"].ToString();
                                    if (string.IsNullOrEmpty(status) && string.IsNullOrEmpty(remarks))
                                    {
                                        dr["ErrorStatus"] = "[Category(" + columnName + ")]";
                                        if (tableName.ToLower() == "usermaster")
                                        {
                                            dr["ErrorRemarks"] = "[" + columnName + " " + columnValue + " does not belongs to " + mappedUsername + "]";
                                        }
                                        else
                                        {
                                            dr["ErrorRemarks"] = "[" + columnName + " " + columnValue + " does not exist in database]";
                                        }

                                        dr["StatusFlag"] = "Category";
                                    }
                                    else
                                    {
                                        dr["ErrorStatus"] = dr["ErrorStatus"] + ",[Category(" + columnName + ")]";
                                        if (tableName.ToLower() == "usermaster")
                                        {
                                            dr["ErrorRemarks"] = dr["ErrorRemarks"] + ",[" + columnName + " " + columnValue + " does not belongs to " + mappedUsername + "] ";
                                        }
                                        else
                                        {
                                            dr["ErrorRemarks"] = dr["ErrorRemarks"] + ",[" + columnName + " " + columnValue + " does not exist in database]";
                                        }

                                        dr["StatusFlag"] = dr["StatusFlag"] + ",Category";
                                    }
                                    con.Close();
                                    // After the first failure for this template entry the loop
                                    // stops, so one entry adds at most one category message.
                                    break;
                                }
                                con.Close();
                            }
                        }
                    }
                    // Runs only at the payee column and only for a non-empty value. A value such
                    // as "XY" is not found in "DG,KR" and is flagged.
                    if(columnName.ToLower() == "default payee type" && !string.IsNullOrEmpty(defaultPayeeType) && !DefaultPayeeType.Contains(defaultPayeeType.ToUpper()))
                    {
                        status = dr["ErrorStatus"].ToString();
                        remarks = dr["ErrorRemarks"].ToString();
                        if (string.IsNullOrEmpty(status) && string.IsNullOrEmpty(remarks))
                        {
                            dr["ErrorStatus"] = "[Category(" + columnName + ")]";
                            dr["ErrorRemarks"] = "[Invalid Default Payee Type (Should be DG or KR)]";
                            dr["StatusFlag"] = "Category";
                        }
                        else
                        {
                            dr["ErrorStatus"] = dr["ErrorStatus"] + ",[Category(" + columnName + ")]";
                            dr["ErrorRemarks"] = dr["ErrorRemarks"] + ",[Invalid Default Payee Type(Should be DG or KR)]";
                            dr["StatusFlag"] = dr["StatusFlag"] + ",Category";
                        }
                    }
                    if (columnName.ToLower() == "corporation warehouse mapping for corporation market customers")
                    {
                        // && binds tighter than ||. The row is flagged when the mapping mentions
                        // distributor and the payee is not DG, or when the mapping is empty but a
                        // payee is given. For example, "Distributor A" with payee "KR" is flagged,
                        // and so is an empty cell with payee "DG".
                        if (columnValue.ToLower().Contains("distributor") && defaultPayeeType.ToUpper() != "DG" || string.IsNullOrEmpty(columnValue)&&!string.IsNullOrEmpty(defaultPayeeType))
                        {
                            status = dr["ErrorStatus"].ToString();
                            remarks = dr["ErrorRemarks"].ToString();
                            if (string.IsNullOrEmpty(status) && string.IsNullOrEmpty(remarks))
                            {
                                dr["ErrorStatus"] = "[Category(" + columnName + ")]";
                                dr["ErrorRemarks"] = "[Invalid Default Payee Type for distributor]";
                                dr["StatusFlag"] = "Category";
                            }
                            else
                            {
                                dr["ErrorStatus"] = dr["ErrorStatus"] + ",,[Category(" + columnName + ")]";
                                dr["ErrorRemarks"] = dr["ErrorRemarks"] + ",[Invalid Default Payee Type for distributor]";
                                dr["StatusFlag"] = dr["StatusFlag"] + ",,Category";
                            }
                        }
                        // A mapping mentioning corporation requires payee KR. A value containing
                        // both words can trigger both messages.
                        if (columnValue.ToLower().Contains("corporation") && defaultPayeeType.ToUpper() != "KR")
                        {
                            status = dr["ErrorStatus"].ToString();
                            remarks = dr["ErrorRemarks"].ToString();
                            if (string.IsNullOrEmpty(status) && string.IsNullOrEmpty(remarks))
                            {
                                dr["ErrorStatus"] = "[Category(" + columnName + ")]";
                                dr["ErrorRemarks"] = "[Invalid Default Payee Type for corporation]";
                                dr["StatusFlag"] = "Category";
                            }
                            else
                            {
                                dr["ErrorStatus"] = dr["ErrorStatus"] + ",,[Category(" + columnName + ")]";
                                dr["ErrorRemarks"] = dr["ErrorRemarks"] + ",[Invalid Default Payee Type for corporation]";
                                dr["StatusFlag"] = dr["StatusFlag"] + ",[,Category]";
                            }
                        }
                    }
                    // The trimmed value must parse as an Int32 and be at most six characters long.
                    // "560001" passes, while "56-001" and "1234567" fail. The trimmed text is not
                    // written back to the row.
                    if (columnName.ToLower() == "postal code")
                    {
                        columnValue = columnValue.Trim();
                        bool resultCheck = int.TryParse(columnValue, out int Result);
                        if (!resultCheck || columnValue.Length > 6)
                        {
                            status = dr["ErrorStatus"].ToString();
                            remarks = dr["ErrorRemarks"].ToString();
                            if (string.IsNullOrEmpty(status) && string.IsNullOrEmpty(remarks))
                            {
                                dr["ErrorStatus"] = "[Mandatory(" + columnName + ")]";
                                dr["ErrorRemarks"] = "[" + columnName + " is not in correct format]";
                                dr["StatusFlag"] = "Mandatory";
                            }
                            else
                            {
                                dr["ErrorStatus"] = dr["ErrorStatus"] + ",[Mandatory(" + columnName + ")]";
                                dr["ErrorRemarks"] = dr["ErrorRemarks"] + ",[" + columnName + " is not in correct format]";
                                dr["StatusFlag"] = dr["StatusFlag"] + ",Mandatory";

                            }
                        }
                    }
                    if (columnName.ToLower() == "pan number")
                    {
                        // Spaces are removed before comparing with the skip value and matching the
                        // pattern, so "ABCDE 1234 F" is tested as "ABCDE1234F".
                        columnValue = columnValue.Replace(" ", "");
                        if (columnValue.ToLower() != PanValidation.ToLower())
                        {
                            // The pattern asks for five capital letters, four digits and one
                            // capital letter. It is case-sensitive and not anchored, so it can
                            // also match inside a longer string, and lowercase input finds
                            // nothing.
                            MatchCollection mc = Regex.Matches(columnValue, @"[A-Z]{5}\d{4}[A-Z]{1}");
                            string PAN = string.Empty;
                            string CustomerGroup = string.Empty;
                            Int32 listCount = 0;
                            foreach (Match m in mc)
                            {
                                PAN = m.ToString();
                                con.Open();
                                // Collects the distinct customer groups of existing outlets that
                                // share this PAN, as one comma-terminated string.
                                string CustomerGroupChk = "SELECT SUBSTRING((SELECT distinct customergroup + ','  from pcustomer,outlets where outlets.pan='" + PAN + "' and pcustomer.customerid=outlets.customerid FOR XML PATH('')),0,200000)";
                                cmd = new SqlCommand(CustomerGroupChk, con);
                                cmd.CommandType = CommandType.Text;
                                CustomerGroup = cmd.ExecuteScalar().ToString();
                                con.Close();
                                if (!string.IsNullOrEmpty(CustomerGroup))
                                {
                                    // The trailing comma is trimmed before splitting.
                                    // "Retail,Wholesale," becomes two groups, and more than one
                                    // group flags the row.
                                    CustomerGroup = CustomerGroup.Substring(0, CustomerGroup.Length - 1);
                                    string[] existingSegmentsArr = CustomerGroup.Split(',');
                                    listCount = existingSegmentsArr.Length;
                                    if (listCount > 1)
                                    {
                                        status = dr["ErrorStatus"].ToString();
                                        remarks = dr["ErrorRemarks"].ToString();
                                        if (string.IsNullOrEmpty(status) && string.IsNullOrEmpty(remarks))
                                        {
                                            dr["ErrorStatus"] = "[Category(" + columnName + ")]";
                                            dr["ErrorRemarks"] = "[" + columnName + " is exists for " + CustomerGroup + " customer groups]";
                                            dr["StatusFlag"] = "Category";
                                        }
                                        else
                                        {
                                            dr["ErrorStatus"] = dr["ErrorStatus"] + ",[Category(" + columnName + ")]";
                                            dr["ErrorRemarks"] = dr["ErrorRemarks"] + ",[" + columnName + "  is exists for " + CustomerGroup + " customer groups]";
                                            dr["StatusFlag"] = dr["StatusFlag"] + ",Category";

                                        }
                                    }
                                }

                            }
                            // PAN stays empty only when the pattern found no match, which is
                            // reported as a format error.
                            if (string.IsNullOrEmpty(PAN))
                            {
                                status = dr["ErrorStatus"].ToString();
                                remarks = dr["ErrorRemarks"].ToString();
                                if (string.IsNullOrEmpty(status) && string.IsNullOrEmpty(remarks))
                                {
                                    dr["ErrorStatus"] = "[Mandatory(" + columnName + ")]";
                                    dr["ErrorRemarks"] = "[" + columnName + " is not in correct format]";
                                    dr["StatusFlag"] = "Mandatory";
                                }
                                else
                                {
                                    dr["ErrorStatus"] = dr["ErrorStatus"] + ",[Mandatory(" + columnName + ")]";
                                    dr["ErrorRemarks"] = dr["ErrorRemarks"] + ",[" + columnName + " is not in correct format]";
                                    dr["StatusFlag"] = dr["StatusFlag"] + ",Mandatory";

                                }
                            }
                        }
                    }

                    // For vaildating Licence Nuumber
                    string exLicence = string.Empty;
                    string dtolist = string.Empty;
                    // Runs only at the licence column, and only when the row has a licence.
                    if (columnName.ToLower() == "licence number" && !string.IsNullOrEmpty(excelLicence))
                    {
                        for (int uploalLicence = 0; uploalLicence < dtLicenceDuplicates.Rows.Count; uploalLicence++)
                        {
                            exLicence = dtLicenceDuplicates.Rows[uploalLicence][0].ToString();
                            licenceOutletDuplicates = dr["outlet/customer name"].ToString();
                            // Parties using the same licence in the area are listed unless their
                            // name equals this row's outlet name, ignoring case. A row "ABC Store"
                            // with licence L1, in an area where "ABC Store" and "XYZ Mart" both
                            // hold L1, lists only "XYZ Mart". No StatusFlag is set, so import is
                            // not blocked.
                            if (licenceOutletDuplicates.ToLower() != exLicence.ToLower())
                            {
                                dtolist = dtolist + exLicence + ",";
                            }
                        }
                        status = dr["ErrorStatus"].ToString();
                        remarks = dr["ErrorRemarks"].ToString();
                        if (!string.IsNullOrEmpty(dtolist))
                        {
                            dtolist = dtolist.Substring(0, dtolist.Length - 1);
                            if (string.IsNullOrEmpty(status) && string.IsNullOrEmpty(remarks))
                            {
                                dr["ErrorStatus"] = "[Duplicate(" + columnName + ")]";
                                dr["ErrorRemarks"] = "[" + columnName + "  is already present for name " + dtolist + " in " + excelCity + "]";
                            }
                            else
                            {
                                dr["ErrorStatus"] = dr["ErrorStatus"] + ",[Duplicate(" + columnName + ")]";
                                dr["ErrorRemarks"] = dr["ErrorRemarks"] + ",[" + columnName + "  is already present  for " + dtolist + " in " + excelCity + "]";
                            }
                        }
                    }
                    // For vaildating Customer Name
                    string exCustomer = string.Empty;
                    string dtocustomer = string.Empty;
                    // Runs at the outlet name column, which is also where the soundex text and the
                    // title stripping come from.
                    if (columnName.ToLower() == "outlet/customer name")
                    {
                        excelOutletDuplicates = columnValue;
                        // The soundex text keeps only letters and digits of the outlet name. It is
                        // computed before the title words are removed below.
                        soundexText = columnValue;
                        soundexText = soundexText.Replace(" ", "");
                        soundexText = Regex.Replace(soundexText, @"[^0-9a-zA-Z]+", "");

                        // Builds the duplicate key from outlet name, licence and category, keeping
                        // only letters and digits. "A&B Stores", "L-1" and "Retail" become
                        // "ABStoresL1Retail".
                        string name = excelOutletDuplicates + excelLicence + excelCusCategory;
                        name = name.Replace(" ", "");
                        name = Regex.Replace(name, @"[^0-9a-zA-Z]+", "");
                        for (int uploalLicence = 0; uploalLicence < dtAreaCustomers.Rows.Count; uploalLicence++)
                        {
                            exCustomer = dtAreaCustomers.Rows[uploalLicence][0].ToString();
                            outletName = exCustomer.Replace(" ", "");
                            outletName = Regex.Replace(outletName, @"[^0-9a-zA-Z]+", "");

                            // Each area customer's first configured column is stripped the same
                            // way and compared without case. Any match lists that customer's
                            // original text.
                            if (name.ToLower() == outletName.ToLower())
                            {
                                dtocustomer = dtocustomer + exCustomer + ",";
                            }
                        }
                        if (!string.IsNullOrEmpty(dtocustomer))
                        {
                            dtocustomer = dtocustomer.Substring(0, dtocustomer.Length - 1);
                            status = dr["ErrorStatus"].ToString();
                            remarks = dr["ErrorRemarks"].ToString();
                            if (string.IsNullOrEmpty(status) && string.IsNullOrEmpty(remarks))
                            {
                                dr["ErrorStatus"] = "[Duplicate(" + columnName + ")]";
                                dr["ErrorRemarks"] = "[" + columnName + "  is already present with name " + dtocustomer + " in " + excelCity + "]";
                                // The Duplicate marker does not block import. It makes the row
                                // skip the soundex search at 601.
                                dr["Duplicate"] = "Duplicate";
                            }
                            else
                            {
                                dr["ErrorStatus"] = dr["ErrorStatus"] + ",[Duplicate(" + columnName + ")]";
                                dr["ErrorRemarks"] = dr["ErrorRemarks"] + ",[" + columnName + "  is already present with name " + dtocustomer + " in " + excelCity + "]";
                                dr["Duplicate"] = dr["Duplicate"] + "Duplicate";
                            }
                        }
                        //For Replacing before and after and between these words with blank values
                        foreach (string value in setting)
                        {
                            // Contains and Replace are case-sensitive and match anywhere in the
                            // name. The cleaned name is written back to the cell and later reaches
                            // the CSV. A leading or trailing space left by a removed word is kept.
                            if (excelOutletDuplicates.Contains(value))
                            {
                                excelOutletDuplicates = excelOutletDuplicates.Replace(value, "");
                                dr[columnName] = excelOutletDuplicates; 
                            }
                        }
                    }
                }
                // A row with no recorded problem is marked "Valid", which is the text shown in the
                // error workbook.
                status = dr["ErrorStatus"].ToString();
                if (string.IsNullOrEmpty(status))
                {
                    dr["ErrorStatus"] = "Valid";
                }
                // Name duplicates already point to an existing customer, so only the other rows
                // are searched for similar-sounding names.
                check = dr["Duplicate"].ToString();
                if (!check.Contains("Duplicate"))
                {
                    string listOutlets = string.Empty;
                    string soundexNames = string.Empty;
                    SqlCommand socmd;
                    string soundexSql;
                    con.Open();
                    // Reads the areaid of the row's city-level area and passes it to the procedure
                    // below. When the city lookup at the start of the row found nothing, wIDs is
                    // null and listOutlets stays empty.
                    soundexSql = "select  areaid from arealevelmaster where " + cityQuery + "id='" + areaIDForType + "'";
                    socmd = new SqlCommand(soundexSql, con);
                    socmd.CommandType = CommandType.Text;
                    socmd.ExecuteScalar();
                    areaIDForType = "";
                    if (wIDs != null)
                    {
                        listOutlets = socmd.ExecuteScalar().ToString();
                    }
                    con.Close();
                    DataSet ds2upllist = new DataSet();
                    // The stored procedure receives the cleaned name and the area id. The first
                    // column of its rows is read as candidate names.
                    string dtolists = "exec [dbo].[SoundexCustomerForCSV] '" + soundexText + "','" + listOutlets + "'";
                    adapterChkDetails = new OdbcDataAdapter(dtolists, odbcconn);
                    adapterChkDetails.SelectCommand.CommandTimeout = 0;
                    adapterChkDetails.Fill(ds2upllist);
                    DataTable dtSoundex = ds2upllist.Tables[0];
                    for (int uplSoundex = 0; uplSoundex < dtSoundex.Rows.Count; uplSoundex++)
                    {
                        soundex = dtSoundex.Rows[uplSoundex][0].ToString();
                        soundexNames = soundexNames + soundex + ",";
                    }
                    if (!string.IsNullOrEmpty(soundexNames))
                    {
                        soundexNames = soundexNames.Substring(0, soundexNames.Length - 1);
                        status = dr["ErrorStatus"].ToString();
                        remarks = dr["ErrorRemarks"].ToString();
                        // A soundex hit adds "Soundex" to ErrorStatus and puts its message in the
                        // Soundex column. StatusFlag is not touched, so the row stays importable.
                        if (string.IsNullOrEmpty(status) && string.IsNullOrEmpty(remarks))
                        {
                            dr["ErrorStatus"] = "Soundex";
                            dr["Soundex"] = "]Possible names " + soundexNames + " in " + excelCity + "]";
                        }
                        else
                        {
                            dr["ErrorStatus"] = dr["ErrorStatus"] + ",Soundex";
                            dr["Soundex"] = "[Possible names " + soundexNames + " in " + excelCity + "]";
                        }
                    }
                }
                // ItemArray copies every value, including the rewritten outlet name and the added
                // columns. Inserting at the running count keeps rows in sheet order.
                DataRow sortedRow = sortedTableset.NewRow();
                sortedRow.ItemArray = dr.ItemArray;
                sortedTableset.Rows.InsertAt(sortedRow, sortedRowCount);
                sortedRowCount = Convert.ToInt32(sortedRowCount + 1);
            }
            if (sortedTableset.Rows.Count > 0)
            {
                // StatusFlag is only ever null or non-empty text, and null never equals ''. So the
                // import button shows only when no row carries a Mandatory or Category flag, and
                // any flagged row swaps it for the export button.
                DataRow[] errorCount = sortedTableset.Select("StatusFlag =''");
                if (errorCount.Length == 0)
                {
                    btnImportExcel.Visible = true;
                    btnExportToExcel.Visible = false;
                }
                DataRow[] errorCount1 = sortedTableset.Select("StatusFlag <> ''");
                if (errorCount1.Length>0)
                {
                    btnImportExcel.Visible = false;
                    btnExportToExcel.Visible = true;
                }
                // The internal columns are dropped. The session table keeps ErrorStatus,
                // ErrorRemarks and Soundex for the error workbook, and btnCreateCSV_Click removes
                // those later.
                sortedTableset.Columns.Remove("StatusFlag");
                sortedTableset.Columns.Remove("Duplicate");
                // Both export handlers read this key. They cast it to DataTable without checking
                // it.
                Session["dtCustomerData"] = sortedTableset;
            }
        }
        catch (Exception ex)
        {
            // An exception stops the whole method. The buttons and the session table keep their
            // earlier state.
            export.WriteToLog("ValidateExcelSheet ----  ", ex.Message);
        }
    }

    /// <summary>
    /// Writes the validated session table to a new workbook through Excel automation on the server
    /// and saves it under CustomerMasterCSVErrorFiles with a timestamped name. It then opens the
    /// file in a browser popup. Headers go in row 1 and data from row 2.
    /// </summary>
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        string excelName = "", filepath = "", serverPath = "", serverFilePath = "";
        // The file name adds a timestamp to the fixed prefix, using the month abbreviation and a
        // 12-hour clock.
        excelName = "CustomerMasterExcel" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        serverPath = Server.MapPath(@"CustomerMasterCSVErrorFiles\");
        if (!Directory.Exists(serverPath))
        {
            Directory.CreateDirectory(serverPath);
        }
        serverFilePath = serverPath + excelName;
        // A relative URL with forward slashes for the browser, while serverFilePath is the disk
        // path used when saving.
        filepath = "CustomerMasterCSVErrorFiles/" + excelName;
        {
            DataTable dtErrorData = null;
            // If validation never stored a table, this is null. The first use of it at 723 then
            // throws inside the inner try, which logs the error.
            dtErrorData = (DataTable)Session["dtCustomerData"];
            try
            {
                Excel.Application xlexcel;
                Excel.Workbook xlWorkBook; // for creating new blank excel sheet
                Excel.Worksheet xlWorkSheet;  //for Sheet 1
                object misValue = System.Reflection.Missing.Value;

                Excel.Range cRange;
                Excel.Range dRange;
                Excel.Range bRange;
                Excel.Range aRange1;
                Excel.Range bRange1;
                // Starts an Excel process on the server. Workbooks.Add creates a blank workbook
                // that is saved and closed in the inner finally.
                xlexcel = new Excel.ApplicationClass();
                xlWorkBook = xlexcel.Workbooks.Add(misValue);
                xlWorkSheet = null;
                cRange = null;
                dRange = null;
                bRange = null;
                aRange1 = null;
                bRange1 = null;
                if (xlWorkSheet == null)
                {
                    xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.Add(System.Reflection.Missing.Value, xlWorkSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                }
                else
                {
                    xlWorkSheet = (Excel.Worksheet)xlWorkBook.ActiveSheet;
                }
                // Data and headers are written to this newly added sheet.
                xlWorkSheet.Name = "Data";

                try
                {
                    // One row more than the data. Index 0 stays empty and data starts at index 1,
                    // so the sheet's first row is left free for headers.
                    string[,] DataArray1 = new string[dtErrorData.Rows.Count + 1, dtErrorData.Columns.Count];
                    int RowCount1 = 1;

                    int j = 0;
                    int kk = 1;
                    string txtClass1 = string.Empty;
                    string countText1 = string.Empty;
                    int checkRowCount1 = 2;
                    int colVal1 = 1;
                    int copiedRowsFromDataset1 = 0;
                    int start = 0;
                    int limit = 1;
                    int countColumn1 = 0;
                    string[,] getNameForFiteredColumns = new string[limit, dtErrorData.Columns.Count];
                    // colVal1 reaches 2 only on the first data row, so column names are captured
                    // once, and only if the table has at least one row.
                    foreach (DataRow dr in dtErrorData.Rows)
                    {
                        start = 0;
                        j = 0;
                        colVal1++;
                        foreach (DataColumn item in dtErrorData.Columns)
                        {
                            if (colVal1 == 2)
                            {
                                countText1 = dtErrorData.Columns[start].ColumnName;
                                getNameForFiteredColumns[copiedRowsFromDataset1, start] = countText1.ToString();
                                start++;
                            }
                            txtClass1 = dr[item].ToString();
                            DataArray1[RowCount1, j] = txtClass1.ToString();
                            j++;
                        }
                        RowCount1++;
                    }
                    cRange = (Excel.Range)xlWorkSheet.Cells[checkRowCount1, 1];

                    dRange = (Excel.Range)xlWorkSheet.Cells[dtErrorData.Rows.Count + 1, dtErrorData.Columns.Count];
                    bRange = (Excel.Range)xlWorkSheet.Cells[1, 1];

                    bRange1 = (Excel.Range)xlWorkSheet.Cells[1, 1];
                    aRange1 = (Excel.Range)xlWorkSheet.Cells[kk, dtErrorData.Columns.Count];

                    // The range spans cell 1,1 to the cell at data rows plus one and the column
                    // count. For 3 rows and 5 columns that is A1:E4. Row 1 receives the empty
                    // first array row and data fills rows 2 to 4.
                    cRange = xlWorkSheet.get_Range(cRange, xlWorkSheet.get_Range(bRange, dRange));
                    cRange.Value2 = DataArray1;
                    cRange.EntireColumn.AutoFit();

                    // Headers are written after the data block. If the order were reversed, the
                    // empty first row of DataArray1 would blank them.
                    bRange1 = xlWorkSheet.get_Range(bRange1, aRange1);
                    bRange1.Value2 = getNameForFiteredColumns;
                    bRange1.EntireColumn.AutoFit();
                    // The popup opens the file only after the response reaches the browser. By
                    // then the finally below has already saved the workbook.
                    string CSVCheckQuery = "<script language=JavaScript>window.open('" + filepath + "','CustomerMasterCSV','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", CSVCheckQuery);
                        successLabel.Visible = true;
                        successLabel.Text = "Excel downloaded successfully..";
                    }
                }
                catch (Exception ex)
                {
                    export.WriteToLog("btnExportToExcel_Click ----  ", ex.Message);
                }
                finally
                {
                    // The application's "Insert" and "Ply" command bars are disabled before the
                    // workbook is closed.
                    xlWorkBook.Application.CommandBars["Insert"].Enabled = false;
                    xlWorkBook.Application.CommandBars["Ply"].Enabled = false;

                    // Close with true saves the workbook to serverFilePath. Quit then ends the
                    // Excel process.
                    xlWorkBook.Close(true, serverFilePath, misValue);
                    xlexcel.Workbooks.Close();
                    xlexcel.Quit();
                }
            }
            catch (Exception ex)
            {
                // Catches failures that occur before the inner try, such as starting Excel or
                // adding the sheet.
                export.WriteToLog("btnExportToExcel_Click ----  ", ex.Message);
            }
        }
    }
    /// <summary>
    /// Adds twelve integer ID columns to the table. Five of them start with fixed defaults. For
    /// each row, seven of them are filled by looking up the name in a matching header. A lookup
    /// that finds no row leaves its column null. Returns the same table instance it was given.
    /// </summary>
    protected DataTable AddIdsInCSV(DataTable dt)
    {
        SqlConnection con = null;
        con = new SqlConnection(ConfigurationManager.AppSettings["SqlConnectionString"]);
        SqlCommand cmd = new SqlCommand();
        string selectCustomerclassificationColumns = string.Empty;
        string selectCustomerclassificationId = string.Empty;
        string selectCustomer2classificationColumns = string.Empty;
        string selectCustomer2classificationId = string.Empty;
        string selectCustomergroupColumns = string.Empty;
        string selectCustomergroupId = string.Empty;
        string selectOutletClassColumns = string.Empty;
        string selectOutletClassId = string.Empty;
        string selectPartOfRouteNameColumns = string.Empty;
        string selectPartOfRouteNameId = string.Empty;
        string selectMappedSalesRepIdColumns = string.Empty;
        string selectMappedSalesRepId = string.Empty;
        string selectCityColumns = string.Empty;
        string CityColumnValue = string.Empty;
        string selectcityDistributorbranchColumns = string.Empty;
        string cityColumns = string.Empty;
        string cityQuery = string.Empty;
        try
        {
           
            DataColumn SalesmanId = new DataColumn("SalesmanId", typeof(Int32));
            DataColumn areaIdColumn = new DataColumn("AreaId", typeof(Int32));
            DataColumn districtIdColumn = new DataColumn("BranchId", typeof(Int32));
            DataColumn customerClassIdIdColumn = new DataColumn("CustomerClassId", typeof(Int32));
            DataColumn customerClass2IdIdColumn = new DataColumn("CustomerClass2Id", typeof(Int32));
            DataColumn customerGroupIdIdColumn = new DataColumn("CustomerGroupId", typeof(Int32));
            DataColumn ZoneIdColumn = new DataColumn("OctrizoneId", typeof(Int32));
            DataColumn CustomerSegmentIdColumn = new DataColumn("CustomerSegmentId", typeof(Int32));
            DataColumn CustomerSubSegmentIdIdColumn = new DataColumn("CustomerSubSegmentId", typeof(Int32));
            DataColumn OtherGroupMappingIdColumn = new DataColumn("OutletType", typeof(Int32));
            DataColumn OutletClassIdColumn = new DataColumn("OutletClass", typeof(Int32));
            DataColumn RouteIdColumn = new DataColumn("RouteId", typeof(Int32));
            dt.Columns.Add(SalesmanId);
            dt.Columns.Add(areaIdColumn);
            // DefaultValue is set before the column is added, so every existing row receives it.
            // The other columns start as null.
            districtIdColumn.DefaultValue = 2265;
            dt.Columns.Add(districtIdColumn);
            dt.Columns.Add(customerClassIdIdColumn);
            dt.Columns.Add(customerClass2IdIdColumn);
            dt.Columns.Add(customerGroupIdIdColumn);
            ZoneIdColumn.DefaultValue = 16;
            dt.Columns.Add(ZoneIdColumn);
            CustomerSegmentIdColumn.DefaultValue = 8218;
            dt.Columns.Add(CustomerSegmentIdColumn);
            CustomerSubSegmentIdIdColumn.DefaultValue = 2985;
            dt.Columns.Add(CustomerSubSegmentIdIdColumn);
            OtherGroupMappingIdColumn.DefaultValue = 3032;
            dt.Columns.Add(OtherGroupMappingIdColumn);
            dt.Columns.Add(OutletClassIdColumn);
            dt.Columns.Add(RouteIdColumn);
            // A single connection stays open for every lookup in the loop and is closed after the
            // last row.
            con.Open();

            cityColumns = "select distinct levelname from AreaLevelSequence,settings where settings.name=AreaLevelSequence.SeqNo and settings.id='pdistributorcity'";
            cmd = new SqlCommand(cityColumns, con);
            cmd.CommandType = CommandType.Text;
            cityQuery = cmd.ExecuteScalar().ToString();
            foreach (DataRow dr in dt.Rows)
            {
                // Headers are matched without case. The new ID columns are visited too but match
                // no branch.
                foreach (DataColumn item in dt.Columns)
                {
                    string ColumnsName = item.ColumnName.ToString();
                    if (ColumnsName.ToLower() == "city")
                    {
                        CityColumnValue = dr[ColumnsName].ToString();
                        if (!string.IsNullOrEmpty(CityColumnValue))
                        {
                            // The city is resolved through the same city level as in validation.
                            // The returned areaid text is converted to Int32 for AreaId.
                            selectCityColumns = "select areaid from arealevelmaster where " + cityQuery + " = @value"; 
                            cmd = new SqlCommand(selectCityColumns, con);
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddWithValue("@value", CityColumnValue);
                            object IDs = cmd.ExecuteScalar();
                            if (IDs != null)
                            {
                                selectcityDistributorbranchColumns = cmd.ExecuteScalar().ToString();
                                dr[areaIdColumn] = Convert.ToInt32(selectcityDistributorbranchColumns);
                            }

                        }
                    }
                    if (ColumnsName.ToLower() == "customer category")
                    {
                        CityColumnValue = dr[ColumnsName].ToString();
                        if (!string.IsNullOrEmpty(CityColumnValue))
                        {
                            // Category, sub category, group and outlet classification all look
                            // names up in SUBGROUPMASTER by name alone, with no group filter.
                            // ExecuteScalar takes the id from the first row returned.
                            selectCustomerclassificationColumns = "select id from SUBGROUPMASTER where name=@value";
                            cmd = new SqlCommand(selectCustomerclassificationColumns, con);
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddWithValue("@value", CityColumnValue);
                            object IDs = cmd.ExecuteScalar();
                            if (IDs != null)
                            {
                                selectCustomerclassificationId = cmd.ExecuteScalar().ToString();
                                dr[customerClassIdIdColumn] = Convert.ToInt32(selectCustomerclassificationId);
                            }
                        }
                    }
                    if (ColumnsName.ToLower() == "sub category")
                    {
                        CityColumnValue = dr[ColumnsName].ToString();
                        if (!string.IsNullOrEmpty(CityColumnValue))
                        {
                            selectCustomer2classificationColumns = "select id from SUBGROUPMASTER where name=@value";
                            cmd = new SqlCommand(selectCustomer2classificationColumns, con);
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddWithValue("@value", CityColumnValue);
                            object IDs = cmd.ExecuteScalar();
                            if (IDs != null)
                            {
                                selectCustomer2classificationId = cmd.ExecuteScalar().ToString();
                                dr[customerClass2IdIdColumn] = Convert.ToInt32(selectCustomer2classificationId);
                            }
                        }
                    }
                    if (ColumnsName.ToLower() == "part of group (name)")
                    {
                        CityColumnValue = dr[ColumnsName].ToString();
                        if (!string.IsNullOrEmpty(CityColumnValue))
                        {
                            selectCustomergroupColumns = "select id from SUBGROUPMASTER where name=@value";
                            cmd = new SqlCommand(selectCustomergroupColumns, con);
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddWithValue("@value", CityColumnValue);
                            object IDs = cmd.ExecuteScalar();
                            if (IDs != null)
                            {
                                selectCustomergroupId = cmd.ExecuteScalar().ToString();
                                dr[customerGroupIdIdColumn] = Convert.ToInt32(selectCustomergroupId);
                            }
                        }
                    }
                    if (ColumnsName.ToLower() == "outlet classification")
                    {
                        CityColumnValue = dr[ColumnsName].ToString();
                        if (!string.IsNullOrEmpty(CityColumnValue))
                        {
                            selectOutletClassColumns = "select id from SUBGROUPMASTER where name=@value";
                            cmd = new SqlCommand(selectOutletClassColumns, con);
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddWithValue("@value", CityColumnValue);
                            object IDs = cmd.ExecuteScalar();
                            if (IDs != null)
                            {
                                selectOutletClassId = cmd.ExecuteScalar().ToString();
                                dr[OutletClassIdColumn] = Convert.ToInt32(selectOutletClassId);
                            }
                        }
                    }
                    if (ColumnsName.ToLower() == "part of route (name)")
                    {
                        CityColumnValue = dr[ColumnsName].ToString();
                        if (!string.IsNullOrEmpty(CityColumnValue))
                        {
                            // The route name is resolved against RouteMaster to fill RouteId.
                            selectPartOfRouteNameColumns = "select id from RouteMaster where name=@value";
                            cmd = new SqlCommand(selectPartOfRouteNameColumns, con);
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddWithValue("@value", CityColumnValue);
                            object IDs = cmd.ExecuteScalar();
                            if (IDs != null)
                            {
                                selectPartOfRouteNameId = cmd.ExecuteScalar().ToString();
                                dr[RouteIdColumn] = Convert.ToInt32(selectPartOfRouteNameId);
                            }
                        }
                    }
                    if (ColumnsName.ToLower() == "mapped sales representative id")
                    {
                        CityColumnValue = dr[ColumnsName].ToString();
                        if (!string.IsNullOrEmpty(CityColumnValue))
                        {
                            // The sales representative column holds an ERP code, which is resolved
                            // to a usermaster id for SalesmanId.
                            selectMappedSalesRepIdColumns = "select id from usermaster where erpcode=@value";
                            cmd = new SqlCommand(selectMappedSalesRepIdColumns, con);
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddWithValue("@value", CityColumnValue);
                            object IDs = cmd.ExecuteScalar();
                            if (IDs != null)
                            {
                                selectMappedSalesRepId = cmd.ExecuteScalar().ToString();
                                dr[SalesmanId] = Convert.ToInt32(selectMappedSalesRepId);
                            }
                        }
                    }
                }

            }
            con.Close();
        }
        catch (Exception ex)
        {
            export.WriteToLog("AddIdsInCSV ----  ", ex.Message);
        }
        // On an exception, the columns added so far and any IDs already filled are returned as
        // they are.
        return dt;
    }
    protected void btnCreateCSV_Click(object sender, EventArgs e)
    {
        try
        {
            StreamWriter sw = null;
            DataTable dtErrorData = null;
            dtErrorData = (DataTable)Session["dtCustomerData"];
            // These removals change the session table itself. A second click finds the columns
            // gone, Remove throws, the error is logged and no file is written.
            dtErrorData.Columns.Remove("ErrorStatus");
            dtErrorData.Columns.Remove("ErrorRemarks");
            dtErrorData.Columns.Remove("Soundex");
            // The ID columns are added to the same session instance, so they also remain in the
            // session.
            dtErrorData = AddIdsInCSV(dtErrorData);
            // The file name is fixed. File.CreateText overwrites the existing file on every click.
            string excelName = "CustomerMasterCSV.csv";
            string csvData = "", serverPath = "", filepath="";
            serverPath = Server.MapPath(@"CustomerMasterCSV\");
            filepath = "CustomerMasterCSV/" + excelName;
            if (!Directory.Exists(serverPath))
            {
                Directory.CreateDirectory(serverPath);
            }
            serverPath = serverPath + excelName;
            csvData = ExportToCSV(dtErrorData, excelName);
            // csvData already ends with "\r\n", and WriteLine adds one more line ending.
            sw = File.CreateText(serverPath);
            sw.WriteLine(csvData);
            sw.Close();
            // The popup loads the CSV through its relative URL once the page reaches the browser.
            String CSVCheckQuery = "<script language=JavaScript>window.open('" + filepath + "','CustomerMasterCSV','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", CSVCheckQuery);
                successLabel.Visible = true;
                successLabel.Text = "CSV created successfully..";
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("btnCreateCSV_Click ----  ", ex.Message);
        }
    }
    /// <summary>
    /// Builds CSV text: a header line of quoted column names, then one line per row of quoted
    /// values. Every field, the last one included, is followed by a comma, so each line ends with
    /// ",\r\n". A row with "Rao, Sons" and "Pune" becomes "Rao; Sons","Pune", followed by that
    /// ending.
    /// </summary>
    public string ExportToCSV(DataTable dataTable, string fileName)
    {
        StringBuilder sb = null;
        string csvData = string.Empty;
        string filePath = string.Empty;
        try
        {
            sb = new StringBuilder();
            foreach (DataColumn column in dataTable.Columns)
            {
                sb.Append("\"" + column.ColumnName + "\"" + ",");
            }
            sb.Append("\r\n");
            foreach (DataRow row in dataTable.Rows)
            {
                foreach (DataColumn fr in dataTable.Columns)
                {
                    // Commas inside values become semicolons. Null cells print as empty quotes.
                    sb.Append("\"" + row[fr.ColumnName].ToString().Replace(",", ";") + "\"" + ",");
                }
                sb.Append("\r\n");
            }
            csvData = sb.ToString();

        }
        catch (Exception ex)
        {
            // On failure the text is discarded and the caller writes an empty string.
            export.WriteToLog("TableauPurchaseSalesDump page, In ExportToCSV function ", ex.Message);
            csvData = "";
        }
        return csvData;
    }
}

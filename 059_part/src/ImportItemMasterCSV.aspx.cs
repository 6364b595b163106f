/*
 * Imports item master data from uploaded CSV files through three flows, and serves blank CSV
 * templates for each. The insert flow takes two postbacks: the validate handler parses the file
 * and stores the table and a validity flag in Session, and the import handler reads them back and
 * saves every row in one ODBC transaction. The update and sequence flows parse, check and write in
 * a single postback, inside one transaction owned by the click handler. Every check adds a row to
 * the shared dtIssue table, which is bound to dgIssueGrid and appended to a log file. The expected
 * insert column layout comes from CreateHeaderRow, which reads UOMMaster and GroupApplicability,
 * so the template, the validation and the save all depend on the same database contents.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using AjaxControlToolkit;
using System.Web.Configuration;
using System.Web.Profile;
using System.Web.Services;
using System.Web.Security;
using System.Web.Caching;
using System.Web.SessionState;
using System.Configuration;

public partial class ImportItemMasterCSV : System.Web.UI.Page
{
    /// <summary>
    /// Helper for the lookup queries this page runs against the configured connection string
    /// (FillCombo, ReturnScaler, GetIntID).
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Receives exception text through WriteToLog in every catch block on this page.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Expected insert header; CreateHeaderRow refills it before each use, so it never carries a
    /// value from an earlier request.
    /// </summary>
    string csvHeading = string.Empty;
    string errMessage = "";
    /// <summary>
    /// Shared issue list with columns Action, row, column name and error. Each request gets a new
    /// page instance, so the table starts with no columns, and ValidateFile, SaveData or the update
    /// handler adds them before the first row is written.
    /// </summary>
    System.Data.DataTable dtIssue = new DataTable();
    string strDivisionIds = "";
    OdbcConnection odbcConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

    /// <summary>
    /// Runs before any click handler, so the insert and update messages from a previous postback
    /// are cleared and only the handler that runs now can set them.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        lblInsertMessage.Text = "";
        lblUpdateMessage.Text = "";
        errInsertLbl.Text = "";
        errUpdateLbl.Text = "";

    }
    /// <summary>
    /// First half of the insert flow. It saves and parses the upload, validates it, and on success
    /// leaves the parsed table in Session for btnImportInsertCSV_Click and enables that button.
    /// </summary>
    protected void btnValidateInsertCSV_Click(object sender, EventArgs e)
    {
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";
        // Clears the grid so issues from an earlier postback are not shown beside the new result.
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();

        try
        {
            // An empty posted file name means no file was chosen, and the handler then leaves
            // every label empty.
            if (fupImportCSV.PostedFile.FileName != "")
            {

                // Only the file name part of the client path is kept, and its extension is forced
                // to .csv, so "items.txt" is saved as ManualExcelSheet\items.csv.
                string strFileName = System.IO.Path.ChangeExtension(System.IO.Path.GetFileName(fupImportCSV.PostedFile.FileName), ".csv");
                string strExcelPath = Server.MapPath("ManualExcelSheet") + "\\" + strFileName;
                fupImportCSV.PostedFile.SaveAs(strExcelPath);
                System.Data.DataTable dtData = null;
                // ReadCSVToTable returns null when reading fails. ValidateFile then hits the null
                // inside its own try, records an Application Error issue and returns false.
                dtData = ReadCSVToTable(Server.MapPath("ManualExcelSheet"), strFileName, "*");

                bool isValidFile = ValidateFile(dtData);
                if (isValidFile)
                {
                    // The import handler reads these two keys on the next postback. The parsed
                    // table is kept in Session, so the file is not parsed a second time.
                    Session["dtCSVData"] = dtData;
                    Session["isValidFile"] = isValidFile;
                    btnImportInsertCSV.Enabled = true;
                    lblInsertMessage.Text = "CSV File is valid file.";
                    errInsertLbl.Text = "";
                }
                else
                {
                    btnImportInsertCSV.Enabled = false;
                    errInsertLbl.Text = "CSV File is Not valid,The Details error are listed below.";
                    lblInsertMessage.Text = "";
                }

            }
        }
        catch (Exception exc)
        {
            exp.WriteToLog("ImportItemMasterCSV page, btnImportInsertCSV_Click", exc.Message);
            errInsertLbl.Text = "Error while Importing CSV File";
            lblInsertMessage.Text = "";
        }
    }
    /// <summary>
    /// Second half of the insert flow. It saves the table that was validated earlier only when the
    /// Session flag is true. Without a prior successful validation in this session, nothing is
    /// saved and no message is shown.
    /// </summary>
    protected void btnImportInsertCSV_Click(object sender, EventArgs e)
    {
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";


        bool isValidFile = false;
        System.Data.DataTable dtData = null;

        try
        {
            if (Session["isValidFile"] != null)
            {
                isValidFile = Convert.ToBoolean(Session["isValidFile"]);
            }

            if (Session["dtCSVData"] != null)
            {
                dtData = ((System.Data.DataTable)Session["dtCSVData"]);
            }

            if (isValidFile == true)
            {
                // SaveData returns false only after catching an exception. In that case it has
                // already rolled back and bound its issue rows to the grid.
                bool result = SaveData(dtData);
                if (result)
                {
                    lblInsertMessage.Text = "CSV File Imported Succesfully.";
                    errInsertLbl.Text = "";
                }
                else
                {
                    errInsertLbl.Text = "Error while Importing File.";
                    lblInsertMessage.Text = "";
                }
            }
        }
        catch (Exception exc)
        {
            exp.WriteToLog("ImportItemMasterCSV page, btnImportInsertCSV_Click", exc.Message);
            errInsertLbl.Text = "Error while Importing CSV File";
            lblInsertMessage.Text = "";
        }
        finally
        {
            // Cleared on every path, including failure, so a validated file can be imported only
            // once. Importing again needs a fresh validation, which re-enables the button.
            Session["isValidFile"] = null;
            Session["dtCSVData"] = null;
            btnImportInsertCSV.Enabled = false;
        }
    }
    /// <summary>
    /// Validates a parsed insert file by position against the CreateHeaderRow layout. It checks the
    /// header names, ERPCode reuse across serial numbers, each cell through ValidateSubgroup, and
    /// conflicting rows that share a Srno. Any issue row makes the result false and shows the
    /// issues in the grid; the log is written either way.
    /// </summary>
    public bool ValidateFile(System.Data.DataTable dtData)
    {
        bool isValid = true;
        List<string> list = new List<string>();
        string result = "";
        // Must run before any Rows.Add, including the ones ValidateSubgroup makes, because the
        // shared table has no columns until now.
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");
        csvHeading = CreateHeaderRow();
        string[] strSplit = csvHeading.Split(',');


        try
        {
            // Compares names position by position, trimmed and case-sensitive, so "srno" in place
            // of "Srno" is a mismatch. If the file has more columns than the expected header,
            // strSplit[i] throws and the outer catch records an Application Error.
            for (int i = 0; i < dtData.Columns.Count; i++)
            {
                if (dtData.Columns[i].ColumnName.Trim().ToString() != strSplit[i].ToString().Trim())
                {
                    isValid = false;
                    dtIssue.Rows.Add("Insert", "Header", dtData.Columns[i].ColumnName, "Header Mismatch");
                }
            }


            DataView dv = new DataView(dtData);

            DataTable distinctTable1 = null;
            DataTable distinctTable2 = null;

            // Counts distinct (Srno, ERPCode) pairs against distinct ERPCodes. With rows (1,A),
            // (2,A), (3,B) there are 3 pairs but 2 codes, so code A is used under two serial
            // numbers and is reported.
            distinctTable1 = dv.ToTable(true, "Srno", "ERPCode");
            distinctTable2 = dv.ToTable(true, "ERPCode");
            // The comparison runs only when the file holds at least two distinct ERPCodes, so a
            // file whose rows all share one code is not reported here.
            if (distinctTable2.Rows.Count > 1)
            {
                if (distinctTable1.Rows.Count > distinctTable2.Rows.Count)
                {
                    isValid = false;
                    dtIssue.Rows.Add("Insert", "ERPCode", "ERPCode", "Duplicate ERPCode in File");
                }
            }

            // For each data row, j walks the columns left to right in the order CreateHeaderRow
            // builds them, starting at 1 to skip Srno. Row numbers passed on are 1-based data
            // rows, with the header not counted.
            for (int i = 0; i < dtData.Rows.Count; i++)
            {
                int j = 1;
                // Any exception within one row, such as a row with too few columns, becomes a
                // single Application Error issue, and the loop moves on to the next row.
                try
                {
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), true, false, i + 1);//Name
                    j++;
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), true, true, i + 1);//Volume
                    j++;
                    // Same query as CreateHeaderRow. Starting k at 1 consumes one column per UOM
                    // row after the first, matching the "Conversion To" columns; for example, 3
                    // UOM rows mean 2 conversion columns. With no UOM rows, the single
                    // BottlePerCase column is checked instead.
                    string sqlUOMMaster = "select * from UOMMaster where formula is null order by id";
                    DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", sqlUOMMaster);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int k = 1; k < ds.Tables[0].Rows.Count; k++)
                        {
                            ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), true, true, i + 1);//MAIN volume
                            j++;
                        }
                    }
                    else
                    {
                        ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), true, true, i + 1);//BottlePerCase volume
                        j++;
                    }
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), true, false, i + 1);//Alias

                    j++;
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), false, false, i + 1);//ExportCode

                    j++;
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), false, true, i + 1);//DisplayOrder
                    j++;
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), false, true, i + 1);//SchemeBPC
                    j++;
                    // A SubGroup name with an empty table name triggers the 0-or-1 check, but only
                    // when isCompulsory is true. So RATEAPPLICABILITY and IsActive must be exactly
                    // "0" or "1", while TSMRelevance and IsDashboard, passed as not compulsory and
                    // not numeric, get no check.
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "RATEAPPLICABILITY", "", dtData.Rows[i][j].ToString().Trim(), true, false, i + 1);//RateApplicability
                    j++;
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "IsActive", "", dtData.Rows[i][j].ToString().Trim(), true, false, i + 1);//IsActive
                    j++;
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), true, false, i + 1);//ErpCode
                    j++;
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "TSMRelevance", "", dtData.Rows[i][j].ToString().Trim(), false, false, i + 1);//TSMRelevance
                    j++;

                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), false, true, i + 1);//ReportingQuantity
                    j++;
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), false, true, i + 1);//StockNorm
                    j++;
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), false, true, i + 1);//MRP
                    j++;
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), false, true, i + 1);//PTS
                    j++;
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), false, true, i + 1);//PTR
                    j++;
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), false, true, i + 1);//Rate
                    j++;
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), false, true, i + 1);//Weight
                    j++;
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), false, true, i + 1);//ReorderLevel
                    j++;
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "IsDashboard", "", dtData.Rows[i][j].ToString().Trim(), false, false, i + 1);//IsDashBoard
                    j++;
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), true, true, i + 1);//UOMID
                    j++;
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "", "", dtData.Rows[i][j].ToString().Trim(), false, true, i + 1);//NetRate
                    j++;
                    // Database lookups in ValidateSubgroup run only for compulsory values.
                    // HierarchyId, the subgroup columns and BRANCH are passed as not compulsory,
                    // so they are not looked up, while CompanyId is required, must be numeric and
                    // must exist in CompanyMaster.
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "PRODUCTHIERARCHY", "SUBGROUPMASTER", dtData.Rows[i][j].ToString().Trim(), false, false, i + 1);//HierarchyId
                    j++;

                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "CompanyID", "COMPANYMASTER", dtData.Rows[i][j].ToString().Trim(), true, true, i + 1);//CompanyId
                    j++;

                    // Must return the same GroupIds in the same order as the query in
                    // CreateHeaderRow, because each GroupId consumes exactly one column here.
                    string sqlSubgroup = "select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId not in('ITEM','DISTRIBUTOR','BRANCH','DISTRIBUTORGROUP','ITEMALIAS','UOM','DEALERCODE','MINOR','MAJOR','SUBFRANCHISE','FRANCHISE','GROUPDESCREPTION','BUSINESSGROUP','BRANDALIAS','DISTBRANCH') order by GroupId";
                    DataSet dsSubgroup = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", sqlSubgroup);
                    for (int k = 0; k < dsSubgroup.Tables[0].Rows.Count; k++)
                    {
                        ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, dsSubgroup.Tables[0].Rows[k][0].ToString(), "SUBGROUPMASTER", dtData.Rows[i][j].ToString().Trim(), false, false, i + 1);//subgroup
                        j++;
                    }

                    // The last expected column is BranchId, matching the end of CreateHeaderRow.
                    ValidateSubgroup("Insert", dtData.Columns[j].ColumnName, "BRANCH", "SUBGROUPMASTER", dtData.Rows[i][j].ToString().Trim(), false, false, i + 1);//BRANCH
                    j++;
                }
                catch (Exception ex)
                {
                    dtIssue.Rows.Add("Insert", "", "", "Application Error : " + ex.Message);
                }
            }



            DataView view = new DataView(dtData);

            // A distinct view over every expected column collapses rows that are identical in all
            // columns. Only rows that share a Srno but differ elsewhere survive as separate rows.
            // A file missing any expected column makes ToTable throw, which ends in the outer
            // catch.
            DataTable distinctTable = view.ToTable(true, csvHeading.Split(','));


            DataView view1 = distinctTable.DefaultView;

            DataTable distinctTable3 = view1.ToTable(true, "Srno");
            // There are more distinct rows than distinct Srno values only if some Srno carries
            // differing content. For rows "1,X", "1,Y", "2,Z" there are 3 rows but 2 serial
            // numbers, so the second "1" row is reported with all its values joined by commas.
            if (distinctTable.Rows.Count > distinctTable3.Rows.Count)
            {

                for (int i = 0; i < distinctTable.Rows.Count; i++)
                {
                    result = "";
                    if (i == 0)
                    {
                        // The first occurrence of each Srno is remembered in list; only later rows
                        // with a remembered Srno are reported.
                        list.Add(distinctTable.Rows[0][0].ToString());
                    }
                    else
                    {
                        if (list.Contains(distinctTable.Rows[i][0].ToString()))
                        {
                            for (int j = 0; j < distinctTable.Columns.Count; j++)
                            {
                                result += distinctTable.Rows[i][j].ToString() + ",";
                            }
                            dtIssue.Rows.Add("Insert", "", "SrNo", "Duplicate Serial Number in File at row -- " + result);
                        }
                        else
                        {
                            list.Add(distinctTable.Rows[i][0].ToString());
                        }
                    }
                }
            }


            // Any issue row, from any of the checks above, makes the file invalid.
            if (dtIssue.Rows.Count > 0)
            {
                isValid = false;
                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();

                WriteToLog(dtIssue);

            }
            else
            {
                // An informational row is added so the log shows the valid outcome; it is logged
                // but not bound to the grid.
                dtIssue.Rows.Add("Insert", "", "", "Application Info : Valid File");

                WriteToLog(dtIssue);
            }

        }
        catch (Exception ex)
        {
            // Errors outside the per-row try, such as a null table or a missing column, end up
            // here. They always make the file invalid, since the row just added makes the count
            // positive.
            dtIssue.Rows.Add("Insert", "", "", "Application Error : " + ex.Message);
            if (dtIssue.Rows.Count > 0)
            {
                isValid = false;
                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();

                WriteToLog(dtIssue);

            }
        }
        return isValid;
    }
    /// <summary>
    /// Applies up to four checks to one value and adds one dtIssue row per failed check, so a
    /// single value can produce several issues. The checks are a blank compulsory value, a
    /// non-numeric value, a flag that is not 0 or 1, and a compulsory id missing from its master
    /// table.
    /// </summary>
    public bool ValidateSubgroup(string strAction, string columnName, string SubGroup, string tableName, string value, bool isCompulsory, bool isNumeric, int rowNo)
    {
        string strQry = "";
        string result = "";
        bool isValid = true;
        double dblResult = 0;

        if (isCompulsory == true && value.Trim() == "")
        {
            // The issue's column field is the SubGroup argument, which is empty for plain columns.
            // The row number is 1-based in the insert flow and the 0-based loop index in the
            // update flow.
            dtIssue.Rows.Add(strAction, rowNo.ToString(), SubGroup, "Blank Value");

            isValid = false;
        }
        // Blank values skip the numeric test, so a non-compulsory numeric column may be empty.
        // TryParse uses the current culture; "12.5" passes and "abc" fails.
        if (isNumeric == true && value.Trim() != "")
        {
            if (double.TryParse(value, out dblResult) == false)
            {
                dtIssue.Rows.Add(strAction, rowNo.ToString(), SubGroup, "Not Numeric Value.");
                isValid = false;
            }
        }

        if (SubGroup != "" && tableName == "")
        {
            if (isCompulsory == true)
            {
                // Only the exact strings "0" and "1" pass; "true" or "2" are reported.
                if (value == "0" || value == "1")
                {
                }
                else
                {
                    dtIssue.Rows.Add(strAction, rowNo.ToString(), SubGroup, "Incorrect Value(value should be 0 or 1)");
                    isValid = false;
                }

            }
        }

        if (tableName != "")
        {
            if (isCompulsory == true)
            {
                // For SUBGROUPMASTER, the value ALL (any case) skips the lookup and is accepted,
                // for DIVISION and for every other group alike. Other values are padded to 15
                // characters with leading zeros before the lookup, so "42" is searched as
                // "000000000000042".
                if (tableName == "SUBGROUPMASTER" && SubGroup == "DIVISION")
                {
                    if (value.ToUpper() != "ALL")
                    {
                        strQry = "select id from SUBGROUPMASTER where Groupid = '" + EscapeSql(SubGroup) + "' and Id ='" + EscapeSql(value.PadLeft(15, '0')) + "'";
                    }
                }
                else if (tableName == "SUBGROUPMASTER" && value.ToUpper() != "ALL")
                {
                    strQry = "select id from SUBGROUPMASTER where Groupid = '" + EscapeSql(SubGroup) + "' and Id ='" + EscapeSql(value.PadLeft(15, '0')) + "'";
                }
                else if (tableName == "ITEMMASTER")
                {
                    // ITEMMASTER and CompanyMaster ids are looked up exactly as given, without
                    // padding. In the update flow GetDataTabletFromCSVFile has already padded the
                    // item id.
                    strQry = "select id from ITEMMASTER where id='" + EscapeSql(value) + "'";
                }
                else if (tableName == "COMPANYMASTER")
                {
                    strQry = "select id from CompanyMaster where id='" + EscapeSql(value) + "'";
                }

                if (strQry != "")
                {
                    result = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
                    // An empty result from ReturnScaler is taken to mean no matching id. The
                    // message shows the value padded to 15 characters, whichever table was
                    // searched.
                    if (result == "")
                    {
                        dtIssue.Rows.Add(strAction, rowNo.ToString(), columnName, SubGroup + " with Id " + value.PadLeft(15, '0') + " is not present in " + tableName);
                        isValid = false;
                    }
                }

            }

        }

        return isValid;
    }
    /// <summary>
    /// Doubles each single quote so the value stays a single quoted SQL literal in the concatenated
    /// queries; for example, O'Hara becomes O''Hara. Null passes through and concatenates as an
    /// empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
    /// <summary>
    /// Reads an insert CSV with a plain comma split, using the first line as string column names.
    /// Non-empty values in columns 10 to 18 are padded to 15 characters with leading zeros.
    /// </summary>
    protected System.Data.DataTable GetImportDataTabletFromCSVFile(string csv_file_path)
    {
        System.Data.DataTable csvData = new System.Data.DataTable();
        try
        {
            string filePath = csv_file_path;
            string[] strArray = System.IO.File.ReadAllLines(filePath);
            string[] split = strArray[0].Split(new char[] { ',' });
            int intTotalColumns = split.GetLength(0);
            for (int columnIndex = 0; columnIndex < intTotalColumns; columnIndex++)
            {
                csvData.Columns.Add(split[columnIndex].ToString(), typeof(string));

            }
            for (int i = 1; i < strArray.GetLength(0); i++)
            {
                // A data line with fewer fields than the header makes split[j] throw. The catch
                // only logs it, so the table is returned holding the rows read before that line.
                split = strArray[i].Split(new char[] { ',' });
                DataRow drRow = csvData.NewRow();
                for (int j = 0; j < intTotalColumns; j++)
                {
                    if (split[j].ToString() != "" && j >= 10 && j <= 18)
                    {
                        drRow[j] = split[j].PadLeft(15, '0');
                    }
                    else
                    {
                        drRow[j] = split[j];
                    }
                }
                csvData.Rows.Add(drRow);
            }
        }
        catch (Exception exc)
        {
            exp.WriteToLog("UpdateItemMasterCSV.aspx.cs :GetDataTabletFromCSVFile()", exc.ToString());
        }
        return csvData;



    }
    /// <summary>
    /// Parses the uploaded insert file into a table of trimmed strings. The first line supplies the
    /// column names, and every later line becomes one row through a plain comma split that does not
    /// handle quotes. On any failure, such as duplicate header names or a line with more fields
    /// than the header, it logs the error and returns null.
    /// </summary>
    private DataTable ReadCSVToTable(string path, string fileName, string columnName)
    {
        DataTable dt = null;
        DataTable dtPara = new DataTable();
        try
        {
            DataTable dtp = new DataTable();
            using (StreamReader sr = File.OpenText(path + "\\" + fileName))
            {
                string sr1 = null;
                int intTotalColumns = 0;
                while ((sr1 = sr.ReadLine()) != null)
                {
                    string[] term = sr1.Split(new string[] { "," }, StringSplitOptions.None);
                    if (term.Length > 0)
                    {
                        // intTotalColumns is zero only while the first line is read, so that line
                        // alone defines the columns.
                        if (intTotalColumns == 0)
                        {
                            foreach (string sNames in term)
                            {
                                dtp.Columns.Add(sNames);
                                intTotalColumns++;
                            }
                        }
                        else
                        {
                            DataRow dr = dtp.NewRow();
                            // Assigning ItemArray throws when a line has more fields than there
                            // are columns, which sends the whole read to the catch.
                            dr.ItemArray = term;
                            dtp.Rows.Add(dr);
                        }
                    }
                }
            }

            for (int i = 0; i < dtp.Columns.Count; i++)
            {
                dtPara.Columns.Add(dtp.Columns[i].ColumnName, typeof(string));
            }
            // Copies into a string-typed table, trimming every value. Non-empty values at
            // positions 10 to 18 and 23 are padded to 15 characters with zeros, so "7" becomes
            // "000000000000007". These positions are fixed, whatever the UOM-dependent layout of
            // the header.
            for (int i = 0; i < dtp.Rows.Count; i++)
            {
                DataRow drRow = dtPara.NewRow();
                for (int j = 0; j < dtp.Columns.Count; j++)
                {
                    if (dtp.Rows[i][j].ToString().Trim() != "")
                    {
                        if ((j >= 10 && j <= 18) || j == 23)
                        {
                            drRow[j] = dtp.Rows[i][j].ToString().Trim().PadLeft(15, '0');
                        }
                        else
                        {
                            drRow[j] = dtp.Rows[i][j].ToString().Trim();
                        }
                    }
                    else
                    {
                        drRow[j] = dtp.Rows[i][j].ToString().Trim();
                    }
                }
                dtPara.Rows.Add(drRow);
            }

            dt = dtPara;
        }
        catch (Exception exc)
        {
            exp.WriteToLog("UpdateItemMasterCSV.aspx.cs :ReadCSVToTable()", exc.ToString());
        }
        return dt;
    }
    /// <summary>
    /// Writes validated insert rows in one ReadUncommitted transaction. For each distinct row it
    /// inserts an ItemMaster row, seven ItemDetails rows, one customerdivisionsalesman row per
    /// division, and auditlog entries, then commits and runs prPostItemMaster. On an exception it
    /// rolls back, shows the issues and returns false.
    /// </summary>
    public bool SaveData(System.Data.DataTable dtData)
    {
        bool isValid = true;
        string StrSql = "";
        string strusrmstMaxId = "";
        string strItemMasterMaxId = "";
        string strName = "";
        string strAudit = "";
        // Clears any earlier rows and then adds the four columns; this works because this
        // request's page instance has not run ValidateFile.
        dtIssue.Rows.Clear();
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        List<string> list = new List<string>();
        OdbcCommand objCommand = new OdbcCommand();
        OdbcTransaction objTran = null;
        OdbcConnection objConn = new OdbcConnection();
        objConn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];


        csvHeading = CreateHeaderRow();
        string[] columnNames = csvHeading.Split(',');

        // Every expected column except the last, BranchId, so rows that differ only in BranchId
        // collapse into one item. For example, two rows equal except for branch 1 and branch 2
        // insert a single item.
        string[] newArray = new string[columnNames.Length - 1];
        try
        {
            DataSet dsDivision = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select Id from SUBGROUPMASTER where GroupId='DIVISION'");
            DataView dv = new DataView(dtData);
            Array.Copy(columnNames, newArray, columnNames.Length - 1);
            DataTable dtTemp = new DataTable();
            DataTable dtUsers = new DataTable();
            DataTable dtCustomerDivisionUser = new DataTable();
            // Both tables need DivisionId and SalesmanId columns in the uploaded file; without
            // them ToTable throws and the save ends in the catch.
            dtTemp = dv.ToTable(true, newArray);
            dtCustomerDivisionUser = dv.ToTable(true, "Srno", "DivisionId", "SalesmanId");
            dtUsers = dv.ToTable(true, "Srno", "DivisionId", "SalesmanId");

            // Cleared so that only its three-column structure is kept; it is then refilled with
            // one row per (Srno, division, salesman).
            dtCustomerDivisionUser.Clear();
            for (int i = 0; i < dtUsers.Rows.Count; i++)
            {
                // DivisionId ALL expands into one row for each DIVISION id in SUBGROUPMASTER,
                // taken as stored. Any other division id, and every salesman id, is padded to 15
                // characters. Srno 5 with ALL and 3 divisions gives 3 rows.
                if (dtUsers.Rows[i][1].ToString().Trim().ToUpper() == "ALL")
                {
                    for (int p = 0; p < dsDivision.Tables[0].Rows.Count; p++)
                    {
                        dtCustomerDivisionUser.Rows.Add(dtUsers.Rows[i][0].ToString(), dsDivision.Tables[0].Rows[p][0].ToString(), dtUsers.Rows[i][2].ToString().Trim().PadLeft(15, '0'));

                    }
                }
                if (dtUsers.Rows[i][1].ToString().Trim().ToUpper() != "ALL")
                {
                    dtCustomerDivisionUser.Rows.Add(dtUsers.Rows[i][0].ToString(), dtUsers.Rows[i][1].ToString().Trim().PadLeft(15, '0'), dtUsers.Rows[i][2].ToString().Trim().PadLeft(15, '0'));
                }
            }

            // The value GetIntID returns is used as the first new Id for each counter, and both
            // counters rise by one for every saved row.
            StrSql = "select MAX(ID) from USERMASTER";
            int intusrmstMax = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], StrSql, false);
            StrSql = "select MAX(ID) from ItemMaster";
            int intItemMasterMax = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], StrSql, false);

            dtIssue.Rows.Add("Save Data", "", "", "After calculating ItemId and UserId.");

            objConn.Open();
            // Every insert in the loop goes through this single command bound to the transaction,
            // so they all commit or roll back together.
            objTran = objConn.BeginTransaction(IsolationLevel.ReadUncommitted);
            objCommand.Connection = objConn;
            objCommand.Transaction = objTran;


            for (int i = 0; i < dtTemp.Rows.Count; i++)
            {
                strusrmstMaxId = intusrmstMax.ToString().PadLeft(15, '0');
                strItemMasterMaxId = intItemMasterMax.ToString().PadLeft(15, '0');
                // Positions used in the audit text and the inserts below index dtTemp's columns,
                // which follow the CreateHeaderRow order.
                strAudit = "Import Item Master CSV UserMaster Entry : Inserted new record in UserMaster with Id:" + strusrmstMaxId + ",Name : " + dtTemp.Rows[i][1].ToString().Trim() + ",Address: " + dtTemp.Rows[i][2].ToString().Trim() + " and ERPCode: " + dtTemp.Rows[i][8].ToString().Trim();
                StrSql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(strAudit) + "',convert(varchar,getdate(),120))";
                objCommand.CommandText = StrSql;
                objCommand.ExecuteNonQuery();

                // Insert without a column list: the nine values must match the number and order of
                // ItemMaster's columns. The fifth value is always empty.
                StrSql = "Insert Into ItemMaster Values('" + strItemMasterMaxId + "','" + EscapeSql(dtTemp.Rows[i][7].ToString().Trim()) + "','" + strusrmstMaxId + "','" + EscapeSql(dtTemp.Rows[i][20].ToString().Trim()) + "','','" + EscapeSql(dtTemp.Rows[i][9].ToString().Trim()) + "', '" + EscapeSql(dtTemp.Rows[i][18].ToString().Trim()) + "','" + EscapeSql(dtTemp.Rows[i][11].ToString().Trim()) + "','" + EscapeSql(dtTemp.Rows[i][21].ToString().Trim()) + "')";
                objCommand.CommandText = StrSql;
                objCommand.ExecuteNonQuery();


                strAudit = "Import Item Master CSV ItemMaster Entry : Inserted new record in ItemMaster with Id:" + strItemMasterMaxId + ",LicNo : " + dtTemp.Rows[i][9].ToString().Trim();
                StrSql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(strAudit) + "',convert(varchar,getdate(),120))";
                objCommand.CommandText = StrSql;
                objCommand.ExecuteNonQuery();

                // One ItemDetails row per group, with the value read from a fixed position of the
                // row. These seven inserts always run, even when the value is empty.
                StrSql = "Insert Into ItemDetails Values('" + strItemMasterMaxId + "','BRANCH','" + EscapeSql(dtTemp.Rows[i][13].ToString().Trim()) + "')";
                objCommand.CommandText = StrSql;
                objCommand.ExecuteNonQuery();

                StrSql = "Insert Into ItemDetails Values('" + strItemMasterMaxId + "','AREA','" + EscapeSql(dtTemp.Rows[i][12].ToString().Trim()) + "')";
                objCommand.CommandText = StrSql;
                objCommand.ExecuteNonQuery();

                StrSql = "Insert Into ItemDetails Values('" + strItemMasterMaxId + "','CUSTOMERCLASS','" + EscapeSql(dtTemp.Rows[i][14].ToString().Trim()) + "')";
                objCommand.CommandText = StrSql;
                objCommand.ExecuteNonQuery();

                StrSql = "Insert Into ItemDetails Values('" + strItemMasterMaxId + "','CUSTOMERCLASS2','" + EscapeSql(dtTemp.Rows[i][15].ToString().Trim()) + "')";
                objCommand.CommandText = StrSql;
                objCommand.ExecuteNonQuery();

                StrSql = "Insert Into ItemDetails Values('" + strItemMasterMaxId + "','CUSTOMERGROUP','" + EscapeSql(dtTemp.Rows[i][16].ToString().Trim()) + "')";
                objCommand.CommandText = StrSql;
                objCommand.ExecuteNonQuery();

                StrSql = "Insert Into ItemDetails Values('" + strItemMasterMaxId + "','LICENCETYPE','" + EscapeSql(dtTemp.Rows[i][10].ToString().Trim()) + "')";
                objCommand.CommandText = StrSql;
                objCommand.ExecuteNonQuery();

                StrSql = "Insert Into ItemDetails Values('" + strItemMasterMaxId + "','OCTROIZONE','" + EscapeSql(dtTemp.Rows[i][17].ToString().Trim()) + "')";
                objCommand.CommandText = StrSql;
                objCommand.ExecuteNonQuery();


                DataRow[] drCT;
                // Finds the division rows built earlier for this row's Srno; each match adds one
                // customerdivisionsalesman row and an audit entry.
                drCT = dtCustomerDivisionUser.Select("SrNo = '" + dtTemp.Rows[i][0].ToString().Trim() + "'");
                for (int k = 0; k < drCT.Length; k++)
                {
                    StrSql = "Insert Into customerdivisionsalesman(CustomerId,DivisionId,UserId) Values('" + strItemMasterMaxId + "','" + EscapeSql(drCT[k][1].ToString().Trim()) + "','" + EscapeSql(drCT[k][2].ToString().Trim()) + "')";
                    objCommand.CommandText = StrSql;
                    objCommand.ExecuteNonQuery();

                    strAudit = "Import Item Master CSV customerdivisionsalesman Entry : Inserted new record in customerdivisionsalesman with CustomerId:" + strItemMasterMaxId + ",DivisionId : " + drCT[k][1].ToString().Trim() + ",SalesmanId : " + drCT[k][2].ToString().Trim();
                    StrSql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(strAudit) + "',convert(varchar,getdate(),120))";
                    objCommand.CommandText = StrSql;
                    objCommand.ExecuteNonQuery();
                }

                // Advanced once per saved row. With a starting value of 41, the second row gets Id
                // 000000000000042.
                intusrmstMax = intusrmstMax + 1;
                intItemMasterMax = intItemMasterMax + 1;
            }
            if (isValid == true)
            {
                // prPostItemMaster and the PItem drop run after the commit, on the same connection
                // but outside the transaction, with CommandTimeout 0 so there is no client-side
                // time limit.
                objTran.Commit();
                dtIssue.Rows.Add("Save Data", "", "", "After saving data to usermaster and ItemMaster.");

                StrSql = "drop table PItem";
                OdbcCommand cmd = new OdbcCommand(StrSql, objConn);
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();

                StrSql = "exec prPostItemMaster";
                cmd = new OdbcCommand(StrSql, objConn);
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();

                dtIssue.Rows.Add("Save Data", "", "", "After recreating pcustomer.");

                dtIssue.Rows.Add("Save Data", "", "", "After updating parentid.");

            }
            else
            {
                if (objTran != null)
                {
                    objTran.Rollback();
                }
            }

        }
        catch (Exception exc)
        {
            isValid = false;
            if (objTran != null)
            {
                objTran.Rollback();
            }
            // Records the message, shows the issues and logs both the message and the last SQL
            // text sent, which pinpoints the statement that failed.
            dtIssue.Rows.Add("Save Data", "", "", "Application Error : " + exc.Message);

            dgIssueGrid.DataSource = dtIssue;
            dgIssueGrid.DataBind();
            exp.WriteToLog("ImportItemMasterCSV page, SaveData", exc.Message);
            exp.WriteToLog("ImportItemMasterCSV page, SaveData", StrSql);
        }
        finally
        {

            // On every path through the try, dtIssue holds at least one row by now, so each save
            // attempt is logged.
            if (objConn.State == ConnectionState.Open)
            {
                objConn.Close();
            }
            if (dtIssue.Rows.Count > 0)
            {
                WriteToLog(dtIssue);
            }
        }
        return isValid;

    }
    /// <summary>
    /// Appends the issue table to ImportItemMasterErrorLog.txt. A column heading line is written
    /// only when the file is new; after it come a timestamp line, one quoted four-field line per
    /// issue, and a blank separator line.
    /// </summary>
    public void WriteToLog(System.Data.DataTable dt)
    {
        string fileName = "ImportItemMasterErrorLog.txt";
        string csvRow = "";
        string vstrTime = "";
        // The folder comes from the settings row IMPORTPATH, and "Log\" is appended directly, so
        // that value must end with a path separator. For example, "C:\Data\" gives
        // "C:\Data\Log\ImportItemMasterErrorLog.txt".
        string strPath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='IMPORTPATH'");
        strPath = strPath + "Log\\";

        string newPath = strPath + fileName;
        if (!File.Exists(newPath))
        {
            vstrTime = "Action,Row No,Column Name,Error";
        }
        StreamWriter writer = new StreamWriter(newPath, true);

        if (vstrTime != "")
        {
            writer.Write(vstrTime);
            writer.Write(writer.NewLine);
        }
        writer.Write(DateTime.Now.ToString());
        writer.Write(writer.NewLine);

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            csvRow = string.Empty;
            csvRow = "\"" + dt.Rows[i][0].ToString().Trim() + "\",\"" + dt.Rows[i][1].ToString().Trim() + "\",\"" + dt.Rows[i][2].ToString().Trim() + "\",\"" + dt.Rows[i][3].ToString().Trim() + "\"";

            writer.Write(csvRow);
            writer.Write(writer.NewLine);
        }
        writer.Write(writer.NewLine);

        writer.Close();
    }
    /// <summary>
    /// Update flow. It expects the columns itemid, groupid, targetid, branchid and optionally
    /// displayorder, checks every row first, and writes only if no issue was found. All writes run
    /// in one transaction on the connection opened here.
    /// </summary>
    protected void btnImportUpdateCSV_click(object sender, EventArgs e)
    {
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNumber");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");
        dtIssue.AcceptChanges();
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();

        OdbcConnection objConn;
        OdbcCommand cmd;
        OdbcTransaction objTran;
        string Query = "";
        objConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        objConn.Open();
        objTran = objConn.BeginTransaction();
        try
        {
            if (FileUpload1.HasFile)
            {
                string FolderPath = Server.MapPath("ManualExcelSheet");
                string strFileName = Path.ChangeExtension(Path.GetFileName(FileUpload1.FileName), ".csv");
                FileUpload1.SaveAs(FolderPath + "\\" + strFileName);
                string strPath = FolderPath + "\\" + strFileName;
                // Headers come back lowercased and values padded to 15 characters, except the
                // group column at index 1, ALL and displayorder.
                System.Data.DataTable dtData = GetDataTabletFromCSVFile(strPath);
                bool blnResult = false;
                for (int i = 0; i < dtData.Rows.Count; i++)
                {
                    // Checks that the item id exists in ITEMMASTER; the group name in column 1 is
                    // passed as the SubGroup and is used in the issue message.
                    ValidateSubgroup("Update", dtData.Columns[0].ColumnName, dtData.Rows[i][1].ToString(), "ITEMMASTER", dtData.Rows[i][0].ToString().Trim(), true, false, i);

                    if (dtData.Rows[i][1].ToString().ToUpper() != "DIVISION")
                    {
                        // The target id must exist in SUBGROUPMASTER under the group named in
                        // column 1; ALL skips this lookup.
                        ValidateSubgroup("Update", dtData.Columns[2].ColumnName, dtData.Rows[i][1].ToString(), "SUBGROUPMASTER", dtData.Rows[i][2].ToString().Trim(), true, false, i);
                    }

                    if (dtData.Rows[i][1].ToString().ToUpper() == "DIVISION")
                    {
                        ValidateSubgroup("Update", dtData.Columns[2].ColumnName, dtData.Rows[i][1].ToString(), "SUBGROUPMASTER", dtData.Rows[i][2].ToString().Trim(), true, false, i);
                        // For DIVISION rows with a non-empty branch column, the branch must also
                        // exist in SUBGROUPMASTER under BRANCH.
                        if (dtData.Rows[i][3].ToString().ToUpper() != "")
                        {
                            ValidateSubgroup("Update", dtData.Columns[3].ColumnName, "BRANCH", "SUBGROUPMASTER", dtData.Rows[i][3].ToString().Trim(), true, false, i);
                        }
                    }
                }
                // Any issue means no row is written. blnResult then stays false, so the branch
                // below rolls back.
                if (dtIssue.Rows.Count > 0)
                {

                    errUpdateLbl.Text = "File Not Valid";
                    dgIssueGrid.DataSource = dtIssue;
                    dgIssueGrid.DataBind();
                    WriteToLog(dtIssue);
                }
                else
                {
                    for (int i = 0; i < dtData.Rows.Count; i++)
                    {
                        if (dtData.Rows[i][1].ToString().ToUpper() != "DIVISION")
                        {
                            // Rows for other groups update ItemDetails; DIVISION rows insert or
                            // update BRANCHDIVISIONITEM for that item and branch.
                            blnResult = ValidateItemDetailsEntry(dtData.Rows[i][0].ToString(), dtData.Rows[i][1].ToString().ToUpper(), "ItemDetails", dtData.Rows[i][2].ToString(), "", objConn, objTran);
                        }

                        if (dtData.Rows[i][1].ToString().ToUpper() == "DIVISION")
                        {
                            blnResult = ValidateItemDetailsEntry(dtData.Rows[i][0].ToString(), dtData.Rows[i][1].ToString().ToUpper(), "BRANCHDIVISIONITEM", dtData.Rows[i][2].ToString(), dtData.Rows[i][3].ToString(), objConn, objTran);
                        }

                        // The name lookup works because headers were lowercased, so the template's
                        // "displayOrder" becomes "displayorder". Rows with an empty value keep
                        // their order.
                        if (dtData.Columns.Contains("displayorder") && !String.IsNullOrEmpty(dtData.Rows[i]["displayorder"].ToString()))
                        {
                            blnResult = UpdateDiplayorder(dtData.Rows[i][0].ToString(), dtData.Rows[i]["displayorder"].ToString(), objConn, objTran);
                        }
                    }
                }

                // blnResult holds only the last call's result. The helpers return true or throw,
                // so it is true whenever at least one row was written, and false for a file with
                // no data rows.
                if (blnResult)
                {
                    objTran.Commit();
                    // After the commit, PItem and PItemCompetition are dropped and
                    // prPostItemMaster runs, with no client-side timeout and outside the
                    // transaction.
                    cmd = new OdbcCommand(Query, objConn);
                    cmd.CommandText = "drop table PItem";
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "drop table PItemCompetition";
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();

                    cmd = new OdbcCommand(Query, objConn);
                    cmd.CommandText = "exec prPostItemMaster";
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();

                    lblUpdateMessage.Text = "Updated Successfully";
                    errUpdateLbl.Text = "";
                }
                else
                {
                    errUpdateLbl.Text = "File Not Valid";
                    lblUpdateMessage.Text = "";
                    if (objTran != null)
                    {
                        objTran.Rollback();
                    }
                }

            }

        }
        catch (Exception exc)
        {
            // A failure in any row rolls back every change from this file. A failing rollback is
            // logged on its own so it does not hide the first error.
            exp.WriteToLog("UpdateItemMasterCSV.aspx.cs :GetDataTabletFromCSVFile()", exc.ToString());
            try
            {
                if (objTran != null)
                {
                    objTran.Rollback();
                }
            }
            catch (Exception exc1)
            {
                exp.WriteToLog("UpdateItemMasterCSV.aspx.cs :GetDataTabletFromCSVFile()", exc1.ToString());
            }
        }
        finally
        {
            if (objConn.State == ConnectionState.Open)
            {
                objConn.Close();
            }
        }



    }
    /// <summary>
    /// Reads an update or sequence CSV with a plain comma split and lowercases the header names.
    /// Every value except column 1 is padded to 15 characters with zeros unless it is empty, ALL or
    /// under a DISPLAYORDER header. For example, "12,DIVISION,3,7,5" becomes 000000000000012,
    /// DIVISION, 000000000000003, 000000000000007, 5.
    /// </summary>
    protected System.Data.DataTable GetDataTabletFromCSVFile(string csv_file_path)
    {
        System.Data.DataTable csvData = new System.Data.DataTable();
        try
        {
            string filePath = csv_file_path;
            string[] strArray = System.IO.File.ReadAllLines(filePath);
            string[] split = strArray[0].Split(new char[] { ',' });
            string[] strHeader = strArray[0].Split(new char[] { ',' });
            int intTotalColumns = split.GetLength(0);
            for (int columnIndex = 0; columnIndex < intTotalColumns; columnIndex++)
            {
                csvData.Columns.Add(split[columnIndex].ToLower(), typeof(string));

            }
            for (int i = 1; i < strArray.GetLength(0); i++)
            {
                // A line with fewer fields than the header throws. The error is logged and
                // rethrown so the caller's catch rolls back its transaction.
                split = strArray[i].Split(new char[] { ',' });
                DataRow drRow = csvData.NewRow();

                for (int j = 0; j < intTotalColumns; j++)
                {
                    if (j != 1)
                    {
                        if (split[j].ToString() != "" && split[j].ToString().ToUpper() != "ALL" && strHeader[j].ToString().ToUpper() != "DISPLAYORDER")
                        {
                            drRow[j] = split[j].PadLeft(15, '0');
                        }
                        else
                        {
                            drRow[j] = split[j];
                        }
                    }
                    else
                    {
                        drRow[j] = split[j];
                    }
                }

                csvData.Rows.Add(drRow);
            }
        }
        catch (Exception exc)
        {
            exp.WriteToLog("UpdateItemMasterCSV.aspx.cs :GetDataTabletFromCSVFile()", exc.ToString());
            throw;
        }
        return csvData;

    }
    /// <summary>
    /// Performs the update writes on the caller's connection and transaction, so they commit or
    /// roll back with the rest of the file. It returns true, or logs and rethrows any error.
    /// </summary>
    public bool ValidateItemDetailsEntry(string ItemId, string SubGroup, string tableName, string value, string BranchId, OdbcConnection con, OdbcTransaction trans)
    {
        System.Data.Odbc.OdbcConnection odbcConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        System.Data.Odbc.OdbcCommand cmd;
        string strSql, ChkRecord;
        bool isValid = true;
        object objValue;
        try
        {
            odbcConn.Open();
            strSql = "";
            ChkRecord = "";
            if (tableName != "")
            {
                if (tableName == "ItemDetails")
                {
                    // Changes SubGroupId for the row matching the group and item. When no such row
                    // exists, nothing changes and no error is raised.
                    strSql = "Update ItemDetails set SubGroupId ='" + EscapeSql(value) + "' where Groupid = '" + EscapeSql(SubGroup) + "' and ItemId='" + EscapeSql(ItemId) + "'";
                    cmd = new OdbcCommand(strSql, con);
                    cmd.Transaction = trans;
                    cmd.ExecuteNonQuery();
                }
                if (tableName == "BRANCHDIVISIONITEM")
                {
                    cmd = new OdbcCommand(strSql, con);
                    cmd.Transaction = trans;
                    cmd.CommandTimeout = 0;
                    // Counts existing rows for the item and branch, then inserts a row when there
                    // are none and otherwise sets DivisionId on the existing ones.
                    strSql = "select count(*) from BRANCHDIVISIONITEM where ItemId = '" + EscapeSql(ItemId) + "' and BranchId = '" + EscapeSql(BranchId) + "'";
                    cmd.CommandText = strSql;
                    objValue = cmd.ExecuteScalar();
                    if (objValue != null && objValue != DBNull.Value)
                    {
                        ChkRecord = objValue.ToString();
                    }
                    if (ChkRecord == "0")
                    {
                        strSql = "insert into BRANCHDIVISIONITEM (BranchId,ItemId,DivisionId) values ('" + EscapeSql(BranchId) + "','" + EscapeSql(ItemId) + "','" + EscapeSql(value) + "')";
                        cmd.CommandText = strSql;
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        strSql = "Update BRANCHDIVISIONITEM set DivisionId='" + EscapeSql(value) + "' where ItemId='" + EscapeSql(ItemId) + "' and BranchId='" + EscapeSql(BranchId) + "'";
                        cmd.CommandText = strSql;
                        cmd.ExecuteNonQuery();
                    }

                }
            }
            return isValid;

        }

        catch (Exception exc)
        {
            exp.WriteToLog("UpdateItemMasterCSV.aspx.cs :ValidateItemDetailsEntry()", exc.ToString());
            throw;
        }
        finally
        {
            if (odbcConn.State == ConnectionState.Open)
            {
                odbcConn.Close();
            }
        }

    }

    /// <summary>
    /// Moves one item to a new display position and shifts the items in between, in the caller's
    /// transaction. If the orders are not exactly 1 to N, it first renumbers all items 1 to N by
    /// current order and then name. It returns true, or logs and rethrows any error.
    /// </summary>
    public bool UpdateDiplayorder(string itemId, string displayOrder, OdbcConnection con, OdbcTransaction trans)
    {
        OdbcCommand odbcCmd = null;
        bool isValid = true;
        string strQry;
        string strItemCount;
        string strOrderCount;
        string strMaxOrderNo;
        string dOrder;


        try
        {
            strQry = string.Empty;
            strItemCount = string.Empty;
            strOrderCount = string.Empty;
            strMaxOrderNo = string.Empty;
            dOrder = string.Empty;

            strQry = "select count(*) from itemmaster";
            odbcCmd = new OdbcCommand(strQry, con);
            odbcCmd.CommandTimeout = 0;
            odbcCmd.Transaction = trans;
            object objValue = odbcCmd.ExecuteScalar();
            if (objValue != null && objValue != DBNull.Value)
            {
                strItemCount = objValue.ToString();

            }

            strQry = "select count(distinct displayorder) from itemmaster";
            odbcCmd = new OdbcCommand(strQry, con);
            odbcCmd.CommandTimeout = 0;
            odbcCmd.Transaction = trans;
            object objValue1 = odbcCmd.ExecuteScalar();
            if (objValue1 != null && objValue1 != DBNull.Value)
            {
                strOrderCount = objValue1.ToString();

            }

            strQry = "select max(displayorder) from  itemmaster";
            odbcCmd = new OdbcCommand(strQry, con);
            odbcCmd.CommandTimeout = 0;
            odbcCmd.Transaction = trans;
            object objVal = odbcCmd.ExecuteScalar();
            if (objVal != null && objVal != DBNull.Value)
            {
                strMaxOrderNo = objVal.ToString();

            }

            strQry = "Select displayorder from itemmaster where id='" + EscapeSql(itemId) + "'";
            odbcCmd = new OdbcCommand(strQry, con);
            odbcCmd.CommandTimeout = 0;
            odbcCmd.Transaction = trans;
            object objValue2 = odbcCmd.ExecuteScalar();
            if (objValue2 != null && objValue2 != DBNull.Value)
            {
                dOrder = objValue2.ToString();

            }

            // The orders already form 1 to N only when the item count, the distinct-order count
            // and the maximum order are equal, compared here as text. Otherwise the CTE renumbers
            // every item, for example orders 2, 2, 7 become 1, 2, 3.
            if (strItemCount != strOrderCount || strItemCount != strMaxOrderNo)
            {

                strQry = "With cte As( SELECT displayorder,name,ROW_NUMBER() OVER (ORDER BY displayorder,name) AS RN FROM Itemmaster ) UPDATE cte SET displayorder=RN";
                odbcCmd = new OdbcCommand(strQry, con);
                odbcCmd.CommandTimeout = 0;
                odbcCmd.Transaction = trans;
                odbcCmd.ExecuteNonQuery();

            }


            // dOrder was read before this update, so it still holds the item's previous position
            // for the shift below.
            strQry = "update Itemmaster set displayorder='" + EscapeSql(displayOrder) + "' where id='" + EscapeSql(itemId) + "'";
            odbcCmd = new OdbcCommand(strQry, con);
            odbcCmd.CommandTimeout = 0;
            odbcCmd.Transaction = trans;
            odbcCmd.ExecuteNonQuery();


            // Both values must parse as integers; an item that is not found leaves dOrder empty,
            // and Convert throws FormatException. With A1 B2 C3 D4, moving B to 4 shifts C and D
            // down one, giving A1 C2 D3 B4.
            if (Convert.ToInt32(displayOrder) > Convert.ToInt32(dOrder))
            {
                strQry = "update Itemmaster set displayorder=displayorder - 1 where id <> '" + EscapeSql(itemId) + "' and displayorder <= '" + EscapeSql(displayOrder) + "' and displayorder >= '" + dOrder + "'";
            }
            else
            {
                // Moving D from 4 to 2 shifts B and C up one, giving A1 D2 B3 C4. When old and new
                // positions are equal, only other items holding that same order are moved up.
                strQry = "update Itemmaster set displayorder=displayorder + 1 where id <> '" + EscapeSql(itemId) + "' and displayorder <= '" + dOrder + "' and displayorder >= '" + EscapeSql(displayOrder) + "'";
            }
            odbcCmd = new OdbcCommand(strQry, con);
            odbcCmd.CommandTimeout = 0;
            odbcCmd.Transaction = trans;
            odbcCmd.ExecuteNonQuery();

            return isValid;


        }
        catch (Exception exc)
        {
            exp.WriteToLog("UpdateDiplayorder.aspx.cs :ValidateItemDetailsEntry()", exc.ToString());
            isValid = false;
            throw;

        }

    }
    /// <summary>
    /// Builds the comma-separated insert header. It starts with Srno, Name and Volume, then one
    /// "Conversion To" column per UOMMaster row after the first (or BottlePerCase when there are
    /// none), then a fixed list, one column per GroupApplicability group, and finally BranchId.
    /// ValidateFile, SaveData and the template download all depend on this exact order.
    /// </summary>
    private string CreateHeaderRow()
    {
        string colNames = string.Empty;
        OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            colNames = "Srno,Name,Volume,";
            string sqlUOMMaster = "select * from UOMMaster where formula is null order by id";
            DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", sqlUOMMaster);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Together with the loop below, this covers UOMMaster rows 1 to the end, skipping
                // row 0; column 1 of each row supplies the name. This matches the validation loop
                // that starts at k = 1.
                colNames = colNames + "Conversion To " + ds.Tables[0].Rows[1][1].ToString() + ",";
                for (int k = 2; k < ds.Tables[0].Rows.Count; k++)
                {
                    colNames = colNames + "Conversion To " + ds.Tables[0].Rows[k][1].ToString() + ",";
                }
            }
            else
            {
                colNames = colNames + "BottlePerCase,";
            }
            colNames = colNames + "Alias,ExportCode,DisplayOrder,SchemeBPC,RATEAPPLICABILITY,IsActive,ERPCODE,TSMRelevance,ReportingQuantity,StockNorm,MRP,PTS,PTR,Rate,WeightInGrams,ReorderLevel,IsDashboard,ReportingUOMID,NetRate,HierarchyID,CompanyID,";
            string sqlSubgroup = "select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId not in('ITEM','DISTRIBUTOR','BRANCH','DISTRIBUTORGROUP','ITEMALIAS','UOM','DEALERCODE','MINOR','MAJOR','SUBFRANCHISE','FRANCHISE','GROUPDESCREPTION','BUSINESSGROUP','BRANDALIAS','DISTBRANCH') order by GroupId";
            DataSet dsSubgroup = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", sqlSubgroup);
            for (int k = 0; k < dsSubgroup.Tables[0].Rows.Count; k++)
            {
                // GroupIds are appended in the query's order, which is the same order ValidateFile
                // walks.
                colNames = colNames + dsSubgroup.Tables[0].Rows[k][0].ToString() + ",";
            }
            colNames = colNames + "BranchId";
        }
        catch (Exception exc)
        {
            exp.WriteToLog("ImportItemMasterCSV.aspx.cs :CreateHeaderRow()", exc.ToString());
            throw;
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }

        }
        return colNames;
    }
    /// <summary>
    /// Writes the CreateHeaderRow header to a new file in the application root and registers a
    /// startup script that opens it in a new browser window.
    /// </summary>
    protected void btnInsertDownload_Click(object sender, EventArgs e)
    {
        string strCSVData = string.Empty;
        string strPath = string.Empty;
        string strCSVFileName = string.Empty;
        string str = string.Empty;
        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";

        try
        {
            // The name joins the session user name, a fixed tag and the time with a month
            // abbreviation and a 12-hour clock, so 15:05:09 ends in 030509.
            strCSVFileName = (string)Session["UserName"] + "_ImportItemMasterInsertTemplate_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            strPath = Server.MapPath(strCSVFileName);
            StreamWriter writer = new StreamWriter(strPath, false);

            csvHeading = CreateHeaderRow();
            strCSVData = csvHeading;
            if (strCSVData.Length > 0)
            {
                writer.Write(strCSVData);
                writer.Write(writer.NewLine);
            }
            writer.Close();

            str = "<script language=JavaScript>window.open('" + strCSVFileName + "','ImportItemMasterInsertTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The startup script key is registered only once per response, so a second
            // registration in the same request is skipped.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str);
            }
            lblCreateInsertMessage.Text = "Item Master Insert template downloded succesfully.";
        }
        catch (Exception exc)
        {
            exp.WriteToLog("ImportItemMasterCSV.aspx.cs :btnInsertDownload_Click()", exc.ToString());
            errCreateInsertLbl.Text = "Error while creating Item Master Insert template";
        }
    }
    /// <summary>
    /// Writes the five-column update template. Its first four positions match the indexes
    /// btnImportUpdateCSV_click reads, and displayOrder is found by name once lowercased.
    /// </summary>
    protected void btnUpdateTemplate_Click(object sender, EventArgs e)
    {
        string strCSVData = string.Empty;
        string strPath = string.Empty;
        string strCSVFileName = string.Empty;
        string str = string.Empty;
        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";

        try
        {
            strCSVFileName = (string)Session["UserName"] + "_ImportItemMasterUpdateTemplate_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            strPath = Server.MapPath(strCSVFileName);
            StreamWriter writer = new StreamWriter(strPath, false);
            strCSVData = "itemid,groupid,targetid,branchid,displayOrder";
            if (strCSVData.Length > 0)
            {
                writer.Write(strCSVData);
                writer.Write(writer.NewLine);
            }
            writer.Close();

            str = "<script language=JavaScript>window.open('" + strCSVFileName + "','ImportItemMasterUpdateTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str);
            }
            lblCreateInsertMessage.Text = "Item Master Update template downloded succesfully.";
        }
        catch (Exception exc)
        {
            exp.WriteToLog("ImportItemMasterCSV.aspx.cs :btnUpdateTemplate_Click()", exc.ToString());
            errCreateInsertLbl.Text = "Error while creating Item Master Update template";
        }
    }
    /// <summary>
    /// Writes the two-column sequence template read by btnUpdateItemSequence_Click, with the item
    /// id at position 0 and the new order at position 1.
    /// </summary>
    protected void btnUpdateSeqTemplateDownload_Click(object sender, EventArgs e)
    {
        string strCSVData = string.Empty;
        string strPath = string.Empty;
        string strCSVFileName = string.Empty;
        string str = string.Empty;
        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";

        try
        {
            strCSVFileName = (string)Session["UserName"] + "_ImportItemMasterSequenceTemplate_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            strPath = Server.MapPath(strCSVFileName);
            StreamWriter writer = new StreamWriter(strPath, false);
            strCSVData = "itemid,displayOrder";
            if (strCSVData.Length > 0)
            {
                writer.Write(strCSVData);
                writer.Write(writer.NewLine);
            }
            writer.Close();

            str = "<script language=JavaScript>window.open('" + strCSVFileName + "','ImportItemMasterSequenceTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str);
            }
            lblCreateInsertMessage.Text = "Item Master Sequence template downloded succesfully.";
        }
        catch (Exception exc)
        {
            exp.WriteToLog("ImportItemMasterCSV.aspx.cs :btnUpdateTemplate_Click()", exc.ToString());
            errCreateInsertLbl.Text = "Error while creating Item Master Sequence template";
        }
    }
    /// <summary>
    /// Sequence flow. It applies UpdateDiplayorder to every row in file order within one
    /// transaction, so each move sees the result of the moves before it. It commits and runs the
    /// post-processing only when the last call returned true.
    /// </summary>
    protected void btnUpdateItemSequence_Click(object sender, EventArgs e)
    {
        OdbcConnection objConn;
        OdbcCommand cmd;
        OdbcTransaction objTran;
        string Query = string.Empty;
        bool result = false;

        objConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        objConn.Open();
        objTran = objConn.BeginTransaction();
        try
        {
            if (FileUpload2.HasFile)
            {

                string FolderPath = Server.MapPath("ManualExcelSheet");
                string strFileName = Path.ChangeExtension(Path.GetFileName(FileUpload2.FileName), ".csv");
                FileUpload2.SaveAs(FolderPath + "\\" + strFileName);
                string strPath = FolderPath + "\\" + strFileName;
                // Item ids come back padded to 15 characters, while the order in column 1 is left
                // as written.
                System.Data.DataTable dtData = GetDataTabletFromCSVFile(strPath);

                for (int i = 0; i < dtData.Rows.Count; i++)
                {
                    result = UpdateDiplayorder(dtData.Rows[i][0].ToString(), dtData.Rows[i][1].ToString(), objConn, objTran);
                }
            }



            // With no file, or a file without data rows, result stays false, so the transaction is
            // rolled back and "File Not Valid" is shown.
            if (result)
            {
                objTran.Commit();
                Query = "drop table PItem";
                cmd = new OdbcCommand(Query, objConn);
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();

                Query = "drop table PItemCompetition";
                cmd = new OdbcCommand(Query, objConn);
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();

                Query = "exec prPostItemMaster";
                cmd = new OdbcCommand(Query, objConn);
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();

                lblUpdateMessage.Text = "Updated Successfully";
                errUpdateLbl.Text = "";
            }
            else
            {
                errUpdateLbl.Text = "File Not Valid";
                lblUpdateMessage.Text = "";
                if (objTran != null)
                {
                    objTran.Rollback();
                }
            }

        }
        catch (Exception exc)
        {
            // Any failing row undoes every move from this file; this catch only logs and sets no
            // message label.
            if (objTran != null)
            {
                objTran.Rollback();
            }
            exp.WriteToLog("ImportItemMasterCSV.aspx.cs :CreateHeaderRow()", exc.ToString());
        }
        finally
        {
            if (objConn.State == ConnectionState.Open)
            {
                objConn.Close();
            }

        }
    }
}

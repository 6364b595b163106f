/*
 * Imports customer master data from uploaded CSV files in two modes, insert and update. For
 * inserts, a validate button saves the upload and reads it into a string table with ID columns
 * zero-padded. It then checks headers, duplicates and each field against database lookups through
 * ValidateSubgroup, and parks the table in session. A second button writes user, customer, group,
 * division-salesman and audit rows in one ODBC transaction, then rebuilds PCustomer. For updates,
 * one button reads a four-column file, validates every row, and inserts or updates each customer's
 * group and division-salesman assignments inside a transaction. Both paths collect problems in the
 * dtIssue table, which is bound to the issue grid and appended to a log file by WriteToLog; two
 * more buttons write header-only CSV templates for download.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.IO;


public partial class ImportCustomerMasterCSV : System.Web.UI.Page
{
    #region
    /// <summary>
    /// Helper for scalar queries, dataset fills and id lookups. Every call in this page passes the
    /// ConnectionString app setting.
    /// </summary>
    GenClass genObj = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Expected insert header: 29 names in a fixed order. ValidateFile compares the upload's header
    /// to it by position, and the insert template is written from it. Code throughout addresses CSV
    /// fields by index, so 8 is ERPCode, 22 DivisionId, 23 SalesmanId and 26 VisitFrequency; moving
    /// a name here shifts all of them.
    /// </summary>
    string csvHeading = "Srno,Party,Address,Pin,Phone,Fax,EmailId,ContactPerson,ERPCode,LicenceNo,LicenceTypeId,GroupFirmId,AreaId,BranchId,CustomerClassId,CustomerClass2Id,CustomerGroupId,OctriZoneId,DefaultDistributorId,IsActive,Transfer,IsConsignment,DivisionId,SalesmanId,CustomerSegmentId,CustomerSubSegmentId,VisitFrequency,MDMID,IsClosed";
    string errMessage = "";
    /// <summary>
    /// Issue rows of Action, row number, column name and message, filled by the validators and by
    /// SaveData, then shown in dgIssueGrid and logged. A new page object serves each request, so
    /// the table starts without columns and each entry point adds its four columns before any row
    /// is added.
    /// </summary>
    DataTable dtIssue = new DataTable();
    string strDivisionIds = "";
    #endregion

    /// <summary>
    /// Runs on every request, postbacks included. The four message labels are blanked here so text
    /// from an earlier request never lingers, and the click handlers that run afterwards set them
    /// again.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        lblInsertMessage.Text = "";
        lblUpdateMessage.Text = "";

        errInsertLbl.Text = "";
        errUpdateLbl.Text = "";
    }

    /// <summary>
    /// First step of an insert import: saves and validates the upload, and on success arms the
    /// import button and leaves the parsed table in session for btnImportInsertCSV_Click.
    /// </summary>
    protected void btnValidateInsertCSV_Click(Object sender, System.EventArgs e)
    {
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";

        // The grid is emptied first so issues from an earlier attempt disappear; ValidateFile
        // binds it again only when it finds problems.
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();

        try
        {
            // When no file was chosen the handler does nothing more, and both labels stay blank.
            if (fupImportCSV.PostedFile.FileName != "")
            {
                // The upload is stored in the ManualExcelSheet folder under its own base name with
                // the extension forced to .csv. The same folder and name are then passed to
                // ReadCSVToTable.
                String fileName = UploadFileName(fupImportCSV.PostedFile.FileName);
                String filePath = Server.MapPath("ManualExcelSheet") + "\\" + fileName;
                fupImportCSV.PostedFile.SaveAs(filePath);

                DataSet dsData = new DataSet();
                // ReadCSVToTable returns null if reading fails. ValidateFile then fails on the
                // null table inside its own try, records an Application Error row and returns
                // false.
                DataTable dtData = ReadCSVToTable(Server.MapPath("ManualExcelSheet"), fileName, "*");
                bool isFileValid = ValidateFile(dtData);
                if (isFileValid)
                {
                    // Session is the only hand-off between the validate and import postbacks. The
                    // import handler reads both keys and clears them after one attempt.
                    Session["dtCSVData"] = dtData;
                    Session["isValidFile"] = isFileValid;
                    this.btnImportInsertCSV.Enabled = true;
                    lblInsertMessage.Text = "CSV File is valid file.";
                    errInsertLbl.Text = "";
                }
                else
                {
                    // An invalid file leaves the import button disabled. The issue details were
                    // already bound to the grid by ValidateFile.
                    this.btnImportInsertCSV.Enabled = false;
                    errInsertLbl.Text = "CSV File is Not valid,The Details error are listed below."; 
                    lblInsertMessage.Text = "";
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportCustomerMasterCSV page, btnImportInsertCSV_Click", ex.Message);
            errInsertLbl.Text = "Error while Importing CSV File";
            lblInsertMessage.Text = "";
        }
    }

    /// <summary>
    /// Second step of an insert import: saves the table stored in session by the validate step, but
    /// only if that step marked it valid.
    /// </summary>
    protected void btnImportInsertCSV_Click(Object sender, System.EventArgs e)
    {
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";

        bool isValidFile = false;
        DataTable dtData = null;

        try
        {
            // If the session entries are missing, for example because validation was never run or
            // the session expired, isValidFile stays false. Nothing is saved and no message is
            // shown.
            if (Session["isValidFile"] != null) { isValidFile = (bool)Session["isValidFile"]; }
            if (Session["dtCSVData"] != null) { dtData = (DataTable)Session["dtCSVData"]; }

            if (isValidFile)
            {
                // SaveData returns false when any statement throws; in that case its transaction
                // has already been rolled back and the grid shows the error.
                Boolean isSuccess = SaveData(dtData);
                if (isSuccess)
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
        catch (Exception ex)
        {
            exp.WriteToLog("ImportCustomerMasterCSV page, btnImportInsertCSV_Click", ex.Message);
            errInsertLbl.Text = "Error while Importing CSV File";
            lblInsertMessage.Text = "";
        }
        finally
        {
            // Runs on success and failure alike. Each successful validation therefore allows
            // exactly one import attempt, and any later import needs the file to be validated
            // again.
            HttpContext.Current.Session["isValidFile"] = null;
            HttpContext.Current.Session["dtCSVData"] = null;
            this.btnImportInsertCSV.Enabled = false;
        }
    }

    /// <summary>
    /// Returns true only when dtIssue ends up empty. Every rule that fails adds an issue row, so
    /// the user sees all problems at once. Found issues are bound to the grid and logged; a clean
    /// file is still logged, with a single info row.
    /// </summary>
    public bool ValidateFile(DataTable dtData)
    {
        bool valid = true;
        List<string> rowslist = new List<string>();
        string Row = "";

        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        // The header check compares each uploaded column with the expected name at the same index,
        // after trimming both. The loop runs over the file's columns, so each misplaced or
        // misspelled name adds its own Header Mismatch row.
        string[] arHeader = csvHeading.Split(',');
        try
        {
            for (int a = 0; a < dtData.Columns.Count; a++)
            {
                if (dtData.Columns[a].ColumnName.Trim() != arHeader[a].ToString().Trim())
                {
                    valid = false;
                    dtIssue.Rows.Add("Insert", "Header", dtData.Columns[a].ColumnName, "Header Mismatch");
                }
            }

            //check for duplicate Serial No and ERPCode in file
            DataView dv = new DataView(dtData);
            // Both tables hold distinct values. Example: rows (Srno 1, ERP A), (2, A), (3, B) give
            // 3 distinct pairs but only 2 distinct codes, so the pair count exceeds the code count
            // and a duplicate is reported. The rule needs at least two distinct codes before it
            // applies. Repeated rows with the same Srno and same code collapse into one pair, so
            // they do not count as duplicates.
            DataTable dtSrNoProductId = dv.ToTable(true, "Srno", "ERPCode");

            DataTable dtErpCode = dv.ToTable(true, "ERPCode");
            if (dtErpCode.Rows.Count > 1 && dtSrNoProductId.Rows.Count > dtErpCode.Rows.Count)
            {
                valid = false;
                dtIssue.Rows.Add("Insert", "ERPCode", "ERPCode", "Duplicate ERPCode in File");
            }

            for (int a = 0; a < dtData.Rows.Count; a++)
            {
                // Each field check below passes the header name, a lookup key, a table name, the
                // trimmed value, whether a blank value is refused, and the 1-based data row number
                // (the header line is not counted). A lookup key with no table marks a 0/1 flag.
                // Any exception in a row is caught per row, so later rows are still checked.
                try
                {
                    //VALIDATE Id
                    ValidateSubgroup("Insert", dtData.Columns[0].ColumnName, "", "", dtData.Rows[a][0].ToString().Trim(), true, (a + 1));

                    //VALIDATE Name
                    ValidateSubgroup("Insert", dtData.Columns[1].ColumnName, "", "", dtData.Rows[a][1].ToString().Trim(), true, (a + 1));

                    //VALIDATE Address
                    ValidateSubgroup("Insert", dtData.Columns[2].ColumnName, "", "", dtData.Rows[a][2].ToString().Trim(), true, (a + 1));

                    //VALIDATE ERPCode
                    ValidateSubgroup("Insert", dtData.Columns[8].ColumnName, "ERPCode", "USERMASTER", dtData.Rows[a][8].ToString().Trim(), false, (a + 1));

                    //VALIDATE LicenseNo
                    ValidateSubgroup("Insert", dtData.Columns[9].ColumnName, "", "", dtData.Rows[a][9].ToString().Trim(), false, (a + 1));

                    //VALIDATE LicenceTypeId
                    ValidateSubgroup("Insert", dtData.Columns[10].ColumnName, "", "", dtData.Rows[a][10].ToString().Trim(), true, (a + 1));

                    //VALIDATE GroupFirmId
                    ValidateSubgroup("Insert", dtData.Columns[11].ColumnName, "GroupFirm", "GroupFirmMaster", dtData.Rows[a][11].ToString().Trim(), false, (a + 1));

                    //VALIDATE AreaId
                    ValidateSubgroup("Insert", dtData.Columns[12].ColumnName, "AREA", "SUBGROUPMASTER", dtData.Rows[a][12].ToString().Trim(), true, (a + 1));

                    //VALIDATE BranchId
                    ValidateSubgroup("Insert", dtData.Columns[13].ColumnName, "BRANCH", "SUBGROUPMASTER", dtData.Rows[a][13].ToString().Trim(), true, (a + 1));

                    //VALIDATE CustomerClassId
                    ValidateSubgroup("Insert", dtData.Columns[14].ColumnName, "CUSTOMERCLASS", "SUBGROUPMASTER", dtData.Rows[a][14].ToString().Trim(), true, (a + 1));

                    //VALIDATE CustomerClass2Id
                    ValidateSubgroup("Insert", dtData.Columns[15].ColumnName, "CUSTOMERCLASS2", "SUBGROUPMASTER", dtData.Rows[a][15].ToString().Trim(), true, (a + 1));

                    //VALIDATE CustomerGroupId
                    ValidateSubgroup("Insert", dtData.Columns[16].ColumnName, "CUSTOMERGROUP", "SUBGROUPMASTER", dtData.Rows[a][16].ToString().Trim(), true, (a + 1));

                    //VALIDATE OctriZoneId
                    ValidateSubgroup("Insert", dtData.Columns[17].ColumnName, "OCTROIZONE", "SUBGROUPMASTER", dtData.Rows[a][17].ToString().Trim(), true, (a + 1));

                    //VALIDATE DefaultDistributorId
                    ValidateSubgroup("Insert", dtData.Columns[18].ColumnName, "Distributor", "PDistributor", dtData.Rows[a][18].ToString().Trim(), false, (a + 1));

                    //VALIDATE IsActive
                    ValidateSubgroup("Insert", dtData.Columns[19].ColumnName, "IsActive", "", dtData.Rows[a][19].ToString().Trim(), true, (a + 1));

                    //VALIDATE Transfer
                    ValidateSubgroup("Insert", dtData.Columns[20].ColumnName, "Transfer", "", dtData.Rows[a][20].ToString().Trim(), true, (a + 1));

                    //VALIDATE IsConsignment
                    ValidateSubgroup("Insert", dtData.Columns[21].ColumnName, "IsConsignment", "", dtData.Rows[a][21].ToString().Trim(), true, (a + 1));

                    //VALIDATE DivisionId
                    ValidateSubgroup("Insert", dtData.Columns[22].ColumnName, "DIVISION", "SUBGROUPMASTER", dtData.Rows[a][22].ToString().Trim(), true, (a + 1));

                    //VALIDATE SalesmanId
                    ValidateSubgroup("Insert", dtData.Columns[23].ColumnName, "Salesman", "USERMASTER", dtData.Rows[a][23].ToString().Trim(), true, (a + 1));

                    // Division and salesman lists must pair up one to one. The check runs only
                    // when the division or salesman field has a pipe.
                    if (dtData.Rows[a][22].ToString().Trim().Contains("|") || dtData.Rows[a][23].ToString().Trim().Contains("|"))
                    {
                        // Example: DivisionId "3|7" and SalesmanId "0000000005|9" split into two
                        // values each. The salesman field was padded as a whole by ReadCSVToTable,
                        // which does not change how many pieces it splits into.
                        string[] arrDivision = dtData.Rows[a][22].ToString().Trim().Split('|');
                        string[] arrSalesman = dtData.Rows[a][23].ToString().Trim().Split('|');

                        // Example: divisions "1|2|3" with salesmen "5|6" give 3 against 2 and add
                        // an issue. SaveData writes a pipe row's pairs only when the counts match.
                        if (arrDivision.Length != arrSalesman.Length)
                        {
                            dtIssue.Rows.Add("Insert", (a + 1).ToString(), dtData.Columns[23].ColumnName, dtData.Columns[22].ColumnName + " and " + dtData.Columns[23].ColumnName + " must have same number of values.");
                        }
                    }

                    //VALIDATE CustomerSegmentId
                    ValidateSubgroup("Insert", dtData.Columns[24].ColumnName, "CUSTOMERSEGMENT", "SUBGROUPMASTER", dtData.Rows[a][24].ToString().Trim(), true, (a + 1));

                    //VALIDATE CustomerSubSegmentId
                    ValidateSubgroup("Insert", dtData.Columns[25].ColumnName, "CUSTOMERSUBSEGMENT", "SUBGROUPMASTER", dtData.Rows[a][25].ToString().Trim(), true, (a + 1));

                    //VALIDATE VisitFrequency
                    ValidateSubgroup("Insert", dtData.Columns[26].ColumnName, "", "", dtData.Rows[a][26].ToString().Trim(), false, (a + 1));
                    // VisitFrequency is optional for ValidateSubgroup, which has no lookup for it,
                    // but this parse turns a blank into an error. The parse uses the invariant
                    // culture with NumberStyles.Number: "2.5" and "1,000" pass, while "abc" and ""
                    // fail. SaveData later relies on this to format the value with SqlNumber.
                    decimal visitFrequency;
                    if (!decimal.TryParse(dtData.Rows[a][26].ToString().Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out visitFrequency))
                    {
                        dtIssue.Rows.Add("Insert", (a + 1).ToString(), dtData.Columns[26].ColumnName, "Incorrect Value(value should be a number)");
                    }
                }
                catch (Exception ex)
                {
                    // Typically reached when a row is shorter than the field indexes used above.
                    // The row's remaining checks are skipped, and the error row carries no row
                    // number.
                    dtIssue.Rows.Add("Insert", "", "", "Application Error : " + ex.Message);
                }
            }

            // Distinct rows over the first 22 columns only. Rows that differ only in DivisionId,
            // SalesmanId or later columns collapse into one, so a customer may be listed on
            // several lines, one per division and salesman pair, without being flagged here.
            DataTable dtCustomerMasterFinal = dv.ToTable(true,
                                            "Srno",
                                            "Party",
                                            "Address",
                                            "Pin",
                                            "Phone",
                                            "Fax",
                                            "EmailId",
                                            "ContactPerson",
                                            "ERPCode",
                                            "LicenceNo",
                                            "LicenceTypeId",
                                            "GroupFirmId",
                                            "AreaId",
                                            "BranchId",
                                            "CustomerClassId",
                                            "CustomerClass2Id",
                                            "CustomerGroupId",
                                            "OctriZoneId",
                                            "DefaultDistributorId",
                                            "IsActive",
                                            "Transfer",
                                            "IsConsignment");

            DataView view = dtCustomerMasterFinal.DefaultView;
            DataTable dtSrNo = view.ToTable(true, "Srno");
            // The duplicate scan runs only if some Srno still appears on more than one distinct
            // row. Example: Srno 4 with Party "A" and Srno 4 with Party "B" make 2 rows against 1
            // Srno.
            if (dtCustomerMasterFinal.Rows.Count > dtSrNo.Rows.Count)
            {
                for (int a = 0; a < dtCustomerMasterFinal.Rows.Count; a++)
                {
                    Row = "";
                    // The first row seeds the list of seen serial numbers. Every later row whose
                    // Srno is already listed is reported, with all its values joined by commas so
                    // the user can find the line.
                    if (a == 0)
                    {
                        rowslist.Add(dtCustomerMasterFinal.Rows[0][0].ToString());
                    }
                    else if (rowslist.Contains(dtCustomerMasterFinal.Rows[a][0].ToString()))
                    {
                        for (int b = 0; b < dtCustomerMasterFinal.Columns.Count; b++)
                        {
                            Row += dtCustomerMasterFinal.Rows[a][b].ToString() + ",";
                        }
                        dtIssue.Rows.Add("Insert", "", "SrNo", "Duplicate Serial Number in File at row -- " + Row);
                    }
                    else
                    {
                        rowslist.Add(dtCustomerMasterFinal.Rows[a][0].ToString());
                    }
                }
            }


            // Any issue row, from any rule above, makes the file invalid. The grid shows the rows
            // and the same rows are appended to the import log.
            if (dtIssue.Rows.Count > 0)
            {
                valid = false;
                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();
                WriteToLog(dtIssue);
            }
            else
            {
                // A clean file still writes one info row to the log. valid stays true here even
                // though dtIssue is no longer empty.
                dtIssue.Rows.Add("Insert", "", "", "Application Info : Valid File");
                WriteToLog(dtIssue);
            }
        }
        catch (Exception ex)
        {
            // Errors outside the per-row catch, such as a null table from ReadCSVToTable or a
            // header name missing from the DataView projections, end validation with an error row
            // and a false result.
            dtIssue.Rows.Add("Insert", "", "", "Application Error : " + ex.Message);
            if (dtIssue.Rows.Count > 0)
            {
                valid = false;
                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();
                WriteToLog(dtIssue);
            }
        }

        return valid;
    }

    /// <summary>
    /// Records problems with one field value in dtIssue and returns false if any rule failed.
    /// Callers in this page ignore the return value and judge the outcome by dtIssue's row count.
    /// Lookups run through genObj.ReturnScaler, and an empty scalar result counts as not found.
    /// </summary>
    public bool ValidateSubgroup(string strAction, string columnName, string SubGroup, string tableName, string value, bool isCompulsory, int rowNo)
    {
        string query = "";
        string Exists = "";

        bool valid = true;

        string[] arrValues;
        string[] arrSubgroup;

        // A blank compulsory value is recorded under SubGroup, not columnName. For example, a
        // blank AreaId is logged under "AREA", and the first three insert fields, which pass an
        // empty SubGroup, are logged with a blank column name.
        if (isCompulsory && (value.Trim() == ""))
        {
            dtIssue.Rows.Add(strAction, rowNo.ToString(), SubGroup, "Blank Value");
            valid = false;
        }

        // A lookup key with no table marks a flag field, such as IsActive, Transfer or
        // IsConsignment in the insert file. The value must be exactly "0" or "1", so "true" or "
        // 1" is rejected. A blank flag gets both this row and the Blank Value row.
        if (SubGroup != "" && tableName == "" && (value != "0" && value != "1"))
        {
            dtIssue.Rows.Add(strAction, rowNo.ToString(), SubGroup, "Incorrect Value(value should be 0 or 1)");
            valid = false;
        }

        if (tableName != "")
        {
            // DIVISION accepts a pipe-separated list, a single id, or ALL. Example: "3|7" is
            // checked as ids 000000000000003 and 000000000000007, and each id that is missing adds
            // its own issue row.
            if (tableName == "SUBGROUPMASTER" && SubGroup == "DIVISION")
            {
                if (value.ToUpper().Contains("|"))
                {
                    arrSubgroup = value.Split('|');
                    foreach (string val in arrSubgroup)
                    {
                        query = "select id from SUBGROUPMASTER where Groupid = '" + SqlText(SubGroup) + "' and Id ='" + SqlText(val.PadLeft(15, '0')) + "'";
                        if (query != "")
                        {
                            Exists = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                            if (Exists == "")
                            {
                                dtIssue.Rows.Add(strAction, rowNo.ToString(), columnName, SubGroup + " with Id " + val.PadLeft(15, '0') + " is not present in " + tableName);
                                valid = false;
                            }
                        }
                    }
                    // Clearing the query stops the single-value lookup further down from running
                    // again on the whole pipe string, because every piece has already been checked
                    // in the loop.
                    query = string.Empty;
                }
                else if (value.ToUpper() != "ALL")
                {
                    query = "select id from SUBGROUPMASTER where Groupid = '" + SqlText(SubGroup) + "' and Id ='" + SqlText(value.PadLeft(15, '0')) + "'";
                }
            }
            else if (tableName == "SUBGROUPMASTER" && value.ToUpper() != "ALL")
            {
                query = "select id from SUBGROUPMASTER where Groupid = '" + SqlText(SubGroup) + "' and Id ='" + SqlText(value.PadLeft(15, '0')) + "'";
            }
            else if (tableName == "GroupFirmMaster" && value != "")
            {
                query = "select id from GroupFirmMaster where id='" + SqlText(value.PadLeft(15, '0')) + "'";
            }
            else if (tableName == "PDistributor" && value != "")
            {
                query = "select distributorId from PDistributor where distributorId='" + SqlText(value.PadLeft(15, '0')) + "'";
            }
            else if (tableName == "USERMASTER" && columnName != "ERPCode")
            {
                if (value.ToUpper().Contains("|"))
                {
                    arrValues = value.Split('|');
                    foreach (string val in arrValues)
                    {
                        query = "select id from USERMASTER where id='" + SqlText(val.PadLeft(15, '0')) + "' and type ='2'";
                        if (query != "")
                        {
                            Exists = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                            if (Exists == "")
                            {
                                dtIssue.Rows.Add(strAction, rowNo.ToString(), columnName, SubGroup + " with Id " + val.PadLeft(15, '0') + " is not present in " + tableName);
                                valid = false;
                            }
                        }
                    }
                    query = string.Empty;
                }
                else
                {
                    query = "select id from USERMASTER where id='" + SqlText(value.PadLeft(15, '0')) + "' and type ='2'";
                }
            }
            else if (tableName == "CUSTOMERMASTER")
            {
                query = "select CustomerId id from PCustomer where CustomerId='" + SqlText(value) + "'";
            }

            // Runs the single query built above. Pipe lists reach this point with an empty query,
            // and so do ALL values and blank optional ids, so no second lookup happens for them.
            if (query != "")
            {
                Exists = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                if (Exists == "")
                {
                    dtIssue.Rows.Add(strAction, rowNo.ToString(), columnName, SubGroup + " with Id " + value.PadLeft(15, '0') + " is not present in " + tableName);
                    valid = false;
                }
            }

            // Reverse rule for ERPCode: the code must not already belong to a type '4' user. The
            // check only applies when the column name is exactly "ERPCode", and a blank code is
            // not checked.
            if (tableName == "USERMASTER" && columnName == "ERPCode" && value != "")
            {
                query = "select id from USERMASTER where ERPCode='" + SqlText(value) + "' and type = '4'";
                Exists = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                if (Exists != "")
                {
                    dtIssue.Rows.Add(strAction, rowNo.ToString(), columnName, "ERPCode with value " + value + " is allready present in table " + tableName);
                    valid = false;
                }
            }
        }

        return valid;
    }

    #region Methods
    /// <summary>
    /// Keeps only the base name of the posted path and forces a .csv extension. Example:
    /// "reports\cust.xlsx" becomes "cust.csv".
    /// </summary>
    private static string UploadFileName(string postedName)
    {
        return Path.GetFileNameWithoutExtension(Path.GetFileName(postedName)) + ".csv";
    }

    /// <summary>
    /// Doubles each single quote so the text can sit inside a quoted SQL literal. Example: O'Neil
    /// becomes O''Neil. Null is returned as null.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Parses with the invariant culture and writes the number back without grouping, so it can be
    /// placed unquoted in SQL. Example: "1,250.50" becomes "1250.50". A blank or non-numeric value
    /// throws, which the insert path prevents through the VisitFrequency parse in ValidateFile.
    /// </summary>
    private static string SqlNumber(string value)
    {
        return decimal.Parse(value, NumberStyles.Number, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Reads the whole file with the first line as column names and every later line as a row of
    /// strings. Nonblank values in columns 10 to 18 are left-padded with zeros to 15 characters,
    /// and values are not trimmed. On any exception it logs and returns the table as far as it was
    /// built, which may be empty.
    /// </summary>
    protected DataTable GetImportDataTabletFromCSVFile(string csv_file_path)
    {
        DataTable csvData = new DataTable();
        try
        {
            string[] lines = System.IO.File.ReadAllLines(csv_file_path);

            //1st row must be column names
            string csvHeader = lines[0];
            string[] csvHeaders = csvHeader.Split(',');
            int colCount = csvHeaders.GetLength(0);
            for (int col = 0; col < colCount; col++)
            {
                csvData.Columns.Add(csvHeaders[col].ToString(), typeof(string));
            }

            //rows
            for (int a = 1; a < lines.GetLength(0); a++)
            {
                string line = lines[a];
                // Values are split on every comma; quoting is not recognized. A line with fewer
                // values than the header throws on cols[b] and ends the read at that line.
                string[] cols = line.Split(',');
                // this is our new data row
                DataRow newRow = csvData.NewRow();
                for (int b = 0; b < colCount; b++)
                {
                    if ((cols[b].ToString() != "") && ((b >= 10 && b <= 18)))
                    {
                        newRow[b] = cols[b].PadLeft(15, '0');
                    }
                    else
                    {
                        newRow[b] = cols[b];
                    }
                }
                //add to the data table
                csvData.Rows.Add(newRow);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :GetDataTabletFromCSVFile()", ex.ToString());
        }
        return csvData;
    }

    /// <summary>
    /// Reads the insert CSV into a table of trimmed strings with ID columns zero-padded, or returns
    /// null if anything fails. It works in two passes: the raw lines go into dtTemp, then they are
    /// copied into dt, which applies the trimming and padding.
    /// </summary>
    private DataTable ReadCSVToTable(String path, String fileName, String columnName)
    {
        DataTable dtCSVData = null;
        DataTable dt = new DataTable();
        try
        {

            DataTable dtTemp = new DataTable();
            string line = null;
            int intColumns = 0;
            using (StreamReader sr = File.OpenText(path + "\\" + fileName))
            {
                while ((line = sr.ReadLine()) != null)
                {
                    // A plain comma split with no quote handling, so a comma inside a value
                    // produces an extra field. An empty line still yields one empty value and
                    // becomes a data row.
                    string[] lineValues = line.Split(new string[] { "," },
                    StringSplitOptions.None);
                    if (lineValues.Length > 0)
                    {
                        // The first line read becomes the column names. A repeated header name
                        // makes DataTable throw, and the method then returns null.
                        if (intColumns == 0)
                        {
                            foreach (string values in lineValues)
                            {
                                dtTemp.Columns.Add(values);
                                intColumns++;
                            }
                        }
                        else
                        {
                            DataRow drTemp = dtTemp.NewRow();
                            // Assigning the split values by position puts them in the header's
                            // columns. A line with more values than the header throws, and the
                            // whole read returns null.
                            drTemp.ItemArray = lineValues;
                            dtTemp.Rows.Add(drTemp);
                        }
                    }
                }
            }

            intColumns = 0;
            for (; intColumns < dtTemp.Columns.Count; intColumns++)
            {
                dt.Columns.Add(dtTemp.Columns[intColumns].ColumnName, typeof(string));
            }

            intColumns = 0;
            for (; intColumns < dtTemp.Rows.Count; intColumns++)
            {
                DataRow dr = dt.NewRow();
                for (int a = 0; a < dtTemp.Columns.Count; a++)
                {
                    // Nonblank values in columns 10 to 18 (LicenceTypeId through
                    // DefaultDistributorId) and 23 to 25 (SalesmanId and the two segment ids) are
                    // padded to 15 characters. Example: "42" becomes "000000000000042". DivisionId
                    // (22) is left as typed, so "ALL" and pipe lists keep their form.
                    if (dtTemp.Rows[intColumns][a].ToString().Trim() != "" && ((a >= 10 && a <= 18) || (a >= 23 && a <= 25)))
                    {
                        dr[a] = dtTemp.Rows[intColumns][a].ToString().Trim().PadLeft(15, '0');
                    }
                    else
                    {
                        dr[a] = dtTemp.Rows[intColumns][a].ToString().Trim();
                    }
                }
                dt.Rows.Add(dr);
            }
            dtCSVData = dt;

        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :ReadCSVToTable()", ex.ToString());
        }
        return dtCSVData; // Returning Null if any exception
    }

    /// <summary>
    /// Writes a validated insert table to the database: for each customer, one USERMASTER row, one
    /// CUSTOMERMASTER row, nine CUSTOMERDETAILS rows, one customerdivisionsalesman row per division
    /// and salesman pair, and audit rows, all in one transaction. After commit, PCustomer is
    /// rebuilt. Returns false if any step throws; the grid then shows the error.
    /// </summary>
    public bool SaveData(DataTable dtData)
    {
        bool valid = true;
        string query = "";
        string customerId = "";
        string userId = "";
        string status = "";
        string logs = "";

        // Clearing the rows keeps only this run's progress and error rows for the log. The columns
        // are added because the table starts empty on this request.
        dtIssue.Rows.Clear();

        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        List<string> rowslist = new List<string>();

        System.DateTime CDT;
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction trans = null;
        OdbcConnection conn = new OdbcConnection();
        String flag = String.Empty;
        String isClosed = String.Empty;
        conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        try
        {
            // The database server's clock, not the web server's, stamps CreationDate and
            // LASTEDITDATE. It is formatted MM/dd/yyyy HH:mm:ss inside the inserts.
            CDT = System.Convert.ToDateTime(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select getdate()"));

            // Every DIVISION id is loaded once, and a DivisionId of ALL is expanded into these ids
            // below.
            DataSet dsData = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], flag, "select Id from SUBGROUPMASTER where GroupId='DIVISION'");

            DataView dv = new DataView(dtData);
            // One distinct row per customer over all columns except DivisionId and SalesmanId, so
            // the extra division lines of one customer collapse into one. Indexes into this table
            // differ from the CSV's: 22 is CustomerSegmentId, 23 CustomerSubSegmentId, 24
            // VisitFrequency, 25 MDMID and 26 IsClosed.
            DataTable dtCustomerMaster = dv.ToTable(true,
                                        "Srno",
                                        "Party",
                                        "Address",
                                        "Pin",
                                        "Phone",
                                        "Fax",
                                        "EmailId",
                                        "ContactPerson",
                                        "ERPCode",
                                        "LicenceNo",
                                        "LicenceTypeId",
                                        "GroupFirmId",
                                        "AreaId",
                                        "BranchId",
                                        "CustomerClassId",
                                        "CustomerClass2Id",
                                        "CustomerGroupId",
                                        "OctriZoneId",
                                        "DefaultDistributorId",
                                        "IsActive",
                                        "Transfer",
                                        "IsConsignment",
                                        "CustomerSegmentId",
                                        "CustomerSubSegmentId",
                                        "VisitFrequency",
                                        "MDMID",
                                        "IsClosed");

            DataTable dtTemp = dv.ToTable(true, "Srno", "DivisionId", "SalesmanId");
            // A second projection is taken only for its three-column schema; it is emptied and
            // then filled with one row per division and salesman pair, already split and padded.
            DataTable dtCustomerDetails = dv.ToTable(true, "Srno", "DivisionId", "SalesmanId");
            dtCustomerDetails.Clear();
            for (int a = 0; a < dtTemp.Rows.Count; a++)
            {
                // ALL pairs the row's single salesman with every division. Example: three DIVISION
                // ids give three rows for that Srno, all with the same padded salesman id.
                if (dtTemp.Rows[a][1].ToString().Trim().ToUpper() == "ALL")
                {
                    for (int c = 0; c < dsData.Tables[0].Rows.Count; c++)
                    {
                        dtCustomerDetails.Rows.Add(
                            dtTemp.Rows[a][0].ToString(),
                            dsData.Tables[0].Rows[c][0].ToString(),
                            dtTemp.Rows[a][2].ToString().Trim().PadLeft(15, '0'));
                    }
                }
                else if (dtTemp.Rows[a][1].ToString().Trim().Contains("|"))
                {
                    string[] arrDivision = dtTemp.Rows[a][1].ToString().Trim().Split('|');
                    string[] arrSalesman = dtTemp.Rows[a][2].ToString().Trim().Split('|');

                    // Pipe lists pair up by position, so division 1 goes with salesman 1. If the
                    // counts differ, nothing is added for that row; validation has already
                    // rejected such a file.
                    if (arrDivision.Length == arrSalesman.Length && arrSalesman.Length > 0)
                    {
                        for (int b = 0; b < arrSalesman.Length; b++)
                        {
                            dtCustomerDetails.Rows.Add(
                                dtTemp.Rows[a][0].ToString(),
                                arrDivision[b].ToString().Trim().PadLeft(15, '0'),
                                arrSalesman[b].ToString().Trim().PadLeft(15, '0'));
                        }
                    }
                }
                else
                {
                    // A single division and salesman become one pair, with both padded. Example:
                    // "3" and "5" give 000000000000003 and 000000000000005.
                    dtCustomerDetails.Rows.Add(
                        dtTemp.Rows[a][0].ToString(),
                        dtTemp.Rows[a][1].ToString().Trim().PadLeft(15, '0'),
                        dtTemp.Rows[a][2].ToString().Trim().PadLeft(15, '0'));
                }
            }

            //TO FIND USERID AND CUSTOMERID TO BE INSERTED
            query = "select MAX(ID) from USERMASTER";
            // The values returned for the MAX(ID) queries are used as the first new ids and
            // increase by one per customer in the loop. They are read before the transaction
            // opens.
            int userIdInt = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], query, false);

            query = "select MAX(ID) from CUSTOMERMASTER";
            int customerIdInt = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], query, false);

            dtIssue.Rows.Add("Save Data", "", "", "After calculating CustomerId and UserId.");

            conn.Open();
            // Every insert for every customer shares this transaction, so an exception on any row
            // rolls back the whole file. The ReadUncommitted level applies to this connection's
            // reads.
            trans = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
            cmd.Connection = conn;
            cmd.Transaction = trans;

            for (int a = 0; a < dtCustomerMaster.Rows.Count; a++)
            {
                // Ids are stored as 15-digit zero-padded text. Example: 1234 becomes
                // 000000000001234. The new user id is also used as the login.
                userId = userIdInt.ToString().PadLeft(15, '0');
                customerId = customerIdInt.ToString().PadLeft(15, '0');

                isClosed = dtCustomerMaster.Rows[a][26].ToString();
                status = dtCustomerMaster.Rows[a][19].ToString();
                // A closed customer is always stored as inactive. Example: IsClosed "true" or "1"
                // turns an IsActive of "1" into "0".
                if (isClosed.ToUpper() == "TRUE" || isClosed == "1") { status = "0"; }

                #region UserMaster
                // Login is set to the new user id and Password to its MD5 text, Type 4 marks the row as a
                // customer, and LoginDateTime is left blank. Column indexes here refer to
                // dtCustomerMaster, whose column list differs from the CSV's: index 22 onward is
                // CustomerSegmentId and later.
                query = "Insert Into UserMaster(Id,Name,Address,Pin,Telephone,Fax,Login,Password,Type,EmailId,BranchId,LoginStatus,AreaId,ERPCode,LoginDateTime,IsActive,LASTEDITDATE) "
                    + "Values ('" + userId + "','" + SqlText(dtCustomerMaster.Rows[a][1].ToString().Trim()) + "','" + SqlText(dtCustomerMaster.Rows[a][2].ToString().Trim()) + "','" + SqlText(dtCustomerMaster.Rows[a][3].ToString().Trim())
                                        + "','" + SqlText(dtCustomerMaster.Rows[a][4].ToString().Trim()) + "','" + SqlText(dtCustomerMaster.Rows[a][5].ToString().Trim())
                                        + "','" + userId + "','" + PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(userId) + "','4','" + SqlText(dtCustomerMaster.Rows[a][6].ToString().Trim()) + "','" + SqlText(dtCustomerMaster.Rows[a][13].ToString().Trim()) + "',"
                                        + "'0','" + SqlText(dtCustomerMaster.Rows[a][12].ToString().Trim()) + "','" + SqlText(dtCustomerMaster.Rows[a][8].ToString().Trim()) + "',"
                                        + "'','" + SqlText(status) + "','" + CDT.ToString("MM/dd/yyyy HH:mm:ss") + "')";
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();

                logs = "Import Customer Master CSV UserMaster Entry : Inserted new record in UserMaster with Id:" + userId + ",Name : " + dtCustomerMaster.Rows[a][1].ToString().Trim()+ 
                        ",Address: " + dtCustomerMaster.Rows[a][2].ToString().Trim()+" and ERPCode: "+dtCustomerMaster.Rows[a][8].ToString().Trim();

                // Each change writes an audit row in the same transaction. The row carries the
                // session id and the UserId session value of the person running the import.
                query = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + SqlText(Session.SessionID) + "','" + SqlText((String)Session["UserId"]) + "','" + SqlText(logs) + "',convert(varchar,getdate(),120))";
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();
                #endregion

                #region CustomerMaster
                // VisitFrequency is written unquoted as a number through SqlNumber. A blank or
                // non-numeric value is refused when the file is validated.
                query = "Insert Into CustomerMaster(Id,ContactPerson,UserId,Transfer,ExportCode,LicenceNo,DefaultDistributorId,GroupFirmId,OnConsignmentSale,CreationDate,VisitFrequency,LASTEDITDATE,MDMID,IsClosed) "
                    + "Values('" + customerId + "','" + SqlText(dtCustomerMaster.Rows[a][7].ToString().Trim()) + "','" + userId + "','" + SqlText(dtCustomerMaster.Rows[a][20].ToString().Trim()) + "','','"
                                        + SqlText(dtCustomerMaster.Rows[a][9].ToString().Trim()) + "', '" + SqlText(dtCustomerMaster.Rows[a][18].ToString().Trim())
                                        + "','" + SqlText(dtCustomerMaster.Rows[a][11].ToString().Trim()) + "','" + SqlText(dtCustomerMaster.Rows[a][21].ToString().Trim()) + "','" + CDT.ToString("MM/dd/yyyy HH:mm:ss") + "'"
                                        + "," + SqlNumber(dtCustomerMaster.Rows[a][24].ToString().Trim()) + ",'" + CDT.ToString("MM/dd/yyyy HH:mm:ss") + "','" + SqlText(dtCustomerMaster.Rows[a][25].ToString().Trim()) + "','" + SqlText(isClosed) + "')";
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();

                logs = "Import Customer Master CSV CustomerMaster Entry : Inserted new record in CustomerMaster with Id:" + customerId + ",LicNo : " + dtCustomerMaster.Rows[a][9].ToString().Trim();

                query = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + SqlText(Session.SessionID) + "','" + SqlText((String)Session["UserId"]) + "','" + SqlText(logs) + "',convert(varchar,getdate(),120))";
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();

                // INSERT INTO CUSTOMERDETAILS
                query = "Insert Into CustomerDetails(CustomerId,GroupId,SubGroupId) Values('" + customerId + "','BRANCH','" + SqlText(dtCustomerMaster.Rows[a][13].ToString().Trim()) + "')";
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();

                // Together with the BRANCH row above, nine CUSTOMERDETAILS rows are written per
                // customer, one per group key. Their ids come from dtCustomerMaster positions 10
                // to 17, 22 and 23.
                query = "Insert Into CustomerDetails(CustomerId,GroupId,SubGroupId) Values('" + customerId + "','AREA','" + SqlText(dtCustomerMaster.Rows[a][12].ToString().Trim()) + "')";
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();

                query = "Insert Into CustomerDetails(CustomerId,GroupId,SubGroupId) Values('" + customerId + "','CUSTOMERCLASS','" + SqlText(dtCustomerMaster.Rows[a][14].ToString().Trim()) + "')";
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();

                query = "Insert Into CustomerDetails(CustomerId,GroupId,SubGroupId) Values('" + customerId + "','CUSTOMERCLASS2','" + SqlText(dtCustomerMaster.Rows[a][15].ToString().Trim()) + "')";
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();

                query = "Insert Into CustomerDetails(CustomerId,GroupId,SubGroupId) Values('" + customerId + "','CUSTOMERGROUP','" + SqlText(dtCustomerMaster.Rows[a][16].ToString().Trim()) + "')";
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();

                query = "Insert Into CustomerDetails(CustomerId,GroupId,SubGroupId) Values('" + customerId + "','LICENCETYPE','" + SqlText(dtCustomerMaster.Rows[a][10].ToString().Trim()) + "')";
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();

                query = "Insert Into CustomerDetails(CustomerId,GroupId,SubGroupId) Values('" + customerId + "','OCTROIZONE','" + SqlText(dtCustomerMaster.Rows[a][17].ToString().Trim()) + "')";
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();

                query = "Insert Into CustomerDetails(CustomerId,GroupId,SubGroupId) Values('" + customerId + "','CUSTOMERSEGMENT','" + SqlText(dtCustomerMaster.Rows[a][22].ToString().Trim()) + "')";
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();

                query = "Insert Into CustomerDetails(CustomerId,GroupId,SubGroupId) Values('" + customerId + "','CUSTOMERSUBSEGMENT','" + SqlText(dtCustomerMaster.Rows[a][23].ToString().Trim()) + "')";
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();
                #endregion

                // Finds this customer's division and salesman pairs by Srno. Every match writes
                // one customerdivisionsalesman row, starting from the database's current time,
                // plus an audit row.
                DataRow[] drDCSDetails = dtCustomerDetails.Select("SrNo = '" + SqlText(dtCustomerMaster.Rows[a][0].ToString().Trim()) + "'");

                for (int i = 0; i < drDCSDetails.Length; i++)
                {
                    query = "Insert Into customerdivisionsalesman(CustomerId,DivisionId,UserId,FromDate) Values('" + customerId + "','" + SqlText(drDCSDetails[i][1].ToString().Trim()) + "','" + SqlText(drDCSDetails[i][2].ToString().Trim()) + "',getdate())";
                    cmd.CommandText = query;
                    cmd.ExecuteNonQuery();

                    logs = "Import Customer Master CSV customerdivisionsalesman Entry : Inserted new record in customerdivisionsalesman with CustomerId:" + customerId + ",DivisionId : " + drDCSDetails[i][1].ToString().Trim() + ",SalesmanId : " + drDCSDetails[i][2].ToString().Trim();

                    query = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + SqlText(Session.SessionID) + "','" + SqlText((String)Session["UserId"]) + "','" + SqlText(logs) + "',convert(varchar,getdate(),120))";
                    cmd.CommandText = query;
                    cmd.ExecuteNonQuery();

                }


                // The counters advance once per customer, so the next customer gets the following
                // ids.
                userIdInt++;
                customerIdInt++;
            }
            if (valid)
            {
                // The statements below run after the commit and outside the transaction, with no
                // command timeout. A failure in them leads to the catch, but the customer rows
                // stay committed.
                trans.Commit();
                dtIssue.Rows.Add("Save Data", "", "", "After saving data to usermaster and customermaster.");

                // PCustomer is emptied and then rebuilt by prPostCustomerMaster, after which
                // prUpdateParentId runs. Both import modes end with this same sequence.
                query = "Delete from PCustomer";
                OdbcCommand cmd1 = new OdbcCommand(query, conn);
                cmd1.CommandTimeout = 0;
                cmd1.ExecuteNonQuery();

                query = "exec prPostCustomerMaster";
                OdbcCommand cmd2 = new OdbcCommand(query, conn);
                cmd2.CommandTimeout = 0;
                cmd2.ExecuteNonQuery();
                dtIssue.Rows.Add("Save Data", "", "", "After recreating pcustomer.");

                query = "exec prUpdateParentId";
                OdbcCommand cmd3 = new OdbcCommand(query, conn);
                cmd3.CommandTimeout = 0;
                cmd3.ExecuteNonQuery();
                dtIssue.Rows.Add("Save Data", "", "", "After updating parentid.");
            }
            else
            {
                if (trans != null)
                {
                    trans.Rollback();
                }
            }
        }
        catch (Exception ex)
        {
            // Any failing statement rolls back every row of this run. The last query text is
            // logged next to the message so the failing statement can be traced.
            valid = false;
            if (trans != null)
            {
                trans.Rollback();
            }
            dtIssue.Rows.Add("Save Data", "", "", "Application Error : " + ex.Message);
            dgIssueGrid.DataSource = dtIssue;
            dgIssueGrid.DataBind();

            exp.WriteToLog("ImportCustomerMasterCSV page, SaveData", ex.Message);
            exp.WriteToLog("ImportCustomerMasterCSV page, SaveData", query);
        }
        finally
        {
            // The connection is closed whether the run succeeded or not. The progress and error
            // rows gathered in dtIssue are then appended to the log.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }

            if (dtIssue.Rows.Count > 0)
            {
                WriteToLog(dtIssue);
            }
        }

        return valid;
    }

    /// <summary>
    /// Appends the rows of dt to ImportCustomerErrorLog.txt in the Log folder below the IMPORTPATH
    /// setting. Each call writes a timestamp line, one quoted line per row, and a blank separator
    /// line.
    /// </summary>
    public void WriteToLog(DataTable dt)
    {
        string strFileName = "ImportCustomerErrorLog.txt";
        string strDetail = "";
        string strCaption = "";
        string strFilePath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='IMPORTPATH'");
        strFilePath += "\\Log\\";

        string strFullPath = strFilePath + strFileName;
        // The column caption line is written only when the file does not exist yet, so it appears
        // once, at the top.
        if (!File.Exists(strFullPath))
        {
            strCaption = "Action,Row No,Column Name,Error";
        }

        StreamWriter strWriter = new StreamWriter(strFullPath, true);
        if (strCaption != "")
        {
            strWriter.Write(strCaption);
            strWriter.Write(strWriter.NewLine);
        }
        strWriter.Write(DateTime.Now.ToString());
        strWriter.Write(strWriter.NewLine);
        for (int a = 0; a < dt.Rows.Count; a++)
        {
            strDetail = string.Empty;
            // Example: an issue row (Insert, 3, AREA, Blank Value) is written as
            // "Insert","3","AREA","Blank Value".
            strDetail = "\"" + dt.Rows[a][0].ToString().Trim() + "\",\"" + dt.Rows[a][1].ToString().Trim() + "\",\"" + dt.Rows[a][2].ToString().Trim() + "\",\"" + dt.Rows[a][3].ToString().Trim() + "\"";

            strWriter.Write(strDetail);
            strWriter.Write(strWriter.NewLine);
        }
        strWriter.Write(strWriter.NewLine);
        strWriter.Close();
    }

    /// <summary>
    /// Update import: each CSV row is customer id, group id, target id and division id. Every row
    /// is validated first, and only a file with no issues is applied, row by row, inside one
    /// transaction; PCustomer is then rebuilt.
    /// </summary>
    protected void btnImportUpdateCSV_click(object Sender, EventArgs e)
    {
        // This table names its second column RowNumber, but rows are added by position, so
        // ValidateSubgroup fills it the same way.
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNumber");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        dtIssue.AcceptChanges();
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();

        OdbcConnection myConnection;
        OdbcCommand myCommand;
        OdbcTransaction trans = null;
        string strSQL = "";
        myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        // The connection is opened and the transaction begun before the try, so a failure here is
        // not handled by this method's catch.
        exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :btnImportUpdateCSV_click()", "Before Transaction ");
        myConnection.Open();
        trans = myConnection.BeginTransaction();
        try
        {
            // Without an uploaded file, nothing is validated or applied and no message is shown.
            if (FileUpload1.HasFile)
            {
                String fileDirS = Server.MapPath("ManualExcelSheet");
                String tempFile = fileDirS + "\\" + UploadFileName(FileUpload1.FileName);
                FileUpload1.SaveAs(tempFile);
                // Unlike the insert reader, this reader rethrows after logging, so a malformed
                // file lands in the catch below.
                DataTable csvData = GetDataTabletFromCSVFile(tempFile);

                string prevId = "";
                bool valid = false;

                // Row numbers passed here are 0-based data row indexes, unlike the 1-based numbers
                // of the insert check.
                for (int a = 0; a < csvData.Rows.Count; a++)
                {
                    // The group name in column 1 is used as the SUBGROUPMASTER GroupId for the
                    // target id. SALESMAN rows are instead checked as type '2' users, and their
                    // division is checked too, unless it is blank or ALL.
                    if (csvData.Rows[a][1].ToString().ToUpper() != "SALESMAN")
                    {
                        ValidateSubgroup("Update", csvData.Columns[2].ColumnName, csvData.Rows[a][1].ToString(), "SUBGROUPMASTER", csvData.Rows[a][2].ToString().Trim(), false, a);
                    }
                    if (csvData.Rows[a][1].ToString().ToUpper() == "SALESMAN")
                    {
                        ValidateSubgroup("Update", csvData.Columns[2].ColumnName, csvData.Rows[a][1].ToString(), "USERMASTER", csvData.Rows[a][2].ToString().Trim(), false, a);
                        if ((csvData.Rows[a][3].ToString().ToUpper() != "") && (csvData.Rows[a][3].ToString().ToUpper() != "ALL"))
                        {
                            ValidateSubgroup("Update", csvData.Columns[3].ColumnName, "DIVISION", "SUBGROUPMASTER", csvData.Rows[a][3].ToString().Trim(), false, a);
                        }
                    }
                    // The customer is checked only when its id differs from the previous row's. A
                    // customer listed on consecutive rows is therefore looked up once.
                    if (prevId != csvData.Rows[a][0].ToString().Trim())
                    {
                        ValidateSubgroup("Update", csvData.Columns[0].ColumnName, "CUSTOMER", "CUSTOMERMASTER", csvData.Rows[a][0].ToString().Trim(), false, a);
                    }
                    prevId = csvData.Rows[a][0].ToString().Trim();
                }
                
                // Any issue stops all changes. valid stays false, so the branch below also reports
                // the file as invalid and rolls back the unused transaction.
                if (dtIssue.Rows.Count > 0)
                {
                    errUpdateLbl.Text = "File Not Valid";
                    dgIssueGrid.DataSource = dtIssue;
                    dgIssueGrid.DataBind();
                    WriteToLog(dtIssue);
                }
                else
                {
                    // Each row is applied in turn. valid keeps the result of the last call; a
                    // failing call throws instead of returning false, so the catch handles it.
                    for (int a = 0; a < csvData.Rows.Count; a++)
                    {
                        if (csvData.Rows[a][1].ToString().ToUpper() != "SALESMAN")
                        {
                            valid = ValidateCustomerDetailsEntry(csvData.Rows[a][0].ToString(), csvData.Rows[a][1].ToString().ToUpper(), "CUSTOMERDETAILS", csvData.Rows[a][2].ToString(), "", myConnection, trans);
                        }
                        if (csvData.Rows[a][1].ToString().ToUpper() == "SALESMAN")
                        {
                            valid = ValidateCustomerDetailsEntry(csvData.Rows[a][0].ToString(), csvData.Rows[a][1].ToString().ToUpper(), "CUSTOMERDIVISIONSALESMAN", csvData.Rows[a][2].ToString(), csvData.Rows[a][3].ToString(), myConnection, trans);
                        }
                    }
                }

                // An empty data file also leaves valid false and takes the rollback branch.
                if (valid)
                {
                    trans.Commit();
                    myCommand = new OdbcCommand(strSQL, myConnection);
                    myCommand.CommandText = "Delete from PCustomer";
                    myCommand.CommandTimeout = 0;
                    myCommand.ExecuteNonQuery();

                    myCommand = new OdbcCommand(strSQL, myConnection);
                    myCommand.CommandText = "exec prPostCustomerMaster";
                    myCommand.CommandTimeout = 0;
                    myCommand.ExecuteNonQuery();

                    myCommand = new OdbcCommand(strSQL, myConnection);
                    myCommand.CommandText = "exec prUpdateParentId";
                    myCommand.CommandTimeout = 0;
                    myCommand.ExecuteNonQuery();

                    lblUpdateMessage.Text = "Updated Successfully";
                    errUpdateLbl.Text = "";
                }
                else
                {
                    errUpdateLbl.Text = "File Not Valid";
                    lblUpdateMessage.Text = "";
                    if (trans != null)
                    {
                        trans.Rollback();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any error rolls back every row applied so far. The rollback has its own try so that
            // a failing rollback is only logged.
            exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :GetDataTabletFromCSVFile()", ex.ToString());
            errUpdateLbl.Text = "Error while Importing File.";
            try
            {
                if (trans != null)
                {
                    trans.Rollback();
                }
            }
            catch (Exception th)
            {
                exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :GetDataTabletFromCSVFile()", th.ToString());
            }
        }
        finally
        {
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
    }

    /// <summary>
    /// Reads the update CSV. Header names are lowercased, and every value except column 1 (the
    /// group name) is padded to 15 characters unless it is blank or ALL. Example: customer "77"
    /// becomes 000000000000077, while "ALL" stays ALL. Exceptions are logged and rethrown.
    /// </summary>
    protected DataTable GetDataTabletFromCSVFile(string csv_file_path)
    {
        DataTable csvData = new DataTable();
        try
        {
            string[] lines = System.IO.File.ReadAllLines(csv_file_path);


            string csvHeader = lines[0];

            string[] csvHeaders = csvHeader.Split(',');
            int colCount = csvHeaders.GetLength(0);
            for (int col = 0; col < colCount; col++)
            {
                csvData.Columns.Add(csvHeaders[col].ToLower(), typeof(string));
            }

            //rows
            for (int a = 1; a < lines.GetLength(0); a++)
            {
                string line = lines[a];
                // Values are split on every comma with no quote handling. A row with fewer values
                // than the header throws on cols[b].
                string[] cols = line.Split(',');
                // this is our new data row
                DataRow newRow = csvData.NewRow();
                for (int b = 0; b < colCount; b++)
                {
                    if (b != 1)
                    {
                        if ((cols[b].ToString() != "") && (cols[b].ToString().ToUpper() != "ALL"))
                        {
                            newRow[b] = cols[b].PadLeft(15, '0');
                        }
                        else
                        {
                            newRow[b] = cols[b];
                        }
                    }
                    else
                    {
                        newRow[b] = cols[b];
                    }
                }
                //add to the data table
                csvData.Rows.Add(newRow);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :GetDataTabletFromCSVFile()", ex.ToString());
            throw;
        }
        return csvData;
    }

    /// <summary>
    /// Applies one update row inside the caller's connection and transaction. It returns true
    /// whenever it does not throw, and it rethrows after logging so that the caller rolls back. The
    /// conn opened here is used only to read division ids.
    /// </summary>
    public bool ValidateCustomerDetailsEntry(string custId, String SubGroup, String tableName, String value, String divisionId, OdbcConnection con, OdbcTransaction trans)
    {
        OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcCommand myCommand, cmdDivision;
        String strSQL; String divisionCnt;
        bool valid = true;
        System.DateTime CDT;
        String cnt = String.Empty;
        object val;
        object rsVal;
        OdbcDataReader reader;

        try
        {
            conn.Open();
            strSQL = "";
            divisionCnt = "";
            valid = true;
            cnt = String.Empty;
            // The database server's current time stamps LASTEDITDATE below.
            CDT = System.Convert.ToDateTime(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select getdate()"));

            if (tableName != "")
            {


                if (tableName == "CUSTOMERDETAILS")
                {

                    // A customer has at most one CUSTOMERDETAILS row per group. The count decides
                    // between inserting a new row and updating the existing one.
                    strSQL = "Select Count(*) from CUSTOMERDETAILS where  Groupid = '" + SqlText(SubGroup) + "' and CustomerId='" + SqlText(custId) + "'";

                    myCommand = new OdbcCommand(strSQL, con);
                    myCommand.Transaction = trans;
                    myCommand.CommandTimeout = 0;
                    val = myCommand.ExecuteScalar();
                    if ((val != null) && (val != DBNull.Value))
                    {
                        cnt = val.ToString();
                    }

                    if (cnt == "0")
                    {
                        strSQL = "insert into CUSTOMERDETAILS(CustomerId,GroupId,SubgroupId) values('" + SqlText(custId) + "','" + SqlText(SubGroup) + "','" + SqlText(value) + "')";
                        myCommand = new OdbcCommand(strSQL, con);
                        myCommand.Transaction = trans;
                        myCommand.CommandTimeout = 0;
                        myCommand.ExecuteNonQuery();
                    }
                    else
                    {
                        strSQL = "Update CUSTOMERDETAILS set SubGroupId ='" + SqlText(value) + "' where Groupid = '" + SqlText(SubGroup) + "' and CustomerId='" + SqlText(custId) + "'";
                        myCommand = new OdbcCommand(strSQL, con);
                        myCommand.Transaction = trans;
                        myCommand.CommandTimeout = 0;
                        myCommand.ExecuteNonQuery();
                    }
                    // Any group change also stamps LASTEDITDATE on the customer and on its linked
                    // USERMASTER row.
                    strSQL = "Update CUSTOMERMASTER set LASTEDITDATE ='" + CDT.ToString("MM/dd/yyyy HH:mm:ss") + "' where Id='" + SqlText(custId) + "'";
                    myCommand = new OdbcCommand(strSQL, con);
                    myCommand.Transaction = trans;
                    myCommand.CommandTimeout = 0;
                    myCommand.ExecuteNonQuery();

                    strSQL = "Update USERMASTER set LASTEDITDATE ='" + CDT.ToString("MM/dd/yyyy HH:mm:ss") + "' where Id=(Select UserId from CUSTOMERMASTER where id='" + SqlText(custId) + "')";
                    myCommand = new OdbcCommand(strSQL, con);
                    myCommand.Transaction = trans;
                    myCommand.CommandTimeout = 0;
                    myCommand.ExecuteNonQuery();

                }
                if (tableName == "CUSTOMERDIVISIONSALESMAN")
                {
                    myCommand = new OdbcCommand(strSQL, con);
                    myCommand.Transaction = trans;
                    myCommand.CommandTimeout = 0;

                    // With ALL, the customer's current assignments are copied to the log table,
                    // stamped with the time, then deleted. The given salesman is then assigned to
                    // every division. The division ids are read through the separate conn, outside
                    // the transaction.
                    if (divisionId.ToUpper() == "ALL")
                    {
                        strSQL = "insert into customerdivisionsalesman_log select *,getdate() from  customerdivisionsalesman where customerid='" + SqlText(custId) + "'";
                        myCommand.CommandText = strSQL;
                        myCommand.ExecuteNonQuery();

                        strSQL = "Delete from CUSTOMERDIVISIONSALESMAN where CustomerId='" + SqlText(custId) + "' ";
                        myCommand.CommandText = strSQL;
                        myCommand.ExecuteNonQuery();

                        strSQL = "SELECT ID as DIVISIONID FROM SUBGROUPMASTER  where GroupId='DIVISION' ";
                        cmdDivision = new OdbcCommand(strSQL, conn);
                        reader = cmdDivision.ExecuteReader();

                        while (reader.Read())
                        {
                            strSQL = "insert into CUSTOMERDIVISIONSALESMAN (CustomerId, DivisionId, UserId,FromDate) values ('" + SqlText(custId) + "','" + reader["DIVISIONID"].ToString() + "','" + SqlText(value) + "',getdate())";
                            myCommand.CommandText = strSQL;
                            myCommand.ExecuteNonQuery();

                        }
                    }
                    else
                    {

                        // For one division, a missing assignment is inserted. An existing one is
                        // first copied to the log table and then updated to the new salesman, with
                        // its start date reset.
                        strSQL = "select count(*) from CUSTOMERDIVISIONSALESMAN where Customerid = '" + SqlText(custId) + "' and DivisionId = '" + SqlText(divisionId) + "'";
                        myCommand.CommandText = strSQL;
                        rsVal = myCommand.ExecuteScalar();
                        if ((rsVal != null) && (rsVal != DBNull.Value))
                        {
                            divisionCnt = rsVal.ToString();
                        }


                        if (divisionCnt == "0")
                        {

                            strSQL = "insert into CUSTOMERDIVISIONSALESMAN (CustomerId, DivisionId, UserId,FromDate  ) values ('" + SqlText(custId) + "','" + SqlText(divisionId) + "','" + SqlText(value) + "',getdate())";
                            myCommand.CommandText = strSQL;
                            myCommand.ExecuteNonQuery();
                        }
                        else
                        {
                            strSQL = "insert into customerdivisionsalesman_log select *,getdate() from  customerdivisionsalesman where customerid='" + SqlText(custId) + "' and divisionid='" + SqlText(divisionId) + "'";
                            myCommand.CommandText = strSQL;
                            myCommand.ExecuteNonQuery();

                            strSQL = "Update CUSTOMERDIVISIONSALESMAN set Userid='" + SqlText(value) + "',fromdate=getdate() where Customerid='" + SqlText(custId) + "' and divisionid='" + SqlText(divisionId) + "'";
                            myCommand.CommandText = strSQL;
                            myCommand.ExecuteNonQuery();
                        }
                    }
                }
            }
            return valid;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :ValidateCustomerDetailsEntry()", ex.ToString());
            // Rethrowing makes the update handler roll back the whole file.
            throw;
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

    }

    #endregion
    /// <summary>
    /// Writes a one-line CSV holding the insert header and opens it in a new browser window. The
    /// file is created in the application folder, named after the session user name and the current
    /// time.
    /// </summary>
    protected void btnInsertDownload_Click(object Sender, EventArgs e)
    {

        string strFileName = string.Empty;
        string strFileNameWithPath = string.Empty;
        string strScript = string.Empty;
        string strCaption = string.Empty;
        this.lblCreateInsertMessage.Text = "";
        this.errCreateInsertLbl.Text = "";

        try
        {


            // The time is formatted as year, month abbreviation, day and 12-hour time to the
            // second. Two downloads by the same user within one second get the same name, and the
            // second overwrites the first.
            strFileName = (String)Session["UserName"] + "_ImportCustomerMasterInsertTemplate_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            strFileNameWithPath = Server.MapPath(strFileName);

            StreamWriter sw = new StreamWriter(strFileNameWithPath, false);
            
            strCaption = csvHeading;
            
            if (strCaption.Length > 0)
            {
                sw.Write(strCaption);
                sw.Write(sw.NewLine);
            }

            sw.Close();
            // The window is opened by a startup script that points at the file's relative name, so
            // the browser fetches it from the page's folder.
            strScript = "<script language=JavaScript>window.open('" + strFileName + "','ImportCustomerMasterInsertTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The "clientScript" key is registered at most once per page response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
            this.lblCreateInsertMessage.Text = "Customer Master Insert template downloded succesfully.";


        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :btnInsertDownload_Click()", ex.ToString());
            this.errCreateInsertLbl.Text = "Error while creating Customer Master Insert template";

        }
    }

    /// <summary>
    /// Same steps as the insert template, but it writes the four-column update header. It reports
    /// through the same labels the insert template uses.
    /// </summary>
    protected void btnUpdateTemplate_Click(object Sender, EventArgs e)
    {

        string strFileName = string.Empty;
        string strFileNameWithPath = string.Empty;
        string strScript = string.Empty;
        string strCaption = string.Empty;
        this.lblCreateInsertMessage.Text = "";
        this.errCreateInsertLbl.Text = "";

        try
        {


            strFileName = (String)Session["UserName"] + "_ImportCustomerMasterUpdateTemplate_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            strFileNameWithPath = Server.MapPath(strFileName);

            StreamWriter sw = new StreamWriter(strFileNameWithPath, false);
            // These four names only label the positions that btnImportUpdateCSV_click reads:
            // customer id, group id, target id and division id. The reader lowercases names but
            // never checks them.
            strCaption = "outeltid,groupid,targetid,divisioinid";
            
            if (strCaption.Length > 0)
            {
                sw.Write(strCaption);
                sw.Write(sw.NewLine);
            }
            sw.Close();
            strScript = "<script language=JavaScript>window.open('" + strFileName + "','ImportCustomerMasterUpdateTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
            this.lblCreateInsertMessage.Text = "Customer Master Update template downloded succesfully.";


        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :btnUpdateTemplate_Click()", ex.ToString());
            this.errCreateInsertLbl.Text = "Error while creating Customer Master Update template";

        }
    }
}

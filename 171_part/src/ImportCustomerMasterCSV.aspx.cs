/*
 * Imports customer records from uploaded CSV files into the user, customer, customer-detail and
 * division-salesman tables, and hands out blank CSV templates for both upload kinds. The insert
 * path spans two postbacks. The validate button saves the upload, reads it with ReadCSVToTable,
 * checks it with ValidateFile and parks the table and a valid flag in Session. The import button
 * then passes that table to SaveData, which writes all rows in one ODBC transaction. The update
 * path parses, checks and applies its file in one postback, calling ValidateSubgroup per row and
 * then ValidateCustomerDetailsEntry under one shared transaction. Validation errors and progress
 * notes collect in the page-level dtIssue table, which is bound to dgIssueGrid and appended to a
 * text log by WriteToLog; after a commit both paths drop PCustomer and run prPostCustomerMaster
 * and prUpdateParentId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Globalization;

public partial class ImportCustomerMasterCSV : System.Web.UI.Page
{
    /// <summary>
    /// Helper whose ReturnScaler, FillCombo and GetIntID calls run the lookup, division-list and
    /// starting-id queries below; throughout the page an empty string back from ReturnScaler is
    /// treated as no matching row.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Receives exception text and progress messages for the application log; the page's catch
    /// blocks report through it, except those in ValidateFile, which record into dtIssue instead.
    /// </summary>
    Export exp = new Export();

    /// <summary>
    /// Expected insert-file header, in order. ValidateFile compares uploaded column k with entry k
    /// here, ReadCSVToTable pads by position (10 to 18 and 23 to 25), and ValidateFile and SaveData
    /// address fields by index, so reordering or inserting a name shifts all of those; the same
    /// text is the downloadable insert template.
    /// </summary>
    string csvHeading = "Srno,Party,Address,Pin,Phone,Fax,EmailId,ContactPerson,ERPCode,LicenceNo,LicenceTypeId,GroupFirmId,AreaId,BranchId,CustomerClassId,CustomerClass2Id,CustomerGroupId,OctriZoneId,DefaultDistributorId,IsActive,Transfer,IsConsignment,DivisionId,SalesmanId,CustomerSegmentId,CustomerSubSegmentId,VisitFrequency,MDMID,IsClosed";
    string errMessage = "";
    /// <summary>
    /// Issue table shared by the validation and save methods of one request: each entry point gives
    /// it its four columns, ValidateSubgroup appends rows, and whether it holds any rows decides
    /// validity. The page object is created per request, so it starts empty on every postback.
    /// </summary>
    DataTable dtIssue = new DataTable();

    string strDivisionIds = "";

    /// <summary>
    /// Doubles every single quote so the text can sit inside a quoted SQL or DataTable filter
    /// literal; for example it's becomes it''s, and null becomes an empty string.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Labels are reset on every request, postbacks included, so each message shown reflects
        // only the current click.
        lblInsertMessage.Text = "";
        lblUpdateMessage.Text = "";
        errInsertLbl.Text = "";
        errUpdateLbl.Text = "";
    }

    /// <summary>
    /// First step of the insert path: saves the upload, validates it and, only if it passes, stores
    /// the parsed table and a true flag in Session and enables the import button; on failure the
    /// issue grid already holds the reasons written by ValidateFile.
    /// </summary>
    protected void btnValidateInsertCSV_Click(object sender, EventArgs e)
    {
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";
        // Unbinds any issue list left from an earlier attempt before this file is checked.
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();

        try
        {
            // An empty posted file name means nothing was chosen; the click then does nothing
            // beyond clearing the labels and grid.
            if (fupImportCSV.PostedFile.FileName != "")
            {
                // The stored copy gets a fresh GUID name (32 hex digits in "N" format) instead of
                // the client's name, so repeated or concurrent uploads land in separate files.
                string fileName = Guid.NewGuid().ToString("N") + ".csv";
                string strpath = Server.MapPath("ManualExcelSheet") + "\\" + fileName;
                fupImportCSV.PostedFile.SaveAs(strpath);
                DataTable dt = new DataTable();
                // ReadCSVToTable returns null if reading fails; ValidateFile then fails inside its
                // own try and reports an application error, so an unreadable file ends in the
                // invalid branch.
                dt = ReadCSVToTable(Server.MapPath("ManualExcelSheet"), fileName, "*");
                bool isValidFile = ValidateFile(dt);
                if (isValidFile)
                {
                    // Session carries the parsed rows to the next postback, where
                    // btnImportInsertCSV_Click reads both keys; the import button is enabled only
                    // on this branch.
                    Session["dtCSVData"] = dt;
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
        catch (Exception ex)
        {
            exp.WriteToLog("ImportCustomerMasterCSV page, btnImportInsertCSV_Click", ex.Message);
            errInsertLbl.Text = "Error while Importing CSV File";
            lblInsertMessage.Text = "";
        }
    }

    /// <summary>
    /// Second step of the insert path: imports only when the Session flag left by a successful
    /// validation is true, using the table stored beside it.
    /// </summary>
    protected void btnImportInsertCSV_Click(object sender, EventArgs e)
    {
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";
        bool isValidFile = false;
        DataTable dtData = null;
        try
        {
            // Missing Session keys, from an expired session or no prior validation, leave
            // isValidFile false, so the click ends with both labels empty and nothing written.
            if (Session["isValidFile"] != null)
            {
                isValidFile = (Boolean)Session["isValidFile"];
            }

            if (Session["dtCSVData"] != null)
            {
                dtData = (DataTable)Session["dtCSVData"];
            }

            if (isValidFile)
            {
                // SaveData writes every row in one transaction and returns false after rolling
                // back if any statement fails; its issue rows are then already bound to the grid.
                bool isImported = SaveData(dtData);
                if (isImported)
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
            // Clearing both keys and disabling the button in finally means a validated file is
            // imported at most once, whatever the outcome; another import needs a fresh
            // validation.
            Session["isValidFile"] = null;
            Session["dtCSVData"] = null;
            btnImportInsertCSV.Enabled = false;
        }
    }

    /// <summary>
    /// Checks the parsed insert table and returns true only when no issue was recorded. It compares
    /// the header, looks for repeated ERPCodes and serial numbers, and runs ValidateSubgroup over
    /// the fields of each row. Every issue becomes a row in dtIssue, which is then bound to the
    /// grid and logged; a clean file logs a single info row and leaves the grid unbound.
    /// </summary>
    public bool ValidateFile(DataTable dtData)
    {
        bool isValid = true;
        List<string> lstSrno = new List<string>();
        string strCon = "";
        
        // The validate click calls this method once per request, so the columns are added to a
        // still empty dtIssue.
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        string[] arrHeadings = csvHeading.Split(',');
        try
        {
            // Headers are compared position by position against csvHeading after trimming. A file
            // with more columns than csvHeading lists makes arrHeadings[k] throw, which the outer
            // catch records as an application error.
            for (int k = 0; k < dtData.Columns.Count; k++)
            {
                if (dtData.Columns[k].ColumnName.Trim() != arrHeadings[k].ToString().Trim())
                {
                    isValid = false;
                    // Header mismatches are recorded under the row label Header with the uploaded
                    // column name.
                    dtIssue.Rows.Add("Insert", "Header", dtData.Columns[k].ColumnName, "Header Mismatch");
                }
            }

            //Duplicate ERPCode
            DataView dv = new DataView(dtData);
            // Duplicate ERPCode test without a loop: the distinct (Srno, ERPCode) pairs outnumber
            // the distinct ERPCodes only when one code appears under two serial numbers. With rows
            // (1,A), (2,A), (3,B) there are 3 pairs and 2 codes, so the file is flagged.
            DataTable dtNewTag = dv.ToTable(true, new string[] { "Srno", "ERPCode" });
            DataTable dtNewTag1 = dv.ToTable(true, new string[] { "ERPCode" });
            // The comparison runs only when the file holds at least two distinct ERPCodes, so a
            // file whose rows all share one code is not flagged here.
            if (dtNewTag1.Rows.Count > 1)
            {
                if (dtNewTag.Rows.Count > dtNewTag1.Rows.Count)
                {
                    isValid = false;
                    dtIssue.Rows.Add("Insert", "ERPCode", "ERPCode", "Duplicate ERPCode in File");
                }
            }

            // Per-row field checks. Row numbers are reported 1-based (i + 1), matching the data
            // lines under the header, and an exception inside one row is recorded by the inner
            // catch before the loop moves to the next row.
            for (int i = 0; i < dtData.Rows.Count; i++)
            {
                 // Each call passes the header name, a group or flag name, a lookup table and
                 // whether the value is compulsory. A group name with an empty table (IsActive,
                 // Transfer, IsConsignment) means a 0/1 flag. An empty group and table leaves only
                 // the blank check, so LicenceNo and VisitFrequency, passed as optional, get no
                 // check at all. ERPCode goes through the already-used test against USERMASTER.
                 try
                 {
                    //Srno
                    ValidateSubgroup("Insert", dtData.Columns[0].ColumnName, "", "", dtData.Rows[i][0].ToString().Trim(), true, i + 1);

                    //Party Name
                    ValidateSubgroup("Insert", dtData.Columns[1].ColumnName, "", "", dtData.Rows[i][1].ToString().Trim(), true, i + 1);

                    //Address
                    ValidateSubgroup("Insert", dtData.Columns[2].ColumnName, "", "", dtData.Rows[i][2].ToString().Trim(), true, i + 1);


                    //ERPCode
                    ValidateSubgroup("Insert", dtData.Columns[8].ColumnName, "ERPCode", "USERMASTER", dtData.Rows[i][8].ToString().Trim(), false, i + 1);


                    //Licence No
                    ValidateSubgroup("Insert", dtData.Columns[9].ColumnName, "", "", dtData.Rows[i][9].ToString().Trim(), false, i + 1);

                    //Licence Type
                    ValidateSubgroup("Insert", dtData.Columns[10].ColumnName, "", "", dtData.Rows[i][10].ToString().Trim(), true, i + 1);

                    //Group Firm
                    ValidateSubgroup("Insert", dtData.Columns[11].ColumnName, "GroupFirm", "GroupFirmMaster", dtData.Rows[i][11].ToString().Trim(), false, i + 1);

                    //Area
                    ValidateSubgroup("Insert", dtData.Columns[12].ColumnName, "AREA", "SUBGROUPMASTER", dtData.Rows[i][12].ToString().Trim(), true, i + 1);

                    //Branch
                    ValidateSubgroup("Insert", dtData.Columns[13].ColumnName, "BRANCH", "SUBGROUPMASTER", dtData.Rows[i][13].ToString().Trim(), true, i + 1);

                    //CustomerClass
                    ValidateSubgroup("Insert", dtData.Columns[14].ColumnName, "CUSTOMERCLASS", "SUBGROUPMASTER", dtData.Rows[i][14].ToString().Trim(), true, i + 1);

                    //CustomerClass2
                    ValidateSubgroup("Insert", dtData.Columns[15].ColumnName, "CUSTOMERCLASS2", "SUBGROUPMASTER", dtData.Rows[i][15].ToString().Trim(), true, i + 1);

                    //CustomerGroup
                    ValidateSubgroup("Insert", dtData.Columns[16].ColumnName, "CUSTOMERGROUP", "SUBGROUPMASTER", dtData.Rows[i][16].ToString().Trim(), true, i + 1);

                    //OctroiZone
                    ValidateSubgroup("Insert", dtData.Columns[17].ColumnName, "OCTROIZONE", "SUBGROUPMASTER", dtData.Rows[i][17].ToString().Trim(), true, i + 1);

                    //DefaultDistributor
                    ValidateSubgroup("Insert", dtData.Columns[18].ColumnName, "Distributor", "PDistributor", dtData.Rows[i][18].ToString().Trim(), false, i + 1);

                    //IsActive
                    ValidateSubgroup("Insert", dtData.Columns[19].ColumnName, "IsActive", "", dtData.Rows[i][19].ToString().Trim(), true, i + 1);

                    //Transfer
                    ValidateSubgroup("Insert", dtData.Columns[20].ColumnName, "Transfer", "", dtData.Rows[i][20].ToString().Trim(), true, i + 1);

                    //IsConsignment
                    ValidateSubgroup("Insert", dtData.Columns[21].ColumnName, "IsConsignment", "", dtData.Rows[i][21].ToString().Trim(), true, i + 1);

                    //DivisionId
                    ValidateSubgroup("Insert", dtData.Columns[22].ColumnName, "DIVISION", "SUBGROUPMASTER", dtData.Rows[i][22].ToString().Trim(), true, i + 1);

                    //SalesmanId
                    ValidateSubgroup("Insert", dtData.Columns[23].ColumnName, "Salesman", "USERMASTER", dtData.Rows[i][23].ToString().Trim(), true, i + 1);
                    // Pipe-separated lists pair divisions with salesmen by position, so when
                    // SalesmanId holds a pipe both lists must have the same count; DivisionId 1|2
                    // with SalesmanId 5|6|7 gives counts 2 and 3 and the row is flagged. SaveData
                    // adds no pairs for a row whose counts differ.
                    if (dtData.Rows[i][23].ToString().Trim().Contains("|"))
                    {
                        string[] arrDiv = dtData.Rows[i][22].ToString().Trim().Split('|');
                        string[] arrSman = dtData.Rows[i][23].ToString().Trim().Split('|');
                        if (arrDiv.Length != arrSman.Length)
                        {
                            dtIssue.Rows.Add("Insert", (i + 1).ToString(), dtData.Columns[23].ColumnName, dtData.Columns[22].ColumnName + " and " + dtData.Columns[23].ColumnName + " must have same number of values.");
                        }
                    }

                    //CustomerSegmentId
                    ValidateSubgroup("Insert", dtData.Columns[24].ColumnName, "CUSTOMERSEGMENT", "SUBGROUPMASTER", dtData.Rows[i][24].ToString().Trim(), true, i + 1);

                    //CustomerSubSegmentId
                    ValidateSubgroup("Insert", dtData.Columns[25].ColumnName, "CUSTOMERSUBSEGMENT", "SUBGROUPMASTER", dtData.Rows[i][25].ToString().Trim(), true, i + 1);

                    //VisitFrequency
                    ValidateSubgroup("Insert", dtData.Columns[26].ColumnName, "", "", dtData.Rows[i][26].ToString().Trim(), false, i + 1);

                }
                 catch(Exception ex)
                 {
                    // Rows that fail this way carry no row number, only the exception message.
                    dtIssue.Rows.Add("Insert", "", "", "Application Error : " + ex.Message);
                 }
            }

             // Second duplicate test, on the first 22 columns: distinct rows outnumber distinct
             // Srno values only when one serial number appears with differing content. Rows
             // repeated exactly collapse in the distinct projection and are not reported here.
             DataTable dtNewRows = dv.ToTable(true, new string[] {"Srno","Party", "Address", "Pin", "Phone", "Fax", "EmailId", "ContactPerson", "ERPCode", 
                                                                      "LicenceNo", "LicenceTypeId", "GroupFirmId", "AreaId", "BranchId", "CustomerClassId",
                                                                      "CustomerClass2Id", "CustomerGroupId", "OctriZoneId", "DefaultDistributorId", "IsActive", 
                                                                      "Transfer", "IsConsignment" });
             DataTable dtSrNo = dtNewRows.DefaultView.ToTable(true, new string[] { "Srno" });
             if (dtNewRows.Rows.Count > dtSrNo.Rows.Count)
             {
                 // Walks the distinct rows keeping the serial numbers seen: the first row seeds
                 // the list, and each later row whose Srno is already listed is reported with all
                 // of its values joined by commas.
                 for (int k = 0; k < dtNewRows.Rows.Count; k++)
                 {
                     strCon = "";
                     if (k == 0)
                     {
                         lstSrno.Add(dtNewRows.Rows[0][0].ToString());
                     }
                     else
                     {
                         if (lstSrno.Contains(dtNewRows.Rows[k][0].ToString()))
                         {
                             for (int j = 0; j < dtNewRows.Columns.Count; j++)
                             {
                                 strCon = strCon + dtNewRows.Rows[k][j].ToString() + ",";
                             }
                             dtIssue.Rows.Add("Insert", "", "SrNo", "Duplicate Serial Number in File at row -- " + strCon);
                         }
                         else
                         {
                             lstSrno.Add(dtNewRows.Rows[k][0].ToString());
                         }
                     }
                 }
             }

            // Any issue row, including those from ValidateSubgroup and the inner catch, makes the
            // whole file invalid even where isValid was not cleared above; the return values of
            // ValidateSubgroup are not used.
            if (dtIssue.Rows.Count > 0)
            {
                isValid = false;
                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();
                WriteToLog(dtIssue);

            }
            else
            {
                // The info row goes only to the log; the grid stays unbound, so a valid file shows
                // an empty issue list.
                dtIssue.Rows.Add("Insert", "", "", "Application Info : Valid File");
                WriteToLog(dtIssue);
            }
        }
        catch (Exception ex)
        {
            // An exception here, such as a column name the upload lacks making a ToTable
            // projection throw, ends validation early; the rows gathered so far plus this error
            // are shown and logged.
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
    /// Checks one value, appending an issue row to dtIssue for each problem and returning false if
    /// any was found. Rules apply in order: blank compulsory value; a 0/1 flag when a group name is
    /// given with no table; an existence lookup in the named table with the id left-padded to 15
    /// zeros; and, for ERPCode, a reverse test that no type 4 user already holds the code.
    /// </summary>
    public bool ValidateSubgroup(string strAction, string columnName, string SubGroup, string tableName, string value, bool isCompulsory, int rowNo)
    {
        string strSql = "";
        string strTemp = "";
        bool isValid = true;

        // The Blank Value row uses SubGroup as its column label, so fields checked with an empty
        // group name (Srno, Party, Address, LicenceTypeId) show an empty column.
        if (isCompulsory && value.Trim() == "")
        {
                dtIssue.Rows.Add(strAction, rowNo.ToString(), SubGroup, "Blank Value");
                isValid = false;
        }
        // A group name with no table marks a flag column that accepts exactly "0" or "1"; "true"
        // or "2" is reported, and a blank compulsory flag collects both this row and the Blank
        // Value row.
        if (SubGroup != "" && tableName == "")
        {
            if (value != "0" && value != "1")
            {
                dtIssue.Rows.Add(strAction, rowNo.ToString(), SubGroup, "Incorrect Value(value should be 0 or 1)");
                isValid = false;
            }
        }
        if (tableName != "")
        {
            // Division values may list several ids joined by pipes; each piece is padded and
            // looked up on its own, and strSql is then emptied so the single-value lookup below is
            // skipped. ALL skips every lookup, and SaveData later expands it to all divisions.
            if (tableName == "SUBGROUPMASTER" && SubGroup == "DIVISION")
            {
                if (value.ToUpper().Contains("|"))
                {
                    string[] arrVal = value.Split('|');
                    foreach (string strVal in arrVal)
                    {
                        // Pieces are padded after splitting because ReadCSVToTable leaves
                        // DivisionId unpadded; for 3|45 the ids looked up are 000000000000003 and
                        // 000000000000045.
                        strSql = "select id from SUBGROUPMASTER where Groupid = '" + SqlText(SubGroup) + "' and Id ='" + SqlText(strVal.PadLeft(15, '0')) + "'";
                        if (strSql != "")
                        {
                            strTemp = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                            if (strTemp == "")
                            {
                                dtIssue.Rows.Add(strAction, rowNo.ToString(), columnName, SubGroup + " with Id " + strVal.PadLeft(15, '0') + " is not present in " + tableName);
                                isValid = false;
                            }
                        }
                    }
                    strSql = string.Empty;
                }
                else if (value.ToUpper() != "ALL")
                {
                    strSql = "select id from SUBGROUPMASTER where Groupid = '" + SqlText(SubGroup) + "' and Id ='" + SqlText(value.PadLeft(15, '0')) + "'";
                }
            }
            else if (tableName == "SUBGROUPMASTER" && value.ToUpper() != "ALL")
            {
                strSql = "select id from SUBGROUPMASTER where Groupid = '" + SqlText(SubGroup) + "' and Id ='" + SqlText(value.PadLeft(15, '0')) + "'";
            }
            else if (tableName == "GroupFirmMaster" && value != "")
            {
                strSql = "select id from GroupFirmMaster where id='" + SqlText(value.PadLeft(15, '0')) + "'";
            }
            else if (tableName == "PDistributor" && value != "")
            {
                strSql = "select distributorId from PDistributor where distributorId='" + SqlText(value.PadLeft(15, '0')) + "'";
            }
            else if (tableName == "USERMASTER" && columnName != "ERPCode")
            {
                if (value.ToUpper().Contains("|"))
                {
                    string[] arrVal = value.Split('|');
                    foreach (string strVal in arrVal)
                    {
                        // An insert value such as 5|6 arrives padded as one string,
                        // 0000000000005|6, so padding each piece again gives 000000000000005 and
                        // 000000000000006.
                        strSql = "select id from USERMASTER where id='" + SqlText(strVal.PadLeft(15, '0')) + "' and type ='2'";
                        if (strSql != "")
                        {
                            strTemp = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                            if (strTemp == "")
                            {
                                dtIssue.Rows.Add(strAction, rowNo.ToString(), columnName, SubGroup + " with Id " + strVal.PadLeft(15, '0')+ " is not present in " + tableName);
                                isValid = false;
                            }
                        }
                    }
                    strSql = string.Empty;
                }
                else
                {
                    strSql = "select id from USERMASTER where id='" + SqlText(value.PadLeft(15, '0')) + "' and type ='2'";
                }

            }
            else if (tableName == "CUSTOMERMASTER")
            {
                strSql = "select CustomerId id from PCustomer where CustomerId='" + SqlText(value) + "'";
            }
            // Single-value lookup shared by the branches above; an empty result counts as not
            // found, and the message shows the padded id.
            if (strSql != "")
            {
                strTemp = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                if (strTemp == "")
                {
                    dtIssue.Rows.Add(strAction, rowNo.ToString(), columnName, SubGroup + " with Id " + value.PadLeft(15, '0') + " is not present in " + tableName);
                    isValid = false;
                }
            }
            // ERPCode is checked the other way round: the insert must not reuse a code already
            // held by a type 4 user, the type SaveData gives imported customers; an empty code is
            // not checked.
            if (tableName == "USERMASTER" && columnName == "ERPCode" && value != "")
            {
                strSql = "select id from USERMASTER where ERPCode='" + SqlText(value) + "' and type = '4'";
                strTemp = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                if (strTemp != "")
                {
                    dtIssue.Rows.Add(strAction, rowNo.ToString(), columnName, "ERPCode with value " + value.PadLeft(15, '0') + " is allready present in table " + tableName);
                    isValid = false;
                }
            }
        }
        return isValid;
    }

    /// <summary>
    /// Comma-split parser that takes column names from the first line and pads non-empty values in
    /// columns 10 to 18 to 15 characters; it neither trims values nor pads SalesmanId and the
    /// segment columns, and on an error it logs and returns the rows read so far.
    /// </summary>
    protected DataTable GetImportDataTabletFromCSVFile(string csv_file_path)
    {
        DataTable dt = new DataTable();
        try
        {
            //Reading All text
            string FilePath = csv_file_path;
            string[] Rows = System.IO.File.ReadAllLines(FilePath);
            //Spliting row[0] to get all the coulmns in to an array        
            string[] rowValues = Rows[0].Split(',');
            int columnCount = rowValues.GetLength(0);
            for (int j = 0; j < columnCount; j++)
            {
                dt.Columns.Add(rowValues[j].ToString(), typeof(string));
            }
            for (int i = 1; i < Rows.GetLength(0); i++)
            {
                rowValues = Rows[i].Split(',');
                DataRow dr = dt.NewRow();
                for (int j = 0; j < columnCount; j++)
                {
                    if (rowValues[j].ToString() != "" && j >= 10 && j <= 18)
                    {
                        dr[j] = rowValues[j].PadLeft(15, '0');
                    }
                    else
                    {
                        dr[j] = rowValues[j];
                    }
                }
                dt.Rows.Add(dr);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :GetDataTabletFromCSVFile()", ex.ToString());
        }
        return dt;
    }

    /// <summary>
    /// Reads the insert CSV into a table of strings: the first line gives the column names and each
    /// later line a row, split on every comma with no quote handling. Values are trimmed, and
    /// non-blank values in positions 10 to 18 and 23 to 25 of csvHeading (LicenceTypeId through
    /// DefaultDistributorId, SalesmanId and both segment ids) are left-padded to 15 zeros, so 42
    /// becomes 000000000000042. Any failure is logged and null is returned.
    /// </summary>
    private DataTable ReadCSVToTable(string path, string fileName, string columnName)
    {
        DataTable dt2 = null;
        DataTable dt1 = new DataTable();
        try
        {
            DataRow dr1;
            DataTable dt = new DataTable();
            string line = null;
            int i = 0;
            using (StreamReader sr = File.OpenText(path + "\\" + fileName))
            {
                while ((line = sr.ReadLine()) != null)
                {
                    // A line with more fields than the header makes the ItemArray assignment below
                    // throw and the whole read fails; a shorter line leaves its remaining columns
                    // empty.
                    string[] data = line.Split(new string[] { "," }, StringSplitOptions.None);

                    if (data.Length > 0)
                    {
                        // i counts header fields as they are added, so it is zero only before the
                        // first line and every later line becomes a data row.
                        if (i == 0)
                        {
                            foreach (string item in data)
                            {
                                dt.Columns.Add(item);
                                i++;
                            }
                        }
                        else
                        {
                            DataRow row = dt.NewRow();
                            row.ItemArray = data;
                            dt.Rows.Add(row);
                        }
                    }
                }
            }
            i = 0;
            for (i = 0; i < dt.Columns.Count; i++)
            {
                dt1.Columns.Add(dt.Columns[i].ColumnName, typeof(string));
            }
            i = 0;
            for (i = 0; i < dt.Rows.Count; i++)
            {
                dr1 = dt1.NewRow();
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    if (dt.Rows[i][j].ToString().Trim() != "")
                     {
                         // Padding a pipe list pads only its first piece, so SalesmanId 5|6
                         // becomes 0000000000005|6; ValidateSubgroup and SaveData pad each piece
                         // again after splitting.
                         if ((j >= 10 && j <= 18) || (j >= 23 && j <= 25))
                         {
                             dr1[j] = dt.Rows[i][j].ToString().Trim().PadLeft(15, '0');
                         }
                         else
                         {
                             dr1[j] = dt.Rows[i][j].ToString().Trim();
                         }
                    }
                    else
                    {
                        dr1[j] = dt.Rows[i][j].ToString().Trim();
                    }
                    
                }
                dt1.Rows.Add(dr1);
            }
            {
                dt2 = dt1;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :ReadCSVToTable()", ex.ToString());
        }
        return dt2;
    }

    /// <summary>
    /// Writes each distinct row of the validated table as a type 4 USERMASTER user, a
    /// CUSTOMERMASTER row, nine CUSTOMERDETAILS rows and its division-salesman pairs, with auditlog
    /// entries for the user, customer and pair inserts. All inserts share one ODBC transaction,
    /// which is committed before the PCustomer follow-up commands. Any exception rolls back, binds
    /// dtIssue to the grid and returns false; finally writes dtIssue's notes and errors to the text
    /// log.
    /// </summary>
    public bool SaveData(DataTable dtData)
    {
        bool isSaved = true;
        string strsql = "";
        string strUserId = "";
        string strCustomerId = "";
        string strLogMessage = "";

        // On the import postback dtIssue is still empty, so it is cleared, given its columns here,
        // and then collects progress notes as well as any error.
        dtIssue.Rows.Clear();

        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        DateTime currDt;

        OdbcCommand SqlCmd = new OdbcCommand();
        OdbcTransaction SqlTans = null;
        OdbcConnection openCon = new OdbcConnection();
        string strIsActive = string.Empty;
        string strIsClosed = string.Empty;

        openCon.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        try
        {
            // Timestamps come from the database's getdate(), so every row of one import shares the
            // same CreationDate and LASTEDITDATE.
            currDt = Convert.ToDateTime(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select getdate()"));

            // All division ids, used to expand a DivisionId of ALL into one pair per division.
            DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select Id from SUBGROUPMASTER where GroupId='DIVISION'");

            DataView dv = new DataView(dtData);
            // Distinct projection without DivisionId and SalesmanId, so an exact repeat of a row
            // is inserted once and the indices used below shift: 22 is CustomerSegmentId, 23
            // CustomerSubSegmentId, 24 VisitFrequency, 25 MDMID and 26 IsClosed, while 0 to 21
            // keep the CSV's positions.
            DataTable dt = dv.ToTable(true, new string[] {"Srno","Party", "Address", "Pin", "Phone", "Fax", "EmailId", "ContactPerson", "ERPCode", 
                                                                      "LicenceNo", "LicenceTypeId", "GroupFirmId", "AreaId", "BranchId", "CustomerClassId",
                                                                      "CustomerClass2Id", "CustomerGroupId", "OctriZoneId", "DefaultDistributorId", "IsActive", 
                                                                      "Transfer", "IsConsignment","CustomerSegmentId","CustomerSubSegmentId","VisitFrequency","MDMID","IsClosed" });

            // Distinct (Srno, DivisionId, SalesmanId) triples read from the upload.
            DataTable dtdivsalesman = dv.ToTable(true, new string[] { "Srno", "DivisionId", "SalesmanId" });

            // Same three columns, emptied so it can receive the expanded pairs with one division
            // per row.
            DataTable dtDivisionSalesman = dv.ToTable(true, new string[] { "Srno", "DivisionId", "SalesmanId" });
            dtDivisionSalesman.Clear();

            // ALL gives one row per division with the same salesman; a pipe list zips divisions
            // and salesmen by position, each padded to 15, and adds nothing when the counts
            // differ; any other value gives one padded pair. For Srno 7 with DivisionId 3|4 and
            // SalesmanId 9|8 the rows are (7, 000000000000003, 000000000000009) and (7,
            // 000000000000004, 000000000000008).
            for (int z = 0; z < dtdivsalesman.Rows.Count; z++)
            {
                if (dtdivsalesman.Rows[z][1].ToString().Trim().ToUpper() == "ALL")
                {
                    for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                    {
                        dtDivisionSalesman.Rows.Add(dtdivsalesman.Rows[z][0].ToString(), ds.Tables[0].Rows[j][0].ToString(), dtdivsalesman.Rows[z][2].ToString().Trim().PadLeft(15, '0'));
                    }
                }
                else if (dtdivsalesman.Rows[z][1].ToString().Trim().Contains("|"))
                {
                    string[] arrDiv = dtdivsalesman.Rows[z][1].ToString().Trim().Split('|');
                    string[] arrSman = dtdivsalesman.Rows[z][2].ToString().Trim().Split('|');
                    if (arrDiv.Length == arrSman.Length)
                    {
                        if (arrSman.Length > 0)
                        {
                            for (int j = 0; j < arrSman.Length; j++)
                            {
                                dtDivisionSalesman.Rows.Add(dtdivsalesman.Rows[z][0].ToString(), arrDiv[j].ToString().Trim().PadLeft(15, '0'), arrSman[j].ToString().Trim().PadLeft(15, '0'));
                            }
                        }
                    }
                }
                else
                {
                    dtDivisionSalesman.Rows.Add(dtdivsalesman.Rows[z][0].ToString(), dtdivsalesman.Rows[z][1].ToString().Trim().PadLeft(15, '0'), dtdivsalesman.Rows[z][2].ToString().Trim().PadLeft(15, '0'));
                }
            }

            // Starting ids come from GetIntID over the MAX(ID) queries, read before the
            // transaction opens; each row uses the current values padded to 15 characters, then
            // both advance by one, so with a starting value of 120 the third row gets ids
            // 000000000000122.
            strsql = "select MAX(ID) from USERMASTER";
            int iUserId = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strsql, false);
            strsql = "select MAX(ID) from CUSTOMERMASTER";
            int iCustomerId = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strsql, false);
            dtIssue.Rows.Add("Save Data", "", "", "After calculating CustomerId and UserId.");

            openCon.Open();
            // One transaction, at ReadUncommitted, covers every insert of the file, so a failing
            // statement undoes all rows of the import together.
            SqlTans = openCon.BeginTransaction(IsolationLevel.ReadUncommitted);
            SqlCmd.Connection = openCon;
            SqlCmd.Transaction = SqlTans;


            for (int i = 0; i < dt.Rows.Count; i++)
            {
                strUserId = iUserId.ToString().PadLeft(15, '0');
                strCustomerId = iCustomerId.ToString().PadLeft(15, '0');
                // IsClosed of TRUE in any case, or 1, forces IsActive to 0, overriding the file's
                // IsActive for that row.
                strIsClosed = dt.Rows[i][26].ToString();
                strIsActive = dt.Rows[i][19].ToString();
                if (strIsClosed.ToUpper() == "TRUE" || strIsClosed == "1")
                {
                    strIsActive = "0";
                }
                // The user row takes its Login and Password from the new padded user id, Type 4,
                // LoginStatus 0, an empty LoginDateTime, and BranchId and AreaId from CSV
                // positions 13 and 12; the CSV values are trimmed and quote-doubled before being
                // placed in the literals.
                strsql = "Insert Into UserMaster(Id,Name,Address,Pin,Telephone,Fax,Login,Password,Type,EmailId,BranchId,LoginStatus,AreaId,ERPCode,LoginDateTime,IsActive,LASTEDITDATE) Values ('" + strUserId + "','" + SqlText(dt.Rows[i][1].ToString().Trim()) + "'" + ",'" + SqlText(dt.Rows[i][2].ToString().Trim()) + "','" + SqlText(dt.Rows[i][3].ToString().Trim()) + "','" + SqlText(dt.Rows[i][4].ToString().Trim()) + "','" + SqlText(dt.Rows[i][5].ToString().Trim()) + "','" + strUserId + "','" + strUserId + "','4','" + SqlText(dt.Rows[i][6].ToString().Trim()) + "','" + SqlText(dt.Rows[i][13].ToString().Trim()) + "','0','" + SqlText(dt.Rows[i][12].ToString().Trim()) + "','" + SqlText(dt.Rows[i][8].ToString().Trim()) + "','','" + SqlText(strIsActive) + "','" + currDt.ToString("MM/dd/yyyy HH:mm:ss") + "')";

                SqlCmd.CommandText = strsql;
                SqlCmd.ExecuteNonQuery();
                strLogMessage = "Import Customer Master CSV UserMaster Entry : Inserted new record in UserMaster with Id:" + strUserId + ",Name : " + dt.Rows[i][1].ToString().Trim() + ",Address: " + dt.Rows[i][2].ToString().Trim() + " and ERPCode: " + dt.Rows[i][8].ToString().Trim();
                // Audit rows run inside the same transaction, so they roll back with the data;
                // Session["UserId"] is cast to string, and a missing value becomes an empty string
                // through SqlText.
                strsql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + SqlText(Session.SessionID) + "','" + SqlText((string)Session["UserId"]) + "','" + SqlText(strLogMessage) + "',convert(varchar,getdate(),120))";
                SqlCmd.CommandText = strsql;
                SqlCmd.ExecuteNonQuery();

                // VisitFrequency (index 24) is parsed and written with the invariant culture as an
                // unquoted number, so 7.5 stays 7.5 whatever the server culture; text that does
                // not parse throws and rolls back the import. ExportCode is written empty, and
                // CreationDate and LASTEDITDATE both take the shared database time.
                strsql = "Insert Into CustomerMaster(Id,ContactPerson,UserId,Transfer,ExportCode,LicenceNo,DefaultDistributorId,GroupFirmId,OnConsignmentSale,CreationDate,VisitFrequency,LASTEDITDATE,MDMID,IsClosed) " +
                        "Values('" + strCustomerId + "','" + SqlText(dt.Rows[i][7].ToString().Trim()) + "'" +
                                ",'" + strUserId + "','" + SqlText(dt.Rows[i][20].ToString().Trim()) + "','','" + SqlText(dt.Rows[i][9].ToString().Trim()) + "'" +
                                ", '" + SqlText(dt.Rows[i][18].ToString().Trim()) + "','" + SqlText(dt.Rows[i][11].ToString().Trim()) + "','" + SqlText(dt.Rows[i][21].ToString().Trim()) + "','" + currDt.ToString("MM/dd/yyyy HH:mm:ss") + "'," + Convert.ToDecimal(dt.Rows[i][24].ToString().Trim(), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + ",'" + currDt.ToString("MM/dd/yyyy HH:mm:ss") + "','" + SqlText(dt.Rows[i][25].ToString().Trim()) + "','" + SqlText(strIsClosed) + "')";
                SqlCmd.CommandText = strsql;
                SqlCmd.ExecuteNonQuery();
                strLogMessage = "Import Customer Master CSV CustomerMaster Entry : Inserted new record in CustomerMaster with Id:" + strCustomerId + ",LicNo : " + dt.Rows[i][9].ToString().Trim();
                strsql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + SqlText(Session.SessionID) + "','" + SqlText((string)Session["UserId"]) + "','" + SqlText(strLogMessage) + "',convert(varchar,getdate(),120))";
                SqlCmd.CommandText = strsql;
                SqlCmd.ExecuteNonQuery();

                // One CUSTOMERDETAILS row per subgroup kind: BRANCH, AREA, CUSTOMERCLASS,
                // CUSTOMERCLASS2, CUSTOMERGROUP, LICENCETYPE, OCTROIZONE, CUSTOMERSEGMENT and
                // CUSTOMERSUBSEGMENT, with values already padded by ReadCSVToTable.
                strsql = "Insert Into CustomerDetails(CustomerId,GroupId,SubGroupId) Values('" + strCustomerId + "','BRANCH','" + SqlText(dt.Rows[i][13].ToString().Trim()) + "')";
                SqlCmd.CommandText = strsql;
                SqlCmd.ExecuteNonQuery();
                strsql = "Insert Into CustomerDetails(CustomerId,GroupId,SubGroupId) Values('" + strCustomerId + "','AREA','" + SqlText(dt.Rows[i][12].ToString().Trim()) + "')";
                SqlCmd.CommandText = strsql;
                SqlCmd.ExecuteNonQuery();
                strsql = "Insert Into CustomerDetails(CustomerId,GroupId,SubGroupId) Values('" + strCustomerId + "','CUSTOMERCLASS','" + SqlText(dt.Rows[i][14].ToString().Trim()) + "')";
                SqlCmd.CommandText = strsql;
                SqlCmd.ExecuteNonQuery();

                strsql = "Insert Into CustomerDetails(CustomerId,GroupId,SubGroupId) Values('" + strCustomerId + "','CUSTOMERCLASS2','" + SqlText(dt.Rows[i][15].ToString().Trim()) + "')";
                SqlCmd.CommandText = strsql;
                SqlCmd.ExecuteNonQuery();

                strsql = "Insert Into CustomerDetails(CustomerId,GroupId,SubGroupId) Values('" + strCustomerId + "','CUSTOMERGROUP','" + SqlText(dt.Rows[i][16].ToString().Trim()) + "')";
                SqlCmd.CommandText = strsql;
                SqlCmd.ExecuteNonQuery();

                strsql = "Insert Into CustomerDetails(CustomerId,GroupId,SubGroupId) Values('" + strCustomerId + "','LICENCETYPE','" + SqlText(dt.Rows[i][10].ToString().Trim()) + "')";
                SqlCmd.CommandText = strsql;
                SqlCmd.ExecuteNonQuery();

                strsql = "Insert Into CustomerDetails(CustomerId,GroupId,SubGroupId) Values('" + strCustomerId + "','OCTROIZONE','" + SqlText(dt.Rows[i][17].ToString().Trim()) + "')";
                SqlCmd.CommandText = strsql;
                SqlCmd.ExecuteNonQuery();

                // Indices 22 and 23 address the reduced projection, where they hold
                // CustomerSegmentId and CustomerSubSegmentId.
                strsql = "Insert Into CustomerDetails(CustomerId,GroupId,SubGroupId) Values('" + strCustomerId + "','CUSTOMERSEGMENT','" + SqlText(dt.Rows[i][22].ToString().Trim()) + "')";
                SqlCmd.CommandText = strsql;
                SqlCmd.ExecuteNonQuery();
                strsql = "Insert Into CustomerDetails(CustomerId,GroupId,SubGroupId) Values('" + strCustomerId + "','CUSTOMERSUBSEGMENT','" + SqlText(dt.Rows[i][23].ToString().Trim()) + "')";
                SqlCmd.CommandText = strsql;
                SqlCmd.ExecuteNonQuery();


                // Pairs are found by Srno; doubling single quotes is also how a DataTable filter
                // escapes them. An Srno whose division and salesman counts did not match has no
                // pairs, so that customer gets no division-salesman rows.
                DataRow[] dr = dtDivisionSalesman.Select("SrNo = '" + SqlText(dt.Rows[i][0].ToString().Trim()) + "'");
                for (int j = 0; j < dr.Length; j++)
                {
                    strsql = "Insert Into customerdivisionsalesman(CustomerId,DivisionId,UserId,FromDate) Values('" + strCustomerId + "','" + SqlText(dr[j][1].ToString().Trim()) + "','" + SqlText(dr[j][2].ToString().Trim()) + "',getdate())";
                    SqlCmd.CommandText = strsql;
                    SqlCmd.ExecuteNonQuery();
                    strLogMessage = "Import Customer Master CSV customerdivisionsalesman Entry : Inserted new record in customerdivisionsalesman with CustomerId:" + strCustomerId + ",DivisionId : " + dr[j][1].ToString().Trim() + ",SalesmanId : " + dr[j][2].ToString().Trim();
                    strsql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + SqlText(Session.SessionID) + "','" + SqlText((string)Session["UserId"]) + "','" + SqlText(strLogMessage) + "',convert(varchar,getdate(),120))";
                    SqlCmd.CommandText = strsql;
                    SqlCmd.ExecuteNonQuery();
                }
                
                // Ids advance only after the row's inserts, so rows receive consecutive ids in
                // table order.
                iUserId++;
                iCustomerId++;
            }

            if (isSaved)
            {
                // The commit comes first and the follow-up commands run afterwards on the same
                // connection outside the transaction, so the inserted rows are already permanent
                // when those commands start.
                SqlTans.Commit();

                dtIssue.Rows.Add("Save Data", "", "", "After saving data to usermaster and customermaster.");

                // PCustomer, the table ValidateSubgroup checks customer ids against, is dropped
                // and prPostCustomerMaster runs; the progress note after it records PCustomer as
                // recreated, and prUpdateParentId follows. CommandTimeout 0 lets each run without
                // a time limit.
                strsql = "drop table PCustomer";
                OdbcCommand SqlCmd1 = new System.Data.Odbc.OdbcCommand(strsql, openCon);
                SqlCmd1.CommandTimeout = 0;
                SqlCmd1.ExecuteNonQuery();

                strsql = "exec prPostCustomerMaster";
                SqlCmd1 = new System.Data.Odbc.OdbcCommand(strsql, openCon);
                SqlCmd1.CommandTimeout = 0;
                SqlCmd1.ExecuteNonQuery();

                dtIssue.Rows.Add("Save Data", "", "", "After recreating pcustomer.");

                strsql = "exec prUpdateParentId";
                SqlCmd1 = new System.Data.Odbc.OdbcCommand(strsql, openCon);
                SqlCmd1.CommandTimeout = 0;
                SqlCmd1.ExecuteNonQuery();

                dtIssue.Rows.Add("Save Data", "", "", "After updating parentid.");
            }
            else
            {
                if (SqlTans != null)
                {
                    SqlTans.Rollback();
                    return isSaved;
                }

            }
        }
        catch (Exception ex)
        {
            // The rollback covers every insert of this call; the last SQL text built is logged
            // after the message so the failing statement can be found.
            isSaved = false;
            if (SqlTans != null)
            {
                SqlTans.Rollback();
            }
            dtIssue.Rows.Add("Save Data", "", "", "Application Error : " + ex.Message);
            dgIssueGrid.DataSource = dtIssue;
            dgIssueGrid.DataBind();
            exp.WriteToLog("ImportCustomerMasterCSV page, SaveData", ex.Message);
            exp.WriteToLog("ImportCustomerMasterCSV page, SaveData", strsql);
        }
        finally
        {
            if (openCon.State == ConnectionState.Open)
            {
                openCon.Close();
            }

            // By this point dtIssue holds at least one note or error row, so each call appends its
            // progress to the text log.
            if (dtIssue.Rows.Count > 0)
            {
                WriteToLog(dtIssue);
            }
        }
        return isSaved;
    }

    /// <summary>
    /// Appends the rows of an issue table to ImportCustomerErrorLog.txt in a Log folder under the
    /// path stored in the settings row IMPORTPATH, which must end with a directory separator
    /// because Log\ is appended directly. The column header line is written only when the file is
    /// new; each call then writes a timestamp line, one line per row with its four fields trimmed
    /// and double-quoted, and a blank separator line.
    /// </summary>
    public void WriteToLog(DataTable dt)
    {
        string FilePath = "ImportCustomerErrorLog.txt";
        string strLine = "";
        string strcol = "";
        string strTemp = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='IMPORTPATH'");
        strTemp += @"Log\";

        string strFile = strTemp + FilePath;
        if (!File.Exists(strFile))
        {
            strcol = "Action,Row No,Column Name,Error";
        }

        // true opens the file for appending and creates it when missing.
        StreamWriter objStreamWriter = new StreamWriter(strFile, true);
        if (strcol != "")
        {
            objStreamWriter.Write(strcol);
            objStreamWriter.Write(objStreamWriter.NewLine);
        }
        objStreamWriter.Write(DateTime.Now.ToString());
        objStreamWriter.Write(objStreamWriter.NewLine);
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            strLine = string.Empty;
            strLine = "\"" + dt.Rows[i][0].ToString().Trim() + "\"," +
                      "\"" + dt.Rows[i][1].ToString().Trim() + "\"," +
                      "\"" + dt.Rows[i][2].ToString().Trim() + "\"," +
                      "\"" + dt.Rows[i][3].ToString().Trim() + "\"";
            objStreamWriter.Write(strLine);
            objStreamWriter.Write(objStreamWriter.NewLine);
        }
        objStreamWriter.Write(objStreamWriter.NewLine);
        objStreamWriter.Close();
    }

    /// <summary>
    /// Update path in one postback: saves the upload, parses it with GetDataTabletFromCSVFile and
    /// validates every row with ValidateSubgroup. When no issue is found it applies each row
    /// through ValidateCustomerDetailsEntry on one connection and transaction, committing when
    /// every row goes through without an exception and the file has at least one row. Rows have
    /// four columns: customer id, group name, target id and, for SALESMAN rows, a division id or
    /// ALL.
    /// </summary>
    protected void btnImportUpdateCSV_click(object sender, EventArgs e)
    {
        // The second column is named RowNumber here; WriteToLog reads by position, so both layouts
        // log the same way.
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNumber");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");
        dtIssue.AcceptChanges();

        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();
        OdbcConnection con;
        OdbcCommand oCmd;
        string strsql = "";
        OdbcTransaction trans;
        // The connection and transaction open before the file is read; ValidateSubgroup's lookups
        // go through genObj, not through this transaction, which receives statements only in the
        // apply loop.
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :btnImportUpdateCSV_click()", "Before Transaction ");
        con.Open();
        trans = con.BeginTransaction();

        try
        {
            if (FileUpload1.HasFile)
            {
                string varPath = Server.MapPath("ManualExcelSheet");
                // Unlike the insert path, the upload keeps the client's file name, with
                // Path.GetFileName dropping any directory part of it.
                string uploadName = System.IO.Path.GetFileName(FileUpload1.PostedFile.FileName);
                string filepath = varPath + "\\" + uploadName;
                FileUpload1.SaveAs(filepath);
                DataTable dtData = new DataTable();
                // GetDataTabletFromCSVFile pads every column except the group name to 15
                // characters unless it is blank or ALL, and rethrows on failure into this method's
                // catch.
                dtData = GetDataTabletFromCSVFile(filepath);
                string customerId = "";
                bool isValid = false;

                // rowNo is passed as k, the 0-based index of the data row, so issue rows here
                // count the first line under the header as 0. Group names other than SALESMAN are
                // treated as SUBGROUPMASTER group ids for the target id; SALESMAN targets must be
                // type 2 users, and their division, unless blank or ALL, must exist under
                // DIVISION.
                for (int k = 0; k < dtData.Rows.Count; k++)
                {
                    if (dtData.Rows[k][1].ToString().ToUpper() != "SALESMAN")
                    {
                        ValidateSubgroup("Update", dtData.Columns[2].ColumnName, dtData.Rows[k][1].ToString(), "SUBGROUPMASTER", dtData.Rows[k][2].ToString().Trim(), false, k);
                    }
                   if (dtData.Rows[k][1].ToString().ToUpper() == "SALESMAN")
                   {
                       ValidateSubgroup("Update", dtData.Columns[2].ColumnName, dtData.Rows[k][1].ToString(), "USERMASTER", dtData.Rows[k][2].ToString().Trim(), false, k);
                       if (dtData.Rows[k][3].ToString().ToUpper() != "" && dtData.Rows[k][3].ToString().ToUpper() != "ALL")
                       {
                            ValidateSubgroup("Update", dtData.Columns[3].ColumnName, "DIVISION", "SUBGROUPMASTER", dtData.Rows[k][3].ToString().Trim(), false, k);
                       }
                   }
                    // The customer lookup runs only when the id differs from the previous row's:
                    // ids A, A, B take two lookups, while A, B, A take three.
                    if (customerId != dtData.Rows[k][0].ToString().Trim())
                    {
                        ValidateSubgroup("Update", dtData.Columns[0].ColumnName, "CUSTOMER", "CUSTOMERMASTER", dtData.Rows[k][0].ToString().Trim(), false, k);
                    }

                    customerId = dtData.Rows[k][0].ToString().Trim();

                 
                }

                // Any issue stops the apply step; isValid stays false, so the branch below also
                // reports the file as not valid and rolls back the unused transaction.
                if (dtIssue.Rows.Count > 0)
                {
                    errUpdateLbl.Text = "File Not Valid";
                    dgIssueGrid.DataSource = dtIssue;
                    dgIssueGrid.DataBind();
                    WriteToLog(dtIssue);

                }

                else
                {
                    // Rows are applied in file order inside the shared transaction; isValid ends
                    // as the result of the last call, which returns true or throws, so a file with
                    // no data rows leaves it false and is reported as not valid.
                    for (int i = 0; i < dtData.Rows.Count; i++)
                    {
                        if (dtData.Rows[i][1].ToString().ToUpper() != "SALESMAN")
                        {
                            // Group names are upper-cased, so CUSTOMERDETAILS rows are stored with
                            // GroupId in capitals whatever the file used.
                            isValid = ValidateCustomerDetailsEntry(dtData.Rows[i][0].ToString(), dtData.Rows[i][1].ToString().ToUpper(), "CUSTOMERDETAILS", dtData.Rows[i][2].ToString(), "", con, trans);
                        }

                        if (dtData.Rows[i][1].ToString().ToUpper() == "SALESMAN")
                        {
                            isValid = ValidateCustomerDetailsEntry(dtData.Rows[i][0].ToString(), dtData.Rows[i][1].ToString().ToUpper(), "CUSTOMERDIVISIONSALESMAN", dtData.Rows[i][2].ToString(), dtData.Rows[i][3].ToString(), con, trans);
                        }
                    }
                }
                if (isValid)
                {
                    // As in SaveData, the commit precedes the PCustomer drop and the two
                    // procedures, which run on the same connection outside the transaction with no
                    // time limit.
                    trans.Commit();
                    oCmd = new OdbcCommand(strsql, con);
                    oCmd.CommandText = "drop table PCustomer";
                    oCmd.CommandTimeout = 0;
                    oCmd.ExecuteNonQuery();
                    oCmd = new OdbcCommand(strsql, con);
                    oCmd.CommandText = "exec prPostCustomerMaster";
                    oCmd.CommandTimeout = 0;
                    oCmd.ExecuteNonQuery();
                    oCmd = new OdbcCommand(strsql, con);
                    oCmd.CommandText = "exec prUpdateParentId";
                    oCmd.CommandTimeout = 0;
                    oCmd.ExecuteNonQuery();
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
            exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :GetDataTabletFromCSVFile()", ex.ToString());
            errUpdateLbl.Text = "Error while Importing File.";
            // A failure in parsing, validation or apply rolls back everything applied so far; an
            // error from the rollback itself is only logged, and finally closes the connection.
            try
            {
                if (trans != null)
                {
                    trans.Rollback();
                }
            }

            catch (Exception ex1)
            {
                exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :GetDataTabletFromCSVFile()", ex1.ToString());
            }
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Parses the update CSV: header names are lower-cased, values are split on commas, and in
    /// every column except index 1 (the group name) non-blank values other than ALL in any case are
    /// left-padded to 15 zeros, so 42 becomes 000000000000042 while all stays all. Values are not
    /// trimmed, a data line with fewer fields than the header throws, and errors are logged and
    /// rethrown.
    /// </summary>
    protected DataTable GetDataTabletFromCSVFile(string csv_file_path)
    {
        DataTable dt = new DataTable();
        try
        {
            //Reading All text
            string FilePath = csv_file_path;
            string[] Rows = System.IO.File.ReadAllLines(FilePath);
            //Spliting row[0] to get all the coulmns in to an array        
            string[] rowValues = Rows[0].Split(',');
            int columnCount = rowValues.GetLength(0);
            for (int j = 0; j < columnCount; j++)
            {
                dt.Columns.Add(rowValues[j].ToLower(), typeof(string));
            }
            for (int i = 1; i < Rows.GetLength(0); i++)
            {
                rowValues = Rows[i].Split(',');
                DataRow dr = dt.NewRow();
                for (int j = 0; j < columnCount; j++)
                {
                    if (j != 1)
                    {
                        if (rowValues[j].ToString() != "" && rowValues[j].ToString().ToUpper() != "ALL")
                        {
                            dr[j] = rowValues[j].PadLeft(15, '0');
                        }
                        else
                        {
                            dr[j] = rowValues[j];
                        }
                    }
                    else
                    {
                        dr[j] = rowValues[j];
                    }
                }
                dt.Rows.Add(dr);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :GetDataTabletFromCSVFile()", ex.ToString());
            throw;
        }
        return dt;
    }

    /// <summary>
    /// Applies one update row inside the caller's transaction and returns true, or logs and
    /// rethrows so the caller rolls back. For CUSTOMERDETAILS it inserts or replaces the customer's
    /// subgroup for that group and stamps LASTEDITDATE on the customer and its user. For
    /// CUSTOMERDIVISIONSALESMAN it assigns the salesman to one division, or to every division when
    /// divisionId is ALL, first copying replaced rows to customerdivisionsalesman_log.
    /// </summary>
    public bool ValidateCustomerDetailsEntry(string custId, string SubGroup, string tableName, string value, string divisionId, OdbcConnection con, OdbcTransaction trans)
    {
        // A second connection outside the transaction, used only to read the division list, so the
        // open reader does not occupy con while the inserts run on it.
        OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            conn.Open();
            OdbcCommand oCmd;
            OdbcCommand oCmd1;
            string strsql = "";
            string strTemp = "";
            bool isValid = true;
            DateTime currDt;
            string strCount = string.Empty;

            // Database time is fetched for each row; the CUSTOMERDETAILS branch uses it for
            // LASTEDITDATE.
            currDt = Convert.ToDateTime(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select getdate()"));

            if (tableName != "")
            {
                if (tableName == "CUSTOMERDETAILS")
                {
                    // Inserts when the count is 0 and otherwise updates every matching row; a null
                    // count result leaves strCount empty and also takes the update branch.
                    strsql = "Select Count(*) from CUSTOMERDETAILS where  Groupid = '" + SqlText(SubGroup) + "' and CustomerId='" + SqlText(custId) + "'";
                    oCmd = new System.Data.Odbc.OdbcCommand(strsql, con);
                    oCmd.Transaction = trans;
                    oCmd.CommandTimeout = 0;
                    object strCountTemp = oCmd.ExecuteScalar();
                    if (strCountTemp != null && strCountTemp != DBNull.Value)
                    {
                        strCount = strCountTemp.ToString();
                    }
                    if (strCount == "0")
                    {
                        strsql = "insert into CUSTOMERDETAILS(CustomerId,GroupId,SubgroupId) values('" + SqlText(custId) + "','" + SqlText(SubGroup) + "','" + SqlText(value) + "')";
                        oCmd = new System.Data.Odbc.OdbcCommand(strsql, con);
                        oCmd.Transaction = trans;
                        oCmd.CommandTimeout = 0;
                        oCmd.ExecuteNonQuery();
                    }
                    else
                    {
                        strsql = "Update CUSTOMERDETAILS set SubGroupId ='" + SqlText(value) + "' where Groupid = '" + SqlText(SubGroup) + "' and CustomerId='" + SqlText(custId) + "'";
                        oCmd = new System.Data.Odbc.OdbcCommand(strsql, con);
                        oCmd.Transaction = trans;
                        oCmd.CommandTimeout = 0;
                        oCmd.ExecuteNonQuery();

                    }
                    // Both stamps use the database time fetched above; the user row is found
                    // through CUSTOMERMASTER's UserId.
                    strsql = "Update CUSTOMERMASTER set LASTEDITDATE ='" + currDt.ToString("MM/dd/yyyy HH:mm:ss") + "' where Id='" + SqlText(custId) + "'";
                    oCmd = new OdbcCommand(strsql, con);
                    oCmd.Transaction = trans;
                    oCmd.CommandTimeout = 0;
                    oCmd.ExecuteNonQuery();

                    strsql = "Update USERMASTER set LASTEDITDATE ='" + currDt.ToString("MM/dd/yyyy HH:mm:ss") + "' where Id=(Select UserId from CUSTOMERMASTER where id='" + SqlText(custId) + "')";
                    oCmd = new OdbcCommand(strsql, con);
                    oCmd.Transaction = trans;
                    oCmd.CommandTimeout = 0;
                    oCmd.ExecuteNonQuery();
                    
                    
                   
                }
                if (tableName == "CUSTOMERDIVISIONSALESMAN")
                {
                    // One command object is reused for the statements below, each setting
                    // CommandText before running, so the empty text it is created with is not
                    // executed.
                    oCmd = new System.Data.Odbc.OdbcCommand(strsql, con);
                    oCmd.Transaction = trans;
                    oCmd.CommandTimeout = 0;
                    // ALL replaces the customer's whole assignment: current rows are copied to the
                    // log table with the time appended, deleted, and one row per division id is
                    // inserted for the salesman, so three divisions give three rows with the same
                    // UserId.
                    if (divisionId.ToUpper() == "ALL")
                    {
                        strsql = "insert into customerdivisionsalesman_log select *,getdate() from  customerdivisionsalesman where customerid='" + SqlText(custId) + "'";
                        oCmd.CommandText = strsql;
                        oCmd.ExecuteNonQuery();

                        strsql = "Delete from CUSTOMERDIVISIONSALESMAN where CustomerId='" + SqlText(custId) + "' ";
                        oCmd.CommandText = strsql;
                        oCmd.ExecuteNonQuery();

                        strsql = "SELECT ID as DIVISIONID FROM SUBGROUPMASTER  where GroupId='DIVISION' ";
                        oCmd1 = new OdbcCommand(strsql, conn);
                        OdbcDataReader reader;
                        reader = oCmd1.ExecuteReader();
                        while (reader.Read())
                        {
                            strsql = "insert into CUSTOMERDIVISIONSALESMAN (CustomerId, DivisionId, UserId,FromDate) values ('" + SqlText(custId) + "','" + SqlText(reader["DIVISIONID"].ToString()) + "','" + SqlText(value) + "',getdate())";
                            oCmd.CommandText = strsql;
                            oCmd.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        // For one division, no existing row means a plain insert; otherwise the
                        // old row is copied to the log and its salesman and FromDate are replaced
                        // in place.
                        strsql = "select count(*) from CUSTOMERDIVISIONSALESMAN where Customerid = '" + SqlText(custId) + "' and DivisionId = '" + SqlText(divisionId) + "'";
                        oCmd.CommandText = strsql;
                        object strTemp1 = oCmd.ExecuteScalar();
                        if (strTemp1 != null && strTemp1 != DBNull.Value)
                        {
                            strTemp = strTemp1.ToString();
                        }
                        if (strTemp == "0")
                        {
                            strsql = "insert into CUSTOMERDIVISIONSALESMAN (CustomerId, DivisionId, UserId,FromDate  ) values ('" + SqlText(custId) + "','" + SqlText(divisionId) + "','" + SqlText(value) + "',getdate())";
                            oCmd.CommandText = strsql;
                            oCmd.ExecuteNonQuery();
                        }
                        else
                        {
                            strsql = "insert into customerdivisionsalesman_log select *,getdate() from  customerdivisionsalesman where customerid='" + SqlText(custId) + "' and divisionid='" + SqlText(divisionId) + "'";
                            oCmd.CommandText = strsql;
                            oCmd.ExecuteNonQuery();

                            strsql = "Update CUSTOMERDIVISIONSALESMAN set Userid='" + SqlText(value) + "',fromdate=getdate() where Customerid='" + SqlText(custId) + "' and divisionid='" + SqlText(divisionId) + "'";
                            oCmd.CommandText = strsql;
                            oCmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            return isValid;

        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :ValidateCustomerDetailsEntry()", ex.ToString());
            // Rethrowing lets btnImportUpdateCSV_click's catch roll back the shared transaction;
            // finally closes only the private reading connection.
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

    /// <summary>
    /// Writes a CSV holding only the csvHeading line beside the page, under a name built from the
    /// session user name and the current time, then registers a startup script that opens it in a
    /// new browser window.
    /// </summary>
    protected void btnInsertDownload_Click(object sender, EventArgs e)
    {
        string csvFile = string.Empty;
        string filePath = string.Empty;
        string colHeading = string.Empty;
        string strScript = string.Empty;
        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";


        try
        {
            // yyyyMMMddhhmmss uses the abbreviated month name and a 12-hour clock; the relative
            // name is mapped by Server.MapPath and the writer below overwrites any file of that
            // name.
            csvFile = (string)Session["UserName"] + "_ImportCustomerMasterInsertTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            filePath = Server.MapPath(csvFile);
            StreamWriter objStreamWriter = new StreamWriter(filePath, false);
            colHeading = csvHeading;

            if (colHeading.Length > 0)
            {
                objStreamWriter.Write(colHeading);
                objStreamWriter.Write(objStreamWriter.NewLine);
            }
            objStreamWriter.Close();
            strScript = "<script language=JavaScript>window.open('" + csvFile + "','ImportCustomerMasterInsertTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key clientScript is registered at most once per response, so only the first
            // script registered on a postback opens a window.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
            lblCreateInsertMessage.Text = "Customer Master Insert template downloded succesfully.";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :btnInsertDownload_Click()", ex.ToString());
            errCreateInsertLbl.Text = "Error while creating Customer Master Insert template";
        }
    }

    /// <summary>
    /// Same as the insert download, but the single header line is the four-column update layout,
    /// and messages go to the insert template labels.
    /// </summary>
    protected void btnUpdateTemplate_Click(object sender, EventArgs e)
    {
        string csvFile = string.Empty;
        string filePath = string.Empty;
        string colHeading = string.Empty;
        string strScript = string.Empty;
        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";


        try
        {
            csvFile = (string)Session["UserName"] + "_ImportCustomerMasterUpdateTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            filePath = Server.MapPath(csvFile);
            StreamWriter objStreamWriter = new StreamWriter(filePath, false);
            // Position matters here, not the names: the update path reads customer id, group,
            // target id and division by index.
            colHeading = "outeltid,groupid,targetid,divisioinid";

            if (colHeading.Length > 0)
            {
                objStreamWriter.Write(colHeading);
                objStreamWriter.Write(objStreamWriter.NewLine);
            }
            objStreamWriter.Close();
            strScript = "<script language=JavaScript>window.open('" + csvFile + "','ImportCustomerMasterUpdateTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
            lblCreateInsertMessage.Text = "Customer Master Update template downloded succesfully.";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :btnUpdateTemplate_Click()", ex.ToString());
            errCreateInsertLbl.Text = "Error while creating Customer Master Update template";
        }
    }
}

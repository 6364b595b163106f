/*
 * Runs a page that hands out a blank target CSV template, checks an uploaded target CSV row by row
 * against database lookups, and then writes the checked rows into TargetMaster, TargetDetails and
 * TargetFilterApplicability, with an auditlog row for each insert. The validate handler saves the
 * upload, parses and normalises it with ReadCSVToTable, and checks it with ValidateFile, which
 * fills dtIssue and the issue grid. On success it puts the table and a flag in Session. The import
 * handler reads both back and runs SaveData in one ODBC transaction, so validation must run
 * earlier in the same session. The fields dtIssue and query are shared scratch state, and
 * FindNameById overwrites query on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Security;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Globalization;

public partial class ImportTargetMasterCSV : System.Web.UI.Page
{
    #region Global Variables and Classes

    /// <summary>
    /// Helper for database reads. ReturnScaler takes a connection string and SQL and returns one
    /// value as text; every caller here treats an empty string as "no row found". GetIntID is also
    /// used, by SaveData.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Logger for exceptions, called as WriteToLog(location, text). It is separate from the page's
    /// own WriteToLog(DataTable), which appends issue rows to a file under the IMPORTPATH folder.
    /// </summary>
    Export exp = new Export();

    /// <summary>
    /// The 18 expected columns. Their order is load-bearing: ValidateFile compares headers by index
    /// against this list and reads cells by index 0 to 17. ReadCSVToTable applies special handling
    /// to indexes 9, 10, 15 and 17. SaveData picks columns by name, so renaming one here changes
    /// every stage.
    /// </summary>
    string csvHeading = "SrNo,TargetName,DistributionLevel,TargetOf,Classification,UOM,TargetType,IsFilterApplicable,DatePeriodType,OutputColumns,EntityId,FromDate,ToDate,Target,IncludeApplicableFor,IncludeEntityId,ExcludeApplicableFor,ExcludeEntityId";

    string errMessage = "";

    //To Handle Issues
    DataTable dtIssue = new DataTable();

    string strDivisionIds = "";

    /// <summary>
    /// Shared SQL scratch text. ValidateFile, SaveData and FindNameById each assign it right before
    /// use, so its value is only meaningful immediately after the assignment.
    /// </summary>
    string query = string.Empty;
    #endregion

    #region Page Load Event

    /// <summary>
    /// Runs before any button handler on every request, postbacks included. Clearing the four
    /// labels here means each action starts with empty messages, and the handler that runs
    /// afterwards sets only the text for its own outcome.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Insert and template labels are cleared together because a postback from either section
        // would otherwise redisplay stale text from the other.
        lblInsertMessage.Text = "";
        lblCreateInsertMessage.Text = "";
        errInsertLbl.Text = "";
        errCreateInsertLbl.Text = "";
    }

    #endregion

    #region Download Sample Template Buttons Events

    /// <summary>
    /// Builds a CSV holding only the header line and opens it in a new browser window through a
    /// startup script. No data rows are written, so the user fills the template by hand and uploads
    /// it through the validate button.
    /// </summary>
    protected void btnInsertDownload_Click(object sender, EventArgs e)
    {
        // fileName combines the session user name with a timestamp. Two downloads by the same user
        // in the same second would produce the same name, and the second would overwrite the
        // first.
        string fileName = string.Empty;
        string savePath = string.Empty;
        string script = string.Empty;
        string allColumns = string.Empty;

        // Only the template labels are reset here; Page_Load has already cleared them, so this
        // repeats that work for the case where the handler is reached without a fresh page load.
        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";

        try
        {
            //Create a unique file name using username and current datetime.
            fileName = (string)Session["UserName"] + "_TargetMasterTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";

            //Get the Download folder path
            savePath = Server.MapPath(fileName);

            //Create a stream writer, to write the CSV file.
            StreamWriter tw = new StreamWriter(savePath, false);

            // csvHeading is not changed anywhere in the shown code, so the length check that
            // follows passes and the header line is written.
            allColumns = csvHeading;

            // Writes the header followed by one newline. The resulting file has a single line,
            // which ReadCSVToTable would read as columns with no rows.
            if (allColumns.Length > 0)
            {
                tw.Write(allColumns);
                tw.Write(tw.NewLine);
            }
            //Close the stream to release resources.
            tw.Close();
            // The window is opened with the bare file name, so the browser resolves it relative to
            // the page URL. That matches Server.MapPath(fileName), which also resolves relative to
            // the current request path.
            script = "<script language=JavaScript>window.open('" + fileName + "','TargetMasterTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            //Check if script is already registered if not then only register it.
            if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
            {
                // The key "clientScript" makes registration happen at most once per page render,
                // so only one window is opened per request.
                ClientScript.RegisterStartupScript(GetType(), "clientScript", script);
            }
            lblCreateInsertMessage.Text = "Target Master Insert template downloded succesfully.";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportTargetMasterCSV.aspx.cs :btnInsertDownload_Click()", ex.ToString());
            errCreateInsertLbl.Text = "Error while creating Customer Master Insert template";
        }
    }

    #endregion

    #region Insert CSV Imort Template Buttons Events

    /// <summary>
    /// Saves the upload under ManualExcelSheet, parses it, and validates it. The import button is
    /// enabled only when every check passes. If no file was chosen, the try block does nothing and
    /// no message is shown.
    /// </summary>
    protected void btnValidateInsertCSV_Click(object sender, EventArgs e)
    {
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";
        // Unbinding the grid first stops issues from an earlier validation staying visible when
        // this file turns out to be valid, since ValidateFile binds the grid only when it finds
        // problems.
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();
        try
        {
            //To validate the file to import, first copy the file to location where it should be valid file
            if (fupImportCSV.PostedFile.FileName != "")
            {
                // The stored name is forced to a .csv extension whatever the uploaded extension
                // was. For example, "targets.txt" is saved as "targets.csv", and a same-named
                // earlier upload is overwritten.
                string FileName = Path.ChangeExtension(Path.GetFileName(fupImportCSV.PostedFile.FileName), ".csv");
                string SaveLocation = Server.MapPath("ManualExcelSheet") + "\\" + FileName;

                // The file is saved to disk before parsing because ReadCSVToTable reads from a
                // folder path and file name, not from the upload stream.
                fupImportCSV.PostedFile.SaveAs(SaveLocation);

                DataSet excelSheets = new DataSet();

                // ReadCSVToTable returns null when reading fails. ValidateFile then throws on
                // dtData.Columns inside its own try, records an "Application Error" issue row and
                // returns false, so the user sees the error grid instead of an exception.
                DataTable dtCSVData = ReadCSVToTable(Server.MapPath("ManualExcelSheet"), FileName, "*");

                //If File is valid file then we need to proceed for import
                bool isValid = ValidateFile(dtCSVData);
                // isValid is true only when ValidateFile added no issue rows, so any single
                // failing cell blocks the import.
                if (isValid)
                {
                    // The normalised table is kept in Session, not re-read from disk, so the
                    // import step uses exactly the data that was checked. The flag is stored
                    // alongside it because the import handler checks both.
                    Session["dtCSVData"] = dtCSVData;
                    Session["isValidFile"] = isValid;

                    // The button is enabled on the server side, so it stays clickable only in the
                    // page rendered from this response.
                    btnImportInsertCSV.Enabled = true;
                    lblInsertMessage.Text = "CSV File is valid file.";
                    errInsertLbl.Text = "";
                }
                else
                {
                    // A failed validation disables import, but any previously stored Session table
                    // stays in place. The import handler still reads the isValidFile flag, which
                    // remains from the last successful validation.
                    btnImportInsertCSV.Enabled = false;
                    errInsertLbl.Text = "CSV File is Not valid,The Details error are listed below.";
                    lblInsertMessage.Text = "";
                }
            }
        }
        catch (Exception ex)
        {
            // Only the exception message, without the stack trace, is written to the log here.
            exp.WriteToLog("ImportTargetMasterCSV page, btnImportInsertCSV_Click", ex.Message);
            errInsertLbl.Text = "Error while Importing CSV File";
            lblInsertMessage.Text = "";
        }
    }

    /// <summary>
    /// Imports the table that the last successful validation stored in Session. If either Session
    /// entry is missing or the flag is false, nothing is saved and no message is set.
    /// </summary>
    protected void btnImportInsertCSV_Click(object sender, EventArgs e)
    {
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";

        bool IsValidFile = false;
        DataTable dtData = null;

        try
        {
            // Session values are cleared after each import attempt, so a second click without a
            // fresh validation finds null here and leaves IsValidFile false.
            if (Session["isValidFile"] != null)
            {
                IsValidFile = (bool)Session["isValidFile"];
            }

            if (Session["dtCSVData"] != null)
            {
                dtData = (DataTable)Session["dtCSVData"];
            }

            //If File is valid file then we need to proceed for import
            if (IsValidFile)
            {
                // SaveData returns false only from its own catch block; in that case it has
                // already rolled back every insert and bound its error rows to the issue grid.
                bool isSaveSuccess = SaveData(dtData);
                if (isSaveSuccess == true)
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
            exp.WriteToLog("ImportTargetMasterCSV page, btnImportInsertCSV_Click", ex.Message);
            errInsertLbl.Text = "Error while Importing CSV File";
            lblInsertMessage.Text = "";
        }
        finally
        {
            // Cleared in finally so that success, failure or exception all require a new
            // validation before another import, which stops the same rows from being inserted
            // twice.
            Session["isValidFile"] = null;
            Session["dtCSVData"] = null;
            btnImportInsertCSV.Enabled = false;
        }
    }

    /// <summary>
    /// This function will accept the CSV path and return the datatable
    /// The issue with CSV file is that if value itself contain comma (,) then we cannot read the value to databale in propery order
    /// So first read the file in a table and remove the extra quotes(") then create a new datatable and assign proper values
    /// </summary>
    /// <param name="path"></param>
    /// <param name="fileName"></param>
    /// <param name="columnName"></param>
    /// <returns></returns>
    private DataTable ReadCSVToTable(string path, string fileName, string columnName)
    {
        // dtCSV stays null unless the whole parse finishes, so any exception makes the method
        // return null, not a partial table.
        DataTable dtCSV = null;
        DataTable dtCSV1 = new DataTable();
        DataRow dr;
        string fitlerTypeIds = string.Empty;
        string colValue = string.Empty;
        try
        {
            DataTable dt = new DataTable();
            string Fline;
            int icolumncount;
            icolumncount = 0;

            // The first line supplies the column names and each later line becomes a row. Header
            // names are taken as written, so quotes or spaces in the header reach ValidateFile's
            // header comparison, which trims but does not remove quotes.
            using (StreamReader sr = File.OpenText(path + "\\" + fileName))
            {
                while ((Fline = sr.ReadLine()) != null)
                {
                    // The split ignores quoting. A value such as "a,b" therefore becomes two
                    // fields. A row with more fields than header columns makes the ItemArray
                    // assignment throw, which the catch turns into a null result. A row with fewer
                    // fields leaves its trailing cells empty.
                    string[] s = Fline.Split(new string[] { "," }, StringSplitOptions.None);
                    // String.Split returns at least one element, so a blank line passes this test
                    // and becomes a row whose cells are all empty. Validation then reports that
                    // row's blank and invalid values.
                    if (s.Length > 0)
                    {
                        if (icolumncount == 0)
                        {
                            foreach (string fline1 in s)
                            {
                                // Duplicate header names make Columns.Add throw
                                // DuplicateNameException, which also leads to a null result.
                                dt.Columns.Add(fline1);
                                icolumncount++;
                            }
                        }
                        else
                        {
                            DataRow dr1 = dt.NewRow();
                            dr1.ItemArray = s;
                            dt.Rows.Add(dr1);
                        }
                    }
                }
            }

            int i = 0;
            for (i = 0; i < dt.Columns.Count; i++)
            {
                // The second table has the same column names but is explicitly typed as string.
                // Every later stage reads cells with ToString and compares them as text.
                dtCSV1.Columns.Add(dt.Columns[i].ColumnName, typeof(string));
            }
            for (i = 0; i < dt.Rows.Count; i++)
            {
                dr = dtCSV1.NewRow();
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // Trims each value and removes every double quote, not just the enclosing
                    // ones. The normalisation below applies only to non-empty values.
                    colValue = dt.Rows[i][j].ToString().Trim().Replace("\"", "");

                    //Handle value for EntityID (Column 10 is 0 based index so this is 11th Column)
                    if (colValue != "" && j == 10)
                    {
                        // EntityId is padded to 15 characters with leading zeros, so "123" becomes
                        // "000000000000123". Values already 15 characters or longer are left
                        // unchanged.
                        dr[j] = colValue.PadLeft(15, '0');
                    }
                    else
                    {
                        //Handle value for OutputColumns (Column 9 is 0 based index so this is 10th Column)
                        if (colValue != "" && j == 9)
                        {
                            // OutputColumns are written with pipes in the file because commas
                            // split fields; here they become a comma list, so "A|B|C" becomes
                            // "A,B,C". Leading empty pieces are dropped: "|A" gives "A", while
                            // "A||B" gives "A,,B".
                            string[] outputColumns = colValue.Split(new string[] { "|" }, StringSplitOptions.None);
                            fitlerTypeIds = "";
                            foreach (string outputColumn in outputColumns)
                            {
                                if (fitlerTypeIds == "")
                                {
                                    fitlerTypeIds = outputColumn ?? "";
                                }
                                else
                                {
                                    fitlerTypeIds = fitlerTypeIds + "," + outputColumn;
                                }
                            }

                            dr[j] = fitlerTypeIds;
                        }
                        else
                        {
                            //Handle value for Applicable TypeIds and ApplicableControlIds (Column 15 and 17 is 0 based index so this is 16th and 18th Column)
                            if (colValue != "")
                            {
                                if (j == 15 || j == 17)
                                {
                                    // Include and exclude entity ids become a quoted, padded
                                    // SQL-style list, so "12|34" becomes
                                    // "'000000000000012','000000000000034'". ValidateFile strips
                                    // the quotes again before each lookup, and SaveData stores the
                                    // list as it is with a trailing comma added.
                                    string[] applicableTypeIds = colValue.Split(new string[] { "|" }, StringSplitOptions.None);
                                    fitlerTypeIds = "";
                                    foreach (string applicableTypeId in applicableTypeIds)
                                    {
                                        if (fitlerTypeIds == "")
                                        {
                                            fitlerTypeIds = "'" + applicableTypeId.PadLeft(15, '0') + "'";
                                        }
                                        else
                                        {
                                            fitlerTypeIds = fitlerTypeIds + ",'" + applicableTypeId.PadLeft(15, '0') + "'";
                                        }
                                    }

                                    dr[j] = fitlerTypeIds;
                                }
                                else
                                {
                                    // Every other non-empty column, including IncludeApplicableFor
                                    // and ExcludeApplicableFor, is copied after the trim and quote
                                    // removal.
                                    dr[j] = colValue;
                                }
                            }
                            else
                            {
                                dr[j] = colValue;
                            }
                        }
                    }
                }
                // Each source row becomes exactly one output row, so row positions match the
                // file's data lines. ValidateFile reports rows + 1, which is the data line number
                // excluding the header.
                dtCSV1.Rows.Add(dr);
            }
            dtCSV = dtCSV1;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportTargetMasterCSV.aspx.cs :ReadCSVToTable()", ex.ToString());
        }
        // Returns either the fully built table or null; callers must handle null.
        return dtCSV;
    }

    #endregion

    #region Validation and Import Functions

    /// <summary>
    /// Checks headers and every cell, queries the database for reference values, and checks that
    /// rows sharing a SrNo agree on their header fields. Problems go into dtIssue, which is shown
    /// in the grid and appended to the log file. Returns true only if dtIssue has no issue rows.
    /// </summary>
    public bool ValidateFile(DataTable dtData)
    {
        // rtnData starts true and individual checks only clear it. The final dtIssue row count
        // also forces it false, which covers issue rows added without clearing the flag, such as
        // duplicates and per-row exceptions.
        bool rtnData = true;

        bool isDateValid = true;

        List<string> dtListCheckDuplicate = new List<string>();
        string CheckDuplicateValue = "";

        // Columns are added to the shared dtIssue on each call, so this method can run only once
        // per page instance; a second call on the same request would throw DuplicateNameException.
        // SaveData adds the same columns but runs on a separate import postback.
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        string[] fileHeaders;

        // The expected headers come from csvHeading, so the template and the validation cannot
        // disagree about column order.
        fileHeaders = csvHeading.Split(',');

        string genValue = "";
        string genRetName = "";
        string outputColumns = "";

        try
        {
            for (int i = 0; i < dtData.Columns.Count; i++)
            {
                // Headers are compared by position. A file with more than 18 columns makes
                // fileHeaders[i] throw, which the outer catch reports as an application error. A
                // file with fewer columns passes this loop, but each row check then fails on the
                // missing index inside the per-row catch.
                if (dtData.Columns[i].ColumnName.Trim() != fileHeaders[i].ToString().Trim())
                {
                    rtnData = false;
                    // A header mismatch is recorded but does not stop the row checks, so one run
                    // can report both header and data problems.
                    dtIssue.Rows.Add("Insert", "Header", dtData.Columns[i].ColumnName, "Header Mismatch");
                }
            }
            DataView dvData = new DataView(dtData);

            // The stored setting is placed verbatim inside an IN(...) clause in the output-column
            // check, so its text must be a valid SQL value list.
            outputColumns = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'TargetOutputColumns'");

            //Validate Data
            for (int rows = 0; rows < dtData.Rows.Count; rows++)
            {
                // The per-row try lets one bad row record an error and move on to the next row
                // instead of ending validation.
                try
                {
                    //Validate DistributionLevel
                    if (!(dtData.Rows[rows][2].ToString().Trim() == "1" || dtData.Rows[rows][2].ToString().Trim() == "2" || dtData.Rows[rows][2].ToString().Trim() == "3"))
                    {
                        rtnData = false;
                        dtIssue.Rows.Add("Import", rows + 1, "DistributionLevel", "Incorrect Value(value should be 0,1 or 2)");
                    }

                    //Validate TargetOf
                    if (!(dtData.Rows[rows][3].ToString().Trim() == "1" || dtData.Rows[rows][3].ToString().Trim() == "2" || dtData.Rows[rows][3].ToString().Trim() == "3"))
                    {
                        rtnData = false;
                        dtIssue.Rows.Add("Import", rows + 1, "TargetOf", "Incorrect Value(value should be 0,1 or 2)");
                    }

                    //Validate Classification
                    if (dtData.Rows[rows][4].ToString().Trim() == "")
                    {
                        rtnData = false;
                        dtIssue.Rows.Add("Import", rows + 1, "Classification", "Blank Value");
                    }
                    else
                    {
                        // Single quotes are doubled before the value goes into the SQL literal.
                        // The Classification value found here is reused at the EntityId check as
                        // the control name that selects the lookup table.
                        query = "select controlid from TargetClassification where controlid ='" + dtData.Rows[rows][4].ToString().Trim().Replace("'", "''") + "'";
                        genValue = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query.Trim());
                        // An empty result means no matching controlid exists.
                        if (genValue == "")
                        {
                            dtIssue.Rows.Add("Import", rows + 1, "Classification", "Classification with ControlID=" + dtData.Rows[rows][4].ToString().Trim() + " not present in TargetClassification table.");

                            rtnData = false;
                        }
                    }

                    //Validate UOM
                    genRetName = FindNameById("UOM", dtData.Rows[rows][5].ToString().Trim());
                    if (genRetName == "")
                    {
                        dtIssue.Rows.Add("Import", rows + 1, "UOM", "UOM with ID=" + dtData.Rows[rows][5].ToString().Trim() + " not present in UOMMaster table.");
                        rtnData = false;
                    }

                    //Validate TargetType
                    query = "select id from SubgroupMaster WHERE GROUPID='TARGETTYPE' and name ='" + dtData.Rows[rows][6].ToString().Trim().Replace("'", "''") + "'";
                    genValue = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query.Trim());
                    if (genValue == "")
                    {
                        rtnData = false;
                        dtIssue.Rows.Add("Import", rows + 1, "TargetType", "Incorrect Value(value must be Subgroupmaster TargetType)");
                    }

                    //Validate IsFilterApplicable
                    if (!(dtData.Rows[rows][7].ToString().Trim().ToUpper() == "TRUE" || dtData.Rows[rows][7].ToString().Trim().ToUpper() == "FALSE"))
                    {
                        rtnData = false;
                        dtIssue.Rows.Add("Import", rows + 1, "IsFilterApplicable", "Incorrect Value(value should be True or Flase)");
                    }

                    //Validate DatePeriodType
                    if (!(dtData.Rows[rows][8].ToString().Trim() == "0" || dtData.Rows[rows][8].ToString().Trim() == "1"))
                    {
                        rtnData = false;
                        dtIssue.Rows.Add("Import", rows + 1, "DatePeriodType", "Incorrect Value(value should be 0 or 1)");
                    }
                    else if (dtData.Rows[rows][8].ToString().Trim() == "1")
                    {
                        // When DatePeriodType is 1, the SrNo must appear on only one row in the
                        // whole file. Select counts every row with that SrNo, the current row
                        // included, so a count of 2 means a repeat. Each repeated row with type 1
                        // gets its own issue.
                        DataRow[] rows1 = dtData.Select("SrNo = '" + dtData.Rows[rows][0].ToString().Trim() + "'");

                        if (rows1.Length > 1)
                        {
                            rtnData = false;
                            dtIssue.Rows.Add("Import", rows + 1, "DatePeriodType", "Define Period Type must have single entry.");
                        }
                    }

                    //Validate OutputColumns
                    if (dtData.Rows[rows][9].ToString().Trim() == "")
                    {
                        rtnData = false;
                        dtIssue.Rows.Add("Import", rows + 1, "OutputColumns", "Blank Value");
                    }
                    else
                    {
                        // The split is on commas because ReadCSVToTable already turned the pipes
                        // into commas. Each id costs one query; for example, "A,B" runs two
                        // lookups.
                        string[] outputColumn = dtData.Rows[rows][9].ToString().Trim().Split(new string[] { "," }, StringSplitOptions.None);

                        foreach (string row in outputColumn)
                        {
                            // An id passes only if it exists in REPORTCONTROLMASTER and is also in
                            // the TargetOutputColumns list read before the loop.
                            query = "select controlid from REPORTCONTROLMASTER where controlid in(" + outputColumns + ") and controlid ='" + row.Replace("'", "''") + "'";
                            genValue = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query.Trim());
                            if (genValue == "")
                            {
                                rtnData = false;
                                dtIssue.Rows.Add("Import", rows + 1, "OutputColumns", "Invalid Output Column " + row);
                            }
                        }
                    }

                    //Validate EntityId
                    if (dtData.Rows[rows][10].ToString().Trim() == "")
                    {
                        rtnData = false;
                        dtIssue.Rows.Add("Import", rows + 1, "EntityId", "Blank Value");
                    }
                    else
                    {
                        // The row's Classification value acts as the control name. For example,
                        // Classification "AREA" checks the id against subgroupmaster rows with
                        // GroupId AREA. A Classification that FindNameById does not recognise
                        // makes every EntityId fail.
                        genRetName = FindNameById(dtData.Rows[rows][4].ToString().Trim(), dtData.Rows[rows][10].ToString().Trim());

                        if (genRetName == "")
                        {
                            dtIssue.Rows.Add("Import", rows + 1, "EntityId", "Invalid " + dtData.Rows[rows][4].ToString().Trim() + " with ID=" + dtData.Rows[rows][10].ToString().Trim() + ".");
                            rtnData = false;
                        }
                    }

                    //Validate FromDate
                    isDateValid = ValidateDate(dtData.Rows[rows][11].ToString().Trim(), "d-MMM-yyyy");
                    if (!isDateValid)
                    {
                        rtnData = false;
                        dtIssue.Rows.Add("Import", rows + 1, "FromDate", "Invalid Date, Enter date in 'dd-MMM-yyyy' format");
                    }

                    //Validate ToDate
                    isDateValid = ValidateDate(dtData.Rows[rows][12].ToString().Trim(), "d-MMM-yyyy");
                    if (!isDateValid)
                    {
                        rtnData = false;
                        dtIssue.Rows.Add("Import", rows + 1, "ToDate", "Invalid Date, Enter date in 'dd-MMM-yyyy' format");
                    }

                    //Validate Target
                    bool isNumericTarget = IsNumeric(dtData.Rows[rows][13].ToString().Trim());
                    if (!isNumericTarget)
                    {
                        rtnData = false;
                        dtIssue.Rows.Add("Import", rows + 1, "Target", "Invalid Target, Numeric value expected.");
                    }

                    //Validate IncludeApplicableFor
                    if (dtData.Rows[rows][14].ToString().Trim() != "")
                    {
                        query = "select controlid from REPORTCONTROLMASTER where controlid ='" + dtData.Rows[rows][14].ToString().Trim().Replace("'", "''") + "' and  isCriteria='1'";
                        genValue = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query.Trim());
                        if (genValue == "")
                        {
                            rtnData = false;
                            dtIssue.Rows.Add("Import", rows + 1, "IncludeApplicableFor", "Invalid IncludeApplicableFor controlid " + dtData.Rows[rows][14].ToString().Trim());
                        }
                        else
                        {
                            //Validate IncludeEntityId
                            if (dtData.Rows[rows][15].ToString().Trim() == "")
                            {
                                rtnData = false;
                                dtIssue.Rows.Add("Import", rows + 1, "IncludeEntityId", "Blank Value");
                            }
                            else
                            {
                                // The list comes from ReadCSVToTable as quoted padded ids. Each
                                // piece has its quotes removed before the lookup, and FindNameById
                                // pads it again, which leaves the already padded text unchanged.
                                string[] includeEntityIdList = dtData.Rows[rows][15].ToString().Trim().Split(new string[] { "," }, StringSplitOptions.None);
                                foreach (string includeEntityId in includeEntityIdList)
                                {
                                    // The IncludeApplicableFor controlid acts as the lookup name
                                    // here, the same way Classification is used for EntityId.
                                    genRetName = FindNameById(dtData.Rows[rows][14].ToString().Trim(), includeEntityId.Replace("'", ""));

                                    if (genRetName == "")
                                    {
                                        dtIssue.Rows.Add("Import", rows + 1, "IncludeEntityId", "Invalid " + dtData.Rows[rows][14].ToString().Trim() + " with ID=" + includeEntityId + ".");
                                        rtnData = false;
                                    }
                                }
                            }
                        }
                    }

                    // The exclude pair follows the same rules as the include pair, using columns
                    // 16 and 17.
                    if (dtData.Rows[rows][16].ToString().Trim() != "")
                    {
                        //Validate ExcludeApplicableFor
                        query = "select controlid from REPORTCONTROLMASTER where controlid ='" + dtData.Rows[rows][16].ToString().Trim().Replace("'", "''") + "' and  isCriteria='1'";
                        genValue = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query.Trim());
                        if (genValue == "")
                        {
                            rtnData = false;
                            dtIssue.Rows.Add("Import", rows + 1, "ExcludeApplicableFor", "Invalid ExcludeApplicableFor controlid " + dtData.Rows[rows][16].ToString().Trim());
                        }
                        else
                        {
                            //Validate ExcludeEntityId
                            if (dtData.Rows[rows][17].ToString().Trim() == "")
                            {
                                rtnData = false;
                                dtIssue.Rows.Add("Import", rows + 1, "ExcludeEntityId", "Blank Value");
                            }
                            else
                            {
                                string[] ExcludeEntityIdList = dtData.Rows[rows][17].ToString().Trim().Split(new string[] { "," }, StringSplitOptions.None);
                                foreach (string ExcludeEntityId in ExcludeEntityIdList)
                                {
                                    genRetName = FindNameById(dtData.Rows[rows][16].ToString().Trim(), ExcludeEntityId.Replace("'", ""));

                                    if (genRetName == "")
                                    {
                                        dtIssue.Rows.Add("Import", rows + 1, "ExcludeEntityId", "Invalid " + dtData.Rows[rows][16].ToString().Trim() + " with ID=" + ExcludeEntityId + ".");
                                        rtnData = false;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    dtIssue.Rows.Add("Import", "", "", "Application Error : " + ex.Message);
                }
            }

            //Validate Duplicate Serial Number in File
            DataView duplicateSrno = dvData;
            DataTable dtData1 = duplicateSrno.ToTable(true, "Srno", "TargetName", "DistributionLevel", "TargetOf", "Classification", "UOM", "TargetType", "IsFilterApplicable", "DatePeriodType", "OutputColumns");
            DataView dvHeaders = dtData1.DefaultView;
            DataTable dtFinalHeaders = dvHeaders.ToTable(true, "Srno");

            // Lines that repeat a SrNo with identical header fields collapse into one combination,
            // so several detail lines per target are allowed.
            if (dtData1.Rows.Count > dtFinalHeaders.Rows.Count)
            {
                for (int rows = 0; rows < dtData1.Rows.Count; rows++)
                {
                    CheckDuplicateValue = "";

                    // The first combination seeds the seen list. Each later combination whose SrNo
                    // was already seen is reported with all its values joined by commas, so the
                    // user can find the conflicting line.
                    if (rows == 0)
                    {
                        dtListCheckDuplicate.Add(dtData1.Rows[0][0].ToString());
                    }
                    else
                    {
                        if (dtListCheckDuplicate.Contains(dtData1.Rows[rows][0].ToString()))
                        {
                            for (int cols = 0; cols < dtData1.Columns.Count; cols++)
                            {
                                CheckDuplicateValue = CheckDuplicateValue + dtData1.Rows[rows][cols].ToString() + ",";
                            }
                            dtIssue.Rows.Add("Import", "", "SrNo", "Duplicate Serial Number in File at row -- " + CheckDuplicateValue);
                        }
                        else
                        {
                            dtListCheckDuplicate.Add(dtData1.Rows[rows][0].ToString());
                        }
                    }
                }
            }

            // Any issue row, including header mismatches, duplicates and caught per-row
            // exceptions, makes the file invalid and is shown in the grid.
            if (dtIssue.Rows.Count > 0)
            {
                rtnData = false;

                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();

                //Write to the LogFile
                WriteToLog(dtIssue);
            }
            else
            {
                // The info row is added only after the count check, so it is written to the log
                // without making the file invalid, and the grid stays unbound.
                dtIssue.Rows.Add("Import", "", "", "Application Info : Valid File");

                //Write to the LogFile
                WriteToLog(dtIssue);
            }
        }
        catch (Exception ex)
        {
            // Reached when the header loop or the duplicate check throws, or when dtData is null.
            // The added row guarantees the count test below passes, so the result is false and the
            // grid shows the error.
            dtIssue.Rows.Add("Import", "", "", "Application Error : " + ex.Message);

            if (dtIssue.Rows.Count > 0)
            {
                rtnData = false;

                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();

                //Write to the LogFile
                WriteToLog(dtIssue);
            }
        }

        return rtnData;
    }

    /// <summary>
    /// Splits the validated flat table into three distinct projections keyed by SrNo and writes
    /// them in one transaction. Each SrNo produces one TargetMaster row, its detail rows and its
    /// filter rows, each followed by an auditlog row. Returns false only when an exception caused a
    /// rollback.
    /// </summary>
    public bool SaveData(DataTable dtData)
    {
        bool isSuccess = true;

        string getQuery = "";
        string qryValue = "";
        string auditQueryValue = "";
        string outputColumns = string.Empty;
        int targetMasterId = 0;
        int count = 0;
        string srNo = string.Empty;

        //Clear Issue Table
        dtIssue.Rows.Clear();
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        List<string> dtListCheckDuplicate = new List<string>();

        OdbcCommand myCommand = new OdbcCommand();

        OdbcTransaction myTrans = null;

        OdbcConnection myCon = new OdbcConnection();

        myCon.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

        try
        {
            DataView dvData = new DataView(dtData);
            // Distinct projections remove repeated values. After validation, the master projection
            // has one row per SrNo, and identical detail or filter lines collapse into a single
            // insert.
            DataTable dtTargetMaster = dvData.ToTable(true, "Srno", "TargetName", "DistributionLevel", "TargetOf", "Classification", "UOM", "TargetType", "IsFilterApplicable", "DatePeriodType", "OutputColumns");
            DataTable dtTargetDetails = dvData.ToTable(true, "Srno", "EntityId", "FromDate", "ToDate", "Target");
            DataTable dtTargetFilterApp = dvData.ToTable(true, "Srno", "IncludeApplicableFor", "IncludeEntityId", "ExcludeApplicableFor", "ExcludeEntityId");

            getQuery = "select MAX(ID) from TargetMaster";

            // This value is used only to build the "Id" text in the first master audit row. The
            // key written to child tables comes from the OUTPUT INSERTED.ID of each insert.
            targetMasterId = (int)genObj.GetIntID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], getQuery, false);

            // This progress row gives dtIssue at least one row, so the finally block writes the
            // log on success as well as on failure.
            dtIssue.Rows.Add("Save Data", "", "", "After calculating TargetMasterId.");

            myCon.Open();
            // Every insert below runs on myCommand inside this one transaction, so an exception on
            // any SrNo rolls back all rows from the file. The TargetType lookup in the loop goes
            // through genObj with the connection string, not through myCommand.
            myTrans = myCon.BeginTransaction(IsolationLevel.ReadUncommitted);

            myCommand.Connection = myCon;
            myCommand.Transaction = myTrans;


            for (count = 0; count < dtTargetMaster.Rows.Count; count++)
            {

                // For the first SrNo this is the value from GetIntID. For later ones it is the
                // previous inserted ID plus one, from the increment at the end of the loop. It is
                // padded to 15 characters for the audit text.
                qryValue = targetMasterId.ToString().PadLeft(15, '0');

                query = "select id from SubgroupMaster WHERE GROUPID='TARGETTYPE' and name ='" + dtTargetMaster.Rows[count][6].ToString().Trim().Replace("'", "''") + "'";
                string subGrpId = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query.Trim());

                // OutputColumns is stored with one trailing comma, so "A,B" becomes "A,B,". A
                // value already ending in a comma is kept as it is.
                if (dtTargetMaster.Rows[count][9].ToString().Trim().EndsWith(","))
                {
                    outputColumns = dtTargetMaster.Rows[count][9].ToString().Trim();
                }
                else
                {
                    outputColumns = dtTargetMaster.Rows[count][9].ToString().Trim() + ",";
                }

                //save TargetMaster Details
                getQuery = "Insert Into TargetMaster(Name,DistributionLevel,TargetOf,Classification,UOM,TargetType,ItemFilterApplicable,DatePeriodType,OutputColumns,InsertDate,LastEditDate) output INSERTED.ID Values (?,?,?,?,?,?,?,?,?,getdate(),getdate())";

                myCommand.CommandText = getQuery;
                myCommand.Parameters.Clear();
                myCommand.Parameters.AddWithValue("Name", dtTargetMaster.Rows[count][1].ToString().Trim());
                myCommand.Parameters.AddWithValue("DistributionLevel", dtTargetMaster.Rows[count][2].ToString().Trim());
                myCommand.Parameters.AddWithValue("TargetOf", dtTargetMaster.Rows[count][3].ToString().Trim());
                myCommand.Parameters.AddWithValue("Classification", dtTargetMaster.Rows[count][4].ToString().Trim());
                myCommand.Parameters.AddWithValue("UOM", dtTargetMaster.Rows[count][5].ToString().Trim());
                myCommand.Parameters.AddWithValue("TargetType", subGrpId ?? "");
                myCommand.Parameters.AddWithValue("ItemFilterApplicable", dtTargetMaster.Rows[count][7].ToString().Trim());
                myCommand.Parameters.AddWithValue("DatePeriodType", dtTargetMaster.Rows[count][8].ToString().Trim());
                myCommand.Parameters.AddWithValue("OutputColumns", outputColumns);
                // OUTPUT INSERTED.ID makes ExecuteScalar return the new identity, which becomes
                // the TargetId for this SrNo's detail and filter rows.
                targetMasterId = Convert.ToInt32(myCommand.ExecuteScalar());

                auditQueryValue = "Import Target Master CSV TargetMaster Entry : Inserted new record in TargetMaster with Id:" + qryValue + ",TargetName : " + dtTargetMaster.Rows[count][1].ToString().Trim()
                                     + ",DistributionLevel: " + dtTargetMaster.Rows[count][2].ToString().Trim() + ",TargetOf: " + dtTargetMaster.Rows[count][3].ToString().Trim()
                                     + ",Classification : " + dtTargetMaster.Rows[count][4].ToString().Trim() + ",UOM: " + dtTargetMaster.Rows[count][5].ToString().Trim()
                                     + " ,TargetType: " + dtTargetMaster.Rows[count][6].ToString().Trim() + ",IsFilterApplicable: " + dtTargetMaster.Rows[count][7].ToString().Trim()
                                     + ",DatePeriodType: " + dtTargetMaster.Rows[count][8].ToString().Trim() + ",OutputColumns: " + dtTargetMaster.Rows[count][9].ToString().Trim();

                //Save Audit Log
                getQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                myCommand.CommandText = getQuery;
                myCommand.Parameters.Clear();
                myCommand.Parameters.AddWithValue("SessionId", Session.SessionID);
                // A missing UserId in Session is stored as an empty string, not null.
                myCommand.Parameters.AddWithValue("UserId", (string)Session["UserId"] ?? "");
                myCommand.Parameters.AddWithValue("LogOfChanges", auditQueryValue);
                myCommand.ExecuteNonQuery();


                // Kept outside the inner loops so the catch block can report which SrNo was being
                // written when the failure happened.
                srNo = dtTargetMaster.Rows[count][0].ToString().Trim(); 

                //save TargetDetails Details
                DataRow[] targetDtl = dtTargetDetails.Select("SrNo = '" + dtTargetMaster.Rows[count][0].ToString().Trim() + "'");

                for (int rows = 0; rows < targetDtl.Length; rows++)
                {
                    // There is no column list, so the five values must match the table's column
                    // order. All are passed as strings, and the dates are still in d-MMM-yyyy text
                    // for the database to convert.
                    getQuery = "Insert Into TargetDetails Values(?,?,?,?,?)";

                    myCommand.CommandText = getQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("TargetId", targetMasterId.ToString());
                    myCommand.Parameters.AddWithValue("EntityId", targetDtl[rows][1].ToString().Trim());
                    myCommand.Parameters.AddWithValue("FromDate", targetDtl[rows][2].ToString().Trim());
                    myCommand.Parameters.AddWithValue("ToDate", targetDtl[rows][3].ToString().Trim());
                    myCommand.Parameters.AddWithValue("Target", targetDtl[rows][4].ToString().Trim());
                    myCommand.ExecuteNonQuery();

                    auditQueryValue = "Import Target Master CSV TargetDetails Entry : Inserted new record in TargetDetails with TargetId:" + targetMasterId + ",EntityId: " + targetDtl[rows][1].ToString().Trim() +
                                     ",FromDate: " + targetDtl[rows][2].ToString().Trim() + ",ToDate: " + targetDtl[rows][3].ToString().Trim() + ",Target: " + targetDtl[rows][4].ToString().Trim();

                    //Save Audit Log
                    getQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                    myCommand.CommandText = getQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("SessionId", Session.SessionID);
                    myCommand.Parameters.AddWithValue("UserId", (string)Session["UserId"] ?? "");
                    myCommand.Parameters.AddWithValue("LogOfChanges", auditQueryValue);
                    myCommand.ExecuteNonQuery();
                }

                //save TargetFiltersdetails
                DataRow[] targetFilterApp = dtTargetFilterApp.Select("SrNo = '" + dtTargetMaster.Rows[count][0].ToString().Trim() + "'");

                for (int rows = 0; rows < targetFilterApp.Length; rows++)
                {
                    //Save TargetFilterApplicability for Include Entity
                    if (targetFilterApp[rows][1].ToString().Trim() != "")
                    {
                        // The quoted id list from ReadCSVToTable gets a trailing comma, so
                        // "'000000000000012'" is stored as "'000000000000012',". The last column
                        // value '1' marks the row as an include filter.
                        if (targetFilterApp[rows][2].ToString().Trim().EndsWith(","))
                        {
                            outputColumns = targetFilterApp[rows][2].ToString().Trim();
                        }
                        else
                        {
                            outputColumns = targetFilterApp[rows][2].ToString().Trim() + ",";
                        }

                        getQuery = "Insert Into TargetFilterApplicability Values(?,?,?,'1')";

                        myCommand.CommandText = getQuery;
                        myCommand.Parameters.Clear();
                        myCommand.Parameters.AddWithValue("TargetId", targetMasterId.ToString());
                        myCommand.Parameters.AddWithValue("ApplicableFor", targetFilterApp[rows][1].ToString().Trim());
                        myCommand.Parameters.AddWithValue("EntityId", outputColumns);
                        myCommand.ExecuteNonQuery();

                        auditQueryValue = "Import Target Master CSV TargetFilterApplicability Entry : Inserted new record in TargetFilterApplicability with TargetId:" + targetMasterId + ",ApplicableFor: " + targetFilterApp[rows][1].ToString().Trim() +
                                     ",EntityId: " + outputColumns + ",Include = '1'";

                        //Save Audit Log
                        getQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                        myCommand.CommandText = getQuery;
                        myCommand.Parameters.Clear();
                        myCommand.Parameters.AddWithValue("SessionId", Session.SessionID);
                        myCommand.Parameters.AddWithValue("UserId", (string)Session["UserId"] ?? "");
                        myCommand.Parameters.AddWithValue("LogOfChanges", auditQueryValue);
                        myCommand.ExecuteNonQuery();
                    }

                    //Save TargetFilterApplicability for exclude Entity
                    if (targetFilterApp[rows][3].ToString().Trim() != "")
                    {
                        // Same handling as the include branch, but the stored flag is '0' to mark
                        // an exclude filter.
                        if (targetFilterApp[rows][4].ToString().Trim().EndsWith(","))
                        {
                            outputColumns = targetFilterApp[rows][4].ToString().Trim();
                        }
                        else
                        {
                            outputColumns = targetFilterApp[rows][4].ToString().Trim() + ",";
                        }

                        getQuery = "Insert Into TargetFilterApplicability Values(?,?,?,'0')";

                        myCommand.CommandText = getQuery;
                        myCommand.Parameters.Clear();
                        myCommand.Parameters.AddWithValue("TargetId", targetMasterId.ToString());
                        myCommand.Parameters.AddWithValue("ApplicableFor", targetFilterApp[rows][3].ToString().Trim());
                        myCommand.Parameters.AddWithValue("EntityId", outputColumns);
                        myCommand.ExecuteNonQuery();

                        auditQueryValue = "Import Target Master CSV TargetFilterApplicability Entry : Inserted new record in TargetFilterApplicability with TargetId:" + targetMasterId + ",ApplicableFor: " + targetFilterApp[rows][3].ToString().Trim() +
                                     ",EntityId: " + outputColumns + ",Include = '0'";

                        //Save Audit Log
                        getQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                        myCommand.CommandText = getQuery;
                        myCommand.Parameters.Clear();
                        myCommand.Parameters.AddWithValue("SessionId", Session.SessionID);
                        myCommand.Parameters.AddWithValue("UserId", (string)Session["UserId"] ?? "");
                        myCommand.Parameters.AddWithValue("LogOfChanges", auditQueryValue);
                        myCommand.ExecuteNonQuery();
                    }
                }
                // Advances the audit-only id for the next SrNo. The next insert then replaces it
                // with the real identity.
                targetMasterId = targetMasterId + 1;
            }

            // isSuccess is only set false in the catch block, so reaching this point means every
            // insert succeeded and the transaction is committed.
            if (isSuccess == true)
            {
                myTrans.Commit();
                dtIssue.Rows.Add("Save Data", "", "", "After saving data to TargetMaster,TargetDetails and TargetFilterApplicability.");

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
            // Any exception, from a lookup, an insert or a conversion, rolls back every row
            // written for the file so far, including earlier SrNo values.
            isSuccess = false;
            if (myTrans != null)
            {
                myTrans.Rollback();
            }

            // The error row names the last SrNo captured, which is the target being written, or an
            // empty value if the failure came before the first one.
            dtIssue.Rows.Add("Save Data", "", "", "Application Error : " + ex.Message + ". At SrNo:" + srNo + " .");

            dgIssueGrid.DataSource = dtIssue;
            dgIssueGrid.DataBind();

            exp.WriteToLog("ImportTargetMasterCSV page, SaveData", ex.Message);
            // The failing SQL text is logged as well. It holds only the statement with '?'
            // markers, not the parameter values.
            exp.WriteToLog("ImportTargetMasterCSV page, SaveData", getQuery);
        }
        finally
        {
            // The connection is closed whether the commit or the rollback ran, and also when Open
            // itself failed.
            if (myCon.State == System.Data.ConnectionState.Open)
            {
                myCon.Close();
            }

            //Write to the LogFile if any error is there
            if (dtIssue.Rows.Count > 0)
            {
                WriteToLog(dtIssue);
            }
        }

        return isSuccess;
    }

    /// <summary>
    /// Function for Writing the Log File on Error Location
    /// </summary>
    /// <param name="dt"></param>
    public void WriteToLog(DataTable dt)
    {
        // Start writing the values to the error log file.
        string strFilePath = "ImportTargetErrorLog.txt";
        string colsTValue = "";
        string headers = "";

        string path = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='IMPORTPATH'");

        // The setting must end with a path separator. For example, "C:\Import\" gives
        // "C:\Import\Log\ImportTargetErrorLog.txt", and the Log folder must already exist for the
        // StreamWriter to open the file.
        path = path + "Log\\";

        string logfile = path + strFilePath;

        //Check if file exist then not write header
        if (!File.Exists(logfile))
        {
            headers = "Action,Row No,Column Name,Error";
        }

        // true opens the file in append mode, so every validation and import adds to the same log.
        StreamWriter sw = new StreamWriter(logfile, true);
        if (headers != "")
        {
            sw.Write(headers);
            sw.Write(sw.NewLine);
        }

        sw.Write(DateTime.Now.ToString());
        sw.Write(sw.NewLine);

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            colsTValue = string.Empty;
            // Each field is wrapped in double quotes so that commas inside error texts, such as
            // the joined duplicate values, stay in one field. The row number is blank for
            // file-level issues.
            colsTValue = "\"" + dt.Rows[i][0].ToString().Trim() + "\",\"" + dt.Rows[i][1].ToString().Trim() + "\",\"" + dt.Rows[i][2].ToString().Trim() + "\",\"" +
                            dt.Rows[i][3].ToString().Trim() + "\"";
            sw.Write(colsTValue);
            sw.Write(sw.NewLine);
        }

        sw.Write(sw.NewLine);
        sw.Close();
    }

    /// <summary>
    /// Looks up the display text for an id under a named control type and returns "id:text", for
    /// example ("UOM","5") gives "5:" followed by the description. It returns an empty string when
    /// nothing matches or when the control name is unknown. Exceptions are logged and rethrown.
    /// </summary>
    private string FindNameById(string ControlName, string ControlValue)
    {
        string rtnValue = string.Empty;
        string splitValue = string.Empty;
        // Resets the shared query field so that a name matching no branch leaves the query empty.
        // Otherwise text left from the caller's last query would run here.
        query = string.Empty;

        if (ControlValue != null)
        {
            // Quotes are doubled before any branch embeds the value in SQL. A null value skips
            // this step, then throws at the first PadLeft, and the catch below logs and rethrows
            // it.
            ControlValue = ControlValue.Replace("'", "''");
        }

        try
        {
            if (ControlName == "AREA")
            {
                // Most ids are stored as 15-digit zero-padded text, so "42" is compared as
                // "000000000000042". Branches that do not pad compare the value exactly as given.
                query = "select name from subgroupmaster where Id ='" + ControlValue.PadLeft(15, '0') + "' and GroupId='AREA'";

                splitValue = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTAREA")
            {
                query = "select distinct Area from pdistributor where AreaId ='" + ControlValue.PadLeft(15, '0') + "'";

                splitValue = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "CUSTAREA")
            {
                query = "select distinct Area from pcustomer where AreaId ='" + ControlValue.PadLeft(15, '0') + "'";

                splitValue = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "CUSTBRANCH")
            {
                query = "select distinct Branch from pcustomer where BranchId ='" + ControlValue.PadLeft(15, '0') + "'";

                splitValue = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "FIRMNAME")
            {
                query = "select distinct FIRMNAME from pcustomer where GroupFirmId ='" + ControlValue.PadLeft(15, '0') + "'";

                splitValue = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "PARTY")
            {
                query = "select distinct PARTY from pcustomer where CustomerId ='" + ControlValue.PadLeft(15, '0') + "'";

                splitValue = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTBRANCH")
            {
                query = "select distinct Branch from pdistributor where BranchId ='" + ControlValue.PadLeft(15, '0') + "'";

                splitValue = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTRIBUTOR" || ControlName == "DEFAULTDISTRIBUTOR")
            {
                query = "select distributor from pdistributor where DistributorId ='" + ControlValue.PadLeft(15, '0') + "'";

                splitValue = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DEALERCODE")
            {
                query = "select ERPCode from pdistributor where ERPCode ='" + ControlValue + "'";

                splitValue = ControlValue;
            }
            else if (ControlName == "DISTRIBUTORGROUP")
            {
                query = "select distinct DistributorGroup from pdistributor where DistributorId ='" + ControlValue.PadLeft(15, '0') + "'";

                splitValue = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "ITEM")
            {
                query = "select item from pitem where ItemId ='" + ControlValue.PadLeft(15, '0') + "'";

                splitValue = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "ITEMERPCODE")
            {
                query = "select ERPCode from pitem where ERPCode ='" + ControlValue + "'";

                splitValue = ControlValue;
            }
            else if (ControlName == "ITEMALIAS")
            {
                query = "select ItemAlias from pitem where ItemAlias ='" + ControlValue + "'";

                splitValue = ControlValue;
            }
            else if (ControlName == "UOM")
            {
                query = "select UOMDescription from UOMMaster where Id ='" + ControlValue + "'";

                splitValue = ControlValue;
            }
            else if (ControlName == "MANAGER")
            {
                // The manager id is the 15 characters starting at position 17 of PARENTIDLIST,
                // compared with the padded value.
                query = "select Name from usermaster where id in(select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15)='" + ControlValue.PadLeft(15, '0') + "')";

                splitValue = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "SALESMAN")
            {
                query = "select Name from Puser where userid ='" + ControlValue.PadLeft(15, '0') + "'";

                splitValue = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "SURGEON")
            {
                query = "select distinct SurgeonName from SURGEONMASTER where Id ='" + ControlValue + "'";

                splitValue = ControlValue;
            }
            else if (ControlName == "ROUTE")
            {
                query = "select distinct RouteName from pcustomer where RouteId ='" + ControlValue + "'";

                splitValue = ControlValue;
            }
            else if (ControlName == "YEAR")
            {
                query = "select distinct [year] from pdate where year ='" + ControlValue + "'";

                splitValue = ControlValue;
            }
            else if (ControlName == "MONTH")
            {
                query = "select distinct [MonthName] from pdate where  [month] ='" + ControlValue + "'";

                splitValue = ControlValue;
            }
            else if (ControlName == "DAY")
            {
                // Days are padded to two digits, so "5" is matched as "05".
                query = "select distinct [day] from pdate where [day] ='" + ControlValue.PadLeft(2, '0') + "'";

                splitValue = ControlValue.PadLeft(2, '0');
            }
            else
            {
                switch (ControlName)
                {
                    case "FLAVOUR":
                    case "ITEMGROUP":
                    case "BRAND":
                    case "ITEMTYPE":
                    case "ITEMCLASS":
                    case "ITEMSIZE":
                    case "DIVISION":
                        // The column and its Id column are built from the control name; for
                        // example, "BRAND" queries "select distinct BRAND from Pitem where BRANDId
                        // ='000000000000042'".
                        query = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";

                        splitValue = ControlValue.PadLeft(15, '0');
                        break;
                    case "CUSTOMERCLASS":
                    case "CUSTOMERCLASS2":
                    case "CUSTOMERGROUP":
                    case "LICENCETYPE":
                    case "OCTROIZONE":
                    case "BRANCH":
                    case "CUSTOMERSUBSEGMENT":
                    case "CUSTOMERSEGMENT":
                        query = "select distinct " + ControlName + " from PCustomer where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";

                        splitValue = ControlValue.PadLeft(15, '0');
                        break;
                }

                // Product level names, other than ITEM, are read as one comma-joined string. When
                // the control name is one of them, the query is rebuilt against Pitem, even if the
                // switch above already matched. T-SQL SUBSTRING starting at 0 with length 4000
                // returns at most 3999 characters.
                string prodText = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");

                if (prodText != "")
                {
                    // Drops the trailing comma and uppercases the list, so "Brand,SubBrand,"
                    // becomes "BRAND,SUBBRAND". Matching is then exact against the uppercase
                    // ControlName.
                    prodText = prodText.Substring(0, prodText.Length - 1).ToUpper();
                    string[] prodArr;
                    prodArr = prodText.Split(',');

                    if (Array.IndexOf(prodArr, ControlName) >= 0)
                    {
                        query = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";

                        splitValue = ControlValue.PadLeft(15, '0');
                    }
                }

                // Area level names are checked next. A match replaces any query set above with a
                // lookup on arealevelmaster, so area levels take precedence when a name appears in
                // both lists.
                string areaText = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM arealevelsequence where levelname <> 'AREA' FOR XML PATH('')),0,4000)");

                if (areaText != "")
                {
                    areaText = areaText.Substring(0, areaText.Length - 1).ToUpper();
                    string[] areaArr;
                    areaArr = areaText.Split(',');

                    if (Array.IndexOf(areaArr, ControlName) >= 0)
                    {
                        query = "select distinct " + ControlName + " from arealevelmaster where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";

                        splitValue = ControlValue.PadLeft(15, '0');
                    }
                }
            }

            //Check for Blank entry
            if (query.Trim() != "")
            {
                rtnValue = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query.Trim());
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportTargetMasterCSV page, FindNameById function", ex.Message);
            // Rethrowing lets ValidateFile's per-row catch record the failure as an application
            // error for that row.
            throw;
        }

        // The padded or exact id used in the lookup is placed before the found text, separated by
        // a colon; callers only check whether the result is empty.
        if (rtnValue != "")
        {
            rtnValue = splitValue + ":" + rtnValue;
        }

        return rtnValue;
    }

    /// <summary>
    /// Returns true when the text parses exactly against the given custom pattern. Any exception,
    /// including one from null or empty input, gives false.
    /// </summary>
    public bool ValidateDate(string date, string format)
    {
        try
        {
            DateTimeFormatInfo dateFormatInfo = new System.Globalization.DateTimeFormatInfo();
            // Setting ShortDatePattern lets the standard "d" specifier below expand to the
            // caller's pattern. A new DateTimeFormatInfo uses invariant-culture English month
            // abbreviations such as "Jan", whatever the server's culture.
            dateFormatInfo.ShortDatePattern = format;
            // ParseExact throws FormatException on a mismatch, which the catch turns into false.
            // For example, "5-Jan-2024" returns true and "5/1/2024" returns false.
            var dateFinal = DateTime.ParseExact(date, "d", dateFormatInfo);
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true if the text parses as an int or, failing that, as a double. "12" and "12.5"
    /// pass; "" and "abc" fail.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool isValidType = false;

        int numInt;
        isValidType = int.TryParse(NDays, out numInt);

        if (!isValidType)
        {
            double numDouble;
            // Parsing follows the server's current culture, so which character counts as the
            // decimal separator depends on that setting; exponent forms such as "1e3" also pass.
            isValidType = double.TryParse(NDays, out numDouble);
        }
        return isValidType;
    }
    #endregion
}

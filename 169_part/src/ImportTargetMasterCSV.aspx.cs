/*
 * Turns an uploaded CSV into target records in three steps that must run in order: download a
 * blank template, validate an upload, then import the validated data. Validation reads the file
 * into a table of strings, normalizes the id columns, and checks every row against lookup tables
 * through FindNameById and scalar queries. Problems collect in the shared dtIssue table, which is
 * shown in the grid and appended to a log file. A valid table is kept in Session between the
 * validate and import postbacks. SaveData then writes TargetMaster, TargetDetails,
 * TargetFilterApplicability and audit rows inside one ODBC transaction, so a failure on any row
 * rolls back the whole file.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.IO;
using System.Globalization;
using System.Collections.Generic;

public partial class ImportTargetMasterCSV : System.Web.UI.Page
{
    /// <summary>
    /// Helper for scalar database lookups (ReturnScaler, GetIntID); every lookup on this page goes
    /// through it with the ConnectionString app setting.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Used only to write exception text to the application log, separately from the import log
    /// written by WriteToLog.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Expected column order of the file. ValidateFile compares headings to it by position, and
    /// ReadCSVToTable relies on fixed positions: 9 is OutputColumns, 10 EntityId, 15
    /// IncludeEntityId, 17 ExcludeEntityId.
    /// </summary>
    string csvHeading = "SrNo,TargetName,DistributionLevel,TargetOf,Classification,UOM,TargetType,IsFilterApplicable,DatePeriodType,OutputColumns,EntityId,FromDate,ToDate,Target,IncludeApplicableFor,IncludeEntityId,ExcludeApplicableFor,ExcludeEntityId";
    string errMessage = "";
    /// <summary>
    /// Issue list with the columns Action, RowNo, ColumnName and Error; it feeds dgIssueGrid and
    /// WriteToLog. It belongs to this page instance, so it lives for one request.
    /// </summary>
    DataTable dtIssue = new DataTable();
    string strDivisionIds = "";
    /// <summary>
    /// Shared SQL text. ValidateFile, SaveData and FindNameById all overwrite it, and FindNameById
    /// resets it on entry, so each caller must build its query immediately before using it.
    /// </summary>
    string query = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, postbacks included, before the button handlers, so messages from
        // an earlier click never carry over.
        lblInsertMessage.Text = "";
        lblCreateInsertMessage.Text = "";
        errInsertLbl.Text = "";
        errCreateInsertLbl.Text = "";
    }

    /// <summary>
    /// Download csv template to insert data in Target Master
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnInsertDownload_Click(object sender, EventArgs e)
    {
        string strFileUrl = string.Empty;
        string strWritePath = string.Empty;
        string strHeader = string.Empty;
        string strScript = string.Empty;

        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";

        try
        {
            // The name combines the session user name with a timestamp that uses a 12-hour hour
            // field. It is relative, so MapPath writes the file next to this page, and the same
            // relative URL is opened in the browser below.
            strFileUrl = (string)Session["UserName"] + "_TargetMasterTemplate_" + System.DateTime.Now.ToString("yyyyMMMddhhmmss") + ".csv";
            strWritePath = Server.MapPath(strFileUrl);

            // Opened with append set to false, so a file of the same name is overwritten. The
            // template holds only the heading line.
            StreamWriter sw = new StreamWriter(strWritePath, false);
            strHeader = csvHeading;

            if (strHeader.Length > 0)
            {
                sw.Write(strHeader);
                sw.Write(sw.NewLine);
            }

            sw.Close();

            //Open csv in new window
            strScript = "<script language=JavaScript>window.open('" + strFileUrl + "','TargetMasterTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script is registered under a fixed key, so it is added at most once per
            // response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }

            lblCreateInsertMessage.Text = "Target Master Insert template downloded succesfully.";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportTargetMasterCSV.aspx.cs :btnInsertDownload_Click()", ex.ToString());
            errCreateInsertLbl.Text = "Error while creating Customer Master Insert template";
        }
    }

    /// <summary>
    /// Validate file which is to be uploaded
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnValidateInsertCSV_Click(object sender, EventArgs e)
    {
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();

        try
        {
            // With no file chosen nothing happens, and the labels stay empty as cleared above.
            if (fupImportCSV.PostedFile.FileName != "")
            {
                string fileName = Guid.NewGuid().ToString("N") + ".csv";
                // The file is stored under a generated name, so each upload gets its own file in
                // ManualExcelSheet.
                string path = Server.MapPath("ManualExcelSheet") + "\\" + fileName;

                // To save file in specified path before opening it.
                fupImportCSV.PostedFile.SaveAs(path);

                // Reads the copy saved just above. If ReadCSVToTable fails it returns null, and
                // ValidateFile then reports an application error instead of throwing.
                DataTable dtData = ReadCSVToTable(Server.MapPath("ManualExcelSheet"), fileName, "*");

                // ValidateFile also fills and binds dgIssueGrid when it finds problems, so the
                // grid shows the details behind the message set below.
                bool isValidFile = ValidateFile(dtData);

                if (isValidFile)
                {
                    // Storing data in session to use while saving data
                    Session["dtCSVData"] = dtData;
                    // Both session values are read by btnImportInsertCSV_Click on a later
                    // postback. The table stored is the normalized one, with padded ids and
                    // comma-joined lists.
                    Session["isValidFile"] = isValidFile;

                    // This is the only place the import button is enabled; the import handler
                    // disables it again when it finishes.
                    btnImportInsertCSV.Enabled = true;

                    lblInsertMessage.Text = "CSV File is valid file.";
                    errInsertLbl.Text = "";
                }
                else
                {
                    // The session values from an earlier valid upload are not cleared here, but
                    // the button stays disabled until another file validates.
                    btnImportInsertCSV.Enabled = false;

                    errInsertLbl.Text = "CSV File is Not valid,The Details error are listed below.";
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
    }

    /// <summary>
    /// Save File after validation.
    /// </summary>
    protected void btnImportInsertCSV_Click(object sender, EventArgs e)
    {
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";
        // Getting from Session
        bool isValid = false;
        DataTable dtCSVData = null;

        try
        {
            #region Get values from session

            // Either value may be missing, for example after the session expires or if the page
            // was never validated. In that case isValid stays false and the click does nothing
            // visible.
            if (Session["isValidFile"] != null)
            {
                isValid = (bool)Session["isValidFile"];
            }

            if (Session["dtCSVData"] != null)
            {
                dtCSVData = (DataTable)Session["dtCSVData"];
            }

            #endregion Get values from session

            // Only the flag is checked. When the flag is true the table was stored in the same
            // step, so dtCSVData is not null here.
            if (isValid)
            {
                // SaveData returns false when it rolls back, and it binds the error into the grid
                // itself.
                bool saveData = SaveData(dtCSVData);

                if (saveData)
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
            // Clearing the session in all cases means one validated file can be imported only
            // once; importing again requires validating again.
            Session["isValidFile"] = null;
            Session["dtCSVData"] = null;
            btnImportInsertCSV.Enabled = false;
        }
    }

    /// <summary>
    /// Read csv file into a table of string columns and normalize the id columns
    /// </summary>
    /// <param name="path"></param>
    /// <param name="fileName"></param>
    /// <param name="columnName"></param>
    /// <returns></returns>
    private DataTable ReadCSVToTable(string path, string fileName, string columnName)
    {
        DataTable dtResult = null;
        DataTable dtTyped = new DataTable();
        string cellValue = string.Empty;
        string joinedValue = string.Empty;

        try
        {
            DataTable dtRaw = new DataTable();
            string line = null;
            int lineCount = 0;
            int i, j;

            // Opens the file saved by the validate handler.
            using (StreamReader reader = File.OpenText(path + "\\" + fileName))
            {
                while ((line = reader.ReadLine()) != null)
                {
                    // The line is split on every comma, and quote characters get no special
                    // treatment at this point. They are stripped from each cell later, so a quoted
                    // value that contains a comma becomes two cells.
                    string[] values = line.Split(new string[] { "," }, StringSplitOptions.None);

                    if (values.Length > 0)
                    {
                        // An empty line still yields one empty value, so it becomes a data row
                        // with a blank first cell.
                        if (lineCount == 0)
                        {
                            // First line holds the column headings
                            foreach (string heading in values)
                            {
                                dtRaw.Columns.Add(heading);
                                // lineCount counts headings rather than lines, but any non-zero
                                // value is enough to send later lines to the else branch.
                                lineCount++;
                            }
                        }
                        else
                        {
                            DataRow drRaw = dtRaw.NewRow();
                            // Setting ItemArray with more values than there are headings throws;
                            // the catch below then returns null. Fewer values leave the remaining
                            // cells empty.
                            drRaw.ItemArray = values;
                            dtRaw.Rows.Add(drRaw);
                        }
                    }
                }
            }

            // Rebuilds the table with the same headings but explicit string columns, so the
            // normalized values below can be stored.
            for (i = 0; i < dtRaw.Columns.Count; i++)
            {
                dtTyped.Columns.Add(dtRaw.Columns[i].ColumnName, typeof(string));
            }

            for (i = 0; i < dtRaw.Rows.Count; i++)
            {
                DataRow drTyped = dtTyped.NewRow();

                for (j = 0; j < dtRaw.Columns.Count; j++)
                {
                    // Each cell is trimmed and has every double quote removed before the
                    // position-based rules below are applied.
                    cellValue = dtRaw.Rows[i][j].ToString().Trim().Replace("\"", "");

                    // The EntityId is left-padded with zeros to 15 characters to match stored ids,
                    // for example "123" becomes "000000000000123". An empty cell is kept empty.
                    if (cellValue != "" && j == 10)
                    {
                        // EntityId
                        drTyped[j] = cellValue.PadLeft(15, '0');
                    }
                    else if (cellValue != "" && j == 9)
                    {
                        // OutputColumns are separated by '|' in the file
                        joinedValue = "";
                        // Pipes become commas, so "A|B|C" is stored as "A,B,C"; ValidateFile and
                        // SaveData then split on commas.
                        foreach (string part in cellValue.Split(new string[] { "|" }, StringSplitOptions.None))
                        {
                            // Emptiness of the text built so far decides whether a comma is
                            // needed, so an empty first part is dropped: "|B" becomes "B".
                            if (joinedValue == "")
                            {
                                joinedValue = part ?? "";
                            }
                            else
                            {
                                joinedValue = joinedValue + "," + part;
                            }
                        }
                        drTyped[j] = joinedValue;
                    }
                    else if (cellValue != "" && (j == 15 || j == 17))
                    {
                        // IncludeEntityId and ExcludeEntityId are separated by '|' in the file
                        joinedValue = "";
                        // Each id is padded and single-quoted, so "12|34" becomes
                        // "'000000000000012','000000000000034'". ValidateFile strips the quotes
                        // again before looking the ids up.
                        foreach (string part in cellValue.Split(new string[] { "|" }, StringSplitOptions.None))
                        {
                            if (joinedValue == "")
                            {
                                joinedValue = "'" + part.PadLeft(15, '0') + "'";
                            }
                            else
                            {
                                joinedValue = joinedValue + ",'" + part.PadLeft(15, '0') + "'";
                            }
                        }
                        drTyped[j] = joinedValue;
                    }
                    else
                    {
                        // All other cells are stored as cleaned, with no padding or conversion.
                        drTyped[j] = cellValue;
                    }
                }

                dtTyped.Rows.Add(drTyped);
            }

            // The result is only set once every row has been converted, so any failure returns
            // null rather than a partial table.
            dtResult = dtTyped;
        }
        catch (Exception ex)
        {
            // The exception is only logged and null is returned; the caller sees no message from
            // here.
            exp.WriteToLog("ImportTargetMasterCSV.aspx.cs :ReadCSVToTable()", ex.ToString());
        }

        return dtResult;
    }

    /// <summary>
    /// Validate header and every row of the file, errors are listed in grid and log file
    /// </summary>
    /// <param name="dtData"></param>
    /// <returns></returns>
    public bool ValidateFile(DataTable dtData)
    {
        bool isValid = true;
        bool isValidDate = true;
        bool isNumeric = false;
        List<string> srNoList = new List<string>();
        string duplicateRow = "";
        string result = "";
        string name = "";
        string outputColumns = "";
        int i, j;

        // Columns are added at the start of each call; this method runs once per validate postback
        // on a fresh page instance.
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        // The header loop indexes this array by file column position. A file with more than 18
        // columns therefore runs past its end, and the outer catch reports that as an application
        // error.
        string[] headings = csvHeading.Split(',');

        try
        {
            #region Header check
            // Headings are compared position by position after trimming, so the right names in the
            // wrong order still count as a mismatch.
            for (i = 0; i < dtData.Columns.Count; i++)
            {
                if (dtData.Columns[i].ColumnName.Trim() != headings[i].ToString().Trim())
                {
                    isValid = false;
                    dtIssue.Rows.Add("Insert", "Header", dtData.Columns[i].ColumnName, "Header Mismatch");
                }
            }
            #endregion Header check

            DataView dataview = new DataView(dtData);
            // The setting value is placed unchanged inside the IN list of the OutputColumns query
            // below, so it must already be in SQL list form.
            outputColumns = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'TargetOutputColumns'");

            #region Row check
            for (i = 0; i < dtData.Rows.Count; i++)
            {
                // A per-row try means a failure in one row, such as an exception rethrown by
                // FindNameById, is recorded while the remaining rows are still checked. Such a row
                // does not clear isValid itself; the issue count check at the end does.
                try
                {
                    // RowNo is the data row index plus one, so the first line after the header is
                    // row 1. Only the exact strings "1", "2" and "3" pass.
                    if (dtData.Rows[i][2].ToString().Trim() != "1" && dtData.Rows[i][2].ToString().Trim() != "2" && dtData.Rows[i][2].ToString().Trim() != "3")
                    {
                        isValid = false;
                        dtIssue.Rows.Add("Import", i + 1, "DistributionLevel", "Incorrect Value(value should be 0,1 or 2)");
                    }

                    if (dtData.Rows[i][3].ToString().Trim() != "1" && dtData.Rows[i][3].ToString().Trim() != "2" && dtData.Rows[i][3].ToString().Trim() != "3")
                    {
                        isValid = false;
                        dtIssue.Rows.Add("Import", i + 1, "TargetOf", "Incorrect Value(value should be 0,1 or 2)");
                    }

                    // The Classification value also serves as the control name when the EntityId
                    // is looked up further below.
                    if (dtData.Rows[i][4].ToString().Trim() == "")
                    {
                        isValid = false;
                        dtIssue.Rows.Add("Import", i + 1, "Classification", "Blank Value");
                    }
                    else
                    {
                        // SqlText doubles any single quotes before the value goes inside the
                        // quoted literal. An empty scalar result is treated as not found.
                        query = "select controlid from TargetClassification where controlid ='" + SqlText(dtData.Rows[i][4].ToString().Trim()) + "'";
                        result = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query.Trim());
                        if (result == "")
                        {
                            dtIssue.Rows.Add("Import", i + 1, "Classification", "Classification with ControlID=" + dtData.Rows[i][4].ToString().Trim() + " not present in TargetClassification table.");
                            isValid = false;
                        }
                    }

                    // FindNameById returns "id:name" when found and an empty string otherwise;
                    // only emptiness is checked here.
                    name = FindNameById("UOM", dtData.Rows[i][5].ToString().Trim());
                    if (name == "")
                    {
                        dtIssue.Rows.Add("Import", i + 1, "UOM", "UOM with ID=" + dtData.Rows[i][5].ToString().Trim() + " not present in UOMMaster table.");
                        isValid = false;
                    }

                    // The file carries the TargetType name. SaveData later repeats this lookup to
                    // store the matching id.
                    query = "select id from SubgroupMaster WHERE GROUPID='TARGETTYPE' and name ='" + SqlText(dtData.Rows[i][6].ToString().Trim()) + "'";
                    result = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query.Trim());
                    if (result == "")
                    {
                        isValid = false;
                        dtIssue.Rows.Add("Import", i + 1, "TargetType", "Incorrect Value(value must be Subgroupmaster TargetType)");
                    }

                    // The comparison ignores case, so "true", "True" and "TRUE" all pass.
                    if (dtData.Rows[i][7].ToString().Trim().ToUpper() != "TRUE" && dtData.Rows[i][7].ToString().Trim().ToUpper() != "FALSE")
                    {
                        isValid = false;
                        dtIssue.Rows.Add("Import", i + 1, "IsFilterApplicable", "Incorrect Value(value should be True or Flase)");
                    }

                    // The SrNo check only runs when the period type is 1. With type 0, several
                    // rows may share one SrNo, which is how one master gets several detail rows.
                    if (dtData.Rows[i][8].ToString().Trim() != "0" && dtData.Rows[i][8].ToString().Trim() != "1")
                    {
                        isValid = false;
                        dtIssue.Rows.Add("Import", i + 1, "DatePeriodType", "Incorrect Value(value should be 0 or 1)");
                    }
                    else if (dtData.Rows[i][8].ToString().Trim() == "1")
                    {
                        // The filter compares SrNo as text. If two rows share SrNo "5" and
                        // DatePeriodType 1, both are reported, each at its own row number.
                        DataRow[] drSameSrNo = dtData.Select("SrNo = '" + dtData.Rows[i][0].ToString().Trim() + "'");
                        if (drSameSrNo.Length > 1)
                        {
                            isValid = false;
                            dtIssue.Rows.Add("Import", i + 1, "DatePeriodType", "Define Period Type must have single entry.");
                        }
                    }

                    if (dtData.Rows[i][9].ToString().Trim() == "")
                    {
                        isValid = false;
                        dtIssue.Rows.Add("Import", i + 1, "OutputColumns", "Blank Value");
                    }
                    else
                    {
                        // ReadCSVToTable has already turned the pipes into commas, so each piece
                        // is checked on its own and each invalid one gets its own issue row.
                        string[] columns = dtData.Rows[i][9].ToString().Trim().Split(new string[] { "," }, StringSplitOptions.None);
                        foreach (string column in columns)
                        {
                            // A column must exist in REPORTCONTROLMASTER and also appear in the
                            // configured TargetOutputColumns list.
                            query = "select controlid from REPORTCONTROLMASTER where controlid in(" + outputColumns + ") and controlid ='" + SqlText(column) + "'";
                            result = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query.Trim());
                            if (result == "")
                            {
                                isValid = false;
                                dtIssue.Rows.Add("Import", i + 1, "OutputColumns", "Invalid Output Column " + column);
                            }
                        }
                    }

                    if (dtData.Rows[i][10].ToString().Trim() == "")
                    {
                        isValid = false;
                        dtIssue.Rows.Add("Import", i + 1, "EntityId", "Blank Value");
                    }
                    else
                    {
                        // The row's Classification picks which lookup FindNameById performs. An
                        // unrecognized classification builds no query and so also reports the
                        // EntityId as invalid.
                        name = FindNameById(dtData.Rows[i][4].ToString().Trim(), dtData.Rows[i][10].ToString().Trim());
                        if (name == "")
                        {
                            dtIssue.Rows.Add("Import", i + 1, "EntityId", "Invalid " + dtData.Rows[i][4].ToString().Trim() + " with ID=" + dtData.Rows[i][10].ToString().Trim() + ".");
                            isValid = false;
                        }
                    }

                    // ValidateDate parses with the pattern d-MMM-yyyy and English month
                    // abbreviations, so "5-Jan-2024" passes and "2024-01-05" fails.
                    isValidDate = ValidateDate(dtData.Rows[i][11].ToString().Trim(), "d-MMM-yyyy");
                    if (!isValidDate)
                    {
                        isValid = false;
                        dtIssue.Rows.Add("Import", i + 1, "FromDate", "Invalid Date, Enter date in 'dd-MMM-yyyy' format");
                    }

                    isValidDate = ValidateDate(dtData.Rows[i][12].ToString().Trim(), "d-MMM-yyyy");
                    if (!isValidDate)
                    {
                        isValid = false;
                        dtIssue.Rows.Add("Import", i + 1, "ToDate", "Invalid Date, Enter date in 'dd-MMM-yyyy' format");
                    }

                    // Integers and decimals both pass, for example "12.5"; a blank Target fails.
                    isNumeric = IsNumeric(dtData.Rows[i][13].ToString().Trim());
                    if (!isNumeric)
                    {
                        isValid = false;
                        dtIssue.Rows.Add("Import", i + 1, "Target", "Invalid Target, Numeric value expected.");
                    }

                    // Include data is optional; it is checked only when IncludeApplicableFor is
                    // given, and the entity list must then be present and valid.
                    if (dtData.Rows[i][14].ToString().Trim() != "")
                    {
                        query = "select controlid from REPORTCONTROLMASTER where controlid ='" + SqlText(dtData.Rows[i][14].ToString().Trim()) + "' and  isCriteria='1'";
                        result = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query.Trim());
                        if (result == "")
                        {
                            isValid = false;
                            dtIssue.Rows.Add("Import", i + 1, "IncludeApplicableFor", "Invalid IncludeApplicableFor controlid " + dtData.Rows[i][14].ToString().Trim());
                        }
                        else if (dtData.Rows[i][15].ToString().Trim() == "")
                        {
                            isValid = false;
                            dtIssue.Rows.Add("Import", i + 1, "IncludeEntityId", "Blank Value");
                        }
                        else
                        {
                            // The list arrives as quoted padded ids joined by commas, for example
                            // "'000000000000012','000000000000034'".
                            string[] entityIds = dtData.Rows[i][15].ToString().Trim().Split(new string[] { "," }, StringSplitOptions.None);
                            foreach (string entityId in entityIds)
                            {
                                // The quotes are removed so the id matches the lookup, while the
                                // issue text keeps the quoted form.
                                name = FindNameById(dtData.Rows[i][14].ToString().Trim(), entityId.Replace("'", ""));
                                if (name == "")
                                {
                                    dtIssue.Rows.Add("Import", i + 1, "IncludeEntityId", "Invalid " + dtData.Rows[i][14].ToString().Trim() + " with ID=" + entityId + ".");
                                    isValid = false;
                                }
                            }
                        }
                    }

                    // The same rules as the include block, applied to ExcludeApplicableFor and
                    // ExcludeEntityId.
                    if (dtData.Rows[i][16].ToString().Trim() != "")
                    {
                        query = "select controlid from REPORTCONTROLMASTER where controlid ='" + SqlText(dtData.Rows[i][16].ToString().Trim()) + "' and  isCriteria='1'";
                        result = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query.Trim());
                        if (result == "")
                        {
                            isValid = false;
                            dtIssue.Rows.Add("Import", i + 1, "ExcludeApplicableFor", "Invalid ExcludeApplicableFor controlid " + dtData.Rows[i][16].ToString().Trim());
                        }
                        else if (dtData.Rows[i][17].ToString().Trim() == "")
                        {
                            isValid = false;
                            dtIssue.Rows.Add("Import", i + 1, "ExcludeEntityId", "Blank Value");
                        }
                        else
                        {
                            string[] entityIds = dtData.Rows[i][17].ToString().Trim().Split(new string[] { "," }, StringSplitOptions.None);
                            foreach (string entityId in entityIds)
                            {
                                name = FindNameById(dtData.Rows[i][16].ToString().Trim(), entityId.Replace("'", ""));
                                if (name == "")
                                {
                                    dtIssue.Rows.Add("Import", i + 1, "ExcludeEntityId", "Invalid " + dtData.Rows[i][16].ToString().Trim() + " with ID=" + entityId + ".");
                                    isValid = false;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The row number is left blank here; the issue only carries the exception
                    // message.
                    dtIssue.Rows.Add("Import", "", "", "Application Error : " + ex.Message);
                }
            }
            #endregion Row check

            #region Duplicate SrNo check
            // The distinct master columns give one row per SrNo as long as every row with that
            // SrNo repeats the same master values; SaveData builds the same projection.
            DataTable dtTargetMaster = dataview.ToTable(true, "Srno", "TargetName", "DistributionLevel", "TargetOf", "Classification", "UOM", "TargetType", "IsFilterApplicable", "DatePeriodType", "OutputColumns");
            DataTable dtSrNo = dtTargetMaster.DefaultView.ToTable(true, "Srno");

            // More distinct master rows than distinct SrNos means some SrNo carries conflicting
            // master values. For example, SrNo 1 with TargetName A on one row and B on another
            // gives two master rows for one SrNo.
            if (dtTargetMaster.Rows.Count > dtSrNo.Rows.Count)
            {
                for (i = 0; i < dtTargetMaster.Rows.Count; i++)
                {
                    duplicateRow = "";
                    if (i == 0)
                    {
                        // The first occurrence of each SrNo is only recorded; every later master
                        // row with that SrNo is reported with its values joined by commas.
                        srNoList.Add(dtTargetMaster.Rows[0][0].ToString());
                    }
                    else if (srNoList.Contains(dtTargetMaster.Rows[i][0].ToString()))
                    {
                        for (j = 0; j < dtTargetMaster.Columns.Count; j++)
                        {
                            duplicateRow = duplicateRow + dtTargetMaster.Rows[i][j].ToString() + ",";
                        }
                        // These issues do not clear isValid directly; the count check below makes
                        // them fail the file.
                        dtIssue.Rows.Add("Import", "", "SrNo", "Duplicate Serial Number in File at row -- " + duplicateRow);
                    }
                    else
                    {
                        srNoList.Add(dtTargetMaster.Rows[i][0].ToString());
                    }
                }
            }
            #endregion Duplicate SrNo check

            // Any issue row fails the file, including row-level application errors that never
            // cleared isValid.
            if (dtIssue.Rows.Count > 0)
            {
                isValid = false;
                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();
                WriteToLog(dtIssue);
            }
            else
            {
                // A valid file only gets an informational line in the log file, and the grid is
                // not bound.
                dtIssue.Rows.Add("Import", "", "", "Application Info : Valid File");
                WriteToLog(dtIssue);
            }
        }
        catch (Exception ex)
        {
            // This branch catches failures outside the row loop: a null table from ReadCSVToTable,
            // the header index running past the heading array, or the setting or duplicate-check
            // steps.
            dtIssue.Rows.Add("Import", "", "", "Application Error : " + ex.Message);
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
    /// All data saved to database after successfull validation
    /// </summary>
    /// <returns></returns>
    public bool SaveData(DataTable dtData)
    {
        bool isValid = true;
        string query = "";
        string id = "";
        string auditStr = "";
        string includeOfTable = string.Empty;
        int targetMasterId = 0;
        int i = 0, j = 0;
        string srNo = string.Empty;

        // dtIssue now collects progress and error lines for the log; the grid is bound only in the
        // catch.
        dtIssue.Rows.Clear();
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        // One connection and one command are reused for every insert, and all of them share the
        // transaction started below.
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction trn = null;
        OdbcConnection con = new OdbcConnection();
        con.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        try
        {
            // Getting distinct entries in srno column
            DataView dataview = new DataView(dtData);

            // Information saved in three tables- TargetMaster,TargetDetails and TargetFilterApplicability.
            #region Table.
            // Table contains Individual columns for single entry created when codes are added against srno.
            // Informtion is Inserted into TargetMaster and TargetDetails.
            DataTable dtTargetMaster = dataview.ToTable(true, "Srno", "TargetName", "DistributionLevel", "TargetOf", "Classification", "UOM", "TargetType", "IsFilterApplicable", "DatePeriodType", "OutputColumns");
            // Table contains Individual columns for single entry created when codes are added against srno.
            DataTable dtTargetDetails = dataview.ToTable(true, "Srno", "EntityId", "FromDate", "ToDate", "Target");
            // Table contains Individual columns for single entry created when codes are added against srno.
            DataTable dtTargetFilterApplicability = dataview.ToTable(true, "Srno", "IncludeApplicableFor", "IncludeEntityId", "ExcludeApplicableFor", "ExcludeEntityId");
            #endregion Table.

            #region To calculate TargetMasterId.
            // TargetMasterId is generated by adding 1 to the max id of TargetMaster Table
            query = "select MAX(ID) from TargetMaster";
            // This lookup runs before the connection below is opened, so it is not part of the
            // transaction. Its result only seeds the id shown in the first audit text.
            targetMasterId = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], query, false);
            dtIssue.Rows.Add("Save Data", "", "", "After calculating TargetMasterId.");
            #endregion To calculate TargetMasterId.

            #region New Data Inserted
            con.Open();
            // Every insert for the whole file, audit rows included, belongs to this one
            // transaction, so the import is all or nothing.
            trn = con.BeginTransaction(IsolationLevel.ReadUncommitted);
            cmd.Connection = con;
            cmd.Transaction = trn;

            #region Insert in TargetMaster.
            for (i = 0; i < dtTargetMaster.Rows.Count; i++)
            {
                #region Calculate TargetMasterId,Primary Key of TargetMaster Table.
                // The id in the audit text comes from this running counter. It is set from the
                // MAX(ID) lookup for the first row and from the last inserted id plus one after
                // that.
                id = targetMasterId.ToString().PadLeft(15, '0');
                //TargetMasterId is generated by adding 1 to the max id of TargetMaster Table
                #endregion Calculate TargetMasterId,Primary Key of TargetMaster Table.

                #region Get TargetTypeId.
                this.query = "select id from SubgroupMaster WHERE GROUPID='TARGETTYPE' and name ='" + SqlText(dtTargetMaster.Rows[i]["TargetType"].ToString().Trim()) + "'";

                // The TargetType name from the file is turned back into its SubgroupMaster id; the
                // same lookup passed in ValidateFile.
                string TARGETTYPE = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], this.query.Trim());
                #endregion Get TargetTypeId.

                #region Insert in TargetMaster
                // OutputColumns are stored with a trailing comma, for example "A,B" is stored as
                // "A,B,". A value that already ends with a comma is left unchanged.
                if (dtTargetMaster.Rows[i]["OutputColumns"].ToString().Trim().EndsWith(","))
                {
                    includeOfTable = dtTargetMaster.Rows[i]["OutputColumns"].ToString().Trim();
                }
                else
                {
                    includeOfTable = dtTargetMaster.Rows[i]["OutputColumns"].ToString().Trim() + ",";
                }


                // OUTPUT INSERTED.ID returns the new key, and ExecuteScalar reads it below. The
                // placeholders are positional, so the values passed to SetCommand must stay in
                // this order.
                query = "Insert Into TargetMaster(Name,DistributionLevel,TargetOf,Classification,UOM,TargetType,ItemFilterApplicable,DatePeriodType,OutputColumns,InsertDate,LastEditDate) " +
                    "output INSERTED.ID " +
                    "Values (?,?,?,?,?,?,?,?,?,getdate(),getdate())";

                SetCommand(cmd, query,
                    dtTargetMaster.Rows[i]["TargetName"].ToString().Trim(),
                    dtTargetMaster.Rows[i]["DistributionLevel"].ToString().Trim(),
                    dtTargetMaster.Rows[i]["TargetOf"].ToString().Trim(),
                    dtTargetMaster.Rows[i]["Classification"].ToString().Trim(),
                    dtTargetMaster.Rows[i]["UOM"].ToString().Trim(),
                    TARGETTYPE,
                    dtTargetMaster.Rows[i]["IsFilterApplicable"].ToString().Trim(),
                    dtTargetMaster.Rows[i]["DatePeriodType"].ToString().Trim(),
                    includeOfTable);
                // From here on targetMasterId holds the generated key, and the details, filter and
                // audit rows for this SrNo use it.
                targetMasterId = Convert.ToInt32(cmd.ExecuteScalar());

                //Audit Trail Entry in table TargetMaster
                auditStr = "Import Target Master CSV TargetMaster Entry : Inserted new record in TargetMaster with Id:" + id + ",TargetName : " + dtTargetMaster.Rows[i]["TargetName"].ToString().Trim() + ",DistributionLevel: " + dtTargetMaster.Rows[i]["DistributionLevel"].ToString().Trim() + ",TargetOf: " + dtTargetMaster.Rows[i]["TargetOf"].ToString().Trim() + ",Classification : " + dtTargetMaster.Rows[i]["Classification"].ToString().Trim() + ",UOM: " + dtTargetMaster.Rows[i]["UOM"].ToString().Trim() + " ,TargetType: " + dtTargetMaster.Rows[i]["TargetType"].ToString().Trim() + ",IsFilterApplicable: " + dtTargetMaster.Rows[i]["IsFilterApplicable"].ToString().Trim() + ",DatePeriodType: " + dtTargetMaster.Rows[i]["DatePeriodType"].ToString().Trim() + ",OutputColumns: " + dtTargetMaster.Rows[i]["OutputColumns"].ToString().Trim() + "";
                // The audit row is inserted through the same transaction, so it is rolled back
                // together with the data.
                query = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                SetCommand(cmd, query, Session.SessionID, (string)Session["UserId"], auditStr);
                cmd.ExecuteNonQuery();

                #endregion Insert in TargetMaster

                #region Insert in TargetDetails
                srNo = dtTargetMaster.Rows[i]["Srno"].ToString().Trim();

                // Because the details table is distinct, identical detail lines under one SrNo
                // produce a single TargetDetails row.
                DataRow[] drTargetDetails = dtTargetDetails.Select("SrNo = '" + srNo + "'");

                for (j = 0; j < drTargetDetails.Length; j++)
                {
                    // The insert names no columns, so the values are matched to the table's
                    // columns by position.
                    query = "Insert Into TargetDetails Values(?,?,?,?,?)";
                    SetCommand(cmd, query,
                        targetMasterId.ToString(),
                        drTargetDetails[j]["EntityId"].ToString().Trim(),
                        drTargetDetails[j]["FromDate"].ToString().Trim(),
                        drTargetDetails[j]["ToDate"].ToString().Trim(),
                        drTargetDetails[j]["Target"].ToString().Trim());
                    cmd.ExecuteNonQuery();

                    //Audit Trail Entry In TargetDetails.
                    auditStr = "Import Target Master CSV TargetDetails Entry : Inserted new record in TargetDetails with TargetId:" + targetMasterId + ",EntityId: " + drTargetDetails[j]["EntityId"].ToString().Trim() + ",FromDate: " + drTargetDetails[j]["FromDate"].ToString().Trim() + ",ToDate: " + drTargetDetails[j]["ToDate"].ToString().Trim() + ",Target: " + drTargetDetails[j]["Target"].ToString().Trim() + "";
                    query = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                    SetCommand(cmd, query, Session.SessionID, (string)Session["UserId"], auditStr);
                    cmd.ExecuteNonQuery();
                }
                #endregion Insert in TargetDetails

                #region Insert into TargetFilterApplicability.
                // Distinct filter settings for this SrNo. For example, three detail rows that all
                // carry the same include values produce one filter insert, not three.
                DataRow[] drTargetFilterApplicability = dtTargetFilterApplicability.Select("SrNo = '" + srNo + "'");

                for (j = 0; j < drTargetFilterApplicability.Length; j++)
                {
                    #region IsInclude=1
                    // One row can produce both an include row (flag '1') and an exclude row (flag
                    // '0'); each is written only when its ApplicableFor cell is not blank.
                    if (drTargetFilterApplicability[j]["IncludeApplicableFor"].ToString().Trim() != "")
                    {
                        if (drTargetFilterApplicability[j]["IncludeEntityId"].ToString().Trim().EndsWith(","))
                        {
                            includeOfTable = drTargetFilterApplicability[j]["IncludeEntityId"].ToString().Trim();
                        }
                        else
                        {
                            includeOfTable = drTargetFilterApplicability[j]["IncludeEntityId"].ToString().Trim() + ",";
                        }

                        // The entity list is stored with a trailing comma, for example
                        // "'000000000000012','000000000000034',".
                        query = "Insert Into TargetFilterApplicability Values(?,?,?,'1')";
                        SetCommand(cmd, query, targetMasterId.ToString(), drTargetFilterApplicability[j]["IncludeApplicableFor"].ToString().Trim(), includeOfTable);
                        cmd.ExecuteNonQuery();

                        //Audit Trail Entry in TargetFilterApplicability
                        auditStr = "Import Target Master CSV TargetFilterApplicability Entry : Inserted new record in TargetFilterApplicability with TargetId:" + targetMasterId + ",ApplicableFor: " + drTargetFilterApplicability[j]["IncludeApplicableFor"].ToString().Trim() + ",EntityId: " + includeOfTable + ",Include = '1'";
                        query = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                        SetCommand(cmd, query, Session.SessionID, (string)Session["UserId"], auditStr);
                        cmd.ExecuteNonQuery();
                    }
                    #endregion IsInclude=1

                    #region IsInclude=0
                    if (drTargetFilterApplicability[j]["ExcludeApplicableFor"].ToString().Trim() != "")
                    {
                        if (drTargetFilterApplicability[j]["ExcludeEntityId"].ToString().Trim().EndsWith(","))
                        {
                            includeOfTable = drTargetFilterApplicability[j]["ExcludeEntityId"].ToString().Trim();
                        }
                        else
                        {
                            includeOfTable = drTargetFilterApplicability[j]["ExcludeEntityId"].ToString().Trim() + ",";
                        }

                        query = "Insert Into TargetFilterApplicability Values(?,?,?,'0')";
                        SetCommand(cmd, query, targetMasterId.ToString(), drTargetFilterApplicability[j]["ExcludeApplicableFor"].ToString().Trim(), includeOfTable);
                        cmd.ExecuteNonQuery();

                        //Audit Trail Entry in TargetFilterApplicability
                        auditStr = "Import Target Master CSV TargetFilterApplicability Entry : Inserted new record in TargetFilterApplicability with TargetId:" + targetMasterId + ",ApplicableFor: " + drTargetFilterApplicability[j]["ExcludeApplicableFor"].ToString().Trim() + ",EntityId: " + includeOfTable + ",Include = '0'";
                        query = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                        SetCommand(cmd, query, Session.SessionID, (string)Session["UserId"], auditStr);
                        cmd.ExecuteNonQuery();
                    }
                    #endregion IsInclude=0
                }
                #endregion Insert into TargetFilterApplicability.

                // Prepares the counter for the id shown in the next row's audit text; the next
                // insert overwrites it with the real key.
                targetMasterId = targetMasterId + 1;
            }
            #endregion Insert in TargetMaster

            // Nothing in the try sets isValid to false, so reaching this point commits.
            if (isValid)
            {
                trn.Commit();
                dtIssue.Rows.Add("Save Data", "", "", "After saving data to TargetMaster,TargetDetails and TargetFilterApplicability.");
            }
            else
            {
                if (trn != null)
                    trn.Rollback();
            }
            #endregion New Data Inserted

        # region catch
        }
        catch (Exception ex)
        {
            // Rolling back undoes every insert for the file, including rows for SrNos that had
            // already succeeded.
            isValid = false;

            if (trn != null)
                trn.Rollback();

            // srNo holds the SrNo most recently assigned in the loop, and the failing query text
            // goes to the application log below.
            dtIssue.Rows.Add("Save Data", "", "", "Application Error : " + ex.Message + ". At SrNo:" + srNo + " .");
            dgIssueGrid.DataSource = dtIssue;
            dgIssueGrid.DataBind();

            exp.WriteToLog("ImportTargetMasterCSV page, SaveData", ex.Message);
            exp.WriteToLog("ImportTargetMasterCSV page, SaveData", query);
        }
        #endregion catch
        finally
        {
            // The connection is closed on both success and failure, after the commit or rollback.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            // The progress and error lines are always appended to the import log file.
            if (dtIssue.Rows.Count > 0)
            {
                WriteToLog(dtIssue);
            }
        }
        return isValid;
    }

    /// <summary>
    /// Set command text and its values, in the order of the '?' placeholders
    /// </summary>
    /// <param name="cmd"></param>
    /// <param name="commandText"></param>
    /// <param name="values"></param>
    private void SetCommand(OdbcCommand cmd, string commandText, params string[] values)
    {
        // The command is reused, so the text and parameters are replaced on every call.
        cmd.CommandText = commandText;
        // Without clearing, parameters from earlier statements would stay attached to the next
        // statement.
        cmd.Parameters.Clear();
        foreach (string value in values)
        {
            // ODBC binds by position, so the parameter name is ignored and only order matters. A
            // null value, such as a missing Session UserId, is sent as an empty string.
            cmd.Parameters.AddWithValue("?", value ?? string.Empty);
        }
    }

    /// <summary>
    /// Escape a value to be used inside a quoted sql string
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private static string SqlText(string value)
    {
        // Doubles single quotes so the value cannot end the surrounding literal, for example
        // O'Neil becomes O''Neil. A null input gives an empty string.
        return (value ?? string.Empty).Replace("'", "''");
    }

    /// <summary>
    /// Write log file
    /// </summary>
    /// <param name="dt"></param>
    public void WriteToLog(DataTable dt)
    {
        string strFileName = "ImportTargetErrorLog.txt";
        string strTextToWrite = "";
        string strHeader = "";
        // The IMPORTPATH setting is combined with "Log\" by simple concatenation, so it must end
        // with a path separator.
        string importPath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='IMPORTPATH'");     // To get the table specified in the id column within given connection    
        importPath = importPath + "Log\\";
        string fileName = importPath + strFileName;

        // The heading line is written only when the log file is created; later writes append below
        // it.
        if (!File.Exists(fileName))
        {
            strHeader = "Action,Row No,Column Name,Error";
        }

        // Append mode: each call adds one block made of a timestamp line, the issue rows and a
        // blank separator line.
        StreamWriter sw = new StreamWriter(fileName, true);

        if (strHeader != "")
        {
            sw.Write(strHeader);
            sw.Write(sw.NewLine);
        }

        sw.Write(System.DateTime.Now.ToString());
        sw.Write(sw.NewLine);

        int i;

        for (i = 0; i < dt.Rows.Count; i++)
        {
            strTextToWrite = string.Empty;
            // Each of the four issue columns is trimmed and wrapped in double quotes to form a CSV
            // line.
            strTextToWrite = "\"" + dt.Rows[i][0].ToString().Trim() + "\",\"" + dt.Rows[i][1].ToString().Trim() + "\",\"" + dt.Rows[i][2].ToString().Trim() + "\",\"" + dt.Rows[i][3].ToString().Trim() + "\"";
            sw.Write(strTextToWrite);
            sw.Write(sw.NewLine);
        }
        sw.Write(sw.NewLine);
        sw.Close();
    }

    /// <summary>
    /// Finding Name by Id 
    /// </summary>
    /// <param name="ControlName"></param>
    /// <param name="ControlValue"></param>
    /// <returns></returns>
    private string FindNameById(string ControlName, string ControlValue)
    {
        string returnValue = string.Empty;
        string retId = string.Empty;
        try
        {
            // Clears the shared query so that a control name matching no branch leaves it empty
            // and returns an empty result.
            query = string.Empty;

            if (ControlName == "AREA")
            {
                // Most branches pad the value to 15 digits and query by id. The padded id is also
                // kept in retId, so "12" returns "000000000000012:<name>".
                query = "select name from subgroupmaster where Id ='" + SqlText(ControlValue.PadLeft(15, '0')) + "' and GroupId='AREA'";
                retId = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTAREA")
            {
                query = "select distinct Area from pdistributor where AreaId ='" + SqlText(ControlValue.PadLeft(15, '0')) + "'";
                retId = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "CUSTAREA")
            {
                query = "select distinct Area from pcustomer where AreaId ='" + SqlText(ControlValue.PadLeft(15, '0')) + "'";
                retId = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "CUSTBRANCH")
            {
                query = "select distinct Branch from pcustomer where BranchId ='" + SqlText(ControlValue.PadLeft(15, '0')) + "'";
                retId = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "FIRMNAME")
            {
                query = "select distinct FIRMNAME from pcustomer where GroupFirmId ='" + SqlText(ControlValue.PadLeft(15, '0')) + "'";
                retId = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "PARTY")
            {
                query = "select distinct PARTY from pcustomer where CustomerId ='" + SqlText(ControlValue.PadLeft(15, '0')) + "'";
                retId = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTBRANCH")
            {
                query = "select distinct Branch from pdistributor where BranchId ='" + SqlText(ControlValue.PadLeft(15, '0')) + "'";
                retId = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTRIBUTOR" || ControlName == "DEFAULTDISTRIBUTOR")
            {
                query = "select distributor from pdistributor where DistributorId ='" + SqlText(ControlValue.PadLeft(15, '0')) + "'";
                retId = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DEALERCODE")
            {
                // Code-like values such as ERP codes, aliases, UOM, surgeon, route, year and month
                // are matched exactly as given, without padding.
                query = "select ERPCode from pdistributor where ERPCode ='" + SqlText(ControlValue) + "'";
                retId = ControlValue;
            }
            else if (ControlName == "DISTRIBUTORGROUP")
            {
                query = "select distinct DistributorGroup from pdistributor where DistributorId ='" + SqlText(ControlValue.PadLeft(15, '0')) + "'";
                retId = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "ITEM")
            {
                query = "select item from pitem where ItemId ='" + SqlText(ControlValue.PadLeft(15, '0')) + "'";
                retId = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "ITEMERPCODE")
            {
                query = "select ERPCode from pitem where ERPCode ='" + SqlText(ControlValue) + "'";
                retId = ControlValue;
            }
            else if (ControlName == "ITEMALIAS")
            {
                query = "select ItemAlias from pitem where ItemAlias ='" + SqlText(ControlValue) + "'";
                retId = ControlValue;
            }
            else if (ControlName == "UOM")
            {
                // This is the branch ValidateFile uses directly for the UOM column.
                query = "select UOMDescription from UOMMaster where Id ='" + SqlText(ControlValue) + "'";
                retId = ControlValue;
            }
            else if (ControlName == "MANAGER")
            {
                // The salesman ids compared here are the 15 characters starting at position 17 of
                // PARENTIDLIST.
                query = "select Name from usermaster where id in(select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15)='" + SqlText(ControlValue.PadLeft(15, '0')) + "')";
                retId = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "SALESMAN")
            {
                query = "select Name from Puser where userid ='" + SqlText(ControlValue.PadLeft(15, '0')) + "'";
                retId = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "SURGEON")
            {
                query = "select distinct SurgeonName from SURGEONMASTER where Id ='" + SqlText(ControlValue) + "'";
                retId = ControlValue;
            }
            else if (ControlName == "ROUTE")
            {
                query = "select distinct RouteName from pcustomer where RouteId ='" + SqlText(ControlValue) + "'";
                retId = ControlValue;
            }
            else if (ControlName == "YEAR")
            {
                query = "select distinct [year] from pdate where year ='" + SqlText(ControlValue) + "'";
                retId = ControlValue;
            }
            else if (ControlName == "MONTH")
            {
                query = "select distinct [MonthName] from pdate where  [month] ='" + SqlText(ControlValue) + "'";
                retId = ControlValue;
            }
            else if (ControlName == "DAY")
            {
                // Days are padded to two digits, so "7" is looked up as "07".
                query = "select distinct [day] from pdate where [day] ='" + SqlText(ControlValue.PadLeft(2, '0')) + "'";
                retId = ControlValue.PadLeft(2, '0');
            }
            else
            {
                // The control name becomes both the selected column and the id column name, for
                // example BRAND queries Pitem column BRAND where BRANDId matches. It is
                // concatenated only after matching one of these fixed names.
                if (ControlName == "FLAVOUR" || ControlName == "ITEMGROUP" || ControlName == "BRAND" || ControlName == "ITEMTYPE" || ControlName == "ITEMCLASS" || ControlName == "ITEMSIZE" || ControlName == "DIVISION")
                {
                    query = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + SqlText(ControlValue.PadLeft(15, '0')) + "'";
                    retId = ControlValue.PadLeft(15, '0');

                }

                if (ControlName == "CUSTOMERCLASS" || ControlName == "CUSTOMERCLASS2" || ControlName == "CUSTOMERGROUP" || ControlName == "LICENCETYPE" || ControlName == "OCTROIZONE" || ControlName == "BRANCH" || ControlName == "CUSTOMERSUBSEGMENT" || ControlName == "CUSTOMERSEGMENT")
                {
                    query = "select distinct " + ControlName + " from PCustomer where " + ControlName + "Id ='" + SqlText(ControlValue.PadLeft(15, '0')) + "'";
                    retId = ControlValue.PadLeft(15, '0');

                }

                // The level checks below run for every name that reaches this else branch, even
                // one already matched above. Any name they find overwrites the query, so the last
                // match wins.
                string existProductLevelSeq = string.Empty, existAreaLevelSeq = string.Empty;

                // FOR XML PATH joins the level names as "A,B,C," in a single value. Two database
                // calls are made per lookup that reaches this branch.
                existProductLevelSeq = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
                if (existProductLevelSeq != "")
                {
                    // Removes the trailing comma and uppercases the list, so the exact match below
                    // is effectively case-insensitive only for uppercase control names.
                    existProductLevelSeq = existProductLevelSeq.Substring(0, existProductLevelSeq.Length - 1).ToUpper();
                    string[] s = existProductLevelSeq.Split(',');
                    // Only a whole-name match counts, so a name that is merely part of a level
                    // name does not match.
                    int sloc = Array.IndexOf(s, ControlName);
                    if (sloc >= 0)
                    {
                        query = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + SqlText(ControlValue.PadLeft(15, '0')) + "'";
                        retId = ControlValue.PadLeft(15, '0');
                    }
                }

                // The same approach for area levels, but the query goes to arealevelmaster.
                existAreaLevelSeq = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM arealevelsequence where levelname <> 'AREA' FOR XML PATH('')),0,4000)");
                if (existAreaLevelSeq != "")
                {
                    existAreaLevelSeq = existAreaLevelSeq.Substring(0, existAreaLevelSeq.Length - 1).ToUpper();
                    string[] s = existAreaLevelSeq.Split(',');
                    int sloc = Array.IndexOf(s, ControlName);
                    if (sloc >= 0)
                    {
                        query = "select distinct " + ControlName + " from arealevelmaster where " + ControlName + "Id ='" + SqlText(ControlValue.PadLeft(15, '0')) + "'";
                        retId = ControlValue.PadLeft(15, '0');
                    }
                }
            }
            // When no branch produced a query, no database call is made and the result stays
            // empty.
            if (query.Trim() != "")
            {
                returnValue = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query.Trim());
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportTargetMasterCSV page, FindNameById function", ex.Message);
            // Rethrown after logging, so ValidateFile's per-row catch records it as an application
            // error for that row.
            throw;
        }

        // Found names come back as "paddedId:name". Callers only test for emptiness, so the name
        // part is not used.
        if (returnValue != "")
        {
            returnValue = retId + ":" + returnValue;
        }

        return returnValue;
    }

    /// <summary>
    /// To validate date format.
    /// </summary>
    /// <param name="date"></param>
    /// <param name="format"></param>
    /// <returns></returns>
    public bool ValidateDate(string date, string format)
    {
        try
        {
            // A fresh DateTimeFormatInfo uses invariant English month abbreviations regardless of
            // the server culture.
            DateTimeFormatInfo dateTimeInfo = new DateTimeFormatInfo();
            dateTimeInfo.ShortDatePattern = format;
            // The "d" standard format resolves to the ShortDatePattern set above, so this parses
            // exactly with the format argument. A failed parse throws and the method returns
            // false.
            DateTime dateValue = DateTime.ParseExact(date, "d", dateTimeInfo);
        }

        catch (Exception)
        {
            return false;
        }
        return true;
    }

    private bool IsNumeric(string NDays)
    {
        bool returnValue = false;
        int ival = 0;
        // Integer parsing is tried first; anything it rejects gets a second chance as a double, so
        // "7" and "7.25" pass and "" or "abc" fail.
        returnValue = int.TryParse(NDays, out ival);
        if (!returnValue)
        {
            double ival2 = 0;
            // Double parsing uses the server's current culture for the decimal separator.
            returnValue = double.TryParse(NDays, out ival2);
        }
        return returnValue;
    }
}

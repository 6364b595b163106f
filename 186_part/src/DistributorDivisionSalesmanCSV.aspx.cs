/*
 * Lets a user download an empty CSV template and then upload a filled copy for one of two imports,
 * chosen by the rbDisDivSalesman and rbDisDivVerification radio buttons. An upload goes through
 * btnValidateCSV_Click, which saves the file under ManualExcelSheet and parses it with
 * ReadCSVToTable. It then checks the header against csvHeading or csvVerificationHeading and the
 * cells with ValidateCSVFile, and keeps an accepted table plus the radio state in ViewState. On a
 * later postback, btnInsertCSV_Click reads that table back and inserts every row inside one ODBC
 * transaction. Reset clears the messages and the error grid at the start of most actions.
 */
using System;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Data.Odbc;
using System.Configuration;


public partial class DistributorDivisionSalesmanCSV : System.Web.UI.Page
{
    /// <summary>
    /// Used in the shown code only to write caught exceptions to the log.
    /// </summary>
    Export export = new Export();
    GenClass dmGen = new GenClass();
    OdbcCommand odbcCommand = new OdbcCommand();
    DataTable dtDisDetails = new DataTable();
    OdbcConnection con;
    /// <summary>
    /// Expected header for the salesman import. The download writes it as the template's only line,
    /// and an upload must match it column for column, in this order, ignoring case. The insert maps
    /// columns by position, so the fourth CSV column goes into AutoDumpMailer.
    /// </summary>
    string csvHeading = "DistributorId,DivisionId,UserId,AutoMailDumper,AutoNewPartyMailer";
    /// <summary>
    /// Header for the verification import, used the same way. The insert reads its columns by
    /// position, 0 to 3.
    /// </summary>
    string csvVerificationHeading = "DistributorId,DivisionId,IsValidated,ValidatedFromDate";
    /// <summary>
    /// Gets one row per failed data row from ValidateCSVFile (Action, RowNo, ColumnName, Error). It
    /// is bound to dgInvalid and saved in ViewState when validation fails. ASP.NET builds a new
    /// page instance per request, so its columns are added once per validation.
    /// </summary>
    DataTable dtInValid = new DataTable();

    #region Load Event
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {

        }
    }
    #endregion

    #region Page Event

    /// <summary>
    /// Writes a header-only CSV for the selected import into the folder mapped by Server.MapPath,
    /// then registers a startup script that opens it in a new browser window. The false argument to
    /// StreamWriter overwrites any file of the same name.
    /// </summary>
    protected void btnDownloadCSV_Click(object sender, EventArgs e)
    {
        string strCSVFile = string.Empty;
        string virtualTextFileName = string.Empty;
        string strscriptstatement = string.Empty;

        // Clears earlier messages and the invalid-row grid so that only this click's result is
        // shown.
        Reset();

        try
        {
            if (rbDisDivSalesman.Checked)
            {
                // The stamp uses a month abbreviation and a 12-hour hh. The same relative name
                // serves both as the disk path through MapPath and as the URL the popup opens.
                strCSVFile = (String)(Session["UserName"]) + "_DistributorDivisionSalesmanCSV_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                virtualTextFileName = Server.MapPath(strCSVFile);

                StreamWriter writer = new StreamWriter(virtualTextFileName, false);

                strscriptstatement = csvHeading;

                if (strscriptstatement.Length > 0)
                {
                    writer.Write(strscriptstatement);
                    writer.Write(writer.NewLine);
                }
                writer.Close();

                string strscript = "<script language=JavaScript>" +
                    "window.open('" + strCSVFile + "','DistributorDivisionSalesmanCSV','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                // Only one startup script under the key clientScript is registered per response,
                // so a second registration in the same request is skipped.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strscript);
                }

                successMsg.Text = "Distributor Division Salesman CSV template downloded succesfully.";
            }
            else
            {
                // Same flow as the salesman branch, with the verification header and its own file
                // and window names.
                strCSVFile = (String)(Session["UserName"]) + "_DistributorDivisionVerificationCSV_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                virtualTextFileName = Server.MapPath(strCSVFile);

                StreamWriter writer = new StreamWriter(virtualTextFileName, false);

                strscriptstatement = csvVerificationHeading;

                if (strscriptstatement.Length > 0)
                {
                    writer.Write(strscriptstatement);
                    writer.Write(writer.NewLine);
                }
                writer.Close();

                string strscript = "<script language=JavaScript>" +
                    "window.open('" + strCSVFile + "','DistributorDivisionVerificationCSV','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strscript);
                }

                successMsg.Text = "Distributor Division Verification CSV template downlodeded successfully.";
            }
        }
        catch (Exception ex)
        {
            // A failure, such as the file not being writable, is logged and reported with a
            // message naming the selected template. If the write fails, no popup is registered,
            // because the script is added only after the file is closed.
            export.WriteToLog("DistributorDivisionSalesmanCSV.aspx.cs :btnDownloadCSV_Click()", ex.ToString());

            if (rbDisDivSalesman.Checked)
            {
                errorMsg.Text = "Error while creating Distributor Division Salesman CSV template";
            }
            else
            {
                errorMsg.Text = "Error while creating Distributor Division Verification CSV template";
            }
        }
    }

    /// <summary>
    /// Validates an uploaded CSV in two stages: the header must match the heading for the selected
    /// import, then every data row must pass ValidateCSVFile. Only a fully valid file is kept in
    /// ViewState, together with the mode, which btnInsertCSV_Click checks before inserting. Both
    /// ViewState tables are cleared first so that a failed upload does not leave an earlier valid
    /// table behind.
    /// </summary>
    protected void btnValidateCSV_Click(object sender, EventArgs e)
    {
        try
        {
            Reset();

            this.ViewState["ValidDistDivSalesmanData"] = null;
            this.ViewState["InValidDistDivSalesmanData"] = null;

            // With no file chosen, nothing more happens after the reset, and a later insert click
            // reports that a file must be selected.
            if (fupImportCSV.PostedFile.FileName != "")
            {
                bool cSVFileStatus = true;
                // A GUID name gives each upload its own copy. The copy is deleted right after
                // parsing.
                string cSVFile = Guid.NewGuid().ToString("N") + ".csv";
                string cSVPathLocal = Server.MapPath("ManualExcelSheet") + "\\" + cSVFile;
                fupImportCSV.PostedFile.SaveAs(cSVPathLocal);

                // ReadCSVToTable returns null if parsing throws, and the header checks below then
                // treat the file as invalid.
                DataTable csvTable = ReadCSVToTable(Server.MapPath("ManualExcelSheet"), cSVFile, "*");
                File.Delete(cSVPathLocal);

                if (rbDisDivSalesman.Checked)
                {
                    string[] csvTableHeader = (csvHeading.Split(','));

                    // Example: a salesman upload with header
                    // DistributorId,DivisionId,UserId,AutoMailDumper,AutoNewPartyMailer passes in
                    // any letter case. The same names in another order, or with a sixth column,
                    // fail.
                    if (csvTable != null && csvTableHeader.Length == csvTable.Columns.Count)
                    {
                        for (int i = 0; i < csvTableHeader.Length; i++)
                        {
                            if (csvTableHeader[i].ToString().ToLower() != csvTable.Columns[i].ColumnName.ToString().ToLower())
                            {
                                cSVFileStatus = false;
                            }
                        }
                    }
                    else
                    {
                        cSVFileStatus = false;
                    }
                }
                if (rbDisDivVerification.Checked)
                {
                    string[] csvTableHeader = (csvVerificationHeading.Split(','));

                    if (csvTable != null && csvTableHeader.Length == csvTable.Columns.Count)
                    {
                        for (int i = 0; i < csvTableHeader.Length; i++)
                        {
                            if (csvTableHeader[i].ToString().ToLower() != csvTable.Columns[i].ColumnName.ToString().ToLower())
                            {
                                cSVFileStatus = false;
                            }
                        }
                    }
                    else
                    {
                        cSVFileStatus = false;
                    }
                }
                if (cSVFileStatus)
                {

                    // ValidateCSVFile also fills dtInValid, which is bound to the grid only when
                    // validation fails.
                    bool validCSV = ValidateCSVFile(csvTable);

                    if (!validCSV)
                    {
                        btnInsertCSV.Enabled = false;
                        dgInvalid.DataSource = dtInValid;
                        dgInvalid.DataBind();
                        errorMsg.Text = "Invalid CSV file";
                        this.ViewState["InValidDistDivSalesmanData"] = dtInValid;
                    }
                    else
                    {
                        btnInsertCSV.Enabled = true;
                        dgInvalid.DataSource = null;
                        dgInvalid.DataBind();
                        successMsg.Text = "CSV File is valid file.";
                        errorMsg.Text = "";
                        this.ViewState["ValidDistDivSalesmanData"] = csvTable;
                        // The radio state at validation time is saved so the insert can refuse
                        // this table if the user switches import type before inserting.
                        this.ViewState["ValidDistDivSalesmanMode"] = rbDisDivSalesman.Checked;
                    }
                }
                else
                {
                    btnInsertCSV.Enabled = false;
                    errorMsg.Text = "Invalid CSV file";
                }
            }

        }
        catch (Exception ex)
        {
            // Exceptions here are only logged. The button and message state stays as it was when
            // the failure happened.
            export.WriteToLog("DistributorDivisionSalesmanCSV.aspx.cs :btnDownloadCSV_Click()", ex.ToString());
        }
    }

    #region ReadCSVToTable             // User defined method to read data from downloaded .csv file and convert into .dataaTable
    /// <summary>
    /// Splits each line on commas with no quote handling, so a field containing a comma shifts the
    /// later fields. The first line becomes the column names and each later line becomes a row.
    /// Values are then trimmed, and the first two columns are left-padded with zeros to 15
    /// characters. Returns null if anything throws, such as a line with more fields than the header
    /// or a repeated header name.
    /// </summary>
    private DataTable ReadCSVToTable(string path, string fileName, string columnName)
    {
        DataTable dtCsv = null;
        DataTable dtExcel = new DataTable();

        try
        {
            DataTable dtTemp = new DataTable();

            string line = null;

            int currRow = 0;

            using (StreamReader sr = File.OpenText(path + "\\" + fileName))
            {
                while ((line = sr.ReadLine()) != null)
                {
                    // Split returns at least one element even for an empty line, so an empty data
                    // line becomes a row with an empty first field.
                    string[] csvBoundary = line.Split(new string[] { "," }, StringSplitOptions.None);

                    if (csvBoundary.Length > 0)
                    {
                        if (currRow == 0)
                        {
                            foreach (string s in csvBoundary)
                            {
                                dtTemp.Columns.Add(s);
                                // currRow counts header columns here, not rows. Any value above
                                // zero just marks the header as read, so every later line is
                                // treated as data.
                                currRow = currRow + 1;
                            }
                        }
                        else
                        {
                            DataRow row = dtTemp.NewRow();
                            // A line with fewer fields than the header leaves the remaining cells
                            // DBNull. A line with more fields throws and ends the parse with a
                            // null result.
                            row.ItemArray = csvBoundary;
                            dtTemp.Rows.Add(row);
                        }
                    }
                }
            }

            currRow = 0;
            // Copies the schema into a table whose columns are all typed as string.
            for (currRow = 0; currRow < dtTemp.Columns.Count; currRow++)
            {
                dtExcel.Columns.Add(dtTemp.Columns[currRow].ColumnName, typeof(string));
            }

            for (currRow = 0; currRow < dtTemp.Rows.Count; currRow++)
            {
                DataRow row = dtExcel.NewRow();
                for (int i = 0; i < dtTemp.Columns.Count; i++)
                {
                    // Blank cells, including DBNull from short lines, become empty strings and are
                    // not padded, so ValidateCSVFile still sees them as blank.
                    if (dtTemp.Rows[currRow][i].ToString().Trim() != "")
                    {
                        if (i == 0 || i == 1)
                        {
                            // DistributorId and DivisionId are padded by position: "123" becomes
                            // "000000000000123", and values of 15 or more characters are
                            // unchanged.
                            row[i] = dtTemp.Rows[currRow][i].ToString().Trim().PadLeft(15, '0'); ;
                        }
                        else
                        {
                            row[i] = dtTemp.Rows[currRow][i].ToString().Trim();
                        }
                    }
                    else
                    {
                        row[i] = dtTemp.Rows[currRow][i].ToString().Trim();
                    }

                }
                dtExcel.Rows.Add(row);
            }
            dtCsv = dtExcel;

        }
        catch (Exception ex)
        {
            export.WriteToLog("ImportOpeningStockCSV.aspx.cs :ReadCSVToTable()", ex.ToString());
        }
        return dtCsv;
    }
    #endregion


    #region ValidateCSVFile            // User defined method to check columns are empty
    /// <summary>
    /// Checks each data row for blank required cells: DistributorId and DivisionId always, UserId
    /// in salesman mode and ValidatedFromDate in verification mode. Columns are matched by
    /// lower-cased name, not by position. The first blank in a row adds one dtInValid entry and
    /// breaks to the next row, so a row reports at most one error. RowNo is 1-based and counts data
    /// rows only. Returns false if any row failed.
    /// </summary>
    private bool ValidateCSVFile(DataTable dt)
    {
        // Object Created for InValid Output
        dtInValid.Columns.Add("Action");
        dtInValid.Columns.Add("RowNo");
        dtInValid.Columns.Add("ColumnName");
        dtInValid.Columns.Add("Error");

        bool validCSV = true;
        string cellData = string.Empty;

        try
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    if (dt.Columns[j].ColumnName.ToLower() == "distributorid")
                    {
                        cellData = dt.Rows[i][j].ToString();
                        if (string.IsNullOrEmpty(cellData))
                        {
                            dtInValid.Rows.Add("Insert", i + 1, dt.Columns[j].ColumnName, "Blank distributor Id");
                            validCSV = false;
                            break;
                        }
                    }
                    if (dt.Columns[j].ColumnName.ToLower() == "divisionid")
                    {
                        cellData = dt.Rows[i][j].ToString();
                        if (string.IsNullOrEmpty(cellData))
                        {
                            dtInValid.Rows.Add("Insert", i + 1, dt.Columns[j].ColumnName, "Blank division Id");
                            validCSV = false;
                            break;
                        }
                    }
                    // The mode is read from the radio buttons at call time, the same state
                    // btnValidateCSV_Click used for its header check.
                    if (rbDisDivSalesman.Checked)
                    {
                        if (dt.Columns[j].ColumnName.ToLower() == "userid")
                        {
                            cellData = dt.Rows[i][j].ToString();
                            if (string.IsNullOrEmpty(cellData))
                            {
                                dtInValid.Rows.Add("Insert", i + 1, dt.Columns[j].ColumnName, "Blank user Id");
                                validCSV = false;
                                break;
                            }
                        }
                    }
                    if (rbDisDivVerification.Checked)
                    {
                        if (dt.Columns[j].ColumnName.ToLower() == "validatedfromdate")
                        {
                            cellData = dt.Rows[i][j].ToString();

                            if (string.IsNullOrEmpty(cellData))
                            {
                                dtInValid.Rows.Add("Insert", i + 1, dt.Columns[j].ColumnName, "Blank Validated From Date ");
                                validCSV = false;
                                break;
                            }
                        }
                    }
                }
            }

        }
        catch (Exception ex)
        {
            export.WriteToLog("ImportOpeningStockCSV.aspx.cs :ValidateCSVFile()", ex.ToString());
        }

        return validCSV;
    }
    #endregion


    /// <summary>
    /// Inserts each row of the validated table with its own INSERT inside one transaction and
    /// commits only after every row succeeds; any exception rolls back the whole upload. Values are
    /// joined into the SQL text through SqlText in column order, which relies on the column order
    /// the header check enforced.
    /// </summary>
    protected void btnInsertCSV_Click(object sender, EventArgs e)
    {
        OdbcConnection con = new OdbcConnection();
        // The connection is opened only when there is data to insert, and it is closed in finally.
        con.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        DataTable dtdistData = new DataTable();
        string insertQuery = string.Empty;
        OdbcTransaction tran = null;

        try
        {
            Reset();

            dtdistData = (DataTable)this.ViewState["ValidDistDivSalesmanData"];
            // The table is dropped if no mode was saved or the radio selection now differs from
            // the one used at validation. This keeps salesman rows from being inserted as
            // verification rows, and the reverse.
            if (!(this.ViewState["ValidDistDivSalesmanMode"] is bool) || (bool)this.ViewState["ValidDistDivSalesmanMode"] != rbDisDivSalesman.Checked)
            {
                dtdistData = null;
            }

            if (dtdistData != null && dtdistData.Rows.Count > 0)
            {
                this.ViewState["InValidDistDivSalesmanData"] = null;
                con.Open();
                tran = con.BeginTransaction();

                for (int i = 0; i < dtdistData.Rows.Count; i++)
                {
                    if (rbDisDivSalesman.Checked)
                    {
                        insertQuery = "insert into DISTRIBUTORDIVISIONSALESMAN(DistributorId,DivisionId,UserId,AutoDumpMailer,AutoNewPartyMailer) values";

                        insertQuery = insertQuery + " ('" + SqlText(dtdistData.Rows[i][0]) + "','" + SqlText(dtdistData.Rows[i][1]) + "','" + SqlText(dtdistData.Rows[i][2]) + "','" + SqlText(dtdistData.Rows[i][3]) + "','" + SqlText(dtdistData.Rows[i][4]) + "')";

                        new OdbcCommand(insertQuery, con, tran).ExecuteNonQuery();

                    }

                    if (rbDisDivVerification.Checked)
                    {
                        // A blank third column (IsValidated) defaults to 1, so a row whose third
                        // field is empty is inserted with IsValidated '1'.
                        if (string.IsNullOrEmpty(dtdistData.Rows[i][2].ToString()))
                        {
                            dtdistData.Rows[i][2] = 1;
                            dtdistData.AcceptChanges();
                        }

                        insertQuery = "insert into DISTRIBUTORDIVISIONVERIFICATION(DistributorId,DivisionId,IsValidated,ValidatedFromDate) values";

                        insertQuery = insertQuery + " ('" + SqlText(dtdistData.Rows[i][0]) + "','" + SqlText(dtdistData.Rows[i][1]) + "','" + SqlText(dtdistData.Rows[i][2]) + "','" + SqlText(dtdistData.Rows[i][3]) + "')";

                        new OdbcCommand(insertQuery, con, tran).ExecuteNonQuery();
                    }
                }

                tran.Commit();
                // Clearing the saved table makes a second click report "Please select file"
                // instead of inserting the same rows again.
                this.ViewState["ValidDistDivSalesmanData"] = null;
                successMsg.Text = "Data saved successfully";
            }
            else
            {
                // With no usable valid table, the message depends on whether the last validation
                // stored invalid rows.
                DataTable dt = (DataTable)this.ViewState["InValidDistDivSalesmanData"];

                if (dt != null && dt.Rows.Count > 0)
                {
                    errorMsg.Text = "Invalid data";
                }
                else
                {
                    errorMsg.Text = "Please select file";
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("ImportOpeningStockCSV.aspx.cs :btnInsertCSV_Click()", ex.ToString());
            // Rollback runs only if BeginTransaction succeeded and the transaction still has a
            // connection. The error message is shown in either case.
            if (tran != null && tran.Connection != null)
            {
                tran.Rollback();
            }
            errorMsg.Text = "Error while saving data";
        }
        finally
        {
            con.Close();
        }
    }

    /// <summary>
    /// Converts the value to text and doubles each single quote so it stays inside the quoted SQL
    /// literal: ab'c becomes ab''c.
    /// </summary>
    private static string SqlText(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }

    /// <summary>
    /// When their button becomes checked, each radio handler copies the option's text to lblInsert
    /// and clears messages. The saved ViewState table and mode are left in place, which is why the
    /// insert compares the saved mode.
    /// </summary>
    protected void rbDisDivSalesman_CheckedChanged(object sender, EventArgs e)
    {
        if (rbDisDivSalesman.Checked)
        {
            successMsg.Text = string.Empty;
            lblInsert.Text = rbDisDivSalesman.Text;
            Reset();
        }

    }

    protected void rbDisDivVerification_CheckedChanged(object sender, EventArgs e)
    {
        if (rbDisDivVerification.Checked)
        {
            successMsg.Text = string.Empty;
            lblInsert.Text = rbDisDivVerification.Text;
            Reset();
        }

    }
    #endregion

    #region Button event

    protected void btnDownloadTemplate_Click(object sender, EventArgs e)
    {
        // hdnTemplateId records which panel is open, 1 for download and 2 for insert. The panels
        // are shown and hidden through inline display styles.
        hdnTemplateId.Value = "1";
        divControlFilter.Style.Add("display", "block");
        divDownloadTemplate.Style.Add("display", "block");
        divInsertTemplate.Style.Add("display", "none");
        Reset();
    }
    protected void btnInsertTemplate_Click(object sender, EventArgs e)
    {
        hdnTemplateId.Value = "2";
        divControlFilter.Style.Add("display", "block");
        divInsertTemplate.Style.Add("display", "block");
        divDownloadTemplate.Style.Add("display", "none");
        Reset();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Empties both message labels and rebinds the error grid to nothing, clearing its rows.
    /// </summary>
    protected void Reset()
    {
        errorMsg.Text = string.Empty;
        successMsg.Text = string.Empty;
        dgInvalid.DataSource = null;
        dgInvalid.DataBind();
    }

    #endregion
}

/*
 * Handles two kinds of distributor-division uploads, salesman links or verification rows, chosen
 * by a pair of radio buttons. Downloading a template writes a header-only CSV and opens it in a
 * pop-up. Validating saves the upload and reads it into a string table, then checks the headers
 * and the required fields. A table that passes is kept in ViewState together with the selected
 * mode. Inserting reads that table back and writes every row in one ODBC transaction, but only if
 * the radio selection still matches the mode it was validated under.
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
using System.Data.Odbc;

public partial class DistributorDivisionSalesmanCSV : System.Web.UI.Page
{
    Export export = new Export();
    GenClass dmGen = new GenClass();
    OdbcCommand odbcCommand = new OdbcCommand();
    DataTable dtDisDetails = new DataTable();
    /// <summary>
    /// Each header line is used twice: written as the template's only line, and compared
    /// case-insensitively, column by column, against an uploaded file's first line.
    /// </summary>
    string csvHeading = "DistributorId,DivisionId,UserId,AutoMailDumper,AutoNewPartyMailer";
    string csvVerificationHeading = "DistributorId,DivisionId,IsValidated,ValidatedFromDate";
    OdbcConnection con;
    /// <summary>
    /// Its columns are added in ValidateCSVFile. A new page object per request means that happens
    /// once per request, and the table is shown in dgInvalid when validation fails.
    /// </summary>
    DataTable dtInValid = new DataTable();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        { }
    }

    /// <summary>
    /// Creates the template for whichever radio is checked; anything other than the salesman option
    /// produces the verification template. A failure is logged and reported in errorMsg.
    /// </summary>
    protected void btnDownloadCSV_Click(object sender, EventArgs e)
    {
        string fileName = string.Empty;
        string path = string.Empty;
        string csvLine = string.Empty;
        string strScript = string.Empty;
        Reset();
        try
        {
            if (rbDisDivSalesman.Checked == true)
            {
                fileName = (string)Session["UserName"] + "_DistributorDivisionSalesmanCSV_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                path = Server.MapPath(fileName);
                // Opening with append false replaces any file of the same name.
                StreamWriter sw = new StreamWriter(path, false);
                csvLine = csvHeading;
                if (csvLine.Length > 0)
                {
                    sw.Write(csvLine);
                    sw.Write(sw.NewLine);
                }
                sw.Close();
                // The pop-up loads the file by its relative name, which matches because the file
                // was mapped from the page's own folder.
                strScript = "<script language=JavaScript>window.open('" + fileName + "','DistributorDivisionSalesmanCSV','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }
                successMsg.Text = "Distributor Division Salesman CSV template downloded succesfully.";
            }
            else
            {
                fileName = (string)Session["UserName"] + "_DistributorDivisionVerificationCSV_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                path = Server.MapPath(fileName);
                StreamWriter sw = new StreamWriter(path, false);
                csvLine = csvVerificationHeading;
                if (csvLine.Length > 0)
                {
                    sw.Write(csvLine);
                    sw.Write(sw.NewLine);
                }
                sw.Close();
                strScript = "<script language=JavaScript>window.open('" + fileName + "','DistributorDivisionVerificationCSV','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }
                successMsg.Text = "Distributor Division Verification CSV template downlodeded successfully.";
            }            
        }
        catch (Exception ex)
        {
            export.WriteToLog("DistributorDivisionSalesmanCSV.aspx.cs :btnDownloadCSV_Click()", ex.ToString());
            if (rbDisDivSalesman.Checked == true)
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
    /// Validation runs in three steps: header check, then blank-field check, then storing the
    /// table. Both ViewState entries are cleared first so a failed attempt cannot leave an earlier
    /// valid table for btnInsertCSV_Click.
    /// </summary>
    protected void btnValidateCSV_Click(object sender, EventArgs e)
    {
        bool valid;
        try
        {
            Reset();
            this.ViewState["ValidDistDivSalesmanData"] = null;
            this.ViewState["InValidDistDivSalesmanData"] = null;
            // An empty posted name means no file was chosen; the handler then does nothing
            // further.
            if (this.fupImportCSV.PostedFile.FileName != "")
            {
                //checking for csv fileName heading
                bool headingsCheck = true;
                string savePath = string.Empty;
                // A GUID name keeps concurrent uploads from overwriting each other in
                // ManualExcelSheet.
                string fileName = Guid.NewGuid().ToString("N") + ".csv";
                savePath = Server.MapPath("ManualExcelSheet") + "\\" + fileName;

                this.fupImportCSV.PostedFile.SaveAs(savePath);

                DataTable dtCSV = ReadCSVToTable(Server.MapPath("ManualExcelSheet"), fileName, "*");
                // The saved copy is removed right after reading; all later steps use dtCSV only.
                File.Delete(savePath);
                if (rbDisDivSalesman.Checked == true)
                {
                    string[] csvHeadingSplit = csvHeading.Split(',');
                    // Headers must match in count and in position. dtCSV is null when reading
                    // failed, which also fails the check.
                    if (dtCSV != null && csvHeadingSplit.Length == dtCSV.Columns.Count)
                    {
                        for (int i = 0; i < csvHeadingSplit.Length; i++)
                        {
                            if (csvHeadingSplit[i].ToString().ToLower() != dtCSV.Columns[i].ColumnName.ToString().ToLower())
                            {
                                headingsCheck = false;
                            }
                        }
                    }
                    else
                    {
                        headingsCheck = false;
                    }
                }
                if (rbDisDivVerification.Checked == true)
                {
                    string[] csvVerificationHeadingSplit = csvVerificationHeading.Split(',');
                    if (dtCSV != null && csvVerificationHeadingSplit.Length == dtCSV.Columns.Count)
                    {
                        for (int i = 0; i < csvVerificationHeadingSplit.Length; i++)
                        {
                            if (csvVerificationHeadingSplit[i].ToString().ToLower() != dtCSV.Columns[i].ColumnName.ToString().ToLower())
                            {
                                headingsCheck = false;
                            }
                        }
                    }
                    else
                    {
                        headingsCheck = false;
                    }
                }
                // With both radios unchecked, neither header check runs and headingsCheck stays
                // true.
                if (headingsCheck == true) // checking for headings
                {
                    //checking for csv records
                    valid = ValidateCSVFile(dtCSV);
                    if (valid == false)
                    {
                        btnInsertCSV.Enabled = false;
                        this.dgInvalid.DataSource = dtInValid;
                        this.dgInvalid.DataBind();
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
                        this.ViewState["ValidDistDivSalesmanData"] = dtCSV;
                        // Stored with the table so btnInsertCSV_Click can refuse data validated
                        // under the other template.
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
            export.WriteToLog("DistributorDivisionSalesmanCSV.aspx.cs :btnDownloadCSV_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Reads the first line as column names and each later line as a row, splitting on plain commas
    /// with no quote handling. A line with more fields than columns, or repeated header names,
    /// throws; the catch then returns null. A line with fewer fields leaves the rest empty. An
    /// empty file gives a table with no columns.
    /// </summary>
    private DataTable ReadCSVToTable(string path, string fileName, string columnName)
    {
        DataTable CSVDataTable = null;

        DataTable resultCSVDataTable = new DataTable();

        try
        {
            DataRow myConceptRow;
            DataTable myConceptTable = new DataTable();
            string line = null;
            int i = 0;

            using (StreamReader reader = File.OpenText(path + "\\" + fileName))
            {

                while ((line = reader.ReadLine()) != null)
                {
                    string[] splitData = line.Split(new string[] { "," }, StringSplitOptions.None);
                    if (splitData.Length > 0)
                    {
                        // i becomes non-zero once the header's columns are added, so only the
                        // first line defines columns.
                        if (i == 0)
                        {
                            foreach (string spltData in splitData)
                            {
                                myConceptTable.Columns.Add(spltData);
                                i++;
                            }
                        }
                        else
                        {
                            myConceptRow = myConceptTable.NewRow();
                            myConceptRow.ItemArray = splitData;
                            myConceptTable.Rows.Add(myConceptRow);
                        }
                    }
                }
            }

            //Converting All the colmn data to String

            for (int colCounter = 0; colCounter < myConceptTable.Columns.Count; colCounter++)
            {
                // A second table with every column typed string receives trimmed copies of the
                // values.
                resultCSVDataTable.Columns.Add(myConceptTable.Columns[colCounter].ColumnName, typeof(string));
            }
            for (int rowCounter = 0; rowCounter < myConceptTable.Rows.Count; rowCounter++)
            {
                DataRow myConRow = resultCSVDataTable.NewRow();
                for (int colCounter = 0; colCounter < myConceptTable.Columns.Count; colCounter++)
                {
                    if (myConceptTable.Rows[rowCounter][colCounter].ToString().Trim() != "")
                    {
                        // Non-blank values in the first two columns are left-padded with zeros to
                        // 15 characters, e.g. "42" becomes "000000000000042". Blank ones stay ""
                        // and are caught by ValidateCSVFile.
                        if (colCounter == 0 || colCounter == 1)
                        {
                            myConRow[colCounter] = myConceptTable.Rows[rowCounter][colCounter].ToString().Trim().PadLeft(15, '0');
                        }
                        else
                        {
                            myConRow[colCounter] = myConceptTable.Rows[rowCounter][colCounter].ToString().Trim();
                        }
                    }
                    else
                    {
                        myConRow[colCounter] = myConceptTable.Rows[rowCounter][colCounter].ToString().Trim();
                    }
                }
                resultCSVDataTable.Rows.Add(myConRow);
            }

            CSVDataTable = resultCSVDataTable;
        }
        catch (Exception ex)
        {
            export.WriteToLog("ImportOpeningStockCSV.aspx.cs :ReadCSVToTable()", ex.ToString());
        }
        return CSVDataTable;
    }

    /// <summary>
    /// Returns false and records one row in dtInValid for each data row with a blank required
    /// field. Columns are matched by name, and the user id and validated-from date checks depend on
    /// which radio is checked.
    /// </summary>
    private bool ValidateCSVFile(DataTable dt)
    {
        dtInValid.Columns.Add("Action");
        dtInValid.Columns.Add("RowNo");
        dtInValid.Columns.Add("ColumnName");
        dtInValid.Columns.Add("Error");
        bool valid = true;
        string columnvalue = string.Empty;
        try
        {

            for (int j = 0; j < dt.Rows.Count; j++)
            {

                for (int k = 0; k < dt.Columns.Count; k++)
                {
                    if (dt.Columns[k].ColumnName.ToLower() == "distributorid")
                    {
                        columnvalue = dt.Rows[j][k].ToString();
                        if (string.IsNullOrEmpty(columnvalue))
                        {
                            // RowNo counts data rows from 1, not counting the header line.
                            dtInValid.Rows.Add("Insert", j + 1, dt.Columns[k].ColumnName, "Blank distributor Id");
                            valid = false;
                            // break leaves the column loop, so each row reports at most its first
                            // blank required field.
                            break;
                        }
                    }

                    if (dt.Columns[k].ColumnName.ToLower() == "divisionid")
                    {
                        columnvalue = dt.Rows[j][k].ToString();
                        if (string.IsNullOrEmpty(columnvalue))
                        {
                            dtInValid.Rows.Add("Insert", j + 1, dt.Columns[k].ColumnName, "Blank division Id");
                            valid = false;
                            break;
                        }
                    }


                    if (rbDisDivSalesman.Checked == true)
                    {
                        if (dt.Columns[k].ColumnName.ToLower() == "userid")
                        {
                            columnvalue = dt.Rows[j][k].ToString();
                            if (string.IsNullOrEmpty(columnvalue))
                            {
                                dtInValid.Rows.Add("Insert", j + 1, dt.Columns[k].ColumnName, "Blank user Id");
                                valid = false;
                                break;
                            }
                        }
                    }
                    if (rbDisDivVerification.Checked == true)
                    {
                        if (dt.Columns[k].ColumnName.ToLower() == "validatedfromdate")
                        {
                            columnvalue = dt.Rows[j][k].ToString();
                            if (string.IsNullOrEmpty(columnvalue))
                            {
                                dtInValid.Rows.Add("Insert", j + 1, dt.Columns[k].ColumnName, "Blank Validated From Date ");
                                valid = false;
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
        return valid;
    }

    /// <summary>
    /// Writes every validated row inside one transaction so a failing insert rolls back the ones
    /// before it. Values are placed by column position, not by header name.
    /// </summary>
    protected void btnInsertCSV_Click(object sender, EventArgs e)
    {
        OdbcConnection conn = new OdbcConnection();
        conn.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        DataTable dtValidCSVDetails = new DataTable();
        string sqlQuery = string.Empty;
        OdbcTransaction tran = null;
        try
        {
            Reset();
            dtValidCSVDetails = (DataTable)this.ViewState["ValidDistDivSalesmanData"];
            // Discards the stored table if no mode was saved or the radio selection changed since
            // validation.
            if (!(this.ViewState["ValidDistDivSalesmanMode"] is bool) || (bool)this.ViewState["ValidDistDivSalesmanMode"] != rbDisDivSalesman.Checked)
            {
                dtValidCSVDetails = null;
            }
            if (dtValidCSVDetails != null && dtValidCSVDetails.Rows.Count > 0)
            {
                this.ViewState["InValidDistDivSalesmanData"] = null;
                conn.Open();
                tran = conn.BeginTransaction();
                for (int i = 0; i < dtValidCSVDetails.Rows.Count; i++)
                {
                    if (rbDisDivSalesman.Checked == true)
                    {
                        sqlQuery = "insert into DISTRIBUTORDIVISIONSALESMAN(DistributorId,DivisionId,UserId,AutoDumpMailer,AutoNewPartyMailer) values";
                        sqlQuery = sqlQuery + " ('" + SqlText(dtValidCSVDetails.Rows[i][0]) + "','" + SqlText(dtValidCSVDetails.Rows[i][1]) + "','" + SqlText(dtValidCSVDetails.Rows[i][2]) + "','" + SqlText(dtValidCSVDetails.Rows[i][3]) + "','" + SqlText(dtValidCSVDetails.Rows[i][4]) + "')";
                        new OdbcCommand(sqlQuery, conn, tran).ExecuteNonQuery();
                    }
                    if (rbDisDivVerification.Checked == true)
                    {

                       // A blank IsValidated value (third column) is stored as 1.
                       if (string.IsNullOrEmpty(dtValidCSVDetails.Rows[i][2].ToString()))
                        {
                            dtValidCSVDetails.Rows[i][2] = 1;
                            dtValidCSVDetails.AcceptChanges();
                        }
                        sqlQuery = "insert into DISTRIBUTORDIVISIONVERIFICATION(DistributorId,DivisionId,IsValidated,ValidatedFromDate) values";
                        sqlQuery = sqlQuery + " ('" + SqlText(dtValidCSVDetails.Rows[i][0]) + "','" + SqlText(dtValidCSVDetails.Rows[i][1]) + "','" + SqlText(dtValidCSVDetails.Rows[i][2]) + "','" + SqlText(dtValidCSVDetails.Rows[i][3]) + "')";
                        new OdbcCommand(sqlQuery, conn, tran).ExecuteNonQuery();
                    }
                }
                tran.Commit();
                this.ViewState["ValidDistDivSalesmanData"] = null;
                successMsg.Text = "Data saved successfully";
            }
            else
            {
                DataTable invalidData = (DataTable)this.ViewState["InValidDistDivSalesmanData"];
                if (invalidData != null && invalidData.Rows.Count > 0)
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
            // After a successful Commit the transaction's Connection is null, so an error raised
            // later skips the rollback.
            if (tran != null && tran.Connection != null)
            {
                tran.Rollback();
            }
            errorMsg.Text = "Error while saving data";
        }
        finally
        {
            // Close is called even when Open never ran, e.g. when there was no valid table.
            conn.Close();
        }
    }

    /// <summary>
    /// Doubles each single quote so a value like O'Neil stays one SQL string literal.
    /// </summary>
    private static string SqlText(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }

    /// <summary>
    /// Changing the template type clears messages and the error grid and updates the insert label.
    /// </summary>
    protected void rbDisDivSalesman_CheckedChanged(object sender, EventArgs e)
    {
        if (rbDisDivSalesman.Checked == true)
        {
            successMsg.Text = "";
            lblInsert.Text = rbDisDivSalesman.Text;
            Reset();
        }
    }

    protected void rbDisDivVerification_CheckedChanged(object sender, EventArgs e)
    {
        if (rbDisDivVerification.Checked == true)
        {
            successMsg.Text = "";
            lblInsert.Text = rbDisDivVerification.Text;
            Reset();
        }
    }

    /// <summary>
    /// The hidden field records which panel is showing; the filter panel stays visible for both
    /// template buttons.
    /// </summary>
    protected void btnDownloadTemplate_Click(object sender, EventArgs e)
    {
        hdnTemplateId.Value="1";
        divControlFilter.Style.Add("display", "block");
        divDownloadTemplate.Style.Add("display", "block");
        divInsertTemplate.Style.Add("display", "none");
        Reset();
    }

    protected void btnInsertTemplate_Click(object sender, EventArgs e)
    {
        hdnTemplateId.Value="2";
        divControlFilter.Style.Add("display", "block");
        divInsertTemplate.Style.Add("display", "block");
        divDownloadTemplate.Style.Add("display", "none");
        Reset();
    }

    /// <summary>
    /// Clears both messages and unbinds the error grid; most handlers call it before doing their
    /// work.
    /// </summary>
    protected void Reset()
    {
        errorMsg.Text = string.Empty;
        successMsg.Text = string.Empty;
        dgInvalid.DataSource = null;
        dgInvalid.DataBind();
    }
}

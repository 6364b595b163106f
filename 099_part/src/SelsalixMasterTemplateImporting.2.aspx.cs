/*
 * Runs the master-template import page. It ranks uploaded table names into a processing order and
 * builds a CSV header line from a template's visible columns. It can write that header to a file,
 * validate an uploaded CSV against a chosen template, and zip a server folder for download.
 * Validation saves the upload under SelsalixTemplate, reads it into a DataTable, then reads back
 * the valid and invalid rows that ValidateFile leaves in ViewState. Valid rows go into Session for
 * the later import, since page controls, ViewState and Session carry state between postbacks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using Excel = Microsoft.Office.Interop.Excel;

public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page
{
    /// <summary>
    /// Ranks each table of the DataSet and returns one row per table holding its upper-cased name.
    /// USERMASTER ranks 1, the six named masters rank 2 and any name containing DETAILS ranks 3.
    /// Every other table gets its own number from 4 upward in DataSet order, so tables Zone,
    /// UserMaster, Area give ZONE 4, USERMASTER 1, AREA 5.
    /// </summary>
    DataTable DefineSequence(DataSet dsData)
    {
        DataTable dt = new DataTable();
        // Both columns are added without a type, so SeqNo holds its numbers as text.
        dt.Columns.Add("SeqNo");
        dt.Columns.Add("TableName");
        string TableName = string.Empty;
        // Starts at 3 because the counter is incremented before use, so the first unclassified
        // table gets 4, just after the fixed ranks 1 to 3.
        int Seq = 3;
        for (int i = 0; i < dsData.Tables.Count; i++)
        {
            TableName = dsData.Tables[i].TableName.ToUpper();
            if (TableName == "USERMASTER")
            {
                dt.Rows.Add("1", TableName);
            }
            else if (TableName == "CUSTOMERMASTER" || TableName == "DISTRIBUTORMASTER" || TableName == "SUPPLIERMASTER" || TableName == "ITEMMASTER" || TableName == "SCHEMEMASTER" || TableName== "ROUTEMASTER")
            {
                dt.Rows.Add("2", TableName);
            }
            else if (TableName.Contains("DETAILS"))
            {
                dt.Rows.Add("3", TableName);
            }
            else
            {
                Seq++;
                dt.Rows.Add(Seq.ToString(), TableName);
            }
        }

        return dt;
    }

    #region Create And Download CSV File To Client
    /// <summary>
    /// Returns the template's visible column names, ordered by Sequence, as one comma-separated
    /// line. It returns an empty string when TemplateId is not an integer; exceptions are logged
    /// and reported in errCreateInsertLbl.
    /// </summary>
    private string CreateHeader(string TemplateId)
    {
        string CsvHeader = string.Empty;
        try
        {
            int templateMasterId;
            // Parsing to int before splicing the value into the SQL text means only a number
            // reaches the query.
            if (!int.TryParse(TemplateId, out templateMasterId))
            {
                return CsvHeader;
            }
            // FOR XML PATH('') concatenates each columnname followed by a comma, and SUBSTRING
            // keeps at most the first 4000 characters of that result.
            strQuery = "select SUBSTRING((SELECT columnname + ',' from SelsalixTemplateDetails where TemplateMasterId = " + templateMasterId + "  and Visible=1 order by Sequence FOR XML PATH('')),0,4000)";
            CsvHeader = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            if (CsvHeader != "")
            {
                // Drops the trailing comma left by the query, so "Code,Name," becomes "Code,Name".
                CsvHeader = CsvHeader.Substring(0, CsvHeader.Length - 1);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMasterTemplateImporting page, CreateHeader", ex.Message);
            errCreateInsertLbl.Text = "Error while Create CSV File Header";
            lblCreateInsertMessage.Text = "";
        }
        return CsvHeader;
    }
    #endregion
    #region DownLoad Files
    private void DownloadFiles()
    {
        btnHidden_Click(null, null);
    }
    /// <summary>
    /// Zips every file in the DirectoryName folder under a "Files" entry and streams the archive as
    /// an attachment named with the current time. It then deletes the source files; when the folder
    /// is empty nothing is sent or deleted.
    /// </summary>
    protected void btnHidden_Click(object sender, EventArgs e)
    {

        try
        {
            string[] fileNames = Directory.GetFiles(Server.MapPath("~/" + DirectoryName));

            List<string> files = new List<string>();
            foreach (string fileName in fileNames)
            {
                files.Add(fileName);
            }

            if (files.Count > 0)
            {
                errCreateInsertLbl.Text = "File Downloaded successfully.";
                errCreateInsertLbl.ForeColor = System.Drawing.Color.Blue;
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    zip.AlternateEncodingUsage = Ionic.Zip.ZipOption.AsNecessary;
                    zip.AddDirectoryByName("Files");
                    foreach (string fileName in files)
                    {
                        zip.AddFile(fileName, "Files");
                    }

                    Response.Clear();
                    string zipName = String.Format("SelsalixMasters_{0}.zip", DateTime.Now.ToString("dd-MMM-yyyy-HHmmss"));
                    Response.ContentType = "application/zip";
                    Response.AddHeader("content-disposition", "attachment; filename=" + zipName);
                    zip.Save(Response.OutputStream);
                    Response.Flush();
                    // SuppressContent stops the page's own markup from being written after the zip
                    // bytes.
                    Response.SuppressContent = true;
                }

                // Deletion runs only after the zip has been saved to the response, so an exception
                // while zipping leaves the files in place.
                foreach (string fileName in fileNames)
                {
                    File.Delete(fileName);
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :btnHidden_Click() ", ex.ToString());
            errCreateInsertLbl.Text = "Error While Download.";
            errCreateInsertLbl.ForeColor = System.Drawing.Color.Red;
        }
    }
    #endregion
    /// <summary>
    /// Checks that a template and a .csv file were chosen, saves and reads the file, and lets
    /// ValidateFile split its rows. It then enables import and the invalid-data download according
    /// to how many rows fell on each side.
    /// </summary>
    protected void btnValidate_Click(object sender, EventArgs e)
    {
        string templateId = rblTemplates.SelectedValue;
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();
        // Cleared first so the results read below can only come from this run of ValidateFile.
        ViewState["dtValidRecords"] = null;
        ViewState["dtInvalidRecords"] = null;
        Session["isValidFile"] = null;
        ViewState["IsUpdateModule"] = false;
        if (templateId == string.Empty)
        {
            errInsertLbl.Text = "Please select Import Master Name for Upload";
            return;
        }


        if (fupImportCSV.PostedFile.FileName == "")
        {
            errInsertLbl.Text = "Please select File for Upload";
            return;
        }
        string FileName = Path.GetFileName(fupImportCSV.PostedFile.FileName);
        if (!string.Equals(Path.GetExtension(FileName), ".csv", StringComparison.OrdinalIgnoreCase))
        {
            errInsertLbl.Text = "Please select a CSV File for Upload";
            return;
        }
        string FileFullPath = Server.MapPath("SelsalixTemplate") + "\\" + FileName;
        // Only the file name part is kept, and a file of the same name in SelsalixTemplate is
        // overwritten.
        fupImportCSV.PostedFile.SaveAs(FileFullPath);

        DataTable AllCSVData = ReadCSVToTable(Server.MapPath("SelsalixTemplate"), FileName, "*");

        ValidateFile(templateId, AllCSVData, "");


        // Both entries must have been set again by ValidateFile, since a null here would throw
        // when Rows is read.
        DataTable dtValidData = (DataTable)this.ViewState["dtValidRecords"];
        DataTable dtInValidData = (DataTable)this.ViewState["dtInvalidRecords"];
        if (dtValidData.Rows.Count > 0)
        {
            // The valid rows stay in Session for the import step that the button enabled below
            // triggers.
            Session["dtCSVData"] = dtValidData;
            Session["isValidFile"] = true;
            btnImportInsertCSV.Enabled = true;
            if (dtInValidData.Rows.Count > 0)
            {
                lblInsertMessage.Text = "File having some incorrect data.You can import valid data,and export Invalid data.";
                btnDownloadIncorrectData.Visible = true;
            }
            else
            {
                lblInsertMessage.Text = "File is valid.";
                btnDownloadIncorrectData.Visible = false;
            }
            errInsertLbl.Text = "";
        }
        else
        {
            btnImportInsertCSV.Enabled = false;
            btnDownloadIncorrectData.Visible = true;
            errInsertLbl.Text = "File is Not valid,The Details error are listed below.";
            lblInsertMessage.Text = "";
            Session["isValidFile"] = false;
        }
    }

    /// <summary>
    /// Overwrites FileName with the header followed by a newline, while an empty header leaves an
    /// empty file. Errors are logged and rethrown to the caller.
    /// </summary>
    private void CreateCSVHeader(string CsvHeader, string FileName)
    {
        try
        {
            System.IO.StreamWriter objSW = new System.IO.StreamWriter(FileName, false);
            if (CsvHeader.Length > 0)
            {
                objSW.Write(CsvHeader);
                objSW.Write(objSW.NewLine);
            }
            objSW.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateCSVHeader() ", ex.ToString());
            throw;
        }
    }
}

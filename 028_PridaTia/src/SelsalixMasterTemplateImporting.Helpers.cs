/*
 * Handles the server side of a master-data import page. Uploaded CSV files are validated against a
 * selected template, and the tables of a data set are ordered for posting. Customer rows are
 * posted to SQL Server as a table-valued parameter. A CSV header is built from a template's column
 * list and written to a file, and every file in a working folder is zipped, streamed to the
 * browser and then deleted. The methods share page fields such as the ODBC connection, the
 * command, the query text, the sequence table and the error message, plus the ViewState and
 * Session keys that connect validation to the later import step.
 */
#region "Namespaces"
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Configuration;
    using System.Data.Odbc;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using Ionic.Zip;
#endregion "Namespaces"

namespace PridaTia
{
    public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page
    {
        #region "Get Customer Details in Generic Table for Posting"

        /// <summary>
        /// Sends the whole DataTable in one stored-procedure call, with the current user's id, the
        /// table names and the action type. Failures are logged and put into strErrorMsg instead of
        /// being rethrown, so a caller can only tell that posting failed by checking strErrorMsg
        /// afterwards.
        /// </summary>
        private void SaveDataPCustomer(DataTable dtCustomerData, string strTableNames, string strActionType)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["SqlConnectionString"]))
                {
                    using (SqlCommand cmd = new SqlCommand("[dbo].[prPostCustomerMaster_Insert]", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;

                        SqlParameter param = new SqlParameter();
                        param.ParameterName = "@CustomerData";
                        // Structured plus TypeName makes ADO.NET pass the DataTable as a
                        // table-valued parameter, so its columns must match the
                        // dbo.tableBulkCustomerDetails type in order and type.
                        param.SqlDbType = SqlDbType.Structured;
                        param.TypeName = "dbo.tableBulkCustomerDetails";
                        param.Value = dtCustomerData;

                        cmd.Parameters.AddWithValue("@LoginId", (string)Session["UserId"]);
                        cmd.Parameters.AddWithValue("@TableNames", strTableNames);
                        cmd.Parameters.AddWithValue("@ActionType", strActionType);

                        cmd.Parameters.Add(param);
                        // A timeout of zero means no limit, so a large bulk post runs to
                        // completion instead of failing after the default thirty seconds.
                        cmd.CommandTimeout = 0;
                        con.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
            }            
            catch (SqlException sqlEx)
            {
                strErrorMsg = "Error while saving data in the posted table. Please contact the administrator.";
                
                exp.WriteToLog("SelsalixMasterTemplateImporting page, SaveDataPCustomer()", sqlEx.ToString());
            }
            catch (Exception ex)
            {
                // Both handlers show the same user message, and only the logged exception text
                // differs.
                strErrorMsg = "Error while saving data in the posted table. Please contact the administrator.";
                
                exp.WriteToLog("SelsalixMasterTemplateImporting page, SaveDataPCustomer()", ex.ToString());
            }
        }

        #endregion "Get Customer Details in Generic Table for Posting"

        #region "Define Sequence of Tables to be posted in the Customers Table"

        /// <summary>
        /// Assigns each table a posting rank: 1 for USERMASTER, 2 for the six named masters, 3 for
        /// any name containing DETAILS, and 4, 5, 6 and so on for all other tables in the order
        /// they appear. For example, UserMaster, ItemMaster, ItemDetails, Tax and Region get 1, 2,
        /// 3, 4 and 5.
        /// </summary>
        private DataTable DefineSequence(DataSet dsData)
        {
            // The result is also kept in the page field dtSequence, not just returned.
            dtSequence = new DataTable();
            dtSequence.Columns.Add("SeqNo",typeof(int));
            dtSequence.Columns.Add("TableName");

            //Define Sequence of Tabels to be Inserted into Customer Master Table
            string strTableName = string.Empty;
            // Starts at 3 so that the first unmatched table gets 4, after the three fixed ranks.
            int intSeqCompanySetup = 3;

            for (int i = 0; i < dsData.Tables.Count; i++)
            {
                // Upper-casing makes the name checks below case-insensitive.
                strTableName = dsData.Tables[i].TableName.ToUpper();

                if (strTableName == "USERMASTER")
                {
                    // The string rank is converted to the int SeqNo column when the row is added.
                    dtSequence.Rows.Add("1", strTableName);
                }
                else if (strTableName == "CUSTOMERMASTER" || strTableName == "DISTRIBUTORMASTER" || strTableName == "SUPPLIERMASTER"
                        || strTableName == "ITEMMASTER" || strTableName == "SCHEMEMASTER" || strTableName == "ROUTEMASTER")
                {
                    dtSequence.Rows.Add("2", strTableName);
                }
                else if (strTableName.Contains("DETAILS"))
                {
                    dtSequence.Rows.Add("3", strTableName);
                }
                else  //For All Other Tables - Sort them To follow as is
                {
                    intSeqCompanySetup += 1;
                    dtSequence.Rows.Add(intSeqCompanySetup.ToString(), strTableName);
                }
            }

            return dtSequence;
        }

        #endregion "Define Sequence of Tables to be posted in the Customers Table"

        #region "Create CSV Header"
        /// <summary>
        /// Returns the template's visible column names, comma-separated in Sequence order, or an
        /// empty string if there are none or the query fails.
        /// </summary>
        private string CreateHeader(string TemplateId)
        {
            string Header = string.Empty;
            try
            {
                if (conUrl.State != ConnectionState.Open)
                {
                    conUrl.Open();
                }
                // FOR XML PATH('') joins each column name plus a trailing comma into one string,
                // and SUBSTRING caps its length.
                strQuery = @"select SUBSTRING((SELECT columnname + ',' from SelsalixTemplateDetails where TemplateMasterId = ?  and Visible=1 order by Sequence FOR XML PATH('')),0,4000)";

                cm = new OdbcCommand(strQuery, conUrl);
                // ODBC binds the ? placeholder by position, so the parameter name here is not used
                // for matching.
                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.VarChar)).Value = TemplateId;
                // Convert.ToString turns a NULL result into an empty string, which the check below
                // relies on.
                Header = Convert.ToString(cm.ExecuteScalar());
                conUrl.Close();
                if (Header != "")
                {
                    // Drops the trailing comma, so "Code,Name," becomes "Code,Name".
                    Header = Header.Substring(0, Header.Length - 1);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting page, CreateHeader", ex.Message);
                errCreateInsertLbl.Text = "Error while Create CSV File Header";
                lblCreateInsertMessage.Text = "";
            }
            return Header;
        }
        #endregion "Create CSV Header"

        #region "Download Files"
        /// <summary>
        /// Reuses the click handler's logic, which ignores sender and arguments, so passing nulls
        /// is enough.
        /// </summary>
        private void DownloadFiles()
        {
            btnHidden_Click(null, null);
        }
        protected void btnHidden_Click(object sender, EventArgs e)
        {
            try
            {
                // Takes every file in the folder named by DirectoryName under the application
                // root.
                string[] files = Directory.GetFiles(Server.MapPath("~/" + DirectoryName));
                List<string> lstFile = new List<string>();
                foreach (string file in files)
                {
                    lstFile.Add(file);

                }
                if (lstFile.Count > 0)
                {
                    // The success text is set before the archive is built, so if saving throws,
                    // the catch block replaces it with the error text.
                    errCreateInsertLbl.Text = "File Downloaded successfully.";
                    errCreateInsertLbl.ForeColor = System.Drawing.Color.Blue;
                    using (ZipFile zipFile = new ZipFile())
                    {
                        // Uses an alternate encoding for entry names only when a name cannot be
                        // stored in the default one.
                        zipFile.AlternateEncodingUsage = ZipOption.AsNecessary;
                        zipFile.AddDirectoryByName("Files");
                        foreach (string file in lstFile)
                        {
                            // Every file goes into a "Files" folder inside the archive, regardless
                            // of its original path.
                            zipFile.AddFile(file, "Files");
                        }
                        Response.Clear();
                        // The timestamp, down to the second, keeps names from repeated downloads
                        // distinct.
                        string Filename = String.Format("SelsalixMasters_{0}.zip", DateTime.Now.ToString("dd-MMM-yyyy-HHmmss"))
;
                        Response.ContentType = "application/zip";
                        Response.AddHeader("content-disposition", "attachment; filename=" + Filename);
                        zipFile.Save(Response.OutputStream);
                        Response.Flush();
                        // Stops the page's own markup from being written after the zip bytes,
                        // which would corrupt the download.
                        Response.SuppressContent = true;
                        
                    }

                    // Deletes the same set of files that was zipped, leaving the folder empty for
                    // the next export. This is skipped if anything above threw.
                    foreach (string file in files)
                    {
                        File.Delete(file);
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
        #endregion "Download Files"

       #region Validate Button Click
        /// <summary>
        /// Runs in this order: clear earlier results, check the template selection, file presence
        /// and .csv extension, save the upload, read it into a table and call ValidateFile. It then
        /// reads the valid and invalid tables from ViewState, so it relies on that call filling
        /// both keys.
        /// </summary>
        protected void btnValidate_Click(object sender, EventArgs e)
        {
            string SelectedTemplate = rblTemplates.SelectedValue;
            errInsertLbl.Text = "";
            lblInsertMessage.Text = "";
            dgIssueGrid.DataSource = null;
            dgIssueGrid.DataBind();
            // Clearing these keys stops an earlier validation's results from carrying over into
            // this postback.
            ViewState["dtValidRecords"] = null;
            ViewState["dtInvalidRecords"] = null;
            Session["isValidFile"] = null;
            ViewState["IsUpdateModule"] = false;
            if (SelectedTemplate == string.Empty)
            {
                errInsertLbl.Text = "Please select Import Master Name for Upload";
                return;
            }
            if (fupImportCSV.PostedFile.FileName == "")
            {
                errInsertLbl.Text = "Please select File for Upload";
                return;
            }
            // GetFileName strips any client-side folder path that some browsers include in the
            // posted name.
            string FileName = Path.GetFileName(fupImportCSV.PostedFile.FileName); 
            if (!string.Equals(Path.GetExtension(FileName), ".csv", StringComparison.OrdinalIgnoreCase))
            {
                errInsertLbl.Text = "Please select a CSV File for Upload";
                return;
            }
            
            string FilePath = Server.MapPath("SelsalixTemplate") + "\\" + FileName;
            fupImportCSV.PostedFile.SaveAs(FilePath);
            DataTable dtFile = ReadCSVToTable(Server.MapPath("SelsalixTemplate"), FileName, "*");

            ValidateFile(SelectedTemplate, dtFile,"");
            DataTable dtValidRecordsCount = (DataTable)ViewState["dtValidRecords"];
            DataTable dtInvalidRecordsCount = (DataTable)ViewState["dtInvalidRecords"];
            // Any valid rows are kept in Session for the import step, even when some rows were
            // rejected, and the invalid rows can then be downloaded separately.
            if (dtValidRecordsCount.Rows.Count > 0)
            {
                Session["dtCSVData"] = dtValidRecordsCount;
                Session["isValidFile"] = true;
                btnImportInsertCSV.Enabled = true;
                if (dtInvalidRecordsCount.Rows.Count > 0)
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
                return;
            }
            else
            {
                // With no valid rows, import is disabled and only the download of rejected rows is
                // offered.
                btnImportInsertCSV.Enabled = false;
                btnDownloadIncorrectData.Visible = true;
                errInsertLbl.Text = "File is Not valid,The Details error are listed below.";
                lblInsertMessage.Text = "";
                Session["isValidFile"] = false;
            }

            return;
        }
        #endregion

        #region "Create CSV Header and Write Data Lines"

        /// <summary>
        /// Creates or overwrites the file and writes the header line only when it is non-empty, so
        /// an empty header leaves an empty file. Unlike the other methods here, it rethrows errors
        /// after logging them.
        /// </summary>
        private void CreateCSVHeader(string CsvHeader, string FileName)
        {
            try
            {
                StreamWriter writer = new StreamWriter(FileName, false);

                //If Just Header is to be Export, Not Data
                if (CsvHeader.Length > 0)
                {
                    writer.Write(CsvHeader);
                    writer.Write(writer.NewLine);
                }
                writer.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateCSVHeader() ", ex.ToString());
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        #endregion "Create CSV Header and Write Data Lines"
    }
}

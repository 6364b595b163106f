/*
 * Builds and checks the data for a master update import on this page, plus two helpers that make
 * default rows for a target template. CreateDefaultProductData and CreateDBSRMasterData each shape
 * a new table from the template's SelsalixTemplateDetails rows in Sequence order, filling each
 * cell from source data, settings rows, lookups or the row's DefaultValue. The update path runs in
 * order: choosing a master fills chkMasterColumn, the validate click saves and reads the CSV and
 * calls ValidateFile, and the import click passes the valid rows to UpdateData. Page state links
 * these steps: ViewState holds the valid and invalid tables, and Session holds the import flag and
 * rows. The fields strQuery, cm and GloballyDa are reused by every query, and
 * CreateSelsalixAuditLogEntries builds its entries in the fields strNewLogEntry and
 * strOldLogEntry.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using Ionic.Zip;
using System.Collections.Generic;

namespace PridaTia
{
    public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page
    {
        /// <summary>
        /// Returns one row for each dtData row, with one string column for each detail row of
        /// TemplateId. For every cell the branches are tried in order and the first match wins. A
        /// ReferenceTable of SUBGROUPMASTER is checked before any BaseTableColumn name. Source
        /// values are read from dtData under the column names that SourceTemplateId maps to base
        /// columns. Several branches run a query per cell, so a file of n rows against m template
        /// columns can cost up to n×m round trips. Any failure is logged and rethrown wrapped in a
        /// new exception.
        /// </summary>
        private DataTable CreateDefaultProductData(string TemplateId, DataTable dtData, string SourceTemplateId)
        {
            // Columns.Add(name) creates string columns, so every cell value here is text.
            DataTable dtNew = new DataTable();
            string strData = string.Empty;
            string strCustomerId = string.Empty;
            string strSubGroupId = string.Empty;
            string strDistribuotorId = string.Empty;
            string CustomerId = string.Empty;
            string strColumnName = string.Empty;
            string _strColumn = string.Empty;
            string Id = string.Empty;

            try
            {
                // ODBC binds ? placeholders by position, so the parameters must be added in the
                // same order they appear in the query text.
                strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId = ? order by Sequence";
                cm = new OdbcCommand(strQuery, conUrl);
                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = TemplateId;
                GloballyDa = new OdbcDataAdapter(cm);
                DataSet dsTemp = new DataSet();
                GloballyDa.Fill(dsTemp);

                // A column's name is the detail row's columnname, so output columns follow
                // Sequence. A duplicate name makes Add throw, and the catch below wraps that
                // error.
                for (int j = 0; j < dsTemp.Tables[0].Rows.Count; j++)
                {
                    dtNew.Columns.Add(dsTemp.Tables[0].Rows[j]["columnname"].ToString());
                }

                for (int i = 0; i < dtData.Rows.Count; i++)
                {
                    DataRow dr = dtNew.NewRow();
                    for (int j = 0; j < dsTemp.Tables[0].Rows.Count; j++)
                    {
                        strData = string.Empty;
                        // Reset for each cell because the ERPCODE and ALIAS/ISACTIVE branches
                        // overwrite it with a source column name.
                        strColumnName = dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper();

                        // Gives the Id of the default subgroup for the detail row's GroupId. When
                        // no row matches, Convert.ToString turns the null result into an empty
                        // cell.
                        if (dsTemp.Tables[0].Rows[j]["ReferenceTable"].ToString().ToUpper() == "SUBGROUPMASTER")
                        {
                            strQuery = "select Id from subgroupmaster where groupid=? and isdefault =?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("groupid", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[j]["GroupId"].ToString();
                            cm.Parameters.Add(new OdbcParameter("isdefault", OdbcType.VarChar)).Value = "1";
                            strData = Convert.ToString(cm.ExecuteScalar());
                        }
                        else if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "NAME")
                        {
                            // Finds which source-template column is mapped to Alias, reads that
                            // cell and prefixes it, so alias A12 becomes NEWPRODUCT_A12. If no
                            // Alias mapping exists, _strColumn is empty and the row lookup throws,
                            // which is caught below.
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTableColumn=?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = SourceTemplateId;
                            cm.Parameters.Add(new OdbcParameter("BaseTableColumn", OdbcType.VarChar)).Value = "Alias";
                            _strColumn = Convert.ToString(cm.ExecuteScalar());
                            strData = dtData.Rows[i][_strColumn].ToString();
                            strData = "NEWPRODUCT_" + strData;
                        }
                        else if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "ERPCODE")
                        {
                            // The BlankERPCode setting decides the value: a value of true leaves
                            // the code blank, while a missing, empty or false value copies the
                            // cell from the source column mapped to ERPCode. Text that is not a
                            // boolean makes Convert.ToBoolean throw.
                            bool blnash = false;
                            strQuery = "select Name from settings where Id = ?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = "BlankERPCode";
                            string val = Convert.ToString(cm.ExecuteScalar());

                            if (val.Trim() != "")
                            {
                                blnash = Convert.ToBoolean(val.Trim());
                            }
                            if (blnash == true)
                            {
                                strData = "";
                            }
                            else
                            {
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTableColumn=?";
                                cm = new OdbcCommand(strQuery, conUrl);
                                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = SourceTemplateId;
                                cm.Parameters.Add(new OdbcParameter("BaseTableColumn", OdbcType.VarChar)).Value = "ERPCode";
                                strColumnName = Convert.ToString(cm.ExecuteScalar());
                                strData = dtData.Rows[i][strColumnName].ToString();
                            }
                        }
                        else if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "VOLUME")
                        {
                            // The VOLUME, BOTTLEPERCASE, SCHEMEBPC, RATEAPPLICABILITY and
                            // REPORTINGQUANTITY branches each read the Name of one fixed settings
                            // row. A missing row gives an empty cell.
                            strQuery = "select Name from settings where Id = ?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = "UNKVOLUME";
                            strData = Convert.ToString(cm.ExecuteScalar());
                        }
                        else if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "BOTTLEPERCASE")
                        {
                            strQuery = "select Name from settings where Id = ?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = "UNKBPC";
                            strData = Convert.ToString(cm.ExecuteScalar());
                        }
                        else if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "SCHEMEBPC")
                        {
                            strQuery = "select Name from settings where Id = ?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = "UNKSCHEMEBPC";
                            strData = Convert.ToString(cm.ExecuteScalar());
                        }
                        else if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "RATEAPPLICABILITY")
                        {
                            strQuery = "select Name from settings where Id = ?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = "UNKRATEAPPLICABLE";
                            strData = Convert.ToString(cm.ExecuteScalar());
                        }
                        else if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "REPORTINGQUANTITY")
                        {
                            strQuery = "select Name from settings where Id = ?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = "UNKREPORTINGQTY";
                            strData = Convert.ToString(cm.ExecuteScalar());
                        }
                        else if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "REPORTINGUOMID")
                        {
                            // ExecuteScalar returns only the first column of the first row, so
                            // only ID is used. With no ORDER BY, the database decides which
                            // matching unit comes first.
                            strQuery = "select ID,UOMDescription from UOMMaster where convtobase =?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("convtobase", OdbcType.VarChar)).Value = "1";
                            strData = Convert.ToString(cm.ExecuteScalar());
                        }
                        else if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "COMPANYID")
                        {
                            // Picks the lowest Id among companies that are not competitors.
                            strQuery = "select min(id) as Id from CompanyMaster where IsCompetitor =?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("IsCompetitor", OdbcType.Bit)).Value = "false";
                            strData = Convert.ToString(cm.ExecuteScalar());
                        }
                        else if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "REORDERLEVEL")
                        {
                            // Fixed fallbacks: reorder level 1, and 0 for the price, weight and
                            // flag columns in the next two branches.
                            strData = "1";
                        }
                        else if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "MRP" || dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "PTS" || dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "PTR" || dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "RATE" || dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "WEIGHTINGRAMS" || dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "NETRATE")
                        {
                            strData = "0";
                        }
                        else if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "TSMRELEVANCE" || dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "ISDASHBOARD")
                        {
                            strData = "0";
                        }
                        else if (strColumnName == "ALIAS" || strColumnName == "ISACTIVE")
                        {
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTableColumn=?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = SourceTemplateId;
                            cm.Parameters.Add(new OdbcParameter("BaseTableColumn", OdbcType.VarChar)).Value = strColumnName;
                            strColumnName = Convert.ToString(cm.ExecuteScalar());
                            strData = dtData.Rows[i][strColumnName].ToString();
                        }
                        else if (dsTemp.Tables[0].Rows[j]["DefaultValue"].ToString() == null || dsTemp.Tables[0].Rows[j]["DefaultValue"].ToString() == "")
                        {
                            strData = "";
                        }
                        else
                        {
                            strData = dsTemp.Tables[0].Rows[j]["DefaultValue"].ToString();
                        }
                        dr[dsTemp.Tables[0].Rows[j]["columnname"].ToString()] = strData;

                    }
                    // The row is added only after every template column has been set, so a failure
                    // part way through adds nothing for that row.
                    dtNew.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                // The full exception text is logged; callers see the wrapper message, with the
                // cause kept as InnerException.
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateDefaultData() for templateId:" + TemplateId, ex.ToString());
                throw new Exception("Error while creating Unknown Party for Distributor.", ex);
            }
            return dtNew;
        }
        /// <summary>
        /// Uses the same shape as the product builder: one row per dtData row, one column per
        /// detail row in Sequence order, and first matching branch wins. Id values come from
        /// max(Id) queries run through objGen.GetIntID. The master Id is kept in Session so a later
        /// MasterId column can reuse it, which makes the order of detail rows matter.
        /// </summary>
        private DataTable CreateDBSRMasterData(string TemplateId, DataTable dtData, string SourceTemplateId)
        {
            DataTable dtNew = new DataTable();
            string strData = string.Empty;
            string strCustomerId = string.Empty;
            string strSubGroupId = string.Empty;
            string strDistribuotorId = string.Empty;
            string strColumnName = string.Empty;
            string strBaseTable = string.Empty;
            string _strColumn = string.Empty;
            string Id = string.Empty;
            int DistributorId = 0, UserId = 0, DBSRMasterId = 0, DBSRCustomerMappingId = 0, CusId = 0;

            try
            {
                // Convert.ToInt32 keeps the inlined value numeric; a non-numeric TemplateId throws
                // before any query runs and is wrapped by the catch.
                strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId = " + Convert.ToInt32(TemplateId) + "  order by Sequence";
                DataSet dsTemp = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                for (int j = 0; j < dsTemp.Tables[0].Rows.Count; j++)
                {
                    dtNew.Columns.Add(dsTemp.Tables[0].Rows[j]["columnname"].ToString());
                }

                for (int i = 0; i < dtData.Rows.Count; i++)
                {
                    DataRow dr = dtNew.NewRow();
                    for (int j = 0; j < dsTemp.Tables[0].Rows.Count; j++)
                    {
                        strData = "";
                        strColumnName = dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper();
                        strBaseTable = dsTemp.Tables[0].Rows[j]["BaseTable"].ToString().ToUpper();
                        // Both tables have an Id column, so BaseTable decides which max(Id) is
                        // read. This master branch is tested before the mapping one further down.
                        if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "ID" && strBaseTable == "DISTRIBUTORSALESREPRESENTATIVEMASTER")
                        {
                            strQuery = "select max(Id) from DISTRIBUTORSALESREPRESENTATIVEMASTER";
                            DBSRMasterId = objGen.GetIntID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery, false);
                            strData = DBSRMasterId.ToString();
                            // Saved for the DISTRIBUTORSALESREPRESENTATIVEMASTERID branch, which
                            // reads it back for later columns and rows.
                            Session["DBSRMasterId"] = DBSRMasterId;
                        }
                        else if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "DISTRIBUTORID")
                        {
                            strQuery = "select max(Id) from DISTRIBUTORMASTER";
                            DistributorId = objGen.GetIntID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery, false);
                            // Padded to 15 digits with leading zeros, so 42 becomes
                            // 000000000000042. The Session copy holds this padded form.
                            strData = DistributorId.ToString().Trim().PadLeft(15, '0');
                            Session["DistributorId"] = strData;
                        }
                        else if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "USERID")
                        {
                            strQuery = "select max(Id) from USERMASTER";
                            UserId = objGen.GetIntID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery, false);
                            // User and customer Ids get the same 15-digit padding; the two table
                            // Id columns above are written unpadded.
                            strData = UserId.ToString().Trim().PadLeft(15, '0');
                        }
                        else if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "ISACTIVE")
                        {
                            // Active is set to 1 here whatever the source file holds.
                            strData = "1";
                        }
                        else if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "ID" && strBaseTable == "DISTRIBUTORSALESREPRESENTATIVECUSTOMERMAPPING")
                        {
                            strQuery = "select max(Id) from DISTRIBUTORSALESREPRESENTATIVECUSTOMERMAPPING";
                            DBSRCustomerMappingId = objGen.GetIntID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery, false);
                            strData = DBSRCustomerMappingId.ToString();
                        }
                        else if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "DISTRIBUTORSALESREPRESENTATIVEMASTERID")
                        {
                            // Needs Session["DBSRMasterId"] to be set already, either by the
                            // master Id column earlier in Sequence or by an earlier call.
                            // Otherwise ToString on null throws and the catch wraps it.
                            strData = Session["DBSRMasterId"].ToString();
                        }
                        else if (dsTemp.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "CUSTOMERID")
                        {
                            strQuery = "select max(Id) from CUSTOMERMASTER";
                            CusId = objGen.GetIntID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery, false);
                            strData = CusId.ToString().Trim().PadLeft(15, '0');
                        }
                        else if (dsTemp.Tables[0].Rows[j]["DefaultValue"].ToString() == null)
                        {
                            strData = "";
                        }
                        else
                        {
                            strData = dsTemp.Tables[0].Rows[j]["DefaultValue"].ToString();
                        }
                        dr[dsTemp.Tables[0].Rows[j]["columnname"].ToString()] = strData;

                    }
                    dtNew.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateDBSRMasterData() for templateId:" + TemplateId, ex.ToString());
                throw new Exception("Error while creating DBSR for Distributor.", ex);
            }
            return dtNew;
        }
        /// <summary>
        /// Clears labels, grid, ViewState tables and the Session flag first, so an earlier
        /// validation can't be imported after a new attempt. It then checks that a master is chosen
        /// and a file is posted, saves the upload, collects the ticked columns and hands both to
        /// ValidateFile.
        /// </summary>
        protected void btnValidateUpdateFile_Click(object sender, EventArgs e)
        {
            string strSelectedSecondaryStromName = rblUpdateMaster.SelectedValue;
            errInsertLbl.Text = "";
            lblUpdateSuccessMessage.Text = "";
            lblUpdateErrorMessage.Text = "";
            dgIssueGrid.DataSource = null;
            dgIssueGrid.DataBind();
            this.ViewState["dtValidRecords"] = null;
            this.ViewState["dtInvalidRecords"] = null;
            this.ViewState["IsUpdateModule"] = true;
            Session["isValidFile"] = null;
            string Ticked = string.Empty;
            if (strSelectedSecondaryStromName == string.Empty)
            {
                lblUpdateErrorMessage.Text = "Please select Import Master Name for Upload";
                return;
            }
            if (fuUpdateTemplate.PostedFile.FileName == "")
            {
                lblUpdateErrorMessage.Text = "Please select File for Upload";
                return;
            }

            // Only the file name part of the client path is kept, with the extension forced to
            // .csv. A file of that name in SelsalixTemplate is overwritten.
            string fname = Path.ChangeExtension(Path.GetFileName(fuUpdateTemplate.PostedFile.FileName), ".csv");
            // Saved to disk first because ReadCSVToTable reads from a folder and file name, not
            // from the posted stream.
            string filePath = MapPath("SelsalixTemplate") + "\\" + fname;
            fuUpdateTemplate.PostedFile.SaveAs(filePath);

            DataSet dsCSVData = new DataSet();
            DataTable myDataTable = ReadCSVToTable(MapPath("SelsalixTemplate"), fname, "*");
            string[] strTickedValue = new string[chkMasterColumn.Items.Count]; int iCntr = 0;
            foreach (System.Web.UI.WebControls.ListItem li in chkMasterColumn.Items)
            {
                if (li.Selected == true)
                {
                    strTickedValue[iCntr++] = li.Value;
                    // Ticked is the comma-separated list of checked column Ids with a trailing
                    // comma, for example 12,15,.
                    Ticked += li.Value + ",";
                }
            }

            // This check runs after the upload has been saved and read, so a missing selection
            // still leaves the file in SelsalixTemplate.
            if (!(Ticked.Length > 0))
            {
                lblUpdateErrorMessage.Text = "Please select column for Update.";
                return;
            }

            // ValidateFile must leave both dtValidRecords and dtInvalidRecords in ViewState; if
            // either is left null, the Rows access below throws, and this handler has no catch.
            ValidateFile(strSelectedSecondaryStromName, myDataTable, Ticked);

            DataTable Validrecords = (DataTable)this.ViewState["dtValidRecords"];
            DataTable Invalidrecords = (DataTable)this.ViewState["dtInvalidRecords"];
            if (Validrecords.Rows.Count > 0)
            {
                // The import click reads the rows and flag from Session, so import stays enabled
                // only while at least one valid row exists.
                Session["dtCSVData"] = Validrecords;
                Session["isValidFile"] = true;
                btnImportUpdateFile.Enabled = true;

                if (Invalidrecords.Rows.Count > 0)
                {
                    lblUpdateSuccessMessage.Text = "File having some incorrect data.You can import valid data,and export Invalid data.";
                    btnDownloadIncorrectUpdateData.Visible = true;
                }
                else
                {
                    lblUpdateSuccessMessage.Text = "File is valid.";
                    btnDownloadIncorrectUpdateData.Visible = false;
                }
                errInsertLbl.Text = "";
            }
            else
            {
                btnImportUpdateFile.Enabled = false;
                lblUpdateErrorMessage.Text = "File is Not valid,The Details error are listed below,You can export Invalid data.";
                lblUpdateSuccessMessage.Text = "";

                // The download button is shown only when there are invalid rows to export.
                if (Invalidrecords.Rows.Count > 0)
                {
                    btnDownloadIncorrectUpdateData.Visible = true;
                }
                else
                {
                    lblUpdateSuccessMessage.Text = "File is valid.";
                    btnDownloadIncorrectUpdateData.Visible = false;
                }
                errInsertLbl.Text = "";
                // A false flag makes a later import click do nothing.
                Session["isValidFile"] = false;
            }
        }
        /// <summary>
        /// Runs only when validation set Session["isValidFile"] to true. The column list is rebuilt
        /// from the checkboxes as they are now, not from the list used during validation. The
        /// finally block clears the Session state and disables the button, so each validation
        /// allows one import attempt.
        /// </summary>
        protected void btnImportUpdateFile_Click(object sender, EventArgs e)
        {
            lblUpdateErrorMessage.Text = "";
            lblUpdateSuccessMessage.Text = "";
            bool isValidFile = false;
            DataTable myDataTable = null;
            string strColumnNames = string.Empty;
            strColumnNames = string.Empty;
            try
            {
                // A missing flag counts as false; the import is skipped without any message.
                if (Session["isValidFile"] != null)
                {
                    isValidFile = (bool)Session["isValidFile"];
                }
                if (Session["dtCSVData"] != null)
                {
                    myDataTable = (DataTable)Session["dtCSVData"];
                }
                if (isValidFile)
                {
                    foreach (System.Web.UI.WebControls.ListItem li in chkMasterColumn.Items)
                    {
                        if (li.Selected == true)
                        {
                            // Same list format as validation, e.g. 12,15,, which UpdateData
                            // receives as is.
                            strColumnNames += li.Value + ",";
                        }
                    }
                    // The audit log brackets the update with login and logout entries, and a
                    // failed update is marked with exception.
                    WriteToSelsalixAuditLog("Logging in for " + rblUpdateMaster.SelectedItem.Text + " Update");
                    bool Success = UpdateData(myDataTable, rblUpdateMaster.SelectedValue, strColumnNames);
                    if (Success)
                    {
                        lblUpdateSuccessMessage.Text = "File Imported Succesfully.";
                        lblUpdateErrorMessage.Text = "";
                        WriteToSelsalixAuditLog("Logging out for " + rblUpdateMaster.SelectedItem.Text + " Update");
                    }
                    else
                    {
                        lblUpdateErrorMessage.Text = "Error while Importing File.";
                        lblUpdateSuccessMessage.Text = "";
                        WriteToSelsalixAuditLog("Logging out for " + rblUpdateMaster.SelectedItem.Text + " Update with exception");
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged here, not the stack trace.
                exp.WriteToLog("SelsalixMasterTemplateImporting page, btnImportUpdateFile_Click", ex.Message);
                errInsertLbl.Text = "Error while Importing CSV File";
                lblInsertMessage.Text = "";
            }
            finally
            {
                Session["isValidFile"] = null;
                Session["dtCSVData"] = null;
                btnImportUpdateFile.Enabled = false;
            }
        }
        /// <summary>
        /// Writes the invalid rows from ViewState to a CSV in DirectoryName, streams it to the
        /// client inside a zip, then deletes the CSV. The file name joins the user name, the
        /// master's text and a timestamp formatted with hh, a 12-hour clock. Errors are only
        /// logged, with no message shown to the user.
        /// </summary>
        protected void btnDownloadIncorrectUpdateData_Click(object sender, EventArgs e)
        {
            string filename = (string)Session["UserName"] + rblUpdateMaster.SelectedItem.Text + "_Error_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            String filePath = Server.MapPath(DirectoryName + @"\" + filename);
            string csvFieldValuesSync = string.Empty;
            string csvFieldValuesHeader = string.Empty;

            try
            {
                DataTable dt = (DataTable)this.ViewState["dtInvalidRecords"];
                StreamWriter writer = new StreamWriter(filePath, false);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    csvFieldValuesSync = string.Empty;
                    csvFieldValuesHeader = String.Empty;

                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        // Header text is built only on the first row. It is reset for every row,
                        // so the header line is written once, just before the first data line. An
                        // empty table produces an empty file.
                        if (i == 0)
                        {
                            csvFieldValuesHeader = csvFieldValuesHeader + dt.Columns[j].ColumnName + ",";
                        }

                        csvFieldValuesSync = csvFieldValuesSync + (dt.Rows[i][j].ToString()) + ",";
                    }
                    if (csvFieldValuesHeader.Length > 0)
                    {
                        // Drops the trailing comma left by the loop. Values are written as they
                        // are, with no quoting.
                        csvFieldValuesHeader = csvFieldValuesHeader.Substring(
                            0, csvFieldValuesHeader.Length - 1);
                        writer.Write(csvFieldValuesHeader);
                        writer.Write(writer.NewLine);
                    }
                    if (csvFieldValuesSync.Length > 0)
                    {
                        csvFieldValuesSync = csvFieldValuesSync.Substring(
                            0, csvFieldValuesSync.Length - 1);
                        writer.Write(csvFieldValuesSync);
                        writer.Write(writer.NewLine);
                    }
                }
                // Closed before zipping so the buffered text is on disk and AddFile can read the
                // file.
                writer.Close();
                using (var zip = new ZipFile())
                {
                    // DotNetZip uses its alternate encoding only for entry names that need it.
                    zip.AlternateEncodingUsage = ZipOption.AsNecessary;
                    // The CSV goes into an ErrorFiles folder inside the archive.
                    zip.AddDirectoryByName("ErrorFiles");
                    zip.AddFile(filePath, "ErrorFiles");

                    Response.Clear();
                    string archiveName = String.Format("ErrorFiles_{0}.zip",
                                                       DateTime.Now.ToString("dd-MMM-yyyy-HHmmss"));
                    Response.ContentType = "application/zip";
                    Response.AddHeader("content-disposition",
                                       "attachment; filename=" + archiveName);
                    // The archive is written straight to the response. Flush and SuppressContent
                    // then stop the rest of the page from being added to the zip body.
                    zip.Save(Response.OutputStream);
                    Response.Flush();
                    Response.SuppressContent = true;
                    // The temporary CSV is removed only after the zip has been written to the
                    // response.
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :btnDownloadIncorrectData_Click()", ex.ToString());
            }
        }
        /// <summary>
        /// Fills the column checklist with the non-primary columns (IsPrimary 0) of the chosen
        /// template, in Sequence order. Each item's value is the detail row's Id, so the ticked
        /// lists pass detail Ids, not column names. Binding to the DataSet uses its first table,
        /// the one named here.
        /// </summary>
        protected void rblUpdateMaster_SelectedIndexChanged(object sender, EventArgs e)
        {
            strQuery = "select Id,ColumnName from SelsalixTemplateDetails  where TemplateMasterId=? and IsPrimary = ?  order by Sequence";
            cm = new OdbcCommand(strQuery, odbcconn);
            cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = rblUpdateMaster.SelectedItem.Value;
            cm.Parameters.Add(new OdbcParameter("IsPrimary", OdbcType.Bit)).Value = 0;
            GloballyDa = new OdbcDataAdapter(cm);
            DataSet ds = new DataSet();
            GloballyDa.Fill(ds, "DistributorMaster");

            chkMasterColumn.DataSource = ds;
            chkMasterColumn.DataTextField = "ColumnName";
            chkMasterColumn.DataValueField = "Id";
            chkMasterColumn.DataBind();
        }
        protected void btnUpdateDownloadTemplate_Click(object sender, EventArgs e)
        {
            string fname = string.Empty;
            string filePath = string.Empty;
            string csvHeader = string.Empty;
            string downloadfilesToZip = string.Empty;
            lblCreateUpdateMessage.Text = "";
            errCreateUpdateLbl.Text = "";
            try
            {
                // Creates the folder on first use, so the file scan below does not fail.
                if (!Directory.Exists(Server.MapPath(DirectoryName)))
                {
                    Directory.CreateDirectory(Server.MapPath(DirectoryName));
                }

                DirectoryInfo di = new DirectoryInfo(Server.MapPath(DirectoryName + @"\"));

                // Removes every file in the folder first, so it holds only the templates written
                // by this click.
                foreach (System.IO.FileInfo fi in di.GetFiles("*.*")) fi.Delete();

                foreach (System.Web.UI.WebControls.ListItem cbItems in chkUpdateDownloadTemplate.Items)
                {
                    if (cbItems.Selected == true)
                    {
                        // One header-only CSV for each ticked master; CreateHeader builds the
                        // header text from the item's value.
                        fname = (string)Session["UserName"] + "_Import" + cbItems.Text + "UpdateTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                        filePath = Server.MapPath(DirectoryName + @"\" + fname);
                        csvHeader = CreateHeader(cbItems.Value);
                        CreateCSVHeader(csvHeader, filePath);
                    }
                }
                // This success message is set even when no master was ticked.
                lblCreateUpdateMessage.Text = "Update template downloded succesfully.";
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :btnUpdateDownloadTemplate_Click()", ex.ToString());
                errCreateUpdateLbl.Text = "Error while creating Master Update template";
            }
            finally
            {
                // Registered in finally, so the client-side DownloadFiles() call is added even
                // when creating a template failed.
                Page.ClientScript.RegisterStartupScript(GetType(), "rel", "DownloadFiles();", true);
            }
        }
        /// <summary>
        /// Builds old and new audit strings for each master, such as Product_U_[Rate:12]
        /// &lt;&gt;Stock_U_[Qty:2], from dtNewValues rows. Those rows are read by position (1 id, 2
        /// table, 3 column) and by the names NewValue, OldValue, TableName and ColumnName, matched
        /// to dtOldValues rows keyed on ColumnId and ColumnName. The entries are built in the
        /// fields strNewLogEntry and strOldLogEntry, which should be empty on entry; any text
        /// already in them goes in front of the first master's entry.
        /// </summary>
        private void CreateSelsalixAuditLogEntries(DataTable dtNewValues, DataTable dtOldValues)
        {
            string strTableName = string.Empty;
            string strColumnName = string.Empty;
            string strColumnId = string.Empty;
            string strMasterId = string.Empty;
            string strOldValue = string.Empty;
            string strNewValue = string.Empty;
            string prevTableName = string.Empty;
            string prevTableColumnName = string.Empty;
            var oldValueLookup = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            int i;

            // Build a lookup with the master Ids from the "old values" 
            foreach (DataRow drOV in dtOldValues.Rows)
            {
                // Keys compare case-insensitively; for duplicate keys the first old row is kept.
                var key = drOV["ColumnId"] + "|" + drOV["ColumnName"];
                if (!oldValueLookup.ContainsKey(key))
                    oldValueLookup[key] = new[] { drOV["MasterId"].ToString(), drOV["ColumnValue"].ToString() };
            }

            // Enrich the new values with the old value and the master Id
            for (i = 0; i < dtNewValues.Rows.Count; i++)
            {
                // Column 1 of a new row is matched against the ColumnId part of the key. On a
                // match, OldValue is filled and column 1 is replaced by the old row's MasterId.
                // Example: a new row with 7 and Rate meets an old row with ColumnId 7, Rate,
                // MasterId M1 and value 10, so OldValue becomes 10 and column 1 becomes M1.
                strMasterId = dtNewValues.Rows[i][1].ToString();
                strTableName = dtNewValues.Rows[i][2].ToString();
                strColumnName = dtNewValues.Rows[i][3].ToString();
                strColumnId = dtNewValues.Rows[i][4].ToString();

                string[] hit;
                if (oldValueLookup.TryGetValue(strMasterId + "|" + strColumnName, out hit))
                {
                    dtNewValues.Rows[i]["OldValue"] = hit[1];
                    dtNewValues.Rows[i][1] = hit[0];
                }
            }

            // Group the new values by master Id
            var byTable = new Dictionary<string, List<DataRow>>(StringComparer.OrdinalIgnoreCase);
            // Groups by column 1, which now holds the master Id for matched rows; each group keeps
            // the order of dtNewValues.
            foreach (DataRow dr in dtNewValues.Rows)
            {
                var tbl = dr[1].ToString();
                if (!byTable.ContainsKey(tbl))
                    byTable[tbl] = new List<DataRow>();
                byTable[tbl].Add(dr);
            }

            // Emit per unique MasterId
            DataTable distinctMasters = new DataView(dtOldValues).ToTable(true, "MasterId");
            var logRows = new List<string[]>(distinctMasters.Rows.Count);
            for (i = 0; i < distinctMasters.Rows.Count; i++)
            {
                strMasterId = distinctMasters.Rows[i][0].ToString();
                List<DataRow> rows;
                if (!byTable.TryGetValue(strMasterId, out rows))
                    rows = new List<DataRow>();

                foreach (DataRow dr in rows)
                {
                    strNewValue = dr["NewValue"].ToString();
                    strOldValue = dr["OldValue"].ToString();
                    strTableName = dr["TableName"].ToString();
                    strColumnName = dr["ColumnName"].ToString();

                    // A change of table closes the previous segment with ] <> and opens
                    // TableName_U_[. Columns whose old and new values are equal are left out. Rows
                    // Product Rate 10→12, Product MRP 20→20 and Stock Qty 1→2 give a new entry of
                    // Product_U_[Rate:12] <>Stock_U_[Qty:2].
                    if (prevTableName != strTableName)
                    {
                        // Close the previous table
                        if (!String.IsNullOrEmpty(strNewLogEntry))
                        {
                            this.strNewLogEntry += "] <>";
                            this.strOldLogEntry += "] <>";
                        }

                        strNewLogEntry += strTableName + "_U_" + "[";
                        strOldLogEntry += strTableName + "_U_" + "[";
                        if (strNewValue != strOldValue)
                        {
                            strNewLogEntry += strColumnName + ":" + strNewValue;
                            strOldLogEntry += strColumnName + ":" + strOldValue;
                        }
                    }
                    else
                    {
                        // Updated value
                        if (strNewValue != strOldValue)
                        {
                            this.strNewLogEntry += "," + strColumnName + ":" + strNewValue;
                            this.strOldLogEntry += "," + strColumnName + ":" + strOldValue;
                        }
                    }
                    prevTableName = strTableName;
                }

                strNewLogEntry += "]";
                strOldLogEntry += "]";

                // Each log row holds master Id, old entry and new entry, in that order.
                logRows.Add(new[] { strMasterId, strOldLogEntry, strNewLogEntry });

                // Reset logging data and table name for the next Master Id
                strNewLogEntry = String.Empty;
                strOldLogEntry = String.Empty;
                prevTableName = String.Empty;
            }

            // Write all collected rows to the audit log
            WriteToSelsalixAuditLogBatch(logRows);
        }
    }
}

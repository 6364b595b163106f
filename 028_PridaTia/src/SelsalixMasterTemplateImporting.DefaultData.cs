/*
 * Builds placeholder master-data tables for template imports, and lets the user download the rows
 * an import rejected. Each of the three Create methods reads a target template's column list from
 * SelsalixTemplateDetails. It then makes one output row per input row, filling each column from a
 * source-template column, a default subgroup, a database lookup or the template's DefaultValue.
 * All of them reuse the page-level cm and GloballyDa fields, so each call replaces the command and
 * adapter left by the previous one. The download handler turns the invalid-record table kept in
 * view state into a CSV, zips it and writes the zip straight into the HTTP response.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using Ionic.Zip;
using CLImport;
using System.Linq.Expressions;
using System.ComponentModel;

namespace PridaTia
{
    public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page
    {
        /// <summary>
        /// Clone copies only the schema (columns, types and constraints), so the result has the
        /// same columns as originalTable but no rows.
        /// </summary>
        private DataTable CloneTable(DataTable originalTable)
        {
            DataTable clone = originalTable.Clone();
            return clone;
        }

        protected void btnDownloadIncorrectData_Click(object sender, EventArgs e)
        {
            // The name joins the session user, the selected template's text and a timestamp. If no
            // template is selected, SelectedItem is null and the throw lands in the catch below.
            string downloadErrorFileName = (string)Session["UserName"] + "_Import" + rblTemplates.SelectedItem.Text + "_Error_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            // The CSV is a temporary file under DirectoryName, resolved to a server path by
            // MapPath. It is deleted once the zip has been written to the response.
            string filePath = Server.MapPath(DirectoryName + @"\" + downloadErrorFileName);
            string cellData = string.Empty;
            string headerData = string.Empty;
            DataTable _dtData;
            System.IO.StreamWriter objsw;

            try
            {
                // The invalid-record table must already be in view state from an earlier postback.
                // If it is absent, _dtData is null, the Rows access throws, and the catch only
                // logs it.
                _dtData = (DataTable)ViewState["dtInvalidRecords"];

                // Append is false, so an existing file with the same name is replaced rather than
                // extended.
                objsw = new System.IO.StreamWriter(filePath, false);

                // The header line is built and written only while handling the first row. A table
                // with no rows therefore produces an empty CSV with no header, which is still
                // zipped and sent.
                for (int row = 0; row < _dtData.Rows.Count; row++)
                {
                    cellData = string.Empty;
                    headerData = string.Empty;

                    for (int col = 0; col < _dtData.Columns.Count; col++)
                    {
                        if (row == 0)
                        {
                            headerData = headerData + Export.CsvField(_dtData.Columns[col].ColumnName) + ",";
                        }
                        cellData = cellData + Export.CsvField(_dtData.Rows[row][col].ToString()) + ",";
                    }

                    // Example: for columns A and B, and a first row whose CsvField results are x
                    // and y, the loop builds "A,B," and "x,y,". The Substring drops each trailing
                    // comma, so the lines A,B and x,y are written.
                    if (headerData.Length > 0)
                    {
                        headerData = headerData.Substring(0, headerData.Length - 1);
                        objsw.Write(headerData);
                        objsw.Write(objsw.NewLine);
                    }

                    if (cellData.Length > 0)
                    {
                        cellData = cellData.Substring(0, cellData.Length - 1);
                        objsw.Write(cellData);
                        objsw.Write(objsw.NewLine);
                    }
                }

                // Closing flushes the buffered text to disk, so the full CSV is there before the
                // zip adds and reads it.
                objsw.Close();

                using (ZipFile zip = new ZipFile())
                {
                    // With DotNetZip's AsNecessary option, an alternate encoding is used only for
                    // entry names that the default encoding cannot hold.
                    zip.AlternateEncodingUsage = ZipOption.AsNecessary;
                    // The CSV is placed inside an ErrorFiles folder in the archive. Only its file
                    // name is kept there, not its server path.
                    zip.AddDirectoryByName("ErrorFiles");

                    zip.AddFile(filePath, "ErrorFiles");
                    // Clear drops any page output already buffered, so the response body holds
                    // nothing but the archive.
                    Response.Clear();
                    var ZipFilename = string.Format("ErrorFiles_{0}.zip", DateTime.Now.ToString("dd-MMM-yyyy-HHmmss"));
                    Response.ContentType = "application/zip";
                    Response.AddHeader("content-disposition", "attachment; filename=" + ZipFilename);
                    zip.Save(Response.OutputStream);
                    Response.Flush();
                    // After the zip is saved into the output stream and flushed, SuppressContent
                    // stops the page's normal HTML from being appended to the download.
                    Response.SuppressContent = true;
                    // The file is deleted only after Save, so it stays in place while the archive
                    // is being written.
                    System.IO.File.Delete(filePath); 
                }

            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed here, so the handler returns normally and
                // the user simply gets no file.
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :btnDownloadIncorrectData_Click()", ex.ToString());

            }
        }

        /// <summary>
        /// Create Default Data
        /// </summary>
        private DataTable CreateDefaultData(string TemplateId, DataSet dsData, string SourceTemplateId)
        {
            // The result has one untyped (string) column per visible template detail row, in
            // Sequence order, and one row per row of dsData.Tables[0].
            DataTable dtData = new DataTable();
            string strValue = string.Empty;
            string strAreaColumn = string.Empty, strBranchColumn = string.Empty;
            string strPartyColumn = string.Empty;

            try
            {
                // This query runs on odbcconn, but the per-cell lookups below run on conUrl.
                // conUrl must already be open, because ExecuteScalar, unlike the adapter's Fill,
                // does not open a closed connection.
                strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId =?  and Visible=? order by Sequence";
                cm = new OdbcCommand(strQuery, odbcconn);
                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", System.Data.Odbc.OdbcType.Int)).Value = TemplateId;
                cm.Parameters.Add(new OdbcParameter("Visible", System.Data.Odbc.OdbcType.Bit)).Value = 1;
                GloballyDa = new OdbcDataAdapter(cm);
                DataSet dsTemp = new DataSet();
                GloballyDa.Fill(dsTemp);
                for (int i = 0; i < dsTemp.Tables[0].Rows.Count; i++)
                {
                    // Column names come straight from columnname. A repeated name makes
                    // Columns.Add throw, which the catch wraps.
                    dtData.Columns.Add(dsTemp.Tables[0].Rows[i]["columnname"].ToString());
                }

                // Every lookup inside this loop runs again for each input row. A template with an
                // AREA column and 100 input rows runs that column-name query 100 times.
                for (int j = 0; j < dsData.Tables[0].Rows.Count; j++)
                {
                    DataRow dr = dtData.NewRow();
                    for (int k = 0; k < dsTemp.Tables[0].Rows.Count; k++)
                    {
                        strValue = string.Empty;
                        // ReferenceTable is tested before BaseTableColumn. A SUBGROUPMASTER column
                        // therefore never reaches the NAME or DefaultValue paths, even when its
                        // BaseTableColumn is NAME.
                        if (dsTemp.Tables[0].Rows[k]["ReferenceTable"].ToString().ToUpper() == "SUBGROUPMASTER")
                        {
                            if (dsTemp.Tables[0].Rows[k]["GroupId"].ToString().ToUpper() == "AREA")
                            {
                                // This finds which column of the source template carries the AREA
                                // group, then copies the current input row's cell from that column
                                // unchanged.
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and groupid=?";
                                cm = new OdbcCommand(strQuery, conUrl);
                                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", System.Data.Odbc.OdbcType.Int)).Value = SourceTemplateId;
                                cm.Parameters.Add(new OdbcParameter("groupid", System.Data.Odbc.OdbcType.VarChar)).Value = "AREA";
                                strAreaColumn = Convert.ToString(cm.ExecuteScalar());
                                // If the source template has no AREA column, no name is found and
                                // indexing the input row by it throws. That ends the whole method
                                // through the catch.
                                strValue = dsData.Tables[0].Rows[j][strAreaColumn].ToString();

                            }
                            else if (dsTemp.Tables[0].Rows[k]["GroupId"].ToString().ToUpper() == "BRANCH")
                            {
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and groupid=?";
                                cm = new OdbcCommand(strQuery, conUrl);
                                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", System.Data.Odbc.OdbcType.Int)).Value = SourceTemplateId;
                                cm.Parameters.Add(new OdbcParameter("groupid", System.Data.Odbc.OdbcType.VarChar)).Value = "BRANCH";
                                strBranchColumn = Convert.ToString(cm.ExecuteScalar());
                                // BRANCH works like AREA: the input cell under the source
                                // template's BRANCH column is copied unchanged.
                                strValue = dsData.Tables[0].Rows[j][strBranchColumn].ToString();
                            }
                            else
                            {
                                // For any other group, the cell gets the Id of that group's
                                // subgroup flagged isdefault '1', so it is the same for every row.
                                // If no subgroup is flagged, Convert.ToString turns the null
                                // scalar into an empty cell.
                                strQuery = "select Id from subgroupmaster where groupid=? and isdefault =?";
                                cm = new OdbcCommand(strQuery, conUrl);
                                cm.Parameters.Add(new OdbcParameter("groupid", System.Data.Odbc.OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[k]["GroupId"].ToString();
                                cm.Parameters.Add(new OdbcParameter("isdefault", System.Data.Odbc.OdbcType.VarChar)).Value = "1";
                                strValue = Convert.ToString(cm.ExecuteScalar());
                            }
                        }
                        else if (dsTemp.Tables[0].Rows[k]["BaseTableColumn"].ToString().ToUpper() == "NAME")
                        {
                            // A NAME column is filled from whichever source column maps to the
                            // Alias base-table column.
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTableColumn=?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("TemplateMasterId", System.Data.Odbc.OdbcType.Int)).Value = SourceTemplateId;
                            cm.Parameters.Add(new OdbcParameter("BaseTableColumn", System.Data.Odbc.OdbcType.VarChar)).Value = "Alias";
                            strPartyColumn = Convert.ToString(cm.ExecuteScalar());
                            strValue = dsData.Tables[0].Rows[j][strPartyColumn].ToString();

                            // Example: an Alias value of ABC becomes NEWPARTY_ABC when BaseTable
                            // is UserMaster and NEWPRODUCT_ABC when it is ItemMaster. For any
                            // other base table it stays ABC.
                            if (dsTemp.Tables[0].Rows[k]["BaseTable"].ToString().ToUpper() == "USERMASTER")
                            {
                                strValue = "NEWPARTY_" + strValue;
                            }
                            else if (dsTemp.Tables[0].Rows[k]["BaseTable"].ToString().ToUpper() == "ITEMMASTER")
                            {
                                strValue = "NEWPRODUCT_" + strValue;
                            }
                        }
                        else if (dsTemp.Tables[0].Rows[k]["DefaultValue"].ToString() == null)
                        {
                            strValue = "";
                        }
                        else
                        {
                            // DefaultValue is copied as text, and a DBNull DefaultValue becomes an
                            // empty string through ToString here.
                            strValue = dsTemp.Tables[0].Rows[k]["DefaultValue"].ToString();
                        }
                        // Cells are addressed by column name, which matches the columns added
                        // above because both come from the same dsTemp rows.
                        dr[dsTemp.Tables[0].Rows[k]["columnname"].ToString()] = strValue;
                    }
                    dtData.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateDefaultData() for templateId:" + TemplateId, ex.ToString());
                // The original error is kept as the InnerException, and the message is the same
                // fixed text for every template.
                throw new Exception("Error while creating Unknown Party for Distributor.", ex);
            }
            return dtData;

        }
        /// <summary>
        /// Create Default Party Data
        /// </summary>
        private DataTable CreateDefaultPartyData(string TemplateId, DataTable dtData, string SourceTemplateId)
        {
            // Works like CreateDefaultData, with four differences. It reads every template detail
            // row (no Visible filter) and takes its input from a DataTable. It maps areas through
            // the area tree. It adds the DIVISION, ERPCODE and contact-field rules.
            DataTable dtPartyData = new DataTable();
            string strValue = string.Empty;
            string strAreaColumn = string.Empty, strBranchColumn = string.Empty;
            string strPartyColumn = string.Empty;
            string basetableColumn = string.Empty;

            try
            {
                // Unlike CreateDefaultData, the template itself is also read through conUrl.
                strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId = ? order by Sequence";
                cm = new OdbcCommand(strQuery, conUrl);
                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", System.Data.Odbc.OdbcType.Int)).Value = TemplateId;
                GloballyDa = new OdbcDataAdapter(cm);
                DataSet dsTemp = new DataSet();
                GloballyDa.Fill(dsTemp);
                for (int i = 0; i < dsTemp.Tables[0].Rows.Count; i++)
                {
                    dtPartyData.Columns.Add(dsTemp.Tables[0].Rows[i]["columnname"].ToString());

                }

                for (int j = 0; j < dtData.Rows.Count; j++)
                {
                    DataRow dr = dtPartyData.NewRow();
                    for (int k = 0; k < dsTemp.Tables[0].Rows.Count; k++)
                    {
                        strValue = string.Empty;
                        // The upper-cased base-table column is kept so the contact-field test
                        // below can compare it against several names at once.
                        basetableColumn = dsTemp.Tables[0].Rows[k]["BaseTableColumn"].ToString().ToUpper();

                        if (dsTemp.Tables[0].Rows[k]["ReferenceTable"].ToString().ToUpper() == "SUBGROUPMASTER")
                        {
                            if (dsTemp.Tables[0].Rows[k]["GroupId"].ToString().ToUpper() == "AREA")
                            {
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and groupid=?";
                                cm = new OdbcCommand(strQuery, conUrl);
                                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", System.Data.Odbc.OdbcType.Int)).Value = SourceTemplateId;
                                cm.Parameters.Add(new OdbcParameter("groupid", System.Data.Odbc.OdbcType.VarChar)).Value = "AREA";
                                strAreaColumn = Convert.ToString(cm.ExecuteScalar());
                                // The input row's area text is first located through the source
                                // template's AREA column, exactly as in CreateDefaultData.
                                strValue = dtData.Rows[j][strAreaColumn].ToString();

                                // The trimmed area text is passed to fnGetTreeAreaChildren. The
                                // cell gets the first areacode it returns whose arealevel converts
                                // to 7, or an empty string if none matches.
                                strQuery = "select top 1 areacode from fnGetTreeAreaChildren(?) where convert(int,arealevel) = ?";
                                cm = new OdbcCommand(strQuery, conUrl);
                                cm.Parameters.Add(new OdbcParameter("Code", System.Data.Odbc.OdbcType.VarChar)).Value = strValue.Trim();
                                cm.Parameters.Add(new OdbcParameter("arealevel", System.Data.Odbc.OdbcType.VarChar)).Value = "7";
                                strValue = Convert.ToString(cm.ExecuteScalar());
                            }
                            else if (dsTemp.Tables[0].Rows[k]["GroupId"].ToString().ToUpper() == "BRANCH")
                            {
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and groupid=?";
                                cm = new OdbcCommand(strQuery, conUrl);
                                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", System.Data.Odbc.OdbcType.Int)).Value = SourceTemplateId;
                                cm.Parameters.Add(new OdbcParameter("groupid", System.Data.Odbc.OdbcType.VarChar)).Value = "BRANCH";
                                strBranchColumn = Convert.ToString(cm.ExecuteScalar());
                                strValue = dtData.Rows[j][strBranchColumn].ToString();
                            }
                            else if (dsTemp.Tables[0].Rows[k]["GroupId"].ToString().ToUpper() == "DIVISION")
                            {
                                // DIVISION needs no lookup: every row gets the fixed value ALL.
                                strValue = "ALL";
                            }
                            else
                            {
                                strQuery = "select Id from subgroupmaster where groupid=? and isdefault =?";
                                cm = new OdbcCommand(strQuery, conUrl);
                                cm.Parameters.Add(new OdbcParameter("groupid", System.Data.Odbc.OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[k]["GroupId"].ToString();
                                cm.Parameters.Add(new OdbcParameter("isdefault", System.Data.Odbc.OdbcType.VarChar)).Value = "1";
                                strValue = Convert.ToString(cm.ExecuteScalar());
                            }
                        }
                        else if (dsTemp.Tables[0].Rows[k]["BaseTableColumn"].ToString().ToUpper() == "NAME")
                        {
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTableColumn=?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("TemplateMasterId", System.Data.Odbc.OdbcType.Int)).Value = SourceTemplateId;
                            cm.Parameters.Add(new OdbcParameter("BaseTableColumn", System.Data.Odbc.OdbcType.VarChar)).Value = "Alias";
                            strPartyColumn = Convert.ToString(cm.ExecuteScalar());
                            strValue = dtData.Rows[j][strPartyColumn].ToString();
                            // Here the prefix is always NEWPARTY_, whatever the template's
                            // BaseTable says.
                            strValue = "NEWPARTY_" + strValue;
                        }
                        else if (dsTemp.Tables[0].Rows[k]["BaseTableColumn"].ToString().ToUpper() == "ERPCODE")
                        {
                            Boolean blnBlankERPCode = false;

                            // The BlankERPCode setting is read again for each row, from the Name
                            // column of settings.
                            strQuery = "select Name from settings where Id = ?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("Id", System.Data.Odbc.OdbcType.VarChar)).Value = "BlankERPCode";
                            String retBlank = Convert.ToString(cm.ExecuteScalar());

                            // A blank or missing setting leaves the flag false, so the code is
                            // copied. Convert.ToBoolean accepts True or False in any letter case.
                            // A value such as 1 or yes throws a FormatException, which aborts the
                            // whole table through the catch.
                            if (retBlank.Trim() != "")
                                blnBlankERPCode = Convert.ToBoolean(retBlank.Trim());

                            if (blnBlankERPCode)
                            {
                                strValue = "";
                            }
                            else
                            {
                                // With the setting off, the ERP code is copied from the input cell
                                // under the source template's ERPCode column.
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTableColumn=?";
                                cm = new OdbcCommand(strQuery, conUrl);
                                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", System.Data.Odbc.OdbcType.Int)).Value = SourceTemplateId;
                                cm.Parameters.Add(new OdbcParameter("BaseTableColumn", System.Data.Odbc.OdbcType.VarChar)).Value = "ERPCode";
                                strPartyColumn = Convert.ToString(cm.ExecuteScalar());
                                strValue = dtData.Rows[j][strPartyColumn].ToString();
                            }

                        }
                        else if (basetableColumn == "ADDRESS" || basetableColumn == "PIN" || basetableColumn == "TELEPHONE" || basetableColumn == "FAX" || basetableColumn == "EMAILID" || basetableColumn == "CONTACTPERSON" || basetableColumn == "ISACTIVE")
                        {
                            // Each contact field is copied from the source column mapped to the
                            // same base-table column. The upper-cased name, for example ADDRESS,
                            // is passed as the parameter.
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTableColumn=?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("TemplateMasterId", System.Data.Odbc.OdbcType.Int)).Value = SourceTemplateId;
                            cm.Parameters.Add(new OdbcParameter("BaseTableColumn", System.Data.Odbc.OdbcType.VarChar)).Value = basetableColumn;
                            strPartyColumn = Convert.ToString(cm.ExecuteScalar());
                            strValue = dtData.Rows[j][strPartyColumn].ToString();

                        }
                        else if (dsTemp.Tables[0].Rows[k]["DefaultValue"].ToString() == null)
                        {
                            strValue = "";
                        }
                        else
                        {
                            // Columns matching none of the rules above take the template's
                            // DefaultValue, the same for every row.
                            strValue = dsTemp.Tables[0].Rows[k]["DefaultValue"].ToString();
                        }
                        dr[dsTemp.Tables[0].Rows[k]["columnname"].ToString()] = strValue;
                    }
                    // The row is added only after every template column has been filled. A lookup
                    // failing mid-row throws before the add and leaves no partly filled row.
                    dtPartyData.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateDefaultData() for templateId:" + TemplateId, ex.ToString());
                throw new Exception("Error while creating Unknown Party for Distributor.", ex);
            }
            return dtPartyData;
        }
       /// <summary>
        /// Create Default Supplier Data
        /// </summary>
        private DataTable CreateDefaultSupplierData(string TemplateId, DataTable dtData, string SourceTemplateId)
        {
            // Follows CreateDefaultPartyData except that names get the NEWSUPPLIER_ prefix and
            // there is no DIVISION case. A DIVISION subgroup column therefore falls through to its
            // group's default subgroup Id.
            DataTable dtPartyData = new DataTable();
            // This local strQuery hides the class field, so these queries leave the field
            // untouched. cm and GloballyDa are still the shared page fields.
            string strQuery = string.Empty;
            string strValue = string.Empty;
            string strAreaColumn = string.Empty, strBranchColumn = string.Empty;
            string strPartyColumn = string.Empty;
            string basetableColumn = string.Empty;

            try
            {
                // All template detail rows are read on conUrl, with no Visible filter, ordered by
                // Sequence.
                strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId=? order by Sequence";
                cm = new OdbcCommand(strQuery, conUrl);
                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", System.Data.Odbc.OdbcType.Int)).Value = TemplateId;
                GloballyDa = new OdbcDataAdapter(cm);
                DataSet dsTemp = new DataSet();
                GloballyDa.Fill(dsTemp);
                for (int i = 0; i < dsTemp.Tables[0].Rows.Count; i++)
                {
                    dtPartyData.Columns.Add(dsTemp.Tables[0].Rows[i]["columnname"].ToString());
                }

                for (int j = 0; j < dtData.Rows.Count; j++)
                {
                    DataRow dr = dtPartyData.NewRow();
                    for (int k = 0; k < dsTemp.Tables[0].Rows.Count; k++)
                    {
                        strValue = string.Empty;
                        basetableColumn = dsTemp.Tables[0].Rows[k]["BaseTableColumn"].ToString().ToUpper();

                        if (dsTemp.Tables[0].Rows[k]["ReferenceTable"].ToString().ToUpper() == "SUBGROUPMASTER")
                        {
                            if (dsTemp.Tables[0].Rows[k]["GroupId"].ToString().ToUpper() == "AREA")
                            {
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and groupid=?";
                                cm = new OdbcCommand(strQuery, conUrl);
                                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", System.Data.Odbc.OdbcType.Int)).Value = SourceTemplateId;
                                cm.Parameters.Add(new OdbcParameter("groupid", System.Data.Odbc.OdbcType.VarChar)).Value = "AREA";
                                strAreaColumn = Convert.ToString(cm.ExecuteScalar());
                                // The area text is taken from the input row through the source
                                // template's AREA column, then mapped below.
                                strValue = dtData.Rows[j][strAreaColumn].ToString();

                                // As in the party method, the trimmed area is mapped to the first
                                // areacode fnGetTreeAreaChildren yields at arealevel 7. The cell
                                // is empty if there is none.
                                strQuery = "select top 1 areacode from fnGetTreeAreaChildren(?) where convert(int,arealevel) = ?";
                                cm = new OdbcCommand(strQuery, conUrl);
                                cm.Parameters.Add(new OdbcParameter("areacode", System.Data.Odbc.OdbcType.VarChar)).Value = strValue.Trim();
                                cm.Parameters.Add(new OdbcParameter("arealevel", System.Data.Odbc.OdbcType.VarChar)).Value = "7";
                                strValue = Convert.ToString(cm.ExecuteScalar());
                            }
                            else if (dsTemp.Tables[0].Rows[k]["GroupId"].ToString().ToUpper() == "BRANCH")
                            {
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and groupid=?";
                                cm = new OdbcCommand(strQuery, conUrl);
                                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", System.Data.Odbc.OdbcType.Int)).Value = SourceTemplateId;
                                cm.Parameters.Add(new OdbcParameter("groupid", System.Data.Odbc.OdbcType.VarChar)).Value = "BRANCH";
                                strBranchColumn = Convert.ToString(cm.ExecuteScalar());
                                // BRANCH is copied unchanged from the input row through the source
                                // template's BRANCH column.
                                strValue = dtData.Rows[j][strBranchColumn].ToString();
                            }
                            else
                            {
                                // Every other group, DIVISION included, gets the Id of its
                                // subgroup flagged isdefault '1'.
                                strQuery = "select Id from subgroupmaster where groupid=? and isdefault = ?";
                                cm = new OdbcCommand(strQuery, conUrl);
                                cm.Parameters.Add(new OdbcParameter("groupid", System.Data.Odbc.OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[k]["GroupId"].ToString();
                                cm.Parameters.Add(new OdbcParameter("isdefault", System.Data.Odbc.OdbcType.VarChar)).Value = "1";
                                strValue = Convert.ToString(cm.ExecuteScalar());
                            }
                        }
                        else if (dsTemp.Tables[0].Rows[k]["BaseTableColumn"].ToString().ToUpper() == "NAME")
                        {
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTableColumn=?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("TemplateMasterId", System.Data.Odbc.OdbcType.Int)).Value = SourceTemplateId;
                            cm.Parameters.Add(new OdbcParameter("BaseTableColumn", System.Data.Odbc.OdbcType.VarChar)).Value = "Alias";
                            strPartyColumn = Convert.ToString(cm.ExecuteScalar());
                            strValue = dtData.Rows[j][strPartyColumn].ToString();
                            // Example: an Alias value of XYZ becomes NEWSUPPLIER_XYZ.
                            strValue = "NEWSUPPLIER_" + strValue;
                        }
                        else if (dsTemp.Tables[0].Rows[k]["BaseTableColumn"].ToString().ToUpper() == "ERPCODE")
                        {
                            Boolean blnBlankERPCode = false;

                            strQuery = "select Name from settings where Id = ?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("Id", System.Data.Odbc.OdbcType.VarChar)).Value = "BlankERPCode";
                            // This reads the same BlankERPCode setting row as the party method, so
                            // one setting decides whether both parties and suppliers get blank ERP
                            // codes.
                            String retBlank = Convert.ToString(cm.ExecuteScalar());

                            if (retBlank.Trim() != "")
                                blnBlankERPCode = Convert.ToBoolean(retBlank.Trim());

                            if (blnBlankERPCode)
                            {
                                strValue = "";
                            }
                            else
                            {
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTableColumn=?";
                                cm = new OdbcCommand(strQuery, conUrl);
                                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", System.Data.Odbc.OdbcType.Int)).Value = SourceTemplateId;
                                cm.Parameters.Add(new OdbcParameter("BaseTableColumn", System.Data.Odbc.OdbcType.VarChar)).Value = "ERPCode";
                                strPartyColumn = Convert.ToString(cm.ExecuteScalar());
                                // With the setting off, the supplier's ERP code is the input cell
                                // under the source template's ERPCode column.
                                strValue = dtData.Rows[j][strPartyColumn].ToString();
                            }

                        }
                        else if (basetableColumn == "ADDRESS" || basetableColumn == "PIN" || basetableColumn == "TELEPHONE" || basetableColumn == "FAX" || basetableColumn == "EMAILID" || basetableColumn == "CONTACTPERSON" || basetableColumn == "ISACTIVE")
                        {
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTableColumn=?";
                            cm = new OdbcCommand(strQuery, conUrl);
                            cm.Parameters.Add(new OdbcParameter("TemplateMasterId", System.Data.Odbc.OdbcType.Int)).Value = SourceTemplateId;
                            cm.Parameters.Add(new OdbcParameter("BaseTableColumn", System.Data.Odbc.OdbcType.VarChar)).Value = basetableColumn;
                            strPartyColumn = Convert.ToString(cm.ExecuteScalar());
                            // Contact fields copy the input cell under the source column mapped to
                            // the same upper-cased base-table column.
                            strValue = dtData.Rows[j][strPartyColumn].ToString();

                        }
                        else if (dsTemp.Tables[0].Rows[k]["DefaultValue"].ToString() == null)
                        {
                            strValue = "";
                        }
                        else
                        {
                            // Remaining columns take the template's DefaultValue as text, and a
                            // DBNull value becomes an empty string.
                            strValue = dsTemp.Tables[0].Rows[k]["DefaultValue"].ToString();
                        }
                        dr[dsTemp.Tables[0].Rows[k]["columnname"].ToString()] = strValue;
                    }
                    // Rows are added in input order, so row j of the result corresponds to row j
                    // of dtData.
                    dtPartyData.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                // Like the party and default-data methods, the failure is rethrown after it is
                // logged, so the caller does not import a partial table.
                exp.WriteToLog("DistributorDetails.aspx.cs :CreateDefaultData() ", ex.ToString());
                throw new Exception("Error while creating Unknown Supplier for Distributor.", ex);
            }
            return dtPartyData;
        }
    }

}

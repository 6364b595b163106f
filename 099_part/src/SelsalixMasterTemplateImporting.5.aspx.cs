/*
 * Handles the error-file downloads and the validate-then-update flow of a master-data import page,
 * and builds new-record rows for parties, suppliers and products from template metadata. The
 * Create helpers read the field list of a target template from SelsalixTemplateDetails and fill
 * one output row per input row. Each cell is filled by copying a matched column of a source
 * template, prefixing a name, reading a default from the database or taking the field's
 * DefaultValue. Validation leaves valid and invalid rows in ViewState and hands the valid rows
 * plus a flag to the import click through Session; the import click consumes and clears that
 * Session state, so validation has to run first. Both download handlers write the invalid rows
 * from ViewState to a temporary CSV, stream it to the browser inside a zip and delete the CSV.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using System.Configuration;
using prjGridNavigator;
using Ionic.Zip;


    public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page
    {
        #region Button Click Events
        #region private functions

        /// <summary>
        /// Returns an empty table with the same columns, types and constraints as the input; Clone
        /// copies the schema only, so no rows come across.
        /// </summary>
        private DataTable CloneTable(DataTable originalTable)
        {
            //We are interested only in columns.
            DataTable newTable = originalTable.Clone();
            return newTable;
        }
        /// <summary>
        /// Writes the invalid rows kept in ViewState under "dtInvalidRecords" to a CSV on the
        /// server, sends it inside a zip as an attachment and removes the CSV. Any exception,
        /// including a missing table in ViewState, is only logged, so the user gets neither a file
        /// nor a message.
        /// </summary>
        protected void btnDownloadIncorrectData_Click(object sender, EventArgs e)
        {

            // The name joins the session user name, "_Import", the chosen template's display text,
            // "_Error_" and a timestamp in yyyyMMMddhhmmss form: four-digit year, abbreviated
            // month name, day, then hour on the 12-hour clock, minutes and seconds.
            string fileName = (string)Session["UserName"] + "_Import" + rblTemplates.SelectedItem.Text + "_Error_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            // The CSV lives in the DirectoryName folder of the application only until it has been
            // zipped into the response.
            string path = Server.MapPath(DirectoryName + "\\" + fileName);
            string strline = string.Empty;
            string header = string.Empty;
            DataTable dtErrorFile;
            try
            {
                // A missing ViewState entry casts to null, and the Rows access below then throws,
                // which lands in the catch.
                dtErrorFile = (DataTable)ViewState["dtInvalidRecords"];
                // Passing false truncates any existing file of the same name instead of appending
                // to it.
                StreamWriter objswitchReport = new StreamWriter(path, false);

                // header and strline are rebuilt on every row, but header only collects names when
                // i is 0, so the header line is written once, before the first data row. Example:
                // columns Code, Name and rows (P1, Alpha), (P2, Beta) give the lines "Code,Name",
                // "P1,Alpha" and "P2,Beta". With zero rows the file stays empty, without even a
                // header.
                for (int i = 0; i < dtErrorFile.Rows.Count; i++)
                       {
                               strline = "";
                        header = "";
                        for (int j = 0; j < dtErrorFile.Columns.Count; j++)
                                   {
                                       if (i == 0)
                                       {
                                           header = header + dtErrorFile.Columns[j].ColumnName + ",";
                                       }
                                       // Values go in as ToString returns them, with no quoting or
                                       // escaping; a DBNull cell becomes an empty field.
                                       strline = strline + dtErrorFile.Rows[i][j].ToString() + ",";
                                   }

                        if (header.Length > 0)
                        {
                            // Drops the comma appended after the last column name.
                            header = header.Substring(0, header.Length - 1);
                            objswitchReport.Write(header);
                            objswitchReport.Write(objswitchReport.NewLine);
                        }

                        if (strline.Length > 0)
                        {
                            // Drops the comma appended after the last value.
                            strline = strline.Substring(0,strline.Length - 1);
                            objswitchReport.Write(strline);
                            objswitchReport.Write(objswitchReport.NewLine);
                       }
                           
                   }
                     
                // Closing flushes the writer and releases the file, which has to happen before the
                // zip reads it and before it is deleted.
                objswitchReport.Close();

                //File Download code here
                using (ZipFile zip = new ZipFile())
                {
                    // With AsNecessary, DotNetZip switches to its alternate encoding for an entry
                    // name only when the default encoding cannot represent that name.
                    zip.AlternateEncodingUsage = ZipOption.AsNecessary;
                    // Creates the folder entry that the CSV is placed in on the next line.
                    zip.AddDirectoryByName("ErrorFiles");

                    // DotNetZip records only the path here and reads the file during Save, so the
                    // CSV must still exist until after the save.
                    zip.AddFile(path, "ErrorFiles");
                    // Discards any buffered page output so the response body carries only the zip
                    // bytes.
                    Response.Clear();

                    // The zip name uses HH, the 24-hour clock, unlike the CSV name.
                    string filename = string.Format("ErrorFiles_{0}.zip", DateTime.Now.ToString("dd-MMM-yyyy-HHmmss"));


                    Response.ContentType = "application/zip";
                    // The attachment disposition makes the browser offer a download named
                    // ErrorFiles_ followed by the timestamp.
                    Response.AddHeader("content-disposition", "attachment; filename=" + filename);
                    zip.Save(Response.OutputStream);
                    Response.Flush();
                    // Stops ASP.NET from sending the page's rendered markup after the zip bytes,
                    // which would corrupt the archive.
                    Response.SuppressContent = true;
                    // Deletion follows Save and Flush because the archive content is read from
                    // this file while saving.
                    System.IO.File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                // Logs the full exception text, including the stack trace, under this handler's
                // name.
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :btnDownloadIncorrectData_Click()", ex.ToString());
            }
     
        }

   
        /// <summary>
        /// Builds one row per row of dsData.Tables[0], with one column for each visible field of
        /// template TemplateId in Sequence order. For each cell the first matching rule wins: a
        /// SUBGROUPMASTER field with group AREA or BRANCH copies the value from the source
        /// template's column of that group; any other subgroup field takes the default subgroup Id;
        /// a NAME field copies the source Alias value with a prefix; everything else takes the
        /// field's DefaultValue. Any failure is logged and rethrown wrapped, so callers never get a
        /// partial table.
        /// </summary>
        private DataTable CreateDefaultData(string TemplateId,DataSet dsData,string SourceTemplateId)
        {
            DataTable resultDataTable = new DataTable();
            string strClmnvaue = string.Empty;
            string AreaClmnName = "";
            string BranchClmnName = "";
            string NameClmName = "";

            string refName = string.Empty;

            try
            {
                // Visible=1 keeps hidden fields out of the result; the other Create helpers read
                // every field. strQuery is shared page state and is overwritten again by each
                // lookup below.
                strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId = " + TemplateId + "  and Visible=1 " + "order by Sequence";
                // Only the first table of the returned DataSet is used; its rows are the template
                // fields that drive both the columns and the per-cell rules.
                DataSet dsTemplateInfo = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"", strQuery);

                for (int i = 0; i < dsTemplateInfo.Tables[0].Rows.Count; i++) {
                    // Columns are named after the template's columnname values; two fields with
                    // the same name make Columns.Add throw, which ends in the catch.
                    resultDataTable.Columns.Add(dsTemplateInfo.Tables[0].Rows[i]["columnname"].ToString());
                }
              
                //Here need to insert Unknown Id
                for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                {
                    // NewRow gives a row with this table's schema; it becomes part of the table
                    // only at Rows.Add after the inner loop.
                    DataRow dr = resultDataTable.NewRow();
                    // The inner loop walks the template fields in the same order the columns were
                    // created, so each j fills the column made for that field.
                    for (int j = 0; j < dsTemplateInfo.Tables[0].Rows.Count; j++)
                    {
                        // Reset per cell so a value from the previous field never carries over.
                        strClmnvaue = string.Empty;
                        
                            // The branches form a priority chain: a subgroup reference beats a
                            // NAME column, and DefaultValue only applies when neither matches.
                            if (dsTemplateInfo.Tables[0].Rows[j]["ReferenceTable"].ToString().ToUpper() == "SUBGROUPMASTER")
                            {
                                if (dsTemplateInfo.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "AREA")
                                {
                                    // Finds which column of the source template carries the AREA
                                    // group; the lookup runs again for every input row because it
                                    // sits inside the row loop.
                                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + SourceTemplateId + " and groupid='AREA'";
                                    AreaClmnName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                
                                    // If the returned name is not a column of dsData, the indexer
                                    // throws ArgumentException and the method ends in the catch.
                                    strClmnvaue = (dsData.Tables[0].Rows[i][AreaClmnName]).ToString();
                                                            
                                }
                                else if (dsTemplateInfo.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "BRANCH")
                                {
                                    // Same lookup as for AREA, against the source template's
                                    // BRANCH column; the value is copied unchanged.
                                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + SourceTemplateId + " and groupid='BRANCH'";
                                    BranchClmnName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                    strClmnvaue = (dsData.Tables[0].Rows[i][BranchClmnName]).ToString();

                                }
                                else
                                {
                                    // Any other group uses the Id of its subgroup flagged
                                    // isdefault='1', so every output row gets the same value in
                                    // this column.
                                    strQuery = "select Id from subgroupmaster where groupid='" + dsTemplateInfo.Tables[0].Rows[j]["GroupId"].ToString() + "' and isdefault ='1'";
                                    strClmnvaue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                }
                            }
                            else if (dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "NAME")
                            {
                                    // The name comes from the source template's Alias column: an
                                    // alias "Metro Stores" becomes "NEWPARTY_Metro Stores" for a
                                    // UserMaster field and "NEWPRODUCT_Metro Stores" for an
                                    // ItemMaster field, while other base tables keep the bare
                                    // alias.
                                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + SourceTemplateId + " and BaseTableColumn='Alias'";
                                    NameClmName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                    strClmnvaue = (dsData.Tables[0].Rows[i][NameClmName]).ToString();
                                    if (dsTemplateInfo.Tables[0].Rows[j]["BaseTable"].ToString().ToUpper() == "USERMASTER")
                                    {
                                        strClmnvaue = "NEWPARTY_"+ strClmnvaue;
                                    }
                                    else if(dsTemplateInfo.Tables[0].Rows[j]["BaseTable"].ToString().ToUpper() == "ITEMMASTER")
                                    {
                                        strClmnvaue = "NEWPRODUCT_"+ strClmnvaue; 
                                    }
                                
                            }
                            else if (dsTemplateInfo.Tables[0].Rows[j]["DefaultValue"].ToString() == null)
                            {
                                strClmnvaue = "";
                            }
                            else
                            {
                                // A DBNull default converts to an empty string here, so a field
                                // without a default yields "".
                                strClmnvaue = dsTemplateInfo.Tables[0].Rows[j]["DefaultValue"].ToString();
                            }
  
                            // Cells are addressed by name, which matches because the columns were
                            // created from the same columnname values.
                            dr[dsTemplateInfo.Tables[0].Rows[j]["columnname"].ToString()] = strClmnvaue;

                        

                    }
                    resultDataTable.Rows.Add(dr);
                }
                return resultDataTable;

            }



            catch (Exception e)
            {

                // Logs with the template id so the failing template can be identified.
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateDefaultData() for templateId:" + TemplateId, e.ToString());
                // The original exception is kept as InnerException of the one that is rethrown.
                throw new Exception("Error while creating Unknown Party for Distributor.", e);


            }
     }
        /// <summary>
        /// Builds one party row per row of dtData, with one column for every field of template
        /// TemplateId in Sequence order, hidden ones included. Compared with CreateDefaultData,
        /// AREA values are mapped to a level-7 area code, DIVISION fields get "ALL", the name
        /// prefix is always NEWPARTY_, the ERP code follows the BlankERPCode setting and contact
        /// columns are copied from the source. Failures are logged and rethrown wrapped.
        /// </summary>
        private DataTable CreateDefaultPartyData(string TemplateId, DataTable dtData,string SourceTemplateId)
        {
            DataTable resultDataTable = new DataTable();
            string strClmValue = string.Empty;
            string AreaClmnName = string.Empty;
            string BranchClmnName= string.Empty;
            string NameClmName= string.Empty;
            string pageName= string.Empty;
            string baseTableColumn = string.Empty;
            string ErpCode = string.Empty;
            string strLoopClmname = string.Empty;

            try
            {
              
                // No Visible filter here, so hidden template fields also get columns.
                strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId = " + TemplateId + "  " + "order by Sequence";
                DataSet dsTemplateInfo = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"", strQuery);

                for (int i = 0; i < dsTemplateInfo.Tables[0].Rows.Count; i++) {
                    resultDataTable.Columns.Add(dsTemplateInfo.Tables[0].Rows[i]["columnname"].ToString());
                }
            
                //Here need to insert Unknown Id
                for (int i = 0; i < dtData.Rows.Count; i++)
                {
                    DataRow dr = resultDataTable.NewRow();
                    for (int j = 0; j < dsTemplateInfo.Tables[0].Rows.Count; j++)
                    {
                        strClmValue = string.Empty;
                        // Upper-cased once per field so the contact-column test below compares
                        // without regard to case.
                        baseTableColumn = dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper();
                        // First match wins: subgroup reference, then NAME, then ERPCODE, then the
                        // contact columns, then DefaultValue.
                        if (dsTemplateInfo.Tables[0].Rows[j]["ReferenceTable"].ToString().ToUpper() == "SUBGROUPMASTER")
                        {
                            if (dsTemplateInfo.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "AREA")
                            {
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + SourceTemplateId + " and groupid='AREA'";
                                // Names the source template's AREA column; this query runs again
                                // for every input row.
                                AreaClmnName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                strClmValue = (dtData.Rows[i][AreaClmnName]).ToString();
                                // The source area value, trimmed and with single quotes doubled so
                                // it stays one SQL literal, is passed to fnGetTreeAreaChildren,
                                // and the cell takes the first areacode returned at arealevel 7.
                                // Example: an input of O'Hare goes into the query as 'O''Hare'.
                                strClmValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],"select top 1 areacode from fnGetTreeAreaChildren('"+ strClmValue.Trim().Replace("'", "''") +"') where convert(int,arealevel) = 7");
                          
                            }
                            else if (dsTemplateInfo.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "BRANCH")
                            {
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + SourceTemplateId + " and groupid='BRANCH'";
                                BranchClmnName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                // Branch values are copied unchanged from the source column,
                                // without any tree mapping.
                                strClmValue = (dtData.Rows[i][BranchClmnName]).ToString();


                            }
                            else if (dsTemplateInfo.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "DIVISION")
                            {
                                // Every new party gets the literal "ALL" for a DIVISION field,
                                // with no lookup.
                                strClmValue = "ALL"; 

                            }
                            
                                else
                                {
                                    // Groups other than AREA, BRANCH and DIVISION take the Id of
                                    // their subgroup flagged isdefault='1'.
                                    strQuery = "select Id from subgroupmaster where groupid='" + dsTemplateInfo.Tables[0].Rows[j]["GroupId"].ToString() + "' and isdefault ='1'";
                                    strClmValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                }
                            }
                            else if (dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "NAME")
                            {
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + SourceTemplateId + " and BaseTableColumn='Alias'";
                                NameClmName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                strClmValue = (dtData.Rows[i][NameClmName]).ToString();
                                // Unlike CreateDefaultData, the NEWPARTY_ prefix is applied
                                // whatever the field's BaseTable is.
                                strClmValue = "NEWPARTY_" + strClmValue;
                            }
                            else if (dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "ERPCODE")
                            {
                                bool isBlank = false;
                                // The BlankERPCode setting decides between leaving the ERP code
                                // empty and copying it from the source template's ERPCode column.
                                strQuery = "select Name from settings where Id = 'BlankERPCode'";
                                string isblank = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                // An empty setting leaves isBlank false, so the code is copied. A
                                // non-empty value must read "true" or "false" in any letter case
                                // after trimming; any other text makes Convert.ToBoolean throw
                                // FormatException, which ends in the catch.
                                if (isblank.Trim() != "")
                                {
                                    isBlank = Convert.ToBoolean(isblank.Trim());
                                }

                                if (isBlank)
                                {
                                    strClmValue = "";
                                }
                                else
                                {
                                    // The column name returned here is then used to index the
                                    // input row; a name missing from dtData throws and lands in
                                    // the catch.
                                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + SourceTemplateId + " and BaseTableColumn='ERPCode'";
                                    ErpCode = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                    strClmValue = (dtData.Rows[i][ErpCode]).ToString();

                                }
                            }
                            else if (baseTableColumn == "ADDRESS" || baseTableColumn == "PIN" || baseTableColumn == "TELEPHONE" || baseTableColumn == "FAX" || baseTableColumn == "EMAILID" || baseTableColumn == "CONTACTPERSON" || baseTableColumn == "ISACTIVE")
                            {
                                // Contact and status fields carry over directly: the query finds
                                // the source template column whose BaseTableColumn has the same
                                // upper-cased name, and ErpCode is reused only to hold that column
                                // name.
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + SourceTemplateId + " and BaseTableColumn='" + baseTableColumn + "'";
                                ErpCode = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                strClmValue = (dtData.Rows[i][ErpCode]).ToString();

                            }
                            else if (dsTemplateInfo.Tables[0].Rows[j]["DefaultValue"].ToString() == null)
                            {
                                strClmValue = "";
                            }
                            else
                            {
                                // Any remaining field takes its template DefaultValue; DBNull
                                // becomes "".
                                strClmValue = dsTemplateInfo.Tables[0].Rows[j]["DefaultValue"].ToString();
                            }

                            dr[dsTemplateInfo.Tables[0].Rows[j]["columnname"].ToString()] = strClmValue;

                        

                    }
                    resultDataTable.Rows.Add(dr);
                }

                return resultDataTable;

            }



            catch (Exception e)
            {

                // Logs with the template id, then wraps and rethrows so callers never receive a
                // partly filled table.
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateDefaultData() for templateId:" + TemplateId, e.ToString());
                throw new Exception("Error while creating Unknown Party for Distributor.", e);


            }
        }
        /// <summary>
        /// Builds one supplier row per row of dtData, with one column for every field of template
        /// TemplateId in Sequence order. It follows CreateDefaultPartyData with three differences:
        /// its queries go through the local strSupplierQuery, not the shared strQuery field; there
        /// is no DIVISION rule, so a DIVISION field takes the default subgroup Id; and names get
        /// the NEWSUPPLIER_ prefix. Failures are logged and rethrown wrapped.
        /// </summary>
        private DataTable CreateDefaultSupplierData(string TemplateId, DataTable dtData,string SourceTemplateId)
        {
            DataTable resultDataTable = new DataTable();
            string strSupplierQuery = string.Empty;
            string strClmValue = string.Empty;
            string AreaClmnName = string.Empty;
            string BranchClmnName= string.Empty;
            string NameClmName= string.Empty;
            string baseTableColumn = string.Empty;
            string ErpCode = string.Empty;

            try
            {
              
                // A local query string, so this method never touches the shared strQuery field.
                strSupplierQuery = "select * from SelsalixTemplateDetails where TemplateMasterId = " + TemplateId + "  " + "order by Sequence";
                DataSet dsTemplateInfo = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"", strSupplierQuery);

                for (int i = 0; i < dsTemplateInfo.Tables[0].Rows.Count; i++) {
                    resultDataTable.Columns.Add(dsTemplateInfo.Tables[0].Rows[i]["columnname"].ToString());
                }
            
                //Here need to insert Unknown Id
                for (int i = 0; i < dtData.Rows.Count; i++)
                {
                    DataRow dr = resultDataTable.NewRow();
                    for (int j = 0; j < dsTemplateInfo.Tables[0].Rows.Count; j++)
                    {
                        strClmValue = string.Empty;
                        // Upper-cased once so the contact-column comparison below ignores case.
                        baseTableColumn = dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper();
                        
                        if (dsTemplateInfo.Tables[0].Rows[j]["ReferenceTable"].ToString().ToUpper() == "SUBGROUPMASTER")
                        {
                            if (dsTemplateInfo.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "AREA")
                            {
                                strSupplierQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + SourceTemplateId + " and groupid='AREA'";
                                AreaClmnName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSupplierQuery);

                                strClmValue = (dtData.Rows[i][AreaClmnName]).ToString();

                                // As for parties, the trimmed source area value, with its quotes
                                // doubled, is resolved to the first level-7 areacode from
                                // fnGetTreeAreaChildren.
                                strClmValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select top 1 areacode from fnGetTreeAreaChildren('" + strClmValue.Trim().Replace("'", "''") + "') where convert(int,arealevel) = 7");

                            }
                            else if (dsTemplateInfo.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "BRANCH")
                            {
                                strSupplierQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + SourceTemplateId + " and groupid='BRANCH'";
                                BranchClmnName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSupplierQuery);

                                // Branch values are copied unchanged from the source template's
                                // BRANCH column.
                                strClmValue = (dtData.Rows[i][BranchClmnName]).ToString();
                            }
                            else
                            {
                                // DIVISION, like every group other than AREA and BRANCH, resolves
                                // to the Id of the subgroup flagged isdefault='1'.
                                strSupplierQuery = "select Id from subgroupmaster where groupid='" + dsTemplateInfo.Tables[0].Rows[j]["GroupId"].ToString() + "' and isdefault ='1'";
                                strClmValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSupplierQuery);
                            }
                        }
                        else if (dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "NAME")
                        {
                            strSupplierQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + SourceTemplateId + " and BaseTableColumn='Alias'";
                            NameClmName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSupplierQuery);

                            strClmValue = (dtData.Rows[i][NameClmName]).ToString();

                                // Example: a source alias "North Depot" becomes "NEWSUPPLIER_North
                                // Depot".
                                strClmValue = "NEWSUPPLIER_" + strClmValue;
                            
                        }
                        else if (dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "ERPCODE")
                        {
                            bool isBlank = false;
                            strSupplierQuery = "select Name from settings where Id = 'BlankERPCode'";
                            string isblank = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSupplierQuery);

                            // An empty setting keeps the ERP code copied from the source; a
                            // non-empty value has to parse as a boolean or the method ends in the
                            // catch.
                            if (isblank.Trim() != "")
                            {
                                isBlank = Convert.ToBoolean(isblank.Trim());
                            }

                            if (isBlank)
                            {
                                strClmValue = "";
                            }
                            else
                            {
                                strSupplierQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + SourceTemplateId + " and BaseTableColumn='ERPCode'";
                                ErpCode = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSupplierQuery);

                                strClmValue = (dtData.Rows[i][ErpCode]).ToString();
                            }
                        }
                        else if (baseTableColumn == "ADDRESS" || baseTableColumn == "PIN" || baseTableColumn == "TELEPHONE" || baseTableColumn == "FAX" || baseTableColumn == "EMAILID" || baseTableColumn == "CONTACTPERSON" || baseTableColumn == "ISACTIVE")
                        {
                            // Looks up the source column with the same BaseTableColumn name;
                            // ErpCode only holds that column name here.
                            strSupplierQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + SourceTemplateId + " and BaseTableColumn='" + baseTableColumn + "'";
                            ErpCode = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSupplierQuery);

                            strClmValue = (dtData.Rows[i][ErpCode]).ToString();

                        }
                        else if (dsTemplateInfo.Tables[0].Rows[j]["DefaultValue"].ToString() == null)
                        {
                            strClmValue = "";
                        }
                        else
                        {
                            // Any remaining field takes its template DefaultValue; a DBNull
                            // default becomes "".
                            strClmValue = dsTemplateInfo.Tables[0].Rows[j]["DefaultValue"].ToString();
                        }
                     
                        dr[dsTemplateInfo.Tables[0].Rows[j]["columnname"].ToString()] = strClmValue;

                        

                    }
                    resultDataTable.Rows.Add(dr);
                }
                return resultDataTable;

            }



            catch (Exception e)
            {

                // This log entry carries no template id, unlike the party and product builders.
                exp.WriteToLog("DistributorDetails.aspx.cs :CreateDefaultData() ", e.ToString());
                // Wraps and rethrows, keeping the original exception as InnerException.
                throw new Exception("Error while creating Unknown Supplier for Distributor.", e);

            }

            return resultDataTable;
        }
        /// <summary>
        /// Builds one product row per row of dtData, with one column for every field of template
        /// TemplateId in Sequence order. Products copy only the alias, active flag and, unless
        /// BlankERPCode says otherwise, the ERP code from the source. Subgroup fields take default
        /// subgroup Ids, several fields read fixed values from the settings table, the reorder
        /// level is 1 and the price, weight, TSMRelevance and IsDashboard fields are 0. Failures
        /// are logged and rethrown wrapped.
        /// </summary>
        private DataTable CreateDefaultProductData(string TemplateId, DataTable dtData, string SourceTemplateId)
        {
            DataTable resultDataTable = new DataTable();
            string strClmValue = string.Empty;
            string AreaClmnName = string.Empty;
            string BranchClmnName= string.Empty;
            string NameClmName= string.Empty;
            string pageName= string.Empty;
            string baseTableColumn = string.Empty;
            string ErpCode = string.Empty;

            try
            {
              
                strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId = " + TemplateId + "  " + "order by Sequence";
                DataSet dsTemplateInfo = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"", strQuery);

                for (int i = 0; i < dsTemplateInfo.Tables[0].Rows.Count; i++) {
                    resultDataTable.Columns.Add(dsTemplateInfo.Tables[0].Rows[i]["columnname"].ToString());
                }
            
                //Here need to insert Unknown Id
                for (int i = 0; i < dtData.Rows.Count; i++)
                {
                    DataRow dr = resultDataTable.NewRow();
                    for (int j = 0; j < dsTemplateInfo.Tables[0].Rows.Count; j++)
                    {
                        strClmValue = string.Empty;
                        // Upper-cased once for the ALIAS and ISACTIVE test further down; the
                        // earlier tests upper-case the field again themselves.
                        baseTableColumn = dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper();
            
                        if (dsTemplateInfo.Tables[0].Rows[j]["ReferenceTable"].ToString().ToUpper() == "SUBGROUPMASTER")
                        {
                            // Products never copy area or branch: every subgroup field, whatever
                            // its group, gets the Id of its subgroup flagged isdefault='1'.
                            strQuery = "select Id from subgroupmaster where groupid='" + dsTemplateInfo.Tables[0].Rows[j]["GroupId"].ToString() + "' and isdefault ='1'";
                            strClmValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        }
                        else if (dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "NAME")
                            {
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + SourceTemplateId + " and BaseTableColumn='Alias'";
                                NameClmName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                strClmValue = (dtData.Rows[i][NameClmName]).ToString();
                                // Example: a source alias "Blue Tin" becomes "NEWPRODUCT_Blue
                                // Tin".
                                strClmValue = "NEWPRODUCT_" + strClmValue;

                        }
                        else if (dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "ERPCODE")
                        {
                            bool isBlank = false;
                            strQuery = "select Name from settings where Id = 'BlankERPCode'";
                            string isblank = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                            // The same BlankERPCode rule as for parties and suppliers: empty keeps
                            // copying, "true" leaves the code blank and text that is not a boolean
                            // throws into the catch.
                            if (isblank.Trim() != "")
                            {
                                isBlank = Convert.ToBoolean(isblank.Trim());
                            }

                            if (isBlank)
                            {
                                strClmValue = "";
                            }
                            else
                            {
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + SourceTemplateId + " and BaseTableColumn='ERPCode'";
                                ErpCode = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                strClmValue = (dtData.Rows[i][ErpCode]).ToString();

                            }
                        }
                        else if (dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "VOLUME")
                        {
                            // Each settings-backed field reads one settings row by Id and uses its
                            // Name value as is, so every new product in a run gets the same value;
                            // the query is still repeated for each row.
                            strQuery = "select Name from settings where Id = 'UNKVOLUME'";
                            strClmValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        }
                        else if (dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "BOTTLEPERCASE")
                        {
                            strQuery = "select Name from settings where Id = 'UNKBPC'";
                            strClmValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        }
                        else if (dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "SCHEMEBPC")
                        {
                            strQuery = "select Name from settings where Id = 'UNKSCHEMEBPC'";
                            strClmValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        }
                        else if (dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "RATEAPPLICABILITY")
                        {
                            strQuery = "select Name from settings where Id = 'UNKRATEAPPLICABLE'";
                            strClmValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        }
                        else if (dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "REPORTINGQUANTITY")
                        {
                            strQuery = "select Name from settings where Id = 'UNKREPORTINGQTY'";
                            strClmValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        }
                        else if (dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "REPORTINGUOMID")
                        {
                            strQuery = "select ID,UOMDescription from UOMMaster where convtobase ='1'";
                            strClmValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        }
                        else if (dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "COMPANYID")
                        {
                            // Takes the lowest Id among companies whose IsCompetitor is 'false'.
                            strQuery = "select min(id) as Id from CompanyMaster where IsCompetitor ='false'";
                            strClmValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        }
                        else if (dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "REORDERLEVEL")
                        {
                            // Every new product starts with a reorder level of 1.
                            strClmValue = "1";
                        }
                        else if (dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "MRP" || dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "PTS" || dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "PTR" || dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "RATE" || dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "WEIGHTINGRAMS" || dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "NETRATE")
                        {
                            // Price and weight fields all start at zero.
                            strClmValue = "0";
                        }
                        else if (dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "TSMRELEVANCE" || dsTemplateInfo.Tables[0].Rows[j]["BaseTableColumn"].ToString().ToUpper() == "ISDASHBOARD")
                        {
                            // Both flags start at zero.
                            strClmValue = "0";
                        }
                        else if (baseTableColumn == "ALIAS" || baseTableColumn == "ISACTIVE")
                        {
                            // Alias and active flag are copied from the source column whose
                            // BaseTableColumn has the same name; ErpCode only holds that column
                            // name.
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + SourceTemplateId + " and BaseTableColumn='" + baseTableColumn + "'";
                            ErpCode = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                            strClmValue = (dtData.Rows[i][ErpCode]).ToString();

                        }
                        else if (dsTemplateInfo.Tables[0].Rows[j]["DefaultValue"].ToString() == null || dsTemplateInfo.Tables[0].Rows[j]["DefaultValue"].ToString() == "")
                        {
                            // Unlike the other builders, an empty DefaultValue is tested here too;
                            // either way a field without a default ends up as "".
                            strClmValue = "";
                        }
                        else
                        {
                            strClmValue = dsTemplateInfo.Tables[0].Rows[j]["DefaultValue"].ToString();
                        }

                        // Cells are set by name, matching the columns created from the same
                        // columnname values.
                        dr[dsTemplateInfo.Tables[0].Rows[j]["columnname"].ToString()] = strClmValue;

                        

                    }


                    resultDataTable.Rows.Add(dr);
                }

                return resultDataTable;

            }



            catch (Exception e)
            {

                // Logs with the template id before wrapping and rethrowing.
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateDefaultData() for templateId:" + TemplateId, e.ToString());
                throw new Exception("Error while creating Unknown Party for Distributor.", e);


            }
        }
        #endregion
        #endregion

        #region OSN File Download and Validate and Import

        /// <summary>
        /// Clears all results from any earlier run, requires a master and a file, saves the upload
        /// as a .csv in the SelsalixTemplate folder and reads it into a table. It then builds the
        /// list of checked columns and passes file and columns to ValidateFile. The valid and
        /// invalid tables it leaves in ViewState decide whether import is enabled, which message is
        /// shown and whether the error download is offered. Valid rows are handed to the import
        /// click through Session.
        /// </summary>
        protected void btnValidateUpdateFile_Click(object sender, EventArgs e)
        {
            string masterName = rblUpdateMaster.SelectedValue;
            errInsertLbl.Text = "";
            lblUpdateSuccessMessage.Text = "";
            lblUpdateErrorMessage.Text = "";
            dgIssueGrid.DataSource = null;
            dgIssueGrid.DataBind();
            // Reset before validating, so results from an earlier postback cannot enable import or
            // the error download if this run stops early.
            ViewState["dtValidRecords"] = null;
            ViewState["dtInvalidRecords"] = null;
            // Marks the page as being in the update flow for code that reads this ViewState key.
            ViewState["IsUpdateModule"] = true;
            // Clearing the flag means an abandoned validation cannot be imported later.
            Session["isValidFile"] = null;
            string strColumns = string.Empty;

            // SelectedValue is empty when no master has been chosen.
            if (masterName == string.Empty)
            {
                lblUpdateErrorMessage.Text = "Please select Import Master Name for Upload";
                return;
            }


            // An empty FileName means the file box was left blank.
            if (fuUpdateTemplate.PostedFile.FileName == "")
            {
                lblUpdateErrorMessage.Text = "Please select File for Upload";
                return;
            }

            //Read the file and validate the csv file.
            string filename = Path.ChangeExtension(Path.GetFileName(fuUpdateTemplate.PostedFile.FileName), ".csv");
            // The saved name is the uploaded name with its extension forced to .csv, e.g.
            // items.txt is stored as items.csv; only the name changes, not the content.
            string fullFilePath = Server.MapPath("SelsalixTemplate") + @"\" + filename;
            fuUpdateTemplate.PostedFile.SaveAs(fullFilePath);
            DataSet dsCSVData = new DataSet(); ;
            DataTable dtCSVData;
            // The folder and file name are passed separately, together with "*", to
            // ReadCSVToTable.
            dtCSVData = ReadCSVToTable(Server.MapPath("SelsalixTemplate"), filename, "*");

            string[] arrStr = new string[chkMasterColumn.Items.Count];

            // i advances only for checked items, so arrStr holds the checked values packed at the
            // front, with null in the unused slots.
            int i =0;
            foreach(ListItem li in chkMasterColumn.Items)
            {
                if(li.Selected)
                {
                arrStr[i++] = li.Value;
                // strColumns keeps a trailing comma, e.g. "Name,Alias,"; an empty string means no
                // column was checked.
                strColumns = strColumns + li.Value+",";
                }

            }
            {
                if (strColumns.Length > 0)
                {
                    // After this call the code reads Rows on both ViewState tables, so
                    // ValidateFile has to leave non-null tables under dtValidRecords and
                    // dtInvalidRecords.
                    ValidateFile(masterName, dtCSVData, strColumns);

                    DataTable dtCSVUpdateData;
                    DataTable dtInvalidData;
                    //Here retrive the data,validate and system should provide the details
                    dtCSVUpdateData = (DataTable)ViewState["dtValidRecords"];
                    dtInvalidData = (DataTable)ViewState["dtInvalidRecords"];
                    if (dtCSVUpdateData.Rows.Count > 0)
                    {
                        // The import click reads these two Session keys, so they carry the valid
                        // rows and the go-ahead to the next postback.
                        Session["dtCSVData"] = dtCSVUpdateData;
                        Session["isValidFile"] = true;

                        btnImportUpdateFile.Enabled = true;

                        // Partly valid file: valid rows can be imported while invalid ones are
                        // offered as a download.
                        if (dtInvalidData.Rows.Count > 0)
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
                        // With no valid rows, import stays disabled and the Session flag is set to
                        // false.
                        btnImportUpdateFile.Enabled = false;

                        lblUpdateErrorMessage.Text = "File is Not valid,The Details error are listed below,You can export Invalid data.";
                        lblUpdateSuccessMessage.Text = "";
                        if (dtInvalidData.Rows.Count > 0)
                        {
                            btnDownloadIncorrectUpdateData.Visible = true;
                        }
                        else
                        {
                            lblUpdateSuccessMessage.Text = "File is valid.";
                            btnDownloadIncorrectUpdateData.Visible = false;
                        }

                        errInsertLbl.Text = "";
                        Session["isValidFile"] = false;
                    }
                }
                else
                {
                    // No column checked: ValidateFile is not called and nothing is stored for
                    // import.
                    lblUpdateErrorMessage.Text = "Please select column for Update.";
                }
            }
        }

        /// <summary>
        /// Imports the rows stored in Session by the validate click, and only when the Session flag
        /// says the file was valid. The column list is rebuilt from the checkboxes at this postback
        /// and passed with the rows to UpdateData; audit entries are written before and after. The
        /// finally block clears the Session data and disables the button, so each validation allows
        /// one import attempt.
        /// </summary>
        protected void btnImportUpdateFile_Click(object sender, EventArgs e)
        {
            lblUpdateErrorMessage.Text = "";
            lblUpdateSuccessMessage.Text = "";
            bool isValidFile = false;
            DataTable dtCSVData = null;
            string strColumns = string.Empty;
            strColumns = string.Empty;
            try
            {


                if (Session["isValidFile"] != null)
                {
                    // The cast expects the bool that the validate click stores under this key.
                    isValidFile = (bool)Session["isValidFile"];

                }

                if (Session["dtCSVData"] != null)
                {
                    dtCSVData = (DataTable)Session["dtCSVData"];
                }




                // When the flag is missing or false, nothing is imported and no message is shown,
                // but the finally block still clears the state.
                if (isValidFile)
                {
                    // Uses the checkboxes as they are now, which may differ from the selection
                    // used during validation.
                    foreach (ListItem li in chkMasterColumn.Items)
                    {
                        if (li.Selected)
                        {
                            strColumns = strColumns + li.Value + ",";
                        }

                    }

                    // The opening audit entry is paired with a closing one that notes whether the
                    // update failed.
                    WriteToSelsalixAuditLog("Logging in for " + rblUpdateMaster.SelectedItem.Text + " Update");
                    // UpdateData receives the rows, the selected master's value and the
                    // comma-terminated column list, and its bool result picks the message.
                    bool isSuccessImport = UpdateData(dtCSVData, rblUpdateMaster.SelectedValue, strColumns);

                    if(isSuccessImport)
                    {
                        lblUpdateSuccessMessage.Text = "File Imported Succesfully.";
                        lblUpdateErrorMessage.Text = "";
                        WriteToSelsalixAuditLog("Logging out for " + rblUpdateMaster.SelectedItem.Text + " Update");
                    }
                    else
                    {
                        lblUpdateErrorMessage.Text = "Error while Importing File.";
                        lblUpdateSuccessMessage.Text = "";
                        WriteToSelsalixAuditLog("Logging out for " + rblUpdateMaster.SelectedItem.Text + " Update" + " with exception");
                    }
                }

            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, not the stack trace.
                exp.WriteToLog("SelsalixMasterTemplateImporting page, btnImportUpdateFile_Click", ex.Message);
                errInsertLbl.Text = "Error while Importing CSV File";
                lblInsertMessage.Text = "";
            }
            finally
            {
                // The finally block runs after success, failure and exceptions alike, so the
                // stored rows can be used only once.
                Session["isValidFile"] = null;
                Session["dtCSVData"] = null;
                btnImportUpdateFile.Enabled = false;
            }
        }

        /// <summary>
        /// Same CSV-and-zip download as the import-side handler, for the invalid rows of the update
        /// flow; only the CSV name differs.
        /// </summary>
        protected void btnDownloadIncorrectUpdateData_Click(object sender, EventArgs e)
        {

            // The CSV name has no separator between the user name and the update master's text,
            // e.g. user u1 and master Product give "u1Product_Error_" followed by the 12-hour
            // timestamp.
            string fileName = (string)Session["UserName"] + rblUpdateMaster.SelectedItem.Text + "_Error_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            // Temporary file in the DirectoryName folder, removed once it has been zipped into the
            // response.
            string path = Server.MapPath(DirectoryName + "\\" + fileName);
            string strline = string.Empty;
            string header = string.Empty;
            DataTable dtErrorFile;
            try
            {
                // If ViewState holds no table, the Rows access below throws and the catch logs it.
                dtErrorFile = (DataTable)ViewState["dtInvalidRecords"];
                StreamWriter objswitchReport = new StreamWriter(path, false);

                // The header line is written once, before row 0; for example columns Code, Name
                // and one row (P1, Alpha) give "Code,Name" then "P1,Alpha", and an empty table
                // gives an empty file.
                for (int i = 0; i < dtErrorFile.Rows.Count; i++)
                {
                    strline = "";
                    header = "";
                    for (int j = 0; j < dtErrorFile.Columns.Count; j++)
                    {
                        if (i == 0)
                        {
                            header = header + dtErrorFile.Columns[j].ColumnName + ",";
                        }
                        strline = strline + dtErrorFile.Rows[i][j].ToString() + ",";
                    }

                    if (header.Length > 0)
                    {
                        header = header.Substring(0, header.Length - 1);
                        objswitchReport.Write(header);
                        objswitchReport.Write(objswitchReport.NewLine);
                    }

                    if (strline.Length > 0)
                    {
                        strline = strline.Substring(0, strline.Length - 1);
                        objswitchReport.Write(strline);
                        objswitchReport.Write(objswitchReport.NewLine);
                    }

                }

                // Closing flushes and releases the file before the zip reads it and before it is
                // deleted.
                objswitchReport.Close();

                //File Download code here
                using (ZipFile zip = new ZipFile())
                {
                    zip.AlternateEncodingUsage = ZipOption.AsNecessary;
                    zip.AddDirectoryByName("ErrorFiles");

                    // The file is read when Save runs, so it must stay on disk until after the
                    // save.
                    zip.AddFile(path, "ErrorFiles");
                    Response.Clear();

                    string filename = string.Format("ErrorFiles_{0}.zip", DateTime.Now.ToString("dd-MMM-yyyy-HHmmss"));


                    Response.ContentType = "application/zip";
                    Response.AddHeader("content-disposition", "attachment; filename=" + filename);
                    zip.Save(Response.OutputStream);
                    Response.Flush();
                    // Keeps the page's markup from being appended after the zip bytes.
                    Response.SuppressContent = true;
                    // Removes the temporary CSV once the archive has been sent.
                    System.IO.File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                // The log entry reuses the import-side handler's name, so update-side download
                // errors appear under that label.
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :btnDownloadIncorrectData_Click()", ex.ToString());
            }
     
        }
        #endregion
    }

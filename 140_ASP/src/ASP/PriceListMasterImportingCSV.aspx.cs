/*
 * Lets a user create and update price lists in bulk through CSV files, with each section working
 * in three steps. First it writes a header-only template whose column names come from the live
 * database schema and a settings row, and sends it to the browser as a zip. Next it validates an
 * uploaded file against that same header and against database lookups. Last it writes the rows
 * with ODBC statements. The insert section groups rows by SrNo into one PriceListMaster record
 * with its AreaPriceList and PriceListDetails rows, while the update section rewrites existing
 * PriceListDetails rows. Validate must run before import, because the import buttons act only on
 * ViewState["dtValidRecords"] and Session["isValidFile"]; both sections write those same keys and
 * share one template folder.
 */
namespace ASP
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Data.Odbc;
    using System.IO;
    using System.Linq;
    using System.Web;
    using System.Web.Profile;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Xml;
    using System.Xml.Xsl;
    using System.Text.RegularExpressions;
    using System.Web.UI.WebControls.WebParts;
    using System.Drawing;
    using CLArea;

    public class PriceListMasterImportingCSV : System.Web.UI.Page
    {
        #region Controls
        protected ScriptManager Scriptmanager1;
        protected Label lblHeading;
        protected Button btnInsertDownload;
        protected FileUpload fileInsertImportCSV;
        protected Button btnInsertValidFile;
        protected Button btnInsertImportFile;
        protected Label errCreateInsertLbl;
        protected Label lblCreateInsertMessage;
        protected Panel Panel1;
        protected AjaxControlToolkit.AccordionPane AccordionPane3;
        protected Button btnUpdateDownload;
        protected FileUpload fileUpdateImportCSV;
        protected Button btnUpdateValidFile;
        protected Button btnUpdateImportFile;
        protected Label errUpdateLbl;
        protected Label lblCreateUpdateMessage;
        protected Panel InsertCSV;
        protected AjaxControlToolkit.AccordionPane AccordionPane1;
        protected AjaxControlToolkit.Accordion MyAccordion;
        protected Button btnHidden;
        protected DataGrid dgPriceListGrid;
        protected HtmlForm form1;
        #endregion Controls

        #region Global Variables
        /// <summary>
        /// Runs the scalar queries; every existence check on this page compares the text its
        /// ReturnScaler returns with an empty string.
        /// </summary>
        GenClass genObj = new GenClass();
        /// <summary>
        /// Log writer used by every catch block; most failures are logged and reported through
        /// labels rather than rethrown.
        /// </summary>
        Export exp = new Export();
        AreaTree areaObj = new AreaTree();
        string strLoginId = string.Empty;
        string strQuery = string.Empty;
        /// <summary>
        /// Folder mapped with Server.MapPath that holds generated templates and uploaded CSV files
        /// alike.
        /// </summary>
        string DirectoryName = @"PriceListMasterTemplate//";
        /// <summary>
        /// Command and connection are opened by SaveData or UpdateData and reused for every
        /// statement of one import.
        /// </summary>
        OdbcCommand command;
        OdbcConnection conn;
        /// <summary>
        /// Comma-separated rate column names read from the settings table by GetPriceListCol; used
        /// in the template headers and as column names in the inserts and updates.
        /// </summary>
        string PriceListCol = string.Empty;
        /// <summary>
        /// A new page instance per request gives this a fresh table; ValidateFile adds its four
        /// columns to it, which works once per instance.
        /// </summary>
        DataTable dtIssue = new DataTable();
        #endregion Global Variables

        #region Properties
        /// <summary>
        /// Typed view of the profile for the current request; the cast requires the configured
        /// profile object to be a DefaultProfile.
        /// </summary>
        protected DefaultProfile Profile
        {
            get
            {
                return (DefaultProfile)this.Context.Profile;
            }
        }

        protected global_asax ApplicationInstance
        {
            get
            {
                return (global_asax)this.Context.ApplicationInstance;
            }
        }
        #endregion Properties

        #region Event Methods
        // Page Loads Event Here
        protected void Page_Load(object sender, EventArgs e)
        {
            // The cast yields null when the session has no LoginId.
            strLoginId = (string)Session["LoginId"];

            if (!Page.IsPostBack)
            {

            }


        }
        #endregion Event Methods

        #region Helpers
        // Doubles single quotes so a value can sit inside a SQL string literal
        private static string SqlText(object value)
        {
            // Convert.ToString turns null and DBNull into an empty string, so blank cells become
            // ''; for example it's becomes it''s.
            return Convert.ToString(value).Replace("'", "''");
        }
        #endregion Helpers

        #region Insert Section
        /// <summary>
        /// Builds a fresh insert template: it clears the template folder, writes a header-only CSV
        /// named after the session user and the current time, then registers a client call to
        /// DownloadFiles for the zip download.
        /// </summary>
        protected void btnInsertDownload_Click(object sender, EventArgs e)
        {
            string strFileName = string.Empty;
            string strSourcePath = string.Empty;
            string strCsvHeader = string.Empty;
            string FileNameWithoutExtension = string.Empty;

            lblCreateInsertMessage.Text = "";
            errCreateInsertLbl.Text = "";

            try
            {
                // Creates the folder on first use so the deletes and the write below have a
                // target.
                if (!Directory.Exists(Server.MapPath(DirectoryName)))
                {
                    Directory.CreateDirectory(Server.MapPath(DirectoryName));
                }

                DirectoryInfo dirInfo = new DirectoryInfo(Server.MapPath(DirectoryName + "\\"));

                // Deletes every file already in the folder, earlier templates and uploaded CSVs
                // included, so the later zip holds only the new template.
                foreach (FileInfo file in dirInfo.GetFiles("*.*"))
                {
                    File.Delete(dirInfo + file.Name);
                }

                // The pattern yyyyMMMddhhmmss gives year, month abbreviation, day, 12-hour hour,
                // minutes and seconds; parsing DateTime.Now's text first drops sub-second
                // precision.
                strFileName = (string)Session["UserName"] + "_ImportPriceListMasterInsertTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))  + ".csv";
                strSourcePath = Server.MapPath(DirectoryName + "\\" + strFileName);

              
                // CreateHeader handles its own errors and may return a partial or empty header; an
                // empty header yields a zero-byte file.
                strCsvHeader = CreateHeader();

                CreateCSVHeader(strCsvHeader, strSourcePath);

               

                // Reached only when the file was written; CreateCSVHeader rethrows into the catch
                // below, which logs without setting a label.
                lblCreateInsertMessage.Text = "Insert template downloaded succesfully.";

            }
            catch (Exception exc)
            {
                exp.WriteToLog("PriceListMasterImportingCSV page, btnInsertDownload_Click method", exc.Message);
            }
            finally
            {

                 // Runs in finally, so the client call is registered even after a failure; the
                 // update download registers the same key "rel".
                 Page.ClientScript.RegisterStartupScript(this.GetType(), "rel", "DownloadFiles();", true);


            }
        }

        // Create Header
        private string CreateHeader()
        {
            // Builds the insert header from five parts in order: SrNo, the PriceListMaster columns
            // after the first, the ItemID and RatePerUnit columns of PriceListDetails, the
            // configured rate columns, and the AreaPriceList columns without PriceListID and the
            // first column. ValidateFile compares uploads with this string and reads SrNo,
            // PriceListDescription, Applicability, Sequence, ItemID, RatePerUnit, GroupID,
            // SubGroupID, FromDate and ToDate by name, so those names have to come out of this
            // header.
            string ColumnName = string.Empty;
            string CsvHeader = string.Empty;

            try
            {

                // FOR XML PATH('') joins the names as ", A, B, C" in column order, STUFF drops the
                // leading ", ", and REPLACE undoes the &amp; escaping of FOR XML; casting to
                // varchar without a length keeps at most 30 characters of each name.
                strQuery = "select REPLACE(Stuff((Select ', ' + cast(COLUMN_NAME as varchar) +'' from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME ='PriceListMaster'  Order By ORDINAL_POSITION For Xml Path('')), 1, 2, ''),'&amp;','&')";
                ColumnName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (ColumnName != "")
                {
                    // Removes the first three characters, which is the first column name and its
                    // comma when that name has two letters: "ID, PriceListDescription" becomes "
                    // PriceListDescription" before TrimStart.
                    ColumnName = ColumnName.Remove(0, 3);
                    CsvHeader = "SrNo," + ColumnName.TrimStart() + ",";

                }

                // The IN list chooses the two columns, but their order still follows
                // ORDINAL_POSITION in the table, not the order written here.
                strQuery = "select REPLACE(Stuff((Select ', ' + cast(COLUMN_NAME as varchar) +'' from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME ='PriceListDetails' and COLUMN_NAME in ('ItemID','RatePerUnit') Order By ORDINAL_POSITION For Xml Path('')), 1, 2, ''),'&amp;','&')";
                ColumnName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (ColumnName != "")
                {
                    CsvHeader = CsvHeader + ColumnName.Trim() + ",";
                }

                // Also sets the PriceListCol field; SaveData and UpdateData read the setting again
                // themselves.
                PriceListCol = GetPriceListCol();

                if (PriceListCol != "")
                {
                    CsvHeader = CsvHeader + PriceListCol.Trim() + ",";
                }

                strQuery = "select REPLACE(Stuff((Select ', ' + cast(COLUMN_NAME as varchar) +'' from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME ='AreaPriceList' Order By ORDINAL_POSITION For Xml Path('')), 1, 2, ''),'&amp;','&')";
                ColumnName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (ColumnName != "")
                {
                    // Removes "PriceListID," wherever it appears, because SaveData fills that
                    // value from the new master row; then the first three characters are dropped
                    // as above.
                    ColumnName = ColumnName.Replace("PriceListID,", "");
                    ColumnName = ColumnName.Remove(0, 3);
                    // No trailing comma is added here, so the header ends with the last
                    // AreaPriceList column; if this query returns nothing, the header keeps the
                    // comma from the step before.
                    CsvHeader += ColumnName.Trim();
                }


            }
            catch (Exception exc)
            {
                // The header built so far is still returned below, so callers get a shorter string
                // instead of an exception.
                exp.WriteToLog("PriceListMasterImportingCSV page, CreateHeader", exc.Message);
                errCreateInsertLbl.Text = "Error while Create CSV File Header";
                lblCreateInsertMessage.Text = "";
            }

            // Strips every whitespace character, including the space after each comma, giving
            // "SrNo,PriceListDescription,..."; spaces inside configured rate names disappear too.
            CsvHeader = System.Text.RegularExpressions.Regex.Replace(CsvHeader, @"\s", "");
            return CsvHeader;
        }

        private string GetPriceListCol()
        {
            // Returns the Name of the settings row with id PriceListRate, or empty when there is
            // none; the text is split on commas and put directly into SQL column lists, so it has
            // to be a comma-separated list of PriceListDetails columns.
            strQuery = "select Name from settings where id = 'PriceListRate'";
            PriceListCol = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            return PriceListCol;
        }

        //creating csv file with header
        private void CreateCSVHeader(string CsvHeader, string FileName)
        {

            // Overwrites any file at FileName (append is false) with the header and one line
            // break, and writes nothing for an empty header; errors are logged and rethrown to the
            // click handler.
            try
            {

                // Create Instance of StreamWriter

                StreamWriter SW = new StreamWriter(FileName, false);

                if (CsvHeader.Length > 0)
                {
                    SW.Write(CsvHeader.Trim());
                    SW.Write(SW.NewLine);//enter new line

                }
                // Close flushes the buffered text to disk; without it the file could stay empty.
                SW.Close();//close StreamWriter

            }
            catch (Exception exc)
            {
                exp.WriteToLog("PriceListMasterImportingCSV.aspx.cs :CreateCSVHeader() ", exc.ToString());
                throw;
            }

        }

        //download files
        private void DownloadFiles()
        {
            // Server-side route to the zip download; it passes null sender and args, which
            // btnHidden_Click never reads.
            btnHidden_Click(null, null);
        }
      
        //Select Valid File
        protected void btnInsertValidFile_Click(object sender, EventArgs e)
        {
            // Saves the upload, parses it and runs ValidateFile; the outcome is kept in ViewState
            // and session for btnInsertImportFile_Click and shown by enabling or disabling that
            // button.
            bool blnFileisValid = true;

            try
            {

                // An empty posted file name means no file was chosen.
                if (fileInsertImportCSV.PostedFile.FileName == "")
                {
                    errCreateInsertLbl.Text = "Please select File for Upload";
                }
                else
                {

                    // A GUID name keeps uploads from overwriting each other or the template.
                    // SaveAs needs the folder to exist, and only a template download creates it; a
                    // missing folder ends in the catch below.
                    string strFileName = Guid.NewGuid().ToString("N") + ".csv";

                    string strSaveLocation = Server.MapPath(DirectoryName)
                               + "\\" + strFileName;

                    fileInsertImportCSV.PostedFile.SaveAs(strSaveLocation);

                    DataSet dsInput = new DataSet();
                    // ReadCSVToTable returns null when parsing throws; ValidateFile then fails on
                    // CloneTable outside its own try, so the exception is logged here and neither
                    // the flag nor the button changes.
                    DataTable dt = ReadCSVToTable(Server.MapPath(DirectoryName), strFileName, "*");

                    //Check file validity here
                    blnFileisValid = ValidateFile(dt, "");

                    // ValidateFile has already stored an empty clone under dtValidRecords; on
                    // success the full table replaces it, and that table is what the import button
                    // saves.
                    if (blnFileisValid)
                    {
                        //Valid File
                        ViewState["dtValidRecords"] = dt;
                        Session["isValidFile"] = true;
                        btnInsertImportFile.Enabled = true;
                        lblCreateInsertMessage.Text = "File is valid.";
                    }
                    else
                    {
                        // Clearing the flag makes btnInsertImportFile_Click skip saving whatever
                        // table ViewState holds.
                        Session["isValidFile"] = false;
                        btnInsertImportFile.Enabled = false;
                    }


                }
            }
            catch (Exception exc)
            {
                exp.WriteToLog("PriceListMasterImportingCSV.aspx.cs :btnInsertValidFile_Click() ", exc.ToString());
            }
        }

        //Method to Read CSV File and Store it in Datatable
        private DataTable ReadCSVToTable(string path, string fileName, string columnName)
        {
            // Parses the CSV by splitting each line on commas with no handling of quotes, so a
            // quoted value with a comma becomes two fields. The first line names the columns, and
            // header names keep their spaces, which ValidateFile trims when comparing. Each later
            // line becomes a row. It returns null after logging if anything throws, for example on
            // a repeated header name or a line with more fields than headers. A line with fewer
            // fields leaves the remaining cells empty.
            DataTable dt = null;
            DataTable newTable = new DataTable();
            try
            {
                DataRow row;
                DataTable dtHeader = new DataTable();
                string strdata = null;
                int l = 0;
                int z = 0;


                using (StreamReader sr = File.OpenText(path + "\\" + fileName))
                {
                    while ((strdata = sr.ReadLine()) != null)
                    {
                        // Split always returns at least one element, so this test always passes,
                        // and a blank line becomes a row of empty cells that fails the SrNo check
                        // later.
                        string[] splitData = strdata.Split(new string[] { "," }, StringSplitOptions.None);

                        if (splitData.Length > 0)
                        {
                            // l counts header cells, but it serves only to mark that the header
                            // line has been read.
                            if (l == 0)
                            {
                                foreach (string item in splitData)
                                {
                                    dtHeader.Columns.Add(item);
                                    l++;
                                }
                            }
                            else
                            {
                                DataRow dr = dtHeader.NewRow();
                                dr.ItemArray = (splitData);
                                dtHeader.Rows.Add(dr);
                            }
                        }

                    }
                }

                // Copies into a table of string columns, trimming every cell; DBNull cells left by
                // short lines become empty strings through ToString.
                for (z = 0; z < dtHeader.Columns.Count; z++)
                {
                    newTable.Columns.Add(dtHeader.Columns[z].ColumnName, typeof(string));
                }
                for (z = 0; z < dtHeader.Rows.Count; z++)
                {

                    row = newTable.NewRow();
                    for (int i = 0; i < dtHeader.Columns.Count; i++)
                    {
                        row[i] = dtHeader.Rows[z][i].ToString().Trim();
                    }
                    newTable.Rows.Add(row);

                }
                dt = newTable;


            }
            catch (Exception exc)
            {
                exp.WriteToLog("PriceListMasterImportingCSV.aspx.cs :ReadCSVToTable()", exc.ToString());
            }


            return dt;
        }

        //Method to Validate the File
        private bool ValidateFile(DataTable dtData, string v)
        {
            // Checks an insert file and returns true only when every check passes, stopping with a
            // message in errCreateInsertLbl at the first failing row check. The checks run in this
            // order: header, the ten required fields, matching part counts in GroupID, SubGroupID,
            // FromDate and ToDate, ItemId in ItemMaster, group and subgroup pairs in
            // SubGroupMaster, then duplicate rules within each SrNo. An exception inside the try
            // is logged, and the flag is returned as it stood.
            string strCsvHeader = string.Empty;
            int intCountValue = 0;
            int Count = 0;
            int i = 0;
            int j = 0;
            int k = 0;
            int a = 0;
            bool blnFileisValid = true;


            dtIssue.Columns.Add("Action");
            dtIssue.Columns.Add("RowNo");
            dtIssue.Columns.Add("ColumnName");
            dtIssue.Columns.Add("Error");


            // Clears any issue grid left from before the checks run.
            dgPriceListGrid.DataSource = null;
            dgPriceListGrid.DataBind();

            DataSet dsInput = new DataSet();

            // Copies the column layout only; a null table throws here, before the try.
            DataTable dtvalidtable = CloneTable(dtData);
            DataTable dtinvalidtable = CloneTable(dtData);


            errCreateInsertLbl.Text = "";
            lblCreateInsertMessage.Text = "";




            string[] strArrayValue = null;



            try
            {
                // Replaces earlier ViewState contents with empty tables, so a failed check leaves
                // no rows for the import button.
                ViewState["dtValidRecords"] = dtvalidtable;
                ViewState["dtInvalidRecords"] = dtinvalidtable;


                // Start Valid File Check
                /// Validation 2: File Header Mismatch
                /// Source and Destination Header
                /// compare files header with original csv file
                /// if not return error
                strCsvHeader = CreateHeader();
                //To get Source Data Header
                string[] strArray1 = strCsvHeader.Split(new char[] { ',' });
                
                blnFileisValid = true;
                // A count mismatch returns at once. A name mismatch at equal count only clears the
                // flag and continues, so the row checks still run and can overwrite the label. For
                // example, a file with "SrNo,Description" against "SrNo,PriceListDescription"
                // clears the flag and goes on.
                if (strArray1.Length == dtData.Columns.Count)
                {
                    for (j = 0; j < dtData.Columns.Count; j++)
                    {
                        // This comparison is case-sensitive, so "itemid" fails here even though
                        // the lookups by name below would accept it.
                        if (dtData.Columns[j].ColumnName.Trim() != strArray1[j].ToString().Trim())
                        {
                            blnFileisValid = false;
                            errCreateInsertLbl.Text = "File is Not valid,Header Mismatch";
                        }
                    }
                }
                else
                {
                    errCreateInsertLbl.Text = "File is Not valid,Header Mismatch";
                    blnFileisValid = false;
                    return blnFileisValid;
                }


                for (k = 0; k < dtData.Rows.Count; k++)
                {
                    // Blank means empty after the trimming done in ReadCSVToTable; the first blank
                    // required field ends validation and names that field in the message.
                    if (dtData.Rows[k]["SrNo"].ToString() == string.Empty)
                    {
                        errCreateInsertLbl.Text = "File is Not valid,SrNo Should Not Be Blank";
                        blnFileisValid = false;
                        return blnFileisValid;
                    }
                    if (dtData.Rows[k]["PriceListDescription"].ToString() == string.Empty)
                    {
                        errCreateInsertLbl.Text = "File is Not valid,PriceListDescription Value Should Not Be Blank";
                        blnFileisValid = false;
                        return blnFileisValid;
                    }

                    if (dtData.Rows[k]["Applicability"].ToString() == string.Empty)
                    {
                        errCreateInsertLbl.Text = "File is Not valid,Applicability Should Not Be Blank";
                        blnFileisValid = false;
                        return blnFileisValid;
                    }
                    if (dtData.Rows[k]["Sequence"].ToString() == string.Empty)
                    {
                        errCreateInsertLbl.Text = "File is Not valid,Sequence Should Not Be Blank";
                        blnFileisValid = false;
                        return blnFileisValid;
                    }
                    if (dtData.Rows[k]["ItemID"].ToString() == string.Empty)
                    {
                        errCreateInsertLbl.Text = "File is Not valid,ItemID Should Not Be Blank";
                        blnFileisValid = false;
                        return blnFileisValid;
                    }
                    if (dtData.Rows[k]["RatePerUnit"].ToString() == string.Empty)
                    {
                        errCreateInsertLbl.Text = "File is Not valid,RatePerUnit Should Not Be Blank";
                        blnFileisValid = false;
                        return blnFileisValid;
                    }
                    if (dtData.Rows[k]["GroupID"].ToString() == string.Empty)
                    {
                        errCreateInsertLbl.Text = "File is Not valid,GroupID Should Not Be Blank";
                        blnFileisValid = false;
                        return blnFileisValid;
                    }
                    if (dtData.Rows[k]["SubGroupID"].ToString() == string.Empty)
                    {
                        errCreateInsertLbl.Text = "File is Not valid,SubGroupID Should Not Be Blank";
                        blnFileisValid = false;
                        return blnFileisValid;
                    }
                    if (dtData.Rows[k]["FromDate"].ToString() == string.Empty)
                    {
                        errCreateInsertLbl.Text = "File is Not valid,FromDate Should Not Be Blank";
                        blnFileisValid = false;
                        return blnFileisValid;
                    }
                    if (dtData.Rows[k]["ToDate"].ToString() == string.Empty)
                    {
                        errCreateInsertLbl.Text = "File is Not valid,ToDate Should Not Be Blank";
                        blnFileisValid = false;
                        return blnFileisValid;
                    }
                     // Counts the separators in each multi-valued field: "G1|G2|G3" splits into
                     // three parts and stores 2, and a value without a pipe stores 0. The four
                     // counts go into ViewState only so they can be compared below for this same
                     // row.
                     if (dtData.Rows[k]["GroupID"].ToString().Contains("|"))
                    {
                        string strGroupid = dtData.Rows[k]["GroupID"].ToString();
                        strArrayValue = strGroupid.Split(new char[] { '|' });
                        intCountValue = strArrayValue.Length;
                        Count = intCountValue - 1;
                        ViewState["CountGroupId"] = Count;
                    }
                    else
                    {
                        Count = 0;
                        ViewState["CountGroupId"] = Count;
                    }
                    if (dtData.Rows[k]["SubGroupID"].ToString().Contains("|"))
                    {
                        string strSubGroupid = dtData.Rows[k]["SubGroupID"].ToString();
                        strArrayValue = strSubGroupid.Split(new char[] { '|' });
                        intCountValue = strArrayValue.Length;
                        Count = intCountValue - 1;
                        ViewState["CountSubGroupId"] = Count;
                    }
                    else
                    {
                        Count = 0;
                        ViewState["CountSubGroupId"] = Count;
                    }

                    if (dtData.Rows[k]["FromDate"].ToString().Contains("|"))
                    {
                        string strFrmDt = dtData.Rows[k]["FromDate"].ToString();
                        strArrayValue = strFrmDt.Split(new char[] { '|' });
                        intCountValue = strArrayValue.Length;
                        Count = intCountValue - 1;
                        ViewState["CountFrmdt"] = Count;
                    }
                    else
                    {
                        Count = 0;
                        ViewState["CountFrmdt"] = Count;
                    }

                    if (dtData.Rows[k]["ToDate"].ToString().Contains("|"))
                    {
                        string strToDt = dtData.Rows[k]["ToDate"].ToString();
                        strArrayValue = strToDt.Split(new char[] { '|' });
                        intCountValue = strArrayValue.Length;
                        Count = intCountValue - 1;
                        ViewState["CountToDt"] = Count;
                    }
                    else
                    {
                        Count = 0;
                        ViewState["CountToDt"] = Count;
                    }

                    // The four fields have to carry the same number of parts, because SaveData
                    // pairs the i-th group with the i-th subgroup, from date and to date; GroupID
                    // "G1|G2" with SubGroupID "S1" gives 1 against 0 and fails.
                    if (ViewState["CountGroupId"].ToString() != ViewState["CountSubGroupId"].ToString())
                    {

                        blnFileisValid = false;
                        errCreateInsertLbl.Text = "File is Not valid.";
                        return blnFileisValid;
                    }
                    if (ViewState["CountGroupId"].ToString() != ViewState["CountFrmdt"].ToString())
                    {

                        blnFileisValid = false;
                        errCreateInsertLbl.Text = "File is Not valid.";
                        return blnFileisValid;
                    }
                    if (ViewState["CountGroupId"].ToString() != ViewState["CountToDt"].ToString())
                    {
                        blnFileisValid = false;
                        errCreateInsertLbl.Text = "File is Not valid.";
                        return blnFileisValid;
                    }

                    // ItemId is left-padded with zeros to 15 characters, so "123" is looked up as
                    // "000000000000123", the same form SaveData writes; "ItemId" finds the ItemID
                    // column because DataTable lookup by name ignores case when the name is
                    // unique.
                    strQuery = "Select ID from ItemMaster where ID='" + SqlText(dtData.Rows[k]["ItemId"].ToString().PadLeft(15, '0')) + "'";
                    string strItemid = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (strItemid == "")
                    {
                        errCreateInsertLbl.Text = "File is Not valid,ProductId Invalid";
                        blnFileisValid = false;
                        return blnFileisValid;
                    }

                    // Subgroup membership is checked only when both fields are multi-valued, so a
                    // single GroupID and SubGroupID pair is not looked up; each subgroup is padded
                    // to 15 characters, but the group is not.
                    if (dtData.Rows[k]["GroupId"].ToString().Contains("|") && dtData.Rows[k]["SubGroupId"].ToString().Contains("|"))
                    {
                        string strGroup = dtData.Rows[k]["GroupId"].ToString();
                        string strSubGroup = dtData.Rows[k]["SubGroupId"].ToString();

                        string[] strgrp = strGroup.Split(new char[] { '|' });
                        string[] strSubgrp = strSubGroup.Split(new char[] { '|' });


                        a = 0;
                        // a moves in step with i, so every pair (strgrp[i], strSubgrp[i]) has to
                        // exist in SubGroupMaster; the counts were already matched above.
                        for (i = 0; i < strgrp.Length; i++)
                        {
                            if (a < strSubgrp.Length)
                            {
                                strQuery = "Select ID from SubGroupMaster where ID='" + SqlText(strSubgrp[a].ToString().PadLeft(15, '0')) + "' and GroupId='" + SqlText(strgrp[i].ToString()) + "'";
                                string strSubgrpid = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                if (strSubgrpid == "")
                                {
                                    errCreateInsertLbl.Text = "File is Not valid,SubGroupId is Invalid";
                                    blnFileisValid = false;
                                    return blnFileisValid;
                                }
                                a++;
                            }

                        }

                    }
                   


                }
                
                // Check File have Duplication return Error

                DataView view = new DataView(dtData);
                // Each distinct SrNo stands for one price list, and its rows are checked together.
                DataTable distinctValues = view.ToTable(true, "SrNo");

                for (j = 0; j < distinctValues.Rows.Count; j++)
                {
                    // The filter quotes the value because every column holds strings; all rows in
                    // drr share this SrNo.
                    DataRow[] drr = dtData.Select("SrNo = '" + distinctValues.Rows[j]["SrNo"] + "'");


                    // Since drr shares one SrNo, duplicateSrno holds one group when the SrNo has
                    // several rows and none when it has one; the other lists hold values repeated
                    // within this SrNo.
                    var duplicateSrno = drr.AsEnumerable().GroupBy(r => r["SrNo"]).Where(gr => gr.Count() > 1).ToList();
                    var duplicateSeq = drr.AsEnumerable().GroupBy(r => r["Sequence"]).Where(gr => gr.Count() > 1).ToList();
                    var duplicateProduct = drr.AsEnumerable().GroupBy(r => r["ItemId"]).Where(gr => gr.Count() > 1).ToList();

                    var duplicateGroup = drr.AsEnumerable().GroupBy(r => r["GroupID"]).Where(gr => gr.Count() > 1).ToList();
                    var duplicateSubGroup = drr.AsEnumerable().GroupBy(r => r["SubGroupID"]).Where(gr => gr.Count() > 1).ToList();

                    // Two rows of the same SrNo with the same ItemId fail, because one price list
                    // cannot list the same product twice.
                    if (duplicateSrno.Count() > 0 && duplicateProduct.Count() > 0)
                    {
                        blnFileisValid = false;
                        errCreateInsertLbl.Text = "File is Not valid,Duplicate Products are not allowed in same PriceList.";
                        return blnFileisValid;
                    }

                    // Fails only when the SrNo repeats and none of Sequence, GroupID or SubGroupID
                    // repeats too. Rows (SrNo 1, Sequence 5, GroupID G1) and (SrNo 1, Sequence 5,
                    // GroupID G2) pass because Sequence repeats; with Sequence 6 on the second row
                    // and differing SubGroupIDs as well, they fail.
                    if (duplicateSrno.Count() != duplicateSeq.Count() && duplicateSrno.Count() != duplicateGroup.Count() && duplicateSrno.Count() != duplicateSubGroup.Count())
                    {
                        blnFileisValid = false;
                        errCreateInsertLbl.Text = "File is Not valid.";
                        return blnFileisValid;
                    }
                     


                }
               
            

                //End Valid File Check

                if (dtIssue.Rows.Count > 0)
                {
                    // Any collected issues go to the grid and the file fails; otherwise the
                    // success text is set and the flag is returned as it stands.
                    blnFileisValid = false;
                    dgPriceListGrid.DataSource = dtIssue;
                    dgPriceListGrid.DataBind();
                }
                else
                {
                    lblCreateInsertMessage.Text = "File is Valid";
                }


            }
            catch (Exception exc)
            {
                exp.WriteToLog("PriceListMasterImportingCSV.aspx.cs :ValidateFile() ", exc.ToString());
            }

            return blnFileisValid;

        }
         
        //Method to clone the dataTable
        private DataTable CloneTable(DataTable originalTable)
        {
            // Clone copies columns and constraints but no rows.
            DataTable cloneTable = originalTable.Clone();
            return cloneTable;
        }

        //import valid file
        protected void btnInsertImportFile_Click(object sender, EventArgs e)
        {
            // Saves the table stored by the last successful validation; nothing is saved when the
            // session flag is missing or false. On success the button is disabled so a second
            // click does not insert the same rows again. Exceptions are logged and rethrown to the
            // page.
            errCreateInsertLbl.Text = "";
            lblCreateInsertMessage.Text = "";

            bool isValidFile = false;
            DataTable dtDataSheet = null;

            try
            {
                if (Session["isValidFile"] != null)
                {
                    isValidFile = (bool)Session["isValidFile"];
                }

                if (ViewState["dtValidRecords"] != null)
                {
                    dtDataSheet = (DataTable)ViewState["dtValidRecords"];
                }

                if (isValidFile)
                {
                    bool blnSavedFile = SaveData(dtDataSheet);

                    if (blnSavedFile)
                    {
                        lblCreateInsertMessage.Text = "File Imported Succesfully.";
                        errCreateInsertLbl.Text = "";
                        btnInsertImportFile.Enabled = false;
                    }
                    else
                    {

                        errCreateInsertLbl.Text = "Error while Importing File.";
                        lblCreateInsertMessage.Text = "";

                    }

                }

            }
            catch (Exception exc)
            {
                exp.WriteToLog("PriceListMasterImportingCSV.aspx.cs :btnInsertImportFile_Click() ", exc.ToString());
                throw;
            }
        }

        //Method to Save Data
        private bool SaveData(DataTable dtCSVData)
        {
            // Inserts one price list per distinct SrNo. The first row of each SrNo creates the
            // PriceListMaster record and its AreaPriceList rows, and every row, the first
            // included, then adds a PriceListDetails row. Statements run one at a time on one
            // connection, each taking effect on its own, so an error part-way leaves the rows
            // already written and returns false.
            int intCount = 0;
            int intCount1 = 0;
            string cost01 = string.Empty;
            string colValue = string.Empty;
            bool isSaved = true;
            int x = 0;
            int y = 0;
            int z = 0;

            try
            {
                // These fields hold the open connection for every statement below.
                command = new OdbcCommand();
                conn = new OdbcConnection();
                conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                conn.Open();
                command.Connection = conn;

                DataView view = new DataView(dtCSVData);
                DataTable distinctValues = view.ToTable(true, "SrNo");

                PriceListCol = GetPriceListCol();

                

                for (int l = 0; l < distinctValues.Rows.Count; l++)
                {
                    // The value GetIntID returns for this query becomes the ID of the new master
                    // row; it is fetched again for each SrNo, after the previous SrNo's inserts.
                    strQuery = "Select Max(Id) from PriceListMaster";
                    int Id = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strQuery, false);

                    DataRow[] drr = dtCSVData.Select("SrNo = '" + distinctValues.Rows[l]["SrNo"] + "'");

                    foreach (DataRow dr in drr)
                    {
                        // intCount is 0 only for the first row of each SrNo, so master and area
                        // rows are written once per price list.
                        if (intCount == 0)
                        {
                            strQuery = "Insert into PriceListMaster (ID,PriceListDescription,Applicability,Sequence) OUTPUT inserted.ID values ("
                                + Id + ",'" + SqlText(dr["PriceListDescription"]) + "','" + SqlText(dr["Applicability"]) + "','" + SqlText(dr["Sequence"]) + "') ";
                            exp.WriteToLog("PriceListMasterImportingCSV page, SaveData", "Query:" + strQuery + ".Qurey:");
                            command.CommandText = strQuery;
                            command.CommandTimeout = 0;
                            // OUTPUT inserted.ID returns the ID just written, which is Id, so
                            // intCount1 and Id hold the same number below; a CommandTimeout of 0
                            // means no time limit.
                            Int32 newId = Convert.ToInt32(command.ExecuteScalar());
                            intCount1 = newId;

                            // A piped GroupID means several areas; the x, y and z cursors start at
                            // 0 for this row and advance by one per group.
                            if (dr["GroupID"].ToString().Contains("|"))
                            {
                                x = 0;
                                y = 0;
                                z = 0;

                                // Each inner while runs at most once per group because of its
                                // break, so it takes the next subgroup, from date and to date.
                                // GroupID "G1|G2" with SubGroupID "S1|S2" gives two inserts: (G1,
                                // padded S1, Id, first dates) and (G2, padded S2, Id, second
                                // dates). The statement runs only when all four lists still have a
                                // value.
                                foreach (string grp in dr["GroupID"].ToString().Split('|'))
                                {

                                    string strGrp = grp.ToString();

                                    strQuery = "Insert into AreaPriceList (GroupID,SubGroupID,PriceListID,FromDate,ToDate) values (";
                                    strQuery = strQuery + "'" + SqlText(strGrp) + "',";
                                    exp.WriteToLog("PriceListMasterImportingCSV page, SaveData", "Query:" + strQuery + ".Qurey:");

                                    string[] Subgrp = dr["SubGroupID"].ToString().Split('|');
                                    while (x < Subgrp.Length)
                                    {
                                        string strSubGrp = Subgrp[x].ToString();

                                        // Subgroup IDs are padded to 15 characters, as in
                                        // validation; group IDs are not.
                                        strQuery = strQuery + "'" + SqlText(strSubGrp.PadLeft(15, '0')) + "',";
                                        exp.WriteToLog("PriceListMasterImportingCSV page, SaveData", "Query:" + strQuery + ".Qurey:");

                                        strQuery = strQuery + Id + ",";

                                        string[] frmdt = dr["FromDate"].ToString().Split('|');
                                        while (y < frmdt.Length)
                                        {
                                            // Dates are parsed in the server's current culture and
                                            // written back as its long date text, which the
                                            // database then has to convert.
                                            string strDt1 = Convert.ToDateTime(frmdt[y]).ToLongDateString();

                                            strQuery = strQuery + "'" + strDt1 + "',";
                                            exp.WriteToLog("PriceListMasterImportingCSV page, SaveData", "Query:" + strQuery + ".Qurey:");

                                            string[] todt = dr["ToDate"].ToString().Split('|');
                                            while (z < todt.Length)
                                            {
                                                string strDt2 = Convert.ToDateTime(todt[z]).ToLongDateString();

                                                strQuery = strQuery + "'" + strDt2 + "',";
                                                exp.WriteToLog("PriceListMasterImportingCSV page, SaveData", "Query:" + strQuery + ".Qurey:");

                                                // TrimEnd drops the last comma before the value list
                                                // is closed.
                                                strQuery = strQuery.TrimEnd(',') + ")";
                                                 
                                                command.CommandText = strQuery;
                                                command.CommandTimeout = 0;
                                                command.ExecuteNonQuery();

                                                z++;
                                                break;
                                            }
                                            y++;
                                            break;

                                        }
                                        x++;
                                        break;
                                    }
                                }

                            }
                            else
                            {

                                // Single-area row: the same five columns in one statement, with
                                // intCount1 as PriceListID.
                                strQuery = "Insert into AreaPriceList (GroupID,SubGroupID,PriceListID,FromDate,ToDate) values ('" + SqlText(dr["GroupID"]) + "'," +
                                        "'" + SqlText(dr["SubGroupID"].ToString().PadLeft(15, '0')) + "'," + intCount1 + ", '" + Convert.ToDateTime(dr["FromDate"]).ToLongDateString() + "'," +
                                        "'" + Convert.ToDateTime(dr["ToDate"]).ToLongDateString() + "') ";
                                exp.WriteToLog("PriceListMasterImportingCSV page, SaveData", "Query:" + strQuery + ".Qurey:");
                                command.CommandText = strQuery;
                                command.CommandTimeout = 0;
                                command.ExecuteNonQuery();

                            }
                        }
                        // intCount1 is nonzero once a master insert in this call has returned an
                        // ID, so every row of the current SrNo reaches the details insert.
                        if (intCount1 != 0)
                        {
                            intCount = 1;

                            // Details rows are written only when the PriceListRate setting is
                            // non-empty; with no rate columns configured, no PriceListDetails row
                            // is inserted at all.
                            if (intCount == 1 && PriceListCol != "")
                            {
                                // Each configured name goes into the column list and is also read
                                // from the row by that name; the header check makes sure the
                                // upload has these columns.
                                string[] Columns = PriceListCol.Split(',');

                                //inserting data to database
                                strQuery = "Insert into PriceListDetails (PriceListID,ItemID,RatePerUnit," + PriceListCol + ") values (";
                                strQuery = strQuery + intCount1 + ",'" + SqlText(dr["ItemID"].ToString().PadLeft(15, '0')) + "','" + SqlText(dr["RatePerUnit"]) + "',";
                                for (int i = 0; i < Columns.Length; i++)
                                {
                                    cost01 = Columns[i].ToString();
                                    // Appending "" turns DBNull into an empty string, and blank
                                    // rate cells are stored as "0".
                                    colValue = dr[cost01] + "";
                                    if (colValue == "")
                                    {
                                        colValue = "0";
                                    }
                                    strQuery = strQuery + "'" + SqlText(colValue) + "',";
                                }
                                strQuery = strQuery.TrimEnd(',') + ")";

                                exp.WriteToLog("PriceListMasterImportingCSV page, SaveData", "Query:" + strQuery + "Qurey:");

                                
                                command.CommandText = strQuery;
                                command.CommandTimeout = 0;
                                command.ExecuteNonQuery();

                            }

                        }

                    }

                    // Resets the flag so the first row of the next SrNo creates a new master.
                    intCount = 0;
                    isSaved = true;
                }


            }
            catch (Exception exc)
            {
                exp.WriteToLog("PriceListMasterImportingCSV.aspx.cs :SaveData() ", exc.ToString());
                isSaved = false;
            }

            return isSaved;
        }

        //download file in zip
        protected void btnHidden_Click(object sender, EventArgs e)
        {
            // Sends every file in the template folder to the browser as one zip, under a "Files"
            // folder, then deletes those files. Nothing is sent when the folder is empty, and a
            // missing folder throws and shows the download error.
            try
            {
                String[] files = Directory.GetFiles(Server.MapPath("~/" + DirectoryName));

                List<string> filesList = new List<string>();

                foreach (string filepath in files)
                {
                    filesList.Add(filepath);
                }

                if (filesList.Count > 0)
                {
                    this.errCreateInsertLbl.Text = "File Downloaded successfully.";
                    this.errCreateInsertLbl.ForeColor = Color.Blue;
                    // This is for downloading in zip Folder
                    using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                    {
                        // Lets the zip store a file name in its alternate encoding only when that
                        // name needs it.
                        zip.AlternateEncodingUsage = Ionic.Zip.ZipOption.AsNecessary;
                        zip.AddDirectoryByName("Files");

                        foreach (string fileRef in filesList)
                        {
                            zip.AddFile(fileRef, "Files");
                        }
                        // Clears buffered page output so the response body holds only the zip.
                        Response.Clear();
                        string zipName = String.Format("PriceListMaster_{0}.zip", DateTime.Now.ToString("dd-MMM-yyyy-HHmmss"));
                        Response.ContentType = "application/zip";
                        Response.AddHeader("content-disposition", "attachment; filename=" + zipName);
                        zip.Save(Response.OutputStream);
                        Response.Flush();
                        // SuppressContent stops the page markup from following the zip, so the
                        // label text set above never reaches the browser.
                        Response.SuppressContent = true;
                    }


                    // Removes the files just sent, uploads included, using the list read before
                    // zipping.
                    foreach (string filepath in files)
                    {
                        System.IO.File.Delete(filepath);
                    }
                }
            }
            catch (Exception exc)
            {
                exp.WriteToLog("PriceListMasterImportingCSV.aspx.cs :btnHidden_Click() ", exc.ToString());
                this.errCreateInsertLbl.Text = "Error While Download.";
                this.errCreateInsertLbl.ForeColor = Color.Red;
            }
        }

        #endregion Insert Section

        #region Update Section

        //download template
        protected void btnUpdateDownload_Click(object sender, EventArgs e)
        {
            // Same steps as btnInsertDownload_Click, but with the update header and update labels;
            // it also empties the shared template folder.
            string strFileName = string.Empty;
            string strSourcePath = string.Empty;
            string strCsvHeader = string.Empty;
            string FileNameWithoutExtension = string.Empty;

            lblCreateUpdateMessage.Text = "";
            errUpdateLbl.Text = "";

            try
            {
                if (!Directory.Exists(Server.MapPath(DirectoryName)))
                {
                    Directory.CreateDirectory(Server.MapPath(DirectoryName));
                }

                DirectoryInfo dirInfo = new DirectoryInfo(Server.MapPath(DirectoryName + "\\"));

                foreach (FileInfo file in dirInfo.GetFiles("*.*"))
                {
                    File.Delete(dirInfo + file.Name);
                }

                strFileName = (string)Session["UserName"] + "_ImportPriceListMasterUpdateTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                strSourcePath = Server.MapPath(DirectoryName + "\\" + strFileName);


                strCsvHeader = CreateHeaderUpdate();

                CreateCSVHeader(strCsvHeader, strSourcePath);



                lblCreateUpdateMessage.Text = "Update CSV downloaded succesfully.";

            }
            catch (Exception exc)
            {
                exp.WriteToLog("PriceListMasterImportingCSV page, btnUpdateDownload_Click method", exc.Message);
            }
            finally
            {

                // Registers the same key "rel" as the insert download; a postback fires only one
                // of the two buttons.
                Page.ClientScript.RegisterStartupScript(this.GetType(), "rel", "DownloadFiles();", true);


            }
        }

        // Create Header
        private string CreateHeaderUpdate()
        {
            // The update header holds the PriceListId, ItemID and RatePerUnit columns of
            // PriceListDetails in table order, then the configured rate columns, with whitespace
            // removed; unlike the insert header, it has no SrNo.
            string ColumnName = string.Empty;
            string CsvHeader = string.Empty;

            try
            {
                

                // Same concatenation as in CreateHeader; the order follows ORDINAL_POSITION, not
                // the IN list.
                strQuery = "select REPLACE(Stuff((Select ', ' + cast(COLUMN_NAME as varchar) +'' from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME ='PriceListDetails' and COLUMN_NAME in ('PriceListId','ItemID','RatePerUnit') Order By ORDINAL_POSITION For Xml Path('')), 1, 2, ''),'&amp;','&')";
                ColumnName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (ColumnName != "")
                {
                    CsvHeader = CsvHeader + ColumnName.Trim() + ",";
                }

                PriceListCol = GetPriceListCol();

                if (PriceListCol != "")
                {
                    // No trailing comma is added; when no rate columns are configured, the header
                    // keeps the comma added above.
                    CsvHeader += PriceListCol.Trim();
                }



            }
            catch (Exception exc)
            {
                // The header built so far is still returned below after logging.
                exp.WriteToLog("PriceListMasterImportingCSV page, CreateHeader", exc.Message);
                errUpdateLbl.Text = "Error while Create CSV File Header";
                lblCreateUpdateMessage.Text = "";
            }

            CsvHeader = System.Text.RegularExpressions.Regex.Replace(CsvHeader, @"\s", "");
            return CsvHeader;
        }

        //validate update file
        protected void btnUpdateValidFile_Click(object sender, EventArgs e)
        {
            // Update counterpart of btnInsertValidFile_Click; it writes the same ViewState and
            // session keys that the insert section uses.
            bool blnFileisValid = true;

            try
            {

                if (fileUpdateImportCSV.PostedFile.FileName == "")
                {
                    errUpdateLbl.Text = "Please select File for Upload";
                }
                else
                {

                    // A GUID name in the shared folder, as for insert uploads; SaveAs needs the
                    // folder to exist.
                    string strFileName = Guid.NewGuid().ToString("N") + ".csv";

                    string strSaveLocation = Server.MapPath(DirectoryName)
                               + "\\" + strFileName;

                    fileUpdateImportCSV.PostedFile.SaveAs(strSaveLocation);

                    DataSet dsInput = new DataSet();
                    DataTable dt = ReadCSVToTable(Server.MapPath(DirectoryName), strFileName, "*");

                    //Check file validity here
                    blnFileisValid = ValidateFileUpdate(dt, "");

                    if (blnFileisValid)
                    {
                        //Valid File
                        ViewState["dtValidRecords"] = dt;
                        Session["isValidFile"] = true;
                        btnUpdateImportFile.Enabled = true;
                        lblCreateUpdateMessage.Text = "File is valid.";
                    }
                    else
                    {
                        Session["isValidFile"] = false;
                        btnUpdateImportFile.Enabled = false;
                    }


                }
            }
            catch (Exception exc)
            {
                exp.WriteToLog("PriceListMasterImportingCSV.aspx.cs :btnInsertValidFile_Click() ", exc.ToString());
            }
        }

        //Method to Validate the File
        private bool ValidateFileUpdate(DataTable dtData, string v)
        {
            // Checks an update file. The header must match CreateHeaderUpdate, and each row needs
            // non-blank PriceListID, ItemID and RatePerUnit. Then the PriceListID must exist in
            // PriceListMaster, the padded ItemId in PriceListDetails, and the same ItemId in
            // ItemMaster. It stops at the first failure. The PriceListDetails lookup matches
            // ItemId alone, so an item listed under any price list passes.
            string strCsvHeader = string.Empty;
            int k = 0;
            int j = 0;
            bool blnFileisValid = true;
            

            DataTable dtvalidtable = CloneTable(dtData);
            DataTable dtinvalidtable = CloneTable(dtData);


            errUpdateLbl.Text = "";
            lblCreateUpdateMessage.Text = "";

             
            try
            {
                ViewState["dtValidRecords"] = dtvalidtable;
                ViewState["dtInvalidRecords"] = dtinvalidtable;


                // Start Valid File Check
                /// Validation 2: File Header Mismatch
                /// Source and Destination Header
                /// compare files header with original csv file
                /// if not return error
                strCsvHeader = CreateHeaderUpdate();
                //To get Source Data Header
                string[] strArray1 = strCsvHeader.Split(new char[] { ',' });
                
                blnFileisValid = true;
                // As in ValidateFile, a count mismatch returns at once, while a name mismatch
                // clears the flag, writes to lblCreateUpdateMessage and continues.
                if (strArray1.Length == dtData.Columns.Count)
                {
                    for (j = 0; j < dtData.Columns.Count; j++)
                    {
                        if (dtData.Columns[j].ColumnName.Trim() != strArray1[j].ToString().Trim())
                        {
                            blnFileisValid = false;
                            lblCreateUpdateMessage.Text = "File is Not valid,Header Mismatch";
                        }
                    }
                }
                else
                {
                    errUpdateLbl.Text = "File is Not valid,Header Mismatch";
                    blnFileisValid = false;
                    return blnFileisValid;
                }


                for (k = 0; k < dtData.Rows.Count; k++)
                {
                    if (dtData.Rows[k]["PriceListID"].ToString() == string.Empty)
                    {
                        errUpdateLbl.Text = "File is Not valid,PriceListID Should Not Be Blank";
                        blnFileisValid = false;
                        return blnFileisValid;
                    }
                    if (dtData.Rows[k]["ItemID"].ToString() == string.Empty)
                    {
                        errUpdateLbl.Text = "File is Not valid,ItemID Should Not Be Blank";
                        blnFileisValid = false;
                        return blnFileisValid;
                    }
                    if (dtData.Rows[k]["RatePerUnit"].ToString() == string.Empty)
                    {
                        errUpdateLbl.Text = "File is Not valid,RatePerUnit Should Not Be Blank";
                        blnFileisValid = false;
                        return blnFileisValid;
                    }

                    // PriceListID is compared as quoted text and is not padded, unlike ItemId.
                    strQuery = "Select ID from PriceListMaster where ID='" + SqlText(dtData.Rows[k]["PriceListID"]) + "'";
                    string strID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (strID != "")
                    {
                        strQuery = "Select ItemId from PriceListDetails where ItemId='" + SqlText(dtData.Rows[k]["ItemId"].ToString().PadLeft(15, '0')) + "'";
                        string strItemid = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        if (strItemid != "")
                        {
                            strQuery = "Select ID from ItemMaster where ID='" + SqlText(dtData.Rows[k]["ItemId"].ToString().PadLeft(15, '0')) + "'";
                            string Itemid = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            if (Itemid == "")
                            {
                                errUpdateLbl.Text = "File is Not valid,ProductId Invalid";
                                blnFileisValid = false;
                                return blnFileisValid;
                            }
                        }
                        else
                        {
                            errUpdateLbl.Text = "File is Not valid,PriceListID Does not Exist in PriceListDetails table";
                            blnFileisValid = false;
                            return blnFileisValid;
                        }
                    }
                    else
                    {
                        errUpdateLbl.Text = "File is Not valid,PriceListID Does not Exist in PriceListMaster table";
                        blnFileisValid = false;
                        return blnFileisValid;
                    }

                }
                
               

                //End Valid File Check

                if (dtIssue.Rows.Count > 0)
                {
                    blnFileisValid = false;
                    dgPriceListGrid.DataSource = dtIssue;
                    dgPriceListGrid.DataBind();
                }
                else
                {
                    lblCreateUpdateMessage.Text = "File is Valid";
                }


            }
            catch (Exception exc)
            {
                exp.WriteToLog("PriceListMasterImportingCSV.aspx.cs :ValidateFile() ", exc.ToString());
            }

            return blnFileisValid;

        }

        //import valid file
        protected void btnUpdateImportFile_Click(object sender, EventArgs e)
        {
            // Update counterpart of btnInsertImportFile_Click: it runs UpdateData on the validated
            // table only when the session flag is true, and disables the button after a successful
            // import.
            errUpdateLbl.Text = "";
            lblCreateUpdateMessage.Text = "";

            bool isValidFile = false;
            DataTable dtDataSheet = null;

            try
            {
                if (Session["isValidFile"] != null)
                {
                    isValidFile = (bool)Session["isValidFile"];
                }

                if (ViewState["dtValidRecords"] != null)
                {
                    dtDataSheet = (DataTable)ViewState["dtValidRecords"];
                }

                if (isValidFile)
                {
                    bool blnSavedFile = UpdateData(dtDataSheet);

                    if (blnSavedFile)
                    {
                        lblCreateUpdateMessage.Text = "File Imported Succesfully.";
                        errUpdateLbl.Text = "";
                        btnUpdateImportFile.Enabled = false;
                    }
                    else
                    {

                        errUpdateLbl.Text = "Error while Importing File.";
                        lblCreateUpdateMessage.Text = "";

                    }

                }

            }
            catch (Exception exc)
            {
                exp.WriteToLog("PriceListMasterImportingCSV.aspx.cs :btnInsertImportFile_Click() ", exc.ToString());
                throw;
            }
        }

        //Method to Update Data
        private bool UpdateData(DataTable dtCSVData)
        { 
            // Runs one UPDATE per CSV row on PriceListDetails, matched by PriceListId and padded
            // ItemId. It sets ItemId to that same value and sets RatePerUnit and each configured
            // rate column, storing blank rate cells as "0". A row that matches nothing changes
            // nothing and raises no error. An exception stops the loop and returns false, with
            // earlier updates already applied.
            bool isSaved = true;
            string cost01 = string.Empty;
            string colValue = string.Empty;
            try
            {
                command = new OdbcCommand();
                conn = new OdbcConnection();
                conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                conn.Open();
                command.Connection = conn;

                PriceListCol = GetPriceListCol();

                for (int i=0; i < dtCSVData.Rows.Count; i ++)
                {
                    strQuery = "Update PriceListDetails set ItemId='" + SqlText(dtCSVData.Rows[i]["ItemId"].ToString().PadLeft(15, '0')) + "',RatePerUnit='" + SqlText(dtCSVData.Rows[i]["RatePerUnit"]) + "',";

                    if (PriceListCol != "")
                    {
                        string[] Columns = PriceListCol.Split(',');
                        for (int intcol = 0; intcol < Columns.Length; intcol++)
                        {
                            colValue = dtCSVData.Rows[i][Columns[intcol]].ToString();
                            if (colValue == "")
                            {
                                colValue = "0";
                            }
                            // cost01 builds the "col='value'," pairs, for example
                            // "Rate1='10',Rate2='0',", and the last comma is trimmed before WHERE.
                            cost01 = cost01 + Columns[intcol] + "='" + SqlText(colValue) + "',";
                        }
                        strQuery += cost01.TrimEnd(',');
                    }

                    
                    strQuery = strQuery + " where PriceListId = '" + SqlText(dtCSVData.Rows[i]["PriceListId"]) + "' and ItemId='" + SqlText(dtCSVData.Rows[i]["ItemId"].ToString().PadLeft(15, '0')) + "'";

                    exp.WriteToLog("PriceListMasterImportingCSV page, UpdateData",  "Query:" + strQuery + "Qurey:");

                    
                    command.CommandText = strQuery;
                    command.CommandTimeout = 0;
                    command.ExecuteNonQuery();

                    isSaved = true;
                    // cost01 has to be cleared for each row, otherwise the next row's SET list
                    // would repeat this row's columns.
                    cost01 = "";

                }

            

            }
            catch (Exception exc)
            {
                exp.WriteToLog("PriceListMasterImportingCSV.aspx.cs :SaveData() ", exc.ToString());
                isSaved = false;
            }

            return isSaved;
        }
        #endregion Update Section

        

    }
}

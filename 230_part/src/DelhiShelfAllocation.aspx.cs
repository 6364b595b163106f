/*
 * Lets a user download an empty shelf-hire CSV template, upload a filled copy, validate it and
 * then insert its rows into ShelfHire. btnValidate_Click saves the upload and has ReadCSVToTable
 * parse and normalise it. It then passes the table to ValidateFile, which checks the header, the
 * mandatory fields and clashes with existing ShelfHire customers in the same quarter. A valid
 * table and flag are parked in Session, and btnImportInsertCSV_Click later hands them to SaveData,
 * so validation must come first. Problems from ValidateFile, ValidateSubgroup and SaveData pile up
 * in the shared dtIssue table, which feeds the grid, the text log and the error-file download.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Globalization;
using System.IO;
using Ionic.Zip;

public partial class DelhiShelfAllocation : System.Web.UI.Page
{
    #region General Declarations

    /// <summary>
    /// Helper used for single-value database reads (ReturnScaler) and for the starting ShelfHire Id
    /// (GetIntID).
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Writes exception text to the application log from every catch block on this page.
    /// </summary>
    Export exp = new Export();

    private const string _letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    string strQuery = string.Empty;
    string strLoginId = string.Empty;
    string strActiveDistFlag = string.Empty;
    string strUserIds = string.Empty;
    /// <summary>
    /// Sixteen column names, in the exact order ValidateFile compares against. SaveData and
    /// ReadCSVToTable address columns by these positions: 0 OutletName, 1 CustomerId, 2 OwnerName,
    /// 7 FromDate, 8 ToDate, 15 Remark.
    /// </summary>
    string csvHeading = "OutletName,CustomerId,OwnerName,Address,EMailIdOfOutlet,SRName,LetterDated,FromDate,ToDate,ShelfHireAmt,ModeOfSettlement,TimeForSettlement,L1EmailID,L1Name,L1CCEmailId,Remark";
    DateTime strCurrentDate;
    string errMessage = "";
    
    /// <summary>
    /// Issue list with columns Action, RowNo, ColumnName and Error, added by whichever of
    /// ValidateFile or SaveData runs. The page object is rebuilt on each request, so it starts with
    /// no columns every time.
    /// </summary>
    DataTable dtIssue = new DataTable();
    
    /// <summary>
    /// Folder, relative to the page, where btnDownloadIncorrectData_Click writes its temporary CSV
    /// before zipping it.
    /// </summary>
    string DirectoryName = "SelsalixTemplate//";    //Always keep inside Double quotes //

    /// <summary>
    /// Filled in Page_Load and used by ValidateFile for its own ODBC connection; other methods read
    /// the setting directly.
    /// </summary>
    string connString = string.Empty;
    #endregion

    /// <summary>
    /// Runs before every click handler, postbacks included, so the connection string and strLoginId
    /// are ready when SaveData needs them.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        connString = ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)(Session["UserId"]);
       
        if (!Page.IsPostBack)
        {
        }
    }

    #region Template Creation and Insert

    /// <summary>
    /// Switches the page to download mode: hdnDelhiShelfId becomes "1", the insert panel is hidden,
    /// and the grid and all four message labels are cleared.
    /// </summary>
    protected void btnDownloadTemplate_Click(object sender, EventArgs e)
    {
        hdnDelhiShelfId.Value = "1";
        divControlFilter.Style.Add("display", "block");
        divDownloadTemplate.Style.Add("display", "block");
        divInsertTemplate.Style.Add("display", "none");
        dgDelhiShelfGrid.DataSource = null;
        dgDelhiShelfGrid.DataBind();

        errCreateInsertLbl.Text = string.Empty;
        lblCreateInsertMessage.Text = string.Empty;

        errInsertLbl.Text = string.Empty;
        lblInsertMessage.Text = string.Empty;
    }

    /// <summary>
    /// Mirror of btnDownloadTemplate_Click for upload mode: hdnDelhiShelfId becomes "2" and only
    /// the insert panel is shown.
    /// </summary>
    protected void btnInsertTemplate_Click(object sender, EventArgs e)
    {
        hdnDelhiShelfId.Value = "2";
        divControlFilter.Style.Add("display", "block");
        divInsertTemplate.Style.Add("display", "block");
        divDownloadTemplate.Style.Add("display", "none");
        dgDelhiShelfGrid.DataSource = null;
        dgDelhiShelfGrid.DataBind();

        errCreateInsertLbl.Text = string.Empty;
        lblCreateInsertMessage.Text = string.Empty;

        errInsertLbl.Text = string.Empty;
        lblInsertMessage.Text = string.Empty;
    }

    protected void btnShelfDetails_Click(object sender, EventArgs e)
    {

    }

    #region Download Template Code /New Insert Code
    /// <summary>
    /// Writes a one-line CSV holding only csvHeading, then registers a startup script that opens
    /// that file in a new browser window.
    /// </summary>
    protected void btnInsertDownload_Click(object sender, EventArgs e)
    {
        string finalFileName = string.Empty;
        string filepath = string.Empty;
        string msg = string.Empty;
        string strScript = string.Empty;
        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";

        try
        {

          
            // The name joins the session user name and the current time; hh is the 12-hour clock,
            // so two downloads twelve hours apart in the same day get the same name and the second
            // overwrites the first.
            finalFileName = (string)(Session["UserName"]) + "_ShelfAllocationTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            // MapPath of a bare file name resolves next to this page, which is why the relative
            // URL in the window.open script reaches the same file.
            filepath = Server.MapPath(finalFileName);
            StreamWriter sw = new StreamWriter(filepath, false);

            //headers  
            msg = csvHeading;

            // csvHeading is a non-empty constant, so the header and a newline are always written.
            if (msg.Length > 0)
            {
                sw.Write(msg);
                sw.Write(sw.NewLine);
            }
            sw.Close();
            strScript = "<script language=JavaScript>window.open('" + finalFileName + "','ShelfAllocationTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script is registered under the key "clientScript" at most once per request.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
            lblCreateInsertMessage.Text = "Shelf allocation template downloded succesfully.";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DelhiShelfAllocation.aspx.cs :btnInsertDownload_Click()", ex.ToString());
            errCreateInsertLbl.Text = "Error while creating Shelf allocation template";
        }
    }
    #endregion


    #region InvalidRecordDownload
    /// <summary>
    /// Turns the issue table kept in ViewState into a CSV and sends it to the browser as a zip
    /// attachment. The CSV sits in an ErrorFiles folder inside the archive.
    /// </summary>
    protected void btnDownloadIncorrectData_Click(object sender, EventArgs e)
    {
        string finalFileName = (string)(Session["UserName"]) + "_ShelfAllocationTemplate_Error_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";


        // The temporary CSV goes into DirectoryName, not next to the page like the template file.
        string filepath = Server.MapPath(DirectoryName + "\\" + finalFileName);
        string msg = string.Empty;
        string row = string.Empty;
        try
        {
            // Set by btnValidate_Click only when validation failed. If it is absent, the null
            // table throws at the loop below and the exception is just logged.
            DataTable dtCSVData = (DataTable)this.ViewState["dtInvalidRecords"];

            StreamWriter sw = new StreamWriter(filepath, false);
            for (int i = 0; i < dtCSVData.Rows.Count; i++)
            {
                row = string.Empty;
                msg = string.Empty;
                for (int colCount = 0; colCount < dtCSVData.Columns.Count; colCount++)
                {
                    // Column names are collected only while on the first row, so the header line
                    // is written once, just before row 1. A table with no rows yields an empty
                    // file.
                    if (i == 0)
                     msg  += dtCSVData.Columns[colCount].ColumnName + ",";
                    // Values are joined with plain commas and no quoting; the trailing comma is
                    // cut off below.
                    row += dtCSVData.Rows[i][colCount].ToString()+ ",";
                }
                if (msg.Length > 0)
                {
                    msg = msg.Substring(0, msg.Length - 1);
                    sw.Write(msg);
                    sw.Write(sw.NewLine);
                }
                if (row.Length > 0)
                {
                    row = row.Substring(0, row.Length - 1);
                    sw.Write(row);
                    sw.Write(sw.NewLine);
                }
            }
            sw.Close();
            using (ZipFile zip = new ZipFile())
            {
                // Non-ASCII entry names are stored in an alternate encoding only when the default
                // one cannot represent them.
                zip.AlternateEncodingUsage = ZipOption.AsNecessary;
                zip.AddDirectoryByName("ErrorFiles");
                zip.AddFile(filepath, "ErrorFiles");

                Response.Clear();
                string zipName = string.Format("ErrorFiles_{0}.zip", DateTime.Now.ToString("dd-MMM-yyyy-HHmmss"));
                Response.ContentType = "application/zip";
                Response.AddHeader("content-disposition", "attachment; filename=" + zipName);
                // The archive is written straight into the HTTP response, after Response.Clear has
                // dropped any buffered page output.
                zip.Save(Response.OutputStream);

                Response.Flush();
                // Stops the normal page HTML from being appended after the zip bytes.
                Response.SuppressContent = true;

                // Deleted only after Save, because that is when the archive actually reads the
                // file's contents.
                File.Delete(filepath);

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DelhiShelfAllocation.aspx.cs :btnDownloadIncorrectData_Click()", ex.ToString());
        }
    }

    #endregion

    #endregion


    #region Import CSV file

    /// <summary>
    /// Validation step of the import. The upload is stored under a new GUID name in
    /// ManualExcelSheet, so concurrent uploads never share a file. It is parsed and checked, and
    /// the result decides whether the import button is enabled.
    /// </summary>
    protected void btnValidate_Click(object sender, EventArgs e)
    {
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";

        dgDelhiShelfGrid.DataSource = null;
        dgDelhiShelfGrid.DataBind();

        try
        {
            // With no file chosen, the handler only clears the labels and the grid.
            if (fupImportCSV.PostedFile.FileName != "")
            {
                string strName = Guid.NewGuid().ToString("N") + ".csv";
                string strPath = Server.MapPath("ManualExcelSheet") + "\\" + strName;
                fupImportCSV.PostedFile.SaveAs(strPath);

                DataSet ds = new DataSet();
                // ReadCSVToTable returns null on any read error. ValidateFile then throws on the
                // null table inside its own try and reports failure, so a null never reaches
                // Session.
                DataTable dtCSVData = ReadCSVToTable(Server.MapPath("ManualExcelSheet"), strName,"*");

                bool blnValidFile = ValidateFile(dtCSVData);
                if (blnValidFile)
                {
                    // btnImportInsertCSV_Click relies on both Session entries; it imports only
                    // when isValidFile is true.
                    Session["dtCSVData"] = dtCSVData;
                    Session["isValidFile"] = blnValidFile;
                    btnImportInsertCSV.Enabled = true;
                    lblInsertMessage.Text = "CSV File is valid file.";
                    errInsertLbl.Text = "";
                }
                else
                {
                    btnImportInsertCSV.Enabled = false;
                    dtIssue.TableName = "dtInvalidRecords";
                    // Keeps the issue list across the postback so btnDownloadIncorrectData_Click
                    // can export it.
                    this.ViewState["dtInvalidRecords"] = dtIssue;
                    errInsertLbl.Text = "CSV File is Not valid,The Details error are listed below.";
                    lblInsertMessage.Text = "";
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DelhiShelfAllocation page, btnImportInsertCSV_Click", ex.Message);
            errInsertLbl.Text = "Error while Importing CSV File";
            lblInsertMessage.Text = "";
        }
    }

    /// <summary>
    /// Inserts every row into ShelfHire, plus one auditlog row per insert, in a single transaction.
    /// Either all rows commit or, on any exception, all are rolled back. Returns false only when an
    /// exception was caught.
    /// </summary>
    public bool SaveData(DataTable dtData)
    {

        bool blnResult = true;
        string strQuery = "";
        string strCustomerid = "";
        string strvalue = "";
        string strActDesc = "";
        dtIssue.Rows.Clear();
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        List<string> codelist = new List<string>();
        DateTime date;

        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction trans = null;
        OdbcConnection conn = new OdbcConnection();
        string strUserIds = string.Empty;
        string strUsers = string.Empty;
        string strUserId = string.Empty;


        conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        try
        {
            // LASTEDITDATE comes from the database server's clock rather than the web server's,
            // formatted as yyyy-MM-dd HH:mm:ss further down.
            date = Convert.ToDateTime(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select getdate()"));

            strQuery = "select MAX(ID) from ShelfHire";
            // The first row gets whatever GetIntID returns for MAX(ID); each later row gets that
            // number plus its offset, because intMaxId is incremented after every insert.
            int intMaxId = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strQuery, false);
            // Progress marker. It also guarantees dtIssue has at least one row, so the finally
            // block always writes a log entry.
            dtIssue.Rows.Add(new object[] { "Save Data", "", "", "After calculating id from ShelfHire table." });
            conn.Open();
            trans = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
            cmd.Connection = conn;
            cmd.Transaction = trans;

            for (int i = 0; i < dtData.Rows.Count; i++)
            {
                strvalue = dtData.Rows[i]["CustomerId"].ToString();
                // A 7-character value is treated as an ERPCode and swapped for
                // PCustomer.CustomerId. ReadCSVToTable has usually done this already, and an
                // already-mapped 15-character id passes through the PadLeft branch unchanged.
                if(strvalue.Length == 7)
                {
                    strQuery = string.Empty;
                    strQuery = "select CustomerId from PCustomer where ERPCode = ?";
                    cmd.CommandText = strQuery;
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@ERPCode", strvalue);
                    // A timeout of 0 lets the lookup run with no time limit.
                    cmd.CommandTimeout = 0;
                    strCustomerid = Convert.ToString(cmd.ExecuteScalar());
                }
               else
                {
                    // Shorter ids are zero-padded to 15 characters, for example "12345" becomes
                    // "000000000012345".
                    strCustomerid = dtData.Rows[i]["CustomerId"].ToString().PadLeft(15, '0');
                }

                // Nineteen ODBC placeholders are bound by position, not by name.
                // NotificationSendFlag and NotificationSendDate are fixed literals.
                strQuery = "Insert Into ShelfHire(" +
                              "Id" +
                              ",OutletName" +
                              ",CustomerId" +
                              ",OwnerName" +
                              ",Address" +
                              ",EMailIdOfOutlet" +
                              ",SRName" +
                              ",LetterDated" +
                              ",FromDate" +
                              ",ToDate" +
                              ",ShelfHireAmt" +
                              ",ModeOfSettlement" +
                              ",TimeForSettlement" +
                              ",L1EmailID" +
                              ",L1Name" +
                              ",L1CCEmailId" +
                              ",Remark" +
                              ",LASTEDITDATE" +
                              ",LastEditedById" +
                              ",NotificationSendFlag" +
                              ",NotificationSendDate" +
                              ") Values (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?" +
                              ",'False'" +
                              ",'1900-01-01 00:00:00.000')";
                cmd.CommandText = strQuery;
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@Id", intMaxId.ToString());
                cmd.Parameters.AddWithValue("@OutletName", dtData.Rows[i][0].ToString().Trim());
                cmd.Parameters.AddWithValue("@CustomerId", strCustomerid);
                // Columns 2 to 15 (OwnerName through Remark) fill placeholders 4 to 17 in
                // csvHeading order; the "@p" names carry no meaning for ODBC.
                for (int col = 2; col <= 15; col++)
                {
                    cmd.Parameters.AddWithValue("@p" + col, dtData.Rows[i][col].ToString().Trim());
                }
                cmd.Parameters.AddWithValue("@LastEditDate", date.ToString("yyyy-MM-dd HH:mm:ss"));
                cmd.Parameters.AddWithValue("@LastEditedById", strLoginId ?? string.Empty);
                cmd.ExecuteNonQuery();
                // Audit text built from the row: column 0 as Name, column 3 as Address, column 2
                // as OwnerName, and the resolved customer id.
                string strLogChanges = "Import Shelf Allocation CSV Entry : Inserted new record in ShelfHire with Id:" + strCustomerid + ",Name : " + dtData.Rows[i][0].ToString().Trim() + ",Address: " + dtData.Rows[i][3].ToString().Trim() + " and OwnerName: " + dtData.Rows[i][2].ToString().Trim();
                // The audit timestamp is the server's getdate() converted with style 120
                // (yyyy-mm-dd hh:mi:ss).
                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                cmd.CommandText = strQuery;
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@SessionId", Session.SessionID);
                cmd.Parameters.AddWithValue("@UserId", (string)(Session["UserId"]) ?? string.Empty);
                cmd.Parameters.AddWithValue("@LogOfChanges", strLogChanges);
                cmd.ExecuteNonQuery();
                intMaxId++;

            }
            if (blnResult)
            {
                trans.Commit();
                dtIssue.Rows.Add(new object[] { "Save Data", "", "", "After saving data in ShelfHire ." });
            }
            else
            {
                if (trans != null)
                    trans.Rollback();
            }
        }
        catch (Exception ex)
        {
            // Any failure, on any row, undoes every insert and audit row already executed in this
            // call.
            blnResult = false;
            if (trans != null)
                trans.Rollback();
            dtIssue.Rows.Add(new object[] { "Save Data", "", "", "Application Error : " + ex.Message });
            // On failure the grid shows the marker rows plus the error message.
            dgDelhiShelfGrid.DataSource = dtIssue;
            dgDelhiShelfGrid.DataBind();
            exp.WriteToLog("ImportShelfAllocationMasterCSV page, SaveData", ex.Message);
            // Logs the last SQL text assigned, which shows the statement that was running when the
            // exception occurred.
            exp.WriteToLog("ImportShelfAllocationMasterCSV page, SaveData", strQuery);
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            // Always true by this point, because either the marker row or the error row was added.
            if (dtIssue.Rows.Count > 0)
            {
                WriteToLog(dtIssue);
            }
        }
        return blnResult;
    }

    private bool IsIDExistsInDataBase(string strValidationQuery)
    {
        bool blnResult = true;
        try
        {
            if (strValidationQuery != "")
            {
                string strValueIdToAdd = (genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strValidationQuery));
                this.ViewState["strValueIdToAdd"] = strValueIdToAdd;
                if (strValueIdToAdd == "")
                {
                    blnResult = false;
                }
                else
                {
                    strQuery = "";
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportCustomerLinkingExceptionTemplate.aspx.cs :IsIDExistsInDataBase()", ex.ToString());
        }
        return blnResult;
    }

    /// <summary>
    /// Import step. It runs SaveData only when a preceding validation left isValidFile set to true
    /// in Session.
    /// </summary>
    protected void btnImportInsertCSV_Click(object sender, EventArgs e)
    {
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";
        bool blnISValidFile = false;
        DataTable dtCSVData = null;
        try
        {
            if (Session["isValidFile"] != null)
            {
                blnISValidFile = (bool)Session["isValidFile"];
            }
            if (Session["dtCSVData"] != null)
            {
                dtCSVData = (DataTable)Session["dtCSVData"];
            }
            if (blnISValidFile)
            {
                // SaveData is given the exact table that ValidateFile accepted, as stored in
                // Session.
                bool blnResult = SaveData(dtCSVData);
                if (blnResult)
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
            exp.WriteToLog("ImportCustomerMasterCSV page, btnImportInsertCSV_Click", ex.Message);
            errInsertLbl.Text = "Error while Importing CSV File";
            lblInsertMessage.Text = "";
        }
        finally
        {
            // Clearing both entries and disabling the button means each validation allows one
            // import attempt, whether it succeeds or fails.
            Session["isValidFile"] = null;
            Session["dtCSVData"] = null;
            btnImportInsertCSV.Enabled = false;
        }
    }

    /// <summary>
    /// Collects every problem in dtIssue instead of stopping at the first one. The result is false
    /// whenever dtIssue ends with any row. The checks run in order: header, mandatory fields per
    /// row, then CustomerIds that already exist in ShelfHire within the same calendar quarter as
    /// the row's FromDate.
    /// </summary>
    public bool ValidateFile(DataTable dtData)
    {
        bool result = true;
        List<string> tableNames = new List<string>();
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");
        // Header names are compared by position. A file with more than 16 columns runs past this
        // array, throws, and is reported through the outer catch as an Application Error.
        string[] headerColumn = csvHeading.Split(',');

        try
        {
            for (int c = 0; c < dtData.Columns.Count; c++)
            {
                if (dtData.Columns[c].ColumnName.Trim() != headerColumn[c].ToString().Trim())
                {
                    result = false;
                    dtIssue.Rows.Add(new object[] { "Insert", "Header", dtData.Columns[c].ColumnName, "Header Mismatch" });
                }
            }
            // Row numbers reported here are i + 1, counting data rows from 1 and not counting the
            // header line.
            for (int i = 0; i < dtData.Rows.Count; i++)
            {
                try
                {
                    #region Mandatory field

                    // Only the blank test in ValidateSubgroup applies with these arguments; its
                    // return value is ignored because any failure shows up as a row in dtIssue.
                    ValidateSubgroup("Insert", dtData.Columns[0].ColumnName, "", "", dtData.Rows[i][0].ToString().Trim(), true, (i + 1));

                    ValidateSubgroup("Insert", dtData.Columns[1].ColumnName, "", "", dtData.Rows[i][1].ToString().Trim(), true, (i + 1));

                    ValidateSubgroup("Insert", dtData.Columns[2].ColumnName, "", "", dtData.Rows[i][2].ToString().Trim(), true, (i + 1));

                    // Mandatory columns are 0, 1, 2, 4 and 7: OutletName, CustomerId, OwnerName,
                    // EMailIdOfOutlet and FromDate.
                    ValidateSubgroup("Insert", dtData.Columns[4].ColumnName, "", "", dtData.Rows[i][4].ToString().Trim(), true, (i + 1));

                    ValidateSubgroup("Insert", dtData.Columns[7].ColumnName, "", "", dtData.Rows[i][7].ToString().Trim(), true, (i + 1));

                    #endregion
                }
                catch (Exception ex)
                {
                    // A file with fewer than eight columns throws on Columns[7]; that is recorded
                    // once per row and the loop continues.
                    dtIssue.Rows.Add(new object[] { "Insert", "", "", "Application Error : " + ex.Message });
                }




            }

            DataView view = new DataView(dtData);
            // Distinct (CustomerId, FromDate) pairs, so a customer repeated with the same FromDate
            // is compared only once.
            DataTable selected = view.ToTable(true, new string[] { "CustomerId", "FromDate" });

            DataTable dt = new DataTable();
            dt.Columns.Add("CustomerId", typeof(string));
            dt.Columns.Add("FromDate", typeof(DateTime));
            // dt is replaced by a copy of selected, so both columns stay strings, which is why
            // FromDate is read with Field<string> and parsed.
            dt = selected.Copy();
            dt.AcceptChanges();
            // FromDate is parsed with the invariant culture; a value it cannot parse throws and
            // ends in the outer catch.
            var newTable = dt.AsEnumerable()
                                  .Select(row => new { row, date = DateTime.Parse(row.Field<string>("FromDate"), CultureInfo.InvariantCulture) })
                                  .OrderBy(e => e.date)
                                  .Select(e => e.row);
            // CopyToDataTable throws when there are no rows, so a file with a header only is
            // reported as an Application Error.
            DataTable newTable1 = newTable.CopyToDataTable();
            // Column 1 is FromDate, so after sorting these are the earliest and the latest
            // FromDate in the file.
            string strFromDate = newTable1.Rows[0][1].ToString();
            string strToday = newTable1.Rows[newTable1.Rows.Count - 1][1].ToString();
            // Yields one row per year and quarter that the FromDate range touches; if every date
            // falls in one quarter, the loop below runs once.
            string strQry = "select Min(Date) as MinDate,Max(Date) as MaxDate, Year, Quarter from PDate where date >= ? and Date <= ? group by year,Quarter order by MinDate";
            DataSet objDS = new DataSet();
            OdbcConnection objConn = new OdbcConnection(connString);
            if (objConn.State == ConnectionState.Open)
            {
                objConn.Close();
            }
            objConn.Open();
            OdbcDataAdapter objDA = new OdbcDataAdapter(strQry, objConn);
            objDA.SelectCommand.Parameters.AddWithValue("@FromDate", strFromDate);
            objDA.SelectCommand.Parameters.AddWithValue("@ToDate", strToday);
            objDA.Fill(objDS);
            objConn.Close();
            DataTable dtDateRange = objDS.Tables[0];
            DataTable shelfCustomer = new DataTable();
            DataTable csvCustomer = new DataTable();
            DataTable regWeeks = new DataTable();
            DataSet allvalue = new DataSet();
            DataSet allRegWeeks = new DataSet();
            // For each quarter, existing ShelfHire customers whose fromDate lies in that quarter
            // are compared with the file's customers whose FromDate lies in it.
            for (int i = 0; i < dtDateRange.Rows.Count; i++)
            {
                // The shared tables and datasets are emptied so results from the previous quarter
                // cannot carry over.
                csvCustomer.Clear();
                shelfCustomer.Clear();
                regWeeks.Clear();
                allvalue.Clear();
                allRegWeeks.Clear();
                // Reopened on each pass because it is closed inside the inner loop.
                objConn.Open();
                // Quarter bounds are formatted as dd-MMM-yyyy, so they can be used as date strings
                // in the next query and parsed by DateTime.Parse.
                strQry = "select Format(Min(Date),'dd-MMM-yyyy') as RegMinDate ,Format(Max(Date),'dd-MMM-yyyy') as RegMaxDate from PDate where year = '" + dtDateRange.Rows[i]["Year"].ToString() + "' and Quarter = '" + dtDateRange.Rows[i]["Quarter"].ToString() + "' group by Quarter order by RegMinDate ";
                objDA = new OdbcDataAdapter(strQry, objConn);
                objDA.Fill(allRegWeeks);
                regWeeks = allRegWeeks.Tables[0];
                for (int j = 0; j < regWeeks.Rows.Count; j++)
                {
                    // Every CustomerId already stored in ShelfHire with a fromDate inside this
                    // quarter.
                    strQry = "select CustomerId from ShelfHire where fromDate >= '" + regWeeks.Rows[j]["RegMinDate"].ToString() + "' and fromDate <= '" + regWeeks.Rows[j]["RegMaxDate"].ToString() + "'";
                    objDA = new OdbcDataAdapter(strQry, objConn);
                    objDA.Fill(allvalue);
                    shelfCustomer = allvalue.Tables[0];
                    objConn.Close();
                    // This filter compares FromDate as a date, parsed with the invariant culture. The quarter bounds are
                    // formatted as dd-MMM-yyyy, which matches values produced by ReadCSVToTable.
                    DateTime regMin = DateTime.Parse(regWeeks.Rows[j]["RegMinDate"].ToString(), CultureInfo.InvariantCulture);
                    DateTime regMax = DateTime.Parse(regWeeks.Rows[j]["RegMaxDate"].ToString(), CultureInfo.InvariantCulture);
                    DataRow[] drArr = newTable1.AsEnumerable().Where(r => { DateTime d = DateTime.Parse(r.Field<string>("FromDate"), CultureInfo.InvariantCulture); return d >= regMin && d <= regMax; }).ToArray();
                    if (drArr.Length > 0)
                    {
                        // Only CustomerId is left, so column 0 of csvCustomer lines up with column
                        // 0 of shelfCustomer.
                        csvCustomer = drArr.CopyToDataTable();
                        csvCustomer.Columns.Remove("FromDate");
                    }
                    if (shelfCustomer.Rows.Count > 0 && csvCustomer.Rows.Count > 0)
                    {
                        for (int shelfCount = 0; shelfCount < shelfCustomer.Rows.Count; shelfCount++)
                        {
                            for (int csvCount = 0; csvCount < csvCustomer.Rows.Count; csvCount++)
                            {
                                // Compared as 64-bit integers, so padding does not matter:
                                // "000000000012345" matches 12345. A non-numeric id throws and
                                // ends in the outer catch.
                                if (object.Equals(Convert.ToInt64(shelfCustomer.Rows[shelfCount][0]), Convert.ToInt64(csvCustomer.Rows[csvCount][0])))
                                {


                                    // csvCount + 1 is the position within this quarter's distinct,
                                    // date-sorted pairs, not the line number in the uploaded file.
                                    dtIssue.Rows.Add(new object[] { "Insert", (csvCount + 1), "Customerid", "Duplicate CustomerId in File at row -- " + (csvCount + 1) });
                                }
                            }
                        }
                    }
                }

            }

            // Any issue from any stage, header, blank field or clash, makes the file invalid; the
            // issues are shown in the grid and appended to the log.
            if (dtIssue.Rows.Count > 0)
            {
                result = false;
                dgDelhiShelfGrid.DataSource = dtIssue;
                dgDelhiShelfGrid.DataBind();
                WriteToLog(dtIssue);
            }
            else
            {
                // A valid file still gets one info row, so every validation leaves a log entry.
                dtIssue.Rows.Add(new object[] { "Insert", "", "", "Application Info : Valid File" });
                WriteToLog(dtIssue);
            }

        }
        catch (Exception ex)
        {
            dtIssue.Rows.Add(new object[] { "Insert", "", "", "Application Error : " + ex.Message });
            if (dtIssue.Rows.Count > 0)
            {
                result = false;
                dgDelhiShelfGrid.DataSource = dtIssue;
                dgDelhiShelfGrid.DataBind();
                WriteToLog(dtIssue);
            }
        }
        return result;
    }

    /// <summary>
    /// Appends a batch to ImportCSVLog.txt in the Log folder under the IMPORTPATH setting. Each
    /// batch is a timestamp line, one quoted line per issue, then a blank line. It reads exactly
    /// four columns per row, matching the dtIssue layout.
    /// </summary>
    public void WriteToLog(DataTable dt)
    {
        string fileName = "ImportCSVLog.txt";
        string row = "";
        string msg = "";
        string finalFileName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='IMPORTPATH'");
        // The stored path is used as a prefix with "Log\\" appended, so it is expected to end in a
        // separator.
        finalFileName = finalFileName + "Log\\";

        string filepath = finalFileName + fileName;
        // The column header line is written only when the file is first created; later batches
        // append below it.
        if (!File.Exists(filepath))
        {
            msg = "Action,Row No,Column Name,Error";

        }
        StreamWriter sw = new StreamWriter(filepath, true);
        //headers    
        if (msg != "")
        {
            sw.Write(msg);
            sw.Write(sw.NewLine);
        }

        //Time stamp
        sw.Write(DateTime.Now.ToString());
        sw.Write(sw.NewLine);

        // rows 
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            row = string.Empty;
            row = "\"" + dt.Rows[i][0].ToString().Trim() + "\"" +
               ",\"" + dt.Rows[i][1].ToString().Trim() + "\"" +
               ",\"" + dt.Rows[i][2].ToString().Trim() + "\"" +
               ",\"" + dt.Rows[i][3].ToString().Trim() + "\"";

            sw.Write(row);
            sw.Write(sw.NewLine);
        }
        sw.Write(sw.NewLine);
        sw.Close();

    }

    /// <summary>
    /// Records problems for one cell in dtIssue and returns false if any were found. With empty
    /// SubGroup and tableName, as ValidateFile passes, only the blank check applies.
    /// </summary>
    public bool ValidateSubgroup(string strAction, string columnName, string SubGroup, string tableName, string value, bool isCompulsory, int rowNo)
    {
        string query = "";
        string result = "";
        bool stepResult = true;

        if (isCompulsory && value.Trim() == "")
        {
            // The third cell is the SubGroup argument, which ValidateFile passes as an empty
            // string.
            dtIssue.Rows.Add(new object[] { strAction, rowNo.ToString(), SubGroup, "Blank Value" });
            stepResult = false;
        }
        // With a SubGroup but no table, the value is a flag and must be exactly "0" or "1".
        if (SubGroup != "" && tableName == "")
        {
            if (value != "0" && value != "1")
            {
                dtIssue.Rows.Add(new object[] { strAction, rowNo.ToString(), SubGroup, "Incorrect Value(value should be 0 or 1)" });
                stepResult = false;
            }
        }
        if (tableName != "")
        {
            if (tableName == "SUBGROUPMASTER" && SubGroup == "DIVISION")
            {
                // A pipe-separated value is split, and each part is padded to 15 characters and
                // looked up separately. Query is then emptied so the single-value check below is
                // skipped.
                if (value.ToUpper().Contains("|"))
                {
                    string[] strVal = value.Split('|');
                    foreach (string str in strVal)
                    {
                        query = "select id from SUBGROUPMASTER where Groupid = '" + SubGroup + "' and Id ='" + str.PadLeft(15, '0') + "'";

                        if (query != "")
                        {
                            result = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                            if (result == "")
                            {
                                dtIssue.Rows.Add(new object[] { strAction, rowNo.ToString(), columnName, SubGroup + " with Id " + str.PadLeft(15, '0') + " is not present in " + tableName });
                                stepResult = false;
                            }
                        }
                    }
                    query = string.Empty;
                }
                else if (value.ToUpper() != "ALL")
                {
                    query = "select id from SUBGROUPMASTER where Groupid = '" + SubGroup + "' and Id ='" + value.PadLeft(15, '0') + "'";
                }
            }
            else if (tableName == "SUBGROUPMASTER")
            {
                if (value.ToUpper() != "ALL")
                {
                    query = "select id from SUBGROUPMASTER where Groupid = '" + SubGroup + "' and Id ='" + value.PadLeft(15, '0') + "'";
                }
            }
            else if (tableName == "GroupFirmMaster" && value != "")
            {
                query = "select id from GroupFirmMaster where id='" + value.PadLeft(15, '0') + "'";
            }
            else if (tableName == "PDistributor" && value != "")
            {
                query = "select distributorId from PDistributor where distributorId='" + value.PadLeft(15, '0') + "'";
            }
            else if (tableName == "USERMASTER" && columnName != "ERPCode")
            {
                if (value.ToUpper().Contains("|"))
                {
                    string[] strUser = value.Split('|');
                    foreach (string str in strUser)
                    {
                        query = "select id from USERMASTER where id='" + str.PadLeft(15, '0') + "' and type ='2'";
                        if (query != "")
                        {
                            result = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                            if (result == "")
                            {
                                dtIssue.Rows.Add(new object[] { strAction, rowNo.ToString(), columnName, SubGroup + " with Id " + str.PadLeft(15, '0') + " is not present in " + tableName });
                                stepResult = false;
                            }
                        }
                    }
                    query = string.Empty;
                }
                else
                    query = "select id from USERMASTER where id='" + value.PadLeft(15, '0') + "' and type ='2'";
            }
            else if (tableName == "CUSTOMERMASTER")
            {
                query = "select CustomerId id from PCustomer where CustomerId='" + value + "'";
            }

            // A lookup that returns an empty string means the id is absent, and it is reported
            // with the padded value.
            if (query != "")
            {
                result = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                if (result == "")
                {
                    dtIssue.Rows.Add(new object[] { strAction, rowNo.ToString(), columnName, SubGroup + " with Id " + value.PadLeft(15, '0') + " is not present in " + tableName });
                    stepResult = false;
                }
            }

            // The reverse rule for ERPCode: an existing type-4 user with the padded code is an
            // error, because the value must be new.
            if (tableName == "USERMASTER" && columnName == "ERPCode" && value != "")
            {
                query = "select id from USERMASTER where ERPCode='" + value.PadLeft(15, '0') + "' and type = '4'";
                result = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                if (result != "")
                {
                    dtIssue.Rows.Add(new object[] { strAction, rowNo.ToString(), columnName, "ERPCode with value " + value.PadLeft(15, '0') + " is allready present in table " + tableName });
                    stepResult = false;
                }
            }
        }



        return stepResult;
    }



    protected DataTable GetImportDataTabletFromCSVFile(string csv_file_path)
    {

        DataTable csvData = new DataTable();
        try
        {
            string strPath = csv_file_path;
            string[] allLines = File.ReadAllLines(strPath);
            string[] headers = allLines[0].Split(',');
            int iColCount = headers.GetLength(0);

            for (int j = 0; j < iColCount; j++)
            {
                csvData.Columns.Add(headers[j].ToString(), typeof(string));
            }
            for (int i = 1; i < allLines.GetLength(0); i++)
            {
                headers = allLines[i].Split(',');
                DataRow dr = csvData.NewRow();

                for (int j = 0; j < iColCount; j++)
                {
                    dr[j] = headers[j];
                }
                csvData.Rows.Add(dr);
            }

        }

        catch (Exception ex)
        {
            exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :GetDataTabletFromCSVFile()", ex.ToString());
        }
        return csvData;
    }
    /// <summary>
    /// Reads the CSV by splitting each line on commas, with no handling of quoted fields. The first
    /// line supplies the column names. A second pass copies everything into an all-string table,
    /// trims each value, and widens two-digit years in FromDate and ToDate. Any exception is logged
    /// and the method returns null.
    /// </summary>
    private DataTable ReadCSVToTable(string path, string fileName,string columnName)
    {
        DataTable dataTable = null;
        DataTable formatTable = new DataTable();
        string customerId = string.Empty;
        try
        {
            DataTable csvData = new DataTable();
            string row = null;
            int counter = 0;

            #region csvToDataTable
            using (System.IO.StreamReader sr = System.IO.File.OpenText(path + "\\" + fileName))
            {
                while ((row = sr.ReadLine()) != null)
                {
                    string[] records = row.Split(new string[] { "," }, StringSplitOptions.None);

                    if (records.Length > 0)
                    {
                        if (counter == 0)
                        {
                            foreach (string str in records)
                            {
                                csvData.Columns.Add(str);
                                counter++;
                            }
                        }
                        else
                        {
                            DataRow dr = csvData.NewRow();
                            // A 7-character CustomerId is replaced by the PCustomer CustomerId
                            // looked up through its ERPCode. Whatever the lookup returns, even an
                            // empty string, goes into the row, and ValidateFile then flags an
                            // empty one as blank. A line with fewer than two fields, such as an
                            // empty line, makes records[1] throw.
                            if(records[1].ToString().Length == 7)
                            {
                                customerId = records[1].ToString();
                                string strQuery = "select CustomerId from PCustomer where ERPCode = '" + customerId.Replace("'", "''") + "'";
                                string strCustomerId = Convert.ToString(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery));
                                records[1] = strCustomerId;
                            }
                            // More fields than header columns makes ItemArray throw; fewer fields
                            // leave the remaining columns empty.
                            dr.ItemArray = records;
                            csvData.Rows.Add(dr);
                        }

                    }
                }
            }

            #endregion

            counter = 0;
            for (counter = 0; counter < csvData.Columns.Count; counter++)
            {
                formatTable.Columns.Add(csvData.Columns[counter].ColumnName, typeof(string));
            }

            counter = 0;
                for (counter = 0; counter < csvData.Rows.Count; counter++)
                {
                    DataRow dr = formatTable.NewRow();
                    for (int strCounter = 0; strCounter < csvData.Columns.Count; strCounter++)
                    {
                        // Columns 7 and 8 are FromDate and ToDate.
                        if (strCounter == 7 || strCounter == 8)
                        {
                            // A 9-character value is taken to be dd-MMM-yy; the year part gets
                            // "20" prefixed, so a year written as 07 becomes 2007. A 9-character
                            // value without two hyphens throws here.
                            if (csvData.Rows[counter][strCounter].ToString().Length == 9)
                            {
                            var data = csvData.Rows[counter][strCounter].ToString().Trim().Split('-');
                            dr[strCounter] = data[0].ToString() + "-" + data[1].ToString() + "-20" + data[2].ToString();
                        }
                            else
                                dr[strCounter] = csvData.Rows[counter][strCounter].ToString().Trim();
                    }
                        else
                            dr[strCounter] = csvData.Rows[counter][strCounter].ToString().Trim();
                }
                    formatTable.Rows.Add(dr);
                }
                // Reached only when both passes finish; on an exception, dataTable stays null.
                dataTable = formatTable;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportCustomerMasterCSV.aspx.cs :ReadCSVToTable()", ex.ToString());
        }
        return dataTable;
    }
    #endregion
}

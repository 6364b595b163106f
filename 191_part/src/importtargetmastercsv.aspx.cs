/*
 * Turns uploaded target CSV files into database rows in two layouts: an 18-column TargetMaster
 * layout and a 5-column TargetDetails layout. Page_Load first checks the user's rights for this
 * page and sets isAccessDenied, which every button handler checks before doing anything.
 * Validation is one postback: the upload is saved under a random name, parsed by ReadCSVToTable,
 * and checked by ValidateFile or validateTargetDetailsFile, which fill dtIssue and bind it to
 * dgIssueGrid. A later postback reads the checked table and its flag from Session, runs SaveData,
 * saveTargetDetails or UpdateTargetDetails, and then clears both Session entries, so each
 * validation allows one import.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Drawing;

/// <summary>
/// The code-behind page class. Validation results reach the import buttons only through the Session
/// keys "dtCSVData" and "isValidFile". Each request gets a new page instance, so dtIssue and
/// isAccessDenied start fresh on every postback.
/// </summary>
public class ImportTargetMasterCSV : System.Web.UI.Page
{
    /// <summary>
    /// Protected fields whose names match control ids in the markup; the page parser assigns them
    /// before any event runs.
    /// </summary>
    protected HtmlHead Head1;
    protected UserControl_RedirectToLogin ucId;
    protected ScriptManager Scriptmanager1;
    protected Label lblHeading;
    protected Label lblInsert;
    protected CheckBox chkTargetMasterDwnload;
    protected CheckBox chkTargetDetailsDwnload;
    protected Button btnInsertDownload;
    protected Label errCreateInsertLbl;
    protected Label lblCreateInsertMessage;
    protected Panel Panel1;
    protected AjaxControlToolkit.AccordionPane AccordionPane3;
    protected RadioButton radioTargetMaster;
    protected RadioButton radioTargetDetails;
    protected FileUpload fupImportCSV;
    protected Button btnValidate;
    protected Button btnImportInsertCSV;
    protected Button btnImportUpdateCSV;
    protected Label errInsertLbl;
    protected Label lblInsertMessage;
    protected Panel InsertCSV;
    protected AjaxControlToolkit.AccordionPane AccordionPane1;
    protected AjaxControlToolkit.Accordion MyAccordion;
    protected DataGrid dgIssueGrid;
    protected HtmlForm Form1;

    /// <summary>
    /// Helper whose ReturnScaler and GetIntID calls supply single values from the database:
    /// settings, level lists and the starting TargetMaster ID.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Its WriteToLog(label, text) overload records exceptions and progress. That is separate from
    /// the page's own WriteToLog(DataTable), which writes the issue file.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Expected TargetMaster header. Order matters: ValidateFile compares headers by position, and
    /// ReadCSVToTable and ValidateFile read fields by index (9 OutputColumns, 10 EntityId, 15
    /// IncludeEntityId, 17 ExcludeEntityId), so moving a name here shifts every index check.
    /// </summary>
    string csvHeading = "SrNo,TargetName,DistributionLevel,TargetOf,Classification,UOM,TargetType,IsFilterApplicable,DatePeriodType,OutputColumns,EntityId,FromDate,ToDate,Target,IncludeApplicableFor,IncludeEntityId,ExcludeApplicableFor,ExcludeEntityId";
    /// <summary>
    /// Expected TargetDetails header. validateTargetDetailsFile reads row[0] to row[4] by position,
    /// while saveTargetDetails and UpdateTargetDetails map the columns by these names.
    /// </summary>
    string csvTargetDetailsHeading = "TargetMasterId,CustomerId,FromDate,ToDate,Qty";
    String errMessage = "";

    /// <summary>
    /// Issue table shown in dgIssueGrid and written by WriteToLog. It starts without columns;
    /// whichever validate or save method runs adds Action, RowNo, ColumnName and Error. Two such
    /// methods in one request would hit a duplicate column name.
    /// </summary>
    DataTable dtIssue = new DataTable();
    private string strDivisionIds = "";
    /// <summary>
    /// Connection and the two commands below serve only the rights check in Page_Load.
    /// </summary>
    private OdbcConnection conUrl;
    private OdbcCommand cm;
    private OdbcCommand cmdUrl;
    string query = string.Empty;

    /// <summary>
    /// Typed accessor for the request's profile object.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
    }
    /// <summary>
    /// Typed accessor for the running application instance.
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    /// <summary>
    /// Read when the page instance is built. A missing or empty setting converts to false, which
    /// selects the non-Okta login page in Page_Load's error path.
    /// </summary>
    public Boolean IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    /// <summary>
    /// Runs in the user control's Init phase, before Page_Load.
    /// </summary>
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }


    /// <summary>
    /// Set when Page_Load redirects a user who lacks rights. Redirect with false and
    /// CompleteRequest do not stop the page's postback events, so every handler returns early on
    /// this flag.
    /// </summary>
    private bool isAccessDenied;
    /// <summary>
    /// Access is refused only when the page's URL is registered in CONTROLMASTER (cmdUrl finds a
    /// row) and the user has no matching CONTROLACCESSRIGHTS row (cm finds none). A page missing
    /// from CONTROLMASTER is open to everyone.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        try
        {
            conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            string strUrl = HttpContext.Current.Request.FilePath;
            if (conUrl.State == ConnectionState.Closed)
            {
                conUrl.Open();
            }
            // Two positional ODBC markers; the parameters added below bind to them in order: user
            // first, then URL.
            query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(query, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = Session["LoginId"];
            // The URL key is the request file path with every slash removed, so
            // "/importtargetmastercsv.aspx" is looked up as "importtargetmastercsv.aspx".
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

            if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
            {
                // Redirect without ending the response and finish with CompleteRequest, so no
                // thread abort is raised here; the flag and the early return stop the rest of this
                // handler.
                Response.Redirect("Menu.aspx", false);
                this.Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                conUrl.Close();
                return;
            }
            conUrl.Close();

            exp.WriteToLog("ItemMaster.aspx.cs :Page Load ", "");
        }
        catch (Exception ex)
        { 
            // Any failure while checking rights sends the user to a login page, chosen by the
            // IsOktaLogin setting.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("ItemMaster.aspx.cs :Page Load ", ex.ToString());
        }
        // Message labels are cleared on every load so that only the current event's outcome is
        // shown.
        lblInsertMessage.Text = "";
        lblCreateInsertMessage.Text = "";
        errInsertLbl.Text = "";
        errCreateInsertLbl.Text = "";
    }

    #region "Button Events"

    /// <summary>
    /// Writes one or both header-only templates, depending on the two checkboxes. With neither
    /// checked nothing is written and the labels stay empty.
    /// </summary>
    protected void btnInsertDownload_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";

        try
        {
            if (chkTargetDetailsDwnload.Checked == true)
            {
                // DownloadCSVTemplate clears both labels when it starts, so after two calls only
                // the master template's message remains; the combined message below replaces it.
                DownloadCSVTemplate("TargetDetailsTemplate", csvTargetDetailsHeading);
            }

            if (chkTargetMasterDwnload.Checked == true)
            {
                DownloadCSVTemplate("TargetMasterTemplate", csvHeading);
            }

            if (chkTargetDetailsDwnload.Checked == true && chkTargetMasterDwnload.Checked == true)
            {
                lblCreateInsertMessage.Text = "TargetDetails,TargetMaster Insert template downloded succesfully." + "<br>";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportTargetMasterCSV.aspx.cs :btnInsertDownload_Click()", ex.ToString());
            errCreateInsertLbl.Text = errCreateInsertLbl.Text + "Error while creating TargetDetailsTemplate,TargetMasterTemplate Insert template";
        }
    }



    /// <summary>
    /// Writes a one-line CSV holding the given header into the application folder and registers a
    /// startup script that opens that file in a new browser window. The browser fetches the file by
    /// its relative name.
    /// </summary>
    public void DownloadCSVTemplate(string fileName, string csvHeading)
    {
        string strFileName = string.Empty;
        string strPath = string.Empty;
        string reportData = string.Empty;
        string strScript = string.Empty;
        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";

        try
        {
            StreamWriter sw;
            string clientScript;
            // Name pattern is UserName_fileName_timestamp.csv. The timestamp uses yyyyMMMddhhmmss,
            // where hh is a 12-hour field with no AM/PM marker, so morning and evening runs in the
            // same hour share a name.
            strFileName = Session["UserName"] + "_" + fileName + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            strPath = Server.MapPath(strFileName);
            // append false truncates any file already at that path.
            sw = new StreamWriter(strPath, false);
            reportData = csvHeading;
            if (reportData.Length > 0)
            {
                sw.Write(reportData);
                sw.Write(sw.NewLine);
            }
            sw.Close();
            // A fresh GUID key per call lets both templates register their own script in one
            // response instead of the second being skipped as already registered.
            clientScript = "clientScript" + Guid.NewGuid().ToString();
            // The window name is the template name, so the details and master templates open in
            // separate windows rather than one replacing the other.
            strScript = "<script language=JavaScript>window.open('" + strFileName + "','" + fileName + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!(ClientScript.IsStartupScriptRegistered(clientScript)))
            {
                ClientScript.RegisterStartupScript(this.GetType(), clientScript, strScript);
            }
            lblCreateInsertMessage.Text = lblCreateInsertMessage.Text + fileName + " Insert template downloded succesfully." + "<br>";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportTargetMasterCSV.aspx.cs :btnInsertDownload_Click()", ex.ToString());
            errCreateInsertLbl.Text = errCreateInsertLbl.Text + "Error while creating " + fileName + " Insert template";
        }
    }

    /// <summary>
    /// Saves the uploaded CSV, parses it and runs the validator that matches the selected radio
    /// button. Only a valid result puts the table in Session and enables the import and update
    /// buttons.
    /// </summary>
    protected void btnValidateInsertCSV_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";

        // Clears issues left from a previous validation before the validator binds new ones.
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();

        try
        {
            // With no file chosen the posted name is empty and the handler does nothing further.
            if (fupImportCSV.PostedFile.FileName != "")
            {
                string fname = Path.GetFileName(fupImportCSV.PostedFile.FileName);
                // Only the client file name's extension is tested, case-insensitively, so
                // "DATA.CSV" passes.
                bool flgFileOk = Path.GetExtension(fname).Equals(".csv", StringComparison.OrdinalIgnoreCase);
                // The stored copy gets a 32-hex-digit GUID name, so concurrent uploads never
                // overwrite each other and the client's name never becomes part of the server
                // path.
                fname = Guid.NewGuid().ToString("N") + ".csv";

                string strPath = Server.MapPath("ManualExcelSheet") + "\\" + fname;
                if (flgFileOk)
                {
                    fupImportCSV.PostedFile.SaveAs(strPath);
                }

                DataSet ds = new DataSet();
                // ReadCSVToTable returns null when reading fails. Both validators then throw
                // inside their own try on the first column access and report an "Application
                // Error" row instead of crashing.
                DataTable myDataTable = flgFileOk ? ReadCSVToTable(Server.MapPath("ManualExcelSheet"), fname, "*") : null;
                bool isValidFile = false;
                if (flgFileOk)
                {
                    // If neither radio button is checked, isValidFile stays false and the
                    // invalid-file message appears with an empty grid.
                    if (radioTargetMaster.Checked)
                    {
                        isValidFile = ValidateFile(myDataTable);
                    }
                    else if (radioTargetDetails.Checked)
                    {
                        isValidFile = validateTargetDetailsFile(myDataTable);

                    }
                    if (isValidFile == true)
                    {
                        // These two Session entries are the only handoff to the later import or
                        // update click; the table stored here is the one that gets written.
                        Session["dtCSVData"] = myDataTable;
                        Session["isValidFile"] = isValidFile;
                        btnImportInsertCSV.Enabled = true;
                        btnImportUpdateCSV.Enabled = true;
                        lblInsertMessage.Text = "CSV File is valid file.";
                        lblInsertMessage.ForeColor = Color.Green;
                        errInsertLbl.Text = "";
                    }
                    else
                    {
                        btnImportInsertCSV.Enabled = false;
                        btnImportUpdateCSV.Enabled = false;
                        errInsertLbl.Text = "CSV File is Not valid,The Details error are listed below.";
                        lblInsertMessage.Text = "";
                    }
                }
                else
                {
                    btnImportInsertCSV.Enabled = false;
                    btnImportUpdateCSV.Enabled = false;
                    errInsertLbl.Text = "Only Csv File upload is allowed";
                    errInsertLbl.ForeColor = Color.Red;
                    lblInsertMessage.Text = "";
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportTargetMasterCSV page, btnValidateInsertCSV_Click", ex.Message);
            errInsertLbl.Text = "Error while Importing CSV File";
            lblInsertMessage.Text = "";
        }
    }

    /// <summary>
    /// Writes the table validated earlier. Which writer runs depends on the radio button checked at
    /// this postback.
    /// </summary>
    protected void btnImportInsertCSV_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";
        bool isValidFile = false;
        DataTable dtData = null;
        try
        {
            // With no validation in this session both values stay at their defaults and nothing is
            // written or shown.
            if (Session["isValidFile"] != null)
            {
                isValidFile = (bool)Session["isValidFile"];
            }

            if (Session["dtCSVData"] != null)
            {
                dtData = (DataTable)Session["dtCSVData"];
            }

            if (isValidFile == true)
            {
                bool result = false;
                if (radioTargetDetails.Checked)
                {
                    result = saveTargetDetails(dtData);
                }
                else if (radioTargetMaster.Checked)
                {
                    result = SaveData(dtData);
                }
                if (result == true)
                {
                    lblInsertMessage.ForeColor = Color.Green;
                    lblInsertMessage.Text = "CSV File Imported Succesfully.";
                    errInsertLbl.Text = "";
                    errInsertLbl.ForeColor = Color.Red;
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
            // Clearing here, on success or failure, means each successful validation allows
            // exactly one write attempt before the file must be validated again.
            Session["isValidFile"] = null;
            Session["dtCSVData"] = null;
            btnImportInsertCSV.Enabled = false;
        }
    }

    /// <summary>
    /// Parses the file into a table of strings. The first line supplies column names and each later
    /// line becomes one row. A second pass trims values, strips quote marks and rewrites fields by
    /// position for the TargetMaster layout. Any exception is logged and yields null.
    /// </summary>
    private DataTable ReadCSVToTable(string path, string fileName, string columnName)
    {
        DataTable returnValue = null;
        DataTable DtExcel = new DataTable();
        DataRow drow;
        string tempStr = string.Empty;
        String Str = string.Empty;
        try
        {
            DataTable CSVData = new DataTable();
            String line = null;
            int init = 0;
            // The path is built by joining the folder and the file name with a backslash.
            using (StreamReader sr = File.OpenText(path + "\\" + fileName))
            {
                while ((line = sr.ReadLine()) != null)
                {
                    // The regex splits only on commas followed by an even number of quote marks up
                    // to the end of the line, which means commas outside quoted fields. Each piece
                    // then loses its surrounding quotes. Example: 1,"a,b",c gives 1 | a,b | c.
                    String[] fields = Regex.Split(line, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)").Select(s => s.Trim(new char[] { '\"' })).ToArray();
                    // Regex.Split always returns at least one element, so a blank line becomes a
                    // row with one empty field.
                    if (fields.Length > 0)
                    {
                        // init becomes nonzero once the header's columns are added, so only the
                        // first line is treated as the header. A repeated header name makes
                        // Columns.Add throw, and the read returns null.
                        if (init == 0)
                        {
                            foreach (string data in fields)
                            {
                                CSVData.Columns.Add(data);
                                init++;
                            }
                        }
                        else
                        {
                            DataRow drow1 = CSVData.NewRow();//define datarow
                            // A line with more fields than the header makes ItemArray throw, so
                            // the whole read returns null. A line with fewer fields leaves the
                            // trailing columns DBNull, which read back as empty strings below.
                            drow1.ItemArray = fields;
                            CSVData.Rows.Add(drow1);
                        }
                    }
                }
            }

            init = 0;

            // Copy of the column layout with every column typed as string; the rewritten values go
            // here.
            for (init = 0; init < CSVData.Columns.Count; init++)
            {
                DtExcel.Columns.Add(CSVData.Columns[init].ColumnName, typeof(string));
            }

            init = 0;
            String[] ary;
            while (init <= CSVData.Rows.Count - 1)
            {
                drow = DtExcel.NewRow();
                for (int i = 0; i < CSVData.Columns.Count; i++)
                {
                    // Quote marks left inside a value are removed as well as outer whitespace, so
                    // a field can never keep a quote character.
                    Str = CSVData.Rows[init][i].ToString().Trim().Replace("\"", "");
                    // Index 10 (EntityId in the master layout) is left-padded to 15 digits: "123"
                    // becomes "000000000000123". The 5-column TargetDetails layout has no index 9,
                    // 10, 15 or 17, so these rewrites never touch it.
                    if (Str != "" && i == 10) // Pad target entity id to 15 with zero
                    {
                        drow[i] = Str.PadLeft(15, '0'); ;
                    }
                    else if (Str != "" && i == 9)
                    {
                        // OutputColumns separators change from pipes to commas, so "A|B|C" is
                        // stored as "A,B,C"; ValidateFile later splits this field on commas.
                        ary = Str.Split(new string[] { "|" }, StringSplitOptions.None);
                        tempStr = "";
                        foreach (var s in ary)
                        {
                            if (tempStr == "")
                            {
                                tempStr = s.ToString() == null ? "" : s.ToString();
                            }
                            else
                            {
                                tempStr = (tempStr + "," + s);
                            }
                        }
                        drow[i] = tempStr;
                    }
                    else
                    {
                        // IncludeEntityId and ExcludeEntityId keep their pipe groups, but each
                        // group is wrapped in single quotes with its colon-separated ids padded:
                        // "1:2|3" becomes "'000000000000001:000000000000002'|'000000000000003'".
                        if (Str != "" && (i == 15 || i == 17)) // Pad entity id column to 15 with zero
                        {
                            ary = Str.Split(new string[] { "|" }, StringSplitOptions.None);
                            tempStr = "";
                            foreach (var s in ary)
                            {
                                if (tempStr == "")
                                {
                                    tempStr = "'" + PadEntityIdGroup(s) + "'";
                                }
                                else
                                {
                                    tempStr = (tempStr + "|" + "'" + PadEntityIdGroup(s) + "'");
                                }
                            }
                            drow[i] = tempStr;
                        }
                        else
                        {
                            drow[i] = Str;
                        }
                    }
                }
                DtExcel.Rows.Add(drow);
                init++;
            }
            returnValue = DtExcel;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportTargetMasterCSV.aspx.cs :ReadCSVToTable()", ex.ToString());
        }
        return returnValue;
    }

    /// <summary>
    /// Checks a TargetDetails table in two passes. The first pass checks each row's five fields and
    /// duplicates inside the file. The second runs three batched database checks (TargetMaster ids,
    /// PCustomer ids, and existing TargetDetails rows with the same values) over one SQL connection
    /// using temp tables. Problems go to dtIssue; any issue means false.
    /// </summary>
    public bool validateTargetDetailsFile(DataTable dtData)
    {
        bool returnValue = true;
        // Columns are added here because this request's dtIssue starts empty; validation and
        // saving always happen in different requests.
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        string[] strCSVHeading;
        string strPath = "", strText = "";
        string[] headingline;
        strCSVHeading = csvTargetDetailsHeading.Split(',');

        // Uses the SqlClient connection string, not the ODBC one used elsewhere, because
        // SqlBulkCopy and temp tables need a SqlConnection.
        string connectionString = ConfigurationManager.AppSettings["SqlConnectionString"];

        try
        {

            // Headers are compared by position for each column in the file. A file with more than
            // five columns indexes past the expected list and ends in the outer catch. A shorter
            // file passes this loop but fails when a later row index is read.
            for (int i = 0; i < dtData.Columns.Count; i++)
            {
                if (dtData.Columns[i].ColumnName.Trim() != strCSVHeading[i].Trim())
                {
                    returnValue = false;
                    dtIssue.Rows.Add("Insert", "Header", dtData.Columns[i].ColumnName, "Header Mismatch");
                }
            }

            // An empty file stops here and returns false; any header mismatches already recorded
            // appear in the grid with the no-data row.
            if (dtData.Rows.Count == 0)
            {
                dtIssue.Rows.Add("Import", "", "", "No file data found.");
                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();
                WriteToLog(dtIssue);
                return false;
            }

            // Dates must be a two-digit day, an English three-letter month and a four- or
            // two-digit year, parsed with the invariant culture.
            string[] dateFormats = { "dd-MMM-yyyy", "dd-MMM-yy" };

            // Caches are keyed by the raw text, so a date or quantity string repeated across
            // thousands of rows is parsed only once. parsedDateCache and decimalCache are read
            // back later for the database checks.
            var dateCache = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            var parsedDateCache = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
            var decimalCache = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);

            // Row indexes that failed each column. Later steps read the lookups only for rows
            // absent from all five sets, so the dictionary indexers below cannot miss.
            var invalidTargetMasterRows = new HashSet<int>();
            var invalidCustomerRows = new HashSet<int>();
            var invalidFromDateRows = new HashSet<int>();
            var invalidToDateRows = new HashSet<int>();
            var invalidQtyRows = new HashSet<int>();

            // Validated values per row index. Dates and quantity are kept as raw text; parsed
            // forms come from the caches.
            var targetMasterLookup = new Dictionary<int, int>();
            var customerLookup = new Dictionary<int, string>();
            var fromDateLookup = new Dictionary<int, string>();
            var toDateLookup = new Dictionary<int, string>();
            var qtyLookup = new Dictionary<int, string>();

            // Distinct ids sent once each to the database, however many rows repeat them.
            var csvTargetMasterIds = new HashSet<int>();
            var csvCustomerIds = new HashSet<long>();
            var csvSeenKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < dtData.Rows.Count; i++)
            {
                var row = dtData.Rows[i];

                // ---- TargetMasterId (Integer) ----
                string targetMasterIdValue = (row[0] == null || row[0] == DBNull.Value) ? "" : row[0].ToString().Trim();

                // An empty value and a non-integer value get different messages, and either marks
                // the row invalid for this column.
                if (targetMasterIdValue == "")
                {
                    AddError(ref returnValue, i, "TargetMasterId", "Value cannot be empty");
                    invalidTargetMasterRows.Add(i);
                }
                else if (!int.TryParse(targetMasterIdValue, out int targetMasterId))
                {
                    AddError(ref returnValue, i, "TargetMasterId", "Value should be an integer");
                    invalidTargetMasterRows.Add(i);
                }
                else
                {
                    targetMasterLookup[i] = targetMasterId;
                    csvTargetMasterIds.Add(targetMasterId);
                }

                // ---- CustomerId (BigInt) ----
                string customerIdValue = (row[1] == null || row[1] == DBNull.Value) ? "" : row[1].ToString().Trim();

                // CustomerId must parse as a 64-bit integer; larger values fail the parse and are
                // reported as non-integer.
                if (customerIdValue == "")
                {
                    AddError(ref returnValue, i, "CustomerId", "Value cannot be empty");
                    invalidCustomerRows.Add(i);
                }
                else if (!long.TryParse(customerIdValue, out long customerIdNumeric))
                {
                    AddError(ref returnValue, i, "CustomerId", "Value should be an integer");
                    invalidCustomerRows.Add(i);
                }
                else
                {
                    // Parsing and then padding normalises the text, so "42" and "0042" both become
                    // "000000000000042". This padded form is what PCustomer misses and
                    // existing-row keys are compared with.
                    string paddedCustomerId = customerIdNumeric.ToString().PadLeft(15, '0');
                    customerLookup[i] = paddedCustomerId;
                    csvCustomerIds.Add(customerIdNumeric);
                }

                // ---- FromDate ----
                string fromDateValue = (row[2] == null || row[2] == DBNull.Value) ? "" : row[2].ToString().Trim();

                if (fromDateValue == "")
                {
                    AddError(ref returnValue, i, "FromDate", "Value cannot be empty");
                    invalidFromDateRows.Add(i);
                }
                else
                {
                    // Both outcomes are cached, so a bad date string repeated on many rows is
                    // parsed once and reported on each row.
                    if (!dateCache.TryGetValue(fromDateValue, out bool fromDateIsValid))
                    {
                        fromDateIsValid = DateTime.TryParseExact(
                            fromDateValue,
                            dateFormats,
                            CultureInfo.InvariantCulture,
                            DateTimeStyles.None,
                            out DateTime parsedFromDate
                        );
                        dateCache[fromDateValue] = fromDateIsValid;
                        if (fromDateIsValid)
                            parsedDateCache[fromDateValue] = parsedFromDate;
                    }

                    if (!fromDateIsValid)
                    {
                        AddError(ref returnValue, i, "FromDate", "Invalid date, enter date in 'dd-MMM-yyyy' format");
                        invalidFromDateRows.Add(i);
                    }
                    else
                    {
                        // The raw text is stored, not the parsed date; later code gets the
                        // DateTime by looking this text up in parsedDateCache.
                        fromDateLookup[i] = fromDateValue;
                    }
                }

                // ---- ToDate ----
                string toDateValue = (row[3] == null || row[3] == DBNull.Value) ? "" : row[3].ToString().Trim();

                if (toDateValue == "")
                {
                    AddError(ref returnValue, i, "ToDate", "Value cannot be empty");
                    invalidToDateRows.Add(i);
                }
                else
                {
                    if (!dateCache.TryGetValue(toDateValue, out bool toDateIsValid))
                    {
                        toDateIsValid = DateTime.TryParseExact(
                            toDateValue,
                            dateFormats,
                            CultureInfo.InvariantCulture,
                            DateTimeStyles.None,
                            out DateTime parsedToDate
                        );
                        dateCache[toDateValue] = toDateIsValid;
                        if (toDateIsValid)
                            parsedDateCache[toDateValue] = parsedToDate;
                    }

                    if (!toDateIsValid)
                    {
                        AddError(ref returnValue, i, "ToDate", "Invalid date, enter date in 'dd-MMM-yyyy' format");
                        invalidToDateRows.Add(i);
                    }
                    else
                    {
                        toDateLookup[i] = toDateValue;
                    }
                }

                // ---- Qty (Numeric) ----
                string qtyValue = (row[4] == null || row[4] == DBNull.Value) ? "" : row[4].ToString().Trim();

                if (qtyValue == "")
                {
                    AddError(ref returnValue, i, "Qty", "Value cannot be empty");
                    invalidQtyRows.Add(i);
                }
                else if (!decimal.TryParse(qtyValue, out decimal qtyParsed))
                {
                    AddError(ref returnValue, i, "Qty", "Value should be numeric");
                    invalidQtyRows.Add(i);
                }
                else
                {
                    // Only the first parse of a given text is kept; equal texts always parse to
                    // the same value.
                    qtyLookup[i] = qtyValue;
                    if (!decimalCache.ContainsKey(qtyValue))
                        decimalCache[qtyValue] = qtyParsed;
                }

                // ---- In-CSV Duplicate Check ----
                if (!invalidTargetMasterRows.Contains(i) &&
                    !invalidCustomerRows.Contains(i) &&
                    !invalidFromDateRows.Contains(i) &&
                    !invalidToDateRows.Contains(i) &&
                    !invalidQtyRows.Contains(i))
                {
                    // The key uses the raw date and quantity text, so "5" and "5.0" count as
                    // different rows here, while the database check later compares normalised
                    // values.
                    string dupKey = targetMasterLookup[i] + "|" + customerLookup[i] + "|" + fromDateLookup[i] + "|" + toDateLookup[i] + "|" + qtyLookup[i];
                    // HashSet.Add returns false for a repeated key, so the first occurrence passes
                    // and each later copy is reported.
                    if (!csvSeenKeys.Add(dupKey))
                    {
                        AddError(ref returnValue, i, "Duplicate", "Duplicate row in CSV: same TargetMasterId + CustomerId + FromDate + ToDate + Qty already exists in this file");
                    }
                }
            }

            // ---- Batch DB lookups: TargetMaster existence ----
            var missingTargetMasterIds = new HashSet<int>();

            // ---- Batch DB lookups: PCustomer existence ----
            var missingCustomerIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // ---- Batch DB lookups: TargetDetails duplicate check ----
            var existingComboIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Temp tables named with # belong to this connection's session, so each must be
            // created, filled and queried on this one open connection.
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();

                // TargetMaster existence check
                if (csvTargetMasterIds.Count > 0)
                {
                    // One-column table of the distinct ids, shaped to match the temp table for the
                    // bulk copy.
                    DataTable tmTable = new DataTable();
                    tmTable.Columns.Add("Id", typeof(int));
                    foreach (int id in csvTargetMasterIds)
                    {
                        DataRow r = tmTable.NewRow();
                        r[0] = id;
                        tmTable.Rows.Add(r);
                    }

                    // A primary key is possible because the ids come from a HashSet and are
                    // already distinct.
                    new SqlCommand("CREATE TABLE #TmpTM (Id INT PRIMARY KEY)", conn).ExecuteNonQuery();

                    using (SqlBulkCopy bc = new SqlBulkCopy(conn))
                    {
                        bc.DestinationTableName = "#TmpTM";
                        // BatchSize 100000 sends up to that many rows per batch; a timeout of 0
                        // means the copy never times out.
                        bc.BatchSize = 100000;
                        bc.BulkCopyTimeout = 0;
                        bc.WriteToServer(tmTable);
                    }

                    // The left join keeps temp rows with no TargetMaster match, so the reader
                    // returns exactly the ids that are missing.
                    using (SqlDataReader rdr = new SqlCommand(
                        "SELECT t.Id FROM #TmpTM t LEFT JOIN TargetMaster m ON m.Id = t.Id WHERE m.Id IS NULL",
                        conn).ExecuteReader())
                    {
                        while (rdr.Read())
                            missingTargetMasterIds.Add(rdr.GetInt32(0));
                    }

                    // Dropped explicitly so the same connection can go on to create the next temp
                    // table without leftovers.
                    new SqlCommand("DROP TABLE #TmpTM", conn).ExecuteNonQuery();
                }

                // PCustomer existence check
                if (csvCustomerIds.Count > 0)
                {
                    DataTable custTable = new DataTable();
                    custTable.Columns.Add("CustomerId", typeof(long));
                    foreach (long cId in csvCustomerIds)
                    {
                        DataRow r = custTable.NewRow();
                        r[0] = cId;
                        custTable.Rows.Add(r);
                    }

                    new SqlCommand("CREATE TABLE #TmpCust (CustomerId BIGINT PRIMARY KEY)", conn).ExecuteNonQuery();

                    using (SqlBulkCopy bc = new SqlBulkCopy(conn))
                    {
                        bc.DestinationTableName = "#TmpCust";
                        bc.BatchSize = 100000;
                        bc.BulkCopyTimeout = 0;
                        bc.WriteToServer(custTable);
                    }

                    using (SqlDataReader rdr = new SqlCommand(
                        "SELECT t.CustomerId FROM #TmpCust t LEFT JOIN PCustomer c ON c.CustomerId = t.CustomerId WHERE c.CustomerId IS NULL",
                        conn).ExecuteReader())
                    {
                        while (rdr.Read())
                            missingCustomerIds.Add(rdr.GetInt64(0).ToString().PadLeft(15, '0'));
                    }

                    new SqlCommand("DROP TABLE #TmpCust", conn).ExecuteNonQuery();
                }

                // TargetDetails combo duplicate check
                DataTable comboTable = new DataTable();
                // Typed copy of every fully valid row, built from the parsed caches so the server
                // compares real dates and decimals, not text.
                comboTable.Columns.Add("TargetMasterId", typeof(int));
                comboTable.Columns.Add("EntityId", typeof(string));
                comboTable.Columns.Add("FromDate", typeof(DateTime));
                comboTable.Columns.Add("ToDate", typeof(DateTime));
                comboTable.Columns.Add("Target", typeof(decimal));

                for (int i = 0; i < dtData.Rows.Count; i++)
                {
                    if (!invalidTargetMasterRows.Contains(i) &&
                        !invalidCustomerRows.Contains(i) &&
                        !invalidFromDateRows.Contains(i) &&
                        !invalidToDateRows.Contains(i) &&
                        !invalidQtyRows.Contains(i))
                    {
                        DataRow r = comboTable.NewRow();
                        r["TargetMasterId"] = targetMasterLookup[i];
                        r["EntityId"] = customerLookup[i];
                        r["FromDate"] = parsedDateCache[fromDateLookup[i]];
                        r["ToDate"] = parsedDateCache[toDateLookup[i]];
                        r["Target"] = decimalCache[qtyLookup[i]];
                        comboTable.Rows.Add(r);
                    }
                }

                // With no fully valid rows the existing-row check is skipped and existingComboIds
                // stays empty.
                if (comboTable.Rows.Count > 0)
                {
                    // Target is DECIMAL(18,3), the same scale as the Target column that
                    // UpdateTargetDetails uses.
                    string createComboTable = @"
                CREATE TABLE #TmpCombo (
                    TargetMasterId INT,
                    EntityId       VARCHAR(20),
                    FromDate       DATETIME,
                    ToDate         DATETIME,
                    Target         DECIMAL(18,3)
                )";
                    new SqlCommand(createComboTable, conn).ExecuteNonQuery();

                    // Use SqlBulkCopy to send the combo rows in one round-trip
                    using (SqlBulkCopy bc = new SqlBulkCopy(conn))
                    {
                        bc.DestinationTableName = "#TmpCombo";
                        bc.ColumnMappings.Add("TargetMasterId", "TargetMasterId");
                        bc.ColumnMappings.Add("EntityId", "EntityId");
                        bc.ColumnMappings.Add("FromDate", "FromDate");
                        bc.ColumnMappings.Add("ToDate", "ToDate");
                        bc.ColumnMappings.Add("Target", "Target");
                        bc.BatchSize  = 100000;
                        bc.BulkCopyTimeout = 0;
                        bc.WriteToServer(comboTable);
                    }

                    // Dates are compared on the date part only, so a stored row with a time of day
                    // still matches a CSV row for the same day.
                    string comboDupSql = @"
                SELECT t.TargetMasterId, t.EntityId,
                       t.FromDate, t.ToDate, t.Target
                FROM #TmpCombo t
                INNER JOIN TargetDetails d
                    ON  d.TargetMasterId = t.TargetMasterId
                    AND d.EntityId       = t.EntityId
                    AND CAST(d.FromDate AS DATE) =
                        CAST(t.FromDate AS DATE)
                    AND CAST(d.ToDate   AS DATE) =
                        CAST(t.ToDate   AS DATE)
                    AND d.Target = t.Target";

                    using (SqlDataReader reader = new SqlCommand(comboDupSql, conn).ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The key is rebuilt from database values in fixed formats:
                            // dd-MMM-yyyy dates and the "0.###" number pattern. Example: a stored
                            // 5.500 becomes "5.5" and 12 becomes "12". Both patterns must match
                            // the key built in the final loop.
                            string fromDateStr = ((DateTime)reader["FromDate"])
                                .ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture);
                            string toDateStr = ((DateTime)reader["ToDate"])
                                .ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture);
                            string comboKey = reader.GetInt32(0) + "|"
                                            + reader["EntityId"].ToString() + "|"
                                            + fromDateStr + "|"
                                            + toDateStr + "|"
                                            + ((decimal)reader["Target"]).ToString("0.###", CultureInfo.InvariantCulture);
                            existingComboIds.Add(comboKey);
                        }
                    }
                    new SqlCommand("DROP TABLE #TmpCombo", conn).ExecuteNonQuery();
                }

            }

            // ---- Addd validation errors about TargetMaster and PCustomer ----
            for (int i = 0; i < dtData.Rows.Count; i++)
            {
                // The ContainsKey guard is needed because a row that failed parsing has no lookup
                // entry.
                if (!invalidTargetMasterRows.Contains(i) &&
                    targetMasterLookup.ContainsKey(i) &&
                    missingTargetMasterIds.Contains(targetMasterLookup[i]))
                {
                    AddError(ref returnValue, i, "TargetMasterId", "Value not present in TargetMaster table");
                }

                if (!invalidCustomerRows.Contains(i) &&
                    customerLookup.ContainsKey(i) &&
                    missingCustomerIds.Contains(customerLookup[i]))
                {
                    AddError(ref returnValue, i, "CustomerId", "Value not present in PCustomer table");
                }

                // In-DB Duplicate Check
                if (!invalidTargetMasterRows.Contains(i) &&
                    !invalidCustomerRows.Contains(i) &&
                    !invalidFromDateRows.Contains(i) &&
                    !invalidToDateRows.Contains(i) &&
                    !invalidQtyRows.Contains(i))
                {
                    // Same formats as the database key, so a CSV quantity of "5.50" matches a
                    // stored 5.5 and the row is reported as already present.
                    string comboKeyCheck = targetMasterLookup[i] + "|"
                                         + customerLookup[i] + "|"
                                         + parsedDateCache[fromDateLookup[i]].ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "|"
                                         + parsedDateCache[toDateLookup[i]].ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "|"
                                         + decimalCache[qtyLookup[i]].ToString("0.###", CultureInfo.InvariantCulture);
                    if (existingComboIds.Contains(comboKeyCheck))
                    {
                        AddError(ref returnValue, i,
                                     "Duplicate",
                                     "Record with same TargetMasterId + CustomerId + FromDate + ToDate + Qty already exists in TargetDetails table");
                    }
                }
            }


            // The grid is bound only when there are issues; on success it stays empty, having been
            // cleared by the validate handler.
            if (dtIssue.Rows.Count > 0)
            {
                returnValue = false;
                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();
                WriteToLog(dtIssue);
            }
            else
            {
                dtIssue.Rows.Add("Import", "", "", "Application Info : Valid File");
                WriteToLog(dtIssue);
            }
        }
        catch (Exception ex)
        {
            // Any exception, including one from the SQL checks, is shown as a single application
            // error and fails validation.
            dtIssue.Rows.Add("Import", "", "", "Application Error : " + ex.Message + "");
            returnValue = false;
            dgIssueGrid.DataSource = dtIssue;
            dgIssueGrid.DataBind();
            WriteToLog(dtIssue);
        }
        return returnValue;
    }

    /// <summary>
    /// Pads each colon-separated id to 15 digits and leaves empty parts empty: "12::7" becomes
    /// "000000000000012::000000000000007".
    /// </summary>
    private string PadEntityIdGroup(string group)
    {
        return string.Join(":", group.Split(':').Select(x => x == "" ? x : x.PadLeft(15, '0')));
    }

    /// <summary>
    /// Fails the result and records a row. RowNo is the zero-based data row index plus one, so the
    /// first row after the header is row 1.
    /// </summary>
    private void AddError(ref bool returnValue, int rowIndex, string columnName, string error)
    {
        returnValue = false;
        dtIssue.Rows.Add("Import", rowIndex + 1, columnName, error);
    }

    /// <summary>
    /// Checks a TargetMaster table one row at a time: fixed allowed values, duplicate target names,
    /// and ODBC lookups against TargetClassification, TargetMaster, UOMMaster, SubgroupMaster,
    /// REPORTCONTROLMASTER and FindNameById. Each lookup opens its own connection. It then finds
    /// SrNo values whose master fields differ between rows. Any row in dtIssue means false.
    /// </summary>
    public bool ValidateFile(DataTable dtData)
    {
        bool returnValue = true;
        bool Isvalid = true;
        List<String> Serialno = new List<String>();
        string duplicates = "";
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        string strcsvHeading = csvHeading;
        string[] strCSVHeading;
        strCSVHeading = strcsvHeading.Split(',');

        string strValue = "", strColumnName = "";
        String Value = "", TargetValue = "";
        string connectionString = ConfigurationManager.AppSettings["ConnectionString"];

        // Maps each target name to the SrNo where it first appeared. One target may fill several
        // detail rows sharing a SrNo, so a name is a duplicate only when a different SrNo reuses
        // it.
        Dictionary<String, String> targetNamesFile = new Dictionary<String, String>();
        bool stringPresents = false;

        try
        {
            // Positional header check. A file with more than 18 columns indexes past the expected
            // list and ends in the outer catch.
            for (int i = 0; i < dtData.Columns.Count; i++)
            {
                if (dtData.Columns[i].ColumnName.Trim() != strCSVHeading[i].ToString().Trim())
                {
                    returnValue = false;
                    dtIssue.Rows.Add("Insert", "Header", dtData.Columns[i].ColumnName, "Header Mismatch");
                }
            }

            // Code to Validate CSV file Data Start Here
            DataView Dv = new DataView(dtData);

            // Comma-separated list of allowed output column ids from SETTINGS, used in every
            // OutputColumns query below.
            TargetValue = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'TargetOutputColumns'"); // From Setting Table

            for (int i = 0; i < dtData.Rows.Count; i++)
            {
                // Each row has its own try, so an exception, such as one rethrown by FindNameById,
                // records an "Application Error" row and moves on to the next row. That recorded
                // row alone makes the method return false.
                try
                {
                    String targetName = dtData.Rows[i]["TargetName"].ToString().Trim();
                    // Validate distribution level values 1, 2, 3 Only
                    if (!(dtData.Rows[i][2].ToString().Trim() == "1" || dtData.Rows[i][2].ToString().Trim() == "2" || dtData.Rows[i][2].ToString().Trim() == "3"))
                    {
                        // Only the exact texts "1", "2" or "3" pass after trimming, so "01" or
                        // "1.0" are rejected.
                        returnValue = false;
                        dtIssue.Rows.Add("Import", i + 1, "DistributionLevel", "Invalid value. Allowed values are 1, 2, or 3.");
                    }
                    // Validate Target Of values 1, 2, 3 Only
                    if (!(dtData.Rows[i][3].ToString().Trim() == "1" || dtData.Rows[i][3].ToString().Trim() == "2" || dtData.Rows[i][3].ToString().Trim() == "3"))
                    {
                        returnValue = false;
                        dtIssue.Rows.Add("Import", i + 1, "TargetOf", "Invalid value. Allowed values are 1, 2, or 3.");
                    }
                    // Classification Not Empty
                    if (dtData.Rows[i][4].ToString().Trim() == "")
                    {
                        returnValue = false;
                        dtIssue.Rows.Add("Import", i + 1, "Classification", "Blank Value");
                    }

                    // Checking duplicate names in file data
                    string rowSrNo = dtData.Rows[i][0].ToString().Trim();
                    // A duplicate-name row skips the classification and existing-name database
                    // checks in the else branch.
                    if (targetNamesFile.ContainsKey(targetName) && targetNamesFile[targetName] != rowSrNo)
                    {
                        returnValue = false;
                        dtIssue.Rows.Add("Import", i + 1, "TargetName= " + dtData.Rows[i]["TargetName"].ToString().Trim(), "Duplicate target name found in the CSV file.");
                    }
                    else
                    {
                        targetNamesFile[targetName] = rowSrNo;
                        // Checking classification present in Target classification or not.
                        Value = dtData.Rows[i][4].ToString().Trim();
                        strValue = "";
                        // ODBC markers are positional, so the parameter name is ignored and only
                        // the order of Add calls matters.
                        using (var con = new OdbcConnection(connectionString))
                        using (var cmd = new OdbcCommand("SELECT controlid FROM TargetClassification WHERE controlid = ?", con))
                        {
                            cmd.Parameters.AddWithValue("@controlid", Value);
                            con.Open();
                            object result = cmd.ExecuteScalar();
                            if (result != null)
                            {
                                strValue = result.ToString();
                            }
                        }
                        if (strValue == "")
                        {
                            dtIssue.Rows.Add("Import", i + 1, "Classification", "Classification with ControlID=" + dtData.Rows[i][4].ToString().Trim() + " not present in TargetClassification table.");
                            returnValue = false;
                        }
                        // Target Name of file already present in Target master or not.
                        string name = dtData.Rows[i]["TargetName"].ToString().Trim();
                        // A name already in TargetMaster is rejected on every row that carries it,
                        // including each detail row of the same SrNo.
                        stringPresents = false;
                        using (var con = new OdbcConnection(connectionString))
                        using (var cmd = new OdbcCommand("select COUNT(1) from TargetMaster WHERE Name = ?", con))
                        {
                            cmd.Parameters.AddWithValue("@Name", name);
                            con.Open();

                            int count = Convert.ToInt32(cmd.ExecuteScalar());

                            if (count > 0)
                            {
                                stringPresents = true;
                            }
                        }
                        if (stringPresents)
                        {
                            dtIssue.Rows.Add("Import", i + 1, "Target Name", "Target Name=" + dtData.Rows[i]["TargetName"].ToString().Trim() + " Present in TargetMaster table.");
                            returnValue = false;
                        }
                    }

                    // UOM Validations
                    strValue = "";
                    // FindNameById returns "id:description" when the UOM exists and "" when it
                    // does not.
                    strValue = FindNameById("UOM", dtData.Rows[i][5].ToString().Trim());
                    if (strValue == "")
                    {
                        dtIssue.Rows.Add("Import", i + 1, "UOM", "UOM with ID=" + dtData.Rows[i][5].ToString().Trim() + " not present in UOMMaster table.");
                        returnValue = false;
                    }
                    // A blank UOM gets two messages: FindNameById returns "" for an empty value,
                    // and this check also fires. A "0" gets this message, plus the not-present one
                    // if UOMMaster has no Id 0.
                    if (dtData.Rows[i][5].ToString().Trim() == "0" || dtData.Rows[i][5].ToString().Trim() == "")
                    {
                        dtIssue.Rows.Add("Import", i + 1, "UOM", "Value must not be zero");
                        returnValue = false;
                    }
                    // TargetType Validations
                    string name1 = dtData.Rows[i][6].ToString().Trim();

                    using (var con = new OdbcConnection(connectionString))
                    using (var cmd = new OdbcCommand("select id from SubgroupMaster WHERE GROUPID='TARGETTYPE' and name = ? ", con))
                    {
                        cmd.Parameters.AddWithValue("@name", name1);
                        con.Open();

                        object result = cmd.ExecuteScalar();

                        if (result != null)
                        {
                            strValue = result.ToString();
                        }
                        else
                        {
                            strValue = "";
                        }
                    }

                    if (strValue == "")
                    {
                        returnValue = false;
                        dtIssue.Rows.Add("Import", i + 1, "TargetType", "Incorrect Value(value must be Subgroupmaster TargetType)");
                    }
                    // IsFilterApplicable Validation
                    if (!(dtData.Rows[i][7].ToString().Trim().ToUpper() == "TRUE" || dtData.Rows[i][7].ToString().Trim().ToUpper() == "FALSE"))
                    {
                        // Comparison is case-insensitive, so "true", "True" and "TRUE" all pass.
                        returnValue = false;
                        dtIssue.Rows.Add("Import", i + 1, "IsFilterApplicable", "Incorrect Value(value should be True or Flase)");
                    }
                    // DatePeriodType Validation
                    if (!(dtData.Rows[i][8].ToString().Trim() == "0" || dtData.Rows[i][8].ToString().Trim() == "1"))
                    {
                        returnValue = false;
                        dtIssue.Rows.Add("Import", i + 1, "DatePeriodType", "Incorrect Value(value should be 0 or 1)");
                    }
                    else if (dtData.Rows[i][8].ToString().Trim() == "1")
                    {
                        // DefinePeriod Type Validation
                        DataRow[] dr = dtData.Select("SrNo = '" + dtData.Rows[i][0].ToString().Trim() + "'");
                        // For DatePeriodType 1, the SrNo must occur on only one row of the file.
                        // The filter matches text because every column of the parsed table is a
                        // string.
                        if (dr.Length > 1)
                        {
                            returnValue = false;
                            dtIssue.Rows.Add("Import", i + 1, "DatePeriodType", "Define Period Type must have single entry.");
                        }
                    }

                    // validations for outputColumns
                    if (dtData.Rows[i][9].ToString().Trim() == "")
                    {
                        // This field reached here with pipes already turned into commas by
                        // ReadCSVToTable, which is why it is split on commas below.
                        returnValue = false;
                        dtIssue.Rows.Add("Import", i + 1, "OutputColumns", "Blank Value");
                    }
                    else
                    {
                        string output = dtData.Rows[i][9].ToString().Trim();
                        string[] outputColumns = output.Split(new string[] { "," }, StringSplitOptions.None);
                        // One connection is opened for all items of this row; a new command is
                        // built for each item.
                        using (var con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
                        {
                            con.Open();
                            foreach (string item in outputColumns)
                            {
                                // Each item must be both in REPORTCONTROLMASTER and in the
                                // settings list. A setting with three ids produces "IN (?, ?, ?)
                                // AND controlid = ?", the three ids bound in order and the item
                                // last.
                                string query = "SELECT controlid FROM REPORTCONTROLMASTER WHERE controlid IN (";

                                string[] controlIds = TargetValue.Split(',');
                                for (int idx = 0; idx < controlIds.Length; idx++)
                                {
                                    query += "?";
                                    if (idx < controlIds.Length - 1) query += ", ";
                                }
                                query += ") AND controlid = ?";

                                using (var cmd = new OdbcCommand(query, con))
                                {
                                    foreach (string id in controlIds)
                                    {
                                        // Single quotes are removed from each settings id before
                                        // binding, so quoted and bare lists give the same values.
                                        cmd.Parameters.AddWithValue("?", id.Trim().Replace("'", ""));
                                    }
                                    cmd.Parameters.AddWithValue("?", item.Trim());

                                    object result = cmd.ExecuteScalar();
                                    if (result == null)
                                    {
                                        returnValue = false;
                                        dtIssue.Rows.Add("Import", i + 1, "OutputColumns", "Invalid Output Column " + item);
                                        result = "";
                                    }
                                    else
                                    {
                                        strValue = result.ToString();
                                    }
                                }
                            }
                        }
                    }
                    // EntityId Validations
                    if (dtData.Rows[i][10].ToString().Trim() == "")
                    {
                        returnValue = false;
                        dtIssue.Rows.Add("Import", i + 1, "EntityId", "Blank Value");
                    }
                    else
                    {
                        // The row's Classification value is used as the control name, so it
                        // decides which table FindNameById searches for EntityId, which
                        // ReadCSVToTable has already padded to 15 digits.
                        strValue = FindNameById(dtData.Rows[i][4].ToString().Trim(), dtData.Rows[i][10].ToString().Trim());
                        if (strValue == "")
                        {
                            dtIssue.Rows.Add("Import", i + 1, "EntityId", "Invalid " + dtData.Rows[i][4].ToString().Trim() + " with ID=" + dtData.Rows[i][10].ToString().Trim() + "." + "");
                            returnValue = false;
                        }
                    }
                    // FromDate Validations
                    Isvalid = ValidateDate(dtData.Rows[i][11].ToString().Trim(), "dd-MMM-yyyy");
                    if (!Isvalid)
                    {
                        returnValue = false;
                        dtIssue.Rows.Add("Import", i + 1, "FromDate", "Invalid Date, Enter date in 'dd-MMM-yyyy' format");
                    }

                    // ToDate Validations
                    Isvalid = ValidateDate(dtData.Rows[i][12].ToString().Trim(), "dd-MMM-yyyy");
                    if (!Isvalid)
                    {
                        returnValue = false;
                        dtIssue.Rows.Add("Import", i + 1, "ToDate", "Invalid Date, Enter date in 'dd-MMM-yyyy' format");
                    }

                    // Target Validation
                    Isvalid = IsNumeric(dtData.Rows[i][13].ToString().Trim());
                    if (Isvalid == false)
                    {
                        returnValue = false;
                        dtIssue.Rows.Add("Import", i + 1, "Target", "Invalid Target, Numeric value expected.");
                    }

                    // IncludeApplicableFor and IncludeEntityId Validations
                    if (dtData.Rows[i][14].ToString().Trim() != "")
                    {
                        // Empty pipe segments are dropped from both lists before the counts are
                        // compared, so "A||B" counts as two ids.
                        string strApplicableFor = dtData.Rows[i][14].ToString().Trim();
                        string[] ApplicableForIds = strApplicableFor.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                        string strEntityId = dtData.Rows[i][15].ToString().Trim();
                        string[] EntityIds = strEntityId.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                        // Ids and entity groups pair up by position, so the two counts must be
                        // equal.
                        if (ApplicableForIds.Length != EntityIds.Length)
                        {
                            returnValue = false;
                            dtIssue.Rows.Add("Import", i + 1, "IncludeApplicableFor", "IncludeApplicableFor and IncludeEntityId count mismatch");
                        }
                        else
                        {
                            for (int counter = 0; counter < ApplicableForIds.Length; counter++)
                            {
                                string item = ApplicableForIds[counter];
                                string itemEntityIds = EntityIds[counter];

                                // The applicable-for id must be a criteria control (isCriteria
                                // '1') in REPORTCONTROLMASTER.
                                using (var con = new OdbcConnection(connectionString))
                                using (var cmd = new OdbcCommand("SELECT controlid FROM REPORTCONTROLMASTER WHERE controlid = ? AND isCriteria = '1'", con))
                                {
                                    cmd.Parameters.AddWithValue("@controlid", item);

                                    con.Open();
                                    object result = cmd.ExecuteScalar();
                                    strValue = result != null ? result.ToString() : string.Empty;
                                }

                                if (string.IsNullOrEmpty(strValue))
                                {
                                    returnValue = false;
                                    dtIssue.Rows.Add("Import", i + 1, "IncludeApplicableFor", "Invalid IncludeApplicableFor Id " + item + "");
                                }
                                else
                                {
                                    if (string.IsNullOrWhiteSpace(itemEntityIds))
                                    {
                                        returnValue = false;
                                        dtIssue.Rows.Add("Import", i + 1, "IncludeEntityId", "Blank Value");
                                    }
                                    else
                                    {
                                        // ReadCSVToTable wrapped the group in quotes, so after
                                        // splitting on colons the first id carries a leading quote
                                        // and the last a trailing one; the Replace below strips
                                        // them before the lookup.
                                        string[] EntityIdList = itemEntityIds.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                                        foreach (var eachEntity in EntityIdList)
                                        {
                                            // The applicable-for id is passed as the control name,
                                            // so it picks the lookup table for these entity ids.
                                            strValue = FindNameById(item, eachEntity.Replace("'", ""));
                                            if (string.IsNullOrEmpty(strValue))
                                            {
                                                returnValue = false;
                                                dtIssue.Rows.Add("Import", i + 1, "IncludeEntityId", "Invalid " + item + " with ID=" + eachEntity + "." + "");
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                    // ExcludeApplicableFor and ExcludeEntityId Validations
                    if (dtData.Rows[i][16].ToString().Trim() != "")
                    {
                        // Same pairing and lookup rules as the include lists, applied to the
                        // exclude columns.
                        string excludeApplicableFor = dtData.Rows[i][16].ToString().Trim();
                        string[] ExcludeApplicableForIds = excludeApplicableFor.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                        string excludeEntityId = dtData.Rows[i][17].ToString().Trim();
                        string[] ExcludeEntityIds = excludeEntityId.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                        if (ExcludeApplicableForIds.Length != ExcludeEntityIds.Length)
                        {
                            returnValue = false;
                            dtIssue.Rows.Add("Import", i + 1, "ExcludeApplicableFor", "ExcludeApplicableFor and ExcludeEntityId count mismatch");
                        }
                        else
                        {
                            for (int counter = 0; counter < ExcludeApplicableForIds.Length; counter++)
                            {
                                string item = ExcludeApplicableForIds[counter];
                                string itemExcludeEntityIds = ExcludeEntityIds[counter];

                                using (var con = new OdbcConnection(connectionString))
                                using (var cmd = new OdbcCommand("select controlid from REPORTCONTROLMASTER where controlid = ? and  isCriteria='1'", con))
                                {
                                    cmd.Parameters.AddWithValue("@controlid", item);
                                    con.Open();
                                    object result = cmd.ExecuteScalar();
                                    strValue = result != null ? result.ToString() : string.Empty;
                                }
                                if (string.IsNullOrEmpty(strValue))
                                {
                                    returnValue = false;
                                    dtIssue.Rows.Add("Import", i + 1, "ExcludeApplicableFor", "Invalid ExcludeApplicableFor Id " + item + "");
                                }
                                else
                                {
                                    if (string.IsNullOrWhiteSpace(itemExcludeEntityIds))
                                    {
                                        returnValue = false;
                                        dtIssue.Rows.Add("Import", i + 1, "ExcludeEntityId", "Blank Value");
                                    }
                                    else
                                    {
                                        string[] excludeEntityIdList = itemExcludeEntityIds.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                                        foreach (var eachEntity in excludeEntityIdList)
                                        {
                                            strValue = FindNameById(item, eachEntity.Replace("'", ""));
                                            if (string.IsNullOrEmpty(strValue))
                                            {
                                                returnValue = false;
                                                dtIssue.Rows.Add("Import", i + 1, "ExcludeEntityId", "Invalid " + item + " with ID=" + eachEntity + "." + "");
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    dtIssue.Rows.Add("Import", "", "", "Application Error : " + ex.Message + "");
                }
            }

            // Distinct projection of the master fields. DataTable column lookup falls back to a
            // case-insensitive match, so "Srno" finds the SrNo column. A SrNo whose rows disagree
            // in any master field yields more than one row here.
            DataTable selected = Dv.ToTable(true, "Srno", "TargetName", "DistributionLevel", "TargetOf", "Classification", "UOM", "TargetType", "IsFilterApplicable", "DatePeriodType", "OutputColumns");
            DataView dview = selected.DefaultView;
            DataTable distinctValues = dview.ToTable(true, "Srno");

            string combineValues = "";
            // Example: SrNo 1 on two rows with different TargetName gives two selected rows but
            // one distinct SrNo, so the loop below runs.
            if (selected.Rows.Count > distinctValues.Rows.Count) // Showing duplicate values
            {
                // The first row for each SrNo is recorded and later ones are reported with their
                // values joined by commas. RowNo stays blank because these rows come from the
                // distinct table, not the file.
                for (int i = 0; i < selected.Rows.Count; i++)
                {
                    combineValues = "";
                    if (i == 0)
                    {

                        Serialno.Add(selected.Rows[0][0].ToString());

                    }
                    else
                    {
                        if (Serialno.Contains(selected.Rows[i][0].ToString()))
                        {
                            for (int j = 0; j < selected.Columns.Count; j++)
                            {
                                combineValues = (combineValues + selected.Rows[i][j].ToString() + ",");
                            }
                            dtIssue.Rows.Add("Import", "", "SrNo", "Duplicate Serial Number in File at row -- " + combineValues + "");
                        }
                        else
                        {
                            Serialno.Add(selected.Rows[i][0].ToString());
                        }
                    }
                }
            }

            // Code to Validate CSV file Data End Here
            if (dtIssue.Rows.Count > 0)
            {
                returnValue = false;
                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();
                WriteToLog(dtIssue);
            }
            else
            {
                dtIssue.Rows.Add("Import", "", "", "Application Info : Valid File");
                WriteToLog(dtIssue);
                // Reached only with no issues. The "Valid File" row has already been logged; for
                // an empty file it is cleared and replaced by a no-data issue, and the result
                // turns false.
                if (dtData.Rows.Count <= 0)
                {
                    dtIssue.Clear();
                    dtIssue.Rows.Add("Import", "", "", "No file data found.");
                    dgIssueGrid.DataSource = dtIssue;
                    dgIssueGrid.DataBind();
                    WriteToLog(dtIssue);
                    returnValue = false;
                }
            }
        }
        catch (Exception ex)
        {
            // Covers failures outside the per-row try, such as a header or settings lookup failure
            // or a null table.
            dtIssue.Rows.Add("Import", "", "", "Application Error : " + ex.Message + "");
            if (dtIssue.Rows.Count > 0)
            {
                returnValue = false;
                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();
                WriteToLog(dtIssue);
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Copies the checked TargetDetails rows into a clone with CustomerId padded to 15 characters,
    /// then bulk inserts the clone into TargetDetails with CustomerId mapped to EntityId and Qty to
    /// Target. Returns false if the connection or copy fails.
    /// </summary>
    public bool saveTargetDetails(DataTable dtData)
    {
        bool returnValue = true;

        // This request's dtIssue has no columns yet, because validation happened in an earlier
        // request, so they are added here.
        dtIssue.Rows.Clear();
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        // Clone copies the column layout, not the rows, so each row is rebuilt below.
        DataTable dtClone = dtData.Clone();

        foreach (DataRow row in dtData.Rows)
        {
            DataRow newRow = dtClone.NewRow();

            // Pad CustomerId
            newRow["CustomerId"] = row["CustomerId"].ToString().PadLeft(15, '0');

            // Copy other columns
            foreach (DataColumn col in dtData.Columns)
            {
                // Every other column is copied unchanged by name.
                if (col.ColumnName != "CustomerId")
                    newRow[col.ColumnName] = row[col.ColumnName];
            }

            dtClone.Rows.Add(newRow);
        }

        string connectionString = ConfigurationManager.AppSettings["SqlConnectionString"];

        try
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection))
            {
                try
                {
                    connection.Open();

                    // Rows are written straight into TargetDetails; existing rows are neither
                    // checked nor updated at this point.
                    bulkCopy.DestinationTableName = "TargetDetails";

                    bulkCopy.ColumnMappings.Add("TargetMasterId", "TargetMasterId");
                    bulkCopy.ColumnMappings.Add("CustomerId", "EntityId");
                    bulkCopy.ColumnMappings.Add("FromDate", "FromDate");
                    bulkCopy.ColumnMappings.Add("ToDate", "ToDate");
                    bulkCopy.ColumnMappings.Add("Qty", "Target");

                    bulkCopy.WriteToServer(dtClone);
                }
                catch (Exception ex)
                {
                    // The issue table has no rows here, so the grid shows nothing; the exception
                    // goes only to the log.
                    dgIssueGrid.DataSource = dtIssue;
                    dgIssueGrid.DataBind();
                    exp.WriteToLog("ImportTargetDetailsCSV page, SaveData", ex.ToString());
                    exp.WriteToLog("ImportTargetDetailsCSV page, SaveData", "BulkCopy");
                    returnValue = false;
                }
            }
        }
        catch (Exception)
        {
            // Catches failures outside the inner try, such as building the connection from a bad
            // connection string.
            returnValue = false;
        }

        // Adds an info row to dtIssue after a successful copy.
        if (returnValue)
        {
            dtIssue.Rows.Add("Save Data", "", "", "After " + "saving data to TargetMaster");

        }
        return returnValue;
    }

    /// <summary>
    /// Writes TargetMaster targets inside one ODBC transaction. For each distinct master row it
    /// inserts the target and takes the new ID, inserts that SrNo's detail rows and include/exclude
    /// filter rows under the ID, and writes an auditlog row for every insert. Any exception rolls
    /// back everything, so no target is half written.
    /// </summary>
    public bool SaveData(DataTable dtData)
    {
        bool returnValue = true;

        string sqlstring = "", strSessionId = "", strLogOfChanges = "", tempTargetMasterId = "", tempEntityId = "", masterId = string.Empty, includeEntityIds = string.Empty, excludeEntityIds = string.Empty, tempSrNo = "";
        int rowCnt1 = 0, rowCnt2 = 0;
        string strSrNo = string.Empty;

        // Same reason as saveTargetDetails: this request's dtIssue starts without columns.
        dtIssue.Rows.Clear();
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        List<String> lstsqlstring = new List<string>();
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction trns = null;
        OdbcConnection conn = new OdbcConnection();
        conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        try
        {
            DataView dv = new DataView(dtData);
            // Three distinct projections keyed by SrNo. Identical detail or filter rows under the
            // same SrNo are therefore written only once.
            DataTable dTable = dv.ToTable(true, "Srno", "TargetName", "DistributionLevel", "TargetOf",
                "Classification", "UOM", "TargetType", "IsFilterApplicable", "DatePeriodType", "OutputColumns");
            DataTable dTableDetails = dv.ToTable(true, "Srno", "EntityId", "FromDate", "ToDate", "Target");

            DataTable dTableReportFilter = dv.ToTable(true, "Srno", "IncludeApplicableFor", "IncludeEntityId", "ExcludeApplicableFor", "ExcludeEntityId");

            // RetID's first value only feeds the audit text of the first row; each insert replaces
            // it with the real new ID before any details are written.
            sqlstring = "select MAX(ID) from TargetMaster";
            int RetID = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], sqlstring, false);
            dtIssue.Rows.Add("Save Data", "", "", "After " + "calculating TargetMasterId.");

            conn.Open();

            // The whole import runs in one transaction at read-uncommitted isolation.
            trns = conn.BeginTransaction(IsolationLevel.ReadUncommitted);

            cmd.Connection = conn;
            cmd.Transaction = trns;

            for (int i = 0; i < dTable.Rows.Count; i++)
            {
                // Captured before the insert, so audit text shows the GetIntID result for the
                // first row and, for later rows, the previous inserted ID plus one (see the end of
                // the loop).
                tempTargetMasterId = RetID.ToString().PadLeft(15, '0');
                cmd.Parameters.Clear();
                cmd.CommandText = "select id from SubgroupMaster WHERE GROUPID='TARGETTYPE' and name = ?";
                cmd.Parameters.AddWithValue("@name", dTable.Rows[i][6].ToString().Trim());
                // ExecuteScalar returns null for an unknown type name and ToString then throws,
                // which rolls back the whole import; validation has already required the name to
                // exist.
                string TargetType = cmd.ExecuteScalar().ToString();

                // Output columns are stored with a trailing comma: "A,B" becomes "A,B," and "A,B,"
                // stays as it is.
                if (dTable.Rows[i][9].ToString().Trim().EndsWith(","))
                {
                    strSrNo = dTable.Rows[i][9].ToString().Trim();
                }
                else
                {
                    strSrNo = dTable.Rows[i][9].ToString().Trim() + ",";
                }

                cmd.Parameters.Clear();
                // OUTPUT INSERTED.ID makes ExecuteScalar return the new row's ID. The nine
                // positional values must stay in the same order as the column list.
                cmd.CommandText = "Insert Into TargetMaster(Name,DistributionLevel,TargetOf,Classification,UOM,TargetType,ItemFilterApplicable,DatePeriodType,OutputColumns,InsertDate,LastEditDate) output INSERTED.ID Values (?,?,?,?,?,?,?,?,?,getdate(),getdate())";
                cmd.Parameters.AddWithValue("@Name", dTable.Rows[i][1].ToString().Trim());
                cmd.Parameters.AddWithValue("@DistributionLevel", dTable.Rows[i][2].ToString().Trim());
                cmd.Parameters.AddWithValue("@TargetOf", dTable.Rows[i][3].ToString().Trim());
                cmd.Parameters.AddWithValue("@Classification", dTable.Rows[i][4].ToString().Trim());
                cmd.Parameters.AddWithValue("@UOM", dTable.Rows[i][5].ToString().Trim());
                cmd.Parameters.AddWithValue("@TargetType", TargetType);
                cmd.Parameters.AddWithValue("@ItemFilterApplicable", dTable.Rows[i][7].ToString().Trim());
                cmd.Parameters.AddWithValue("@DatePeriodType", dTable.Rows[i][8].ToString().Trim());
                cmd.Parameters.AddWithValue("@OutputColumns", strSrNo);
                // From here on, RetID is the real ID, and all detail and filter rows of this SrNo
                // use it.
                RetID = Convert.ToInt32(cmd.ExecuteScalar());

                strLogOfChanges = "Import Target Master CSV" + " TargetMaster" + " Entry : Inserted new record in TargetMaster with Id:" + tempTargetMasterId + ",TargetName : " + dTable.Rows[i][1].ToString().Trim() + ",DistributionLevel: " + dTable.Rows[i][2].ToString().Trim() + ",TargetOf: " + dTable.Rows[i][3].ToString().Trim() +
                                ",Classification : " + dTable.Rows[i][4].ToString().Trim() + ",UOM: " + dTable.Rows[i][5].ToString().Trim() + " ,TargetType: "
                                + dTable.Rows[i][6].ToString().Trim() + ",IsFilterApplicable: " + dTable.Rows[i][7].ToString().Trim() + ",DatePeriodType: " + dTable.Rows[i][8].ToString().Trim() + ",OutputColumns: " + dTable.Rows[i][9].ToString().Trim() + "";
                cmd.Parameters.Clear();
                cmd.CommandText = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values( ?,?,?,convert(varchar,getdate(),120))";
                cmd.Parameters.AddWithValue("@SessionId", Session.SessionID);
                // The cast keeps a null UserId as null, and throws if Session holds a non-string
                // value.
                cmd.Parameters.AddWithValue("@UserId", (string)Session["UserId"]);
                cmd.Parameters.AddWithValue("@LogOfChanges", strLogOfChanges);
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();

                // tempSrNo is set only after a row's master insert and audit, so the catch names
                // this row when its detail or filter step fails, or the previous row when the
                // master insert itself fails.
                tempSrNo = dTable.Rows[i][0].ToString().Trim();
                DataRow[] qry = dTableDetails.Select("SrNo = '" + dTable.Rows[i][0].ToString().Trim() + "'");
                for (int j = 0; j < qry.Length; j++)
                {
                    cmd.Parameters.Clear();

                    // There is no column list, so the five values must follow TargetDetails' own
                    // column order.
                    cmd.CommandText = "Insert Into TargetDetails Values(?,?,?,?,?)";
                    cmd.Parameters.AddWithValue("@TargetMasterId", RetID);
                    // EntityId was padded to 15 digits by ReadCSVToTable.
                    cmd.Parameters.AddWithValue("@EntityId", qry[j][1].ToString().Trim());
                    cmd.Parameters.AddWithValue("@FromDate", qry[j][2].ToString().Trim());
                    cmd.Parameters.AddWithValue("@ToDate", qry[j][3].ToString().Trim());
                    cmd.Parameters.AddWithValue("@Target", qry[j][4].ToString().Trim());
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    strLogOfChanges = "Import Target Master CSV" + " TargetDetails" + " Entry : Inserted new record in TargetDetails with TargetId:" + RetID + ",EntityId: " + qry[j][1].ToString().Trim() + ",FromDate: " + qry[j][2].ToString().Trim() + ",ToDate: " + qry[j][3].ToString().Trim() + ",Target: " + qry[j][4].ToString().Trim() + "";
                    cmd.CommandText = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                    cmd.Parameters.AddWithValue("@SessionId", Session.SessionID);
                    cmd.Parameters.AddWithValue("@UserId", (string)Session["UserId"]);
                    cmd.Parameters.AddWithValue("@LogOfChanges", strLogOfChanges);
                    cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();
                }

                // At most one filter row exists per SrNo unless its rows differ in these columns;
                // each one is expanded into one TargetFilterApplicability row per applicable-for
                // id.
                DataRow[] qry2 = dTableReportFilter.Select("SrNo = '" + dTable.Rows[i][0].ToString().Trim() + "'");
                for (int j = 0; j < qry2.Length; j++)
                {
                    if (qry2[j][1].ToString().Trim() != "")
                    {
                        // Applicable-for ids and entity groups pair up by position, as the
                        // validator required.
                        string[] includeApplicableForIds = qry2[j][1].ToString().Trim().Split('|');
                        string[] includeEntityIdGroups = qry2[j][2].ToString().Trim().Split('|');

                        //include        
                        for (int counter = 0; counter < includeApplicableForIds.Length; counter++)
                        {
                            string applicableForId = includeApplicableForIds[counter].Trim();
                            string entityIds = includeEntityIdGroups[counter].Trim();
                            // Removes the quotes ReadCSVToTable added, then rebuilds the ids as a
                            // quoted list with a trailing comma:
                            // "'000000000000001:000000000000002'" becomes
                            // "'000000000000001','000000000000002',".
                            string entityIdFiltered = entityIds.Trim('\'');
                            string[] includeEntityIdList = entityIdFiltered.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                            includeEntityIds = "";
                            foreach (var entityId in includeEntityIdList)
                            {
                                includeEntityIds = includeEntityIds + "'" + entityId.Trim() + "',";
                            }
                            cmd.Parameters.Clear();
                            // Include '1' marks an include filter; the exclude branch below writes
                            // '0'.
                            cmd.CommandText = "INSERT INTO TargetFilterApplicability (TargetMasterId, ApplicableFor, EntityId, Include) VALUES (?,?,?, '1')";
                            cmd.Parameters.AddWithValue("@TargetMasterId", RetID);
                            cmd.Parameters.AddWithValue("@ApplicableFor", applicableForId);
                            cmd.Parameters.AddWithValue("@EntityId", includeEntityIds);
                            cmd.ExecuteNonQuery();

                            cmd.Parameters.Clear();
                            strLogOfChanges = "\"Import Target Master CSV TargetFilterApplicability Entry : Inserted new record in" + " TargetFilterApplicability" + " with TargetId:" + RetID + "," +
                                                "ApplicableFor: " + applicableForId + "," +
                                                "EntityId: " + includeEntityIds + "," +
                                                "Include = '1'\"";
                            cmd.CommandText = "set quoted_identifier off insert into auditlog (SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                            cmd.Parameters.AddWithValue("@SessionId", Session.SessionID);
                            cmd.Parameters.AddWithValue("@UserId", (string)Session["UserId"]);
                            cmd.Parameters.AddWithValue("@LogOfChanges", strLogOfChanges);
                            cmd.ExecuteNonQuery();
                            cmd.Parameters.Clear();
                        }
                    }
                    //exclude
                    if (qry2[j][3].ToString().Trim() != "")
                    {
                        string[] excludeApplicableForIds = qry2[j][3].ToString().Trim().Split('|');
                        string[] excludeEntityIdGroups = qry2[j][4].ToString().Trim().Split('|');

                        for (int counter = 0; counter < excludeApplicableForIds.Length; counter++)
                        {
                            string applicableForId = excludeApplicableForIds[counter].Trim();
                            string entityIds = excludeEntityIdGroups[counter].Trim();
                            // Same quote stripping and list building as the include branch.
                            string entityIdFiltered = entityIds.Trim('\'');
                            string[] excludeEntityIdList = entityIdFiltered.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                            excludeEntityIds = "";

                            foreach (var entityId in excludeEntityIdList)
                            {
                                excludeEntityIds = excludeEntityIds + "'" + entityId.Trim() + "',";
                            }
                            cmd.Parameters.Clear();
                            cmd.CommandText = "INSERT INTO TargetFilterApplicability (TargetMasterId, ApplicableFor, EntityId, Include) VALUES (?,?,?, '0')";
                            cmd.Parameters.AddWithValue("@TargetMasterId", RetID);
                            cmd.Parameters.AddWithValue("@ApplicableFor", applicableForId);
                            cmd.Parameters.AddWithValue("@EntityId", excludeEntityIds);
                            cmd.ExecuteNonQuery();

                            cmd.Parameters.Clear();
                            strLogOfChanges = "\"Import Target Master CSV TargetFilterApplicability Entry : Inserted new record in" + " TargetFilterApplicability" + " with TargetId:" + RetID + "," +
                                                "ApplicableFor: " + applicableForId + "," +
                                                "EntityId: " + excludeEntityIds + "," +
                                                "Include = '0'\"";
                            cmd.CommandText = "set quoted_identifier off insert into auditlog (SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                            cmd.Parameters.AddWithValue("@SessionId", Session.SessionID);
                            cmd.Parameters.AddWithValue("@UserId", (string)Session["UserId"]);
                            cmd.Parameters.AddWithValue("@LogOfChanges", strLogOfChanges);
                            cmd.ExecuteNonQuery();
                            cmd.Parameters.Clear();
                        }
                    }
                }
                // The next row's insert overwrites this value, so the increment only changes the
                // audit text described above.
                RetID = RetID + 1;
            }

            // Reaching this point without an exception commits every master, detail, filter and
            // audit row together.
            if (returnValue == true)
            {
                trns.Commit();
                dtIssue.Rows.Add("Save Data", "", "", "After " + "saving data to TargetMaster,TargetDetails and TargetFilterApplicability.");
            }
            else
            {
                if (trns != null) trns.Rollback();
            }
        }
        catch (Exception ex)
        {
            // Rolls back every row written in this call; dtIssue gets one error row with the last
            // recorded SrNo, and the grid shows it.
            returnValue = false;
            if (trns != null) trns.Rollback();
            dtIssue.Rows.Add("Save Data", "", "", "Application Error : " + ex.Message + ". At SrNo:" + tempSrNo + " .");
            dgIssueGrid.DataSource = dtIssue;
            dgIssueGrid.DataBind();
            exp.WriteToLog("ImportTargetMasterCSV page, SaveData", ex.Message);
            exp.WriteToLog("ImportTargetMasterCSV page, SaveData", sqlstring);
        }
        finally
        {
            // Closed on every path. The issue file gets the progress and error rows collected
            // during the save.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            if (dtIssue.Rows.Count > 0)
            {
                WriteToLog(dtIssue);
            }
        }

        return returnValue;
    }

    /// <summary>
    /// Appends the given table to ImportTargetErrorLog.txt in a Log folder under the IMPORTPATH
    /// setting: a header line when the file is new, then a timestamp, each row as four quoted
    /// fields, and a blank line. It has no try, so a missing folder or locked file throws into its
    /// caller.
    /// </summary>
    public void WriteToLog(DataTable dt)
    {
        String fileName = "ImportTargetErrorLog.txt";
        string reportData = "";
        String columnTitleRow = "";
        String ImportLogPath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='IMPORTPATH'");
        // Plain concatenation, so the IMPORTPATH value must end with a backslash for the file to
        // land inside its Log folder.
        ImportLogPath += "Log\\";

        string strPath = ImportLogPath + fileName;
        // The header is written only when the file does not exist yet, so it appears once at the
        // top.
        if (!File.Exists(strPath))
        {
            columnTitleRow = "Action,Row No,Column Name,Error";
        }

        // Append mode creates the file when it is missing and otherwise adds to its end.
        StreamWriter sw = new StreamWriter(strPath, true);

        if (columnTitleRow != "")
        {
            sw.Write(columnTitleRow);
            sw.Write(sw.NewLine);
        }

        sw.Write(DateTime.Now.ToString());
        sw.Write(sw.NewLine);

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            reportData = string.Empty;
            // Values are trimmed and each wrapped in double quotes, giving four CSV fields per
            // issue row.
            reportData = "\"" + dt.Rows[i][0].ToString().Trim() + "\"," + "\"" + dt.Rows[i][1].ToString().Trim() + "\"," + "\"" + dt.Rows[i][2].ToString().Trim() + "\"," + "\"" + dt.Rows[i][3].ToString().Trim() + "\"";
            sw.Write(reportData);
            sw.Write(sw.NewLine);
        }

        sw.Write(sw.NewLine);

        sw.Close();
    }

    /// <summary>
    /// Confirms that an id exists for a given control type. The upper-cased control name picks a
    /// query, most ids are padded to 15 digits, and the query runs only when a command was chosen
    /// and the value is not empty. It returns "paddedId:name" on a match and "" otherwise. Callers
    /// test only for "".
    /// </summary>
    private string FindNameById(string ControlName, string ControlValue)
    {
        // Upper-casing makes the control name case-insensitive, so "area" and "AREA" choose the
        // same query.
        ControlName = ControlName.ToUpper();
        String returnValue = string.Empty;
        string sqlstr = "", strId = "";

        string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection conn = null;
        OdbcCommand cmdtmp = null;

        try
        {
            conn = new OdbcConnection(connectionString);
            conn.Open();
            cmdtmp = new OdbcCommand();
            cmdtmp.Connection = conn;

            if (ControlName == "AREA")
            {
                // Example: ("AREA", "7") looks up "000000000000007" and returns "000000000000007:"
                // followed by the name found.
                strId = ControlValue.PadLeft(15, '0');
                cmdtmp.CommandText = "select name from subgroupmaster where Id = ? and GroupId='AREA'";
                cmdtmp.Parameters.AddWithValue("@Id", ControlValue.PadLeft(15, '0'));
            }
            else if (ControlName == "DISTAREA")
            {
                strId = ControlValue.PadLeft(15, '0');
                cmdtmp.CommandText = "select distinct Area from pdistributor where AreaId = ? ";
                cmdtmp.Parameters.AddWithValue("@AreaId", ControlValue.PadLeft(15, '0'));
            }
            else if (ControlName == "CUSTAREA")
            {
                strId = ControlValue.PadLeft(15, '0');
                cmdtmp.CommandText = "select distinct Area from pcustomer where AreaId = ?";
                cmdtmp.Parameters.AddWithValue("@AreaId", ControlValue.PadLeft(15, '0'));
            }
            else if (ControlName == "CUSTBRANCH")
            {
                strId = ControlValue.PadLeft(15, '0');
                cmdtmp.CommandText = "select distinct Branch from pcustomer where BranchId = ?";
                cmdtmp.Parameters.AddWithValue("@BranchId", ControlValue.PadLeft(15, '0'));
            }
            else if (ControlName == "FIRMNAME")
            {
                strId = ControlValue.PadLeft(15, '0');
                cmdtmp.CommandText = "select distinct FIRMNAME from pcustomer where GroupFirmId = ?";
                cmdtmp.Parameters.AddWithValue("@GroupFirmId", ControlValue.PadLeft(15, '0'));
            }
            else if (ControlName == "PARTY")
            {
                strId = ControlValue.PadLeft(15, '0');
                cmdtmp.CommandText = "select distinct PARTY from pcustomer where CustomerId =?";
                cmdtmp.Parameters.AddWithValue("@CustomerId", ControlValue.PadLeft(15, '0'));
            }
            else if (ControlName == "DISTBRANCH")
            {
                strId = ControlValue.PadLeft(15, '0');
                cmdtmp.CommandText = "select distinct Branch from pdistributor where BranchId = ?";
                cmdtmp.Parameters.AddWithValue("@BranchId", ControlValue.PadLeft(15, '0'));
            }
            else if (ControlName == "DISTRIBUTOR" || ControlName == "DEFAULTDISTRIBUTOR")
            {
                strId = ControlValue.PadLeft(15, '0');
                cmdtmp.CommandText = "select distributor from pdistributor where DistributorId = ?";
                cmdtmp.Parameters.AddWithValue("@DistributorId", ControlValue.PadLeft(15, '0'));
            }
            else if (ControlName == "DEALERCODE")
            {
                // DEALERCODE, ITEMERPCODE, ITEMALIAS, UOM, SURGEON, ROUTE, YEAR and MONTH values
                // are used as given, without padding.
                strId = ControlValue;
                cmdtmp.CommandText = "select ERPCode from pdistributor where ERPCode = ?";
                cmdtmp.Parameters.AddWithValue("@ERPCode", ControlValue);
            }
            else if (ControlName == "DISTRIBUTORGROUP")
            {
                strId = ControlValue.PadLeft(15, '0');
                cmdtmp.CommandText = "select distinct DistributorGroup from pdistributor where DistributorId = ?";
                cmdtmp.Parameters.AddWithValue("@DistributorId", ControlValue.PadLeft(15, '0'));
            }
            else if (ControlName == "ITEM")
            {
                strId = ControlValue.PadLeft(15, '0');
                cmdtmp.CommandText = "select item from pitem where ItemId = ?";
                cmdtmp.Parameters.AddWithValue("@ItemId", ControlValue.PadLeft(15, '0'));
            }
            else if (ControlName == "ITEMERPCODE")
            {
                strId = ControlValue;
                cmdtmp.CommandText = "select ERPCode from pitem where ERPCode = ?";
                cmdtmp.Parameters.AddWithValue("@ItemId", ControlValue);
            }
            else if (ControlName == "ITEMALIAS")
            {
                strId = ControlValue;
                cmdtmp.CommandText = "select ItemAlias from pitem where ItemAlias = ?";
                cmdtmp.Parameters.AddWithValue("@ItemAlias", ControlValue);
            }
            else if (ControlName == "UOM")
            {
                strId = ControlValue;
                cmdtmp.CommandText = "select UOMDescription from UOMMaster where Id = ?";
                cmdtmp.Parameters.AddWithValue("@Id", ControlValue);
            }
            else if (ControlName == "MANAGER")
            {
                strId = ControlValue.PadLeft(15, '0');
                // Matches the 15 characters that start at position 17 of PARENTIDLIST against the
                // padded id, then takes the user's name.
                cmdtmp.CommandText = "select Name from usermaster where id in(select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15)= ?)";
                cmdtmp.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
            }
            else if (ControlName == "SALESMAN")
            {
                strId = ControlValue.PadLeft(15, '0');
                cmdtmp.CommandText = "select Name from Puser where userid = ? ";
                cmdtmp.Parameters.AddWithValue("@userid", ControlValue.PadLeft(15, '0'));
            }
            else if (ControlName == "SURGEON")
            {
                strId = ControlValue;
                cmdtmp.CommandText = "select distinct SurgeonName from SURGEONMASTER where Id = ?";
                cmdtmp.Parameters.AddWithValue("@Id", ControlValue);
            }
            else if (ControlName == "ROUTE")
            {
                strId = ControlValue;
                cmdtmp.CommandText = "select distinct RouteName from pcustomer where RouteId = ?";
                cmdtmp.Parameters.AddWithValue("@RouteId", ControlValue);
            }
            else if (ControlName == "YEAR")
            {
                strId = ControlValue;
                cmdtmp.CommandText = "select distinct [year] from pdate where year = ?";
                cmdtmp.Parameters.AddWithValue("?", ControlValue);
            }
            else if (ControlName == "MONTH")
            {
                strId = ControlValue;
                cmdtmp.CommandText = "select distinct [MonthName] from pdate where  [month] = ?";
                cmdtmp.Parameters.AddWithValue("?", ControlValue);
            }
            else if (ControlName == "DAY")
            {
                // Day values are padded to two digits, so "5" is looked up as "05".
                strId = ControlValue.PadLeft(2, '0');
                cmdtmp.CommandText = "select distinct [day] from pdate where [day] = ?";
                cmdtmp.Parameters.AddWithValue("?", ControlValue.PadLeft(2, '0'));
            }
            else
            {
                // The control name itself becomes the column name and, with "Id" added, the filter
                // column: ("BRAND", "7") runs "select distinct BRAND from Pitem where BRANDId =
                // ?". This switch only accepts the listed names.
                switch (ControlName)
                {
                    case "FLAVOUR":
                    case "ITEMGROUP":
                    case "BRAND":
                    case "ITEMTYPE":
                    case "ITEMCLASS":
                    case "ITEMSIZE":
                    case "DIVISION":
                        strId = ControlValue.PadLeft(15, '0');
                        cmdtmp.CommandText = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id = ?";
                        cmdtmp.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                        break;
                    case "CUSTOMERCLASS":
                    case "CUSTOMERCLASS2":
                    case "CUSTOMERGROUP":
                    case "LICENCETYPE":
                    case "OCTROIZONE":
                    case "BRANCH":
                    case "CUSTOMERSUBSEGMENT":
                    case "CUSTOMERSEGMENT":
                        strId = ControlValue.PadLeft(15, '0');
                        cmdtmp.CommandText = "select distinct " + ControlName + " from PCustomer where " + ControlName + "Id = ?";
                        cmdtmp.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                        break;
                }
                // Builds a comma list of product level names except ITEM. When ControlName is in
                // it, the Pitem query replaces whatever the switch chose.
                string isProduct = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                       "select SUBSTRING((SELECT LevelName + ',' FROM ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");

                if (isProduct != "")
                {
                    // Drops the trailing comma and upper-cases the list, so "Brand,Flavour,"
                    // becomes "BRAND,FLAVOUR" for matching.
                    isProduct = isProduct.Substring(0, isProduct.Length - 1).ToUpper();
                    string[] columnProduct = isProduct.Split(',');
                    if (Array.IndexOf(columnProduct, ControlName) >= 0)
                    {
                        strId = ControlValue.PadLeft(15, '0');
                        cmdtmp.CommandText = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id = ?";
                        cmdtmp.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                    }
                }

                // The area level check runs after the product one, so a name found in both lists
                // ends up using arealevelmaster.
                string isArea = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                         "select SUBSTRING((SELECT LevelName + ',' FROM arealevelsequence where levelname <> 'AREA' FOR XML PATH('')),0,4000)");
                if (isArea != "")
                {
                    isArea = isArea.Substring(0, isArea.Length - 1).ToUpper();
                    string[] columnArea = isArea.Split(',');
                    if (Array.IndexOf(columnArea, ControlName) >= 0)
                    {
                        strId = ControlValue.PadLeft(15, '0');
                        cmdtmp.CommandText = "select distinct " + ControlName + " from arealevelmaster where " + ControlName + "Id = ?";
                        cmdtmp.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                    }
                }
            }
            // When no branch matched, the command text stays empty and nothing runs; an empty
            // value also skips the query. Both cases return "".
            if (cmdtmp.CommandText != "" && ControlValue != "")
            {
                object found = cmdtmp.ExecuteScalar();
                // A row with a NULL value counts as not found.
                returnValue = (found == null || found == DBNull.Value) ? "" : found.ToString();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportTargetMasterCSV page, FindNameById function", ex.Message);
            // Logs and rethrows, so the caller's catch decides the outcome; in ValidateFile that
            // is the per-row catch.
            throw;
        }
        finally
        {
            if (cmdtmp != null)
            {
                cmdtmp.Dispose();
            }
            if (conn != null && conn.State == ConnectionState.Open)
            {
                conn.Close();
            }

        }
        // Prefixed with the padded id, so the id can be seen in the result.
        if (returnValue != "")
        {
            returnValue = strId + ":" + returnValue;
        }
        return returnValue;
    }

    /// <summary>
    /// True when the text parses as dd-MMM-yyyy with the invariant culture. Parsing always uses
    /// that literal pattern; any exception, including for null or empty input, gives false.
    /// </summary>
    public bool ValidateDate(string date, string format)
    {
        try
        {
            var formatInfo = new DateTimeFormatInfo();
            formatInfo.ShortDatePattern = format;

            DateTime.ParseExact(date, "dd-MMM-yyyy", CultureInfo.InvariantCulture);
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Tries int first, then double, both with the current culture; either success counts as
    /// numeric.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool result;
        int tcdays;
        result = int.TryParse(NDays, out tcdays);
        if (!result)
        {
            double tcdays1;
            result = double.TryParse(NDays, out tcdays1);
        }
        return result;
    }

    /// <summary>
    /// Updates Target values of existing TargetDetails rows from the validated CSV; only the
    /// TargetDetails mode does anything.
    /// </summary>
    protected void btnImportUpdateCSV_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";
        bool isValidFile = false;
        DataTable dtData = null;

        try
        {
            // As with insert, nothing happens when this session has no validated file.
            if (Session["isValidFile"] != null)
            {
                isValidFile = (bool)Session["isValidFile"];
            }

            if (Session["dtCSVData"] != null)
            {
                dtData = (DataTable)Session["dtCSVData"];
            }

            if (isValidFile == true)
            {
                bool result = false;
                if (radioTargetDetails.Checked)
                {
                    result = UpdateTargetDetails(dtData);
                }
                else if (radioTargetMaster.Checked)
                {
                    // The return still runs the finally block, so the validated table is thrown
                    // away and must be validated again.
                    return;
                }

                if (result == true)
                {
                    lblInsertMessage.ForeColor = Color.Green;
                    lblInsertMessage.Text = "CSV File Updated Succesfully.";
                    errInsertLbl.Text = "";
                    errInsertLbl.ForeColor = Color.Green;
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
            exp.WriteToLog("ImportTargetMasterCSV page, btnImportUpdateCSV_Click", ex.ToString());
            errInsertLbl.Text = "Error while Importing CSV File";
            lblInsertMessage.Text = "";
        }
        finally
        {
            // Cleared on every path, so each validation allows one update attempt.
            Session["isValidFile"] = null;
            Session["dtCSVData"] = null;
            btnImportUpdateCSV.Enabled = false;
        }
    }

    /// <summary>
    /// In one SQL transaction: stages the CSV rows in a temp table, pads EntityId there, updates
    /// TargetDetails rows matching on TargetMasterId, EntityId and both date parts where Target
    /// differs, and writes one auditlog row per changed row. CSV rows with no match are neither
    /// inserted nor reported. Returns false and rolls back on failure.
    /// </summary>
    private bool UpdateTargetDetails(DataTable dtCSVData)
    {
        string connectionString = ConfigurationManager.AppSettings["SqlConnectionString"];

        using (SqlConnection sqlConn = new SqlConnection(connectionString))
        {
            // Open sits outside the try below, so a connection failure goes to the button
            // handler's catch instead of returning false.
            sqlConn.Open();

            using (SqlTransaction transaction = sqlConn.BeginTransaction())
            {
                try
                {
                    //  Create temp table
                    string createTempTableSql = @"
                CREATE TABLE #TempTargetDetails (
                    TargetMasterId INT,
                    EntityId varchar(15),
                    FromDate datetime,
                    ToDate datetime,
                    Target Numeric(18,3)
                )";

                    // Every command, including the temp table creation, is enlisted in the
                    // transaction, because commands on a connection with an open SqlTransaction
                    // must carry it.
                    using (SqlCommand createTableCmd = new SqlCommand(createTempTableSql, sqlConn, transaction))
                    {
                        createTableCmd.ExecuteNonQuery();
                    }

                    // Bulk insert into temp table (INCLUDING the unique columns)
                    using (SqlBulkCopy bulkCopy = new SqlBulkCopy(sqlConn, SqlBulkCopyOptions.Default, transaction))
                    {
                        // SqlBulkCopy converts the string values to the temp table's column types;
                        // a value that does not convert fails the whole update.
                        bulkCopy.DestinationTableName = "#TempTargetDetails";

                        // Map all columns including TargetMasterId and EntityId for matching
                        bulkCopy.ColumnMappings.Add("TargetMasterId", "TargetMasterId");
                        bulkCopy.ColumnMappings.Add("CustomerId", "EntityId");
                        bulkCopy.ColumnMappings.Add("FromDate", "FromDate");
                        bulkCopy.ColumnMappings.Add("ToDate", "ToDate");
                        bulkCopy.ColumnMappings.Add("Qty", "Target");
                        bulkCopy.BulkCopyTimeout = 0;
                        // A timeout of 0 lets a large copy run without limit.
                        bulkCopy.WriteToServer(dtCSVData);
                    }
                    // Pads in SQL rather than in C#: RIGHT(REPLICATE('0',15)+'42',15) gives
                    // "000000000000042", the same form saveTargetDetails stores.
                    string padCustomerIdSql = @"
                    UPDATE #TempTargetDetails 
                    SET EntityId = RIGHT(REPLICATE('0', 15) + EntityId, 15);";

                    using (SqlCommand padCmd = new SqlCommand(padCustomerIdSql, sqlConn, transaction))
                    {
                        padCmd.ExecuteNonQuery();
                    }

                    // Create audit temp table to capture updated rows
                    string createAuditTempSql = @"                   
                CREATE TABLE #AuditTemp (
                    TargetMasterId INT,
                    EntityId varchar(15),
                    FromDate datetime,
                    ToDate datetime,
                    Target Numeric(18,3)
                )";

                    // Holds the rows the update changed, filled by its OUTPUT clause, so the audit
                    // rows reflect exactly what was written.
                    using (SqlCommand createAuditCmd = new SqlCommand(createAuditTempSql, sqlConn, transaction))
                    {
                        createAuditCmd.ExecuteNonQuery();
                    }

                    // Update logic - capture changed rows for audit
                    string updateSql = @"
                        UPDATE tgt
                        SET tgt.Target = src.Target
                        OUTPUT 
                            inserted.TargetMasterId,
                            inserted.EntityId,
                            inserted.FromDate,
                            inserted.ToDate,
                            inserted.Target
                        INTO #AuditTemp
                        FROM dbo.TargetDetails tgt
                        INNER JOIN #TempTargetDetails src
                            ON tgt.TargetMasterId = src.TargetMasterId
                            AND tgt.EntityId = src.EntityId
                            AND CAST(tgt.FromDate AS DATE) = CAST(src.FromDate AS DATE)
                            AND CAST(tgt.ToDate AS DATE) = CAST(src.ToDate AS DATE)
                        WHERE ISNULL(tgt.Target,0) <> ISNULL(src.Target,0);
                ";

                    // ISNULL(...,0) treats a stored NULL and a file value of 0 as equal, so such
                    // rows are not updated or audited. Only rows whose Target really changes are
                    // touched.
                    using (SqlCommand updateCmd = new SqlCommand(updateSql, sqlConn, transaction))
                    {
                        updateCmd.ExecuteNonQuery();
                    }

                    // Insert audit log records for updated rows
                    string auditSql = @"
                INSERT INTO auditlog (SessionId, UserId, LogOfChanges, TimeOfChanges)
                SELECT 
                    @SessionId,
                    @UserId,
                    'Bulk CSV Update: Updated TargetDetails with TargetMasterId:' 
                        + CAST(TargetMasterId AS VARCHAR) +
                    ', EntityId:' + CAST(EntityId AS VARCHAR) +
                    ', FromDate:' + CONVERT(VARCHAR, FromDate, 120) +
                    ', ToDate:' + CONVERT(VARCHAR, ToDate, 120) +
                    ', Target:' + CAST(Target AS VARCHAR),
                    CONVERT(VARCHAR, GETDATE(), 120)
                FROM #AuditTemp;
                ";

                    // Builds one audit row per changed row on the server. CAST to VARCHAR without
                    // a length uses SQL Server's default of 30 characters, and style 120 formats
                    // dates as yyyy-mm-dd hh:mi:ss.
                    using (SqlCommand auditCmd = new SqlCommand(auditSql, sqlConn, transaction))
                    {
                        auditCmd.Parameters.Add("@SessionId", SqlDbType.VarChar).Value = Session.SessionID;
                        auditCmd.Parameters.Add("@UserId", SqlDbType.VarChar).Value = (string)Session["UserId"];
                        auditCmd.ExecuteNonQuery();
                    }

                    // Commits the update and its audit rows together.
                    transaction.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    // Any failure after Open is logged and rolls back both the update and the
                    // audit rows.
                    exp.WriteToLog("ImportTargetMasterCSV page, btnImportUpdateCSV_Click", ex.ToString());
                    transaction.Rollback();
                    return false;
                }
            }
        }
    }
    #endregion

}

/*
 * Backs a page that takes an uploaded comma-separated list of distributor IDs and cut-off dates.
 * It checks each distributor against database settings and against the files waiting in a
 * configured folder, then lets the user either re-import from a date or only raise a
 * differential-import flag. Page_Load reads three SETTINGS values into fields on every request.
 * btnImportExcel_click parses the upload with DataSetGet, uses getMinMaxDateFinal (which calls
 * getStartEndDate per file) to find each distributor's file date range, writes a status per row
 * and keeps the table in session. btnUpdate_Click then acts on the grid rows, and
 * btnPostData_Click runs the final post step and shows the saved statuses.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;
using System.Collections.Generic;

using AltaTec;
using System.IO;
using System.Globalization;
using System.Web;

public partial class DistributorDifferentialFlagAndDateCSV : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected ScriptManager Scriptmanager1;
    protected FileUpload FileUpload1;
    protected Button btnImportExcel;
    protected Button btnUpdate;
    protected Button btnPostData;
    protected Label errLbl;
    protected Label lblMessasge;
    /// <summary>
    /// Shows one row per uploaded distributor; btnUpdate_Click reads the row values back through
    /// the template controls found by ID.
    /// </summary>
    protected DataGrid gvDiffCutOffCSV;
    protected HtmlGenericControl dvGrid;
    protected HtmlForm Form1;

    string connectionString;
    /// <summary>
    /// cmd is reassigned for every query, so it carries nothing from one step to the next.
    /// </summary>
    System.Data.Odbc.OdbcCommand cmd;
    /// <summary>
    /// con is opened only by the import click, while conn is opened and closed around the settings
    /// reads, file lookups, deletes and flag updates.
    /// </summary>
    System.Data.Odbc.OdbcConnection con;
    System.Data.Odbc.OdbcConnection conn;

    GenClass genObj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    string targetId = string.Empty;
    /// <summary>
    /// Holds the padded ID of the row being processed and also appears in other handlers' log text,
    /// where it is still empty because each request gets a fresh page instance.
    /// </summary>
    string distributorId = string.Empty;
    string code = string.Empty;
    string Query = string.Empty;

    /// <summary>
    /// Folder holding each distributor's pending files, read from SETTINGS in Page_Load; file names
    /// are appended directly to it.
    /// </summary>
    string PeriodRejectedDiffPath = string.Empty;
    string oldTargetId = string.Empty;
    Addlink link = new Addlink();
    /// <summary>
    /// Carried across loop iterations in btnImportExcel_click and built into COMPANYALIAS_erpcode,
    /// the stem of the file names getMinMaxDateFinal looks for.
    /// </summary>
    string strPrefix = "";

    string COMPANYALIAS = "";

    TextToDataTable objImportClass = new TextToDataTable();
    /// <summary>
    /// The single pattern every date is written back in: two-digit day, month abbreviation,
    /// four-digit year.
    /// </summary>
    string strCommonDateFormat = "dd/MMM/yyyy";

    /// <summary>
    /// Comma-separated file sequence codes to ignore when checking a distributor's files.
    /// </summary>
    string strExcludeFiles = "";
    /// <summary>
    /// Runs on every request, postbacks included, so the setting fields are filled before any
    /// button handler uses them.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        // Only configured here; btnImportExcel_click opens and closes it.
        con = new System.Data.Odbc.OdbcConnection();
        con.ConnectionString = connectionString;

        conn = new System.Data.Odbc.OdbcConnection();
        conn.ConnectionString = connectionString;
        conn.Open();

        // ExecuteScalar returns null when no row matches, so the field then keeps its empty
        // default.
        string Strsql = "SELECT NAME FROM SETTINGS WHERE ID = 'PeriodRejectedDiffPath'";
        cmd = new System.Data.Odbc.OdbcCommand(Strsql, conn);
        object objSetTarget = cmd.ExecuteScalar();
        if (objSetTarget != null && objSetTarget != DBNull.Value)
        {
            PeriodRejectedDiffPath = objSetTarget.ToString();
            if (PeriodRejectedDiffPath.Substring(PeriodRejectedDiffPath.Length - 1, 1) != "\"")
                PeriodRejectedDiffPath = PeriodRejectedDiffPath + @"\";
        }

        Strsql = "SELECT NAME FROM SETTINGS WHERE ID = 'COMPANYALIAS'";
        cmd = new System.Data.Odbc.OdbcCommand(Strsql, conn);
        objSetTarget = cmd.ExecuteScalar();
        if (objSetTarget != null && objSetTarget != DBNull.Value)
        {
            COMPANYALIAS = objSetTarget.ToString();
        }

        string strExcludeFilesquery = "SELECT top 1 Name from dbo.SETTINGS where id='EXCLUDEFILES' ";
        cmd = new System.Data.Odbc.OdbcCommand(strExcludeFilesquery, conn);
        // Convert.ToString turns a missing setting into an empty string, so the later Split always
        // yields at least one entry.
        strExcludeFiles = Convert.ToString(cmd.ExecuteScalar());

        conn.Close();
    }

    /// <summary>
    /// Reads a delimited text file whose first line supplies the column names, all typed as string.
    /// Every later line is split on the separator alone and is kept only if its field count equals
    /// the header's, so with a two-column header a three-field line is dropped.
    /// </summary>
    private DataTable DataSetGet(string filename, char separatorChar)
    {
        StreamReader sr = new StreamReader(filename);
        string line = sr.ReadLine();

        string[] value = line.Split(separatorChar);
        DataTable dt = new DataTable();
        DataRow row;

        foreach (string dc in value)
        {
            dt.Columns.Add(new DataColumn(dc));
        }

        while (!sr.EndOfStream)
        {
            value = sr.ReadLine().Split(separatorChar);
            {
                if (value.Length == dt.Columns.Count)
                {
                    row = dt.NewRow();
                    // ItemArray assigns values by position, which is why the length check above
                    // must match the column count.
                    row.ItemArray = value;
                    dt.Rows.Add(row);
                }
            }
        }
        sr.Close();
        sr.Dispose();
        return dt;
    }

    /// <summary>
    /// Parses the upload, then for each row looks up the distributor name, date format and any
    /// stored cut-off. It compares the supplied date with the earliest date in the pending files
    /// and writes a verdict into the Message column, which btnUpdate_Click later reads back from
    /// the grid.
    /// </summary>
    protected void btnImportExcel_click(object sender, EventArgs e)
    {

        errLbl.Text = "";
        string lastUpdatedDate = "";

        DateTime dt;
        dt = new DateTime();

        string distDateFormat = "";

        if (FileUpload1.FileName != "")
        {

            try
            {

                con.Open();

                DataTable dtCSV = new DataTable();
                DataColumn dataCol1 = new DataColumn("DistributorId", typeof(System.String));
                dtCSV.Columns.Add(dataCol1);

                dataCol1 = new DataColumn("DifferentialCutOffDate", typeof(System.String));
                dtCSV.Columns.Add(dataCol1);

                // Only the name changes: an upload named list.xlsx is saved as list.csv with its
                // bytes untouched, then parsed as comma-separated text.
                string filename = Path.ChangeExtension(Path.GetFileName(FileUpload1.PostedFile.FileName), ".csv");
                // Saving overwrites any earlier upload with the same name in the ManualExcelSheet
                // folder.
                string strPath = Server.MapPath("ManualExcelSheet") + "\\" + filename;

                FileUpload1.PostedFile.SaveAs(strPath);

                DataTable csvDT = new DataTable();
                csvDT = DataSetGet(strPath, ',');

                // The five added columns follow the uploaded ones, so with a two-column upload
                // (ID, date) Distributor is index 2, MinDate 3, MaxDate 4, ValidDateFlag 5 and
                // Message 6; the numeric indexes below depend on that layout.
                dataCol1 = new DataColumn("Distributor", typeof(System.String));
                csvDT.Columns.Add(dataCol1);

                dataCol1 = new DataColumn("MinDate", typeof(System.String));
                csvDT.Columns.Add(dataCol1);

                dataCol1 = new DataColumn("MaxDate", typeof(System.String));
                csvDT.Columns.Add(dataCol1);

                dataCol1 = new DataColumn("ValidDateFlag", typeof(System.String));
                csvDT.Columns.Add(dataCol1);

                dataCol1 = new DataColumn("Message", typeof(System.String));
                csvDT.Columns.Add(dataCol1);

                for (int i = 0; i <= csvDT.Rows.Count - 1; i++)
                {
                    // IDs are compared as 15 characters, e.g. 1234 becomes 000000000001234.
                    distributorId = csvDT.Rows[i][0].ToString().PadLeft(15, '0');

                    // The ODBC provider binds ? placeholders by position; the parameter name
                    // itself is ignored.
                    cmd = new System.Data.Odbc.OdbcCommand("SELECT Distributor+'_'+erpcode FROM PDistributor WHERE DISTRIBUTORID = ?", con);
                    cmd.Parameters.AddWithValue("@DistributorId", distributorId);

                    object strPDist = cmd.ExecuteScalar();

                    if (strPDist != null && strPDist != DBNull.Value)
                    {
                        csvDT.Rows[i][2] = strPDist.ToString();
                        // The lookup returns Distributor_erpcode; the part after the first
                        // underscore is the ERP code.
                        strPrefix = strPDist.ToString().Substring(strPDist.ToString().IndexOf('_') + 1);
                    }

                    cmd = new System.Data.Odbc.OdbcCommand("SELECT DateFormat FROM DistributorFileTypeSettings WHERE DISTRIBUTORID = ?", con);
                    cmd.Parameters.AddWithValue("@DistributorId", distributorId);

                    object distObject = cmd.ExecuteScalar();

                    if (distObject != null && distObject != DBNull.Value)
                    {
                        distDateFormat = distObject.ToString();
                    }

                    strPrefix = COMPANYALIAS + "_" + strPrefix;

                    lastUpdatedDate = csvDT.Rows[i][1].ToString();

                    // An empty date means the distributor can only get the differential flag
                    // later.
                    if (lastUpdatedDate != "")
                    {

                        // The date must match dd/MMM/yyyy exactly, with month abbreviations from
                        // the invariant culture.
                        bool validDate = DateTime.TryParseExact(lastUpdatedDate, "dd/MMM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);

                        if (validDate)
                        {

                            if (lastUpdatedDate != "")
                            {
                                dt = DateTime.Parse(lastUpdatedDate);
                                // Writes the date back in the common pattern so the grid shows
                                // every row the same way.
                                csvDT.Rows[i][1] = dt.ToString("dd/MMM/yyyy");
                            }

                            string DiffCutOffDate = "";

                            cmd = new System.Data.Odbc.OdbcCommand("SELECT DiffCutOffDate FROM DistributorFileTypeSettings WHERE DISTRIBUTORID = ?", con);
                            cmd.Parameters.AddWithValue("@DistributorId", distributorId);

                            object DiffCutOffDateobj = cmd.ExecuteScalar();

                            if (DiffCutOffDateobj != null && DiffCutOffDateobj != DBNull.Value)
                            {
                                DiffCutOffDate = DiffCutOffDateobj.ToString();
                            }

                            // With no cut-off on record the pending files decide the range;
                            // otherwise the stored cut-off replaces the uploaded date and the row
                            // is marked as already set.
                            if (DiffCutOffDate == "")
                            {
                                // Returns "min_max" or "Files Missing_"; splitting the latter
                                // leaves an empty second part, so MaxDate shows blank.
                                String MinMaxDate = getMinMaxDateFinal(distributorId, strPrefix, distDateFormat);
                                String[] arrDate = MinMaxDate.Split('_');
                                csvDT.Rows[i][3] = arrDate[0];
                                csvDT.Rows[i][4] = arrDate[1];

                                // Only a real date range is compared; the Files Missing result
                                // skips the check.
                                if (!arrDate[0].Contains("Files"))
                                {

                                    DateTime dt1 = DateTime.Parse(arrDate[0]);
                                    DateTime lastdt = DateTime.Parse(lastUpdatedDate);

                                    int Retrivedrows = 0;

                                    // If the uploaded date is earlier than the first file date,
                                    // existing sales in between would be replaced, and counting
                                    // them decides whether the warning appears.
                                    if (lastdt < dt1)
                                    {
                                        cmd = new System.Data.Odbc.OdbcCommand("SELECT count(*) FROM sales WHERE DISTRIBUTORID = ?" +
                                    " and voucherdate>=?" +
                                    " and voucherdate<=? ", con);
                                        cmd.Parameters.AddWithValue("@DistributorId", distributorId);
                                        cmd.Parameters.AddWithValue("@FromDate", lastdt.ToString());
                                        cmd.Parameters.AddWithValue("@ToDate", dt1.ToString());
                                        object obj = cmd.ExecuteScalar();

                                        if (obj != null && obj != DBNull.Value)
                                        {
                                            Retrivedrows = int.Parse(obj.ToString());
                                        }

                                        if (Retrivedrows > 0)
                                        {
                                            // btnUpdate_Click looks for this text to decide
                                            // whether to delete before importing.
                                            csvDT.Rows[i][6] = "Data will be deleted between '" + lastdt.ToString("dd/MMM/yyyy") +
                                                         "' and '" + dt1.ToString("dd/MMM/yyyy") + "'";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                DateTime dtDiffCutoff = DateTime.Parse(DiffCutOffDate);
                                csvDT.Rows[i][1] = dtDiffCutoff.ToString("dd/MMM/yyyy");
                                csvDT.Rows[i][6] = "Diff Cut Off Date already set";
                            }
                        }
                        else
                        {
                            csvDT.Rows[i][6] = "Date Not Valid";
                        }
                    }
                    else
                    {
                        csvDT.Rows[i][6] = "Only flag will be set, not Date";
                    }
                }

                dtCSV.AcceptChanges();

                gvDiffCutOffCSV.DataSource = csvDT;
                gvDiffCutOffCSV.DataBind();

                gvDiffCutOffCSV.Enabled = true;


                // Both keys hold the same table: btnUpdate_Click writes statuses through dtCSV,
                // and btnPostData_Click rebinds from Data.
                Session["dtCSV"] = csvDT;
                Session["Data"]=csvDT;

                con.Close();
            }
            catch (Exception ex)
            {
                // The log names the last distributor assigned, which is the one being processed
                // when the failure happened.
                exp.WriteToLog("DistributorDifferentialFlagAndDateCSV page, btnImportExcel_click method for dist " + distributorId, ex.Message);
                errLbl.Text = "Error While Imporing Excel Sheet.";
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }

        }
        else
        {
            errLbl.Text = "Select File";
        }
    }

    /// <summary>
    /// Decides whether a distributor's folder holds exactly the expected set of files. If so, it
    /// returns the earliest and latest voucher dates across its SALE, PURCHASE and ADJUSTMENT files
    /// as "min_max" in the common pattern. Otherwise it returns "Files Missing_", and any exception
    /// gives "Exception Occured".
    /// </summary>
    public string getMinMaxDateFinal(string distributorid, string filename, string distDateFormat)
    {
        try
        {

            DateTime minDate;
            minDate = new DateTime();
            // minDate starts at today and only moves earlier, and maxDate starts at the default
            // DateTime and only moves later, so files whose dates all lie after today leave
            // minDate at today.
            minDate = DateTime.Today;

            DateTime maxDate;
            maxDate = new DateTime();

            DateTime dtS;
            DateTime dtE;

            string strStartEnd;

            bool isContinue=false;


            string checkmessage = "";



            objImportClass.delimiter = "\"";

            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }

            // filesequence is a comma-separated list of the file suffix codes the distributor must
            // supply.
            string strFiles = "select filesequence from dbo.DistributorFileTypeSettings where DistributorId=?";
            cmd = new System.Data.Odbc.OdbcCommand(strFiles, conn);
            cmd.Parameters.AddWithValue("@DistributorId", distributorid);
            string fileSequances = Convert.ToString(cmd.ExecuteScalar());

            string strErpCode = "select erpcode from dbo.Pdistributor where DistributorId=?";
            cmd = new System.Data.Odbc.OdbcCommand(strErpCode, conn);
            cmd.Parameters.AddWithValue("@DistributorId", distributorid);
            string distErpCode = Convert.ToString(cmd.ExecuteScalar());

            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }

            if ((!string.IsNullOrEmpty(fileSequances)))
            {
                // Removing the excluded codes first means they are neither required nor matched.
                List<string> lstexludefiles = new List<string>(strExcludeFiles.Split(','));
                List<string> lstFiles = new List<string>(fileSequances.Split(','));

                if (lstexludefiles.Count > 0 && lstFiles.Count > 0)
                {
                    foreach (string excludefile in lstexludefiles)
                    {
                        if (lstFiles.Contains(excludefile))
                        {
                            lstFiles.Remove(excludefile);
                        }
                    }
                }

                DirectoryInfo di = new DirectoryInfo(PeriodRejectedDiffPath);

                if (lstFiles.Count > 0)
                {
                    int filecount = 0;
                    int contains = 0;

                    // Only top-level files whose names start with COMPANYALIAS_erpcode are
                    // examined.
                    foreach (var f in di.GetFiles(COMPANYALIAS + "_" + distErpCode + "*.*", SearchOption.TopDirectoryOnly))
                    {
                        if (f.Name != "schema.ini")
                        {
                            if (f.Name.Contains("_"))
                            {
                                // Takes the text between the last underscore and the first dot, so
                                // a name like alias_code_SALE.txt yields SALE.
                                String FileVer = f.Name.ToString().Substring(0, f.Name.IndexOf('.'));
                                FileVer = FileVer.Substring(f.Name.LastIndexOf('_') + 1);
                                filecount = filecount + 1;

                                if (lstFiles.Contains(FileVer))
                                {
                                    contains = contains + 1;
                                }
                            }
                        }
                    }

                    // All three conditions must hold: at least one file, every file's suffix
                    // expected, and as many files as expected codes. With SALE and PURCHASE
                    // expected, files ending in SALE and PURCHASE pass, while an extra or a
                    // missing file fails.
                    if ((filecount > 0) && (filecount == contains) && (lstFiles.Count == filecount))
                    {
                        isContinue = true;
                    }


                }

            }

            if (isContinue)
            {
                // Each of the three file types is optional here; a missing one simply does not
                // widen the range.
                if (File.Exists(PeriodRejectedDiffPath + filename + "_SALE.txt"))
                {
                    // The IN, DN and OT codes are passed through to ReadCSVToTable. PURCHASE uses
                    // the DN ini helper, while SALE and ADJUSTMENT share the IN one.
                    objImportClass.iniFileCreationINCSV(PeriodRejectedDiffPath, filename + "_SALE.txt", "\"");
                    DataTable dt = objImportClass.ReadCSVToTable(PeriodRejectedDiffPath, filename + "_SALE.txt", "IN", distributorid);

                    if (dt.Rows.Count > 0)
                    {
                        // getStartEndDate returns "start_end", and both halves are parsed again to
                        // widen the running range.
                        strStartEnd = getStartEndDate(dt, distDateFormat);
                        String[] arrStartEndDate = strStartEnd.Split('_');
                        dtS = DateTime.Parse(arrStartEndDate[0]);
                        dtE = DateTime.Parse(arrStartEndDate[1]);

                        if (minDate > dtS)
                        {
                            minDate = dtS;
                        }

                        if (maxDate < dtE)
                        {
                            maxDate = dtE;
                        }
                    }
                }

                if (File.Exists(PeriodRejectedDiffPath + filename + "_PURCHASE.txt"))
                {
                    objImportClass.iniFileCreationDNCSV(PeriodRejectedDiffPath, filename + "_PURCHASE.txt", "\"");
                    DataTable dt = objImportClass.ReadCSVToTable(PeriodRejectedDiffPath, filename + "_PURCHASE.txt", "DN", distributorid);

                    if (dt.Rows.Count > 0)
                    {
                        strStartEnd = getStartEndDate(dt, distDateFormat);
                        String[] arrStartEndDate = strStartEnd.Split('_');
                        dtS = DateTime.Parse(arrStartEndDate[0]);
                        dtE = DateTime.Parse(arrStartEndDate[1]);

                        if (minDate > dtS)
                        {
                            minDate = dtS;
                        }

                        if (maxDate < dtE)
                        {
                            maxDate = dtE;
                        }
                    }
                }


                if (File.Exists(PeriodRejectedDiffPath + filename + "_ADJUSTMENT.txt"))
                {
                    objImportClass.iniFileCreationINCSV(PeriodRejectedDiffPath, filename + "_ADJUSTMENT.txt", "\"");
                    DataTable dt = objImportClass.ReadCSVToTable(PeriodRejectedDiffPath, filename + "_ADJUSTMENT.txt", "OT", distributorid);

                    if (dt.Rows.Count > 0)
                    {
                        strStartEnd = getStartEndDate(dt, distDateFormat);
                        String[] arrStartEndDate = strStartEnd.Split('_');
                        dtS = DateTime.Parse(arrStartEndDate[0]);
                        dtE = DateTime.Parse(arrStartEndDate[1]);

                        if (minDate > dtS)
                        {
                            minDate = dtS;
                        }

                        if (maxDate < dtE)
                        {
                            maxDate = dtE;
                        }

                    }
                }

            }

            // If the set check passed but none of the three files exists, the result is today
            // paired with the default DateTime.
            if (isContinue)
            {
                checkmessage = minDate.ToString(strCommonDateFormat) + "_" + maxDate.ToString(strCommonDateFormat);
            }
            else
            {
                checkmessage = "Files Missing" + "_";
            }


            return checkmessage;

        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorDifferentialFlagAndDateCSV page, getMinMaxDateFinal method for dist " + distributorId, ex.Message);
            return "Exception Occured";
        }
    }


    /// <summary>
    /// Finds the earliest and latest voucher date in a file's table, parsing each voucherdate with
    /// the distributor's own pattern. It also edits the rows in place: apostrophes in vendorcode
    /// become backticks, and Voucherdate and ExpiryDate are rewritten in the common pattern when
    /// they parse. Returns "min_max", "_" for an empty table, or an empty string on any exception.
    /// </summary>
    public string getStartEndDate(DataTable dt,string strDistDateFormat)
    {
        try
        {
            string minDate = "";
            string maxDate = "";

            if (dt.Rows.Count > 0)
            {

                // A temporary DateTime column lets DataTable.Compute take MIN and MAX as dates
                // rather than as strings.
                dt.Columns.Add("DateStr", typeof(DateTime));

                foreach (DataRow r in dt.Rows)
                {
                    DateTime dtNew;
                    dtNew = new DateTime();

                    // ParseExact throws if any row does not fit the pattern, and the method then
                    // ends through the catch.
                    dtNew = DateTime.ParseExact(r["voucherdate"].ToString(), strDistDateFormat, CultureInfo.InvariantCulture);

                    r["DateStr"] = dtNew;

                    if (r["vendorcode"].ToString().Contains(@"'"))
                    {
                        r["vendorcode"] = r["vendorcode"].ToString().Replace(@"'", "`");
                    }

                    DateTime dtSetDate;

                    // The reformatting happens after DateStr is stored, so rewriting the text does
                    // not affect the computed range.
                    if (DateTime.TryParseExact(r["Voucherdate"].ToString(), strDistDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtSetDate))
                    {
                        r["Voucherdate"] = dtSetDate.ToString(strCommonDateFormat);
                    }

                    if (DateTime.TryParseExact(r["ExpiryDate"].ToString(), strDistDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtSetDate))
                    {
                        r["ExpiryDate"] = dtSetDate.ToString(strCommonDateFormat);
                    }

                }

                minDate = Convert.ToDateTime(dt.Compute("MIN(DateStr)", "").ToString()).ToString(strCommonDateFormat);
                maxDate = Convert.ToDateTime(dt.Compute("MAX(DateStr)", "").ToString()).ToString(strCommonDateFormat); 
                // The temporary column is dropped so the table keeps its original shape.
                dt.Columns.Remove("DateStr");
            }

            return minDate + "_" + maxDate;
        }

        catch (Exception ex)
        {
            exp.WriteToLog("DistributorDifferentialFlagAndDateCSV page, getStartEndDate method  " , ex.Message);
            return "";
        }
    }

    /// <summary>
    /// Acts on each grid row once the browser confirmation is Yes. Rows with a usable date range
    /// are optionally cleared and then re-imported from a start date, and rows that need only the
    /// flag get IsDifferentialImport set. Rows whose cut-off is already set are left alone. Each
    /// status goes into the session table at the same position as its grid row.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        try
        {
             string imagepath = "";
            // confirm_value is a posted form field; any other value skips all work but still shows
            // the completion message below.
            string confirmValue = Request.Form["confirm_value"];
            // index walks csvData in step with gvDiffCutOffCSV.Items, so the grid must be bound to
            // that table in the same row order.
            int index = 0;
            DataTable csvData = (DataTable)Session["dtCSV"];
            bool success = false;
            AltaTecClass objImport = new AltaTecClass(DateTime.Today);
            if (confirmValue == "Yes")
            {
                string checkPrefix = "";
                foreach (DataGridItem DGR in gvDiffCutOffCSV.Items)
                {

                    Label lblDistID = (Label)DGR.FindControl("lblID");
                    // Padded to 15 characters for the flag update; the delete below uses the label
                    // text as shown.
                    imagepath = lblDistID.Text.PadLeft(15, '0');
                    Label lblDistName = (Label)DGR.FindControl("lblName");

                    CheckBox chkValidDate = (CheckBox)DGR.FindControl("chkValidDate");
                    Label lblMessage = (Label)DGR.FindControl("lblMessage");

                    Label lblMinDate = (Label)DGR.FindControl("lblMinDate");
                    CheckBox chkSetDiffFlag = (CheckBox)DGR.FindControl("chkSetDiffFlag");

                    // The name label holds Distributor_erpcode, and the part after the first
                    // underscore is passed to the importer.
                    checkPrefix = lblDistName.Text.Substring(lblDistName.Text.IndexOf('_') + 1);

                    // Files Missing is checked in MinDate, not Message, because the import step
                    // stored the split result there.
                    if (chkValidDate.Checked && lblMinDate.Text != "Files Missing" &&
                        lblMessage.Text != "Diff Cut Off Date already set" &&
                        lblMessage.Text != "Only flag will be set, not Date" &&
                        lblMessage.Text != "Date Not Valid")
                    {

                        Label lblDiffCutOffDate = (Label) DGR.FindControl("lblDiffCutOffDate");
                        DateTime dt1;
                        DateTime dt2;
                        dt2 = new DateTime();
                        DateTime dtS;
                        dtS = new DateTime();

                        if (lblMinDate.Text != "")
                        {
                            dtS = DateTime.Parse(lblMinDate.Text);
                        }

                        // By default the import starts at the earliest file date.
                        dt1 = dtS;

                        // When the uploaded date precedes the files, sales, purchase and other
                        // transactions from that date through the first file date are deleted, and
                        // the import then starts from the uploaded date.
                        if (lblMessage.Text.Contains("Data will be deleted between"))
                        {
                            if (lblDiffCutOffDate.Text != "")
                            {
                                dt2 = DateTime.Parse(lblDiffCutOffDate.Text);
                            }

                            dt1 = dt2;

                            conn.Open();
                            cmd = new OdbcCommand();
                            cmd.CommandText =
                                "Delete SALES where DistributorId=?" +
                                " and VoucherDate>=?" +
                                " and VoucherDate<=?;" +
                                 "Delete PURCHASES where DistributorId=?" +
                                " and VoucherDate>=?" +
                                " and VoucherDate<=?;" +
                                "Delete OTHERTRANSACTION where DistributorId=?" +
                                " and VoucherDate>=?" +
                                " and VoucherDate<=?; ";
                            // Nine positional parameters, three per statement, in placeholder
                            // order; reordering them would bind the wrong values.
                            cmd.Parameters.AddWithValue("@SalesDistributorId", lblDistID.Text);
                            cmd.Parameters.AddWithValue("@SalesFromDate", dt2.ToString("dd/MMM/yyyy"));
                            cmd.Parameters.AddWithValue("@SalesToDate", dtS.ToString("dd/MMM/yyyy"));
                            cmd.Parameters.AddWithValue("@PurchasesDistributorId", lblDistID.Text);
                            cmd.Parameters.AddWithValue("@PurchasesFromDate", dt2.ToString("dd/MMM/yyyy"));
                            cmd.Parameters.AddWithValue("@PurchasesToDate", dtS.ToString("dd/MMM/yyyy"));
                            cmd.Parameters.AddWithValue("@OtherDistributorId", lblDistID.Text);
                            cmd.Parameters.AddWithValue("@OtherFromDate", dt2.ToString("dd/MMM/yyyy"));
                            cmd.Parameters.AddWithValue("@OtherToDate", dtS.ToString("dd/MMM/yyyy"));
                            cmd.Connection = conn;
                            // A timeout of zero lets the delete run without a time limit.
                            cmd.CommandTimeout = 0;
                            cmd.ExecuteNonQuery();
                            conn.Close();
                        }

                        if (lblMessage.Text != "Diff Cut Off Date already set")
                        { 
                            // The importer's boolean result becomes the row's status text.
                            success = objImport.ImportSplittedFilesOldDeleteInsert(checkPrefix, dt1.ToString("dd/MMM/yyyy"));

                            if (success)
                            {
                                csvData.Rows[index][6] = "Imported";
                            }
                            else
                            {
                                csvData.Rows[index][6] = "Error While Importing";
                            }
                        }

                    }
                    else if (lblMinDate.Text == "Files Missing" ||
                        lblMessage.Text == "Only flag will be set, not Date" ||
                        lblMessage.Text == "Date Not Valid")
                    {
                        conn.Open();

                            cmd = new OdbcCommand();
                            cmd.CommandText = "update DistributorFileTypeSettings set " +
                                              "IsDifferentialImport='true' where " +
                                              " Distributorid=? "; 
                            cmd.Parameters.AddWithValue("@DistributorId", imagepath);

                            cmd.Connection = conn;
                            cmd.CommandTimeout = 0;
                            cmd.ExecuteNonQuery();
                            csvData.Rows[index][6] = "Flag Set";

                        conn.Close();
                    }
                    // Increments for every row, acted on or not, to keep index aligned with the
                    // grid.
                    index++;

                }
                csvData.AcceptChanges();

                gvDiffCutOffCSV.DataSource = csvData;
                gvDiffCutOffCSV.DataBind();


                // Stores the updated statuses where btnPostData_Click reads them, and disabling
                // the grid keeps the same rows from being edited again.
                Session["Data"] = csvData;

                gvDiffCutOffCSV.Enabled = false;


            }

            lblMessasge.Text = "CSV Imported, Click on PostData";
        }

        catch (System.Threading.ThreadAbortException exTre)
        {
            // The runtime raises a ThreadAbortException again at the end of its catch block, so
            // logging here does not stop it.
            exp.WriteToLog("DistributorDifferentialFlagAndDateCSV page, btnUpdate_Click method for dist " + distributorId, exTre.Message);
        }

        catch (Exception ex)
        {

            exp.WriteToLog("DistributorDifferentialFlagAndDateCSV page, btnUpdate_Click method for dist " + distributorId, ex.Message);

        }

        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Runs the importer's post step for today, then shows the statuses saved by btnUpdate_Click in
    /// a disabled grid. If Session["Data"] is empty, the grid is not rebound.
    /// </summary>
    protected void btnPostData_Click(object sender, EventArgs e)
    {
        try
        {
            AltaTecClass objImport = new AltaTecClass(DateTime.Today);

            objImport.PostDataDeleteInsert();

            if (Session["Data"] != null)
            {
                DataTable dt = new DataTable();
                dt = (DataTable)Session["Data"];
                gvDiffCutOffCSV.DataSource = dt;
                gvDiffCutOffCSV.DataBind();

                gvDiffCutOffCSV.Enabled = false;

            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorDifferentialFlagAndDateCSV page, btnPostData_Click method ", ex.Message);
        }
    }
}

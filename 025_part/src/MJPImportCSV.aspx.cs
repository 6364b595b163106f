/*
 * Hands out a blank journey-plan CSV template and imports a filled one. Page_Load fills the month
 * and year lists from Pdate rows, and btnDownload_Click writes a header-only file through
 * CreateCSVHeader and shows a link to it. btnValidateImport_Click saves the upload, turns it into
 * a string-only DataTable with ReadCSVToTable and passes it to DisplayList. DisplayList checks
 * each row through ValidateAgainstDatabase, renders an HTML result table and, when the flag test
 * passes, sends each row to PrImportMJPDetails. Weekday plans become concrete dates through
 * CalculateStartDate and CalculateEndDate, which read the month and year dropdowns, so both must
 * hold a valid month abbreviation and year at import time.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Globalization;
using Newtonsoft.Json;
using System.Data.Odbc;
using System.IO;
public partial class MJPImportCSV : System.Web.UI.Page
{
    private GenClass objGen = new GenClass();
    /// <summary>
    /// Shared by ValidateAgainstDatabase, which opens it when it is closed, and by the save loop in
    /// DisplayList, which needs it already open from the validation pass. The error handlers close
    /// it.
    /// </summary>
    OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    string DirectoryName = "SelsalixTemplate//";
    /// <summary>
    /// Logger used by the catch blocks. Most of them log and swallow the exception so the page
    /// still renders; CreateCSVHeader logs and rethrows.
    /// </summary>
    Export exp;

    /// <summary>
    /// Used by Page_Load to run the month query through FillCombo.
    /// </summary>
    GenClass genClass;

    public MJPImportCSV()
    {
        exp = new Export();
        genClass = new GenClass();
    }
    OdbcDataAdapter da;
    DataTable dtData;
    /// <summary>
    /// startDate and endDate are instance fields shared by ValidateAgainstDatabase and DisplayList.
    /// If the year does not parse, they keep the last calculated values, or DateTime.MinValue if
    /// nothing was calculated in this request.
    /// </summary>
    DateTime startDate;
    DateTime endDate;
    DateTime csvdt;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!IsPostBack)
            {
                // The range runs from the first day of the previous month to the last day of the
                // month two ahead, because DATEADD with -1 days steps back from the first of
                // month+3. monthYear is MonthYear from its fifth character on.
                string query = "select distinct MonthYear as MonthYearId , SUBSTRING(MonthYear, 5, 9) as monthYear from Pdate where Date >= DATEADD(MONTH, DATEDIFF(MONTH, 0, GETDATE()) - 1, 0) AND Date <= DATEADD(MONTH, DATEDIFF(MONTH, 0, GETDATE()) + 3, -1) order by MonthYearId asc";
                DataSet dsa = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Pdate", query);

                // The first three characters of monthYear give the month entries. Distinct keeps
                // the first occurrence, so the list follows the query's order.
                List<string> distinctMonths = dsa.Tables[0].AsEnumerable()
                .Select(row => row.Field<string>("monthYear").Substring(0, 3))
                .Distinct()
                .ToList();

                // Everything from index 4 on gives the year entries. A range that crosses a year
                // boundary yields two years.
                List<string> distinctYears = dsa.Tables[0].AsEnumerable()
                .Select(row => row.Field<string>("monthYear").Substring(4))
                .Distinct()
                .ToList();

                ddlMonth.DataSource = distinctMonths;
                ddlMonth.DataBind();
                ddlYear.DataSource = distinctYears;
                ddlYear.DataBind();
                // Preselects the current year when it is listed; otherwise the dropdown keeps its
                // default first entry.
                int currentYear = DateTime.Now.Year;
                for (int i = 0; i < ddlYear.Items.Count; i++)
                {
                    if (ddlYear.Items[i].Value == currentYear.ToString())
                    {
                        ddlYear.SelectedIndex = i;
                        break;
                    }
                }
                // Picks the second listed month, since the range starts at the previous month.
                // With fewer than two months, DropDownList throws ArgumentOutOfRangeException,
                // which the catch below logs.
                ddlMonth.SelectedIndex = 1;
            }
            else
            {
                // Page_Load runs before click handlers, so clearing the label here lets each
                // postback start blank before a handler sets new text.
                lblErrorMsg.Text = "";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("MJPImportCSV.aspx.cs :PageLoad() ", ex.ToString());
        }
    }

    protected void btnDownload_Click(object sender, EventArgs e)
    {
        string FileName = string.Empty;
        string FileName2 = string.Empty;
        string strFilePath = string.Empty;
        string str = string.Empty;
        string Header = string.Empty;

        // A plan type must be chosen before any file is written. This return comes before the try,
        // so the finally script is not registered either.
        if (!(radioButtonDateWise.Checked || radioButtonWeekDayWise.Checked))
        {
            lblErrorMsg.Text = "Please Select Plan Type";
            return;
        }
        try
        {
            // The name joins the session UserName, "_JourneyPlan" and a yyyyMMMddhhmmss timestamp.
            // hh is the 12-hour clock, and a null UserName concatenates as empty, giving a name
            // that starts with "_JourneyPlan".
            FileName = (string)Session["UserName"] + "_JourneyPlan" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";

            string directoryPath = Server.MapPath("~/ManualExcelsheet");
            string fileName = FileName;
            string filePhysicalPath = "ManualExcelsheet/" + FileName;
            fileName = FileName;

            strFilePath = Path.Combine(directoryPath, fileName);

            // A file with the same name is removed first, so the header is written into a fresh
            // file.
            if (File.Exists(strFilePath))
            {
                File.Delete(strFilePath);
            }

            exp.WriteToLog(" MJPImportCSV.aspx.cs :btnExcel_Click()", "strFilePath ---- " + strFilePath);

            // If both radios were checked, the date-wise header wins because it is assigned
            // second.
            if (radioButtonWeekDayWise.Checked)
            {
                Header = "Executive Id,WeekDay,EntityType,EntityTypeId";
            }
            if (radioButtonDateWise.Checked)
            {
                Header = "Executive Id,Date (dd-MMM-yyyy),EntityType,EntityTypeId";
            }

            // CreateCSVHeader rethrows, so a write failure skips the link and the success message
            // and ends in the catch below.
            CreateCSVHeader(Header, strFilePath);

            // Generate the URL for the downloaded file
            string strFilenameToDownload = "ManualExcelsheet/" + fileName;
            // The link is relative to the page, pointing into the ManualExcelsheet folder where
            // the file was just written.
            HyperLink directLink = new HyperLink();
            directLink.NavigateUrl = strFilenameToDownload;
            directLink.Target = "_blank"; // Open in a new tab/window upon download
            directLink.Text = "Download " + FileName;
            directLink.Style.Add("display", "block");
            directLink.Style.Add("color", "green");


            downloadLinksPlaceholder.Controls.Add(directLink);


            lblErrorMsg.Text = "CSV Template has been downloaded successfully.";
            exp.WriteToLog("MJPImportCSV: btnDownload_Click()", "Download");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("MJPImportCSV.aspx.cs :btnInsertDownload_Click()", ex.ToString());
        }
        finally
        {
            // Registered in finally, so DownloadFiles() is queued on the client even when creating
            // the file failed.
            Page.ClientScript.RegisterStartupScript(GetType(), "rel", "DownloadFiles();", true);
        }
    }

    /// <summary>
    /// Overwrites or creates the file at FileName with the given header as its only line; an empty
    /// header leaves an empty file.
    /// </summary>
    private void CreateCSVHeader(string CsvHeader, string FileName)
    {
        try
        {
            // Create or open the CSV file for writing
            StreamWriter sw = new StreamWriter(FileName, false);

            //Write CSV Header
            if (CsvHeader.Length > 0)
            {
                // Only the Executive Id name is quoted; the reader drops the quotes of header names.
                if (CsvHeader.Contains("Executive Id"))
                {
                    // Enclose the Executive Id column name in quotes
                    CsvHeader = CsvHeader.Replace("Executive Id", "\"Executive Id\"");
                }
                // For a weekday plan the written line is "Executive Id" in quotes, followed by
                // ,WeekDay,EntityType,EntityTypeId and a newline.
                sw.Write(CsvHeader);
                sw.Write(sw.NewLine);
            }
            // Close flushes the buffered text; without it the file could stay empty on disk.
            sw.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("MJPImportCSV.aspx.cs :CreateCSVHeader() ", ex.ToString());
            throw;
        }
    }

    /// <summary>
    /// Reads the file line by line: the first line supplies column names and every later line
    /// becomes a row of trimmed strings. Any exception is logged and null is returned instead of a
    /// table.
    /// </summary>
    private DataTable ReadCSVToTable(string path, string fileName, string columnName)
    {
        DataTable dt = null;
        DataTable dtCsv = new DataTable();

        try
        {
            DataRow row;

            DataTable dataTable = new DataTable();
            string text = null;
            int num = 0;

            // The folder and file name are joined with a backslash, so path must not already end
            // with one.
            using (StreamReader reader = File.OpenText(path + @"\" + fileName))
            {
                while ((text = reader.ReadLine()) != null)
                {
                    // This is a plain comma split with no quote handling. A quoted value that
                    // contains a comma becomes two items, which shifts the columns.
                    string[] items = text.Split(new string[] { "," }, StringSplitOptions.None);

                    if (items.Length > 0)
                    {
                        // num counts header columns as they are added, so after the first line it
                        // is nonzero and every later line is treated as data. A blank first line
                        // yields a single column.
                        if (num == 0)
                        {
                            foreach (var item in items)
                            {
                                // Trimming quotes turns the quoted "Executive Id" written by
                                // CreateCSVHeader back into the plain name that DisplayList looks
                                // up.
                                dataTable.Columns.Add(item.Trim('"'));
                                num++;
                            }
                        }
                        else
                        {
                            DataRow dataRow = dataTable.NewRow();
                            // A line with more fields than header columns makes the ItemArray
                            // assignment throw, so the whole read returns null. With fewer fields,
                            // the remaining cells stay DBNull.
                            dataRow.ItemArray = (object[])(items);
                            dataTable.Rows.Add(dataRow);
                        }
                    }
                }
            }
            num = 0;

            // Rebuilds the table with every column typed as string.
            while (num < dataTable.Columns.Count)
            {
                dtCsv.Columns.Add(dataTable.Columns[num].ColumnName, typeof(string));
                num++;
            }

            num = 0;

            while (num < dataTable.Rows.Count)
            {
                row = dtCsv.NewRow();

                for (int i = 0; i < dataTable.Columns.Count; i++)
                {
                    // Each value is trimmed; DBNull cells become empty strings through ToString.
                    row[i] = dataTable.Rows[num][i].ToString().Trim();
                }

                dtCsv.Rows.Add(row);
                num++;
            }

            dt = dtCsv;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("MJPImportCSV.aspx.cs :ReadCSVToTable()", ex.ToString());

        }
        // Callers get null on any read failure and must handle it.
        return dt;
    }

    protected void btnValidateImport_Click(object sender, EventArgs e)
    {
        String fileName = string.Empty;
        String filephysicalPath = string.Empty;
        try
        {
            // Both a file and a non-empty client file name are required before anything is saved.
            if (fupImportCSV.HasFile && !String.IsNullOrEmpty(fupImportCSV.PostedFile.FileName))
            {
                string selectedFileExtension = Path.GetExtension(fupImportCSV.PostedFile.FileName);

                if (selectedFileExtension.Equals(".csv", StringComparison.OrdinalIgnoreCase))
                {
                    // Uses the same user-plus-timestamp naming as the template download.
                    string Fname = (string)Session["UserName"] + "_JourneyPlan" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";

                    // Save the CSV file to a directory on the server
                    string filePath = Server.MapPath("SelsalixTemplate") + "\\" + Fname;
                    // The upload is saved to disk first, because ReadCSVToTable reads from a path,
                    // not from the posted stream.
                    fupImportCSV.PostedFile.SaveAs(filePath);

                    DataTable csvData = ReadCSVToTable(Server.MapPath("SelsalixTemplate"), Fname, "*");

                    // Store the CSV DataTable in the Session object
                    Session["CSVdt"] = csvData;

                    // Validation and saving both happen inside DisplayList, which replaces the
                    // success message when it reports the data as invalid.
                    lblErrorMsg.Text = "CSV File data Saved Sucessfully";
                    // The success text is set first so DisplayList can overwrite it. A null
                    // csvData makes DisplayList throw on dt.Columns, and its catch reports
                    // "Invalid CSV File Data".
                    DisplayList(csvData);
                }
                else
                {
                    lblErrorMsg.Text = "Invalid file type. Please upload a CSV file.";
                }
            }
            else
            {
                lblErrorMsg.Text = "Please Select the File to Validate And Import";
            }
        }
        catch (Exception ex)
        {
            // Closes the shared connection if the failure left it open.
            if (odbcconn.State == ConnectionState.Open)
            {
                odbcconn.Close();
            }
            exp.WriteToLog("MJPImportCSV.aspx.cs :ButtonValidateImport() ", ex.ToString());
        }
    }

    private void DisplayValidationStatus(int rowIndex, bool isValid)
    {
        // rowIndex is zero-based, so rowIndex 0 is shown as "Row 1".
        listContainer.InnerHtml += "<p>Validation Status: Row " + (rowIndex + 1) + " - " + isValidText(isValid) + "</p>";
    }

    private string isValidText(bool isValid)
    {
        // Returns a green check mark or a red cross as inline HTML.
        return isValid ? "<span style='color: green;'>&#10004;</span>" : "<span style='color: red;'>&#10008;</span>";
    }

    /// <summary>
    /// Two passes over the table: the first validates and renders every row, and the second saves
    /// the rows through PrImportMJPDetails only when flag ends at 1. Any exception stops the method
    /// and sets "Invalid CSV File Data".
    /// </summary>
    private void DisplayList(DataTable dt)
    {
        string StartDate;
        string EndDate = string.Empty;
        int year;
        string month;
        string Status = string.Empty;
        string type = string.Empty;
        string weekDay;
        int activitySession = 0;
        string entityType = string.Empty;
        bool isValid = false;
        int flag = 0;
        try
        {
            // Resets the container so results from an earlier import are not appended to.
            listContainer.InnerHtml = "";
            listContainer.InnerHtml += "<div style='overflow: auto; max-height: 300px;'>";
            listContainer.InnerHtml += "<table border='1' style=' margin-left: 20px; text-align: center; border-color: darkgray; border-width: 1px; font-family: Verdana; font-size: 10pt; color: Black;'><tr style='background-color: #249FDB; font-size: 11pt;'>";

            foreach (DataColumn col in dt.Columns)
            {
                string columnName = col.ColumnName;

                listContainer.InnerHtml += "<th>" + Server.HtmlEncode(columnName) + "</th>";
                // The plan type comes from the header: WeekDay gives "M" and the date column gives
                // "D". With neither, type stays empty, and rendering a row reads the missing date
                // column and throws into the catch.
                switch (columnName)
                {
                    case "WeekDay":
                        type = "M";
                        break;
                    case "Date (dd-MMM-yyyy)":
                        type = "D";
                        break;
                }
            }
            listContainer.InnerHtml += "<th>Status</th><th>Message</th></tr>";

            string dayValue = string.Empty;
            string validationMessage;

            foreach (DataRow rowDtCSV in dt.Rows)
            {
                switch (type)
                {
                    case "M":
                        dayValue = rowDtCSV["WeekDay"].ToString();
                        break;
                    case "D":
                        dayValue = rowDtCSV["Date (dd-MMM-yyyy)"].ToString();
                        break;
                }

                // Column names must match the template header exactly; a missing "Executive Id",
                // "EntityType" or "EntityTypeId" column throws here.
                ValidateAgainstDatabase(rowDtCSV["Executive Id"].ToString(), dayValue, rowDtCSV["EntityType"].ToString(), rowDtCSV["EntityTypeId"].ToString(), type, out isValid, out validationMessage); // Validate against database
                // flag tracks the latest row. An invalid row resets it to 0 and a later valid row
                // sets it back to 1. Example: valid, invalid, valid ends at 1; valid, valid,
                // invalid ends at 0. An empty table leaves it at 0.
                if (isValid == true && flag == 0)
                {
                    flag = 1;
                }
                if (isValid == false)
                {
                    flag = 0;
                }
                // Builds the same markup that isValidText returns.
                String colorBasedOnStatus = isValid ? "<span style='color: green;'>&#10004;</span>" : "<span style='color: red;'>&#10008;</span>";

                if (type == "M")
                {
                    listContainer.InnerHtml += "<tr><td>" + Server.HtmlEncode(Convert.ToString(rowDtCSV["Executive Id"])) + "</td><td>" + Server.HtmlEncode(Convert.ToString(rowDtCSV["WeekDay"])) + "</td><td>" + Server.HtmlEncode(Convert.ToString(rowDtCSV["EntityType"])) + "</td><td>" + Server.HtmlEncode(Convert.ToString(rowDtCSV["EntityTypeId"])) + "</td><td>" + colorBasedOnStatus + "</td><td style='text-align: left;'>" + validationMessage + "</td></tr>";
                }
                else
                {
                    listContainer.InnerHtml += "<tr><td>" + Server.HtmlEncode(Convert.ToString(rowDtCSV["Executive Id"])) + "</td><td>" + Server.HtmlEncode(Convert.ToString(rowDtCSV["Date (dd-MMM-yyyy)"])) + "</td><td>" + Server.HtmlEncode(Convert.ToString(rowDtCSV["EntityType"])) + "</td><td>" + Server.HtmlEncode(Convert.ToString(rowDtCSV["EntityTypeId"])) + "</td><td>" + colorBasedOnStatus + "</td><td style='text-align: left;'>" + validationMessage + "</td></tr>";
                }
            }

            listContainer.InnerHtml += "</table></div>";

            // Saving only happens in this branch; otherwise only the invalid-data message is
            // shown.
            if (flag == 1)
            {
                // Recomputes type from the header; it gives the same value as the first pass.
                foreach (DataColumn col in dt.Columns)
                {
                    string columnName = col.ColumnName;
                    switch (columnName)
                    {
                        case "WeekDay":
                            type = "M";
                            break;
                        case "Date (dd-MMM-yyyy)":
                            type = "D";
                            break;
                    }
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow rowDtCSV = dt.Rows[i];

                    switch (type)
                    {
                        case "M":
                            dayValue = rowDtCSV["WeekDay"].ToString();
                            break;
                        case "D":
                            dayValue = rowDtCSV["Date (dd-MMM-yyyy)"].ToString();
                            break;
                    }
                    weekDay = dayValue;

                    // Weekly rows are stored from the next matching weekday after today in the
                    // chosen month, up to that month's last day. Date-wise rows send the raw cell
                    // text as the start, and EndDate stays empty.
                    if (type == "M")
                    {
                        if (int.TryParse(ddlYear.SelectedValue, out year))
                        {
                            month = ddlMonth.SelectedValue;
                            startDate = CalculateStartDate(weekDay, month, year);
                            endDate = CalculateEndDate(month, year);
                        }
                        else
                        {
                            Console.WriteLine("Invalid Year");
                        }
                        StartDate = startDate.ToString("yyyy-MM-dd");
                        EndDate = endDate.ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        StartDate = weekDay;
                    }

                    entityType = rowDtCSV["EntityType"].ToString();
                    // R and C map to session 2, O to 3, and anything else to 1.
                    if (entityType == "R" || entityType == "C")
                    {
                        activitySession = 2;
                    }
                    else
                    {
                        activitySession = 1;
                    }
                    if (entityType == "O")
                    {
                        activitySession = 3;
                    }

                    // A missing LoginId is sent as an empty string.
                    String LoginID = (string)Session["LoginId"];
                    // ODBC binds the ? markers by position, so the order of the AddWithValue calls
                    // must match the procedure's parameter order; the names are not used for
                    // binding.
                    String sqlQry = "PrImportMJPDetails ?, ?, ?, ?, ?, ?, ?, ?, ?, ?";
                    OdbcCommand cmd = new OdbcCommand(sqlQry, odbcconn);
                    cmd.Parameters.AddWithValue("@ExecutiveId", rowDtCSV["Executive Id"].ToString());
                    cmd.Parameters.AddWithValue("@LoginId", LoginID ?? string.Empty);
                    cmd.Parameters.AddWithValue("@Date", StartDate ?? string.Empty);
                    cmd.Parameters.AddWithValue("@Session", activitySession.ToString());
                    cmd.Parameters.AddWithValue("@EntityTypeId", rowDtCSV["EntityTypeId"].ToString());
                    // @Date and @StartDate both receive the same StartDate value.
                    cmd.Parameters.AddWithValue("@StartDate", StartDate ?? string.Empty);
                    cmd.Parameters.AddWithValue("@EndDate", EndDate ?? string.Empty);
                    cmd.Parameters.AddWithValue("@Type", type ?? string.Empty);
                    // isValid still holds the result of the last row checked in the first pass,
                    // sent as "True" or "False".
                    cmd.Parameters.AddWithValue("@IsValid", isValid.ToString());
                    cmd.Parameters.AddWithValue("@Status", Status);
                    // An exception here ends the loop; rows sent before it have already run
                    // through the procedure.
                    cmd.ExecuteNonQuery();
                }
            }
            else
            {
                lblErrorMsg.Text = "CSV file Data is invalid ";
            }
        }
        catch (Exception ex)
        {
            lblErrorMsg.Text = "Invalid CSV File Data";
            exp.WriteToLog("MJPImportCSV.aspx.cs :DisplayList() ", ex.ToString());
        }
    }

    /// <summary>
    /// Checks one row through PrValidateMJPData and returns its verdict through the out parameters.
    /// If the call fails or returns no row, the defaults stay: false and "Validation Failed.".
    /// </summary>
    private void ValidateAgainstDatabase(string executiveId, string WeekDay, string entityType, string entityTypeId, string mType, out bool isValid, out string validationMessage)
    {
        string StartDate = string.Empty;
        string EndDate = string.Empty;
        int year;
        string month;
        int activitySession = 0;
        bool isValided = false;
        string Msg = string.Empty;
        isValid = false;
        validationMessage = "Validation Failed.";
        // Computes the same weekday-based start and end dates as the save loop in DisplayList,
        // through the shared startDate and endDate fields.
        if (mType == "M")
        {
            if (int.TryParse(ddlYear.SelectedValue, out year))
            {
                month = ddlMonth.SelectedValue;
                startDate = CalculateStartDate(WeekDay, month, year);
                endDate = CalculateEndDate(month, year);
            }
            else
            {
                Console.WriteLine("Invalid Year");
            }
            StartDate = startDate.ToString("yyyy-MM-dd");
            EndDate = endDate.ToString("yyyy-MM-dd");
        }
        else
        {
            StartDate = WeekDay;
        }
        // Only R and C map to session 2 here; every other value, O included, maps to 1.
        if (entityType == "R" || entityType == "C")
        {
            activitySession = 2;
        }
        else
        {
            activitySession = 1;
        }

        // The six markers take the parameters added below in order. The last two procedure
        // arguments are written into the command text instead of being bound.
        String sqlQry = "PrValidateMJPData ?, ?, ?, ?, ?, ?," + isValided + ",'" + Msg + "'";

        // Opened once and reused for each later row and for the save loop in DisplayList.
        if (odbcconn.State == ConnectionState.Closed)
        {
            odbcconn.Open();
        }

        using (var tmpCmd = new OdbcCommand(sqlQry, odbcconn))
        {
            tmpCmd.Parameters.AddWithValue("@IExecutiveId", executiveId ?? string.Empty);
            tmpCmd.Parameters.AddWithValue("@IMonth", ddlMonth.SelectedValue ?? string.Empty);
            tmpCmd.Parameters.AddWithValue("@ISession", activitySession.ToString());
            tmpCmd.Parameters.AddWithValue("@IEntityTypeId", entityTypeId ?? string.Empty);
            tmpCmd.Parameters.AddWithValue("@IStDate", StartDate ?? string.Empty);
            tmpCmd.Parameters.AddWithValue("@IEnDate", EndDate ?? string.Empty);

            // Add output parameters
            tmpCmd.Parameters.Add("@IsValid", OdbcType.Bit).Direction = ParameterDirection.Output;
            tmpCmd.Parameters.Add("@Message", OdbcType.NVarChar, 1000).Direction = ParameterDirection.Output;

            try
            {
                tmpCmd.ExecuteNonQuery();
                // Get output parameter values
                var isValidOutput = tmpCmd.Parameters["@IsValid"].Value;
                var mesg = tmpCmd.Parameters["@Message"].Value;

                if (isValidOutput != DBNull.Value)
                {
                    bool isValid1 = Convert.ToBoolean(isValidOutput);
                }

                if (mesg != DBNull.Value)
                {
                    var message = mesg.ToString();
                }

                // Read the result row returned by the procedure
                using (OdbcDataReader resultReader = tmpCmd.ExecuteReader())
                {
                    if (resultReader.Read())
                    {
                        isValid = Convert.ToBoolean(resultReader["IsValid"]);
                        validationMessage = resultReader["Message"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // Closing here means the next call finds the connection Closed and reopens it.
                exp.WriteToLog("MJPImportCSV.aspx.cs :ValidateAgainstDatabase() ", ex.ToString());
                if (odbcconn.State == ConnectionState.Open)
                {
                    odbcconn.Close();
                }
            }
        }
    }

    /// <summary>
    /// Finds the first date in the given month whose weekday name starts with the weekday text,
    /// then moves forward in weeks until the date is after now. The match is case-sensitive, so
    /// "Mon" matches but "mon" does not.
    /// </summary>
    private DateTime CalculateStartDate(string weekday, string month, int year)
    {
        DateTime dt = DateTime.Now;

        DateTime firstDateOfMonth = new DateTime(year,
            DateTime.ParseExact(month, "MMM", CultureInfo.InvariantCulture).Month, 1);

        // Find the first occurrence of the specified weekday in the month
        while (firstDateOfMonth.DayOfWeek.ToString().Substring(0,3) != weekday)
        {
            firstDateOfMonth = firstDateOfMonth.AddDays(1);
        }

        // Move forward week by week until the date is after today
        while (firstDateOfMonth <= dt)
        {
            firstDateOfMonth = firstDateOfMonth.AddDays(7);
        }
        return firstDateOfMonth;
    }

    /// <summary>
    /// Returns the last day of the month: for "Feb", day 29 in a leap year and 28 otherwise. month
    /// must be an English three-letter abbreviation or ParseExact throws.
    /// </summary>
    private DateTime CalculateEndDate(string month, int year)
    {
        DateTime lastDateOfMonth = new DateTime(year,
            DateTime.ParseExact(month, "MMM", CultureInfo.InvariantCulture).Month,
            DateTime.DaysInMonth(year, DateTime.ParseExact(month, "MMM", CultureInfo.InvariantCulture).Month));

        return lastDateOfMonth;
    }

    /// <summary>
    /// Writes the schema along with the rows so the XML carries the column types.
    /// </summary>
    private static string ConvertDataTableToXml(DataTable dataTable)
    {
        using (MemoryStream memoryStream = new MemoryStream())
        {
            // Write the DataTable to the memory stream as XML
            dataTable.WriteXml(memoryStream, XmlWriteMode.WriteSchema);

            // Reset the memory stream position to the beginning
            memoryStream.Seek(0, SeekOrigin.Begin);

            // Read the XML from the memory stream
            using (StreamReader reader = new StreamReader(memoryStream))
            {
                // This works only because of the Seek above; without it the reader would start at
                // the end and return an empty string.
                return reader.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// Chooses the checks by header column: a WeekDay column goes through
    /// ValidateAndInsertWeeklyData, a date column has no checks, and other layouts only print a
    /// console message. Exceptions are swallowed.
    /// </summary>
    private bool ValidateFile(DataTable dtData, string strColumnNameId)
    {
        bool success = true;

        try
        {
            if (dtData != null)
            {
                if (dtData.Columns.Contains("WeekDay"))
                {
                    bool result = ValidateAndInsertWeeklyData(dtData);
                    if (result)
                    {
                    }
                }
                else if (dtData.Columns.Contains("Date (dd-MMM-yyyy)"))
                {
                }
                else
                {
                    Console.WriteLine("Invalid Excel format. Missing required columns.");
                }
            }
            else
            {
                Console.WriteLine("Failed to read Excel file.");
            }
        }
        catch (Exception)
        {
        }

        return success;
    }

    /// <summary>
    /// success is reassigned for each row, so the result reflects only the last row. Example:
    /// "Mon", "xyz", "Tue" gives true, and an empty table gives false.
    /// </summary>
    private bool ValidateAndInsertWeeklyData(DataTable dataTable)
    {
        
        bool success = false;

        foreach (DataRow row in dataTable.Rows)
        {
            string weekDay = row["WeekDay"].ToString().Trim();
            string[] validWeekdays = { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };
            // The match is exact and case-sensitive, so "Monday" or "mon" is not found.
            success = Array.IndexOf(validWeekdays, weekDay) >= 0;

        }

        return success;
    }
}

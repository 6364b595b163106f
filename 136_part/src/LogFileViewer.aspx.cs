/*
 * Shows and exports server log files for a chosen range of days, and only users whose usermaster
 * type is "0" get the viewer. btnGenerate_Click finds the folder through the settings table and
 * builds one file name per day from EachDay. It reads each file with ReadCSVToTable, can filter
 * the rows through a DataView pattern built with EscapeLikeValue, and joins all the days into one
 * table. The result is bound to GrdLog and kept in Session["dsLog"], which btnExportExcel_Click
 * writes out as a downloadable .xls file. ReadCSVToTableThroughOLEDB reads the same day files
 * through the Jet text driver instead of line by line.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.IO;
using AjaxControlToolkit;

public partial class LogFileViewer : System.Web.UI.Page
{
    /// <summary>
    /// Set by btnGenerate_Click within one request and not kept between postbacks.
    /// </summary>
    string logFilePath = "";
    Export exp = new Export();
    GenClass objGen = new GenClass();
    string connectionString;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request because both Page_Load and btnGenerate_Click open connections with
        // it.
        connectionString = System.Configuration.ConfigurationManager.AppSettings["SqlConnectionString"];
        SqlConnection conn = new SqlConnection(connectionString);
        lblErrorMsg.Text = "";
        if (!Page.IsPostBack)
        {
            try
            {
                // A session without UserId is treated like a user of the wrong type: the inputs
                // are hidden and the access message is shown.
                if (Session["UserId"] != null)
                {
                    conn.Open();
                    SqlCommand cmd = new SqlCommand("select type from usermaster where id = @id", conn);
                    cmd.Parameters.AddWithValue("@id", (string)Session["UserId"]);
                    string loginUserType = cmd.ExecuteScalar().ToString();
                    conn.Close();
                    // Only type "0" gets the viewer; any other value hides the inputs and both
                    // buttons.
                    if (loginUserType != "0")
                    {

                        lblDate.Visible = false;
                        lblName.Visible = false;
                        ddlLogFileName.Visible = false;
                        txtFromDate.Visible = false;

                        lblSearch.Visible = false;
                        txtSearch.Visible = false;


                        btnExportExcel.Visible = false;
                        btnGenerate.Visible = false;

                        lblErrorMsg.Font.Size = 12;
                        lblErrorMsg.Text = "You Do not have access to this page.";
                    }
                    else
                    {

                        // Both dates start at today in dd-MMM-yyyy, which Convert.ToDateTime later
                        // parses back under the current culture.
                        txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                        txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");

                    }
                }
                else
                {

                    lblDate.Visible = false;
                    lblName.Visible = false;
                    ddlLogFileName.Visible = false;
                    txtFromDate.Visible = false;

                    lblSearch.Visible = false;
                    txtSearch.Visible = false;


                    btnExportExcel.Visible = false;
                    btnGenerate.Visible = false;

                    lblErrorMsg.Font.Size = 12;
                    lblErrorMsg.Text = "You Do not have access to this page.";
                }
            }
            catch (Exception ex)
            {
                lblErrorMsg.Text = "Error:" + ex.Message;
                exp.WriteToLog("LogFileViewer  :Generate Click", ex.Message);
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        DataSet ds = new DataSet();
        DataTable dt1 = new DataTable();
        SqlConnection conn = new SqlConnection(connectionString);
        try
        {
            // Index 0 of the list counts as no selection.
            if (ddlLogFileName.SelectedIndex > 0)
            {
                if (txtFromDate.Text.Trim() != "" && txtToDate.Text.Trim() != "")
                {

                    // The same day on both ends is allowed; only a start later than the end is
                    // refused.
                    if (Convert.ToDateTime(txtFromDate.Text) <= Convert.ToDateTime(txtToDate.Text.Trim()))
                    {
                        conn.Open();
                        SqlCommand cmd = new SqlCommand("select name from settings where id='IMPORTPATH'", conn);
                        logFilePath = cmd.ExecuteScalar().ToString();
                        // Values 4 and 3 are subfolders of the IMPORTPATH setting, while any other
                        // value uses the SQLSERVERLOGFILEPATH setting as the folder itself.
                        if (ddlLogFileName.SelectedValue == "4")
                        {
                            logFilePath = Path.Combine(logFilePath, "Log");
                        }
                        else if (ddlLogFileName.SelectedValue == "3")
                        {
                            logFilePath = Path.Combine(logFilePath, "QueryExecuterLog");
                        }
                        else
                        {
                            cmd = new SqlCommand("select name from settings where id='SQLSERVERLOGFILEPATH'", conn);
                            logFilePath = cmd.ExecuteScalar().ToString();

                        }
                        conn.Close();

                        DateTime startDate = Convert.ToDateTime(txtFromDate.Text);
                        // dt1 starts with a single LogDetails column, so an empty result still has
                        // a column to bind; the first day with rows replaces it.
                        dt1.Columns.Add("LogDetails");
                        foreach (DateTime day in EachDay(Convert.ToDateTime(txtFromDate.Text), Convert.ToDateTime(txtToDate.Text.Trim())))
                        {
                            string fileName = "";
                            // A file name is the list item's text, an underscore and the day as
                            // yyyyMMdd; value 4 reads .txt files and every other value reads .csv,
                            // so an item text Error gives Error_ plus eight digits plus .csv.
                            if (ddlLogFileName.SelectedValue == "4")
                            {
                                fileName = ddlLogFileName.SelectedItem.Text + "_" + day.Date.ToString("yyyyMMdd") + ".txt";
                            }
                            else
                            {
                                fileName = ddlLogFileName.SelectedItem.Text + "_" + day.Date.ToString("yyyyMMdd") + ".csv";
                            }
                            // A missing file gives a table with no rows, which leads to the
                            // not-found message below.
                            DataTable dt = ReadCSVToTable(logFilePath, fileName, "*");
                            DataSet existingDs = new DataSet();
                            // Wrapped in a DataSet only so the code below can reach the table as
                            // Tables[0].
                            existingDs.Tables.Add(dt);
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                if (txtSearch.Text.Trim() != "")
                                {
                                    string search = "";

                                    // Builds a DataView RowFilter that tests every column as a
                                    // string, joined by or; for columns Time and Msg and search
                                    // text x, after the cut below it reads CONVERT(Time,
                                    // System.String) like '%x%' or CONVERT(Msg, System.String)
                                    // like '%x%'.
                                    for (int i = 0; i < existingDs.Tables[0].Columns.Count; i++)
                                    {
                                        search = search + "CONVERT(" + existingDs.Tables[0].Columns[i].ColumnName + ", System.String) like '%" + EscapeLikeValue(txtSearch.Text) + "%' or ";

                                    }
                                    // Drops the trailing "or " (three characters), which leaves a
                                    // trailing space.
                                    search = search.Substring(0, search.Length - 3);
                                    string sort = null;

                                    DataView dvLog = new DataView(existingDs.Tables[0], search, sort, DataViewRowState.CurrentRows);



                                    // the rows found keep the log's columns (dt1 starts with LogDetails alone)
                                    if (dt1.Rows.Count == 0) dt1 = existingDs.Tables[0].Clone();
                                    foreach (DataRowView drv in dvLog)
                                    {
                                        // ImportRow copies each matching row into dt1, with values
                                        // matched by column name.
                                        dt1.ImportRow(drv.Row);
                                    }
                                    dvLog = null;

                                }
                                else
                                {

                                    // each day's rows are added to those of the days before
                                    if (dt1.Rows.Count == 0) dt1 = existingDs.Tables[0].Copy(); else dt1.Merge(existingDs.Tables[0]);

                                }
                            }
                            else
                            {
                                // Set for any day without rows, but the loop goes on and any rows
                                // already found are still bound; the message always names the
                                // whole period rather than the day.
                                lblErrorMsg.Text = "Log File for date period " + txtFromDate.Text + " To " + txtToDate.Text + " not found.";
                            }

                        }
                        // Copy and Clone both give tables that belong to no DataSet, so dt1 can be
                        // added here.
                        ds.Tables.Add(dt1);

                        GrdLog.DataSource = ds.Tables[0];
                        GrdLog.DataBind();
                        // Kept in the session for btnExportExcel_Click, which exports this same
                        // DataSet.
                        Session["dsLog"] = ds;
                        btnExportExcel.Enabled = true;
                    }
                    else
                    {
                        lblErrorMsg.Text = "From Date Must be less than To Date.";
                    }
                }
                else
                {
                    lblErrorMsg.Text = "Please select Date.";
                }
            }
            else
            {
                lblErrorMsg.Text = "Please select Log File Name.";
            }


        }
        catch (Exception ex)
        {
            lblErrorMsg.Text = "Error:" + ex.Message;
            exp.WriteToLog("LogFileViewer  :Generate Click", ex.Message);

        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    //Day Wise Iterations for fetching date between From and To Date
    public IEnumerable<DateTime> EachDay(DateTime from, DateTime thru)
    {
        // Includes both ends and ignores the time of day; a start after the end yields nothing.
        for (DateTime day = from.Date; day.Date <= thru.Date; day = day.AddDays(1))
            yield return day;

    }

    //Excel Report Generation to download the log
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string strContent = "";
        string strFileName = string.Empty;
        string strSavePath = string.Empty;
        string strRedirect = string.Empty;
        try
        {
            if (Session["dsLog"] != null)
            {
                // Named after the session's UserName plus a timestamp to the second in
                // yyyyMMMddhhmmss form.
                strFileName = ((string)(Session["UserName"])) + "_LogFile_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                // Saved beside the page, so the relative name in the script below opens it.
                strSavePath = Server.MapPath(strFileName);
                // delete file in server if file already exists
                if (File.Exists(strSavePath))
                {
                    // Deleted first because File.AppendText would otherwise add to an older file
                    // of the same name.
                    File.Delete(strSavePath);
                }
                System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter htmlWrite = new System.Web.UI.HtmlTextWriter(stringWrite);

                // Export_Master_Excel returns the whole sheet built from the stored DataSet as one
                // string, which is written to the file as is.
                strContent = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], "Log", "", "", "", (DataSet)Session["dsLog"], true, true);


                // create a stream for saving excel file in server
                StreamWriter stringWrite1 = File.AppendText(strSavePath);

                // write the content in excel file
                stringWrite1.WriteLine(strContent);
                stringWrite1.Close();

                // get boolean value for IsExcel from session variable
                bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                // Session["IsExcel"] must hold text that Convert.ToBoolean accepts, such as True
                // or False; when it is true, the saved file is also passed to
                // GenClass.SaveAsExcel.
                if (IsExcel)
                {
                    objGen.SaveAsExcel(strSavePath);
                }
                // create a string to add script into it to download search result report in excel format
                strRedirect = "<script language=JavaScript>window.open('" + strFileName + "','DistributorMaster','width=1010,height=710," +
                       "top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                // The key clientScript keeps the pop-up script from being registered twice in one
                // response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strRedirect);
                }
            }
        }
        catch (Exception ex)
        {
            lblErrorMsg.Text = "Error:" + ex.Message;
            exp.WriteToLog("LogFileViewer  :Export to Excel Click", ex.Message);
        }
    }

    /// <summary>
    /// Reads one log file into a new DataTable and returns a table with no columns or rows when the
    /// file doesn't exist; on any exception it logs the message and returns what was read so far.
    /// </summary>
    private DataTable ReadCSVToTable(string path, string fileName, string columnName)
    {
        DataTable dt = null;

        try
        {
            string sqlQuery = string.Empty;
            string connStr = string.Empty;

            DateTime startDate = Convert.ToDateTime(txtFromDate.Text);
            DateTime endDate = Convert.ToDateTime(txtToDate.Text);

            List<string> dates = new List<string>();

            dt = new DataTable();
            string file = fileName;
            // lines[0] is read without a check, so an empty file throws, is logged, and leaves an
            // empty table.
            if (File.Exists(Path.Combine(path, file)))
            {
                string value = "";
                string[] lines = File.ReadAllLines(path + "\\" + file);
                string firstLine = lines[0];
                string[] headers = firstLine.Split(new char[] { ',' });
                // A .csv name takes the comma-split first line as its column names, while any
                // other file gets one LogDetails column.
                if (file.Contains(".csv"))
                {
                    // first line of a csv file holds the column names
                    if (dt.Rows.Count == 0)
                    {
                        for (int i = 0; i < headers.Length; i++)
                        {
                            dt.Columns.Add(headers[i].ToString());
                        }
                    }
                    for (int i = 1; i < lines.Length; i++)
                    {
                        // Fields are split on the three-character sequence quote, comma, quote and
                        // then stripped of quotes, so the line "a","b,c","d" gives a, b,c and d,
                        // and a comma inside a field survives.
                        string[] fields = Regex.Split(lines[i], "\",\"");
                        DataRow row = dt.NewRow();
                        // A single field means the line had no quoted separator.
                        if (fields.Length == 1)
                        {
                            // a line without separators continues the previous row in the last column
                            value = fields[0].Replace("\"", "");
                            // Copies every column but the last from the row added just before, so
                            // each continuation line becomes its own row that repeats those values
                            // and holds its own text in the last column.
                            for (int j = 0; j < dt.Columns.Count - 1; j++)
                            {
                                row[j] = dt.Rows[dt.Rows.Count - 1][j].ToString();
                            }
                            row[dt.Columns.Count - 1] = value.Trim();
                        }
                        else
                        {
                            for (int j = 0; j < fields.Length; j++)
                            {
                                value = fields[j].Replace("\"", "");
                                row[j] = value.Trim();
                            }
                        }
                        dt.Rows.Add(row);
                    }
                }
                else
                {
                    if (dt.Rows.Count == 0)
                    {
                        dt.Columns.Add("LogDetails");
                    }
                    // Every line after the first becomes one trimmed LogDetails row; the first
                    // line is skipped, just as the header is in the csv branch.
                    for (int i = 1; i < lines.Length; i++)
                    {
                        DataRow row = dt.NewRow();
                        value = lines[i];
                        row[0] = value.Trim();
                        dt.Rows.Add(row);
                    }
                }
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("LogFileViewer  :ReadCSVToTable", ex.Message);
        }
        return dt;
    }



    /// <summary>
    /// Escapes text for a DataView LIKE pattern: [, ], % and * are each wrapped in brackets so they
    /// match literally, and a single quote is doubled so it stays inside the quoted literal; 50%
    /// becomes 50[%] and it's becomes it''s.
    /// </summary>
    private string EscapeLikeValue(string value)
    {
        StringBuilder sb = new StringBuilder(value.Length);
        for (int i = 0; i < value.Length; i++)
        {
            char c = value[i];
            switch (c)
            {
                case ']':
                case '[':
                case '%':
                case '*':
                    sb.Append("[").Append(c).Append("]");
                    break;
                case '\'':
                    sb.Append("''");
                    break;
                default:
                    sb.Append(c);
                    break;
            }
        }
        return sb.ToString();
    }


    /// <summary>
    /// Builds the yyyyMMdd list from txtFromDate to txtToDate and loads each existing day file for
    /// the selected item through the Jet text driver, where HDR=YES takes the first line as headers
    /// and columnName goes straight into the SELECT list; the days are merged into one table.
    /// </summary>
    private DataTable ReadCSVToTableThroughOLEDB(string path, string fileName, string columnName)
    {
        DataTable dt = null;

        try
        {
            string date = "";
            string edDate = "";
            DateTime startDate = Convert.ToDateTime(txtFromDate.Text);
            DateTime endDate = Convert.ToDateTime(txtToDate.Text);


            // Below for multiple file reading
            List<string> dates = new List<string>();

            date = Convert.ToDateTime(txtFromDate.Text).ToString("yyyyMMdd");
            edDate = Convert.ToDateTime(txtToDate.Text).ToString("yyyyMMdd");
            dates.Add(date);

            // Steps one day at a time until the formatted date equals the end date's text.
            while (date != edDate)
            {
                startDate = startDate.AddDays(1);

                date = startDate.ToString("yyyyMMdd");
                dates.Add(date);
            }


            dt = new DataTable();
            // Below for multiple file reading
            for (int i = 0; i < dates.Count; i++)
            {
                DataSet ds = new DataSet();
                string file = ddlLogFileName.SelectedItem.Text + "_" + dates[i].ToString() + ".csv";
                if (File.Exists(Path.Combine(path, file)))
                {
                    string connStr = string.Empty;
                    connStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Extended Properties='text;HDR=YES;FMT=Delimited';";

                    OleDbConnection conn = new OleDbConnection(connStr);
                    try
                    {
                        // if connection is open then close
                        if (conn.State == System.Data.ConnectionState.Open)
                        {
                            conn.Close();
                        }

                        // open database connection
                        conn.Open();


                        // The folder is the data source and the file name, in brackets, acts as
                        // the table.
                        string sqlQuery = string.Format("SELECT " + columnName + " FROM [{0}]", file);
                        OleDbDataAdapter adapter = new OleDbDataAdapter(sqlQuery, connStr);
                        adapter.Fill(ds);
                        DataTable dt1 = ds.Tables[0];

                        DataSet existingDs = dt1.DataSet;
                        // here, 'table' was a part of the DataSet
                        existingDs.Tables.Remove(dt1.TableName);
                        // The first day's table is taken as is, and later days are merged into it
                        // by column name.
                        if (dt.Rows.Count == 0)
                        {
                            dt = dt1;
                        }
                        else
                        {
                            dt.Merge(dt1);
                        }





                    }
                    finally
                    {
                        if (conn != null)
                        {
                            conn.Dispose();
                        }
                    }
                }
            }



        }
        catch (Exception ex)
        {
            exp.WriteToLog("LogFileViewer  :Export to Excel Click", ex.Message);
        }
        return dt;
    }
}

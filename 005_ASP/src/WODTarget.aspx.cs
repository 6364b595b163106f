/*
 * Exports and imports TSM target sheets as CSV, for either a fiscal year or a single month. On the
 * first request the page fills a fiscal-year list and a month list; each list's change handler
 * disables the other, so only one period is picked. Generate writes a CSV into the WODTarget
 * folder with a period line, a heading row, and one row per TSM user with an empty column for each
 * relevant brand, then streams it back as a download. Import reads a file of the same layout,
 * turns the period line into a from/to date range, and inserts one TSMWODTarget row for each user
 * whose first target column is filled.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Collections;
using System.Collections.Generic;

public partial class WODTarget : System.Web.UI.Page
{
    private GenClass genObj = new GenClass();
    private string fileName = "";
    private string strLoginId;
    private string subPath = "WODTarget";
    private DirectoryInfo dir;
    /// <summary>
    /// Opened only by the import handler, which closes it in a finally block.
    /// </summary>
    private OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    private string fName;
    /// <summary>
    /// Set to "Y" or "M" by the import loop, depending on which period line the file contains, and
    /// saved with every inserted row.
    /// </summary>
    string MonthyearFlag = "";
    int year;
    private string strConn;
    private string strQuery;
    protected void Page_Load(Object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        strConn = ConfigurationManager.AppSettings["ConnectionString"];
        if (!Page.IsPostBack)
        {
            lblErrorMsg.Text = "";
            year = DateTime.Now.Year;
            ddlFY.Items.Add("Fiscal Year");
            // If the current year is Y, the entries are "(Y-1)-Y" and "Y-(Y+1)"; the import reads
            // the text on each side of the dash back as the fiscal-year bounds.
            ddlFY.Items.Add(year-1 + "-" + year);
            ddlFY.Items.Add(year + "-" + (year + 1));
            DateTime d1 = DateTime.Now;
            string month1 = d1.ToString("MMM");
            DateTime d2 = DateTime.Now;
            DateTime dNext = d2.AddMonths(1);
            string monthNext = dNext.ToString("MMM");
            // The i = -1 pass adds the placeholder at index 0, and i = 0..2 add the current month
            // and the next two, so item index n stands for n - 1 months from now.
            for (int i = -1; i <=2; i++)
            {
                if (i == -1)
                {
                    ddlMonth.Items.Add("Select Month");
                }
                else
                {
                    ddlMonth.Items.Add(DateTime.Now.AddMonths(i).ToString("MMM"));
                }
            }

        } 
       
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string colName = "";
        // Both placeholders still selected means there is no period to export; one selection is
        // enough.
        if (ddlFY.SelectedItem.ToString() == "Fiscal Year" && ddlMonth.SelectedItem.ToString() == "Select Month")
        {
            lblErrorMsg.Text = "Please select Fiscal Year or Month.";
            return;
        }
        else
        {
            if (ddlFY.SelectedItem.ToString() != "Fiscal Year")
            {
                fName = "TSMWODTarget1_" + ddlFY.SelectedItem.ToString() + ".csv";
            }
            // Checked second, so if both lists had a value the month name wins.
            if (ddlMonth.SelectedItem.ToString() != "Select Month")
            {
                // SelectedIndex - 1 turns the item back into a month offset to find its year: in
                // November, choosing "Jan" (index 3) adds two months and gives the next year.
                fName = "TSMWODTarget1_" + ddlMonth.SelectedItem.ToString() + "-" + DateTime.Now.AddMonths(ddlMonth.SelectedIndex - 1).Year + ".csv";
            }
        }
        try
        {
            bool exists = System.IO.Directory.Exists(Server.MapPath(subPath));
            if (!exists)
                System.IO.Directory.CreateDirectory(Server.MapPath(subPath));
            // The trailing backslash matters because dir + name below uses the DirectoryInfo's
            // path text, which is the path given here.
            dir = new DirectoryInfo(Server.MapPath(subPath + @"\"));

            foreach (FileInfo fIn in dir.GetFiles("*.*"))
            {
                //Delete Existing File Before Creating
                fileName = fIn.Name;
                // Only a file with exactly the export name is removed; other exports in the folder
                // stay.
                if (fileName.ToString() == fName.ToString())
                {
                    System.IO.File.Delete(dir + fileName);
                }
            }
            StreamWriter sw = new StreamWriter(dir + fName, false);
            string s = string.Empty;
            // The leading blank line and the period line that follows are the layout the import
            // handler expects.
            sw.Write(sw.NewLine);
            //***** Fiscal Year Year *******//
            if (ddlFY.SelectedItem.ToString() != "Fiscal Year")
            {
                // The leading comma puts the label in the second field and the value in the third,
                // where the import reads it with MyList[2].
                s = ",Fiscal Year : ,"+ddlFY.SelectedItem.Text;
            }
            //************* Month *********//
            if (ddlMonth.SelectedItem.ToString() != "Select Month")
            {
                s = ",Month : ," + ddlMonth.SelectedItem.ToString() + "-" + DateTime.Now.AddMonths(ddlMonth.SelectedIndex - 1).Year;
            }
            sw.Write(s);
            sw.Write(sw.NewLine);
            sw.Write(sw.NewLine);
            // Builds a list of empty columns such as '' as [BrandA],'' as [BrandB], one per
            // distinct brand marked TSM-relevant, concatenated with FOR XML PATH and cut with
            // SUBSTRING.
            colName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT SUBSTRING((SELECT ''''' as ["
     + "' + BRAND + '],' FROM (select distinct brand,brandalias from PItem where TSMRelevance ='1') as ptem"
     + " FOR XML PATH('')),0,1000)");
            // Removes the trailing comma; if no brand matches, the result is empty, Substring
            // throws, and the catch shows the message.
            colName = colName.Substring(0, colName.Length - 1);
            // Gives Id and TSMName followed by a blank column for each brand, so the sheet is a
            // template whose target cells are filled in by hand.
            strQuery = "select Id, Name as TSMName ," + colName + " from USERMASTER where Id in(select TSMID from TSMHIERARCHY) order by Name";
            DataSet SQLDs = new DataSet();
            SQLDs = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            DataTable dt = SQLDs.Tables[0];
            s = "";
            foreach (DataColumn dc in dt.Columns)  // Setting Column Headings ,one by one....
            {
                s += dc.ColumnName + ",";
            }
            sw.Write(s.Substring(0, s.Length - 1));
            sw.Write(sw.NewLine);
            s = string.Empty;
            foreach (DataRow dr in dt.Rows)
            {
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    // An empty value still adds a comma, so each value stays in its heading's
                    // column.
                    if (dr[i].ToString() == "")
                        s += ",";
                    else 
                    s += dr[i].ToString() + ",";
                }
                // Drops the comma that follows the last value of the row.
                sw.Write(s.Substring(0, s.Length - 1));
                sw.Write(sw.NewLine);
                s = string.Empty;
            }
            sw.Close();
            lblMessage.Text = "File Created Sucessfully";
        }
        catch (Exception ex)
        {
            lblErrorMsg.Text = ex.Message;
            return;
        }
        //******To Export the file*******
        string file = "WODTarget" + "\\" + fName;
        string FileName = Path.GetFileName(file);
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Buffer = true;
        Response.AppendHeader("content-disposition", "attachment; filename=" + FileName);
        Response.ContentType = "text/csv";
        Response.WriteFile(file);
        // Ends the response so no page markup follows the CSV in the download.
        Response.End();
    }
    protected void ddlFY_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblErrorMsg.Text = "";
        if (ddlFY.SelectedItem.ToString() != "Fiscal Year")
        {
            ddlMonth.Enabled = false;
        }
        else
        {
            ddlMonth.Enabled = true;
        }
    }
    protected void ddlMonth_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblErrorMsg.Text = "";
        if (ddlMonth.SelectedItem.ToString() != "Select Month")
        {
            ddlFY.Enabled = false;
        }
        else
        {
            ddlFY.Enabled = true;
        }
    }

    protected void btnImportExcel_Click(object sender, EventArgs e)
    {
        // GetFileName keeps only the name part of what the browser sent, so the upload is saved
        // directly inside the WODTarget folder.
        string filePath = Path.GetFileName(FileUpload1.PostedFile.FileName);
        string FromDate = "";
        string Todate = "";
        if (filePath != string.Empty)
        {
            // Compared ignoring case, so ".CSV" is also accepted.
            if (!string.Equals(Path.GetExtension(filePath), ".csv", StringComparison.OrdinalIgnoreCase))
            {
                lblErrorMsg.Text = "Please select a CSV file.";
                return;
            }
            string path = Server.MapPath("WODTarget") + "\\" + filePath;
            FileUpload1.PostedFile.SaveAs(path);
            try
            {
                DataTable dt = new DataTable();
                string[] readAllLines = System.IO.File.ReadAllLines(path);
                string currentString = string.Empty;
                for (int i = 0; i < readAllLines.Length; i++)
                {
                    currentString = readAllLines[i].ToString();

                    
                    ArrayList MyList = new ArrayList();
                    MyList.AddRange(currentString.Split(','));
                    // Checked before "Month" and "TSMName"; for ",Fiscal Year : ,A-B" field 2 is
                    // "A-B", giving 01-Apr-A to 31-Mar-B.
                    if (currentString!="" && currentString.Contains("Year"))
                    {
                        string formonthyear = MyList[2].ToString();
                         FromDate = "01-Apr-" + formonthyear.Substring(0,4);
                         Todate = "31-Mar-" + formonthyear.Substring(formonthyear.IndexOf("-")+1,4);
                        MonthyearFlag = "Y";
                    }
                    else if(currentString!="" && currentString.Contains("Month"))
                    {
                        string formonthyear = MyList[2].ToString();
                        // For "Nov-Y" this gives 01-Nov-Y; one month later minus 24 hours is the
                        // 30th, the last day of that month.
                        FromDate = "01-" + formonthyear;
                        //change string to date type
                        DateTime dtFrom = Convert.ToDateTime(FromDate);
                        //change format of date
                        FromDate = dtFrom.ToString("dd-MMM-yyyy"); ;
                        DateTime dtTo= dtFrom.AddMonths(1);
                        TimeSpan tmp = new TimeSpan(24,0,0);
                        //get previous day of month first  date
                       DateTime dt1 = dtTo.Subtract(tmp); 
                        Todate = dt1.ToString("dd-MMM-yyyy");
                        MonthyearFlag = "M";
                    }
                    else if(currentString!="" && currentString.Contains("TSMName"))
                    { 
                    // The heading row sets the DataTable columns, so it has to come before any
                    // data row.
                    for (int columns = 0; columns < MyList.Count; columns++)
                        {
                            DataColumn dcitem = new DataColumn(MyList[columns].ToString(), typeof(string));
                            dt.Columns.Add(dcitem);
                        }
                    }
                   else if (MyList[0].ToString() != "" && !currentString.Contains("TSMName"))
                    {
                        DataRow dr = dt.NewRow();
                        for (int columns = 0; columns < MyList.Count; columns++)
                        {
                            dr[columns] = MyList[columns].ToString();
                        }
                        dt.Rows.Add(dr);
                    }
                }
                string SQL;
                con.Open();
                try
                {
                    for (int CallTypeRows = 0; CallTypeRows < dt.Rows.Count; CallTypeRows++)
                    {
                        // Column 2 is the first target column after Id and TSMName; a row with it
                        // empty inserts nothing.
                        if (dt.Rows[CallTypeRows][2].ToString() != "")
                        {
                            SQL = "INSERT INTO TSMWODTarget (TSMId, FromDate, ToDate, Target, MonthYearType) values (?,?,?,?,?)";
                            using (OdbcCommand cmd = new OdbcCommand(SQL, con))
                            {
                                // Trimmed and left-padded with zeros to 15 characters, so "123"
                                // becomes "000000000000123".
                                cmd.Parameters.AddWithValue("@TSMId", dt.Rows[CallTypeRows][0].ToString().Trim().PadLeft(15, '0'));
                                // All rows share the date range and flag taken from the last
                                // period line read in the file.
                                cmd.Parameters.AddWithValue("@FromDate", FromDate);
                                cmd.Parameters.AddWithValue("@ToDate", Todate);
                                cmd.Parameters.AddWithValue("@Target", dt.Rows[CallTypeRows][2].ToString());
                                cmd.Parameters.AddWithValue("@MonthYearType", MonthyearFlag);
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                }
                finally
                {
                    con.Close();
                }
                lblMessage.Text = "File Imported Sucessfully";
            }
            catch (Exception ex)
            {
                lblErrorMsg.Text = ex.Message;
            }
        }
    }
}

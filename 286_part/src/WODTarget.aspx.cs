/*
 * Builds a CSV template listing TSM users with one empty column per relevant brand for a chosen
 * fiscal year or month, sends it to the browser, and later reads a filled-in copy back into
 * TSMWODTarget rows. Page_Load fills the two period dropdowns on the first request, and the two
 * SelectedIndexChanged handlers disable one dropdown while the other has a real choice.
 * btnGenerate_Click writes the file under the WODTarget folder with a period line before the
 * column header. btnImportExcel_Click parses that period line back into a date range and type
 * flag, so the import depends on the layout the generator writes.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;

public class WODTarget : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected Label lblFY;
    protected DropDownList ddlFY;
    protected Label lblMonth;
    protected DropDownList ddlMonth;
    protected Button btnGenerate;
    protected Label Label1;
    protected FileUpload FileUpload1;
    protected Button btnImportExcel;
    protected Label lblErrorMsg;
    protected Label lblMessage;
    protected HtmlForm Form1;

    GenClass genObj = new GenClass();
    private string strLoginId;
    private string strConn;
    private string strQuery;
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Set by btnGenerate_Click; each request gets a new page instance, so these hold values only
    /// within one click.
    /// </summary>
    DirectoryInfo dir; string fileName = ""; string fName;
    string subPath = "WODTarget";
    /// <summary>
    /// MonthyearFlag becomes "Y" or "M" while an imported file is parsed and is stored with every
    /// inserted row.
    /// </summary>
    int year; string MonthyearFlag = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        strConn = ConfigurationManager.AppSettings["ConnectionString"];

        if (!Page.IsPostBack)
        {
            lblErrorMsg.Text = "";
            year = DateTime.Now.Year;
            ddlFY.Items.Add("Fiscal Year");
            // In 2024 the list reads "Fiscal Year", "2023-2024", "2024-2025".
            ddlFY.Items.Add((year - 1) + "-" + year);
            ddlFY.Items.Add(year + "-" + (year + 1));

            // i = -1 adds the placeholder at index 0, then i = 0..2 adds the current month and the
            // next two, so a month's SelectedIndex - 1 equals its offset from now.
            for (int i = - 1; i <= 2; i++)
            {
                if (i == -1)
                    ddlMonth.Items.Add("Select Month");
                else
                ddlMonth.Items.Add(DateTime.Now.AddMonths(i).ToString("MMM"));
            }
                
        }
    }
   
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        // At least one period is required; the fiscal-year choice is otherwise not enforced
        // against the month.
        if (ddlFY.SelectedItem.ToString() == "Fiscal Year" && ddlMonth.SelectedItem.ToString() == "Select Month")
        {
            lblErrorMsg.Text = "Please select Fiscal Year or Month.";
            return;
        }

        if (ddlFY.SelectedItem.ToString() != "Fiscal Year")
        {
            fName = "TSMWODTarget1_" + ddlFY.SelectedItem.ToString() + ".csv";

        }
        // This runs after the fiscal-year check, so if both are chosen the month name wins.
        if (ddlMonth.SelectedItem.ToString() != "Select Month")
        {
            // The offset recovers the year across a year end: in December 2024 "Feb" is index 3,
            // offset 2, giving "TSMWODTarget1_Feb-2025.csv".
            fName = "TSMWODTarget1_" + ddlMonth.SelectedItem.ToString() + "-" + DateTime.Now.AddMonths(ddlMonth.SelectedIndex - 1).Year + ".csv";
        }

        try
        {
            bool exists = System.IO.Directory.Exists(Server.MapPath(subPath));
            if (!exists)
            {
                System.IO.Directory.CreateDirectory(Server.MapPath(subPath));
            }
            // The trailing backslash matters because later paths are built as dir + name, and
            // DirectoryInfo's string form keeps the path exactly as given.
            dir = new DirectoryInfo(Server.MapPath(subPath + "\\"));
            foreach (FileInfo foundFile in dir.GetFiles("*.*"))
            {
                fileName = foundFile.Name;
                if (fileName.ToString() == fName.ToString())
                {
                    File.Delete(dir + fileName);
                }
            }

            StreamWriter sw = new StreamWriter(dir + fName, false);
            string temp = string.Empty;

            // After a blank first line, the period line starts with a comma, so splitting it on
            // commas puts the period value at index 2, which the import reads back.
            sw.Write(sw.NewLine);
            if (ddlFY.SelectedItem.ToString() != "Fiscal Year")
            {
                temp = ",Fiscal Year : ,"+ddlFY.SelectedItem.Text;
            }
            if (ddlMonth.SelectedItem.ToString() != "Select Month")
            {
                temp = ",Month : ," + ddlMonth.SelectedItem.ToString() + "-" + DateTime.Now.AddMonths(ddlMonth.SelectedIndex - 1).Year;
            }
            
            sw.Write(temp);
            sw.Write(sw.NewLine);
            sw.Write(sw.NewLine);

            // The scalar result is a select-list fragment of empty string columns aliased by
            // brand, one per distinct brand with TSMRelevance '1', each followed by a comma.
            var query = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT SUBSTRING((SELECT ''''' as [' + BRAND + '],' FROM (select distinct brand,brandalias from PItem where TSMRelevance ='1') as ptem FOR XML PATH('')),0,1000)");

            // Drops the final comma; an empty result makes Substring throw, which ends in the
            // generic error message below.
            query = query.Substring(0, query.Length - 1);
            strQuery = "select Id, Name as TSMName ," + query + " from USERMASTER where Id in(select TSMID from TSMHIERARCHY) order by Name";

            DataSet dsdataset = new DataSet();
            dsdataset = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            // Column names form the header line, starting "Id,TSMName,", and the import finds it
            // by the text "TSMName".
            DataTable dtable = dsdataset.Tables[0];
            //Get Column Name
            temp = "";
            foreach (DataColumn dc in dtable.Columns)
            {
                temp = temp + dc.ColumnName + ",";
            }
            sw.Write(temp.Substring(0, temp.Length - 1));
            sw.Write(sw.NewLine);

            //Get data from DataTable             
            temp = string.Empty;
            foreach (DataRow dr in dtable.Rows)
            {
                for (int j = 0; j < dtable.Columns.Count; j++)
                {
                    // Empty cells still emit a comma, so every data line has as many fields as the
                    // header.
                    if (dr[j].ToString() == "")
                    {
                        temp = temp + ",";
                    }
                    else
                        temp = temp + dr[j].ToString() + ",";
                }
                sw.Write(temp.Substring(0, temp.Length - 1));
                sw.Write(sw.NewLine);
                temp = string.Empty;
            }
            sw.Close();
            lblMessage.Text = "File Created Sucessfully";
        }

        catch(Exception)
        {
            lblErrorMsg.Text = "Error while generating the file.";
            return;
        }

        // The download is served from the file just written, so a failed write returns before any
        // response headers change.
        var fname = "WODTarget" + "\\" + fName;
        string name = System.IO.Path.GetFileName(fname);
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Buffer = true;
        Response.AppendHeader("content-disposition", "attachment; filename=" + name);
        Response.ContentType = "text/csv";
        Response.WriteFile(fname);
        // Response.End stops the page here, so only the CSV reaches the browser.
        Response.End();
    }
    /// <summary>
    /// The two handlers keep one period type active at a time: choosing a fiscal year disables the
    /// month list, and returning to the placeholder re-enables it.
    /// </summary>
    protected void ddlFY_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblErrorMsg.Text = "";
        if (ddlFY.SelectedItem.ToString() != "Fiscal Year")
        {
            ddlMonth.Enabled = false;
        }
        else
            ddlMonth.Enabled = true;
    }
    protected void ddlMonth_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblErrorMsg.Text = "";
        if (ddlMonth.SelectedItem.ToString() != "Select Month")
        {
            ddlFY.Enabled = false;
        }
        else
            ddlFY.Enabled = true;
    }
    protected void btnImportExcel_Click(object sender, EventArgs e)
    {
        // Only the bare file name is kept; the upload is saved into the WODTarget folder,
        // replacing any file of that name.
        string filename = Path.GetFileName(FileUpload1.PostedFile.FileName);
        string fromdate = "", todate = "";
        if (filename != string.Empty && string.Equals(Path.GetExtension(filename), ".csv", StringComparison.OrdinalIgnoreCase))
        {
            string filepath = Server.MapPath("WODTarget") + "\\" + filename;
            FileUpload1.PostedFile.SaveAs(filepath);
            try
            {
                DataTable dt = new DataTable();
                string[] lines = System.IO.File.ReadAllLines(filepath);
                string allStr = string.Empty;
                for (int i = 0; i < lines.Length; i++)
                {
                    allStr = lines[i].ToString();
                    var ar = new System.Collections.ArrayList();
                    ar.AddRange(allStr.Split(','));
                    // Each line is sorted by content in this order: period line with "Year",
                    // period line with "Month", header with "TSMName", then any line with a
                    // non-empty first field as data; blank lines match none.
                    if (allStr != "" && allStr.Contains("Year"))
                    {
                        var str = ar[2].ToString();
                        // "2024-2025" gives fromdate 01-Apr-2024 and todate 31-Mar-2025.
                        fromdate =  "01-Apr-" + str.Substring(0, 4);

                        todate = "31-Mar-" + str.Substring(str.IndexOf("-") + 1, 4);
                        MonthyearFlag = "Y";
                    }
                    else if (allStr != "" && allStr.Contains("Month"))
                    {
                        var str = ar[2].ToString();
                        var Month = "01-" + str;
                        // "Feb-2025" becomes 01-Feb-2025; adding a month and subtracting one day
                        // gives todate 28-Feb-2025, so month length and leap years come from
                        // DateTime.
                        DateTime dtFromDate = Convert.ToDateTime(Month);
                        fromdate=dtFromDate.ToString("dd-MMM-yyyy");
                        DateTime nextMonth = dtFromDate.AddMonths(1);
                        TimeSpan ts = new TimeSpan(24, 00, 00); //hours, minutes and seconds
                        DateTime newDateTime = nextMonth.Subtract(ts);
                        todate = newDateTime.ToString("dd-MMM-yyyy");
                        MonthyearFlag = "M";
                    }                    
                    else if (allStr != "" && allStr.Contains("TSMName"))
                    {
                        for (int j = 0; j < ar.Count; j++)
                        {
                            // Every column is typed as string, named by the header text.
                            DataColumn dc = new DataColumn(ar[j].ToString(), typeof(System.String));
                            dt.Columns.Add(dc);
                        }
                    }
                    else if ((ar[0].ToString() != "") && !allStr.Contains("TSMName"))
                    {
                        DataRow dr = dt.NewRow();
                        for (int j = 0; j < ar.Count; j++)
                        {
                            // Fields fill columns by position, so a data line needs no more fields
                            // than the header has.
                            dr[j] = ar[j].ToString();
                        }
                        dt.Rows.Add(dr);
                    }
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Column 2 is the first brand column after Id and TSMName; rows with nothing
                    // there are skipped, and that value is stored as Target.
                    if (dt.Rows[i][2].ToString() != "")
                    {
                        // The Id is padded to 15 digits, so "123" becomes "000000000000123", and
                        // single quotes in values are doubled before being placed in the SQL text.
                        string query = "INSERT INTO TSMWODTarget (TSMId, FromDate, ToDate, Target, MonthYearType) values ('" + dt.Rows[i][0].ToString().Trim().PadLeft(15, '0').Replace("'", "''") + "'" + ",'" + fromdate.Replace("'", "''") +
                       "','" + todate.Replace("'", "''") + "','" + dt.Rows[i][2].ToString().Replace("'", "''") + "','" + MonthyearFlag +"')";
                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    }
                }

                // Set only after every row has been sent; an exception jumps past it and shows no
                // message.
                lblMessage.Text = "File Imported Sucessfully";

            }
            catch (Exception)
            {
            }
        }
    }
}

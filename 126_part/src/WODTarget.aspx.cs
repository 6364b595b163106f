/*
 * Builds a downloadable CSV template of TSM users with one empty target column per relevant brand,
 * for either a fiscal year or a single month, and imports a filled copy back as target rows. The
 * template's layout is what the import relies on: a period line whose third field holds the
 * period, then a header line containing "TSMName", then one line per user. Fiscal year and month
 * are exclusive: choosing one disables the other through the selection-change handlers. Import
 * turns the period line into a from/to date range and an M or Y flag, then inserts one row per
 * user that has a value in the third column.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections.Generic;

public partial class WODTarget : System.Web.UI.Page
{
    private string strLoginId;
    System.IO.DirectoryInfo dir;
    string fileName = "";
    GenClass genObj = new GenClass();
    /// <summary>
    /// Folder under the site root where templates are written and uploads are saved.
    /// </summary>
    string subPath = "WODTarget";
    string strQuery, fName;
    int year;
    string strConn;
    /// <summary>
    /// Set to "Y" or "M" by the import's period line and stored with every inserted row.
    /// </summary>
    string MonthyearFlag = "";
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (String)Session["LoginId"];
        strConn = ConfigurationManager.AppSettings["ConnectionString"];
        if (!this.Page.IsPostBack)
        {
            lblErrorMsg.Text = "";
            // The fiscal-year choices are the year ending and the year starting in the current
            // calendar year. If the current year is Y, they are (Y-1)-Y and Y-(Y+1).
            year = DateTime.Now.Year;
            ddlFY.Items.Add("Fiscal Year");
            ddlFY.Items.Add(year -1 +"-"+ year );
            ddlFY.Items.Add(year  +"-"+ (year +1));
            DateTime today = DateTime.Now;
            string presentMonth = today.ToString("MMM");
            DateTime nextdate = DateTime.Now;

            DateTime next = nextdate.AddMonths(1);
            string nextMonth = next.ToString("MMM");
            
            // Index 0 is the placeholder, and indexes 1 to 3 are the current month and the next
            // two. As a result, SelectedIndex - 1 is the month offset from today that
            // btnGenerate_Click uses to find the year.
            for (int j = -1; j <= 2; j++)
            {
                if (j == -1)
                {
                    ddlMonth.Items.Add("Select Month");
                }
                else
                {
                        ddlMonth.Items.Add(DateTime.Now.AddMonths(j).ToString("MMM"));
                        
                }
            }
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string strField = "";
        // Requires at least one period; when both are chosen, the month settings below overwrite
        // the fiscal-year ones.
        if (ddlFY.SelectedItem.ToString() == "Fiscal Year" && ddlMonth.SelectedItem.ToString() == "Select Month")
        {
            lblErrorMsg.Text = "Please select Fiscal Year or Month.";
            return;
        }
        if (ddlFY.SelectedItem.ToString() != "Fiscal Year")
        {
            fName = "TSMWODTarget1_" + ddlFY.SelectedItem.ToString() + ".csv";
        }

        if (ddlMonth.SelectedItem.ToString() != "Select Month")
        {
            // The year comes from the month's offset from today. For example, in December, picking
            // index 2 ("Jan") gives AddMonths(1), so the file is named for January of the next
            // year.
            fName = "TSMWODTarget1_" + ddlMonth.SelectedItem.ToString() + "-" + DateTime.Now.AddMonths(ddlMonth.SelectedIndex - 1).Year + ".csv";
        }

        try
        {
            Boolean directoryExist = Directory.Exists(Server.MapPath(subPath));
            if (!directoryExist)
            {
                Directory.CreateDirectory(Server.MapPath(subPath));
            }
            // The trailing backslash matters because concatenating this DirectoryInfo with a file
            // name uses the path given here, so the separator must already be present.
            dir = new System.IO.DirectoryInfo(Server.MapPath(subPath + "\\"));

            // Removes any earlier template with the same name before it is recreated.
            foreach (System.IO.FileInfo F in dir.GetFiles("*.*"))
            {
                fileName = F.Name;
                if (fileName.ToString() == fName.ToString())
                {
                    System.IO.File.Delete(dir + fileName);
                }
            }

            StreamWriter outputFile = new StreamWriter(dir + fName, false);
            string dataValue = string.Empty;
            // The template begins with a blank line, then the period line. In that line the period
            // is the third comma-separated field, which is where the import reads it.
            outputFile.Write(outputFile.NewLine);

            if (ddlFY.SelectedItem.ToString() != "Fiscal Year")
            {
                dataValue = ",Fiscal Year : ," + ddlFY.SelectedItem.Text;
            }
            if (ddlMonth.SelectedItem.ToString() != "Select Month")
            {
                dataValue = ",Month : ," + ddlMonth.SelectedItem.ToString() + "-" + DateTime.Now.AddMonths(ddlMonth.SelectedIndex - 1).Year;
            }
            outputFile.Write(dataValue);
            outputFile.Write(outputFile.NewLine);
            outputFile.Write(outputFile.NewLine);

            // FOR XML PATH('') concatenates one fragment like '' as [Brand], for each distinct
            // brand marked TSMRelevance = '1'. The trailing comma is then removed, so each brand
            // becomes an empty column in the select below.
            strField = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT (SELECT ''''' as [' + BRAND + '],' FROM (select distinct brand,brandalias from PItem where TSMRelevance ='1') as ptem FOR XML PATH(''))");
            strField = strField.Substring(0, strField.Length - 1);

            // The columns are Id, TSMName and the brand columns, and the rows are users that
            // appear in TSMHIERARCHY, ordered by name.
            strQuery = "select Id, Name as TSMName ," + strField + " from USERMASTER where Id in(select TSMID from TSMHIERARCHY) order by Name";
            DataSet ds = new DataSet();
            ds = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            DataTable DTable = ds.Tables[0];

            dataValue = "";
            // The header line contains "TSMName", and the import uses that text to recognise it as
            // the column row.
            foreach (DataColumn dtcol in DTable.Columns)
            {
                dataValue = dataValue + dtcol.ColumnName + ",";
            }
            outputFile.Write(dataValue.Substring(0, dataValue.Length - 1));
            outputFile.Write(outputFile.NewLine);
            dataValue = string.Empty;

            //Writing records to the output file
            foreach (DataRow dtRow in DTable.Rows)
            {
                for (int icol = 0; icol < DTable.Columns.Count; icol++)
                {
                    // Empty values still produce a comma, so every row keeps the same column
                    // positions as the header.
                    if (dtRow[icol].ToString() == "")
                    {
                        dataValue = dataValue + ",";
                    }
                    else
                    {
                        dataValue = dataValue + dtRow[icol].ToString() + ",";
                    }
                }
                outputFile.Write(dataValue.Substring(0, dataValue.Length - 1));
                outputFile.Write(outputFile.NewLine);
                dataValue = string.Empty;

            }
            outputFile.Close();
            lblMessage.Text = "File Created Sucessfully";
        }
        catch (Exception)
        {
            lblErrorMsg.Text = "File could not be created.";
            return;
        }

        // The generated file is sent as an attachment, and Response.End stops any further page
        // processing.
        string filePath = "WODTarget\\" + fName;
        string downloadName = Path.GetFileName(filePath);
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Buffer = true;
        Response.AppendHeader("content-disposition", "attachment; filename=" + downloadName);
        Response.ContentType = "text/csv";
        Response.WriteFile(filePath);
        Response.End();
    }
    protected void ddlFY_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The two selection handlers keep the fiscal year and month choices exclusive, clearing
        // any earlier error message.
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
        string fileNameDet;
        fileNameDet = Path.GetFileName(FileUpload1.PostedFile.FileName);
        string FromDate = "";
        string ToDate = "";
        if (fileNameDet != string.Empty)
        {
            // The upload is saved under the template folder with its extension forced to .csv,
            // replacing any file with that name.
            string fname = Server.MapPath("WODTarget") + "\\" + Path.ChangeExtension(fileNameDet, ".csv");
            FileUpload1.PostedFile.SaveAs(fname);
            try
            {
                DataTable dtSample = new DataTable();
                String[] inputLines = System.IO.File.ReadAllLines(fname);
                String data = string.Empty;
                String stringFromLine;

                // Lines are classified in order. A line containing "Year" or "Month" sets the date
                // range, a line containing "TSMName" defines the columns, and any other line with
                // a non-empty first field becomes a data row. Blank lines split to a single empty
                // field and are skipped.
                for (int i = 0; i < inputLines.Length; i++)
                {
                    data = inputLines[i].ToString();
                    ArrayList stringAarray = new ArrayList();
                    stringAarray.AddRange(data.Split(','));

                    if (data != "" && data.Contains("Year"))
                    {
                        stringFromLine = stringAarray[2].ToString();
                        // A period field like "Y1-Y2" gives 01-Apr-Y1 to 31-Mar-Y2, taking four
                        // characters from each side of the dash.
                        FromDate = "01-Apr-" + stringFromLine.Substring(0, 4);
                        ToDate = "31-Mar-" + stringFromLine.Substring(stringFromLine.IndexOf("-") + 1, 4);
                        MonthyearFlag = "Y";
                    }
                    else if (data != "" && data.Contains("Month"))
                    {
                        stringFromLine = stringAarray[2].ToString();
                        
                            // A month field like "Jan-Y" gives 01-Jan-Y. Adding a month and
                            // subtracting 24 hours gives the month's last day, 31-Jan-Y.
                            FromDate = "01-" + stringFromLine;
                            DateTime dt = Convert.ToDateTime(FromDate);
                            FromDate = dt.ToString("dd-MMM-yyyy");
                            DateTime dt2 = dt.AddMonths(1);
                            TimeSpan ts = new TimeSpan(24, 0, 0);
                            DateTime dt3 = dt2.Subtract(ts);
                            ToDate = dt3.ToString("dd-MMM-yyyy");
                            MonthyearFlag = "M";
                        

                    }
                    else if (data != "" && data.Contains("TSMName"))
                    {
                        for (int j = 0; j < stringAarray.Count; j++)
                        {
                            DataColumn dtCol = new DataColumn(stringAarray[j].ToString(), typeof(System.String));
                            dtSample.Columns.Add(dtCol);
                        }
                    }
                    else if ((stringAarray[0].ToString() != "") && !((data.Contains("TSMName"))))
                    {
                        // Fields fill the columns by position, so a row must not have more fields
                        // than the header line defines.
                        DataRow dRow = dtSample.NewRow();
                        for (int j = 0; j < stringAarray.Count; j++)
                        {
                            dRow[j] = stringAarray[j].ToString();
                        }
                        dtSample.Rows.Add(dRow);
                    }
                }

                //Save data into DB
                for (int i = 0; i < dtSample.Rows.Count; i++)
                {
                    // Only users with a value in the third column, the first brand column, get a
                    // row, and that value alone is stored as the target. Every row shares the date
                    // range and flag from the period line.
                    if (dtSample.Rows[i][2].ToString() != "")
                    {
                        // The id is trimmed and left-padded with zeros to 15 characters, so "123"
                        // becomes "000000000000123".
                        string strInsert = "INSERT INTO TSMWODTarget (TSMId, FromDate, ToDate, Target, MonthYearType) values ('" + dtSample.Rows[i][0].ToString().Trim().PadLeft(15, '0').Replace("'", "''") + "','" + FromDate.Replace("'", "''") + "','" + ToDate.Replace("'", "''") + "','" + dtSample.Rows[i][2].ToString().Replace("'", "''") + "','" + MonthyearFlag + "')";
                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strInsert);
                    }
                }

                lblMessage.Text = "File Imported Sucessfully";
            }
            catch (Exception)
            {
            }
        }
    }
}

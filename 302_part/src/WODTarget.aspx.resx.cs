/*
 * Exports a CSV template of target values per TSM user for a chosen fiscal year or month, and
 * imports a filled-in copy into TSMWODTarget. Page_Load fills the year and month lists. Each
 * SelectedIndexChanged handler disables the other list once a choice is made. btnGenerate_Click
 * writes a period line, a header of Id, TSMName and one empty column per relevant brand, then one
 * row per user, into the WODTarget folder, and streams the file to the browser.
 * btnImportExcel_Click reads that layout back: the Year or Month line sets the date range and type
 * flag, the TSMName line defines the columns, and each later row that has a target becomes an
 * INSERT.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.IO;
using Microsoft.Win32;

///------------------------------------------------------------------------------
///' <summary>
///'  This class contains the event handlers for TSMWODTarget page.
///' </summary>
public partial class WODTarget : System.Web.UI.Page
{
    /// <summary>
    /// Used to run scalar queries, queries returning a DataSet, and plain SQL statements.
    /// </summary>
    private GenClass genObj = new GenClass();
    private string fileName = "";
    private string subPath = "WODTarget";
    /// <summary>
    /// Set to "Y" or "M" while reading the period line of an imported file. It is stored with each
    /// inserted target.
    /// </summary>
    private string MonthyearFlag="";
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    


    string strLoginId;
    DirectoryInfo dir;
    string fName;
    int year;
    string strConn;
    string strQuery;


    #region" Events "
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        strConn = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
        if (!Page.IsPostBack)
        {
            lblErrorMsg.Text = "";
            // Offers the fiscal year that ends in this calendar year and the one that starts in
            // it, each written as start-end.
            year = System.DateTime.Now.Year;
            ddlFY.Items.Add("Fiscal Year");
            ddlFY.Items.Add(year - 1 + "-" + year);
            ddlFY.Items.Add(year + "-" + (year + 1));

            string Mmm = DateTime.Now.ToString("MMM");
            DateTime todayDate = DateTime.Now;
            DateTime NxtMonthdate = todayDate.AddMonths(1);
            string NextToNxtMonthDate = NxtMonthdate.ToString("MMM");
            {
                // Step -1 adds the placeholder, and steps 0 to 2 add the current month and the
                // next two. Index 1 is therefore the current month, which the code later relies on
                // when it uses SelectedIndex - 1.
                for (int i = -1; i <= 2; i++)
                {
                    if (i == -1)
                    {
                        ddlMonth.Items.Add("Select Month");
                    }
                    else
                    {
                        ddlMonth.Items.Add(System.DateTime.Now.AddMonths(i).ToString("MMM"));
                    }
                }
            }
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string strItemName = "";

        // Both lists still on their placeholders means there is no period to export.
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
            // When both a year and a month are chosen, the month name wins. The year comes from
            // adding SelectedIndex - 1 months to today, so a month that falls in the next calendar
            // year gets that year.
            fName = "TSMWODTarget1_" + ddlMonth.SelectedItem.ToString() + "-" + System.DateTime.Now.AddMonths(ddlMonth.SelectedIndex - 1).Year + ".csv";
        }

        try
        {
            // The export folder is created on first use.
            bool blExists = System.IO.Directory.Exists(Server.MapPath(subPath));

            if (!blExists)
            {
                System.IO.Directory.CreateDirectory(Server.MapPath(subPath));
            }

            dir = new DirectoryInfo(Server.MapPath(subPath + "\\"));
            // A file with the same name is deleted first, so each export replaces the earlier one.
            foreach (System.IO.FileInfo fi in dir.GetFiles("*.*"))
            {
                fileName = fi.Name;
                if (fileName.ToString() == fName.ToString())
                {
                    File.Delete(dir + fileName);
                }
            }

            StreamWriter objWrite = new StreamWriter(dir + fName, false);

            string strData = string.Empty;
            {
                // The period line follows a blank line. It uses the layout ",label : ,value", so
                // the value is the third field, which is what the import reads as ar[2].
                objWrite.Write(objWrite.NewLine);
                if (ddlFY.SelectedItem.ToString() != "Fiscal Year")
                {
                    strData = ",Fiscal Year : ," + ddlFY.SelectedItem.Text;
                }


                if (ddlMonth.SelectedItem.ToString() != "Select Month")
                {
                    strData = ",Month : ," + ddlMonth.SelectedItem.ToString() + "-" + System.DateTime.Now.AddMonths(ddlMonth.SelectedIndex - 1).Year;
                }

                objWrite.Write(strData);
                strData = string.Empty;
            }


            {
                objWrite.Write(objWrite.NewLine);
                objWrite.Write(objWrite.NewLine);
                // The query concatenates, for each distinct brand with TSMRelevance '1', an
                // empty-string column aliased to the brand name and followed by a comma. The
                // trailing comma is then cut off.
                strItemName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT SUBSTRING((SELECT ''''' as [' + BRAND + '],' FROM (select distinct brand,brandalias from PItem where TSMRelevance ='1') as ptem FOR XML PATH('')),0,1000)");
                strItemName = strItemName.Substring(0, strItemName.Length - 1);
                // Selects the Id and name of each user listed in TSMHIERARCHY, followed by one
                // blank column per brand.
                strQuery = "select Id, Name as TSMName ," + strItemName + " from USERMASTER where Id in(select TSMID from TSMHIERARCHY) order by Name";

                DataSet dataSet = new DataSet();
                dataSet = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                DataTable dataTable;
                dataTable = dataSet.Tables[0];

                strData = "";

                // Writes the column names as the header line, with the final comma dropped.
                foreach(DataColumn column in dataTable.Columns)
                {
                    strData += column.ColumnName + ",";
                }

                objWrite.Write(strData.Substring(0, strData.Length - 1));
                objWrite.Write(objWrite.NewLine);
                strData = string.Empty;

                foreach (DataRow drTable in dataTable.Rows)
                {
                    // Values are written unquoted, and empty values become empty fields.
                    for (int i = 0; i < dataTable.Columns.Count; i++)
                    {
                        if (drTable[i].ToString() == "")
                        {
                            strData = strData + ",";
                        }
                        else
                        {
                            strData = strData + drTable[i].ToString() + ",";
                        }
                    }
                    objWrite.Write(strData.Substring(0, strData.Length - 1));
                    objWrite.Write(objWrite.NewLine);
                    strData = string.Empty;
                }
            }
            // The writer is closed before the file is streamed back below.
            objWrite.Close();
            lblMessage.Text = "File Created Sucessfully";
        }
        catch (Exception){
            lblErrorMsg.Text = "Unable to create the file.";
            return;
        }
        {
            // The path is relative to the application, in the same folder that was written above.
            string strPath = "WODTarget\\" + fName;

            string filename = System.IO.Path.GetFileName(strPath);
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Buffer = true;
            Response.AppendHeader("content-disposition", "attachment; filename=" + filename);
            Response.ContentType = "text/csv";
            Response.WriteFile(strPath);
            // Response.End stops the page, so the CSV is the whole response.
            Response.End();
        }
    }

    /// <summary>
    /// Choosing a fiscal year locks the month list; going back to the placeholder unlocks it.
    /// </summary>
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

    /// <summary>
    /// Choosing a month locks the fiscal year list; going back to the placeholder unlocks it.
    /// </summary>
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
        // An empty file name, meaning no upload, skips the import entirely.
        string filename = System.IO.Path.GetFileName(FileUpload1.PostedFile.FileName);
        string strFDate = "";
        string strTDate = "";
        

        if (filename != string.Empty)
        {
            string strDate;
            // The upload is saved with a .csv extension whatever its original extension, so it
            // replaces any file of that name in WODTarget.
            string strPath = Server.MapPath("WODTarget") + "\\" + System.IO.Path.ChangeExtension(filename, ".csv");
            FileUpload1.PostedFile.SaveAs(strPath);

            try
            {
                DataTable dt = new DataTable();
                string[] lines = System.IO.File.ReadAllLines(strPath);
                String fileStr = string.Empty;

                for (int i = 0; i < lines.Length; i++)
                {
                    fileStr = lines[i].ToString();
                    System.Collections.ArrayList ar = new System.Collections.ArrayList();
                    // Fields are split on every comma; quoted fields are not treated specially.
                    ar.AddRange(fileStr.Split(','));

                    if (fileStr != "" && fileStr.Contains("Year"))
                    {
                        // For a value of the form AAAA-BBBB, the range runs from 1 April of AAAA
                        // to 31 March of BBBB. Both parts are taken as four characters.
                        strDate = ar[2].ToString();
                        strFDate = "01-Apr-" + strDate.Substring(0, 4);
                        strTDate = "31-Mar-" + (strDate.Substring(strDate.IndexOf("-") + 1, 4));
                        MonthyearFlag = "Y";
                    }
                    else if (fileStr != "" && fileStr.Contains("Month"))
                    {
                        strDate = ar[2].ToString();
                        strFDate = "01-" + strDate;
                        // Prefixing "01-" to a value like Mmm-yyyy gives the first day of that
                        // month.
                        DateTime date2 = Convert.ToDateTime(strFDate);
                        //Convert date in dd-MMM-yyyy format
                        strFDate = date2.ToString("dd-MMM-yyyy");

                        DateTime startdateofmonth = date2.AddMonths(1);      //nextmonthdate

                        //last day of the month
                        TimeSpan oneDaySpan = new TimeSpan(24, 0, 0);
                        // The first day of the next month minus one day gives the month's last
                        // day. For example, February of a leap year ends on the 29th.
                        DateTime dateSubtractWithDay = startdateofmonth.Subtract(oneDaySpan);
                        strTDate = dateSubtractWithDay.ToString("dd-MMM-yyyy");
                        MonthyearFlag = "M";
                    }
                    else if (fileStr != "" && fileStr.Contains("TSMName"))
                    {
                        // The header line defines one string column per field, in file order.
                        for (int i1 = 0; i1 < ar.Count; i1++)
                        {
                            DataColumn dc = new DataColumn(ar[i1].ToString(), typeof(string));
                            dt.Columns.Add(dc);
                        }
                    }
                    else if (ar[0].ToString() != "" && !fileStr.Contains("TSMName"))
                    {
                        DataRow dr = dt.NewRow();
                        for (int i1 = 0; i1 < ar.Count; i1++)
                        {
                            dr[i1] = ar[i1].ToString();
                        }
                        dt.Rows.Add(dr);
                    }
                }

                // The date range and flag used here come from the last period line read.
                for (int k = 0; k < dt.Rows.Count; k++)
                {
                    // Only the third column, the first brand column, is stored as the target. Rows
                    // where it is empty are not inserted.
                    if (dt.Rows[k][2].ToString() != "")
                    {
                            // The TSM id is trimmed and left-padded with zeros to 15 characters,
                            // so "123" becomes "000000000000123".
                            strQuery = "INSERT INTO TSMWODTarget (TSMId, FromDate, ToDate, Target, MonthYearType) values ('" + dt.Rows[k][0].ToString().Trim().PadLeft(15, '0').Replace("'", "''") + "','" + strFDate.Replace("'", "''") + "','" + strTDate.Replace("'", "''") + "','" + dt.Rows[k][2].ToString().Replace("'", "''") + "','" + MonthyearFlag + "')";
                            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                      
                    }
                }
                lblMessage.Text = "File Imported Sucessfully";
            }
            catch (Exception){
                lblErrorMsg.Text = "Unable to import the file completely.";
            }
        }
    }

    #endregion
}

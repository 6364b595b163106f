/*
 * Generates and re-imports CSV target sheets for TSMs, either for a fiscal year or for one month.
 * Page_Load fills a fiscal-year list (previous-current and current-next) and a month list (current
 * month and the next two), and the two selection handlers make those choices mutually exclusive.
 * btnGenerate_Click writes a sheet under WODTarget: a line naming the period, a header of Id,
 * TSMName and one empty column per TSM-relevant brand, then one row per user in TSMHIERARCHY, and
 * sends it as a download. btnImportExcel_Click reads a filled sheet back, taking the date range
 * from the period line and inserting each row's target into TSMWODTarget.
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
using System.Data.Odbc;
using System.IO;


public partial class WODTarget : System.Web.UI.Page
{
    GenClass genObj = new GenClass();

    private string strLoginId;
    private DirectoryInfo dir;
    private string fName;
    private int year;

    private string strConn;
    private string strQuery;
    private string fileName = "";
    string subPath = "WODTarget";
    /// <summary>
    /// Set during import to "Y" for a fiscal-year sheet or "M" for a month sheet, and stored as
    /// MonthYearType.
    /// </summary>
    string MonthyearFlag = "";

    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, postback or not.
        strLoginId = (string)Session["LoginId"];
        strConn = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];

        if (!(Page.IsPostBack))
        {
            lblErrorMsg.Text = "";

            // In 2024, for example, the list gets "2023-2024" and "2024-2025" after the
            // placeholder.
            year = DateTime.Now.Year;

            ddlFY.Items.Add("Fiscal Year");
            ddlFY.Items.Add((year - 1) + "-" + year);
            ddlFY.Items.Add(year + "-" + (year + 1));

            // Pass -1 adds the placeholder at index 0, and passes 0 to 2 add the current month and
            // the next two, so SelectedIndex minus one is the month offset from now.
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

    private static string SqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string DynaCol = "";
        // If both lists have a selection, the month check below runs second and its file name
        // wins.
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
            // The month file uses the year the chosen month falls in (the list holds the current
            // month and the next two).
            fName = "TSMWODTarget1_" + ddlMonth.SelectedItem.ToString() + "-" + DateTime.Now.AddMonths(ddlMonth.SelectedIndex - 1).Year + ".csv";
        }

        try
        {
            // to check the directory exist
            bool Dpath = Directory.Exists(Server.MapPath(subPath));
            if (Dpath == false)
            {
                Directory.CreateDirectory(Server.MapPath(subPath));
            }
            // to check file                                         
            dir = new DirectoryInfo(Server.MapPath(subPath + "\\"));

            // The DirectoryInfo was built from a path ending in a backslash, so dir + fileName
            // gives the full file path.
            foreach (System.IO.FileInfo foundFile in dir.GetFiles("*.*"))
            {
                fileName = foundFile.Name;
                if ((fileName.ToString()) == (fName.ToString()))
                {
                    File.Delete(dir + fileName);
                }
            }


            StreamWriter SW = new StreamWriter(dir + fName, false);
            string strRowData = string.Empty;

            // The sheet starts with a blank line, then a line such as ",Fiscal Year : ,2024-2025"
            // that puts the period in the third field, where btnImportExcel_Click reads it.
            SW.Write(SW.NewLine);
            if (ddlFY.SelectedItem.ToString() != "Fiscal Year")
            {
                strRowData = ",Fiscal Year : ," + ddlFY.SelectedItem.Text;
            }
            if (ddlMonth.SelectedItem.ToString() != "Select Month")
            {
                strRowData = ",Month : ," + ddlMonth.SelectedItem.ToString() + "-" + DateTime.Now.AddMonths(ddlMonth.SelectedIndex - 1).Year;
            }
            SW.Write(strRowData);
            SW.Write(SW.NewLine);
            SW.Write(SW.NewLine);

            // Builds one empty column per distinct brand with TSMRelevance 1, for example "'' as
            // [X],'' as [Y],". The trailing comma is cut next.
            DynaCol = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT (SELECT ''''' as [' + BRAND + '],' FROM (select distinct brand,brandalias from PItem where TSMRelevance ='1') as ptem FOR XML PATH(''))");
            DynaCol = DynaCol.Substring(0, DynaCol.Length - 1);

            // Only Id and Name come from USERMASTER; every brand column is an empty string that
            // the user fills in.
            strQuery = "select Id, Name as TSMName ," + DynaCol + " from USERMASTER where Id in(select TSMID from TSMHIERARCHY) order by Name";

            DataSet ds = new DataSet();
            ds = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            DataTable dt = ds.Tables[0];

            string strcsv = "";
            // The header row is the result's column names joined by commas, with the trailing
            // comma cut.
            foreach (DataColumn column in dt.Columns)

                strcsv = strcsv + column.ColumnName + ",";

            SW.Write(strcsv.Substring(0, strcsv.Length - 1));
            SW.Write(SW.NewLine);
            strcsv = string.Empty;
            // Values are written as they are, so an empty value gives an empty field and a value
            // containing a comma would shift the later fields.
            foreach (DataRow row in dt.Rows)
            {
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    if (row[i].ToString() == "")
                    {
                        strcsv += ",";
                    }
                    else
                    {
                        strcsv += row[i].ToString() + ",";
                    }
                }

                SW.Write(strcsv.Substring(0, strcsv.Length - 1));
                SW.Write(SW.NewLine);
                strcsv = string.Empty;
            }

            SW.Close();
            lblMessage.Text = "File Created Sucessfully";
        }
        catch (Exception ex)
        {
            lblErrorMsg.Text = ex.Message;
            return;
        }

        // The download sends the file just written under fName, and Response.End stops the page
        // once it is sent.
        string strPath = "WODTarget" + "\\" + fName;

        string filename = Path.GetFileName(strPath);
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Buffer = true;
        Response.AppendHeader("content-disposition",
            "attachment; filename=" + filename);
        Response.ContentType = "text/csv";
        Response.WriteFile(strPath);
        Response.End();

    }
    /// <summary>
    /// Choosing a fiscal year locks the month list, and returning to the placeholder unlocks it.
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
    /// Mirrors ddlFY_SelectedIndexChanged: a chosen month locks the fiscal-year list.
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
        string FileName = System.IO.Path.GetFileName(FileUpload1.PostedFile.FileName);
        String FromDate = "";
        String ToDate = "";
        String FromDateFY = "";
        String ToDateFY = "";

        // With no file chosen nothing is saved or imported and no message is set.
        if (FileName != string.Empty)
        {
            string Path = Server.MapPath("WODTarget") + "\\" + System.IO.Path.ChangeExtension(FileName, ".csv");
            FileUpload1.PostedFile.SaveAs(Path);
            try
            {
                System.Data.DataTable dt = new System.Data.DataTable();
                string[] lines = File.ReadAllLines(Path);
                string wordLine = string.Empty;

                for (int i = 0; i < lines.Length; i++)
                {
                    wordLine = lines[i].ToString();
                    System.Collections.ArrayList arrColumnData = new System.Collections.ArrayList();
                    arrColumnData.AddRange(wordLine.Split(new char[] { ',' }));

                    // For a third field of "2024-2025", FromDate becomes "01-Apr-2024" and ToDate
                    // "31-Mar-2025".
                    if (wordLine != "" && wordLine.Contains("Year"))
                    {
                        MonthyearFlag = "Y";
                        FromDateFY = arrColumnData[2].ToString();
                        FromDate = "01-Apr-" + FromDateFY.Substring(0, 4);
                        ToDate = "31-Mar-" + FromDateFY.Substring((FromDateFY.IndexOf("-") + 1), 4);
                    }
                    else if (wordLine != "" && wordLine.Contains("Month"))
                    {
                        // For "Mar-2025", FromDate becomes "01-Mar-2025", and ToDate is one day
                        // before 01-Apr-2025, that is "31-Mar-2025".
                        MonthyearFlag = "M";
                        ToDateFY = arrColumnData[2].ToString();
                        FromDate = "01-" + ToDateFY;

                        DateTime frmdt = Convert.ToDateTime(FromDate);
                        FromDate = frmdt.ToString("dd-MMM-yyyy");


                        DateTime nextMonth = frmdt.AddMonths(1);
                        TimeSpan oneDayLess = new TimeSpan(24, 00, 00);
                        DateTime tdt = nextMonth.Subtract(oneDayLess);
                        ToDate = tdt.ToString("dd-MMM-yyyy");
                        
                    }
                    else if (wordLine != "" && wordLine.Contains("TSMName"))	//compute all column
                    {
                        // Columns are named from the header line in file order, so the layout
                        // written by btnGenerate_Click fixes the positions used below.
                        for (int j = 0; j < arrColumnData.Count; j++)
                        {
                            System.Data.DataColumn column = new System.Data.DataColumn(arrColumnData[j].ToString(), typeof(System.String));
                            dt.Columns.Add(column);
                        }
                    }
                    else if (arrColumnData[0].ToString() != "" && !wordLine.Contains("TSMName"))
                    {
                        System.Data.DataRow dr = dt.NewRow();

                        for (int k = 0; k < arrColumnData.Count; k++)
                        {
                            // A row with more fields than the header throws here, and the catch
                            // then stops the import partway through and shows the error.
                            dr[k] = arrColumnData[k].ToString();
                        }

                        dt.Rows.Add(dr);
                    }
                }

                string Query = "";
                // Only the third column, the first brand column after Id and TSMName, is imported
                // as Target, and rows where it is empty are skipped.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i][2].ToString() != "")
                    {
                        // The Id is trimmed and left-padded with zeros to 15 characters, for
                        // example "123" becomes "000000000000123".
                        Query = "INSERT INTO TSMWODTarget (TSMId, FromDate, ToDate, Target, MonthYearType) values ('" + SqlText(dt.Rows[i][0].ToString().Trim().PadLeft(15, '0')) + "','" + SqlText(FromDate) + "','" + SqlText(ToDate) + "','" + SqlText(dt.Rows[i][2].ToString()) + "','" + MonthyearFlag + "')";
                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                    }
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

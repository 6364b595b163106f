/*
 * Moves distributor product contribution figures out to a CSV file and back in from one. On the
 * first request it fills the distributor checklist and the financial-year and month dropdowns.
 * Create runs a stored procedure for the checked distributors and writes the first result table to
 * a temporary CSV through ExportToCSV. That CSV gets preamble lines for year and month, a header
 * and data rows, and is then streamed as a download. Import reads an uploaded CSV in that layout,
 * finds the year, month, header and data lines, and inserts one row into
 * DISTRIBUTOR_PRODUCT_CONTRIBUTION for each usable nonzero numeric cell that maps to an item.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class DistributorProductContributionExcel : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.DropDownList ddlFinacialYear;
    protected System.Web.UI.WebControls.DropDownList ddlMonthName;
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.CheckBoxList chkListDistributor;
    protected System.Web.UI.WebControls.Button btnCreateExcel;
    protected System.Web.UI.WebControls.Panel CreateExcel;
    protected AjaxControlToolkit.AccordionPane AccordionPane1;
    protected System.Web.UI.WebControls.FileUpload FileUpload1;
    protected System.Web.UI.WebControls.Button btnImportExcel;
    protected System.Web.UI.WebControls.Panel Panel1;
    protected AjaxControlToolkit.AccordionPane AccordionPane2;
    protected AjaxControlToolkit.Accordion UserAccordion;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    GenClass genObj = new GenClass();
    /// <summary>
    /// Reused in turn for each SQL string the handlers build.
    /// </summary>
    string Query;
    Export exp = new Export();
    GenClass objGen = new GenClass();

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (this.Page.IsPostBack == false)
            {
                // The label text is looked up through the "DISTRIBUTOR" key instead of being fixed
                // in markup.
                lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
                Query = "select DistributorId,Distributor from Pdistributor order by Distributor";
                chkListDistributor.DataSource = genObj.FillCombo( System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                chkListDistributor.DataTextField = "Distributor";
                chkListDistributor.DataValueField = "DistributorId";
                chkListDistributor.DataBind();

                // FYear is both text and value; ExportToCSV writes the selected text into the
                // file.
                Query = "select distinct FYear from pdate order by FYear";
                ddlFinacialYear.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlFinacialYear.DataTextField = "FYear";
                ddlFinacialYear.DataValueField = "FYear";
                ddlFinacialYear.DataBind();

                // The value is the month column and the shown text is monthname. ExportToCSV
                // writes the value, which the import later requires to pass IsNumber.
                Query = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                ddlMonthName.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlMonthName.DataTextField = "monthname";
                ddlMonthName.DataValueField = "month";
                ddlMonthName.DataBind();               
            }
        }
        catch (Exception ex)
        {
            // Errors are only logged; the page still renders with whatever lists were bound.
            exp.WriteToLog("DistributorProductContributionExcel page, In page load", ex.Message);
        }
    }

    protected void btnCreateExcel_click(object sender, EventArgs e)
    {
        string DistributorName ="";
        string Distributor = "";
        string strFileName = "DistributorProductContributionExcel.csv";
        // The temporary file gets a random GUID name so concurrent exports do not overwrite each
        // other; the download name comes from strFileName instead.
        string strtempFilePath = Server.MapPath("ManualExcelSheet\\" + Guid.NewGuid().ToString("N") + ".csv");
        // Example: checked values 1 and 7 build "'1','7'," here; after the trim and wrap below,
        // the argument is "'1','7'".
        for (int i = 0; i < chkListDistributor.Items.Count; i++)
        {
            if (chkListDistributor.Items[i].Selected)
            {
                DistributorName =DistributorName+ chkListDistributor.Items[i].Text + ",";
                Distributor = Distributor + "'" + chkListDistributor.Items[i].Value + "'" + ",";
            }
        }
        if (Distributor != "")
        {
            DistributorName=DistributorName.Substring(0, DistributorName.Length - 1);
            Distributor = Distributor.Substring(0, Distributor.Length - 1);
            // The value is wrapped in double quotes so the whole comma-separated list reaches the
            // procedure as one string argument.
            Distributor = '"' + Distributor + '"';
        }
        else
        {
            // With nothing checked, an empty string literal is passed.
            Distributor = "''";
        }
        try
        {
            // QUOTED_IDENTIFIER OFF makes SQL Server read the double-quoted argument as a string
            // literal rather than an identifier.
            Query = "SET QUOTED_IDENTIFIER OFF EXEC prDistributorProductContributionExcel " + Distributor;
            DataSet objdataset = genObj.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Query);
            ExportToCSV(objdataset.Tables[0], strtempFilePath);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorProductContributionExcel page, create excel function", ex.Message);
            // Returning here keeps a failed export from streaming a missing or partial file.
            return;
        }
        // Used only to derive the download name "DistributorProductContributionExcel.csv".
        string filePath = "ManualExcelSheet\\" + strFileName;
        string fileName = Path.GetFileName(filePath);
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Buffer = true;
        Response.AppendHeader("content-disposition","attachment; filename=" + fileName);
        Response.ContentType = "text/csv";
        Response.WriteFile(strtempFilePath);
        // Ending the response stops the page's own markup from being appended to the CSV body.
        Response.End();
    }

    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        string year = "";
        string month = "";
        string strFilename = string.Empty;
        // GetFileName strips any client-side path; when no file was chosen the name is empty and
        // nothing is imported.
        strFilename = Path.GetFileName(FileUpload1.PostedFile.FileName);
        if (strFilename != string.Empty)
        {
            string destination = Server.MapPath("ManualExcelSheet") + "\\" + Guid.NewGuid().ToString("N") + ".csv";
            FileUpload1.PostedFile.SaveAs(destination);
            try
            {
                DataTable dt = new DataTable();
                string[] fileContent = File.ReadAllLines(destination);

                string strcontent = string.Empty; ;
                // The checks run in order, so any line containing "YEAR" is taken as the year line
                // first. The blank first line that ExportToCSV writes splits to [""] and is
                // skipped by the empty-first-field test.
                for (int i = 0; i < fileContent.Length; i++)
                {
                    strcontent = fileContent[i].ToString();
                    ArrayList arlValue = new ArrayList();
                    arlValue.AddRange(strcontent.Split(','));
                    if (strcontent != "" && strcontent.Contains("YEAR"))
                    {
                        // The year line is written as ",FYEAR,,value", which splits to ["",
                        // "FYEAR", "", value], so index 3 holds the value; the month line works
                        // the same way.
                        year = arlValue[3].ToString();
                    }
                    else if (strcontent != "" && strcontent.Contains("Month"))
                    {
                        month = arlValue[3].ToString();
                    }
                    else if (strcontent != "" && strcontent.Contains("DISTRIBUTOR"))
                    {
                        // The header line names the DataTable columns; a repeated header name
                        // makes Columns.Add throw, and the error ends up in the catch below.
                        for (int j = 0; j < arlValue.Count; j++)
                        {
                            DataColumn col = new DataColumn(arlValue[j].ToString(),typeof(System.String));
                            dt.Columns.Add(col);
                        }
                    }
                    else if ((arlValue[0].ToString() != "") && (!strcontent.Contains("Distributor")))
                    {
                        DataRow dr = dt.NewRow();
                        for (int j = 0; j < arlValue.Count; j++)
                        {
                            dr[j] = arlValue[j].ToString();
                        }
                        dt.Rows.Add(dr);
                    }
                }

                // Written as the last value of every inserted row.
                string curr = "P";
                string sql=string.Empty;
                // Looks up pdate's year column for the financial year and month read from the
                // file; quotes in both are doubled by SqlText.
                string year1 = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],"select distinct year from pdate where Fyear='"+ SqlText(year.Trim())+"' and month='"+ SqlText(month.Trim())+"'");
                for (int j = 0; j < dt.Rows.Count; j++ )
                {
                    // Rows whose column 4 is "0" are skipped. Columns 0 to 4 are fixed fields, and
                    // every column from index 5 on is an item size.
                    if (dt.Rows[j][4].ToString() != "0")
                    {
                        for (int d = 5; d < dt.Columns.Count;d++ )
                        {
                            string itemid = "";
                            string count = "";
                            // "N/A" is what ExportToCSV writes for empty cells, so blanks that
                            // went out in an export are skipped on the way back in.
                            if (dt.Rows[j][d].ToString() != "0" && dt.Rows[j][d].ToString() != "N/A" && dt.Rows[j][d].ToString() != "")
                            {
                                // Example: brand id "123" is padded to "000000000000123" before
                                // being matched together with the column's size.
                                sql = "select itemid from pitem where brandid='" + SqlText(dt.Rows[j][2].ToString().Trim().PadLeft(15, '0')) + "' and itemsize='" + SqlText(dt.Columns[d].ColumnName.ToString().Trim()) + "'";
                                itemid=genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],sql);
                                // year1, month, column 4 and the cell go into the SQL unquoted, so
                                // each must pass IsNumber, and a row is only written when an item
                                // id was found.
                                if (itemid != "" && IsNumber(year1) && IsNumber(month) && IsNumber(dt.Rows[j][4].ToString()) && IsNumber(dt.Rows[j][d].ToString()))
                                {
                                    // The insert has no column list, so the value order has to
                                    // match the table's column order.
                                    sql = "insert into DISTRIBUTOR_PRODUCT_CONTRIBUTION values('" + SqlText(dt.Rows[j][0].ToString().PadLeft(15, '0')) + "','" + SqlText(itemid) + "'," + year1 + ",'" + SqlText(year) + "'," + month + "," + dt.Rows[j][4].ToString() + "," + dt.Rows[j][d].ToString() + ",'" + curr + "')";
                                    genObj.ExecuteSQLStmt(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], sql);
                                }
                            }
                        }
                    }
                }              
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DistributorProductContributionExcel page, import excel function", ex.Message);
            }
        }
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a single-quoted SQL literal; null becomes
    /// "".
    /// </summary>
    private static string SqlText(string value)
    {
        return (value ?? "").Replace("'", "''");
    }

    /// <summary>
    /// Parses with the invariant culture, so "." is the decimal separator whatever the server
    /// culture; NumberStyles.Number also allows a sign and surrounding spaces.
    /// </summary>
    private static bool IsNumber(string value)
    {
        decimal number;
        return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number);
    }

    /// <summary>
    /// Writes the layout that btnImportExcel_click parses: a blank line, a year line, a month line,
    /// a header and the data rows.
    /// </summary>
    public void ExportToCSV(DataTable dataTable,string fileName)
    {
        StreamWriter csvDoc = new StreamWriter(fileName, false);
        string rows = string.Empty;
      
        csvDoc.Write(csvDoc.NewLine);

        rows = ",FYEAR,," + ddlFinacialYear.SelectedItem.Text;
        csvDoc.Write(rows);
        csvDoc.Write(csvDoc.NewLine);

        rows = ",Month,," + ddlMonthName.SelectedValue;
        csvDoc.Write(rows);
        csvDoc.Write(csvDoc.NewLine);

        rows = "";
        foreach (DataColumn column in dataTable.Columns)
        {
            rows = rows + column.ColumnName +",";
        }
        // Substring removes the trailing comma and needs at least one column.
        csvDoc.Write(rows.Substring(0, rows.Length - 1));
        csvDoc.Write(csvDoc.NewLine);
        rows = string.Empty;
        foreach (DataRow row in dataTable.Rows)
        {
            for (int i = 0; i < dataTable.Columns.Count; i++ )
            {
                // DBNull and empty values both give "" and are written as "N/A".
                if (row[i].ToString() == "")
                {
                    rows = rows + "N/A" + ",";
                }
                else
                {
                    rows = rows + row[i].ToString() + ",";
                }
            }
            csvDoc.Write(rows.Substring(0, rows.Length - 1));
            csvDoc.Write(csvDoc.NewLine);
            rows = string.Empty;
        }
        // Closing flushes the file, which must happen before Response.WriteFile reads it.
        csvDoc.Close();
    }
}

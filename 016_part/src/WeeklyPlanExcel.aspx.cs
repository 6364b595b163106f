/*
 * Builds Excel weekly-plan templates for one executive and month, and reads filled-in copies back
 * into the database. Page_Load fills the executive, year and month lists. The two create handlers
 * drive Excel interop to write a protected sheet named "WeeklyPlan", save it under the
 * WeeklyPlanExcel folder and stream it as a download. The import handler saves the upload and
 * picks a parser from the file-name prefix ("Party" or "Brand"). The parsers find rows by the
 * labels the templates wrote ("Executive", "MonthYear", "BRAND", "PARTY", "BrandId"), so the
 * template layout and the parsers must change together.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using OleDb = System.Data.OleDb;
using Excel = Microsoft.Office.Interop.Excel;

public partial class WeeklyPlanExcel : System.Web.UI.Page
{
    /// <summary>
    /// GenClass helper used for dropdown data, scalar reads and statement execution; objGen below
    /// is a second instance that is used only for label names.
    /// </summary>
    GenClass genObj = new GenClass();
    Export exp = new Export();
    GenClass objGen = new GenClass();
    string strQuery = "";
    string strConn = "";
    string strLoginId = "";
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Folder under the application root that holds both the generated templates and the uploaded
    /// files.
    /// </summary>
    private string subPath = "WeeklyPlanExcel";
    private string Query;
    private string fileName = "";
    /// <summary>
    /// Projection date built by the import routines from the MonthYear row. It is reused by every
    /// insert for later rows of the same sheet, so that row must come before the data rows.
    /// </summary>
    private string Date = "";
    /// <summary>
    /// Set by each create handler so the cleanup loop can delete an earlier copy of the target
    /// file.
    /// </summary>
    DirectoryInfo dir;

    /// <summary>
    /// Doubles single quotes so a value can sit inside a single-quoted SQL literal, and turns null
    /// into an empty string. Every SQL string in this page builds its values through it, except the
    /// numbers from Convert.ToInt32.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // LoginId comes from the session; if it is null, SqlText turns it into an empty string
            // in the executive query.
            strLoginId = (string)Session["LoginId"];
            strConn = ConfigurationManager.AppSettings["ConnectionString"];
            if (!Page.IsPostBack)
            {
                lblDistributor.Text = objGen.getLabelName("SALESMAN");
                // Drops the last character of the configured label, so a label of "Brands" gives
                // the caption "Create Brand Excel". An empty label makes Substring throw, and the
                // catch then logs the error and leaves the dropdowns below unbound.
                btnCreateBrandExcel.Text = "Create " + objGen.getLabelName("BRAND").Substring(0, objGen.getLabelName("BRAND").Length - 1) + " Excel";
                btnCreatePartyExcel.Text = "Create " + objGen.getLabelName("PARTY").Substring(0, objGen.getLabelName("PARTY").Length - 1) + " Excel";
                // Lists executives: users of Type '2' among those that fnGetUserChildren returns
                // for the logged-in user. Each item shows the name and carries the id, which is
                // written into A2 of the template.
                Query = "select usermaster.name, usermaster.id from usermaster where usermaster.Type='2' and usermaster.id in (select usercode from fnGetUserChildren('" + SqlText(strLoginId) + "'))  order by Name";
                ddlExecutive.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlExecutive.DataTextField = "Name";
                ddlExecutive.DataValueField = "Id";
                ddlExecutive.DataBind();



                Query = "select distinct Year from pdate order by Year";
                ddlFinacialYear.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlFinacialYear.DataTextField = "Year";
                ddlFinacialYear.DataValueField = "Year";
                ddlFinacialYear.DataBind();

                // The month value is the month number, written into A3 of the template and later
                // parsed as an int by the importers. The text is the month name, used in the file
                // name and in C3.
                Query = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                ddlMonthName.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlMonthName.DataTextField = "monthname";
                ddlMonthName.DataValueField = "month";
                ddlMonthName.DataBind();

            }

        }
        catch (Exception ex)
        {
            // Errors are only logged, so a failed load shows a page with whatever dropdowns were
            // bound before the failure.
            exp.WriteToLog("DistributorProductContributionExcel page, In page load", ex.Message);
        }
    }

    protected void btnCreateBrandExcel_click(object sender, EventArgs e)
    {
        Excel.Application oXL;
        Excel._Workbook oWB;
        Excel._Worksheet oSheet = null;
        Excel.Range oRng;
        // Starts an Excel instance on the server; the finally block closes the workbook and quits
        // it whether or not the sheet was built.
        oXL = new Excel.ApplicationClass();
        oXL.SheetsInNewWorkbook = 1;
        oWB = (Excel._Workbook)(oXL.Workbooks.Add(Type.Missing));
        string targetCell = "";
        string targetCellEndCol = "";
        string targetCellEndRow = "";
        string Query = "";
        OdbcDataReader dr;
        // Brand rows start at row 6, just below the header row 5. The three counters advance
        // together, one row per brand.
        int BrandRow = 6;
        int BrandIdRow = 6;
        int BrandIndex = 6;

        // The "Brand" prefix is what btnImportExcel_click uses to send an uploaded copy to
        // insertBrandMonthWeekProjection.
        string fname = "Brand_WeeklyPlanExcel_" + ddlExecutive.SelectedItem.Text + "_" + ddlMonthName.SelectedItem.Text + "_" + ddlFinacialYear.SelectedItem.Text + ".xls";

        try
        {
            bool pathExist = Directory.Exists(System.Web.HttpContext.Current.Server.MapPath(subPath));
            if (!pathExist)
            {
                Directory.CreateDirectory(System.Web.HttpContext.Current.Server.MapPath(subPath));
            }
            dir = new DirectoryInfo(System.Web.HttpContext.Current.Server.MapPath(subPath + "\\"));
            // Deletes an earlier file with the same name so the save in the finally block can
            // write a fresh copy.
            foreach (FileInfo fi in dir.GetFiles("*.*"))
            {
                fileName = fi.Name;
                if (fileName.ToString() == fname.ToString())
                {
                    File.Delete(dir + fileName);
                }
            }
            // oSheet is still null here, so the else branch takes the one sheet the new workbook
            // has (SheetsInNewWorkbook = 1).
            if (oSheet != null)
            {
                oSheet = (Excel.Worksheet)oWB.Worksheets.Add(
            System.Reflection.Missing.Value,
            oSheet,
            System.Reflection.Missing.Value,
            System.Reflection.Missing.Value);
            }
            else
            {
                oSheet = (Excel.Worksheet)oWB.ActiveSheet;
            }

            // The import queries read from [WeeklyPlan$...], so this sheet name must match them.
            oSheet.Name = "WeeklyPlan";

            // Column A holds ids (executive id in A2, month number in A3), and column B holds the
            // labels the importer matches on. Column C holds the display text, so the importer
            // reads the year from C3.
            targetCell = "A2";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = ddlExecutive.SelectedValue.ToString();
            oRng.Font.Bold = true;
            oRng.Locked = true;

            targetCell = "B2";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = "Executive";
            oRng.Font.Bold = true;
            oRng.ColumnWidth = 30;
            oRng.Locked = true;

            targetCell = "C2";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = ddlExecutive.SelectedItem.Text;
            oRng.Font.Bold = true;
            oRng.ColumnWidth = 15;
            oRng.Locked = true;

            targetCell = "A3";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = ddlMonthName.SelectedValue.ToString();
            oRng.Font.Bold = true;
            oRng.Locked = true;

            targetCell = "B3";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = "MonthYear";
            oRng.Font.Bold = true;
            oRng.Locked = true;

            targetCell = "C3";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            // The leading apostrophe makes Excel keep "month-year" as text instead of turning it
            // into a date. The importer keeps only the text after the first hyphen as the year.
            oRng.Value2 = "'" + ddlMonthName.SelectedItem.Text + "-" + ddlFinacialYear.SelectedItem.Text;
            oRng.Font.Bold = true;
            oRng.Locked = true;

            targetCell = "A5";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = "BRANDId";
            oRng.Font.Bold = true;
            oRng.Locked = true;

            targetCell = "B5";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = "BRAND";
            oRng.Font.Bold = true;
            oRng.Locked = true;

            targetCell = "C5";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = "WEEK 1";
            oRng.Font.Bold = true;
            // Whole-number validation from 1 to 20000 covers the entire column, so every week cell
            // a user fills must stay within that range.
            oRng.EntireColumn.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 20000);
            oRng.ColumnWidth = 15;
            oRng.Locked = true;

            targetCell = "D5";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = "WEEK 2";
            oRng.Font.Bold = true;
            oRng.EntireColumn.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 20000);
            oRng.ColumnWidth = 15;
            oRng.Locked = true;

            targetCell = "E5";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = "WEEK 3";
            oRng.Font.Bold = true;
            oRng.EntireColumn.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 20000);
            oRng.ColumnWidth = 15;
            oRng.Locked = true;

            targetCell = "F5";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = "WEEK 4";
            oRng.Font.Bold = true;
            oRng.EntireColumn.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 20000);
            oRng.ColumnWidth = 15;
            oRng.Locked = true;
            
            // Brands come from items in the divisions that fnGetCustomersOfUser returns for the
            // selected executive, ordered by BRANDSEQUENCE. An empty result leaves only the
            // headers.
            Query = "select distinct BrandId, Brand, BRANDSEQUENCE from PItem where DivisionId in (select DivisionId from fnGetCustomersOfUser('" + SqlText(ddlExecutive.SelectedValue.ToString()) + "')) order by BRANDSEQUENCE";
            dr = genObj.SearchRecord(strConn, Query);
            while (dr.Read())
            {
                // Each brand fills one row: name in B, id in A, and C:F unlocked for the four week
                // values. For example, the first brand lands in B6 and A6, and C6:F6 is unlocked.
                targetCell = "B" + BrandRow++;
                oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
                oRng.Value2 = dr["Brand"].ToString();
                oRng.Locked = true;
                oRng.ColumnWidth = 45;

                targetCell = "A" + BrandIdRow++;
                oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
                oRng.Value2 = dr["BrandId"].ToString();
                // Hides the whole of column A, which also hides the executive and month ids in A2
                // and A3. The importer still reads them.
                oRng.Columns.Hidden = true;

                targetCell = "C" + BrandIndex;
                targetCellEndRow = "F" + BrandIndex;
                oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCellEndRow);
                oRng.Locked = false;

                BrandIndex++;
            }
            // Protects the sheet with a fixed password. Only cells whose Locked flag was cleared,
            // the C:F week cells of brand rows, stay editable.
            oSheet.Protect("WeeklyPlan", true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
            lblCreateMessage.Text = "Excel Sheet Created Successfully";
        }
        catch (Exception ee)
        {
            // The exception is swallowed here. The finally block still saves the workbook and the
            // code below still streams the file.
            lblCreateMessage.Text = "Error While Creating File";
            lblCreateMessage.ForeColor = Color.Red;

        }
        finally
        {
            // Close with SaveChanges true writes the workbook to the target path; this is the only
            // place the file is written to disk.
            oWB.Close(true, Server.MapPath(subPath + "\\" + fname), Type.Missing);
            oXL.Workbooks.Close();
            oXL.Quit();
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }

        string fn = subPath + "\\" + fname;
        string filename = Path.GetFileName(fn);
        // Sends the saved file as an attachment. Response.End stops the rest of the page, so no
        // HTML follows the file.
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Buffer = true;
        Response.AppendHeader("content-disposition", "attachment; filename=" + filename);
        Response.ContentType = "application/msexcel";
        Response.WriteFile(fn);
        Response.End();

    }

    protected void btnCreatePartyExcel_click(object sender, EventArgs e)
    {
        Excel.Application oXL;
        Excel._Workbook oWB;
        Excel._Worksheet oSheet = null;
        Excel.Range oRng;
        oXL = new Excel.ApplicationClass();
        oXL.SheetsInNewWorkbook = 1;
        oWB = (Excel._Workbook)(oXL.Workbooks.Add(Type.Missing));
        string targetCell = "";
        string targetCellEndCol = "";
        string targetCellEndRow = "";
        string Query = "";
        OdbcDataReader dr;
        // Party rows start at row 7. Row 5 carries the brand aliases and row 6 the hidden brand
        // ids.
        int SalesManRow = 7;
        int SalesManIdRow = 7;
        int SalesManIndex = 7;

        int BrandRow = 5;
        // BrandIndex1 is the character code of the current column letter, starting at 67 ('C').
        // BrandIndex2 is the first letter once columns go past 'Z'. AlphaFlag stays true while
        // single-letter columns are in use.
        int BrandIndex = 67;
        int BrandIndex1 = 67;
        int BrandIndex2 = 0;
        bool AlphaFlag = true;

        // The "Party" prefix is what btnImportExcel_click uses to send an uploaded copy to
        // insertCustomerTarget.
        string fname = "Party_WeeklyPlanExcel_" + ddlExecutive.SelectedItem.Text + "_" + ddlMonthName.SelectedItem.Text + "_" + ddlFinacialYear.SelectedItem.Text + ".xls";

        try
        {
            bool pathExist = Directory.Exists(System.Web.HttpContext.Current.Server.MapPath(subPath));
            if (!pathExist)
            {
                Directory.CreateDirectory(System.Web.HttpContext.Current.Server.MapPath(subPath));
            }
            dir = new DirectoryInfo(System.Web.HttpContext.Current.Server.MapPath(subPath + "\\"));
            foreach (FileInfo fi in dir.GetFiles("*.*"))
            {
                fileName = fi.Name;
                if (fileName.ToString() == fname.ToString())
                {
                    File.Delete(dir + fileName);
                }
            }
            if (oSheet != null)
            {
                oSheet = (Excel.Worksheet)oWB.Worksheets.Add(
            System.Reflection.Missing.Value,
            oSheet,
            System.Reflection.Missing.Value,
            System.Reflection.Missing.Value);
            }
            else
            {
                oSheet = (Excel.Worksheet)oWB.ActiveSheet;
            }

            oSheet.Name = "WeeklyPlan";

            targetCell = "A2";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = ddlExecutive.SelectedValue.ToString();
            oRng.Font.Bold = true;
            oRng.Locked = true;

            targetCell = "B2";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = "Executive";
            oRng.Font.Bold = true;
            oRng.ColumnWidth = 30;
            oRng.Locked = true;

            targetCell = "C2";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = ddlExecutive.SelectedItem.Text;
            oRng.Font.Bold = true;
            oRng.ColumnWidth = 15;
            oRng.Locked = true;

            targetCell = "A3";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = ddlMonthName.SelectedValue.ToString();
            oRng.Font.Bold = true;
            oRng.Locked = true;

            targetCell = "B3";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = "MonthYear";
            oRng.Font.Bold = true;
            oRng.Locked = true;

            targetCell = "C3";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = "'" + ddlMonthName.SelectedItem.Text + "-" + ddlFinacialYear.SelectedItem.Text;
            oRng.Font.Bold = true;
            oRng.Locked = true;

            // The "BrandId" label in A6 lets insertCustomerTarget recognise the brand-id row,
            // which has an empty column B.
            targetCell = "A6";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = "BrandId";
            oRng.Font.Bold = true;
            oRng.Locked = true;

            // The "PARTY" label in B5 tells the importer that this row holds the column headers.
            targetCell = "B5";
            oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
            oRng.Value2 = "PARTY";
            oRng.Font.Bold = true;
            oRng.Locked = true;

            // Each brand becomes a column instead of a row: the alias goes in row 5 and the id in
            // row 6 of the same column.
            Query = "select distinct BrandId, BrandAlias, BRANDALIASSEQUENCE from PItem where DivisionId in (select DivisionId from fnGetCustomersOfUser('" + SqlText(ddlExecutive.SelectedValue.ToString()) + "')) order by BRANDALIASSEQUENCE";
            dr = genObj.SearchRecord(strConn, Query);
            while (dr.Read())
            {
                // Single-letter branch, taken while the code is at most 90 ('Z'). The first brand
                // goes to C5 and C6, and 24 brands fill C through Z.
                if (BrandIndex1 <= 90 && AlphaFlag != false)
                {
                    BrandRow = 5;
                    targetCell = (char)BrandIndex1 + BrandRow.ToString();
                    oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
                    oRng.Value2 = dr["BrandAlias"].ToString();
                    oRng.Locked = true;
                    oRng.EntireColumn.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 20000);

                    BrandRow += 1;
                    targetCellEndCol = (char)BrandIndex1 + BrandRow.ToString();
                    oRng = (Excel.Range)oSheet.get_Range(targetCellEndCol, targetCellEndCol);
                    oRng.Value2 = dr["BrandId"].ToString();
                    oRng.Locked = true;
                    oRng.ColumnWidth = 15;
                    // Hides row 6 so the brand ids stay out of view. This is done only in the
                    // single-letter branch.
                    oRng.EntireRow.Hidden = true;

                    BrandIndex1 += 1;
                    BrandIndex += 1;
                }
                else
                {
                    // Reached for the 25th brand, when BrandIndex1 has reached 91. From then on
                    // every brand takes this branch because AlphaFlag is false.
                    AlphaFlag = false;

                    // Moves from 'Z' to "AA": the second letter restarts at 'A' (65) and the
                    // prefix becomes 'A'.
                    if (BrandIndex1 == 91)
                    {
                        BrandIndex1 = 65;
                        BrandIndex2 = 65;
                    }

                    if (BrandIndex1 <= 90)
                    {
                        BrandRow = 5;
                        targetCell = (char)BrandIndex2 + "" + (char)BrandIndex1 + BrandRow.ToString();
                        oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
                        oRng.Value2 = dr["BrandAlias"].ToString();
                        oRng.Locked = true;
                        oRng.EntireColumn.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 20000);

                        BrandRow += 1;
                        targetCellEndCol = (char)BrandIndex2 + "" + (char)BrandIndex1 + BrandRow.ToString();
                        oRng = (Excel.Range)oSheet.get_Range(targetCellEndCol, targetCellEndCol);
                        oRng.Value2 = dr["BrandId"].ToString();
                        oRng.Locked = true;
                        oRng.ColumnWidth = 15;

                        BrandIndex1 += 1;
                        BrandIndex += 1;

                        // After the second letter passes 'Z', it wraps to 'A' and the prefix
                        // advances, so "AZ" is followed by "BA".
                        if (BrandIndex1 == 91)
                        {
                            BrandIndex1 = 65;
                            BrandIndex2 += 1;
                        }
                    }
                }

            }

            // Parties are the customers that fnGetCustomersOfUser returns for the selected
            // executive. The shown text joins Party, Area and LICENCETYPE with commas.
            Query = "select distinct CustomerId, Party + ',' + Area + ',' + LICENCETYPE as Party  from PCustomer where CustomerId in (select CustomerId from fnGetCustomersOfUser('" + SqlText(ddlExecutive.SelectedValue.ToString()) + "')) order by Party";
            dr = genObj.SearchRecord(strConn, Query);
            while (dr.Read())
            {
                targetCell = "B" + SalesManRow++;
                oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
                oRng.Value2 = dr["Party"].ToString();
                oRng.Locked = true;
                oRng.ColumnWidth = 70;

                targetCell = "A" + SalesManIdRow++;
                oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCell);
                oRng.Value2 = dr["CustomerId"].ToString();
                oRng.Columns.Hidden = true;

                targetCell = "C" + SalesManIndex;
                // Unlocks the party row from column C to the last brand column, which is
                // BrandIndex1 - 1. For example, three brands leave BrandIndex1 at 70, so C7:E7 is
                // unlocked. After "AA" and "AB", BrandIndex1 is 67 with prefix 'A', which gives
                // "AB".
                if (!AlphaFlag)
                {
                    targetCellEndRow = (char)BrandIndex2 + "" + (char)(BrandIndex1 - 1) + SalesManIndex;
                }
                else
                {
                    targetCellEndRow = (char)(BrandIndex1 - 1) + "" + SalesManIndex;
                }
                oRng = (Excel.Range)oSheet.get_Range(targetCell, targetCellEndRow);
                oRng.Locked = false;

                SalesManIndex++;
            }
            // Protects the sheet so only the unlocked party-by-brand cells can be edited.
            oSheet.Protect("WeeklyPlan", true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
            lblCreateMessage.Text = "Excel Sheet Created Successfully";
        }
        catch (Exception ee)
        {
            lblCreateMessage.Text = "Error While Creating File";
            lblCreateMessage.ForeColor = Color.Red;

        }
        finally
        {
            oWB.Close(true, Server.MapPath(subPath + "\\" + fname), Type.Missing);
            oXL.Workbooks.Close();
            oXL.Quit();
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }

        string fn = subPath + "\\" + fname;
        string filename = Path.GetFileName(fn);
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Buffer = true;
        Response.AppendHeader("content-disposition", "attachment; filename=" + filename);
        Response.ContentType = "application/msexcel";
        Response.WriteFile(fn);
        Response.End();
    }

    /// <summary>
    /// Saves the upload into the template folder under its client file name, replacing any file
    /// with that name, then picks the parser from the prefix. A file that starts with neither
    /// prefix is saved but not imported.
    /// </summary>
    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        lblMessage.Text = "";
        if (lstImportMessage.Items.Count > 0)
        {
            lstImportMessage.Items.Clear();
        }
        lstImportMessage.Visible = false;
        string FileName = Path.GetFileName(FileUpload1.PostedFile.FileName);
        string FolderPath = Server.MapPath(subPath + "\\" + FileName);

        FileUpload1.PostedFile.SaveAs(FolderPath);
        if (FileName.StartsWith("Party"))
        {
            insertCustomerTarget(FolderPath);
        }
        else if (FileName.StartsWith("Brand"))
        {
            insertBrandMonthWeekProjection(FolderPath);
        }
    }

    /// <summary>
    /// Reads a filled brand template and stores each brand's four week values for the executive and
    /// month.
    /// </summary>
    public void insertBrandMonthWeekProjection(string filename)
    {
        string Month = "";
        string Year = "";
        string Executive = "";
        string Brand = "";
        string Query = "0";
        string Query2 = "";
        string mailStatus = "";
        int Monthdays = 0;
        string LogTime = "";
        // The ACE provider with HDR=NO returns every sheet row, headers included, as data. IMEX=1
        // reads mixed columns as text, so the row checks below compare strings.
        string strExcelConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filename + ";" + "Extended Properties='Excel 8.0;HDR=NO;IMEX=1';";
        OleDb.OleDbConnection connExcel = new OleDb.OleDbConnection(strExcelConn);
        // Only columns A to F are read: id, brand name and the four week values.
        OleDb.OleDbCommand cmdExcel = new OleDb.OleDbCommand("Select * from [WeeklyPlan$A:F]", connExcel);
        if (lstImportMessage.Items.Count > 0)
        {
            lstImportMessage.Items.Clear();
        }
        try
        {
            // Creat the connection object
            connExcel.Open();
            DataTable dt = new DataTable();
            OleDb.OleDbDataReader dr = cmdExcel.ExecuteReader();
            // If the TARGETDAY setting returns a value, it is used as the day of the projection
            // date. Otherwise the day is the last day of the imported month.
            string strMonthDays = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
            if (strMonthDays != "")
            {
                Monthdays = int.Parse(strMonthDays);
            }
            if (dr.HasRows)
            {
                while (dr.Read())
                {
                    // Rows are sorted by the label in column B. On the executive row, the id in A
                    // is left-padded with zeros to 15 characters. Column C, the executive name
                    // written at creation, is kept for the log line.
                    if (dr.GetValue(1).ToString() != "" && dr.GetValue(1).ToString().Contains("Executive"))
                    {
                        Executive = dr.GetValue(0).ToString();
                        Executive = Executive.PadLeft(15, '0');
                        LogTime = dr.GetValue(2).ToString();
                    }
                    else if (dr.GetValue(1).ToString() != "" && dr.GetValue(1).ToString().Contains("MonthYear"))
                    {
                        Month = dr.GetValue(0).ToString();
                        Year = dr.GetValue(2).ToString();
                        // Keeps the text after the first hyphen of C3 as the year. Month is the
                        // number from A3, so month "4" with no TARGETDAY gives a Date of
                        // "<year>-04-30".
                        Year = Year.Substring(Year.IndexOf('-') + 1);
                        if (Monthdays == 0)
                        {
                            Monthdays = DateTime.DaysInMonth(int.Parse(Year), int.Parse(Month));
                        }
                        Date = Year + "-" + Month.PadLeft(2, '0') + "-" + Monthdays;
                        Session["DateProj"] = Date;
                    }
                    else if (dr.GetValue(0).ToString() != "" && !dr.GetValue(1).ToString().Contains("BRAND"))
                    {
                        Brand = dr.GetValue(0).ToString().PadLeft(15, '0');

                        // Rows with all four week cells empty are skipped without a message.
                        if (dr.GetValue(2).ToString() != "" || dr.GetValue(3).ToString() != "" || dr.GetValue(4).ToString() != "" || dr.GetValue(5).ToString() != "")
                        {
                            // Prefixing "0" turns an empty cell into 0 and leaves "25" as 25. The
                            // row is accepted only if the four values add up to exactly 100, such
                            // as 25+25+25+25. A non-numeric cell makes Convert throw, which ends
                            // the import in the catch and leaves rows already written in place.
                            if ((Convert.ToInt32("0" + dr.GetValue(2).ToString()) + Convert.ToInt32("0" + dr.GetValue(3).ToString()) + Convert.ToInt32("0" + dr.GetValue(4).ToString()) + Convert.ToInt32("0" + dr.GetValue(5).ToString())) == 100)
                            {
                                // A count on executive, brand, year and month decides between
                                // insert and update, so importing the same sheet again overwrites
                                // the earlier values.
                                Query2 = "select count(*) from BrandMonthWeekProjection where userid ='" + SqlText(Executive) + "' and brandid='" + SqlText(Brand) + "' and year='" + SqlText(Year) + "' and month ='" + SqlText(Month) + "'";
                                Query = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Query2);
                                if (Query == "0")
                                {
                                    // The insert lists values by position: user, brand, year,
                                    // month, date, then week1 to week4. It depends on the table's
                                    // column order.
                                    Query2 = "insert into BrandMonthWeekProjection values('" + SqlText(Executive) + "','" + SqlText(Brand) + "','" + SqlText(Year) + "','" + SqlText(Month) + "','" + SqlText(Date) + "'," + Convert.ToInt32("0" + dr.GetValue(2).ToString()) + "," + Convert.ToInt32("0" + dr.GetValue(3).ToString()) + "," + Convert.ToInt32("0" + dr.GetValue(4).ToString()) + "," + Convert.ToInt32("0" + dr.GetValue(5).ToString()) + ")";
                                    genObj.ExecuteSQLStmt(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Query2);
                                }
                                else
                                {
                                    Query2 = "update BrandMonthWeekProjection set week1=" + Convert.ToInt32("0" + dr.GetValue(2).ToString()) + ",week2=" + Convert.ToInt32("0" + dr.GetValue(3).ToString()) + ",week3=" + Convert.ToInt32("0" + dr.GetValue(4).ToString()) + ",week4=" + Convert.ToInt32("0" + dr.GetValue(5).ToString()) + " where userid='" + SqlText(Executive) + "' and brandid='" + SqlText(Brand) + "' and year='" + SqlText(Year) + "' and month='" + SqlText(Month) + "'";
                                    genObj.ExecuteSQLStmt(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Query2);
                                }
                            }
                            else
                            {
                                // Rejected rows are shown in the list and written to the
                                // weekly-plan log with the session user, the current time, the
                                // executive name, the brand name and the raw week values.
                                lstImportMessage.Visible = true;
                                lstImportMessage.Items.Add("Brand:" + dr.GetValue(1).ToString() + ", Values:Week1:" + dr.GetValue(2).ToString() + ",Week2:" + dr.GetValue(3).ToString() + ",Week3:" + dr.GetValue(4).ToString() + ",Week4:" + dr.GetValue(5).ToString());
                                mailStatus = Session["UserName"] + "," + DateTime.Now.ToString() + "," + LogTime + "," + dr.GetValue(1).ToString() + "," + dr.GetValue(2).ToString() + "," + dr.GetValue(3).ToString() + "," + dr.GetValue(4).ToString() + "," + dr.GetValue(5).ToString() + ",The Sum is less than 100";
                                exp.WriteToWeeklyPlanLog(mailStatus);
                            }
                        }
                    }
                }
                // Runs only when the sheet returned rows. An empty sheet leaves lblMessage blank,
                // as the caller cleared it.
                if (lstImportMessage.Items.Count > 0)
                {
                    lblMessage.Text = "The following brands having sum less than 100";
                }
                else
                {
                    lstImportMessage.Visible = false;
                    lblMessage.Text = "File imported successfully.";
                }
            }
        }
        catch (Exception ex)
        {
            // Rows saved before the failure stay in the database; only the on-page message reports
            // the error.
            exp.WriteToLog("WeeklyPlanExcel page, import excel function", ex.Message);
            lstImportMessage.Visible = false;
            lblMessage.Text = "Error while importing file.";
        }
    }

    /// <summary>
    /// Reads a filled party template into a DataTable, then writes one customer target per
    /// non-empty party-by-brand cell.
    /// </summary>
    public void insertCustomerTarget(string filename)
    {
        string Month = "";
        string Year = "";
        string Executive = "";
        string Query = "0";
        string Brand = "0";
        string Query2;
        int Monthdays = 0;
        string strExcelConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filename + ";" + "Extended Properties='Excel 8.0;HDR=NO;IMEX=1';";
        OleDb.OleDbConnection connExcel = new OleDb.OleDbConnection(strExcelConn);
        // Reads the whole used range, because a party template can have any number of brand
        // columns.
        OleDb.OleDbCommand cmdExcel = new OleDb.OleDbCommand("Select * from [WeeklyPlan$]", connExcel);
        try
        {
            // Creat the connection object
            connExcel.Open();
            OleDb.OleDbDataReader dreader;
            DataTable dtExcelData = new DataTable();
            dreader = cmdExcel.ExecuteReader();
            string strMonthDays = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
            if (strMonthDays != "")
            {
                Monthdays = int.Parse(strMonthDays);
            }
            if (dreader.HasRows)
            {
                while (dreader.Read())
                {
                    // The Executive and MonthYear rows are handled as in
                    // insertBrandMonthWeekProjection. Both must be read before the loop after the
                    // reader, which uses Year, Month and Date.
                    if (dreader.GetValue(1).ToString() != "" && dreader.GetValue(1).ToString().Contains("Executive"))
                    {
                        Executive = dreader.GetValue(0).ToString();
                        Executive = Executive.PadLeft(15, '0');
                    }
                    else if (dreader.GetValue(1).ToString() != "" && dreader.GetValue(1).ToString().Contains("MonthYear"))
                    {
                        Month = dreader.GetValue(0).ToString();
                        Year = dreader.GetValue(2).ToString();
                        Year = Year.Substring(Year.IndexOf('-') + 1);
                        if (Monthdays == 0)
                        {
                            Monthdays = DateTime.DaysInMonth(int.Parse(Year), int.Parse(Month));
                        }
                        Date = Year + "-" + Month.PadLeft(2, '0') + "-" + Monthdays;
                        Session["DateProj"] = Date;
                    }
                    else if (dreader.GetValue(1).ToString() != "" && dreader.GetValue(1).ToString().Contains("PARTY"))
                    {
                        for (int col = 0; col < dreader.FieldCount; col++)
                        {
                            DataColumn datacolumn = new DataColumn(dreader.GetValue(col).ToString(), typeof(string));
                            dtExcelData.Columns.Add(datacolumn);
                        }
                    }
                    else if (dreader.GetValue(1).ToString() == "" && dreader.GetValue(0).ToString().Contains("BrandId"))
                    {
                        DataRow datarow = dtExcelData.NewRow();
                        for (int row = 0; row < dreader.FieldCount; row++)
                        {
                            datarow[row] = dreader.GetValue(row).ToString();
                        }
                        dtExcelData.Rows.Add(datarow);

                    }
                    else if (dreader.GetValue(0).ToString() != "" && !dreader.GetValue(1).ToString().Contains("PARTY"))
                    {
                        DataRow datarow = dtExcelData.NewRow();
                        for (int row = 0; row < dreader.FieldCount; row++)
                        {
                            datarow[row] = dreader.GetValue(row).ToString();
                        }
                        dtExcelData.Rows.Add(datarow);
                    }
                }
            }

            // Row 0 holds the brand ids, so data starts at row 1. Columns 0 and 1 hold the
            // customer id and party text, so quantities start at column 2.
            for (int row = 1; row < dtExcelData.Rows.Count; row++)
            {
                for (int col = 2; col < dtExcelData.Columns.Count; col++)
                {
                    if (dtExcelData.Rows[row][col].ToString() != "")
                    {
                        // Customer id comes from column 0 of the row and brand id from row 0 of
                        // the column, both padded with zeros to 15 characters. Only targets with
                        // targettype '3' for this year and month are matched.
                        Query2 = "select count(*) from customertarget where customerid='" + SqlText(dtExcelData.Rows[row][0].ToString().PadLeft(15, '0')) + "' and brandid='" + SqlText(dtExcelData.Rows[0][col].ToString().PadLeft(15, '0')) + "' and year ='" + SqlText(Year) + "' and month = '" + SqlText(Month) + "' and targettype='3'";
                        Query = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Query2);
                        // If the count query returns nothing, the cell is skipped.
                        if (Query != "")
                        {
                            // The first item id found for the brand is stored with a new target
                            // row.
                            Query2 = "select top 1 itemid from pitem where brandid ='" + SqlText(dtExcelData.Rows[0][col].ToString().PadLeft(15, '0')) + "'";
                            Brand = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Query2);
                            // An existing target gets only its quantity updated. A new one is
                            // inserted by position: customer, brand, year, month, quantity, date,
                            // item, type '3'.
                            if (int.Parse(Query) > 0)
                            {
                                Query2 = "update customertarget set quantity ='" + SqlText(dtExcelData.Rows[row][col].ToString()) + "' where customerid='" + SqlText(dtExcelData.Rows[row][0].ToString().PadLeft(15, '0')) + "' and brandid='" + SqlText(dtExcelData.Rows[0][col].ToString().PadLeft(15, '0')) + "' and year ='" + SqlText(Year) + "' and month = '" + SqlText(Month) + "' and targettype='3'";
                                genObj.ExecuteSQLStmt(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Query2);
                            }
                            else
                            {
                                Query2 = "insert into customertarget values('" + SqlText(dtExcelData.Rows[row][0].ToString().PadLeft(15, '0')) + "','" + SqlText(dtExcelData.Rows[0][col].ToString().PadLeft(15, '0')) + "','" + SqlText(Year) + "','" + SqlText(Month) + "','" + SqlText(dtExcelData.Rows[row][col].ToString()) + "','" + SqlText(Date) + "','" + SqlText(Brand) + "','3')";
                                genObj.ExecuteSQLStmt(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Query2);
                            }
                        }
                    }
                }
            }
            // Shown once the loop ends, including when the sheet held no party rows.
            lblMessage.Text = "File imported successfully.";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorProductContributionExcel page, import excel function", ex.Message);
            lblMessage.Text = "Error while importing file.";
        }
    }

}

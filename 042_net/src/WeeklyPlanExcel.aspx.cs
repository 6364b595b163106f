/*
 * Builds Excel weekly-plan templates for one executive and month, streams them to the browser, and
 * imports filled-in copies back into the database. The two create handlers drive Excel through
 * interop to write a sheet named "WeeklyPlan", save it under the WeeklyPlanExcel folder and send
 * it as a download. The import handler saves the uploaded file to the same folder and picks an
 * import method by the file name's "Party" or "Brand" prefix, which the create handlers put there.
 * Each import method reads the sheet back over OLE DB. It finds the rows marked "Executive" and
 * "MonthYear" in column B, then upserts the week percentages into BrandMonthWeekProjection or the
 * party-by-brand quantities into customertarget. Page_Load fills the executive, year and month
 * drop-downs that every handler reads.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Reflection;
using Excel = Microsoft.Office.Interop.Excel;
using System.Drawing;
using System.Net.Mail;
using System.Net.Mime;
using System.IO.Compression;
using System.Web.Profile;
using System.Web.Routing;
using System.Web.Services;
using System.Web.UI.DataVisualization.Charting;
using System.Web.DynamicData;
using System.Web.ApplicationServices;
using ASP;
using CrystalDecisions.Web;
using CrystalDecisions.Windows;
using CrystalDecisions.CrystalReports;
using CrystalDecisions.Shared;
using CrystalDecisions.Reporting;
using OleDbExcel;

public partial class WeeklyPlanExcel : System.Web.UI.Page
{
    /// <summary>
    /// Two separate GenClass instances are used: Page_Load takes label captions from objGen, and
    /// every query and statement goes through genObj.
    /// </summary>
    GenClass genObj = new GenClass();
    Export exp = new Export();
    GenClass objGen = new GenClass();
    /// <summary>
    /// strQuery is reused for each SQL statement a handler builds. strConn is set in Page_Load on
    /// every request, postbacks included, so it is filled before any click handler runs.
    /// </summary>
    string strQuery = "";
    string strConn = "";
    string strLoginId = "";
    /// <summary>
    /// ODBC connection built from the ConnectionString app setting; the create handlers close it in
    /// their finally blocks only if its state is Open.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    String fileName = "";
    /// <summary>
    /// Folder under the application root where generated workbooks are saved and uploaded files are
    /// stored before import.
    /// </summary>
    string subPath = "WeeklyPlanExcel";
    string Query;
    DirectoryInfo dir;
    /// <summary>
    /// Target date text ("year-MM-day") built by the import methods from the MonthYear row; it is
    /// used in their insert statements and also put in Session["DateProj"].
    /// </summary>
    string Date = "";

    /// <summary>
    /// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
    /// becomes O''Neil; null becomes an empty string.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }
    
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // The login id comes from session state; if it is missing, the cast yields null and
            // SqlText turns it into an empty string in the executive query.
            strLoginId = (string)(Session["LoginId"]);
            strConn = ConfigurationManager.AppSettings["ConnectionString"];

            // Captions and lists are filled only on the first request; on postback the drop-downs
            // keep their view-state selections, which the click handlers read.
            if (!(Page.IsPostBack))
            {
                lblDistributor.Text = objGen.getLabelName("SALESMAN");
                // Drops the last character of the configured label, so a label of "Brands" gives
                // the caption "Create Brand Excel". An empty label makes Substring throw, and the
                // catch below logs it.
                btnCreateBrandExcel.Text = "Create " + objGen.getLabelName("BRAND").Substring(0, objGen.getLabelName("BRAND").Length - 1) + " Excel";
                btnCreatePartyExcel.Text = "Create " + objGen.getLabelName("PARTY").Substring(0, objGen.getLabelName("PARTY").Length - 1) + " Excel";
                // Lists only users of Type '2' whose ids are returned by fnGetUserChildren for the
                // logged-in user; the id becomes the drop-down value that is written into cell A2.
                Query ="select usermaster.name, usermaster.id from usermaster where usermaster.Type='2' and usermaster.id in (select usercode from fnGetUserChildren('" + SqlText(strLoginId) + "'))  order by Name";
                ddlExecutive.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlExecutive.DataTextField = "Name";
                ddlExecutive.DataValueField = "Id";
                ddlExecutive.DataBind();

                Query = "select distinct Year from pdate order by Year";
                ddlFinacialYear.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlFinacialYear.DataTextField = "Year";
                ddlFinacialYear.DataValueField = "Year";
                ddlFinacialYear.DataBind();

                // The value is the month number and the text is the month name. The create
                // handlers write the number into A3, and the import methods parse that cell back
                // with int.Parse.
                Query = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                ddlMonthName.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlMonthName.DataTextField = "monthname";
                ddlMonthName.DataValueField = "month";
                ddlMonthName.DataBind();
                
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorProductContributionExcel page, In page load", ex.Message);
        }
    }

    /// <summary>
    /// Builds the brand template in which each brand row gets four week cells (C to F), saves it to
    /// the server folder and streams it to the user. On any failure the workbook is closed unsaved
    /// and only an error message is shown.
    /// </summary>
    protected void btnCreateBrandExcel_click(object sender, EventArgs e)
    {
        // Starts a separate Excel instance for this request; the finally block closes the workbook
        // and quits it whether or not the sheet was built.
        Excel.Application oXL = new Excel.ApplicationClass();
        oXL.SheetsInNewWorkbook = 1;
        Excel.Workbook oWB = (Excel.Workbook)(oXL.Workbooks.Add(Missing.Value));
        Excel.Worksheet oSheet = null;
        Excel.Range range = null;
        string stringValue = ""; string cellColumn = ""; string cellColumn2 = "";
        OdbcDataReader rs;
        // All three row counters start at 6, the first row under the header row 5, and each
        // advances once per brand, so the name, id and input cells of a brand share a row.
        int availablerow = 6; int availablerow1 = 6; int availablerow2 = 6;
        bool created = true;
        // The "Brand" prefix is what btnImportExcel_click matches to route an upload to
        // insertBrandMonthWeekProjection.
        string ExcelName = "Brand_WeeklyPlanExcel_" + ddlExecutive.SelectedItem.Text + "_" + ddlMonthName.SelectedItem.Text + "_" + ddlFinacialYear.SelectedItem.Text + ".xls";
     
       
       
        try
        {
            bool exists = Directory.Exists(Server.MapPath(subPath));
            if (!exists)
            {
                Directory.CreateDirectory(Server.MapPath(subPath));
            }

            // The path is given with a trailing separator, so DirectoryInfo's string form ends in
            // "\" and dir + fileName below forms a full file path.
            dir = new DirectoryInfo(Server.MapPath(subPath + "\\"));

            // Deletes an earlier file with the same name before Excel saves the new workbook to
            // that path.
            foreach (FileInfo file in dir.GetFiles("*.*"))
            {


                fileName = file.Name;
                if (fileName.ToString() == ExcelName.ToString())
                {
                    File.Delete(dir + fileName);
                }
            }

            // oSheet is still null at this point, so the active sheet is used; the workbook was
            // created with one sheet.
            if (oSheet != null)
            {
                oSheet = (Excel.Worksheet)oWB.Worksheets.Add(System.Reflection.Missing.Value, oSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            }
            else
            {
                oSheet = (Excel.Worksheet)oWB.ActiveSheet;
            }
          
            // The import methods query the sheet by this exact name ([WeeklyPlan$...]), so
            // renaming it breaks import.
            oSheet.Name = "WeeklyPlan";

            // Row 2 carries the executive id in A, the marker "Executive" in B and the display
            // name in C. The import methods find this row by the marker and take the id from the
            // first column.
            stringValue = "A2";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = ddlExecutive.SelectedValue.ToString();
            range.Font.Bold = true;
            range.Locked = true;
            stringValue = "B2";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = "Executive";
            range.Font.Bold = true;
            range.ColumnWidth = 30;
            range.Locked = true;
            stringValue = "C2";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = ddlExecutive.SelectedItem.Text;
            range.Font.Bold = true;
            range.ColumnWidth = 15;
            range.Locked = true;

            stringValue = "A3";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = ddlMonthName.SelectedValue.ToString();
            range.Font.Bold = true;
            range.Locked = true;
            stringValue = "B3";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = "MonthYear";
            range.Font.Bold = true;
            range.Locked = true;
            stringValue = "C3";
            range = oSheet.get_Range(stringValue, stringValue);
            // The leading apostrophe makes Excel store the month-year as text rather than a date,
            // so the import can take the year as the part after the dash.
            range.Value2 ="'" +ddlMonthName.SelectedItem.Text + "-" + ddlFinacialYear.SelectedItem.Text;
            range.Font.Bold = true;
            range.Locked = true;

            // Header row 5: the "BRAND" text in B5 is what lets the brand import skip this row
            // even though A5 is not empty.
            stringValue = "A5";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = "BRANDId";
            range.Font.Bold = true;
            range.Locked = true;

            stringValue = "B5";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = "BRAND";
            range.Font.Bold = true;
            range.Locked = true;
            stringValue = "C5";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = "WEEK 1";
            range.Font.Bold = true;
            // Whole-number validation from 1 to 20000 is applied to the entire column, so it also
            // covers the input cells in each brand row below.
            range.EntireColumn.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 20000);
            range.ColumnWidth = 15;
            range.Locked = true;
            stringValue = "D5";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = "WEEK 2";
            range.Font.Bold = true;
            range.EntireColumn.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 20000);
            range.ColumnWidth = 15;
            range.Locked = true;
            stringValue = "E5";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = "WEEK 3";
            range.Font.Bold = true;
            range.EntireColumn.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 20000);
            range.ColumnWidth = 15;
            range.Locked = true;
            stringValue = "F5";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = "WEEK 4";
            range.Font.Bold = true;
            range.EntireColumn.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 20000);
            range.ColumnWidth = 15;
            range.Locked = true;

            
            // Brands are those with items in any division returned by fnGetCustomersOfUser for the
            // selected executive, sorted by their sequence column.
            strQuery = "select distinct BrandId, Brand, BRANDSEQUENCE from PItem " +
                        "where DivisionId in (select DivisionId from fnGetCustomersOfUser('" + SqlText(ddlExecutive.SelectedValue.ToString()) + "')) "                      
                        + " order by BRANDSEQUENCE";
           
            rs = genObj.SearchRecord(strConn, strQuery);
            while (rs.Read())
            {
                // Post-increment writes to the current row and then moves the counter to the next
                // one, e.g. the first brand goes to B6 and the counter becomes 7.
                stringValue = "B" + availablerow++;
                range = oSheet.get_Range(stringValue, stringValue);
                range.Value2 = rs["Brand"].ToString();
                range.Locked = true;
                range.ColumnWidth = 45;

                cellColumn = "A" + availablerow1++;
                range = oSheet.get_Range(cellColumn, cellColumn);
                range.Value2 = rs["BrandId"].ToString();
                // Hides column A, which holds the brand ids that the import reads from the first
                // column.
                range.Columns.Hidden = true;

                // Unlocks C to F of this row only; after Protect, these are the only cells the
                // user can edit.
                cellColumn = "C" + availablerow2;
                cellColumn2 = "F" + availablerow2;
                range = oSheet.get_Range(cellColumn, cellColumn2);
                range.Locked = false;
                availablerow2++;
               
            }

            // Protects the sheet with a password so that all cells except the unlocked week cells
            // are read-only.
            oSheet.Protect("WeeklyPlan", true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
            lblCreateMessage.Text = "Excel Sheet Created Successfully";
        }

        catch (Exception ex)
        {
            // Clearing created makes the finally block close the workbook without saving and stops
            // the code below from sending a download.
            created = false;
            exp.WriteToLog("WeeklyPlanExcel page, create brand excel", ex.Message);
            lblCreateMessage.Text = "Error While Creating File";
            lblCreateMessage.ForeColor = System.Drawing.Color.Red;
        }

        finally
        {
            // The first argument says whether to save; when true, the workbook is saved to the
            // server path given here before it is closed.
            oWB.Close(created, Server.MapPath(subPath + "\\" + ExcelName), Type.Missing);
            oXL.Workbooks.Close();
            oXL.Quit();
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
        if (!created)
        {
            return;
        }
        // The relative path and bare file name are used to send the saved workbook as an
        // attachment download.
        string filetoupload2 = subPath + "\\" + ExcelName;
        string strFilename2 = System.IO.Path.GetFileName(filetoupload2);
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Buffer = true;
        Response.AppendHeader("content-disposition", "attachment; filename=" + strFilename2);
        Response.ContentType = "application/msexcel";
        Response.WriteFile(filetoupload2);

        // Response.End ends the request after the file is written, so nothing of the page is
        // rendered after it.
        Response.End();
    }

    /// <summary>
    /// Builds the party template. Row 5 holds brand aliases across the columns from C, a hidden row
    /// 6 holds their brand ids, and each party from row 7 has one unlocked quantity cell per brand
    /// column. It is saved and downloaded the same way as the brand template.
    /// </summary>
    protected void btnCreatePartyExcel_click(object sender, EventArgs e)
    {
        Excel.Application oXL = new Excel.ApplicationClass();
        oXL.SheetsInNewWorkbook = 1;
        Excel.Workbook oWB = (Excel.Workbook)(oXL.Workbooks.Add(Missing.Value));
        Excel.Worksheet oSheet = null;
        Excel.Range range = null;
        string stringValue = ""; string cellColumn = ""; string cellColumn2 = "";
        OdbcDataReader rs;
        // Party rows start at 7 because rows 5 and 6 hold the brand headers; availablerow3
        // switches between 5 and 6 for each brand column.
        int availablerow = 7; int availablerow1 = 7; int availablerow2 =7;int availablerow3=5;
        bool created = true;
        // Column letters are built from character codes: 67 is 'C', and 65 to 90 cover 'A' to 'Z'.
        // asciiValue3 holds the first letter once names grow to two letters, and asciiValue2
        // tracks the next single-letter column.
        int asciiValue = 67; int asciiValue2 = 67;int asciiValue3=0;
        // Stays true while brand columns fit in C to Z and becomes false the first time a brand
        // needs a two-letter column.
        bool checkCol = true;
        string ExcelName = "Party_WeeklyPlanExcel_" + ddlExecutive.SelectedItem.Text + "_" + ddlMonthName.SelectedItem.Text + "_" + ddlFinacialYear.SelectedItem.Text + ".xls";


        try
        {
            bool exists = Directory.Exists(Server.MapPath(subPath));
            if (!exists)
            {
                Directory.CreateDirectory(Server.MapPath(subPath));
            }

            dir = new DirectoryInfo(Server.MapPath(subPath + "\\"));

            foreach (FileInfo file in dir.GetFiles("*.*"))
            {
                fileName = file.Name;
                if (fileName.ToString() == ExcelName.ToString())
                {
                    File.Delete(dir + fileName);
                }
            }

            if (oSheet != null)
            {
                oSheet = (Excel.Worksheet)oWB.Worksheets.Add(System.Reflection.Missing.Value, oSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            }
            else
            {
                oSheet = (Excel.Worksheet)oWB.ActiveSheet;
            }

            oSheet.Name = "WeeklyPlan";

            stringValue = "A2";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = ddlExecutive.SelectedValue.ToString();
            range.Font.Bold = true;
            range.Locked = true;
            stringValue = "B2";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = "Executive";
            range.Font.Bold = true;
            range.ColumnWidth = 30;
            range.Locked = true;
            stringValue = "C2";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = ddlExecutive.SelectedItem.Text;
            range.Font.Bold = true;
            range.ColumnWidth = 15;
            range.Locked = true;

            stringValue = "A3";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = ddlMonthName.SelectedValue.ToString();
            range.Font.Bold = true;
            range.Locked = true;
            stringValue = "B3";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = "MonthYear";
            range.Font.Bold = true;
            range.Locked = true;
            stringValue = "C3";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = "'"+ddlMonthName.SelectedItem.Text + "-" + ddlFinacialYear.SelectedItem.Text;
            range.Font.Bold = true;
            range.Locked = true;

            // A6 sits in the hidden id row; its text "BrandId" with an empty B cell is how
            // insertCustomerTarget recognizes the brand-id row.
            stringValue = "A6";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = "BrandId";
            range.Font.Bold = true;
            range.Locked = true;

            // The "PARTY" text in column B marks row 5 for the import, which takes its cells as
            // column names.
            stringValue = "B5";
            range = oSheet.get_Range(stringValue, stringValue);
            range.Value2 = "PARTY";
            range.Font.Bold = true;
            range.Locked = true;

            // Brand columns come from the same division filter as the brand template but show
            // BrandAlias, ordered by its own sequence column.
            strQuery = "select distinct BrandId, BrandAlias, BRANDALIASSEQUENCE from PItem " +
                      "where DivisionId in (select DivisionId from fnGetCustomersOfUser('" + SqlText(ddlExecutive.SelectedValue.ToString()) + "')) "                      
                      + " order by BRANDALIASSEQUENCE";
            rs = genObj.SearchRecord(strConn, strQuery);
            while (rs.Read())
            {
                // Single-letter columns: the first 24 brands fill C through Z, with the alias in
                // row 5 and the id in row 6 of the same column.
                if (asciiValue <= 90 && checkCol != false)
                 {
                    availablerow3 = 5;
                    stringValue = ((char)asciiValue).ToString() + availablerow3.ToString();
                    range = oSheet.get_Range(stringValue, stringValue);
                    range.Value2 = rs["BrandAlias"].ToString();
                    range.Locked = true;
                    // Whole-number validation from 1 to 20000 is applied to the brand's whole
                    // column, so it covers every party row under it.
                    range.EntireColumn.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 20000);

                    availablerow3++;
                    cellColumn = ((char)asciiValue).ToString() + availablerow3.ToString();
                    range = oSheet.get_Range(cellColumn, cellColumn);
                    range.Value2 = rs["BrandId"].ToString();
                    range.Locked = true; 
                    range.ColumnWidth = 15;
                    // Hides row 6, which holds the brand ids; hiding it once is enough for the
                    // two-letter columns that follow.
                    range.EntireRow.Hidden = true;
                    asciiValue++;
                    asciiValue2++;
                 }
               
                else
                {
                     // Two-letter columns: the 25th brand arrives with asciiValue at 91, which
                     // resets it to 'A' and sets the first letter to 'A', giving AA, then AB and
                     // so on.
                     checkCol = false;
                    if (asciiValue == 91)
                    {
                        asciiValue = 65;
                        asciiValue3 = 65;
                    }
                    if (asciiValue <= 90)
                    {
                        availablerow3 = 5;
                        cellColumn = ((char)asciiValue3).ToString() + ((char)asciiValue).ToString() + availablerow3.ToString();
                        range = oSheet.get_Range(cellColumn, cellColumn);
                        range.Value2 = rs["BrandAlias"].ToString();
                        range.Locked = true;
                        range.EntireColumn.Validation.Add(Excel.XlDVType.xlValidateWholeNumber, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween, 1, 20000);

                        availablerow3++;
                        cellColumn2 = ((char)asciiValue3).ToString() + ((char)asciiValue).ToString() + availablerow3.ToString();
                        range = oSheet.get_Range(cellColumn2, cellColumn2);
                        range.Value2 = rs["BrandId"].ToString();
                        range.Locked = true; 
                        range.ColumnWidth = 15;
                        asciiValue++;
                        asciiValue2++;
                        // After AZ is written, the second letter wraps to 'A' and the first moves
                        // to 'B', so the next brand goes to BA.
                        if (asciiValue == 91)
                        {
                            asciiValue = 65;
                            asciiValue3++;
                        }
                    }
                }                
            }
            // Each party label joins Party, Area and LICENCETYPE with commas, for customers
            // returned by fnGetCustomersOfUser for the executive.
            strQuery = "select distinct CustomerId, Party + ',' + Area + ',' + LICENCETYPE as Party  from PCustomer " +
                       " where CustomerId in (select CustomerId from fnGetCustomersOfUser('" + SqlText(ddlExecutive.SelectedValue.ToString()) + "')) "
                       + " order by Party";
            rs = genObj.SearchRecord(strConn, strQuery);
            while (rs.Read())
            {
                stringValue = "B" + availablerow++;
                range = oSheet.get_Range(stringValue, stringValue);
                range.Value2 = rs["Party"].ToString();
                range.Locked = true;
                range.ColumnWidth = 70;

                cellColumn = "A" + availablerow1++;
                range = oSheet.get_Range(cellColumn, cellColumn);
                range.Value2 = rs["CustomerId"].ToString();
                range.Columns.Hidden = true;

                // The editable range of each party row starts at column C, the first brand column.
                cellColumn = 'C' + availablerow2.ToString();
                // The end column is the last brand column written. In the two-letter case
                // asciiValue already points one past it: after AC it is 'D', giving AC. If it has
                // just wrapped to 'A', the previous first letter plus Z is used, giving AZ.
                if (!checkCol)
                {
                    if (asciiValue == 65)
                    {
                        cellColumn2 = ((char)(asciiValue3 - 1)).ToString() + "Z" + availablerow2.ToString();
                    }
                    else
                    {
                        cellColumn2 = ((char)asciiValue3).ToString() + ((char)(asciiValue-1)).ToString() + availablerow2.ToString();
                    }
                }
                else
                {
                    // With single letters only, asciiValue2 is one past the last column, e.g. 10
                    // brands leave it at 77 ('M'), so the end column is 'L'.
                    cellColumn2 = ((char)(asciiValue2-1)).ToString() + availablerow2.ToString();
                }
                range = oSheet.get_Range(cellColumn, cellColumn2);
                range.Locked = false;               
                availablerow2++;
            }
            // Protects the sheet with a password so that only the unlocked party-by-brand cells
            // are editable.
            oSheet.Protect("WeeklyPlan", true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
            lblCreateMessage.Text = "Excel Sheet Created Successfully";
        }

        catch (Exception ex)
        {
            created = false;
            exp.WriteToLog("WeeklyPlanExcel page, create party excel", ex.Message);
            lblCreateMessage.Text = "Error While Creating File";
            lblCreateMessage.ForeColor = System.Drawing.Color.Red;
        }

        finally
        {
            oWB.Close(created, Server.MapPath(subPath+ "\\" + ExcelName), Type.Missing);
            oXL.Workbooks.Close();
            oXL.Quit();
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
        if (!created)
        {
            return;
        }
        string filetoupload2 = subPath + "\\" + ExcelName;
        string strFilename2 = System.IO.Path.GetFileName(filetoupload2);
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Buffer = true;
        Response.AppendHeader("content-disposition", "attachment; filename=" + strFilename2);
        Response.ContentType = "application/msexcel";
        Response.WriteFile(filetoupload2);

        Response.End();
    }

    /// <summary>
    /// Reads a filled brand template and writes each brand's four week values to
    /// BrandMonthWeekProjection. A row is written only when its weeks add up to exactly 100; other
    /// rows are listed on the page and logged.
    /// </summary>
    public void insertBrandMonthWeekProjection(string filename)
    {
        string strExColID = ""; string year = ""; string month = "";
        string brandid = ""; string count = "0";
        string strUserName = "";
        string strErrorRecord = ""; int daysofmonth = 0;
        // HDR=NO returns the header and marker rows as data, so the code finds them by their text.
        // IMEX=1 has the driver read mixed-type columns as text.
        string ConStr = Export.ExcelConnectionString("Microsoft.ACE.OLEDB.12.0", filename, "Excel 8.0;HDR=NO;IMEX=1");
        OleDbConnection OleCon = new OleDbConnection(ConStr);
        // Only columns A to F are read, so index 0 is the id column, 1 the brand name, and 2 to 5
        // weeks 1 to 4.
        OleDbCommand oledbcmd = new OleDbCommand("Select * from [WeeklyPlan$A:F]", OleCon);

        if (lstImportMessage.Items.Count > 0)
            lstImportMessage.Items.Clear();
        
        try
        {
            OleCon.Open();
            OleDbDataReader dr;

            DataTable dt = new DataTable();
            dr = oledbcmd.ExecuteReader();

            // A non-empty TARGETDAY setting fixes the day used in Date; without it, the number of
            // days in the sheet's month is used.
            string strTday = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
            if (strTday != "")
            {
                daysofmonth = int.Parse(strTday);
            }


            if (dr.HasRows)
            {
                while (dr.Read())
                {
                    string abc = dr.GetValue(1).ToString();

                    // The executive and MonthYear rows come before the brand rows in the sheet, so
                    // strExColID, year, month and Date are set before any brand row is written.
                    if (dr.GetValue(1).ToString() != "" && dr.GetValue(1).ToString().Contains("Executive"))
                    {
                        strExColID = dr.GetValue(0).ToString();
                        // Ids are left-padded with zeros to 15 characters, e.g. "42" becomes
                        // "000000000000042".
                        strExColID = strExColID.PadLeft(15, '0');
                        strUserName = dr.GetValue(2).ToString();
                    }

                    else if (dr.GetValue(1).ToString() != "" && dr.GetValue(1).ToString().Contains("MonthYear"))
                    {
                        month = dr.GetValue(0).ToString();
                        year = dr.GetValue(2).ToString();
                        // Keeps the text after the first dash of C3, i.e. the year selected when
                        // the template was made.
                        year = year.Substring(year.IndexOf("-") + 1);
                        if (daysofmonth == 0)
                        {
                            daysofmonth = DateTime.DaysInMonth(int.Parse(year), int.Parse(month));
                          
                        }

                        
                        // Builds "year-MM-day" with a two-digit month, e.g. month "3" with 31 days
                        // gives year + "-03-31".
                        Date = year + "-" + month.PadLeft(2,'0') + "-" + daysofmonth;
                        Session["DateProj"] = Date;
                    }
                    else if (dr.GetValue(0).ToString() != "" && !dr.GetValue(1).ToString().Contains("BRAND"))
                    {
                        brandid = dr.GetValue(0).ToString().PadLeft(15, '0');
                        // Rows with all four week cells blank are skipped without a message.
                        if (dr.GetValue(2).ToString() != "" || dr.GetValue(3).ToString() != "" || dr.GetValue(4).ToString() != "" || dr.GetValue(5).ToString() != "")
                        {
                            // Prefixing "0" turns a blank cell into 0 and leaves numbers unchanged
                            // ("25" becomes "025", i.e. 25). Only an exact total of 100 passes,
                            // e.g. 40+30+20+10. Non-numeric text throws, which ends the import in
                            // the catch with earlier rows already saved.
                            if (Convert.ToInt32("0" + dr.GetValue(2).ToString()) + Convert.ToInt32("0" + dr.GetValue(3).ToString()) + Convert.ToInt32("0" + dr.GetValue(4).ToString()) + Convert.ToInt32("0" + dr.GetValue(5).ToString()) == 100)
                            {
                                // Upserts on the key userid, brandid, year and month: a count of
                                // "0" inserts a new row, otherwise the four week values are
                                // updated.
                                strQuery = "select count(*) from BrandMonthWeekProjection where userid ='" + SqlText(strExColID) + "' and brandid='" + SqlText(brandid) + "' and year='" + SqlText(year) + "' and month ='" + SqlText(month) + "'";
                                count = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                if (count == "0")
                                {
                                    strQuery = "insert into BrandMonthWeekProjection values('" + SqlText(strExColID) + "','" + SqlText(brandid) + "','" + SqlText(year) + "','" + SqlText(month) + "','" + SqlText(Date) + "'," +
                                          Convert.ToInt32("0" + dr.GetValue(2).ToString()) + "," + Convert.ToInt32("0" + dr.GetValue(3).ToString()) + "," + Convert.ToInt32("0" + dr.GetValue(4).ToString()) + "," + Convert.ToInt32("0" + dr.GetValue(5).ToString()) + ")";
                                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                }
                                else
                                {
                                    strQuery = "update BrandMonthWeekProjection set week1=" + Convert.ToInt32("0" + dr.GetValue(2).ToString()) + ",week2=" + Convert.ToInt32("0" + dr.GetValue(3).ToString()) +
                                        ",week3=" + Convert.ToInt32("0" + dr.GetValue(4).ToString()) + ",week4=" + Convert.ToInt32("0" + dr.GetValue(5).ToString()) + " where userid='" + SqlText(strExColID) + "' and brandid='" + SqlText(brandid) + "' and year='" + SqlText(year) + "' and month='" + SqlText(month) + "'";
                                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                }
                            }
                            else
                            {
                                // Rows whose total is not 100 are shown in the list and appended
                                // to the weekly plan log with the uploader, time, executive name
                                // and cell values.
                                lstImportMessage.Visible = true;
                                lstImportMessage.Items.Add("Brand:" + dr.GetValue(1).ToString() + ", Values:Week1:" + dr.GetValue(2).ToString() + ",Week2:" + dr.GetValue(3).ToString() + ",Week3:" + dr.GetValue(4).ToString() + ",Week4:" + dr.GetValue(5).ToString());
                                strErrorRecord = Session["UserName"] + "," + DateTime.Now + "," + strUserName + "," + dr.GetValue(1).ToString() + "," + dr.GetValue(2).ToString() + "," + dr.GetValue(3).ToString() + "," + dr.GetValue(4).ToString() + "," + dr.GetValue(5).ToString() + ",The Sum is less than 100";
                                exp.WriteToWeeklyPlanLog(strErrorRecord);
                            }
                        }
                    }
                }
                // A non-empty list means at least one brand was rejected; rows that passed have
                // already been saved.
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
            // On any exception the list is hidden, the error is logged, and any statements already
            // run stay in the database.
            exp.WriteToLog("WeeklyPlanExcel page, import excel function", ex.Message);
            lstImportMessage.Visible = false;
            lblMessage.Text = "Error while importing file.";
        }
        finally
        {
            OleCon.Close();
        }
    }

    /// <summary>
    /// Reads a filled party template into a DataTable and upserts each non-empty party-by-brand
    /// cell into customertarget with targettype '3'. Row 0 of the table holds the brand ids and
    /// each later row is one party.
    /// </summary>
    public void insertCustomerTarget(string filename)
    {
        string strExColID = ""; string year = ""; string month = "";
        string count = "0",picklistno="";
        int daysofmonth=0;
        string ConStr = Export.ExcelConnectionString("Microsoft.ACE.OLEDB.12.0", filename, "Excel 8.0;HDR=NO;IMEX=1");
        OleDbConnection OleCon = new OleDbConnection(ConStr);
        // The whole sheet is read because the number of brand columns varies; HDR=NO returns
        // header rows as data.
        OleDbCommand oledbcmd = new OleDbCommand("Select * from [WeeklyPlan$]", OleCon);

        try
        {
            OleCon.Open();
            OleDbDataReader dr;

            DataTable dt = new DataTable();

            dr = oledbcmd.ExecuteReader();

            string strTday = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
            if (strTday != "")
            {
                daysofmonth = int.Parse(strTday);
            }

            if (dr.HasRows)
            {
                while (dr.Read())
                {
                    string abc = dr.GetValue(1).ToString();
                    
                    if (dr.GetValue(1).ToString() != "" && dr.GetValue(1).ToString().Contains("Executive"))
                    {
                        strExColID = dr.GetValue(0).ToString();
                        strExColID = strExColID.PadLeft(15, '0');                       
                    }
                   
                    else if (dr.GetValue(1).ToString() != "" && dr.GetValue(1).ToString().Contains("MonthYear"))
                    {
                        month = dr.GetValue(0).ToString();
                        year = dr.GetValue(2).ToString();
                        year = year.Substring(year.IndexOf("-") + 1);
                        
                        if (daysofmonth == 0)
                        {
                             daysofmonth=DateTime.DaysInMonth(int.Parse(year), int.Parse(month));
                        }
                        Date = year + "-" + month.PadLeft(2,'0') + "-" + daysofmonth;
                        Session["DateProj"] = Date;
                    }
                    else if (dr.GetValue(1).ToString() != "" && dr.GetValue(1).ToString().Contains("PARTY"))
                    {
                        for (int i = 0; i < dr.FieldCount; i++)
                        {
                            DataColumn column = new DataColumn(dr.GetValue(i).ToString(), typeof(string));
                            dt.Columns.Add(column);                           
                        }
                    }
                    else if (dr.GetValue(1).ToString() =="" && dr.GetValue(0).ToString().Contains("BrandId"))
                    {                                                
                        DataRow row = dt.NewRow();
                        for (int i = 0; i < dr.FieldCount; i++)
                        {
                            row[i] = dr.GetValue(i).ToString();
                        }                        
                        dt.Rows.Add(row);
                    }
                    else if (dr.GetValue(0).ToString() != "" && !dr.GetValue(1).ToString().Contains("PARTY"))
                    {
                        DataRow row = dt.NewRow();
                       
                        for (int i = 0; i < dr.FieldCount; i++)
                        {
                            row[i] = dr.GetValue(i).ToString();
                        }
                        dt.Rows.Add(row);
                    }
                   
                    
                }                
            }
            // i starts at 1 to skip the brand-id row, and j starts at 2 to skip the id and
            // party-name columns, so each pass visits one quantity cell.
            for (int i = 1; i < dt.Rows.Count; i++)
            { 
                for (int j = 2; j < dt.Columns.Count; j++)
                {
                    if (dt.Rows[i][j].ToString() != "")
                    {
                        // Both the customer id (column 0 of the party row) and the brand id (row 0
                        // of the column) are padded to 15 characters, as in the template ids.
                        strQuery = "select count(*) from customertarget where customerid='" + SqlText(dt.Rows[i][0].ToString().PadLeft(15,'0')) + "' and brandid='" + SqlText(dt.Rows[0][j].ToString().PadLeft(15, '0')) + "' and year ='" + SqlText(year) + "' and month = '" + SqlText(month)
                            + "' and targettype='3'";
                        count = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        // An empty count result skips the cell without writing anything.
                        if (count != "")
                        {

                            // The first item id found for the brand is stored with a newly
                            // inserted target row.
                            strQuery = "select top 1 itemid from pitem where brandid ='" + SqlText(dt.Rows[0][j].ToString().PadLeft(15, '0')) + "'";
                            picklistno = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                                       
                                // An existing row for this customer, brand, year, month and target
                                // type '3' gets its quantity replaced; otherwise a new row is
                                // inserted with Date and the item id.
                                if (int.Parse(count) > 0)
                                {
                                    strQuery = "update customertarget set quantity ='" + SqlText(dt.Rows[i][j].ToString()) + "' where customerid='" + SqlText(dt.Rows[i][0].ToString().PadLeft(15,'0')) + "' and brandid='" + SqlText(dt.Rows[0][j].ToString().PadLeft(15, '0')) + "' and year ='" + SqlText(year) + "' and month = '" + SqlText(month)
                                   + "' and targettype='3'";
                                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                }
                                else
                                {
                                    strQuery = "insert into customertarget values('" + SqlText(dt.Rows[i][0].ToString().PadLeft(15, '0')) + "','" + SqlText(dt.Rows[0][j].ToString().PadLeft(15, '0')) + "','" + SqlText(year) + "','" + SqlText(month) + "','" + SqlText(dt.Rows[i][j].ToString()) + "','" + SqlText(Date) + "','" + SqlText(picklistno) + "','3')";
                                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                }
                        }                       
                    }
                }
            }
            // The success text is set once all cells have been processed; an exception before this
            // point shows the error text instead.
            lblMessage.Text = "File imported successfully.";
        }

        catch (Exception ex)
        {
            exp.WriteToLog("DistributorProductContributionExcel page, import excel function", ex.Message);
            lblMessage.Text = "Error while importing file.";
        }
        finally
        {
            OleCon.Close();
        }
    }

    /// <summary>
    /// Handles an upload: it resets the messages, accepts only .xls or .xlsx files, saves the file
    /// to the server folder and hands it to the import that matches its name prefix.
    /// </summary>
    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        lblMessage.Text = "";
        if (lstImportMessage.Items.Count > 0)
            lstImportMessage.Items.Clear();
        lstImportMessage.Visible = false;
        // GetFileName keeps only the file's own name, without any client-side path.
        string filename = System.IO.Path.GetFileName(FileUpload1.PostedFile.FileName);
        string fileExt = System.IO.Path.GetExtension(filename).ToLower();
        // The extension check ignores case because the extension is lowered first, e.g.
        // "PLAN.XLSX" passes.
        if (fileExt != ".xls" && fileExt != ".xlsx")
        {
            lblMessage.Text = "Please select an Excel file.";
            return;
        }
        // The upload is saved under its own name in the same folder that the create handlers use.
        String filetoupload2 = Server.MapPath (subPath+ "\\" + filename);
        FileUpload1.PostedFile.SaveAs(filetoupload2);

        // The prefix must match what the create handlers generate ("Party_..." or "Brand_...").
        // StartsWith is case-sensitive, and a name with neither prefix is saved but not imported,
        // with no message shown.
        if (filename.StartsWith("Party"))
        {
            insertCustomerTarget(filetoupload2);
            return;
        }
       
        else if (filename.StartsWith("Brand"))
        {
            insertBrandMonthWeekProjection(filetoupload2);

            return;
        }

    }
    
}

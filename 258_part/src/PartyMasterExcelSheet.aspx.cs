/*
 * Web Forms page that lets a user pick a TSM from a dropdown and then uses Office interop to
 * generate, on the server, an Excel fill-in template of party records for that TSM. Page_Load
 * fills the TSM dropdown on the first load with users under the logged-in user's hierarchy.
 * btnCreate_Click reads the selection, starts an Excel instance, writes the headings in row 3 and
 * unlocks rows 4 to 1000 of each entry column. Lookup lists are read over one shared ODBC
 * connection, or taken from a fixed yes/no list, and written into hidden name/id column pairs that
 * the entry columns use as dropdown sources. The loop counters and range strings are page fields
 * reset before each section, and the sheet is protected last so that only the unlocked entry cells
 * stay editable.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;
using System.Data.Odbc;
using System.Data;
using System.Reflection;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public partial class PartyMasterExcelSheet : System.Web.UI.Page
{
    /// <summary>
    /// Helper used in this file only by Page_Load, to run the TSM query and hand back its rows as a
    /// DataSet.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// strLoginId is read from session on every request. fileName holds the name of each file
    /// checked in the output folder while an earlier copy of the template is being cleared.
    /// </summary>
    string strLoginId, fileName = "";
    DirectoryInfo dir;
    /// <summary>
    /// subPath names the output folder, which is mapped under the application root with
    /// Server.MapPath and created on demand by btnCreate_Click. strQuery holds the SQL for the TSM
    /// dropdown.
    /// </summary>
    string strConn, subPath = "WODTarget", strQuery;
    DataSet dsCriteria;
    DataTable dtCr;
    /// <summary>
    /// Single ODBC connection shared by every lookup section of btnCreate_Click. Each section
    /// closes it if it is open, opens it, reads and closes it again. The outer finally closes it
    /// once more if an exception left it open.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    OdbcCommand cm;
    OdbcDataAdapter oda;
    OdbcDataReader dr;
    /// <summary>
    /// j and k are the next row numbers for the name column and the id column of the current hidden
    /// pair, and endRange counts the rows written. Every section except the first resets all three.
    /// The first relies on these initial values, which a fresh page instance has on each request.
    /// </summary>
    int j = 1, k = 1, endRange = 0;
    /// <summary>
    /// strCol and strId hold the cell address just written in the name and id columns, for example
    /// "BA1" and "BB1". totalRange holds the list source formula that is built from endRange once a
    /// section's loop ends.
    /// </summary>
    string strCol = "", strId = "", totalRange = "";




    /// <summary>
    /// Runs on every request and reads the login id from session each time. The dropdown is filled
    /// only on the first load, so a postback from the create button keeps the user's selection for
    /// btnCreate_Click to read.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        // A missing session value leaves this null. The query below then substitutes an empty
        // string, so fnGetUserChildren receives an empty id instead of failing on the
        // concatenation.
        strLoginId = (string)Session["LoginId"];

        #region For Cascading Dropdown
        strConn = ConfigurationManager.AppSettings["ConnectionString"];

        if (!Page.IsPostBack)
        {
            // Lists type '2' users who appear as TSMId in TSMHIERARCHY and are also among the user
            // codes that fnGetUserChildren returns for the logged-in id, sorted by name. Single
            // quotes in the id are doubled so the value stays inside the SQL string literal.
            strQuery = "select usermaster.name, usermaster.id from usermaster where usermaster.Type='2' and usermaster.id in (select TSMId from TSMHIERARCHY) and usermaster.id in (select usercode from fnGetUserChildren('" + (strLoginId ?? "").Replace("'", "''") + "'))  order by Name";

            // FillCombo takes the connection string, a table name and the query. The rows come
            // back in a table named "Year", and the next line reads it by that same name.
            dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Year", strQuery);
            dtCr = dsCriteria.Tables["Year"];
            ddlTSMName.DataSource = dtCr;
            // The name column is shown to the user and the id column becomes each item's value.
            // btnCreate_Click later uses both to build the output file name.
            ddlTSMName.DataTextField = "name";
            ddlTSMName.DataValueField = "id";
            ddlTSMName.DataBind();
            // The placeholder is inserted after binding so it ends up first. It has no separate
            // value, so its value reads as its own text.
            ddlTSMName.Items.Insert(0, "Select TSM");
        }
        #endregion
    }

    /// <summary>
    /// Builds the PartyMaster template for the chosen TSM in a new Excel instance and saves it
    /// under the WODTarget folder. Visible columns A to AU hold the entry fields. Hidden column
    /// pairs from BA onward hold the dropdown sources. The finally block quits Excel even when a
    /// step throws, and saves only a fully built sheet.
    /// </summary>
    protected void btnCreate_Click(object sender, EventArgs e)
    {
        // Starts an Excel process through COM interop. Once the try block below is entered, the
        // nested finally blocks quit this instance and release the COM references, whether or not
        // the build succeeds.
        var myApp = new Excel.Application();
        // With one sheet per new workbook, myBook starts with a single sheet, and that sheet
        // becomes PartyMaster.
        myApp.SheetsInNewWorkbook = 1;

        var myBook = myApp.Workbooks.Add(Type.Missing);
        // This second workbook is not kept in a variable. It stays open until Workbooks.Close in
        // the finally block closes every remaining workbook.
        myApp.Workbooks.Add(Type.Missing);
        Excel.Worksheet mySheet = null;
        Excel.Range myRange = null;
        bool saveBook = true;
        // The file name is the TSM's display text and id joined by an underscore, so a TSM shown
        // as TSMName with id 42 gives TSMName_42.xls. The same name is used both to delete an old
        // copy and to save the new one.
        string sheetFileName = ddlTSMName.SelectedItem.ToString() + "_" + ddlTSMName.SelectedValue.ToString() + ".xls";

        try
        {


            //Delete if excel sheet is already exist.
            bool exists = System.IO.Directory.Exists(Server.MapPath(subPath));

            // Creates the output folder on first use, so the folder listing below and the save in
            // finally both have a directory to work in.
            if (!exists)
            {
                System.IO.Directory.CreateDirectory(Server.MapPath(subPath));
            }

            dir = new DirectoryInfo(Server.MapPath(subPath + "\\"));
            // Scans every file in the folder and deletes the one whose name matches exactly. The
            // == comparison on strings is ordinal and case-sensitive, so a file whose name differs
            // only in letter case is left in place.
            foreach (var fi in dir.GetFiles("*.*"))
            {
                fileName = fi.Name;
                if (fileName.ToString() == sheetFileName.ToString())
                {
                    File.Delete(dir + fileName);
                }
            }

            // mySheet was set to null a few lines up, so the else branch runs and the workbook's
            // active sheet, its only one, is used.
            if (mySheet != null)
            {
                mySheet = (Excel.Worksheet)myBook.Worksheets.Add(System.Reflection.Missing.Value, mySheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            }
            else
            {
                mySheet = (Excel.Worksheet)myBook.ActiveSheet;
            }
            // The sheet name is what Excel shows on the tab of the saved file.
            mySheet.Name = "PartyMaster";


            // To Display TSM Name 
            myRange = mySheet.Range["A1", "B1"];
            // Merging A1:B1 gives the TSM label two columns of room. With Across set to true each
            // row of the range is merged on its own, and here that is only row 1.
            myRange.Merge(true);
            myRange.Font.Bold = true;
            // Value2 writes the raw cell value. The label uses the selected item's display text,
            // not its id.
            myRange.Value2 = "Name: " + ddlTSMName.SelectedItem.ToString();


            myRange = mySheet.Range["A1", "A" + mySheet.Columns.Count];


            #region Open in Excel

 

            #region Set Particular Column Headings
            // Headings for columns A to G in order. Each index is written to the column at the
            // same position, so force[0] goes to A and force[6] goes to G.
            string[] force = {"Name", "Address", "Pin", "Phone", "Fax", "Email","ContactPerson"};

        myRange = mySheet.Range["A3", "A3"];
        // ColumnWidth is measured in character widths of the workbook's default font, so 25 fits
        // about 25 digits.
        myRange.ColumnWidth = 25;
        myRange.Value2 = force[0];//"Name";
        myRange.Font.Bold = true;
        // Every entry column follows the same steps: width and bold heading in row 3, then rows 4
        // to 1000 unlocked. Protect at the end locks every cell still marked Locked, so these
        // unlocked rows are the only cells a user can type in.
        myRange = mySheet.Range["A4", "A1000"];
        myRange.Locked = false;

        myRange = mySheet.Range["B3", "B3"];
        myRange.ColumnWidth = 35;
        myRange.Value2 = force[1];//"Address";
        myRange.Font.Bold = true;
        myRange = mySheet.Range["B4", "B1000"];
        myRange.Locked = false;

        myRange = mySheet.Range["C3", "C3"];
        myRange.ColumnWidth = 9;
        myRange.Value2 = force[2];//"Pin";
        myRange.Font.Bold = true;
        myRange = mySheet.Range["C4", "C1000"];
        myRange.Locked = false;
        // Pin accepts only whole numbers from 0 to 699999. The stop alert style makes Excel refuse
        // any other entry instead of only warning about it.
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateWholeNumber, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, 0, 699999);
        // The title and message replace Excel's default error box text when the validation refuses
        // an entry. ShowError turns that box on.
        myRange.Validation.ErrorTitle = "Numeric Validation";
        myRange.Validation.ErrorMessage = "Enter Pin";
        myRange.Validation.ShowError = true;

        myRange = mySheet.Range["D3", "D3"];
        myRange.ColumnWidth = 12;
        myRange.Value2 = force[3];//"Phone";
        myRange.Font.Bold = true;
        myRange = mySheet.Range["D4", "D1000"];
        myRange.Locked = false;
        // The upper bound is written as a long literal because it is larger than int can hold. Any
        // whole number of up to ten digits passes.
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateWholeNumber, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, 0, 9999999999L);
        myRange.Validation.ErrorTitle = "Numeric Validation";
        myRange.Validation.ErrorMessage = "Enter phone number";
        myRange.Validation.ShowError = true;

        myRange = mySheet.Range["E3", "E3"];
        myRange.ColumnWidth = 9;
        myRange.Value2 = force[4];//"Fax";
        myRange.Font.Bold = true;
        myRange = mySheet.Range["E4", "E1000"];
        myRange.Locked = false;
        // Fax takes whole numbers in the same 0 to 699999 range as Pin, not the ten-digit range
        // used for Phone.
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateWholeNumber, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, 0, 699999);
        myRange.Validation.ErrorTitle = "Numeric Validation";
        myRange.Validation.ErrorMessage = "Enter Fax number";
        myRange.Validation.ShowError = true;

        myRange = mySheet.Range["F3", "F3"];
        myRange.ColumnWidth = 25;
        myRange.Value2 = force[5];//"Email"
        myRange.Font.Bold = true;
        myRange = mySheet.Range["F4", "F1000"];
        myRange.Locked = false;

        myRange = mySheet.Range["G3", "G3"];
        myRange.ColumnWidth = 15;
        myRange.Value2 = force[6];//"ContactPerson";
        myRange.Font.Bold = true;
        myRange = mySheet.Range["G4", "G1000"];
        myRange.Locked = false;


        #endregion


        #region "Branch"
        // Branch is the first lookup column. Its names go to hidden column BA and its ids to BB,
        // row for row, and H4:H1000 get a list validation that points at the names.
        myRange = mySheet.Range["H3", "H3"];
        myRange.ColumnWidth = 10;
        myRange.Value2 = "BRANCH";
        myRange.Font.Bold = true;

        //populate Source
        if (con.State == ConnectionState.Open)
        {
            // Opening an OdbcConnection that is already open throws, so any open state is closed
            // first. Each lookup section repeats this guard before its own Open.
            con.Close();
        }
        con.Open();
        cm = new OdbcCommand();
        // DISTINCT applies to the id and the name together, so a branch name stored with two
        // different ids appears twice in the dropdown.
        cm.CommandText = "SELECT DISTINCT BRANCHID, BRANCH FROM PCustomer ORDER BY BRANCH";
        cm.Connection = con;
        dr = cm.ExecuteReader();
        // When the query returns no rows the loop is skipped and endRange stays 0. The Math.Max
        // below turns that into a one-cell source.
        if (dr.HasRows)
        {
            while (dr.Read())
            {
                // Each row writes the name at BA<j> and the id at BB<k>. j and k start equal and
                // advance together, so a name and its id always share a row. With two branches the
                // cells written are BA1, BB1, BA2 and BB2.
                endRange = endRange + 1;
                strCol = "BA" + j++;
                myRange = mySheet.Range[strCol, strCol];
                // ToString turns a DBNull name into an empty string, which then shows up as a
                // blank choice in the list.
                myRange.Value2 = dr["BRANCH"].ToString();

                strId = "BB" + k++;
                myRange = mySheet.Range[strId, strId];
                myRange.Value2 = dr["BRANCHID"].ToString();

            }
        }
        // This builds the list source from the row count. With 3 rows it is "=$BA$1:$BA$3". When
        // the query returns nothing, the source falls back to the single empty cell BA1.
        totalRange = "=$BA$1:$BA$" + Math.Max(endRange, 1);
        myRange = mySheet.Range["BA1", "BA996"];
        // Range.Columns.Hidden hides whole columns, so the row bound 996 does not limit anything.
        // All of column BA is hidden however many source rows were written.
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["H4", "H1000"];
        myRange.Locked = false;
        // The list source is a formula on the same sheet, so the dropdown reads the hidden cells
        // directly. With the stop style, Excel refuses any typed value that is not in the list.
        // The empty second formula is unused because a list has only one source.
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["BB1", "BB996"];
        myRange.Columns.Hidden = true;
        // Ends this section's use of the shared connection. The Area section reopens it for its
        // own query.
        con.Close();

        #endregion

        #region "Area"
        // Area repeats the Branch steps, with hidden columns BC and BD feeding entry column I.
        myRange = mySheet.Range["I3", "I3"];
        myRange.ColumnWidth = 20;
        myRange.Value2 = "AREA";
        myRange.Font.Bold = true;

        //populate Source
        if (con.State == ConnectionState.Open)
        {
            con.Close();
        }
        con.Open();
        cm = new OdbcCommand();
        cm.CommandText = "SELECT DISTINCT AREAID, AREA FROM PCustomer ORDER BY AREA";
        cm.Connection = con;
        dr = cm.ExecuteReader();
        // Shared counters and strings are reset before each section. Without this, Area's rows
        // would start below the last Branch row, and the list formula would start at row 1 while
        // counting only Area's rows.
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        if (dr.HasRows)
        {
            while (dr.Read())
            {
                endRange = endRange + 1;
                strCol = "BC" + j++;
                myRange = mySheet.Range[strCol, strCol];
                myRange.Value2 = dr["AREA"].ToString();

                strId = "BD" + k++;
                myRange = mySheet.Range[strId, strId];
                myRange.Value2 = dr["AREAID"].ToString();

            }
        }
        // With five areas the names fill BC1 to BC5, endRange is 5 and the source becomes
        // "=$BC$1:$BC$5".
        totalRange = "=$BC$1:$BC$" + Math.Max(endRange, 1);
        myRange = mySheet.Range["BC1", "BC996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["I4", "I1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["BD1", "BD996"];
        myRange.Columns.Hidden = true;
        con.Close();

        #endregion

        #region "CustomerClass"
        // CustomerClass repeats the pattern, with hidden columns BE and BF feeding column J.
        myRange = mySheet.Range["J3", "J3"];
        myRange.ColumnWidth = 18;
        myRange.Value2 = "CUSTOMERCLASS";
        myRange.Font.Bold = true;


        //populate Source
        if (con.State == ConnectionState.Open)
        {
            con.Close();
        }
        con.Open();
        cm = new OdbcCommand();
        cm.CommandText = "SELECT DISTINCT CUSTOMERCLASSID, CUSTOMERCLASS FROM PCustomer ORDER BY CUSTOMERCLASS";
        cm.Connection = con;
        dr = cm.ExecuteReader();
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        // j and k restart at 1 so that each pair of source columns begins in row 1, which is where
        // the list formula built from endRange begins.
        j = 1; k = 1;
        if (dr.HasRows)
        {
            while (dr.Read())
            {
                endRange = endRange + 1;
                strCol = "BE" + j++;
                myRange = mySheet.Range[strCol, strCol];
                myRange.Value2 = dr["CUSTOMERCLASS"].ToString();

                strId = "BF" + k++;
                myRange = mySheet.Range[strId, strId];
                myRange.Value2 = dr["CUSTOMERCLASSID"].ToString();

            }
        }
        totalRange = "=$BE$1:$BE$" + Math.Max(endRange, 1);
        myRange = mySheet.Range["BE1", "BE996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["J4", "J1000"];
        myRange.Locked = false;
        // The validation covers J4:J1000 only, matching the unlocked rows. Row 3 keeps its heading
        // and stays locked under protection.
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["BF1", "BF996"];
        myRange.Columns.Hidden = true;
        con.Close();

        #endregion

        #region "CustomerClass2"
        // CustomerClass2 uses hidden columns BG and BH for column K.
        myRange = mySheet.Range["K3", "K3"];
        myRange.ColumnWidth = 18;
        myRange.Value2 = "CUSTOMERCLASS2";
        myRange.Font.Bold = true;


        //populate Source
        if (con.State == ConnectionState.Open)
        {
            con.Close();
        }
        con.Open();
        cm = new OdbcCommand();
        cm.CommandText = "SELECT DISTINCT CUSTOMERCLASS2ID , CUSTOMERCLASS2 FROM PCustomer ORDER BY CUSTOMERCLASS2";
        cm.Connection = con;
        dr = cm.ExecuteReader();
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        if (dr.HasRows)
        {
            while (dr.Read())
            {
                endRange = endRange + 1;
                strCol = "BG" + j++;
                myRange = mySheet.Range[strCol, strCol];
                myRange.Value2 = dr["CUSTOMERCLASS2"].ToString();

                strId = "BH" + k++;
                myRange = mySheet.Range[strId, strId];
                myRange.Value2 = dr["CUSTOMERCLASS2ID"].ToString();

            }
        }
        totalRange = "=$BG$1:$BG$" + Math.Max(endRange, 1);
        myRange = mySheet.Range["BG1", "BG996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["K4", "K1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["BH1", "BH996"];
        myRange.Columns.Hidden = true;
        con.Close();

        #endregion

        #region "CustomerGroup"
        // CustomerGroup uses hidden columns BI and BJ for column L.
        myRange = mySheet.Range["L3", "L3"];
        myRange.ColumnWidth = 18;
        myRange.Value2 = "CUSTOMERGROUP";
        myRange.Font.Bold = true;

        //populate Source
        if (con.State == ConnectionState.Open)
        {
            con.Close();
        }
        con.Open();
        cm = new OdbcCommand();
        cm.CommandText = "SELECT DISTINCT CUSTOMERGROUPID , CUSTOMERGROUP FROM PCustomer ORDER BY CUSTOMERGROUP";
        cm.Connection = con;
        dr = cm.ExecuteReader();
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        if (dr.HasRows)
        {
            while (dr.Read())
            {
                endRange = endRange + 1;
                strCol = "BI" + j++;
                myRange = mySheet.Range[strCol, strCol];
                myRange.Value2 = dr["CUSTOMERGROUP"].ToString();

                strId = "BJ" + k++;
                myRange = mySheet.Range[strId, strId];
                myRange.Value2 = dr["CUSTOMERGROUPID"].ToString();

            }
        }
        totalRange = "=$BI$1:$BI$" + Math.Max(endRange, 1);
        myRange = mySheet.Range["BI1", "BI996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["L4", "L1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["BJ1", "BJ996"];
        myRange.Columns.Hidden = true;
        con.Close();
        #endregion

        #region "LicenceNo"
        // LicenceNo is a free-text column. It has no list or type validation, so unlocking it is
        // all that entry needs after protection.
        myRange = mySheet.Range["M3", "M3"];
        myRange.ColumnWidth = 15;
        myRange.Value2 = "LICENCENO";
        myRange.Font.Bold = true;
        myRange = mySheet.Range["M4", "M1000"];
        myRange.Locked = false;

        #endregion

        #region "LicenceType"
        // LicenceType uses hidden columns BK and BL for column N.
        myRange = mySheet.Range["N3", "N3"];
        myRange.ColumnWidth = 18;
        myRange.Value2 = "LICENCETYPE";
        myRange.Font.Bold = true;
        //populate Source
        if (con.State == ConnectionState.Open)
        {
            con.Close();
        }
        con.Open();
        cm = new OdbcCommand();
        cm.CommandText = "SELECT DISTINCT LICENCETYPEID , LICENCETYPE FROM PCustomer ORDER BY LICENCETYPE";
        cm.Connection = con;
        dr = cm.ExecuteReader();
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        if (dr.HasRows)
        {
            while (dr.Read())
            {
                endRange = endRange + 1;
                strCol = "BK" + j++;
                myRange = mySheet.Range[strCol, strCol];
                myRange.Value2 = dr["LICENCETYPE"].ToString();

                strId = "BL" + k++;
                myRange = mySheet.Range[strId, strId];
                myRange.Value2 = dr["LICENCETYPEID"].ToString();

            }
        }
        totalRange = "=$BK$1:$BK$" + Math.Max(endRange, 1);
        myRange = mySheet.Range["BK1", "BK996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["N4", "N1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["BL1", "BL996"];
        myRange.Columns.Hidden = true;
        con.Close();

        #endregion

        #region "OctrioZone"
        // OctroiZone uses hidden columns BM and BN for column O.
        myRange = mySheet.Range["O3", "O3"];
        myRange.ColumnWidth = 15;
        myRange.Value2 = "OCTROIZONE";
        myRange.Font.Bold = true;

        //populate Source
        if (con.State == ConnectionState.Open)
        {
            con.Close();
        }
        con.Open();
        cm = new OdbcCommand();
        cm.CommandText = "SELECT DISTINCT OCTROIZONEID, OCTROIZONE FROM PCustomer ORDER BY OCTROIZONE";
        cm.Connection = con;
        dr = cm.ExecuteReader();
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        if (dr.HasRows)
        {
            while (dr.Read())
            {
                endRange = endRange + 1;
                strCol = "BM" + j++;
                myRange = mySheet.Range[strCol, strCol];
                myRange.Value2 = dr["OCTROIZONE"].ToString();

                strId = "BN" + k++;
                myRange = mySheet.Range[strId, strId];
                myRange.Value2 = dr["OCTROIZONEID"].ToString();

            }
        }
        totalRange = "=$BM$1:$BM$" + Math.Max(endRange, 1);
        myRange = mySheet.Range["BM1", "BM996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["O4", "O1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["BN1", "BN996"];
        myRange.Columns.Hidden = true;
        con.Close();
        #endregion

        #region "DefaultDistributor"
        // DefaultDistributor is fed from DISTRIBUTORMASTER instead of PCustomer. Alias goes to BO
        // as the visible choice and Id goes to BP.
        myRange = mySheet.Range["P3", "P3"];
        myRange.ColumnWidth = 22;
        myRange.Value2 = "DEFAULTDISTRIBUTOR";
        myRange.Font.Bold = true;

        //populate Source
        if (con.State == ConnectionState.Open)
        {
            con.Close();
        }
        con.Open();
        cm = new OdbcCommand();
        // Because Id is part of the DISTINCT, there is one row per id, and two distributors that
        // share an alias both show that alias in the list.
        cm.CommandText = "SELECT DISTINCT Id, Alias FROM DISTRIBUTORMASTER ORDER BY Alias";
        cm.Connection = con;
        dr = cm.ExecuteReader();
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        if (dr.HasRows)
        {
            while (dr.Read())
            {
                endRange = endRange + 1;
                strCol = "BO" + j++;
                myRange = mySheet.Range[strCol, strCol];
                myRange.Value2 = dr["Alias"].ToString();

                strId = "BP" + k++;
                myRange = mySheet.Range[strId, strId];
                myRange.Value2 = dr["Id"].ToString();

            }
        }
        totalRange = "=$BO$1:$BO$" + Math.Max(endRange, 1);
        myRange = mySheet.Range["BO1", "BO996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["P4", "P1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["BP1", "BP996"];
        myRange.Columns.Hidden = true;
        con.Close();
        #endregion

        #region "FirmGroup"
        // FirmGroup lists GroupFirmMaster names in BQ, with their ids beside them in BR, for
        // column Q.
        myRange = mySheet.Range["Q3", "Q3"];
        myRange.ColumnWidth = 18;
        myRange.Value2 = "FIRMGROUP";
        myRange.Font.Bold = true;

        //populate Source
        if (con.State == ConnectionState.Open)
        {
            con.Close();
        }
        con.Open();
        cm = new OdbcCommand();
        cm.CommandText = "SELECT DISTINCT Id, Name FROM GroupFirmMaster ORDER BY Name";
        cm.Connection = con;
        dr = cm.ExecuteReader();
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        if (dr.HasRows)
        {
            while (dr.Read())
            {
                endRange = endRange + 1;
                strCol = "BQ" + j++;
                myRange = mySheet.Range[strCol, strCol];
                myRange.Value2 = dr["Name"].ToString();

                strId = "BR" + k++;
                myRange = mySheet.Range[strId, strId];
                myRange.Value2 = dr["Id"].ToString();

            }
        }
        totalRange = "=$BQ$1:$BQ$" + Math.Max(endRange, 1);
        myRange = mySheet.Range["BQ1", "BQ996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["Q4", "Q1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["BR1", "BR996"];
        myRange.Columns.Hidden = true;
        con.Close();

        #endregion

        #region "ErpCode"
        // ERPCODE takes any text in R4:R1000, with no list or type validation.
        myRange = mySheet.Range["R3", "R3"];
        myRange.ColumnWidth = 15;
        myRange.Value2 = "ERPCODE";
        myRange.Font.Bold = true;

        myRange = mySheet.Range["R4", "R1000"];
        myRange.Locked = false;
        #endregion

        #region "Active"
        // ACTIVE is the first yes/no column. Its choices come from a fixed list in code instead of
        // a query, so no connection is opened in this section.
        myRange = mySheet.Range["S3", "S3"];
        myRange.ColumnWidth = 10;
        myRange.Value2 = "ACTIVE";
        myRange.Font.Bold = true;

        //populate Source
        List<KeyValuePair<int, string>> values = new List<KeyValuePair<int, string>>();
        values.Add(new KeyValuePair<int, string>(1, "YES"));
        values.Add(new KeyValuePair<int, string>(0, "NO"));

        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        foreach (var entry in values)
        {
            endRange = endRange + 1;
            strCol = "BS" + j++;
            myRange = mySheet.Range[strCol, strCol];
            myRange.Value2 = entry.Value;

            strId = "BT" + k++;
            myRange = mySheet.Range[strId, strId];
            // The id cell receives an int, so this hidden column holds the numbers 1 and 0. The
            // query sections instead write every id as text through ToString.
            myRange.Value2 = entry.Key;


        }
        // With two entries endRange is always 2, giving "=$BS$1:$BS$2". No Math.Max guard is
        // needed because this list is never empty.
        totalRange = "=$BS$1:$BS$" + endRange;
        myRange = mySheet.Range["BS1", "BS996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["S4", "S1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["BT1", "BT996"];
        myRange.Columns.Hidden = true;
        #endregion

        #region "Owner"
        // The Owner and Manager blocks each have a name, a phone, an email and a birthday column.
        // Only the phone and birthday cells get validation.
        myRange = mySheet.Range["T3", "T3"];
        myRange.ColumnWidth = 25;
        myRange.Value2 = "OWNER NAME";
        myRange.Font.Bold = true;
        myRange = mySheet.Range["T4", "T1000"];
        myRange.Locked = false;

        myRange = mySheet.Range["U3", "U3"];
        myRange.ColumnWidth = 12;
        myRange.Value2 = "PHONE NO";
        myRange.Font.Bold = true;
        myRange = mySheet.Range["U4", "U1000"];
        myRange.Locked = false;
        // The owner phone uses the same ten-digit whole-number range as Phone in column D.
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateWholeNumber, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, 0, 9999999999L);
        myRange.Validation.ErrorTitle = "Numeric Validation";
        myRange.Validation.ErrorMessage = "Enter phone number";
        myRange.Validation.ShowError = true;

        myRange = mySheet.Range["V3", "V3"];
        myRange.ColumnWidth = 20;
        myRange.Value2 = "OWNER EMAIL";
        myRange.Font.Bold = true;
        myRange = mySheet.Range["V4", "V1000"];
        myRange.Locked = false;

        myRange = mySheet.Range["W3", "W3"];
        myRange.ColumnWidth = 12;
        myRange.Value2 = "BIRTHDAY";
        myRange.Font.Bold = true;
        myRange = mySheet.Range["W4", "W1000"];
        myRange.Locked = false;
        // NumberFormat only changes how the stored date serial is shown, month first. It does not
        // change which values the validation accepts.
        mySheet.Range["W4", "W1000"].NumberFormat = "mm/dd/yyyy";
        // Convert.ToDateTime parses both bound strings with the server's current culture. The
        // validation then accepts only dates between the two resulting values.
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateDate, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, Convert.ToDateTime("01-Jan-1999"), Convert.ToDateTime("31-Dec-2099"));
        myRange.Validation.ErrorTitle = "Date Value";
        myRange.Validation.ErrorMessage = "Enter Date in dd-MM-yyyy format";
        myRange.Validation.ShowError = true;
        #endregion

        #region "Manager"
        myRange = mySheet.Range["X3", "X3"];
        myRange.ColumnWidth = 25;
        myRange.Value2 = "MANAGER NAME";
        myRange.Font.Bold = true;
        myRange = mySheet.Range["X4", "X1000"];
        myRange.Locked = false;

        myRange = mySheet.Range["Y3", "Y3"];
        myRange.ColumnWidth = 12;
        myRange.Value2 = "PHONE NO";
        myRange.Font.Bold = true;
        myRange = mySheet.Range["Y4", "Y1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateWholeNumber, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, 0, 9999999999L);
        myRange.Validation.ErrorTitle = "Numeric Validation";
        myRange.Validation.ErrorMessage = "Enter phone number";
        myRange.Validation.ShowError = true;

        myRange = mySheet.Range["Z3", "Z3"];
        myRange.ColumnWidth = 20;
        myRange.Value2 = "MANAGER EMAIL";
        myRange.Font.Bold = true;
        myRange = mySheet.Range["Z4", "Z1000"];
        myRange.Locked = false;

        myRange = mySheet.Range["AA3", "AA3"];
        myRange.ColumnWidth = 12;
        myRange.Value2 = "BIRTHDAY";
        myRange.Font.Bold = true;
        myRange = mySheet.Range["AA4", "AA1000"];
        myRange.Locked = false;
        // The manager birthday has the same month-first display and date bounds as the owner
        // birthday in W.
        mySheet.Range["AA4", "AA1000"].NumberFormat = "mm/dd/yyyy";
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateDate, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, Convert.ToDateTime("01-Jan-1999"), Convert.ToDateTime("31-Dec-2099"));
        myRange.Validation.ErrorTitle = "Date Value";
        myRange.Validation.ErrorMessage = "Enter Date in dd-MM-yyyy format";
        myRange.Validation.ShowError = true;
        #endregion

        #region "Distributor"
        // Hiding through the header cell hides the whole AB column, so the distributor field is
        // not shown to the user, though its rows still get the list validation below. No width is
        // set because the column is hidden.
        myRange = mySheet.Range["AB3", "AB3"];
        myRange.Columns.Hidden = true;
        myRange.Value2 = "DISTRIBUTOR";
        myRange.Font.Bold = true;



        //populate Source
        if (con.State == ConnectionState.Open)
        {
            con.Close();
        }
        con.Open();
        cm = new OdbcCommand();
        // This query has no ORDER BY, so the dropdown follows whatever order the database returns
        // the distinct rows in.
        cm.CommandText = "SELECT DISTINCT DistributorId, Distributor FROM PDistributor";
        cm.Connection = con;
        dr = cm.ExecuteReader();
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        if (dr.HasRows)
        {
            while (dr.Read())
            {
                endRange = endRange + 1;
                strCol = "BU" + j++;
                myRange = mySheet.Range[strCol, strCol];
                myRange.Value2 = dr["Distributor"].ToString();

                strId = "BV" + k++;
                myRange = mySheet.Range[strId, strId];
                myRange.Value2 = dr["DistributorId"].ToString();

            }
        }
        totalRange = "=$BU$1:$BU$" + Math.Max(endRange, 1);
        myRange = mySheet.Range["BU1", "BU996"];
        myRange.Columns.Hidden = true;

        // The validation and unlock still apply to AB4:AB1000 while column AB is hidden. A value
        // pasted or typed there through other means must match a name in BU.
        myRange = mySheet.Range["AB4", "AB1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["BV1", "BV996"];
        myRange.Columns.Hidden = true;
        con.Close();

        #endregion

        #region "OutletClassification"
        // OutletClassification lists SUBGROUPMASTER rows whose GroupId is OUTLETCLASS, with names
        // in BW and ids in BX, for column AC.
        myRange = mySheet.Range["AC3", "AC3"];
        myRange.ColumnWidth = 25;
        myRange.Value2 = "OUTLETCLASSIFICATION";
        myRange.Font.Bold = true;


        //populate Source
        if (con.State == ConnectionState.Open)
        {
            con.Close();
        }
        con.Open();
        cm = new OdbcCommand();
        cm.CommandText = "SELECT DISTINCT Id, Name FROM SUBGROUPMASTER WHERE GroupId ='OUTLETCLASS'";
        cm.Connection = con;
        dr = cm.ExecuteReader();
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        if (dr.HasRows)
        {
            while (dr.Read())
            {
                endRange = endRange + 1;
                strCol = "BW" + j++;
                myRange = mySheet.Range[strCol, strCol];
                myRange.Value2 = dr["Name"].ToString();

                strId = "BX" + k++;
                myRange = mySheet.Range[strId, strId];
                myRange.Value2 = dr["Id"].ToString();

            }
        }
        totalRange = "=$BW$1:$BW$" + Math.Max(endRange, 1);
        myRange = mySheet.Range["BW1", "BW996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["AC4", "AC1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["BX1", "BX996"];
        myRange.Columns.Hidden = true;
        con.Close();
        #endregion


        #region "OutletType"
        // OutletType takes the OUTLETTYPE rows of the same table through BY and BZ for column AD.
        // Neither outlet query has an ORDER BY.
        myRange = mySheet.Range["AD3", "AD3"];
        myRange.ColumnWidth = 15;
        myRange.Value2 = "OUTLETTYPE";
        myRange.Font.Bold = true;

        //populate Source
        if (con.State == ConnectionState.Open)
        {
            con.Close();
        }
        con.Open();
        cm = new OdbcCommand();
        cm.CommandText = "SELECT DISTINCT Id, Name FROM SUBGROUPMASTER WHERE GroupId ='OUTLETTYPE'";
        cm.Connection = con;
        dr = cm.ExecuteReader();
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        if (dr.HasRows)
        {
            while (dr.Read())
            {
                endRange = endRange + 1;
                strCol = "BY" + j++;
                myRange = mySheet.Range[strCol, strCol];
                myRange.Value2 = dr["Name"].ToString();

                strId = "BZ" + k++;
                myRange = mySheet.Range[strId, strId];
                myRange.Value2 = dr["Id"].ToString();

            }
        }
        totalRange = "=$BY$1:$BY$" + Math.Max(endRange, 1);
        myRange = mySheet.Range["BY1", "BY996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["AD4", "AD1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["BZ1", "BZ996"];
        myRange.Columns.Hidden = true;
        con.Close();
        #endregion

        #region "Landmark"
        // LANDMARK and NOTEBOX are free-text columns. They are only widened, headed and unlocked.
        myRange = mySheet.Range["AE3", "AE3"];
        myRange.ColumnWidth = 15;
        myRange.Value2 = "LANDMARK";
        myRange.Font.Bold = true;

        myRange = mySheet.Range["AE4", "AE1000"];
        myRange.Locked = false;
        #endregion

        #region "NoteBox"
        myRange = mySheet.Range["AF3", "AF3"];
        myRange.ColumnWidth = 25;
        myRange.Value2 = "NOTEBOX";
        myRange.Font.Bold = true;
        myRange = mySheet.Range["AF4", "AF1000"];
        myRange.Locked = false;
        #endregion


        #region "Contracted"
        // From here each yes/no column takes the next hidden pair in sequence: CA/CB for AG, then
        // CC/CD, CE/CF and so on up to CY/CZ for AU. BS to BZ are already taken, so the sequence
        // starts at CA.
        myRange = mySheet.Range["AG3", "AG3"];
        myRange.ColumnWidth = 12;
        myRange.Value2 = "CONTRACTED";
        myRange.Font.Bold = true;

        //populate Source
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        foreach (var entry in values)
        {
            endRange = endRange + 1;
            strCol = "CA" + j++;
            myRange = mySheet.Range[strCol, strCol];
            myRange.Value2 = entry.Value;

            strId = "CB" + k++;
            myRange = mySheet.Range[strId, strId];
            myRange.Value2 = entry.Key;


        }
        // Gives "=$CA$1:$CA$2" over YES and NO.
        totalRange = "=$CA$1:$CA$" + endRange;
        myRange = mySheet.Range["CA1", "CA996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["AG4", "AG1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["CB1", "CB996"];
        myRange.Columns.Hidden = true;
        #endregion

        #region "FromDate"
        // FROMDATE and TODATE share the month-first format and the date bounds of the birthday
        // columns. Each cell is validated on its own.
        myRange = mySheet.Range["AH3", "AH3"];
        myRange.ColumnWidth = 12;
        myRange.Value2 = "FROMDATE";
        myRange.Font.Bold = true;
        myRange = mySheet.Range["AH4", "AH1000"];
        myRange.Locked = false;
        mySheet.Range["AH4", "AH1000"].NumberFormat = "mm/dd/yyyy";
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateDate, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, Convert.ToDateTime("01-Jan-1999"), Convert.ToDateTime("31-Dec-2099"));
        myRange.Validation.ErrorTitle = "Date Value";
        myRange.Validation.ErrorMessage = "Enter Date in dd-MM-yyyy format";
        myRange.Validation.ShowError = true;
        #endregion

        #region "ToDate"
        myRange = mySheet.Range["AI3", "AI3"];
        myRange.ColumnWidth = 12;
        myRange.Value2 = "TODATE";
        myRange.Font.Bold = true;
        myRange = mySheet.Range["AI4", "AI1000"];
        myRange.Locked = false;
        mySheet.Range["AI4", "AI1000"].NumberFormat = "mm/dd/yyyy";
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateDate, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, Convert.ToDateTime("01-Jan-1999"), Convert.ToDateTime("31-Dec-2099"));
        myRange.Validation.ErrorTitle = "Date Value";
        myRange.Validation.ErrorMessage = "Enter Date in dd-MM-yyyy format";
        myRange.Validation.ShowError = true;

        #endregion

        #region "AirConditioning"
        // AirConditioning uses hidden columns CC and CD for column AJ.
        myRange = mySheet.Range["AJ3", "AJ3"];
        myRange.ColumnWidth = 18;
        myRange.Value2 = "AIRCONDITIONING";
        myRange.Font.Bold = true;


        //populate Source
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        foreach (var entry in values)
        {
            endRange = endRange + 1;
            strCol = "CC" + j++;
            myRange = mySheet.Range[strCol, strCol];
            myRange.Value2 = entry.Value;

            strId = "CD" + k++;
            myRange = mySheet.Range[strId, strId];
            myRange.Value2 = entry.Key;


        }
        totalRange = "=$CC$1:$CC$" + endRange;
        myRange = mySheet.Range["CC1", "CC996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["AJ4", "AJ1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["CD1", "CD996"];
        myRange.Columns.Hidden = true;
        #endregion

        #region "Back Bar"
        // BackBar uses hidden columns CE and CF for column AK.
        myRange = mySheet.Range["AK3", "AK3"];
        myRange.ColumnWidth = 10;
        myRange.Value2 = "BACKBAR";
        myRange.Font.Bold = true;


        //populate Source
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        foreach (var entry in values)
        {
            endRange = endRange + 1;
            strCol = "CE" + j++;
            myRange = mySheet.Range[strCol, strCol];
            myRange.Value2 = entry.Value;

            strId = "CF" + k++;
            myRange = mySheet.Range[strId, strId];
            myRange.Value2 = entry.Key;


        }
        totalRange = "=$CE$1:$CE$" + endRange;
        myRange = mySheet.Range["CE1", "CE996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["AK4", "AK1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["CF1", "CF996"];
        myRange.Columns.Hidden = true;
        #endregion

        #region "Coctails Menu"
        // The cocktails menu column uses hidden columns CG and CH for column AL.
        myRange = mySheet.Range["AL3", "AL3"];
        myRange.ColumnWidth = 18;
        myRange.Value2 = "COCKTAILSMENU";
        myRange.Font.Bold = true;


        //populate Source
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        foreach (var entry in values)
        {
            endRange = endRange + 1;
            strCol = "CG" + j++;
            myRange = mySheet.Range[strCol, strCol];
            myRange.Value2 = entry.Value;

            strId = "CH" + k++;
            myRange = mySheet.Range[strId, strId];
            myRange.Value2 = entry.Key;


        }
        totalRange = "=$CG$1:$CG$" + endRange;
        myRange = mySheet.Range["CG1", "CG996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["AL4", "AL1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["CH1", "CH996"];
        myRange.Columns.Hidden = true;
        #endregion

        #region "FoodOffering"
        // FoodOffering uses hidden columns CI and CJ for column AM.
        myRange = mySheet.Range["AM3", "AM3"];
        myRange.ColumnWidth = 18;
        myRange.Value2 = "FOOD OFFERING";
        myRange.Font.Bold = true;


        //populate Source
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        foreach (var entry in values)
        {
            endRange = endRange + 1;
            strCol = "CI" + j++;
            myRange = mySheet.Range[strCol, strCol];
            myRange.Value2 = entry.Value;

            strId = "CJ" + k++;
            myRange = mySheet.Range[strId, strId];
            myRange.Value2 = entry.Key;


        }
        totalRange = "=$CI$1:$CI$" + endRange;
        myRange = mySheet.Range["CI1", "CI996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["AM4", "AM1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["CJ1", "CJ996"];
        myRange.Columns.Hidden = true;
        #endregion

        #region "Tv Screen"
        // TV screen uses hidden columns CK and CL for column AN.
        myRange = mySheet.Range["AN3", "AN3"];
        myRange.ColumnWidth = 12;
        myRange.Value2 = "TV SCREEN";
        myRange.Font.Bold = true;


        //populate Source
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        foreach (var entry in values)
        {
            endRange = endRange + 1;
            strCol = "CK" + j++;
            myRange = mySheet.Range[strCol, strCol];
            myRange.Value2 = entry.Value;

            strId = "CL" + k++;
            myRange = mySheet.Range[strId, strId];
            myRange.Value2 = entry.Key;


        }
        totalRange = "=$CK$1:$CK$" + endRange;
        myRange = mySheet.Range["CK1", "CK996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["AN4", "AN1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["CL1", "CL996"];
        myRange.Columns.Hidden = true;
        #endregion

        #region "Speed Rails"
        // Speed rails uses hidden columns CM and CN for column AO.
        myRange = mySheet.Range["AO3", "AO3"];
        myRange.ColumnWidth = 12;
        myRange.Value2 = "SPEED RAILS";
        myRange.Font.Bold = true;


        //populate Source
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        foreach (var entry in values)
        {
            endRange = endRange + 1;
            strCol = "CM" + j++;
            myRange = mySheet.Range[strCol, strCol];
            myRange.Value2 = entry.Value;

            strId = "CN" + k++;
            myRange = mySheet.Range[strId, strId];
            myRange.Value2 = entry.Key;


        }
        totalRange = "=$CM$1:$CM$" + endRange;
        myRange = mySheet.Range["CM1", "CM996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["AO4", "AO1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["CN1", "CN996"];
        myRange.Columns.Hidden = true;
        #endregion

        #region "Open Front Glass Fridges"
        // Open front glass fridges uses hidden columns CO and CP for column AP.
        myRange = mySheet.Range["AP3", "AP3"];
        myRange.ColumnWidth = 25;
        myRange.Value2 = "OPEN FRONT GLASS FRIDGES";
        myRange.Font.Bold = true;


        //populate Source
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        foreach (var entry in values)
        {
            endRange = endRange + 1;
            strCol = "CO" + j++;
            myRange = mySheet.Range[strCol, strCol];
            myRange.Value2 = entry.Value;

            strId = "CP" + k++;
            myRange = mySheet.Range[strId, strId];
            myRange.Value2 = entry.Key;


        }
        totalRange = "=$CO$1:$CO$" + endRange;
        myRange = mySheet.Range["CO1", "CO996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["AP4", "AP1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["CP1", "CP996"];
        myRange.Columns.Hidden = true;
        #endregion

        #region "Staff Uniform"
        // Staff uniform uses hidden columns CQ and CR for column AQ.
        myRange = mySheet.Range["AQ3", "AQ3"];
        myRange.ColumnWidth = 20;
        myRange.Value2 = "STAFF UNIFORM";
        myRange.Font.Bold = true;


        //populate Source
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        foreach (var entry in values)
        {
            endRange = endRange + 1;
            strCol = "CQ" + j++;
            myRange = mySheet.Range[strCol, strCol];
            myRange.Value2 = entry.Value;

            strId = "CR" + k++;
            myRange = mySheet.Range[strId, strId];
            myRange.Value2 = entry.Key;


        }
        totalRange = "=$CQ$1:$CQ$" + endRange;
        myRange = mySheet.Range["CQ1", "CQ996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["AQ4", "AQ1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["CR1", "CR996"];
        myRange.Columns.Hidden = true;
        #endregion

        #region "Does Outlet Do Bravidor Promos?"
        // The promos question uses hidden columns CS and CT for column AR. Its width of 35 fits
        // the long heading.
        myRange = mySheet.Range["AR3", "AR3"];
        myRange.ColumnWidth = 35;
        myRange.Value2 = "DOES OUTLET DO BRAVIDOR PROMOS?";
        myRange.Font.Bold = true;


        //populate Source
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        foreach (var entry in values)
        {
            endRange = endRange + 1;
            strCol = "CS" + j++;
            myRange = mySheet.Range[strCol, strCol];
            myRange.Value2 = entry.Value;

            strId = "CT" + k++;
            myRange = mySheet.Range[strId, strId];
            myRange.Value2 = entry.Key;


        }
        totalRange = "=$CS$1:$CS$" + endRange;
        myRange = mySheet.Range["CS1", "CS996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["AR4", "AR1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["CT1", "CT996"];
        myRange.Columns.Hidden = true;
        #endregion

        #region "Internal Permanent Visibility Space Available"
        // The three visibility-space columns get width 45 for their long headings. Internal uses
        // hidden columns CU and CV for column AS.
        myRange = mySheet.Range["AS3", "AS3"];
        myRange.ColumnWidth = 45;
        myRange.Value2 = "INTERNAL PERMANENT VISIBILITY SPACE AVAILABLE";
        myRange.Font.Bold = true;


        //populate Source
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        foreach (var entry in values)
        {
            endRange = endRange + 1;
            strCol = "CU" + j++;
            myRange = mySheet.Range[strCol, strCol];
            myRange.Value2 = entry.Value;

            strId = "CV" + k++;
            myRange = mySheet.Range[strId, strId];
            myRange.Value2 = entry.Key;


        }
        totalRange = "=$CU$1:$CU$" + endRange;
        myRange = mySheet.Range["CU1", "CU996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["AS4", "AS1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["CV1", "CV996"];
        myRange.Columns.Hidden = true;
        #endregion

        #region "Window Permanent Visibility Space Available"
        // Window visibility uses hidden columns CW and CX for column AT.
        myRange = mySheet.Range["AT3", "AT3"];
        myRange.ColumnWidth = 45;
        myRange.Value2 = "WINDOW PERMANENT VISIBILITY SPACE AVAILABLE";
        myRange.Font.Bold = true;


        //populate Source
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        foreach (var entry in values)
        {
            endRange = endRange + 1;
            strCol = "CW" + j++;
            myRange = mySheet.Range[strCol, strCol];
            myRange.Value2 = entry.Value;

            strId = "CX" + k++;
            myRange = mySheet.Range[strId, strId];
            myRange.Value2 = entry.Key;


        }
        totalRange = "=$CW$1:$CW$" + endRange;
        myRange = mySheet.Range["CW1", "CW996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["AT4", "AT1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["CX1", "CX996"];
        myRange.Columns.Hidden = true;
        #endregion

        #region "External Permanent Visibility Space Available"
        // External visibility is the last entry column, and CY and CZ are the last hidden pair
        // written.
        myRange = mySheet.Range["AU3", "AU3"];
        myRange.ColumnWidth = 45;
        myRange.Value2 = "EXTERNAL PERMANENT VISIBILITY SPACE AVAILABLE";
        myRange.Font.Bold = true;


        //populate Source
        totalRange = "";
        strCol = "";
        strId = "";
        endRange = 0;
        j = 1; k = 1;
        foreach (var entry in values)
        {
            endRange = endRange + 1;
            strCol = "CY" + j++;
            myRange = mySheet.Range[strCol, strCol];
            myRange.Value2 = entry.Value;

            strId = "CZ" + k++;
            myRange = mySheet.Range[strId, strId];
            myRange.Value2 = entry.Key;


        }
        totalRange = "=$CY$1:$CY$" + endRange;
        myRange = mySheet.Range["CY1", "CY996"];
        myRange.Columns.Hidden = true;

        myRange = mySheet.Range["AU4", "AU1000"];
        myRange.Locked = false;
        myRange.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop, Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, totalRange, "");
        //End of source

        myRange = mySheet.Range["CZ1", "CZ996"];
        myRange.Columns.Hidden = true;
        #endregion

        // Protect runs after everything else because changing cells or their properties through
        // COM on a protected sheet fails unless UserInterfaceOnly is set, and here it is left at
        // its default. Drawing objects, contents and scenarios are protected, and every Allow
        // option is false, so users cannot format, insert, delete, sort or filter. They can only
        // edit the cells unlocked above.
        mySheet.Protect("PartyMaster", true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);

        #endregion
        }
        catch (Exception) {
            // Rethrowing with a bare throw keeps the original exception and stack trace. After the
            // finally blocks have run, the error still reaches the page's normal error handling.
            saveBook = false;
            throw;
         } finally
        {
           try
           {
               // Closing with SaveChanges true writes the workbook to the TSM file path. This runs
               // in finally; a sheet whose build threw is closed without saving.
               myBook.Close(saveBook, Server.MapPath(subPath + "\\" + sheetFileName), Type.Missing);

               // Closes every workbook still open in this instance, including the one added
               // without a variable, before Excel is told to quit.
               myApp.Workbooks.Close();
           }
           finally
           {
               // Quit sits in an inner finally, so the Excel process is told to exit even when
               // Close throws, for example when the save path cannot be written.
               myApp.Quit();
               // Releases the runtime wrappers for the last range, the sheet, the book and the
               // application, skipping any that are null. Only the objects still held in these
               // four variables are released here.
               foreach (object o in new object[] { myRange, mySheet, myBook, myApp })
                   if (o != null && Marshal.IsComObject(o))
                       Marshal.ReleaseComObject(o);
           }
        
        
            // On the normal path every lookup section has already closed the connection. This
            // closes it if an exception inside a section left it open.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
}

/*
 * Builds three kinds of Excel report templates on the server through Office interop, saves each
 * one as a timestamped .xlsx in the ManualExcelSheet folder, and streams a saved file back to the
 * browser on request. Each create handler starts its own Excel instance and lays out a Controls
 * sheet of labels, form controls and check formulas whose choices land in hidden cells. It also
 * fills a hidden Data sheet with the unit-of-measure list, adds a Criteria sheet with two headers,
 * and protects the sheets. It then closes and saves the workbook in its finally block. On success
 * the file name is put in ViewState and the matching download button is enabled; a later postback
 * on that button reads the name back and passes it to SaveFile. The counters index and tempIndex
 * live on the page instance and are reused by the loops in every handler.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Net.Mail;
using System.Reflection;
using Excel = Microsoft.Office.Interop.Excel;
public class SelsalixTemplates : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Controls bound to the page markup by ID. The create handlers write status text to
    /// lblMessageCreate or lblerrCreate, and enable the matching download button once their
    /// template has been built.
    /// </summary>
    protected System.Web.UI.WebControls.Label lblMonth;
    protected System.Web.UI.WebControls.Button btnCreateExcel;
    protected System.Web.UI.WebControls.Button btnDownloadStockSale;
    protected System.Web.UI.WebControls.Label lblSalesExcel;
    protected System.Web.UI.WebControls.Button btnSalesExcel;
    protected System.Web.UI.WebControls.Button btnDownloadSale;
    protected System.Web.UI.WebControls.Label lblDumpReport;
    protected System.Web.UI.WebControls.Button btnDumpExcel;
    protected System.Web.UI.WebControls.Button btnDownloadDump;
    protected System.Web.UI.WebControls.Label lblerrCreate;
    protected System.Web.UI.WebControls.Label lblMessageCreate;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    /// <summary>
    /// Source of every database read on this page: FillCombo returns a DataSet for a query and
    /// ReturnScaler a single string, both given the ConnectionString app setting.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Its only use here is WriteToLog, which a create handler calls from its catch block with a
    /// context string and the exception message.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Shared SQL text buffer. Each handler assigns it right before the FillCombo or ReturnScaler
    /// call that reads it, so whatever an earlier step left in it never matters.
    /// </summary>
    string query = string.Empty;
    /// <summary>
    /// Loop counter for the row-by-row walks over DataSet tables; every loop resets it to 0 first.
    /// </summary>
    int index;
    /// <summary>
    /// One-based row number derived from index. After the unit-of-measure loop it holds the last
    /// Data-sheet row written. The following step increments it to place the extra Reporting Unit
    /// row and to size both the drop-down list range and the lookup range.
    /// </summary>
    int tempIndex;

    /// <summary>
    /// Nothing is prepared on load. Each create button builds its workbook from scratch, and each
    /// download button reads its file name back from ViewState.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Builds the stock-and-sales template. The Controls sheet gets one row per database control,
    /// with unlocked row-sequence (C) and column-sequence (F) cells and hidden check formulas in G
    /// to I. Below those come date, Consider, Output In, option checkboxes, one checkbox per output
    /// column, and the Output As choices, each writing its value into a hidden column J cell.
    /// currentRow moves down one row per item, so inserting a block shifts every cell address
    /// written after it.
    /// </summary>
    protected void btnCreateExcel_click(object sender, EventArgs e)
    {
        // Becomes true only as the last step of the try block. After the finally block it alone
        // decides whether the file name is stored and the download button enabled.
        bool noError = false;
        string errorMessage = string.Empty;
        int totalColumnCount = 0;
        int lastFixedRow = 10;
        int chartTop = 0;
        int chartHeight = 1;
        int currentRow = 1;
        string formula = string.Empty;
        lblerrCreate.Text = string.Empty;
        lblMessageCreate.Text = string.Empty;
        // Round-trips the current time through a culture-formatted string, which drops fractions
        // of a second. The stamp uses the server culture's abbreviated month name and a 12-hour
        // hour field with no AM/PM marker.
        string excelFileName = "StockAndSale_ExcelTemplate_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xlsx";
        // SaveFile maps the same ManualExcelSheet folder with the bare file name, so the name
        // stored in ViewState must be exactly the one used here.
        string excelFilePath = Server.MapPath("ManualExcelSheet\\" + excelFileName);
        // Starts a separate Excel process through COM for this request, so Excel must be installed
        // on the web server. The finally block closes the workbook and quits this instance whether
        // or not the build succeeded.
        Excel.Application excelApp = new Excel.Application();
        Excel.Workbook excelWorkbook = excelApp.Workbooks.Add(System.Reflection.Missing.Value);
        Excel.Worksheet excelWrkSheet = null;
        Excel.Worksheet excelWorkSheetCriteria = null;
        Excel.Worksheet excelSheet = null;
        Excel.Range range = null;


        try
        {
            if (excelWrkSheet != null)
            {
                excelWrkSheet = (Excel.Worksheet)excelWorkbook.Worksheets.Add(System.Reflection.Missing.Value, excelWrkSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            }
            else
            {
                excelWrkSheet = (Excel.Worksheet)excelWorkbook.ActiveSheet;
            }
            excelWrkSheet.Name = "Controls";

            // Both added sheets use the Controls sheet as the After anchor, so each one is
            // inserted directly behind it. Criteria goes in second, then Data pushes Criteria to
            // third, giving the tab order Controls, Data, Criteria.
            excelWorkSheetCriteria = (Excel.Worksheet)excelWorkbook.Worksheets.Add(System.Reflection.Missing.Value, excelWrkSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            excelWorkSheetCriteria.Name = "Criteria";

            excelSheet = (Excel.Worksheet)excelWorkbook.Worksheets.Add(System.Reflection.Missing.Value, excelWrkSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            excelSheet.Name = "Data";

            // Distinct control/parameter pairs whose group applies to ITEM or GEOGRAPHY and whose
            // control is flagged applicable, ordered by control name. The row count of this result
            // fixes the height of the whole sequence grid.
            query = "SELECT distinct ControlName,Parameter from reportcontrolmaster,GROUPAPPLICABILITY where GROUPAPPLICABILITY.GroupId = Reportcontrolmaster.controlid and GROUPAPPLICABILITY.Applicable in ('ITEM','GEOGRAPHY') and reportcontrolmaster.IsApplicable='1' order by reportcontrolmaster.controlname";
            DataSet dsControl = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Control", query);
            // Last sheet row of the control grid, because controls start on row 2. For example, 5
            // controls fill rows 2 to 6, so the duplicate checks below count over $C$2:$C$6 and
            // $F$2:$F$6.
            totalColumnCount = dsControl.Tables[0].Rows.Count + 1;
            // Row 1 carries the title in A and the headings over the two editable sequence
            // columns, C and F.
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Stock And Sales";
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("C" + currentRow, "C" + currentRow);
            range.Value2 = "Row Sequence";
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("F" + currentRow, "F" + currentRow);
            range.Value2 = "Column Sequence";
            range.Font.Bold = true;
            currentRow++;

            // Merges column A from row 2 down to the last control row into one "Row" label beside
            // the control names. With 5 controls this is A2:A6. Column D gets the same treatment
            // for the "Column" label.
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + (dsControl.Tables[0].Rows.Count + 1));
            range.Rows.Merge(Type.Missing);
            range.Value2 = "Row";
            range.EntireColumn.ColumnWidth = 15;
            range.Font.Bold = true;
            range.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
            range = (Excel.Range)excelWrkSheet.get_Range("D" + currentRow, "D" + (dsControl.Tables[0].Rows.Count + 1));
            range.Rows.Merge(Type.Missing);
            range.Value2 = "Column";
            range.EntireColumn.ColumnWidth = 15;
            range.Font.Bold = true;
            range.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
            range = (Excel.Range)excelWrkSheet.get_Range("B2", "B2");
            chartTop = Convert.ToInt32(range.Top);
            index = 0;
            // One sheet row per control, starting at row 2. currentRow and index move together, so
            // control k (zero-based) always sits on row k + 2.
            while (index < dsControl.Tables[0].Rows.Count)
            {
                tempIndex = index + 1;
                // Hidden helper columns: J and K both get the control name and L its parameter.
                // All three columns are hidden near the end of the handler, so they give the sheet
                // a readable name-to-parameter map without showing it.
                range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow.ToString(), "J" + currentRow.ToString());
                range.Value2 = (dsControl.Tables[0].Rows[index][0].ToString());
                range = (Excel.Range)excelWrkSheet.get_Range("K" + currentRow.ToString(), "K" + currentRow.ToString());
                range.Value2 = (dsControl.Tables[0].Rows[index][0].ToString());
                range = (Excel.Range)excelWrkSheet.get_Range("L" + currentRow.ToString(), "L" + currentRow.ToString());
                range.Value2 = (dsControl.Tables[0].Rows[index][1].ToString());

                // Column B shows the control name. A conditional format turns it blue whenever the
                // row-sequence cell C on the same row holds a value above zero, so the user sees
                // which controls are picked as rows. The formula uses absolute references to this
                // row's C cell, so each row's rule points only at its own row.
                range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
                range.EntireColumn.ColumnWidth = 30;
                range.Value2 = dsControl.Tables[0].Rows[index][0].ToString();
                Excel.FormatConditions fcs = range.FormatConditions;
                string strFrmla = "=$C$" + currentRow.ToString() + " > 0";
                Excel.FormatCondition fc =
                fcs.Add(
                Excel.XlFormatConditionType.xlExpression,
                Type.Missing,
                strFrmla,
                Type.Missing);
                Excel.Interior hlInterior = fc.Interior;
                hlInterior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(51, 153, 255));
                hlInterior = null;
                fc = null;
                fcs = null;

                // The same control name is repeated in column E, with a lighter blue highlight
                // driven by its column-sequence cell in F. A control can therefore be marked as a
                // row, as a column, or left out.
                range = (Excel.Range)excelWrkSheet.get_Range("E" + currentRow, "E" + currentRow);
                range.EntireColumn.ColumnWidth = 30;
                range.Value2 = dsControl.Tables[0].Rows[index][0].ToString();
                fcs = range.FormatConditions;
                strFrmla = "=$F$" + currentRow.ToString() + " > 0";
                fc =
                fcs.Add(
                Excel.XlFormatConditionType.xlExpression,
                Type.Missing,
                strFrmla,
                Type.Missing);
                hlInterior = fc.Interior;
                hlInterior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(153, 204, 255));
                hlInterior = null;
                fc = null;
                fcs = null;

                // G flags a control that has both a row sequence and a column sequence. For
                // example, C3 = 1 and F3 = 2 shows "Incorrect Selection" in red. FormulaHidden
                // keeps the formula out of the formula bar once the sheet is protected.
                range = (Excel.Range)excelWrkSheet.get_Range("G" + currentRow, "G" + currentRow);
                range.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red);
                formula = "=IF(AND($C$" + currentRow.ToString() + " > 0,$F$" + currentRow.ToString() + " > 0),\"Incorrect Selection\",\"\")";
                range.Formula = formula;
                range.FormulaHidden = true;
                range.EntireColumn.ColumnWidth = 18;

                // H flags a row-sequence number used more than once in the grid. With C2 = 1 and
                // C4 = 1, COUNTIF over $C$2:$C$n returns 2 for both rows, and both show "Duplicate
                // Row Sequence".
                range = (Excel.Range)excelWrkSheet.get_Range("H" + currentRow, "H" + currentRow);
                range.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red);
                formula = "=IF(COUNTIF($C$2:$C$" + totalColumnCount + ",$C$" + currentRow.ToString() + ") > 1,\"Duplicate Row Sequence\",\"\")";
                range.Formula = formula;
                range.FormulaHidden = true;
                range.EntireColumn.ColumnWidth = 22;
                range = (Excel.Range)excelWrkSheet.get_Range("I" + currentRow, "I" + currentRow);
                range.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red);
                formula = "=IF(COUNTIF($F$2:$F$" + totalColumnCount + ",$F$" + currentRow.ToString() + ") > 1,\"Duplicate Column Sequence\",\"\")";
                range.Formula = formula;
                range.FormulaHidden = true;
                range.EntireColumn.ColumnWidth = 22;
                // Every cell is locked by default, and locking takes effect only once the sheet is
                // protected. Unlocking C and F here leaves them as the only editable cells in the
                // grid.
                range = (Excel.Range)excelWrkSheet.get_Range("C" + currentRow, "C" + currentRow);
                range.Locked = false;
                range = (Excel.Range)excelWrkSheet.get_Range("F" + currentRow, "F" + currentRow);
                range.Locked = false;

                chartTop = chartTop + lastFixedRow + chartHeight;
                currentRow++;


                index++;
            }

            #region Date
            // Defaults the date range to the current month. DaysInMonth supplies the last day, for
            // example 29 for February in a leap year and 31 for a 31-day month.
            DateTime dt = DateTime.Today;
            int daysToAdd = DateTime.DaysInMonth(dt.Year, dt.Month);
            DateTime firstDayOfMonth = new DateTime(dt.Year, dt.Month, 1);
            DateTime lastDayOfMonth = new DateTime(dt.Year, dt.Month, daysToAdd);
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "From Date";
            range.EntireColumn.ColumnWidth = 15;
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            // The date is written as dd-MMM-yyyy text and the cell given a matching display
            // format. The cell is unlocked so the user can change the range.
            range.Value2 = firstDayOfMonth.ToString("dd-MMM-yyyy");
            range.NumberFormat = "DD-MMM-YYYY";
            range.Locked = false;
            currentRow++;

            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "To Date";
            range.EntireColumn.ColumnWidth = 15;
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            range.Value2 = lastDayOfMonth.ToString("dd-MMM-yyyy");
            range.NumberFormat = "DD-MMM-YYYY";
            range.Locked = false;
            #endregion

            #region Consider Report Date
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Consider";
            range.EntireColumn.ColumnWidth = 15;
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            Excel.Shape chkOpen;
            // A drop-down form control sized and placed from the B cell's Left, Top, Width and
            // Height (points converted to int), so it sits over that cell. The shape variable is
            // reused for every control below; only Name and LinkedCell tell the controls apart
            // afterwards.
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlDropDown, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), Convert.ToInt32(range.Width), Convert.ToInt32(range.Height));
            chkOpen.Name = "ddlConsider";
            // A drop-down's linked cell holds the one-based position of the chosen item, so J on
            // this row records which Consider entry is selected.
            chkOpen.ControlFormat.LinkedCell = "J" + currentRow;
            query = "select Name from SETTINGS where Id= 'ConsiderReportDate'";
            string name = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            string[] dataSource;
            dataSource = null;
            // The Consider options come from one comma-separated settings value. A value of
            // "a,b,c" yields three items, and picking the second writes 2 into the linked cell.
            dataSource = name.ToString().Split(new[] { ',' });

            for (int i = 0; i < dataSource.Length; i++)
            {
                // Inserts each item at position i + 1, so the list keeps the order of the settings
                // string.
                chkOpen.ControlFormat.AddItem(dataSource[i], (i + 1).ToString());
            }
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
            // Presets the linked cell to 1 so the first listed option is selected when the file
            // opens.
            range.Value2 = "1";
            #endregion

            #region Output In
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Output In";
            range.EntireColumn.ColumnWidth = 15;
            range.Font.Bold = true;
            // ID of the default unit of measure, compared below with each UOMMaster ID to pick the
            // initial Output In selection.
            string uom = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
            string uomrow = string.Empty;
            query = "select ID,UOMDescription as Name from UOMMaster";
            DataSet dsTbl = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", query);
            // The hidden Data sheet gets one row per unit: F holds the one-based row number, G the
            // ID and H the description. The drop-down lists the H values, and the lookup below
            // maps the chosen position back to the ID.
            if (dsTbl.Tables.Count > 0)
            {
                index = 0;
                while (index < dsTbl.Tables[0].Rows.Count)
                {
                    tempIndex = index + 1;
                    range = (Excel.Range)excelSheet.get_Range("F" + tempIndex.ToString(), "F" + tempIndex.ToString());
                    range.Value2 = tempIndex.ToString();
                    range = (Excel.Range)excelSheet.get_Range("G" + tempIndex.ToString(), "G" + tempIndex.ToString());
                    range.Value2 = dsTbl.Tables[0].Rows[index][0].ToString();
                    range = (Excel.Range)excelSheet.get_Range("H" + tempIndex.ToString(), "H" + tempIndex.ToString());
                    range.Value2 = dsTbl.Tables[0].Rows[index][1].ToString();
                    // String comparison of IDs. If more than one row matched, the last match would
                    // win because uomrow is simply overwritten.
                    if (uom == dsTbl.Tables[0].Rows[index][0].ToString())
                    {
                        uomrow = tempIndex.ToString();
                    }
                    index++;
                }
            }
            // Adds a "Reporting Unit" row with ID "0" directly after the units. With 3 units,
            // tempIndex becomes 4 and this entry is the fourth item in the list.
            tempIndex++;
            range = (Excel.Range)excelSheet.get_Range("F" + tempIndex.ToString(), "F" + tempIndex.ToString());
            range.Value2 = tempIndex.ToString();
            range = (Excel.Range)excelSheet.get_Range("G" + tempIndex.ToString(), "G" + tempIndex.ToString());
            range.Value2 = "0";
            range = (Excel.Range)excelSheet.get_Range("H" + tempIndex.ToString(), "H" + tempIndex.ToString());
            range.Value2 = "Reporting Unit";

            // List source for the Output In drop-down, covering all H cells down to the Reporting
            // Unit row, for example =Data!$H$1:$H$4 for three units.
            string lstrg = "=" + excelSheet.Name + "!$H$1:$H$" + tempIndex;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlDropDown, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), Convert.ToInt32(range.Width), Convert.ToInt32(range.Height));
            chkOpen.Name = "ddlOutputIn";
            chkOpen.ControlFormat.LinkedCell = "J" + currentRow;
            chkOpen.ControlFormat.ListFillRange = lstrg;
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
            // Preselects the default unit's position when one matched, otherwise the Reporting
            // Unit entry at the last position.
            if (uomrow != "")
            {
                range.Value2 = uomrow;
            }
            else
            {
                range.Value2 = tempIndex;
            }

            range = (Excel.Range)excelWrkSheet.get_Range("K" + currentRow, "K" + currentRow);
            // K turns the chosen position into a unit ID with an exact-match VLOOKUP on the Data
            // sheet's F to H block, taking column 2 (G). Position 2 returns the ID stored in G2,
            // and the Reporting Unit position returns "0".
            range.Formula = "=VLOOKUP($J$" + currentRow + "," + excelSheet.Name + "!$F$1:$H$" + tempIndex + ",2,0)";
            #endregion

            #region Include Value
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            // Checkboxes use a fixed width of 100 points instead of the cell width so that their
            // caption text fits. Each writes its ticked state to the J cell on its row.
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlCheckBox, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), 100, Convert.ToInt32(range.Height));
            chkOpen.Name = "chkIncludeValue";
            chkOpen.ControlFormat.LinkedCell = "J" + currentRow;
            chkOpen.TextFrame.Characters(Type.Missing, Type.Missing).Text = "Include Value";
            chkOpen.Locked = false;
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
            // Include Value starts unticked. Its linked cell is also unlocked here, although the
            // whole of column J is unlocked later anyway.
            range.Value2 = "FALSE";
            range.Locked = false;
            #endregion

            #region  Include Validation
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlCheckBox, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), 100, Convert.ToInt32(range.Height));
            chkOpen.Name = "chkIncludeValidation";
            chkOpen.ControlFormat.LinkedCell = "J" + currentRow;
            chkOpen.TextFrame.Characters(Type.Missing, Type.Missing).Text = "Include Validation";
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
            // Include Validation starts ticked, unlike Include Value and Include Promotion.
            range.Value2 = "TRUE";
            #endregion

            #region include Promotion
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlCheckBox, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), 100, Convert.ToInt32(range.Height));
            chkOpen.Name = "chkIncludePromotion";
            chkOpen.ControlFormat.LinkedCell = "J" + currentRow;
            chkOpen.TextFrame.Characters(Type.Missing, Type.Missing).Text = "Include Promotion";
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
            range.Value2 = "FALSE";
            #endregion

            #region Detail As
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Detail As";
            range.EntireColumn.ColumnWidth = 15;
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlDropDown, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), Convert.ToInt32(range.Width), Convert.ToInt32(range.Height));
            chkOpen.Name = "ddlDetailAs";
            chkOpen.ControlFormat.LinkedCell = "J" + currentRow;
            // Fixed Detail As choices; the linked cell receives 1, 2 or 3 by position, with 1
            // (Column) preselected below.
            chkOpen.ControlFormat.AddItem("Column", "1");
            chkOpen.ControlFormat.AddItem("Row", "2");
            chkOpen.ControlFormat.AddItem("Type", "3");
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
            range.Value2 = "1";
            #endregion

            #region Output Columns
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Output Columns";
            range.Font.Bold = true;
            currentRow++;
            // One checkbox per output column configured for this template type. Each checkbox
            // takes its own row, so the number of rows in this result pushes the Output As block
            // further down.
            query = "Select [Key], Value from KeyValueMaster where IsApplicable='SnS' ";
            DataSet dskey = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "OutputColumn", query);
            index = 0;
            while (index < dskey.Tables[0].Rows.Count)
            {
                range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
                chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlCheckBox, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), 100, Convert.ToInt32(range.Height));
                // The shape name is "chk" plus the row's Key and the caption is its Value, so a
                // reader of the sheet can find a column's checkbox by key.
                chkOpen.Name = "chk" + dskey.Tables[0].Rows[index][0].ToString();
                chkOpen.ControlFormat.LinkedCell = "J" + currentRow;
                chkOpen.TextFrame.Characters(Type.Missing, Type.Missing).Text = dskey.Tables[0].Rows[index][1].ToString();
                range.Locked = false;
                range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
                // Every output column starts ticked.
                range.Value2 = "TRUE";
                currentRow++;
                index++;
            }
            #endregion

            #region Output As
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Output As";
            range.Font.Bold = true;
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            // Two independent checkboxes, Generate Report (ticked) and Export Report (unticked),
            // rather than one exclusive choice.
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlCheckBox, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), 100, Convert.ToInt32(range.Height));
            chkOpen.Name = "chkExecuteQuery";
            chkOpen.ControlFormat.LinkedCell = "J" + currentRow;
            chkOpen.TextFrame.Characters(Type.Missing, Type.Missing).Text = "Generate Report";
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
            range.Value2 = "TRUE";
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlCheckBox, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), 100, Convert.ToInt32(range.Height));
            chkOpen.Name = "chkExportReport";
            chkOpen.ControlFormat.LinkedCell = "J" + currentRow;
            chkOpen.TextFrame.Characters(Type.Missing, Type.Missing).Text = "Export Report";
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
            range.Value2 = "FALSE";
            #endregion
            // Hides the helper columns and unlocks the whole of column J, so every linked cell and
            // stored value in it stays editable once the sheet is protected.
            range = (Excel.Range)excelWrkSheet.get_Range("J:J");
            range.EntireColumn.Hidden = true;
            range.Locked = false;

            range = (Excel.Range)excelWrkSheet.get_Range("K:K");
            range.EntireColumn.Hidden = true;
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("L:L");
            range.EntireColumn.Hidden = true;
            range.Locked = false;
            // The unit list sheet is hidden from the tab bar; the Output In drop-down and the
            // VLOOKUP still read from it.
            excelSheet.Visible = Excel.XlSheetVisibility.xlSheetHidden;


            // On the Criteria sheet, columns A and B are unlocked for entries and only the two
            // header cells are locked again. Everything outside those columns stays locked once
            // protected.
            range = (Excel.Range)excelWorkSheetCriteria.get_Range("A:A");
            range.EntireColumn.ColumnWidth = 20;
            range.Locked = false;
            range = (Excel.Range)excelWorkSheetCriteria.get_Range("B:B");
            range.EntireColumn.ColumnWidth = 20;
            range.Locked = false;
            range = (Excel.Range)excelWorkSheetCriteria.get_Range("A1", "A1");
            range.Value2 = "Control";
            range.Locked = true;
            range = (Excel.Range)excelWorkSheetCriteria.get_Range("B1", "B1");
            range.Value2 = "Value";
            range.Locked = true;

            // Protects drawing objects, contents and scenarios with the XlsPassword setting, and
            // passes false for every Allow option, so formatting, inserting, deleting, sorting and
            // filtering are blocked. The Data sheet is hidden but not protected.
            excelWrkSheet.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
            excelWorkSheetCriteria.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
            // Makes Controls the active sheet so the saved workbook opens on it.
            excelWrkSheet.Activate();
            noError = true;
        }
        catch (Exception ex)
        {
            // Only the exception message is logged. The user sees a fixed message, and noError
            // stays false, so no download is offered.
            exp.WriteToLog("SelsalixTemplates page, Create Stock and sales excel function", ex.Message);
            errorMessage = "Error while Creating Stock and sales Excel Sheet.";
            noError = false;
        }
        finally
        {
            // we generated the excel file, save it to the path
            excelWorkbook.Close(true, excelFilePath, Type.Missing);
            excelApp.Workbooks.Close();
            excelApp.Quit();
        }
        // The file name survives to the download postback only through ViewState, so the download
        // works only from a page produced by this response.
        if (noError)
        {
            lblMessageCreate.Text = "Stock and Sales Excel Sheet created Succesfully.";
            ViewState["DownLoadStockFileName"] = excelFileName;
            btnDownloadStockSale.Enabled = true;
        }
        else
            lblerrCreate.Text = errorMessage;
    }

    /// <summary>
    /// Reads the name saved by the stock-and-sales build. A missing or empty value means no
    /// template was built on this page yet, so an error is shown and nothing is sent.
    /// </summary>
    protected void btnDownloadStockSale_Click(object sender, EventArgs e)
    {
        string fileName = (string)ViewState["DownLoadStockFileName"];
        if (string.IsNullOrEmpty(fileName))
        {
            lblerrCreate.Text = "Create excel before download.";
            return;
        }
        SaveFile(fileName);
    }

    /// <summary>
    /// Shared by all three download buttons. It maps the bare file name into ManualExcelSheet,
    /// replaces the page output with the file as an attachment, and ends the response.
    /// </summary>
    private void SaveFile(string fileName)
    {
        lblMessageCreate.Text = String.Empty;
        string path = Server.MapPath("ManualExcelSheet\\" + fileName);
        HttpResponse response = HttpContext.Current.Response;
        // Clears any buffered page markup and headers first, so the response body holds only the
        // file bytes.
        response.ClearContent();
        response.Clear();
        response.ContentType = "application/xls";
        // Content-Disposition "attachment" makes the browser save the file under the given name
        // instead of showing it.
        response.AddHeader("Content-Disposition",
                           "attachment; filename=" + fileName + ";");
        // TransmitFile writes the file straight to the output stream without loading it into
        // memory, and Flush pushes it to the client before the response is ended.
        response.TransmitFile(path);
        response.Flush();
        Response.End();
        lblMessageCreate.Text = "Excel Sheet " + fileName + " downloaded Succesfully.";
    }

    protected void btnSalesExcel_Click(object sender, EventArgs e)
    {
        bool noError = false;
        string errorMessage = string.Empty;
        int totalColumnCount = 0;
        int lastFixedRow = 10;
        int chartTop = 0;
        int chartHeight = 1;
        int currentRow = 1;
        string formula = string.Empty;
        lblerrCreate.Text = string.Empty;
        lblMessageCreate.Text = string.Empty;
        string excelFileName = "SalesReport_ExcelTemplate_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xlsx";
        string excelFilePath = Server.MapPath("ManualExcelSheet\\" + excelFileName);
        Excel.Application excelApp = new Excel.Application();
        Excel.Workbook excelWorkbook = excelApp.Workbooks.Add(System.Reflection.Missing.Value);
        Excel.Worksheet excelWrkSheet = null;
        Excel.Worksheet excelWorkSheetCriteria = null;
        Excel.Worksheet excelSheet = null;
        Excel.Range range = null;


        try
        {
            if (excelWrkSheet != null)
            {
                excelWrkSheet = (Excel.Worksheet)excelWorkbook.Worksheets.Add(System.Reflection.Missing.Value, excelWrkSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            }
            else
            {
                excelWrkSheet = (Excel.Worksheet)excelWorkbook.ActiveSheet;
            }
            excelWrkSheet.Name = "Controls";

            excelWorkSheetCriteria = (Excel.Worksheet)excelWorkbook.Worksheets.Add(System.Reflection.Missing.Value, excelWrkSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            excelWorkSheetCriteria.Name = "Criteria";

            excelSheet = (Excel.Worksheet)excelWorkbook.Worksheets.Add(System.Reflection.Missing.Value, excelWrkSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            excelSheet.Name = "Data";
            // All applicable controls, without the group filter or DISTINCT used by the
            // stock-and-sales query, ordered by control name.
            query = "select ControlName,Parameter from reportcontrolmaster where IsApplicable='1' order by controlname";
            DataSet dsControl = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Control", query);
            // Last grid row: controls start on row 3 here, so 5 controls fill rows 3 to 7. The
            // checks count over $C$2:$C$7, which also takes in the header cell C2.
            totalColumnCount = dsControl.Tables[0].Rows.Count + 2;
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Sales Analysis";
            range.Font.Bold = true;
            currentRow++;
            // Row 2 holds headings for the editable columns. Wrapped text and a 35-point row
            // height keep the narrow headers readable.
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            range.Value2 = "ROW";
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("C" + currentRow, "C" + currentRow);
            range.Value2 = "Sequence";
            range.Font.Bold = true;
            range.WrapText = true;
            range.EntireRow.RowHeight = 35;
            range = (Excel.Range)excelWrkSheet.get_Range("D" + currentRow, "D" + currentRow);
            range.Value2 = "Order";
            range.Font.Bold = true;
            range.WrapText = true;
            range.EntireRow.RowHeight = 35;
            range = (Excel.Range)excelWrkSheet.get_Range("E" + currentRow, "E" + currentRow);
            range.Value2 = "Sub Total";
            range.Font.Bold = true;
            range.WrapText = true;
            range.EntireRow.RowHeight = 35;
            range = (Excel.Range)excelWrkSheet.get_Range("G" + currentRow, "G" + currentRow);
            range.Value2 = "COLUMN";
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("H" + currentRow, "H" + currentRow);
            range.Value2 = "Sequence";
            range.WrapText = true;
            range.Font.Bold = true;
            range.EntireRow.RowHeight = 35;
            currentRow++;
            // Merges the "Row" label from row 3 to the last control row, for example A3:A7 with 5
            // controls; column F gets the "Column" label the same way.
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + (dsControl.Tables[0].Rows.Count + 2));
            range.Rows.Merge(Type.Missing);
            range.Value2 = "Row";
            range.EntireColumn.ColumnWidth = 13;
            range.Font.Bold = true;
            range.WrapText = true;
            range.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
            range = (Excel.Range)excelWrkSheet.get_Range("F" + currentRow, "F" + (dsControl.Tables[0].Rows.Count + 2));
            range.Rows.Merge(Type.Missing);
            range.Value2 = "Column";
            range.EntireColumn.ColumnWidth = 8;
            range.Font.Bold = true;
            range.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
            range = (Excel.Range)excelWrkSheet.get_Range("B2", "B2");
            chartTop = Convert.ToInt32(range.Top);
            index = 0;
            while (index < dsControl.Tables[0].Rows.Count)
            {
                tempIndex = index + 1;
                // Hidden Q holds the control name and R its parameter. Further down, the same two
                // columns also hold the settings' linked values and the unit lookup, so they mix
                // two kinds of data.
                range = (Excel.Range)excelWrkSheet.get_Range("Q" + currentRow.ToString(), "Q" + currentRow.ToString());
                range.Value2 = (dsControl.Tables[0].Rows[index][0].ToString());
                range = (Excel.Range)excelWrkSheet.get_Range("R" + currentRow.ToString(), "R" + currentRow.ToString());
                range.Value2 = (dsControl.Tables[0].Rows[index][1].ToString());

                // Column B names the control and turns blue when the row sequence in C is above
                // zero. Column G repeats the name with a lighter highlight keyed to the column
                // sequence in H.
                range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
                range.EntireColumn.ColumnWidth = 25;
                range.Value2 = dsControl.Tables[0].Rows[index][0].ToString();
                Excel.FormatConditions fcs = range.FormatConditions;
                string strFrmla = "=$C$" + currentRow.ToString() + " > 0";
                Excel.FormatCondition fc =
                fcs.Add(
                Excel.XlFormatConditionType.xlExpression,
                Type.Missing,
                strFrmla,
                Type.Missing);
                Excel.Interior hlInterior = fc.Interior;
                hlInterior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(51, 153, 255));
                hlInterior = null;
                fc = null;
                fcs = null;

                range = (Excel.Range)excelWrkSheet.get_Range("G" + currentRow, "G" + currentRow);
                range.EntireColumn.ColumnWidth = 25;
                range.Value2 = dsControl.Tables[0].Rows[index][0].ToString();
                fcs = range.FormatConditions;
                strFrmla = "=$H$" + currentRow.ToString() + " > 0";
                fc =
                fcs.Add(
                Excel.XlFormatConditionType.xlExpression,
                Type.Missing,
                strFrmla,
                Type.Missing);
                hlInterior = fc.Interior;
                hlInterior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(153, 204, 255));
                hlInterior = null;
                fc = null;
                fcs = null;


                range = (Excel.Range)excelWrkSheet.get_Range("I" + currentRow, "I" + currentRow);
                range.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red);
                formula = "=IF(AND($C$" + currentRow.ToString() + " > 0,$H$" + currentRow.ToString() + " > 0),\"Incorrect Selection\",\"\")";
                range.Formula = formula;
                range.FormulaHidden = true;
                range.EntireColumn.ColumnWidth = 17;
                // J and K count duplicates of the row-sequence and column-sequence numbers across
                // the grid, in the same way as the stock-and-sales checks.
                range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
                range.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red);
                formula = "=IF(COUNTIF($C$2:$C$" + totalColumnCount + ",$C$" + currentRow.ToString() + ") > 1,\"Duplicate Row Sequence\",\"\")";
                range.Formula = formula;
                range.FormulaHidden = true;
                range.EntireColumn.ColumnWidth = 17;
                range = (Excel.Range)excelWrkSheet.get_Range("K" + currentRow, "K" + currentRow);
                range.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red);
                formula = "=IF(COUNTIF($H$2:$H$" + totalColumnCount + ",$H$" + currentRow.ToString() + ") > 1,\"Duplicate Column Sequence\",\"\")";
                range.Formula = formula;
                range.FormulaHidden = true;
                range.EntireColumn.ColumnWidth = 17;


                // The AND needs C to equal both 0 and "", which holds only when C is blank, since
                // a blank cell compares equal to both. So an order value in D on a row with no row
                // sequence shows "Invalid Order By Clause", while a C typed as 0 shows nothing.
                range = (Excel.Range)excelWrkSheet.get_Range("L" + currentRow, "L" + currentRow);
                range.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red);
                formula = "=IF(AND($C$" + currentRow.ToString() + " = 0,$C$" + currentRow.ToString() + " =\"\",$D$" + currentRow.ToString() + " > 0),\"Invalid Order By Clause\",\"\")";
                range.Formula = formula;
                range.FormulaHidden = true;
                range.EntireColumn.ColumnWidth = 17;
                // Same rule for the sub total cell E: a sub total given on a row with blank C
                // shows "Invalid SubTotal Clause".
                range = (Excel.Range)excelWrkSheet.get_Range("M" + currentRow, "M" + currentRow);
                range.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red);
                formula = "=IF(AND($C$" + currentRow.ToString() + " = 0,$C$" + currentRow.ToString() + " =\"\",$E$" + currentRow.ToString() + " > 0),\"Invalid SubTotal Clause\",\"\")";
                range.Formula = formula;
                range.FormulaHidden = true;
                range.EntireColumn.ColumnWidth = 17;
                // C, D, E and H are the only editable cells in the grid once the sheet is
                // protected; the narrow widths fit small numbers.
                range = (Excel.Range)excelWrkSheet.get_Range("C" + currentRow, "C" + currentRow);
                range.Locked = false;
                range.EntireColumn.ColumnWidth = 9;
                range = (Excel.Range)excelWrkSheet.get_Range("D" + currentRow, "D" + currentRow);
                range.Locked = false;
                range.EntireColumn.ColumnWidth = 6;
                range = (Excel.Range)excelWrkSheet.get_Range("E" + currentRow, "E" + currentRow);
                range.Locked = false;
                range.EntireColumn.ColumnWidth = 6;
                range = (Excel.Range)excelWrkSheet.get_Range("H" + currentRow, "H" + currentRow);
                range.Locked = false;
                range.EntireColumn.ColumnWidth = 9;

                chartTop = chartTop + lastFixedRow + chartHeight;
                currentRow++;


                index++;
            }
            // Same current-month default as in the other templates: the first day in From Date and
            // the last day from DaysInMonth in To Date.
            DateTime dt = DateTime.Today;
            int daysToAdd = DateTime.DaysInMonth(dt.Year, dt.Month);
            DateTime firstDayOfMonth = new DateTime(dt.Year, dt.Month, 1);
            DateTime lastDayOfMonth = new DateTime(dt.Year, dt.Month, daysToAdd);
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "From Date";
            range.EntireColumn.ColumnWidth = 13;
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            range.Value2 = firstDayOfMonth.ToString("dd-MMM-yyyy");
            range.NumberFormat = "DD-MMM-YYYY";
            range.Locked = false;
            currentRow++;

            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "To Date";
            range.EntireColumn.ColumnWidth = 13;
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            range.Value2 = lastDayOfMonth.ToString("dd-MMM-yyyy");
            range.NumberFormat = "DD-MMM-YYYY";
            range.Locked = false;
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Consider";
            range.EntireColumn.ColumnWidth = 13;
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            Excel.Shape chkOpen;
            // Consider drop-down filled from the comma-separated settings value; its linked cell
            // is in Q, and position 1 is preselected.
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlDropDown, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), Convert.ToInt32(range.Width), Convert.ToInt32(range.Height));
            chkOpen.Name = "ddlConsider";
            chkOpen.ControlFormat.LinkedCell = "Q" + currentRow;
            query = "select Name from SETTINGS where Id= 'ConsiderReportDate'";
            string name = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            string[] dataSource;
            dataSource = null;
            dataSource = name.ToString().Split(new[] { ',' });

            for (int i = 0; i < dataSource.Length; i++)
            {
                chkOpen.ControlFormat.AddItem(dataSource[i], (i + 1).ToString());
            }
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("Q" + currentRow, "Q" + currentRow);
            range.Value2 = "1";
            currentRow++;

            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            // Checkbox linked to Q, starting unticked. Unlike most checkboxes here it uses the
            // cell's own width rather than 100 points.
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlCheckBox, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), Convert.ToInt32(range.Width), Convert.ToInt32(range.Height));
            chkOpen.Name = "chkGrandTotalOrder";
            chkOpen.ControlFormat.LinkedCell = "Q" + currentRow;
            chkOpen.TextFrame.Characters(Type.Missing, Type.Missing).Text = "Descending order of GrandTotal";
            chkOpen.Locked = false;
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("Q" + currentRow, "Q" + currentRow);
            range.Value2 = "FALSE";
            range.Locked = false;
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Output In";
            range.EntireColumn.ColumnWidth = 13;
            range.Font.Bold = true;
            // Unit-of-measure block identical to the stock-and-sales one: Data sheet rows F/G/H,
            // an extra "Reporting Unit" row with ID "0", a drop-down over the H cells, and a
            // default-unit preselection in Q.
            string uom = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
            string uomrow = string.Empty;
            query = "select ID,UOMDescription as Name from UOMMaster";
            DataSet dsTbl = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", query);
            if (dsTbl.Tables.Count > 0)
            {
                index = 0;
                while (index < dsTbl.Tables[0].Rows.Count)
                {
                    tempIndex = index + 1;
                    range = (Excel.Range)excelSheet.get_Range("F" + tempIndex.ToString(), "F" + tempIndex.ToString());
                    range.Value2 = tempIndex.ToString();
                    range = (Excel.Range)excelSheet.get_Range("G" + tempIndex.ToString(), "G" + tempIndex.ToString());
                    range.Value2 = dsTbl.Tables[0].Rows[index][0].ToString();
                    range = (Excel.Range)excelSheet.get_Range("H" + tempIndex.ToString(), "H" + tempIndex.ToString());
                    range.Value2 = dsTbl.Tables[0].Rows[index][1].ToString();
                    if (uom == dsTbl.Tables[0].Rows[index][0].ToString())
                    {
                        uomrow = tempIndex.ToString();
                    }
                    index++;
                }
            }
            tempIndex++;
            range = (Excel.Range)excelSheet.get_Range("F" + tempIndex.ToString(), "F" + tempIndex.ToString());
            range.Value2 = tempIndex.ToString();
            range = (Excel.Range)excelSheet.get_Range("G" + tempIndex.ToString(), "G" + tempIndex.ToString());
            range.Value2 = "0";
            range = (Excel.Range)excelSheet.get_Range("H" + tempIndex.ToString(), "H" + tempIndex.ToString());
            range.Value2 = "Reporting Unit";

            string lstrg = "=" + excelSheet.Name + "!$H$1:$H$" + tempIndex;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlDropDown, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), Convert.ToInt32(range.Width), Convert.ToInt32(range.Height));
            chkOpen.Name = "ddlOutputIn";
            chkOpen.ControlFormat.LinkedCell = "Q" + currentRow;
            chkOpen.ControlFormat.ListFillRange = lstrg;
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("Q" + currentRow, "Q" + currentRow);
            if (uomrow != "")
            {
                range.Value2 = uomrow;
            }
            else
            {
                range.Value2 = tempIndex;
            }

            // R converts the selected position in Q into a unit ID with an exact-match VLOOKUP,
            // taking column G of the Data sheet.
            range = (Excel.Range)excelWrkSheet.get_Range("R" + currentRow, "R" + currentRow);
            range.Formula = "=VLOOKUP($Q$" + currentRow + "," + excelSheet.Name + "!$F$1:$H$" + tempIndex + ",2,0)";
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Data Clause";
            range.EntireColumn.ColumnWidth = 13;
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            // Fixed Data Clause choices. The linked Q cell receives 1 to 4 by position, with SALE
            // preselected.
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlDropDown, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), Convert.ToInt32(range.Width), Convert.ToInt32(range.Height));
            chkOpen.Name = "ddlDataClause";
            chkOpen.ControlFormat.LinkedCell = "Q" + currentRow;
            chkOpen.ControlFormat.AddItem("SALE", "1");
            chkOpen.ControlFormat.AddItem("FREE", "2");
            chkOpen.ControlFormat.AddItem("SALE-FREE", "3");
            chkOpen.ControlFormat.AddItem("RETURN", "4");
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("Q" + currentRow, "Q" + currentRow);
            range.Value2 = "1";
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Having Clause";
            range.EntireColumn.ColumnWidth = 13;
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            // Free-text having condition, prefilled with "<>0" and left unlocked. The Q cell on
            // the same row copies it with =B, so every setting can be read from column Q.
            range.Value2 = "<>0";
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("Q" + currentRow, "Q" + currentRow);
            range.Formula = "=B" + currentRow;
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Top Clause";
            range.EntireColumn.ColumnWidth = 13;
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            range.Value2 = "";
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("C" + currentRow, "C" + currentRow);
            range.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red);
            // C shows "Incorrect Value" unless the Top Clause cell is empty or numeric; for
            // example 10 passes and "ten" is flagged. Q mirrors the entry as with the having
            // clause.
            formula = "=IF(OR($B$" + currentRow.ToString() + " = \"\",ISNUMBER($B$" + currentRow.ToString() + ")),\"\",\"Incorrect Value\")";
            range.Formula = formula;
            range.FormulaHidden = true;
            range = (Excel.Range)excelWrkSheet.get_Range("Q" + currentRow, "Q" + currentRow);
            range.Formula = "=B" + currentRow;
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Transfer";
            range.EntireColumn.ColumnWidth = 13;
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            // Transfer choices, with position 2 (NON-TRANSFER) preselected.
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlDropDown, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), Convert.ToInt32(range.Width), Convert.ToInt32(range.Height));
            chkOpen.Name = "ddlTransfer";
            chkOpen.ControlFormat.LinkedCell = "Q" + currentRow;
            chkOpen.ControlFormat.AddItem("TRANSFER", "1");
            chkOpen.ControlFormat.AddItem("NON-TRANSFER", "2");
            chkOpen.ControlFormat.AddItem("ALL", "3");
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("Q" + currentRow, "Q" + currentRow);
            range.Value2 = "2";
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Active";
            range.EntireColumn.ColumnWidth = 13;
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            // Active choices, with position 3 (ALL) preselected.
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlDropDown, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), Convert.ToInt32(range.Width), Convert.ToInt32(range.Height));
            chkOpen.Name = "ddlActive";
            chkOpen.ControlFormat.LinkedCell = "Q" + currentRow;
            chkOpen.ControlFormat.AddItem("OPEN", "1");
            chkOpen.ControlFormat.AddItem("CLOSE", "2");
            chkOpen.ControlFormat.AddItem("ALL", "3");
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("Q" + currentRow, "Q" + currentRow);
            range.Value2 = "3";
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            // This checkbox is named without the "chk" prefix used by the others, and starts
            // unticked.
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlCheckBox, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), 100, Convert.ToInt32(range.Height));
            chkOpen.Name = "AdditionalDetails";
            chkOpen.ControlFormat.LinkedCell = "Q" + currentRow;
            chkOpen.TextFrame.Characters(Type.Missing, Type.Missing).Text = "Sales Additional Details";
            chkOpen.Locked = false;
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("Q" + currentRow, "Q" + currentRow);
            range.Value2 = "FALSE";
            range.Locked = false;
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlCheckBox, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), 100, Convert.ToInt32(range.Height));
            chkOpen.Name = "chkIncludeValidation";
            chkOpen.ControlFormat.LinkedCell = "Q" + currentRow;
            chkOpen.TextFrame.Characters(Type.Missing, Type.Missing).Text = "Include Validation";
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("Q" + currentRow, "Q" + currentRow);
            range.Value2 = "FALSE";
            currentRow++;

            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlCheckBox, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), 100, Convert.ToInt32(range.Height));
            chkOpen.Name = "chkIncludePromotion";
            chkOpen.ControlFormat.LinkedCell = "Q" + currentRow;
            chkOpen.TextFrame.Characters(Type.Missing, Type.Missing).Text = "Include Promotion";
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("Q" + currentRow, "Q" + currentRow);
            range.Value2 = "FALSE";
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Output As";
            range.Font.Bold = true;
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlCheckBox, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), 100, Convert.ToInt32(range.Height));
            chkOpen.Name = "chkExecuteQuery";
            chkOpen.ControlFormat.LinkedCell = "Q" + currentRow;
            chkOpen.TextFrame.Characters(Type.Missing, Type.Missing).Text = "Generate Report";
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("Q" + currentRow, "Q" + currentRow);
            range.Value2 = "TRUE";
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlCheckBox, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), 100, Convert.ToInt32(range.Height));
            chkOpen.Name = "chkExportReport";
            chkOpen.ControlFormat.LinkedCell = "Q" + currentRow;
            chkOpen.TextFrame.Characters(Type.Missing, Type.Missing).Text = "Export Report";
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("Q" + currentRow, "Q" + currentRow);
            range.Value2 = "FALSE";
            // Hides Q and R, and unlocks Q entirely so every linked cell in it stays writable
            // under protection.
            range = (Excel.Range)excelWrkSheet.get_Range("Q:Q");
            range.EntireColumn.Hidden = true;
            range.Locked = false;

            range = (Excel.Range)excelWrkSheet.get_Range("R:R");
            range.EntireColumn.Hidden = true;
            range.Locked = false;

            excelSheet.Visible = Excel.XlSheetVisibility.xlSheetHidden;
            range = (Excel.Range)excelWorkSheetCriteria.get_Range("A:A");
            range.EntireColumn.ColumnWidth = 20;
            range.Locked = false;
            range = (Excel.Range)excelWorkSheetCriteria.get_Range("B:B");
            range.EntireColumn.ColumnWidth = 20;
            range.Locked = false;
            range = (Excel.Range)excelWorkSheetCriteria.get_Range("A1", "A1");
            range.Value2 = "Control";
            range.Locked = true;
            range = (Excel.Range)excelWorkSheetCriteria.get_Range("B1", "B1");
            range.Value2 = "Value";
            range.Locked = true;

            // Same protection settings and password as the stock-and-sales template, applied to
            // Controls and Criteria only.
            excelWrkSheet.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
            excelWorkSheetCriteria.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
            excelWrkSheet.Activate();
            noError = true;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplates page, Create sales excel function", ex.Message);
            errorMessage = "Error while Creating sales Excel Sheet.";
            noError = false;
        }
        finally
        {
            // we generated the excel file, save it to the path
            excelWorkbook.Close(true, excelFilePath, Type.Missing);
            excelApp.Workbooks.Close();
            excelApp.Quit();
        }
        // Stores the sales file name under its own ViewState key, so each template type keeps a
        // separate download target.
        if (noError)
        {
            lblMessageCreate.Text = "Sales Excel Sheet created Succesfully.";
            ViewState["DownLoadSaleFileName"] = excelFileName;
            btnDownloadSale.Enabled = true;
        }
        else
            lblerrCreate.Text = errorMessage;
    }

    /// <summary>
    /// Same guard as the stock-and-sales download, but reads the sales template's ViewState key.
    /// </summary>
    protected void btnDownloadSale_Click(object sender, EventArgs e)
    {
        string fileName = (string)ViewState["DownLoadSaleFileName"];
        if (string.IsNullOrEmpty(fileName))
        {
            lblerrCreate.Text = "Create excel before download.";
            return;
        }
        SaveFile(fileName);
    }

    /// <summary>
    /// Builds the dump report template. It has no database-driven control grid: the Controls sheet
    /// holds only fixed settings (report type, date range, unit, options, invoice number, output
    /// and export format), each linked to a hidden J cell. Only the unit list is read from the
    /// database.
    /// </summary>
    protected void btnDumpExcel_Click(object sender, EventArgs e)
    {
        bool noError = false;
        string errorMessage = string.Empty;
        int currentRow = 1;
        lblerrCreate.Text = string.Empty;
        lblMessageCreate.Text = string.Empty;
        string excelFileName = "DumpReport_ExcelTemplate_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xlsx";
        string excelFilePath = Server.MapPath("ManualExcelSheet\\" + excelFileName);
        Excel.Application excelApp = new Excel.Application();
        Excel.Workbook excelWorkbook = excelApp.Workbooks.Add(System.Reflection.Missing.Value);
        Excel.Worksheet excelWrkSheet = null;
        Excel.Worksheet excelWorkSheetCriteria = null;
        Excel.Worksheet excelSheet = null;
        Excel.Range range = null;


        try
        {
            if (excelWrkSheet != null)
            {
                excelWrkSheet = (Excel.Worksheet)excelWorkbook.Worksheets.Add(System.Reflection.Missing.Value, excelWrkSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            }
            else
            {
                excelWrkSheet = (Excel.Worksheet)excelWorkbook.ActiveSheet;
            }
            excelWrkSheet.Name = "Controls";

            excelWorkSheetCriteria = (Excel.Worksheet)excelWorkbook.Worksheets.Add(System.Reflection.Missing.Value, excelWrkSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            excelWorkSheetCriteria.Name = "Criteria";

            excelSheet = (Excel.Worksheet)excelWorkbook.Worksheets.Add(System.Reflection.Missing.Value, excelWrkSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            excelSheet.Name = "Data";

            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Dump Report";
            range.Font.Bold = true;
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Dump Report Of";
            range.EntireColumn.ColumnWidth = 15;
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            range.EntireColumn.ColumnWidth = 20;
            Excel.Shape chkOpen;
            // Report type drop-down; its linked J cell receives 1 to 4 by position, with Sale
            // preselected.
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlDropDown, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), Convert.ToInt32(range.Width), Convert.ToInt32(range.Height));
            chkOpen.Name = "ddlDumpReportOf";
            chkOpen.ControlFormat.LinkedCell = "J" + currentRow;
            chkOpen.ControlFormat.AddItem("Sale", "1");
            chkOpen.ControlFormat.AddItem("Purchase", "2");
            chkOpen.ControlFormat.AddItem("Adjustment", "3");
            chkOpen.ControlFormat.AddItem("All", "4");
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
            range.Value2 = "1";
            currentRow++;
            #region Date
            // Current-month default range, the same as in the other templates.
            DateTime dt = DateTime.Today;
            int daysToAdd = DateTime.DaysInMonth(dt.Year, dt.Month);
            DateTime firstDayOfMonth = new DateTime(dt.Year, dt.Month, 1);
            DateTime lastDayOfMonth = new DateTime(dt.Year, dt.Month, daysToAdd);
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "From Date";
            range.EntireColumn.ColumnWidth = 15;
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            range.Value2 = firstDayOfMonth.ToString("dd-MMM-yyyy");
            range.NumberFormat = "DD-MMM-YYYY";
            range.Locked = false;
            currentRow++;

            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "To Date";
            range.EntireColumn.ColumnWidth = 15;
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            range.Value2 = lastDayOfMonth.ToString("dd-MMM-yyyy");
            range.NumberFormat = "DD-MMM-YYYY";
            range.Locked = false;
            currentRow++;
            #endregion
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Output In";
            range.EntireColumn.ColumnWidth = 15;
            range.Font.Bold = true;
            // Same unit-of-measure list, Reporting Unit row, drop-down and K lookup as the
            // stock-and-sales template, using J as the linked column.
            string uom = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
            string uomrow = string.Empty;
            query = "select ID,UOMDescription as Name from UOMMaster";
            DataSet dsTbl = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", query);
            if (dsTbl.Tables.Count > 0)
            {
                index = 0;
                while (index < dsTbl.Tables[0].Rows.Count)
                {
                    tempIndex = index + 1;
                    range = (Excel.Range)excelSheet.get_Range("F" + tempIndex.ToString(), "F" + tempIndex.ToString());
                    range.Value2 = tempIndex.ToString();
                    range = (Excel.Range)excelSheet.get_Range("G" + tempIndex.ToString(), "G" + tempIndex.ToString());
                    range.Value2 = dsTbl.Tables[0].Rows[index][0].ToString();
                    range = (Excel.Range)excelSheet.get_Range("H" + tempIndex.ToString(), "H" + tempIndex.ToString());
                    range.Value2 = dsTbl.Tables[0].Rows[index][1].ToString();
                    if (uom == dsTbl.Tables[0].Rows[index][0].ToString())
                    {
                        uomrow = tempIndex.ToString();
                    }
                    index++;
                }
            }
            tempIndex++;
            range = (Excel.Range)excelSheet.get_Range("F" + tempIndex.ToString(), "F" + tempIndex.ToString());
            range.Value2 = tempIndex.ToString();
            range = (Excel.Range)excelSheet.get_Range("G" + tempIndex.ToString(), "G" + tempIndex.ToString());
            range.Value2 = "0";
            range = (Excel.Range)excelSheet.get_Range("H" + tempIndex.ToString(), "H" + tempIndex.ToString());
            range.Value2 = "Reporting Unit";

            string lstrg = "=" + excelSheet.Name + "!$H$1:$H$" + tempIndex;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlDropDown, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), Convert.ToInt32(range.Width), Convert.ToInt32(range.Height));
            chkOpen.Name = "ddlOutputIn";
            chkOpen.ControlFormat.LinkedCell = "J" + currentRow;
            chkOpen.ControlFormat.ListFillRange = lstrg;
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
            if (uomrow != "")
            {
                range.Value2 = uomrow;
            }
            else
            {
                range.Value2 = tempIndex;
            }

            range = (Excel.Range)excelWrkSheet.get_Range("K" + currentRow, "K" + currentRow);
            range.Formula = "=VLOOKUP($J$" + currentRow + "," + excelSheet.Name + "!$F$1:$H$" + tempIndex + ",2,0)";
            currentRow++;

            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlCheckBox, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), 100, Convert.ToInt32(range.Height));
            chkOpen.Name = "chkIncludeValidation";
            chkOpen.ControlFormat.LinkedCell = "J" + currentRow;
            chkOpen.TextFrame.Characters(Type.Missing, Type.Missing).Text = "Include Validation";
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
            range.Value2 = "TRUE";
            currentRow++;

            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlCheckBox, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), 100, Convert.ToInt32(range.Height));
            chkOpen.Name = "chkIncludePromotion";
            chkOpen.ControlFormat.LinkedCell = "J" + currentRow;
            chkOpen.TextFrame.Characters(Type.Missing, Type.Missing).Text = "Include Promotion";
            // The Include Promotion box is disabled and its cell kept locked, so the user cannot
            // untick it. The linked value preset to TRUE below is what the sheet carries.
            chkOpen.ControlFormat.Enabled = false;
            range.Locked = true;
            range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
            range.Value2 = "TRUE";
            currentRow++;

            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            // Include Transfer and Sales Additional Details both start unticked.
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlCheckBox, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), 100, Convert.ToInt32(range.Height));
            chkOpen.Name = "chkIncludeTransfer";
            chkOpen.ControlFormat.LinkedCell = "J" + currentRow;
            chkOpen.TextFrame.Characters(Type.Missing, Type.Missing).Text = "Include Transfer";
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
            range.Value2 = "FALSE";
            currentRow++;

            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlCheckBox, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), 100, Convert.ToInt32(range.Height));
            chkOpen.Name = "chkAdditionalDetails";
            chkOpen.ControlFormat.LinkedCell = "J" + currentRow;
            chkOpen.TextFrame.Characters(Type.Missing, Type.Missing).Text = "Sales Additional Details";
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
            range.Value2 = "FALSE";
            currentRow++;

            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Invoice Number";
            range.EntireColumn.ColumnWidth = 15;
            range.Font.Bold = true;
            // Empty, unlocked cell where the user may type an invoice number; nothing mirrors it
            // into column J.
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            range.Value2 = "";
            range.Locked = false;
            currentRow++;

            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Output As";
            range.Font.Bold = true;
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlCheckBox, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), 100, Convert.ToInt32(range.Height));
            chkOpen.Name = "chkExecuteQuery";
            chkOpen.ControlFormat.LinkedCell = "J" + currentRow;
            chkOpen.TextFrame.Characters(Type.Missing, Type.Missing).Text = "Generate Report";
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
            range.Value2 = "TRUE";
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlCheckBox, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), 100, Convert.ToInt32(range.Height));
            chkOpen.Name = "chkExportReport";
            chkOpen.ControlFormat.LinkedCell = "J" + currentRow;
            chkOpen.TextFrame.Characters(Type.Missing, Type.Missing).Text = "Export Report";
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
            range.Value2 = "FALSE";
            currentRow++;
            range = (Excel.Range)excelWrkSheet.get_Range("A" + currentRow, "A" + currentRow);
            range.Value2 = "Export To ";
            range.EntireColumn.ColumnWidth = 15;
            range.Font.Bold = true;
            range = (Excel.Range)excelWrkSheet.get_Range("B" + currentRow, "B" + currentRow);
            range.EntireColumn.ColumnWidth = 20;
            // Export format drop-down; its linked J cell receives 1 to 4 by position, with Excel
            // (2) preselected.
            chkOpen = excelWrkSheet.Shapes.AddFormControl(Excel.XlFormControl.xlDropDown, Convert.ToInt32(range.Left), Convert.ToInt32(range.Top), Convert.ToInt32(range.Width), Convert.ToInt32(range.Height));
            chkOpen.Name = "ddlExportAs";
            chkOpen.ControlFormat.LinkedCell = "J" + currentRow;
            chkOpen.ControlFormat.AddItem("HTML", "1");
            chkOpen.ControlFormat.AddItem("Excel", "2");
            chkOpen.ControlFormat.AddItem("CSV", "3");
            chkOpen.ControlFormat.AddItem("ASCII", "4");
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("J" + currentRow, "J" + currentRow);
            range.Value2 = "2";

            // Hides the helper columns and unlocks J so the linked cells stay writable once
            // protected. The Data sheet and Criteria sheet are then set up exactly as in the other
            // templates.
            range = (Excel.Range)excelWrkSheet.get_Range("J:J");
            range.EntireColumn.Hidden = true;
            range.Locked = false;

            range = (Excel.Range)excelWrkSheet.get_Range("K:K");
            range.EntireColumn.Hidden = true;
            range.Locked = false;
            range = (Excel.Range)excelWrkSheet.get_Range("L:L");
            range.EntireColumn.Hidden = true;
            range.Locked = false;
            excelSheet.Visible = Excel.XlSheetVisibility.xlSheetHidden;


            range = (Excel.Range)excelWorkSheetCriteria.get_Range("A:A");
            range.EntireColumn.ColumnWidth = 20;
            range.Locked = false;
            range = (Excel.Range)excelWorkSheetCriteria.get_Range("B:B");
            range.EntireColumn.ColumnWidth = 20;
            range.Locked = false;
            range = (Excel.Range)excelWorkSheetCriteria.get_Range("A1", "A1");
            range.Value2 = "Control";
            range.Locked = true;
            range = (Excel.Range)excelWorkSheetCriteria.get_Range("B1", "B1");
            range.Value2 = "Value";
            range.Locked = true;

            excelWrkSheet.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
            excelWorkSheetCriteria.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
            excelWrkSheet.Activate();
            noError = true;
        }
        catch (Exception ex)
        {
            // Logs the exception message and shows a fixed dump-report error; noError stays false,
            // so the download button is left as it was.
            exp.WriteToLog("SelsalixTemplates page, Create Dump Report excel function", ex.Message);
            errorMessage = "Error while Creating Dump Report Excel Sheet.";
            noError = false;
        }
        finally
        {
            // we generated the excel file, save it to the path
            excelWorkbook.Close(true, excelFilePath, Type.Missing);
            excelApp.Workbooks.Close();
            excelApp.Quit();
        }
        if (noError)
        {
            lblMessageCreate.Text = "Dump Report Excel Sheet created Succesfully.";
            ViewState["DownLoadDumpFileName"] = excelFileName;
            btnDownloadDump.Enabled = true;
        }
        else
            lblerrCreate.Text = errorMessage;
    }
    /// <summary>
    /// Reads the dump template's file name from ViewState. Without a prior successful build on this
    /// page it shows an error instead of calling SaveFile.
    /// </summary>
    protected void btnDownloadDump_Click(object sender, EventArgs e)
    {
        string fileName = (string)ViewState["DownLoadDumpFileName"];
        if (string.IsNullOrEmpty(fileName))
        {
            lblerrCreate.Text = "Create excel before download.";
            return;
        }
        SaveFile(fileName);
    }
}

/*
 * Builds protected Excel templates for offline sales entry and reads the filled templates back
 * into sales tables, either for a distributor or for a user, as picked in rblSelection. Page_Load
 * and rblSelection_SelectedIndexChanged fill the picker lists. btnCreateExcel_click checks the
 * choices and calls one of two workbook builders; each saves its file under ManualExcelSheet and
 * puts the file name in ViewState so that SaveFile can stream it. On import, the upload is
 * re-saved through Excel and read sheet by sheet over OLE DB. It is then checked against an MD5
 * key stored in a hidden template row, filtered to rows that carry quantities, and passed to
 * SaveSecondaryData or SaveTertiaryData. Those walk each Cases/Bottles column pair, turn it into
 * one quantity, and insert or replace one database row per customer, item and period-end date.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Office.Interop.Excel;

using System.Data;
using OleDbExcel; // the OLE DB Excel providers' stand-in (stubs/OleDbExcel): Mono's System.Data.OleDb is not implemented
using System.Drawing;
using System.IO;
using System.Text;

using System.Configuration;
using System.Data.Odbc;
using DataTable = System.Data.DataTable;

public partial class OfflineEntry : System.Web.UI.Page
{
    /// <summary>
    /// Runs every database read on this page (FillCombo, ReturnScaler, ExecuteSQL, GetIntID),
    /// always against the ConnectionString app setting.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Writes error-log entries from every catch block; its static ExcelConnectionString also
    /// builds the OLE DB connection string in ReadExcelToTable.
    /// </summary>
    Export exp = new Export();

    /// <summary>
    /// Writes an audit-log entry after each insert, soft delete or delete in the two save methods.
    /// </summary>
    AreaTree areaObj = new AreaTree();

    string subPath = "ManualExcelSheet";
    /// <summary>
    /// ConvertToColumnName indexes this alphabet, and its length of 26 is the radix.
    /// </summary>
    private const string _letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

    /// <summary>
    /// Holds SQL text shared by the page methods; each method sets it before use.
    /// </summary>
    string Query;
    /// <summary>
    /// Page-level loop counters used by the workbook builders; btnImportExcel_click and the save
    /// methods declare their own loop variables.
    /// </summary>
    int i, j;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Lists are bound only on the first request; on postbacks view state restores the items,
        // and rebinding here would reset the user's selections before the click handlers read
        // them.
        if (!Page.IsPostBack)
        {
            // Distributor data binding
            if (rblSelection.SelectedIndex == 0)
            {
                // Index 0 of rblSelection means distributors: those with a
                // DistributorFileTypeSettings row for ModuleType 2 and FileType 9 whose area has,
                // in its AreaParentId string, any area mapped to the logged-in user.
                Query = "select Pdistributor.DistributorId as DistributorId,Distributor from DistributorFileTypeSettings join Pdistributor on ModuleType = 2 and FileType = 9 and PDistributor.DistributorId = DistributorFileTypeSettings.DistributorId and PDistributor.AREAID in(SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (string)Session["LoginId"] + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
                ddlDistUser.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlDistUser.DataTextField = "Distributor";
                ddlDistUser.DataValueField = "DistributorId";
                ddlDistUser.DataBind();
                lblDistUser.Text = genObj.getLabelName("DISTRIBUTOR");
                // The prompt at index 0 lets the click handlers treat SelectedIndex 0 as "nothing
                // chosen". The prompt text is the label text with its last two characters removed.
                ddlDistUser.Items.Insert(0, "Select " + lblDistUser.Text.Substring(0, (lblDistUser.Text.Length - 2)));
            }
            else
            {
                // Any other index lists users of type '6' whose area falls under the login's
                // mapped areas, matched the same way as distributors.
                Query = "select ID,Name from USERMASTER where type ='6' and AREAID in(SELECT AreaId FROM AreaParentList ,(select userareaid from UserAreaMapping where UserId ='" + (string)Session["LoginId"] + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Name";
                ddlDistUser.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlDistUser.DataTextField = "Name";
                ddlDistUser.DataValueField = "ID";
                ddlDistUser.DataBind();
                ddlDistUser.Items.Insert(0, "Select User");
                lblDistUser.Text = "User";
            }
            // Month data binding
            Query = "select distinct Month,MonthName,MonthNameOrder from pdate order by MonthNameOrder";
            // The Month value goes straight into new DateTime(year, month, 1) in both builders,
            // which throws unless it is 1 to 12.
            ddlMonth.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlMonth.DataTextField = "MonthName";
            ddlMonth.DataValueField = "Month";
            ddlMonth.DataBind();
            ddlMonth.Items.Insert(0, "Select Month");

            // Year data binding
            Query = "select distinct YEAR from PDate where FYear =(select distinct FYear from PDate where date = CONVERT(VARCHAR(10),GETDATE(),120)) order by year";
            // Offers only the years of the financial year that contains today's date.
            ddlYear.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlYear.DataTextField = "YEAR";
            ddlYear.DataValueField = "YEAR";
            ddlYear.DataBind();
            ddlYear.Items.Insert(0, "Select Year");
        }
    }



    /// <summary>
    /// Creating Excel sheet for Secondary or Tertiary
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnCreateExcel_click(object sender, EventArgs e)
    {
        // Index 0 is the inserted prompt, so a real distributor or user must be picked before
        // month and year are checked.
        if (ddlDistUser.SelectedIndex > 0)
        {
            if (ddlMonth.SelectedIndex > 0 && ddlYear.SelectedIndex > 0)
            {
                // The same radio selection that filled ddlDistUser chooses the builder, so the
                // selected value is a DistributorId for the secondary builder and a user ID for
                // the tertiary one.
                if (rblSelection.SelectedIndex == 0)
                {
                    CreateSecondarySalesExcel();
                }
                else
                {
                    CreateTertiarySalesExcel();
                }
            }
            else
            {
                lblerrCreate.Text = "Please select Month and Year." ;
            }
        }
        else
        {
            if (rblSelection.SelectedIndex == 0)
            {
                // Reuses the trimmed label text from the prompt so the message names the
                // distributor label the page shows.
                lblerrCreate.Text = "Please select " + lblDistUser.Text.Substring(0, (lblDistUser.Text.Length - 2)) + ".";
            }
            else
            {
                lblerrCreate.Text = "Please select User.";
            }
        }
    }


    /// <summary>
    /// Builds the secondary template in one Excel session. Sheet OffLine lists the distributor's
    /// parties as links (ids in hidden column A) and ends with a hidden row holding the MD5 key.
    /// Sheets OffLine1, OffLine2… hold one block per party: a party row, a row of merged size
    /// headings, a Cases/Bottles row, then one row per brand with quantity cells unlocked only
    /// where that brand has that size. Two passes over the parties share one row arithmetic: the
    /// first creates the sheets and links, the second fills the blocks. On success the label and
    /// ViewState are updated for the download.
    /// </summary>
    private void CreateSecondarySalesExcel()
    {
        lblerrCreate.Text = "";
        lblMessageCreate.Text = "";

        bool flag = false;
        int xrow = 0, k = 1;
        string Id = "", tmpStr = "";
        string ErrorMessage = "", ShortKey = "", titles = "";
        string subTotalRowEndString = "", subTotalRowStartString = "";

        //Column For Excel Sheets
        int partyRow, m;

        int cnt = 1, cnt1 = 1;

        DataSet ds = new DataSet();
        DataSet ds1 = new DataSet();
        DataSet ds3 = new DataSet();
        //Excel File Name
        string fileName = ddlDistUser.SelectedItem.Text.Replace(" ", "_") + "_ExcelTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        //Excel File Path Where we want to save
        string strFilePath = Server.MapPath("ManualExcelSheet\\" + fileName);
        // Starts an Excel instance through COM interop. The finally block below saves, closes and
        // quits it, whether or not the build succeeds.
        Application oXL = new ApplicationClass();

        Workbook oWB = oXL.Workbooks.Add(System.Type.Missing);
        Worksheet oSheet1 = null;
        Worksheet oSheet2 = null;
        Range oRng = null;
        try
        {
            string periodText = "";
            // Reads the name of the distributor's configured period. Only "Monthly" sets
            // periodText; any other value leaves it empty, and the import then cannot parse a date
            // from C2.
            Query = "SELECT FileTypeMaster.Name FROM FileTypeMaster,DistributorFileTypeSettings WHERE FileTypeMaster.ID = DistributorFileTypeSettings.Period AND DistributorFileTypeSettings.DistributorId = '" + ddlDistUser.SelectedValue.Replace("'", "''") + "'";
            string Period = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
            if (Period == "Monthly")
            {
                // Example: month 2 of a non-leap year gives a start on day 1, and AddMonths(1)
                // then AddDays(-1) lands on day 28. The quoted '/' forces a literal slash whatever
                // the server culture, giving "dd/MM/yyyy - dd/MM/yyyy", which btnImportExcel_click
                // parses by position.
                DateTime startDate = new DateTime(Convert.ToInt32(ddlYear.SelectedValue.ToString()), Convert.ToInt32(ddlMonth.SelectedValue.ToString()), 1);
                DateTime nextMonth = startDate.AddMonths(1);
                DateTime endDate = nextMonth.AddDays(-1);
                periodText = startDate.ToString("dd'/'MM'/'yyyy") + " - " + endDate.ToString("dd'/'MM'/'yyyy");
            }

            // The folder must exist before the finally block saves the workbook into it.
            bool exists = System.IO.Directory.Exists(Server.MapPath("ManualExcelSheet\\"));
            if (!exists)
                System.IO.Directory.CreateDirectory(Server.MapPath("ManualExcelSheet\\"));

            // Get the first worksheet.
            if (oSheet1 != null)
                oSheet1 = (Worksheet)oWB.Worksheets.Add(Type.Missing, oSheet1, Type.Missing, Type.Missing);
            else
                oSheet1 = (Worksheet)oWB.ActiveSheet;

            // The sheet names matter: the second pass finds its sheets by name as "OffLine" plus a
            // counter, starting at OffLine1.
            oSheet1.Name = "OffLine";

            oSheet2 = (Worksheet)oWB.Worksheets.Add(Type.Missing, oSheet1, Type.Missing, Type.Missing);
            oSheet2.Name = "OffLine1";
            // Add table headers going cell by cell.
            oRng = oSheet1.get_Range("A1", "A1");
            // A1 (raw selected id) and C2 (period text) are read back on import as Rows[0][0] and
            // Rows[1][2] to rebuild the MD5 key.
            oRng.Value2 = ddlDistUser.SelectedValue.ToString();
            oRng = oSheet1.get_Range("B1", "B1");
            oRng.Value2 = "Distributor";
            oRng.EntireColumn.ColumnWidth = 50;
            oRng = oSheet1.get_Range("C1", "C1");
            oRng.Value2 = ddlDistUser.SelectedItem.Text;
            oRng = oSheet1.get_Range("B2", "B2");
            oRng.Value2 = "Period";
            oRng = oSheet1.get_Range("C2", "C2");
            oRng.Value2 = periodText;
            oRng = oSheet1.get_Range("B3", "B3");
            oRng.Font.Bold = true;
            oRng.Value2 = "Party Name";
            oRng.EntireColumn.ColumnWidth = 50;
            // The key ties the file to this distributor, to the secondary type and to the period.
            // It is written into the hidden row after the party list, and the import recomputes it
            // from A1 and C2.
            Id = getMd5Hash(ddlDistUser.SelectedValue + "_Secondary_" + periodText);

            // The distributor's area scopes both parties and items: by substring match on
            // AreaParentId, and for items also through fnGetUserAreaParent.
            string areaId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AREAID from PDistributor where DistributorId = '" + ddlDistUser.SelectedValue.Replace("'", "''") + "'");
            // Yields the bracketed size list in ITEMSIZESEQUENCE order with a trailing comma, e.g.
            // "[S1],[S2],", cut at 1000 characters by SUBSTRING. It becomes the PIVOT column list
            // below.
            tmpStr = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT SUBSTRING((SELECT '[' + itemsize + '],' FROM (select distinct itemsize,ITEMSIZESEQUENCE from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + areaId + "%' " + "union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + areaId + "')))) as ptem order by ITEMSIZESEQUENCE FOR XML PATH('')),0,1000)");

            // With no sizes there is nothing to pivot; flag stays false and this text is shown,
            // though the finally block still saves the one-sheet workbook.
            if (tmpStr == "")
            {
                titles = "Error due to Data Unavailability of Required table";
            }
            else
            {
                // ds columns are [0] Customerid and [1] a display text of party, area, licence
                // type and licence number joined by commas; both are written into the sheets and
                // links.
                Query = "select Customerid, Party + ',' + PCustomer.AREA + ',' + LICENCETYPE + ',' + LicenceNo as Party from PCustomer,AreaParentList where PCustomer.AREAID = AreaParentList.Areaid and AreaParentId like '%" + areaId + "%' order by Party";
                ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);

                // The Substring drops the trailing comma ("[S1],[S2]," becomes "[S1],[S2]"). The
                // result has columns BRANDID, BRAND, then one per size. Each size cell is SUM(0),
                // so 0 where the brand comes in that size and NULL where it does not; the data-row
                // loop turns NULL into a locked "X" and 0 into an editable cell.
                Query = "SELECT * FROM (SELECT BRANDID,BRAND,ITEMSIZE,0 as Amount from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + areaId + "%' " +
                         "union select itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + areaId + "')))) as s" +
                         " PIVOT (SUM(Amount) FOR [ITEMSIZE] IN (" + tmpStr.Substring(0, (tmpStr.Length - 1)) + "))AS pt";
                ds3 = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);

                // ds1 returns ITEMSIZEID in the same ITEMSIZESEQUENCE order as the pivot columns,
                // so each id in hidden row 1 sits above its matching size pair. The save methods
                // read the item size from that row.
                Query = "select distinct ITEMSIZEID,itemsize,ITEMSIZESEQUENCE from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + areaId + "%' " +
                        "union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + areaId + "'))) order by ITEMSIZESEQUENCE";
                ds1 = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);

                // QtyType decides which cell of each pair is editable: "11" both Cases and
                // Bottles, "12" Cases only, "13" Bottles only.
                Query = "select QtyType from DistributorFileTypeSettings where DistributorId ='" + ddlDistUser.SelectedValue.Replace("'", "''") + "'";
                string qtyType = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                // xrow is the number of brand rows in every party block.
                xrow = ds3.Tables[0].Rows.Count;


                // First pass: sheet OffLine gets one row per party, starting at row 4 under the
                // headings, with a link to where that party's block will start.
                partyRow = 4;
                for (i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    // When the next block would reach row 65500, the current sheet is finished
                    // (columns A and B hidden, C widened, sheet protected) and a new
                    // "OffLine"+cnt1 sheet is added. This keeps each sheet under the .xls limit of
                    // 65,536 rows.
                    if (cnt + xrow >= 65500)
                    {
                        ErrorMessage = "A1";
                        oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                        oRng.EntireColumn.Hidden = true;
                        ErrorMessage = "B1";
                        oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                        oRng.EntireColumn.Hidden = true;

                        ErrorMessage = "C1";
                        oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                        oRng.EntireColumn.ColumnWidth = 50;
                        oSheet2.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);


                        cnt1++;
                        oSheet2 = (Worksheet)oWB.Worksheets.Add(Type.Missing, oSheet1, Type.Missing, Type.Missing);
                        oSheet2.Name = "OffLine" + cnt1;
                        cnt = 1;
                    }

                    // Column A of OffLine is hidden and holds the customer id beside each party
                    // link.
                    ErrorMessage = "A" + partyRow.ToString();
                    oRng = oSheet1.get_Range(ErrorMessage, ErrorMessage);
                    oRng.EntireColumn.Hidden = true;
                    oRng.Value2 = ds.Tables[0].Rows[i][0].ToString();

                    ErrorMessage = "B" + partyRow.ToString();
                    oRng = oSheet1.get_Range(ErrorMessage, ErrorMessage);
                    // The link shows the party text and targets column C at row cnt of the sheet
                    // that will hold this party's block.
                    oSheet1.Hyperlinks.Add(oRng, "#" + oSheet2.Name + "!C" + cnt, Type.Missing, "Go to", ds.Tables[0].Rows[i][1].ToString());

                    // Each block takes xrow + 5 rows. With xrow = 10, blocks start at rows 1, 16,
                    // 31 and so on.
                    cnt = (cnt + xrow) + 5;
                    partyRow++;
                }


                // Second pass: the counters are reset and the same rollover test is replayed, so
                // every block lands where the first pass pointed its link. Changing the step or
                // the limit in only one of the loops breaks the links.
                partyRow = 4;
                cnt1 = 1;
                cnt = 1;
                // The first pass may have protected this sheet at rollover, so it is unprotected
                // before any cell is written.
                oSheet2 = (Worksheet)oWB.Worksheets["OffLine1"];
                oSheet2.Unprotect(ConfigurationSettings.AppSettings["XlsPassword"]);
                for (i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    if (cnt + xrow >= 65500)
                    {
                        // The sheet was already created by the first pass under this name, so here
                        // it is only looked up and unprotected.
                        oSheet2.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
                        cnt1++;
                        oSheet2 = (Worksheet)oWB.Worksheets["OffLine" + cnt1];
                        oSheet2.Unprotect(ConfigurationSettings.AppSettings["XlsPassword"]);
                        cnt = 1;
                    }

                    // k walks the rows of the current block, starting at its first row.
                    k = cnt;
                    // k is 1 only for the first block of each sheet, so every sheet gets its own
                    // hidden id row 1 and column validation.
                    if (k == 1)
                    {
                        ErrorMessage = "C1";
                        oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                        oRng.Value2 = "ItemSizeId";

                        # region Column headings in sheet2

                        // m = 3 maps to column "D" (ConvertToColumnName is zero-based), so the
                        // first size uses D:E, the next F:G, and so on.
                        m = 3;
                        for (j = 0; j < ds1.Tables[0].Rows.Count; j++)
                        {
                            ErrorMessage = ConvertToColumnName(m) + "1";
                            ShortKey = ConvertToColumnName(m + 1) + "1";
                            oRng = oSheet2.get_Range(ErrorMessage, ShortKey);
                            // Setting Value2 on a two-cell range writes the size id into both
                            // cells; the save methods read it from the left cell at index j.
                            oRng.Value2 = ds1.Tables[0].Rows[j][0].ToString();
                            // Validation covers the whole columns of the pair. QtyType "12" allows
                            // decimals and the others allow whole numbers; the
                            // int.MinValue..int.MaxValue bounds only require a number.
                            if (qtyType == "12")
                            {
                                oRng.EntireColumn.Validation.Add(XlDVType.xlValidateDecimal, XlDVAlertStyle.xlValidAlertStop, XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue); // Number validation for column cells
                            }
                            else
                            {
                                oRng.EntireColumn.Validation.Add(XlDVType.xlValidateWholeNumber, XlDVAlertStyle.xlValidAlertStop, XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue); // Number validation for column cells
                            }
                            oRng.EntireColumn.Validation.ErrorTitle = "Numeric Validation";
                            oRng.EntireColumn.Validation.ErrorMessage = "Enter Numeric Values";
                            oRng.EntireColumn.Validation.ShowError = true;

                            m += 2;
                        }
                        # endregion

                        // oRng is the last range set, which is always in row 1 (C1 if ds1 is
                        // empty), so this hides the id row.
                        oRng.EntireRow.Hidden = true;
                        k++;
                    }

                    // Party row of the block: customer id in A, display text in C.
                    ShortKey = "A" + k.ToString();
                    oRng = oSheet2.get_Range(ShortKey, ShortKey);
                    oRng.Value2 = ds.Tables[0].Rows[i][0].ToString();

                    ShortKey = "C" + k.ToString();
                    oRng = oSheet2.get_Range(ShortKey, ShortKey);
                    oRng.Value2 = ds.Tables[0].Rows[i][1].ToString();
                    k++;

                    # region Column Headings

                    // Heading row: each size column of ds3, skipping BRANDID and BRAND at indexes
                    // 0 and 1, is merged across its pair, centred and grey. The row below labels
                    // the pair Cases and Bottles.
                    m = 3;
                    for (int l = 2; l < ds3.Tables[0].Columns.Count; l++)
                    {
                        subTotalRowStartString = ConvertToColumnName(m);
                        subTotalRowEndString = ConvertToColumnName(m + 1);
                        ErrorMessage = subTotalRowStartString + k.ToString();
                        ShortKey = subTotalRowEndString + k.ToString();
                        oRng = oSheet2.get_Range(ErrorMessage, ShortKey);
                        oRng.Merge(Type.Missing);
                        oRng.Value2 = ds3.Tables[0].Columns[l].ColumnName.ToString();
                        oRng.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                        oRng.Interior.Color = ColorTranslator.ToOle(Color.Gray);

                        ErrorMessage = subTotalRowStartString + (k + 1).ToString();
                        ShortKey = subTotalRowEndString + (k + 1).ToString();
                        oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                        oRng.Value2 = "Cases";
                        oRng.Interior.Color = ColorTranslator.ToOle(Color.Gray);
                        oRng = oSheet2.get_Range(ShortKey, ShortKey);
                        oRng.Value2 = "Bottles";
                        oRng.Interior.Color = ColorTranslator.ToOle(Color.Gray);
                        m += 2;

                    }


                    // Moves k past both heading rows to the first brand row.
                    k += 2;
                    # endregion
                    # region Data rows in Sheet 2
                    // One row per brand: customer id in A, brand id in B, brand name in C. The
                    // save methods read A and B as columns 0 and 1, and the import keeps only rows
                    // with C filled.
                    for (int dataRow = 0; dataRow < ds3.Tables[0].Rows.Count; dataRow++)
                    {
                        ErrorMessage = "A" + k.ToString();
                        oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                        oRng.Value2 = ds.Tables[0].Rows[i][0].ToString();

                        ErrorMessage = "B" + k.ToString();
                        oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                        oRng.Value2 = ds3.Tables[0].Rows[dataRow][0].ToString();

                        ErrorMessage = "C" + k.ToString();
                        oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                        oRng.Value2 = ds3.Tables[0].Rows[dataRow][1].ToString();

                        m = 3;
                        for (int ii = 2; ii < ds3.Tables[0].Columns.Count; ii++)
                        {
                            subTotalRowStartString = ConvertToColumnName(m);
                            subTotalRowEndString = ConvertToColumnName(m + 1);

                            ErrorMessage = subTotalRowStartString + k.ToString();
                            ShortKey = subTotalRowEndString + k.ToString();
                            // A NULL pivot cell prints as "", meaning the brand has no such size;
                            // both cells become a grey "X" and stay locked. The import and save
                            // methods treat "X" as no entry.
                            if (ds3.Tables[0].Rows[dataRow][ii].ToString() == "")
                            {
                                oRng = oSheet2.get_Range(ErrorMessage, ShortKey);
                                oRng.Interior.Color = ColorTranslator.ToOle(Color.LightGray);
                                oRng.Value2 = "X";
                            }
                            else
                            {
                                // Unlocked cells stay editable after Protect; they start at "0",
                                // which the import filter also treats as no entry.
                                if (qtyType == "11")
                                {
                                    oRng = oSheet2.get_Range(ErrorMessage, ShortKey);
                                    oRng.Value2 = ds3.Tables[0].Rows[dataRow][ii].ToString();
                                    oRng.Locked = false;
                                }
                                else if (qtyType == "12")
                                {
                                    // Cases only: the Bottles cell is locked and marked "X".
                                    oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                                    oRng.Value2 = ds3.Tables[0].Rows[dataRow][ii].ToString();
                                    oRng.Locked = false;
                                    oRng = oSheet2.get_Range(ShortKey, ShortKey);
                                    oRng.Interior.Color = ColorTranslator.ToOle(Color.LightGray);
                                    oRng.Value2 = "X";
                                }
                                else if (qtyType == "13")
                                {
                                    // Bottles only: the Cases cell is locked and marked "X".
                                    oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                                    oRng.Value2 = "X";
                                    oRng.Interior.Color = ColorTranslator.ToOle(Color.LightGray);
                                    oRng = oSheet2.get_Range(ShortKey, ShortKey);
                                    oRng.Value2 = ds3.Tables[0].Rows[dataRow][ii].ToString();
                                    oRng.Locked = false;
                                }
                            }
                            m += 2; // For two fields (case and bottles) in single cell
                        }
                        k++;
                    }
                    # endregion
                    
                    // Back link in column C under the brand rows, returning to this party's row in
                    // column B of OffLine.
                    ErrorMessage = "C" + k.ToString();
                    oSheet2.Hyperlinks.Add(oSheet2.get_Range(ErrorMessage, ErrorMessage), "#" + oSheet1.Name + "!B" + partyRow.ToString(), Type.Missing, "Go to Original sheet", "Back");

                    // Advances by the same step as the first pass, keeping blocks in line with
                    // their links.
                    cnt = (cnt + xrow) + 5;
                    partyRow++;
                }

                // A char plus a string concatenates, so this addresses B in the row after the last
                // party. That row is hidden and holds the key; the import reads it as the last
                // row, column 1, of the first table.
                ShortKey = 'B' + partyRow.ToString();
                oRng = oSheet1.get_Range(ShortKey, ShortKey);
                oRng.EntireRow.Hidden = true;
                oRng.Value2 = Id;

                // Finishes the last sheet the same way the rollover branch finishes earlier ones.
                ErrorMessage = "A1";
                oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                oRng.EntireColumn.Hidden = true;
                ErrorMessage = "B1";
                oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                oRng.EntireColumn.Hidden = true;

                ErrorMessage = "C1";
                oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                oRng.EntireColumn.ColumnWidth = 50;


                // Protect locks contents, drawing objects and scenarios and allows no formatting
                // or row/column changes. Only cells set to Locked = false can be edited.
                oSheet1.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
                oSheet2.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
                //Select sheet1 when creating sheet
                oSheet1.Activate();

                // flag is set only here, so an empty size list or any exception leaves it false
                // and shows titles instead.
                flag = true;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OfflineEntry page, Create Secondary Sales excel function", ex.Message);
            titles = "Error while Creating Excel Sheet.";
            flag = false;
        }
        finally
        {
            // Save-and-close runs on every path, so a file is written even when the build fails;
            // only a successful build offers it for download.
            oWB.Close(true, strFilePath, Type.Missing);
            oXL.Workbooks.Close();
            oXL.Quit();
        }

        if (flag)
        {
            lblMessageCreate.Text = "Excel Sheet created Succesfully." ;
            // SaveFile reads this name back from ViewState on the download postback.
            ViewState["DownLoadFileName"] = fileName;
            btnDownload.Enabled = true;
        }
        else
        {
            lblerrCreate.Text = titles;
        }
    }

    /// <summary>
    /// Builds the tertiary template with the same layout and two-pass row arithmetic as
    /// CreateSecondarySalesExcel. The period and QtyType come from UserFileTypeSettings, the area
    /// from USERMASTER, and parties are limited to customers with a RetailerSalesEntrySettings row.
    /// B1 reads "User" and the key text uses "_Tertiary_".
    /// </summary>
    private void CreateTertiarySalesExcel()
    {
        lblerrCreate.Text = "";
        lblMessageCreate.Text = "";
        bool flag = false;
        int xrow = 0, k = 1;
        string Id = "", tmpStr = "";
        string ErrorMessage = "", ShortKey = "", titles = "";
        string subTotalRowEndString = "", subTotalRowStartString = "";
        //Column For Excel Sheets
        int partyRow, m;
        int cnt = 1, cnt1 = 1;
        DataSet ds = new DataSet();
        DataSet ds1 = new DataSet();
        DataSet ds3 = new DataSet();
        //Excel File Name
        string fileName = ddlDistUser.SelectedItem.Text.Replace(" ", "_") + "_ExcelTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        //Excel File Path Where we want to save
        string strFilePath = Server.MapPath("ManualExcelSheet\\" + fileName);
        // Excel runs through COM interop; the finally block saves, closes and quits it.
        Application oXL = new ApplicationClass();

        Workbook oWB = oXL.Workbooks.Add(System.Type.Missing);
        Worksheet oSheet1 = null;
        Worksheet oSheet2 = null;
        Range oRng = null;
        try
        {
            string periodText = "";
            // Period setting for the selected user; only "Monthly" yields period text.
            Query = "SELECT FileTypeMaster.Name FROM FileTypeMaster,UserFileTypeSettings WHERE FileTypeMaster.ID = UserFileTypeSettings.Period AND UserId = '" + ddlDistUser.SelectedValue.Replace("'", "''") + "'";
            string Period = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
            if (Period == "Monthly")
            {
                // Same month-range arithmetic and literal-slash format as the secondary builder,
                // which the import parses by position.
                DateTime startDate = new DateTime(Convert.ToInt32(ddlYear.SelectedValue.ToString()), Convert.ToInt32(ddlMonth.SelectedValue.ToString()), 1);
                DateTime nextMonth = startDate.AddMonths(1);
                DateTime endDate = nextMonth.AddDays(-1);
                periodText = startDate.ToString("dd'/'MM'/'yyyy") + " - " + endDate.ToString("dd'/'MM'/'yyyy");
            }


            // The target folder must exist before the workbook is saved in the finally block.
            bool exists = System.IO.Directory.Exists(Server.MapPath("ManualExcelSheet\\"));
            if (!exists)
                System.IO.Directory.CreateDirectory(Server.MapPath("ManualExcelSheet\\"));

            // Get the first worksheet.
            if (oSheet1 != null)
                oSheet1 = (Worksheet)oWB.Worksheets.Add(Type.Missing, oSheet1, Type.Missing, Type.Missing);
            else
                oSheet1 = (Worksheet)oWB.ActiveSheet;

            // The second pass relies on these names to find its sheets again.
            oSheet1.Name = "OffLine";

            oSheet2 = (Worksheet)oWB.Worksheets.Add(Type.Missing, oSheet1, Type.Missing, Type.Missing);
            oSheet2.Name = "OffLine1";
            // Add table headers going cell by cell.
            oRng = oSheet1.get_Range("A1", "A1");
            // A1 and C2 are read back on import to rebuild the key.
            oRng.Value2 = ddlDistUser.SelectedValue.ToString();
            oRng = oSheet1.get_Range("B1", "B1");
            oRng.Value2 = "User";
            oRng.EntireColumn.ColumnWidth = 50;
            oRng = oSheet1.get_Range("C1", "C1");
            oRng.Value2 = ddlDistUser.SelectedItem.Text;
            oRng = oSheet1.get_Range("B2", "B2");
            oRng.Value2 = "Period";
            oRng = oSheet1.get_Range("C2", "C2");
            oRng.Value2 = periodText;
            oRng = oSheet1.get_Range("B3", "B3");
            oRng.Font.Bold = true;
            oRng.Value2 = "Party Name";
            oRng.EntireColumn.ColumnWidth = 50;
            // The "_Tertiary_" text keeps a user template from passing the key check when the
            // distributor option is selected, and the reverse.
            Id = getMd5Hash(ddlDistUser.SelectedValue + "_Tertiary_" + periodText);

            // The user's area scopes parties and items the same way a distributor's area does.
            string areaId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AREAID from USERMASTER where Id = '" + ddlDistUser.SelectedValue.Replace("'", "''") + "'");
            // Bracketed size list with a trailing comma for the PIVOT; empty means no sizes.
            tmpStr = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT SUBSTRING((SELECT '[' + itemsize + '],' FROM (select distinct itemsize,ITEMSIZESEQUENCE from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + areaId + "%' " +
                        "union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + areaId + "')))) as ptem order by ITEMSIZESEQUENCE FOR XML PATH('')),0,1000)");

            if (tmpStr == "")
            {
                titles = "Error due to Data Unavailability of Required table";
            }
            else
            {
                // The join with RetailerSalesEntrySettings keeps only customers that have retailer
                // entry settings.
                Query = "select PCustomer.Customerid, Party + ',' + PCustomer.AREA + ',' + LICENCETYPE + ',' + LicenceNo as Party from PCustomer,AreaParentList,RetailerSalesEntrySettings where PCustomer.AREAID = AreaParentList.Areaid and PCustomer.CustomerId = RetailerSalesEntrySettings.CustomerId and AreaParentId like '%" + areaId + "%' order by Party";
                ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);

                // Same pivot as the secondary builder: 0 marks an existing brand size, NULL a
                // missing one.
                Query = "SELECT * FROM (SELECT BRANDID,BRAND,ITEMSIZE,0 as Amount from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + areaId + "%' " +
                         "union select itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + areaId + "')))) as s" +
                         " PIVOT (SUM(Amount) FOR [ITEMSIZE] IN (" + tmpStr.Substring(0, (tmpStr.Length - 1)) + "))AS pt";
                ds3 = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);

                Query = "select distinct ITEMSIZEID,itemsize,ITEMSIZESEQUENCE from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + areaId + "%' " +
                        "union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + areaId + "'))) order by ITEMSIZESEQUENCE";
                // Size ids in the same order as the pivot columns, for hidden row 1.
                ds1 = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);

                // QtyType for the user, with the same "11", "12" and "13" cell rules.
                Query = "select QtyType from UserFileTypeSettings where UserId ='" + ddlDistUser.SelectedValue.Replace("'", "''") + "'";
                string qtyType = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                // xrow is the brand-row count in every party block.
                xrow = ds3.Tables[0].Rows.Count;


                // First pass: party links on OffLine from row 4, creating extra sheets at
                // rollover.
                partyRow = 4;
                for (i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    // The same 65500 limit as the secondary builder keeps each sheet under the
                    // .xls row limit.
                    if (cnt + xrow >= 65500)
                    {
                        ErrorMessage = "A1";
                        oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                        oRng.EntireColumn.Hidden = true;
                        ErrorMessage = "B1";
                        oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                        oRng.EntireColumn.Hidden = true;

                        ErrorMessage = "C1";
                        oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                        oRng.EntireColumn.ColumnWidth = 50;
                        oSheet2.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);


                        cnt1++;
                        oSheet2 = (Worksheet)oWB.Worksheets.Add(Type.Missing, oSheet1, Type.Missing, Type.Missing);
                        oSheet2.Name = "OffLine" + cnt1;
                        cnt = 1;
                    }

                    ErrorMessage = "A" + partyRow.ToString();
                    oRng = oSheet1.get_Range(ErrorMessage, ErrorMessage);
                    oRng.EntireColumn.Hidden = true;
                    oRng.Value2 = ds.Tables[0].Rows[i][0].ToString();

                    ErrorMessage = "B" + partyRow.ToString();
                    oRng = oSheet1.get_Range(ErrorMessage, ErrorMessage);

                    oSheet1.Hyperlinks.Add(oRng, "#" + oSheet2.Name + "!C" + cnt, Type.Missing, "Go to", ds.Tables[0].Rows[i][1].ToString());

                    // Step of xrow + 5 rows per block; the second pass must use the same step.
                    cnt = (cnt + xrow) + 5;
                    partyRow++;
                }


                // Second pass replays the rollover arithmetic and fills each block where its link
                // points.
                partyRow = 4;
                cnt1 = 1;
                cnt = 1;
                oSheet2 = (Worksheet)oWB.Worksheets["OffLine1"];
                oSheet2.Unprotect(ConfigurationSettings.AppSettings["XlsPassword"]);
                for (i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    if (cnt + xrow >= 65500)
                    {
                        oSheet2.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
                        cnt1++;
                        // Sheets created in the first pass are found again by name and
                        // unprotected.
                        oSheet2 = (Worksheet)oWB.Worksheets["OffLine" + cnt1];
                        oSheet2.Unprotect(ConfigurationSettings.AppSettings["XlsPassword"]);
                        cnt = 1;
                    }

                    k = cnt;
                    // Only the first block of a sheet writes the hidden id row and column
                    // validation.
                    if (k == 1)
                    {
                        ErrorMessage = "C1";
                        oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                        oRng.Value2 = "ItemSizeId";

                        # region Column headings in sheet2

                        m = 3;
                        for (j = 0; j < ds1.Tables[0].Rows.Count; j++)
                        {
                            ErrorMessage = ConvertToColumnName(m) + "1";
                            ShortKey = ConvertToColumnName(m + 1) + "1";
                            oRng = oSheet2.get_Range(ErrorMessage, ShortKey);
                            oRng.Value2 = ds1.Tables[0].Rows[j][0].ToString();
                            if (qtyType == "12")
                            {
                                oRng.EntireColumn.Validation.Add(XlDVType.xlValidateDecimal, XlDVAlertStyle.xlValidAlertStop, XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue); // Number validation for column cells
                            }
                            else
                            {
                                oRng.EntireColumn.Validation.Add(XlDVType.xlValidateWholeNumber, XlDVAlertStyle.xlValidAlertStop, XlFormatConditionOperator.xlBetween, int.MinValue, int.MaxValue); // Number validation for column cells
                            }
                            oRng.EntireColumn.Validation.ErrorTitle = "Numeric Validation";
                            oRng.EntireColumn.Validation.ErrorMessage = "Enter Numeric Values";
                            oRng.EntireColumn.Validation.ShowError = true;

                            m += 2;
                        }
                        # endregion

                        // Hides row 1, which holds the size ids the save method reads from row 0.
                        oRng.EntireRow.Hidden = true;
                        k++;
                    }

                    ShortKey = "A" + k.ToString();
                    oRng = oSheet2.get_Range(ShortKey, ShortKey);
                    oRng.Value2 = ds.Tables[0].Rows[i][0].ToString();

                    ShortKey = "C" + k.ToString();
                    oRng = oSheet2.get_Range(ShortKey, ShortKey);
                    oRng.Value2 = ds.Tables[0].Rows[i][1].ToString();
                    k++;

                    # region Column Headings

                    m = 3;
                    for (int l = 2; l < ds3.Tables[0].Columns.Count; l++)
                    {
                        subTotalRowStartString = ConvertToColumnName(m);
                        subTotalRowEndString = ConvertToColumnName(m + 1);
                        ErrorMessage = subTotalRowStartString + k.ToString();
                        ShortKey = subTotalRowEndString + k.ToString();
                        oRng = oSheet2.get_Range(ErrorMessage, ShortKey);
                        oRng.Merge(Type.Missing);
                        oRng.Value2 = ds3.Tables[0].Columns[l].ColumnName.ToString();
                        oRng.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                        oRng.Interior.Color = ColorTranslator.ToOle(Color.Gray);

                        ErrorMessage = subTotalRowStartString + (k + 1).ToString();
                        ShortKey = subTotalRowEndString + (k + 1).ToString();
                        oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                        oRng.Value2 = "Cases";
                        oRng.Interior.Color = ColorTranslator.ToOle(Color.Gray);
                        oRng = oSheet2.get_Range(ShortKey, ShortKey);
                        oRng.Value2 = "Bottles";
                        oRng.Interior.Color = ColorTranslator.ToOle(Color.Gray);
                        m += 2;

                    }


                    k += 2;
                    # endregion
                    # region Data rows in Sheet 2
                    // Brand rows: customer id in A, brand id in B, brand name in C, then the size
                    // pairs.
                    for (int dataRow = 0; dataRow < ds3.Tables[0].Rows.Count; dataRow++)
                    {
                        ErrorMessage = "A" + k.ToString();
                        oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                        oRng.Value2 = ds.Tables[0].Rows[i][0].ToString();

                        ErrorMessage = "B" + k.ToString();
                        oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                        oRng.Value2 = ds3.Tables[0].Rows[dataRow][0].ToString();

                        ErrorMessage = "C" + k.ToString();
                        oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                        oRng.Value2 = ds3.Tables[0].Rows[dataRow][1].ToString();

                        m = 3;
                        for (int ii = 2; ii < ds3.Tables[0].Columns.Count; ii++)
                        {
                            subTotalRowStartString = ConvertToColumnName(m);
                            subTotalRowEndString = ConvertToColumnName(m + 1);

                            ErrorMessage = subTotalRowStartString + k.ToString();
                            ShortKey = subTotalRowEndString + k.ToString();
                            // An empty pivot cell means the size does not exist for the brand;
                            // both cells become a locked "X".
                            if (ds3.Tables[0].Rows[dataRow][ii].ToString() == "")
                            {
                                oRng = oSheet2.get_Range(ErrorMessage, ShortKey);
                                oRng.Interior.Color = ColorTranslator.ToOle(Color.LightGray);
                                oRng.Value2 = "X";
                            }
                            else
                            {
                                // The QtyType branches match the secondary builder: both cells,
                                // Cases only, or Bottles only are unlocked.
                                if (qtyType == "11")
                                {
                                    oRng = oSheet2.get_Range(ErrorMessage, ShortKey);
                                    oRng.Value2 = ds3.Tables[0].Rows[dataRow][ii].ToString();
                                    oRng.Locked = false;
                                }
                                else if (qtyType == "12")
                                {
                                    oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                                    oRng.Value2 = ds3.Tables[0].Rows[dataRow][ii].ToString();
                                    oRng.Locked = false;
                                    oRng = oSheet2.get_Range(ShortKey, ShortKey);
                                    oRng.Interior.Color = ColorTranslator.ToOle(Color.LightGray);
                                    oRng.Value2 = "X";
                                }
                                else if (qtyType == "13")
                                {
                                    oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                                    oRng.Value2 = "X";
                                    oRng.Interior.Color = ColorTranslator.ToOle(Color.LightGray);
                                    oRng = oSheet2.get_Range(ShortKey, ShortKey);
                                    oRng.Value2 = ds3.Tables[0].Rows[dataRow][ii].ToString();
                                    oRng.Locked = false;
                                }
                            }
                            m += 2; // For two fields (case and bottles) in single cell
                        }
                        k++;
                    }
                    # endregion
                    // Back link to the party's row on OffLine.
                    ErrorMessage = "C" + k.ToString();
                    oSheet2.Hyperlinks.Add(oSheet2.get_Range(ErrorMessage, ErrorMessage), "#" + oSheet1.Name + "!B" + partyRow.ToString(), Type.Missing, "Go to Original sheet", "Back");

                    cnt = (cnt + xrow) + 5;
                    partyRow++;
                }

                // The hidden key row after the last party; the import compares its column B with
                // the recomputed hash.
                ShortKey = 'B' + partyRow.ToString();
                oRng = oSheet1.get_Range(ShortKey, ShortKey);
                oRng.EntireRow.Hidden = true;
                oRng.Value2 = Id;


                ErrorMessage = "A1";
                oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                oRng.EntireColumn.Hidden = true;
                ErrorMessage = "B1";
                oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                oRng.EntireColumn.Hidden = true;

                ErrorMessage = "C1";
                oRng = oSheet2.get_Range(ErrorMessage, ErrorMessage);
                oRng.EntireColumn.ColumnWidth = 50;


                // Protection leaves only the unlocked quantity cells editable.
                oSheet1.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
                oSheet2.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);

                //Select sheet1 when creating sheet
                oSheet1.Activate();

                // Reached only when the size list was found and no exception occurred.
                flag = true;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OfflineEntry page, Create Tertiary Sale excel function", ex.Message);
            titles = "Error while Creating Excel Sheet.";
            flag = false;
        }
        finally
        {

            // Saves to strFilePath, then shuts down the Excel instance.
            oWB.Close(true, strFilePath, Type.Missing);
            oXL.Workbooks.Close();
            oXL.Quit();
        }

        if (flag)
        {
            lblMessageCreate.Text = "Excel Sheet created Succesfully." ;
            // The download handler reads the file name from ViewState.
            ViewState["DownLoadFileName"] = fileName;
            btnDownload.Enabled = true;
        }
        else
        {
            lblerrCreate.Text = titles;
        }
    }

    /// <summary>
    /// Download works only after a successful create, which enables the button and sets the
    /// ViewState file name.
    /// </summary>
    protected void btnDownload_click(object sender, EventArgs e)
    {
        SaveFile();
    }


    /// <summary>
    /// Streams the last created workbook as an attachment, taking its name from ViewState so only a
    /// file this page created is sent.
    /// </summary>
    void SaveFile()
    {
        string fileName = (string)ViewState["DownLoadFileName"];
        string strFilePath = Server.MapPath("ManualExcelSheet\\" + fileName);

        // EMPTY RESPONSE.
        System.Web.HttpResponse response = System.Web.HttpContext.Current.Response;
        // Clearing first keeps any buffered page markup out of the file body.
        response.ClearContent();
        response.Clear();
        response.ContentType = "application/xls";
        response.AddHeader("Content-Disposition", "attachment; filename=" + fileName + ";");
        // TransmitFile writes the file to the response without loading it into memory;
        // Response.End then stops the rest of the page lifecycle so no HTML follows the file.
        response.TransmitFile(strFilePath);
        response.Flush();
        Response.End();
    }

    /// <summary>
    /// Zero-based number to Excel column letters. Examples: 0 gives "A", 3 gives "D", 25 gives "Z",
    /// 26 gives "AA", 27 gives "AB".
    /// </summary>
    public string ConvertToColumnName(int value)
    {
        StringBuilder sb = new StringBuilder();
        do
        {
            // After the first letter the remaining value is reduced by one, which makes the scheme
            // have no zero digit. For 26: first 'A' (26 % 26), value becomes 1, then decrements to
            // 0 and inserts 'A', giving "AA".
            if (sb.Length > 0) value--;
            sb.Insert(0, _letters[value % _letters.Length]);
            value = value / _letters.Length;
        } while (value > 0);
        return sb.ToString();
    }





    /// <summary>
    /// Saves the upload, reads every sheet into a DataSet and validates it against the current
    /// selection. Each quantity sheet is filtered to header and entered rows and passed to the
    /// matching save method, with the outcome shown in lblMessage or errLbl.
    /// </summary>
    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        bool Status = true;
        // Only .xls and .xlsx extensions are accepted; the check is on the name only.
        string uploadExtension = Path.GetExtension(FileUpload1.PostedFile.FileName).ToLowerInvariant();
        if (uploadExtension != ".xls" && uploadExtension != ".xlsx")
        {
            errLbl.Text = "File is not valid for " + rblSelection.SelectedItem.Text + ".";
            return;
        }
        // A new GUID gives each upload its own file name in ManualExcelSheet.
        string filename = Guid.NewGuid().ToString("N") + uploadExtension;
        string filePath = Server.MapPath("ManualExcelSheet") + "\\" + filename;
        FileUpload1.PostedFile.SaveAs(filePath);

        DataSet dst = new DataSet();
        string id = "", UserId = "";
        DateTime dt = DateTime.Now;
        bool flagIsDiffImport = (bool)Session["flagIsDiffImport"];

        // ReadExcelToTable re-saves the file through Excel, then returns one table per worksheet,
        // with the first table expected to be the OffLine sheet.
        dst = ReadExcelToTable(filePath);

        string ShortKey;
        string MD5Key;
        int xrow = dst.Tables[0].Rows.Count;
        if (rblSelection.SelectedIndex == 0)
        {
            // Rebuilds the key from A1 (padded to 15 characters with '0') and the period in C2. It
            // matches only if the padded id equals the value hashed when the template was built.
            ShortKey = getMd5Hash(dst.Tables[0].Rows[0][0].ToString().PadLeft(15, '0') + "_Secondary_" + dst.Tables[0].Rows[1][2].ToString());
        }
        else
        {
            ShortKey = getMd5Hash(dst.Tables[0].Rows[0][0].ToString().PadLeft(15, '0') + "_Tertiary_" + dst.Tables[0].Rows[1][2].ToString());
        }
        // The hidden key row is the last row read from the first sheet, and its column B is index
        // 1.
        MD5Key = dst.Tables[0].Rows[xrow - 1][1].ToString();

        try
        {
            // The id must also appear in ddlDistUser, which holds only entries in the login's
            // areas for the current selection.
            if (ShortKey == MD5Key && ddlDistUser.Items.FindByValue(dst.Tables[0].Rows[0][0].ToString().PadLeft(15, '0')) != null)
            {
                lblMessage.Text = "";
                errLbl.Text = "";
                for (int i = 0; i < dst.Tables.Count; i++)
                {
                    // Table 0 is the OffLine sheet; it supplies the id and the date, not
                    // quantities.
                    if (i == 0)
                    {
                        if (rblSelection.SelectedIndex == 0)
                        {
                            id = dst.Tables[i].Rows[0][0].ToString().PadLeft(15, '0').Replace("'", "''");
                        }
                        else
                        {
                            UserId = dst.Tables[i].Rows[0][0].ToString().PadLeft(15, '0').Replace("'", "''");
                        }
                        // Substring(13) skips "dd/MM/yyyy - " and leaves the end date
                        // "dd/MM/yyyy". Day is taken from the first two characters, month from the
                        // two after the first '/', year from the four after the last '/'. A
                        // shorter period cell throws here and the catch shows the import error.
                        string dtName = dst.Tables[i].Rows[1][2].ToString().Substring(13);
                        dt = new DateTime(int.Parse(dtName.Substring((dtName.LastIndexOf('/') + 1), 4)), int.Parse(dtName.Substring((dtName.IndexOf('/') + 1), 2)), int.Parse(dtName.Substring(0, 2)));
                    }
                    else if (dst.Tables[i].Columns.Count > 3)
                    {
                        // With HDR=NO the provider names columns F1, F2…, so index ik is column
                        // F(ik+1). With five columns this gives "(F4 <> 'X' and F4 <> '0') or(F5
                        // <> 'X' and F5 <> '0')", keeping rows where any quantity cell holds
                        // something other than X or 0.
                        string strExpr = "";
                        for (int ik = 3; ik < dst.Tables[i].Columns.Count; ik++)
                        {
                            strExpr += "(F" + (ik + 1) + " <> 'X' and F" + (ik + 1) + " <> '0') or";
                        }
                        // Removes the final " or" so the expression ends at the last closing
                        // bracket.
                        strExpr = strExpr.Substring(0, strExpr.Length - 3);
                        string sortExpression = null;
                        DataView dv = new DataView(dst.Tables[i], strExpr, sortExpression,
                                     DataViewRowState.CurrentRows);

                        // Rows left here include the hidden size-id row, whose cells hold ids
                        // rather than X or 0.
                        DataTable dtSec = dv.ToTable("Intermediate");
                        // Keeps only rows with column C filled. This drops the size-heading and
                        // Cases/Bottles rows but keeps the "ItemSizeId" row as row 0, which the
                        // save methods use as their size lookup.
                        strExpr = "F3 <> ''";
                        DataView dv1 = new DataView(dtSec, strExpr, sortExpression,
                                     DataViewRowState.CurrentRows);

                        DataTable dtThird = dv1.ToTable("Final");

                        // The header row must stay first in dtThird, because both save methods
                        // start at row 1 and read sizes from row 0.
                        if (rblSelection.SelectedIndex == 0)
                        {
                            Status = SaveSecondaryData(id, dt, dtThird);
                        }
                        else
                        {
                            Status = SaveTertiaryData(UserId, dt, dtThird);
                        }
                    }
                }

                // Shows success only when the save result in Status is true.
                if (Status)
                {
                    lblMessage.Text = "Excel Sheet Imported Succesfully.";
                }
                else
                {
                    errLbl.Text = "Error while saving data.";
                }
            }
            else
            {
                // Reached when the key or the id check fails, such as a template built for another
                // entity, period or type.
                errLbl.Text = "File is not valid for " + rblSelection.SelectedItem.Text  + ".";
            }
        }
        catch (Exception ex)
        {
            // Errors in date parsing, filtering or saving end here; the message text is logged.
            exp.WriteToLog("OfflineEntry page, btnImportExcel_click method", ex.Message);
            errLbl.Text = "Error While Imporing Excel Sheet.";
        }
    }



    /// <summary>
    /// Opens the file in a new Excel instance and saves it in place as a normal Excel workbook, so
    /// the OLE DB read sees a known format.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        Application xlAppToSave = new Application();
        // Only affects workbooks Excel creates; the opened file keeps its own sheets.
        xlAppToSave.SheetsInNewWorkbook = 1;

        Workbook xlWorkBookTosave = xlAppToSave.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                            Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                            Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        // Turns off the overwrite prompt, which would otherwise block SaveAs on the same path in
        // an unattended process.
        xlAppToSave.DisplayAlerts = false;

        xlWorkBookTosave.SaveAs(
            strFilePath,
            XlFileFormat.xlWorkbookNormal,
            Type.Missing,
            Type.Missing,
            false,
            false,
            XlSaveAsAccessMode.xlNoChange,
            XlSaveConflictResolution.xlLocalSessionChanges,
            Type.Missing,
            Type.Missing,
            Type.Missing,
            Type.Missing);

        // Alerts are switched back on before closing.
        xlAppToSave.DisplayAlerts = true;
        xlWorkBookTosave.Close(true, strFilePath, Type.Missing);

        xlAppToSave.Workbooks.Close();
        xlAppToSave.Quit();
    }



    /// <summary>
    /// Reads every worksheet of the file into its own DataTable named Offline0, Offline1…, in the
    /// order the OLE DB schema lists the sheets. Failures are logged and rethrown to the caller.
    /// </summary>
    private DataSet ReadExcelToTable(string path)
    {
        //Connection String
        string extension = string.Empty;
        DataSet returnValue = null;
        // The Excel re-save runs before the provider opens the file.
        SaveAsExcel(path);
        try
        {
            extension = System.IO.Path.GetExtension(path);
            string hdr = string.Empty;

            // ACE for .xlsx and JET for .xls; both use HDR=NO so row 1 is data, and IMEX=1 so
            // mixed columns are read as text.
            if (extension == ".xlsx")
            {
                hdr = Export.ExcelConnectionString("Microsoft.ACE.OLEDB.12.0", path, "Excel 8.0;HDR=NO;IMEX=1");
            }
            else if (extension == ".xls")//2003 version
            {
                hdr = Export.ExcelConnectionString("Microsoft.JET.OLEDB.4.0", path, "Excel 8.0;HDR=NO;IMEX=1");
            }

            DataSet ds = new DataSet();

            
            OleDbConnection con = new OleDbConnection(hdr);
            try
            {
                // A new connection is closed anyway; this only guards against a second Open.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                con.Open();
                // Get Selected Excel Sheets Here
                DataTable dtExcelSchema = con.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" });

                /* Add Data to Dataset */
                for (int i = 0; i < dtExcelSchema.Rows.Count; i++)
                {
                    // Schema rows list the sheets, with names such as OffLine$, used as table
                    // names in the query.
                    string sheetName = dtExcelSchema.Rows[i]["TABLE_NAME"].ToString();

                    string ProductQuery = string.Format("SELECT * FROM [{0}]", sheetName);
                    OleDbDataAdapter productAdapter = new OleDbDataAdapter(ProductQuery, hdr);
                    // Fill without a table name always targets a table named "Table". The rename
                    // below lets the next Fill create a new table instead of appending to this
                    // one.
                    productAdapter.Fill(ds);

                    // After the rename, index i is the table just filled. For example, the second
                    // sheet goes into a new "Table" at index 1, which becomes "Offline1".
                    ds.Tables[i].TableName = "Offline" + i.ToString();
                }

                returnValue = ds;

            }
            finally
            {
                if (con != null)
                    con.Dispose();
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("OfflineEntry page, ReadExcelToTable function", ex.Message);
            // The exception propagates after logging; no partial DataSet is returned.
            throw;
        }

        //returning Dataset
        return returnValue;
    }
    /// <summary>
    /// Stores one quantity sheet for a distributor in MANUALSALESENTRY and SALES, each change in
    /// its own transaction per size pair. A failing row is logged and rolled back, the next row is
    /// still processed, and the method returns false.
    /// </summary>
    public bool SaveSecondaryData(string DistributorId, DateTime VoucherDate, DataTable dtData)
    {
        bool flag = true;
        OdbcTransaction myTrans = null;
        OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcCommand cmd = new OdbcCommand();
        DataSet chkds = new DataSet();
        string Id = "";
        string CstId, ItmId, ItmLId, query, ChkQty, ItemSize;
        query = string.Empty;
        int SId;
        bool Sbool = false;
        double calQty = 0;

        try
        {
            // QtyType of the distributor, the same setting the builder used to decide which cells
            // were editable.
            string s = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select QtyType from DistributorFileTypeSettings where DistributorId ='" + DistributorId + "'");
            // Starts at row 1, because row 0 is the size-id header row.
            for (int i = 1; i < dtData.Rows.Count; i++)
            {
                // A per-row try, so one bad row does not stop the rest.
                try
                {
                    // Columns 0 and 1 are the customer id and brand id written by the builder,
                    // padded to 15 characters and quote-escaped.
                    CstId = dtData.Rows[i][0].ToString().PadLeft(15, '0').Replace("'", "''");
                    ItmId = dtData.Rows[i][1].ToString().PadLeft(15, '0').Replace("'", "''");

                    // j walks the Cases column of each pair (D = 3, F = 5, …) and j + 1 is its
                    // Bottles column.
                    for (int j = 3; j < dtData.Columns.Count; j += 2)
                    {
                        if (s == "11")
                        {
                            // For "11" a pair counts if either cell is not "X" and they are not
                            // both "0". Cases "2" with Bottles "0" counts; "0" with "0" does not.
                            Sbool = (dtData.Rows[i][j].ToString() != "X" || dtData.Rows[i][j + 1].ToString() != "X") && !(dtData.Rows[i][j].ToString() == "0" && dtData.Rows[i][j + 1].ToString() == "0");
                        }
                        else if (s == "12")
                        {
                            Sbool = dtData.Rows[i][j].ToString() != "X" && dtData.Rows[i][j].ToString() != "0";
                        }
                        else if (s == "13")
                        {
                            Sbool = dtData.Rows[i][j + 1].ToString() != "X" && dtData.Rows[i][j + 1].ToString() != "0";
                        }

                        if (Sbool)
                        {
                            // The size id comes from the header row above this pair.
                            ItemSize = dtData.Rows[0][j].ToString().Replace("'", "''");
                            query = "select ItemId from PItem where BRANDID = '" + ItmId + "' and ITEMSIZEID = '" + ItemSize.PadLeft(15, '0') + "'";
                            // Brand and size id together resolve to one ItemId; an empty result
                            // pads to fifteen '0' characters.
                            ItmLId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                            ItmLId = ItmLId.PadLeft(15, '0');
                            query = "select cast(bpc as int) from PItem where ItemId ='" + ItmLId + "'";
                            string chkberryqty = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                            double qtyinbottle = Convert.ToDouble(chkberryqty);


                            // Looks for a live entry (IsDelete = 0) for the same distributor,
                            // month-end date, customer and item.
                            query = "select * from MANUALSALESENTRY where DistributorId = '" + DistributorId + "' and VoucherDate ='" + VoucherDate.ToString("yyyy-MM-dd") + "' and CustomerId = '" + CstId + "' and ItemId = '" + ItmLId + "' and IsDelete = 0";
                            chkds = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);

                            if (chkds.Tables[0].Rows.Count > 0)
                            {
                                // Index 6 is the quantity position, matching the column order of
                                // the INSERT below.
                                ChkQty = chkds.Tables[0].Rows[0][6].ToString();
                            }
                            else
                            {
                                ChkQty = "";
                            }

                            if (s == "11")
                            {
                                double q1 = 0, q2;
                                if (dtData.Rows[i][j].ToString() != "")
                                    q1 = Convert.ToDouble(dtData.Rows[i][j].ToString());
                                else
                                    q1 = 0;
                                if (dtData.Rows[i][j + 1].ToString() != "")
                                    q2 = Convert.ToDouble(dtData.Rows[i][j + 1].ToString());
                                else
                                    q2 = 0;

                                // Example: with bpc 12, Cases 2 and Bottles 5 give 2 × 12 + 5 =
                                // 29.
                                calQty = (q1 * qtyinbottle) + q2;
                            }
                            else if (s == "12")
                            {
                                double q1 = 0;
                                if (dtData.Rows[i][j].ToString() != "")
                                    q1 = Convert.ToDouble(dtData.Rows[i][j].ToString());
                                else
                                    q1 = 0;

                                calQty = (q1 * qtyinbottle);
                            }
                            else if (s == "13")
                            {
                                double q2;
                                if (dtData.Rows[i][j + 1].ToString() != "")
                                    q2 = Convert.ToDouble(dtData.Rows[i][j + 1].ToString());
                                else
                                    q2 = 0;

                                calQty = q2;
                            }

                            // With no existing entry a row is written only for a positive
                            // quantity, so blanks and zeros add nothing.
                            if (ChkQty == "")
                            {
                                //insert
                                if (calQty > 0)
                                {
                                    //Get Id 
                                    query = "select MAX(ID) from MANUALSALESENTRY";
                                    // SId comes from GetIntID over MAX(ID) and is used both as the
                                    // entry ID and as the voucher number.
                                    SId = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], query, false);
                                    conn.Open();
                                    cmd.Connection = conn;
                                    myTrans = conn.BeginTransaction();
                                    // Positional insert: the ID, distributor, voucher number,
                                    // date, customer, item and quantity come first, at indexes 0
                                    // to 6 that the existence check reads back.
                                    query = "Insert into MANUALSALESENTRY values(" + SId + ",'" + DistributorId + "','" + SId + "','" + VoucherDate.ToString("yyyy-MM-dd HH:mm:ss") + "','" + CstId + "','" + ItmLId + "'," + calQty + ",0,'','','','',0.0,'','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',0,'',0,'')";
                                    cmd.Transaction = myTrans;
                                    cmd.CommandText = query;
                                    cmd.CommandTimeout = 0;
                                    cmd.ExecuteNonQuery();

                                    // Audit log entry
                                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Offline Sales Entry : Inserted new record in MANUALSALESENTRY with DistributorId:" + DistributorId + ",Customerid : " + CstId + ",ItemId: " + ItmLId + ",Voucherdate : " + VoucherDate.ToString("yyyy-MM-dd") + " and SaleQty: " + calQty, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                                    
                                    
                                    query = string.Empty;
                                    // The customer's MDMID is read inside the same transaction and
                                    // stored with the SALES row.
                                    query = "select MDMID from ZYLEMCUSTOMERMDMINTEGRATION where CustomerID = '" + CstId + "' ";
                                    cmd.Transaction = myTrans;
                                    cmd.CommandText = query;
                                    cmd.CommandTimeout = 0;
                                    Id = Convert.ToString(cmd.ExecuteScalar());

                                    // The SALES row mirrors the manual entry, with VoucherNumber =
                                    // SId, which the replace branch uses to find it.
                                    query = "Insert into SALES(DistributorId,VoucherNumber,VoucherDate,CustomerId,ItemId,SaleQuantity,FreeQuantity,ChalanNumber,ChalanDate,CustomerCode,ItemCode,PriceToStockiest, ExpiryDate,LastEditDate,txtBPC,MDMID) values('" + DistributorId + "','" + SId + "','" + VoucherDate.ToString("yyyy-MM-dd HH:mm:ss") + "','" + CstId + "','" + ItmLId + "'," + calQty + ",0,'','','','',0.0,'','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','1','" + Id + "')";
                                    cmd.Transaction = myTrans;
                                    cmd.CommandText = query;
                                    cmd.CommandTimeout = 0;
                                    cmd.ExecuteNonQuery();

                                    // Audit log entry
                                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Offline Sales Entry : Inserted new record in SALES with DistributorId:" + DistributorId + ",Customerid : " + CstId + ",ItemId: " + ItmLId + ",Voucherdate : " + VoucherDate.ToString("yyyy-MM-dd") + " and SaleQty: " + calQty, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                                    // Commit and close per pair, so the next insert opens a fresh
                                    // connection and transaction.
                                    myTrans.Commit();
                                    conn.Close();

                                }
                            }
                            else if (Convert.ToInt32(ChkQty) != Convert.ToInt32(calQty))
                            {
                                // Runs when the whole-number quantities differ. Convert.ToInt32
                                // rounds the double, so a changed fraction that rounds the same
                                // leaves the entry alone.
                                conn.Open();
                                cmd.Connection = conn;
                                myTrans = conn.BeginTransaction();
                                Id = chkds.Tables[0].Rows[0][0].ToString();
                               
                                // Soft-deletes the old entry by its ID and old quantity rather
                                // than removing it.
                                query = "Update MANUALSALESENTRY set IsDelete = 1,DeleteDate = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',  TransUpdateFlag = 0  where DistributorId = '" + DistributorId + "' and VoucherDate ='" + VoucherDate.ToString("yyyy-MM-dd") + "' and CustomerId = '" + CstId + "' and ItemId = '" + ItmLId + "' and id = " + Id + " and SaleQuantity = " + ChkQty + " ";
                                cmd.Transaction = myTrans;
                                cmd.CommandText = query;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                // Audit log entry
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Offline Sales Entry : Update MANUALSALESENTRY Isdelete = 1 for DistributorId:" + DistributorId + ",Customerid : " + CstId + ",ItemId: " + ItmLId + ",Voucherdate : " + VoucherDate.ToString("yyyy-MM-dd") + " and SaleQty: " + ChkQty, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                                // Removes the matching SALES row, found by voucher number, which
                                // equals the entry ID.
                                query = "Delete from SALES where DistributorId = '" + DistributorId + "' and VoucherDate ='" + VoucherDate.ToString("yyyy-MM-dd") + "' and CustomerId = '" + CstId + "' and ItemId = '" + ItmLId + "' and VoucherNumber = '" + Id + "'";
                                cmd.Transaction = myTrans;
                                cmd.CommandText = query;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                // Audit log entry
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Offline Sales Entry : Delete from Sales for DistributorId:" + DistributorId + ",Customerid : " + CstId + ",ItemId: " + ItmLId + ",Voucherdate : " + VoucherDate.ToString("yyyy-MM-dd") + " and SaleQty: " + ChkQty, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                                // A new quantity of zero leaves only the soft delete, so clearing
                                // a cell withdraws the sale.
                                if (calQty > 0)
                                {
                                    // Insert with new Qty
                                    ChkQty = dtData.Rows[i][j].ToString();
                                    // The replacement reuses the old ID and voucher number.
                                    query = "Insert into MANUALSALESENTRY values(" + Id + ",'" + DistributorId + "','" + Id + "','" + VoucherDate.ToString("yyyy-MM-dd HH:mm:ss") + "','" + CstId + "','" + ItmLId + "'," + calQty + ",0,'','','','',0.0,'','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',0,'',0,'')";
                                    cmd.Transaction = myTrans;
                                    cmd.CommandText = query;
                                    cmd.CommandTimeout = 0;
                                    cmd.ExecuteNonQuery();

                                    // Audit log entry
                                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Offline Sales Entry : Inserted new record in MANUALSALESENTRY with DistributorId:" + DistributorId + ",Customerid : " + CstId + ",ItemId: " + ItmLId + ",Voucherdate : " + VoucherDate.ToString("yyyy-MM-dd") + " and SaleQty: " + calQty + " ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                                    query = "Insert into SALES(DistributorId,VoucherNumber,VoucherDate,CustomerId,ItemId,SaleQuantity,FreeQuantity,ChalanNumber,ChalanDate,CustomerCode,ItemCode,PriceToStockiest, ExpiryDate,LastEditDate,txtBPC) values('" + DistributorId + "','" + Id + "','" + VoucherDate.ToString("yyyy-MM-dd HH:mm:ss") + "','" + CstId + "','" + ItmLId + "'," + calQty + ",0,'','','','',0.0,'','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','1')";
                                    cmd.Transaction = myTrans;
                                    cmd.CommandText = query;
                                    cmd.CommandTimeout = 0;
                                    cmd.ExecuteNonQuery();

                                    // Audit log entry
                                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Offline Sales Entry : Inserted new record in SALES with DistributorId:" + DistributorId + ",Customerid : " + CstId + ",ItemId: " + ItmLId + ",Voucherdate : " + VoucherDate.ToString("yyyy-MM-dd") + " and SaleQty: " + calQty, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                                }
                                // Commits the delete and any re-insert together.
                                myTrans.Commit();
                                conn.Close();
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Rolls back the transaction left by the failing step so that partial changes
                    // are not kept.
                    if (myTrans != null)
                        myTrans.Rollback();
                    exp.WriteToLog("OfflineEntry page, SaveSecondarySales function", e.Message);
                    exp.WriteToLog("Error in Query", query);
                    flag = false;
                }
                finally
                {

                    // Makes sure the shared connection is closed before the next row opens it
                    // again.
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Errors outside the row loop, such as reading QtyType, are logged and rethrown.
            exp.WriteToLog("OfflineEntry page, SaveSecondaryData function", e.Message);
            throw;
        }
        return flag;
    }


    /// <summary>
    /// Stores one quantity sheet for a user's retail customers in RETAILSALES. It uses the same
    /// pair selection and quantity rules as SaveSecondaryData. Changed entries are copied to
    /// RETAILSALES_Backup, deleted and re-inserted in one transaction. Row failures are logged,
    /// rolled back and reported as false.
    /// </summary>
    public bool SaveTertiaryData(string UserId, DateTime VoucherDate, DataTable dtData)
    {
        bool flag = true;
        DataSet chkds = new DataSet();
        OdbcTransaction myTrans = null;
        OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcCommand cmd = new OdbcCommand();
        string CstId, ItmId, ItmLId, query, ChkQty, ItemSize;
        query = string.Empty;
        bool Sbool = false;
        double calQty = 0;

        // This lookup is outside any try, so its exceptions reach btnImportExcel_click.
        string s = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select QtyType from UserFileTypeSettings where UserId ='" + UserId + "'");

        // Row 0 holds the size ids and is skipped.
        for (int i = 1; i < dtData.Rows.Count; i++)
        {
            try
            {
                CstId = dtData.Rows[i][0].ToString().PadLeft(15, '0').Replace("'", "''");
                ItmId = dtData.Rows[i][1].ToString().PadLeft(15, '0').Replace("'", "''");

                for (int j = 3; j < dtData.Columns.Count; j += 2)
                {
                    // Same selection rules as the secondary save: both cells for "11", Cases only
                    // for "12", Bottles only for "13".
                    if (s == "11")
                    {
                        Sbool = (dtData.Rows[i][j].ToString() != "X" || dtData.Rows[i][j + 1].ToString() != "X") && !(dtData.Rows[i][j].ToString() == "0" && dtData.Rows[i][j + 1].ToString() == "0");
                    }
                    else if (s == "12")
                    {
                        Sbool = dtData.Rows[i][j].ToString() != "X" && dtData.Rows[i][j].ToString() != "0";
                    }
                    else if (s == "13")
                    {
                        Sbool = dtData.Rows[i][j + 1].ToString() != "X" && dtData.Rows[i][j + 1].ToString() != "0";
                    }
                    if (Sbool)
                    {
                        // The size id from header row 0, padded to 15 characters for the item
                        // lookup.
                        ItemSize = dtData.Rows[0][j].ToString().Replace("'", "''");
                        query = "select ItemId from PItem where BRANDID = '" + ItmId + "' and ITEMSIZEID = '" + ItemSize.PadLeft(15, '0') + "'";
                        ItmLId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                        ItmLId = ItmLId.PadLeft(15, '0');
                        query = "select cast(bpc as int) from PItem where ItemId ='" + ItmLId + "'";
                        string chkberryqty = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                        // bpc is the multiplier for the Cases count in the quantity below.
                        double qtyinbottle = Convert.ToDouble(chkberryqty);


                        // Any entry for the customer, item and month-end date; unlike the manual
                        // table there is no delete flag.
                        query = "select * from RETAILSALES where CustomerId = '" + CstId + "' and VoucherDate ='" + VoucherDate.ToString("yyyy-MM-dd") + "' and ItemId = '" + ItmLId + "'";
                        chkds = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);

                        if (chkds.Tables[0].Rows.Count > 0)
                        {
                            // Index 3 is the quantity, matching the RETAILSALES insert order
                            // (customer, date, item, quantity, time).
                            ChkQty = chkds.Tables[0].Rows[0][3].ToString();
                        }
                        else
                        {
                            ChkQty = "";
                        }

                        if (s == "11")
                        {
                            double q1 = 0, q2;
                            if (dtData.Rows[i][j].ToString() != "")
                                q1 = Convert.ToDouble(dtData.Rows[i][j].ToString());
                            else
                                q1 = 0;
                            if (dtData.Rows[i][j + 1].ToString() != "")
                                q2 = Convert.ToDouble(dtData.Rows[i][j + 1].ToString());
                            else
                                q2 = 0;

                            // Same arithmetic as the secondary save: Cases × bpc + Bottles.
                            calQty = (q1 * qtyinbottle) + q2;
                        }
                        else if (s == "12")
                        {
                            double q1 = 0;
                            if (dtData.Rows[i][j].ToString() != "")
                                q1 = Convert.ToDouble(dtData.Rows[i][j].ToString());
                            else
                                q1 = 0;

                            calQty = (q1 * qtyinbottle);
                        }
                        else if (s == "13")
                        {
                            double q2;
                            if (dtData.Rows[i][j + 1].ToString() != "")
                                q2 = Convert.ToDouble(dtData.Rows[i][j + 1].ToString());
                            else
                                q2 = 0;

                            calQty = q2;
                        }
                        // New entries are written only for positive quantities.
                        if (ChkQty == "")
                        {
                            //insert
                            if (calQty > 0)
                            {
                                conn.Open();
                                cmd.Connection = conn;
                                myTrans = conn.BeginTransaction();

                                // Positional insert, with the current time as the last column.
                                query = "Insert into RETAILSALES values('" + CstId + "','" + System.Convert.ToDateTime(VoucherDate).ToString("yyyy-MM-dd HH:mm:ss") + "','" + ItmLId + "'," + calQty + ",'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";
                                cmd.Transaction = myTrans;
                                cmd.CommandText = query;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                // Audit Log
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Retailer Sales Entry Offline: Insert into RETAILSALES_Backup Customerid : " + CstId + ",ItemId: " + ItmLId + ",Voucherdate : " + VoucherDate + " and SaleQty: " + calQty, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                                myTrans.Commit();
                                conn.Close();
                            }
                        }
                        else if (Convert.ToInt32(ChkQty) != Convert.ToInt32(calQty))
                        {
                            // Update
                            conn.Open();
                            cmd.Connection = conn;
                            myTrans = conn.BeginTransaction();

                            ChkQty = chkds.Tables[0].Rows[0][3].ToString();

                            // Copies the old row to RETAILSALES_Backup with its old quantity and
                            // its original entry time from column 4, plus the time of the change.
                            query = "Insert into RETAILSALES_Backup values('" + CstId + "','" + System.Convert.ToDateTime(VoucherDate).ToString("yyyy-MM-dd HH:mm:ss") + "','" + ItmLId + "'," + ChkQty + ",'" + System.Convert.ToDateTime(chkds.Tables[0].Rows[0][4].ToString()).ToString("yyyy-MM-dd HH:mm:ss") + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";
                            cmd.Transaction = myTrans;
                            cmd.CommandText = query;
                            cmd.CommandTimeout = 0;
                            cmd.ExecuteNonQuery();

                            // Audit Log for deleting already existed record to cross check from Backup table
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Retailer Sales Entry Offline: Insert into RETAILSALES_Backup Customerid : " + CstId + ",ItemId: " + ItmLId + ",Voucherdate : " + VoucherDate + " and SaleQty: " + ChkQty, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            // Deletes the old row by customer, date, item and old quantity.
                            query = "Delete from RETAILSALES where CustomerId = '" + CstId + "' and VoucherDate ='" + VoucherDate.ToString("yyyy-MM-dd") + "' and ItemId = '" + ItmLId + "' and SaleQuantity=" + ChkQty + "";
                            cmd.Transaction = myTrans;
                            cmd.CommandText = query;
                            cmd.CommandTimeout = 0;
                            cmd.ExecuteNonQuery();

                            // Audit Log
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Retailer Sales Entry Offline: Delete from RETAILSALES for Customerid : " + CstId + ",ItemId: " + ItmLId + ",Voucherdate : " + VoucherDate + " and SaleQty: " + ChkQty, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            // A zero quantity leaves the row deleted with only the backup copy.
                            if (Convert.ToDecimal(calQty) > (0))
                            {
                                query = "Insert into RETAILSALES values('" + CstId + "','" + System.Convert.ToDateTime(VoucherDate).ToString("yyyy-MM-dd HH:mm:ss") + "','" + ItmLId + "'," + calQty + ",'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";

                                cmd.Transaction = myTrans;
                                cmd.CommandText = query;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();

                                // Log Entry into Audit trail
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Retailer Sales Entry Offline : Inserted new record in RETAILSALES with Customerid : " + CstId + ",ItemId: " + ItmLId + ",Voucherdate : " + VoucherDate + " and SaleQty: " + calQty + " ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            }
                            // The backup, delete and re-insert are committed together.
                            myTrans.Commit();
                            conn.Close();
                        }

                    }
                }
            }
            catch (Exception e)
            {
                // Rolls back this row's open transaction and marks the import as failed, then
                // continues with the next row.
                if (myTrans != null)
                    myTrans.Rollback();
                exp.WriteToLog("OfflineEntry page, SaveTertiaryData function", e.Message);
                exp.WriteToLog("Error in Query", query);
                flag = false;
            }
            
            finally
            {
                // Closes the connection if a failure left it open.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
        return flag;
    }

    /// <summary>
    /// Returns the MD5 of the input as 32 lowercase hex characters. It uses the server's default
    /// ANSI encoding, so the template key and the import key match only when both are computed
    /// under the same encoding.
    /// </summary>
    public string getMd5Hash(string input)
    {
        // Create a new instance of the MD5 object.
        System.Security.Cryptography.MD5 md5Hasher = System.Security.Cryptography.MD5.Create();

        // Convert the input string to a byte array and compute the hash.
        byte[] data = md5Hasher.ComputeHash(Encoding.Default.GetBytes(input));

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            // "x2" gives two lowercase hex digits per byte, keeping leading zeros.
            sBuilder.Append(data[i].ToString("x2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();
    }
    /// <summary>
    /// Rebinds ddlDistUser for the new choice, just as Page_Load does, and clears all four message
    /// labels so messages from the other mode do not linger.
    /// </summary>
    protected void rblSelection_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Distributor data binding
        if (rblSelection.SelectedIndex == 0)
        {
            Query = "select Pdistributor.DistributorId as DistributorId,Distributor from DistributorFileTypeSettings join Pdistributor on ModuleType = 2 and FileType = 9 and PDistributor.DistributorId = DistributorFileTypeSettings.DistributorId and PDistributor.AREAID in(SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (string)Session["LoginId"] + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
            ddlDistUser.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlDistUser.DataTextField = "Distributor";
            ddlDistUser.DataValueField = "DistributorId";
            ddlDistUser.DataBind();
            lblDistUser.Text = genObj.getLabelName("DISTRIBUTOR");
            ddlDistUser.Items.Insert(0, "Select " + lblDistUser.Text.Substring(0, (lblDistUser.Text.Length - 2)));
            lblerrCreate.Text = "";
            lblMessageCreate.Text = "";
            lblMessage.Text = "";
            errLbl.Text = "";
        }
        else
        {
            // User binding
            Query = "select ID,Name from USERMASTER where type ='6' and AREAID in(SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (string)Session["LoginId"] + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Name";
            ddlDistUser.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlDistUser.DataTextField = "Name";
            ddlDistUser.DataValueField = "ID";
            ddlDistUser.DataBind();
            ddlDistUser.Items.Insert(0, "Select User");
            // The label shown in user mode; the distributor branch uses the configured label name
            // instead.
            lblDistUser.Text = "User:";
            lblerrCreate.Text = "";
            lblMessageCreate.Text = "";
            lblMessage.Text = "";
            errLbl.Text = "";
        }
    }
}

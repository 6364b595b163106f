/*
 * Serves a filtered "DSR vs Dealer Purchases" report. The form post stores the checkbox selections
 * in session. The report action turns those selections into id strings, runs the
 * pr_DealerPurchase_Vs_DSR stored procedure and shows the rows one page at a time. An export path
 * writes the cached rows to an .xlsx file through Excel interop, and the Download action then
 * returns that file. Session is the shared state: "Data" holds the row list as a cache,
 * "SelectedAllValues" holds the selections, and "SelectedFiltersStr" carries the filter text used
 * by the export. The expected order is the Index post, then DSRVsDealer to load rows, then
 * DSRVsDealer with cmd "excel", then Download with the file name that call returned.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using JALTELIO.Helper;
using JALTELIO.Models;
using JALTELIO.Repository;
using PagedList;
using Excel = Microsoft.Office.Interop.Excel;

namespace JALTELIO.Controllers
{
    public class DSRVsDealerController : Controller
    {
        #region Declaration
        CheckboxRepository checkboxRepo = new CheckboxRepository();
        CommonController commonController = new CommonController();
        UserRepository userRepository = new UserRepository();
        /// <summary>
        /// Audit text for setAuditLog. DSRVsDealer sets it to "View Report" plus the filter text,
        /// and ExportToExcel overwrites it with "Export to Excel" before its own audit call.
        /// </summary>
        string changeDescription = "";


        /// <summary>
        /// Alphabet used by ConvertToColumnName. Its length, 26, is the base of the column-name
        /// conversion.
        /// </summary>
        private const string _letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        /// <summary>
        /// Shared by connection() and GetDSRVsDealerDetails. It stays null until connection() runs,
        /// so that method must be called before the field is used.
        /// </summary>
        private SqlConnection con;

        /// <summary>
        /// Builds a new SqlConnection from the "ConString" entry in the config file but does not
        /// open it; opening and closing are left to the caller. If the entry is missing, the
        /// indexer returns null and ToString throws, and that exception is rethrown.
        /// </summary>
        private void connection()
        {
            try
            {

                string constr = ConfigurationManager.ConnectionStrings["ConString"].ToString();
                con = new SqlConnection(constr);
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        #endregion

        #region Dictionary
        //Index Dictionary
        [HttpGet]
        public ActionResult Index(int? page, string type, string t, string dealerInfoCheck, string cmd, string fromDate, string ToDate, string txtSearchNew, string did)
        {
            // Resets session state for a fresh visit. Without a dealerInfoCheck value, the dealer
            // drill-down keys are cleared. A menu type clears the stored selections and cached
            // rows, so the next report starts from nothing.
            try
            {
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }
                if (string.IsNullOrEmpty(dealerInfoCheck))
                {
                    Session["DealerInfoDealerId"] = null;
                    Session["DealerInfoDealerName"] = null;
                }
                if (!string.IsNullOrEmpty(type))
                {
                    Session["SelectedAllValues"] = null;
                    Session["Data"] = null;
                    Session["AllData"] = null;
                    Session["MenuType"] = type;
                }
            }
            catch (Exception ex)
            {

                // Errors are shown in the view and logged rather than thrown, so the page still
                // renders.
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("DSRVsDealerPurchaseReport(): Index - " + ex.Message);
            }

            return View();
        }

        /// <summary>
        /// Stores every checkbox selection from the form and empties the cached rows. The redirect
        /// target must therefore run the stored procedure again with the new filters instead of
        /// paging old data.
        /// </summary>
        [HttpPost]
        public ActionResult Index(FormCollection form, int? page, string hdnDealerInfoCheck, string type, string cmd, string fromDate, string ToDate, string txtSearchNew, string didNew)
        {
            try
            {
                CheckboxRepository checkboxRepository = new CheckboxRepository();
                Session["SelectedAllValues"] = checkboxRepository.setAllFormValue(form);
                Session["Data"] = null;
            }
            catch (Exception ex)
            {

                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("DSRVsDealerPurchaseReport(): DSRVsDealerReport - Post " + ex.Message);
            }
            // The redirect turns the post into a GET, so paging links and a browser refresh repeat
            // the report action rather than the form post.
            return RedirectToAction("DSRVsDealer", new { cmd = "dsr", dealerInfoCheck = hdnDealerInfoCheck, fromDate = fromDate, toDate = ToDate, txtSearchNew = txtSearchNew, didNew = didNew });
        }

        /// <summary>
        /// Has three outcomes. An expired session redirects to login. With cmd "excel" and rows in
        /// the cache, it writes an export file. Otherwise it returns one page of rows, loading them
        /// from the database only when the session cache is empty.
        /// </summary>
        public ActionResult DSRVsDealer(string cmd, int? page, string hdnDealerInfoCheck, string type, string fromDate, string ToDate, string txtSearchNew, string didNew)
        {
            IPagedList<Dictionary<string, object>> paginationData = null;
            try
            {
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }

                LoginRepository loginRepo = new LoginRepository();
                #region Excel
                // Export needs rows already cached by an earlier load; without them this branch is
                // skipped and the page is shown instead. The response body is only the file name,
                // which the client passes to Download.
                if (!string.IsNullOrEmpty(cmd) && cmd.Equals("excel") && Session["Data"] != null)
                {
                    string fileName = string.Empty, ReportTitle = string.Empty, Criteria = string.Empty, Period = string.Empty;
                    // The login name plus a timestamp down to the second keeps one user's exports
                    // apart; the file is saved under ~/ExcelFiles.
                    fileName = string.Format("{0}_DSRVsDealerPurchases_{1}.xlsx", loginRepo.getUserLoginName(), Convert.ToString(DateTime.Now.ToString("ddMMMyyyyhhmmss")));
                    ReportTitle = "DSR vs Dealer Purchases";

                    if (!string.IsNullOrEmpty(fromDate) && !string.IsNullOrEmpty(ToDate))
                    {
                        Period = string.Format("Period : {0} to {1}", fromDate, ToDate);
                    }
                    if (Session["SelectedFiltersStr"] != null)
                    {
                        Criteria = (string)Session["SelectedFiltersStr"];
                    }
                    // The DataSet stored by GetDSRVsDealerDetails is passed along, but the rows
                    // written to the sheet are read from Session["Data"] inside ExportToExcel.
                    DataSet ds = (DataSet)Session["dsDSRVsDealer"];
                    ExportToExcel(fileName, ReportTitle, Criteria, Period, ds);
                    return Content(fileName);
                }
                #endregion


                // pageIndex is 1-based, as PagedList expects, and a missing page means the first
                // page.
                int pageSize = GenClass.getPageSize();
                int pageIndex = 1;
                if (page.HasValue) pageIndex = Convert.ToInt32(page);
                string dids = string.Empty, regids = string.Empty,
                        txtSearch = string.Empty, fids = string.Empty, majids = string.Empty, minids = string.Empty;
                bool isDealerPresent, isRegionPresent, isDivisionPresent, isMajorPresent, isMinorPresent;
                isDealerPresent = false; isRegionPresent = false; isDivisionPresent = false; isMajorPresent = false; isMinorPresent = false;

                TransactionBankRepository transactionBankRepository = new TransactionBankRepository();
                HeatMapRepository heatMapRepo = new HeatMapRepository();

                // A menu type discards the stored selections, so the report runs with every id
                // string left empty.
                if (!string.IsNullOrEmpty(type))
                {
                    Session["SelectedAllValues"] = null;
                }
                if (Session["SelectedAllValues"] != null)
                {
                    CheckboxRepository checkboxRepo = new CheckboxRepository();
                    AllCheckModelDisplay allSelectedValues = checkboxRepo.getCheckAllSessionModel();
                    checkboxRepo.getAllSelectedIds(allSelectedValues, out fids, out regids, out dids, out majids, out minids);
                    // For each flag that checkForSelectionNew sets, the matching id string is
                    // emptied, so that level reaches the procedure as an empty string.
                    checkboxRepo.checkForSelectionNew(out isDealerPresent, out isRegionPresent, out isDivisionPresent, out isMajorPresent, out isMinorPresent);
                    // When both a dealer id and search text are given, the dealer ids are replaced
                    // by that single id, whatever the checkboxes held.
                    if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                    {
                        // This exact value becomes an empty string, so the assignment to dids a
                        // few lines below leaves dids empty.
                        if (didNew == "9999999999999999") { didNew = ""; }
                        if (isDivisionPresent) { fids = string.Empty; }
                        if (isRegionPresent) { regids = string.Empty; }
                        if (isDealerPresent) { dids = string.Empty; }
                        dids = didNew;
                        if (isMajorPresent) { majids = string.Empty; }
                        if (isMinorPresent) { minids = string.Empty; }
                    }
                    else
                    {
                        if (isDivisionPresent) { fids = string.Empty; }
                        if (isRegionPresent) { regids = string.Empty; }
                        if (isDealerPresent) { dids = string.Empty; }
                        if (isMajorPresent) { majids = string.Empty; }
                        if (isMinorPresent) { minids = string.Empty; }
                    }
                }

                #region Data
                // Rows are fetched only when Session["Data"] is null, which is the case after the
                // form post or a fresh menu visit. Paging requests reuse the stored list and skip
                // the query.
                if (Session["Data"] == null)
                {
                    string strFilters = string.Empty;
                    string strTitle = string.Empty;
                    string strPeriod = string.Empty;
                    string selectedFranchiseNames = string.Empty, selectedRegionNames = string.Empty, selectedDealerNames = string.Empty,
                         selectedMajorNames = string.Empty, selectedMinorNames = string.Empty, selectedSupervisorNames = string.Empty;

                    if (Session["SelectedAllValues"] != null)
                    {
                        CheckboxRepository checkboxRepo = new CheckboxRepository();
                        AllCheckModelDisplay allSelectedValues = checkboxRepo.getCheckAllSessionModel();
                        // Returns the display names of the selected items. These build the filter
                        // text used in the audit log and the export's criteria row.
                        checkboxRepo.getSelectedFilterForAll(allSelectedValues, fids, regids, dids, majids, minids, out selectedFranchiseNames, out selectedRegionNames, out selectedDealerNames, out selectedMajorNames, out selectedMinorNames);
                        // In search mode the dealer part of the text is the search string.
                        // selectedDealerNames is then overwritten with that string plus a trailing
                        // comma, so the session copy stored below matches the search.
                        if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                        {
                            if (!string.IsNullOrEmpty(selectedFranchiseNames)) { strFilters = strFilters + " Franchise : " + selectedFranchiseNames; }
                            if (!string.IsNullOrEmpty(selectedRegionNames)) { strFilters = strFilters + " Region : " + selectedRegionNames; }
                            if (!string.IsNullOrEmpty(txtSearchNew)) { strFilters = strFilters + " Dealers : " + txtSearchNew; }
                            selectedDealerNames = txtSearchNew + ",";
                            if (!string.IsNullOrEmpty(selectedMajorNames)) { strFilters = strFilters + ", Product Category : " + selectedMajorNames; }
                            if (!string.IsNullOrEmpty(selectedMinorNames)) { strFilters = strFilters + " Product Sub Category : " + selectedMinorNames; }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(selectedFranchiseNames)) { strFilters = strFilters + " Franchise : " + selectedFranchiseNames; }
                            if (!string.IsNullOrEmpty(selectedRegionNames)) { strFilters = strFilters + " Region : " + selectedRegionNames; }
                            if (!string.IsNullOrEmpty(selectedDealerNames)) { strFilters = strFilters + " Dealers : " + selectedDealerNames; }
                            if (!string.IsNullOrEmpty(selectedMajorNames)) { strFilters = strFilters + " Product Category : " + selectedMajorNames; }
                            if (!string.IsNullOrEmpty(selectedMinorNames)) { strFilters = strFilters + " Product Sub Category : " + selectedMinorNames; }
                        }
                    }
                    changeDescription = "View Report";
                    if (!string.IsNullOrEmpty(strFilters))
                        changeDescription += strFilters;
                    // Kept for the export's criteria row. It is cleared when no filter applies, so
                    // a previous report's text is not reused.
                    if (!string.IsNullOrEmpty(strFilters))
                        Session["SelectedFiltersStr"] = strFilters;//used in exports
                    else
                        Session["SelectedFiltersStr"] = null;
                    // Every database load is audited with the filter text appended; pages served
                    // from the cache write no audit entry.
                    userRepository.setAuditLog("DSRVsDealer", changeDescription);
                    // Exceptions from the query go to the catch below, which leaves paginationData
                    // null for the view.
                    var data = (GetDSRVsDealerDetails(fromDate, ToDate, fids, regids, dids, majids, minids));
                    paginationData = data.ToPagedList(pageIndex, pageSize);
                    // The cached list serves later pages and the export until the next form post
                    // or menu visit clears it.
                    Session["Data"] = data;
                    Session["DSRSelectedFranchise"] = selectedFranchiseNames;
                    Session["DSRSelectedRegion"] = selectedRegionNames;
                    Session["DSRSelectedDealer"] = selectedDealerNames;
                    Session["DSRSelectedMajor"] = selectedMajorNames;
                    Session["DSRSelectedMinor"] = selectedMinorNames;                    
                    Session["DSRfromDate"] = fromDate;
                    Session["DSRtoDate"] = ToDate;
                    Session["DealerInfoDealerId"] = null;
                    Session["DealerInfoDealerName"] = null;
                    // An empty result is still cached, and this message is set only on the loading
                    // request; later pages served from the cache show no message.
                    if (data != null && data.Count == 0)
                    {
                        ViewBag.ErrorMsg = "No records found!";
                        Session["DealerInfoDealerId"] = null;
                        Session["DealerInfoDealerName"] = null;
                    }
                    
                }
                else
                {
                    // The cast assumes Session["Data"] holds the List returned by
                    // GetDSRVsDealerDetails.
                    paginationData = ((List<Dictionary<string, object>>)Session["Data"]).ToPagedList(pageIndex, pageSize);
                }
                #endregion
            }
            catch (Exception ex)
            {

                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("DSRVsDealer(): DSRVsDealer - Get " + ex.Message);
            }
            // After an error, paginationData is still null and the view receives a null model.
            return View(paginationData);
        }
        /// <summary>
        /// Returns a workbook written earlier by the export. Path.GetFileName drops any directory
        /// part of file, so the path resolves directly inside ~/ExcelFiles; the given name is also
        /// used as the download name.
        /// </summary>
        [Authorize]
        public virtual ActionResult Download(string file)
        {
            string fullPath = Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(file));
            return File(fullPath, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file);
        }
        /// <summary>
        /// Builds the workbook through Excel automation. Optional title, criteria and period rows
        /// are merged across all columns, followed by a one- or two-row header, then every data row
        /// written as one block, and the file is saved to ~/ExcelFiles. Headers and values come
        /// from the cached Session["Data"] list, in the key order of its first dictionary.
        /// </summary>
        [NonAction]
        public void ExportToExcel(string fileName, string ReportTitle, string Criteria, string period, DataSet dsData)
        {
            Microsoft.Office.Interop.Excel.Application excel = null;
            Microsoft.Office.Interop.Excel.Workbook excelworkBook;
            Microsoft.Office.Interop.Excel.Worksheet excelSheet;
            Microsoft.Office.Interop.Excel.Range headerRange;
            try
            {
                // Without cached rows nothing is written and no file is created.
                if (Session["Data"] != null)
                {
                    changeDescription = "Export to Excel";
                    userRepository.setAuditLog("DSRvsDealerPurchase)", changeDescription);
                    string filenameString = Path.Combine(Server.MapPath("~/ExcelFiles"), fileName);
                    List<Dictionary<string, object>> data = (List<Dictionary<string, object>>)Session["Data"];
                    // Headers come from the first row only, so every row is expected to have the
                    // same keys in the same order. An empty list makes FirstOrDefault return null,
                    // and reading Keys then throws.
                    List<string> allHeaders = new List<string>(data.FirstOrDefault().Keys);
                    for (int i = 0; i < allHeaders.Count; i++)
                    {
                        // A header holding a {...} part has that part removed before it is
                        // written. For "{x}Name", the start index is 0 and the count is 3, which
                        // leaves "Name". The count is the length of the braces part.
                        if (allHeaders[i].ToUpper().Contains("{".ToUpper()) && allHeaders[i].ToUpper().Contains("}".ToUpper()))
                        {
                            allHeaders[i] = allHeaders[i].Remove(allHeaders[i].IndexOf('{'), allHeaders[i].IndexOf('}') - allHeaders[i].IndexOf('{') + 1);
                        }
                    }

                    excel = new Microsoft.Office.Interop.Excel.Application();
                    // Turning off DisplayAlerts stops Excel from showing prompts, for example when
                    // SaveAs would replace an existing file.
                    excel.DisplayAlerts = false;
                    excelworkBook = excel.Workbooks.Add(Type.Missing);
                    excelSheet = (Microsoft.Office.Interop.Excel.Worksheet)excelworkBook.ActiveSheet;

                    int rowCount = 0;

                    if (!String.IsNullOrEmpty(ReportTitle))
                    {
                        rowCount += 1;
                        // The report title also becomes the sheet name.
                        excelSheet.Name = ReportTitle;
                        // The merge spans column 1 through the header count; for example, 5
                        // headers merge A to E on this row.
                        excelSheet.Range[excelSheet.Cells[rowCount, 1], excelSheet.Cells[rowCount, allHeaders.Count]].Merge();
                        excelSheet.Cells[rowCount, 1] = ReportTitle;
                    }
                    if (!String.IsNullOrEmpty(Criteria))
                    {
                        rowCount += 1;
                        excelSheet.Range[excelSheet.Cells[rowCount, 1], excelSheet.Cells[rowCount, allHeaders.Count]].Merge();
                        excelSheet.Cells[rowCount, 1] = Criteria;
                    }
                    if (!String.IsNullOrEmpty(period))
                    {
                        rowCount += 1;
                        excelSheet.Range[excelSheet.Cells[rowCount, 1], excelSheet.Cells[rowCount, allHeaders.Count]].Merge();
                        excelSheet.Cells[rowCount, 1] = period;
                    }
                    // The header check sets multiHead when two consecutive headers share the same
                    // text before '_'. For "Dealer", "Sales_Qty", "Sales_Value", the second header
                    // sets prevItem to "Sales" and the third matches it, so multiHead becomes
                    // true. A lone "Sales_Qty" between plain headers leaves it false.
                    string prevItem = string.Empty;
                    bool multiHead = false;
                    List<string> items;

                    #region Header Check
                    foreach (string head in allHeaders)
                    {
                        if (head.Contains("_"))
                        {
                            items = new List<string>(head.Split('_'));
                            if (!String.IsNullOrEmpty(prevItem))
                            {
                                if (prevItem.Equals(items[0]))
                                {
                                    multiHead = true;
                                }
                                else
                                {
                                    prevItem = string.Empty;
                                }
                            }
                            prevItem = items[0];
                        }
                        else
                        {
                            prevItem = string.Empty;
                        }
                    }
                    #endregion
                    Dictionary<string, int> mainHeader = new Dictionary<string, int>();
                    List<string> titles = new List<string>();
                    List<int> poTitles = new List<int>();
                    int count = 0;
                    // Builds a two-row header: the top row groups columns by prefix and the second
                    // row shows the text after '_'. mainHeader maps each prefix to the number of
                    // columns it covers and each plain header to 0; titles and poTitles hold each
                    // sub-header's text and its 1-based column.
                    if (multiHead == true)
                    {
                        #region Excel Header Design Multi
                        foreach (string head in allHeaders)
                        {
                            count++;
                            if (head.Contains("_"))
                            {
                                items = new List<string>(head.Split('_'));
                                string mainHeading = string.Empty;
                                string header = string.Empty;
                                mainHeading = items[0];
                                // Only the first two parts of the split are used, so "A_B_C" gives
                                // group "A" and sub-header "B".
                                header = items[1];

                                if (!mainHeader.Keys.Contains(mainHeading))
                                {
                                    mainHeader.Add(mainHeading, 1);
                                }
                                else
                                {
                                    mainHeader[mainHeading] = mainHeader[mainHeading] + 1;
                                }
                                titles.Add(header);
                                poTitles.Add(count);
                            }
                            else
                            {
                                // Plain headers are added with Add, so a plain header whose name
                                // matches a key already in mainHeader throws ArgumentException.
                                mainHeader.Add(head, 0);
                            }
                        }
                        // Skips a row, leaving one blank row between the title rows and the
                        // header.
                        rowCount += 2;
                        int ColCnt = 0;

                        // ColCnt advances by each entry's width, with 1 for a plain header. In the
                        // sample, "Dealer" fills column 1, "Sales" is merged over columns 2 to 3,
                        // and a following plain "Total" fills column 4.
                        foreach (var item in mainHeader)
                        {
                            int i = ColCnt + 1;
                            if (item.Value.ToString().Equals("0"))
                                ColCnt += 1;
                            else
                                ColCnt += Convert.ToInt16(item.Value);
                            excelSheet.Cells[rowCount, i] = item.Key.ToString();
                            excelSheet.Cells[rowCount, i].Font.Bold = true;
                            excelSheet.Range[excelSheet.Cells[rowCount, i], excelSheet.Cells[rowCount, ColCnt]].Merge();
                            Excel.Range mainRange = (Excel.Range)excelSheet.Range[excelSheet.Cells[rowCount, i], excelSheet.Cells[rowCount, ColCnt]];
                            mainRange.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            Excel.Borders border = ((Excel.Range)excelSheet.Range[excelSheet.Cells[rowCount, i], excelSheet.Cells[rowCount, ColCnt]]).Borders;
                            border.LineStyle = Excel.XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                        }

                        // Writes the sub-header row, placing each title in the column recorded in
                        // poTitles: "Qty" in column 2 and "Value" in column 3 for the sample.
                        rowCount += 1;
                        int colCnt = 0;
                        foreach (int i in poTitles)
                        {
                            excelSheet.Cells[rowCount, i] = titles[colCnt];
                            ((Excel.Range)excelSheet.Cells[rowCount, i]).HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;

                            ((Excel.Range)excelSheet.Cells[rowCount, i]).Font.Bold = true;
                            Microsoft.Office.Interop.Excel.Borders border = ((Excel.Range)excelSheet.Range[excelSheet.Cells[rowCount, i], excelSheet.Cells[rowCount, i]]).Borders;
                            border.LineStyle = Excel.XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                            colCnt++;
                        }

                        // Plain headers have no sub-header, so their top cell is merged down over
                        // the second header row. sumHeadCount tracks the column, stepping by 1 for
                        // a plain header and by the group width otherwise, which gives columns 1
                        // and 4 in the sample.
                        int sumHeadCount = 0;
                        colCnt = 0;
                        foreach (var item in mainHeader)
                        {
                            if (item.Value.ToString().Equals("0"))
                            {
                                sumHeadCount += 1;
                                Excel.Range mergerange = (Excel.Range)excelSheet.Range[excelSheet.Cells[rowCount - 1, sumHeadCount], excelSheet.Cells[rowCount, sumHeadCount]];
                                mergerange.Merge(Type.Missing);
                                Excel.Borders brd = mergerange.Borders;
                                brd.LineStyle = Excel.XlLineStyle.xlContinuous;
                                brd.Weight = 2d;
                                mergerange.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            }
                            else
                            {
                                sumHeadCount += Convert.ToInt16(item.Value);
                            }
                        }
                    }
                    #endregion
                    else
                    {
                        #region Excel Header Design Normal
                        // Writes a single header row directly after the title rows.
                        for (int i = 0; i < allHeaders.Count; i++)
                        {
                            if (i == 0)
                            {
                                rowCount += 1;
                            }
                            excelSheet.Cells[rowCount, i + 1] = allHeaders[i];
                            ((Excel.Range)excelSheet.Cells[rowCount, i + 1]).VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            Excel.Borders border = ((Excel.Range)excelSheet.Range[excelSheet.Cells[rowCount, i + 1], excelSheet.Cells[rowCount, i + 1]]).Borders;
                            border.LineStyle = Excel.XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                        }
                    }
                    #endregion
                    // Freezes the top six rows. In the two-row layout with title, criteria and
                    // period all present, these are exactly the three title rows, the blank row
                    // and both header rows; other layouts have a different number of rows above
                    // the data.
                    excelSheet.Application.ActiveWindow.SplitRow = 6;
                    excelSheet.Application.ActiveWindow.FreezePanes = true;
                    rowCount += 1;
                    // All values go into one 2-D array, sized rows by header count, so the sheet
                    // is filled by a single range assignment instead of cell by cell.
                    object[,] records = new object[data.Count, allHeaders.Count];
                    int outerRowCount = 0;
                    int innerColCount = 0;
                    string value = string.Empty;
                    foreach (Dictionary<string, object> dResults in data)
                    {
                        innerColCount = 0;
                        foreach (KeyValuePair<string, object> row in dResults)
                        {
                            if (!String.IsNullOrEmpty(Convert.ToString(row)))
                            {
                                value = row.Value.ToString();
                                // Supervisor values are title-cased in the current culture, so
                                // "ABC DEF" is written as "Abc Def".
                                if (row.Key.ToLower() == "supervisor")
                                {
                                    value = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(value.ToLower());
                                }
                                // Any value containing "ZZZZZ" is written as GRAND TOTAL.
                                if (value.Contains("ZZZZZ"))
                                {
                                    value = "GRAND TOTAL";
                                }
                                // Dots are counted by splitting: "12.50" gives 1 and is stored as
                                // the decimal 12.50, while "1.2.3" gives 2 and is kept as text.
                                int cntDots = value.Split('.').Length - 1;
                                // Numbers are written as Int64 when there is no '.', and as
                                // decimals with one '.', so Excel stores them as numbers rather
                                // than text.
                                if (commonController.IsNumber(value))
                                {
                                    if (value.Contains("."))
                                    {
                                        if (cntDots <= 1)
                                        {
                                            records[outerRowCount, innerColCount] = Convert.ToDecimal(value);
                                        }
                                        else
                                        {
                                            records[outerRowCount, innerColCount] = value;
                                        }
                                    }
                                    else
                                    {
                                        // A value that IsNumber accepts but that does not fit in
                                        // an Int64 makes Convert.ToInt64 throw, which ends the
                                        // export through the catch below.
                                        records[outerRowCount, innerColCount] = Convert.ToInt64(value);
                                    }
                                }
                                else
                                {
                                    records[outerRowCount, innerColCount] = value;
                                }
                            }
                            // The column index advances for every key, so a skipped value leaves
                            // its cell null and the values after it keep their columns.
                            innerColCount += 1;
                        }
                        outerRowCount += 1;
                    }
                    // The target range starts on the row after the header and spans data.Count
                    // rows by the header count, matching the array's shape; for example, 10 rows
                    // and 5 headers starting at row 5 fill A5:E14.
                    Excel.Range c1 = (Excel.Range)excelSheet.Cells[rowCount, 1];
                    Excel.Range c2 = (Excel.Range)excelSheet.Cells[rowCount + data.Count - 1, allHeaders.Count];
                    Excel.Range range = excelSheet.get_Range(c1, c2);
                    range.set_Value(Type.Missing, records);
                    // Column widths are fitted after the data is written, so they reflect the
                    // values as well as the headers.
                    range.EntireColumn.AutoFit();
                    // Saves to the full server path; Close and Quit then shut the workbook and the
                    // Excel instance.
                    excelworkBook.SaveAs(string.Format("{0}", filenameString), Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    excelworkBook.Close(Type.Missing, Type.Missing, Type.Missing);
                    excel.Quit();
                }
            }
            catch (Exception e)
            {
                GenClass.WriteToLog("DSRVsDealerController(): ExportToExcel() :  " + e.Message);
                ViewBag.ErrorMsg = "Error Occured : " + e.Message;
                // The error is logged and rethrown, so the caller's handler shows it. Excel is
                // quit first.
                if (excel != null)
                {
                    // Excel is asked to quit here as well, because an exception skips the Quit
                    // call at the end of the try block.
                    excel.Quit();
                }
                throw e;
            }
            finally
            {
                // Only the managed references are dropped here.
                excel = null;
                excelSheet = null;
                excelworkBook = null;
                headerRange = null;
                headerRange = null;
            }

        }
        /// <summary>
        /// Turns a zero-based column index into letters: 0 gives "A", 25 gives "Z", 26 gives "AA"
        /// and 27 gives "AB". For 26, the first pass writes "A" and leaves 1; the second pass
        /// decrements that to 0 and prepends another "A". A negative value indexes outside _letters
        /// and throws.
        /// </summary>
        public string ConvertToColumnName(int value)
        {
            var sb = new StringBuilder();

            do
            {
                if (sb.Length > 0)
                {
                    // Decrementing before every digit after the first makes the higher positions
                    // start at A rather than B.
                    value--;
                }
                sb.Insert(0, _letters[value % _letters.Length]);
                value /= _letters.Length;
            } while (value > 0);

            return sb.ToString();
        }
        /// <summary>
        /// Runs pr_DealerPurchase_Vs_DSR with the logged-in user, the five id strings, the date
        /// range and the session's sales division type. It returns the rows as dictionaries built
        /// by DataClass.Read and stores the filled DataSet in Session["dsDSRVsDealer"] for the
        /// export action.
        /// </summary>
        public List<Dictionary<string, object>> GetDSRVsDealerDetails(string fromDate, string toDate, string fids, string rids, string dids, string majorids, string minorids)
        {
            DataSet ds = new DataSet();
            try
            {
                LoginRepository loginRepository = new LoginRepository();
                connection();
                SqlCommand cmd = new SqlCommand("pr_DealerPurchase_Vs_DSR", con);

                cmd.Parameters.AddWithValue("@LoginUserId", loginRepository.getUserId());
                cmd.Parameters.AddWithValue("@DivisionId", fids);
                cmd.Parameters.AddWithValue("@RegionId", rids);
                cmd.Parameters.AddWithValue("@DistributorId", dids);
                cmd.Parameters.AddWithValue("@MajorId", majorids);
                cmd.Parameters.AddWithValue("@MinorId", minorids);
                cmd.Parameters.AddWithValue("@fromDate", fromDate);
                cmd.Parameters.AddWithValue("@toDate", toDate);
                cmd.Parameters.AddWithValue("@SaleDistDiv", SessionManager.TypeSalesDistDivision);
                cmd.CommandType = CommandType.StoredProcedure;
                // A timeout of 0 lets the procedure run with no time limit.
                cmd.CommandTimeout = 0;

                con.Open();
                // The adapter runs the procedure once to fill ds, then ExecuteReader runs it
                // again, and the reader's rows become the returned list. Because the connection is
                // already open, Fill leaves it open for the reader.
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                sda.Fill(ds);
                SqlDataReader sdr = cmd.ExecuteReader();

                Session["dsDSRVsDealer"] = ds;

                // The reader is consumed here, before the finally block closes the connection,
                // because a reader cannot be read after its connection closes.
                return DataClass.Read(sdr);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Closing in finally releases the connection both after a successful return and
                // after an exception.
                con.Close();
            }
        }
        #endregion

    }
}

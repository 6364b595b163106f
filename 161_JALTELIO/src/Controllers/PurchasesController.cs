/*
 * Serves a purchases report. Filter selections posted from the page are kept in session, the
 * report rows are fetched once and cached in Session["Data"], and pages or an Excel workbook are
 * built from that cache. Index POST saves the form values and redirects to Purchases, which
 * rebuilds the query filters and re-queries only when that cache is null. With cmd "excel",
 * Purchases has ExportToExcel write a workbook under ~/ExcelFiles from the cached rows, the summed
 * purchase value and the filter text, and returns the file name, which Download then serves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using JALTELIO.Helper;
using JALTELIO.Helper.Enum;
using JALTELIO.Models;
using System.Data.Entity.Core.Objects;
using JALTELIO.Repository;
using PagedList;
using System.IO;
using System.Xml.Linq;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Web.Security;
using System.Globalization;
using System.Runtime.InteropServices;

using System.Net.Mail;
using Excel = Microsoft.Office.Interop.Excel;




namespace JALTELIO.Controllers
{
    /// <summary>
    /// The actions share state only through Session keys. The instance fields hold repositories and
    /// the audit text built during one request.
    /// </summary>
    public class PurchasesController : Controller
    {
        #region FSD

        private CheckboxRepository checkboxRepo = new CheckboxRepository();
        private PurchasesRepository purchaseRepository = new PurchasesRepository();
        /// <summary>
        /// Used by ExportToExcel only for its IsNumber check when deciding how to type a cell
        /// value.
        /// </summary>
        private CommonController commonController = new CommonController();
        private UserRepository userRepository = new UserRepository();
        /// <summary>
        /// Audit text built by Purchases ("View Report" plus the filter summary) and by
        /// ExportToExcel ("Export to Excel") just before each setAuditLog call.
        /// </summary>
        private string changeDescription = "";

        #endregion


        #region Index (GET)

        /// <summary>
        /// This method will  set default filters and hoe default or selected filters selected on user interface 
        /// </summary>
        /// <param name="page"></param>
        /// <param name="type"></param>
        /// <param name="t"></param>
        /// <param name="dealerInfoCheck"></param>
        /// <param name="cmd"></param>
        /// <param name="fromDate"></param>
        /// <param name="ToDate"></param>
        /// <param name="txtSearchNew"></param>
        /// <param name="did"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Index(int? page, string type, string t, string dealerInfoCheck, string cmd, string fromDate, string ToDate, string txtSearchNew, string did)
        {
            try
            {
                // An expired session sends the user to login before any session key is read or
                // cleared.
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }
                // Without the dealer-info flag, any dealer chosen earlier through dealer info is
                // cleared from session.
                if (string.IsNullOrEmpty(dealerInfoCheck))
                {
                    Session["DealerInfoDealerId"] = null;
                    Session["DealerInfoDealerName"] = null;
                }
                // A menu type marks a fresh entry to the page. Saved selections and both cached
                // result sets are dropped so the next Purchases call queries again, and the type
                // is kept as MenuType.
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
                // Errors are logged and shown through ViewBag, and the view is still returned.
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("PurchasesReport(): Index - " + ex.Message);
               
            }
            return View();
        }

        #endregion

        #region Index (POST)

        /// <summary>
        /// This method used to store and reset different system variables  when post method  called
        /// </summary>
        /// <param name="form"></param>
        /// <param name="page"></param>
        /// <param name="hdnDealerInfoCheck"></param>
        /// <param name="type"></param>
        /// <param name="cmd"></param>
        /// <param name="fromDate"></param>
        /// <param name="ToDate"></param>
        /// <param name="txtSearchNew"></param>
        /// <param name="didNew"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Index(FormCollection form, int? page, string hdnDealerInfoCheck, string type, string cmd, string fromDate, string ToDate, string txtSearchNew, string didNew)
        {
            try
            {
                // setAllFormValue turns the whole posted form into the selection value that
                // Purchases checks for before it rebuilds the filter strings.
                CheckboxRepository checkBoxRepo = new CheckboxRepository();
                Session["SelectedAllValues"] = checkBoxRepo.setAllFormValue(form);
                // Clearing the cached rows makes the redirected Purchases call run the query with
                // the new selections instead of paging old results.
                Session["Data"] = null;
            }
            catch (Exception ex)
            {
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("PurchasesReport(): PurchasesReport - Post " + ex.Message);
               
            }
            // The redirect happens even after an error. It passes cmd "pr" and the date, search
            // and dealer values on the query string; any cmd other than "excel" takes Purchases
            // down the query and paging branch.
            return RedirectToAction("Purchases", new { cmd = "pr", hdnDealerInfoCheck = hdnDealerInfoCheck, fromDate = fromDate, ToDate = ToDate, txtSearchNew = txtSearchNew, didNew = didNew });

        }

        #endregion

        #region Purchases (GET)

        /// <summary>
        /// This function will be called within iniytial get , post method of the  page 
        /// and depends on Current call filters will be set and return to the view  to populate using db result mapping  
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="page"></param>
        /// <param name="hdnDealerInfoCheck"></param>
        /// <param name="type"></param>
        /// <param name="fromDate"></param>
        /// <param name="ToDate"></param>
        /// <param name="txtSearchNew"></param>
        /// <param name="didNew"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Purchases(string cmd, int? page, string hdnDealerInfoCheck, string type, string fromDate, string ToDate, string txtSearchNew, string didNew)
        {
            // Stays null when an error is caught before paging, so the view then receives null.
            IPagedList<Dictionary<string, object>> ipgPurchases = null;
            try
            {
             
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }

                var loginBO = new LoginRepository();
                // Export to excel option clicked
                if (!string.IsNullOrEmpty(cmd) && cmd.Equals("excel") && Session["Data"] != null)
                {
                    // The export branch needs cached rows. An excel request with an empty cache
                    // falls through to the query branch below.
                    string strFileName = string.Empty;
                    string strReportTitle = string.Empty;
                    string strCriteria = string.Empty;
                    string strPeriod = string.Empty;
                    
                    // The name is the login name, "_Purchases_", a ddMMMyyyyhhmmss timestamp with
                    // 12-hour hours, and ".xlsx". Download checks for the login-name prefix.
                    strFileName = loginBO.getUserLoginName() + "_Purchases_" + Convert.ToString(DateTime.Now.ToString("ddMMMyyyyhhmmss")) + ".xlsx";
                    strReportTitle = "Purchases Report";
                    // The period line is added only when both dates are present.
                    if (!string.IsNullOrEmpty(fromDate) && !string.IsNullOrEmpty(ToDate))
                    {
                        strPeriod = "Period : " + fromDate + " to " + ToDate;
                    }
                    if (Session["SelectedFiltersStr"] != null)
                    {
                        strCriteria = Convert.ToString(Session["SelectedFiltersStr"]);
                    }
                    // The workbook is written on the server before this returns. An exception
                    // there is rethrown into this method's catch, so no name is returned.
                    ExportToExcel(strFileName, strReportTitle, strCriteria, strPeriod);
                    // Only the name is returned as plain content; the file itself is fetched
                    // separately through Download.
                    return Content(strFileName);
                }
                else   // implement pagination + filter queries + session variables
                {
                    #region Variables

                    int pageSize = GenClass.getPageSize();
                    int pageNumber = 1;
                    // Page defaults to 1 when none is given; the page size comes from GenClass.
                    pageNumber = (page.HasValue) ? Convert.ToInt32(page) : 1;
                    string invoiceNo = string.Empty;
                    string dealerNo = string.Empty;
                    string majorCategory = string.Empty;
                    string minorCategory = string.Empty;
                    string hierarchy = string.Empty;

                    bool blnFranchiseSelectAll = false;
                    bool blnRegionSelectAll = false;
                    bool blnMajorCatSelectAll = false;
                    bool blnSubCatSelectAll = false;
                    bool blnProductSelectAll = false;

                    TransactionBankRepository transactionBankRepository = new TransactionBankRepository();
                    HeatMapRepository heatMapRepository = new HeatMapRepository();

                    #endregion

                    // A type value resets the saved selections, so the filter block below is
                    // skipped and all five filter strings stay empty. Session["Data"] is not
                    // cleared here.
                    if (!string.IsNullOrEmpty(type))
                    {
                        Session["SelectedAllValues"] = null;
                    }
                    if (Session["SelectedAllValues"] != null)
                    {
                        var checkBoxRepo = new CheckboxRepository();
                        var ckModel = checkBoxRepo.getCheckAllSessionModel();
                        // Fills the five filter strings from the saved selection model.
                        checkBoxRepo.getAllSelectedIds(ckModel, out dealerNo, out majorCategory, out invoiceNo, out minorCategory, out hierarchy);
                        // Reports, for each group, whether everything in it was selected. A fully
                        // selected group is cleared to an empty string below instead of listing
                        // every id.
                        checkBoxRepo.checkForSelectionNew(out blnFranchiseSelectAll, out blnRegionSelectAll, out blnProductSelectAll, out blnMajorCatSelectAll, out blnSubCatSelectAll);
                        // A dealer picked through the search box needs both didNew and
                        // txtSearchNew. Its id then replaces the invoiceNo filter after the
                        // select-all sentinel has been turned into an empty string.
                        if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                        {
                            if (didNew == "9999999999999999") // select all
                            {
                                didNew = "";
                            }
                            if (blnFranchiseSelectAll) { dealerNo = string.Empty; }
                            if (blnRegionSelectAll) { majorCategory = string.Empty; }
                            if (blnProductSelectAll) { invoiceNo = string.Empty; }
                            invoiceNo = didNew;
                            if (blnMajorCatSelectAll) { minorCategory = string.Empty; }
                            if (blnSubCatSelectAll) { hierarchy = string.Empty; }
                        }
                        else
                        {
                            // Same select-all clearing when no dealer was picked by search;
                            // invoiceNo keeps the saved selection.
                            if (blnFranchiseSelectAll) { dealerNo = string.Empty; }
                            if (blnRegionSelectAll) { majorCategory = string.Empty; }
                            if (blnProductSelectAll) { invoiceNo = string.Empty; }
                            if (blnMajorCatSelectAll) { minorCategory = string.Empty; }
                            if (blnSubCatSelectAll) { hierarchy = string.Empty; }
                        }
                    }


                    #region Session Variables and Filters

                    // Data is null after a POST, a fresh menu entry or a first load, and only then
                    // are the filter text, audit entry and query rebuilt. Otherwise paging reuses
                    // the cached list.
                    if (Session["Data"] == null)   // null - post/filters selected
                    {
                        string strSeelectedFilters = string.Empty;
                        string selectedFranchise = string.Empty;
                        string selectedRegion = string.Empty;
                        string selectedDealers = string.Empty;
                        string selectedMajorCat = string.Empty;
                        string selectedMinorCat = string.Empty;
                        if (Session["SelectedAllValues"] != null)
                        {
                            var checkBoxRepo = new CheckboxRepository();
                            var ckModel = checkBoxRepo.getCheckAllSessionModel();

                            // Turns the chosen ids back into display names for the filter summary
                            // used in the audit text and on the export sheet.
                            checkBoxRepo.getSelectedFilterForAll(ckModel, dealerNo, majorCategory, invoiceNo, minorCategory, hierarchy,
                                out selectedFranchise, out selectedRegion, out selectedDealers, out selectedMajorCat, out selectedMinorCat);

                            // With a searched dealer, the typed text stands in for the dealer
                            // names and the category part gets a leading comma. For example,
                            // franchise A, search "Xyz" and category C give " Franchise : A
                            // Dealers : Xyz, Product Category : C".
                            if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                            {
                                if (!string.IsNullOrEmpty(selectedFranchise))
                                {
                                    strSeelectedFilters += " Franchise : " + selectedFranchise;
                                }
                                if (!string.IsNullOrEmpty(selectedRegion))
                                {
                                    strSeelectedFilters += " Region : " + selectedRegion;
                                }
                                if (!string.IsNullOrEmpty(txtSearchNew))
                                {
                                    strSeelectedFilters += " Dealers : " + txtSearchNew;
                                }
                                // The searched text with a trailing comma replaces the dealer
                                // names that are stored later in PurchasesSelectedDealer.
                                selectedDealers = txtSearchNew + ",";
                                if (!string.IsNullOrEmpty(selectedMajorCat))
                                {
                                    strSeelectedFilters += ", Product Category : " + selectedMajorCat;
                                }
                                if (!string.IsNullOrEmpty(selectedMinorCat))
                                {
                                    strSeelectedFilters += " Product Sub Category : " + selectedMinorCat;
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(selectedFranchise))
                                {
                                    strSeelectedFilters += " Franchise : " + selectedFranchise;
                                }
                                if (!string.IsNullOrEmpty(selectedRegion))
                                {
                                    strSeelectedFilters += " Region : " + selectedRegion;
                                }
                                if (!string.IsNullOrEmpty(selectedDealers))
                                {
                                    strSeelectedFilters += " Dealers : " + selectedDealers;
                                }
                                if (!string.IsNullOrEmpty(selectedMajorCat))
                                {
                                    strSeelectedFilters += " Product Category : " + selectedMajorCat;
                                }
                                if (!string.IsNullOrEmpty(selectedMinorCat))
                                {
                                    strSeelectedFilters += " Product Sub Category : " + selectedMinorCat;
                                }
                            }

                        }
                        // The summary is appended directly, so " Franchise : A" yields the audit
                        // text "View Report Franchise : A".
                        changeDescription = "View Report";
                        if (!string.IsNullOrEmpty(strSeelectedFilters))
                        {
                            changeDescription += strSeelectedFilters;
                        }
                        // An empty summary stores null, so the export sheet leaves out its
                        // criteria row.
                        if (!string.IsNullOrEmpty(strSeelectedFilters))
                        {
                            Session["SelectedFiltersStr"] = strSeelectedFilters;
                        }
                        else
                        {
                            Session["SelectedFiltersStr"] = null;
                        }
                        userRepository.setAuditLog(PageName.Purchases.ToString(), changeDescription, null, null, null, null);

                        // Each returned row is a dictionary from column name to value. The dates
                        // and the five filter strings are passed on exactly as built above.
                        List<Dictionary<string, object>> result = purchaseRepository.GetPurchasesDetails(fromDate, ToDate, dealerNo, majorCategory, invoiceNo, minorCategory, hierarchy);
                        ipgPurchases = result.ToPagedList(pageNumber, pageSize);
                        // The full list is cached, not just the current page; later page requests
                        // and the Excel export both read it.
                        Session["Data"] = result;

                        // The chosen names and dates are kept for the view. Any dealer-info
                        // selection is cleared once a report has been run.
                        Session["PurchasesSelectedFranchise"] = selectedFranchise;
                        Session["PurchasesSelectedRegion"] = selectedRegion;
                        Session["PurchasesSelectedDealer"] = selectedDealers;
                        Session["PurchasesSelectedMajor"] = selectedMajorCat;
                        Session["PurchasesSelectedMinor"] = selectedMinorCat;
                        Session["PurchasesfromDate"] = fromDate;
                        Session["PurchasestoDate"] = ToDate;

                        Session["DealerInfoDealerId"] = null;
                        Session["DealerInfoDealerName"] = null;

                        // Sums the value column over all rows for the total line on the export
                        // sheet; a row lacking that key adds nothing. For example, rows holding
                        // 100.50 and 20 give 120.50.
                        if (result != null && result.Count > 0)
                        {
                            decimal value = 0;
                            foreach (var row in result)
                            {
                                // The key must match the returned column name exactly. Its
                                // underscore also makes it a grouped column in the export header.
                                foreach (var item in row.Where(m => m.Key.Equals("Value - as per Price list_(Dealer Qty * JALTELIO Price)")))
                                {
                                    value = value + Convert.ToDecimal(item.Value);
                                }
                            }
                            Session["purchaseInvoiceValue"] = value;
                        }

                        // An empty result shows a message instead of a table.
                        if (result != null && result.Count == 0)
                        {
                            ViewBag.ErrorMsg = "No records found!";
                            Session["DealerInfoDealerId"] = null;
                            Session["DealerInfoDealerName"] = null;
                        }
                    }
                    else
                    {
                        // On a cache hit only another page of the stored list is cut. The filters
                        // and dates in this request are not applied.
                        ipgPurchases = ((List<Dictionary<string, object>>)Session["Data"]).ToPagedList(pageNumber, pageSize);
                    }
                    #endregion
                    
                }
            }
            catch (Exception ex)
            {
                // Query and export errors end up here. The view gets whatever page was built
                // before the failure, possibly null.
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("Purchases(): Purchases - Get " + ex.Message);
               
            }
            return View(ipgPurchases);
        }
        #endregion

        #region Download

        /// <summary>
        /// Returns an excel file created under the server's export folder for download
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public virtual ActionResult Download(string file)
        {
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }
            var loginBO = new LoginRepository();
            // Only files whose name starts with the current login name and an underscore, as
            // ExportToExcel names them, are served; any other name gets a 404.
            if (!Path.GetFileName(file).StartsWith(loginBO.getUserLoginName() + "_"))
            {
                return HttpNotFound();
            }
            // Only the file-name part of the request value is joined to the ~/ExcelFiles folder.
            string fullPath = Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(file));
            // The file is sent with the xlsx content type and the requested name as the download
            // name.
            return File(fullPath, @"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file);
        }

        #endregion

        #region ExportToExcel

        /// <summary>
        /// Export to excel  with formatting, Calls when excel format option choosed on index view
        /// and create file under server path
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="reportTitle"></param>
        /// <param name="criteria"></param>
        /// <param name="period"></param>
        public void ExportToExcel(string fileName, string reportTitle, string criteria, string period)
        {
            // COM references are kept in locals so the finally block can release each one even
            // when the export fails partway.
            Excel.Application xlApp = null;
            Excel.Workbook xlWorkBook = null;
            Excel.Worksheet xlWorkSheet = null;
            Excel.Range startRange = null;
            Excel.Range endRange = null;
            // Set once the workbook is closed and Excel has quit, so the finally block does not
            // close or quit a second time.
            bool blnClosed = false;
            try
            {
                // Nothing is written when the cache is null or empty, though the caller still
                // returns the file name.
                if (Session["Data"] != null && ((List<Dictionary<string, object>>)Session["Data"]).Count > 0)
                {
                    changeDescription = "Export to Excel";
                    userRepository.setAuditLog(PageName.Purchases.ToString(), changeDescription, null, null, null, null);

                    GenClass.WriteToLog("Purchases(): Purchases -  Username - " + Session["UserName"] + ". Export to Excel. FileName = " + fileName);
                    // Only the file-name part of fileName is used, which puts the workbook in
                    // ~/ExcelFiles where Download looks for it.
                    string strPath = Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(fileName));
                    List<Dictionary<string, object>> result = (List<Dictionary<string, object>>)Session["Data"];
                    // Headers come from the first row's keys. Data cells are placed by each row's
                    // own key order, so every row must list its keys in that same order to line
                    // up.
                    List<string> lstColumns = new List<string>(result.FirstOrDefault().Keys);
                    ////removing {} character from name (for tab headers)
                    for (int i = 0; i < lstColumns.Count; i++)
                    {
                        // Removes the first brace pair and its contents from a header. For
                        // example, "Sales{1}_Qty" has braces at 5 and 7, so Remove(5, 3) gives
                        // "Sales_Qty".
                        if (lstColumns[i].Contains("{") && lstColumns[i].Contains("}"))
                        {
                            int braceStart = lstColumns[i].IndexOf('{');
                            int braceEnd = lstColumns[i].IndexOf('}');
                            if (braceEnd > braceStart)
                            {
                                lstColumns[i] = lstColumns[i].Remove(braceStart, braceEnd - braceStart + 1);
                            }
                        }
                    }
                    // Starts a server-side Excel instance through COM interop. Alerts are off so
                    // merges and SaveAs do not wait on dialogs.
                    xlApp = new Excel.Application();
                    xlApp.DisplayAlerts = false;
                    xlWorkBook = xlApp.Workbooks.Add(Type.Missing);
                    // adding worksheet
                    xlWorkSheet = (Excel.Worksheet)xlWorkBook.ActiveSheet;

                    // Counts the rows used so far. Each optional banner line below takes the next
                    // row, so the header sits lower when more of them are present.
                    int rowPosition = 0;

                    //// Report Title
                    if (!string.IsNullOrEmpty(reportTitle))
                    {
                        //adding reportTitle                
                        rowPosition = rowPosition + 1;
                        // The sheet is named after the title, and each banner line is merged
                        // across all report columns.
                        xlWorkSheet.Name = reportTitle;
                        xlWorkSheet.Range[xlWorkSheet.Cells[rowPosition, 1], xlWorkSheet.Cells[rowPosition, lstColumns.Count]].Merge();
                        xlWorkSheet.Cells[rowPosition, 1] = reportTitle;
                    }

                    ////criteria                
                    if (!string.IsNullOrEmpty(criteria))
                    {
                        rowPosition = rowPosition + 1;
                        xlWorkSheet.Range[xlWorkSheet.Cells[rowPosition, 1], xlWorkSheet.Cells[rowPosition, lstColumns.Count]].Merge();
                        xlWorkSheet.Cells[rowPosition, 1] = criteria;
                    }

                    // Period                
                    if (!string.IsNullOrEmpty(period))
                    {
                        rowPosition = rowPosition + 1;
                        xlWorkSheet.Range[xlWorkSheet.Cells[rowPosition, 1], xlWorkSheet.Cells[rowPosition, lstColumns.Count]].Merge();
                        xlWorkSheet.Cells[rowPosition, 1] = period;
                    }

                    // The total line uses the sum that Purchases cached for the same result.
                    string someting = "";
                    if (Session["purchaseInvoiceValue"] != null)
                    {
                        someting = "Total Purchase Value(Of all the selected dealer)= " + (decimal)Session["purchaseInvoiceValue"];
                    }

                    if (!string.IsNullOrEmpty(someting))
                    {
                        rowPosition = rowPosition + 1;
                        xlWorkSheet.Range[xlWorkSheet.Cells[rowPosition, 1], xlWorkSheet.Cells[rowPosition, lstColumns.Count]].Merge();
                        xlWorkSheet.Cells[rowPosition, 1] = someting;
                    }

                    // Looks for two adjacent columns whose names share the part before the first
                    // underscore; only then is a two-row grouped header drawn. For example,
                    // Dealer, Q1_Qty, Q1_Value sets found at Q1_Value, while a lone underscored
                    // column between plain ones does not.
                    string value1 = string.Empty;
                    bool found = false;
                    foreach (string c in lstColumns)
                    {
                        if (c.Contains("_"))
                        {
                            List<string> splitCol = new List<string>(c.Split('_'));
                            if (!string.IsNullOrEmpty(value1))
                            {
                                if (value1.Equals(splitCol[0]))
                                {
                                    found = true;
                                }
                                else
                                {
                                    value1 = string.Empty;
                                }
                            }
                            value1 = splitCol[0];
                        }
                        else
                        {
                            value1 = string.Empty;
                        }
                    }
                    // The grouped header puts group names over a row of sub-names, and ungrouped
                    // columns are merged down through both rows.
                    if (found)
                    {
                        // dicKeys maps each group prefix to its column count and each plain column
                        // to 0. lstKeys and lstColsjoined hold the column number and sub-name of
                        // each underscored column.
                        var dicKeys = new Dictionary<string, int>();
                        var lstColsjoined = new List<string>();
                        var lstKeys = new List<int>();
                        int index = 0;
                        if (found)
                        {
                            foreach (string strTitleCol in lstColumns)
                            {
                                index = index + 1;
                                // For example, Dealer, Q1_Qty, Q1_Value, Total give dicKeys
                                // Dealer:0, Q1:2, Total:0, lstKeys 2 and 3, and sub-names Qty and
                                // Value.
                                if (strTitleCol.Contains("_"))
                                {
                                    List<string> lstStrings = new List<string>(strTitleCol.Split('_'));
                                    string key = string.Empty;
                                    string combineName = string.Empty;
                                    key = lstStrings[0];
                                    // Only the text between the first and second underscore
                                    // becomes the sub-name.
                                    combineName = lstStrings[1];
                                    if (!dicKeys.Keys.Contains(key))
                                    {
                                        dicKeys.Add(key, 1);
                                    }
                                    else
                                    {
                                        dicKeys[key] = dicKeys[key] + 1;
                                    }
                                    lstColsjoined.Add(combineName);
                                    lstKeys.Add(index);
                                }
                                else
                                {
                                    dicKeys.Add(strTitleCol, 0);
                                }
                            }

                            // Leaves one blank row between the banner lines and the header.
                            rowPosition = rowPosition + 2;
                            int dicIndex = 0;
                            int dicIndex2 = 0;
                            // dicIndex2 is the first and dicIndex the last column of each span. In
                            // the example, Dealer spans 1-1, Q1 spans 2-3 and Total spans 4-4.
                            foreach (var pair in dicKeys)
                            {
                                dicIndex2 = dicIndex + 1;
                                if (pair.Value.ToString().Equals("0"))
                                {
                                    dicIndex = dicIndex + 1;
                                }
                                else
                                {
                                    dicIndex = dicIndex + Convert.ToInt16(pair.Value);
                                }
                                // The key is written into the last column of its span, and the
                                // span is then merged, centred and bordered.
                                xlWorkSheet.Cells[rowPosition, dicIndex] = pair.Key.ToString();
                                xlWorkSheet.Cells[rowPosition, dicIndex].Font.Bold = true;
                                xlWorkSheet.Range[xlWorkSheet.Cells[rowPosition, dicIndex2], xlWorkSheet.Cells[rowPosition, dicIndex]].Merge();
                                xlWorkSheet.Range[xlWorkSheet.Cells[rowPosition, dicIndex2], xlWorkSheet.Cells[rowPosition, dicIndex]].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                                Excel.Borders borders = xlWorkSheet.Range[xlWorkSheet.Cells[rowPosition, dicIndex2], xlWorkSheet.Cells[rowPosition, dicIndex]].Borders;
                                borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                                borders.Weight = 2d;

                                xlWorkSheet.Range[xlWorkSheet.Cells[rowPosition, dicIndex2], xlWorkSheet.Cells[rowPosition, dicIndex]].Merge();
                            }

                            // The second header row holds the sub-names.
                            rowPosition = rowPosition + 1;
                            dicIndex2 = 0;
                            dicIndex = 0;
                            // Writes each sub-name into the column recorded for it. Plain columns
                            // stay blank on this row.
                            foreach (int i in lstKeys)
                            {
                                xlWorkSheet.Cells[rowPosition, i] = lstColsjoined[dicIndex2];
                                xlWorkSheet.Cells[rowPosition, i].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;

                                // setting border for a range
                                Excel.Borders border = xlWorkSheet.Range[xlWorkSheet.Cells[rowPosition, i], xlWorkSheet.Cells[rowPosition, i]].Borders;
                                border.LineStyle = Excel.XlLineStyle.xlContinuous;
                                border.Weight = 2d;
                                dicIndex2 = dicIndex2 + 1;
                            }
                            // Plain columns with count 0 are merged vertically over both header
                            // rows, and group spans are skipped by advancing dicIndex by their
                            // width. In the example, columns 1 and 4 are merged.
                            dicIndex = 0;
                            dicIndex2 = 0;
                            foreach (var pair in dicKeys)
                            {
                                if (pair.Value.ToString().Equals("0"))
                                {
                                    dicIndex = dicIndex + 1;
                                    Excel.Range range2 = xlWorkSheet.Range[xlWorkSheet.Cells[rowPosition - 1, dicIndex], xlWorkSheet.Cells[rowPosition, dicIndex]];
                                    range2.Merge();
                                    Excel.Borders borders2 = range2.Borders;
                                    borders2.LineStyle = Excel.XlLineStyle.xlContinuous;
                                    borders2.Weight = 2d;
                                    range2.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                                }
                                else
                                {
                                    dicIndex = dicIndex + Convert.ToInt16(pair.Value);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Header Row
                        for (int j = 0; j < lstColumns.Count; j++)
                        {
                            // A single header row goes on the row right after the banner lines.
                            if (j == 0)
                            {
                                rowPosition = rowPosition + 1;
                            }
                            xlWorkSheet.Cells[rowPosition, j + 1] = lstColumns[j];
                            xlWorkSheet.Cells[rowPosition, j + 1].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            Excel.Borders borders = xlWorkSheet.Cells[rowPosition, j + 1].Borders;
                            borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                            borders.Weight = 2d;
                        }
                    }
                    // Freezes the first seven rows. With all four banner lines and a grouped
                    // header, the title, criteria, period and total fill rows 1-4, row 5 is blank,
                    // the headers fill 6-7, and data starts at row 8.
                    xlWorkSheet.Application.ActiveWindow.SplitRow = 7;
                    xlWorkSheet.Application.ActiveWindow.FreezePanes = true;

                    // Moves to the first data row.
                    rowPosition = rowPosition + 1;

                    // All cells are gathered in one array and written with a single Value2
                    // assignment instead of one COM call per cell.
                    object[,] values = new object[result.Count, lstColumns.Count];
                    // Data
                    int rowCnt = 0;
                    int cntCol = 0;
                    string value = string.Empty;
                    foreach (var row in result)
                    {
                        cntCol = 0;
                        // Columns follow the row's own key order. cntCol advances for every key,
                        // so a skipped value leaves its cell empty.
                        foreach (var ob in row)
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(ob)))
                            {
                                value = ob.Value.ToString();
                                // Supervisor names are title-cased, so "NORTH ZONE" becomes "North
                                // Zone".
                                if (ob.Key.ToLower() == "supervisor" && !string.IsNullOrEmpty(value)) { value = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(value.ToLower()); }
                                // Any value containing this marker is shown as GRAND TOTAL.
                                if (value.Contains("ZZZZZ"))
                                {
                                    value = "GRAND TOTAL";
                                }

                                int dotcount = value.Split(new Char[] { '.' }).Length - 1;
                                // IsNumber decides whether a cell is typed. A number without a dot
                                // becomes Int64 so Excel stores it as a number; other values are
                                // written as text.
                                if (commonController.IsNumber(value))
                                {
                                    if (value.Contains("."))
                                    {
                                        if (dotcount < 1)
                                        {
                                            values[rowCnt, cntCol] = Convert.ToDecimal(value);
                                        }
                                        else
                                        {
                                            values[rowCnt, cntCol] = value;
                                        }
                                    }
                                    else
                                    {
                                        values[rowCnt, cntCol] = Convert.ToInt64(value);
                                    }
                                }
                                else
                                {
                                    values[rowCnt, cntCol] = value;
                                }
                            }
                            cntCol = cntCol + 1;
                        }
                        rowCnt = rowCnt + 1;
                    }
                    // The target range starts at the first data row and spans result.Count rows by
                    // the header column count, matching the array's shape.
                    startRange = xlWorkSheet.Cells[rowPosition, 1] as Excel.Range;
                    endRange = xlWorkSheet.Cells[rowPosition + result.Count - 1, lstColumns.Count] as Excel.Range;

                    Excel._Worksheet shWorksheet = xlWorkSheet;
                    Excel.Range range = shWorksheet.Range[startRange, endRange];
                    range.Value2 = values;
                    // Column widths are fitted after the data is in place.
                    range.EntireColumn.AutoFit();

                    Excel._Workbook wkWorkbook = xlWorkBook;
                    // Saved in the default workbook format to strPath; the .xlsx extension comes
                    // from the caller's file name.
                    wkWorkbook.SaveAs(string.Format(@"{0}", strPath), Excel.XlFileFormat.xlWorkbookDefault, Type.Missing, Type.Missing,
                        Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange,
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                    xlApp.ErrorCheckingOptions.BackgroundChecking = false;
                    xlApp.ErrorCheckingOptions.InconsistentFormula = false;
                    xlApp.ErrorCheckingOptions.NumberAsText = false;

                    // Closing and quitting here, then setting blnClosed, keeps the finally block
                    // from repeating these steps.
                    wkWorkbook.Close(Type.Missing, Type.Missing, Type.Missing);
                    xlApp.Quit();
                    blnClosed = true;
                }
            }
            catch (Exception ex)
            {
                // The error is logged, shown in ViewBag and rethrown, so the catch in Purchases
                // replaces the message and no file name is returned.
                GenClass.WriteToLog("Purchases(): RExportToExcel() :  " + ex.Message);
                 
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                throw ex;
            }
            finally
            {
                // Each COM wrapper still held is released: the ranges first, then the sheet,
                // workbook and application.
                if (startRange != null && Marshal.IsComObject(startRange)) { Marshal.ReleaseComObject(startRange); }
                if (endRange != null && Marshal.IsComObject(endRange)) { Marshal.ReleaseComObject(endRange); }
                if (xlWorkSheet != null && Marshal.IsComObject(xlWorkSheet)) { Marshal.ReleaseComObject(xlWorkSheet); }
                if (xlWorkBook != null)
                {
                    // After a failure the workbook is closed without saving and Excel is told to
                    // quit. A COMException there is ignored so the releases still run.
                    if (!blnClosed) { try { xlWorkBook.Close(false, Type.Missing, Type.Missing); } catch (COMException) { } }
                    if (Marshal.IsComObject(xlWorkBook)) { Marshal.ReleaseComObject(xlWorkBook); }
                }
                if (xlApp != null)
                {
                    if (!blnClosed) { try { xlApp.Quit(); } catch (COMException) { } }
                    if (Marshal.IsComObject(xlApp)) { Marshal.ReleaseComObject(xlApp); }
                }
                // References are dropped and a collection is run while waiting for finalizers, so
                // any remaining runtime-callable wrappers are freed and the Excel process can
                // exit.
                xlWorkSheet = null;
                xlWorkBook = null;
                xlApp = null;
                startRange = null;
                endRange = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }
        #endregion
    }
}

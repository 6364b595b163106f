/*
 * Serves a dump report page for signed-in users and keeps its state in session between requests. A
 * POST records the submitted form values under SelectedValues, clears the cached rows and
 * redirects to the GET with the filter values as query arguments. The GET turns any stored
 * checkbox selections into hierarchy, district and distributor id strings. It queries the dealer
 * repository when no rows are cached, stores the full result in Session["Data"] and pages it for
 * the view. With cmd "excel", the GET instead hands the cached rows to ExportToExcel, which writes
 * an .xlsx file under ~/ExcelFiles through Excel automation, and returns only the file name; the
 * client then passes that name to Download. The session keys SelectedValues, Data and
 * SelectedFiltersStr tie these steps together, so clearing them forces a fresh query.
 */
namespace JALTELIO.Controllers
{
    using JALTELIO.Models;
    using JALTELIO.Helper;
    using JALTELIO.Repository;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using PagedList;
    using System.IO;
    using System.Data;
    using System.Data.OleDb;
    using System.Runtime.InteropServices;
    using Excel = Microsoft.Office.Interop.Excel;

    /// <summary>
    /// DumpReport Controller Class
    /// </summary>
    public class DumpReportController : Controller
    {
        #region Private Variables    
        
        /// <summary>
        /// Used by Download to read the login name, which must prefix every exported file name that
        /// is served.
        /// </summary>
        private LoginRepository loginRepository = new LoginRepository();
        /// <summary>
        /// Used only by ExportToExcel to write the audit entry for an export.
        /// </summary>
        private UserRepository userRepository = new UserRepository();
        /// <summary>
        /// Shared by the GET action to turn the session checkbox model into id strings,
        /// all-selected flags and filter text, and to run the item classification lookup.
        /// </summary>
        private CheckboxRepository checkboxRepo = new CheckboxRepository();
        private DealerRepository dealerRepository = new DealerRepository();
        /// <summary>
        /// Used only for its IsNumber test, which decides whether an exported cell is written as a
        /// number or as text.
        /// </summary>
        private CommonController commonController = new CommonController();
        /// <summary>
        /// Audit text for this request: Index appends the selected filter summary, and
        /// ExportToExcel overwrites it with a fixed label before logging. MVC creates a controller
        /// per request, so the value does not carry over between requests.
        /// </summary>
        private string changeDescription = string.Empty;
        #endregion

        #region ActionResult

        /// <summary>
        /// ActionMethod Dump Report Get
        /// </summary>
        /// <param name="type">type</param>
        /// <param name="cmd">cmd</param>
        /// <param name="page">pagenumber</param>
        /// <param name="txtSearch">txtSearch</param>
        /// <param name="did">did</param>
        /// <param name="fromDate">fromDate</param>
        /// <param name="toDate">toDate</param>
        /// <param name="uom">uom</param>
        /// <param name="radioGroup">radio group</param>
        /// <param name="includeTransfer">include Transfer</param>
        /// <param name="salesAdditionalDetails">salesAdditionalDetails</param>
        /// <param name="invoiceNumber">invoiceNumber</param>
        /// <returns>returns Dump Report records </returns>
        [HttpGet]
        [Authorize]
        public ActionResult Index(string type, string cmd, int? page, string txtSearch, string did, string fromDate, string toDate, string uom, string radioGroup, string includeTransfer, string salesAdditionalDetails, string invoiceNumber)
        {
            // Stays null unless cmd is given and rows are found; in every other case the view
            // receives a null model and must cope with it.
            IPagedList<Dictionary<string, object>> records = null;

            // Separate local repository, used here only to prefix the export file name with the
            // login name.
            LoginRepository repo = new LoginRepository();
            try
            {
                // Checked before any session key is read or written, so an expired session never
                // reaches the filter or cache logic.
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }

                // A non-empty type marks a fresh entry to the page. Clearing the stored
                // selections, cached rows and filter text makes the next search query the database
                // again, and MenuType records which menu opened the page.
                if (!string.IsNullOrEmpty(type))
                {
                    this.Session["SelectedValues"] = null;
                    this.Session["Data"] = null;
                    this.Session["SelectedFiltersStr"] = null;
                    this.Session["MenuType"] = type;
                }

                // Builds the UOM drop-down: a placeholder with value 0 comes first, followed by
                // one item per row from getUOMList, using its Name and Id columns.
                List<SelectListItem> items = new List<SelectListItem>();
                items.Add(new SelectListItem { Text = "Reporting UOM", Value = "0" });
                DataTable dt = dealerRepository.getUOMList();
                foreach (DataRow dr in dt.Rows)
                {
                    items.Add(new SelectListItem { Text = Convert.ToString(dr["Name"]), Value = Convert.ToString(dr["Id"]) });
                }

                // Kept in session because the POST action restores the drop-down from here instead
                // of querying the list again.
                this.Session["dealerHMUOMlist"] = items;

                this.ViewData["dealerUOMList"] = items;

                


                // Without cmd the page renders only the empty form with a null model; the report
                // and export work runs only when a command is sent.
                if (!string.IsNullOrEmpty(cmd))
                {
                    bool isTransferinclude = false;
                    bool isSalesAdditionalDetailsInclude = false;

                    
                    // The excel export returns before any paging or query work and writes only
                    // what is already cached in Session["Data"]. The response body is just the
                    // file name, which the client then passes to Download.
                    if (!string.IsNullOrEmpty(cmd) && cmd.Equals("excel"))
                    {
                       
                        var excelName = string.Empty;
                        var criteriaStr = string.Empty;
                        var title = string.Empty;
                        var periodStr = string.Empty;
                        // The name is the login name, then _Dump_Report__, then a timestamp in
                        // ddMMMyyyyhhmmss form. Download checks the login-name prefix followed by
                        // an underscore, so this leading part must stay as it is.
                        excelName = String.Format("{0}_Dump_Report__{1}.xlsx", repo.getUserLoginName(), Convert.ToString(DateTime.Now.ToString("ddMMMyyyyhhmmss")));
                        title = "Dump Report";
                        // The period line is filled only when both dates are present; if either is
                        // missing, periodStr stays empty and ExportToExcel skips that row.
                        if (!string.IsNullOrEmpty(fromDate) && !string.IsNullOrEmpty(toDate))
                        {
                            periodStr = string.Format("Period : {0} to {1}", fromDate, toDate);
                        }

                        // Ticked checkboxes post the value "on"; any other value, including null,
                        // is written as NO. The includeTransfer flag is reported under the label
                        // Include Criteria.
                        if (!string.IsNullOrEmpty(includeTransfer))
                        {
                            if (includeTransfer.Equals("on"))
                            {
                                criteriaStr += " Include Criteria : YES, ";
                            }
                            else
                            {
                                criteriaStr += " Include Criteria : NO, ";
                            }
                        }
                        else
                        {
                            criteriaStr += " Include Criteria : NO, ";
                        }

                        if (!string.IsNullOrEmpty(salesAdditionalDetails))
                        {
                            if (salesAdditionalDetails.Equals("on"))
                            {
                                criteriaStr += " Sales Additional Details : YES, ";
                            }
                            else
                            {
                                criteriaStr += " Sales Additional Details : NO, ";
                            }
                        }
                        else
                        {
                            criteriaStr += " Sales Additional Details : NO, ";
                        }
                        #region choose Sales or Purchase checkBox
                        // Radio values 1, 2 and 3 map to Sale, Purchase and Adjustment; any other
                        // value, or none, adds nothing to the criteria text.
                        if (!string.IsNullOrEmpty(radioGroup) && radioGroup.Equals("1"))
                        {
                            criteriaStr += "Dump Report Of: Sale, ";
                        }
                        else if (!string.IsNullOrEmpty(radioGroup) && radioGroup.Equals("2"))
                        {
                            criteriaStr += "Dump Report Of: Purchase, ";
                        }
                        else if (!string.IsNullOrEmpty(radioGroup) && radioGroup.Equals("3"))
                        {
                            criteriaStr += "Dump Report Of: Adjustment, ";
                        }
                        #endregion
                        
                        #region filters for Excel
                        // Appends the filter summary stored by the last fresh search, so the sheet
                        // shows which selections produced the cached rows.
                        if (this.Session["SelectedFiltersStr"] != null)
                        {
                            criteriaStr += (string)this.Session["SelectedFiltersStr"];
                        }

                        // ExportToExcel rethrows on failure, so an error there falls to this
                        // method's catch and the view is rendered instead of the file name.
                        this.ExportToExcel(excelName, title, criteriaStr, periodStr);
                        return Content(excelName);
                        #endregion
                    }


                    // Page size comes from GenClass; a missing page number defaults to the first
                    // page.
                    int pageSize = GenClass.getPageSize();
                    int pageNumber = 1;
                    pageNumber = page.HasValue ? Convert.ToInt32(page) : 1;

                    // These id strings stay empty unless stored selections exist, and a level with
                    // every box ticked is also reduced to empty further down.
                    string strHierarchyIds = string.Empty;
                    string DistrictIds = string.Empty;
                    string strDistributorIds = string.Empty;
                    string strChannelIds = string.Empty;
                    bool bIsAllHierarchySelected = false;
                    bool bIsAllDistrictSelected = false;
                    bool bisAllClaimSelected = false;

                    HeatMapRepository hmRepository = new HeatMapRepository();

                    //**********previously selcted values in session**********//
                    if (this.Session["SelectedValues"] != null)
                    {
                        checkboxRepo.strMenuType = type;
                        AllCheckModel checkModel = checkboxRepo.getCheckSessionModel();
                        // Splits the stored checkbox model into separate id strings for hierarchy,
                        // district and distributor.
                        checkboxRepo.getSelectedId(checkModel, out strHierarchyIds, out DistrictIds, out strDistributorIds);

                        // When every box of a level is ticked, that level's id string is emptied,
                        // so the query gets an empty string rather than the full list of ids.
                        checkboxRepo.checkForAllSelection(out bIsAllHierarchySelected, out bIsAllDistrictSelected, out bisAllClaimSelected);

                        if (bIsAllHierarchySelected)
                        {
                            strHierarchyIds = string.Empty;
                        }

                        if (bIsAllDistrictSelected)
                        {
                            DistrictIds = string.Empty;
                        }

                        if (bisAllClaimSelected)
                        {
                            strDistributorIds = string.Empty;
                        }


                        // A dealer chosen through the search box, with both its id and display
                        // text present, replaces the distributor ids taken from the checkboxes.
                        if (!string.IsNullOrEmpty(did) && !string.IsNullOrEmpty(txtSearch))
                        {
                            strDistributorIds = did;
                        }
                    }

                    // Data is null after a fresh entry, after a POST, or after a search that found
                    // no rows, so the database is queried. Otherwise the cached list is only
                    // re-paged with the new page number.
                    if (this.Session["Data"] == null)//New Search Request according to Selected Filters
                    {
                        // Only an exact "on" sets these flags. They are passed to getDumpReport
                        // and also stored in session for the header.
                        if (!string.IsNullOrEmpty(includeTransfer) && includeTransfer.Equals("on"))
                        {
                            isTransferinclude = true;
                        }

                        if (!string.IsNullOrEmpty(salesAdditionalDetails) && salesAdditionalDetails.Equals("on"))
                        {
                            isSalesAdditionalDetailsInclude = true;
                        }

                        string selectedBU = string.Empty;
                        string selectedFilters = string.Empty;
                        string selectedFranchise = string.Empty;
                        string selectedRegion = string.Empty;
                        string selectedDealer = string.Empty;

                        #region selected filters to send to api
                        if (this.Session["SelectedValues"] != null)
                        {
                            AllCheckModel checkModel = checkboxRepo.getCheckSessionModel();
                            // With a searched dealer, the filter text names that dealer instead of
                            // the checkbox summary. The franchise, region and dealer outputs come
                            // from getSelectedFilter in both branches.
                            if (!string.IsNullOrEmpty(did) && !string.IsNullOrEmpty(txtSearch))
                            {
                                selectedFilters += " SELECTED DEALERS : " + txtSearch;
                                checkboxRepo.getSelectedFilter(checkModel, strHierarchyIds, DistrictIds, strDistributorIds, out selectedBU, out selectedFranchise, out selectedRegion, out selectedDealer);
                            }
                            else
                            {
                                checkboxRepo.getSelectedFiltersString(checkModel, strHierarchyIds, DistrictIds, strDistributorIds, out selectedBU, out selectedFilters);
                                checkboxRepo.getSelectedFilter(checkModel, strHierarchyIds, DistrictIds, strDistributorIds, out selectedBU, out selectedFranchise, out selectedRegion, out selectedDealer);
                            }
                            // An empty summary stores null, so the export's criteria line then
                            // ends after the report type.
                            if (!string.IsNullOrEmpty(selectedFilters))
                            {
                                this.changeDescription = this.changeDescription + selectedFilters;
                                this.Session["SelectedFiltersStr"] = selectedFilters;
                            }
                            else
                            {
                                this.Session["SelectedFiltersStr"] = null;
                            }
                        }
                        else
                        {
                            this.Session["SelectedFiltersStr"] = null;
                        }
                        #endregion
                        // FOR XML PATH concatenates the user's classification ids, each quoted and
                        // followed by a comma; for example, rows A and B give "A","B", with a
                        // trailing comma. SUBSTRING starting at 0 keeps at most 1,999,999
                        // characters. Single quotes in the user id are doubled before the id is
                        // placed in the SQL text.
                        string itemClassIds = checkboxRepo.getValue("SELECT SUBSTRING((SELECT '\"' + ClassificationId + '\",' FROM UserItemClassification where UserId ='" + Convert.ToString(SessionManager.ID).Replace("'", "''") + "' FOR XML PATH('')),0,2000000)");

                        // All ids, dates, the unit, classifications, flags and the invoice number
                        // go to getDumpReport in one call. Each row comes back as a column-name to
                        // value dictionary, and its key order later becomes the sheet's column
                        // order.
                        List<Dictionary<string, object>> result = dealerRepository.getDumpReport(radioGroup, strDistributorIds, strHierarchyIds, DistrictIds, fromDate, toDate, uom, itemClassIds, isTransferinclude, isSalesAdditionalDetailsInclude, invoiceNumber);

                        //sesion for header
                        this.Session["dumpSelectedFranchise"] = selectedFranchise;
                        // Stored together with the franchise value just above, so the view can
                        // show the criteria of the cached search on later pages too.
                        this.Session["dumpSelectedRegion"] = selectedRegion;
                        this.Session["dumpSelectedDealer"] = selectedDealer;
                        this.Session["dumpSelectedUOM"] = uom;
                        this.Session["dumpSelectedFmDt"] = fromDate;
                        this.Session["dumpSelectedToDt"] = toDate;
                        this.Session["dumpSelectedSalesPurchase"] = radioGroup;
                        this.Session["dumpSelectedTransfer"] = isTransferinclude;
                        this.Session["dumpSelectedAddtional"] = isSalesAdditionalDetailsInclude;
                        this.Session["dumpSelectedInvoiceNo"] = invoiceNumber;

                        // Zero rows leaves Data null, so the next request queries again and
                        // ExportToExcel writes no file.
                        if (result != null && result.Count == 0)
                        {
                            this.ViewBag.ErrorMsg = "No records found!";

                        }
                        else
                        {
                            // ToPagedList takes a 1-based page number; for example, 45 rows with a
                            // page size of 20 give pages of 20, 20 and 5 rows.
                            records = result.ToPagedList(pageNumber, pageSize);
                            // Caching the full list lets later paging and the excel export run
                            // without another query.
                            this.Session["Data"] = result;
                        }
                    }
                    else//Result Reterived From session according to filters selected
                    {
                        // Paging requests reuse the cached rows, so changed dates or filters in
                        // the query string have no effect until the cache is cleared.
                        var dynamicObject = (List<Dictionary<string, object>>)this.Session["Data"];
                        records = dynamicObject.ToPagedList(pageNumber, pageSize);
                    }
                }


            }
            catch (Exception ex)
            {
                // Any failure is logged and shown as a message, and the view is still returned
                // with whatever records holds, possibly null.
                GenClass.WriteToLog("DumpReportController(): Index - Get() :  " + ex.Message);
                this.ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
            }
            return this.View(records);
        }


        /// <summary>
        /// ActionMethod Dump Report Post
        /// </summary>
        /// <param name="form">form</param>
        /// <param name="cmd">cmd</param>
        /// <param name="type">type</param>
        /// <param name="txtSearch">txtSearch</param>
        /// <param name="did">did</param>
        /// <param name="page">pagenumber</param>
        /// <param name="fromDate">fromDate</param>
        /// <param name="toDate">toDate</param>
        /// <param name="uom">uom</param>
        /// <param name="radioGroup">radio group</param>
        /// <param name="includeTransfer">include Transfer</param>
        /// <param name="salesAdditionalDetails">salesAdditionalDetails</param>
        /// <param name="invoiceNumber">invoiceNumber</param>
        /// <returns>returns Index view</returns>
        [HttpPost]
        public ActionResult Index(FormCollection form, string cmd, string type, string txtSearch, string did, int? page, string fromDate, string toDate, string uom, string radioGroup, string includeTransfer, string salesAdditionalDetails, string invoiceNumber)
        {
            try
            {
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }
                // Restores the drop-down from the list the GET cached, because this action does
                // not query the units.
                this.ViewData["dealerUOMList"] = this.Session["dealerHMUOMlist"];

                CheckboxRepository cr = new CheckboxRepository();
                // Replaces the stored selections with the posted form and clears the cached rows
                // and filter text, so the redirected GET runs a fresh query.
                this.Session["SelectedValues"] = cr.setFormValues(form);
                this.Session["Data"] = null;
                this.Session["SelectedFiltersStr"] = null;

                
            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("DealerController(): DumpReport - Post() :  " + ex.Message);
                this.ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
            }
            // Runs even after an exception. It redirects to the GET with type "d" and the posted
            // values as query arguments; because type is non-empty, the GET clears the selection,
            // data and filter keys again on arrival.
            return this.RedirectToAction("Index", new { type = "d", cmd, txtSearch, fromDate, toDate, did, uom, includeTransfer, salesAdditionalDetails, radioGroup, invoiceNumber });
        }

        /// <summary>
        /// ExportToExcel function... takes the report data from session and writes it into an excel file
        /// </summary>
        /// <param name="fileName">fileName</param>
        /// <param name="reportTitle">reportTitle</param>
        /// <param name="criteria">criteria</param>
        /// <param name="period">period</param>
        [NonAction]
        public void ExportToExcel(string fileName, string reportTitle, string criteria, string period)
        {
            var criteriaStr = (string)Session["Criteria"];
            Excel.Application xlApp = null;
            Excel.Workbook xlWorkBook = null;
            Excel.Worksheet xlWorkSheet = null;

            Excel.Range xlRange1 = null;
            Excel.Range xlRange2 = null;

            try
            {
                // Without cached rows nothing is written, no file is created and no audit entry is
                // made.
                if (this.Session["Data"] != null)
                {
                    this.changeDescription = "Export to Excel";
                    // The audit entry is written before the workbook is built, so it is recorded
                    // even if the export later fails.
                    userRepository.setAuditLog("Dump Report", changeDescription, null, null, null, null);
                    // Files are written to the application's ExcelFiles folder, which is the same
                    // folder Download reads from.
                    string filePath = System.IO.Path.Combine(Server.MapPath("~/ExcelFiles"), fileName);


                    var dynamicObject = (List<Dictionary<string, object>>)this.Session["Data"];
                    // Headers come from the first row's keys, so the data loop below expects every
                    // row to have the same keys in the same order.
                    List<string> columnHeadersList = new List<string>(dynamicObject.FirstOrDefault().Keys);

                    for (int i = 0; i < columnHeadersList.Count; i++)
                    {
                        // Strips the first brace-enclosed part of a header; for example, "Qty{1}"
                        // has { at index 3 and } at index 5, so three characters are removed and
                        // "Qty" remains. Only the first pair of braces is removed.
                        if (columnHeadersList[i].Contains("{") && columnHeadersList[i].Contains("}"))
                        {
                            columnHeadersList[i] = columnHeadersList[i].Remove(columnHeadersList[i].IndexOf('{'), columnHeadersList[i].IndexOf('}') - columnHeadersList[i].IndexOf('{') + 1);
                        }
                    }

                    // Starts an Excel instance. Turning DisplayAlerts off keeps prompts, such as
                    // one for overwriting an existing file, from blocking SaveAs.
                    xlApp = new Microsoft.Office.Interop.Excel.Application();
                    xlApp.DisplayAlerts = false;
                    xlWorkBook = xlApp.Workbooks.Add(System.Reflection.Missing.Value);
                    xlWorkSheet = (Excel.Worksheet)xlWorkBook.ActiveSheet;

                    // sheetrow holds the last written row. Title, criteria and period each take
                    // one row merged across all header columns, and any of them that is empty is
                    // skipped.
                    int sheetrow = 0;
                    //set name to sheet
                    if (!string.IsNullOrEmpty(reportTitle))
                    {
                        sheetrow++;
                        xlWorkSheet.Name = reportTitle;
                        xlWorkSheet.Range[xlWorkSheet.Cells[sheetrow, 1], xlWorkSheet.Cells[sheetrow, columnHeadersList.Count]].Merge(true);
                        xlWorkSheet.Cells[sheetrow, 1] = reportTitle;
                    }

                    if (!string.IsNullOrEmpty(criteria))
                    {
                        sheetrow++;
                        xlWorkSheet.Range[xlWorkSheet.Cells[sheetrow, 1], xlWorkSheet.Cells[sheetrow, columnHeadersList.Count]].Merge(true);
                        xlWorkSheet.Cells[sheetrow, 1] = criteria;
                    }

                    if (!string.IsNullOrEmpty(period))
                    {
                        sheetrow++;
                        xlWorkSheet.Range[xlWorkSheet.Cells[sheetrow, 1], xlWorkSheet.Cells[sheetrow, columnHeadersList.Count]].Merge(true);
                        xlWorkSheet.Cells[sheetrow, 1] = period;
                    }

                    // For example, with title, criteria and period on rows 1 to 3, sheetrow
                    // becomes 5 and the headers start on row 6, leaving rows 4 and 5 empty.
                    sheetrow = sheetrow + 2;





                    // Looks for two adjacent headers that share the text before their first
                    // underscore, such as "B1_KG" followed by "B1_LTR". Finding one switches to
                    // the two-row grouped header; a header without an underscore resets the
                    // comparison.
                    string tempHeaderCombId = string.Empty;
                    bool isMergeHeaderRequired = false;
                    foreach (string str in columnHeadersList)
                    {
                        if (str.Contains("_"))
                        {
                            List<string> splittedStrList = new List<string>(str.Split('_').ToList());

                            if (!string.IsNullOrEmpty(tempHeaderCombId))
                            {
                                if (tempHeaderCombId.Equals(splittedStrList[0]))
                                {
                                    isMergeHeaderRequired = true;
                                }
                                else
                                {
                                    tempHeaderCombId = string.Empty;
                                }
                            }

                            tempHeaderCombId = splittedStrList[0];
                        }
                        else
                        {
                            tempHeaderCombId = string.Empty;
                        }
                    }

                    // Maps each group prefix to its number of columns and each plain header to 0.
                    // The parallel lists hold each underscored header's second segment and its
                    // 1-based column. The header walks below rely on the dictionary enumerating in
                    // insertion order.
                    Dictionary<string, int> uom_cntDictForBranchDealers = new Dictionary<string, int>();
                    List<string> key_uomList = new List<string>();
                    List<int> key_uom_colIndexList = new List<int>();
                    int colIndexDynamic = 0;


                    if (isMergeHeaderRequired)
                    {
                        foreach (string str in columnHeadersList)
                        {
                            colIndexDynamic = colIndexDynamic + 1;
                            if (str.Contains("_"))
                            {
                                List<string> splittedStrList = new List<string>(str.Split('_').ToList());

                                string key = string.Empty;
                                string uomName = string.Empty;

                                key = splittedStrList[0];
                                uomName = splittedStrList[1];

                                // For example, headers Name, B1_KG, B1_LTR give Name→0 and B1→2,
                                // with units KG and LTR in columns 2 and 3. A plain header already
                                // present as a key makes Add throw, which ends the export through
                                // the catch block.
                                if (!uom_cntDictForBranchDealers.Keys.Contains(key))
                                {
                                    uom_cntDictForBranchDealers.Add(key, 1);
                                }
                                else
                                {
                                    uom_cntDictForBranchDealers[key] = uom_cntDictForBranchDealers[key] + 1;
                                }

                                key_uomList.Add(uomName);

                                key_uom_colIndexList.Add(colIndexDynamic);
                            }
                            else
                            {
                                uom_cntDictForBranchDealers.Add(str, 0);
                            }
                        }
                        //Merging Group HEADER(Branch / Dealer WIth Ids)
                        sheetrow = sheetrow + 1;
                        int row_colIndex = 0;
                        int row_colIndex2 = 1;
                        // Writes the group row, where each key starts in the column after the
                        // previous span. For example, Name→0 and B1→2 put Name in column 1 and B1
                        // merged and centred over columns 2 to 3.
                        foreach (KeyValuePair<string, int> keyValuePair in uom_cntDictForBranchDealers)
                        {
                            row_colIndex2 = row_colIndex + 1;
                            // This is a zero test: a plain header still takes one column, while a
                            // group advances by its column count.
                            if (keyValuePair.Value.ToString().Equals("0"))
                            {
                                row_colIndex = row_colIndex + 1;
                            }
                            else
                            {
                                row_colIndex = row_colIndex + Convert.ToInt16(keyValuePair.Value);
                            }
                            xlWorkSheet.Cells[sheetrow, row_colIndex2] = keyValuePair.Key.ToString();
                            xlWorkSheet.Range[xlWorkSheet.Cells[sheetrow, row_colIndex2], xlWorkSheet.Cells[sheetrow, row_colIndex]].Merge(true);
                            xlWorkSheet.Range[xlWorkSheet.Cells[sheetrow, row_colIndex2], xlWorkSheet.Cells[sheetrow, row_colIndex]].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            Excel.Borders border2 = xlWorkSheet.Range[xlWorkSheet.Cells[sheetrow, row_colIndex2], xlWorkSheet.Cells[sheetrow, row_colIndex]].Borders;
                            border2.LineStyle = Excel.XlLineStyle.xlContinuous;
                            border2.Weight = 2d;
                        }

                        // Second header row: each unit name goes under its own column, using the
                        // indexes recorded while counting.
                        sheetrow++;
                        row_colIndex = 0;
                        foreach (int colIndex in key_uom_colIndexList)
                        {
                            xlWorkSheet.Cells[sheetrow, colIndex] = key_uomList[row_colIndex];
                            xlWorkSheet.Cells[sheetrow, colIndex].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            Excel.Borders border2 = xlWorkSheet.Range[xlWorkSheet.Cells[sheetrow, colIndex], xlWorkSheet.Cells[sheetrow, colIndex]].Borders;
                            border2.LineStyle = Excel.XlLineStyle.xlContinuous;
                            border2.Weight = 2d;
                            row_colIndex = row_colIndex + 1;
                        }

                        // Plain headers are merged down across both header rows so they line up
                        // with the two-row groups. Group spans are skipped by their count, keeping
                        // row_colIndex2 on the right column.
                        row_colIndex = 0;
                        row_colIndex2 = 0;
                        foreach (KeyValuePair<string, int> keyValuePair in uom_cntDictForBranchDealers)
                        {
                            if (keyValuePair.Value.ToString().Equals("0"))
                            {
                                row_colIndex2 = row_colIndex2 + 1;
                                var chkMergeExcelCell = xlWorkSheet.Range[xlWorkSheet.Cells[sheetrow - 1, row_colIndex2], xlWorkSheet.Cells[sheetrow, row_colIndex2]];
                                chkMergeExcelCell.Merge(System.Reflection.Missing.Value);
                                Excel.Borders border2 = chkMergeExcelCell.Borders;
                                border2.LineStyle = Excel.XlLineStyle.xlContinuous;
                                border2.Weight = 2d;
                                chkMergeExcelCell.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            }
                            else
                            {
                                row_colIndex2 = row_colIndex2 + Convert.ToInt16(keyValuePair.Value);
                            }
                        }
                    }
                    else
                    {
                        // Single header row, used when no adjacent group was found; the headers
                        // keep their underscores here.
                        for (int i = 0; i < columnHeadersList.Count; i++)
                        {
                            if (i == 0)
                            {
                                sheetrow++;
                            }
                            xlWorkSheet.Cells[sheetrow, i + 1] = columnHeadersList[i];
                            xlWorkSheet.Cells[sheetrow, i + 1].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            Excel.Borders border = xlWorkSheet.Cells[sheetrow, i + 1].Borders;
                            border.LineStyle = Excel.XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                        }
                    }

                    //main data starts here
                    sheetrow++;
                    // All values go into one two-dimensional array that is written with a single
                    // range assignment, rather than one COM call per cell.
                    object[,] arr1 = new object[dynamicObject.Count, columnHeadersList.Count];
                    int r = 0;
                    int c = 0;
                    string stringValue = string.Empty;
                    foreach (var entry in dynamicObject)
                    {
                        c = 0;
                        // Columns follow each row's key order, so c matches the header index only
                        // when every row's keys match those of the first row.
                        foreach (KeyValuePair<string, object> item in entry)
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(item)))
                            {
                                stringValue = item.Value.ToString();
                                // Any value containing ZZZZZ is written as GRAND TOTAL, and that
                                // replaced text then fails the number test.
                                if (stringValue.Contains("ZZZZZ"))
                                {
                                    stringValue = "GRAND TOTAL";
                                }
                                // Numeric text with a dot becomes a decimal and other numeric text
                                // becomes Int64, so Excel stores numbers rather than text; for
                                // example, "12.50" becomes 12.5 and "42" becomes 42. A whole
                                // number outside the Int64 range would throw OverflowException and
                                // end the export.
                                if (commonController.IsNumber(stringValue))
                                {
                                    if (stringValue.Contains("."))
                                    {
                                        arr1[r, c] = Convert.ToDecimal(stringValue);

                                    }
                                    else
                                    {
                                        arr1[r, c] = Convert.ToInt64(stringValue);
                                    }
                                }
                                else
                                {

                                    arr1[r, c] = stringValue;
                                }
                            }
                            c++;
                        }
                        r++;
                    }
                    // The target range starts at the first data row and spans the rows times the
                    // headers; for example, sheetrow 8 with 10 rows and 5 headers gives A8:E17.
                    Excel.Range aRange1 = (Excel.Range)xlWorkSheet.Cells[sheetrow, 1];
                    Excel.Range aRange2 = (Excel.Range)xlWorkSheet.Cells[(sheetrow + dynamicObject.Count - 1), columnHeadersList.Count];
                    Excel.Range aRange = (Excel.Range)xlWorkSheet.Range[aRange1, aRange2];
                    aRange.Value = arr1;
                    aRange.EntireColumn.AutoFit();
                    // save the application 
                    xlWorkBook.SaveAs(filePath, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);

                    // exit from the application 
                    xlWorkBook.Close(System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                    // Closing the workbook and then quitting ends the Excel session; the finally
                    // block still releases the COM references afterwards.
                    xlApp.Quit();
                }
            }
            catch (Exception ex)
            {
                // On failure the workbook is closed without saving and Excel is quit, each in its
                // own guard so a second COM error cannot replace the first. The original exception
                // is then rethrown to Index.
                GenClass.WriteToLog("TransactionBankController(): " + "SExportToExcel() :  " + ex.Message);
                this.ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                if (xlWorkBook != null)
                {
                    try { xlWorkBook.Close(false, System.Reflection.Missing.Value, System.Reflection.Missing.Value); } catch (Exception) { }
                }
                if (xlApp != null)
                {
                    try { xlApp.Quit(); } catch (Exception) { }
                }
                throw;
            }
            finally
            {
                // Releases the sheet, workbook and application wrappers in that order. The forced
                // collection and finalizer wait let unreleased wrappers, such as the ranges
                // created above, be finalized as well.
                if (xlWorkSheet != null && Marshal.IsComObject(xlWorkSheet)) Marshal.ReleaseComObject(xlWorkSheet);
                if (xlWorkBook != null && Marshal.IsComObject(xlWorkBook)) Marshal.ReleaseComObject(xlWorkBook);
                if (xlApp != null && Marshal.IsComObject(xlApp)) Marshal.ReleaseComObject(xlApp);
                xlWorkSheet = null;
                xlWorkBook = null;
                xlApp = null;
                xlRange1 = null;
                xlRange2 = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// File Download ActionResult
        /// </summary>
        /// <param name="file"> File Name </param>
        /// <returns>return a type of ActionResult</returns>
        [Authorize]
        public virtual ActionResult Download(string file)
        {
            // Only the bare file name is kept, so directory parts in the argument are dropped. The
            // name must start with the caller's login name and an underscore, matching the prefix
            // Index gives to exports; otherwise 404 is returned.
            string requestedName = System.IO.Path.GetFileName(file);
            if (string.IsNullOrEmpty(requestedName) || !requestedName.StartsWith(loginRepository.getUserLoginName() + "_", StringComparison.Ordinal))
            {
                return HttpNotFound();
            }
            // The file is read from the same folder ExportToExcel writes to and sent with the xlsx
            // content type; the download name is the file argument as given.
            string fullPath = System.IO.Path.Combine(Server.MapPath("~/ExcelFiles"), System.IO.Path.GetFileName(file));
            return File(fullPath, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file);
        }

        #endregion
    }
}

/*
 * Serves an exception report page with filters, paging and Excel export. The GET Index builds the
 * customer segment list. The POST Index stores the checkbox and segment choices in session and
 * redirects to ExceptionReport with the date and search filters in the query string.
 * ExceptionReport queries the repository only while Session["Data"] is null, caches the full
 * result there, and otherwise pages or exports the cached rows. That is why the POST and a
 * non-empty type clear that entry. An export writes a workbook through Excel automation into the
 * ExcelFiles folder and returns only its file name, which Download then serves if it starts with
 * the current login name and an underscore.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using JALTELIO.Models;
using JALTELIO.Helper;
using System.Data;
using JALTELIO.Repository;
using System.Web.Mvc;
using System.Linq;
using System.Data.SqlClient;
using System.IO;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using PagedList;

namespace JALTELIO.Controllers
{
    /// <summary>
    /// MVC controller whose actions share state only through the session; the repository and helper
    /// fields are created with each controller instance.
    /// </summary>
    public class ExceptionReportController : Controller
    {
        #region
        /// <summary>
        /// Used by ExceptionReport to turn the saved checkbox selection back into id lists,
        /// select-all flags and filter captions.
        /// </summary>
        private CheckboxRepository checkboxRepo = new CheckboxRepository();
        private DealerRepository dealerRepository = new DealerRepository();
        private UploadStatusController uploadStatusController = new UploadStatusController();
        private UserRepository userRepository = new UserRepository();
        /// <summary>
        /// Only its IsNumber check is used here, to decide whether an exported cell is written as a
        /// number or as text.
        /// </summary>
        private CommonController commonController = new CommonController();
        private SSPAuditLogRepository sspRepo = new SSPAuditLogRepository();
        /// <summary>
        /// Audit text for the current request; ExceptionReport and ExportToExcel each overwrite it
        /// just before calling setAuditLog.
        /// </summary>
        string changeDescription = "";
        #endregion

        /// <summary>
        /// Entry page of the report: resets saved filters when opened from the menu and prepares
        /// the segment dropdown.
        /// </summary>
        [HttpGet]
        public ActionResult Index(int? page, string type, string t, string cmd, string transactionfromDate, string transactionToDate, string uploadfromDate, string uploadToDate, string txtSearchNew, string didNew, string customerSegmentValue, string customerSegmentId)
        {
            try
            {
                // Every action except the POST starts with this check and sends an expired session
                // to the login page before any session data is read.
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }

                // A non-empty type marks a fresh entry from the menu. Clearing the saved selection
                // and the cached rows means the next report starts unfiltered and runs a new
                // query.
                if (!string.IsNullOrEmpty(type))
                {
                    Session["SelectedAllValues"] = null;
                    Session["Data"] = null;
                    Session["AllData"] = null;

                    Session["MenuType"] = type;
                }

                System.Data.DataTable dtable = new System.Data.DataTable();
                dtable = sspRepo.GetCustomerSegment();
                List<SelectListItem> lstItem = new List<SelectListItem>();
                // The "ALL" entry with value 0 heads the list, followed by the segments in the
                // order the table returns them, with names upper-cased for display.
                lstItem.Add(new SelectListItem() { Text = "ALL", Value = "0" });
                foreach (DataRow row in dtable.Rows)
                {
                    lstItem.Add(new SelectListItem()
                    {
                        Text = Convert.ToString(row["Name"]).ToUpper(),
                        Value = Convert.ToString(row["Id"])
                    });
                }
                // Kept in session rather than ViewBag, so the list outlives this request.
                Session["CustomerSegment"] = lstItem;
            }
            catch (Exception ex)
            {
                // On failure the page still renders with the message, and
                // Session["CustomerSegment"] keeps whatever it held before.
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("ExceptionReport(): Index - " + ex.Message);
            }

            return View();
        }

        /// <summary>
        /// Saves the checkbox form and segment, then passes every filter to ExceptionReport through
        /// the query string. Setting Session["Data"] to null here is what makes ExceptionReport run
        /// a new query instead of paging the old rows.
        /// </summary>
        [HttpPost]
        public ActionResult Index(FormCollection form, int? page, string type, string cmd, string transactionfromDate, string transactionToDate, string uploadfromDate, string uploadToDate, string txtSearchNew, string didNew, string customerSegmentValue, string customerSegmentId, string CustomerSegment, string includeTransfer)
        {
            try
            {
                CheckboxRepository checkboxRepository = new CheckboxRepository();
                Session["SelectedAllValues"] = checkboxRepository.setAllFormValue(form);
                Session["Data"] = null;
                Session["Segment"] = customerSegmentValue;
                // At least one complete date pair is required. A full transaction pair passes even
                // without upload dates. A transaction pair missing its end date, with no full
                // upload pair, sends the user back to Index with errorMsg "er".
                if (string.IsNullOrEmpty(transactionfromDate) || string.IsNullOrEmpty(transactionToDate))
                {
                    if (string.IsNullOrEmpty(uploadfromDate) || string.IsNullOrEmpty(uploadToDate))
                    {
                        return RedirectToAction("Index", new { errorMsg = "er" });
                    }
                }
            }
            catch (Exception ex)
            {
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("ExceptionReport(): ExceptionReport - Post " + ex.Message);
            }
            // Reached after an exception too, so a failure while saving the form still leads on to
            // the report with the posted filters.
            return RedirectToAction("ExceptionReport", new { errorMsg = "er", transactionfromDate = transactionfromDate, transactionToDate = transactionToDate, uploadfromDate = uploadfromDate, uploadToDate = uploadToDate, txtSearchNew = txtSearchNew, didNew = didNew, customerSegmentValue = customerSegmentValue, customerSegmentId = customerSegmentId, CustomerSegment = CustomerSegment, includeTransfer = includeTransfer });
        }

        /// <summary>
        /// Works in one of three modes: export of the cached rows when cmd is "excel", a fresh
        /// query when Session["Data"] is null, or paging of the cached rows. The view gets a null
        /// model whenever an exception is caught here, including one rethrown by ExportToExcel.
        /// </summary>
        [HttpGet]
        public ActionResult ExceptionReport(string cmd, int? page, string type, string transactionfromDate, string transactionToDate, string uploadfromDate, string uploadToDate, string txtSearchNew, string didNew, string customerSegmentValue, string customerSegmentId, string CustomerSegment, string includeTransfer)
        {
            IPagedList<Dictionary<String, object>> returnList = null;

            try
            {
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }

                LoginRepository loginRepository = new LoginRepository();

                // Export happens only when cached rows exist. With cmd "excel" and no cached rows,
                // the request falls through and is handled as a normal report request.
                if (!string.IsNullOrEmpty(cmd) && cmd.Equals("excel"))
                {
                    if (Session["Data"] != null)
                    {
                        string fileName = string.Empty;
                        string reportTitle = string.Empty;
                        string criteria = string.Empty;
                        string period = string.Empty;

                        // The name starts with the login name and an underscore, which is the
                        // prefix Download requires. The timestamp is day, abbreviated month,
                        // four-digit year, then a 12-hour hour, minutes and seconds.
                        fileName = string.Format("{0}_ExceptionReport_{1}.xlsx", loginRepository.getUserLoginName(), Convert.ToString(DateTime.Now.ToString("ddMMMyyyyhhmmss")));
                        reportTitle = "Exception Report";

                        // Each period part is added only when both of its ends are set. With only
                        // the upload pair given, period starts with the comma, as ",Upload Period
                        // : a to b".
                        if (!string.IsNullOrEmpty(transactionfromDate) && !string.IsNullOrEmpty(transactionToDate))
                        {
                            period = string.Format("Transaction Period : {0} to {1}", transactionfromDate, transactionToDate);
                        }
                        if (!string.IsNullOrEmpty(uploadfromDate) && !string.IsNullOrEmpty(uploadToDate))
                        {
                            period += string.Format(",Upload Period : {0} to {1}", uploadfromDate, uploadToDate);
                        }

                        if (Session["SelectedFiltersStr"] != null)
                        {
                            criteria = (string)Session["SelectedFiltersStr"];
                        }

                        // The segment text saved by the POST is appended after whatever filter
                        // caption the last query stored in session.
                        criteria = criteria + "Segment: " + (String)Session["Segment"];

                        ExportToExcel(fileName, reportTitle, criteria, period);
                        // Returns just the file name as text; the workbook itself is fetched by a
                        // separate request to Download.
                        return Content(fileName);
                    }
                }

                int pageSize = GenClass.getPageSize();
                int pageIndex = 1;
                // A missing page number means page 1.
                pageIndex = page.HasValue ? Convert.ToInt32(page) : 1;

                string outDealerCode = string.Empty;
                string outFranchiseTmp = string.Empty;
                string outRegionTmp = string.Empty;
                string outIsSelectAll = string.Empty;
                string outMinorCode = string.Empty;
                string outMajorCode = string.Empty;

                var selectedAllChkFranchise = false;
                var selectedAllChkRegion = false;
                var selectedAllChkDealers = false;
                var selectedAllChkMajor = false;
                var selectedAllChkMinor = false;

                TransactionBankRepository _transactionRepo = new TransactionBankRepository();
                HeatMapRepository _sspRepo = new HeatMapRepository();

                // Same reset as in Index: a non-empty type drops the saved selection, so the id
                // lists below stay empty and didNew is not applied.
                if (!string.IsNullOrEmpty(type))
                {
                    Session["SelectedAllValues"] = null;
                }
                if (Session["SelectedAllValues"] != null)
                {
                    AllCheckModelDisplay objAllCheck = checkboxRepo.getCheckAllSessionModel();
                    // Fills the five id lists from the saved selection, then reads which groups
                    // were fully selected. A fully selected group has its list emptied below, so
                    // the repository receives an empty string for it rather than every id.
                    checkboxRepo.getAllSelectedIds(objAllCheck, out outFranchiseTmp, out outRegionTmp, out outDealerCode, out outMajorCode, out outMinorCode);
                    checkboxRepo.checkForSelectionNew(out selectedAllChkFranchise, out selectedAllChkRegion, out selectedAllChkDealers, out selectedAllChkMajor, out selectedAllChkMinor);
                    // The searched dealer replaces the dealer list only when both the search text
                    // and its id are present; the id "9999999999999999" is turned into an empty
                    // string.
                    if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                    {
                        if (didNew == "9999999999999999")
                        {
                            didNew = "";
                        }
                        if (selectedAllChkFranchise) { outFranchiseTmp = string.Empty; }
                        if (selectedAllChkRegion) { outRegionTmp = string.Empty; }
                        if (selectedAllChkDealers) { outDealerCode = string.Empty; }
                        // This assignment overrides the line before it, so in the search case the
                        // dealer filter is didNew whatever the select-all flag says.
                        outDealerCode = didNew;
                        if (selectedAllChkMajor) { outMajorCode = string.Empty; }
                        if (selectedAllChkMinor) { outMinorCode = string.Empty; }
                    }
                    else
                    {
                        if (selectedAllChkFranchise) { outFranchiseTmp = string.Empty; }
                        if (selectedAllChkRegion) { outRegionTmp = string.Empty; }
                        if (selectedAllChkDealers) { outDealerCode = string.Empty; }
                        if (selectedAllChkMajor) { outMajorCode = string.Empty; }
                        if (selectedAllChkMinor) { outMinorCode = string.Empty; }
                    }
                }

                // Query path, taken only when no rows are cached: on the first visit, after the
                // POST, or after a menu entry with type.
                if (Session["Data"] == null)
                {
                    string selectedFilters = string.Empty;
                    bool isSelectAll = false;

                    string franchiseStr = string.Empty;
                    string regionStr = string.Empty;
                    string dealerStr = string.Empty;
                    string majorStr = string.Empty;
                    string minorStr = string.Empty;

                    List<Dictionary<String, Object>> returnTempList;
                    if (Session["SelectedAllValues"] != null)
                    {
                        AllCheckModelDisplay objAllCheck = checkboxRepo.getCheckAllSessionModel();
                        checkboxRepo.getSelectedFilterForAll(objAllCheck, outFranchiseTmp, outRegionTmp, outDealerCode, outMajorCode, outMinorCode, out franchiseStr, out regionStr, out dealerStr, out majorStr, out minorStr);
                        // In the search case the dealer caption shows the search text instead of
                        // the selected dealer names. dealerStr is replaced by that text plus a
                        // trailing comma before it is saved to session.
                        if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                        {
                            if (!string.IsNullOrEmpty(franchiseStr))
                            {
                                selectedFilters = selectedFilters + " Franchise : " + franchiseStr;
                            }
                            if (!string.IsNullOrEmpty(regionStr))
                            {
                                selectedFilters = selectedFilters + " Region : " + regionStr;
                            }
                            if (!string.IsNullOrEmpty(txtSearchNew))
                            {
                                selectedFilters = selectedFilters + " Dealers : " + txtSearchNew;
                            }
                            dealerStr = txtSearchNew + ",";
                            if (!string.IsNullOrEmpty(majorStr))
                            {
                                // Only this branch puts ", " before the product category caption;
                                // the other branch joins every caption with a leading space.
                                selectedFilters = selectedFilters + ", Product Category : " + majorStr;
                            }
                            if (!string.IsNullOrEmpty(minorStr))
                            {
                                selectedFilters = selectedFilters + " Product Sub Category : " + minorStr;
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(franchiseStr))
                            {
                                selectedFilters = selectedFilters + " Franchise : " + franchiseStr;
                            }
                            if (!string.IsNullOrEmpty(regionStr))
                            {
                                selectedFilters = selectedFilters + " Region : " + regionStr;
                            }
                            if (!string.IsNullOrEmpty(dealerStr))
                            {
                                selectedFilters = selectedFilters + " Dealers : " + dealerStr;
                            }
                            if (!string.IsNullOrEmpty(majorStr))
                            {
                                selectedFilters = selectedFilters + " Product Category : " + majorStr;
                            }
                            if (!string.IsNullOrEmpty(minorStr))
                            {
                                selectedFilters = selectedFilters + " Product Sub Category : " + minorStr;
                            }
                        }
                    }

                    // The checkbox posts "on" when ticked, compared case-insensitively; any other
                    // value, or none, means false. The caption is added either way, as "Include
                    // Transfer : True , ".
                    if (!string.IsNullOrEmpty(includeTransfer) && includeTransfer.ToLower() == "on")
                    {
                        isSelectAll = true;
                        selectedFilters += string.Format("Include Transfer : {0} , ", isSelectAll);
                    }
                    else
                    {
                        isSelectAll = false;
                        selectedFilters += string.Format("Include Transfer : {0} , ", isSelectAll);
                    }

                    // Because the include-transfer caption is added in both cases, selectedFilters
                    // is never empty here, so both checks below take their first arm. With no
                    // checkbox filters, the audit text becomes "View ReportInclude Transfer :
                    // False , ".
                    if (!string.IsNullOrEmpty(selectedFilters))
                    {
                        changeDescription = "View Report";
                        changeDescription += selectedFilters;
                    }
                    if (!string.IsNullOrEmpty(selectedFilters))
                    {
                        Session["SelectedFiltersStr"] = selectedFilters;
                    }
                    else
                    {
                        Session["SelectedFiltersStr"] = null;
                    }
                    // The audit entry is written before the repository call, so a query that then
                    // fails is still logged as viewed.
                    userRepository.setAuditLog("Exception Report", changeDescription, null, null, null, null);

                    // Emptied select-all lists, the date strings exactly as received, the segment
                    // id and the include-transfer flag all go straight to the repository.
                    returnTempList = dealerRepository.getExceptionReport(outDealerCode, outFranchiseTmp, outRegionTmp, outMajorCode, outMinorCode, transactionfromDate, transactionToDate, uploadfromDate, uploadToDate, customerSegmentId, isSelectAll);
                    // Only the current page goes to the view. The full unpaged list is cached so
                    // later page links and the Excel export reuse it without a new query.
                    returnList = returnTempList.ToPagedList(pageIndex, pageSize);
                    Session["Data"] = returnTempList;
                    Session["ExceptionSelectedFranchise"] = franchiseStr;
                    Session["ExceptionSelectedRegion"] = regionStr;
                    Session["ExceptionSelectedDealer"] = dealerStr;
                    Session["ExceptionSelectedMajor"] = majorStr;
                    Session["ExceptionSelectedMinor"] = minorStr;

                    Session["ExceptionTransfromDate"] = transactionfromDate;
                    Session["ExceptionlTranstoDate"] = transactionToDate;
                    Session["ExceptionUploadfromDate"] = uploadfromDate;
                    Session["ExceptionlUploadtoDate"] = uploadToDate;
                    Session["includeTransfer"] = isSelectAll;

                    // Picks the InvoiceValue of the grand-total row, the row holding the value
                    // "ZZZZZ:GRANDTOTAL" in any column. If several rows match, the last one wins;
                    // if none does, the session value is an empty string.
                    if (returnTempList != null && returnTempList.Count > 0)
                    {
                        string invoiceValue = string.Empty;
                        foreach (var item in returnTempList)
                        {
                            foreach (var item1 in item.Where(m => m.Value.Equals("ZZZZZ:GRANDTOTAL")))
                            {
                                foreach (var item2 in item.Where(m => m.Key.Equals("InvoiceValue")))
                                {
                                    invoiceValue = item2.Value.ToString();
                                }
                            }
                        }
                        Session["ExceptionReportInvoiceValue"] = invoiceValue;
                    }
                    // An empty result still renders the view, with an empty page and the message.
                    if (returnTempList != null && returnTempList.Count == 0)
                    {
                        ViewBag.ErrorMsg = "No records found!";
                    }
                }
                else
                {
                    // Cached-rows path: pages the list from the last query, so filters in this
                    // request's query string have no effect until Session["Data"] is cleared.
                    returnList = ((List<Dictionary<String, Object>>)Session["Data"]).ToPagedList(pageIndex, pageSize);
                }

            }
            catch (Exception ex)
            {
                // Also catches a failure rethrown by ExportToExcel, so the view then gets a null
                // model along with the message.
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("ExceptionReport(): ExceptionReport - Get " + ex.Message);
            }
            return View(returnList);
        }

        /// <summary>
        /// Serves a workbook written by ExportToExcel; the name check ties each file to the login
        /// name that prefixes it.
        /// </summary>
        public virtual ActionResult Download(string file)
        {
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }
            LoginRepository loginRepository = new LoginRepository();
            if (string.IsNullOrEmpty(file) || !Path.GetFileName(file).StartsWith(loginRepository.getUserLoginName() + "_"))
            {
                return HttpNotFound();
            }
            var fullPath = Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(file));
            // The download name offered to the browser is the file argument as passed, not the
            // stripped name.
            return File(fullPath, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file);
        }

        /// <summary>
        /// Writes Session["Data"] to a new .xlsx through Excel automation: optional title, criteria
        /// and period rows, a legend row, one or two header rows, then all data rows as a single
        /// block. It does nothing when no rows are cached. A failure is logged, Excel is quit and
        /// the exception is rethrown to the caller.
        /// </summary>
        [NonAction]
        public void ExportToExcel(string fileName, string reportTitle, string criteria, string period)
        {
            Microsoft.Office.Interop.Excel.Application excelApp = null;
            Workbook workBook;
            Worksheet workSheet;
            Range headerRange = null;
            Range dataRange = null;

            try
            {
                if (Session["Data"] != null)
                {
                    changeDescription = "Export to Excel";
                    userRepository.setAuditLog("Exception Report", changeDescription, null, null, null, null);

                    var completePath = Path.Combine(Server.MapPath("~/ExcelFiles"), fileName);

                    // Column names and their order come from the first row. Each row's values are
                    // written in its own enumeration order, so every row needs the same keys in
                    // the same order for cells to land under the right header. An empty list has
                    // no first row, so reading Keys throws and control goes to the catch block.
                    List<Dictionary<String, Object>> dictdata = (List<Dictionary<String, Object>>)Session["Data"];
                    var uniqueKeys = new List<string>(dictdata.FirstOrDefault().Keys);

                    for (int i = 0; i < uniqueKeys.Count; i++)
                    {
                        if (uniqueKeys[i].Contains("{") && uniqueKeys[i].Contains("}"))
                        {
                            // Strips the "{...}" part, from the first '{' through the '}'. When
                            // the brace pair starts the key, e.g. "{3}Sales", this removes "{3}"
                            // and leaves "Sales".
                            uniqueKeys[i] = uniqueKeys[i].Remove(uniqueKeys[i].IndexOf('{'), uniqueKeys[i].IndexOf('}') - uniqueKeys[i].IndexOf('{') + 1);
                        }
                    }

                    // Start Excel and get Application object.
                    excelApp = new Microsoft.Office.Interop.Excel.Application();
                    // Switches off Excel prompts so that SaveAs, for instance over an existing
                    // file, does not stop and wait for an answer.
                    excelApp.DisplayAlerts = false;

                    // Add a new workbook.
                    workBook = excelApp.Workbooks.Add(Type.Missing);
                    workSheet = (Worksheet)workBook.ActiveSheet;

                    // xlrow holds the last row written. Each section increments it before writing,
                    // so the first text row lands on row 1.
                    int xlrow = 0;

                    // Each optional text row is added only when its text is non-empty and is
                    // merged from column 1 to the last data column. The legend row after them is
                    // added in every case.
                    if (!string.IsNullOrEmpty(reportTitle))
                    {
                        xlrow++;
                        workSheet.Name = reportTitle;
                        workSheet.get_Range(workSheet.Cells[xlrow, 1], workSheet.Cells[xlrow, uniqueKeys.Count]).Merge();
                        workSheet.Cells[xlrow, 1] = @reportTitle;
                    }

                    if (!string.IsNullOrEmpty(criteria))
                    {
                        xlrow++;
                        workSheet.get_Range(workSheet.Cells[xlrow, 1], workSheet.Cells[xlrow, uniqueKeys.Count]).Merge();
                        workSheet.Cells[xlrow, 1] = @criteria;
                    }
                    if (!string.IsNullOrEmpty(period))
                    {
                        xlrow++;
                        workSheet.get_Range(workSheet.Cells[xlrow, 1], workSheet.Cells[xlrow, uniqueKeys.Count]).Merge();
                        workSheet.Cells[xlrow, 1] = @period;
                    }

                    xlrow++;
                    workSheet.get_Range(workSheet.Cells[xlrow, 1], workSheet.Cells[xlrow, uniqueKeys.Count]).Merge();
                    workSheet.Cells[xlrow, 1] = "Legends: 'AAAA' - Unmapped Account";

                    string firstnum = string.Empty;
                    var samekeycheck = false;
                    // Chooses between grouped and flat headers. samekeycheck becomes true once two
                    // neighbouring keys containing '_' share the part before the first '_'.
                    // "Q1_Sales" then "Q1_Qty" sets it, while "Q1_Sales", "Dealer", "Q1_Qty" does
                    // not, because the plain key clears firstnum. Once set it is not reset.
                    foreach (var key in uniqueKeys)
                    {
                        if (key.Contains("_"))
                        {
                            var splitkeys = new List<string>(key.Split('_'));
                            if (!string.IsNullOrEmpty(firstnum))
                            {
                                if (firstnum.Equals(splitkeys[0]))
                                {
                                    samekeycheck = true;
                                }
                                else
                                {
                                    firstnum = string.Empty;
                                }
                            }

                            firstnum = splitkeys[0];
                        }
                        else
                        {
                            firstnum = string.Empty;
                        }
                    }

                    // headercountlist maps each group prefix to its number of columns and each
                    // plain key to 0, in first-seen order. colheader and colnum hold, for every
                    // underscore key, its second '_'-separated part and its 1-based column number.
                    Dictionary<string, int> headercountlist = new Dictionary<string, int>();
                    List<string> colheader = new List<string>();
                    List<int> colnum = new List<int>();
                    int count = 0;
                    if (samekeycheck == true)
                    {
                        foreach (var key in uniqueKeys)
                        {
                            count++;
                            if (key.Contains("_"))
                            {
                                var splitkeys = new List<string>(key.Split('_'));
                                string Header = string.Empty;
                                string Col = string.Empty;

                                Header = Convert.ToString(splitkeys[0]);
                                Col = Convert.ToString(splitkeys[1]);

                                if (!headercountlist.Keys.Contains(Convert.ToString(Header)))
                                {
                                    headercountlist.Add(Header, 1);
                                }
                                else
                                {
                                    headercountlist[Header] = headercountlist[Header] + 1;
                                }

                                colheader.Add(Col);
                                colnum.Add(count);
                            }
                            else
                            {
                                headercountlist.Add(@key, 0);
                            }
                        }
                        // Leaves one blank row after the legend and puts the group captions on the
                        // next row; the sub-captions go one row lower.
                        xlrow += 2;
                        int i1, i2;
                        {
                            i1 = 0;
                            {
                                i2 = 1;
                                // Walks the groups in insertion order, advancing the column cursor
                                // i1 by the group width (or by 1 for a plain column), and merges
                                // columns i2..i1 for the group caption. The caption is written
                                // into the first cell of the span before the merge.
                                foreach (var singlevalue in headercountlist)
                                {
                                    i2 = i1 + 1;
                                    if (Convert.ToString(singlevalue.Value).Equals("0"))
                                    {
                                        i1 = i1 + 1;
                                    }
                                    else
                                    {
                                        // Worked example: with Dealer (0), Q1 (2) and Q2 (2) the
                                        // cursor moves to 1, 3, 5, so the captions are merged over
                                        // columns 1–1, 2–3 and 4–5.
                                        i1 = i1 + Convert.ToInt16(singlevalue.Value);
                                    }
                                    workSheet.Cells[xlrow, i2] = Convert.ToString(singlevalue.Key);
                                    workSheet.Cells[xlrow, i2].Font.Bold = true;
                                    workSheet.get_Range(workSheet.Cells[xlrow, i2], workSheet.Cells[xlrow, i1]).Merge();
                                    workSheet.get_Range(workSheet.Cells[xlrow, i2], workSheet.Cells[xlrow, i1]).HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                                    workSheet.get_Range(workSheet.Cells[xlrow, i2], workSheet.Cells[xlrow, i1]).Borders.LineStyle = Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous;
                                    workSheet.get_Range(workSheet.Cells[xlrow, i2], workSheet.Cells[xlrow, i1]).Borders.Weight = 2d;
                                }
                                workSheet.get_Range(workSheet.Cells[xlrow, i2], workSheet.Cells[xlrow, i1]).HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                                xlrow++;
                                i1 = 0;
                                // Writes each sub-caption at the column recorded for its key, and
                                // i1 just indexes colheader in step with colnum. The group spans
                                // above match these columns only when all keys sharing a prefix
                                // sit next to each other in the first row.
                                foreach (var singlevalue in colnum)
                                {
                                    workSheet.Cells[xlrow, singlevalue] = colheader[i1];
                                    workSheet.Cells[xlrow, singlevalue].HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                                    workSheet.Cells[xlrow, singlevalue].Font.Bold = true;
                                    var borders = workSheet.get_Range(workSheet.Cells[xlrow, singlevalue], workSheet.Cells[xlrow, singlevalue]).Borders;
                                    borders.LineStyle = Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous;
                                    borders.Weight = 2d;
                                    i1 = i1 + 1;
                                }
                                i1 = 0;
                                i2 = 0;
                                // Replays the same column cursor to find each plain key's column.
                                // That column is merged across the group-caption row and the
                                // sub-caption row, so its caption spans both header rows.
                                foreach (var singlevalue in headercountlist)
                                {
                                    if (Convert.ToString(singlevalue.Value).Equals("0"))
                                    {
                                        i1 = i1 + 1;
                                        workSheet.get_Range(workSheet.Cells[xlrow - 1, i1], workSheet.Cells[xlrow, i1]).Merge();
                                        Microsoft.Office.Interop.Excel.Borders border = workSheet.get_Range(workSheet.Cells[xlrow - 1, i1], workSheet.Cells[xlrow, i1]).Borders;
                                        border.LineStyle = Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous;
                                        border.Weight = 2d;
                                        workSheet.get_Range(workSheet.Cells[xlrow - 1, i1], workSheet.Cells[xlrow, i1]).VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
                                    }
                                    else
                                    {
                                        i1 = i1 + Convert.ToInt16(singlevalue.Value);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Flat header: a single row right after the legend, holding every key with
                        // its brace part already stripped.
                        for (int k = 0; k < uniqueKeys.Count; k++)
                        {
                            if (k == 0)
                            {
                                xlrow++;
                            }
                            workSheet.Cells[xlrow, k + 1] = uniqueKeys[k];
                            workSheet.Cells[xlrow, k + 1].VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
                            Microsoft.Office.Interop.Excel.Borders borders = workSheet.get_Range(workSheet.Cells[xlrow, k + 1], workSheet.Cells[xlrow, k + 1]).Borders;
                            borders.LineStyle = Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous;
                            borders.Weight = 2d;
                        }
                    }
                    // The split is fixed at row 7, so rows 1 to 7 stay frozen while scrolling. In
                    // grouped mode with all three text rows, the headers end exactly there: title
                    // 1, criteria 2, period 3, legend 4, blank 5, groups 6, sub-captions 7.
                    workSheet.Application.ActiveWindow.SplitRow = 7;
                    workSheet.Application.ActiveWindow.FreezePanes = true;
                    // Data starts on the row after the last header row.
                    xlrow++;

                    // Builds the whole block in memory so it can be written with one Value2
                    // assignment instead of one automation call per cell.
                    object[,] rowData = new object[dictdata.Count, uniqueKeys.Count];
                    int z = 0;
                    int y = 0;
                    string val = string.Empty;
                    foreach (Dictionary<String, Object> single in dictdata)
                    {
                        y = 0;
                        // y advances for every entry, so each value keeps its column position even
                        // when it is left unset.
                        foreach (var f in single)
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(f)))
                            {
                                val = f.Value.ToString();
                                // Supervisor values are title-cased through the current culture,
                                // so "NORTH ZONE" becomes "North Zone".
                                if (f.Key.ToLower() == "supervisor" && !string.IsNullOrEmpty(val))
                                {
                                    val = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(val.ToLower());
                                }
                                // Any value containing "ZZZZZ", such as the grand-total marker
                                // that ExceptionReport looks for, is shown as "GRAND TOTAL".
                                if (val.Contains("ZZZZZ"))
                                {
                                    val = "GRAND TOTAL";
                                }
                                // Counts the dots in the value. "12.50" gives 1 and is written as
                                // a decimal; a value with more dots stays text.
                                int decimalNumber = val.Split('.').Length - 1;
                                // What counts as numeric is decided by IsNumber. Numeric text
                                // without a dot becomes Int64 and with one dot becomes decimal, so
                                // Excel stores numbers rather than text: "42" becomes 42 and
                                // "12.50" becomes 12.50.
                                if (commonController.IsNumber(val))
                                {
                                    if (val.Contains("."))
                                    {
                                        if (decimalNumber <= 1)
                                        {
                                            rowData[z, y] = Convert.ToDecimal(val);
                                        }
                                        else
                                        {
                                            rowData[z, y] = val;
                                        }
                                    }
                                    else
                                    {
                                        rowData[z, y] = Convert.ToInt64(val);
                                    }
                                }
                                else
                                {
                                    rowData[z, y] = val;
                                }

                            }
                            y++;
                        }
                        z++;
                    }
                    // The target range matches the array exactly: from the first data row at
                    // column 1 down dictdata.Count - 1 rows to the last key column. For example,
                    // 10 rows starting on row 8 fill rows 8 to 17.
                    dataRange = workSheet.Cells[xlrow, 1];
                    Range dataRange1 = workSheet.Cells[xlrow + dictdata.Count - 1, uniqueKeys.Count];

                    var range = workSheet.get_Range(dataRange, dataRange1);
                    range.Value2 = rowData;
                    // AutoFit runs after the values are written, so column widths follow the data.
                    range.EntireColumn.AutoFit();

                    // Save excel.
                    workBook.SaveAs(string.Format("{0}", completePath), Type.Missing,
                            Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange,
                            Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                    excelApp.ErrorCheckingOptions.BackgroundChecking = false;

                    excelApp.ErrorCheckingOptions.InconsistentFormula = false;

                    excelApp.ErrorCheckingOptions.NumberAsText = false;

                    // Close and Quit have to run before the references are released. If an
                    // exception skips them, the catch block quits Excel.
                    workBook.Close(Type.Missing, Type.Missing, Type.Missing);
                    excelApp.Quit();
                }
            }
            catch (Exception ex)
            {
                // After quitting, the exception is rethrown, so ExceptionReport's catch logs it
                // again and sets its own message for the view.
                GenClass.WriteToLog("ExceptionReport(): RExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                if (excelApp != null)
                {
                    excelApp.Quit();
                }
                throw ex;
            }
            finally
            {
                // Only the local references are cleared here; Excel itself was quit at the end of
                // the try or in the catch block.
                excelApp = null;
                workSheet = null;
                workBook = null;
                headerRange = null;
                dataRange = null;
            }
        }
    }
}

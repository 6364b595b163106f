/*
 * Serves a retailing report from session-held filter selections and can export it to an Excel
 * file. The GET TBank1 action clears dealer and menu state and builds a unit-of-measure list for
 * the form. The POST TBank1 action saves the posted form into session, clears Session["Data"] and
 * redirects to Retailing1. Retailing1 turns the stored selections into filter id lists, queries
 * once, caches the rows in Session["Data"] and pages them; later calls page from that cache. With
 * cmd "excel", Retailing1 calls RExportToExcel, which writes an .xlsx to ~/ExcelFiles under a
 * login-name prefix that Download then checks before serving the file.
 */
#region using 

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using System.Data.Entity;
using JALTELIO.Repository;
using JALTELIO.Models;

using System.Data.Entity.Infrastructure;
using WebMatrix.WebData;
using JALTELIO.Helper;
using System.Web.UI.WebControls;
using System.Runtime.Remoting.Contexts;
using System.Web.UI;
using System.Data.Entity.Core;
using JALTELIO.Filters;
using System.IO.Compression;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;
using System.Web;
using System.Globalization;
using System.Security.Claims;
using PagedList;
#endregion

namespace JALTELIO.Controllers
{
    public class TransactionBank1Controller : Controller
    {

        #region declaration
        /// <summary>
        /// Supplies the current login name used as the export file-name prefix in Retailing1 and as
        /// the ownership check in Download.
        /// </summary>
        LoginRepository loginRepository = new LoginRepository();
        /// <summary>
        /// Writes the audit entries for viewing the report and for each export.
        /// </summary>
        UserRepository userRepository = new UserRepository();
        /// <summary>
        /// Used only for its IsNumber check when export cells are converted to numbers.
        /// </summary>
        CommonController commonController = new CommonController();
        /// <summary>
        /// Audit text for the current request: Retailing1 builds it up step by step, and each
        /// export method overwrites it with "Export to Excel" before logging.
        /// </summary>
        private string changeDescription = string.Empty;      
        System.Drawing.Color colFromHex;

        #endregion

        #region Stock And Sales

        /// <summary>
        /// Get Transaction Bank 1 form
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult TBank1(string type, string cmd,string t, string dealerInfoCheck)
        {
            // Retailing1 lets these two dealer-info session values override its dealer id and
            // dealer name arguments, so an ordinary visit without dealerInfoCheck drops any dealer
            // chosen earlier.
            if (string.IsNullOrEmpty(dealerInfoCheck))
            {
                Session["DealerInfoDealerId"] = null;
                Session["DealerInfoDealerName"] = null;
            }
            // Any failure below is logged and shown through ViewBag.ErrorMsg, and the form view is
            // still rendered.
            try
            {
                // The expiry check runs after the dealer keys are cleared, so an expired session
                // still has them reset before the redirect.
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }

                // Choosing a menu entry (a non-empty type) discards the stored form selections and
                // the cached report rows, so the next Retailing1 call queries again instead of
                // paging old data.
                if (!string.IsNullOrEmpty(type))
                {
                    Session["SelectedAllValues"] = null;
                    Session["Data"] = null;
                    Session["MenuType"] = type;
                }

                // The repository supplies the unit-of-measure items; they are exposed both as a
                // packed string and as SelectLists.
                CheckboxRepository checkbox = new CheckboxRepository();
                List<TransactionBankModel> UOMList = new List<TransactionBankModel>();

                #region UOM dropdown
                UOMList = checkbox.GetUOM();
                string uomValue = string.Empty;

                // Packs each item as "Id:Name," in list order; for example, items (1, Kg) and (2,
                // Box) give "1:Kg,2:Box,".
                foreach (TransactionBankModel item in UOMList)
                {
                    uomValue += item.Id + ":" + item.Name + ",";
                }
                // Trims the trailing comma only when something was appended; with an empty list
                // Substring would get a length of -1 and throw.
                if (!string.IsNullOrEmpty(uomValue))
                {
                    uomValue = uomValue.Substring(0, uomValue.Length - 1);
                }

                // The same list is kept in session and in ViewBag, as the packed string and as a
                // SelectList built without value or text field names.
                Session["UOMList"] = uomValue;
                Session["UOMLists"] = new SelectList(UOMList);
                ViewBag.UOMListss = new SelectList(UOMList);
                ViewBag.UOMList = uomValue;
                #endregion

            }
            catch (Exception ex)
            {
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("TransactionBankController(): Index - " + ex.Message);
            }
            
            // The form view gets no model; it reads the ViewBag and session values set above.
            return View();
        }

        /// <summary>
        /// Post In TransactionBank 
        /// </summary>
        /// <param name="form"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult TBank1(FormCollection form, string txtSearchNew, string fromDate, string toDate,string cmd,string didNew, string txtAccountCode, string customerCode, string customerCodeValue, string includeTransfer)
        {
            try
            {

                // The posted form is saved before the expiry check, and the cached rows are
                // cleared so that the redirected Retailing1 call runs a fresh query with these
                // selections.
                CheckboxRepository checkBoxRepo = new CheckboxRepository();
                Session["SelectedAllValues"] = checkBoxRepo.setAllFormValue(form);
                Session["Data"] = null;

                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }

                // Any non-empty cmd redirects with cmd fixed to "tr"; Retailing1 treats only
                // "excel" specially, so "tr" always takes the report path. All filter values
                // travel as route values.
                if (!string.IsNullOrEmpty(cmd))
                {
                    return RedirectToAction("Retailing1",new {cmd="tr",txtSearchNew=txtSearchNew,fromDate=fromDate,toDate=toDate,didNew=didNew,customerCode=customerCode,customerCodeValue=customerCodeValue,includeTransfer=includeTransfer});
                }
            }
            catch (Exception ex)
            {
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("TransactionBankController(): Sns - Post " + ex.Message);
            }
            
            // Without cmd, the form is rendered again with no model.
            return View();
        }

        /// <summary>
        /// Export to Excel and Paging : Retailing report
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="page"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        /// 
        [HttpGet]
        public ActionResult Retailing1(string cmd, int? page, string type, string txtSearchNew, string fromDate, string toDate, string didNew,string customerCode,string customerCodeValue, string includeTransfer)
        {


            // Dealer values set in session take priority over the query-string dealer id and name;
            // TBank1 clears them unless dealerInfoCheck is passed, and a completed query here
            // clears them too.
            string sessionDealerId =(string) System.Web.HttpContext.Current.Session["DealerInfoDealerId"];
            string sessionDealerName = (string)System.Web.HttpContext.Current.Session["DealerInfoDealerName"];
            if (!string.IsNullOrEmpty(sessionDealerId))
            {
                didNew = sessionDealerId;
            }
            if (!string.IsNullOrEmpty(sessionDealerName))
            {
                txtSearchNew = sessionDealerName;
            }
            // The session check comes after the dealer values are read, but before any report
            // work.
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }

            // The export runs only when rows are cached; cmd "excel" with no cached rows falls
            // through to the normal report path.
            if (cmd == "excel" && Session["Data"] != null)
            {
                string fileName = string.Empty;

                string reportTitle = string.Empty;

                string criteria = string.Empty;

                string period = string.Empty;

                // The name starts with the login name and an underscore, which is exactly what
                // Download requires; the time part uses "hh", a 12-hour clock, so the name has no
                // AM/PM marker.
                fileName = string.Format("{0}_Retailing_Report_{1}.xlsx", loginRepository.getUserLoginName(), Convert.ToString(DateTime.Now.ToString("ddMMMyyyyhhmmss")));

                reportTitle = "Retailing Report";

                // The period line needs both dates; the query itself runs with either one.
                if (!string.IsNullOrEmpty(fromDate) && !string.IsNullOrEmpty(toDate))
                {
                    period = String.Format("Period : {0} to {1}", fromDate, toDate);
                }
                // Reuses the filter text that the last query stored, so the sheet describes the
                // selections that produced the cached rows.
                if (Session["SelectedFiltersStr"] != null)
                {
                    criteria = (string)Session["SelectedFiltersStr"];
                }
                // The workbook is written synchronously, and only the file name is returned as
                // plain content, in the form that Download accepts. Any exception from the export
                // propagates out of this action.
                RExportToExcel(fileName, reportTitle, criteria, period);
                return Content(fileName);
            }
            else
            {
                // Stays null when no date is given or the query fails, so the view can receive a
                // null model.
                var pagedList = (PagedList.IPagedList<Dictionary<string, object>>)null;

                // Either date is enough to run the query; the message at the end handles the case
                // where both are empty.
                if (!string.IsNullOrEmpty(fromDate) || !string.IsNullOrEmpty(toDate))
                {
                    try
                    {
                        int pageSize = GenClass.getPageSize();
                        int pageIndex = 1;
                        // A missing page number means page 1; the page size comes from
                        // configuration through GenClass.
                        pageIndex = page.HasValue ? Convert.ToInt32(page) : 1;

                        // One comma-style id string and one "select all" flag for each of the five
                        // filter dimensions, filled from the stored checkbox selections.
                        string jaltelioFraSelectedIds = string.Empty;
                        string jaltelioRegSelectedIds = string.Empty;
                        string jaltelioDealerSelectedIds = string.Empty;
                        string jaltelioPMajSelectedIds = string.Empty;
                        string jaltelioPMinSelectedIds = string.Empty;
                        bool jaltelioFredSelectedIdsIsAll = false;
                        bool jaltelioRegSelectedIdsIsAll = false;
                        bool jaltelioDealerSelectedIdsIsAll = false;
                        bool jaltelioPMajSelectedIdsIsAll = false;
                        bool jaltelioPMinSelectedIdsIsAll = false;

                        #region variable declaration


                        TransactionBankRepository bankRepo = new TransactionBankRepository();



                        #endregion

                        // Passing type discards the stored selections, so every id string stays
                        // empty for this request.
                        if (!string.IsNullOrEmpty(type))
                        {
                            Session["SelectedAllValues"] = null;
                        }

                        // The stored form is read back as a view model and split into
                        // per-dimension id strings and all-selected flags.
                        if (Session["SelectedAllValues"] != null)
                        {
                            CheckboxRepository checkBoxRepo = new CheckboxRepository();
                            var viewModel = checkBoxRepo.getCheckAllSessionModel();

                            checkBoxRepo.getAllSelectedIds(viewModel, out jaltelioFraSelectedIds, out jaltelioRegSelectedIds, out jaltelioDealerSelectedIds, out jaltelioPMajSelectedIds, out jaltelioPMinSelectedIds);
                            checkBoxRepo.checkForSelectionNew(out jaltelioFredSelectedIdsIsAll, out jaltelioRegSelectedIdsIsAll, out jaltelioDealerSelectedIdsIsAll, out jaltelioPMajSelectedIdsIsAll, out jaltelioPMinSelectedIdsIsAll);

                            // Dealer mode applies when both a dealer id and a dealer name are
                            // present. Each dimension whose all flag is set is sent as an empty
                            // string, and the dealer list is then replaced by didNew. For example,
                            // selected dealers "4,7" with didNew "12" query only "12".
                            if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                            {
                                if (jaltelioFredSelectedIdsIsAll)
                                {
                                    jaltelioFraSelectedIds = string.Empty;
                                }

                                if (jaltelioRegSelectedIdsIsAll)
                                {
                                    jaltelioRegSelectedIds = string.Empty;
                                }

                                if (jaltelioDealerSelectedIdsIsAll)
                                {
                                    jaltelioDealerSelectedIds = string.Empty;
                                }
                                // This assignment follows the all-flag check, so the dealer filter
                                // is always the single given dealer, whatever the flag was.
                                jaltelioDealerSelectedIds = didNew;

                                if (jaltelioPMajSelectedIdsIsAll)
                                {
                                    jaltelioPMajSelectedIds = string.Empty;
                                }

                                if (jaltelioPMinSelectedIdsIsAll)
                                {
                                    jaltelioPMinSelectedIds = string.Empty;
                                }
                            }
                            else
                            {
                                // Without a single dealer, each dimension whose all flag is set is
                                // sent as an empty string instead of its full list of ids.
                                if (jaltelioFredSelectedIdsIsAll)
                                {
                                    jaltelioFraSelectedIds = string.Empty;
                                }

                                if (jaltelioRegSelectedIdsIsAll)
                                {
                                    jaltelioRegSelectedIds = string.Empty;
                                }

                                if (jaltelioDealerSelectedIdsIsAll)
                                {
                                    jaltelioDealerSelectedIds = string.Empty;
                                }

                                if (jaltelioPMajSelectedIdsIsAll)
                                {
                                    jaltelioPMajSelectedIds = string.Empty;
                                }

                                if (jaltelioPMinSelectedIdsIsAll)
                                {
                                    jaltelioPMinSelectedIds = string.Empty;
                                }
                            }

                        }

                        // Queries only when nothing is cached; otherwise the else branch pages the
                        // cached list, so changing page never queries again.
                        if (Session["Data"] == null)
                        {
                            string jaltelioSelectedFilters = string.Empty;
                            string SelectedFra = string.Empty;
                            string SelectedReg = string.Empty;
                            string SelectedDealer = string.Empty;
                            string SelectedPmaj = string.Empty;
                            string SelectedPmin = string.Empty;


                            // The audit text starts here; the period and the filter text are
                            // appended before it is logged.
                            changeDescription = "View Report";

                            if (!string.IsNullOrEmpty(fromDate) && !string.IsNullOrEmpty(toDate))
                            {
                                changeDescription += string.Format(" Period : {0} to {1}", fromDate, toDate);
                            }

                            if (Session["SelectedAllValues"] != null)
                            {
                                CheckboxRepository checkBoxRepo = new CheckboxRepository();
                                var viewModel = checkBoxRepo.getCheckAllSessionModel();


                                // Converts the id strings into display texts for each dimension,
                                // used for the audit text, the Excel criteria line and the session
                                // keys.
                                checkBoxRepo.getSelectedFilterForAll(viewModel, jaltelioFraSelectedIds,
                                                                                                  jaltelioRegSelectedIds,
                                                                                                  jaltelioDealerSelectedIds,
                                                                                                  jaltelioPMajSelectedIds,
                                                                                                  jaltelioPMinSelectedIds, out SelectedFra, out SelectedReg, out SelectedDealer, out SelectedPmaj, out SelectedPmin);


                                // In dealer mode the dealer text is the typed dealer name rather
                                // than the looked-up names, and SelectedDealer is overwritten with
                                // it. Only in this branch does the product-category entry begin
                                // with ", ".
                                if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                                {
                                    if (!string.IsNullOrEmpty(SelectedFra))
                                    {
                                        jaltelioSelectedFilters = jaltelioSelectedFilters + " Franchise : " + SelectedFra;
                                    }

                                    if (!string.IsNullOrEmpty(SelectedReg))
                                    {
                                        jaltelioSelectedFilters = jaltelioSelectedFilters + " Region : " + SelectedReg;
                                    }

                                    if (!string.IsNullOrEmpty(txtSearchNew))
                                    {
                                        jaltelioSelectedFilters = jaltelioSelectedFilters + " Dealers : " + txtSearchNew;
                                    }

                                    SelectedDealer = txtSearchNew;

                                    if (!string.IsNullOrEmpty(SelectedPmaj))
                                    {
                                        jaltelioSelectedFilters = jaltelioSelectedFilters + ", Product Category : " + SelectedPmaj;
                                    }

                                    if (!string.IsNullOrEmpty(SelectedPmin))
                                    {
                                        jaltelioSelectedFilters = jaltelioSelectedFilters + " Product Sub Category : " + SelectedPmin;
                                    }
                                }

                                else
                                {
                                    if (!string.IsNullOrEmpty(SelectedFra))
                                    {
                                        jaltelioSelectedFilters = jaltelioSelectedFilters + " Franchise : " + SelectedFra;
                                    }

                                    if (!string.IsNullOrEmpty(SelectedReg))
                                    {
                                        jaltelioSelectedFilters = jaltelioSelectedFilters + " Region : " + SelectedReg;
                                    }

                                    if (!string.IsNullOrEmpty(SelectedDealer))
                                    {
                                        jaltelioSelectedFilters = jaltelioSelectedFilters + " Dealers : " + SelectedDealer;
                                    }

                                    if (!string.IsNullOrEmpty(SelectedPmaj))
                                    {
                                        jaltelioSelectedFilters = jaltelioSelectedFilters + " Product Category : " + SelectedPmaj;
                                    }

                                    if (!string.IsNullOrEmpty(SelectedPmin))
                                    {
                                        jaltelioSelectedFilters = jaltelioSelectedFilters + " Product Sub Category : " + SelectedPmin;
                                    }
                                }
                            }

                            // The text shows customerCodeValue, while the query uses customerCode.
                            if (!string.IsNullOrEmpty(customerCode))
                            {
                                jaltelioSelectedFilters += string.Format("JALTELIO Account Code : {0} , ", customerCodeValue);
                            }

                            bool isTransfer = false;
                            // An HTML checkbox posts "on" when ticked and nothing when unticked.
                            // Any other value counts as false. Either way the filter text gets an
                            // "Include Transfer" entry, so jaltelioSelectedFilters is never empty
                            // past this point.
                            if (!string.IsNullOrEmpty(includeTransfer) && includeTransfer.ToLower() == "on")
                            {
                                isTransfer = true;
                                jaltelioSelectedFilters += string.Format("Include Transfer : {0} , ", isTransfer);
                            }
                            else
                            {
                                isTransfer = false;
                                jaltelioSelectedFilters += string.Format("Include Transfer : {0} , ", isTransfer);
                            }

                            if (!string.IsNullOrEmpty(jaltelioSelectedFilters))
                            {
                                changeDescription += jaltelioSelectedFilters;
                            }



                            if (!string.IsNullOrEmpty(jaltelioSelectedFilters))
                            {
                                System.Web.HttpContext.Current.Session["SelectedFiltersStr"] = jaltelioSelectedFilters;
                            }
                            else
                            {
                                System.Web.HttpContext.Current.Session["SelectedFiltersStr"] = null;
                            }

                            // The audit entry is written before the query runs, so a view is
                            // logged even if the query then throws.
                            userRepository.setAuditLog("Retailing", changeDescription, null, null, null, null);

                            // A single repository call returns every row as a column-name-to-value
                            // dictionary; paging is done in memory afterwards.
                            var dataList = bankRepo.GetTransactionBankRetailing(fromDate, toDate, jaltelioFraSelectedIds,
                                                                                              jaltelioRegSelectedIds,
                                                                                              jaltelioDealerSelectedIds,
                                                                                              jaltelioPMajSelectedIds, jaltelioPMinSelectedIds, customerCode,isTransfer);
                            // The display texts, the transfer flag, the dates and the account
                            // value are stored under TBankRetail* session keys next to the cached
                            // rows.
                            System.Web.HttpContext.Current.Session["TBankRetailSelectedFranchise"] = SelectedFra;
                            System.Web.HttpContext.Current.Session["TBankRetailSelectedRegion"] = SelectedReg;
                                System.Web.HttpContext.Current.Session["TBankRetailSelectedDealer"] = SelectedDealer;

                            System.Web.HttpContext.Current.Session["TBankRetailSelectedMajor"] = SelectedPmaj;
                            System.Web.HttpContext.Current.Session["TBankRetailSelectedMinor"] = SelectedPmin;
                            System.Web.HttpContext.Current.Session["TBankRetailSelectedIstransfer"] = isTransfer;
                            // A trailing comma is added only when a value exists; for example,
                            // "A100" becomes "A100,", while empty stays empty.
                            if (!string.IsNullOrEmpty(customerCodeValue))
                            {
                                customerCodeValue += "," ;
                            }
                            System.Web.HttpContext.Current.Session["TBankRetailSelectedCustomerCode"] = customerCodeValue;
                            System.Web.HttpContext.Current.Session["TBankRetailfromDate"] = fromDate;
                            System.Web.HttpContext.Current.Session["TBankRetailtoDate"] = toDate;

                            // Only the requested page goes to the view; the full list is cached so
                            // that later pages and the Excel export reuse it without querying
                            // again.
                            pagedList = dataList.ToPagedList(pageIndex, pageSize);
                            System.Web.HttpContext.Current.Session["Data"] = dataList;

                            #region add
                                    // Once a query has run, the dealer override is cleared, so the
                                    // next Retailing1 call uses its own arguments again.
                                    System.Web.HttpContext.Current.Session["DealerInfoDealerId"] = null;
                                    System.Web.HttpContext.Current.Session["DealerInfoDealerName"] = null;
                                    if (dataList != null && dataList.Count > 0)
                                    {
                                        string invoiceValue = string.Empty;
                                        foreach (var item in dataList)
                                        {

                                            // A row is taken as the grand-total row when any of
                                            // its values equals "ZZZZZ:GRANDTOTAL"; the
                                            // Invoice Value from that row is kept. If several such
                                            // rows exist, the last one wins; if none exists, an
                                            // empty string is stored.
                                            var getGrandTotal = item.Where(m => m.Value.Equals("ZZZZZ:GRANDTOTAL"));
                                            foreach (KeyValuePair<string, object> row in getGrandTotal)
                                            {
                                                // Looks the Invoice Value up in the same row that
                                                // carried the grand-total marker, not in some other
                                                // row.
                                                var getInvoiceValue = item.Where(m => m.Key.Equals("Invoice Value"));
                                                foreach (KeyValuePair<string, object> iRow in getInvoiceValue)
                                                {
                                                    invoiceValue = iRow.Value.ToString();
                                                }
                                            }
                                        }
                                        // Set only when rows exist; with zero rows the key keeps
                                        // whatever an earlier query stored. RExportToExcel reads
                                        // it for its total line.
                                        System.Web.HttpContext.Current.Session["tBankRetailInvoiceValue"] = invoiceValue;
                                    }
                            #endregion
                            // An empty result shows a message and also clears the dealer override,
                            // as the branch above does.
                            if (dataList != null && dataList.Count == 0)
                            {
                                ViewBag.ErrorMsg = "No records found!";

                                System.Web.HttpContext.Current.Session["DealerInfoDealerId"] = null;
                                System.Web.HttpContext.Current.Session["DealerInfoDealerName"] = null;
                            }
                        }
                        else
                        {
                            // Pages the cached rows from the last query, whatever filters this
                            // request carries.
                            pagedList = ((List<Dictionary<string, object>>)Session["Data"]).ToPagedList(pageIndex, pageSize);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed query leaves pagedList null and shows the message instead.
                        ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                        GenClass.WriteToLog("TransactionBankController(): Retailing - Get " + ex.Message);
                    }
                }
                else
                {
                    // Shown when neither date is given; no query runs and the model is null.
                    ViewBag.ErrorMsg = "Please select FromDate and ToDate";
                }


                return View(pagedList);
            }
        }
        #endregion

        /// <summary>
        /// Serves a generated workbook. Only the file-name part of file is used, so folder parts
        /// are dropped: "x/jdoe_R.xlsx" is looked up as ~/ExcelFiles/jdoe_R.xlsx. The name must
        /// start with the current login name and "_", or the result is 404.
        /// </summary>
        [HttpGet]
        public virtual ActionResult Download(string file)
        {
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }
            if (!Path.GetFileName(file).StartsWith(loginRepository.getUserLoginName() + "_"))
            {
                return HttpNotFound();
            }
            string fullPath = Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(file));
            // The download name offered to the browser is the raw file argument, while the path on
            // disk uses only its file-name part.
            return File(fullPath, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file);
        }

        /// <summary>
        /// Builds a workbook from Session["Data"] with Excel interop: optional title, criteria,
        /// period and total lines, then a one-row or two-row column header, then all cached rows.
        /// It saves the workbook to ~/ExcelFiles and always releases the COM objects. Errors are
        /// logged, Excel is quit and the exception is rethrown.
        /// </summary>
        public void RExportToExcel(string fileName, string reportTitle, string criteria, string period)
        {
            Excel.Application exApp = null;
            Excel.Workbook exBook = null;
            Excel.Worksheet exSheet = null;
            Excel.Range exRange = null, obRange = null;
            // Current 1-based sheet row; it advances as each info line and header row is written,
            // so the data start row depends on how many optional lines are present.
            int index = 0;

            string xlFile = string.Empty;
            // Together with doingGroupHeading, this decides whether the header is drawn as two
            // rows with merged group captions.
            string subTotalColText = string.Empty;
            bool doingGroupHeading = false;


            try
            {
                // With no cached rows, nothing is written and no file is created.
                if (Session["Data"] != null)
                {
                    changeDescription = "Export to Excel";

                    userRepository.setAuditLog("Retailing", changeDescription, null, null, null, null);

                    // Only the file-name part is kept, so the file always lands directly in
                    // ExcelFiles.
                    xlFile = Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(fileName));

                    var dataList = (List<Dictionary<string, object>>)Session["Data"];


                    // Headers come from the first row's keys. Values are later written by walking
                    // each row's dictionary in order, so column alignment depends on every row
                    // listing its keys in the same order as the first.
                    List<string> HeaderNotReplaced = new List<string>((IEnumerable<string>)dataList.FirstOrDefault().Keys);


                    // Removes the first {...} part from a header, for example "Qty{1}_Sold"
                    // becomes "Qty_Sold". When the only '}' comes before the first '{', IndexOf
                    // returns -1 and the header is left as it is.
                    for (int i = 0; i < HeaderNotReplaced.Count; i++)
                    {
                        if (HeaderNotReplaced[i].Contains('{') && HeaderNotReplaced[i].Contains('}'))
                        {
                            int braceStart = HeaderNotReplaced[i].IndexOf('{');
                            int braceEnd = HeaderNotReplaced[i].IndexOf('}', braceStart);
                            if (braceEnd > braceStart)
                            {
                                HeaderNotReplaced[i] = HeaderNotReplaced[i].Remove(braceStart, braceEnd - braceStart + 1);
                            }
                        }

                    }


                    // Starts an Excel instance; with alerts off, saving over an existing file does
                    // not wait on a prompt.
                    exApp = new Microsoft.Office.Interop.Excel.Application();
                    exApp.DisplayAlerts = false;
                    exBook = exApp.Workbooks.Add(Type.Missing);
                    exSheet = (Excel.Worksheet)exBook.ActiveSheet;

                    index = 0;

                    string totalInvoiceValue = string.Empty;

                    // Uses the grand-total Invoice Value that Retailing1 stored in session; any
                    // non-null value, even an empty one, produces this line.
                    if (Session["tBankRetailInvoiceValue"] != null)
                    {
                        totalInvoiceValue = "Total Invoice Value(Of all the selected dealer)= "+ (string)Session["tBankRetailInvoiceValue"];
                    }

                    #region Header

                    // Each optional line takes the next row and is merged across all data columns.
                    // The title also becomes the sheet name.
                    if (!string.IsNullOrEmpty(reportTitle))
                    {
                        index = index + 1;
                        exSheet.Name = reportTitle;

                        exRange = exSheet.Range[exSheet.Cells[index,1], exSheet.Cells[index, HeaderNotReplaced.Count]];
                        exRange.Merge(Type.Missing);

                        exSheet.Cells[index, 1] = reportTitle;

                    }
                    if (!string.IsNullOrEmpty(criteria))
                    {
                        index = index + 1;

                        exRange = exSheet.Range[exSheet.Cells[index, 1], exSheet.Cells[index, HeaderNotReplaced.Count]];
                        exRange.Merge(Type.Missing);
                        exSheet.Cells[index, 1] = criteria;

                    }
                    if (!string.IsNullOrEmpty(period))
                    {
                        index = index + 1;
                        exRange = exSheet.Range[exSheet.Cells[index, 1], exSheet.Cells[index, HeaderNotReplaced.Count]];
                        exRange.Merge(Type.Missing);
                        exSheet.Cells[index, 1] = period;

                    }
                    if (!string.IsNullOrEmpty(totalInvoiceValue))
                    {
                        index = index + 1;
                        exRange = exSheet.Range[exSheet.Cells[index, 1], exSheet.Cells[index, HeaderNotReplaced.Count]];
                        exRange.Merge(Type.Missing);
                        exSheet.Cells[index, 1] = totalInvoiceValue;

                    }

                    #region Grouping

                    // The grouped header is used only when two consecutive headers containing '_'
                    // share the text before the first '_'. For example, "Sales_Qty" then
                    // "Sales_Value" sets the flag, while "Sales_Qty" then "Stock" does not. Once
                    // set, the flag stays true.
                    subTotalColText = string.Empty;
                    doingGroupHeading = false;
                    foreach (string HeadersNotReplaced in HeaderNotReplaced)
                    {
                        if (HeadersNotReplaced.Contains('_'))
                        {
                            var splitHeaderNotReplaced = new List<string>((IEnumerable<string>)HeadersNotReplaced.Split('_'));


                            if (!string.IsNullOrEmpty(subTotalColText))
                            {
                                if (subTotalColText.Equals(splitHeaderNotReplaced[0]))
                                {
                                    doingGroupHeading = true;
                                }
                                else
                                {
                                    subTotalColText = string.Empty;
                                }
                            }

                            subTotalColText = splitHeaderNotReplaced[0];

                        }
                        else
                        {
                            subTotalColText = string.Empty;
                        }
                    }

                    // headers maps each top-level caption to its number of sub-columns, with 0 for
                    // a plain column, in first-seen order. groups and colsIndex hold each
                    // sub-caption and its 1-based sheet column.
                    Dictionary<string, int> headers = new Dictionary<string, int>();
                    List<string> groups = new List<string>();
                    List<int> colsIndex = new List<int>();
                    int col = 0;


                    if (doingGroupHeading == true)
                    {

                        // Counts are kept per prefix wherever the columns appear, so the merged
                        // layout below lines up only when columns sharing a prefix are adjacent.
                        foreach (string HeadersNotReplaced in HeaderNotReplaced)
                        {
                            col++;
                            if (HeadersNotReplaced.Contains('_'))
                            {
                                var splitHeaderNotReplaced = new List<string>((IEnumerable<string>)HeadersNotReplaced.Split('_'));

                                string h1 = string.Empty;
                                string h2 = string.Empty;

                                h1 = splitHeaderNotReplaced[0];
                                // Only the first two parts are used: "A_b_c" gives group "A" and
                                // sub-caption "b", and "_c" is dropped.
                                h2 = splitHeaderNotReplaced[1];

                                if (!headers.Keys.Contains(h1))
                                {
                                    headers.Add(h1, 1);
                                }
                                else
                                {
                                    headers[h1] = headers[h1] + 1;
                                }

                                groups.Add(h2);
                                colsIndex.Add(col);

                            }
                            else
                            {
                                headers.Add(HeadersNotReplaced, 0);
                            }

                        }

                        // Skips a row, so a blank row separates the info lines from the two header
                        // rows.
                        index = index + 2;

                        int exCol_s, exCol_e;


                        exCol_s = 0;
                        exCol_e = 1;

                        // Places each top caption on its last column and merges from its first
                        // column. For {Dealer:0, Sales:2, Stock:0}, Dealer covers 1..1, Sales
                        // covers 2..3 and Stock covers 4..4.
                        foreach (KeyValuePair<string, int> dict in headers)
                        {
                            exCol_e = exCol_s + 1;

                            if (dict.Value.ToString().Equals("0"))
                            {
                                exCol_s = exCol_s + 1;
                            }
                            else
                            {
                                exCol_s = exCol_s + Convert.ToInt16(dict.Value);

                            }

                            exSheet.Cells[index, exCol_s] = dict.Key.ToString();

                            ((Excel.Range)exSheet.Cells[index, exCol_s]).Font.Bold = true;

                            exRange = exSheet.Range[exSheet.Cells[index, exCol_e], exSheet.Cells[index, exCol_s]];
                            exRange.Merge(Type.Missing);


                            exRange.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            Excel.Borders groupBorders = exRange.Borders;
                            groupBorders.LineStyle = Excel.XlLineStyle.xlContinuous;
                            groupBorders.Weight = 2d;

                        }

                        // Makes the whole top header row bold, not just the merged cells.
                        exRange = exSheet.Cells[index, exCol_s];
                        exRange.EntireRow.Font.Bold = true;

                        index = index + 1;

                        col = 0;

                        // Writes each sub-caption directly below its group, using the column
                        // recorded when the headers were split.
                        foreach (int idx in colsIndex)
                        {
                            exSheet.Cells[index, idx] = groups[col];

                            exRange = exSheet.Cells[index, idx];
                            exRange.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            exRange.Font.Bold = true;
                            exRange = exSheet.Cells[index, idx];
                            Excel.Borders Borders = exRange.Borders;
                            Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                            Borders.Weight = 2d;

                            col = col + 1;
                        }

                        exCol_e = 0;
                        exCol_s = 0;

                        // Walks the captions again with the same column arithmetic and merges each
                        // plain column across both header rows, so it spans the full two-row
                        // header.
                        foreach (KeyValuePair<string, int> row in headers)
                        {
                            if (row.Value.ToString().Equals("0"))
                            {
                                exCol_s++;

                                exRange = exSheet.Range[exSheet.Cells[index - 1, exCol_s], exSheet.Cells[index, exCol_s]];
                                exRange.Merge(Type.Missing);
                                Excel.Borders Borders = exRange.Borders;
                                Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                                Borders.Weight = 2d;
                                exRange.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            }
                            else
                            {
                                exCol_s = exCol_s + Convert.ToInt16(row.Value);
                            }
                        }
                    }
                    else
                    {
                        // Single header row: index is advanced once, at the first column, so the
                        // header sits right under the last info line with no blank row in between.
                        for (int i = 0; i < HeaderNotReplaced.Count; i++)
                        {

                            if (i == 0)
                            {
                                index = index + 1;
                            }

                            exSheet.Cells[index, i + 1] = HeaderNotReplaced[i];
                            exSheet.Cells[index, i + 1].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                            Excel.Borders Borders = ((Excel.Range)exSheet.Cells[index, i + 1]).Borders;
                            Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                            Borders.Weight = 2d;

                        }
                    }
                    #endregion


                    // The freeze row is fixed at 7. With all four info lines and a grouped header,
                    // the rows are 1–4 info, 5 blank, 6 groups and 7 sub-captions, so the freeze
                    // falls exactly below the header.
                    exSheet.Application.ActiveWindow.SplitRow = 7;
                    exSheet.Application.ActiveWindow.FreezePanes = true;


                    #endregion

                    #region Contents
                    // Data start on the row after the last header row.
                    index = index + 1;
                    // All cells are collected into one 2-D array and written with a single
                    // set_Value call instead of one interop call per cell.
                    var values = new object[dataList.Count, HeaderNotReplaced.Count];

                    int rowcount = 0;
                    int colcount = 0;
                    string valueString = string.Empty;
                    foreach (Dictionary<string, object> dicObj in dataList)
                    {
                        colcount = 0;
                        foreach (KeyValuePair<string, object> row in dicObj)
                        {


                            if (!string.IsNullOrEmpty(Convert.ToString(row)))
                            {
                                valueString = row.Value.ToString();
                                // The supervisor column is title-cased, for example "EAST TEAM"
                                // becomes "East Team".
                                if (row.Key.ToLower() == "supervisor")
                                {
                                    valueString = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(valueString.ToLower());
                                }
                                // Any value containing the marker, such as "ZZZZZ:GRANDTOTAL", is
                                // shown as "GRAND TOTAL".
                                if (valueString.Contains("ZZZZZ"))
                                {
                                    valueString = "GRAND TOTAL";
                                }

                                // Counts the dots. When IsNumber accepts a value, "12.50" (one
                                // dot) becomes a decimal, "42" becomes an Int64, and "1.2.3" (two
                                // dots) is kept as text.
                                int count = valueString.Split('.').Length - 1;


                                if (commonController.IsNumber(valueString))
                                {
                                    if (valueString.Contains("."))
                                    {
                                        if (count == 1)
                                        {
                                            values[rowcount, colcount] = Convert.ToDecimal(valueString);
                                        }
                                        else
                                        {
                                            values[rowcount, colcount] = valueString;
                                        }
                                        
                                    }
                                    else
                                    {
                                        values[rowcount, colcount] = Convert.ToInt64(valueString);
                                    }
                                }
                                else
                                {
                                    values[rowcount, colcount] = valueString;
                                }
                            }
                            colcount += 1;
                        }
                        rowcount += 1;

                    }

                    // The target range runs from the first data row over dataList.Count rows and
                    // all header columns, matching the array's dimensions.
                    exRange = (Excel.Range)exSheet.Cells[index, 1];
                    obRange = (Excel.Range)exSheet.Cells[index + dataList.Count - 1, HeaderNotReplaced.Count];
                    exRange = exSheet.get_Range(exRange, obRange);
                    exRange.set_Value(Type.Missing, values);
                    exRange.EntireColumn.AutoFit();

                    // Saves to the path built above; the same fixed name inside ExcelFiles is
                    // reused whenever the file name repeats.
                    exBook.SaveAs(String.Format("{0}", xlFile),
                              Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                              Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing,
                              Type.Missing, Type.Missing);

                    exApp.ErrorCheckingOptions.BackgroundChecking = false;
                    exApp.ErrorCheckingOptions.InconsistentFormula = false;
                    exApp.ErrorCheckingOptions.NumberAsText = false;

                    // Closes the workbook with SaveChanges true, then quits Excel before the COM
                    // references are released in the finally block.
                    exBook.Close(true, Type.Missing, Type.Missing);
                    exApp.Quit();

                    #endregion

                }


            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("TransactionBankController(): RExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                if (exApp != null)
                {
                    // Quits the Excel instance so a failed export does not keep it running; any
                    // error from Quit is ignored so the original exception is the one rethrown.
                    try { exApp.Quit(); } catch { }
                }
                throw ex;
            }
            finally
            {
                // The COM objects are released with Marshal.ReleaseComObject before the managed
                // references are cleared.
                if (obRange != null && Marshal.IsComObject(obRange)) Marshal.ReleaseComObject(obRange);
                if (exRange != null && Marshal.IsComObject(exRange)) Marshal.ReleaseComObject(exRange);
                if (exSheet != null && Marshal.IsComObject(exSheet)) Marshal.ReleaseComObject(exSheet);
                if (exBook != null && Marshal.IsComObject(exBook)) Marshal.ReleaseComObject(exBook);
                if (exApp != null && Marshal.IsComObject(exApp)) Marshal.ReleaseComObject(exApp);
                exApp = null;
                exSheet = null;
                exBook = null;
                exRange = null;
                obRange = null;
            }
        }

        /// <summary>
        /// Builds the same kind of workbook as RExportToExcel for the stock-and-sales data in
        /// Session["Data"], logged under "Stock And Sales(SNS)". It has no total invoice line,
        /// freezes at row 6, and turns any number containing a dot into a decimal.
        /// </summary>
        public void SExportToExcel(string fileName, string reportTitle, string criteria, string period)
        {
            Excel.Application exApp = null;
            Excel.Workbook exBook = null;
            Excel.Worksheet exSheet = null;
            Excel.Range exRange = null, obRange = null;
            int index = 0;

            string xlFile = string.Empty;
            string subTotalColText = string.Empty;
            bool doingGroupHeading = false;


            try
            {
                // As in RExportToExcel, nothing is produced when no rows are cached.
                if (Session["Data"] != null)
                {
                    changeDescription = "Export to Excel";

                    userRepository.setAuditLog("Stock And Sales(SNS)", changeDescription, null, null, null, null);

                    xlFile = Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(fileName));

                    var dataList = (List<Dictionary<string, object>>)Session["Data"];


                    // Column headers come from the first row's keys; every row is expected to list
                    // its keys in that same order.
                    List<string> HeaderNotReplaced = new List<string>((IEnumerable<string>)dataList.FirstOrDefault().Keys);


                    // Removes the first {...} part from each header, in the same way as
                    // RExportToExcel.
                    for (int i = 0; i < HeaderNotReplaced.Count; i++)
                    {
                        if (HeaderNotReplaced[i].Contains('{') && HeaderNotReplaced[i].Contains('}'))
                        {
                            int braceStart = HeaderNotReplaced[i].IndexOf('{');
                            int braceEnd = HeaderNotReplaced[i].IndexOf('}', braceStart);
                            if (braceEnd > braceStart)
                            {
                                HeaderNotReplaced[i] = HeaderNotReplaced[i].Remove(braceStart, braceEnd - braceStart + 1);
                            }
                        }

                    }


                    exApp = new Microsoft.Office.Interop.Excel.Application();
                    exApp.DisplayAlerts = false;
                    exBook = exApp.Workbooks.Add(Type.Missing);
                    exSheet = (Excel.Worksheet)exBook.ActiveSheet;

                    index = 0;



                    #region Header

                    // Title, criteria and period each take one merged row when present.
                    if (!string.IsNullOrEmpty(reportTitle))
                    {
                        index = index + 1;
                        exSheet.Name = reportTitle;

                        exRange = exSheet.Range[exSheet.Cells[index, 1], exSheet.Cells[index, HeaderNotReplaced.Count]];
                        exRange.Merge(Type.Missing);

                        exSheet.Cells[index, 1] = reportTitle;

                    }
                    if (!string.IsNullOrEmpty(criteria))
                    {
                        index = index + 1;

                        exRange = exSheet.Range[exSheet.Cells[index, 1], exSheet.Cells[index, HeaderNotReplaced.Count]];
                        exRange.Merge(Type.Missing);
                        exSheet.Cells[index, 1] = criteria;

                    }
                    if (!string.IsNullOrEmpty(period))
                    {
                        index = index + 1;
                        exRange = exSheet.Range[exSheet.Cells[index, 1], exSheet.Cells[index, HeaderNotReplaced.Count]];
                        exRange.Merge(Type.Missing);
                        exSheet.Cells[index, 1] = period;

                    }

                    #region Grouping

                    // The grouped header is chosen under the same rule: two consecutive '_'
                    // headers sharing a prefix.
                    subTotalColText = string.Empty;
                    doingGroupHeading = false;
                    foreach (string HeadersNotReplaced in HeaderNotReplaced)
                    {
                        if (HeadersNotReplaced.Contains('_'))
                        {
                            var splitHeaderNotReplaced = new List<string>((IEnumerable<string>)HeadersNotReplaced.Split('_'));


                            if (!string.IsNullOrEmpty(subTotalColText))
                            {
                                if (subTotalColText.Equals(splitHeaderNotReplaced[0]))
                                {
                                    doingGroupHeading = true;
                                }
                                else
                                {
                                    subTotalColText = string.Empty;
                                }
                            }

                            subTotalColText = splitHeaderNotReplaced[0];

                        }
                        else
                        {
                            subTotalColText = string.Empty;
                        }
                    }

                    Dictionary<string, int> headers = new Dictionary<string, int>();
                    List<string> groups = new List<string>();
                    List<int> colsIndex = new List<int>();
                    int col = 0;


                    if (doingGroupHeading == true)
                    {

                        foreach (string HeadersNotReplaced in HeaderNotReplaced)
                        {
                            col++;
                            if (HeadersNotReplaced.Contains('_'))
                            {
                                var splitHeaderNotReplaced = new List<string>((IEnumerable<string>)HeadersNotReplaced.Split('_'));

                                string h1 = string.Empty;
                                string h2 = string.Empty;

                                h1 = splitHeaderNotReplaced[0];
                                h2 = splitHeaderNotReplaced[1];

                                if (!headers.Keys.Contains(h1))
                                {
                                    headers.Add(h1, 1);
                                }
                                else
                                {
                                    headers[h1] = headers[h1] + 1;
                                }

                                groups.Add(h2);
                                colsIndex.Add(col);

                            }
                            else
                            {
                                headers.Add(HeadersNotReplaced, 0);
                            }

                        }

                        // Leaves one blank row before the two header rows.
                        index = index + 2;

                        int exCol_s, exCol_e;


                        exCol_s = 0;
                        exCol_e = 1;

                        // Uses the same column arithmetic as the export above: each top caption is
                        // merged from its first sub-column to its last.
                        foreach (KeyValuePair<string, int> dict in headers)
                        {
                            exCol_e = exCol_s + 1;

                            if (dict.Value.ToString().Equals("0"))
                            {
                                exCol_s = exCol_s + 1;
                            }
                            else
                            {
                                exCol_s = exCol_s + Convert.ToInt16(dict.Value);

                            }

                            exSheet.Cells[index, exCol_s] = dict.Key.ToString();

                            ((Excel.Range)exSheet.Cells[index, exCol_s]).Font.Bold = true;

                            exRange = exSheet.Range[exSheet.Cells[index, exCol_e], exSheet.Cells[index, exCol_s]];
                            exRange.Merge(Type.Missing);


                            exRange.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            Excel.Borders groupBorders = exRange.Borders;
                            groupBorders.LineStyle = Excel.XlLineStyle.xlContinuous;
                            groupBorders.Weight = 2d;

                        }

                        exRange = exSheet.Cells[index, exCol_s];
                        exRange.EntireRow.Font.Bold = true;

                        index = index + 1;

                        col = 0;

                        foreach (int idx in colsIndex)
                        {
                            exSheet.Cells[index, idx] = groups[col];

                            exRange = exSheet.Cells[index, idx];
                            exRange.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            exRange.Font.Bold = true;
                            exRange = exSheet.Cells[index, idx];
                            Excel.Borders Borders = exRange.Borders;
                            Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                            Borders.Weight = 2d;

                            col = col + 1;
                        }

                        exCol_e = 0;
                        exCol_s = 0;

                        // Plain columns are merged vertically across both header rows.
                        foreach (KeyValuePair<string, int> row in headers)
                        {
                            if (row.Value.ToString().Equals("0"))
                            {
                                exCol_s++;

                                exRange = exSheet.Range[exSheet.Cells[index - 1, exCol_s], exSheet.Cells[index, exCol_s]];
                                exRange.Merge(Type.Missing);
                                Excel.Borders Borders = exRange.Borders;
                                Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                                Borders.Weight = 2d;
                                exRange.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            }
                            else
                            {
                                exCol_s = exCol_s + Convert.ToInt16(row.Value);
                            }
                        }
                    }
                    else
                    {
                        // Without grouping, headers go on the single row right after the last info
                        // line.
                        for (int i = 0; i < HeaderNotReplaced.Count; i++)
                        {

                            if (i == 0)
                            {
                                index = index + 1;
                            }

                            exSheet.Cells[index, i + 1] = HeaderNotReplaced[i];
                            exSheet.Cells[index, i + 1].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                            Excel.Borders Borders = ((Excel.Range)exSheet.Cells[index, i + 1]).Borders;
                            Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                            Borders.Weight = 2d;

                        }
                    }
                    #endregion


                    // The freeze row is fixed at 6. With all three info lines and a grouped
                    // header, the rows are 1–3 info, 4 blank, 5 groups and 6 sub-captions.
                    exSheet.Application.ActiveWindow.SplitRow = 6;
                    exSheet.Application.ActiveWindow.FreezePanes = true;


                    #endregion

                    #region Contents
                    // Values are gathered into one array and written to the sheet in a single
                    // call.
                    index = index + 1;
                    var values = new object[dataList.Count, HeaderNotReplaced.Count];

                    int rowcount = 0;
                    int colcount = 0;
                    string valueString = string.Empty;
                    foreach (Dictionary<string, object> dicObj in dataList)
                    {
                        colcount = 0;
                        foreach (KeyValuePair<string, object> row in dicObj)
                        {


                            if (!string.IsNullOrEmpty(Convert.ToString(row)))
                            {
                                valueString = row.Value.ToString();
                                if (row.Key.ToLower() == "supervisor")
                                {
                                    valueString = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(valueString.ToLower());
                                }
                                if (valueString.Contains("ZZZZZ"))
                                {
                                    valueString = "GRAND TOTAL";
                                }


                                // When IsNumber accepts a value, any value containing a dot goes
                                // to Convert.ToDecimal; with no dot it becomes an Int64.
                                if (commonController.IsNumber(valueString))
                                {
                                    if (valueString.Contains("."))
                                    {
                                        values[rowcount, colcount] = Convert.ToDecimal(valueString);
                                    }
                                    else
                                    {
                                        values[rowcount, colcount] = Convert.ToInt64(valueString);
                                    }
                                }
                                else
                                {
                                    values[rowcount, colcount] = valueString;
                                }
                            }
                            colcount += 1;
                        }
                        rowcount += 1;

                    }

                    // The range covers dataList.Count rows from the first data row across all
                    // header columns.
                    exRange = (Excel.Range)exSheet.Cells[index, 1];
                    obRange = (Excel.Range)exSheet.Cells[index + dataList.Count - 1, HeaderNotReplaced.Count];
                    exRange = exSheet.get_Range(exRange, obRange);
                    exRange.set_Value(Type.Missing, values);
                    exRange.EntireColumn.AutoFit();

                    exBook.SaveAs(String.Format("{0}", xlFile),
                              Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                              Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing,
                              Type.Missing, Type.Missing);

                    // Closes with SaveChanges left as Type.Missing, after SaveAs has already
                    // written the file.
                    exBook.Close(Type.Missing, Type.Missing, Type.Missing);
                    exApp.Quit();

                    #endregion

                }


            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("TransactionBankController(): SExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                // Rethrown after logging, so the caller sees the failure.
                throw ex;
            }
            finally
            {
                exApp = null;
                exSheet = null;
                exBook = null;
                exRange = null;
                obRange = null;
            }
        }
        /// <summary>
        /// Returns a file from ~/ExcelFiles. The path is resolved to a full path and must fall
        /// inside the folder, or the result is a 404 HttpException. fileName is only the name
        /// offered for download.
        /// </summary>
        public FilePathResult GetFileFromDisk(string fileName, string path)
        {
            try
            {
                string baseFolder = Path.GetFullPath(Server.MapPath("~/ExcelFiles"));
                // A null path is treated as empty. GetFullPath resolves ".." parts, so
                // "..\web.config" resolves outside the folder and is rejected.
                string fullPath = Path.GetFullPath(Path.Combine(baseFolder, path ?? string.Empty));
                // The separator is appended so that a sibling such as "ExcelFiles2\a.xlsx" fails
                // the prefix test. The folder itself, which has no trailing separator, also fails.
                string basePrefix = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFolder : baseFolder + Path.DirectorySeparatorChar;
                if (!fullPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    throw new HttpException(404, "File not found");
                }
                return File(fullPath, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", fileName);

            }
            catch (Exception ex)
            {
                // Rethrows, so the 404 HttpException above reaches the caller.
                throw ex;
            }
        }

    }

}

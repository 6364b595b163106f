/*
 * Builds a purchase-and-sales report and exports it to Excel, with session state as the link
 * between requests. The index actions fill the session with the unit-of-measure list and colour
 * bands, and the POST saves the checkbox selections and redirects to PurchaseAndSale with a
 * command. PurchaseAndSale turns those selections into repository filters and a readable filter
 * string, queries once per search, and caches the rows in Session["Data"] and Session["AllData"]
 * for paging and colour filtering. With cmd "excel" it calls PnSExportToExcel, which drives Excel
 * through COM to save a formatted workbook under ~/ExcelFiles, and Download later streams that
 * file back by name.
 */
using Excel = Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.Mvc;
using JALTELIO.Repository;
using System.Web.WebPages;
using System.Text.RegularExpressions;
using JALTELIO.Models;
using System.Globalization;
using PagedList;


namespace JALTELIO.Controllers
{
    /// <summary>
    /// Authorize turns away unauthenticated requests before any action runs. Each action still
    /// checks GenClass.isSessionExpire, because the actions read and write many session keys and
    /// need a live session.
    /// </summary>
    [Authorize]
    public class PurchaseAndSalesController : Controller
    {
        #region "Global Declaration"

        //Repository Creation
        private UserRepository userRepository = new UserRepository();
        /// <summary>
        /// Provides the login name that starts each exported workbook's file name, so exports from
        /// different users get different names in the shared folder.
        /// </summary>
        private LoginRepository loginRepository = new LoginRepository();
        /// <summary>
        /// Used as a helper object: IsNumber decides how export cells are typed, and
        /// ColumnIndexToColumnLetter builds the column letters used in range addresses during
        /// export.
        /// </summary>
        private CommonController commonController = new CommonController();
        /// <summary>
        /// Audit text built up inside an action and passed to setAuditLog. MVC creates a new
        /// controller for each request, so the value never carries over from an earlier request.
        /// </summary>
        private string changeDescription = "";
        #endregion
        
        #region  "Transaction Bank - Pharma Index"
        /// <summary>
        /// Holds the colour parsed for the legend row being written in the export; it is set and
        /// read within the same loop step.
        /// </summary>
        private Color colFromHex;
        /// <summary>
        /// Prepares the landing page. It resets the selections when the page is opened from the
        /// menu, then loads the unit-of-measure list and colour bands into session for the view.
        /// Any exception is caught and the view is still returned.
        /// </summary>
        [HttpGet]
        public ActionResult Index(int? page, string type, string t, string txtSearchNew, string fromDate, string toDate, string cmd, string didNew)
        {
            // Accumulators for the colour-band string: bkt collects the first part of each entry,
            // bkt1 the second, fm the third, and colnm the "first:second" pairs.
            string bkt = "";
            string bkt1 = "";
            string fm = "";
            string fc = "";
            string colcd = "";
            string colnm = "";
            try
            {

                // Runs before any session key is read or written, because an expired session would
                // leave these values meaningless.
                if (Helper.GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }
                

                // A non-empty type marks a fresh entry from the menu, so earlier checkbox
                // selections and both cached row lists are dropped, and the menu type is
                // remembered.
                if (!string.IsNullOrEmpty(type))
                {

                    Session["SelectedAllValues"] = null;
                    Session["Data"] = null;
                    Session["AllData"] = null;

                    Session["MenuType"] = type;
                }


                CheckboxRepository checkboxRepository = new CheckboxRepository();
                List<TransactionBankModel> loUOM = new List<TransactionBankModel>();
                // Each returned model supplies an Id and a Name, which are joined into one string
                // for the view.
                loUOM = checkboxRepository.GetUOM();
                string strUOM = "";
                foreach (TransactionBankModel lotmodel in loUOM)
                {
                    // Builds "Id:Name," for each unit. For example, Ids 1 and 2 named Kg and Ltr
                    // give "1:Kg,2:Ltr," before trimming.
                    strUOM = strUOM + lotmodel.Id + ":" + lotmodel.Name + ",";
                }

                // The check skips the trim when there are no units; calling Substring on an empty
                // string with length -1 would throw.
                if (!string.IsNullOrEmpty(strUOM))
                {
                    strUOM = strUOM.Substring(0, strUOM.Length - 1);
                }

                Session["UOMList"] = strUOM;
                // Cleared just before the check below, so the colour bands are read again from the
                // repository on every visit rather than kept from a previous one.
                Session["TransactionBankDashboardRange"] = null;

                if (Session["TransactionBankDashboardRange"] == null)
                {
                    Dictionary<string, object> strdic = new Dictionary<string, object>();
                    TransactionBankRepository repo = new TransactionBankRepository();

                    // The colour string holds entries separated by '|', and each entry has at
                    // least three ':'-separated parts. Index 0 is a range rule, index 1 a name and
                    // index 2 a colour value.
                    string colorcodes = repo.GetTBankColourcodes();
                    if (!string.IsNullOrEmpty(colorcodes))
                    {
                        string[] ccod = colorcodes.Split('|');
                        foreach (string color in ccod)
                        {
                            // For example, an entry "<1:Red:#FF0000" puts "<1" into the range
                            // list, "#FF0000" into the colour list, "Red" into the name list, and
                            // "<1:Red" into the pairs list.
                            string[] colorindex = color.Split(':');
                            colcd = colorindex[0];
                            fc = colorindex[1];
                            bkt = bkt + colorindex[0] + ",";
                            fm = fm + colorindex[2] + ",";
                            bkt1 = bkt1 + colorindex[1] + ",";
                            colnm = colnm + colcd + ":" + fc + ",";
                        }
                        // Only the pairs list loses its trailing comma here. The range, colour and
                        // name lists keep it, so splitting them on ',' later yields one extra
                        // empty entry at the end.
                        if (!string.IsNullOrEmpty(colnm))
                        {
                            colnm = colnm.Substring(0, colnm.Length - 1);
                        }

                        // These four keys are parallel lists: entry i of the range, colour and
                        // name lists describes the same band. The export later reads them back by
                        // position.
                        Session["TransactionBankDashboardRange"] = bkt;
                        Session["TransactionBankDashboardColours"] = fm;
                        Session["TransactionBankDashboardColourNames"] = bkt1;
                        Session["TransactionBankColour"] = colnm;

                    }


                }
            }
            catch (Exception ex)
            {

            }
            return View();


        }


        /// <summary>
        /// Receives the filter form. It stores every posted value as the current selection, clears
        /// the cached rows, and for the search and colour commands redirects to PurchaseAndSale
        /// with all filter values in the query string.
        /// </summary>
        [HttpPost]
        public ActionResult Index(FormCollection form, int? page, string type, string txtSearchNew, string fromDate, string toDate, string cmd, string didNew = null, string itemValue = null, string itemId = null, string hiddenUOM = null, string hiddenUOMValue = null, string colourValue = null, string hiddenColourValue= null)
        {
           

            CheckboxRepository checkboxRepository = new CheckboxRepository();
            // Stored before the session check, so the selection is kept even when the user is then
            // sent to log in.
            Session["SelectedAllValues"] = checkboxRepository.setAllFormValue(form);
            // Clearing the cached rows forces the following PurchaseAndSale GET to query the
            // repository again instead of paging old results.
            Session["Data"] = null;

            if (Helper.GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }

            if (!string.IsNullOrEmpty(cmd))
            {
                // "tps" runs a search and "btnGoColours" filters the last result by colour band.
                // Either way the redirect turns the POST into a GET, so paging links and refreshes
                // repeat the GET instead of resubmitting the form.
                if (cmd.Equals("tps") || cmd.Equals("btnGoColours"))
                {
                    return RedirectToAction("PurchaseAndSale", new { cmd = cmd, region = "a", txtSearchNew = txtSearchNew, fromDate = fromDate, toDate = toDate, didNew = didNew, itemId = itemId, hiddenUOM = hiddenUOM, itemValue = itemValue, hiddenUOMValue = hiddenUOMValue, colourValue = colourValue, hiddenColourValue = hiddenColourValue });
                }
            }
            // Any other command, or none, simply shows the index view again with the selection now
            // held in session.
            return View();
        }

        /// <summary>
        /// Shows the report page or, with cmd "excel", saves a workbook and returns its file name.
        /// A search needs at least one date. The rows are fetched once and cached in session, and
        /// later pages or colour filters are built from that cache.
        /// </summary>
        [HttpGet]
        public ActionResult PurchaseAndSale(string cmd, int? page, string type, string txtSearchNew, string fromDate, string toDate, string didNew, string txtItem, string itemValue, string itemId, string hiddenUOM, string hiddenUOMValue, string colourValue = null, string hiddenColourValue = null)
        {
            string colc = "";
            string colcd = "";
            string selr = "";
            string fc = "";

            string colcods = "";
            string selc = "";

            if (Helper.GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }

            // Export only happens when a result is already cached. Otherwise the request falls
            // through and renders the page as a normal GET.
            if (!string.IsNullOrEmpty(cmd) && cmd == "excel")
            {
                if (Session["Data"] != null)
                {
                    String constorer = string.Empty;
                    String sheetName = string.Empty;
                    String criteria = string.Empty;
                    String period = string.Empty;
                    string from_date = string.Empty;
                    string to_date = string.Empty;

                    // The file name is "<login>_PurchaseAndSalesIndex_<ddMMMyyyyhhmmss>.xlsx",
                    // which gives a different name for each user and each second.
                    constorer = string.Format("{0}_PurchaseAndSalesIndex_{1}.xlsx", loginRepository.getUserLoginName(), Convert.ToString(DateTime.Now.ToString("ddMMMyyyyhhmmss")));
                    sheetName = "Purchase & Sales Index";
                    // The period line is only added when both dates are present; a single date
                    // leaves it empty, and the export then skips that row.
                    if (!string.IsNullOrEmpty(fromDate) && !string.IsNullOrEmpty(toDate))
                    {
                        period = string.Format("Period : {0} to {1}", fromDate, toDate);
                    }

                    // The filter text saved by the last search becomes the criteria row at the top
                    // of the sheet.
                    if (Session["SelectedFiltersStr"] != null)
                    {
                        criteria = (string)Session["SelectedFiltersStr"];
                    }


                    PnSExportToExcel(constorer, sheetName, criteria, period);


                    // Returns only the file name as plain content. It is the same name Download
                    // resolves under ~/ExcelFiles.
                    return Content(constorer);
                }
            }

            List<Dictionary<string, object>> loTransaction;
            IPagedList<Dictionary<string, object>> list = null;

            // A search runs when either date is given; with neither, only the prompt message is
            // shown and the model is null.
            if (!string.IsNullOrEmpty(fromDate) || !string.IsNullOrEmpty(toDate))
            {
                try
                {
                    int pageSize = Helper.GenClass.getPageSize();
                    // Each page shows one row fewer than the configured size. For example, a
                    // configured size of 20 gives 19 rows per page.
                    pageSize = pageSize - 1;
                    int pageIndex = 1;
                    // A missing page number means page 1.
                    pageIndex = page.HasValue ? Convert.ToInt32(page) : 1;

                    string superStockist = string.Empty;
                    string regionStr = string.Empty;
                    string superstockistName = string.Empty;
                    string dealerCode = string.Empty;
                    string itemsid = string.Empty;
                    bool blAll = false;
                    bool blAllSuperStockist = false;
                    bool blAllSS = false;
                    bool blAlldc = false;                    
                    bool blAllItems = false;

                    TransactionBankRepository transactionBankRepository = new TransactionBankRepository();


                    // As in Index, a menu entry (non-empty type) drops the stored selection, so
                    // the query below runs with empty filter strings.
                    if (!string.IsNullOrEmpty(type))
                    {
                        Session["SelectedAllValues"] = null;
                    }

                    // Only when a selection exists are the id lists read from it. Without one,
                    // every filter string stays empty.
                    if (Session["SelectedAllValues"] != null)
                    {
                        CheckboxRepository CheckboxRepository = new CheckboxRepository();
                        AllCheckModelDisplay modelItem = CheckboxRepository.getCheckAllSessionModel();
                        // Fills the region, franchise-name, dealer, item and super-stockist id
                        // strings from the stored checkbox model.
                        CheckboxRepository.getAllSelectedIds(modelItem, out regionStr, out superstockistName, out dealerCode, out itemsid, out superStockist);

                        // Each flag reports whether "all" was chosen for a filter. A filter set to
                        // all is passed as an empty string, so the repository is not restricted on
                        // it.
                        CheckboxRepository.checkForSelectionNew(out blAll, out blAllSS, out blAlldc, out blAllItems, out blAllSuperStockist);

                        // When a dealer was picked through the search box (id and text both
                        // present), that dealer replaces the checkbox dealer selection.
                        if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                        {
                            // This exact id value is replaced by an empty string, so dealerCode
                            // below ends up empty.
                            if (didNew == "9999999999999999")
                            {
                                didNew = "";
                            }

                            if (blAll)
                            {
                                regionStr = string.Empty;
                            }
                            if (blAllSS)
                            {
                                superstockistName = string.Empty;
                            }
                            if (blAlldc)
                            {
                                dealerCode = string.Empty;
                            }

                            // Assigned after the "all dealers" check, so in this branch the dealer
                            // filter always comes from didNew.
                            dealerCode = didNew;

                            if (blAllItems)
                            {
                                itemsid = string.Empty;
                            }

                            if (blAllSuperStockist)
                            {
                                superStockist = string.Empty;
                            }
                        }
                        else
                        {
                            if (blAll)
                            {
                                regionStr = string.Empty;
                            }
                            if (blAllSS)
                            {
                                superstockistName = string.Empty;
                            }
                            if (blAlldc)
                            {
                                dealerCode = string.Empty;
                            }
                            if (blAllItems)
                            {
                                itemsid = string.Empty;
                            }

                            if (blAllSuperStockist)
                            {
                                superStockist = string.Empty;
                            }
                        }


                    }

                    // A null cache means a new search or colour filter is needed. A cached list is
                    // paged directly in the else branch below, without calling the repository.
                    if (Session["Data"] == null)
                    {
                        string selectedFilters = string.Empty;
                        string superStockistName = string.Empty;
                        string regionName = string.Empty;
                        string dealerName = string.Empty;
                        string dealerCodeStr = string.Empty;
                        string itemcode = string.Empty;
                        string itemdesc = string.Empty;
                        string uomStr = string.Empty; 

                        Session["UploadDashboardRangeColor"] = null;
                        // Cleared just before the check so the colour bands are reloaded for every
                        // new search, with the same entry format as in Index.
                        Session["TransactionBankDashboardRange"] = null;

                        if (Session["TransactionBankDashboardRange"] == null)
                        {
                            Dictionary<string, object> strdic = new Dictionary<string, object>();

                            string colorcodes = transactionBankRepository.GetTBankColourcodes();
                            if (!string.IsNullOrEmpty(colorcodes))
                            {
                                string[] ccod = colorcodes.Split('|');
                                foreach (string color in ccod)
                                {
                                    // Same split as in Index, for example "<1:Red:#FF0000" gives
                                    // "<1", "Red" and "#FF0000". Here all four lists are trimmed
                                    // of their trailing comma, so splitting them later gives no
                                    // empty entry.
                                    string[] colorindex = color.Split(':');
                                    colcd = colorindex[0];
                                    fc = colorindex[1];
                                    colc = colc + colorindex[0] + ",";
                                    selr = selr + colorindex[2] + ",";
                                    selc = selc + colorindex[1] + ",";
                                    colcods = colcods + colcd + ":" + fc + ",";
                                }
                                if (!string.IsNullOrEmpty(colc))
                                {
                                    colc = colc.Substring(0, colc.Length - 1);
                                }
                                if (!string.IsNullOrEmpty(selr))
                                {
                                    selr = selr.Substring(0, selr.Length - 1);
                                }
                                if (!string.IsNullOrEmpty(colcods))
                                {
                                    colcods = colcods.Substring(0, colcods.Length - 1);
                                }
                                if (!string.IsNullOrEmpty(selc))
                                {
                                    selc = selc.Substring(0, selc.Length - 1);
                                }

                                // Overwrites the band lists left by Index with the trimmed
                                // versions, so the export reads lists whose entries line up by
                                // position.
                                Session["TransactionBankDashboardRange"] = colc;
                                Session["TransactionBankDashboardColours"] = selr;
                                Session["TransactionBankDashboardColourNames"] = selc;
                                Session["TransactionBankColour"] = colcods;

                            }


                        }

                        // The colour command filters the full result of the last search (AllData)
                        // instead of querying again.
                        if (cmd == "btnGoColours")
                        {
                            var loData = (List<Dictionary<string, object>>)Session["AllData"];
                            List<string> strdrm = new List<string>();
                            List<string> strcol = new List<string>();
                            strdrm = selr.Split(',').ToList();
                            strcol = selc.Split(',').ToList();                         

                            var loDatas0 = new List<Dictionary<string, object>>();
                            foreach (var item in loData)
                            {
                                // Only the column whose key contains this text (in lower case) is
                                // examined, and null values are skipped.
                                foreach (var l in item.Where(m => m.Key.ToLower().Contains("12 months purchase index avg purchase/ avg sales") && m.Value != null))
                                {
                                    var objValue = l.Value.ToString();
                                    if (l.Key.ToLower().Contains("12 months purchase index avg purchase/ avg sales") && objValue.Contains("_"))
                                    {
                                        // Values in this column look like "band_value". For
                                        // example, "Red_1.25" has the prefix "Red", which matches
                                        // a colourValue of "red" because both sides are
                                        // lower-cased.
                                        var dataString = objValue.Substring(0 , objValue.IndexOf("_"));
                                        var ktharr1 = objValue.Substring(objValue.IndexOf("_") + 1);
                                        if (dataString.ToLower() == colourValue.ToLower())
                                        {
                                            loDatas0.Add(item);
                                        }
                                    }

                                }




                            }                                              
                                            




                            // An empty full result shows the no-records message.
                            if (loData != null && loData.Count == 0)
                            {
                                ViewBag.ErrorMsg = "No records found!";
                            }

                            // If no row matches the chosen band, the whole unfiltered result is
                            // shown and cached instead of an empty page.
                            if (loDatas0 != null && loDatas0.Count == 0)
                            {
                                list = loData.ToPagedList(pageIndex, pageSize);
                                Session["Data"] = loData;
                            }
                            else
                            {
                                list = loDatas0.ToPagedList(pageIndex, pageSize);
                                // The filtered rows become Session["Data"], so paging and export
                                // work on them, while AllData still holds the full result for the
                                // next colour choice.
                                Session["Data"] = loDatas0;
                            }
                        }
                        else
                        {
                            // A normal search: builds the audit text and the readable filter
                            // string, then queries the repository.
                            changeDescription = "View Report";
                            if (!string.IsNullOrEmpty(fromDate) && !string.IsNullOrEmpty(toDate))
                            {
                                changeDescription += string.Format(" Period : {0} to {1}", fromDate, toDate);
                            }
                            if (Session["SelectedAllValues"] != null)
                            {
                                CheckboxRepository CheckboxRepository = new CheckboxRepository();
                                AllCheckModelDisplay modelItem = CheckboxRepository.getCheckAllSessionModel();
                                // Turns the selected ids into display names for franchise, region,
                                // dealer and the two item levels, using the "all" choices worked
                                // out above.
                                CheckboxRepository.getSelectedFilterForAll(modelItem, regionStr, superstockistName, dealerCode, itemsid, superStockist, out superStockistName, out regionName, out dealerName, out itemcode, out itemdesc);

                                // In the dealer-search branch, the dealer label comes from the
                                // search text rather than from the checkbox names.
                                if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                                {
                                    if (!string.IsNullOrEmpty(superStockistName))
                                    {
                                        // Labels are joined with leading spaces, for example "
                                        // Franchise : A Region : B Dealers : C".
                                        selectedFilters += " Franchise : " + superStockistName;
                                    }
                                    if (!string.IsNullOrEmpty(regionName))
                                    {
                                        selectedFilters += " Region : " + regionName;
                                    }
                                    if (!string.IsNullOrEmpty(txtSearchNew))
                                    {
                                        selectedFilters += " Dealers : " + txtSearchNew;
                                    }
                                    // The search text, with a trailing comma, becomes the dealer
                                    // name stored below for filter retention.
                                    dealerName = txtSearchNew + ",";
                                    if (!string.IsNullOrEmpty(itemcode))
                                    {
                                        selectedFilters += ", Product Category : " + itemcode;
                                    }
                                    if (!string.IsNullOrEmpty(itemdesc))
                                    {
                                        selectedFilters += " Product Sub Category : " + itemdesc;
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(superStockistName))
                                    {
                                        selectedFilters += " Franchise : " + superStockistName;
                                    }
                                    if (!string.IsNullOrEmpty(regionName))
                                    {
                                        selectedFilters += " Region : " + regionName;
                                    }
                                    if (!string.IsNullOrEmpty(dealerName))
                                    {
                                        selectedFilters += " Dealers : " + dealerName;
                                    }
                                    if (!string.IsNullOrEmpty(itemcode))
                                    {
                                        selectedFilters += " Product Category : " + itemcode;
                                    }
                                    if (!string.IsNullOrEmpty(itemdesc))
                                    {
                                        selectedFilters += " Product Sub Category : " + itemdesc;
                                    }
                                }


                            }

                            // Item and UOM text come from the request rather than the session, so
                            // they are added after the checkbox filters.
                            if (!string.IsNullOrEmpty(itemValue))
                            {
                                selectedFilters = selectedFilters + " Item: " + itemValue;
                            }

                            if (!string.IsNullOrEmpty(hiddenUOMValue))
                            {
                                selectedFilters = selectedFilters + ", UOM: " + hiddenUOMValue;
                            }
                            selectedFilters += uomStr;


                            if (!string.IsNullOrEmpty(selectedFilters))
                            {
                                changeDescription += selectedFilters;
                            }

                            // The stored string becomes the criteria row of the export; clearing
                            // it when empty keeps an older search's filters out of a later export.
                            if (!string.IsNullOrEmpty(selectedFilters))
                            {
                                Session["SelectedFiltersStr"] = selectedFilters;
                            }
                            else
                            {
                                Session["SelectedFiltersStr"] = null;
                            }
                            

                            // Each search writes one audit entry: "View Report", the period when
                            // both dates exist, and the filter text.
                            userRepository.setAuditLog("Purchase And Sales", changeDescription, null, null, null, null);
                            // The query takes the id strings (empty means no restriction),
                            // together with the item id, UOM id and colour value from the request.
                            loTransaction = transactionBankRepository.GetTransactionBankPurchaseAndSales(fromDate, toDate, regionStr, superstockistName, dealerCode, itemsid, superStockist, itemId, hiddenUOM, hiddenColourValue);


                            UploadStatusRepository uploadRepository = new UploadStatusRepository();

                            //updating values to view for filter retention
                            Session["TBankPASSelectedFranchise"] = superStockistName;
                            Session["TBankPASSelectedRegion"] = regionName;
                            Session["TBankPASSelectedDealer"] = dealerName;
                            Session["TBankPASSelectedMajor"] = itemcode;
                            Session["TBankPASSelectedMinor"] = itemdesc;
                            // The dates, item text and UOM text are stored so the view can show
                            // the last search's values again.
                            Session["TBankPASfromDate"] = fromDate;
                            Session["TBankPAStoDate"] = toDate;
                            Session["TBankPAStxtItem"] = itemValue;
                            Session["TBankPAShiddenUOM"] = hiddenUOMValue;

                            
                            list = loTransaction.ToPagedList(pageIndex, pageSize);
                            // Both caches receive the same list: Data for paging and export,
                            // AllData as the base for colour filtering.
                            Session["Data"] = loTransaction;
                            Session["AllData"] = loTransaction;                            

                            // An empty result still caches an empty list, so paging does not query
                            // again and the message is shown.
                            if (loTransaction != null && loTransaction.Count == 0)
                            {
                                ViewBag.ErrorMsg = "No records found!";
                            }

                        }
                    }
                    else
                    {
                        // Paging a cached result involves no repository call; only the page window
                        // changes.
                        list = ((List<Dictionary<string, object>>)Session["Data"]).ToPagedList(pageIndex, pageSize);
                    }
                }
                catch (Exception ex)
                {
                    // Errors during the search are shown on the page and logged; the view is then
                    // rendered with whatever list was built, possibly null.
                    ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                    Helper.GenClass.WriteToLog("TransactionBankController(): Purchase and Sales - Get " + ex.Message);

                }


            }
            else
            {

                // With neither date given, no search runs and the view gets a null model.
                ViewBag.ErrorMsg = "Please select FromDate and ToDate";

            }



            return View(list);
        }

        /// <summary>
        /// NonAction keeps this public method from being reachable as a URL. It writes
        /// Session["Data"] to a new workbook: title, criteria and period rows, a legend with the
        /// colour bands, one or two header rows, the data block, colour rules on the last column,
        /// and merged cells where neighbouring rows repeat. It then saves to ~/ExcelFiles/fileName.
        /// </summary>
        [NonAction]
        public void PnSExportToExcel(string fileName, string reportTitle, string criteria, string period)
        {

            Excel.Application ExcelApp = null;
            Excel.Workbook ExcelWorkBook = null;
            Excel.Worksheet xlWorkSheet = null;
            Excel.Range Range = null;
            Excel.Range rng = null;
            
            try
            {
                // Without cached rows nothing is written and no file is created, even though the
                // caller still returns the file name.
                if (Session["Data"] != null)
                {
                    List<string> lociwpwnd = new List<string>();
                    List<string> lociwpandsbd = new List<string>();
                    List<string> lociwpandsbn = new List<string>();


                    // The three band lists are read back by position: entry i of the range, colour
                    // and name lists describe one band.
                    lociwpandsbd = Convert.ToString(Session["TransactionBankDashboardRange"]).Split(',').ToList();
                    lociwpwnd = Convert.ToString(Session["TransactionBankDashboardColours"]).Split(',').ToList();
                    lociwpandsbn = Convert.ToString(Session["TransactionBankDashboardColourNames"]).Split(',').ToList();

                    String ndormxdex = "";
                    

                    changeDescription = "Export to Excel";
                    // Each export writes its own audit entry.
                    userRepository.setAuditLog("Purchase And Sales", changeDescription, null, null, null, null);

                    string saveAsLocation = Path.Combine(Server.MapPath("~/ExcelFiles"), fileName);



                    var loData = (List<Dictionary<string, object>>)Session["Data"];
                    // Column headers come from the keys of the first row, so every row is expected
                    // to have the same keys in the same order. An empty list fails here and goes
                    // to the catch.
                    List<string> headers = new List<string>(loData.FirstOrDefault().Keys);

                    //Replace {} with ''
                    for (int i = 0; i < headers.Count; i++)
                    {
                        // For example, "Sales {Rs}" becomes "Sales " and is used that way in the
                        // header row.
                        if (headers[i].Contains("{") && headers[i].Contains("}"))
                        {
                            // The second argument of Remove is a count, so the length from '{'
                            // through '}' is passed, dropping exactly the "{...}" part.
                            headers[i] = headers[i].Remove(headers[i].IndexOf('{'), headers[i].IndexOf('}') - headers[i].IndexOf('{') + 1);
                        }
                    }
                    ExcelApp = new Excel.Application();
                    // Stops Excel from showing dialogs, for example when merging cells that hold
                    // values or when SaveAs meets an existing file, because no one can answer them
                    // on the server.
                    ExcelApp.DisplayAlerts = false;
                    ExcelWorkBook = ExcelApp.Workbooks.Add(Type.Missing);

                    // A new workbook's active sheet is its first sheet; everything is written
                    // there.
                    xlWorkSheet = (Excel.Worksheet)ExcelWorkBook.ActiveSheet;
                    // intSrNo is the current 1-based row. Each optional top line adds one, so the
                    // later layout shifts with how many of them are present.
                    int intSrNo = 0;


                    if (!string.IsNullOrEmpty(reportTitle))
                    {
                        intSrNo++;
                        xlWorkSheet.Name = reportTitle;
                        // The title, criteria and period rows are each merged across as many
                        // columns as there are headers, and the text is written to the first cell.
                        xlWorkSheet.Range[xlWorkSheet.Cells[intSrNo, 1], xlWorkSheet.Cells[intSrNo, headers.Count]].Merge();
                        xlWorkSheet.Cells[intSrNo, 1] = reportTitle;
                    }

                    if (!string.IsNullOrEmpty(criteria))
                    {
                        intSrNo++;
                        xlWorkSheet.Range[xlWorkSheet.Cells[intSrNo, 1], xlWorkSheet.Cells[intSrNo, headers.Count]].Merge();
                        xlWorkSheet.Cells[intSrNo, 1] = criteria;
                    }

                    if (!string.IsNullOrEmpty(period))
                    {
                        intSrNo++;

                        xlWorkSheet.Range[xlWorkSheet.Cells[intSrNo, 1], xlWorkSheet.Cells[intSrNo, headers.Count]].Merge();
                        xlWorkSheet.Cells[intSrNo, 1] = period;
                    }

                    //Legend value will be display on every export to excel

                    intSrNo = intSrNo + 2;
                    // Two rows are skipped after the top lines before the legend. Columns 1 to 3
                    // of this row hold the legend captions.
                    xlWorkSheet.Cells[intSrNo, 1] = "Legends";
                    xlWorkSheet.Cells[intSrNo, 1].Font.Bold = true;
                    xlWorkSheet.Cells[intSrNo, 2] = "Value=Avg Purchase/ Avg Sales"; 
                    xlWorkSheet.Cells[intSrNo, 2].Font.Bold = true;
                    xlWorkSheet.Cells[intSrNo, 3] = "Calculation:";
                    xlWorkSheet.Cells[intSrNo, 3].Font.Bold = true;

                    intSrNo++;
                    xlWorkSheet.Cells[intSrNo, 3] = "Net Purchase=Purchase -Purchase Return";
                  

                    // Net Sales goes one row below Net Purchase in column 3. These rows also hold
                    // the first colour swatches in columns 1 and 2.
                    xlWorkSheet.Cells[(intSrNo + 1), 3] = "Net Sales=Sales-Sales Return";
                    // A legend is only drawn when there are at least two colours. It writes one
                    // row per colour: a filled, bordered cell in column 1 and the band text in
                    // column 2.
                    if (lociwpwnd != null && lociwpwnd.Count > 1)
                    {
                        for (int i = 0; i < lociwpwnd.Count; i++)
                        {
                            // The range list is indexed with the colour list's positions, so both
                            // must have the same length. A band "=0" is shown as "NA".
                            ndormxdex = lociwpandsbd[i];
                            if (ndormxdex == "=0")
                            {
                                ndormxdex = "NA";
                            }
                            // The colour value is parsed as an HTML colour, for example "#FF0000",
                            // and converted to the OLE colour that Excel expects.
                            colFromHex = System.Drawing.ColorTranslator.FromHtml(lociwpwnd[i]);

                            xlWorkSheet.Cells[intSrNo, 1].Interior.Color = ColorTranslator.ToOle(colFromHex);

                            xlWorkSheet.Cells[intSrNo, 2] = ndormxdex;
                            // Column 2 is marked as text so the band label is kept as written.
                            xlWorkSheet.Cells[intSrNo, 2].NumberFormat = "@";
                            Excel.Range rangeData = xlWorkSheet.Cells[intSrNo, 1];
                            rangeData.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                            rangeData.Borders.Weight = 2d;
                            intSrNo++;
                        }

                    }
                    // bln becomes true only when two adjacent headers share the part before "_".
                    // For example, "Jan_Purchase" followed by "Jan_Sales" sets it, while a single
                    // "Jan_Purchase" among plain headers does not.
                    String str0 = string.Empty; Boolean bln = false;
                    foreach (string rryhrtr in headers)
                    {

                        if (rryhrtr.Contains("_"))
                        {
                            var lctr = new List<string>(rryhrtr.Split('_'));                            
                            if (!string.IsNullOrEmpty(str0))
                            {
                                if (str0.Equals(lctr[0]))                                
                                    bln = true;
                                else
                                    str0 = string.Empty;
                            }                                
                            // str0 always holds the prefix of the previous header, and a header
                            // without "_" resets it, so only adjacent headers are compared.
                            str0 = lctr[0];
                        }
                        else
                            str0 = string.Empty;
                    }

                    //To add hierarchy as few columns are avaiable here
                    //Getting the level and classifying into list
                    Dictionary<string, int> strh = new Dictionary<string, int>();
                    // strlst1 holds the second-level labels and strint1 their 1-based column
                    // numbers, in the same order. strint counts columns as the headers are walked.
                    List<string> strlst1 = new List<string>();
                    List<int> strint1 = new List<int>();
                    int strint = 0;
                    // With grouped headers, a two-row header is built: group names on the first
                    // row, sub-labels under them, and plain columns merged down across both rows.
                    if (bln)
                    {
                        foreach (string str in headers)
                        {
                            strint = strint + 1;
                            if (str.Contains("_"))
                            {
                                // Only the text between the first and second "_" is used as the
                                // sub-label, so "Jan_Purchase_Qty" gives the group "Jan" and the
                                // label "Purchase".
                                var lctr = new List<string>(str.Split('_'));
                                string key1 = string.Empty;
                                string value1 = string.Empty;

                                key1 = lctr[0];
                                value1 = lctr[1];

                                // strh counts how many columns each group spans, and plain headers
                                // are recorded with 0. For example, headers Dealer, Jan_Purchase,
                                // Jan_Sales, Total give Dealer:0, Jan:2, Total:0.
                                if (!strh.Keys.Contains(key1))
                                    strh.Add(key1, 1);
                                else
                                    strh[key1] = strh[key1] + 1;

                                strlst1.Add(value1);
                                strint1.Add(strint);
                            }
                            else
                                strh.Add(str, 0);
                        }

                        
                        // First header row. For each group in the order it was added, ln is the
                        // first column and pnsm the last. Zero-width entries take one column.
                        intSrNo++;
                        int pnsm = 0;
                        int ln = 0;
                        foreach (KeyValuePair<string, int> pair in strh)
                        {
                            // Tracing Dealer:0, Jan:2, Total:0 gives spans 1 to 1, 2 to 3, and 4
                            // to 4, so the group label sits above its own sub-columns only if
                            // those columns are adjacent.
                            ln = pnsm + 1;
                            if (pair.Value.ToString().Equals("0"))
                                pnsm++;
                            else
                                pnsm = pnsm + Convert.ToInt16(pair.Value);

                            // The label is written into the first column of the span, which is
                            // the top-left cell the merge keeps.
                            xlWorkSheet.Cells[intSrNo, ln] = pair.Key.ToString();
                            xlWorkSheet.Cells[intSrNo, ln].Font.Bold = true;
                            xlWorkSheet.Range[xlWorkSheet.Cells[intSrNo, ln], xlWorkSheet.Cells[intSrNo, pnsm]].Merge();
                            xlWorkSheet.Range[xlWorkSheet.Cells[intSrNo, ln], xlWorkSheet.Cells[intSrNo, pnsm]].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            Excel.Borders borderss = xlWorkSheet.Range[xlWorkSheet.Cells[intSrNo, ln], xlWorkSheet.Cells[intSrNo, pnsm]].Borders;
                            borderss.LineStyle = Excel.XlLineStyle.xlContinuous;
                            borderss.Weight = 2d;
                        }

                        // Second header row. Each sub-label is written at its recorded column;
                        // pnsm is reused here as the index into strlst1.
                        intSrNo++;
                        pnsm = 0;
                        foreach (int index in strint1)
                        {
                            xlWorkSheet.Cells[intSrNo, index] = strlst1[pnsm];
                            // For Aligning to Center

                            xlWorkSheet.Cells[intSrNo, index].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            xlWorkSheet.Cells[intSrNo, index].Font.Bold = true;
                            Excel.Borders border1 = xlWorkSheet.Range[xlWorkSheet.Cells[intSrNo, index], xlWorkSheet.Cells[intSrNo, index]].Borders;
                            border1.LineStyle = Excel.XlLineStyle.xlContinuous;
                            border1.Weight = 2d;
                            pnsm++;
                        }

                        // Plain columns are merged over both header rows. ln jumps over a group's
                        // width. With the example above, columns 1 and 4 are merged vertically and
                        // columns 2 and 3 are skipped.
                        ln = 0; pnsm = 0;
                        foreach (KeyValuePair<string, int> pair in strh)
                        {
                            if (pair.Value.ToString().Equals("0"))
                            {
                                ln = ln + 1;
                                xlWorkSheet.Range[xlWorkSheet.Cells[(intSrNo - 1), ln], xlWorkSheet.Cells[intSrNo, ln]].Merge();//Rows,column
                                Excel.Borders border1 = xlWorkSheet.Range[xlWorkSheet.Cells[(intSrNo - 1), ln], xlWorkSheet.Cells[intSrNo, ln]].Borders;
                                border1.LineStyle = Excel.XlLineStyle.xlContinuous;
                                border1.Weight = 2d;

                                xlWorkSheet.Range[xlWorkSheet.Cells[(intSrNo - 1), ln], xlWorkSheet.Cells[intSrNo, ln]].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            }
                            else
                            {
                                ln = ln + Convert.ToInt16(pair.Value);
                            }
                        }
                    
                    }
                    else 
                    {
                        // Without grouped headers, a single bordered header row holds every header
                        // in order.
                        for (int i = 0; i < headers.Count; i++)
                        {
                            if (i == 0)
                            {
                                intSrNo++;
                            }
                            xlWorkSheet.Cells[intSrNo, (i + 1)] = headers[i];
                            xlWorkSheet.Cells[intSrNo, (i + 1)].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            Excel.Borders borders = xlWorkSheet.Cells[intSrNo, (i + 1)].Borders;
                            borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                            borders.Weight = 2d;
                        }
                    }


                    // Freezes the sheet at row 13, whatever number of title, legend and header
                    // rows was actually written above the data.
                    ExcelApp.ActiveWindow.SplitRow = 13;
                    ExcelApp.ActiveWindow.FreezePanes = true;
                  
                    // Data starts on the row after the last header row.
                    intSrNo++;
                    // All values are collected in one array and written in a single call below,
                    // instead of one COM call per cell.
                    object[,] dataObject = new object[loData.Count, headers.Count];
                    int i0 = 0; int j = 0; String ctryt1 = string.Empty;
                    // j follows the column position of each value in the row, so values land under
                    // the header with the same position.
                    foreach (var pair in loData)
                    {
                        j = 0;
                        foreach (KeyValuePair<string, object> pair0 in pair)
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(pair0)))
                            {
                                    ctryt1 = pair0.Value.ToString();
                                    // Supervisor names are put into title case: they are
                                    // lower-cased first, because ToTitleCase leaves all-caps words
                                    // unchanged.
                                    if (pair0.Key.ToLower() == "supervisor" && !string.IsNullOrEmpty(ctryt1))
                                    {
                                        ctryt1 = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(ctryt1.ToLower());
                                    }

                                    // This column holds "band_value". Only the part after "_" is
                                    // exported, and "0.00" is shown as "NA", which the "=" colour
                                    // rule below matches.
                                    if (pair0.Key.ToString().ToLower() == "12 months purchase index avg purchase/ avg sales")
                                    {
                                        ctryt1 = ctryt1.Substring(ctryt1.IndexOf("_") + 1);
                                        if (ctryt1 == "0.00")
                                        {
                                            ctryt1 = "NA";
                                        }
                                    }

                                    // Any value containing this text is exported as "GRAND TOTAL".
                                    if (ctryt1.Contains("ZZZZZ"))
                                    {
                                        ctryt1 = "GRAND TOTAL";
                                    }
                                    // ilji counts the dots in the value. For example, "12.50"
                                    // gives 1 and "1.2.3" gives 2.
                                    int ilji = ctryt1.Split('.').Length - 1;

                                    // Numeric text is stored as a number so Excel can compare and
                                    // format it: one dot gives a decimal ("12.50" gives 12.50), no
                                    // dot gives a long ("42" gives 42), and more dots keep it as
                                    // text.
                                    if (commonController.IsNumber(ctryt1) == true)
                                    {
                                        if (ctryt1.Contains("."))
                                        {

                                            if (ilji <= 1)
                                            {

                                                dataObject[i0, j] = Convert.ToDecimal(ctryt1);
                                            }
                                            else
                                            {

                                                dataObject[i0, j] = ctryt1;
                                            }
                                        }
                                        else
                                        {
                                        dataObject[i0, j] = Convert.ToInt64(ctryt1);

                                        }
                                    }
                                else
                                {
                                    
                                        dataObject[i0, j] = ctryt1; 
                                    }
                            }
                            j++;


                        }
                        i0++;
                    }

                    Excel.Range range11 = xlWorkSheet.Cells[intSrNo, 1];
                    Excel.Range range12 = xlWorkSheet.Cells[intSrNo + loData.Count - 1, headers.Count];
                    // The target range is exactly the data block: from the first data row in
                    // column 1 to the last data row in the last header column, matching the
                    // array's size.
                    Excel.Range range = xlWorkSheet.get_Range(range11, range12);

                    range.set_Value(Type.Missing, dataObject);
                    // Column widths are fitted after the values are written, so they follow the
                    // data.
                    range.EntireColumn.AutoFit();
                    range11.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                    range11.Borders.Weight = Excel.XlBorderWeight.xlThin;
                    String strt1 = commonController.ColumnIndexToColumnLetter(headers.Count);

                    String strt2 = commonController.ColumnIndexToColumnLetter(13);

                    
                    // The colour rules apply to the last column only, from the first to the last
                    // data row. i0 equals the number of rows written.
                    range11 = xlWorkSheet.Range[strt1 + intSrNo.ToString(), strt1 + (intSrNo + i0 - 1).ToString()];

                    // One conditional format is added per band, chosen by the symbols in the band
                    // text, with the band's colour converted to an OLE colour.
                    for (int psn0 = 0; psn0 < lociwpandsbd.Count; psn0++)
                    {

                        String strp2 = lociwpandsbd[psn0];
                        String strpc = lociwpwnd[psn0];
                        // The first run of digits in the band becomes the bound of the "<" and
                        // ">=" rules. For example, "<50" gives "50" and ">=75" gives "75".
                        String strpstrg = Regex.Match(strp2, @"\d+").Value;

                        // A band containing "=" colours the cells whose value equals the text
                        // "NA".
                        if (strp2.Contains("="))
                        {

                            var formatConditions = range11.FormatConditions;
                            Excel.FormatCondition format0 = formatConditions.Add(Excel.XlFormatConditionType.xlCellValue, Excel.XlFormatConditionOperator.xlEqual, "=\"NA\"");
                            var interior1 = format0.Interior;
                            System.Drawing.ColorConverter converter64 = new System.Drawing.ColorConverter();
                            format0.Interior.Color = ColorTranslator.ToOle((Color)converter64.ConvertFromString(strpc));
                        }
                        if (strp2.Contains("<"))
                        {

                            var formatConditions = range11.FormatConditions;
                            Excel.FormatCondition format0 = formatConditions.Add(Excel.XlFormatConditionType.xlCellValue, Excel.XlFormatConditionOperator.xlLess, strpstrg);
                            var interior1 = format0.Interior;
                            System.Drawing.ColorConverter converter64 = new System.Drawing.ColorConverter();
                            format0.Interior.Color = ColorTranslator.ToOle((Color)converter64.ConvertFromString(strpc));
                        }
                        // A band such as "50-75" is split at the first and last "-", giving the
                        // bounds "50" and "75" for a between rule.
                        if (strp2.Contains("-"))
                        {

                            String ckl = strp2.Substring(0, strp2.IndexOf('-'));
                            String _val = strp2.Substring(strp2.LastIndexOf('-') + 1);
                            var formatConditions = range11.FormatConditions;
                            Excel.FormatCondition format0 = formatConditions.Add(Excel.XlFormatConditionType.xlCellValue, Excel.XlFormatConditionOperator.xlBetween, ckl, _val);
                            var interior1 = format0.Interior;
                            System.Drawing.ColorConverter converter64 = new System.Drawing.ColorConverter();
                            format0.Interior.Color = ColorTranslator.ToOle((Color)converter64.ConvertFromString(strpc));
                        }
                        if (strp2.Contains(">="))
                        {

                            var formatConditions = range11.FormatConditions;
                            Excel.FormatCondition format0 = formatConditions.Add(Excel.XlFormatConditionType.xlCellValue, Excel.XlFormatConditionOperator.xlGreaterEqual, strpstrg);
                            var interior1 = format0.Interior;
                            System.Drawing.ColorConverter converter64 = new System.Drawing.ColorConverter();
                            format0.Interior.Color = ColorTranslator.ToOle((Color)converter64.ConvertFromString(strpc));
                        }
                    }


                    String reg1 = "";
                    String dcondsname1 = "";
                    String dseg1 = "";
                    String dname1 = "";
                    String speclName1 = "";
                    String prcds1 = "";
                    String dcondtne1 = "";
                    String dcondtype1 = "";
                    String dcondsname2 = "";
                    // The rows are turned into a DataTable so cells can be read by column
                    // position.
                    DataTable indsuperstockist = JALTELIO.Helper.DataClass.CreateDictionaryToTable(loData);

                    // Column numbers 25, 26 and 27 are converted to letters so their cells can be
                    // merged by address.
                    prcds1 = commonController.ColumnIndexToColumnLetter(25);
                    dcondtne1 = commonController.ColumnIndexToColumnLetter(26);
                    dcondtype1 = commonController.ColumnIndexToColumnLetter(27);
                    // Each row is compared with the row above it using the values in columns 6, 0
                    // and 23 (zero-based). When all three match, cells in the three columns above
                    // are merged across the two sheet rows.
                    for (int a = 0; a < indsuperstockist.Rows.Count; ++a)
                    {
                        reg1 = indsuperstockist.Rows[a][6].ToString();
                        speclName1 = indsuperstockist.Rows[a][0].ToString();
                        dseg1 = indsuperstockist.Rows[a][23].ToString();
                        // For the first row the previous values are empty strings, so it only
                        // merges when its own three values are empty.
                        if (dcondsname1 == dseg1 && dcondsname2 == reg1 && dname1 == speclName1)
                        {
                            // Row intSrNo + a is the sheet row of data row a, so the merge covers
                            // it and the row above.
                            xlWorkSheet.Range[prcds1 + (intSrNo + (a - 1)).ToString(), prcds1 + (intSrNo + a).ToString()].Merge();//row-column range
                            xlWorkSheet.Range[dcondtne1 + (intSrNo + (a - 1)).ToString(), dcondtne1 + (intSrNo + a).ToString()].Merge();
                            xlWorkSheet.Range[dcondtype1 + (intSrNo + (a - 1)).ToString(), dcondtype1 + (intSrNo + a).ToString()].Merge();
                        }
                        dcondsname1 = dseg1;
                        dcondsname2 = reg1;
                        dname1 = speclName1;
                    }

                    // Saved in Excel's default format under the name built by the caller, inside
                    // ~/ExcelFiles, the folder Download reads from.
                    ExcelWorkBook.SaveAs(string.Format("{0}", saveAsLocation), Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    ExcelWorkBook.Close(Type.Missing, Type.Missing, Type.Missing);
                    ExcelApp.Quit();
                }
            }
            catch (Exception ex)
            {
                // The error is logged and also written to ViewBag before being rethrown, so the
                // excel request fails instead of returning a file name.
                Helper.GenClass.WriteToLog("TransactionBankController(): SExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;

                throw ex;

            }
            finally
            {
                // The workbook is closed, Excel is quit and the COM objects are released, so no
                // Excel process is left running, also after an error.
                if (xlWorkSheet != null && Marshal.IsComObject(xlWorkSheet))
                {
                    Marshal.ReleaseComObject(xlWorkSheet);
                }
                if (ExcelWorkBook != null)
                {
                    try { ExcelWorkBook.Close(false, Type.Missing, Type.Missing); } catch { }
                    if (Marshal.IsComObject(ExcelWorkBook)) Marshal.ReleaseComObject(ExcelWorkBook);
                }
                if (ExcelApp != null)
                {
                    try { ExcelApp.Quit(); } catch { }
                    if (Marshal.IsComObject(ExcelApp)) Marshal.ReleaseComObject(ExcelApp);
                }
                ExcelApp = null;
                xlWorkSheet = null;
                ExcelWorkBook = null;
                Range = null;
                rng = null;
            }

        }

        /// <summary>
        /// Returns a file from ~/ExcelFiles by name as an xlsx download, with the given name as the
        /// download name.
        /// </summary>
        public virtual ActionResult Download(string file)
        {
            //get the temp folder and file path in server
            string baseFolder = Path.GetFullPath(Server.MapPath("~/ExcelFiles"));
            // GetFullPath resolves parts such as ".." so the prefix check below compares real
            // locations.
            string fullPath = Path.GetFullPath(Path.Combine(baseFolder, file));
            // The resolved path must lie inside the folder; the separator is added so a sibling
            // folder whose name merely starts with the same text does not pass. Anything else gets
            // a 404.
            if (!fullPath.StartsWith(baseFolder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                return HttpNotFound();
            }

            //return the file for download
            return File(fullPath, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file);
        }



        #endregion
    }
}

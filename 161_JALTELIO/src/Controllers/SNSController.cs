/*
 * Serves the Stock and Sales (SNS) report: the GET TBank action prepares the unit-of-measure list
 * for the filter page, and the POST TBank action stores the posted checkbox selections in session
 * and, on cmd "ts", redirects to Sns. Sns turns those selections and any dealer search into id
 * lists, runs the query once, and caches the rows in Session["Data"]. It then pages that cached
 * list on later requests, so only a new filter post, which clears the cache, causes a fresh query.
 * With cmd "excel", Sns writes the cached rows to an .xlsx under ~/ExcelFiles through Excel
 * interop and returns the file name, which Download will serve only to a user whose login name
 * begins that name. Session is the shared state that ties all of these actions together.
 */
using JALTELIO.Models;
using JALTELIO.Repository;
using PagedList;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Excel = Microsoft.Office.Interop.Excel;

namespace JALTELIO.Controllers
{
    /// <summary>
    /// Every action requires an authenticated user, and each action also checks
    /// GenClass.isSessionExpire and sends the user to Account/Login when it reports an expired
    /// session.
    /// </summary>
    [Authorize]
    public class SNSController : Controller
    {
        /// <summary>
        /// The login name from this repository prefixes every exported file name, and Download
        /// checks the same prefix.
        /// </summary>
        LoginRepository loginRepository = new LoginRepository();
        UserRepository userRepository = new UserRepository();
        CommonController commonController = new CommonController();
        /// <summary>
        /// Holds the audit text built by Sns and the export methods before it goes to setAuditLog;
        /// each step overwrites it rather than appending to an earlier request's text.
        /// </summary>
        string changeDescription = string.Empty;
        /// <summary>
        /// Filter page entry point: it resets the dealer-info and menu state as needed and
        /// publishes the unit-of-measure list in several shapes for the view.
        /// </summary>
        [HttpGet]
        public ActionResult TBank(string type, string cmd, string t, string dealerInfoCheck)

        {
            if (Helper.GenClass.isSessionExpire())
            { return RedirectToAction("Login", "Account"); }

            // Without the dealerInfoCheck marker, any dealer chosen earlier through the
            // dealer-info path is forgotten, so Sns will not override the search with it.
            if (string.IsNullOrEmpty(dealerInfoCheck))
            {
                Session["DealerInfoDealerId"] = null;
                Session["DealerInfoDealerName"] = null;
            }
            try
            {

                // A menu type means a fresh entry from navigation, so the previous checkbox
                // selections and the cached report rows are dropped and the menu type is
                // remembered.
                if (!string.IsNullOrEmpty(type))
                {
                    Session["SelectedAllValues"] = null;
                    Session["Data"] = null;
                    Session["MenuType"] = type;
                }
                CheckboxRepository checkboxRepository = new CheckboxRepository();
                List<TransactionBankModel> uomlist = new List<TransactionBankModel>();
                uomlist = checkboxRepository.GetUOM();
                string UOMList = "";
                // Builds an "id:name" list joined by commas, e.g. ids 1 and 2 named KG and Box
                // give "1:KG,2:Box," before trimming.
                foreach (TransactionBankModel itm in uomlist)
                {
                    UOMList = UOMList + itm.Id + ":" + itm.Name + ",";
                }
                // Drops the trailing comma only when at least one unit was added; with no units
                // the string stays empty and Substring is never called on it.
                if (!string.IsNullOrEmpty(UOMList))
                {
                    UOMList = UOMList.Substring(0, UOMList.Length - 1);
                }
                Session["UOMList"] = UOMList;



                // The same units are kept as a SelectList in session and in ViewBag, next to the
                // plain string, so the view can use whichever form it needs.
                Session["UOMLists"] = new SelectList(uomlist);


                ViewBag.UOMListss = new SelectList(uomlist);
                ViewBag.UOMList = UOMList;
            }
            catch (Exception ex)
            {
                // Failures do not stop the page; the view still renders with the message, and the
                // log line records the exception text.
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                Helper.GenClass.WriteToLog("SNSController(): Index - " + ex.Message);
            }
            return View();
        }


        /// <summary>
        /// Receives the filter form, saves every posted value through CheckboxRepository so Sns can
        /// rebuild the selections, and clears the cached rows so the next Sns call queries again.
        /// </summary>
        [HttpPost]
        public ActionResult TBank(FormCollection form,string hdnDealerInfoCheck, string txtSearchNew, string fromDate, string toDate, string cmd, string didNew,string txtAccountCode, string customerCode, string customerCodeValue,string includeTransfer)
        {
            try
            {
                CheckboxRepository chkrep = new CheckboxRepository();
                // This save runs before the session-expiry check, so the selections are stored
                // even when the user is then redirected to login.
                Session["SelectedAllValues"] = chkrep.setAllFormValue(form);
                Session["Data"] = null;
                if (Helper.GenClass.isSessionExpire())
                { return RedirectToAction("Login", "Account"); }

              
                // Any other cmd, or none, simply redisplays the filter view.
                if (!string.IsNullOrEmpty(cmd))
                {
                    if (cmd.Equals("ts"))
                    {
                        // Only cmd "ts" moves on to the report. No type is passed, so Sns keeps
                        // the SelectedAllValues saved above when it reads the filters.
                        return RedirectToAction("Sns", new { hdnDealerInfoCheck, txtSearchNew, fromDate, toDate, didNew });
                    }
                }

            }
            catch (Exception ex)
            {
                // On error the filter view is shown again with the message.
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                Helper.GenClass.WriteToLog("SnsController(): Sns - Post " + ex.Message);
            }
            return View();
        }

        /// <summary>
        /// Builds the report page: it resolves the date range and filter ids, queries and caches
        /// the rows on the first call, pages from the cache afterwards, and handles the "excel"
        /// export command.
        /// </summary>
        [HttpGet]
        public ActionResult Sns(int? page,string type, string hdnDealerInfoCheck, string txtSearchNew, string fromDate, string toDate,   string didNew,string cmd)
        {
            // A dealer picked through the dealer-info path takes precedence over the id and name
            // passed in the query string.
            string stdid = (string)Session["DealerInfoDealerId"];
            string stdName = (string)Session["DealerInfoDealerName"];
            if (!string.IsNullOrEmpty(stdid))
            {
                didNew = stdid;
            }
            if (!String.IsNullOrEmpty(stdName))
            {
                txtSearchNew = stdName;
            }

            if (Helper.GenClass.isSessionExpire())
            { return RedirectToAction("Login", "Account"); }


            if (!string.IsNullOrEmpty(cmd))
            {
                // Export works only from rows already cached by an earlier report call; without
                // Session["Data"] the request falls through to the normal report path.
                if (cmd.Equals("excel"))
                {
                    if (Session["Data"] != null)
                    {
                        string fileName = string.Empty;
                        string reportTitle = string.Empty;
                        string filters = string.Empty;
                        string period = string.Empty;
                        // The name is the login name, then a fixed report label, then a timestamp,
                        // e.g. "user1_Stock-and_Sales_(SNS)_Report_<timestamp>.xlsx"; the login
                        // prefix is what Download later checks.
                        fileName = string.Format("{0}_Stock-and_Sales_(SNS)_Report_{1}.xlsx", loginRepository.getUserLoginName(), Convert.ToString(DateTime.Now.ToString("ddMMMyyyyhhmmss")));
                        reportTitle = "Stock and Sales (SNS) Report";
                        if (!string.IsNullOrEmpty(fromDate) && !string.IsNullOrEmpty(toDate))
                        {
                            period = string.Format(" Period : {0} to {1}", fromDate, toDate);
                        }

                        // The filter text stored by the last report query becomes a banner row in
                        // the sheet.
                        if (Session["SelectedFiltersStr"] != null)
                        {
                            filters = (string)Session["SelectedFiltersStr"];
                        }

                        // Writes the workbook synchronously; an exception thrown inside escapes
                        // this action, because the export call is outside the try block below.
                        SExportToExcel(fileName, reportTitle, filters, period);

                        // Only the file name is returned as plain content, and the download itself
                        // is a separate request to Download.
                        return Content(fileName);
                    }
                }
            }
            // Stays null when dates are missing or the query fails, so the view then receives no
            // model.
            PagedList.IPagedList<Dictionary<string, Object>> Data = null;

            // A report runs when at least one of the two dates is given; both are needed only for
            // the period text.
            if (!string.IsNullOrEmpty(fromDate) || !string.IsNullOrEmpty(toDate))
            {
                try
                {

                    int pageSize = Helper.GenClass.getPageSize();
                    int pageNumber = (page ?? 1);

                    pageNumber = page.HasValue ? Convert.ToInt32(page) : 1;
                    string selectedDealerNewId = string.Empty;
                    string selectedRegionNewId = string.Empty;
                    string selectedDivisonNewId = string.Empty;
                    string selectedMajorProductCategoryID = string.Empty;
                    string selectedMinorProductCategoryID = string.Empty;
                    bool flagDealer = false;
                    bool flagRegion = false;
                    bool flagDivison = false;
                    bool flagMajorPC = false;
                    bool flagMinorPC = false;
                    TransactionBankRepository TransactionBankRepository = new TransactionBankRepository();
                    // A type parameter discards the saved selections, so all filter ids remain
                    // empty for this query.
                    if (!string.IsNullOrEmpty(type))
                    {
                        Session["SelectedAllValues"] = null;
                    }
                    if (Session["SelectedAllValues"] != null)
                    {
                        CheckboxRepository chkrep = new CheckboxRepository();
                        AllCheckModelDisplay displayModel = chkrep.getCheckAllSessionModel();
                        // Converts the saved checkbox model into id lists for region, division,
                        // dealer and the two product category levels, plus flags read from the
                        // same session state.
                        chkrep.getAllSelectedIds(displayModel, out selectedRegionNewId, out selectedDivisonNewId, out selectedDealerNewId, out selectedMajorProductCategoryID, out selectedMinorProductCategoryID);
                        chkrep.checkForSelectionNew(out flagDealer, out flagRegion, out flagDivison, out flagMajorPC, out flagMinorPC);

                        // With both a dealer id and a dealer name, that single dealer replaces
                        // whatever dealer ids the checkboxes produced.
                        if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                        {
                            // This exact id is turned into an empty string, so the dealer id sent
                            // to the query becomes empty.
                            if (didNew == "9999999999999999")
                            { didNew = ""; }
                            // flagDealer clears the region ids, flagRegion the division ids and
                            // flagDivison the dealer ids, while each category flag clears its own
                            // category; here the dealer id is then set from didNew regardless.
                            if (flagDealer)
                            { selectedRegionNewId = string.Empty; }
                            if (flagRegion)
                            { selectedDivisonNewId = string.Empty; }
                            if (flagDivison)
                            { selectedDealerNewId = string.Empty; }
                            selectedDealerNewId = didNew;
                            if (flagMajorPC)
                            { selectedMajorProductCategoryID = string.Empty; }
                            if (flagMinorPC)
                            { selectedMinorProductCategoryID = string.Empty; }
                        }
                        else
                        {
                            // Same flag handling as above, but the checkbox dealer ids are kept
                            // unless flagDivison clears them.
                            if (flagDealer)
                            { selectedRegionNewId = string.Empty; }
                            if (flagRegion)
                            { selectedDivisonNewId = string.Empty; }
                            if (flagDivison)
                            { selectedDealerNewId = string.Empty; }
                            if (flagMajorPC)
                            { selectedMajorProductCategoryID = string.Empty; }
                            if (flagMinorPC)
                            { selectedMinorProductCategoryID = string.Empty; }
                        }

                    }
                    // The query runs only when no rows are cached, so paging through the report
                    // reuses the first result even if other query-string filters change.
                    if (Session["Data"] == null)
                    {
                        string selectedFilters = string.Empty;
                        string selectedRegion = string.Empty;
                        string selectedDealer = string.Empty;
                        string selectedDivision = string.Empty;
                        string selectedMajorProductCategory = string.Empty;
                        string selectedMinorProductCategory = string.Empty;
                        // The audit text starts with the action and grows with the period and the
                        // readable filter text built below.
                        changeDescription = "View Report";
                        if (!string.IsNullOrEmpty(fromDate) && !string.IsNullOrEmpty(toDate))
                        {
                            changeDescription += string.Format(" Period : {0} to {1}", fromDate, toDate);
                        }
                        CheckboxRepository chkrep = new CheckboxRepository();
                        AllCheckModelDisplay displayModel = chkrep.getCheckAllSessionModel();
                        // Looks up display names for the chosen ids so the filters can be shown as
                        // text.
                        chkrep.getSelectedFilterForAll(displayModel, selectedRegionNewId, selectedDivisonNewId, selectedDealerNewId, selectedMajorProductCategoryID, selectedMinorProductCategoryID, out selectedRegion, out selectedDivision, out selectedDealer, out selectedMajorProductCategory, out selectedMinorProductCategory);

                        // In the text, selectedRegion is labelled Franchise and selectedDivision
                        // Region; the dealer part uses the searched name rather than the checkbox
                        // names.
                        if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                        {
                            if (!string.IsNullOrEmpty(selectedRegion))
                            { selectedFilters = selectedFilters + " Franchise : " + selectedRegion; }
                            if (!string.IsNullOrEmpty(selectedDivision))
                            { selectedFilters = selectedFilters + " Region : " + selectedDivision; }
                            if (!string.IsNullOrEmpty(txtSearchNew))
                            { selectedFilters = selectedFilters + " Dealers : " + txtSearchNew; }
                            // Replaces the looked-up dealer names with the searched name, so the
                            // session value stored below holds that name.
                            selectedDealer = txtSearchNew;
                            if (!string.IsNullOrEmpty(selectedMajorProductCategory))
                            { selectedFilters = selectedFilters + ", Product Category : " + selectedMajorProductCategory; }
                            if (!string.IsNullOrEmpty(selectedMinorProductCategory))
                            { selectedFilters = selectedFilters + " Product Sub Category : " + selectedMinorProductCategory; }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(selectedRegion))
                            { selectedFilters = selectedFilters + " Franchise : " + selectedRegion; }
                            if (!string.IsNullOrEmpty(selectedDivision))
                            { selectedFilters = selectedFilters + " Region : " + selectedDivision; }
                            if (!string.IsNullOrEmpty(selectedDealer))
                            { selectedFilters = selectedFilters + " Dealers : " + selectedDealer; }
                            if (!string.IsNullOrEmpty(selectedMajorProductCategory))
                            { selectedFilters = selectedFilters + " Product Category : " + selectedMajorProductCategory; }
                            if (!string.IsNullOrEmpty(selectedMinorProductCategory))
                            { selectedFilters = selectedFilters + " Product Sub Category : " + selectedMinorProductCategory; }
                        }
                        if (!string.IsNullOrEmpty(selectedFilters))
                        {
                            changeDescription += selectedFilters;
                        }
                        // An empty filter text removes the old session value, so an export then
                        // shows no filter row.
                        if (!string.IsNullOrEmpty(selectedFilters))
                        {
                            Session["SelectedFiltersStr"] = selectedFilters;
                        }
                        else
                        { Session["SelectedFiltersStr"] = null; }
                        // Every fresh query writes one audit entry; paging from the cache does
                        // not.
                        userRepository.setAuditLog("Stock And Sales(SNS)", changeDescription);
                        // Parameters go in this order: dates, the region, division and dealer ids,
                        // a fixed "0", then the major and minor category ids.
                        List<Dictionary<string, Object>> list = TransactionBankRepository.GetTransactionBankSns(fromDate,
                        toDate,
                        selectedRegionNewId,
                        selectedDivisonNewId,
                        selectedDealerNewId,
                        "0",
                        selectedMajorProductCategoryID,
                        selectedMinorProductCategoryID);
                        // The readable filter names and dates are kept in session next to the
                        // cached rows.
                        Session["TBankSNSSelectedFranchise"] = selectedRegion;
                        Session["TBankSNSSelectedRegion"] = selectedDivision;
                        Session["TBankSNSSelectedDealer"] = selectedDealer;
                        Session["TBankSNSSelectedMajor"] = selectedMajorProductCategory;
                        Session["TBankSNSSelectedMinor"] = selectedMinorProductCategory;
                        Session["TBankSNSfromDate"] = fromDate;
                        Session["TBankSNStoDate"] = toDate;

                        // The first page shown comes from the fresh list, and the full list is
                        // cached for later pages and for export.
                        Data = list.ToPagedList(pageNumber, pageSize);
                        Session["Data"] = list;
                        // The dealer-info choice is used once and then cleared, so a later call
                        // without it goes back to the checkbox dealers.
                        Session["DealerInfoDealerId"] = null;
                        Session["DealerInfoDealerName"] = null;
                        if (list != null)
                        {
                            // An empty result still gets cached, so later pages and exports see
                            // the same empty list.
                            if (list.Count == 0)
                            {
                                ViewBag.ErrorMsg = "No records found!";
                                Session["DealerInfoDealerId"] = null;
                                Session["DealerInfoDealerName"] = null;
                            }
                        }
                    }
                    else
                    {
                        // A later page is cut from the cached list, e.g. page 3 with a page size
                        // of 20 shows rows 41 to 60.
                        Data = ((List<Dictionary<string, Object>>)Session["Data"]).ToPagedList(pageNumber, pageSize);
                    }
                }
                catch (Exception ex)
                {
                    ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                    Helper.GenClass.WriteToLog("SnsController(): Sns - Get " + ex.Message);
                }
            }
            else
            {
               
                // Neither date was supplied, so no query runs and only the prompt is shown.
                ViewBag.ErrorMsg = "Please select FromDate and ToDate";
               
            }


            return View(Data);
        }
        /// <summary>
        /// Serves a generated workbook, but only when its bare file name starts with the current
        /// login name and an underscore, matching the naming used at export.
        /// </summary>
        [HttpGet]
        public virtual ActionResult Download(string file)
        {
            if (Helper.GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }
            // Only the last segment of the requested path is checked and used, so any directory
            // part in file is ignored here and in the path below.
            if (!Path.GetFileName(file).StartsWith(loginRepository.getUserLoginName() + "_"))
            {
                return HttpNotFound();
            }
            // The file is always looked up under ~/ExcelFiles, while the download name shown to
            // the browser is the raw file argument.
            string path = Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(file));
            return File(path, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file);
        }
        /// <summary>
        /// Writes the cached Session["Data"] rows into a new workbook with optional banner rows,
        /// one header row and a data block, then saves it as .xlsx under ~/ExcelFiles. Without
        /// cached rows it does nothing.
        /// </summary>
        public void RExportToExcel(string fileName, string reportTitle, string criteria, string period)
        {
            Excel.Application xlApp = null;
            Excel.Workbook xlWorkBook = null;
            Excel.Worksheet xlWorkSheet = null;
            Excel.Range xlRange = null;
            Excel.Range xlRange1 = null;
            try
            {
                // The audit entry is logged under "Retailing", and the export happens only when
                // rows are cached.
                if (Session["Data"] != null)
                {
                    changeDescription = "Export to Excel";
                    userRepository.setAuditLog("Retailing", changeDescription);

                    // Only the file-name part of fileName is kept, so the workbook always lands
                    // directly in ~/ExcelFiles.
                    string savePath = System.IO.Path.Combine(Server.MapPath("~/ExcelFiles"), System.IO.Path.GetFileName(fileName));
                    List<Dictionary<string, object>> data = ((List<Dictionary<string, Object>>)Session["Data"]);
                    // Header names come from the keys of the first row, and every data row is
                    // written in that column order.
                    List<string> keys = new List<string>(data.FirstOrDefault().Keys);

                    // Header names that contain both braces have a brace-enclosed part removed
                    // before they are written.
                    for (int i = 0; i < keys.Count; ++i)
                    {
                        if (keys[i].Contains("{") && keys[i].Contains("}"))
                        {
                            keys[i] = keys[i].Remove(keys[i].IndexOf('{'), keys[i].IndexOf('}') + 1);
                        }
                    }
                    // A server-side Excel instance is started; with DisplayAlerts off, SaveAs can
                    // overwrite a file without a prompt.
                    xlApp = new Excel.Application();
                    xlApp.DisplayAlerts = false;


                    xlWorkBook = xlApp.Workbooks.Add(Type.Missing);
                    xlWorkSheet = (Excel.Worksheet)xlApp.ActiveSheet;

                    // rowCount tracks the last row used, and each optional banner row advances it
                    // by one.
                    int rowCount = 0;
                    string invoiceValue = string.Empty;
                    // The retail invoice total stored in session becomes an extra banner row when
                    // present.
                    if (Session["tBankRetailInvoiceValue"] != null)
                    {
                        invoiceValue = "Total Invoice Value(Of all the selected dealer)= " + (string)Session["tBankRetailInvoiceValue"] ;
                    }
                    //ReportTitle
                    if (!string.IsNullOrEmpty(reportTitle))
                    {
                        rowCount++;
                        // Excel rejects sheet names longer than 31 characters, so the title must
                        // fit that limit or this assignment throws.
                        xlWorkSheet.Name = reportTitle;
                        // Each banner row merges across as many columns as there are headers, so
                        // the text spans the table width.
                        xlWorkSheet.Range[xlWorkSheet.Cells[rowCount, 1], xlWorkSheet.Cells[rowCount, keys.Count]].Merge();
                        xlWorkSheet.Cells[rowCount, 1] = reportTitle; //  Start Setting Report Title

                    }
                    //End ReportTitle   
                    //FilterValues
                    if (!string.IsNullOrEmpty(criteria))
                    {
                        rowCount++;
                        xlWorkSheet.Range[xlWorkSheet.Cells[rowCount, 1], xlWorkSheet.Cells[rowCount, keys.Count]].Merge();
                        xlWorkSheet.Cells[rowCount, 1] = criteria;//Filters
                    }
                    //End FilterValues
                    //Criteria
                    if (!string.IsNullOrEmpty(period))
                    {
                        rowCount++;
                        xlWorkSheet.Range[xlWorkSheet.Cells[rowCount, 1], xlWorkSheet.Cells[rowCount, keys.Count]].Merge();
                        xlWorkSheet.Cells[rowCount, 1] = period; //criteria
                    }
                    //End Criteria
                    //Invoice Value
                    if (!string.IsNullOrEmpty(invoiceValue))
                    {
                        rowCount++;
                        xlWorkSheet.Range[xlWorkSheet.Cells[rowCount, 1], xlWorkSheet.Cells[rowCount, keys.Count]].Merge();
                        xlWorkSheet.Cells[rowCount, 1] = invoiceValue;
                    }
                    //End Invoice Value


                    for (int i = 0; i < keys.Count; i++)
                    {
                        //write column name           
                        if (i == 0)
                        {
                            // The header row sits directly below the last banner row.
                            rowCount++;
                        }

                        xlWorkSheet.Cells[rowCount, i + 1] = keys[i];
                        xlWorkSheet.Cells[rowCount, i + 1].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                        Excel.Borders borders = xlWorkSheet.Range[xlWorkSheet.Cells[rowCount, i + 1], xlWorkSheet.Cells[rowCount, i + 1]].Borders;
                        borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                        borders.Weight = 2d;

                        string currUom = string.Empty;
                        string tmapfeild = string.Empty;
                        tmapfeild = keys[i];
                        List<string> tmpKeyArray1 = new List<string>();

                        // For a key such as "KG_Sales", the part before the first underscore,
                        // "KG", is treated as that column's unit.
                        if (tmapfeild.Contains("_"))
                        {
                            tmpKeyArray1 = new List<string>(tmapfeild.Split('_'));
                            currUom = tmpKeyArray1[0];
                        }
                        if (!string.IsNullOrEmpty(currUom))
                        {
                            // The unit is written two rows above the header, and the two cells
                            // above the header in that column are bolded, centered and bordered.
                            xlWorkSheet.Cells[rowCount - 2, i + 1] = currUom;
                            xlWorkSheet.Range[xlWorkSheet.Cells[rowCount - 1, i + 1], xlWorkSheet.Cells[rowCount - 2, i + 1]].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            xlWorkSheet.Range[xlWorkSheet.Cells[rowCount - 1, i + 1], xlWorkSheet.Cells[rowCount - 2, i + 1]].Font.Bold = true;


                            Excel.Borders border = xlWorkSheet.Range[xlWorkSheet.Cells[rowCount - 1, i + 1], xlWorkSheet.Cells[rowCount - 2, i + 1]].Borders;
                            border.LineStyle = Excel.XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                        }

                    }

                    for (int i = 0; i < keys.Count; i++)
                    {
                        // The window is split after row 6 and frozen, so the banner and header
                        // rows stay visible while scrolling.
                        xlWorkSheet.Application.ActiveWindow.SplitRow = 6;
                        xlWorkSheet.Application.ActiveWindow.FreezePanes = true;
                    }
                    //Set Header Rows - End
                    rowCount++;

                    //Write data - Start
                    object[,] arr = new object[data.Count, keys.Count];

                    // Values are collected into a two-dimensional array first, so the whole data
                    // block is written to Excel in one call.
                    int indexRow = 0;
                    int colIndex = 0;
                    string curvalue = string.Empty;
                    foreach (Dictionary<string, object> row in data)
                    {
                        colIndex = 0;
                        foreach (KeyValuePair<string, object> col in row)
                        {

                            if (!string.IsNullOrEmpty(Convert.ToString(col)))
                            {
                                curvalue = col.Value.ToString();

                                // A "supervisor" column, in any letter case, is shown in title
                                // case, e.g. "JOHN SMITH" becomes "John Smith".
                                if (col.Key.ToLower() == "supervisor")
                                { curvalue = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(curvalue.ToLower()); }

                                // Any value containing this marker is shown as GRAND TOTAL
                                // instead.
                                if (curvalue.Contains("ZZZZZ"))
                                {
                                    curvalue = "GRAND TOTAL";
                                }

                                var decimalCount = curvalue.Split('.').Length - 1;
                                // Values that IsNumber accepts are stored as numbers, so Excel
                                // does not keep them as text.
                                if (commonController.IsNumber(curvalue))
                                {
                                    if (curvalue.Contains("."))
                                    {
                                        if (decimalCount < 1)
                                        {
                                            arr[indexRow, colIndex] = Convert.ToDecimal(curvalue);
                                        }
                                        else
                                            arr[indexRow, colIndex] = curvalue;
                                    }
                                    else
                                        arr[indexRow, colIndex] = Convert.ToInt64(curvalue);
                                }
                                else
                                {
                                    arr[indexRow, colIndex] = curvalue;
                                }
                            }
                            colIndex++;

                        }
                        indexRow++;
                    }

                    // The data block starts at the first row after the header and covers one row
                    // per data row, e.g. 10 rows starting at row 7 fill rows 7 to 16.
                    xlRange = (Excel.Range)xlWorkSheet.Cells[rowCount, 1];
                    xlRange1 = (Excel.Range)xlWorkSheet.Cells[rowCount + data.Count - 1, keys.Count];

                    Excel.Range chartRange = xlWorkSheet.get_Range(xlRange, xlRange1);
                    // A single set_Value call copies the whole array into the block, and AutoFit
                    // then sizes the columns to the written values.
                    chartRange.set_Value(Type.Missing, arr);
                    chartRange.EntireColumn.AutoFit();
                    // Writing data - End

                    xlWorkBook.SaveAs(String.Format(@"{0}", savePath), Excel.XlFileFormat.xlOpenXMLWorkbook,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange,
                                             Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                    // These error-checking switches are set on the application after the save,
                    // just before the workbook closes.
                    xlApp.ErrorCheckingOptions.BackgroundChecking = false;
                    xlApp.ErrorCheckingOptions.InconsistentFormula = false;

                    xlApp.ErrorCheckingOptions.NumberAsText = false;
                    xlWorkBook.Close(Type.Missing, Type.Missing, Type.Missing);
                    xlApp.Quit();
                }
                return;
            }
            catch (Exception ex)
            {
                // On failure, the error is logged and placed in ViewBag, Excel is shut down, and
                // the exception is rethrown to the caller.
                Helper.GenClass.WriteToLog("SnsController(): RExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                CloseExcel(xlWorkBook, xlApp);
                throw ex;
            }
            finally
            {
                // Only the local references are cleared here; Excel is closed in the try or
                // catch block.
                xlApp = null;
                xlWorkSheet = null;
                xlWorkBook = null;
                xlRange = null;
                xlRange1 = null;
            }
        }

        /// <summary>
        /// Writes the cached SNS rows to an .xlsx under ~/ExcelFiles and builds either one header
        /// row, or two header rows when the column keys form underscore groups. It is called from
        /// Sns with the title, filter text and period.
        /// </summary>
        public void SExportToExcel(string fileName, string reportTitle, string criteria, string period)
        {
            Excel.Application xlApp = null;
            Excel.Workbook xlWorkBook = null;
            Excel.Worksheet xlWorkSheet = null;
            Excel.Range xlRange = null;
            Excel.Range xlRange1 = null;
            try
            {
                if (Session["Data"] != null)
                {
                    changeDescription = "Export to Excel";
                    userRepository.setAuditLog("Stock And Sales(SNS)", changeDescription);

                    // Only the file-name part of fileName is kept, so the save path stays inside
                    // ~/ExcelFiles.
                    string savePath = System.IO.Path.Combine(Server.MapPath("~/ExcelFiles"), System.IO.Path.GetFileName(fileName));
                    List<Dictionary<string, object>> data = ((List<Dictionary<string, Object>>)Session["Data"]);
                    // An empty cached list exits before Excel is started, so no file is written,
                    // although the audit entry above is already logged.
                    if (data.Count == 0)
                    {
                        return;
                    }
                    // Header names come from the first row's keys, and each row's values are
                    // placed by position in that same order.
                    List<string> keys = new List<string>(data.FirstOrDefault().Keys);

                    for (int i = 0; i < keys.Count; ++i)
                    {
                        if (keys[i].Contains("{") && keys[i].Contains("}"))
                        {
                            // The brace-enclosed part is cut out, e.g. "Qty{1}" has '{' at 3 and
                            // '}' at 5, so 3 characters are removed from index 3, leaving "Qty".
                            keys[i] = keys[i].Remove(keys[i].IndexOf('{'), keys[i].IndexOf('}') - keys[i].IndexOf('{') + 1);
                        }
                    }
                    // A server-side Excel instance is started; with DisplayAlerts off, SaveAs
                    // overwrites an existing file without a prompt.
                    xlApp = new Excel.Application();
                    xlApp.DisplayAlerts = false;


                    xlWorkBook = xlApp.Workbooks.Add(Type.Missing);
                    xlWorkSheet = (Excel.Worksheet)xlApp.ActiveSheet;

                    // rowCount is the last row used; with title, filter and period all present it
                    // reaches 3 before the headers.
                    int rowCount = 0;
                    //ReportTitle
                    if (!string.IsNullOrEmpty(reportTitle))
                    {
                        rowCount++;
                        // The sheet is named after the title, which Excel limits to 31 characters;
                        // the title passed from Sns has 28.
                        xlWorkSheet.Name = reportTitle;
                        xlWorkSheet.Range[xlWorkSheet.Cells[rowCount, 1], xlWorkSheet.Cells[rowCount, keys.Count]].Merge();
                        xlWorkSheet.Cells[rowCount, 1] = reportTitle; //  Start Setting Report Title

                    }
                    //End ReportTitle   
                    //FilterValues
                    if (!string.IsNullOrEmpty(criteria))
                    {
                        rowCount++;
                        xlWorkSheet.Range[xlWorkSheet.Cells[rowCount, 1], xlWorkSheet.Cells[rowCount, keys.Count]].Merge();
                        xlWorkSheet.Cells[rowCount, 1] = criteria;//Filters
                    }
                    //End FilterValues
                    //Criteria
                    if (!string.IsNullOrEmpty(period))
                    {
                        rowCount++;
                        xlWorkSheet.Range[xlWorkSheet.Cells[rowCount, 1], xlWorkSheet.Cells[rowCount, keys.Count]].Merge();
                        xlWorkSheet.Cells[rowCount, 1] = period; //criteria
                    }
                    //End Criteria

                    bool valid1 = false;
                    string col1 = string.Empty;

                    // Detects grouping: valid1 becomes true once two adjacent underscore keys
                    // share the same prefix, e.g. "KG_Opening" followed by "KG_Sales"; a key
                    // without an underscore resets the run.
                    foreach (string m in keys)
                    {
                        if (m.Contains("_"))
                        {
                            List<string> tmpKeyArray = new List<string>(m.Split('_'));
                            if (!string.IsNullOrEmpty(col1))
                            {
                                if (col1.Equals(tmpKeyArray[0]))
                                {
                                    valid1 = true;
                                }
                                else
                                {
                                    col1 = string.Empty;
                                }
                            }
                            col1 = tmpKeyArray[0];
                        }
                        else
                        {
                            col1 = string.Empty;
                        }
                    }
                    // dictCounts maps each top-level header to its number of grouped sub-columns,
                    // or 0 for a plain column; data1 holds the sub-column names and dataIndex
                    // their 1-based column positions.
                    Dictionary<string, int> dictCounts = new Dictionary<string, int>();
                    List<string> data1 = new List<string>();
                    List<int> dataIndex = new List<int>();
                    int cntnt = 0;
                    if (valid1)
                    {

                        // For keys [Dealer, KG_Opening, KG_Sales], this gives dictCounts
                        // {Dealer:0, KG:2}, data1 [Opening, Sales] and dataIndex [2, 3].
                        foreach (string m in keys)
                        {
                            cntnt++;
                            if (m.Contains("_"))
                            {
                                List<string> tmpKeyArray = new List<string>(m.Split('_'));
                                string colValue1 = string.Empty;
                                string colValue2 = string.Empty;

                                colValue1 = (tmpKeyArray[0]);
                                colValue2 = (tmpKeyArray[1]);

                                // Adjacent or not, every key with the same prefix adds one to that
                                // prefix's count; only the first two underscore parts are used.
                                if (!dictCounts.Keys.Contains(colValue1))
                                {
                                    dictCounts.Add(colValue1, 1);
                                }
                                else
                                {
                                    dictCounts[colValue1] = dictCounts[colValue1] + 1;
                                }
                                data1.Add(colValue2);
                                dataIndex.Add(cntnt);

                            }
                            else
                            {
                                // Adding a plain key throws ArgumentException if that name is
                                // already present, e.g. when it equals an earlier group prefix.
                                dictCounts.Add(m, 0);
                            }
                        }
                        // Leaves one empty row after the banners and puts the group header row
                        // below it, e.g. after 3 banner rows the group row is row 5.
                        rowCount = rowCount + 2;

                        int tmpCount = 0; int tmpDictCount = 1;
                        //Set Header Rows
                        foreach (KeyValuePair<string, int> dict in dictCounts)
                        {
                            tmpDictCount = tmpCount + 1;
                            if (dict.Value.ToString().Equals("0"))
                            {
                                tmpCount = tmpCount + 1;
                            }
                            else
                            {
                                tmpCount = tmpCount + Convert.ToInt16(dict.Value);
                            }
                            // A group's label is written in the group's last column, e.g. "KG"
                            // with a count of 2 starting at column 2 lands in column 3.
                            xlWorkSheet.Cells[rowCount, tmpCount] = dict.Key.ToString();

                            xlWorkSheet.Range[xlWorkSheet.Cells[rowCount, tmpCount], xlWorkSheet.Cells[rowCount, tmpCount]].Font.Bold = true;
                            // Centering is applied to every cell from the group's first column to
                            // its last, while the bold and the border go on the labelled cell
                            // only.
                            xlWorkSheet.Range[xlWorkSheet.Cells[rowCount, tmpDictCount], xlWorkSheet.Cells[rowCount, tmpCount]].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            Excel.Borders borders = xlWorkSheet.Range[xlWorkSheet.Cells[rowCount, tmpCount], xlWorkSheet.Cells[rowCount, tmpCount]].Borders;
                            borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                            borders.Weight = 2d;
                        }
                        // The sub-header row follows the group row, e.g. row 6, and it matches the
                        // frozen split at row 6 when all three banners exist.
                        rowCount++;
                        tmpDictCount = 0; tmpCount = 0;
                        // Each sub-column name goes to its recorded 1-based column, so Opening
                        // goes to column 2 and Sales to column 3 in the example.
                        foreach (int m in dataIndex)
                        {
                            xlWorkSheet.Cells[rowCount, m] = data1[tmpDictCount];
                            xlWorkSheet.Range[xlWorkSheet.Cells[rowCount, m], xlWorkSheet.Cells[rowCount, m]].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            xlWorkSheet.Range[xlWorkSheet.Cells[rowCount, m], xlWorkSheet.Cells[rowCount, m]].Font.Bold = true;
                            Excel.Borders border = xlWorkSheet.Range[xlWorkSheet.Cells[rowCount, m], xlWorkSheet.Cells[rowCount, m]].Borders;
                            border.LineStyle = Excel.XlLineStyle.xlContinuous;
                            border.Weight = 2d;

                            tmpDictCount++;

                        }
                        // A second pass merges each plain column's group-row and sub-header cells
                        // into one tall bordered cell, skipping past the columns a group occupies.
                        tmpCount = 0; tmpDictCount = 0;
                        foreach (KeyValuePair<string, int> dict in dictCounts)
                        {
                            if (dict.Value.ToString().Equals("0"))
                            {
                                tmpCount++;
                                Excel.Range newRange = xlWorkSheet.Range[xlWorkSheet.Cells[rowCount - 1, tmpCount], xlWorkSheet.Cells[rowCount, tmpCount]];
                                newRange.Merge(Type.Missing);
                                Excel.Borders border = newRange.Borders;
                                border.LineStyle = Excel.XlLineStyle.xlContinuous;
                                border.Weight = 2d;
                                newRange.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            }
                            else
                            {
                                tmpCount = tmpCount + Convert.ToInt16(dict.Value);
                            }
                        }
                    }
                    else
                    {
                        // Without grouping, one header row holds all key names directly below the
                        // banners.
                        for (int i = 0; i < keys.Count; i++)
                        {
                            //write column name           
                            if (i == 0)
                            {
                                rowCount++;
                            }
                            xlWorkSheet.Cells[rowCount, i + 1] = keys[i];
                            xlWorkSheet.Cells[rowCount, i + 1].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                            Excel.Borders borders = xlWorkSheet.Range[xlWorkSheet.Cells[rowCount, i + 1], xlWorkSheet.Cells[rowCount, i + 1]].Borders;
                            borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                            borders.Weight = 2d;
                        }
                    }


                    for (int i = 0; i < keys.Count; i++)
                    {
                        // The window is split after row 6 and frozen, keeping the top six rows
                        // visible while scrolling.
                        xlWorkSheet.Application.ActiveWindow.SplitRow = 6;
                        xlWorkSheet.Application.ActiveWindow.FreezePanes = true;
                    }
                    //Set Header Rows - End
                    rowCount++;

                    //Write data - Start
                    object[,] arr = new object[data.Count, keys.Count];

                    // The data is collected into a two-dimensional array so the whole block is
                    // written in one call.
                    int indexRow = 0;
                    int colIndex = 0;
                    string curvalue = string.Empty;

                    foreach (Dictionary<string, object> row in data)
                    {
                        colIndex = 0;
                        // Values are placed by their position in each row's enumeration, so every
                        // row needs the first row's key order, and no row may hold more entries
                        // than there are keys.
                        foreach (KeyValuePair<string, object> col in row)
                        {

                            if (!string.IsNullOrEmpty(Convert.ToString(col)))
                            {
                                curvalue = col.Value.ToString();

                                // A "supervisor" column, in any letter case, is title-cased, e.g.
                                // "JOHN SMITH" becomes "John Smith".
                                if (col.Key.ToLower() == "supervisor")
                                { curvalue = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(curvalue.ToLower()); }

                                // Any value containing this marker is replaced by the text GRAND
                                // TOTAL.
                                if (curvalue.Contains("ZZZZZ"))
                                {
                                    curvalue = "GRAND TOTAL";
                                }

                                // Values that IsNumber accepts are stored as decimal when they
                                // contain a dot and as long otherwise, e.g. "12.50" becomes 12.50
                                // and "40" becomes 40, so Excel stores them as numbers.
                                if (commonController.IsNumber(curvalue))
                                {
                                    if (curvalue.Contains("."))
                                        arr[indexRow, colIndex] = Convert.ToDecimal(curvalue);
                                    else
                                        arr[indexRow, colIndex] = Convert.ToInt64(curvalue);
                                }
                                else
                                {
                                    arr[indexRow, colIndex] = curvalue;
                                }
                            }
                            colIndex++;

                        }
                        indexRow++;
                    }

                    // The block runs from the first data row down one row per record and across
                    // one column per key.
                    xlRange = (Excel.Range)xlWorkSheet.Cells[rowCount, 1];
                    xlRange1 = (Excel.Range)xlWorkSheet.Cells[rowCount + data.Count - 1, keys.Count];

                    Excel.Range chartRange = xlWorkSheet.get_Range(xlRange, xlRange1);
                    // A single set_Value call copies the whole array, and AutoFit then sizes the
                    // columns to the written values.
                    chartRange.set_Value(Type.Missing, arr);
                    chartRange.EntireColumn.AutoFit();
                    // Writing data - End

                    xlWorkBook.SaveAs(String.Format(@"{0}", savePath), Excel.XlFileFormat.xlOpenXMLWorkbook,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange,
                                             Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                    // The workbook is closed after the save and Excel is quit, so no instance
                    // stays running after a successful export.
                    xlWorkBook.Close(Type.Missing, Type.Missing, Type.Missing);
                    xlApp.Quit();
                }
                return;
            }
            catch (Exception ex)
            {
                // On failure, the error is logged and put in ViewBag, Excel is shut down, and the
                // exception is rethrown to Sns.
                Helper.GenClass.WriteToLog("SnsController(): SExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                // The workbook is closed without saving and Excel is quit, so an aborted export
                // leaves no running instance behind.
                CloseExcel(xlWorkBook, xlApp);
                throw ex;
            }
            finally
            {
                // Only the local references are cleared here; Excel is closed in the try or
                // catch block.
                xlApp = null;
                xlWorkSheet = null;
                xlWorkBook = null;
                xlRange = null;
                xlRange1 = null;
            }
        }
        /// <summary>
        /// Best-effort shutdown for the export error paths: each step is skipped when its object is
        /// null, and any exception it throws is swallowed so the caller's original error is the one
        /// rethrown.
        /// </summary>
        private static void CloseExcel(Excel.Workbook xlWorkBook, Excel.Application xlApp)
        {
            // Passing false discards unsaved changes, so no save prompt can block the close.
            try { if (xlWorkBook != null) { xlWorkBook.Close(false, Type.Missing, Type.Missing); } } catch { }
            try { if (xlApp != null) { xlApp.Quit(); } } catch { }
        }
        /// <summary>
        /// Returns a workbook from ~/ExcelFiles; only the file-name part of path picks the file,
        /// and fileName sets the name the browser sees.
        /// </summary>
        public FilePathResult GetFileFromDisk(string fileName, string path)
        {
            try
            {
                // Any directory part of path is dropped, so only files directly in ~/ExcelFiles
                // can be returned.
                string filePath = Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(path));
                return File(filePath, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", fileName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


    }
}

/*
 * Serves the dealer heat map report and its Excel exports, and keeps the report's state in session
 * between requests. The POST action checks the radio choice and dates, stores the posted checkbox
 * selections in Session["SelectedValues"], clears the cached rows and filter text, and redirects
 * to the GET action with its inputs as query values. When cmd is set, the GET action either loads
 * rows from HeatMapRepository for a window ending at toDate, caches them in Session["Data"] and
 * pages them, or, with cmd "excel", builds an .xlsx from those cached rows into ~/ExcelFiles
 * through Excel interop, which Download then serves by name. The Excel export therefore needs an
 * earlier data load to have filled Session["Data"], and it reads Session["SelectedFiltersStr"] and
 * Session["dayMonth"]. ExportToExcell writes the same cached rows as an HTML table straight to the
 * response.
 */
using JALTELIO.Helper;
using JALTELIO.Models;
using JALTELIO.Repository;
using Microsoft.Office.Interop.Excel;
using PagedList;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace JALTELIO.Controllers
{
    public class DealerHeatMapController : Controller
    {
        /// <summary>
        /// Audit text. The GET data load and ExportToExcel build it up and pass it to
        /// userRepository.setAuditLog.
        /// </summary>
        string changeDescription = string.Empty;
        /// <summary>
        /// Used only to write audit log entries, once per fresh data load and once per Excel
        /// export.
        /// </summary>
        UserRepository userRepository = new UserRepository();
        /// <summary>
        /// Used only for its IsNumber check, which decides whether an exported cell value is
        /// written as a number or as text.
        /// </summary>
        CommonController commonController = new CommonController();

        /// <summary>
        /// Reached by the redirect from the POST action, and by paging links. The query values
        /// decide whether it loads data, pages cached data, exports, or only renders an empty page.
        /// </summary>
        [HttpGet]
        [Authorize]
        public ActionResult DealerHeatMap(int? page, string type, string txtSearch, string fromDate, string toDate, string cmd, string did, string validatedDealers, string noBusiness, string radioGroup)
        {
            // Used only to put the login name into the export file name.
            LoginRepository userLogin = new LoginRepository();
            // Set from the "on" checkbox values before the repository query. They stay false when
            // the boxes are absent.
            bool check = false;
            bool checkNBusiness = false;
            // The expiry check runs before any session value is read, so the casts further down
            // never see an expired session.
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }
            // Stays null when cmd is empty, when the query returns no rows, or when an exception
            // is caught. In those cases the view gets a null model.
            IPagedList<Dictionary<string, object>> listData = null;
            // A non-empty type clears the cached selections, rows and filter text, and records the
            // type as Session["MenuType"].
            if (!string.IsNullOrEmpty(type))
            {
                Session["SelectedValues"] = null;
                Session["Data"] = null;
                Session["SelectedFiltersStr"] = null;
                Session["MenuType"] = type;
            }
            // With no cmd, nothing is loaded and the view renders with no data.
            if (!string.IsNullOrEmpty(cmd))
            {
                try
                {
                    // "excel" exports the rows already cached in Session["Data"]. Any other
                    // non-empty cmd takes the load-or-page branch.
                    if (!string.IsNullOrEmpty(cmd) && cmd.Equals("excel"))
                    {
                        string fileName = string.Empty;
                        string reportTitle = string.Empty;
                        string criteria = string.Empty;
                        string period = string.Empty;
                        // The name is the login name, then "_Dealer_Heat_Map__", then a day,
                        // abbreviated month, four-digit year and 12-hour clock time with no AM/PM
                        // marker, ending in .xlsx.
                        fileName = string.Format("{0}_Dealer_Heat_Map__{1}.xlsx", userLogin.getUserLoginName(), Convert.ToString(DateTime.Now.ToString("ddMMMyyyyhhmmss")));
                        reportTitle = "Heat Map";
                        // A checked HTML checkbox with no value attribute posts "on". Any other
                        // value, or no value, is reported as NO in the criteria line.
                        if (!string.IsNullOrEmpty(validatedDealers))
                        {
                            if (validatedDealers.Equals("on"))
                            {
                                criteria += " Validated Dealers : YES, ";
                            }
                            else
                            {
                                criteria += " Validated Dealers : NO, ";
                            }
                        }
                        else
                        {
                            criteria += " Validated Dealers : NO, ";
                        }
                        if (!string.IsNullOrEmpty(noBusiness))
                        {
                            if (noBusiness.Equals("on"))
                            {
                                criteria += " No Business : YES, ";
                            }
                            else
                            {
                                criteria += " No Business : NO, ";
                            }
                        }
                        else
                        {
                            criteria += " No Business : NO, ";
                        }
                        // Only radioGroup "2" adds a period to the criteria. It also sets
                        // Session["dayMonth"] to "month", which changes the legend wording in
                        // ExportToExcel. Once set, that session value stays for later exports.
                        if (!string.IsNullOrEmpty(radioGroup) && !radioGroup.Equals("1"))
                        {
                            if (!string.IsNullOrEmpty(radioGroup) && radioGroup.Equals("2"))
                            {
                                Session["dayMonth"] = "month";
                                criteria = criteria + " (Month Wise - " + string.Format(" Period : {0} to {1}), ", fromDate, toDate);
                            }

                        }
                        // Appends the filter text the data-loading branch saved, so the sheet
                        // lists the same filters that produced the cached rows.
                        if (Session["SelectedFiltersStr"] != null)
                        {
                            criteria += (string)Session["SelectedFiltersStr"];
                        }
                        // The period argument stays empty, so no separate period row is written.
                        // The month period is already part of criteria.
                        ExportToExcel(fileName, reportTitle, criteria, period);
                        // Returns only the file name as plain text. Download serves a file of that
                        // name from the same ~/ExcelFiles folder.
                        return Content(fileName);
                    }
                    else
                    {
                        // Both lines give the requested page, or 1 when no page is passed.
                        int pageSize = GenClass.getPageSize();
                        int pageNumber = (page ?? 1);
                        pageNumber = page.HasValue ? Convert.ToInt32(page) : 1;
                        string roleId = string.Empty;
                        string sFranchise = string.Empty;
                        string sRegion = string.Empty;
                        string sDealer = string.Empty;
                        bool selectAllFranchise = false;
                        bool selectAllRegion = false;
                        bool selectAllDealer = false;
                        Models.AllCheckModel model;
                        CheckboxRepository checkboxRepository;
                        HeatMapRepository userHeatMapRepository = new HeatMapRepository();
                        // Selections exist only after a POST stored them. Without them the
                        // franchise, region and dealer filters stay empty strings.
                        if (Session["SelectedValues"] != null)
                        {
                            checkboxRepository = new CheckboxRepository();
                            checkboxRepository.strMenuType = type;
                            model = checkboxRepository.getCheckSessionModel();
                            // If Dealer is selected then get all data based on dealer, other values are ignored.
                            if (!string.IsNullOrEmpty(did) && !string.IsNullOrEmpty(txtSearch))
                            {
                                // An empty string stands for "no filter". When a whole list was
                                // selected with "all", that filter is cleared rather than sending
                                // every ID.
                                checkboxRepository.getSelectedId(model, out sFranchise, out sRegion, out sDealer);
                                checkboxRepository.checkForAllSelection(out selectAllFranchise, out selectAllRegion, out selectAllDealer);
                                if (selectAllFranchise) { sFranchise = string.Empty; }
                                if (selectAllRegion) { sRegion = string.Empty; }
                                if (selectAllDealer) { sDealer = string.Empty; }
                                // The searched dealer ID replaces the dealer selection. sFranchise
                                // and sRegion keep the values derived from the selection above.
                                sDealer = did;
                            }
                            else
                            {
                                checkboxRepository.getSelectedId(model, out sFranchise, out sRegion, out sDealer);
                                checkboxRepository.checkForAllSelection(out selectAllFranchise, out selectAllRegion, out selectAllDealer);
                                if (selectAllFranchise) { sFranchise = string.Empty; }
                                if (selectAllRegion) { sRegion = string.Empty; }
                                if (selectAllDealer) { sDealer = string.Empty; }
                            }
                        }
                        // Cached rows are reused for paging, so moving between pages neither
                        // re-queries nor writes another audit entry. The POST action and a
                        // non-empty type clear the cache.
                        if (Session["Data"] == null)
                        {
                            if (!string.IsNullOrEmpty(validatedDealers) && validatedDealers.Equals("on"))
                            {
                                check = true;
                            }
                            if (!string.IsNullOrEmpty(noBusiness) && noBusiness.Equals("on"))
                            {
                                checkNBusiness = true;
                            }
                            string strFilters = string.Empty;
                            string franchiseName = string.Empty;
                            string regionName = string.Empty;
                            string dealerId = string.Empty;
                            string dealerName = string.Empty;

                            // Audit text records the No Business choice and, for month-wise
                            // requests, the period as given in the request, before fromDate is
                            // replaced below.
                            changeDescription = "View Report";
                            if (checkNBusiness)
                            {
                                changeDescription += " No Business : YES, ";
                            }
                            else
                            {
                                changeDescription += " No Business : NO ";
                            }
                            if (!string.IsNullOrEmpty(radioGroup) && radioGroup.Equals("2"))
                            {
                                changeDescription = changeDescription + " (Month Wise - " + string.Format(" Period : {0} to {1}), ", fromDate, toDate);
                            }

                            // The same filter description goes into the audit text and into
                            // Session["SelectedFiltersStr"], which the Excel criteria line appends
                            // later.
                            if (Session["SelectedValues"] != null)
                            {
                                CheckboxRepository checkboxRepository2 = new CheckboxRepository();
                                model = checkboxRepository2.getCheckSessionModel();
                                // If Dealer is selected then get all data based on dealer, other values are ignored.
                                if (!string.IsNullOrEmpty(did) && !string.IsNullOrEmpty(txtSearch))
                                {
                                    // For a dealer search the filter text names only the searched
                                    // dealer. getSelectedFilter still supplies the franchise,
                                    // region and dealer names stored in session below.
                                    strFilters = strFilters + " SELECTED DEALERS : " + txtSearch;
                                    checkboxRepository2.getSelectedFilter(model, sFranchise, sRegion, sDealer, out roleId, out franchiseName, out regionName, out dealerName);
                                }
                                else
                                {
                                    checkboxRepository2.getSelectedFiltersString(model, sFranchise, sRegion, sDealer, out roleId, out strFilters);
                                    checkboxRepository2.getSelectedFilter(model, sFranchise, sRegion, sDealer, out roleId, out franchiseName, out regionName, out dealerName);
                                }
                                if (!string.IsNullOrEmpty(strFilters))
                                {
                                    changeDescription += strFilters;
                                    Session["SelectedFiltersStr"] = strFilters;
                                }
                                else
                                {
                                    Session["SelectedFiltersStr"] = null;
                                }
                            }
                            else
                            {
                                Session["SelectedFiltersStr"] = null;
                            }
                            // One audit entry per fresh load. Paging from the cache does not reach
                            // this call.
                            userRepository.setAuditLog("Heat-Map", changeDescription, null, null, null, null);
                            string year = "";
                            string month;
                            DateTime thisDate1;
                            DateTime nextMonthDate;
                            // Whatever fromDate was posted, the window is rebuilt to end at toDate
                            // and start on the first day of the month after toDate's month, one
                            // year earlier. For example, a toDate in March of year Y gives
                            // "01-Apr-" and Y-1. Convert.ToDateTime parses with the current
                            // culture and throws on a null or unreadable toDate, which the catch
                            // below reports.
                            thisDate1 = Convert.ToDateTime(toDate);
                            nextMonthDate = thisDate1.AddMonths(1);
                            month = nextMonthDate.ToString("MMM");
                            year = thisDate1.AddYears(-1).Year.ToString();
                            fromDate = "01-" + month + "-" + year;
                            // The query is always month-wise, whatever radio value was posted.
                            radioGroup = "2";
                            // Get Dealer Heat Map Web Report
                            var data1 = userHeatMapRepository.GetDealerWiseDataStatus(fromDate, toDate, radioGroup, sFranchise, check, checkNBusiness, sDealer,sRegion);

                            // Stored in session for later requests. Nothing else in this
                            // controller reads these keys.
                            Session["HeatMapselectedFranchise"] = franchiseName;
                            Session["HeatMapselectedRegion"] = regionName;
                            Session["HeatMapselectedDealer"] = dealerName;

                            Session["HeatMapfromDate"] = fromDate;
                            Session["HeatMaptoDate"] = toDate;

                            // An empty result leaves Session["Data"] unset, so the next request
                            // queries again instead of paging an empty cache.
                            if (data1 != null && data1.Count == 0)
                            {
                                ViewBag.ErrorMsg = "No records found!";
                            }
                            else
                            {
                                listData = data1.ToPagedList(pageNumber, pageSize);
                                Session["Data"] = data1;
                            }
                        }
                        else
                        {
                            // Cached rows are paged in memory with the page size from GenClass.
                            listData = ((List<Dictionary<string, object>>)Session["Data"]).ToPagedList(pageNumber, pageSize);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logged and shown on the page. The view still renders with whatever listData
                    // holds, usually null.
                    GenClass.WriteToLog("HeatMapController(): Index - Get() :  " + ex.Message);
                    ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                }
            }
            return View(listData);
        }
        /// <summary>
        /// Post-redirect-get: on success this action only stores state in session and redirects, so
        /// refreshing the result page repeats the GET and not the form post.
        /// </summary>
        [HttpPost]
        public ActionResult DealerHeatMap(FormCollection form, AllCheckModel model, string txtSearch, string fromDate, string toDate, string cmd, string did, string radioGroup, string validatedDealers, string noBusiness)
        {
            try
            {
                // Matters only when this action returns View() directly on a validation error.
                ViewBag.type = cmd;
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }
                // Radio value "1" needs no dates. Any other value needs both dates, and a missing
                // radio value is rejected.
                if (!string.IsNullOrEmpty(radioGroup))
                {
                    if (!radioGroup.Equals("1"))
                    {
                        if (string.IsNullOrEmpty(fromDate) || string.IsNullOrEmpty(toDate))
                        {
                            ViewBag.ErrorMsg = "Please select From Date & To Date";
                            // Returns the view without a model, so the page shows only the
                            // message.
                            return View();
                        }
                    }
                    CheckboxRepository checkbox = new CheckboxRepository();
                    // Stores the posted checkbox state for the GET action and clears the cached
                    // rows and filter text, so the next GET runs a fresh query with these
                    // selections.
                    Session["SelectedValues"] = checkbox.setFormValues(form);
                    Session["Data"] = null;
                    Session["SelectedFiltersStr"] = null;
                }
                else
                {
                    ViewBag.ErrorMsg = "Please select radio button";
                    return View();
                }
            }
            catch (Exception ex)
            {
                // After logging, execution continues to the redirect below.
                GenClass.WriteToLog("DealerHeatMapController(): DealerHeatMap - Post() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
            }
            // cmd is passed as both type and cmd. This carries every posted filter into the query
            // string that the GET action reads.
            return RedirectToAction("DealerHeatMap", new
            {
                type = cmd,
                txtSearch = txtSearch,
                fromDate = fromDate,
                toDate = toDate,
                cmd = cmd,
                did = did,
                validatedDealers = validatedDealers,
                noBusiness = noBusiness,
                radioGroup = radioGroup
            });
        }


        /// <summary>
        /// Path.GetFileName drops any directory part of the requested name, so the file is always
        /// looked up directly in ~/ExcelFiles. The requested name is also used as the download
        /// name.
        /// </summary>
        [HttpGet]
        [Authorize]
        public virtual ActionResult Download(string file)
        {
            // Build the file path.
            var filepath = System.IO.Path.Combine(Server.MapPath("~/ExcelFiles"), System.IO.Path.GetFileName(file));
            // Return the file.
            return File(filepath, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file);
        }
        /// <summary>
        /// Writes the rows cached in Session["Data"] to an .xlsx on disk through Excel COM
        /// automation, in order: optional title, criteria and period rows merged across all
        /// columns, a two-row colour legend, a header of one or two rows, then the data block.
        /// Cells whose value is 0 or 1 are coloured red or green instead of holding the number.
        /// [NonAction] keeps MVC from routing requests to it.
        /// </summary>
        [NonAction]
        public void ExportToExcel(string fileName, string reportTitle, string criteria, string period)
        {
            string dir = System.IO.Path.Combine(Server.MapPath("~/Images/JALTELIOImages"), "redFlag.jpg");
            // Starts as null so the catch and finally blocks can tell whether Excel was ever
            // started.
            _Application excel = null;
            _Workbook excelWorkbook;
            _Worksheet excelSheet;
            Range excelRange, excelRange1;
            try
            {
                // Without cached rows no workbook is created and the method returns without
                // writing a file.
                if (Session["Data"] != null)
                {
                    changeDescription = "Export to Excel";
                    userRepository.setAuditLog("Dealer Heat-Map", changeDescription, null, null, null, null);

                    string path = System.IO.Path.Combine(Server.MapPath("~/ExcelFiles"), fileName);
                    List<Dictionary<string, object>> list = (List<Dictionary<string, object>>)Session["Data"];
                    // Column headers come from the first row's keys, in its order. Every row's
                    // values are later placed by position, so all rows are expected to have the
                    // same keys in the same order.
                    List<string> columnNames = new List<string>(list.FirstOrDefault().Keys);
                    for (int i = 0; i < columnNames.Count; i++)
                    {
                        // Removes the first "{...}" segment from a header. For example, "A{x}_B"
                        // becomes "A_B". Only that first brace pair is removed.
                        if (columnNames[i].Contains("{") && columnNames[i].Contains("}"))
                        {
                            columnNames[i] = columnNames[i].Remove(columnNames[i].IndexOf('{'), columnNames[i].IndexOf('}') - columnNames[i].IndexOf('{') + 1);
                        }
                    }
                    excel = new Application();
                    // With alerts off, Excel shows no dialogs during the automated build and save.
                    excel.DisplayAlerts = false;
                    excelWorkbook = excel.Workbooks.Add(Type.Missing);
                    excelSheet = (_Worksheet)excelWorkbook.ActiveSheet;
                    // Tracks the 1-based sheet row. Each optional title, criteria or period line
                    // moves it down by one before writing.
                    int currentRow = 0;
                    if (!string.IsNullOrEmpty(reportTitle))
                    {
                        currentRow++;
                        excelSheet.Name = reportTitle;
                        // Merged across as many columns as the data has, so the title spans the
                        // table's width.
                        excelSheet.Range[excelSheet.Cells[currentRow, 1], excelSheet.Cells[currentRow, columnNames.Count]].Merge();
                        excelSheet.Cells[currentRow, 1] = reportTitle;

                    }
                    if (!string.IsNullOrEmpty(criteria))
                    {
                        currentRow++;
                        excelSheet.Range[excelSheet.Cells[currentRow, 1], excelSheet.Cells[currentRow, columnNames.Count]].Merge();
                        excelSheet.Cells[currentRow, 1] = criteria;
                    }
                    if (!string.IsNullOrEmpty(period))
                    {
                        currentRow++;
                        excelSheet.Range[excelSheet.Cells[currentRow, 1], excelSheet.Cells[currentRow, columnNames.Count]].Merge();
                        excelSheet.Cells[currentRow, 1] = period;
                    }
                    // Legend wording. It says "day/month" unless Session["dayMonth"] holds a
                    // value, for example "month" after a month-wise export request.
                    string text = "No Data has been uploaded for the day/month";
                    string text1 = "Data has been uploaded for the day/month";
                    if (Session["dayMonth"] != null)
                    {
                        text = "No Data has been uploaded for the " + Convert.ToString(Session["dayMonth"]);
                        text1 = "Data has been uploaded for the " + Convert.ToString(Session["dayMonth"]);

                    }
                    // Leaves one blank row, then writes a red cell for "no data" and a green
                    // (#92d050) cell for "data uploaded". These match the colours used for 0 and 1
                    // values in the data block.
                    currentRow = currentRow + 2;
                    excelSheet.Cells[currentRow, 2] = text;
                    excelSheet.Cells[currentRow, 1].Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red);
                    var range = excelSheet.Cells[currentRow, 1].Borders;
                    range.LineStyle = XlLineStyle.xlContinuous;
                    range.Weight = 2d;
                    currentRow = currentRow + 1;
                    excelSheet.Cells[currentRow, 1].Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.ColorTranslator.FromHtml("#92d050"));
                    excelSheet.Cells[currentRow, 2] = text1;

                    var range22 = excelSheet.Cells[currentRow, 1].Borders;
                    range22.LineStyle = XlLineStyle.xlContinuous;
                    range22.Weight = 2d;
                    currentRow = currentRow + 1;
                    // Decides between a one-row and a two-row header. mergeParent becomes true
                    // only if two neighbouring columns share the text before their first '_'. For
                    // example, "A_x","A_y" sets it, while "A_x","B_y" does not.
                    string prevDivision = string.Empty;
                    bool mergeParent = false;
                    foreach (string item in columnNames)
                    {
                        if (item.Contains("_"))
                        {
                            List<string> arr = new List<string>(item.Split('_'));
                            if (!string.IsNullOrEmpty(prevDivision))
                            {
                                if (prevDivision.Equals(arr[0]))
                                {
                                    mergeParent = true;
                                }
                                else
                                {
                                    prevDivision = string.Empty;
                                }
                            }
                            prevDivision = arr[0];
                        }
                        else
                        {
                            prevDivision = string.Empty;
                        }
                    }
                    // pDictionary maps each group prefix to its number of sub-columns, and each
                    // plain column to 0. cList holds the sub-column names in order.
                    // ignoreMergeColumn holds their 1-based column positions.
                    Dictionary<string, int> pDictionary = new Dictionary<string, int>();
                    List<string> cList = new List<string>();
                    List<int> ignoreMergeColumn = new List<int>();
                    int currIndex = 0;
                    if (mergeParent == true)
                    {
                        foreach (string item in columnNames)
                        {
                            currIndex++;
                            if (item.Contains("_"))
                            {
                                // Only the text between the first and second '_' becomes the
                                // sub-column name. For example, "A_b_c" yields group "A" and
                                // sub-column "b".
                                List<string> arr = new List<string>(item.Split('_'));
                                string key = string.Empty;
                                string value = string.Empty;
                                key = arr[0];
                                value = arr[1];
                                if (!pDictionary.Keys.Contains(key))
                                {
                                    pDictionary.Add(key, 1);
                                }
                                else
                                {
                                    pDictionary[key] = pDictionary[key] + 1;
                                }
                                cList.Add(value);
                                ignoreMergeColumn.Add(currIndex);
                            }
                            else
                            {
                                pDictionary.Add(item, 0);
                            }
                        }
                        // First header row. Each group is written once and merged across as many
                        // columns as it has sub-columns, and a plain column takes one column. For
                        // example, "Dealer","A_x","A_y","B_z" gives {Dealer:0, A:2, B:1}, so
                        // Dealer goes in column 1, A is merged over columns 2–3, and B sits in
                        // column 4.
                        currentRow++;
                        int runningWidth = 0;
                        int initialWidth1 = 1;
                        foreach (KeyValuePair<string, int> kp in pDictionary)
                        {
                            initialWidth1 = runningWidth + 1;
                            // Compares the count with zero: a plain column is one column wide.
                            if (kp.Value.ToString().Equals("0"))
                            {
                                runningWidth = runningWidth + 1;
                            }
                            else
                            {
                                runningWidth = runningWidth + Convert.ToInt16(kp.Value);
                            }

                            excelSheet.Cells[currentRow, initialWidth1] = kp.Key.ToString();
                            excelSheet.Range[excelSheet.Cells[currentRow, initialWidth1], excelSheet.Cells[currentRow, runningWidth]].Merge();
                            excelSheet.Range[excelSheet.Cells[currentRow, initialWidth1], excelSheet.Cells[currentRow, runningWidth]].HorizontalAlignment = XlHAlign.xlHAlignCenter;
                            var range2 = excelSheet.Range[excelSheet.Cells[currentRow, initialWidth1], excelSheet.Cells[currentRow, runningWidth]].Borders;
                            range2.LineStyle = XlLineStyle.xlContinuous;
                            range2.Weight = 2d;
                        }
                        // Second header row. Each sub-column name goes back to its original column
                        // position. runningWidth is reused as the index into cList. In the example
                        // above, x, y and z land in columns 2, 3 and 4.
                        currentRow++;
                        runningWidth = 0;
                        foreach (int index in ignoreMergeColumn)
                        {
                            excelSheet.Cells[currentRow, index] = cList[runningWidth];
                            excelSheet.Cells[currentRow, index].HorizontalAlignment = XlHAlign.xlHAlignCenter;
                            var range2 = excelSheet.Range[excelSheet.Cells[currentRow, index], excelSheet.Cells[currentRow, index]].Borders;
                            range2.LineStyle = XlLineStyle.xlContinuous;
                            range2.Weight = 2d;
                            runningWidth++;
                        }
                        // Walks the same column layout again and merges each plain column's cell
                        // down across both header rows, so headers such as Dealer fill the space
                        // that groups split into two rows.
                        initialWidth1 = 0;
                        runningWidth = 0;
                        foreach (KeyValuePair<string, int> kp in pDictionary)
                        {
                            if (kp.Value.ToString().Equals("0"))
                            {
                                initialWidth1 = initialWidth1 + 1;
                                var rng = excelSheet.Range[excelSheet.Cells[currentRow - 1, initialWidth1], excelSheet.Cells[currentRow, initialWidth1]];
                                rng.Merge();
                                var range2 = rng.Borders;
                                range2.LineStyle = XlLineStyle.xlContinuous;
                                range2.Weight = 2d;
                                rng.VerticalAlignment = XlVAlign.xlVAlignCenter;
                            }
                            else
                            {
                                initialWidth1 = initialWidth1 + Convert.ToInt16(kp.Value);
                            }
                        }
                    }
                    else
                    {
                        // No grouped neighbours, so every column name goes into a single header
                        // row with a border.
                        for (int i = 0; i < columnNames.Count; i++)
                        {
                            if (i == 0)
                            {
                                currentRow++;
                            }
                            excelSheet.Cells[currentRow, (i + 1)] = columnNames[i];
                            excelSheet.Cells[currentRow, (i + 1)].VerticalAlignment = XlVAlign.xlVAlignCenter;
                            var range1 = excelSheet.Cells[currentRow, (i + 1)].Borders;
                            range1.LineStyle = XlLineStyle.xlContinuous;
                            range1.Weight = 2d;
                        }
                    }
                    // Cells holding 0 (N) or 1 (Y) are recorded as one-entry row→column maps and
                    // coloured only after the bulk write, because the array write leaves them
                    // empty.
                    List<Dictionary<int, int>> dictListN = new List<Dictionary<int, int>>();
                    List<Dictionary<int, int>> dictListY = new List<Dictionary<int, int>>();
                    currentRow++;
                    // secCurrentRow is the sheet row of the row being converted, while counter1 is
                    // its index in valArray. Both advance together.
                    int secCurrentRow = currentRow;
                    // The whole data block is filled in memory and written in a single set_Value
                    // call rather than cell by cell through COM.
                    object[,] valArray = new object[list.Count, columnNames.Count];
                    int counter1 = 0;
                    int counter2 = 0;
                    string value1 = string.Empty;
                    foreach (Dictionary<string, object> item in list)
                    {
                        counter2 = 0;
                        foreach (KeyValuePair<string, object> kp in item)
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(kp)))
                            {
                                value1=string.Empty;
                                value1 = Convert.ToString(kp.Value);
                                // In the column keyed by a single space, "false" is shown as "N"
                                // and any other value leaves the cell blank.
                                if (kp.Key.Equals(" "))
                                {
                                    if (value1.Equals("false"))
                                    {
                                        valArray[counter1, counter2] = "N";
                                    }
                                }
                                else if (!kp.Key.Contains("Lag Invoice Days") && !kp.Key.Contains("Lag Upload Days"))
                                {
                                    if (!value1.Equals("0") && !value1.Equals("1"))
                                    {
                                        if (commonController.IsNumber(value1))
                                        {
                                            if (value1.Contains("."))
                                            {
                                                valArray[counter1, counter2] = Convert.ToDecimal(value1);
                                            }
                                            else
                                            {
                                                valArray[counter1, counter2] = Convert.ToInt32(value1);
                                            }
                                        }
                                        else { valArray[counter1, counter2] = value1; }

                                    }
                                    else if (value1.Equals("0") || value1.Equals("1"))
                                    {
                                        if (value1.Equals("0"))
                                        {
                                            Dictionary<int, int> dict = new Dictionary<int, int>();
                                            dict.Add(secCurrentRow, counter2 + 1);
                                            dictListN.Add(dict);
                                        }
                                        else if (value1.Equals("1"))
                                        {
                                            Dictionary<int, int> dict = new Dictionary<int, int>();
                                            dict.Add(secCurrentRow, counter2 + 1);
                                            dictListY.Add(dict);
                                        }
                                    }
                                }
                                else
                                {
                                    // The Lag Invoice Days and Lag Upload Days columns keep every
                                    // value, 0 and 1 included, as numbers or text and are never
                                    // coloured. An integer string beyond the Int32 range makes
                                    // Convert.ToInt32 throw, and the catch below logs and rethrows
                                    // it.
                                    if (commonController.IsNumber(value1))
                                    {
                                        if (value1.Contains("."))
                                        {
                                            valArray[counter1, counter2] = Convert.ToDecimal(value1);
                                        }
                                        else
                                        {
                                            valArray[counter1, counter2] = Convert.ToInt32(value1);
                                        }
                                    }
                                    else { valArray[counter1, counter2] = value1; }
                                }

                            }
                            counter2++;
                        }
                        counter1++;
                        secCurrentRow++;
                    }
                    // The target range runs from column 1 of the first data row to the last column
                    // of the last row, so its size matches valArray exactly.
                    excelRange = (Range)excelSheet.Cells[currentRow, 1];
                    excelRange1 = excelSheet.Cells[currentRow + list.Count - 1, columnNames.Count];
                    var rangeAll = excelSheet.Range[excelRange, excelRange1];
                    rangeAll.set_Value(Type.Missing, valArray);
                    
                    // Widths are fitted after the values are in, so they reflect the written data.
                    rangeAll.EntireColumn.AutoFit();
                    if (dictListN != null && dictListN.Count > 0)
                    {
                        foreach (Dictionary<int, int> item in dictListN)
                        {
                            foreach (KeyValuePair<int, int> kp in item)
                            {
                                // Colouring uses the sheet coordinates recorded during conversion.
                                // Column indexes are counter2 + 1 because sheet columns are
                                // 1-based.
                                excelSheet.Cells[kp.Key, kp.Value].Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red);
                                excelSheet.Cells[kp.Key, kp.Value].BorderAround(XlLineStyle.xlContinuous, 2d);
                            }
                        }
                    }
                    if (dictListY != null && dictListY.Count > 0)
                    {
                        foreach (Dictionary<int, int> item in dictListY)
                        {
                            foreach (KeyValuePair<int, int> kp in item)
                            {
                                excelSheet.Cells[kp.Key, kp.Value].Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.ColorTranslator.FromHtml("#92d050"));
                                excelSheet.Cells[kp.Key, kp.Value].BorderAround(XlLineStyle.xlContinuous, 2d);
                            }
                        }
                    }

                    // Saves to ~/ExcelFiles under the given name, the same folder that Download
                    // reads from.
                    excelWorkbook.SaveAs(string.Format("{0}", path),
                    Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange,
                    Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing);

                    // The workbook is closed and Excel quit before the COM reference is released
                    // in finally.
                    excelWorkbook.Close();
                    excel.Quit();
                }
                return;
            }
            catch (Exception ex)
            {
                // Excel is quit here as well, so a failed build does not leave the automation
                // instance running. The exception then goes back to the GET action, which logs it
                // again and shows the message.
                GenClass.WriteToLog("DealerHeatMapController(): ExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                if (excel != null)
                {
                    excel.Quit();
                }
                throw ex;
            }
            finally
            {
                // Releases the COM reference to the Excel application object. The workbook, sheet
                // and range variables are only set to null.
                if (excel != null && System.Runtime.InteropServices.Marshal.IsComObject(excel))
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(excel);
                }
                excel = null;
                excelSheet = null;
                excelWorkbook = null;
                excelRange = null;
                excelRange1 = null;
            }
        }
        /// <summary>
        /// Used to draw border around range.
        /// </summary>
        private void BorderAround(Range range)
        {
            var borders = range.Borders;
            borders.LineStyle = XlLineStyle.xlContinuous;
            borders.Weight = 2d;
        }
        /// <summary>
        /// Wraps the given path as an .xlsx download under fileName. The path is used as passed,
        /// with no folder applied.
        /// </summary>
        public FilePathResult GetFileFromDisk(string fileName, string path)
        {
            try
            {
                return File(path, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", fileName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Get Full Month
        /// </summary>
        public JsonResult GetFullMonth()
        {
            // Each item's Values collection is used as both id and value. The JSON shape is {
            // result: [ { id, value }, ... ] }, and AllowGet lets GET requests receive it.
            HeatMapRepository heatMapRepo = new HeatMapRepository();
            var results = heatMapRepo.GetFullMonthName().Select(c => new { id = c.Values, value = c.Values }).ToList();
            return Json(new { result = results }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Year
        /// </summary>
        public JsonResult GetYear()
        {
            // Same shape as GetFullMonth, built from the repository's year list.
            HeatMapRepository heatMapRepo = new HeatMapRepository();
            var results = heatMapRepo.GetYears().Select(c => new { id = c.Values, value = c.Values }).ToList();
            return Json(new { result = results }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Streams the rows cached in Session["Data"] to the response as an HTML table with an .xls
        /// name and ms-excel content type, and ends the response. The header uses rowspan and
        /// colspan to reproduce the grouped layout of ExportToExcel.
        /// </summary>
        public void ExportToExcell()
        {
            try
            {
                string tableAppend = string.Empty;
                System.Data.DataTable dt = new System.Data.DataTable();
                // The table is used only for its row count and column names. The data rows below
                // are read from Session["Data"] directly.
                dt = DataClass.CreateDictionaryToTable((List<Dictionary<string, object>>)Session["Data"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // A timestamp in the name keeps repeated downloads apart.
                    string name = "DealerInfo_" + DateTime.Now.ToString("ddMMMyyyy_hh:mm:sstt") + ".xls";
                    // Clears anything already buffered so the download holds only the table markup
                    // written below.
                    HttpContext.Response.Clear();
                    HttpContext.Response.ClearContent();
                    HttpContext.Response.ClearHeaders();
                    HttpContext.Response.Buffer = true;
                    HttpContext.Response.ContentType = "application/ms-excel";
                    HttpContext.Response.Write("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");
                    HttpContext.Response.AddHeader("Content-Disposition", "attachment;filename=" + name);
                    HttpContext.Response.Charset = "utf-8";
                    HttpContext.Response.ContentEncoding = System.Text.Encoding.GetEncoding("windows-1250");
                    HttpContext.Response.Write("<font style='font-size:10.0pt; font-family:Calibri;'>");
                    HttpContext.Response.Write("<BR><BR><BR>");
                    HttpContext.Response.Write("<Table border='1' bgColor='#ffffff' borderColor='#000000' cellSpacing='0' cellPadding='0' style='font-size:10.0pt; font-family:Calibri; background:white;'>");
                    // Groups headers the same way as ExportToExcel: text before the first '_' is
                    // the group, text after it is the sub-column, and a column without '_' counts
                    // 0.
                    Dictionary<string, int> pDictionary = new Dictionary<string, int>();
                    List<string> cList = new List<string>();
                    string columns = string.Empty;
                    columns += "<thead>";
                    columns += "<tr>";
                    string cValue = string.Empty;
                    string pValue = string.Empty;
                    foreach (DataColumn column in dt.Columns)
                    {
                        cValue = column.ToString();
                        if (cValue.Contains("_"))
                        {
                            List<string> arr = new List<string>(cValue.Split('_'));
                            string key = string.Empty;
                            string value = string.Empty;
                            key = arr[0];
                            value = arr[1];
                            if (!pDictionary.Keys.Contains(key))
                            {
                                pDictionary.Add(key, 1);
                            }
                            else
                            {
                                pDictionary[key] = pDictionary[key] + 1;
                            }
                            cList.Add(value);
                        }
                        else
                        {
                            pDictionary.Add(cValue, 0);
                        }
                    }
                    // A plain column spans both header rows (rowspan 2), a group of several
                    // sub-columns spans that many columns, and a group of one takes a single cell.
                    // For example, Dealer, A_x, A_y, B_z give Dealer (rowspan 2), A (colspan 2),
                    // B, then x, y, z in the second row. Brace segments are removed as in
                    // ExportToExcel.
                    foreach (KeyValuePair<string, int> kp in pDictionary)
                    {
                        pValue = kp.Key;
                        if (kp.Key.Contains("{") && kp.Key.Contains("}"))
                        {
                            pValue = kp.Key.Remove(kp.Key.IndexOf('{'), kp.Key.IndexOf('}') - kp.Key.IndexOf('{') + 1);
                        }
                        if (kp.Value == 0)
                        {
                            columns += string.Format("<th rowspan='2'>{0}</th>", pValue);
                        }
                        else if (kp.Value > 1)
                        {
                            columns += string.Format("<th colspan='{0}'>{1}</th>", kp.Value, pValue);
                        }
                        else if (kp.Value == 1)
                        {
                            columns += string.Format("<th>{0}</th>", pValue);
                        }
                    }
                    columns += "</tr>";
                    columns += "<tr>";
                    foreach (string column in cList)
                    {
                        pValue = column;
                        if (column.Contains("{") && column.Contains("}"))
                        {
                            pValue = column.Remove(column.IndexOf('{'), column.IndexOf('}') - column.IndexOf('{') + 1);
                        }
                        columns += string.Format("<th>{0}</th>", pValue);
                    }
                    columns += "</tr>";
                    columns += "</thead>";
                    HttpContext.Response.Write(columns);
                    //This loop used to write data into each row

                    foreach (Dictionary<string, object> itemVal in (List<Dictionary<string, object>>)Session["Data"])
                    {
                        tableAppend = "<tr>";
                        foreach (KeyValuePair<string, object> vKp in itemVal)
                        {
                            string style = string.Empty;
                            // Outside the lag columns, a cell whose value equals the integer 0
                            // gets a red background. Equals(0) matches only a boxed int, so a
                            // decimal 0 or the string "0" is not coloured.
                            if ((vKp.Key.Contains("Lag Invoice Days") == false) && (vKp.Key.Contains("Lag Upload Days") == false))
                            {
                                if (vKp.Value.Equals(0))
                                {
                                    style = "background-color:red;";
                                }
                            }
                            tableAppend += string.Format("<td style='{0}'>", style);
                            if ((vKp.Key.Contains("Lag Invoice Days") == false) && (vKp.Key.Contains("Lag Upload Days") == false))
                            {
                                // Outside the lag columns, integer 0 and 1 values leave the cell
                                // empty so that only colour carries them. The lag columns always
                                // show their value.
                                if ((!vKp.Value.Equals(0)) && (!vKp.Value.Equals(1)))
                                {
                                    tableAppend += string.Format("{0}", vKp.Value);
                                }
                            }
                            else
                            {
                                tableAppend += string.Format("{0}", vKp.Value);
                            }
                            tableAppend += "</td>";
                        }
                        tableAppend += "</tr>";
                        HttpContext.Response.Write(tableAppend);
                    }
                    HttpContext.Response.Write("</Table>");
                    HttpContext.Response.Write("</font>");
                    //writing everything on the page and then free up the application buffer


                    HttpContext.Response.Flush();
                    // Ends the response after flushing the table, so no view is rendered after
                    // this method.
                    HttpContext.Response.End();
                }
            }
            catch (Exception ex)
            {
                // Logged and stored in ViewBag. No response content is produced for the error
                // here.
                GenClass.WriteToLog("DealerController(): ExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
            }
        }
    }
}

/*
 * Serves an upload-status report. The GET Index reads a command and filters from the query string.
 * "go" asks UploadStatusRepository for rows, caches them in session and pages them 14 at a time.
 * "pg" pages the cached rows, "NoOfDays" filters them by a day count, and "excel" writes a
 * workbook and returns its file name. The POST Index stores checkbox selections and the
 * colour-range settings in session, then redirects to the GET with type "u". The exports read
 * Session["Data"] and the two colour-range keys. Excel files are written under ~/ExcelFiles and
 * served back through Download.
 */
using JALTELIO.Repository;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.Mvc;
using JALTELIO.Models;
using System.Reflection;
using JALTELIO.Helper;
using System.Data.OleDb;
using System.IO;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration.Provider;
using System.Data.SqlClient;
using ExcelDataReader;
using WebMatrix.WebData;
using System.Text.RegularExpressions;
using Excel = Microsoft.Office.Interop.Excel;
using static System.Net.WebRequestMethods;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Transactions;
using System.Drawing;
using PagedList;

namespace JALTELIO.Controllers
{
    /// <summary>
    /// Instance fields hold the repositories and the audit text shared by Index and ExportToExcel
    /// within one controller instance; each of those methods overwrites changeDescription before
    /// writing an audit entry.
    /// </summary>
    public class UploadStatusOldController : Controller
    {
        /// <summary>
        /// Used to build the export file name prefix and to check in Download that a requested file
        /// belongs to the current login.
        /// </summary>
        LoginRepository loginRepository = new LoginRepository();
        UserRepository userRepository = new UserRepository();
        /// <summary>
        /// Audit text built up step by step in Index and reset to a fixed opening phrase at the
        /// start of each branch that logs it.
        /// </summary>
        string changeDescription = string.Empty;

        /// <summary>
        /// Assigned in the POST and, in the GET, only when Session["SelectedValues"] is set; the
        /// GET branches read it only under that same session condition.
        /// </summary>
        CheckboxRepository checkboxRepository;
        /// <summary>
        /// Dispatches on cmd: "excel" exports and returns the file name as content, and "go", "pg"
        /// and "NoOfDays" build the paged model. An empty cmd renders the view with a null model.
        /// </summary>
        [HttpGet]
        public ActionResult Index(int? page, string type, string txtSearch, string fromDate, string toDate, string cmd, string did, int? noOfDays)
        {
            // daysEntered becomes true only for cmd "NoOfDays" with a non-negative noOfDays;
            // Convert.ToString of a null int? yields an empty string, so a missing value leaves it
            // false. It later decides whether the day criterion is added to the audit text.
            bool daysEntered = false;
            if (!String.IsNullOrEmpty(cmd) && cmd.Equals("NoOfDays") && !string.IsNullOrEmpty(Convert.ToString(noOfDays)) && Convert.ToInt64(noOfDays) >= 0)
            {
                daysEntered = true;
            }
            if (!String.IsNullOrEmpty(cmd) && cmd.Equals("NoOfDays") && !string.IsNullOrEmpty(Convert.ToString(noOfDays)) && Convert.ToInt64(noOfDays) >= 0)
            {
                daysEntered = true;
            }

            // Runs before any session value is read, so an expired session never reaches the
            // cached report data.
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }
            // Stays null when cmd is empty or when an exception is caught, and the view receives
            // that null.
            IPagedList<Dictionary<string, object>> partsPagedList = null;
            try
            {
                // A non-empty type clears the cached selection, result rows and filter text, and
                // records the menu type.
                if (!string.IsNullOrEmpty(type))
                {
                    Session["SelectedValues"] = null;
                    Session["Data"] = null;
                    Session["SelectedFiltersStr"] = null;
                    Session["AllData"] = null;
                    Session["MenuType"] = type;
                }
                // The file name is the login name, "_Upload_Status_", and a timestamp using
                // 12-hour hours, followed by .xlsx. The name is returned as plain content so the
                // client can request it from Download.
                if (!string.IsNullOrEmpty(cmd) && cmd.Equals("excel"))
                {
                    string fileName = string.Empty;
                    string reportTitle = string.Empty;
                    string criteria = string.Empty;
                    string period = string.Empty;
                    // The underscore after the login name matters: Download only serves names
                    // starting with login name plus "_".
                    fileName = string.Format("{0}_Upload_Status_{1}.xlsx", loginRepository.getUserLoginName(), Convert.ToString(DateTime.Now.ToString("ddMMMyyyyhhmmss")));

                    reportTitle = "Upload Status";
                    if (Session["SelectedFiltersStr"] != null)
                    {
                        criteria = (string)Session["SelectedFiltersStr"];
                    }
                    // A lifted comparison on a null int? is false, so the day criterion is
                    // appended only when a value was passed.
                    if (noOfDays >= 0)
                    {
                        criteria = criteria + " ,No. of days: >=" + noOfDays;
                    }
                    // ExportToExcel reads Session["Data"], so the workbook reflects the last go or
                    // NoOfDays result, including any day filter.
                    ExportToExcel(fileName, reportTitle, criteria, period);
                    return Content(fileName);
                }
                // The page index defaults to 1 and the page size is fixed at 14 rows.
                if (!string.IsNullOrEmpty(cmd))
                {
                    int pagesize = 14;
                    int pageIndex = 1;
                    pageIndex = page.HasValue ? Convert.ToInt32(page) : 1;
                    string franchiseId = string.Empty;
                    string regionId = string.Empty;
                    string dealerId = string.Empty;
                    bool isAllFranchiseSelected = false;
                    bool isAllRegionSelected = false;
                    bool isAllDealerSelected = false;
                    UploadStatusRepository ppsRepository = new UploadStatusRepository();
                    // Without a stored selection, the three ids stay empty strings and the
                    // repository is queried with no region, dealer or franchise restriction.
                    if (Session["SelectedValues"] != null)
                    {
                        checkboxRepository = new CheckboxRepository();
                        AllCheckModel filterModel = checkboxRepository.getCheckSessionModel();
                        // A dealer search needs both did and txtSearch. The all-selected flags
                        // clear ids exactly as written: the franchise flag clears regionId, the
                        // region flag clears dealerId, and the dealer flag clears franchiseId.
                        if (!string.IsNullOrEmpty(did) && !string.IsNullOrEmpty(txtSearch))
                        {
                            checkboxRepository.getSelectedId(filterModel, out regionId, out dealerId, out franchiseId);
                            checkboxRepository.checkForAllSelection(out isAllFranchiseSelected, out isAllRegionSelected, out isAllDealerSelected);
                            if (isAllFranchiseSelected)
                            {
                                regionId = string.Empty;
                            }
                            if (isAllRegionSelected)
                            {
                                dealerId = string.Empty;
                            }
                            if (isAllDealerSelected)
                            {
                                franchiseId = string.Empty;
                            }
                            // did replaces franchiseId after the clearing steps, so it wins even
                            // when the dealer flag emptied it.
                            franchiseId = did;
                        }
                        else
                        {
                            checkboxRepository.getSelectedId(filterModel, out regionId, out dealerId, out franchiseId);
                            checkboxRepository.checkForAllSelection(out isAllFranchiseSelected, out isAllRegionSelected, out isAllDealerSelected);
                            if (isAllFranchiseSelected)
                            {
                                regionId = string.Empty;
                            }
                            if (isAllRegionSelected)
                            {
                                dealerId = string.Empty;
                            }
                            if (isAllDealerSelected)
                            {
                                franchiseId = string.Empty;
                            }
                        }
                    }
                    // "go" runs a fresh query, writes the audit entry and replaces both cached
                    // lists.
                    if (cmd.Equals("go"))
                    {
                        string searchFilterStr = string.Empty;
                        string selectedFranchiseStr = string.Empty;
                        string selectedRegionStr = string.Empty;
                        string selectedDealerStr = string.Empty;
                        string criteria = string.Empty;
                        changeDescription = "View Report";
                        if (!String.IsNullOrEmpty(fromDate) && !String.IsNullOrEmpty(toDate))
                        {
                            // The period text is appended directly after "View Report" with no
                            // separator.
                            changeDescription += String.Format("Period : {0} to {1}", fromDate, toDate);
                        }
                        if (Session["SelectedValues"] != null)
                        {
                            new CheckboxRepository();
                            AllCheckModel filterModel = checkboxRepository.getCheckSessionModel();
                            // For a dealer search, the filter text starts with the searched
                            // dealers, then adds the franchise and region descriptions when they
                            // are non-empty.
                            if (!string.IsNullOrEmpty(did) && !string.IsNullOrEmpty(txtSearch))
                            {
                                searchFilterStr = searchFilterStr + " SELECTED DEALERS : " + txtSearch;
                                checkboxRepository.getSelectedFilter(filterModel, regionId, dealerId, franchiseId, out criteria, out selectedFranchiseStr, out selectedRegionStr, out selectedDealerStr);
                                if (!string.IsNullOrEmpty(selectedFranchiseStr))
                                {
                                    searchFilterStr = searchFilterStr + " ,SELECTED FRANCHISE : " + selectedFranchiseStr;
                                }
                                if (!string.IsNullOrEmpty(selectedRegionStr))
                                {
                                    searchFilterStr = searchFilterStr + " ,SELECTED REGION : " + selectedRegionStr;
                                }
                            }
                            else
                            {
                                // The first call fills searchFilterStr. The second call fills the
                                // per-level strings stored in session below and overwrites
                                // criteria again.
                                checkboxRepository.getSelectedFiltersString(filterModel, regionId, dealerId, franchiseId, out criteria, out searchFilterStr);
                                checkboxRepository.getSelectedFilter(filterModel, regionId, dealerId, franchiseId, out criteria, out selectedFranchiseStr, out selectedRegionStr, out selectedDealerStr);
                            }
                            // SelectedFiltersStr later becomes the criteria line in the Excel
                            // export. An empty text stores null, so the export then omits that
                            // line.
                            if (!string.IsNullOrEmpty(searchFilterStr))
                            {
                                changeDescription += searchFilterStr;
                                Session["SelectedFiltersStr"] = searchFilterStr;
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

                        // The audit entry is written before the query, so it is recorded even if
                        // GetUploadStatus throws.
                        userRepository.setAuditLog("Upload-Status", changeDescription);

                        // Each row is a dictionary from column name to value; the export code
                        // relies on every row sharing the same keys in the same order.
                        var AllDataDictionary = ppsRepository.GetUploadStatus(fromDate, toDate, regionId, dealerId, franchiseId);
                        Session["uploadStatusSelectedFranchise"] = selectedFranchiseStr;
                        Session["uploadStatusSelectedRegion"] = selectedRegionStr;
                        Session["uploadStatusSelectedDealer"] = selectedDealerStr;
                        // The message is set only for a non-null empty list.
                        if (AllDataDictionary != null && AllDataDictionary.Count == 0)
                        {
                            ViewBag.ErrorMsg = "No records found!";
                        }
                        partsPagedList = AllDataDictionary.ToPagedList(pageIndex, pagesize);
                        // Data is what paging and export read. AllData keeps the unfiltered
                        // result, so each NoOfDays request filters from the full set instead of
                        // compounding earlier filters.
                        Session["Data"] = AllDataDictionary;
                        Session["AllData"] = AllDataDictionary;
                    }
                    else if (cmd.Equals("pg"))
                    {
                        // Paging relies on an earlier go or NoOfDays having stored
                        // Session["Data"]; it does not query again.
                        partsPagedList = ((List<Dictionary<string, object>>)Session["Data"]).ToPagedList(pageIndex, pagesize);
                    }
                    else if (cmd.Equals("NoOfDays"))
                    {
                        // A missing day count becomes 0, which keeps every row whose day value is
                        // numeric and non-negative.
                        if (String.IsNullOrEmpty(Convert.ToString(noOfDays)))
                        {
                            noOfDays = 0;
                        }

                        string searchFilterStr = string.Empty;
                        string selectedAllFilterStr = string.Empty;
                        changeDescription = "View Report";
                        if (!String.IsNullOrEmpty(fromDate) && !String.IsNullOrEmpty(toDate))
                        {
                            changeDescription += String.Format("Period : {0} to {1}", fromDate, toDate);
                        }
                        if (Session["SelectedValues"] != null)
                        {
                            new CheckboxRepository();
                            AllCheckModel filterModel = checkboxRepository.getCheckSessionModel();
                            // The out arguments here are in a different order than in the go
                            // branch: searchFilterStr takes the criteria output and
                            // selectedAllFilterStr takes the filter text.
                            checkboxRepository.getSelectedFiltersString(filterModel, regionId, dealerId, franchiseId, out searchFilterStr, out selectedAllFilterStr);
                            if (!string.IsNullOrEmpty(selectedAllFilterStr))
                            {
                                changeDescription += selectedAllFilterStr;
                                Session["SelectedFiltersStr"] = selectedAllFilterStr;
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
                        // A negative day count still filters below but is not added to the audit
                        // text, because daysEntered requires a value of at least 0.
                        if (daysEntered)
                        {
                            changeDescription = changeDescription + ",No. of days: >=" + noOfDays;
                        }

                        userRepository.setAuditLog("Upload-Status", changeDescription);
                        // Reads AllData, not Data, so the filter always applies to the full result
                        // of the last go.
                        List<Dictionary<string, object>> AllDataDictionary = (List<Dictionary<string, object>>)Session["AllData"];

                        List<Dictionary<string, object>> AllData_new = new List<Dictionary<string, object>>();

                        // A row is kept when a key containing "Days Since Last Upload" has a value
                        // that is non-null, not "NA" and at least noOfDays. With noOfDays 10, a
                        // value of 12 keeps the row, while 7 or "NA" drop it. A non-numeric value
                        // makes Convert.ToInt64 throw, and the catch below reports it.
                        foreach (Dictionary<string, object> obj in AllDataDictionary)
                        {
                            foreach (KeyValuePair<string, object> item in obj.Where(m => m.Key.Contains("Days Since Last Upload") && (m.Value != null && !m.Value.Equals("NA") && ((Convert.ToInt64(m.Value)) >= (noOfDays ?? default(long))))))
                            {
                                // This repeats the Where condition, so each matching key adds the
                                // row. A row with two matching keys would be added twice.
                                if (item.Key.Contains("Days Since Last Upload"))
                                {
                                    AllData_new.Add(obj);
                                }
                            }
                        }

                        // The check looks at the unfiltered list, so the message appears only when
                        // the last go returned nothing.
                        if (AllDataDictionary != null && AllDataDictionary.Count == 0)
                        {
                            ViewBag.ErrorMsg = "No records found!";
                        }
                        partsPagedList = AllData_new.ToPagedList(pageIndex, pagesize);
                        // Only Data is replaced, so paging and export follow the filtered rows
                        // while AllData stays intact for the next day filter.
                        Session["Data"] = AllData_new;
                    }
                }

            }
            catch (Exception ex)
            {
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("UploadStatusController(): Index - Get " + ex.Message);
            }
            return View(partsPagedList);

        }
        /// <summary>
        /// Stores the submitted checkbox state, reloads the colour ranges and redirects to the GET
        /// Index with the same parameters and type "u".
        /// </summary>
        [HttpPost]
        public ActionResult Index(FormCollection form, string txtSearch, string fromDate, string toDate, string cmd, string did, string noOfDays)
        {
            try
            {
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }
                checkboxRepository = new CheckboxRepository();
                Session["SelectedValues"] = checkboxRepository.setFormValues(form);
                UploadStatusRepository ppsRepository = new UploadStatusRepository();
                // Both keys are cleared first, so the condition below always holds and the colour
                // settings are reloaded from the repository on every POST.
                Session["UploadDashboardRangeColor"] = null;
                Session["UploadDashboardRange"] = null;
                if (Session["UploadDashboardRange"] == null && Session["UploadDashboardRangeColor"] == null)
                {
                    // Expects a dictionary with UploadDashboardRange and UploadDashboardRangeColor
                    // entries. Both are kept as comma-separated strings that the exports split
                    // into bounds and colours.
                    var colourCodes = ppsRepository.GetUploadStatusColourcodes();
                    if (colourCodes != null && colourCodes.Count > 0)
                    {
                        Session["UploadDashboardRange"] = Convert.ToString(colourCodes["UploadDashboardRange"]);
                        Session["UploadDashboardRangeColor"] = Convert.ToString(colourCodes["UploadDashboardRangeColor"]);
                    }
                }
            }
            catch (Exception ex)
            {
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("UploadStatusController(): Index - Post " + ex.Message);
            }

            // The redirect happens even after an error; ViewBag does not survive a redirect, so
            // the message set in the catch is not shown.
            return RedirectToAction("Index", new { type = "u", txtSearch = txtSearch, fromDate = fromDate, toDate = toDate, cmd = cmd, did = did, noOfDays = noOfDays });
        }

        /// <summary>
        /// Serves a workbook only if its name carries the current login prefix and its resolved
        /// path stays inside ~/ExcelFiles.
        /// </summary>
        [HttpGet]
        public virtual ActionResult Download(string file)
        {
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }
            // Path.GetFileName keeps only the last segment, so the prefix test cannot be satisfied
            // by a directory part. For login "abc", "abc_Upload_Status_x.xlsx" passes.
            if (!Path.GetFileName(file).StartsWith(loginRepository.getUserLoginName() + "_"))
            {
                return HttpNotFound();
            }
            // The base folder is normalised to end in exactly one separator, so StartsWith cannot
            // match a sibling folder whose name merely begins with ExcelFiles.
            var baseFolder = Path.GetFullPath(Server.MapPath("~/ExcelFiles")).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath resolves any ".." segments before the containment check below compares
            // the result with the base folder.
            var filepath = Path.GetFullPath(Path.Combine(baseFolder, file));
            if (!filepath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
            {
                return HttpNotFound();
            }
            return File(filepath, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file);

        }

        /// <summary>
        /// Builds the sheet top-down through rowCnt. Optional title, criteria and period rows come
        /// first, each merged across all columns. Then come a colour legend, one or two header
        /// rows, the data block and the day-cell colours. The sheet is saved as fileName under
        /// ~/ExcelFiles.
        /// </summary>
        public void ExportToExcel(string fileName, string reportTitle, string criteria, string period)
        {
            Excel.Application xlApp = null;
            Excel.Workbook xlWorkBook;
            Excel.Worksheet xlWorkSheet;
            Excel.Range fr;
            Excel.Range lr;
            try
            {
                // With no cached data nothing is written, yet Index still returns the file name.
                if (Session["Data"] != null)
                {
                    changeDescription = "Export to Excel";
                    userRepository.setAuditLog("Upload-Status", changeDescription);
                    // Only the file-name part of fileName is used, so the workbook lands directly
                    // in ExcelFiles.
                    var path = Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(fileName));
                    List<Dictionary<string, object>> lst = (List<Dictionary<string, object>>)Session["Data"];
                    // Headers come from the first row's keys, and data columns are later filled by
                    // position. An empty list makes FirstOrDefault return null and the Keys access
                    // throw.
                    List<string> listHeaders = new List<string>(lst.FirstOrDefault().Keys);
                    // Removes the first "{...}" segment from a header: "Sales{2}_Q1" becomes
                    // "Sales_Q1". The removal runs from the first '{' through the first '}'.
                    for (int i = 0; i < listHeaders.Count; i++)
                    {
                        if (listHeaders[i].Contains("{") && listHeaders[i].Contains("}"))
                            listHeaders[i] = listHeaders[i].Remove(listHeaders[i].IndexOf('{'), listHeaders[i].IndexOf('}') - listHeaders[i].IndexOf('{') + 1);
                    }
                    xlApp = new Excel.Application();
                    xlApp.DisplayAlerts = false;
                    xlWorkBook = xlApp.Workbooks.Add(Type.Missing);
                    xlWorkSheet = (Excel.Worksheet)xlWorkBook.ActiveSheet;
                    int rowCnt = 0;
                    if (!string.IsNullOrEmpty(reportTitle))
                    {
                        rowCnt += 1;
                        xlWorkSheet.Name = reportTitle;
                        // Merging spans one cell per header, so the title row is exactly as wide
                        // as the data.
                        xlWorkSheet.Range[xlWorkSheet.Cells[rowCnt, 1], xlWorkSheet.Cells[rowCnt, listHeaders.Count]].Merge();
                        xlWorkSheet.Cells[rowCnt, 1] = reportTitle;
                    }
                    if (!string.IsNullOrEmpty(criteria))
                    {
                        rowCnt += 1;
                        xlWorkSheet.Range[xlWorkSheet.Cells[rowCnt, 1], xlWorkSheet.Cells[rowCnt, listHeaders.Count]].Merge();
                        xlWorkSheet.Cells[rowCnt, 1] = criteria;
                    }
                    if (!string.IsNullOrEmpty(period))
                    {
                        rowCnt += 1;
                        xlWorkSheet.Range[xlWorkSheet.Cells[rowCnt, 1], xlWorkSheet.Cells[rowCnt, listHeaders.Count]].Merge();
                        xlWorkSheet.Cells[rowCnt, 1] = period;
                    }

                    // The range string holds the numeric bounds and the colour string holds one
                    // more entry than that for a full legend, both comma-separated.
                    List<string> colorValues = new List<string>();
                    List<string> colorCodes = new List<string>();
                    string colorName = string.Empty;
                    if (Session["UploadDashboardRange"] != null && Session["UploadDashboardRangeColor"] != null)
                    {
                        colorValues = Convert.ToString(Session["UploadDashboardRange"]).Split(',').ToList();
                        colorCodes = Convert.ToString(Session["UploadDashboardRangeColor"]).Split(',').ToList();
                    }

                    // "Calculations:" goes into the row last used by the title, criteria or period
                    // line. Because Excel cells are 1-based, at least one of those lines is needed
                    // here.
                    xlWorkSheet.Cells[rowCnt, 1] = "Calculations:";
                    ((Excel.Range)xlWorkSheet.Cells[rowCnt, 1]).Font.Bold = true;
                    xlWorkSheet.Cells[rowCnt, 3] = "Legends";
                    ((Excel.Range)xlWorkSheet.Cells[rowCnt, 3]).Font.Bold = true;
                    rowCnt = rowCnt + 1;

                    // A legend needs at least two colours. The first row shows "<= first bound",
                    // middle rows show ">= previous bound + 1 to <= bound", and the last row shows
                    // "> last bound". Bounds "7,15" with three colours give "<= 7", ">=8 to <= 15"
                    // and "> 15".
                    if (colorCodes != null && colorCodes.Count > 1)
                    {
                        for (int i = 0; i < colorCodes.Count; i++)
                        {
                            if (i == 0)
                            {
                                xlWorkSheet.Cells[rowCnt, 1] = "TimeLines:";
                                ((Excel.Range)xlWorkSheet.Cells[rowCnt, 1]).Font.Bold = true;
                                xlWorkSheet.Cells[rowCnt, 2] = "Current date - Last upload date";
                                // ColorTranslator.FromHtml parses HTML colour notation such as
                                // "#RRGGBB" or a colour name; an unparseable entry throws and ends
                                // the export through the catch.
                                var color = ColorTranslator.FromHtml(colorCodes[0]);
                                xlWorkSheet.Cells[rowCnt, 3].Interior.Color = color;
                                xlWorkSheet.Cells[rowCnt, 4] = "<= " + colorValues[0];
                                Excel.Range range = (Excel.Range)xlWorkSheet.Cells[rowCnt, 3];
                                range.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                                range.Borders.Weight = 2d;
                                rowCnt = rowCnt + 1;
                            }
                            else if (i == colorCodes.Count - 1)
                            {
                                var color = ColorTranslator.FromHtml(colorCodes[colorCodes.Count - 1]);
                                xlWorkSheet.Cells[rowCnt, 3].Interior.Color = color;
                                // The last bound is converted to int, so a non-numeric entry
                                // throws here.
                                xlWorkSheet.Cells[rowCnt, 4] = "> " + Convert.ToInt32(colorValues[colorValues.Count - 1]);
                                Excel.Range range = (Excel.Range)xlWorkSheet.Cells[rowCnt, 1];
                                range.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                                range.Borders.Weight = 2d;
                                rowCnt = rowCnt + 1;
                            }
                            else if (i > 0 && i < colorCodes.Count - 1)
                            {
                                var color = ColorTranslator.FromHtml(colorCodes[i]);
                                xlWorkSheet.Cells[rowCnt, 1] = "Compliteness:";
                                ((Excel.Range)xlWorkSheet.Cells[rowCnt, 1]).Font.Bold = true;
                                xlWorkSheet.Cells[rowCnt, 2] = "Current date - Last invoice date";
                                xlWorkSheet.Cells[rowCnt, 3].Interior.Color = color;
                                // Middle row i pairs colour i with the interval that starts one
                                // past bound i-1 and ends at bound i.
                                xlWorkSheet.Cells[rowCnt, 4] = ">=" + (Convert.ToInt32(colorValues[i - 1]) + 1) + " to <= " + colorValues[i];
                                Excel.Range range = (Excel.Range)xlWorkSheet.Cells[rowCnt, 3];
                                range.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                                range.Borders.Weight = 2d;
                                rowCnt = rowCnt + 1;
                            }
                        }
                    }

                    // hasSubHeader becomes true only when two consecutive headers share the text
                    // before "_". "Upload_Date" followed by "Upload_Count" sets it, while
                    // "Dealer_Code" followed by "Region" does not.
                    string str = string.Empty;
                    bool hasSubHeader = false;
                    foreach (var header in listHeaders)
                    {
                        if (header.Contains("_"))
                        {
                            List<string> lstSubHeader = new List<string>(header.Split('_'));
                            if (!string.IsNullOrEmpty(str))
                            {
                                if (str.Equals(lstSubHeader[0]))
                                {
                                    hasSubHeader = true;
                                }
                                else
                                {
                                    str = string.Empty;
                                }
                            }

                            str = lstSubHeader[0];
                        }
                        else
                        {
                            str = string.Empty;
                        }
                    }
                    // headerDict maps each top-level header to its number of sub-columns, with 0
                    // meaning a plain header. intSubHeaderLoc records the 1-based column of each
                    // sub-header, and the layout relies on headerDict enumerating in insertion
                    // order.
                    Dictionary<string, int> headerDict = new Dictionary<string, int>();
                    List<string> subHeaders = new List<string>();
                    List<int> intSubHeaderLoc = new List<int>();
                    int subHeaderLoc = 0;
                    if (hasSubHeader)
                    {
                        foreach (var header in listHeaders)
                        {
                            subHeaderLoc += 1;
                            if (header.Contains("_"))
                            {
                                List<string> lstSubHeader = new List<string>(header.Split('_'));
                                string strHeader = string.Empty;
                                string strSubHeader = string.Empty;
                                strHeader = lstSubHeader[0];
                                // Only the first two parts of an underscore split are used, so
                                // "A_B_C" groups under "A" with sub-header "B".
                                strSubHeader = lstSubHeader[1];
                                if (headerDict.Keys.Contains(strHeader))
                                {
                                    headerDict[strHeader] = headerDict[strHeader] + 1;
                                }
                                else
                                {
                                    headerDict.Add(strHeader, 1);
                                }
                                subHeaders.Add(strSubHeader);
                                intSubHeaderLoc.Add(subHeaderLoc);
                            }
                            else
                            {
                                // Dictionary.Add throws ArgumentException if a plain header
                                // repeats or matches an earlier group prefix.
                                headerDict.Add(header, 0);
                            }
                        }
                        rowCnt += 1;
                        int i = 0;
                        int col = 1;
                        // Each group spans columns col to i. For headers A, B_x, B_y, C the
                        // dictionary is {A:0, B:2, C:0}, giving A column 1, B columns 2 to 3 and C
                        // column 4.
                        foreach (KeyValuePair<string, int> kvp in headerDict)
                        {
                            col = Convert.ToInt16(i + 1);
                            if (kvp.Value.ToString().Equals("0"))
                            {
                                i++;
                            }
                            else
                            {
                                i = i + Convert.ToInt16(kvp.Value);
                            }
                            xlWorkSheet.Cells[rowCnt, i] = kvp.Key.ToString();
                            xlWorkSheet.Range[xlWorkSheet.Cells[rowCnt, col], xlWorkSheet.Cells[rowCnt, i]].Merge();
                            xlWorkSheet.Range[xlWorkSheet.Cells[rowCnt, col], xlWorkSheet.Cells[rowCnt, i]].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            Excel.Range rng = xlWorkSheet.Range[xlWorkSheet.Cells[rowCnt, col], xlWorkSheet.Cells[rowCnt, i]];
                            Excel.Borders border = rng.Borders;
                            border.LineStyle = Excel.XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                        }
                        rowCnt = rowCnt + 1;

                        i = 0;
                        // Sub-headers go into the second header row at their recorded columns; in
                        // the example above, x goes to column 2 and y to column 3.
                        foreach (int loc in intSubHeaderLoc)
                        {
                            xlWorkSheet.Cells[rowCnt, loc] = subHeaders[i];
                            xlWorkSheet.Range[xlWorkSheet.Cells[rowCnt, loc], xlWorkSheet.Cells[rowCnt, loc]].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            Excel.Borders border = xlWorkSheet.Range[xlWorkSheet.Cells[rowCnt, loc], xlWorkSheet.Cells[rowCnt, loc]].Borders;
                            border.LineStyle = Excel.XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                            i++;
                        }

                        // Plain headers are merged vertically across both header rows, while col1
                        // skips over each group's sub-columns.
                        int col1 = 0;
                        foreach (KeyValuePair<string, int> kvp in headerDict)
                        {
                            if (kvp.Value.ToString().Equals("0"))
                            {
                                col1++;
                                Excel.Range rng = xlWorkSheet.Range[xlWorkSheet.Cells[rowCnt - 1, col1], xlWorkSheet.Cells[rowCnt, col1]];
                                rng.Merge();
                                Excel.Borders border = rng.Borders;
                                border.LineStyle = Excel.XlLineStyle.xlContinuous;
                                border.Weight = 2d;
                                rng.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            }
                            else
                            {
                                col1 = col1 + Convert.ToInt16(kvp.Value);
                            }
                        }
                    }
                    else
                    {
                        // With no sub-headers, a single header row gets one bordered cell per
                        // header.
                        for (int i = 0; i < listHeaders.Count; i++)
                        {
                            if (i == 0)
                            {
                                rowCnt += 1;
                            }
                            xlWorkSheet.Cells[rowCnt, i + 1] = listHeaders[i];
                            xlWorkSheet.Range[xlWorkSheet.Cells[rowCnt, i + 1], xlWorkSheet.Cells[rowCnt, i + 1]].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                            Excel.Range rng = xlWorkSheet.get_Range(xlWorkSheet.Cells[rowCnt, i + 1], xlWorkSheet.Cells[rowCnt, i + 1]);
                            Excel.Borders border = rng.Borders;
                            border.LineStyle = Excel.XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                        }
                    }
                    rowCnt += 1;
                    // The whole data block is filled into a 2-D array and written with one
                    // Range.Value assignment rather than one COM call per cell; null or empty
                    // values stay as empty cells.
                    var body = new object[lst.Count, listHeaders.Count];
                    int b = 0;
                    int bint = 0;
                    string strRowValue = string.Empty;
                    foreach (Dictionary<string, object> datarow in lst)
                    {
                        bint = 0;
                        foreach (KeyValuePair<string, object> item in datarow)
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString((item.Value))))
                            {
                                strRowValue = item.Value.ToString();
                                // Values that IsNumber accepts are stored as Int32 so Excel treats
                                // them as numbers; everything else is written as text.
                                if (IsNumber(strRowValue))
                                {
                                    body[b, bint] = Convert.ToInt32(strRowValue);
                                }
                                else
                                {
                                    body[b, bint] = strRowValue;
                                }
                            }
                            bint++;
                        }
                        b++;
                    }

                    fr = (Excel.Range)xlWorkSheet.Cells[rowCnt, 1];
                    // The last cell row is rowCnt plus the row count minus one: 20 rows starting
                    // at row 8 fill rows 8 to 27.
                    lr = (Excel.Range)xlWorkSheet.Cells[(lst.Count - 1) + rowCnt, listHeaders.Count];
                    var writeRange = xlWorkSheet.Range[fr, lr];
                    writeRange.Value = body;
                    writeRange.EntireColumn.AutoFit();

                    // Colouring runs only when there is at least one bound and at least one more
                    // colour than bounds; two bounds with three colours qualify.
                    if (colorValues != null && colorValues.Count > 0 && colorCodes != null && colorCodes.Count > 0 && colorCodes.Count >= colorValues.Count + 1)
                    {
                        foreach (Dictionary<string, object> datarow in lst)
                        {
                            // colNo counts keys within a row, so it matches the column position
                            // used when the body array was filled.
                            int colNo = 1;
                            foreach (KeyValuePair<string, object> item in datarow)
                            {
                                if (item.Key.Contains("Days Since Last Upload") || item.Key.Contains("Days Since Last Invoice"))
                                {
                                    colorName = string.Empty;
                                    // An "NA" day value gets the last colour, the same as values
                                    // above the highest bound.
                                    if (item.Value.Equals("NA"))
                                    {
                                        colorName = colorCodes[colorCodes.Count - 1];
                                    }
                                    else
                                    {
                                        long days = Convert.ToInt64(item.Value);
                                        // With ascending bounds 7 and 15 and colours c0, c1, c2: 5
                                        // gives c0, 10 matches the interval at k=0 and gives c1,
                                        // and 20 hits the last-bound check at k=0 and gives c2.
                                        // With a single bound, values above it take colorCodes[1].
                                        for (int k = 0; k < colorValues.Count; k++)
                                        {
                                            if (colorValues.Count == 1 && days > Convert.ToInt32(colorValues[0]))
                                            {
                                                colorName = colorCodes[1];
                                                break;
                                            }
                                            if (days <= Convert.ToInt32(colorValues[0]))
                                            {
                                                colorName = colorCodes[0];
                                                break;
                                            }
                                            if (Convert.ToInt32(colorValues.ElementAt(k)) < days && Convert.ToInt32(colorValues.ElementAt(k + 1)) >= days)
                                            {
                                                colorName = colorCodes[k + 1];
                                                break;
                                            }
                                            if (days > Convert.ToInt32(colorValues[colorValues.Count - 1]))
                                            {
                                                colorName = colorCodes[colorCodes.Count - 1];
                                                break;
                                            }
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(colorName))
                                    {
                                        var color = ColorTranslator.FromHtml(colorName);
                                        xlWorkSheet.Cells[rowCnt, colNo].Interior.Color = color;
                                        xlWorkSheet.Cells[rowCnt, colNo].BorderAround(Excel.XlLineStyle.xlContinuous, 2d, Type.Missing, Type.Missing);
                                    }
                                }
                                colNo++;
                            }
                            rowCnt = rowCnt + 1;
                        }
                    }

                    // SaveAs writes to the mapped path; with DisplayAlerts off, Excel does not
                    // prompt before replacing an existing file.
                    xlWorkBook.SaveAs(string.Format(@"{0}", path), Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                            Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing,
                            Type.Missing, Type.Missing);
                    xlWorkBook.Close(Type.Missing, Type.Missing, Type.Missing);
                    // The workbook is closed before Quit so the Excel process can exit.
                    xlApp.Quit();
                }
            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("UploadStatusController(): ExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                if (xlApp != null)
                {
                    xlApp.Quit();
                    if (Marshal.IsComObject(xlApp)) Marshal.ReleaseComObject(xlApp);
                }
                throw ex;
            }
            finally
            {
                xlApp = null;
                xlWorkSheet = null;
                xlWorkBook = null;
                fr = null;
                lr = null;
            }

        }

        /// <summary>
        /// Returns the file at path with fileName as the download name, but only if the resolved
        /// path lies inside ~/ExcelFiles; anything else raises a 404 HttpException.
        /// </summary>
        public FilePathResult GetFileFromDisk(string fileName,string path)
        {
            try
            {
                var baseFolder = Path.GetFullPath(Server.MapPath("~/ExcelFiles")).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!Path.GetFullPath(path).StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                {
                    throw new HttpException(404, "File not found");
                }
                return File(path, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",fileName);

            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Streams the cached rows as an HTML table with an ms-excel content type. The header uses
        /// colspan and rowspan for grouped columns, repeated dealer codes and names are merged with
        /// rowspan, and day cells are coloured when exactly two bounds and three colours are
        /// configured.
        /// </summary>
        public void ExportToExcell()
        {
            try
            {
                System.Data.DataTable dt = new System.Data.DataTable();
                // The DataTable supplies column names and the row count; the rows themselves are
                // emitted from Session["Data"].
                dt = DataClass.CreateDictionaryToTable((List<Dictionary<string, object>>)Session["Data"]);

                if (dt != null && dt.Rows.Count > 0)
                {
                    List<string> colorValues = new List<string>();
                    List<string> colorCodes = new List<string>();
                    if (Session["UploadDashboardRange"] != null && Session["UploadDashboardRangeColor"] != null)
                    {
                        colorValues = Convert.ToString(Session["UploadDashboardRange"]).Split(',').ToList();
                        colorCodes = Convert.ToString(Session["UploadDashboardRangeColor"]).Split(',').ToList();
                    }
                    string fileName = "UploadStatus_";
                    DateTime d = DateTime.Now;
                    // The name contains the time with colons and an AM/PM suffix, followed by
                    // .xls.
                    fileName = fileName + d.ToString("ddMMMyyyy_hh:mm:sstt") + ".xls";
                    // Buffered output and headers are cleared first so only the attachment content
                    // reaches the client.
                    Response.Clear();
                    Response.ClearContent();
                    Response.ClearHeaders();
                    Response.Buffer = true;
                    Response.ContentType = "application/ms-excel";
                    Response.Write("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");
                    Response.AddHeader("Content-Disposition", "attachment;filename=" + fileName);
                    Response.Charset = "utf-8";
                    Response.ContentEncoding = Encoding.GetEncoding("windows-1250");
                    Response.Write("<font style='font-size:10.0pt; font-family:Calibri;'>");
                    Response.Write("<BR><BR><BR>");
                    Response.Write("<Table border='1' bgColor='#ffffff' borderColor='#000000' cellSpacing='0' cellPadding='0' style='font-size:10.0pt; font-family:Calibri; background:white;'>");
                    Dictionary<string, int> headerDict = new Dictionary<string, int>();
                    List<string> subHeaders = new List<string>();
                    string sbHeader = string.Empty;
                    sbHeader = sbHeader + "<thead>";
                    sbHeader = sbHeader + "<tr>";
                    string colName = string.Empty;
                    foreach (DataColumn a in dt.Columns)
                    {
                        colName = a.ColumnName;
                        if (colName.Contains("_"))
                        {
                            List<string> lstSubHeader = new List<string>(colName.Split('_'));
                            string strHeader = string.Empty;
                            string strSubHeader = string.Empty;
                            strHeader = lstSubHeader[0];
                            strSubHeader = lstSubHeader[1];
                            if (headerDict.Keys.Contains(strHeader))
                            {
                                headerDict[strHeader] = headerDict[strHeader] + 1;
                            }
                            else
                            {
                                headerDict.Add(strHeader, 1);
                            }
                            subHeaders.Add(strSubHeader);
                        }
                        else
                        {
                            headerDict.Add(colName, 0);
                        }
                    }
                    // Plain columns get rowspan 2, groups with two or more sub-columns get a
                    // colspan of that count, and a single-sub-column group gets a plain cell; the
                    // second row lists all sub-headers in order.
                    foreach (KeyValuePair<string, int> kvp in headerDict)
                    {
                        if (kvp.Value == 0)
                        {
                            sbHeader = sbHeader + string.Format("<th rowspan='2'>{0}</th>", kvp.Key);
                        }
                        else if (kvp.Value > 1)
                        {
                            sbHeader = sbHeader + string.Format("<th colspan='{0}'>{1}</th>", kvp.Value, kvp.Key);
                        }
                        else if (kvp.Value == 1)
                        {
                            sbHeader = sbHeader + string.Format("<th>{0}</th>", kvp.Key);

                        }
                    }
                    sbHeader = sbHeader + "</tr>";
                    sbHeader = sbHeader + "<tr>";
                    foreach (string a in subHeaders)
                    {
                        sbHeader = sbHeader + string.Format("<th>{0}</th>", a);
                    }
                    sbHeader = sbHeader + "</tr>";
                    sbHeader = sbHeader + "</thead>";
                    Response.Write(sbHeader);

                    string sbData = string.Empty;
                    // A first pass counts rows per dealer code and per dealer name. dictCount and
                    // dictCount1 then flag whether that value's rowspan cell has already been
                    // written.
                    Dictionary<string, int> dictCount = new Dictionary<string, int>();
                    Dictionary<string, int> dictCount1 = new Dictionary<string, int>();
                    Dictionary<string, int> dictCountDealerCode = new Dictionary<string, int>();
                    Dictionary<string, int> dictCountDealerName = new Dictionary<string, int>();
                    string dealerCode = string.Empty;
                    string dealerName = string.Empty;
                    foreach (Dictionary<string, object> dr in (List<Dictionary<string, object>>)Session["Data"])
                    {
                        dealerCode = string.Empty;
                        dealerName = string.Empty;
                        foreach (KeyValuePair<string, object> item in dr)
                        {
                            if (item.Key.Contains("Dealer_Code"))
                            {
                                dealerCode = Convert.ToString(item.Value);
                            }
                            if (item.Key.Contains("Dealer_Name"))
                            {
                                dealerName = Convert.ToString(item.Value);
                            }
                        }

                        if (!string.IsNullOrEmpty(dealerCode))
                        {
                            if (!dictCountDealerCode.Keys.Contains(dealerCode))
                            {
                                dictCountDealerCode.Add(dealerCode, 1);
                                dictCount.Add(dealerCode, 0);
                            }
                            else
                            {
                                dictCountDealerCode[dealerCode] = dictCountDealerCode[dealerCode] + 1;
                            }
                        }

                        if (!string.IsNullOrEmpty(dealerName))
                        {
                            if (!dictCountDealerName.Keys.Contains(dealerName))
                            {
                                dictCountDealerName.Add(dealerName, 1);
                                dictCount1.Add(dealerName, 0);
                            }
                            else
                            {
                                dictCountDealerName[dealerName] = dictCountDealerName[dealerName] + 1;
                            }
                        }
                    }
                    foreach (Dictionary<string, object> dr in (List<Dictionary<string, object>>)Session["Data"])
                    {
                        sbData = "<TR>";
                        foreach (KeyValuePair<string, object> item in dr)
                        {
                            if (item.Key.Contains("Dealer_Code"))
                            {
                                // Only the first row with a given dealer code writes a cell,
                                // spanning all its rows; later rows omit it. Code D1 appearing in
                                // 3 rows gives rowspan='3' on the first and no cell on the next
                                // two. The merge lines up only if those rows are adjacent in the
                                // list.
                                if (dictCount[Convert.ToString(item.Value)].Equals((int)Convert.ToInt16(0)))
                                {
                                    sbData += string.Format("<td rowspan='{0}'>{1}</td>", dictCountDealerCode[Convert.ToString(item.Value)], item.Value);
                                    dictCount[Convert.ToString(item.Value)] = 1;
                                }
                            }
                            else if (item.Key.Contains("Dealer_Name"))
                            {
                                if (dictCount1[Convert.ToString(item.Value)].Equals((int)Convert.ToInt16(0)))
                                {
                                    sbData += string.Format("<td rowspan='{0}'>{1}</td>", dictCountDealerName[Convert.ToString(item.Value)], item.Value);
                                    dictCount1[Convert.ToString(item.Value)] = 1;
                                }
                            }
                            else
                            {
                                string bgcolor = string.Empty;
                                if (item.Key.Contains("Days Since Last Upload") || item.Key.Contains("Days Since Last Invoice"))
                                {
                                    // With bounds 7 and 15, values 1 to 7 get colour 0, 8 to 15
                                    // colour 1 and above 15 colour 2; zero or negative values get
                                    // an empty bgcolor.
                                    if (colorValues != null && colorValues.Count == 2 && colorCodes != null && colorCodes.Count == 3)
                                    {
                                        if (Convert.ToInt16(item.Value) > 0 && Convert.ToInt16(item.Value) <= Convert.ToInt16(colorValues[0]))
                                        {
                                            bgcolor = colorCodes[0];
                                        }
                                        else if (Convert.ToInt16(item.Value) > Convert.ToInt16(colorValues[0]) && Convert.ToInt16(item.Value) <= Convert.ToInt16(colorValues[1]))
                                        {
                                            bgcolor = colorCodes[1];
                                        }
                                        else if (Convert.ToInt16(item.Value) > Convert.ToInt16(colorValues[1]) && Convert.ToInt16(item.Value) > Convert.ToInt16(colorValues[1]))
                                        {
                                            bgcolor = colorCodes[2];
                                        }
                                    }
                                    sbData += string.Format("<td bgcolor='{0}'>{1}</td>", bgcolor, item.Value);
                                }
                                else
                                {
                                    sbData += string.Format("<td>{0}</td>", item.Value);
                                }
                            }
                        }
                        sbData += "</Tr>";
                        Response.Write(sbData);
                    }
                    Response.Write("</Table>");
                    Response.Write("</font>");
                    // Response.End stops the request after the flush by throwing
                    // ThreadAbortException, so nothing after it in the request runs.
                    Response.Flush();
                    Response.End();
                }
            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("DealerController(): ExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                throw;
            }
        }
        /// <summary>
        /// Accepts strings made of any run of '-' followed by at least one digit, comma or dot.
        /// "42", "-3", "1,000", "1.5" and "--5" match, while "", "1e3" and " 4" do not.
        /// </summary>
        public bool IsNumber(String strValue)
        {
            bool IsContentNumber = Regex.Match(strValue, @"^-*[0-9,\.]+$").Success;

            if (IsContentNumber)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Turns a 1-based column number into Excel letters by repeated base-26 steps with no zero
        /// digit. For 28, mod 1 gives 'B' and div 1, then mod 0 gives 'A', so the result is "AB".
        /// For 26 the result is "Z", and 0 or less gives an empty string.
        /// </summary>
        protected static string ColumnIndexToColumnLetter(int colIndex)
        {
            int div = colIndex;
            string colLetter = String.Empty;
            int mod = 0;

            while (div > 0)
            {
                mod = (div - 1) % 26;
                colLetter = (char)(65 + mod) + colLetter;
                div = (int)((div - mod) / 26);
            }
            return colLetter;
        }
    }
}

/*
 * Serves a heat-map report of dealer data status. The POST action checks the chosen period, stores
 * the filter form in session and redirects to the GET action. When nothing is cached, the GET
 * action queries HeatMapRepository, caches the rows in Session["Data"] and pages them for the
 * view. Each row is a dictionary from column name to value. Column names carry layout: text before
 * an underscore is a parent heading over the text after it, and a "{...}" tag is stripped before
 * display. ExportToExcel builds an .xlsx from the cached rows through Excel interop and saves it
 * under ~/ExcelFiles for Download or GetFileFromDisk to serve, while ExportToExcell streams the
 * same rows as an HTML table, so paging and both exports need the GET action to have filled
 * Session["Data"] first.
 */
using System;
using System.Web.Mvc;
using PagedList;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Text;
using JALTELIO.Repository;
using System.Drawing;
using System.IO;
using JALTELIO.Models;
using Excel = Microsoft.Office.Interop.Excel;
using System.Globalization;

using System.Xml.Linq;
using JALTELIO.Helper;
namespace JALTELIO.Controllers
{
    /// <summary>
    /// Authorize on the class requires an authenticated user for every action. Both Index actions
    /// also call GenClass.isSessionExpire and send an expired session to Account/Login.
    /// </summary>
    [Authorize]
    public class HeatMapController : Controller
    {
        /// <summary>
        /// Audit-log text. Index GET and ExportToExcel each assign it a fresh starting value,
        /// append to it and then pass it to setAuditLog.
        /// </summary>
        string changeDescription = string.Empty;
        UserRepository userRepository = new UserRepository();
        /// <summary>
        /// Used by ExportToExcel to test whether a value is numeric and to turn a column index into
        /// a column letter.
        /// </summary>
        CommonController commonController = new CommonController();

        /// <summary>
        /// Runs the report and pages it, or, when cmd is "excel", writes the workbook and returns
        /// its file name as plain content. Nothing is queried unless cmd is non-empty; without cmd
        /// the view gets a null model. The POST action redirects here with its values in the query
        /// string, so a checked box arrives as "on", and radioGroup arrives as "1" for one month
        /// shown day by day or "2" for a from-to range.
        /// </summary>
        [Authorize]
        [HttpGet]
        public ActionResult Index(int? page, string type, string t, string hdnDealerInfoCheck, string dealerInfoCheck, string txtSearchNew, string fromDate, string toDate
         , string cmd, string didNew, string validatedDealers, string noBusiness, string radioGroup, string fullMonth, string year, string hdnDealerId, string hdnDealerName)
        {
            // With dealerInfoCheck set to "check", a dealer id and name left in session replace
            // didNew and txtSearchNew. Each replacement happens only when its session value is
            // non-empty, so an empty session value keeps the query-string value.
            if (dealerInfoCheck=="check")
            {
                string DealerInfoDealerId = (string)(Session["DealerInfoDealerId"]);
                string DealerInfoDealerName = (string)(Session["DealerInfoDealerName"]);
                if (!string.IsNullOrEmpty(DealerInfoDealerId))
                {
                    didNew = DealerInfoDealerId;
                }
                if (!string.IsNullOrEmpty(DealerInfoDealerName))
                {
                    txtSearchNew = DealerInfoDealerName;
                }
            }


            LoginRepository loginRepository = new LoginRepository();
              bool validateData = false;
            bool noBusinessData = false;
            // The session check runs after the dealer-info lookup but before any of the session
            // writes below.
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }
            // Stays null unless rows are paged below, and a null model is what the view receives
            // on an empty result, on an error or when cmd is empty.
            IPagedList<Dictionary<string, object>> PageOutput = null;
            // A non-empty type marks a fresh entry from the menu. Cached rows, stored selections
            // and filter text are dropped so that the next request starts clean, and the menu type
            // is kept in session.
            if (!string.IsNullOrEmpty(type))
            {
                Session["SelectedValues"] = null;
                Session["Data"] = null;
                Session["SelectedFiltersStr"] = null;
                Session["MenuType"] = type;
            }

            if (!String.IsNullOrEmpty(cmd))
            {
                try
                {
                    // The export never queries. It writes whatever Session["Data"] holds, so a
                    // report must have been run first in the same session.
                    if (!string.IsNullOrEmpty(cmd) && cmd.Equals("excel"))
                    {
                        string fileName = string.Empty;
                        string reportTitle = string.Empty;
                        string criteria = string.Empty;
                        string period = string.Empty;

                        // The name joins the login name, the fixed report text and the current
                        // time to the second, and ExportToExcel saves the workbook under exactly
                        // this name in ~/ExcelFiles.
                        fileName = string.Format("{0}_Heat_Map__{1}.xlsx", loginRepository.getUserLoginName(), Convert.ToString(DateTime.Now.ToString("ddMMMyyyyhhmmss")));
                        reportTitle = "Heat Map";

                        // Any value other than "on", or no value, counts as NO. For example,
                        // validatedDealers "on", noBusiness absent and radioGroup "2" give "
                        // Validated Dealers : YES,  No Business : NO,  (Month Wise -  Period : a
                        // to b), ", followed by any saved filter text.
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

                        if (!string.IsNullOrEmpty(radioGroup) && radioGroup.Equals("1"))
                        {
                            // dayMonth tells ExportToExcel whether its legend says day or month.
                            // With any other radioGroup, the value already in session stays.
                            Session["dayMonth"] = "day";
                            criteria += " (Day Wise - Month : " + fullMonth + " Year : " + year + "), ";
                        }
                        else if (!string.IsNullOrEmpty(radioGroup) && radioGroup.Equals("2"))
                        {
                            Session["dayMonth"] = "month";
                            criteria += " (Month Wise - " + string.Format(" Period : {0} to {1}), ", fromDate, toDate);
                        }

                        // This text is saved by the query path of this action, and the reset for a
                        // non-empty type clears it.
                        if (Session["SelectedFiltersStr"] != null)
                        {
                            criteria += (string)Session["SelectedFiltersStr"];
                        }

                        // ExportToExcel rethrows on failure, so the catch below logs the error and
                        // the view is returned in place of the file name.
                        ExportToExcel(fileName, reportTitle, criteria, period);
                        return Content(fileName);
                    }

                    // For Pagging Started
                    int Size_Of_Page = GenClass.getPageSize();
                    // A missing page gives page 1.
                    int pageNumber = (1);
                    pageNumber = (page ?? 1);
                    // For Pagging Started

                    string query = string.Empty;
                    // These stay empty unless Session["SelectedValues"] holds a stored selection.
                    string dealerId = string.Empty;
                    string franchiseId = string.Empty;
                    string regionId = string.Empty;

                    bool isAllDealer = false;
                    bool isAllFranchise = false;
                    bool isAllRegion = false;

                    // Created before the cache test but used only when the cache is empty.
                    HeatMapRepository _HeatMapRepository = new HeatMapRepository();

                    // Ids are read back from the checkbox selection that the POST action stored.
                    // When a dealer was also picked through the search box, so that both didNew
                    // and txtSearchNew are set, that dealer's id ends up in dealerId.
                    if (Session["SelectedValues"] != null)
                    {
                        CheckboxRepository _CheckboxRepository = new CheckboxRepository();
                        _CheckboxRepository.strMenuType = type;
                        AllCheckModel Selected_CheckSession = _CheckboxRepository.getNewCheckSessionModel();

                        if(!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                        {
                            _CheckboxRepository.getSelectedId(Selected_CheckSession, out regionId, out franchiseId, out dealerId);
                            _CheckboxRepository.checkForAllSelectionNew(out isAllDealer, out isAllFranchise, out isAllRegion);
                            // A didNew equal to the string 9999999999999999 becomes empty, so
                            // dealerId is empty after the assignment below.
                            if(didNew=="9999999999999999")
                            {
                                didNew = "";
                            }

                            if (isAllDealer)
                                regionId = string.Empty;
                            if (isAllFranchise)
                                franchiseId = string.Empty;
                            if (isAllRegion)
                                dealerId = string.Empty;
                            // The assignment comes last, so dealerId holds the searched dealer's
                            // id whatever the flags above did.
                            dealerId = didNew;
                        }
                        else
                        {
                            _CheckboxRepository.getSelectedId(Selected_CheckSession, out regionId, out franchiseId, out dealerId);
                            _CheckboxRepository.checkForAllSelectionNew(out isAllDealer, out isAllFranchise, out isAllRegion);

                                if (isAllDealer)
                                regionId = string.Empty;
                            if (isAllFranchise)
                                franchiseId = string.Empty;
                            if (isAllRegion)
                                dealerId = string.Empty;
                        }
                    }

                     // Session["Data"] caches the full result list. The report is queried and the
                     // audit entry written only while the cache is empty, so moving between pages
                     // reuses the cached rows without a new query or log entry. The POST action
                     // clears the cache on every new submission.
                     if (Session["Data"] == null)
                    {

                        // Only the exact value "on" turns either flag on.
                        if (!string.IsNullOrEmpty(validatedDealers))
                        {
                            if (validatedDealers.Equals("on"))
                            {
                                validateData = true;
                            }
                        }

                        if (!string.IsNullOrEmpty(noBusiness))
                        {
                            if (noBusiness.Equals("on"))
                            {
                                noBusinessData = true;
                            }
                        }

                        // selectedFiltersStrForExcel is the text that goes into both the audit
                        // entry and the Excel criteria. The three selected values end up in
                        // session.
                        string selectedFiltersStr = string.Empty;
                        string selectedFiltersStrForExcel = string.Empty;
                        string selectedFranchise = string.Empty;
                        string selectedRegion = string.Empty;
                        string selectedDealer = string.Empty;

                        // For example, validateData true, noBusinessData false and no radioGroup
                        // give "View Report Validated Dealers : YES,  No Business : NO ".
                        changeDescription = "View Report";
                        if (validateData == true)
                        {
                            changeDescription += " Validated Dealers : YES, ";
                        }
                        else
                        {
                            changeDescription += " Validated Dealers : NO ";
                        }
                        if (noBusinessData == true)
                        {
                            changeDescription += " No Business : YES, ";
                        }
                        else
                        {
                            changeDescription += " No Business : NO ";
                        }
                        if (!string.IsNullOrEmpty(radioGroup) && radioGroup.Equals("1"))
                        {
                            changeDescription += " (Day Wise - Month : " + fullMonth + " Year : " + year + "), ";
                        }
                        else if (!string.IsNullOrEmpty(radioGroup) && radioGroup.Equals("2"))
                        {
                            changeDescription += " (Month Wise - " + string.Format(" Period : {0} to {1}), ", fromDate, toDate);
                        }
                        // Without a stored selection no filter text exists, and any earlier text
                        // is removed from session.
                        if (Session["SelectedValues"] != null)
                        {
                            CheckboxRepository _CheckboxRepository = new CheckboxRepository();
                            AllCheckModel Selected_CheckSession = _CheckboxRepository.getNewCheckSessionModel();

                            // For a searched dealer, the filter text names that dealer and then
                            // adds franchise and region only when getSelectedFilter reports them.
                            // selectedDealer is replaced by the searched name with a trailing
                            // comma.
                            if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                            {
                                
                                selectedFiltersStrForExcel += " Dealer : " + txtSearchNew;
                                _CheckboxRepository.getSelectedFilter(Selected_CheckSession, regionId, franchiseId, dealerId, out selectedFiltersStr, out selectedFranchise, out selectedRegion, out selectedDealer);
                                selectedDealer = txtSearchNew + ",";
                                if (!string.IsNullOrEmpty(selectedFranchise))
                                {
                                    selectedFiltersStrForExcel += " ,Franchise : " + selectedFranchise;
                                }
                                if (!string.IsNullOrEmpty(selectedRegion))
                                {
                                    selectedFiltersStrForExcel += " ,Region : " + selectedRegion;
                                }
                               
                            }
                            else
                            {
                                // Both calls assign selectedFiltersStr, so the value from the
                                // second call is the one kept. selectedFiltersStrForExcel comes
                                // from the first call.
                                _CheckboxRepository.getSelectedFiltersString(Selected_CheckSession, regionId, franchiseId, dealerId, out selectedFiltersStr, out selectedFiltersStrForExcel);
                                _CheckboxRepository.getSelectedFilter(Selected_CheckSession, regionId, franchiseId, dealerId, out selectedFiltersStr, out selectedFranchise, out selectedRegion, out selectedDealer);
                            }
                                   // The filter text is appended to the audit entry and also saved
                                   // for the excel command, which adds it to its criteria line.
                                   if (!string.IsNullOrEmpty(selectedFiltersStrForExcel))
                            {
                                changeDescription += selectedFiltersStrForExcel;
                                Session["SelectedFiltersStr"] = selectedFiltersStrForExcel;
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

                        // The entry is logged before the query, so it is written even if
                        // GetDealerWiseDataStatus throws.
                        userRepository.setAuditLog("Heat-Map", changeDescription, null, null, null, null);
                        List<Dictionary<string, object>> dictList = _HeatMapRepository.GetDealerWiseDataStatus(fromDate, toDate, radioGroup, regionId, validateData, noBusinessData, dealerId, franchiseId);

                        Session["HeatMapselectedFranchise"] = selectedFranchise;
                        Session["HeatMapselectedRegion"] = selectedRegion;
                        Session["HeatMapselectedDealer"] = selectedDealer;
                        Session["HeatMapfromDate"] = fromDate;
                        Session["HeatMaptoDate"] = toDate;

                        // An empty list leaves PageOutput null and the cache unset, so the next
                        // page request queries again.
                        if (dictList != null && dictList.Count == 0)
                        {
                            ViewBag.ErrorMsg = "No records found!";
                        }
                        else
                        {
                            // ToPagedList takes a one-based page. For example, with a page size of
                            // 20, page 3 shows rows 41 to 60.
                            PageOutput = dictList.ToPagedList(pageNumber, Size_Of_Page);
                            Session["Data"] = dictList;
                        }
                       
                    }
                    else
                    {
                        // On the cached path the stored list is paged again without the
                        // repository, so changed filters in the query string have no effect until
                        // the POST action clears the cache.
                        List<Dictionary<string, object>> Data = ((List<Dictionary<string, object>>)Session["Data"]);
                        PageOutput = Data.ToPagedList(pageNumber, Size_Of_Page);
                    }
                }
                catch (Exception ex)
                {
                    // Errors from the query or the export are logged and shown through
                    // ViewBag.ErrorMsg. The view then gets whatever PageOutput held, which is null
                    // if the failure came before paging.
                    GenClass.WriteToLog("HeatMapController(): Index - Get() :  " + ex.Message);
                    ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                }
            }
                return View(PageOutput);
            
        }

        /// <summary>
        /// Checks the period, turns a month and year into a first-to-last-day range, stores the
        /// checkbox form in session and clears the cached rows, then redirects to the GET action
        /// with the values as query strings. A failed check returns the view directly with an error
        /// message and no model. An exception is logged and the redirect still runs.
        /// </summary>
        [HttpPost]
        public ActionResult Index(FormCollection form, AllCheckModel model, string hdnDealerInfoCheck, string txtSearchNew, string fromDate, string toDate, string cmd, string didNew, string code, string radioGroup, string validatedDealers, string noBusiness, string fullMonth, string year)
        {
            try
            {
                // A missing radio choice is reported before any date parsing.
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }

                if (!string.IsNullOrEmpty(radioGroup))
                {
                    // Choice "1" needs both a month and a year. Any other non-empty choice is
                    // treated as a date range.
                    if (radioGroup.Equals("1"))
                    {
                        if (string.IsNullOrEmpty(fullMonth))
                        {
                            ViewBag.ErrorMsg = "Please select month";
                            return View();
                        }
                        else if (string.IsNullOrEmpty(year))
                        {
                            ViewBag.ErrorMsg = "Please select year";
                            return View();
                        }
                        else
                        {
                            // The month and year are parsed as "1-{month}-{year}" with the current
                            // culture. For a 30-day month, first is day 1 and last is first plus
                            // one month minus one day, which is day 30. Both are written back as
                            // dd-MMM-yyyy strings.
                            DateTime dateDate = Convert.ToDateTime(string.Format("{0}-{1}-{2}", "1", fullMonth, year));
                            DateTime first = new DateTime(dateDate.Year, dateDate.Month, 1);
                            DateTime last = first.AddMonths(1).AddDays(-1);
                            fromDate = first.ToString("dd-MMM-yyyy");
                            toDate = last.ToString("dd-MMM-yyyy");
                        }
                    }
                    else
                    {
                        // A range needs both ends. Their format is not checked here.
                        if (string.IsNullOrEmpty(fromDate) || string.IsNullOrEmpty(toDate))
                        {
                            ViewBag.ErrorMsg = "Please select From Date & To Date";
                            return View();
                        }
                    }
                    // Saving the new form values and clearing Data and SelectedFiltersStr forces
                    // the GET action to query again instead of paging the old rows.
                    CheckboxRepository _CheckboxRepository = new CheckboxRepository();
                    Session["SelectedValues"] = _CheckboxRepository.setAllFormValue(form);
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
                GenClass.WriteToLog("HeatMapController(): Index - Post() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
            }

            // t is fixed to "h" and type is not passed, so the redirect does not set off the
            // session reset that a non-empty type causes in the GET action.
            string value1 = "h";
            string value2 = hdnDealerInfoCheck;


            string value3 = txtSearchNew;
            string value4 = fromDate;
            string value5 = toDate;
            string value6 = cmd;
            string value7 = didNew;
            string value8 = code;
            string value9 = validatedDealers;
            string value10 = noBusiness;
            string value11 = radioGroup;
            string value12 = fullMonth;
            string value13 = year;
            return RedirectToAction("Index", new { t = value1, hdnDealerInfoCheck = value2, txtSearchNew = value3 , fromDate = value4, toDate = value5, cmd = value6, didNew = value7, code = value8, validatedDealers = value9, noBusiness = value10, radioGroup = value11, fullMonth = value12, year = value13 });

        }

        [System.Web.Mvc.HttpGet]
        public virtual ActionResult Download(string file)
        {
            // Path.GetFileName drops any directory part, so only a name directly inside
            // ~/ExcelFiles is served. For example, "sub\\x.xlsx" becomes "x.xlsx". The name
            // returned by the excel command of Index is the name ExportToExcel saved there.
            string fullPath = Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(file));
            return File(fullPath, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file);
        }

        /// <summary>
        /// Builds the workbook from Session["Data"] in this order: heading rows merged across all
        /// columns, a two-row colour legend, one or two header rows, all data rows in a single
        /// write, then conditional colours and a save. Headers come from the first row's keys, so
        /// every row must have the same keys in the same order. Nothing happens when
        /// Session["Data"] is null.
        /// </summary>
        [NonAction]
        public void ExportToExcel(string fileName, string reportTitle, string criteria, string period)
        {
            string imgJALTELIOPath = Path.Combine(Server.MapPath("~/Images/JALTELIOImages"), "redFlag.jpg");
            Excel.Application excel = null;
            Excel.Workbook excelworkBook = null;
            Excel.Worksheet excelWorksheet = null;
            Excel.Range topLeftCell = null;
            Excel.Range bottomRightCell = null;
            try
            {
                // The audit entry is written before the workbook is built, so a failed export is
                // still logged as an export.
                if (Session["Data"] != null)
                {

                    changeDescription = "Export to Excel";
                    userRepository.setAuditLog("Heat-Map", changeDescription, null, null, null, null);

                    // The file goes in the same folder that Download and GetFileFromDisk read
                    // from.
                    string excelResultFile = Path.Combine(Server.MapPath("~/ExcelFiles"), fileName);

                    List<Dictionary<string, object>> List = ((List<Dictionary<string, object>>)Session["Data"]);
                    // On an empty list FirstOrDefault gives null and reading Keys throws, but the
                    // GET action never caches an empty list.
                    List<string> keys = new List<string>(List.FirstOrDefault().Keys);

                    // The cleaned keys are used only for headers and column counts. The data loop
                    // below reads the raw keys from each row.
                    for (int i = 0; i < keys.Count; i++)
                    {
                        if (keys[i].Contains("{") && keys[i].Contains("}"))
                        {
                            // Removes the whole "{...}" tag, from the '{' to the '}'.
                            // For example, "{3}Sales" has '{' at 0 and '}' at 2, so 3
                            // characters are removed, leaving "Sales".
                            keys[i] = keys[i].Remove(keys[i].IndexOf('{'), keys[i].IndexOf('}') - keys[i].IndexOf('{') + 1);
                        }
                    }

                    // DisplayAlerts false stops Excel from showing dialogs on the server, such as
                    // an overwrite prompt during SaveAs.
                    excel = new Excel.Application();
                    excel.DisplayAlerts = false;

                    // Add with Missing creates a workbook from the default template, and its
                    // active sheet receives everything.
                    excelworkBook = excel.Workbooks.Add(System.Type.Missing);

                    excelWorksheet = (Excel.Worksheet)excelworkBook.ActiveSheet;

                    // iRow always holds the last row written. Each heading line below takes the
                    // next row only when its text is non-empty.
                    int iRow = 0;
                    if (!string.IsNullOrEmpty(reportTitle))
                    {
                        iRow = iRow + 1;
                        // Title, criteria and period are each merged across columns 1 to
                        // keys.Count, so long text spans the width of the table.
                        excelWorksheet.Name = reportTitle;
                        excelWorksheet.Range[excelWorksheet.Cells[iRow, 1], excelWorksheet.Cells[iRow, keys.Count]].Merge();
                        excelWorksheet.Cells[iRow, 1] = reportTitle;
                    }
                    if (!string.IsNullOrEmpty(criteria))
                    {
                        iRow = iRow + 1;
                        excelWorksheet.Range[excelWorksheet.Cells[iRow, 1], excelWorksheet.Cells[iRow, keys.Count]].Merge();
                        excelWorksheet.Cells[iRow, 1] = criteria;
                    }
                    if (!string.IsNullOrEmpty(period))
                    {
                        iRow = iRow + 1;
                        excelWorksheet.Range[excelWorksheet.Cells[iRow, 1], excelWorksheet.Cells[iRow, keys.Count]].Merge();
                        excelWorksheet.Cells[iRow, 1] = period;
                    }

                    string NoDataMsg = "No Data has been uploaded for the day/month";
                    string UploadedDataMsg = "Data has been uploaded for the day/month";
                    // The default wording is used when dayMonth is missing from session. Otherwise
                    // "day" gives, for example, "No Data has been uploaded for the day".
                    if (Session["dayMonth"] != null)
                    {
                        NoDataMsg = "No Data has been uploaded for the " + Convert.ToString(Session["dayMonth"]);
                        UploadedDataMsg = "Data has been uploaded for the " + Convert.ToString(Session["dayMonth"]);
                    }

                    // One blank row separates the heading lines from the legend. With only title
                    // and criteria present, iRow goes from 2 to 4, so the red legend sits on row 4
                    // and the green one on row 5.
                    iRow = iRow + 2;
                    excelWorksheet.Cells[iRow, 1].Interior.Color = ColorTranslator.ToOle(Color.Red);
                    excelWorksheet.Cells[iRow, 2] = NoDataMsg;
                    excelWorksheet.Cells[iRow, 1].Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                    excelWorksheet.Cells[iRow, 1].Borders.Weight = 2d;

                    iRow = iRow + 1;
                    // #92D050 is the same green that the "=1" conditional format uses below, so
                    // the legend matches the data colours.
                    excelWorksheet.Cells[iRow, 1].Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.ColorTranslator.FromHtml("#92D050"));
                    excelWorksheet.Cells[iRow, 2] = UploadedDataMsg;
                    excelWorksheet.Cells[iRow, 1].Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                    excelWorksheet.Cells[iRow, 1].Borders.Weight = 2d;

                    iRow = iRow + 1;
                    string last = string.Empty;
                    bool multi = false;
                    // Detects grouped headers. multi becomes true only when two keys in a row both
                    // contain an underscore and share the text before it. For example, "Jan_Sales"
                    // then "Jan_Qty" sets it, "Jan_Sales" then "Feb_Sales" does not, and a key
                    // without an underscore resets last.
                    foreach (var item in keys)
                    {
                        if (item.Contains("_"))
                        {
                            // Only the part before the first underscore is compared, so "A_b_c"
                            // and "A_d" share the parent "A".
                            List<string> separatedText = new List<string>(item.Split('_'));
                            if (!string.IsNullOrEmpty(last))
                            {
                                if (last.Equals(separatedText[0]))
                                {
                                    multi = true;
                                }
                                else
                                {
                                    last = string.Empty;
                                }
                            }
                            last = separatedText[0];
                        }
                        else
                        {
                            last = string.Empty;
                        }
                    }

                    // In the grouped layout, dictionary maps each parent heading to its number of
                    // child columns and maps a plain key to 0. child and childIndex hold each
                    // child heading and its one-based column. For example, keys Dealer, Jan_Sales,
                    // Jan_Qty and Region give Dealer 0, Jan 2 and Region 0, with children Sales
                    // and Qty at columns 2 and 3.
                    var dictionary = new Dictionary<string, int>();
                    List<string> child = new List<string>();
                    List<int> childIndex = new List<int>();
                    int position = 0;
                    if (multi)
                    {
                        foreach (var item in keys)
                        {
                            position = position + 1;
                            if (item.Contains("_"))
                            {
                                List<string> separatedText = new List<string>(item.Split('_'));
                                string parent = string.Empty;
                                string cchild = string.Empty;
                                parent = separatedText[0];
                                // The child heading is the text between the first and second
                                // underscore. Anything after a second underscore is dropped.
                                cchild = separatedText[1];
                                if (!dictionary.Keys.Contains(parent))
                                {
                                    dictionary.Add(parent, 1);
                                }
                                else
                                {
                                    dictionary[parent] = dictionary[parent] + 1;
                                }
                                child.Add(cchild);
                                childIndex.Add(position);
                            }
                            else
                            {
                                // Add throws ArgumentException when a plain key repeats or matches
                                // an earlier parent name, and that exception ends the export
                                // through the catch block.
                                dictionary.Add(item, 0);
                            }
                        }

                        // First header row: a plain key takes one column and a parent takes as
                        // many columns as its count. The name is written bold, then merged,
                        // centred and bordered over that span. With the example keys, Dealer fills
                        // column 1, Jan fills columns 2 to 3 and Region fills column 4.
                        iRow = iRow + 1;
                        int col = 0;
                        int oCol;

                        foreach (KeyValuePair<string, int> pair in dictionary)
                        {

                            oCol = col + 1;
                            if (pair.Value.ToString().Equals("0"))
                            {
                                col = col + 1;
                            }
                            else
                            {
                                col = col + Convert.ToInt16(pair.Value);
                            }
                            excelWorksheet.Cells[iRow, oCol] = pair.Key.ToString();
                            ((Excel.Range)excelWorksheet.Cells[iRow, oCol]).Font.Bold = true;
                            excelWorksheet.Range[excelWorksheet.Cells[iRow, oCol], excelWorksheet.Cells[iRow, col]].Merge();
                            excelWorksheet.Range[excelWorksheet.Cells[iRow, oCol], excelWorksheet.Cells[iRow, col]].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;

                            Excel.Borders line = (Excel.Borders)excelWorksheet.Range[excelWorksheet.Cells[iRow, oCol], excelWorksheet.Cells[iRow, col]].Borders;
                            line.LineStyle = Excel.XlLineStyle.xlContinuous;
                            line.Weight = 2d;
                        }

                        // Second header row: each child heading goes in the column recorded for it
                        // in childIndex, and col now walks the child list in the same order.
                        iRow = iRow + 1;
                        col = 0;


                        foreach (var item in childIndex)
                        {
                            excelWorksheet.Cells[iRow, item] = child[col];
                            ((Excel.Range)excelWorksheet.Cells[iRow, item]).Font.Bold = true;
                            ((Excel.Range)excelWorksheet.Range[excelWorksheet.Cells[iRow, item], excelWorksheet.Cells[iRow, item]]).HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;

                            Excel.Borders line = (Excel.Borders)excelWorksheet.Range[excelWorksheet.Cells[iRow, item], excelWorksheet.Cells[iRow, item]].Borders;
                            line.LineStyle = Excel.XlLineStyle.xlContinuous;
                            line.Weight = 2d;
                            col++;
                        }
                        // Plain keys (count 0) get their two header cells merged vertically so the
                        // name spans both header rows, and oCol skips over each group by its
                        // count. With the example keys, columns 1 and 4 are merged across both
                        // rows.
                        oCol = 0;
                        col = 0;
                        foreach (KeyValuePair<string, int> pair in dictionary)
                        {

                            if (pair.Value.ToString().Equals("0"))
                            {
                                oCol = oCol + 1;
                                var startRow = ((Excel.Range)excelWorksheet.Cells[iRow - 1, oCol]);
                                var endtRow = ((Excel.Range)excelWorksheet.Cells[iRow, oCol]);
                                var rng = excelWorksheet.Range[startRow, endtRow];
                                rng.Merge();

                                var border = rng.Borders;
                                border.LineStyle = Excel.XlLineStyle.xlContinuous;
                                border.Weight = 2d;
                                rng.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            }
                            else
                            {
                                oCol = oCol + Convert.ToInt16(pair.Value);
                            }
                        }
                    }
                    else
                    {
                        // Without groups, a single bold, bordered header row holds the cleaned
                        // keys. iRow moves down once, before the first column is written.
                        for (int i = 0; i < keys.Count; i++)
                        {
                            if (i == 0)
                            {
                                iRow++;
                            }

                            excelWorksheet.Cells[iRow, (i + 1)] = keys[i];
                            ((Excel.Range)excelWorksheet.Cells[iRow, (i + 1)]).Font.Bold = true;
                            excelWorksheet.Range[excelWorksheet.Cells[iRow, (i + 1)], excelWorksheet.Cells[iRow, (i + 1)]].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                            Excel.Borders line = (Excel.Borders)excelWorksheet.Range[excelWorksheet.Cells[iRow, (i + 1)], excelWorksheet.Cells[iRow, (i + 1)]].Borders;
                            line.LineStyle = Excel.XlLineStyle.xlContinuous;
                            line.Weight = 2d;
                        }
                    }

                    // SplitRow 7 together with FreezePanes keeps the top seven rows of the sheet
                    // in view while scrolling.
                    excelWorksheet.Application.ActiveWindow.SplitRow = 7;

                    excelWorksheet.Application.ActiveWindow.FreezePanes = true;

                    List<Dictionary<int, int>> completed = new List<Dictionary<int, int>>();
                    List<Dictionary<int, int>> partial = new List<Dictionary<int, int>>();

                    // Data starts on the row after the last header row. valuesString is filled in
                    // memory and written to the sheet with one set_Value call instead of one
                    // interop call per cell.
                    iRow = iRow + 1;
                    int newiRow = iRow;
                    var valuesString = new object[List.Count, keys.Count];
                    int rowNumber = 0;
                    int cNumber = 0;
                    string value0 = string.Empty;
                    foreach (Dictionary<string, object> data in List)
                    {
                        cNumber = 0;
                        foreach (KeyValuePair<string, object> pair in data)
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(pair)))
                            {
                                value0 = string.Empty;
                                value0 = Convert.ToString(pair.Value);
                                // A supervisor column is lower-cased and then title-cased, so
                                // "NORTH ZONE" becomes "North Zone".
                                if (pair.Key.ToLower() == "supervisor" && !string.IsNullOrEmpty(value0))
                                {
                                    value0 = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(value0.ToLower());
                                }
                                // This counts the dots in value0. A value with two or more dots,
                                // such as "1.2.3", is written as text rather than passed to
                                // Convert.ToDecimal.
                                int count = value0.Split('.').Length - 1;
                                // In the column keyed by a single space, "false" shows as "N". Any
                                // other value there, "true" included, leaves the cell empty.
                                if (pair.Key.Equals(" "))
                                {
                                    if (value0.Equals("false"))
                                    {
                                        valuesString[rowNumber, cNumber] = "N";
                                    }
                                }
                                else if (!pair.Key.Contains("Lag Invoice Days") && !pair.Key.Contains("Lag Upload Days"))
                                {
                                    // Outside the two lag columns, values other than "0" and "1"
                                    // that IsNumber accepts are written as numbers: one dot gives
                                    // a decimal and no dot gives an int. For example, "12.5"
                                    // becomes 12.5m and "42" becomes 42. An integer string outside
                                    // the Int32 range makes Convert.ToInt32 throw, and that ends
                                    // the export through the catch block.
                                    if (!value0.Equals("0") && !value0.Equals("1"))
                                    {
                                        if (commonController.IsNumber(value0))
                                        {
                                            if (value0.Contains("."))
                                            {
                                                if (count <= 1)
                                                {
                                                    valuesString[rowNumber, cNumber] = Convert.ToDecimal(value0);
                                                }
                                                else
                                                {
                                                    valuesString[rowNumber, cNumber] = value0;
                                                }
                                            }
                                            else
                                            {
                                                valuesString[rowNumber, cNumber] = Convert.ToInt32(value0);
                                            }
                                        }
                                        else
                                        {
                                            valuesString[rowNumber, cNumber] = value0;
                                        }
                                    }
                                    else if (value0.Equals("0") || value0.Equals("1"))
                                    {
                                        // The exact strings "0" and "1" are written unchanged. The
                                        // conditional formats added after the write colour these
                                        // cells red or green.
                                        valuesString[rowNumber, cNumber] = value0;
                                        if (value0.Equals("0"))
                                        {
                                            var match3 = new Dictionary<int, int>();
                                            match3.Add(newiRow, (cNumber + 1));
                                            completed.Add(match3);
                                        }
                                        else if (value0.Equals("1"))
                                        {
                                            var match3 = new Dictionary<int, int>();
                                            match3.Add(newiRow, (cNumber + 1));
                                            partial.Add(match3);
                                        }
                                    }
                                }
                                else
                                {
                                    // In the lag columns, 0 and 1 are handled like any other
                                    // number.
                                    if (commonController.IsNumber(value0))
                                    {
                                        if (value0.Contains("."))
                                        {
                                            if (count < 1)
                                            {
                                                valuesString[rowNumber, cNumber] = Convert.ToDecimal(value0);
                                            }
                                            else
                                            {
                                                valuesString[rowNumber, cNumber] = value0;
                                            }
                                        }
                                        else
                                        {
                                            valuesString[rowNumber, cNumber] = Convert.ToInt32(value0);
                                        }
                                    }
                                    else
                                    {
                                        valuesString[rowNumber, cNumber] = value0;
                                    }
                                }
                            }
                            cNumber = cNumber + 1;
                        }
                        rowNumber = rowNumber + 1;
                        newiRow = newiRow + 1;

                    }

                    // The target range is List.Count rows by keys.Count columns, which matches the
                    // dimensions of valuesString.
                    topLeftCell = (Excel.Range)excelWorksheet.Cells[iRow, 1];
                    bottomRightCell = (Excel.Range)excelWorksheet.Cells[(iRow + List.Count - 1), keys.Count];
                    Excel.Range range1 = excelWorksheet.Range[topLeftCell, bottomRightCell];
                    range1.set_Value(Type.Missing, valuesString);

                    // AutoFit runs after the write so that column widths follow the data. Column L
                    // then gets a date-time number format over its whole column.
                    range1.EntireColumn.AutoFit();

                    ((Excel.Range)excelWorksheet.Range["L" + iRow.ToString(), "L" + iRow.ToString()]).EntireColumn.NumberFormat = "dd/MMM/yyyy HH:mm:ss";

                    string lastChar = commonController.ColumnIndexToColumnLetter(keys.Count);
                    string firstChar = commonController.ColumnIndexToColumnLetter(13);

                    // Conditional colouring covers every data row, from the column whose index is
                    // 13 to the last key column. rowNumber equals List.Count here.
                    var formatRange = excelWorksheet.Range[firstChar + iRow.ToString(), lastChar + (iRow + (rowNumber - 1)).ToString()];
                    Excel.FormatConditions condition = formatRange.FormatConditions;

                    Excel.FormatCondition condition1;
                    // Cells equal to 0 get a red fill and a red font, so the number is hidden
                    // behind the colour, which the red legend row explains.
                    condition1 = (Excel.FormatCondition)condition.Add(Excel.XlFormatConditionType.xlCellValue
                                 , Excel.XlFormatConditionOperator.xlEqual, "=0", Type.Missing, Type.Missing, Type.Missing
                                 , Type.Missing, Type.Missing);
                    Excel.Interior interior = condition1.Interior;
                    condition1.Font.Color = ColorTranslator.ToOle(Color.Red);
                    condition1.Interior.Color = ColorTranslator.ToOle(Color.Red);

                    Excel.FormatConditions condition2 = formatRange.FormatConditions;
                    Excel.FormatCondition condition3;

                    // Cells equal to 1 get the #92D050 green for both fill and font, matching the
                    // green legend row.
                    condition3 = (Excel.FormatCondition)condition2.Add(Excel.XlFormatConditionType.xlCellValue
                                 , Excel.XlFormatConditionOperator.xlEqual, "=1", Type.Missing, Type.Missing, Type.Missing
                                 , Type.Missing, Type.Missing);

                    Excel.Interior interior1 = condition3.Interior;

                    ColorConverter cc = new ColorConverter();

                    condition3.Font.Color = ColorTranslator.ToOle((System.Drawing.Color)cc.ConvertFromString("#92D050"));
                    condition3.Interior.Color = ColorTranslator.ToOle((System.Drawing.Color)cc.ConvertFromString("#92D050"));

                    // Thin borders are drawn over the coloured block after both conditions are
                    // added.
                    formatRange.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                    formatRange.Borders.Weight = Excel.XlBorderWeight.xlThin;

                    // SaveAs writes to ~/ExcelFiles under the name that Index returned. With
                    // alerts off, an existing file of that name is replaced without a prompt.
                    excelworkBook.SaveAs(string.Format("{0}", excelResultFile), Type.Missing
                         , Type.Missing, Type.Missing, Type.Missing, Type.Missing
                         , Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing
                         , Type.Missing, Type.Missing);

                    // The workbook is closed before Quit so that Excel can exit without asking
                    // about unsaved changes.
                    excelworkBook.Close(Type.Missing, Type.Missing, Type.Missing);
                    excel.Quit();
                }
            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("HeatMapController(): ExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                // Quit is tried so that the Excel instance started above is asked to exit after a
                // failure. Any error from Quit is ignored so that the original exception is the
                // one rethrown.
                if (excel != null)
                {
                    try
                    {
                        excel.Quit();
                    }
                    catch (Exception)
                    {
                    }
                }
                throw ex;
            }
            finally
            {
                // Only the references are cleared here. Quit runs on the success path, and in the
                // catch block when an exception is thrown.
                excel = null;
                excelWorksheet = null;
                excelworkBook = null;
                topLeftCell = null;
                bottomRightCell = null;
            }
        }

        /// <summary>
        /// Applies the same continuous, weight-2 border that the header code sets inline on each
        /// range.
        /// </summary>
        private void BorderAround(Excel.Range range)
        {
            Excel.Borders line = range.Borders;
            line.LineStyle = Excel.XlLineStyle.xlContinuous;
            line.Weight = 2d;
        }

        /// <summary>
        /// Serves path from inside ~/ExcelFiles under the download name fileName. baseDir ends in
        /// exactly one separator, so the StartsWith check admits only paths inside that folder and
        /// not a sibling folder whose name merely begins with ExcelFiles. For example, "..\\x.xlsx"
        /// resolves to the parent folder and gets a 404 HttpException.
        /// </summary>
        public FilePathResult GetFileFromDisk(string fileName, string path)
        {
            try
            {
                string baseDir = Path.GetFullPath(Server.MapPath("~/ExcelFiles")).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(Path.Combine(baseDir, path));
                if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                {
                    throw new System.Web.HttpException(404, "File not found.");
                }
                return File(fullPath, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", (string)fileName);
            }
            catch (System.Exception e)
            {
                // Every exception is rethrown, the 404 above included.
                throw e;
            }
        }

        public JsonResult GetFullMonth()
        {

            HeatMapRepository _HeatMapRepository = new HeatMapRepository();
            // Returns the month names as Records of {Values, Display} pairs, where the display
            // text equals the value. AllowGet lets a plain GET request receive the JSON.
            var results = _HeatMapRepository.GetFullMonthName().Select(c => new { Values = c.Values, Display = c.Values }).ToList();
            var data = new { Records = results };
            return Json(data, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetYear()
        {

            HeatMapRepository _HeatMapRepository = new HeatMapRepository();
            // Same shape as GetFullMonth, built from the years that GetYears returns.
            var results = _HeatMapRepository.GetYears().Select(c => new { Values = c.Values, Display = c.Values }).ToList();
            var data = new { Records = results };
            return Json(data, JsonRequestBehavior.AllowGet);
        }




        /// <summary>
        /// Streams Session["Data"] as an HTML table sent with an Excel content type and an .xls
        /// attachment name, instead of building a workbook. Nothing is written when the converted
        /// table is null or has no rows. Headers use the same underscore grouping as ExportToExcel,
        /// expressed with rowspan and colspan.
        /// </summary>
        public void ExportToExcell()
        {
            try
            {
                string str = string.Empty;
                DataTable dt = new DataTable();

                // The DataTable supplies only the column list and the row count. Body rows are
                // written from the session list itself.
                dt = DataClass.CreateDictionaryToTable((List<Dictionary<string, object>>)Session["Data"]);
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        string fileName = "DealerInfo_" + DateTime.Now.ToString("ddMMMyyyy_hh:mm:sstt") + ".xls";
                        // Clearing the response drops anything already buffered, so the download
                        // holds only the table.
                        HttpContext.Response.Clear();
                        HttpContext.Response.ClearContent();
                        HttpContext.Response.ClearHeaders();
                        HttpContext.Response.Buffer = true;
                        HttpContext.Response.ContentType = "application/ms-excel";
                        HttpContext.Response.Write("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");
                        HttpContext.Response.AddHeader("Content-Disposition", "attachment;filename=" + fileName);
                        HttpContext.Response.Charset = "utf-8";
                        HttpContext.Response.ContentEncoding = Encoding.GetEncoding("windows-1250");
                        HttpContext.Response.Write("<font style='font-size:10.0pt; font-family:Calibri;'>");
                        HttpContext.Response.Write("<BR><BR><BR>");
                        //Get the physical count of fields..
                        HttpContext.Response.Write("<Table border='1' bgColor='#ffffff' "
                              + "borderColor='#000000' cellSpacing='0' cellPadding='0' "
                              + "style='font-size:10.0pt; font-family:Calibri; background:white;'>");


                        int columnscount = dt.Columns.Count;
                        var dictionary = new Dictionary<string, int>();
                        List<string> child = new List<string>();
                        string last = string.Empty;
                        string newcolumn = string.Empty;

                        str += "<thead>";
                        str += "<tr>";

                        string columnname = string.Empty;
                        string newcolumname = string.Empty;
                        // Columns with an underscore are grouped by the text before it, with
                        // children counted per parent, and other columns get 0. As in
                        // ExportToExcel, a repeated plain column name makes Add throw.
                        foreach (var item in dt.Columns)
                        {
                            columnname = item.ToString();
                            if (columnname.Contains("_"))
                            {
                                List<string> separatedText = new List<string>(columnname.Split('_'));
                                string parent = string.Empty;
                                string cchild = string.Empty;
                                parent = separatedText[0];
                                cchild = separatedText[1];
                                if (!dictionary.Keys.Contains(parent))
                                {
                                    dictionary.Add(parent, 1);
                                }
                                else
                                {
                                    dictionary[parent] = dictionary[parent] + 1;
                                }
                                child.Add(cchild);
                            }
                            else
                            {
                                dictionary.Add(columnname, 0);
                            }

                        }
                        foreach (KeyValuePair<string, int> pair in dictionary)
                        {
                            columnname = pair.Key;
                            if (pair.Key.Contains("{") && pair.Key.Contains("}"))
                            {
                                columnname = pair.Key.Remove(pair.Key.IndexOf('{'), pair.Key.IndexOf('}') - pair.Key.IndexOf('{') + 1);
                            }

                            // A plain column spans both header rows, a parent with several
                            // children spans that many columns, and a parent with one child gets a
                            // plain cell above its child. For example, Dealer, Jan_Sales and
                            // Jan_Qty give a Dealer cell with rowspan 2 and a Jan cell with
                            // colspan 2, followed by Sales and Qty in the second row.
                            if (pair.Value == 0)
                            {


                                str += string.Format("<th rowspan='2'>{0}</th>", columnname);
                            }
                            else if (pair.Value > 1)
                            {
                                str += string.Format("<th colspan='{0}'>{1}</th>", pair.Value, columnname);
                            }
                            else if (pair.Value == 1)
                            {
                                str += string.Format("<th>{0}</th>", columnname);
                            }

                        }
                        str += "</tr>";
                        str += "<tr>";
                        // Child headings follow the order of the columns, and the first "{...}"
                        // tag in each is removed before display.
                        foreach (string item in child)
                        {
                            columnname = item;
                            if (item.Contains("{") && item.Contains("}"))
                            {
                                columnname = item.Remove(item.IndexOf('{'), item.IndexOf('}') - item.IndexOf('{') + 1);
                            }
                            str += string.Format("<th>{0}</th>", columnname);
                        }
                        str += "</tr>";
                        str += "</thead>";

                        HttpContext.Response.Write(str);
                        string newString = string.Empty;
                        // Each row is written to the response as soon as it is built.
                        foreach (Dictionary<string, object> item in (List<Dictionary<string, object>>)Session["Data"])
                        {
                            str = "<tr>";
                            foreach (KeyValuePair<string, object> pair in item)
                            {
                                string newstring = string.Empty;
                                // Outside the lag columns, a value equal to int 0 gets a red
                                // background, and values equal to 0 or 1 are left blank so that
                                // only the colour shows. Equals(0) and Equals(1) compare against
                                // boxed ints, so a string "0" or a decimal zero does not match and
                                // is printed. A null value throws here and ends the export in the
                                // catch block.
                                if (!(pair.Key.Contains("Lag Invoice Days") || pair.Key.Contains("Lag Upload Days")))
                                {
                                    if (pair.Value.Equals(0))
                                    {
                                        newstring = "background-color:red;";
                                    }
                                }
                                str += string.Format("<td style='{0}'>", newstring);
                                if (!(pair.Key.Contains("Lag Invoice Days") || pair.Key.Contains("Lag Upload Days")))
                                {
                                    if (!pair.Value.Equals(0) && !pair.Value.Equals(1))
                                    {
                                        str += string.Format("{0}", pair.Value);
                                    }
                                }
                                else
                                {
                                    str += string.Format("{0}", pair.Value);
                                }
                                str += "</td>";
                            }
                            str += "</tr>";
                            HttpContext.Response.Write(str);
                        }

                        // The table and font tags opened before the header are closed after the
                        // last row.
                        HttpContext.Response.Write("</Table>");
                        HttpContext.Response.Write("</font>");
                        // Flush sends the buffered table, and End stops further processing so that
                        // nothing else is appended to the file.
                        HttpContext.Response.Flush();
                        HttpContext.Response.End();

                    }
                }
            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("DealerController(): ExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
            }
        }
    }
}

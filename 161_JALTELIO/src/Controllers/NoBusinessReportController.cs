/*
 * Serves a dealer "no business" report with three actions that share state through Session. The
 * POST action checks the period choice and, for a single month, works out its first and last day.
 * It then saves the form's checkbox selections, clears the cached rows and redirects to the GET
 * action. The GET action does nothing unless cmd is set: with "excel" it writes the rows cached in
 * Session["Data"] to an .xlsx file through Excel interop and returns the file name, and with any
 * other cmd it runs the HeatMapRepository query, or reuses the cache, and returns one page of
 * rows. Download returns a file from ~/ExcelFiles by name, and the session keys Data,
 * SelectedFiltersStr and SelectedCriteriaNoBusinessReport carry rows and criteria text from the
 * query into the export.
 */
using JALTELIO.Helper;
using JALTELIO.Models;
using JALTELIO.Repository;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Interop.Excel;
using PagedList;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.Mvc;

namespace JALTELIO.Controllers
{
    /// <summary>
    /// MVC controller whose actions pass results to each other through Session entries and through
    /// files written under ~/ExcelFiles.
    /// </summary>
    public class NoBusinessReportController : Controller
    {
        /// <summary>
        /// Writes the audit entries for viewing and for exporting the report.
        /// </summary>
        UserRepository userRepository = new UserRepository();
        /// <summary>
        /// Created directly to reach its IsNumber check, which decides whether cell text is written
        /// to Excel as a number during export.
        /// </summary>
        CommonController commonController = new CommonController();
        /// <summary>
        /// Audit text for the current request: Index sets it to "View Report" and may append the
        /// filter summary, and ExportToExcel replaces it with "Export to Excel" before logging.
        /// </summary>
        string changeDescription = "";

        /// <summary>
        /// Handles both paging and export. Nothing is queried unless cmd is non-empty. With cmd
        /// "excel" it writes the workbook and returns only the file name as plain content. With any
        /// other cmd it returns one page of rows and queries only when Session["Data"] holds no
        /// cached list. Errors are logged and shown through ViewBag.ErrorMsg, and the view still
        /// gets whatever data was set, possibly null.
        /// </summary>
        [HttpGet]
        [Authorize]
        public ActionResult Index(int? page, string type, string t, string txtSearchNew, string fromDate, string toDate, string cmd, string didNew, string validatedDealers, string noBusiness, string radioGroup, string fullMonth, string year)
        {
            LoginRepository loginRepository = new LoginRepository();
            bool isValidateDealerChecked = false;
            bool isNoBusinessChecked = false;

            // Checked before any session key is read or written, so an expired session never
            // reaches the query or the export.
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }
            IPagedList<Dictionary<string, object>> data = null;
            // A non-empty type (the POST redirect passes "nb") resets state: the cached rows, the
            // checkbox selections and the filter text are dropped, and the menu type is recorded.
            if (!string.IsNullOrEmpty(type))
            {
                Session["SelectedValues"] = null;
                Session["Data"] = null;
                Session["SelectedFiltersStr"] = null;
                Session["MenuType"] = type;
            }

            if (!string.IsNullOrEmpty(cmd))
            {
                try
                {
                    // Export works from the rows already cached in Session["Data"] and does not
                    // rerun the query.
                    if (!string.IsNullOrEmpty(cmd) && cmd.Equals("excel"))
                    {

                        string fileName = string.Empty;
                        string reportingTitle = string.Empty;
                        string selectedCriteria = string.Empty;
                        string selectedPeriod = string.Empty;

                        // The name joins the login name, the report title and a timestamp to the
                        // second in ddMMMyyyyhhmmss form, where hh is the 12-hour clock hour.
                        fileName = string.Format("{0}_No Business Report__{1}.xlsx", loginRepository.getUserLoginName(), Convert.ToString(DateTime.Now.ToString("ddMMMyyyyhhmmss")));
                        reportingTitle = "No Business Report";

                        // radioGroup "1" labels the period as day wise for one month and "2" as
                        // month wise over a from/to range. Any other value leaves the period text
                        // empty, and ExportToExcel then skips that row.
                        if (!string.IsNullOrEmpty(radioGroup) && radioGroup.Equals("1"))
                        {
                            selectedPeriod = " (Day Wise - Month : " + fullMonth + " Year : " + year + "), ";
                        }
                        else if (!string.IsNullOrEmpty(radioGroup) && radioGroup.Equals("2"))
                        {
                            selectedPeriod = " (Month Wise - " + string.Format(" Period : {0} to {1}), ", fromDate, toDate);
                        }

                        // Prefers the filter text saved when the dealer filters produced a
                        // summary. Otherwise it falls back to the flag-and-period text stored by
                        // the query branch, which is null if no query ran in this session;
                        // ExportToExcel then skips the criteria row.
                        if (Session["SelectedFiltersStr"] != null)
                        {
                            selectedCriteria = (string)Session["SelectedFiltersStr"];
                        }
                        else
                        {
                            selectedCriteria = (string)Session["SelectedCriteriaNoBusinessReport"];
                        }

                        // ExportToExcel returns without writing anything when Session["Data"] is
                        // null, but the name is still returned to the client.
                        ExportToExcel(fileName, reportingTitle, selectedCriteria, selectedPeriod);
                        return Content(fileName);
                    }

                    //Adding pagination functionality
                    int pageSize = GenClass.getPageSize();
                    int pageNumber = 1;
                    // A missing page means page 1. The page size comes from GenClass.
                    pageNumber = (page.HasValue) ? Convert.ToInt32(page) : 1;

                    string franchise = string.Empty;
                    string zone_state = string.Empty;
                    string wid = string.Empty;

                    bool _isFranchiseAll = false;
                    bool _isZoneStateAll = false;
                    bool _isDealerAll = false;

                    // Without stored selections, franchise, zone_state and wid stay empty and are
                    // passed to the query that way.
                    if (Session["SelectedValues"] != null)
                    {
                        CheckboxRepository objConcheck = new CheckboxRepository();
                        objConcheck.strMenuType = type;

                        AllCheckModel values = objConcheck.getNewCheckSessionModel();
                        // When a dealer was picked through the search box (both its id and its
                        // text present), that id replaces the dealer list the checkboxes produced.
                        if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                        {
                            objConcheck.getSelectedId(values, out franchise, out zone_state, out wid);
                            objConcheck.checkForAllSelectionNew(out _isFranchiseAll, out _isZoneStateAll, out _isDealerAll);

                            // This exact value is turned into an empty dealer id before it is
                            // copied into wid.
                            if (didNew == "9999999999999999")
                            {
                                didNew = "";
                            }
                            // An "all" selection at any level is sent as an empty string instead
                            // of the full id list.
                            if (_isFranchiseAll)
                            {
                                franchise = string.Empty;
                            }
                            if (_isZoneStateAll)
                            {
                                zone_state = string.Empty;
                            }
                            if (_isDealerAll)
                            {
                                wid = string.Empty;
                            }
                            // Runs after the all-dealer check, so in this branch wid always ends
                            // up as the searched id, or empty after the replacement above.
                            wid = didNew;
                        }
                        else
                        {
                            objConcheck.getSelectedId(values, out franchise, out zone_state, out wid);
                            objConcheck.checkForAllSelectionNew(out _isFranchiseAll, out _isZoneStateAll, out _isDealerAll);
                            if (_isFranchiseAll)
                            {
                                franchise = string.Empty;
                            }
                            if (_isZoneStateAll)
                            {
                                zone_state = string.Empty;
                            }
                            if (_isDealerAll)
                            {
                                wid = string.Empty;
                            }
                        }
                    }
                    // A null cache means a fresh query; otherwise the cached list is only
                    // re-paged. Changing filters therefore needs the POST, which nulls
                    // Session["Data"], or a request carrying a type.
                    if (Session["Data"] == null)
                    {
                        string SelectedCriteriaFranchise = string.Empty;
                        string SelectedCriteriaSummary = string.Empty;
                        string SelectedCriteriaZoneState = string.Empty;
                        string SelectedCriteria = string.Empty;
                        string SelectedCriteriaWID = string.Empty;
                        string strSelectedCriteria = string.Empty;

                        // The criteria text starts with both flags shown as Yes because the query
                        // below always runs with both flags true, whatever validatedDealers and
                        // noBusiness contain.
                        changeDescription = "View Report";
                        strSelectedCriteria += " Validated Dealers : Yes, ";
                        strSelectedCriteria += " No Business : Yes, ";
                        if (!string.IsNullOrEmpty(radioGroup) && radioGroup.Equals("1"))
                        {
                            strSelectedCriteria = strSelectedCriteria + " (Day Wise - Month : " + fullMonth + " Year : " + year + "), ";
                        }
                        else if (!string.IsNullOrEmpty(radioGroup) && radioGroup.Equals("2"))
                        {
                            strSelectedCriteria = strSelectedCriteria + " (Month Wise - " + string.Format(" Period : {0} to {1}), ", fromDate, toDate);
                        }
                        // Stored before any filter text is appended, so this copy holds only the
                        // flags and the period. The filter part is kept separately in
                        // SelectedFiltersStr, which the excel branch prefers.
                        Session["SelectedCriteriaNoBusinessReport"] = strSelectedCriteria;
                        List<Dictionary<string, object>> result;
                        if (Session["SelectedValues"] != null)
                        {
                            CheckboxRepository objConcheck = new CheckboxRepository();
                            AllCheckModel values = objConcheck.getNewCheckSessionModel();
                            // In the search-box case the summary starts from the searched dealer
                            // text, and the dealer label is overwritten with that text plus a
                            // trailing comma, whatever getSelectedFilter returned for it.
                            if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                            {
                                SelectedCriteriaSummary = SelectedCriteriaSummary + " Dealers : " + txtSearchNew;
                                objConcheck.getSelectedFilter(values, franchise, zone_state, wid, out SelectedCriteriaFranchise, out SelectedCriteriaZoneState, out SelectedCriteria, out SelectedCriteriaWID);
                                SelectedCriteriaWID = txtSearchNew + ",";
                                if (!string.IsNullOrEmpty(SelectedCriteriaZoneState))
                                {
                                    SelectedCriteriaSummary = SelectedCriteriaSummary + " Franchise : " + SelectedCriteriaZoneState;
                                }
                                if (!string.IsNullOrEmpty(SelectedCriteria))
                                {
                                    SelectedCriteriaSummary = SelectedCriteriaSummary + " Region : " + SelectedCriteria;
                                }
                            }
                            else
                            {
                                // Otherwise the repository builds the summary text first and then
                                // the separate franchise, region and dealer labels.
                                objConcheck.getSelectedFiltersString(values, franchise, zone_state, wid, out SelectedCriteriaFranchise, out SelectedCriteriaSummary);
                                objConcheck.getSelectedFilter(values, franchise, zone_state, wid, out SelectedCriteriaFranchise, out SelectedCriteriaZoneState, out SelectedCriteria, out SelectedCriteriaWID);
                            }
                            // An empty summary means there is no filter text. Both else branches
                            // null SelectedFiltersStr so that an older filter string is not reused
                            // by the export.
                            if (!string.IsNullOrEmpty(SelectedCriteriaSummary))
                            {
                                string selectedFilter = "";
                                // The Franchise label takes the zone/state text and Region takes
                                // the generic criteria text, the same pairing the search branch
                                // above uses.
                                selectedFilter = "Franchise: " + SelectedCriteriaZoneState
                                                + " Region: " + SelectedCriteria
                                                + " Dealer: " + SelectedCriteriaWID;
                                strSelectedCriteria += selectedFilter;
                                Session["SelectedFiltersStr"] = selectedFilter;
                                changeDescription += selectedFilter;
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

                        // The audit entry is written before the query runs, so it is logged even
                        // if the query throws.
                        userRepository.setAuditLog("No Business Report", changeDescription, null, null, null, null);
                        isValidateDealerChecked = true;
                        isNoBusinessChecked = true;
                        // Both flags are passed as true. franchise, zone_state and wid are the
                        // selections worked out above, each possibly emptied.
                        result = new HeatMapRepository().GetDealerWiseDataStatus(fromDate, toDate, radioGroup, franchise, isValidateDealerChecked, isNoBusinessChecked, wid, zone_state);

                        Session["NoBusinessSelectedFranchise"] = SelectedCriteriaZoneState;
                        Session["NoBusinessSelectedRegion"] = SelectedCriteria;
                        Session["NoBusinessSelectedDealer"] = SelectedCriteriaWID;
                        Session["NoBusinessSefromDate"] = fromDate;
                        Session["NoBusinessSetoDate"] = toDate;

                        // Only a non-null empty list shows the message; it caches nothing, so the
                        // next request queries again.
                        if (result != null && result.Count == 0)
                        {
                            ViewBag.ErrorMsg = "No records found!";
                        }
                        else
                        {
                            // Only a non-empty list is cached, which ExportToExcel relies on when
                            // it reads the first row for column names.
                            data = result.ToPagedList(pageNumber, pageSize);
                            Session["Data"] = (List<Dictionary<string, object>>)result;
                        }
                    }
                    else
                    {
                        // Paging over the cached list needs no query; the page number picks the
                        // slice.
                        data = ((List<Dictionary<string, object>>)Session["Data"]).ToPagedList(pageNumber, pageSize);
                    }
                }
                catch (Exception ex)
                {
                    // Errors end here, including those rethrown by ExportToExcel: they are logged,
                    // shown through ViewBag, and the view gets whatever data was set so far.
                    GenClass.WriteToLog("NoBusinessController(): Index - Get() :  " + ex.Message);
                    ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                }
            }
            return View(data);
        }

        /// <summary>
        /// Checks the period choice, saves the checkbox form to session and redirects to the GET
        /// action, so the browser ends on a GET URL carrying every filter parameter. Validation
        /// failures return the view directly with ViewBag.ErrorMsg and no model.
        /// </summary>
        [HttpPost]
        public ActionResult Index(FormCollection form, AllCheckModel model, string txtSearchNew, string fromDate, string toDate, string cmd, string didNew, string code, string radioGroup, string validatedDealers, string noBusiness, string fullMonth, string year)
        {
            try
            {
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }
                // A missing radioGroup is rejected in the else branch. Any value other than "1" is
                // treated as a from/to range.
                if (!string.IsNullOrEmpty(radioGroup))
                {
                    if (radioGroup.Equals("1"))
                    {
                        if (string.IsNullOrEmpty(fullMonth))
                        {
                            ViewBag.ErrorMsg = "Please select month";

                            return View();

                        }
                        if (string.IsNullOrEmpty(year))
                        {
                            ViewBag.ErrorMsg = "Please select year";

                            return View();

                        }
                        // Builds "1-{month}-{year}" and parses it with the current culture, so
                        // fullMonth must be something that culture reads in the month position.
                        var timeLine = Convert.ToDateTime(string.Format("{0}-{1}-{2}", "1", fullMonth, year));
                        var firstDayOfTheMonth = new DateTime(timeLine.Year, timeLine.Month, 1);
                        // Adding one month and then subtracting a day gives the month's last day.
                        // A 30-day month ends on the 30th, and February in a leap year ends on the
                        // 29th.
                        var lastDayOfTheMonth = firstDayOfTheMonth.AddMonths(1).AddDays(-1);
                        // The derived dates replace any from/to values the form sent and are
                        // written in dd-MMM-yyyy form.
                        fromDate = firstDayOfTheMonth.ToString("dd-MMM-yyyy");
                        toDate = lastDayOfTheMonth.ToString("dd-MMM-yyyy");
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(fromDate) || string.IsNullOrEmpty(toDate))
                        {
                            ViewBag.ErrorMsg = "Please select From Date & To Date";

                            return View();
                        }
                    }
                    // The form's checkboxes become the session selection model. The cached rows
                    // and filter text are cleared so no later GET reuses results from the old
                    // selection.
                    CheckboxRepository objConcheck = new CheckboxRepository();
                    Session["SelectedValues"] = objConcheck.setFormValue(form);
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
                // Exceptions are only logged here; control still falls through to the redirect
                // below.
                GenClass.WriteToLog("NoBusinessController(): Index - Post() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
            }
            // Every value travels as a query string value. type is "nb", which is non-empty, so
            // the GET action's reset branch runs on arrival.
            return RedirectToAction("Index", new { type = "nb", txtSearchNew, fromDate, toDate, cmd, didNew, code, validatedDealers, noBusiness, radioGroup, fullMonth, year });
        }

        //For Excel Report
        [NonAction]
        public void ExportToExcel(string fileName, string reportTitle, string criteria, string period)
        {
            // Builds the workbook through Excel interop on the server. It writes optional title,
            // criteria and period rows, a two-row colour legend, one or two header rows and all
            // data in a single array assignment. It then colours the 0/1 flag cells, saves the
            // file to ~/ExcelFiles under fileName and quits Excel.
            string imgFile = Path.Combine(Server.MapPath("~/Images/JALTELIOImages"), "redFlag.jpg"); //Setting path
            Application excel = null;
            Workbook wbooks = null;
            Worksheet sheet = null;
            // c1 and c2 are the corner cells of the data block. They are declared outside the try
            // block so finally can release them.
            Range c1 = null, c2 = null;
            try
            {
                // Nothing is written when no rows are cached.
                if (Session["Data"] != null)
                {
                    changeDescription = "Export to Excel";
                    // The audit entry is written before Excel starts, so it exists even when the
                    // export fails.
                    userRepository.setAuditLog("No Business Report", changeDescription, null, null, null, null);
                    string fullFileName = Path.Combine(Server.MapPath("~/ExcelFiles"), fileName);
                    List<Dictionary<string, object>> lstResults = (List<Dictionary<string, object>>)Session["Data"];
                    // Column names come from the first row's keys in enumeration order, and later
                    // rows are assumed to have the same keys.
                    List<string> lstHeaders = new List<string>(lstResults.FirstOrDefault().Keys);
                    for (int j = 0; j < lstHeaders.Count; j++)
                    {
                        // Removes the text from the first '{' to the first '}' inclusive, so
                        // "Sales{1}" becomes "Sales".
                        if (lstHeaders[j].Contains("{") && lstHeaders[j].Contains("}"))
                        {
                            lstHeaders[j] = lstHeaders[j].Remove(lstHeaders[j].IndexOf('{'), (lstHeaders[j].IndexOf('}') - lstHeaders[j].IndexOf('{') + 1));
                        }
                    }
                    excel = new Application();
                    // Turning alerts off keeps SaveAs from stopping on a prompt, such as an
                    // overwrite confirmation.
                    excel.DisplayAlerts = false;
                    wbooks = excel.Workbooks.Add(Type.Missing);
                    sheet = (Worksheet)wbooks.ActiveSheet;
                    int rowIndex = 0;

                    // Title, criteria and period each get their own row, merged across as many
                    // columns as there are headers, and each is skipped when empty. With all three
                    // present they fill rows 1 to 3.
                    if (!string.IsNullOrEmpty(reportTitle))
                    {
                        rowIndex++;
                        sheet.Name = reportTitle;
                        sheet.Range[sheet.Cells[rowIndex, 1], sheet.Cells[rowIndex, (lstHeaders.Count)]].Merge(); //For Title and Criteria Header Merge
                        sheet.Cells[rowIndex, 1] = reportTitle; //For Title and Criteria Header Assign Value                        
                    }
                    if (!string.IsNullOrEmpty(criteria))
                    {
                        rowIndex++;
                        sheet.Range[sheet.Cells[rowIndex, 1], sheet.Cells[rowIndex, (lstHeaders.Count)]].Merge();
                        sheet.Cells[rowIndex, 1] = criteria;
                    }

                    if (!string.IsNullOrEmpty(period))
                    {
                        rowIndex++;
                        sheet.Range[sheet.Cells[rowIndex, 1], sheet.Cells[rowIndex, (lstHeaders.Count)]].Merge();
                        sheet.Cells[rowIndex, 1] = period;
                    }

                    string redFlagDescriptionDisabled = "No Data has been uploaded for the day/month";
                    string redFlagDescriptionEnabled = "Data has been uploaded for the day/month";

                    // A dayMonth value in session replaces the generic "day/month" wording in both
                    // legend lines.
                    if (Session["dayMonth"] != null)
                    {
                        redFlagDescriptionDisabled = "No Data has been uploaded for the " + Convert.ToString(Session["dayMonth"]);
                        redFlagDescriptionEnabled = "Data has been uploaded for the " + Convert.ToString(Session["dayMonth"]);
                    }

                    // Leaves one blank row. In the three-header-row case the red legend lands on
                    // row 5 and the green one on row 6.
                    rowIndex = rowIndex + 2;

                    sheet.Cells[rowIndex, 1].Interior.Color = ColorTranslator.ToOle(Color.Red);
                    sheet.Cells[rowIndex, 2] = redFlagDescriptionDisabled;
                    Borders border = sheet.Cells[rowIndex, 1].Borders;
                    border.LineStyle = XlLineStyle.xlContinuous;
                    border.Weight = 2d;
                    rowIndex = rowIndex + 1;
                    // #92D050 is the same green used below for data cells whose value is 1.
                    sheet.Cells[rowIndex, 1].Interior.Color = ColorTranslator.ToOle(ColorTranslator.FromHtml("#92D050"));
                    sheet.Cells[rowIndex, 2] = redFlagDescriptionEnabled;
                    border = sheet.Cells[rowIndex, 1].Borders;
                    border.LineStyle = XlLineStyle.xlContinuous;
                    border.Weight = 2d;

                    //////Adding headers to the excel sheet                            
                    rowIndex++;
                    string tempMergeStr = string.Empty;
                    bool isMerged = false;
                    // Grouped headers are used only when two consecutive names share the text
                    // before '_'. For "Dealer", "W1_Mon", "W1_Tue", "Total", the third name
                    // matches the second's prefix "W1" and sets isMerged. Underscore names with
                    // differing prefixes leave it false.
                    foreach (var item in lstHeaders)
                    {
                        if (item.Contains("_"))
                        {
                            var splitHeaderString = new List<string>(item.Split('_'));
                            if (!string.IsNullOrEmpty(tempMergeStr))
                            {
                                if (tempMergeStr.Equals(splitHeaderString[0]))
                                {
                                    isMerged = true;
                                }
                                else
                                    tempMergeStr = string.Empty;
                            }
                            tempMergeStr = splitHeaderString[0];
                        }
                        else
                        {
                            tempMergeStr = string.Empty;
                        }
                    }
                    // dicHeader maps each top header to the number of sub-columns it spans (0 for
                    // a plain column), in first-seen order. lstSubHaeders and mergedHaederIndexPos
                    // hold each sub-header's text and its 1-based column, and " " names are
                    // skipped without using a column.
                    Dictionary<string, int> dicHeader = new Dictionary<string, int>();
                    List<string> lstSubHaeders = new List<string>();
                    List<int> mergedHaederIndexPos = new List<int>();
                    int k = 0;
                    if (isMerged)
                    {
                        foreach (var itemIn in lstHeaders)
                        {
                            if (itemIn != " ")
                            {
                                k++;
                                if (itemIn.Contains("_"))
                                {
                                    // Only the first two parts are used, so "A_B_C" gives group
                                    // "A" and sub-header "B".
                                    var splitHeaderString = new List<string>(itemIn.Split('_'));
                                    string key = string.Empty;
                                    string value = string.Empty;
                                    key = splitHeaderString[0];
                                    value = splitHeaderString[1];

                                    if (!dicHeader.ContainsKey(key))
                                    {
                                        dicHeader.Add(key, 1);
                                    }
                                    else
                                    {
                                        dicHeader[key] = dicHeader[key] + 1;
                                    }
                                    lstSubHaeders.Add(value);
                                    mergedHaederIndexPos.Add(k);
                                }
                                else
                                {
                                    // A plain name goes in through Add, so a repeated plain name
                                    // throws ArgumentException. A repeated group prefix instead
                                    // widens that group's span, even when the two names are not
                                    // adjacent.
                                    dicHeader.Add(itemIn, 0);
                                }
                            }
                        }
                        rowIndex++;
                        int index = 0;
                        int incr = 1;
                        // index tracks the last column used. For Dealer(0), W1(2), Total(0) the
                        // top row gives Dealer column 1 alone, merges columns 2 and 3 under W1,
                        // and gives Total column 4.
                        foreach (var itemInn in dicHeader)
                        {
                            incr = index + 1;
                            int temp = itemInn.Value;
                            if (temp.ToString().Equals("0"))
                            {
                                index = index + 1;
                            }
                            else
                            {
                                index = index + Convert.ToInt16(itemInn.Value);
                            }
                            sheet.Cells[rowIndex, incr] = itemInn.Key.ToString();
                            sheet.Cells[rowIndex, incr].Font.Bold = true;
                            sheet.Range[sheet.Cells[rowIndex, incr], sheet.Cells[rowIndex, index]].Merge();
                            sheet.Range[sheet.Cells[rowIndex, incr], sheet.Cells[rowIndex, index]].HorizontalAlignment = XlHAlign.xlHAlignCenter;
                            Borders bottomBorder = sheet.Range[sheet.Cells[rowIndex, incr], sheet.Cells[rowIndex, index]].Borders;
                            bottomBorder.LineStyle = XlLineStyle.xlContinuous;
                            bottomBorder.Weight = 2d;
                        }
                        rowIndex++;
                        index = 0;
                        // The second header row puts each sub-header under its group, at the
                        // column recorded in the first pass; in the example Mon goes to column 2
                        // and Tue to column 3.
                        foreach (var itemInn in mergedHaederIndexPos)
                        {
                            sheet.Cells[rowIndex, itemInn] = lstSubHaeders[index];
                            sheet.Cells[rowIndex, itemInn].HorizontalAlignment = XlHAlign.xlHAlignCenter;
                            sheet.Cells[rowIndex, itemInn].Font.Bold = true;
                            Borders border1 = sheet.Range[sheet.Cells[rowIndex, itemInn], sheet.Cells[rowIndex, itemInn]].Borders;
                            border1.LineStyle = XlLineStyle.xlContinuous;
                            border1.Weight = 2d;
                            index++;
                        }
                        // The third pass merges each plain header down over the sub-header row, so
                        // in the example Dealer spans rows 8 and 9 in column 1 and Total does so
                        // in column 4. incr jumps past the group's columns.
                        incr = 0;
                        index = 0;
                        foreach (var itemInn in dicHeader)
                        {
                            int temp = itemInn.Value;
                            if (temp.ToString().Equals("0"))
                            {
                                incr = incr + 1;
                                Range mergeRange = sheet.Range[sheet.Cells[rowIndex - 1, incr], sheet.Cells[rowIndex, incr]];
                                mergeRange.Merge(Type.Missing);
                                Borders border2 = mergeRange.Borders;
                                border2.LineStyle = XlLineStyle.xlContinuous;
                                border2.Weight = 2d;
                                mergeRange.VerticalAlignment = XlVAlign.xlVAlignCenter;
                            }
                            else
                            {
                                incr = incr + Convert.ToInt16(itemInn.Value);
                            }
                        }
                    }
                    else
                    {
                        // Without groups a single header row is written. A " " name leaves its
                        // column empty but still uses that position.
                        for (int itemIn = 0; itemIn < lstHeaders.Count; itemIn++)
                        {
                            if (itemIn == 0)
                            {
                                rowIndex++;
                            }
                            if (lstHeaders[itemIn] != " ")
                            {
                                sheet.Cells[rowIndex, (itemIn + 1)] = lstHeaders[itemIn];
                                sheet.Cells[rowIndex, (itemIn + 1)].Font.Bold = true;
                                sheet.Cells[rowIndex, (itemIn + 1)].VerticalAlignment = XlVAlign.xlVAlignCenter;
                                border = sheet.Cells[rowIndex, (itemIn + 1)].Borders;
                                border.LineStyle = XlLineStyle.xlContinuous;
                                border.Weight = 2d;
                            }
                        }
                    }

                    // Count total records:
                    int totalCount = lstResults.Count;

                    //Adding header row freeze
                    sheet.Application.ActiveWindow.SplitRow = 8;
                    // Freezes the top eight rows whatever rowIndex reached. In the
                    // three-header-row case with a single header row, that is exactly down to the
                    // header.
                    sheet.Application.ActiveWindow.FreezePanes = true;

                    // Each entry is a one-item dictionary from sheet row to 1-based column, for a
                    // cell whose text was exactly "0" (red) or "1" (green).
                    List<Dictionary<int, int>> redFlagRowPositions = new List<Dictionary<int, int>>();
                    List<Dictionary<int, int>> greenFlagRowPositions = new List<Dictionary<int, int>>();

                    rowIndex++;
                    // count is the sheet row of the current result row. It starts at the first
                    // data row, row 9 with one header row or row 10 with grouped headers in the
                    // examples above, and advances together with ij.
                    int count = rowIndex;
                    // Add all the data
                    object[,] values = new object[lstResults.Count, lstHeaders.Count];
                    int ij = 0;
                    int jj = 0;
                    string temporary = string.Empty;
                    foreach (var item in lstResults)
                    {
                        jj = 0;
                        foreach (var itemInner in item)
                        {
                            // Columns named " " are skipped and do not advance jj, so the later
                            // values of that row move left into the skipped slot.
                            if (!itemInner.Key.Equals(" "))
                            {
                                if (!string.IsNullOrEmpty(Convert.ToString(itemInner)))
                                {
                                    temporary = string.Empty;
                                    temporary = Convert.ToString(itemInner.Value);
                                    // Supervisor values are title-cased, so "ABC DEF" becomes "Abc
                                    // Def".
                                    if ((itemInner.Key.ToLower() == "supervisor") && (!string.IsNullOrEmpty(temporary)))
                                    {
                                        temporary = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(temporary.ToLower());
                                    }
                                    if (itemInner.Key.Equals(" "))
                                    {
                                        if (temporary.Equals("false"))
                                        {
                                            values[ij, jj] = "N";
                                        }
                                    }
                                    else
                                    {
                                        // Lag day columns keep 0 and 1 as numbers. In every other
                                        // column the exact texts "0" and "1" are not written; they
                                        // become red or green flag cells instead.
                                        if (!itemInner.Key.Contains("Lag Invoice Days") && !itemInner.Key.Contains("Lag Upload Days"))
                                        {
                                            if (!(temporary.Equals("0") || temporary.Equals("1")))
                                            {
                                                // Numeric text is stored as a number so Excel treats
                                                // it as one. A dot selects decimal, otherwise Int32
                                                // is used, which throws OverflowException outside
                                                // the Int32 range.
                                                if (commonController.IsNumber(temporary))
                                                {
                                                    if (temporary.Contains("."))
                                                    {
                                                        values[ij, jj] = Convert.ToDecimal(temporary);
                                                    }

                                                    else
                                                    {
                                                        values[ij, jj] = Convert.ToInt32(temporary);

                                                    }
                                                }
                                                else
                                                {
                                                    values[ij, jj] = temporary;
                                                }
                                            }
                                            else
                                            {
                                                // Records the sheet row and 1-based column, leaving
                                                // the array slot null, so the cell shows only its
                                                // colour and border.
                                                if (temporary.Equals("0") || temporary.Equals("1"))
                                                {
                                                    if (temporary.Equals("0"))
                                                    {
                                                        Dictionary<int, int> data = new Dictionary<int, int>();
                                                        data.Add(count, jj + 1);
                                                        redFlagRowPositions.Add(data);
                                                    }
                                                    else if (temporary.Equals("1"))
                                                    {
                                                        Dictionary<int, int> data = new Dictionary<int, int>();
                                                        data.Add(count, jj + 1);
                                                        greenFlagRowPositions.Add(data);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (commonController.IsNumber(temporary))
                                            {
                                                if (temporary.Contains("."))
                                                {
                                                    values[ij, jj] = Convert.ToDecimal(temporary);
                                                }

                                                else
                                                {
                                                    values[ij, jj] = Convert.ToInt32(temporary);

                                                }
                                            }
                                            else
                                            {
                                                values[ij, jj] = temporary;
                                            }
                                        }
                                    }
                                }
                                jj++;
                            }

                        }
                        // ij is the array row and count the matching sheet row.
                        ij++;
                        count++;
                    }
                    //Apply values to sheet
                    //Range - to insert into middle of the excel sheet
                    //There are some "magic numbers" used:
                    //  column: 1 - start at column 1
                    //  lstHeaders.Count - No of columns required - depending on no of columns required
                    //  totalCount - No of rows required based on no of rows in dataset
                    c1 = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[rowIndex, 1];
                    c2 = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[rowIndex + totalCount - 1, lstHeaders.Count];

                    Range range = sheet.Range[c1, c2];
                    // Assign array to Range
                    range.Value[Type.Missing] = values;
                    // Sizes every column the data block touches, and the header rows above are
                    // measured too.
                    range.EntireColumn.AutoFit();

                    // Colouring runs after the values are assigned and addresses cells by the
                    // recorded row and column.
                    if (redFlagRowPositions != null && redFlagRowPositions.Count > 0)
                    {
                        foreach (var keypair in redFlagRowPositions)
                        {
                            foreach (var item in keypair)
                            {
                                sheet.Cells[item.Key, item.Value].Interior.Color = ColorTranslator.ToOle(Color.Red); //Row and Col Position
                                sheet.Cells[item.Key, item.Value].BorderAround(XlLineStyle.xlContinuous, 2d, Type.Missing, Type.Missing);
                            }
                        }
                    }

                    if (greenFlagRowPositions != null && greenFlagRowPositions.Count > 0)
                    {
                        foreach (var keypair in greenFlagRowPositions)
                        {
                            foreach (var item in keypair)
                            {
                                sheet.Cells[item.Key, item.Value].Interior.Color = ColorTranslator.ToOle(ColorTranslator.FromHtml("#92D050"));
                                sheet.Cells[item.Key, item.Value].BorderAround(XlLineStyle.xlContinuous, 2d, Type.Missing, Type.Missing);
                            }
                        }
                    }

                    //Saving the excel
                    wbooks.SaveAs(string.Format("{0}", fullFileName), Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    // The same Quit runs again in finally, guarded against COMException, so
                    // cleanup is identical whether or not the save succeeded.
                    wbooks.Close(Type.Missing, Type.Missing, Type.Missing);
                    excel.Quit();
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown so the Index catch block reports it too.
                GenClass.WriteToLog("HeatMapController(): ExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                throw ex;
            }
            finally
            {
                //Releasing references
                if (c1 != null && Marshal.IsComObject(c1)) Marshal.ReleaseComObject(c1);
                // Each COM reference is released explicitly; otherwise the Excel process can stay
                // running on the server.
                if (c2 != null && Marshal.IsComObject(c2)) Marshal.ReleaseComObject(c2);
                if (sheet != null && Marshal.IsComObject(sheet)) Marshal.ReleaseComObject(sheet);
                if (wbooks != null && Marshal.IsComObject(wbooks)) Marshal.ReleaseComObject(wbooks);
                if (excel != null)
                {
                    // Quit may already have run above, so a COMException from this second call is
                    // ignored.
                    try { excel.Quit(); } catch (COMException) { }
                    if (Marshal.IsComObject(excel)) Marshal.ReleaseComObject(excel);
                }
                excel = null;
                sheet = null;
                wbooks = null;
                c1 = null;
                c2 = null;
                // Forcing a collection and waiting for finalizers clears the remaining
                // runtime-callable wrappers, such as those created by the Cells and Range calls
                // above, so the Excel process can exit.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        [HttpGet]
        [Authorize]
        public virtual ActionResult Download(string file)
        {
            // Serves a file written by ExportToExcel, named as the excel command returned it.
            // Path.GetFileName drops any directory part, so the name is looked up directly under
            // ~/ExcelFiles, and the file value passed in becomes the download name.
            string fullFileName = Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(file)); //Setting path
            return File(fullFileName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file);
        }
    }
}
